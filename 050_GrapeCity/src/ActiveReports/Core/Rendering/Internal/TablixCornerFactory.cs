/*
 * Builds the rendered tablix corner from its definition and leaves out hidden header levels. The
 * row and column spans of each cell are recounted over the visibility arrays. A cell whose first
 * visible position lies after its own position is held back under that position. It is emitted
 * when an empty definition cell is reached there. Rows that end with no cells are dropped, and a
 * null definition yields null.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class TablixCornerFactory
    {
        public static TablixCorner2 Create(IReportRenderingContext renderingContext,
            TablixCorner definition, IDataScopeInternal dataScope, bool[] colLevelVisibilities, bool[] rowLevelVisibilities)
        {

            IReportItem getReportItem(ReportItem reportItem)
                => renderingContext.CreateReportItem(reportItem, dataScope);

            if (definition == null)
                return null;

            var rows = new List<TablixCornerRow2>();
            // Keyed by the (row, column) of the first visible position that a cell spans; entries
            // are removed once they are placed.
            var notRenderedMergedCells = new Dictionary<(int, int), TablixCornerCell2>();
            for (var rowIndex = 0; rowIndex < definition.TablixCornerRows.Count; rowIndex++)
            {
                var cornerRow = definition.TablixCornerRows[rowIndex];

                var cells = new List<TablixCornerCell2>();

                for (var colIndex = 0; colIndex < cornerRow.TablixCornerCell.Count; colIndex++)
                {
                    var cornerCell = cornerRow.TablixCornerCell[colIndex];
                    // A cell with its own contents is never replaced by a held-back cell, even
                    // when one waits for its position.
                    if (cornerCell.CellContents == null && notRenderedMergedCells.TryGetValue((rowIndex, colIndex), out var mergedContents))
                    {
                        cells.Add(mergedContents);
                        notRenderedMergedCells.Remove((rowIndex, colIndex));
                    }
                    else
                    {                    
                        var rowSpan = getSpan(rowIndex, cornerCell.CellContents?.RowSpan ?? 1, rowLevelVisibilities, out var adjustedRowIndex);
                        if (adjustedRowIndex == -1)
                            continue; // the rows spanned by the cell are invisible.
                        var colSpan = getSpan(colIndex, cornerCell.CellContents?.ColSpan ?? 1, colLevelVisibilities, out var adjustedColIndex);
                        if (adjustedColIndex == -1)
                            continue; // the column is invisible.

                        var rdlContents = cornerCell.CellContents;
                        var contents = rdlContents?.ReportItem.IfNotNull(getReportItem);

                        // Example: a cell at row 0 with RowSpan 2, where level 0 is hidden and
                        // level 1 visible, gets adjustedRowIndex 1 and rowSpan 1. It is therefore
                        // stored for position (1, 0) and not added to row 0.
                        if (adjustedRowIndex > rowIndex || adjustedColIndex > colIndex)
                        {
                            notRenderedMergedCells.Add((adjustedRowIndex, adjustedColIndex),
                                new TablixCornerCell2(new CellContents2(colSpan, rowSpan, contents)));
                        }
                        else
                        {
                            // Unlike the held-back case, an empty cell here gets null contents
                            // rather than a CellContents2 that wraps a null item.
                            var cellContents = contents != null
                                ? new CellContents2(colSpan, rowSpan, contents)
                                : null;
                            var cell = new TablixCornerCell2(cellContents);
                            cells.Add(cell);
                        }
                    }
                }

                if (cells.Count > 0)
                {
                    rows.Add(new TablixCornerRow2(cells.ToItemCollection()));
                }
            }

            return new TablixCorner2(rows.ToItemCollection());
        }

        /// <summary>
        /// Counts the visible indices in [currentIndex, currentIndex + span) and sets adjustedIndex
        /// to the first of them, or to -1 when none is visible. For example, visibilities [true,
        /// false, true] with span 3 from index 0 return 2, with adjustedIndex 0. An index past the
        /// array end throws.
        /// </summary>
        private static int getSpan(int currentIndex, int span, bool[] visibilities, out int adjustedIndex)
        {
            // There are no tablix members. All is visible.
            if (visibilities.Length == 0)
            {
                // Zero rather than currentIndex, so Create never sees a later position and places
                // each cell in its own row.
                adjustedIndex = 0;
                return span;
            }

            adjustedIndex = -1;
            var retVal = 0;
            var end = currentIndex + span;
            for (var i = currentIndex; i < end; i++)
            {
                if (visibilities[i])
                {
                    retVal++;
                    if (adjustedIndex == -1)
                        adjustedIndex = i;
                }
            }

            return retVal;
        }
    }
}
