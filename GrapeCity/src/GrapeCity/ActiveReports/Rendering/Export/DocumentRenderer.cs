/*
 * Turns a report's layout pages into output pages made by an IGenerator. Render adjusts the
 * caller's PageControllerSettings, builds a target device and a page controller, gets a layout
 * tree (reused from a LayoutTreeKeeper or built by the layout engine), then draws either each
 * layout page on its own (galley mode) or logical pages combined by the controller. Every page
 * canvas wraps a generator page together with an optional delayed-content queue and link renderer;
 * after the pages are drawn, the delayed content and the bookmarks are rendered. A keeper caches
 * the layout tree between calls and can also stop rendering at a given page number, alongside the
 * cancellation token.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ImageRenderers;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Export
{
	/// <summary>
	/// Specifies the source of a report and output container to export it to.
	/// </summary>
	public sealed class DocumentRenderer
	{
		private readonly IReport _report;
		private readonly IGenerator _generator;
		private readonly ILayoutEngine _engine;
		private readonly CancellationToken _cancel;
		/// <summary>
		/// Only the four-argument public constructor changes this; when true, GetLayoutTree wraps
		/// the layout pages with ForceInBackground and Memoize.
		/// </summary>
		private readonly bool _forceInBackground = true;

		/// <summary>
		/// Leaves _forceInBackground at its default of true.
		/// </summary>
		internal
		DocumentRenderer(IReport report, IGenerator generator, ILayoutEngine engine, CancellationToken cancel)
		{
			_cancel = cancel;
			_report = report;
			_generator = generator;
			_engine = engine;
		}

		public DocumentRenderer(IReport report, IGenerator generator, CancellationToken cancel, bool forceInBackground)
			: this(report, generator, cancel)
		{
			_forceInBackground = forceInBackground;
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>		
		public DocumentRenderer(IReport report, IGenerator generator, CancellationToken cancel)
			: this(report, generator, ((ILayoutEngineFactory)report.GetService(typeof(ILayoutEngineFactory))).GetLayoutEngine(), cancel)
		{
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>		
		public DocumentRenderer(IReport report, IGenerator generator)
			: this(report, generator, CancellationToken.None)
		{
		}

		/// <summary>
		/// Renders report to the container given
		/// </summary>
		/// <param name="target">Specify the kind of device the report should be rendered to adjust measures and vector drawing for.</param>
		/// <param name="includePageMargins">Specifies whether paper margins should be rendered or should not.</param>
		/// <param name="pageSettings">PageController settings</param>
		/// <param name="watermark"> Watermark settings</param>
		/// <param name="evalPosition">Text which is shown if the report cannot be rendered on the current target device should be shown on the top or on the bottom of the page.</param>
		/// <param name="keeper">Keeper which contains LayoutTree and other helping methods</param>
		public void Render(TargetDeviceKind target, bool includePageMargins, PageControllerSettings pageSettings, WatermarkSettings watermark = null, EvalPosition evalPosition = EvalPosition.Bottom, LayoutTreeKeeper keeper = null)
		{
			// Same as the overload below with no progress reporting.
			Render(target, includePageMargins, pageSettings, null, watermark, evalPosition, keeper);
		}

		/// <summary>
		/// Renders report to the container given
		/// </summary>
		/// <param name="target">Specify the kind of device the report should be rendered to adjust measures and vector drawing for.</param>
		/// <param name="includePageMargins">Specifies whether paper margins should be rendered or should not.</param>
		/// <param name="pageSettings">PageController settings</param>
		/// <param name="progress">Report an <see cref="ProgressInfo"/> value to indicate execution progress as it is generated. </param>
		/// <param name="watermark"> Watermark settings</param>
		/// <param name="evalPosition">Text which is shown if the report cannot be rendered on the current target device should be shown on the top or on the bottom of the page.</param>
		/// <param name="keeper">Keeper which contains LayoutTree and other helping methods</param>
		public void Render(TargetDeviceKind target, bool includePageMargins, PageControllerSettings pageSettings, IProgress<ProgressInfo> progress, WatermarkSettings watermark = null, EvalPosition evalPosition = EvalPosition.Bottom, LayoutTreeKeeper keeper = null)
		{
			// Throws InvalidCastException if the report is not a ReportBase.
			var report = (ReportBase)_report;

			// For generators that implement IWatermarkSupported, the watermark is dropped here, so
			// neither RenderPages nor RenderGalleyMode draws it.
			if (_generator is IWatermarkSupported)
			{
				watermark = null;
			}

			// One fixed-page section is enough to force pagination even when the caller asked for
			// galley output; this and the next lines change the caller's settings object.
			pageSettings.IsPaginated = pageSettings.IsPaginated || report.ReportSections.Any(a => a.IsFixedPage());

			if (!pageSettings.IsPaginated)
			{
				pageSettings.PrintLayoutMode = PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage;
			}

			// SizeToFit survives only if every section body has one column; a single two-column
			// body turns it off.
			pageSettings.SizeToFit = pageSettings.SizeToFit && report.ReportSections.All(a => a.Body.Columns == 1);

			// Passed to CombinePages so it can read each layout page's size.
			SizeF GetSize(ILayoutPage a)
			{
				return new SizeF(a.Width, a.Height);
			}

			var info = CreateSupportedPageInfo(includePageMargins, pageSettings);
			var device = new TargetDevice(target, _generator.InteractivitySupport, info, pageSettings.IsPaginated, _generator.ProfessionalEdition);

			// A cached tree is reused only if it was built with the same pagination and report
			// version; otherwise it is cleared, so GetLayoutTree rebuilds it and stores the new
			// one.
			if (keeper != null)
			{
				if (keeper.IsPaginated != pageSettings.IsPaginated || keeper.Version != _report.Version)
				{
					keeper.LayoutTree = null;
					keeper.IsPaginated = pageSettings.IsPaginated;
				}
			}

			// For layouts other than one logical page per physical page, this also sets
			// pageSettings.SizeToFit to true; CreateSupportedPageInfo has already read SizeToFit
			// above.
			var controller = CreatePageController(pageSettings, report);

			// The queue is made only outside booklet mode, for generators that support delayed
			// content, for reports with delayed values or a numbering style, and only when there
			// is no delayed visibility or style. Otherwise it stays null and the canvases get
			// null.
			var delayedContent = (pageSettings.PrintLayoutMode != PrintLayoutMode.BookletMode
								  && _generator.IsDelayedContentSupported
								  && (report.HasDelayedValues || _report.HasNumberingStyle())
								  && !(_report.HasDelayedVisibility() || _report.HasDelayedStyle())

								  ) ? new DelayedContentQueue() : null;
			// Links and bookmarks are rendered only when the generator supports some
			// interactivity.
			var reportHeader =
				_generator.InteractivitySupport != InteractivityKind.NoInteractivity
					? new InteractiveLinkRenderer(_generator, controller)
					: null;

			// The generator is initialised before the layout tree is requested.
			_generator.Init(_report);

			var layoutTree = GetLayoutTree(keeper, device, _cancel);
			var evalMessage = new EvalMessageInfo(layoutTree.EvaluationMessage, includePageMargins,
			                                      evalPosition, (_report as RenderedReport)?.CustomEvaluationMessageFont);

			// When delayed content cannot be handled inline, the page sequence is enumerated fully
			// up front; booklet mode does the same because it needs the page count.
			var needReacquire = !_generator.IsDelayedContentSupported || _report.HasDelayedStyle() || _report.HasDelayedVisibility();
			var pages = layoutTree.Pages;

			if (needReacquire || pageSettings.PrintLayoutMode == PrintLayoutMode.BookletMode)
			{
				pages = pages.WithCancellation(_cancel).ToList();
				// A cancellation during that enumeration returns before any page, delayed content
				// or bookmark is rendered.
				if (_cancel.IsCancellationRequested)
				{
					return;
				}
			}

			// Galley mode bypasses the page controller, but it ends with the same delayed-content
			// and bookmark steps as the paginated path.
			if (!pageSettings.IsPaginated)
			{
				RenderGalleyMode(pageSettings, watermark, keeper, device, reportHeader, layoutTree,
				                 evalMessage, delayedContent);
				delayedContent?.RenderDelayedContent(new BookmarkService(layoutTree.MetadataDictionary, _report.StartPageNumber), _generator.MetricsProvider);
				reportHeader?.RenderBookmarks(layoutTree.MetadataDictionary);
				return;
			}

			if (pageSettings.PrintLayoutMode == PrintLayoutMode.BookletMode)
			{
				// Safe to count here because booklet mode has already turned pages into a list.
				reportHeader?.SetBookletPagesCount(pages.Count());
			}

			// pageNum drives the keeper's cancellation check and progress reporting; ind is the
			// 1-based index passed to NewPage. Both checks below break out of the loop, so ind
			// always equals pageNum when a canvas is made.
			var pageNum = 0;
			var ind = 1;

			// Null when the tree has no metadata, whereas the final delayed-content step builds
			// its own service regardless.
			var bookmarkService = layoutTree.MetadataDictionary != null
									? new BookmarkService(layoutTree.MetadataDictionary, _report.StartPageNumber)
									: null;

			// CombinePages groups layout pages into logical pages according to the print layout
			// mode and the page range.
			foreach (var logicalPage in controller.CombinePages(pages, GetSize))
			{
				++pageNum;
				if (keeper != null && keeper.IsCancelled(pageNum))
				{
					break;
				}
				if (_cancel.IsCancellationRequested)
				{
					break;
				}

				// The canvas takes the size of the combined logical page, not that of any single
				// layout page.
				var size = new SizeF(logicalPage.Width, logicalPage.Height);
				var canvas = CreatePageCanvas(ind++, size, delayedContent, reportHeader);
				using (canvas as IDisposable)
				{
					RenderPages(
						new GraphicsRenderContext(device, canvas,
												  _generator.MetricsProvider, _generator.RenderersFactory, bookmarkService,
					              evalMessage, true, true, true),
						size, logicalPage, watermark);
				}
				// The second argument is true when this logical page holds the document's last
				// layout page.
				progress?.Report(new ProgressInfo(pageNum, logicalPage.Content.Any(a => a.Content.IsLastInDocument)));
			}

			// Also runs after a cancellation break, so content deferred on the pages already drawn
			// is still completed.
			delayedContent?.RenderDelayedContent(new BookmarkService(layoutTree.MetadataDictionary, _report.StartPageNumber), _generator.MetricsProvider);
			reportHeader?.RenderBookmarks(layoutTree.MetadataDictionary);
		}

		/// <summary>
		/// Converts the string lengths in the settings into twips in a PrintLayoutSettings. A null
		/// settings object gives a plain single-page layout.
		/// </summary>
		internal static PageLayout CreatePageController(PageControllerSettings pageSettings, ReportBase report = null)
		{
			var controller = new PrintLayoutSettings { PrintLayoutMode = PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage };

			if (pageSettings == null)
			{
				return PageLayout.Create(controller);
			}

			// Non-paginated output always maps one logical page to one physical page.
			controller.PrintLayoutMode = pageSettings.IsPaginated ? pageSettings.PrintLayoutMode : PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage;

			if (controller.PrintLayoutMode == PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage)
			{
				controller.Sizing = pageSettings.IsPaginated && pageSettings.SizeToFit ? PageSizing.ShrinToFit : PageSizing.None;
			}
			else
			{
				// Multi-page layouts always fit pages, and SizeToFit is written back to the
				// caller's settings.
				controller.Sizing = PageSizing.Fit;
				pageSettings.SizeToFit = true;
			}

			// StartPage values below 1 become 0.
			controller.StartPage = pageSettings.StartPage >= 1 ? pageSettings.StartPage : 0;

			// EndPage 0 means no end. With StartPage 3: EndPage 2 throws, EndPage 0 becomes
			// int.MaxValue and EndPage 5 stays 5; with StartPage 0 and EndPage 0, EndPage stays 0.
			if (pageSettings.EndPage != 0
				&& pageSettings.EndPage < controller.StartPage)
			{
				throw new ArgumentException(Resources.LastPageLessStartPage);
			}

			controller.EndPage = pageSettings.EndPage >= controller.StartPage
										? pageSettings.EndPage
										: int.MaxValue;

			// Empty or null strings give 0 for the sizes and margins below.
			controller.PageWidth = !String.IsNullOrEmpty(pageSettings.PageWidth)
										? (int)((Length)pageSettings.PageWidth)
				.ToTwips()
										: 0;
			controller.PageHeight = !String.IsNullOrEmpty(pageSettings.PageHeight)
										 ? (int)((Length)pageSettings.PageHeight)
														  .ToTwips()
										 : 0;

			controller.MarginLeft = !String.IsNullOrEmpty(pageSettings.MarginLeft)
										 ? (int)((Length)pageSettings.MarginLeft)
														  .ToTwips()
										 : 0;
			controller.MarginRight = !String.IsNullOrEmpty(pageSettings.MarginRight)
										  ? (int)((Length)pageSettings.MarginRight)
														   .ToTwips()
										  : 0;
			controller.MarginBottom = !String.IsNullOrEmpty(pageSettings.MarginBottom)
										   ? (int)((Length)pageSettings.MarginBottom)
															.ToTwips()
										   : 0;
			controller.MarginTop = !String.IsNullOrEmpty(pageSettings.MarginTop)
										? (int)((Length)pageSettings.MarginTop)
														 .ToTwips()
										: 0;

			// In paginated size-to-fit mode, missing values come from the first report section's
			// page. Sizes are replaced whenever they are 0, but margins only when their string was
			// empty, so an explicit zero margin is kept.
			if (report != null && pageSettings.IsPaginated && pageSettings.SizeToFit)
			{
				var section = report.ReportSections[0];

				if (controller.PageWidth == 0)
				{
					controller.PageWidth = (int)section.Page.PageWidth.ToTwips();
				}

				if (controller.PageHeight == 0)
				{
					controller.PageHeight = (int)section.Page.PageHeight.ToTwips();
				}

				if (String.IsNullOrEmpty(pageSettings.MarginLeft))
				{
					controller.MarginLeft = LengthExtensions.ToTwipsInt(section.Page.LeftMargin);
				}

				if (String.IsNullOrEmpty(pageSettings.MarginRight))
				{
					controller.MarginRight = LengthExtensions.ToTwipsInt(section.Page.RightMargin);
				}

				if (String.IsNullOrEmpty(pageSettings.MarginTop))
				{
					controller.MarginTop = LengthExtensions.ToTwipsInt(section.Page.TopMargin);
				}

				if (String.IsNullOrEmpty(pageSettings.MarginBottom))
				{
					controller.MarginBottom = LengthExtensions.ToTwipsInt(section.Page.BottomMargin);
				}
			}

			return PageLayout.Create(controller);
		}

		/// <summary>
		/// Each layout page placed on the logical page is drawn under its own transform and clipped
		/// to the logical page. Push/PopState restores the canvas, so the next item's transform
		/// starts again from the base.
		/// </summary>
		private static void RenderPages(GraphicsRenderContext context, SizeF size,
										PageLayout.Page<ILayoutPage> pages, WatermarkSettings watermark = null)
		{
			var clipRectangle = new RectangleF(PointF.Empty, size);
			foreach (var pageItem in pages.Content)
			{
				context.Canvas.PushState();
				context.Canvas.IntersectClip(clipRectangle);
				context.Canvas.Transform = context.Canvas.Transform * pageItem.Transform;
				GraphicalRenderer.RenderPage(context, pageItem.Content);
				// Drawn once per placed layout page, under that page's transform.
				watermark?.Draw(context.Canvas, clipRectangle);
				context.Canvas.PopState();
			}
		}

		/// <summary>
		/// Rejects pages before the start page, pages after the end page, and pages with no
		/// positive width or height.
		/// </summary>
		private bool CheckGalleyModeCanRender(PageControllerSettings pageSettings, int pageNum, ILayoutPage page)
		{
			if (pageSettings.StartPage > 0 && pageNum < pageSettings.StartPage)
			{
				return false;
			}

			if (pageSettings.EndPage > 0 && pageNum > pageSettings.EndPage)
			{
				return false;
			}

			if (page.Width <= 0 || page.Height <= 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// pageNum counts every layout page, including skipped ones, and is passed to NewPage; with
		/// StartPage 3 the first page drawn gets index 3.
		/// </summary>
		private void RenderGalleyMode(PageControllerSettings pageSettings, WatermarkSettings watermark, LayoutTreeKeeper keeper, TargetDevice device, InteractiveLinkRenderer reportHeader, ILayoutTree layoutTree,
									  EvalMessageInfo evalMessage, DelayedContentQueue delayedContent)
		{
			BookmarkService bookmarkService = null;
			if (layoutTree.MetadataDictionary != null)
			{
				bookmarkService = new BookmarkService(layoutTree.MetadataDictionary, _report.StartPageNumber);
			}

			int pageNum = 0;
			foreach (var layoutTreePage in layoutTree.Pages)
			{
				pageNum++;
				// Returning here skips the rest of this method only; Render still renders delayed
				// content and bookmarks afterwards.
				if (keeper != null && keeper.IsCancelled(pageNum))
				{
					return;
				}
				// Pages before the start page are skipped.
				if (pageSettings.StartPage > 0 && pageNum < pageSettings.StartPage)
				{
					continue;
				}
				// The first page past the range or with no size stops rendering, so later pages
				// are never drawn.
				if (!CheckGalleyModeCanRender(pageSettings, pageNum, layoutTreePage))
				{
					return;
				}
				var size = new SizeF(layoutTreePage.Width, layoutTreePage.Height);
				var canvas = CreatePageCanvas(pageNum, size, delayedContent, reportHeader);
				using (canvas as IDisposable)
				{
					canvas.PushState();
					canvas.IntersectClip(new RectangleF(PointF.Empty, size));
					// Pages are drawn with Renderer.RenderPage and no extra transform, unlike
					// GraphicalRenderer in the paginated path.
					Renderer.RenderPage(new GraphicsRenderContext(device, canvas, _generator.MetricsProvider, _generator.RenderersFactory, bookmarkService, evalMessage, true, true, true), layoutTreePage);
					watermark?.Draw(canvas, new RectangleF(PointF.Empty, size));
					canvas.PopState();
				}
			}
		}

		/// <summary>
		/// Describes the output page to the target device in twips.
		/// </summary>
		private SupportedPageInfo CreateSupportedPageInfo(bool includePageMargins, PageControllerSettings pageSettings)
		{
			// Size-to-fit sends all zeros and applies margins to the body.
			if (pageSettings.SizeToFit)
			{
				return new SupportedPageInfo(0, 0, 0, 0, 0, 0)
				{
					MarginsApplyMode = MarginsApplyMode.Body
				};
			}

			// With page margins included, a missing margin becomes
			// SupportedPageInfo.UndefinedMargin and a missing size becomes 0.
			if (includePageMargins)
			{
				int lm =
					LengthExtensions.ToTwipsInt((Length)pageSettings.MarginLeft,
						SupportedPageInfo.UndefinedMargin);
				int rm =
					LengthExtensions.ToTwipsInt((Length)pageSettings.MarginRight,
						SupportedPageInfo.UndefinedMargin);
				int tm =
					LengthExtensions.ToTwipsInt((Length)pageSettings.MarginTop,
						SupportedPageInfo.UndefinedMargin);
				int bm =
					LengthExtensions.ToTwipsInt((Length)pageSettings.MarginBottom,
						SupportedPageInfo.UndefinedMargin);
				int pw =
					LengthExtensions.ToTwipsInt((Length)pageSettings.PageWidth,
						0);
				int ph =
					LengthExtensions.ToTwipsInt((Length)pageSettings.PageHeight,
						0);
				return new SupportedPageInfo(pw, ph, lm, tm, rm, bm);
			}

			// Without page margins, only the page size is sent, with zero margins applied to the
			// body.
			int pageWidth =
					LengthExtensions.ToTwipsInt((Length)pageSettings.PageWidth,
						0);
			int pageHeight =
				LengthExtensions.ToTwipsInt((Length)pageSettings.PageHeight,
					0);

			return new SupportedPageInfo(pageWidth, pageHeight, 0, 0, 0, 0)
			{
				MarginsApplyMode = MarginsApplyMode.Body
			};
		}

		/// <summary>
		/// Returns the keeper's cached tree when there is one; otherwise it runs the layout engine
		/// and caches the result in the keeper.
		/// </summary>
		private ILayoutTree GetLayoutTree(LayoutTreeKeeper keeper, TargetDevice device, CancellationToken ct = default)
		{
			var layoutTree = keeper?.LayoutTree;

			if (layoutTree != null)
			{
				return layoutTree;
			}

			// The callback lets the engine stop once the keeper reports cancellation at the last
			// page laid out; without a keeper it always continues.
			var reportLayout = _engine.BuildReportLayout(new LayoutInfo(_report, device, _generator.MetricsProvider, state => keeper == null || !keeper.IsCancelled(state.LastPage)));

			// The wrapped sequence is what the tree keeps, so every later enumeration of Pages,
			// including through a cached keeper, goes through it.
			var pages = _forceInBackground
							? reportLayout.Pages.ForceInBackground(ct).Memoize()
							: reportLayout.Pages;

			layoutTree = new LayoutTree(reportLayout, pages);
			if (keeper != null)
			{
				keeper.LayoutTree = layoutTree;
				// The version is stored so that Render can detect a changed report next time.
				keeper.Version = _report.Version;
			}
			return layoutTree;
		}

		/// <summary>
		/// The generator makes the output page for this index and size; the queue and link renderer
		/// may each be null.
		/// </summary>
		private IDrawingCanvas CreatePageCanvas(int iPage, SizeF size, DelayedContentQueue delayedContent,
												InteractiveLinkRenderer reportHeader)
		{
			var metafile = _generator.NewPage(iPage, size);

			return new InteractiveReportCanvas(metafile, delayedContent, reportHeader);
		}

		/// <summary>
		/// Holds the report layout and its page sequence; disposing it disposes the underlying
		/// report layout.
		/// </summary>
		private sealed class LayoutTree : ILayoutTree, IDisposable
		{
			private readonly IReportLayout _reportLayout;

			public LayoutTree(IReportLayout reportLayout, IEnumerable<ILayoutPage> pages)
			{
				_reportLayout = reportLayout;
				Pages = pages;
			}

			public void Dispose()
			{
				_reportLayout.Dispose();
			}

			public IEnumerable<ILayoutPage> Pages { get; }

			public IMetadataDictionary MetadataDictionary => _reportLayout.MetadataDictionary;

			/// <summary>
			/// Only Pages, MetadataDictionary and EvaluationMessage are usable; this member, the
			/// indexer and PageCount always throw.
			/// </summary>
			public IReport MasterReport => throw new InvalidOperationException();

			public ILayoutPage this[int index] => throw new InvalidOperationException();

			public int PageCount => throw new InvalidOperationException();

			public string EvaluationMessage => _reportLayout.EvaluationMessage;
		}
	}
}
