/*
 * Builds one laid-out page from a computed page result. It works out the header, body and footer
 * sizes, the margins and the page size, and creates a LayoutPage from them. It then turns each
 * page section's tree of layout items into a tree of areas: CreateAreas recursively unwraps
 * wrappers, enters section regions, forks content that needs rendering services, and hands grids,
 * canvases, stacks and containers to their own builders. The body is built before the header and
 * footer, so a section region found in the body becomes their context. The finished page is then
 * processed, and on the last page the document map is built and the report state is marked
 * completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
using GrapeCity.ActiveReports.Extensibility.Layout.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Tools;
using SizeF = System.Drawing.SizeF;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  /// <summary>
  /// One instance is created per page by CreatePage, so both fields describe only the page being
  /// built.
  /// </summary>
  internal sealed class PageBuilder
  {
    // section region used as context for the page header and footer
    private ISectionRegion reportSectionRegion;
    /// <summary>
    /// Set from BuildPage's argument. When false, EnterSection still switches context for new
    /// sections but does not record their page ranges.
    /// </summary>
    private bool updatePageRange;

    /// <summary>
    /// A fresh builder each call means reportSectionRegion starts null for every page.
    /// </summary>
    public static ILayoutPage CreatePage(LayoutContext2 context, Point<int> location, PageInfo2 pageInfo,
      bool isLastPage, bool isFirstInSection, bool isLastInSection, int groupRestartPageIndex = 0, bool updatePageRange = true)
    {
      return new PageBuilder().BuildPage(context, location, pageInfo,
        isLastPage, isFirstInSection, isLastInSection, groupRestartPageIndex, updatePageRange);
    }

    private ILayoutPage BuildPage(LayoutContext2 context, Point<int> location, PageInfo2 pageInfo,
      bool isLastPage, bool isFirstInSection, bool isLastInSection, int groupRestartPageIndex = 0, bool updatePageRange = true)
    {
      this.updatePageRange = updatePageRange;

      var pageIndex = pageInfo.PageIndex;
      var result = pageInfo.PageResult;

      var reportSection = context.ReportSection;
      var galleyMode = context.GalleyMode;
      // Whether the header and footer appear depends on the page being first or last in its
      // section; a section that is not printed frees its space (see below).
      bool printHeader = PageSectionExtensions.PrintOnPage(reportSection.Page.PageHeader, isFirstInSection, isLastInSection);
      bool printFooter = PageSectionExtensions.PrintOnPage(reportSection.Page.PageFooter, isFirstInSection, isLastInSection);

      int bodyWidth = result.Body.Body.Width;
      int headerWidth = result.Header?.Body.Size.Width ?? 0;
      int footerWidth = result.Footer?.Body.Size.Width ?? 0;
      // Header, body and footer default to the widest of the three widths. For example, body 9000,
      // header 8000 and no footer give 9000 for all.
      int maxWidth = Math.Max(bodyWidth, Math.Max(headerWidth, footerWidth));

      var headerSize = Size<int>.Empty;
      // A runtime header size always wins over the measured header; with neither, the header size
      // stays empty.
      if (context.RuntimeHeaderSize == null)
      {
        if (result.Header != null)
          headerSize = new Size<int>(maxWidth, result.Header.Body.Size.Height);
      }
      else
        headerSize = context.RuntimeHeaderSize.Value;

      var footerSize = Size<int>.Empty;
      if (context.RuntimeFooterSize == null)
      {
        if (result.Footer != null)
          footerSize = new Size<int>(maxWidth, result.Footer.Body.Size.Height);
      }
      else
        footerSize = context.RuntimeFooterSize.Value;

      // An FPL section keeps the body's own size; otherwise a runtime body size wins, else the
      // shared width with the body's height.
      var bodySize = (context.IsFplSection)
        ? result.Body.Body.Size
        : (context.RuntimeBodySize ?? new Size<int>(maxWidth, result.Body.Body.Size.Height));

      var pageContentSize = bodySize;

      // a header or footer that is not printed on this page leaves its space to the body
      if (result.Header != null && !printHeader && !galleyMode)
        pageContentSize = new Size<int>(pageContentSize.Width, pageContentSize.Height + headerSize.Height);
      if (result.Footer != null && !printFooter && !galleyMode)
        pageContentSize = new Size<int>(pageContentSize.Width, pageContentSize.Height + footerSize.Height);

      // A negative context margin means "not set": it falls back to the FPL margin in twips, or 0
      // when there are no FPL margins.
      var leftMargin = context.LeftMargin < 0 ? (int)(pageInfo.FplMargins?.Left.ToTwips() ?? 0) : context.LeftMargin;
      var topMargin = context.TopMargin < 0 ? (int)(pageInfo.FplMargins?.Top.ToTwips() ?? 0) : context.TopMargin;
      var rightMargin = context.RightMargin < 0 ? (int)(pageInfo.FplMargins?.Right.ToTwips() ?? 0) : context.RightMargin;
      var bottomMargin = context.BottomMargin < 0 ? (int)(pageInfo.FplMargins?.Bottom.ToTwips() ?? 0) : context.BottomMargin;

      var fullPageSize = context.FullPageSize ?? new Size<int>(pageInfo.PageResult.Width, pageInfo.PageResult.Height);

      // In galley mode an unprinted header or footer shrinks the page instead of growing the body.
      // For example, a full height of 15000 with an unprinted 1000 header becomes 14000.
      if (galleyMode)
      {
        if (result.Header != null && !printHeader)
          fullPageSize = new Size<int>(fullPageSize.Width, fullPageSize.Height - headerSize.Height);

        if (result.Footer != null && !printFooter)
          fullPageSize = new Size<int>(fullPageSize.Width, fullPageSize.Height - footerSize.Height);
      }
      else if (context.AutoHeight && !context.IsFplSection)
      {
        pageContentSize.Height = result.Body.Body.Size.Height;
        fullPageSize.Height = pageInfo.PageResult.Height;
      }

      // Margins wrap the full page: a full width of 9360 with margins of 1440 each gives 12240.
      var pageSize = new SizeF(fullPageSize.Width + leftMargin + rightMargin, fullPageSize.Height + topMargin + bottomMargin);

      var originalPageIndex = pageInfo.OriginalPageIndex;
      var groupIndex = pageInfo.GroupIndex;
      var themeIndex = pageInfo.ThemeIndex;

      // These descriptive page settings prefer FPL values over the report section's page settings;
      // with auto height, the page height is the computed pageSize height.
      var orientation = pageInfo?.FplOrientation ?? context.ReportSection.Page.PaperOrientation;
      float pageWidth = pageInfo?.FplSize?.Width ?? context.ReportSection.Page.PageWidth.ToTwips();
      float pageHeight = pageInfo?.FplSize?.Height ?? (context.AutoHeight ? pageSize.Height : context.ReportSection.Page.PageHeight.ToTwips());
      float marginLeft = pageInfo?.FplMargins?.Left.ToTwips() ?? context.ReportSection.Page.LeftMargin.ToTwips();
      float marginTop = pageInfo?.FplMargins?.Top.ToTwips() ?? context.ReportSection.Page.TopMargin.ToTwips();
      float marginRight = pageInfo?.FplMargins?.Right.ToTwips() ?? context.ReportSection.Page.RightMargin.ToTwips();
      float marginBottom = pageInfo?.FplMargins?.Bottom.ToTwips() ?? context.ReportSection.Page.BottomMargin.ToTwips();

      var pageContext = new LayoutPage(
        pageSize, originalPageIndex, pageIndex, groupIndex, themeIndex,
        leftMargin, topMargin, rightMargin, bottomMargin, isLastPage,
        orientation,
        pageWidth, pageHeight, marginLeft, marginTop, marginRight, marginBottom,
        isFirstInSection);

      pageContext.SectionLabel = reportSection.Label;

      // From here on, context refers to the new page, so sections and areas can reach it through
      // CurrentPage.
      context = context.CreatePageContext(pageContext);

      var bodyLocation = location;
      // By operator precedence this reads printHeader || (header exists && !galleyMode). So in
      // normal mode an unprinted header still shifts the body's item location, even though
      // bodyGlobalLocation below is not shifted.
      if (printHeader || result.Header != null && !galleyMode)
        bodyLocation = GeometryExtensions.Offset(location, 0, headerSize.Height);

      // Zeroing the sizes after bodyLocation is computed keeps unprinted sections out of the
      // global positions and rectangles that follow.
      if (!printHeader) headerSize = Size<int>.Empty;
      if (!printFooter) footerSize = Size<int>.Empty;

      var headerLocation = location;
      var bodyGlobalLocation = GeometryExtensions.Offset(location, 0, headerSize.Height);
      // The footer sits below the printed header and the body content. For example, a top of 0, a
      // header of 720 and content of 10000 put the footer at 10720.
      var footerGlobalLocation = GeometryExtensions.Offset(location, 0, pageContentSize.Height + headerSize.Height);

      // The body must be built first: EnterSection may set reportSectionRegion while walking the
      // body, and the header and footer then use that region as their context.
      var bodySection = CreateSection(context.InPageSection(LayoutPageSectionType.SectionBody),
        new Rect<int>(bodyGlobalLocation, pageContentSize), bodyLocation, result.Body.Body);

      if (reportSectionRegion != null)
        context = context.CreateReportSectionContext(reportSectionRegion);

      ILayoutSection headerSection = null;
      ILayoutSection footerSection = null;

      if (printHeader && result.Header != null)
        headerSection = CreateSection(context.InPageSection(LayoutPageSectionType.SectionHeader),
          new Rect<int>(headerLocation, headerSize), headerLocation, result.Header.Body);

      if (printFooter && result.Footer != null)
        footerSection = CreateSection(context.InPageSection(LayoutPageSectionType.SectionFooter),
          new Rect<int>(footerGlobalLocation, footerSize), footerGlobalLocation, result.Footer.Body);

      // Header and footer entries are null when they are not printed or do not exist.
      pageContext.SetSections(new[]
      {
        headerSection, bodySection, footerSection
      });

      if (context.DeviceCaps.SupportsInteractivity)
        InteractivityBuilder.Build(context.ReportState.Metadata, (ILayoutPage)pageContext);

      // The flag passed is true when no group restart index is given or when that index is not
      // below this page's number.
      context.ProcessPage(pageContext, groupRestartPageIndex == 0 || groupRestartPageIndex >= pageContext.PageNumber,
        reportSection);

      if (isLastPage)
      {
        // The document map is built only once, on the last page, and only for interactive output
        // or reports with a numbering style.
        if (context.IsInteractive || IReportExtensions.HasNumberingStyle(context.Report))
          DocumentMapBuilder.Build(context.Report, context.ReportState.Metadata);

        context.ReportState.IsCompleted = true;
        context.OnFinished();
      }

      return pageContext;
    }

    /// <summary>
    /// Builds a section area and fills it with the area tree of the section's root item, placed at
    /// location.
    /// </summary>
    private ILayoutSection CreateSection(LayoutContext2 context, Rect<int> rect, Point<int> location, ILayoutItem root)
    {
      var section = new LayoutSectionArea(context.CurrentPage, rect, context.Report, context.PageSection, context.ReportSection);
      var areas = CreateAreas(context, location, null, section, root, null);

      section.SetChildren(areas);
      return section;
    }

    /// <summary>
    /// Converts one layout item into zero or more areas under parent. A null size means the item's
    /// own size, except in the footer or the default section, where size is clipped (see below).
    /// ancestors carries the column cells of an enclosing grid down to the text rendering context.
    /// </summary>
    private IEnumerable<ILayoutArea> CreateAreas(LayoutContext2 context, Point<int> location, Size<int>? size, ILayoutArea parent, ILayoutItem root, IEnumerable<ILayoutArea> ancestors = null)
    {
      if (root is PlaceholderItem)
      {
        // A placeholder becomes one area with a default rectangle if it wraps a report item, and
        // otherwise yields nothing.
        if (root.Item is IReportItem placeholderItem)
          return new ILayoutArea[] { LayoutArea.New(default, new SimpleContentRange2(placeholderItem), parent, Arrangement2.None) };
        return Enumerable.Empty<ILayoutArea>();
      }

      // areas in the footer are limited to the space left in their parent
      if (context.PageSection == LayoutPageSectionType.SectionFooter || context.PageSection == default(LayoutPageSectionType))
      {
        if (!size.HasValue)
          size = new Size<int>((int)Math.Min(parent.Left + parent.Width - location.X, root.Size.Width), (int)Math.Min(parent.Top + parent.Height - location.Y, root.Size.Height));
      }

      // unwrap arranged wrappers
      var item = root;
      Arrangement2 arrangement = item.Arrangement;
      var wrapper = item as ArrangedWrapper;
      // Each wrapper level overwrites arrangement, so the innermost wrapper's arrangement is used;
      // without wrappers, the item's own arrangement is used.
      while (wrapper != null)
      {
        arrangement = wrapper.Arrangement;
        item = wrapper.Content;
        wrapper = item as ArrangedWrapper;
      }
      // The section is entered before text is resolved and content is forked, so those steps see
      // the item's section context.
      context = EnterItemSection(context, item);

      {
        if (item is TextContentRange3 textRange)
          item = ResolveTextRange(context, textRange, parent, ancestors);
      }

      {
        // A prebuilt LayoutArea is reused and mutated in place rather than copied.
        if (item is LayoutArea layoutArea)
        {
          layoutArea.Location = location;
          layoutArea.Size = size ?? item.Size;
          layoutArea.Arrangement = arrangement;
          layoutArea.Parent = parent;

          if (context.DeviceCaps.SupportsInteractivity)
            InteractiveAreaBuilder.FillInteractivityMap(context.TextMetricsProvider, layoutArea, context.DeviceCaps.SupportsInteractiveSorting);
          return new[] { layoutArea };
        }
      }

      {
        if (item is GridLayout2 grid)
          return CreateGridAreas(context, parent, location, size, grid, arrangement);
      }

      {
        var areaSize = size ?? item.Size;
        var areaRect = new Rect<int>(location, areaSize);
        var content = GetContentRange(context, item, parent);

        // Lines are clipped to the part of the line that falls in this content range.
        var line = content?.Owner as ILine;
        if (line != null)
          areaRect = ClipLine(line, areaRect, LayoutExtensions.Size(line), (IStaticContentRange)content);

        var area = LayoutArea.New(areaRect, content, parent, arrangement);

        if (area.ReportItem != null)
        {
          if (context.DeviceCaps.SupportsInteractivity)
            InteractiveAreaBuilder.FillInteractivityMap(context.TextMetricsProvider, area, context.DeviceCaps.SupportsInteractiveSorting);

          // Only items that require child enumeration get their children nested under the new
          // area.
          if (ReportItemExtensions2.RequireChildrenEnumeration(area.ReportItem))
          {
            var children = CreateChildAreas(context, area, location, item);
            area.SetChildren(children);
          }

          return new[] { area };
        }
        // Otherwise the new area is dropped and the item's children are returned directly under
        // the original parent.
        return CreateChildAreas(context, parent, location, item);
      }
    }

    /// <summary>
    /// A fixed page range maps to the section stored in its fixed page's Contents at its group
    /// index; any other item counts only if it is itself a section region.
    /// </summary>
    private LayoutContext2 EnterItemSection(LayoutContext2 context, ILayoutItem item)
    {
      var fixedPageRange = item.Item as IFixedPageLayoutRange;
      ISectionRegion section;

      if (fixedPageRange == null)
        section = item.Item as ISectionRegion;
      else
        section = ((IFixedPage)fixedPageRange.Owner).Contents[fixedPageRange.GroupIndex];

      return EnterSection(context, section);
    }

    /// <summary>
    /// Only regions flagged NewSection change the context.
    /// </summary>
    private LayoutContext2 EnterSection(LayoutContext2 context, ISectionRegion section)
    {
      if (section != null)
      {
        if (section.NewSection)
        {
          if (updatePageRange)
            context.ReportSections.UpdatePageRange(section, context.CurrentPage.PageNumber);

          context = context.CreateReportSectionContext(section);
          // The first new section becomes the page's region, but a later section that is not a
          // report item replaces one that is.
          if (reportSectionRegion == null)
            reportSectionRegion = section;

          if (reportSectionRegion is IReportItem && !((object)section is IReportItem))
            reportSectionRegion = section;
        }
      }
      return context;
    }

    /// <summary>
    /// Returns the range unchanged, or a fork of it bound to a different or freshly forked text
    /// item.
    /// </summary>
    private static TextContentRange3 ResolveTextRange(LayoutContext2 context, TextContentRange3 range, ILayoutArea parent, IEnumerable<ILayoutArea> ancestors = null)
    {
      ITextItem textItem = range?.Owner as ITextItem;
      if (textItem == null)
        return range;

      if (textItem is ITocItem tocItem)
      {
        // A TOC item's list comes from the grandparent area. If the range was made for a different
        // list, it is re-bound to the first report item of the entry at the TOC item's index in
        // this list.
        var tocList = parent.Parent.ReportItem as ITocList;

        if (range.Parent != null)
        {
          var ownerList = (ITocList)range.Parent.Parent.ReportItem;
          if (tocList != ownerList)
          {
            var listItem = tocList.Contents.Skip(tocItem.Index).First().ReportItems.First();
            return range.Fork((ITextItem)listItem);
          }
        }
        return range;
      }

      var component = textItem as IReportItedalteVik;
      if (component == null)
        return range;

      var textBox = textItem as ITextBox;
      // Text boxes with non-default Characteristics are always forked; other text items are forked
      // only when their Program requires rendering services.
      if (textBox == null || textBox.Characteristics == default)
        if (!component.Program.RequiresRenderingServices)
          return range;

      var renderingContext = CreateRenderingContext(context, parent, ancestors);

      return range.Fork((ITextItem)ReportItemExtensions3.Fork(component, renderingContext));
    }

    private static RenderingContext CreateRenderingContext(LayoutContext2 context, ILayoutArea area, IEnumerable<ILayoutArea> ancestors = null)
    {
      // Assumes the current page is a LayoutPage, since the theme index is read from it.
      var page = (LayoutPage)context.CurrentPage;
      return new RenderingContext(context.PageInfo, page.ThemeIndex, area, ancestors);
    }

    /// <summary>
    /// Finds the item's content range: first the item itself, then its Item, and finally a simple
    /// range wrapping a report item.
    /// </summary>
    private static IContentRange GetContentRange(LayoutContext2 context, ILayoutItem item, ILayoutArea area)
    {
      var range = (item as IContentRange) ?? (item.Item as IContentRange);
      if (range == null)
      {
        var reportItem = item.Item as IReportItem;
        range = reportItem != null ? new SimpleContentRange2(reportItem) : null;
      }

      // An offset range is told the page number of the area's page before it is used.
      if (item.Item is IOffsetContentRange offsetRange && area.Page != null)
        offsetRange.CurrentPageNumber = area.Page.PageNumber;

      // Text ranges are returned as is here; ResolveTextRange has already handled them in
      // CreateAreas.
      if (range == null || range is ITextContentRange)
        return range;

      var component = range.Owner as IReportItedalteVik;
      if (component == null)
        return range;

      // Custom report item wrappers are always forked, and other components only when they require
      // rendering services.
      if (component.RequiresRenderingServices || range.Owner is CustomReportItemWrapper)
      {
        var renderingContext = CreateRenderingContext(context, area);
        var forkedItem = ReportItemExtensions3.Fork(component, renderingContext);

        return ForkContentRange(range, forkedItem);
      }

      return range;
    }

    /// <summary>
    /// The order of checks matters. A formatted range is returned unchanged and ignores the forked
    /// item; the fallback uses the item itself if it is a range, or wraps it.
    /// </summary>
    private static IContentRange ForkContentRange(IContentRange range, IReportItem reportItem)
    {
      if (range is ICustomContentRange customRange)
        return customRange.Fork((ICustomReportItem)reportItem);

      if (range is FormattedContentRange formattedRange)
        return formattedRange;

      IStaticContentRange staticRange = range as IStaticContentRange;
      if (staticRange != null)
        return new ContentRangeWrapper(reportItem, staticRange);

      IFixedPageRange fixedPageRange = range as IFixedPageRange;
      if (fixedPageRange != null)
        return new FixedPageLayouts.ContentRange(reportItem, fixedPageRange.GroupIndex, fixedPageRange.Page);

      return reportItem as IContentRange ?? new SimpleContentRange2(reportItem);
    }

    private IEnumerable<ILayoutArea> CreateChildAreas(LayoutContext2 context, ILayoutArea parent, Point<int> location, ILayoutItem root)
    {
      // The first matching case wins, so a PositionedGroup that is also a container is laid out as
      // a canvas. Unknown items yield no areas.
      switch (root)
      {
        case PositionedGroup group:
          return CreateCanvasAreas(context, parent, location, group);

        case DirectionalComposite composite:
          return CreateDirectionalAreas(context, parent, location, composite);

        case FullWrapper fullWrapper:
          return CreateAreas(context, location, new Size<int>(fullWrapper.Width, fullWrapper.Height), parent, fullWrapper.Content, null);

        case ILayoutContainer2 container:
          // Container children all start at the same location and are created lazily, when the
          // result is enumerated.
          return container.Content.SelectMany(child => CreateAreas(context, location, null, parent, child, null), (child, area) => area);
      }

      return Enumerable.Empty<ILayoutArea>();
    }

    /// <summary>
    /// Stacks children along the composite's direction by each child's own height or width. For
    /// example, vertical heights of 500 and 300 place the children at y and y+500.
    /// </summary>
    private IEnumerable<ILayoutArea> CreateDirectionalAreas(LayoutContext2 context, ILayoutArea parent, Point<int> location, DirectionalComposite item)
    {
      var result = new List<ILayoutArea>();

      Point<int> childLocation = location;

      foreach (var root in item.Content)
      {
        result.AddRange(CreateAreas(context, childLocation, null, parent, root, null));

        childLocation = (item.Direction == GrapeCity.ActiveReports.Layout.Direction.Vertical) ? GeometryExtensions.Offset(childLocation, 0, root.Height) : GeometryExtensions.Offset(childLocation, root.Width, 0);
      }

      return result;
    }

    private IEnumerable<ILayoutArea> CreateCanvasAreas(LayoutContext2 context, ILayoutArea parent, Point<int> location, PositionedGroup group)
    {
      // Each item's position is relative to the group, so it is offset by the group's location.
      // CreateAreas runs lazily, only when the result is enumerated.
      return group.Items
        .Select(item => new { canvasItem = item, loc = GeometryExtensions.Offset(item.Position, GeometryExtensions.ToSize(location)) })
        .SelectMany(located => CreateAreas(context, located.loc, null, parent, located.canvasItem.Content, null), (located, area) => area);
    }

    /// <summary>
    /// Builds one grid area whose cells are laid out from cumulative row and column offsets. Cells
    /// covered by a span keep null slots in the flat cells array.
    /// </summary>
    private IEnumerable<ILayoutArea> CreateGridAreas(LayoutContext2 context, ILayoutArea parent, Point<int> location, Size<int>? size, GridLayout2 grid, Arrangement2 arrangement)
    {
      var columns = grid.Columns;
      if (columns.Count == 0)
        return Enumerable.Empty<ILayoutArea>();

      var columnCount = columns.Count;
      var rowCount = grid.RowCount;

      var gridSize = size ?? grid.Size;
      var gridRect = new Rect<int>(location, gridSize);

      // The grid's own section is entered before its content range is forked.
      context = EnterItemSection(context, grid);

      int[] columnWidths = (from stripe in grid.Columns select stripe.Size).ToArray();

      var contentRange = GetContentRange(context, grid, parent);

      var gridArea = new GridLayout3(gridRect, parent, rowCount, columnCount, arrangement, columnWidths)
      {
        ContentRange = contentRange
      };

      var cells = new ISpannedContent[rowCount * columnCount];
      var rowOffsets = new int[rowCount + 1];
      var columnOffsets = new int[columnCount + 1];

      // Offsets are prefix sums: row heights of 300 and 200 give rowOffsets of 0, 300 and 500, so
      // offset[n] is where row n starts.
      for (int row = 1; row <= rowCount; row++)
        rowOffsets[row] = rowOffsets[row - 1] + grid.Heights[row - 1];

      for (int column = 1; column <= columnCount; column++)
        columnOffsets[column] = columnOffsets[column - 1] + grid.Columns[column - 1].Size;

      CellList[] columnCells = new CellList[columnCount];

      for (int row = 0; row < rowCount; row++)
      {
        // The row's section context carries over to later rows, because context is reassigned
        // rather than scoped.
        ISectionRegion rowSection = grid.GetRowSection(row);
        context = EnterSection(context, rowSection);

        // Each row gets its own cell collection spanning the whole grid rectangle, and that
        // collection is the cells' parent.
        CellCollection2 rowArea = new CellCollection2(gridRect, gridArea, arrangement);

        List<ISpannedContent> rowContents = new List<ISpannedContent>(columnCount);

        for (int column = 0; column < columnCount; column++)
        {
          // The per-column lists collect the cells above each column. They are passed as ancestors
          // to later cells in the same column.
          if (row == 0)
            columnCells[column] = new CellList();

          CellList cellList = columnCells[column];

          var cell = grid.GetCell(row, column);
          if (cell != null && !cell.IsEmpty)
          {
            var cellLocation = new Point<int>(location.X + columnOffsets[column], location.Y + rowOffsets[row]);

            // A span reads ahead in the offsets. For example, ColSpan 2 at column 0 has width
            // columnOffsets[2] - columnOffsets[0].
            int cellWidth = columnOffsets[column + cell.ColSpan] - columnOffsets[column];
            int cellHeight = rowOffsets[row + cell.RowSpan] - rowOffsets[row];

            var cellSize = new Size<int>(cellWidth, cellHeight);

            var cellArea = CreateAreas(context, cellLocation, cellSize, rowArea, cell.CellContent, cellList).FirstOrDefault();

            // The index is row-major: with 3 columns, row 1, column 2 is index 5.
            int index = column + row * columnCount;
            if (cellArea != null)
            {
              cells[index] = GridLayout3.NewCell(cellArea, cell.RowSpan, cell.ColSpan);
              rowContents.Add(cells[index]);
              cellList.Add(cells[index]);
            }
            else
            {
              // An empty cell keeps the slot and the column history filled but is not added to the
              // row's contents.
              var emptyCell = new GridCell3(new Rect<int>(cellLocation, cellSize), rowArea, cell.ColSpan, cell.RowSpan);
              cells[index] = emptyCell;
              cellList.Add(emptyCell);
            }
          }
        }
        // The row's contents list only cells that produced an area.
        rowArea.SetCells(rowContents.ToArray());
      }

      gridArea.SetCells(cells);
      return new[] { gridArea };
    }

    // clips a line to the visible part of its content range
    private static Rect<int> ClipLine(ILine line, Rect<int> areaBounds, Size<int> lineSize, IStaticContentRange range)
    {
      // Works in content coordinates, where the content rectangle starts at the range's start
      // offsets and is at least 1 unit in each dimension.
      var xIntersections = new List<int>();
      var yIntersections = new List<int>();
      var contentRect = new Rect<int>((int)range.StartHorzRange, (int)range.StartVertRange, Math.Max(1, areaBounds.Width), Math.Max(1, areaBounds.Height));

      bool leftToRight = LayoutExtensions.ToLayoutUnits(line.Width) >= 0;
      bool topToBottom = LayoutExtensions.ToLayoutUnits(line.Height) >= 0;
      // The diagonal runs between opposite corners of the line's size; the sign of the line's
      // width and height picks which corners.
      var diagonal = new Line<int>(new Point<int>(leftToRight ? 0 : lineSize.Width, topToBottom ? 0 : lineSize.Height), new Point<int>(leftToRight ? lineSize.Width : 0, topToBottom ? lineSize.Height : 0));

      // Both coordinates are added together, so the two lists always have the same length.
      void AddIntersection(Line<int> edge, Line<int> other)
      {
        if (!GeometryExtensions.Intersects(edge, other, out Point<int> point))
          return;

        xIntersections.Add(point.X);
        yIntersections.Add(point.Y);
      }

      // left edge
      AddIntersection(new Line<int>(new Point<int>(contentRect.Left, contentRect.Top + contentRect.Height), new Point<int>(contentRect.Left, contentRect.Top)), diagonal);

      // top edge
      AddIntersection(new Line<int>(new Point<int>(contentRect.Left, contentRect.Top), new Point<int>(contentRect.Left + contentRect.Width, contentRect.Top)), diagonal);

      // right edge
      AddIntersection(new Line<int>(new Point<int>(contentRect.Left + contentRect.Width, contentRect.Top), new Point<int>(contentRect.Left + contentRect.Width, contentRect.Top + contentRect.Height)), diagonal);

      // bottom edge
      AddIntersection(new Line<int>(new Point<int>(contentRect.Left, contentRect.Top + contentRect.Height), new Point<int>(contentRect.Left + contentRect.Width, contentRect.Top + contentRect.Height)), diagonal);

      // Fewer than two crossing points means the line does not pass through this range, so it gets
      // an empty rectangle.
      if (xIntersections.Count < 2)
        return new Rect<int>(0, 0, 0, 0);

      // The bounding box of the crossing points is shifted from content coordinates to area
      // coordinates. For example, a 1000×1000 diagonal, content at (0,500) sized 1000×500,
      // crossings at (500,500) and (1000,1000), and an area at (200,800) give (700,800,500,500).
      var topLeft = new Point<int>(xIntersections.Min(), yIntersections.Min());
      var bottomRight = new Point<int>(xIntersections.Max(), yIntersections.Max());

      Func<int, int> offsetX = (x) => x + (areaBounds.Left - contentRect.Left);
      Func<int, int> offsetY = (y) => y + (areaBounds.Top - contentRect.Top);

      return new Rect<int>(offsetX.Invoke(topLeft.X), offsetY.Invoke(topLeft.Y), bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
    }
  }
}
