using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Looks at a device-independent bitmap (a BITMAPINFOHEADER, its colour table and bits; a leading "BM" file
	/// header is skipped) to tell a two-colour (1 bit per pixel) bitmap and its colours (written from its callers,
	/// the pattern brush record and the graphics adapter's mask handling).
	/// </summary>
	internal static class DibColorAnalyzer
	{
		private const int FileHeaderSize = 14;

		public static bool IsMonochrome(byte[] dib)
		{
			int header = HeaderOffset(dib);
			return header >= 0 && BitCount(dib, header) == 1;
		}

		/// <summary>
		/// True for a 1 bit per pixel bitmap; <paramref name="foreColor"/> is its colour table's first entry (bit 0)
		/// and <paramref name="backColor"/> its second (bit 1).
		/// </summary>
		public static bool Is2Colored(byte[] dib, out Color foreColor, out Color backColor)
		{
			foreColor = backColor = Color.Empty;
			int header = HeaderOffset(dib);
			if (header < 0 || BitCount(dib, header) != 1)
				return false;
			int size = BitConverter.ToInt32(dib, header);
			int table = header + size;
			// A core header's colour table holds RGB triples, the later headers' RGB quads.
			int entry = size == 12 ? 3 : 4;
			if (dib.Length < table + entry * 2)
				return false;
			foreColor = Color.FromArgb(dib[table + 2], dib[table + 1], dib[table]);
			backColor = Color.FromArgb(dib[table + entry + 2], dib[table + entry + 1], dib[table + entry]);
			return true;
		}

		private static int HeaderOffset(byte[] dib)
		{
			if (dib == null)
				return -1;
			int offset = dib.Length > 1 && dib[0] == (byte)'B' && dib[1] == (byte)'M' ? FileHeaderSize : 0;
			// The info header starts with its own size; 12 is the oldest (core) header.
			return dib.Length >= offset + 16 && BitConverter.ToInt32(dib, offset) >= 12 ? offset : -1;
		}

		private static int BitCount(byte[] dib, int header)
		{
			// BITMAPCOREHEADER keeps the bit count at byte 10, the later headers at byte 14.
			return BitConverter.ToInt32(dib, header) == 12
				? BitConverter.ToUInt16(dib, header + 10)
				: BitConverter.ToUInt16(dib, header + 14);
		}
	}
}
