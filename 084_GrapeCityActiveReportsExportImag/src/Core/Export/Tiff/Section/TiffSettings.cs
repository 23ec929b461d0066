using GrapeCity.ActiveReports.Export.Image.Tiff.Section;

namespace GrapeCity.ActiveReports.Core.Export.Tiff.Section
{
	/// <summary>Settings of the cross-platform TIFF export of section document pages.</summary>
	public class TiffSettings
	{
		public int DpiX { get; set; } = 200;
		public int DpiY { get; set; } = 196;
		/// <summary>Kept for the caller: the pages are written in colour, so no bilevel dithering is done.</summary>
		public bool Dither { get; set; }
		public CompressionScheme CompressionScheme { get; set; } = CompressionScheme.Ccitt3;
	}
}
