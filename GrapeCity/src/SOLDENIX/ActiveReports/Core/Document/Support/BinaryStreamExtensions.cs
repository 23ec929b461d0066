/*
 * Reads and writes length-prefixed byte arrays and tagged data blocks. ReadArray returns null for
 * a negative length. ReadData's tag selects the form: -1 gives null, 0 gives a string re-encoded
 * as UTF-8 bytes, and 1 gives a length-prefixed array; any other tag throws. WriteData always
 * writes tag 1 for non-null data.
 */
using System;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal static class BinaryStreamExtensions
	{
		public static byte[] ReadArray(this BinaryReader reader)
		{
			int num = reader.ReadInt32();
			if (num < 0)
			{
				return null;
			}
			return reader.ReadBytes(num);
		}

		public static void WriteArray(this BinaryWriter writer, byte[] array)
		{
			writer.Write(array.Length);
			writer.Write(array);
		}

		public static byte[] ReadData(this BinaryReader reader)
		{
			int num = reader.ReadInt32();
			if (num == -1)
			{
				return null;
			}
			if (num == 0)
			{
				string s = reader.ReadString();
				return new UTF8Encoding().GetBytes(s);
			}
			if (num == 1)
			{
				return reader.ReadArray();
			}
			throw new ArgumentException("Unknown type of persistance:" + num.ToString());
		}

		public static void WriteData(this BinaryWriter writer, byte[] data)
		{
			if (data == null)
			{
				writer.Write(-1);
				throw new ApplicationException("Couldn't persist this resource");
			}
			writer.Write(1);
			writer.WriteArray(data);
		}
	}
}
