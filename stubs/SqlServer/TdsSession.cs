// Stand-in for SQL Server (see Program.cs): one client connection. Reads TDS 7.4 messages
// (PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql, attention), runs the statements on the
// catalog's SQLite file and writes the answer as TDS tokens (COLMETADATA, TABNAME, COLINFO, ROW,
// DONE, ENVCHANGE, LOGINACK, ERROR).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using SQLitePCL;

namespace SqlServerStandIn
{
	public class TdsSession
	{
		private const byte TokColMetadata = 0x81, TokTabName = 0xA4, TokColInfo = 0xA5, TokRow = 0xD1;
		private const byte TokError = 0xAA, TokLoginAck = 0xAD, TokEnvChange = 0xE3, TokReturnStatus = 0x79;
		private const byte TokDone = 0xFD, TokDoneProc = 0xFE, TokDoneInProc = 0xFF;
		private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
		private static readonly Regex CreateTable = new Regex(@"^CREATE\s+TABLE\s+(\[(?:[^\]]|\]\])+\]|""[^""]+""|[^\s(]+)", RegexOptions.IgnoreCase);
		// SQL_Latin1_General_CP1_CI_AS
		private static readonly byte[] Collation = {0x09, 0x04, 0xD0, 0x00, 0x34};

		private TcpClient m_client;
		private NetworkStream m_stream;
		private Catalog m_catalog;
		private Database m_db;
		private string m_sLoginDb;
		private int m_nPacketSize = 4096;
		private byte m_nPacketId;
		private bool m_bFmtOnly;
		private bool m_bBrowse;
		private MemoryStream m_out = new MemoryStream();
		private BinaryWriter w;
		// the DONE of the last statement, written once it is known whether more follow
		private byte m_nPendingToken;
		private ushort m_nPendingStatus, m_nPendingCmd;
		private long m_nPendingCount;

		public TdsSession(TcpClient client, Catalog catalog)
		{
			m_client = client;
			m_stream = client.GetStream();
			m_catalog = catalog;
			w = new BinaryWriter(m_out, Encoding.Unicode);
		}

		public void Run()
		{
			try
			{
				byte nType, nStatus;
				byte[] msg;
				while((msg = ReadMessage(out nType, out nStatus)) != null)
				{
					// RESETCONNECTION / RESETCONNECTIONSKIPTRAN: a pooled connection is handed out
					// again, so it goes back to its login state
					if((nStatus & 0x18) != 0 && m_db != null)
					{
						ResetSession();
					}
					switch(nType)
					{
						case 0x12: PreLogin(); break;
						case 0x10: if(!Login(msg)) return; break;
						case 0x01: Batch(msg); break;
						case 0x03: Rpc(msg); break;
						case 0x06: WriteDone(TokDone, DoneAttn, 0, 0); Send(); break;
						default:
							WriteError(new SqlError(40000, 16, "The stand-in does not serve TDS message type " + nType + "."));
							WriteDone(TokDone, DoneError, 0, 0);
							Send();
							break;
					}
				}
			}
			catch(IOException)
			{
			}
			catch(Exception e)
			{
				Console.Error.WriteLine(e);
			}
			finally
			{
				if(m_db != null)
				{
					m_db.Close();
				}
				m_client.Close();
			}
		}

		#region packets

		private byte[] ReadMessage(out byte nType, out byte nStatus)
		{
			nType = 0;
			nStatus = 0;
			byte[] header = new byte[8];
			MemoryStream body = new MemoryStream();
			while(true)
			{
				if(!ReadFull(header, 8))
				{
					return null;
				}
				nType = header[0];
				nStatus |= header[1];
				byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
				if(!ReadFull(data, data.Length))
				{
					return null;
				}
				body.Write(data, 0, data.Length);
				if((header[1] & 0x01) != 0)
				{
					return body.ToArray();
				}
			}
		}

		private bool ReadFull(byte[] buf, int nCount)
		{
			int nRead = 0;
			while(nRead < nCount)
			{
				int n = m_stream.Read(buf, nRead, nCount - nRead);
				if(n <= 0)
				{
					return false;
				}
				nRead += n;
			}
			return true;
		}

