/*
 * Lays content out in rows of side-by-side columns. Cols turns a factory of slices into a factory
 * of rows. Each row takes slices from the content until Count columns are filled, until a slice
 * body has pieces left after the free slots are used, or until the content ends. The next row is a
 * lazy Cols over what remains. collectRow builds the body of each row for a given width: it places
 * the columns that fit, defers the rest to a further split and pads a final row with empty
 * columns. createRow then merges bodies, fillers and spacers into one horizontal composite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Layout;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Contains methods for splitting content using columns.
    /// </summary>
    internal static class ColumnLayout
    {
        /// <summary>
        /// Calculates column size in device independent pixels from count of columns,
        /// distance between them and total container size.
        /// </summary>
        /// <param name="columnCount">The number of columns.</param>
        /// <param name="columnSpacing">The space between columns in device independent pixels.</param>
        /// <param name="containerWidth">The total width, same as the maximum width of the container.</param>
        public static int CalculateColumnSize(int columnCount, int columnSpacing, int containerWidth)
        {
            if (columnSpacing < 0)
                throw new ArgumentException(nameof(columnSpacing));
            if (columnCount < 2)
                throw new ArgumentException(nameof(columnCount));

            // Integer division shares the width left after the count-1 gaps, and the remainder is
            // dropped: for example, 3 columns with spacing 10 in width 320 give (320-20)/3 = 100.
            var columnWidth = (containerWidth - (columnCount - 1) * columnSpacing) / columnCount;
            // A zero or negative width means the gaps alone use up the container, for example 3
            // columns with spacing 200 in width 320.
            if (columnWidth <= 0)
                throw LayoutException.InvalidColumnSpacing(columnWidth);

            return columnWidth;
        }

        /// <summary>
        /// Groups the elements into rows of columns.
        /// </summary>
        /// <param name="content">The layout content.</param>
        /// <param name="columnCount">The maximum number of columns in the row.</param>
        /// <param name="columnSpacing">The space between columns.</param>
        /// <param name="columnWidth">The width of each column.</param>
        /// <param name="item">The layout item associated with each row.</param>
        public static SegmentFactory<SegmentFactory<ILayoutItem>> Cols(SegmentFactory<SegmentFactory<ILayoutItem>> content, int columnCount, int columnSpacing, int columnWidth,
            object item)
        {
            if (content == null)
                throw new ArgumentNullException(nameof(content));

            return Cols(content, new ColumnOptions((int)columnSpacing, (int)columnCount, (int)columnWidth, item));
        }

        /// <summary>
        /// The returned factory is lazy: nothing is sliced until it is invoked with a size, and
        /// each row's tail is again a Cols factory over the unused content.
        /// </summary>
        private static SegmentFactory<SegmentFactory<ILayoutItem>> Cols(SegmentFactory<SegmentFactory<ILayoutItem>> content, ColumnOptions options)
        {
            return new SegmentFactory<SegmentFactory<ILayoutItem>>(size =>
            {
                var result = SliceResults.Fail<SegmentFactory<ILayoutItem>>();
                // A non-positive size yields a failed result and no row.
                if (size <= 0)
                    return result;

                var rowHeight = 0;

                var columns = new List<ILayoutSegment<ILayoutItem>>();
                SegmentFactory<ILayoutItem> columnContent = null;
                var current = content;
                // Each pass takes one slice of the content at the given size. The row height is
                // the tallest slice seen, including a page-break slice.
                while (current != null && columns.Count < options.Count)
                {
                    var column = current.Invoke(size);
                    if (column.IsFailed)
                        break;

                    rowHeight = Math.Max(column.Size, rowHeight);

                    if (column.IsPageBreak)
                    {
                        // A page break before any column is passed up, with the rest wrapped in
                        // Cols so layout resumes in columns after the break. A break inside a row
                        // instead reserves one empty column of the current row height and
                        // continues with the tail.
                        if (columns.Count == 0)
                            return SliceResults.PageBreak<SegmentFactory<ILayoutItem>>(ColumnLayout.Cols(column.Tail, options),
                                EndSection.PageBreak);

                        columns.Add(createEmptyColumn(options, rowHeight));
                        current = column.Tail;
                    }
                    else
                    {
                        // addColumn cuts the slice body into column-width pieces. A non-null
                        // leftover means the slots are full, so the loop stops and the leftover
                        // goes into this row's body rather than its tail.
                        columnContent = addColumn(columns, column.Body, options);
                        current = column.Tail;
                        if (columnContent != null)
                            break;
                    }
                }

                // If the first slice failed and nothing was collected, the whole row fails.
                if (columns.Count == 0)
                    return result;

                var rowBody = collectRow(columns, columnContent, options, rowHeight);

                var rowTail = current != null ? ColumnLayout.Cols(current, options) : null;

                return SliceResults.SplitOrComplete<SegmentFactory<ILayoutItem>>(rowHeight, rowBody, rowTail, EndSection.None);
            });
        }

        private static ILayoutSegment<ILayoutItem> createEmptyColumn(ColumnOptions options, int height)
        {
            return SliceResults.Complete<EmptyItem>(options.Width, EmptyItem.New(options.Width, height), EndSection.None);
        }

        private static SegmentFactory<TSized> addColumn<TSized>(ICollection<ILayoutSegment<TSized>> columns, SegmentFactory<TSized> column, ColumnOptions options)
        {
            // Appends column-width slices to the list in place and returns the unsliced remainder,
            // or null once the body is used up. A failed slice stops the loop, and its input is
            // returned as the remainder.
            while (column != null && columns.Count < options.Count)
            {
                var column1 = column.Invoke(options.Width);
                if (column1.IsFailed)
                    break;

                columns.Add(column1);
                column = column1.Tail;
            }

            return column;
        }

        private static SegmentFactory<ILayoutItem> collectRow(IEnumerable<ILayoutSegment<ILayoutItem>> head, SegmentFactory<ILayoutItem> content, ColumnOptions options, int height)
        {
            return new SegmentFactory<ILayoutItem>(size =>
            {
                var totalWidth = 0;
                var rowColumns = new List<ILayoutSegment<ILayoutItem>>();
                var rowWidths = new List<int>();
                var headColumns = new List<ILayoutSegment<ILayoutItem>>();

                foreach (var column in head)
                {
                    // The width is stretched toward options.Width where room allows. With Width
                    // 100, spacing 10, size 250 and three columns of size 80, the widths are 100,
                    // 100 and 80. The third column is deferred because 220+80 > 250.
                    var columnWidth = Math.Max(column.Size, Math.Min(options.Width, size - totalWidth));
                    // A column is placed only if its own size fits after the width used so far.
                    // totalWidth grows by columnWidth plus spacing whether or not the column was
                    // placed.
                    if (totalWidth + column.Size <= size)
                    {
                        rowColumns.Add(column);
                        rowWidths.Add(columnWidth);
                    }
                    else
                    {
                        headColumns.Add(column);
                    }

                    var actualSpacing = options.Spacing + (columnWidth - column.Size);
                    totalWidth += column.Size + actualSpacing;
                }

                // If nothing fits, the first deferred column is forced into the row so that every
                // invocation makes progress. The slice fails only when there are no columns at
                // all.
                if (rowColumns.Count == 0)
                {
                    if (headColumns.Count == 0)
                        return SliceResults.Fail<ILayoutItem>();

                    var head0 = headColumns[0];
                    headColumns.RemoveAt(0);
                    rowColumns.Add(head0);
                    rowWidths.Add(Math.Max(head0.Size, options.Width));
                }

                // Only a row with no leftover content is padded. Empty columns are added while
                // they fit, up to Count columns.
                if (content == null && rowColumns.Count < options.Count)
                {
                    var emptyColumn = createEmptyColumn(options, height);
                    var countToFill = options.Count - rowColumns.Count;
                    while (countToFill-- > 0)
                    {
                        if (totalWidth + emptyColumn.Size <= size)
                        {
                            rowColumns.Add(emptyColumn);
                            rowWidths.Add(options.Width);
                        }

                        var actualSpacing = options.Spacing + ( options.Width - emptyColumn.Size);
                        totalWidth += emptyColumn.Size + actualSpacing;
                    }
                }

                var complete = createRow(rowColumns, rowWidths, options, height);

                // The row completes only when no content and no deferred column remain.
                if (content == null && headColumns.Count == 0)
                    return SliceResults.Complete<ILayoutItem>(complete.Width, complete, EndSection.None);

                // The deferred columns lead the next part. addColumn fills them up to Count from
                // the leftover content, and the rest goes to the recursive collectRow.
                var tail = addColumn(headColumns, content, options);

                return SliceResults.Split<ILayoutItem>(complete.Width, complete, collectRow(headColumns, tail, options, height), EndSection.None);
            });
        }

        private static ILayoutItem createRow(ICollection<ILayoutSegment<ILayoutItem>> columns, IList<int> columnWidthes, ColumnOptions options, int height)
        {
            var tableColumns = columns.Zip(columnWidthes, (column, totalWidth) =>
                {
                    // A column narrower than its assigned width is followed by an empty filler for
                    // the difference. A null result means no filler is needed.
                    var emptySpaceWidth = totalWidth - column.Size;
                    if (emptySpaceWidth <= 0)
                        return null;

                    ILayoutItem emptyColumn = EmptyItem.New(emptySpaceWidth, height);
                    return emptyColumn;
                });

                object spacerItem = null;
                var spacers = columns.Select((c,ii) =>
                {
                    // Every column except the last is followed by a spacer of options.Spacing.
                    var spacerWidth = ii == columns.Count - 1 ? 0 : options.Spacing;
                    if (spacerWidth <= 0)
                        return null;

                    ILayoutItem spacer = ArrangedItem.New(spacerItem, spacerWidth, height, Arrangement2.None);
                    return spacer;
                });

                var bodies = columns.Select(c => c.Body);
                // Items are ordered as body, filler, spacer for each column, with nulls dropped.
                // The row width is the sum of what remains.
                var rowColumns = EnumerableExtensions.ZipEx(
                        EnumerableExtensions.ZipEx(bodies, tableColumns, (b,t) => new[] {b, t}),
                        spacers, (b,s) => b.Concat(new[] {s}).ToArray())
                    .SelectMany(c=>c).Where(c=>c != null).ToArray();
                var rowWidth = rowColumns.Sum(c => c.Width);

                var row = new DirectionalComposite(Direction.Horizontal, options.Item, rowWidth, height, rowColumns);
                return row;
        }

        /// <summary>
        /// An immutable bundle of the row settings, passed unchanged through every recursive row
        /// and column call.
        /// </summary>
        private struct ColumnOptions
        {
            public readonly int Spacing;
            public readonly int Count;
            public readonly int Width;
            public readonly object Item;

            public ColumnOptions(int spacing, int count, int width, object item)
            {
                Spacing = spacing;
                Count = count;
                Width = width;
                Item = item;
            }
        }
    }
}
