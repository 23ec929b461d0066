/*
 * Lays out the rows of a map legend in three ways: as a vertical list, as a horizontal strip, or
 * as a vertical list wrapped into several columns. The two list layouts share one pattern. A
 * private Measure pass sizes cells with unlimited space and keeps the widest cell for each column
 * index. The public Measure adds up row sizes until the given space runs out and reports isFit.
 * Arrange places cells and rows, hiding every row from the first one that overflows onward. The
 * flow layout builds LegendColumn records in MeasureLayout and, when more than one column results,
 * moves rows into the last column to even out column heights.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// implements IMeasurableArrangeable for Vertical list legend
    /// </summary>
    internal sealed class RowLegendLayout : IMeasurableArrangeable
    {
        readonly IMapLegend _legend;
        /// <summary>
        /// Rows of the legend, each holding its cells in column order; the first row's cell count
        /// fixes the number of column widths tracked.
        /// </summary>
        private readonly IItemCollection<LayoutItem> _rows;

        public RowLegendLayout(IMapLegend legend, IItemCollection<LayoutItem> rows)
        {
            _legend = legend;
            _rows = rows;
        }

        private IEnumerable<LayoutItem> Rows => _rows;
        /// <summary>
        /// Returns the widest unconstrained cell width for each column index, stopping after the
        /// row whose height first drives the remaining height below zero; that row is still
        /// counted. With no rows the result is null. Example: available height 30 and row heights
        /// 20 and 15 give 30-20-15 = -5 after the second row, so a third row is not measured.
        /// </summary>
        private float[] Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF availableSpace)
        {
            Func<SizeF, float, float, SizeF> decrease = (s, w, h) => new SizeF(s.Width - w, s.Height - h);
            // Cells are measured with unlimited space so each reports its natural size rather than
            // a size squeezed to fit.
            SizeF space = new SizeF(float.MaxValue, float.MaxValue);
            var actualSpace = availableSpace;
            float[] colWidths = null;
            foreach (var row in Rows)
            {
                if (colWidths == null)
                {
                    colWidths = new float[row.Cells.Count];
                }

                var height = 0f;
                foreach (var (cell, i) in row.Cells.Select((cell, i) => (cell, i)))
                {
                    var size = cell.Measure(tm, canvas, space);
                    colWidths[i] = Math.Max(colWidths[i], size.Width);
                    height = Math.Max(height, size.Height);
                }

                actualSpace = decrease(actualSpace, 0, height);
                if (actualSpace.Height < 0f)
                {
                    break;
                }
            }

            return colWidths;
        }

        /// <inheritdoc />
        public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF availableSpace, out bool isFit)
        {
            // Width is the sum of the natural column widths, clipped to the available width.
            // Height is the sum of the row heights that fit; once a row overflows, it is the full
            // available height and isFit is false. Example: available 100x50, column widths 30 and
            // 40, row heights 20, 20, 20: widths sum to 70 and the third row leaves -10, so the
            // result is 70x50 and not fit.
            Func<SizeF, float, float, SizeF> decrease = (s, w, h) => new SizeF(s.Width - w, s.Height - h);
            var widths = Measure(tm, canvas, availableSpace);
            isFit = true;
            var actualSpace = availableSpace;
            var measuredHeight = 0f;
            // Row heights come from each row's MeasuredSize; the column pass above contributes
            // only the result width.
            foreach (var height in Rows.Select(e => e.MeasuredSize.Height))
            {
                actualSpace = decrease(actualSpace, 0, height);
                if (actualSpace.Height < 0f)
                {
                    isFit = false;
                    break;
                }

                measuredHeight += height;
            }

            return new SizeF(Math.Min(widths.Sum(), availableSpace.Width), isFit ? measuredHeight : availableSpace.Height);
        }

        public void Arrange(ITextMetricsProvider tm, IDrawingCanvas canvas, RectangleF bounds, out bool isFit)
        {
            // With interlaced rows on, odd indexes get the interlaced color and even ones get
            // none. The index is pre-incremented from 1, so the first placed row passes 2 and has
            // no color, the second passes 3 and is colored, and so on.
            Func<int, string> rowColor = i => _legend.InterlacedRows && i % 2 == 1 ? _legend.InterlacedRowsColor : null;
            var left = bounds.X;
            var top = bounds.Y;
            var width = bounds.Width;
            var height = bounds.Height;
            // Column widths are recomputed for the bounds being arranged rather than taken from an
            // earlier Measure call.
            var colWidths = Measure(tm, canvas, new SizeF(width, height));

            isFit = true;
            // Once one row overflows, hide stays true and every later row is marked hidden and
            // skipped.
            var hide = false;
            var firstRow = 1;
            foreach (var row in Rows)
            {
                row.IsHidden = hide;
                if (hide)
                {
                    continue;
                }

                var rowMeasure = row.MeasuredSize;
                var cl = left;
                var ct = top;
                var rowWidth = 0f;
                var rowHeight = rowMeasure.Height;
                var restWidth = width;
                foreach (var (cell, i) in row.Cells.Select((cell, i) => (cell, i)))
                {
                    // Each cell takes its column's width but never more than the width still left
                    // in this row, so trailing cells shrink to zero once the bounds width is used
                    // up. Example: width 50 and column widths 30 and 40 give cells of 30 and 20.
                    var cellWidth = Math.Min(colWidths[i], restWidth);
                    RectangleF childArea = new RectangleF(cl, ct, cellWidth, rowHeight);
                    cell.Arrange(tm, childArea);
                    cl += cellWidth;
                    rowWidth += cellWidth;
                    restWidth -= cellWidth;
                }

                // Cells are arranged before this check, so an overflowing row still has its cells
                // placed but is hidden and not arranged itself. The comparison is against the
                // height left after the earlier rows.
                row.IsHidden = hide = rowHeight > height;
                if (hide)
                {
                    isFit = false;
                    continue;
                }

                row.Arrange(tm, new RectangleF(left, top, rowWidth, rowHeight));
                row.Backcolor = rowColor(++firstRow);
                // The next row starts below this one, and the remaining height shrinks by the same
                // amount for the overflow check.
                top += rowHeight;
                height -= rowHeight;
            }
        }
    }

    /// <summary>
    /// implements IMeasurableArrangeable for Horizontal list legend
    /// </summary>
    internal sealed class ColumnLegendLayout : IMeasurableArrangeable
    {
        readonly IMapLegend _legend;
        private readonly IItemCollection<LayoutItem> _rows;

        public ColumnLegendLayout(IMapLegend legend, IItemCollection<LayoutItem> rows)
        {
            _legend = legend;
            _rows = rows;
        }

        private IItemCollection<LayoutItem> Rows => _rows;

        /// <summary>
        /// Uses the same widest-cell-per-column pass as the vertical layout, but charges every cell
        /// width against the available width. It stops after the row that first drives the
        /// remaining width below zero.
        /// </summary>
        private float[] Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF availableSpace)
        {
            Func<SizeF, float, float, SizeF> decrease = (s, w, h) => new SizeF(s.Width - w, s.Height - h);
            SizeF space = new SizeF(float.MaxValue, float.MaxValue);
            var actualSpace = availableSpace;
            float[] colWidths = null;
            foreach (var row in Rows)
            {
                if (colWidths == null)
                {
                    colWidths = new float[row.Cells.Count];
                }

                foreach (var (cell, i) in row.Cells.Select((cell, i) => (cell, i)))
                {
                    var size = cell.Measure(tm, canvas, space);
                    colWidths[i] = Math.Max(colWidths[i], size.Width);
                    actualSpace = decrease(actualSpace, size.Width, 0);
                }

                if (actualSpace.Width < 0f)
                {
                    break;
                }
            }

            return colWidths;
        }

        /// <inheritdoc />
        public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF availableSpace, out bool isFit)
        {
            // A row's width is the sum of the shared column widths when items are equally spaced,
            // or otherwise the sum of its cells' own measured widths. Rows are added left to right
            // until one overflows; then isFit is false and the full available width is returned.
            // Height is the tallest counted row, clipped to the available height.
            Func<SizeF, float, float, SizeF> decrease = (s, w, h) => new SizeF(s.Width - w, s.Height - h);
            var widths = Measure(tm, canvas, availableSpace);
            isFit = true;
            var actualSpace = availableSpace;
            var measuredWidth = 0f;
            // Starting from the first row's height means that height is reported even when that
            // first row does not fit; with no rows the height starts at zero.
            var measuredHeight = Rows.Count > 0 ? Rows.First().MeasuredSize.Height : 0f;
            foreach (var row in Rows)
            {
                var width = row.Cells.Select((e, i) => _legend.EquallySpacedItems ? widths[i] : e.MeasuredSize.Width).Sum();
                var height = row.MeasuredSize.Height;
                actualSpace = decrease(actualSpace, width, 0);
                if (actualSpace.Width < 0f)
                {
                    isFit = false;
                    break;
                }

                measuredWidth += width;
                measuredHeight = Math.Max(measuredHeight, height);
            }

            return new SizeF(isFit ? measuredWidth : availableSpace.Width, Math.Min(measuredHeight, availableSpace.Height));
        }

        public void Arrange(ITextMetricsProvider tm, IDrawingCanvas canvas, RectangleF bounds, out bool isFit)
        {
            var left = bounds.X;
            var top = bounds.Y;
            var width = bounds.Width;
            var height = bounds.Height;
            var colWidths = Measure(tm, canvas, new SizeF(width, height));

            isFit = true;
            // Here i is the cell and n its column index. With equally spaced items the width is
            // that column's widest width, otherwise the cell's own measured width. Only the width
            // is used below, because every cell gets the row height.
            Func<LayoutCell, int, SizeF> size = (i, n) => _legend.EquallySpacedItems ? new SizeF(colWidths[n], i.MeasuredSize.Height) : i.MeasuredSize;
            var hide = false;
            foreach (var row in Rows)
            {
                row.IsHidden = hide;
                if (hide)
                {
                    continue;
                }

                var rowMeasure = row.MeasuredSize;
                var cl = left;
                var ct = top;
                var rowWidth = 0f;
                var rowHeight = rowMeasure.Height;
                foreach (var (cell, i) in row.Cells.Select((cell, i) => (cell, i)))
                {
                    var cellMeasure = size(cell, i);
                    RectangleF childArea = new RectangleF(cl, ct, cellMeasure.Width, rowHeight);
                    cell.Arrange(tm, childArea);
                    cl += childArea.Width;
                    rowWidth += childArea.Width;
                }

                // Unlike the vertical layout, cell widths are not clipped here. The row is hidden
                // when its full width exceeds the width left after earlier rows, and all later
                // rows are then hidden too.
                row.IsHidden = hide = rowWidth > width;
                if (hide)
                {
                    isFit = false;
                    continue;
                }

                row.Arrange(tm, new RectangleF(left, top, rowWidth, rowHeight));
                // Rows sit side by side, so the next one starts at this row's right edge and the
                // width left shrinks by the same amount.
                left += rowWidth;
                width -= rowWidth;
            }
        }
    }

    /// <summary>
    /// lays out a vertical legend wrapped into several columns
    /// </summary>
    internal class FlowLegendLayout : LegendLayoutBase
    {
        public FlowLegendLayout(IMapLegend legend, IItemCollection<LayoutItem> rows)
            : base(legend, rows)
        {
        }

        /// <summary>
        /// Fills columns top to bottom. A row joins the current column if the column height plus
        /// the row height stays within the available height and its width fits. Otherwise a new
        /// column starts if there is room, or else the layout stops unfit.
        /// </summary>
        protected override LayoutResult2 MeasureLayout(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF availableSize)
        {
            var actualSpace = new SizeF(availableSize.Width, availableSize.Height);
            bool isFit = true;
            List<LegendColumn> columns = new List<LegendColumn>() { new LegendColumn() };
            var column = columns[0];
            // Each row's height is stored in row order for DecreaseColumns to replay later.
            float[] heights = new float[LegendRows.Count];
            int iterator = 0;
            foreach (var r in LegendRows)
            {
                if (column.SubColumns == null)
                {
                    column.SubColumns = new float[r.Cells.Count];
                }

                var measurements = r.Cells.Select(c => c.Measure(tm, canvas, Unconstrained)).ToArray();
                var rowHeight = measurements.Max(s => s.Height);
                heights[iterator++] = rowHeight;
                // Each sub-column takes the larger of this row's cell and the widest width seen so
                // far in the current column, so the column only grows. Example: sub-columns 10 and
                // 30 with row cells 12 and 20 give 12 and 30, so rowWidth is 42.
                var measured = measurements.Select((s, i) => Math.Max(s.Width, column.SubColumns[i])).ToArray();
                var rowWidth = measured.Sum();
                float width = actualSpace.Width;
                if (Legend.EquallySpacedItems)
                {
                    // With equally spaced items every earlier column also widens to rowWidth, so
                    // the growth over the current column width is charged once per earlier column.
                    // Example: column width 40, rowWidth 50 and three columns reduce width by 10 ×
                    // 2 = 20.
                    width -= (rowWidth - column.Width) * (columns.Count - 1);
                }

                // The height test uses the full available height because each column starts at the
                // top.
                if (column.Height + rowHeight <= availableSize.Height && rowWidth <= width)
                {
                    column.NumberOfRows += 1;
                    column.Height += rowHeight;
                    if (Legend.EquallySpacedItems)
                    {
                        SetColumnWidths(columns, rowWidth, measured);
                        actualSpace.Width = width;
                    }
                    else
                    {
                        column.Width = rowWidth;
                        column.SubColumns = measured;
                    }
                }
                else
                {
                    if (column.NumberOfRows > 0)
                    {
                        // Room needed to open a column: with equally spaced items, two columns of
                        // rowWidth; otherwise the current column width plus rowWidth, still merged
                        // with the current sub-columns at this point.
                        var width2 = Legend.EquallySpacedItems ? rowWidth * 2 : column.Width + rowWidth;
                        if (!Legend.EquallySpacedItems)
                        {
                            // A new column must not inherit the current column's sub-column
                            // widths, so only this row's own cell widths are kept.
                            measured = measurements.Select(s => s.Width).ToArray();
                            rowWidth = measured.Sum();
                        }

                        if (width >= width2)
                        {
                            if (Legend.EquallySpacedItems)
                            {
                                SetColumnWidths(columns, rowWidth, measured);
                                actualSpace.Width = width;
                            }

                            // The finished column's size is taken off the remaining space before
                            // the new column starts with just this row.
                            actualSpace = ReduceAvailable(actualSpace, availableSize, column.Width, column.Height);
                            column = new LegendColumn() { NumberOfRows = 1, Width = rowWidth, Height = rowHeight, SubColumns = measured };
                            columns.Add(column);
                        }
                        else
                        {
                            isFit = false;
                            break;
                        }
                    }
                    else
                    {
                        // The very first row does not fit even an empty column, so no columns are
                        // reported and the layout stops.
                        isFit = false;
                        columns.Clear();
                        break;
                    }
                }
            }

            // The last column is still open here, so its size is charged after the loop.
            actualSpace = ReduceAvailable(actualSpace, availableSize, column.Width, column.Height);
            if (columns.Count > 1)
            {
                actualSpace = DecreaseColumns(columns, heights, actualSpace, availableSize);
            }

            // Remaining space is reported as absolute values, so an overdrawn dimension also shows
            // as a positive amount.
            return new LayoutResult2() { Columns = columns, LeftSpace = new SizeF(Math.Abs(actualSpace.Width), Math.Abs(actualSpace.Height)), IsFit = isFit };
        }

        /// <summary>
        /// Repeatedly tries to shift one row from each earlier column into the last column, keeping
        /// rows in order. A move is made only while the last column would stay no taller than the
        /// tallest earlier column. Each accepted move updates the row counts and recomputes the
        /// remaining space with MeasureColumns.
        /// </summary>
        private SizeF DecreaseColumns(List<LegendColumn> columnDefs, float[] itemHeights, SizeF actualSpace, SizeF availableSpace)
        {
            var lastColumn = columnDefs.Last();
            bool removed;
            do
            {
                // These are the rows in every column but the last, which are the first colItems
                // entries of itemHeights.
                int colItems = columnDefs.Take(columnDefs.Count - 1).Sum(c => c.NumberOfRows);
                float restHeight = 0;
                var maxArr = new float[columnDefs.Count - 1];
                int colIndex = 0, n = 0;
                // Replays those rows in order, giving each earlier column one row fewer than it
                // has now. The leftover rows are the ones that would shift into the last column,
                // and their heights go to restHeight. Example: two earlier columns of 3 rows put
                // rows 0–1 in the first, rows 2–3 in the second, and rows 4–5 in restHeight.
                foreach (var v in LegendRows.Take(colItems).Select((e, i) => itemHeights[i]))
                {
                    if (colIndex < columnDefs.Count - 1)
                    {
                        maxArr[colIndex] += v;
                        n++;
                        if (n >= columnDefs[colIndex].NumberOfRows - 1)
                        {
                            n = 0;
                            colIndex++;
                        }
                    }
                    else
                    {
                        restHeight += v;
                    }
                }

                float height = maxArr.Max();
                // The move is accepted only if some row would actually shift and the last column,
                // grown by restHeight, is no taller than the tallest shortened column.
                removed = restHeight > 0 && lastColumn.Height + restHeight <= height;
                if (removed)
                {
                    for (int i = 0; i < columnDefs.Count - 1; i++)
                    {
                        columnDefs[i].NumberOfRows -= 1;
                    }

                    // Each earlier column gives up one row, so the last column gains Count − 1
                    // rows and the total row count stays the same.
                    lastColumn.NumberOfRows += columnDefs.Count - 1;
                    actualSpace = MeasureColumns(columnDefs, availableSpace);
                }
            }
            while (removed);

            return actualSpace;
        }
    }
}
