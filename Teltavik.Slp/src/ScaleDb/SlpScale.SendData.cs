/*
 * Selects the database rows to send to a scale and serializes them into an outgoing byte buffer.
 * Each GetCommandSendData variant works the same way, whether it is keyed by a numeric record
 * number, a string code or a list of key values. It resolves the database and server table from
 * the command, builds a SlpCommsSerialize over the caller's buffer, and then either writes delete
 * data at once or loops: it fetches a row through the matching GetSendRow overload, asks the
 * client table to serialize it, and on failure moves the cursor to the next candidate. GetSendRow
 * dispatches on the client table index to preset, cassette, label-specification, tray and plain
 * range lookups, and moves a ref cursor forward past the rows it skips. The preset ids and the key
 * cursors m_nSendKeyId and m_nSendEndKeyId are instance state shared by these methods.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;

using Teltavik.Slp;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.ScaleDb
{
	public abstract partial class SlpScale
	{
		/// <summary>
		/// Looks up one row of the first child table by its primary key: the cassette preset id,
		/// the requested record number and a fixed third key of 1. Returns null when the preset id
		/// is zero or negative or when no row matches. cmd is not used, and nSendRecNo is not
		/// changed here.
		/// </summary>
		public DataRow GetSendRowCassettePreset(
			ref long 		   nSendRecNo,
			SlpScaleCmd		   cmd,
			SlpDbServerTable   table)
		{
			if ( m_nCassettePresetId <= 0 )
				return null;

			// Rows.Find needs this child table to have a primary key of exactly three columns in
			// this order; otherwise it throws.
			DataTable	tblGrp	= ((SlpDbServerTable)table.m_aChildTables[0]).GetDataTable();
			object[]	keyValuesPreset = new object[] { m_nCassettePresetId,  nSendRecNo, 1/*Cassete*/ };

			return tblGrp.Rows.Find(keyValuesPreset);
		}

		/// <summary>
		/// Finds the lowest CassetteNo at or after nRecNo in the current cassette preset group,
		/// ignoring rows with a negative PrinterNo. Example: for cassettes 2, 4 and 7 with nRecNo
		/// 3, the row for 4 is returned.
		/// </summary>
		public DataRow GetNextRowCassettePreset(
			ref long 		nRecNo,
			SlpDbServerTable table)
		{
			DataTable tblGrp = ((SlpDbServerTable)table.m_aChildTables[0]).GetDataTable();
			// The filter is built from numbers only, so no quoting is needed.
			string filter = "GroupNo = " + m_nCassettePresetId.ToString() + " And CassetteNo >= " + nRecNo.ToString() + " And PrinterNo >= 0";
			string order = "CassetteNo ASC";
			DataRow [] rows = tblGrp.Select(filter, order);

			if ( rows.Length > 0 )
			{
				DataRow row = rows[0];
				// On a hit the cursor becomes the value in column index 1 of the returned row; on
				// a miss it is left unchanged and null is returned.
				nRecNo = Convert.ToInt64(row[1]);
				return rows[0];
			}
			return null;
		}

		/// <summary>
		/// Exact lookup with a two-part key (label-specification preset id, record number). Returns
		/// null when no preset id is set or nothing matches; cmd is unused and the cursor is not
		/// moved.
		/// </summary>
		public DataRow GetSendRowLabSpecPreset(
			ref long 		   nSendRecNo,
			SlpScaleCmd		   cmd,
			SlpDbServerTable   table)
		{
			if (m_nLabSpecPresetId <= 0)
				return null;


			DataTable tblGrp	 = ((SlpDbServerTable)table.m_aChildTables[0]).GetDataTable();
			object[]  keyValues  = new object[] { m_nLabSpecPresetId, nSendRecNo };

			return tblGrp.Rows.Find(keyValues);
		}


		/// <summary>
		/// Same search as GetNextRowCassettePreset, but over LabelSpecificationNo and with no
		/// PrinterNo condition.
		/// </summary>
		public DataRow GetNextRowLabSpecPreset(
			ref long 		nRecNo,
			SlpDbServerTable table)
		{
			DataTable tblGrp = ((SlpDbServerTable)table.m_aChildTables[0]).GetDataTable();
			string filter = "GroupNo = " + m_nLabSpecPresetId.ToString() + " And LabelSpecificationNo >= " + nRecNo.ToString();
			string order = "LabelSpecificationNo ASC";
			DataRow[] rows = tblGrp.Select(filter, order);

			if (rows.Length > 0)
			{
				DataRow row = rows[0];
				nRecNo = Convert.ToInt64(row[1]);
				return rows[0];
			}
			return null;
		}

		/// <summary>
		/// Returns every row whose KeyboardNo equals the given number, or an empty array when none
		/// match; there is no range, tag or active check.
		/// </summary>
		public DataRow[] GetSendRow(
			long						nSendRecNo,
			SlpDbServerTable table)
		{
			DataTable	tbl = table.GetDataTable();
			string		sFilter	= "KeyboardNo=" + nSendRecNo.ToString();
			DataRow[] aSelRows = tbl.Select(sFilter);
			return aSelRows;
		}

		/// <summary>
		/// Returns the first row in the key range from nSendRecNo to cmd.m_nEndRecNo whose column
		/// 1, as text, equals cmd.m_Tag as text. index receives that row's zero-based position
		/// within the range. Example: range tags "A", "B", "C" with tag "B" returns the second row,
		/// with index 1. A null tag or no match gives null and index 0.
		/// </summary>
		public DataRow GetSendRowIzBlendDataKey(
		    ref long			 nSendRecNo,
		    SlpScaleCmd          cmd,
			SlpDbServerTable     table,
			out int index)
		{
			index = 0;
			DataTable				tbl = table.GetDataTable();
			object[] keyValuesStart	= new object[] { nSendRecNo };
			object[] keyValuesEnd	= new object[] { cmd.m_nEndRecNo };
			if (cmd.m_Tag == null)
				return null;

			DataRow[] aSelRows = table.FindRows(tbl, keyValuesStart, keyValuesEnd);
			if (aSelRows.Length > 0)
			{
				// i starts at -1 and is incremented before the compare, so it always holds the
				// current row's position.
				int i = -1;
				foreach (DataRow row in aSelRows)
				{
					i++;
					string sTag = row[1].ToString();
					if (sTag == cmd.m_Tag.ToString())
					{
						index = i;
						return row;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the row to send for the cursor nSendRecNo, choosing the lookup by client table
		/// index, and moves the cursor past any rows it skips. Several indexes hand off to
		/// dedicated lookups and return directly. Tables 127 and 128 and the default range scan
		/// fall through to the final return. When nothing remains, these loops set the cursor to
		/// cmd.m_nEndRecNo + 1, so the callers' range loops stop.
		/// </summary>
		public DataRow GetSendRow(
			ref long 		   nSendRecNo,
			SlpScaleCmd		   cmd,
			SlpDbServerTable   table)
		{
			DataRow			row = null;				// Current send table record.
			DataTable		tbl = table.GetDataTable();
			
			if (table.m_clientTable.m_nTableIdx == 104 )
			{
				return GetSendRowPresetKey(ref nSendRecNo, cmd, table);
			}
			else if (table.m_clientTable.m_nTableIdx == 121)
			{
				return GetSendRowCategoryKey(ref nSendRecNo, cmd, table);
			}
			else if (table.m_clientTable.m_nTableIdx == 133)
			{
				return GetSendRowLookupDataKey(ref nSendRecNo, cmd, table);
			}
			else if (table.m_clientTable.m_nTableIdx == 145)
			{
				return GetSendRowWMNANOTray(ref nSendRecNo, cmd, table);
			}
			else if (table.m_clientTable.m_nTableIdx == 146)
			{
				return GetSendRowWMAITray(ref nSendRecNo, cmd, table);
			}
			else if (table.m_clientTable.m_nTableIdx == 101 && nSendRecNo == 9999)
			{
				return table.m_clientTable.GetSendRow(nSendRecNo, cmd, table);
			}
			else if (table.m_clientTable.m_nTableIdx == 127)
			{
				// With no cassette preset set, row stays null and table 127 yields null.
				if (m_nCassettePresetId > 0)
				{
					// The exact key is tried first. The highest record number is fetched only on a
					// miss, so after a hit nMaxRecordNo stays 0 and the loop below is skipped.
					row = GetSendRowCassettePreset(ref nSendRecNo, cmd, table);
					long nMaxRecordNo = 0;
					if (row == null)
					{
						nMaxRecordNo = table.m_clientTable.GetMaxRecordNo(m_nCassettePresetId, table);
					}
					// Each pass asks for the next cassette at or after the cursor. A miss sets the
					// cursor past the command's end. A hit whose column 2 equals 2 does the same
					// but keeps the row, so that row is returned with the cursor already beyond
					// the range.
					while (row == null && nSendRecNo <= nMaxRecordNo)
					{
						row = GetNextRowCassettePreset(ref nSendRecNo, table);
						if (row == null)
							nSendRecNo = cmd.m_nEndRecNo + 1;
						else if ( Convert.ToInt32(row[2]) == 2 )
							nSendRecNo = cmd.m_nEndRecNo + 1;
					}

					// When nothing was found and the cursor is past the preset's highest record
					// but still inside the command range, the row keyed (preset id, 1, 2) is used
					// instead and the range is closed. Example: max 6, cursor 7, end 10 gives the
					// fallback row and cursor 11. A cursor already at end + 1 after a loop miss
					// gets no fallback.
					if (row == null && nSendRecNo > nMaxRecordNo && nSendRecNo <= cmd.m_nEndRecNo)
					{
						DataTable tblGrp = ((SlpDbServerTable)table.m_aChildTables[0]).GetDataTable();
						object[] tempRecordStartKeyValues = new object[] { m_nCassettePresetId, 1, 2 };
						row = tblGrp.Rows.Find(tempRecordStartKeyValues);
						nSendRecNo = cmd.m_nEndRecNo + 1;
					}
				}
			}
			else if (table.m_clientTable.m_nTableIdx == 128)
			{
				if (m_nLabSpecPresetId > 0)
				{
					// Same pattern as table 127, but with no column-2 check and no fallback row. A
					// miss in the loop leaves row null and the cursor at end + 1.
					row = GetSendRowLabSpecPreset(ref nSendRecNo, cmd, table);
					long nMaxRecordNo = 0;
					if (row == null)
					{
						nMaxRecordNo = table.m_clientTable.GetMaxRecordNo(m_nLabSpecPresetId, table);
					}
					while (row == null && nSendRecNo <= nMaxRecordNo)
					{
						row = GetNextRowLabSpecPreset(ref nSendRecNo, table);
						if (row == null)
							nSendRecNo = cmd.m_nEndRecNo + 1;
					}
				}
			}
			else if (cmd.IsConfigDataCmd)
			{
				// Config-data commands take this path for any table index not matched above,
				// including 1, 150 and 149, which are only tested afterwards.
				return GetSendRowConfigData(ref nSendRecNo, cmd, table);
			}
			else if (table.m_clientTable.m_nTableIdx == 1 && cmd.m_bIsSerial == false)
			{
				// Table 1 on a non-serial command is an exact lookup by record number, with no
				// filter or active check; the cursor is not moved.
				return table.FindRow(tbl, nSendRecNo);
			}
			else if (table.m_clientTable.m_nTableIdx == 150)
			{
				// Table 150 searches the first child table. A non-empty cmd.m_Tag must be a boxed
				// long or the unboxing cast throws. This branch advances the instance cursor
				// m_nSendKeyId, not the nSendRecNo parameter.
				tbl = ((SlpDbServerTable)table.m_aChildTables[0]).GetDataTable();
				long nCompType = 0;
				if (cmd.m_Tag != null && cmd.m_Tag.ToString() != "")
					nCompType = (long)cmd.m_Tag;
				return table.FindNextRowForNet4Preset(tbl, m_nKeyboardId, (int)nCompType, ref m_nSendKeyId, m_nSendEndKeyId);
			}
			else if (table.m_clientTable.m_nTableIdx == 149)
			{
				return GetSendRowWMAIMemoPresetKey(nSendRecNo, cmd, table);
			}

			else
			{
				// Default path. Each found row's record number is passed to GetNextOkFilterRecNo.
				// The row is kept only if the returned value equals its own number; otherwise the
				// search resumes from the returned value. An inactive row is skipped by moving one
				// past it. Finding no row in range ends the loop with the cursor at end + 1.
				while (row == null && nSendRecNo <= cmd.m_nEndRecNo)
				{
					row = table.FindNextRow(tbl, nSendRecNo, cmd.m_nEndRecNo);
					if (row != null)
					{
						long recNo = table.m_clientTable.GetRecordNo(row);
						nSendRecNo = GetNextOkFilterRecNo(cmd, recNo);
						if (nSendRecNo != recNo)
						{
							row = null;
						}
						else if(table.m_clientTable.IsActive(row) == false)
						{
							row = null;
							++nSendRecNo;
						}
					}
					else
					{
						nSendRecNo = cmd.m_nEndRecNo + 1;
					}
				}
			}

			return row;
		}

		/// <summary>
		/// Returns the first active row between sSendCode and cmd.m_sEndCode and sets sSendCode to
		/// its column-0 code. sNextSendCode gets the code of the row right after it in the range,
		/// active or not, and stays MAX_KEYCODE when the found row is last. With no active row,
		/// both codes end as MAX_KEYCODE.
		/// </summary>
		public DataRow GetSendRow(
			ref string		   sSendCode,
			SlpScaleCmd		   cmd,
			SlpDbServerTable   table,
			out string         sNextSendCode)
		{
			sNextSendCode = MAX_KEYCODE;
	   	    DataRow			   row = null;										// Current display table record.
    		DataTable			tbl = table.GetDataTable();
			DataRow[] aSelRows = table.FindRows(tbl, sSendCode, cmd.m_sEndCode);	// Send table range.
			string sCode = string.Empty;

			if (aSelRows != null)
			{
				for (int i = 0; i < aSelRows.Length; i++)
				{
					// The code is read before the active check but is stored only once an active
					// row is found.
					sCode = table.m_clientTable.GetStringValue(aSelRows[i], 0);
					if (table.m_clientTable.IsActive(aSelRows[i]) == false)
						continue;

					sSendCode = sCode;
					row = aSelRows[i];
					if (aSelRows.Length > i+1)
						sNextSendCode = table.m_clientTable.GetStringValue(aSelRows[i+1], 0);
					break; 
				}
			}

			if (row==null)
				sSendCode = MAX_KEYCODE;

			return row;
		}

		/// <summary>
		/// Tables 145 and 146 use their own tray lookups. Otherwise this returns the first active
		/// row in the key range from aSendKeyValues to cmd.m_aEndKeyValues. The key list is set to
		/// that row's m_sIndexName value followed by each additional index value, and
		/// aNextSendKeyValues is built the same way from the following row, active or not. With no
		/// active row, aSendKeyValues is cleared and the next list stays empty.
		/// </summary>
		public DataRow GetSendRow(
			ArrayList			aSendKeyValues,
			SlpScaleCmd			cmd,
			SlpDbServerTable	table,
			out ArrayList		aNextSendKeyValues)
		{
			if (table.m_clientTable.m_nTableIdx == 145)
			{
				return GetSendRowWMNANOTray(aSendKeyValues, cmd, table, out aNextSendKeyValues);
			}
			if (table.m_clientTable.m_nTableIdx == 146)
			{
				return GetSendRowWMAITray(aSendKeyValues, cmd, table, out aNextSendKeyValues);
			}
			

			aNextSendKeyValues = new ArrayList();
			DataRow row = null;				// Current display table record.
			DataTable tbl = table.GetDataTable();

			DataRow[] aSelRows = table.FindRows(tbl, aSendKeyValues.ToArray(), cmd.m_aEndKeyValues.ToArray());	// Send table range.

			if (aSelRows != null)
			{
				for (int i = 0; i < aSelRows.Length; i++)
				{
					if (table.m_clientTable.IsActive(aSelRows[i]) == false)
						continue;

					// The caller's list is refilled in place, so the found key is passed back.
					aSendKeyValues.Clear();
					aSendKeyValues.Add(aSelRows[i][table.m_sIndexName]);
					foreach (string additionalIndexName in table.m_sAdditionalIndexNames)
					{
						aSendKeyValues.Add(aSelRows[i][additionalIndexName]);
					}
					row = aSelRows[i];
					if (aSelRows.Length > i + 1)
					{
						aNextSendKeyValues.Add(aSelRows[i + 1][table.m_sIndexName]);
						foreach (string additionalIndexName in table.m_sAdditionalIndexNames)
						{
							aNextSendKeyValues.Add(aSelRows[i + 1][additionalIndexName]);
						}
					}
					break;
				}
			}

			if (row == null)
				aSendKeyValues.Clear();

			return row;
		}

		/// <summary>
		/// Get data structure for send. 
		/// </summary>
		/// <param name="cmd">Send range.</param> 
		/// <param name="nMsgNo">DB Cmd Message Number</param>  
		/// <param name="nDataSize">Size of returned nDataSize.</param>
		/// <returns>Data to transmit.</returns>
		public bool GetCommandSendData(
			SlpScaleCmd cmd, 
			ref long nSendRecNo, 
			out int nMsgNo, 
			ref byte[] aBuffer, 
			out int nDataSize)
		{
			// bOk turns true only when a client-table serializer reports success. The loop below
			// runs until that happens or the cursor passes cmd.m_nEndRecNo, so normally one record
			// is written per call; tables 131 and 132 write every row.
			bool bOk = false;
			
			nDataSize = 0;
			nMsgNo = 0;

			// Non-database sends and deletes skip the table lookup and return what
			// GetNonDbSendData reports.
			if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb)
				return GetNonDbSendData(cmd, ref nSendRecNo, out nMsgNo, aBuffer, out nDataSize);

			SlpDb db = GetDatabase(cmd);
			if (db == null)
				return false;

			SlpDbServerTable table = db.GetServerTable(cmd.m_nTableId);
			if (table == null)
				return false;

			try
			{
				// The serializer starts on the caller's buffer, with the buffer's full length as
				// its capacity.
				SlpCommsSerialize ser = new SlpCommsSerialize(aBuffer, aBuffer.Length, false, this, table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

				// Serialize all fields of the table at once.

				if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteProd)
				{
					// A delete serializes only a key and returns at once. Table 136 passes the
					// full long record number, while other tables cast it to int.
					if (cmd.m_nTableId == 136)
					{
						bOk = table.m_clientTable.GetScaleDeleteData(ser, nSendRecNo, out nMsgNo);
					}
					else
					{
						bOk = table.m_clientTable.GetScaleDeleteData(ser, (int)nSendRecNo, out nMsgNo);
					}
					if (cmd.m_nTableId == 133)
					{
						// Table 133 deletes are followed by the command tag as text plus a comma;
						// a tag of 42 writes "42,".
						string tag = string.Format("{0},", cmd.m_Tag);
						ser.WriteValue(tag);
					}
					nDataSize = ser.DataSize;
					return bOk;
				}

				
				// Each pass fetches the row at or after the cursor (GetSendRow may move it) and
				// serializes it. A null row ends the call with false. After a serializer failure
				// the cursor moves on through the filter, except for table 104, where the failure
				// ends the call.
				while (bOk == false && nSendRecNo <= cmd.m_nEndRecNo)
				{
					DataRow row = GetSendRow(ref nSendRecNo, cmd, table);
					if (row == null)
						return false;

					if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend)         //check send or get
					{
						if (cmd.m_nTableId == 132)
						{
							// Table 132 serializes every row of the table and does not serialize
							// the located row itself; bOk holds the last row's result.
							foreach (DataRow row2 in table.GetDataTable().Rows)
							{
								bOk = table.m_clientTable.GetScaleSendData(ser, row2, nSendRecNo, out nMsgNo);
							}

						}
						else if (cmd.m_nTableId == 131)
						{
							// Table 131 walks all rows through the GetSendRow(tbl, ref nRow,
							// first) overload and treats nRow as a slot number. Each gap between
							// slots gets a GetNeedSkip of 4, and the slots after the last row up
							// to 9 are padded together. Example: slots 1, 3 and 4 give one skip
							// before slot 3, then a fill of 5 × 4 = 20.
							DataTable tbl = table.GetDataTable();
							int nRow = 0;
							int nColumn = 0;
							int nFeedCount = tbl.Rows.Count;
							bool bFirstCall = true;
							for (int i = 0; i < nFeedCount; i++)
							{
								DataRow row2 = GetSendRow(tbl, ref nRow, bFirstCall);
								bFirstCall = false;
								nColumn += 1;
								for (; nColumn < nRow; nColumn++)
									table.m_clientTable.GetNeedSkip(ser, 4);
								bOk = table.m_clientTable.GetScaleSendData(ser, row2, nSendRecNo, out nMsgNo);
							}

							if (nRow < 9)
							{
								int nMaxFill = 9 - nRow;
								int nFillSize = nMaxFill * 4;
								bOk = table.m_clientTable.GetNeedSkip(ser, nFillSize); //cashbox: 36
							}
						}
						else
						{
							bOk = table.m_clientTable.GetScaleSendData(ser, row, nSendRecNo, out nMsgNo);
						}
					}
					else
					{
						// Any operation other than a send goes through GetScaleOtherData together
						// with the command.
						bOk = table.m_clientTable.GetScaleOtherData(ser, row, nSendRecNo, cmd, out nMsgNo);
					}

					if (bOk == false)
					{
						if (table.m_clientTable.m_nTableIdx == 104)
							return false;

						nSendRecNo = GetNextOkFilterRecNo(cmd, nSendRecNo + 1);
					}
				}

				if (ser.m_Table.m_clientTable.m_nTableIdx == 119 &&
					SlpUtils.IsAstraComms(m_nModel))
				{
					nDataSize = 52; // for ASTRA calc printfile lengh 
				}
				else
				{
					nDataSize = ser.DataSize;
					// Table 123 may outgrow the caller's buffer. When the written size exceeds it,
					// the serializer's array is returned through the ref parameter so that it
					// holds all nDataSize bytes.
					if ( table.m_clientTable.m_nTableIdx == 123 )
					{
						if ( nDataSize > aBuffer.Length)
							aBuffer = ser.m_aData;
					}

				}
			}
			catch (Exception e)
			{
				// Any exception during lookup or serialization is logged and turned into a false
				// result.
				SlpApp.theApp.m_EventLog.LogException(e);
				return false;
			}

			return bOk;
		}

		/// <summary>
		/// Get data structure for send. 
		/// </summary>
		/// <param name="cmd">Send range.</param> 
		/// <param name="nMsgNo">DB Cmd Message Number</param>  
		/// <param name="nDataSize">Size of returned nDataSize.</param>
		/// <returns>Data to transmit.</returns>
		public bool GetCommandSendData(
			SlpScaleCmd cmd, 
			ref string sSendCode, 
			out int nMsgNo, 
			ref byte[] aBuffer, 
			out int nDataSize)
		{
			// Same flow as the record-number version, keyed by code. Non-database operations
			// simply return false, and the loop runs while sSendCode sorts at or before
			// cmd.m_sEndCode under String.CompareTo, which is culture-sensitive.
			bool bOk = false;

			nDataSize = 0;
			nMsgNo = 0;

			if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb)
				return false;

			SlpDb db = GetDatabase(cmd);
			if (db == null)
				return false;

			SlpDbServerTable table = db.GetServerTable(cmd.m_nTableId);
			if (table == null)
				return false;

			try
			{
				SlpCommsSerialize ser = new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

				// Serialize all fields of the table at once.

				if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteProd)
				{
					bOk = table.m_clientTable.GetScaleDeleteData(ser, sSendCode, out nMsgNo);
					nDataSize = ser.DataSize;
					return bOk;
				}
				
				while (bOk == false && sSendCode.CompareTo(cmd.m_sEndCode) <= 0 )
				{
					DataRow row;
					string sNextCode;
					// Table 118 codes recognised by DescBitmapUtil use a separate lookup that also
					// takes the database.
					if (cmd.m_nTableId == 118 &&
						DescBitmapUtil.IsDescBitmapData(sSendCode))
					{
						row = GetDescBitmapSendRow(ref sSendCode, cmd, table, db, out sNextCode);
					}
					else
					{
						row = GetSendRow(ref sSendCode, cmd, table, out sNextCode);
					}

					if (row == null)
						return false;

					if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend)
						bOk = table.m_clientTable.GetScaleSendData(ser, row, sSendCode, out nMsgNo);
					else
						bOk = table.m_clientTable.GetScaleOtherData(ser, row, sSendCode, cmd, out nMsgNo);

					// On failure the cursor jumps to the next code reported by the lookup. That is
					// MAX_KEYCODE when none remains, which ends the loop if it sorts after the end
					// code.
					if (bOk==false)
						sSendCode = sNextCode;
				}

				if (ser.m_Table.m_clientTable.m_nTableIdx == 119 && 
					SlpUtils.IsAstraComms(m_nModel))
				{
					nDataSize = 52; // for ASTRA calc printfile lengh 
				}
				else
				{
					nDataSize = ser.DataSize;
				}

			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return false;
			}

			return bOk;
		}

		/// <summary>
		/// Get data structure for send. 
		/// </summary>
		/// <param name="cmd">Send range.</param> 
		/// <param name="nMsgNo">DB Cmd Message Number</param>  
		/// <param name="nDataSize">Size of returned nDataSize.</param>
		/// <returns>Data to transmit.</returns>
		public bool GetCommandSendData(
			SlpScaleCmd cmd, 
			ArrayList aSendKeyValues, 
			out int nMsgNo, 
			ref byte[] aBuffer, 
			out int nDataSize)
		{
			// Same flow again, keyed by a list of index values. The list is compared against
			// cmd.m_aEndKeyValues by CompareKeyArrayItem, and the loop runs while the result is
			// not above zero.
			bool bOk = false;
			
			nDataSize = 0;
			nMsgNo = 0;

			if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb)
				return false;

			SlpDb db = GetDatabase(cmd);
			if (db == null)
				return false;

			SlpDbServerTable table = db.GetServerTable(cmd.m_nTableId);
			if (table == null)
				return false;

			try
			{
				SlpCommsSerialize ser = new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

				// Serialize all fields of the table at once.

				if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteProd)
				{
					bOk = table.m_clientTable.GetScaleDeleteData(ser, aSendKeyValues, out nMsgNo);
					nDataSize = ser.DataSize;
					return bOk;
				}
				
				while (bOk == false && CompareKeyArrayItem(cmd.m_nTableId, aSendKeyValues, cmd.m_aEndKeyValues) <= 0 )
				{
					// The lookup rewrites aSendKeyValues, so the serializer below receives the key
					// of the row actually found.
					DataRow row = GetSendRow(aSendKeyValues, cmd, table, out ArrayList aNextSendKeyValues);

					if (row == null)
						return false;

					if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend)
						bOk = table.m_clientTable.GetScaleSendData(ser, row, aSendKeyValues, out nMsgNo);
					else
						bOk = table.m_clientTable.GetScaleOtherData(ser, row, aSendKeyValues, cmd, out nMsgNo);

					// Only the local reference moves to the next key list; the caller's list keeps
					// the last key found. When there is no following row, an empty list is
					// compared next.
					if (bOk==false)
						aSendKeyValues = aNextSendKeyValues;
				}

				if (ser.m_Table.m_clientTable.m_nTableIdx == 119 && 
					SlpUtils.IsAstraComms(m_nModel))
				{
					nDataSize = 52; // for ASTRA calc printfile lengh 
				}
				else
				{
					nDataSize = ser.DataSize;
				}

			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return false;
			}

			return bOk;
		}


		/// <summary>
		/// Get data structure for send NET4 for binary type. 
		/// </summary>
		/// <param name="cmd">Send range.</param> 
		/// <param name="nMsgNo">DB Cmd Message Number</param>  
		/// <param name="nDataSize">Size of returned nDataSize.</param>
		/// <returns>Data to transmit.</returns>
		public bool GetCommandSendDataNet4ForBin(
			SlpScaleCmd cmd, 
			ref long nSendRecNo, 
			out int nMsgNo, 
			ref byte[] aBuffer, 
			out int nDataSize)
		{
			// Binary NET4 variant. It writes the field identifiers once, before any row, then runs
			// the record-number loop with the NET4 serializers and this scale's m_nId. It has no
			// non-database or delete path, and no early exit for table 104.
			bool bOk = false;
			
			nDataSize = 0;
			nMsgNo = 0;

			SlpDb db = GetDatabase(cmd);
			if (db == null)
				return false;

			SlpDbServerTable table = db.GetServerTable(cmd.m_nTableId);
			if (table == null)
				return false;

			try
			{
				SlpCommsSerialize ser = new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

				// Serialize all fields of the table at once.
				table.m_clientTable.GetSendFieldsIdNet4(ser, cmd);
				while (bOk == false && nSendRecNo <= cmd.m_nEndRecNo)
				{
					DataRow row = GetSendRow(ref nSendRecNo, cmd, table);
					if (row == null)
						return false;

					if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend)
						bOk = table.m_clientTable.GetScaleSendDataNet4(ser, row, nSendRecNo, m_nId, out nMsgNo);
					else
						bOk = table.m_clientTable.GetScaleOtherDataNet4(ser, row, nSendRecNo, cmd, m_nId, out nMsgNo);

					if (bOk==false)
						nSendRecNo = GetNextOkFilterRecNo(cmd, nSendRecNo + 1);
				}


				nDataSize = ser.DataSize;
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return false;
			}

			return bOk;
		}

		/// <summary>
		/// Get data structure for send NET4 for ascii type. 
		/// </summary>
		/// <param name="cmd">Send range.</param> 
		/// <param name="nMsgNo">DB Cmd Message Number</param>  
		/// <param name="nDataSize">Size of returned nDataSize.</param>
		/// <returns>Data to transmit.</returns>
		public bool GetCommandSendDataNet4(
			SlpScaleCmd cmd, 
			ref long nSendRecNo, 
			out int nMsgNo, 
			ref byte[] aBuffer, 
			out int nDataSize,
			int nPackCount)
		{
			// ASCII NET4 variant for one packet of a possibly multi-packet send; nPackCount 0
			// marks the first packet. Only that packet gets the field-identifier header, and only
			// for send and price-change operations. Delete data is told whether it opens the
			// packet.
			bool bOk = false;
			
			nDataSize = 0;
			nMsgNo = 0;

			// Reset on every call; it is set only by non-serial deletes, to the number of records
			// written.
			m_nNet4NoSerialSendCount = 0;

			if (cmd.m_nOp == SlpScaleOp.slpScaleOpSendNonDb || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteNonDb)
			{
				return GetNonDbSendData(cmd, ref nSendRecNo, out nMsgNo, aBuffer, out nDataSize);
			}

			SlpDb db = GetDatabase(cmd);
			if (db == null)
				return false;

			SlpDbServerTable table = db.GetServerTable(cmd.m_nTableId);
			if (table == null)
				return false;

			try
			{
				SlpCommsSerialize ser = new SlpCommsSerialize( aBuffer, aBuffer.Length, false, this, table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

				
				if (cmd.m_nOp == SlpScaleOp.slpScaleOpDelete || cmd.m_nOp == SlpScaleOp.slpScaleOpDeleteProd)
				{
					if ( cmd.m_bIsSerial == true )
					{
						// Serial deletes write one record. Tables 150 and 151 take it from
						// cmd.m_Tag (a boxed long, or 0 when empty); other tables use the cursor.
						if ( cmd.m_nTableId == 150 || cmd.m_nTableId == 151 )
						{
							long nRecord;
							nRecord = 0;
							if (cmd.m_Tag != null && cmd.m_Tag.ToString() != "")
								nRecord = (long)cmd.m_Tag;

							bOk = table.m_clientTable.GetScaleDeleteDataNet4(ser, (int)nRecord, nPackCount == 0, out nMsgNo);
						}
						else
						{
							bOk = table.m_clientTable.GetScaleDeleteDataNet4(ser, (int)nSendRecNo, nPackCount == 0, out nMsgNo);
						}
					}
					else
					{
						// Non-serial deletes expect cmd.m_Tag to be an ArrayList of boxed longs.
						// Each one is written, with the packet-start flag set only on the first,
						// and the cursor ends on the last. Any other tag writes nothing and leaves
						// bOk false.
						if (cmd.m_Tag != null && cmd.m_Tag is System.Collections.ArrayList)
						{
							ArrayList list = (ArrayList)cmd.m_Tag;
							long nRecordNo;
							nRecordNo = 0;
							for (int i = 0; i < list.Count; i++)
							{
								nRecordNo = (long)list[i];
								bOk = table.m_clientTable.GetScaleDeleteDataNet4(ser, (int)nRecordNo, i == 0, out nMsgNo);
								nSendRecNo = nRecordNo;
							}

							m_nNet4NoSerialSendCount = list.Count;
						}
					}

					if (cmd.m_nTableId == 133)
					{
						// Table 133 then appends the tag, a comma and CR LF.
						string tag = string.Format("{0},", cmd.m_Tag);
						ser.WriteValue(tag);
						ser.WriteByteValue(SlpProtocolChar.chCR);
						ser.WriteByteValue(SlpProtocolChar.chLF);
					}
					nDataSize = ser.DataSize;
					return bOk;
				}
				
				if (nPackCount == 0)
				{
					if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend || cmd.m_nOp == SlpScaleOp.slpScaleOpPriceChange || cmd.m_nOp == SlpScaleOp.slpScaleOpMkdPriceChange)
					{
						table.m_clientTable.GetSendFieldsIdNet4(ser, cmd);
					}
				}

				// Table 151 serializes every row for this scale's keyboard id, or, with a
				// non-empty tag, only the rows whose column 2 equals that tag. It then sets the
				// cursor to the range end. Success is reported even if no row matched; only an
				// empty row set gives false.
				if (cmd.m_nTableId == 151)
				{
					DataRow[] rows = GetSendRow(m_nKeyboardId, table);
					if (rows == null || rows.Length == 0)
						return false;
					for (int i = 0; i < rows.Length; i++)
					{
						if (cmd.m_Tag != null && cmd.m_Tag.ToString() != "")
						{
							if (table.m_clientTable.GetNumericValue(rows[i], 2) == (long)(cmd.m_Tag)) //Send only Quality Id in cmd.m_Tag
							{
								bOk = table.m_clientTable.GetScaleSendDataNet4(ser, rows[i], nSendRecNo, m_nId, out nMsgNo);
							}
						}
						else
						{
							bOk = table.m_clientTable.GetScaleSendDataNet4(ser, rows[i], nSendRecNo, m_nId, out nMsgNo);
						}
					}
					nSendRecNo = cmd.m_nEndRecNo;
					bOk = true; //allways return for izblend (not only a row)!
				}
				else
				{
					if (cmd.m_nTableId == 150)
					{

						// Table 150 proceeds only when the cursor equals the keyboard id. Its row
						// comes from the instance cursor m_nSendKeyId, which the table-150 lookup
						// advances, and one row is serialized per call.
						if (nSendRecNo != m_nKeyboardId)
							return false;

						DataRow row = GetSendRow(ref m_nSendKeyId, cmd, table);
						if (row == null)
							return false;
						
						bOk = table.m_clientTable.GetScaleSendDataNet4(ser, row, nSendRecNo, m_nId, out nMsgNo);
						
					}
					else
					{
						while (bOk == false && nSendRecNo <= cmd.m_nEndRecNo)
						{
							DataRow row = GetSendRow(ref nSendRecNo, cmd, table);
							if (row == null)
								return false;

							if (cmd.m_nOp == SlpScaleOp.slpScaleOpSend)
							{
								if (cmd.m_nTableId == 131)
								{
									DataTable tbl = table.GetDataTable();
									int nRow = 0;
									int nColumn = 0;
									int nFeedCount = tbl.Rows.Count;
									bool bFirstCall = true;
									for (int i = 0; i < nFeedCount; i++)
									{
										DataRow row2 = GetSendRow(tbl, ref nRow, bFirstCall);
										bFirstCall = false;
										nColumn += 1;
										for (; nColumn < nRow; nColumn++)
											table.m_clientTable.GetNeedSkipNet4(ser, 4, m_nId, nColumn);

										bOk = table.m_clientTable.GetScaleSendDataNet4(ser, row2, nSendRecNo, m_nId, out nMsgNo);
									}

									if (nRow < 9)
									{
										// Unlike the record-number variant, this writes one skip
										// per missing slot from nRow + 1 to 9, each with its slot
										// number, and stops at the first failure. Example: nRow 6
										// pads slots 7, 8 and 9.
										for (int i = (nRow + 1); i <= 9; i++)
										{
											bOk = table.m_clientTable.GetNeedSkipNet4(ser, 4, m_nId, i);  //cashbox: 36
											if (!bOk)
												break;
										}
									}
								}
								else
								{
									bOk = table.m_clientTable.GetScaleSendDataNet4(ser, row, nSendRecNo, m_nId, out nMsgNo);
								}
							}
							else
							{
								bOk = table.m_clientTable.GetScaleOtherDataNet4(ser, row, nSendRecNo, cmd, m_nId, out nMsgNo);
							}

							if (bOk == false)
							{
								if (table.m_clientTable.m_nTableIdx == 104)
									return false;

								nSendRecNo = GetNextOkFilterRecNo(cmd, nSendRecNo + 1);
							}
						}
					}
				}

				// Every non-delete path here reports the serializer's count, with no fixed-size
				// override.
				nDataSize = ser.DataSize;
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return false;
			}

			return bOk;
		}
	}
}
