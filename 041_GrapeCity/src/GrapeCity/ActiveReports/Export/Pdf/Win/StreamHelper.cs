/*
 * Copies input to output in 4096-byte chunks until Read returns 0, starting from the current
 * positions and leaving both streams open.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Export.Pdf.Win
{
	internal static class StreamHelper
	{
		public static void Copy(Stream input, Stream output)
		{
			byte[] buffer = new byte[4096];
			int read;
			while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, read);
			}
		}
	}
}
