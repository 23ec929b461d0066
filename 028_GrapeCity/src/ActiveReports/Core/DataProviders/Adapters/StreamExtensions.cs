/*
 * Reads what remains of a stream into a string; disposing the StreamReader also closes the stream.
 */
using System.IO;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal static class StreamExtensions
	{
		public static string ReadToEnd(this Stream stream)
		{
			using (var reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
