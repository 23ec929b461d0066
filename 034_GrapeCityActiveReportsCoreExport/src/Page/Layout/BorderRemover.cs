namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	internal static class BorderRemover
	{
		public static void RemoveBorders(cu style) => style.NoBorders = true;
	}
}
