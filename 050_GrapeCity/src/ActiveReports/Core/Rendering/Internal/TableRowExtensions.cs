using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class TableRowExtensions
    {
        /// <summary>
        /// Returns the collection of ITableCell for the given ITableRow,
        /// such that the cells start in a column that is marked as hidden.
        /// The column index advances by the column span of each cell.
        /// </summary>
        public static IEnumerable<ITableCell> GetCellsFromHiddenColumns(this ITableRow row)
        {
            // Rows that are not TableRowComponent have no parent table to consult, so they yield
            // nothing.
            var rowSpec = row as TableRowComponent;
            if (rowSpec != null)
            {
                int colIndex = 0;
                foreach (var cell in row.Cells)
                {
                    // The column is looked up by the cell's starting index; a cell spanning into a
                    // hidden column is returned only if its first column is hidden.
                    if (rowSpec.ParentTable.Columns[colIndex].Hidden)
                        yield return cell;
                    colIndex += cell.ColSpan;
                }
            }
        }
    }
}
