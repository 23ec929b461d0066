/*
 * Turns a report into a list of screen pages: the report's layout engine builds a layout tree,
 * each layout page is drawn into one shared DrawingDocument, and each result is wrapped in a Page
 * whose delegate replays it onto a Graphics later. Pages are stored in _pages under a lock, and
 * PageReady is raised with each page's index. On multi-core machines pages are drawn on worker
 * threads while layout goes on. After every page is drawn, the document's delayed content is
 * patched. Each instance can render only once, and GetPage works only after Render.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Common.Tools;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx;

/// <summary>
/// Renders a report into Page list
/// </summary>
internal class GraphicsRenderingExtension : IImageRenderingExtension
{
    /// <summary>
    /// Called only from the multi-threaded path of DrawPages, and given the inner exception of the
    /// failure that is not a cancellation.
    /// </summary>
    private readonly Action<Exception> _errorHandler;

    /// <summary>
    /// Keys that Settings reads from the settings collection.
    /// </summary>
    private static class InternalConstants
    {
        public static readonly string Target = "Target";
        public static readonly string Pagination = "Pagination";
        public static readonly string Interactivity = "Interactivity";
    }
    private NameValueCollection _config;

    private bool _paginatedMode;

    /// <summary>
    /// Pages in the order they finished drawing; locked because worker tasks add to it while
    /// GetPage reads it.
    /// </summary>
    private readonly IList<Page> _pages;
    private EvalMessageInfo _evalMessageInfo;
    private ITextMetricsProvider _metricsProvider;
    private DocRenderersFactory _factory;
    /// <summary>
    /// Shared by all pages, so delayed content from every page is patched in one pass at the end of
    /// Render.
    /// </summary>
    private DrawingDocument _document;
    /// <summary>
    /// Built in the public Render and used each time a Page is later drawn onto a Graphics.
    /// </summary>
    private GraphicsCanvasFactory.CanvasSettings _canvasSettings;

    /// <summary>
    /// Initializes a new instance of the <see cref="GraphicsRenderingExtension"/> class.
    /// </summary>
    /// <param name="errorHandler">An <see cref="Action{Exception}"/> delegate which handles errors during rendering.</param>
    /// <param name="previewPages"></param>
    public GraphicsRenderingExtension(Action<Exception> errorHandler = null, int previewPages = 0)
    {
        _errorHandler = errorHandler;
        _pages = new List<Page>();
        // A value of zero or less means no limit, since GetLayoutPages applies it only when
        // positive.
        PreviewPagesLimit = previewPages;
    }

    public int PreviewPagesLimit { get; }

    /// <summary>
    /// Set only after a layout tree is built; it blocks a second Render and allows GetPage.
    /// </summary>
    public bool HasLayoutTree { get; private set; }

    public IMetadataDictionary ReportLayoutMetadata { get; private set; }

    public BookmarkService BookmarkService { get; private set; }

    /// <summary>
    /// Raised after each page is stored, with its zero-based index; setting Cancel stops further
    /// drawing. In the multi-threaded path it is raised on a worker thread.
    /// </summary>
    public event EventHandler<RenderingPageEventArgs> PageReady;
    /// <summary>
    /// Renders a report using the given <see cref="IReport"/> object. 
    /// The caller should save and close rendered stream.
    /// </summary>
    /// <param name="report">
    /// The <see cref="IReport"/> object, containing report layout and data.
    /// </param>
    /// <param name="streams"></param>
    /// <param name="settings"></param>
    public void Render(IReport report, StreamProvider streams, NameValueCollection settings)
    {
        Render(report, streams, settings, CancellationToken.None);
    }

    /// <summary>
    /// Renders a report using the given <see cref="IReport"/> object. 
    /// The caller should save and close rendered stream.
    /// </summary>
    /// <param name="report">
    /// The <see cref="IReport"/> object, containing report layout and data.
    /// </param>
    public void Render(IReport report, StreamProvider streams, NameValueCollection settings, CancellationToken cancel)
    {
        // A copy, so later changes the caller makes to its collection do not reach Settings.
        _config = settings != null ? new NameValueCollection(settings) : new NameValueCollection();
        // Font hinting is 1 when the report uses TrueType hinting and 0 otherwise.
        _canvasSettings = new GraphicsCanvasFactory.CanvasSettings
        {
            ImageConverterService = ImageConverterService.InstanceViewer,
            LineBreaking = report.GetLineBreaking(),
            FontHinting = (FontHinting)(report.IsTrueTypeFontHinting() ? 1 : 0)
        };

        if (HasLayoutTree)
            throw new InvalidOperationException("Do not call Render method multiple times. Create new GraphicsRenderingExtension instance.");

        Render(report, cancel);
    }

    /// <summary>
    /// Renders a report using the given <see cref="IReport"/> object. 
    /// The caller should save and close rendered stream.
    /// </summary>
    /// <param name="report">
    /// The <see cref="IReport"/> object, containing report layout and data.
    /// </param>
    /// <param name="streams"></param>
    public void Render(IReport report, StreamProvider streams)
    {
        Render(report, streams, new NameValueCollection(), CancellationToken.None);
    }

    /// <summary>
    /// Steps run in order: settings, target device, fonts, layout tree, bookmarks, document,
    /// drawing, then ApplyPatches, which needs every page already drawn.
    /// </summary>
    private void Render(IReport report, CancellationToken cancel)
    {
        var settings = new Settings(_config);
        _paginatedMode = settings.Pagination;
        _targetDevice = CreateTargetDevice(settings, _paginatedMode);
        _targetDevice.AddFeature(Features.NativeImages, new DeviceCapabilities(true, null));
        // Fonts come from the report's own service if it has one, else from GlobalFonts.
        var fonts = report.GetService(typeof(IFontsFactory)) as IFontsFactory ?? GlobalFonts.Fonts;
        _factory = new DocRenderersFactory(fonts);
        _metricsProvider = new TextMetricsProvider(fonts, new TextMetricsProvider.TextSettings{LineBreaking = report.GetLineBreaking()});
        var layoutTree = GetLayoutTree(report, _targetDevice, _metricsProvider, cancel);
        if (layoutTree == null)
        {
            throw new Exception("Failed to generate layout tree for report. Rendering is canceled");
        }

        HasLayoutTree = true;
        ReportLayoutMetadata = layoutTree.MetadataDictionary;
        _evalMessageInfo = new EvalMessageInfo(layoutTree.EvaluationMessage, true, report.EvaluationPosition);
        BookmarkService = new BookmarkService(layoutTree.MetadataDictionary, report.StartPageNumber);
        _document = new DrawingDocument(BookmarkService, fonts);
        // When the report has delayed style, the full layout is built before drawing starts.
        DrawPages(layoutTree, fonts, cancel, report.HasDelayedStyle());
        _document.DelayedContent.ApplyPatches();
    }

    private Page RenderLayoutPage(ILayoutPage layoutPage, IFontsFactory fonts)
    {
        var size = new SizeF(layoutPage.Width, layoutPage.Height);
        // Print pages keep their own orientation; other pages are landscape only when wider than
        // tall with a positive height, so 11×8.5 is landscape and 8.5×11 or any zero height is
        // portrait.
        var orientation = layoutPage is ILayoutPrintPage printPage
            ? printPage.PaperOrientation
            : (layoutPage.Width > layoutPage.Height && layoutPage.Height > 0 ? PaperOrientation.Landscape : PaperOrientation.Portrait);
        var drawingPage = _document.AddPage();
        try
        {
            using (var canvas = drawingPage.CreateCanvas())
            {
                // Content is drawn into the drawing page now; output to a real Graphics waits
                // until the Page delegate is called.
                RenderPage(canvas, _metricsProvider, layoutPage, _evalMessageInfo);
            }

            // ToList runs the query at once, so text is turned into strings now, except
            // delayed-content text boxes, which keep a deferred lambda.
            var pageData = GetPageData(layoutPage).ToList().AsReadOnly();
            return new Page((g, deviceKind) => RenderPageToGraphics(g, drawingPage, deviceKind, fonts), size, orientation,
                drawingPage.Interactivity, pageData, layoutPage.BodyArea.GetStyle()?.BackgroundColor);
        }
        catch (Exception e)
        {
            // A failed page still takes its index so numbering stays unbroken; drawing it throws
            // with the original error as inner exception.
            return new Page((g, deviceKind) => throw new Exception("Rendering error", e), size, orientation,
                drawingPage.Interactivity, Array.Empty<IPageDataItem>(), null);
        }
    }

    private void RenderPageToGraphics(Graphics g, IDrawingPage drawingPage, TargetDeviceKind deviceKind, IFontsFactory fonts)
    {
        g.TwipsUnit();
        using var result = GraphicsCanvasFactory.Create(g, fonts, _canvasSettings);
        drawingPage.Render(result, deviceKind);
    }

    private void DrawPages(IReportLayout layoutTree, IFontsFactory fonts, CancellationToken cancellationToken, bool awaitFullLayout)
    {
        // With a single processor, pages are drawn in order on the calling thread.
        if (Environment.ProcessorCount == 1)
        {
            DrawPagesSimple(layoutTree, fonts, cancellationToken, awaitFullLayout);
            return;
        }

        // Capacity 5 makes Add block while five tasks are waiting, so layout cannot run far ahead
        // of drawing.
        var taskQueue = new BlockingCollection<Task>(new ConcurrentQueue<Task>(), 5);
        // Manual-reset, so one Set releases the waiting thread whether the chain ended, was
        // cancelled or failed.
        EventWaitHandle completedRendering = new EventWaitHandle(false, EventResetMode.ManualReset);

        var cancel = false;
        var count = 0;
        foreach (var layoutPage in GetLayoutPages(layoutTree, cancellationToken, awaitFullLayout))
        {
            // Each task draws one page, then takes the next task from the queue and starts it.
            // This forms a chain in which pages are drawn one at a time, in order, while the loop
            // keeps producing layout pages.
            var task = new Task(LayoutPage =>
            {
                try
                {
                    var page = RenderLayoutPage((ILayoutPage)LayoutPage, fonts);
                    int number;
                    lock (_pages)
                    {
                        // The index is the count before the add; RenderedPagesCount is updated
                        // inside the lock, so GetPage's range check never admits a page not yet in
                        // the list.
                        number = _pages.Count;
                        _pages.Add(page);
                        RenderedPagesCount = number + 1;
                    }

                    var args = new RenderingPageEventArgs(number);
                    PageReady?.Invoke(this, args);
                    if (args.Cancel)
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
                    cancel = true;
                    completedRendering.Set();
                    // Cancellations, including ones wrapped as the inner exception, reach no
                    // handler.
                    if (_errorHandler != null && !(e is OperationCanceledException || e.InnerException is OperationCanceledException))
                    {
                        _errorHandler(e.InnerException);
                    }

                    return;
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    completedRendering.Set();
                    return;
                }

                // IsCompleted is true only after CompleteAdding and once the queue is empty.
                if (!taskQueue.IsCompleted)
                {
                    try
                    {
                        // Take blocks until the loop adds the next task or calls CompleteAdding.
                        // In the latter case, on an empty queue, it throws
                        // InvalidOperationException and the chain ends below.
                        Task.Run(taskQueue.Take(cancellationToken).RunSynchronously);
                        return;
                    }
                    catch (InvalidOperationException)
                    {
                        // can be when gathering taskQueue#Take
                    }
                }

                completedRendering.Set();
                return;
            }, layoutPage);

            // Checked after building each task, so a cancel from a worker stops new pages from
            // being queued.
            if (cancellationToken.IsCancellationRequested | cancel)
                break;

            try
            {
                // Only the first task is started directly; each later one is queued and started by
                // its predecessor.
                if (count++ == 0)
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

        // Lets the last task's Take throw instead of blocking forever, which ends the chain and
        // sets the event.
        taskQueue.CompleteAdding();
        if (count > 0 && !cancellationToken.IsCancellationRequested && !cancel)
        {
            // Waits until the chain finishes or cancellation is requested, so ApplyPatches runs
            // only after all pages exist.
            WaitHandle.WaitAny(new[] { completedRendering, cancellationToken.WaitHandle });
        }
    }

    /// <summary>
    /// Without awaitFullLayout the pages are pulled lazily as drawing goes on; with it, ToList
    /// forces the whole layout first.
    /// </summary>
    private IEnumerable<ILayoutPage> GetLayoutPages(IReportLayout layoutTree, CancellationToken cancel, bool awaitFullLayout)
    {
        IEnumerable<ILayoutPage> pages = layoutTree.Pages;
        if (PreviewPagesLimit > 0)
        {
            pages = layoutTree.PagesLimited(PreviewPagesLimit);
        }

        if (!awaitFullLayout)
            return pages;

        // Synchronous load of whole layout
        return pages.ToList();
    }

    /// <summary>
    /// Same storing and event logic as DrawPages but on one thread; exceptions are not caught here
    /// and reach the caller of Render.
    /// </summary>
    private void DrawPagesSimple(IReportLayout layoutTree, IFontsFactory fonts, CancellationToken cancellationToken, bool awaitFullLayout)
    {
        foreach (var layoutPage in GetLayoutPages(layoutTree, cancellationToken, awaitFullLayout))
        {
            var page = RenderLayoutPage(layoutPage, fonts);
            int number;
            lock (_pages)
            {
                number = _pages.Count;
                _pages.Add(page);
                RenderedPagesCount = number + 1;
            }
            var args = new RenderingPageEventArgs(number);
            PageReady?.Invoke(this, args);
            if (args.Cancel)
                break;
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Keeps areas that have content and either no report item or one that is not hidden and is
    /// visible on screen. Areas with a text renderer become text items; delayed-content text boxes
    /// get a lambda, so their text is read when asked for. Other areas become images if
    /// LayoutAreaImageItem accepts them, else null, and nulls are dropped. By default, text items
    /// get no area and images get a detached area.
    /// </summary>
    private static IEnumerable<IPageDataItem> GetPageData(ILayoutPage layoutPage, bool withOriginalAreas = false)
    {
        return layoutPage.GetAllAreas()
            .Where(area => area.ContentRange != null &&
                           (area.ReportItem == null || !area.ReportItem.Hidden &&
                           area.ReportItem.TargetDevice.IsVisible(TargetDeviceKind.Screen)))
            .Select(area =>
            {
                var reportItem = area.ContentRange.Owner;
                var textRenderer = RenderersFactory.Instance.GetRenderer<ITextRenderer>(reportItem);
                if (textRenderer != null)
                {
                    if (area.ContentRange.Owner is ITextBox textBox &&
                        textBox.Characteristics.HasFlag(Characteristics.HasDelayedContent))
                    {
                        return PageDataItem.CreateText(area.GetRectangleF(), () => textRenderer.RenderToString(textBox));
                    }
                    else
                    {
                        return PageDataItem.CreateText(area.GetRectangleF(), textRenderer.RenderToString(area.ContentRange.Owner), withOriginalAreas ? area : null);
                    }
                }

                return LayoutAreaImageItem.Acceptable(reportItem) ? PageDataItem.CreateImage(area.GetRectangleF(), withOriginalAreas ? area : area.Detach()) : null;
            })
            .Where(area => area != null);
    }

    /// <summary>
    /// Gets the number of rendered report pages.
    /// </summary>
    public int RenderedPagesCount { get; private set; }

    /// <summary>
    /// Gets a page with a given index from rendered pages.
    /// </summary>
    /// <param name="pageIndex">The index of the page to render.</param>
    /// <returns>
    /// Reference to a <see cref="IGraphicsPage"/> object.
    /// </returns>
    public IGraphicsPage GetPage(int pageIndex)
    {
        // Throws before Render has built a layout tree.
        if (!HasLayoutTree)
            throw new InvalidOperationException("Call Render method before.");
        if (pageIndex < 0 || pageIndex >= RenderedPagesCount)
            throw new ArgumentOutOfRangeException(nameof(pageIndex));

        lock (_pages)
        {
            return _pages[pageIndex];
        }
    }

    private void RenderPage(IDrawingCanvas canvas, ITextMetricsProvider metricsProvider, ILayoutPage page,
        EvalMessageInfo evalMessageInfo)
    {
        // Uses the document's DelayedContent, so content drawn here can be patched after all pages
        // exist.
        var context = GraphicsRenderContext.CreateInstance(_targetDevice, canvas, metricsProvider, _factory, BookmarkService,
            evalMessageInfo, true, true, true, _document.DelayedContent);
        context.RenderDynamicallyHidden = true;
        GraphicalRenderer.RenderPage(context, page);
    }

    private TargetDevice _targetDevice;

    /// <summary>
    /// Interactivity on gives Limited interactivity, off gives None.
    /// </summary>
    private static TargetDevice CreateTargetDevice(Settings config, bool isPaginated) =>
        new TargetDevice(config.Target, config.Interactivity ? InteractivityType.Limited : InteractivityType.None, new SupportedPageInfo(0, 0, -1, -1, -1, -1), isPaginated, false);

    private static IReportLayout GetLayoutTree(IReport report, ITargetDevice targetDevice,
        ITextMetricsProvider metricsProvider, CancellationToken cancel)
    {
        // The layout is told to stop once cancellation is requested.
        var layoutInfo = new LayoutInfo(report, targetDevice, metricsProvider, _ => !cancel.IsCancellationRequested);
        if (report.GetService(typeof(ILayoutEngineFactory)) is not ILayoutEngineFactory layoutEngineFactory)
            throw new InvalidOperationException("ILayoutEngineFactory service not found.");
        var layoutEngine = layoutEngineFactory.GetLayoutEngine();
        var layoutTreeTask = layoutEngine.BuildReportLayout(layoutInfo);
        return layoutTreeTask;
    }

    /// <summary>
    /// Parses the Pagination, Target and Interactivity keys into typed values.
    /// </summary>
    private class Settings
    {
        public TargetDeviceKind Target;
        /// <summary>
        /// The constructor overwrites this default, so a missing Pagination key gives false.
        /// </summary>
        public bool Pagination = true;
        public bool Interactivity;

        public Settings(NameValueCollection settings)
        {
            DeserializeSettings(settings);
        }

        private void DeserializeSettings(NameValueCollection settings)
        {
            Pagination = ReadBool(settings[InternalConstants.Pagination]);
            var tg = settings[InternalConstants.Target];
            // An empty or missing value gives Unknown; Enum.Parse is case-sensitive and throws on
            // a name that is not in TargetDeviceKind.
            Target = string.IsNullOrEmpty(tg) ? TargetDeviceKind.Unknown : (TargetDeviceKind)Enum.Parse(typeof(TargetDeviceKind), tg);
            Interactivity = ReadBool(settings[InternalConstants.Interactivity]);
        }

        private static bool ReadBool(string txt)
        {
            // "True", "true" or "ON" read as true; any other text, or null, reads as false.
            return StringComparer.InvariantCultureIgnoreCase.Equals(txt, bool.TrueString) || StringComparer.InvariantCultureIgnoreCase.Equals(txt, "on");
        }
    }
}
