using System.Collections.Generic;
using GrapeCity.ActiveReports.Export.Excel.Page;
using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its callers (ExcelExport, EncryptedWorkbookExporter): splits the laid out pages into sheets as
	/// the sheet mode says (all pages on one sheet, a sheet a page, or a sheet a report section), stacks each sheet's
	/// pages one below the other, makes the sheet's columns and rows from the edges of the areas that take cells,
	/// and maps each such area to its cells.
	/// </summary>
	internal static class SheetBuilder
	{
		public static IEnumerable<PageSection> BuildSheets(EvaluationSettings evalSettings, IEnumerable<ILayoutPage> pages, ExcelExportSettings settings)
		{
			var run = new List<ILayoutPage>();
			foreach (var page in pages)
			{
				if (run.Count > 0 && (settings.SheetMode == SheetMode.PagePerSheet
					|| settings.SheetMode == SheetMode.SectionPerSheet && page.GroupIndex != run[0].GroupIndex))
				{
					yield return Build(run);
					run = new List<ILayoutPage>();
				}
				run.Add(page);
			}
			if (run.Count > 0)
				yield return Build(run);
		}

		public static ExcelWorksheet OpenSheet(ExportContext context, PageSection sheetInfo)
		{
			var sheet = context.AddSheet(sheetInfo);
			var boundaries = sheetInfo.BoundaryInfo;
			for (int column = 1; column <= boundaries.ColumnCount; column++)
				context.SetColumnWidth(column, boundaries.ColumnWidth(column));
			for (int row = 1; row <= boundaries.RowCount; row++)
				context.SetRowHeight(row, boundaries.RowHeight(row));
			return sheet;
		}

		private static PageSection Build(List<ILayoutPage> pages)
		{
			var layouts = new List<PageLayout>();
			var columnEdges = new List<float>();
			var rowEdges = new List<float>();
			float offset = 0;
			foreach (var page in pages)
			{
				var items = new List<PageItem>();
				Collect(page.Header, offset, items);
				Collect(page.BodyArea, offset, items);
				Collect(page.Footer, offset, items);
				foreach (var item in items)
				{
					columnEdges.Add(item.Left);
					columnEdges.Add(item.Right);
					rowEdges.Add(item.Top);
					rowEdges.Add(item.Bottom);
				}
				layouts.Add(new PageLayout(page, items));
				offset += page.Height;
			}

			var boundaries = new PageBoundaries(columnEdges, rowEdges);
			foreach (var layout in layouts)
			{
				var map = new Dictionary<ILayoutArea, AreaRenderInfo>();
				foreach (var item in layout.Items)
					map[item.Area] = boundaries.Locate(item);
				layout.SetMap(map);
			}
			return new PageSection(pages[0].PageNumber, boundaries, layouts);
		}

		private static void Collect(ILayoutArea area, float offset, List<PageItem> items)
		{
			if (area == null)
				return;
			if (TraversalVisitor.TakesCells(area))
			{
				items.Add(new PageItem(area, area.Left, area.Top + offset));
				return;
			}
			if (area.Children == null)
				return;
			foreach (var child in area.Children)
				Collect(child, offset, items);
		}
	}
}
