/*
 * Imports PLU data from a host file into the PLU table and then builds the scale commands that
 * push the changes out. DoImport chooses the path by file extension. A .DBF table, read through
 * the vfpoledb OLE DB provider, updates existing PLUs whose FreeMsg15 equals the host CODIGO. An
 * .ART file whose name starts with ALTA gives fixed-width update records, and any other .ART file
 * gives deletion records. Field IDs, record rows and per-record operations are built as parallel
 * lists and submitted together. The IDs that come back become per-record commands for one scale
 * group and batch commands for the CSS_8 group that GetScaleList separates out first.
 */
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using System;
using System.Collections;
using System.IO;
using Teltavik.Slp.Utils;
using System.Data.OleDb;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Callers assign m_SlpClient and m_ImportSettings before calling DoImport; the constructor
    /// sets nothing.
    /// </summary>
    public class HostImpArgentinaRenbenex
    {
        /// <summary>
        /// Used for the capability check, the PLU table read, the submission, the scale requests
        /// and all logging. Only m_ImportSettings is null-checked, so this must be set beforehand.
        /// </summary>
        public SlpClient m_SlpClient;
        public SlpSetupImport m_ImportSettings;

        /// <summary>
        /// Holds the message of the exception caught in DoImport, so the caller can show why a
        /// failed import stopped.
        /// </summary>
        public string m_sErrorMsg = "";

        /// <summary>
        /// Column IDs for the submitted records; each row in m_aPluRecords lists its values in
        /// exactly this order.
        /// </summary>
        private ArrayList m_aPluFieldIds = new ArrayList();
        /// <summary>
        /// One ArrayList per record, paired by index with the DataOpType entries DoImport collects
        /// in aDataOps.
        /// </summary>
        private ArrayList m_aPluRecords = new ArrayList();
        /// <summary>
        /// IDs of enabled scales of the five CSS_8 models checked in GetScaleList; these receive
        /// the batched commands in tmpCmdList.
        /// </summary>
        private ArrayList m_aNet4ScaleList = new ArrayList();
        /// <summary>
        /// IDs of every other enabled scale; these receive the per-record commands from
        /// AddScaleCmds.
        /// </summary>
        private ArrayList m_aOtherScaleList = new ArrayList();

        public HostImpArgentinaRenbenex()
        {
        }

        /// <summary>
        /// Sorts enabled scales from the setup into the two ID lists. Disabled scales are skipped
        /// and appear in neither list.
        /// </summary>
        private void GetScaleList()
        {
            for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                SlpScaleDef scale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];

                if (scale.m_bIsEnabled == true)
                {
                    if ((scale.m_nModel == SlpScaleModel.CSS_8IPNET)
                        || (scale.m_nModel == SlpScaleModel.CSS_8NET)
                        || (scale.m_nModel == SlpScaleModel.CSS_8WIFI)
                        || (scale.m_nModel == SlpScaleModel.CSS_8NT)
                        || (scale.m_nModel == SlpScaleModel.CSS_8E))
                    {
                        m_aNet4ScaleList.Add(scale.m_nId);
                    }
                    else
                    {
                        m_aOtherScaleList.Add(scale.m_nId);
                    }
                }
            }
        }

        /// <summary>
        /// Returns OK or the first error hit. nReqId stays -1 unless a scale request is made.
        /// scalelist and cmdlist are filled only in split mode when other scales exist, so the
        /// caller can send the CSS_8 batch itself. progress is handed to the submission and the
        /// custom-log timestamp update.
        /// </summary>
        public SlpErrCode DoImport(out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist)
        {
            SlpErrCode nError = SlpErrCode.OK;
            FileStream fstream = null;
            StreamReader reader = null;
            string sRecord, sLog;
            int nCount = 0;
            ArrayList aModifiedRecords = new ArrayList();
            ArrayList aDeletedRecords = new ArrayList();
            ArrayList aPluDefaults = new ArrayList();
            ArrayList aDataOps = new ArrayList();
            // The out parameters are assigned before the early returns below, as the language
            // requires.
            scalelist = new ArrayList();
            cmdlist = new ArrayList();
            nReqId = -1;
            // Holds at most two commands, one batch send and one batch delete, meant for the CSS_8
            // scale group.
            ArrayList tmpCmdList = new System.Collections.ArrayList();
            // Runs before the settings checks, so the scale lists are filled even when DoImport
            // returns early.
            GetScaleList();

            // These two early returns write no log entry and leave m_sErrorMsg unchanged.
            if (m_ImportSettings == null)
                return SlpErrCode.NoSetupData;
            if (m_SlpClient.IsOperationSupported(SlpOperationId.HostImport) == false)
                return SlpErrCode.OperationNotSupported;

            // Any exception thrown inside keeps the error code already set in nError; if nError is
            // still OK, the catch block turns it into NoSetupData.
            try
            {
                // nError is set before the throw so the catch block reports FileNotExist rather
                // than NoSetupData.
                if (File.Exists(m_ImportSettings.m_sFilePath) == false)
                {
                    nError = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nError));
                }


                sLog = ResourceManage.GetString("LogTextImport");
                sLog = string.Format(sLog, m_SlpClient.m_sUserName, "JMBDCAR host import", m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLog);
                m_SlpClient.WriteServerLog(sLog);

                // The extension test ignores case because of ToUpper. An extension that is neither
                // .DBF nor .ART adds no records, so nothing is submitted but the logs below are
                // still written.
                if (Path.GetExtension(m_ImportSettings.m_sFilePath).ToUpper() == ".DBF")
                {
                    // Six fields; the six values added per matching PLU further down follow this
                    // order position by position.
                    m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.PLUNO);
                    m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.FIXPRICE);
                    m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.GROUP);
                    m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.DESCRIPTION);
                    m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.FREEMSG15);
                    m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.SHELFLIFE);

                    // With vfpoledb the folder acts as the database and the file name acts as the
                    // table name in the query.
                    string sDataSource = Path.GetDirectoryName(m_ImportSettings.m_sFilePath);
                    string sFileName = Path.GetFileName(m_ImportSettings.m_sFilePath);

                    // The file name is concatenated into the SELECT text, so only word characters,
                    // hyphens and dots are allowed. "precios.dbf" passes, while "my file.dbf"
                    // fails on the space and ends the import with TextFormatError.
                    if (!Regex.IsMatch(sFileName, @"^[\w\-\.]+$"))
                    {
                        nError = SlpErrCode.TextFormatError;
                        throw new Exception("Unrecognized file name");
                    }

                    OleDbConnectionStringBuilder cnnBuilder = new OleDbConnectionStringBuilder();
                    cnnBuilder.Provider = "vfpoledb";
                    cnnBuilder.DataSource = sDataSource;
                    cnnBuilder["Collating Sequence"] = "machine";

                    DataSet dataSetData = new DataSet();
                    using (OleDbConnection connection = new OleDbConnection(cnnBuilder.ConnectionString))
                    {
                        // Only the first table the adapter fills is read below.
                        OleDbDataAdapter adapter = new OleDbDataAdapter("select * from " + sFileName, connection);
                        adapter.Fill(dataSetData);
                        connection.Close();
                    }

                    // Each entry holds seven strings in a fixed order (CODIGO, FAMILIA, LINEA2,
                    // LINEA3, LINEA4, VIDA, BANDERA); the indexes 0 to 6 used below depend on it.
                    ArrayList alHostData = new ArrayList();
                    for (int i = 0; i < dataSetData.Tables[0].Rows.Count; i++)
                    {
                        ArrayList aHostData = new ArrayList();
                        aHostData.Add(dataSetData.Tables[0].Rows[i]["CODIGO"].ToString());
                        aHostData.Add(dataSetData.Tables[0].Rows[i]["FAMILIA"].ToString());
                        aHostData.Add(dataSetData.Tables[0].Rows[i]["LINEA2"].ToString());
                        aHostData.Add(dataSetData.Tables[0].Rows[i]["LINEA3"].ToString());
                        aHostData.Add(dataSetData.Tables[0].Rows[i]["LINEA4"].ToString());
                        aHostData.Add(dataSetData.Tables[0].Rows[i]["VIDA"].ToString());
                        aHostData.Add(dataSetData.Tables[0].Rows[i]["BANDERA"].ToString());

                        alHostData.Add(aHostData);
                    }

                    //Update data got from host into PLU table
                    DataTable pluTable;
                    // The whole PLU table is fetched once and searched in memory for each host
                    // row.
                    m_SlpClient.GetTable(SlpDataTableId.PLU).Get(out pluTable);
                    foreach (ArrayList aHostdata in alHostData)
                    {
                        // CODIGO is converted to an int for the filter. An empty or non-numeric
                        // code throws FormatException, which aborts the whole import before
                        // anything is submitted.
                        string sSelect = String.Format("FreeMsg15 = {0}", Convert.ToInt32(aHostdata[0]));
                        DataRow[] drArray = pluTable.Select(sSelect);

                        // Host rows with no matching PLU are skipped. If several PLUs share the
                        // same FreeMsg15 value, each of them gets its own update record.
                        if (drArray.Length > 0)
                        {
                            foreach (DataRow drPlu in drArray)
                            {
                                ArrayList aPluData = new ArrayList();
                                // The PLU number is taken from the row's first column.
                                aPluData.Add(Convert.ToInt32(drPlu[0].ToString()));
                                aPluData.Add(Convert.ToInt32(aHostdata[0]));
                                aPluData.Add(Convert.ToInt32(aHostdata[1]));
                                // Keeps the first line of the PLU's current description and
                                // replaces lines two to four with LINEA2 to LINEA4.
                                string sDesc = GetNewDesc(drPlu[(int)SlpApp.PLU_FIELDS.DESCRIPTION].ToString(), aHostdata[2].ToString(), aHostdata[3].ToString(), aHostdata[4].ToString());
                                aPluData.Add(sDesc);
                                aPluData.Add(Convert.ToInt32(aHostdata[5]));
                                aPluData.Add(Convert.ToInt32(aHostdata[6]));

                                m_aPluRecords.Add(aPluData);
                                aDataOps.Add(DataOpType.Update);
                            }
                        }

                    }
                }
                else if (Path.GetExtension(m_ImportSettings.m_sFilePath).ToUpper() == ".ART")
                {
                    // The name prefix decides the branch: an ALTA file gives update records, and
                    // any other .ART file is read as a list of PLUs to delete.
                    if (Path.GetFileName(m_ImportSettings.m_sFilePath).ToUpper().StartsWith("ALTA"))
                    {
                        // Six fields; aTableData below adds its values in this same order.
                        m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.PLUNO);
                        m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.FIXPRICE);
                        m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.ITEM);
                        m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.DESCRIPTION);
                        m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.USEPRICE);
                        m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.UNITPRICE);

                        fstream = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                        // The encoding follows the configured country version, so the fixed column
                        // offsets count decoded characters rather than bytes.
                        Encoding enCode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                        reader = new StreamReader(fstream, enCode);
                        sRecord = reader.ReadLine();

                        // The loop ends at end of file; format errors leave it by exception, not
                        // through nError.
                        while ((nError == SlpErrCode.OK) && (sRecord != null))
                        {
                            // Every line must be at least 180 characters long. A shorter or blank
                            // line aborts the import before the submission, so records read
                            // earlier in the file are not saved either.
                            if (sRecord.Length < 180)
                            {
                                nError = SlpErrCode.TextFormatError;
                                throw new Exception("Unrecognized file format - blank line in file");
                            }
                            // Only records whose seven characters at offset 11 are all zeros are
                            // imported.
                            string tindex = sRecord.Substring(11, 7);
                            int iCode = 0;

                            // A code that fails to parse leaves iCode at 0, which fails the range
                            // check, so the line is skipped silently. "00123" parses to 123, which
                            // is below 11111, so that line is skipped as well.
                            int.TryParse(sRecord.Substring(18, 5), out iCode);
                            if (tindex == "0000000" && iCode >= 11111 && iCode <= 99999)
                            {
                                ArrayList aTableData = new ArrayList();
                                // The five-character code serves both as the PLU number, as an
                                // int, and as the item value, kept as the original text such as
                                // "12345".
                                string temp = sRecord.Substring(18, 5);
                                aTableData.Add(Convert.ToInt32(temp));
                                // The first six characters become the fixed price; non-digits
                                // there make Convert.ToInt32 throw and abort the import.
                                aTableData.Add(Convert.ToInt32(sRecord.Substring(0, 6)));
                                aTableData.Add(temp);
                                // The 40-character description is stored behind the default PLU
                                // font prefix.
                                aTableData.Add(SlpUtils.GetDefaultPluFont() + sRecord.Substring(23, 40));
                                // An "N" at offset 91 stores 1 in USEPRICE; any other character
                                // stores 0.
                                if (sRecord.Substring(91, 1) == "N")
                                {
                                    aTableData.Add(1);
                                }
                                else
                                {
                                    aTableData.Add(0);
                                }
                                aTableData.Add(Convert.ToInt32(sRecord.Substring(116, 10)));
                                m_aPluRecords.Add(aTableData);
                                aDataOps.Add(DataOpType.Update);
                            }

                            sRecord = reader.ReadLine();
                        }
                    }
                    else
                    {
                        // Deletion records carry only the PLU number.
                        m_aPluFieldIds.Add((int)SlpApp.PLU_FIELDS.PLUNO);
                        fstream = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                        Encoding enCode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                        reader = new StreamReader(fstream, enCode);
                        sRecord = reader.ReadLine();

                        while ((nError == SlpErrCode.OK) && (sRecord != null))
                        {
                            // The 23-character minimum is exactly what Substring(18, 5) needs.
                            // Unlike the ALTA branch, every line is turned into a delete, with no
                            // zero or range check.
                            if (sRecord.Length < 23)
                            {
                                nError = SlpErrCode.TextFormatError;
                                throw new Exception("Unrecognized file format - blank line in file");
                            }
                            ArrayList aTableData = new ArrayList();
                            aTableData.Add(Convert.ToInt32(sRecord.Substring(18, 5)));
                            m_aPluRecords.Add(aTableData);
                            aDataOps.Add(DataOpType.Delete);
                            sRecord = reader.ReadLine();
                        }

                    }
                }

                // When no records were collected (no DBF matches, an empty file or an unknown
                // extension), nothing is submitted and no commands are built.
                if (m_aPluRecords.Count > 0)
                {
                    aModifiedRecords = new ArrayList();
                    aDeletedRecords = new ArrayList();
                    // The three parallel lists go in together; the IDs actually modified and
                    // deleted come back and drive all command building and logging below.
                    nError = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, m_aPluFieldIds, m_aPluRecords, null, aDataOps, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nError != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nError)); }

                    // Adds one command per record to aPluDefaults, for the non-CSS_8 scales. In
                    // batch mode it adds nothing, so the request block below is skipped.
                    AddScaleCmds(SlpDataTableId.PLU, aModifiedRecords, aDeletedRecords, ref aPluDefaults);
                    // Only modified records are counted; deletions do not appear in the completion
                    // log count.
                    nCount += aModifiedRecords.Count;

                    if (aModifiedRecords.Count > 0)
                    {
                        // One batch command carries every modified ID, sorted, in m_Tag.
                        SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                        cmd.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        cmd.m_Tag = aModifiedRecords;
                        tmpCmdList.Add(cmd);

                    }
                    if (aDeletedRecords.Count > 0)
                    {
                        // One batch delete command likewise carries the sorted deleted IDs in
                        // m_Tag.
                        SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.PLU, 1, 1);
                        cmd.m_bIsSerial = false;
                        aDeletedRecords.Sort();
                        cmd.m_Tag = aDeletedRecords;
                        tmpCmdList.Add(cmd);
                    }
                }

                // Scale requests are only made outside batch mode and when per-record commands
                // exist.
                if ((m_SlpClient.IsBatchMode == false) && (aPluDefaults.Count > 0))
                {
                    // When other scales exist, they get the per-record commands first; the CSS_8
                    // scales are sent the batch here only when there are no other scales.
                    if (m_aOtherScaleList.Count > 0)
                    {
                        nError = m_SlpClient.RequestScaleOp(m_aOtherScaleList, aPluDefaults, out nReqId);
                    }
                    else if (m_aNet4ScaleList.Count > 0)
                    {
                        nError = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, tmpCmdList, out nReqId);
                    }
                    // Without splitting, both groups are requested here. With splitting, the CSS_8
                    // IDs and the batch commands are returned as copies. For example, with two
                    // other scales and one CSS_8NET scale in split mode, the two get per-record
                    // commands now and the caller receives the CSS_8NET ID with the batch
                    // commands.
                    if (!bSplitCmd)
                    {
                        if ((m_aNet4ScaleList.Count > 0) && (m_aOtherScaleList.Count > 0))
                        {
                            // This overwrites nReqId from the request for the other scales, and
                            // nError only when that request succeeded.
                            SlpErrCode nError2 = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, tmpCmdList, out nReqId);
                            if (nError == SlpErrCode.OK)
                                nError = nError2;
                        }
                    }
                    else
                    {
                        // If there are no other scales, the CSS_8 request was already made above,
                        // so the out lists stay empty.
                        if (m_aOtherScaleList.Count > 0)
                        {
                            scalelist = (ArrayList)m_aNet4ScaleList.Clone();
                            cmdlist = (ArrayList)tmpCmdList.Clone();
                        }
                    }
                }

                // One status snapshot is shared by all the log entries below.
                SlpArrayList aStatus = null;
                m_SlpClient.GetScaleStatusList(out aStatus);

                // The database name comes from the current definition, or from the last database
                // used when no definition is set.
                string sDb = "";
                if (m_SlpClient.m_DbDef != null)
                    sDb = m_SlpClient.m_DbDef.m_sDbName;
                else
                    sDb = m_SlpClient.m_sLastDb;

                // The summary log and the two record logs are each written only when their setting
                // is on and something was modified. The scale status log is written whenever this
                // point is reached.
                if ((aModifiedRecords.Count > 0) && (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary == true))
                {
                    m_SlpClient.WriteImportSummaryLog(sDb, m_ImportSettings.m_sFilePath, aModifiedRecords.Count, aDeletedRecords.Count, aStatus);
                }
                if ((SlpApp.theApp.theSetup.m_CustLog.m_bPluImport == true) && (aModifiedRecords.Count > 0))
                {
                    ArrayList aLogData = m_SlpClient.GetLogData(aModifiedRecords, sDb, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, aLogData, null);
                }
                if ((SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend == true) && (aModifiedRecords.Count > 0))
                {
                    ArrayList aTxtLog = m_SlpClient.GetLogData(aModifiedRecords, sDb, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND, aTxtLog, aStatus);
                }
                m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, aStatus);
                SlpUtils.RewriteCustomLogLastWriteTime(progress);

                // The completion entry is skipped when a scale request returned an error; that
                // error is logged after the finally block instead.
                if (nError == SlpErrCode.OK)
                {
                    sLog = ResourceManage.GetString("LogTextImportDone");
                    sLog = string.Format(sLog, nCount, 0);
                    SlpClient.m_EventLog.LogMessage(sLog);
                    m_SlpClient.WriteServerLog(sLog);
                }
            }
            catch (Exception ex)
            {
                // An exception thrown without a specific code set first, such as a parse failure,
                // is reported as NoSetupData.
                if (nError == SlpErrCode.OK)
                {
                    nError = SlpErrCode.NoSetupData;
                }
                SlpClient.m_EventLog.LogException(ex);
                m_sErrorMsg = ex.Message;
            }
            finally
            {
                // Closes what the .ART paths opened; on the .DBF path both are still null.
                if (reader != null)
                {
                    reader.Close();
                }

                if (fstream != null)
                {
                    fstream.Close();
                }
            }
            // Logs errors from both exceptions and scale requests in one place, after the files
            // are closed.
            if (nError != SlpErrCode.OK)
            {
                sLog = ResourceManage.GetString("LogTextImportError");
                sLog = string.Format(sLog, SlpUtils.GetErrorMessage(nError));
                SlpClient.m_EventLog.LogMessage(sLog);
                m_SlpClient.WriteServerLog(sLog);
            }

            return nError;
        }

        /// <summary>
        /// Builds the new description from the old first line, or an empty line in the default font
        /// if the old text has no line markers, followed by the three trimmed host lines. Each line
        /// uses its default font, bold when the setup asks for it, and the default PLU label width.
        /// </summary>
        private string GetNewDesc(string sOldDesc, string sDesc2, string sDesc3, string sDesc4)
        {
            string sReturn = "";
            int reDescWidth = SlpClient.m_Setup.m_LabelSizeSettings.GetDefaultLabelWidth((Int64)SlpDataTableId.PLU, -1);
            bool[] bDefaultBold = null;
            if (SlpApp.theApp.theSetup.m_ScaleFontSettings.m_bPluDefaultBold)
            {
                bDefaultBold = new bool[1];
                bDefaultBold[0] = true;
            }

            ArrayList aOldDesc = new ArrayList();
            SplitDescript(ref aOldDesc, sOldDesc);
            if (aOldDesc.Count > 0)
            {
                sReturn += aOldDesc[0].ToString();
            }
            else
            {
                sReturn = SlpDescTextUtils.AppendDescLine(sReturn, "", SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0, -1), bDefaultBold, reDescWidth);
            }

            sReturn = SlpDescTextUtils.AppendDescLine(sReturn, sDesc2.Trim(), SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 1, -1), bDefaultBold, reDescWidth);
            sReturn = SlpDescTextUtils.AppendDescLine(sReturn, sDesc3.Trim(), SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 2, -1), bDefaultBold, reDescWidth);
            sReturn = SlpDescTextUtils.AppendDescLine(sReturn, sDesc4.Trim(), SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 3, -1), bDefaultBold, reDescWidth);
            return sReturn;
        }

        /// <summary>
        /// Splits a description in which each line starts with the four-character text marker \x0d
        /// into entries that keep their marker. "\x0dAB\x0dCD" gives "\x0dAB" and "\x0dCD". Text in
        /// front of the first marker gets a marker added to it.
        /// </summary>
        private void SplitDescript(ref ArrayList arrayList, string svalue)
        {
            string sEx = svalue;
            if (svalue != "")
            {
                // "\\x0d" is a literal backslash sequence four characters long, not a carriage
                // return, so Substring(4) skips one marker and Substring(8) skips two.
                int nIndex = svalue.IndexOf("\\x0d");
                while (nIndex != -1)
                {
                    string temp = "";
                    string stemp = "";
                    // Three markers in a row add a "\x0d\x0d" entry and consume two of them.
                    if (sEx.IndexOf("\\x0d\\x0d") == 0 && sEx.Substring(8).IndexOf("\\x0d") == 0)
                    {
                        arrayList.Add("\\x0d\\x0d");
                        sEx = sEx.Substring(8);
                    }
                    if (sEx.IndexOf("\\x0d") == 0)
                    {
                        sEx = sEx.Substring(4);
                    }
                    // A doubled marker is carried in temp onto the next entry, so "\x0d\x0dAB"
                    // stays as one entry "\x0d\x0dAB".
                    if (sEx.IndexOf("\\x0d") == 0)
                    {
                        temp = "\\x0d";
                        sEx = sEx.Substring(4);
                    }
                    if (sEx.IndexOf("\\x0d") > 0)
                    {
                        stemp = sEx.Substring(0, sEx.IndexOf("\\x0d"));
                        // A line that also contains \x14 markers is split further, and its first
                        // piece gets the line's markers.
                        if (stemp.IndexOf("\\x14") >= 0)
                        {
                            SplitSubString(ref arrayList, stemp, "\\x0d" + temp);
                        }
                        else
                        {
                            arrayList.Add("\\x0d" + temp + stemp);
                        }
                        // Cuts sEx back to the next marker so the following iteration starts at
                        // it.
                        sEx = sEx.Substring(sEx.IndexOf("\\x0d"));

                    }
                    else if (sEx.IndexOf("\\x0d") < 0)
                    {
                        stemp = sEx;
                        if (stemp.IndexOf("\\x14") >= 0)
                        {
                            SplitSubString(ref arrayList, stemp, "\\x0d" + temp);
                        }
                        else
                        {
                            arrayList.Add("\\x0d" + temp + stemp);
                        }
                    }
                    else
                    {
                        // A further marker still at the start after the steps above is dropped.
                        sEx = sEx.Substring(4);
                    }
                    // The last-segment branch does not shorten sEx, but that text has no marker
                    // left, so the loop ends.
                    nIndex = sEx.IndexOf("\\x0d");
                }
            }
        }

        /// <summary>
        /// Splits one line at each four-character \x14 marker. The first piece gets sAdd in front
        /// and every later piece gets \x14. "AB\x14CD" with sAdd "\x0d" gives "\x0dAB" and
        /// "\x14CD". The only callers pass lines that contain \x14, so the first branch always
        /// runs.
        /// </summary>
        private void SplitSubString(ref ArrayList arrayList, string sline, string sAdd)
        {
            string sEx = sline;
            bool bFirst = true;
            while (sEx.IndexOf("\\x14") != -1)
            {
                string stemp = sEx.Substring(0, sEx.IndexOf("\\x14"));
                if (bFirst)
                {
                    arrayList.Add(sAdd + stemp);
                    bFirst = false;
                }
                else
                {
                    arrayList.Add("\\x14" + stemp);
                }
                sEx = sEx.Substring(sEx.IndexOf("\\x14") + 4);
            }
            arrayList.Add("\\x14" + sEx);
        }

        /// <summary>
        /// Appends one single-record command per ID, deletes before sends, with the ID as both
        /// range bounds. The foreach unboxes each element as long, so the lists must hold boxed
        /// long values or the cast throws. Always returns OK, and adds nothing in batch mode.
        /// </summary>
        private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds)
        {
            SlpErrCode nError = SlpErrCode.OK;

            if (m_SlpClient.IsBatchMode == true)
                return nError;

            SlpScaleCmd scalecmd;

            foreach (long nRecordId in aDeletedRecords)
            {
                scalecmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, nRecordId, nRecordId);
                aScaleCmds.Add(scalecmd);
            }

            foreach (long nRecordId in aModifiedRecords)
            {
                scalecmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, nRecordId, nRecordId);
                aScaleCmds.Add(scalecmd);
            }


            return nError;
        }
    }
}
