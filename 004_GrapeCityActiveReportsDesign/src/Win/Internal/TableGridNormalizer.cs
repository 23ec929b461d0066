/*
 * Turns recognized table cells into a complete rectangular grid. It sizes a grid from the largest
 * row and column extents, then places cells in reading order. A cell whose slot is taken shifts
 * right, and the grid grows when needed. Cells starting in header rows become column headers, with
 * spans trimmed to the header area. Gaps are filled with 1×1 empty placeholders. Each row height
 * and column width is the largest share of any cell's polygon size spread over its span. The
 * returned list holds each distinct cell once, in row-major order of first appearance.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class TableGridNormalizer
    {
        /// <summary>
        /// Size of each placeholder cell's polygon, and the step between neighbouring placeholders.
        /// </summary>
        private const float DefaultWidth = 1f;
        private const float DefaultHeight = 1f;

        public static List<GridCell> Normalize(IList<DocumentTableCell> cells, out float[] rowHeights, out float[] colWidths)
        {
            // Null or empty input gives empty size arrays and an empty list, without building a
            // grid.
            if (cells == null || cells.Count == 0)
            {
                rowHeights = new float[0];
                colWidths = new float[0];
                return new List<GridCell>();
            }

            // Extents are end indices, e.g. a cell at row 2 with span 2 needs 4 rows.
            int totalRows = cells.Max(c => c.RowIndex + c.RowSpan);
            int totalCols = cells.Max(c => c.ColumnIndex + c.ColumnSpan);
            // First row index past all column-header and stub-head cells, e.g. a header at row 0
            // with span 2 gives 2. With no such cells it is 0, and no cell is reclassified.
            int maxHeaderRow = cells.Any(c => c.Kind == CellKind.ColumnHeader || c.Kind == CellKind.StubHead)
                ? cells.Where(c => c.Kind == CellKind.ColumnHeader || c.Kind == CellKind.StubHead).Max(c => c.RowIndex + c.RowSpan)
                : 0;

            var grid = CreateEmptyGrid(totalRows, totalCols);
            // Placing in row-then-column order lets earlier cells claim their slots first; a later
            // cell that collides is pushed right.
            var orderedCells = cells.OrderBy(c => c.RowIndex).ThenBy(c => c.ColumnIndex).ToList();

            foreach (var cell in orderedCells)
            {
                var normalizedCell = new GridCell(cell);
                PlaceCell(grid, normalizedCell, maxHeaderRow);
            }

            // After this step no slot is null. The sizing loop reads cell.Cell, and Flatten treats
            // every slot as a cell, so both depend on it.
            FillEmptyCells(grid, cells);

            rowHeights = new float[grid.Count];
            // Array lengths follow the grid after any expansion during placement, and each cell's
            // indices were rewritten to where it was placed. So the loops below stay in range.
            colWidths = new float[grid[0].Count];

            foreach (var row in grid)
            {
                foreach (var cell in row)
                {
                    // Only the first bounding polygon of a cell is measured.
                    var polygon = cell.Cell.BoundingRegions.First();

                    // A spanning cell's size is split evenly, e.g. height 60 over 3 rows is 20 per
                    // row. Each row keeps the maximum share seen. A zero span yields 0, and the
                    // loops below then do not run.
                    float cellHeight = cell.RowSpan > 0 ? polygon.Height / (float)cell.RowSpan : 0;
                    float cellWidth = cell.ColumnSpan > 0 ? polygon.Width / (float)cell.ColumnSpan : 0;

                    int endRow = cell.RowIndex + cell.RowSpan;
                    int endCol = cell.ColumnIndex + cell.ColumnSpan;

                    for (int r = cell.RowIndex; r < endRow; r++)
                    {
                        rowHeights[r] = Math.Max(rowHeights[r], cellHeight);
                    }

                    for (int c = cell.ColumnIndex; c < endCol; c++)
                    {
                        colWidths[c] = Math.Max(colWidths[c], cellWidth);
                    }
                }
            }

            return Flatten(grid);
        }

        private static void PlaceCell(List<List<GridCell>> grid, GridCell cell, int maxHeaderRow)
        {
            int cols = grid[0].Count;

            int currentRow = cell.RowIndex;
            int currentCol = cell.ColumnIndex;

            // The row never changes; only the column moves right or the grid grows. For example, a
            // 1×1 cell wanting (0,1) behind a 1×2 cell at (0,0) moves to column 2. If the grid has
            // only 2 columns, one column is added and the cell fits at (0,2).
            while (!CanFit(grid, cell, currentRow, currentCol))
            {
                // Missing rows are handled before missing columns, and each pass of the loop fixes
                // one cause before fitting is tested again.
                if (currentRow + cell.RowSpan > grid.Count)
                {
                    ExpandRows(grid, currentRow + cell.RowSpan);
                }
                else if (currentCol + cell.ColumnSpan > cols)
                {
                    int additionalCols = currentCol + cell.ColumnSpan - cols;
                    ExpandColumns(grid, additionalCols);
                    cols = grid[0].Count;
                }
                else if (currentCol >= cols)
                {
                    ExpandColumns(grid, 1);
                    cols = grid[0].Count;
                }
                else
                {
                    currentCol++;
                }
            }

            // The actual slot is written back so later sizing and header checks use the placed
            // position, not the recognized one.
            if (cell.RowIndex != currentRow || cell.ColumnIndex != currentCol)
            {
                cell.ColumnIndex = currentCol;
                cell.RowIndex = currentRow;
            }

            // A cell that starts in the header rows is made a column header, and its span is cut
            // so it ends at maxHeaderRow. For example, row 1 with span 3 and maxHeaderRow 2
            // becomes span 1.
            if (currentRow < maxHeaderRow)
            {
                cell.Kind = CellKind.ColumnHeader;
                cell.RowSpan = cell.RowIndex + cell.RowSpan > maxHeaderRow
                    ? Math.Max(1, (int)(maxHeaderRow - cell.RowIndex))
                    : cell.RowSpan;
            }

            // The same GridCell instance goes into every slot it covers. Flatten relies on this to
            // return it once.
            FillCell(grid, cell, currentRow, currentCol);
        }

        private static void FillCell(List<List<GridCell>> grid, GridCell cell, int row, int col)
        {
            for (int i = 0; i < cell.RowSpan; i++)
            {
                for (int j = 0; j < cell.ColumnSpan; j++)
                {
                    grid[row + i][col + j] = cell;
                }
            }
        }

        /// <summary>
        /// Fails if the span runs past the grid edge or if any covered slot is already filled.
        /// </summary>
        private static bool CanFit(List<List<GridCell>> grid, GridCell cell, int row, int col)
        {
            int totalRows = grid.Count;
            int totalCols = grid[0].Count;

            if (row + cell.RowSpan > totalRows || col + cell.ColumnSpan > totalCols)
                return false;

            for (int r = 0; r < cell.RowSpan; r++)
            {
                for (int c = 0; c < cell.ColumnSpan; c++)
                {
                    if (grid[row + r][col + c] != null)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Placeholders are laid out from the smallest X and Y among all cells' first polygons,
        /// stepping one default unit per grid index. For example, with minimum X 10, column 3 gets
        /// X 13. Being 1×1, they add at most 1 to a row height or column width.
        /// </summary>
        private static void FillEmptyCells(List<List<GridCell>> grid, IList<DocumentTableCell> cells)
        {
            int rows = grid.Count;
            int cols = grid[0].Count;

            var minXInTable = cells.Min(x => x.BoundingRegions.First().X);
            var minYInTable = cells.Min(x => x.BoundingRegions.First().Y);

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    if (grid[r][c] == null)
                    {
                        var emptyCellX = minXInTable + (c * DefaultWidth);
                        var emptyCellY = minYInTable + (r * DefaultHeight);

                        grid[r][c] = new GridCell(new DocumentTableCell(
                            r,
                            c,
                            1,
                            1,
                            "",
                            CellKind.Content,
                            new List<Polygon>
                            {
                                new Polygon(emptyCellX, emptyCellY, DefaultWidth, DefaultHeight)
                            }));
                    }
                }
            }
        }

        /// <summary>
        /// Appends null-filled rows of the current width until the count reaches requiredRows. It
        /// does nothing if there are already enough.
        /// </summary>
        private static void ExpandRows(List<List<GridCell>> grid, int requiredRows)
        {
            if (requiredRows <= grid.Count) return;

            int cols = grid[0].Count;
            int currentRows = grid.Count;

            while (currentRows < requiredRows)
            {
                var newRow = new List<GridCell>(cols);
                for (int i = 0; i < cols; i++)
                {
                    newRow.Add(null);
                }
                grid.Add(newRow);
                currentRows++;
            }
        }

        /// <summary>
        /// Adds the same number of nulls to every row, so the grid stays rectangular.
        /// </summary>
        private static void ExpandColumns(List<List<GridCell>> grid, int addCols)
        {
            if (addCols <= 0) return;

            foreach (var row in grid)
            {
                for (int i = 0; i < addCols; i++)
                {
                    row.Add(null);
                }
            }
        }

        /// <summary>
        /// Scans row by row and keeps each instance the first time it is seen. A spanning cell is
        /// therefore listed at its top-left slot position in the order.
        /// </summary>
        private static List<GridCell> Flatten(List<List<GridCell>> grid)
        {
            var result = new List<GridCell>();
            var unique = new HashSet<GridCell>();

            int rowsCount = grid.Count;
            int colsCount = grid[0].Count;

            for (int r = 0; r < rowsCount; r++)
            {
                for (int c = 0; c < colsCount; c++)
                {
                    var cell = grid[r][c];
                    if (!unique.Contains(cell))
                    {
                        unique.Add(cell);
                        result.Add(cell);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Every slot starts null, which CanFit reads as free.
        /// </summary>
        private static List<List<GridCell>> CreateEmptyGrid(int rows, int cols)
        {
            var grid = new List<List<GridCell>>(rows);
            for (int r = 0; r < rows; r++)
            {
                var row = new List<GridCell>(cols);
                for (int c = 0; c < cols; c++)
                {
                    row.Add(null);
                }
                grid.Add(row);
            }
            return grid;
        }
    }
}
