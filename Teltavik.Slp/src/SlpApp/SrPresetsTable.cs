/*
 * Keeps preset keyboards for SR2000 scales: a keyboard table with number, name and type, plus a
 * child table with one row per key holding page, key number, type, data, caption, colours and
 * display defaults. When sending, GetScaleSendData is called once per page. GetKeyRows lays the
 * stored key rows into a page-sized slot list, and SerializeScaleDataSR writes the page number and
 * every slot, writing fixed blank values for empty slots. The shared cursor
 * ar.m_Scale.m_nSendKeyNo then moves forward by one page. Deleting follows the same loop with
 * blank rows from GetDeletedKeyRows. When receiving, ProcessReceivedRecord sets m_nCurrentNo,
 * SerializeScaleDataSR reads one page into new rows, and UpdateChildRows replaces that page's
 * stored rows.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using System.Net.Sockets;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.SlpApp
{    
    /// <summary>
    /// Keyboard-level table. Its key rows live in child table DefDbTableChildren.PresetKeys of the
    /// comms table, and m_tableSrPresetKeys supplies the field accessors and serializers for those
    /// rows.
    /// </summary>
    [Serializable] public class SrPresetsTable : SlpDbTable
    {
        /// <summary>
        /// Keys on one standard page (8 columns by 5 rows). It is also the width given to the
        /// keyboard Name field.
        /// </summary>
        public const int nNumStdKeys = 40;
        /// <summary>
        /// Real keys on one self-serve page (4 columns by 3 rows).
        /// </summary>
        public const int nNumSelfServeKeys = 12; 
        /// <summary>
        /// Slots in a self-serve page as it travels to or from the scale. Key (row r, column c)
        /// sits at slot r*16 + c*2, so the last key (2,3) is at slot 38, and the remaining slots
        /// hold blank keys.
        /// </summary>
        public const int nNumSelfServeCommsKeys = 48;
        public const int nNumStdCols = 8;
        public const int nNumStdRows = 5;
        public const int nNumSelfCols = 4;
        public const int nNumSelfRows = 3;

        /// <summary>
        /// Number of the keyboard being received. ProcessReceivedRecord sets it before
        /// SerializeScaleDataSR reads, and the read uses it to clear the keyboard's keys when page
        /// 0 arrives.
        /// </summary>
        public long    m_nCurrentNo;

        /// <summary>
        /// Positions of the child tables of this table (m_aChildTables).
        /// </summary>
        public enum DefDbTableChildren
        {
            /// <summary>
            /// Index into m_aChildTables; code that indexes with a literal 0 relies on this value.
            /// </summary>
            PresetKeys = 0
        }

        /// <summary>
        /// How SrPresetKeyTable.SerializeEmzStringValue codes a key caption.
        /// </summary>
        public enum SlpStringType
        {
            Utf8 = 0,
            EmzCodedName
        }

        #region Variables
        //Table in a database made of any records of preset keys
        public SrPresetKeyTable m_tableSrPresetKeys;         // object controling SrPresetKeyTable for a database   
        #endregion 
     
        // Constructor
        public SrPresetsTable() : base() 
        {
        } 

        /// <summary>
        /// Matches the three fields defined in AddTableFields.
        /// </summary>
        public override int FieldCnt {
            get { return 3; }
        } 
        // Max Record no
        public override long MaxRecNo { 
            // Highest keyboard number this table accepts.
            get { 
                return 999;
            } 
        }

        // Define the fields in the SrPresetsTable
        public override void AddTableFields()
        {
            // Field ids 0 to 2 are the column positions that SetValue and GetNumericValue use on
            // keyboard rows.
            AddField("Keyboard_No", dbType.dbInteger, 0);
            AddField("Name", dbType.dbText, 1, nNumStdKeys);
            AddField("KbdType", dbType.dbByte, 2);
        } 

        #region Update functions
        /// <summary>
        /// Looks up the SR2000 key-type definition held in setup by key code. A code at or past the
        /// end of the list yields null instead of an index exception.
        /// </summary>
        public static SlpField GetKeyTypeDefSR2000(int nKeyCode)
        {
            if (nKeyCode >= theApp.theSetup.m_PresetKeySettings.m_aKeyTypesSr2000.m_aFields.Count)
                return null;
            return (SlpField) theApp.theSetup.m_PresetKeySettings.m_aKeyTypesSr2000.m_aFields[nKeyCode];
        } 

        /// <summary>
        /// Builds one page of 40 blank key rows for keyboard nRecNo, used to overwrite a keyboard
        /// on the scale. The page is nSendKeyNo / 40, so nSendKeyNo 80 gives page 2. Once
        /// nSendKeyNo reaches 4000 (100 pages, the key table's MaxRecNo), bIsEnd is set and null is
        /// returned.
        /// </summary>
        public ArrayList GetDeletedKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, out bool bIsEnd)
        {
            ArrayList aChildRows = new ArrayList();            
            for (int ii = 0; ii < nNumStdKeys; ii++) {
                aChildRows.Add(null);
            }
            if (nSendKeyNo >= 4000) 
            {
                bIsEnd = true;
                return null;
            }

            bIsEnd = false;

            // NewRow only creates detached rows with the key table's schema; nothing is added to
            // the table here.
            DataTable tableKeys = ((SlpDbServerTable) ar.m_Table.m_aChildTables[0]).GetDataTable();             
            for (int ii = 0; ii < nNumStdKeys; ii++) {                
                DataRow keyRow = tableKeys.NewRow(); 
                // Field ids follow SrPresetKeyTable.AddTableFields: 0 keyboard, 1 page, 2 key
                // number (0 to 39 within the page), 3 type, 4 data, 5 caption, 6 image, 7 size, 8
                // back colour, 9 text colour.
                m_tableSrPresetKeys.SetValue(keyRow, 0, (decimal) nRecNo);
                m_tableSrPresetKeys.SetValue(keyRow, 2, ii);
                m_tableSrPresetKeys.SetValue(keyRow, 1, nSendKeyNo / nNumStdKeys);
                m_tableSrPresetKeys.SetValue(keyRow, 3, 2);
                m_tableSrPresetKeys.SetValue(keyRow, 4, 0); 
                m_tableSrPresetKeys.SetValue(keyRow, 7, 3); 
                m_tableSrPresetKeys.SetValue(keyRow, 6, 0); 
                m_tableSrPresetKeys.SetValue(keyRow, 8, 15); 
                m_tableSrPresetKeys.SetValue(keyRow, 9, 0);
                m_tableSrPresetKeys.SetValue(keyRow, 5, "");
                aChildRows[ii] = keyRow;
            }           

            return aChildRows;
        }

        // Get a array of child rows for a given record
        public ArrayList GetKeyRows(SlpCommsSerialize ar, DataRow row, int nSendKeyNo, out bool bIsEnd)
        { 
            ArrayList aChildRows = new ArrayList();
            // Preset to true so an exception before the page check still reports the end.
            bIsEnd = true;
            try {
                long nRecNo = GetRecordNo(row);

                SrPresetKbdType nKbdType = (SrPresetKbdType) GetNumericValue(row, (int) SR_PRESETS_FIELDS.KEYBOARD_TYPE);
                // A standard page is sent as 40 slots holding 40 keys. A self-serve page is sent
                // as 48 slots holding 12 keys.
                int nNumToGet = nNumStdKeys; 
                int nNumPerPage = nNumStdKeys; 
                if (nKbdType == SrPresetKbdType.SelfServe) {
                    nNumToGet = nNumSelfServeCommsKeys;
                    nNumPerPage = nNumSelfServeKeys;
                }
                SlpDbServerTable serverTable = (SlpDbServerTable) ar.m_Table.m_aChildTables[(int) DefDbTableChildren.PresetKeys];
                DataTable tableKeys = serverTable.GetDataTable(); 
                DataRow[] aRows = serverTable.FindRows(tableKeys, nRecNo, nRecNo);
                // GetRows does not work here. It search for rows with KeyboardNo both before and after ar.m_nOffset 

                if (nSendKeyNo >= aRows.Length) 
                {
                    bIsEnd = true;
                    return null;
                }
            
                // Pre-filling with nulls lets keys be stored by slot index in any order.
                for (int ii = 0; ii < nNumToGet; ii++) {
                    aChildRows.Add(null);
                }

                bIsEnd = false;

                // The scan starts at array position nSendKeyNo and stops when the slot count or
                // the rows run out, so it reads at most one page's worth of rows from that
                // position.
                for (int ii = 0; (ii < aChildRows.Count) && (ii + nSendKeyNo < aRows.Length); ii++) {                    
                    DataRow keyRow = aRows[ii + nSendKeyNo];
                    int nKeyNo = serverTable.m_clientTable.GetNumericValue(keyRow, (int) SR_PRESET_KEY_FIELDS.KEY_NO); 

                    // Only keys whose number lies in [nSendKeyNo, nSendKeyNo + per-page) belong to
                    // this page. For example, with nSendKeyNo 40 on a standard keyboard, key 47
                    // goes to slot 7.
                    if ((nSendKeyNo <= nKeyNo) && (nKeyNo < nSendKeyNo + nNumPerPage)) {                        
                        if (nKbdType == SrPresetKbdType.SelfServe) {
                            // Self-serve example: nSendKeyNo 12, key 17 gives offset 5, so row 1,
                            // column 1, which is slot 1*16 + 1*2 = 18.
                            int nRow = (nKeyNo - nSendKeyNo) / nNumSelfCols;
                            int nCol = (nKeyNo - nSendKeyNo) %  nNumSelfCols;
                            aChildRows[nRow * 16 + nCol * 2] = keyRow; 
                        } 
                        else {                            
                            aChildRows[nKeyNo - nSendKeyNo] = keyRow; 
                        }
                    }                     
                }
            }
            catch (Exception ex) {
                bIsEnd = true;
                theApp.m_EventLog.LogException(ex);
            }
            return aChildRows;
        } 

        // Update the child rows from the contents of a child table
        public SlpErrCode UpdateChildRows(SlpCommsSerialize ar, long nRecNo, ArrayList aChildRows, ref bool bUpdateChildren)   
        {
            DataTable tableKeys = ((SlpDbServerTable) ar.m_Table.m_aChildTables[(int) DefDbTableChildren.PresetKeys]).GetDataTable();
            int nPageNo = 0;
            foreach (DataRow rowKey in aChildRows) {
                nPageNo = GetNumericValue(rowKey, (int) SR_PRESET_KEY_FIELDS.PAGE_NO);
                break;
            }
            // Selects every stored key of this keyboard on the received page, so the page is
            // replaced rather than duplicated.
            string sFilter = "KeyBoard_No = " + nRecNo.ToString() + " And PageNo =" + nPageNo.ToString();
            DataRow[] aRows = tableKeys.Select(sFilter);
            foreach (DataRow rowKey in aRows) {
                tableKeys.Rows.Remove(rowKey); 
            }
            // The rows must be detached rows made by this same table's NewRow, as
            // SerializeScaleDataSR creates them. bUpdateChildren is raised only when at least one
            // row is added.
            foreach (DataRow rowKey in aChildRows) {
                tableKeys.Rows.Add(rowKey);
                bUpdateChildren = true; 
            }            
            return SlpErrCode.OK;
        }
       
        /// <summary>
        /// The received keyboard number comes from the scale's assigned keyboard id, not from the
        /// data. If none is assigned (zero or less), an unused number is taken and assigned to the
        /// scale.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            nRecNo = scale.m_nKeyboardId;
            if (nRecNo <= 0)    
            {
                nRecNo = GetUnusedRecordNo(table);              
                theApp.theScales.AssignKeyboardToScale(theApp.theSetup.m_ScaleSettings, scale.m_nId, 0, (int) nRecNo);
            }
            return SlpErrCode.OK;
        } 

        /// <summary>
        /// Sends one page per call for SR2000. It stops (returns false) when GetKeyRows reports the
        /// end, on a serialize error, or for other models. For example, a standard keyboard with 80
        /// key rows is sent at cursors 0 and 40; at 80, GetKeyRows reports the end.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;            
            int nKbdType = GetNumericValue(row, (int) SR_PRESETS_FIELDS.KEYBOARD_TYPE);
            int nNumPerPage = nNumStdKeys;
            if (nKbdType == (int) SrPresetKbdType.SelfServe)
                nNumPerPage = nNumSelfServeKeys;
            if (ar.Model == SlpScaleModel.SR2000)
            {
                nMsgNo = (int) SlpScaleMsgNo.SR2000_KeyPresetSend;   // 1018
                bool bIsEnd;
                ArrayList aChildRows = GetKeyRows(ar, row, ar.m_Scale.m_nSendKeyNo, out bIsEnd);
                if (bIsEnd)
                    return false;

                SlpErrCode nErrCode = SerializeScaleDataSR(ar, row, aChildRows); 
                // Advanced only after serializing, because SerializeScaleDataSR derives the page
                // number from the current cursor.
                ar.m_Scale.m_nSendKeyNo += nNumPerPage;                             
                return (nErrCode == SlpErrCode.OK);
            }
            return false;
        } 

        /// <summary>
        /// Sends blank 40-key pages for deleted keyboard nSendRecNo, one per call, until
        /// GetDeletedKeyRows reports the end at cursor 4000.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.SR2000) {
                nMsgNo = (int) SlpScaleMsgNo.SR2000_KeyPresetSend;   // 1018
                bool bIsEnd;
                ArrayList aChildRows = GetDeletedKeyRows(ar, nSendRecNo, ar.m_Scale.m_nSendKeyNo, out bIsEnd);
                if (bIsEnd)
                    return false;

                // A null keyboard row makes SerializeScaleDataSR use the standard page layout.
                SlpErrCode nErrCode = SerializeScaleDataSR(ar, null, aChildRows); 
                ar.m_Scale.m_nSendKeyNo += nNumStdKeys;                             
                return (nErrCode == SlpErrCode.OK);
            }
            return false;
        } 
        
        /// <summary>
        /// Builds the SR2000 request that asks the scale for its keyboard, writing the literal "0,"
        /// as the request data. Other models return false.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.SR2000) {
                nMsgNo = (int) SlpScaleMsgNo.SR2000_KeyPresetReceiveRequest;   // 2018
                ar.WriteValue("0,");
            }
            else
                return false;
            return true;
        }

        // Override ProcessReceivedRecord to read the keys as well
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            SlpErrCode nErrCode = SlpErrCode.OperationNotSupported;
            ArrayList aChildRows = new ArrayList();	
            if (ar.Model == SlpScaleModel.SR2000) {
                SetValue(row, (int) SR_PRESETS_FIELDS.KEYBOARD_NO, ar.m_Scale.m_nKeyboardId);
                SetValue(row, (int) SR_PRESETS_FIELDS.KEYBOARD_NAME, ar.m_Scale.m_sName);
                // Must be set before SerializeScaleDataSR, which deletes this keyboard's keys when
                // page 0 is received.
                m_nCurrentNo = ar.m_Scale.m_nKeyboardId;
                nErrCode = SerializeScaleDataSR(ar, row, aChildRows);             
            }
            if (nErrCode == SlpErrCode.OK)
                nErrCode = UpdateChildRows(ar, nRecNo, aChildRows, ref bUpdateChildren); 
            return nErrCode;
        }
        #endregion

        // Sets the values assigned to a new preset keyboard 
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            SetValue(dataRow, (int) SR_PRESETS_FIELDS.KEYBOARD_NO, (decimal) nRecNo);
            SetValue(dataRow, (int) SR_PRESETS_FIELDS.KEYBOARD_TYPE, 0);
            SetValue(dataRow, (int) SR_PRESETS_FIELDS.KEYBOARD_NAME, SlpUtils.GetSlpDataTableName(SlpDataTableId.SrPresets) + ' ' + nRecNo);
        }

        /// <summary>
        /// Number of pages a keyboard keeps even when blank: 5 when the EU preset format setting is
        /// on, otherwise 3.
        /// </summary>
        public int NumDefaultPages()
        {
            if (SlpUtils.GetSetting(SlpSettingId.UseEuFormatSrPreset))
                return 5; 
            else
                return 3; 
        }

        /// <summary>
        /// Deletes key rows on page nBlankPageNo and above, but never below the default page count.
        /// With the EU format on, a request for page 2 is raised to 5, so pages 5 and up are
        /// deleted. The filter passed on has a page condition only.
        /// </summary>
        public SlpErrCode DeleteBlankPages(SlpDbServerTable table, int nBlankPageNo)
        {
            SlpDbServerTable tableKey = (SlpDbServerTable) table.m_aChildTables[(int) DefDbTableChildren.PresetKeys];
            tableKey.GetDataTable();
            int nNumDefPages = NumDefaultPages();

            if (nBlankPageNo < nNumDefPages)
                nBlankPageNo = nNumDefPages;

            bool bDeleted = false;
            return tableKey.DeleteSelectedRows("PageNo>=" + nBlankPageNo.ToString(), ref bDeleted);
        } 

        // This function reads or writes SR2000 serial data to a "Preset Key" table
        public SlpErrCode SerializeScaleDataSR(SlpCommsSerialize ar, DataRow row, ArrayList aChildRows)
        {            
            SlpErrCode nErrCode = SlpErrCode.OK;
            int nPageNo = 0;
            try {
                if (ar.IsReading) { 
                    // row must not be null when reading; it supplies the keyboard type used for
                    // provisional key numbers.
                    int nKbdType = GetNumericValue(row, (int) SR_PRESETS_FIELDS.KEYBOARD_TYPE);
                    int nNumPerPage = nNumStdKeys;
                    if (nKbdType == (int) SrPresetKbdType.SelfServe)
                        nNumPerPage = nNumSelfServeKeys;
                    SlpDbServerTable table = (SlpDbServerTable) ar.m_Table.m_aChildTables[(int) DefDbTableChildren.PresetKeys];
                    DataTable tableKey = table.GetDataTable(); 
                    bool bDeleted = false;
                    // When reading, the page number comes first in the data. Page 0 starts a fresh
                    // receive, so every existing key of m_nCurrentNo is removed before the pages
                    // are stored again.
                    nPageNo = m_tableSrPresetKeys.SerializeEmzValueDirect(ar, nPageNo);
                    if (nPageNo == 0)
                        table.DeleteChildRows(m_nCurrentNo, ref bDeleted);  // Delete the page 0 keys

                    // Reads at most 48 key records and stops early when the received data is used
                    // up.
                    for (int ii = 0; (ar.m_nOffset < ar.m_nDataSize) && (ii < nNumSelfServeCommsKeys); ii++) {
                        DataRow dataRow = tableKey.NewRow(); 
                        m_tableSrPresetKeys.SetDefaults(dataRow, ar.m_Scale.m_nKeyboardId);           
                        m_tableSrPresetKeys.SetValue(dataRow, (int) SR_PRESET_KEY_FIELDS.PAGE_NO, nPageNo);           
                        // Provisional key number: page * per-page + position, so standard page 2,
                        // position 5 gives 85. Self-serve pages are renumbered below.
                        m_tableSrPresetKeys.SetValue(dataRow, (int) SR_PRESET_KEY_FIELDS.KEY_NO, nPageNo * nNumPerPage + ii);           
                        m_tableSrPresetKeys.SerializeEmzValue(ar, dataRow, (int) SR_PRESET_KEY_FIELDS.BACK_COLOR);          
                        m_tableSrPresetKeys.SerializeEmzValue(ar, dataRow, (int) SR_PRESET_KEY_FIELDS.TEXT_COLOR);          
                        m_tableSrPresetKeys.SerializeEmzValue(ar, dataRow, (int) SR_PRESET_KEY_FIELDS.KEY_SIZE);          
                        m_tableSrPresetKeys.SerializeEmzValue(ar, dataRow, (int) SR_PRESET_KEY_FIELDS.KEY_TYPE);          
                        m_tableSrPresetKeys.SerializeEmzValue(ar, dataRow, (int) SR_PRESET_KEY_FIELDS.KEY_DATA);          
                        m_tableSrPresetKeys.SerializeEmzStringValue(ar, dataRow, (int) SR_PRESET_KEY_FIELDS.DESCRIPTION, (int) SlpStringType.Utf8);                                   
                        if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Taiwan)
                            m_tableSrPresetKeys.SerializeEmzValue(ar, dataRow, (int) SR_PRESET_KEY_FIELDS.IMAGE_NO);          

                        // Page name and display defaults are not on the wire, so they are filled
                        // in locally.
                        m_tableSrPresetKeys.SetValue(dataRow, (int) SR_PRESET_KEY_FIELDS.PAGE_NAME, SrPresetKeyTable.GetPageName(nPageNo));  
                        m_tableSrPresetKeys.SetValue(dataRow, (int) SR_PRESET_KEY_FIELDS.DEFAULT_KEY_SIZE, 3);          
                        if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
                            m_tableSrPresetKeys.SetValue(dataRow, (int) SR_PRESET_KEY_FIELDS.DEFAULT_FONT, 12);
                        else
                            m_tableSrPresetKeys.SetValue(dataRow, (int) SR_PRESET_KEY_FIELDS.DEFAULT_FONT, 3);
                        m_tableSrPresetKeys.SetValue(dataRow, (int) SR_PRESET_KEY_FIELDS.DEFAULT_BACK_COLOR, 15);
                        m_tableSrPresetKeys.SetValue(dataRow, (int) SR_PRESET_KEY_FIELDS.DEFAULT_TEXT_COLOR, 0);
                        aChildRows.Add(dataRow);
                    }                    
                    // More than 40 records can only be a self-serve page. The keyboard is marked
                    // self-serve, and its 48 slots are reduced to 12 keys.
                    if (aChildRows.Count > nNumStdKeys)  // only read SrPresetKbdType.SelfServe data
                    {
                        
                        nNumPerPage = nNumSelfServeKeys;
                        SetValue(row, (int)SR_PRESETS_FIELDS.KEYBOARD_TYPE, (int)SrPresetKbdType.SelfServe);
                        ArrayList newData = new ArrayList();
                        for (int i = 0; i < 3; i++) { // row
                            for (int j = 0; j < 4; j++) { // col
                                int nKey;
                                // Picks slot i*16 + j*2, matching GetKeyRows. For i 1 and j 2 that
                                // is slot 20, which becomes key page*12 + 6 with size 3.
                                int nIndex = i * 4 * 4 + j * 2;
                                nKey = nPageNo * nNumSelfServeKeys + i * nNumSelfCols + j;
                                if (nIndex < aChildRows.Count) {
                                    DataRow dataRow = (DataRow)aChildRows[nIndex];
                                    m_tableSrPresetKeys.SetValue(dataRow, (int)SR_PRESET_KEY_FIELDS.KEY_NO, nKey);
                                    m_tableSrPresetKeys.SetValue(dataRow, (int)SR_PRESET_KEY_FIELDS.KEY_SIZE, 3);
                                    newData.Add(dataRow);
                                }
                                else {
                                    // If the data ended before this slot, a default self-serve key
                                    // is created so the page still holds 12 keys.
                                    DataRow dataRow = tableKey.NewRow();
                                    m_tableSrPresetKeys.SetDefaultKeyData(dataRow, ar.m_Scale.m_nKeyboardId,
                                        nPageNo, i * nNumSelfCols + j, true);
                                    newData.Add(dataRow);
                                }
                            }
                        }
                        // The list is refilled in place because callers keep the same ArrayList
                        // reference.
                        aChildRows.Clear();
                        foreach (DataRow d in newData)
                            aChildRows.Add(d);
                    }
                } 
                else {
                    SrPresetKbdType nKbdType = SrPresetKbdType.Standard;
                    // A null row (the delete path) is sent as a standard keyboard.
                    if (row != null)
                        nKbdType = (SrPresetKbdType) GetNumericValue(row, (int) SR_PRESETS_FIELDS.KEYBOARD_TYPE);
                    int nSizeSelfServe = 1;
                    int nNumPerPage = nNumStdKeys;                    
                    if (nKbdType == SrPresetKbdType.SelfServe)
                       nNumPerPage = nNumSelfServeKeys;
                    // Page number from the send cursor, for example cursor 24 on a self-serve
                    // keyboard gives page 2.
                    nPageNo = ar.m_Scale.m_nSendKeyNo / nNumPerPage;
                    m_tableSrPresetKeys.SerializeEmzValueDirect(ar, nPageNo);
                    foreach (DataRow rowKey in aChildRows) {
                        if (rowKey != null) { 
                            m_tableSrPresetKeys.SerializeEmzValue(ar, rowKey, (int) SR_PRESET_KEY_FIELDS.BACK_COLOR);                                                               
                            m_tableSrPresetKeys.SerializeEmzValue(ar, rowKey, (int) SR_PRESET_KEY_FIELDS.TEXT_COLOR);                                                               
                            if (nKbdType == SrPresetKbdType.SelfServe)                            
                                m_tableSrPresetKeys.SerializeEmzValueDirect(ar, nSizeSelfServe); //KeySize is fixed 1x1
                            else
                                m_tableSrPresetKeys.SerializeEmzValue(ar, rowKey, (int) SR_PRESET_KEY_FIELDS.KEY_SIZE);                                                               
                            m_tableSrPresetKeys.SerializeEmzValue(ar, rowKey, (int) SR_PRESET_KEY_FIELDS.KEY_TYPE);                                                               
                            m_tableSrPresetKeys.SerializeEmzValue(ar, rowKey, (int) SR_PRESET_KEY_FIELDS.KEY_DATA);                                                               
                            // Taiwan sends captions in the scale's own coding instead of UTF-8.
                            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Taiwan) {
                                m_tableSrPresetKeys.SerializeEmzStringValue(ar, rowKey, (int) SR_PRESET_KEY_FIELDS.DESCRIPTION, (int) SlpStringType.Utf8); 
                            }		
                            else
                            {
                                m_tableSrPresetKeys.SerializeEmzStringValue(ar, rowKey, (int) SR_PRESET_KEY_FIELDS.DESCRIPTION, (int) SlpStringType.EmzCodedName); 
                            }
                            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Taiwan)
                                m_tableSrPresetKeys.SerializeEmzValue(ar, rowKey, (int) SR_PRESET_KEY_FIELDS.IMAGE_NO);                                                               
                        }
                        else
                        {
                            // Blank key: back colour 15, text colour 0, size 4 for self-serve or 3
                            // otherwise, type 0, data 0, empty caption, and image 0 outside
                            // Taiwan. It keeps the same field order as a stored key so the scale
                            // parses each slot alike.
                            m_tableSrPresetKeys.SerializeEmzValueDirect(ar, 15);                                                               
                            m_tableSrPresetKeys.SerializeEmzValueDirect(ar, 0);
                            if (nKbdType == SrPresetKbdType.SelfServe)                            
                                m_tableSrPresetKeys.SerializeEmzValueDirect(ar, 4); 
                            else
                                m_tableSrPresetKeys.SerializeEmzValueDirect(ar, 3);                                                               
                            m_tableSrPresetKeys.SerializeEmzValueDirect(ar, 0);
                            m_tableSrPresetKeys.SerializeEmzValueDirect(ar, 0);
                            m_tableSrPresetKeys.SerializeEmzStringValueDirect(ar, "", 0);	
                            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Taiwan)
                                m_tableSrPresetKeys.SerializeEmzValueDirect(ar, 0);                                                               
                        }
                    }
                }
            }
            catch (Exception ex) {
                // The failure is reported as bad received data when reading and as an internal
                // error when writing.
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                    nErrCode = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    nErrCode = SlpErrCode.InternalSoftError;
            }
            return nErrCode;
        }
    }    
    // SrPresetKey table - an object of the SrPresetKeyTable and all of methods belong to this class 
    [Serializable] public class SrPresetKeyTable : SlpDbTable
    { 
        /// <summary>
        /// These prefixes are resource ids that GetPageName passes to ResourceManage.GetString, not
        /// the displayed text.
        /// </summary>
        public const string m_sPageFunc_Prefix = "Function Key Page";
        public const string m_sPageCtgy_Prefix = "Category Key Page";
        public const string m_sPageOpr_Prefix = "Operator Key Page";
        public const string m_sPagePrst_Prefix = "Preset Key Page";
        // Max size for SrPresets Page Name   
        public const int m_nMaxPageNameSize = 18;  

        public SrPresetKeyTable() : base() 
        {
        } 
        /// <summary>
        /// Key caption as a quoted string of at most 120 bytes (the width of Description): UTF-8
        /// for SlpStringType.Utf8, the scale's own code (base method) for EmzCodedName.
        /// </summary>
        public new void SerializeEmzStringValue(SlpCommsSerialize ar, DataRow dataRow, int nFieldId, int nStringType)
        {
            // Every non-UTF-8 type is handed to the base serializer with the same 120 limit.
            if (nStringType != (int)SrPresetsTable.SlpStringType.Utf8)
            {
                base.SerializeEmzStringValue(ar, dataRow, nFieldId, 120);
                return;
            }
            string sVal = "";
            if (ar.IsWriting)
            {
                // Embedded quotes are doubled before the caption is wrapped in quotes, so a"b is
                // written as "a""b", followed by a comma separator.
                sVal = GetStringValue(dataRow, nFieldId).Replace("\"", "\"\"");
                ar.WriteValue("\"");
                ar.WriteUTF8Value(sVal, 120);
                ar.WriteValue("\",");
            }
            else if (ar.ReadUTF8StringValue(ref sVal))
            {
                SetValue(dataRow, nFieldId, sVal);
            }
        }
        // Fieldcount of the "Key" table.
        public override int FieldCnt {
            // Matches field ids 0 to 15 in AddTableFields.
            get { return 16; }
        } 
        // Max Record no
        public override long MaxRecNo { 
            get { 
                // Highest key number allowed; GetDeletedKeyRows uses the same 4000 bound to stop.
                return 4000;
            } 
        }
        // Define the fields in the SrPresetKey table
        public override void AddTableFields()
        {
            // The numeric ids here are the ones GetDeletedKeyRows passes directly to SetValue.
            AddField("Keyboard_No", dbType.dbInteger, 0);               // 0
            AddField("PageNo", dbType.dbInteger, 1);                    // 1       
            AddField("KeyNo", dbType.dbInteger, 2);                     // 2
            AddField("KeyType", dbType.dbInteger, 3);                   // 3
            AddField("KeyData", dbType.dbInteger, 4);                   // 4
            AddField("Description", dbType.dbText, 5, 120);          // 5         
            AddField("ImageNo", dbType.dbInteger, 6);                   // 6
            AddField("KeySize", dbType.dbInteger, 7);                           // 7      
            AddField("BackColor", dbType.dbInteger, 8);                 // 8
            AddField("TextColor", dbType.dbInteger, 9);                 // 9 
            AddField("UseDefault", dbType.dbByte, 10);                  // 10
            AddField("DefaultKeySize", dbType.dbInteger, 11);           // 11
            AddField("DefaultFont", dbType.dbInteger, 12);              // 12
            AddField("DefaultBackColor", dbType.dbInteger, 13);         // 13
            AddField("DefaultTextColor", dbType.dbInteger, 14);         // 14
            AddField("PageName", dbType.dbText, 15, m_nMaxPageNameSize);             // 15
        } 
        // Sets default field values in a new row in the "Key" table
        public void SetDefaultKeyData(DataRow row, long nKbdNo, int nPage, int nIdx, bool bIsSelfServe)
        {
            // Default caption text. Taiwan uses a different literal sequence.
            string sDesc = "\\x14(";
            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
            {
                sDesc = "\\x14\\x0c";
            }
            int nNumPerPage = SrPresetsTable.nNumStdKeys;
            if (bIsSelfServe)
                nNumPerPage = SrPresetsTable.nNumSelfServeKeys;
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.KEYBOARD_NO, (decimal) nKbdNo);   
            // Key numbers run on across pages, so self-serve page 1, index 5 gives 17, and
            // standard page 1, index 5 gives 45.
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.KEY_NO, nIdx + nPage * nNumPerPage);  
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.PAGE_NO, nPage);       
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.KEY_TYPE, 2);          
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.KEY_DATA, 0);          
            // Both branches store size 3.
            if (bIsSelfServe)
                SetValue(row, (int) SR_PRESET_KEY_FIELDS.KEY_SIZE, 3);      
            else
                SetValue(row, (int) SR_PRESET_KEY_FIELDS.KEY_SIZE, 3);      
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.IMAGE_NO, 0);          
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.BACK_COLOR, 15);       
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.TEXT_COLOR, 0);        
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.DESCRIPTION, sDesc);         
            // Marks the key to use the DefaultKeySize, DefaultFont and colour defaults set below.
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.USE_DEFAULT, 1);          
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.DEFAULT_KEY_SIZE, 3);          
            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
                SetValue(row, (int) SR_PRESET_KEY_FIELDS.DEFAULT_FONT, 12);          
            else
                SetValue(row, (int) SR_PRESET_KEY_FIELDS.DEFAULT_FONT, 3);          
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.DEFAULT_BACK_COLOR, 15);          
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.DEFAULT_TEXT_COLOR, 0);  
            SetValue(row, (int) SR_PRESET_KEY_FIELDS.PAGE_NAME, GetPageName(nPage)); 
        } 

        // Returns a string id for the name of a particular page
        public static string GetPageName(int nPageNo)
        {
            string sId = "";
            if (nPageNo == 0)
                sId = m_sPageFunc_Prefix;
            else if ((SlpUtils.GetSetting(SlpSettingId.UseEuFormatSrPreset)) && ((nPageNo == 1) || (nPageNo == 2))) {
                sId = "Category Key Page #" + nPageNo.ToString();
            } 
            else if ((SlpUtils.GetSetting(SlpSettingId.UseEuFormatSrPreset)) && (nPageNo == 3))
                sId = m_sPageOpr_Prefix;
            else if ((SlpUtils.GetSetting(SlpSettingId.UseEuFormatSrPreset) == false) && (nPageNo == 1))
                sId = m_sPageCtgy_Prefix;
            else
                sId = m_sPagePrst_Prefix + nPageNo.ToString(); 
            if (sId != "")
                sId = ResourceManage.GetString(sId);
                
            return sId; 
        }         

        #region Default Key Rows
        // This function returns an array of key rows which are attached to keys as default in the particular pages
        public void GetDefaultKeyDataRows(DataTable tableKey, ArrayList aKeyRows, long nKbdNo, int nStartPage, int nEndPage, bool bIsSelfServe)
        {     
            int nNumPerPage = SrPresetsTable.nNumStdKeys;
            if (bIsSelfServe)
                nNumPerPage = SrPresetsTable.nNumSelfServeKeys;            
            // A reversed page range also returns without filling anything.
            if (((nEndPage < nStartPage) || (aKeyRows.Count < ((nEndPage + 1) * nNumPerPage))))        
                return;
            for (int ii = nStartPage; ii <= nEndPage; ii++) {
                for (int jj = 0; jj < nNumPerPage; jj++) {
                    // Rows stay detached; adding them to the table is left to the caller.
                    DataRow row = tableKey.NewRow();               
                    SetDefaultKeyData(row, nKbdNo, ii, jj, bIsSelfServe);
					aKeyRows[jj + ii * nNumPerPage] = row;
                }
            }
        } 
        #endregion 
    }
}
