/*
 * Compresses a byte array by wrapping it in a memory stream, passing it to ZlibExtensions.Compress
 * and returning that stream's bytes.
 */
using GrapeCity.ActiveReports.Core.Document.JaldaFen.ZLib;
using System.Linq;
using System.IO;

namespace CalroRenamics.ZLib
{
    internal static class PdfZlibExtensions
    {
		internal static byte[] Compress(this byte[] data)
		{
			var stream = ZlibExtensions.Compress(new MemoryStream(data));
			return stream.ToArray();
		}

	}
}
