// Stand-in for SQL Server (see Program.cs): reads the fields of a TDS request, and the typed
// parameter values of an RPC (TYPE_INFO followed by the value).
using System;
using System.Text;

namespace SqlServerStandIn
{
	public class TdsReader
	{
		private byte[] m_buf;
		public int m_nPos;

		public TdsReader(byte[] buf)
		{
			m_buf = buf;
		}

		public bool End
		{
			get {return m_nPos >= m_buf.Length;}
		}

		public byte Peek()
		{
			return m_buf[m_nPos];
		}

		public byte U8()
		{
			return m_buf[m_nPos++];
		}

		public int U16()
		{
			m_nPos += 2;
			return BitConverter.ToUInt16(m_buf, m_nPos - 2);
		}

		public int I32()
		{
			m_nPos += 4;
			return BitConverter.ToInt32(m_buf, m_nPos - 4);
		}

		public byte[] Bytes(int nCount)
		{
			byte[] data = new byte[nCount];
			Array.Copy(m_buf, m_nPos, data, 0, nCount);
			m_nPos += nCount;
			return data;
		}

		public string Chars(int nCount)
		{
			return Encoding.Unicode.GetString(Bytes(nCount * 2));
		}

		/// <summary>
		/// a PLP value (the max types): total length, then chunks up to a zero chunk
		/// </summary>
		private byte[] Plp()
		{
			ulong nTotal = BitConverter.ToUInt64(m_buf, m_nPos);
			m_nPos += 8;
			if(nTotal == ulong.MaxValue)
			{
				return null;
			}
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			int nChunk;
			while((nChunk = I32()) != 0)
			{
				ms.Write(m_buf, m_nPos, nChunk);
				m_nPos += nChunk;
			}
			return ms.ToArray();
		}

		/// <summary>
		/// TYPE_INFO and value of an RPC parameter; null for NULL
		/// </summary>
		public object ParamValue()
		{
			byte nType = U8();
			int nLength;
			switch(nType)
			{
				case 0x26: // INTN
					U8();
					nLength = U8();
					if(nLength == 0) return null;
					if(nLength == 1) return (long)U8();
					if(nLength == 2) return (long)BitConverter.ToInt16(Bytes(2), 0);
					if(nLength == 4) return (long)I32();
					return BitConverter.ToInt64(Bytes(8), 0);
				case 0x68: // BITN
					U8();
					nLength = U8();
					if(nLength == 0) return null;
					return U8() != 0;
				case 0x6D: // FLTN
					U8();
					nLength = U8();
					if(nLength == 0) return null;
					if(nLength == 4) return (double)BitConverter.ToSingle(Bytes(4), 0);
					return BitConverter.ToDouble(Bytes(8), 0);
				case 0x6E: // MONEYN
					U8();
					nLength = U8();
					if(nLength == 0) return null;
					if(nLength == 4) return I32() / 10000m;
					long nHigh = I32();
					return ((nHigh << 32) | (uint)I32()) / 10000m;
				case 0x6F: // DATETIMN
					U8();
					nLength = U8();
					if(nLength == 0) return null;
					if(nLength == 4) return new DateTime(1900, 1, 1).AddDays(U16()).AddMinutes(U16());
					int nDays = I32();
					uint nTicks = (uint)I32();
					return new DateTime(1900, 1, 1).AddDays(nDays).AddTicks((long)Math.Round(nTicks * (TimeSpan.TicksPerSecond / 300.0) / TimeSpan.TicksPerMillisecond) * TimeSpan.TicksPerMillisecond);
				case 0x6A: // DECIMALN
				case 0x6C: // NUMERICN
				{
					U8();
					U8();
					byte nScale = U8();
					nLength = U8();
					if(nLength == 0) return null;
					bool bPositive = U8() == 1;
					byte[] mag = new byte[16];
					Array.Copy(Bytes(nLength - 1), mag, nLength - 1);
					return new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), !bPositive, nScale);
				}
				case 0xE7: // NVARCHAR
				case 0xEF: // NCHAR
				case 0xA7: // VARCHAR
				case 0xAF: // CHAR
				{
					int nMax = U16();
					m_nPos += 5;
					byte[] data = VarData(nMax);
					if(data == null) return null;
					return nType == 0xE7 || nType == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.GetEncoding(28591).GetString(data);
				}
				case 0xA5: // BIGVARBINARY
				case 0xAD: // BIGBINARY
					return VarData(U16());
				case 0x22: // IMAGE
				case 0x23: // TEXT
				case 0x63: // NTEXT
				{
					I32();
					if(nType != 0x22)
					{
						m_nPos += 5;
					}
					nLength = I32();
					if(nLength == -1) return null;
					byte[] data = Bytes(nLength);
					if(nType == 0x22) return data;
					return nType == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.GetEncoding(28591).GetString(data);
				}
				case 0x24: // GUID
					U8();
					nLength = U8();
					if(nLength == 0) return null;
					return new Guid(Bytes(16));
			}
			throw new SqlError(8016, 16, string.Format("The stand-in does not read parameters of TDS type 0x{0:X2}.", nType));
		}

		private byte[] VarData(int nMax)
		{
			if(nMax == 0xFFFF)
			{
				return Plp();
			}
			int nLength = U16();
			return nLength == 0xFFFF ? null : Bytes(nLength);
		}
	}
}
