/*
 * Imports a byte-delimited host file of message and PLU records into the database and then pushes
 * the changes to the configured scales. DoImport reads the whole file through GetByteArrayFromFile
 * and cuts it into records. DealWithMsgLine, DealWithPluLine and DealWithItem route each field
 * through ReadVal or ReadName into per-table field id and value lists held in instance fields. The
 * message table is submitted before the PLU table, and the changed ids become scale commands:
 * per-record commands from AddScaleCmds and range commands in a separate list. GetScaleList sorts
 * enabled scales into two groups, and that grouping decides which scales get which command list.
 */
namespace Teltavik.Slp.AppLogic
{
    using Teltavik.Slp.Resource;
    using Teltavik.Slp.Setup;
    using Teltavik.Slp.Utils;
    using System;
    using System.Collections;
    using System.IO;

    public class HostImpJalvavia
    {
        public SlpClient m_SlpClient;
        public SlpSetupImport m_ImportSettings;
        public bool m_bIfCancel;
        public string m_sErrorMsg = "";

        private ArrayList m_aPluFieldIds = new ArrayList();
        private ArrayList m_aPluRecords = new ArrayList();
        private ArrayList m_aMsgFieldIds = new ArrayList();
        private ArrayList m_aMsgRecords = new ArrayList();
        private byte[] pluSplit = { 0x1F, 0x1E, 0x0D, 0x0D, 0x0A };
        private byte[] pluHead = { 0x1C, 0x0D, 0x0D, 0x0A };
        private byte[] itemSplit = { 0x1F };

        private ArrayList m_aNet4ScaleList = new ArrayList();
        private ArrayList m_aOtherScaleList = new ArrayList();

        public HostImpJalvavia() { }

        /// <summary>
        /// Adds the id of every enabled scale to one of two lists: the NET4/NET8/NET11e/NET4e/NET8e
        /// models go to m_aNet4ScaleList and all other models to m_aOtherScaleList. Disabled scales
        /// are left out of both lists.
        /// </summary>
        private void GetScaleList()
        {
            for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                SlpScaleDef scaleDef = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];
                if (!scaleDef.m_bIsEnabled)
                    continue;
                else if (scaleDef.m_nModel == SlpScaleModel.NET4 || scaleDef.m_nModel == SlpScaleModel.NET8 || scaleDef.m_nModel == SlpScaleModel.NET11e || scaleDef.m_nModel == SlpScaleModel.NET4e || scaleDef.m_nModel == SlpScaleModel.NET8e)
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
        /// Returns OK or the first error met; nReqId stays -1 unless a scale operation is
        /// requested. Parsing fills the record lists, each non-empty table is submitted, and the
        /// resulting ids feed two command lists. aScaleCmds holds one command per record, and
        /// tempcmdarray holds range commands whose m_Tag carries the sorted id list.
        /// </summary>
        public SlpErrCode DoImport(out int nReqId, ImportProgressShow progress, bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist)
        {
            SlpErrCode nErr = SlpErrCode.OK;
            FileStream inputFile = null;
            System.IO.StreamReader theReader = null;
            string sLogMsg;
            int nSuccessNum = 0;
            ArrayList aModifiedRecords = new ArrayList();
            ArrayList aDeletedRecords = new ArrayList();
            ArrayList aScaleCmds = new ArrayList();
            scalelist = new System.Collections.ArrayList();
            cmdlist = new System.Collections.ArrayList();
            nReqId = -1;
            ArrayList tempcmdarray = new System.Collections.ArrayList();

            // Scale lists are built before the early returns, so they are filled even when the
            // import stops at the settings or permission checks.
            GetScaleList();

            if (m_ImportSettings == null)
            {
                return SlpErrCode.TextFormatError;
            }

            if (!m_SlpClient.IsOperationSupported(SlpOperationId.HostImport))
            {
                return SlpErrCode.InternalSoftError;
            }

            try
            {
                // A null result covers any failure to open or read the file, not only a missing
                // file.
                byte[] aChars = GetByteArrayFromFile(m_ImportSettings.m_sFilePath);
                if (aChars == null)
                    return SlpErrCode.FileNotExist;
                sLogMsg = ResourceManage.GetString("LogTextImport");
                sLogMsg = string.Format(sLogMsg, m_SlpClient.m_sUserName, (object)"Jalvavia host import", m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLogMsg);
                m_SlpClient.WriteServerLog(sLogMsg);

                // The file is cut at the record separator sequence and then at the record header
                // sequence. Only segments longer than two bytes are treated as records, which
                // skips empty pieces left between adjacent separators.
                foreach (object aByte1 in ByteSplitter.Split(aChars, pluSplit))
                {
                    foreach (byte[] aByte2 in ByteSplitter.Split((byte[])aByte1, pluHead))
                    {
                        if (aByte2.Length > 2)
                        {
                            // The first two bytes are overwritten with the item separator value
                            // before the tag in bytes 2 and 3 selects the message or PLU parser.
                            aByte2[0] = 0x1F;
                            aByte2[1] = 0x1F;
                            if (aByte2[2] == 0x72 && aByte2[3] == 0x23)
                            {
                                DealWithMsgLine(aByte2);
                            }
                            else if (aByte2[2] == 0x62 && aByte2[3] == 0x63)
                            {
                                DealWithPluLine(aByte2);
                            }
                            else
                            {
                                // An unknown tag only sets the error; the rest of the segment is
                                // still parsed, and the loop stops after it.
                                nErr = SlpErrCode.TextFormatError;
                            }
                        }
                    }
                    // This break ends parsing, but records already collected are still submitted
                    // below.
                    if (nErr != SlpErrCode.OK)
                        break;
                }

                if (m_aMsgRecords.Count > 0)
                {
                    // Submission returns the ids that were modified and deleted, and any error
                    // turns into an exception handled by the catch block.
                    nErr = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.MESSAGE_RECORDS, m_aMsgFieldIds, m_aMsgRecords, null, null, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nErr != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErr)); }