		/// <summary>
		/// sends what is written so far as a tabular result; bLast marks the end of the message
		/// </summary>
		private void Send(bool bLast = true)
		{
			byte[] data = m_out.ToArray();
			int nChunk = m_nPacketSize - 8;
			int nPos = 0;
			while(nPos < data.Length || (bLast && nPos == 0))
			{
				int n = Math.Min(nChunk, data.Length - nPos);
				bool bEnd = nPos + n >= data.Length;
				if(bEnd && !bLast)
				{
					break;
				}
				byte[] packet = new byte[n + 8];
				packet[0] = 0x04;
				packet[1] = (byte)(bEnd ? 0x01 : 0x00);
				packet[2] = (byte)((n + 8) >> 8);
				packet[3] = (byte)(n + 8);
				packet[6] = ++m_nPacketId;
				Array.Copy(data, nPos, packet, 8, n);
				m_stream.Write(packet, 0, packet.Length);
				nPos += n;
				if(bEnd)
				{
					break;
				}
			}
			m_out.SetLength(0);
			if(nPos < data.Length)
			{
				m_out.Write(data, nPos, data.Length - nPos);
			}
		}

		#endregion

		#region login

		private void PreLogin()
		{
			// VERSION 15.0.2000, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT ok, THREADID, MARS off
			byte[][] aOptions = {
				new byte[] {0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00},
				new byte[] {0x02},
				new byte[] {0x00},
				new byte[0],
				new byte[] {0x00}};
			int nOffset = aOptions.Length * 5 + 1;
			for(int i = 0; i < aOptions.Length; i++)
			{
				w.Write((byte)i);
				w.Write((byte)(nOffset >> 8));
				w.Write((byte)nOffset);
				w.Write((byte)0);
				w.Write((byte)aOptions[i].Length);
				nOffset += aOptions[i].Length;
			}
			w.Write((byte)0xFF);
			foreach(byte[] option in aOptions)
			{
				w.Write(option);
			}
			Send();
		}

		private bool Login(byte[] msg)
		{
			int nPacketSize = BitConverter.ToInt32(msg, 8);
			string sUser = LoginString(msg, 40);
			string sDb = LoginString(msg, 68);
			if(sDb.Length == 0)
			{
				sDb = Catalog.Master;
			}
			try
			{
				m_db = m_catalog.Open(sDb);
			}
			catch(SqlError e)
			{
				WriteError(e);
				WriteError(new SqlError(18456, 14, string.Format("Login failed for user '{0}'.", sUser)));
				WriteDone(TokDone, DoneError, 0, 0);
				Send();
				return false;
			}
			m_sLoginDb = m_db.m_sName;
			WriteEnvChange(1, m_db.m_sName, Catalog.Master);
			WriteEnvChange(2, "us_english", "");
			w.Write(TokEnvChange);
			w.Write((ushort)(3 + Collation.Length));
			w.Write((byte)7);
			w.Write((byte)Collation.Length);
			w.Write(Collation);
			w.Write((byte)0);

			string sProgName = "SqlServer stand-in";
			w.Write(TokLoginAck);
			w.Write((ushort)(1 + 4 + 1 + sProgName.Length * 2 + 4));
			w.Write((byte)1);
			w.Write(new byte[] {0x74, 0x00, 0x00, 0x04});
			WriteBVarChar(sProgName);
			w.Write(new byte[] {15, 0, 0x07, 0xD0});

			if(nPacketSize >= 512 && nPacketSize <= 32767)
			{
				WriteEnvChange(4, nPacketSize.ToString(), m_nPacketSize.ToString());
			}
			WriteDone(TokDone, 0, 0, 0);
			Send();
			if(nPacketSize >= 512 && nPacketSize <= 32767)
			{
				m_nPacketSize = nPacketSize;
			}
			return true;
		}

		private static string LoginString(byte[] msg, int nOffset)
		{
			int nStart = BitConverter.ToUInt16(msg, nOffset);
			int nChars = BitConverter.ToUInt16(msg, nOffset + 2);
			return Encoding.Unicode.GetString(msg, nStart, nChars * 2);
		}

