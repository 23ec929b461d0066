/*
 * Imports a pipe-separated text file that updates existing PLU records matched by position code,
 * then pushes the changes to scales. Each matched PLU gets a rewritten second description line, a
 * label format and an optional extra message. DoImport reads the lines and builds PLU and message
 * update rows in the shared field lists. It submits them through the client and turns the changed
 * and deleted record ids into per-record commands (AddScaleCmds) and bulk table commands.
 * GetScaleList sorts enabled scales into two lists that decide which kind of command each scale
 * receives. GetNewDesc, with SplitDescript and SplitSubString, breaks the stored description on
 * literal marker text so that only its first line is kept ahead of the imported text.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
    public class HostImpArgentinaPelsanix
    {
        /// <summary>
        /// Client used for the table lookup, record submits, scale requests and logging; DoImport
        /// dereferences it without a null check, so it must be set before the call.
        /// </summary>
        public SlpClient m_SlpClient;
        /// <summary>
        /// Supplies the import file path; when null, DoImport returns SetupLoadError before opening
        /// anything.
        /// </summary>
        public SlpSetupImport m_ImportSettings;
        /// <summary>
        /// Receives the message of the exception caught in DoImport; a run that raises no exception
        /// leaves it unchanged.
        /// </summary>
        public string m_sErrorMsg = "";

        /// <summary>
        /// Column ids for PLU update rows; each row in m_aPluRecords lists its values in this same
        /// order: number, flag code, position code, description, label format, extra message.
        /// </summary>
        ArrayList m_aPluFieldIds = new ArrayList();
        /// <summary>
        /// One update row per matched input line, paired by position with the entries of
        /// aDataOpTypes in DoImport.
        /// </summary>
        ArrayList m_aPluRecords = new ArrayList();
        /// <summary>
        /// Column ids for message rows: message number, then text.
        /// </summary>
        ArrayList m_aMsgFieldIds = new ArrayList();
        ArrayList m_aMsgRecords = new ArrayList();
        /// <summary>
        /// Ids of enabled scales whose model is in the set checked by GetScaleList; they receive
        /// the bulk table commands that carry sorted id lists.
        /// </summary>
        ArrayList m_aNet4ScaleList = new ArrayList();
        /// <summary>
        /// Ids of every other enabled scale; they receive one command per changed record.
        /// </summary>
        ArrayList m_aOtherScaleList = new ArrayList();

        public HostImpArgentinaPelsanix()
        {
        }

        /// <summary>
        /// Walks the configured scale definitions, skips disabled ones and appends each id to one
        /// of the two scale lists by model; the lists are appended to, not reset.
        /// </summary>
        private void GetScaleList()
        {
            for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                SlpScaleDef scaleDef = (SlpScaleDef)(SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i]);
                if (!scaleDef.m_bIsEnabled)
                {
                    continue;
                }
                if (scaleDef.m_nModel == SlpScaleModel.D102 || scaleDef.m_nModel == SlpScaleModel.D100e || scaleDef.m_nModel == SlpScaleModel.D100 || scaleDef.m_nModel == SlpScaleModel.D98 || scaleDef.m_nModel == SlpScaleModel.D200)
                {
                    m_aNet4ScaleList.Add(scaleDef.m_nId);
                }
                else
                {
                    m_aOtherScaleList.Add(scaleDef.m_nId);
                }
            }
        }

        /// <summary>
        /// Returns OK or the error that ended the run; nReqId stays -1 unless a scale request is
        /// made. With bSplitCmd set and scales in the per-record list, the bulk request is not sent
        /// here but handed back through scalelist and cmdlist for the caller to issue.
        /// </summary>
        public SlpErrCode DoImport(out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist)
        {
            SlpErrCode err = SlpErrCode.OK;
            FileStream file = null;
            StreamReader reader = null;
            string sLine;
            string sMsg;
            int nCount = 0;

            ArrayList aPluModified = new ArrayList();
            ArrayList aPluDeleted = new ArrayList();
            ArrayList aPluScaleCmds = new ArrayList();
            ArrayList aMsgModified = new ArrayList();
            ArrayList aMsgDeleted = new ArrayList();
            ArrayList aDataOpTypes = new ArrayList();
            ArrayList aUpLoadDelatailList = new ArrayList();

            GetScaleList();
            scalelist = new ArrayList();
            cmdlist = new ArrayList();

            nReqId = -1;

            if (m_ImportSettings == null)
            {
                return SlpErrCode.SetupLoadError;
            }

            // Both early returns happen before the try, so they skip the error log written at the
            // end.
            if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
            {
                return SlpErrCode.OperationNotSupported;
            }

            try
            {
                // A missing file sets TextFormatError before throwing; the catch keeps this code
                // because err is no longer OK.
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    err = SlpErrCode.TextFormatError;
                    throw new Exception(SlpUtils.GetErrorMessage(err));
                }

                file = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The text encoding follows the configured country version.
                Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                reader = new StreamReader(file, encoding);

                sMsg = ResourceManage.GetString("LogTextImport");
                sMsg = String.Format(sMsg, m_SlpClient.m_sUserName, "CRRFRAR host import", m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sMsg);
                m_SlpClient.WriteServerLog(sMsg);

                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.PLUNO);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.POSFLAGCD);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.POSCODE);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.DESCRIPTION);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.LABFMT1);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.EXTRAMSG1);
                m_aMsgFieldIds.Add((Int32)SlpApp.MSG_FIELDS.MESSAGE_NO);
                m_aMsgFieldIds.Add((Int32)SlpApp.MSG_FIELDS.DESCRIPTION);
                ArrayList updateRecord;
                ArrayList updateRecord2;

                DataTable dt;
                // Snapshot of the PLU table used to find the existing record for each input
                // position code.
                m_SlpClient.GetTable(SlpDataTableId.PLU).Get(out dt);

                string seplin = "|";


                sLine = reader.ReadLine();


                while (err == SlpErrCode.OK && sLine != null)
                {
                    // Field 0 holds a two-digit flag code followed by a ten-character position
                    // code, field 1 the new description line, field 2 the label format and field 3
                    // the extra message text. For example "2100001234567" gives flag 21 and
                    // position code 0000123456. A field 0 shorter than 12 characters or a line
                    // with fewer than four fields throws, which ends the import before any submit.
                    string[] arrValue = sLine.Split(seplin.ToCharArray());
                    // Single quotes are doubled so the code stays a valid string literal in the
                    // DataTable filter.
                    string sPosCode = string.Format("PosCode = '{0}'", arrValue[0].Substring(2, 10).Replace("'", "''"));
                    DataRow[] rows = dt.Select(sPosCode);
                    // Lines whose position code matches no PLU are skipped; when several rows
                    // share the code only the first is used.
                    if (rows.Length > 0)
                    {
                        // update DT_PLU
                        updateRecord = new ArrayList();
                        // Column 0 of the matched row is read as the PLU number.
                        updateRecord.Add(Convert.ToInt32(rows[0][0].ToString()));
                        updateRecord.Add(Convert.ToInt32(arrValue[0].Substring(0, 2)));
                        updateRecord.Add(arrValue[0].Substring(2, 10));
                        // Column 94 is read as the stored description; GetNewDesc keeps its first
                        // line and puts the imported text after it.
                        updateRecord.Add(GetNewDesc(rows[0][94].ToString(), arrValue[1].Trim()));
                        // An empty label format field is sent as 0.
                        if (arrValue[2] == null || arrValue[2] == "")
                        {
                            updateRecord.Add(0);
                        }
                        else
                        {
                            updateRecord.Add(Convert.ToInt32(arrValue[2]));
                        }
                        // A non-blank message field links the PLU to a message numbered like the
                        // PLU itself; otherwise the value already in column 74 is sent back
                        // unchanged.
                        if (arrValue[3].Trim() != "")
                        {
                            updateRecord.Add(Convert.ToInt32(rows[0][0].ToString()));
                        }
                        else
                        {
                            updateRecord.Add(Convert.ToInt32(rows[0][74].ToString()));
                        }
                        m_aPluRecords.Add(updateRecord);
                        // update DT_MSG
                        if (arrValue[3].Trim() != "")
                        {
                            // The message row reuses the PLU number as its message number and puts
                            // the default font code for the message table in front of the text.
                            updateRecord2 = new ArrayList();
                            updateRecord2.Add(Convert.ToInt32(rows[0][0].ToString()));
                            updateRecord2.Add(SlpUtils.GetDefaultMsgFont(SlpDataTableId.ExtraMsg1) + arrValue[3].Trim());
                            m_aMsgRecords.Add(updateRecord2);
                        }
                        // One Update op per PLU row keeps this list aligned with m_aPluRecords.
                        aDataOpTypes.Add(DataOpType.Update);
                    }
                    sLine = reader.ReadLine();
                }

                // Messages are submitted before PLUs, so the message ids the PLUs point to already
                // exist. A failed submit ends the import with its error.
                if (m_aMsgRecords.Count > 0)
                {
                    err = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.ExtraMsg1, m_aMsgFieldIds, m_aMsgRecords, null, null, progress, out aMsgModified, out aMsgDeleted);
                    if (err != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(err)); }
                    // Per-record message commands go into the shared list ahead of the PLU
                    // commands added below.
                    AddScaleCmds(SlpDataTableId.ExtraMsg1, aMsgModified, aMsgDeleted, ref aUpLoadDelatailList);
                    if (aMsgModified.Count > 0)
                    {
                        // Bulk command for the message table with the sorted changed ids in m_Tag;
                        // every bulk command built here uses the same 1, 1 range arguments.
                        SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.ExtraMsg1, 1, 1);
                        cmd.m_bIsSerial = false;
                        aMsgModified.Sort();
                        cmd.m_Tag = aMsgModified;
                        aPluScaleCmds.Add(cmd);

                    }
                    if (aMsgDeleted.Count > 0)
                    {
                        SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.ExtraMsg1, 1, 1);
                        cmd.m_bIsSerial = false;
                        aMsgDeleted.Sort();
                        cmd.m_Tag = aMsgDeleted;
                        aPluScaleCmds.Add(cmd);
                    }
                    // nCount sums changed messages and changed PLUs; deletions are not counted.
                    nCount += aMsgModified.Count;
                }

                if (m_aPluRecords.Count > 0)
                {
                    // aDataOpTypes is passed only for PLUs, marking every row as an update.
                    err = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, m_aPluFieldIds, m_aPluRecords, null, aDataOpTypes, progress, out aPluModified, out aPluDeleted);
                    if (err != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(err)); }
                    AddScaleCmds(SlpDataTableId.PLU, aPluModified, aPluDeleted, ref aUpLoadDelatailList);
                    nCount += aPluModified.Count;

                    if (aPluModified.Count > 0)
                    {
                        SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                        cmd.m_bIsSerial = false;
                        aPluModified.Sort();
                        cmd.m_Tag = aPluModified;
                        aPluScaleCmds.Add(cmd);
                    }
                    if (aPluDeleted.Count > 0)
                    {
                        SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.PLU, 1, 1);
                        cmd.m_bIsSerial = false;
                        aPluDeleted.Sort();
                        cmd.m_Tag = aPluDeleted;
                        aPluScaleCmds.Add(cmd);
                    }
                }

                // Scales outside the net list get per-record commands. Net models get the bulk
                // commands. When both kinds exist, the net request runs second and its request id
                // replaces the first; its error replaces only a success.
                if (m_SlpClient.IsBatchMode == false && aUpLoadDelatailList.Count > 0)
                {
                    if (m_aOtherScaleList.Count > 0)
                    {
                        err = m_SlpClient.RequestScaleOp(m_aOtherScaleList, aUpLoadDelatailList, out nReqId);
                    }
                    else if (m_aNet4ScaleList.Count > 0)
                    {
                        err = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aPluScaleCmds, out nReqId);
                    }

                    // Without splitting, scales in the bulk list are also served here when both
                    // lists are non-empty; with only bulk-list scales they were already served
                    // just above.
                    if (bSplitCmd == false)
                    {
                        if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
                        {
                            SlpErrCode err2 = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aPluScaleCmds, out nReqId);
                            if (err == SlpErrCode.OK)
                                err = err2;
                        }
                    }
                    else
                    {
                        // With splitting, the bulk request is left to the caller through copies of
                        // the list and commands; when only bulk-list scales exist the request
                        // above was already sent and the out lists stay empty.
                        if (m_aOtherScaleList.Count > 0)
                        {
                            scalelist = (ArrayList)m_aNet4ScaleList.Clone();
                            cmdlist = (ArrayList)aPluScaleCmds.Clone();
                        }
                    }
                }

                SlpArrayList aScales = null;
                // The scale status list feeds the summary and send logs and the final status
                // entry.
                m_SlpClient.GetScaleStatusList(out aScales);

                string sDbName = "";
                // The database name for the logs comes from the current definition, falling back
                // to the last used database.
                if (m_SlpClient.m_DbDef != null)
                {
                    sDbName = m_SlpClient.m_DbDef.m_sDbName;
                }
                else
                {
                    sDbName = m_SlpClient.m_sLastDb;
                }

                // Summaries are written separately for messages and PLUs, each only when that
                // table had changed records.
                if (aMsgModified.Count > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary == true)
                {
                    m_SlpClient.WriteImportSummaryLog(sDbName, m_ImportSettings.m_sFilePath, aMsgModified.Count, aMsgDeleted.Count, aScales);
                }

                if (aPluModified.Count > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary == true)
                {
                    m_SlpClient.WriteImportSummaryLog(sDbName, m_ImportSettings.m_sFilePath, aPluModified.Count, aPluDeleted.Count, aScales);
                }

                if (SlpApp.theApp.theSetup.m_CustLog.m_bPluImport == true && aPluModified.Count > 0)
                {
                    ArrayList aLogData = m_SlpClient.GetLogData(aPluModified, sDbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, aLogData, null);
                }

                if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend == true && aMsgModified.Count > 0)
                {
                    ArrayList aLogData = m_SlpClient.GetLogData(aMsgModified, sDbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND, aLogData, aScales);
                }

                if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend == true && aPluModified.Count > 0)
                {
                    ArrayList aLogData = m_SlpClient.GetLogData(aPluModified, sDbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND, aLogData, aScales);
                }

                // The status entry is written on every run that reaches this point, even when
                // nothing changed.
                m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, aScales);

                SlpUtils.RewriteCustomLogLastWriteTime(progress);

                // The done message is logged only when the submits and scale requests all returned
                // OK; its second format argument is always 0.
                if (err == SlpErrCode.OK)
                {
                    sMsg = ResourceManage.GetString("LogTextImportDone");
                    sMsg = String.Format(sMsg, nCount, 0);
                    SlpClient.m_EventLog.LogMessage(sMsg);
                    m_SlpClient.WriteServerLog(sMsg);
                }
            }
            catch (Exception e)
            {
                // Errors set before the throw are kept; any other exception, such as a parse or
                // index failure on an input line, becomes SetupLoadError.
                if (err == SlpErrCode.OK)
                {
                    err = SlpErrCode.SetupLoadError;
                }
                SlpClient.m_EventLog.LogException(e);
                m_sErrorMsg = e.Message;
            }
            finally
            {
                // Closing in finally releases the file on every path out of the try.
                if (reader != null)
                {
                    reader.Close();
                }

                if (file != null)
                {
                    file.Close();
                }
            }

            if (err != SlpErrCode.OK)
            {
                sMsg = ResourceManage.GetString("LogTextImportError");
                sMsg = String.Format(sMsg, SlpUtils.GetErrorMessage(err));
                SlpClient.m_EventLog.LogMessage(sMsg);
                m_SlpClient.WriteServerLog(sMsg);
            }
            return err;
            
        }

        /// <summary>
        /// Keeps the first entry SplitDescript returns, or appends an empty line in the default
        /// font picked with index 0 when it returns none. It then appends the imported text in the
        /// font picked with index 1. The bold array holds a single true when PLU text defaults to
        /// bold, otherwise null.
        /// </summary>
        private string GetNewDesc(string sOldDesc, string sDesc2)
        {
            string sNewDesc = "";

            int nDefaultLabelWidth = SlpClient.m_Setup.m_LabelSizeSettings.GetDefaultLabelWidth(1, -1);

            bool[] aIsBold;
            if (SlpApp.theApp.theSetup.m_ScaleFontSettings.m_bPluDefaultBold == true)
            {
                aIsBold = new bool[1];
                aIsBold[0] = true;
            }
            else
            {
                aIsBold = null;
            }

            ArrayList arrayList = new ArrayList();
            // A stored description with no \x0d marker yields no entries, so its text is replaced
            // by the empty placeholder line.
            SplitDescript(ref arrayList, sOldDesc);

            if (arrayList.Count > 0)
            {
                sNewDesc += arrayList[0].ToString();
            }
            else
            {
                sNewDesc = SlpDescTextUtils.AppendDescLine(sNewDesc, "", 
                SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0, -1),
                aIsBold,
                nDefaultLabelWidth);
            }

            sNewDesc = SlpDescTextUtils.AppendDescLine(sNewDesc, sDesc2.Trim(), 
                SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 1, -1),
                aIsBold,
                nDefaultLabelWidth);

            return sNewDesc;
        }

        /// <summary>
        /// Splits text on the literal four-character marker \x0d, each entry starting with that
        /// marker; a part that also holds the \x14 marker is split further by SplitSubString. For
        /// example "\x0dABC\x0dDEF" gives "\x0dABC" and "\x0dDEF", and text before the first marker
        /// gets a marker put in front. Nothing is added when the input has no \x0d marker.
        /// </summary>
        private void SplitDescript(ref ArrayList arrayList, string svalue)
        {
            string result = svalue;

            if (svalue != "")
            {
                int i = svalue.IndexOf("\\x0d");

                while (i != -1)
                {
                    string sCarp = "";
                    string sTmp = "";


                    // Three markers in a row add an entry of just two markers and consume the
                    // first two, so a blank line is kept.
                    if (result.IndexOf("\\x0d\\x0d") == 0 && result.Substring(8).IndexOf("\\x0d") == 0)
                    {
                        arrayList.Add("\\x0d\\x0d");
                        result = result.Substring(8);
                    }

                    // A single leading marker is dropped; a second one right after it is
                    // remembered in sCarp and put back in front of the next entry.
                    if (result.IndexOf("\\x0d") == 0)
                    {
                        result = result.Substring(4);
                    }


                    if (result.IndexOf("\\x0d") == 0)
                    {
                        sCarp = "\\x0d";
                        result = result.Substring(4);
                    }

                    // Text up to the next marker becomes an entry, and result resumes at that
                    // marker for the next pass.
                    if (result.IndexOf("\\x0d") > 0)
                    {
                        sTmp = result.Substring(0, result.IndexOf("\\x0d"));

                        if (sTmp.IndexOf("\\x14") >=0 )
                        {
                            SplitSubString(ref arrayList, sTmp,  "\\x0d" + sCarp);
                        }
                        else
                        {
                            arrayList.Add("\\x0d" + sCarp + sTmp);
                        }

                        result = result.Substring(result.IndexOf("\\x0d"));
                    }
                    else if (result.IndexOf("\\x0d") < 0)
                    {
                        // With no marker left the rest is the last entry; result is unchanged, so
                        // the loop test ends the loop.
                        sTmp = result;

                        if (sTmp.IndexOf("\\x14") >= 0)
                        {
                            SplitSubString(ref arrayList, sTmp, "\\x0d" + sCarp);
                        }
                        else
                        {
                            arrayList.Add("\\x0d" + sCarp + sTmp);
                        }
                    }
                    else
                    {
                        // A marker still at position 0 is skipped so the loop advances.
                        result = result.Substring(4);
                    }

                    i = result.IndexOf("\\x0d");
                }

                
            }

        }

        /// <summary>
        /// Splits on the literal \x14 marker: the first piece gets sAdd in front, and each later
        /// piece, including the final remainder, gets the marker back in front. For example
        /// "A\x14B" with sAdd \x0d gives "\x0dA" and "\x14B"; a leading marker gives an entry that
        /// is just sAdd.
        /// </summary>
        private void SplitSubString(ref ArrayList arrayList, string sline, string sAdd)
        {
            string sMoji = sline;
            bool bFirst = true;

            while (sMoji.IndexOf("\\x14") != -1)
            {
                string sOut = sMoji.Substring(0, sMoji.IndexOf("\\x14"));

                if (bFirst == true)
                {
                    arrayList.Add(sAdd + sOut);
                    bFirst = false;
                }
                else
                {
                    arrayList.Add("\\x14" + sOut);
                }
                // Skips past the four-character marker.
                sMoji = sMoji.Substring(sMoji.IndexOf("\\x14") + 4);
            }
            arrayList.Add("\\x14" + sMoji);
        }

        /// <summary>
        /// Appends one command per record, deletions first and then sends, each covering the single
        /// id range nIndex to nIndex; in batch mode nothing is added. Every path shown returns OK.
        /// </summary>
        private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds)
        {
            SlpErrCode err = SlpErrCode.OK;

            if (m_SlpClient.IsBatchMode == true)
            {
                return err;
            }

            foreach (long nIndex in aDeletedRecords)
            {
                SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, nIndex, nIndex);
                aScaleCmds.Add(cmd);
            }

            foreach (long nIndex in aModifiedRecords)
            {
                SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, nIndex, nIndex);
                aScaleCmds.Add(cmd);
            }

            return err;
        }
    }
}
