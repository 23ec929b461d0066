/*
 * Fingerprints image bytes by splitting them into four equal slices and taking a Crc32 of each.
 * Two instances are equal only when all four checksums match.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class ImageCrc
	{
		private Crc32[] parts = new Crc32[4];

		public ImageCrc(byte[] data)
		{
			// Slice length rounds down. For example, 10 bytes give slices of 2 bytes starting at
			// 0, 2, 4 and 6, so the last two bytes are not covered.
			int l = data.Length / 4;

			for (int index = 0; index < 4; index++)
			{
				parts[index] = new Crc32(data, index * l, l);
			}
		}

		public Crc32[] Value => parts;

	    public override bool Equals(object o)
		{
			bool result = true;
			ImageCrc that = (ImageCrc)o;
			for (int index = 0; index < 4; index++)
			{
				if (!that.parts[index].Equals(parts[index]))
				{
					result = false;
					break;
				}
			}

			return result;
		}

		public override int GetHashCode()
		{
			int hashCode = 0;
			for (int index = 0; index < 4; index++)
			{
				hashCode ^= parts[index].Value;
			}

			return hashCode;
		}
	}
}
