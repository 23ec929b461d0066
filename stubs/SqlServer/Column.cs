// Stand-in for SQL Server (see Program.cs): a result column. Its TDS type comes from the SQL
// Server type the table was created with (SQLite keeps the declared type), or from the value for
// an expression; values are written in that type.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using SQLitePCL;

namespace SqlServerStandIn
{
	public class Column
	{
		private const byte IntN = 0x26, BitN = 0x68, DateTimeN = 0x6F, DecimalN = 0x6A, MoneyN = 0x6E, FltN = 0x6D;
		private const byte NVarChar = 0xE7, VarBinary = 0xA5, NText = 0x63, Image = 0x22;
		private static readonly byte[] Collation = {0x09, 0x04, 0xD0, 0x00, 0x34};
		private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

		public string m_sName;
		public string m_sTable;
		public string m_sBaseName;
		public bool m_bKey;
		public bool m_bNullable = true;
		private int m_nIndex;
		private byte m_nType;
		private int m_nSize;
		private byte m_nPrecision;
		private byte m_nScale;

		public static Column[] Describe(sqlite3 db, sqlite3_stmt stmt, bool bRow)
		{
			Column[] aColumns = new Column[raw.sqlite3_column_count(stmt)];
			for(int i = 0; i < aColumns.Length; i++)
			{
				Column col = new Column();
				col.m_nIndex = i;
				col.m_sName = raw.sqlite3_column_name(stmt, i).utf8_to_string() ?? "";
				string sTable = raw.sqlite3_column_table_name(stmt, i).utf8_to_string();
				if(sTable != null)
				{
					string sOrigin = raw.sqlite3_column_origin_name(stmt, i).utf8_to_string();
					string sDbName = raw.sqlite3_column_database_name(stmt, i).utf8_to_string();
					string sType, sCollation;
					int nNotNull, nPk, nAutoInc;
					raw.sqlite3_table_column_metadata(db, sDbName, sTable, sOrigin, out sType, out sCollation, out nNotNull, out nPk, out nAutoInc);
					col.m_sTable = sTable;
					col.m_sBaseName = sOrigin;
					col.m_bKey = nPk != 0;
					col.m_bNullable = nNotNull == 0 && nPk == 0;
				}
				col.SetType(raw.sqlite3_column_decltype(stmt, i).utf8_to_string(), bRow ? raw.sqlite3_column_type(stmt, i) : raw.SQLITE_NULL, stmt);
				aColumns[i] = col;
			}
			return aColumns;
		}

		private void SetType(string sDecl, int nStorage, sqlite3_stmt stmt)
		{
			string sType = (sDecl ?? "").Trim().ToUpperInvariant();
			string[] aArgs = new string[0];
			int nParen = sType.IndexOf('(');
			if(nParen >= 0)
			{
				aArgs = sType.Substring(nParen + 1).TrimEnd(')', ' ').Split(',');
				sType = sType.Substring(0, nParen).Trim();
			}
			int nArg0 = -1;
			bool bHasArg0 = aArgs.Length > 0 && int.TryParse(aArgs[0].Trim(), out nArg0);
			switch(sType)
			{
				case "TINYINT": Set(IntN, 1); break;
				case "SMALLINT": Set(IntN, 2); break;
				case "INT":
				case "INTEGER": Set(IntN, 4); break;
				case "BIGINT": Set(IntN, 8); break;
				case "BIT": Set(BitN, 1); break;
				case "DATETIME":
				case "SMALLDATETIME":
				case "DATE":
				case "DATETIME2": Set(DateTimeN, 8); break;
				case "MONEY":
				case "SMALLMONEY": Set(MoneyN, 8); break;
				case "FLOAT":
				case "REAL":
				case "DOUBLE": Set(FltN, 8); break;
				case "DECIMAL":
				case "NUMERIC":
					Set(DecimalN, 0);
					m_nPrecision = (byte)(bHasArg0 ? nArg0 : 18);
					m_nScale = (byte)(aArgs.Length > 1 ? int.Parse(aArgs[1].Trim()) : 0);
					break;
				case "NVARCHAR":
				case "VARCHAR":
				case "NCHAR":
				case "CHAR":
					if(aArgs.Length > 0 && (!bHasArg0 || nArg0 > 4000))
						Set(NText, 0);
					else
						Set(NVarChar, bHasArg0 ? nArg0 : 4000);
					break;
				case "NTEXT":
				case "TEXT": Set(NText, 0); break;
				case "IMAGE": Set(Image, 0); break;
				case "VARBINARY":
				case "BINARY":
					if(aArgs.Length > 0 && (!bHasArg0 || nArg0 > 8000))
						Set(Image, 0);
					else
						Set(VarBinary, bHasArg0 ? nArg0 : 8000);
					break;
				default:
					// an expression: the type of its first value
					if(nStorage == raw.SQLITE_FLOAT)
						Set(FltN, 8);
					else if(nStorage == raw.SQLITE_TEXT)
						Set(NVarChar, 4000);
					else if(nStorage == raw.SQLITE_BLOB)
						Set(VarBinary, 8000);
					else
					{
						long n = nStorage == raw.SQLITE_INTEGER ? raw.sqlite3_column_int64(stmt, m_nIndex) : 0;
						Set(IntN, n >= int.MinValue && n <= int.MaxValue ? 4 : 8);
					}
					break;
			}
		}

