/*
 * Exchanges data with a networked indicator by writing command data to files in a local
 * Indicator\Data folder, running AldeLor.exe from the Indicator folder against each file, and
 * reading the result files it leaves beside them. DoSendOp and DoReceiveOp first confirm the
 * indicator is reachable through IndicatorLink, which pings it and then sends an FTP PWD request,
 * and then hand each batch to LinkedIndicatorDriver. On the send side, GetSendDataIz picks the
 * next queued command, MergeCmd gathers later waiting single-record commands of the same kind, and
 * AddCommandData turns their records into text chunks. Received transaction rows are written to
 * the database, and CountUpIzInstruction raises the matching instruction counters. The methods
 * share state through m_nCmdResult, m_nSendRecNo, m_CurrentCmd and m_ActiveCmd, each setting
 * values the next one reads.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Threading;
using Microsoft.VisualBasic.FileIO;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// Summary description for SlpIz7000Scale.
	/// </summary>
	[Serializable]
	public class SlpIz7000Scale : SlpStreamScale
	{
		/// <summary>
		/// Folder that holds AldeLor.exe and serves as its working directory. It is computed when
		/// the field is initialized from the application-wide work directory, not from the
		/// constructor argument, so SlpApp.theApp must already be set up when an instance is built.
		/// </summary>
		private string m_sIndicatorPath = SlpApp.theApp.m_sWorkDirectory + @"\Indicator";
		/// <summary>
		/// Set in the constructor to the Data subfolder. Upload files and the result files written
		/// by the driver all live here, and result files are found by the upload file's name
		/// prefix.
		/// </summary>
		private string m_sIndicatorDataPath = "";

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="scaleDef">Scale definition</param>
		/// <param name="sWorkDirectory">Work directory</param>
		/// <param name="nMaxLogSize">Maximum size of error log</param>
		public SlpIz7000Scale(SlpIz7000ScaleDef scaleDef, string sWorkDirectory, int nMaxLogSize)
			: base(scaleDef, sWorkDirectory, nMaxLogSize)
		{
			// Fresh scale info keyed by the id set in the base constructor, with the model copied
			// so later status updates report the right model.
			m_ScaleInfo = new SlpScaleInfo(m_nId);
			m_ScaleInfo.m_nModel = m_nModel;

			// head stauts
			m_ScaleInfo.m_aHeadSts.Clear();
			// Clearing first means the info ends up holding exactly the definition's head
			// statuses, in the same order, with nothing left over from the SlpScaleInfo
			// constructor.
			foreach (byte sts in scaleDef.m_aHeadSts)
			{
				m_ScaleInfo.m_aHeadSts.Add(sts);
			}

			// head stauts of old
			m_ScaleInfo.m_aOldHeadSts.Clear();
			// Same copy for the previous head statuses.
			foreach (byte sts in scaleDef.m_aOldHeadSts)
			{
				m_ScaleInfo.m_aOldHeadSts.Add(sts);
			}
			
			//Indicator Path.
			m_sIndicatorDataPath = m_sIndicatorPath + @"\Data";
			// Both folders are created up front, so LinkedIndicatorDriver can write upload files
			// and search for results without checking the folders itself.
			if (!Directory.Exists(m_sIndicatorPath))
			{
				Directory.CreateDirectory(m_sIndicatorPath);
			}

			if (!Directory.Exists(m_sIndicatorDataPath))
			{
				Directory.CreateDirectory(m_sIndicatorDataPath);
			}
		}
		
		#region Preprocessing

		/// <summary>
		/// Check connection.
		/// </summary>
		/// <returns></returns>
		public override bool DoLinkCheck()
		{
			// The result is reset to OK and the in-operation flag is cleared before the test, so
			// the outcome of IndicatorLink alone decides the result. UpdateScaleStatus then
			// publishes it. The return value is true only when both the ping and the FTP request
			// succeeded.
			m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;

			m_bIsInOperation = false;

			bool bRet = IndicatorLink();

			UpdateScaleStatus();

			return bRet;
		}

		/// <summary>
		/// Fills cmd.m_aSameCmds with every later queued command that is still Waiting, is not
		/// finished, targets the same table with the same operation, and covers a single record.
		/// Only single-record Send or Delete commands outside the CounterPDR table qualify; any
		/// other command returns with m_aSameCmds left as it was. Example: cmd at index 3 sends
		/// record 10 of table T; entries 4 (Send T record 11, Waiting), 5 (Delete T) and 6 (Send T
		/// record 12, Waiting) give a count of 2 and an array holding entries 4 and 6.
		/// </summary>
		private void MergeCmd(SlpScaleCmd cmd, int nStartIdx)
		{
			//Only supportted to transmit SlpScaleOpSend and SlpScaleOpDelete.
			//Except CounterPDR.
			if (cmd.m_nStartRecNo != cmd.m_nEndRecNo ||
				!cmd.IsSendCmd ||
				(cmd.m_nOp != SlpScaleOp.slpScaleOpSend && cmd.m_nOp != SlpScaleOp.slpScaleOpDelete) ||
				cmd.m_nTableId == (int)SlpDataTableId.slpTableCounterPDR)
			{
				return;
			}

			bool bEnd;
			int nCount;
			int i;
			int nMergeCount = 0;

			bEnd = false;
			// Reset so that a command checked again with no matches does not carry an old merge
			// list.
			cmd.m_aSameCmds = null;

			// Every qualifying call waits 250 ms here before the queue lock is taken, so each such
			// send or delete command adds that delay to the batch.
			System.Threading.Thread.Sleep(250);
			
			// Both passes run under one lock on the queue, so the count from the first pass
			// matches the entries placed by the second and the array is filled exactly.
			lock (m_aCmdQueue)
			{
				nCount = m_aCmdQueue.Count;

				// bEnd stays false in this method, so both passes scan every entry after nStartIdx
				// up to the count taken under the lock.
				for (i = nStartIdx + 1; !bEnd && i < nCount; i++)
				{
					SlpScaleCmd cmd2 = (SlpScaleCmd)m_aCmdQueue[i];

					if (cmd2.IsFinished || cmd2.m_nStatus != SlpScaleCmdStatus.Waiting)
					{
						continue;
					}

					if (cmd.m_nTableId == cmd2.m_nTableId &&
						cmd2.m_nStartRecNo == cmd2.m_nEndRecNo &&
						cmd.m_nOp == cmd2.m_nOp)
					{
						nMergeCount++;
					}
				}

				// The second pass repeats the same test to fill an array sized by the first pass,
				// keeping queue order.
				if (nMergeCount > 0)
				{
					cmd.m_aSameCmds = new SlpScaleCmd[nMergeCount];
					nMergeCount = 0;

					for (i = nStartIdx + 1; !bEnd && i < nCount; i++)
					{
						SlpScaleCmd cmd2 = (SlpScaleCmd)m_aCmdQueue[i];

						if (cmd2.IsFinished || cmd2.m_nStatus != SlpScaleCmdStatus.Waiting)
						{
							continue;
						}

						if (cmd.m_nTableId == cmd2.m_nTableId &&
							cmd2.m_nStartRecNo == cmd2.m_nEndRecNo &&
							cmd.m_nOp == cmd2.m_nOp)
						{
							cmd.m_aSameCmds[nMergeCount] = cmd2;
							nMergeCount++;
						}
					}
				}
			}
		}
		#endregion

		#region Send Processing	

		/// <summary>
		/// Perform 'Send' process
		/// </summary>
		public override void DoSendOp()
		{
			// Nothing is sent unless the link check passes. A failed check only updates the
			// command status and returns.
			m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
			if (!DoLinkCheck())
			{
				//link error
				UpdateCommandStatus();
				return;
			}

			// Init 
			ArrayList aSendData = new ArrayList();

			// Connected!
			SlpScaleCmd cmd;
			int nDataCount = 0;

			// Despite its name, bEnd is true while the loop should continue and is cleared to stop
			// it.
			bool bEnd = true;

			InitOpData();
			// GetSendDataIz clears and refills aSendData on each pass, and returns false when the
			// next queued command yields no data, which ends the loop.
			while (bEnd && GetSendDataIz(aSendData))
			{
				cmd = GetNextCommand();
				if(cmd == null)
				{
					return;
				}

				// check stop status
				if (m_nCmdResult != SlpScaleCmdResult.slpScaleCmdResultOK)
				{
					UpdateCommandStatus();
					UpdateScaleStatus();
					return;
				}

				// The chunks are joined in order into one text block, which LinkedIndicatorDriver
				// writes as a single upload file.
				StringBuilder sSendData = new StringBuilder();
				foreach (string s in aSendData)
				{
					sSendData.Append(s);
				}

				//Link Indicator driver send/sent data
				//nDataCount will show how many data sent
				LinkedIndicatorDriver(cmd, sSendData, ref nDataCount);
				SaveCommunicateDateTime(cmd);

				// update status
				UpdateCommandStatus();
				UpdateScaleStatus();

				// A lost connection stops the loop after this batch; remaining commands stay
				// queued.
				if (!m_bIsConnected)
				{
					bEnd = false;
				}

				// An error reported by the scale for one batch is logged inside the driver and
				// then cleared here, so later batches still run. Errors on this side are not
				// cleared and end the loop at the check above.
				if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultErrorOnScale)
				{
					m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
				}

				if (IsShutdown)
				{
					bEnd = false;
				}
				// next data
			}

			// update status
			UpdateCommandStatus();
			UpdateScaleStatus();
		}

		/// <summary>
		/// Get send data.
		/// If table ID is SlpTableDatetime, then SendNonDB will acted.
		/// SendNonDB send current datetime to indicator.
		/// </summary>
		/// <param name="aSendData"></param>
		/// <returns></returns>
		public bool GetSendDataIz(ArrayList aSendData)
		{
			SlpScaleCmd cmd;
			bool bEnd = false;
			aSendData.Clear();

			// Cleared first, so a call that finds no command leaves no previous command behind.
			m_CurrentCmd = null;

			int nCmdIdx = GetNextCommandIdx();
			if (nCmdIdx == -1)
			{
				return false;
			}

			bEnd = false;
			int i;
			// AddCommandData returns true on every path, and a non-send command ends the scan at
			// once. So each call takes at most one send command, plus the commands merged into it.
			// A non-send command at the next index yields no data and returns false.
			for (i  = nCmdIdx; !bEnd && i < m_aCmdQueue.Count; i++)
			{
				lock (m_aCmdQueue)
				{
					cmd = (SlpScaleCmd)m_aCmdQueue[i];
				}

				if (cmd.IsSendCmd)
				{
					// Merging runs before the data is built, so AddCommandData can walk the merged
					// ranges in the same pass.
					MergeCmd(cmd, i);

					// The first command of a batch is always accepted. After that, IsCompatibleCmd
					// decides whether the command may join the batch.
					if (aSendData.Count == 0 || IsCompatibleCmd(cmd, m_CurrentCmd))
					{
						m_CurrentCmd = cmd;
                        // m_ActiveCmd also records the command, because LinkedIndicatorDriver logs
                        // scale errors against it.
                        m_ActiveCmd = cmd;

                        // OnStartCmdIz runs only for commands that are Waiting or need a resend,
                        // so a command already under way is not started a second time.
                        if (cmd.m_nStatus == SlpScaleCmdStatus.Waiting ||
							cmd.m_nStatus == SlpScaleCmdStatus.DoneNeedsResend)
						{
							OnStartCmdIz(m_CurrentCmd);
						}

						bEnd = AddCommandData(cmd, ref aSendData);
					}
					else
					{
						bEnd = true;
					}
				}
				else
				{
					//ToBase 이외는 1개씩 처리
					bEnd = true;
				}
			}

			// AddCommandData sets m_nSendRecNo to -1 once the whole range has been consumed. In
			// that case the current command is dropped.
			if (m_nSendRecNo == -1)
			{
				m_CurrentCmd = null;
			}

			// The result is true only if at least one text chunk was produced.
			return aSendData.Count > 0;
		}

		/// <summary>
		/// Add command data to ArrayList.
		/// </summary>
		public bool AddCommandData(SlpScaleCmd cmd, ref ArrayList aSendData)
		{
			// Walks records from m_nSendRecNo to the end of cmd's range, then through the range of
			// each merged command in turn. Each record passes through GetCommandSendDataIz into
			// m_aWorkBuffer and is stored as one decoded string in aSendData.
			int nBufSize = SlpScale.m_nIzbufSize;
			int nAreaSize;
			byte[] aSendBuf;
			// The count on entry tells, at the end, whether this call added anything.
			int nCurDataSize = aSendData.Count;
			int nTotalSize = 0;

			// -1 means no range is in progress, so the walk starts at the command's first record.
			// GetNextOkFilterRecNo then moves to the first record that passes the filter.
			if (m_nSendRecNo == -1)
			{
				m_nSendRecNo = cmd.m_nStartRecNo;
			}

			m_nSendRecNo = GetNextOkFilterRecNo(cmd, m_nSendRecNo);

			int nReadyDataCount = 0;
			// One pass for cmd itself plus one for each merged command. Example: two merged
			// commands give three passes.
			int nSameCmdsCount = 1;

			if (cmd.m_aSameCmds != null)
			{
				nSameCmdsCount += cmd.m_aSameCmds.Length;
			}

			var nOrgEndRecNo = cmd.m_nEndRecNo;

			for (int nSameCmdIdx = 0; nSameCmdIdx < nSameCmdsCount; nSameCmdIdx++)
			{
				// For each merged command, the record range is switched to that command's own
				// range. Its m_nEndRecNo is written into cmd itself while sending, and the
				// original value is restored after the end check below.
				if (nSameCmdIdx > 0)
				{
					m_nSendRecNo = cmd.m_aSameCmds[nSameCmdIdx - 1].m_nStartRecNo;
					// The filter is taken from cmd for the merged ranges as well.
					m_nSendRecNo = GetNextOkFilterRecNo(cmd, m_nSendRecNo);
					cmd.m_nEndRecNo = cmd.m_aSameCmds[nSameCmdIdx - 1].m_nEndRecNo;
				}

				while (m_nSendRecNo <= cmd.m_nEndRecNo)
				{
					// The number of chunks already produced in this call is passed in, together
					// with the current record number by reference.
					if (this.GetCommandSendDataIz(cmd, ref m_nSendRecNo, ref m_aWorkBuffer, out nAreaSize, nReadyDataCount))
					{
						aSendBuf = new byte[nAreaSize];

						// A successful read with size 0 adds nothing to aSendData; the record is
						// skipped.
						if (nAreaSize > 0)
						{
							//dataSize이 0인 경우는 Skip시킨 경우이다.(Tagが含まれなかった場合）
							Array.Copy(m_aWorkBuffer, 0, aSendBuf, 0, nAreaSize);
							// The bytes are decoded with the same encoding that
							// LinkedIndicatorDriver later uses to write the upload file.
							aSendData.Add(GetCurrentEncoding().GetString(aSendBuf));
							nTotalSize += nAreaSize;
							nReadyDataCount++;
						}
						else if (nAreaSize == 0)
						{
							nTotalSize += nAreaSize;
						}

						// Only records of cmd's own range are counted against its request here.
						// Each merged command's request is counted once below.
						if (cmd.m_RequestSts != null && nSameCmdIdx == 0)
						{
							cmd.m_RequestSts.IncrementSendRecCount(m_ScaleDef);
						}
					}
					else
					{
						// A failed read ends the current range by jumping past its end.
						m_nSendRecNo = cmd.m_nEndRecNo + 1;
					}

					// Moves to the next record after the current one that passes the filter. After
					// a failed read this is already beyond the end, so the while loop exits.
					m_nSendRecNo = GetNextOkFilterRecNo(cmd, m_nSendRecNo + 1);
				}
			}

			// Past the end means the range is finished, and -1 tells GetSendDataIz and the next
			// call that none is in progress.
			if (m_nSendRecNo > cmd.m_nEndRecNo)
			{
				m_nSendRecNo = -1;
			}

			// Puts back the end record that was overwritten while the merged ranges were walked.
			cmd.m_nEndRecNo = nOrgEndRecNo;

			// A call that adds no chunks marks the command Finished. Otherwise its status is left
			// for the status updates made by the caller.
			if (aSendData.Count == nCurDataSize || aSendData.Count == 0)
			{	//read data size is zero or send data size do not increase!
				//finish command!
				cmd.m_nStatus = SlpScaleCmdStatus.Finished;
			}

			// Merged commands are marked Finished because their records were sent in cmd's batch.
			// Each adds one to its own request's send count. Example: a merged command for a
			// single record raises its request count by one.
			if (cmd.m_aSameCmds != null)
			{
				for (int i = 0; i < cmd.m_aSameCmds.Length; i++)
				{
					SlpScaleCmd cmd2 = cmd.m_aSameCmds[i];
					cmd2.m_nStatus = SlpScaleCmdStatus.Finished;

					if (cmd2 != null && cmd2.m_RequestSts != null)
					{
						cmd2.m_RequestSts.IncrementSendRecCount(m_ScaleDef);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Get Non-DB send data.(Currently, send datetime only.)
		/// </summary>
		/// <param name="cmd">Command</param>
		/// <param name="nSendRecNo">Current record No.</param>
		/// <param name="nMsgNo">[out]Message No.(if the command operationg is "Backup", return the number.)</param>
		/// <param name="aBuffer">Data buffer</param>
		/// <param name="nDataSize">Data Size</param>		
		/// <returns>If the data contains more than one record, return true.(else false)</returns>
		public override bool GetNonDbSendData(SlpScaleCmd cmd, ref long nSendRecNo, out int nMsgNo, byte[] aBuffer, out int nDataSize)
		{
			// Only the datetime table produces data: a header row Date,Time and a row with the
			// current local date as yyyyMMdd and the time as HHmmss, each value in double quotes.
			// Example: 14:05:09 is written as "140509". Any other table id leaves nDataSize at 0
			// and still returns true.
			nDataSize = 0;
			nMsgNo = 0;

			if (cmd.m_nTableId == (int) SlpDataTableId.slpTableDatetime)
			{
				SlpCommsSerialize serializer = new SlpCommsSerialize(aBuffer, aBuffer.Length, false, this, null, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
				DateTime dtNow = DateTime.Now;

				serializer.WriteValue("Date");
				serializer.WriteValue(",");
				serializer.WriteValue("Time");
				serializer.WriteValue(Environment.NewLine);

				serializer.WriteUTF8ValueDoubleQuotes(dtNow.ToString("yyyyMMdd"));
				serializer.WriteValue(",");
				serializer.WriteUTF8ValueDoubleQuotes(dtNow.ToString("HHmmss"));
				serializer.WriteValue(Environment.NewLine);

				// The whole command range is marked consumed, since one block covers it.
				nSendRecNo = cmd.m_nEndRecNo + 1;
				nDataSize = serializer.DataSize;
			}

			return true;
		}

		/// <summary>
		/// To GS2 Series
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="aSendData"></param>
		/// <param name="nMsgNo"></param>
		/// <returns></returns>
		public bool AddCommandDataBin(SlpScaleCmd cmd, ArrayList aSendData, out int nMsgNo)
		{
			nMsgNo = 0;

			return false;
		}

		/// <summary>
		/// Get program send data.
		/// </summary>
		/// <param name="cmd">Command.</param>
		/// <param name="aSendData">Data buffer.</param>
		/// <param name="nMsgNo">[out]Message No.</param>
		/// <returns>
		/// If the data contains more than one record, return true.(else false)
		/// </returns>
		public bool GetProgSendData(SlpScaleCmd cmd, ArrayList aSendData, out int nMsgNo)
		{
			nMsgNo = 0;

			LogEvent(SlpScaleLog.LogNotify, "Command Program Send Data is not supported by indicator.");

			return false;
		}

		/// <summary>
		/// Get backup send data.
		/// </summary>
		/// <param name="cmd">Command.</param>
		/// <param name="aSendData">Data buffer.</param>
		/// <param name="nMsgNo">[out]Message No.</param>
		/// <returns>
		///If the data contains more than one record, return true.(else false)
		/// </returns>
		public bool GetBackupSendData (SlpScaleCmd cmd, ArrayList aSendData, out int nMsgNo)
		{
			nMsgNo = 0;

			LogEvent(SlpScaleLog.LogNotify, "Command Backup Send Data is not supported by indicator.");

			return false;
		}

		/// <summary>
		/// Cancel sending data.
		/// </summary>
		/// <param name="nMsgNo">Message No.</param>
		public void SendCancel(int nMsgNo)
		{
			LogEvent(SlpScaleLog.LogNotify, "Command Send Cancel is not supported by indicator.");
		}

		private bool IsCompatibleCmd(SlpScaleCmd cmd1, SlpScaleCmd cmd2)
		{	//根本的に同じコマンド種別じゃない場合
			// Either side being null counts as compatible, which lets the first command of a batch
			// join. A SendNonDb command never joins an existing batch. Otherwise the operation,
			// database id and table id must all match. Example: two Sends to the same table of the
			// same database are compatible; a Send and a Delete are not.
			if (cmd1 == null || cmd2 == null)
			{
				return true;
			}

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

		public bool GetThermConfigData(SlpScaleCmd cmd, ArrayList aSendData, out int nMsgNo)
		{
			nMsgNo = 0;

			return true;
		}
		
		#endregion

		#region Receive Procssing

		/// <summary>
		/// Perform 'Receive' process.
		/// </summary>
		public override void DoReceiveOp()
		{
			bool bRet = true;
			int nCurRecNo;
			int nDataSize = 99;
			int nDataCount = 0;
			byte[] buf = new byte[nDataSize];
			// aSendData is not used in this method.
			ArrayList aSendData = new ArrayList();
			SlpScaleCmd cmd;

			// sRecvData stays empty, so unless the command is a Send of the format or logo table,
			// the upload file written by LinkedIndicatorDriver is empty and serves only as the
			// name the driver works against.
			StringBuilder sRecvData = new StringBuilder();

			InitOpData();

			// GetReqMsgDataIz supplies the next request and its command. Each request repeats the
			// link check, and a failed check returns at once.
			while (bRet && GetReqMsgDataIz(buf, out nCurRecNo, out cmd))
			{
                m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;

                //Check that connection is valid.
                if (!DoLinkCheck())
				{
					return;
				}

				//target database
				//read

				LinkedIndicatorDriver(cmd, sRecvData, ref nDataCount);

				// Records counted by the driver in nDataCount are added to the request after the
				// driver has finished.
				if (cmd != null && cmd.m_RequestSts != null)
				{
					cmd.m_RequestSts.IncrementReceiveRecCount(m_ScaleDef, nDataCount);
				}

				SaveCommunicateDateTime(cmd);

				// After IncrementReceiveRecCount() for nCurrentRows is available.
				UpdateCommandStatus();
				UpdateScaleStatus();
			}
		}

		#endregion

		#region Communications with Driver

		/// <summary>
		/// Communication with driver
		/// </summary>
		private bool IndicatorLink()
		{
			// Two-stage check. A failed ping gives ScaleOffline. A host that answers ping but
			// rejects the FTP PWD request on its port (21 by default) gives OperatingOnIndicator. The method
			// returns true only when both succeed.
			using (Ping ping = new Ping())
			{
				// The ping uses m_sHostName with m_ConnectTimeout as its timeout in milliseconds,
				// while the FTP request below uses the host name from the definition.
				PingReply reply = ping.Send(m_sHostName, m_ConnectTimeout);

				if (reply.Status == IPStatus.Success)
				{
					// OK is set before the FTP step, so the catch can still replace it with
					// OperatingOnIndicator.
					this.m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
					this.m_bIsConnected = true;

					try
					{
						SlpStreamScaleDef def = (SlpStreamScaleDef)m_ScaleDef;

                        //FTP Setting included here - May 22,2018.
                        FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + def.m_sHostName + ":" + def.m_nPortNo + "/");

                        request.Credentials = new NetworkCredential(def.m_sUserName, def.m_sPassword);
						// Passive mode, no proxy, a 5000 ms timeout and no keep-alive are used, so
						// each check opens and closes its own connection. PWD serves as a small
						// request that only needs a successful login.
						request.UsePassive = true;
						request.Proxy = null;
						request.Timeout = 5000;
						request.KeepAlive = false;
						request.Method = System.Net.WebRequestMethods.Ftp.PrintWorkingDirectory;

						// GetResponse throws for an FTP error reply, and that exception leads to
						// the catch below.
						using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
						{
							if (response != null)
							{
								response.Close();
							}
						}

                        LogEvent(SlpScaleLog.LogNotify, "Connected to " + m_sHostName + " - Port No " + def.m_nPortNo + ".");

                    }
					catch
					{
						LogEvent(SlpScaleLog.LogError, "Unable to connect to indicator " + m_sHostName + " (ftp failed)");
						this.m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOperatingOnIndicator;
					}
				}
				else
				{
					LogEvent(SlpScaleLog.LogError, "Unable to connect to indicator " + m_sHostName + " (ping failed)");
					//The remote server (ip address) could not be located
					this.m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleOffline;
				}
			}

			return (this.m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK);
		}

		/// <summary>
		/// Linked Indicator Driver
		/// </summary>
		private void LinkedIndicatorDriver(SlpScaleCmd cmd, StringBuilder sSendData, ref int nDataCount)
		{
			// Set only just before the return after a database save error. Its effect is that the
			// finally block then leaves the upload and result files in place.
			bool bStopWhenError = false;
			m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
			
			//Upload Send Data & Indicator Read Data.
			string sFileNameGuid = DateTime.Now.ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString().Replace("-", "");
			string sFileFullNameUpload = m_sIndicatorDataPath + @"\" + sFileNameGuid;
			string sFileFullNameDelete = string.Empty;
			string sFileFullNameAnswer = string.Empty;

			SlpStreamScaleDef def = (SlpStreamScaleDef)m_ScaleDef;

			string sDriverArgument = GetDriverArgument(def);
			// A table with no mapping yields an empty type and sets m_nCmdResult to ErrorOnSlp
			// after the reset above. The driver still runs, and later checks that need OK will not
			// overwrite that result.
			string sMasterType = GetDriversMasterType(cmd.m_nOp, cmd.m_nTableId);	//drivers MASTER_TYPE(input parameter f)
			string sOperation = GetDriverOperationCmd(cmd.m_nOp);    //drivers operation(input parameter - u ,d , v)

			try
			{
				LogEvent(SlpScaleLog.LogNotify, "Linked indicator ftp driver (" + sOperation + "/" + sMasterType + ") start---------------------");

				//aFilePathList contains file path for import or export
				//if operation mode is 'Retrieve' - Read - , this list count is three, and all file path is different.
				//if operation mode is 'Update' - Write - , this list count is one.

				System.Collections.Generic.List<string> aFilePathList = new List<string>();

				//Create upload data file for Update only!
				if ((cmd.m_nTableId == (int)SlpDataTableId.slpTableFormat || cmd.m_nTableId == (int)SlpDataTableId.slpTableLogo) &&
					cmd.m_nOp == SlpScaleOp.slpScaleOpSend)
				{
					// For format and logo sends, the table's client writes one or more upload
					// files and lists them in aFilePathList. A missing database or table returns
					// quietly, with only the end log entry.
					SlpDb db = GetDatabase(cmd);
					if (db == null)
					{
						return;
					}

					SlpDbServerTable serverTable = db.GetServerTable(cmd.m_nTableId);
					if (serverTable == null)
					{
						return;
					}

					if (cmd.m_nTableId == (int) SlpDataTableId.slpTableFormat)
					{
						((LabelFormatTable) serverTable.m_clientTable).WriteToFileIz(cmd, this, sFileFullNameUpload, out aFilePathList);
					}
					else
					{
						//slpTableLogo
						((LogoTable) serverTable.m_clientTable).WriteToFileIz(cmd, this, sFileFullNameUpload, out aFilePathList);
					}
				}
				else
				{
					//make data that is 'Name,Value' type.

					Byte[] bs = GetCurrentEncoding().GetBytes(sSendData.ToString());
					// The bytes sent are logged with the same encoding used to write the file.
					LogEvent(SlpScaleLog.LogSend, bs, bs.Length, true);
					// The file is written with append set to false, so it is created new under the
					// unique name.
					using (StreamWriter file = new StreamWriter(sFileFullNameUpload, false, GetCurrentEncoding()))
					{
						file.Write(sSendData);
						file.Flush();
					}

					aFilePathList.Add(sFileFullNameUpload);
				}

				// The executable is checked after the upload file is written. If it is missing,
				// the method returns with ErrorOnSlp before any file is processed.
				if (!File.Exists(m_sIndicatorPath + @"\AldeLor.exe"))
				{
					this.m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
					LogEvent(SlpScaleLog.LogError, "Execution module does not exist.");
					
					return;					
				}

				// Files are handled one at a time. A return inside the loop ends the whole method
				// and skips the remaining files, though the inner finally still runs for the
				// current file.
				foreach (string sTargetFilePath in aFilePathList)
				{
                    try
                    {
                        SlpScaleCmdResult scaleCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;

                        ////////////////////////////////////////////////////////////////////////////////
                        //1. Creat send and receive file and set to indicator
                        //2. Execute Iz-7000 driver
                        //3. get answerback to specific path
                        //4. Send answer data to scale.

                        ////////////////////////////////////////////////////////////////////////////////
                        //Call AldeLor
                        ProcessStartInfo PSInfo = new ProcessStartInfo();
                        PSInfo.FileName = (m_sIndicatorPath + @"\AldeLor.exe");
                        // Example arguments: <slplink string> -u -fITEM "<data path>\<name>". The
                        // target path is quoted so spaces in the work directory do not split it.
                        PSInfo.Arguments = (sDriverArgument + " -" + sOperation + " -f" + sMasterType.ToUpperInvariant() + " \"" + sTargetFilePath + "\"");
                        // The driver runs from the Indicator folder with a hidden window.
                        PSInfo.WorkingDirectory = m_sIndicatorPath;
                        PSInfo.WindowStyle = ProcessWindowStyle.Hidden;

                        Process PS = new Process();
                        PS.StartInfo = PSInfo;
                        ////execute

                        if (!bStopWhenError)
                        {
                            PS.Start();
                            // WaitForExit has no timeout, so this thread blocks until the driver
                            // exits.
                            PS.WaitForExit();
                        }

                        // Results are the files in the Data folder whose names start with the
                        // upload name followed by an underscore. Example: for upload name N, files
                        // N_a.DEL and N_b.txt both match.
                        string[] downloadFileInfo = Directory.GetFiles(m_sIndicatorDataPath, Path.GetFileNameWithoutExtension(sTargetFilePath) + "_*", System.IO.SearchOption.TopDirectoryOnly);

                        // Scale errors are logged against the active command when there is one,
                        // otherwise against cmd.
                        SlpScaleCmd targetCmd = m_ActiveCmd != null ? m_ActiveCmd : cmd;

                        if (downloadFileInfo.Length > 0)
                        {
                            //read data file : for csv file
                            //del file : for del file

                            if (downloadFileInfo.Length > 1)
                            {
                                for (int i = 0; i < downloadFileInfo.Length; i++)
                                {
                                    if (Path.GetExtension(downloadFileInfo[i]).ToUpper().Equals(".DEL"))
                                    {
                                        sFileFullNameDelete = downloadFileInfo[i];
                                    }
                                    else
                                    {
                                        sFileFullNameAnswer = downloadFileInfo[i];
                                    }
                                }
                            }
                            else
                            {
                                sFileFullNameDelete = downloadFileInfo[0];
                            }

                            ArrayList alReceiveData = new ArrayList();
                            string delData = string.Empty;

                            //Read del File
                            using (StreamReader file = new StreamReader(sFileFullNameDelete, GetCurrentEncoding()))
                            {
                                string sReadString = file.ReadToEnd();

                                //For Debugging
                                Byte[] rs = GetCurrentEncoding().GetBytes(sReadString);
                                LogEvent(SlpScaleLog.LogReceive, rs, rs.Length, true);

                                if (!string.IsNullOrEmpty(sReadString))
                                {
                                    char[] delimiters = { '\n' }; //One line has a one record.

                                    foreach (String r in sReadString.Split(delimiters))
                                    {
                                        alReceiveData.Add(r);
                                    }
                                }
                            }

                            //Export Receive data to database.
                            //Just operation mode is Receive-TransData data!
                            if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveTransToProd)
                            {
                                List<string> tranDataList = null;
                                List<Byte> byteData = null;

                                //Read CSV File
                                using (StreamReader file = new StreamReader(sFileFullNameAnswer, GetCurrentEncoding()))
                                {
                                    string sReadString = file.ReadToEnd();
                                    if (string.IsNullOrEmpty(sReadString))
                                    {
                                        //Data Empty!
                                        LogEvent(SlpScaleLog.LogNotify, "Transaction data is not exist.");
                                        // An empty answer file ends the method. The finally block
                                        // removes the files, and nDataCount is left unchanged.
                                        return;
                                    }

                                    Byte[] rs = GetCurrentEncoding().GetBytes(sReadString);
                                    LogEvent(SlpScaleLog.LogReceive, rs, rs.Length, true);

                                    char[] delimiters = { '\n' }; //One line has a one record.
                                    tranDataList = new List<string>(sReadString.Split(delimiters));
                                }

                                // Split always returns at least one element, so the first line
                                // exists and is kept as the header for every record.
                                string tranHeader = tranDataList[0] + Environment.NewLine;

                                //Remove header line
                                tranDataList.RemoveAt(0);

                                // Empty lines are removed. Stepping i back rechecks the element
                                // that moved into slot i. Example: a, "", "", b becomes a, b.
                                for (int i = 0; i < tranDataList.Count; i++)
                                {
                                    if (tranDataList[i].Length == 0)
                                    {
                                        tranDataList.RemoveAt(i);
                                        i--;
                                    }
                                }

                                foreach (string tranData in tranDataList)
                                {
                                    // Each record is imported as its own small CSV block: a
                                    // leading newline, the header, the record, and a trailing
                                    // newline. On Windows, header H and record R give
                                    // "\r\nH\r\nR\r\n".
                                    Byte[] dataByte = GetCurrentEncoding().GetBytes(tranHeader + tranData + Environment.NewLine);

                                    byteData = new List<Byte>();

                                    //Insert header line at HeadLine

                                    foreach (Byte b in GetCurrentEncoding().GetBytes(Environment.NewLine))
                                    {
                                        byteData.Add(b);
                                    }

                                    foreach (Byte b in dataByte)
                                    {
                                        byteData.Add(b);
                                    }

                                    IzTranProdImportData importTran = new IzTranProdImportData(new List<Byte>(byteData));
                                    SlpDb db = GetDatabase(cmd);
                                    SlpDbServerTable serverTable = db.GetServerTable(cmd.m_nTableId);
                                    // The table is read, the record processed and the counter
                                    // raised while holding the database object's lock, so others
                                    // locking the same object are kept out during these steps.
                                    lock (db)
                                    {
                                        DataTable dt = serverTable.GetDataTable();
                                        ArrayList rsHeaderAl = new ArrayList();
                                        ArrayList rsDataAl = new ArrayList();
                                        string headerValue = importTran.GetDbHeaderString();
                                        string dataValue = importTran.GetDbDataString();

                                        // Only the first CSV line of each string is parsed into
                                        // fields.
                                        CastStringLineToArraylist(headerValue, out rsHeaderAl);
                                        CastStringLineToArraylist(dataValue, out rsDataAl);

                                        DataRow row = dt.NewRow();

                                        SlpErrCode ret = serverTable.m_clientTable.ProcessReceivedRecordIz(dt, rsHeaderAl, rsDataAl, out row);

                                        if (ret == SlpErrCode.slpErrOK)
                                        {
                                            int nCode = 0;
                                            int nRecNo = 0;
                                            importTran.GetInstructionKey(out nCode, out nRecNo);

                                            // The instruction counter is raised only when both the
                                            // code and the record number are non-zero.
                                            if (nCode != 0 && nRecNo != 0)
                                            {
                                                //Count Up!
                                                ret = CountUpIzInstruction(cmd, nCode, nRecNo);
                                            }
                                        }

                                        if (ret == SlpErrCode.slpErrOK)
                                        {
                                            // Changes are saved only after the record and the
                                            // counter steps both succeeded.
                                            ret = serverTable.UpdateChanges(false);
                                        }

                                        // The optional CSV export is controlled by a setting. If
                                        // it throws, ErrorOnSlp is set and the record is logged,
                                        // but ret stays OK, so the import goes on.
                                        if (ret == SlpErrCode.slpErrOK && SlpUtils.GetSetting(SlpSettingId.ExportIz7000TranDataToCsv))
                                        {
                                            try
                                            {
                                                string targetCsv;
                                                if (importTran.ExportToCsv(def.m_nId, def.m_sHostName, out targetCsv))
                                                {
                                                    LogEvent(SlpScaleLog.LogNotify, targetCsv);
                                                }
                                                else
                                                {
                                                    LogEvent(SlpScaleLog.LogError, targetCsv);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                this.m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
                                                LogEvent(SlpScaleLog.LogError, "Export Iz-7000 transaction data to csv file error : " + ex.Message + Environment.NewLine + ex.StackTrace.ToString());
                                                LogEvent(SlpScaleLog.LogError, "Show the faield data bellow.");
                                                LogEvent(SlpScaleLog.LogError, importTran.GetDbHeaderString());
                                                LogEvent(SlpScaleLog.LogError, importTran.GetDbDataString());
                                            }
                                        }

                                        // A failed save stops the import. Remaining records and
                                        // files are not processed, and the stop flag keeps the
                                        // files.
                                        if (ret != SlpErrCode.slpErrOK)
                                        {
                                            bStopWhenError = true;
                                            this.m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
                                            LogEvent(SlpScaleLog.LogError, "Iz-7000 transaction data save error : " + ret.ToString());
                                            return;
                                        }
                                    }

                                    // nDataCount counts only records that were saved.
                                    nDataCount += 1;
                                }
                            }
                            else
                            {
                                //else just count step during retrieve
                                for (int i = 0; i < alReceiveData.Count; i++)
                                {
                                    // The first line is a header and is skipped.
                                    if (i == 0)
                                    {
                                        //headline
                                        continue;
                                    }

                                    string[] delimiters2 = { "," };
                                    string[] strData = alReceiveData[i].ToString().Split(delimiters2, StringSplitOptions.None);
                                    int nErrorCode = 0;
                                    int nScaleErrorItemId = 0;

                                    //Error Response.
                                    //検査ステップ1の応答ファイル中のエラー
                                    if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend && cmd.m_nOp != SlpScaleOp.slpScaleOpReceiveTransToProd &&
                                        strData.Length == 3)
                                    {
                                        Int32.TryParse(strData[1], out nErrorCode);

                                        if (nErrorCode != 0)
                                        {
                                            // ErrorOnScale replaces only OK, so an error already
                                            // recorded on this side takes precedence.
                                            if (this.m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                                            {
                                                this.m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnScale;
                                            }
                                            scaleCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnScale;

                                            LogEvent(SlpScaleLog.LogError, alReceiveData[i].ToString());

                                            if (strData.Length > 2)
                                            {
                                                Int32.TryParse(strData[2], out nScaleErrorItemId);
                                            }

                                            this.m_nScaleErrorCode = nErrorCode;
                                            this.m_nScaleErrorItemId = nScaleErrorItemId;

                                            AddScaleCommsErrorToLog(targetCmd);
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            //Response file is not exist!
                            if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveTransToProd)
                            {
                                // No result file for a transaction receive means there is nothing
                                // to fetch, so the count is reset and the method ends.
                                LogEvent(SlpScaleLog.LogNotify, "Transaction data can be received is not available.");
                                nDataCount = 0;
                                return;
                            }

                            if (!bStopWhenError)
                            {
                                // For other operations, a missing result is reported as the
                                // indicator still operating, unless a result is already set, and
                                // is logged against the target command. The method then ends.
                                if (this.m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultOK)
                                {
                                    this.m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOperatingOnIndicator;
                                }

                                scaleCmdResult = SlpScaleCmdResult.slpScaleCmdResultOperatingOnIndicator;
                                AddScaleCommsErrorToLog(targetCmd);
                            }

                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception while handling one file sets ErrorOnSlp and moves on to the
                        // next file.
                        this.m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
                        LogEvent(SlpScaleLog.LogError, "Ftp send error : " + ex.Message + Environment.NewLine + ex.StackTrace.ToString());
                    }
                    finally
                    {
                        // The upload and both result files are removed unless the stop flag is
                        // set. File.Exists returns false for an empty path, so a result path that
                        // was never set causes no delete.
                        if (!bStopWhenError)
                        {
                            //Delete uploaded data
                            if (File.Exists(sTargetFilePath))
                            {
                                File.Delete(sTargetFilePath);
                            }

                            //Delete indicator data.
                            if (File.Exists(sFileFullNameDelete))
                            {
                                File.Delete(sFileFullNameDelete);
                            }

                            if (File.Exists(sFileFullNameAnswer))
                            {
                                File.Delete(sFileFullNameAnswer);
                            }
                        }
                    }
				}
			}
			catch (Exception ex)
			{
				// Failures outside the per-file loop, such as writing the upload file, set
				// ErrorOnSlp. The end log entry is written in every case.
				this.m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
				LogEvent(SlpScaleLog.LogError, "Ftp send error : " + ex.Message + Environment.NewLine + ex.StackTrace.ToString());

			}
			finally
			{
				LogEvent(SlpScaleLog.LogNotify, "Linked indicator ftp driver (" + sOperation + "/" + sMasterType + ") end-----------------------");
			}
		}

		private SlpErrCode CountUpIzInstruction(SlpScaleCmd cmd, int nCode, int nRecNo)
		{
			SlpErrCode ret = SlpErrCode.slpErrOK;

			//Select execuousable row to compare count!
			SlpDbServerTable instDataTable;
			DataTable dt;

			this.GetIzInstructionTable(cmd, Teltavik.Slp.Setup.SlpDataTableId.IzInstructionData, out instDataTable, out dt);
			// The instruction row is found by code and RecordNo, and its column 5 is read as the
			// weighing count to compare against.
			int nWeighingCount = (int)instDataTable.FindRow(dt, nCode, "RecordNo", nRecNo)[5];

			SlpDbServerTable instTranDataTable;
			DataTable dtTran;

			this.GetIzInstructionTable(cmd, Teltavik.Slp.Setup.SlpDataTableId.IzInstructionTranData, out instTranDataTable, out dtTran);
			DataRow row = instTranDataTable.FindRow(dtTran, nCode, "RecordNo", nRecNo);

			if (row == null)
			{
				row = dtTran.NewRow();
			}

			// Column 2 of the transaction row holds the count step. It is raised by one and held
			// at 999999, and column 5 becomes true once the step reaches the weighing count.
			// Example: weighing count 3 with step 2 gives step 3 and true; a step of 999999 stays
			// 999999.
			int nCountStep = (int)row[2];

			if (nCountStep < 999999)
			{
				nCountStep += 1;
			}

			row[2] = nCountStep;
			row[5] = (nWeighingCount <= nCountStep);

			// Saved without checking its result, so this method returns OK whenever it gets this
			// far.
			instTranDataTable.UpdateChanges(false);

			return ret;
		}

		private void GetIzInstructionTable(SlpScaleCmd cmd, Teltavik.Slp.Setup.SlpDataTableId eTableId, out SlpDbServerTable dbTable, out DataTable dt)
		{
			// Both outputs stay null when the database is missing, the id is not one of the two
			// instruction tables, or the table is not found.
			dbTable = null;
			dt = null;

			SlpDb db = GetDatabase(cmd);

			if (db == null)
			{
				return;
			}

			if (eTableId != SlpDataTableId.IzInstructionData && eTableId != SlpDataTableId.IzInstructionTranData)
			{
				return;
			}

			dbTable = db.GetServerTable((int)eTableId);
			if (dbTable == null)
			{
				return;
			}

			dt = dbTable.GetDataTable();
		}

		/// <summary>
		/// Current Language.
		/// </summary>
		private Encoding GetCurrentEncoding()
		{
			// The encoding depends on the country version and the scale model. It is used for
			// writing uploads, reading results and logging, so all of them agree within one
			// operation.
			return SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion, m_nModel);
		}

		/// <summary>
		/// CSV Text Parsing Use TextFieldParser from Microsoft.VisualBasic.
		/// </summary>
		/// <param name="sLine">CSV file style data.</param>
		/// <param name="aList">List of columns value.</param>
		private void CastStringLineToArraylist(string sLine, out ArrayList aList)
		{
			// The list starts empty, so empty input yields an empty list rather than null.
			aList = new ArrayList();
			using (Stream s = new MemoryStream(GetCurrentEncoding().GetBytes(sLine)))
			{
				using (TextFieldParser reader = new TextFieldParser(s, GetCurrentEncoding()))
				{
					reader.TextFieldType = FieldType.Delimited;
					reader.Delimiters = new string[] { "," };
					// Quoted fields keep their embedded commas and lose their quotes. Only the
					// first record is read. Example: a,"b,c",d gives three fields: a, then b,c,
					// then d.
					reader.HasFieldsEnclosedInQuotes = true;

					if (!reader.EndOfData)
					{
						string[] data = reader.ReadFields();
						aList = new ArrayList(data);
					}
				}
			}
		}

		/// <summary>
		/// Get driver execuasable argument.
		/// </summary>
		/// <param name="def"></param>
		/// <returns></returns>
		private string GetDriverArgument(SlpStreamScaleDef def)
		{
			string sScaleType;
			string sArgument;
			ScaleSpecification ss = def.m_ScaleSpecification;
			sScaleType = ss.ToString();

			// The argument starts with -slplink joined directly to comma-separated key=value
			// pairs. A quoted %LOGFILE part and the two %-prefixed timeouts follow with no spaces.
			// Example: specification X, machine 3 and host h give
			// -slplinkSCALENAME=X_3,SCALENO=3,SCALETYPE=X,IP=h,USER=… and then the remaining
			// parts.
			sArgument = "-slplink";
			sArgument += "SCALENAME=" + sScaleType + "_" + def.m_nMachineNo.ToString();
			sArgument += ",SCALENO=" + def.m_nMachineNo.ToString();
			sArgument += ",SCALETYPE=" + sScaleType;
			sArgument += ",IP=" + def.m_sHostName;
			sArgument += ",USER=" + def.m_sUserName;
			sArgument += ",PASSWORD=" + def.m_sPassword;
			sArgument += ("\"%LOGFILE=" + m_sLogFileName + "\"");
			sArgument += ("%CONNECTION_TIMEOUT=" + SlpApp.theApp.theSetup.m_GeneralSettings.m_nCommunicationTimeout.ToString());
			sArgument += ("%ANSWERCHECK_TIMEOUT=" + SlpApp.theApp.theSetup.m_GeneralSettings.m_nAnswerFileCheckTimeout.ToString());

			return sArgument;
		}

		/// <summary>
		/// Get Iz-7000 driver argument2 : MASTER_TYPE
		/// </summary>
		/// <param name="nOperation"></param>
		/// <param name="tableId"></param>
		/// <returns></returns>
		private string GetDriversMasterType(SlpScaleOp nOperation, int tableId)
		{
			string sValue = "";

			// For SendNonDb only the datetime table is mapped, and other tables return an empty
			// string without setting an error. The caller uppercases the value into the -f switch.
			if (nOperation == SlpScaleOp.slpScaleOpSendNonDb)
			{
				if (tableId == (int) SlpDataTableId.slpTableDatetime)
				{
					sValue = "datetime";
				}
			}
			else
			{
				if (tableId == (int)SlpDataTableId.slpTableMaster)
				{
					sValue = "item";
				}
				else if (tableId == (int) SlpDataTableId.slpTableMaster2)
				{
					sValue = "manufact";
				}
				else if (tableId == (int)SlpDataTableId.slpTableMaster3 || tableId == (int)SlpDataTableId.IzBlendData)
				{
					// Two table ids share one type. Example: Master3 and IzBlendData both produce
					// -fBLEND.
					sValue = "blend";
				}
				else if (tableId == (int)SlpDataTableId.slpTableTare)
				{
					sValue = "tare";
				}
				else if (tableId == (int)SlpDataTableId.slpTableOperator)
				{
					sValue = "op";
				}
				else if (tableId == (int) SlpDataTableId.slpTableUserDefined1)
				{
					sValue = "free1";
				}
				else if (tableId == (int)SlpDataTableId.slpTableUserDefined2)
				{
					sValue = "free2";
				}
				else if (tableId == (int)SlpDataTableId.slpTableUserDefined3)
				{
					sValue = "free3";
				}
				else if (tableId == (int)SlpDataTableId.slpTableUserDefined4)
				{
					sValue = "free4";
				}
				else if (tableId == (int)SlpDataTableId.slpTableUserDefined5)
				{
					sValue = "free5";
				}
				else if (tableId == (int)SlpDataTableId.slpTableIzInstructions || tableId == (int)SlpDataTableId.IzInstructionData)
				{
					sValue = "inst";
				}
				else if (tableId == (int)SlpDataTableId.slpTableTransactionProdImport)
				{
					sValue = "tran";
				}
				else if (tableId == (int)SlpDataTableId.slpTableFormat)
				{
					sValue = "format";
				}
				else if (tableId == (int)SlpDataTableId.slpTableLogo)
				{
					sValue = "logo";
				}
				else
				{
					// An unmapped table returns an empty type and marks the command result
					// ErrorOnSlp.
					m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
				}
			}

			return sValue;
		}

		/// <summary>
		/// Get driver argument2 : DRIVER_OPERATION_CMD
		/// </summary>
		/// <param name="operation"></param>
		/// <returns></returns>
		private string GetDriverOperationCmd(SlpScaleOp operation)
		{
			// Maps the operation to the driver's switch letter. Any other operation returns an
			// empty string, leaving a bare dash in the arguments. Example: a Delete of the master
			// table gives -d -fITEM.
			string sValue = "";

			if (operation == SlpScaleOp.slpScaleOpSend || operation == SlpScaleOp.slpScaleOpSendNonDb)
			{
				sValue = "u";
			}
			else if (operation == SlpScaleOp.slpScaleOpDelete)
			{
				sValue = "d";
			}
			else if (operation == SlpScaleOp.slpScaleOpReceiveTransToProd)	//for SlpTransImport
			{
				sValue = "v";
			}

			return sValue;
		}
		#endregion
	}
}
