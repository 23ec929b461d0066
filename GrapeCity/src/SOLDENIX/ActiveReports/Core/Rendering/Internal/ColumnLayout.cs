/*
 * Splits layout content into side-by-side columns of a fixed width and spacing, continuing across
 * further pages. The public Cols packs its settings into ColumnOptions and returns a deferred
 * group. Its Head lays out outer groups and feeds each group's items to TakeHead until the column
 * count is reached. MergeHead then packs the collected results into rows that fit the available
 * width, padding them with FillHole placeholders, and Merge composes each row horizontally.
 * Whatever does not fit becomes a tail group built by the same functions, so the next piece
 * resumes where the previous one stopped.
 */
using System;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Layout;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Contains helper methods for laying out content in columns.
    /// </summary>
    internal static class ColumnLayout
    {
        /// <summary>
        /// Calculates the column size given the layout width, spacing and number of columns.
        /// </summary>
        public static int CalculateColumnSize(int columnCount, int columnSpacing, int width)
        {
            if (columnSpacing < 0)
                throw new ArgumentException("columnSpacing");
            if (columnCount < 2)
                throw new ArgumentException("columnCount");
            // Spacing sits only between columns, so count 3, spacing 10 and width 320 give (320 -
            // 20) / 3 = 100, and integer division drops any remainder.
            int columnSize = (width - (columnCount - 1) * columnSpacing) / columnCount;
            // A column no wider than the gap is rejected: count 3, spacing 100 and width 320 give
            // 40, which throws.
            if (columnSize <= columnSpacing)
                throw LayoutException.InvalidColumnSpacing(columnSize);
            return columnSize;
        }

        /// <summary>
        /// Returns a new content that displays the given content in columns.
        /// </summary>
        public static ILayoutGroup<ILayoutGroup<ILayoutItem>> Cols(ILayoutGroup<ILayoutGroup<ILayoutItem>> content, int count, int spacing, int screen, object item)
        {
            if (content == null)
                throw new ArgumentNullException(nameof(content));
            // The screen argument becomes the fixed width of each column in ColumnOptions, and
            // count and spacing are reordered to match its constructor.
            return Cols(content, new ColumnOptions(spacing, count, screen, item));
        }

        private static ILayoutGroup<ILayoutGroup<ILayoutItem>> Cols(ILayoutGroup<ILayoutGroup<ILayoutItem>> content, ColumnOptions options)
        {
            // Nothing is laid out until the returned group is invoked with a width.
            return new ILayoutGroup<ILayoutGroup<ILayoutItem>>(Head);
            IBlockLayoutResult<ILayoutGroup<ILayoutItem>> Head(int width)
            {
                IBlockLayoutResult<ILayoutGroup<ILayoutItem>> fail = SectionResults.Fail<ILayoutGroup<ILayoutItem>>();
                if (width <= 0)
                    return fail;
                int height = 0;
                List<IBlockLayoutResult<ILayoutItem>> result = new List<IBlockLayoutResult<ILayoutItem>>();
                ILayoutGroup<ILayoutItem> tail2 = null;
                ILayoutGroup<ILayoutGroup<ILayoutItem>> current = content;
                // Each pass lays out one outer group, and its items fill columns through TakeHead,
                // so result may gain several columns in a single pass.
                while (current != null && result.Count < options.Count)
                {
                    IBlockLayoutResult<ILayoutGroup<ILayoutItem>> layout = current.Invoke(width);
                    if (layout.IsFailed)
                        break;
                    // The row height is the largest outer size seen, and the placeholders and
                    // spacers built later share it.
                    height = Math.Max(layout.Size, height);
                    if (layout.IsPageBreak)
                    {
                        // A break before any column exists is passed up with a continuation that
                        // resumes column layout on the tail. After that point, a break leaves an
                        // empty placeholder column and layout continues.
                        if (result.Count == 0)
                            return SectionResults.PageBreak<ILayoutGroup<ILayoutItem>>(Cols(layout.Tail, options), EndSection.PageBreak);
                        result.Add(FillHole(options, height));
                        current = layout.Tail;
                        continue;
                    }
                    tail2 = TakeHead(result, layout.Body, options);
                    current = layout.Tail;
                    // Leftover items mean the column count was reached, so the unfinished inner
                    // group goes to MergeHead and is not lost.
                    if (tail2 != null)
                        break;
                }
                if (result.Count == 0)
                    return fail;
                ILayoutGroup<ILayoutItem> body = MergeHead(result, tail2, options, height);
                // The remaining outer groups become a new column layout for the next split.
                ILayoutGroup<ILayoutGroup<ILayoutItem>> tail = ((current != null) ? Cols(current, options) : null);
                return SectionResults.SplitOrComplete<ILayoutGroup<ILayoutItem>>(height, body, tail, EndSection.None);
            }
        }

        /// <summary>
        /// Builds an empty column: a placeholder of the column width and the given height, which
        /// reports the column width as its size.
        /// </summary>
        private static IBlockLayoutResult<ILayoutItem> FillHole(ColumnOptions options, int height)
        {
            return SectionResults.Complete<ILayoutItem>(options.Width, PlaceholderItem.New(options.Width, height), EndSection.None);
        }

        /// <summary>
        /// Appends results to the caller's collection until it holds options.Count entries, the
        /// content runs out or a layout fails. It returns the content still to be laid out, or null
        /// when everything was consumed.
        /// </summary>
        private static ILayoutGroup<T> TakeHead<T>(ICollection<IBlockLayoutResult<T>> result, ILayoutGroup<T> content, ColumnOptions options)
        {
            while (content != null && result.Count < options.Count)
            {
                IBlockLayoutResult<T> layout = content.Invoke(options.Width);
                if (layout.IsFailed)
                    break;
                result.Add(layout);
                content = layout.Tail;
            }
            return content;
        }

        private static ILayoutGroup<ILayoutItem> MergeHead(IEnumerable<IBlockLayoutResult<ILayoutItem>> head, ILayoutGroup<ILayoutItem> content, ColumnOptions options, int height)
        {
            return new ILayoutGroup<ILayoutItem>(Head);
            IBlockLayoutResult<ILayoutItem> Head(int width)
            {
                int totalWidth = 0;
                List<IBlockLayoutResult<ILayoutItem>> result = new List<IBlockLayoutResult<ILayoutItem>>();
                List<IBlockLayoutResult<ILayoutItem>> list = new List<IBlockLayoutResult<ILayoutItem>>();
                // Each slot advances totalWidth by options.Width plus Spacing, whatever the item
                // size. With width 300, Width 90 and Spacing 10, slots start at 0, 100, 200 and
                // 300, so three items of size 90 fit and a fourth goes to list.
                foreach (IBlockLayoutResult<ILayoutItem> item in head)
                {
                    (totalWidth + item.Size <= width ? result : list).Add(item);
                    int num = options.Spacing + (options.Width - item.Size);
                    totalWidth += item.Size + num;
                }
                // Fails when even the first column is wider than the available width.
                if (result.Count == 0)
                    return SectionResults.Fail<ILayoutItem>();
                // Only on the final row, with no content left, are missing columns filled, and
                // only with placeholders that still fit.
                if (content == null && result.Count < options.Count)
                {
                    IBlockLayoutResult<ILayoutItem> hole = FillHole(options, height);
                    int i = options.Count - result.Count;
                    while (i-- > 0)
                    {
                        if (totalWidth + hole.Size <= width)
                            result.Add(hole);
                        totalWidth += hole.Size + (options.Spacing + (options.Width - hole.Size));
                    }
                }
                ILayoutItem body = Merge(result, options, height);
                // Overflow in list is kept ahead of the remaining content. TakeHead tops it up to
                // the column count, and the recursive MergeHead lays it out as the next piece.
                if (content == null && list.Count == 0)
                    return SectionResults.Complete<ILayoutItem>(body.Width, body, EndSection.None);
                ILayoutGroup<ILayoutItem> rest = TakeHead(list, content, options);
                ILayoutGroup<ILayoutItem> tail = MergeHead(list, rest, options, height);
                return SectionResults.Split<ILayoutItem>(body.Width, body, tail, EndSection.None);
            }
        }

        /// <summary>
        /// Builds one row from each column body, a placeholder up to options.Width when the body is
        /// narrower, and a spacer of Spacing after every column but the last. Bodies of size 80 and
        /// 90 with Width 90 and Spacing 10 give 80, 10, 10, 90, a total width of 190.
        /// </summary>
        private static ILayoutItem Merge(ICollection<IBlockLayoutResult<ILayoutItem>> columns, ColumnOptions options, int height)
        {
            IEnumerable<ILayoutItem> enumerable = columns.Select(delegate (IBlockLayoutResult<ILayoutItem> column)
            {
                int num = options.Width - column.Size;
                if (num <= 0)
                    return null;
                ILayoutItem placeholder = PlaceholderItem.New(num, height);
                return placeholder;
            });
            object spacerItem = null;
            IEnumerable<ILayoutItem> enumerable2 = columns.Select(delegate (IBlockLayoutResult<ILayoutItem> _, int index)
            {
                int num = ((index == columns.Count - 1) ? 0 : options.Spacing);
                if (num <= 0)
                    return null;
                ILayoutItem spacer = ArrangedItem.New(spacerItem, num, height, Arrangement2.None);
                return spacer;
            });
            // Bodies, gap placeholders and spacers are combined column by column in order, and the
            // null entries for absent gaps or spacers are dropped.
            ILayoutItem[] array = columns.Select((IBlockLayoutResult<ILayoutItem> x) => x.Body)
                .ZipEx(enumerable, (ILayoutItem x, ILayoutItem y) => new ILayoutItem[2] { x, y })
                .ZipEx(enumerable2, (ILayoutItem[] x, ILayoutItem y) => (y != null) ? x.Concat(new ILayoutItem[1] { y }).ToArray() : x)
                .SelectMany((ILayoutItem[] x) => x).Where((ILayoutItem x) => x != null).ToArray();
            int width = array.Sum((ILayoutItem x) => x.Width);
            return new DirectionalComposite(Direction.Horizontal, options.Item, width, height, array);
        }

        /// <summary>
        /// Immutable settings shared by every layout step: the gap between columns, the maximum
        /// column count, the fixed column width and the item given to each composed row.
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