		private void Set(byte nType, int nSize)
		{
			m_nType = nType;
			m_nSize = nSize;
		}

		private static int DecimalLength(byte nPrecision)
		{
			return nPrecision <= 9 ? 5 : nPrecision <= 19 ? 9 : nPrecision <= 28 ? 13 : 17;
		}

		public void WriteMetadata(BinaryWriter w)
		{
			w.Write(0u);
			// usUpdateable 2 ("unknown"), as SQL Server sends for table columns; SqlClient reads
			// only that bit of the field
			w.Write((ushort)((m_bNullable ? 0x01 : 0) | (m_sTable != null ? 0x08 : 0)));
			if(IsFixed)
			{
				w.Write(FixedType());
				w.Write((byte)m_sName.Length);
				w.Write(Encoding.Unicode.GetBytes(m_sName));
				return;
			}
			w.Write(m_nType);
			switch(m_nType)
			{
				case DecimalN:
					w.Write((byte)DecimalLength(m_nPrecision));
					w.Write(m_nPrecision);
					w.Write(m_nScale);
					break;
				case NVarChar:
					w.Write((ushort)(m_nSize * 2));
					w.Write(Collation);
					break;
				case VarBinary:
					w.Write((ushort)m_nSize);
					break;
				case NText:
				case Image:
					w.Write(m_nType == NText ? 0x7FFFFFFE : 0x7FFFFFFF);
					if(m_nType == NText)
					{
						w.Write(Collation);
					}
					if(m_sTable != null)
					{
						w.Write((byte)1);
						w.Write((ushort)m_sTable.Length);
						w.Write(Encoding.Unicode.GetBytes(m_sTable));
					}
					else
					{
						w.Write((byte)0);
					}
					break;
				default:
					w.Write((byte)m_nSize);
					break;
			}
			w.Write((byte)m_sName.Length);
			w.Write(Encoding.Unicode.GetBytes(m_sName));
		}

		/// <summary>
		/// a NOT NULL int, bit, datetime, money or float column goes as the fixed-length type,
		/// whose values have no length byte (SqlClient reads them so)
		/// </summary>
		private bool IsFixed
		{
			get {return !m_bNullable && (m_nType == IntN || m_nType == BitN || m_nType == DateTimeN || m_nType == MoneyN || m_nType == FltN);}
		}

		private byte FixedType()
		{
			switch(m_nType)
			{
				case IntN: return m_nSize == 1 ? (byte)0x30 : m_nSize == 2 ? (byte)0x34 : m_nSize == 4 ? (byte)0x38 : (byte)0x7F;
				case BitN: return 0x32;
				case DateTimeN: return 0x3D;
				case MoneyN: return 0x3C;
				default: return 0x3E;
			}
		}

