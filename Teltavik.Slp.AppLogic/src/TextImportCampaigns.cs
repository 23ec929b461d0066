// ============================================================================
#region using directives
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
#endregion


namespace Teltavik.Slp.AppLogic
{
    public class TextImportCampaigns : TextImport
    {
        public TextImportCampaigns(SlpClient slpClient, SlpSetupImport importSettings, System.IO.MemoryStream ms)
            : base(slpClient, importSettings)
        {
            m_MemoryStream = ms;
        }

        /// <summary>
        /// Runs one campaign import and returns OK or the first error code it hits. The out lists
        /// are created first, so callers get empty lists rather than null when the import stops
        /// early. nReqId stays -1 unless SendToScales runs. On failure the code is logged, and
        /// m_sErrorMsg, m_nErrorLineNo and m_sErrorLine are filled so the caller can show what went
        /// wrong and on which line.
        /// </summary>
        public SlpErrCode DoCampaignImport(ImportProgressShow progress, out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords, bool bSplitCmd,
                                           out ArrayList scaleList, out ArrayList cmdList)
        {
            aModifiedRecords = new ArrayList();
            aDeletedRecords = new ArrayList();
            scaleList = new ArrayList();
            cmdList = new ArrayList();
            SlpErrCode ret = SlpErrCode.OK;
            String sMsg;
            SlpDbTable table = null;
            SlpDbTable tablePlu = null;
            System.IO.FileStream fileStream = null;
            System.IO.StreamReader streamReader = null;
            ArrayList aRecordFieldIds = null;

            nReqId = -1;

            // m_nImportData is set before the support check because the check, both submits and
            // the log messages all read it.
            m_nImportData = SlpDataTableId.Campaigns;
            if (!m_SlpClient.IsDataUpdateSupported(m_nImportData))
            {
                return SlpErrCode.OperationNotSupported;
            }
            try
            {
                TextImportException e;
                Encoding encoding = null;

                // A UTF-8 or Unicode export/import setting takes precedence; only when neither is
                // set is the encoding derived from the configured country version.
                if (SlpUtils.IsExportImportByUTF8())
                {
                    encoding = System.Text.Encoding.UTF8;
                }
                else if (SlpUtils.IsExportImportByUniCode())
                {
                    encoding = System.Text.Encoding.Unicode;
                }
                else
                {
                    encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                }

                // A stream passed to the constructor is read directly, so the file-exists check
                // and the backup and move options below apply only when reading from m_sFilePath.
                if (m_MemoryStream != null)
                {
                    streamReader = new System.IO.StreamReader(m_MemoryStream, encoding);
                }
                else
                {
                    if (!System.IO.File.Exists(m_ImportSettings.m_sFilePath))
                    {
                        ret = SlpErrCode.FileNotExist;
                        throw new Exception(SlpUtils.GetErrorMessage(ret));
                    }

                    string sFilePath = m_ImportSettings.m_sFilePath;

                    // The backup copy goes to an ImportedFile folder under the configured backup
                    // directory, or under Backup next to the executable in the lite version. A
                    // timestamp in yyyyMMddHHmmss form is inserted before the extension, and the
                    // extension starts at the first dot: "camp.data.txt" gives IndexOf(".") = 4,
                    // so the name part is "camp_" and the extension is ".data.txt". An existing
                    // copy with the same name is overwritten.
                    if (m_ImportSettings.m_bIsBackupFile)
                    {
                        string strBackupDir = string.Empty;
                        if (SlpApp.theApp.m_bIsLiteVersion)
                        {
                            strBackupDir = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Backup\\ImportedFile";
                        }
                        else
                        {
                            strBackupDir = SlpApp.theApp.theSetup.m_GeneralSettings.m_sBackupDir + System.IO.Path.DirectorySeparatorChar + "ImportedFile";
                        }
                        if (!System.IO.Directory.Exists(strBackupDir))
                        {
                            System.IO.Directory.CreateDirectory(strBackupDir);
                        }
                        string fileOnlyName = System.IO.Path.GetFileName(sFilePath);
                        string fileName = fileOnlyName.Substring(0, fileOnlyName.IndexOf(".")) + "_";
                        string extName = fileOnlyName.Substring(fileOnlyName.IndexOf("."), fileOnlyName.Length - fileOnlyName.IndexOf("."));
                        System.IO.File.Copy(sFilePath, strBackupDir + "\\" + fileName + System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + System.DateTime.Now.Hour.ToString("00") + System.DateTime.Now.Minute.ToString("00") + System.DateTime.Now.Second.ToString("00") + extName, true);
                    }
                    // With the move option set, the source is copied into a Temp folder on the
                    // drive letter of the system directory, and sFilePath is switched to that
                    // copy. The reader then opens the copy, not the file named in the settings.
                    if (m_ImportSettings.m_bIsMoveFile)
                    {
                        string tmpPath = System.Environment.SystemDirectory.Substring(0, 1) + ":\\Temp";
                        if (!System.IO.Directory.Exists(tmpPath))
                        {
                            System.IO.Directory.CreateDirectory(tmpPath);
                        }
                        tmpPath += "\\" + System.IO.Path.GetFileName(sFilePath);
                        System.IO.File.Copy(sFilePath, tmpPath, true);
                        sFilePath = tmpPath;
                    }
                    // FileShare.Read lets other processes keep reading the file while the import
                    // holds it open.
                    fileStream = new System.IO.FileStream(sFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                    streamReader = new System.IO.StreamReader(fileStream, encoding);                    
                }

                // Both tables are required because ReadCampaignImportLines loads their existing
                // rows before it parses any line.
                table = m_SlpClient.GetTable(SlpDataTableId.Campaigns);
                if (table == null)
                {
                    throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null",
                        (int)m_nImportData));
                }

                tablePlu = m_SlpClient.GetTable(SlpDataTableId.CampaignPlus);
                if (tablePlu == null)
                {
                    throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));
                }

