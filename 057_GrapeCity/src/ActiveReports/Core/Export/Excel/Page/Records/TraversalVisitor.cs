using System;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (ExcelExport, PageTraverser): writes each text area of the page into the cells that
	/// the current page map gives it: a number as a number, other values as the text the report shows.
	/// </summary>
	internal sealed class TraversalVisitor
	{
		private readonly ExportContext context;
		private readonly TraversalState state;

		public TraversalVisitor(ExportContext context, TraversalState state)
		{
			this.context = context;
			this.state = state;
		}

		/// <summary>The areas that take cells: text items (their own children are lines of their text).</summary>
		public static bool TakesCells(ILayoutArea area) => area.ReportItem is ITextItem;

		public bool Visit(ILayoutArea area)
		{
			if (!TakesCells(area))
				return true;
			if (state.CurrentPageMap != null && state.CurrentPageMap.TryGetValue(area, out var cells))
				context.SetCell(cells, CellValue(area));
			return false;
		}

		private static object CellValue(ILayoutArea area)
		{
			var item = (ITextItem)area.ReportItem;
			switch (item.Value)
			{
				case byte _: case short _: case int _: case long _: case float _: case double _: case decimal _:
					return Convert.ToDouble(item.Value);
			}
			return area.ContentRange is ITextContentRange range ? range.Text : item.ContentValue;
		}
	}
}
