/*
 * Imports a fixed-width host text file of PLU delete and add lines into the SLP database, then
 * tells the enabled scales about the changes. DoImport reads each line and sends 'D' lines to
 * ReadPluDelete and 'M' lines to ReadPluAdd. Those fill the instance's PLU field-id and record
 * lists through ReadVal, ReadPluName and ReadExtraMsg, and ReadExtraMsg queues any new message
 * text through NewExtraMessage. Messages are submitted before PLUs. AddScaleCmds then builds one
 * command per changed record for ordinary scales, while Net4-family scales get one bulk send per
 * table. The instance lists are only appended to, never cleared.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.ServiceProcess;
using System.Collections;
using System.Text;
using System.IO;


using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
    public class HostImpGalveNex
    {
        /// <summary>
        /// Must be set before DoImport, which calls into it without a null check.
        /// </summary>
        public SlpClient m_SlpClient = null;
        /// <summary>
        /// Supplies the file path; DoImport returns NoSetupData while this is null.
        /// </summary>
        public SlpSetupImport m_ImportSettings = null;
        /// <summary>
        /// Holds the message of the exception caught in DoImport, for the caller to show.
        /// </summary>
        public string m_sErrorMsg = "";
        /// <summary>
        /// Filled by DoImport with MESSAGE_NO then DESCRIPTION, so each message record is [number,
        /// font-prefixed text] in that order.
        /// </summary>
        private ArrayList m_aMsgFieldIds = new ArrayList();
        private ArrayList m_aMsgRecords = new ArrayList();
        /// <summary>
        /// The first record read fixes these ids and their order (see ReadVal); every PLU record's
        /// values follow that order.
        /// </summary>
        private ArrayList m_aPluFieldIds = new ArrayList();
        private ArrayList m_aPluRecords = new ArrayList();
        /// <summary>
        /// Ids of enabled scales, split by GetScaleList into Net4-family models and all others.
        /// </summary>
        private ArrayList m_aNet4ScaleList = new ArrayList();
        private ArrayList m_aOtherScaleList = new ArrayList();

        public HostImpGalveNex()
        {
        }

        /// <summary>
        /// Only enabled scales are listed; the five XC Net4 models go to the Net4 list and every
        /// other model to the other list.
        /// </summary>
        private void GetScaleList()
        {
            for (int ix = 0; ix < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; ix++)
            {
                SlpScaleDef ScaleDef = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[ix];
                if (ScaleDef.m_bIsEnabled)
                {
                    if (ScaleDef.m_nModel == SlpScaleModel.XC_Net4 || ScaleDef.m_nModel == SlpScaleModel.XC_Net4V3 || ScaleDef.m_nModel == SlpScaleModel.XC_W7_Net4V4 || ScaleDef.m_nModel == SlpScaleModel.XC_W7_Net4V5 || ScaleDef.m_nModel == SlpScaleModel.XC_W7_Net4V6)
                        m_aNet4ScaleList.Add(ScaleDef.m_nId);
                    else
                        m_aOtherScaleList.Add(ScaleDef.m_nId);
                }
            }
        }

        /// <summary>
        /// nReqId stays -1 unless a scale request is made. scalelist and cmdlist stay empty unless
        /// bSplitCmd is set and non-Net4 scales exist; in that case they carry the Net4 request for
        /// the caller to make.
        /// </summary>
        public SlpErrCode DoImport(out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist)
        {
            SlpErrCode nReturn = SlpErrCode.OK;
            FileStream objStream = null;
            StreamReader objSReader = null;
            string sRecord;
            string sTitle;
            int nNumRecs = 0;

            scalelist = new ArrayList();
            cmdlist = new ArrayList();
            m_aMsgFieldIds.Add((int)SlpApp.MSG_FIELDS.MESSAGE_NO);
            m_aMsgFieldIds.Add((int)SlpApp.MSG_FIELDS.DESCRIPTION);

            ArrayList aModifiedRecords = new ArrayList();
            ArrayList aDeletedRecords = new ArrayList();
            ArrayList cmdlist2 = new ArrayList();
            ArrayList nPluOps = new ArrayList();
            nReqId = -1;
            ArrayList aNet4Cmds = new ArrayList();

            // Runs before the setup checks, so the scale lists are filled even when DoImport
            // returns early.
            GetScaleList();

            if (m_ImportSettings == null)
            {
                return SlpErrCode.NoSetupData;
            }

            if (m_SlpClient.IsOperationSupported(SlpOperationId.HostImport) == false)
            {
                return SlpErrCode.OperationNotAllowed;
            }

            try
            {
                if (File.Exists(m_ImportSettings.m_sFilePath) == false)
                {
                    nReturn = SlpErrCode.FileNotExist;
                    throw new Exception(SlpUtils.GetErrorMessage(nReturn));
                }
                objStream = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                objSReader = new StreamReader(objStream, encoding);

                sTitle = ResourceManage.GetString("LogTextImport");
                sTitle = string.Format(sTitle, m_SlpClient.m_sUserName, "GalveNex host import", m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sTitle);
                m_SlpClient.WriteServerLog(sTitle);

                // A rejected line sets nReturn; `continue` still runs ReadLine, and the condition
                // then ends the loop. Records gathered before that line are still submitted below,
                // and the submit result replaces nReturn.
                for (sRecord = objSReader.ReadLine(); nReturn == SlpErrCode.OK && sRecord != null; sRecord = objSReader.ReadLine())
                {
                    // Offsets in the Read methods are byte offsets into this encoded line, so a
                    // multibyte character shifts every field after it.
                    byte[] aChars = encoding.GetBytes(sRecord);
                    // An empty line throws; the catch keeps the TextFormatError set here.
                    if (aChars.Length == 0) // blank line.
                    {
                        nReturn = SlpErrCode.TextFormatError;
                        throw new Exception("Unrecognized file format - blank line in file");
                    }

                    byte cType = aChars[0];
                    if (cType == 'D')
                    {
                        nReturn = ReadPluDelete(aChars, ref m_aPluFieldIds, ref m_aPluRecords);
                        if (nReturn != SlpErrCode.OK) { continue; }
                        // nPluOps runs parallel to m_aPluRecords, one operation per record in the
                        // same order, because a record is added only when its reader returns OK.
                        nPluOps.Add(DataOpType.Delete);
                    }
                    else if (cType == 'M')
                    {
                        nReturn = ReadPluAdd(aChars, ref m_aPluFieldIds, ref m_aPluRecords, ref m_aMsgRecords);
                        if (nReturn != SlpErrCode.OK) { continue; }
                        nPluOps.Add(DataOpType.Add);
                    }
                    else
                    {
                        nReturn = SlpErrCode.TextFormatError; continue;
                    }
                }

                // PLU records may hold message numbers that exist only in m_aMsgRecords, queued by
                // ReadExtraMsg, so the messages have to be stored first.
                if (m_aMsgRecords.Count > 0) // update message table first.
                {
                    nReturn = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.DTI_MESSAGE, m_aMsgFieldIds, m_aMsgRecords,
                                null, null, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nReturn != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nReturn)); }
                    AddScaleCmds(SlpDataTableId.DTI_MESSAGE, aModifiedRecords, aDeletedRecords, ref cmdlist2);
                    nNumRecs += aModifiedRecords.Count;
                    if (aModifiedRecords.Count > 0)
                    {
                        // Net4 scales get one send covering all modified message ids: the range is
                        // 1..1 and the sorted ids ride in m_Tag.
                        SlpScaleCmd msgDataOp = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.DTI_MESSAGE, 1, 1);
                        msgDataOp.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        // Cloned because aModifiedRecords is cleared just below and reused for the
                        // PLU submit.
                        msgDataOp.m_Tag = (ArrayList)aModifiedRecords.Clone();
                        aNet4Cmds.Add(msgDataOp);
                    }

                    // After this clear, the logging below sees only PLU results, or zero counts if
                    // there were no PLU lines.
                    aModifiedRecords.Clear();
                    aDeletedRecords.Clear();
                }

                if (m_aPluRecords.Count > 0) // update Plu table.
                {
                    nReturn = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, m_aPluFieldIds, m_aPluRecords, null,
                        nPluOps, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nReturn != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nReturn)); }
                    AddScaleCmds(SlpDataTableId.PLU, aModifiedRecords, aDeletedRecords, ref cmdlist2);
                    nNumRecs += aModifiedRecords.Count;
                    if (aModifiedRecords.Count > 0)
                    {
                        SlpScaleCmd pluDataOp = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                        pluDataOp.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        // Not cloned: the tag shares the list that the logging below reads.
                        pluDataOp.m_Tag = aModifiedRecords;
                        aNet4Cmds.Add(pluDataOp);
                    }
                }
                                    
                // In batch mode AddScaleCmds adds nothing, so cmdlist2 is empty then anyway.
                if (m_SlpClient.IsBatchMode == false && cmdlist2.Count > 0) // Now notify scale of the changes...
                {
                    // Non-Net4 scales are served first. Only when none exist do the Net4 scales
                    // get their bulk commands here.
                    if (m_aOtherScaleList.Count > 0)
                    {
                        nReturn = m_SlpClient.RequestScaleOp(m_aOtherScaleList, cmdlist2, out nReqId);
                    }
                    else if (m_aNet4ScaleList.Count > 0)
                    {
                        nReturn = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aNet4Cmds, out nReqId);
                    }

                    // When both kinds of scale exist and splitting is off, the Net4 request is
                    // made as well. nReqId then holds the second request's id, and the first error
                    // is kept.
                    if (bSplitCmd == false)
                    {
                        if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
                        {
                            SlpErrCode nReturn2 = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, aNet4Cmds, out nReqId);
                            if (nReturn == SlpErrCode.OK)
                                nReturn = nReturn2;
                        }
                    }
                    else if (m_aOtherScaleList.Count > 0)
                    {
                        scalelist = (ArrayList)m_aNet4ScaleList.Clone();
                        cmdlist = (ArrayList)aNet4Cmds.Clone();
                    }
                }

                SlpArrayList aScaleStatusList = null;
                m_SlpClient.GetScaleStatusList(out aScaleStatusList);
                string sDbName = "";
                if (m_SlpClient.m_DbDef != null) sDbName = m_SlpClient.m_DbDef.m_sDbName;
                else sDbName = m_SlpClient.m_sLastDb;

                // The counts here come from the PLU submit only, because the message results were
                // cleared above.
                if (aModifiedRecords.Count > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary)
                {
                    m_SlpClient.WriteImportSummaryLog(sDbName, m_ImportSettings.m_sFilePath, aModifiedRecords.Count, aDeletedRecords.Count, aScaleStatusList);
                }
                if (SlpApp.theApp.theSetup.m_CustLog.m_bPluImport && aModifiedRecords.Count > 0)
                {
                    ArrayList aLogData = m_SlpClient.GetLogData(aModifiedRecords, sDbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, aLogData, null);
                }
                if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend && aModifiedRecords.Count > 0)
                {
                    ArrayList aLogData = m_SlpClient.GetLogData(aModifiedRecords, sDbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND, aLogData, aScaleStatusList);
                }
                m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, aScaleStatusList);

                // Rewrite custom log last write time. Host import may cause real write time changing.
                SlpUtils.RewriteCustomLogLastWriteTime(progress);

                if (nReturn == SlpErrCode.OK)
                {
                    sTitle = ResourceManage.GetString("LogTextImportDone");
                    // nNumRecs is the modified message count plus the modified PLU count.
                    sTitle = string.Format(sTitle, nNumRecs, 0);
                    SlpClient.m_EventLog.LogMessage(sTitle);
                    m_SlpClient.WriteServerLog(sTitle);
                }
            }
            catch (System.Exception e)
            {
                // An exception that set no specific code is reported as NoSetupData.
                if (nReturn == SlpErrCode.OK) nReturn = SlpErrCode.NoSetupData;
                SlpClient.m_EventLog.LogException(e);
                m_sErrorMsg = e.Message;
            }
            finally
            {
                // The reader is closed before the stream it wraps.
                if (objSReader != null) objSReader.Close();
                if (objStream != null) objStream.Close();
            }
            // The early returns for missing settings or an unsupported operation come before this
            // point and are not logged.
            if (nReturn != SlpErrCode.OK)
            {
                sTitle = ResourceManage.GetString("LogTextImportError");
                sTitle = string.Format(sTitle, SlpUtils.GetErrorMessage(nReturn));
                SlpClient.m_EventLog.LogMessage(sTitle);
                m_SlpClient.WriteServerLog(sTitle);
            }

            return nReturn;
        }

        /// <summary>
        /// Decodes nLength bytes at nOffset and parses them as an integer. A failed parse stores
        /// null, so the value count stays in step with the field ids. The id is appended only while
        /// the id list is shorter than this record, so only the first record read grows it.
        /// Example: a first 'D' line gives ids [0]; a later 'M' line then adds 2, 62, 44, 94 and 74
        /// as its values pass the id count.
        /// </summary>
        private void ReadVal(byte[] aChars, ref ArrayList aFieldIds, ref ArrayList aRecValues, int nFieldId, int nOffset, int nLength)
        {
            Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            bool bParseOk;
            int nVal = SlpConvert.String2Int(encoding.GetString(aChars, nOffset, nLength), 0, out bParseOk);
            if (bParseOk) aRecValues.Add(nVal);
            else aRecValues.Add(null);
            if (aFieldIds.Count < aRecValues.Count) aFieldIds.Add(nFieldId);
            return;
        }

        /// <summary>
        /// Splits the name field on CR or LF characters, drops empty pieces and prefixes each
        /// remaining piece with the default PLU font. Example: "AB\r\nCD" gives
        /// font+"AB"+font+"CD". Only the whole result is trimmed, so padding inside a piece stays.
        /// </summary>
        private void ReadPluName(byte[] aChars, ref ArrayList aFieldIds, ref ArrayList aRecValues, int nFieldId, int nOffset, int nLength)
        {
            Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            string[] pluNameList = encoding.GetString(aChars, nOffset, nLength).Split("\r\n".ToCharArray());
            string pluName = "";
            foreach (string plu in pluNameList)
            {
                if (plu != "")
                {
                    pluName = pluName + SlpUtils.GetDefaultPluFont() + plu;
                }
            }
            aRecValues.Add(pluName.Trim());
            if (aFieldIds.Count < aRecValues.Count) aFieldIds.Add(nFieldId);
            return;
        }

        /// <summary>
        /// Reloads every message record on each call and compares the decoded 18-byte text with
        /// each record's element 4 as text. The first match supplies the number. Without a match,
        /// the PLU number is offered to NewExtraMessage as the new message number. If loading
        /// fails, the error is logged and no value is added for this field.
        /// </summary>
        private void ReadExtraMsg(byte[] aChars, ref ArrayList aFieldIds, ref ArrayList aRecValues, int nFieldId, int nOffset, int nLength, int nPluNo)
        {
            ArrayList aArrayList;
            SlpErrCode err = SlpErrCode.OK;
            int nMsgNo = 0;
            err = m_SlpClient.GetAllRecords(SlpDataTableId.DTI_MESSAGE, null, out aArrayList);
            if (err != SlpErrCode.OK)
            {
                SlpClient.m_EventLog.LogMessage(err);
                return;
            }
            Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            string sMsg = encoding.GetString(aChars, nOffset, nLength);
            foreach (ArrayList aRec in aArrayList)
            {
                if (SlpDescTextUtils.GetAsText(aRec[4].ToString()) == sMsg)
                {
                    nMsgNo = (int)aRec[0];
                    break;
                }
            }
            // A message number of 0 counts as no match here.
            if (nMsgNo == 0)
            {
                nMsgNo = nPluNo; 
                NewExtraMessage(ref nMsgNo, sMsg);
            }
            aRecValues.Add(nMsgNo);
            if (aFieldIds.Count < aRecValues.Count) aFieldIds.Add(nFieldId);
            return;
        }


        /// <summary>
        /// Looks for text already queued in this import, compared with the font prefix and trimmed.
        /// Example: PLUs 12 and 15 both carry an unknown "FRESH"; the first queues [12,
        /// font+"FRESH"], and the second finds it and takes 12 instead of 15.
        /// </summary>
        private void NewExtraMessage(ref int nMsgNo, string sName)
        {
            bool bFound = false;
            foreach (ArrayList aRec in m_aMsgRecords)
            {
                if (aRec[1].ToString().Trim() == SlpUtils.GetDefaultPluFont() + sName.Trim()) 
                {
                    nMsgNo = Convert.ToInt32(aRec[0]);
                    bFound = true;
                    break;
                }
            }
            if (bFound == false)
            {
                ArrayList aPluRec = new ArrayList();
                aPluRec.Add(nMsgNo);
                aPluRec.Add(SlpUtils.GetDefaultPluFont() + sName.Trim());
                m_aMsgRecords.Add(aPluRec);
            }
        }
        
        //Plu Delete Row
        private SlpErrCode ReadPluDelete(byte[] aChars, ref ArrayList aPluFieldIds,  ref ArrayList aPluRecords)
        {
            SlpErrCode err = SlpErrCode.OK;
            // Only bytes 3-6 are read, but the line must still have the full 185-byte minimum of
            // an add line.
            if (aChars.Length < 185) return SlpErrCode.TextFormatError;
            ArrayList aPluRec = new ArrayList();
            // A delete record holds just the PLU number, as field 0; an unparsable number is
            // stored as null.
            ReadVal(aChars, ref aPluFieldIds, ref aPluRec, 0, 3, 4);
            aPluRecords.Add(aPluRec);
            return err;
        }
        //Plu Add Row
        private SlpErrCode ReadPluAdd(byte[] aChars, ref ArrayList aPluFieldIds, ref ArrayList aPluRecords, ref ArrayList aMsgFiel)
        {
            SlpErrCode err = SlpErrCode.OK;
            try
            {
            // 185 bytes cover the furthest field read below, which ends at byte 155.
            if (aChars.Length < 185) return SlpErrCode.TextFormatError;
            ArrayList aPluRec = new ArrayList();
            ReadVal(aChars, ref aPluFieldIds, ref aPluRec, 0, 3, 4);
            // If the number failed to parse, the element is null and this cast throws; the catch
            // turns that into TextFormatError.
            int nPluNo =(int) aPluRec[0];
            ReadVal(aChars, ref aPluFieldIds, ref aPluRec, 2, 20, 1);
            // Values are appended in this fixed order, not in byte order, and it must stay so
            // because the first record fixes the field-id order.
            ReadVal(aChars, ref aPluFieldIds, ref aPluRec, 62, 21, 7); 
            ReadVal(aChars, ref aPluFieldIds, ref aPluRec, 44, 153, 3);
            ReadPluName(aChars, ref aPluFieldIds, ref aPluRec, 94, 28, 60);
            ReadExtraMsg(aChars, ref aPluFieldIds, ref aPluRec, 74, 135, 18, nPluNo);
            aPluRecords.Add(aPluRec);
            }
            catch
            {
               err = SlpErrCode.TextFormatError;
            }
            return err;
        }
        
        /// <summary>
        /// Returns no commands in batch mode. Otherwise it adds deletes before sends, each command
        /// covering the single id nId..nId. The return value is always OK.
        /// </summary>
        private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds)
        {
            SlpErrCode nReturn = SlpErrCode.OK;

            if (m_SlpClient.IsBatchMode) return nReturn;

            foreach (long nId in aDeletedRecords)
            {
                SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, nId, nId);
                aScaleCmds.Add(cmd);
            }
            foreach (long nId in aModifiedRecords)
            {
                SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, nId, nId);
                aScaleCmds.Add(cmd);
            }

            return nReturn;
        }
    }
}
