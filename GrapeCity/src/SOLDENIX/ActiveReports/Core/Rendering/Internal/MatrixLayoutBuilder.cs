/*
 * Builds the paged layout of a matrix report item. The column member tree is turned into one
 * stripe of header cells per header row, with the corner cell in front. The row member tree is
 * turned into nested columns of rows that hold row header cells and data cells. The constructor
 * first works out every width and height in layout units, and BuildLayout then uses them.
 * BuildLayout repeats the header block ahead of the body and hands each resulting page to a column
 * layout that produces GridLayout2 objects. Bookmarks are registered for each member visited while
 * the two trees are walked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using LayoutDirection = GrapeCity.ActiveReports.PageReportModel.LayoutDirection;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using CellLayout = ILayoutGroup<ILayoutItem>;
    using GridCell = IGridCell2<ILayoutGroup<ILayoutItem>>;
    using StripeCell = LayoutExtensions3.Cell<ILayoutGroup<ILayoutItem>>;

    /// <summary>
    /// Stores no state of its own beyond what the constructor fills in. The sizes are read by the
    /// recursive helpers, so they must exist before BuildLayout runs.
    /// </summary>
    internal sealed class MatrixLayoutBuilder
    {
        private readonly LayoutContext2 m_renderer;
        private readonly IMatrix m_matrix;
        private readonly MatrixDimensions m_cells;
        /// <summary>
        /// Width of each data column in layout units, in the order MatrixDimensions lists visible
        /// leaf columns. Both the column headers and the body cells index into it.
        /// </summary>
        private readonly int[] m_columnSizes;
        /// <summary>
        /// One length per column grouping. ColumnHeaders uses these as the heights of the header
        /// rows.
        /// </summary>
        private readonly int[] m_cornerColumnSizes;
        /// <summary>
        /// One length per row grouping. These are used as the widths of the row header columns to
        /// the left of the data columns.
        /// </summary>
        private readonly int[] m_rowSizes;

        public MatrixLayoutBuilder(LayoutContext2 renderer, IMatrix matrix)
        {
            m_renderer = renderer;
            m_matrix = matrix;
            m_cells = new MatrixDimensions(matrix, matrix.CellCollection);
            // Widths come from the first row of the cell collection, so every data column takes
            // the width of its row-0 cell.
            m_columnSizes = m_cells.GetColumnWidths().Select(l => l.ToLayoutUnits()).ToArray();
            m_cornerColumnSizes = matrix.ColumnGroupings.Select(g => g.Length.ToLayoutUnits()).ToArray();
            m_rowSizes = matrix.RowGroupings.Select(g => g.Length.ToLayoutUnits()).ToArray();
        }

        public ILayoutGroup<ILayoutGroup<ILayoutItem>> BuildLayout()
        {
            var matrix = m_matrix;
            // Row header columns come first and data columns follow. For example, row header
            // widths [50] and data widths [100,80] give [50,100,80].
            var allColumnWidths = m_rowSizes.Concat(m_columnSizes).ToArray();
            var columnHeaders = KeepHeadersOnNextPage(LayoutCombinators.Stack(ColumnHeaders(matrix), (count, rows) => GridLayoutHelpers.MakeCol(count, rows)));
            var stream = RowMemberCollection(matrix.RowMemberCollection);
            // With no body rows or no columns, the whole matrix becomes one divisible placeholder
            // at the matrix's own width and height.
            if (stream.Count == 0 || allColumnWidths.Count() == 0)
                return LayoutExtensions3.VerticalStack(LazyListExtensions.Cons<ILayoutGroup<ILayoutGroup<ILayoutItem>>>(LayoutExtensions3.Divisible<ILayoutItem>(m_matrix.Width.ToLayoutUnits(), m_matrix.Height.ToLayoutUnits(), (w, h) => PlaceholderItem.Instance)), m_matrix);
            var content = LayoutCombinators.SuppressPageBreaks(stream.CellRows, matrix.PageBreakAtStart);
            // The header block is combined with the body through Repeat, and each group is made
            // into a column of the header followed by the body.
            var gridCells = LayoutCombinators.Repeat(columnHeaders, content, (count, header, body) => GridLayoutHelpers.MakeCol(count, LazyListExtensions.ConsOrNil(header) | LazyListExtensions.ConsOrNil(body)), false, 0, true);
            Func<object, ILayoutGroup<ILayoutItem>> placeholderFactory = item => LayoutCombinators.Empty<ArrangedItem>(ArrangedItem.New(new ReportItemAdapter(item as IReportItem), 0, 0, Arrangement2.None));
            // How many row header columns are placed before the data cells, as computed by
            // GroupHeadersCount.
            var stackHeight = GroupHeadersCount(matrix);
            // The number of row header columns, passed to the column layout as the interval.
            var interval = m_rowSizes.Length;
            // A missing section size is treated as an empty size, so its width is read from
            // Size<int>.Empty.
            var sectionWidth = (m_renderer.SectionSize ?? Size<int>.Empty).Width;
            var rtl = matrix.LayoutDirection == LayoutDirection.Rtl;
            var options = LayoutExtensions3.GridCellsOptions.New<ILayoutItem>(m_renderer, placeholderFactory, rtl, sectionWidth, true, interval, stackHeight);
            // The row sections of each first-pass page are collected before column layout, so
            // every GridLayout2 receives the sections, row heights and size of its own page.
            return LayoutCombinators.Select(
                LayoutCombinators.Select(gridCells, cell => new { pass1Result = cell, reportSections = GridLayoutHelpers.CollectionRowSections(cell) }),
                page => LayoutExtensions3.LayoutColumns<ILayoutItem, GridLayout2>(
                    GridLayoutHelpers.FillColumnData<ILayoutItem>(page.pass1Result, allColumnWidths, rtl),
                    options,
                    (columnCount, stripes) => new GridLayout2(matrix, columnCount, page.pass1Result.Size, stripes, GridLayoutHelpers.CollectRowHeights(page.pass1Result), page.reportSections)));
        }

        /// <summary>
        /// In galley mode the header block is left as is. Otherwise it is kept together within one
        /// section height, judged on its Body.
        /// </summary>
        private ILayoutGroup<GridCell> KeepHeadersOnNextPage(ILayoutGroup<GridCell> gridCells) =>
            m_renderer.GalleyMode
                ? gridCells
                : LayoutCombinators.KeepTogether(gridCells, m_renderer.SectionHeight, a => a.Body);

        /// <summary>
        /// Counts the visible leaf column headers that belong to the first GroupsBeforeRowHeaders
        /// top-level column members. Total members are folded into the neighbouring part so they do
        /// not count as a group of their own.
        /// </summary>
        private static int GroupHeadersCount(IMatrix matrix)
        {
            var count = matrix.GroupsBeforeRowHeaders;
            if (count == 0)
                return 0;
            // To calculate how many row headers go before the matrix cell, we need to exclude
            // the total cells from consideration. Since they are always outermost, we can do this
            // only in the first and the last column member.
            var colMembers = matrix.ColumnMemberCollection;
            var firstMember = colMembers.First();
            // A static first column member means no row headers are placed before the cells.
            if (firstMember.IsStatic)
                return 0;
            var lastMember = colMembers.Last();
            // One part per non-total member. A leading or trailing total adds one to the first or
            // last part. For example, members [A, B, Total] give [1,2]. With count 2 that sums to
            // 3, so all three members are walked.
            var partSizes = new List<int>(Enumerable.Repeat(1, colMembers.Count(m => !m.IsTotal)));
            if (firstMember.IsTotal)
                partSizes[0]++;
            if (lastMember.IsTotal)
                partSizes[partSizes.Count - 1]++;
            var leafColCount = partSizes.Take(count).Sum();
            // Only leaves whose children collection is null or empty are counted, and hidden
            // leaves are left out.
            return colMembers.Take(leafColCount)
                .CollectLeafNodes(m => m.Children == null || m.Children.Count == 0, m => m.Children.VisibilityFilter(false), false)
                .Count(m => !m.Hidden);
        }

        private LazyList<ILayoutGroup<GridCell>> ColumnHeaders(IMatrix matrix)
        {
            // The two local names are swapped against the fields. Row header widths act as the
            // corner's column sizes, and column grouping lengths act as header row heights.
            var cornerColumnSizes = m_rowSizes;
            var sizes = m_cornerColumnSizes;
            var sclayouts = CornerCellLayouts(matrix.Corner, sizes, cornerColumnSizes);
            var mlayouts = ColumnMemberCollection(matrix.ColumnMemberCollection);
            // Without any column member stripes there is no header block, and null is returned.
            if (mlayouts == null)
                return null;
            // Each corner row is joined with the member cells of the same header row, and then
            // paired with that row's height to form one stripe.
            var combinedLayout = sclayouts.Zip(mlayouts, (a, b) => a.Concat(b)).Zip(sizes.ToLazyList(), (cc, c) => new LayoutExtensions3.Stripe<CellLayout>(cc, c));
            var gridOptions = LayoutExtensions3.GridCellsOptions.New<CellLayout>(m_renderer, CreateEmptyPlaceholder);
            // The whole header becomes a single grid group whose cells are marked as header cells
            // spanning the row header column count.
            return !combinedLayout.IsEmpty() && combinedLayout.Count() != 0
                ? LazyListExtensions.Cons(LayoutExtensions3.GridCells<CellLayout, GridCell>(combinedLayout, gridOptions, (interval, hdrs) => GridLayoutHelpers.InHeader<ILayoutItem>(hdrs, cornerColumnSizes.Length)))
                : null;
        }

        /// <summary>
        /// Produces an empty layout that still carries the report item, with zero size and no
        /// arrangement.
        /// </summary>
        private static ILayoutGroup<ILayoutGroup<ILayoutItem>> CreateEmptyPlaceholder(object item)
        {
            return LayoutCombinators.Empty<ILayoutGroup<ArrangedItem>>(LayoutCombinators.Empty<ArrangedItem>(ArrangedItem.New(new ReportItemAdapter(item as IReportItem), 0, 0, Arrangement2.None)));
        }

        /// <summary>
        /// Returns one entry per header row. Without a corner item those entries stay null.
        /// </summary>
        private LazyList<LazyList<StripeCell>> CornerCellLayouts(IReportItem corner, int[] headerRowSizes, int[] cornerColumnSizes)
        {
            var cornerCellLayouts = new LazyList<StripeCell>[headerRowSizes.Length];
            if (corner != null)
            {
                // The corner spans all row header columns across all header rows, so its layout
                // receives the summed width and height.
                var totalWidth = GridLayoutHelpers.SumRange(cornerColumnSizes, 0, cornerColumnSizes.Length);
                var totalHeight = GridLayoutHelpers.SumRange(headerRowSizes, 0, headerRowSizes.Length);
                var cornerLayout = ItemLayouts.ComposeLayout(m_renderer, corner, totalWidth, totalHeight, default(Size<int>));
                var first = new StripeCell(cornerLayout, corner, cornerColumnSizes.Length, headerRowSizes.Length, Arrangement.Both, Arrangement.None, false);
                cornerCellLayouts[0] = LazyListExtensions.Cons(first);
                // Each later header row gets a layout-less cell of one row over the same columns,
                // which keeps the grid aligned under the spanning first cell.
                for (var row = 1; row < headerRowSizes.Length; ++row)
                {
                    var cell = new StripeCell(null, corner, cornerColumnSizes.Length, 1, Arrangement.Both, Arrangement.None, false);
                    cornerCellLayouts[row] = LazyListExtensions.Cons(cell);
                }
            }
            return cornerCellLayouts.ToLazyList();
        }

        private LazyList<LazyList<StripeCell>> ColumnMemberCollection(IItemCollection<IMatrixMember> colMembers)
        {
            // The member recursion builds stripes from the deepest header row up to the top, so
            // Reverse puts them in top-to-bottom order.
            return CellsStripesAndCount(colMembers, 0).CellsStripes.Reverse();
        }

        /// <summary>
        /// Walks visible child members left to right, giving each one the next free data column
        /// index. It returns the number of columns they span together and their stripes merged row
        /// by row.
        /// </summary>
        private CellStripeResult CellsStripesAndCount(IItemCollection<IMatrixMember> colMembers, int colIndex)
        {
            if (colMembers == null || colMembers.Count == 0)
                return CellStripeResult.Empty;
            var cellStripes = LazyListExtensions.Nil<LazyList<LazyList<StripeCell>>>();
            var index = colIndex;
            foreach (var child in colMembers.VisibilityFilter(false))
            {
                var r = ColumnMember(child, index);
                index += r.Count;
                if (r.CellsStripes != null)
                    cellStripes = r.CellsStripes | cellStripes;
            }
            cellStripes = cellStripes.Reverse();
            // The fold zips the children's stripe lists row by row and concatenates the cells
            // within each row, so siblings end up side by side.
            var stripes = cellStripes.IsEmpty()
                ? null
                : cellStripes.Tail.Fold(cellStripes.Head, (a, b) => a.Zip(b, (aa, bb) => aa.Concat(bb)));
            // The columns covered, counted from where this level started. Empty or null input
            // yields Count 0 and null stripes.
            var colCount = index - colIndex;
            return new CellStripeResult{Count = colCount, CellsStripes = stripes};
        }

        private CellStripeResult ColumnMember(IMatrixMember colMember, int colIndex)
        {
            // The true flag is passed for column members. RowHeaderMember passes false.
            m_renderer.RegisterBookmark(colMember, m_matrix, true);
            var members = CellsStripesAndCount(colMember.Children, colIndex);
            // A member without visible children still occupies one data column.
            var mcolCount = Math.Max(1, members.Count);
            var cellLayouts = members.CellsStripes;
            if (colMember.ReportItem != null)
            {
                // The sum of the spanned data columns is used as the header width.
                var width = m_columnSizes.Skip(colIndex).Take(mcolCount).Sum();
                var height = colMember.Height.ToLayoutUnits();
                var layout = ItemLayouts.ComposeLayout(m_renderer, colMember.ReportItem, width, height, default(Size<int>));
                var rowCount = colMember.RowSpan;
                var cellLayout =
                    LazyListExtensions.Cons(
                        LazyListExtensions.Cons(new StripeCell(layout, colMember.ReportItem, mcolCount, rowCount, Arrangement.Both, Arrangement.None, false)));
                for (var row = 1; row < rowCount; ++row)
                {
                    // Continuation rows are added in front of the spanning cell, which keeps this
                    // member's rows in the same bottom-to-top order as its children's.
                    cellLayout = LazyListExtensions.Cons(LazyListExtensions.Cons(new StripeCell(null, colMember.ReportItem, mcolCount, 1, Arrangement.Both, Arrangement.None, false)), cellLayout);
                }
                // The children's deeper rows come first and this member's own rows follow,
                // matching the reversal done in ColumnMemberCollection.
                cellLayouts = cellLayouts | cellLayout;
            }
            return new CellStripeResult{Count = mcolCount, CellsStripes = cellLayouts};
        }

        private RowLayoutResult RowMemberCollection(IEnumerable<IMatrixMember> rowMembers)
        {
            // Builds every visible row member once. Its cell rows and its row count are both read
            // from that same result.
            var rowInfos = rowMembers.VisibilityFilter(false).ToLazyList().Select(r => RowHeaderMember(r));
            var memberLayouts = rowInfos.Select(r => r.CellRows);
            var rowCount = rowInfos == null ? 0 : rowInfos.Sum(x => x.Count);
            // The members' row groups are stacked vertically into one column group.
            var cellRows = memberLayouts.IfNotNull(layouts => LayoutCombinators.Stack(memberLayouts, (count, rows) => GridLayoutHelpers.MakeCol(count, rows)));
            return new RowLayoutResult{CellRows = cellRows, Count = rowCount};
        }

        private RowLayoutResult RowHeaderMember(IMatrixMember rowMember)
        {
            m_renderer.RegisterBookmark(rowMember, m_matrix, false);
            LazyList<ILayoutGroup<GridCell>> lcols;
            int rowCount;
            if (rowMember.Children == null || rowMember.Children.Count == 0)
            {
                // Ordinals are assigned before null cells are filtered out, so each cell still
                // takes the width of its own column.
                lcols = from cell in m_cells.GetCells(rowMember.MemberCellIndex).ToLazyList().Select((item, i) => new { Contents = item, Ordinal = i })
                        let c = cell.Contents
                        where c != null
                        let columnWidth = GridLayoutHelpers.SumRange(m_columnSizes, cell.Ordinal, 1)
                        let rowHeight = c.Height.ToLayoutUnits()
                        let contentLayout = ItemLayouts.ComposeLayout(m_renderer.InCell(), c.ReportItem, columnWidth, rowHeight, default(Size<int>))
                        select GridLayoutHelpers.InCell<CellLayout>(c.ReportItem, contentLayout, 1, rowHeight, CreateEmptyPlaceholder, false, false);
                rowCount = 1;
            }
            else
            {
                // Non-leaf members recurse, and the children's stacked rows form this member's
                // only content item.
                var ll = RowMemberCollection(rowMember.Children);
                lcols = LazyListExtensions.ConsOrNil(ll.CellRows);
                rowCount = ll.Count;
            }
            var columnSpan = rowMember.ColumnSpan;
            var rowLayout =
                from h in LazyListExtensions.ConsOrNil(rowMember.ReportItem)
                let clayout = ItemLayouts.ComposeLayout(m_renderer.InCell(), h, rowMember.Width.ToLayoutUnits(), rowMember.Height.ToLayoutUnits(), default(Size<int>))
                select GridLayoutHelpers.InCell<CellLayout>(h, clayout, columnSpan, 0, null, true, false);

            // A grid row is built when there is a header cell or more than one content item. A
            // single item with no header is used directly.
            var rowLayout1 = (!rowLayout.IsEmpty() || lcols.Tail != null)
                ? GridLayoutHelpers.GridRow2<CellLayout>(rowLayout | lcols, CreateEmptyPlaceholder, null)
                : lcols.Head;
            if (rowMember.NewSection)
                rowLayout1 = LayoutCombinators.Stack(LazyListExtensions.Cons(rowLayout1), (count, rows) => GridLayoutHelpers.MakeCol(count, rows, rowMember));
            // StartAndEnd satisfies both checks, so it adds a page break before the row and
            // another after it.
            if (rowMember.PageBreak == PageBreakLocation.Start || rowMember.PageBreak == PageBreakLocation.StartAndEnd)
                rowLayout1 = LayoutCombinators.PageBreakBefore(rowLayout1, EndSection.PageBreak);
            if (rowMember.PageBreak == PageBreakLocation.End || rowMember.PageBreak == PageBreakLocation.StartAndEnd)
                rowLayout1 = LayoutCombinators.PageBreakAfter(rowLayout1, EndSection.PageBreak);
            return new RowLayoutResult{CellRows = rowLayout1, Count = rowCount};
        }

        private struct CellStripeResult
        {
            public LazyList<LazyList<StripeCell>> CellsStripes;
            public int Count;
            /// <summary>
            /// The default value, with null stripes and a count of 0.
            /// </summary>
            public static readonly CellStripeResult Empty = new CellStripeResult();
        }

        private struct RowLayoutResult
        {
            public ILayoutGroup<GridCell> CellRows;
            public int Count;
        }

        /// <summary>
        /// Maps visible leaf members to the cell indexes they use in the cell collection.
        /// </summary>
        private sealed class MatrixDimensions
        {
            private readonly IMatrixCellCollection m_cells;
            private readonly IList<int> m_rowIndexes = new List<int>();
            private readonly IList<int> m_columnIndexes = new List<int>();

            public MatrixDimensions(IMatrix matrix, IMatrixCellCollection cells)
            {
                m_cells = cells;
                CollectIndexes(matrix.RowMemberCollection, m_rowIndexes);
                CollectIndexes(matrix.ColumnMemberCollection, m_columnIndexes);
            }

            public IEnumerable<Length> GetColumnWidths()
            {
                return m_columnIndexes.Select(i => m_cells[0, i].Width);
            }

            public IEnumerable<IMatrixCell> GetCells(int rowMemberId)
            {
                return m_columnIndexes.Select(i => m_cells[rowMemberId, i]);
            }

            private static void CollectIndexes(IEnumerable<IMatrixMember> membersCollection, ICollection<int> indexes)
            {
                if (membersCollection == null)
                    return;
                // Only members not marked Hidden are walked, and this applies at every level of
                // the recursion.
                foreach (var member in membersCollection.Where(m => !m.Hidden))
                {
                    CollectIndexes(member, indexes);
                }
            }

            private static void CollectIndexes(IMatrixMember member, ICollection<int> indexes)
            {
                var prevCount = indexes.Count;
                CollectIndexes(member.Children, indexes);
                // A member adds its own cell index only when its children added none. That happens
                // for leaves, and also when every child is hidden.
                if (indexes.Count == prevCount)
                    indexes.Add(member.MemberCellIndex);
            }
        }
    }
}
