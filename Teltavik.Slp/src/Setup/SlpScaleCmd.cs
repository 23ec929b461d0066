/*
 * Describes one transfer operation against a scale: an operation code, a target table, and a
 * record selection. The selection is a numeric record range, a pair of string codes, lists of
 * start and end key values, or an ArrayList held in m_Tag when the command is not serial.
 * Read-only properties classify the command from m_nOp and m_nTableId, so callers can branch
 * without repeating the comparisons. SlpSerialize writes and reads the fields in one fixed order
 * through an SlpArchive and gates later fields on the archive version, up to 104.
 * SlpScaleElogEntry is a separate versioned record of an error with a repeat count and the time it
 * last occurred.
 */
using System;
using System.Collections;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
    /// <summary>
    /// Scale command class. It is going to group loaded data one by one.
    /// </summary>
    [Serializable]
    public class SlpScaleCmd : ISlpSetupItem
    {
        /// <summary>
        /// The sub-command of a ScaleMiscCmd operation, passed as its table id (named by 010).
        /// </summary>
        public enum SlpScaleMiscCmd
        {
            /// <summary>
            /// Members without an explicit value follow on from 1, so Restore is 2 and ClearRam2 is
            /// 6; inserting or reordering members shifts the numbers used as table ids.
            /// </summary>
            Backup = 1,
            Restore,
            Print,
            ClearRam0,
            ClearRam1,
            ClearRam2,
        }

        /// <summary>
        /// Operation for scale.
        /// </summary>
        public SlpScaleOp m_nOp;
        /// <summary>
        /// Database identification number.
        /// </summary>
        public int m_nDbId = -1;
        /// <summary>
        /// Table identification number.
        /// </summary>
        public int m_nTableId;
        /// <summary>
        /// Start of record number.
        /// </summary>
        public long m_nStartRecNo;
        /// <summary>
        /// End of record number.
        /// </summary>
        public long m_nEndRecNo;
        /// <summary>
        /// This array is not set by the copy constructor and not written by SlpSerialize, so it
        /// does not survive either.
        /// </summary>
        public SlpScaleCmd[] m_aSameCmds;
        /// <summary>
        /// Is serial flag. If it is true, `m_nStartRecNo` and `m_nEndRecNo` are used.
        /// </summary>
        public bool m_bIsSerial = true;
        /// <summary>
        /// Start value of group key for getting record number from scale.
        /// </summary>
        public string m_sStartCode = string.Empty;
        /// <summary>
        /// End value of group key for getting record number from scale.
        /// </summary>
        public string m_sEndCode = string.Empty;
        /// <summary>
        /// Start values of group keys for getting record number from scale.
        /// </summary>
        public SlpArrayList m_aStartKeyValues = new SlpArrayList();
        /// <summary>
        /// End values of group keys for getting record number from scale.
        /// </summary>
        public SlpArrayList m_aEndKeyValues = new SlpArrayList();
        /// <summary>
        /// Is Empty Bitmap Flag.
        /// </summary>
        public bool m_bIsEmptyBitmap;
        /// <summary>
        /// Use only internally.
        /// </summary>
        internal SlpScaleRequestSts m_RequestSts;
        /// <summary>
        /// Use only internally.
        /// </summary>
        internal SlpScaleCmdStatus m_nStatus;
        /// <summary>
        /// The other values.
        /// </summary>
        public Object m_Tag;

        /// <summary>
        /// Defined as the complement of IsReceiveCmd, so every op not listed there counts as a
        /// send, including the delete and non-database delete ops.
        /// </summary>
        public bool IsSendCmd
        {
            get
            {
                return !IsReceiveCmd;
            }
        }

        public bool IsReceiveCmd
        {
            get
            {
                // Compare is grouped with the receives, so a compare command is never a send
                // command; ReceiveTransToProd is also a receive.
                return m_nOp == SlpScaleOp.slpScaleOpReceive
                    || m_nOp == SlpScaleOp.slpScaleOpReceiveProd
                    || m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb
                    || m_nOp == SlpScaleOp.slpScaleOpReceiveTrans
                    || m_nOp == SlpScaleOp.slpScaleOpCompare
                    || m_nOp == SlpScaleOp.slpScaleOpReceiveTransToProd;
            }
        }

        public bool IsConfigDataCmd
        {
            get
            {
                // Only the plain send and delete ops can qualify; their production and
                // non-database variants return false even for these tables.
                if (m_nOp == SlpScaleOp.slpScaleOpSend
                    || m_nOp == SlpScaleOp.slpScaleOpDelete)
                {
                    // Casting an int to an enum does not fail, so an unknown table id simply
                    // matches none of the four members.
                    SlpDataTableId id = (SlpDataTableId)m_nTableId;

                    return id == SlpDataTableId.Item
                        || id == SlpDataTableId.Group
                        || id == SlpDataTableId.Scheme
                        || id == SlpDataTableId.FGroup;
                }

                return false;
            }
        }

        public bool IsProdDataCmd
        {
            get
            {
                // ReceiveTransToProd counts here as production data and also as a receive, but
                // IsTransDataCmd does not include it.
                return m_nOp == SlpScaleOp.slpScaleOpReceiveProd
                    || m_nOp == SlpScaleOp.slpScaleOpDeleteProd
                    || m_nOp == SlpScaleOp.slpScaleOpReceiveTransToProd;
            }
        }

        public bool IsTransDataCmd
        {
            get
            {
                return m_nOp == SlpScaleOp.slpScaleOpReceiveTrans;
            }
        }

        public bool IsReceiveNoDbCmd
        {
            get
            {
                // Covers the non-database receive and delete ops but not the non-database send;
                // IsNonDbCommand below adds the send.
                return m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb
                    || m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb;
            }
        }

        public bool IsNonDbCommand
        {
            get
            {
                return m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb
                || m_nOp == SlpScaleOp.slpScaleOpSendNonDb
                || m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb;
            }
        }

        public bool IsNoMaxBlockSizeCmd
        {
            get
            {
                // True only for a plain send to one of the three image-type tables listed; any
                // other op or table returns false.
                if (m_nOp == SlpScaleOp.slpScaleOpSend)
                {
                    switch ((SlpDataTableId)m_nTableId)
                    {
                        case SlpDataTableId.Logos:
                        case SlpDataTableId.SrKeyImage:
                        case SlpDataTableId.Uni7KeyImage:
                            return true;
                    }
                }
                return false;
            }
        }

        public bool IsCompareCmd
        {
            get
            {
                return (m_nOp == SlpScaleOp.slpScaleOpCompare);
            }
        }
        public bool IsBackupCmd
        {
            get
            {
                // Both directions on the Backup id count, so a command for which IsRestoreCmd is
                // true is also a backup command.
                return (m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb || m_nOp == SlpScaleOp.slpScaleOpSendNonDb) &&
                    m_nTableId == (int)SlpNonDatabaseDataId.Backup;
            }
        }
        public bool IsRestoreCmd
        {
            get
            {
                return (m_nOp == SlpScaleOp.slpScaleOpSendNonDb && m_nTableId == (int)SlpNonDatabaseDataId.Backup);
            }
        }
        public bool IsProgCmd
        {
            get
            {
                // Like IsBackupCmd, either non-database direction qualifies, as long as the table
                // id is Prog.
                return (m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb || m_nOp == SlpScaleOp.slpScaleOpSendNonDb) &&
                    m_nTableId == (int)SlpNonDatabaseDataId.Prog;
            }
        }
        public bool IsUpdateOSCmd
        {
            get
            {
                // Only the non-database send direction qualifies here.
                return (m_nOp == SlpScaleOp.slpScaleOpSendNonDb && m_nTableId == (int)SlpNonDatabaseDataId.Update);
            }
        }
        public bool IsThermConfigCmd
        {
            get
            {
                return (m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb || m_nOp == SlpScaleOp.slpScaleOpSendNonDb) &&
                    m_nTableId == (int)SlpNonDatabaseDataId.Thermal;
            }
        }

        public bool IsFinished
        {
            get
            {
                // Both terminal statuses count as finished; a command built by the copy
                // constructor starts as Waiting and is not finished.
                return m_nStatus == SlpScaleCmdStatus.Finished ||
                    m_nStatus == SlpScaleCmdStatus.FinishedWithErrors;
            }
        }

        public bool IsResendCommand
        {
            get
            {
                // Tests the raw numeric op value against the inclusive range 3 to 6, so the result
                // depends on the numeric order of SlpScaleOp and not on named members.
                return (int)m_nOp >= 3
                    && (int)m_nOp <= 6;
            }
        }
        public bool IsStringKeyCommand
        {
            get {
                // In the non-serial case m_Tag is read as an ArrayList and only its first element
                // decides: the string "A12" gives true, "A12,B3" gives false, and a non-string
                // element gives false.
                if (!m_bIsSerial && m_Tag != null)
                {
                    return ((ArrayList)m_Tag)[0].ToString().IndexOf(",") < 0 &&
                           ((ArrayList)m_Tag)[0].GetType() == typeof(String);
                }

                // In the serial case both code strings must be non-empty; the single-key
                // constructor sets both to the same key, which satisfies this.
                return !string.IsNullOrEmpty(m_sStartCode) && !string.IsNullOrEmpty(m_sEndCode);
            }
        }
        public bool IsMultiKeyCommand
        {
            get {
                if (!m_bIsSerial && m_Tag != null)
                {
                    // The test uses > 0, so a comma at index 0 does not count: "A,B" gives true,
                    // ",B" gives false.
                    return ((ArrayList)m_Tag)[0].ToString().IndexOf(",") > 0;
                }

                // Otherwise both key lists must be non-null and hold at least one value each.
                return m_aStartKeyValues != null && m_aStartKeyValues.Count > 0 &&
                   m_aEndKeyValues != null && m_aEndKeyValues.Count > 0;
            }

        }
        public SlpScaleCmd()
        {
        }

        /// <summary>
        /// Copies every serialized field except status, which is set to Waiting; m_Tag is assigned
        /// by reference, while the key lists are wrapped in new SlpArrayList instances.
        /// </summary>
        public SlpScaleCmd(SlpScaleCmd oldCmd)
        {
            m_nOp = oldCmd.m_nOp;
            m_nTableId = oldCmd.m_nTableId;
            m_nStartRecNo = oldCmd.m_nStartRecNo;
            m_nEndRecNo = oldCmd.m_nEndRecNo;
            m_RequestSts = oldCmd.m_RequestSts;
            m_nStatus = SlpScaleCmdStatus.Waiting;
            m_nDbId = oldCmd.m_nDbId;
            m_Tag = oldCmd.m_Tag;
            m_bIsSerial = oldCmd.m_bIsSerial;
            m_sStartCode = oldCmd.m_sStartCode;
            m_sEndCode = oldCmd.m_sEndCode;
            m_aStartKeyValues = new SlpArrayList(oldCmd.m_aStartKeyValues);
            m_aEndKeyValues = new SlpArrayList(oldCmd.m_aEndKeyValues);
            m_bIsEmptyBitmap = oldCmd.m_bIsEmptyBitmap;
        }

        /// <summary>
        /// The numeric-range constructor leaves m_bIsSerial at true and m_nDbId at -1.
        /// </summary>
        public SlpScaleCmd(SlpScaleOp nOp, int nTableId, long nStartRecNo, long nEndRecNo)
        {
            m_nOp = nOp;
            m_nStartRecNo = nStartRecNo;
            m_nEndRecNo = nEndRecNo;
            m_nTableId = nTableId;
        }

        /// <summary>
        /// Sets the string range; the key value lists stay empty.
        /// </summary>
        public SlpScaleCmd(SlpScaleOp nOp, int nTableId, string sStartCode, string sEndCode)
        {
            m_nOp = nOp;
            m_nTableId = nTableId;
            m_sStartCode = sStartCode;
            m_sEndCode = sEndCode;
        }

        /// <summary>
        /// The given lists are wrapped in new SlpArrayList instances.
        /// </summary>
        public SlpScaleCmd(SlpScaleOp nOp, int nTableId, ArrayList aStartKeyValues, ArrayList aEndKeyValues)
        {
            m_nOp = nOp;
            m_nTableId = nTableId;
            m_aStartKeyValues = new SlpArrayList(aStartKeyValues);
            m_aEndKeyValues = new SlpArrayList(aEndKeyValues);
        }

        /// <summary>
        /// Start and end codes are both set to the single key, so the range covers one key value.
        /// </summary>
        public SlpScaleCmd(SlpScaleOp nOp, int nTableId, string sKeyCode, bool bIsEmptyBitmap)
        {
            m_nOp = nOp;
            m_nTableId = nTableId;
            m_sStartCode = sKeyCode;
            m_sEndCode = sKeyCode;
            m_bIsEmptyBitmap = bIsEmptyBitmap;
        }

        /// <summary>
        /// The same method both loads and stores. Each field is passed by ref and read or written
        /// at the same position, so the order of the calls below is the archive format.
        /// </summary>
        public void SlpSerialize(SlpArchive ar)
        {
            Type t;
            // Each block below runs only when nVer reaches its threshold; for example, a
            // version-101 archive ends after m_Tag, and the later fields keep their defaults.
            int nVer = ar.CheckVersion(104);

            // Enums go through an int temporary because the archive works on int refs; assigning
            // the temporary back is what applies a loaded value.
            int nTmp = (int)m_nStatus;
            ar.SerializeInt32(ref nTmp);
            m_nStatus = (SlpScaleCmdStatus)nTmp;

            nTmp = (int)m_nOp;
            ar.SerializeInt32(ref nTmp);
            m_nOp = (SlpScaleOp)nTmp;

            ar.SerializeInt32(ref m_nDbId);
            ar.SerializeInt32(ref m_nTableId);
            ar.SerializeInt64(ref m_nStartRecNo);
            ar.SerializeInt64(ref m_nEndRecNo);

            if (nVer >= 101)
            {
                if (ar.IsStoring())
                {
                    // m_Tag is written as its type name followed by its payload. Only int and
                    // ArrayList are kept; anything else, null included, is written as the name
                    // "null".
                    if (m_Tag is int)
                    {
                        ar.BinWriter.Write(m_Tag.GetType().ToString());
                        ar.BinWriter.Write((int)m_Tag);
                    }
                    else if (m_Tag is ArrayList)
                    {
                        ar.BinWriter.Write(m_Tag.GetType().ToString());
                        SlpArrayList values = new SlpArrayList((ArrayList)m_Tag);
                        values.SlpSerialize(ar);
                    }
                    else
                    {
                        ar.BinWriter.Write("null");
                    }
                }
                else
                {
                    // An unresolvable name such as "null" gives a null type, and so a null m_Tag.
                    // A type that resolves but is neither ArrayList nor Int32 leaves m_Tag
                    // unchanged.
                    t = Type.GetType(ar.BinReader.ReadString());
                    if (t == null)
                    {
                        m_Tag = null;
                    }
                    else if (t == Type.GetType("System.Collections.ArrayList"))
                    {
                        SlpArrayList values = new SlpArrayList();
                        values.SlpSerialize(ar);
                        // The loaded values are copied into a fresh ArrayList, so m_Tag has the
                        // same type it had when it was stored.
                        m_Tag = new ArrayList(values.ToArray());
                    }
                    else if (t == Type.GetType("System.Int32"))
                    {
                        m_Tag = ar.BinReader.ReadInt32();
                    }
                }
            }
            if (nVer >= 102)
            {
                // The serial flag appears from version 102 on; older archives leave it at its
                // default of true.
                ar.SerializeBoolean(ref m_bIsSerial);
            }
            if (nVer >= 103)
            {
                // The codes and key lists appear from version 103 on, in this order.
                ar.SerializeString(ref m_sStartCode);
                ar.SerializeString(ref m_sEndCode);
                m_aStartKeyValues.SlpSerialize(ar);
                m_aEndKeyValues.SlpSerialize(ar);
            }
            if (nVer >= 104)
            {
                ar.SerializeBoolean(ref m_bIsEmptyBitmap);
            }
        }
    }

    /// <summary>
    /// Records an error event: its error id, the table concerned, how many times it occurred and
    /// when it last occurred.
    /// </summary>
    [Serializable]
    public class SlpScaleElogEntry : ISlpSetupItem
    {
        public int m_nErrorId;
        /// <summary>
        /// Starts at 1, so a newly created entry already stands for one occurrence.
        /// </summary>
        public int m_nCount = 1;
        public int m_nTableId;
        /// <summary>
        /// Stamped with the local time when the entry is constructed.
        /// </summary>
        public DateTime m_dtLastEvent = DateTime.Now;
        public string m_sErrorMsg = "";
        public int m_nTrayNo;
        public bool m_bIsProdTable;
        public int m_nErrorItemId;

        virtual public void SlpSerialize(SlpArchive ar)
        {
            // The thresholds use > rather than >=: the message appears from 101, the tray from
            // 102, the production flag from 103 and the item id from 104.
            int nCurVer = ar.CheckVersion(104);
            ar.SerializeInt32(ref m_nErrorId);
            ar.SerializeInt32(ref m_nCount);
            ar.SerializeInt32(ref m_nTableId);
            ar.SerializeDate(ref m_dtLastEvent);
            if (nCurVer > 100)
            {
                ar.SerializeString(ref m_sErrorMsg);
            }
            if (nCurVer > 101)
            {
                ar.SerializeInt32(ref m_nTrayNo);
            }
            if (nCurVer > 102)
            {
                ar.SerializeBoolean(ref m_bIsProdTable);
            }
            if (nCurVer > 103)
            {
                ar.SerializeInt32(ref m_nErrorItemId);
            }
        }

        public SlpScaleElogEntry()
        {
        }

        /// <summary>
        /// Delegates to the virtual Copy method, so an override in a derived class runs during
        /// construction.
        /// </summary>
        public SlpScaleElogEntry(SlpScaleElogEntry src)
        {
            Copy(src);
        }

        /// <summary>
        /// The count stays 1 and the time stays the construction time.
        /// </summary>
        public SlpScaleElogEntry(int nErrorId, int nTableId)
        {
            m_nErrorId = nErrorId;
            m_nTableId = nTableId;
        }

        public SlpScaleElogEntry(int nErrorId, int nTableId, int nErrorItemId)
        {
            m_nErrorId = nErrorId;
            m_nTableId = nTableId;
            m_nErrorItemId = nErrorItemId;
        }

        /// <summary>
        /// Overwrites all eight fields, including the count and the timestamp, with the values from
        /// src.
        /// </summary>
        virtual public void Copy(SlpScaleElogEntry src)
        {
            m_nErrorId = src.m_nErrorId;
            m_nCount = src.m_nCount;
            m_nTableId = src.m_nTableId;
            m_dtLastEvent = src.m_dtLastEvent;
            m_sErrorMsg = src.m_sErrorMsg;
            m_nTrayNo = src.m_nTrayNo;
            m_bIsProdTable = src.m_bIsProdTable;
            m_nErrorItemId = src.m_nErrorItemId;
        }

    }
}
