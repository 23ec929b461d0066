using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Word.Settings
{
	/// <summary>
	/// The paper size and orientation that a Word export puts on the report's pages; the defaults (FromReport and the
	/// default paper size) keep the report's own.
	/// </summary>
	public sealed class WordPageSettings
	{
		public enum PageOrientation
		{
			FromReport,
			Portrait,
			Landscape
		}

		public PageOrientation Orientation { get; set; }

		public PaperSizesProvider.PaperSizes PaperSize { get; set; }
	}
}
