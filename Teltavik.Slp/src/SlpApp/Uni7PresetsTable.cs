using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Resources;
using System.Windows.Forms;

using Teltavik.Slp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class Uni7PresetsTable : SlpDbTable
    {
        /// <summary>
        /// UNI7 message numbers of the preset keys: data is 1000 + 79, its request 2000 + 79 and
        /// its delete 79, as for the other UNI7 tables (see TaxTable).
        /// </summary>
        public enum SlpMsg
        {
            DELETE_ENTRY = 79,
            PRESET_KEY_DATA = 1079,
            MSG_BROWSE_DATA_REQ = 2079
        }

        // These variables are used when updating Preset Key rows
        public long m_nCurrentKeyNo = 0;
        public Uni7PresetKeyTable m_tableUni7PresetKeys;

        public Uni7PresetsTable()
        {
        }

        // Add the Database Fields
        public override void AddTableFields()
        {
            AddField("KeyboardNo", dbType.dbInteger, 0);
            AddField("Name", dbType.dbText, 1, 40);
            AddField("KbdType", dbType.dbByte, 2);
        }

        public override int FieldCnt
        {
            get { return 3; }
        }

        // Maximum allowed record number
        public override long MaxRecNo
        {
            get { return 999; }
        }

        // Set the default values for the Table Fields
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            SetValue(dataRow, 0, (decimal)nRecNo);
            SetValue(dataRow, 1, SlpUtils.GetSlpDataTableName(SlpDataTableId.Uni7Presets) + " " + nRecNo.ToString());
        }

        // Called prior to updating the table with a new record
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            // If the scale has no keyboard assigned yet, a free record number is taken and
            // assigned to that scale in the scale settings.
            nRecNo = scale.m_nKeyboardId;
            if (nRecNo <= 0)
            {
                nRecNo = GetUnusedRecordNo(table);
                theApp.theScales.AssignUni7PresetToScale(theApp.theSetup.m_ScaleSettings, scale.m_nId, (int)nRecNo);
            }
            return SlpErrCode.OK;
        }

        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.UNI7)
            {
                // Handle UNI 7 and Carousel
                nMsgNo = (int)SlpMsg.PRESET_KEY_DATA;
                bool bIsEnd = false;

                // Get the Keyboard Rows
                int nKeysNum = 0;
                int nSendKeyNo = 0;
                ArrayList aChildRows = GetKeyRows(ar, nRecNo, ar.m_Scale.m_nSendKeyNo, ref nSendKeyNo, out bIsEnd);
				if (bIsEnd)
				{
					return false;
				}
                SlpErrCode errCode = SerializeScaleDataUni7(ar, row, aChildRows, nSendKeyNo, ref nKeysNum);
                // The send position moves by every slot written, null ones included. Page 99 adds
                // 61 + 23 = 84, which covers the rest, so the next call reports the end.
                ar.m_Scale.m_nSendKeyNo += nKeysNum;
                return (errCode == SlpErrCode.OK);
            }
            return false;
        }

        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row, ArrayList aChildRows, int nPageNo, ref int nKeysNum)
        {
            SlpErrCode errCode = SlpErrCode.OK;
            SrPresetKbdType theRegion = SrPresetKbdType.Standard;
            try
            {
                if (ar.IsReading)
                {
                    // Received key rows are built from the first child table's schema and are only
                    // collected here. They are added to the table later by UpdateChildRows.
                    SlpDbServerTable tableKeys = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
                    DataTable tableKeyData = tableKeys.GetDataTable();
                    bool bUpdateChildren = false;

                    // The page number comes from the data itself, so the value passed in is
                    // ignored when reading.
                    nPageNo = m_tableUni7PresetKeys.SerializeEmzValueDirect(ar, nPageNo);


                    // Page 1 is the first page of a keyboard upload, so every existing key of the
                    // current keyboard is cleared before new pages are added. Later pages only add
                    // to what earlier pages left.
                    if (nPageNo == 1)
                    {
                        string szSel = "KeyBoardNo = " + m_nCurrentKeyNo.ToString() + " And KeyNo >= 0";
                        tableKeys.DeleteSelectedRows(szSel, ref bUpdateChildren);
                    }

                    // Page 99 is the special-key view, holding 61 keys followed by 23 fixed rows.
                    // Any other number is a 20-key preset page.
                    if (nPageNo != 99)
                    {
                        // Read 20 keys
                        for (int j = 0; j < 20; j++)
                        {
                            DataRow keyRow = tableKeyData.NewRow();
                            m_tableUni7PresetKeys.SetDefaults(keyRow, ar.m_Scale.m_nKeyboardId,0);

                            m_tableUni7PresetKeys.SetValue(keyRow, 2, nPageNo - 1); // PageNo
                            // KeyNo is offset past the 84 special-key slots (61 read plus 23
                            // fixed), so paged keys begin at 84. For example, page 2 with j = 0
                            // gives 1*20 + 0 + 84 = 104.
                            m_tableUni7PresetKeys.SetValue(keyRow, 3, (nPageNo - 1) * 20 + j + 61 + 23); // KeyNo
                            m_tableUni7PresetKeys.SetValue(keyRow, 1, 0); // Key Type
                            m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 4); // PluNo
                            m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 5); // Legend1

							int nType = 0;
							if (ar.ReadNumValue(ref nType))
							{
								m_tableUni7PresetKeys.SetValue(keyRow, 6, nType);
							}
                            if (nType == 5)
                            {
                                // 2pass Single Item
                                theRegion = SrPresetKbdType.SelfServe;
                            }

                            m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 7); // Item1F
                            m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 8); // Item1H
                            m_tableUni7PresetKeys.SerializeEmzStringValue(ar, keyRow, 9, 114); // ItemDescription
                            m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 10); // Legend2
                            m_tableUni7PresetKeys.SetValue(keyRow, 15, 1); // ItemToAdapter
                            // theRegion is only reset per call. Once a type 5 key is seen on a
                            // page, that key and every later key on the page get the wider
                            // self-serve size.
                            if (theRegion == SrPresetKbdType.Standard)
                            {
                                m_tableUni7PresetKeys.SetValue(keyRow, 16, 3); // UlvWidth
                                m_tableUni7PresetKeys.SetValue(keyRow, 17, 14); // UlvHeight
                            }
                            else
                            {
                                m_tableUni7PresetKeys.SetValue(keyRow, 16, 5); // Self Serve keayboard is wider
                                m_tableUni7PresetKeys.SetValue(keyRow, 17, 14);
                            }
                            m_tableUni7PresetKeys.SetValue(keyRow, 18, 47); // BarFontSize
                            m_tableUni7PresetKeys.SetValue(keyRow, 19, 11); // BarHeight

                            m_tableUni7PresetKeys.SetValue(keyRow, 23, Uni7PresetKeyTable.GetPageName(nPageNo-1)); // KeyPage1Name (Not actually used)

                            m_tableUni7PresetKeys.SetValue(keyRow, 27, "\\x145"); // Logo

                            aChildRows.Add(keyRow);
                            nKeysNum++;
                        }
                        // Update the keyboard type for the table on the first page, or when a self-serve key is found
                        if (nPageNo == 1 || theRegion == SrPresetKbdType.SelfServe)
                        {
                            SetValue(row, 2, theRegion);
                        }
                    }
                    else
                    {
                        // Read 61 keys
                        for (int j = 0; j < 61; j++)
                        {
                            DataRow keyRow = tableKeyData.NewRow();
                            m_tableUni7PresetKeys.SetDefaults(keyRow, ar.m_Scale.m_nKeyboardId, 1); // Special Keys flag

                            m_tableUni7PresetKeys.SetValue(keyRow, 2, nPageNo); // PageNo
                            m_tableUni7PresetKeys.SetValue(keyRow, 3, j); // KeyNo
                            m_tableUni7PresetKeys.SetValue(keyRow, 1, 1); // Key Type

                            m_tableUni7PresetKeys.SkipEmzValue(ar, 3); // PluNo, Legend1, Legend2
                            m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 7); // Item1F
                            m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 8); // Item1H
                            m_tableUni7PresetKeys.SkipEmzValue(ar, 2); // ItemDescription, Unused
                            m_tableUni7PresetKeys.SetValue(keyRow, 15, 1); // ItemToAdapter
                            m_tableUni7PresetKeys.SetValue(keyRow, 27, ""); // Logo

                            aChildRows.Add(keyRow);
                            nKeysNum++;
                        }

                        // Set the Static Fields
                        // And Add 23 Hardcoded rows to table 

                        for (int j = 61; j < 84; j++)
                        {
                            DataRow keyRow = tableKeyData.NewRow();
                            m_tableUni7PresetKeys.SetDefaults(keyRow, ar.m_Scale.m_nKeyboardId, 1); // Special Keys flag

                            // Fixed keys 61 to 83 are copied field by field, in field order, from
                            // the model's default keyboard. Null or missing entries keep the
                            // values from SetDefaults.
                            Setup.DefaultKbd dkdb = theApp.theSetup.m_DefaultKeyboards.GetDefaultKbd(ar.Model);
                            if (dkdb != null)
                            {
                                SlpArrayList aList = (SlpArrayList)dkdb.m_aKbdKeys[j];
                                if (aList != null)
                                {
                                    int n = 0;
                                    foreach (SlpDbField fld in m_tableUni7PresetKeys.m_aFields)
                                    {
                                        if (n < aList.Count && aList[n] != null)
                                        {
                                            keyRow[fld.m_nColumnIdx] = aList[n];
                                        }
                                        n++;
                                    }
                                }
                            }
                            // This is set after the copy so that any keyboard number in the
                            // default list is replaced by the scale's keyboard.
                            m_tableUni7PresetKeys.SetValue(keyRow, 0, ar.m_Scale.m_nKeyboardId); // Update Keyboard
                            m_tableUni7PresetKeys.SetValue(keyRow, 1, 1); // Key Type
                            m_tableUni7PresetKeys.SetValue(keyRow, 27, "");

                            aChildRows.Add(keyRow);
                            nKeysNum++;
                        }
                    }
                }
                else
                {
                    m_tableUni7PresetKeys.SerializeEmzValueDirect(ar, nPageNo);

                    // Write Child Table Rows (Preset Keys)
                    foreach (DataRow keyRow in aChildRows)
                    {
                        if (keyRow != null)
                        {
                            // On page 99 the PLU, legend and type fields are skipped rather than
                            // written. Only the item fields carry data for special keys.
                            if (nPageNo == 99)
                            {
                                m_tableUni7PresetKeys.SkipEmzValue(ar, 3); // PluNo, Legend1, Type
                            }
                            else
                            {
                                m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 4);  // PluNo
                                m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 5);  // Legend1
                                m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 6); // Type
                            }               

                            m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 7);  // Item1F
                            m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 8);  // Item1H             

                            if (nPageNo == 99)
                            {
                                m_tableUni7PresetKeys.SkipEmzValue(ar, 2); // Legend2, ItemDescription
                            }
                            else
                            {
                                m_tableUni7PresetKeys.SerializeEmzStringValue(ar, keyRow, 9, 114);  // ItemDescription
                                m_tableUni7PresetKeys.SerializeEmzValue(ar, keyRow, 10); // Legend2
                            }
                        }
                        // The count includes null slots, so the send position always moves by a
                        // full view size even when keys are missing.
                        nKeysNum++;
                    }
                    if (nPageNo == 99)
                    {
                        //////////////////////////
                        // OUTPUT 23 HARD CODED //
                        //////////////////////////
                        nKeysNum += 23;
                    }
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                // A failure while reading is reported as bad scale data. A failure while writing
                // is reported as an internal error. The exception is logged either way.
                if (ar.IsReading)
                {
                    errCode = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    errCode = SlpErrCode.InternalSoftError;
                }
            }
            return errCode;
        }

        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.UNI7)
            {
                // With this setting on, a single delete message for preset view 0 is used.
                // Otherwise every page is overwritten with deleted-placeholder keys.
                if(SlpUtils.GetSetting(SlpSettingId.SendDeleteCommsForUni7Presets))
                {
                    nMsgNo = (int)SlpMsg.DELETE_ENTRY;
                    ar.WriteValue("0,"); // Delete Preset View 0 by default
                    return true;
                }
                else
                {
                    // Handle UNI 7 and Carousel
                    nMsgNo = (int)SlpMsg.PRESET_KEY_DATA;
                    bool bIsEnd = false;

                    // Get the Keyboard Rows
                    int nKeysNum = 0;
                    int nSendKeyNo = 0;
                    // nSendRecNo selects the keyboard number written into each placeholder row.
                    ArrayList aChildRows = GetDeletedKeyRows(ar, nSendRecNo, ar.m_Scale.m_nSendKeyNo, ref nSendKeyNo, out bIsEnd);
                    if (bIsEnd)
                    {
                        return false;
                    }
                    SlpErrCode errCode = SerializeScaleDataUni7(ar, null, aChildRows, nSendKeyNo, ref nKeysNum);
                    ar.m_Scale.m_nSendKeyNo += nKeysNum;

                    return (errCode == SlpErrCode.OK);
                }
            }
            return false;
        }

        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.UNI7)
            {
                nMsgNo = (int)SlpMsg.MSG_BROWSE_DATA_REQ;
                ar.WriteValue("0,"); // Browse Preset View 0 by default
            }
            else
            {
                return false;
            }
            return true;
        }

        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            SlpErrCode errCode = SlpErrCode.OperationNotSupported;
            ArrayList aChildRows = new ArrayList();

            if (ar.Model == SlpScaleModel.UNI7)
            {
                SetValue(row, 0, ar.m_Scale.m_nKeyboardId);
                SetValue(row, 1, ar.m_Scale.m_sName);

                m_nCurrentKeyNo = ar.m_Scale.m_nKeyboardId;
                int nPageNo = 0;
                // The last argument receives the number of keys read. The page number comes from
                // the received data.
                errCode = SerializeScaleDataUni7(ar, row, aChildRows, 0, ref nPageNo);
            }

            // Write the child rows
            if (errCode == SlpErrCode.OK)
            {
                // Child rows are stored only when the page was parsed without error.
                errCode = UpdateChildRows(ar, nRecNo, aChildRows, ref bUpdateChildren);
            }
            return errCode;
        }
		
        public static int GetKeyNo(int nKeyboardType, int nKeyNo)
        {
            int nViewIndex = 0;
            // Self-serve keyboards (type 1) use key numbers as they are. Other types shift by the
            // 84 special keys. For example, KeyNo 104 becomes view index 20 and back again.
            if (nKeyboardType == 1) // Self serve
            {
                nViewIndex = nKeyNo;
            }
            else
            {
                nViewIndex = nKeyNo - 84;
            }
            return nViewIndex;
        }
		
        public static int SetKeyNo(int nKeyboardType, int nKeyNo)
        {
            int nViewIndex = 0;
            if (nKeyboardType == 1) // Self serve
            {
                nViewIndex = nKeyNo;
            }
            else
            {
                nViewIndex = nKeyNo + 84;
            }
            return nViewIndex;
        }
		
        public ArrayList GetKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, ref int nPageNo, out bool bIsEnd)
        {
            SlpDbServerTable tableKeys = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
            DataTable tableKeyData = tableKeys.GetDataTable();
            DataRow[] aRows = tableKeys.FindRows(tableKeyData, nRecNo, nRecNo);

            ArrayList aChildRows = new ArrayList();
            int nRow = 0;
            if (nSendKeyNo >= aRows.Length)
            {
                bIsEnd = true;
                return null;
            }

            /////////////////////////////////////
            // Determine the type of the View //
            ////////////////////////////////////
            int nViewSize = 0;
            int nPageSize = 3;
            int nFirstKeyNo = 84;

            // Once 84 or fewer rows remain, only the special-key block (key numbers 0 to 83) is
            // left. It goes out as page 99 after all the 20-key pages.
            bool bStandardView = (aRows.Length - nSendKeyNo) <= 84; // Check if we need to send data in standard view or Self serve view

            if (bStandardView)
            {
                nViewSize = 61; // Standard view
                nPageSize = 1; // We shall have only one page of 61 buttons for static skeleton (UNI7: pg3, Carousel: pg1) and for non static skeleton (UNI7: pg4, Carousel: pg2)
                nPageNo = 99;
            }
            else
            {
                nViewSize = 20;
                nPageSize = 0;
                // Page numbers are 1-based. For example, nSendKeyNo 40 gives page 3.
                nPageNo = (nSendKeyNo / nViewSize) + 1;
            }          

            for (nRow = 0; nRow < nViewSize; nRow++)
            {
                aChildRows.Add(null);
            }
            bIsEnd = false;

            for (nRow = 0; nRow < aChildRows.Count; nRow++)
            {
                if (nPageSize == 0)
                {
                    // On paged views the sorted rows are read past the first 84 special rows. Each
                    // row is placed by its own KeyNo, so gaps in the key numbers leave null slots.
                    if ((nRow + nSendKeyNo + nFirstKeyNo) < aRows.Length)
                    {
                        DataRow keyRow = aRows[nRow + nSendKeyNo + nFirstKeyNo];
                        int nKeyNo = tableKeys.m_clientTable.GetNumericValue(keyRow, 3);

                        // Only keys in the window [nSendKeyNo, nSendKeyNo + 20) beyond the 84
                        // special keys are accepted. For example, with nSendKeyNo 20, KeyNo 104
                        // goes to slot 0.
                        if (nSendKeyNo <= (nKeyNo - nFirstKeyNo) && (nKeyNo - nFirstKeyNo) < (nSendKeyNo + nViewSize))
                        {
                            // Update the actual key row to the position of the data item
                            aChildRows[nKeyNo - nSendKeyNo - nFirstKeyNo] = keyRow;
                        }
                    }
                }
                else
                {
                    // Find the actual key rows
                    if (nRow >= aRows.Length)
                    {
                        break;
                    }
                    DataRow keyRow = aRows[nRow];
                    int nKeyNo = tableKeys.m_clientTable.GetNumericValue(keyRow, 3);
                    // In the standard view a row whose KeyNo falls outside 0 to 60 is left out of
                    // the page, and its slot stays null.
                    if ((nKeyNo >= 0) && (nKeyNo < nViewSize))
                    {
                        // Update the actual key row to the position of the data item
                        aChildRows[nKeyNo] = keyRow;
                    }
                }
            }
            return aChildRows;
        }

        // Used only when Deleting presets
        public ArrayList GetDeletedKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, ref int nPageNo, out bool bIsEnd)
        {
            // 2044 keys give 98 pages of 20, covering 1960 keys. The remaining 84 fit the page 99
            // view, so deletion ends after 1960 + 84 = 2044.
            int nTotalKeys = 2044;
            if (nSendKeyNo >= nTotalKeys)
            {
                bIsEnd = true;
                return null;
            }

            /////////////////////////////////////
            // Determine the type of the View //
            ////////////////////////////////////
            int nViewSize = 0;

            ArrayList aChildRows = new ArrayList();
            bool bStandardView = (nTotalKeys - nSendKeyNo) <= 84; // Check if we need to send data in standard view or Self serve view

            if (bStandardView)
            {
                nViewSize = 61; // Standard view
                nPageNo = 99;
            }
            else
            {
                nViewSize = 20;
                nPageNo = (nSendKeyNo / nViewSize) + 1;
            }

            for (int nRow = 0; nRow < nViewSize; nRow++)
            {
                aChildRows.Add(null);
            }


            DataTable dataTable = ((SlpDbServerTable)ar.m_Table.m_aChildTables[0]).GetDataTable();
            DataRow keyRow;

            bIsEnd = false;
            // Every slot is filled with a placeholder row marked as a deleted preset, so each page
            // sent clears all its keys on the scale.
            for (int nRow = 0; nRow < nViewSize; nRow++)
            {
                keyRow = dataTable.NewRow();
                m_tableUni7PresetKeys.SetValue(keyRow, 0, (decimal)nRecNo); // KeyBoardNo
                m_tableUni7PresetKeys.SetValue(keyRow, 3, nRow); // KeyNo
                m_tableUni7PresetKeys.SetValue(keyRow, 2, nPageNo); // PageNo

                m_tableUni7PresetKeys.SetValue(keyRow, 7, 0); // Item1F
                m_tableUni7PresetKeys.SetValue(keyRow, 8, 0); // Item1H
                m_tableUni7PresetKeys.SetValue(keyRow, 6, 3); // Type
                m_tableUni7PresetKeys.SetValue(keyRow, 10, 0); // Legend2
                m_tableUni7PresetKeys.SetValue(keyRow, 4, 47); // PluNo
                m_tableUni7PresetKeys.SetValue(keyRow, 5, 11); // Legend1

                m_tableUni7PresetKeys.SetValue(keyRow, 9, ""); // ItemDescription
                m_tableUni7PresetKeys.SetValue(keyRow, 10, 0); // Legend2

                m_tableUni7PresetKeys.SetValue(keyRow, 24, 1); // Deleted Preset
                aChildRows[nRow] = keyRow;
            }

            return aChildRows;
        }
			
        public SlpErrCode UpdateChildRows(SlpCommsSerialize ar, long nRecNo, ArrayList aChildRows, ref bool bUpdateChildren)
        {
            DataTable tableKeyData = ((SlpDbServerTable)ar.m_Table.m_aChildTables[0]).GetDataTable();
            // Delete all previous Key records for the current key page
            int nPageNo = 0;
            // The page to replace is taken from the first row only, so all rows are expected to
            // share one page. An empty list leaves the page at 0.
            foreach (DataRow keyRow in aChildRows)
            {
                 // Get KeyView No
                nPageNo = m_tableUni7PresetKeys.GetNumericValue(keyRow, 2);
                break;
            }
            string szSelect = "KeyBoardNo = " + nRecNo.ToString() + " And PageNo = " + nPageNo.ToString() + " And KeyNo >= 0";
            DataRow[] aRows = tableKeyData.Select(szSelect);
            // Old rows for the page are removed first, so keys that were not received again do not
            // remain.
            foreach (DataRow row in aRows)
            {
                // This will delete the pre existing rows of keys which may have remained without the current receive process intention on the key view
                tableKeyData.Rows.Remove(row);
            }

            // Add all keyboard rows to the table and mark it as modified
            // Used to overwrite the current received rows
            foreach (DataRow keyRow in aChildRows)
            {
                tableKeyData.Rows.Add(keyRow);
                bUpdateChildren = true;
            }
            return SlpErrCode.OK;
        }

        // Delete the blank preset pages within the specified keyboard
        // This command does not remove the default keys, so this
        // code should be called with nBlankPageNo = 8 when deleting blank
        // pages.
        public SlpErrCode DeleteBlankPages(SlpDbServerTable table, int nBlankPageNo)
        {
            // Get the row for the presets keyboard
            SlpDbServerTable slpDb = (SlpDbServerTable)table.m_aChildTables[0];
            DataTable dataTable = slpDb.GetDataTable();
            // Minimum Blank Page
            if (nBlankPageNo < 1)
            {
                nBlankPageNo = 1;
            }

            bool m_bModified = false;
            // Every key row on a page at or above nBlankPageNo, other than the page 99 special keys,
            // is removed, across all keyboards in the child table.
            SlpErrCode errCode = slpDb.DeleteSelectedRows("PageNo>=" + nBlankPageNo.ToString() + " And PageNo<99", ref m_bModified);
            return errCode;
        }
    }
}