		public void WriteValue(BinaryWriter w, sqlite3_stmt stmt)
		{
			int nStorage = raw.sqlite3_column_type(stmt, m_nIndex);
			DateTime dt = DateTime.MinValue;
			if(nStorage == raw.SQLITE_NULL ||
				(m_nType == DateTimeN && !DateTime.TryParse(AsString(stmt, nStorage), CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)))
			{
				if(m_nType == NVarChar || m_nType == VarBinary)
					w.Write((ushort)0xFFFF);
				else
					w.Write((byte)0);
				return;
			}
			switch(m_nType)
			{
				case IntN:
				{
					long n = AsLong(stmt, nStorage);
					WriteLength(w, m_nSize);
					if(m_nSize == 1) w.Write((byte)n);
					else if(m_nSize == 2) w.Write((short)n);
					else if(m_nSize == 4) w.Write((int)n);
					else w.Write(n);
					break;
				}
				case BitN:
					WriteLength(w, 1);
					w.Write((byte)(AsLong(stmt, nStorage) != 0 ? 1 : 0));
					break;
				case FltN:
					WriteLength(w, 8);
					w.Write(nStorage == raw.SQLITE_TEXT ? double.Parse(AsString(stmt, nStorage), CultureInfo.InvariantCulture) : raw.sqlite3_column_double(stmt, m_nIndex));
					break;
				case DateTimeN:
				{
					int nDays = (dt.Date - BaseDate).Days;
					long nTicks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
					if(nTicks >= 300L * 86400)
					{
						nDays++;
						nTicks = 0;
					}
					WriteLength(w, 8);
					w.Write(nDays);
					w.Write((uint)nTicks);
					break;
				}
				case MoneyN:
				{
					long n = (long)Math.Round(AsDecimal(stmt, nStorage) * 10000m);
					WriteLength(w, 8);
					w.Write((int)(n >> 32));
					w.Write((uint)n);
					break;
				}
				case DecimalN:
				{
					decimal d = Math.Round(AsDecimal(stmt, nStorage), m_nScale);
					decimal nScaled = decimal.Truncate(Math.Abs(d) * (decimal)Math.Pow(10, m_nScale));
					int[] aBits = decimal.GetBits(nScaled);
					int nLength = DecimalLength(m_nPrecision);
					w.Write((byte)nLength);
					w.Write((byte)(d < 0 ? 0 : 1));
					for(int i = 0; i < (nLength - 1) / 4; i++)
					{
						w.Write(i < 3 ? aBits[i] : 0);
					}
					break;
				}
				case NVarChar:
				{
					string s = AsString(stmt, nStorage);
					if(s.Length > m_nSize)
					{
						s = s.Substring(0, m_nSize);
					}
					w.Write((ushort)(s.Length * 2));
					w.Write(Encoding.Unicode.GetBytes(s));
					break;
				}
				case VarBinary:
				{
					byte[] data = AsBytes(stmt, nStorage);
					w.Write((ushort)Math.Min(data.Length, m_nSize));
					w.Write(data, 0, Math.Min(data.Length, m_nSize));
					break;
				}
				case NText:
				case Image:
				{
					byte[] data = m_nType == NText ? Encoding.Unicode.GetBytes(AsString(stmt, nStorage)) : AsBytes(stmt, nStorage);
					// text pointer and timestamp, then the data
					w.Write((byte)16);
					w.Write(new byte[16 + 8]);
					w.Write(data.Length);
					w.Write(data);
					break;
				}
			}
		}

		private void WriteLength(BinaryWriter w, int nLength)
		{
			if(!IsFixed)
			{
				w.Write((byte)nLength);
			}
		}

		private long AsLong(sqlite3_stmt stmt, int nStorage)
		{
			if(nStorage == raw.SQLITE_INTEGER)
				return raw.sqlite3_column_int64(stmt, m_nIndex);
			if(nStorage == raw.SQLITE_FLOAT)
				return (long)raw.sqlite3_column_double(stmt, m_nIndex);
			return (long)AsDecimal(stmt, nStorage);
		}

		private decimal AsDecimal(sqlite3_stmt stmt, int nStorage)
		{
			if(nStorage == raw.SQLITE_INTEGER)
				return raw.sqlite3_column_int64(stmt, m_nIndex);
			if(nStorage == raw.SQLITE_FLOAT)
				return (decimal)raw.sqlite3_column_double(stmt, m_nIndex);
			decimal d;
			decimal.TryParse(AsString(stmt, nStorage), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
			return d;
		}

		private string AsString(sqlite3_stmt stmt, int nStorage)
		{
			if(nStorage == raw.SQLITE_FLOAT)
				return raw.sqlite3_column_double(stmt, m_nIndex).ToString("R", CultureInfo.InvariantCulture);
			if(nStorage == raw.SQLITE_BLOB)
				return Encoding.UTF8.GetString(AsBytes(stmt, nStorage));
			return raw.sqlite3_column_text(stmt, m_nIndex).utf8_to_string() ?? "";
		}

		private byte[] AsBytes(sqlite3_stmt stmt, int nStorage)
		{
			if(nStorage == raw.SQLITE_BLOB)
				return raw.sqlite3_column_blob(stmt, m_nIndex).ToArray();
			return Encoding.UTF8.GetBytes(AsString(stmt, nStorage));
		}
	}
}
