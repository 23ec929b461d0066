using System.Drawing;
using System.IO;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// Reads the EMF field types the records share (written from its callers): a SizeL and the strings of the
	/// text-out records.
	/// </summary>
	internal static class EmfReader
	{
		/// <summary>Reads a SizeL: two 32-bit integers, cx then cy.</summary>
		public static Size ReadSize(BinaryReader reader)
		{
			int cx = reader.ReadInt32();
			int cy = reader.ReadInt32();
			return new Size(cx, cy);
		}

		/// <summary>Reads <paramref name="count"/> UTF-16 characters; the text ends at the first NUL.</summary>
		public static string GetNullTermString(BinaryReader reader, int count)
		{
			return CutAtNull(Encoding.Unicode.GetString(reader.ReadBytes(count * 2)));
		}

		/// <summary>Reads <paramref name="count"/> 8-bit characters; the text ends at the first NUL.</summary>
		public static string GetNullTermStringASCII(BinaryReader reader, int count)
		{
			return CutAtNull(Encoding.Default.GetString(reader.ReadBytes(count)));
		}

		private static string CutAtNull(string text)
		{
			int end = text.IndexOf('\0');
			return end < 0 ? text : text.Substring(0, end);
		}
	}
}
