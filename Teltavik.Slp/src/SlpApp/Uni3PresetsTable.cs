/*
 * Defines a database table of preset keyboards and moves each keyboard's key rows to and from
 * UNI7-model scales. Each keyboard record has three fields, and its keys live as rows in the first
 * child table of the comms table. To send, GetScaleSendData uses GetKeyRows to pick the stored
 * rows at preset positions, and SerializeScaleDataUni3 writes them out. GetScaleDeleteData sends
 * blank rows from GetDeletedKeyRows through the same writer. To receive, ReadReceiveRecNo picks
 * the record number, and ProcessReceivedRecord sets m_nCurrentKeyNo before SerializeScaleDataUni3
 * reads the keys. UpdateChildRows then swaps the new rows in, and GetKeyText builds display text
 * from key type definitions and linked tables.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
	////////////////////////////////////////////////////////////////////////
	// Uni3PresetsTable is the main table class for the UNI3 Preset tables.
    [System.Serializable]
    public class Uni3PresetsTable : SlpDbTable
    {
		////////////////////////////////////////////////////////////////////////
		// Uni3PresetsTable constants.
        public long m_nCurrentKeyNo; // store the current Uni3PresetKeys Keyboard no.
        /// <summary>
        /// Helper for the child key table; every column read, write and stream value for key rows
        /// goes through it, so it has to be assigned before any serialize, delete-data or key-text
        /// path runs.
        /// </summary>
        public Uni3PresetKeyTable m_tableUni3PresetKeys = null;
		public const int m_nLcdKeysNum = 120;


        //BenchKeyboard

        // Uni7PresetKeys max field no and key no.
        public const int nMaxKeyNo = 120;

		/// <summary>
		/// Bench layout: 17 columns by 6 rows, of which the first 13 columns hold preset keys
		/// outside the first two rows; IsPresetKey applies these values.
		/// </summary>
		public const int nNumColsUni3Bench = 17;
        public const int nNumPresetColsUni3Bench = 13;
        public const int nNumRowsUni3Bench = 6;
        public const int nNumCount = 102;

        /// <summary>
        /// Hanging layout: 14 columns by 8 rows, of which the first 10 columns hold preset keys
        /// outside rows 0 to 3; IsPresetKey applies these values, and the 10 also sets the number
        /// of skipped groups in the self-serve stream.
        /// </summary>
        public const int nNumColsUni3Hanging = 14;
        public const int nNumPresetColsUni3Hanging = 10;
        public const int nNumRowsUni3Hanging = 8;
        public const int nNumPresetsUni3Hanging = 85;


        public const int nNumColsUni3Self = 6;
        
        public const int nNumRowsUni3Self = 6;

       
        public const int m_nHardKeysNum = 61;
        public const int m_nHardKeysRows = 9;
        public const int m_nHardKeysCols = 16;
        public const int m_nHardPresetKeysNum = 23;

        ////////////////////////////////////////////////////////////////////////
		// Constructors.
		public Uni3PresetsTable() : base()
        {
        }

        /// <summary>
        /// Column indexes given here (0 KeyboardNo, 1 Name, 2 KbdType) are the ones SetDefaults,
        /// ProcessReceivedRecord and GetKeyBoardType use by number, so reordering fields would
        /// break them.
        /// </summary>
        public override void AddTableFields()
        {

            AddField("KeyboardNo", dbType.dbInteger, 0);

            AddField("Name", dbType.dbText, 1, 40);

            AddField("KbdType", dbType.dbByte, 2);
        }
        

        /// <summary>
        /// Must stay equal to the number of fields added in AddTableFields.
        /// </summary>
        public override int FieldCnt { get { return 3; } }

        /// <summary>
        /// Reports 999 as the highest record number for this table.
        /// </summary>
        public override long MaxRecNo { get { return 999; } }


        /// <summary>
        /// Indexes the UNI7 key type definitions by key code; a code equal to or above the number
        /// of definitions yields null instead of an index error.
        /// </summary>
        public static SlpField GetKeyTypeDefUni7(int nKeyCode)
        {
            if (nKeyCode >= theApp.theSetup.m_PresetKeySettings.m_aKeyTypesUni7.m_aFields.Count)
                return null;

            return ((SlpField)theApp.theSetup.m_PresetKeySettings.m_aKeyTypesUni7.m_aFields[nKeyCode]);
        }


        /// <summary>
        /// Rebuilds aArray as one entry per field in m_aFields order, reading each value by the
        /// field's column index rather than by position.
        /// </summary>
        public SlpErrCode CopyRowToArray(SlpArrayList aArray, DataRow dataRow)
        {
            try
            {
                aArray.Clear();

                foreach (SlpDbField fld in m_aFields)
                {
                    // DBNull becomes a plain null so consumers of the array test for null only; on
                    // an exception the error is logged, InternalSoftError is returned, and the
                    // array keeps whatever entries were already added.
                    if (dataRow[fld.m_nColumnIdx] is System.DBNull)
                        aArray.Add(null);
                    
                    else if (dataRow[fld.m_nColumnIdx] is string)
                        aArray.Add((string)dataRow[fld.m_nColumnIdx]);
                    
                    else
                        aArray.Add(dataRow[fld.m_nColumnIdx]);
                }
            }
            catch (System.Exception x)
            {
                theApp.m_EventLog.LogException(x);
                return SlpErrCode.InternalSoftError;
            }
            return SlpErrCode.OK;
        }


        /// <summary>
        /// Decides whether a key slot carries preset data for the given keyboard model; any model
        /// other than Hanging or Bench gets false.
        /// </summary>
        public static bool IsPresetKey(Uni3PresetKbdType nModel,int nKeyNo)
        {
            if (nModel == Uni3PresetKbdType.Hanging)
            {
                // Only one page width is subtracted, so slot 125 maps to 5, while slot 245 maps to
                // 125, which falls past the last row and gives false.
                if (nKeyNo >= nMaxKeyNo)
                    nKeyNo -= nMaxKeyNo;

                int nCol, nRow;
                switch(nKeyNo)
                {
                    // Slots 13 and 55 are the last column of rows 0 and 3; without these cases the
                    // row rule below would accept them.
                    case 13: return false;
                    case 55: return false;

                    default:
                        // Example: slot 70 gives column 0, row 5, which is a lower row inside the
                        // preset columns, so true; slot 82 gives column 12, row 5, so false.
                        nCol = nKeyNo % nNumColsUni3Hanging;
                        nRow = nKeyNo / nNumColsUni3Hanging;
                        // Hanging Type
                        if (nRow < (nNumRowsUni3Hanging/2))     // Should be rows 0,1,2 and 3 but not 4..7
                        {
                            // The upper half (rows 0 to 3, slots 0 to 55) is preset in every
                            // column apart from the two excluded slots.
                            return true;
                        }
                        else if (nRow >= nNumRowsUni3Hanging)
                        {
                            // Rows 8 and above (slots 112 to 119 after folding) are outside the
                            // layout.
                            return false;
                        }
                        return (nCol < nNumPresetColsUni3Hanging);
                }
            }

            else if (nModel == Uni3PresetKbdType.Bench)
            {
                if (nKeyNo >= nMaxKeyNo)
                    nKeyNo -= nMaxKeyNo;

                int nCol, nRow;
                switch (nKeyNo)
                {
                    // Slots 16 and 33 are the last column of rows 0 and 1, which the two-row rule
                    // below would otherwise accept.
                    case 16: return false;
                    case 33: return false;

                    default:
                        // Example: slot 40 gives column 6, row 2, so true; slot 50 gives column
                        // 16, so false; slot 102 gives row 6, so false.
                        nCol = nKeyNo % nNumColsUni3Bench;
                        nRow = nKeyNo / nNumColsUni3Bench;
                        // Bench Type
                        if (nRow < 2)
                        {
                            return true;
                        }
                        else if (nRow >= nNumRowsUni3Bench)
                        {
                            return false;
                        }
                        return (nCol < nNumPresetColsUni3Bench);

                }
            }
            return false;
        }

        /// <summary>
        /// A new record gets its record number as KeyboardNo and a name of the table's display
        /// name, a space and that number, e.g. record 5 ends in " 5"; KbdType is left unset here.
        /// </summary>
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            SetValue(dataRow, 0,    (decimal)nRecNo);
            SetValue(dataRow, 1,(SlpUtils.GetSlpDataTableName(SlpDataTableId.Uni3Presets)) + " " + nRecNo.ToString());
        }

		////////////////////////////////////////////////////////////////////////
		// ReadReceiveRecNo extracts the preset kbd no. Same as the index for Uni7 - and for Uni8 as it only has one keyboard for now.
		public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            // The record number follows the keyboard id held by the scale, so each scale keeps
            // writing into the same record.
            nRecNo = scale.m_nKeyboardId;  // If a keyboard number has been assigned for this scale then use it.
            if (nRecNo <= 0)
            {
                // With no id yet (zero or negative), a free record number is taken and registered
                // against the scale, so later receives reuse it; the result is OK in both cases.
                nRecNo = GetUnusedRecordNo(table);
                theApp.theScales.AssignUni7PresetToScale(theApp.theSetup.m_ScaleSettings, scale.m_nId, (int)nRecNo);
            }
            return SlpErrCode.OK;
        }

        /// <summary>
        /// Builds one send message for a UNI7 scale; other models get false. The scale's
        /// m_nSendKeyNo tracks progress: GetKeyRows reports the end once it reaches the record's
        /// stored key count, and each successful serialize advances it.
        /// </summary>
        public override Boolean GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
			nMsgNo = 0;

            if (ar.Model == SlpScaleModel.UNI7)
            {
                int nNumKeys = 0;
                int nKeyboardTypeFlag = 0;
                bool bIsEnd = true;

                // Besides the rows, this fills nKeyboardTypeFlag from the record's KbdType column;
                // that flag picks the message number and the stream layout.
                ArrayList aChildRows = GetKeyRows(ar, nRecNo, ar.m_Scale.m_nSendKeyNo, out bIsEnd, ref nKeyboardTypeFlag);

                if (nKeyboardTypeFlag == 1)
                    nMsgNo = 1078; // 1078 Self Serve
                else
                    nMsgNo = 1079; // 1079 Basic or Hanging
                   
               // On end, aChildRows is null and nothing is serialized; nMsgNo has already been
               // set.
               if (bIsEnd)
                   return false;

                // Serialize it.
                SlpErrCode ncStatus = SerializeScaleDataUni3(ar, row, aChildRows, ref nNumKeys, nKeyboardTypeFlag);
                // Adds the count of keys written, including any skipped self-serve groups, so the
                // next call's end test compares against the new total.
                ar.m_Scale.m_nSendKeyNo += nNumKeys;
                return ncStatus == SlpErrCode.OK;
            }
            return false;
        }

        // Serialize Uni7 Presets Key data into an ArrayList.
        public SlpErrCode SerializeScaleDataUni3(SlpCommsSerialize ar, DataRow row, ArrayList aChildRows, ref int nKeysNum, int nKeyboardType)
        {
            // Runs in both directions on the same stream. Each preset key is two skipped values,
            // then page, type and data, then two more skipped values, and read and write must keep
            // this order. Reading builds a row for each of the 241 slots; writing emits only
            // non-null rows.
            SlpErrCode ncStatus = SlpErrCode.OK;
            try
            {
                if (ar.IsReading)
                {
                    // It's a read (receive).

                    int nKbdTypeFlagReceived;
                    // Reads the leading value of the message (the same call writes 99 when
                    // sending); it is stored in column 2 of every blank row, which UpdateChildRows
                    // uses as the page number.
                    nKbdTypeFlagReceived = m_tableUni3PresetKeys.SerializeEmzValueDirect(ar, 99);
                    SlpDbServerTable tablePresetKeys = (SlpDbServerTable)ar.m_Table.m_aChildTables[0]; // obtains the preset keys table.
                    DataTable dataTablePresetKeys = tablePresetKeys.GetDataTable();

                    bool bDelete = false;

                    // This expression is used to filter out only the child records needed for the parent.
                    string sDeleteFilter = "KeyBoardNo = " + this.m_nCurrentKeyNo.ToString() +" And KeyNo >= 0";
                    
                    // Selects the existing key rows of the keyboard in m_nCurrentKeyNo; they serve
                    // as the comparison set and are deleted after the loop by the same filter.
                    DataRow[] dataRowsPresetKeys = dataTablePresetKeys.Select(sDeleteFilter);

                    // Type 1 takes the self-serve default keyboard and every other type the
                    // hanging one; with no default found, the slots below all stay null.
                    DefaultKbd defaultKbd = null;
                    if (nKeyboardType == 1)
                        defaultKbd = theApp.theSetup.m_DefaultKeyboards.GetDefaultKbd(SlpScaleModel.UNI7, SlpUni3Type.SelfServe);
                    else
                        defaultKbd = theApp.theSetup.m_DefaultKeyboards.GetDefaultKbd(SlpScaleModel.UNI7, SlpUni3Type.Hanging); 

                    ArrayList aKeysCellArray = new ArrayList();
                    
                        // 241 slots cover indexes 0 to 240, so both 120-key pages fit;
                        // GetDefaultKeyDataRows may fill slots with rows from the default layout.
                        for (int i = 0; i < nMaxKeyNo*2 + 1; i++)
                        {
                            aKeysCellArray.Add(null);
                        }
                        
                        if (defaultKbd != null)
                             m_tableUni3PresetKeys.GetDefaultKeyDataRows(dataTablePresetKeys, aKeysCellArray, defaultKbd, (int)this.m_nCurrentKeyNo);

                    for (int i = 0; i < (nMaxKeyNo * 2 + 1); i++)
                    {
                        // Values kept for slots that are not read from the stream: page 3, type 0,
                        // data 0.
                        int nKeyPageno = 3;
                        int nKeyType = 0;
                        int nKeyData = 0;

                        // Blank fallback row: keyboard id, keyboard type, received leading value
                        // and slot index, followed by fixed default column values.
                        DataRow dataRowKey = dataTablePresetKeys.NewRow();
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 0, ar.m_Scale.m_nKeyboardId);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 1, nKeyboardType);
                        // keep page
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 2, nKbdTypeFlagReceived);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 3, i);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 5, 0); 
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 6, 0);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 4, 3);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 7, 1);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 8, 0);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 9, 0);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 10, 0);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 11, 0);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 12, 0);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 13, 0);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 14, 1);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 15, 0);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 16, 0);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 17, "");
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 18, 0);
                        // key text
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 19, "");
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 20, -1);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 21, -16777216);
                        m_tableUni3PresetKeys.SetValue(dataRowKey, 22, "");

                        // Only preset slots consume values, so IsPresetKey must match the scale's
                        // own key order, or every later value is read into the wrong slot.
                        if (IsPresetKey((Uni3PresetKbdType)ar.m_Scale.nKeyboardType, i))
                        {
                            // For self-serve, reaching slot 120 first skips ten groups of seven
                            // values and counts them as keys, which moves the send progress on by
                            // ten.
                            if (nKeyboardType == 1 && i == nMaxKeyNo)
                            {
                                for (int j = 0; j < nNumPresetColsUni3Hanging; j++)
                                    m_tableUni3PresetKeys.SkipEmzValue(ar, 7);
                                nKeysNum = nKeysNum + nNumPresetColsUni3Hanging;
                            }
                            
                            m_tableUni3PresetKeys.SkipEmzValue(ar, 2);
                            
                            // Each direct call passes the current default and returns the value
                            // read from the stream.
                            nKeyPageno = m_tableUni3PresetKeys.SerializeEmzValueDirect(ar, nKeyPageno);
                            
                            nKeyType = m_tableUni3PresetKeys.SerializeEmzValueDirect(ar, nKeyType);
                            
                            nKeyData = m_tableUni3PresetKeys.SerializeEmzValueDirect(ar, nKeyData);

                            m_tableUni3PresetKeys.SkipEmzValue(ar, 2);
                        }

                        // Now compare with existing record and re-use if not changed.
                        DataRow drTableData = dataTablePresetKeys.NewRow();
                        // Existing rows are matched by position i in the Select result; when page,
                        // type and data all match, the stored row's other columns (text and the
                        // rest) are kept.
                        if (dataRowsPresetKeys != null && dataRowsPresetKeys.Length > 0 &&
                            m_tableUni3PresetKeys.GetNumericValue(dataRowsPresetKeys[i], 4) == nKeyPageno && 
                            m_tableUni3PresetKeys.GetNumericValue(dataRowsPresetKeys[i], 5) == nKeyType &&
                            m_tableUni3PresetKeys.GetNumericValue(dataRowsPresetKeys[i], 6) == nKeyData)
                        {
                            // Copied into a fresh row because the originals are deleted after the
                            // loop.
                            drTableData.ItemArray = dataRowsPresetKeys[i].ItemArray;   // copy existing record.
                        }
                        else if (aKeysCellArray.Count > i && aKeysCellArray[i] != null)
                        {
                            // The default-keyboard row is used only when GetDefaultKeyDataRows
                            // filled this slot; otherwise the blank row below is used.
                            drTableData = (DataRow)aKeysCellArray[i];
                            // Default-layout row: the received type and data replace its own, and
                            // the page is forced to 3.
                            m_tableUni3PresetKeys.SetValue(drTableData, 5, nKeyType);
                            m_tableUni3PresetKeys.SetValue(drTableData, 6, nKeyData);
                            m_tableUni3PresetKeys.SetValue(drTableData, 4, 3);
                            // Non-zero data gets text from GetKeyText and column 7 set to 0; zero
                            // data on a preset key clears the text and resets columns 20 and 21 to
                            // the blank-row values.
                            if (nKeyData > 0)
                            {
                                string sKeyText = GetKeyText(nKeyType, nKeyData);
                                m_tableUni3PresetKeys.SetValue(drTableData, 19, sKeyText);
                                m_tableUni3PresetKeys.SetValue(drTableData, 7, 0);
                            }
                            else
                            {
                                // Blank unless it's a preset key.
                                if (IsPresetKey((Uni3PresetKbdType)ar.m_Scale.nKeyboardType, i))
                                {
                                    m_tableUni3PresetKeys.SetValue(drTableData, 19, "");
                                    m_tableUni3PresetKeys.SetValue(drTableData, 20, -1);
                                    m_tableUni3PresetKeys.SetValue(drTableData, 21, -16777216);
                                }
                            }
                        }
                        else
                        {
                            // if no default data found. then use blank.
                            drTableData = dataRowKey;
                            // Blank-row path: column 7 is 0 when data is positive and 1 otherwise,
                            // and the text always comes from GetKeyText.
                            m_tableUni3PresetKeys.SetValue(drTableData, 5, nKeyType);
                            m_tableUni3PresetKeys.SetValue(drTableData, 6, nKeyData);
                            m_tableUni3PresetKeys.SetValue(drTableData, 4, 3);
                            if (nKeyData > 0)
                            {
                                m_tableUni3PresetKeys.SetValue(drTableData, 7, 0);
                            }
                            else
                            {
                                m_tableUni3PresetKeys.SetValue(drTableData, 7, 1);
                            }
                            // set key text
                            string sKeyText = GetKeyText(nKeyType, nKeyData);
                            m_tableUni3PresetKeys.SetValue(drTableData, 19, sKeyText);

                        }

                        // Every slot adds a row, so a read yields 241 rows; nKeysNum counts them
                        // plus any skipped self-serve groups.
                        aChildRows.Add(drTableData);
                        nKeysNum++;

                    }
                    // Delete existing kbd keys for this record number
                    tablePresetKeys.DeleteSelectedRows(sDeleteFilter, ref bDelete);
                }
                else  // Serialize out to the Uni7 scale.
                {
                    // Writing starts with the fixed leading value 99, which the receive side reads
                    // into column 2.
                    m_tableUni3PresetKeys.SerializeEmzValueDirect(ar, 99);
                    // Page no (always 99)
                    foreach (DataRow row1 in aChildRows)
                    {
                        // Null entries are the non-preset slots from GetKeyRows and are skipped
                        // without consuming any stream position.
                        if (row1 != null)
                        {
                            // The self-serve gap is placed by the running count: after 84 keys,
                            // ten groups of seven skipped values go out and the count jumps by
                            // ten. The count starts at whatever the caller passed, which is 0 for
                            // both send paths.
                            if (nKeyboardType == 1 && nKeysNum == 84)
                            {
                                for (int j = 0; j < nNumPresetColsUni3Hanging; j++)
                                    m_tableUni3PresetKeys.SkipEmzValue(ar, 7);
                                nKeysNum = nKeysNum + nNumPresetColsUni3Hanging;
                            }
                            
                            m_tableUni3PresetKeys.SkipEmzValue(ar, 2); // Key no?
                            
                            // Columns 4, 5 and 6 hold page, key type and key data, the same order
                            // the read branch uses.
                            m_tableUni3PresetKeys.SerializeEmzValue(ar, row1, 4);
                            
                            m_tableUni3PresetKeys.SerializeEmzValue(ar, row1, 5);
                            
                            m_tableUni3PresetKeys.SerializeEmzValue(ar, row1, 6); 

                            m_tableUni3PresetKeys.SkipEmzValue(ar, 2);
                            nKeysNum++;
                        }
                    }
                }
            }
            catch (System.Exception x)
            {
                // Read failures (for example running off the end of the data) map to
                // ScaleReceiveDataInvalid and write failures to InternalSoftError; rows already
                // added to aChildRows stay there.
                theApp.m_EventLog.LogException(x);
                if (ar.IsReading)
                    ncStatus = SlpErrCode.ScaleReceiveDataInvalid;  // Probably EOF.
                else
                    ncStatus = SlpErrCode.InternalSoftError;
            }
            return ncStatus;
        }

        ////////////////////////////////////////////////////////////////////////
		// GetScaleDeleteData: Gets the blank key data to be sent to the scale
		//   to clear its preset keyboard.

		public override Boolean GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
			// Unlike GetScaleSendData, the type here comes from the scale's nKeyboardType rather
			// than the record: 1 gives message 1078 and flag 1, any other value gives 1079 and
			// flag 0.
			nMsgNo = 0;
            if (ar.Model == SlpScaleModel.UNI7)
            {
                int nNumKeys = 0;
                int nKeyboardTypeFlag = 0;
                bool bIsEnd = true;

                if (ar.m_Scale.nKeyboardType == 1)
                {
                    nMsgNo = 1078;
                    nKeyboardTypeFlag = 1;
                }
                else
                {
                    nMsgNo = 1079;
                    nKeyboardTypeFlag = 0;
                }

                //GetDeletedKeyRows will fetch the blank data with the initialized values
                ArrayList aChildRows = GetDeletedKeyRows(ar, nSendRecNo, ar.m_Scale.m_nSendKeyNo, ref nKeyboardTypeFlag, out bIsEnd);


                if (bIsEnd)
                    return false;

                // Serialize it.
                SlpErrCode ncStatus = SerializeScaleDataUni3(ar, null, aChildRows, ref nNumKeys, nKeyboardTypeFlag);
                // Progress advances exactly as in GetScaleSendData, since the blank rows go
                // through the same writer.
                ar.m_Scale.m_nSendKeyNo += nNumKeys;
                return ncStatus == SlpErrCode.OK;
            }
			return false;
		}


        /// <summary>
        /// For UNI7 the request message is 2078 for keyboard type 1 and 2079 otherwise, with "0,"
        /// as its payload; other models return false and write nothing.
        /// </summary>
        public override Boolean GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
			nMsgNo = 0;

            if (ar.Model == SlpScaleModel.UNI7)
            {
                if (ar.m_Scale.nKeyboardType == 1)
                {
                    nMsgNo = 2078;
                }
                else
                {
                    nMsgNo = 2079;
                }
                ar.WriteValue("0,"); // This will cause an error if read back from uni3.

            }
            else
                return false;

			return true;
		}


        /// <summary>
        /// Non-UNI7 models return OperationNotSupported and leave the child table untouched.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            SlpErrCode ncStatus = SlpErrCode.OperationNotSupported;
            ArrayList aChildRows = new ArrayList();

            if (ar.Model == SlpScaleModel.UNI7)
            {
                // The record takes the scale's keyboard id and scale name, and column 2 below
                // takes 1 for keyboard type 1 and 0 for anything else.
                SetValue(row, 0, ar.m_Scale.m_nKeyboardId);
                SetValue(row, 1, ar.m_Scale.m_sName);

                //Since the keyboard no does not come as part of reply the recno set in 
                //GetUnusedRecordNo ... is wrong. so we have to find the keyboarno to pass 
                //to the child table the keys are being recorded in.
               this.m_nCurrentKeyNo = ar.m_Scale.m_nKeyboardId;
                // Serialize Uni7 Presets Keys Table data

                int nNumKeys = 0;
                int nKbdTypeFlag = 0;
                if(ar.m_Scale.nKeyboardType == 1)
                {
                    nKbdTypeFlag = 1;
                }
                SetValue(row, 2, nKbdTypeFlag);

               // m_nCurrentKeyNo must be set before this call, because the read branch selects and
               // deletes existing keys by it.
               ncStatus = SerializeScaleDataUni3(ar, row, aChildRows, ref nNumKeys, nKbdTypeFlag);  // Save them in an ArrayList.
            }
            if (ncStatus == SlpErrCode.OK)
                ncStatus = UpdateChildRows(ar, nRecNo, aChildRows, ref bUpdateChildren);  // Put them in the data table (overwriting any existing data).
            return ncStatus;
        }

        /// <summary>
        /// Returns the key number unchanged for every keyboard type.
        /// </summary>
        public static int GetKeyNo(int nKeyboardType, int nKeyNo)
        {
            return nKeyNo;
        }

        /// <summary>
        /// Returns the key number unchanged for every keyboard type.
        /// </summary>
        public static int SetKeyNo(int nKeyboardType, int nKeyNo)
        {
            return nKeyNo;
        }

        /// <summary>
        /// Returns a 240-slot list (two pages of 120) in which only preset slots for the scale's
        /// nKeyboardType hold the stored row of the same index, and all other slots stay null.
        /// nSendKeyNo is used only for the end test, and the list always starts at slot 0.
        /// </summary>
        public System.Collections.ArrayList GetKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, out bool bIsEnd , ref int nKBoardType)
        {
            SlpDbServerTable tableKeys = (SlpDbServerTable)ar.m_Table.m_aChildTables[0]; // obtains the preset keys table.
            DataTable dataTableKeys = tableKeys.GetDataTable();

            // The record's KbdType is passed back through nKBoardType for the caller's message and
            // layout choice.
            int nKeyboardNo = GetKeyBoardType(ar, nRecNo);
            
            nKBoardType = nKeyboardNo;

            DataRow[] dataRows = tableKeys.FindRows(dataTableKeys, nRecNo, nRecNo);

            ArrayList keysArray = new ArrayList();

            // End is reported with a null list once the progress count reaches the number of
            // stored key rows; an empty record ends at once.
            if (nSendKeyNo >= dataRows.Length)
            {
                bIsEnd = true;
                return null;
            }

            int nListCount = nMaxKeyNo * 2;

            for (int i = 0; i < nListCount; i++)
            {
                keysArray.Add(null);
            }

            
            bIsEnd = false;
            for (int i = 0; i < keysArray.Count; i++)
            {
                if (IsPresetKey((Uni3PresetKbdType)ar.m_Scale.nKeyboardType, i))
                {
                    keysArray[i] = dataRows[i];
                }
            }
			
            return keysArray;
        }

        /// <summary>
        /// Reads column 2 (KbdType) of the parent record, giving 0 when it is DBNull and otherwise
        /// converting its text to an int.
        /// </summary>
        private int GetKeyBoardType(SlpCommsSerialize ar, long nRecNo)
        {
            SlpDbServerTable tablePresetKbd = ar.m_Table;
            DataTable dataTablePresetKbd = tablePresetKbd.GetDataTable();

            DataRow dataRow = tablePresetKbd.FindRow(dataTablePresetKbd, nRecNo);
            int nKeyType;
            
            if (dataRow[2] is System.DBNull)
                nKeyType = 0;
            else
                nKeyType = System.Convert.ToInt32(dataRow[2].ToString());
            return nKeyType;
        }

        /// <summary>
        /// Builds blank rows to clear a keyboard: 168 for type 1 and 188 otherwise. Each row is new
        /// and detached, with keyboard number nRecNo, page 3, type 0 and data 0. No entry is null,
        /// so the writer sends all of them; bIsEnd is always false.
        /// </summary>
        public System.Collections.ArrayList GetDeletedKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, ref int nKeyBoardType, out bool bIsEnd)
        {
            int nKeyNo=0;
            ArrayList keysArray = new ArrayList();

            
            if (nKeyBoardType == 1)
            {
                nKeyNo = 168;
            }
            else
            {
                nKeyNo = 188;
            }

            
            for(int i=0;i<nKeyNo;i++)
            {
                keysArray.Add(null);
            }

            


            DataTable dataTablePresetKeys = ((SlpDbServerTable)ar.m_Table.m_aChildTables[0]).GetDataTable();



            for (int i = 0; i < nKeyNo; i++)
            {
                DataRow dataRow = dataTablePresetKeys.NewRow();
                m_tableUni3PresetKeys.SetValue(dataRow, 0, (decimal)nRecNo);
                m_tableUni3PresetKeys.SetValue(dataRow, 5, 0);
                m_tableUni3PresetKeys.SetValue(dataRow, 6, 0);
                m_tableUni3PresetKeys.SetValue(dataRow, 4, 3);
                keysArray[i] = dataRow;
            }
            bIsEnd = false;
            
            return keysArray;
        }

        /// <summary>
        /// Replaces the stored keys of one keyboard page: rows of record nRecNo whose page matches
        /// the first child row's column 2 are removed, then every new row is added.
        /// </summary>
        public SlpErrCode UpdateChildRows(SlpCommsSerialize ar, long nRecNo, ArrayList aChildRows, ref bool bUpdateChildren)
        {
            DataTable dataTablePresetKeys = ((SlpDbServerTable)ar.m_Table.m_aChildTables[0]).GetDataTable(); // obtains the preset keys table.

            // An empty list leaves the page at 0 and adds nothing, so bUpdateChildren stays as the
            // caller passed it.
            int nPageNo = 0;
            foreach (DataRow row in aChildRows)
            {
                nPageNo = m_tableUni3PresetKeys.GetNumericValue(row, 2);
                break;
            }
            // Delete existing kbd keys for this record number
            string sDeleteFilter = "KeyBoardNo = " + nRecNo.ToString() + " And PageNo = "+ nPageNo.ToString() + " And KeyNo >= 0";
            
            DataRow[] dataRowsPresetKeys = dataTablePresetKeys.Select(sDeleteFilter);

            // Select returns an array snapshot, so removing rows from the table inside this loop
            // is allowed.
            foreach (DataRow dataRowPresetKey in dataRowsPresetKeys)
            {
                dataTablePresetKeys.Rows.Remove(dataRowPresetKey);
            }

            // Replace with new records.
            foreach (DataRow row in aChildRows)
            {
                // Rows.Add needs rows that belong to this table and are not yet attached, which
                // NewRow in the builders provides.
                dataTablePresetKeys.Rows.Add(row);
                bUpdateChildren = true;
            }

            return SlpErrCode.OK;
        }

        ////////////////////////////////////////////////////////////////////////
        // Call this during the PC export process.
        public SlpErrCode DeleteBlankPages(SlpDbServerTable table, int nBlankPageNo)
        {
            // Clear out unused (blank) pages above this number.
            SlpDbServerTable tableKeys = (SlpDbServerTable)table.m_aChildTables[0]; // obtains the preset keys table.
            // Deletes key rows whose page is at or above the given number, across every keyboard
            // in the child table.
            DataTable dataTable = tableKeys.GetDataTable();

            // Values below 1 are raised to 1, e.g. 0 deletes pages 1 and up, so page 0 rows always
            // remain.
            if (nBlankPageNo < 1)
                nBlankPageNo = 1;

            bool bDelete = false;
            return tableKeys.DeleteSelectedRows("PageNo>=" + nBlankPageNo.ToString(), ref bDelete);
        }

        /// <summary>
        /// Key text is chosen by flag 0 of the key type definition. A PLU key shows the first line
        /// of the PLU name, or "&lt;table name&gt; #n" when no PLU row matches a positive n.
        /// Operators show their name, extra messages and coupons show "&lt;table name&gt; #n", and
        /// any other type shows its definition name, plus the formatted value for display types.
        /// </summary>
        private string GetKeyText( int nKeyType, int nKeyData)
        {
            string sKeyText = string.Empty;

            SlpField slpField = GetKeyTypeDefUni7(nKeyType);
            KeyTypeMeaning keyMeaning = (KeyTypeMeaning)slpField.GetFlag(0);
            SlpDataTableId tableId = SlpDataTableId.none;

            // tableId only feeds the table name in the "#n" formats.
            GetTableMeanings(keyMeaning, ref tableId);

            switch (keyMeaning)
            {
                case KeyTypeMeaning.PLU:
                    {
                        SlpDbServerTable  tableLinked = m_serverTable.m_slpDb.GetServerTable((int)SlpDataTableId.PLU);
                        DataTable dataTableLinked = tableLinked.GetDataTable();
                        DataRow dataRow = tableLinked.FindRow(dataTableLinked, nKeyData); // 'No' of the Text data (in dataRow)
                        if (dataRow != null)
                        {
                            // Column 94 of the PLU row holds the name, and GetNextLineText
                            // starting at position 0 keeps only its first line.
                            sKeyText = dataRow[94].ToString(); // PLU name
                            int p = 0;
                            sKeyText = SlpDescTextUtils.GetNextLineText(sKeyText.ToCharArray(), ref p);
                        }
                        else if (nKeyData > 0)
                        {
                            sKeyText = String.Format("{0} #{1}", SlpUtils.GetSlpDataTableName(tableId), nKeyData);
                        }
                    }
                    break;

                case KeyTypeMeaning.Operator:
                    sKeyText = GetOperatorNameByNo(nKeyData);
                    break;

                case KeyTypeMeaning.ExMsg1:
                case KeyTypeMeaning.ExMsg2:
                case KeyTypeMeaning.ExMsg3:
                case KeyTypeMeaning.Coupon:
                    // Example: a coupon key with data 12 shows the coupon table's display name
                    // followed by " #12".
                    sKeyText = String.Format("{0} #{1}", SlpUtils.GetSlpDataTableName(tableId), nKeyData);
                    break;

                default:
                    if (slpField.m_bIsDisplay)
                        sKeyText = String.Format("{0} {1}", slpField.m_sName, SlpConvert.Int2String(nKeyData, slpField.m_nDecPtDigits));
                    else
                        sKeyText = slpField.m_sName;
                    break;
            }

            return sKeyText;
        }

        /// <summary>
        /// Maps a key meaning to its data table; any meaning not listed falls back to the PLU
        /// table.
        /// </summary>
        private  void GetTableMeanings(KeyTypeMeaning keyMeaning, ref SlpDataTableId  tableId)
        {
            switch (keyMeaning)
            {
                case KeyTypeMeaning.PLU:
                    tableId = SlpDataTableId.PLU;
                    break;

                case KeyTypeMeaning.Operator:
                    tableId = SlpDataTableId.Operators;
                    break;

                case KeyTypeMeaning.ExMsg1:
                    tableId = SlpDataTableId.ExtraMsg1;
                    break;

                case KeyTypeMeaning.ExMsg2:
                    tableId = SlpDataTableId.ExtraMsg2;
                    break;

                case KeyTypeMeaning.ExMsg3:
                    tableId = SlpDataTableId.ExtraMsg3;
                    break;

                case KeyTypeMeaning.Coupon:
                    tableId = SlpDataTableId.Coupon;
                    break;

                case KeyTypeMeaning.Comment:
                    tableId = SlpDataTableId.Comment;
                    break;

                case KeyTypeMeaning.FreeMsg1:
                    tableId = SlpDataTableId.FreeMsg1;
                    break;

                case KeyTypeMeaning.FreeMsg2:
                    tableId = SlpDataTableId.FreeMsg2;
                    break;

                case KeyTypeMeaning.FreeMsg3:
                    tableId = SlpDataTableId.FreeMsg3;
                    break;

                case KeyTypeMeaning.FreeMsg4:
                    tableId = SlpDataTableId.FreeMsg4;
                    break;

                case KeyTypeMeaning.FreeMsg5:
                    tableId = SlpDataTableId.FreeMsg5;
                    break;

                case KeyTypeMeaning.FreeMsg6:
                    tableId = SlpDataTableId.FreeMsg6;
                    break;

                case KeyTypeMeaning.FreeMsg7:
                    tableId = SlpDataTableId.FreeMsg7;
                    break;

                case KeyTypeMeaning.FreeMsg8:
                    tableId = SlpDataTableId.FreeMsg8;
                    break;

                case KeyTypeMeaning.FreeMsg9:
                    tableId = SlpDataTableId.FreeMsg9;
                    break;

                case KeyTypeMeaning.FreeMsg10:
                    tableId = SlpDataTableId.FreeMsg10;
                    break;

                case KeyTypeMeaning.FreeMsg11:
                    tableId = SlpDataTableId.FreeMsg11;
                    break;

                case KeyTypeMeaning.FreeMsg12:
                    tableId = SlpDataTableId.FreeMsg12;
                    break;

                case KeyTypeMeaning.FreeMsg13:
                    tableId = SlpDataTableId.FreeMsg13;
                    break;

                case KeyTypeMeaning.FreeMsg14:
                    tableId = SlpDataTableId.FreeMsg14;
                    break;

                case KeyTypeMeaning.FreeMsg15:
                    tableId = SlpDataTableId.FreeMsg15;
                    break;

                case KeyTypeMeaning.Ingredients:
                    tableId = SlpDataTableId.Ingredients;
                    break;

                case KeyTypeMeaning.StorageTemp:
                    tableId = SlpDataTableId.StoreTemp;
                    break;

                case KeyTypeMeaning.StorageInstruction:
                    tableId = SlpDataTableId.StoreInstruct;
                    break;

                case KeyTypeMeaning.Origin:
                    tableId = SlpDataTableId.Origin;
                    break;

                case KeyTypeMeaning.POPMsg:
                    tableId = SlpDataTableId.PopMsg;
                    break;

                default:
                    tableId = SlpDataTableId.PLU;
                    break;
            }
        }


        /// <summary>
        /// Looks up the operator row by number and returns column 1 (the name), or an empty string
        /// when no row matches.
        /// </summary>
        private string GetOperatorNameByNo(int nKeyData)
        {
            string sKeyText = "";

            SlpDbServerTable tableLinked = m_serverTable.m_slpDb.GetServerTable((int)SlpDataTableId.Operators);
            DataTable dataTableLinked = tableLinked.GetDataTable();
            DataRow dataRow = tableLinked.FindRow(dataTableLinked, nKeyData); // 'No' of the Text data (in dataRow)
            if (dataRow != null)
            {
                sKeyText = dataRow[1].ToString();  // Operator name
            }
            return sKeyText;
        }



    }
}
