/*
 * Turns a report into HTML. It gets a layout engine from the report's ILayoutEngineFactory
 * service, builds a layout tree, and walks its pages through an HtmlRenderingContext and HtmlPage,
 * which write to streams supplied by the getStream callback. Classic mode lays out the whole
 * report and writes the chosen page range into one page context. Streaming mode gives each page
 * its own page context and raises PageRendered. It then writes each page's deferred content and
 * the bookmark tree as separate JSON streams. Mail-message mode writes every page as a table and
 * never takes the streaming path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Elements;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    /// <summary>
    /// Class, responsible for rendering the report's output document to HTML format.
    /// </summary>
    public class HtmlRendering
	{
		// Private data members

		/// <summary>
		/// Text metrics provider.
		/// </summary>
		private readonly ITextMetricsProvider _metricsProvider;

		/// <summary>
		/// Renderers factory.
		/// </summary>
		private readonly IRenderersFactory _renderersFactory;

		/// <summary>
		/// Optional; may be null. It is handed to every rendering context and to TocBuilder when
		/// the streaming table of contents is built.
		/// </summary>
		private readonly ILinkProvider _linkProvider;

		/// <summary>
		/// Set only by the internal constructor. When true, Render always uses classic mode, pages
		/// are written by RenderEmailPage, and no head or page metadata comment is emitted.
		/// </summary>
		private readonly bool _isMailMessageMode;

        // Public events

        /// <summary>
        /// Gets called when a page in a document has rendered.
        /// </summary>
        public event EventHandler<PageRenderedEventArgs> PageRendered;

		/// <summary>
		/// A callback passed to the layout calculation routine, that allows for in-method layout rendering tracking and possible termination.
		/// </summary>
		public LayoutNotificationCallback Callback { get; set; }

		/// <summary>
		/// Replaced by each classic or streaming render with the bookmark service that render
		/// built, so it reflects the most recent render. Search never sets it.
		/// </summary>
		public BookmarkService BookmarkService { get; private set; }

		/// <summary>
		/// Initializes a new instance of the HtmlRendering class.
		/// </summary>
		/// <param name="metricsProvider">A text metrics provider.</param>
		/// <param name="renderersFactory">An abstract renderers factory.</param>
		public HtmlRendering(ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, ILinkProvider linkProvider = null)
		{
			// No argument is checked here; a null provider or factory only fails later, when it is
			// used.
			_metricsProvider = metricsProvider;
			_renderersFactory = renderersFactory;
			_linkProvider = linkProvider;
		}

		internal HtmlRendering(ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory,
			bool isMailMessageMode) : this(metricsProvider, renderersFactory, null)
		{
			// The chained call passes a null link provider, so mail-mode instances never have one.
			_isMailMessageMode = isMailMessageMode;
		}

		// Public methods

		public void Search(IReport report, Func<HtmlStreamInfo, HtmlStream> getStream, HtmlSettings settings,
			SearchSettings searchSettings, ILayoutTree layoutTree = null)
		{
			// Unlike Render, settings are mandatory here. searchSettings is passed on unchecked.
			if (report == null)
				throw new ArgumentNullException(nameof(report));
			if (getStream == null)
				throw new ArgumentNullException(nameof(getStream));
			if (settings == null)
				throw new ArgumentNullException(nameof(settings));

			// A caller-supplied tree is searched as is, so an existing layout can be searched
			// without laying the report out again.
			if (layoutTree == null)
				layoutTree = GenerateLayoutTree(report, settings, _metricsProvider, _isMailMessageMode, Callback);

			var isSnapshotLimitedInteractivity = (report as ReportBase)?.IsSnapshotLimitedInteractivity == true;
			using (HtmlRenderingContext context = new HtmlRenderingContext(getStream, _metricsProvider, _renderersFactory, 
				       settings, _linkProvider, _isMailMessageMode, isSnapshotLimitedInteractivity))
			using (HtmlPage pageContext = context.CreatePage(1, true))
			{
				// All search output goes into the page writer of a single page context numbered 1
				// and marked as the last page.
				TextSearcher.FindString(layoutTree, searchSettings, pageContext.PageWriter);
				pageContext.ClosePageWriter();
			}
		}

        /// <summary>
        /// Renders a report to an HTML format.
        /// </summary>
        /// <param name="report">Report to render.</param>
        /// <param name="getStream">A callback to obtain HTML rendering output streams.</param>
        /// <param name="settings">HTML rendering settings.</param>
        public void Render(IReport report, Func<HtmlStreamInfo, HtmlStream> getStream, HtmlSettings settings)
		{
			// Chains to the cancellable overload with CancellationToken.None, which in turn passes
			// a null progress reporter.
			Render(report, getStream, settings, CancellationToken.None);
		}

		/// <summary>
		/// Renders a report to an HTML format.
		/// </summary>
		/// <param name="report">Report to render.</param>
		/// <param name="getStream">A callback to obtain HTML rendering output streams.</param>
		/// <param name="settings">HTML rendering settings.</param>
		/// <param name="cancel">Cancellation token.</param>
		public void Render(IReport report, Func<HtmlStreamInfo, HtmlStream> getStream, HtmlSettings settings, 
			CancellationToken cancel)
		{
			Render(report, getStream, settings, cancel, null);
		}

		/// <summary>
		/// Renders a report to an HTML format.
		/// </summary>
		/// <param name="report">Report to render.</param>
		/// <param name="getStream">A callback to obtain HTML rendering output streams.</param>
		/// <param name="settings">Html rendering settings.</param>
		/// <param name="cancel">Cancellation token.</param>
		/// <param name="progress">An instance of <see cref="IProgress{T}"/> to report progress to.</param>
		public void Render(IReport report, Func<HtmlStreamInfo, HtmlStream> getStream, HtmlSettings settings, 
			CancellationToken cancel, IProgress<ProgressInfo> progress)
		{
			if (report == null)
				throw new ArgumentNullException(nameof(report));
			if (getStream == null)
				throw new ArgumentNullException(nameof(getStream));
			// Streaming needs non-null settings, StreamingEnabled and a non-mail instance. That
			// path receives the token but not the progress reporter, so progress is only reported
			// in classic mode.
			if (settings != null && settings.PreviewSettings.StreamingEnabled && !_isMailMessageMode)
				RenderInStreamingMode(report, getStream, settings, cancel);
			else
			{
				// Wraps the user Callback for the layout engine. Each notification reports
				// progress as a one-based page count (LastPage 4 reports page 5). A cancelled
				// token returns false to stop layout. Otherwise the user Callback decides, and
				// layout continues when there is none.
				LayoutNotificationCallback reportCallback = state =>
				{
					progress?.Report(new ProgressInfo(state.LastPage + 1, state.IsLastInDocument));
					if (cancel.IsCancellationRequested)
						return false;
					return Callback != null ? Callback(state) : true;
				};
				// The tree is fully built before rendering starts and is disposed once the classic
				// render returns.
				using (var layoutTree = GenerateLayoutTree(report, settings, _metricsProvider, _isMailMessageMode, reportCallback))
					RenderInClassicMode(report, getStream, settings, layoutTree);
			}
		}

		private void RenderInClassicMode(IReport report, Func<HtmlStreamInfo, HtmlStream> getStream, HtmlSettings settings, ILayoutTree layoutTree)
		{
			// The whole document is written into one context and one page numbered 1. PageRange is
			// called with forceToTheEnd false, so enumeration stops at the end page instead of
			// walking the remaining pages.
			var isSnapshotLimitedInteractivity = (report as ReportBase)?.IsSnapshotLimitedInteractivity == true;
			using (HtmlRenderingContext context = new HtmlRenderingContext(getStream, _metricsProvider, _renderersFactory, settings, _linkProvider, _isMailMessageMode, isSnapshotLimitedInteractivity))
			{
				var reportDataContext = layoutTree.MetadataDictionary;
				// The bookmark service must be attached to the context before
				// ApplyMetadataBookmarks and before any page is created.
				BookmarkService bookmarkService = new BookmarkService(reportDataContext, report.StartPageNumber);
				context.SetBookmarkService(bookmarkService);
				BookmarkService = bookmarkService;
				context.ApplyMetadataBookmarks(reportDataContext);
				using (HtmlPage pageContext = context.CreatePage(1, true))
				{
					pageContext.EvaluationBanner.Position = report.EvaluationPosition;
					pageContext.EvaluationBanner.Text = layoutTree.EvaluationMessage;
					RenderImpl(report, layoutTree.MetadataDictionary, PageRange(context.HtmlSettings, layoutTree.Pages, false), pageContext);
					// RenderImpl has already closed the page writer; closing the primary stream
					// here completes the output.
					pageContext.ClosePrimaryStream();
				}
			}
		}

		/// <summary>
		/// Uses BuildLayout, which yields a complete tree. Streaming mode calls BuildReportLayout
		/// instead.
		/// </summary>
		ILayoutTree GenerateLayoutTree(IReport report, HtmlSettings settings, ITextMetricsProvider metricsProvider,
			bool isMailMessageMode, LayoutNotificationCallback callback = null)
		{
			ITargetDevice targetDevice = CreateTargetDevice(report, settings, isMailMessageMode);

			LayoutInfo layoutInfo = new LayoutInfo(report, targetDevice, metricsProvider, callback);
			ILayoutEngine engine = GetLayoutEngine(report);
			return engine.BuildLayout(layoutInfo);
		}

		/// <summary>
		/// Renders a report to an HTML format.
		/// </summary>
		/// <param name="report">Report to render.</param>
		/// <param name="getStream">A callback to obtain HTML rendering output streams.</param>
		/// <param name="settings">HTML rendering settings.</param>
		/// <param name="onComplete">On complete action containing metadata.</param>
		public void RenderInStreamingMode(IReport report, Func<HtmlStreamInfo, HtmlStream> getStream,
			HtmlSettings settings, Action<IMetadataDictionary> onComplete = null)
		{
			RenderInStreamingMode(report, getStream, settings, CancellationToken.None, onComplete);
		}

		/// <summary>
		/// Renders a report to an HTML format.
		/// </summary>
		/// <param name="report">Report to render.</param>
		/// <param name="getStream">A callback to obtain HTML rendering output streams.</param>
		/// <param name="settings">HTML rendering settings.</param>
		/// <param name="onComplete">On complete action containing metadata.</param>
		public void RenderInStreamingMode(IReport report, Func<HtmlStreamInfo, HtmlStream> getStream,
			HtmlSettings settings, CancellationToken cancel, Action<IMetadataDictionary> onComplete = null)
		{
			// The target device is always built in non-mail mode here, and the user Callback goes
			// to layout unwrapped. Cancellation is therefore only checked in the page loop below.
			var targetDevice = CreateTargetDevice(report, settings, false);

			var layoutInfo = new LayoutInfo(report, targetDevice, _metricsProvider, Callback);
			var engine = GetLayoutEngine(report);
			var layoutTree = engine.BuildReportLayout(layoutInfo);
			// Streaming mode refuses an external style stream with a plain Exception; the check
			// runs after the layout has been built.
			if (settings.StyleStream)
				throw new Exception("setting StyleStream not supported for stream mode.");

			using (layoutTree)
			{

				var isSnapshotLimitedInteractivity = (report as ReportBase)?.IsSnapshotLimitedInteractivity == true;
				using (HtmlRenderingContext context = new HtmlRenderingContext(getStream, _metricsProvider, _renderersFactory, 
					settings, _linkProvider, _isMailMessageMode, isSnapshotLimitedInteractivity))
				{
					var bookmarkService =
						new BookmarkService(layoutTree.MetadataDictionary, report.StartPageNumber);
					context.SetBookmarkService(bookmarkService);

					BookmarkService = bookmarkService;
					// PreviewPages caps how many pages PagesLimited yields. GetLayoutPages then
					// applies the StartPage/EndPage range to that capped sequence.
					int maxPageCount = context.HtmlSettings.PreviewSettings.PreviewPages;
					foreach (var page in GetLayoutPages(report, context.HtmlSettings,
						layoutTree.PagesLimited(maxPageCount), cancel, true))
					{
						// An early return also skips deferred content, the table of contents and
						// onComplete.
						if (cancel.IsCancellationRequested)
							return;

						// The Callback receives a zero-based page index. Its return value is
						// ignored, so it cannot stop streaming.
						Callback?.Invoke(new LayoutState(null, targetDevice, page.PageNumber - 1,
							page.IsLastInDocument));
						// Bookmarks from the metadata are applied again before every page, not
						// once as in classic mode.
						context.ApplyMetadataBookmarks(layoutTree.MetadataDictionary);
						// Each page gets its own context, carrying its real page number and
						// last-page flag.
						using (HtmlPage pageContext = context.CreatePage(page.PageNumber, page.IsLastInDocument))
						{
							pageContext.EvaluationBanner.Position = report.EvaluationPosition;
							pageContext.EvaluationBanner.Text = layoutTree.EvaluationMessage;
							// Banner color and font are only taken from layouts that implement
							// IReportLayoutExt; classic mode never sets them.
							IReportLayoutExt ext = layoutTree as IReportLayoutExt;
							if (ext != null)
							{
								if (!ext.EvaluationMessageColor.IsEmpty)
									pageContext.EvaluationBanner.Color = ext.EvaluationMessageColor;

								if (ext.EvaluationMessageFont != null)
									pageContext.EvaluationBanner.Font = ext.EvaluationMessageFont;
							}

							RenderImpl(report, layoutTree.MetadataDictionary, new[] { page }, pageContext);
							pageContext.ClosePrimaryStream();
						}

						// Raised after the page context has been disposed, so that page's output
						// is already written.
						PageRendered?.Invoke(this, new PageRenderedEventArgs(page.PageNumber, page.IsLastInDocument));
					}

					// Deferred contents are collected by page number while pages render. Pages
					// with no collected items produce no PageDef stream.
					foreach (var page in context.DeferredContents.Content)
					{
						if (cancel.IsCancellationRequested)
							return;
						if (page.Value.Count > 0)
							RenderDef(context, getStream, page.Key, page.Value);
					}

					// A ".toc" JSON stream is written only when the restored bookmark tree has a
					// root with children.
					var bookmarkRoot = TocBuilder.RestoreTree(bookmarkService, _linkProvider);
					if (bookmarkRoot != null && bookmarkRoot.IsLeaf == false)
					{
						using var stream = getStream(new HtmlStreamInfo(".toc", "application/json")).Stream;
						using var jsonWriter = new Utf8JsonWriter(stream);
						JsonSerializer.Serialize(jsonWriter, bookmarkRoot);
					}

					if (onComplete != null)
						onComplete(layoutTree.MetadataDictionary);
				}
			}
		}

		/// <summary>
		/// Creates target device instance.  
		/// </summary>
		/// <param name="report">A report to render</param>
		/// <param name="settings">HTML settings passed to renderer.</param>
		/// <param name="isMailMessageMode">Indicates that renderer uses in email messages.</param>
		/// <returns>Target device instance.</returns>
		private static ITargetDevice CreateTargetDevice(IReport report, HtmlSettings settings, bool isMailMessageMode)
		{
			// When settings are null the paginated flag is false. Settings are still passed on to
			// the device as given.
			var targetDevice = new DeviceCapabilityMap(settings);
			var isSnapshotLimitedInteractivity = (report as ReportBase)?.IsSnapshotLimitedInteractivity == true;
			targetDevice.SetPageInfo(report,
				settings != null && settings.Mode == RenderMode.Paginated,
				settings, isMailMessageMode, isSnapshotLimitedInteractivity);
			return targetDevice;
		}

		/// <summary>
		/// Returns instance of layout engine.
		/// </summary>
		private static ILayoutEngine GetLayoutEngine(IReport report)
		{
            // A report that does not provide an ILayoutEngineFactory through GetService cannot be
            // rendered.
            if (!(report.GetService(typeof(ILayoutEngineFactory)) is ILayoutEngineFactory layoutEngineFactory))
                throw new InvalidOperationException("No required ILayoutEngineFactory service!");
            return layoutEngineFactory.GetLayoutEngine();
        }

		/// <summary>
		/// Retrieves a collection of pages to be processed.
		/// </summary>
		/// <param name="report">Report</param>
		/// <param name="htmlSettings">Html settings</param>
		/// <param name="pages">Collection of pages.</param>
		/// <param name="cancel">Cancellation token</param>
		/// <param name="forceToTheEnd">Forces rendering to the end of collection.</param>
		/// <returns>Collection of pages.</returns>
		IEnumerable<ILayoutPage> GetLayoutPages(IReport report, HtmlSettings htmlSettings,
			IEnumerable<ILayoutPage> pages, CancellationToken cancel, bool forceToTheEnd = true)
		{
			// Without delayed styles, pages flow lazily through ForceInBackground with the token.
			// With delayed styles, the whole selected range is materialized into a list first, so
			// those pages are laid out before the first one is rendered.
			if (!report.HasDelayedStyle())
				return PageRange(htmlSettings, pages, forceToTheEnd).ForceInBackground(cancel);
			var handledPages = PageRange(htmlSettings, pages, forceToTheEnd).WithCancellation(cancel).ToList();
			return handledPages;
		}

		/// <summary>
		/// Writes one JSON stream named "PageDef_" plus the page number. It holds an object that
		/// maps each deferred key to its rendered HTML as a JS-encoded string. For example, keys a
		/// and b give {"a":"...","b":"..."}.
		/// </summary>
		void RenderDef(HtmlRenderingContext context, Func<HtmlStreamInfo, HtmlStream> getStream, int pageNumber, Dictionary<string, Tuple<ILayoutArea, RenderFlags>> deferredContent)
		{
			var jsonStream = getStream(new HtmlStreamInfo("PageDef_" + pageNumber, "application/json"));

			List<string> columns = new List<string>();
			StringBuilder sb = new StringBuilder();
			foreach (var c in deferredContent)
			{
				// Every item gets a fresh DeferredRenderContext, but all of them write into the
				// shared builder, which is cleared after each item is captured.
				DeferredRenderContext writer = new DeferredRenderContext(context, jsonStream.Uri, pageNumber, sb);
				var cs = context.GetRenderer(c.Value.Item1);
				// Hidden report items are rendered with Invisible added; visible ones get
				// NoPositioning. Both keep the flags and attributes stored when the item was
				// deferred.
				if (c.Value.Item1.ReportItem.Hidden)
				{
					cs.RenderArea(writer, c.Value.Item1, new RenderFlags(RenderOptions.Invisible | c.Value.Item2.Flags, c.Value.Item2.Attributes));
				}
				else
				{
					cs.RenderArea(writer, c.Value.Item1, new RenderFlags(RenderOptions.NoPositioning | c.Value.Item2.Flags, c.Value.Item2.Attributes));
				}

				columns.Add(String.Format("\"{0}\":{1}", c.Key, HtmlFormatter.EncodeJsString(sb.ToString())));
				sb.Clear();
			}

			// Closing the StreamWriter also closes the stream that getStream returned.
			StreamWriter sw = new StreamWriter(jsonStream.Stream);
			sw.Write("{");
			sw.Write("{0}", String.Join(",", columns));
			sw.Write("}");
			sw.Flush();
			sw.Close();
		}

		/// <summary>
		/// pageNo is zero-based; StartPage and the end bound are one-based, and the end bound is
		/// max(StartPage, EndPage). With StartPage 3 and EndPage 5, indexes 0–1 are skipped and 2–4
		/// are yielded. Beyond that, forceToTheEnd true keeps enumerating without yielding, while
		/// false breaks. StartPage 3 with EndPage 0 yields only page 3. Zero for both yields every
		/// page.
		/// </summary>
		IEnumerable<ILayoutPage> PageRange(HtmlSettings htmlSettings, IEnumerable<ILayoutPage> pages, bool forceToTheEnd = true)
		{
			if (htmlSettings != null)
			{
				int start = htmlSettings.StartPage;
				int count = Math.Max(htmlSettings.StartPage, htmlSettings.EndPage);
				int pageNo = -1;
				foreach (ILayoutPage page in pages)
				{
					++pageNo;
					if ((start > 0 && pageNo < start - 1) || (count > 0 && pageNo > count - 1 && forceToTheEnd))
						continue;
					// Only reached when forceToTheEnd is false; with it true, the check above has
					// already skipped every page past the end.
					if (count > 0 && pageNo > count - 1)
						break;
					yield return page;
				}
			}
			else
			{
				foreach (ILayoutPage page in pages)
					yield return page;
			}
		}

		void RenderImpl(IReport report, IMetadataDictionary metadataRoot, IEnumerable<ILayoutPage> pages, HtmlPage pageContext)
		{
			// Running sum of the heights of pages already written in this context; it offsets each
			// page's evaluation banner.
			float previousPageHeight = 0f;
			pageContext.WritePageEnd();

			// Styles go to a separate style writer only when StyleStream is set, MHT output is off
			// and the instance is not in mail mode.
			bool useExternalStylesheet = pageContext.MainContext.HtmlSettings != null
				  && (pageContext.MainContext.HtmlSettings.StyleStream && !pageContext.MainContext.HtmlSettings.MhtOutput) 
				  && !_isMailMessageMode;

			// With an external stylesheet the head is written before the body. Otherwise it is
			// written after every page has been rendered. In mail mode no head is written at all.
			if (useExternalStylesheet)
				PageFinalizer.WriteHead(report, metadataRoot, pageContext);
			PageFinalizer.WriteBodyStart(metadataRoot, pageContext);

			foreach (ILayoutPage page in pages)
			{
				if (_isMailMessageMode)
					RenderEmailPage(page, pageContext.MainContext.EmailPageRenderer, pageContext);
				else
					RenderHtmlPage(page, pageContext, ref previousPageHeight);
			}
			if (!useExternalStylesheet && !_isMailMessageMode)
				PageFinalizer.WriteHead(report, metadataRoot, pageContext);
			PageFinalizer.WriteBodyEnd(pageContext);

			pageContext.FinalizePage();

			// External styles are written only after the page is finalized, followed by the TOC
			// styles, and then the style writer is closed.
			if (useExternalStylesheet)
			{
				pageContext.MainContext.StyleManager.WriteStyles(report, pageContext.MainContext.StyleWriter, pageContext);
				pageContext.MainContext.StyleWriter.InnerWriteRaw(TocRenderer.GetTocStyles());
				pageContext.MainContext.CloseStyleWriter();
			}
			pageContext.ClosePageWriter();
		}

		/// <summary>
		/// Writes the page as a table with zero cellpadding and cellspacing. Header, body and
		/// footer each go into their own row, rendered with NoPositioning; absent sections are
		/// skipped.
		/// </summary>
		void RenderEmailPage(ILayoutPage page, AreaRendererBase pageSectionRenderer, HtmlPage pageContext)
		{
			var parameters = new NameValueCollection();
			parameters.Add("cellpadding", "0");
			parameters.Add("cellspacing", "0");
			pageContext.WritePageDiv(
				"table",
				HtmlFormatter.GetTranslatedLength(page.Width, pageContext.MainContext.Units),
				HtmlFormatter.GetTranslatedLength(page.Height, pageContext.MainContext.Units),
				parameters);
			if (page.Header != null)
			{
				pageContext.BodyWriter.WriteBeginTag("tr");
				pageSectionRenderer.RenderArea(pageContext, page.Header, new RenderFlags(RenderOptions.NoPositioning));
				pageContext.BodyWriter.WriteEndTag();
			}
			if (page.BodyArea != null)
			{
				pageContext.BodyWriter.WriteBeginTag("tr");
				pageSectionRenderer.RenderArea(pageContext, page.BodyArea, new RenderFlags(RenderOptions.NoPositioning));
				pageContext.BodyWriter.WriteEndTag();
			}
			if (page.Footer != null)
			{
				pageContext.BodyWriter.WriteBeginTag("tr");
				pageSectionRenderer.RenderArea(pageContext, page.Footer, new RenderFlags(RenderOptions.NoPositioning));
				pageContext.BodyWriter.WriteEndTag();
			}
			// Closes the table opened by WritePageDiv.
			pageContext.BodyWriter.WriteEndTag();
			if (!string.IsNullOrEmpty(pageContext.EvaluationBanner.Text))
			{
				RectangleF evaluationBounds = page.CalculateEvaluationBounds(pageContext.EvaluationBanner.Position);
				// Unlike HTML pages, the banner top is not offset by the heights of earlier pages.
				PageFinalizer.WriteEvaluationBanner(evaluationBounds.Left, evaluationBounds.Top, evaluationBounds.Width, pageContext, true);
			}
		}

		void RenderHtmlPage(ILayoutPage page, HtmlPage pageContext, ref float trackedHeight)
		{
			// Counted before rendering so the later recount shows whether this page added deferred
			// content.
			int deferredContentCount = pageContext.MainContext.DeferredContents.Count(pageContext.PageNumber);

			HtmlSettings htmlSettings = pageContext.MainContext.HtmlSettings;

			ILayoutArea headerArea = page.Header;
			ILayoutArea detailArea = page.BodyArea;
			ILayoutArea footerArea = page.Footer;

			float headerHeight = headerArea?.Height ?? 0f;
			float footerHeight = footerArea?.Height ?? 0f;

			AreaOffset pageOffset = AreaMetrics.GetWatermarkOffset(detailArea);
			// htmlSettings is dereferenced here, so this path needs non-null settings. frozen is
			// written as the bool's text, "True" or "False".
			NameValueCollection pageElementProperties = new NameValueCollection
			{
				{"id", $"{htmlSettings.StylePrefix}_page_{page.PageNumber}"},
				{"frozen", $"{pageContext.MainContext.HtmlSettings?.PreviewSettings?.FrozenEnabled ?? false}"},
			};
			if (htmlSettings.Mode == RenderMode.Paginated)
			{
				// The content box is the page minus the margins GetMargins derives. An outer flex
				// div wraps it and is closed after CloseBodyBlock.
				if (htmlSettings.IncludePageMargins)
				{
					var (top, right, bottom, left) = this.GetMargins(page);

					float pageContentWidth = page.Width - left - right;
					float pageContentHeight = page.Height - top - bottom;

					pageContext.BodyWriter.WriteBeginTag("div");
					pageContext.BodyWriter.WriteAttributeString("style", "display:flex;");
					pageContext.WritePageDivWithMargins(
						"div",
					    HtmlFormatter.GetTranslatedLength(pageContentWidth, pageContext.MainContext.Units),
					    HtmlFormatter.GetTranslatedLength(pageContentHeight, pageContext.MainContext.Units),
					    HtmlFormatter.GetTranslatedLength(top, pageContext.MainContext.Units),
						HtmlFormatter.GetTranslatedLength(left, pageContext.MainContext.Units),
						HtmlFormatter.GetTranslatedLength(bottom, pageContext.MainContext.Units),
						HtmlFormatter.GetTranslatedLength(right, pageContext.MainContext.Units),
						pageElementProperties);
				}
				else
					pageContext.WritePageDiv(
						"div",
					    HtmlFormatter.GetTranslatedLength(page.Width, pageContext.MainContext.Units),
					    HtmlFormatter.GetTranslatedLength(page.Height, pageContext.MainContext.Units),
					    pageElementProperties);
			}
			else
			{
				// Non-paginated pages are sized to their content plus the watermark offset. A body
				// of 500 with offset Y 20, header 50 and footer 30 gives a height of 600. The body
				// area must be non-null here.
				float pageWidthWithWatermark = page.Width + pageOffset.X;
				float pageHeightWithWatermark =
					detailArea.Height + pageOffset.Y + headerHeight + footerHeight;
				pageContext.WritePageDiv(
					"div",
					HtmlFormatter.GetTranslatedLength(pageWidthWithWatermark, pageContext.MainContext.Units),
					HtmlFormatter.GetTranslatedLength(pageHeightWithWatermark, pageContext.MainContext.Units),
					pageElementProperties);
			}

			if (headerArea != null &&
			    pageContext.WriteSizedContainer(headerArea, headerHeight, headerArea.Width,
				    headerArea.GetStyle(), _isMailMessageMode))
			{
				// When no child produces output, a single space is written into the container so
				// it is not left empty.
				if (!ProcessILayoutArea(headerArea.Children, pageContext))
					pageContext.BodyWriter.InnerWriteRaw(" ");
				pageContext.CloseBodyElement();
			}

			if (detailArea != null)
			{
				var areaWidth = detailArea.Width + pageOffset.X;
				var areaHeight = detailArea.Height + pageOffset.Y;
				// Body width and height include the watermark offset, matching the page div.
				if (pageContext.WriteSizedContainer(detailArea, areaHeight, areaWidth, page.BodyArea.GetStyle(),
					    _isMailMessageMode))
				{
					if (!ProcessILayoutArea(detailArea.Children, pageContext))
						pageContext.BodyWriter.InnerWriteRaw(" ");
					pageContext.CloseBodyElement();
				}
			}

			if (footerArea != null &&
			    pageContext.WriteSizedContainer(footerArea, footerHeight, footerArea.Width, footerArea.GetStyle(),
				    _isMailMessageMode))
			{
				if (!ProcessILayoutArea(footerArea.Children, pageContext))
					pageContext.BodyWriter.InnerWriteRaw(" ");
				pageContext.CloseBodyElement();
			}

			// True when rendering this page added entries to the deferred contents for this page
			// number.
			bool hasDeferredContent =
				pageContext.MainContext.DeferredContents.Count(pageContext.PageNumber) > deferredContentCount;
			// Dividing by 20 turns twips into points. A width of 12240 with no offset becomes
			// 612pt.
			var pageWidthInTwips = (int)Math.Round((page.Width + pageOffset.X) / 20f);
			var pageHeightInTwips = (int)Math.Round((page.Height + pageOffset.Y) / 20f);
			// pageindex comes from the page context number, not from page.PageNumber.
			string pageParams = "@ar.page.metadata { " +
			                    $"pageindex: {pageContext.PageNumber - 1}, " +
			                    $"width:\"{pageWidthInTwips}pt\", " +
			                    $"height:\"{pageHeightInTwips}pt\", " +
			                    $"backgroundColor:\"{CssColor.Color(page.BodyArea.GetStyle().BackgroundColor)}\", " +
			                    $"delayedContent: {(hasDeferredContent ? "true" : "false")} }}";
			// The metadata comment is left out of mail and MHT output.
			if (!_isMailMessageMode && htmlSettings != null && !htmlSettings.MhtOutput)
				pageContext.BodyWriter.WriteComment(pageParams);

			pageContext.CloseBodyBlock();
			// Closes the outer flex div opened for paginated pages with margins.
			if (htmlSettings.Mode == RenderMode.Paginated && htmlSettings.IncludePageMargins)
			{
				// if doing PageMargins, end the "outer" div
				pageContext.BodyWriter.WriteEndTag();
			}
			if (!string.IsNullOrEmpty(pageContext.EvaluationBanner.Text))
			{
				RectangleF evaluationBounds = page.CalculateEvaluationBounds(pageContext.EvaluationBanner.Position);
				// Later pages shift their banner down by the heights of earlier pages in this
				// context. With 792-high pages, the third page's banner moves down by 1584.
				PageFinalizer.WriteEvaluationBanner(evaluationBounds.Left, evaluationBounds.Top + trackedHeight, evaluationBounds.Width, pageContext, false);
			}
			trackedHeight += page.Height;
		}

		/// <summary>
		/// Top comes from the header, or from the body when there is no header. Left is the body's
		/// left edge. Right is the width left after the body: 12240 − 9360 − 1440 = 1440. Bottom is
		/// the page height minus the bottom of the footer, or of the body when there is no footer.
		/// </summary>
		private (float top, float right, float bottom, float left) GetMargins(ILayoutPage page)
		{
			ILayoutArea currentPageHeader = page.Header ?? page.BodyArea;
			float left = page.BodyArea.Left;
			float right = page.Width - page.BodyArea.Width - page.BodyArea.Left;
			float bottom = page.Height - (page.Footer != null
			    ? page.Footer.Top + page.Footer.Height
			    : page.BodyArea.Height + page.BodyArea.Top);
			return (currentPageHeader.Top, right, bottom, left);
		}

		private bool ProcessILayoutArea(IEnumerable children, HtmlPage pageContext)
		{
			if (children == null)
				return false;

			var hasOutput = false;
			// Items flagged by NotToBeRendered are dropped. The rest are ordered by ZIndex, with
			// items lacking a report item counted as 0; OrderBy is stable, so equal z-indexes keep
			// their child order.
			var orderedItems = from ILayoutArea item in children
				where !HtmlFormatter.NotToBeRendered(item)
				orderby item.ReportItem?.ZIndex ?? 0
				select item;

			foreach (var renderingItem in orderedItems)
			{
				// Repeated items are skipped, and items with no renderer are skipped silently.
				// Only an item that was actually rendered makes the method return true.
				if (!HtmlFormatter.IsRepeated(renderingItem))
				{
					AreaRendererBase itemRenderer = pageContext.MainContext.GetRenderer(renderingItem);

					if (itemRenderer != null)
					{
						itemRenderer.RenderArea(pageContext, renderingItem, RenderFlags.Empty);
						hasOutput = true;
					}
				}

			}
			return hasOutput;
		}
	}
}