		private void ResetSession()
		{
			m_bFmtOnly = false;
			m_bBrowse = false;
			if(m_db.m_sName != m_sLoginDb)
			{
				m_db.Close();
				m_db = m_catalog.Open(m_sLoginDb);
			}
		}

		#endregion

		#region requests

		private void Batch(byte[] msg)
		{
			int nHeaders = BitConverter.ToInt32(msg, 0);
			string sBatch = Encoding.Unicode.GetString(msg, nHeaders, msg.Length - nHeaders);
			bool bOk = Execute(sBatch, null, TokDone);
			FinishDone(TokDone, bOk);
			Send();
		}

		private void Rpc(byte[] msg)
		{
			TdsReader r = new TdsReader(msg);
			r.m_nPos = BitConverter.ToInt32(msg, 0);
			try
			{
				RpcCalls(r);
			}
			catch(SqlError e)
			{
				WriteError(e);
				WriteDone(TokDoneProc, DoneError, 0xE0, 0);
			}
			Send();
		}

		private void RpcCalls(TdsReader r)
		{
			while(!r.End)
			{
				string sProc;
				int nNameLen = r.U16();
				if(nNameLen == 0xFFFF)
				{
					int nProcId = r.U16();
					sProc = nProcId == 10 ? "sp_executesql" : "proc id " + nProcId;
				}
				else
				{
					sProc = r.Chars(nNameLen);
				}
				r.U16();
				List<KeyValuePair<string, object>> aParams = new List<KeyValuePair<string, object>>();
				while(!r.End && r.Peek() != 0xFF && r.Peek() != 0x80)
				{
					string sName = r.Chars(r.U8());
					r.U8();
					aParams.Add(new KeyValuePair<string, object>(sName, r.ParamValue()));
				}
				bool bOk;
				if(string.Compare(sProc, "sp_executesql", StringComparison.OrdinalIgnoreCase) == 0 && aParams.Count > 0)
				{
					Dictionary<string, object> named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					for(int i = 2; i < aParams.Count; i++)
					{
						named[aParams[i].Key] = aParams[i].Value;
					}
					bOk = Execute(Convert.ToString(aParams[0].Value), named, TokDoneInProc);
				}
				else
				{
					WriteError(new SqlError(2812, 16, string.Format("Could not find stored procedure '{0}'.", sProc)));
					bOk = false;
				}
				FlushPending();
				w.Write(TokReturnStatus);
				w.Write(bOk ? 0 : 1);
				WriteDone(TokDoneProc, (ushort)(bOk ? 0 : DoneError), 0xE0, 0);
				if(!r.End)
				{
					r.U8();
				}
			}
		}

		/// <summary>
		/// runs the statements of a batch; false after the first error, which is written
		/// </summary>
		private bool Execute(string sBatch, Dictionary<string, object> aParams, byte nDoneToken)
		{
			try
			{
				foreach(string sStatement in SqlText.Split(sBatch))
				{
					ExecuteStatement(sStatement, aParams, nDoneToken);
				}
				return true;
			}
			catch(SqlError e)
			{
				WriteError(e);
				return false;
			}
		}

		private void ExecuteStatement(string sStatement, Dictionary<string, object> aParams, byte nDoneToken)
		{
			string sKeyword = SqlText.Keyword(sStatement);
			if(sKeyword == "SET")
			{
				string sOption = SqlText.Keyword(sStatement, 1);
				bool bOn = SqlText.Keyword(sStatement, 2) == "ON";
				if(sOption == "FMTONLY")
				{
					m_bFmtOnly = bOn;
				}
				else if(sOption == "NO_BROWSETABLE")
				{
					m_bBrowse = bOn;
				}
				return;
			}
			if(sKeyword == "USE")
			{
				Database db = m_catalog.Open(SqlText.Name(sStatement.Substring(3)));
				string sOld = m_db.m_sName;
				m_db.Close();
				m_db = db;
				WriteEnvChange(1, db.m_sName, sOld);
				PendDone(nDoneToken, 0, 0, 0);
				return;
			}
			if(sKeyword == "CREATE" && SqlText.Keyword(sStatement, 1) == "DATABASE")
			{
				if(!m_bFmtOnly)
				{
					string sRest = sStatement.Substring(sStatement.IndexOf("DATABASE", StringComparison.OrdinalIgnoreCase) + 8);
					m_catalog.Create(SqlText.Name(sRest));
				}
				PendDone(nDoneToken, 0, 0, 0);
				return;
			}
			RunSqlite(sStatement, sKeyword, aParams, nDoneToken);
		}

