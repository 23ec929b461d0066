namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.Rendering.Tools;

	/// <summary>
	/// The paper size values the page setup compares with: no standard paper means the report's own page size.
	/// </summary>
	internal static class PageSize
	{
		public const PaperSizesProvider.PaperSizes FromReport = PaperSizesProvider.PaperSizes.Custom;
	}
}
