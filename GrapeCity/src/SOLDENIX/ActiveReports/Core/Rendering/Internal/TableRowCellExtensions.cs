/*
 * Yields the cells of a row that start in hidden columns. Rows that are not a TableRowComponent
 * yield nothing.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class TableRowCellExtensions
	{
		/// <summary>
		/// Gets cells of the hidden columns.
		/// </summary>
		/// <returns>An enumerator for cells.</returns>
		public static IEnumerable<ITableCell> GetCellsFromHiddenColumns(this ITableRow value)
		{
			if (value is TableRowComponent tableRow)
			{
				var columnIndex = 0;
				foreach (var cell in value.Cells)
				{
					if (tableRow.OwnerTable.Columns[columnIndex].Hidden)
					{
						yield return cell;
					}

					// ColSpan advances the index, so a spanning cell is judged only by its first
					// column.
					columnIndex += cell.ColSpan;
				}
			}
		}
	}
}
