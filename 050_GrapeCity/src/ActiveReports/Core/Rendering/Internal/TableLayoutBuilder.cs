/*
 * Builds the paginated layout of a table report item by turning its header, footer, group and
 * detail rows into lazily built segment factories that the layout combinators split across pages.
 * BuildLayout first works out the visible column widths, then wraps the table itself in a
 * GroupAdapter and walks the group tree recursively. Each group joins its header, its body
 * (subgroups or details) and its footer under GroupOptions, with keep-together, page breaks and
 * orphan control applied. Rows become grid cells through fillRows and fillCells, where
 * ColumnSpanTracker moves cells aside for row spans started in earlier rows. When blank-row
 * repetition applies, a FillSpace stage puts generated filler details into free page space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Layout;
using AutoWidth = GrapeCity.ActiveReports.PageReportModel.AutoWidth;
using MergePolicy = GrapeCity.ActiveReports.PageReportModel.MergePolicy;
using TableComponent = GrapeCity.ActiveReports.Rendering.Components.Table.Table;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class TableLayoutBuilder
	{
		private readonly LayoutContext2 context;
		private readonly ITable table;
		/// <summary>
		/// The table wrapped as a root group, so the table-level header, footer and groups go
		/// through the same fillGroup path as any nested group.
		/// </summary>
		private readonly ITableGroup detailGroup;
		private readonly Func<int, bool> isLastChunk;
		/// <summary>
		/// True only in fixed page layout outside galley mode, for a data region whose
		/// RepeatBlankRows is nonzero; fillGroup enables filler-row rewinding only when this is
		/// set.
		/// </summary>
		private readonly bool blankRowLayoutOptimizationEnabled;
		/// <summary>
		/// When set, fillGroup drops each group's body container, which leaves the header, the
		/// footer and the repeating fill rows.
		/// </summary>
		private readonly bool _useOldRowsFilling;
		/// <summary>
		/// Keyed by the upper-cased name of a detail cell's first report item; the value is true
		/// for BlankRows merging. Cells with MergePolicy.None are left out.
		/// </summary>
		private readonly Dictionary<string, bool> mergeableDetailCells;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableLayoutBuilder"/> class.
        /// </summary>
        /// <param name="context">Layout context</param>
        /// <param name="table">Table</param>
        /// <param name="isLastChunk">Function to determine a last chunk on the current page.</param>
        public TableLayoutBuilder(LayoutContext2 context, ITable table, Func<int, bool> isLastChunk)
        {
            this.context = context;
            this.table = table;
            this.detailGroup = new GroupAdapter(table);
            this.isLastChunk = isLastChunk;
            // For example, a data region in fixed page layout with RepeatBlankRows 0 gets false
            // here, and so does any table in galley mode.
            this.blankRowLayoutOptimizationEnabled = context.IsFpl
                                                     && table is ITableDataRegion dataRegion && dataRegion.RepeatBlankRows != 0
                                                     && !context.GalleyMode;
            this._useOldRowsFilling = context.IsFillerLayout;
            // ToDictionary throws on a duplicate key, so two merge-enabled detail cells whose
            // first items have the same name regardless of case cannot both be registered. A cell
            // holding an item named "txtName" with BlankRows becomes "TXTNAME" → true.
            this.mergeableDetailCells = table is TableComponent tableItem && tableItem.Definition.Details != null
                ? tableItem.Definition.Details.TableRows.SelectMany(r => r.TableCells).Where(tc => tc.AutoMergeMode != MergePolicy.None).ToDictionary(tc => tc.ReportItems.FirstOrDefault().Name.ToUpperInvariant(), tc => tc.AutoMergeMode == MergePolicy.BlankRows)
                : new Dictionary<string, bool>();
        }

        /// <summary>
        /// Recomputed on each access. The width is always 0. The height is the sum of the header
        /// row heights in layout units, only when the table header repeats on new pages; for
        /// example, rows of 100 and 150 give (0, 250). It is passed to every cell's ComposeLayout.
        /// </summary>
        private Size<int> _headerFooterRowsSize => new Size<int>(0,
                                                   (table.Header?.RepeatOnNewPage ?? false)
                                                   ? table.Header?.Sum(r => UnitConverter.ToLayoutUnits(r.Height)) ?? 0
                                                   : 0);

		/// <summary>
        /// Builds the layout of the table: its groups, headers, details and footers laid out as columns and rows.
        /// </summary>
        /// <returns>The produced layout.</returns>
        public SegmentFactory<SegmentFactory<ILayoutItem>> BuildLayout()
		{
			// Widths come only from visible columns; an empty result sends the table to the
			// alternative-text placeholder below.
			int[] allColumnWidths = this.calculateColumnWidths();
			// Renders any item as one arranged item at the origin with no arrangement; the grid
			// cell options use it for the top-level grid.
			Func<object, SegmentFactory<ILayoutItem>> render = item =>
				LayoutCombinators.Empty<ArrangedItem>(ArrangedItem.New(new ReportItedalteVik(item as IReportItem), 0, 0, Arrangement2.None));
			// Null here means the table has no header, body or footer left after filtering.
			var groups = this.fillGroup(this.detailGroup);
			if (groups == null || allColumnWidths.Count() == 0)
			{
				return alternativeText(this.table);
			}
			var options = LayoutHelpers.GridCellsOptions.New<ILayoutItem>(this.context, render);
			// Pairs each top-level segment's grid rows with their report sections, so that
			// StripeGrid receives both.
			var sections = LayoutCombinators.Select(groups, gridRows => new { gridRows, reportSections = GridLayoutHelper.CollectionRowSections(gridRows) });
			// Each segment is spread across the computed column widths and laid out as grid cells.
			// Runs of repeated cells are collapsed per mergeableDetailCells, and each stripe
			// becomes a StripeGrid that carries the row heights.
			var layout = LayoutCombinators.Select(sections, group =>
				LayoutHelpers.GridCells<ILayoutItem, ILayoutItem>(GridLayoutHelper.FillColumnData<ILayoutItem>(group.gridRows, allColumnWidths, false), options,
					LayoutHelpers.CollapseRepeatingCells<ILayoutItem, ILayoutItem>((index, collection) =>
						new StripeGrid(this.table, index, group.gridRows.Size, collection, GridLayoutHelper.CollectRowHeights(group.gridRows),
							group.reportSections), this.mergeableDetailCells)));
			return LayoutCombinators.SuppressPageBreaks(layout, this.table.PageBreakAtStart);
		}

		/// <summary>
        /// Calculates column widths, considering the auto width option.
        /// Distributes the free space proportionally among the auto width columns.
        /// </summary>
        /// <returns>Column widths</returns>
        private int[] calculateColumnWidths()
		{
			// Table width minus the sum of all visible column widths. It can be negative, in which
			// case auto-width columns shrink.
			int freeSpace = UnitConverter.ToLayoutUnits(this.table.Width) -
				this.table.Columns.VisibilityFilter(false).Select(value => UnitConverter.ToLayoutUnits(value.Width)).ToArray().Sum();
			// The sum counts only Proportional columns, while the mapping below grows every column
			// whose AutoWidth is not None.
			int occupiedByAutoWidthColumns = this.table.Columns.VisibilityFilter(false).Where(column => column.AutoWidth == AutoWidth.Proportional)
				.Select(value => UnitConverter.ToLayoutUnits(value.Width)).ToArray().Sum();
			return this.table.Columns.VisibilityFilter(false).Select(column =>
				{
					int columnWidth = UnitConverter.ToLayoutUnits(column.Width);
					// Example: table 1000 with visible columns 200 (None), 300 and 100
					// (Proportional). freeSpace = 400 and occupied = 400, so 300 → 300 + (int)(400
					// × 0.75) = 600 and 100 → 200. The (int) cast truncates, so the total can fall
					// a few units short of the table width.
					return column.AutoWidth == AutoWidth.None ? columnWidth : columnWidth + (int)(freeSpace * ((float)columnWidth / (float)occupiedByAutoWidthColumns));
				}).ToArray();
		}

		/// <summary>
		/// Stacks a list of segments into one column through MakeCol at each depth, tagging the
		/// column with item (a table, group or detail) when one is given.
		/// </summary>
		private static SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> Wrap(LazyList<SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>> group, object item = null) =>
			LayoutCombinators.Stack<ISpanCell<SegmentFactory<ILayoutItem>>, ISpanCell<SegmentFactory<ILayoutItem>>>(group,
				(depth, segments) => GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>(depth, segments, item));

		/// <summary>
		/// Hidden groups are filtered by the collapsible-rows setting, and groups that produce
		/// nothing are dropped. Groups marked KeepTogether are wrapped before the list is built.
		/// </summary>
		private LazyList<SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>> fillGroup(IItemCollection<ITableGroup> groups)
		{
			// Page break and end section come from the first group only and apply to the whole
			// list; an empty collection gives None for both.
			var topLevelTablePageBreak = groups?.FirstOrDefault()?.PageBreak ?? PageBreakLocation.None;
			var endPageBreak = groups?.FirstOrDefault()?.EndSection ?? EndSection.None;
			return LayoutCombinators.ApplyPageBreak(groups
				.VisibilityFilter(this.context.IncludeCollapsibleRows)
				.Select(group => new { subgroup = group, g = this.fillGroup(group) })
				.Where(fg => fg.g != null)
				.Select(fg =>
					fg.subgroup.KeepTogether
					? this.tryKeepTogether(fg.g)
					: fg.g)
				.ToLazyList(), topLevelTablePageBreak, endPageBreak);
		}

		/// <summary>
		/// Only data regions and group regions carry this flag; any other group, and null, give
		/// false.
		/// </summary>
		private bool preventOrphanedHeader(ITableGroup item)
		{
			if (item == null)
				return false;
			if (item is ITableDataRegion dataRegion)
				return dataRegion.PreventOrphanedHeader;
			return item is ITableGroupRegion groupRegion && groupRegion.PreventOrphanedHeader;
		}

        /// <summary>
        /// Body comes from the details when there are no subgroups, otherwise from recursing into
        /// the subgroup list. Returns null when header, body and footer are all empty, so callers
        /// drop the group.
        /// </summary>
        private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> fillGroup(ITableGroup g)
		{
			int parallelismDegree = (g.DataElementName ?? "").Contains("_para_") ? 8 : 0;
			bool hasNoSubGroups = g.SubGroups.Count == 0;
			var groupAdapter = g as GroupAdapter;
			var dynamicGroup = hasNoSubGroups ?
				this.fillTableDetails(g.Details) : this.fillGroup(g.SubGroups);
			var header = this.fillTableHeaderOrFooter(g.Header);
			// The header is kept together so it is never split across pages; tryKeepTogether
			// leaves it unchanged in galley mode.
			var headerContainer = header != null ? this.tryKeepTogether(header) : null;
			var footer = this.fillTableHeaderOrFooter(g.Footer);
			// The body container is null when old row filling is on or the body list is empty,
			// leaving only the header, the footer and the fill rows.
			var container = this._useOldRowsFilling || dynamicGroup.IsEmpty() ? null : Wrap(dynamicGroup, null);
			if (headerContainer is null && container is null && footer is null)
				return null;

			var groupOptions = new GroupOptions
			{
				RepeatHeader = g.Header?.RepeatOnNewPage ?? false,
				RepeatFooter = g.Footer?.RepeatOnNewPage ?? false,
				PreventOrphanedFooter = g.PreventOrphanedFooter,
				PreventOrphanedHeader = this.preventOrphanedHeader(g),
				ParallelismDegree = parallelismDegree,
				PreventOrphanStepback = 5,
				PrintFooterAtBottom = context.IsFpl && isPrintFooterAtBottomMode(g),
				OptimismEnabled = groupAdapter == null ||
				                  !string.IsNullOrEmpty(groupAdapter.Table.OverflowName) ||
				                  !context.IsFpl ||
				                  groupAdapter.SubGroups.FirstOrDefault(x => x.PageBreak == PageBreakLocation.Start || x.PageBreak == PageBreakLocation.StartAndEnd) != null
			};
			// Thread-safe lazy factory of filler details by index. It yields null for tables that
			// are not a TableComponent, and is only created once rewind checks or fill rows ask
			// for it.
			var fillDetailsGenerator = new Lazy<Func<int, ITableDetail>>(() => (this.table as TableComponent)?.CreateFillDetails(g), true);
			// Rewinding is limited to the root table group. Because of short-circuiting, the
			// generator is forced here only after the other two checks pass.
			var rewindEnabled = this.blankRowLayoutOptimizationEnabled && groupAdapter != null && fillDetailsGenerator.Value != null;
			Func<ILayoutSegment<ISpanCell<SegmentFactory<ILayoutItem>>>, ILayoutSegment<ISpanCell<SegmentFactory<ILayoutItem>>>,
				ILayoutSegment<ISpanCell<SegmentFactory<ILayoutItem>>>, object> itemFn;
			// With rewinding, PageSections records the header, body and footer segments, so
			// FillSpace can later rebuild a page with filler rows placed before the footer.
			if (!rewindEnabled)
				itemFn = (h, b, f) => null;
			else if (container != null || headerContainer != null)
				itemFn = (h, b, f) => new PageSections(h, b, f);
			else
				itemFn = (h, b, f) => new PageSections(null, b, h);
			// The fourth argument supplies repeating filler rows. The combine function conses the
			// non-null parts in order header, body, footer under a column tagged by itemFn.
			var optimizedGroup = LayoutCombinators.Group<ISpanCell<SegmentFactory<ILayoutItem>>>(headerContainer, container, footer, this.fillRepeatingRowGroup(g, fillDetailsGenerator),
				groupOptions, (depth, h, b, f) => GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>(depth,
					LazyListExtensions.ConsOrNil(h) | LazyListExtensions.ConsOrNil(b) | LazyListExtensions.ConsOrNil(f), itemFn(h, b, f)));
			// The free-space insert stage is skipped when the footer prints at the bottom, since
			// that mode positions the footer itself.
			if (rewindEnabled && !groupOptions.PrintFooterAtBottom)
				optimizedGroup = fillRepeatingRowsFreeSpaceInsert(g, groupOptions, headerContainer, footer, optimizedGroup, fillDetailsGenerator);
			// The root group is tagged with its table; other groups are tagged only when they
			// start a new section.
			object sectionItem = groupAdapter == null
				? (g.NewSection ? g : null)
				: (object)groupAdapter.Table;
			if (sectionItem != null)
				optimizedGroup = Wrap(LazyListExtensions.Cons(optimizedGroup), sectionItem);
			// Only real groups register bookmarks; the root adapter is not a document map entry of
			// its own.
			if (groupAdapter == null)
				this.context.RegisterBookmark((IDocumentMapItem)g);
			return optimizedGroup;
		}

		/// <summary>
		/// Wraps the laid-out group in a FillSpace stage that inserts filler rows, built by the
		/// same replicate factory, into the space left on a page.
		/// </summary>
		private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> fillRepeatingRowsFreeSpaceInsert(
			ITableGroup g, GroupOptions groupOptions, SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> headerContainer, SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> footer,
			SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> optimizedGroup,
			Lazy<Func<int, ITableDetail>> fillDetailsGenerator)
		{
			var fill = this.fillRepeatingRowGroup(g, fillDetailsGenerator);
			var optimizedGroupWithFooter = fill;
			// With a repeating header or footer, filler-only pages carry those too; otherwise the
			// filler stands alone.
			if (groupOptions.RepeatHeader || groupOptions.RepeatFooter)
			{
				var groupOptionsFilling = new GroupOptions { RepeatHeader = groupOptions.RepeatHeader, RepeatFooter = groupOptions.RepeatFooter };
				optimizedGroupWithFooter = LayoutCombinators.Group<ISpanCell<SegmentFactory<ILayoutItem>>>(groupOptions.RepeatHeader ? headerContainer : null, fill, groupOptions.RepeatFooter ? footer : null, null, groupOptionsFilling,
					(depth, h, b, f) => GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>(depth,
						(h != null ? LazyListExtensions.ConsOrNil(h.Body) : null) |
						(b != null ? LazyListExtensions.ConsOrNil(b.Body) : null) |
						(f != null ? LazyListExtensions.ConsOrNil(f.Body) : null), null));
			}
			// When the footer does not repeat, this variant still places the footer after the
			// filler, by forcing RepeatFooter in its own options.
			var optimizedGroupWithoutFooter = groupOptions.RepeatFooter
				? optimizedGroupWithFooter
				: LayoutCombinators.Group<ISpanCell<SegmentFactory<ILayoutItem>>>(groupOptions.RepeatHeader ? headerContainer : null,
					fill,
					footer,
					null,
					new GroupOptions { RepeatHeader = groupOptions.RepeatHeader, RepeatFooter = true },
					(depth, h, b, f) => GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>(depth,
						(h != null ? LazyListExtensions.ConsOrNil(h.Body) : null) |
						(b != null ? LazyListExtensions.ConsOrNil(b.Body) : null) |
						(f != null ? LazyListExtensions.ConsOrNil(f.Body) : null), null));
			// Starts at filler index 0 and uses isLastChunk to tell the final chunk. The two
			// grouped variants serve pages with and without the footer.
			optimizedGroup = LayoutCombinators.FillSpace<ISpanCell<SegmentFactory<ILayoutItem>>, ISpanCell<SegmentFactory<ILayoutItem>>, ISpanCell<SegmentFactory<ILayoutItem>>>(
				optimizedGroup, 0, this.isLastChunk, fill, optimizedGroupWithFooter, optimizedGroupWithoutFooter, (depth, current, inserted) =>
				{
					var sections = current?.Item as PageSections;
					// On a non-final page with a non-repeating footer, the footer slot is replaced
					// by filler rows of the footer's size, so the footer appears only once, at the
					// end.
					var filledFooter = !groupOptions.RepeatFooter && !this.isLastChunk(0) && sections != null && sections.Footer != null
						? fill.Invoke(sections.Footer.Size)
						: null;
					// Order is header, body, inserted filler, then the footer or its filler
					// replacement. Without recorded sections, the current segment is simply
					// followed by the inserted one.
					var parts = sections != null
						? LazyListExtensions.ConsOrNil<ISpanCell<SegmentFactory<ILayoutItem>>>(sections.Header) |
						  LazyListExtensions.ConsOrNil<ISpanCell<SegmentFactory<ILayoutItem>>>(sections.Body) |
						  LazyListExtensions.ConsOrNil(inserted) |
						  (filledFooter != null
							  ? LazyListExtensions.ConsOrNil(filledFooter.Body)
							  : LazyListExtensions.ConsOrNil<ISpanCell<SegmentFactory<ILayoutItem>>>(sections.Footer))
						: LazyListExtensions.ConsOrNil(current) | LazyListExtensions.ConsOrNil(inserted);
					return GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>(depth, parts, null);
				});
			return optimizedGroup;
		}

		/// <summary>
		/// Replicate calls fill with increasing indexes. A missing generator or an empty filler
		/// detail gives an empty segment instead of null.
		/// </summary>
		private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> fillRepeatingRowGroup(ITableGroup g, Lazy<Func<int, ITableDetail>> fillDetailsGenerator)
		{
			SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> fill(int i) => this.fillTableDetail(fillDetailsGenerator.Value?.Invoke(i)) ??
			                                                                       LayoutCombinators.Empty<ISpanCell<SegmentFactory<ILayoutItem>>>(null);
            return LayoutCombinators.Replicate<ISpanCell<SegmentFactory<ILayoutItem>>, ISpanCell<SegmentFactory<ILayoutItem>>>(fill,
	            (depth, rows) => GridLayoutHelper.MakeCol<SegmentFactory<ILayoutItem>>(depth, rows, null), true);
        }

		/// <summary>
		/// The root table qualifies if any of its groups prints its footer at bottom, and a group
		/// qualifies by its own footer. Otherwise the check recurses into the first subgroup, but
		/// only while PreventOrphanedFooter is set.
		/// </summary>
		private static bool isPrintFooterAtBottomMode(ITableGroup g)
		{
			if (g is GroupAdapter groupAdapter && groupAdapter.Table is TableComponent tableComponent && tableComponent.Definition.TableGroups.Any(x => x.Footer.PrintAtBottom))
				return true;
			if (g is TableGroupComponent groupComponent && groupComponent.Definition.Footer.PrintAtBottom)
				return true;
			return g.PreventOrphanedFooter && g.SubGroups.Count > 0 && isPrintFooterAtBottomMode(g.SubGroups.FirstOrDefault());
		}

		/// <summary>
		/// Page break settings come from the first detail. Hidden details are filtered out and
		/// details that lay out to nothing are dropped.
		/// </summary>
		private LazyList<SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>> fillTableDetails(IItemCollection<ITableDetail> details)
		{
			var bp = details?.FirstOrDefault()?.PageBreak ?? PageBreakLocation.None;
			var ep = details?.FirstOrDefault()?.EndSection ?? EndSection.None;
			var breakPage = LayoutCombinators.ApplyPageBreak(
				details
				.VisibilityFilter(this.context.IncludeCollapsibleRows)
				.Select(detail => new { detail, r = this.fillTableDetail(detail) })
				.Where(value => value.r != null)
				.Select(value => value.r)
				.ToLazyList(), bp, ep);
			// A positive MaxDetailsPerPage adds forced breaks; zero or less leaves the details
			// unbroken.
			if (this.table is ITableDataRegion dataRegion && dataRegion.MaxDetailsPerPage > 0)
				breakPage = this.breakPage(breakPage, dataRegion.MaxDetailsPerPage);
			return LayoutCombinators.ApplyPageBreak(breakPage, bp, ep);
		}

		/// <summary>
		/// Adds a page break after every i-th element except the last. With i = 3 and seven
		/// elements, breaks follow indexes 2 and 5; index 6 has no next element.
		/// </summary>
		private LazyList<SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>> breakPage(LazyList<SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>> body, int i)
		{
			SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> pageBreak(SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> element, SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> next, int ind)
				=> next != null && (ind + 1) % i == 0 ? LayoutCombinators.PageBreakAfter(element, EndSection.PageBreak) : element;
			return body.SelectWithNext<SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>, SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>>(pageBreak);
		}

		/// <summary>
        /// Fill details table section.
        /// </summary>
        private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> fillTableDetail(ITableDetail detail)
		{
			if (this.table.Columns.Count == 0 || detail == null || detail.Rows.Count == 0)
				return null;

			var details = this.fillRows(detail.Rows);
			if (details.IsEmpty())
				return null;
			bool detailsIsSingleton = details.Tail == null;
			var flex = detail.NewSection ? detail : (ITableDetail)null;
			var combined = detailsIsSingleton && flex == null ? details.Head : Wrap(details, flex);
			if (detail.KeepTogether)
				combined = tryKeepTogether(combined);

			if (detail.Rows.Count > 0)
			{
				// The first row of the detail is registered as the bookmark target.
				this.context.RegisterBookmark((IDocumentMapItem)detail.Rows.First());
			}
			return combined;
		}

		/// <summary>
		/// Lays out all header or footer rows as one stacked column; null when no rows produce
		/// layout.
		/// </summary>
		private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> fillTableHeaderOrFooter(IEnumerable<ITableRow> rows)
		{
			var rowsList = this.fillRows(rows.ToItemCollection());
			return !rowsList.IsEmpty() ? Wrap(rowsList, null) : null;
		}

		/// <summary>
		/// Galley mode has no pages, so the body is returned unchanged. Otherwise the segment is
		/// kept together within the context's section height.
		/// </summary>
		private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> tryKeepTogether(SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> body) =>
			this.context.GalleyMode
				? body
				: LayoutCombinators.KeepTogether<ISpanCell<SegmentFactory<ILayoutItem>>, ISpanCell<SegmentFactory<ILayoutItem>>>(body, this.context.SectionHeight, d => d.Body);

		/// <summary>
		/// Lays out a single row directly, without row-span tracking; a null row gives a zero
		/// segment.
		/// </summary>
		private SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>> fillTableRow(ITableRow row)
		{
			if (row == null)
				return LayoutCombinators.Zero<ISpanCell<SegmentFactory<ILayoutItem>>>();
			// Rows may shrink only when this table is not itself inside a cell.
			var rowCanShrink = !this.context.InsideCell && row.CanShrink;
			var height = UnitConverter.ToLayoutUnits(row.Height);
			// The span counts visible columns, so a cell lying entirely in hidden columns gets
			// span 0 and is skipped.
			var cells = (from td in this.tableCellWithIndexes(row)
			             let startColumn = td.Key
			             let cell = td.Value
			             let span = cell.ColSpan == 1
				             ? this.table.Columns[startColumn].Hidden ? 0 : 1
				             : this.table.Columns.Skip(startColumn).Take(cell.ColSpan).VisibilityFilter(false).Count()
			             where span > 0
			             let cellImpl = cell as CellWrapper
			             let reportItem = cellImpl != null ? cellImpl.ReportItem : cell.ReportItems.First()
			             let contentLayout = ReportItemLayout.ComposeLayout(this.context.InCell(), reportItem, this.cellWidth(cell, startColumn), height, this._headerFooterRowsSize)
			             select GridLayoutHelper.InCell<SegmentFactory<ILayoutItem>>(reportItem, contentLayout, span, height, alternativeText, false, rowCanShrink))
				.ToLazyList();
			return GridLayoutHelper.GridRow2<SegmentFactory<ILayoutItem>>(cells, alternativeText, null);
		}

        /// <summary>
        /// Start column is the running sum of earlier ColSpans: spans 2, 1, 3 give start columns 0,
        /// 2, 3. Row spans from earlier rows are not taken into account here.
        /// </summary>
        private IEnumerable<KeyValuePair<int, ITableCell>> tableCellWithIndexes(ITableRow row)
        {
            var tableCellIndex = 0;
            foreach (var tableCell in row.Cells)
            {
                yield return new KeyValuePair<int, ITableCell>(tableCellIndex, tableCell);
                tableCellIndex += tableCell.ColSpan;
            }
        }

		/// <summary>
		/// Adds the twip widths of the columns the cell covers, counting hidden columns as 0, and
		/// truncates the total to int.
		/// </summary>
		private int cellWidth(ITableCell cell, int startIndex)
		{
			ITable table = this.table;
			int endIndex = startIndex + cell.ColSpan;
			float colWidth = 0f;
			for (int i = startIndex; i < endIndex; i++)
			{
				ITableColumn column = table.Columns[i];
				colWidth += column.Hidden ? 0f : column.Width.ToTwips();
			}
			return (int)colWidth;
		}

		/// <summary>
		/// Placeholder layout, a single arranged item at the origin, used for tables with nothing
		/// to lay out and as the alternative content of grid cells.
		/// </summary>
		private static SegmentFactory<SegmentFactory<ILayoutItem>> alternativeText(object item)
		{
			return LayoutCombinators.Empty<SegmentFactory<ArrangedItem>>(LayoutCombinators.Empty<ArrangedItem>(ArrangedItem.New(new ReportItedalteVik(item as IReportItem), 0, 0, Arrangement2.None)));
		}

		/// <summary>
        /// Fill item collection rows.
        /// </summary>
        /// <param name="rows">Rows collection</param>
        /// <returns>Contains data about rows layout</returns>
        private LazyList<SegmentFactory<ISpanCell<SegmentFactory<ILayoutItem>>>> fillRows(IItemCollection<ITableRow> rows)
		{
			if (rows == null || !rows.Any())
			{
				return null;
			}

			// Hidden rows get height 0 so they occupy no space and are later removed from the
			// grid.
			var rowHeights = rows.Select(r => r.Hidden ? 0 : UnitConverter.ToLayoutUnits(r.Height)).ToItemCollection();
			var dCells = fillCells(rows, rowHeights);

			if (dCells.Count == 0)
			{
				return null;
			}

			// fillCells keeps only rows with positive height, so zipping with the positive heights
			// keeps stripes and heights aligned.
			IEnumerable<LayoutHelpers.Stripe<SegmentFactory<ILayoutItem>>> stripes = dCells.Zip(rowHeights.Where(x => x > 0), (cells, height) => new LayoutHelpers.Stripe<SegmentFactory<ILayoutItem>>(cells, height));
			var options = LayoutHelpers.GridCellsOptions.New<SegmentFactory<ILayoutItem>>(this.context, alternativeText);
			if (stripes.Count() != 0)
			{
				return LazyListExtensions.Cons(LayoutHelpers.GridCells<SegmentFactory<ILayoutItem>, ISpanCell<SegmentFactory<ILayoutItem>>>(stripes.ToLazyList(), options, this.renderInHeader));
			}
			return null;
		}

		/// <summary>
		/// Builds a rows × columns matrix of cells, placing each cell at the column chosen by the
		/// span tracker, then returns the non-empty cells of each visible row.
		/// </summary>
		private List<List<LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>>> fillCells(IItemCollection<ITableRow> rows, IItemCollection<int> rowHeights)
		{
			var dCells = new List<List<LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>>>();
			if (rows != null)
			{
				var pCells = new LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>[rowHeights.Count][];

				for (int j = 0; j < rowHeights.Count; j++)
				{
					pCells[j] = new LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>[this.table.Columns.Count];
				}
				var span = new ColumnSpanTracker(this.table.Columns.Count);
				foreach (var indexedRow in rows.AsIndexed())
				{
					var colIndex = 0;
					foreach (var cell in indexedRow.Item.Cells)
					{
						colIndex = span.GetColumnIndex(colIndex, cell.RowSpan, cell.ColSpan);
						var cellWidth = this.cellWidth(cell, colIndex);
						// The height of a row-spanning cell is the sum of the spanned row heights,
						// with hidden rows adding 0.
						var rowSpan = rowSpanHeight(rowHeights, indexedRow.Index, cell.RowSpan);
						var group = cell is CellWrapper item ? item.ReportItem : cell.ReportItems.First();
						int colSpan = cell.ColSpan == 1
							? this.table.Columns[colIndex].Hidden ? 0 : 1
							: this.table.Columns.Skip(colIndex).Take(cell.ColSpan).VisibilityFilter(false).Count();
						// rSpan counts visible spanned rows; a cell whose rows are all hidden is
						// not placed.
						int rSpan = cell.RowSpan == 1
							? indexedRow.Item.Hidden ? 0 : 1
							: rows.Skip(indexedRow.Index).Take(cell.RowSpan).VisibilityFilter(false).Count();
						if (colSpan > 0 && rSpan > 0)
						{
							// If the starting row is hidden, content moves down to the first
							// visible spanned row. Example: rows 0 hidden and 1 visible, cell at
							// row 0 with RowSpan 3: needSkip = 1, content lands in row 1 and a
							// placeholder in row 2.
							var needSkip = 0;
							if (indexedRow.Item.Hidden && cell.RowSpan > 1)
							{
								for (int i = indexedRow.Index; i < indexedRow.Index + cell.RowSpan; i++)
								{
									if (!rows[i].Hidden)
										break;
									needSkip++;
								}
							}
							var layout = ReportItemLayout.ComposeLayout(this.context.InCell(), group, cellWidth, rowSpan, this._headerFooterRowsSize);
							pCells[indexedRow.Index + needSkip][colIndex] = new LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>(layout, group, colSpan, rSpan, Arrangement.Both, Arrangement.None, false);
							// Content-less placeholders in the rows below keep the span's width
							// and borders in those rows.
							for (int i = 1 + needSkip; i < cell.RowSpan; i++)
							{ //create empty cells for empty width and border
								pCells[indexedRow.Index + i][colIndex] = new LayoutHelpers.Cell<SegmentFactory<ILayoutItem>>(null, group, colSpan, 1, Arrangement.Both, Arrangement.None, false);
							}
						}
						// The next cell starts after the full ColSpan, hidden columns included, so
						// column indexes match the table's columns.
						colIndex = colIndex + cell.ColSpan;
					}
					// A row that stops short of the last column had columns taken by spans, so the
					// counters from that column on are decremented.
					if (colIndex != this.table.Columns.Count)
					{
						span.ReduceRowSpan(colIndex);
					}
				}

				// Only rows with positive height reach the grid, with their empty slots removed.
				for (int j = 0; j < rowHeights.Count; j++)
				{
					if (rowHeights[j] > 0)
					{
						dCells.Add(pCells[j].Where(cell => !cell.IsEmpty).ToList());
					}
				}
			}

			return dCells;
		}

		/// <summary>
		/// Example: heights [100, 0, 50] from index 0 with rowSpan 3 give 150.
		/// </summary>
		private static int rowSpanHeight(IItemCollection<int> rowHeights, int rowIndex, int rowSpan)
		{
			int height = 0;
			for (int i = 0; i < rowSpan; i++)
			{
				height += rowHeights[i + rowIndex];
			}
			return height;
		}

		/// <summary>
		/// Lays out header stripes across the table's full column count.
		/// </summary>
		private ISpanCell<SegmentFactory<ILayoutItem>> renderInHeader(int index, IList<LayoutHelpers.StripeLayoutResult<SegmentFactory<ILayoutItem>>> item) =>
			GridLayoutHelper.InHeader<ILayoutItem>(item, this.table.Columns.Count);

		/// <summary>
		/// Presents the table itself as the root group: subgroups are the table groups, and header,
		/// footer and details are the table's. It has no page break, no keep-together, and empty
		/// label and toggle.
		/// </summary>
		private sealed class GroupAdapter : ITableGroupRegion, ITableGroup, IToggleReceiver, IDocumentMapItem, ISectionRegion
		{
			readonly ITable _table;

			public GroupAdapter(ITable table) => _table = table;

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

			public bool PreventOrphanedHeader => _table is ITableDataRegion dataRegion && dataRegion.PreventOrphanedHeader;
		}

		/// <summary>
		/// spans[c] holds the remaining rows of a row span starting at column c, and rSpans[c] that
		/// span's column width. Both arrays are created only when the first row-spanning cell
		/// appears or a row ends early.
		/// </summary>
		private class ColumnSpanTracker
		{
			private readonly int colCount;
			private int[] spans;
			private int[] rSpans;

			public ColumnSpanTracker(int columnCount)
			{
				this.colCount = columnCount;
			}

			private void resetSpans()
			{
				this.spans = new int[colCount];
				this.rSpans = new int[colCount];
			}

			public int GetColumnIndex(int columnIndex, int rowSpan, int colSpan)
			{
				if (this.spans is null)
				{
					// Until a row span exists, every column index is returned unchanged.
					if (rowSpan <= 1)
					{
						return columnIndex;
					}

					resetSpans();
				}
				// Skips columns occupied by active spans. Example: a cell at column 0 with RowSpan
				// 2 sets spans[0] = 2, rSpans[0] = 1; in the next row, column 0 gives spans[0] = 1
				// and returns column 1.
				while (this.spans[columnIndex] > 1)
				{
					this.spans[columnIndex]--;
					columnIndex += rSpans[columnIndex];
				}
				if (rowSpan > 1)
				{
					this.rSpans[columnIndex] = colSpan;
					this.spans[columnIndex] = rowSpan;
				}
				return columnIndex;
			}

			/// <summary>
			/// Counters can fall to zero or below; only values above 1 block a column in
			/// GetColumnIndex.
			/// </summary>
			public void ReduceRowSpan(int columnIndex)
			{
				if (this.spans is null)
				{
					resetSpans();
				}
				for (int i = columnIndex; i < this.spans.Length; i++)
				{
					this.spans[i]--;
				}
			}
		}
    }
}
