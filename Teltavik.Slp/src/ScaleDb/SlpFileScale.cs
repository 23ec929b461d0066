/*
 * Drives a scale whose link is a pair of folders. SlpFileScaleDef holds the configured send and
 * receive folder paths plus a table named m_PluDepts. SlpFileScale copies these settings when it
 * is built. DoSendOp takes each queued command in turn and has the matching database's client
 * table write it to the send folder. When Digi comms is on, compatible commands are written into
 * one PLUSEND.GEN file and DigiSend.bat is run. Its wgenerr.log, if one appears, is parsed into a
 * scale error code. DoReceiveOp has client tables read data back through ReadFromFile.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

using Teltavik.Slp;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    [Serializable]
    public class SlpFileScaleDef : SlpScaleDef
    {
        /// <summary>
        /// Folder that the send paths write into; in the Digi path it holds PLUSEND.GEN,
        /// DigiSend.bat and wgenerr.log.
        /// </summary>
        public string m_sSendFolderPath = "";
        /// <summary>
        /// Folder that DoLinkCheck needs to exist, along with the send folder, for the scale to
        /// count as online.
        /// </summary>
        public string m_sReceiveFolderPath = "";
        /// <summary>
        /// NonSerialized keeps this field out of .NET binary serialization; SlpSerialize writes it
        /// instead, but only for archive version 101 or later.
        /// </summary>
        [NonSerialized]
        public SlpHashtable m_PluDepts = new SlpHashtable();

        public SlpFileScaleDef()
        {

        }

        public SlpFileScaleDef(SlpScaleModel nModel)
        {
            m_nModel = nModel;
        }

        public override void SlpSerialize(SlpArchive ar)
        {
            // An archive older than version 101 has no m_PluDepts block, so the table is skipped
            // when the version is lower. The read order of the base data, the two paths and the
            // table must match the write order.
            int nVersion = ar.CheckVersion(101);
            base.SlpSerialize(ar);
            ar.SerializeString(ref m_sSendFolderPath);
            ar.SerializeString(ref m_sReceiveFolderPath);
            if (nVersion >= 101)
                m_PluDepts.SlpSerialize(ar);
        }

        public virtual void Copy(SlpFileScaleDef src)
        {
            base.Copy(src);
            m_sSendFolderPath = src.m_sSendFolderPath;
            m_sReceiveFolderPath = src.m_sReceiveFolderPath;
            // Assigns the reference from src; no new table is built here.
            m_PluDepts = src.m_PluDepts;

        }

    }
    [Serializable]
    public class SlpFileScale : SlpScale
    {
        [NonSerialized]
        public SlpHashtable m_PluDepts;
        public string m_sSendFolderPath = "";
        public string m_sReceiveFolderPath = "";

        public SlpFileScale(SlpFileScaleDef scaleDef, string sWorkDirectory, int nMaxLogSize)
			: base(scaleDef, sWorkDirectory, nMaxLogSize)
        {
            m_sSendFolderPath = scaleDef.m_sSendFolderPath;
            m_sReceiveFolderPath = scaleDef.m_sReceiveFolderPath;
            // Takes the m_PluDepts reference from the definition rather than building a new table.
            m_PluDepts = scaleDef.m_PluDepts;
        }


        public override bool DoLinkCheck()
        {
            // Online only when both folders exist. If either is missing, for example an unplugged
            // share, the result is slpScaleCmdResultScaleOffline.
            if (Directory.Exists(m_sSendFolderPath) && Directory.Exists(m_sReceiveFolderPath))
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
            else
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleOffline;
            UpdateScaleStatus();
            // Returns true whatever the folder check finds; the outcome is carried in
            // m_nCmdResult.
            return true;
        }
        bool IsCompatibleCmd(SlpScaleCmd cmd1, SlpScaleCmd cmd2)
        {
            // function to check if two commands are compatible, for the purpose
            // of combining into a single send operation
            bool rVal = true;
            // A missing command is treated as compatible (true).
            if (cmd1 == null || cmd2 == null)
                return rVal;
            if (cmd1.m_nOp == SlpScaleOp.slpScaleOpSendNonDb)  // don't check if cmd1 is single non-db send command
                return false;
            if (cmd1.m_nOp != cmd2.m_nOp)
                return false;
            if (cmd1.m_nDbId != cmd2.m_nDbId)
                return false;
            if (cmd1.m_nTableId != cmd2.m_nTableId)
                return false;
            return rVal;
        }
        /// <summary>
        /// Runs queued send commands one at a time. A non-db send with table id 0 is a link check.
        /// A db send makes that table's client table write the command out. Any other command, or a
        /// missing database or table, ends the loop after its status is updated.
        /// </summary>
        public override void DoSendOp()
        {
            m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
            bool bFinished = false;

            // Digi comms uses the batched file-and-driver path in place of the per-command writes
            // below.
            if (SlpUtils.IsDigiComms())
            {
                DoSendOpDigi();
                return;
            }

            InitOpData();
            m_CurrentCmd = null;
            int nNextCmd;
            SlpScaleCmd cmd;

            while (!bFinished)
            {// loop through all commands until done
                nNextCmd = GetNextCommandIdx();
                // An index outside the queue ends the operation at once.
                if (nNextCmd < 0 || nNextCmd >= m_aCmdQueue.Count)
                    return;
                lock (m_aCmdQueue)
                {
                    // The queue is locked only to fetch the command and mark it Executing; the
                    // write itself runs outside the lock.
                    cmd = (SlpScaleCmd)m_aCmdQueue[nNextCmd];
                    cmd.m_nStatus = SlpScaleCmdStatus.Executing;
                }
                if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb && cmd.m_nTableId == 0)  // link check
                    DoLinkCheck();
                else if (cmd.IsSendCmd && cmd.m_nOp != SlpScaleOp.slpScaleOpSendNonDb)
                {
                    SlpDb db = GetDatabase(cmd);
                    if (db == null)
                        bFinished = true;
                    if (!bFinished)
                    {
                        SlpDbServerTable table = db.GetServerTable(cmd.m_nTableId);
                        if (table != null)
                            table.m_clientTable.WriteToFile(cmd, this);
                        else
                            bFinished = true;
                    }
                }
                else
                    bFinished = true;
                UpdateCommandStatus();

            }// while (!bFinished)
            UpdateScaleStatus();
        }

        /// <summary>
        /// Batches consecutive compatible db send commands into one PLUSEND.GEN, then runs the Digi
        /// driver once per batch. For example, a queue of sends for db 1 table 5, db 1 table 5,
        /// then db 1 table 6 puts the first two in one file; the third is incompatible, so the
        /// batch ends there.
        /// </summary>
        public void DoSendOpDigi()
        {
            m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
            bool bFinished = false;
            SlpErrCode rVal = SlpErrCode.OK;
            InitOpData();
            m_CurrentCmd = null;
            int nNextCmd;
            SlpScaleCmd cmd, nextCmd;

            while (!bFinished)
            {// loop through all commands until done
                nNextCmd = GetNextCommandIdx();
                if (nNextCmd < 0 || nNextCmd >= m_aCmdQueue.Count)
                    return;
                lock (m_aCmdQueue)
                {
                    cmd = (SlpScaleCmd)m_aCmdQueue[nNextCmd];
                    cmd.m_nStatus = SlpScaleCmdStatus.Executing;
                }
                if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb && cmd.m_nTableId == 0)  // link check
                    DoLinkCheck();
                else if (cmd.IsSendCmd && cmd.m_nOp != SlpScaleOp.slpScaleOpSendNonDb)
                {
                    SlpDb db = GetDatabase(cmd);
                    if (db == null)
                    {
                        bFinished = true;
                        UpdateCommandStatus();
                        // Sets bFinished so the outer loop exits after this status update.
                        continue;
                    }
                    FileStream outStream;
                    // FileMode.Create truncates any earlier PLUSEND.GEN, and FileShare.None keeps
                    // other processes out until it is closed.
                    outStream = new FileStream(m_sSendFolderPath + "\\PLUSEND.GEN",FileMode.Create,FileAccess.Write,FileShare.None);
                    // The inner loop keeps appending to the same stream. It stops on a write
                    // error, a missing table, the end of the queue, or the first command
                    // IsCompatibleCmd rejects.
                    while (!bFinished)
                    {
                        SlpDbServerTable table = db.GetServerTable(cmd.m_nTableId);
                        if (table != null)
                        {
                            rVal = table.m_clientTable.WriteToFile(cmd, this, outStream);
                            if (rVal != SlpErrCode.OK)
                                bFinished = true;
                        }
                        else
                            bFinished = true;
                        if (!bFinished)
                        {
                            // Looks at the next queue slot; nextCmd holds the command just
                            // written, so it can be compared with the candidate.
                            nNextCmd++;
                            nextCmd = cmd;
                            lock (m_aCmdQueue)
                            {
                                if (nNextCmd < m_aCmdQueue.Count)
                                {
                                    cmd = (SlpScaleCmd)m_aCmdQueue[nNextCmd];
                                    if (IsCompatibleCmd(nextCmd,cmd))
                                        cmd.m_nStatus = SlpScaleCmdStatus.Executing;
                                    else
                                        bFinished = true;
                                }
                                else
                                    bFinished = true;
                            }
                        }
                    }// while (!bFinished)
                    // The file must be closed before the driver runs, so the batch sees the
                    // complete file.
                    outStream.Close();
                    // The driver runs only if every write in the batch succeeded; otherwise the
                    // error code is logged.
                    if (rVal == SlpErrCode.OK)
                        rVal = RunDigiDriver(cmd);
                    else
                    {
                        SlpApp.theApp.m_EventLog.LogError("Error in Digi comms");
                        SlpApp.theApp.m_EventLog.LogError(rVal);
                    }
                }
                else
                    bFinished = true;
                UpdateCommandStatus();

            }// while (!bFinished)
            UpdateScaleStatus();
        }

        /// <summary>
        /// Reads incoming data for receive commands through each table's ReadFromFile. A successful
        /// read ends the loop. A failed read sets slpScaleCmdResultErrorOnSlp, logs the error and
        /// stores the code on the request status, then the loop fetches the next command index.
        /// </summary>
        public override void DoReceiveOp()
        {
            m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
            bool bFinished = false;
            int nNextCmd;

            SlpScaleCmd cmd;

            InitOpData();
            m_CurrentCmd = null;
            while (!bFinished)
            {// loop through all commands until done
                nNextCmd = GetNextCommandIdx();
                if (nNextCmd < 0 || nNextCmd >= m_aCmdQueue.Count)
                    return;
                // lock the command queue prior to accessing/processing
                lock (m_aCmdQueue)
                    cmd = (SlpScaleCmd)m_aCmdQueue[nNextCmd];

                if (cmd.IsReceiveCmd && cmd.m_nOp != SlpScaleOp.slpScaleOpReceiveNonDb)
                {
                    SlpDb db = GetDatabase(cmd);
                    if (db == null)
                    {
                        bFinished = true;
                        // Because bFinished is set, continue exits the loop without calling
                        // UpdateCommandStatus for this command.
                        continue;
                    }
                    SlpDbServerTable table = db.GetServerTable(cmd.m_nTableId);
                    if (table == null)
                    {
                        bFinished = true;
                        continue;
                    }
                    SlpErrCode errVal = table.m_clientTable.ReadFromFile(cmd, this);
                    if (errVal != SlpErrCode.OK)
                    {
                        m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
                        LogEvent(SlpScaleLog.LogError, "Error processing received data : Error = " + SlpUtils.GetErrorMessage(errVal));
                        if (cmd != null && cmd.m_RequestSts != null)
                            cmd.m_RequestSts.m_nErrorCode = errVal;
                    }
                    else
                        bFinished = true;
                }
                else
                    bFinished = true;

                UpdateCommandStatus();

            }// while (!bFinished)
            UpdateScaleStatus();
        }

        /// <summary>
        /// Reads only the first line of the driver's error log. The number between the first '['
        /// and the first ']' becomes the scale error code plus 500. For example, "E [12] timeout"
        /// gives nFirst 2, nLast 5 and length 2, so the code is 512 and the text is " timeout".
        /// </summary>
        public void ProcessDigiError(string sErrorLogFile, SlpScaleCmd cmd)
        {
            StreamReader fileStream = null;
            try
            {
                fileStream = new StreamReader(sErrorLogFile);
                string sLine = fileStream.ReadLine();
                // An empty log makes ReadLine return null. The IndexOf call then throws, the outer
                // catch logs it, and AddScaleCommsErrorToLog is skipped.
                int nFirst = sLine.IndexOf('[');
                int nLast = sLine.IndexOf(']');
                int nCodeLen = nLast - nFirst - 1;
                // '[' must not be the first character, and the code must be 1 to 7 characters
                // long. Otherwise m_nScaleErrorCode keeps its earlier value and is still logged
                // below.
                if (nFirst > 0 && nCodeLen > 0 && nCodeLen < 8)
                {
                    try
                    {
                        m_nScaleErrorCode = Convert.ToInt32(sLine.Substring(nFirst+1,nCodeLen));
                        m_nScaleErrorCode += 500;   // offset by 500 in error sheet
                        if (nLast + 1 < sLine.Length)
                        {
                            string szComms = sLine.Substring(nLast + 1);
                            SlpFieldValue val;
                            // m_CommsErrorCodes is kept in ascending m_nValue order. A new code is
                            // inserted before the first larger entry, and an equal entry stops the
                            // scan with no insert. Setting i to Count ends the for loop. A code
                            // larger than every entry is not added.
                            for (int i = 0; i < SlpApp.theApp.theSetup.m_CommsErrorCodes.Count; i++)
                            {
                                val = (SlpFieldValue)SlpApp.theApp.theSetup.m_CommsErrorCodes[i];
                                if (m_nScaleErrorCode < val.m_nValue)
                                {
                                    val = new SlpFieldValue(m_nScaleErrorCode, szComms);
                                    SlpApp.theApp.theSetup.m_CommsErrorCodes.Insert(i,val);
                                    i = SlpApp.theApp.theSetup.m_CommsErrorCodes.Count;
                                }
                                else if (m_nScaleErrorCode == val.m_nValue)
                                    i = SlpApp.theApp.theSetup.m_CommsErrorCodes.Count;
                            }
                        }
                    }
                    catch
                    {
                        // A non-numeric code between the brackets lands here and becomes error 1.
                        m_nScaleErrorCode = 1; // general error
                    }
                }
                AddScaleCommsErrorToLog(cmd);
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
            }
            finally
            {
                if (fileStream != null)
                    fileStream.Close();
            }
        }
        public SlpErrCode RunDigiDriver(SlpScaleCmd cmd)
        {
            SlpErrCode rVal = SlpErrCode.OK;
            try
            {
                string szDriver = m_sSendFolderPath + "\\DigiSend.bat";
                string szErrorFile = m_sSendFolderPath + "\\wgenerr.log";
                // A stale error log is deleted first, so a log present after the run can only come
                // from this run.
                if (File.Exists(szErrorFile))
                    File.Delete(szErrorFile);
                if (File.Exists(szDriver))
                {
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo = new System.Diagnostics.ProcessStartInfo(szDriver);
                    process.Start();
                    m_bIsConnected = true;
                    // Waits up to 30000 ms (30 s). On timeout, neither the error log nor the
                    // success message is handled, and the result stays OK.
                    if (process.WaitForExit(30000))
                    {
                        if (File.Exists(szErrorFile))
                            ProcessDigiError(szErrorFile, cmd);
                        else
                            LogEvent(SlpScaleLog.LogNotify, Resource.ResourceManage.GetString("MsgSentToDigi"));
                    }
                }
                else
                {
                    string szMsg = string.Format(Resource.ResourceManage.GetString("MsgFileScalePathError"), szDriver);
                    LogEvent(SlpScaleLog.LogNotify, szMsg);
                    SlpApp.theApp.m_EventLog.LogMessage(szMsg);
                    // A missing DigiSend.bat marks the scale disconnected and returns
                    // FileNotExist.
                    rVal = SlpErrCode.FileNotExist;
                    m_bIsConnected = false;
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                // Any exception while deleting the log or starting or waiting for the process is
                // logged and returned as InternalSoftError.
                rVal = SlpErrCode.InternalSoftError;
            }
            return rVal;
        }


    }
}
