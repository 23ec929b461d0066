/*
 * Turns an OCR table's cell list into a dense grid with no overlaps. The grid is sized from the
 * farthest row and column ends. Cells are placed in reading order, and a cell whose slot is taken
 * is pushed right or the grid grows. Remaining holes become empty 1x1 cells. Row heights and
 * column widths are then derived from cell polygons, and each distinct cell is returned once in
 * reading order. The grid is a list of rows that always keep the same length.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Tools;

/// <summary>
/// Mutable copy of a cell's layout values, so placement can move, re-span or relabel it while the
/// source cell stays reachable through Cell for its polygon.
/// </summary>
internal class DocumentTableCellWrapper
{
    private DocumentTableCell _cell;
    public DocumentTableCellWrapper(DocumentTableCell cell)
    {
        _cell = cell;
        RowIndex = cell.RowIndex;
        ColumnIndex = cell.ColumnIndex;
        RowSpan = cell.RowSpan;
        ColumnSpan = cell.ColumnSpan;
        Content = cell.Content;
        Kind = cell.Kind;
    }
    public int RowIndex { get;  set; }
    public int ColumnIndex { get; set; }
    public int ColumnSpan { get; set; }
    public int RowSpan { get; set; }
    public string Content { get; set; }
    public CellKind Kind { get; set; }

    public DocumentTableCell Cell => _cell;
}

internal static class TableItemsNormalizer
{
    /// <summary>
    /// Size of the placeholder polygons given to filled-in empty cells.
    /// </summary>
    private const float DefaultWidth = 1f;
    private const float DefaultHeight = 1f;
    public static List<DocumentTableCellWrapper> Normalize(IList<DocumentTableCell> cells, 
        out float[] rowHeights, out float[] colWidths)
    {
        if (cells == null || cells.Count == 0)
        {
            rowHeights = Array.Empty<float>();
            colWidths = Array.Empty<float>();
            return new List<DocumentTableCellWrapper>();
        }

        // The grid starts at the farthest end of any cell, e.g. a cell at row 2 spanning 3 rows
        // needs 5 rows.
        int totalRows = cells.Max(c => c.RowIndex + c.RowSpan);
        int totalCols = cells.Max(c => c.ColumnIndex + c.ColumnSpan);

        // maxHeaderRow is the first row below every RowHeader or ColumnHeader cell; with no
        // headers it is 0 and PlaceCell relabels nothing.
        int maxHeaderRow = cells.Any(c => c.Kind == CellKind.RowHeader || c.Kind == CellKind.ColumnHeader)
            ? cells.Where(c => c.Kind == CellKind.RowHeader || c.Kind == CellKind.ColumnHeader).Max(c => c.RowIndex + c.RowSpan)
            : 0;

        var grid = CreateEmptyGrid(totalRows, totalCols);

        // Placing in row, then column, order lets earlier cells claim slots first, so a later cell
        // that collides is pushed right.
        var orderedCells = cells.OrderBy(c => c.RowIndex).ThenBy(c => c.ColumnIndex);

        foreach (var cell in orderedCells)
        {
            var wrapper = new DocumentTableCellWrapper(cell);
            PlaceCell(grid, wrapper, maxHeaderRow);
        }

        // Filling holes first puts a wrapper with a bounding region in every slot, which the
        // sizing loop below reads.
        FillEmptyCells(grid, cells);

        rowHeights = new float[grid.Count];
        // Column count is read from the first row because all rows keep the same length.
        colWidths = new float[grid[0].Count];

        // Each row height is the largest per-row share of any cell covering that row, e.g. a cell
        // 60 tall spanning 3 rows adds 20 to each. A spanning cell is visited once per covered
        // slot, and Max makes the repeats harmless.
        foreach (var row in grid)
        {
            foreach (var wrapper in row)
            {
                var belongsToPolygon = wrapper.Cell.BoundingRegions.First();
                // A zero span yields 0 instead of dividing by zero.
                float oneRowheight = wrapper.RowSpan > 0 ? belongsToPolygon.Height / wrapper.RowSpan : 0;
                float oneColWidth = wrapper.ColumnSpan > 0 ? belongsToPolygon.Width / wrapper.ColumnSpan : 0;
                int rowEnd = wrapper.RowIndex + wrapper.RowSpan;
                int colEnd = wrapper.ColumnIndex + wrapper.ColumnSpan;
                for (int r = wrapper.RowIndex; r < rowEnd; r++)
                    rowHeights[r] = Math.Max(rowHeights[r], oneRowheight);
                for (int c = wrapper.ColumnIndex; c < colEnd; c++)
                    colWidths[c] = Math.Max(colWidths[c], oneColWidth);
            }
        }

        return Flatten(grid);
    }
    
    /// <summary>
    /// Searches the cell's own row, starting at its column, for the first free block and grows the
    /// grid when the block runs past an edge. The row never changes; only the column moves right.
    /// </summary>
    private static void PlaceCell(List<List<DocumentTableCellWrapper>> grid, DocumentTableCellWrapper cell, int maxHeaderRow)
    {
        int rowCount = grid.Count;
        int colCount = grid[0].Count;

        int r = cell.RowIndex;
        int c = cell.ColumnIndex;

        // Each pass either grows the grid or moves one column right. Once the column runs past the
        // right edge, enough columns are appended for the block to fit, so the loop ends.
        while (!CanFit(grid, cell, r, c))
        {
            // Missing rows are added first, up to r + RowSpan.
            if (r + cell.RowSpan > grid.Count)
            {
                ExpandRows(grid, r + cell.RowSpan);
                rowCount = grid.Count;
            }
            else if (c + cell.ColumnSpan > colCount)
            {
                ExpandColumns(grid, c + cell.ColumnSpan - colCount);
                colCount = grid[0].Count;
            }
            else if (c >= colCount)
            {
                ExpandColumns(grid, 1);
                colCount = grid[0].Count;
            }
            else
            {
                c += 1;
            }
        }

        if (cell.RowIndex != r || cell.ColumnIndex != c)
        {
            cell.ColumnIndex = c;
            cell.RowIndex = r;
        }

        // A cell starting above maxHeaderRow becomes RowHeader, and its span is cut to end at that
        // row, e.g. maxHeaderRow 2 with a cell at row 1 spanning 3 gives a span of 1.
        if (r < maxHeaderRow)
        {
            cell.Kind = CellKind.RowHeader;
            cell.RowSpan = cell.RowIndex + cell.RowSpan > maxHeaderRow
                ? Math.Max(1, maxHeaderRow - cell.RowIndex) 
                : cell.RowSpan;
        }

        // The same wrapper reference goes into every covered slot, which lets Flatten emit a
        // spanning cell once.
        FillCell(grid, cell, r, c);
    }

    private static void FillCell(List<List<DocumentTableCellWrapper>> grid, DocumentTableCellWrapper cell, int row, int col)
    {
        for (int r = 0; r < cell.RowSpan; r++)
        {
            for (int c = 0; c < cell.ColumnSpan; c++)
            {
                grid[row + r][col + c] = cell;
            }
        }
    }

    private static void EnsureGridHeight(List<List<DocumentTableCellWrapper>> grid, int requiredRows)
    {
        while (grid.Count < requiredRows)
        {
            int colCount = grid[0].Count;
            grid.Add(Enumerable.Repeat<DocumentTableCellWrapper>(null, colCount).ToList());
        }
    }

    private static void EnsureGridWidth(List<List<DocumentTableCellWrapper>> grid, int requiredCols)
    {
        if (grid[0].Count >= requiredCols) return;

        int missingCols = requiredCols - grid[0].Count;
        foreach (var row in grid)
        {
            for (int c = 0; c < missingCols; c++)
                row.Add(null);
        }
    }

    /// <summary>
    /// A block fits only when it lies inside the grid and every slot it covers is still null.
    /// </summary>
    private static bool CanFit(List<List<DocumentTableCellWrapper>> grid, DocumentTableCellWrapper cell, int row, int col)
    {
        int rowCount = grid.Count;
        int colCount = grid[0].Count;

        if (row + cell.RowSpan > rowCount || col + cell.ColumnSpan > colCount)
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
    /// Each hole gets a 1x1 empty Content cell. Its polygon is built from the smallest X plus the
    /// column and the smallest Y plus the row, with width and height 1; e.g. slot (2,3) with
    /// minimum (10,5) uses 13 and 7. These polygons feed the sizing loop.
    /// </summary>
    private static void FillEmptyCells(List<List<DocumentTableCellWrapper>> grid, IList<DocumentTableCell> cells)
    {
        int rowCount = grid.Count;
        int colCount = grid[0].Count;

        float minX = cells.Min(x => x.BoundingRegions.First().X);
        float minY = cells.Min(x => x.BoundingRegions.First().Y);

        for (int r = 0; r < rowCount; r++)
        {
            for (int c = 0; c < colCount; c++)
            {
                if (grid[r][c] == null)
                {
                    grid[r][c] = new DocumentTableCellWrapper(
                        new DocumentTableCell(r, c, 1, 1, "", CellKind.Content,
                        new List<Polygon> { new Polygon(minX + (float)c * DefaultWidth,
                        minY + (float)r * DefaultHeight, DefaultWidth, DefaultHeight) }));
                }
            }
        }
    }

    /// <summary>
    /// Appends null-filled rows at the current width until requiredRows is reached.
    /// </summary>
    private static void ExpandRows(List<List<DocumentTableCellWrapper>> grid, int requiredRows)
    {
        if (requiredRows <= grid.Count)
            return;

        int colCount = grid[0].Count;

        for (int r = grid.Count; r < requiredRows; r++)
        {
            var newRow = new List<DocumentTableCellWrapper>(colCount);
            for (int c = 0; c < colCount; c++)
                newRow.Add(null);
            grid.Add(newRow);
        }
    }
    /// <summary>
    /// Appends addCols null slots to every row, keeping all rows the same length.
    /// </summary>
    private static void ExpandColumns(List<List<DocumentTableCellWrapper>> grid, int addCols)
    {
        if (addCols <= 0)
            return;

        foreach (var row in grid)
        {
            for (int c = 0; c < addCols; c++)
                row.Add(null);
        }
    }

    /// <summary>
    /// Scans rows left to right and keeps the first occurrence of each wrapper, so a spanning cell
    /// appears once, at its top-left slot.
    /// </summary>
    private static List<DocumentTableCellWrapper> Flatten(List<List<DocumentTableCellWrapper>> grid)
    {
        var result = new List<DocumentTableCellWrapper>();
        var seen = new HashSet<DocumentTableCellWrapper>();

        int rowCount = grid.Count;
        int colCount = grid[0].Count;

        for (int r = 0; r < rowCount; r++)
        {
            for (int c = 0; c < colCount; c++)
            {
                var cell = grid[r][c];
                if (!seen.Contains(cell))
                {
                    seen.Add(cell);
                    result.Add(cell);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Null marks a free slot for CanFit and FillEmptyCells.
    /// </summary>
    private static List<List<DocumentTableCellWrapper>> CreateEmptyGrid(int rows, int cols)
    {
        var grid = new List<List<DocumentTableCellWrapper>>(rows);
        for (int i = 0; i < rows; i++)
        {
            var list = new List<DocumentTableCellWrapper>(cols);
            for (int j = 0; j < cols; j++)
                list.Add(null);
            grid.Add(list);
        }

        return grid;
    }
    
    private static float GetMedian(IEnumerable<float> values)
    {
        if (values == null || values.Count() == 0) return 0f;

        var sorted = values.OrderBy(v => v).ToList();
        int mid = sorted.Count / 2;

        if (sorted.Count % 2 == 0)
            return (sorted[mid - 1] + sorted[mid]) / 2f;
        else
            return sorted[mid];
    }
}