                    AddScaleCmds(SlpDataTableId.MESSAGE_RECORDS, aModifiedRecords, aDeletedRecords, ref aScaleCmds);

                    nSuccessNum += aModifiedRecords.Count;
                    if (aDeletedRecords.Count > 0)
                    {
                        SlpScaleCmd scmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.MESSAGE_RECORDS, 1, 1);
                        scmd.m_bIsSerial = false;
                        // The lists are sorted and cloned into m_Tag because both lists are
                        // cleared once the message commands are built.
                        aDeletedRecords.Sort();
                        scmd.m_Tag = (ArrayList)aDeletedRecords.Clone();
                        tempcmdarray.Add(scmd);
                    }
                    if (aModifiedRecords.Count > 0)
                    {
                        SlpScaleCmd scmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.MESSAGE_RECORDS, 1, 1);
                        scmd.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        scmd.m_Tag = (ArrayList)aModifiedRecords.Clone();
                        tempcmdarray.Add(scmd);
                    }

                    // Clearing here makes the import summary and the customer logs at the end
                    // reflect only the PLU submission.
                    aModifiedRecords.Clear();
                    aDeletedRecords.Clear();
                }

                // Each PLU record ends with nPluNo appended twice by DealWithPluLine, and these
                // two field ids label those trailing values. For example, a record with items
                // tagged 0x70 0x23 and 0x74 0x61 ends up with field ids 0, 43, 92, 67 against
                // values no, x, no, no.
                m_aPluFieldIds.Add(92);
                m_aPluFieldIds.Add(67);

                if (m_aPluRecords.Count > 0)
                {
                    nErr = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.PLU, m_aPluFieldIds, m_aPluRecords, null, null, progress, out aModifiedRecords, out aDeletedRecords);
                    if (nErr != SlpErrCode.OK) { throw new Exception(SlpUtils.GetErrorMessage(nErr)); }

                    AddScaleCmds(SlpDataTableId.PLU, aModifiedRecords, aDeletedRecords, ref aScaleCmds);
                    nSuccessNum += aModifiedRecords.Count;
                    if (aDeletedRecords.Count > 0)
                    {
                        SlpScaleCmd scmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)SlpDataTableId.PLU, 1, 1);
                        scmd.m_bIsSerial = false;
                        aDeletedRecords.Sort();
                        // Unlike the message commands, m_Tag here holds the list itself, so the
                        // later logging reads the same objects these commands carry.
                        scmd.m_Tag = aDeletedRecords;
                        tempcmdarray.Add(scmd);
                    }
                    if (aModifiedRecords.Count > 0)
                    {
                        SlpScaleCmd scmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.PLU, 1, 1);
                        scmd.m_bIsSerial = false;
                        aModifiedRecords.Sort();
                        scmd.m_Tag = aModifiedRecords;
                        tempcmdarray.Add(scmd);
                    }
                }



                // Nothing is sent in batch mode or when no per-record commands exist. The
                // NET-family group takes precedence: it gets the range commands, and the other
                // group gets the per-record commands only when no NET-family scale is enabled.
                if (!m_SlpClient.IsBatchMode && aScaleCmds.Count > 0)
                {
                    if (m_aNet4ScaleList.Count > 0)
                        nErr = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, tempcmdarray, out nReqId);
                    else if (m_aOtherScaleList.Count > 0)
                        nErr = m_SlpClient.RequestScaleOp(m_aOtherScaleList, aScaleCmds, out nReqId);

                    // When bSplitCmd is set and other scales exist, copies of the NET-family scale
                    // ids and the range commands go back to the caller through scalelist and
                    // cmdlist instead of being sent here.
                    if (!bSplitCmd)
                    {
                        if (m_aNet4ScaleList.Count > 0 && m_aOtherScaleList.Count > 0)
                        {
                            SlpErrCode nErr2 = m_SlpClient.RequestScaleOp(m_aNet4ScaleList, tempcmdarray, out nReqId);
                            if (nErr == SlpErrCode.OK)
                                nErr = nErr2;
                        }
                    }
                    else
                    {
                        if (m_aOtherScaleList.Count > 0)
                        {
                            scalelist = (ArrayList)m_aNet4ScaleList.Clone();
                            cmdlist = (ArrayList)tempcmdarray.Clone();
                        }
                    }
                }



                // The completion count is nSuccessNum, the modified message ids plus the modified
                // PLU ids; deletions are not counted.
                if (nErr == SlpErrCode.OK)
                {
                    sLogMsg = ResourceManage.GetString("LogTextImportDone");
                    sLogMsg = string.Format(sLogMsg, nSuccessNum, 0);
                    SlpClient.m_EventLog.LogMessage(sLogMsg);
                    m_SlpClient.WriteServerLog(sLogMsg);
                }

                // The current scale status list is attached to the summary, send and status logs
                // written below.
                SlpArrayList scaleList = null;
                m_SlpClient.GetScaleStatusList(out scaleList);
                string dbName = "";
                // The database name for logging comes from the current database definition,
                // falling back to the last database used.
                if (m_SlpClient.m_DbDef != null)
                {
                    dbName = m_SlpClient.m_DbDef.m_sDbName;
                }
                else
                {
                    dbName = m_SlpClient.m_sLastDb;
                }
                // The summary, PLU import and text import send logs each depend on their own setup
                // flag and on at least one modified PLU. The scale status log after them is
                // written unconditionally.
                if (aModifiedRecords.Count > 0 && SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSummary)
                {
                    m_SlpClient.WriteImportSummaryLog(dbName, m_ImportSettings.m_sFilePath, aModifiedRecords.Count, aDeletedRecords.Count, scaleList);
                }
                if (SlpApp.theApp.theSetup.m_CustLog.m_bPluImport && aModifiedRecords.Count > 0)
                {
                    ArrayList logData = m_SlpClient.GetLogData(aModifiedRecords, dbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.PLU_IMPORT, logData, null);
                }
                if (SlpApp.theApp.theSetup.m_CustLog.m_bTextImportSend && aModifiedRecords.Count > 0)
                {
                    ArrayList logData = m_SlpClient.GetLogData(aModifiedRecords, dbName, m_ImportSettings.m_sFilePath);
                    m_SlpClient.WriteImportLog(SlpCustLogType.TEXT_IMPORT_SEND, logData, scaleList);
                }
                m_SlpClient.WriteImportLog(SlpCustLogType.SCALE_STATUS, null, scaleList);
                SlpUtils.RewriteCustomLogLastWriteTime(progress);
            }
            catch (Exception e)
            {
                // An error already recorded, such as a submission error, is kept; otherwise any
                // exception is reported as TextFormatError. The exception text is kept in
                // m_sErrorMsg for the caller.
                if (nErr == SlpErrCode.OK)
                    nErr = SlpErrCode.TextFormatError;
                SlpClient.m_EventLog.LogException(e);
                m_sErrorMsg = e.Message;
            }
            finally
            {
                if (theReader != null)
                {
                    theReader.Close();
                }
                if (inputFile != null)
                {
                    inputFile.Close();
                }
            }
            // Any non-OK result, whether returned or caught, is written to both the event log and
            // the server log.
            if (nErr != SlpErrCode.OK)
            {
                sLogMsg = ResourceManage.GetString("LogTextImportError");
                sLogMsg = string.Format(sLogMsg, SlpUtils.GetErrorMessage(nErr));
                SlpClient.m_EventLog.LogMessage(sLogMsg);
                m_SlpClient.WriteServerLog(sLogMsg);
            }
            return nErr;

        }

        /// <summary>
        /// A message record reads its first item as a number into field 0 and its second item as
        /// multi-line text into field 4. Both values are read from offset 2, which skips the
        /// two-byte item tag, so at least two items are required.
        /// </summary>
        private void DealWithMsgLine(byte[] aBytes)
        {
            ArrayList aRecValues = new ArrayList();
            ArrayList aitems = ByteSplitter.Split(aBytes, itemSplit);

            byte[] aitem = (byte[])aitems[0];
            ReadVal(aitem, ref m_aMsgFieldIds, ref aRecValues, 0, 2, aitem.Length - 2);

            byte[] aitem2 = (byte[])aitems[1];
            ReadName(aitem2, ref m_aMsgFieldIds, ref aRecValues, 4, 2, aitem2.Length - 2);
            m_aMsgRecords.Add(aRecValues);
        }

        /// <summary>
        /// Each item is routed by its two-byte tag. The PLU number found along the way is appended
        /// twice at the end, matching the two field ids DoImport adds after parsing.
        /// </summary>
        private void DealWithPluLine(byte[] aBytes)
        {
            ArrayList aRecValues = new ArrayList();
            int nPluNo = 0;
            ArrayList aitems = ByteSplitter.Split(aBytes, itemSplit);
            foreach (byte[] item in aitems)
            {
                DealWithItem(item, ref aRecValues, ref nPluNo);
            }
            aRecValues.Add(nPluNo);
            aRecValues.Add(nPluNo);
            m_aPluRecords.Add(aRecValues);
        }

        /// <summary>
        /// Each tag maps to a fixed field id. An item with an unrecognised tag adds nothing, so it
        /// changes neither the value list nor the field list.
        /// </summary>
        private void DealWithItem(byte[] aBytes, ref ArrayList aRecValues, ref int nPluNo)
        {
            if (aBytes[0] == 0x62 && aBytes[1] == 0x63)
            {
                ReadVal(aBytes, ref m_aPluFieldIds, ref aRecValues, 2, 2, aBytes.Length - 2);
            }
            if (aBytes[0] == 0x70 && aBytes[1] == 0x23)
            {
                ReadVal(aBytes, ref m_aPluFieldIds, ref aRecValues, 0, 2, aBytes.Length - 2);
                // The PLU number is taken from the value just read. If parsing failed, that value
                // is null and Convert.ToInt32 yields 0.
                nPluNo = Convert.ToInt32(aRecValues[aRecValues.Count - 1]);

            }

            if (aBytes[0] == 0x74 && aBytes[1] == 0x61)
            {
                ReadVal(aBytes, ref m_aPluFieldIds, ref aRecValues, 43, 2, aBytes.Length - 2);

            }

            if (aBytes[0] == 0x6E && aBytes[1] == 0x77)
            {
                ReadVal(aBytes, ref m_aPluFieldIds, ref aRecValues, 64, 2, aBytes.Length - 2);

            }

            if (aBytes[0] == 0x72 && aBytes[1] == 0x23)
            {
                ReadVal(aBytes, ref m_aPluFieldIds, ref aRecValues, 64, 2, aBytes.Length - 2);
            }

            if (aBytes[0] == 0x75 && aBytes[1] == 0x23)
            {
                ReadVal(aBytes, ref m_aPluFieldIds, ref aRecValues, 47, 2, aBytes.Length - 2);
            }

            if (aBytes[0] == 0x64 && aBytes[1] == 0x74)
            {
                ReadName(aBytes, ref m_aPluFieldIds, ref aRecValues, 94, 2, aBytes.Length - 2);

            }

            if (aBytes[0] == 0x73 && aBytes[1] == 0x6C)
            {
                ReadVal(aBytes, ref m_aPluFieldIds, ref aRecValues, 44, 2, aBytes.Length - 2);
            }

            if (aBytes[0] == 0x75 && aBytes[1] == 0x24)
            {
                ReadVal(aBytes, ref m_aPluFieldIds, ref aRecValues, 62, 2, aBytes.Length - 2);
            }
        }

        /// <summary>
        /// Decodes the bytes with the encoding chosen by the country version setting and parses
        /// them as an integer. A failed parse stores null so the value positions stay aligned with
        /// the field id list.
        /// </summary>
        private void ReadVal(byte[] aChars, ref ArrayList aFieldIds, ref ArrayList aRecValues, int nFieldId, int nOffset, int nLength)
        {
            bool success;
            int val = SlpConvert.String2Int(SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion).GetString(aChars, nOffset, nLength),
                                            0,
                                            out success);
            if (success)
            {
                aRecValues.Add(val);
            }
            else
            {
                aRecValues.Add(null);
            } // Insert a NULL pointer as a placeholder for the null record.

            // A field id is added only while the id list is shorter than the value list. As a
            // result, the first record decides the column order, and later records rely on their
            // fields arriving in the same order.
            if (aFieldIds.Count < aRecValues.Count)
            {
                aFieldIds.Add(nFieldId);
            }
        }

        /// <summary>
        /// The decoded text is split on CR and LF separately and empty pieces are dropped. Each
        /// remaining line gets the default PLU font prefix, and the lines are joined with no
        /// separator, so "AB\r\nCD" becomes font+"AB"+font+"CD".
        /// </summary>
        private void ReadName(byte[] aChars, ref ArrayList aFieldIds, ref ArrayList aRecValues, int nFieldId, int nOffset, int nLength)
        {
            string[] alllines = (SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion).GetString(aChars, nOffset, nLength)).Split("\r\n".ToCharArray());
            string temprecvalues = "";
            foreach (string line in alllines)
            {
                if (line != "")
                    temprecvalues += SlpUtils.GetDefaultPluFont() + line;
            }

            aRecValues.Add(temprecvalues);

            if (aFieldIds.Count < aRecValues.Count)
            {
                aFieldIds.Add(nFieldId);
            }
        }

        /// <summary>
        /// In batch mode this adds no commands. Otherwise it appends one delete command per deleted
        /// id and then one send command per modified id, each covering a single-id range. The ids
        /// must be boxed longs for the foreach casts to succeed, and the return value is always OK.
        /// </summary>
        private SlpErrCode AddScaleCmds(SlpDataTableId nTableId, ArrayList aModifiedRecords, ArrayList aDeletedRecords, ref ArrayList aScaleCmds)
        {
            SlpErrCode nErr = SlpErrCode.OK;
            if (m_SlpClient.IsBatchMode)
                return nErr;
            foreach (long lPluNo in aDeletedRecords)
            {
                SlpScaleCmd sc = new SlpScaleCmd(SlpScaleOp.slpScaleOpDelete, (int)nTableId, lPluNo, lPluNo);
                aScaleCmds.Add(sc);
            }
            foreach (long lPluNo in aModifiedRecords)
            {
                SlpScaleCmd sc = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)nTableId, lPluNo, lPluNo);
                aScaleCmds.Add(sc);
            }

            return nErr;
        }

        /// <summary>
        /// Reads the file one byte at a time into an array sized from the stream length. Any
        /// exception returns null, and the stream is closed in the finally block on every path.
        /// </summary>
        private byte[] GetByteArrayFromFile(string fileName)
        {
            FileStream fs = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                long size = fs.Length;
                byte[] array = new byte[size];
                for (long i = 0; i < size; i++)
                {
                    array[i] = (byte)fs.ReadByte();
                }
                return array;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (fs != null)
                    fs.Close();
                fs = null;
            }
        }
    }
}