                ArrayList campFieldIds, campRecords, campOps, aPluFieldIds, aPluRecords, aPluOps;
                campFieldIds = campRecords = campOps = aPluFieldIds = aPluRecords = aPluOps = null;

                // The error location is cleared before parsing, so the final error log only
                // reports a line recorded during this run.
                m_nErrorLineNo = 0;
                m_sErrorLine = string.Empty;
                // Both handlers set the same layout message and rethrow, so the outer catch does
                // the logging and sets ret. A TextImportException also carries the failing line
                // number and text.
                try
                {
                    // The helpers return their exception through e instead of throwing it, and it
                    // is thrown here so all parse failures go through the handlers below.
                    ret = InitCampaignImportOp(streamReader, table, tablePlu, ref aRecordFieldIds, out e);
                    if (e != null)
                        throw e;

                    if (ret == SlpErrCode.OK)
                    {
                        ret = ReadCampaignImportLines(streamReader, table, tablePlu, out campFieldIds, out campRecords, out aPluFieldIds, out aPluRecords, out campOps, out aPluOps, out e);
                        if (e != null)
                            throw e;
                    }
                }
                catch (TextImportException ex)
                {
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
                // ret is tested first, so the record lists are only touched when parsing
                // succeeded. Campaign rows are submitted before PLU link rows, the same order in
                // which ReadCampaignImportLines queued them.
                if (ret == SlpErrCode.OK && campRecords.Count > 0)
                {
                    ret = m_SlpClient.SubmitRecordUpdates(m_nImportData, campFieldIds, campRecords, null, campOps, progress, out aModifiedRecords, out aDeletedRecords);
                }

                // These lists start empty so the checks below still work when the PLU submit is
                // skipped. Otherwise they receive, by position, the same two output lists that the
                // campaign submit returns as modified and deleted records.
                ArrayList pluFieldIds = new ArrayList();
                ArrayList pluRecords = new ArrayList();

                if (ret == SlpErrCode.OK && aPluRecords.Count > 0)
                {
                    ret = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.CampaignPlus, aPluFieldIds, aPluRecords, null, aPluOps, progress, out pluFieldIds, out pluRecords);

                }

                if (ret == SlpErrCode.OK && m_ImportSettings.m_bSendToScales)
                {

                    // The record numbers from both PLU submit outputs are merged into
                    // aModifiedRecords, each taken from the entry's first element and added only
                    // if not already present. SendToScales then gets campaign and PLU changes in
                    // one list.
                    long nRecordNo = 0;
                    foreach (ArrayList record in pluFieldIds)
                    {
                        nRecordNo = Convert.ToInt64(record[0]);
                        if (!aModifiedRecords.Contains(nRecordNo))
                        {
                            aModifiedRecords.Add(nRecordNo);
                        }
                    }
                    foreach (ArrayList record in pluRecords)
                    {
                        nRecordNo = Convert.ToInt64(record[0]);
                        if (!aModifiedRecords.Contains(nRecordNo))
                        {
                            aModifiedRecords.Add(nRecordNo);
                        }
                    }

                    ret = SendToScales(aModifiedRecords, aDeletedRecords, out nReqId, bSplitCmd, out scaleList, out cmdList);
                }


