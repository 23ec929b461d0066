/*
 * Renders a report's layout pages into the pages of a generator. Render first adjusts the
 * settings. It then builds or reuses a layout tree through GetLayoutTree, which is cached in an
 * optional LayoutTreeKeeper together with the report version and the pagination flag. In
 * unpaginated (galley) mode each layout page becomes one output page. Otherwise
 * CreatePageController builds a PageLayout that combines logical pages into physical ones. Each
 * output page draws on a canvas from the generator, wrapped with delayed-content and interactivity
 * renderers; after the pages, delayed content and bookmarks are rendered and cancellation is
 * checked page by page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Linq;

using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.ImageRenderers.PageControl;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;

using PageControl = GrapeCity.ActiveReports.ImageRenderers.PageControl;

namespace GrapeCity.ActiveReports.Rendering.Export
{
    /// <summary>
    /// Renders the pages of a report through a generator.
    /// </summary>
    public sealed class DocumentRenderer
    {
        /// <summary>
        /// Wraps a built report layout together with a page sequence that may be transformed. Only
        /// Pages, MetadataDictionary, EvaluationMessage and Dispose are usable: the indexer,
        /// PageCount and MasterReport throw InvalidOperationException, so callers must enumerate
        /// Pages. Disposing it disposes the underlying report layout.
        /// </summary>
        private class LayoutTree : ILayoutTree
        {
            private readonly IReportLayout _reportLayout;

            public LayoutTree(IReportLayout reportLayout, IEnumerable<ILayoutPage> pages)
            {
                _reportLayout = reportLayout;
                // Pages may be the layout's own sequence wrapped for background building and/or
                // memoization by GetLayoutTree, not the raw layout pages.
                Pages = pages;
            }

            public void Dispose()
            {
                _reportLayout.Dispose();
            }

            public IEnumerable<ILayoutPage> Pages { get; }
            public IMetadataDictionary MetadataDictionary => _reportLayout.MetadataDictionary;
            public IReport MasterReport => throw new InvalidOperationException();
            public ILayoutPage this[int index] => throw new InvalidOperationException();
            public int PageCount => throw new InvalidOperationException();
            public string EvaluationMessage => _reportLayout.EvaluationMessage;
        }
        private readonly IReport _report;
        private readonly IGenerator _generator;
        private readonly CancellationToken _cancel;
        private readonly ILayoutEngine _engine;
        /// <summary>
        /// Starts from the platform check, so it is false on WebAssembly or browser platforms
        /// unless a constructor changes it.
        /// </summary>
        private readonly bool _forceInBackground = AllowMultiThread;

        internal DocumentRenderer(IReport report, IGenerator generator, ILayoutEngine layoutEngine, CancellationToken cancel)
        {
            _cancel = cancel;
            _report = report;
            _generator = generator;
            _engine = layoutEngine;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="generator">The generator.</param>
        /// <param name="cancel">Cancellation token</param>
        /// <param name="forceInBackground">Allow to build layout of each report section immediately in a separate thread.</param>
        public DocumentRenderer(IReport report, IGenerator generator, CancellationToken cancel, bool forceInBackground) : this(report, generator, cancel)
        {
            // The & honors the request only where threads are allowed, e.g. forceInBackground true
            // on a browser platform still gives false.
            _forceInBackground = AllowMultiThread & forceInBackground;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="generator">The generator.</param>
        /// <param name="cancel">Cancellation token</param>
        public DocumentRenderer(IReport report, IGenerator generator, CancellationToken cancel) : this(report, generator, ((ILayoutEngineFactory)report.GetService(typeof(ILayoutEngineFactory))).GetLayoutEngine(), cancel)
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="generator">The generator.</param>
        public DocumentRenderer(IReport report, IGenerator generator) : this(report, generator, CancellationToken.None)
        {
        }

        /// <summary>
        /// Renders the document
        /// </summary>
        /// <param name="settings">The settings to render with.</param>
        /// <param name="keeper">Keeps information about the process of rendering of document.</param>
        public void Render(PageGeneratorSettings settings, LayoutTreeKeeper keeper = null)
        {
            Render(settings, null, keeper);
        }

        /// <summary>
        /// Renders the document
        /// </summary>
        /// <param name="settings">The settings to render with.</param>
        /// <param name="progress">A progress provider</param>
        /// <param name="keeper">Keeps information about the process of rendering of document.</param>
        public void Render(PageGeneratorSettings settings, IProgress<ProgressInfo> progress, LayoutTreeKeeper keeper = null)
        {
            // Explicit cast: an IReport that is not a ReportBase throws InvalidCastException here.
            ReportBase report = (ReportBase)_report;
            // When the generator implements IWatermarkSupported, the watermark is cleared so
            // RenderPages and RenderGalleyMode skip drawing it; this mutates the caller's settings
            // object.
            if (_generator is IWatermarkSupported)
                settings.Watermark = null;
            // A single visible fixed-page section forces paginated output even if the caller asked
            // for galley mode.
            settings.PageSettings.IsPaginated = settings.PageSettings.IsPaginated || report.VisibleReportSections.Any(x => x.IsFixedPage());
            if (!settings.PageSettings.IsPaginated)
                settings.PageSettings.PrintLayoutMode = PageControl.PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage;
            // SizeToFit survives only if every visible section body has exactly one column; one
            // multi-column section turns it off.
            settings.PageSettings.SizeToFit = settings.PageSettings.SizeToFit && report.VisibleReportSections.All(s => s.Body.Columns == 1);

            SizeF GetSize(ILayoutPage layoutPage) => new SizeF(layoutPage.Width, layoutPage.Height);

            // Size-to-fit, margin inclusion and the settings' page sizes decide the page geometry
            // that the layout engine targets.
            SupportedPageInfo supportedPageInfo = CreateSupportedPageInfo(settings.IncludePageMargins, settings.PageSettings);
            TargetDevice targetDevice = new TargetDevice(settings.TargetDeviceKind, settings.InteractivitySupport, supportedPageInfo, settings.PageSettings.IsPaginated, settings.ProfessionalEdition);
            // A cached layout is stale when the pagination flag or the report version differs;
            // clearing LayoutTree makes GetLayoutTree rebuild it and record the new state.
            if (keeper != null)
                if (keeper.IsPaginated != settings.PageSettings.IsPaginated || keeper.Version != _report.Version)
                {
                    keeper.LayoutTree = null;
                    keeper.IsPaginated = settings.PageSettings.IsPaginated;
                }

            PageLayout pageController = CreatePageController(settings.PageSettings, report);
            bool rs = _report.HasDelayedVisibility();
            bool bs = _report.HasDelayedStyle();
            // A delayed-content queue is created only outside booklet mode, when the settings
            // support delayed content, the report has delayed values or numbering styles, and
            // nothing has delayed visibility or style; null disables delayed content everywhere
            // below.
            DelayedContentQueue toc = settings.PageSettings.PrintLayoutMode != PageControl.PrintLayoutMode.BookletMode
                                     && settings.IsDelayedContentSupported && (report.HasDelayedValues || _report.HasNumberingStyle())
                                     && !(rs || bs)
                    ? new DelayedContentQueue()
                    : null;
            // The generator is initialized before its InteractivityRenderer, MetricsProvider and
            // NewPage are used.
            _generator.Init(_report);
            InteractivityPageRenderer interactivityRenderer =
                settings.InteractivitySupport == InteractivityType.None
                    ? null
                    : new InteractivityPageRenderer(_generator.InteractivityRenderer, pageController);
            // The full layout is kept and memoized when delayed content can't be used, when
            // visibility or styles are delayed, or in booklet mode, which counts the pages before
            // rendering them.
            bool keepFullLayout = !settings.IsDelayedContentSupported || bs || rs || settings.PageSettings.PrintLayoutMode == PageControl.PrintLayoutMode.BookletMode;
            ILayoutTree layoutTree = GetLayoutTree(keeper, targetDevice, keepFullLayout, _cancel);
            var pages = layoutTree.Pages;
            if (keepFullLayout)
            {
                // Materializes every page up front so the later count and combination reuse one
                // list; if cancellation was requested meanwhile, nothing is rendered.
                pages = pages.WithCancellation(_cancel).ToList();
                if (_cancel.IsCancellationRequested)
                    return;
            }

            EvalMessageInfo evalMessageInfo = new EvalMessageInfo(layoutTree.EvaluationMessage, settings.IncludePageMargins,
                settings.EvalPosition, (report as RenderedReport)?.CustomEvaluationMessageFont);
            // Galley mode enumerates layoutTree.Pages directly and ignores the page combination
            // done by pageController.
            if (!settings.PageSettings.IsPaginated)
            {
                RenderGalleyMode(settings.PageSettings, settings.Watermark, keeper, targetDevice, interactivityRenderer, layoutTree, evalMessageInfo, toc);
                // Delayed content such as a table of contents is resolved only after all pages are
                // drawn, using a fresh BookmarkService over the same metadata.
                toc?.RenderDelayedContent(new BookmarkService(layoutTree.MetadataDictionary, _report.StartPageNumber), _generator.MetricsProvider);
                interactivityRenderer?.RenderBookmarks(layoutTree.MetadataDictionary);
                return;
            }

            if (settings.PageSettings.PrintLayoutMode == PageControl.PrintLayoutMode.BookletMode)
            {
                // Booklet mode always sets keepFullLayout, so pages is a materialized list here
                // and Count does not rebuild the layout.
                interactivityRenderer?.SetBookletPagesCount(pages.Count());
            }

            // pageCounter drives cancellation and progress, while finalPageCounter is the 1-based
            // number passed to NewPage; both equal k on the k-th combined page.
            int pageCounter = 0;
            int finalPageCounter = 1;
            // Without metadata no bookmark service is passed to the render context.
            BookmarkService bookmarkService = layoutTree.MetadataDictionary != null ? new BookmarkService(layoutTree.MetadataDictionary, _report.StartPageNumber) : null;
            foreach (var page in pageController.CombinePages(pages, GetSize))
            {
                pageCounter += 1;
                // The keeper can stop rendering at a given page count, e.g. after a preview limit,
                // independently of the cancellation token.
                if (keeper != null && keeper.IsCancelled(pageCounter))
                    break;
                if (_cancel.IsCancellationRequested)
                    break;
                SizeF pageSize = new SizeF(page.Width, page.Height);
                IDrawingCanvas pageCanvas = CreatePageCanvas(finalPageCounter++, pageSize, toc, interactivityRenderer);
                using ((pageCanvas as IDisposable))
                {
                    RenderPages(new GraphicsRenderContext(targetDevice, pageCanvas, _generator.MetricsProvider, _generator.RenderersFactory, bookmarkService, evalMessageInfo, true, true, true), pageSize, page, settings.Watermark);
                }

                // Reports the pages done so far and whether any item on this physical page is the
                // document's last content.
                progress?.Report(new ProgressInfo(pageCounter, page.Content.Any(pageItem => pageItem.Content.IsLastInDocument)));
            }

            // Same delayed-content and bookmark finishing step as galley mode, done after the last
            // combined page or after a cancellation break.
            toc?.RenderDelayedContent(new BookmarkService(layoutTree.MetadataDictionary, _report.StartPageNumber), _generator.MetricsProvider);
            interactivityRenderer?.RenderBookmarks(layoutTree.MetadataDictionary);
        }

        /// <summary>
        /// Creates an instance of PageLayout class from the print and pagination settings
        /// </summary>
        /// <param name="settings">Page controller settings provider</param>
        /// <param name="report">Report to calculate PageSize</param>
        internal static PageLayout CreatePageController(PageControllerSettings settings, ReportBase report = null)
        {
            // Defaults to one logical page per physical page; with null settings this default is
            // returned with no sizing, range or margins.
            var controllerSettings = new PrintLayoutSettings
            {
                PrintLayoutMode = PageControl.PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage
            };

            if (settings == null)
            {
                return PageLayout.Create(controllerSettings);
            }

            // Unpaginated output always uses the single-page layout, whatever mode the settings
            // request.
            controllerSettings.PrintLayoutMode = settings.IsPaginated ? settings.PrintLayoutMode : PageControl.PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage;
            // Any multi-page print layout forces Fit sizing and also sets SizeToFit to true on the
            // caller's settings.
            if (controllerSettings.PrintLayoutMode != PageControl.PrintLayoutMode.OneLogicalPageOnSinglePhysicalPage)
            {
                settings.SizeToFit = true;
                controllerSettings.Sizing = PageSizing.Fit;
            }
            else
            {
                // For the single-page layout, size-to-fit gives proportional fitting only when
                // paginated; otherwise content is clipped.
                controllerSettings.Sizing = settings.IsPaginated && settings.SizeToFit ? PageSizing.FitProportional : PageSizing.Clip;
            }

            // Start pages below 1 become 0, e.g. -3 becomes 0, meaning no start limit.
            controllerSettings.StartPage = settings.StartPage >= 1 ? settings.StartPage : 0;

            // EndPage 0 means no limit and skips this check; e.g. StartPage 5 with EndPage 3
            // throws.
            if (settings.EndPage != 0 && settings.EndPage < controllerSettings.StartPage)
            {
                throw new ArgumentException(Resources.ResourceManager.GetString("LastPageLessStartPage"));
            }

            // With EndPage 0: StartPage 2 gives int.MaxValue, but StartPage 0 gives EndPage 0
            // because 0 >= 0; StartPage 2 with EndPage 7 keeps 7.
            controllerSettings.EndPage = (settings.EndPage >= controllerSettings.StartPage) ? settings.EndPage : int.MaxValue;
            // Length strings are converted to whole twips, and an empty or null string gives 0,
            // read as unset.
            controllerSettings.PageWidth = !string.IsNullOrEmpty(settings.PageWidth) ? (int)((PageReportModel.Length)settings.PageWidth).ToTwips() : 0;
            controllerSettings.PageHeight = !string.IsNullOrEmpty(settings.PageHeight) ? (int)((PageReportModel.Length)settings.PageHeight).ToTwips() : 0;
            controllerSettings.MarginLeft = !string.IsNullOrEmpty(settings.MarginLeft) ? (int)((PageReportModel.Length)settings.MarginLeft).ToTwips() : 0;
            controllerSettings.MarginRight = !string.IsNullOrEmpty(settings.MarginRight) ? (int)((PageReportModel.Length)settings.MarginRight).ToTwips() : 0;
            controllerSettings.MarginBottom = !string.IsNullOrEmpty(settings.MarginBottom) ? (int)((PageReportModel.Length)settings.MarginBottom).ToTwips() : 0;
            controllerSettings.MarginTop = !string.IsNullOrEmpty(settings.MarginTop) ? (int)((PageReportModel.Length)settings.MarginTop).ToTwips() : 0;
            // Page size and margins are filled from the report only when a report is given and the
            // output is paginated and size-to-fit.
            if (report == null || !settings.IsPaginated || !settings.SizeToFit)
                return PageLayout.Create(controllerSettings);
            // The first visible section supplies the page geometry, falling back to the first
            // section when none is visible.
            ReportSectionBase rs = report.VisibleReportSections.FirstOrDefault() ?? report.ReportSections[0];

            // Page size falls back when its twip value is 0, so an explicit zero width is
            // replaced; margins fall back only when their string is empty, so an explicit zero
            // margin is kept.
            if (controllerSettings.PageWidth == 0)
                controllerSettings.PageWidth = (int)rs.Page.PageWidth.ToTwips();
            if (controllerSettings.PageHeight == 0)
                controllerSettings.PageHeight = (int)rs.Page.PageHeight.ToTwips();
            if (string.IsNullOrEmpty(settings.MarginLeft))
                controllerSettings.MarginLeft = LengthExtensions.ToTwipsInt(rs.Page.LeftMargin);
            if (string.IsNullOrEmpty(settings.MarginRight))
                controllerSettings.MarginRight = LengthExtensions.ToTwipsInt(rs.Page.RightMargin);
            if (string.IsNullOrEmpty(settings.MarginTop))
                controllerSettings.MarginTop = LengthExtensions.ToTwipsInt(rs.Page.TopMargin);
            if (string.IsNullOrEmpty(settings.MarginBottom))
                controllerSettings.MarginBottom = LengthExtensions.ToTwipsInt(rs.Page.BottomMargin);
            return PageLayout.Create(controllerSettings);
        }

        /// <summary>
        /// Draws each logical page placed on a combined physical page. The canvas state is pushed
        /// and popped around each item so its clip and transform do not leak into the next one. The
        /// watermark is drawn once per item, under that item's transform.
        /// </summary>
        private static void RenderPages(GraphicsRenderContext context, SizeF pageSize, PageLayout.Page<ILayoutPage> page, WatermarkSettings watermark = null)
        {
            var pageArea = new RectangleF(PointF.Empty, pageSize);
            foreach (var pageItem in page.Content)
            {
                context.Canvas.PushState();
                context.Canvas.IntersectClip(pageArea);
                // The item's transform is appended to the current canvas transform, positioning
                // the logical page within the physical page.
                context.Canvas.Transform = context.Canvas.Transform * pageItem.Transform;
                GraphicalRenderer.RenderPage(context, pageItem.Content);
                if (watermark != null)
                    watermark.Draw(context.Canvas, pageArea);
                context.Canvas.PopState();
            }
        }

        /// <summary>
        /// Returns false for pages before the start page, after the end page, or with zero or
        /// negative width or height; RenderGalleyMode treats false as the end of rendering, not as
        /// a skip.
        /// </summary>
        private bool CheckGalleyModeCanRender(PageControllerSettings pageSettings, int pageNumber, ILayoutPage layoutPage)
        {
            if (pageSettings.StartPage > 0 && pageNumber < pageSettings.StartPage)
                return false;
            if (pageSettings.EndPage > 0)
                if (pageNumber > pageSettings.EndPage)
                    return false;
            if (layoutPage.Width <= 0 || layoutPage.Height <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// Renders each layout page as its own output page numbered by its position in the layout.
        /// Pages before StartPage are skipped but still counted, so with StartPage 3 the first
        /// canvas gets number 3. With EndPage 5, reaching page 6 stops the loop.
        /// </summary>
        private void RenderGalleyMode(PageControllerSettings pageSettings, WatermarkSettings watermark, LayoutTreeKeeper keeper, TargetDevice targetDevice,
            InteractivityPageRenderer actionRenderer, ILayoutTree layoutTree, EvalMessageInfo evalMessageInfo, DelayedContentQueue toc)
        {
            BookmarkService bookmarkService = null;
            if (layoutTree.MetadataDictionary != null)
                bookmarkService = new BookmarkService(layoutTree.MetadataDictionary, _report.StartPageNumber);
            int pageCounter = 0;
            foreach (var layoutPage in layoutTree.Pages)
            {
                pageCounter += 1;
                // A keeper cancellation ends galley rendering immediately; unlike the paginated
                // path, Render still goes on to delayed content and bookmarks afterwards.
                if (keeper != null && keeper.IsCancelled(pageCounter))
                    return;
                // Pages before the start page are skipped.
                if (pageSettings.StartPage > 0 && pageCounter < pageSettings.StartPage)
                    continue;
                // A page past EndPage or one with an empty size ends the whole loop, so later
                // pages are not rendered.
                if (!CheckGalleyModeCanRender(pageSettings, pageCounter, layoutPage))
                    return;
                SizeF pageSize = new SizeF(layoutPage.Width, layoutPage.Height);
                IDrawingCanvas pageCanvas = CreatePageCanvas(pageCounter, pageSize, toc, actionRenderer);
                using ((pageCanvas as IDisposable))
                {
                    // Clipping to the page rectangle inside a pushed state keeps content that
                    // overflows the page off the canvas.
                    pageCanvas.PushState();
                    pageCanvas.IntersectClip(new RectangleF(PointF.Empty, pageSize));
                    GraphicalRenderer.RenderPage(new GraphicsRenderContext(targetDevice, pageCanvas, _generator.MetricsProvider, _generator.RenderersFactory, bookmarkService, evalMessageInfo, true, true, true), layoutPage);
                    if (watermark != null)
                        watermark.Draw(pageCanvas, new RectangleF(PointF.Empty, pageSize));
                    pageCanvas.PopState();
                }
            }
        }

        /// <summary>
        /// Picks the page geometry that the layout engine targets. Size-to-fit gives all zeros with
        /// margins applied to the body. With page margins included, size and margins come from the
        /// settings, with SupportedPageInfo.UndefinedMargin passed to ToTwipsInt for margins and 0
        /// for sizes. Otherwise only the size is used, with zero margins applied to the body.
        /// </summary>
        private SupportedPageInfo CreateSupportedPageInfo(bool includePageMargins, PageControllerSettings pageSettings)
        {
            SupportedPageInfo supportedPage;
            if (pageSettings.SizeToFit)
                supportedPage = new SupportedPageInfo(0, 0, 0, 0, 0, 0) {MarginsApplyMode = MarginsApplyMode.Body};
            else if (includePageMargins)
            {
                int ml = ((PageReportModel.Length)pageSettings.MarginLeft).ToTwipsInt(SupportedPageInfo.UndefinedMargin);
                int mr = ((PageReportModel.Length)pageSettings.MarginRight).ToTwipsInt(SupportedPageInfo.UndefinedMargin);
                int mt = ((PageReportModel.Length)pageSettings.MarginTop).ToTwipsInt(SupportedPageInfo.UndefinedMargin);
                int mb = ((PageReportModel.Length)pageSettings.MarginBottom).ToTwipsInt(SupportedPageInfo.UndefinedMargin);
                int pw = ((PageReportModel.Length)pageSettings.PageWidth).ToTwipsInt(0);
                int ph = ((PageReportModel.Length)pageSettings.PageHeight).ToTwipsInt(0);

                supportedPage = new SupportedPageInfo(pw, ph, ml, mt, mr, mb);
            }
            else
            {
                int pw = ((PageReportModel.Length)pageSettings.PageWidth).ToTwipsInt(0);
                int ph = ((PageReportModel.Length)pageSettings.PageHeight).ToTwipsInt(0);

                supportedPage = new SupportedPageInfo(pw, ph, 0, 0, 0, 0) { MarginsApplyMode = MarginsApplyMode.Body };
            }

            return supportedPage;
        }


        /// <summary>
        /// Returns the keeper's cached tree if present; otherwise it builds a layout whose callback
        /// continues only while the keeper (if any) has not cancelled at the last laid-out page.
        /// The page sequence is wrapped by ForceInBackground when _forceInBackground is set and by
        /// Memoize when keepFullLayout is set. The result is stored in the keeper with the report
        /// version, which Render compares on the next call.
        /// </summary>
        private ILayoutTree GetLayoutTree(LayoutTreeKeeper keeper, TargetDevice targetDevice, bool keepFullLayout, CancellationToken cancel = default)
        {
            ILayoutTree layoutTree = keeper?.LayoutTree;
            if (layoutTree != null)
                return layoutTree;
            var layout = _engine.BuildReportLayout(new LayoutInfo(_report, targetDevice, _generator.MetricsProvider, state => keeper == null || !keeper.IsCancelled(state.LastPage)));
            var pages = layout.Pages.ApplyIf(_forceInBackground, p => p.ForceInBackground(cancel))
                .ApplyIf(keepFullLayout, p => p.Memoize());
            layoutTree = new LayoutTree(layout, pages);
            if (keeper != null)
            {
                keeper.LayoutTree = layoutTree;
                keeper.Version = _report.Version;
            }

            return layoutTree;
        }


        /// <summary>
        /// Each output page comes from the generator's NewPage and is wrapped so that delayed
        /// content and interactivity are recorded; either renderer may be null.
        /// </summary>
        private IDrawingCanvas CreatePageCanvas(int pageNumber, SizeF pageArea, DelayedContentQueue delayedContentRenderer, InteractivityPageRenderer actionRenderer)
        {
            return new InteractiveReportCanvas(_generator.NewPage(pageNumber, pageArea), delayedContentRenderer, actionRenderer);
        }

        /// <summary>
        /// Evaluated on each access: multithreading is disallowed on WebAssembly and browser
        /// platforms.
        /// </summary>
        private static bool AllowMultiThread =>
            !RuntimeInformation.IsOSPlatform(OSPlatform.Create("WEBASSEMBLY")) &&
            !RuntimeInformation.IsOSPlatform(OSPlatform.Create("Browser"));
    }
}
