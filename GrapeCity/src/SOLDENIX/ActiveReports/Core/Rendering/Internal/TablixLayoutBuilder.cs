/*
 * Builds the lazily evaluated page layout of a tablix: body, corner and column header cells are
 * composed into grid rows that are paginated column by column. The constructor indexes the visible
 * body columns and their widths. BuildLayout stacks the corner and column header stripes
 * (optionally repeated on each page) above the row stripes, then lays out columns with column page
 * breaks applied. Row stripes come from recursing through the row hierarchy, where each run of
 * adjacent members is grouped so header and footer members stay with their collection member.
 * Column header stripes are built per member and merged level by level. Data scopes for wrapped
 * rows are created on first use, cached in mDataScopes, and each row's scope is derived from the
 * previous row's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
    using ExpressionTools = GrapeCity.Enterprise.Data.Expressions.Tools;
    using Model = GrapeCity.ActiveReports.PageReportModel;
    using RenderingComponents = GrapeCity.ActiveReports.Rendering.Components;
    using RenderingTools = GrapeCity.ActiveReports.Rendering.Tools;
    using Tablix = GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix;
    using TablixExtensions = GrapeCity.Enterprise.Data.DataEngine.DataProcessing.TablixExtensions;
    using GroupOfItems = ILayoutGroup<ILayoutItem>;
    using ContentLayout = ILayoutGroup<ILayoutGroup<ILayoutItem>>;
    using GridCell = IGridCell2<ILayoutGroup<ILayoutItem>>;
    using GridRow = ILayoutGroup<IGridCell2<ILayoutGroup<ILayoutItem>>>;
    using CellOfStripe = LayoutExtensions3.Cell<ILayoutGroup<ILayoutItem>>;
    using LayoutStripe = LayoutExtensions3.Stripe<ILayoutGroup<ILayoutItem>>;

    internal sealed partial class TablixLayoutBuilder
    {
        /// <summary>
        /// Supplies the mode flags (IsFpl, GalleyMode, InsideCell), the section size and height,
        /// the InCell variant used for cell contents, and bookmark registration for members.
        /// </summary>
        private readonly LayoutContext2 layoutContext;
        private readonly ITablix mTablix;
        /// <summary>
        /// Layout-unit widths of the visible body columns, in the order VisibleCellIndex collects
        /// them; VisibleCell.Ordinal indexes into this array, and BuildLayout prepends the row
        /// header level sizes for the full grid.
        /// </summary>
        private readonly int[] mAllColumnWidths;
        /// <summary>
        /// Keyed by the upper-invariant name of a body cell's report item, only for cells whose
        /// AutoMergeMode is not the default; the value is true for MergePolicy.Restricted.
        /// ToDictionary throws if two such cells share a name.
        /// </summary>
        private readonly Dictionary<string, bool> mBreakPolicies;
        private readonly VisibleCellIndex mVisibleCells;
        /// <summary>
        /// True only in fixed page layout for a tablix with RepeatToFill; it keeps styles on
        /// replicated rows and places the last filled row before the section footer.
        /// </summary>
        private readonly bool mFixedPageLayout;
        /// <summary>
        /// Predicate handed to FillSpace; when the context supplies no IsLastPlace it accepts every
        /// value.
        /// </summary>
        private readonly Func<int, bool> mAcceptOnlyLast;
        /// <summary>
        /// Created on the first GetDataScope call; key -1 holds the base scope from the body row,
        /// and keys from 0 upward hold the scopes derived for each replicated row.
        /// </summary>
        private IDictionary<int, IDataScopeInternal> mDataScopes;

        /// <summary>
        /// With visibilityFilter set, plain members are classified as footer members, so they
        /// attach to a preceding collection member instead of forming their own run.
        /// </summary>
        internal static IEnumerable<MemberGroup> GroupAdjacentMembers(IEnumerable<ITablixMember> members, bool visibilityFilter = false)
        {
            return BreakIntoAdjacentGroups(members, visibilityFilter);
        }

        /// <summary>
        /// Width and height that repeat on every page: the row header width counts only when
        /// RepeatRowHeaders is set, and the column header height only when RepeatColumnHeaders is
        /// set. A missing hierarchy or LevelSizes gives 0. Example: row level sizes 100 and 200
        /// with repeated row headers give width 300.
        /// </summary>
        private Size<int> CornerSize
        {
            get
            {
                var repeatingColumnHeaderHeight = 0;
                var repeatingRowHeaderWidth = 0;
                if (mTablix.RepeatRowHeaders)
                {
                    repeatingRowHeaderWidth = mTablix.RowHierarchy?.LevelSizes?.Sum() ?? 0;
                }
                if (mTablix.RepeatColumnHeaders)
                {
                    repeatingColumnHeaderHeight = mTablix.ColumnHierarchy?.LevelSizes?.Sum() ?? 0;
                }
                return new Size<int>(repeatingRowHeaderWidth, repeatingColumnHeaderHeight);
            }
        }

        /// <summary>
        /// mVisibleCells must be built before the column widths, because the widths are read from
        /// its visible columns.
        /// </summary>
        public TablixLayoutBuilder(LayoutContext2 layoutContext, ITablix tablix)
        {
            this.layoutContext = layoutContext;
            mTablix = tablix;
            mVisibleCells = new VisibleCellIndex(tablix);
            mFixedPageLayout = layoutContext.IsFpl && tablix.RepeatToFill;
            // IsLastPlace is nullable; the fallback lambda accepts every position.
            mAcceptOnlyLast = this.layoutContext.IsLastPlace ?? (n => true);
            var tablixColumns = mVisibleCells.GetColumns();
            mAllColumnWidths = tablixColumns.Select(c => c.Width.ToLayoutUnits()).ToArray();
            var tablixEx = mTablix as Tablix;
            // Merge policies are read only when the tablix is the concrete Tablix type with a
            // definition; any other ITablix gets an empty policy map.
            mBreakPolicies = tablixEx == null ? new Dictionary<string, bool>() : tablixEx.Definition.TablixBody.TablixRows
                .SelectMany(row => row.TablixCells).Where(cell => cell.AutoMergeMode != default(Model.MergePolicy) && cell.CellContents != null)
                .ToDictionary(cell => cell.CellContents.ReportItem.Name.ToUpperInvariant(),
                              cell => cell.AutoMergeMode == Model.MergePolicy.Restricted);
        }

        /* layout construction: builds the lazily evaluated grid of cell layouts, with the corner and the
         * column headers on top of the row groups */
        public ContentLayout BuildLayout()
        {
            // Assembles the grid in two passes: the first suppresses page breaks and records row
            // sections, and the second lays the columns out with the column page breaks and merge
            // policies.
            var tablix = mTablix;
            var columns = tablix.ColumnHierarchy.LevelSizes;
            var rows = tablix.RowHierarchy.LevelSizes;
            // The corner and column header rows are stacked and kept together so they are not
            // split across pages; row1 is null when there is neither a corner nor a column header.
            var row1 = NullSafeExtensions.IfNotNull(BuildCornerRow(tablix, columns, rows),
                cornerRows => KeepTogetherGridRow(LayoutCombinators.Stack<GridCell, GridCell>(cornerRows, (index, cells) => GridLayoutHelpers.MakeCol<GroupOfItems>(index, cells))));
            // The full grid's columns are the row header levels first, then the visible body
            // columns. Example: row level sizes [50] and body widths [100, 120] give [50, 100,
            // 120].
            var allColumnWidths = rows.Concat(mAllColumnWidths).ToArray();
            // Row stripes for the whole row hierarchy; this is null when no member produces a row.
            var stripes = BuildRowsGridOr(tablix.RowHierarchy.MemberCollection, true);
            // With repeated column headers and a body, Repeat puts the header row above the body
            // on each page; otherwise the header rows are stacked once above the body; with no
            // header the body stands alone.
            var resGrid = row1 != null
                          ? (tablix.RepeatColumnHeaders && stripes != null)
                              ? LayoutCombinators.Repeat<GridCell, GridCell, GridCell>(row1, stripes,
                                  (index, header, body) => GridLayoutHelpers.MakeCol<GroupOfItems>(index, LazyListExtensions.ConsOrNil(header) | LazyListExtensions.ConsOrNil(body)), false, 0, true)
                              : LayoutCombinators.Stack<GridCell, GridCell>(row1 | LazyListExtensions.Cons(stripes), (index, cells) => GridLayoutHelpers.MakeCol<GroupOfItems>(index, cells))
                          : stripes;
            // A tablix without rows or without any column width renders as an empty item.
            if (resGrid == null || allColumnWidths.Count() == 0)
            {
                return EmptyLayout(mTablix);
            }

            // Factory for a cell that has nothing placed in it: a zero-sized item with no
            // arrangement.
            Func<object, GroupOfItems> emptyCell = item => LayoutCombinators.Empty<ArrangedItem>(ArrangedItem.New(new ReportItemAdapter(item as IReportItem), 0, 0, Arrangement2.None));
            var groupsBeforeColumns = CalculateGroupsBeforeColumns(tablix);
            var rowHeaderCount = rows.Count;
            // Without a section size, the width of Size<int>.Empty is used.
            var sectionWidth = (layoutContext.SectionSize ?? Size<int>.Empty).Width;
            var rtl = tablix.LayoutDirection == TablixLayoutDirection.RTL;
            var options = LayoutExtensions3.GridCellsOptions.New<ILayoutItem>(layoutContext, emptyCell, rtl, sectionWidth, tablix.RepeatRowHeaders, rowHeaderCount, groupsBeforeColumns);
            // One None entry per row header level keeps the break list aligned with
            // allColumnWidths, followed by one entry per visible body column from the column
            // hierarchy.
            var columnPageBreaks = LazyListExtensions.ToLazyList(Enumerable.Range(0, rows.Count).Select(_ => PageBreakLocation.None)
                        .Concat(GetPageBreaks(tablix.ColumnHierarchy.MemberCollection, PageBreakLocation.None)));
            // The first pass keeps each cell's layout result together with the row sections
            // collected from it, so the second pass can reuse both.
            var firstPass = LayoutCombinators.Select(LayoutCombinators.SuppressPageBreaks(resGrid, false),
                cell => new { pass1Result = cell, reportSections = GridLayoutHelpers.CollectionRowSections(cell) });
            // Column data is filled from the widths (mirrored for right-to-left), column page
            // breaks are set on the stripes, and repeated cells are collapsed into one GridLayout2
            // carrying the first pass's size, row heights and sections.
            return LayoutCombinators.Select(firstPass, pass1 => LayoutExtensions3.LayoutColumns<ILayoutItem, ILayoutItem>(
                ApplyColumnPageBreaks(GridLayoutHelpers.FillColumnData<ILayoutItem>(pass1.pass1Result, allColumnWidths, rtl), columnPageBreaks),
                options,
                LayoutExtensions3.CollapseRepeatingCells<ILayoutItem, ILayoutItem>(
                    (index, stripeResults) => new GridLayout2(tablix, index, pass1.pass1Result.Size, stripeResults, GridLayoutHelpers.CollectRowHeights(pass1.pass1Result), pass1.reportSections),
                    mBreakPolicies)));
        }

        /* constructs cell contents of one row/collection group member, filling the remaining space with repeated rows
         * and keeping the repeated header and footer with the body */
        private GridRow MakeCollectionCellGroupRow(GridRow fill, GridRow header, GridRow footer, GroupOptions options, ITablixMember member)
        {
            // The member's row is replicated once per data row; each copy uses its own data scope.
            var row = CreateRepeatedRow(member);
            var finalRow = row;
            // Only when a header or footer repeats is the replicated body wrapped in a group, so
            // the repeated parts travel with it.
            if (options.RepeatHeader || options.RepeatFooter)
            {
                var repeatedHeader = options.RepeatHeader ? header : null;
                var body = row;
                var repeatedFooter = options.RepeatFooter ? footer : null;
                // The new options carry only the two repeat flags from the caller's options.
                var newOptions = new GroupOptions
                {
                    RepeatHeader = options.RepeatHeader,
                    RepeatFooter = options.RepeatFooter
                };
                finalRow = LayoutCombinators.Group<GridCell>(repeatedHeader, body, repeatedFooter, null, newOptions,
                    (index, h, b, f) => GridLayoutHelpers.MakeCol<GroupOfItems>(index,
                        (h != null ? LazyListExtensions.ConsOrNil(h.Body) : null) |
                        (b != null ? LazyListExtensions.ConsOrNil(b.Body) : null) |
                        (f != null ? LazyListExtensions.ConsOrNil(f.Body) : null), (object)null));
            }
            // FillSpace receives the fill row, the mAcceptOnlyLast predicate, and the plain and
            // grouped rows; the combiner below builds each resulting column.
            return LayoutCombinators.FillSpace<GridCell, GridCell, GridCell>(fill, 0, mAcceptOnlyLast, row, finalRow, row, (index, body, last) =>
            {
                // When the body result is a PageSections item, its header, body and footer are
                // unpacked so the filled last row can be placed relative to the section footer.
                var sections = body != null ? body.Item as PageSections : null;
                LazyList<GridCell> cells;
                if (sections != null)
                {
                    var sectionFooter = LazyListExtensions.ConsOrNil(sections.Footer);
                    // With PrintFooterAtBottom or fixed page layout, the filled last row goes
                    // before the section footer, so the footer ends up at the bottom; otherwise
                    // the footer comes first.
                    var footers = options.PrintFooterAtBottom || mFixedPageLayout
                        ? LazyListExtensions.ConsOrNil(last) | sectionFooter
                        : sectionFooter | LazyListExtensions.ConsOrNil(last);
                    cells = LazyListExtensions.ConsOrNil(sections.Header) | LazyListExtensions.ConsOrNil(sections.Body) | footers;
                }
                else
                {
                    cells = LazyListExtensions.ConsOrNil(body) | LazyListExtensions.ConsOrNil(last);
                }
                return GridLayoutHelpers.MakeCol<GroupOfItems>(index, cells, (object)null);
            });
        }

        /* returns the innermost collection member above the first leaf members */
        private ITablixMember FindBodyCellContentMember(IEnumerable<ITablixMember> members, ITablixMember owner = null)
        {
            // Depth-first walk: each collection member becomes the owner for its descendants, and
            // the first non-null result found wins. Example: static A with child collection B,
            // whose only child is leaf C, returns B. Null members are skipped, and when nothing
            // deeper qualifies the passed-in owner is returned.
            foreach (var m in members)
            {
                if (m == null)
                    continue;
                if (m.Children?.Count > 0)
                {
                    var ret = m.IsCollection ? FindBodyCellContentMember(m.Children, m) : FindBodyCellContentMember(m.Children, owner);
                    if (ret != null)
                        return ret;
                }
            }
            return owner;
        }

        /* returns true, if printFooterAtBottom is set for given member or a nested one */
        static bool HasDynamicFooter(ITablixMember member)
        {
            // For a collection member only its first child is examined; for any other member,
            // every child is.
            if (member == null)
                return false;
            if (member.PrintFooterAtBottom)
                return true;
            if (member.IsCollection)
                return HasDynamicFooter(member.Children.FirstOrDefault());
            return member.Children.Any(HasDynamicFooter);
        }

        /* finds the first collection member within given member (recursively) */
        private ITablixMember GetFooter(ITablixMember member)
        {
            // A non-collection member yields the first collection found among its descendants, or
            // null when there is none, as for a leaf.
            if (!member.IsCollection)
                return member.Children.Select(GetFooter).FirstOrDefault(fm => fm != null);
            return member;
        }

        /* finds and reports header cells from given group member (recursively) as list*/
        private IEnumerable<ITablixHeader> GetHeaderMembers(ITablixMember member)
        {
            var headers = new List<ITablixHeader>();
            // The child that contains a collection member is preferred; otherwise the first child
            // is used. With no children, bodyChild is null and the list stays empty.
            var bodyChild = member.Children.FirstOrDefault(child => GetFooter(child) != null) ?? member.Children.FirstOrDefault();
            if (bodyChild?.TablixHeader != null)
                headers.Add(bodyChild.TablixHeader);
            if (bodyChild?.Children != null && bodyChild.Children.Count > 0)
                headers.AddRange(GetHeaderMembers(bodyChild));
            return headers;
        }

        /* creates the row of the member, replicated for every data row */
        private GridRow CreateRepeatedRow(ITablixMember member)
        {
            // Styles are kept on the wrapped items only in fixed page layout with RepeatToFill.
            Func<int, GridRow> rowAt = index => BuildWrappedRow(member, index, mFixedPageLayout);
            return LayoutCombinators.Replicate<GridCell, GridCell>(rowAt, (index, cells) => GridLayoutHelpers.MakeCol<GroupOfItems>(index, cells, (object)null), false);
        }

        /* creates the row of the member, where every report item is wrapped in a text box which
         * reevaluates its value in the data scope of the given row.*/
        private GridRow BuildWrappedRow(ITablixMember member, int index, bool withStyle = true)
        {
            // The counter starts at -1 and NewId pre-increments, so the wrapped items of one row
            // get ids 0, 1, 2 and so on; each row index restarts the numbering.
            int id = -1;
            int NewId() => ++id;
            return BuildMemberCells(member, item => WrapItem(item, NewId(), index, withStyle));
        }

        private GridRow BuildMemberCells(ITablixMember member, Func<IReportItem, IReportItem> wrapItem)
        {
            // The header cells and the body row cells become one row. Every cell takes the height
            // of the body row found through the last cell index of the innermost collection member
            // (or of the member itself).
            var memberHeaders = GetHeaderMembers(member).ToArray();
            IEnumerable<ICellContents> cellContents = memberHeaders.Select(h => h.CellContents);
            var bodyMember = FindBodyCellContentMember(member.Children, null);
            var rowIndex = GetLastCellIndex(bodyMember ?? member);
            // Without a body row under the member, the row is the zero layout.
            if (rowIndex < 0)
            {
                return LayoutCombinators.Zero<GridCell>();
            }
            var row = mTablix.Body.RowCollection[rowIndex];
            cellContents = cellContents.Concat(row.Cells.Select(c => c.CellContents).Where(c => c != null));
            var height = row.Height.ToLayoutUnits();
            // Header cells are matched by reference to their CellContents; they span their
            // header's SpanCount, while body cells span their ColSpan. The contents are composed
            // with width 0.
            var cells = LazyListExtensions.ToLazyList(cellContents
                .Select(cell => new { cell, headerCell = memberHeaders.FirstOrDefault(h => h.CellContents == cell) })
                .Select(info => new { info.cell, span = info.headerCell != null ? info.headerCell.SpanCount : info.cell.ColSpan, reportItem = info.cell.ReportItem })
                .Select(info => new { info.span, info.reportItem, contentLayout = ItemLayouts.ComposeLayout(layoutContext.InCell(), wrapItem(info.reportItem), 0, height, CornerSize) })
                .Select(info => GridLayoutHelpers.InCell<GroupOfItems>(info.reportItem, info.contentLayout, info.span, height, EmptyLayout, false, false)));
            return GridLayoutHelpers.GridRow2<GroupOfItems>(cells, EmptyLayout, null);
        }

        private IReportItem WrapItem(IReportItem item, int id, int rowIndex, bool withStyle = true)
        {
            // Items of this type are replaced by a text box definition named "#id" at position
            // zero with the item's size and, when withStyle is set, its style. The text box is
            // bound to the data scope of the given row, and its background image is disabled.
            var component = item as IReportItedalteVik;
            if (component != null)
            {
                var dataScope = GetDataScope(rowIndex);
                var name = string.Format("#{0}", id);
                var value = ExpressionInfo.EmptyString;
                var definition = new Model.TextBox
                {
                    Name = name,
                    Value = value,
                    Left = Model.Length.Zero,
                    Top = Model.Length.Zero,
                    Width = component.ReportItemDefinition.Width,
                    Height = component.ReportItemDefinition.Height,
                    Style = withStyle ? component.ReportItemDefinition.Style : new Model.Style()
                };
                var proxy = new RenderingComponents.TextboxProxy(
                    new RenderingComponents.TextBox(new TextBoxProgram(component.Program.RenderingContext, definition, component.DataScope.DataContent, withStyle ? component.Program.Style : null), dataScope),
                    dataScope);
                proxy.DisableBackgroundImage();
                return proxy;
            }
            // Any other item is only wrapped with its id.
            return new ReportItemWrapper(id, item);
        }

        /// <summary>
        /// Follows the last child downward until a member owns a body row. Example: last child X
        /// has index -1 and X's last child Y has index 5, so the result is 5. A null member or a
        /// member without children gives -1.
        /// </summary>
        private int GetLastCellIndex(ITablixMember member)
        {
            if (member != null)
            {
                var last = member.Children.LastOrDefault();
                if (last != null)
                {
                    if (last.MemberCellIndex >= 0)
                        return last.MemberCellIndex;
                    return GetLastCellIndex(last);
                }
            }
            return -1;
        }

        private void InitDataScopes()
        {
            // The base scope (key -1) is taken from the body row of the innermost collection
            // member of the row hierarchy.
            if (mTablix.RowHierarchy.MemberCollection.Count > 0)
            {
                var bodyMember = FindBodyCellContentMember(mTablix.RowHierarchy.MemberCollection, null);
                if (bodyMember != null)
                {
                    var rowIndex = GetLastCellIndex(bodyMember);
                    if (rowIndex >= 0)
                    {
                        var cells = mVisibleCells.GetCells(rowIndex);
                        // A cell whose data scope actually has scope values is preferred; failing
                        // that, the scope of the first visible cell is used if its item is of that
                        // type, and otherwise the dictionary stays empty.
                        var scopedCell = cells.FirstOrDefault(c =>
                        {
                            var component = c.ReportItem as IReportItedalteVik;
                            return component != null && component.DataScope.Scope.Values.Length != 0;
                        });
                        if (scopedCell != null)
                        {
                            mDataScopes = new Dictionary<int, IDataScopeInternal> { { -1, ((IReportItedalteVik)scopedCell.ReportItem).DataScope } };
                            return;
                        }
                        var first = cells.FirstOrDefault().ReportItem as IReportItedalteVik;
                        mDataScopes = new Dictionary<int, IDataScopeInternal>();
                        if (first != null)
                        {
                            mDataScopes.Add(-1, first.DataScope);
                        }
                    }
                }
            }
        }

        private IDataScopeInternal GetDataScope(int rowIndex)
        {
            // Indices below -1 or above 100000 are rejected. This also bounds the recursion below,
            // which descends one call per uncached index.
            if (rowIndex < -1 || rowIndex > 100000)
            {
                throw new ArgumentException("Row index beyond reasonable boundaries");
            }
            if (mDataScopes == null)
            {
                InitDataScopes();
            }
            IDataScopeInternal scope;
            if (mDataScopes.TryGetValue(rowIndex, out scope))
            {
                return scope;
            }
            // An uncached scope is derived from the previous row's scope and cached. Example: with
            // only -1 cached, asking for 2 computes and stores 0, 1 and 2. If -1 itself is
            // missing, the descent reaches -2 and throws.
            scope = DataScope2.IncreaseRowNumber(GetDataScope(rowIndex - 1));
            return mDataScopes[rowIndex] = scope;
        }

        private LazyList<LayoutExtensions3.Stripe<T>> ApplyColumnPageBreaks<T>(LazyList<LayoutExtensions3.Stripe<T>> stripes, LazyList<PageBreakLocation> pageBreaks)
        {
            // Each column stripe is paired with its break location and its before and after flags
            // are set on the stripe itself.
            return LazyListExtensions.Zip(stripes, pageBreaks, (stripe, location) =>
            {
                stripe.PageBreakBefore = PageBreaksBeforeMember(location);
                stripe.PageBreakAfter = PageBreaksAfterMember(location);
                return stripe;
            });
        }

        private static IEnumerable<PageBreakLocation> GetPageBreaks(IEnumerable<ITablixMember> members, PageBreakLocation pageBreak)
        {
            // Yields one location per visible member that owns a body column, in hierarchy order;
            // hidden members and their whole subtree are skipped.
            foreach (var tablixMember in members)
            {
                if (tablixMember.Hidden)
                    continue;
                if (tablixMember.MemberCellIndex >= 0)
                {
                    yield return tablixMember.PageBreak;
                    continue;
                }
                // A group member's break is folded into its children's breaks: its start goes onto
                // the first child and its end onto the last. Example: a member with StartAndEnd
                // and two leaf children with None gives Start, then End.
                var childBreaks = ExpressionTools.EnumerableExtensions.Select(GetPageBreaks(tablixMember.Children, tablixMember.PageBreak),
                    (PageBreakLocation location, bool isFirst, bool isLast) =>
                    {
                        if (isFirst)
                            location = CreatePageBreakLocation(PageBreaksBeforeMember(location) || PageBreaksBeforeMember(tablixMember.PageBreak), PageBreaksAfterMember(location));
                        if (isLast)
                            location = CreatePageBreakLocation(PageBreaksBeforeMember(location), PageBreaksAfterMember(location) || PageBreaksAfterMember(tablixMember.PageBreak));
                        return location;
                    });
                foreach (var childBreak in childBreaks)
                {
                    yield return childBreak;
                }
            }
        }

        /// <summary>
        /// Maps the two flags to a location: neither gives None, end only gives End, start only
        /// gives Start, both give StartAndEnd.
        /// </summary>
        static PageBreakLocation CreatePageBreakLocation(bool start, bool end)
        {
            if (!start)
            {
                return (!end) ? PageBreakLocation.None : PageBreakLocation.End;
            }
            else
            {
                return (!end) ? PageBreakLocation.Start : PageBreakLocation.StartAndEnd;
            }
        }
        static bool PageBreaksBeforeMember(PageBreakLocation loc) => loc == PageBreakLocation.Start || loc == PageBreakLocation.StartAndEnd;

        static bool PageBreaksAfterMember(PageBreakLocation loc) => loc == PageBreakLocation.End || loc == PageBreakLocation.StartAndEnd;

        /* counts the visible leaf column members placed before the row headers */
        private static int CalculateGroupsBeforeColumns(ITablix tablix)
        {
            // With no column member, or a static first one, no groups sit before the row headers.
            var columnMember = tablix.ColumnHierarchy.MemberCollection.FirstOrDefault();
            if (columnMember == null || columnMember.IsStatic)
                return 0;
            var groupsBeforeColumns = tablix.GroupsBeforeRowHeaders;

            // The first GroupsBeforeRowHeaders children of the first column member are expanded to
            // their leaves, and only visible leaves are counted.
            return TablixExtensions.CollectLeafNodes(columnMember.Children.Take(groupsBeforeColumns), l => l.Children.Count == 0, l => l.Children, false).Count(l => !l.Hidden);
        }

        /* builds the rows above the body: the corner cells next to the column header cells */
        private LazyList<GridRow> BuildCornerRow(ITablix tablix, IItemCollection<int> columnLevelSizes, IItemCollection<int> rowLevelSizes)
        {
            // The corner has one column per row header level and one row per column header level,
            // which is why columnLevelSizes serves as the corner's row sizes.
            var cornerColSizes = rowLevelSizes;
            var cornerStripes = BuildCornerGrid(tablix.Corner, columnLevelSizes, cornerColSizes);
            var headerStripes = BuildColumnHeaderStripes(tablix.ColumnHierarchy.MemberCollection).CellsStripes;
            // Neither a corner nor any column header means no rows above the body.
            if (cornerStripes == null && headerStripes == null)
            {
                return null;
            }
            LazyList<LazyList<CellOfStripe>> cellStripes;
            if (cornerStripes == null || headerStripes == null)
            {
                cellStripes = cornerStripes ?? headerStripes;
            }
            else
            {
                // Each column header level is placed to the right of the corner cells of the same
                // level.
                cellStripes = LazyListExtensions.Zip(cornerStripes, headerStripes, (corner, header) => LazyListExtensions.Concat(corner, header));
            }
            // Each level becomes a stripe whose height is that column header level's size.
            var stripes = cellStripes.Head != null
                ? LazyListExtensions.Zip(cellStripes, LazyListExtensions.ToLazyList(columnLevelSizes), (cells, height) => new LayoutStripe(cells, height))
                : null;
            var options = LayoutExtensions3.GridCellsOptions.New<GroupOfItems>(layoutContext, EmptyLayout);
            if (!LazyListExtensions.IsEmpty(stripes))
            {
                // InHeader is told how many leading columns belong to the corner.
                return LazyListExtensions.Cons(LayoutExtensions3.GridCells<GroupOfItems, GridCell>(stripes, options,
                    (index, results) => GridLayoutHelpers.InHeader<ILayoutItem>(results, cornerColSizes.Count)));
            }
            return null;
        }

        private static ContentLayout EmptyLayout(object item)
        {
            // The item is passed on only if it is an IReportItem; otherwise the adapter receives
            // null.
            return LayoutCombinators.Empty<ILayoutGroup<ArrangedItem>>(LayoutCombinators.Empty<ArrangedItem>(ArrangedItem.New(new ReportItemAdapter(item as IReportItem), 0, 0, Arrangement2.None)));
        }

        private LazyList<LazyList<CellOfStripe>> BuildCornerGrid(ITablixCorner corner, IItemCollection<int> rowSizes, IItemCollection<int> cornerColSizes)
        {
            // One stripe per column header level; without a corner the stripes stay null.
            var cellStripes = new LazyList<CellOfStripe>[rowSizes.Count];
            var rowCount = rowSizes.Count;
            if (corner != null)
            {
                var cells = new CellOfStripe[rowCount][];
                for (var i = 0; i < rowCount; i++)
                {
                    cells[i] = new CellOfStripe[cornerColSizes.Count];
                }
                for (var row = 0; row < rowCount; row++)
                {
                    var trow = corner.RowCollection[row].CellCollection;
                    for (var j = 0; j < cornerColSizes.Count; j++)
                    {
                        var tablixCell = trow[j].CellContents;
                        if (tablixCell != null)
                        {
                            // Cell size is the sum of the corner columns and levels the cell
                            // spans, starting at its own column and level.
                            var columnWidth = GetSizeBehind(cornerColSizes, j, tablixCell.ColSpan);
                            var rowHeight = GetSizeBehind(rowSizes, row, tablixCell.RowSpan);
                            var cellLayout = ItemLayouts.ComposeLayout(layoutContext, tablixCell.ReportItem, columnWidth, rowHeight, CornerSize);
                            cells[row][j] = new CellOfStripe(cellLayout, tablixCell.ReportItem, tablixCell.ColSpan, tablixCell.RowSpan, Arrangement.Both, Arrangement.None, false);
                            // The levels below the cell's first one, within its row span, get
                            // continuation cells without a layout, so they reserve the space but
                            // draw nothing.
                            for (var rowID = 1; rowID < tablixCell.RowSpan; rowID++)
                            {
                                cells[row + rowID][j] = new CellOfStripe(null, tablixCell.ReportItem, tablixCell.ColSpan, 1, Arrangement.Both, Arrangement.None, false);
                            }
                        }
                    }
                }
                for (var i = 0; i < rowCount; i++)
                {
                    cellStripes[i] = LazyListExtensions.ToLazyList(cells[i].Where(c => !c.IsEmpty));
                }
            }
            return LazyListExtensions.ToLazyList(cellStripes);
        }

        /// <summary>
        /// Sums colSpan consecutive sizes starting at index rowSpan. Example: sizes [30, 40, 50],
        /// start 1, count 2 gives 90.
        /// </summary>
        private static int GetSizeBehind(IItemCollection<int> sizes, int rowSpan, int colSpan)
        {
            var width = 0;
            for (var i = 0; i < colSpan; i++)
            {
                width += sizes[i + rowSpan];
            }
            return width;
        }

        private LazyList<GridRow> BuildMemberRows(LazyList<ITablixMember> members)
        {
            if (members == null)
            {
                return null;
            }
            var tail = members.Tail;
            // The tail is built only when it is first read, so members are laid out on demand.
            // Entries can be null, since CreateRowCell returns null for an empty member; callers
            // filter them out.
            return LazyListExtensions.Cons(CreateRowCell(members.Head), () => BuildMemberRows(tail));
        }

        /* creates the row of a row member: its header cells followed by its body cells or nested member rows */
        private GridRow CreateRowCell(ITablixMember rowMember)
        {
            LazyList<GridRow> bodyRows;
            var cellIndex = rowMember.MemberCellIndex;
            var hasStaticItem = cellIndex >= 0;
            var extraTotalSpan = 0;
            IEnumerable<ITablixMember> leaf = null;
            layoutContext.RegisterBookmark(rowMember);
            //the member owns a row of the tablix body
            if (hasStaticItem)
            {
                // The member's own body row supplies the cells, each sized by its visible columns
                // and the row height.
                var trow = mTablix.Body.RowCollection[cellIndex];
                // The row can shrink only outside a cell and only if every cell holds a text box
                // that can shrink; cells covered by a span hold no contents and are skipped.
                var canShrink = !layoutContext.InsideCell && trow.Cells.All(cell =>
                {
                    if (cell.CellContents == null)
                        return true;
                    var textBox = cell.CellContents.ReportItem as ITextBox;
                    return textBox != null && textBox.CanShrink;
                });
                // Ordinals and spans count only visible columns. Example: a cell at ordinal 1
                // spanning 2 with widths [100, 120, 80] is 200 wide.
                var visibleCells = LazyListExtensions.ToLazyList(mVisibleCells.GetCells(cellIndex));
                var sizedCells = LazyListExtensions.Select(visibleCells, cell => new
                {
                    cell,
                    columnWidth = GridLayoutHelpers.SumRange(mAllColumnWidths, cell.Ordinal, cell.Span),
                    rowHeight = trow.Height.ToLayoutUnits()
                });
                var composedCells = LazyListExtensions.Select(sizedCells, info => new
                {
                    info.cell,
                    info.rowHeight,
                    contentLayout = ItemLayouts.ComposeLayout(layoutContext.InCell(), info.cell.ReportItem, info.columnWidth, info.rowHeight, CornerSize)
                });
                bodyRows = LazyListExtensions.Select(composedCells, info => GridLayoutHelpers.InCell<GroupOfItems>(info.cell.ReportItem, info.contentLayout, info.cell.Span, info.rowHeight, EmptyLayout, false, canShrink));
            }
            else
            {
                GridRow childRows;
                // A member with no children and no body row has no body part.
                if (!rowMember.Children.Any())
                {
                    childRows = null;
                }
                //this member is a collection and its children are stacked one below another
                else if (rowMember.IsCollection)
                {
                    var pageBreak = rowMember.PageBreak;
                    var endSection = rowMember.EndSection;
                    // The visible children are laid out one per row, with the member's page break
                    // and end section applied to the sequence; null rows are dropped.
                    var memberRows = LayoutCombinators.ApplyPageBreak<GridCell>(
                        BuildMemberRows(LazyListExtensions.ToLazyList(VisibilityFilterExtensions.VisibilityFilter(rowMember.Children, false))), pageBreak, endSection);
                    childRows = NullSafeExtensions.IfNotNull(LazyListExtensions.Where(memberRows, r => r != null),
                        rows => LayoutCombinators.Stack<GridCell, GridCell>(rows, (index, cells) => GridLayoutHelpers.MakeCol<GroupOfItems>(index, cells)));
                }
                else
                {
                    // A static member's children go through the adjacent-group logic so their
                    // headers and footers stay with their collections.
                    childRows = BuildRowsGridOr(rowMember.Children, false);
                    // An extra total child widens this member's header by its span, and its leaves
                    // decide the header's height.
                    var extraTotal = VisibilityFilterExtensions.VisibilityFilter(rowMember.Children, false).FirstOrDefault(m => m.IsExtraTotal);
                    if (extraTotal != null)
                    {
                        extraTotalSpan = GetExtraTotalSpan(extraTotal);
                        leaf = TablixExtensions.CollectLeafNodes(new[] { extraTotal }, m => m.Children.Count == 0,
                            m => m.IsCollection ? m.Children.Where(child => !child.Hidden).Take(1) : m.Children.Where(child => !child.Hidden), false);
                    }
                }
                bodyRows = LazyListExtensions.ConsOrNil(childRows);
            }

            // Header height is the sum of the body row heights of the leaves below the member,
            // following only the first visible child of each collection member.
            var headers = LazyListExtensions.Select(LazyListExtensions.ConsOrNil(rowMember.TablixHeader), header => new
            {
                header,
                cell = header.CellContents,
                firstLeafs = leaf ?? TablixExtensions.CollectLeafNodes(new[] { rowMember }, m => m.Children.Count == 0 && m.MemberCellIndex >= 0,
                    m => m.IsCollection ? m.Children.Where(child => !child.Hidden).Take(1) : m.Children.Where(child => !child.Hidden), false)
            });
            var headerLayouts = LazyListExtensions.Select(headers, info => new
            {
                info.header,
                info.cell,
                clayout = ItemLayouts.ComposeLayout(layoutContext.InCell(), info.cell.ReportItem, info.header.Size.ToLayoutUnits(),
                    info.firstLeafs.Sum(m => mTablix.Body.RowCollection[m.MemberCellIndex].Height.ToLayoutUnits()), default(Size<int>))
            });
            var headerCells = LazyListExtensions.Select(headerLayouts, info => GridLayoutHelpers.InCell<GroupOfItems>(info.cell.ReportItem, info.clayout, info.header.SpanCount + extraTotalSpan, 0, null, true, false));
            // When an extra total adds span but the member has no header cell of its own, an empty
            // placeholder header fills that span.
            if (LazyListExtensions.IsEmpty(headerCells) && extraTotalSpan > 0 && !rowMember.IsExtraTotal)
            {
                headerCells = LazyListExtensions.Cons(GridLayoutHelpers.InCell<GroupOfItems>(null,
                    LayoutCombinators.Empty<GroupOfItems>(LayoutCombinators.Empty<ILayoutItem>(PlaceholderItem.Instance)), extraTotalSpan, 0, null, true, false));
            }

            // A member with no body rows yields no row, unless it owns a body row and has a header
            // cell.
            if (LazyListExtensions.IsEmpty(bodyRows))
            {
                if (!hasStaticItem || LazyListExtensions.IsEmpty(headerCells))
                {
                    return null;
                }
            }
            GridRow thisRow;
            // A single body row with no header is returned as is; otherwise the header cells
            // precede the body cells in one grid row.
            if (!LazyListExtensions.IsEmpty(headerCells) || bodyRows.Tail != null)
            {
                thisRow = GridLayoutHelpers.GridRow2<GroupOfItems>(headerCells | bodyRows, EmptyLayout, null);
            }
            else
            {
                thisRow = bodyRows.Head;
            }
            if (rowMember.NewSection)
            {
                // A member that starts a new section is wrapped in a column that carries the
                // member as its item.
                thisRow = LayoutCombinators.Stack<GridCell, GridCell>(LazyListExtensions.Cons(thisRow), (index, cells) => GridLayoutHelpers.MakeCol<GroupOfItems>(index, cells, (object)rowMember));
            }
            // Keep-together is applied only to non-collection members.
            if (!rowMember.IsCollection && rowMember.KeepTogether && rowMember.KeepTogether)
            {
                thisRow = KeepTogetherGridRow(thisRow);
            }
            return thisRow;
        }

        /* written from BuildRowsGridOr's call (declared nowhere): the rows of each run of adjacent members
         * (GroupAdjacentMembers): plain members row by row; a collection member with the run's header and
         * footer members kept with it, repeated on new pages as they ask (RepeatOnNewPage) */
        private IEnumerable<LazyList<GridRow>> BuildGroupRows(IEnumerable<ITablixMember> members, bool lastOnly)
        {
            foreach (var group in GroupAdjacentMembers(members))
            {
                // A run without a collection member yields the rows of its members one by one,
                // with empty members dropped.
                if (group.Collection == null)
                {
                    yield return LazyListExtensions.Where(BuildMemberRows(LazyListExtensions.ToLazyList(group.Members)), r => r != null);
                    continue;
                }
                // The header and footer members of the run are themselves grouped recursively, so
                // nested headers and footers stay with their own collections.
                var header = group.Header.Count > 0 ? BuildRowsGridOr(group.Header) : null;
                var footer = group.Footer.Count > 0 ? BuildRowsGridOr(group.Footer) : null;
                var options = new GroupOptions { RepeatHeader = group.RepeatHeader, RepeatFooter = group.RepeatFooter };
                var body = CreateRowCell(group.Collection);
                // Each column of the group lists the header, body and footer results in that
                // order.
                yield return LazyListExtensions.ConsOrNil(LayoutCombinators.Group<GridCell>(header, body, footer, null, options,
                    (index, h, b, f) => GridLayoutHelpers.MakeCol<GroupOfItems>(index,
                        (h != null ? LazyListExtensions.ConsOrNil(h.Body) : null) |
                        (b != null ? LazyListExtensions.ConsOrNil(b.Body) : null) |
                        (f != null ? LazyListExtensions.ConsOrNil(f.Body) : null), (object)null)));
            }
        }

        private GridRow BuildRowsGridOr(IEnumerable<ITablixMember> members, bool lastOnly = false)
        {
            // The rows of all runs are flattened in member order and stacked; the result is null
            // when no run produced a row.
            var groupRows = LazyListExtensions.SelectMany(LazyListExtensions.ToLazyList(BuildGroupRows(members, lastOnly)), rows => rows);
            return NullSafeExtensions.IfNotNull(groupRows,
                rows => LayoutCombinators.Stack<GridCell, GridCell>(rows, (index, cells) => GridLayoutHelpers.MakeCol<GroupOfItems>(index, cells)));
        }

        private GridRow KeepTogetherGridRow(GridRow rows)
        {
            // In galley mode there are no page heights to keep rows within.
            if (layoutContext.GalleyMode)
            {
                return rows;
            }
            // Rows are kept together within the section height.
            return LayoutCombinators.KeepTogether<GridCell, GridCell>(rows, layoutContext.SectionHeight, block => block.Body);
        }

        public static IEnumerable<MemberGroup> BreakIntoAdjacentGroups(IEnumerable<ITablixMember> members, bool visibilityFilter)
        {
            // The kind order Quit < Member < Header < Collection < Footer decides where one run
            // ends and the next begins.
            Dictionary<MemberKind, List<ITablixMember>> groups = null;

            void ResetMembers()
            {
                groups = new[] { MemberKind.Quit, MemberKind.Member, MemberKind.Header, MemberKind.Footer, MemberKind.Collection }
                    .ToDictionary(k => k, _ => new List<ITablixMember>());
            }

            ResetMembers();
            var previousKind = MemberKind.Member;
            // A trailing null acts as the Quit sentinel, whose kind is below every other kind, so
            // the last run is always flushed. Even an empty sequence yields one group with an
            // empty Members list.
            foreach (var tablixMember in members.Concat(new ITablixMember[] { null }))
            {
                var elementType = tablixMember == null ? MemberKind.Quit
                    : tablixMember.KeepWithGroup == KeepWithGroup.After ? MemberKind.Header
                    : tablixMember.KeepWithGroup == KeepWithGroup.Before ? MemberKind.Footer
                    : tablixMember.IsCollection ? MemberKind.Collection : MemberKind.Member;
                if (elementType == MemberKind.Member && visibilityFilter)
                    elementType = MemberKind.Footer;
                // A run ends when the kind goes down, when anything above Member follows a plain
                // member, or when two collection members are adjacent. Example: header H,
                // collection C, footer F, plain M gives an empty group, then {H, C, F}, then {M}.
                var startsNewGroup = elementType < previousKind
                    || (previousKind == MemberKind.Member && elementType > MemberKind.Member)
                    || (previousKind == MemberKind.Collection && elementType == MemberKind.Collection);
                if (startsNewGroup)
                {
                    // A run holds at most one collection member, since a second adjacent
                    // collection starts a new run.
                    if (groups[MemberKind.Collection].Count > 0)
                    {
                        var header = groups[MemberKind.Header];
                        var footer = groups[MemberKind.Footer];
                        yield return new MemberGroup
                        {
                            Header = header,
                            RepeatHeader = header.Any(m => m.RepeatOnNewPage),
                            Collection = groups[MemberKind.Collection][0],
                            Footer = footer,
                            RepeatFooter = footer.Any(m => m.RepeatOnNewPage)
                        };
                    }
                    else if (groups[MemberKind.Member].Count > 0)
                    {
                        yield return new MemberGroup
                        {
                            Members = groups[MemberKind.Member],
                        };
                    }
                    else
                    {
                        // A run of only header and footer members is flattened into plain members,
                        // with headers before footers.
                        var list = new[] { MemberKind.Header, MemberKind.Footer }.SelectMany(k => groups[k])
                                                                                 .ToList();
                        yield return new MemberGroup
                        {
                            Members = list,
                        };
                    }
                    ResetMembers();
                }
                groups[elementType].Add(tablixMember);
                previousKind = elementType;
            }
        }

        private CellStripeResult BuildColumnHeaderStripes(IItemCollection<ITablixMember> members)
        {
            // An empty member list gives no stripes and a count of 0.
            if (members.Count == 0)
            {
                return CellStripeResult.Empty;
            }
            var stripes = LazyListExtensions.Nil<LazyList<LazyList<CellOfStripe>>>();
            var count = 0;
            // The stripes are consed in reverse and then reversed again, so the columns keep
            // member order; Count adds up the leaf columns of all visible members.
            foreach (var member in VisibilityFilterExtensions.VisibilityFilter(members, false))
            {
                var result = BuildMemberStripes(member);
                count += result.Count;
                if (result.CellsStripes != null)
                {
                    stripes = LazyListExtensions.Cons(result.CellsStripes, stripes);
                }
            }
            var cellsStripes = LazyListExtensions.IsEmpty(stripes) ? null : MergeStripes(LazyListExtensions.Reverse(stripes));
            return new CellStripeResult { Count = count, CellsStripes = cellsStripes };
        }

        /* joins the stripes of sibling members level by level */
        private LazyList<LazyList<CellOfStripe>> MergeStripes(LazyList<LazyList<LazyList<CellOfStripe>>> groups)
        {
            // Recursion stops when the first group has no further level.
            if (groups == null || groups.Head == null)
            {
                return null;
            }
            // One level joins the current level of every sibling, in order. Example: levels
            // [[a1],[a2,a3]] and [[b1],[b2]] merge to [[a1,b1],[a2,a3,b2]].
            var level = LazyListExtensions.AsEnumerable(LazyListExtensions.Select(groups, g => g.Head))
                .SelectMany(cells => LazyListExtensions.AsEnumerable(cells));
            return LazyListExtensions.ToLazyList(level) | MergeStripes(LazyListExtensions.Select(groups, g => g.Tail));
        }

        private CellStripeResult BuildMemberStripes(ITablixMember member)
        {
            var childResult = BuildColumnHeaderStripes(member.Children);
            // A collection member that covers no columns contributes nothing, not even its header.
            if (childResult.Count == 0 && member.IsCollection)
            {
                return childResult;
            }
            // A leaf member covers exactly one column; any other member covers as many columns as
            // its children do.
            var count = member.Children.Count == 0 ? 1 : childResult.Count;
            var cellsStripes = childResult.CellsStripes;
            layoutContext.RegisterBookmark(member);
            if (member.TablixHeader != null && count != 0)
            {
                // The header's cells form the top levels, one level per spanned header level,
                // placed above the children's stripes.
                cellsStripes = LazyListExtensions.Concat(LazyListExtensions.ToLazyList(BuildHeaderCells(member, count).Select(cell => LazyListExtensions.Cons(cell))), cellsStripes);
            }
            return new CellStripeResult { Count = count, CellsStripes = cellsStripes };
        }

        private IEnumerable<CellOfStripe> BuildHeaderCells(ITablixMember member, int columnCount)
        {
            var extraTotalSpan = 0;
            IEnumerable<ITablixMember> leaf = null;
            // An extra total child adds its span to the header's height in levels, and its leaves,
            // rather than the member's, decide the header's width.
            var extraTotal = VisibilityFilterExtensions.VisibilityFilter(member.Children, false).FirstOrDefault(m => m.IsExtraTotal);
            if (extraTotal != null)
            {
                extraTotalSpan = GetExtraTotalSpan(extraTotal);
                leaf = TablixExtensions.CollectLeafNodes(new[] { extraTotal }, m => m.Children.Count == 0,
                    m => m.IsCollection ? m.Children.Where(child => !child.Hidden).Take(1) : m.Children.Where(child => !child.Hidden), false);
            }
            var header = member.TablixHeader;
            var leafs = leaf ?? TablixExtensions.CollectLeafNodes(new[] { member }, m => m.Children.Count == 0 && m.MemberCellIndex >= 0,
                m => m.IsCollection ? m.Children.Where(child => !child.Hidden).Take(1) : m.Children.Where(child => !child.Hidden), false);
            // Header width is the sum of the body column widths of the leaves, following only the
            // first visible child of each collection member.
            var width = leafs.Sum(m => mTablix.Body.ColumnCollection[m.MemberCellIndex].Width.ToLayoutUnits());
            var height = header.Size.ToLayoutUnits();
            var layout = ItemLayouts.ComposeLayout(layoutContext, header.CellContents.ReportItem, width, height, default(Size<int>));
            // The first cell carries the layout and spans columnCount columns by the header's
            // levels; the following levels get continuation cells without a layout.
            yield return new CellOfStripe(layout, header.CellContents.ReportItem, columnCount, header.SpanCount + extraTotalSpan, Arrangement.Both, Arrangement.None, false);
            for (var i = 1; i < header.SpanCount + extraTotalSpan; i++)
            {
                yield return new CellOfStripe(null, header.CellContents.ReportItem, columnCount, 1, Arrangement.Both, Arrangement.None, false);
            }
        }

        /// <summary>
        /// Walks down the chain of first visible children, counting members without a header that
        /// are extra totals and not zero-span. Example: two such members in the chain, one of them
        /// zero-span, give 1.
        /// </summary>
        private static int GetExtraTotalSpan(ITablixMember member)
        {
            var span = 0;
            for (var current = member; current != null; current = VisibilityFilterExtensions.VisibilityFilter(current.Children, false).FirstOrDefault())
            {
                if (current.TablixHeader == null && current.IsExtraTotal)
                {
                    if (!current.IsZeroSpan)
                    {
                        span++;
                    }
                }
            }
            return span;
        }

        /// <summary>
        /// Stripes of a column header subtree, ordered top level first with each level listing its
        /// cells, together with the number of leaf columns the subtree covers.
        /// </summary>
        private struct CellStripeResult
        {
            public LazyList<LazyList<CellOfStripe>> CellsStripes;
            public int Count;
            /// <summary>
            /// Default value: no stripes and a count of 0.
            /// </summary>
            public static readonly CellStripeResult Empty;
        }

        /// <summary>
        /// Maps the column hierarchy's leaves to body column indices and flags those under a hidden
        /// member, so body rows can be read with hidden columns left out.
        /// </summary>
        private sealed class VisibleCellIndex
        {
            private readonly ITablix mTablix;
            //column cell index and whether the column is hidden
            private readonly IList<KeyValuePair<int, bool>> mColumns = new List<KeyValuePair<int, bool>>();

            public VisibleCellIndex(ITablix tablix)
            {
                mTablix = tablix;
                CollectColumns(tablix.ColumnHierarchy.MemberCollection, mColumns, false);
            }

            public IEnumerable<ITablixColumn> GetColumns()
            {
                // Only columns with a body index that are not hidden, in collection order.
                return mColumns.Where(c => c.Key > -1 && !c.Value).Select(c => mTablix.Body.ColumnCollection[c.Key]);
            }

            /// <summary>
            /// Yields the cells that show in a body row, with positions and spans counted in
            /// visible columns. Example: a cell spanning three columns, one of them hidden, gets
            /// Span 2.
            /// </summary>
            public IEnumerable<VisibleCell> GetCells(int rowIndex)
            {
                var row = mTablix.Body.RowCollection[rowIndex];
                var ordinal = 0;
                for (var i = 0; i < mColumns.Count; i++)
                {
                    var column = mColumns[i];
                    if (column.Value)
                        continue;
                    var contents = row.Cells[column.Key].CellContents;
                    if (contents != null)
                    {
                        yield return new VisibleCell
                        {
                            ReportItem = contents.ReportItem,
                            Span = contents.ColSpan - RenderingTools.EnumerableExtension.Range(mColumns, i, contents.ColSpan).Count(c => c.Value),
                            Ordinal = ordinal
                        };
                    }
                    else if (i > 0 && mColumns[i - 1].Value)
                    {
                        //the cell is covered by a cell which starts in a hidden column
                        for (var j = i - 1; j >= 0; j--)
                        {
                            var spanning = row.Cells[mColumns[j].Key].CellContents;
                            if (spanning == null)
                                continue;
                            // The search stops when the earlier cell does not reach column i, has
                            // no item, or starts in a visible column, because such a cell was
                            // already yielded at its own position.
                            if (spanning.ColSpan <= i - j || spanning.ReportItem == null || !mColumns[j].Value)
                                break;
                            yield return new VisibleCell
                            {
                                ReportItem = spanning.ReportItem,
                                Span = spanning.ColSpan - RenderingTools.EnumerableExtension.Range(mColumns, j, spanning.ColSpan).Count(c => c.Value),
                                Ordinal = ordinal
                            };
                            break;
                        }
                    }
                    // The ordinal advances for every visible column, whether or not a cell was
                    // yielded for it.
                    ordinal++;
                }
            }

            private static void CollectColumns(IEnumerable<ITablixMember> members, ICollection<KeyValuePair<int, bool>> columns, bool hidden)
            {
                if (members == null)
                {
                    return;
                }
                foreach (var member in members)
                {
                    // Hiddenness is inherited, so every column under a hidden member is hidden
                    // too.
                    AddColumn(member, columns, hidden || member.Hidden);
                }
            }

            private static void AddColumn(ITablixMember member, ICollection<KeyValuePair<int, bool>> columns, bool hidden)
            {
                // Children are added before the member's own cell index, so nested columns come
                // first in depth-first order.
                CollectColumns(member.Children, columns, hidden);
                if (member.MemberCellIndex >= 0)
                {
                    columns.Add(new KeyValuePair<int, bool>(member.MemberCellIndex, hidden));
                }
            }

            /// <summary>
            /// Ordinal is the cell's first visible column and Span the number of visible columns it
            /// covers; both index mAllColumnWidths.
            /// </summary>
            public class VisibleCell
            {
                public IReportItem ReportItem;
                public int Ordinal;
                public int Span;
            }
        }

        /// <summary>
        /// The numeric order of the values is compared in BreakIntoAdjacentGroups, so reordering
        /// them changes how runs are formed.
        /// </summary>
        private enum MemberKind
        {
            Quit = -1,
            Member,
            Header,
            Collection,
            Footer
        }

        /// <summary>
        /// Either a plain run in Members, or a Collection member with its Header and Footer
        /// members; a repeat flag is true when any member of that part has RepeatOnNewPage set.
        /// </summary>
        internal struct MemberGroup
        {
            public IList<ITablixMember> Members;
            public IList<ITablixMember> Header;
            public bool RepeatHeader;
            public bool RepeatFooter;
            public ITablixMember Collection;
            public IList<ITablixMember> Footer;
        }
    }
}
