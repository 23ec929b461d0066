/*
 * Copies table rows lazily, keeping each row's height and each cell's ColSpan. For a cell's first
 * report item it adds a copy made by TextBoxStyleApplier.CloneTextBox. The copies can then be
 * given to several groups without sharing objects.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class TableRowCloner
	{
		internal static IEnumerable<TableRow> Clone(IEnumerable<TableRow> sourceRows)
		{
			using IEnumerator<TableRow> enumerator = sourceRows.GetEnumerator();
			while (enumerator.MoveNext())
			{
				TableRow tableRow = enumerator.Current;
				if (tableRow != null)
				{
					// Null source rows are dropped, so the output can be shorter than the input.
					yield return Clone(tableRow);
				}
			}
		}

		private static TableRow Clone(TableRow source)
		{
			TableCell[] sourceCells = CloneCells(source.TableCells);
			TableRow tableRow = new TableRow
			{
				Height = source.Height
			};
			tableRow.TableCells.AddRange(sourceCells);
			return tableRow;
		}

		/// <summary>
		/// A null source cell leaves a null slot at the same index, keeping positions aligned. Only
		/// the first report item of a cell is copied.
		/// </summary>
		private static TableCell[] CloneCells(IEnumerable<TableCell> sourceCells)
		{
			TableCell[] array = new TableCell[sourceCells.Count()];
			for (int i = 0; i < sourceCells.Count(); i++)
			{
				TableCell tableCell = sourceCells.ElementAt(i);
				if (tableCell != null)
				{
					TableCell clonedCell = new TableCell
					{
						ColSpan = tableCell.ColSpan
					};
					if (tableCell.ReportItems.Count > 0)
					{
						TextBox item = TextBoxStyleApplier.CloneTextBox(tableCell.ReportItems[0] as TextBox);
						clonedCell.ReportItems.Add(item);
					}
					array[i] = clonedCell;
				}
			}
			return array;
		}
	}
}