		private void RunSqlite(string sStatement, string sKeyword, Dictionary<string, object> aParams, byte nDoneToken)
		{
			using(sqlite3_stmt stmt = m_db.Prepare(sStatement))
			{
				int nParams = raw.sqlite3_bind_parameter_count(stmt);
				for(int i = 1; i <= nParams; i++)
				{
					string sName = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string();
					object value;
					if(aParams == null || sName == null || !aParams.TryGetValue(sName, out value))
					{
						throw new SqlError(137, 15, string.Format("Must declare the scalar variable \"{0}\".", sName));
					}
					Bind(stmt, i, value);
				}

				int nColumns = raw.sqlite3_column_count(stmt);
				if(nColumns == 0)
				{
					if(m_bFmtOnly)
					{
						PendDone(nDoneToken, 0, 0, 0);
						return;
					}
					Step(stmt, sStatement);
					Match create = CreateTable.Match(sStatement);
					if(create.Success)
					{
						m_db.RoundDecimals(SqlText.Name(create.Groups[1].Value));
					}
					ushort nCmd = sKeyword == "INSERT" ? (ushort)0xC3 : sKeyword == "DELETE" ? (ushort)0xC4 : sKeyword == "UPDATE" ? (ushort)0xC5 : (ushort)0;
					if(nCmd != 0)
					{
						PendDone(nDoneToken, DoneCount, nCmd, raw.sqlite3_changes(m_db.m_db));
					}
					else
					{
						PendDone(nDoneToken, 0, 0, 0);
					}
					return;
				}

				bool bRow = !m_bFmtOnly && Step(stmt, sStatement);
				Column[] aColumns = Column.Describe(m_db.m_db, stmt, bRow);
				FlushPending();
				WriteColMetadata(aColumns);
				if(m_bBrowse)
				{
					WriteBrowseInfo(aColumns);
				}
				long nRows = 0;
				while(bRow)
				{
					w.Write(TokRow);
					foreach(Column col in aColumns)
					{
						col.WriteValue(w, stmt);
					}
					nRows++;
					if(m_out.Length > 0x40000)
					{
						Send(false);
					}
					bRow = Step(stmt, sStatement);
				}
				PendDone(nDoneToken, DoneCount, 0xC1, nRows);
			}
		}

		private bool Step(sqlite3_stmt stmt, string sStatement)
		{
			int rc = raw.sqlite3_step(stmt);
			if(rc == raw.SQLITE_ROW)
			{
				return true;
			}
			if(rc != raw.SQLITE_DONE)
			{
				throw m_db.LastError(sStatement);
			}
			return false;
		}

		private static void Bind(sqlite3_stmt stmt, int i, object value)
		{
			if(value == null)
			{
				raw.sqlite3_bind_null(stmt, i);
			}
			else if(value is string)
			{
				raw.sqlite3_bind_text(stmt, i, (string)value);
			}
			else if(value is byte[])
			{
				raw.sqlite3_bind_blob(stmt, i, (byte[])value);
			}
			else if(value is DateTime)
			{
				raw.sqlite3_bind_text(stmt, i, ((DateTime)value).ToString(Database.DateFormat, CultureInfo.InvariantCulture));
			}
			else if(value is double || value is float || value is decimal)
			{
				raw.sqlite3_bind_double(stmt, i, Convert.ToDouble(value));
			}
			else if(value is Guid)
			{
				raw.sqlite3_bind_text(stmt, i, value.ToString());
			}
			else
			{
				raw.sqlite3_bind_int64(stmt, i, Convert.ToInt64(value));
			}
		}

		#endregion

		#region tokens

		private void WriteColMetadata(Column[] aColumns)
		{
			w.Write(TokColMetadata);
			w.Write((ushort)aColumns.Length);
			foreach(Column col in aColumns)
			{
				col.WriteMetadata(w);
			}
		}

