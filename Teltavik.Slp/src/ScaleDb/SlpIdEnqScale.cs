/*
 * Drives a scale link that frames each exchange with an ID-enquiry handshake. EOT, four ASCII ID
 * digits and ENQ open a turn, ACK or NAK answers each frame, and a lone EOT hands the line back.
 * SendData and SendPacket cut outgoing data into numbered STX frames of up to 251 bytes, each
 * ending in ETB or ETX plus a BCC. ReceiveData reverses this and joins ETB chains back together.
 * DoSendOp, DoReceiveOp and DoLinkCheck each open the link, run one handshake sequence and close
 * it, and every step checks the shared m_nCmdResult, so the first failure stops the steps after
 * it.
 */
using System;
using System.Threading;
using System.Text;
using System.Collections;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;


namespace Teltavik.Slp.ScaleDb	
{
	[Serializable]
	public class SlpIdEnqScale : SlpStreamScale
	{
		private const byte cSOH = 0x01;		// Start of header.
		private const byte cSTX = 0x02;		// Start of text. 
		private const byte cETX = 0x03;		// End of text.
		private const byte cEOT = 0x04;		// End of transmission.
		private const byte cENQ = 0x05;		// Enquiry. 
		private const byte cACK = 0x06;		// Acknowledge. 
		private const byte cNAK = 0x15;		// Negative acknowledge. 
		private const byte cETB = 0x17;		// End of Transmission Block .
		/// <summary>
		/// Number of NAKs tolerated for one frame; SendData fails on the fifth NAK in a row.
		/// </summary>
		private const byte cIdEnqMaxNaks = 4;
		/// <summary>
		/// Largest payload in one frame. With STX, two sequence digits, the terminator and the BCC,
		/// a full frame is 256 bytes, which is the size of the send and receive buffers.
		/// </summary>
		private const byte cIdEnqPacketSize	= 251;	

		/// <summary>
		/// Frame sequence number, written as two ASCII digits; it carries over from one message to
		/// the next and wraps from 99 back to 0.
		/// </summary>
		private int m_nSeqNo;

		public bool m_Is8bit;
		public int	m_nIdEnqNo = 1;
		public int  m_nShortReceiveTimeout = 5000;
		public int  m_nLongReceiveTimeout = 22000;

		/// <summary>
		/// The default long timeout is always replaced, so a setup value of 22 seconds gives 22000
		/// ms. Eight-bit BCC is forced on for Asian countries and Thailand whatever the scale
		/// definition says.
		/// </summary>
		public SlpIdEnqScale(SlpIdEnqScaleDef	scaleDef,string sWorkDirectory,int nMaxLogSize) : base(scaleDef,sWorkDirectory,nMaxLogSize)
		{
			m_Is8bit = scaleDef.m_Is8bit;
			m_nIdEnqNo = scaleDef.m_nIdEnqNo;
			if(SlpApp.theApp.theSetup.m_GeneralSettings.IsAsianCountry || SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Thailand)
			{
				m_Is8bit = true;
			}
			m_nLongReceiveTimeout = SlpApp.theApp.theSetup.m_GeneralSettings.m_nScaleReplyTimeout * 1000;
		}

		public override bool DoLinkCheck()
		{

			m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
			if(!OpenLink())
			{
				UpdateScaleStatus();
				return(false);
			}

			// The 9902 message is sent only if the scale acknowledged the enquiry. The method
			// still returns true once the link opened, leaving the outcome in m_nCmdResult for
			// UpdateScaleStatus.
			if(SendEnq())
			{
				int nDataSize = 4;

				m_CurrentCmd = null;
				m_aWorkBuffer[0] = (byte)'9';
				m_aWorkBuffer[1] = (byte)'9';
				m_aWorkBuffer[2] = (byte)'0';
				m_aWorkBuffer[3] = (byte)'2';

				SendData(m_aWorkBuffer,nDataSize);
			}

			SendAck(cEOT);

			UpdateScaleStatus();

			CloseLink();

			return(true);
		}

