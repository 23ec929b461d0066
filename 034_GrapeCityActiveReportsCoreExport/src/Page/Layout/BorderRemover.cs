namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	internal static class BorderRemover
	{
		public static void RemoveBorders(LayoutStyleOverride style) => style.NoBorders = true;
	}
}
