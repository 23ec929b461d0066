/*
 * Copies table rows, rebuilding each row with its height and each cell with its column span and a
 * clone of its first text box. Rows are produced lazily as the caller enumerates, and null rows
 * are skipped. The copies are new row and cell objects, so each group footer in TableGroupFactory
 * gets rows of its own.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class TableRowCloner
	{
		internal static IEnumerable<TableRow> Clone(IEnumerable<TableRow> sourceRows, System.Func<System.Type, ReportItem> createElementFunc)
		{
			foreach (TableRow row in sourceRows)
			{
				if (row is not null)
				{
					yield return Clone(row, createElementFunc);
				}
			}
		}

		private static TableRow Clone(TableRow sourceRows, System.Func<System.Type, ReportItem> createElementFunc)
		{
			var clonedCells = CloneCells(sourceRows.TableCells, createElementFunc);
			
			var clonedRow = new TableRow
			{
				Height = sourceRows.Height,
			};
			clonedRow.TableCells.AddRange(clonedCells);
			
			return clonedRow;
		}

		private static TableCell[] CloneCells(IEnumerable<TableCell> sourceCells, System.Func<System.Type, ReportItem> createElementFunc)
		{
			var cells = new TableCell[sourceCells.Count()];
			for (int i = 0; i < sourceCells.Count(); i++)
			{
				var cell = sourceCells.ElementAt(i);
				// A null source cell leaves a null slot in the array, so the cloned cells keep
				// their original positions.
				if (cell is not null)
				{
					var cellClone = new TableCell
					{
						ColSpan = cell.ColSpan,
					};
					
					// Only the first report item is copied, cast to TextBox; any further items in
					// the cell are not carried over.
					if (cell.ReportItems.Count > 0)
					{
						var cellTextBox = TextBoxStyling.CloneTextBox(cell.ReportItems[0] as TextBox, createElementFunc);
						cellClone.ReportItems.Add(cellTextBox);
					}
					
					cells[i] = cellClone;
				}
			}
			return cells;
		}
	}
}
