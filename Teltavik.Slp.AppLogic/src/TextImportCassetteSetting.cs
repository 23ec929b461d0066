/*
 * Imports cassette settings from a text file into the CassetteSettings and Cassette tables.
 * DoCassetteImport opens the configured file and discards its first line. ReadImportLines then
 * parses the remaining lines against the column layout that InitFields built, with the settings
 * fields first and the cassette fields after them. Each line yields a settings row (id and one
 * value, once per id) and, when its third value is present, a cassette row. Settings rows are
 * submitted as updates once IsAllowUpdate and IsAllowAddNew pass, and cassette rows are removed
 * locally and submitted as deletes. Failures become an SlpErrCode plus m_sErrorMsg, the failing
 * line's number and text, and event and server log entries.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Keeps no state of its own; it reads and writes the inherited m_aImpFields, m_ImportSettings,
    /// m_SlpClient, m_sErrorMsg, m_nErrorLineNo and m_sErrorLine, so a second call on the same
    /// instance overwrites what the first left there.
    /// </summary>
    public class TextImportCassetteSetting : TextImport
    {

        public TextImportCassetteSetting(SlpClient slpClient, SlpSetupImport importSettings)
            : base(slpClient, importSettings)
        { }

        /// <summary>
        /// Turns a null table from the client into an exception carrying the numeric table id;
        /// inside DoCassetteImport the outer catch reports that as TextFormatError.
        /// </summary>
        private SlpDbTable GetDbTable(SlpDataTableId nTableId)
        {
            SlpDbTable oTable;

            oTable = m_SlpClient.GetTable(nTableId);
            if (oTable == null)
            {
                throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)nTableId));
            }

            return oTable;
        }

        /// <summary>
        /// Returns OK when the file holds only its first line or nothing at all. nReqId stays -1
        /// unless a scale reload was requested, and the out lists hold the result of the last
        /// SubmitRecordUpdates call that ran, or null if none ran.
        /// </summary>
        public SlpErrCode DoCassetteImport(out int nReqId, 
                                       out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            SlpErrCode nErrCode = SlpErrCode.OK;
            string sLogMsg;
            FileStream fsIn = null;
            StreamReader srIn = null;

            ArrayList CassetteSettingList = new ArrayList();
            ArrayList CassetteList = new ArrayList();

            ArrayList aCassetteSettingTableFieldIds = new ArrayList();
            ArrayList aCassetteTableFieldIds = new ArrayList();

            SlpDbTable CassettSettingTable = null;
            SlpDbTable CassettTable = null;

            aModifiedRecords = null;
            aDeletedRecords = null;
            nReqId = -1;

            try
            {
                // FileNotExist is set before throwing, so the outer catch keeps that code instead
                // of replacing it with TextFormatError.
                if (!(File.Exists(m_ImportSettings.m_sFilePath)))
                {
                    nErrCode = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nErrCode));
                }

                fsIn = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                // Priority order: UTF-8 if enabled, else Encoding.Unicode (little-endian UTF-16),
                // else the encoding tied to the configured country version.
                Encoding tmpEncrypting = null;
                if (SlpUtils.IsExportImportByUTF8())
                {
                    tmpEncrypting = Encoding.UTF8;
                }
                else if (SlpUtils.IsExportImportByUniCode())
                {
                    tmpEncrypting = Encoding.Unicode;
                }
                else
                {
                    tmpEncrypting = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                }

                srIn = new StreamReader(fsIn, tmpEncrypting);

                CassettSettingTable = GetDbTable(SlpDataTableId.CassetteSettings);
                CassettTable = GetDbTable(SlpDataTableId.Cassette);

                // Must run before ReadImportLines, which maps each column of a line to
                // m_aImpFields by position.
                InitFields(CassettSettingTable, CassettTable);

                // Log the user name and the action
                sLogMsg = ResourceManage.GetString("LogTextImport");
                sLogMsg = string.Format(sLogMsg, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName(m_nImportData), m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLogMsg);
                m_SlpClient.WriteServerLog(sLogMsg);

                // Read the data (if any)
                if (srIn.ReadLine() == null)
                {
                    // The first line is read and dropped, so data starts on the second line; the
                    // finally block still closes both streams on this early return.
                    return SlpErrCode.OK;
                }

                ArrayList alCassetteSetting = new ArrayList();//record values sent to the DLL
                ArrayList alRecordOps = null;
                ArrayList alCassette = new ArrayList();

                TextImportException oError = null;
                // Cleared so the error-line entry logged at the end reflects only a position found
                // by this parse.
                m_nErrorLineNo = 0;
                m_sErrorLine = string.Empty;

                try
                {
                    // Read in the records
                    if (nErrCode == SlpErrCode.OK)
                    {
                        // Fills CassetteSettingList and CassetteList; a parse failure comes back
                        // as oError and is rethrown so the handler below can record its line
                        // number and text.
                        nErrCode = ReadImportLines(srIn, ref alRecordOps, ref alCassette, ref CassetteSettingList, ref CassetteList, out oError);

                        if (oError != null)
                        {
                            throw oError;
                        }
                    }
                }
                catch (TextImportException ex)
                {
                    // Both handlers set the same layout message and rethrow, so the outer catch
                    // keeps this message rather than the exception text; only a
                    // TextImportException also records the line position.
                    m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    m_nErrorLineNo = ex.CurrentLineNo;
                    m_sErrorLine = ex.CurrentLine;
                    throw;
                }
                catch (Exception)
                {
                    m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    throw;
                }

                // The first parsed line always yields a settings row, so this list is empty only
                // when no data line was read, and nothing is submitted.
                if (CassetteSettingList.Count == 0)
                {
                    return nErrCode;
                }

                // Column ids that tell SubmitRecordUpdates which values each row carries: two for
                // settings rows, fourteen for cassette rows.
                aCassetteSettingTableFieldIds = GetDbTableFieldIdList(SlpDataTableId.CassetteSettings);
                aCassetteTableFieldIds = GetDbTableFieldIdList(SlpDataTableId.Cassette);

                if (nErrCode == SlpErrCode.OK && CassetteSettingList.Count > 0)
                {
                    ArrayList aRecList = null;
                    m_SlpClient.GetAllRecords(SlpDataTableId.CassetteSettings, null, out aRecList);

                    // Either refusal returns DataIsLocked before anything is submitted; because
                    // this return leaves from inside the try, the error logging at the end of the
                    // method is skipped.
                    if (!IsAllowUpdate(CassetteSettingList, aRecList) || !IsAllowAddNew(CassetteSettingList, aRecList))
                    {
                        return SlpErrCode.DataIsLocked;
                    }

                    // Initialize the operations array
                    ArrayList aRecOps = new ArrayList();
                    // Every settings row gets Update, whether its id is new or existing, one op
                    // per row in list order.
                    for (int i = 0; i < CassetteSettingList.Count; i++)
                    {
                        aRecOps.Add(DataOpType.Update);
                    }

                    // Submit changes to add new records to the database or to update existing records
                    if (nErrCode == SlpErrCode.OK && CassetteSettingList.Count > 0)
                    {
                        nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.CassetteSettings, aCassetteSettingTableFieldIds, CassetteSettingList,
                                                            alRecordOps, aRecOps, null,
                                            out aModifiedRecords, out aDeletedRecords);
                    }

                    // Submit changes to delete records from the database
                    aRecOps.Clear();
                    // aRecOps is reused with one Delete per cassette row, so its count matches
                    // CassetteList.
                    for (int i = 0; i < CassetteList.Count; i++)
                    {
                        aRecOps.Add(DataOpType.Delete);
                    }

                    if (nErrCode == SlpErrCode.OK && CassetteList.Count > 0)
                    {
                        foreach (ArrayList row in CassetteList)
                        {
                            // Each cassette row is first removed from the local table, keyed by
                            // its first three values: the settings id, then CassetteNo and
                            // PrinterNo. Example: row [5, 2, 1, ...] removes id 5, cassette 2,
                            // printer 1; a non-numeric value throws and ends as TextFormatError.
                            CassettTable.Delete(Convert.ToInt64(row[0]), "CassetteNo", Convert.ToInt64(row[1]), "PrinterNo", Convert.ToInt64(row[2]));
                        }

                        // This second call overwrites aModifiedRecords and aDeletedRecords, so
                        // afterwards they describe only the cassette submission.
                        nErrCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.Cassette, aCassetteTableFieldIds, CassetteList,
                                                            alRecordOps, aRecOps, null,
                                            out aModifiedRecords, out aDeletedRecords);
                    }

                    // Did it work?  If yes, then tell the scales to reload the settings:
                    if (aModifiedRecords.Count > 0)
                    {
                        // One command tells the scales that CassetteSettings link data changed,
                        // and RequestScaleOp returns the request id through nReqId.
                        ArrayList aScaleCmd = new ArrayList();

                        // Tell it to go reload its setups
                        SlpScaleCmd tmpScaleCmd = new SlpScaleCmd(
                            SlpScaleOp.SCALE_COMMAND,
                            (int)SlpDataTableId.CassetteSettings,
                            (long)SlpCmdCode.SetLinkDataChanged,
                            (long)SlpSecKey.CurrentPriceZone);

                        aScaleCmd.Add(tmpScaleCmd);
                        nErrCode = m_SlpClient.RequestScaleOp(null, aScaleCmd, out nReqId);
                    }

                    // Log the results
                    if (nErrCode == SlpErrCode.OK)
                    {
                        // The template receives the modified and deleted counts from the last
                        // submit.
                        sLogMsg = ResourceManage.GetString("LogTextImportDone");
                        sLogMsg = string.Format(sLogMsg, aModifiedRecords.Count, aDeletedRecords.Count);
                        SlpClient.m_EventLog.LogMessage(sLogMsg);
                        m_SlpClient.WriteServerLog(sLogMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Keeps a code that was already set, such as FileNotExist; otherwise any failure,
                // a missing table included, is reported as TextFormatError.
                if (nErrCode == SlpErrCode.OK)
                {
                    nErrCode = SlpErrCode.TextFormatError;
                }

                SlpClient.m_EventLog.LogException(ex);

                // A message set earlier, such as the layout message, takes precedence over the
                // exception text.
                if (String.IsNullOrEmpty(m_sErrorMsg))
                {
                    m_sErrorMsg = ex.Message;
                }
            }
            finally
            {
                // The reader is closed before the stream on every exit path, including the early
                // returns inside the try.
                if (srIn != null)
                {
                    srIn.Close();
                }

                if (fsIn != null)
                {
                    fsIn.Close();
                }

                if (CassettTable != null)
                {
                    CassettTable = null;
                }

                if (CassettSettingTable != null)
                {
                    CassettSettingTable = null;
                }
            }

            if (nErrCode != SlpErrCode.OK)
            {
                sLogMsg = ResourceManage.GetString("LogTextImportError");
                sLogMsg = string.Format(sLogMsg, SlpUtils.GetErrorMessage(nErrCode));
                SlpClient.m_EventLog.LogError(sLogMsg);               
                m_SlpClient.WriteServerLog(sLogMsg);

                if (!String.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }
            }

            return nErrCode;
        }

        /// <summary>
        /// Rebuilds the layout with every CassetteSettings field followed by every Cassette field,
        /// each tied to its table; since columns map by position, a text line must list the
        /// settings columns before the cassette columns.
        /// </summary>
        public void InitFields(SlpDbTable CassetteSettingTable, SlpDbTable CassetteTable)
        {
            m_aImpFields.Clear();

            foreach (SlpDbField oField in CassetteSettingTable.m_aFields)
            {
                m_aImpFields.Add(new ImportField(oField, CassetteSettingTable));
            }

            foreach (SlpDbField oField in CassetteTable.m_aFields)
            {
                m_aImpFields.Add(new ImportField(oField, CassetteTable));
            }
        }

        /// <summary>
        ///  Determine which fields are to be included in the field id array that specifies changed values
        ///  to the DLL.
        /// </summary>
        private ArrayList GetDbTableFieldIdList(SlpDataTableId nTableId)
        {
            ArrayList aRet = new ArrayList();

            switch (nTableId)
            {
                case SlpDataTableId.CassetteSettings:
                    {
                        // Two ids match the two values ReadImportLines puts in each settings row.
                        aRet.Add(0);
                        aRet.Add(1);
                        break;
                    }
                case SlpDataTableId.Cassette:
                    {
                        // Ids 0 through 13 cover the cassette rows, which hold the settings id
                        // followed by the values from the third data value on.
                        aRet.Add(0);
                        aRet.Add(1);
                        aRet.Add(2);
                        aRet.Add(3);
                        aRet.Add(4);
                        aRet.Add(5);
                        aRet.Add(6);
                        aRet.Add(7);
                        aRet.Add(8);
                        aRet.Add(9);
                        aRet.Add(10);
                        aRet.Add(11);
                        aRet.Add(12);
                        aRet.Add(13);
                        break;
                    }
                default:
                    {
                        // Any other table id yields null.
                        aRet = null;
                        break;
                    }
            }

            return aRet;
        }

        /**************************************************************************************/
        private SlpErrCode ReadImportLines(StreamReader streamReader,
                   ref ArrayList aPriceZones, 
                   ref ArrayList aOps, 
                   ref ArrayList CassetteSettingList,
                   ref ArrayList CassetteList,
                   out TextImportException e)
        {
            // Parses lines until end of file or the first empty line, so anything after a blank
            // line is ignored. Failures are not thrown: it returns TextFormatError and sets e with
            // the current line number and text, and e stays null on success.
            SlpErrCode nRet = SlpErrCode.OK;

            char[] achLine;
            ArrayList aFieldStartPositions, aFieldLen;
            ImportField oField;
            ArrayList aValArray;
            int i;
            int nLineCount = 0;

            ArrayList CassetteSettingIdList =  new ArrayList();

            string sLine, sVal;

            DataOpType nDataOp;

            e = null;

            //Read line by line to check availability.
            sLine = streamReader.ReadLine();
            // Numbers the lines this method reads, starting at 1.
            nLineCount++;

            while ((sLine != null) && (sLine != ""))
            {
                try
                {
                    achLine = sLine.ToCharArray();

                    // ParseLine supplies each column's start and length; a line it rejects stops
                    // the whole import.
                    if (!ParseLine(achLine,
                            out aFieldStartPositions, out aFieldLen))
                    {
                        nRet = SlpErrCode.TextFormatError;
                        e = new TextImportException(SlpUtils.GetErrorMessage(nRet), nLineCount, sLine);
                        return nRet;
                    }

                    i = 0;

                    nDataOp = m_ImportSettings.m_TextImportOpType;
                    oField = (ImportField)m_aImpFields[0];
                    // When the first layout field is a command column, its value is read and
                    // turned into an operation before the data columns.
                    if ((oField != null) && (oField.m_bIsCommand))
                    {
                        sVal = GetStringValue(ref i, achLine, aFieldStartPositions, aFieldLen, null);
                        nDataOp = GetOperation(sVal, nDataOp);
                    }

                    aValArray = new ArrayList();

                    // Stops at whichever runs out first, the columns on the line or the layout
                    // fields, so extra columns are ignored; GetStringValue gets i by reference and
                    // can change where the loop continues.
                    for (; i < aFieldStartPositions.Count && i < m_aImpFields.Count; i++)
                    {
                        oField = (ImportField)m_aImpFields[i];
                        if (oField != null)
                        {
                            sVal = GetStringValue(ref i, achLine, aFieldStartPositions, aFieldLen, aValArray);

                            // Only data fields reach aValArray, so its indexes count data fields,
                            // not text columns.
                            if (oField.IsDataField)
                            {
                                // Add field value to aValArray - to be sent to the DLL               
                                AddToRecordValues(oField, sVal, ref aValArray);
                            }
                        }
                    }

                    ArrayList CassetteSettingImportList = new ArrayList();
                    ArrayList CassetteImportList = new ArrayList();

                    // A settings row [id, value] is emitted only for the first line carrying that
                    // id; later lines with the same id add only cassette rows. Example: ids 7, 7,
                    // 8 give settings rows for 7 and 8. A line with fewer than three values fails
                    // here and becomes a TextFormatError.
                    if (!CassetteSettingIdList.Contains(aValArray[0]))
                    { 
                        CassetteSettingImportList.Add(aValArray[0]); 
                        CassetteSettingImportList.Add(aValArray[1]); 
                        
                        CassetteSettingIdList.Add(aValArray[0]);
                    }

                    // A null third value means the line has no cassette; otherwise the cassette
                    // row is the id followed by every value from index 2 on, leaving out the
                    // settings value at index 1.
                    if (aValArray[2] != null)
                    {
                        CassetteImportList.Add(aValArray[0]);
                        for (int j = 2; j < aValArray.Count; j++)
                        {
                            CassetteImportList.Add(aValArray[j]);
                        }
                    }

                    if (CassetteSettingImportList.Count!=0)
                    { 
                        CassetteSettingList.Add(CassetteSettingImportList); 
                    }

                    if (CassetteImportList.Count != 0)
                    {
                        CassetteList.Add(CassetteImportList);
                    }

                    sLine = streamReader.ReadLine();
                    nLineCount = nLineCount + 1;
                }
                catch (Exception ex)
                {
                    // Any exception while handling a line is wrapped together with that line's
                    // number and text.
                    e = new TextImportException(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError), ex, nLineCount, sLine);
                    return SlpErrCode.TextFormatError;
                }
            }

            return nRet;
        }

        /// <summary>
        /// Returns false only when some imported id already exists in aRecList's first column and
        /// the client does not support updating CassetteSettings; with no existing records it
        /// returns true without asking.
        /// </summary>
        private bool IsAllowUpdate(ArrayList aRecords, ArrayList aRecList)
        {
            bool bFlag = false;
            bool bUpdate = true;

            if (aRecList != null && aRecList.Count > 0)
            {
                foreach (ArrayList row in aRecords)
                {
                    int nZoneId = Convert.ToInt32(row[0]);

                    foreach (ArrayList row1 in aRecList)
                    {
                        if (Convert.ToInt32(row1[0]) == nZoneId)
                        {
                            bFlag = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                bFlag = false;
            }

            if (bFlag)
            {
                if (m_SlpClient.IsDataUpdateSupported(SlpDataTableId.CassetteSettings))
                {
                    bUpdate = true;
                }
                else
                {
                    bUpdate = false;
                }
            }

            return bUpdate;
        }

        /// <summary>
        /// Returns false only when some imported id is absent from the existing records and the
        /// client does not support adding to CassetteSettings. Example: existing ids 1 and 2,
        /// imported 1 and 3: id 3 has no match, so add support decides.
        /// </summary>
        private bool IsAllowAddNew(ArrayList aRecords, ArrayList aRecList)
        {
            bool bFlag = false;
            bool bAddNew = true;

            if (aRecList != null && aRecList.Count > 0)
            {
                foreach (ArrayList row in aRecords)
                {
                    int nZoneId = Convert.ToInt32(row[0]);

                    foreach (ArrayList row1 in aRecList)
                    {
                        if (Convert.ToInt32(row1[0]) == nZoneId)
                        {
                            bFlag = false;
                            break;
                        }

                        // Set after each non-matching record and cleared on a match, so after the
                        // inner loop it is true only when no existing record had this id.
                        bFlag = true;
                    }

                    if (bFlag)
                    {
                        break;
                    }
                }
            }
            else
            {
                // With no existing records every imported id counts as new.
                bFlag = true;
            }

            if (bFlag)
            {
                if (m_SlpClient.IsDataAddSupported(SlpDataTableId.CassetteSettings))
                {
                    bAddNew = true;
                }
                else
                {
                    bAddNew = false;
                }
            }

            return bAddNew;
        }        
    }
}
