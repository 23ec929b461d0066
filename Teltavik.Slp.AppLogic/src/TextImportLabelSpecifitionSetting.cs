/*
 * Imports a delimited text file into two scale database tables: label specification settings and
 * label specifications. DoLabelSpecImport opens the file, picks its encoding from the application
 * settings and builds the column list from both tables' fields with InitFields. It then skips a
 * header line and has ReadImportLines turn each line into a settings row and, optionally, a
 * specification row. After IsAllowUpdate and IsAllowAddNew check permission against the settings
 * already stored, the settings rows are submitted as updates, matching specification rows are
 * deleted and resubmitted, and a scale send is requested when records changed. Failures become an
 * SlpErrCode, with the message and line kept in inherited error fields and logged.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Builds on TextImport, using the m_SlpClient, m_ImportSettings and m_aImpFields members and
    /// the ParseLine, GetStringValue, GetOperation and AddToRecordValues helpers it gets from that
    /// base class.
    /// </summary>
    public class TextImportLabelSpecifitionSetting : TextImport
    {

        public TextImportLabelSpecifitionSetting(SlpClient slpClient, SlpSetupImport importSettings)
              : base(slpClient, importSettings)
        {
        }

        /// <summary>
        /// Turns a null table lookup into an exception, so callers can use the result without
        /// checking it; inside DoLabelSpecImport the outer catch maps that exception to
        /// TextFormatError.
        /// </summary>
        private SlpDbTable GetDbTable(SlpDataTableId nTableId)
        {
            SlpDbTable slpTable = m_SlpClient.GetTable(nTableId);
            if (slpTable == null)
            {
                throw new Exception(String.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));
            }

            return slpTable;
        }

        /************************************************************************************
        * Import the file data for Label Specifition Settings
        ********************************************************************************** */
        public SlpErrCode DoLabelSpecImport(out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            // Returns OK when the file holds no data rows. nReqId stays -1 unless a scale send is
            // requested, and both out lists stay null unless a submit ran.
            SlpErrCode nRetCode = SlpErrCode.OK;
            string sLog;

            FileStream importFile = null;
            StreamReader streamReader = null;
            // List records
            ArrayList LabelSpecifitionSettingList = new ArrayList();
            // Each specification row holds the settings key first, then the remaining data values
            // of its line.
            ArrayList LabelSpecifitionList = new ArrayList();

            ArrayList aFieldLists = new ArrayList();
            ArrayList aFieldIdsMin = new ArrayList();

            SlpDbTable LabelSpecifitionTable = null;
            SlpDbTable LabelSpecifitionSettingTable = null;

            // Out parameters are set up front because the early returns below leave before any
            // submit.
            aModifiedRecords = null;
            aDeletedRecords = null;

            nReqId = -1;

            try
            {
                // verify the file data exist
                if (false == File.Exists(m_ImportSettings.m_sFilePath))
                {
                    // The code is set before the throw so that the outer catch keeps FileNotExist
                    // rather than replacing it with TextFormatError.
                    nRetCode = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nRetCode));
                }

                importFile = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                TextImportException lineException;

                // The UTF-8 flag is checked first, then UTF-16. Only when neither is set does the
                // encoding come from the configured country version.
                Encoding encode = null;
                if (SlpUtils.IsExportImportByUTF8())
                {
                    encode = Encoding.UTF8;
                }
                else if (SlpUtils.IsExportImportByUniCode())
                {
                    encode = Encoding.Unicode; //UTF-16
                }
                else
                {
                    encode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                }

                streamReader = new StreamReader(importFile, encode);

                LabelSpecifitionSettingTable = GetDbTable(SlpDataTableId.LabelSpecificationSettings);
                LabelSpecifitionTable = GetDbTable(SlpDataTableId.LabelSpecifications);

                // Settings columns come first and specification columns after them, so each line's
                // values must follow that same order.
                InitFields(LabelSpecifitionSettingTable, LabelSpecifitionTable);

                // Log start import
                sLog = ResourceManage.GetString("LogTextImport");
                sLog = String.Format(sLog,
                                    m_SlpClient.m_sUserName,
                                    SlpUtils.GetSlpDataTableName(m_nImportData),
                                    m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLog);
                m_SlpClient.WriteServerLog(sLog);

                // 1st line is Header - ignore it
                if (streamReader.ReadLine() == null)
                {
                    // A null first read means the file is empty; that counts as success with
                    // nothing imported.
                    return SlpErrCode.OK;
                }

                // Both lists go to ReadImportLines by ref as its aFieldLists and aFieldIdsMin. It
                // does not assign them, so fieldLists is still null when it reaches
                // SubmitRecordUpdates.
                ArrayList fieldLists = null;
                ArrayList aOps = new ArrayList();

                // Reset here so the error-line log at the end only reports a line from this run.
                m_nErrorLineNo = 0;
                m_sErrorLine = string.Empty;

                try
                {
                    if (nRetCode == SlpErrCode.OK)
                    {
                        // ReadImportLines reports a bad line through lineException instead of
                        // throwing. Rethrowing it routes it to the handler below, which records
                        // the line number and text.
                        nRetCode = ReadImportLines(streamReader, ref fieldLists, ref aOps, ref LabelSpecifitionSettingList, ref LabelSpecifitionList, out lineException);

                        if (lineException != null)
                        {
                            throw lineException;
                        }
                    }
                }
                catch (TextImportException ex)
                {
                    // Both handlers set the layout message and rethrow. The outer catch then keeps
                    // this message because m_sErrorMsg is no longer empty.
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

                // Every parsed line with a new key adds a settings row, so an empty list means no
                // data lines were read.
                if (LabelSpecifitionSettingList.Count == 0)
                {
                    return nRetCode;
                }

                // Settings rows use columns 0–1 and specification rows use columns 0–18, matching
                // how ReadImportLines builds each row.
                aFieldLists = GetDbTableFieldIdList(SlpDataTableId.LabelSpecificationSettings);
                aFieldIdsMin = GetDbTableFieldIdList(SlpDataTableId.LabelSpecifications);

                if (nRetCode == SlpErrCode.OK && LabelSpecifitionSettingList.Count > 0)
                {
                    ArrayList aRecList = null;
                    // The stored settings rows are fetched only for the permission checks. The
                    // return code is not checked, and the checks accept a null list.
                    m_SlpClient.GetAllRecords(SlpDataTableId.LabelSpecificationSettings, null, out aRecList);

                    // check permission
                    if (!IsAllowUpdate(LabelSpecifitionSettingList, aRecList) || !IsAllowAddNew(LabelSpecifitionSettingList, aRecList))
                    {
                        return SlpErrCode.OperationNotAllowed;
                    }

                    // One Update command per row, kept in step with LabelSpecifitionSettingList by
                    // index.
                    ArrayList aCommands = new ArrayList(); // Store List<DataOpType>
                    for (int i = 0; i < LabelSpecifitionSettingList.Count; i++)
                    {
                        aCommands.Add(DataOpType.Update);
                    }

                    if (nRetCode == SlpErrCode.OK && LabelSpecifitionSettingList.Count > 0)
                    {
                        nRetCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.LabelSpecificationSettings,
                                                                        aFieldLists,
                                                                        LabelSpecifitionSettingList,
                                                                        fieldLists,
                                                                        aCommands,
                                                                        null,
                                                                        out aModifiedRecords,
                                                                        out aDeletedRecords);
                    }

                    // The command list is reused for the specification rows, again one Update per
                    // row.
                    aCommands.Clear();
                    for (int i = 0; i < LabelSpecifitionList.Count; i++)
                    {
                        aCommands.Add(DataOpType.Update);
                    }

                    if (nRetCode == SlpErrCode.OK && LabelSpecifitionList.Count > 0)
                    {
                        foreach (ArrayList aRec in LabelSpecifitionList)
                        {
                            // Each specification row's stored entries are removed first, keyed by
                            // the row's first two values (the settings key and the first
                            // specification value), so the submit below replaces them.
                            LabelSpecifitionTable.Delete(Convert.ToInt64(aRec[0]), Convert.ToInt64(aRec[1]), "LabelSpecificationNo");
                        }

                        // This second submit overwrites aModifiedRecords and aDeletedRecords. When
                        // it runs, the returned lists and the done-log counts describe the
                        // specification submit only.
                        nRetCode = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.LabelSpecifications,
                                                                        aFieldIdsMin,
                                                                        LabelSpecifitionList,
                                                                        fieldLists,
                                                                        aCommands,
                                                                        null,
                                                                        out aModifiedRecords,
                                                                        out aDeletedRecords);
                    }

                    if (aModifiedRecords.Count > 0)
                    {
                        ArrayList Reqlst = new ArrayList();
                        // A send for the settings table is queued only when something was
                        // modified. nReqId receives the request id for the caller.
                        SlpScaleCmd Req = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.LabelSpecificationSettings, 1, 99);
                        Reqlst.Add(Req);
                        nRetCode = m_SlpClient.RequestScaleOp(null, Reqlst, out nReqId);
                    }

                    if (nRetCode == SlpErrCode.OK)
                    {
                        sLog = ResourceManage.GetString("LogTextImportDone");
                        sLog = String.Format(sLog, aModifiedRecords.Count, aDeletedRecords.Count);
                        SlpClient.m_EventLog.LogMessage(sLog);
                        m_SlpClient.WriteServerLog(sLog);
                    }
                }
            }
            catch (Exception ex)
            {
                // A code set before the exception, such as FileNotExist, is kept; anything else
                // becomes TextFormatError.
                if (nRetCode == SlpErrCode.OK)
                {
                    nRetCode = SlpErrCode.TextFormatError;
                }

                SlpClient.m_EventLog.LogException(ex);

                // Falls back to the raw exception text only when no layout message was set.
                if (string.IsNullOrEmpty(m_sErrorMsg))
                {
                    m_sErrorMsg = ex.Message;
                }
            }
            finally
            {
                // Runs on every exit, including the early returns, so the file handle is always
                // released.
                if (streamReader != null)
                {
                    streamReader.Close();
                }
                if (importFile != null)
                {
                    importFile.Close();
                }

                if (LabelSpecifitionSettingTable != null)
                {
                    LabelSpecifitionSettingTable = null;
                }

                if (LabelSpecifitionTable != null)
                {
                    LabelSpecifitionTable = null;
                }
            }

            // Error logging happens after cleanup. The line detail is added only when a line was
            // recorded.
            if (nRetCode != SlpErrCode.OK)
            {
                sLog = ResourceManage.GetString("LogTextImportError");
                sLog = String.Format(sLog, SlpUtils.GetErrorMessage(nRetCode));
                SlpClient.m_EventLog.LogError(sLog);
                m_SlpClient.WriteServerLog(sLog);
                if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(String.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }
            }

            return nRetCode;
        }

        /// <summary>
        /// Initializes and defines data fields for importing specification records. This includes Label Specification Settings
        /// mapped to other corresponding specification data.
        /// </summary>
        /// <param name="LabelSpecifitionSettingTable"></param>
        /// <param name="LabelSpecifitionTable"></param>
        public void InitFields(SlpDbTable LabelSpecifitionSettingTable, SlpDbTable LabelSpecifitionTable)
        {
            // initialize import data fields list
            m_aImpFields.Clear();


            // One ImportField per table column, in table order; ReadImportLines maps line values
            // to these by position.
            foreach (SlpDbField field in LabelSpecifitionSettingTable.m_aFields)
            {
                m_aImpFields.Add(new ImportField(field, LabelSpecifitionSettingTable));
            }

            foreach (SlpDbField field in LabelSpecifitionTable.m_aFields)
            {
                m_aImpFields.Add(new ImportField(field, LabelSpecifitionTable));
            }
        }

        /// <summary>
        /// Returns the column positions submitted for a table, or null for any other table id.
        /// </summary>
        private ArrayList GetDbTableFieldIdList(SlpDataTableId nTableId)
        {
            ArrayList aFldIds = new ArrayList();

            switch (nTableId)
            {
                // Specification settings for label
                case SlpDataTableId.LabelSpecificationSettings:
                    {
                        aFldIds.Add(0);
                        aFldIds.Add(1);
                    }
                    break;

                // Specification for label
                case SlpDataTableId.LabelSpecifications:
                    {
                        aFldIds.Add(0);
                        aFldIds.Add(1);
                        aFldIds.Add(2);
                        aFldIds.Add(3);
                        aFldIds.Add(4);
                        aFldIds.Add(5);
                        aFldIds.Add(6);
                        aFldIds.Add(7);
                        aFldIds.Add(8);
                        aFldIds.Add(9);
                        aFldIds.Add(10);
                        aFldIds.Add(11);
                        aFldIds.Add(12);
                        aFldIds.Add(13);
                        aFldIds.Add(14);
                        aFldIds.Add(15);
                        aFldIds.Add(16);
                        aFldIds.Add(17);
                        aFldIds.Add(18);
                    }
                    break;

                default:
                    aFldIds = null;
                    break;
            }

            return aFldIds;
        }

        /********************************************************************************
        * Returns false if a an error occurred while processing file
        ********************************************************************************** */
        private SlpErrCode ReadImportLines(StreamReader streamReader, ref ArrayList aFieldLists, ref ArrayList aFieldIdsMin,
            ref ArrayList LabelSpecifitionSettingList,
            ref ArrayList LabelSpecifitionList,
            out TextImportException e)
        {
            // Reads lines until end of file or the first empty line. It returns OK, or returns
            // TextFormatError with e set to the failing line number and text.
            SlpErrCode nRetCode = SlpErrCode.OK;
            char[] cSeps;
            ArrayList aParseOps, aStrings;
            ImportField iField;
            ArrayList aImpValues;

            int i = 0, nLineNo = 0;
            string sLine, sValue;
            DataOpType nOperation;

            // Holds the settings keys already seen, so that a later line with the same key adds
            // only a specification row. Contains compares the boxed values with Equals.
            ArrayList specRecords = new ArrayList();


            e = null;

            sLine = streamReader.ReadLine();
            nLineNo++;

            // Reading stops at the first empty line, so any lines after a blank one are not
            // imported.
            while (sLine != null && sLine != "")
            {
                try
                {
                    cSeps = sLine.ToCharArray();
                    // Read all the values from the line
                    if (false == ParseLine(cSeps, out aStrings, out aParseOps))
                    {
                        nRetCode = SlpErrCode.TextFormatError;
                        e = new TextImportException(SlpUtils.GetErrorMessage(nRetCode), nLineNo, sLine);
                        return nRetCode;
                    }

                    i = 0;
                    // Default operation = default import type
                    nOperation = m_ImportSettings.m_TextImportOpType;
                    // When the first import column is a command column, its value selects the
                    // line's operation. It is read with ref i, so the loop below starts wherever
                    // that read leaves i.
                    iField = (ImportField)m_aImpFields[0];
                    if (iField != null && iField.m_bIsCommand)
                    {
                        sValue = GetStringValue(ref i, cSeps, aStrings, aParseOps, null);
                        nOperation = GetOperation(sValue, nOperation);
                    }

                    aImpValues = new ArrayList();

                    // The loop stops at whichever is shorter, the parsed values or the import
                    // columns. Only data fields are added to aImpValues.
                    for (; i < aStrings.Count && i < m_aImpFields.Count; i++)
                    {
                        iField = (ImportField)m_aImpFields[i];
                        if (iField != null)
                        {
                            sValue = GetStringValue(ref i, cSeps, aStrings, aParseOps, aImpValues);

                            if (iField.IsDataField)
                            {
                                AddToRecordValues(iField, sValue, ref aImpValues);
                            }
                        }
                    }

                    ArrayList aRecSettings = new ArrayList();
                    ArrayList aRecSpecs = new ArrayList();

                    // check duplicated specification setting
                    if (!specRecords.Contains(aImpValues[0]))
                    {
                        aRecSettings.Add(aImpValues[0]);
                        aRecSettings.Add(aImpValues[1]);
                        specRecords.Add(aImpValues[0]);
                    }

                    // A null third value means the line carries settings only and adds no
                    // specification row.
                    if (aImpValues[2] != null)
                    {
                        aRecSpecs.Add(aImpValues[0]);

                        for (int j = 2; j < aImpValues.Count; j++)
                        {
                            aRecSpecs.Add(aImpValues[j]);
                        }
                    }

                    if (aRecSettings.Count != 0)
                    {
                        LabelSpecifitionSettingList.Add(aRecSettings);
                    }

                    if (aRecSpecs.Count != 0)
                    {
                        LabelSpecifitionList.Add(aRecSpecs);
                    }

                    // The next line is read only after this one succeeds, so nLineNo and sLine
                    // still identify the failing line in the catch.
                    sLine = streamReader.ReadLine();
                    nLineNo++;

                }
                catch (Exception ex)
                {
                    nRetCode = SlpErrCode.TextFormatError;
                    e = new TextImportException(SlpUtils.GetErrorMessage(nRetCode), ex, nLineNo, sLine);

                    return nRetCode;
                }
            }
            return nRetCode;
        }

        /// <summary>
        /// bHasData becomes true when any incoming key matches a stored row's first value, compared
        /// as Int32. Update support is then required; when nothing matches, the method allows the
        /// import.
        /// </summary>
        private bool IsAllowUpdate(ArrayList aRecords, ArrayList aRecList)
        {
            // check update record status
            bool bHasData = false;
            bool bAllow = true;
            if (aRecList != null && aRecList.Count > 0)
            {
                foreach (ArrayList aRec in aRecords)
                {
                    int nRecordId = Convert.ToInt32(aRec[0]);
                    foreach (ArrayList aR in aRecList)
                    {
                        if (Convert.ToInt32(aR[0]) == nRecordId)
                        {
                            bHasData = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                bHasData = false;
            }

            // check permission
            if (bHasData)
            {
                if (m_SlpClient.IsDataUpdateSupported(SlpDataTableId.LabelSpecificationSettings))
                {
                    bAllow = true;
                }
                else
                {
                    bAllow = false;
                }
            }

            return bAllow;
        }

        /// <summary>
        /// For each incoming key, the inner loop leaves bHasData false on a match and true when no
        /// stored row matches. The outer loop stops at the first unmatched key. Example: incoming 5
        /// and 7 with only 5 stored gives false for 5, then true for 7. An empty or null stored
        /// list also needs add support.
        /// </summary>
        private bool IsAllowAddNew(ArrayList aRecords, ArrayList aRecList)
        {
            // check update record status
            bool bHasData = false;
            bool bAllow = true;
            if (aRecList != null && aRecList.Count > 0)
            {
                foreach (ArrayList aRec in aRecords)
                {
                    int nRecordId = Convert.ToInt32(aRec[0]);
                    foreach (ArrayList aR in aRecList)
                    {
                        if (Convert.ToInt32(aR[0]) == nRecordId)
                        {
                            bHasData = false;
                            break;
                        }
                        else
                        {
                            bHasData = true;
                        }
                    }
                    if (bHasData)
                    {
                        break;
                    }
                }
            }
            else
            {
                bHasData = true;
            }

            // check permission
            if (bHasData)
            {
                if (m_SlpClient.IsDataAddSupported(SlpDataTableId.LabelSpecificationSettings))
                {
                    bAllow = true;
                }
                else
                {
                    bAllow = false;
                }
            }

            return bAllow;
        }
    }
}
