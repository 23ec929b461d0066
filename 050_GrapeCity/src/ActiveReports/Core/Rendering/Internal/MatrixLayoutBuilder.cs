/*
 * Builds the page layout of a matrix from its corner, column members, row members and cells. The
 * constructor converts the leaf column widths, the column-grouping heights and the row-grouping
 * widths to layout units once. BuildLayout then builds a header grid from the corner and the
 * column member tree, and stacks one block per visible row member, recursing into child members.
 * It repeats the header above the row blocks and splits the result into column sections.
 * InternalCellManager maps each visible leaf column member to its cell index, so widths and data
 * cells are read in left-to-right leaf order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Implements the layout of matrix items 
    /// </summary>
    /// <remarks>
    /// The corner and the column groups are composed into a header grid, which is kept together
    /// and repeated above the stacked row groups in each section.
    /// When a cell spans several rows, the rows below are populated with placeholder cells.
    /// The composed rows are finally laid out into columns using the row grouping and column widths.
    /// </remarks>
    internal sealed class MatrixLayoutBuilder
    {
        /// <summary>
        /// Shared by every composition step; RegisterBookmark is called on it once per visited row
        /// or column member.
        /// </summary>
        private readonly LayoutContext2 context;
        private readonly IMatrix matrix;
        private readonly InternalCellManager cellManager;
        /// <summary>
        /// Widths of the visible leaf columns in layout units, in the order of cellManager's leaf
        /// indexes; a header spanning leaves is sized by summing a slice of this array.
        /// </summary>
        private readonly int[] columnWidths;
        /// <summary>
        /// One entry per column grouping; these serve as the heights of the header rows.
        /// </summary>
        private readonly int[] columnGroupingDims;
        /// <summary>
        /// One entry per row grouping; these serve as the widths of the row header columns to the
        /// left of the data columns.
        /// </summary>
        private readonly int[] rowGroupingDims;

        public MatrixLayoutBuilder(LayoutContext2 context, IMatrix matrix)
        {
            this.context = context;
            this.matrix = matrix;
            cellManager = new InternalCellManager(matrix, matrix.CellCollection);
            // Leaf indexes are collected in the InternalCellManager constructor, so widths are
            // read only after that list exists.
            columnWidths = cellManager.GetColumnWidths().Select(w => UnitConverter.ToLayoutUnits(w)).ToArray();
            columnGroupingDims = matrix.ColumnGroupings.Select(grouping => UnitConverter.ToLayoutUnits(grouping.Length)).ToArray();
            rowGroupingDims = matrix.RowGroupings.Select(grouping => UnitConverter.ToLayoutUnits(grouping.Length)).ToArray();
        }

        /// <summary>
        /// Builds the layout for matrix. The column header is repeated above the row groups 
        /// in each section's arrangement.
        /// </summary>
        public ElementGrid<ElementGrid<ILayoutItem>> BuildLayout()
        {
            var matrix = this.matrix;
            // Row header columns come first, then data columns; for example, row widths [100] and
            // data widths [40, 60] give [100, 40, 60].
            int[] allColumnWidths = Enumerable.Concat(rowGroupingDims, columnWidths).ToArray();
            // The header stack is wrapped by KeepHeaderTogether so that, outside galley mode, it
            // is not split across section heights.
            var header = KeepHeaderTogether(
                LayoutCombinators.Stack<ISpanCell<ElementGrid<ILayoutItem>>, ISpanCell<ElementGrid<ILayoutItem>>>(
                    ComposeColumnHeader(matrix),
                    GridLayoutHelper.MakeCol<ElementGrid<ILayoutItem>>));
            var rowGroups = ComposeRowGroups(matrix.RowMemberCollection);
            // Count is the number of leaf rows. When there are no rows or no columns at all, the
            // matrix is drawn as one divisible empty block of its declared width and height.
            if (rowGroups.Count == 0 || Enumerable.Count(allColumnWidths) == 0)
            {
                return LayoutHelpers.VerticalStack(
                    LazyListExtensions.Cons(LayoutHelpers.Divisible<ILayoutItem>(
                        UnitConverter.ToLayoutUnits(this.matrix.Width),
                        UnitConverter.ToLayoutUnits(this.matrix.Height),
                        (w, h) => EmptyItem.Instance)),
                    this.matrix);
            }

            // PageBreakAtStart is handed to SuppressPageBreaks on the stacked row blocks.
            var rowHeaderGroups = LayoutCombinators.SuppressPageBreaks<ISpanCell<ElementGrid<ILayoutItem>>>(rowGroups.CellRows, matrix.PageBreakAtStart);
            // The header is repeated above the row blocks; each piece is turned into one column
            // from the header, then the left and right row parts.
            var grid = LayoutCombinators.Repeat<ISpanCell<ElementGrid<ILayoutItem>>, ISpanCell<ElementGrid<ILayoutItem>>, ISpanCell<ElementGrid<ILayoutItem>>>(
                header,
                rowHeaderGroups,
                (h, l, r) => GridLayoutHelper.MakeCol<ElementGrid<ILayoutItem>>(h, LazyListExtensions.ConsOrNil(l) | LazyListExtensions.ConsOrNil(r)),
                false,
                0,
                true);
            // Placeholder cell factory for the final layout: an empty arranged item at offset 0,0
            // with no arrangement.
            Func<object, ElementGrid<ILayoutItem>> createCell = reportItem => LayoutCombinators.Empty<ArrangedItem>(
                ArrangedItem.New(new ReportItedalteVik(reportItem as IReportItem), 0, 0, Arrangement2.None));

            // Passed with the row-grouping count into the column layout options.
            int tableHeaderLevel = ComputeTableHeaderLevel(matrix);
            int rowGroupingCount = rowGroupingDims.Length;
            // Without a section size, the width of Size<int>.Empty is used.
            int regionWidth = (context.SectionSize ?? Size<int>.Empty).Width;
            bool rtl = matrix.LayoutDirection == GrapeCity.ActiveReports.PageReportModel.LayoutDirection.RTL;
            var options = LayoutHelpers.GridCellsOptions.New<ILayoutItem>(
                context,
                createCell,
                rtl,
                regionWidth,
                true,
                rowGroupingCount,
                tableHeaderLevel);

            // Each laid-out grid is paired with its row sections so that StripeGrid later receives
            // both the grid and its sections.
            var layouts = LayoutCombinators.Select(grid,
                sheaf => new { notRendered = sheaf, regions = GridLayoutHelper.CollectionRowSections(sheaf) });

            // Each grid is split into columns using allColumnWidths; every column becomes a
            // StripeGrid that carries the grid size and the collected row heights.
            return LayoutCombinators.Select(layouts, layout => LayoutHelpers.LayoutColumns<ILayoutItem, StripeGrid>(
                GridLayoutHelper.FillColumnData<ILayoutItem>(layout.notRendered, allColumnWidths, rtl),
                options,
                (index, col) => new StripeGrid(
                    matrix, index, layout.notRendered.Size, col,
                    GridLayoutHelper.CollectRowHeights(layout.notRendered), layout.regions)));
        }

        /// <summary>
        /// Returns the header unchanged in galley mode; otherwise keeps it together within
        /// context.SectionHeight, measuring each segment by its Body.
        /// </summary>
        private ElementGrid<ISpanCell<ElementGrid<ILayoutItem>>> KeepHeaderTogether(ElementGrid<ISpanCell<ElementGrid<ILayoutItem>>> header)
        {
            if (context.GalleyMode)
            {
                return header;
            }
            return LayoutCombinators.KeepTogether<ISpanCell<ElementGrid<ILayoutItem>>, ISpanCell<ElementGrid<ILayoutItem>>>(
                header, context.SectionHeight, segment => segment.Body);
        }

        /// <summary>
        /// Counts the visible leaf column members under the first GroupsBeforeRowHeaders groups. A
        /// total member at the first or last position adds one to that group's share. Example:
        /// members [Total, G1, G2] with two groups before row headers give shares [2, 1], so all
        /// three members are taken.
        /// </summary>
        private static int ComputeTableHeaderLevel(IMatrix matrix)
        {
            int groupsBeforeRowHeaders = matrix.GroupsBeforeRowHeaders;
            // Zero groups before the row headers, or a static first column member, means no header
            // level.
            if (groupsBeforeRowHeaders == 0)
            {
                return 0;
            }

            var columnMemberCollection = matrix.ColumnMemberCollection;
            IMatrixMember first = columnMemberCollection.First();
            if (first.IsStatic)
            {
                return 0;
            }

            IMatrixMember last = columnMemberCollection.Last();
            // Groups are counted without the total members; totals are folded into the
            // neighbouring group's share below.
            int totalCount = columnMemberCollection.Count(member => !member.IsTotal);

            List<int> branchTableHeaderLevels = Enumerable.Repeat(1, totalCount).ToList();
            if (first.IsTotal)
            {
                branchTableHeaderLevels[0]++;
            }

            if (last.IsTotal)
            {
                //Last group has a sub total - account for it.
                int last1 = totalCount - 1;
                branchTableHeaderLevels[last1]++;
            }

            // Turns the number of groups into a number of members to take from the left of the
            // collection.
            int took = branchTableHeaderLevels.Take(groupsBeforeRowHeaders).Sum();
            var leftBranch = columnMemberCollection.Take(took);
            // Descends through children that pass the visibility filter and stops at members with
            // no children; only leaves not marked Hidden are counted.
            var leafNodes = TablixExtensions.CollectLeafNodes(
                leftBranch,
                member => member.Children == null || member.Children.Count == 0,
                member => VisibilityFilterExtensions.VisibilityFilter(member.Children, false),
                false);
            return leafNodes.Count(member => !member.Hidden);
        }

        /// <summary>
        /// Returns null when there are no column groups or no stripes. Otherwise returns a single
        /// grid whose first cornerColumnSizes.Length columns are marked as header.
        /// </summary>
        private LazyList<ElementGrid<ISpanCell<ElementGrid<ILayoutItem>>>> ComposeColumnHeader(IMatrix matrix)
        {
            int[] cornerColumnSizes = rowGroupingDims;
            int[] rowHeights = columnGroupingDims;
            var cornerColumns = ComposeCornerColumns(matrix.Corner, rowHeights, cornerColumnSizes);
            var columnGroups = ComposeColumnsGrouping(matrix.ColumnMemberCollection);
            if (columnGroups == null)
            {
                return null;
            }

            // For each header row, the corner cells are concatenated with that row's column-group
            // cells, then paired with the row's height from columnGroupingDims.
            var stripes = LazyListExtensions.Zip(
                LazyListExtensions.Zip(cornerColumns, columnGroups, (l, r) => LazyListExtensions.Concat(l, r)),
                LazyListExtensions.ToLazyList(rowHeights),
                (cells, height) => new LayoutHelpers.Stripe<ElementGrid<ILayoutItem>>(cells, height));
            var options = LayoutHelpers.GridCellsOptions.New<ElementGrid<ILayoutItem>>(context, CreateEmptyCell);
            if (!LazyListExtensions.IsEmpty(stripes) && LazyListExtensions.Count(stripes) != 0)
            {
                return LazyListExtensions.Cons(
                    LayoutHelpers.GridCells<ElementGrid<ILayoutItem>, ISpanCell<ElementGrid<ILayoutItem>>>(
                        stripes,
                        options,
                        (index, results) => GridLayoutHelper.InHeader<ILayoutItem>(results, cornerColumnSizes.Length)));
            }
            return null;
        }

        /// <summary>
        /// Used as the empty-cell factory for header grids and row cells; it keeps a reference to
        /// the report item inside an empty arranged item.
        /// </summary>
        private static ElementGrid<ElementGrid<ILayoutItem>> CreateEmptyCell(object reportItem)
        {
            return LayoutCombinators.Empty<ElementGrid<ArrangedItem>>(
                LayoutCombinators.Empty<ArrangedItem>(
                    ArrangedItem.New(new ReportItedalteVik(reportItem as IReportItem), 0, 0, Arrangement2.None)));
        }

        /// <summary>
        /// Builds one stripe per header row for the corner. With a corner item, row 0 holds one
        /// cell that spans all corner columns and all header rows, and every later row holds a
        /// placeholder without layout. Example: widths [100, 50] and heights [30, 20, 20] lay the
        /// corner out at 150 by 70.
        /// </summary>
        private LazyList<LazyList<LayoutHelpers.Cell<ElementGrid<ILayoutItem>>>> ComposeCornerColumns(IReportItem corner, int[] rowHeights, int[] columnSizes)
        {
            // Without a corner, all entries stay null.
            var rows = new LazyList<LayoutHelpers.Cell<ElementGrid<ILayoutItem>>>[rowHeights.Length];
            if (corner != null)
            {
                int layoutWidth = GridLayoutHelper.SumRange(columnSizes, 0, columnSizes.Length);
                int layoutHeight = GridLayoutHelper.SumRange(rowHeights, 0, rowHeights.Length);
                var layout = ReportItemLayout.ComposeLayout(context, corner, layoutWidth, layoutHeight, default(Size<int>));
                var cell = new LayoutHelpers.Cell<ElementGrid<ILayoutItem>>(
                    layout, corner, columnSizes.Length, rowHeights.Length, Arrangement.Both, Arrangement.None, false);
                rows[0] = LazyListExtensions.Cons(cell);
                for (int i = 1; i < rowHeights.Length; i++)
                {
                    var later = new LayoutHelpers.Cell<ElementGrid<ILayoutItem>>(
                        null, corner, columnSizes.Length, 1, Arrangement.Both, Arrangement.None, false);
                    rows[i] = LazyListExtensions.Cons(later);
                }
            }
            return LazyListExtensions.ToLazyList(rows);
        }

        /// <summary>
        /// Member stripes are built with each member's own header below its children's rows, so
        /// reversing them gives the rows from top to bottom.
        /// </summary>
        private LazyList<LazyList<LayoutHelpers.Cell<ElementGrid<ILayoutItem>>>> ComposeColumnsGrouping(
            IItemCollection<IMatrixMember> members)
        {
            return LazyListExtensions.Reverse(ComposeColumnsGroupingsHalf(members, 0).CellsStripes);
        }

        /// <summary>
        /// Result of composing a set of column members: their header stripes and the number of leaf
        /// columns they cover. The default value, Empty, has no stripes and a count of zero.
        /// </summary>
        private struct ColumnsGroupingHalf
        {
            public LazyList<LazyList<LayoutHelpers.Cell<ElementGrid<ILayoutItem>>>> CellsStripes;
            public int Count;

            public static readonly ColumnsGroupingHalf Empty;
        }

        #region Member layout composition

        /// <summary>
        /// Creates a stripe for the available column family and applies its member row span to cells
        /// </summary>
        private ColumnsGroupingHalf ComposeColumnsGroupingsHalf(
            IItemCollection<IMatrixMember> members, int index)
        {
            // A member with no children yields Empty; the caller then treats it as a single leaf
            // column.
            if ((members == null) || (members.Count == 0))
            {
                return ColumnsGroupingHalf.Empty;
            }

            LazyList<LazyList<LazyList<LayoutHelpers.Cell<ElementGrid<ILayoutItem>>>>> stripesImpl =
                LazyListExtensions.Nil<LazyList<LazyList<LayoutHelpers.Cell<ElementGrid<ILayoutItem>>>>>();
            int currentIndex = index;

            // currentIndex is the first leaf column of the next visible member, so each member's
            // header cell is sized from the right slice of columnWidths.
            foreach (var member in VisibilityFilterExtensions.VisibilityFilter(members, false))
            {
                var result = ComposeColumnsGroupingsMember(member, currentIndex);
                currentIndex += result.Count;

                if (result.CellsStripes != null)
                {
                    // Prepending builds the list in reverse order, which the following Reverse
                    // undoes.
                    stripesImpl = result.CellsStripes | stripesImpl;
                }
            }
            stripesImpl = LazyListExtensions.Reverse(stripesImpl); //Must get from left to right

            // Stripes of sibling members are merged row by row by concatenating their cells, so
            // siblings sit side by side within each header row.
            var stripes = LazyListExtensions.IsEmpty(stripesImpl) ? null : LazyListExtensions.Fold(stripesImpl.Tail, stripesImpl.Head,
                (l, r) => LazyListExtensions.Zip(l, r, (ll, rr) => LazyListExtensions.Concat(ll, rr)));

            return new ColumnsGroupingHalf
                       {
                           Count = currentIndex - index,
                           CellsStripes = stripes
                       };
        }

        /// <summary>
        /// Lays out the columns and applies row spans - outputs stripes
        /// </summary>
        private ColumnsGroupingHalf ComposeColumnsGroupingsMember(
            IMatrixMember member, int index)
        {
            // Children are composed first so that the header knows how many leaf columns it spans.
            // A leaf, or a member whose children all fail the filter, counts as one column.
            context.RegisterBookmark(member, matrix, true);

            var subColumns = ComposeColumnsGroupingsHalf(member.Children, index);
            // Example: for index 2, a span of 3 and widths [10, 20, 40, 60, 50], the header width
            // computed below is 150.
            int subColumnCount = Math.Max(1, subColumns.Count);
            
            var stripes = subColumns.CellsStripes;

            if (member.ReportItem != null)
            {
                // The header is sized to the sum of the leaf columns it spans. The span itself is
                // expressed through subColumnCount on the cell.
                int columnWidth = columnWidths.Skip(index).Take(subColumnCount).Sum();
                int rowHeight = UnitConverter.ToLayoutUnits(member.Height);

                var layout = ReportItemLayout.ComposeLayout(context, member.ReportItem, columnWidth, rowHeight, default(Size<int>));

                int rowSpan = member.RowSpan;
                var cell = new LayoutHelpers.Cell<ElementGrid<ILayoutItem>>(
                    layout, member.ReportItem, subColumnCount, rowSpan, Arrangement.Both, Arrangement.None, false);
                var newStripes = LazyListExtensions.Cons(LazyListExtensions.Cons(cell));
                // Rows covered by the row span after the first get placeholder cells without a
                // layout; they are consed in front, so the real cell ends up last in newStripes.
                for (var i = 1; i < rowSpan; i++)
                {
                    var extra = new LayoutHelpers.Cell<ElementGrid<ILayoutItem>>(
                        null, member.ReportItem, subColumnCount, 1, Arrangement.Both, Arrangement.None, false);
                    newStripes = LazyListExtensions.Cons(LazyListExtensions.Cons(extra), newStripes);
                }
                // The member's rows are joined after its children's rows, keeping the
                // bottom-to-top order that ComposeColumnsGrouping reverses.
                stripes |= newStripes;
            }

            return new ColumnsGroupingHalf
            {
                Count = subColumnCount,
                CellsStripes = stripes
            };
        }

        /// <summary>
        /// Only members that pass the visibility filter are composed. Their blocks are stacked
        /// vertically, and Count is the sum of their leaf-row counts.
        /// </summary>
        private ComposedColumnLayout ComposeRowGroups(IEnumerable<IMatrixMember> members)
        {
            var row0 = LazyListExtensions.Select(
                LazyListExtensions.ToLazyList(VisibilityFilterExtensions.VisibilityFilter(members, false)),
                member => ComposeRowMember(member));

            var memberLayouts = LazyListExtensions.Select(row0, cgl => cgl.CellRows);
            // A null row list counts as zero rows, which makes BuildLayout fall back to the empty
            // block.
            int count = row0 == null ? 0 : Enumerable.Sum(row0, cgl => cgl.Count);

            var rv = NullGuard.IfNotNull(memberLayouts, lst =>
                LayoutCombinators.Stack<ISpanCell<ElementGrid<ILayoutItem>>, ISpanCell<ElementGrid<ILayoutItem>>>(
                    memberLayouts, GridLayoutHelper.MakeCol<ElementGrid<ILayoutItem>>));
            return new ComposedColumnLayout { CellRows = rv, Count = count };
        }

        /// <summary>
        /// Lays out a group. A leaf group is composed of its data cells, a group with children of the 
        /// rows of its children; the group's own header cell is placed beside them.
        /// </summary>
        private ComposedColumnLayout ComposeRowMember(IMatrixMember rowMember)
        {
            // A leaf member yields one row of its data cells. Otherwise its children are composed
            // recursively and their stacked rows are taken.
            this.context.RegisterBookmark(rowMember, this.matrix, false);
            LazyList<ElementGrid<ISpanCell<ElementGrid<ILayoutItem>>>> memberLoe;
            int numRows;
            if (rowMember.Children == null || rowMember.Children.Count == 0)
            {
                // Each cell keeps its ordinal among the leaf columns before null cells are
                // dropped, so a cell's width still comes from its own column.
                var cells = LazyListExtensions.Where(
                    LazyListExtensions.Select(
                        LazyListExtensions.ToLazyList(cellManager.GetCells(rowMember.MemberCellIndex)),
                        (cell, ordinal) => new { cell, ordinal }),
                    entry => entry.cell != null);
                memberLoe = LazyListExtensions.Select(cells, entry =>
                {
                    // Each data cell is laid out at the width of exactly one leaf column.
                    int columnWidth = GridLayoutHelper.SumRange(columnWidths, entry.ordinal, 1);
                    int rowHeight = UnitConverter.ToLayoutUnits(entry.cell.Height);
                    var contentLayout = ReportItemLayout.ComposeLayout(
                        this.context.InCell(), entry.cell.ReportItem, columnWidth, rowHeight, default(Size<int>));
                    return GridLayoutHelper.InCell<ElementGrid<ILayoutItem>>(
                        entry.cell.ReportItem, contentLayout, 1, rowHeight, CreateEmptyCell, false, false);
                });
                // A leaf member always counts as one row, whatever the row heights.
                numRows = 1;
            } 
            else
            {
                ComposedColumnLayout cmpl = ComposeRowGroups(rowMember.Children);
                memberLoe = LazyListExtensions.ConsOrNil(cmpl.CellRows);
                numRows = cmpl.Count;
            }

            int columnSpan = rowMember.ColumnSpan;
            // Built only when the member has a report item; the header cell spans ColumnSpan
            // columns and is laid out at the member's own width and height.
            var headerContent = LazyListExtensions.Select(
                LazyListExtensions.ConsOrNil(rowMember.ReportItem),
                reportItem =>
                {
                    var cellLayout = ReportItemLayout.ComposeLayout(
                        this.context.InCell(),
                        reportItem,
                        UnitConverter.ToLayoutUnits(rowMember.Width),
                        UnitConverter.ToLayoutUnits(rowMember.Height),
                        default(Size<int>));
                    return GridLayoutHelper.InCell<ElementGrid<ILayoutItem>>(reportItem, cellLayout, columnSpan, 0, null, true, false);
                });

            ElementGrid<ISpanCell<ElementGrid<ILayoutItem>>> stack;
            // A row is built when there is a header or more than one part; a single part with no
            // header is used directly.
            if (!LazyListExtensions.IsEmpty(headerContent) || memberLoe.Tail != null)
            {
                stack = GridLayoutHelper.GridRow2<ElementGrid<ILayoutItem>>(headerContent | memberLoe, CreateEmptyCell, null);
            }
            else
            {
                stack = memberLoe.Head;
            }

            // NewSection wraps the block in a one-part stack whose column carries this member.
            if (rowMember.NewSection)
            {
                stack = LayoutCombinators.Stack<ISpanCell<ElementGrid<ILayoutItem>>, ISpanCell<ElementGrid<ILayoutItem>>>(
                    LazyListExtensions.Cons(stack),
                    (index, part) => GridLayoutHelper.MakeCol<ElementGrid<ILayoutItem>>(index, part, rowMember));
            }
            
            // StartAndEnd applies both wrappers, the break before first and then the break after
            // around it.
            if (rowMember.PageBreak == PageBreakLocation.Start
                || rowMember.PageBreak == PageBreakLocation.StartAndEnd)
            {
                stack = LayoutCombinators.PageBreakBefore(stack, EndSection.PageBreak);
            }

            if (rowMember.PageBreak == PageBreakLocation.End
                || rowMember.PageBreak == PageBreakLocation.StartAndEnd)
            {
                stack = LayoutCombinators.PageBreakAfter(stack, EndSection.PageBreak);
            }

            return new ComposedColumnLayout
                       {
                           CellRows = stack,
                           Count = numRows
                       };
        }
        #endregion

        /// <summary>
        /// Keeps, in left-to-right order, the MemberCellIndex of every visible leaf column member,
        /// and uses those indexes to read the cell collection by row and column.
        /// </summary>
        private sealed class InternalCellManager
        {
            private readonly IMatrixCellCollection cells;
            /// <summary>
            /// Filled once in the constructor and only read afterwards.
            /// </summary>
            private readonly IList<int> columnCellIndexes = new List<int>();

            public InternalCellManager(IMatrix matrix, IMatrixCellCollection cells)
            {
                this.cells = cells;
                CollectLeafIndexes(matrix.ColumnMemberCollection, columnCellIndexes);
            }

            /// <summary>
            /// Widths are taken from row 0 of the cell collection, one per leaf index.
            /// </summary>
            public IEnumerable<GrapeCity.ActiveReports.PageReportModel.Length> GetColumnWidths()
            {
                return columnCellIndexes.Select(index => cells[0, index].Width);
            }

            /// <summary>
            /// Returns one entry per leaf column for the given row index; entries may be null, and
            /// ComposeRowMember drops those.
            /// </summary>
            public IEnumerable<IMatrixCell> GetCells(int rowMemberId)
            {
                return columnCellIndexes.Select(index => cells[rowMemberId, index]);
            }

            private static void CollectLeafIndexes(IEnumerable<IMatrixMember> members, ICollection<int> indexes)
            {
                if (members == null)
                {
                    return;
                }
                foreach (var member in members.Where(m => !m.Hidden))
                {
                    CollectMemberIndexes(member, indexes);
                }
            }

            /// <summary>
            /// A member whose recursion added no index has no children that are not Hidden, so it
            /// is a leaf. Example: A with children B (index 1) and a hidden C, followed by D (index
            /// 3), yields [1, 3].
            /// </summary>
            private static void CollectMemberIndexes(IMatrixMember member, ICollection<int> indexes)
            {
                int count = indexes.Count;
                CollectLeafIndexes(member.Children, indexes);
                if (indexes.Count == count)
                {
                    indexes.Add(member.MemberCellIndex);
                }
            }
        }

        /// <summary>
        /// Result of composing row members: the stacked rows and the number of leaf rows they
        /// contain.
        /// </summary>
        private struct ComposedColumnLayout
        {
            public ElementGrid<ISpanCell<ElementGrid<ILayoutItem>>> CellRows;

            public int Count;
        }
    }
}
