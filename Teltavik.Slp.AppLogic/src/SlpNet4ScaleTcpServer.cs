/*
 * Runs the server side of the Net4 scale link: each call reads one 16-byte header, then a series
 * of 14-byte sub-headers, each followed by a data block, and routes the collected blocks by
 * message number (3001, 23, 49, 89, or anything else). Message 3001 answers with a 68-byte
 * sequence reply, 23 merges error-log rows into the scale's error list, 49 writes sales rows into
 * database 3 table 1, and 89 writes into database 2 table 6 or builds text through the table
 * helpers. Every other reply is a fixed 64-byte ASCII frame that copies its first 7 bytes from the
 * received header. Message 49 relies on per-IP dictionaries shared by all connections, keyed by
 * the remote address string: an in-flight list used to drop identical telegrams, and a queue, a
 * processing flag and a next-item gate that let one transaction per address into the database
 * section at a time, in arrival order. The CSV label and date lists are instance fields, so every
 * connection served by this object shares them.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.VisualBasic.CompilerServices;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Server for scales that speak the Net4 framing; the base class owns the socket, Read, Send,
    /// logging and database open and close helpers used here.
    /// </summary>
    public class SlpNet4ScaleTcpServer : SlpTcpServer
    {
        /// <summary>
        /// Timeout passed to every sub-header and data-block read inside the receive loop.
        /// </summary>
        private const int timerMultiBlocks = 30000; //ms
        /// <summary>
        /// A header read counts only if it returns exactly this many bytes. The layout used by
        /// ConvertHeaderToBin is 1 command-type digit, 4 skipped bytes, 2 filler bytes and a
        /// 9-digit size (1+4+2+9 = 16). ReceivedDatas also passes this value as the NG error code
        /// for invalid data.
        /// </summary>
        private const int nSizeHeader = 16;		/* Data Size of cmd header */
        /// <summary>
        /// A 4-digit message number, a 1-digit request type and a 9-digit block size (4+1+9 = 14).
        /// The reply builders write the same three fields in the same order after the copied
        /// header.
        /// </summary>
        private const int nSizeSubHeader = 14;	/* Data Size of cmd specific header */	

        private object m_SyncObject = new object();   /* m_SyncObject lock object */

        /// <summary>
        /// Passed by ref to GetStringBuliderEndNet4 on the message-89 text path, so its value
        /// carries over from one call to the next.
        /// </summary>
        private string m_sReceiveDateTime = string.Empty;
        /// <summary>
        /// Cleared at the start of each message-89 text pass, then filled by the table helpers and
        /// read by GetStringBuliderEndNet4.
        /// </summary>
        private ArrayList m_sReceiveDateTimeforCSV = new ArrayList();
        private ArrayList m_sReceiveLabelRecNoforCSV = new ArrayList();

        /// <summary>
        /// Holds, per IP, the block lists of message-49 telegrams that are still being processed.
        /// An entry is added before processing and removed at the end of ProcessReceivedDatas, so
        /// only a copy that arrives while its twin is still in this list is dropped.
        /// </summary>
        private ConcurrentDictionary<string, List<ArrayList>> m_dicReceivedSTran = new ConcurrentDictionary<string, List<ArrayList>>();    /* Received data for duplicate check */
        /// <summary>
        /// One lock object per IP, created on first use, guarding that IP's entry in
        /// m_dicReceivedSTran.
        /// </summary>
        private Dictionary<string, object> LockObj_ReceivedStran = new Dictionary<string, object>();

        /// <summary>
        /// Per-IP FIFO of message-49 requests that arrived while another request for the same IP
        /// was running or already had the next turn.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentQueue<QueueDataForSTranData>> m_dicSTranQueue = new ConcurrentDictionary<string, ConcurrentQueue<QueueDataForSTranData>>();
        /// <summary>
        /// One lock object per IP, created in ReceivedDatas, guarding the enqueue decision and the
        /// dequeue-plus-gate update for that IP.
        /// </summary>
        private Dictionary<string, object> LockObj_Queue = new Dictionary<string, object>();
        /// <summary>
        /// True while a message-49 request for that IP holds its turn. Set in the ReceivedDatas
        /// wait loop and cleared at the end of ProcessReceivedDatas.
        /// </summary>
        private Dictionary<string, bool> m_dicProcessingSTran = new Dictionary<string, bool>();
        /// <summary>
        /// The dequeued request that may run next for each IP. A null value lets the first waiter
        /// through; otherwise only the waiter with the same m_sRecordNo may proceed.
        /// </summary>
        private Dictionary<string, QueueDataForSTranData> m_dicNextQueueDataForSTranData = new Dictionary<string, QueueDataForSTranData>();

        /*
        ***************************************************************************
        *  Constructor
        ***************************************************************************
        */

        /// <summary>
        /// SlpScaleTcpServer constructor
        /// </summary>
        /// <param name="port"> listener port number</param>
        public SlpNet4ScaleTcpServer(int port) : base(port)
        {
        }

        /// <summary>
        /// Process received data
        /// </summary>
        /// <param name="state">connection information</param>
        /// <returns></returns>
        public override SlpTcpSvrErrCode ProcessReceivedDatas(StateObject state)
        {
            // Stays NeedClose when the header is short, the size is negative or the command type
            // is not 2 or 3, telling the caller to drop the connection.
            SlpTcpSvrErrCode nRetVal = SlpTcpSvrErrCode.NeedClose;
            bool bRetVal = false;
            ArrayList aRcvBufferList = new ArrayList();
            int nRunCount = 0;

            StringBuilder sb = new StringBuilder();
            byte[] pBuffer;

            // The client session is created on first use and again whenever its session id is -1.
            // A failed login is answered with NG code 99.
            if(m_SlpClient == null || m_SlpClient.m_nSessionId == -1)
            {
                m_SlpClient = new SlpClient();

                if (m_SlpClient.ServerSideLogin("Administrator", null) != SlpErrCode.OK)
                {
                    SendNG(state, 99);
                    LogErrEvent( SlpScaleLog.LogError, "SlpScaleServer Failed to login." );
                    return SlpTcpSvrErrCode.NG;
                }
            }

            // Setup is reloaded for every message, so scale definitions used below (logging flag,
            // machine number, stored sequence number) reflect current settings.
            m_SlpClient.RefreshSetup();
            // The remote address string is the key for every per-IP dictionary and must match the
            // scale's configured address in GetScaleId.
            string sIpAddress = ((IPEndPoint)state.workSocket.RemoteEndPoint).Address.ToString();

            // Receive data.			
            int nRcvAllBytes = 0;
            lock (state)
            {
                // Fills state.header. Any result other than exactly 16 bytes, including 0 after a
                // caught exception, ends the call with NeedClose.
                nRcvAllBytes = ReceiveHeader(state, 3000000); // Wait for "timeout" seconds. 
            } 

            if (nRcvAllBytes != nSizeHeader)
            {
                return nRetVal;
            }

            SlpNet4Header aHeader = new SlpNet4Header();
            // Decodes command type and total size from state.header into aHeader.
            ConvertHeaderToBin(state, ref aHeader);
            // GetScaleId must run before the first LogEvent, because it sets state.sLogFileName
            // together with the scale id, model and stored sequence number that the later steps
            // and replies use.
            if (GetScaleId(state, sIpAddress) == -1)
            {
                SendNG(state, 99);
                LogErrEvent(SlpScaleLog.LogError, string.Format("Received data from unexpected scale {0} by SlpScaleServer.", sIpAddress));
                return SlpTcpSvrErrCode.NG;
            }
            
            LogEvent(state.sLogFileName, SlpScaleLog.LogReceive, state.header, nRcvAllBytes);

            // A zero total size returns NG without sending any reply.
            if (aHeader.m_nSize == 0)
            {
                return SlpTcpSvrErrCode.NG;
            }
            else if (aHeader.m_nSize < 0 || (aHeader.m_nCmdType != 2 && aHeader.m_nCmdType != 3))
            {
                return nRetVal;
            }

            int nRemainBytes = 0;
            int nBlkCount = 0;

            // The total size covers every sub-header plus its block. For example, 114 = one
            // 14-byte sub-header plus a 100-byte block: after the sub-header nBlkCount is 14,
            // after the block it is 114, and the loop ends.
            int nSizeAll = aHeader.m_nSize;
            int nBlockSize = 0;

            aRcvBufferList.Clear();
            bRetVal = true;

            // The loop runs until the announced total is consumed or a sub-header ends it. If
            // ReadBlock returns nothing, only the 14 sub-header bytes are counted and the loop
            // tries the next sub-header.
            while (bRetVal && nBlkCount < nSizeAll)
            {
                // Fewer than 14 announced bytes left cannot hold another sub-header; see the else
                // branch below.
                if ((nSizeAll - nBlkCount) >= nSizeSubHeader)
                {
                    // Returns the block size from the sub-header and, as a side effect, stores the
                    // message number and request type on state.
                    nBlockSize = ReceiveSubHeader(state, timerMultiBlocks);

                    if (nBlockSize > 0)
                    {
                        nBlkCount += nSizeSubHeader;
                        nRemainBytes = ReadBlock(ref state, nBlockSize, timerMultiBlocks, out pBuffer);
                        // Only a block with at least one byte is logged, counted and kept. A short
                        // block is kept at its shorter length.
                        if( nRemainBytes > 0 )
                        {
                            LogEvent(state.sLogFileName, SlpScaleLog.LogReceive, pBuffer, nRemainBytes);
                            nBlkCount += nRemainBytes;
                            aRcvBufferList.Add(pBuffer);
                            nRetVal = SlpTcpSvrErrCode.OK;
                        }
                    }
                    else if (state.nMsgNo == 3013)
                    {   /* Subheader rcv end message only */
                        SendOK(state);
                        bRetVal = false;
                        nRetVal = SlpTcpSvrErrCode.OK;
                    }
                    else
                    {
                        bRetVal = false;
                        nRetVal = SlpTcpSvrErrCode.NG;
                    }
                }
                else
                {
                    // Example: a total of 120 with 114 consumed leaves 6 bytes. The loop is forced
                    // to end, and NeedClose overrides any earlier OK, so nothing collected is
                    // processed.
                    nBlkCount = nSizeAll;
                    nRetVal = SlpTcpSvrErrCode.NeedClose;
                }

            } // end While(bRetVal && nBlkCount < nSizeAll)
            // Processing happens only when the last loop step left OK and at least one block was
            // kept.
            if(aRcvBufferList.Count > 0 && nRetVal == SlpTcpSvrErrCode.OK)
            {
                int nRecvReceiptNo = 0;
                // Message 3001 has no sequence number to read. For all others, bytes 4..7 of the
                // first block become state.nRcvSequenceNo, which is echoed in replies and compared
                // in ReceivedDatas.
                if(state.nMsgNo != 3001)
                {
                    GetSequenceNo(state, (byte[])aRcvBufferList[0]);
                }
                object SyncLockObj;
                // Message-49 duplicate check against telegrams still in flight from the same IP,
                // done under that IP's lock so the check and the registration below happen as one
                // step.
                if (state.nMsgNo == 49)
                {
                    if (!LockObj_ReceivedStran.ContainsKey(sIpAddress))
                    {
                        LockObj_ReceivedStran.Add(sIpAddress, new object());
                    }
                    SyncLockObj = LockObj_ReceivedStran[sIpAddress];
                    lock (SyncLockObj)
                    {
                        if (m_dicReceivedSTran.ContainsKey(sIpAddress))
                        {
                            foreach (ArrayList arrData in m_dicReceivedSTran[sIpAddress])
                            {
                                // Only the first block of each list is compared, and only when the
                                // lengths match.
                                if (((byte[])arrData[0]).Length == ((byte[])aRcvBufferList[0]).Length)
                                {
                                    bool isSameData = true;
                                    for (int j = 0; j < ((byte[])aRcvBufferList[0]).Length; j++)
                                    {
                                        // Bytes 0..3 and 8 onward must match. Bytes 4..7 are where
                                        // GetSequenceNo reads the sequence number, so a resend
                                        // that differs only in its sequence number counts as the
                                        // same telegram.
                                        if (3 >= j || j >= 8) // skip sequence number
                                        {
                                            // Comparing the ToString forms of two bytes is the
                                            // same as comparing their numeric values.
                                            if (((byte[])arrData[0])[j].ToString() != ((byte[])aRcvBufferList[0])[j].ToString())
                                            {
                                                isSameData = false;
                                                break;
                                            }
                                        }
                                    }
                                    if (isSameData)
                                    {
                                        // Exist data
                                        SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= Skip receive: Same Telegram");
                                        // The duplicate is acknowledged without being stored.
                                        // SendOK also records its sequence number as the last
                                        // accepted one.
                                        SendOK(state);
                                        return SlpTcpSvrErrCode.OK;
                                    }
                                }
                            }
                        }

                        // Registers this telegram as in flight so that an identical copy arriving
                        // before the removal at the end of this method is skipped.
                        if (m_dicReceivedSTran.ContainsKey(sIpAddress))
                        {
                            m_dicReceivedSTran[sIpAddress].Add(aRcvBufferList);
                        }
                        else
                        {
                            m_dicReceivedSTran.TryAdd(sIpAddress, new List<ArrayList>());
                            m_dicReceivedSTran[sIpAddress].Add(aRcvBufferList);
                        }
                    }
                }
                // Message 89 goes to the database path (ReceivedDatas with database 2, table 6)
                // when the setting is off or the test flag is set. Otherwise it goes to the
                // text-building overload.
                if (state.nMsgNo == 89)
                {
                    // The Net4 CSV format is used unless the setting requests the alternative text
                    // format, or unless IsTaiwanAlrezaMeatCutTest is set.
                    if (!SlpUtils.GetSetting(SlpSettingId.IN_BATCH_NET4_SAME_NET3_SALES) || SlpUtils.IsTaiwanAlrezaMeatCutTest)
                    {
                        bRetVal = DoReceivedDatas(state, aRcvBufferList, out nRecvReceiptNo);
                    }
                    else
                    {
                        // BIZERBA format
                        ArrayList aFieldIdList = new ArrayList();
                        int deptNo = 0;
                        // The text path collects into sb, aFieldIdList and deptNo. The result is
                        // then handed to GetStringBuliderEndNet4 together with the shared CSV
                        // lists, and success is assumed whatever the overload returned.
                        bRetVal = DoReceivedDatas(state, aRcvBufferList, nRunCount, ref sb, ref aFieldIdList, ref deptNo);
                        SlpApp.TableTranProd.GetStringBuliderEndNet4(state.nScaleId, (SlpScaleModel)state.nModel, sb, aFieldIdList, m_sReceiveLabelRecNoforCSV, m_sReceiveDateTimeforCSV, deptNo, ref m_sReceiveDateTime);
                        bRetVal = true;
                    }
                }
                else
                {
                    bRetVal = true;
                    // Handles 3001, 23, 49 and unknown numbers. Unknown numbers get NG 15 inside
                    // DoReceivedDatas and return false, so this method returns NG.
                    bRetVal &= DoReceivedDatas(state, aRcvBufferList, out nRecvReceiptNo);
                }
                if (bRetVal)
                {
                    // Message 3001 gets no OK here because SendSequenseNo has already sent its own
                    // 68-byte reply.
                    if (state.nMsgNo != 3001)
                    {
                        SendOK(state);
                        if (state.nMsgNo == 49)  //2742
                        {
                            SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 11.Send OK response.");
                        }
                    }

                    if (state.nMsgNo == 49)  //2742
                    {
                        // Runs after the OK has been sent, so the export result never changes the
                        // reply. nRecvReceiptNo comes from the last row ReceivedDatas stored.
                        if (SlpUtils.GetSetting(SlpSettingId.EXPORT_2742_DATA_TO_TEXT_FILE) || SlpUtils.GetSetting(SlpSettingId.EXPORT_2742_DATA_TO_TEXT_FILE_NET4))
                        {
                            SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 12.Start ExportToText.");
                            ExportToText(state, nRecvReceiptNo);    /* Create txt for pre-pack */
                            SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 13.Finish ExportToText.");
                        }
                    }

                    nRetVal = SlpTcpSvrErrCode.OK;
                }
                else
                {
                    nRetVal = SlpTcpSvrErrCode.NG;
                }

                // Hands the turn to the next queued message-49 request for this IP. It runs after
                // the reply whether processing succeeded or not, but is skipped when a duplicate
                // returned early above.
                if (state.nMsgNo == 49)  //2742
                {
                    QueueDataForSTranData deqData = null;
                    
                    SyncLockObj = LockObj_Queue[sIpAddress];
                    lock (SyncLockObj)
                    {
                        // The dequeued item, or null when the queue is empty, becomes the gate. It
                        // is written before the flag is cleared, so a waiter polling in
                        // ReceivedDatas already sees the new gate when the flag drops. Example: A
                        // runs while B waits in the queue; here B becomes the gate, the flag is
                        // cleared, and only B's loop matches its record number and proceeds.
                        m_dicSTranQueue[sIpAddress].TryDequeue(out deqData);
                        m_dicNextQueueDataForSTranData[sIpAddress] = deqData;
                    }
                    if (deqData != null)
                    {
                        SlpApp.theApp.m_EventLog.LogMessage(string.Format("<Receive Sales Transaction Data> [IP]={0}  [Message]= 14.Done TryDequeue.    [2742:RESULT SEQUENCIAL No.]= {1}  [Queue.Count]= {2}", sIpAddress, deqData.m_sRecordNo, m_dicSTranQueue[sIpAddress].Count));
                    }
                    else
                    {
                        SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 14.Done TryDequeue. Queue is empty.");
                    }
                    m_dicProcessingSTran[sIpAddress] = false;

                    SyncLockObj = LockObj_ReceivedStran[sIpAddress];
                    lock (SyncLockObj)
                    {
                        // Removing this list lets a later identical telegram from the same IP be
                        // processed normally.
                        m_dicReceivedSTran[sIpAddress].Remove(aRcvBufferList);
                    }
                }
            }
            return nRetVal;
        }

        #region Util

        /// <summary>
        /// Read a data block of the given size in pieces, so that memory grows with the data received.
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="nBlockSize">announced block size</param>
        /// <param name="nReceiveTimeOut">timeout</param>
        /// <param name="pBuffer">received data</param>
        /// <returns>numbers of received bytes</returns>
        private int ReadBlock(ref StateObject state, int nBlockSize, int nReceiveTimeOut, out byte[] pBuffer)
        {
            // Reads the announced block in pieces of at most 64 KiB, so the buffer grows only with
            // bytes that actually arrive. Example: 150000 announced gives reads of 65536, 65536
            // and 18928.
            int nTotal = 0;
            byte[] chunk = new byte[Math.Min(nBlockSize, 65536)];
            using (MemoryStream ms = new MemoryStream())
            {
                while (nTotal < nBlockSize)
                {
                    int nWant = Math.Min(chunk.Length, nBlockSize - nTotal);
                    int nRead = Read(ref state, chunk, nWant, nReceiveTimeOut);
                    // A read of zero or fewer bytes stops the loop, and the bytes gathered so far
                    // are returned.
                    if (nRead <= 0)
                    {
                        break;
                    }
                    ms.Write(chunk, 0, nRead);
                    nTotal += nRead;
                    // A read shorter than requested also stops the loop. The caller then gets
                    // fewer bytes than announced and counts only those.
                    if (nRead < nWant)
                    {
                        break;
                    }
                }
                pBuffer = ms.ToArray();
            }
            return nTotal;
        }

        /// <summary>
        /// Get sequence number.
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="aRcvBuffer">received data</param>
        /// <returns></returns>
        private void GetSequenceNo(StateObject state, byte[] aRcvBuffer)
        {
            // Convert from ascii
            int nOffset = 4;
            // Reads a 4-character number starting at offset 4 of the first block. These are the
            // same bytes the message-49 duplicate check skips.
            lock (state)
            {
                state.nRcvSequenceNo = SlpConvert.Ascii2Num(Encoding.ASCII, aRcvBuffer, ref nOffset, 4);
            }
        }

        /// <summary>
        /// Receive data on connection(header)
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="nReceiveTimeOut">receive timeout</param>
        /// <returns>numbers of received bytes</returns>
        protected override int ReceiveHeader(StateObject state, int nReceiveTimeOut)
        {
            int nRcvAllSize = 0;

            try
            {
                // Reads the full header into the connection's own state.header buffer, which
                // ConvertHeaderToBin and the reply builders read later.
                nRcvAllSize += Read(ref state, state.header, nSizeHeader, nReceiveTimeOut);// wait for first byte
            }
            catch (Exception ex)
            {
                // An exception is reported through HandleException and turned into 0 bytes, which
                // ProcessReceivedDatas treats as a short header.
                nRcvAllSize = 0;
                HandleException(ex);
            }

            return nRcvAllSize;
        }

        /// <summary>
        /// Receive data on connection(sub header)
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="nReceiveTimeOut">timeout</param>
        /// <returns>numbers of received bytes</returns>
        protected override int ReceiveSubHeader(StateObject state, int nReceiveTimeOut)
        {
            int nRcvAllSize = 0;
            byte[] byteSubHeader = new byte[nSizeSubHeader];

            try
            {
                /* ReceiveByTcpIp */
                nRcvAllSize = Read(ref state, byteSubHeader, nSizeSubHeader, nReceiveTimeOut);

                if (nRcvAllSize > 0)
                {
                    // The raw sub-header is logged before decoding, so the comms log also shows
                    // partial sub-headers.
                    LogEvent(state.sLogFileName, SlpScaleLog.LogReceive, byteSubHeader, nRcvAllSize);
                }

                // Only a complete 14-byte sub-header is decoded. The return value then becomes the
                // block size instead of the byte count.
                if (nRcvAllSize == nSizeSubHeader)
                {
                    nRcvAllSize = ConvertSubHeaderToBin(state, byteSubHeader);
                }
            }
            catch (Exception ex)
            {
                nRcvAllSize = 0;
                HandleException(ex);
            }

            return nRcvAllSize;
        }

        /// <summary>
        /// Get scale id by ip address.
        /// </summary>
        /// <param name="state">connection state</param>
        /// <param name="sIpAddress">ip address</param>
        /// <returns>scale id</returns>
        protected override int GetScaleId(StateObject state, string sIpAddress)
        {
            int nScaleId = -1;

            SlpArrayList pScales = null;
		    // Scans the client's scale status list. The first scale whose address equals the
		    // remote address wins, and -1 means no scale matched.
		    m_SlpClient.GetScaleStatusList(out pScales);
            foreach (SlpScaleSts pScale in (ArrayList)pScales)
            {
                if(pScale.m_sAddress != null && pScale.m_sAddress == sIpAddress)
                {
                    nScaleId = pScale.m_nId;
                    SlpScaleDef pScaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);
                    lock (state)
                    {
                        // The comms log path is set only when logging is on for that scale, for
                        // example m_sLogFilePath + "\Scale3(" + address + ")CommsLog.txt" for
                        // scale id 3. Otherwise it is an empty string.
                        if (pScaleDef.m_bIsLogOn)
                        {
                            state.sLogFileName = m_sLogFilePath + string.Format("\\Scale{0}(", nScaleId) + sIpAddress + ")CommsLog.txt";
                        }
                        else
                        {
                            state.sLogFileName = "";
                        }
                        state.nScaleId = pScale.m_nId;
                        state.nModel = (int)pScale.m_nModel;
                        // The stored sequence number loaded here is the baseline that
                        // ReceivedDatas compares against the received one.
                        state.nSequenceNo = pScaleDef.m_nSequenseNo;
                    }
                    break;
                }
            }
            return nScaleId;
        }

        #endregion
        #region Process Received Datas
        /// <summary>
        /// Process received datas
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="aRcvBufferList">received data list</param>
        private bool DoReceivedDatas(StateObject state, ArrayList aRcvBufferList, out int nRecvReceiptNo)
        {
            // nRecvReceiptNo stays 0 unless message 49 or 89 reaches ReceivedDatas and stores a
            // row.
            nRecvReceiptNo = 0;
            bool nRetVal = false;

            switch (state.nMsgNo)
            {
                // The sequence reply doubles as the result: true unless building or sending it
                // threw.
                case 3001:
                    nRetVal = SendSequenseNo(state);
                    break;

                case 23:
                    nRetVal = ReceivedErrorLog(state, aRcvBufferList);
                    break;

                case 49:   /* 2742 Transaction data */
                    // Message 49 writes into database 3, table 1 (the same table ExportToText
                    // reads later).
                    nRetVal = ReceivedDatas(state, 3, 1, aRcvBufferList, out nRecvReceiptNo);
                    break;

                case 89:   /* Net4 Csv transaction data */
                    nRetVal = ReceivedDatas(state, 2, 6, aRcvBufferList, out nRecvReceiptNo);
                    break;

                default:
                    // Unknown message numbers are answered with NG code 15, and the method returns
                    // false.
                    SendNG(state, 15);
                    break;
            }

            return nRetVal;
        }

        /// <summary>
        /// Process received datas
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="aRcvBufferList">received data list</param>
        private bool DoReceivedDatas(StateObject state, ArrayList aRcvRecList, int nRunCount, ref StringBuilder sBulider, ref ArrayList aLabelSerialNoList, ref int deptNo)
        {
            bool nRetVal = false;

            if (state.nMsgNo == 89)
            {
                // The comma count here is kept only in a local variable and does not affect the
                // output.
                if (nRunCount == 0)
                {
                    int nCsvHeadDataCount = 0;

                    if (aRcvRecList.Count > 0)
                    {
                        byte[] _byteData = (byte[])aRcvRecList[0];
                        foreach (byte b in _byteData)
                        {
                            if (b == 0x2C) // ','
                            {
                                nCsvHeadDataCount++;
                            }
                        }
                    }
                }

                // Common
                ArrayList aFieldIdList = new ArrayList();
                ArrayList aValueList = new ArrayList();
                // The shared CSV lists start empty for each message, so only this message's labels
                // and times reach GetStringBuliderEndNet4.
                m_sReceiveDateTimeforCSV.Clear();
                m_sReceiveLabelRecNoforCSV.Clear();

                foreach (byte[] byteRcvData in aRcvRecList)
                {
                    // Each block is parsed on its own. Blocks that fail to parse or yield no
                    // fields or rows are skipped without a reply.
                    if (GetReceiveTranDataNet4(state, byteRcvData, out aFieldIdList, out aValueList) == SlpErrCode.OK)
                    {
                        if (aFieldIdList.Count > 0 && aValueList.Count > 0)
                        {
                            // The department number is column 1 of the first value row. With
                            // several blocks the last one wins, and int.Parse throws on a
                            // non-numeric value, which this method does not catch.
                            deptNo = int.Parse(((ArrayList)aValueList[0])[1].ToString());
                            ProcessReceivedTransactionNet4(state, aFieldIdList, aValueList, ref sBulider, ref aLabelSerialNoList);
                        }
                    }
                }
            }
            // The return value stays false on every path; the caller sets bRetVal to true after
            // this overload.
            return nRetVal;
        }

        /// <summary>
        /// Process received data
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="nDb">database id</param>
        /// <param name="nTableId">database id</param>
        /// <param name="aRcvBufferList">received data list</param>
        /// <returns></returns>
        private bool ReceivedDatas(StateObject state, int nDb, int nTableId, ArrayList aRcvBufferList, out int nRecvReceiptNo)
        {
            nRecvReceiptNo = 0;
            bool bRetVal = false;

            SlpErrCode nErr = SlpErrCode.OK;

            // A database id of 0 is rejected before anything is opened or sent.
            if (nDb == 0)
            {
                return bRetVal;
            }

            string sIpAddress = ((IPEndPoint)state.workSocket.RemoteEndPoint).Address.ToString();

            if (state.nMsgNo == 49)  //2742
            {
                // Per-IP queue state is created lazily on the first message 49 from that address.
                if(!m_dicProcessingSTran.ContainsKey(sIpAddress))
                {
                    m_dicProcessingSTran.Add(sIpAddress, false);
                }
                if(!m_dicSTranQueue.ContainsKey(sIpAddress))
                {
                    m_dicSTranQueue.TryAdd(sIpAddress, new ConcurrentQueue<QueueDataForSTranData>());
                }
                if(!m_dicNextQueueDataForSTranData.ContainsKey(sIpAddress))
                {
                    m_dicNextQueueDataForSTranData[sIpAddress] = null;
                }
                if(!LockObj_Queue.ContainsKey(sIpAddress))
                {
                    LockObj_Queue.Add(sIpAddress, new object());
                }

                QueueDataForSTranData qData = new QueueDataForSTranData();
                qData.m_State = state;
                qData.m_aRcvBufferList = aRcvBufferList;
                ArrayList aFieldIdList = new ArrayList();
                ArrayList aValueList = new ArrayList();
                // Parses only the first block to find the record number that identifies this
                // request in the queue.
                GetReceiveTranDataNet4(state, (byte[])aRcvBufferList[0], out aFieldIdList, out aValueList);
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    // The record number is taken from value row 0 at the position whose field id
                    // equals entry 74 of SALESTRANSATIONFIELDSIDLIST. If no field matches, it
                    // stays an empty string.
                    if (aFieldIdList[i].ToString() == SlpApp.TableSalesTransactionData.SALESTRANSATIONFIELDSIDLIST[74])
                    {
                        qData.m_sRecordNo = ((ArrayList)aValueList[0])[i].ToString();
                        break;
                    }
                }

                object SyncLockObj = LockObj_Queue[sIpAddress];
                lock (SyncLockObj)
                {
                    // A request is queued only when another is running or a gate is already set.
                    // With the IP idle, it skips the queue and goes straight to the wait loop
                    // below.
                    if (m_dicProcessingSTran[sIpAddress] || m_dicNextQueueDataForSTranData[sIpAddress] != null)
                    {
                        m_dicSTranQueue[sIpAddress].Enqueue(qData);
                        SlpApp.theApp.m_EventLog.LogMessage(string.Format("<Receive Sales Transaction Data> [IP]={0}  [Message]= 0.Done EnQueue  [2742:RESULT SEQUENCIAL No.]= {1}  [Queue.Count]= {2}", sIpAddress, qData.m_sRecordNo, m_dicSTranQueue[sIpAddress].Count));
                    }
                }

                // Polls every 10 ms until no request holds the turn and either no gate is set or
                // the gate carries this request's record number. The request then takes the turn
                // by setting the flag.
                while (true)
                {
                    if (!m_dicProcessingSTran[sIpAddress])
                    {
                        if (m_dicNextQueueDataForSTranData[sIpAddress] == null || m_dicNextQueueDataForSTranData[sIpAddress].m_sRecordNo == qData.m_sRecordNo)
                        {
                            m_dicProcessingSTran[sIpAddress] = true;
                            break;
                        }
                    }

                    Thread.Sleep(10);
                }
                SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 1.Search DB for specified ID.  [2742:RESULT SEQUENCIAL No.]= " + qData.m_sRecordNo);
            }

            // The open index must be handed back to CloseDataBase. The finally block below does so
            // once the open has succeeded.
            int nDbIndex = this.OpenDataBase(state, nDb, false);
            if (nDbIndex == -1)
            {
                SendNG(state, 99);
                string sErrMsg = string.Format("[Receive SalesTransactionData] {0} (Scale ID = {1})", SlpUtils.GetErrorMessage(SlpErrCode.DbNotOpen), state.nScaleId);
                LogErrEvent(SlpScaleLog.LogError, sErrMsg);
                return bRetVal;
            }
            try
            {
                if (state.nMsgNo == 49)  //2742
                {
                    SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 2.Get DB for specified ID.");
                }
                SlpDb pRetrievedDb = this.GetDatabase(nDb, nDbIndex);
                if(pRetrievedDb == null)
                {
                    SendNG(state, 99);
                    LogErrEvent( SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError) );
                    return bRetVal;
                }
                if (state.nMsgNo == 49)  //2742
                {
                    SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 3.Lock the retrieved DB.");
                }
                // Locking the database object serializes every connection that works on the same
                // database instance for the parse, store and update steps.
                lock (pRetrievedDb)
                {
                    if (state.nMsgNo == 49)  //2742
                    {
                        SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 4.Acquired DB locked.");
                    }
                    ArrayList aFieldIdList = new ArrayList();
                    ArrayList aValueList = new ArrayList();

                    SlpDbServerTable pServerTable = pRetrievedDb.GetServerTable(nTableId);
                    if(pServerTable == null)
                    {
                        SendNG(state, 99);
                        LogErrEvent( SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError) );
                        return bRetVal;
                    }
                    if (state.nMsgNo == 49)  //2742
                    {
                        SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 5.Retrieve DataTable.");
                    }
					DataTable pDataTable = pServerTable.GetDataTable();
					if(pDataTable == null)
                    {
                        SendNG(state, 99);
                        LogErrEvent( SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError) );
                        return bRetVal;
                    }
                    // A scale object is built from the current definition for this message only
                    // and passed to the parse and serialize helpers.
                    SlpScale pScale = new SlpNet4Scale((SlpNet4ScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(state.nScaleId), "", SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);

                    foreach (byte[] byteRcvData in aRcvBufferList)
                    {
                        // Blocks of exactly 34 bytes are skipped. Parsing starts at offset 34, so
                        // such a block carries no data lines.
                        if (byteRcvData.Length != 34)
                        {
                            // Get received data
                            if (nErr == SlpErrCode.OK)
                            {
                                nErr = pServerTable.m_clientTable.GetReceiveDataNet4(pScale, pServerTable, byteRcvData, out aFieldIdList, out aValueList);
                            }
                            if (nErr == SlpErrCode.OK && aFieldIdList.Count > 0 && aValueList.Count > 0)
                            {
                                // Update server db
                                SlpCommsSerialize pComms = new SlpCommsSerialize(byteRcvData,
                                                    byteRcvData.Length, true, pScale,
                                                    pServerTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                                // A received sequence number equal to the last accepted one skips
                                // the block without storing it. Example: stored 12 and received 12
                                // skips the block; received 13 stores it, and SendOK later records
                                // 13.
                                if (state.nRcvSequenceNo == state.nSequenceNo)
                                {
                                    SlpApp.theApp.m_EventLog.LogMessage(string.Format("Received the same sequence no.  [IP]={0}  [Sequence No]= {1}", sIpAddress, state.nSequenceNo));
                                    continue;
                                }
                                for (int i = 0; i < aValueList.Count; i++)
                                {
                                    ArrayList aValues = (ArrayList)aValueList[i];
                                    DataRow pNewRow = null;
                                    Int64 nNewCommsId = -1;
                                    bool bSltSystemRecChg = false;
                                    bool bForceCommsRecordCreation = false;
                                    // Each value row becomes a record in pDataTable. nErr is
                                    // checked only after the loop, so it carries the result of the
                                    // last row.
                                    nErr = pServerTable.m_clientTable.ProcessReceivedRecordNet4(pComms, pDataTable, aFieldIdList, aValues, out pNewRow, out nNewCommsId, ref bForceCommsRecordCreation, ref bSltSystemRecChg, false);
                                    if (state.nMsgNo == 49)  //2742
                                    {
                                        /* 2742 */
                                        nRecvReceiptNo = pServerTable.m_clientTable.GetNumericValue(pNewRow, 12);
                                        SlpApp.theApp.m_EventLog.LogMessage(string.Format("<Receive Sales Transaction Data> [IP]={0}  [Receipt No]= {1}", sIpAddress, nRecvReceiptNo));
                                        /* 2742 */
                                    }
                                }
                                if (nErr == SlpErrCode.OK)
                                {
                                    continue;
                                }
                                else
                                {
                                    SendNG(state, 3);
                                    LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(nErr));
                                    return false;
                                }

                            }
                            else
                            {
                                // Invalid data is answered with NG code 16 (nSizeHeader). Any
                                // other error, including a successful parse that produced no
                                // fields or no rows, is answered with NG code 3.
                                if (nErr == SlpErrCode.ScaleReceiveDataInvalid)
                                {
                                    SendNG(state, nSizeHeader);
                                    LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(nErr));
                                    return false;
                                }
                                else
                                {
                                    SendNG(state, 3);
                                    LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(nErr));
                                    return false;
                                }
                            }
                        }
                    } /* end foreach (byte[] aRcvData in aRcvBufferList) */

                    /* Update DB */
                    if (pServerTable.UpdateChanges(sIpAddress, state.nMsgNo) != SlpErrCode.OK)
                    {
                        SendNG(state, 99);
                        LogErrEvent(SlpScaleLog.LogError, "Failed to update database by SlpScaleTcpServer.");
                        return false;
                    }
                    bRetVal = true;
                    
                    if (state.nMsgNo == 49)  //2742
                    {
                        SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 8.Upate changes in DBMS.");
                    }
                } /* end lock */

                if (state.nMsgNo == 49)  //2742
                {
                    SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 9.Unlock the retrieved DB.");
                }
            }
            catch (Exception ex)
            {
                // Any exception in the database section is answered with NG 99 and reported
                // through HandleException.
                SendNG(state, 99);
                HandleException (ex);
                bRetVal = false;
            }
            finally
            {
                // Runs on every exit after a successful open, including the early returns inside
                // the lock.
                CloseDataBase(nDb, nDbIndex);
                if (state.nMsgNo == 49)  //2742
                {
                    SlpApp.theApp.m_EventLog.LogMessage("<Receive Sales Transaction Data> [IP]=" + sIpAddress + "  [Message]= 10.Closed DB.");
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Analyze received data for Net4
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="aRcvBufferList">received data list</param>
        private SlpErrCode ProcessReceivedTransactionNet4(StateObject state, ArrayList aFieldIdList, ArrayList aValueList, ref StringBuilder sb, ref ArrayList aLabelSerialNoList)
        {
            SlpErrCode nErr = SlpErrCode.OK;
            try
            {
                // Both branches open database 1 and work on server table 1 under its lock. The
                // setting decides whether CreateBIZERBAFormatNet4 writes into sb, or
                // ExportToTextNet4 does so with table 135 as well, in which case both tables must
                // exist.
                if (SlpUtils.GetSetting(SlpSettingId.DB_MASTER_3600SCALE))
                {
                    int nDbIndex = this.OpenDataBase(state, 1, false);
                    if (nDbIndex == -1)
                    {
                        return nErr;
                    }
                    try
                    {
                        SlpDb pRetrievedDb = this.GetDatabase(1, nDbIndex);      //2691 tran
                        if (pRetrievedDb == null)
                        {
                            LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError));
                            CloseDataBase(1, nDbIndex);
                            return nErr;
                        }
                        lock (pRetrievedDb)
                        {
                            SlpDbServerTable pDbSrvTable = pRetrievedDb.GetServerTable(1);
                            if (pDbSrvTable == null)
                            {
                                LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError));
                                CloseDataBase(1, nDbIndex);
                                return nErr;
                            }

                            nErr = SlpApp.TableTranProd.CreateBIZERBAFormatNet4(pDbSrvTable, aValueList, ref sb, aLabelSerialNoList, m_sReceiveLabelRecNoforCSV, m_sReceiveDateTimeforCSV);//2691 tran		
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from either branch reach the outer catch, which answers with
                        // NG 99 and reports them.
                        throw ex;
                    }
                    finally
                    {
                        CloseDataBase(1, nDbIndex);
                    }
                }
                else
                {
                    int nDbIndex = this.OpenDataBase(state, 1, false);
                    if (nDbIndex == -1)
                    {
                        return nErr;
                    }
                    try
                    {
                        SlpDb pRetrievedDb = this.GetDatabase(1, nDbIndex);      //2691 tran
                        if (pRetrievedDb == null)
                        {
                            LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError));
                            CloseDataBase(1, nDbIndex);
                            return nErr;
                        }
                        lock (pRetrievedDb)
                        {
                            SlpDbServerTable pDbSrvTable = pRetrievedDb.GetServerTable(1);

                            SlpDbServerTable pDbSrvTopTable = pRetrievedDb.GetServerTable(135);

                            if (pDbSrvTopTable == null || pDbSrvTable == null)
                            {
                                LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError));
                                CloseDataBase(1, nDbIndex);
                                return nErr;
                            }

                            SlpApp.TableTranProd.ExportToTextNet4(aFieldIdList, aValueList, ref sb, aLabelSerialNoList, m_sReceiveLabelRecNoforCSV, m_sReceiveDateTimeforCSV, pDbSrvTable, pDbSrvTopTable);//2691 tran		
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        CloseDataBase(1, nDbIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                SendNG(state, 99);
                HandleException(ex);
            }

            return nErr;
        }

        /// <summary>
        /// Analyze received data for Net4
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="aRcvData">received data</param>
        /// <param name="aFieldIdList">FieldId list</param>
        /// <param name="aValueList">Value list</param>
        /// <returns></returns>
        private SlpErrCode GetReceiveTranDataNet4(StateObject state, byte[] aRcvData, out ArrayList aFieldIdList, out ArrayList aValueList)
        {
            SlpErrCode nRetErr = SlpErrCode.OK;
            ArrayList fieldIdList = new ArrayList();
            ArrayList valueList = new ArrayList();

            // Data lines start after the first 34 bytes of the block. The first CRLF-terminated
            // line holds the field list, and each later line holds one value row.
            int nStartEndOffset = 34;
            int nDataLinesPos = 1;

            try
            {
                for (int i = nStartEndOffset; i < aRcvData.Length; i++)
                {
                    // A CR as the very last byte makes aRcvData[i + 1] throw. The catch below then
                    // answers NG 99 and returns DbOpenError with whatever was parsed so far.
                    if (aRcvData[i] == 0x0D && aRcvData[i + 1] == 0x0A)
                    {
                        // Each segment includes its trailing CRLF. Example: start 34 and CR at 41
                        // copy bytes 34..42, a length of 41 - 34 + 2 = 9.
                        byte[] validData = new byte[i - nStartEndOffset + 2];
                        Array.Copy(aRcvData, nStartEndOffset, validData, 0, i - nStartEndOffset + 2);
                        // The next segment starts at this CR rather than after the LF, so every
                        // value segment begins with CRLF. GetValueList checks for that CRLF and
                        // skips it.
                        nStartEndOffset = i;

                        if (nDataLinesPos == 1)
                        {
                            // Get FieldId
                            GetFieldsIdList(validData, ref fieldIdList);
                            nDataLinesPos++;
                        }
                        else
                        {
                            // GetValueList returns false for segments shorter than 3 bytes, which
                            // ends parsing.
                            if (!GetValueList(validData, ref valueList))
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SendNG(state, 99);
                HandleException(ex);
                nRetErr = SlpErrCode.DbOpenError;
            }

            // The out lists are assigned even after an exception, so callers always get non-null,
            // possibly partial, lists.
            aFieldIdList = fieldIdList;
            aValueList = valueList;

            return nRetErr;
        }

        /// <summary>
        /// Export 2742 data to text some file
        /// </summary>
        /// <param name="state">connection information</param>
        /// <returns>error code</returns>
        public SlpErrCode ExportToText(StateObject state, int nRecvReceiptNo)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            // Opens the same database 3 that message 49 wrote to. Database 1 is opened below as
            // the second table source for the export.
            int nDbIndex = OpenDataBase(state, 3, true);
            if (nDbIndex == -1)
            {
                LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError));
                return nErr;
            }
            try
            {
                SlpDb pRetrievedDb = GetDatabase(3, nDbIndex);      //2691 tran
                if (pRetrievedDb == null)
                {
                    LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError));
                    CloseDataBase(3, nDbIndex);
                    return nErr;
                }
                lock (pRetrievedDb)
                {
                    SlpDbServerTable pDbSrvTable = pRetrievedDb.GetServerTable(1);
                    if (pDbSrvTable == null)
                    {
                        LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError));
                        CloseDataBase(3, nDbIndex);
                        return nErr;
                    }
                    DataTable pClientData = pDbSrvTable.GetDataTable();
                    SlpScale pScale = new SlpNet4Scale((SlpNet4ScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(state.nScaleId), "", SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);

                    int nDbIndex2 = OpenDataBase(state, 1, false);
                    if (nDbIndex2 == -1)
                    {
                        LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError));
                        return nErr;
                    }
                    SlpDb pRetrievedDb2 = GetDatabase(1, nDbIndex2);      //2691 tran
                    if (pRetrievedDb2 == null)
                    {
                        LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError));
                        CloseDataBase(1, nDbIndex2);
                        return nErr;
                    }
                    SlpDbServerTable pDbSrvTable2 = pRetrievedDb2.GetServerTable(1);
                    if (pDbSrvTable2 == null)
                    {
                        LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbOpenError));
                        CloseDataBase(1, nDbIndex2);
                        return nErr;
                    }

                    /* Create text file  */
                    pDbSrvTable.m_clientTable.ExportToTextNet4(pScale, pClientData, pDbSrvTable2, nRecvReceiptNo);       //2691 tran		

                    // Required to update pServerTable
                    pDbSrvTable.UpdateChanges("", 0);
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged to the event log only; no reply is sent here because the
                // OK has already been sent.
                SlpApp.theApp.m_EventLog.LogException(ex);
                nErr = SlpErrCode.DbOpenError;
                CloseDataBase(3, nDbIndex);
            }
            return nErr;
        }

        /// <summary>
        /// Get Field ID list from received data
        /// </summary>
        /// <param name="byteFields">received data</param>
        /// <param name="fieldIdlist">ArrayList of Field ID list</param>
        private void GetFieldsIdList(byte[] byteFields, ref ArrayList fieldIdlist)
        {
            int nOffset = 0;   //Offset of pointer
            string sField = "0000";

            for (int i = 0; i < byteFields.Length; i++)
            {
                // Records the position of the latest colon. The value added at each separator is
                // the text between that colon and the separator.
                if (byteFields[i] == 0x3a) // ':' :Separator of FieldID and Name
                {
                    nOffset = i;
                }
                // Example: "a:bb,c:dd" followed by CRLF adds "bb" at the comma and "dd" at the CR.
                // A field with no colon before it on the line starts one byte after offset 0.
                if (byteFields[i] == 0x2C || (byteFields[i] == 0x0D && byteFields.Length > i + 1 && byteFields[i + 1] == 0x0A))  //',', CRLF
                {
                    int index = nOffset + 1;

                    sField = SlpConvert.Ascii2String(Encoding.UTF8, byteFields, ref index, i - nOffset - 1);
                    fieldIdlist.Add(sField);
                }
            }
        }

        /// <summary>
        /// Get value list from received data
        /// </summary>
        /// <param name="databytes">received data</param>
        /// <param name="valueList">ArrayList of value list</param>
        /// <returns></returns>
        private bool GetValueList(byte[] databytes, ref ArrayList valueList)
        {
            // Segments under 3 bytes, such as a bare CRLF, are treated as the end of the data.
            if (databytes.Length < 3)
            {
                return false;
            }
            int nOffset = 0;   //Offset of pointer

            string str = "";
            ArrayList aColVals = new ArrayList();

            // Skips the CRLF that each segment after the first starts with.
            if (databytes[0] == 0x0D && databytes[1] == 0x0A)    //CRLF at head
            {
                nOffset = 2;
            }
            for (int i = 1; i < databytes.Length; i++)
            {
                if (databytes[i] == 0x2C) //','
                {
                    int index = nOffset;
                    str = SlpConvert.Ascii2String(Encoding.UTF8, databytes, ref index, i - nOffset);
                    // A slice that opens with a quote but does not yet close with one lies inside
                    // a quoted value. nOffset is left where it is, so the next comma extends the
                    // slice. Example: "\"a,b\",c" yields "a,b" and then "c".
                    if ((str != "") && (str.Substring(0, 1) == @"""") && (str.Substring(str.Length - 1, 1) != @""""))
                    {
                        continue;
                    }
                    nOffset = i + 1;
                    // Removes backslash-quote pairs first, then any remaining quotes, so quoted
                    // values are stored without them.
                    str = str.Replace(@"\""", "");
                    str = str.Replace(@"""", "");

                    aColVals.Add(str);
                }
                // The CRLF at the end closes the last column and adds the row. Without a trailing
                // CRLF the method still returns true but adds no row.
                if ((databytes[i] == 0x0D) && databytes.Length > (i + 1) && (databytes[i + 1] == 0x0A))  //CRLF at tail
                {
                    int index = nOffset;
                    str = SlpConvert.Ascii2String(Encoding.UTF8, databytes, ref index, i - nOffset);
                    str = str.Replace(@"\""", "");
                    str = str.Replace(@"""", "");

                    aColVals.Add(str);
                    valueList.Add(aColVals);
                }
            }
            return true;
        }
		/// <summary>
		/// Process received datas
		/// </summary>
		/// <param name="state">connection information</param>
		/// <param name="aRcvBufferList">received data list</param>
		/// <returns></returns>
		public bool ReceivedErrorLog(StateObject state, ArrayList aRcvBufferList)
		{
			bool nRetVal = false;

            SlpArrayList pScaleElogList;
            SlpScaleElog pScaleElog = null;
            try
            {
                // The error list for this scale is looked up in the client's list. No list or no
                // entry for the scale returns false.
                if (m_SlpClient.GetScaleElogList(out pScaleElogList) != SlpErrCode.OK)
                {
                    return nRetVal;
                }
                foreach (SlpScaleElog nextScaleElog in (ArrayList)pScaleElogList)
                {
                    if (nextScaleElog.m_nId == state.nScaleId)
                    {
                        pScaleElog = nextScaleElog;
                        break;
                    }
                }
                if (pScaleElog == null)
                {
                    return nRetVal;
                }
                nRetVal = true;
                SlpScale pScale = new SlpNet4Scale((SlpNet4ScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(state.nScaleId), "", SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
                foreach (byte[] byteRcvData in aRcvBufferList)
                {
                    // Update serverdb
                    SlpCommsSerialize pComms = new SlpCommsSerialize(byteRcvData,
                                        byteRcvData.Length, true, pScale,
                                        null, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                    bool AddFlag = false;
                    // Get Received data
                    SlpScaleModel model = (SlpScaleModel)state.nModel;
                    // Any block shorter than 80 bytes stops the whole method with false, even
                    // after earlier blocks have been merged.
                    if (byteRcvData.Length < 80)
                    {
                        return false;
                    }

                    int nSubHeaderEnd = 0;
                    // The values start after the first CRLF. Without a CRLF, nSubHeaderEnd stays 0
                    // and the whole block is parsed.
                    for (int i = 0; i < byteRcvData.Length - 1; i++)
                    {
                        if (byteRcvData[i] == 0x0D && byteRcvData[i + 1] == 0x0A) // first CRLF ends the header
                        {
                            nSubHeaderEnd = i + 2;
                            break;
                        }
                    }

                    byte[] ElogData = new byte[byteRcvData.Length - nSubHeaderEnd];
                    Array.Copy(byteRcvData, nSubHeaderEnd, ElogData, 0, ElogData.Length);
                    ArrayList aValueList = new ArrayList();

                    if (!GetValueList(ElogData, ref aValueList))
                    {
                        return false;
                    }

					// Only the listed band models have their rows merged. For any other model the
					// block is parsed but nothing is stored, and the result stays true.
					if (model == SlpScaleModel.SLP_TWO_BAND_LINEAR || model== SlpScaleModel.SLP_TWO_BAND_CIRCULAR
                        || model == SlpScaleModel.SLP_THREE_BAND_CIRCULAR
                        || model == SlpScaleModel.SLP_FOUR_BAND_LINEAR || model == SlpScaleModel.SLP_FOUR_BAND_CIRCULAR)
                    {
						foreach (ArrayList aErrWarList in aValueList)
						{
							SlpScaleElogEntry errEntry = new SlpScaleElogEntry();
							string strDateTime = aErrWarList[2].ToString();
							// Column 2 is split as 4+2+2+2+2+2 digits into year, month, day, hour,
							// minute and second. A malformed value throws and ends in NG 99.
							errEntry.m_dtLastEvent = new DateTime(System.Convert.ToInt32(strDateTime.Substring(0, 4)), System.Convert.ToInt32(strDateTime.Substring(4, 2)), System.Convert.ToInt32(strDateTime.Substring(6, 2)), System.Convert.ToInt32(strDateTime.Substring(8, 2)), System.Convert.ToInt32(strDateTime.Substring(10, 2)), System.Convert.ToInt32(strDateTime.Substring(12, 2)));
							errEntry.m_nErrorId = System.Convert.ToInt32(aErrWarList[3].ToString());
							errEntry.m_sErrorMsg = aErrWarList[4].ToString();
							errEntry.m_nTableId = System.Convert.ToInt32(aErrWarList[5].ToString());
							errEntry.m_nTrayNo = System.Convert.ToInt32(aErrWarList[6].ToString());
							AddFlag = false;

							// Entries are matched by error id. A match increments its count and
							// takes the new time, table, tray and message; otherwise the row is
							// appended as a new entry.
							foreach (SlpScaleElogEntry existEntry in (ArrayList)pScaleElog.m_aScaleErrors)
							{
								if (existEntry.m_nErrorId == errEntry.m_nErrorId)
								{
									AddFlag = true;
									existEntry.m_nCount++;
									existEntry.m_dtLastEvent = errEntry.m_dtLastEvent;
									existEntry.m_nTableId = errEntry.m_nTableId;
									existEntry.m_nTrayNo = errEntry.m_nTrayNo;
									existEntry.m_sErrorMsg = errEntry.m_sErrorMsg;
									break;
								}
							}
							if (AddFlag == false)
							{
								((ArrayList)pScaleElog.m_aScaleErrors).Add(errEntry);
							}
						}
						// The merged list is pushed back to the scale once per block.
						m_SlpClient.SetNet4ScaleErrorsToScale(state.nScaleId, pScaleElog.m_aScaleErrors);
					}
                }
            }
            catch (Exception ex)
            {
                // error processing
                SendNG(state, 99);
                HandleException(ex);
                nRetVal = false;
            }

			return nRetVal;
		}
        /// <summary>
        /// Open DB
        /// </summary>
        /// <returns></returns>
        private SlpErrCode OpenDB()
        {
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                nErr = m_SlpClient.OpenDb(0);
                if (nErr != SlpErrCode.OK)
                {
                    LogErrEvent(SlpScaleLog.LogError, "Failed to open DB.");
                    return nErr;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return SlpErrCode.DbNotOpen;
            }

            return nErr;
        }
        #endregion
        #region Judge Command
        /// <summary>
        /// Send NG response to client, ERR_OK ,ERR_SERVER_SOCK_SERIALIZE, ERR_SERVER_SOCK_NODB, ERR_SERVER_SOCK_OPENDATABASE
        /// </summary>
        /// <param name="state">connection state</param>
        /// <param name="nErrorCode">error code</param>
        public void SendNG(StateObject state, int nErrorCode)
        {
            // Reply layout (64 bytes): 7 bytes copied from the received header, a 9-digit size of
            // 14 + 34 = 48, the 14-byte sub-header (message number, request type, detail size 34),
            // then machine number, sequence number and error code in 4 characters each. Bytes
            // 42..53 stay '0' and 54..63 are spaces.
            int nReqRepSize = 34;
            byte[] pSndBuffer = new byte[30 + nReqRepSize];
            int nOffset = nSizeSubHeader + nReqRepSize;
            int i = 0;

            try
            {
                for (i = 0; i < 30 + nReqRepSize; i++)
                {
                    // Pre-filling with '0' leaves every field the code does not write as zero
                    // digits.
                    pSndBuffer[i] = (byte)'0';
                }

                lock(state)
                {
                    // The first 7 bytes echo the received command type and the 6 bytes
                    // ConvertHeaderToBin skips. The lock keeps another thread from changing
                    // state.header during the copy.
                    Array.Copy(state.header, pSndBuffer, 7);
                }
                i = 7;

                // Each call writes a fixed-width field at i and moves i past it, so the order of
                // these calls sets the byte layout.
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, nOffset, ' ', ref i, 9);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, state.nMsgNo, ' ', ref i, 4);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, state.nRequestType, ' ', ref i, 1);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, nReqRepSize, ' ', ref i, 9); /* Detail data size */

                /* "CMDSPECIFIC HEADER" below. */
                /* MachineNo */
                SlpScaleDef pScaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(state.nScaleId);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, pScaleDef.m_nMachineNo, ' ', ref i, 4);
                /* Sequence No */
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, state.nRcvSequenceNo, ' ', ref i, 4);
                /* Error code */
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, nErrorCode, ' ', ref i, 4);
                for (i = 48; i < 48 + 6; i++)
                {
                    pSndBuffer[i] = (byte)'0';
                }
                for (i = 48 + 6; i < 48 + 6 + 10; i++)
                {
                    pSndBuffer[i] = (byte)' ';
                }
                Send(state.workSocket, pSndBuffer);
                LogEvent(state.sLogFileName, SlpScaleLog.LogSend, pSndBuffer, pSndBuffer.Length);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Send OK response to client
        /// </summary>
        /// <param name="state">connection state</param>
        public void SendOK(StateObject state)
        {
            // Same 64-byte layout as SendNG, but no error code is written, so bytes 38..53 stay
            // '0'.
            int nReqRepSize = 34;
            byte[] pSndBuffer = new byte[30 + nReqRepSize];
            int nOffset = nSizeSubHeader + nReqRepSize;
            int i = 0;

            try
            {
                for (i = 0; i < 30 + nReqRepSize; i++)
                {
                    pSndBuffer[i] = (byte)'0';
                }
                lock(state)
                {
                    Array.Copy(state.header, pSndBuffer, 7);
                }

                i = 7;
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, nOffset, ' ', ref i, 9);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, state.nMsgNo, ' ', ref i, 4);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, state.nRequestType, ' ', ref i, 1);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, nReqRepSize, ' ', ref i, 9); /* Detail data size */

                /* "CMDSPECIFIC HEADER" below. */
                /* MachineNo */
                SlpScaleDef pScaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(state.nScaleId);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, pScaleDef.m_nMachineNo, ' ', ref i, 4);
                /* Sequence No */
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, state.nRcvSequenceNo, ' ', ref i, 4);
                for (i = 48; i < 48 + 6; i++)
                {
                    pSndBuffer[i] = (byte)'0';
                }
                for (i = 48 + 6; i < 48 + 6 + 10; i++)
                {
                    pSndBuffer[i] = (byte)' ';
                }
                Send(state.workSocket, pSndBuffer);
                lock(state)
                {
                    // The sequence number is accepted only after the OK is sent. It is kept on the
                    // connection and in the scale definition, so a later block with the same
                    // number is skipped in ReceivedDatas.
                    state.nSequenceNo = state.nRcvSequenceNo;
                }
                pScaleDef.SetNet4SequenseNo(state.nRcvSequenceNo);
                LogEvent(state.sLogFileName, SlpScaleLog.LogSend, pSndBuffer, pSndBuffer.Length);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Send sequence no to client
        /// </summary>
        /// <param name="state">connection state</param>
        public bool SendSequenseNo(StateObject state)
        {
            // The 68-byte reply uses a detail size of 38, so the size field reads 14 + 38 = 52.
            // The sequence-number field is fixed at 1, and byte 67 is set to '1' after the spaces
            // at 54..63 and zeros at 64..66.
            int nReqRepSize = 38;
            byte[] pSndBuffer = new byte[30 + nReqRepSize];
            int nOffset = nSizeSubHeader + nReqRepSize;
            int i;
            bool bRet = true;

            try
            {
                for (i = 0; i < 30 + nReqRepSize; i++)
                {
                    pSndBuffer[i] = (byte)'0';
                }
                lock(state)
                {
                    Array.Copy(state.header, pSndBuffer, 7);
                    i = 6;
                }
                i = 7;

                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, nOffset, ' ', ref i, 9);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, state.nMsgNo, ' ', ref i, 4);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, state.nRequestType, ' ', ref i, 1);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, nReqRepSize, ' ', ref i, 9); /* Detail data size */

                /* "CMDSPECIFIC HEADER" below. */
                /* MachineNo */
                SlpScaleDef pScaleDef = SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(state.nScaleId);
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, pScaleDef.m_nMachineNo, ' ', ref i, 4);
                /* Sequence No */
                SlpConvert.Num2Ascii3(Encoding.ASCII, pSndBuffer, 1, ' ', ref i, 4);


                for (i = 48; i < 48 + 6; i++)
                {
                    pSndBuffer[i] = (byte)'0';
                }
                for (i = 48 + 6; i < 48 + 6 + 10; i++)
                {
                    pSndBuffer[i] = (byte)' ';
                }

                /* Sequence Id */
                i = 67;
                pSndBuffer[i] = (byte)'1';

                /* Sequence No */
                pScaleDef.SetNet4SequenseNo(0);
                Send(state.workSocket, pSndBuffer);
                LogEvent( state.sLogFileName, SlpScaleLog.LogSend, pSndBuffer, pSndBuffer.Length );
            }
            catch (Exception ex)
            {
                // A failure is answered with NG 99 and returns false, so ProcessReceivedDatas
                // returns NG.
                SendNG(state, 99);
                HandleException(ex);
                bRet = false;
            }
            return bRet;
        }
        #endregion
        #region Process Header
        /// <summary>
        /// Convert received header(byte type) into header information(SlpScaleHeader)
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="header">SlpNetScaleHeader</param>
        public void ConvertHeaderToBin(StateObject state, ref SlpNet4Header header)
        {
            lock(state)
            {
                byte[] aRcvBuffer = state.header; /* Received header */
                int nOffset = 0;   			  //Offset of pointer

                // The command type is the first digit. The next 4 bytes are skipped with a fixed
                // protocol version of 400, the 2 filler bytes are skipped, and the size is the 9
                // digits at bytes 7..15.
                header.m_nCmdType = SlpConvert.Ascii2Num(Encoding.ASCII, aRcvBuffer, ref nOffset, 1);   /* Header.cmdtype */
                header.m_nProVersion = 400;	/* Header.nProVersion */
                nOffset += 4;
                header.m_sFiller = "  ";							/* Header.cFiller */
                nOffset += 2;
                header.m_nSize = SlpConvert.Ascii2Num(Encoding.ASCII, aRcvBuffer, ref nOffset, 9);      /* Header.nSize */
            }
        }

        /// <summary>
        /// Convert received sub header(byte type) into sub header information
        /// </summary>
        /// <param name="state">connection information</param>
        /// <param name="aRcvBuffer">received sub header</param>
        public int ConvertSubHeaderToBin(StateObject state, byte[] aRcvBuffer)
        {
            int nOffset = 0;			 //Offset of pointer

            lock(state)
            {
                // Message number and request type are stored on the connection, where every later
                // step and reply reads them.
                state.nMsgNo = SlpConvert.Ascii2Num(Encoding.ASCII, aRcvBuffer, ref nOffset, 4);
                state.nRequestType = Convert.ToByte(SlpConvert.Ascii2Num(Encoding.ASCII, aRcvBuffer, ref nOffset, 1));
            }
            // The last 9 characters give the block size that follows this sub-header.
            return SlpConvert.Ascii2Num(Encoding.ASCII, aRcvBuffer, ref nOffset, 9);
        }

        private int AddScaleDef(SlpScaleModel nScaleModel, string sHostName)
        {
            int nWhere = -1;
            object RetVal;

            if (m_SlpClient.GetSetupObject(SlpSetupType.ScaleSettings, true, out RetVal) == SlpErrCode.OK)
            {
            }
            else
            {
                return nWhere;
            }

            SlpScaleSettings pScaleSettings = (SlpScaleSettings)RetVal;
            SlpStreamScaleDef pScaleDef = new SlpNet4ScaleDef(nScaleModel);
            pScaleDef.m_sHostName = sHostName;
            pScaleDef.m_sName = sHostName;
            pScaleDef.m_bIsEnabled = true;
            nWhere = pScaleSettings.AddScaleDef(pScaleDef);
            m_SlpClient.PutSetupObject(SlpSetupType.ScaleSettings, pScaleSettings);
            m_SlpClient.ApplySetupToScales();
            m_SlpClient.LockSetupObject(SlpSetupType.ScaleSettings, false);

            return nWhere;
        }

        #endregion

        /// <summary>
        /// An entry in the per-IP message-49 queue. m_sRecordNo is what the ReceivedDatas wait loop
        /// compares with the gate; an empty string means the record field was not found.
        /// </summary>
        public class QueueDataForSTranData
        {
            public StateObject m_State;
            public ArrayList m_aRcvBufferList;
            public string m_sRecordNo = string.Empty;
        }
    }
}
