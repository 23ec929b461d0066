/*
 * Moves UNI7 self-service preset keyboards between the local database and a scale, one page of 36
 * keys per message, and builds default key rows for the editor. Uni7SelfPresetsTable holds one row
 * per keyboard, and its child table holds one row per key. On send, each call to GetScaleSendData
 * or GetScaleDeleteData serialises one page and moves the scale's m_nSendKeyNo on by 36, until the
 * key rows run out and it returns false. On receive, ReadReceiveRecNo picks the keyboard number,
 * and ProcessReceivedRecord reads one page into new key rows and then swaps them in for that
 * page's stored rows. Uni7SelfServicePresetKeyTable defines the key fields and fills key rows with
 * their defaults.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Uni7SelfPresetsTable definitions and handling code
    /// </summary>
    /// 
    [Serializable]
    public class Uni7SelfPresetsTable : SlpDbTable
    {
        /// <summary>
        /// UNI7 message numbers of the self-service presets: data 1072, its request 2072 (as in
        /// Uni3SelfPresetsTable) and its delete 72.
        /// </summary>
        public enum SlpMsgId
        {
            msgDeleteAll = 72,
            msgSelfServicePresetsEos = 1072,
            msgCommandSelfServicePresetsEos = 2072
        }

        /// <summary>
        /// Keyboard number whose stored keys are cleared when page 1 is received.
        /// ProcessReceivedRecord sets it from the scale before serialising, so it must be set
        /// before a read reaches SerializeScaleDataUni7Self.
        /// </summary>
        public long m_nCurrentKeyNo;
        /// <summary>
        /// Key table used as the schema for every child key row this class reads, writes or builds.
        /// All field ids passed to it refer to Uni7SelfServicePresetKeyTable.AddTableFields.
        /// </summary>
        public Uni7SelfServicePresetKeyTable m_tableUni7SelfPresetKeys;
        /// <summary>
        /// Written by CheckPageType and read by GetKeyRows. When true, sending stops one page
        /// early.
        /// </summary>
        public bool m_bIs2PageKeyboartType = true;

        public Uni7SelfPresetsTable()
            : base()
        {
        }

        public override void AddTableFields()
        {
            // Field 0 is the record number. Field 2 holds the page count, or on receive the number
            // of the last page read.
            AddField("KeyboardNo", dbType.dbInteger, 0); 
            AddField("Name", dbType.dbText, 1, 40);
            AddField("KeyboardPages", dbType.dbInteger, 2); 
        }
        public override int FieldCnt
        {
            get
            {
                // Matches the three fields added in AddTableFields.
                return 3 ;
            }
        }

        public override long MaxRecNo
        {
            get
            {
                return 999 ;
            }
        }

        public override void SetDefaults(
            DataRow dataRow,
            long nRecNo
            )
        {
            // A new keyboard gets its record number, a name of the table's display name plus that
            // number (record 5 becomes "<name> 5"), and a page count of 2.
            SetValue(dataRow, 0, (decimal)nRecNo) ;
            SetValue(
                dataRow,
                1,
                SlpUtils.GetSlpDataTableName(SlpDataTableId.Uni7SelfPresets) + " " + nRecNo.ToString()) ;

            SetValue(dataRow, 2, 2);
        }
        public override bool GetScaleSendData(
            SlpCommsSerialize ar, 
            DataRow row,
            long nRecNo,
            out int nMsgNo
            )
        {
            // Sends one page of up to 36 keys per call. The caller keeps calling while this
            // returns true, and the scale's m_nSendKeyNo carries the position from one call to the
            // next.
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.UNI7)
            {
                nMsgNo = (int)SlpMsgId.msgSelfServicePresetsEos;

                bool bIsEnd;
                int nKeysNum = 0;
                int nPageNo = 1;

                // Must run before GetKeyRows, which reads the page type this sets.
                CheckPageType(nRecNo, ar);

                ArrayList aChildRows = GetKeyRows(
                    ar,
                    nRecNo,
                    (int)ar.m_Scale.m_nSendKeyNo,
                    out bIsEnd);

                // Nothing is left to send, so false ends the send loop for this keyboard.
                if (bIsEnd)
                    return false;

                // Page numbers start at 1 and follow from the key position. For example,
                // m_nSendKeyNo 0 gives page 1, 36 gives page 2 and 72 gives page 3.
                nPageNo = ((int)ar.m_Scale.m_nSendKeyNo / Uni7SelfServicePresetKeyTable.m_nSelfKeysNum) + 1;

                SlpErrCode nError = SerializeScaleDataUni7Self(
                    ar, 
                    row, 
                    aChildRows,
                    ref nPageNo,
                    ref nKeysNum);
                
                // nKeysNum counts every slot, null ones included, so the position moves on by a
                // whole page of 36 each call.
                ar.m_Scale.m_nSendKeyNo = ar.m_Scale.m_nSendKeyNo + nKeysNum;

                // A serialisation failure also returns false, which stops the loop.
                return (nError == SlpErrCode.OK) ? true : false;
            }

            return false;
        }
        /// <summary>
        /// Reads KeyboardPages of the keyboard being sent. Only the value 2 selects the two-page
        /// layout. Any other value gives the full layout, and a missing row falls back to two
        /// pages.
        /// </summary>
        private void CheckPageType(long nRecNo, SlpCommsSerialize ar)
        {
            DataRow[] rows = null;
            DataRow row = null;

            rows = ar.m_Table.GetDataTable().Select("KeyboardNo = " + nRecNo.ToString());

            if (rows.Length >= 1)
            {
                row = rows[0];
                if (GetNumericValue(row, 2) == 2)
                    m_bIs2PageKeyboartType = true;
                else
                    m_bIs2PageKeyboartType = false;
            }
            else
                m_bIs2PageKeyboartType = true;
        }
        /// <summary>
        /// Returns 36 slots for the page that starts at nSendKeyNo, or null with bIsEnd set once
        /// that position has run past the stored keys. Child rows come back from FindRows in stored
        /// order, and a row lands in slot KeyNo − nSendKeyNo only when its KeyNo falls inside the
        /// page. Slots with no matching row stay null.
        /// </summary>
        public ArrayList GetKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, out bool bIsEnd)
        {
            SlpDbServerTable keyTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
            DataTable keyDataTable = keyTable.GetDataTable();
            DataRow[] chlidRows = keyTable.FindRows(keyDataTable, nRecNo, nRecNo);
      
            ArrayList keyRows = new ArrayList();

            // With two-page keyboards the last stored page is held back. For example, with 108 key
            // rows, positions 0 and 36 are sent and 72 ends the loop.
            if (nSendKeyNo >= chlidRows.Length)
            {
                bIsEnd = true;
                return null;
            }
            else if (m_bIs2PageKeyboartType && nSendKeyNo >= (chlidRows.Length - Uni7SelfServicePresetKeyTable.m_nSelfKeysNum))
            {
                bIsEnd = true;
                return null;
            }
            // Pre-filling the list with nulls lets rows be placed by index rather than appended.
            for (int i = 0; i < Uni7SelfServicePresetKeyTable.m_nSelfKeysNum; i++)
            {
                keyRows.Add(null);
            }

            bIsEnd = false;

            for (int i = 0; i < keyRows.Count && i + nSendKeyNo < chlidRows.Length; i++)
            {
                DataRow row = chlidRows[i+nSendKeyNo];
                int keyNo = keyTable.m_clientTable.GetNumericValue(row, 3);
                
                // Example: with nSendKeyNo 36, a row whose KeyNo is 40 goes to slot 4. A row whose
                // KeyNo lies outside 36..71 is left out.
                if (nSendKeyNo <= keyNo && keyNo < nSendKeyNo + Uni7SelfServicePresetKeyTable.m_nSelfKeysNum)
                {
                    keyRows[(keyNo - nSendKeyNo)] = row;
                }
            }

            return keyRows;
        }
        /// <summary>
        /// Reads or writes one page message, depending on ar.IsReading. Each key is three skipped
        /// values, key type, key data, then two skipped values. Reading and writing use the same
        /// layout so the message stays in step. On read, nPageNo is replaced by the page number
        /// from the message and new rows are appended to aChildRows. nKeysNum is raised once per
        /// key or slot handled.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7Self(
            SlpCommsSerialize ar,
            DataRow row,
            ArrayList aChildRows,
            ref int nPageNo,
            ref int nKeysNum)
        {
            SlpErrCode nError = SlpErrCode.OK;

            try
            {
                if (ar.IsReading)
                {
                    SlpDbServerTable childTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
                    DataTable childDataTable = childTable.GetDataTable();
                    bool bIsDeleted = false;

					// The page number comes first in the message and decides how the rows below
					// are numbered.
					nPageNo = m_tableUni7SelfPresetKeys.SerializeEmzValueDirect(ar, nPageNo);

                    // Page 1 begins a full keyboard upload, so every stored key of m_nCurrentKeyNo
                    // is removed before the pages are rebuilt.
                    if (nPageNo == 1)
                    {
                        string strDel = "KeyboardNo = " + m_nCurrentKeyNo.ToString() + " And KeyNo >= 0";
					    childTable.DeleteSelectedRows(strDel, ref bIsDeleted);
                    }

                    // 36 matches m_nSelfKeysNum, one full page.
                    for (int i = 0; i < 36; i++)
                    {
				        DataRow childRow = childDataTable.NewRow();

				        m_tableUni7SelfPresetKeys.SetDefaults( childRow,
                            (long)ar.m_Scale.m_nKeyboardId, 2);
						// Stored PageNo is zero-based and KeyNo runs across pages. For example,
						// received page 2 with i = 5 gives PageNo 1 and KeyNo 41.
						m_tableUni7SelfPresetKeys.SetValue( childRow, 2, nPageNo-1);
				        m_tableUni7SelfPresetKeys.SetValue( childRow, 3, (((nPageNo-1)*Uni7SelfServicePresetKeyTable.m_nSelfKeysNum)+i));
				        // Received keys are always marked as keyboard type 2, overriding the
				        // default.
				        m_tableUni7SelfPresetKeys.SetValue( childRow, 1, 2);

				        m_tableUni7SelfPresetKeys.SkipEmzValue( ar, 3);
				        m_tableUni7SelfPresetKeys.SerializeEmzValue( ar, childRow, 7);             //  7 - Key type
				        m_tableUni7SelfPresetKeys.SerializeEmzValue( ar, childRow, 8);             //  8 - Key data
				        m_tableUni7SelfPresetKeys.SkipEmzValue( ar, 2);

				        m_tableUni7SelfPresetKeys.SetValue( childRow, 15, 1);
				        // Fills the page name from the zero-based page. For example, page 1 uses
				        // the "Page#2 Standard" resource string.
				        m_tableUni7SelfPresetKeys.SetValue( childRow, 23, Uni7SelfServicePresetKeyTable.GetPageName(nPageNo-1));

                        m_tableUni7SelfPresetKeys.SetValue( childRow, 25, 1);
                        m_tableUni7SelfPresetKeys.SetValue( childRow, 26, 0);
                        m_tableUni7SelfPresetKeys.SetValue( childRow, 27, "");

                        m_tableUni7SelfPresetKeys.SetValue( childRow, 28, 0);

						aChildRows.Add(childRow);
                        nKeysNum++;
                    }
                }
                else
                {
					// Writes the page number first, mirroring the read path.
					m_tableUni7SelfPresetKeys.SerializeEmzValueDirect(ar, nPageNo);
                    foreach (DataRow row2 in aChildRows)
                    {
                        // Empty slots write no key data but still count toward nKeysNum, so the
                        // send position stays aligned to whole pages.
                        if (row2 != null)
                        {
                            m_tableUni7SelfPresetKeys.SkipEmzValue(ar, 3);
                            m_tableUni7SelfPresetKeys.SerializeEmzValue(ar, row2, 7);
                            m_tableUni7SelfPresetKeys.SerializeEmzValue(ar, row2, 8);
                            m_tableUni7SelfPresetKeys.SkipEmzValue(ar, 2);
                        }
                        nKeysNum++;
                    }
                }
            }
            catch(Exception e)
            {
                // The exception is logged and turned into an error code, so callers see a failure
                // status and not an exception.
                theApp.m_EventLog.LogException(e);
                
                if( ar.IsReading)
                    nError = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    nError = SlpErrCode.InternalSoftError;
            }
            
            return nError;
        }
        public override bool GetCommandRequestData(
            SlpCommsSerialize ar,
            SlpScaleCmd cmd,
            out int nMsgNo
            )
        {
            // Asks the scale to upload its self-service presets. It returns false, sending
            // nothing, for other models or when the scale is flagged m_bUNI_3.
            nMsgNo = 0 ;
            if (ar.Model == SlpScaleModel.UNI7)
            {
                if (ar.m_Scale.m_bUNI_3)
                    return false;

                nMsgNo = (int)SlpMsgId.msgCommandSelfServicePresetsEos ;
                ar.WriteValue("0,") ;
            }
            else
                return false;

            return true;
        }
        public override bool GetScaleDeleteData(
                    SlpCommsSerialize ar,
                    int nSendRecNo,
                    out int nMsgNo
            )
        {
            // Two ways to delete are offered. When the setting is on, one delete-all message is
            // sent. Otherwise every page is overwritten with blank keys, one page per call, in the
            // same way as GetScaleSendData.
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.UNI7)
            {
                if (SlpUtils.GetSetting(SlpSettingId.SendDeleteCommsForUni7Presets))
                {
                    nMsgNo = (int)SlpMsgId.msgDeleteAll;
                    ar.WriteValue("0,");
                    return true;
                }

                nMsgNo = (int)SlpMsgId.msgSelfServicePresetsEos;

                bool bIsEnd;
                int nKeysNum = 0;
                int nPageNo = 1;
                // Blank pages are built in memory and never come from stored keys.
                ArrayList aChildRows = GetDeletedKeyRows(
                    ar,
                    nSendRecNo,
                    (int)ar.m_Scale.m_nSendKeyNo,
                    out bIsEnd);

                if (bIsEnd)
                    return false;

                // The page number is worked out as in GetScaleSendData. For example, position 72
                // gives page 3.
                nPageNo = ((int)ar.m_Scale.m_nSendKeyNo / Uni7SelfServicePresetKeyTable.m_nSelfKeysNum) + 1;

                SlpErrCode nError = SerializeScaleDataUni7Self(
                    ar,
                    null,
                    aChildRows,
                    ref nPageNo,
                    ref nKeysNum);

                // Advances the position by 36 each call, so positions 0, 36 and 72 send three
                // blank pages and 108 stops the loop.
                ar.m_Scale.m_nSendKeyNo = ar.m_Scale.m_nSendKeyNo + nKeysNum;

                return (nError == SlpErrCode.OK) ? true : false;
            }

            return false;
        }

        public override SlpErrCode ReadReceiveRecNo(
            SlpScale scale,
            SlpDbServerTable table,
            byte[] aRcvData,
            out long nRecNo
            )
        {
            // The received keyboard is stored under the scale's keyboard id. When the scale has
            // none (0 or less), a free record number is chosen and assigned to the scale, so later
            // transfers reuse it.
            nRecNo = scale.m_nKeyboardId;
            if (nRecNo <= 0)
            {
                nRecNo = GetUnusedRecordNo(table);
                theApp.theScales.AssignUni7PresetToScale(theApp.theSetup.m_ScaleSettings, scale.m_nId, (int)nRecNo);
            }
            
            return SlpErrCode.OK;
        }
        public override SlpErrCode ProcessReceivedRecord(
            SlpCommsSerialize ar, 
            DataRow row,
            long nRecNo,
            ref bool bUpdateChildren
            )
        {
            // Any other model returns OperationNotSupported, and the children are left untouched.
            SlpErrCode nError = SlpErrCode.OperationNotSupported;

            ArrayList aChildRows = new ArrayList();
            
            if (ar.Model == SlpScaleModel.UNI7)
            {
                SetValue(row, 0, ar.m_Scale.m_nKeyboardId);
                SetValue(row, 1, ar.m_Scale.m_sName);

                // Must be set before the serialise call, because reading page 1 deletes keys by
                // this number.
                m_nCurrentKeyNo = ar.m_Scale.m_nKeyboardId;

                int nKeysNum = 0;
                int nPageNo = 0;

                // nPageNo starts at 0 but is replaced by the page number read from the message.
                nError = SerializeScaleDataUni7Self(
                    ar, row, aChildRows, ref nPageNo, ref nKeysNum);

                // KeyboardPages keeps the number of the last page received. For example, it is 3
                // after page 3 arrives.
                SetValue(row, 2, nPageNo);
            }

            if (nError == SlpErrCode.OK)
            {
                nError = UpdateChildRows(ar, nRecNo, aChildRows, ref bUpdateChildren);
            }
          
            return nError;
        }
        /// <summary>
        /// Builds 36 blank key rows for the page at nSendKeyNo, with key type and data 0, which are
        /// the only fields written. It returns null with bIsEnd once all three pages are done
        /// (nSendKeyNo ≥ 108).
        /// </summary>
        public ArrayList GetDeletedKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, out bool bIsEnd)
        {
            if (nSendKeyNo >= (Uni7SelfServicePresetKeyTable.m_nSelfKeysNum * Uni7SelfServicePresetKeyTable.m_nSelfKeysPageMaxNum ))
            {
                bIsEnd = true;
                return null;
            }

            ArrayList aDelChildRows = new ArrayList();

            for (int i = 0; i < Uni7SelfServicePresetKeyTable.m_nSelfKeysNum; i++)
            {
                aDelChildRows.Add(null);
            }

            bIsEnd = false;
		    DataTable keyTable = ((SlpDbServerTable)ar.m_Table.m_aChildTables[0]).GetDataTable();
		    for (int i = 0; i < Uni7SelfServicePresetKeyTable.m_nSelfKeysNum; i++)
		    {
			    // The rows are never added to the table. They exist only to be serialised.
			    DataRow row2 = keyTable.NewRow();
			    m_tableUni7SelfPresetKeys.SetValue(row2, 0, (decimal)nRecNo);
			    m_tableUni7SelfPresetKeys.SetValue(row2, 3, i);
			    // PageNo here is one-based, so position 36 gives 2. KeyNo is the slot index 0..35
			    // within the page.
			    m_tableUni7SelfPresetKeys.SetValue(row2, 2, (nSendKeyNo / Uni7SelfServicePresetKeyTable.m_nSelfKeysNum) + 1);

			    m_tableUni7SelfPresetKeys.SetValue(row2, 7, 0);
			    m_tableUni7SelfPresetKeys.SetValue(row2, 8, 0);

			    m_tableUni7SelfPresetKeys.SetValue(row2, 6, 3);
			    m_tableUni7SelfPresetKeys.SetValue(row2, 10, 0);

			    m_tableUni7SelfPresetKeys.SetValue(row2, 4, 47);
			    m_tableUni7SelfPresetKeys.SetValue(row2, 5, 11);
			    m_tableUni7SelfPresetKeys.SetValue(row2, 9, "");

			    m_tableUni7SelfPresetKeys.SetValue(row2, 24, 1);
			    aDelChildRows[i] = row2;
		    }
            return aDelChildRows;
        }
        /// <summary>
        /// Swaps in one received page. Stored rows of this keyboard whose PageNo matches the first
        /// new row are removed, and then the new rows are added. bUpdateChildren becomes true only
        /// if at least one row is added.
        /// </summary>
        public SlpErrCode UpdateChildRows(
            SlpCommsSerialize ar,
            long nRecNo,
            ArrayList aChildRows,
            ref bool bUpdateChildren
            )
        {
            DataTable childTable = ((SlpDbServerTable)ar.m_Table.m_aChildTables[0]).GetDataTable();

			int nPageNo = 0;
			// Only the first row's PageNo is read, because all rows of one received page share it.
			// An empty list leaves the page at 0.
			foreach (DataRow dsCurrent in aChildRows)
			{
				nPageNo = m_tableUni7SelfPresetKeys.GetNumericValue(dsCurrent, 2);
				break;
			}

			string Swhere = "KeyBoardNo = " + nRecNo.ToString() + " And PageNo = " + nPageNo.ToString() + " And KeyNo >= 0";
			DataRow[] dsArray = childTable.Select(Swhere);
			foreach (DataRow dsCurrent in dsArray)
			{
				childTable.Rows.Remove(dsCurrent);
			}

			foreach (DataRow dsCurrent in aChildRows)
			{
				childTable.Rows.Add(dsCurrent);
				bUpdateChildren = true;
			}

            return SlpErrCode.OK ;
        }
        /// <summary>
        /// Removes key rows from page nBlankPageNo upward. The value is raised to at least 3, so
        /// pages 0–2 are never removed. The filter has no keyboard condition, so it covers every
        /// keyboard in the child table.
        /// </summary>
        public SlpErrCode DeleteBlankPages(SlpDbServerTable table, int nBlankPageNo)
        {
            SlpDbServerTable childTable = (SlpDbServerTable)table.m_aChildTables[0];
            DataTable childDataTable = childTable.GetDataTable();

            if (nBlankPageNo < 3)
                nBlankPageNo = 3;

            bool bIsDeleted = false;
            SlpErrCode Err = childTable.DeleteSelectedRows("PageNo>=" + nBlankPageNo.ToString(), ref bIsDeleted);

            return Err;
        }
    }

    [Serializable]
    public class Uni7SelfServicePresetKeyTable : SlpDbTable
    {
        /// <summary>
        /// One page is a 6 × 6 grid of 36 keys, and a keyboard has up to three pages. The
        /// 15-character page-name limit matches the PageName field length.
        /// </summary>
        public const int m_nSelfKeysNum = 36;
        public const int m_nSelfKeysRows = 6;
        public const int m_nSelfKeysCols = 6;
        public const int m_nSelfKeysPageMaxNum = 3;
        public const int m_nMaxPageNameSize = 15;
        public const string m_sPageStandardFormat = "Page#{0} Standard";
        public const string m_sPageOptionFormat = "Page#{0} Option";

        public Uni7SelfServicePresetKeyTable() 
            : base()
        {
        }

        public override int FieldCnt
        {
            get
            {
                return 30 ;
            }
        }

        public override long MaxRecNo
        {
            get
            {
                return 99999999 ;
            }
        }

        public override void AddTableFields()
        {
            AddField("KeyboardNo", dbType.dbInteger, 0); 
            AddField("KeyboardType", dbType.dbShortInt, 1);
            AddField("PageNo", dbType.dbInteger, 2); 
            AddField("KeyNo", dbType.dbInteger, 3);
            AddField("KeyColor", dbType.dbInteger, 4);
            AddField("TextColor", dbType.dbInteger, 5);
            AddField("KeySize", dbType.dbInteger, 6);
            AddField("KeyType", dbType.dbInteger, 7);
            AddField("KeyData", dbType.dbInteger, 8);
            AddField("Description", dbType.dbText, 9, 120);
            AddField("KeyImageNo", dbType.dbInteger, 10);
            AddField("Font", dbType.dbInteger, 11);
            AddField("CharSet", dbType.dbByte, 12);
            AddField("FaceName", dbType.dbText, 13, 40);
            AddField("FontStyle", dbType.dbShortInt, 14);

            AddField("UseDefault", dbType.dbByte, 15);
            AddField("DefaultKeySize", dbType.dbInteger, 16);
            AddField("DefaultFont", dbType.dbInteger, 17);
            AddField("DefaultKeyColor", dbType.dbInteger, 18);
            AddField("DefaultTextColor", dbType.dbInteger, 19);
            AddField("DefaultCharSet", dbType.dbByte, 20);
            AddField("DefaultFaceName", dbType.dbText, 21, 40);
            AddField("DefaultFontStyle", dbType.dbShortInt, 22);

            AddField("PageName", dbType.dbText, 23, 15);

            AddField("Justification", dbType.dbShortInt, 24);
            AddField("DefaultKeyType", dbType.dbInteger, 25);
            AddField("DefaultKeyData", dbType.dbInteger, 26);
            AddField("DefaultDescription", dbType.dbText, 27, 120);
            AddField("DefaultKeyImageNo", dbType.dbInteger, 28);
            AddField("DefaultJustification", dbType.dbShortInt, 29);
        }
        /// <summary>
        /// Fills pages nStartPage..nEndPage, both included, with default key rows. The rows are put
        /// into existing aKeyRows slots by index, not appended. The list must already hold at least
        /// (nEndPage + 1) × 36 entries, or nothing happens. KeyNo runs across pages, so page 1, key
        /// 0 is KeyNo 36.
        /// </summary>
        public void GetDefaultKeyDataRows(DataTable tableKey, ArrayList aKeyRows, long nKbdNo, int nStartPage, int nEndPage, int nKeyboardType)
        {
	        if (nEndPage < nStartPage || aKeyRows.Count < (nEndPage + 1 ) * m_nSelfKeysNum)
		        return;

	        DataRow row2;
	        for (int i = nStartPage; i <= nEndPage; i++)
	        {
		        for (int j = 0; j < m_nSelfKeysNum; j++)
		        {
			        row2 = tableKey.NewRow();
			        SetValue(row2, 0, (decimal)nKbdNo);
			        SetValue(row2, 1, nKeyboardType);
			        SetValue(row2, 2, i);
			        SetValue(row2, 3, j+i*m_nSelfKeysNum);
			        SetValue(row2, 7, 1);
			        SetValue(row2, 8, 0);
			        SetValue(row2, 6, 3);
			        SetValue(row2, 10, 0);
			        SetValue(row2, 11, 0);
			        SetValue(row2, 12, 0);
			        SetValue(row2, 13, "");
			        SetValue(row2, 14, 0);
                    // Keyboard type 2 uses white keys with black text as ARGB values. Other types
                    // keep their own numeric colour codes.
                    if (nKeyboardType == 2)
                    {
                        SetValue(row2, 4, Color.White.ToArgb());
                        SetValue(row2, 5, Color.Black.ToArgb());
                    }
                    else
                    {
				        SetValue(row2, 4, 47);
				        SetValue(row2, 5, 11);
                    }
			        SetValue(row2, 9, "");

			        SetValue(row2, 15, 1);
			        SetValue(row2, 16, 3);
                    if (nKeyboardType == 2)
                    {
                        SetValue(row2, 17, 0);
                    }
                    else
                    {
                        SetValue(row2, 17, 3);
                    }
                    if (nKeyboardType == 2)
                    {
                        SetValue(row2, 18, Color.White.ToArgb());
                        SetValue(row2, 19, Color.Black.ToArgb());
                    }
                    else
                    {
                        SetValue(row2, 18, 47);
                        SetValue(row2, 19, 11);
                    }
			        SetValue(row2, 20, 0);
			        SetValue(row2, 21, "");
			        SetValue(row2, 22, 0);
			        SetValue(row2, 23, "");

			        // The row is stored by reference, so the values set after this still reach the
			        // list entry.
			        aKeyRows[j+i*m_nSelfKeysNum] = row2;

			        SetValue(row2, 24, 1);
			        SetValue(row2, 25, 1);
			        SetValue(row2, 26, 0);
			        SetValue(row2, 27, "");
			        SetValue(row2, 28, 0);
			        SetValue(row2, 29, 1);
		        }
	        }
        }
        /// <summary>
        /// Pages 0 and 1 are standard pages and later ones are option pages. The shown number is
        /// one-based. For example, 2 gives "Page#3 Option" before lookup. The formatted text is
        /// used as a resource key, and the localised result is returned.
        /// </summary>
        public static string GetPageName(int nPageNo)
        {
	        string strFormat = "";
	        if (nPageNo == 0 || nPageNo == 1)
	        {
		        strFormat = string.Format(m_sPageStandardFormat, nPageNo+1);
	        }
	        else
            {
		        strFormat = string.Format(m_sPageOptionFormat, nPageNo+1);
	        }
            strFormat = ResourceManage.GetString(strFormat);
            return strFormat;
        }
        /// <summary>
        /// Maps the Justification field to a drawing alignment. Left and any value not listed both
        /// map to Near.
        /// </summary>
        public StringAlignment GetStringAlignment(DataRow row ) 
        {
	        switch((KeyTextJustification)GetNumericValue( row, 24 ))
	        {
	        case KeyTextJustification.Centered:
		        return StringAlignment.Center;
	        case KeyTextJustification.Right:
		        return StringAlignment.Far;
	        case KeyTextJustification.Left:
	        default:
		        return StringAlignment.Near;
	        }
        }
        /// <summary>
        /// Gives the first key number, 0.
        /// </summary>
        public void SetDefaults( DataRow dataRow, long nRecNo, int nKeyboardType)
        {
            SetDefaults( dataRow, (int)nRecNo, 0, nKeyboardType);
        }
        /// <summary>
        /// Sets every field of a key row to its default. Field 0 gets the keyboard number and field
        /// 3 the key number. Text and binary fields become empty and date fields the current time.
        /// Colour and font fields depend on the keyboard type, a few fields get fixed non-zero
        /// defaults, and every other field becomes 0. The text and date checks come before the id
        /// checks, so a text or date field never reaches the id-specific branches below.
        /// </summary>
        public void SetDefaults( DataRow dataRow, int nKeyboardNo, int nKeyNo, int nKeyboardType)
        {
	        foreach ( SlpDbField dbField in m_aFields )
	        {
		        if ( dbField.m_nFieldId == 0 )
		        {
			        SetValue( dataRow, dbField.m_nFieldId, nKeyboardNo ) ;
		        }
		        else if ( dbField.m_nFieldId == 3 )
		        {
			        SetValue( dataRow, dbField.m_nFieldId, nKeyNo ) ;
		        }
		        else if ( dbField.m_nType == dbType.dbLongBinary || dbField.m_nType == dbType.dbText )
		        {
			        SetValue( dataRow, dbField.m_nFieldId, "" ) ;
		        }
		        else if ( dbField.m_nType == dbType.dbDate )
		        {
			        SetValue( dataRow, dbField.m_nFieldId, System.DateTime.Now ) ;
		        }
		        else if (dbField.m_nFieldId == 6 )
		        {
			        SetValue( dataRow, 6, 3 );
                }
                else if (dbField.m_nFieldId == 4)
                {
                    if (nKeyboardType == 2)
                    {
                        SetValue(dataRow, 4, Color.White.ToArgb());
                    }
                    else
                    {
                        SetValue(dataRow, 4, 47);
                    }
                }
                else if (dbField.m_nFieldId == 5)
                {
                    if (nKeyboardType == 2)
                    {
                        SetValue(dataRow, 5, Color.Black.ToArgb());
                    }
                    else
                    {
                        SetValue(dataRow, 5, 11);
                    }
                }
		        else if ( dbField.m_nFieldId == 11 )
		        {
			        SetValue( dataRow, 11, 0 );
		        }
		        else if ( dbField.m_nFieldId == 15 )
		        {
			        SetValue( dataRow, 15, 1) ;
		        }
		        else if ( dbField.m_nFieldId == 16 )
		        {
			        SetValue( dataRow, 16, 3 );
		        }
                else if (dbField.m_nFieldId == 17)
                {
                    if (nKeyboardType == 2)
                    {
                        SetValue(dataRow, 17, 0);
                    }
                    else
                    {
                        SetValue(dataRow, 17, 3);
                    }
                }
		        else if ( dbField.m_nFieldId == 18 )
		        {
                    if (nKeyboardType == 2)
                    {
                        SetValue(dataRow, 18, Color.White.ToArgb());
                    }
                    else
                    {
                        SetValue(dataRow, 18, 47);
                    }
		        }
		        else if ( dbField.m_nFieldId == 19 )
		        {
                    if (nKeyboardType == 2)
                    {
                        SetValue(dataRow, 19, Color.Black.ToArgb());
                    }
                    else
                    {
                        SetValue(dataRow, 19, 11);
                    }
		        }
		        else if ( dbField.m_nFieldId == 7 )
		        {
			        SetValue( dataRow, dbField.m_nFieldId, 1 ) ;
		        }
		        else if ( dbField.m_nFieldId == 25 )
		        {
			        SetValue( dataRow, 25, 1 ) ;
		        }
		        else if ( dbField.m_nFieldId == 24 )
		        {
			        SetValue( dataRow, 24, 1 ) ;
		        }
		        else if ( dbField.m_nFieldId == 29 )
		        {
			        SetValue( dataRow, 29, 1 ) ;
		        }
		        else
		        {
			        SetValue( dataRow, dbField.m_nFieldId, 0 ) ;
		        }
	        }
        }
        public override void ConvertRowVersion(
            DataRow dest, DataRow src, int nOldVersion, long nCount)
        {
            // Rows saved below version 453 get both justification fields set to 1. All other
            // fields keep what was copied.
            if (nOldVersion < 453)
            {
                SetValue(dest, 24, 1);
                SetValue(dest, 29, 1);

            }
        }
    }
}