                // The success log reports the PLU submit's two counts when that submit produced
                // anything; otherwise it reports the campaign modified and deleted counts.
                if (ret == SlpErrCode.OK)
                {
                    sMsg = ResourceManage.GetString("LogTextImportDone");
                    if (pluFieldIds.Count > 0 || pluRecords.Count > 0)
                    {
                        sMsg = string.Format(sMsg, pluFieldIds.Count, pluRecords.Count);
                    }
                    else
                    {
                        sMsg = string.Format(sMsg, aModifiedRecords.Count, aDeletedRecords.Count);
                    }
                    SlpClient.m_EventLog.LogMessage(sMsg);
                }
            }
            catch (Exception ex)
            {
                // An error code that was already set is kept; only an exception thrown while ret
                // was still OK becomes TextFormatError. The message from the inner handler wins
                // over the raw exception text.
                if (ret == SlpErrCode.OK)
                {
                    ret = SlpErrCode.TextFormatError;
                }

                SlpClient.m_EventLog.LogException(ex);
                if (string.IsNullOrEmpty(m_sErrorMsg))
                {
                    m_sErrorMsg = ex.Message;
                }
            }
            finally
            {
                // The reader and the file stream are closed on every path out of the try,
                // including parse failures that were rethrown.
                if (streamReader != null)
                {
                    streamReader.Close();
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            if (ret != SlpErrCode.OK)
            {
                sMsg = ResourceManage.GetString("LogTextImportError");
                sMsg = string.Format(sMsg, SlpUtils.GetErrorMessage(ret));
                SlpClient.m_EventLog.LogError(sMsg);

                // The line number and text are logged only when parsing recorded them, so submit
                // or file errors log just the error code.
                if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }
            }

            return ret;
        }

        /// <summary>
        /// Maps the file's columns to import fields, validates them and logs the import start.
        /// Errors are reported through ret plus e rather than by throwing, and DoCampaignImport
        /// throws e itself. On success aRecordFieldIds holds the field id of every data column in
        /// column order.
        /// </summary>
        private SlpErrCode InitCampaignImportOp(System.IO.StreamReader streamReader, SlpDbTable campaignTable, SlpDbTable campaignPluTable, ref ArrayList aRecordFieldIds, out TextImportException e)
        {
            SlpErrCode ret = SlpErrCode.OK;
            e = null;

            ret = DefineCampaignImportFields(streamReader, campaignTable, campaignPluTable);

            if (ret != SlpErrCode.OK)
            {
                e = new TextImportException(string.Format("Error determining text import data fields: {0}", SlpUtils.GetErrorMessage(ret)));
                return ret;
            }

            string sErrMsg;
            ret = CheckImportFields(out sErrMsg);
            if (ret != SlpErrCode.OK)
            {
                e = new TextImportException(sErrMsg);
                return ret;
            }

            sErrMsg = ResourceManage.GetString("LogTextImport");
            sErrMsg = string.Format(sErrMsg, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName(m_nImportData), m_ImportSettings.m_sFilePath);
            SlpClient.m_EventLog.LogMessage(sErrMsg);

            // m_nRecNoIdx becomes the position of field id 0 within aRecordFieldIds, or stays -1
            // when no column maps to it. For example, data columns with field ids 0, 1 and 7 give
            // index 0.
            m_nRecNoIdx = -1;
            aRecordFieldIds = new ArrayList();

            foreach (ImportField field in m_aImpFields)
            {
                if (field != null && field.IsDataField)
                {
                    aRecordFieldIds.Add(field.m_DbField.m_nFieldId);

                    if (field.m_DbField.m_nFieldId == 0) //Record No is always 0!
                    {
                        m_nRecNoIdx = aRecordFieldIds.Count - 1;
                    }
                }
            }

            // A layout with no data columns, such as one made only of unknown or command titles,
            // is rejected as TextFormatError.
            if (aRecordFieldIds.Count == 0)
            {
                ret = SlpErrCode.TextFormatError;
                e = new TextImportException(SlpUtils.GetErrorMessage(ret));
                return ret;
            }

            return ret;
        }
        /// <summary>
        /// Fills m_aImpFields with one entry per column. With column titles on, this consumes the
        /// header line from the reader, so line reading afterwards starts at the first data line.
        /// </summary>
        private SlpErrCode DefineCampaignImportFields(System.IO.StreamReader streamReader, SlpDbTable campaignTable, SlpDbTable campaignPluTable)
        {
            int idx;
            string sLine, sFieldName;
            bool bFieldFound = false;

            List<ImportField> aImportFields = GetCampaignDefFieldList(campaignTable, campaignPluTable);

            if (m_ImportSettings.m_bColumnTitles)
            {
                sLine = streamReader.ReadLine();
                // An empty stream returns OK without adding fields; whether that layout is
                // acceptable is left to CheckImportFields.
                if (sLine == null) //Unexpected
                {
                    return SlpErrCode.OK;
                }
                char[] chars = sLine.ToCharArray();

                ArrayList aOffsets, aLengths;
                if (!ParseLine(chars, out aOffsets, out aLengths))
                {
                    return SlpErrCode.TextFormatError;
                }

                // Exactly one entry is added per header column, so m_aImpFields[j] lines up with
                // parsed column j in ReadCampaignImportLines. A null entry keeps that alignment
                // for unknown titles, and values under it are ignored.
                for (idx = 0; idx < aOffsets.Count; idx++)
                {
                    sFieldName = new string(chars, (int)aOffsets[idx], (int)aLengths[idx]);

                    bFieldFound = false;

                    if (IsCommandTitle(sFieldName))
                    {
                        ImportField impField = new ImportField();
                        impField.m_bIsCommand = true;

                        m_aImpFields.Add(impField);

                        continue;
                    }

                    foreach (ImportField field in aImportFields)
                    {
                        // Titles are matched to field names exactly and case-sensitively, and the
                        // first match wins. The date-part columns are therefore titled "StartDate"
                        // and "EndDate".
                        if (field.m_DbField.m_sName == sFieldName)
                        {
                            bFieldFound = true;
                            m_aImpFields.Add(field);
                            break;
                        }
                    }
                    if (!bFieldFound)
                    {
                        m_aImpFields.Add(null);
                    }
                }
            }
            else
            {
                // Without column titles, the default list's order is the column order the file
                // must follow.
                foreach (ImportField field in aImportFields)
                {
                    m_aImpFields.Add(field);
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Builds the default column layout. That layout is campaign field 0, PLU-link fields 1 to
        /// 3, campaign field 1, a start-date field, campaign field 2, an end-date field, campaign
        /// field 3, then campaign fields 7 to 14.
        /// </summary>
        private List<ImportField> GetCampaignDefFieldList(SlpDbTable campaignTable, SlpDbTable campaignPluTable)
        {
            ImportField impField = null;
            List<ImportField> aImportFields = new List<ImportField>
            {
                new ImportField(campaignTable.GetField(0), campaignTable),
                new ImportField(campaignPluTable.GetField(1), campaignPluTable),
                new ImportField(campaignPluTable.GetField(2), campaignPluTable),
                new ImportField(campaignPluTable.GetField(3), campaignPluTable),
                new ImportField(campaignTable.GetField(1), campaignTable)
            };
            impField = new ImportField();
            // This synthetic field shares field id 2 with campaignTable.GetField(2).
            // ReadCampaignImportLines uses the name "StartDate" to take an 8-digit date from this
            // column and a 4-digit time from the other id-2 column, then combines them into one
            // value.
            impField.m_DbField = new SlpDbField("StartDate", dbType.dbDate, 2, 0); //Start Date
            impField.m_Table = campaignTable;
            aImportFields.Add(impField);

            aImportFields.Add( new ImportField(campaignTable.GetField(2), campaignTable));
            impField = new ImportField();
            // Same scheme as the start date: field id 3 with the name "EndDate" supplies the date
            // part, and the table's own id-3 field supplies the time.
            impField.m_DbField = new SlpDbField("EndDate", dbType.dbDate, 3, 0); //End Date
            impField.m_Table = campaignTable;
            aImportFields.Add(impField);

            aImportFields.Add(new ImportField(campaignTable.GetField(3), campaignTable));
            aImportFields.Add(new ImportField(campaignTable.GetField(7), campaignTable));
            aImportFields.Add(new ImportField(campaignTable.GetField(8), campaignTable));
            aImportFields.Add(new ImportField(campaignTable.GetField(9), campaignTable));
            aImportFields.Add(new ImportField(campaignTable.GetField(10), campaignTable));
            aImportFields.Add(new ImportField(campaignTable.GetField(11), campaignTable));
            aImportFields.Add(new ImportField(campaignTable.GetField(12), campaignTable));
            aImportFields.Add(new ImportField(campaignTable.GetField(13), campaignTable));
            aImportFields.Add(new ImportField(campaignTable.GetField(14), campaignTable));
            return aImportFields;
        }

        /// <summary>
        /// Parses every data line into one campaign record and at most one PLU link record, each
        /// with its operation. The field id lists are filled the first time each field is seen, and
        /// every record's values follow that order. Existing day flags and PLU links are loaded
        /// first so that the 200-link limit and the day-of-week value reflect both stored and
        /// imported rows.
        /// </summary>
        private SlpErrCode ReadCampaignImportLines(System.IO.StreamReader streamReader, SlpDbTable campaignTable, SlpDbTable campaignPluTable, out ArrayList aCampFieldIds, out ArrayList aCampRecords, out ArrayList aCampPluFieldIds, out ArrayList aCampPluRecords, out ArrayList aCampOps, out ArrayList aCampPluOps, out TextImportException e)
        {
            SlpErrCode ret = SlpErrCode.OK;
            ArrayList offsets, lengths, aRecordValues, aPluValues;
            ImportField impField;
            int lineNo = 0;
            string sErrMsg = string.Empty;
            string sLine = string.Empty;
            string sValue = string.Empty;
            ImportField importFieldStartDate = null;
            ImportField importFieldEndDate = null;
            string sDateNow = DateTime.Today.ToString("yyyy/MM/dd");
            // Get All entries to record and plu
            Dictionary<int, List<int>> campaignEntries, pluEntries;

            aCampFieldIds = new ArrayList();
            aCampRecords = new ArrayList();
            aCampOps = new ArrayList();
            aCampPluFieldIds = new ArrayList();
            aCampPluRecords = new ArrayList();
            aCampPluOps = new ArrayList();
            e = null;
            campaignEntries = new Dictionary<int, List<int>>();
            pluEntries = new Dictionary<int, List<int>>();

            // Each stored campaign gets seven day flags read from fields 7 to 13 in order, so a
            // flag's index is its field id minus 7.
            ret = campaignTable.Get(out DataTable existingCampaignTbl);
            if (ret != SlpErrCode.OK)
            {
                return ret;
            }
            int campaignNo = 0;
            foreach (DataRow row in existingCampaignTbl.Rows)
            {
                campaignNo = campaignTable.GetNumericValue(row, 0);
                if (!campaignEntries.ContainsKey(campaignNo))
                {
                    campaignEntries.Add(campaignNo, new List<int>());
                }
                for (int i = 7; i <=13; i++)
                {
                    campaignEntries[campaignNo].Add(campaignTable.GetNumericValue(row, i));
                }
                
            }
            // Existing links are grouped by campaign number into lists of PLU numbers (field 1).
            // This lets a line tell an update of a known link from a new one.
            ret = campaignPluTable.Get(out DataTable existingPluTable);
            if (ret != SlpErrCode.OK)
            {
                return ret;
            }
            foreach (DataRow row in existingPluTable.Rows)
            {
                campaignNo = campaignPluTable.GetNumericValue(row, 0);
                if (!pluEntries.ContainsKey(campaignNo))
                {
                    pluEntries.Add(campaignNo, new List<int>());
                }
                pluEntries[campaignNo].Add(campaignPluTable.GetNumericValue(row, 1));
            }

            // When a header was consumed, the first data line is counted as 2, so reported line
            // numbers match the file.
            if (m_ImportSettings.m_bColumnTitles)
            {
                lineNo = 1;
            }

            sLine = GetFirstLine(streamReader);
            lineNo++;
            while (sLine != null)
            {
                // Any exception while handling a line ends the read with TextFormatError and
                // records the line number and text. Convert.ToInt32 on a non-numeric campaign
                // number is one example.
                try
                {
                    char[] chars = sLine.ToCharArray();
                    if (!ParseLine(chars, out offsets, out lengths))
                    {
                        ret = SlpErrCode.TextFormatError;
                        e = new TextImportException(SlpUtils.GetErrorMessage(ret), lineNo, sLine);
                        return ret;
                    }
                    // Per-line defaults: start and end cover today from 0:00:00 to 23:59:59, and
                    // the operation comes from the settings unless a command column overrides it.
                    campaignNo = 0;
                    int pluNo = 0;
                    string existingPluNo = string.Empty;
                    string sStartDate = string.Format("{0} 0:00:00", sDateNow);
                    string sEndDate = string.Format("{0} 23:59:59", sDateNow);
                    DataOpType nDataOp = m_ImportSettings.m_TextImportOpType;
                    aRecordValues = new ArrayList();
                    aPluValues = new ArrayList();
                    // The loop stops at whichever is shorter, the parsed columns or the mapped
                    // fields, so extra columns are ignored. GetStringValue receives j by reference
                    // and can therefore move the column index.
                    for (int j = 0; j < offsets.Count && j < m_aImpFields.Count; j++)
                    {
                        impField = (ImportField)m_aImpFields[j];
                        if (impField != null && impField.m_bIsCommand)
                        {
                            sValue = GetStringValue(ref j, chars, offsets, lengths, null);
                            nDataOp = GetOperation(sValue, nDataOp);
                        }
                        else if (impField != null)
                        {
                            sValue = GetStringValue(ref j, chars, offsets, lengths, null);

                            // A value starting with a quote loses its first and last characters,
                            // so "Summer" in quotes becomes Summer.
                            if (sValue.StartsWith("\""))
                            {
                                sValue = sValue.Substring(1, sValue.Length - 2);
                            }

                            // In comma format, doubled quotes collapse to one; otherwise any stray
                            // quotes are removed. For example, a ""x"" becomes a "x".
                            if (m_ImportSettings.m_TextFormat == TextFormat.comma)
                            {
                                if (sValue.Contains("\"\""))
                                    sValue = sValue.Replace("\"\"", "\"");
                                else if (sValue.Contains("\""))
                                    sValue = sValue.Replace("\"", "");
                            }

                            if (impField.IsDataField)
                            {
                                if (impField.m_Table == campaignTable)
                                {
                                    switch (impField.m_DbField.m_nFieldId)
                                    {
                                        // A campaign number not seen before gets seven zero day
                                        // flags and an empty PLU list. The day-flag columns index
                                        // campaignEntries with campaignNo, so they depend on the
                                        // number column coming earlier on the line, as it does in
                                        // the default order.
                                        case 0:
                                            campaignNo = Convert.ToInt32(sValue);
                                            AddToRecordValues(impField, sValue, ref aRecordValues);

                                            if (!aCampFieldIds.Contains(impField.m_DbField.m_nFieldId))
                                            {
                                                aCampFieldIds.Add(impField.m_DbField.m_nFieldId);
                                            }

                                            if (!campaignEntries.ContainsKey(campaignNo))
                                            {
                                                campaignEntries.Add(campaignNo, new List<int>());
                                                for (int i = 7; i <= 13; i++)
                                                {
                                                    campaignEntries[campaignNo].Add(0);
                                                }
                                            }
                                            if (!pluEntries.ContainsKey(campaignNo))
                                            {
                                                pluEntries.Add(campaignNo, new List<int>());
                                            }
                                            break;
                                        // An 8-digit date replaces the date part and keeps the
                                        // time, and a 4-digit time replaces the time and keeps the
                                        // date. Either order works: "20240315" followed by "0830"
                                        // gives "2024/03/15 08:30:00".
                                        case 2: //Start Date
                                            if (impField.m_DbField.m_sName == "StartDate" && (sValue.Length == 8))
                                            {
                                                sStartDate = string.Format("{0}/{1}/{2} {3}", sValue.Substring(0, 4), sValue.Substring(4, 2), sValue.Substring(6, 2), sStartDate.Substring(11, sStartDate.Length - 11));
                                                importFieldStartDate = impField;
                                            }
                                            else if (impField.m_DbField.m_sName != "StartDate" && (sValue.Length == 4))
                                            {
                                                sStartDate = string.Format("{0} {1}:{2}:00", sStartDate.Substring(0, 10), sValue.Substring(0, 2), sValue.Substring(2, 2));
                                                importFieldStartDate = impField;
                                            }
                                            break;
                                        // End times get 59 seconds, so "1730" gives "... 17:30:59"
                                        // on the chosen end date.
                                        case 3: //End Date
                                            if (impField.m_DbField.m_sName == "EndDate" && (sValue.Length == 8))
                                            {
                                                sEndDate = string.Format("{0}/{1}/{2} {3}", sValue.Substring(0, 4), sValue.Substring(4, 2), sValue.Substring(6, 2), sEndDate.Substring(11, sEndDate.Length - 11));
                                                importFieldEndDate = impField;
                                            }
                                            else if (impField.m_DbField.m_sName != "EndDate" && (sValue.Length == 4))
                                            {
                                                sEndDate = string.Format("{0} {1}:{2}:59", sEndDate.Substring(0, 10), sValue.Substring(0, 2), sValue.Substring(2, 2));
                                                importFieldEndDate = impField;
                                            }

                                            break;
                                        case 7:
                                        case 8:
                                        case 9:
                                        case 10:
                                        case 11:
                                        case 12:
                                        case 13:
                                            // Only "1" enables a day. Any other value is stored as
                                            // "0" both in the record and in the flag list, which
                                            // also records this line's flags for later lines of
                                            // the same campaign.
                                            if (sValue == "1") //Day is enabled
                                                campaignEntries[campaignNo][impField.m_DbField.m_nFieldId - 7] = 1;
                                            else
                                            {
                                                sValue = "0";
                                                campaignEntries[campaignNo][impField.m_DbField.m_nFieldId - 7] = 0;
                                            }

                                            AddToRecordValues(impField, sValue, ref aRecordValues);
                                            if (!aCampFieldIds.Contains(impField.m_DbField.m_nFieldId))
                                            {
                                                aCampFieldIds.Add(impField.m_DbField.m_nFieldId);
                                            }

                                            break;
                                        default:
                                            AddToRecordValues(impField, sValue, ref aRecordValues);
                                            if (!aCampFieldIds.Contains(impField.m_DbField.m_nFieldId))
                                            {
                                                aCampFieldIds.Add(impField.m_DbField.m_nFieldId);
                                            }
                                            break;
                                    }
                                }
                                else if (impField.m_Table == campaignPluTable)
                                {
                                    // A PLU number other than "0" that parses as an integer is
                                    // looked up in the Plus table. A found PLU adds its current
                                    // price as the old-price value just before the PLU number.
                                    // OLDPRICE is registered only while field id 1 is not yet in
                                    // the list, so its id precedes id 1, matching the value order.
                                    if (impField.m_DbField.m_nFieldId == 1)
                                    {
                                        if (sValue != "0")
                                        {
                                            if (int.TryParse(sValue, out pluNo))
                                            {
                                                existingPluNo = sValue;
                                                SlpApp.PluSummary entry = m_SlpClient.GetPluSummary(pluNo);
                                                if (entry == null)
                                                {
                                                    existingPluNo = string.Empty;
                                                    sErrMsg = $"Specified PluNo is not found in Plus table. This record will be skipped.(Plu No = {sValue})";
                                                    SlpClient.m_EventLog.LogError(sErrMsg);
                                                }
                                                if (entry == null)
                                                {
                                                    aPluValues.Add(0);
                                                }
                                                else
                                                {
                                                    aPluValues.Add(entry.m_nPrice);
                                                }
                                                if (!aCampPluFieldIds.Contains(impField.m_DbField.m_nFieldId))
                                                {
                                                    aCampPluFieldIds.Add((int)SlpApp.CAMP_PLU_FIELDS.OLDPRICE);
                                                }
                                            }
                                        }
                                        AddToRecordValues(impField, sValue, ref aPluValues);
                                        if (!aCampPluFieldIds.Contains(impField.m_DbField.m_nFieldId))
                                        {
                                            aCampPluFieldIds.Add(impField.m_DbField.m_nFieldId);
                                        }
                                    }
                                    else
                                    {
                                        AddToRecordValues(impField, sValue, ref aPluValues);
                                        if (!aCampPluFieldIds.Contains(impField.m_DbField.m_nFieldId))
                                        {
                                            aCampPluFieldIds.Add(impField.m_DbField.m_nFieldId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The date values and their field ids are appended after the column values. A
                    // composed string that fails the exact format check is replaced by today's
                    // default. Because importFieldStartDate and importFieldEndDate persist across
                    // lines, every line after the first one with a date column also gets a date
                    // value.
                    if (importFieldStartDate != null)
                    {
                        if (DateTime.TryParseExact(sStartDate, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dtDummy))
                        {
                            AddToRecordValues(importFieldStartDate, sStartDate, ref aRecordValues);
                        }
                        else
                        {
                            aRecordValues.Add(string.Format("{0} 0:00:00", sDateNow));
                        }
                        if (!aCampFieldIds.Contains(importFieldStartDate.m_DbField.m_nFieldId))
                        {
                            aCampFieldIds.Add(importFieldStartDate.m_DbField.m_nFieldId);
                        }
                    }
                    if (importFieldEndDate != null)
                    {
                        if (DateTime.TryParseExact(sEndDate, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dtDummy))
                        {
                            AddToRecordValues(importFieldEndDate, sEndDate, ref aRecordValues);
                        }
                        else
                        {
                            aRecordValues.Add(string.Format("{0} 23:59:59", sDateNow));
                        }
                        if (!aCampFieldIds.Contains(importFieldEndDate.m_DbField.m_nFieldId))
                        {
                            aCampFieldIds.Add(importFieldEndDate.m_DbField.m_nFieldId);
                        }
                    }

                    // DAY_OF_WEEK is 0 when all seven flags are 1 and -1 otherwise. For example,
                    // flags 1,1,1,1,1,0,0 give -1.
                    int entrycount = 0;
                    for (int i=0; i< campaignEntries[campaignNo].Count; i++)
                    {
                        if (campaignEntries[campaignNo][i] == 0)
                        {
                            entrycount = -1;
                            break;
                        }
                    }

                    aRecordValues.Add(entrycount);
                    if (!aCampFieldIds.Contains((int)SlpApp.CAMP_FIELDS.DAY_OF_WEEK))
                    {
                        aCampFieldIds.Add((int)SlpApp.CAMP_FIELDS.DAY_OF_WEEK);
                    }

                    // A delete line that names a PLU found in the Plus table removes only the
                    // link; its campaign row is not queued, so the campaign itself is kept.
                    if (nDataOp != DataOpType.Delete || (nDataOp == DataOpType.Delete && string.IsNullOrEmpty(existingPluNo)))
                    {
                        //add the campaign line first to preserve device data export order - campaign/batch data then campaign/batch PLU links
                        aCampRecords.Add(aRecordValues);
                        aCampOps.Add(nDataOp);
                    }

                    // The campaign number is appended last, under CAMP_NO, so each link row
                    // carries its campaign.
                    if(!string.IsNullOrEmpty(existingPluNo) && aPluValues.Count > 0)
                    {
                        aPluValues.Add(campaignNo);
                        if (!aCampPluFieldIds.Contains((int)SlpApp.CAMP_PLU_FIELDS.CAMP_NO))
                        {
                            aCampPluFieldIds.Add((int)SlpApp.CAMP_PLU_FIELDS.CAMP_NO);
                        }
                        // A PLU already linked to the campaign is queued as an update without
                        // counting against the limit. A new link is refused once the campaign has
                        // 200 links. Otherwise the PLU is added to pluEntries, so later lines
                        // count it.
                        if (pluEntries[campaignNo].Contains(pluNo))
                        {
                            aCampPluRecords.Add(aPluValues);
                            aCampPluOps.Add(nDataOp);
                        }
                        else if (pluEntries[campaignNo].Count >= 200)
                        {
                            SlpClient.m_EventLog.LogError((ResourceManage.GetString("MsgOverMaxPlu")));
                            sErrMsg = $"This record will be skipped.(Campaign No = {campaignNo}, Plu No = {pluNo}).";
                            SlpClient.m_EventLog.LogMessage((sErrMsg));
                        }
                        else
                        {
                            // update list of plus for the campaign
                            pluEntries[campaignNo].Add(pluNo);

                            aCampPluRecords.Add(aPluValues);
                            aCampPluOps.Add(nDataOp);
                        }
                    }
                    
                    // The next line is read only after a line is fully handled, and lineNo
                    // advances with it for error reporting.
                    sLine = streamReader.ReadLine();
                    lineNo++;
                }
                catch (Exception ex)
                {
                    e = new TextImportException(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError), ex, lineNo, sLine);
                    return SlpErrCode.TextFormatError;
                }
            }

            return ret;
        }
    }
}
