/*
 * Lays out a report once, pre-renders each layout page into a recorded drawing page, and keeps the
 * results as RenderedPage objects that can later be replayed onto any GDI+ Graphics. Render copies
 * and parses the settings, builds a target device and text metrics, and gets the layout tree from
 * the report's ILayoutEngineFactory. DrawPages then walks the layout pages: on one processor it
 * uses a plain loop, otherwise a chain of tasks where each finished page starts the next queued
 * one. Every finished page is appended to _pages under a lock, RenderedPagesCount grows, and
 * PageReady fires, whose Cancel stops further pages. Render works once per instance, and GetPage
 * serves only pages already produced.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using GrapeCity.ActiveReports.Configuration;
	using GrapeCity.ActiveReports.Drawing.Core;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rendering.Components.ToC;
	using GrapeCity.ActiveReports.Rendering.Export;
	using GrapeCity.ActiveReports.Extensibility.Layout;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
	using GrapeCity.ActiveReports.Drawing;
	using GrapeCity.ActiveReports.Drawing.Gdi;
	using GrapeCity.ActiveReports.Rendering;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
	using GrapeCity.ActiveReports.ImageRenderers;
	using GrapeCity.ActiveReports.Layout;
	using GrapeCity.ActiveReports.ReportsCore.Tools;
	using GrapeCity.ActiveReports.Rendering.Components;
	using GrapeCity.ActiveReports.Rendering.Tools;
	using GrapeCity.ActiveReports.Viewer.Common.Internal;
	using PaperOrientation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PaperOrientation;

	/// <summary>
	/// Graphics rendering extension.
	/// </summary>
	internal class GraphicsRenderingExtension : IReportRenderingExtension, IRenderingExtension
	{
		/// <summary>
		/// Copy of the caller's settings taken in Render; it is parsed again for every page in
		/// RenderPage, so later changes to the caller's collection have no effect.
		/// </summary>
		private NameValueCollection _config;
		private SupportedPageInfo _pageInfo;
		/// <summary>
		/// Taken from the Pagination setting and passed to every target device this instance
		/// creates.
		/// </summary>
		private bool _paginatedMode;
		private IReport _report;
		/// <summary>
		/// May be null; only the multi-processor path of DrawPages reports failures to it.
		/// </summary>
		private readonly Action<Exception> _errorHandler;
		private EvalMessageInfo _evalMessageInfo;

		/// <summary>
		/// Max rendered pages count
		/// </summary>
		public int PreviewPagesLimit { get; }

		/// <summary>
		/// Written from rendering tasks while GetPage may read it, so every access locks on this
		/// list; the index of a page is its position here.
		/// </summary>
		private readonly IList<RenderedPage> _pages = new List<RenderedPage>();

		private ITextMetricsProvider _metricsProvider;

		/// <summary>
		/// Initializes a new instance of the <see cref="GraphicsRenderingExtension"/> class.
		/// </summary>
		/// <param name="errorHandler">Error handler.</param>
		/// <param name="previewPages">Preview pages.</param>
		public GraphicsRenderingExtension(Action<Exception> errorHandler = null, int previewPages = 0)
		{
			_errorHandler = errorHandler;
			// Zero or a negative value means no limit, because GetLayoutPages applies PagesLimited
			// only when this is above zero.
			PreviewPagesLimit = previewPages;
		}

		/// <summary>
		/// Typed view of the settings collection; only the parsing constructor is used in this
		/// file.
		/// </summary>
		private class RenderSettings
		{
			public GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind Target;
			public bool Header;
			public bool Footer;
			public bool Pagination;
			public string MarginLeft;
			public string MarginTop;
			public string MarginRight;
			public string MarginBottom;
			public string PageHeight;
			public string PageWidth;
			public bool Landscape;
			public bool ProfessionalEdition;
			public bool Interactivity;

			public RenderSettings()
			{
				MarginLeft = "";
				MarginTop = "";
				MarginRight = "";
				MarginBottom = "";

				// This default survives only with the parameterless constructor;
				// DeserializeSettings overwrites it, so a collection without a Pagination key
				// turns pagination off.
				Pagination = true;
			}

			public RenderSettings(NameValueCollection settings)
				: this()
			{
				DeserializeSettings(settings);
			}

			private void DeserializeSettings(NameValueCollection settings)
			{
				Pagination = ReadBool(settings[SettingKeys.Pagination]);

				// Missing keys yield null here, replacing the empty-string defaults set above.
				MarginLeft = settings[SettingKeys.MarginLeft];
				MarginTop = settings[SettingKeys.MarginTop];
				MarginRight = settings[SettingKeys.MarginRight];
				MarginBottom = settings[SettingKeys.MarginBottom];
				PageWidth = settings[SettingKeys.PageWidth];
				PageHeight = settings[SettingKeys.PageHeight];

				// Enum.Parse is case-sensitive and throws on an unknown name; a missing or empty
				// value selects Export.
				var target = settings[SettingKeys.Target];
				Target = !string.IsNullOrEmpty(target)
				?	(GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind) Enum.Parse(typeof(GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind), target)
				:	GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind.Export;

				Interactivity = ReadBool(settings[SettingKeys.Interactivity]);
				ProfessionalEdition = ReadBool(settings[SettingKeys.ProfessionalEdition]);
				Header = ReadBool(settings[SettingKeys.Header]);
				Footer = ReadBool(settings[SettingKeys.Footer]);

				// Orientation is applied only when present, and any value other than exactly
				// "Landscape", such as "landscape", leaves the page portrait.
				if (!string.IsNullOrEmpty(settings[SettingKeys.Orientation]))
					Landscape = settings[SettingKeys.Orientation] == "Landscape";
			}

			/// <summary>
			/// True only for "True" or "on" in any letter case, e.g. "TRUE" or "On"; null, "1" and
			/// "yes" all give false.
			/// </summary>
			private static bool ReadBool(string txt)
			{
				return StringComparer.InvariantCultureIgnoreCase.Equals(txt, bool.TrueString)
				       || StringComparer.InvariantCultureIgnoreCase.Equals(txt, "on");
			}
		}

		/// <summary>
		/// Key names equal their field names through nameof, so "PageWidth" is the key read into
		/// PageWidth.
		/// </summary>
		private static class SettingKeys
		{
			public const string ProfessionalEdition = "ProfessionalEdition";
			public static readonly string Target = nameof(Target);
			public static readonly string Pagination = nameof(Pagination);
			public static readonly string Header = nameof(Header);
			public static readonly string Footer = nameof(Footer);
			public static readonly string Interactivity = nameof(Interactivity);
			public static readonly string Orientation = nameof(Orientation);

			public static readonly string PageWidth = nameof(PageWidth);
			public static readonly string PageHeight = nameof(PageHeight);

			public static readonly string MarginTop = nameof(MarginTop);
			public static readonly string MarginBottom = nameof(MarginBottom);
			public static readonly string MarginLeft = nameof(MarginLeft);
			public static readonly string MarginRight = nameof(MarginRight);
		}

		/// <summary>
		/// Gets the layout tree.
		/// </summary>
		/// <value>The tree.</value>
		public IReportLayout LayoutTree { get; private set; }

		/// <summary>
		/// Bookmarks.
		/// </summary>
		public BookmarkService BookmarkService { get; private set; }

		/// <summary>
		/// Invoked from whichever thread finished the page, which on multi-processor machines is a
		/// thread-pool thread.
		/// </summary>
		private EventHandler<RenderingPageEventArgs> _pageReady;

		public event EventHandler<RenderingPageEventArgs> PageReady
		{
			add => _pageReady += value;
			remove => _pageReady -= value;
		}

		/// <inheritdoc/>
		public IReport Report => _report;

		/// <inheritdoc/>
		public void Render(IReport report, StreamProvider streams, NameValueCollection settings)
		{
			Render(report, streams, settings, CancellationToken.None);
		}

		/// <inheritdoc/>
		public void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel)
		{
			_report = report ?? throw new ArgumentNullException(nameof(report));
			_config = settings != null ? new NameValueCollection(settings) : new NameValueCollection();
			// LayoutTree is assigned only by a successful layout, so a second call on the same
			// instance throws here.
			if (LayoutTree != null)
			{
				throw new InvalidOperationException("Do not call Render method multiple times. Create new GraphicsRenderingExtension instance.");
			}

			Render(report, cancel);
		}

		/// <inheritdoc/>
		public void Render(IReport report, StreamProvider streams)
		{
			Render(report, streams, new NameValueCollection(), CancellationToken.None);
		}

		private void Render(IReport report, CancellationToken cancel)
		{
			var settings = new RenderSettings(_config);

			_paginatedMode = settings.Pagination;

			// This device serves the layout pass and supplies _pageInfo; each page gets a fresh
			// device in RenderPage.
			var target = CreateTargetDevice(report, settings, _paginatedMode);

			_pageInfo = target.PageInfo;

			//Fonts
			var fonts = (report.GetService(typeof(IFontsFactory)) as IFontsFactory) ?? GrapeCity.ActiveReports.GlobalFonts.Fonts;
			_factory = new DocRenderersFactory(fonts);
			_metricsProvider = new TextMetricsProvider(fonts, new TextMetricsProvider.TextSettings{ LineBreaking = SettingsExtensions.GetLineBreaking(report) });

			// Cancellation reaches the layout engine through the predicate built in GetLayoutTree.
			LayoutTree = GetLayoutTree(report, target, _metricsProvider, cancel);

			// A null tree from the engine aborts rendering before any page is drawn.
			if (LayoutTree == null)
				throw new Exception("Failed to generate layout tree for report. Rendering is canceled");

			_evalMessageInfo = new EvalMessageInfo(LayoutTree.EvaluationMessage, true, _report.EvaluationPosition);

			BookmarkService = new BookmarkService(LayoutTree.MetadataDictionary, _report.StartPageNumber);

			_document = new PageDocument2(BookmarkService, fonts, _metricsProvider);

			// Reports with delayed styles make GetLayoutPages enumerate every page before the
			// first one is drawn.
			DrawPages(fonts, cancel, awaitFullLayout: report.HasDelayedStyle());
		}

		private RenderedPage RenderLayoutPage(
			ILayoutPage layoutPage,
			IFontsFactory fonts)
		{
			// The drawing page is registered in the shared document before its content is
			// rendered.
			var drawingPage = _document.AddPage();

			var pageSize = new SizeF(layoutPage.Width, layoutPage.Height);
			// Print pages keep their paper orientation; other pages count as landscape only when
			// wider than tall with a positive height, e.g. 15840×12240 is landscape while 12240×0
			// is portrait.
			var orientation = layoutPage is ILayoutPrintPage printPage
									  ? printPage.PaperOrientation
									  : layoutPage.Width > layoutPage.Height && layoutPage.Height > 0
										  ? PaperOrientation.Landscape
										  : PaperOrientation.Portrait;

			// A failing page does not stop rendering: it becomes a page whose draw delegate throws
			// the wrapped error, with no page data and no background colour.
			try
			{
				var canvas = drawingPage.CreateCanvas();
				using (canvas as IDisposable)
				{
					// Records the page for all device kinds; the device kind is chosen only later,
					// when the page is replayed.
					RenderPage(TargetDeviceKind.All, canvas, _metricsProvider, layoutPage, _evalMessageInfo);
				}

				var pageData = GetPageData(layoutPage).ToList().AsReadOnly();
				var backgroundColor = layoutPage.BodyArea.GetStyle()?.BackgroundColor;

				// The delegate replays the recorded page lazily, each time the page is drawn onto
				// a Graphics.
				return new RenderedPage((g, deviceKind) => RenderPageToGraphics(g, drawingPage, deviceKind, fonts), pageSize, orientation, drawingPage.Interactivity, pageData, backgroundColor);
			}
			catch (Exception e)
			{
				return new RenderedPage((g, deviceKind) => { throw new Exception("Rendering error", e); }, pageSize, orientation, drawingPage.Interactivity, new IPageDataItem[0], null);
			}
		}

		private void RenderPageToGraphics(Graphics g,
			IPageRenderer drawingPage,
			TargetDeviceKind deviceKind,
			IFontsFactory fonts)
		{
			// The units are set on g before the canvas is created over it.
			GraphicsUnits.TwipsUnit(g);
			var canvas = GraphicsCanvasFactory.Create(g, fonts, new GraphicsCanvasFactory.CanvasSettings { ImageConverterService = ImageConverterService.InstanceViewer, LineBreaking = SettingsExtensions.GetLineBreaking(_report) });
			using (canvas as IDisposable)
			{
				drawingPage.Render(canvas, deviceKind);
			}
		}

		private void DrawPages(
			IFontsFactory fonts,
			CancellationToken cancellationToken,
			bool awaitFullLayout)
		{
			// no need to cache graphics renderers, due one cpu
			if (Environment.ProcessorCount == 1)
			{
				DrawPagesSimple(fonts, cancellationToken, awaitFullLayout);
				return;
			}

			// At most five tasks wait in the queue; Add blocks the layout enumeration while the
			// queue is full.
			var taskQueue = new System.Collections.Concurrent.BlockingCollection<Task>(new System.Collections.Concurrent.ConcurrentQueue<Task>(), 5);
			// Manual reset, set on cancel, on failure, or when the last task finds nothing left to
			// run.
			var completedRendering = new EventWaitHandle(false, EventResetMode.ManualReset);

			var cancel = false;
			var tasksRunCount = 0;
			foreach (var page in GetLayoutPages(cancellationToken, awaitFullLayout))
			{
				// Each task renders one page, stores it, raises PageReady and then starts the next
				// queued task, so pages are drawn one at a time in layout order.
				var renderingTask = new Task(
					layoutPage =>
					{
						try
						{
							var drawingPage = RenderLayoutPage((ILayoutPage) layoutPage, fonts);
							int pageIndex;
							lock (_pages)
							{
								// The index is taken under the lock so it matches the page's
								// position in _pages.
								pageIndex = _pages.Count;
								_pages.Add(drawingPage);
								RenderedPagesCount = pageIndex + 1;
							}

							var pageReadyEventArgs = new RenderingPageEventArgs(pageIndex);
							_pageReady?.Invoke(this, pageReadyEventArgs);
							// Returning here without taking the next task ends the chain.
							if (pageReadyEventArgs.Cancel)
							{
								cancel = true;
								completedRendering.Set();
								return;
							}
						}
						catch (OperationCanceledException)
						{
							cancel = true;
							completedRendering.Set();
							return;
						}
						catch (Exception e)
						{
							// Any failure also ends the chain, and the loop stops scheduling once
							// it sees the flag.
							cancel = true;
							completedRendering.Set();
							// The inner exception reaches the handler when present; otherwise the
							// failure itself does.
							if (_errorHandler != null && !(e is OperationCanceledException) && !(e.InnerException is OperationCanceledException))
								_errorHandler(e.InnerException ?? e);
							return;
						}

						if (cancellationToken.IsCancellationRequested)
						{
							completedRendering.Set();
							return;
						}

						// Take blocks until the loop adds the next task, and throws
						// InvalidOperationException when the queue is empty and complete, which
						// means this was the last page.
						if (!taskQueue.IsCompleted)
						{
							try
							{
								// Runs the next task on the thread pool rather than inline, so a
								// long chain does not deepen one call stack.
								Task.Run(taskQueue.Take(cancellationToken).RunSynchronously);
							}
							catch (InvalidOperationException)
							{
								completedRendering.Set();
							}
						}
						else
						{
							completedRendering.Set();
						}
					},
					page);

				// The task for this page has been created but is neither started nor queued when
				// the loop breaks here.
				if (cancellationToken.IsCancellationRequested || cancel)
					break;

				try
				{
					// Only the first task is started directly; every later one waits in the queue
					// until its predecessor takes it.
					if (tasksRunCount++ == 0)
						Task.Run(renderingTask.RunSynchronously);
					else
						taskQueue.Add(renderingTask, cancellationToken);
				}
				catch (OperationCanceledException)
				{
					cancel = true;
					completedRendering.Set();
				}
			}

			// Lets the last task find the queue complete and set completedRendering instead of
			// waiting for more work.
			taskQueue.CompleteAdding();

			// wait for rendering of the last page, or for cancellation, so the patches are applied
			// only after all pages exist
			if (tasksRunCount > 0 && !cancellationToken.IsCancellationRequested && !cancel)
				WaitHandle.WaitAny(new[] { completedRendering, cancellationToken.WaitHandle });
		}

		private IEnumerable<ILayoutPage> GetLayoutPages(CancellationToken cancel, bool awaitFullLayout)
		{
			IEnumerable<ILayoutPage> pages = LayoutTree.Pages;

			// PagesLimited takes the place of the full page list when a preview limit is set.
			if (PreviewPagesLimit > 0)
			{
				pages = LayoutTree.PagesLimited(PreviewPagesLimit);
			}

			if (awaitFullLayout)
			{
				// Materialising the list forces layout of every page before drawing begins.
				var layoutPages = pages.ToList();
				return layoutPages;
			}

			return pages;
		}

		private void DrawPagesSimple(
			IFontsFactory fonts,
			CancellationToken cancellationToken,
			bool awaitFullLayout)
		{
			// Same per-page steps as the task body, on the caller's thread; errors outside
			// RenderLayoutPage propagate to the caller instead of the error handler.
			foreach (var layoutPage in GetLayoutPages(cancellationToken, awaitFullLayout))
			{
				var drawingPage = RenderLayoutPage(layoutPage, fonts);

				int pageIndex;
				lock (_pages)
				{
					pageIndex = _pages.Count;
					_pages.Add(drawingPage);
					RenderedPagesCount = pageIndex + 1;
				}

				var pageReadyEventArgs = new RenderingPageEventArgs(pageIndex);
				_pageReady?.Invoke(this, pageReadyEventArgs);

				if (pageReadyEventArgs.Cancel)
					break;

				if (cancellationToken.IsCancellationRequested)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Collects the searchable content of a page: areas with content whose item is absent, or
		/// not hidden and visible on screen, become text or image entries, and every other area is
		/// dropped.
		/// </summary>
		private static IEnumerable<IPageDataItem> GetPageData(
			ILayoutPage layoutPage,
			bool withOriginalAreas = false)
		{
			return layoutPage
				   .GetAllAreas()
				   .Where(
					   area =>
					   area.ContentRange != null
					   && (area.ReportItem == null
						   || (!area.ReportItem.Hidden && LayersUtils.IsVisible(area.ReportItem.TargetDevice, TargetDeviceKind.Screen))))
				   .Select(
					   area =>
					   {
						   IReportItem element = area.ContentRange.Owner;

						   var textRenderer = RenderersFactory.Instance.GetRenderer<ITextRenderer>(element);
						   if (textRenderer != null)
						   {
							   // Text with delayed content is rendered only when the entry's text
							   // is requested.
							   if (element is ITextBox item && (item.Characteristics.HasFlag(Characteristics.HasDelayedContent)))
							   {
								   return PageDataItem.CreateText(area.GetRectangleF(), () => textRenderer.RenderToString(item));
							   }

							   return PageDataItem.CreateText(
								   area.GetRectangleF(),
								   textRenderer.RenderToString(area.ContentRange.Owner),
								   withOriginalAreas
									   ? area
									   : null);
						   }

						   if (LayoutAreaItem.Acceptable(element))
						   {
							   // Without original areas, image entries hold a detached area
							   // instead of the live one.
							   return PageDataItem.CreateImage(area.GetRectangleF(), withOriginalAreas ? area : area.Detach());
						   }

						   return null;
					   })
				   .Where(area => area != null);
		}

		/// <summary>
		/// Set only under the _pages lock, so during multi-processor rendering it can grow while a
		/// reader checks it.
		/// </summary>
		public int RenderedPagesCount { get; private set; }

		/// <inheritdoc/>
		public IRenderedPage GetPage(int pageIndex)
		{
			if (LayoutTree == null)
			{
				throw new InvalidOperationException("Call Render method before.");
			}

			// Only pages already produced are valid indices; asking for the next page before
			// PageReady reports it throws.
			if (pageIndex < 0 || pageIndex >= RenderedPagesCount)
			{
				throw new ArgumentOutOfRangeException("pageIndex");
			}

			lock (_pages)
			{
				return _pages[pageIndex];
			}
		}

		private void RenderPage(
			TargetDeviceKind device,
			IDrawingCanvas canvas,
			ITextMetricsProvider metricsProvider,
			ILayoutPage page,
			EvalMessageInfo evalMessageInfo)
		{
			// Settings are parsed again for each page, with only the target replaced by the
			// requested device kind.
			var settings = new RenderSettings(_config) { Target = device };

			var targetDevice = CreateTargetDevice(_report, settings, _paginatedMode);

			// Every per-page device additionally gets the NativeImages feature with a true
			// capability.
			targetDevice.AddFeature(Features.NativeImages, new DeviceCapabilities(true, null));

			Renderer.RenderPage(
				new GraphicsRenderContext(targetDevice, canvas, metricsProvider, _factory, BookmarkService, evalMessageInfo, true, true, true)
				{
					RenderDynamicallyHidden = true
				},
				page);
		}

		private DocRenderersFactory _factory;

		private PageDocument2 _document;

		private static TargetDevice CreateTargetDevice(IReport report, RenderSettings config, bool isPaginated)
		{
			if (report == null)
				throw new ArgumentNullException(nameof(report));

			var device = new TargetDevice(
				config.Target,
				interactivity: config.Interactivity
					? InteractivityType.InteractivityAreas
					: InteractivityType.None,
				CreatePageInfo(report, config),
				isPaginated,
				config.ProfessionalEdition);

			// Header and footer features are added only when the corresponding setting reads as
			// true.
			if (config.Header)
			{
				device.AddFeature(Features.FeatureHeader, new DeviceCapabilities(false, null));
			}

			if (config.Footer)
			{
				device.AddFeature(Features.FeatureFooter, new DeviceCapabilities(false, null));
			}

			return device;
		}

		/// <summary>
		/// Page sizes are converted to twips; a missing or invalid size stays 0, and any fraction
		/// is rounded up at the end.
		/// </summary>
		private static SupportedPageInfo CreatePageInfo(IReport report, RenderSettings config)
		{
			float paperWidth = 0;
			float paperHeight = 0;

			if (!string.IsNullOrEmpty(config.PageWidth))
			{
				var length = (Length) config.PageWidth;
				if (length.IsValid)
					paperWidth = length.ToTwips();
			}

			if (!string.IsNullOrEmpty(config.PageHeight))
			{
				var length = (Length) config.PageHeight;
				if (length.IsValid)
					paperHeight = length.ToTwips();
			}

			// Swaps width and height without a temporary, e.g. 12240 and 15840 become 28080 and
			// 12240, then 15840 and 12240.
			if (config.Landscape)
			{
				paperWidth += paperHeight;
				paperHeight = paperWidth - paperHeight;
				paperWidth -= paperHeight;
			}

			// A missing or invalid margin becomes -1.
			var marginLeft = GetMargin(config.MarginLeft, -1);
			var marginRight = GetMargin(config.MarginRight, -1);
			var marginTop = GetMargin(config.MarginTop, -1);
			var marginBottom = GetMargin(config.MarginBottom, -1);

			// For fixed-page reports the margins from settings are ignored and all four are passed
			// as -1.
			if (!LayoutAreaExtensionsPublic.IsFixedPage(report))
			{
				return new SupportedPageInfo((int)Math.Ceiling(paperWidth), (int)Math.Ceiling(paperHeight), marginLeft, marginTop, marginRight, marginBottom);
			}

			return new SupportedPageInfo(
				(int) Math.Ceiling(paperWidth),
				(int) Math.Ceiling(paperHeight),
				-1,
				-1,
				-1,
				-1);
		}

		private static int GetMargin(string margin, float reportMargin)
		{
			var length = (Length)margin;
			// An invalid length falls back to reportMargin truncated to an int, so -1 passes
			// through as -1.
			return length.IsValid ? (int)length.ToTwips() : (int)reportMargin;
		}

		private static IReportLayout GetLayoutTree(
			IReport report,
			ITargetDevice targetDevice,
			ITextMetricsProvider metricsProvider,
			CancellationToken cancel)
		{
			var layoutInfo = new LayoutInfo(
				report,
				targetDevice,
				metricsProvider,
				state => !cancel.IsCancellationRequested);

			var tree =
				((ILayoutEngineFactory)report.GetService(typeof(ILayoutEngineFactory))).GetLayoutEngine()
				.BuildReportLayout(layoutInfo);
			return tree;
		}
	}
}
