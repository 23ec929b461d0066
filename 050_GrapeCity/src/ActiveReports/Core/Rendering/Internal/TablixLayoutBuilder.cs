/*
 * Turns a tablix definition into a lazy, pageable layout built from segment factories. BuildLayout
 * stacks the corner and column-header rows from BuildCornerSpec and BuildColumnSpec above the
 * row-member stack from BuildRows and BuildMemberRow. A second pass then splits the result into
 * column stripes, using the row-header widths plus the visible body widths, page-break flags from
 * GetPageBreaksDeep, and auto-merge flags. TablixCellMap supplies the visible body columns, which
 * both the width cache and cell lookup use. Filler rows from BuildRowSpec take their data scopes
 * from a cache that PrepareDataRows seeds on first use and FetchDataScope extends one row at a
 * time.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using GrapeCity.ActiveReports.Layout;
    using GrapeCity.ActiveReports.Rendering;
    using GrapeCity.ActiveReports.Rendering.Tools;
    using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
    using GrapeCity.Enterprise.Data.Expressions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
    using Model = GrapeCity.ActiveReports.PageReportModel;
    using RenderComponents = GrapeCity.ActiveReports.Rendering.Components;

    internal sealed partial class TablixLayoutBuilder
    {
        /// <summary>
        /// The numeric order of the kinds drives BreakIntoAdjacentGroups: a group reads Header,
        /// Collection, Footer in ascending order, and a kind lower than the previous one starts a
        /// new group.
        /// </summary>
        private enum MemberKind
        {
            /// <summary>
            /// Assigned to the trailing null sentinel; being below every other kind, it always
            /// closes the last open group.
            /// </summary>
            Quit = -1,
            Member,
            Header,
            Collection,
            Footer
        }

        /// <summary>
        /// The context that this layout builder operates in.
        /// </summary>
        private readonly LayoutContext2 _context;

        /// <summary>
        /// The tablix being laid out.
        /// </summary>
        private readonly ITablix _tablix;

        /// <summary>
        /// Cached widths of the visible columns, in layout units.
        /// </summary>
        private readonly int[] _autoWidths;

        /// <summary>
        /// Maps the upper-cased report item name of each auto-merged cell to its merge flag.
        /// </summary>
        private readonly Dictionary<string, bool> _independentItems;

        /// <summary>
        /// Visible column map of the tablix.
        /// </summary>
        private readonly TablixCellMap _columns;

        /// <summary>
        /// True only in an FPL context whose tablix repeats to fill. It turns plain members into
        /// footers when grouping, keeps styles on filler rows and places filler above group
        /// footers.
        /// </summary>
        private readonly bool _repeatToFill;
        /// <summary>
        /// Predicate handed to FillSpace in BuildRowList; when the context supplies none, it
        /// answers true for every argument.
        /// </summary>
        private readonly Func<int, bool> isLastRatherThanSinglePlace;

        /// <summary>
        /// Maps data row index to its data scope.
        /// </summary>
        private IDictionary<int, IDataScopeInternal> _dataCache;

        /// <summary>
        /// Entry point with repeat-to-fill off by default; grouping follows the rules of
        /// BreakIntoAdjacentGroups.
        /// </summary>
        internal static IEnumerable<MemberGroup> BreakIntoGroups(IEnumerable<ITablixMember> children, bool repeatToFill = false)
            => BreakIntoAdjacentGroups(children, repeatToFill);

        /// <summary>
        /// Space reserved for headers that repeat on every page, passed to ComposeLayout for body
        /// and corner cells. Width is the sum of the row-hierarchy level sizes when row headers
        /// repeat; height is the sum of the column-hierarchy level sizes when column headers
        /// repeat. Either is zero otherwise; for example, two repeated row-header levels of 100 and
        /// 50 give a width of 150.
        /// </summary>
        private GrapeCity.ActiveReports.Layout.Size<int> RepeatingHeadersSize
        {
            get
            {
                var h = 0;
                var w = 0;

                if (_tablix.RepeatRowHeaders)
                    w = _tablix.RowHierarchy?.LevelSizes?.Sum() ?? 0;

                if (_tablix.RepeatColumnHeaders)
                    h = _tablix.ColumnHierarchy?.LevelSizes?.Sum() ?? 0;

                return new GrapeCity.ActiveReports.Layout.Size<int>(w, h);
            }
        }

        /// <summary>
        /// Constructs tablix layout builder.
        /// </summary>
        /// <param name="context">The context that the tablix is laid out in.</param>
        /// <param name="tablix">The tablix to lay out.</param>
        public TablixLayoutBuilder(LayoutContext2 context, ITablix tablix)
        {
            _context = context;
            _tablix = tablix;
            _columns = new TablixCellMap(tablix);
            // Repeat-to-fill is honoured only in an FPL context.
            _repeatToFill = context.IsFpl && tablix.RepeatToFill;
            isLastRatherThanSinglePlace = _context.IsLastPlace ?? (_ => true);
            // One width per visible body column, in the left-to-right order of the column map, so
            // an index here matches VisibleCell.Ordinal.
            _autoWidths = _columns.GetColumns().Select(a => UnitConverter.ToLayoutUnits(a.Width)).ToArray();
            // Only the concrete tablix component exposes the definition; any other implementation
            // gets an empty map and no auto-merge. Cells whose merge policy is None or that have
            // no contents are left out, and the value is true only for NextTextboxes. Item names
            // must differ ignoring case, since ToDictionary throws on a repeated key.
            _independentItems = _tablix is GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix source
                ? source
                    .Definition
                    .TablixBody
                    .TablixRows
                    .SelectMany(a => a.TablixCells)
                    .Where(a => a.AutoMergeMode != Model.MergePolicy.None && a.CellContents != null)
                    .ToDictionary(a => a.CellContents.ReportItem.Name.ToUpperInvariant(), a => a.AutoMergeMode == Model.MergePolicy.NextTextboxes)
                : new();
        }

        /// <summary>
        /// Builds the two-pass layout of the whole tablix. The first pass stacks header rows and
        /// body rows with page breaks suppressed. The second pass cuts that result into column
        /// stripes, attaches per-column page breaks and lays the columns out, collapsing repeated
        /// cells into a StripeGrid per column.
        /// </summary>
        public SegmentFactory<SegmentFactory<ILayoutItem>> BuildLayout()
        {
            var tablix = _tablix;
            // Column-hierarchy level sizes are the heights of the header rows; row-hierarchy level
            // sizes are the widths of the row-header columns.
            var colHierarchy = tablix.ColumnHierarchy.LevelSizes;
            var rowHierarchy = tablix.RowHierarchy.LevelSizes;

            // Null when there is neither a corner nor column headers; otherwise the header rows
            // are stacked into one block kept together on a page.
            var corner = NullGuard.IfNotNull(BuildCornerSpec(tablix, colHierarchy, rowHierarchy),
                spec => KeepTogether(LayoutCombinators.Stack(spec, GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>)));

            // Row header widths followed by the body column widths.
            var allColumnWidths = rowHierarchy.Concat(_autoWidths).ToArray();

            // Top-level row members, built as the root of the row hierarchy; null when they
            // produce no rows.
            var topDown = BuildRows(tablix.RowHierarchy.MemberCollection, true);

            // Three shapes: with repeating headers and a body, the header block is repeated above
            // the body on each page; with headers that do not repeat, it is stacked once above the
            // body; with no header block, the body stands alone.
            var members = corner is not null
                ? tablix.RepeatColumnHeaders && topDown is not null
                    ? LayoutCombinators.Repeat(corner, topDown,
                        (id, header, body) => GridLayoutHelper.MakeCol(id, LazyListExtensions.ConsOrNil(header) | LazyListExtensions.ConsOrNil(body)),
                        false, 0, true)
                    : LayoutCombinators.Stack(corner | LazyListExtensions.Cons(topDown), GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>)
                : topDown;

            // Ends with a single empty cell when nothing was built, or when there are neither
            // row-header levels nor visible body columns.
            if (members is null || allColumnWidths.Count() == 0)
                return CreateEmptyCell(_tablix);

            // Fallback content for corner positions: an empty arranged item at the origin, holding
            // the item as an IReportItem, or null when it is not one.
            static SegmentFactory<ILayoutItem> cornerContent(object item) => LayoutCombinators.Empty<ArrangedItem>(ArrangedItem.New(new ReportItedalteVik(item as IReportItem), 0, 0, Arrangement2.None));
            // The visible leaf-column count from GetMaxHeaderHeight and the number of row-header
            // levels go to the grid options, along with direction and section width.
            var height = GetMaxHeaderHeight(tablix);
            var width = rowHierarchy.Count;
            // With no section size, the width passed on is that of an empty size.
            var size = _context.SectionSize ?? Size<int>.Empty;
            var rtl = tablix.LayoutDirection == TablixLayoutDirection.RTL;

            var options = LayoutHelpers.GridCellsOptions.New<ILayoutItem>(_context, cornerContent, rtl, size.Width, tablix.RepeatRowHeaders, width, height);

            // Row-header columns never break: one None per row-header level comes first, then the
            // body-column flags. With two row-header levels and body flags b1, b2, b3 the list is
            // None, None, b1, b2, b3.
            var columnPageBreaks = LazyListExtensions.ToLazyList(Enumerable.Range(0, rowHierarchy.Count)
                .Select(_ => PageBreakLocation.None)
                .Concat(GetPageBreaksDeep(tablix.ColumnHierarchy.MemberCollection)));

            // The inner Select keeps the first-pass result together with its collected row
            // sections, so the StripeGrid built for each column sees the same row heights and
            // sections.
            return LayoutCombinators.Select(
                LayoutCombinators.Select(
                    LayoutCombinators.SuppressPageBreaks(members, false),
                    pass1Result => new { pass1Result, reportSections = GridLayoutHelper.CollectionRowSections(pass1Result) }),
                pass => LayoutHelpers.LayoutColumns<ILayoutItem, ILayoutItem>(
                    WithBreaks(GridLayoutHelper.FillColumnData(pass.pass1Result, allColumnWidths, rtl), columnPageBreaks),
                    options,
                    LayoutHelpers.CollapseRepeatingCells<ILayoutItem, ILayoutItem>(
                        (columnId, stripes) => new StripeGrid(tablix, columnId, pass.pass1Result.Size, stripes, GridLayoutHelper.CollectRowHeights(pass.pass1Result), pass.reportSections),
                        _independentItems)));
        }

        /// <summary>
        /// Builds the rows shown for a group in the space after its members. A replicated row spec,
        /// optionally framed by the repeated header and footer, is fed to FillSpace, which combines
        /// the laid-out members with filler.
        /// </summary>
        private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> BuildRowList(
            SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> members,
            SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> header,
            SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> footer,
            GroupOptions options,
            ITablixMember child)
        {
            var result = BuildRowSpec(child);
            var grouped = result;

            // The spec is regrouped only when a header or footer repeats; otherwise the plain spec
            // serves both roles.
            if (options.RepeatHeader || options.RepeatFooter)
            {
                grouped = LayoutCombinators.Group(
                    options.RepeatHeader ? header : null,
                    result,
                    options.RepeatFooter ? footer : null,
                    null,
                    new GroupOptions { RepeatHeader = options.RepeatHeader, RepeatFooter = options.RepeatFooter },
                    (id, top, middle, bottom) => GridLayoutHelper.MakeCol(id,
                        (top != null ? LazyListExtensions.ConsOrNil(top.Body) : null)
                        | (middle != null ? LazyListExtensions.ConsOrNil(middle.Body) : null)
                        | (bottom != null ? LazyListExtensions.ConsOrNil(bottom.Body) : null),
                        null));
            }

            // The combiner assembles each column from the body and the filler. When the body
            // carries page sections, the section header and body come first, followed by footer
            // and filler in an order chosen by the options.
            return LayoutCombinators.FillSpace(members, 0, isLastRatherThanSinglePlace, result, grouped, result, (id, body, filler) =>
            {
                var sections = body != null ? body.Item as PageSections : null;
                LazyList<ISpanCell<SegmentFactory<ILayoutItem>>> cells;

                if (sections != null)
                {
                    var sectionFooter = LazyListExtensions.ConsOrNil(sections.Footer);
                    // With footer-at-bottom or repeat-to-fill, filler goes above the section
                    // footer, so the footer ends up at the bottom of the space. Otherwise the
                    // footer follows the body directly and the filler comes after it.
                    var tail = options.PrintFooterAtBottom || _repeatToFill
                        ? LazyListExtensions.ConsOrNil(filler) | sectionFooter
                        : sectionFooter | LazyListExtensions.ConsOrNil(filler);
                    cells = LazyListExtensions.ConsOrNil(sections.Header) | LazyListExtensions.ConsOrNil(sections.Body) | tail;
                }
                else
                    cells = LazyListExtensions.ConsOrNil(body) | LazyListExtensions.ConsOrNil(filler);

                return GridLayoutHelper.MakeCol(id, cells, null);
            });
        }

        /// <summary>
        /// Depth-first search returning the deepest collection member with children on the first
        /// branch that reaches one, or the given fallback. Example: a static member whose child is
        /// a collection G with leaf children returns G. The search descends into G's children with
        /// G as the fallback, finds only leaves and returns G.
        /// </summary>
        private ITablixMember? FindDeepestMemberWithHeader(IEnumerable<ITablixMember> childCollection, ITablixMember? depthFirstMember = null)
        {
            foreach (var child in childCollection)
            {
                if (child is null)
                    continue;

                // A member without children cannot lead deeper, so it is skipped.
                if (child.Children is null || child.Children.Count <= 0)
                    continue;

                // A collection becomes the new fallback for its subtree; a non-collection passes
                // down the current one.
                var found = child.IsCollection
                    ? FindDeepestMemberWithHeader(child.Children, child)
                    : FindDeepestMemberWithHeader(child.Children, depthFirstMember);

                if (found is not null)
                    return found;
            }

            return depthFirstMember;
        }

        /// <summary>
        /// True when the member prints its footer at the bottom, or, looking down, when the first
        /// child of a collection does or any child of another member does; null yields false.
        /// </summary>
        private static bool HasFooterAtBottom(ITablixMember? member)
            => member is not null
                && (member.PrintFooterAtBottom
                    || (member.IsCollection
                        ? HasFooterAtBottom(member.Children.FirstOrDefault())
                        : member.Children.Any(HasFooterAtBottom)));

        /// <summary>
        /// Returns the member itself when it is a collection; otherwise the first collection found
        /// by searching the children in order, or null when its subtree holds none.
        /// </summary>
        private ITablixMember? DeepestMemberWithHeader(ITablixMember child)
        {
            if (!child.IsCollection)
                return child.Children.Select(DeepestMemberWithHeader).FirstOrDefault(header => header is not null);

            return child;
        }

        /// <summary>
        /// Follows one path downward from the member. At each level it chooses the first child that
        /// leads to a collection, or else the first child, and returns the headers met along the
        /// way, outermost first.
        /// </summary>
        private IEnumerable<ITablixHeader> CollectHeaders(ITablixMember depthFirstMember)
        {
            var headers = new List<ITablixHeader>();
            var memberWithHeader = depthFirstMember.Children.FirstOrDefault(a => DeepestMemberWithHeader(a) is not null) ?? depthFirstMember.Children.FirstOrDefault();

            if (memberWithHeader is not null && memberWithHeader.TablixHeader is not null)
                headers.Add(memberWithHeader.TablixHeader);

            if (memberWithHeader is not null && memberWithHeader.Children is not null && memberWithHeader.Children.Count > 0)
                headers.AddRange(CollectHeaders(memberWithHeader));

            return headers;
        }

        /// <summary>
        /// Replicates the row spec per index. Each copy is built with that index for data-scope
        /// lookup and keeps item styles only when repeat-to-fill is on.
        /// </summary>
        private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> BuildRowSpec(ITablixMember? depthFirstMember)
            => LayoutCombinators.Replicate((index) => BuildRowSpec(depthFirstMember!, index, _repeatToFill), (id, cells) => GridLayoutHelper.MakeCol(id, cells, null), false);

        private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> BuildRowSpec(ITablixMember depthFirstMember, int columnIndex, bool withStyle = true)
        {
            // Element ids count up from zero within one copy, giving textbox names #0, #1 and so
            // on in build order.
            var id = -1;
            Func<int> newId = () => ++id;
            return BuildRowSpec(depthFirstMember, item => WrapItem(item, newId(), columnIndex, withStyle));
        }

        /// <summary>
        /// Builds one filler row: the headers on the path to the deepest collection, followed by
        /// the cells of the last body row under it. Each item is replaced by wrapItem's result and
        /// laid out at the body row's height. Returns an empty layout when no body row is
        /// reachable.
        /// </summary>
        private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> BuildRowSpec(ITablixMember? depthFirstMember, Func<IReportItem, IReportItem> wrapItem)
        {
            var memberHeaders = CollectHeaders(depthFirstMember!).ToArray();
            // Cell body layout
            var contents = memberHeaders.Select(a => a.CellContents);
            // The deepest collection is searched for below the member; when none exists, the
            // member itself is used to locate the body row.
            var foundMember = FindDeepestMemberWithHeader(depthFirstMember!.Children, null);
            var rowIndex = GetLastVisibleMemberCellIndex(foundMember ?? depthFirstMember);

            if (rowIndex < 0)
                return LayoutCombinators.Zero<ISpanCell<SegmentFactory<ILayoutItem>>>();

            var tablixRow = _tablix.Body.RowCollection[rowIndex];

            // Header contents come first so that they precede the body cells in the row; body
            // cells without contents are dropped.
            contents = contents.Concat(tablixRow.Cells.Select(a => a.CellContents).Where(a => a is not null));

            var height = UnitConverter.ToLayoutUnits(tablixRow.Height);

            // Header cells span their SpanCount and body cells their ColSpan. Contents are laid
            // out in a cell context with zero width, reserving the size of the repeating headers.
            var cells = LazyListExtensions.ToLazyList(
                contents
                    .Select(a => new { cell = a, headerCell = memberHeaders.FirstOrDefault(h => h.CellContents == a) })
                    .Select(pair => new { cellHeader = pair, span = pair.headerCell is not null ? pair.headerCell.SpanCount : pair.cell.ColSpan })
                    .Select(spanned => new { spanned, reportItem = spanned.cellHeader.cell.ReportItem })
                    .Select(wrapped => new { wrapped, contentLayout = ReportItemLayout.ComposeLayout(_context.InCell(), wrapItem.Invoke(wrapped.reportItem), 0, height, RepeatingHeadersSize) })
                    .Select(cl => GridLayoutHelper.InCell(cl.wrapped.reportItem, cl.contentLayout, cl.wrapped.spanned.span, height, CreateEmptyCell, false, false)));

            return GridLayoutHelper.GridRow2<SegmentFactory<ILayoutItem>>(cells, CreateEmptyCell, null);
        }

        /// <summary>
        /// Replaces a renderable item with an empty-valued textbox of the same size, bound to the
        /// data scope of the given row index, so filler rows show the cell frame and style with no
        /// text. Other items are wrapped in a TextBoxWrapper keyed by the element id.
        /// </summary>
        private IReportItem WrapItem(IReportItem item, int elementId, int cellIndex, bool withStyle = true)
        {
            if (item is IReportItemRender o)
            {
                var dataScope = FetchDataScope(cellIndex);
                var name = string.Format("#{0}", elementId);
                // The item's style is copied only when requested; otherwise a default style is
                // used, and the program gets no style either.
                var view = new Model.TextBox
                {
                    Name = name,
                    Value = ExpressionInfo.EmptyString,
                    Left = Model.Length.Zero,
                    Top = Model.Length.Zero,
                    Width = o.ReportItemDefinition.Width,
                    Height = o.ReportItemDefinition.Height,
                    Style = withStyle
                        ? o.ReportItemDefinition.Style
                        : new Model.Style()
                };

                var proxy = new RenderComponents.TextboxProxy(
                    new RenderComponents.TextBox(new TextBoxProgram((IProgramLocalizationServices)o.Program.RenderingContext, view, o.DataScope.DataContent, withStyle ? o.Program.Style : null, null), dataScope)
                        , dataScope
                    );
                // Filler cells show no background image.
                proxy.DisableBackgroundImage();
                return proxy;
            }

            return new TextBoxWrapper(elementId, item);
        }

        /// <summary>
        /// Follows the last child at each level until one has a body row index; returns -1 for a
        /// null member or one without children. Example: if the last child has index -1 and its own
        /// last child has index 4, the result is 4. The member's own index is not examined.
        /// </summary>
        private int GetLastVisibleMemberCellIndex(ITablixMember? member)
        {
            var leaf = member?.Children.LastOrDefault();
            if (leaf is null)
                return -1;
            if (leaf.MemberCellIndex >= 0)
                return leaf.MemberCellIndex;
            return GetLastVisibleMemberCellIndex(leaf);
        }

        /// <summary>
        /// Seeds the data-scope cache at key -1 from the body row reached through the deepest
        /// collection of the row hierarchy. The first cell whose scope has values is preferred.
        /// Otherwise the first cell's scope is used when that item is renderable, and the cache
        /// stays empty when it is not.
        /// </summary>
        private void PrepareDataRows()
        {
            if (_tablix.RowHierarchy.MemberCollection.Count > 0)
            {
                var deepestMemberWithData = FindDeepestMemberWithHeader(_tablix.RowHierarchy.MemberCollection, null);
                if (deepestMemberWithData is not null)
                {
                    var row = GetLastVisibleMemberCellIndex(deepestMemberWithData);
                    if (row >= 0)
                    {
                        var cells = _columns.GetCells(row);

                        // Only renderable items carry a data scope, and a scope with no values is
                        // passed over.
                        var visibleCell = cells.FirstOrDefault(a => a.ReportItem is IReportItemRender dataOwner && dataOwner.DataScope.Scope.Values.Length != 0);

                        if (visibleCell is not null)
                        {
                            _dataCache = new Dictionary<int, IDataScopeInternal>
                            {
                                [-1] = ((IReportItemRender)visibleCell.ReportItem).DataScope
                            };
                            return;
                        }

                        var opener = cells.FirstOrDefault().ReportItem as IReportItemRender;
                        _dataCache = new Dictionary<int, IDataScopeInternal>();
                        if (opener is not null)
                            _dataCache.Add(-1, opener.DataScope);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the data scope for a filler row index, deriving it from the previous index by
        /// advancing the row number and caching every step. Example: with only -1 cached, index 2
        /// computes 0 from -1, 1 from 0 and 2 from 1, storing each.
        /// </summary>
        private IDataScopeInternal FetchDataScope(int index)
        {
            // Bounds the recursion below, which goes one call deeper per uncached index.
            if (index < -1 || index > 100000)
                throw new ArgumentException("Row index beyond reasonable boundaries");

            if (_dataCache == null)
                PrepareDataRows();

            // Key -1 holds the seed. When no seed was stored, looking up -1 recurses to -2 and
            // ends in the ArgumentException above.
            if (_dataCache.TryGetValue(index, out IDataScopeInternal? dataScope))
                return dataScope;

            dataScope = DataScope2.IncreaseRowNumber(FetchDataScope(index - 1));
            return _dataCache[index] = dataScope;
        }

        /// <summary>
        /// Marks each stripe from the matching flag: a start flag sets a break before, and an end
        /// or between-rows flag sets a break after. StartAndEnd sets both. Stripes are changed in
        /// place and returned.
        /// </summary>
        private LazyList<LayoutHelpers.Stripe<T>> WithBreaks<T>(LazyList<LayoutHelpers.Stripe<T>> stripes, LazyList<PageBreakLocation> pageBreakLocations)
            => LazyListExtensions.Zip(stripes, pageBreakLocations, (stripe, location) =>
            {
                stripe.PageBreakBefore = HasPageBreakAtStart(location);
                stripe.PageBreakAfter = HasPageBreakAtEnd(location) || HasPageBreakBetweenRows(location);
                return stripe;
            });

        /// <summary>
        /// Returns a sequence of page-break flags for descendant members of the specified top level members.
        /// Algorithm returns data for the last level member of the hierarchy corresponding to the node with provided parameters.
        /// </summary>
        /// <param name="members">Members list.</param>
        private static IEnumerable<PageBreakLocation> GetPageBreaksDeep(IEnumerable<ITablixMember> members)
            => GetPageBreaksDeep(members, PageBreakLocation.None);

        /// <summary>
        /// Returns a sequence of page-break flags for the visible members of the collection and their descendants.
        /// </summary>
        /// <param name="memberCollection">Members list.</param>
        /// <param name="parentBreak">Flags.</param>
        private static IEnumerable<PageBreakLocation> GetPageBreaksDeep(IEnumerable<ITablixMember> memberCollection, PageBreakLocation parentBreak)
        {
            // A null collection gives no flags. Hidden members give no flags but still count in
            // the index and count handed on, so first and last are judged among all siblings.
            var members = memberCollection?.ToList() ?? new List<ITablixMember>();

            for (var index = 0; index < members.Count; index++)
            {
                var member = members[index];

                if (member.Hidden)
                    continue;

                foreach (var value in GetMemberBreaksDeep(member, parentBreak, index, members.Count))
                    yield return value;
            }
        }

        /// <summary>
        /// Returns a sequence of page-break flags for the specified member, or for its descendants when it has no cell of its own.
        /// </summary>
        /// <param name="member">Member.</param>
        /// <param name="parentBreak">Flags.</param>
        private static IEnumerable<PageBreakLocation> GetMemberBreaksDeep(ITablixMember member, PageBreakLocation parentBreak, int index, int count)
        {
            // A member with its own body cell yields one flag: a static member yields the flag
            // inherited from its parent, a dynamic one its own page break.
            if (member.MemberCellIndex >= 0)
            {
                yield return member.IsStatic ? parentBreak : member.PageBreak;
                yield break;
            }

            foreach (var value in GetChildBreaksDeep(member, parentBreak, index, count))
                yield return value;
        }

        /// <summary>
        /// Returns a sequence of page-break flags for descendant members of the specified member, merged with the flags of the member.
        /// </summary>
        /// <param name="parent">Top level member.</param>
        /// <param name="parentBreak">Flags.</param>
        private static IEnumerable<PageBreakLocation> GetChildBreaksDeep(ITablixMember parent, PageBreakLocation parentBreak, int index, int count)
        {
            // A dynamic collection passes the inherited flag down to its children; any other
            // member passes its own page break.
            var currentBreak = parent.IsCollection && !parent.IsStatic ? parentBreak : parent.PageBreak;
            var childBreaks = GetPageBreaksDeep(parent.Children, currentBreak).ToList();

            for (var i = 0; i < childBreaks.Count; i++)
            {
                // isParentFirst and isParentLast tell whether this member is first or last among
                // its siblings; isCurrentFirst and isCurrentLast tell whether this flag is the
                // first or last one among its children.
                var ctx = new PageBreakContext(childBreaks[i], parentBreak, currentBreak, index == count - 1, i == childBreaks.Count - 1, index == 0, i == 0);

                if (parent.IsCollection && !parent.IsStatic)
                    yield return MergePageBreakForCollection(ctx);
                else
                    yield return MergePageBreak(ctx);
            }
        }

        /// <summary>
        /// Inputs for merging a descendant's flag with the flags above it; the boolean fields give
        /// its position among siblings and children.
        /// </summary>
        private record PageBreakContext(
            PageBreakLocation childBreak,
            PageBreakLocation parentBreak,
            PageBreakLocation currentBreak,
            bool isParentLast,
            bool isCurrentLast,
            bool isParentFirst,
            bool isCurrentFirst);

        /// <summary>
        /// Merge for members other than dynamic collections, checked in order. The first flag takes
        /// the member's start break. The very first flag of the first sibling, having none of its
        /// own, takes the parent's start break. In the last sibling, a between-rows flag is dropped
        /// at the last flag or whenever the parent breaks, and a last flag with none takes the
        /// parent's break unless that is a start break. Otherwise the child's flag stands.
        /// </summary>
        private static PageBreakLocation MergePageBreak(PageBreakContext context)
        {
            var (childBreak, parentBreak, currentBreak, isParentLast, isCurrentLast, isParentFirst, isCurrentFirst) = context;

            if (isCurrentFirst && HasPageBreakAtStart(currentBreak))
                return currentBreak;
            if (isParentFirst && isCurrentFirst && HasNoBreak(childBreak) && HasPageBreakAtStart(parentBreak))
                return parentBreak;
            if (isParentLast)
            {
                if (HasPageBreakBetweenRows(childBreak) && (isCurrentLast || !HasNoBreak(parentBreak)))
                    return PageBreakLocation.None;
                if (isCurrentLast && HasNoBreak(childBreak) && !HasNoBreak(parentBreak) && !HasPageBreakAtStart(parentBreak))
                    return parentBreak;
            }
            return childBreak;
        }

        /// <summary>
        /// Merge for dynamic collections, which keep their children's flags except at the last
        /// flag. There the parent's break wins when it has one; otherwise a between-rows flag is
        /// dropped. A flag with no break stays None except at the last position, where it takes the
        /// parent's break unless that is a start break. Example: parent End with last child None
        /// gives End.
        /// </summary>
        private static PageBreakLocation MergePageBreakForCollection(PageBreakContext context)
        {
            var (childBreak, parentBreak, _, _, isCurrentLast, _, _) = context;

            if (!HasNoBreak(childBreak))
            {
                if (!isCurrentLast)
                    return childBreak;

                if (!HasNoBreak(parentBreak))
                    return parentBreak;

                return HasPageBreakBetweenRows(childBreak)
                    ? PageBreakLocation.None
                    : childBreak;
            }

            if (!isCurrentLast)
                return PageBreakLocation.None;

            return HasPageBreakAtStart(parentBreak)
                ? childBreak
                : parentBreak;
        }

        private static bool HasNoBreak(PageBreakLocation @break) => @break == PageBreakLocation.None;

        private static bool HasPageBreakBetweenRows(PageBreakLocation @break) => @break == PageBreakLocation.Between;

        private static bool HasPageBreakAtStart(PageBreakLocation @break) => @break == PageBreakLocation.Start || @break == PageBreakLocation.StartAndEnd;

        private static bool HasPageBreakAtEnd(PageBreakLocation @break) => @break == PageBreakLocation.End || @break == PageBreakLocation.StartAndEnd;

        /// <summary>
        /// Counts the non-hidden leaves under the first GroupsBeforeRowHeaders children of the
        /// first column member; a missing or static first member gives 0. Example: two such
        /// children holding two visible leaves each give 4.
        /// </summary>
        private static int GetMaxHeaderHeight(ITablix tablix)
        {
            var firstHeader = tablix.ColumnHierarchy.MemberCollection.FirstOrDefault();

            if (firstHeader is null || firstHeader.IsStatic)
                return 0;

            var groupsBeforeRowHeaders = tablix.GroupsBeforeRowHeaders;

            var firstGroupingHeaderSpan = TablixExtensions.CollectLeafNodes(
                    firstHeader.Children.Take(groupsBeforeRowHeaders),
                    a => a.Children.Count == 0,
                    a => a.Children,
                    false)
                .Count(a => !a.Hidden);

            return firstGroupingHeaderSpan;
        }

        /// <summary>
        /// Builds the header block. Each header row is the corner cells for that row followed by
        /// the column-header cells, and rows pair with the column-hierarchy level sizes as their
        /// heights. Returns null when there is no corner, no column header or no first row;
        /// otherwise a one-element list holding the grid.
        /// </summary>
        private LazyList<SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>>? BuildCornerSpec(ITablix tablix, IItemCollection<int> colHierarchy, IItemCollection<int> rowHierarchy)
        {
            var cornerColSizes = rowHierarchy;

            // Left corner
            var leftColumn = BuildCornerSpec(tablix.Corner, colHierarchy, cornerColSizes);

            // Column headers
            var topRows = BuildColumnSpec(tablix.ColumnHierarchy.MemberCollection).CellsStripes;

            if (leftColumn is null && topRows is null)
                return null;

            // Joins corner and column-header rows side by side, or returns whichever one exists.
            LazyList<LazyList<LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>>>? LeftMiddle()
            {
                if (leftColumn is null)
                    return topRows;

                if (topRows is null)
                    return leftColumn;

                return LazyListExtensions.Zip(leftColumn, topRows, (left, top) => LazyListExtensions.Concat(left, top));
            }

            var middle = LeftMiddle();
            var cells = middle?.Head is not null
                ? LazyListExtensions.Zip(middle, LazyListExtensions.ToLazyList(colHierarchy), (row, height) => new LayoutHelpers.Stripe<SegmentFactory<ILayoutItem>>(row, height))
                : null;

            var fallbackOptions = LayoutHelpers.GridCellsOptions.New<SegmentFactory<ILayoutItem>>(_context, CreateEmptyCell);

            // Missing cells fall back to CreateEmptyCell, and the grid is marked as a header
            // spanning the corner's column count.
            return LazyListExtensions.IsEmpty(cells) ? null
                : LazyListExtensions.Cons(LayoutHelpers.GridCells(cells, fallbackOptions, (_, result) => GridLayoutHelper.InHeader<ILayoutItem>(result, cornerColSizes.Count)));
        }

        /// <summary>
        /// Empty two-level layout holding an empty arranged item at the origin; it serves as the
        /// placeholder for absent or empty cells throughout.
        /// </summary>
        private static SegmentFactory<SegmentFactory<ILayoutItem>> CreateEmptyCell(object item)
            => LayoutCombinators.Empty<SegmentFactory<ArrangedItem>>(LayoutCombinators.Empty<ArrangedItem>(ArrangedItem.New(new ReportItedalteVik(item as IReportItem), 0, 0, Arrangement2.None)));

        // [[ Row x Column ]]
        private LazyList<LazyList<LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>>> BuildCornerSpec(ITablixCorner? cornerDefinition, IItemCollection<int> rowHeights, IItemCollection<int> columnWidths)
        {
            var rowCount = rowHeights.Count;
            var rows = new LazyList<LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>>[rowCount];

            if (cornerDefinition is not null && cornerDefinition.RowCollection.Any())
            {
                var cells = new LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>[rowCount][];

                for (int i = 0; i < rowCount; ++i)
                    cells[i] = new LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>[columnWidths.Count];

                for (var r = 0; r < rowCount; ++r)
                {
                    var row = cornerDefinition.RowCollection[r].CellCollection;

                    for (var c = 0; c < columnWidths.Count; ++c)
                    {
                        var cellContents = row[c].CellContents;
                        if (cellContents is not null)
                        {
                            // A spanning cell is laid out over the summed widths and heights of
                            // the columns and rows it covers.
                            var columnWidth = GetColumnSpan(columnWidths, c, cellContents.ColSpan);
                            var span = GetColumnSpan(rowHeights, r, cellContents.RowSpan);
                            var layout = ReportItemLayout.ComposeLayout(_context, cellContents.ReportItem, columnWidth, span, RepeatingHeadersSize);

                            cells[r][c] = new LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>(layout, cellContents.ReportItem, cellContents.ColSpan, cellContents.RowSpan, Arrangement.Both, Arrangement.None, false);

                            // A cell that spans several rows gets contentless stubs in the rows below it,
                            // so that it can be split over two or more pages.
                            for (int i = 1; i < cellContents.RowSpan; i++)
                                cells[r + i][c] = new LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>(null, cellContents.ReportItem, cellContents.ColSpan, 1, Arrangement.Both, Arrangement.None, false);
                        }
                    }
                }

                // Positions with no cell are dropped, leaving only real cells and their stubs in
                // each row.
                for (var r = 0; r < rowCount; ++r)
                    rows[r] = LazyListExtensions.ToLazyList(cells[r].Where(cell => !cell.IsEmpty));
            }

            return LazyListExtensions.ToLazyList(rows);
        }

        /// <summary>
        /// Sums span consecutive entries starting at start; sizes 30, 40, 50 with start 1 and span
        /// 2 give 90. A span of zero gives 0, and start plus span must not exceed the count.
        /// </summary>
        private static int GetColumnSpan(IItemCollection<int> cols, int start, int span)
        {
            var result = 0;
            for (var cc = 0; cc < span; ++cc)
                result += cols[cc + start];

            return result;
        }

        /// <summary>
        /// Builds the row for the head at once and defers the rest, so rows are built only as the
        /// list is walked. Entries may be null when a member yields no row; the caller filters them
        /// out.
        /// </summary>
        private LazyList<SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>>? BuildMemberRows(LazyList<ITablixMember>? members)
        {
            if (members is null)
                return null;

            var head = members.Head;
            var tail = members.Tail;

            return LazyListExtensions.Cons(BuildMemberRow(head), () => BuildMemberRows(tail));
        }

        /// <summary>
        /// Builds the layout for one row member and its subtree. A leaf with a body row gets its
        /// visible cells. Other members nest their children: collections as a stack with page
        /// breaks, others as grouped rows. The member's header cell, sized by the rows of its first
        /// leaves, goes in front, and the row may be wrapped as a new section or kept together.
        /// Returns null when nothing would be shown.
        /// </summary>
        private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> BuildMemberRow(ITablixMember rowMember)
        {
            var cellIndex = rowMember.MemberCellIndex;
            var hasCells = cellIndex >= 0;
            var extraTotalSpan = 0;
            IEnumerable<ITablixMember> leaf = null;

            // Registered before any layout is built, so every visited member gets a bookmark even
            // when it yields no row.
            _context.RegisterBookmark((IDocumentMapItem)rowMember);

            LazyList<SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>> cells;

            if (hasCells && !rowMember.Children.Any())
            {
                var trow = _tablix.Body.RowCollection[cellIndex];
                // Rows may shrink only outside another cell, and only when every cell is empty or
                // a textbox that can shrink.
                var canShrink = !_context.InsideCell && trow.Cells.All(a => a.CellContents is null || a.CellContents.ReportItem is ITextBox textBox && textBox.CanShrink);

                // Each visible cell is sized from the cached widths of the visible columns it
                // covers, starting at its ordinal, and from the body row height.
                cells = LazyListExtensions.Select(
                    LazyListExtensions.Select(
                        LazyListExtensions.Select(
                            LazyListExtensions.Select(
                                LazyListExtensions.ToLazyList(_columns.GetCells(cellIndex)),
                                visibleCell => new { cell = visibleCell, columnWidth = GridLayoutHelper.SumRange(_autoWidths, visibleCell.Ordinal, visibleCell.Span) }),
                            measured => new { measured, rowHeight = UnitConverter.ToLayoutUnits(trow.Height) }),
                        sized => new { sized, contentLayout = ReportItemLayout.ComposeLayout(_context.InCell(), sized.measured.cell.ReportItem, sized.measured.columnWidth, sized.rowHeight, RepeatingHeadersSize) }),
                    composed => GridLayoutHelper.InCell(composed.sized.measured.cell.ReportItem, composed.contentLayout, composed.sized.measured.cell.Span, composed.sized.rowHeight, CreateEmptyCell, false, canShrink));
            }
            else
            {
                SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> nested;

                if (!rowMember.Children.Any())
                    nested = null;
                else if (rowMember.IsCollection)
                {
                    var pageBreak = rowMember.PageBreak;
                    var endSection = rowMember.EndSection;

                    // Hidden children are filtered out, and the member's page break and
                    // end-section settings are applied between child rows. Children that produce
                    // no row are removed before stacking.
                    nested = NullGuard.IfNotNull(
                        LazyListExtensions.Where(
                            LayoutCombinators.ApplyPageBreak(BuildMemberRows(LazyListExtensions.ToLazyList(VisibilityFilterExtensions.VisibilityFilter(rowMember.Children, false))), pageBreak, endSection),
                            a => a != null),
                        rows => LayoutCombinators.Stack(rows, GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>));
                }
                else
                {
                    nested = BuildRows(rowMember.Children, false);

                    // An extra-total child widens this member's header by its implicit column
                    // span. Its own leaves, not the member's, then decide the header height.
                    var extraTotal = VisibilityFilterExtensions.VisibilityFilter(rowMember.Children, false).FirstOrDefault(a => a.IsExtraTotal);
                    if (extraTotal is not null)
                    {
                        extraTotalSpan = GetImplicitColspan(extraTotal);
                        leaf = TablixExtensions.CollectLeafNodes(
                            new[] { extraTotal },
                            a => a.Children.Count == 0,
                            a => a.IsCollection
                                ? a.Children.Where(child => !child.Hidden).Take(1)
                                : a.Children.Where(child => !child.Hidden),
                            false);
                    }
                }

                cells = LazyListExtensions.ConsOrNil(nested);
            }

            // There is at most one header. Its height is the sum of the body row heights of the
            // leaves reached through the first visible child of each collection and every visible
            // child of other members; its width is the header size.
            var headers = LazyListExtensions.Select(
                LazyListExtensions.Select(
                    LazyListExtensions.Select(
                        LazyListExtensions.Select(
                            LazyListExtensions.Select(
                                LazyListExtensions.ConsOrNil(rowMember.TablixHeader),
                                header => new { header, contents = header.CellContents }),
                            headerContents => new
                            {
                                headerContents,
                                firstLeafs = leaf ?? TablixExtensions.CollectLeafNodes(
                                    new[] { rowMember },
                                    a => a.Children.Count == 0 && a.MemberCellIndex >= 0,
                                    a => a.IsCollection
                                        ? a.Children.Where(child => !child.Hidden).Take(1)
                                        : a.Children.Where(child => !child.Hidden),
                                    false)
                            }),
                        leaves => new { leaves, height = leaves.firstLeafs.Sum(a => UnitConverter.ToLayoutUnits(_tablix.Body.RowCollection[a.MemberCellIndex].Height)) }),
                    measured => new { measured, width = UnitConverter.ToLayoutUnits(measured.leaves.headerContents.header.Size) }),
                sized => new { sized, clayout = ReportItemLayout.ComposeLayout(_context.InCell(), sized.measured.leaves.headerContents.contents.ReportItem, sized.width, sized.measured.height, default(Size<int>)) })
                ;

            var headerCells = LazyListExtensions.Select(headers,
                composed => GridLayoutHelper.InCell(
                    composed.sized.measured.leaves.headerContents.contents.ReportItem,
                    composed.clayout,
                    composed.sized.measured.leaves.headerContents.header.SpanCount + extraTotalSpan,
                    0, null, true, false));

            // When there is no header but an extra total must be spanned, an empty placeholder
            // cell covers that span, except on the extra-total member itself.
            if (LazyListExtensions.IsEmpty(headerCells) && extraTotalSpan > 0 && !rowMember.IsExtraTotal)
                headerCells = LazyListExtensions.Cons(GridLayoutHelper.InCell<SegmentFactory<ILayoutItem>>(
                    null,
                    LayoutCombinators.Empty<SegmentFactory<ILayoutItem>>(LayoutCombinators.Empty<ILayoutItem>(EmptyItem.Instance)),
                    extraTotalSpan, 0, null, true, false));

            // A member with no cells yields no row unless it has a body row index and a header
            // cell.
            if (LazyListExtensions.IsEmpty(cells) && (!hasCells || LazyListExtensions.IsEmpty(headerCells)))
                return null;

            // A single nested layout with no header is used directly rather than wrapped in a
            // one-cell row.
            var result = !LazyListExtensions.IsEmpty(headerCells) || cells.Tail != null
                ? GridLayoutHelper.GridRow2<SegmentFactory<ILayoutItem>>(headerCells | cells, CreateEmptyCell, null)
                : cells.Head;

            // The wrapping column carries the member, marking where the new section starts.
            if (rowMember.NewSection)
                result = LayoutCombinators.Stack(LazyListExtensions.Cons(result), (id, segments) => GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>(id, segments, rowMember));

            // A collection member is not wrapped here, even when it asks to be kept together.
            if (!rowMember.IsCollection && rowMember.KeepTogether)
                result = KeepTogether(result);

            return result;
        }

        /// <summary>
        /// Flattens the stripe lists that BuildGroupStripes returns per group into one lazy row
        /// list and stacks it as a column; null when there are no rows.
        /// </summary>
        private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> BuildRows(IEnumerable<ITablixMember> members, bool isRoot = false)
            => NullGuard.IfNotNull(
                LazyListExtensions.SelectMany(LazyListExtensions.ToLazyList(BuildGroupStripes(members, isRoot)), stripes => stripes),
                rows => LayoutCombinators.Stack(rows, GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>));

        /// <summary>
        /// In galley mode there are no pages, so the layout is returned unchanged; otherwise it is
        /// kept within the section height.
        /// </summary>
        private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> KeepTogether(SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> layout)
        {
            if (_context.GalleyMode)
                return layout;

            return LayoutCombinators.KeepTogether(layout, _context.SectionHeight, segment => segment.Body);
        }

        /// <summary>
        /// Splits sibling members into runs: either plain members, or an optional header run, one
        /// collection and an optional footer run. A member kept with the group after it is a
        /// header; one kept with the group before it is a footer. Trace: header H, collection C,
        /// footer F, member M gives the group H, C, F, then the group M. An empty input, or a first
        /// member that is not plain, first yields a group with an empty Members list.
        /// </summary>
        public static IEnumerable<MemberGroup> BreakIntoAdjacentGroups(IEnumerable<ITablixMember> children, bool repeatToFill)
        {
            Dictionary<MemberKind, List<ITablixMember>> members = null;
            // Each group gets fresh lists, since the emitted group keeps references to them.
            Action populate = () => members = new[] { MemberKind.Quit, MemberKind.Member, MemberKind.Header, MemberKind.Footer, MemberKind.Collection }
                .ToDictionary(kind => kind, _ => new List<ITablixMember>());
            populate();

            var previous = MemberKind.Member;

            // The trailing null member closes the last group.
            foreach (var member in children.Concat(new ITablixMember[1]))
            {
                var kind = member == null ? MemberKind.Quit
                    : member.KeepWithGroup == KeepWithGroup.After ? MemberKind.Header
                    : member.KeepWithGroup == KeepWithGroup.Before ? MemberKind.Footer
                    : member.IsCollection ? MemberKind.Collection
                    : MemberKind.Member;

                // With repeat-to-fill, plain members are treated as footers.
                if (kind == MemberKind.Member & repeatToFill)
                    kind = MemberKind.Footer;

                // A group breaks when the kind goes down, when anything other than a plain member
                // follows a plain member, or when two collections meet.
                var startsNewGroup = kind < previous
                    || (previous == MemberKind.Member && kind > MemberKind.Member)
                    || (previous == MemberKind.Collection && kind == MemberKind.Collection);

                if (startsNewGroup)
                {
                    // A group with a collection repeats its header or footer when any member of
                    // that run repeats on a new page. Groups without a collection hold plain
                    // members, or else the header and footer members in that order.
                    if (members[MemberKind.Collection].Count > 0)
                    {
                        var header = members[MemberKind.Header];
                        var footer = members[MemberKind.Footer];
                        yield return new MemberGroup
                        {
                            Header = header,
                            RepeatHeader = header.Any(m => m.RepeatOnNewPage),
                            Collection = members[MemberKind.Collection][0],
                            Footer = footer,
                            RepeatFooter = footer.Any(m => m.RepeatOnNewPage)
                        };
                    }
                    else if (members[MemberKind.Member].Count > 0)
                        yield return new MemberGroup { Members = members[MemberKind.Member] };
                    else
                        yield return new MemberGroup { Members = new[] { MemberKind.Header, MemberKind.Footer }.SelectMany(memberKind => members[memberKind]).ToList() };

                    populate();
                }

                members[kind].Add(member);
                previous = kind;
            }
        }

        /// <summary>
        /// Builds the column-header rows for sibling column members. Count sums the leaf columns of
        /// the visible members, and their row lists are merged row by row. Returns Empty for an
        /// empty collection, and null rows when no member produced any.
        /// </summary>
        private StripeGroup BuildColumnSpec(IItemCollection<ITablixMember> members)
        {
            if (members.Count == 0)
                return StripeGroup.Empty;

            var stripes = LazyListExtensions.Nil<LazyList<LazyList<LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>>>>();
            var count = 0;

            foreach (var member in VisibilityFilterExtensions.VisibilityFilter(members, false))
            {
                var group = BuildColumnSpec(member);
                count += group.Count;

                if (group.CellsStripes != null)
                    stripes = LazyListExtensions.Cons(group.CellsStripes, stripes);
            }

            // Groups were prepended in the loop, so they are reversed back to member order before
            // merging.
            var cellsStripes = LazyListExtensions.IsEmpty(stripes) ? null : FlattenStripes(LazyListExtensions.Reverse(stripes));

            return new StripeGroup { Count = count, CellsStripes = cellsStripes };
        }

        /// <summary>
        /// Row k of the result is the concatenation of row k of each group, left to right, and it
        /// stops when the first group runs out of rows. Example: two groups with two header rows
        /// each give row 0 as g1 row 0 plus g2 row 0, and row 1 as g1 row 1 plus g2 row 1.
        /// </summary>
        private LazyList<LazyList<LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>>> FlattenStripes(LazyList<LazyList<LazyList<LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>>>> groups)
        {
            if (groups == null || groups.Head == null)
                return null;

            return LazyListExtensions.ToLazyList(
                    LazyListExtensions.AsEnumerable(LazyListExtensions.Select(groups, group => group.Head))
                        .SelectMany(row => LazyListExtensions.AsEnumerable(row)))
                | FlattenStripes(LazyListExtensions.Select(groups, group => group.Tail));
        }

        /// <summary>
        /// Builds the header rows for one column member and its subtree. A collection whose
        /// children yield no columns is returned as empty, and a member without children counts as
        /// one column. A header adds one row above the children's rows for each level it spans.
        /// </summary>
        private StripeGroup BuildColumnSpec(ITablixMember member)
        {
            var groupDataCollection = BuildColumnSpec(member.Children);

            if (groupDataCollection.Count == 0 && member.IsCollection)
                return groupDataCollection;

            var count = member.Children.Count == 0 ? 1 : groupDataCollection.Count;

            var data = groupDataCollection.CellsStripes;

            _context.RegisterBookmark((IDocumentMapItem)member);

            // Each cell from CollectionJoin becomes its own single-cell row, so the content cell
            // and its stubs fill successive rows above the children.
            if (member.TablixHeader is not null && count != 0)
                data = LazyListExtensions.Concat(LazyListExtensions.ToLazyList(CollectionJoin(member, count).Select(cell => LazyListExtensions.Cons(cell))), data);

            return new StripeGroup
            {
                Count = count,
                CellsStripes = data,
            };
        }

        /// <summary>
        /// Yields the header cell for a column member, spanning count columns and SpanCount plus
        /// the implicit extra-total span in levels, followed by a contentless stub for each further
        /// level. Example: SpanCount 2 and an extra-total span of 1 give one content cell spanning
        /// 3 levels plus 2 stubs.
        /// </summary>
        private IEnumerable<LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>> CollectionJoin(ITablixMember member, int count)
        {
            var extraTotalSpan = 0;
            IEnumerable<ITablixMember> firstLeafs = null;

            var extraTotal = VisibilityFilterExtensions.VisibilityFilter(member.Children, false).FirstOrDefault(a => a.IsExtraTotal);
            if (extraTotal is not null)
            {
                extraTotalSpan = GetImplicitColspan(extraTotal);
                firstLeafs = TablixExtensions.CollectLeafNodes(
                    new[] { extraTotal },
                    a => a.Children.Count == 0,
                    a => a.IsCollection
                        ? a.Children.Where(child => !child.Hidden).Take(1)
                        : a.Children.Where(child => !child.Hidden),
                    false);
            }

            var header = member.TablixHeader;
            var leaves = firstLeafs ?? TablixExtensions.CollectLeafNodes(
                new[] { member },
                a => a.Children.Count == 0 && a.MemberCellIndex >= 0,
                a => a.IsCollection
                    ? a.Children.Where(child => !child.Hidden).Take(1)
                    : a.Children.Where(child => !child.Hidden),
                false);

            // Width sums the body widths of the leaf columns reached through the first visible
            // child of each collection and every visible child of other members; height is the
            // header size.
            var width = leaves.Sum(a => UnitConverter.ToLayoutUnits(_tablix.Body.ColumnCollection[a.MemberCellIndex].Width));
            var height = UnitConverter.ToLayoutUnits(header.Size);
            var layout = ReportItemLayout.ComposeLayout(_context, header.CellContents.ReportItem, width, height, default(Size<int>));

            yield return new LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>(layout, header.CellContents.ReportItem, count, header.SpanCount + extraTotalSpan, Arrangement.Both, Arrangement.None, false);

            for (var i = 1; i < header.SpanCount + extraTotalSpan; i++)
                yield return new LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>(null, header.CellContents.ReportItem, count, 1, Arrangement.Both, Arrangement.None, false);
        }

        /// <summary>
        /// Walks down through the first visible child at each level, starting with the member
        /// itself, and counts the headerless extra-total levels that are not zero-span.
        /// </summary>
        private static int GetImplicitColspan(ITablixMember member)
        {
            var result = 0;

            for (var current = member; current is not null; current = VisibilityFilterExtensions.VisibilityFilter(current.Children, false).FirstOrDefault())
                if (current.TablixHeader is null && current.IsExtraTotal)
                    if (!current.IsZeroSpan)
                        result++;

            return result;
        }

        /// <summary>
        /// Header rows for a column subtree and the number of leaf columns it covers; Empty has no
        /// rows and a count of 0.
        /// </summary>
        private struct StripeGroup
        {
            public LazyList<LazyList<LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>>> CellsStripes;
            public int Count;
            public static readonly StripeGroup Empty;
        }

        /// <summary>
        /// One run from BreakIntoAdjacentGroups: either plain Members, or a Collection with its
        /// Header and Footer runs and whether each repeats.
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

        /// <summary>
        /// Records the body column index of every column member that owns one, in hierarchy order
        /// with children before their parent. Each entry also notes whether that member or any
        /// ancestor is hidden.
        /// </summary>
        private sealed class TablixCellMap
        {
            private readonly ITablix _tablix;
            private readonly IList<KeyValuePair<int, bool>> _columns = new List<KeyValuePair<int, bool>>();

            public TablixCellMap(ITablix tablix)
            {
                _tablix = tablix;
                CollectColumns(tablix.ColumnHierarchy.MemberCollection, _columns, false);
            }

            /// <summary>
            /// Visible columns only, in map order.
            /// </summary>
            public IEnumerable<ITablixColumn> GetColumns()
                => _columns
                    .Where(a => a.Key > -1 && !a.Value)
                    .Select(a => _tablix.Body.ColumnCollection[a.Key]);

            /// <summary>
            /// Yields the visible cells of a body row in column order. Each span is reduced by the
            /// hidden columns it covers, and Ordinal counts visible columns only. Example: with
            /// columns c0, hidden c1 and c2, a cell at c0 spanning 3 gets span 2 and ordinal 0.
            /// </summary>
            public IEnumerable<VisibleCell> GetCells(int rowMemberId)
            {
                var row = _tablix.Body.RowCollection[rowMemberId];
                var ordinal = 0;

                for (var index = 0; index < _columns.Count; index++)
                {
                    var column = _columns[index];
                    if (column.Value)
                        continue;

                    var contents = row.Cells[column.Key].CellContents;
                    if (contents != null)
                    {
                        yield return new VisibleCell
                        {
                            ReportItem = contents.ReportItem,
                            Span = contents.ColSpan - EnumerableExtension.Range(_columns, index, contents.ColSpan).Count(a => a.Value),
                            Ordinal = ordinal
                        };
                    }
                    else if (index > 0 && _columns[index - 1].Value)
                    {
                        // The cell may be covered by a span that starts in a hidden column.
                        for (var start = index - 1; start >= 0; start--)
                        {
                            var spanning = row.Cells[_columns[start].Key].CellContents;
                            if (spanning == null)
                                continue;

                            // The search ends at the first cell found that does not reach the
                            // current column or has no item. One that starts in a visible column
                            // was already yielded there.
                            if (spanning.ColSpan <= index - start || spanning.ReportItem == null)
                                break;

                            if (!_columns[start].Value)
                                break;

                            // Example: a cell in hidden c1 spanning 2, with c2 empty, is yielded
                            // at c2 with span 1 and ordinal 1.
                            yield return new VisibleCell
                            {
                                ReportItem = spanning.ReportItem,
                                Span = spanning.ColSpan - EnumerableExtension.Range(_columns, start, spanning.ColSpan).Count(a => a.Value),
                                Ordinal = ordinal
                            };
                            break;
                        }
                    }

                    // Every visible column advances the ordinal, whether or not a cell was yielded
                    // for it.
                    ordinal++;
                }
            }

            /// <summary>
            /// Hiddenness passes down, so a column is hidden when its member or any ancestor is.
            /// </summary>
            private static void CollectColumns(IEnumerable<ITablixMember> members, ICollection<KeyValuePair<int, bool>> columns, bool hidden)
            {
                if (members == null)
                    return;

                foreach (var member in members)
                    CollectMemberColumns(member, columns, hidden || member.Hidden);
            }

            /// <summary>
            /// Children are collected first, so a member's own column follows those of its
            /// descendants.
            /// </summary>
            private static void CollectMemberColumns(ITablixMember member, ICollection<KeyValuePair<int, bool>> columns, bool hidden)
            {
                CollectColumns(member.Children, columns, hidden);

                if (member.MemberCellIndex >= 0)
                    columns.Add(new KeyValuePair<int, bool>(member.MemberCellIndex, hidden));
            }

            /// <summary>
            /// A cell as seen after hiding columns: Ordinal is the visible column it starts in, and
            /// Span is the number of visible columns it covers.
            /// </summary>
            public class VisibleCell
            {
                public IReportItem ReportItem;
                public int Ordinal;
                public int Span;
            }
        }
    }
}
