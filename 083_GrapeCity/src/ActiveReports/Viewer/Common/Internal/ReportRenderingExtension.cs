/*
 * Renders a report into in-memory pages for a viewer. Render copies the settings and builds a
 * layout tree through the report's layout engine service. It then draws each layout page into a
 * drawing page recorded in a shared ReportDocument, and stores a ReportPageBody whose callbacks
 * later replay that recording onto GDI+ Graphics or GcGraphics. Pages are appended to _pages under
 * a lock, RenderedPagesCount is updated and PageReady is raised for each page; a handler that sets
 * Cancel stops further pages. With more than one processor, pages are drawn by a chain of tasks
 * that each start the next queued one; otherwise they are drawn on the calling thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.Documents.Drawing;
using RenderedPage = GrapeCity.ActiveReports.Viewer.Common.Internal.IRenderedPage;
using RenderedItem = GrapeCity.ActiveReports.Viewer.Common.Internal.IPageDataItem;
using RenderingExtension = GrapeCity.ActiveReports.Viewer.Common.Internal.IRenderingPages;
using DrawingPage = GrapeCity.ActiveReports.Viewer.Common.Internal.IPageRenderer;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class ReportRenderingExtension : RenderingExtension, IRenderingExtension
	{
		private Action<Exception> _errorHandler;
		private NameValueCollection _config;
		private bool _paginatedMode;
		private readonly IList<ReportPageBody> _pages;
		private EvalMessageInfo _evalMessageInfo;
		private ITextMetricsProvider _metricsProvider;
		private DocRenderersFactory _factory;
		public TargetDeviceKind CurrentTarget;
		private ReportDocument _document;
		private GraphicsCanvasFactory.CanvasSettings _canvasSettings;
		private TargetDevice _targetDevice;

		/// <summary>
		/// A previewPages value of zero or less leaves the page count unlimited. The errorHandler
		/// is only invoked by the multi-task drawing path.
		/// </summary>
		public ReportRenderingExtension(Action<Exception> errorHandler = null, int previewPages = 0)
		{
			_errorHandler = errorHandler;
			_pages = new List<ReportPageBody>();
			PreviewPagesLimit = previewPages;
			CurrentTarget = TargetDeviceKind.Screen | TargetDeviceKind.Paper;
		}

		public int PreviewPagesLimit { get; }

		public bool HasLayoutTree { get; private set; }

		public IMetadataDictionary ReportLayoutMetadata { get; private set; }

		public BookmarkService BookmarkService { get; private set; }

		/// <summary>
		/// Parses the Pagination, Target and Interactivity entries of the settings collection.
		/// </summary>
		private class RenderSettings
		{
			public TargetDeviceKind Target;
			public bool Interactivity;
			public bool Pagination = true;

			public RenderSettings(NameValueCollection settings)
			{
				DeserializeSettings(settings);
			}

			private void DeserializeSettings(NameValueCollection settings)
			{
				// A missing key reads as null and therefore false, so the field initializer's true
				// is always overwritten here.
				Pagination = ReadBool(settings[SettingNames.Pagination]);
				var targetStr = settings[SettingNames.Target];
				// A missing or empty Target falls back to Export. Enum.Parse throws
				// ArgumentException for an unknown name and accepts comma-separated flags such as
				// "Screen, Paper".
				Target = !string.IsNullOrEmpty(targetStr) ? (TargetDeviceKind) Enum.Parse(typeof(TargetDeviceKind), targetStr) : TargetDeviceKind.Export;
				Interactivity = ReadBool(settings[SettingNames.Interactivity]);
			}

			/// <summary>
			/// Only "True" or "on", in any casing, count as true; null and every other text read as
			/// false.
			/// </summary>
			private static bool ReadBool(string txt)
			{
				return StringComparer.InvariantCultureIgnoreCase.Equals(txt, bool.TrueString) || StringComparer.InvariantCultureIgnoreCase.Equals(txt, "on");
			}
		}

		private static class SettingNames
		{
			public static readonly string Target = "Target";
			public static readonly string Pagination = "Pagination";
			public static readonly string Interactivity = "Interactivity";
		}

		public event EventHandler<RenderingPageEventArgs> PageReady;

		/// <summary>
		/// Every public overload funnels into the four-argument Render below.
		/// </summary>
		public void Render(IReport report, StreamProvider streams, NameValueCollection settings)
		{
			Render(report, streams, settings, CancellationToken.None);
		}

		public void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel)
		{
			// The settings are copied, so later changes by the caller have no effect; null becomes
			// an empty collection, so every setting takes its default.
			_config = settings != null ? new NameValueCollection(settings) : new NameValueCollection();
			// Used by the GDI+ replay path, and the GcGraphics path reads its LineBreaking.
			_canvasSettings = new GraphicsCanvasFactory.CanvasSettings()
			{
				ImageConverterService = ImageConverterService.InstanceViewer,
				LineBreaking = report.GetLineBreaking(),
				FontHinting = report.IsTrueTypeFontHinting() ? FontHinting.TrueType : FontHinting.NotAvailable,
			};
			// HasLayoutTree is set only after a layout tree exists, so a second call after a
			// successful one throws here.
			if (HasLayoutTree)
				throw new InvalidOperationException("Do not call Render method multiple times. Create new GraphicsRenderingExtension instance.");
			Render(report, cancel);
		}

		public void Render(IReport report, StreamProvider streams)
		{
			Render(report, streams, new NameValueCollection(), CancellationToken.None);
		}

		/// <summary>
		/// The steps run in dependency order: device, fonts, metrics, layout tree, bookmarks,
		/// document and then the pages. The document must exist before DrawPages, because every
		/// page is added to it.
		/// </summary>
		private void Render(IReport report, CancellationToken cancel)
		{
			var config = new RenderSettings(_config);
			_paginatedMode = config.Pagination;
			// The snapshot flag is true only for a ReportBase with IsSnapshotLimitedInteractivity
			// set.
			_targetDevice = CreateTargetDevice(config, _paginatedMode, (report as ReportBase)?.IsSnapshotLimitedInteractivity == true);
			_targetDevice.AddFeature(Features.Visibility, new DeviceCapabilities(true, null));
			// Falls back to GlobalFonts.Fonts when the report supplies no IFontsFactory service.
			var fontsFactory = ((IServiceProvider)report).GetService(typeof(IFontsFactory)) as IFontsFactory ?? GlobalFonts.Fonts;
			_factory = new DocRenderersFactory(fontsFactory);
			_metricsProvider = new TextMetricsProvider(fontsFactory, new TextMetricsProvider.TextSettings() { LineBreaking = report.GetLineBreaking() });
			var layoutTree = GetLayoutTree(report, _targetDevice, _metricsProvider, cancel);
			// A null tree throws before HasLayoutTree is set, so GetPage keeps rejecting calls.
			if (layoutTree == null)
				throw new Exception($"Failed to generate layout tree for report. Rendering is canceled");

			HasLayoutTree = true;
			ReportLayoutMetadata = layoutTree.MetadataDictionary;

			_evalMessageInfo = new EvalMessageInfo(layoutTree.EvaluationMessage, true, report.EvaluationPosition);

			BookmarkService = new BookmarkService(layoutTree.MetadataDictionary, report.StartPageNumber);

			_document = new ReportDocument(BookmarkService, fontsFactory);

			// draw pages
			DrawPages(layoutTree, fontsFactory, cancel, report.HasDelayedStyle());
			// Patches are applied only after DrawPages returns, once pages have been recorded into
			// the document.
			_document.DelayedContent.ApplyPatches();
		}

		/// <summary>
		/// Draws one layout page into a new recorded drawing page. It returns a body whose local
		/// functions capture that drawing page, so drawing can be replayed on any later target.
		/// </summary>
		private ReportPageBody RenderLayoutPage(ILayoutPage layoutPage, IFontsFactory fonts)
		{
			SizeF size = new SizeF(layoutPage.Width, layoutPage.Height);

			// Print pages supply their own orientation. Otherwise a page is Landscape only when it
			// is wider than it is tall and its height is positive: 11×8.5 gives Landscape, while
			// 8.5×11 or a zero height gives Portrait.
			PaperOrientation pageOrientation = (layoutPage is ILayoutPrintPage p)
				? p.PaperOrientation
				: (layoutPage.Width > layoutPage.Height) && (layoutPage.Height > 0) ? PaperOrientation.Landscape : PaperOrientation.Portrait;

			var backgroundColor = layoutPage.BodyArea.GetStyle()?.BackgroundColor;

			// The page is added before the try, so the failure path can still report its
			// Interactivity.
			var drawingPage = _document.AddPage();
			try
			{
				void RenderGdi(Graphics g, PageReportModel.TargetDeviceKind deviceKind)
				{
					this.RenderPageToGraphics(g, drawingPage, deviceKind, fonts);
				}

				void RenderGcGraphics(GcGraphics g, IImageConverterService imageConverter, PageReportModel.TargetDeviceKind deviceKind)
				{
					this.RenderPageToGraphics(g, imageConverter, drawingPage, deviceKind, fonts);
				}

				IDrawingCanvas canvasInteractivity = drawingPage.CreateCanvas();
				using ((canvasInteractivity as IDisposable))
				{
					var renderContext = GraphicsRenderContext.CreateInstance((ITargetDevice)_targetDevice, canvasInteractivity, _metricsProvider, _factory, BookmarkService,
						_evalMessageInfo, writeMessages: true, convertToViewerImage: true, writeMessagesToConsole: true, _document.DelayedContent);
					renderContext.RenderDynamicallyHidden = true;
					GraphicalRenderer.RenderPage(renderContext, layoutPage);
				}

				// The lazy query is materialized once, so reading the page data later does not
				// re-render text.
				var pageData = GetPageData(layoutPage).ToList().AsReadOnly();

				return new ReportPageBody(
					RenderGdi, RenderGcGraphics, size, pageOrientation,
					   drawingPage.Interactivity, pageData, backgroundColor);
			}
			catch (Exception error)
			{
				// On failure a page is still returned; its callbacks throw the wrapped error when
				// drawn. This keeps page numbering intact and defers the error until that page is
				// displayed.
				return new ReportPageBody(
					(g, deviceKind) => throw WrapRenderingError(error),
					(g, imageConverter, deviceKind) => throw WrapRenderingError(error),
					size, pageOrientation, drawingPage.Interactivity, Array.Empty<RenderedItem>(), null);
			}
		}

		/// <summary>
		/// Sets twips units on the Graphics before wrapping it in a canvas built from
		/// _canvasSettings.
		/// </summary>
		private void RenderPageToGraphics(Graphics g, DrawingPage drawingPage, TargetDeviceKind deviceKind, IFontsFactory fonts)
		{
			PrintUnits.TwipsUnit(g);

			var gcCanvas = GraphicsCanvasFactory.Create(g, fonts, _canvasSettings);
			using ((gcCanvas as IDisposable))
				drawingPage.Render(gcCanvas, deviceKind);
		}

		/// <summary>
		/// Builds a canvas over the supplied image converter, taking only LineBreaking from
		/// _canvasSettings.
		/// </summary>
		private void RenderPageToGraphics(GcGraphics g, IImageConverterService imageConverter, DrawingPage drawingPage, TargetDeviceKind deviceKind, IFontsFactory fonts)
		{
			var canvas = new GraphicsCanvas(g, fonts, new GraphicsCanvas.CanvasSettings()
			{
				ImageManager = new ImageManager(imageConverter),
				LineBreaking = _canvasSettings.LineBreaking
			});

			using (canvas)
				drawingPage.Render(canvas, deviceKind);
		}

		private void DrawPages(IReportLayout layoutTree, IFontsFactory fonts, CancellationToken cancellationToken, bool awaitFullLayout)
		{
			if (System.Environment.ProcessorCount == 1)
			{
				DrawPagesSimple(layoutTree, fonts, cancellationToken, awaitFullLayout);
				return;
			}

			// The capacity of 5 makes Add block, so enumeration, which may drive lazy layout, runs
			// at most five pages ahead of drawing.
			var taskQueue = new BlockingCollection<Task>(5);
			// Signalled when the chain ends, fails or is cancelled; the final wait releases on it.
			var completedRendering = new EventWaitHandle(false, EventResetMode.ManualReset);
			var cancel = false;
			var renderingCount = 0;
			foreach (var layoutPage in GetLayoutPages(layoutTree, cancellationToken, awaitFullLayout))
			{
				// Each task draws and publishes its page, then takes the next queued task and
				// starts it. Pages are therefore drawn one at a time in enumeration order, and
				// their indices follow that order.
				var task = new Task(layoutPage =>
				{
					try
					{
						var pageRenderings = RenderLayoutPage((ILayoutPage)layoutPage, fonts);
						int pageNumber;
						lock (_pages)
						{
							pageNumber = _pages.Count;
							_pages.Add(pageRenderings);
							RenderedPagesCount = pageNumber + 1;
						}

						var e = new RenderingPageEventArgs(pageNumber);
						PageReady?.Invoke(this, e);
						if (e.Cancel)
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
					catch (Exception ex)
					{
						cancel = true;
						// The signal is set before the handler runs, so DrawPages may return while
						// the handler is still executing.
						completedRendering.Set();
						// The inner exception reaches the handler when present; otherwise the
						// failure itself does.
						if (_errorHandler != null && !(ex is OperationCanceledException) && !(ex.InnerException is OperationCanceledException))
							_errorHandler(ex.InnerException ?? ex);
						return;
					}
					if (cancellationToken.IsCancellationRequested)
					{
						completedRendering.Set();
						return;
					}
					if (!taskQueue.IsCompleted)
					{
						try
						{
							// Take blocks until a task is queued. Once adding is complete and the
							// queue is empty, it throws InvalidOperationException, which ends the
							// chain below.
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
				}, layoutPage);

				if (cancellationToken.IsCancellationRequested || cancel)
					break;

				try
				{
					// The first page starts the chain directly; later pages are queued for the
					// running chain to pick up.
					if (renderingCount++ == 0)
					{
						Task.Run(task.RunSynchronously);
					}
					else
					{
						taskQueue.Add(task, cancellationToken);
					}
				}
				catch (OperationCanceledException)
				{
					cancel = true;
					completedRendering.Set();
				}
			}

			// Completing adding lets the last task's Take throw and signal completion.
			taskQueue.CompleteAdding();
			// Waits until the chain finishes or cancellation is requested, so Render returns only
			// after all pages exist.
			if (renderingCount > 0 && !cancellationToken.IsCancellationRequested && !cancel)
				WaitHandle.WaitAny(new[] { completedRendering, cancellationToken.WaitHandle });
		}

		private IEnumerable<ILayoutPage> GetLayoutPages(IReportLayout layoutTree, CancellationToken cancel, bool awaitFullLayout)
		{
			IEnumerable<ILayoutPage> layoutPages = layoutTree.Pages;
			if (PreviewPagesLimit > 0)
			{
				// PagesLimited applies only when a positive preview limit was given.
				layoutPages = layoutTree.PagesLimited(PreviewPagesLimit);
			}

			// A report with delayed style has its full layout enumerated before any page is drawn;
			// otherwise pages are drawn while layout is still being enumerated.
			return awaitFullLayout ? layoutPages.ToList() : layoutPages;
		}

		/// <summary>
		/// Sequential variant: it takes the same per-page steps on the calling thread, and
		/// exceptions from it propagate to Render's caller.
		/// </summary>
		private void DrawPagesSimple(IReportLayout layoutTree, IFontsFactory fonts, CancellationToken cancellationToken, bool awaitFullLayout)
		{
			foreach (var layoutPage in GetLayoutPages(layoutTree, cancellationToken, awaitFullLayout))
			{
				var pageRenderings = RenderLayoutPage(layoutPage, fonts);
				int pageNumber;
				lock (_pages)
				{
					pageNumber = _pages.Count;
					_pages.Add(pageRenderings);
					RenderedPagesCount = pageNumber + 1;
				}

				var e = new RenderingPageEventArgs(pageNumber);
				PageReady?.Invoke(this, e);
				// The page that the handler cancels on is already stored and counted.
				if (e.Cancel)
					break;

				if (cancellationToken.IsCancellationRequested)
					return;
			}
		}

		/// <summary>
		/// Collects text and image items for a page. Areas without a content range are skipped.
		/// Items that are hidden or not visible on Screen are dropped, while areas with no report
		/// item are kept.
		/// </summary>
		private static IEnumerable<RenderedItem> GetPageData(ILayoutPage layoutPage, bool withOriginalAreas = false)
		{
			return layoutPage.GetAllAreas()
				.Where(area => area.ContentRange != null && (area.ReportItem == null || (!area.ReportItem.Hidden && LayersUtils.IsVisible(area.ReportItem.TargetDevice, TargetDeviceKind.Screen))))
				.Select(area =>
				{
					var item = area.ContentRange.Owner;
					var textRenderer = RenderersFactory.Instance.GetRenderer<ITextRenderer>(item);
					if (textRenderer != null)
					{
						// Shared text boxes get deferred text that is rendered on request; other
						// text is rendered immediately.
						return item is ITextBox owner && (((TextBoxCharacteristics)owner.Characteristics) & TextBoxCharacteristics.Shared) == TextBoxCharacteristics.Shared ?
							PageDataItem.CreateText(area.GetRectangleF(), () => textRenderer.RenderToString(owner)) :
							PageDataItem.CreateText(area.GetRectangleF(), textRenderer.RenderToString(area.ContentRange.Owner), withOriginalAreas ? area : null);
					}
					// Acceptable images are kept, detached from their area unless
					// withOriginalAreas is set; anything else becomes null and is filtered out.
					return ImageItem.Acceptable(item) ? PageDataItem.CreateImage(area.GetRectangleF(), withOriginalAreas ? area : area.Detach()) : null;
				})
				.Where(data => data != null);
		}

		/// <summary>
		/// Written only under the _pages lock; it only grows during rendering.
		/// </summary>
		public int RenderedPagesCount { get; private set; }

		public RenderedPage GetPage(int pageIndex)
		{
			if (!HasLayoutTree)
				throw new InvalidOperationException("Call Render method before.");
			// The bound is read outside the lock; this holds because pages are only ever appended.
			if (pageIndex < 0 || pageIndex >= RenderedPagesCount)
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			lock (_pages)
			{
				return _pages[pageIndex];
			}
		}

		private static TargetDevice CreateTargetDevice(RenderSettings config, bool isPaginated, bool isSnapshot)
		{
			return new TargetDevice(config.Target, config.Interactivity ? InteractivityType.Interactive : InteractivityType.NonInteractive,
				new SupportedPageInfo(0, 0, -1, -1, -1, -1), isPaginated, exportLayoutInfo: false, isSnapshot);
		}

		private static IReportLayout GetLayoutTree(IReport report, ITargetDevice targetDevice, ITextMetricsProvider metricsProvider, CancellationToken cancel)
		{
			// The predicate lets layout continue only while cancellation has not been requested.
			var info = new LayoutInfo(report, targetDevice, metricsProvider, _ => !cancel.IsCancellationRequested);
			// The report must implement IServiceProvider; otherwise this cast throws.
			var layoutFactory = (ILayoutEngineFactory)((IServiceProvider)report).GetService(typeof(ILayoutEngineFactory));
			if (layoutFactory == null)
				throw new InvalidOperationException("ILayoutEngineFactory service not found.");
			var layoutEngine = layoutFactory.GetLayoutEngine();
			return layoutEngine.BuildReportLayout(info);
		}

		/// <summary>
		/// Wraps the failure under a generic "Rendering error" and copies its message into
		/// Data["Details"].
		/// </summary>
		internal static Exception WrapRenderingError(Exception error)
		{
			var ae = new Exception("Rendering error", error);
			ae.Data["Details"] = error.Message;
			return ae;
		}
	}
}
