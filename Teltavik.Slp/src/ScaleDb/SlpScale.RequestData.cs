/*
 * Builds the outgoing byte payloads a scale command needs and picks the next queued command to
 * request. Each builder resolves the command's database and server table, wraps the caller's
 * buffer in an SlpCommsSerialize stream, and has the table's client table write into it; the
 * stream's DataSize becomes the returned nDataSize. Send builders move a cursor (a code string, a
 * key list or a record number) forward until one record is written, or the cursor passes the
 * command's end value. The GetReqMsgData* methods scan m_aCmdQueue under a lock, mark commands
 * they cannot start as Finished, and store the started one in m_ActiveCmd after OnStartCmd.
 * Exceptions inside the builders are logged and turned into a false result.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Data;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Net.Sockets;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System.Data.SqlTypes;

namespace Teltavik.Slp.ScaleDb
{
	public abstract partial class SlpScale
	{
		/// <summary>
		/// Get send data for Teltavik Net4 scales
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="sSendCode"></param>
		/// <param name="nMsgNo"></param>
		/// <param name="aBuffer"></param>
		/// <param name="nDataSize"></param>
		/// <param name="nPackCount"></param>
		/// <returns></returns>
        public bool GetCommandSendDataNet4( SlpScaleCmd cmd, ref string sSendCode, out int nMsgNo,
									ref byte[] aBuffer, out int nDataSize, int nPackCount )
		{
            // bOk also ends the send loop below: the loop stops once a record has been written
            // into the stream.
            bool bOk = false;
            nDataSize = 0;
            nMsgNo = 0;
            // Reset on every call, so the count covers only this packet; only a non-serial delete
            // sets it again.
            this.m_nNet4NoSerialSendCount = 0;
            // Non-database operations are not built on this Net4 path; the caller gets false with
            // nDataSize and nMsgNo both 0.
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb)
			{
                return false;
            }

            SlpDb dataBase = GetDatabase(cmd);
            if (dataBase == null)
            {
                return false;
            }

            SlpDbServerTable serverTable = dataBase.GetServerTable(cmd.m_nTableId);
            if (serverTable == null)
            {
                return false;
            }
            try
            {
                // The stream writes into the caller's own buffer, and aBuffer.Length is its
                // capacity; outStream.DataSize afterwards is the number of bytes written.
                SlpCommsSerialize outStream = 
					new SlpCommsSerialize(aBuffer, aBuffer.Length, false, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteProd)
                {
                    // A serial delete writes one request starting at sSendCode; nPackCount == 0
                    // marks the first packet of the command.
                    if (cmd.m_bIsSerial)
                    {
                        bOk = serverTable.m_clientTable.GetScaleDeleteDataNet4(outStream, sSendCode, nPackCount == 0, out nMsgNo);
                    }
                    else
                    {
                        // A non-serial delete takes explicit keys from cmd.m_Tag and writes each
                        // one into the same stream, passing true only for the first. bOk and
                        // sSendCode reflect only the last key. For example, keys "10" and "25"
                        // give two entries, sSendCode "25" and a count of 2. If m_Tag is not an
                        // ArrayList, nothing is written and false is returned.
                        if (cmd.m_Tag != null && cmd.m_Tag is ArrayList)
                        {
                            ArrayList alKeyValue = (ArrayList)cmd.m_Tag;
                            string key = string.Empty;
                            for (int i = 0; i < alKeyValue.Count; i++)
                            {
                                key = alKeyValue[i].ToString();
                                bOk = serverTable.m_clientTable.GetScaleDeleteDataNet4(outStream, key, i == 0, out nMsgNo);
                                sSendCode = key;
                            }
                            this.m_nNet4NoSerialSendCount = alKeyValue.Count;
                        }
                    }

                    nDataSize = outStream.DataSize;
                    return bOk;
                }

                // Field ids go out once, at the head of the first packet of a plain send; later
                // packets and other operations skip them.
                if (nPackCount == 0 && cmd.m_nOp == SlpScaleOp.slpScaleOpSend)
                {
                    serverTable.m_clientTable.GetSendFieldsIdNet4(outStream, cmd);
                }
                // String.CompareTo uses a culture-sensitive comparison, so the cursor and
                // m_sEndCode are ordered by the current culture. The loop runs until a row is
                // written or the cursor passes the end code.
                while (!bOk && sSendCode.CompareTo(cmd.m_sEndCode) <= 0)
                {
                    string sSaveSendCode;
                    // GetSendRow may move sSendCode; sSaveSendCode holds the value the cursor is
                    // set back to if this row cannot be written.
                    DataRow dataRow = GetSendRow(ref sSendCode, cmd, serverTable, out sSaveSendCode);
                    // With no row left, the method returns false and nDataSize stays 0, even if
                    // field ids were already written.
                    if (dataRow == null)
                    {
                        return false;
                    }

                    if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend)
                    {
                        bOk = serverTable.m_clientTable.GetScaleSendDataNet4(outStream, dataRow, m_nId, out nMsgNo);
                    }
                    else
                    {
                        bOk = serverTable.m_clientTable.GetScaleOtherDataNet4(outStream, dataRow, sSendCode, cmd, m_nId, out nMsgNo);
                    }
                    // A row that was not written sends the cursor back to sSaveSendCode before the
                    // next pass of the loop.
                    if (!bOk)
                    {
                        sSendCode = sSaveSendCode;
                    }
                }
                nDataSize = outStream.DataSize;
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                return false;
            }
            return bOk;
		}

        /// <summary>
        /// Key-list form of the Net4 send builder, for tables addressed by multi-part keys; it
        /// follows the same steps as the string-code form but moves a key list instead of a code.
        /// </summary>
        public bool GetCommandSendDataNet4(SlpScaleCmd cmd, ArrayList aSendKeyValues, out int nMsgNo,
		                                    ref byte[] aBuffer, out int nDataSize, int nPackCount)
		{
			bool bOk = false;
            nDataSize = 0;
            nMsgNo = 0;
            this.m_nNet4NoSerialSendCount = 0;
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb)
			{
				return false;
			}

            SlpDb dataBase = GetDatabase( cmd );
			if( dataBase == null )
			{
				return false;
			}

			SlpDbServerTable serverTable = dataBase.GetServerTable( cmd.m_nTableId );
			if( serverTable == null )
			{
				return false;
			}
			try
			{
				SlpCommsSerialize outStream = 
					new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
				if( cmd.m_nOp == SlpScaleOp.slpScaleOpDelete || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteProd )
                {
                    if (cmd.m_bIsSerial)
                    {
                        // A serial delete passes the whole current key list to the client table;
                        // nPackCount == 0 marks the first packet.
                        bOk = serverTable.m_clientTable.GetScaleDeleteDataNet4(outStream, aSendKeyValues, nPackCount == 0, out nMsgNo);
                    }
                    else
                    {
                        if (cmd.m_Tag != null && cmd.m_Tag is ArrayList)
                        {
                            ArrayList alKeyValue = (ArrayList)cmd.m_Tag;
                            ArrayList values = new ArrayList();
                            for (int i = 0; i < alKeyValue.Count; i++)
                             {
                                 // Each tag entry is a comma-separated key split into its parts;
                                 // for example "3,7" becomes the list "3","7", which is written as
                                 // one delete entry.
                                 values = new ArrayList(alKeyValue[i].ToString().Split( new char[]{','}));
                                bOk = serverTable.m_clientTable.GetScaleDeleteDataNet4(outStream, values, i == 0, out nMsgNo);
                                aSendKeyValues = values;
                             }
                            this.m_nNet4NoSerialSendCount = alKeyValue.Count;
                        }
                    }
					nDataSize = outStream.DataSize;
					return bOk;
				}

				if( nPackCount == 0 && cmd.m_nOp == SlpScaleOp.slpScaleOpSend )
				{
					serverTable.m_clientTable.GetSendFieldsIdNet4( outStream, cmd );
				}
                // CompareKeyArrayItem orders the key lists by the rules of this table; the loop
                // runs while the cursor is at or before cmd.m_aEndKeyValues and no row has been
                // written.
                while (!bOk && CompareKeyArrayItem(cmd.m_nTableId, aSendKeyValues, cmd.m_aEndKeyValues) <= 0)
                {
					ArrayList aSaveSendKeyValues;
                    // aSaveSendKeyValues is the key list the cursor goes back to if the returned
                    // row cannot be written.
                    DataRow dataRow = GetSendRow(aSendKeyValues, cmd, serverTable, out aSaveSendKeyValues);
                    if (dataRow == null)
                    {
                        return false;
                    }

                    if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend)
                    {
                        bOk = serverTable.m_clientTable.GetScaleSendDataNet4(outStream, dataRow, m_nId, out nMsgNo);
                    }
                    else
                    {
                        bOk = serverTable.m_clientTable.GetScaleOtherDataNet4(outStream, dataRow, aSendKeyValues, cmd, m_nId, out nMsgNo);
                    }
                    if (!bOk)
                    {
                        // Set the cursor back so the next call starts again from the saved key
                        // list.
                        aSendKeyValues = aSaveSendKeyValues;
                    }
                }
                nDataSize = outStream.DataSize;
			}
			catch( Exception e )
			{
				SlpApp.theApp.m_EventLog.LogException( e );
				return false;
			}
			return bOk;
		}

		/// <summary>
		/// Get send data for Teltavik Iz scales
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="nSendRecNo"></param>
		/// <param name="aBuffer"></param>
		/// <param name="nDataSize"></param>
		/// <param name="nPackCount"></param>
		/// <returns></returns>
		public bool GetCommandSendDataIz( SlpScaleCmd cmd, ref long nSendRecNo,
											ref byte[] aBuffer, out int nDataSize, int nPackCount )
		{
			bool bOk = false;
			nDataSize = 0;
            // The Iz path builds non-database sends through GetNonDbSendData; it has no
            // message-number output, so a local value is passed in and dropped.
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb)
            {
                int nMsgNo = 0;
                return GetNonDbSendData(cmd, ref nSendRecNo, out nMsgNo, aBuffer, out nDataSize);
            }
			SlpDb dataBase = GetDatabase( cmd );
			if( dataBase == null )
			{
				return false;
			}

			SlpDbServerTable serverTable = dataBase.GetServerTable( cmd.m_nTableId );
			if( serverTable == null )
			{
				return false;
			}
			try
			{
				SlpCommsSerialize outStream = 
					new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
				if( cmd.m_nOp == SlpScaleOp.slpScaleOpDelete || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteProd )
                {
                    // For tables 164 and 538 the delete is always built with record number 0,
                    // whatever the cursor holds.
                    if (cmd.m_nTableId == 164 || cmd.m_nTableId == 538)
                    {
                        nSendRecNo = 0;
                    }

					// The scale definition is cast to SlpStreamScaleDef; if it is another type,
					// the cast throws, the exception is logged and false is returned.
					bOk = serverTable.m_clientTable.GetScaleDeleteDataIz(outStream, (int)nSendRecNo, ((SlpStreamScaleDef)m_ScaleDef).m_ScaleSpecification);
					nDataSize = outStream.DataSize;
					return bOk;
				}

                // Passed on only for table 155, both to the header writer and to the record
                // writer.
                int nTopBlendNum = 99;
				if( nPackCount == 0 && cmd.m_nOp == SlpScaleOp.slpScaleOpSend )
                {
					if( cmd.m_nTableId == 155 )
                    {
						serverTable.m_clientTable.GetSendFieldsIdIz(outStream, cmd, ((SlpStreamScaleDef)m_ScaleDef).m_ScaleSpecification, nTopBlendNum);
					}
                    else
                    {
						serverTable.m_clientTable.GetSendFieldsIdIz(outStream, cmd, ((SlpStreamScaleDef)m_ScaleDef).m_ScaleSpecification);
					}
                }
				// Record numbers run up to and including cmd.m_nEndRecNo.
				while( !bOk && nSendRecNo <= cmd.m_nEndRecNo )
                {
                    DataRow dataRow = null;

                    // GetSendRow takes the cursor by reference and may move it to the record it
                    // returns.
                    dataRow = GetSendRow(ref nSendRecNo, cmd, serverTable);
                    if (dataRow == null)
                    {
                        return false;
                    }

					if( cmd.m_nOp == SlpScaleOp.slpScaleOpSend )
					{
                        // For table 155, the rows of table 538 that match this record number,
                        // found by the columns BlendNo and OrderNo, are written together with the
                        // main row.
                        if (cmd.m_nTableId == 155)
                        {
                            // check blend table and update blend number

                            DataRow[] blendRow = null;
                            SlpDbServerTable childTable = dataBase.GetServerTable(538);
                            DataTable childDataTable = childTable.GetDataTable();
                            if (childTable != null) blendRow = childTable.FindRows(childDataTable, nSendRecNo, new List<string> { "BlendNo", "OrderNo" });

							bOk = serverTable.m_clientTable.GetScaleSendDataIz(outStream, dataRow, blendRow, nSendRecNo, ((SlpStreamScaleDef)m_ScaleDef).m_ScaleSpecification, nTopBlendNum);
                        }
                        else if (cmd.m_nTableId == 164)
                        {
                            // check blend table and update blend number

                            DataRow[] blendRow = null;
                            SlpDbServerTable childTable = dataBase.GetServerTable(539);
                            DataTable childDataTable = childTable.GetDataTable();
                            // For table 164, the record is written by the client table of table
                            // 539 from its matching rows only; dataRow itself is not passed.
                            if (childTable != null) blendRow = childTable.FindRows(childDataTable, nSendRecNo);

							bOk = childTable.m_clientTable.GetScaleSendDataIz(outStream, blendRow, nSendRecNo, ((SlpStreamScaleDef)m_ScaleDef).m_ScaleSpecification);
                        }
                        else
                        {
							bOk = serverTable.m_clientTable.GetScaleSendDataIz(outStream, dataRow, nSendRecNo, ((SlpStreamScaleDef)m_ScaleDef).m_ScaleSpecification);
                        }
					}
					else
					{
						// No other operation writes a record here, so the cursor moves past every
						// filtered record until it passes m_nEndRecNo or no row is found, and
						// false is returned.
						bOk = false;
					}
					if( !bOk )
					{
						// The search for the next record that passes the filter starts one past
						// the current record number.
						nSendRecNo = GetNextOkFilterRecNo( cmd, nSendRecNo +1 );
					}
                }
				nDataSize = outStream.DataSize;
            }
			catch( Exception e )
			{
				SlpApp.theApp.m_EventLog.LogException( e );
				return false;
			}
			return bOk;
		}

        /// <summary>
        /// Picks a row by the integer in column 0. On the first call it returns the row with the
        /// smallest value and stores that value in nRowNo; the table must not be empty, because
        /// Rows[0] is read. Later calls return the row with the smallest value strictly greater
        /// than nRowNo. For example, values 5, 2, 9 give 2, then 5, then 9. When no larger value
        /// exists, the method returns null and nRowNo becomes 0.
        /// </summary>
        DataRow GetSendRow(DataTable dataTable, ref int nRowNo, bool IsFirst )
        {
            int nRowCnt = dataTable.Rows.Count;
            DataRow dr = null;
            DataRow drWork = null;

            if (IsFirst)
            {
                dr = dataTable.Rows[0];
                nRowNo = (int)dr[0];
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    drWork = dataTable.Rows[i];
                    int nRecNo = (int)drWork[0];
                    if (nRowNo > nRecNo)
                    {
                        dr = drWork;
                        nRowNo = (int)dr[0];
                    }
                }
            }
            else
            {
                int nKey = 0;
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    drWork = dataTable.Rows[i];
                    if ((int)drWork[0] > nRowNo)
                    {
                        // nKey of 0 means no candidate yet, so only positive keys take part in the
                        // search for the next row.
                        if (nKey <= 0)
                        {
                            nKey = (int)drWork[0];
                            dr = drWork;
                        }
                        else if (nKey > 0 && (int)drWork[0] < nKey)
                        {
                            nKey = (int)drWork[0];
                            dr = drWork;
                        }
                    }
                }
                nRowNo = nKey;
            }

            return dr;
        }

		/// <summary>
		/// True for the five listed models; the caller uses it to size a scratch buffer.
		/// </summary>
		bool IsNet4Scale()
		{
			if( m_nModel == SlpScaleModel.WMAI || m_nModel == SlpScaleModel.UNI9 || 
				m_nModel == SlpScaleModel.UNI8 || m_nModel == SlpScaleModel.UNI10 || 
                m_nModel == SlpScaleModel.WMMICRO )
			{
				return true;
            }
            return false;
		}

		/// <summary>
		/// Checks support by building the request for cmd into a scratch buffer and returning the
		/// client table's result; the buffer and message number are then dropped. The buffer is 999
		/// bytes for Net4 models and 24 bytes otherwise.
		/// </summary>
		public bool IsDeleteProdCmdSupported( SlpScaleCmd cmd )
		{
			int nMsgNo;
			bool bOk = false;
			SlpDb dataBase = GetDatabase( cmd );
			if( dataBase == null )
			{
				return false;
			}

			SlpDbServerTable serverTable = dataBase.GetServerTable( cmd.m_nTableId );
			if( serverTable == null )
			{
				return false;
			}
			try
			{
				byte[] aBuffer;
				if( IsNet4Scale() )
				{
					aBuffer = new byte[999];
				}
				else
				{
					aBuffer = new byte[ 24 ];
				}
				SlpCommsSerialize outStream = 
					new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
				bOk = serverTable.m_clientTable.GetCommandRequestData( outStream, cmd, out nMsgNo );
			}
			catch( Exception e )
			{
				SlpApp.theApp.m_EventLog.LogException( e );
				return false;
			}
			return bOk;
		}

		/// <summary>
		/// Scans the queue from the first unfinished command. A receive command whose request
		/// builds is started and becomes m_ActiveCmd, and true is returned. If its request fails,
		/// it is marked Finished and the scan moves on. A delete-product command that is not
		/// supported is also marked Finished. A supported one ends the scan with false but leaves
		/// it in cmd. Any other command stops the scan with cmd null.
		/// </summary>
		public bool GetReqMsgData( byte[] aRequestData, out int nMsgNo, out int nDataSize,
											out SlpScaleCmd cmd )
		{
			bool bOk = false;
			int nCmdIdx = 0;
			cmd = null;
			nMsgNo = 0;
			nDataSize = 0;
			// Cleared at the start of every call, whether a command is found or not.
			m_CurrentCmd = null;

			nCmdIdx = GetNextCommandIdx();
			if( nCmdIdx == -1 )
			{
				return false;
			}

			while( cmd == null && nCmdIdx != -1 )
			{
				// The lock is taken once per command; GetNextCommandIdx locks the same object
				// inside it, which Monitor allows for the same thread.
				lock( m_aCmdQueue )
				{
					cmd = (SlpScaleCmd)m_aCmdQueue[ nCmdIdx ];
					if( cmd.IsReceiveCmd )
					{
						bOk = GetCommandRequestData( cmd, out nMsgNo, aRequestData, out nDataSize );
						if( bOk )
						{
							OnStartCmd( cmd );
							m_ActiveCmd = cmd;
                            break;
						}
						else
						{
							cmd.m_nStatus = SlpScaleCmdStatus.Finished;
							nCmdIdx = GetNextCommandIdx();
							cmd = null;
						}
					}
					else if( cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteProd )
					{
						if( !IsDeleteProdCmdSupported( cmd ) )
						{
							cmd.m_nStatus = SlpScaleCmdStatus.Finished;
							nCmdIdx = GetNextCommandIdx();
							cmd = null;
						}
					}
					else
					{
						nCmdIdx = -1;
						cmd = null;
					}
				}
			}
			if( cmd == null )
			{
				return false;
			}
			return bOk;
		}

		/// <summary>
		/// Same scan as GetReqMsgData, but receive requests are built with the Net4 builder, which
		/// may also rewrite local tables 150 and 170 first.
		/// </summary>
		public bool	GetReqMsgDataNet4( byte[] aRequestData, out int nMsgNo, out int nDataSize, 
			out SlpScaleCmd cmd )
		{
			bool bOk = false;
			int nCmdIdx = 0;
			cmd = null;
			nMsgNo = 0;
			nDataSize = 0;
			m_CurrentCmd = null;

			nCmdIdx = GetNextCommandIdx();
			if( nCmdIdx == -1 )
			{
				return false;
			}

			while( cmd == null && nCmdIdx != -1 )
			{
				lock( m_aCmdQueue )
				{
					cmd = (SlpScaleCmd)m_aCmdQueue[ nCmdIdx ];
					if( cmd.IsReceiveCmd )
					{
						bOk = GetCommandRequestDataNet4( cmd, out nMsgNo, aRequestData, out nDataSize );
						if( bOk )
						{
							OnStartCmd( cmd );
							m_ActiveCmd = cmd;
                            break;
						}
						else
						{
							cmd.m_nStatus = SlpScaleCmdStatus.Finished;
							nCmdIdx = GetNextCommandIdx();
							cmd = null;
						}
					}
					else if( cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteProd )
					{
						if( !IsDeleteProdCmdSupported( cmd ) )
						{
							cmd.m_nStatus = SlpScaleCmdStatus.Finished;
							nCmdIdx = GetNextCommandIdx();
							cmd = null;
						}
					}
					else
					{
						nCmdIdx = -1;
						cmd = null;
					}
				}
			}
			if( cmd == null )
			{
				return false;
			}
			return bOk;
		}

        /// <summary>
        /// Only a receive command that is also a product-data command with the ReceiveTransToProd
        /// operation is requested. The first command that does not match is marked Finished and
        /// ends the scan with false. If a matching command fails to build, cmd stays set and false
        /// is returned.
        /// </summary>
        public bool GetReqMsgDataIz(byte[] aRequestData, out int nDataSize, out SlpScaleCmd cmd)
        {
            bool bOk = false;
            int nCmdIdx = 0;
            cmd = null;
            nDataSize = 0;
            m_CurrentCmd = null;

            nCmdIdx = GetNextCommandIdx();
            if (nCmdIdx == -1)
            {
                return false;
            }

            while (cmd == null && nCmdIdx != -1)
            {
                lock (m_aCmdQueue)
                {
                    cmd = (SlpScaleCmd)m_aCmdQueue[nCmdIdx];
                    if (cmd.IsReceiveCmd && cmd.IsProdDataCmd && cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveTransToProd)
                    {
                        bOk = GetCommandRequestDataIz(cmd, aRequestData, out nDataSize);
                        if (bOk)
                        {
                            OnStartCmd(cmd);
                            m_ActiveCmd = cmd;
                            break;
                        }
                    }
                    else
                    {
                        cmd.m_nStatus = SlpScaleCmdStatus.Finished;
					    nCmdIdx = -1;
					    cmd = null;
                    }
                }
            }
            if (cmd == null)
            {
                return false;
            }
            return bOk;
        }

		/// <summary>
		/// Returns the queue index of the first command that is not finished, or -1 for an empty or
		/// all-finished queue. The index is valid only while the queue is unchanged, so callers
		/// read the entry under a new lock.
		/// </summary>
		protected int	GetNextCommandIdx()
		{
			int nCmdIdx = -1;
			lock( m_aCmdQueue )
			{
				int	nCount = m_aCmdQueue.Count;
				int i = 0;
				bool bIsFound = false;
				nCmdIdx = -1;
				while( !bIsFound && i < nCount )
				{
					SlpScaleCmd cmd = (SlpScaleCmd)m_aCmdQueue[ i ];
					if( !cmd.IsFinished )
					{
						nCmdIdx = i;
						bIsFound = true;
					}
					i++;
				}
			}
			return nCmdIdx;
		}

		/// <summary>
		/// Returns the first unfinished command, or null; the queue is locked twice, so it may
		/// change between the search and the read.
		/// </summary>
		protected SlpScaleCmd GetNextCommand()
		{
			int nIdx = GetNextCommandIdx();
			if( nIdx == -1 )
			{
				return null;
			}
			SlpScaleCmd cmd = null;
			lock( m_aCmdQueue )
			{
				cmd = (SlpScaleCmd)m_aCmdQueue[ nIdx ];
			}
			return cmd;
		}

		public bool GetCommandRequestData( SlpScaleCmd cmd, 
				out int nMsgNo, byte[] aBuffer, out int nDataSize )
		{
			bool bOk = false;
			nDataSize = 0;
			nMsgNo = 0;

			// Non-database receives are built by GetNonDbRequestData and skip the database lookup.
			if( cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb )
			{
				return GetNonDbRequestData( cmd, out nMsgNo, aBuffer, out nDataSize );
			}

			SlpDb dataBase = GetDatabase( cmd );
			if( dataBase == null )
			{
				return false;
			}

			SlpDbServerTable serverTable = dataBase.GetServerTable( cmd.m_nTableId );
			if( serverTable == null )
			{
				return false;
			}
			try
			{
				SlpCommsSerialize outStream = 
					new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
				bOk = serverTable.m_clientTable.GetCommandRequestData( outStream, cmd, out nMsgNo );
				nDataSize = outStream.DataSize;
			}
			catch( Exception e )
			{
				SlpApp.theApp.m_EventLog.LogException( e );
				return false;
			}
			return bOk;
		}

		public bool GetCommandRequestDataNet4( SlpScaleCmd cmd, out int nMsgNo, 
											byte[] aBuffer, out int nDataSize )
		{
			bool bOk = false;
			nDataSize = 0;
			nMsgNo = 0;

			if( cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb )
			{
				return GetNonDbRequestData( cmd, out nMsgNo, aBuffer, out nDataSize );
			}

			SlpDb dataBase = GetDatabase( cmd );
			if( dataBase == null )
			{
				return false;
			}

			SlpDbServerTable serverTable = dataBase.GetServerTable( cmd.m_nTableId );
			if( serverTable == null )
			{
				return false;
			}
			try
			{
				// doing extra process for Keyboard and label layout
				SlpCommsSerialize outStream = null;
				// For table 150, this keyboard's rows are first copied out of child tables 1 and
				// 2. The keyboard's data and child rows are then deleted, and the copies are added
				// back as new rows. Copy() comes before Select so the selected rows are still
				// readable after the delete. The selection has to happen before the delete, or the
				// rows would be gone.
				if( cmd.m_nTableId == 150 )
				{
					DataTable keyLayDt = ((SlpDbServerTable)serverTable.m_aChildTables[1]).GetDataTable();
					DataRow[] aKeyLayRow = keyLayDt.Copy().Select(string.Format("KeyboardNo = {0}", m_nKeyboardId.ToString(), "KeyID"));
					
					DataTable layMstDt = ((SlpDbServerTable)serverTable.m_aChildTables[2]).GetDataTable();
					DataRow[] aLayMstRow = layMstDt.Copy().Select(string.Format("KeyboardNo = {0}", m_nKeyboardId.ToString(), "KeyLocation, LayoutKeyId"));
					
					// The keyboard number is passed as both ends of the delete range, so only this
					// keyboard is removed.
					serverTable.Delete("System", null, m_nKeyboardId, m_nKeyboardId);
					bool dummy = true;
					serverTable.DeleteChildRows(m_nKeyboardId, ref dummy);

					if( aKeyLayRow.Length > 0 )
					{
						foreach( DataRow keyLayRow in aKeyLayRow )
						{
							DataRow newRow = keyLayDt.NewRow();
							serverTable.CopyRowDataByName(newRow, keyLayRow);
							
							keyLayDt.Rows.Add(newRow);
						}
					}
					if( aLayMstRow.Length > 0 )
					{
						foreach( DataRow layMstRow in aLayMstRow )
						{
							DataRow newRow = layMstDt.NewRow();
							serverTable.CopyRowDataByName(newRow, layMstRow);
							
							layMstDt.Rows.Add(newRow);
						}
					}
				}
				else if( cmd.m_nTableId == 170 )
				{
					// cleanup child table ( need cleanup child contents table before delete campaign master table
					serverTable.Delete("System", null, 1, 999999);
					((SlpDbServerTable)serverTable.m_aChildTables[0]).Delete("System", null, 1, 999999);
				}
				// The stream is built only after any table rewrite above, so the request is
				// written from the current table state.
				outStream = new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
				bOk = serverTable.m_clientTable.GetCommandRequestData( outStream, cmd, out nMsgNo );
				nDataSize = outStream.DataSize;
			}
			catch( Exception e )
			{ 
				SlpApp.theApp.m_EventLog.LogException( e );
				return false;
			}
			return bOk;
		}

        public bool GetNextCommandRequestDataNet4(SlpScaleCmd cmd, out int nMsgNo,
											byte[] aBuffer, out int nDataSize, string sDesc)
        {
            bool bOk = false;
            nDataSize = 0;
			nMsgNo = 0;

			SlpDb dataBase = GetDatabase( cmd );
			if( dataBase == null )
			{
				return false;
			}

			SlpDbServerTable serverTable = dataBase.GetServerTable( cmd.m_nTableId );
			if( serverTable == null )
			{
				return false;
			}
			try
			{
				SlpCommsSerialize outStream = 
					new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
                // sDesc is passed through to the client table with the command, which builds the
                // follow-up request.
                bOk = serverTable.m_clientTable.GetNextCommandRequestNet4(outStream, cmd, out nMsgNo, sDesc);
				nDataSize = outStream.DataSize;
			}
			catch( Exception e )
			{ 
				SlpApp.theApp.m_EventLog.LogException( e );
				return false;
			}
			return bOk;
		}

		/// <summary>
		/// create request data
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="nMsgNo"></param>
		/// <param name="aBuffer"></param>
		/// <param name="nDataSize"></param>
		/// <returns></returns>
        public bool GetNextCommandRequestDataForBackupNet4(SlpScaleCmd cmd, int nMsgNo,
											byte[] aBuffer, out int nDataSize, string sDesc)
        {
            bool bOk = false;
            nDataSize = 0;
			int nTableId = 0;
            
			// m_aNet4ReqMsgNos and m_aDataTableIds are parallel arrays: the first message number
			// equal to nMsgNo picks the table id at the same index. If none matches, nTableId
			// stays 0 and GetServerTable(0) decides whether a table exists.
			for( int i=0; i < SlpScaleBackup.m_aNet4ReqMsgNos.Length; ++i )
			{
				if( SlpScaleBackup.m_aNet4ReqMsgNos[i] == nMsgNo )
				{
                    nTableId = SlpScaleBackup.m_aDataTableIds[i];
					break;
				}
            }

            // new Nutrition For 2018 USA, selecting the right table Id from backup correction table
            if (SlpScaleBackup.m_aDataTableIds[m_nSendRecNo] == 105 &&
               SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.USA &&
               SlpUtils.GetSetting(SlpSettingId.EnableNutritionUSAFor2018) == true)
            {
                // The override looks up m_aDataTableIds at m_nSendRecNo, not at the matched index.
                // It applies when that entry is 105, the country is USA and the 2018 setting is
                // on.
                nTableId = 171;
            }

            // new Nutrition For 2019 CANADA, selecting the right table Id from backup correction table
            if (SlpScaleBackup.m_aDataTableIds[m_nSendRecNo] == 105 &&
               SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada &&
               SlpUtils.GetSetting(SlpSettingId.EnableNutritionCANADAFor2019) == true)
            {
                // Same override for Canada with the 2019 setting; both checks give the same table
                // id.
                nTableId = 171;
            }

			SlpDb dataBase = GetDatabase( cmd );
			if( dataBase == null )
			{
				return false;
			}

			SlpDbServerTable serverTable = dataBase.GetServerTable( nTableId );
			if( serverTable == null )
			{
				return false;
			}
			try
			{
				SlpCommsSerialize outStream = 
					new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
                bOk = serverTable.m_clientTable.GetNextCommandRequestNet4(outStream, cmd, out nMsgNo, sDesc);
				nDataSize = outStream.DataSize;
			}
			catch( Exception e )
			{
				SlpApp.theApp.m_EventLog.LogException( e );
				return false;
			}
			return bOk;
		}

        /// <summary>
        /// create request meat cut item
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="nMsgNo"></param>
        /// <param name="aBuffer"></param>
        /// <param name="nDataSize"></param>
        /// <returns></returns>
        public virtual bool GetNextCommandRequestDataForMeatCutItem(SlpScaleCmd cmd, int nMsgNo, byte[] aBuffer, out int nDataSize, string sDesc)
        {
            // The base class builds no meat-cut request and returns false with nDataSize 0; the
            // method is virtual so subclasses can supply one.
            nDataSize = 0;
            return false;
        }


        /// <summary>
        /// create request data for binary request
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="nNextRecNo"></param>
        /// <param name="nMsgNo"></param>
        /// <param name="aBuffer"></param>
        /// <param name="nDataSize"></param>
        /// <returns></returns>
        public bool GetCommandRequestDataNet4Bin(SlpScaleCmd cmd, int nNextRecNo, out int nMsgNo,
											byte[] aBuffer, out int nDataSize)
        {
            bool bOk = false;
            nDataSize = 0;
			nMsgNo = 0;

			if( cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb )
			{
				return GetNonDbRequestData( cmd, out nMsgNo, aBuffer, out nDataSize );
			}

			SlpDb dataBase = GetDatabase( cmd );
			if( dataBase == null )
			{
				return false;
			}

			SlpDbServerTable serverTable = dataBase.GetServerTable( cmd.m_nTableId );
			if( serverTable == null )
			{
				return false;
			}
			try
			{
				SlpCommsSerialize outStream = 
					new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion );
                // nNextRecNo tells the client table which record to ask for in this binary
                // request.
                bOk = serverTable.m_clientTable.GetCommandRequestData(outStream, nNextRecNo, cmd, out nMsgNo);
				nDataSize = outStream.DataSize;
			}
			catch( Exception e )
			{
				SlpApp.theApp.m_EventLog.LogException( e );
				return false;
			}
			return bOk;
		}

        /// <summary>
        /// create request data for binary request
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="nNextRecNo"></param>
        /// <param name="nMsgNo"></param>
        /// <param name="aBuffer"></param>
        /// <param name="nDataSize"></param>
        /// <returns></returns>
        public bool GetCommandRequestDataForBackupNet4Bin(SlpScaleCmd cmd, int nNextRecNo,
                                            int nMsgNo, byte[] aBuffer, out int nDataSize)
        {
            bool bOk = false;
            nDataSize = 0;
            int nTableId = 0;
            // Same message-to-table mapping as the backup request, with three model exceptions.
            // Message 36 on UNI8 uses entry 96 of m_aDataTableIds, 36 on UNI10 uses entry 97, and
            // 30 on WMMICRO uses entry 98. These apply only when the message number is found in
            // the array.
            for (int i = 0; i < SlpScaleBackup.m_aNet4ReqMsgNos.Length; ++i)
            {
                if (SlpScaleBackup.m_aNet4ReqMsgNos[i] == nMsgNo)
                {
                    if (nMsgNo == 36 && m_ScaleDef.m_nModel == SlpScaleModel.UNI8)
                    {
                        nTableId = SlpScaleBackup.m_aDataTableIds[96];
                        break;
                    }
                    else if (nMsgNo == 36 && m_ScaleDef.m_nModel == SlpScaleModel.UNI10)
                    {
                        nTableId = SlpScaleBackup.m_aDataTableIds[97];
                        break;
                    }
					else if( nMsgNo == 30 && m_ScaleDef.m_nModel == SlpScaleModel.WMMICRO )
					{
						nTableId = SlpScaleBackup.m_aDataTableIds[98];
						break;
					}
					else
                    {
                        nTableId = SlpScaleBackup.m_aDataTableIds[i];
                        break;
                    }
                }
            }

            SlpDb dataBase = GetDatabase(cmd);
            if (dataBase == null)
            {
                return false;
            }

            SlpDbServerTable serverTable = dataBase.GetServerTable(nTableId);
            if (serverTable == null)
            {
                return false;
            }
            try
            {
                SlpCommsSerialize outStream =
                    new SlpCommsSerialize(aBuffer, aBuffer.Length, false, this, serverTable, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                bOk = serverTable.m_clientTable.GetCommandRequestData(outStream, nNextRecNo, cmd, out nMsgNo);
                nDataSize = outStream.DataSize;
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException( e );
                return false;
            }
            return bOk;
        }

        /// <summary>
        /// Writes nothing into aBuffer and always returns true with nDataSize 0, so GetReqMsgDataIz
        /// starts any matching command with an empty request.
        /// </summary>
        public bool GetCommandRequestDataIz( SlpScaleCmd cmd, byte[] aBuffer, 
													out int nDataSize )
		{
			bool bOk = true;
			nDataSize = 0;
			return bOk;
		}

	}
}
