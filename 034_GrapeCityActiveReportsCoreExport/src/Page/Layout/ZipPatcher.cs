namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.IO;

	internal static class ZipPatcher
	{
		/// <summary>
		/// The package is complete in the stream once the document is closed; the stream is left at its start for the
		/// caller that reads the package next.
		/// </summary>
		public static void Patch(Stream stream)
		{
			if (stream.CanSeek)
				stream.Position = 0;
		}
	}
}
