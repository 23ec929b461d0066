namespace GrapeCity.ActiveReports.Export.Word.Page.Tools
{
	using GrapeCity.ActiveReports.Extensibility.Layout;

	internal static class WordLayoutAreaExtensions
	{
		/// <summary>
		/// The area takes no room (no width or no height).
		/// </summary>
		public static bool IsZeroSize(this ILayoutArea area) => area.Width <= 0 || area.Height <= 0;

		/// <summary>
		/// The area's report item is hidden.
		/// </summary>
		public static bool IsHidden(this ILayoutArea area) => area.ReportItem != null && area.ReportItem.Hidden;

		/// <summary>
		/// The stacking order the renderer gave the area on its page (0 where it gave none).
		/// </summary>
		public static int GetZIndex(this ILayoutArea area, WordRendererContext context) =>
			context.ZIndexes.TryGetValue(area, out var index) ? index : 0;
	}
}