		/// <summary>
		/// TABNAME and COLINFO, which SqlClient reads for CommandBehavior.KeyInfo (SET
		/// NO_BROWSETABLE ON): base table, base column and key of each column
		/// </summary>
		private void WriteBrowseInfo(Column[] aColumns)
		{
			List<string> aTables = new List<string>();
			foreach(Column col in aColumns)
			{
				if(col.m_sTable != null && !aTables.Contains(col.m_sTable))
				{
					aTables.Add(col.m_sTable);
				}
			}
			MemoryStream ms = new MemoryStream();
			BinaryWriter t = new BinaryWriter(ms, Encoding.Unicode);
			foreach(string sTable in aTables)
			{
				t.Write((byte)1);
				t.Write((ushort)sTable.Length);
				t.Write(Encoding.Unicode.GetBytes(sTable));
			}
			w.Write(TokTabName);
			w.Write((ushort)ms.Length);
			w.Write(ms.ToArray());

			ms.SetLength(0);
			for(int i = 0; i < aColumns.Length; i++)
			{
				Column col = aColumns[i];
				bool bDifferent = col.m_sTable != null && col.m_sBaseName != col.m_sName;
				t.Write((byte)(i + 1));
				t.Write((byte)(col.m_sTable == null ? 0 : aTables.IndexOf(col.m_sTable) + 1));
				t.Write((byte)((col.m_sTable == null ? 0x04 : 0) | (col.m_bKey ? 0x08 : 0) | (bDifferent ? 0x20 : 0)));
				if(bDifferent)
				{
					t.Write((byte)col.m_sBaseName.Length);
					t.Write(Encoding.Unicode.GetBytes(col.m_sBaseName));
				}
			}
			w.Write(TokColInfo);
			w.Write((ushort)ms.Length);
			w.Write(ms.ToArray());
		}

		private void WriteEnvChange(byte nType, string sNew, string sOld)
		{
			w.Write(TokEnvChange);
			w.Write((ushort)(3 + (sNew.Length + sOld.Length) * 2));
			w.Write(nType);
			WriteBVarChar(sNew);
			WriteBVarChar(sOld);
		}

		private void WriteError(SqlError e)
		{
			FlushPending();
			string sMessage = e.Message;
			w.Write(TokError);
			w.Write((ushort)(4 + 1 + 1 + 2 + sMessage.Length * 2 + 1 + 1 + 4));
			w.Write(e.m_nNumber);
			w.Write((byte)1);
			w.Write(e.m_nClass);
			w.Write((ushort)sMessage.Length);
			w.Write(Encoding.Unicode.GetBytes(sMessage));
			w.Write((byte)0);
			w.Write((byte)0);
			w.Write(1);
		}

		private void WriteBVarChar(string s)
		{
			w.Write((byte)s.Length);
			w.Write(Encoding.Unicode.GetBytes(s));
		}

		private void WriteDone(byte nToken, ushort nStatus, ushort nCmd, long nCount)
		{
			w.Write(nToken);
			w.Write(nStatus);
			w.Write(nCmd);
			w.Write(nCount);
		}

		private void PendDone(byte nToken, ushort nStatus, ushort nCmd, long nCount)
		{
			FlushPending();
			m_nPendingToken = nToken;
			m_nPendingStatus = nStatus;
			m_nPendingCmd = nCmd;
			m_nPendingCount = nCount;
		}

		private void FlushPending()
		{
			if(m_nPendingToken != 0)
			{
				WriteDone(m_nPendingToken, (ushort)(m_nPendingStatus | DoneMore), m_nPendingCmd, m_nPendingCount);
				m_nPendingToken = 0;
			}
		}

		/// <summary>
		/// the last DONE of a batch, without DONE_MORE
		/// </summary>
		private void FinishDone(byte nToken, bool bOk)
		{
			if(m_nPendingToken == 0)
			{
				WriteDone(nToken, (ushort)(bOk ? 0 : DoneError), 0, 0);
				return;
			}
			WriteDone(m_nPendingToken, (ushort)(m_nPendingStatus | (bOk ? 0 : DoneError)), m_nPendingCmd, m_nPendingCount);
			m_nPendingToken = 0;
		}

		#endregion
	}
}
