/*
 * Imports pipe-delimited PLU text files into the PLU table and passes the resulting changes on to
 * the enabled scales. DoImport takes the configured file path and finds every file in that folder
 * that has the same name prefix followed by a 14-digit suffix. It processes those files in sorted
 * order. For each file it reads value limits from the PLU field setup, sends every non-empty line
 * to DataAnalysis (which appends one record to the shared m_aPluRecords list), submits the
 * records, builds scale commands through AddScaleCmds, and sends them to the two scale groups that
 * GetScaleList sorted by model. After logging, a file that imported without errors is backed up
 * and deleted.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// DoImport uses m_ImportSettings and m_SlpClient, so both must be set before it is called. The
    /// limits that DataAnalysis checks against are filled in by DoImport's limit loop; until that
    /// loop has run, every limit is 0.
    /// </summary>
    public class HostImpQuaraLia
    {
        // Reference to the SlpClient object of this instance of the application.
        public SlpClient m_SlpClient;
        // Indicates the error code.
        public string m_sErrorMsg = "";
        // The import settings.
        public SlpSetupImport m_ImportSettings;

        // The indices of the fields that are being imported.
        ArrayList m_aPluFieldIds = new ArrayList();
        // The list of records to be imported.
        ArrayList m_aPluRecords = new ArrayList();

        /// <summary>
        /// Maximum PLU number
        /// </summary>
        private int nMaxPLU;

        /// <summary>
        /// Maximum unit price
        /// </summary>
        private int nMaxUNITPRICE;

        /// <summary>
        /// Maximum sales mode number
        /// </summary>
        private int nMaxSALEMODE;

        /// <summary>
        /// Maximum dept number
        /// </summary>
        private int nMaxDEPT;

        /// <summary>
        /// Maximum tax type
        /// </summary>
        private int nMaxPOSFLAGCD;

        /// <summary>
        /// Maximum comment number
        /// </summary>
        private int nMaxITEM;

        /// <summary>
        /// Maximum LABEL CODE
        /// </summary>
        private int nMaxPOSCODE;

        /// <summary>
        /// Maximum BESTBEFORE
        /// </summary>
        private int nMaxBESTBEFORE;

        /// <summary>
        /// 4.0-4.3 version scale
        /// </summary>
        private ArrayList m_aNet4ScaleList = new ArrayList();

        /// <summary>
        /// Other versions scale
        /// </summary>
        private ArrayList m_aOtherScaleList = new ArrayList();

        /// <summary>
        /// Does nothing; all working state comes from the public fields and from DoImport.
        /// </summary>
        public HostImpQuaraLia()
        {

        }

        /// <summary>
        /// Obtain the scale list 
        /// </summary>
        private void GetScaleList()
        {
            // Walks every scale definition in the setup. Disabled scales go into neither list, so
            // they receive no commands.
            for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                SlpScaleDef scaleDef = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
                if (scaleDef.m_bIsEnabled)
                {
                    // These five models form the group that receives grouped commands from
                    // DoImport: one send and one delete, each carrying a sorted list of record
                    // IDs. Every other enabled model goes into the list that receives one command
                    // per record.
                    if (scaleDef.m_nModel == SlpScaleModel.CvUlu
                        || scaleDef.m_nModel == SlpScaleModel.CvPlu
                        || scaleDef.m_nModel == SlpScaleModel.QxUlu
                        || scaleDef.m_nModel == SlpScaleModel.CxUlu
                        || scaleDef.m_nModel == SlpScaleModel.QfUlu)
                    {
                        m_aNet4ScaleList.Add(scaleDef.m_nId);
                    }
                    else
                    {
                        m_aOtherScaleList.Add(scaleDef.m_nId);
                    }
                }
            }
        }

        /// <summary>
        /// Import the records.
        /// </summary>
        /// <returns>error code</returns>
        public SlpErrCode DoImport(out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist)
        {
            // nErrCode is not reset for each file. If an earlier file leaves it non-OK, the line
            // loop for each later file reads nothing, and those files are neither submitted nor
            // deleted.
            SlpErrCode nErrCode = SlpErrCode.OK;
            FileStream fs = null;
            StreamReader sr = null;
            string line, sLogMsg;

            ArrayList aModifiedRecords = null;
            ArrayList aDeletedRecords = null;
            ArrayList aErrorRecords = null;
            // aScaleCmds1 and ScaleCmdList are created once for the whole call. Each file's scale
            // request therefore also carries the commands built for the files before it.
            ArrayList aScaleCmds1 = new ArrayList();
            ArrayList aOps = new ArrayList();
            scalelist = new ArrayList();
            cmdlist = new ArrayList();
            nReqId = -1;
            ArrayList ScaleCmdList = new ArrayList();
            int count = 0;
            // Fills the two scale-ID lists that decide, after each file's submit, which scales get
            // which kind of command.
            GetScaleList();

            // Checked before the path below is taken apart.
            if (this.m_ImportSettings == null)
            {
                return SlpErrCode.InvalidParameter;
            }
            if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
            {
                return SlpErrCode.OperationNotSupported;
            }

            string sDir = Path.GetDirectoryName(this.m_ImportSettings.m_sFilePath);
            string sfilename = Path.GetFileNameWithoutExtension(this.m_ImportSettings.m_sFilePath);
            // The name without its extension must hold a prefix plus a 14-character suffix, so it
            // needs at least 15 characters. For example, "ABC12345678901234.txt" has 17 and
            // passes.
            if (sfilename.Length < 15)
            {
                this.m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                return SlpErrCode.TextFormatError;
            }
            // Drops the last 14 characters to get the prefix, so "ABC12345678901234" gives "ABC".
            string sfilePrex = sfilename.Remove(sfilename.Length - 14);
            string fileexit = Path.GetExtension(this.m_ImportSettings.m_sFilePath);

            // The wildcard matches more names than the real rule allows, for example "ABCXYZ.txt",
            // so each match is checked again below. Only the top folder is searched.
            string[] fileList = Directory.GetFiles(sDir, string.Format(sfilePrex + "*" + fileexit), SearchOption.TopDirectoryOnly);
            ArrayList aArriaftDel = new ArrayList();
            foreach (string file in fileList)
            {
                string filename = Path.GetFileName(file);
                if (filename.StartsWith(sfilePrex, StringComparison.OrdinalIgnoreCase) && filename.EndsWith(fileexit, StringComparison.OrdinalIgnoreCase))//Delayed File Output import, this feature version previously supported DO NOT DELETE
                {
                    // Whatever follows the prefix must be exactly 14 characters that parse as a
                    // long. "ABC12345678901234" qualifies, but "ABCD12345678901234" leaves 15
                    // characters and is skipped. Only the bare file name is kept; the folder is
                    // joined back on later.
                    string date = Path.GetFileNameWithoutExtension(filename).Substring(sfilePrex.Length);
                    long sexportDay;
                    if (date.Length == 14 && long.TryParse(date, out sexportDay))
                    {
                        aArriaftDel.Add(filename);
                    }
                }
            }

            // Returns before any reading or logging. The selected file counts only if its own name
            // fits the pattern.
            if (aArriaftDel.Count == 0)
            {
                return SlpErrCode.FileNotExist;
            }
            // A default string sort. Names that share the prefix differ only in their digits, so
            // files are imported from the smallest suffix to the largest.
            aArriaftDel.Sort();

            try
            {
                for (int i = 0; i < aArriaftDel.Count; i++)
                {
                    // Per-file state is rebuilt here. The record and field lists are fields rather
                    // than locals because DataAnalysis appends to m_aPluRecords.
                    m_aPluRecords = new ArrayList();
                    m_aPluFieldIds = new ArrayList();
                    aOps = new ArrayList();
                    aModifiedRecords = new ArrayList();
                    aDeletedRecords = new ArrayList();
                    aErrorRecords = new ArrayList();

                    // Reset for each file, so the success message below reports counts for the
                    // current file only.
                    int nTotalModifiedRecords = 0;
                    int nTotalDeletedRecords = 0;

                    string sFilePath = sDir + "\\" + aArriaftDel[i].ToString();
                    // Rewriting the setting makes the log and custom-log calls below name the file
                    // being imported now. After the call, the setting points at the last file
                    // processed.
                    m_ImportSettings.m_sFilePath = sFilePath;
                    // If a file disappears between the scan and this point, an exception is
                    // thrown. The outer catch turns it into FileNotExist, and no further files are
                    // imported.
                    if (!File.Exists(sFilePath))
                    {
                        nErrCode = SlpErrCode.FileNotExist;
                        throw new Exception(SlpUtils.GetErrorMessage(nErrCode));
                    }
                    // Opened for reading with read sharing only. The stream stays open until the
                    // backup step or the finally block closes it.
                    fs = new FileStream(sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                    // Encoding is chosen in this order: the UTF-8 setting, then the Unicode
                    // (UTF-16) setting, then the encoding for the configured country version.
                    Encoding enc = null;
                    if (SlpUtils.IsExportImportByUTF8())
                    {
                        enc = Encoding.UTF8;
                    }
                    else if (SlpUtils.IsExportImportByUniCode())
                    {
                        enc = Encoding.Unicode;
                    }
                    else
                    {
                        enc = Teltavik.Slp.Utils.SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                    }
                    sr = new StreamReader(fs, enc);

                    // Write to the plu import log.
                    // Messages XX:By [USER], by [IMPORTTYPE] import xx, <xxxx file path>
                    sLogMsg = ResourceManage.GetString("LogTextImport");
                    sLogMsg = String.Format(sLogMsg, m_SlpClient.m_sUserName, "Northwind host import", sFilePath);
                    SlpClient.m_EventLog.LogMessage(sLogMsg);
                    m_SlpClient.WriteServerLog(sLogMsg); // Save to server log file

                    // We will have the same indices for both the the List of field IDs
                    // and the list of records, so that the information can be submitted as is.
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_PLU);
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_DESC);
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_UNIT_PRICE);
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_SALE_MODE);
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_DEPT);
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_POS_FLAG_CODE);
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_ITEM);
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_POS_CODE);
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_BEST_BEFORE);
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_MERCHANDISE_TYPE);
                    // Eleven field IDs in total. For each line, DataAnalysis must add exactly
                    // eleven values in this same order, because the submit pairs values with
                    // fields by position.
                    m_aPluFieldIds.Add(SlpFieldId.SLP_FIELD_ID_LABEL_TYPE);

                    // Get the maximum values from the Setup information. Its PLU fields are made
                    // from the PLU table's definition (MergeFieldDefs), which gives them no limits
                    // (SlpField's 255), so a value is held to its column's type, as the PLU records
                    // take it, and the PLU number to the table's highest record number.
                    for (int j = 0; j < SlpClient.m_Setup.m_aPluFields.m_aFields.Count; j++)
                    {
                        SlpField field = (SlpField)SlpClient.m_Setup.m_aPluFields.m_aFields[j];
                        // A dbShortInt column gives 32767, so a department of "40000" fails in
                        // DataAnalysis. A dbByte column gives 255, and any other type gives
                        // int.MaxValue.
                        int nMaxValue = field.m_nType == dbType.dbByte ? byte.MaxValue : field.m_nType == dbType.dbShortInt ? short.MaxValue : int.MaxValue;
                        switch (field.m_nId)
                        {
                            case SlpFieldId.SLP_FIELD_ID_PLU:
                                // The PLU limit comes from the table's highest record number, not
                                // from the column type. Field IDs outside this switch, such as
                                // DESC, set nothing. A limit whose field is missing from the setup
                                // keeps its earlier value, or 0 on the first file.
                                nMaxPLU = (int)m_SlpClient.GetTable(SlpDataTableId.PLU).MaxRecNo;
                                break;
                            case SlpFieldId.SLP_FIELD_ID_UNIT_PRICE:
                                nMaxUNITPRICE = nMaxValue;
                                break;
                            case SlpFieldId.SLP_FIELD_ID_SALE_MODE:
                                nMaxSALEMODE = nMaxValue;
                                break;
                            case SlpFieldId.SLP_FIELD_ID_DEPT:
                                nMaxDEPT = nMaxValue;
                                break;
                            case SlpFieldId.SLP_FIELD_ID_POS_FLAG_CODE:
                                nMaxPOSFLAGCD = nMaxValue;
                                break;
                            case SlpFieldId.SLP_FIELD_ID_ITEM:
                                nMaxITEM = nMaxValue;
                                break;
                            case SlpFieldId.SLP_FIELD_ID_POS_CODE:
                                nMaxPOSCODE = nMaxValue;
                                break;
                            case SlpFieldId.SLP_FIELD_ID_BEST_BEFORE:
                                nMaxBESTBEFORE = nMaxValue;
                                break;
                        }

                    }

                    // count is the 1-based line number used in error messages. Blank lines are
                    // skipped but still counted, so reported numbers match the file.
                    line = sr.ReadLine();
                    count = 1;
                    while (nErrCode == SlpErrCode.OK && line != null)
                    {
                        if (!string.Empty.Equals(line))
                        {
                            // A bad line only adds a message to aErrorRecords, and reading
                            // continues with the next line.
                            DataAnalysis(line, count, ref aOps, ref aErrorRecords);
                        }
                        line = sr.ReadLine();
                        count++;
                    }

                    // Error lines are logged but do not stop the file's valid lines from being
                    // submitted. They do keep the file from being backed up and deleted further
                    // down.
                    if (aErrorRecords.Count > 0)
                    {
                        SlpClient.m_EventLog.LogMessage(string.Format(ResourceManage.GetString("Import error {0} records."), aErrorRecords.Count));
                        foreach (string sErrMsg in aErrorRecords)
                        {
                            SlpClient.m_EventLog.LogMessage(sErrMsg);
                        }
                    }

                    if (m_aPluRecords.Count > 0)
                    {
                        
                        // aOps holds one entry per record, at the same index as m_aPluRecords. The
                        // call returns the IDs of the records it modified and deleted, which drive
                        // both kinds of scale command.
                        nErrCode = this.m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU,
                            m_aPluFieldIds, m_aPluRecords, null, aOps, progress, out aModifiedRecords,
                            out aDeletedRecords);

                        // Per-record commands for the group of other models. In batch mode
                        // AddScaleCmds adds nothing.
                        AddScaleCmds(SlpDataTableId.PLU, aModifiedRecords, aDeletedRecords, ref ScaleCmdList);

                        nTotalModifiedRecords += aModifiedRecords.Count;
                        nTotalDeletedRecords += aDeletedRecords.Count;

                        if (aModifiedRecords.Count > 0)
                        {
                            // One grouped send for all modified records of this file. The records
                            // it covers travel as the sorted ID list in m_Tag.
                            SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                            cmd.m_bIsSerial = false;
                            aModifiedRecords.Sort();
                            cmd.m_Tag = aModifiedRecords;
                            aScaleCmds1.Add(cmd);
                        }
                        if (aDeletedRecords.Count > 0)
                        {
                            SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.PLU, 1, 1);
                            cmd.m_bIsSerial = false;
                            aDeletedRecords.Sort();
                            cmd.m_Tag = aDeletedRecords;
                            aScaleCmds1.Add(cmd);
                        }
                    }

                    // The submit result is saved before the scale requests overwrite nErrCode, so
                    // a submit failure wins over any scale request error when the final code is
                    // chosen.
                    SlpErrCode nSubmitErrCode = nErrCode;
                    // Scale requests are made only outside batch mode and only once per-record
                    // commands exist. Both command lists grow from the same modified and deleted
                    // IDs.
                    if (!m_SlpClient.IsBatchMode && ScaleCmdList.Count > 0)
                    {
                        //If new models are added the method of determination may need to be changed.
                        if (this.m_aOtherScaleList.Count > 0)
                        {
                            // When any other-model scale is enabled, that group gets the
                            // per-record commands first. The Net4 group is then handled according
                            // to bSplitCmd.
                            nErrCode = this.m_SlpClient.RequestScaleOp(m_aOtherScaleList, ScaleCmdList, out nReqId);
                        }
                        else if (m_aNet4ScaleList.Count > 0)
                        {
                            // When only Net4 scales are enabled, they get the grouped commands
                            // here. No second request follows, because the both-groups check below
                            // fails.
                            nErrCode = this.m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aScaleCmds1, out nReqId);// 4.0 version scale
                        }
                        if (bSplitCmd == false)
                        {
                            //There is a 4.0 version Divide the
                            if (m_aNet4ScaleList.Count > 0 && this.m_aOtherScaleList.Count > 0)
                            {
                                // With both groups present and no split, the grouped request is
                                // sent right away. Its error is kept only if the first request
                                // succeeded, and nReqId ends up holding this second request's ID.
                                SlpErrCode nErrCode2 = this.m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aScaleCmds1, out nReqId);// 4.0 version scale
                                if (nErrCode == SlpErrCode.OK)
                                    nErrCode = nErrCode2;
                            }
                        }
                        else
                        {
                            // In split mode the Net4 scale IDs and grouped commands are not sent.
                            // They are handed back to the caller as copies of the lists, which
                            // later files cannot change. Each file overwrites scalelist and
                            // cmdlist, so the caller sees the values from the last file that got
                            // here.
                            if (m_aOtherScaleList.Count > 0)
                            {
                                scalelist = (ArrayList)m_aNet4ScaleList.Clone();
                                cmdlist = (ArrayList)aScaleCmds1.Clone();
                            }
                        }
                    }
                    
                    // A scale request error is therefore reported only when the submit itself
                    // succeeded.
                    if (nSubmitErrCode != SlpErrCode.OK)
                    {
                        nErrCode = nSubmitErrCode;
                    }
                    // sysDt is never assigned, so null is passed to each log call below.
                    SlpArrayList sysDt = null;
                    string sDbName = "";
                    
                    // For the logs, the database name is the loaded definition's name when there
                    // is one, otherwise the last-used database name.
                    if (m_SlpClient.m_DbDef != null)
                    {
                        sDbName = this.m_SlpClient.m_DbDef.m_sDbName;
                    }
                    else
                    {
                        sDbName = this.m_SlpClient.m_sLastDb;
                    }

                    

                    // The summary log is written only when something was modified and the
                    // text-import summary setting is on.
                    if (aModifiedRecords.Count > 0)
                    {
                        if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary)
                        {
                            this.m_SlpClient.WriteImportSummaryLog(sDbName, this.m_ImportSettings.m_sFilePath, aModifiedRecords.Count, aDeletedRecords.Count, sysDt);
                        }
                    }
                    // The PLU_IMPORT and TEXT_IMPORT_SEND logs each fetch their own log data for
                    // the modified records, and each is controlled by its own setting.
                    if (SlpApp.theApp.theSetup.m_CustLog.m_bPluImport && aModifiedRecords.Count > 0)
                    {
                        ArrayList oData = this.m_SlpClient.GetLogData(aModifiedRecords, sDbName, this.m_ImportSettings.m_sFilePath);

                        //Output Custom Log
                        this.m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, oData, null);
                    }
                    if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend && aModifiedRecords.Count > 0)
                    {
                        ArrayList oData = this.m_SlpClient.GetLogData(aModifiedRecords, sDbName, this.m_ImportSettings.m_sFilePath);

                        //Output Custom Log
                        this.m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND, oData, sysDt);
                    }

                    
                    // A scale-status entry is written for every file, even when nothing changed or
                    // an error occurred.
                    this.m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, sysDt);
                    SlpUtils.RewriteCustomLogLastWriteTime(progress);

                    // nErrCode may hold a scale request error here, so a submitted file whose
                    // scale send failed gets no completion message.
                    if (nErrCode == SlpErrCode.OK)
                    {
                        // Success.
                        // Messages YY:Finish import: [modified count] modified [deleted count] deleted.
                        sLogMsg = ResourceManage.GetString("LogTextImportDone");
                        sLogMsg = String.Format(sLogMsg, nTotalModifiedRecords, nTotalDeletedRecords);
                        SlpClient.m_EventLog.LogMessage(sLogMsg);
                        m_SlpClient.WriteServerLog(sLogMsg); // Save to server log file
                    }

                    //Back up the import file to specified foulder
                    try
                    {
                        // The file is backed up and deleted only when every line parsed and was
                        // submitted. Otherwise
                        // it stays in the folder and matches the pattern again on the next import.
                        if (aErrorRecords.Count == 0 && nSubmitErrCode == SlpErrCode.OK)
                        {
                            // The lite version backs up beside the executable; otherwise the file
                            // goes under the configured backup folder.
                            string sImportedBakDir = String.Empty;
                            if (SlpApp.theApp.m_bIsLiteVersion == true)
                            {
                                sImportedBakDir = Path.GetDirectoryName(Application.ExecutablePath) + "\\Backup\\ImportedFile";
                            }
                            else
                            {
                                sImportedBakDir = SlpApp.theApp.theSetup.m_GeneralSettings.m_sBackupDir + Path.DirectorySeparatorChar + "ImportedFile";
                            }

                            if (!Directory.Exists(sImportedBakDir))
                            {
                                Directory.CreateDirectory(sImportedBakDir);
                            }

                            // The backup name is the original name plus today's date as yyyyMMdd.
                            // Overwriting is allowed, so a file with the same name imported twice
                            // in one day keeps only the later copy.
                            string sFileName = String.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(sFilePath), DateTime.Now.ToString("yyyyMMdd"), Path.GetExtension(sFilePath));
                            string sFilePathWithName = Path.Combine(sImportedBakDir, sFileName);

                            SlpClient.m_EventLog.LogMessage(String.Format(@"Back up the import file. ({0})", sFilePathWithName));
                            File.Copy(sFilePath, sFilePathWithName, true);
                            // The original is deleted only when the backup copy is confirmed to
                            // exist.
                            if (File.Exists(sFilePathWithName))
                            {
                                // The reader and stream are closed first because the file is still
                                // open without delete sharing. Closing them again in the finally
                                // block does no harm.
                                if (sr != null)
                                {
                                    sr.Close();
                                }

                                if (fs != null)
                                {
                                    fs.Close();
                                }

                                // Delete the imported file
                                SlpUtils.DeleteFile(sFilePath);

                                sLogMsg = string.Format(@"[{0}] has been deleted when import file is completed!", sFilePath);
                                SlpClient.m_EventLog.LogMessage(sLogMsg);
                                m_SlpClient.WriteServerLog(sLogMsg); // Save to server log file
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A backup or delete failure is only recorded in m_sErrorMsg. It does not
                        // change nErrCode or stop the next file.
                        this.m_sErrorMsg = ex.Message;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception that escapes the file loop ends the whole import. A code that is
                // already set is kept; otherwise FileNotExist is reported, whatever the cause.
                if (nErrCode == SlpErrCode.OK)
                {
                    nErrCode = SlpErrCode.FileNotExist;
                }
                SlpClient.m_EventLog.LogException(exception);
                this.m_sErrorMsg = exception.Message;
            }
            finally
            {
                // Closes whatever stream the last opened file left open.
                if (sr != null)
                {
                    sr.Close();
                }

                if (fs != null)
                {
                    fs.Close();
                }
            }

            // One abort message per call, written after all files, carrying the final code.
            if (nErrCode != SlpErrCode.OK)
            {
                // Messages YY:Abort import: [error code]
                sLogMsg = ResourceManage.GetString("LogTextImportError");
                sLogMsg = String.Format(sLogMsg, SlpUtils.GetErrorMessage(nErrCode));
                SlpClient.m_EventLog.LogMessage(sLogMsg);
                m_SlpClient.WriteServerLog(sLogMsg); // Save to server log file
            }

            return nErrCode;
        }

        /// <summary>
        /// Record the data added to the tag value 
        /// </summary>
        /// <param name="nTableId"></param>
        /// <param name="aModifiedRecords"></param>
        /// <param name="aDeletedRecords"></param>
        /// <param name="aScaleCmds"></param>
        private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords,
            ref ArrayList aScaleCmds)
        {
            // In the shown code this method returns OK on every path, and DoImport does not read
            // the result.
            SlpErrCode nErrCode = SlpErrCode.OK;
            if (m_SlpClient.IsBatchMode)
            {
                return nErrCode;
            }

            SlpScaleCmd cmd;
            // Deletes are added first, then sends, each covering a single record with start and
            // end both set to its ID. For example, modified {5, 9} and deleted {7} give delete
            // 7–7, send 5–5 and send 9–9.
            foreach (Int64 nRecordId in aDeletedRecords)
            {
                cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, nRecordId, nRecordId);
                aScaleCmds.Add(cmd);
            }

            foreach (Int64 nRecordId in aModifiedRecords)
            {
                cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, nRecordId, nRecordId);
                aScaleCmds.Add(cmd);
            }

            return nErrCode;
        }

        /// <summary>
        /// Analysis data to be imported
        /// </summary>
        ///<param name="sLine">Data line</param>
        ///<param name="nCount">Line count</param>
        /// <param name="aOps">Record modification will choose to add or modify the list</param>
        /// <param name="aErrorRecords">If there are any analysis mistakes, placed in the list</param>
        public void DataAnalysis(string sLine, int nCount, ref ArrayList aOps, ref ArrayList aErrorRecords)
        {
            // The split on '|' has no quoting, so a description containing '|' shifts every later
            // field. Only fields 0 and 1 and 3 to 9 are read; field 2 and anything after field 9
            // are ignored.
            string[] lines = sLine.Split('|');

            string aPLU = null;
            string aItemDes = null;
            string aUnitPrice = null;
            string aSaleMode = null;
            string aDept = null;
            string aTaxStatus = null;
            string sComment = null;
            string sLabelCode = null;
            string sLabelType = null;

            int nLoop;
            var nIndex = 0;

            try
            {
                // A line with fewer than ten fields is rejected and reported through the generic
                // catch as "Exception error".
                if (lines.Length < 10)
                {
                    throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
                }

                for (nIndex = 0; nIndex < 10; nIndex++)
                {
                    switch (nIndex)
                    {
                        case 0:
                            {
                                // Split never yields null elements, so this test always passes. An
                                // empty field is rejected by TryParse instead.
                                if (lines[nIndex] != null)
                                {
                                    aPLU = lines[nIndex];

                                    // Any int up to the limit is accepted. For example, with a
                                    // highest record number of 999999, "1000000" is rejected.
                                    if (!int.TryParse(aPLU, out nLoop) || Convert.ToInt32(aPLU) > this.nMaxPLU)
                                    {
                                        throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
                                    }
                                }

                                break;
                            }
                        case 1:
                            {
                                aItemDes = lines[nIndex];
                                break;
                            }
                        case 3:
                            {
                                if (lines[nIndex] != null)
                                {
                                    aUnitPrice = lines[nIndex];
                                    // With an int column the limit 2147483647 has 10 digits, so
                                    // only prices longer than 10 characters are cut, keeping their
                                    // last six: "000000001250" becomes "001250", which is 1250.
                                    // With a short column (32767, 5 digits), "123456" is cut to
                                    // itself and then rejected by the range check.
                                    if (aUnitPrice.Length > nMaxUNITPRICE.ToString().Length)
                                    {
                                        aUnitPrice = aUnitPrice.Substring(aUnitPrice.Length - 6, 6);
                                    }
                                    if (!int.TryParse(aUnitPrice, out nLoop) || Convert.ToInt32(aUnitPrice) > nMaxUNITPRICE)
                                    {
                                        throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
                                    }
                                }
                                break;
                            }
                        case 4:
                            {
                                if (lines[nIndex] != null)
                                {
                                    aSaleMode = lines[nIndex];
                                    // The length bound comes from the digit count of nMaxSALEMODE.
                                    // The value must also be at most 7, whatever the column type.
                                    if (aSaleMode.Length > nMaxSALEMODE.ToString().Length
                                        || !int.TryParse(aSaleMode, out nLoop)
                                        || Convert.ToInt32(aSaleMode) > 7)
                                    {
                                        throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
                                    }
                                }
                                break;
                            }
                        case 5:
                            {
                                if (lines[nIndex] != null)
                                {
                                    aDept = lines[nIndex];
                                    if (!int.TryParse(aDept, out nLoop) || Convert.ToInt32(aDept) > this.nMaxDEPT)
                                    {
                                        throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
                                    }
                                }
                                break;
                            }
                        case 6:
                            {
                                if (lines[nIndex] != null)
                                {

                                    aTaxStatus = lines[nIndex];
                                    if (!int.TryParse(aTaxStatus, out nLoop) || Convert.ToInt32(aTaxStatus) > this.nMaxPOSFLAGCD)
                                    {
                                        throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
                                    }
                                }
                                break;
                            }
                        case 7:
                            {
                                if (lines[nIndex] != null)
                                {

                                    sComment = lines[nIndex];
                                    if (!int.TryParse(sComment, out nLoop) || Convert.ToInt32(sComment) > this.nMaxITEM)
                                    {
                                        throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
                                    }
                                }
                                break;
                            }
                        case 8:
                            {
                                sLabelCode = lines[nIndex];
                                // The label code is only length-checked here, up to three
                                // characters. Whether it is numeric is checked further down, where
                                // a non-numeric code ends in the FormatException catch.
                                if (sLabelCode.Length > 3)
                                {
                                    throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
                                }
                                break;
                            }
                        case 9:
                            {
                                sLabelType = lines[nIndex];
                                // The label type's content is never parsed. Only whether it is
                                // blank matters further down.
                                if (sLabelType.Length > 3)
                                {
                                    throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
                                }
                                break;
                            }
                    }

                }



                // Values are added in the order of m_aPluFieldIds. The record is stored only after
                // every step succeeds, so a bad line adds nothing to m_aPluRecords or aOps and the
                // two lists stay aligned.
                ArrayList aPluRecord = new ArrayList();
                aPluRecord.Add(Convert.ToInt32(aPLU));
                // The default PLU font prefix is put in front of the description text.
                aPluRecord.Add(SlpUtils.GetDefaultPluFont() + aItemDes);

                if (aUnitPrice.Trim() != "")
                {
                    aPluRecord.Add(Convert.ToInt32(aUnitPrice));
                }
                else
                {
                    aPluRecord.Add(0);
                }

                // Sale mode "2" is stored as 4; "0", "1" and "3" to "7" are stored as 1.
                if (Convert.ToInt32(aSaleMode) == 2)//2 is normal, 4 is 100 %
                {
                    aPluRecord.Add(4);

                }
                else
                {
                    aPluRecord.Add(1);
                }

                aPluRecord.Add(Convert.ToInt32(aDept));
                aPluRecord.Add(Convert.ToInt32(aTaxStatus));
                // The comment number fills two consecutive slots, the ITEM and POS_CODE positions
                // of the field list.
                aPluRecord.Add(Convert.ToInt32(sComment));
                aPluRecord.Add(Convert.ToInt32(sComment));

                // These two values fill the ninth and tenth slots. A blank code gives 0 and 1; a
                // code such as "12" gives 12 and 2.
                if (string.IsNullOrWhiteSpace(sLabelCode))
                {
                    aPluRecord.Add(Convert.ToInt32(0));
                    aPluRecord.Add(Convert.ToInt32(1));
                }
                else
                {
                    if (!int.TryParse(sLabelCode, out nLoop))
                    {
                        throw new FormatException(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError));
                    }

                    aPluRecord.Add(Convert.ToInt32(sLabelCode));
                    aPluRecord.Add(Convert.ToInt32(2));
                }

                // The eleventh slot is 1 for a blank label type and 2 otherwise, so "A" gives 2.
                if (string.IsNullOrWhiteSpace(sLabelType))
                {
                    aPluRecord.Add(Convert.ToInt32(1));
                }
                else
                {
                    aPluRecord.Add(Convert.ToInt32(2));
                }

                m_aPluRecords.Add(aPluRecord);
                // Every record is submitted with an Update op, at the same index as its record.
                aOps.Add(DataOpType.Update); //always modify
           
            }
            catch (ArgumentOutOfRangeException)
            {
                // Each message carries the 1-based line number and the raw line, indented by two
                // spaces under the error count. This catch is reached, for example, with a byte
                // price column (limit 255, 3 digits): the price "1234" is longer than 3
                // characters, so the cut starts at index -2.
                aErrorRecords.Add("  " + string.Format("Analysis error(line:{0}) {1}", nCount.ToString(), sLine));
            }
            catch (FormatException)
            {
                // Only the label-code check throws FormatException. The other field checks throw a
                // plain Exception and land in the next catch.
                aErrorRecords.Add("  " + string.Format("Numeric conversion error(line:{0}) {1}", nCount.ToString(), sLine));
            }
            catch (Exception ex)
            {
                // Takes the field-check failures, whose message is the text for TextFormatError,
                // along with any other unexpected error on the line.
                aErrorRecords.Add("  " + string.Format("Exception error:{0}(line:{1}) {2}", ex.Message, nCount.ToString(), sLine));
            }
        }
    }
}
