using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller ImageCrc: the standard CRC-32 (IEEE 802.3, reflected polynomial
	/// 0xEDB88320) of a slice of a buffer. Two checksums are equal when their values are.
	/// </summary>
	internal sealed class Crc32
	{
		private static readonly uint[] Table = CreateTable();

		private readonly int value;

		public Crc32(byte[] data, int offset, int count)
		{
			uint crc = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
			{
				crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			value = unchecked((int)(crc ^ 0xFFFFFFFFu));
		}

		public int Value => value;

		public override bool Equals(object obj)
		{
			return obj is Crc32 other && other.value == value;
		}

		public override int GetHashCode()
		{
			return value;
		}

		private static uint[] CreateTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[n] = c;
			}
			return table;
		}
	}
}