		public override void DoSendOp()
		{
			int nIdx;
			m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;

			// Open the Link
			if(!OpenLink())
			{
				UpdateCommandStatus();
				UpdateScaleStatus();
				return;
			}

			nIdx = GetNextCommandIdx();
			if(nIdx < 0)
			{
				return;
			}
			SlpScaleCmd Cmd;
			lock(m_aCmdQueue)
			{
				Cmd = (SlpScaleCmd)m_aCmdQueue[nIdx];
			}

			// A table-0 non-database command needs only the enquiry itself to be acknowledged, so
			// no data frames follow it.
			if(Cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb && Cmd.m_nTableId == 0)	// Logon msg
			{
				OnStartCmd(Cmd);
				SendEnq();
			}
			else if(SendEnq())
			{
				m_CurrentCmd = null;
				int nDataSize;
				SlpScaleCmd lastCmd = null;
				// GetNextData chains through consecutive send commands, so one ENQ session can
				// carry several commands; after each call m_CurrentCmd is the command that owns
				// the frame just fetched.
				while(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK && GetNextData(m_aWorkBuffer,out nDataSize))
				{
					// A message 90 check is run for a finished command when the next frame belongs
					// to a different table, and once more after the last frame, so consecutive
					// commands on the same table share one check.
					if(lastCmd != null && this.IsNeedMsg90(lastCmd))
					{
						if(lastCmd.m_nTableId != m_CurrentCmd.m_nTableId)
						{
							DoMsg90(lastCmd);
						}
					}
					lastCmd = m_CurrentCmd;
					if(!IsCancelled() && m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
					{
						SendData(m_aWorkBuffer,nDataSize);
					}

					if(IsCancelled() || m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
					{
						m_CurrentCmd = null;
					}
				}

				if(lastCmd != null && this.IsNeedMsg90(lastCmd))
				{
					DoMsg90(lastCmd);
				}
			}

			// EOT releases the line even when the enquiry or a frame failed.
			SendAck(cEOT);
			// Close the port
			CloseLink();

			SaveCommunicateDateTime(Cmd);

			UpdateCommandStatus();
			UpdateScaleStatus();
		}

		public override void DoReceiveOp()
		{
			SlpScaleCmd CurrentCmd;
			byte[]	ReqBuffer = new byte[24];
			byte[]	aRcvData;
			ArrayList aRcvList = new ArrayList();
			int nReqDataSize;
			int nDataSize,nDataLen;
			bool Finished = true;

			m_nSendRecNo = -1;
			m_CurrentCmd = null;
			m_ActiveCmd = null;
			// Each pass handles one request message built by GetReqMsgData and opens and closes
			// the link for it. The loop ends when no request is left, the connection drops or
			// IsShutdown is set.
			while( Finished )
			{
				if(!GetReqMsgData(ReqBuffer,out nReqDataSize, out nDataSize, out CurrentCmd))
				{
					// No more data to receive, so exit
					break;
				}

				// Init the command result
				m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;

				if(CurrentCmd.IsCompareCmd)
				{
					InitCompare(CurrentCmd);
				}

				// Open the Link
				if(!OpenLink())
				{
					UpdateCommandStatus();
					UpdateScaleStatus();
					return;
				}

				// Send Enq
				SendEnq();
				// Send the data request message
				if(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
				{
					// Only nDataSize bytes of the 24-byte request buffer are sent; EOT then hands
					// the line to the scale.
					SendData(ReqBuffer,nDataSize);
					SendAck(cEOT);
				}

				// The scale answers with its own ID enquiry, which must match our string before
				// its data frames are read.
				if(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK && WaitEnq())
				{
					SendAck(cACK);
				}

				// Read receive data frames
				aRcvList.Clear();
				// ReceiveData returns one whole message per call, with ETB chains joined. Each
				// message is copied out because the next call reuses m_aWorkBuffer.
				while(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK && ReceiveData(m_aWorkBuffer,out nDataLen))
				{
					aRcvData = new byte[nDataLen];
					Array.Copy(m_aWorkBuffer,aRcvData,nDataLen);
					aRcvList.Add(aRcvData);
					if(CurrentCmd != null && CurrentCmd.m_RequestSts != null)
					{
						CurrentCmd.m_RequestSts.IncrementReceiveRecCount(m_ScaleDef);
					}
				}

				// Process the data
				if(aRcvList.Count != 0)
				{
					SlpErrCode nErrCode;
					if(CurrentCmd.IsCompareCmd)
					{
						nErrCode = CompareReceivedRecords(CurrentCmd,aRcvList);
					}
					else
					{
						nErrCode = ProcessReceivedRecords(CurrentCmd,aRcvList);
					}

					// A processing failure marks the command as an SLP-side error rather than a
					// scale error and stores the code on the request status.
					if(nErrCode != SlpErrCode.SlpErrNone)
					{
						m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
						LogEvent(SlpScaleLog.LogError,"Error processing received data : Error = "+
							SlpUtils.GetErrorMessage(nErrCode));
						if(CurrentCmd != null && CurrentCmd.m_RequestSts != null)
						{
							CurrentCmd.m_RequestSts.m_nErrorCode = nErrCode;
						}
					}
				}

				SaveCommunicateDateTime(CurrentCmd);

				// Do the compare no response
				if(CurrentCmd.IsCompareCmd)
				{
					CompareNotOnScaleRecords(CurrentCmd);
				}
				// Update command status
				UpdateCommandStatus();
				UpdateScaleStatus();

				if(!m_bIsConnected)
				{
					Finished = false;
				}

				// Close the port
				CloseLink();

				if(IsShutdown)
				{
					Finished = false;
				}
			}
		}

		/// <summary>
		/// Fills aSendData with the next frame's payload, walking records from m_nStartRecNo to
		/// m_nEndRecNo through GetNextOkFilterRecNo. Returns false with nDataSize 0 when no send
		/// command remains.
		/// </summary>
		public bool GetNextData(byte[] aSendData, out int nDataSize)
		{
			nDataSize = 0;
			if(m_CurrentCmd == null)
			{
				m_CurrentCmd = GetNextCommand();
				if(m_CurrentCmd != null)
				{
					m_nSendRecNo = m_CurrentCmd.m_nStartRecNo;
					OnStartCmd(m_CurrentCmd);
				}
			}

			int nMsgNo;
			bool bGotData = false;
			while(!bGotData && m_CurrentCmd != null)
			{
				m_nSendRecNo = GetNextOkFilterRecNo(m_CurrentCmd,m_nSendRecNo);
				if(m_nSendRecNo <= m_CurrentCmd.m_nEndRecNo)
				{
					// GetCommandSendData may move m_nSendRecNo itself; GetNonDbSendData, for
					// example, sets it past m_nEndRecNo so that a single message ends the command.
					bGotData = GetCommandSendData(m_CurrentCmd,ref m_nSendRecNo,out nMsgNo,ref aSendData,out nDataSize);
				}

				if(bGotData)
				{
					if(m_CurrentCmd.m_RequestSts != null)
					{
						m_CurrentCmd.m_RequestSts.IncrementSendRecCount(m_ScaleDef);
					}
					m_nSendRecNo ++;
				}
				else
				{
					// Current command finished, move on to the next send command
					m_CurrentCmd = null;
					// A command that yields no more data has its status updated, and the next
					// command is taken only if it is a send command. Any other kind ends the run.
					UpdateCommandStatus();
					m_CurrentCmd = GetNextCommand();
					if(m_CurrentCmd != null && !m_CurrentCmd.IsSendCmd)
					{
						m_CurrentCmd = null;
					}
					if(m_CurrentCmd != null)
					{
						m_nSendRecNo = m_CurrentCmd.m_nStartRecNo;
						OnStartCmd(m_CurrentCmd);
					}
				}
			}
			return(bGotData);
		}

		/// <summary>
		/// Only table 1 is handled, building message 37 from the PC's current local time. Any other
		/// table returns false with nothing written.
		/// </summary>
		public override bool GetNonDbSendData(SlpScaleCmd cmd, ref long nSendRecNo, out int nMsgNo, byte[] aBuffer, out int nDataSize)
		{
			nDataSize = 0;
			nMsgNo = 0;
			if(cmd.m_nTableId == 1)		// Date and time
			{
				DateTime dNow = DateTime.Now;
				SlpCommsSerialize serializer = new SlpCommsSerialize(aBuffer,aBuffer.Length,false,this,null,SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				nMsgNo = 37;
				// The header is two characters for MSCU4 or country version 0, and four otherwise.
				if(m_nModel == SlpScaleModel.MSCU4 || serializer.m_nCountryVersion == 0)
				{
					serializer.WriteValue("37");
				}
				else
				{
					serializer.WriteValue("3701");
				}

				// China and Taiwan take a four-digit year and others the last two digits. Every
				// later field is zero-padded to two digits, so month 3 becomes 03, and the whole
				// message is 12 to 16 characters.
				if(serializer.m_nCountryVersion == SlpCountryVersion.China || serializer.m_nCountryVersion == SlpCountryVersion.Taiwan)
				{
					serializer.WriteAsciiValue(dNow.Year,'0',4);
				}
				else
				{
					serializer.WriteAsciiValue(dNow.Year % 100,'0',2);
				}
				serializer.WriteAsciiValue(dNow.Month,'0',2);
				serializer.WriteAsciiValue(dNow.Day,'0',2);
				serializer.WriteAsciiValue(dNow.Hour,'0',2);
				serializer.WriteAsciiValue(dNow.Minute,'0',2);

				nSendRecNo = cmd.m_nEndRecNo + 1;
				nDataSize = serializer.DataSize;
				return(true);
			}
			return(false);
		}


		/// <summary>
		/// True only when the UseMsg90 setting is on, the operation is a send or a price or
		/// markdown price change, and the table is 1 or 105, or 3 when SlpUtils.IsNzAust holds.
		/// </summary>
		private bool IsNeedMsg90(SlpScaleCmd cmd)
		{
			if(!SlpUtils.GetSetting(SlpSettingId.UseMsg90))
			{
				return(false);
			}
			switch(cmd.m_nOp)
			{
				case SlpScaleOp.slpScaleOpSend:
				case SlpScaleOp.slpScaleOpPriceChange:
				case SlpScaleOp.slpScaleOpMkdPriceChange:
					break;
				default:
					return(false);
			}
			switch(cmd.m_nTableId)
			{
				case 1:		// PLU
				case 105:	// IPLU
					return(true);
				case 3:		// Category
					return(SlpUtils.IsNzAust);
			}
			return(false);
		}
		/// <summary>
		/// Sends 9001, hands the line over with EOT, then reads the scale's reply frames and
		/// compares the two four-digit counts they carry.
		/// </summary>
		private void DoMsg90(SlpScaleCmd cmd)
		{
			byte[] aSendBuffer = new Byte[512];
			int nOffset;

			if(m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
			{
				return;
			}

			aSendBuffer[0] = (byte)'9';
			aSendBuffer[1] = (byte)'0';
			aSendBuffer[2] = (byte)'0';
			aSendBuffer[3] = (byte)'1';
			SendData(aSendBuffer,4);

			SendAck(cEOT);

			if(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK && WaitEnq())
			{
				SendAck(cACK);
			}

			int nRcvLen;
			System.Text.ASCIIEncoding  m_aEncoding = new ASCIIEncoding();
			while(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK && ReceiveData(aSendBuffer,out nRcvLen))
			{
				// Frames of 12 bytes or fewer are skipped. The counts are read as two four-digit
				// ASCII numbers after the first two data characters, and fewer received than sent
				// sets code 91 for price changes or 90 otherwise.
				if(nRcvLen > 12)
				{
					nOffset = 2;
					int nSentNum = SlpConvert.Ascii2Num(m_aEncoding,aSendBuffer,ref nOffset,4);
					int nRecvNum = SlpConvert.Ascii2Num(m_aEncoding,aSendBuffer,ref nOffset,4);
					if(nRecvNum < nSentNum)
					{
						if(cmd.m_nOp == SlpScaleOp.slpScaleOpPriceChange || 
							cmd.m_nOp == SlpScaleOp.slpScaleOpMkdPriceChange)
						{
							m_nScaleErrorCode = 91;	// errorcode 91, PLU in mkd status not found
						}
						else
						{
							m_nScaleErrorCode = 90;	// errorcode 90, PLU not found
						}
						AddScaleCommsErrorToLog(cmd);
						UpdateRequestError(cmd,SlpScaleCmdResult.slpScaleCmdResultErrorOnScale);
					}
				}
			}

			// After the scale's turn the link is closed, and after a 400 ms pause it is reopened
			// with a fresh enquiry, so DoSendOp can go on sending frames in a new session.
			if(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
			{
				// Close the port 
				CloseLink();

				Thread.Sleep(400);
				
				if(this.OpenLink())
				{
					this.SendEnq();
				}
			}

			// Any failure during the exchange, including one from the reopen, is reported as scale
			// error 94 and replaces the earlier result code.
			if(m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
			{
				m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnScale;
				m_nScaleErrorCode = 94;
				AddScaleCommsErrorToLog(cmd);
			}
		}

		/// <summary>
		/// The six-byte enquiry that opens an exchange: EOT, the scale's ID-ENQ number as four
		/// ASCII digits, and ENQ. The scale sends the same string back when it starts one.
		/// </summary>
		public byte[] GetEnqString()
		{
			byte[] aEnq = new byte[6];
			aEnq[0] = cEOT;
			// Only the last four digits are used and short numbers are zero-padded: 7 gives 0007,
			// 12345 gives 2345.
			string sNo = (m_nIdEnqNo % 10000).ToString("D4");
			for (int i = 0; i < 4; i++)
			{
				aEnq[1 + i] = (byte)sNo[i];
			}
			aEnq[5] = cENQ;
			return aEnq;
		}

		public bool SendEnq()
		{
			byte[]	aChar = GetEnqString();
			Send(aChar,6);
			LogEvent(SlpScaleLog.LogSend,aChar,6,true);
			// True only when the scale answers with ACK.
			return(WaitAck());
		}

		public void SendAck(byte nAckByte)
		{
			byte[] aChar = new byte[1];
			aChar[0] = nAckByte;
			Send(aChar,1);
			LogEvent(SlpScaleLog.LogSend,aChar,1,true);
		}

		public void SendData(byte[] aSendData, int nDataSize)
		{
			int sendResult;
			int offset;
			int retryCount = 0;
			bool bLastWasEtb = false;

			offset = 0;
			// bLastWasEtb forces one more pass after a full 251-byte frame, so a 251-byte message
			// goes out as a full ETB frame followed by an empty ETX frame that closes it.
			while(offset < nDataSize || bLastWasEtb)
			{
				sendResult = SendPacket(aSendData,offset,nDataSize);
				if(m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
				{
					return;
				}
				if(IsCancelled())
				{
					return;
				}

				// On NAK the same offset is sent again, but SendPacket gives the retry a new
				// sequence number.
				if(WaitAck())
				{
					offset += sendResult;
					retryCount = 0;
					bLastWasEtb = (sendResult == cIdEnqPacketSize);
				}
				else
				{
					if(m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
					{
						return;
					}
					retryCount ++;
					if(retryCount > cIdEnqMaxNaks)
					{
						m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnScale;
						m_nScaleErrorCode = 92;
						if(m_ActiveCmd != null)
						{
							AddScaleCommsErrorToLog(m_ActiveCmd);
						}
						return;
					}
				}
			}
		}
		
		/// <summary>
		/// Builds one frame from aSendData starting at nOffset and returns the number of payload
		/// bytes it carried.
		/// </summary>
		public int SendPacket(byte[] aSendData, int nOffset, int nDataSize)
		{
			int nSendDataSize,i;
			byte[] aSendBuffer = new byte[256];

			aSendBuffer[0] = cSTX;
			aSendBuffer[1] = (byte)((int)'0' + m_nSeqNo /10);
			aSendBuffer[2] = (byte)((int)'0' + m_nSeqNo %10);
			m_nSeqNo ++;
			if(m_nSeqNo > 99)
			{
				m_nSeqNo = 0;
			}
			if(nDataSize - nOffset < cIdEnqPacketSize)
			{
				nSendDataSize = nDataSize - nOffset;
				Array.Copy(aSendData,nOffset,aSendBuffer,3,nSendDataSize);
				aSendBuffer[3+(nDataSize-nOffset)] = cETX;
			}
			else
			{
				nSendDataSize = cIdEnqPacketSize;
				Array.Copy(aSendData,nOffset,aSendBuffer,3,nSendDataSize);
				aSendBuffer[3+nSendDataSize] = cETB;
			}
			nOffset += nSendDataSize;

			// Adds STX, the two sequence digits and the terminator to the count. The BCC starts at
			// 0x7F and XORs every byte after STX up to the terminator, so a 4-byte payload gives 8
			// bytes plus the BCC, 9 in all, and a return value of 4.
			nSendDataSize += 4;

			byte nBCC = 0x7f;
			for(i=1;i<nSendDataSize;i++)
			{
				nBCC ^= aSendBuffer[i];
			}
			// In 7-bit mode the top bit of the BCC is cleared; CheckBcc applies the same rule on
			// receive.
			if(!m_Is8bit)
			{
				nBCC &= 0x7f;
			}

			aSendBuffer[nSendDataSize] = nBCC;
			nSendDataSize++;

			Send(aSendBuffer,nSendDataSize);
			LogEvent(SlpScaleLog.LogSend,aSendBuffer,nSendDataSize,true);
			return(nSendDataSize-5);
		}

		/// <summary>
		/// Reads one complete message into aWorkBuffer, ACKing each good frame and joining ETB
		/// frames until an ETX frame arrives. Returns false when the scale ends its turn with EOT
		/// or on any error.
		/// </summary>
		public bool ReceiveData(byte[] aWorkBuffer, out int nDataSize)
		{
			int nReceived,nOffset=0,nTimeout = m_nLongReceiveTimeout;
			int nBccRetries = 0;
			byte[] aInBuffer = new Byte[256];

			nDataSize = 0;
			while(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
			{
				// Only the first byte of a message waits for the long timeout; every later wait
				// uses the short one.
				nReceived = ReceiveVar(aInBuffer,0,1,nTimeout);
				if(m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
				{
					return(false);
				}
				nTimeout = m_nShortReceiveTimeout;
				// EOT followed by our own five-byte enquiry tail means the scale starts a new
				// turn, which is ACKed and returned as true with no data. A bare EOT, whose
				// follow-up read times out, ends the transfer with the result reset to OK.
				if(aInBuffer[0] == cEOT)
				{
					nReceived = Receive(aInBuffer,1,5,1000);
					if(nReceived == 5 && m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
					{
						byte[] aEnq = GetEnqString();
						int i;
						
						for(i=0;i<6;i++)
						{
							if(aEnq[i] != aInBuffer[i])
							{
								break;
							}
						}
						if(i==6)
						{
							LogEvent(SlpScaleLog.LogReceive,aInBuffer,nReceived+1,true);
							nDataSize = 0;
							SendAck(cACK);
							return(true);
						}
					}
					else if(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultScaleOffline)
					{
						nDataSize = 0;
						m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
						LogEvent(SlpScaleLog.LogReceive,aInBuffer,1,true);
						return(false);
					}
					return(false);
				}
				
				if(aInBuffer[0] != cSTX)
				{
					LogEvent(SlpScaleLog.LogReceive,aInBuffer,nReceived,true);
					m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
					return(false);
				}

				int nTotalReceived = nReceived;

				SlpTimer timeout = new SlpTimer(m_nShortReceiveTimeout);
				bool nEndIndicatorReceived = false;

				while(!nEndIndicatorReceived)
				{
					// Each read waits at most 500 ms. An offline result from these short reads is
					// cleared, so only the overall short-timeout timer ends the wait for a frame.
					nReceived = ReceiveVar(aInBuffer,nTotalReceived,256-nTotalReceived,500);
					if(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultScaleOffline)
					{
						m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
					}
					if(m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
					{
						LogEvent(SlpScaleLog.LogReceive,aInBuffer,nTotalReceived,true);
						return(false);
					}
					nTotalReceived += nReceived;

					if(nTotalReceived > 5)
					{
						// A frame is complete when the byte before the last is ETX or ETB, the
						// last byte being the BCC. The payload is the bytes between the three-byte
						// header and those two, which is the total minus 5.
						if(aInBuffer[nTotalReceived-2] == cETX || aInBuffer[nTotalReceived-2] == cETB)
						{
							LogEvent(SlpScaleLog.LogReceive,aInBuffer,nTotalReceived,true);

							if(CheckBcc(aInBuffer,nTotalReceived))
							{
								SendAck(cACK);
								Array.Copy(aInBuffer,3,aWorkBuffer,nDataSize,nTotalReceived-5);
								nDataSize += nTotalReceived - 5;
								if(aInBuffer[nTotalReceived-2] == cETX)
								{
									return(true);
								}
								else
								{
									nEndIndicatorReceived = true;
								}
							}
							else
							{
								LogEvent(SlpScaleLog.LogError,"BCC error on receive data");
								nBccRetries ++;
								// A bad frame is NAKed and read again; the third BCC error within
								// one message makes the call give up.
								if(nBccRetries >= 3)
								{
									LogEvent(SlpScaleLog.LogError,"Maximum retries exceded for BCC errors");
									nDataSize = 0;
									return(false);
								}
								nEndIndicatorReceived = true;
								SendAck(cNAK);
							}

						}
					}
					
					if(timeout.IsTimedOut())
					{
						LogEvent(SlpScaleLog.LogNotify,"Timeout waiting to receive from scale");
						m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleOffline;
						return(false);
					}
				}
			}
			return(false);
		}
		/// <summary>
		/// Reads one reply byte within the short timeout. ACK gives true, and NAK gives false with
		/// m_nCmdResult left OK so SendData can retry. Any other byte or an exception sets a comms
		/// error.
		/// </summary>
		public bool WaitAck()
		{
			try
			{
				byte[] aChar = new Byte[1];
				int nLen = Receive(aChar,1,m_nShortReceiveTimeout);
				LogEvent(SlpScaleLog.LogReceive,aChar,nLen,true);
				if(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
				{
					if(aChar[0] == cACK)
					{
						return(true);
					}
					else if(aChar[0] == cNAK)
					{
						return(false);
					}
					else
					{
						m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
					}
				}
			}
			catch(Exception e)
			{
				m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
				LogEvent(SlpScaleLog.LogError,"Socket receive error : "+e.Message);
			}
			return(false);
		}

		/// <summary>
		/// Expects the scale to echo our six-byte enquiry. A lone EOT means the scale refused the
		/// turn and sets scale error 93; any other mismatch is a comms error.
		/// </summary>
		public bool WaitEnq()
		{
			
			try
			{
				byte[] aChar = new Byte[6];
				int nLen = Receive(aChar,6,m_nShortReceiveTimeout);
				LogEvent(SlpScaleLog.LogReceive,aChar,nLen,true);
				if(nLen == 1 && aChar[0] == cEOT)
				{
					m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnScale;
					m_nScaleErrorCode = 93; // ENQ error
					if(m_ActiveCmd != null)
					{
						AddScaleCommsErrorToLog(m_ActiveCmd);
					}
					return(false);
				}
				else if(m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
				{
					byte[] aEnq = GetEnqString();
					int i;
						
					for(i=0;i<6;i++)
					{
						if(aEnq[i] != aChar[i])
						{
							break;
						}
					}
					if(i<6)
					{
						m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
						return(false);
					}
					return(true);
				}
			}
			catch(Exception e)
			{
				m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
				LogEvent(SlpScaleLog.LogError,"Socket receive error : "+e.Message);
			}
			return(false);
		}

		/// <summary>
		/// nLen is the frame length including the trailing BCC, which is compared with the XOR of
		/// bytes 1 to nLen-2, computed as in SendPacket.
		/// </summary>
		public bool CheckBcc(byte[] aRcvBuffer, int nLen)
		{
			nLen--;
			byte nBcc = 0x7f;
			for(int i=1;i<nLen;i++)
			{
				nBcc ^= aRcvBuffer[i];
			}
			if(!m_Is8bit)
			{
				nBcc &= 0x7f;
			}
			if(nBcc != aRcvBuffer[nLen])
			{
				return(false);
			}
			return(true);
		}
	}
}
