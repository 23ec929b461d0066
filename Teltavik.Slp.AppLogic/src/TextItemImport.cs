using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using System;
using System.Collections;
using System.Data;
using System.IO;


namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Main task for SLP Server Item Import
    /// </summary>
    public class TextItemImport
    {
        public SlpClient m_SlpClient;
        public SlpSetupItemImport m_ImportSettings;
        private ArrayList m_aFields = new ArrayList();  // add commands per each item (SlpField)
        public string m_sFilePath;
        public DataOpType m_TextImportOpType = DataOpType.Update;
        public bool m_bDeleteScaleDataBefSend;
        private string[] m_asExtraDesc;
        private int m_nItemNo;

        /// <summary>
        /// Object constructor
        /// </summary>
        /// <param name="slpClient">SLP client access</param>
        public TextItemImport( SlpClient slpClient )
        {
            // Save any enery values
            m_SlpClient = slpClient;
            SlpField slpField;
            object obj;

            // Get the import settings first and add fixed fields, if possible
            m_SlpClient.GetSetupObject( SlpSetupType.ItemTextImport, false, out obj );
            m_ImportSettings = (SlpSetupItemImport)obj;
            slpField = m_ImportSettings.GetCmdField();
            // The command field goes first so that, when present, its op is read before the other
            // fields of each line.
            if ( slpField != null ) m_aFields.Add( slpField );

            // Next, get all other fields (item no first)
			foreach ( SlpField field in SlpApp.theApp.theSetup.m_aItemFields.m_aFields ) {
                if ( field.m_bIsEnabled == false ) continue;    // item field disabled
                // In the fixed-location format a field takes part only with a location number;
                // otherwise it needs both a from and a to position.
                if ( m_ImportSettings.m_bFixLocation ) {
                    // If file is fixed-length style, add field if it has location number
					if ( (int)field.m_nImportSeqNoList[0] > 0 ) m_aFields.Add( field );
                } else {
                    // If file is CSV style, add field if it has from-number and to-number
					if ( (int)field.m_nImportFromList[0] > 0 && (int)field.m_nImportToList[0] > 0 ) m_aFields.Add( field );
                }
            }

            // Finally, get all extra description fields
            m_asExtraDesc = new string[19];
			// Up to 19 extra description slots, each cleared and added as a field when configured.
			for ( int dd = 0; dd < 19; dd++ ) {
                m_asExtraDesc[dd] = "";
                slpField = m_ImportSettings.GetDescField( dd );
                if ( slpField != null ) m_aFields.Add( slpField );
            }
        }


        /// <summary>
        /// Do item import from the text file
        /// </summary>
        /// <param name="progress">Progress object</param>
        /// <param name="nReqId">Request Id when canceled, -1 otherwise</param>
        /// <param name="aModifiedRecords">Item record numbers successfully updated</param>
        /// <param name="aDeletedRecords">Item record numbers successfully deleted</param>
        /// <returns>Error code</returns>
        public SlpErrCode DoItemImport( ImportProgressShow progress, out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords, out ArrayList aItemRecords, ref int nItemLen)
        {
            // Setup default result (OK)
            SlpErrCode nErrCode = SlpErrCode.OK;

            // File handlers
            FileStream fs = null;
            StreamReader sr = null;

            // Temporary variables
            ArrayList aFieldIds = null;
            ArrayList aLocation = null;
            ArrayList aFrom = null;
            ArrayList aTo = null;
            aModifiedRecords = null;
            aDeletedRecords = null;
            aItemRecords = null;
            int dd;
            string sLogMessage;
            nReqId = -1;

            // Check if importing is supported
            if (m_SlpClient.IsDataUpdateSupported(SlpDataTableId.IzItem) == false) {
                nErrCode = SlpErrCode.OperationNotSupported;
                return nErrCode;
            }

            // Open the file on disk
            try {

                // Make sure the file exists
                if (File.Exists(m_sFilePath) == false) {
                    nErrCode = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nErrCode));
                }

                // Open the file for reading
                fs = new FileStream(m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                // uses UTF8 encoding ? - normally NO
                System.Text.Encoding encoding = null;
                if (SlpUtils.IsExportImportByUTF8()) {
                    encoding = System.Text.Encoding.UTF8;
                }
                // uses UniCode encoding ? - normally NO
                else if (SlpUtils.IsExportImportByUniCode()) {
                    encoding = System.Text.Encoding.Unicode;
                }
                // use display language encoding
                else {
                    encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                }
                sr = new StreamReader(fs, encoding);

                // Get all fields from import settings
                nErrCode = GetFields(out aFieldIds, out aLocation , out aFrom, out aTo);

                // Find out transaction records
                ArrayList aTransactionDatas = new ArrayList();
                ArrayList aTransactionOps = new ArrayList();
				if ( nErrCode == SlpErrCode.OK ) {
					if ( m_ImportSettings.m_bFixLocation ) {
                        // Do read and import fix-length file
                        nErrCode = GetFixedValues( sr, aFieldIds,
						    aLocation , aFrom, aTo,
                            ref aTransactionDatas, ref aTransactionOps);
                    } else {
                        // Do read and import CSV file
                        nErrCode = GetUnfixedValues( sr, aFieldIds,
						    aFrom, aTo,
                            ref aTransactionDatas, ref aTransactionOps);
                    }
                }

                // If all items are missing command fields and the import type is delete, default as DELETE
                if ( aTransactionOps.Count == 0 && m_TextImportOpType == DataOpType.Delete ) {
					// Ops are only added when no line carried a command field; with a command
					// field every line already has its own op, so the lists stay aligned by index.
					for ( dd = 0; dd < aTransactionDatas.Count; dd++ ) {
                        aTransactionOps.Add( (int)DataOpType.Delete );
                    }
                }

                // Remove the command and description fields (ids less than 0)
				for ( dd = 0; dd < aFieldIds.Count; dd++ ) {
					if ( (int)aFieldIds[dd] < 0 ) {
                        aFieldIds.RemoveAt(dd);
                        dd--;
                    }
                }

                // if delete before send, delete all records
                if ( nErrCode == SlpErrCode.OK ) {
                    if (m_bDeleteScaleDataBefSend) 
                    {
                        SlpDbTable slpTable = m_SlpClient.GetTable(SlpDataTableId.IzItem);
                        // Clears every item record from 0 to the highest record number before the
                        // new records are submitted; it runs only after the whole file parsed
                        // without error.
                        nErrCode = slpTable.Delete(0, slpTable.MaxRecNo);
                    }
                }

                // Do the actual submit request
                if (nErrCode == SlpErrCode.OK) {
                    nErrCode = m_SlpClient.SubmitRecordUpdates(
                        SlpDataTableId.IzItem,
                        aFieldIds,
                        aTransactionDatas,
                        null,
                        aTransactionOps,
                        progress,
                        out aModifiedRecords,
                        out aDeletedRecords );
                }
                // Count of deleted item records, taken before the message submit below may replace
                // the lists.
                if ( aDeletedRecords != null ) nItemLen = aDeletedRecords.Count;

                if ( nErrCode == SlpErrCode.OK && SlpUtils.IsArPelsanix && m_TextImportOpType == DataOpType.Delete ) {

                    ArrayList cmds = new ArrayList();
                    ArrayList deleteItemDatas = new ArrayList();
                    aItemRecords = new ArrayList();
                    ArrayList aDeletedItemOps = new ArrayList();

                    int itemNo = 0;
                    SlpDbTable itemTable = m_SlpClient.GetTable( SlpDataTableId.IzItem );
                    SlpDbTable messageTable = m_SlpClient.GetTable( SlpDataTableId.DATAID_AUX_MESSAGE ); 
                    ArrayList modifyAmsgNos = new ArrayList();

                    // The message table is addressed by field id 0 only; each entry in
                    // deleteItemDatas holds just the item number.
                    cmds.Add( 0 );                    
                    DataTable amsgTable;
                    messageTable.Get(out amsgTable);
                    for ( int ss = 0; ss < aTransactionDatas.Count; ss++ ) {
                        // all delete item will delete itemno's amsg too
                        if ( (int)aTransactionOps[ss] == (int)DataOpType.Delete ) { 
                            // Index 0 of each record is the item number only when the first item
                            // field in the settings is field 0.
                            itemNo = Convert.ToInt32( ((ArrayList)aTransactionDatas[ss])[0] );
                            // Linked messages share their number with the item, so a message whose
                            // Message_No equals the deleted item number is removed too.
                            string filter = string.Format( "Message_No = {0}", itemNo ); 
                            if ( amsgTable.Select( filter ).Length != 0 ) {
                                aDeletedItemOps.Add( DataOpType.Delete );
                                ArrayList amsgNo = new ArrayList();
                                amsgNo.Add( itemNo );
                                deleteItemDatas.Add( amsgNo );
                                // Records the item numbers whose messages were deleted, for the
                                // caller.
                                aItemRecords.Add( (long)itemNo );
                            }
                        }
                    }
                    if ( deleteItemDatas.Count > 0 ) {
                       ArrayList aMsgModifiedRecords, aMsgDeletedRecords;
                       nErrCode = m_SlpClient.SubmitRecordUpdates(
                           SlpDataTableId.DATAID_AUX_MESSAGE,
                           cmds,
                           deleteItemDatas,
                           null,           // ar records cannot delete extra desc
                           aDeletedItemOps,
                           progress,
                           out aMsgModifiedRecords,
                           out aMsgDeletedRecords );
                    }
                }

                if ( nErrCode == SlpErrCode.OK ) {
	                sLogMessage = ResourceManage.GetString("LogTextImportDone");
                    // Reaching here with OK means both lists were filled by a submit, since the
                    // parse-error paths leave the status non-OK.
                    sLogMessage = string.Format( sLogMessage, aModifiedRecords.Count, aDeletedRecords.Count );
						SlpClient.m_EventLog.LogMessage( sLogMessage );
						m_SlpClient.WriteServerLog( sLogMessage );
                } 
            }
            catch (Exception DbExcept) {
                // Keeps a specific error code set before the throw, such as the missing-file code;
                // otherwise a generic text import error is reported.
                if ( nErrCode == SlpErrCode.OK ) nErrCode = SlpErrCode.TextFormatError;
                SlpClient.m_EventLog.LogException(DbExcept);
            }
            finally {
                // The reader is closed before the stream it wraps; both are null-checked because
                // the open may have failed.
                if (sr != null) sr.Close();
                if (fs != null) fs.Close();
            }

            if ( nErrCode != SlpErrCode.OK ) {
	            sLogMessage = ResourceManage.GetString("LogTextImportError");
	            sLogMessage = string.Format( sLogMessage, SlpUtils.GetErrorMessage(nErrCode) );
			    SlpClient.m_EventLog.LogMessage( sLogMessage );
			    m_SlpClient.WriteServerLog( sLogMessage );
            }

            else {
                SlpArrayList aScaleStatusList = null;
                m_SlpClient.GetScaleStatusList( out aScaleStatusList );
                // Log structure
                string dbName = "";
                if (m_SlpClient.m_DbDef != null) 
                    dbName = m_SlpClient.m_DbDef.m_sDbName;
                else 
                    dbName = m_SlpClient.m_sLastDb;

                // SendText
				if ( aModifiedRecords.Count > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary ) {
                    m_SlpClient.WriteImportSummaryLog(dbName, m_sFilePath, aModifiedRecords.Count, aDeletedRecords.Count, aScaleStatusList);
                }

                //ITEM
				if ( SlpApp.theApp.theSetup.m_CustLog.m_bItemImport == true && aModifiedRecords.Count > 0 ) {
                    ArrayList importItemDatas = m_SlpClient.GetItemLogData( aModifiedRecords, dbName, m_sFilePath);
                    m_SlpClient.WriteImportLog( SlpCustLogType.ITEM_IMPORT, importItemDatas, null);
                }

                //SEND
				if ( SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend == true && aModifiedRecords.Count > 0 ) {
                    ArrayList importSendDatas = m_SlpClient.GetLogData( aModifiedRecords, dbName, m_sFilePath);
                    m_SlpClient.WriteImportLog( SlpCustLogType.ITEM_SEND, importSendDatas, aScaleStatusList);
                }
                // close all customlog
                m_SlpClient.WriteImportLog( SlpCustLogType.SCALE_STATUS, null, aScaleStatusList);

                SlpUtils.RewriteCustomLogLastWriteTime( progress );
            }
            return nErrCode;
        }

        /// <summary>
        /// Returns the operation type according to the input string
        /// </summary>
        /// <param name="sValue">Input string data</param>
        /// <param name="nDefault">Default operation</param>
        /// <returns>DataOpType</returns>
        private DataOpType GetOperation(string sValue, DataOpType nDefault)
        {
            // Operations
			if ( sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdAdd.ToUpper() ) return DataOpType.Add;
			if ( sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdUpd.ToUpper() ) return DataOpType.Update;
			if ( sValue.ToUpper() == SlpApp.theApp.theSetup.m_GeneralSettings.m_sImportCmdDel.ToUpper() ) return DataOpType.Delete;

            return nDefault;
        }

        /// <summary>
        /// Collect import location, from and to information in ArrayList form
        /// </summary>
        /// <param name="aRecordFieldIds">Record field ids to import</param>
        /// <param name="aLocation">Seq no to import</param>
        /// <param name="aFrom">Start digit to import</param>
        /// <param name="aTo">End digit to import</param>
        /// <returns>SlpErrCode</returns>
        private SlpErrCode GetFields(out ArrayList aRecordFieldIds, out ArrayList aLocation,
            out ArrayList aFrom, out ArrayList aTo)
        {
            aRecordFieldIds = new ArrayList();
            aLocation = new ArrayList();
            aFrom = new ArrayList();
            aTo = new ArrayList();
            foreach( SlpField slpField in m_aFields ) {
                // Add the field to the list
                aRecordFieldIds.Add( slpField.m_nId );
                aLocation.Add( slpField.m_nImportSeqNoList[0] );
                aFrom.Add( slpField.m_nImportFromList[0] );
                aTo.Add( slpField.m_nImportToList[0] );
            }
            return SlpErrCode.OK;
        }

        /// <summary>
        /// Returns all values in fixed-length file format
        /// </summary>
        /// <param name="streamReader">the file</param>
        /// <param name="aFieldIds">List of import field ids</param>
        /// <param name="aLocation">List of import location</param>
        /// <param name="aFrom">List of import from digit</param>
        /// <param name="aTo">List of import end digit</param>
        /// <param name="aRecords">Data records to update</param>
        /// <param name="aOps">Operation type for specified data</param>
        /// <returns>Error code</returns>
        private SlpErrCode GetFixedValues(StreamReader streamReader, ArrayList aFieldIds,
            ArrayList aLocation , ArrayList aFrom, ArrayList aTo,
            ref ArrayList aRecords, ref ArrayList aOps )
        {
            // Define variables
            SlpErrCode nErrCode = SlpErrCode.OK;
            ArrayList aEachRecord;
            SlpDbTable scaleDbItemTable = new IzItemTable();
            ArrayList aFieldValues = null;
            ArrayList aValueLen = null;
            string sCurLineData = "";
            string sValue;
            int nFieldId;
            int nCurLocation;
            int nItemNoLocationIdx = -1;

            char cCsvSplit = ',';
            // Only the first character of the configured separator is used; a comma is used when
            // none is set.
            if( m_ImportSettings.m_sDataSplit.Length > 0 ) cCsvSplit = m_ImportSettings.m_sDataSplit[0];
            // read first title line
            if ( m_ImportSettings.m_bIncludeTitle ) sCurLineData = streamReader.ReadLine();

            // loop each line until end of file
            sCurLineData = streamReader.ReadLine();
            while (sCurLineData != null && nErrCode == SlpErrCode.OK) {
                // This split result is not used; fields are located by ParseLine offsets below.
                string[] s = sCurLineData.Split(this.m_ImportSettings.m_sDataSplit.ToCharArray());
                char[] aTemp = sCurLineData.ToCharArray();
                // A line must yield at least as many columns as configured fields; a short line
                // with more than one column stops the import with an error, while blank or
                // one-column lines are passed over.
                if ( TextImport.ParseLine( aTemp, cCsvSplit, out aFieldValues, out aValueLen ) && aFieldValues.Count >= aFieldIds.Count ) {
                    aEachRecord = new ArrayList();
		            for (int nIndex = 0; nIndex < aFieldIds.Count; nIndex++){
                        nFieldId = Convert.ToInt32( aFieldIds[nIndex] );

                        // extract field data from column
                        nCurLocation = Convert.ToInt32(aLocation[nIndex])-1;
                        // extract field data from location using SEQ seq no
                        sValue = new String( aTemp, (int)aFieldValues[nCurLocation], (int)aValueLen[nCurLocation] );
                        // Strips one leading and one trailing character when the value starts with
                        // a quote; values of two characters or fewer are left as they are.
                        if ( m_ImportSettings.m_bUseQuotation && sValue.Length > 2 && sValue[0] == '"' ) {
                            sValue = sValue.Substring(1,sValue.Length-2);
                        }

                        //Start digit, Emd_no
                        if (Convert.ToInt32(aFrom[nIndex]) > 0 && Convert.ToInt32(aTo[nIndex]) > 0) {
                            // The from/to digits count from the right end of the value: with a
                            // 10-character value, from 3 and to 5 give start 10-5=5 and length 3,
                            // i.e. characters 6 to 8.
                            int startPoint = sValue.Length-Convert.ToInt32(aTo[nIndex]);
                            int searchLen = 1 + (Convert.ToInt32(aTo[nIndex]) - Convert.ToInt32(aFrom[nIndex]));
                            // When "to" exceeds the value length, start is clamped to 0 and the
                            // length shrinks by the same amount, so only the characters that exist
                            // are kept.
                            if ( startPoint < 0 ) {
                                searchLen += startPoint;
                                startPoint = 0;     // ignore search before string begin
                            }
                            if ( startPoint + searchLen > sValue.Length ) {
                                searchLen = sValue.Length - startPoint;     // ignore search after string end
                            }
                            // A negative length or a start past the end leaves an empty value
                            // instead of throwing.
                            if ( searchLen >= 0 && startPoint < sValue.Length) sValue = sValue.Substring( startPoint,searchLen );
                            else sValue = "";
                        }

                        // fixed field info is a item field
                        if ( nFieldId >= 0 ) {
                            SlpDbField sField = scaleDbItemTable.GetField( nFieldId );
                            AddItemValue( sField, sValue.ToString(), ref aEachRecord );
                            // Remembers where the item number sits in the record so the check
                            // below can find it.
                            if (nFieldId == 0) nItemNoLocationIdx = aEachRecord.Count - 1;    // item number field
                        }

                        // fixed field is a add/upd/del command
                        else if ( nFieldId == -1 ) {
                            aOps.Add( GetOperation(sValue.ToString(), m_TextImportOpType) );
                        }

                        // fixed field is a description field
                        else if ( nFieldId < -1 ) {
                            // Description fields use ids -2 and below: id -2 maps to slot 0, -3 to
                            // slot 1, so slot = -(id + 2); slots 19 and above are skipped.
                            int nDescNo = -1 * (nFieldId + 2);
                            if ( nDescNo >= 19 ) continue;
                            m_asExtraDesc[nDescNo] = sValue;
                        }
					}

                    // Check if required fields exist
                    if ( nItemNoLocationIdx >= 0 && (int)aEachRecord[nItemNoLocationIdx] > 0 ) {
                        m_nItemNo = (int)aEachRecord[nItemNoLocationIdx];
                        aRecords.Add(aEachRecord);
                    } else {
                        nErrCode = SlpErrCode.NoRecordNumber;
                    }

                } else if ( aFieldValues.Count > 1 ) nErrCode = SlpErrCode.TextFormatError;

                // Read next line
                if (nErrCode == SlpErrCode.OK) {
                    sCurLineData = streamReader.ReadLine();
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Returns all values in unfixed-location file format
        /// </summary>
        /// <param name="streamReader">the import file</param>
        /// <param name="aFieldIds">List of import field ids</param>
        /// <param name="aFrom">List of import from digit</param>
        /// <param name="aTo">List of import end digit</param>
        /// <param name="aRecords">Data records to update</param>
        /// <param name="aOps">Operation type for specified data</param>
        /// <returns>Error code</returns>
        private SlpErrCode GetUnfixedValues(StreamReader streamReader, ArrayList aFieldIds,
            ArrayList aFrom, ArrayList aTo,
            ref ArrayList aRecords, ref ArrayList aOps )
        {
            // Define variables
            SlpDbTable scaleDbItemTable = new IzItemTable();
            ArrayList aEachRecord = null;
            string sCurLineData = "";
            string sValue;
            int nFieldId;

            // read first title line
			if ( m_ImportSettings.m_bIncludeTitle ) sCurLineData = streamReader.ReadLine();

            // loop each line until end of file
            sCurLineData = streamReader.ReadLine();
            while (sCurLineData != null) {
                // Blank or whitespace-only lines are skipped without adding a record or an op.
                if (sCurLineData.Trim() == "") {
                    // Read the line
                    sCurLineData = streamReader.ReadLine();
                    continue;
                }
                aEachRecord = new ArrayList();
		        for (int nIndex = 0; nIndex < aFieldIds.Count; nIndex++){
                    nFieldId = Convert.ToInt32( aFieldIds[nIndex] );

                    // The country encoding is used here even when the file was opened as UTF-8 or
                    // Unicode, so column positions always follow its byte layout.
                    System.Text.Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                    byte[] aByteLineBuff = encoding.GetBytes(sCurLineData);
                    int from = Math.Min(Convert.ToInt32(aFrom[nIndex])-1, aByteLineBuff.Length);
                    int to = Convert.ToInt32(aTo[nIndex])-Convert.ToInt32(aFrom[nIndex])+1;
                    // In delimited-free column mode the from/to positions are byte offsets in the
                    // country encoding, not character offsets: from 3 and to 7 read 5 bytes
                    // starting at byte index 2, trimmed when the line is shorter.
                    sValue = encoding.GetString( aByteLineBuff, from, Math.Min(to,aByteLineBuff.Length-from) );
                    if ( m_ImportSettings.m_bUseQuotation && sValue.Length > 2 && sValue[0] == '"' ) {
                        sValue = sValue.Substring(1,sValue.Length-2);
                    }

                    // fixed field info is a item field
                    if ( nFieldId >= 0 ) {
                        SlpDbField sField = scaleDbItemTable.GetField( nFieldId );
                        AddItemValue( sField, sValue, ref aEachRecord );
						// Takes the first stored value as the item number, which holds only when
						// the item number is the first item field.
						m_nItemNo = Convert.ToInt32( aEachRecord[0] );
                    }

                    // fixed field is a add/upd/del command
                    else if ( nFieldId == -1 ) {
                        aOps.Add( GetOperation(sValue, m_TextImportOpType) );
                    }

                    // fixed field is a description field
                    else if ( nFieldId < -1 ) {
                        int nDescNo = -1 * (nFieldId + 2);
                        if ( nDescNo >= 19 ) continue;
                        m_asExtraDesc[nDescNo] = sValue;
                    }
				}

                // Add the record to the list
                aRecords.Add(aEachRecord);

                // Read the line
                sCurLineData = streamReader.ReadLine();
            }
            return SlpErrCode.OK;
        }

        /// <summary>
        /// Add data value in array list
        /// </summary>
        /// <param name="dbField">Data field definition</param>
        /// <param name="sValue">Data value in format string</param>
        /// <param name="aEachRecord">ArrayList to be updated</param>
        private void AddItemValue( SlpDbField dbField, string sValue, ref ArrayList aEachRecord )
        {
            bool bOk = false;

            // Text types are stored as read, dates are converted, and every other type is parsed
            // as an integer.
            switch (dbField.m_nType) {

                // String type
                case dbType.dbText:
                    aEachRecord.Add( sValue );
                    break;

                // Date
                case dbType.dbDate:
                    aEachRecord.Add( SlpConvert.String2DateTime(sValue) );
                    break;

                // Integer type
                default:
                    int nValue = SlpConvert.String2Int(sValue, 0, out bOk );
                    if (bOk == true) aEachRecord.Add( nValue );
                    else aEachRecord.Add( null ); 
                    break;
            }
        }
    }
}
