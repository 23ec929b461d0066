using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (ExcelExport, LayoutTraverser): hands each layout area to the visitor, which says
	/// whether the area's children are visited too.
	/// </summary>
	internal sealed class PageTraverser
	{
		private readonly TraversalVisitor visitor;

		public PageTraverser(TraversalVisitor visitor)
		{
			this.visitor = visitor;
		}

		public bool Visit(ILayoutArea area) => visitor.Visit(area);
	}
}
