using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
using GrapeCity.ActiveReports.Extensibility.Layout.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Generates layout page sections.
	/// </summary>
	internal sealed class PageBuilder
	{
		/// <summary>
		/// Lays out the page section.
		/// </summary>
		/// <param name="context">The context in which the page section is laid out.</param>
		/// <param name="loc">The upper left corner of the page section.</param>
		/// <param name="pageFragment">The content to layout.</param>
		/// <param name="isLastPage">
		/// <see langword="true" /> to indicate that this is the last page for the report; otherwise <see langword="false" />.
		/// </param>
		/// <param name="isFirstInReportSection">
		/// <see langword="true" /> to indicate that this is the first page for the report section; otherwise <see langword="false" />.
		/// </param>
		/// <param name="isLastInReportSection">
		/// <see langword="true" /> to indicate that this is the last page for the report section; otherwise <see langword="false" />.
		/// </param>
		/// <param name="limit">Limits the layout to the specified page number.</param>
		/// <param name="isUpdatePageNumber">
		/// Determines if the mark should be attached for the certain section in the report.
		/// </param>
		/// <returns>The resulting layout page.</returns>
		public static ILayoutPage CreatePage(
			LayoutContext2 context,
			Point<int> loc,
			LayoutPage pageFragment,
			bool isLastPage,
			bool isFirstInReportSection,
			bool isLastInReportSection,
			int limit = 0,
			bool isUpdatePageNumber = true)
		{
			return new PageBuilder().ProcessPageFragment(context, loc, pageFragment, isLastPage,
				isFirstInReportSection, isLastInReportSection, limit, isUpdatePageNumber);
		}

		private ISectionRegion _initialSectionRegion;
		private bool _isParentSection;

		/// <summary>
		/// Loads the page from its fragment.
		/// </summary>
		/// <param name="context">The context in which the page section is laid out</param>
		/// <param name="pageFragment">The content.</param>
		/// <param name="isLastPage">
		/// <see langword="true" /> to indicate that this is the last page for the report; otherwise <see langword="false" />.
		/// </param>
		/// <param name="isFirstInReportSection">
		/// <see langword="true" /> to indicate that this is the first page for the report section; otherwise <see langword="false" />.
		/// </param>
		/// <param name="isLastInReportSection">
		/// <see langword="true" /> to indicate that this is the last page for the report section; otherwise <see langword="false" />.
		/// </param>
		/// <param name="limit">Limits the layout to the specified page number.</param>
		/// <param name="isUpdatePageNumber">
		/// Determines if the mark should be attached for the certain section in the report.
		/// </param>
		private ILayoutPage ProcessPageFragment(
			LayoutContext2 context,
			Point<int> loc,
			LayoutPage pageFragment,
			bool isLastPage,
			bool isFirstInReportSection,
			bool isLastInReportSection,
			int limit = 0,
			bool isUpdatePageNumber = true)
		{
			_isParentSection = isUpdatePageNumber;
			var pageNo = pageFragment.PageIndex;
			var ser = pageFragment.PageResult;
			var reportSection = context.ReportSection;
			var isGalleyMode = context.GalleyMode;
			bool printHeaderSectionAtThisPage = PageSectionExtensions.PrintOnPage(reportSection.Page.PageHeader, isFirstInReportSection, isLastInReportSection);
			bool printFooterSectionAtThisPage = PageSectionExtensions.PrintOnPage(reportSection.Page.PageFooter, isFirstInReportSection, isLastInReportSection);

			// Header, body and footer share the widest of the three widths, so a narrow body does
			// not clip a wider header.
			int maxWidth = Math.Max(
							ser.Body.Body.Width,
						Math.Max(
							ser.Header?.Body.Size.Width ?? 0,
							ser.Footer?.Body.Size.Width ?? 0));
			var headerSize = Size<int>.Empty;
			if (context.RuntimeHeaderSize != null)
				headerSize = context.RuntimeHeaderSize.Value;
			else if (ser.Header != null)
				headerSize = new Size<int>(maxWidth, ser.Header.Body.Size.Height);
			var footerSize = Size<int>.Empty;
			if (context.RuntimeFooterSize != null)
				footerSize = context.RuntimeFooterSize.Value;
			else if (ser.Footer != null)
				footerSize = new Size<int>(maxWidth, ser.Footer.Body.Size.Height);
			var bodySize = context.IsFplSection ? ser.Body.Body.Size :
								context.RuntimeBodySize ?? new Size<int>(maxWidth, ser.Body.Body.Size.Height);
			// When the header is not printed on this page, its height goes to the body so the page
			// keeps its height; the footer below works the same way. In galley mode the page
			// height is reduced further down instead.
			if (ser.Header != null && !printHeaderSectionAtThisPage && !isGalleyMode)
				bodySize = new Size<int>(bodySize.Width, bodySize.Height + headerSize.Height);
			if (ser.Footer != null && !printFooterSectionAtThisPage && !isGalleyMode)
				bodySize = new Size<int>(bodySize.Width, bodySize.Height + footerSize.Height);

			// A negative margin in the context means it is not set, so the fixed-page margin
			// converted to twips is used, or 0 when there is none.
			int pageLeftMargin = context.LeftMargin < 0 ? (int)(pageFragment.FplMargins?.Left.ToTwips() ?? 0) : context.LeftMargin;
			int pageTopMargin = context.TopMargin < 0 ? (int)(pageFragment.FplMargins?.Top.ToTwips() ?? 0) : context.TopMargin;
			int pageRightMargin = context.RightMargin < 0 ? (int)(pageFragment.FplMargins?.Right.ToTwips() ?? 0) : context.RightMargin;
			int pageBottomMargin = context.BottomMargin < 0 ? (int)(pageFragment.FplMargins?.Bottom.ToTwips() ?? 0) : context.BottomMargin;
			var dim = context.FullPageSize ?? new Size<int>(pageFragment.PageResult.Width, pageFragment.PageResult.Height);
			// In galley mode the page shrinks by each unprinted header or footer, since there is
			// no fixed page height to keep filled.
			if (isGalleyMode)
			{
				//this conceptually header and footer are always printed on body page
				if (ser.Header != null && !printHeaderSectionAtThisPage)
					dim = new Size<int>(dim.Width, dim.Height - headerSize.Height);
				if (ser.Footer != null && !printFooterSectionAtThisPage)
					dim = new Size<int>(dim.Width, dim.Height - footerSize.Height);
			}
			else if (context.AutoHeight && !context.IsFplSection)
			{
				bodySize.Height = ser.Body.Body.Size.Height;
				dim.Height = pageFragment.PageResult.Height;
			}
			var pageMarginsSize = new SizeF(dim.Width + pageLeftMargin + pageRightMargin, dim.Height + pageTopMargin + pageBottomMargin);
			// A fixed-page section with a zero size gets the fixed-page size or the section's
			// configured page width and height.
			if (context.IsFplSection && pageMarginsSize.Width == 0 && pageMarginsSize.Height == 0)
				//Apply Section.Page properties if FplPage are abscent
				pageMarginsSize =
						new SizeF(
							pageFragment?.FplSize?.Width
								?? (float)context.ReportSection.Page.PageWidth.ToTwips(),
							pageFragment?.FplSize?.Height
								?? (float)context.ReportSection.Page.PageHeight.ToTwips());
			var pageCont = new RenderedPage(
				pageMarginsSize,
				pageFragment.OriginalPageIndex,
				pageNo,
				pageFragment.GroupIndex,
				pageFragment.ThemeIndex,
				pageLeftMargin,
				pageTopMargin,
				pageRightMargin,
				pageBottomMargin,
				isLastPage,
				pageFragment?.FplOrientation ?? context.ReportSection.Page.PaperOrientation,
				pageFragment?.FplSize?.Width
					?? (float)context.ReportSection.Page.PageWidth.ToTwips(),
				pageFragment?.FplSize?.Height
					?? (context.AutoHeight
						? pageMarginsSize.Height
						: (float)context.ReportSection.Page.PageHeight.ToTwips()),
				pageFragment?.FplMargins?.Left.ToTwips()
					?? (float)context.ReportSection.Page.LeftMargin.ToTwips(),
				pageFragment?.FplMargins?.Top.ToTwips()
					?? (float)context.ReportSection.Page.TopMargin.ToTwips(),
				pageFragment?.FplMargins?.Right.ToTwips()
					?? (float)context.ReportSection.Page.RightMargin.ToTwips(),
				pageFragment?.FplMargins?.Bottom.ToTwips()
					?? (float)context.ReportSection.Page.BottomMargin.ToTwips(),
				isFirstInReportSection)
			{
				SectionLabel = reportSection.Label
			};

			context = context.CreatePageContext(pageCont);

			var headerUpperLeft = loc;
			// The body's content origin skips the header height whenever a header exists outside
			// galley mode, even on pages where the header is not printed, because the body was
			// grown to cover that space.
			if (printHeaderSectionAtThisPage || (ser.Header != null && !isGalleyMode))
				headerUpperLeft = loc.Offset(0, headerSize.Height);
			// The header and footer sizes are zeroed only after the body's content origin has been
			// computed, so the body rectangle itself starts at the top when the header is not
			// printed.
			if (!printHeaderSectionAtThisPage)
				headerSize = Size<int>.Empty;
			if (!printFooterSectionAtThisPage)
				footerSize = Size<int>.Empty;
			var bodyUpperLeft = loc;
			var bodyLowerLeft = loc.Offset(0, headerSize.Height);
			var footerUpperLeft = loc.Offset(0, bodySize.Height + headerSize.Height);

			// The body is laid out before the header and footer so that any section region met in
			// it can be recorded and the header and footer use that section's context.
			var bodySect = ProcessLayoutPageSection(context.InPageSection(LayoutPageSectionType.SectionBody),
				new Rect<int>(bodyLowerLeft, bodySize), headerUpperLeft, ser.Body.Body);
			if (_initialSectionRegion != null)
				context = context.CreateReportSectionContext(_initialSectionRegion);

			ILayoutSection headerSect = null;
			ILayoutSection footerSect = null;
			if (printHeaderSectionAtThisPage && ser.Header != null)
				headerSect = ProcessLayoutPageSection(context.InPageSection(LayoutPageSectionType.SectionHeader),
					new Rect<int>(bodyUpperLeft, headerSize), bodyUpperLeft, ser.Header.Body);
			if (printFooterSectionAtThisPage && ser.Footer != null)
				footerSect = ProcessLayoutPageSection(context.InPageSection(LayoutPageSectionType.SectionFooter),
					new Rect<int>(footerUpperLeft, footerSize), footerUpperLeft, ser.Footer.Body);
			pageCont.SetSections(new[]
			{
				headerSect,
				bodySect,
				footerSect
			});

			if (context.DeviceCaps.SupportsInteractivity)
				BookmarkBuilder.Build(context.ReportState.Metadata, pageCont);

			// A limit of 0 means no limit; otherwise pages numbered above it are processed but
			// flagged as beyond the limit.
			context.ProcessPage(pageCont, limit == 0 || limit >= pageCont.PageNumber, reportSection);

			// Outline and table-of-contents entries are held back until the last page, when all
			// page numbers are known; the report state is then marked completed.
			if (isLastPage) // build numbering for pages wrapping up the report
			{
				// add postponed outline and toc entries
				if (context.IsInteractive || context.Report.HasNumberingStyle())
					DocumentMapMetadata.Build(context.Report, context.ReportState.Metadata);
				context.ReportState.IsCompleted = true;
				context.OnFinished();
			}

			return pageCont;
		}

		private ILayoutSection ProcessLayoutPageSection(LayoutContext2 context, Rect<int> contentRect, Point<int> loc,
			ILayoutItem fragment)
		{
			var section = new SectionArea(
				context.CurrentPage,
				contentRect,
				context.Report,
				context.PageSection,
				context.ReportSection);
			var areas = ProcessFragment(context, loc, null, section, fragment);
			section.SetChildren(areas);
			return section;
		}

		/// <summary>
		/// Converts the given page fragment into layout page section.
		/// </summary>
		private IEnumerable<ILayoutArea> ProcessFragment(LayoutContext2 context, Point<int> location, Size<int>? size,
			ILayoutArea parent, ILayoutItem fragment, IEnumerable<ILayoutArea> supplemental = null)
		{
			// FPL Item
			if (fragment is EmptyItem frag)
			{
				if (frag.Item is IReportItem nestedReport)
					return new[]
					{
						LayoutAreaBase.New(
							new Rect<int>(),
							new SimpleContentRange2(nestedReport),
							parent,
							Arrangement2.None)
					};
				return Enumerable.Empty<ILayoutArea>();
			}

			// Fit the page fragment to exact area
			if ((context.PageSection == LayoutPageSectionType.SectionFooter ||
					context.PageSection == LayoutPageSectionType.Unknown) &&
				size == null) //the second condition is added for gallery case
			{
				if (((parent.Left + parent.Width) < location.X) ||
					((parent.Top + parent.Height) < location.Y))
					return Enumerable.Empty<ILayoutArea>();

				var width = Math.Min(parent.Left + parent.Width - location.X, fragment.Size.Width);
				var height = Math.Min(parent.Top + parent.Height - location.Y, fragment.Size.Height);
				size = new Size<int>((int)width, (int)height);
			}

			// Get actual content of the fragment
			var content = fragment;
			var arrangement = content.Arrangement;
			// Nested wrappers are unwrapped down to the real content, and the innermost
			// arrangement wins.
			while (content is ArrangedWrapper arrable)
			{
				arrangement = arrable.Arrangement;
				content = arrable.Content;
			}

			context = CreateInitialSectionContext(context, content);

			// Pagination behaviours:
			// visibility, form label placement, alignment
			if (content is TextLayoutArea reportItemPart)
				content = ApplyPagination(context, reportItemPart, parent, supplemental);

			// Create area for leaf content
			if (content is LayoutAreaBase leaf)
			{
				leaf.Location = location;
				leaf.Size = size ?? content.Size;
				leaf.Arrangement = arrangement;
				leaf.Parent = parent;

				if (context.DeviceCaps.SupportsInteractivity)
					InteractivityMapBuilder.FillInteractivityMap(context.TextMetricsProvider, leaf,
						context.DeviceCaps.SupportsInteractiveSorting,
						context.DeviceCaps.SupportsInteractiveParameters);

				return new[] { leaf };
			}

			// Create group with child areas
			if (content is StripeGrid ser)
				return CreateSeriesGroup(context, parent, location, size, ser, arrangement);

			// some report items don't fill padding box so leaving space for padding rendering
			// padding will be rendered as background with border, as in old AR
			var sz = size ?? content.Size;
			var padBox = new Rect<int>(location, sz);
			var contentRange = GetContentRange(context, content, parent);
			// For lines the padding box is replaced by the part of the line that crosses this
			// area, so padding is not rendered for lines.
			if (contentRange?.Owner is ILine line)
			{
				// taking line draw area and abandoning rendering of padding
				padBox = CalculateLineArea(line, padBox, UnitConverter.Size(line), (IStaticContentRange)contentRange);
			}

			leaf = LayoutAreaBase.New(padBox, contentRange, parent, arrangement);

			if (leaf.ReportItem != null)
			{
				if (context.DeviceCaps.SupportsInteractivity)
					InteractivityMapBuilder.FillInteractivityMap(context.TextMetricsProvider, leaf,
						context.DeviceCaps.SupportsInteractiveSorting,
						context.DeviceCaps.SupportsInteractiveParameters);

				// Only items that need their children enumerated get nested areas; other report
				// items become a single leaf.
				if (ReportItemExtensions2.RequireChildrenEnumeration(leaf.ReportItem))
					leaf.SetChildren(ProcessFragment(context, location, leaf, content));
				return new[] { leaf };
			}

			// Content with no report item adds no area level of its own, and its children attach
			// directly to the current parent.
			return ProcessFragment(context, location, parent, content);
		}

		private LayoutContext2 CreateInitialSectionContext(LayoutContext2 context, ILayoutItem fragment)
		{
			ISectionRegion sectionRegion;
			if (fragment.Item is IFixedPageLayoutRange fplAreaContent)
			{
				var page = (IFixedPage)fplAreaContent.Owner;
				sectionRegion = page.Contents[fplAreaContent.GroupIndex];
			}
			else
				sectionRegion = fragment.Item as ISectionRegion;
			return CreateInitialSectionContext(context, sectionRegion);
		}

		private LayoutContext2 CreateInitialSectionContext(LayoutContext2 context, ISectionRegion section)
		{
			if (section != null)
			{
				// Only a region that begins a new section changes the context; when the page
				// counts as the parent section, its page range also restarts from the current page
				// number.
				if (section.NewSection)
				{
					// update numbers from the last rendered page number (-1 in changed)
					if (_isParentSection)
						context.ReportSections.UpdatePageRange(section, context.CurrentPage.PageNumber);

					context = context.CreateReportSectionContext(section);

					// special treatment for complex reports:
					// if there is a more deeper initial section we have to use it
					if (_initialSectionRegion == null) _initialSectionRegion = section;
					if (_initialSectionRegion is IReportItem && !(section is IReportItem))
						_initialSectionRegion = section;
				}
			}

			return context;
		}

		/// <summary>
		/// Processes content pagination behaviours
		/// </summary>
		private static TextLayoutArea ApplyPagination(
			LayoutContext2 context,
			TextLayoutArea content,
			ILayoutArea parent,
			IEnumerable<ILayoutArea> supplemental = null)
		{
			// we aren't interested in pagination hints except text boxes
			if (!(content?.Owner is ITextItem areaOwner))
				return content;

			// fork the toc item to have an individual index
			if (areaOwner is ITocItem tocItem)
			{
				var tocLevel = parent.Parent.ReportItem as ITocList;
				// A table-of-contents item placed under a different list than its parent's is
				// forked to that list's first paragraph at its own index, so each copy keeps a
				// separate index.
				if (content.Parent != null &&
					(ITocList)content.Parent.Parent.ReportItem != tocLevel)
				{
					var firstParagraph = tocLevel.Contents.Skip(tocItem.Index).First().ReportItems.First();
					return content.Fork((ITextItem)firstParagraph);
				}

				return content;
			}

			if (!(areaOwner is IReportItemRender tb))
				return content;

			// Static text boxes and items without rendering services are returned unchanged; only
			// dynamic ones are forked with a rendering state.
			if ((!(areaOwner is ITextBox textbox) ||
					(textbox.Characteristics == TextBoxCharacteristics.Static)) &&
				!tb.Program.RequiresRenderingServices)
				return content;

			var reportItemState = CreateReportItemState(context, parent, supplemental);
			return content.Fork((ITextItem)ReportItemExtensions3.Fork(tb, reportItemState));
		}

		private static RenderingContext CreateReportItemState(
			LayoutContext2 context,
			ILayoutArea parent,
			IEnumerable<ILayoutArea> supplemental = null)
		{
			var pageCont = (RenderedPage)context.CurrentPage;
			return new RenderingContext(context.PageInfo, pageCont.ThemeIndex, parent, supplemental);
		}

		private static IContentRange GetContentRange(LayoutContext2 context, ILayoutItem content, ILayoutArea parent)
		{
			var range = content as IContentRange ?? (content.Item as IContentRange ?? (content.Item is IReportItem ReportItem ? new SimpleContentRange2(ReportItem) : null));
			// update resulting IContentRange if need
			if (content.Item is IPagedContentRange restartingItem && parent.Page != null)
			{
				restartingItem.CurrentPageNumber = parent.Page.PageNumber;
			}
			// ITextContentRange doesn't contain IReportItem
			if (range == null || range is ITextContentRange)
				return range;

			var owner = range.Owner as IReportItemRender;
			if (owner == null)
				return range;

			// processing of static text item fragments as dynamic 
			if (owner.RequiresRenderingServices || range.Owner is CustomReportItemAdapter)
			{
				var state = CreateReportItemState(context, parent);
				var reportItem = ReportItemExtensions3.Fork(owner, state);
				return CreateStaticContentRange(range, reportItem);
			}

			// processing dynamic text item fragments as static 
			return range;
		}

		private static IContentRange CreateStaticContentRange(IContentRange contentRange, IReportItem reportItem)
		{
			if (contentRange is ICustomContentRange customContentRange)
				return customContentRange.Fork((ICustomReportItem)reportItem);
			if (contentRange is FormattedContentRange formattedContentRange)
				return formattedContentRange;
			if (contentRange is IStaticContentRange staticContentRange)
				return new wt(reportItem, staticContentRange);
			if (contentRange is IFixedPageRange sv)
				return new FixedPageSizing.ContentRange(reportItem, sv.GroupIndex, sv.Page);
			return reportItem as IContentRange ?? new SimpleContentRange2(reportItem);
		}

		private IEnumerable<ILayoutArea> ProcessFragment(LayoutContext2 context, Point<int> location, ILayoutArea parent, ILayoutItem fragment)
		{
			switch (fragment)
			{
				// process horizontal canvases
				case PositionedContainer canvas:
					return CreateCanvas(context, parent, location, canvas);

				// process vertical canvases
				case DirectionalComposite vs:
					return CreateVerticalGroup(context, parent, location, vs);

				// process clipped areas
				case FullyArrangedContent clippedFragment:
					return ProcessFragment(context, location, new Size<int>(clippedFragment.Width, clippedFragment.Height),
						parent, clippedFragment.Content);

				// process group-layout collections
				case ILayoutContainer lf:
					return lf.Content.SelectMany(fe => ProcessFragment(context, location, null, parent, fe));
				default:
					return Enumerable.Empty<ILayoutArea>();
			}
		}

		private IEnumerable<ILayoutArea> CreateVerticalGroup(LayoutContext2 context, ILayoutArea parent, Point<int> location,
			DirectionalComposite vs)
		{
			var areasGroup = new List<ILayoutArea>();
			var childLocation = location;
			foreach (ILayoutItem canvasItem in vs.Content)
			{
				areasGroup.AddRange(ProcessFragment(context, childLocation, null, parent, canvasItem));
				// Children are placed one after another, shifted by each child's height or width
				// along the composite's direction.
				childLocation = vs.Direction == LayoutDirection.Vertical
					? childLocation.Offset(0, canvasItem.Height)
					: childLocation.Offset(canvasItem.Width, 0);
			}

			return areasGroup;
		}

		private IEnumerable<ILayoutArea> CreateCanvas(LayoutContext2 context, ILayoutArea parent, Point<int> location, PositionedContainer canvas)
		{
			return from ci in canvas.Items
				   select new { canvasItem = ci, loc = (ci.Position).Offset(location.ToSize()) }
				into temp
				   from area in ProcessFragment(context, temp.loc, null, parent, temp.canvasItem.Content)
				   select area;
		}

		private IEnumerable<ILayoutArea> CreateSeriesGroup(LayoutContext2 context, ILayoutArea parent, Point<int> location, Size<int>? size,
			StripeGrid ser, Arrangement2 arrangement)
		{
			var columns = ser.Columns;
			// A grid without columns produces no area, which also keeps the row and column arrays
			// from being built empty.
			if (columns.Count == 0) return Enumerable.Empty<ILayoutArea>();
			int colNum = columns.Count;
			int rowNum = ser.RowCount;
			var sz = size ?? ser.Size;
			var dataRect = new Rect<int>(location, sz);

			context = CreateInitialSectionContext(context, ser);
			var colSizes = ser.Columns
				.Select(fe => fe.Size)
				.ToArray();

			var contentRange = GetContentRange(context, ser, parent);
			var seriesContainerArea = new GridArea(dataRect, parent, rowNum, colNum, arrangement, colSizes)
			{ ContentRange = contentRange };

			var cells = new ICellSpan[rowNum * colNum];

			// Offsets are running sums with a leading zero, so rowOff[i] is the top of row i and
			// rowOff[rowNum] the total height. With heights 100, 200 the offsets are 0, 100, 300.
			var rowOff = new int[rowNum + 1];
			var colOff = new int[colNum + 1];
			for (int i = 1; i <= rowNum; i++)
				rowOff[i] = rowOff[i - 1] + ser.Heights[i - 1];
			for (int i = 1; i <= colNum; i++)
				colOff[i] = colOff[i - 1] + ser.Columns[i - 1].Size;

			var plugs = new CellList[colNum];
			for (int r = 0; r < rowNum; r++)
			{
				var sec = ser.GetRowSection(r);
				context = CreateInitialSectionContext(context, sec);

				var sectionArea = new GridCellList(dataRect, seriesContainerArea, arrangement);
				var areasGroup = new List<ICellSpan>(colNum);

				for (int c = 0; c < colNum; c++)
				{
					// Each column has one list, created on the first row and reused below, so the
					// cells of a column across all rows are passed as the supplemental areas to
					// their content.
					if (r == 0)
						plugs[c] = new CellList();

					var plug = plugs[c];
					var tableCell = ser.GetCell(r, c);
					// Missing or empty slots, such as those covered by a span, get no area and
					// leave a null entry in the cells array.
					if (tableCell == null || tableCell.IsEmpty)
						continue;

					var loc = new Point<int>(location.X + colOff[c], location.Y + rowOff[r]);
					// A spanning cell's size is the offset difference across its span. A cell in
					// column 0 with ColSpan 2 over widths 300 and 400 is 700 wide; indexing c +
					// ColSpan needs spans that stay inside the grid.
					var sz2 =
						new Size<int>(colOff[c + tableCell.ColSpan] - colOff[c],
							rowOff[r + tableCell.RowSpan] - rowOff[r]);
					var child =
						ProcessFragment(context, loc, sz2, sectionArea, tableCell.CellContent, plug).FirstOrDefault();
					// Cells are stored row-major, so row 1 column 2 of a 4-column grid is at index
					// 6.
					var index = c + (r * colNum);
					if (child != null)
					{
						cells[index] = GridArea.NewCell(child, tableCell.RowSpan, tableCell.ColSpan);
						areasGroup.Add(cells[index]);
						plug.Add(cells[index]);
					}
					else
					{
						// When the content yields no area, a placeholder still occupies the slot
						// so the column list keeps its row order; it is not added to the row's own
						// cell list.
						cells[index] = new GridCell2(new Rect<int>(loc, sz2), sectionArea, tableCell.ColSpan,
							tableCell.RowSpan);
						plug.Add(cells[index]);
					}
				}

				sectionArea.SetCells(areasGroup.ToArray());
			}

			seriesContainerArea.SetCells(cells);

			return new[] { seriesContainerArea };
		}

		/// <summary>
		/// Calculates line area
		/// </summary>
		/// <param name="line">The line.</param>
		/// <param name="areaBounds">The area bounds.</param>
		/// <param name="lineSize">Size of the line.</param>
		/// <param name="contentRange">The content range.</param>
		private static Rect<int> CalculateLineArea(
			ILine line,
			Rect<int> areaBounds,
			Size<int> lineSize,
			IStaticContentRange contentRange)
		{
			// The rectangle is the visible slice of the whole line in line-local coordinates,
			// taken from the range start offsets; width and height are clamped to at least 1 so a
			// zero-thickness slice of a horizontal or vertical line still has edges to intersect.
			var contentRect = new Rect<int>(
				(int)contentRange.StartHorzRange,
				(int)contentRange.StartVertRange,
				Math.Max(1, areaBounds.Width),
				Math.Max(1, areaBounds.Height));

			// A negative line width or height means the line runs right-to-left or bottom-to-top,
			// so the start and end points are swapped on that axis to keep the segment on the real
			// diagonal.
			var hDirPositive = (UnitConverter.ToLayoutUnits(line.Width) >= 0);
			var vDirPositive = (UnitConverter.ToLayoutUnits(line.Height) >= 0);
			var line1 = new Line<int>(
				new Point<int>(hDirPositive ? 0 : lineSize.Width, vDirPositive ? 0 : lineSize.Height),
				new Point<int>(hDirPositive ? lineSize.Width : 0, vDirPositive ? lineSize.Height : 0));

			var xIntersectionCoords = new List<int>();
			var yIntersectionCoords = new List<int>();

			Action<Line<int>, Line<int>> handler = (line0, line2) =>
			{
				if (!GeometryExtensions.Intersects(line0, line2, out var intersectingPoint))
					return;
				xIntersectionCoords.Add(intersectingPoint.X);
				yIntersectionCoords.Add(intersectingPoint.Y);
			};

			var s = new Line<int>(new Point<int>(contentRect.Left, contentRect.Top + contentRect.Height),
				new Point<int>(contentRect.Left, contentRect.Top));
			handler(s, line1);

			s = new Line<int>(new Point<int>(contentRect.Left, contentRect.Top),
				new Point<int>(contentRect.Left + contentRect.Width, contentRect.Top));
			handler(s, line1);

			s = new Line<int>(new Point<int>(contentRect.Left + contentRect.Width, contentRect.Top),
				new Point<int>(contentRect.Left + contentRect.Width, contentRect.Top + contentRect.Height));
			handler(s, line1);

			s = new Line<int>(new Point<int>(contentRect.Left, contentRect.Top + contentRect.Height),
				new Point<int>(contentRect.Left + contentRect.Width, contentRect.Top + contentRect.Height));
			handler(s, line1);

			// Fewer than two edge crossings means the line does not pass through this slice, so an
			// empty rectangle is returned and nothing of the line is drawn here.
			if (xIntersectionCoords.Count < 2)
				return new Rect<int>();

			var topLeft = new Point<int>(xIntersectionCoords.Min(), yIntersectionCoords.Min());
			var bottomRight = new Point<int>(xIntersectionCoords.Max(), yIntersectionCoords.Max());
			// The crossings are in line-local coordinates; these shift them back by the offset
			// between the area bounds and the slice. For example, with the area at Left 500 and
			// the slice starting at 200, a crossing at x 250 maps to 550.
			Func<int, int> xf = x => x + (areaBounds.Left - contentRect.Left);
			Func<int, int> yf = y => y + (areaBounds.Top - contentRect.Top);

			// Width and height are the spread of the crossings, so a diagonal cut by the top and
			// right edges yields a box spanning only the drawn part.
			return new Rect<int>(xf(topLeft.X), yf(topLeft.Y), bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
		}
	}
}
