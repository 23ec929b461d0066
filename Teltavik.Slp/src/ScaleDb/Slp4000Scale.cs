/*
 * Drives data exchange with several label scale models over the socket supplied by SlpStreamScale.
 * DoSendOp drains the command queue block by block, and DoReceiveOp sends request messages and
 * reads data blocks back until the chain of next keys runs out; the other methods build payloads,
 * frame and parse messages, and export received transaction data to files. Each exchange is an
 * 8-byte header, then, for most messages, a sub-header of nSizeSubHeader bytes before each data
 * block; the scale answers with a header and usually a 12-byte response. Every step writes
 * failures into m_nCmdResult, and later steps check it and stop, so calls must keep the order:
 * open link, mode commands, header, sub-headers and data, reply header, response, reset and
 * restart. The send position (m_nSendRecNo, m_sSendCode, m_aSendKeyValues, m_ScaleBackup) and
 * m_CurrentCmd persist between GetSendData calls, so one command can span many blocks.
 */
using System;
using System.IO;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    /// <summary>
    /// Keeps per-scale protocol state on top of SlpStreamScale, whose OpenLink, CloseLink, Send and
    /// Receive calls carry every byte; model checks such as IsAstraComms and IsUni7Comms choose the
    /// framing and which messages exist for the connected scale.
    /// </summary>
    [Serializable()]
    public class Slp4000Scale : SlpStreamScale
    {
        //******************************************
        public const int nSizeHeader = 8;
        //******************************************
        public const int nCommsSizeSubHeader = 8;
        /// <summary>
        /// Sub-header length for UNI7 scales; every other model uses nCommsSizeSubHeader (8). The
        /// constructor copies one of the two into nSizeSubHeader. In both layouts the block size
        /// field starts at byte 6, and the UNI7 layout writes it with Num2nl instead of Num2ns.
        /// </summary>
        public const int nUni7SizeSubHeader = 10;
        //******************************************
        public const int nSizeResponse = 12;
        //******************************************
        public int m_SendBlockSize = 50;
        /// <summary>
        /// Used for every read that follows a header already received (sub-headers, data blocks,
        /// responses) and for the short command exchanges, where the scale should answer at once;
        /// 5000 ms is five seconds.
        /// </summary>
        public int m_nShortReceiveTimeout = 5000; // Timeout in milliseconds - used for next receive command.

        /// <summary>
        /// Used only for the first reply header after a request or a complete send, when the scale
        /// may still be working. The initializer is replaced in the constructor by the reply
        /// timeout setting in seconds times 1000, so a setting of 60 gives 60000 ms.
        /// </summary>
        public int m_nLongReceiveTimeout = 3000*1000; // Use the scale's reply timeout setting.
        //******************************************
        public int nSizeSubHeader = nCommsSizeSubHeader;
        /// <summary>
        /// Byte cap used by AddCommandData for commands flagged IsNoMaxBlockSizeCmd when the label
        /// setup for the model reports 0 as its own limit.
        /// </summary>
        public const int m_nMaxLogoMemory = 1024000;
        /// <summary>
        /// Page number handed to DeleteBlankPages after a table 113 receive. DoReceiveOp assigns it
        /// only when CompareBlankPage finds the first block not blank, so otherwise it keeps the
        /// value from an earlier command, or 0.
        /// </summary>
        public int nBlankPageNo;
        //******************************************

        private enum BIZERBAINDATA_SORT_NO
        {
            RECORD = 0, PLUNO, DATATYPE, ADDFLAG, WRAPPINGMODE, TRAYNO, SALESMODE, UNITPRICE, FIXEDPRICE,
            MARKFLAG, MARKAMOUNT, PACKQUANT, WEIGHT, PRICE, MARKPRICE, SCHEMENO, LOTNO, GTIN, CREATEDATA,
            CREATTIME, SEQUENCENO, OPERATORNO, MEATCUTTESTNO, MACHINENO, LABELSERIALNO
        }
        /// <summary>
        /// Decoded form of the 8-byte message header filled by ConvertHeaderToBin. In DoReceiveOp
        /// an m_nResult of 0 means data blocks follow; m_nSize is the whole message length
        /// including the 8 header bytes for both layouts, because the Astra decoder adds them.
        /// </summary>
        public struct Slp4000Header
        {
            public int m_nMsgNo;
            public byte m_nDeviceType;
            public byte m_nResult;
            public int m_nSize;
        }

        /// <summary>
        /// Decoded block prefix; m_nSize is the byte count of the data block that follows. For
        /// non-Astra models a size of 0 is read as 65536 by DoReceiveOp, matching SendSubHeader,
        /// which writes 0 for blocks of 65536 bytes or more.
        /// </summary>
        public struct Slp4000SubHeader
        {
            public int m_nMsgNo;
            public byte m_nRequestMode;
            public byte m_nFlag;
            public int m_nSize;
        }

        /// <summary>
        /// Decoded 12-byte response from ConvertResponseToBin. A non-zero m_nErrorCode, or a
        /// non-zero result in the header that came before it, makes ReceiveResponse set an error
        /// result; m_nStatus is kept only for status check replies.
        /// </summary>
        public struct Slp4000Response
        {
            public int m_nStatus;
            public int m_nRecordsReceived;
            public int m_nRecordsUpdated;
            public int m_nRecordsWithErrors;
            public int m_nErrorCode;
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="scaleDef">definition for device</param>
        /// <param name="sWorkDirectory">working directory</param>
        public Slp4000Scale(Slp4000ScaleDef scaleDef, string sWorkDirectory, int nMaxLogSize)
            : base(scaleDef, sWorkDirectory, nMaxLogSize)
        {
            // Scale info is rebuilt from the definition: a new SlpScaleInfo for this id and model,
            // then both head status lists are cleared and refilled so they hold exactly the
            // definition's entries in the same order.
            m_ScaleInfo = new SlpScaleInfo(m_nId);
            m_ScaleInfo.m_nModel = m_nModel;
            m_ScaleInfo.m_aHeadSts.Clear();
            foreach (Byte headSts in scaleDef.m_aHeadSts)
            {
                m_ScaleInfo.m_aHeadSts.Add(headSts);
            }
            m_ScaleInfo.m_aOldHeadSts.Clear();
            foreach (Byte oldHeadSts in scaleDef.m_aOldHeadSts)
            {
                m_ScaleInfo.m_aOldHeadSts.Add(oldHeadSts);
            }
            // The sub-header length is fixed here from the model, so every later send and receive
            // of this instance uses the same layout.
            if (IsUni7Comms)
            {
                nSizeSubHeader = nUni7SizeSubHeader;
            }
            else
            {
                nSizeSubHeader = nCommsSizeSubHeader;
            }
            // The reply timeout setting is in seconds and is read only here; later changes to the
            // setting do not reach this instance. Example: a setting of 30 gives 30000 ms for
            // m_nLongReceiveTimeout.
            m_nLongReceiveTimeout = SlpApp.theApp.theSetup.m_GeneralSettings.m_nScaleReplyTimeout * 1000;
        }
        //******************************************
        public bool IsAstraComms
        {
            get
            {
                // True for AC4000XT, AstraXT and any model SlpUtils.IsChinaBc4000 accepts. These
                // models use the other header layout (2-digit message number, length without the
                // header), skip the sub-header for some messages, and are the only ones that get
                // the stop, restart and program mode commands.
                return (m_nModel == SlpScaleModel.AC4000XT || m_nModel == SlpScaleModel.AstraXT ||
                        SlpUtils.IsChinaBc4000(m_nModel));
            }
        }

        public bool IsSrEmzComms
        {
            get
            {
                // IPEMZ or SR2000 only. Unlike IsSrWmEmzComms it leaves out WPL5000;
                // GetNonDbSendData uses it to return false for status checks, RAM clear, setup
                // clear and reset key on these models.
                return (m_nModel == SlpScaleModel.IPEMZ || m_nModel == SlpScaleModel.SR2000);
            }
        }

        public bool IsSr2000Comms
        {
            get
            {
                return (m_nModel == SlpScaleModel.SR2000);
            }
        }

        public bool IsWpl5000Comms
        {
            get
            {
                return (m_nModel == SlpScaleModel.WPL5000);
            }
        }

        public bool IsUni7Comms
        {
            get
            {
                return (m_nModel == SlpScaleModel.UNI7);
            }
        }

        public bool IsUsaSr2000
        {
            get
            {
                // Depends on the global country setting as well as the model, so its value can
                // change while the instance lives; GetNonDbRequestData uses it to map message 2035
                // to 3035.
                return (m_nModel == SlpScaleModel.SR2000 &&
                        SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.USA);
            }
        }

        public bool IsIPEmzComms
        {
            get
            {
                return (m_nModel == SlpScaleModel.IPEMZ);
            }
        }

        public bool IsSrWmEmzComms
        {
            get
            {
                // IPEMZ, SR2000 or WPL5000; used to decide which non-database requests (error log,
                // thermal configuration) are not sent as their own messages.
                return (m_nModel == SlpScaleModel.IPEMZ || m_nModel == SlpScaleModel.SR2000 ||m_nModel == SlpScaleModel.WPL5000);
            }
        }

        //******************************************
        public override bool DoLinkCheck()
        {
            // The result is reset first so UpdateScaleStatus reports only this check.
            m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;

            // A failed OpenLink ends the check at once; the status is still updated so the failure
            // shows.
            if (OpenLink() == false)
            {
                UpdateScaleStatus();
                return false;
            }
            // The link is closed right after it opens: the check proves only that a connection can
            // be made, and nothing is exchanged.
            CloseLink();

            Thread.Sleep(200); // Waiting for closing socket.
            UpdateScaleStatus();

            return true;
        }
        //******************************
        public override void DoSendOp()
        {
            // Cleared first because every step below tests it and skips work once it is not OK.
            m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
            if (OpenLink() == false)
            {
                UpdateCommandStatus();
                UpdateScaleStatus();
                return;
            }

            // Reused for every block; GetSendData clears and refills it, so it holds only the
            // block being sent.
            ArrayList aSendData = new ArrayList(m_SendBlockSize);
            Boolean bMoreData = true;
            int nTotalSize;
            int nDataWritten;
            SlpScaleCmd Cmd;
            //********************

            Slp4000Header header;
            // One header struct is reused for every reply in the loop.
            header = new Slp4000Header();

            //********************
            InitOpData();

            // The stop command goes only to Astra models and the status check only to WPL5000;
            // each writes m_nCmdResult, so a failure here ends the operation before any data is
            // sent.
            SendScaleStopCmd();
            SendScaleStatusCheck();
            if (m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
            {
                UpdateCommandStatus();
                UpdateScaleStatus();
                return;
            }

            // This operation sends to the scale commands until there is no more commands in the command queue.
            // Commands are send block by block.

            bool bFirstLoop = true;

            // GetSendData returns its message number through the argument named nTotalSize, so
            // below nTotalSize is the message number, not a size: it is what SendHeader,
            // SendSubHeader, SendData, NeedsSubHeader and SendCancel receive as the message
            // number. Each pass sends one block of records.
            while (bMoreData == true && GetSendData(aSendData, out nTotalSize) == true)
            {
                // Used for the UNI7 reconnect, the table 10 progress count and
                // SaveCommunicateDateTime; the progress count checks it for null first.
                Cmd = GetNextCommand();
                // On UNI7 the link is rebuilt between blocks, never before the first one, and
                // ReconnectUni7Socket does it only for a table 1 send.
                if (!bFirstLoop && IsUni7Comms)
                {
                    ReconnectUni7Socket(Cmd);
                }

                // Without an argument this acts only on Astra models; other models keep the open
                // socket.
                ReconnectSocket(); // When commands are repeated, it is necessary to close and restore communication path.

                // A failed reconnect ends the whole operation, not just this block.
                if (m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
                {
                    UpdateCommandStatus();
                    UpdateScaleStatus();
                    return;
                }

                // Only Astra models with a program command active get the program mode command; it
                // reconnects too, so its result is checked before sending.
                SendScaleProgModeCmd();
                if (m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
                {
                    UpdateCommandStatus();
                    UpdateScaleStatus();
                    return;
                }

                // Declared length of the whole block: each record's bytes plus one sub-header per
                // record when the message needs one. Example: records of 100, 120 and 80 bytes
                // with 8-byte sub-headers give 300 + 24 = 324; non-Astra SendHeader then adds the
                // 8 header bytes, so the length field carries 332.
                nDataWritten = 0;

                foreach (byte[] aBuffer in aSendData)
                {
                    nDataWritten += aBuffer.Length;
                    if (NeedsSubHeader(nTotalSize))
                    {
                        nDataWritten += nSizeSubHeader;
                    }
                }

                SendHeader(nTotalSize, nDataWritten);
                int nNumberOfBlock = aSendData.Count;
                // The loop stops after the first failed send, because each send sets m_nCmdResult
                // on error; records left in the block are then not sent.
                for (int i = 0; i < nNumberOfBlock && m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK; i++) // Every block can either be declared as a group of data or one block-by-block
                {
                    if (NeedsSubHeader(nTotalSize))
                    {
                        // Each record gets its own sub-header with its length; false leaves the
                        // request mode byte at 0, since this is data and not a request.
                        SendSubHeader(nTotalSize, false, ((byte[])aSendData[i]).Length);
                    }
                    SendData(nTotalSize, false, (byte[])aSendData[i], ((byte[])aSendData[i]).Length);

                    // Here progress is counted per sent record only for table 10; AddCommandData
                    // also counts records for all tables as it builds the block.
                    if (Cmd != null && Cmd.m_RequestSts != null)
                    {
                        if (Cmd.m_nTableId == 10)
                        {
                            Cmd.m_RequestSts.IncrementSendRecCount(m_ScaleDef);  // Inccrement progress bar count.
                        }
                    }

                    // A cancel is checked after every record except on Astra models; SendCancel
                    // itself acts only for NoModel, IPEMZ, SR2000 and WPL5000, and the loop
                    // carries on with the rest of the block.
                    if( !SlpUtils.IsAstraComms(m_nModel) && IsCancelled() == true)
                    {
                        SendCancel(nTotalSize);
                    }
                }

                if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                {
                    // The long timeout applies because the scale answers only after taking the
                    // whole block; the response is read only if the header arrived.
                    ReceiveHeader(ref header, m_nLongReceiveTimeout);
                }
                if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                {
                    ReceiveResponse(header, m_nShortReceiveTimeout);
                }
                // Recorded whether or not the block succeeded.
                SaveCommunicateDateTime(Cmd);

                // Leaves program mode on Astra models after a program block; it does nothing
                // otherwise.
                SendScaleResetModeCmd();

                UpdateCommandStatus();
                UpdateScaleStatus();

                if (m_bIsConnected == false) // The scale is not connected, stop sending.
                {
                    bMoreData = false;
                }
                // An error reported by the scale is logged by ReceiveResponse but cleared here, so
                // the next block is still sent; a socket error keeps its value and ends the
                // operation at the check after the next reconnect if more data remains.
                if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultErrorOnScale)
                {
                    m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
                }
                // A shutdown request stops sending after the current block has been answered.
                if (IsShutdown == true)
                {
                    bMoreData = false;
                }

                bFirstLoop = false;
            }
            // After the last block Astra models are reconnected and told to restart, but only if
            // nothing failed.
            ReconnectSocket();
            if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
            {
                SendScaleRestartCmd();
            }

            UpdateCommandStatus();
            UpdateScaleStatus();
            // The socket may already be closed, for instance by the FTP paths reached through
            // AddCommandData.
            if (m_Socket.Connected == true)
            {
                CloseLink();

                Thread.Sleep(200); // Waiting for closing socket.
            }
        }

        /// <summary>
        /// Operation : make request to the scale and receive data.
        /// </summary>
        public override void DoReceiveOp()
        {
            // Goes false when the scale disconnects or a shutdown is requested; it ends both
            // loops.
            Boolean bMoreData = true;
            Slp4000Header header;
            header = new Slp4000Header();

            Boolean bIsComplete;
            // Message number of the current request; it can change as GetCommandRequestData moves
            // a backup through its steps.
            int nMsgNo = 0;
            int nTotalSize;
            int nDataRead;
            int nNumberOfBlock = 0;
            // Key of the next record to request, taken from the last block of a round; empty or
            // "0" ends the rounds of a command.
            String sNextKeyValues = "";
            // Request payload buffer, filled by GetReqMsgData and rewritten for continuation
            // rounds; its 64 bytes limit the length of any request.
            byte[] aReqBuffer = new byte[64];
            Slp4000SubHeader subHeader;
            subHeader = new Slp4000SubHeader();
            SlpScaleCmd Cmd;
            // Blocks of one data reply, cleared at each data reply and handed whole to the compare
            // or process step.
            ArrayList m_RcvRecList = new ArrayList();
            byte[] aRcvData;
            byte[] aRcvBuffer = null;
            SlpErrCode nErrCode;
            // True until the first request round starts; it gates the one-time stop command and,
            // after the loop, the restart and the message 2049 special case.
            Boolean bIsFirstTime = true;
            // Non-zero only when an AstraXT message 28 sub-header carried a value; it then
            // replaces the next key with that value plus one.
            long eventDateTimeSeconds;
            // Last transaction command whose data must be exported; ExportToText runs once for it
            // after all commands.
            SlpScaleCmd Cmd_MCTB = null;
            // Counts continuation rounds of the current chain; passed to the export processors and
            // reset to 0 when a non-data reply ends the chain.
            int nReceiveCount = 0;
            // Set on the first data reply and never cleared in this operation; the flush of the
            // export builders below depends on it.
            bool bIsTransExport = false;
            // Export text collected across rounds and commands; only GetStringBuliderEnd turns it
            // into files.
            StringBuilder TransStrBuilder = new StringBuilder();
            StringBuilder MctStrBuilder = new StringBuilder();
            StringBuilder MctStrBuilderExport = new StringBuilder();
            // Fixed-length meat cut export is on only when the setting is on and the
            // MeatCutTestBuyItem operation is supported; the single & evaluates both sides.
            bool bMCExp = (SlpUtils.GetSetting(SlpSettingId.ExportMeatCutFixLength) & SlpApp.theApp.theSetup.IsOperationSupported(SlpOperationId.MeatCutTestBuyItem));

            // Save counters on the application object restart at 0 for each receive operation.
            SlpApp.theApp.m_nLogoNoSaveCount = 0;
            SlpApp.theApp.m_nImageNoSaveCountSr2000 = 0;
            SlpApp.theApp.m_nImageNoSaveCountUni7 = 0;

            //********************
            InitOpData();
            // GetReqMsgData fills aReqBuffer, the message number, payload size and command for the
            // next request, and returns false when no receive command is left.
            while (bMoreData == true && GetReqMsgData(aReqBuffer, out nMsgNo, out nTotalSize, out Cmd) == true)
            {
                // Compare commands are prepared before any data arrives, so received records can
                // be matched and CompareNotOnScaleRecords can later find the missing ones.
                if (Cmd.IsCompareCmd)
                {
                    InitCompare(Cmd);
                }

                // Reset per command, so an error left by an earlier command does not stop this
                // one.
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
                if (OpenLink() == false)
                {
                    UpdateCommandStatus();
                    UpdateScaleStatus();
                    return;
                }
                // Stop and status check are sent once, before the first round of the operation;
                // WPL5000 skips the status check for message 2089.
                if (bIsFirstTime == true )
                {
                    SendScaleStopCmd();
                    if (IsWpl5000Comms == true && nMsgNo != 2089)
                    {
                        SendScaleStatusCheck();
                    }
                    if (m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
                    {
                        UpdateCommandStatus();
                        UpdateScaleStatus();
                        return;
                    }
                }
                // Per-command state starts clean so a key from the previous command is never
                // reused.
                sNextKeyValues = "";
                eventDateTimeSeconds = 0;
                bIsComplete = false;

                // This operation sends a request to the scale until the data has been successfully 
                // transferred or is cancelled.

                while (bMoreData == true && bIsComplete == false)
                {
                    // A key left by the previous round means this is a continuation, and the
                    // request is rewritten to start from that key.
                    if (string.IsNullOrEmpty(sNextKeyValues) == false)
                    {
                        // Message 2049 on SR2000 in a European country or on UNI7 uses the other
                        // continuation form: UpdateReqType2MsgData writes a fixed 0 field and does
                        // not use the key.
                        if (nMsgNo == 2049 && 
                           (((m_nModel == SlpScaleModel.SR2000 && SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion))) ||
                             (m_nModel == SlpScaleModel.UNI7))) //To support request continuation for Price Change Entry alone.
                        {
                            UpdateReqType2MsgData(aReqBuffer, out nTotalSize);
                        }
                        else
                        {
                            // Other messages carry the key itself; see UpdateReqMsgData for the
                            // numeric and comma-separated forms.
                            UpdateReqMsgData(aReqBuffer, sNextKeyValues, out nTotalSize);
                        }
                        nReceiveCount += 1;
                    }

                    // With true, IPEMZ also gets a fresh connection before each round, as Astra
                    // models always do; other models keep the socket.
                    ReconnectSocket(true);
                    bIsFirstTime = false;
                    nNumberOfBlock = 0;
                    // Cleared before reading, so only this round's last block can set the next
                    // key.
                    sNextKeyValues = string.Empty;
                    eventDateTimeSeconds = 0;

                    if (m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
                    {
                        UpdateCommandStatus();
                        UpdateScaleStatus();
                        return;
                    }
                    SendScaleProgModeCmd();
                    if (m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
                    {
                        UpdateCommandStatus();
                        UpdateScaleStatus();
                        return;
                    }

                    // Astra requests have no sub-header; their header length field carries only
                    // the payload size.
                    if (IsAstraComms)
                    {
                        SendHeader(nMsgNo, nTotalSize);
                        if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                        {
                            SendData(nMsgNo, true, aReqBuffer, nTotalSize);
                        }
                    }
                    else
                    {
                        // bIsNextRequest decides the request mode byte SendSubHeader writes; a
                        // command with a start record number sends it as 0.
                        bool bIsNextRequest = true;
                        if (Cmd != null && Cmd.m_nStartRecNo > 0)
                        {
                            bIsNextRequest = false;
                        }

                        // The length passed is payload plus sub-header, and SendHeader adds the 8
                        // header bytes. Example: a 2-byte request gives 2 + 8 + 8 = 18 with an
                        // 8-byte sub-header, or 20 on UNI7.
                        SendHeader(nMsgNo, nTotalSize + nSizeSubHeader);
                        if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                        {
                            SendSubHeader(nMsgNo, bIsNextRequest, nTotalSize);
                        }
                        if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                        {
                            SendData(nMsgNo, true, aReqBuffer, nTotalSize);
                        }
                    }

                    if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                    {
                        // Long timeout, since the scale may collect many records before answering.
                        ReceiveHeader(ref header, m_nLongReceiveTimeout);
                    }
                    // Result 0 in the header means data blocks follow; anything else, or a failed
                    // read, goes to the else branch below.
                    if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK && header.m_nResult == (byte)0)
                    {
                        // From here nTotalSize means the bytes after the header. Example: m_nSize
                        // 1034 leaves 1026 bytes, such as one 8-byte sub-header and a 1018-byte
                        // block.
                        nTotalSize = header.m_nSize - nSizeHeader;
                        nDataRead = 0;
                        m_RcvRecList.Clear();
                        bIsTransExport = true;
                        // Reads sub-header and block pairs until the counted bytes reach the
                        // payload size.
                        while (bMoreData == true && nDataRead < nTotalSize)
                        {
                            // Fewer bytes left than a sub-header ends the reply; those bytes are
                            // not read.
                            if (nTotalSize - nDataRead >= nSizeSubHeader)
                            {
                                // Receives sub header from the scale.
                                if (NeedsSubHeader(nMsgNo) == true)
                                {
                                    ReceiveSubHeader(ref subHeader, m_nShortReceiveTimeout, out aRcvBuffer);
                                    // With the message 28 setting on an AstraXT, digits starting
                                    // at byte 1 of the raw sub-header are read into
                                    // eventDateTimeSeconds for the next request.
                                    if (SlpApp.theApp.theSetup.m_GeneralSettings.m_bUseMsg28forXT == true && m_nModel == SlpScaleModel.AstraXT && subHeader.m_nMsgNo == 28)
                                    {
                                        int nTmpDataRead = 1;
                                        eventDateTimeSeconds = SlpConvert.Bcd2Num(aRcvBuffer, ref nTmpDataRead, 8);
                                    }
                                    // A size of 0 also comes from ReceiveSubHeader when the second
                                    // byte of a non-Astra sub-header is zero, and both cases read
                                    // 65536 bytes.
                                    if (IsAstraComms == false && subHeader.m_nSize == 0)
                                    {
                                        subHeader.m_nSize = 65536; // Size is zero is substituted by 65536.
                                    }
                                }
                                else // If there is no sub header, the read data byte size is substituted to the data size. 
                                {
                                    subHeader.m_nSize = nTotalSize;
                                }
                                // A new array per block, because each one is kept in m_RcvRecList.
                                aRcvData = new byte[subHeader.m_nSize];
                                // A zero size, possible on Astra, or a failed read ends the reply:
                                // the else branch jumps nDataRead to the total and clears the key.
                                if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK && subHeader.m_nSize > 0)
                                {
                                    // The sub-header bytes are counted even when NeedsSubHeader
                                    // was false; then the single block already covers the whole
                                    // payload, the count passes the total and the loop ends after
                                    // that block.
                                    nDataRead += nSizeSubHeader;

                                    ReceiveData(aRcvData, subHeader.m_nSize, m_nShortReceiveTimeout);
                                    if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                                    {
                                        m_RcvRecList.Add(aRcvData);
                                        nDataRead += subHeader.m_nSize;
                                        nNumberOfBlock++;
                                        // Each block overwrites the key, so the key from the
                                        // reply's last block drives the next round.
                                        sNextKeyValues = RefreshNextRecNo(aRcvData, Cmd, nMsgNo);

                                        if (Cmd != null && Cmd.m_RequestSts != null)
                                        {
                                            Cmd.m_RequestSts.IncrementReceiveRecCount(m_ScaleDef);  // Inccrement progress bar count.
                                        }
                                        if (Cmd != null)
                                        {
                                            if (((Cmd.m_nTableId == 113) || 
                                                (Cmd.IsBackupCmd && nMsgNo == 2018 && IsSr2000Comms)) &&
                                                string.IsNullOrEmpty(sNextKeyValues) == false)
                                            {
                                                // For these tables the key in the block is the last
                                                // record returned, so the next request starts one
                                                // past it; an empty key is left as is, and int.Parse
                                                // throws if the key is not numeric.
                                                sNextKeyValues = (int.Parse(sNextKeyValues) + 1).ToString();
                                            }
                                        }
                                        // For 2049 on these models the key is likewise advanced
                                        // past the last returned record, so the next round does
                                        // not fetch it again.
                                        if (Cmd != null && (nMsgNo == 2049) && 
                                           (((m_nModel == SlpScaleModel.SR2000 && SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion))) ||
                                             (m_nModel == SlpScaleModel.UNI7)))
                                            {//To support continuation for Price Change Entry alone.
                                            sNextKeyValues = (int.Parse(sNextKeyValues) + 1).ToString();
                                        }
                                    }
                                    else
                                    {
                                        // A failed block read leaves no key, so no further round
                                        // is requested.
                                        sNextKeyValues = string.Empty;
                                    }
                                }
                                else
                                {
                                    nDataRead = nTotalSize;
                                    sNextKeyValues = string.Empty;
                                }
                            }
                            else
                            {
                                nDataRead = nTotalSize;
                            }
                        }
                        // The AstraXT message 28 value replaces any key: the next request starts
                        // one after it, so 5000 gives "5001".
                        if (eventDateTimeSeconds > 0)
                        {
                            sNextKeyValues = (eventDateTimeSeconds + 1).ToString();
                        }

                        // Read location data in received data and transfer updates to the database.
                        nErrCode = SlpErrCode.OK;
                        // Compare commands only compare; otherwise records go to one of three
                        // processors, and only when at least one block arrived.
                        if (Cmd.IsCompareCmd)
                        {
                            nErrCode = CompareReceivedRecords(Cmd, m_RcvRecList);
                        }
                        else if (nNumberOfBlock != 0)
                        {
                            // Table 15 non-database receives with export without saving, unless
                            // the special meat cut test flag in SlpUtils is set, go to the
                            // overload that also takes the round count and appends to
                            // TransStrBuilder and MctStrBuilderExport.
                            if ((Cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb) && (Cmd.m_nTableId == 15) && SlpUtils.GetSetting(SlpSettingId.ExportProdTranWidthoutSaveDB) && !SlpUtils.IsTaiwanAlrezaMeatCutTest)
                            {
                                nErrCode = ProcessReceivedRecords(Cmd, m_RcvRecList, nReceiveCount, bMCExp, ref TransStrBuilder, ref MctStrBuilderExport);
                            }
                            else if ((Cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb) && (Cmd.m_nTableId == 17))
                            {
                                // Table 17 non-database receives feed MctStrBuilder and the
                                // fixed-length builder in the same way.
                                nErrCode = ProcessReceivedRecordsMeatCut(Cmd, m_RcvRecList, nReceiveCount, bMCExp, ref MctStrBuilder, ref MctStrBuilderExport);
                            }
                            else
                            {
                                nErrCode = ProcessReceivedRecords(Cmd, m_RcvRecList);
                            }                           
                        }
                        // Transaction data commands are remembered for the text export after the
                        // loop when either sales export setting is on; a later command replaces an
                        // earlier one.
                        if (Cmd.IsCompareCmd == false && Cmd.IsTransDataCmd == true )
                        {
                            if (SlpUtils.GetSetting(SlpSettingId.ExportSalesTranWidthoutSaveDB) ||
                                SlpUtils.GetSetting(SlpSettingId.ExportSalesTran))
                            {
                                Cmd_MCTB = Cmd;
                            }                        
                        }

                        
                        // A processing failure marks the command as failed on this side, logs it
                        // and stores the code on the request status, but the rounds carry on.
                        if (nErrCode != SlpErrCode.OK)
                        {
                            m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
                            LogEvent(SlpScaleLog.LogError, "Error processing received data : Error = " + SlpUtils.GetErrorMessage(nErrCode));
                            if (Cmd != null && Cmd.m_RequestSts != null)
                            {
                                Cmd.m_RequestSts.m_nErrorCode = nErrCode;
                            }
                        }

                        int nTmp = 0;
                        // For table 113 the first block of each data reply is checked for blank
                        // pages; when it is not blank, the page after its first field becomes the
                        // start for DeleteBlankPages. Example: a first field of 12 gives 13.
                        if( Cmd.m_nTableId == 113 && CompareBlankPage(m_RcvRecList, ref nTmp) == false)
                        {
                            nBlankPageNo = nTmp + 1;
                        }
                    }
                    else
                    {
                        // A reply with a non-zero result ends this command's rounds. Collected
                        // transaction or meat cut text is written out here once any data reply of
                        // the operation has set bIsTransExport; the & evaluates both sides.
                        if ((Cmd.m_nTableId == 15) & (bIsTransExport == true)) // Export transaction data
                        {
                            GetStringBuliderEnd(TransStrBuilder, 0, bMCExp, MctStrBuilderExport, Cmd);
                        }
                        if((Cmd.m_nTableId == 17) && (bIsTransExport == true)) // Export meat cut test data
                        {
                            GetStringBuliderEnd(MctStrBuilder, 1, bMCExp, MctStrBuilderExport, Cmd);
                        }
                        // The round count restarts for the next chain.
                        nReceiveCount = 0;
                        // The response is read only when the header length reaches nSizeResponse
                        // (12), so a bare 8-byte header is not waited on for a response.
                        if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK && header.m_nSize >= nSizeResponse)
                        {
                            ReceiveResponse(header, m_nShortReceiveTimeout);
                        }
                        bIsComplete = true;
                    }
                    // No blocks, no key or a key of "0" ends the command, except for backups,
                    // which move to their next request step through GetCommandRequestData and end
                    // only when it has none left.
                    if (nNumberOfBlock == 0 || string.IsNullOrEmpty(sNextKeyValues) || sNextKeyValues == "0")
                    {
                        if (Cmd.IsBackupCmd)
                        {
                            bIsComplete = false; // Last response of backup is always zero. Must try again.
                            if (GetCommandRequestData(Cmd, out nMsgNo, aReqBuffer, out nTotalSize) == false)
                            {
                                bIsComplete = true;
                            }
                            sNextKeyValues = string.Empty;
                        }
                        else
                        {
                            bIsComplete = true;
                        }
                    }
                    // Once-only messages stop after one round even if a key came back; backups are
                    // exempt because their steps are driven above.
                    if (Cmd != null && !Cmd.IsBackupCmd && IsOnceOnlyReceive(nMsgNo) == true)
                    {
                        bIsComplete = true;
                    }
                    // A command with a start record number gets exactly one round.
                    if (Cmd != null && Cmd.m_nStartRecNo != 0)
                    {
                        bIsComplete = true;
                    }
                }
                bIsFirstTime = false;

                // Each command ends with the socket closed; the next command opens a new link at
                // its start.
                if (m_Socket.Connected == true)
                {
                    CloseLink();
                    Thread.Sleep(200); // Waiting for closing socket.
                }

                // Recorded per command, whether or not the rounds succeeded.
                SaveCommunicateDateTime(Cmd);

                // After all rounds, records known locally but not received can be flagged.
                if (Cmd.IsCompareCmd)
                {
                    CompareNotOnScaleRecords(Cmd);
                }

                // Program mode is left on Astra models before statuses are updated.
                SendScaleResetModeCmd();

                UpdateCommandStatus();
                UpdateScaleStatus();

                if (m_bIsConnected == false) // The scale is not connected, stop receiving.
                {
                    bMoreData = false;
                }
                if (IsShutdown == true)
                {
                    bMoreData = false;
                }
                // Blank pages are deleted only when the command ended OK; nBlankPageNo may still
                // hold an earlier command's value if no non-blank first block was seen.
                if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK && Cmd.m_nTableId == 113)
                {
                    DeleteBlankPages(Cmd, nBlankPageNo);
                }
            }
            // Runs once per operation, for the last transaction command remembered above.
            if (Cmd_MCTB != null ) // Export summary data of transaction logs
            {
                ExportToText(Cmd_MCTB);
            }            
            // bIsFirstTime still true means no request round ran; for message 2049 on these models
            // that case is reported as a success and the link is closed.
            if (bIsFirstTime == true && nMsgNo == 2049 &&
                 (((m_nModel == SlpScaleModel.SR2000 && SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion))) ||
                   (m_nModel == SlpScaleModel.UNI7)))
            {
                try
                {//When no records were sent from server for request(2049), its not possible to send all-null request(2048) command when Comms status is IN COMM and with no records in SLP_1626.DAT.
                    m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK; //To ignore cmd result if no records to request.
                    UpdateCommandStatus();
                    if (m_Socket.Connected == true)
                    {
                        CloseLink();
                        Thread.Sleep(200); // Waiting for closing socket.
                    }
                }
                catch { }
            }
            // The extra reconnect and the restart happen only if at least one round ran;
            // SendScaleRestartCmd acts on Astra models only.
            if (bIsFirstTime == false)
            {
                ReconnectSocket();
                SendScaleRestartCmd();
                if (m_Socket.Connected == true)
                {
                    CloseLink();
                    Thread.Sleep(200); // Waiting for closing socket.
                }
            }
        }

        /// <summary>
        /// Writes collected export text to files under the work directory's TransactionData folder.
        /// nType 0 is transaction text and 1 meat cut text; the CSV/text part runs when bMeatCutExp
        /// is false and sb is not empty, the fixed-length .DAT part when bMeatCutExp is true and
        /// sbExport is not empty. Neither builder is cleared here.
        /// </summary>
        private void GetStringBuliderEnd(StringBuilder sb, int nType, bool bMeatCutExp, StringBuilder sbExport, SlpScaleCmd cmd)
        {
            string sExportPath = "";
            string sTemp;
            string[] sTempArray;
            string sSub = "";
            bool bfirstline = true;
            bool bIsNonCheckExport = false;
            // Default column positions of the 8-character value and the lot number; the CSV path
            // replaces them when the header row holds field ids 21 or 22. The first value names
            // the per-date folder and is cut as characters 6-7, 4-5 and 0-3 for file names, so
            // "12345678" becomes "78561234".
            int nLAB_NO_INDEX = 18;
            int nLOT_NO_INDEX = 19;

            if (bMeatCutExp == false && sb.Length > 0)
            {
                // Created on demand before any file is written; CreateDirectory also creates
                // missing parent folders.
                if (!Directory.Exists(SlpApp.theApp.m_sWorkDirectory + "\\TransactionData"))
                {
                    Directory.CreateDirectory(SlpApp.theApp.m_sWorkDirectory + "\\TransactionData");
                }

                // File names start with the scale id and host name, for example "Scale3(host)" for
                // id 3.
                string sNameID = string.Format("Scale{0}({1})", m_nId, m_sHostName);
                DateTime dt = DateTime.Now;
                string sConfigName = "";

                if (nType == 0)
                {
                    // Lines are split on '\n'; the first line holds field ids and sets the column
                    // count. The matrix has one row fewer than the pieces because the text ends
                    // with a newline and the last piece is empty; the break stops before it.
                    // Example: "1,2\n10,20\n" gives three pieces and a 2 by 2 matrix.
                    string[] strArray = sb.ToString().Split('\n');
                    String[] strline1 = strArray[0].ToString().Split(',');
                    string[,] strMatrix = new string[strArray.Length - 1, strline1.Length];
                    int nLineCount = 0;
                    int nsWordsCount = 0;
                    foreach (string sLines in strArray)
                    {
                        foreach (string sWords in sLines.Split(','))
                        {
                            strMatrix[nLineCount, nsWordsCount] = sWords;
                            nsWordsCount++;
                        }
                        nsWordsCount = 0;
                        nLineCount++;
                        if (nLineCount == strArray.Length - 1)
                        {
                            break;
                        }
                    }

                    sConfigName = "Tran";
                    StringBuilder sbResult = new StringBuilder();
                    // For these model and country combinations the text is exported as collected,
                    // with no column selection and no per-label files.
                    if ((SlpApp.theApp.theSetup.IsOperationSupported(SlpOperationId.MeatCutTestBuyItem) && m_nModel == SlpScaleModel.IPEMZ) || 
                       ((m_nModel == SlpScaleModel.SR2000 && SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)) || 
                       (m_nModel == SlpScaleModel.IPEMZ && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada) ||
                       (m_nModel == SlpScaleModel.IPEMZ && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong) || (m_nModel == SlpScaleModel.WPL5000) ||
                       (m_nModel == SlpScaleModel.UNI9) || (m_nModel == SlpScaleModel.WMAI) || (m_nModel == SlpScaleModel.UNI8) || (m_nModel == SlpScaleModel.UNI10) ||
                       (m_nModel == SlpScaleModel.WMMICRO) || (SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion) && m_nModel == SlpScaleModel.IPEMZ)))
                    {
                        sbResult = sb;
                        bIsNonCheckExport = true;
                    }
                    else
                    {
                    ArrayList WordList = new ArrayList();
                    // With the fixed-width export setting on, rows are rebuilt into the
                    // fixed-width layout below, which has no header line, so bfirstline is turned
                    // off.
                    if (SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat) == true)
                    {
                        bfirstline = false;
                        sbResult = CreateBIZERBAFormat(strMatrix, cmd);
                    }
                    else
                    {
                        // Printable fields are put in m_nPrintSeqNo order by insertion: each goes
                        // before the first entry with a larger number, so equal numbers keep their
                        // arrival order. Example: numbers 3, 1, 2 arriving in that order end as 1,
                        // 2, 3.
                        ArrayList arrayValue = new ArrayList();
                        foreach (SlpField item in SlpApp.theApp.theSetup.m_SlpSetupProdTransactionDataForCSV.m_aTranProdCsvFields.m_aFields)
                        {
                            if (item.m_bIsPrint == true)
                            {
                                bool bSetFlag = false;
                                for (int i = 0; i < arrayValue.Count && bSetFlag == false; i++)
                                {
                                    SlpField m_squaretemp = (SlpField)arrayValue[i];
                                    if (item.m_nPrintSeqNo < m_squaretemp.m_nPrintSeqNo)
                                    {
                                        arrayValue.Insert(i, item);
                                        bSetFlag = true;
                                    }
                                }
                                if (bSetFlag == false)
                                {
                                    arrayValue.Add(item);
                                }
                            }
                        }
                        // Extension fields are merged into the same ordered list, so they can sit
                        // between the main fields.
                        foreach (SlpField item in SlpApp.theApp.theSetup.m_SlpSetupProdTransactionDataForCSV.m_aTranProdCsvExtensionFields.m_aFields)
                        {
                            if (item.m_bIsPrint == true)
                            {
                                bool bSetFlag = false;
                                for (int i = 0; i < arrayValue.Count && bSetFlag == false; i++)
                                {
                                    SlpField m_squaretemp = (SlpField)arrayValue[i];
                                    if (item.m_nPrintSeqNo < m_squaretemp.m_nPrintSeqNo)
                                    {
                                        arrayValue.Insert(i, item);
                                        bSetFlag = true;
                                    }
                                }
                                if (bSetFlag == false)
                                {
                                    arrayValue.Add(item);
                                }
                            }
                        }



                        // Maps field ids in the header row to column positions in print order and
                        // renames those header cells to the field names. The checks for ids 21 and
                        // 22 run after the rename in the same pass, so they find only a column
                        // whose header still holds that id.
                        foreach (SlpField item in arrayValue)
                        {
                            if (item.m_bIsPrint == true)
                            {
                                for (int j = 0; j < strline1.Length; j++)
                                {
                                    if (strMatrix[0, j].Equals(item.m_nId.ToString()))
                                    {
                                        strMatrix[0, j] = item.m_sName;
                                        WordList.Add(j);
                                    }
                                    if (strMatrix[0, j].Equals(21.ToString()))
                                    {
                                        nLAB_NO_INDEX = j;
                                    }
                                    if (strMatrix[0, j].Equals(22.ToString()))
                                    {
                                        nLOT_NO_INDEX = j;
                                    }
                                }
                            }
                        }
                        // Writes every row, header included, with only the selected columns in
                        // print order; each value is followed by a comma and each row by '\n'.
                        for ( int j = 0; j < strArray.Length - 1; j++)
                        {
                            foreach (int int_index in WordList)
                            {
                                sbResult.Append(strMatrix[j, int_index].ToString() + ",");
                            }
                            sbResult.Append("\n");
                        }
                    }
                    }

                    // One file per data line is written only with file name format 0, the
                    // per-label setting on, and a combination that is not exported as collected.
                    if (((int)(SlpApp.theApp.theSetup.m_GeneralSettings.m_nTranFileNameFormat)) == 0 && SlpUtils.GetSetting(SlpSettingId.EnableToExportProdTranByEachLabel) && !bIsNonCheckExport)
                    {
                        string[] strarrSplitter;
                        string sHeader;
                        // CSV text was joined with '\n' and fixed-width text with "\r\n", so the
                        // split follows the same setting.
                        if (SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat) == false)
                        {
                            strarrSplitter = sbResult.ToString().Split('\n');
                        }
                        else
                        {
                            string[] ydelimiter = new string[1];
                            ydelimiter[0] = "\r\n";
                            strarrSplitter = sbResult.ToString().Split(ydelimiter, StringSplitOptions.None);
                        }
                        sHeader = strarrSplitter[0];
                        int nCount = 0;
                        int i = 0;

                        foreach (string sLine in strarrSplitter )
                        {
                            if (nCount == 0)
                            {
                                nCount++;
                                if (SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat) == false)
                                {
                                    continue;
                                }
                            }
                            // The empty piece after the last line ends the loop.
                            if (sLine == string.Empty)
                            {
                                break;
                            }

                            // With the per-date folder setting each line goes to a subfolder named
                            // after its own 8-character value.
                            if (SlpUtils.GetSetting(SlpSettingId.ExportTranToSeparatedFolerByDate)==true)
                            {
                                sSub = strMatrix[nCount, nLAB_NO_INDEX].ToString() + "\\";
                            }

                            sExportPath = SlpApp.theApp.m_sWorkDirectory + "\\TransactionData\\" + sSub;

                            if (!Directory.Exists(sExportPath))
                            {
                                Directory.CreateDirectory(sExportPath);
                            }
                            // Finds the first two-digit suffix with no file starting with that
                            // name: if names ending in 00 and 01 exist, 02 is used.
                            i = 0;
                            do
                            {
                                sTemp = sNameID + sConfigName;
                                sTemp = sTemp + strMatrix[nCount, nLAB_NO_INDEX].ToString().Substring(6, 2) + strMatrix[nCount, nLAB_NO_INDEX].ToString().Substring(4, 2) + strMatrix[nCount, nLAB_NO_INDEX].ToString().Substring(0, 4) + strMatrix[nCount, nLOT_NO_INDEX].ToString() + string.Format("{0:D2}", i);
                                sTempArray = Directory.GetFiles(sExportPath, sTemp + "*");
                                i++;
                            }
                            while (sTempArray.Length != 0);


                            // With the sequence number setting, six zeros are added before the
                            // extension.
                            if (((int)(SlpApp.theApp.theSetup.m_GeneralSettings.m_nTranFileNameFormat)) == 0 && SlpUtils.GetSetting(SlpSettingId.IncludeLabelSeqNoInExportedFileNameForProdTran))
                            {
                                sTemp += "000000";
                            }

                            sTemp += ".csv";
                            sExportPath += sTemp;
                            SlpApp.theApp.m_EventLog.LogMessage(string.Format("[Export transaction csv data] Export a csv file of transaction data. ({0})", sExportPath));

                            // Append mode on a name no file starts with means each line lands in
                            // its own new file, with the header first when the layout has one.
                            using (FileStream fs = new FileStream(sExportPath, FileMode.Append, FileAccess.Write))
                            using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                            {
                                if (bfirstline)
                                {
                                    sw.Write(sHeader + "\n");
                                }
                                sw.Write(sLine.ToString() + "\n");
                            }
                            SlpApp.theApp.m_EventLog.LogMessage(string.Format("[Export transaction csv data] Export Succeeded. (file name={0}, line no={1})", Path.GetFileName(sExportPath), nCount));

                            nCount++;
                            i++;
                        }
                    }
                    else
                    {
                        // Single-file path: with the per-date setting the folder comes from the
                        // first data row's value, and all rows go there.
                        if (SlpUtils.GetSetting(SlpSettingId.ExportTranToSeparatedFolerByDate) == true)
                        {
                            sSub = strMatrix[1, nLAB_NO_INDEX].ToString() + "\\";
                        }
                        sExportPath = SlpApp.theApp.m_sWorkDirectory + "\\TransactionData\\" + sSub;

                        if (!Directory.Exists(sExportPath))
                        {
                            Directory.CreateDirectory(sExportPath);
                        }
                        // Timestamped names use OpenOrCreate; the fixed names below switch to
                        // Append so data builds up in one file.
                        FileMode modeFile = FileMode.OpenOrCreate;

                        if (((int)(SlpApp.theApp.theSetup.m_GeneralSettings.m_nTranFileNameFormat)) != 0) // It will take old file name also.
                        {
                            modeFile = FileMode.Append;

                            switch (SlpApp.theApp.theSetup.m_GeneralSettings.m_nTranFileNameFormat)
                            {
                                case SlpTranFileNameFormat.SconNxxxx_dat:
                                    sExportPath += "Scon00000.dat";
                                    break;
                                case SlpTranFileNameFormat.ScoNxxxx_dat:
                                    sExportPath += "Sco00000.dat";
                                    break;
                                case SlpTranFileNameFormat.SconNxxx_dat:
                                    sExportPath += "Scon0000.dat";
                                    break;
                                // The name is built from the last six characters of the row's
                                // 8-character value, or from today as yyMMdd when the value has
                                // another length, then 0, the machine number in two digits and six
                                // zeros. Example: value "12345678" and machine 7 give
                                // "345678007000000.sco".
                                case SlpTranFileNameFormat.YYMMDDNSSxxxxxx_sco:                             
                                    string sTempDate = strMatrix[1, nLAB_NO_INDEX].ToString();
                                    if (sTempDate.Length == 8)
                                    {
                                        sExportPath += string.Format("{0}0{1:00}000000.sco", sTempDate.Substring(2, 6), m_nMachineNo);
                                    }
                                    else
                                    {
                                        sExportPath += string.Format("{0}0{1:00}000000.sco", dt.ToString("yyMMdd"), m_nMachineNo);
                                    }
                                    break;
                            }

                            // When appending CSV to an existing file its header line is dropped;
                            // with no newline IndexOf gives -1 and Remove(0, 0) removes nothing.
                            if (System.IO.File.Exists(sExportPath) == true && SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat) == false)
                            {
                                int nStringIndex = sbResult.ToString().IndexOf("\n"); // To ignore header text, from second line.
                                sbResult.Remove(0, nStringIndex + "\n".Length);
                            }
                        }
                        else
                        {
                            // Format 0 writes a new file named with the current time to the
                            // second, in ddMMyyyyHHmmss order after "Tran".
                            sExportPath = sExportPath + sNameID + sConfigName + dt.ToString("ddMMyyyyHHmmss") + ".csv";
                        }
                        
                        SlpApp.theApp.m_EventLog.LogMessage(string.Format("[Export transaction csv data] Export a csv file of transaction data. ({0})", sExportPath));
                        using (FileStream fs = new FileStream(sExportPath, modeFile, FileAccess.Write))
                        using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                        {
                            sw.Write(sbResult.ToString());
                        }                        
                        SlpApp.theApp.m_EventLog.LogMessage(string.Format("[Export transaction csv data] Export Succeeded. (file name={0})", Path.GetFileName(sExportPath)));
                    }

                }
                else if (nType == 1) // Only meat cut test without save DB.
                {
                    // Meat cut text is written as collected to a new timestamped Mctb file.
                    sConfigName = "Mctb";
                    sExportPath = SlpApp.theApp.m_sWorkDirectory + "\\TransactionData\\" + sNameID + sConfigName + dt.ToString("ddMMyyyyHHmmss") + ".csv";
                    using (FileStream fs = new FileStream(sExportPath, FileMode.OpenOrCreate, FileAccess.Write))
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        sw.Write(sb.ToString());
                    }
                }
            }
            // Fixed-length export goes to INMCTSP_ (transactions) or INMCTBP_ (meat cut) plus the
            // scale id; the file is deleted first and created with CreateNew, so each call
            // replaces the previous file.
            if (bMeatCutExp == true && sbExport.Length > 0)
            {
                if (!Directory.Exists(SlpApp.theApp.m_sWorkDirectory + "\\TransactionData"))
                {
                    Directory.CreateDirectory(SlpApp.theApp.m_sWorkDirectory + "\\TransactionData");
                }
                sExportPath = "";
                if (nType == 0)
                {
                    sExportPath = SlpApp.theApp.m_sWorkDirectory + "\\TransactionData\\INMCTSP_" + m_nId.ToString() + ".DAT";
                    if (File.Exists(sExportPath))
                    {
                        File.Delete(sExportPath);
                    }
                    using (FileStream fs = new FileStream(sExportPath, FileMode.CreateNew, FileAccess.Write))
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        sw.Write(sbExport.ToString());
                    }
                }
                if (nType == 1)
                {
                    sExportPath = SlpApp.theApp.m_sWorkDirectory + "\\TransactionData\\INMCTBP_" + m_nId.ToString() + ".DAT";
                    if (File.Exists(sExportPath))
                    {
                        File.Delete(sExportPath);
                    }
                    using (FileStream fs = new FileStream(sExportPath, FileMode.CreateNew, FileAccess.Write))
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        sw.Write(sbExport.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Builds one fixed-width line per matrix row from row 1 on, taking columns by fixed
        /// position: 1, 21, 23, 1 again, 8, 11, 7, 12, 13, 18 and 19, each left-padded with zeros,
        /// then a 20-character description and the tax number from table 1 for the PLU. The input
        /// therefore needs at least 24 columns in that order; PadLeft never shortens, so a longer
        /// value widens its line.
        /// </summary>
        private StringBuilder CreateBIZERBAFormat(string[,] InData, SlpScaleCmd cmd)
        {
            StringBuilder sb = new StringBuilder();
            string sTmp = null;
            int nPluNo = -1;
            for ( int i = 1; i < InData.GetLength(0); i++)
            {
                sb.Append("0".PadLeft(6, '0')); // RECORD area
                sTmp = InData[i, 1].PadLeft(6, '0');
                // The PLU number is parsed for the database lookups; Convert.ToInt32 throws on
                // text that is not a number.
                nPluNo = Convert.ToInt32(sTmp);
                sb.Append("0".PadLeft(4, '0'));
                sb.Append(InData[i, 21].PadLeft(3, '0'));
                sb.Append(InData[i, 23].PadLeft(2, '0'));
                sb.Append("000");
                sTmp = InData[i, 1].PadLeft(6, '0');
                sb.Append(sTmp);
                sb.Append(InData[i, 8].PadLeft(8, '0'));
                sTmp = InData[i, 11].PadLeft(5, '0');
                sb.Append(sTmp);
                sb.Append(InData[i, 7].PadLeft(8, '0'));
                sb.Append(InData[i, 12].PadLeft(8, '0'));
                sb.Append(InData[i, 13].PadLeft(10, '0'));
                sb.Append("0".PadLeft(18, '0'));

                sTmp = InData[i, 18].PadLeft(8, '0'); //CREATE DATA
                // Column 18 padded to 8 characters is written as characters 6-7, 4-5 and 2-3, so
                // "12345678" becomes "785634".
                sb.Append(sTmp.Substring(6, 2) + sTmp.Substring(4, 2) + sTmp.Substring(2, 2));

                sTmp = InData[i, 19].PadLeft(4, '0'); //CREATE TIME
                // Column 19 padded to 4 characters becomes two digits, a colon and two digits:
                // "1234" gives "12:34" and "930" gives "09:30".
                sb.Append(sTmp.Substring(0, 2) + ":" + sTmp.Substring(2, 2));

                sb.Append(GetDescription(cmd, nPluNo)); //DESCRIPTION1

                sb.Append(GetTaxNo(cmd, nPluNo)); // TAX GROUP

                // Lines end with "\r\n", which GetStringBuliderEnd splits on for this layout.
                sb.Append("\r\n");
            }

            return sb;
        }

        /// <summary>
        /// Get Description
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="PluNo">Target PLU number.</param>
        /// <returns>Description</returns>
        private string GetDescription(SlpScaleCmd cmd, int PluNo)
        {
            // Field 94 of table 1 for the PLU, turned into text by SlpDescTextUtils; it is empty
            // when the row is missing.
            string tempDescNO1String = SlpDescTextUtils.GetAsText(GetDataField(cmd, 1, 94, PluNo));
            // Line breaks are removed, then the text is cut or padded to exactly 20 characters, so
            // "ABC" gets 17 spaces.
            tempDescNO1String = tempDescNO1String.Replace("\r\n", "");
            if (tempDescNO1String.Length > 20)
            {
                tempDescNO1String = tempDescNO1String.Remove(20);
            }

            return tempDescNO1String.PadRight(20, ' ');
        }

        /// <summary>
        /// Get Tax Number
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="PluNo">Target PLU number.</param>
        /// <returns>Tax Number, 0 if empty</returns>
        private string GetTaxNo(SlpScaleCmd cmd, int PluNo)
        {
            // Field 48 of table 1; an empty result, including a missing row or database, becomes
            // "0". The value is not padded, so its width varies.
            string tempTaxString = GetDataField(cmd, 1, 48, PluNo);
            if (tempTaxString == string.Empty)
            {
                tempTaxString = "0";
            }

            return tempTaxString;
        }

        /// <summary>
        /// Get Department Number
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="nPluNo">Target PLU number.</param>
        /// <returns>Department Number</returns>
        private string GetDeptNo(SlpScaleCmd cmd, int nPluNo)
        {
            // Field 71 of table 1 padded with zeros to 4 characters, so "7" gives "0007".
            string tempTaxString = GetDataField(cmd, 1, 71, nPluNo);
            return tempTaxString.PadLeft(4,'0');
        }

        private string GetDataField(SlpScaleCmd cmd, int nTableId, int nFieldId, int nRecNo)
        {
            // Each missing piece (database, table, data table, row) returns an empty string
            // instead of failing.
            string sValue = string.Empty;

            SlpDb db = GetDatabase(cmd);
            if (db == null)
            {
                return sValue;
            }

            // Locked on the database object so the lookup does not interleave with other code that
            // locks the same object.
            lock (db)
            {
                SlpDbServerTable table = db.GetServerTable(nTableId);
                if (table == null)
                {
                    return sValue;
                }

                DataTable rcvTable = table.GetDataTable();
                if (rcvTable == null)
                {
                    return sValue;
                }

                DataRow findRow = table.FindRow(rcvTable, nRecNo);
                if (findRow == null)
                {
                    return sValue;
                }
                // nFieldId is used as a column position in ItemArray, not as a name; a position
                // past the last column throws.
                sValue = findRow.ItemArray[nFieldId].ToString();
            }
            return sValue;

        }

        private bool CompareBlankPage(ArrayList aRcvRecList, ref int nPageNo)
        {
            // Only the first block is examined; its last two bytes are left out before the text is
            // split on commas.
            byte[] aRcvData = (byte[])aRcvRecList[0];
            ASCIIEncoding enc = new ASCIIEncoding();
            string[] sLine = enc.GetString(aRcvData, 0, aRcvData.Length - 2).Split(",".ToCharArray());

            // The first field is taken as the page number before the check; Convert.ToInt32 throws
            // if it is not numeric.
            nPageNo = Convert.ToInt32(sLine[0]);
            // Fields are checked in groups of seven by their place in the group: 1 must be "15",
            // 2, 4 and 5 "0", 3 "3", and 6 an empty quoted string; place 0 is not checked.
            // Example: 5,15,0,3,0,0,"" passes.
            for (int i = 0; i < sLine.Length; i++)
            {
                switch (i % 7)
                {
                    case 1:
                        if( sLine[i] != "15")
                        {
                            // Any mismatch returns false with nPageNo still holding the first
                            // field.
                            return false;
                        }
                        break;
                    case 2:
                    case 4:
                    case 5:
                        if( sLine[i] != "0")
                        {
                            return false;
                        }
                        break;
                    case 3:
                        if( sLine[i] != "3")
                        {
                            return false;
                        }
                        break;
                    case 6:
                        if( sLine[i] != "\"\"")
                        {
                            return false;
                        }
                        break;
                }
            }

            // All groups matched, so the page counts as blank and nPageNo is cleared.
            nPageNo = 0;
            return true;
        }
        private SlpErrCode DeleteBlankPages(SlpScaleCmd cmd, int nBlankPageNo)
        {
            // Returns InternalSoftError without touching data when the database or table is
            // missing.
            SlpDb db = GetDatabase(cmd);
            if (db == null)
            {
                return SlpErrCode.InternalSoftError;
            }

            SlpDbServerTable table = db.GetServerTable(cmd.m_nTableId);
            if (table == null)
            {
                return SlpErrCode.InternalSoftError;
            }

            SlpErrCode nErrCode = SlpErrCode.OK;

            try
            {
                lock (db)
                {
                    // The client table's own DeleteBlankPages is called for the five preset
                    // tables; any other table id skips the deletion but still commits.
                    if (cmd.m_nTableId == (int)SlpDataTableId.SrPresets)
                    {
                        ((SlpApp.SrPresetsTable)table.m_clientTable).DeleteBlankPages(table, nBlankPageNo);
                    }
                    else if (cmd.m_nTableId == (int)SlpDataTableId.Uni7Presets)
                    {
                        ((SlpApp.Uni7PresetsTable)table.m_clientTable).DeleteBlankPages(table, nBlankPageNo);
                    }
                    else if (cmd.m_nTableId == (int)SlpDataTableId.Uni7SelfPresets)
                    {
                        ((SlpApp.Uni7SelfPresetsTable)table.m_clientTable).DeleteBlankPages(table, nBlankPageNo);
                    }
                    else if (cmd.m_nTableId == (int)SlpDataTableId.Uni3Presets)
                    {
                        ((SlpApp.Uni3PresetsTable)table.m_clientTable).DeleteBlankPages(table, nBlankPageNo);
                    }
                    else if (cmd.m_nTableId == (int)SlpDataTableId.Uni3SelfPresets)
                    {
                        ((SlpApp.Uni3SelfPresetsTable)table.m_clientTable).DeleteBlankPages(table, nBlankPageNo);
                    }
                    // Commits the pending changes of the server table while the lock is held.
                    nErrCode = table.UpdateChanges(true, "", 0);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and reported as InternalSoftError.
                SlpApp.theApp.m_EventLog.LogException(e);
                nErrCode = SlpErrCode.InternalSoftError;
            }

            return nErrCode;
        }

        private Boolean IsOnceOnlyReceive(int nMsgNo)
        {
            // Checks run in order and the first match wins, so the SR2000 false below never
            // applies to 3000 and above or to 2034 and 2035.
            if (nMsgNo >= 3000) // Master request (ERROR_LOG, TRAN_DATA, MCTB, .. etc)
            {
                return true;
            }

            if (nMsgNo == 2034 || nMsgNo == 2035)     // SR2000 only - LOGO IMAGE PATTERN REQ, SECURITY KEY DATA REQ
            {
                return true;
            }

            // On UNI7, or IPEMZ in a European country, messages 2080, 2084, 2085 and 2090 take a
            // single round.
            if( m_nModel == SlpScaleModel.UNI7 || (m_nModel == SlpScaleModel.IPEMZ && SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)))
            {
                if (nMsgNo == 2080 || nMsgNo == 2084 || nMsgNo == 2085 || nMsgNo == 2090)// Uni-7 PROG ID REQUEST
                {
                    return true;
                }
            }
            if (m_nModel == SlpScaleModel.UNI7 && nMsgNo==2023)
            {
                return true;
            }

            // Every other SR2000 message can continue over several rounds.
            if (m_nModel == SlpScaleModel.SR2000)
            {
                return false; // SR2000 doesn't need once only check because all messages are big items.
            }
            // WPL5000 treats 2080 as single-round; its other messages fall to the general rule
            // below.
            if (m_nModel == SlpScaleModel.WPL5000)
            {
                if (m_nModel == SlpScaleModel.WPL5000 && nMsgNo == 2080)
                {
                    return true;
                }
            }
            // Example: UNI7 with 2018 gets false and continues, while a non-European IPEMZ with
            // 2018 gets true.
            if (m_nModel == SlpScaleModel.UNI7)
            {
                return (nMsgNo == 2019 || nMsgNo == 2025); // Only these messages are big items.  Other request continue all records.
            }
            else
            {
                return (nMsgNo == 2018 || nMsgNo == 2019 || nMsgNo == 2025); // Only these messages are big items.  Other request continue all records.
            }
        }

        /// <summary>
        /// Refresh next key values
        /// </summary>
        /// <param name="aRcvData">Received data</param>
        /// <param name="cmd">Command</param>
        /// <param name="nMsgNo">Message No</param>
        /// <returns>Next keyValues</returns>
        private string RefreshNextRecNo(byte[] aRcvData, SlpScaleCmd cmd, int nMsgNo)
        {
            // No next key for Astra models, once-only messages or tables 131, 132 and 136, which
            // ends the rounds after the current reply.
            if (IsAstraComms == true)
            {
                return "";
            }

            if (IsOnceOnlyReceive(nMsgNo) == true)
            {
                return "";
            }

            if (cmd.m_nTableId == 132 ||
                cmd.m_nTableId == 131 ||
                cmd.m_nTableId == 136)
            {
                return "";
            }

            //******************
            UTF8Encoding enc = new UTF8Encoding();

            // Keys are read from the start of the block as EMZ fields, in the order they appear in
            // the block.
            int nDataRead = 0;
            int nTmp = 0;
            String sNextKeys = string.Empty;

            if (IsUni7Comms || ((m_nModel == SlpScaleModel.IPEMZ) && SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion)))
            {
                // Message 2086 on these models gives a two-part key such as "2,15".
                if (nMsgNo == 2086) // Reading error log at Uni-7 with error check
                {
                    int nIdType = 0;
                    int nMsgId = 0;
                    SlpConvert.ReadEmzNumField(enc, aRcvData, ref nDataRead, ref nIdType);
                    SlpConvert.ReadEmzNumField(enc, aRcvData, ref nDataRead, ref nMsgId);
                    sNextKeys = string.Format("{0},{1}", nIdType, nMsgId);
                }
                else if (nMsgNo == 2087) // With P_Program Filter ID (XID)
                {
                    string sTableId = string.Empty;
                    string sXid = string.Empty;
                    int nLastError = 0;

                    SlpConvert.ReadEmzNumStringField(enc, aRcvData, ref nDataRead, ref sTableId);
                    SlpConvert.ReadEmzNumStringField(enc, aRcvData, ref nDataRead, ref sXid);
                    SlpConvert.ReadEmzNumField(enc, aRcvData, ref nDataRead, ref nLastError);
                    // Message 2087 gives three parts, table id, XID and last error, such as
                    // "5,AB12,0".
                    sNextKeys = string.Format("{0},{1},{2}", sTableId, sXid, nLastError);
                }
                else
                {
                    // Other messages use the first numeric field as a plain number.
                    SlpConvert.ReadEmzNumField(enc, aRcvData, ref nDataRead, ref nTmp);
                    sNextKeys = nTmp.ToString();
                }
            }
            else if (nMsgNo == 2087) // With P_Program Filter ID (XID)
            {
                string sTableId = string.Empty;
                string sXid = string.Empty;
                int nLastError = 0;

                SlpConvert.ReadEmzNumStringField(enc, aRcvData, ref nDataRead, ref sTableId);
                SlpConvert.ReadEmzNumStringField(enc, aRcvData, ref nDataRead, ref sXid);
                SlpConvert.ReadEmzNumField(enc, aRcvData, ref nDataRead, ref nLastError);
                sNextKeys = string.Format("{0},{1},{2}", sTableId, sXid, nLastError);
            }
            else
            {
                SlpConvert.ReadEmzNumField(enc, aRcvData, ref nDataRead, ref nTmp);
                sNextKeys = nTmp.ToString();
            }

            // With an end record set, no key is returned once that record is reached, which ends
            // the loop; otherwise the last record key is returned as it is.
            if (cmd.IsReceiveCmd && cmd.m_nEndRecNo > 0)
            {
                // For the 2086 error log on Uni-7 or European IP-EMZ the end-record check is
                // skipped, since its key is "type,id".
                if ((!(m_nModel == SlpScaleModel.UNI7 || (m_nModel == SlpScaleModel.IPEMZ && SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion))) || 
                    nMsgNo != 2086) &&
                    int.Parse(sNextKeys) >= cmd.m_nEndRecNo)
                {
                    // Example: with end record 100, a key of 100 or more returns "", so no further
                    // round is requested.
                    return "";
                }
                return sNextKeys;
            }
            return sNextKeys;
        }

        /// <summary>
        /// Data is checked and the messages are generated before the request is sent to the scale.
        /// </summary>
        /// <param name="cmd">Command</param>
        /// <param name="aSendData">send data</param>
        /// <param name="nMsgNo">Message No</param>
        /// <returns></returns>
        public Boolean GetProgSendData(SlpScaleCmd cmd, ArrayList aSendData, out int nMsgNo)
        {
            Boolean bRtnCode = true;
            byte[] aSendBuffer = null;

            nMsgNo = 0;
            SlpScaleModel nModel = m_nModel;
            // Models that SlpUtils.IsChinaBc4000 accepts are handled as AC4000XT for message
            // number and block shape.
            if (SlpUtils.IsChinaBc4000(nModel))
            {
                nModel = SlpScaleModel.AC4000XT;
            }
            // BC4000 and NoModel use message 3004 in 64 KB blocks; AC4000XT and AstraXT use
            // message 97 with the whole file as one block; any other model gets false.
            switch (nModel)
            {
                case SlpScaleModel.NoModel:
                case SlpScaleModel.BC4000:
                    nMsgNo = 3004;
                    break;
                case SlpScaleModel.AC4000XT:
                case SlpScaleModel.AstraXT:
                    nMsgNo = 97;
                    break;
                default:
                    return false;
            }

            try
            {
                // The program file is a work file whose id is carried in m_nStartRecNo.
                SlpWorkFile stWorkFile = SlpApp.theApp.theWorkFiles.GetWorkFile((int)cmd.m_nStartRecNo);
                if (stWorkFile != null)
                {
                    FileStream file = new FileStream(stWorkFile.m_sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    if (nModel == SlpScaleModel.AC4000XT || nModel == SlpScaleModel.AstraXT)
                    {
                        aSendBuffer = new byte[file.Length];
                        file.Read(aSendBuffer, 0, (int)file.Length);
                        aSendData.Add(aSendBuffer);
                    }
                    else
                    {
                        int nNumberOfByte = 0;
                        // Example: a 150000-byte file gives blocks of 65536, 65536 and 18928
                        // bytes; an empty file gives none.
                        while (nNumberOfByte < file.Length) // Every block is sent per 64 Kbytes.
                        {
                            int nBufferSize = (int)(file.Length - nNumberOfByte);
                            if (nBufferSize > 65536)
                            {
                                nBufferSize = 65536;
                            }
                            if (nBufferSize > 0)
                            {
                                aSendBuffer = new byte[nBufferSize];
                                file.Read(aSendBuffer, 0, nBufferSize);
                                nNumberOfByte += nBufferSize;
                            }
                            aSendData.Add(aSendBuffer);
                        }
                    }
                    file.Close();
                }
                else
                {
                    // No work file for the id means no data and false.
                    bRtnCode = false;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and turned into false.
                SlpApp.theApp.m_EventLog.LogException(e);
                bRtnCode = false;
            }

            return bRtnCode;
        }

        public Boolean FtpSendUni7ProgramFiles(SlpScaleCmd cmd, ArrayList aSendData, out int nMsgNo)
        {
            // Uploads program files over FTP instead of the socket protocol. Nothing is added to
            // aSendData, so DoSendOp has no block to send for this command and the transfer
            // happens inside GetSendData.
            nMsgNo = 0;
            SlpFtpScaleComms ftp = new SlpFtpScaleComms((SlpStreamScaleDef)m_ScaleDef);

            try
            {
                ftp.m_slpCmd = cmd;
                if (m_nModel == SlpScaleModel.UNI7)
                {
                    ftp.m_bIsUni7 = true;
                }

                //Get the target file.
                string localFolder = "";
                // For UNI7 the folder is the configured FTP folder plus a resource subfolder
                // chosen by the UNI_3, UNI_5 and WM_NANO flags in that order, else the UNI-7 one.
                if (m_nModel == SlpScaleModel.UNI7)
                {
                    Slp4000ScaleDef scaleDef = (Slp4000ScaleDef)m_ScaleDef;
                    localFolder = scaleDef.m_sFtpSendFolder;
                    if (scaleDef.m_bUNI_3 == true)
                    {
                        localFolder = Path.Combine(localFolder, ResourceManage.GetString("FtpDir_UNI-3"));
                    }
                    else if (scaleDef.m_bUNI_5 == true)
                    {
                        localFolder = Path.Combine(localFolder, ResourceManage.GetString("FtpDir_UNI-5"));
                    }
                    else if (scaleDef.m_bWM_NANO == true)
                    {
                        localFolder = Path.Combine(localFolder, ResourceManage.GetString("FtpDir_WM-NANO"));
                    }
                    else
                    {
                        localFolder = Path.Combine(localFolder, ResourceManage.GetString("FtpDir_UNI-7"));
                    }
                }
                else
                {
                    localFolder = ((Slp4000ScaleDef)m_ScaleDef).m_sFtpSendFolder;
                }

                // A missing folder marks the command failed on this side and resets the send total
                // to -1; true is still returned, so the command counts as handled.
                if (localFolder == "" || !Directory.Exists(localFolder))
                {
                    m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
                    cmd.m_RequestSts.ReSetSendTotal(m_ScaleDef, -1);
                    ftp = null;
                    return true;
                }

                //Close port currently open, as a different one needs to be opened for FTP communication
                if (m_Socket.Connected == true)
                {
                    CloseLink();
                }
                // Any upload result other than OK becomes a comms error.
                if (ftp.FtpPutAllFolderFiles(localFolder, "") != SlpErrCode.OK)
                {
                    m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                }
            }
            catch (Exception e)
            {
                // An exception is only logged; m_nCmdResult keeps its value and true is returned.
                SlpApp.theApp.m_EventLog.LogException(e);
                ftp = null;
            }
            ftp = null;

            return true;
        }

        public Boolean FtpSendIz7000MasterData(SlpScaleCmd cmd, ArrayList aSendData, out int nMsgNo)
        {
            nMsgNo = 0;
            SlpFtpScaleComms ftp = new SlpFtpScaleComms((SlpStreamScaleDef)m_ScaleDef);

            try
            {
                ftp.m_slpCmd = cmd;
                if (m_nModel == SlpScaleModel.UNI7)
                {
                    ftp.m_bIsUni7 = true;
                }

                //Get the target file.
                string localFolder = ((Slp4000ScaleDef)m_ScaleDef).m_sFtpSendFolder;
                // Needs the FTP folder and both expected files in it; otherwise the command fails
                // on this side with the send total reset to -1, before any connection changes.
                if (localFolder == "" || !Directory.Exists(localFolder))
                {
                    m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
                    cmd.m_RequestSts.ReSetSendTotal(m_ScaleDef, -1);
                    ftp = null;
                    return true;
                }
                if (!File.Exists(localFolder + "\\vxWorks") || !File.Exists(localFolder + "\\VXLOAD.INF"))
                {
                    m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
                    cmd.m_RequestSts.ReSetSendTotal(m_ScaleDef, -1);
                    ftp = null;
                    return true;
                }

                //Close port currently open, as a different one needs to be opened for FTP communication
                if (m_Socket.Connected == true)
                {
                    CloseLink();
                }
                if (ftp.FtpPutAllFolderFiles(localFolder, "") != SlpErrCode.OK)
                {
                    m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                ftp = null;
            }
            ftp = null;
            
            return true;
        }

        public Boolean GetThermConfigData(SlpScaleCmd cmd, ArrayList aSendData, out int nMsgNo)
        {
            // Message 1035 with 58 bytes, or on Astra models 1045 with 59; nDataSize walks the
            // fixed layout, and bytes it steps over stay zero.
            int nNumberOfByte = 58;
            int nDataSize = 0;
            nMsgNo = 1035;

            if (IsAstraComms == true)
            {
                nMsgNo = 1045;
                nNumberOfByte = 59;
            }

            byte[] aSendBuffer = new byte[nNumberOfByte];
            // cmd.m_Tag must hold the SlpScaleInfo with the settings; with no thermal
            // configuration nothing is added and true is still returned.
            SlpScaleInfo ScaleInfo = (SlpScaleInfo)cmd.m_Tag;

            if (ScaleInfo.m_ThermConfig != null)
            {
                // Layout offsets: head resistance at 0, head distance at 2, 10 skipped, A/D head
                // resistance at 16, 1 skipped, head error at 19 (0 on AstraXT), 10 skipped,
                // density byte at 31, 3 skipped, label length as 4 BCD digits at 35, gap as 2
                // digits at 37, peel sensor at 38, label sensor at 40.
                SlpConvert.Num2Bins(ScaleInfo.m_nModel, aSendBuffer, ScaleInfo.m_ThermConfig.m_nHeadResistance, nDataSize);
                nDataSize += 2;
                SlpConvert.Num2Binl(ScaleInfo.m_nModel, aSendBuffer, ScaleInfo.m_ThermConfig.m_nHeadDist, nDataSize);
                nDataSize += 4;
                nDataSize += 10;
                SlpConvert.Num2Bins(ScaleInfo.m_nModel, aSendBuffer, ScaleInfo.m_ThermConfig.m_nHeadResist_Ad, nDataSize);
                nDataSize += 2;
                nDataSize += 1;

                if (ScaleInfo.m_nModel == SlpScaleModel.AstraXT)
                {
                    SlpConvert.Num2Bins(ScaleInfo.m_nModel, aSendBuffer, 0, nDataSize);
                    nDataSize += 2;
                }
                else
                {
                    SlpConvert.Num2Bins(ScaleInfo.m_nModel, aSendBuffer, ScaleInfo.m_ThermConfig.m_nHeadErr, nDataSize);
                    nDataSize += 2;
                }
                nDataSize += 10;


                aSendBuffer[nDataSize] = ScaleInfo.m_ThermConfig.m_nDensity;
                nDataSize += 1;
                nDataSize += 3;

                SlpConvert.Num2Bcd(aSendBuffer, ScaleInfo.m_ThermConfig.m_nLabelLen, nDataSize, 4);
                nDataSize += 2;
                SlpConvert.Num2Bcd(aSendBuffer, ScaleInfo.m_ThermConfig.m_nGapLen, nDataSize, 2);
                nDataSize += 1;
                SlpConvert.Num2Bins(ScaleInfo.m_nModel, aSendBuffer, ScaleInfo.m_ThermConfig.m_nPeelSensorDist, nDataSize);
                nDataSize += 2;
                SlpConvert.Num2Bins(ScaleInfo.m_nModel, aSendBuffer, ScaleInfo.m_ThermConfig.m_nLabelSensorDist, nDataSize);
                nDataSize += 2;
                // The final step brings nDataSize to 58 or 59, the buffer length; the whole buffer
                // is sent either way.
                if (IsAstraComms == true)
                {
                    nDataSize += 17;
                }
                else
                {
                    nDataSize += 16;
                }
                aSendData.Add(aSendBuffer);
            }
            return true;
        }

        public Boolean GetBackupSendData(SlpScaleCmd cmd, ArrayList aSendData, out int nMsgNo)
        {
            Boolean bRtnCode = true;
            // Reused for each 8-byte record header read from the backup file.
            byte[] m_aBuffer = new byte[nSizeHeader];
            byte[] aSendBuffer;
            // Record id of the block being built; it starts as End, so records are taken only once
            // the first included record sets it.
            ScaleReceiveID nPrevRecID = ScaleReceiveID.ScaleReceiveID_End;
            int nBufferSize = 0;
            nMsgNo = 0;

            // -1 tells GetSendData the command is done unless a record is added below, which sets
            // it to 1.
            m_nSendRecNo = -1;
            try
            {
                SlpWorkFile stWorkFile = SlpApp.theApp.theWorkFiles.GetWorkFile((int)cmd.m_nStartRecNo);
                if (stWorkFile != null)
                {
                    // The backup reader and its file offset survive between calls, so each call
                    // continues where the last block ended.
                    if (m_ScaleBackup == null)
                    {
                        m_ScaleBackup = new SlpScaleBackup(stWorkFile.m_sFileName, m_nModel);
                        if (cmd.m_Tag is ArrayList)
                        {
                            m_ScaleBackup.m_aIncludeInRestore = (ArrayList)cmd.m_Tag;
                        }
                    }

                    FileStream file = new FileStream(m_ScaleBackup.m_sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                    file.Seek(m_ScaleBackup.m_nOffset, SeekOrigin.Begin);

                    Boolean bEnd = false;
                    nBufferSize = m_SendBlockSize;

                    // Reads records until the block is full, the file ends, or the record id
                    // changes.
                    while ((aSendData.Count < nBufferSize) && (m_ScaleBackup.m_nOffset < file.Length) && (bEnd == false))
                    {
                        file.Read(m_aBuffer, 0, m_aBuffer.Length);

                        ScaleReceiveID nRecID;
                        int nSize;
                        SlpScaleBackup.ConvertRecHeader(m_aBuffer, out nRecID, out nSize);

                        if ((nRecID == ScaleReceiveID.Logo) && ((m_nModel == SlpScaleModel.BC4000) || (m_nModel == 0)))
                        {
                            // Logo records on BC4000 or model 0 allow 999 records in one block
                            // instead of m_SendBlockSize.
                            nBufferSize = 999; // BC-4000 Theremal takes up to 1000 logo data sets.
                        }
                        else
                        {
                            nBufferSize = m_SendBlockSize;
                        }

                        if (aSendData.Count == 0)
                        {
                            // For files flagged as SLP3 backups, record ids are moved by 10, 11 or
                            // 12 before the restore message is chosen.
                            if (SlpScaleBackup.m_bSLP3BackupFile == true)
                            {
                                switch (nRecID)
                                {
                                    case ScaleReceiveID.ProdPrgPres:
                                    case ScaleReceiveID.ProdPrgOffPres:
                                    case ScaleReceiveID.NutMsgPres:
                                    case ScaleReceiveID.GraphPres:
                                    case ScaleReceiveID.LogoPrintItemPres:
                                    case ScaleReceiveID.LogoPrintDataPres:
                                    case ScaleReceiveID.StoreSetting:
                                        nRecID += 10;
                                        break;
                                    case ScaleReceiveID.CarouselPgm:
                                    case ScaleReceiveID.PatternPrg:
                                    case ScaleReceiveID.FilterPrg:
                                    case ScaleReceiveID.FilterPresInfo:
                                    case ScaleReceiveID.WrapperWriteArea:
                                        nRecID += 11;
                                        break;
                                    case ScaleReceiveID.KeySetting:
                                        nRecID += 12;
                                        break;
                                    case ScaleReceiveID.Uni3Presets:
                                        nRecID += 10;
                                        break;
                                    case ScaleReceiveID.ItemDescriptPres:
                                    case (ScaleReceiveID)54:
                                    case (ScaleReceiveID)55:
                                        nRecID += 11;
                                        break;
                                }
                            }

                            // Only the first record of a block picks the message number and the id
                            // the block may contain; UNI3 presets use 1078 for keyboard type 1 and
                            // 1079 otherwise.
                            if (m_ScaleBackup.IncludeInRestore(nRecID))
                            {
                                nMsgNo = SlpScaleBackup.GetRestoreMsgNo(m_nModel, nRecID);
                                if (m_bUNI_3 == true && nRecID == ScaleReceiveID.Uni3Presets)
                                {
                                    if (nKeyboardType == 1)
                                    {
                                        nMsgNo = 1078;
                                    }
                                    else
                                    {
                                        nMsgNo = 1079;
                                    }
                                }

                                nPrevRecID = nRecID;
                            }
                        }

                        // Records with the block's id are read whole, and the offset moves past
                        // header and data.
                        if (nRecID == nPrevRecID)
                        {
                            aSendBuffer = new byte[nSize];
                            file.Read(aSendBuffer, 0, nSize);
                            m_ScaleBackup.m_nOffset += nSize + m_aBuffer.Length;
                            aSendData.Add(aSendBuffer);
                            m_nSendRecNo = 1;
                        }
                        else // When the first message is shorter, the scale cannot deal with it.
                        {
                            // At the start of a block an unwanted record is skipped by moving the
                            // offset past it; inside a block a different id ends the block, and
                            // the offset stays on that record for the next call.
                            if (aSendData.Count == 0)
                            {
                                m_ScaleBackup.m_nOffset += nSize + m_aBuffer.Length;
                                file.Seek(m_ScaleBackup.m_nOffset, SeekOrigin.Begin);
                            }
                            else
                            {
                                bEnd = true;
                            }
                        }
                    }
                    file.Close();
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                bRtnCode = false;
            }

            if (bRtnCode == false)
            {
                return false;
            }

            // True only when the block holds at least one record.
            return (aSendData.Count > 0);
        }

        /// <summary>
        /// Returns true if two commands can be consolidated.
        /// </summary>
        /// <param name="cmd1"></param>
        /// <param name="cmd2"></param>
        /// <returns></returns>
        private Boolean IsCompatibleCmd(SlpScaleCmd cmd1, SlpScaleCmd cmd2)
        {
            // Null on either side counts as compatible, so the first command of a block always
            // joins.
            if (cmd1 == null || cmd2 == null)
            {
                return true;
            }

            // Non-database sends never share a block; other commands need the same operation,
            // database and table.
            if (cmd1.m_nOp == SlpScaleOp.slpScaleOpSendNonDb)
            {
                return false;
            }

            if (cmd1.m_nOp != cmd2.m_nOp)
            {
                return false;
            }
            if (cmd1.m_nDbId != cmd2.m_nDbId)
            {
                return false;
            }
            if (cmd1.m_nTableId != cmd2.m_nTableId)
            {
                return false;
            }

            return true;
        }

        //******************************************
        public override Boolean GetNonDbSendData(SlpScaleCmd cmd, ref long nSendRecNo, out int nMsgNo, byte[] aBuffer, out int nDataSize)
        {
            SlpCommsSerialize h = null;
            nDataSize = 0;

            nMsgNo = 0;

            // Deletes of tables 15 and 17 are handled first with fixed two-byte payloads, the
            // message chosen by model and country in this order. A delete that matches none falls
            // through to the switch below with its table id.
            if(cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb)
            {
                if (cmd.m_nTableId == 15)
                {
                    // UNI7 or European IPEMZ: message 89.
                    if (IsUni7Comms || (SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion) && IsIPEmzComms))
                    {
                        nDataSize = 0;
                        nMsgNo = 89;
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        return true;
                    }
                    else if (IsSr2000Comms && (SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion) || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.NoCountry))
                    {
                        // SR2000 in Europe or with no country uses 48; other IPEMZ 42; WPL5000 89.
                        nMsgNo = 48;
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        return true;
                    }
                    else if (IsIPEmzComms)
                    {
                        nMsgNo = 42;
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        return true;
                    }
                    else if (IsWpl5000Comms)
                    {
                        nDataSize = 0;
                        nMsgNo = 89;
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        return true;
                    }
                }
                else if (cmd.m_nTableId == 17)
                {
                    if (IsIPEmzComms)
                    {
                        nMsgNo = 48;
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        return true;
                    }
                }
            }

            // The table id of a non-database command names the operation. Most cases set
            // nSendRecNo past the end record, so the command counts as sent after one message.
            switch ((SlpNonDbScaleOp)cmd.m_nTableId)
            {
                case SlpNonDbScaleOp.CheckStatus:
                    // IPEMZ and SR2000 get no status check message; WPL5000 sends 3013 with a
                    // two-byte payload, the other listed models without payload.
                    if (IsSrEmzComms)
                    {
                        return false;
                    }
                    else if ((m_nModel == 0) || SlpUtils.IsNonChinaBc4000(m_nModel) || SlpUtils.IsUni7(m_nModel))
                    {
                        nDataSize = 0;
                        nMsgNo = 3013; // Status Check Command
                        nSendRecNo = cmd.m_nEndRecNo + 1;
                        return true;
                    }
                    else if (IsAstraComms)
                    {
                        nDataSize = 0;
                        nMsgNo = 91; // Status Check Command
                        nSendRecNo = cmd.m_nEndRecNo + 1;
                        return true;
                    }
                    else if (SlpUtils.IsWpl5000(m_nModel))
                    {
                        nMsgNo = 3013; // Status Check Command
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        nSendRecNo = cmd.m_nEndRecNo + 1;
                        return true;
                    }
                    return false;
                case SlpNonDbScaleOp.Program:
                    // UNI7 only: the first payload byte depends on cmd.m_Tag being 1 or 2; any
                    // other tag leaves that byte as it was in the buffer.
                    if (m_nModel == SlpScaleModel.UNI7)
                    {
                        nDataSize = 0;
                        nMsgNo = 3036; // Mode Start Command
                        if ((int)cmd.m_Tag == 1)
                        {
                            aBuffer[0] = 0x31;
                        }
                        if ((int)cmd.m_Tag == 2)
                        {
                            aBuffer[0] = 0x32;
                        }
                        aBuffer[1] = 0x02; //STX
                        nDataSize = 2;
                        nSendRecNo = cmd.m_nEndRecNo + 1;
                        return true;
                    }
                    return false;
                case SlpNonDbScaleOp.RamClear:
                    // RAM clear, setup clear and reset key are not sent to Astra, IPEMZ, SR2000 or
                    // WPL5000 models.
                    if (IsAstraComms || IsSrEmzComms || IsWpl5000Comms)
                    {
                        return false;
                    }
                    nDataSize = 0;
                    nMsgNo = 3014; // Ram Clear Command
                    nSendRecNo = cmd.m_nEndRecNo + 1;
                    return true;
                case SlpNonDbScaleOp.SetupClear:
                    if (IsAstraComms || IsSrEmzComms || IsWpl5000Comms)
                    {
                        return false;
                    }

                    nDataSize = 0;
                    nMsgNo = 3015; // Setup Clear Command
                    nSendRecNo = cmd.m_nEndRecNo + 1;
                    return true;
                case SlpNonDbScaleOp.ResetKey:
                    if (IsAstraComms || IsSrEmzComms || IsWpl5000Comms)
                    {
                        return false;
                    }

                    nDataSize = 0;
                    nMsgNo = 3016; // Reset Key Command
                    nSendRecNo = cmd.m_nEndRecNo + 1;
                    return true;
                case SlpNonDbScaleOp.ThermConfig:
                    // Thermal configuration is not sent this way to IPEMZ, SR2000, WPL5000 or
                    // UNI7-type models.
                    if (IsSrWmEmzComms)
                    {
                        return false;
                    }
                    else if (SlpUtils.IsUni7(m_nModel))
                    {
                        return false;
                    }

                    nDataSize = 0;
                    nMsgNo = 1035; // 1_4(1210 REV3) Label Setting Operation Data Response
                    nSendRecNo = cmd.m_nEndRecNo + 1;
                    return true;
                case SlpNonDbScaleOp.ProgUpdMsg:
                    if (SlpUtils.IsSR2000Uni7(m_nModel) == false)
                    {
                        return false;
                    }

                    // Message text comes from resources and is cut to 40 characters before it is
                    // written as ASCII.
                    nMsgNo = 1050; // 1_12 Scale Program Update Message
                    h = new SlpCommsSerialize(aBuffer, aBuffer.Length, false, this, null, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                    string ProgUpdSrFrame = ResourceManage.GetString("msgSrProgUpdateComplete");
                    if (ProgUpdSrFrame.Length > 40)
                    {
                        ProgUpdSrFrame = ProgUpdSrFrame.Substring(0, 40);
                    }

                    h.WriteAsciiStringValue(ProgUpdSrFrame, ProgUpdSrFrame.Length);
                    nDataSize = h.DataSize;
                    nSendRecNo = cmd.m_nEndRecNo + 1;

                    return true;
                case SlpNonDbScaleOp.DateTime:
                    h = new SlpCommsSerialize(aBuffer, aBuffer.Length, false, this, null, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                    DateTime dtTime = DateTime.Now;
                    // UNI7, when IsSilkVersion is false, gets the time of its own time zone; an
                    // unknown zone id is logged and no message is built.
                    if (!SlpApp.theApp.IsSilkVersion() && IsUni7Comms)
                    {
                        TimeZoneInfo timeZoneUni7 = TimeZoneInfo.Local;
                        try
                        {
                            timeZoneUni7 = TimeZoneInfo.FindSystemTimeZoneById(m_ScaleDef.m_sTimeZoneId);
                        }
                        catch (Exception ee)
                        {
                            SlpApp.theApp.m_EventLog.LogException(ee, string.Format("Time Zone ID = {0}", m_ScaleDef.m_sTimeZoneId));
                            nMsgNo = 0;
                            return false;
                        }
                        // Shifts by the difference of the two UTC offsets: with this PC at +9
                        // hours and the scale at +1, eight hours are subtracted.
                        if (TimeZoneInfo.Local.Id != timeZoneUni7.Id)
                        {
                            // Set fixed date and time from transfer source(SLP PC)
                            TimeSpan sourceTimeSpan = TimeZoneInfo.Local.GetUtcOffset(dtTime);
                            TimeSpan desTimeSpan = timeZoneUni7.GetUtcOffset(dtTime);
                            dtTime = dtTime.AddHours(0 - (sourceTimeSpan - desTimeSpan).TotalHours);
                        }
                    }
                    // Astra: year, month, day, hour and minute as BCD digits plus four zero
                    // digits; European or Finnish IPEMZ and WPL5000: "ddMMyyyy," then "HHmmss,";
                    // SR2000: one "yyyyMMddHHmm," field; others: zero-padded ASCII digits without
                    // seconds.
                    if (IsAstraComms == true)
                    {
                        nMsgNo = 90; // Date Time Set.
                        h.WriteBcdValue(dtTime.Year, 4);
                        h.WriteBcdValue(dtTime.Month, 2);
                        h.WriteBcdValue(dtTime.Day, 2);
                        h.WriteBcdValue(dtTime.Hour, 2);
                        h.WriteBcdValue(dtTime.Minute, 2);
                        h.WriteBcdValue(0, 4);
                    }
                    else if (((SlpUtils.IsEUComms(h) || h.m_nCountryVersion == SlpCountryVersion.Finland) && (IsIPEmzComms)) || IsWpl5000Comms == true)
                    {
                        string sEmzTime = string.Format("{0},", dtTime.ToString("ddMMyyyy"));
                        nMsgNo = 1081; // 13.11 DATE COMMAND
                        h.WriteValue(sEmzTime);
                        sEmzTime = string.Format("{0},", dtTime.ToString("HHmmss"));
                        h.WriteValue(sEmzTime);
                    }
                    else if (IsSr2000Comms)
                    {
                        nMsgNo = 1081; // 1_3(1210 REV3) DATE_COMMAND
                        string sEmzTime = string.Format("{0},", dtTime.ToString("yyyyMMddHHmm"));
                        h.WriteValue(sEmzTime);
                    }
                    else
                    {
                        nDataSize = 0;
                        nMsgNo = 3012; // Time Synchronization command.
                        h.WriteAsciiValue(dtTime.Year, '0', 4);
                        h.WriteAsciiValue(dtTime.Month, '0', 2);
                        h.WriteAsciiValue(dtTime.Day, '0', 2);
                        h.WriteAsciiValue(dtTime.Hour, '0', 2);
                        h.WriteAsciiValue(dtTime.Minute, '0', 2);
                    }
                    nSendRecNo = cmd.m_nEndRecNo + 1;
                    nDataSize = h.DataSize;
                    return true;
                case SlpNonDbScaleOp.ErrorLog:
                    // Error log clear: Astra uses message 9 without payload, models other than
                    // IPEMZ, SR2000 and WPL5000 use message 23; this case leaves nSendRecNo
                    // unchanged.
                    if (IsAstraComms)
                    {
                        nMsgNo = 9; // Load Control Data
                        nDataSize = 0;
                    }
                    else if (m_nModel != SlpScaleModel.IPEMZ && m_nModel != SlpScaleModel.SR2000 && m_nModel != SlpScaleModel.WPL5000)
                    {
                        nMsgNo = 23; // 3.0 (1210 REV 1) ERROR LOG CLEAR INFORMATION REQUEST COMMAND
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                    }
                    else
                    {
                        return false;
                    }
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// CommandRequest for AstraXT.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="nMsgNo"></param>
        /// <param name="nDataSize"></param>
        /// <returns></returns>
        public override Boolean GetNonDbRequestData(SlpScaleCmd cmd, out int nMsgNo, byte[] aBuffer, out int nDataSize)
        {
            int i;

            // The table id names the request; nMsgNo 0 means nothing is requested.
            SlpNonDbScaleOp cmdType = (SlpNonDbScaleOp)cmd.m_nTableId;

            nDataSize = 0;  
            nMsgNo = 0; // Reade all records. (Default action)

            switch (cmdType)
            {
                case SlpNonDbScaleOp.Backup:
                    // Backup requests step through their messages by m_nSendRecNo, which
                    // SlpScaleBackup.GetRequestData takes by reference.
                    Boolean bResult = SlpScaleBackup.GetRequestData(m_ScaleDef, ref m_nSendRecNo, out nMsgNo, aBuffer, out nDataSize); 
                    if (bResult == true) 
                    { 
                        SlpDb db = GetDatabase(cmd); 
                        if (db == null) 
                        { 
                            return false; 
                        } 
                        SlpDbServerTable table = null; 
                        // At step 11 on UNI7 or WM4000, with the USA nutrition setting and no
                        // country, or the Canada nutrition setting and Canada, table 171 builds
                        // the request instead.
                        if ((int)m_nSendRecNo == 11 )
                        { 
                            if ( (m_nModel == SlpScaleModel.UNI7 ||  SlpUtils.IsWm4000(m_nModel)) )
                            {
                                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.NoCountry
                                     && SlpUtils.GetSetting(SlpSettingId.EnableNutritionUSAFor2018))
                                {
                                    table = db.GetServerTable(171);
                                }
                                else if (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada
                                     && SlpUtils.GetSetting(SlpSettingId.EnableNutritionCANADAFor2019))
                                {
                                    table = db.GetServerTable(171);
                                }
                            }
                        } 
                        if (table != null) 
                        { 
                            try 
                            { 
                                SlpCommsSerialize item = new SlpCommsSerialize(aBuffer, aBuffer.Length, false, this, table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion); 
                                bResult = table.m_clientTable.GetCommandRequestData(item, cmd, out nMsgNo); 
                                nDataSize = item.DataSize; 
                            } 
                            catch (Exception e) 
                            { 
                                SlpApp.theApp.m_EventLog.LogException(e); 
                                return false; 
                            } 
                        } 
                    } 
                    return bResult;
                case SlpNonDbScaleOp.ErrorLog:
                    // Error log: Astra sends 59 without payload, models outside IPEMZ, SR2000 and
                    // WPL5000 send 2023 with a two-byte payload, and the rest return false.
                    if (IsAstraComms)
                    {
                        nMsgNo = 59;  // 3.1 (1210 REV 1) ERROR LOG INFORMATION REQUEST COMMAND  
                        nDataSize = 0;
                    }
                    else if (IsSrWmEmzComms == false)
                    {
                        nMsgNo = 2023;  // 3.1 (1210 REV 1) ERROR LOG INFORMATION REQUEST COMMAND
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                    }
                    else
                    {
                        return false;  // Done by store setting.
                    }
                    return true;
                case SlpNonDbScaleOp.MeatCutItem:
                    // Test-buy items are requested only from IPEMZ with the MeatCutTestBuyItem
                    // operation supported.
                    if (IsIPEmzComms && SlpApp.theApp.theSetup.IsOperationSupported(SlpOperationId.MeatCutTestBuyItem))
                    {
                        nMsgNo = 2048;  // 3.2 (1210 REV 1) TEST-BUY ITEM REQUEST COMMAND
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        return true;
                    }
                    else
                    {
                        return false;  // Done by store setting.
                    }
                case SlpNonDbScaleOp.TransactionData:
                    // Transaction data message by model: UNI7 or European IPEMZ 2089, SR2000 in
                    // Europe or with no country 2048, other IPEMZ 2042, WPL5000 2089.
                    if (IsUni7Comms || (SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion) && IsIPEmzComms))
                    {
                        nMsgNo = 2089;  //TRANSACTION LOG INFORMATION REQUEST COMMAND
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        return true;
                    }
                    else if(IsSr2000Comms && (SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion) || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.NoCountry))
                    {
                        nMsgNo = 2048;  // 3.2 (1210 REV 1) TEST-BUY ITEM REQUEST COMMAND
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        return true;
                    }
                    else if (IsIPEmzComms)
                    {
                        nMsgNo = 2042; // 3.7 (1210 REV 1) EXPORT DATA REQUEST COMMAND
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        return true;
                    }
                    else if (IsWpl5000Comms)
                    {
                        nMsgNo = 2089;  //TRANSACTION LOG CLEAR INFORMATION REQUEST COMMAND
                        aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                        nDataSize = 2;
                        return true;
                    }
                    else
                    {
                        return false;  // Done by store setting.
                    }

                case SlpNonDbScaleOp.WrapperCondition:
                case SlpNonDbScaleOp.WrapperStatus:
                case SlpNonDbScaleOp.LabelerOperatingStatus:
                case SlpNonDbScaleOp.LabelRemain:
                case SlpNonDbScaleOp.HeadStatus:
                case SlpNonDbScaleOp.ProgId:
                case SlpNonDbScaleOp.Program:
                    nDataSize = 0;
                    // Status-type requests are filtered per model before the general lookup:
                    // SR2000 with a country set, WPL5000 and IPEMZ drop the wrapper, labeler and
                    // head requests, some also label remain, and WPL5000 and European IPEMZ answer
                    // the program id request with 2080 directly.
                    if (IsSr2000Comms && (SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.NoCountry))
                    {
                       if (cmd.m_nTableId == (int)SlpNonDbScaleOp.WrapperCondition || cmd.m_nTableId == (int)SlpNonDbScaleOp.WrapperStatus ||
                           cmd.m_nTableId == (int)SlpNonDbScaleOp.LabelerOperatingStatus || cmd.m_nTableId == (int)SlpNonDbScaleOp.LabelRemain ||
                           cmd.m_nTableId == (int)SlpNonDbScaleOp.HeadStatus)
                       {
                           return false;
                       }
                    }
                    if (IsWpl5000Comms)
                    {
                        if (cmd.m_nTableId == (int)SlpNonDbScaleOp.WrapperCondition || cmd.m_nTableId == (int)SlpNonDbScaleOp.WrapperStatus ||
                           cmd.m_nTableId == (int)SlpNonDbScaleOp.LabelerOperatingStatus || cmd.m_nTableId == (int)SlpNonDbScaleOp.HeadStatus)
                        {
                            return false;
                        }
                        else if (cmd.m_nTableId == (int)SlpNonDbScaleOp.ProgId)
                        {
                            nMsgNo = 2080; // 3.17 (1210 REV 1) PROGRAM ID INFORMATION REQUEST COMMAND
                            aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                            nDataSize = 2;
                            return true;
                        }
                    }
                    if (IsIPEmzComms)
                    {
                        if (SlpUtils.IsEuropeCountry(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion))
                        {
                            if (cmd.m_nTableId == (int)SlpNonDbScaleOp.WrapperCondition || cmd.m_nTableId == (int)SlpNonDbScaleOp.WrapperStatus ||
                                cmd.m_nTableId == (int)SlpNonDbScaleOp.LabelerOperatingStatus || cmd.m_nTableId == (int)SlpNonDbScaleOp.HeadStatus)
                            {
                                return false;
                            }
                            else if (cmd.m_nTableId == (int)SlpNonDbScaleOp.ProgId)
                            {
                                nMsgNo = 2080; // 3.17 (1210 REV 1) PROGRAM ID INFORMATION REQUEST COMMAND
                                aBuffer[0] = 0x30; aBuffer[1] = 0x2C;
                                nDataSize = 2;
                                return true;
                            }
                        }
                        else
                        {
                            if (cmd.m_nTableId == (int)SlpNonDbScaleOp.WrapperCondition || cmd.m_nTableId == (int)SlpNonDbScaleOp.WrapperStatus ||
                                   cmd.m_nTableId == (int)SlpNonDbScaleOp.LabelerOperatingStatus || cmd.m_nTableId == (int)SlpNonDbScaleOp.LabelRemain ||
                                   cmd.m_nTableId == (int)SlpNonDbScaleOp.HeadStatus)
                            {
                                return false;
                            }
                        }
                    }

                    // Message number from the per-model table in SlpScaleBackup; 0 there means not
                    // supported, and the final check returns false.
                    nMsgNo = SlpScaleBackup.GetReqMsgNo(m_nModel, (SlpNonDbScaleOp)cmd.m_nTableId);
                    // Astra program requests carry four zero bytes.
                    if (IsAstraComms && cmd.m_nTableId == (int)SlpNonDbScaleOp.Program)
                    {
                        nDataSize = 4;
                        for (i = 0; i < 4; i++)
                        {
                            aBuffer[i] = 0;
                        }
                    }

                    // USA SR2000 and UNI7 send 3035 in place of 2035 and return as soon as a
                    // number is found.
                    if (IsUsaSr2000 && nMsgNo > 0)
                    {
                        if (nMsgNo == 2035)
                        {
                            nMsgNo = 3035;
                        }
                        return true;

                    }

                    if (IsUni7Comms && nMsgNo > 0)
                    {
                        if (nMsgNo == 2035)
                        {
                            nMsgNo = 3035;
                        }
                        return true;
                    }

                    break;
                default:
                    break;
            }

            return (nMsgNo > 0);
        }

        /// <summary>
        /// Find the commands to send data and store them.
        /// </summary>
        /// <param name="aSendData">The messages are stored in aSendData</param>
        /// <param name="nMsgNo">The message number of the stored messages is sent back.</param>
        /// <returns></returns>
        public Boolean AddCommandData(SlpScaleCmd cmd, ArrayList aSendData, out int nMsgNo)
        {
            // Dispatch first: program sends (FTP for UNI7 with tag 99), backups and thermal
            // configuration have their own builders. A UNI7 program command with another tag goes
            // on to the record packing below.
            int nSizeToSend = SlpScale.m_nBufferSize;
            byte[] aBuffer;
            int nNumberOfBlock = aSendData.Count;
            int nDataCount;
            int nTotalByte = 0;
            if (cmd.IsProgCmd && m_nModel != SlpScaleModel.UNI7)
            {
                return GetProgSendData(cmd, aSendData, out nMsgNo);
            }
            if (cmd.IsProgCmd && m_nModel == SlpScaleModel.UNI7 && cmd.m_Tag != null && (int)cmd.m_Tag == 99)
            {
                return FtpSendUni7ProgramFiles(cmd, aSendData, out nMsgNo);
            }
            if (cmd.IsBackupCmd)
            {
                return GetBackupSendData(cmd, aSendData, out nMsgNo);
            }
            if (cmd.IsThermConfigCmd)
            {
                return GetThermConfigData(cmd, aSendData, out nMsgNo);
            }
            //******************************************
            int nMaximumByteToSend = (m_SendBlockSize * 220);
            // Byte cap per block: m_SendBlockSize times 220, or 440 on UNI7; with 50 that is 11000
            // or 22000 bytes. Commands without a block size cap use the label setup's logo memory,
            // or m_nMaxLogoMemory when that is 0.
            if (m_nModel == SlpScaleModel.UNI7)
            {
                nMaximumByteToSend = m_SendBlockSize * 440;
            }
            if (cmd.IsNoMaxBlockSizeCmd)
            {
                SlpSetupLabel labelSetup = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(m_nModel);
                if (labelSetup.m_nMaxLogoMemory == 0)
                {
                    nMaximumByteToSend = m_nMaxLogoMemory;
                }
                else
                {
                    nMaximumByteToSend = labelSetup.m_nMaxLogoMemory;
                }
            }
            // -1 until the first record sets the block's message number.
            nMsgNo = -1;

            // The send position lives in fields between calls; each key mode takes its start from
            // the command only when the field holds its not-started value (MAX_KEYCODE, an empty
            // list or -1).
            if (cmd.IsStringKeyCommand == true)
            {
                if (m_sSendCode == MAX_KEYCODE)
                {
                    m_sSendCode = cmd.m_sStartCode;
                }
            }
            else if (cmd.IsMultiKeyCommand == true)
            {
                if (m_aSendKeyValues == null || m_aSendKeyValues.Count == 0)
                {
                    m_aSendKeyValues = new ArrayList(cmd.m_aStartKeyValues);
                }
            }
            else
            {
                if (m_nSendRecNo == -1)
                {
                    m_nSendRecNo = cmd.m_nStartRecNo;
                }
            }


            // For record-number commands the start moves to the first record the filter accepts.
            if (cmd.IsStringKeyCommand == false && cmd.IsMultiKeyCommand == false)
            {
                m_nSendRecNo = GetNextOkFilterRecNo(cmd, m_nSendRecNo);
            }

            // Record cap per block: m_SendBlockSize, 100 on UNI7, 999 for logo sends on BC4000 or
            // model 0 (with the byte cap lifted), and 1 for the preset tables, so each preset goes
            // in its own block.
            int nMaximumRecordPerBlockToSend = m_SendBlockSize;
            if (m_nModel == SlpScaleModel.UNI7)
            {
                nMaximumRecordPerBlockToSend = 100;
            }
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend && cmd.m_nTableId == (int)SlpDataTableId.Logos)
            {
                if ((m_nModel == SlpScaleModel.BC4000) || (m_nModel == 0))
                {
                    nMaximumRecordPerBlockToSend = 999;
                    nMaximumByteToSend = 999999999;
                }
            }

            if (cmd.m_nTableId == (int)SlpDataTableId.SrPresets ||
                cmd.m_nTableId == (int)SlpDataTableId.Uni7Presets ||
                cmd.m_nTableId == (int)SlpDataTableId.Uni7SelfPresets ||
                cmd.m_nTableId == (int)SlpDataTableId.Uni3SelfPresets)
            {
                nMaximumRecordPerBlockToSend = 1;
            }
            if (cmd.IsStringKeyCommand == true)
            {
                // Adds records until the end key, the record cap or the byte cap; the byte cap is
                // checked before each record, so a block can pass it by one record. Example: at
                // 10990 of 11000 bytes a 300-byte record still goes in, giving 11290.
                while (m_sSendCode.CompareTo(cmd.m_sEndCode) <= 0 && aSendData.Count < nMaximumRecordPerBlockToSend && nTotalByte < nMaximumByteToSend)
                {
                    // GetCommandSendData writes the record into m_aWorkBuffer and returns its
                    // message number through nDataCount; the first one fixes nMsgNo.
                    if (GetCommandSendData(cmd, ref m_sSendCode, out nDataCount, ref m_aWorkBuffer, out nSizeToSend))
                    {
                        if (nMsgNo < 0)
                        {
                            nMsgNo = nDataCount;
                        }
                        // Copied to an array of the exact size because m_aWorkBuffer is reused for
                        // the next record.
                        aBuffer = new byte[nSizeToSend];
                        if (nSizeToSend > 0)
                        {
                            Array.Copy(m_aWorkBuffer, aBuffer, nSizeToSend);
                        }
                        aSendData.Add(aBuffer);
                        nTotalByte += nSizeToSend;
                        if (cmd.m_RequestSts != null)
                        {
                            cmd.m_RequestSts.IncrementSendRecCount(m_ScaleDef);  // Inccrement progress bar count.
                        }
                    }
                    else
                    {
                        // No record built means nothing more to send for this command, so the
                        // position jumps to the end marker.
                        m_sSendCode = MAX_KEYCODE;
                    }

                    GetNextOkFilterKeyCode(cmd, ref m_sSendCode);
                }
            }
            else if (cmd.IsMultiKeyCommand == true)
            {
                while (m_aSendKeyValues.Count > 0 && CompareKeyArrayItem(cmd.m_nTableId, m_aSendKeyValues, cmd.m_aEndKeyValues) <= 0 && aSendData.Count < nMaximumRecordPerBlockToSend && nTotalByte < nMaximumByteToSend)
                {
                    if (GetCommandSendData(cmd, m_aSendKeyValues, out nDataCount, ref m_aWorkBuffer, out nSizeToSend))
                    {
                        if (nMsgNo < 0)
                        {
                            nMsgNo = nDataCount;
                        }
                        aBuffer = new byte[nSizeToSend];
                        if (nSizeToSend > 0)
                        {
                            Array.Copy(m_aWorkBuffer, aBuffer, nSizeToSend);
                        }
                        aSendData.Add(aBuffer);
                        nTotalByte += nSizeToSend;
                        if (cmd.m_RequestSts != null)
                        {
                            cmd.m_RequestSts.IncrementSendRecCount(m_ScaleDef);  // Inccrement progress bar count.
                        }

                    }
                    else
                    {
                        // An empty key list marks the multi-key command as done.
                        m_aSendKeyValues.Clear();
                    }

                    GetNextOkFilterKeyCode(cmd, ref m_aSendKeyValues);
                }
            }
            else
            {
                while (m_nSendRecNo <= cmd.m_nEndRecNo && aSendData.Count < nMaximumRecordPerBlockToSend && nTotalByte < nMaximumByteToSend)
                {
                    if (GetCommandSendData(cmd, ref m_nSendRecNo, out nDataCount, ref m_aWorkBuffer, out nSizeToSend))
                    {
                        if (nMsgNo < 0)
                        {
                            nMsgNo = nDataCount;
                        }
                        aBuffer = new byte[nSizeToSend];
                        if (nSizeToSend > 0)
                        {
                            Array.Copy(m_aWorkBuffer, aBuffer, nSizeToSend);
                        }
                        aSendData.Add(aBuffer);
                        nTotalByte += nSizeToSend;
                        if (cmd.m_RequestSts != null)
                        {
                            cmd.m_RequestSts.IncrementSendRecCount(m_ScaleDef);  // Inccrement progress bar count.
                        }
                    }
                    else
                    {
                        // A failed build moves past the end record, so the loop and the command
                        // end.
                        m_nSendRecNo = cmd.m_nEndRecNo + 1;
                    }
                    // The next record is the first one after the current position that the filter
                    // accepts.
                    m_nSendRecNo = GetNextOkFilterRecNo(cmd, m_nSendRecNo + 1);

                    if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend || cmd.m_nOp == SlpScaleOp.slpScaleOpDelete)
                    {
                        switch (cmd.m_nTableId)
                        {
                            // For sends and deletes of tables 113 and 153, and of 122 and 125
                            // unless deleting with the UNI7 preset delete setting on, the position
                            // moves back one after the filter step. Example: at record 5 with
                            // record 6 accepted, the position becomes 5 again.
                            case 113:
                            case 153:
                                m_nSendRecNo -= 1;
                                break;
                            case 122:
                            case 125:
                                if (cmd.m_nOp != SlpScaleOp.slpScaleOpDelete || !SlpUtils.GetSetting(SlpSettingId.SendDeleteCommsForUni7Presets))
                                {
                                m_nSendRecNo -= 1; 
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            //******************************************
            if (cmd.IsStringKeyCommand == true)
            {
                // Positions past the end become the not-started markers, which GetSendData reads
                // to know the command is done.
                if (m_sSendCode.CompareTo(cmd.m_sEndCode) > 0)
                {
                    m_sSendCode = MAX_KEYCODE;
                }
            }
            else if (cmd.IsMultiKeyCommand == true)
            {
                if (CompareKeyArrayItem(cmd.m_nTableId, m_aSendKeyValues, cmd.m_aEndKeyValues) > 0)
                {
                    m_aSendKeyValues.Clear();
                }
            }
            else if (m_nSendRecNo > cmd.m_nEndRecNo)
            {
                m_nSendRecNo = -1;
            }
            //******************************************
            if (aSendData.Count == nNumberOfBlock)
            {
                cmd.m_nStatus = SlpScaleCmdStatus.Finished;
            }

            // True only for a block full by record count; GetSendData then stops adding commands
            // to this block.
            return aSendData.Count >= nMaximumRecordPerBlockToSend;
        }

        /// <summary>
        /// Find the commands to send data and store them.
        /// </summary>
        /// <param name="aSendData">The messages are stored in aSendData</param>
        /// <param name="nMsgNo">The message number of the stored messages is sent back.</param>
        /// <returns></returns>
        public Boolean GetSendData(ArrayList aSendData, out int nMsgNo)
        {
            SlpScaleCmd cmd;
            Boolean bGetSendDataEnd = false;

            nMsgNo = 0;
            // The block and current command start empty on every call.
            aSendData.Clear();
            m_CurrentCmd = null;

            //******************************************
            //***   Find out a command to send       ***
            int nIdx = GetNextCommandIdx();

            // No pending command means nothing to send.
            if (nIdx == -1)
            {
                return false;
            }

            bGetSendDataEnd = false;

            // Walks the queue from that command; each entry is read under the queue lock, one at a
            // time.
            for (int i = nIdx; bGetSendDataEnd == false && i < m_aCmdQueue.Count; i++)
            {
                lock (m_aCmdQueue)
                {
                    cmd = (SlpScaleCmd)m_aCmdQueue[i];
                }

                // A non-send command ends the block, since it cannot share a message with sends.
                if (cmd.IsSendCmd)
                {
                    // The first command always starts the block; later ones join only if
                    // IsCompatibleCmd accepts them with the one before.
                    if (aSendData.Count == 0 || IsCompatibleCmd(cmd, m_CurrentCmd))
                    {
                        m_CurrentCmd = cmd; // Found a command to send.
                        m_ActiveCmd = cmd;
                        // OnStartCmd runs only for commands not yet started or flagged for
                        // resending, not when a command continues into a later block.
                        if (cmd.m_nStatus == SlpScaleCmdStatus.Waiting || cmd.m_nStatus == SlpScaleCmdStatus.DoneNeedsResend)
                        {
                            OnStartCmd(m_CurrentCmd);
                        }

                        int nMsgId = -1;
                        bGetSendDataEnd = AddCommandData(cmd, aSendData, out nMsgId);
                        // The message number of the latest command that built a record is
                        // returned.
                        if (nMsgId >= 0)
                        {
                            nMsgNo = nMsgId;
                        }
                    }
                    else
                    {
                        bGetSendDataEnd = true;
                    }
                }
                else
                {
                    bGetSendDataEnd = true;
                }
            }

            // The current command is cleared when its position shows it is fully sent.
            if (m_CurrentCmd != null && m_CurrentCmd.IsStringKeyCommand == true)
            {
                if (m_sSendCode == MAX_KEYCODE) // All data has been sent with or without string key.
                {
                    m_CurrentCmd = null;
                }
            }
            else if (m_CurrentCmd != null && m_CurrentCmd.IsMultiKeyCommand == true)
            {
                if (m_aSendKeyValues.Count == 0)
                {
                    m_CurrentCmd = null;
                }
            }
            else if (m_nSendRecNo == -1)
            {
                m_CurrentCmd = null;
            }

            return (aSendData.Count > 0);
        }

        private Boolean NeedsSubHeader(int nMsgNo)
        {
            // Only Astra models can skip it: messages below 20, 90 and 91, blocks of a program
            // command, and messages 97 and 98. Example: an Astra send with message 97 gets none,
            // while every non-Astra message gets one.
            if (IsAstraComms)
            {
                if (nMsgNo < 20 || nMsgNo == 90 || nMsgNo == 91)
                {
                    return false;
                }
                else if (m_CurrentCmd != null && m_CurrentCmd.IsProgCmd) // AstraXT doesn't need sub header during prog send.
                {
                    return false;
                }
                else if (nMsgNo == 98 || nMsgNo == 97) // Load Zero code / Backup command doesn't need sub header.
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reconnects the socket before the next command in Uni-7 communication.
        /// </summary>
        /// <param name="cmd">Next command</param>
        public void ReconnectUni7Socket(SlpScaleCmd cmd)
        {
            if (IsUni7Comms == false)
            {
                return;
            }

            // Only a send to table 1 gets a fresh connection: close if open, wait 200 ms, open
            // again.
            if (cmd.m_nTableId == 1 && cmd.m_nOp == SlpScaleOp.slpScaleOpSend)
            {
                //Close the actual connection once
                if (m_Socket.Connected == true)
                {
                    CloseLink();
                }
                Thread.Sleep(200);
                OpenLink();
            }
        }

        /// <summary>
        /// Close and restore connection before step next.
        /// </summary>
        public void ReconnectSocket()
        {
            ReconnectSocket(false);
        }
        public void ReconnectSocket(Boolean bReconnectIfEmz)
        {
            // Astra models always reconnect; IPEMZ only when the flag is true; all others return
            // and keep the socket.
            if (IsAstraComms == false)
            {
                if (bReconnectIfEmz == false || m_nModel != SlpScaleModel.IPEMZ)
                {
                    return;
                }
            }

            if (m_Socket.Connected == true)
            {
                CloseLink();
            }

            // The pause before opening again is 200 ms for BC4000 and 1200 ms for the others.
            if (m_nModel == SlpScaleModel.BC4000)
            {
                Thread.Sleep(200);
            }
            else
            {
                Thread.Sleep(1200);
            }
            OpenLink();
        }

        /// <summary>
        /// Sends a Prog command if the program needs to sends a Prog command.
        /// </summary>
        public void SendScaleProgModeCmd()
        {
            // Only Astra models with a program command active; m_ActiveCmd, set by GetSendData,
            // supplies the flag.
            if (IsAstraComms == false || !m_ActiveCmd.IsProgCmd)
            {
                return;
            }

            // Command 95, then a pause and a reconnect so the program data goes over a fresh
            // connection.
            SendCmd(95);
            Thread.Sleep(200);

            ReconnectSocket();
        }

        /// <summary>
        /// // Sends a Reset Mode command if the program needs to sends a Reset Mode command.
        /// </summary>
        public void SendScaleResetModeCmd()
        {
            if (IsAstraComms == false || !m_ActiveCmd.IsProgCmd)
            {
                return;
            }
            // Reconnects first and skips command 96 if that fails.
            ReconnectSocket();
            if (m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
            {
                return;
            }

            SendCmd(96);
            Thread.Sleep(200);
        }

        /// <summary>
        /// Sends the send and receive stop command to a scale
        /// </summary>
        public void SendScaleStopCmd()
        {
            if (IsAstraComms == false)
            {
                return;
            }

            // Command 80 followed by a short pause; Astra models only.
            SendCmd(80);
            Thread.Sleep(200);
        }

        /// <summary>
        /// Sends the send and receive restart command to a scale.
        /// </summary>
        public void SendScaleRestartCmd()
        {
            if (IsAstraComms == false)
            {
                return;
            }

            // Command 81 with no pause; Astra models only.
            SendCmd(81);
        }

        public void SendScaleStatusCheck()
        {
            // WPL5000 only; skipped when the next command is a non-database send to table 0 or a
            // non-database delete of table 15, otherwise 3013 is sent.
            if (IsWpl5000Comms == false)
            {
                return;
            }
            SlpScaleCmd cmd = GetNextCommand();
            if (cmd != null &&
                cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb &&
                cmd.m_nTableId == 0)
            {
                return;
            }
            if (cmd != null &&
                cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb &&
                cmd.m_nTableId == 15)
            {
                return;
            }
            SendStatusCheckCmd(3013);
            Thread.Sleep(200);
        }

        /// <summary>
        /// Sends the status check command to a scale (WPL-3500i, WPL-5000i). 
        /// <param name="nCmdId">Send command ID</param>
        /// </summary>
        public void SendStatusCheckCmd(int nCmdId)
        {
            // Builds two header buffers that differ only in their last byte and a two-byte
            // payload, then sends the three in that order.
            byte[] aSndHeaderBuffer = new byte[nSizeHeader];
            byte[] lSndHeaderBuffer = new byte[nSizeHeader];
            byte[] aSndBuffer = new byte[2];
            try
            {
                // Clear buffer
                for (int i = 0; i < nSizeHeader; i++)
                {
                    aSndHeaderBuffer[i] = 0;
                    lSndHeaderBuffer[i] = 0;
                }
                for (int i = 0; i < 2; i++)
                {
                    aSndBuffer[i] = 0;
                }

                aSndHeaderBuffer[0] = 0x30; aSndHeaderBuffer[1] = 0x13; aSndHeaderBuffer[7] = 0x12; //Status Check Command
                lSndHeaderBuffer[0] = 0x30; lSndHeaderBuffer[1] = 0x13; lSndHeaderBuffer[7] = 0x02;
                aSndBuffer[0] = 0x30; aSndBuffer[1] = 0x2c;

                Send(aSndHeaderBuffer, 8);
                LogEvent(SlpScaleLog.LogSend, aSndHeaderBuffer, 8, true);
                Send(lSndHeaderBuffer, 8);
                LogEvent(SlpScaleLog.LogSend, lSndHeaderBuffer, 8, true);
                Send(aSndBuffer, 2);
                LogEvent(SlpScaleLog.LogSend, aSndBuffer, 2, true);

                Slp4000Scale.Slp4000Header header = new Slp4000Scale.Slp4000Header();
                // The reply is read with the short timeout; ReceiveResponse stores the scale
                // status when the reply is for 3013.
                ReceiveHeader(ref header, m_nShortReceiveTimeout);

                ReceiveResponse(header, m_nShortReceiveTimeout);
            }
            catch (Exception e)
            {
                // Any exception becomes a comms error that the caller sees in m_nCmdResult.
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                LogEvent(SlpScaleLog.LogError, "Socket send error : " + e.Message);
            }
        }

        /// <summary>
        /// Sends the request command to a scale.
        /// </summary>
        /// <param name="nCmdId">Request command ID</param>
        public void SendCmd(int nCmdId)
        {
            // A bare header with length 0 (8 on the wire for non-Astra models), then the reply
            // header and response; ReceiveResponse sets m_nCmdResult if the scale reports an
            // error.
            SendHeader(nCmdId, 0);

            Slp4000Header header = new Slp4000Header();
            ReceiveHeader(ref header, m_nShortReceiveTimeout);

            ReceiveResponse(header, m_nShortReceiveTimeout);
        }

        /// <summary>
        /// Sends the cancel command to a scale.
        /// 0: Normal Communicate Command
        /// 1: Cancel Command (Data Receive Operation) Only P--3000, IP-E Series
        /// </summary>
        public void SendCancel(int nMsgNo)
        {
            // Only NoModel, IPEMZ, SR2000 and WPL5000 get a cancel.
            if (m_nModel != SlpScaleModel.NoModel && 
                m_nModel != SlpScaleModel.IPEMZ && 
                m_nModel != SlpScaleModel.SR2000 && 
                m_nModel != SlpScaleModel.WPL5000)
            {
                return;
            }
            byte[] aSndBuffer = new byte[nSizeHeader];

            try
            {
                for (int i = 0; i < nSizeHeader; i++)
                {
                    aSndBuffer[i] = 0;
                }

                // The message number goes in as 4 BCD digits from byte 0, byte 3 is set and all
                // else stays zero; no reply is read.
                SlpConvert.Num2Bcd(aSndBuffer, nMsgNo, 0, 4);
                aSndBuffer[3] = 0x01; // Cancel Flag.

                Send(aSndBuffer, nSizeHeader);
                LogEvent(SlpScaleLog.LogSend, aSndBuffer, nSizeHeader, true);
            }
            catch (Exception e)
            {
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                LogEvent(SlpScaleLog.LogError, "Socket send error : " + e.Message);
            }
        }

        /// <summary>
        /// Sends a header of communication protocol and messages.
        /// <param name="nMsgNo">Message No</param>
        /// <param name="nTotalSize">Total byte</param>
        /// </summary>
        public void SendHeader(int nMsgNo, int nTotalSize)
        {
            byte[] lSndBuffer = new byte[nSizeHeader];
            try
            {
                // Clear buffer
                for (int i = 0; i < nSizeHeader; i++)
                {
                    lSndBuffer[i] = 0;
                }
                // Astra: 2-digit BCD message number from byte 0 and the length from byte 4 without
                // the header. Others: 4-digit BCD message number and the length including the 8
                // header bytes, so a 10-byte body gives 18.
                if (IsAstraComms)
                {
                    SlpConvert.Num2Bcd(lSndBuffer, nMsgNo, 0, 2); // bcd nn - communication message number
                    SlpConvert.Num2Al(lSndBuffer, nTotalSize, 4); // next "bin nnn" - the length of the entire message
                }
                else
                {
                    nTotalSize += nSizeHeader;
                    SlpConvert.Num2Bcd(lSndBuffer, nMsgNo, 0, 4); // bcd nnnn - communication message number
                    SlpConvert.Num2nl(lSndBuffer, nTotalSize, 4); // The byte length of the communication message
                }
                Send(lSndBuffer, nSizeHeader);
                LogEvent(SlpScaleLog.LogSend, lSndBuffer, nSizeHeader, true);
            }
            catch (Exception e)
            {
                // Send failures set a comms error; callers check m_nCmdResult before the next
                // step.
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                LogEvent(SlpScaleLog.LogError, "Socket send error : " + e.Message);
            }
        }

        /// <summary>
        /// Sends a data block sub header of communication protocol.
        /// <param name="nMsgNo">Message No</param>
        /// <param name="bIsNextRequest">Data request command flag</param>
        /// <param name="nSize">Data block size</param>
        /// </summary>
        public void SendSubHeader(int nMsgNo, Boolean bIsNextRequest, int nSize)
        {
            byte[] lSndBuffer = new byte[nSizeSubHeader];
            try
            {
                // Clear buffer
                for (int i = 0; i < nSizeSubHeader; i++)
                {
                    lSndBuffer[i] = 0;
                }
                // Astra: 2-digit BCD message number and the size written from byte 6.
                if (IsAstraComms == true)
                {
                    SlpConvert.Num2Bcd(lSndBuffer, nMsgNo, 0, 2);
                    SlpConvert.Num2As(lSndBuffer, nSize, 6);
                }
                else
                {
                    SlpConvert.Num2Bcd(lSndBuffer, nMsgNo, 0, 4);
                    // Only requests set the mode byte; DoSendOp passes false for data blocks.
                    if (bIsNextRequest == true)
                    {
                        if (nMsgNo == 2049)
                        {
                            lSndBuffer[2] = 0x02; // To request all records in the scale
                        }
                        else
                        {
                            lSndBuffer[2] = 0x01; // To request via next request
                        }
                    }
                    // UNI7 writes the size with Num2nl and other models with Num2ns; the short
                    // form writes 0 for 65536 and above, which DoReceiveOp reads back as 65536.
                    // Example: a 65536-byte block is sent with size 0.
                    if (IsUni7Comms == true)
                    {
                        if (nSize < int.MaxValue)
                        {
                            SlpConvert.Num2nl(lSndBuffer, nSize, 6);
                        }
                        else
                        {
                            SlpConvert.Num2nl(lSndBuffer, 0, 6);
                        }
                    }
                    else if (nSize < 65536)
                    {
                        SlpConvert.Num2ns(lSndBuffer, nSize, 6);
                    }
                    else
                    {
                        SlpConvert.Num2ns(lSndBuffer, 0, 6);
                    }
                }
                Send(lSndBuffer, nSizeSubHeader);
                LogEvent(SlpScaleLog.LogSend, lSndBuffer, nSizeSubHeader, true);
            }
            catch (Exception e)
            {
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                LogEvent(SlpScaleLog.LogError, "Socket send error : " + e.Message);
            }
        }

        /// <summary>
        /// Sends a data block of communication protocol.
        /// <param name="nMsgNo">Message No</param>
        /// <param name="bIsNextRequest">Data request command flag</param>
        /// <param name="aSendData">Send Buffer</param>
        /// <param name="nDataSize">Data size</param>
        /// </summary>
        public void SendData(int nMsgNo, Boolean bIsNextRequest, byte[] aSendData, int nDataSize)
        {
            try
            {
                // A size of zero or less sends nothing, so empty request payloads are skipped.
                if (nDataSize > 0)
                {
                    Send(aSendData, nDataSize);
                    LogEvent(SlpScaleLog.LogSend, aSendData, nDataSize, true);
                }
            }
            catch (Exception e)
            {
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                LogEvent(SlpScaleLog.LogError, "Socket send error : " + e.Message);
            }
        }

        /// <summary>
        /// Receives a header of communication protocol.
        /// </summary>
        /// <param name="stHeader">Message header</param>
        /// <param name="nReceiveTimeOut">Timeout (msec)</param>
        public void ReceiveHeader(ref Slp4000Header stHeader, int nReceiveTimeOut)
        {
            try
            {
                byte[] aRcvBuffer = new byte[nSizeHeader];
                // The struct is decoded only when the result is still OK and all 8 bytes arrived;
                // otherwise it keeps its earlier values.
                int nSize = Receive(aRcvBuffer, nSizeHeader, nReceiveTimeOut);
                LogEvent(SlpScaleLog.LogReceive, aRcvBuffer, nSize, true);

                if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                {
                    if (nSize == nSizeHeader)
                    {
                        ConvertHeaderToBin(aRcvBuffer, out stHeader);
                    }
                }
            }
            catch (Exception e)
            {
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                LogEvent(SlpScaleLog.LogError, "Socket receive error : " + e.Message);
            }
        }

        /// <summary>
        /// Receives a data block sub header of communication protocol.
        /// </summary>
        /// <param name="subHeader">sub header values</param>
        /// <param name="nReceiveTimeOut">Timeout</param>
        public void ReceiveSubHeader(ref Slp4000SubHeader subHeader, int nReceiveTimeOut, out byte[] aRcvBuffer)
        {
            // The raw bytes are handed out so DoReceiveOp can read extra fields such as the
            // message 28 value.
            aRcvBuffer = new byte[nSizeSubHeader];
            try
            {
                int nSize = Receive(aRcvBuffer, nSizeSubHeader, nReceiveTimeOut);
                LogEvent(SlpScaleLog.LogReceive, aRcvBuffer, nSize, true);
                if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                {
                    if (nSize == nSizeSubHeader)
                    {
                        if (IsAstraComms)
                        {

                            ConvertSubHeaderToBin(aRcvBuffer, out subHeader);
                        }
                        else if (aRcvBuffer[1] == 0)
                        {
                            subHeader.m_nSize = 0;
                        }
                        else
                        {
                            ConvertSubHeaderToBin(aRcvBuffer, out subHeader);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                LogEvent(SlpScaleLog.LogError, "Socket receive error : " + e.Message);
            }
        }
        /// <summary>
        /// Receives a response data.
        /// </summary>
        /// <param name="header">header</param>
        /// <param name="nReceiveTimeOut">Timeout</param>
        public void ReceiveResponse(Slp4000Header header, int nReceiveTimeOut)
        {
            try
            {
                byte[] aRcvBuffer = new byte[nSizeResponse];
                int nSize = Receive(aRcvBuffer, nSizeResponse, nReceiveTimeOut);
                LogEvent(SlpScaleLog.LogReceive, aRcvBuffer, nSize, true);

                if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                {
                    if (nSize == nSizeResponse)
                    {
                        int nFlg;
                        Slp4000Response response;
                        response = new Slp4000Response();

                        // Status check replies (3013, 91) use layout 0 and store the status in
                        // m_nStatus; replies to 3014, 3015 and 3016 use layout 1; all others use
                        // layout 0.
                        if (header.m_nMsgNo == 3013 || header.m_nMsgNo == 91)
                        {
                            nFlg = 0;
                            ConvertResponseToBin(aRcvBuffer, out response, nFlg);

                            this.m_nStatus = response.m_nStatus;
                        }
                        else if (header.m_nMsgNo == 3014 || header.m_nMsgNo == 3015 || header.m_nMsgNo == 3016)
                        {
                            nFlg = 1;
                            ConvertResponseToBin(aRcvBuffer, out response, nFlg);
                        }
                        else
                        {
                            nFlg = 0;
                            ConvertResponseToBin(aRcvBuffer, out response, nFlg);
                        }
                        // A scale error comes from either the response's error code or the
                        // header's result byte; WPL5000 code 40000 becomes a busy result instead.
                        if (response.m_nErrorCode != 0 || header.m_nResult != 0)
                        {
                            m_nScaleErrorCode = response.m_nErrorCode;
                            if (IsWpl5000Comms == true && response.m_nErrorCode == 40000)
                            {
                                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultBusyOnScale;  // WPL-5000 Busy.
                            }
                            else
                            {
                                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnScale;
                            }
                            LogEvent(SlpScaleLog.LogError, "Error reported by scale : Error code = " + m_nScaleErrorCode);
                            // The error goes to the comms error log against the active command or,
                            // for WPL5000 busy with no active command, against the next queued
                            // one.
                            if (m_ActiveCmd != null)
                            {
                                AddScaleCommsErrorToLog(m_ActiveCmd); // Add into Error logger when "ERROR-ON-SCALE".
                            } 
                            else if (IsWpl5000Comms == true && response.m_nErrorCode == 40000)
                            {
                                SlpScaleCmd cmd = GetNextCommand();
                                if (cmd != null)
                                {
                                    AddScaleCommsErrorToLog(cmd);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                LogEvent(SlpScaleLog.LogError, "Socket receive error : " + e.Message);
            }
        }

        /// <summary>
        /// Receives a data block of communication protocol.
        /// </summary>
        /// <param name="aRcvData">Receive Buffer</param>
        /// <param name="nDataSize">Data size</param>
        /// <param name="nReceiveTimeOut">Timeout</param>
        public void ReceiveData(byte[] aRcvData, int nDataSize, int nReceiveTimeOut)
        {
            try
            {
                // The received count is logged but not compared with nDataSize here.
                int nSize = Receive(aRcvData, nDataSize, nReceiveTimeOut);
                LogEvent(SlpScaleLog.LogReceive, aRcvData, nSize, true);
            }
            catch (Exception e)
            {
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
                LogEvent(SlpScaleLog.LogError, "Socket receive error : " + e.Message);
            }
        }

        /// <summary>
        /// Converts a data of header text string to binary messages.
        /// </summary>
        /// <param name="aRcvBuffer">Received data</param>
        /// <param name="header">header</param>
        public void ConvertHeaderToBin(byte[] aRcvBuffer, out Slp4000Header header)
        {
            int nDataRead = 0;

            if (IsAstraComms)
            {
                // Astra: 2-digit BCD message number, two filler bytes, the result byte, then the
                // length, to which the 8 header bytes are added so m_nSize means the same as for
                // other models.
                header.m_nMsgNo = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 2);
                nDataRead += 2; // These bytes are toss (filler).
                header.m_nDeviceType = (byte)0; // Toss Byte(empty).
                header.m_nResult = (byte)aRcvBuffer[nDataRead];
                nDataRead++;
                header.m_nSize = SlpConvert.Al2Num(aRcvBuffer, ref nDataRead);
                header.m_nSize += nSizeHeader;
            }
            else
            {
                // Others: 4-digit BCD message number, 2-digit BCD device type, the result byte,
                // then the length as sent, header included.
                header.m_nMsgNo = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 4);
                header.m_nDeviceType = (byte)SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 2);
                header.m_nResult = (byte)aRcvBuffer[nDataRead];
                nDataRead++;
                header.m_nSize = SlpConvert.Nl2Num(aRcvBuffer, ref nDataRead);
            }
        }

        /// <summary>
        /// Converts a data of sub header text string to binary messages.
        /// </summary>
        /// <param name="aRcvBuffer">Received data</param>
        /// <param name="subHeader">sub header values</param>
        public void ConvertSubHeaderToBin(byte[] aRcvBuffer, out Slp4000SubHeader subHeader)
        {
            int nDataRead = 0;

            if (IsAstraComms)
            {
                // Astra: message number, then the size read from byte 6; mode and flag are 0.
                subHeader.m_nMsgNo = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 2);
                subHeader.m_nRequestMode = (byte)0;
                subHeader.m_nFlag = (byte)0;
                nDataRead = 6;
                subHeader.m_nSize = SlpConvert.As2Num(aRcvBuffer, ref nDataRead);
            }
            else
            {
                // Others: message number, mode from byte 2, flag from byte 3 and the size from
                // byte 6, long form on UNI7 and short form otherwise.
                subHeader.m_nMsgNo = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 4);
                subHeader.m_nRequestMode = (byte)aRcvBuffer[2];
                subHeader.m_nFlag = (byte)aRcvBuffer[3];
                nDataRead = 6;
                if (IsUni7Comms)
                {
                    subHeader.m_nSize = SlpConvert.Nl2Num(aRcvBuffer, ref nDataRead);
                }
                else
                {
                    subHeader.m_nSize = SlpConvert.Ns2Num(aRcvBuffer, ref nDataRead);
                }
            }
        }

        /// <summary>
        /// Converts a data of response text string to binary messages.
        /// </summary>
        /// <param name="aRcvBuffer">Received data</param>
        /// <param name="response">response</param>
        /// <param name="nFlg">Response command flag</param>
        public void ConvertResponseToBin(byte[] aRcvBuffer, out Slp4000Response response, int nFlg)
        {
            response = new Slp4000Response();

            int nDataRead = 0;
            // Layout 0 starts with a status: a raw byte on Astra, or 2 BCD digits followed by 3
            // skipped bytes; layout 1 skips 4 bytes. Then come the received, updated and error
            // record counts and the error code, read with As2Num on Astra, and as 4-digit BCD
            // counts and an Ns2Num code elsewhere.
            if (nFlg == 0)
            {
                if (IsAstraComms)
                {
                    response.m_nStatus = (int)aRcvBuffer[0];
                    nDataRead += 4;
                    response.m_nRecordsReceived = SlpConvert.As2Num(aRcvBuffer, ref nDataRead);
                    response.m_nRecordsUpdated = SlpConvert.As2Num(aRcvBuffer, ref nDataRead);
                    response.m_nRecordsWithErrors = SlpConvert.As2Num(aRcvBuffer, ref nDataRead);
                    response.m_nErrorCode = SlpConvert.As2Num(aRcvBuffer, ref nDataRead);
                }
                else
                {
                    response.m_nStatus = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 2);
                    nDataRead += 3;
                    response.m_nRecordsReceived = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 4);
                    response.m_nRecordsUpdated = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 4);
                    response.m_nRecordsWithErrors = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 4);
                    response.m_nErrorCode = SlpConvert.Ns2Num(aRcvBuffer, ref nDataRead);
                }
            }
            else
            {
                if (IsAstraComms)
                {
                    nDataRead += 4;
                    response.m_nRecordsReceived = SlpConvert.As2Num(aRcvBuffer, ref nDataRead);
                    response.m_nRecordsUpdated = SlpConvert.As2Num(aRcvBuffer, ref nDataRead);
                    response.m_nRecordsWithErrors = SlpConvert.As2Num(aRcvBuffer, ref nDataRead);
                    response.m_nErrorCode = SlpConvert.As2Num(aRcvBuffer, ref nDataRead);
                }
                else
                {
                    nDataRead += 4;
                    response.m_nRecordsReceived = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 4);
                    response.m_nRecordsUpdated = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 4);
                    response.m_nRecordsWithErrors = SlpConvert.Bcd2Num(aRcvBuffer, ref nDataRead, 4);
                    response.m_nErrorCode = SlpConvert.Ns2Num(aRcvBuffer, ref nDataRead);
                }
            }
        }

        public void UpdateReqMsgData(byte[] aRequestData, string sNextKeyValues, out int nDataSize)
        {
            nDataSize = 0;

            // With the message 28 setting on an AstraXT, the request becomes the key as 8 BCD
            // digits at byte 0 and the constant 100 as 8 digits at byte 4, 8 bytes in all;
            // int.Parse throws if the key is not numeric.
            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_bUseMsg28forXT == true && m_nModel == SlpScaleModel.AstraXT)
            {
                if (aRequestData.Length >= nSizeHeader)
                {
                    SlpConvert.Num2Bcd(aRequestData, int.Parse(sNextKeyValues), 0, 8);
                    SlpConvert.Num2Bcd(aRequestData, 100, 4, 8);
                    nDataSize = 8;
                }
                return;
            }
            // Other Astra models keep the request unchanged and report size 0.
            if (IsAstraComms == true)
            {
                return;
            }

            UTF8Encoding enc = new UTF8Encoding();

            int nTmp = 0;
            // A numeric key becomes one EMZ field; a key with commas such as "3,17" is written
            // part by part with a comma after each, giving "3,17,".
            if (int.TryParse(sNextKeyValues, out nTmp) == true)
            {
                SlpConvert.AddEmzFieldString(enc, aRequestData, nTmp, ref nDataSize);
            }
            else
            {
                foreach (string s in sNextKeyValues.Split(','))
                {
                    nDataSize += enc.GetBytes(s, 0, s.Length, aRequestData, nDataSize);
                    nDataSize += enc.GetBytes(",", 0, 1, aRequestData, nDataSize);
                }
            }
        }
        /// <summary>
        /// Writes a single EMZ field with value 0 and returns its size; no key is taken, so every
        /// continuation request built here has the same payload.
        /// </summary>
        public void UpdateReqType2MsgData(byte[] aRequestData, out int nDataSize)
        {
            nDataSize = 0;

            UTF8Encoding enc = new UTF8Encoding();
            SlpConvert.AddEmzFieldString(enc, aRequestData, 0, ref nDataSize);

        }
    }
}
