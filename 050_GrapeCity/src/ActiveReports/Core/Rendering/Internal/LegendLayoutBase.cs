/*
 * Provides the shared measuring and arranging for map legends laid out as columns of rows. A
 * derived class supplies ComputeLayout, which decides how many rows go into each column and
 * reports the space left over; it can size those columns with MeasureColumns and
 * ApplyColumnWidths. Measure turns the left-over space into the legend's size. Arrange runs the
 * layout again for the given bounds and places each row cell by cell, filling one column before
 * moving to the next. Rows are taken in collection order, and rows past the last column's capacity
 * are hidden.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class LegendLayoutBase : IFitMeasurable
    {
        /// <summary>
        /// Size with float.MaxValue in both dimensions, for measuring without a limit.
        /// </summary>
        protected static readonly SizeF Unconstrained = new SizeF(float.MaxValue, float.MaxValue);

        /// <summary>
        /// Result of ComputeLayout: LeftSpace is the part of the constraints the columns do not
        /// use, Columns lists the columns in placement order, and IsFit reports whether everything
        /// fit.
        /// </summary>
        protected class LayoutResult2
        {
            public SizeF LeftSpace { get; set; }
            public List<ColumnInfo> Columns { get; set; }
            public bool IsFit { get; set; }
        }

        /// <summary>
        /// One legend column, made of NumberOfRows consecutive rows. SubColumns holds the width of
        /// each cell position, shared by all rows of the column.
        /// </summary>
        protected class ColumnInfo
        {
            public int NumberOfRows { get; set; }
            public float Width { get; set; }
            public float Height { get; set; }
            public float[] SubColumns { get; set; }
        }

        protected IMapLegend Legend { get; private set; }
        protected IItemCollection<LegendRow> Rows { get; private set; }

        protected abstract LayoutResult2 ComputeLayout(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints);

        protected LegendLayoutBase(IMapLegend legend, IItemCollection<LegendRow> legendRows)
        {
            if (legend == null)
                throw new ArgumentNullException(nameof(legend));
            if (legendRows == null)
                throw new ArgumentNullException(nameof(legendRows));
            Legend = legend;
            Rows = legendRows;
        }

        public SizeF Measure(ITextMetricsProvider tm, IDrawingCanvas canvas, SizeF constraints, out bool isFit)
        {
            var layout = ComputeLayout(tm, canvas, constraints);
            isFit = layout.IsFit;
            var space = layout.LeftSpace;
            // The size is the constraints minus the unused space, so constraints of 200 by 100
            // with 50 by 20 left over measure as 150 by 80.
            return new SizeF(constraints.Width - space.Width, constraints.Height - space.Height);
        }

        public void Arrange(ITextMetricsProvider tm, IDrawingCanvas canvas, RectangleF bounds, out bool isFit)
        {
            var layout = ComputeLayout(tm, canvas, new SizeF(bounds.Width, bounds.Height));
            isFit = layout.IsFit;
            var col = layout.Columns.FirstOrDefault();
            // With no columns nothing is placed, and the rows keep their previous hidden state and
            // position.
            if (col == null)
                return;
            var leftSpace = layout.LeftSpace;
            var maxRows = layout.Columns.Max(v => v.NumberOfRows);
            // Spare height is spread as padding after each row. For example, 30 spare points over
            // at most 3 rows give 10 per row, and half of that (5) goes above the first row.
            var cellHeightPadding = maxRows > 0
                ? leftSpace.Height / maxRows
                : 0;
            // Half the spare width goes before the first column, which centres the columns
            // horizontally.
            var colW = leftSpace.Width / 2;
            var colH = cellHeightPadding / 2;
            var x = bounds.X + colW;
            var y = bounds.Y + colH;
            var layoutDone = false;
            var colIndex = 0;
            var rowsPerCol = 0;
            var startX = x;
            var startY = y;
            foreach (var row in Rows)
            {
                // Every row's hidden flag is reset here, so rows hidden by an earlier arrange are
                // shown again when they now fit.
                row.IsHidden = layoutDone;
                if (layoutDone)
                {
                    // Any row beyond the last column's capacity marks the legend as not fitting.
                    isFit = false;
                    continue;
                }
                var x1 = startX;
                var y1 = startY;
                var h = row.MeasuredSize.Height;
                var w = 0f;
                foreach (var cell in row.Cells.Select((v, i) => new { Item = v, Index = i}))
                {
                    // Each cell takes the width of its position in the current column, so cells
                    // line up across that column's rows.
                    var cellWidth = col.SubColumns[cell.Index];
                    cell.Item.Arrange(tm, new RectangleF(x1, y1, cellWidth, h));
                    x1 += cellWidth;
                    w += cellWidth;
                }
                row.Arrange(tm, new RectangleF(startX, startY, w, h));
                // The interlacing count restarts at the top of each column, so the second, fourth
                // and later even-placed rows of every column get the alternate color.
                row.Backcolor = GetRowBackcolor(rowsPerCol);
                rowsPerCol++;
                startY += h + cellHeightPadding;
                // After NumberOfRows rows the next column starts to the right of this one, back at
                // the top offset. Once the last column is full, layoutDone hides every remaining
                // row.
                if (rowsPerCol < col.NumberOfRows)
                    continue;
                startX += col.Width;
                startY = y;
                rowsPerCol = 0;
                if (colIndex + 1 < layout.Columns.Count)
                    col = layout.Columns[++colIndex];
                else
                {
                    layoutDone = true;
                }
            }
        }

        /// <summary>
        /// Width is used up column after column, while the height left is the space below the
        /// tallest column. For example, constraints of 300 by 200 with columns of 100 by 150 and 80
        /// by 120 give 200 by 50, then 120 by 50.
        /// </summary>
        protected static SizeF ReduceConstraints(SizeF accumulatedSpace, SizeF space, float width, float height)
        {
            return new SizeF(accumulatedSpace.Width - width,
                Math.Min(accumulatedSpace.Height, space.Height - height));
        }

        /// <summary>
        /// Returns null for rows that are not shaded.
        /// </summary>
        private string GetRowBackcolor(int index)
        {
            return Legend.InterlacedRows && index % 2 == 1
                ? Legend.InterlacedRowsColor
                : null;
        }

        /// <summary>
        /// Calculates column sizes and returns the space left available after
        /// placing the legend columns.
        /// </summary>
        protected SizeF MeasureColumns(
            List<ColumnInfo> layout,
            SizeF constraints)
        {
            var itemSize = new SizeF(constraints.Width, constraints.Height);
            var rowIndex = 0;
            // Columns consume Rows in order: each column takes the next NumberOfRows rows after
            // those used by the columns before it.
            foreach (var column in layout)
            {
                // A fresh zeroed array of the same length replaces the old widths, so measuring
                // again does not keep widths from an earlier pass.
                column.SubColumns = new float[column.SubColumns.Length];
                column.Height = 0f;
                for (var i = 0; i < column.NumberOfRows; i++)
                {
                    var row = Rows[rowIndex + i].Cells;
                    var size = row.Select(v => v.MeasuredSize.Width).ToArray();
                    for (var j = 0; j < size.Length; j++)
                        column.SubColumns[j] = Math.Max(column.SubColumns[j], size[j]);
                    // A row's height is its tallest cell, or 0 for a row with no cells.
                    var cellMaxHeight = row.Select(v => v.MeasuredSize.Height).DefaultIfEmpty().Max();
                    column.Height += cellMaxHeight;
                }
                column.Width = column.SubColumns.Sum();
                itemSize = ReduceConstraints(itemSize, constraints, column.Width, column.Height);
                rowIndex += column.NumberOfRows;
            }
            // With equal spacing, each position's width becomes its widest value across all
            // columns, so every column gets the same width. The spare width is then recomputed as
            // the constraints width minus that width times the column count.
            if (Legend.EquallySpacedItems && layout.Count > 0)
            {
                // The first column's own array holds the maxima, which is why the copy below skips
                // any column whose array is that same instance.
                var maxSize = layout.First().SubColumns;
                for (var i = 0; i < maxSize.Length; i++)
                    maxSize[i] = layout.Max(v => v.SubColumns[i]);
                var w = maxSize.Sum();
                foreach (var column in layout)
                {
                    if (maxSize != column.SubColumns)
                        Array.Copy(maxSize, column.SubColumns, maxSize.Length);
                    column.Width = w;
                }
                itemSize.Width = constraints.Width - w * layout.Count;
            }
            return itemSize;
        }

        /// <summary>
        /// Gives every column the same width and copies the template widths into each column's
        /// array, skipping a column that already uses the template array.
        /// </summary>
        protected static void ApplyColumnWidths(IEnumerable<ColumnInfo> layout, float width, float[] firstColStath)
        {
            foreach (var column in layout)
            {
                column.Width = width;
                if (firstColStath != column.SubColumns)
                    Array.Copy(firstColStath, column.SubColumns, firstColStath.Length);
            }
        }
    }
}
