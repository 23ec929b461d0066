using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (ExcelExport, SheetBuilder): walks a laid out page's header, body and footer areas,
	/// parents before their children.
	/// </summary>
	internal static class LayoutTraverser
	{
		public static void Traverse(PageTraverser traverser, ILayoutPage page)
		{
			Traverse(traverser, page.Header);
			Traverse(traverser, page.BodyArea);
			Traverse(traverser, page.Footer);
		}

		private static void Traverse(PageTraverser traverser, ILayoutArea area)
		{
			if (area == null || !traverser.Visit(area) || area.Children == null)
				return;
			foreach (var child in area.Children)
				Traverse(traverser, child);
		}
	}
}
