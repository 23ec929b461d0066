/*
 * Converts a scale keyboard's preset keys between database rows and several scale message formats,
 * in both directions. Keyboard records hold a number, name, keyboard type and sixteen colour
 * fields, while their key rows live in the first child table and are read and written mostly
 * through m_tableKeyboardKeys. An SLP key number is a grid position, row times the model's column
 * count plus column, with the second page starting at 120; paired GetKeyNo* and GetSlpKeyNo*
 * methods convert each model's own numbering to and from that grid. On receive,
 * ProcessReceivedRecord finds or creates the key row, sets the static bench flag, runs the model's
 * serializer and then fills the keysheet text; on send, GetScaleSendData picks the message number
 * and the same serializers write the row. The static m_bKeyboardBench flag changes which layout
 * GetSlpKeyNo and IsPresetKey apply on Thailand BC4000 scales, so it has to be set before they
 * run.
 */
using System;
using System.Text;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{

    /// <summary>
    /// Summary description for KeyboardTable.
    /// </summary>
    [Serializable()]
    public class KeyboardTable : SlpDbTable
    {
        public const int nMaxKeyNo = 120;   // max is 2nd preset key in 2nd group for dual display
        /// <summary>
        /// Widths, in BCD digits, of fixed fields sent to the scale: the AstraXT key value is 8.
        /// </summary>
        public enum FieldWidths
        {
            Acdb321 = 8
        }

        /// <summary>
        /// Offset from a send message number (1000 + n) to its request (command) message
        /// (2000 + n), as 1022 and 2022 for the field titles (FieldTitleTable).
        /// </summary>
        public enum ScaleHeaderCode
        {
            Command = 1000
        }
        /// <summary>
        /// Per-model grid sizes: nNumCols* is the column count used to turn a row and column into
        /// an SLP key number, nNumPresetCols* the columns that hold preset keys, and nNumPresets*
        /// the preset keys on one page in the scale's own numbering. For AC3000 a page is 15
        /// columns by 8 rows, exactly nMaxKeyNo (120), and 11 preset columns by 8 rows gives 88
        /// presets.
        /// </summary>
        public const int nNumColsAc3000 = 15;
        public const int nNumPresetColsAc3000 = 11;
        public const int nNumRowsAc3000 = 8;
        public const int nNumPresetsAc3000 = nNumPresetColsAc3000*nNumRowsAc3000;
        public const int nNumColsAstra = 13;
        public const int nNumPresetColsAstra = 9;
        public const int nNumRowsAstra = 5;
        /// <summary>
        /// 44 is 8 presets in row 0 plus 4 further rows of 9, matching GetSlpKeyNoAstra and the
        /// AstraXT branch of IsPresetKey.
        /// </summary>
        public const int nNumPresetsAstra = 44;
        public const int nNumColsBc4000 = 14;
        public const int nNumPresetColsBc4000 = 10;
        public const int nNumRowsBc4000 = 8;
        /// <summary>
        /// 85 is 12 keys in row 0 (11 plus the one at column 13), 11 in row 1, 12 in row 2 and 5
        /// rows of 10, matching GetSlpKeyNoBc4000.
        /// </summary>
        public const int nNumPresetsBc4000 = 85;
        public const int nResetKeyIdxAstra = 65;
        /// <summary>
        /// 93 is 13 keys in row 0, 12 in row 1, 13 in row 2 and 5 rows of 11 on the 15-column grid,
        /// matching GetSlpKeyNoAc4000.
        /// </summary>
        public const int nNumPresetsAc4000 = 93;
        public const int nKeyboardNameMaxLength = 38;
        public const int nMinMscuMachineId = 2;
        public const int nMaxMscuMachineId = 31;

        /// <summary>
        /// Helper for the key child table; most key row column reads and writes here go through it,
        /// and it also builds the default key rows and new key row defaults.
        /// </summary>
        public KeyboardKeyTable m_tableKeyboardKeys;
        /// <summary>
        /// One detached key row reused by GetDummyKeyRow; NonSerialized keeps it out of the
        /// serialized table, so it is rebuilt on first use after deserialization.
        /// </summary>
        [NonSerialized()]
        private DataRow m_rowDummy;
        /// <summary>
        /// Static, so shared by every KeyboardTable instance: true while a BC4000 keyboard is
        /// handled in the Astra-numbered bench layout. ProcessReceivedRecord sets it from the
        /// received type, and the bench serializer, or the China serializer on a Thailand scale,
        /// sets it when writing; GetSlpKeyNo and IsPresetKey read it only for Thailand BC4000
        /// scales.
        /// </summary>
        private static bool m_bKeyboardBench;
        public override int FieldCnt
        {
            // Must match the number of fields AddTableFields creates: three fixed fields plus
            // sixteen colours.
            get { return 19; }
        }
        public override long MaxRecNo { get { return 999; } }

        /// <summary>
        /// Field order fixes the column indices used elsewhere: 0 keyboard number, 1 name, 2
        /// keyboard type (read by GetKbdType and set in ProcessReceivedRecord), 3 to 18 colours.
        /// </summary>
        public override void AddTableFields()
        {
            AddField("Keyboard_No", dbType.dbInteger, 0);
            AddField("Name", dbType.dbText, 1, 40);
            AddField("KeyboardType", dbType.dbInteger, 2);
            for (int i=0; i<16; i++)
            {
                AddField("Color" + i.ToString(), dbType.dbInteger, 3 + i);
            }
        }
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            // The record number becomes the keyboard number, and the name is the keyboard table
            // name followed by it, e.g. record 7 gets the table name then " 7".
            SetValue(dataRow, 0, (decimal)nRecNo);
            SetValue(dataRow, 1, SlpUtils.GetSlpDataTableName(SlpDataTableId.Keyboard) + " " + nRecNo.ToString());
            // New keyboards start as the AC4000 type; ProcessReceivedRecord overwrites column 2
            // with the layout of received data.
            SetValue(dataRow, 2, (int)SlpScaleModel.AC4000);
            // every key is white by default (old system)
            for (int i=0; i<16; i++)
            {
                SetValue(dataRow, 3 + i, Color.White.ToArgb());
            }
        }
        /// <summary>
        /// Returns one cached detached key row for nKeyNo; NewRow does not add it to the key table.
        /// The first call fills it with defaults for nKeyboardId and nKeyNo, later calls only
        /// change column 1, the key number, so the keyboard id from the first call stays and a row
        /// handed out earlier changes on the next call.
        /// </summary>
        public DataRow GetDummyKeyRow(SlpDbServerTable table, int nKeyboardId, int nKeyNo)
        {
            if (m_rowDummy == null)
            {
                DataTable dataTable = ((SlpDbServerTable)table.m_aChildTables[0]).GetDataTable();	// key table
                m_rowDummy = dataTable.NewRow();
                m_tableKeyboardKeys.SetDefaults(m_rowDummy, nKeyboardId, nKeyNo);
            }
            else
            {
                SetValue(m_rowDummy, 1, nKeyNo);
            }
            return m_rowDummy;
        }
        /// <summary>
        /// Finds the key row a received keyboard record belongs to, creating it when absent. The
        /// scale's key number is read per model, converted with GetSlpKeyNo and looked up by the
        /// primary key (keyboard id, SLP key number) in the key table. nType returns the received
        /// type byte or field, -1 when the format has none, and rowDefaultKey the page's default
        /// key row or null. Returns null when the model is not handled, the number cannot be read,
        /// or it maps to no SLP key.
        /// </summary>
        public DataRow GetKeyRow(SlpCommsSerialize ar, out int nType, out DataRow rowDefaultKey)
        {
            long nKeyNo;
            // nSender picks the key numbering and the default keyboard; it starts as the scale
            // model and becomes AstraXT when BC4000 data carries type 1.
            SlpScaleModel nSender = ar.Model;
            nType = -1;
            rowDefaultKey = null;
            if (ar.Model == SlpScaleModel.AC4000)
            {
                // AC4000 takes the number from the base class ReadReceiveRecNo and gives up on any
                // error code.
                if (base.ReadReceiveRecNo(ar.m_Scale, null, ar.m_aData, out nKeyNo) != SlpErrCode.OK)
                {
                    return null;
                }
            }
            else if (ar.Model == SlpScaleModel.BC4000)
            {
                if (SlpUtils.IsChinaBc4000(ar.Model))
                {
                    // Binary form: byte 0 is the key number and, on the Thailand variant, byte 1
                    // the keyboard type.
                    nKeyNo = ar.m_aData[0];
                    if (SlpUtils.IsThailandBc4000(ar.Model))
                    {
                        nType = ar.m_aData[1];
                        if (nType == 1)
                        {
                            nSender = SlpScaleModel.AstraXT;	// makes it find the right keysheet record
                        }
                    }
                }
                else
                {
                    // Text form: two EMZ numeric fields read in turn from offset 0, the key number
                    // then the type, with ReadEmzNumField moving nOffset past each.
                    int nOffset = 0;
                    int nReadKeyNo = 0;
                    UTF8Encoding enc = new UTF8Encoding();
                    SlpConvert.ReadEmzNumField(enc, ar.m_aData, ref nOffset, ref nReadKeyNo);
                    SlpConvert.ReadEmzNumField(enc, ar.m_aData, ref nOffset, ref nType);
                    nKeyNo = nReadKeyNo;
                    // A key number outside the table's record range is dropped before any mapping.
                    if (!IsValidRecNo(nKeyNo))
                        return null;
                    if (nType == 1)
                    {
                        nSender = SlpScaleModel.AstraXT;	// makes it find the right keysheet record
                    }
                }
            }
            else if (ar.Model == SlpScaleModel.AstraXT || ar.Model == SlpScaleModel.AC4000XT)
            {
                // AstraXT and AC4000XT data carry the key number in byte 0 and no type.
                nKeyNo = ar.m_aData[0];
            }
            else
            {
                // Any other model has no key row here.
                return null;
            }
            DataRow rowFound = null;
            // Scale number to SLP grid position; -1 means no preset key for nSender, and the
            // method then returns null without touching the key table.
            nKeyNo = GetSlpKeyNo(nSender, (int)nKeyNo);
            if (nKeyNo >= 0)
            {
                // Values in primary key order for Rows.Find; the second element is reused for each
                // lookup below.
                object[] aKey = { ar.m_Scale.m_nKeyboardId, nKeyNo };
                DataTable keyTable = ((SlpDbServerTable)ar.m_Table.m_aChildTables[0]).GetDataTable();	// key table
                rowFound = keyTable.Rows.Find(aKey);
                if (rowFound == null)
                {
                    // not found - add row
                    DefaultKbd defaultKbd = theApp.theSetup.m_DefaultKeyboards.GetDefaultKbd(nSender);
                    // With a default keyboard for this model the whole default layout is loaded
                    // first, so a keyboard seen for the first time gets every default key and not
                    // only the one received.
                    if (defaultKbd != null)
                    {
                        // first add defaults
                        ArrayList aKeys = new ArrayList();
                        // 242 (2 screens) is max
                        for (int i = 0; i < 242; i++)
                            aKeys.Add(null);
                        // aKeys is handed over with 242 null slots; any slot still null afterwards
                        // is skipped below.
                        m_tableKeyboardKeys.GetDefaultKeyDataRows(keyTable, aKeys, defaultKbd, ar.m_Scale.m_nKeyboardId);
                        foreach (DataRow su_row in aKeys)
                        {
                            if (su_row != null)
                            {
                                // need to check if default key about to be added already exists
                                aKey[1] = m_tableKeyboardKeys.GetNumericValue(su_row, 1);
                                // Adding a row whose primary key already exists would throw a
                                // ConstraintException, so only missing keys are added.
                                if (keyTable.Rows.Find(aKey) == null)
                                {
                                    keyTable.Rows.Add(su_row);
                                }
                            }
                        }

                    }
                    // Look again for the received key, which the defaults may have just added.
                    aKey[1] = nKeyNo;
                    rowFound = keyTable.Rows.Find(aKey);
                    if (rowFound == null)
                    {
                        // was not a defaulted key - create it
                        rowFound = keyTable.NewRow();
                        m_tableKeyboardKeys.SetDefaults(rowFound, ar.m_Scale.m_nKeyboardId, (int)nKeyNo);
                        keyTable.Rows.Add(rowFound);
                    }
                }
                // The page default row is key 241 for first-page keys (below 120) and 240 for
                // second-page keys; both lie just past the 240 positions of two pages and inside
                // the 242 default slots.
                if (nKeyNo < KeyboardTable.nMaxKeyNo)
                {
                    aKey[1] = 241;
                }
                else
                {
                    aKey[1] = 240;
                }
                // Null when that row does not exist; SetKeysheetData then copies nothing from it.
                rowDefaultKey = keyTable.Rows.Find(aKey);
            }	// end key found
            return rowFound;
        }
        /// <summary>
        /// Gets the type of the keyboard owning a key row: key column 0 is the keyboard id and
        /// column 2 of that keyboard record is its type. Returns SlpScaleModel_End when the
        /// keyboard record is missing.
        /// </summary>
        public SlpScaleModel GetKbdType(DataRow keyRow)
        {
            SlpScaleModel nKbdType = SlpScaleModel.SlpScaleModel_End;	// unknown
            long nKeyboardId = m_tableKeyboardKeys.GetNumericValue(keyRow, 0);
            // get the parent keyboard record
            DataTable keyboardTable = m_serverTable.GetDataTable();
            DataRow rowKeyboard = m_serverTable.FindRow(keyboardTable, nKeyboardId);
            if (rowKeyboard != null)
            {
                nKbdType = (SlpScaleModel)GetNumericValue(rowKeyboard, 2);
            }

            return nKbdType;
        }
        /// <summary>
        /// Picks the outgoing message number for the scale model and writes one key row through the
        /// matching serializer; true only when that serializer returns OK, and false for models not
        /// listed.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow keyRow, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                    nMsgNo = (int)SlpMsgDef.KeyboardViewsAc4000;
                    return (SerializeScaleDataAc4000(ar, keyRow) == SlpErrCode.OK);
                case SlpScaleModel.AC4000XT:
                    nMsgNo = (int)SlpMsgDef.KeyboardViewsAstra;	// common message for ac4000xt-3 and astra-xt
                    return (SerializeScaleDataAc4000Xt(ar, keyRow) == SlpErrCode.OK);
                case SlpScaleModel.AstraXT:
                    nMsgNo = (int)SlpMsgDef.KeyboardViewsAstra;	// common message for ac4000xt-3 and astra-xt
                    return (SerializeScaleDataAstraXt(ar, keyRow) == SlpErrCode.OK);
                case SlpScaleModel.AC3000:
                    // The US country version uses KeyboardViewsAc3000 and all others message 38;
                    // either number is also written into the body by SerializeScaleDataAc3000.
                    if (ar.m_nCountryVersion == SlpCountryVersion.US)
                    {
                        nMsgNo = (int)SlpMsgDef.KeyboardViewsAc3000;
                    }
                    else
                    {
                        nMsgNo = 38;
                    }
                    return (SerializeScaleDataAc3000(ar, keyRow, nMsgNo) == SlpErrCode.OK);
                case SlpScaleModel.MSCU4:
                    // MSCU4 reuses the AC3000 body; the customer code is upper-cased before the
                    // compare, so "no-nutr" also selects CountryExtraViewsMscu4.
                    if (theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "NO-NUTR")
                    {
                        nMsgNo = (int)SlpMsgDef.CountryExtraViewsMscu4;
                    }
                    else
                    {
                        nMsgNo = (int)SlpMsgDef.KeyboardViewsAc3000;
                    }
                    return (SerializeScaleDataAc3000(ar, keyRow, nMsgNo) == SlpErrCode.OK);
                case SlpScaleModel.BC4000:
                    // Binary BC4000 uses the Astra message; on the Thailand variant a keyboard
                    // whose record type is AstraXT goes out in the bench layout and any other in
                    // the China layout.
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = (int)SlpMsgDef.KeyboardViewsAstra;
                        if (SlpUtils.IsThailandBc4000(ar.Model))
                        {
                            if (GetKbdType(keyRow) == SlpScaleModel.AstraXT)
                            {
                                return (SerializeScaleDataBc4000Bench(ar, keyRow) == SlpErrCode.OK);
                            }
                            else
                            {
                                return (SerializeScaleDataBc4000China(ar, keyRow) == SlpErrCode.OK);
                            }
                        }
                        else
                        {
                            return (SerializeScaleDataBc4000China(ar, keyRow) == SlpErrCode.OK);
                        }
                    }
                    else
                    {
                        // Text BC4000 uses the AC4000 message and lets the owning keyboard's type
                        // pick the key numbering and port value.
                        nMsgNo = (int)SlpMsgDef.KeyboardViewsAc4000;
                        SlpScaleModel nKbdType = GetKbdType(keyRow);
                        return (SerializeScaleDataBc4000(ar, keyRow, nKbdType) == SlpErrCode.OK);
                    }
                default:
                    return false;
            }
        }
        /// <summary>
        /// Writes the delete payload for the scale model and sets its message number; false for
        /// models not listed.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                    nMsgNo = (int)SlpMsgDef.DeleteLevel;
                    // Text formats send 0 followed by a comma; the binary formats below send 0 as
                    // two BCD digits.
                    ar.WriteValue("0,");
                    return true;
                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = (int)SlpMsgDef.DeleteLevelInt;
                        ar.WriteBcdValue(0, 2);
                    }
                    else
                    {
                        nMsgNo = (int)SlpMsgDef.DeleteLevel;
                        ar.WriteValue("0,");
                    }
                    return true;
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = (int)SlpMsgDef.DeleteLevelInt;
                    ar.WriteBcdValue(0, 2);
                    return true;
                case SlpScaleModel.AC3000:
                    nMsgNo = (int)SlpMsgDef.DeleteLevelAc3000;
                    // AC3000 sends a fixed code, "15" for US and "1501" otherwise, with no record
                    // number.
                    if (ar.m_nCountryVersion == SlpCountryVersion.US)
                    {
                        ar.WriteValue("15");
                    }
                    else
                    {
                        ar.WriteValue("1501");
                    }
                    return true;
                case SlpScaleModel.MSCU4:
                    // Message 70 is used only for an NZ version MSCU4 scale with the NO-NUTR
                    // customer code; every other MSCU4 case sends "15". Both are followed by
                    // nSendRecNo written with width 2.
                    if (ar.m_nCountryVersion == SlpCountryVersion.NZ && ar.m_Scale.m_nModel == SlpScaleModel.MSCU4 &&
                        theApp.theSetup.m_GeneralSettings.m_sCustomerCode.ToUpper() == "NO-NUTR")
                    {
                        nMsgNo = 70;
                        ar.WriteValue("70");
                    }
                    else
                    {
                        nMsgNo = (int)SlpMsgDef.DeleteLevelAc3000;
                        ar.WriteValue("15");
                    }

                    SerializeAsciiValueDirect(ar, nSendRecNo, 2);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Builds the request asking the scale for its keyboard data. Text formats use the send
        /// message number plus ScaleHeaderCode.Command with a "0," body, so send number n becomes n
        /// + 1000; binary formats use message 56 with four zero BCD digits. AC3000, MSCU4 and other
        /// models return false.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.AC4000:
                    nMsgNo = (int)SlpMsgDef.KeyboardViewsAc4000 + (int)ScaleHeaderCode.Command;		// command
                    ar.WriteValue("0,");
                    return true;
                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsChinaBc4000(ar.Model))
                    {
                        nMsgNo = 56;
                        ar.WriteBcdValue(0, 4);
                    }
                    else
                    {
                        nMsgNo = (int)SlpMsgDef.KeyboardViewsAc4000 + (int)ScaleHeaderCode.Command;		// command
                        ar.WriteValue("0,");
                    }
                    return true;
                case SlpScaleModel.AstraXT:
                case SlpScaleModel.AC4000XT:
                    nMsgNo = 56;
                    ar.WriteBcdValue(0, 4);
                    return true;
                default:
                    return false;
            }
        }
        //-----------------------------------------------------------------------------
        /// <summary>
        /// Process fields from scale
        /// </summary>
        /// <param name="ar">serializeable object reading from scale</param>
        /// <param name="row">row to store fields in</param>
        /// <param name="nRecNo">rec no</param>
        /// <param name="bUpdateChildren">do update children, default is false</param>
        /// <returns></returns>
        //-----------------------------------------------------------------------------
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo,
                                            ref bool bUpdateChildren)
        {
            SlpErrCode nRes = SlpErrCode.OperationNotSupported;
            int nType;
            DataRow rowDefaultKey;
            DataRow keyRow = GetKeyRow(ar, out nType, out rowDefaultKey);
            // True only for type 1; any other value, -1 included, clears it. It must be set before
            // the serializers below, because on Thailand BC4000 scales GetSlpKeyNo and IsPresetKey
            // read it to choose between Astra and BC4000 numbering.
            m_bKeyboardBench = (nType == 1);	// store bench for bc4000 child keysheet spec

            if (keyRow == null)
            {
                // BC4000 sometimes sends unused keys. just return and ignore.
                if (ar.Model == SlpScaleModel.BC4000)
                    return SlpErrCode.OK;

                // Other models report a key they cannot map as unsupported.
                return SlpErrCode.OperationNotSupported;
            }
            else
            {
                // Ties the key row to the scale's keyboard before the serializer overwrites its
                // other fields.
                SetValue(keyRow, 0, ar.m_Scale.m_nKeyboardId);
                switch (ar.Model)
                {
                    case SlpScaleModel.AC4000:
                        // Column 2 of the keyboard record takes the layout the data came in:
                        // AC4000XT data is stored as the AC4000 type, and BC4000 data as BC4000 or
                        // AstraXT depending on the received type.
                        SetValue(row, 2, (int)SlpScaleModel.AC4000);
                        nRes = SerializeScaleDataAc4000(ar, keyRow);
                        break;
                    case SlpScaleModel.AC4000XT:
                        SetValue(row, 2, (int)SlpScaleModel.AC4000);
                        nRes = SerializeScaleDataAc4000Xt(ar, keyRow);
                        break;
                    case SlpScaleModel.AstraXT:
                        SetValue(row, 2, (int)SlpScaleModel.AstraXT);
                        nRes = SerializeScaleDataAstraXt(ar, keyRow);
                        break;
                    case SlpScaleModel.BC4000:
                        if (SlpUtils.IsChinaBc4000(ar.Model))
                        {
                            if (SlpUtils.IsThailandBc4000(ar.Model))
                            {
                                // Type 0 means the BC4000 layout; any other value takes the bench
                                // path.
                                if (nType == 0)
                                {
                                    SetValue(row, 2, (int)SlpScaleModel.BC4000);
                                    nRes = SerializeScaleDataBc4000China(ar, keyRow);
                                }
                                else
                                {
                                    SetValue(row, 2, (int)SlpScaleModel.AstraXT);
                                    nRes = SerializeScaleDataBc4000Bench(ar, keyRow);
                                }
                            }
                            else
                            {
                                SetValue(row, 2, (int)SlpScaleModel.BC4000);
                                nRes = SerializeScaleDataBc4000China(ar, keyRow);
                            }
                        }
                        else
                        {
                            if (nType == 0)
                            {
                                SetValue(row, 2, (int)SlpScaleModel.BC4000);
                                nRes = SerializeScaleDataBc4000(ar, keyRow, SlpScaleModel.BC4000);
                            }
                            else
                            {
                                SetValue(row, 2, (int)SlpScaleModel.AstraXT);
                                nRes = SerializeScaleDataBc4000(ar, keyRow, SlpScaleModel.AstraXT);
                            }
                        }
                        break;
                    // IPEMZ and unlisted models leave nRes at OperationNotSupported, so the key is
                    // not described and children are not flagged.
                    case SlpScaleModel.IPEMZ:
                        break;
                    default:
                        break;
                }
                if (nRes == SlpErrCode.OK)
                {
                    // set matrix fields with key sheet details
                    SetKeysheetData(keyRow, ar.Model, rowDefaultKey);
                }
                if (nRes == SlpErrCode.OK)
                {
                    // Set only on success and never cleared here, so a true already passed in by
                    // the caller survives a failure.
                    bUpdateChildren = true;
                }
            }
            return nRes;
        }
        /// <summary>
        /// Fills the keysheet text (column 16) from the key code (column 2) and key value (column
        /// 3) when the text is empty; column 4 equal to 1 marks the text as replaceable, so it is
        /// regenerated. The model's key type definition gives a meaning: PLU and Operator look up
        /// the record numbered by the key value, message and coupon types print a table name and
        /// number, and others print the type name, plus the value for display types. Returns
        /// OperationNotSupported for an unknown model or code and OK otherwise, even when no text
        /// was found.
        /// </summary>
        public SlpErrCode SetKeysheetData(DataRow keyRow, SlpScaleModel nModel, DataRow rowDefaultKey)
        {
            SlpField typeDef;
            int nKeyCode = m_tableKeyboardKeys.GetNumericValue(keyRow, 2);
            int nKeyValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 3);
            string sKeysheetText = m_tableKeyboardKeys.GetStringValue(keyRow, 16);
            if (m_tableKeyboardKeys.GetNumericValue(keyRow, 4) == 1)
            {
                sKeysheetText = "";
            }
            if (sKeysheetText != "")
            {
                return SlpErrCode.OK;	// they configured the text themselves
            }
            switch (nModel)
            {
                case SlpScaleModel.AC4000:
                    typeDef = GetKeyTypeDefAc4000(nKeyCode);
                    break;
                case SlpScaleModel.AC4000XT:
                    typeDef = GetKeyTypeDefAc4000(nKeyCode);
                    break;
                case SlpScaleModel.AstraXT:
                    typeDef = GetKeyTypeDefAstraXt(nKeyCode);
                    break;
                case SlpScaleModel.BC4000:
                    typeDef = GetKeyTypeDefBc4000(nKeyCode);
                    break;
                default:
                    return SlpErrCode.OperationNotSupported;
            }
            if (typeDef==null)
            {
                return SlpErrCode.OperationNotSupported;
            }
            SlpDbServerTable ssTable;
            DataTable dataTable;
            DataRow row;
            // Flag 0 of the type definition holds its KeyTypeMeaning.
            KeyTypeMeaning nMeaning = (KeyTypeMeaning)typeDef.GetFlag(0);

            switch (nMeaning)
            {
                case KeyTypeMeaning.PLU:
                    ssTable = m_serverTable.m_slpDb.GetServerTable((int)SlpDataTableId.PLU);
                    dataTable = ssTable.GetDataTable();
                    row = ssTable.FindRow(dataTable, (long)nKeyValue);
                    if (row != null)
                    {
                        // Only the first line of the PLU description is used, read from offset 0
                        // by GetNextLineText.
                        char[] aDesc = ssTable.m_clientTable.GetStringValue(row, (int)PLU_FIELDS.DESCRIPTION).ToCharArray();
                        int nOffset = 0;
                        sKeysheetText = SlpDescTextUtils.GetNextLineText(aDesc, ref nOffset);
                    }
                    break;
                case KeyTypeMeaning.Operator:
                    ssTable = m_serverTable.m_slpDb.GetServerTable((int)SlpDataTableId.Operator);
                    dataTable = ssTable.GetDataTable();
                    row = ssTable.FindRow(dataTable, (long)nKeyValue);
                    if (row != null)
                    {
                        // sktext is the name field
                        sKeysheetText = m_serverTable.m_clientTable.GetStringValue(row, 1);
                    }
                    break;
                case KeyTypeMeaning.ExMsg1:
                case KeyTypeMeaning.ExMsg2:
                case KeyTypeMeaning.ExMsg3:
                case KeyTypeMeaning.Coupon:
                    // These KeyTypeMeaning values are cast straight to SlpDataTableId to get a
                    // table name, giving text such as the table name followed by " #12" for key
                    // value 12.
                    sKeysheetText = string.Format("{0} #{1}",SlpUtils.GetSlpDataTableName((SlpDataTableId)nMeaning), nKeyValue);
                    break;
                case KeyTypeMeaning.None:
                    break;
                default:
                    if (typeDef.m_bIsDisplay)
                    {
                        // Display types add the key value formatted by SlpConvert.Int2String with
                        // m_nDecPtDigits.
                        sKeysheetText = string.Format("{0} {1}", typeDef.m_sName, SlpConvert.Int2String(nKeyValue, typeDef.m_nDecPtDigits));
                    }
                    else
                    {
                        sKeysheetText = typeDef.m_sName;
                    }
                    break;
            }
            // When text was produced it is stored and column 4 is set to 0, so later calls keep it
            // through the early return above. If a page default row exists its columns are then
            // copied onto the key row: the constants used as indices resolve to columns 10, 14,
            // 13, 9 and 11, alongside columns 7, 8, 12, 17 and 18, with column 14 copied as a
            // string and the rest as numbers.
            if (sKeysheetText != "")
            {
                m_tableKeyboardKeys.SetValue(keyRow, 16, sKeysheetText);
                m_tableKeyboardKeys.SetValue(keyRow, 4, 0);
                if (rowDefaultKey != null)
                {
                    m_tableKeyboardKeys.SetValue(keyRow, 17, m_tableKeyboardKeys.GetNumericValue(rowDefaultKey, 17));
                    m_tableKeyboardKeys.SetValue(keyRow, 18, m_tableKeyboardKeys.GetNumericValue(rowDefaultKey, 18));
                    m_tableKeyboardKeys.SetValue(keyRow, KeyboardTable.nNumPresetColsBc4000, m_tableKeyboardKeys.GetNumericValue(rowDefaultKey, KeyboardTable.nNumPresetColsBc4000));
                    m_tableKeyboardKeys.SetValue(keyRow, KeyboardTable.nNumColsBc4000, m_tableKeyboardKeys.GetStringValue(rowDefaultKey, KeyboardTable.nNumColsBc4000));
                    m_tableKeyboardKeys.SetValue(keyRow, 12, m_tableKeyboardKeys.GetNumericValue(rowDefaultKey, 12));
                    m_tableKeyboardKeys.SetValue(keyRow, KeyboardTable.nNumColsAstra, m_tableKeyboardKeys.GetNumericValue(rowDefaultKey, KeyboardTable.nNumColsAstra));
                    m_tableKeyboardKeys.SetValue(keyRow, KeyboardTable.nNumPresetColsAstra, m_tableKeyboardKeys.GetNumericValue(rowDefaultKey, KeyboardTable.nNumPresetColsAstra));
                    m_tableKeyboardKeys.SetValue(keyRow, 7, m_tableKeyboardKeys.GetNumericValue(rowDefaultKey, 7));
                    m_tableKeyboardKeys.SetValue(keyRow, 8, m_tableKeyboardKeys.GetNumericValue(rowDefaultKey, 8));
                    m_tableKeyboardKeys.SetValue(keyRow, KeyboardTable.nNumPresetColsAc3000, m_tableKeyboardKeys.GetNumericValue(rowDefaultKey, KeyboardTable.nNumPresetColsAc3000));
                }
            }
            return SlpErrCode.OK;

        }
        /// <summary>
        /// AC4000 text format, used for sending and receiving: key number, key code and value as
        /// three EMZ fields. Each field is converted to scale form and passed through
        /// SerializeEmzValueDirect, whose return value is converted back and stored only when
        /// reading. A non-preset key returns OperationNotSupported before anything is serialized,
        /// and exceptions are logged and reported as ScaleReceiveDataInvalid when reading or
        /// InternalSoftError when writing.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc4000(SlpCommsSerialize ar, DataRow keyRow)
        {
            SlpErrCode nRes = SlpErrCode.OK;
            try
            {
                int nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 1);
                if (!IsPresetKey(ar.m_Scale, nValue))
                {
                    return SlpErrCode.OperationNotSupported;
                }
                // Example: SLP 15 (row 1, column 0) goes out as 14, and a received 14 comes back
                // as 15 through GetSlpKeyNo.
                nValue = GetKeyNoAc4000(nValue);
                nValue = SerializeEmzValueDirect(ar, nValue);
                if (ar.IsReading)
                {
                    nValue = GetSlpKeyNo(ar.m_Scale, nValue);
                    m_tableKeyboardKeys.SetValue(keyRow, 1, nValue);
                }
                nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 2);
                // The stored key code is an index into the AC4000 key type list; the scale gets
                // that entry's m_nId, or 0 when the index is past the end of the list.
                nValue = GetScaleKeyCodeAC4000(nValue);
                nValue = SerializeEmzValueDirect(ar, nValue);
                if (ar.IsReading)
                {
                    nValue = GetSlpKeyCodeAC4000(nValue);
                    m_tableKeyboardKeys.SetValue(keyRow, 2, nValue);
                }
                nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 3);
                // The value field is sent and stored unchanged.
                nValue = SerializeEmzValueDirect(ar, nValue);
                if (ar.IsReading)
                {
                    m_tableKeyboardKeys.SetValue(keyRow, 3, nValue);
                }

            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    nRes = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRes = SlpErrCode.InternalSoftError;
                }
            }
            return nRes;
        }
        /// <summary>
        /// Binary AC4000XT layout: one byte key number in AC4000 numbering, one byte key code from
        /// the AC4000 type list on an AC4000XT scale or the Astra list otherwise, and an 8-digit
        /// BCD value. Error handling matches SerializeScaleDataAc4000.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc4000Xt(SlpCommsSerialize ar, DataRow keyRow)
        {
            SlpErrCode nRes = SlpErrCode.OK;
            try
            {
                int nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 1);
                if (!IsPresetKey(ar.m_Scale, nValue))
                {
                    return SlpErrCode.OperationNotSupported;
                }
                // Key numbers keep AC4000 numbering in this binary form, e.g. SLP 42 (row 2,
                // column 12) is sent as 38.
                nValue = GetKeyNoAc4000(nValue);
                nValue = SerializeByteValueDirect(ar, nValue);
                if (ar.IsReading)
                {
                    nValue = GetSlpKeyNo(ar.m_Scale, nValue);
                    m_tableKeyboardKeys.SetValue(keyRow, 1, nValue);
                }

                int nScaleCode = m_tableKeyboardKeys.GetNumericValue(keyRow, 2);
                if (ar.Model == SlpScaleModel.AC4000XT) nValue = GetScaleKeyCodeAC4000(nScaleCode);
                else nValue = GetScaleKeyCodeAstra(nScaleCode);
                nValue = SerializeByteValueDirect(ar, nValue);
                if (ar.IsReading)
                {
                    if (ar.Model == SlpScaleModel.AC4000XT) nValue = GetSlpKeyCodeAC4000(nValue);
                    else nValue = GetSlpKeyCodeAstra(nValue);
                    m_tableKeyboardKeys.SetValue(keyRow, 2, nValue);
                    // On read nScaleCode becomes the SLP index just stored, so both directions
                    // look up the width with the same kind of index.
                    nScaleCode = nValue;
                }

                // The value width comes from the Astra type table whatever the model, looked up by
                // the stored index, both when writing and when reading.
                SlpField typeDef = GetKeyTypeDefAstraXt(nScaleCode);
                nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 3);
                // With no type or a zero edit width the whole 8-digit field is zero on send; on
                // read the received digits are still stored.
                if (typeDef == null || typeDef.m_nEditWidth == 0)
                {
                    nValue = 0;
                    nValue = SerializeBcdValueDirect(ar, nValue, (int)FieldWidths.Acdb321);
                }
                else
                {
                    // typedef is even length, even if value (unused) is odd
                    int nNumDigits = typeDef.m_nEditWidth;
                    if (nNumDigits % 2 == 1)
                        nNumDigits++;
                    // don't let width exceed what we are assigning to this fixed field
                    if (nNumDigits > (int)FieldWidths.Acdb321) 
                        nNumDigits = (int)FieldWidths.Acdb321;
                    // Example: an edit width of 5 becomes 6 digits, the value takes those 6 and 2
                    // zero digits follow, keeping the field at 8; a width of 10 is cut to 8 and
                    // gets no padding.
                    nValue = SerializeBcdValueDirect(ar, nValue, nNumDigits);
                    // fill rest of 8 bcd with 0s
                    if (nNumDigits<(int)FieldWidths.Acdb321 )
                    {
                        SerializeBcdValueDirect(ar, (int)0, (int)FieldWidths.Acdb321-nNumDigits);
                    }
                }
               
                if (ar.IsReading)
                {
                    m_tableKeyboardKeys.SetValue(keyRow, 3, nValue);
                }

            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    nRes = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRes = SlpErrCode.InternalSoftError;
                }
            }
            return nRes;
        }
        /// <summary>
        /// AstraXT binary layout: one byte key number in Astra numbering, one byte key code and a
        /// BCD value whose width is the type's edit width with no rounding. An unknown type uses 8
        /// digits and a zero value, and error handling matches the other serializers.
        /// </summary>
        public SlpErrCode SerializeScaleDataAstraXt(SlpCommsSerialize ar, DataRow keyRow)
        {
            SlpErrCode nRes = SlpErrCode.OK;
            try
            {
                int nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 1);
                if (!IsPresetKey(ar.m_Scale, nValue))
                {
                    return SlpErrCode.OperationNotSupported;
                }
                // Example: SLP 13 (row 1, column 0 of the 13-column grid) is sent as 9, and SLP
                // 120, the first second-page position, as 45.
                nValue = GetKeyNoAstra(nValue);
                nValue = SerializeByteValueDirect(ar, nValue);
                if (ar.IsReading)
                {
                    nValue = GetSlpKeyNo(ar.m_Scale, nValue);
                    m_tableKeyboardKeys.SetValue(keyRow, 1, nValue);
                }
                int nScaleCode = m_tableKeyboardKeys.GetNumericValue(keyRow, 2);
                nValue = GetScaleKeyCodeAstra(nScaleCode);
                nValue = SerializeByteValueDirect(ar, nValue);
                if (ar.IsReading)
                {
                    // On read nScaleCode becomes the SLP index, so the width lookup below works
                    // the same in both directions.
                    nScaleCode = GetSlpKeyCodeAstra(nValue);
                    m_tableKeyboardKeys.SetValue(keyRow, 2, nScaleCode);
                }

                SlpField typeDef = GetKeyTypeDefAstraXt(nScaleCode);
                int nNumDigits = 8;
                nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 3);
                if (typeDef != null)
                {
                    nNumDigits = typeDef.m_nEditWidth;
                }
                else
                {
                    nValue = 0;
                }
                // do a non-acdb serialize
                nValue = SerializeBcdValueDirect(ar, nValue, nNumDigits);
                // then write compensating delimiter
                if (nNumDigits < 7)
                {
                    // (8 - width) / 2 filler bytes with integer division: width 4 gets 2 bytes,
                    // widths 5 and 6 get 1, and widths 7 and 8 get none.
                    SerializeByteFiller(ar, (8-nNumDigits) / 2);
                }
                if (ar.IsReading)
                {
                    m_tableKeyboardKeys.SetValue(keyRow, 3, nValue);
                }

            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    nRes = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRes = SlpErrCode.InternalSoftError;
                }
            }
            return nRes;
        }
        /// <summary>
        /// AC3000 and MSCU4 ASCII record, written in this order: message number (2), port "02" for
        /// a non-US scale that is not MSCU4, MSCU machine id (2) for MSCU4, page (1), page-relative
        /// key number (2), key code (1) and value (6). Nothing here is stored back in the key row.
        /// </summary>
        public SlpErrCode SerializeScaleDataAc3000(SlpCommsSerialize ar, DataRow keyRow, int nMsgNo)
        {
            SlpErrCode nRes = SlpErrCode.OK;
            try
            {
                int nPreset = m_tableKeyboardKeys.GetNumericValue(keyRow, 1);
                if (!IsPresetKey(ar.m_Scale, nPreset))
                {
                    return SlpErrCode.OperationNotSupported;
                }
                int nPage, nValue;
                // Page 0 holds SLP positions 0 to 119 and page 1 positions from 120.
                if (nPreset < nMaxKeyNo) nPage = 0;
                else nPage = 1;
                SerializeAsciiValueDirect(ar, nMsgNo, 2);
                if (ar.m_nCountryVersion != SlpCountryVersion.US)
                {
                    if (ar.m_Scale.m_nModel != SlpScaleModel.MSCU4)
                    {
                        ar.WriteValue("02");	// port
                    }
                }
                if (ar.m_Scale.m_nModel == SlpScaleModel.MSCU4)
                {
                    SerializeAsciiValueDirect(ar, ar.m_Scale.m_nCurrentMscuMachineId, 2);
                }
                SerializeAsciiValueDirect(ar, nPage, 1);
                // Page-relative number, e.g. SLP 15 and SLP 135 both become 12 and are told apart
                // by the page digit.
                nValue = GetKeyNoAC3000(nPreset);
                SerializeAsciiValueDirect(ar, nValue, 2);
                int nScaleCode = m_tableKeyboardKeys.GetNumericValue(keyRow, 2);
                if (ar.m_Scale.m_nModel == SlpScaleModel.MSCU4)
                {
                    // MSCU4 folds codes into a few values with GetScaleKeyCodeMscu; AC3000 sends
                    // the type's m_nId.
                    nValue = GetScaleKeyCodeMscu(nScaleCode);
                }
                else
                {
                    nValue = GetScaleKeyCodeAC3000(nScaleCode);
                }
                SerializeAsciiValueDirect(ar, nValue, 1);
                nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 3);
                SerializeAsciiValueDirect(ar, nValue, 6);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    nRes = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRes = SlpErrCode.InternalSoftError;
                }
            }
            return nRes;
        }
        /// <summary>
        /// Received keyboard data belongs to the keyboard assigned to the scale. A scale with no
        /// keyboard (id 0 or less) gets the next unused record number from GetUnusedRecordNo and is
        /// assigned it through theScales before the number is returned; the result is always OK.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            // return in-built keyboard id of scale if assigned, else next unused
            nRecNo = scale.m_nKeyboardId;
            if (nRecNo <= 0)
            {
                nRecNo = GetUnusedRecordNo(table);
                theApp.theScales.AssignKeyboardToScale(theApp.theSetup.m_ScaleSettings, scale.m_nId, 0, (int)nRecNo);
            }
            return SlpErrCode.OK;
        }
        /// <summary>
        /// Says whether a keyboard type can be used on a scale model: AstraXT keyboards fit AstraXT
        /// and BC4000 scales, AC3000 fits AC3000 and MSCU4, AC4000 fits AC4000 and AC4000XT, and
        /// any other type only its own model.
        /// </summary>
        public static bool IsCompatableKbdType(SlpScaleModel nScaleModel, SlpScaleModel nKeyboardType)
        {
            switch (nKeyboardType)
            {
                case SlpScaleModel.AstraXT:
                    return (nScaleModel == SlpScaleModel.AstraXT || nScaleModel == SlpScaleModel.BC4000);
                case SlpScaleModel.AC3000:
                    return (nScaleModel == SlpScaleModel.AC3000 || nScaleModel == SlpScaleModel.MSCU4);
                case SlpScaleModel.AC4000:
                    return (nScaleModel == SlpScaleModel.AC4000 || nScaleModel == SlpScaleModel.AC4000XT);
                default:
                    return (nScaleModel == nKeyboardType);
            }
        }
        public int GetSlpKeyNo(SlpScale scale, int nKeyNo)
        {
            return GetSlpKeyNo(scale.m_nModel, nKeyNo);
        }
        /// <summary>
        /// Converts a scale key number to an SLP grid position by model, -1 when it is out of range
        /// or the model is not listed. On Thailand BC4000 scales the static m_bKeyboardBench picks
        /// Astra over BC4000 numbering, so it must already hold the current record's type.
        /// </summary>
        public int GetSlpKeyNo(SlpScaleModel nModel, int nKeyNo)
        {
            switch (nModel)
            {
                case SlpScaleModel.AC3000:
                case SlpScaleModel.MSCU4:
                    return GetSlpKeyNoAc3000(nKeyNo);
                case SlpScaleModel.AC4000:
                case SlpScaleModel.AC4000XT:
                    return GetSlpKeyNoAc4000(nKeyNo);
                case SlpScaleModel.AstraXT:
                    return GetSlpKeyNoAstra(nKeyNo);
                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsThailandBc4000(nModel))
                    {
                        if (m_bKeyboardBench)
                        {
                            return GetSlpKeyNoAstra(nKeyNo);
                        }
                        else
                        {
                            return GetSlpKeyNoBc4000(nKeyNo);
                        }
                    }
                    else
                    {
                        return GetSlpKeyNoBc4000(nKeyNo);
                    }
                default:
                    return -1;
            }
        }
        /// <summary>
        /// AC3000 numbers 1 to 176 run row by row across 11 preset columns, 88 per page, onto the
        /// 15-column grid. Example: key 12 is zero-based 11, row 1, column 0, giving 15; key 100 is
        /// key 12 of the second page, giving 120 + 15 = 135. Zero, negative or larger numbers give
        /// -1.
        /// </summary>
        public int GetSlpKeyNoAc3000(int nKeyNo)
        {
            int nSecondPageIdx;
            if ((nKeyNo <= 0) || (nKeyNo > nNumPresetsAc3000 * 2))
            {
                return -1;
            }
            if (nKeyNo <= nNumPresetsAc3000)
            {
                nSecondPageIdx = 0;
            }
            else
            {
                nSecondPageIdx = 1;
                nKeyNo -= nNumPresetsAc3000;
            }
            nKeyNo--;	// make zero-based
            int nCol = nKeyNo % nNumPresetColsAc3000;
            int nRow = nKeyNo / nNumPresetColsAc3000;
            return (nMaxKeyNo*nSecondPageIdx + nRow * nNumColsAc3000 + nCol);
        }
        /// <summary>
        /// Astra numbers 1 to 88 hold two pages of 44: the first 8 fill row 0 of the 13-column grid
        /// and later ones fill rows of 9 from row 1. Example: key 9 maps to 13, key 44 to row 4,
        /// column 8, which is 60, and key 45 to 120. The upper bound is nNumPresetsAc3000, whose
        /// value 88 equals two Astra pages.
        /// </summary>
        public int GetSlpKeyNoAstra(int nKeyNo)
        {
            int nSecondPageIdx;
            if ((nKeyNo <= 0) || (nKeyNo > nNumPresetsAc3000))
            {
                return -1;
            }
            if (nKeyNo <= nNumPresetsAstra)
            {
                nSecondPageIdx = 0;
            }
            else
            {
                nSecondPageIdx = 1;
                nKeyNo -= nNumPresetsAstra;
            }
            if (nKeyNo <= 8)
                return (nMaxKeyNo * nSecondPageIdx + (nKeyNo - 1));
            else
            {
                nKeyNo -= nNumPresetColsAstra;	// zero-based
                int nCol = nKeyNo % nNumPresetColsAstra;
                int nRow = nKeyNo / nNumPresetColsAstra;
                nRow++;	// add first row
                return (nMaxKeyNo * nSecondPageIdx + nRow * nNumColsAstra + nCol);
            }
        }
        /// <summary>
        /// AC4000 numbers 1 to 186 hold two pages of 93 on the 15-column grid. Keys 1 to 12 fill
        /// row 0, key 13 sits at column 14, keys 14 to 25 fill row 1, keys 26 to 38 fill 13 columns
        /// of row 2, and from 39 rows of 11 start at row 3. Example: 13 gives 14, 38 gives 42, 39
        /// gives 45 and 93 gives row 7, column 10, which is 115.
        /// </summary>
        public int GetSlpKeyNoAc4000(int nKeyNo)
        {
            int nSecondPageIdx;
            if ((nKeyNo <= 0) || (nKeyNo > nNumPresetsAc4000 * 2))
            {
                return -1;
            }
            if (nKeyNo <= nNumPresetsAc4000)
            {
                nSecondPageIdx = 0;
            }
            else
            {
                nSecondPageIdx = 1;
                nKeyNo -= nNumPresetsAc4000;
            }
            int nCol,nRow;
            if (nKeyNo < nNumColsAstra)
            {
                nRow = 0;
                nCol = nKeyNo-1;
            }
            else if (nKeyNo == nNumColsAstra)
            {
                nRow = 0;
                nCol = nNumColsBc4000;
            }
            else  if (nKeyNo < 26)
            {
                nRow = 1;
                nCol = nKeyNo-nNumColsBc4000;
            }
            else if (nKeyNo < 39)
            {
                nRow = 2;
                nCol = nKeyNo - 26; // blank spot at end
            }
            else
            {
                nRow = 3 + (nKeyNo - 39) / nNumPresetColsAc3000;
                nCol = (nKeyNo - 39) % nNumPresetColsAc3000;
            }
            return (nMaxKeyNo * nSecondPageIdx + nRow * nNumColsAc3000 + nCol);

        }
        /// <summary>
        /// BC4000 numbers 1 to 170 hold two pages of 85 on the 14-column grid. Keys 1 to 11 fill
        /// row 0, key 12 sits at column 13, keys 13 to 23 fill row 1, keys 24 to 35 fill 12 columns
        /// of row 2, and from 36 rows of 10 start at row 3. Example: 12 gives 13, 35 gives 39, 36
        /// gives 42 and 85 gives row 7, column 9, which is 107.
        /// </summary>
        public int GetSlpKeyNoBc4000(int nKeyNo)
        {
            int nSecondPageIdx;
            if ((nKeyNo <= 0) || (nKeyNo > nNumPresetsBc4000 * 2))
            {
                return -1;
            }
            if (nKeyNo <= nNumPresetsBc4000)
            {
                nSecondPageIdx = 0;
            }
            else
            {
                nSecondPageIdx = 1;
                nKeyNo -= nNumPresetsBc4000;
            }
            int nCol, nRow;
            if (nKeyNo < 12)
            {
                nRow = 0;
                nCol = nKeyNo-1;
            }
            else if (nKeyNo == 12)
            {
                nRow = 0;
                nCol = nNumColsAstra;
            }
            else if (nKeyNo < 24)
            {
                nRow = 1;
                nCol = nKeyNo-nNumColsAstra;
            }
            else if (nKeyNo < 36)
            {
                nRow = 2;
                nCol = nKeyNo - 24;
            }
            else
            {
                nRow = 3 + (nKeyNo-36) / nNumPresetColsBc4000;
                nCol = (nKeyNo - 36) % nNumPresetColsBc4000;
            }
            return (nMaxKeyNo * nSecondPageIdx + nRow * nNumColsBc4000 + nCol);
        }
        /// <summary>
        /// Inverse of GetSlpKeyNoAc3000 within one page: returns 1 to 88 for a preset position and
        /// -1 for the non-preset columns 11 to 14, while the caller sends the page separately.
        /// Example: SLP 15 is row 1, column 0, giving 12.
        /// </summary>
        public int GetKeyNoAC3000(int nKeyNo)
        {
            int nPage;
            if (nKeyNo < nMaxKeyNo) nPage = 0;
            else nPage = 1;
            int nVal = nKeyNo - nPage * nMaxKeyNo;
            int nCol = nVal % nNumColsAc3000;
            int nRow = nVal / nNumColsAc3000;
            if (nCol >= nNumPresetColsAc3000)
            {
                return -1;
            }
            return nRow * nNumPresetColsAc3000 + nCol + 1;
        }
        /// <summary>
        /// Inverse of GetSlpKeyNoAstra including the page: row 0 gives column + 1, later rows give
        /// row * 9 + column, and page 1 adds 44. Example: SLP 60 (row 4, column 8) gives 44 and SLP
        /// 120 gives 45. Non-preset positions are not rejected here; the serializers in this class
        /// check IsPresetKey first.
        /// </summary>
        public int GetKeyNoAstra(int nKeyNo)
        {
            int nPage;
            if (nKeyNo < nMaxKeyNo) nPage = 0;
            else nPage = 1;
            int nVal = nKeyNo - nPage * nMaxKeyNo;
            int nCol = nVal % nNumColsAstra;
            int nRow = nVal / nNumColsAstra;
            if (nRow == 0)
                nVal = nCol + 1;
            else
                nVal = nRow * nNumPresetColsAstra + nCol;
            return nNumPresetsAstra * nPage + nVal;
        }
        /// <summary>
        /// Inverse of GetSlpKeyNoAc4000 including the page offset of 93. The row offsets 1, 14, 26
        /// and row * 11 + 6 step over the grid gaps, and column 14 of row 0 is pulled back to 12 so
        /// SLP 14 reads back as 13. Example: SLP 15 gives 14, SLP 42 gives 38 and SLP 45 gives 39.
        /// </summary>
        public int GetKeyNoAc4000(int nKeyNo)
        {
            int nPage;
            if (nKeyNo < nMaxKeyNo) nPage = 0;
            else nPage = 1;
            int nVal = nKeyNo - nPage * nMaxKeyNo;

            int nCol = nVal % nNumColsAc3000;
            int nRow = nVal / nNumColsAc3000;

            // require offsets for non-preset spaces to be able to read back 44 and keep pre-set matrix layout
            switch (nRow)
            {
                case 0:
                    if (nCol > 12) nCol = 12;
                    return nNumPresetsAc4000 * nPage + nCol + 1;
                case 1:
                    return nNumPresetsAc4000 * nPage + nNumPresetColsAc3000 + 3 + nCol;
                case 2:
                    // one non-preset key on 4th row
                    return nNumPresetsAc4000 * nPage + (nNumPresetColsAc3000 * 2) + 4 + nCol;
                default:
                    return nNumPresetsAc4000 * nPage + nRow * nNumPresetColsAc3000 + 6 + nCol;
            }
        }
        /// <summary>
        /// Inverse of GetSlpKeyNoBc4000 including the page offset of 85. Column 13 of row 0 is
        /// pulled back to 11 so SLP 13 reads back as 12; rows 1 and 2 start at 13 and 24, later
        /// rows at row * 10 + 6. Example: SLP 14 gives 13, SLP 39 gives 35 and SLP 42 gives 36.
        /// </summary>
        public int GetKeyNoBc4000(int nKeyNo)
        {
            int nPage;
            if (nKeyNo < nMaxKeyNo) nPage = 0;
            else nPage = 1;
            int nVal = nKeyNo - nPage * nMaxKeyNo;

            int nCol = nVal % nNumColsBc4000;
            int nRow = nVal / nNumColsBc4000;

            // require offsets for non-preset spaces to be able to read back 44 and keep pre-set matrix layout
            switch (nRow)
            {
                case 0:
                    if (nCol > nNumPresetColsAc3000) nCol = nNumPresetColsAc3000;
                    return nNumPresetsBc4000 * nPage + nCol + 1;
                case 1:
                    return nNumPresetsBc4000 * nPage + nNumPresetColsBc4000 + 3 + nCol;
                case 2:
                    // two non-preset keys on 4th row
                    return nNumPresetsBc4000 * nPage + (nNumPresetColsBc4000 * 2) + 4 + nCol;
                default:
                    return nNumPresetsBc4000 * nPage + nRow * nNumPresetColsBc4000 + 6 + nCol;
            }
        }
        /// <summary>
        /// SLP key codes are indices into a model's key type list and scale key codes are the m_nId
        /// of that entry; an index past the end of the list sends 0. The Astra, AC4000 and BC4000
        /// variants below work the same way on their own lists.
        /// </summary>
        public int GetScaleKeyCodeAC3000(int nKeyCode)
        {
            SlpField typeDef;
            typeDef = GetKeyTypeDefAc3000(nKeyCode);
            if (typeDef == null)
            {
                return 0;
            }
            else
            {
                return typeDef.m_nId;
            }
        }
        /// <summary>
        /// Scale codes up to 2 pass through unchanged, code 9 becomes 3, and any other code above 2
        /// becomes 0, as does an index past the end of the list.
        /// </summary>
        public int GetScaleKeyCodeMscu(int nKeyCode)
        {
            SlpField typeDef;
            // key number is actually a code!
            typeDef = GetKeyTypeDefAc3000(nKeyCode);
            if (typeDef == null)
            {
                return 0;
            }
            else if (typeDef.m_nId == 9)
            {
                return 3;	// manager mode
            }
            else if (typeDef.m_nId > 2)
            {
                // other preset see page 213 of mscu manual
                return 0;
            }
            else
            {
                return typeDef.m_nId;
            }
        }
        public int GetScaleKeyCodeAstra(int nKeyCode)
        {
            SlpField typeDef;
            typeDef = GetKeyTypeDefAstraXt(nKeyCode);
            if (typeDef == null)
            {
                return 0;
            }
            else
            {
                return typeDef.m_nId;
            }
        }
        public int GetScaleKeyCodeAC4000(int nKeyCode)
        {
            SlpField typeDef;
            typeDef = GetKeyTypeDefAc4000(nKeyCode);
            if (typeDef == null)
            {
                return 0;
            }
            else
            {
                return typeDef.m_nId;
            }
        }
        /// <summary>
        /// True only for an Astra key type that is both defined and enabled.
        /// </summary>
        public static bool AstraFieldExist(int nAstraKeyType)
        {
            SlpField typeDef;
            typeDef = GetKeyTypeDefAstraXt(nAstraKeyType);
            if (typeDef == null || !typeDef.m_bIsEnabled)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Index lookup into the current setup's AC3000 key type list; an index at or past the end
        /// gives null, as in the three lookups below for the other lists.
        /// </summary>
        public static SlpField GetKeyTypeDefAc3000(int nKeyCode)
        {
            if (nKeyCode >= theApp.theSetup.m_PresetKeySettings.m_aKeyTypesAc3000.m_aFields.Count)
            {
                return null;
            }
            return (SlpField)(theApp.theSetup.m_PresetKeySettings.m_aKeyTypesAc3000.m_aFields[nKeyCode]);
        }
        public static SlpField GetKeyTypeDefAstraXt(int nKeyCode)
        {
            if (nKeyCode >= theApp.theSetup.m_PresetKeySettings.m_aKeyTypesAstra.m_aFields.Count)
            {
                return null;
            }
            return (SlpField)(theApp.theSetup.m_PresetKeySettings.m_aKeyTypesAstra.m_aFields[nKeyCode]);
        }
        public static SlpField GetKeyTypeDefAc4000(int nKeyCode)
        {
            if (nKeyCode >= theApp.theSetup.m_PresetKeySettings.m_aKeyTypesAc4000.m_aFields.Count)
            {
                return null;
            }
            return (SlpField)(theApp.theSetup.m_PresetKeySettings.m_aKeyTypesAc4000.m_aFields[nKeyCode]);
        }
        public static SlpField GetKeyTypeDefBc4000(int nKeyCode)
        {
            if (nKeyCode >= theApp.theSetup.m_PresetKeySettings.m_aKeyTypesBc4000.m_aFields.Count)
            {
                return null;
            }
            return (SlpField)(theApp.theSetup.m_PresetKeySettings.m_aKeyTypesBc4000.m_aFields[nKeyCode]);
        }
        /// <summary>
        /// Reverse of GetScaleKeyCodeBC4000, searching the BC4000 list through GetSlpKeyCode.
        /// </summary>
        public int GetSlpKeyCodeBC4000(int nKeyCode)
        {
            return GetSlpKeyCode(nKeyCode, theApp.theSetup.m_PresetKeySettings.m_aKeyTypesBc4000);
        }
        public int GetScaleKeyCodeBC4000(int nKeyCode)
        {
            SlpField typeDef;
            typeDef = GetKeyTypeDefBc4000(nKeyCode);
            if (typeDef == null)
            {
                return 0;
            }
            else
            {
                return typeDef.m_nId;
            }
        }
        /// <summary>
        /// Thailand BC4000 bench layout in Astra key numbering: one byte key number, one byte port
        /// (1 when sending, skipped when reading), one byte key code and an 8-digit BCD value
        /// padded as in SerializeScaleDataAc4000Xt. Unlike that method, a missing type or zero edit
        /// width still sends the stored value in all 8 digits.
        /// </summary>
        public SlpErrCode SerializeScaleDataBc4000Bench(SlpCommsSerialize ar, DataRow keyRow)
        {
            SlpErrCode nRes = SlpErrCode.OK;
            try
            {
                int nValue = 0;
                if (ar.IsWriting)
                {
                    // Set before the preset check so IsPresetKey, and any later BC4000 call, apply
                    // the bench rules on a Thailand scale.
                    m_bKeyboardBench = true;
                }
                // 1 byte key number no sign
                if (ar.IsWriting)
                {
                    nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 1);
                    if (!IsPresetKey(ar.m_Scale, nValue))
                    {
                        return SlpErrCode.OperationNotSupported;
                    }
                    // bench type writes astra key number
                    nValue = GetKeyNoAstra(nValue);
                    SerializeByteValueDirect(ar, nValue);
                }
                else
                {
                    nValue = SerializeByteValueDirect(ar, nValue);
                    // Reading relies on m_bKeyboardBench already being true, set by
                    // ProcessReceivedRecord from the type byte, so GetSlpKeyNo uses Astra
                    // numbering.
                    nValue = GetSlpKeyNo(ar.m_Scale, nValue);
                    m_tableKeyboardKeys.SetValue(keyRow, 1, nValue);
                }
                // 1 byte port no, no sign
                if (ar.IsWriting)
                {
                    // The byte carries 1, the value GetKeyRow reads back as the bench type.
                    nValue = SerializeByteValueDirect(ar, 1);
                }
                else
                {
                    ar.m_nOffset++;	// skip this byte, we have bench type flag
                }
                // 1 byte
                nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 2);
                nValue = GetScaleKeyCodeBC4000(nValue);
                nValue = SerializeByteValueDirect(ar, nValue);
                // Converted back in both directions: when writing, the sent code maps to the first
                // list index with that m_nId, and that index drives the type lookup below.
                nValue = GetSlpKeyCodeBC4000(nValue);
                if (ar.IsReading)
                {
                    m_tableKeyboardKeys.SetValue(keyRow, 2, nValue);
                }

                // 4 byte bcd fixed length
                SlpField typeDef = GetKeyTypeDefBc4000(nValue);
                nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 3);
                if (typeDef == null || typeDef.m_nEditWidth == 0)
                {
                    nValue = SerializeBcdValueDirect(ar, nValue, (int)FieldWidths.Acdb321);
                }
                else
                {
                    // typedef is even length, even if value (unused) is odd
                    int nNumDigits = typeDef.m_nEditWidth;
                    if (nNumDigits % 2 == 1)
                        nNumDigits++;
                    // don't let width exceed what we are assigning to this fixed field
                    if (nNumDigits > (int)FieldWidths.Acdb321)
                        nNumDigits = (int)FieldWidths.Acdb321;
                    nValue = SerializeBcdValueDirect(ar, nValue, nNumDigits);
                    // fill rest of 8 bcd with 0s
                    if (nNumDigits < (int)FieldWidths.Acdb321)
                    {
                        SerializeBcdValueDirect(ar, (int)0, (int)FieldWidths.Acdb321 - nNumDigits);
                    }
                }
                if (ar.IsReading)
                {
                    m_tableKeyboardKeys.SetValue(keyRow, 3, nValue);
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    nRes = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRes = SlpErrCode.InternalSoftError;
                }
            }
            return nRes;
        }
        /// <summary>
        /// BC4000 binary layout in BC4000 key numbering: one byte key number, a skipped byte on the
        /// Thailand variant, one byte key code and an 8-digit BCD value padded as in the bench
        /// layout.
        /// </summary>
        public SlpErrCode SerializeScaleDataBc4000China(SlpCommsSerialize ar, DataRow keyRow)
        {
            SlpErrCode nRes = SlpErrCode.OK;
            try
            {
                if (ar.IsWriting)
                {
                    // A Thailand scale sending this layout clears the bench flag first, so
                    // IsPresetKey and GetSlpKeyNo use BC4000 rules.
                    if (SlpUtils.IsThailandBc4000(ar.Model))
                    {
                        m_bKeyboardBench = false;
                    }
                }
                int nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 1);
                if (!IsPresetKey(ar.m_Scale, nValue))
                {
                    return SlpErrCode.OperationNotSupported;
                }
                nValue = GetKeyNoBc4000(nValue);
                nValue = SerializeByteValueDirect(ar, nValue);
                if (ar.IsReading)
                {
                    nValue = GetSlpKeyNo(ar.m_Scale, nValue);
                    m_tableKeyboardKeys.SetValue(keyRow, 1, nValue);
                }
                // m_nOffset moves past one byte in both directions; when reading it is the byte
                // GetKeyRow took as nType.
                if (SlpUtils.IsThailandBc4000(ar.Model))
                {
                    ar.m_nOffset++;	// skip this byte, we have bench type flag
                }
                int nScaleCode = m_tableKeyboardKeys.GetNumericValue(keyRow, 2);
                nValue = GetScaleKeyCodeBC4000(nScaleCode);
                nValue = SerializeByteValueDirect(ar, nValue);
                nValue = GetSlpKeyCodeBC4000(nValue);
                if (ar.IsReading)
                {
                    m_tableKeyboardKeys.SetValue(keyRow, 2, nValue);
                }

                // The type lookup uses the SLP index that the sent or received code maps back to.
                SlpField typeDef = GetKeyTypeDefBc4000(nValue);
                nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 3);
                if (typeDef == null || typeDef.m_nEditWidth == 0)
                {
                    nValue = SerializeBcdValueDirect(ar, nValue, (int)FieldWidths.Acdb321);
                }
                else
                {
                    // typedef is even length, even if value (unused) is odd
                    int nNumDigits = typeDef.m_nEditWidth;
                    if (nNumDigits % 2 == 1)
                        nNumDigits++;
                    // don't let width exceed what we are assigning to this fixed field
                    if (nNumDigits > (int)FieldWidths.Acdb321)
                        nNumDigits = (int)FieldWidths.Acdb321;
                    nValue = SerializeBcdValueDirect(ar, nValue, nNumDigits);
                    // fill rest of 8 bcd with 0s
                    if (nNumDigits < (int)FieldWidths.Acdb321)
                    {
                        SerializeBcdValueDirect(ar, (int)0, (int)FieldWidths.Acdb321 - nNumDigits);
                    }
                }
                if (ar.IsReading)
                {
                    m_tableKeyboardKeys.SetValue(keyRow, 3, nValue);
                }

            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    nRes = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRes = SlpErrCode.InternalSoftError;
                }
            }
            return nRes;
        }
        /// <summary>
        /// BC4000 text layout of four EMZ fields: key number, port, key code and value. nKbdType,
        /// the keyboard record's type when sending and the received type when reading, picks Astra
        /// or BC4000 key numbering and the port value.
        /// </summary>
        public SlpErrCode SerializeScaleDataBc4000(SlpCommsSerialize ar, DataRow keyRow, SlpScaleModel nKbdType)
        {
            SlpErrCode nRes = SlpErrCode.OK;
            try
            {
                int nValue = 0;
                // 1 byte key number with sign
                if (ar.IsWriting)
                {
                    nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 1);
                    // The static IsPresetKey is given the keyboard type rather than the scale, so
                    // an AstraXT keyboard is checked with the AstraXT rules.
                    if (!IsPresetKey(nKbdType, nValue))
                    {
                        return SlpErrCode.OperationNotSupported;
                    }
                    if (nKbdType == SlpScaleModel.AstraXT)
                    {
                        nValue = GetKeyNoAstra(nValue);
                    }
                    else
                    {
                        nValue = GetKeyNoBc4000(nValue);
                    }
                    SerializeEmzValueDirect(ar, nValue);
                }
                else
                {
                    nValue = SerializeEmzValueDirect(ar, nValue);
                    nValue = GetSlpKeyNo(nKbdType, nValue);
                    m_tableKeyboardKeys.SetValue(keyRow, 1, nValue);
                }
                // 1 byte port no with sign (1 if bench type)
                if (ar.IsWriting)
                {
                    if (nKbdType == SlpScaleModel.AstraXT)
                    {
                        SerializeEmzValueDirect(ar, 1);
                    }
                    else
                    {
                        // 0 and 1 match the type values GetKeyRow reads back, 1 meaning the
                        // AstraXT layout.
                        SerializeEmzValueDirect(ar, 0);
                    }
                }
                else
                {
                    // The received port field is skipped; nKbdType already carries the type.
                    ar.SkipValue(1);
                }

                // 1 byte key code with sign
                nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 2);
                nValue = GetScaleKeyCodeBC4000(nValue);
                nValue = SerializeEmzValueDirect(ar, nValue);
                if (ar.IsReading)
                {
                    nValue = GetSlpKeyCodeBC4000(nValue);
                    m_tableKeyboardKeys.SetValue(keyRow, 2, nValue);
                }
                // 4 byte number with sign
                nValue = m_tableKeyboardKeys.GetNumericValue(keyRow, 3);
                nValue = SerializeEmzValueDirect(ar, nValue);
                if (ar.IsReading)
                {
                    m_tableKeyboardKeys.SetValue(keyRow, 3, nValue);
                }

            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    nRes = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRes = SlpErrCode.InternalSoftError;
                }
            }
            return nRes;

        }
        /// <summary>
        /// Reverse of GetScaleKeyCodeAC3000; this and the next two methods wrap GetSlpKeyCode with
        /// one model's list.
        /// </summary>
        public int GetSlpKeyCodeAC3000(int nKeyCode)
        {
            return GetSlpKeyCode(nKeyCode, theApp.theSetup.m_PresetKeySettings.m_aKeyTypesAc3000);
        }
        public int GetSlpKeyCodeAstra(int nKeyCode)
        {
            return GetSlpKeyCode(nKeyCode, theApp.theSetup.m_PresetKeySettings.m_aKeyTypesAstra);
        }
        public int GetSlpKeyCodeAC4000(int nKeyCode)
        {
            return GetSlpKeyCode(nKeyCode, theApp.theSetup.m_PresetKeySettings.m_aKeyTypesAc4000);
        }
        /// <summary>
        /// Linear search for the first entry whose scale id m_nId equals nKeyCode, returning its
        /// index. An unknown code gives 0, the same as a match on the first entry, and duplicated
        /// ids resolve to the lower index.
        /// </summary>
        public int GetSlpKeyCode(int nKeyCode, SlpFieldList aKeyTypes)
        {
            for (int i = 0; i < aKeyTypes.m_aFields.Count; i++)
            {
                if (((SlpField)aKeyTypes.m_aFields[i]).m_nId == nKeyCode) // search for scale format id
                {
                    return i;		// slp format index
                }
            }
            return 0;
        }
        // is used by form too
        public bool IsPresetKey(SlpScale scale, int nKeyNo)
        {
            return IsPresetKey(scale.m_nModel, nKeyNo);
        }
        /// <summary>
        /// Says whether an SLP grid position holds a preset key for the model. Second-page
        /// positions are first brought down by 120, then the column is checked: AC3000 and MSCU4
        /// below 11; AC4000 below 12 in rows 0 to 2 and below 11 later, plus 14 and 42; AstraXT 8
        /// in row 0 and 9 in rows 1 to 4; BC4000 below 11 in rows 0 to 2 and below 10 in rows 3 to
        /// 7, plus 13 and 39, or the AstraXT rules on a Thailand scale while m_bKeyboardBench is
        /// set.
        /// </summary>
        public static bool IsPresetKey(SlpScaleModel nModel, int nKeyNo)
        {
            int nCol, nRow;
            switch (nModel)
            {
                case SlpScaleModel.AC3000:
                case SlpScaleModel.MSCU4:
                    if (nKeyNo >= nMaxKeyNo)
                    {
                        nKeyNo -= nMaxKeyNo;
                    }
                    nCol = nKeyNo % nNumColsAc3000;
                    return (nCol < nNumPresetColsAc3000);
                case SlpScaleModel.AC4000:
                case SlpScaleModel.AC4000XT:
                    if (nKeyNo >= nMaxKeyNo)
                    {
                        nKeyNo -= nMaxKeyNo;
                    }
                    switch (nKeyNo)
                    {
                        // Positions 14 and 42 are where GetSlpKeyNoAc4000 puts scale keys 13 and
                        // 38, outside the 12-column test below.
                        case 14:
                        case 42:
                            // non-preset spaces on astra-style type 4 keyboard layout
                            return true;
                        default:
                            nCol = nKeyNo % nNumColsAc3000;
                            nRow = nKeyNo / nNumColsAc3000;
                            if (nRow < 3)
                                return (nCol < 12);	// 12 astra-style keys
                            else
                                return (nCol < nNumPresetColsAc3000);
                    }
                case SlpScaleModel.AstraXT:
                    if (nKeyNo >= nMaxKeyNo)
                    {
                        nKeyNo -= nMaxKeyNo;
                    }
                    nCol = nKeyNo % nNumColsAstra;
                    nRow = nKeyNo / nNumColsAstra;
                    if (nRow == 0)
                        return (nCol < 8);	// first row = 8
                    else if (nRow >= nNumRowsAstra)
                        return false;
                    else
                        return (nCol < nNumPresetColsAstra);
                case SlpScaleModel.BC4000:
                    if (SlpUtils.IsThailandBc4000(nModel))
                    {
                        if (m_bKeyboardBench)
                        {
                            if (nKeyNo >= nMaxKeyNo)
                            {
                                nKeyNo -= nMaxKeyNo;
                            }
                            nCol = nKeyNo % nNumColsAstra;
                            nRow = nKeyNo / nNumColsAstra;
                            if (nRow == 0)
                                return (nCol < 8);	// first row = 8
                            else if (nRow >= nNumRowsAstra)
                                return false;
                            else
                                return (nCol < nNumPresetColsAstra);
                        }
                        else
                        {
                            if (nKeyNo >= nMaxKeyNo)
                            {
                                nKeyNo -= nMaxKeyNo;
                            }
                            switch (nKeyNo)
                            {
                                // Positions 13 and 39 hold scale keys 12 and 35 from
                                // GetSlpKeyNoBc4000, which the column test below would reject.
                                case 13:
                                case 39:
                                    // non-preset spaces on astra-style type 4 keyboard layout
                                    return true;
                                default:
                                    nCol = nKeyNo % nNumColsBc4000;
                                    nRow = nKeyNo / nNumColsBc4000;
                                    if (nRow < 3)
                                        return (nCol < nNumPresetColsAc3000);
                                    else if (nRow >= 8)
                                        return false;
                                    else
                                        return (nCol < nNumPresetColsBc4000);
                            }
                        }
                    }
                    else
                    {
                        if (nKeyNo >= nMaxKeyNo)
                        {
                            nKeyNo -= nMaxKeyNo;
                        }
                        switch (nKeyNo)
                        {
                            // Same exceptions as the Thailand BC4000 branch above.
                            case 13:
                            case 39:
                                // non-preset spaces on astra-style type 4 keyboard layout
                                return true;
                            default:
                                nCol = nKeyNo % nNumColsBc4000;
                                nRow = nKeyNo / nNumColsBc4000;
                                if (nRow < 3)
                                    return (nCol < nNumPresetColsAc3000);
                                else if (nRow >= 8)
                                    return false;
                                else
                                    return (nCol < nNumPresetColsBc4000);
                        }
                    }
                default:
                    return false;
            }
        }
        /// <summary>
        /// Scans upward from nKeyNo, itself included, for the first preset position below 240 (both
        /// pages) and returns it, or -1 when none is left. Example: for AC3000 starting at 11,
        /// columns 11 to 14 are not presets, so 15 is returned. For BC4000 the answer depends on
        /// m_bKeyboardBench through IsPresetKey.
        /// </summary>
        public static int NextPresetKeyNo(SlpScaleModel nModel, int nKeyNo)
        {
            for (; (nKeyNo < nMaxKeyNo * 2) && !IsPresetKey(nModel, nKeyNo); nKeyNo++)
                ;
            if (nKeyNo >= nMaxKeyNo * 2)
                return -1;
            else
                return nKeyNo;
        }

    }
}
