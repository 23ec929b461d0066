/*
 * Serves one request from a scale over a TCP connection. It logs in on the server side if needed,
 * reads the 8-byte message header, identifies the scale by its remote IP address, and then reads
 * the message body as a series of sized blocks. The scale's model, stored on the StateObject by
 * GetScaleId, decides how the header and sub-headers are decoded and whether blocks carry
 * sub-headers at all. Blocks for message 30 or 32 (AstraComms models) or 1001 or 1003 (other
 * models) are decoded into records and inserted or updated in table 1 or 2 of database 1, and then
 * a 20-byte OK reply is sent. Replies echo the first bytes of the received header kept in
 * state.header.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Net.Sockets;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// A Class representing SLP application server that responds to Scale to connect with on TCP/IP connection.
    /// </summary>
    public class SlpScaleTcpServer : SlpTcpServer
    {
        #region Declarations and tructors
        /// <summary>
        /// Read timeout passed to ReceiveSubHeader and Read for each body block; the header read in
        /// ProcessReceivedDatas uses its own, larger value.
        /// </summary>
        private const int timerMultiBlocks = 30000;
        /// <summary>
        /// Length of the message header read into state.header; the header's size field counts
        /// these bytes too, so the body length is size minus this.
        /// </summary>
        private const int nSizeHeader = 8;
        /// <summary>
        /// Length of each sub-header; ProcessReceivedDatas stops reading blocks once fewer than
        /// this many body bytes remain.
        /// </summary>
        private const int nSizeSubHeader = 8;
        /// <summary>
        /// Length of every OK or NG reply; only the first five bytes are set, the rest stay zero.
        /// </summary>
        private const int nSizeResponse = 20;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SlpScaleTcpServer(int port) : base(port) 
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// When header was received, process datas subsequent header.
        /// </summary>
        /// <param name="state">StateObject.</param>
        /// <returns>SlpTcpSvrErrCode</returns>
        public override SlpTcpSvrErrCode ProcessReceivedDatas(StateObject state)
        {
            // Stays NeedClose unless a block is read or a 3013 end marker arrives, so a message
            // with nothing after its header, such as 80 with size 8, returns NeedClose even after
            // its OK was sent.
            SlpTcpSvrErrCode nRet = SlpTcpSvrErrCode.NeedClose;
            bool bRet = false;

            ArrayList arrRecordList = new ArrayList();

            // The client session lives on the server object and is reused by later calls; a new
            // one is logged in only when none exists or its session id is -1.
            if (this.m_SlpClient == null || this.m_SlpClient.m_nSessionId == -1)
            {
                this.m_SlpClient = new SlpClient();
                if (this.m_SlpClient.ServerSideLogin("Administrator", null) != SlpErrCode.OK)
                {
                    SendNG(state);
                    LogErrEvent(SlpScaleLog.LogError, "SlpScaleServer Failed to login.");
                    return SlpTcpSvrErrCode.NG;
                }
            }

            byte[] aRcvBuffer;

            // The scale is identified only by this IP string, which must equal a scale status
            // address exactly.
            string sIpAddress = ((System.Net.IPEndPoint)state.workSocket.RemoteEndPoint).Address.ToString();

            // A short read or an exception (ReceiveHeader then returns 0) gives NeedClose without
            // any reply.
            int nBytesRcvd = this.ReceiveHeader(state, 3000000);
            if (nBytesRcvd != nSizeHeader)
            {
                return nRet;
            }

            SlpXTHeader header = new SlpXTHeader();

            // The scale lookup also sets the log file name, scale id and model on the state, so
            // the header is converted once the model is known for this connection.
            if (this.GetScaleId(state, sIpAddress) == -1)
            {
                SendNG(state);
                LogErrEvent(SlpScaleLog.LogError, string.Format("Received data from unexpected scale {0} by SlpScaleServer.", sIpAddress));
                return SlpTcpSvrErrCode.NG;
            }

            lock (state)
            {
                this.ConvertHeaderToBin(state, ref header);
            }

            LogEvent(state.sLogFileName, SlpScaleLog.LogReceive, state.header, nBytesRcvd);

            // Messages 80, 81 and 91 are acknowledged as soon as the header is read; every other
            // message must declare a positive size, with zero returning NG and a negative size
            // returning NeedClose, both without a reply.
            if (header.m_nMsgNo == 80 || header.m_nMsgNo == 81 || header.m_nMsgNo == 91)
                SendOK(state);
            else
            {
                if (header.m_nSize == 0) 
                    return SlpTcpSvrErrCode.NG;
                else if (header.m_nSize < 0)
                    return nRet;
            }
            int nReceived = 0;
            int nSubNext = 0;
            // Body length excluding the header. Example: an old-model 1001 with two 20-byte
            // records has size 8 + (8+20)*2 = 64, so nRest is 56; the first pass reads sub-header
            // 20 and ends at nReceived 28, the second ends at 56 and the loop exits.
            int nRest = header.m_nSize - nSizeHeader;

            arrRecordList.Clear();

            bRet = true;
            while (bRet && nReceived < nRest)
            {
                if (nRest - nReceived >= nSizeSubHeader)
                {
                    // For AstraComms models some messages carry a single record with no
                    // sub-header; then the full body length is taken as one block.
                    if (NeedsSubHeader(state, header.m_nMsgNo))
                        nSubNext = ReceiveSubHeader(state, timerMultiBlocks);
                    else
                        nSubNext = nRest;

                    // A negative length, or one larger than the bytes the header says are left,
                    // ends the loop with NeedClose.
                    if (nSubNext < 0 || nSubNext > nRest - nReceived)
                    {
                        nRet = SlpTcpSvrErrCode.NeedClose;
                        break;
                    }

                    aRcvBuffer = new byte[nSubNext];

                    if (nSubNext > 0)
                    {
                        // The sub-header's 8 bytes are counted before the block is read, even when
                        // NeedsSubHeader returned false and none was read; in that case nReceived
                        // passes nRest after the one read and the loop ends.
                        nReceived += nSizeSubHeader;

                        int nBytesRead = this.Read(ref state, aRcvBuffer, nSubNext, timerMultiBlocks);
                        if (nBytesRead > 0)
                        {
                            LogEvent(state.sLogFileName, SlpScaleLog.LogReceive, aRcvBuffer, nBytesRead);
                            nReceived += nBytesRead;

                            // Each buffer is kept whole, one record per entry, for
                            // DoReceivedDatas; nRet becomes OK once a block has arrived.
                            arrRecordList.Add(aRcvBuffer);

                            nRet = SlpTcpSvrErrCode.OK;

                        }
                    }
                    else if (header.m_nMsgNo == 3013)
                    {
                        // A zero-length block ends message 3013 with an OK reply; for any other
                        // message it ends the loop with NG and no reply is sent here.
                        SendOK (state);
                        bRet = false;
                        nRet = SlpTcpSvrErrCode.OK;
                    }
                    else
                    {
                        bRet = false;
                        nRet = SlpTcpSvrErrCode.NG;
                    }
                }
                else
                { // rest of buffer is less than a subheader size.
                    // Leftover bytes shorter than a sub-header end the loop and force NeedClose,
                    // even if earlier blocks were read.
                    nReceived = nRest;
                    nRet = SlpTcpSvrErrCode.NeedClose;
                }
            }

            // Records are stored only when the loop ended with OK; DoReceivedDatas and
            // ReceivedDatas send NG themselves on several failures, so this method replies only on
            // success.
            if (arrRecordList.Count > 0 && nRet == SlpTcpSvrErrCode.OK)
            {
                bRet = DoReceivedDatas(state, arrRecordList, header);
                if (bRet)
                {
                    this.SendOK(state);
                    nRet = SlpTcpSvrErrCode.OK;
                }
                else
                    nRet = SlpTcpSvrErrCode.NG;
            }

            return nRet;
        }

        /// <summary>
        /// Returns false when blocks have no sub-header: for AstraComms models, message numbers
        /// below 20 and 80, 81, 90, 91, 97 and 98. Other models always use sub-headers.
        /// </summary>
        private bool NeedsSubHeader(StateObject state, int nMsgNo)
        { // As of (AstraComms) when a client sends msgs (below 20, 80, 81, 90, 91), only one record body is filled in a block.
            if (IsAstraComms(state.nModel) && ( nMsgNo < 20 || nMsgNo == 90 || nMsgNo == 91 || nMsgNo == 80 || nMsgNo == 81 ) )
                return false;
            else if (IsAstraComms(state.nModel) && (nMsgNo == 98 || nMsgNo == 97) ) //Comms error occured when a scale downloads master records from server by AstraComms
                return false;
            else
                return true;
       }

        /// <summary>
        /// Fills state.header, which ConvertHeaderToBin and the reply builders read later; any
        /// exception goes to HandleException and is reported as 0 bytes.
        /// </summary>
        protected override int ReceiveHeader(StateObject state, int nReceiveTimeOut)
        {
            int n = 0;
        
            try
            {
                n = this.Read(ref state, state.header, nSizeHeader, nReceiveTimeOut);
                LogEvent(state.sLogFileName, SlpScaleLog.LogReceive, state.header, n);
            }
            catch (Exception e)
            {
                n = 0;
                HandleException(e);
            }
            return n;
        }

        /// <summary>
        /// Returns the block length decoded from the sub-header, 0 on exception, or the raw byte
        /// count when fewer than 8 bytes arrive. For non-AstraComms models a zero second byte
        /// yields 0 without decoding the length.
        /// </summary>
        protected override int ReceiveSubHeader(StateObject state, int nReceiveTimeOut)
        {
            int n = 0;
            byte[] header = new byte[nSizeSubHeader];
            
            try
            {
                n = this.Read(ref state, header, nSizeSubHeader, nReceiveTimeOut);
                if (n > 0)
                    LogEvent(state.sLogFileName, SlpScaleLog.LogReceive, header, n);

                if (n == nSizeSubHeader)
                {
                    if (IsAstraComms(state.nModel))
                    {//AstraComms header is 28 bytes in length. Sub-header is first 8 bytes.
                        n = ConvertSubHeaderToBin(state, header);
                    }
                    else
                    { //OldComms header is a series of records follows header(8 bytes) sub header(8 bytes), record body(n bytes), sub header(8 bytes), record body(n bytes), etc..
                      // Sub-header exists in POD commands.
                        if (header[1] == 0)
                            n = 0;
                        else
                            n = ConvertSubHeaderToBin(state, header);
                    }
                }
            }
            catch (Exception e)
            {
                n = 0;
                HandleException(e);
            }
            return n;
        }

        /// <summary>
        /// Takes the first scale in the status list whose address equals the remote IP and records
        /// its id, model and log file name on the state under its lock; returns -1 and leaves the
        /// state unchanged if none matches. Example: scale 3 with logging on writes to
        /// m_sLogFilePath + \Scale3(&lt;ip&gt;)CommsLog.txt; with logging off the name is empty.
        /// </summary>
        protected override int GetScaleId(StateObject state, string sIpAddress)
        {
            int nScaleId = -1;
            SlpArrayList arrScaleSts = null;

            m_SlpClient.GetScaleStatusList(out arrScaleSts);

            foreach (SlpScaleSts Scale in arrScaleSts)
            {
                if (Scale.m_sAddress != null && Scale.m_sAddress == sIpAddress)
                {
                    nScaleId = Scale.m_nId;
                    //Prepare for log file.
                    lock (state)
                    {
                        if (SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId).m_bIsLogOn)
                        {
                            state.sLogFileName = this.m_sLogFilePath + string.Format("\\Scale{0}(", nScaleId) + sIpAddress + ")CommsLog.txt";
                        }
                        else
                        {
                            state.sLogFileName = "";
                        }

                        state.nScaleId = Scale.m_nId;
                        state.nModel = (int)Scale.m_nModel;
                    }
                    break;
                }
            }

            return nScaleId;
        }

        /// <summary>
        /// Maps the message number to table 1 or 2 of database 1: 30 and 32 for AstraComms models,
        /// 1001 and 1003 for others. Any other number gets an NG reply here and returns false.
        /// </summary>
        public bool DoReceivedDatas(StateObject state, ArrayList aRcvBufferList, SlpXTHeader header)
        {
            bool bRet = false;

            if (IsAstraComms(state.nModel))
            {
                switch (header.m_nMsgNo)
                {
                    case 30:
                        bRet = ReceivedDatas(state, 1, 1, aRcvBufferList);
                        break;
                    case 32:
                        bRet = ReceivedDatas(state, 1, 2, aRcvBufferList);
                        break;
                    default:
                        SendNG(state);
                        break;
                }
            }
            else
            {
                switch (header.m_nMsgNo)
                {
                    case 1001:
                        bRet = ReceivedDatas(state, 1, 1, aRcvBufferList);
                        break;
                    case 1003:
                        bRet = ReceivedDatas(state, 1, 2, aRcvBufferList);
                        break;
                    default:
                        SendNG(state);
                        break;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Decodes each buffer's leading record code, finds that row or creates one with defaults,
        /// and lets the client table apply the rest of the record; all rows are committed together
        /// by UpdateChanges. The database stays locked for the whole batch and is closed in finally
        /// on every path once it has opened.
        /// </summary>
        public bool ReceivedDatas(StateObject state, int nDb, int nTableId, ArrayList aRcvBufferList)
        {
            bool bRet = false;
            int pos = 0;
            int nCode = 0; 
            DataRow row = null;
            SlpErrCode err=SlpErrCode.OK;

            ArrayList arrCode = new ArrayList();
            ArrayList arrbAdded = new ArrayList();

            int nWhichDb = OpenDataBase(state, nDb, false);
            if ( nWhichDb == -1)
            {
                SendNG(state);
                LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbNotOpen));
                return bRet;
            }

            try
            {
                SlpDb db = base.GetDatabase(nDb, nWhichDb);
                if (db == null)
                {
                    SendNG(state);
                    LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbNotOpen));
                    return bRet;
                }

                lock (db)
                {
                    SlpDbServerTable table = db.GetServerTable(nTableId);

                    if (table == null)
                    {
                        SendNG(state);
                        LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbNotOpen));
                        return bRet;
                    }

                    DataTable deleteDataTable = table.GetDataTable();
                    if (deleteDataTable == null)
                    {
                        SendNG(state);
                        LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(SlpErrCode.DbNotOpen));
                        return bRet;
                    }

                    // Built once per batch from the sending scale's definition and passed to each
                    // record's SlpCommsSerialize.
                    SlpNet4Scale tmpScale = new SlpNet4Scale((SlpNet4ScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef(state.nScaleId), "", SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);

                    foreach (byte[] aRcvBuffer in aRcvBufferList)
                    {
                        pos = 0;
                        // Both code readers start at offset 0 of the buffer and advance pos past
                        // the code.
                        if (IsAstraComms(state.nModel))
                            nCode = SlpConvert.Bcd2Num(aRcvBuffer, ref pos, 8); //Code has ASCII 8 characters.
                        else
                            SlpConvert.ReadEmzNumField(new UTF8Encoding(), aRcvBuffer, ref pos, ref nCode);

                        row = null;
                        row = table.FindRow(deleteDataTable, (long)nCode);

                        bool bAdded = false;

                        // A new row joins the table only after ProcessReceivedRecord returns OK,
                        // so a record that fails leaves no new row; an existing row is passed as
                        // it is.
                        if (row == null)
                        {
                            row = deleteDataTable.NewRow();
                            table.m_clientTable.SetDefaults(row, (long)nCode);
                            bAdded = true;
                        }
                        else
                        {
                            bAdded = false;
                        }

                        SlpCommsSerialize cs = new SlpCommsSerialize(aRcvBuffer, aRcvBuffer.Length, true, tmpScale, table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

                        bool bModified = false;

                        err = table.m_clientTable.ProcessReceivedRecord(cs, row, (long)nCode, ref bModified);

                        if (err == SlpErrCode.OK)
                        {
                            if (bAdded)
                            {
                                deleteDataTable.Rows.Add(row);
                            }
                        }
                        else if (err == SlpErrCode.DbTableFull)
                        {
                            // A full table aborts the batch: NG is sent and UpdateChanges is never
                            // called, so earlier records of this message are not committed by this
                            // call. Other errors do not stop the loop.
                            SendNG(state);
                            LogErrEvent(SlpScaleLog.LogError, SlpUtils.GetErrorMessage(err));
                            return false;
                        }

                        arrCode.Add(nCode);
                        arrbAdded.Add(bAdded);
                    }
                    
                    // A failed commit returns false without an NG reply, so ProcessReceivedDatas
                    // returns NG with nothing sent.
                    if (table.UpdateChanges("", 0) != SlpErrCode.OK)
                    {
                        LogErrEvent(SlpScaleLog.LogError, "Failed to update database by SclpScaleTcpServer.");
                        return false;
                    }

                    bRet = true;
                }
            }
            catch (Exception e)
            {
                this.HandleException(e);
            }
            finally
            {
                CloseDataBase(nDb, nWhichDb);
            }

            return bRet;
        }


        /// <summary>
        /// Opens database 0 through the client session; an exception is passed to HandleException
        /// and reported as UserCancel.
        /// </summary>
        private SlpErrCode OpenDB()
        {
            SlpErrCode err = SlpErrCode.OK;

            try
            {
                err = m_SlpClient.OpenDb(0);
                if (err != SlpErrCode.OK)
                {
                    LogErrEvent(SlpScaleLog.LogError, "Failed to open DB.");
                    return err;
                }
            }
            catch (Exception e)
            {
                this.HandleException(e);
                return SlpErrCode.UserCancel;
            }

            return err;
        }

        /// <summary>
        /// Builds the NG reply: bytes 0 to 2 echo the received header, byte 3 is 1, byte 4 is 0x0c,
        /// the rest zero. The header is copied under the state lock, as other users of the state
        /// do, and send errors go to HandleException instead of being thrown.
        /// </summary>
        public void SendNG(StateObject state)
        {
            Byte[] aSendBuffer = new Byte[nSizeResponse];
            
            try
            {
                for (int i=0; i < nSizeHeader; i++)
                    aSendBuffer[i] = 0;
                
                lock (state)
                {
                    Array.Copy(state.header, aSendBuffer, nSizeHeader - 5);
                }
                aSendBuffer[3] = 0x01; //send rsp code
                aSendBuffer[4] = 0x0c; //send rsp ng

                Send(state.workSocket, aSendBuffer);

                LogEvent(state.sLogFileName, SlpScaleLog.LogSend, aSendBuffer, aSendBuffer.Length);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        /// <summary>
        /// Same as SendNG except byte 3 stays 0, the only difference between the two replies.
        /// </summary>
        public void SendOK(StateObject state)
        {
            Byte[] aSendBuffer = new Byte[nSizeResponse];

            try
            {
                for (int i = 0; i < nSizeHeader; i++)
                    aSendBuffer[i] = 0;

                lock (state)
                {
                    Array.Copy(state.header, aSendBuffer, nSizeHeader - 5);
                }
                aSendBuffer[4] = 0x0c; //send rsp ok

                Send(state.workSocket, aSendBuffer);

                LogEvent(state.sLogFileName, SlpScaleLog.LogSend, aSendBuffer, aSendBuffer.Length);
            }
            catch (Exception e)
            {
                HandleException(e);
            }
         }

        /// <summary>
        /// Decodes state.header by model: AstraComms reads the message number, skips one function
        /// byte, then device type, a flag byte and size via Al2Num; other models read the message
        /// number with a count of 4, then device type, flag and size via Nl2Num. Each converter
        /// advances pos past what it read.
        /// </summary>
        public void ConvertHeaderToBin(StateObject state, ref SlpXTHeader header)
        {
            byte[] buf = state.header;
            int pos = 0;

            if (IsAstraComms(state.nModel))
            {
                header.m_nMsgNo = SlpConvert.Bcd2Num(buf, ref pos, 2);
                pos++; //function 
                header.m_nDeviceType = SlpConvert.Bcd2Num(buf, ref pos, 2);
                header.m_nFlag = buf[pos];
                pos++;
                header.m_nSize = SlpConvert.Al2Num(buf, ref pos); ;
            }
            else
            {
                header.m_nMsgNo = SlpConvert.Bcd2Num(buf, ref pos, 4);
                header.m_nDeviceType = (byte)SlpConvert.Bcd2Num(buf, ref pos, 2);
                header.m_nFlag = buf[pos];
                pos++;
                header.m_nSize = SlpConvert.Nl2Num(buf, ref pos);
            }
        }

        /// <summary>
        /// Both layouts keep the block length at offset 6 of the 8-byte sub-header, decoded by
        /// As2Num for AstraComms models and by Ns2Num otherwise.
        /// </summary>
        public int ConvertSubHeaderToBin(StateObject state, byte[] aRcvBuffer)
        {
            int nDataSize = 0;
            int pos = 0;

            if (IsAstraComms(state.nModel))
            {
                pos = 6;
                nDataSize = SlpConvert.As2Num(aRcvBuffer, ref pos);
            }
            else
            {
                pos = 6;
                nDataSize = SlpConvert.Ns2Num(aRcvBuffer, ref pos);
            }

            return nDataSize;
        }

        /// <summary>
        /// Adds an enabled Net4 scale definition named after the host, writes the settings back,
        /// applies them to the scales and then calls LockSetupObject with false; returns the new
        /// definition's id, or -1 if the settings could not be fetched.
        /// </summary>
        private int AddScaleDef(SlpScaleModel nScaleModel, string sHostName)
        {

            int nWhichId = -1;
            object scaleSettingsObj;

            if (m_SlpClient.GetSetupObject(SlpSetupType.ScaleSettings, true, out scaleSettingsObj) != SlpErrCode.OK)
                return nWhichId;

            SlpScaleSettings scaleSettings = (SlpScaleSettings)scaleSettingsObj;

            // Synthesize a new SlpScaleDef
            SlpStreamScaleDef newScale = new SlpNet4ScaleDef(nScaleModel);
            newScale.m_sHostName = sHostName;
            newScale.m_sName = sHostName;
            newScale.m_bIsEnabled = true; // Plugged in automatically

            nWhichId = scaleSettings.AddScaleDef(newScale);

            m_SlpClient.PutSetupObject(SlpSetupType.ScaleSettings, scaleSettings);
            m_SlpClient.ApplySetupToScales();
            m_SlpClient.LockSetupObject(SlpSetupType.ScaleSettings, false);

            return nWhichId;
        }
        #endregion
    }
}
