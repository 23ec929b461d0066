/*
 * Lays out a table as a paged grid. Visible column widths are computed first, with free space
 * shared among auto-width columns. The table is then treated as one enclosing group, and its
 * header, body and footer are built recursively: the body holds either nested groups or detail
 * rows, and each level is stacked into columns of grid cells. Rows are turned into a cell grid by
 * a tracker that skips columns held by cells spanning down from earlier rows and moves cells off
 * hidden rows. Group options control repeated headers and footers, orphan prevention and page
 * breaks. When blank rows are repeated in fixed-page layout, blank filler rows fill the leftover
 * page space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Layout;
using PageTable = GrapeCity.ActiveReports.Rendering.Components.Table.Table;
using MergePolicy = GrapeCity.ActiveReports.PageReportModel.MergePolicy;
using AutoWidth = GrapeCity.ActiveReports.PageReportModel.AutoWidth;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using GroupOfItems = ILayoutGroup<ILayoutItem>;
    using CellContentLayout = ILayoutGroup<ILayoutGroup<ILayoutItem>>;
    using TableGridCell = IGridCell2<ILayoutGroup<ILayoutItem>>;
    using TableRowsLayout = ILayoutGroup<IGridCell2<ILayoutGroup<ILayoutItem>>>;
    using TableBlockResult = IBlockLayoutResult<IGridCell2<ILayoutGroup<ILayoutItem>>>;

    /// <summary>
    /// Settings are read once in the constructor and then shared by every layout method.
    /// BuildLayout is the entry point, and the other methods feed it through LayoutGroup's
    /// recursion.
    /// </summary>
    internal sealed class TableLayoutBuilder
    {
        private readonly LayoutContext2 _layout;
        private readonly ITable _table;
        /// <summary>
        /// Only the root level is a TableGroupAdapter, so LayoutGroup and IsPrintFooterAtBottom
        /// test for this type to recognize the table level.
        /// </summary>
        private readonly ITableGroup _rowGroup; // single item, encloses whole table
        /// <summary>
        /// The filler code calls this with 0 to learn whether the page so far holds nothing. It is
        /// also handed to FillSpace.
        /// </summary>
        private readonly Func<int, bool> _pageIsEmpty;
        private readonly bool _outputBlankRows;
        /// <summary>
        /// When set, LayoutGroup leaves out every group body, so only headers and footers are laid
        /// out.
        /// </summary>
        private readonly bool _isFillerLayout;

        // Detail cells with a non-default auto-merge mode, keyed by the upper-cased name of their
        // first report item; the value tells whether the merge is restricted
        private readonly Dictionary<string, bool> _conditionalRestrictedMerges;

        public TableLayoutBuilder(LayoutContext2 layout, ITable table, Func<int, bool> pageIsEmpty)
        {
            _layout = layout;
            _table = table;
            _rowGroup = new TableGroupAdapter(table);
            _pageIsEmpty = pageIsEmpty;
            // Any RepeatBlankRows value other than its default counts as enabled.
            var hasBlankRows = table is IRenderedTable renderedTable && renderedTable.RepeatBlankRows != default;
            // Blank-row filling applies only in fixed-page layout and never in galley mode.
            // LayoutGroup uses this flag to decide whether filler rows are added.
            _outputBlankRows = layout.IsFpl && hasBlankRows && !layout.GalleyMode;
            _isFillerLayout = layout.IsFillerLayout;

            var ptable = table as PageTable;
            if (ptable != null && ptable.Definition.Details != null)
            {
                // Only detail cells are scanned. Each qualifying cell must hold at least one
                // report item, and the first items' names must differ even after upper-casing,
                // because ToDictionary rejects duplicate keys.
                _conditionalRestrictedMerges = ptable.Definition.Details.TableRows
                    .SelectMany(r => r.TableCells)
                    .Where(c => c.AutoMergeMode != default(MergePolicy))
                    .ToDictionary(
                        c => c.ReportItems.FirstOrDefault().Name.ToUpperInvariant(),
                        c => c.AutoMergeMode == MergePolicy.Restricted);
            }
            else
                _conditionalRestrictedMerges = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Height of the header rows that repeat on each new page, passed to ComposeLayout for
        /// every cell. The width is always zero. For example, two repeating header rows of 20 and
        /// 30 units give (0, 50); a header that does not repeat gives (0, 0).
        /// </summary>
        private Size<int> HeaderSize
        {
            get
            {
                var height = 0;
                if (_table.Header?.RepeatOnNewPage == true)
                    height = _table.Header?.Sum(row => row.Height.ToLayoutUnits()) ?? 0;
                return new Size<int>(0, height);
            }
        }

        /// <summary>
        /// The result is an empty layout wrapping the table when the root group yields nothing or
        /// no column is visible. Otherwise the root rows are paired with their row sections, given
        /// column data from the computed widths and emitted as grid cells. Repeating cells are
        /// collapsed using the merge map, and page breaks inside are suppressed, with the table's
        /// PageBreakAtStart passed to that step.
        /// </summary>
        public CellContentLayout BuildLayout()
        {
            var allColumnWidths = TableColumnWidths();
            // Zero-size placeholder factory, given to GridCellsOptions for items without content
            // of their own.
            Func<object, GroupOfItems> emptyItem = item =>
                LayoutCombinators.Empty<ArrangedItem>(
                    ArrangedItem.New(new ReportItemAdapter(item as IReportItem), 0, 0, Arrangement2.None));
            var init = LayoutGroup(_rowGroup);
            if (init == null || allColumnWidths.Count() == 0)
                return CreateEmptyLayout(_table);

            var options = LayoutExtensions3.GridCellsOptions.New<ILayoutItem>(_layout, emptyItem);
            return LayoutCombinators.SuppressPageBreaks(
                LayoutCombinators.Select(
                    LayoutCombinators.Select(init, contents => new
                    {
                        gridRows = contents,
                        reportSections = GridLayoutHelpers.CollectionRowSections(contents)
                    }),
                    contents => LayoutExtensions3.GridCells<ILayoutItem, ILayoutItem>(
                        GridLayoutHelpers.FillColumnData<ILayoutItem>(contents.gridRows, allColumnWidths, false),
                        options,
                        LayoutExtensions3.CollapseRepeatingCells<ILayoutItem, ILayoutItem>(
                            (colIndex, omitColumns) => new GridLayout2(
                                _table, colIndex, contents.gridRows.Size, omitColumns,
                                GridLayoutHelpers.CollectRowHeights(contents.gridRows), contents.reportSections),
                            _conditionalRestrictedMerges))),
                _table.PageBreakAtStart);
        }

        /// <summary>
        /// Leftover width is the table width minus the sum of visible column widths. Every column
        /// with a non-default AutoWidth gets a share of it, sized against the total width of the
        /// Proportional columns. Example: table 1000 with visible columns 200, 300 and 300, the
        /// last two Proportional, gives free space 200 and an occupied total of 600, so the widths
        /// become 200, 400 and 400.
        /// </summary>
        private int[] TableColumnWidths()
        {
            var freeSpace = _table.Width.ToLayoutUnits() -
                            _table.Columns.VisibilityFilter(false)
                                  .Select(col => col.Width.ToLayoutUnits()).ToArray().Sum();
            var occupiedByAutoWidthColumns =
                _table.Columns.VisibilityFilter(false)
                      .Where(column => column.AutoWidth == AutoWidth.Proportional)
                      .Select(col => col.Width.ToLayoutUnits()).ToArray().Sum();

            return _table.Columns.VisibilityFilter(false)
                         .Select(column =>
                         {
                             var width = column.Width.ToLayoutUnits();
                             if (column.AutoWidth == default(AutoWidth))
                                 return width;
                             // The cast truncates each share, so the widened columns can sum to
                             // slightly less than the table width. A negative free space narrows
                             // them instead.
                             return width + (int) (freeSpace * ((float) width / occupiedByAutoWidthColumns));
                         }).ToArray();
        }

        /// <summary>
        /// Stacks row layouts vertically into one column. The column is tagged with item, which is
        /// null unless a table or a new section must be marked.
        /// </summary>
        private static TableRowsLayout StackColumn(LazyList<TableRowsLayout> columns, object item = null) =>
            LayoutCombinators.Stack<TableGridCell, TableGridCell>(columns,
                (height, results) => GridLayoutHelpers.MakeCol<GroupOfItems>(height, results, item));

        /// <summary>
        /// Page-break settings are read from the first group only and applied around the whole
        /// list. Groups are filtered with the IncludeCollapsibleRows flag, groups whose layout is
        /// null are dropped, and groups marked KeepTogether are wrapped.
        /// </summary>
        private LazyList<TableRowsLayout> LayoutSubGroups(IItemCollection<ITableGroup> groups)
        {
            var first = groups?.FirstOrDefault();
            var pageBreakLocation = first?.PageBreak ?? PageBreakLocation.None;
            var endSection = first?.EndSection ?? EndSection.None;
            return LayoutCombinators.ApplyPageBreak<TableGridCell>(
                LazyListExtensions.ToLazyList(
                    groups.VisibilityFilter(_layout.IncludeCollapsibleRows)
                          .Select(subgroup => new { subgroup, g = LayoutGroup(subgroup) })
                          .Where(x => x.g != null)
                          .Select(x => x.subgroup.KeepTogether ? KeepTogether(x.g) : x.g)),
                pageBreakLocation, endSection);
        }

        /// <summary>
        /// Reads the flag through whichever interface the group implements, checking the table
        /// interface first. A null group, or one implementing neither interface, yields false.
        /// </summary>
        private bool PreventOrphanedHeader(ITableGroup group)
        {
            if (group == null)
                return false;
            if (group is IRenderedTable table)
                return table.PreventOrphanedHeader;
            return group is IRenderedTableGroup renderedGroup && renderedGroup.PreventOrphanedHeader;
        }

        /// <summary>
        /// Lays out one group recursively. A leaf group's body is its details, and any other
        /// group's body is its subgroups. Returns null when header, body and footer are all
        /// missing, so callers skip the group. The root level is tagged with the table, and only
        /// real groups register bookmarks.
        /// </summary>
        private TableRowsLayout LayoutGroup(ITableGroup group)
        {
            // A DataElementName containing "_para_" selects a non-zero parallelism degree for the
            // group combinator; any other name, or null, gives 0.
            var parallelism = (group.DataElementName ?? "").Contains("_para_") ? 8 : 0;
            var noSubgroups = group.SubGroups.Count == 0;
            var tableGroup = group as TableGroupAdapter;
            // Filler rows are only ever considered at the table's root level.
            var collapsibleRow = _outputBlankRows && tableGroup != null;
            var parts = noSubgroups ? LayoutDetails(group.Details) : LayoutSubGroups(group.SubGroups);
            var header = LayoutHeaderFooter(group.Header);
            var footer = LayoutHeaderFooter(group.Footer);
            // Filler layouts, and groups whose part list is empty, get no body.
            var body = _isFillerLayout || LazyListExtensions.IsEmpty(parts) ? null : StackColumn(parts);
            if (header == null && body == null && footer == null)
                return null;

            var options = new GroupOptions
            {
                RepeatHeader = group.Header?.RepeatOnNewPage ?? false,
                RepeatFooter = group.Footer?.RepeatOnNewPage ?? false,
                PreventOrphanedFooter = group.PreventOrphanedFooter,
                PreventOrphanedHeader = PreventOrphanedHeader(group),
                ParallelismDegree = parallelism,
                PreventOrphanStepback = 5,
                PrintFooterAtBottom = _layout.IsFpl && IsPrintFooterAtBottom(group),
                OptimismEnabled =
                    tableGroup == null
                    || !string.IsNullOrEmpty(tableGroup.Table.OverflowName)
                    || !_layout.IsFpl
                    || tableGroup.SubGroups.FirstOrDefault(subgroup =>
                        subgroup.PageBreak == PageBreakLocation.Start ||
                        subgroup.PageBreak == PageBreakLocation.StartAndEnd) != null
            };

            Func<TableBlockResult, TableBlockResult, TableBlockResult, object> itemFn;
            // Outside blank-row mode no item is attached. In blank-row mode the three section
            // results are kept as PageSections, so the filler can later rebuild the column and
            // insert blank rows before the footer.
            if (!collapsibleRow || body != null || header != null)
            {
                if (!collapsibleRow)
                    itemFn = (h, b, f) => null;
                else
                    itemFn = (h, b, f) => new PageSections(h, b, f);
            }
            else
                itemFn = (h, b, f) => new PageSections(null, b, h);

            // Whichever section results exist are concatenated, in header, body, footer order,
            // into one column carrying the item chosen above.
            var rows = LayoutCombinators.Group<TableGridCell>(
                header,
                body,
                footer,
                GroupFill(group),
                options,
                (height, h, b, f) => GridLayoutHelpers.MakeCol<GroupOfItems>(height,
                    LazyListExtensions.ConsOrNil<TableBlockResult>(h)
                    | LazyListExtensions.ConsOrNil<TableBlockResult>(b)
                    | LazyListExtensions.ConsOrNil<TableBlockResult>(f),
                    itemFn(h, b, f)));

            // Skipped when the footer prints at page bottom. That case is handled through
            // GroupOptions.PrintFooterAtBottom.
            if (collapsibleRow && !options.PrintFooterAtBottom)
                rows = FillSpaceForRowWithAdditionalFooter(group, options, header, footer, rows);

            // The root adapter is tagged with the table. A real group is tagged with itself only
            // when it starts a new section.
            var sectionItem = tableGroup != null ? (object) tableGroup.Table : group.NewSection ? group : null;
            if (sectionItem != null)
                rows = StackColumn(LazyListExtensions.Cons(rows), sectionItem);

            // The cast requires every non-root group to implement IDocumentMapItem.
            if (tableGroup == null)
                _layout.RegisterBookmark((IDocumentMapItem) group);

            return rows;
        }

        /// <summary>
        /// Wraps rows so that leftover page space is filled with blank rows from GroupFill. Three
        /// fillers are built: the plain blank rows; optionsFill, which adds the repeated header and
        /// footer when either repeats; and rowFill, which always ends with the group's footer. The
        /// combine step rebuilds each column from the PageSections recorded by LayoutGroup, placing
        /// the filler rows between body and footer.
        /// </summary>
        private TableRowsLayout FillSpaceForRowWithAdditionalFooter(
            ITableGroup row,
            GroupOptions groupOptions,
            TableRowsLayout header,
            TableRowsLayout footer,
            TableRowsLayout rows)
        {
            var emptyGroup = GroupFill(row);
            var optionsFill = emptyGroup;

            if (groupOptions.RepeatHeader || groupOptions.RepeatFooter)
            {
                optionsFill = LayoutCombinators.Group<TableGridCell>(
                    groupOptions.RepeatHeader ? header : null,
                    emptyGroup,
                    groupOptions.RepeatFooter ? footer : null,
                    null,
                    new GroupOptions {RepeatHeader = groupOptions.RepeatHeader, RepeatFooter = groupOptions.RepeatFooter},
                    CombineSections);
            }

            // When the footer does not repeat, this filler still appends the group's footer once,
            // flagged as repeating. When the footer does repeat, optionsFill already carries it.
            var rowFill = !groupOptions.RepeatFooter
                            ? LayoutCombinators.Group<TableGridCell>(
                                groupOptions.RepeatHeader ? header : null,
                                emptyGroup,
                                footer,
                                null,
                                new GroupOptions
                                {
                                    RepeatHeader = groupOptions.RepeatHeader,
                                    RepeatFooter = true
                                },
                                CombineSections)
                            : optionsFill;

            // FillSpace receives 0 as its start value, the page-empty test, and the three fillers
            // built above.
            rows = LayoutCombinators.FillSpace<TableGridCell, TableGridCell, TableGridCell>(
                rows, 0, _pageIsEmpty, emptyGroup, optionsFill, rowFill,
                (height, acc, reps) =>
                {
                    var sections = acc?.Item as PageSections;
                    // When the footer does not repeat and the page already holds content, the
                    // recorded footer is swapped for blank rows laid out at the footer's size, so
                    // its space stays filled with blank rows.
                    var footerLayout = !groupOptions.RepeatFooter &&
                                       (!_pageIsEmpty(0) && sections != null && sections.Footer != null)
                                            ? emptyGroup.Invoke(sections.Footer.Size)
                                            : null;
                    var cells = sections != null
                                    ? LazyListExtensions.ConsOrNil<TableGridCell>(sections.Header)
                                      | LazyListExtensions.ConsOrNil<TableGridCell>(sections.Body)
                                      | LazyListExtensions.ConsOrNil<TableGridCell>(reps)
                                      | (footerLayout != null
                                          ? LazyListExtensions.ConsOrNil<TableGridCell>(footerLayout.Body)
                                          : LazyListExtensions.ConsOrNil<TableGridCell>(sections.Footer))
                                    : LazyListExtensions.ConsOrNil<TableGridCell>(acc)
                                      | LazyListExtensions.ConsOrNil<TableGridCell>(reps);
                    return GridLayoutHelpers.MakeCol<GroupOfItems>(height, cells, null);
                });
            return rows;
        }

        /// <summary>
        /// Joins the bodies of whichever of the three results are non-null into one untagged
        /// column. Used as the combine step of the filler groups.
        /// </summary>
        private static TableGridCell CombineSections(int height, TableBlockResult header, TableBlockResult body,
            TableBlockResult footer) =>
            GridLayoutHelpers.MakeCol<GroupOfItems>(height,
                (header != null ? LazyListExtensions.ConsOrNil<TableGridCell>(header.Body) : null)
                | (body != null ? LazyListExtensions.ConsOrNil<TableGridCell>(body.Body) : null)
                | (footer != null ? LazyListExtensions.ConsOrNil<TableGridCell>(footer.Body) : null),
                null);

        /// <summary>
        /// Replicates blank rows until a requested height is filled. The row factory comes from
        /// CreateFillRows and is created once, on first use. For tables that are not page tables it
        /// is null, so each generated row becomes a zero layout in LayoutRow.
        /// </summary>
        private TableRowsLayout GroupFill(ITableGroup tg)
        {
            var rowsGenerator = new Lazy<Func<int, ITableRow>>(() =>
                (_table as PageTable)?.CreateFillRows(tg));
            return LayoutCombinators.Replicate<TableGridCell, TableGridCell>(
                height => LayoutRow(rowsGenerator.Value?.Invoke(height)),
                (height, cells) => GridLayoutHelpers.MakeCol<GroupOfItems>(height, cells, null),
                true);
        }

        /// <summary>
        /// True at the root level if any group definition prints its footer at bottom, and true for
        /// a group component whose own footer does. Otherwise the answer is inherited from the
        /// first subgroup, but only when the group prevents orphaned footers and has subgroups.
        /// </summary>
        private static bool IsPrintFooterAtBottom(ITableGroup row)
        {
            if (row is TableGroupAdapter collectionRow &&
                collectionRow.Table is PageTable ptable &&
                ptable.Definition.TableGroups.Any(x => x.Footer.PrintAtBottom))
                return true;
            if (row is TableGroupComponent section)
            {
                if (section.Definition.Footer.PrintAtBottom)
                    return true;
            }

            return row.PreventOrphanedFooter && row.SubGroups.Count > 0 &&
                   IsPrintFooterAtBottom(row.SubGroups.FirstOrDefault());
        }

        /// <summary>
        /// Each filtered detail is laid out by LayoutDetailRow, and nulls are dropped. The first
        /// detail's page-break settings apply to the list. When the table limits details per page,
        /// a break is inserted after each block of that many details.
        /// </summary>
        private LazyList<TableRowsLayout> LayoutDetails(IItemCollection<ITableDetail> details)
        {
            var first = details?.FirstOrDefault();
            var pageBreakLocation = first?.PageBreak ?? PageBreakLocation.None;
            var endSection = first?.EndSection ?? EndSection.None;
            var columns = LayoutCombinators.ApplyPageBreak<TableGridCell>(
                LazyListExtensions.ToLazyList(
                    details.VisibilityFilter(_layout.IncludeCollapsibleRows)
                           .Select(detail => new { detail, r = LayoutDetailRow(detail) })
                           .Where(x => x.r != null)
                           .Select(x => x.r)),
                pageBreakLocation, endSection);
            if (_table is IRenderedTable renderedTable && renderedTable.MaxDetailsPerPage > 0)
                columns = SplitDetailColumnWithPageBreak(columns, renderedTable.MaxDetailsPerPage);
            columns = LayoutCombinators.ApplyPageBreak<TableGridCell>(columns, pageBreakLocation, endSection);
            return columns;
        }

        private LazyList<TableRowsLayout> SplitDetailColumnWithPageBreak(
            LazyList<TableRowsLayout> columns, int everyCount)
        {
            // The index i is zero-based, so with everyCount 3 breaks follow the 3rd and 6th items.
            // The last item gets no break because its next is null.
            return LazyListExtensions.SelectWithNext<TableRowsLayout, TableRowsLayout>(columns,
                (lazy, next, i) => next != null && (i + 1) % everyCount == 0
                    ? LayoutCombinators.PageBreakAfter<TableGridCell>(lazy, EndSection.PageBreak)
                    : lazy);
        }

        /// <summary>
        /// Returns null when the table has no columns or the detail has no rows, and registers the
        /// detail's first row as a bookmark.
        /// </summary>
        private TableRowsLayout LayoutDetailRow(ITableDetail detailRow)
        {
            if (_table.Columns.Count == 0 ||
                !detailRow.Rows.Any())
                return null;
            var parts = LayoutRows(detailRow.Rows);

            if (LazyListExtensions.IsEmpty(parts))
                return null;

            var last = parts.Tail == null;
            var sectionForCell = detailRow.NewSection ? detailRow : null;
            // A single part without a new section is returned as is. Otherwise the parts are
            // stacked, tagged with the detail when it starts a new section.
            var rows = last && sectionForCell == null ? parts.Head : StackColumn(parts, sectionForCell);

            if (detailRow.KeepTogether)
                rows = KeepTogether(rows);

            if (detailRow.Rows.Count > 0)
                _layout.RegisterBookmark((IDocumentMapItem) detailRow.Rows.First());
            return rows;
        }

        /// <summary>
        /// Header and footer rows are always wrapped with KeepTogether, which has no effect in
        /// galley mode. Returns null when there are no rows.
        /// </summary>
        private TableRowsLayout LayoutHeaderFooter(IEnumerable<ITableRow> rows)
        {
            var parts = LayoutRows(rows.ToItemCollection());
            if (!LazyListExtensions.IsEmpty(parts))
                return KeepTogether(StackColumn(parts));
            return null;
        }

        /// <summary>
        /// Galley mode has no pages, so the group is returned unchanged. Otherwise the combinator
        /// is given the section height and reads each result's Body.
        /// </summary>
        private TableRowsLayout KeepTogether(TableRowsLayout group)
        {
            return _layout.GalleyMode
                    ? group
                    : LayoutCombinators.KeepTogether<TableGridCell, TableGridCell>(
                        group, _layout.SectionHeight, g => g.Body);
        }

        /// <summary>
        /// Lays out one row as a grid row; in the shown code it is used for filler rows. A null row
        /// gives a zero layout. Rows shrink only when CanShrink is set and the table is not inside
        /// another cell.
        /// </summary>
        private TableRowsLayout LayoutRow(ITableRow row)
        {
            if (row == null)
            {
                return LayoutCombinators.Zero<TableGridCell>();
            }

            var rowCanShrink = !_layout.InsideCell && row.CanShrink;
            var height = row.Height.ToLayoutUnits();
            var contentLayouts = LazyListExtensions.ToLazyList(
                from td in WithColumnIndexes(row)
                let startColumn = td.Key
                let cell = td.Value
                let span = cell.ColSpan == 1
                    ? !_table.Columns[startColumn].Hidden ? 1 : 0
                    : _table.Columns.Skip(startColumn).Take(cell.ColSpan).VisibilityFilter(false).Count()
                where span > 0
                let cellImpl = cell as TableCellComponent
                let reportItem = cellImpl != null ? cellImpl.ReportItem : cell.ReportItems.First()
                let contentLayout = ItemLayouts.ComposeLayout(_layout.InCell(), reportItem,
                    CellWidth(cell, startColumn), height, HeaderSize)
                select GridLayoutHelpers.InCell<GroupOfItems>(reportItem, contentLayout, span, height,
                    CreateEmptyLayout, false, rowCanShrink));

            return GridLayoutHelpers.GridRow2<GroupOfItems>(contentLayouts, CreateEmptyLayout, null);
        }

        /// <summary>
        /// A cell's start column is the sum of the ColSpans before it in the row. For example,
        /// spans 1, 2, 1 give starts 0, 1 and 3. Columns held by row spans from earlier rows are
        /// not considered here.
        /// </summary>
        private IEnumerable<KeyValuePair<int, ITableCell>> WithColumnIndexes(ITableRow row)
        {
            var idx = 0;
            foreach (var cell in row.Cells)
            {
                yield return new KeyValuePair<int, ITableCell>(idx, cell);
                idx += cell.ColSpan;
            }
        }

        /// <summary>
        /// We must use table's column widths to calculate cell's width. Hidden columns add no width.
        /// </summary>
        private int CellWidth(ITableCell cell, int startColumn)
        {
            // Widths are summed as float twips and truncated once at the end. For example, columns
            // of 100.5 and 200.7 twips give 301.
            var table = _table;
            var startIdx = startColumn;
            var endIdx = startIdx + cell.ColSpan;
            var width = 0f;
            for (var idx = startIdx; idx < endIdx; idx++)
            {
                var col = table.Columns[idx];
                width += col.Hidden ? 0 : col.Width.ToTwips();
            }

            return (int) width;
        }

        /// <summary>
        /// Wraps a zero-size placeholder twice to match the cell content shape. An item that is not
        /// an IReportItem becomes an adapter over null.
        /// </summary>
        private static CellContentLayout CreateEmptyLayout(object item) =>
            LayoutCombinators.Empty<ILayoutGroup<ArrangedItem>>(
                LayoutCombinators.Empty<ArrangedItem>(
                    ArrangedItem.New(new ReportItemAdapter(item as IReportItem), 0, 0, Arrangement2.None)));

        /// <summary>
        /// Returns null when there are no rows or no row has a positive height. Otherwise it
        /// returns a one-element list holding the whole block as grid cells.
        /// </summary>
        private LazyList<TableRowsLayout> LayoutRows(IItemCollection<ITableRow> rows)
        {
            if (rows == null || !rows.Any())
                return null;
            // Hidden rows count as height 0. Both hidden rows and visible rows of zero height are
            // then dropped from the grid.
            var rowHeights = rows.Select(row => row.Hidden ? 0 : row.Height.ToLayoutUnits()).ToItemCollection();
            var gridRows = BuildGridRows(rows, rowHeights);
            if (gridRows.Count == 0)
                return null;

            // BuildGridRows keeps only rows with positive height, in order, so zipping with the
            // positive heights pairs each grid row with its own height.
            var stripes = gridRows.Zip(rowHeights.Where(height => height > 0),
                (cells, height) => new LayoutExtensions3.Stripe<GroupOfItems>(cells, height));
            var options = LayoutExtensions3.GridCellsOptions.New<GroupOfItems>(_layout, CreateEmptyLayout);
            if (stripes != null && stripes.Count() != 0)
                return LazyListExtensions.Cons(
                    LayoutExtensions3.GridCells<GroupOfItems, TableGridCell>(
                        LazyListExtensions.ToLazyList(stripes),
                        options,
                        (rowIndex, results) => GridLayoutHelpers.InHeader<ILayoutItem>(results, _table.Columns.Count)));
            return null;
        }

        /// <summary>
        /// Places each cell in a rows-by-columns grid at its true column, found by RowSpanTracker.
        /// The cell's content goes at its first visible row, and the rows it spans below get
        /// continuation cells with no layout and row span 1. Only rows with positive height are
        /// returned, with empty slots removed.
        /// </summary>
        private List<List<LayoutExtensions3.Cell<GroupOfItems>>> BuildGridRows(
            IItemCollection<ITableRow> rows, IItemCollection<int> rowHeights)
        {
            var result = new List<List<LayoutExtensions3.Cell<GroupOfItems>>>();
            if (rows != null)
            {
                var grid = new LayoutExtensions3.Cell<GroupOfItems>[rowHeights.Count][];
                for (var i = 0; i < rowHeights.Count; i++)
                    grid[i] = new LayoutExtensions3.Cell<GroupOfItems>[_table.Columns.Count];

                var rowSpans = new RowSpanTracker(_table.Columns.Count);
                foreach (var indexedRow in GrapeCity.Enterprise.Data.Expressions.Tools.EnumerableExtensions.AsIndexed(rows))
                {
                    var columnIndex = 0;
                    foreach (var cell in indexedRow.Item.Cells)
                    {
                        // Moves columnIndex past columns still held by cells spanning down from
                        // earlier rows, and records this cell if it spans rows.
                        columnIndex = rowSpans.GetColumnIndex(columnIndex, cell.RowSpan, cell.ColSpan);
                        var width = CellWidth(cell, columnIndex);
                        // The height covers every row the cell spans, with hidden rows adding 0.
                        var height = SpannedHeight(rowHeights, indexedRow.Index, cell.RowSpan);
                        var reportItem = cell is TableCellComponent cellImpl
                            ? cellImpl.ReportItem
                            : cell.ReportItems.First();
                        var colSpan = cell.ColSpan == 1
                            ? !_table.Columns[columnIndex].Hidden ? 1 : 0
                            : _table.Columns.Skip(columnIndex).Take(cell.ColSpan).VisibilityFilter(false).Count();
                        // Counts the visible rows the cell spans. For example, RowSpan 3 where the
                        // middle row is hidden gives 2. A non-spanning cell on a hidden row gives
                        // 0 and is skipped.
                        var rowSpan = cell.RowSpan == 1
                            ? !indexedRow.Item.Hidden ? 1 : 0
                            : rows.Skip(indexedRow.Index).Take(cell.RowSpan).VisibilityFilter(false).Count();

                        if (colSpan > 0 && rowSpan > 0)
                        {
                            // a cell on a hidden row is moved down to the first visible row it spans
                            var hiddenRows = 0;
                            if (indexedRow.Item.Hidden && cell.RowSpan > 1)
                            {
                                // Counts hidden rows from the cell's own row downward until the
                                // first visible one. For example, RowSpan 3 starting on a hidden
                                // row followed by a visible row gives hiddenRows 1.
                                for (var idx = indexedRow.Index; idx < indexedRow.Index + cell.RowSpan; idx++)
                                {
                                    if (!rows[idx].Hidden)
                                        break;
                                    hiddenRows++;
                                }
                            }

                            var contentLayout = ItemLayouts.ComposeLayout(_layout.InCell(), reportItem, width, height,
                                HeaderSize);
                            grid[indexedRow.Index + hiddenRows][columnIndex] = new LayoutExtensions3.Cell<GroupOfItems>(
                                contentLayout, reportItem, colSpan, rowSpan, Arrangement.Both, Arrangement.None, false);
                            // Continuation cells mark the spanned slots below as occupied, so
                            // later grid code treats them as covered by this cell.
                            for (var idx = 1 + hiddenRows; idx < cell.RowSpan; idx++)
                            {
                                grid[indexedRow.Index + idx][columnIndex] = new LayoutExtensions3.Cell<GroupOfItems>(
                                    null, reportItem, colSpan, 1, Arrangement.Both, Arrangement.None, false);
                            }
                        }

                        // Advances by the declared ColSpan even for skipped cells, which keeps
                        // later cells at their real columns.
                        columnIndex += cell.ColSpan;
                    }

                    // When a row's cells stop short of the last column, the remaining columns are
                    // taken as held by spanning cells, and their counts are still aged by one row.
                    if (columnIndex != _table.Columns.Count)
                        rowSpans.ReduceRowSpan(columnIndex);
                }

                for (var i = 0; i < rowHeights.Count; i++)
                {
                    // Rows of zero height are dropped here, which is the grid-row order the Zip in
                    // LayoutRows depends on.
                    if (rowHeights[i] > 0)
                        result.Add(grid[i].Where(cell => !cell.IsEmpty).ToList());
                }
            }

            return result;
        }

        /// <summary>
        /// Sums the heights of rowSpan rows starting at startRow. For example, heights 20, 0, 30
        /// with span 3 give 50. The span must stay within rowHeights.
        /// </summary>
        private static int SpannedHeight(IItemCollection<int> rowHeights, int startRow, int rowSpan)
        {
            var height = 0;
            for (var i = 0; i < rowSpan; i++)
                height += rowHeights[i + startRow];
            return height;
        }

        /// <summary>
        /// Presents the whole table as one enclosing group. Subgroups, header, footer, details,
        /// names and orphan and section flags forward to the table. Toggle, label, page break, end
        /// section and keep-together report fixed neutral values, so the root level is never hidden
        /// or broken.
        /// </summary>
        private sealed class TableGroupAdapter : IRenderedTableGroup, ITableGroup, IToggleReceiver, IDocumentMapItem,
            ISectionRegion
        {
            private readonly ITable _table;

            public TableGroupAdapter(ITable table)
            {
                _table = table;
            }

            #region IRenderedTableGroup implementation

            public string ToggleItem => string.Empty;

            public bool Hidden => false;

            public ITable Table => _table;

            public IItemCollection<ITableGroup> SubGroups => _table.TableGroups;

            public ITableHeaderFooterRows Header => _table.Header;

            public ITableHeaderFooterRows Footer => _table.Footer;

            public IItemCollection<ITableDetail> Details => _table.Details;

            public string DataCollectionName => string.Empty;

            public string DataElementName => _table.DataElementName;

            public PageBreakLocation PageBreak => PageBreakLocation.None;

            public EndSection EndSection => EndSection.None;

            public string Label => string.Empty;

            public DataElementOutput DetailDataElementOutput => DataElementOutput.Output;

            public string DetailDataCollectionName => string.Empty;

            public string DetailDataElementName => string.Empty;

            public bool KeepTogether => false;

            public bool NewSection => _table.NewSection;

            public bool PreventOrphanedFooter => _table.PreventOrphanedFooter;

            /// <summary>
            /// Tables that are not IRenderedTable report false.
            /// </summary>
            public bool PreventOrphanedHeader => (_table as IRenderedTable)?.PreventOrphanedHeader ?? false;

            #endregion
        }

        /// <summary>
        /// Tracks, per column, how many rows a row-spanning cell still holds and how many columns
        /// it covers. The arrays are allocated only when the first spanning cell or a short row
        /// appears.
        /// </summary>
        private class RowSpanTracker
        {
            private readonly int _columnCount;
            private int[] _remainingRows;
            private int[] _colSpans;

            public RowSpanTracker(int columnCount)
            {
                _columnCount = columnCount;
            }

            private void Initialize()
            {
                _remainingRows = new int[_columnCount];
                _colSpans = new int[_columnCount];
            }

            /// <summary>
            /// Example: a cell with RowSpan 2 and ColSpan 1 at column 0 records remaining 2. On the
            /// next row, a lookup at column 0 finds 2 &gt; 1, lowers it to 1 and moves to column 1.
            /// Once a count is at 1, the column is free again.
            /// </summary>
            public int GetColumnIndex(int column, int rowSpan, int colSpan)
            {
                if (_remainingRows == null)
                {
                    // Before any spanning cell is seen there is nothing to skip, so the column is
                    // returned unchanged.
                    if (rowSpan <= 1)
                        return column;
                    Initialize();
                }

                // skip columns still occupied by cells spanning down from previous rows
                while (_remainingRows[column] > 1)
                {
                    _remainingRows[column]--;
                    column += _colSpans[column];
                }

                if (rowSpan > 1)
                {
                    _colSpans[column] = colSpan;
                    _remainingRows[column] = rowSpan;
                }

                return column;
            }

            /// <summary>
            /// Lowers the counts of every column from startColumn on that this row's cells did not
            /// reach. Counts can drop below 1, which still fails the skip test in GetColumnIndex.
            /// </summary>
            public void ReduceRowSpan(int startColumn)
            {
                if (_remainingRows == null)
                    Initialize();
                for (var idx = startColumn; idx < _remainingRows.Length; idx++)
                    _remainingRows[idx]--;
            }
        }
    }
}
