/*
 * Builds layouts for report bodies, page sections and subreports on top of the CanvasLayout
 * helpers. BodyLayout places a body's items on one canvas, or on columns when the body has more
 * than one column and a size is given. SubreportLayout substitutes an error or no-rows text box
 * when needed. It also points the subreport's bookmark lookups at the parent report when the two
 * use separate service containers. It then stacks one layout per visible section, with page breaks
 * between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Layout;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
	internal static class ReportLayouts
	{
		public static SegmentFactory<SegmentFactory<ILayoutItem>> BodyLayout(this LayoutContext2 context, IBody body, object item, Size<int> contentSize, Size<int>? size, bool consumeWhiteSpace, bool? isInFpl = null)
		{
			// Columns are used only when a size is supplied; otherwise a multi-column body is laid
			// out as one canvas.
			if (body.Columns > 1 && size != null)
			{
				var columnsCount = body.Columns;
				var columnSpacing = body.ColumnSpacing.ToLayoutUnits();
				var minSize = System.Math.Max(ColumnLayout.CalculateColumnSize(columnsCount, columnSpacing, size.Value.Width), GetMinReportItemsWidth(body.ReportItems));
				return context.GetBodyLayoutColumns(body, item, contentSize, minSize);
			}
			var bodyContext = context.EnterBodyContext(isInFpl);
			// When the first item is a FixedPage, AutoSize is forced on regardless of the context.
			var isFixedPage = body.ReportItems.FirstOrDefault() is GrapeCity.ActiveReports.Rendering.Components.FixedPage;
			return body.ReportItems.Canvas(bodyContext, new CanvasLayout.CanvasConfig(item){AutoSize = bodyContext.AutoHeight || bodyContext.GalleyMode || isFixedPage, CanGrow = true, CanShrink = true, Width = contentSize.Width, Height = contentSize.Height, ConsumeWhiteSpace = consumeWhiteSpace});
		}
		private static SegmentFactory<SegmentFactory<ILayoutItem>> GetBodyLayoutColumns(this LayoutContext2 context, IBody body, object item, Size<int> contentSize, int minSize)
		{
			int columnsCount = body.Columns;
			int columnSpacing = body.ColumnSpacing.ToLayoutUnits();
			var columnContext = context.EnterColumnContext(minSize).EnterBodyContext(false);
			return ColumnLayout.Cols(body.ReportItems.Canvas(columnContext, item, contentSize.Width, contentSize.Height), columnsCount, columnSpacing, minSize, item);
		}
		/// <summary>
		/// The items are sorted by left edge, and the right edge of the chain that abuts from the
		/// first item is returned. For example, [0,100), [100,250) and [300,400) give 250, while
		/// any overlap such as [0,100) with [50,80) gives 0. A negative width counts as zero.
		/// </summary>
		private static int GetMinReportItemsWidth(IEnumerable<IReportItem> items)
		{
			var ranges = items.Select(item =>
			{
				var left = item.Left.ToLayoutUnits();
				var width = item.Width.ToLayoutUnits();
				return new Range2<int, int>(left, width >= 0 ? left + width : left);
			}).OrderBy(range => range.Left).ToList();
			if (ranges.Count == 0)
			{
				return 0;
			}
			int maxRight = ranges[0].Right;
			for (int i = 1; i < ranges.Count; i++)
			{
				var line = ranges[i];
				if (line.Left == maxRight)
				{
					maxRight = System.Math.Max(maxRight, line.Right);
				}
				else if (line.Left < maxRight)
				{
					return 0;
				}
				else
				{
					break;
				}
			}
			return maxRight;
		}
		public static SegmentFactory<SegmentFactory<ILayoutItem>> PageSectionLayout(this LayoutContext2 context, IPageSection section, int pageWidth, bool consumeWhiteSpace = false)
		{
			var height = section.Height.ToLayoutUnits();
			// Section canvases may shrink but never grow, and vertical white space is never
			// consumed.
			var result = section.ReportItems.Canvas(context, new CanvasLayout.CanvasConfig(section){Width = pageWidth, Height = height, CanGrow = false, CanShrink = true, ConsumeWhiteSpaceH = consumeWhiteSpace, ConsumeWhiteSpaceV = false, AutoSize = context.AutoHeight || context.GalleyMode});
			// A successful slice reports a height of at most the section height. For example, with
			// a height of 500, a request of 800 reports 500 and a request of 300 reports 300;
			// failed slices pass through unchanged.
			ILayoutSegment<SegmentFactory<ILayoutItem>> canvasProvider(int x)
			{
				var item = result(x);
				if (!item.IsFailed)
				{
					return SliceResults.Complete(System.Math.Min(x, height), item.Body, EndSection.None);
				}
				return item;
			}
			return new SegmentFactory<SegmentFactory<ILayoutItem>>(canvasProvider).Arrange(context.IsFpl);
		}
		public static SegmentFactory<SegmentFactory<ILayoutItem>> SubreportLayout(this LayoutContext2 context, ISubreport subreport, int width, int height)
		{
			// An error text box takes priority, then a no-rows text box, which is used only when
			// its content value is non-empty.
			if (subreport.ProcessedWithError)
			{
				return context.ComposeLayout(subreport.ErrorTextBox, width, height);
			}
			if (!string.IsNullOrEmpty(subreport.NoRowsTextBox?.ContentValue) && subreport.NoRows)
			{
				return context.ComposeLayout(subreport.NoRowsTextBox, width, height);
			}
			var report = subreport.Report;
			var subreportServiceContainer = report.GetService<IServiceContainer>();
			var parentServiceContainer = context.Report.GetService<IServiceContainer>();
			// Bookmark page lookups from the subreport are forwarded to the parent report so that
			// they resolve against the parent's pages.
			if (subreportServiceContainer != parentServiceContainer)
			{
				subreportServiceContainer.ReplaceService<IBookmarkService>(new BookmarkServiceProxy(context.Report));
			}
			var sectionLayouts = ((ReportBase)subreport.Report).VisibleReportSections.Select(section =>
			{
				var sectionWidth = section.Width.ToLayoutUnits();
				var containerSize = LayoutContext2.ComputeContainerSize(section.Body);
				if (context.IsFpl)
				{
					// In an Fpl context, a subreport smaller than its section body's container
					// size throws.
					if (width < containerSize.Width || height < containerSize.Height)
					{
						throw LayoutException.SubreportTooSmall(subreport.Name, report.Name);
					}
				}
				// Per section, columns are tried first, then a fixed page, then a plain body.
				if (section.Body.Columns > 1)
				{
					return GetSectionLayoutColumns(context, width, section, containerSize);
				}

				var fixedPage = section.Body?.ReportItems?.FirstOrDefault(x => x is IFixedPage) as IFixedPage;
				if (fixedPage != null)
				{
					return SubReportFplLayout(context, subreport, width, height, section, fixedPage, report);
				}

				// The content is never smaller than the section: a 600-wide section in a 400-wide
				// subreport gives 600.
				var contentSize = new Size<int>(System.Math.Max(sectionWidth, width), System.Math.Max(containerSize.Height, height));
				var pageSize = new PlaceholderReportItem(section.Body);
				return context.EnterSection(section).BodyLayout(section.Body, pageSize, contentSize, contentSize, report.ConsumeContainerWhitespace, false);
			});
			// Section layouts are built lazily and separated by page breaks that end with
			// EndSection.PageBreak.
			return LayoutHelpers.VerticalStack(LayoutCombinators.ApplyPageBreak(LazyListExtensions.ToLazyList(sectionLayouts), PageBreakLocation.Between, EndSection.PageBreak), subreport);
		}
		private static SegmentFactory<SegmentFactory<ILayoutItem>> SubReportFplLayout(LayoutContext2 context, ISubreport subreport, int width, int height, ReportSectionBase body, IFixedPage fixedPage, IReport report)
		{
			if (context.IsFpl)
			{
				var bodyWidth = body.Width - (body.Page.LeftMargin + body.Page.RightMargin);
				var bodyHeigth = body.Body.Height - (body.Page.TopMargin + body.Page.BottomMargin);

				// The body size less the page margins must fit the available space; otherwise a
				// text box covering the subreport shows a localized message, or the resource
				// string when no localized text is available.
				if (bodyWidth.ToLayoutUnits() > width || bodyHeigth.ToLayoutUnits() > height)
				{
					var lts = context.Report.GetService<GrapeCity.ActiveReports.Extensibility.Rendering.ILocalizedTextService>();
					var message = string.Format(lts?.GetLocalizedText("FplSubreportInvalidSize") ?? GrapeCity.ActiveReports.Rendering.Properties.Resources.FplSubreportInvalidSize, bodyWidth, bodyHeigth);
					var messageTextBox = ReportItemExtensions3.CreateCoveringTextBox(subreport as IReportItemRender, message);

					return context.ComposeLayout(messageTextBox, width, height);
				}
			}

			var size = FixedPageSizing.GetSize(context, fixedPage);
			var pageSize = new PlaceholderReportItem(body.Body);

			return context.EnterSection(body).BodyLayout(body.Body, pageSize, size, size, report.ConsumeContainerWhitespace, true);
		}

		private static SegmentFactory<SegmentFactory<ILayoutItem>> GetSectionLayoutColumns(LayoutContext2 context, int width, ReportSectionBase section, Size<int> containerSize)
		{
			var w = section.Width.ToLayoutUnits();
			var h = section.Body.Height.ToLayoutUnits();
			var size = new Size<int>(w, h);
			// The column minimum is the larger of the computed column size, over at least the
			// requested width, and the body's container width.
			var minSize = System.Math.Max(ColumnLayout.CalculateColumnSize(section.Body.Columns, section.Body.ColumnSpacing.ToLayoutUnits(), System.Math.Max(w, width)), containerSize.Width);
			return context.EnterSection(section).GetBodyLayoutColumns(section.Body, new PlaceholderReportItem(section.Body), size, minSize);
		}

		/// <summary>
		/// The parent's bookmark service is looked up on first use and cached; while it is missing,
		/// the lookup repeats and page numbers resolve to null.
		/// </summary>
		private sealed class BookmarkServiceProxy : IBookmarkService
		{
			private readonly IReport parentReport;
			private IBookmarkService parentBookmarkService;
			private IBookmarkService ParentBookmarkService => parentBookmarkService ?? (parentBookmarkService = parentReport.GetService<IBookmarkService>());
			public BookmarkServiceProxy(IReport parentReport)
			{
				// A null parent report is rejected at construction.
				if (parentReport == null)
				{
					throw new ArgumentException("parentReport");
				}
				this.parentReport = parentReport;
			}
			public int? ResolvePageNumber(string bookmark)
			{
				if (ParentBookmarkService == null)
				{
					return null;
				}
				return ParentBookmarkService.ResolvePageNumber(bookmark);
			}
		}
	}
}
