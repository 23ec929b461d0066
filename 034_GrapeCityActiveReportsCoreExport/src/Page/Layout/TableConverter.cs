namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;

	/// <summary>
	/// A table as a grid: its header rows, its groups (header, details, subgroups, footer) or else its details, and its footer
	/// rows, each row's cells in their columns.
	/// </summary>
	internal static class TableConverter
	{
		public static LayoutGrid Convert(ITable table, CancellationToken cancel)
		{
			var item = (IReportItem)table;
			var grid = new LayoutGrid(item, table.Columns.Select(c => c.Width).ToArray(), new PageReportModel.Length[0], true)
			{
				Left = item.Left,
				Top = item.Top,
				Style = item.Style,
				Bookmark = item.Bookmark,
				IgnoreHeight = true,
			};
			AddRows(grid, table.Header, cancel);
			var groups = table.TableGroups ?? Enumerable.Empty<ITableGroup>();
			foreach (var group in groups)
				AddGroup(grid, group, cancel);
			// A grouped table's details are its groups' details, already added under each group.
			foreach (var detail in groups.Any() ? Enumerable.Empty<ITableDetail>() : table.Details ?? Enumerable.Empty<ITableDetail>())
				AddRows(grid, detail.Hidden ? null : detail.Rows, cancel);
			AddRows(grid, table.Footer, cancel);
			if (table is IPageRegion region)
			{
				grid.PageBreakBefore = region.PageBreakAtStart;
				grid.PageBreakAfter = region.PageBreakAtEnd;
			}
			return grid;
		}

		private static void AddGroup(LayoutGrid grid, ITableGroup group, CancellationToken cancel)
		{
			if (group.Hidden)
				return;
			AddRows(grid, group.Header, cancel);
			foreach (var detail in group.Details ?? Enumerable.Empty<ITableDetail>())
				AddRows(grid, detail.Hidden ? null : detail.Rows, cancel);
			foreach (var subGroup in group.SubGroups ?? Enumerable.Empty<ITableGroup>())
				AddGroup(grid, subGroup, cancel);
			AddRows(grid, group.Footer, cancel);
		}

		private static void AddRows(LayoutGrid grid, IEnumerable<ITableRow> rows, CancellationToken cancel)
		{
			if (rows == null)
				return;
			foreach (var row in rows.Where(r => !r.Hidden))
			{
				cancel.ThrowIfCancellationRequested();
				var gridRow = grid.AddRow(row.Height);
				int column = 0;
				foreach (var cell in row.Cells)
				{
					if (column >= gridRow.Cells.Length)
						break;
					var span = System.Math.Max(1, cell.ColSpan);
					var gridCell = gridRow.Cells[column];
					gridCell.ColumnSpan = span;
					for (int i = 1; i < span && column + i < gridRow.Cells.Length; i++)
						gridRow.Cells[column + i].ColumnSpan = 0;
					var content = cell.ReportItems?.FirstOrDefault(i => !i.Hidden);
					CellBuilder.SetReportItem(gridCell, content, cancel);
					if (content != null)
						gridCell.Style = new CellStyle(content.Style);
					column += span;
				}
			}
		}
	}
}
