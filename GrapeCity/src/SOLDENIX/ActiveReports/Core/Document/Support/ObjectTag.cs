/*
 * Keeps one tag value and writes it as a 16-bit TagTypes code followed by the value, then reads
 * the same layout back into m_theTag. Save chooses the code from the value's runtime type, and
 * Load switches on that code. Strings change layout with fileVersion, so both calls need the same
 * version. Clone copies only the reference to the value.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal class ObjectTag : ICloneable
	{
		private enum TagTypes
		{
			VT_EMPTY = 0,
			VT_I2 = 2,
			VT_I4 = 3,
			VT_R4 = 4,
			VT_R8 = 5,
			VT_DECIMAL = 1,
			VT_CY = 6,
			VT_BSTR = 8,
			VT_BOOL = 11
		}

		public object m_theTag;

		internal void ClearTag()
		{
			m_theTag = null;
		}

		public bool Load(System.IO.BinaryReader reader, short fileVersion)
		{
			// Read as UInt16 but written as a short, which gives the same two bytes. Codes with no
			// case, VT_EMPTY among them, read nothing more and keep the old m_theTag.
			TagTypes tagType = (TagTypes)reader.ReadUInt16();
			switch (tagType)
			{
				case TagTypes.VT_I2:
				{
					m_theTag = reader.ReadInt16();
					break;
				}
				case TagTypes.VT_I4:
				{
					m_theTag = reader.ReadInt32();
					break;
				}
				case TagTypes.VT_R8:
				{
					m_theTag = reader.ReadDouble();
					break;
				}
				case TagTypes.VT_DECIMAL:
				{
					m_theTag = reader.ReadDecimal();
					break;
				}
				case TagTypes.VT_BOOL:
				{
					// Any non-zero short reads as true, while Save writes only 0 or 1.
					short nValue = (short)reader.ReadInt16();
					m_theTag = (nValue != 0);
					break;
				}
				case TagTypes.VT_BSTR:
				{
					if (fileVersion >= 3)
					{
						m_theTag = reader.ReadString();
					}
					else
					{
						// Before version 3, twice the character count precedes the chars. Example:
						// "abc" is stored with 6, and 6 >> 1 = 3 chars are read back.
						int nLen = (int)reader.ReadInt16();
						char[] theValue = reader.ReadChars(nLen >> 1);
						m_theTag = new string(theValue);
					}
					break;
				}
			}
			return true;
		}

		public bool Save(System.IO.BinaryWriter writer, short fileVersion)
		{
			// Only short, int, double, bool, string and decimal get a code here. Null or any other
			// type, float included, is saved as VT_EMPTY with no value.
			if (m_theTag is short)
			{
				writer.Write((short)TagTypes.VT_I2);
				writer.Write((short)m_theTag);
			}
			else if (m_theTag is int)
			{
				writer.Write((short)TagTypes.VT_I4);
				writer.Write((int)m_theTag);
			}
			else if (m_theTag is double)
			{
				writer.Write((short)TagTypes.VT_R8);
				writer.Write((double)m_theTag);
			}
			else if (m_theTag is bool)
			{
				writer.Write((short)TagTypes.VT_BOOL);
				writer.Write((short)((bool)m_theTag ? 1 : 0));
			}
			else if (m_theTag is string)
			{
				writer.Write((short)TagTypes.VT_BSTR);
				if (fileVersion >= 3)
				{
					writer.Write((string)m_theTag);
				}
				else
				{
					short nLen = (short)(((string)m_theTag).Length * 2);
					writer.Write(nLen);
					writer.Write(((string)m_theTag).ToCharArray());
				}
			}
			else if (m_theTag is decimal)
			{
				writer.Write((short)TagTypes.VT_DECIMAL);
				writer.Write((decimal)m_theTag);
			}
			else
			{
				writer.Write((short)TagTypes.VT_EMPTY);
			}
			return true;
		}

		public object Clone()
		{
			ObjectTag clone = new ObjectTag();
			clone.m_theTag = m_theTag;
			return clone;
		}
	}
}
