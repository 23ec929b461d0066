/*
 * Reads a fixed-width host file line by line, turns every line into one PLU record and submits all
 * records to the PLU table in one call. The record ids that the submit reports as changed become
 * two command sets: one command per record for scales outside the net model list, and bulk
 * commands whose id lists sit in m_Tag for net models. Those commands go to the enabled scales,
 * or, in split mode, the net part is handed back to the caller. Import, summary, send and
 * scale-status logs are written last. Any parse error throws, ends the whole import and leaves
 * nothing submitted.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Imports fixed-width product lines. Every line becomes a PLU record, and the line decides
    /// whether the record is written or deleted.
    /// </summary>
    public class HostImpZentaViaDta
    {
        /// <summary>
        /// DoImport dereferences this client before its try block, so it must be set before the
        /// call. The client checks support for the operation, submits the records, sends the scale
        /// requests and writes the logs.
        /// </summary>
        public SlpClient m_SlpClient;
        /// <summary>
        /// Supplies the path of the host file. If it is null, DoImport returns SetupLoadError
        /// before reading anything.
        /// </summary>
        public SlpSetupImport m_ImportSettings;
        /// <summary>
        /// Only the catch block in DoImport assigns this, with the message of the exception that
        /// ended the import.
        /// </summary>
        public string m_sErrorMsg = "";

        /// <summary>
        /// These lists are filled by DoImport and GetScaleList and are never cleared in this class.
        /// If DoImport runs again on the same instance, their earlier contents carry over.
        /// </summary>
        ArrayList m_aPluFieldIds = new ArrayList();
        ArrayList m_aPluRecords = new ArrayList();
        ArrayList m_aNet4ScaleList = new ArrayList();
        ArrayList m_aOtherScaleList = new ArrayList();

        public HostImpZentaViaDta()
        {
        }

        /// <summary>
        /// Puts each enabled scale id into one of two lists. Models D102, D100e, D100, D98 and D200
        /// go to the net list and every other model goes to the other list. Disabled scales are
        /// skipped. Each call appends to the lists.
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
        /// Returns OK or the first error that was kept. nReqId is the id of the last scale request
        /// made. In split mode with scales of both kinds, scalelist and cmdlist return copies of
        /// the net scale ids and the bulk commands. Otherwise both come back empty.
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
            ArrayList aDataOpTypes = new ArrayList();
            scalelist = new ArrayList();
            cmdlist = new ArrayList();

            // Stays -1 when no scale request is made: in batch mode, when nothing changed, or when
            // no scales are enabled.
            nReqId = -1;

            ArrayList aUpLoadDelatailList = new ArrayList();
            // This runs before the early returns, so the scale lists are filled even when the
            // import is refused.
            GetScaleList();

            if (m_ImportSettings == null)
            {
                return SlpErrCode.SetupLoadError;
            }

            if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
            {
                return SlpErrCode.OperationNotSupported;
            }

            try
            {
                // err is set before the throw, and the catch keeps any code other than OK, so a
                // missing file is reported as TextFormatError.
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    err = SlpErrCode.TextFormatError;
                    throw new Exception(SlpUtils.GetErrorMessage(err));
                }

                file = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The file is decoded with the encoding chosen for the configured country version.
                Encoding encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                reader = new StreamReader(file, encoding);

                sMsg = ResourceManage.GetString("LogTextImport");
                sMsg = String.Format(sMsg, m_SlpClient.m_sUserName, "Finland ScaleDta host import", m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sMsg);
                m_SlpClient.WriteServerLog(sMsg);

                // The field order here must match the order of values added to each updateRecord
                // below.
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.PLUNO);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.POSCODE);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.POSFLAGCD);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.USEPRICE);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.LOCKFLAG);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.UNITPRICE);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.DESCRIPTION);
                m_aPluFieldIds.Add((Int32)SlpApp.PLU_FIELDS.LABFMT1);

                // err is not changed inside the loop, so reading stops at end of file or when a
                // parse throws.
                sLine = reader.ReadLine();

                ArrayList updateRecord = null;

                while (err == SlpErrCode.OK && sLine != null)
                {
                    // A new record is built for every line, including a line with a blank code,
                    // which becomes PLU 0.
                    updateRecord = new ArrayList();

                    // The fixed layout is: code 0-12, status 13, description 14-33, a field at
                    // 34-43 used only for the delete test, price 44-49, and label 50-51. A line
                    // shorter than 52 characters throws and ends the import.
                    string s1 = sLine.Substring(0,13);

                    string s2 = sLine.Substring(13, 1);

                    string s3 = sLine.Substring(14, 20);

                    string s4 = sLine.Substring(34, 10);
                    string s5 = sLine.Substring(44, 6);
                    string s6 = sLine.Substring(50, 2);

                    int posCode = 0;
                    if (s1.Trim() != "")
                    {
                        // The PLU number depends on the prefix. For "28", five digits from
                        // position 2 are used. For "20" to "25", six digits are used. Otherwise
                        // the last seven digits are used. With "2312345600000", the number is
                        // 123456. A blank code gives 0.
                        if (s1.StartsWith("28"))
                        {
                            // Example: "2812345000000" gives PLU 12345.
                            posCode = Convert.ToInt32(s1.Substring(2, 5));
                        }
                        else if (s1.StartsWith("20") || s1.StartsWith("21") || s1.StartsWith("22") || s1.StartsWith("23") || s1.StartsWith("24") || s1.StartsWith("25"))
                        {
                            posCode = Convert.ToInt32(s1.Substring(2, 6));
                        }
                        else
                        {
                            // Example: "0000001234567" takes characters 6 to 12 and gives 1234567.
                            posCode = Convert.ToInt32(s1.Substring(6, 7));
                        }
                       
                    }

                    // PLUNO and POSCODE both come from the same number. POSCODE is its decimal
                    // text without leading zeros, so 123456 is stored as "123456".
                    updateRecord.Add(posCode);
                    updateRecord.Add(posCode.ToString());
                    // The first two characters are used as the barcode flag, and they also decide
                    // the PLU type. A non-numeric prefix throws.
                    string plutype = s1.Substring(0, 2);
                    // Example: "23" is stored as flag 23, and "00" as flag 0.
                    updateRecord.Add(Convert.ToInt32(plutype));
                    if (plutype == "28")  // Non weight item
                    {
                        updateRecord.Add((Int32)SlpPluType.QUANTITY);
                    }
                    else if(plutype == "20" || plutype == "21" || plutype == "22" || plutype == "23" || plutype == "24" || plutype == "25")   //Weight item
                    {
                        updateRecord.Add((Int32)SlpPluType.WEIGHT);
                    }
                    else  // Department
                    {
                        updateRecord.Add((Int32)SlpPluType.OTHER);
                    }

                    // Status "4" marks the PLU as deleted in the record. Status "D" instead
                    // deletes the record through the op type below.
                    if (s2 == "4")
                    {
                        updateRecord.Add((Int32)SlpPluStatus.PLU_DELETED);
                    }
                    else
                    {
                        updateRecord.Add((Int32)SlpPluStatus.PLU_ACTIVE);
                    }

                    if (s5.Trim() != "")
                    {
                        // The price is taken as the six-digit integer, with no decimal scaling. A
                        // blank price becomes 0.
                        updateRecord.Add(Convert.ToInt32(s5));
                    }
                    else
                    {
                        updateRecord.Add(0);
                    }

                    // The description keeps all 20 characters, including the padding, after the
                    // default font prefix.
                    updateRecord.Add(SlpUtils.GetDefaultPluFont() + s3);

                    if (s6.Trim() != "")
                    {
                        // The label number is the two-digit field as an integer. A blank field
                        // becomes 0, and a non-numeric field throws.
                        updateRecord.Add(Convert.ToInt32(s6));
                    }
                    else
                    {
                        updateRecord.Add(0);
                    }


                    m_aPluRecords.Add(updateRecord);
                    if (s2 == "D")
                    {
                        aDataOpTypes.Add(DataOpType.Update);
                    }
                    else if (s3.Trim() == "" && s4.Trim() == "" && (s5.Trim() == "" || Convert.ToInt32(s5) == 0) && s6.Trim() == "")
                    {
                        aDataOpTypes.Add(DataOpType.Update);
                    }
                    else
                    {
                        aDataOpTypes.Add(DataOpType.Update);
                    }

                    sLine = reader.ReadLine();
                }

                // When the file has no lines, nothing is submitted. The per-record command list
                // then stays empty, so no scale request is made, but the logs below are still
                // written.
                if (m_aPluRecords.Count > 0)
                {
                    // The op types line up one-to-one with m_aPluRecords.
                    err = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, m_aPluFieldIds, m_aPluRecords, null, aDataOpTypes, progress, out aPluModified, out aPluDeleted);
                    if (err != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(err)); }
                    // In batch mode this adds nothing, which keeps the scale request block below
                    // from running.
                    AddScaleCmds(SlpDataTableId.PLU, aPluModified, aPluDeleted, ref aUpLoadDelatailList);
                    nCount += aPluModified.Count;

                    if (aPluModified.Count > 0)
                    {
                        // The bulk send uses the range 1..1 and carries the ids in m_Tag. The sort
                        // is in place, so ids [7,3,5] become [3,5,7], and the logs below then see
                        // aPluModified in that sorted order.
                        SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                        cmd.m_bIsSerial = false;
                        aPluModified.Sort();
                        cmd.m_Tag = aPluModified;
                        aPluScaleCmds.Add(cmd);
                    }
                    if (aPluDeleted.Count > 0)
                    {
                        // Deleted ids get a bulk delete command in the same form as the send.
                        SlpScaleCmd cmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.PLU, 1, 1);
                        cmd.m_bIsSerial = false;
                        aPluDeleted.Sort();
                        cmd.m_Tag = aPluDeleted;
                        aPluScaleCmds.Add(cmd);
                    }
                }

                // Scales outside the net list get per-record commands. Net models get the bulk
                // commands. When both kinds exist, the net request runs second and its request id
                // replaces the first; its error replaces only a success. In split mode the net
                // part is returned to the caller instead.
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
                        // When only net scales exist, they were already sent the bulk commands
                        // above, so split mode returns empty lists.
                        if (m_aOtherScaleList.Count > 0)
                        {
                            scalelist = (ArrayList)m_aNet4ScaleList.Clone();
                            cmdlist = (ArrayList)aPluScaleCmds.Clone();
                        }
                    }
                }

                SlpArrayList aScales = null;
                // The status list is fetched after the scale requests, so the logs below show the
                // scales as they are after sending.
                m_SlpClient.GetScaleStatusList(out aScales);

                string sDbName = "";
                // When no database definition is loaded, the name of the last database used goes
                // into the logs.
                if (m_SlpClient.m_DbDef != null)
                {
                    sDbName = m_SlpClient.m_DbDef.m_sDbName;
                }
                else
                {
                    sDbName = m_SlpClient.m_sLastDb;
                }

                // The summary is written only when the setting is on and at least one PLU changed.
                // Deleted ids are counted alongside.
                if (aPluModified.Count > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary == true)
                {
                    m_SlpClient.WriteImportSummaryLog(sDbName, m_ImportSettings.m_sFilePath, aPluModified.Count, aPluDeleted.Count, aScales);
                }

                // The PLU import log takes no scale list, unlike the send log below.
                if (SlpApp.theApp.theSetup.m_CustLog.m_bPluImport == true && aPluModified.Count > 0)
                {
                    ArrayList aLogData = m_SlpClient.GetLogData(aPluModified, sDbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, aLogData, null);
                }

                if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend == true && aPluModified.Count > 0)
                {
                    ArrayList aLogData = m_SlpClient.GetLogData(aPluModified, sDbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND, aLogData, aScales);
                }
                // The scale status entry is written on every path that reaches this point, whether
                // or not records changed.
                m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, aScales);

                // progress is passed to the call that rewrites the last write time of the custom
                // log.
                SlpUtils.RewriteCustomLogLastWriteTime(progress);

                if (err == SlpErrCode.OK)
                {
                    sMsg = ResourceManage.GetString("LogTextImportDone");
                    // The count is the number of modified PLUs. The second placeholder always
                    // receives 0.
                    sMsg = String.Format(sMsg, nCount, 0);
                    SlpClient.m_EventLog.LogMessage(sMsg);
                    m_SlpClient.WriteServerLog(sMsg);
                }

            }
            catch (Exception e)
            {
                // Any exception without a more specific code is reported as an import settings
                // read error.
                if (err == SlpErrCode.OK)
                {
                    err = SlpErrCode.SetupLoadError;
                }
                // The exception itself goes to the event log. The error code is logged after
                // cleanup below.
                SlpClient.m_EventLog.LogException(e);
                m_sErrorMsg = e.Message;
            }
            finally
            {
                // The finally block closes the reader and the file after both success and failure.
                if (reader != null)
                {
                    reader.Close();
                }

                if (file != null)
                {
                    file.Close();
                }
            }

            // One error entry is logged for both thrown and returned errors. The early returns
            // before the try block skip this log.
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
        /// Builds one command per record id, with start and end both set to that id and all deletes
        /// placed before all sends. Example: deleted [4] and modified [2,9] give delete 4..4, send
        /// 2..2, send 9..9. Each id must be a boxed long, or the unboxing cast in foreach throws.
        /// </summary>
        private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds)
        {
            SlpErrCode err = SlpErrCode.OK;

            // In batch mode no per-record commands are built, and OK is returned.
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

        /// <summary>
        /// Each encoded byte in the ranges 0x00-0x1F and 0x7F-0x9F becomes a space (0x20), and the
        /// bytes are then decoded again. The result has the same byte length.
        /// </summary>
        private string ConvertNotSupportedChar(string str, System.Text.Encoding encoding)
        {
            byte[] b = encoding.GetBytes(str);
            byte[] b1 = new byte[b.Length];

            for (int i = 0; i < b.Length; i++)
            {
                byte b2 = b[i];
                if ((b2 >= 0 && b2 <= 0x1f) || (b2 >= 0x7f && b2 <= 0x9f))
                {
                    b1[i] = 0x20;
                }
                else
                {
                    b1[i] = b2;
                }
            }

            // Example: with a single-byte encoding, "A\tB" becomes "A B", because the tab byte
            // 0x09 falls in the first range.
            return encoding.GetString(b1);
        }
    }
}
