namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.PageReportModel;

	internal static class LayoutGeometry
	{
		public static Length Bottom(ILayoutElement element) => element.Top + element.Height;

		public static Length Right(ILayoutElement element) => element.Left + element.Width;
	}
}
