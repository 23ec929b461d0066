/*
 * Renders a built report into HTML pages and side streams inside a shared stream buffer, then
 * serves pages, visible section names and bookmark targets from that result. RunAfter chains
 * rendering onto the document task and blocks until the first page is signalled or rendering ends.
 * Run builds the report, records section names, configures SVG renderers, fills default HTML
 * settings, and uses either paginated rendering or streaming mode depending on whether a RawHtml
 * setting is present. The linkProvider and htmlRendering fields are assigned inside Run, so
 * bookmark lookups only succeed after rendering has started.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Services;
using LineBreakingAlgorithm = GrapeCity.ActiveReports.Drawing.Core.LineBreakingAlgorithm;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    class PageRenderTask2 : RenderTask, IPageProvider, ISectionProvider, IBookmarkResolver
    {
        /// <summary>
        /// Handed to the ViewerLinkProvider created in Run.
        /// </summary>
        readonly Func<string, string> hyperlinkFilter;

        /// <summary>
        /// Assigned in Run; until then both this and htmlRendering are null.
        /// </summary>
        ViewerLinkProvider linkProvider;
        HtmlRendering htmlRendering;

        /// <summary>
        /// Backing field for Sections; it stays null until Run has built the report.
        /// </summary>
        string[] sections;

        public PageRenderTask2(
            Id<DocumentTask> documentId,
            Aspnetcore.Viewer.Services.IStreamBuffer streamBuffer,
            ExportSettings exportSettings,
            Func<string, string> filterHyperlink)
            : base(documentId, streamBuffer, exportSettings, true)
        {
            hyperlinkFilter = filterHyperlink;
        }

        public Aspnetcore.Viewer.Response GetPage(int pageIndex)
        {
            // Page files are named with one-based numbers, so pageIndex 0 reads "_page1.html".
            return Aspnetcore.Viewer.ReportHandlers.BufferResponse(StreamBuffer, $"_page{pageIndex + 1}.html", "text/html", null);
        }

        public override Exception RunAfter(Task<object> documentTask)
        {
            // Captured by the continuation, so it can hold an error from rendering as well as one
            // from the wait below.
            Exception exception = null;

            // OnlyOnRanToCompletion means a faulted or cancelled document task never starts
            // rendering.
            Task = documentTask.ContinueWith(
                task =>
                    {
                        try
                        {
                            // Shared by every stream opened in one render, so each image or other
                            // resource gets a fresh prefix "0", "1", "2"... and same-named
                            // resources don't overwrite each other.
                            var counter = 0;
                            var provider = CreateStreamProvider(() => (counter++).ToString());

                            Run(task.Result, provider, ExportSettings, () => PageReady(), CancellationToken.Token);
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }
                    },
                CancellationToken.Token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);

            try
            {
                // Returns as soon as either the page-ready signal fires or the render task ends,
                // so callers can serve the first page while later pages keep rendering;
                // OperationCanceledException is passed as the exception to tolerate.
                TaskWaitExtensions.WaitAnyAndHandle(
                    new Task[]
                    {
                        System.Threading.Tasks.Task.Factory.StartNew(
                            () => PageReadySignal.Wait(),
                            CancellationToken.Token,
                            TaskCreationOptions.LongRunning,
                            TaskScheduler.Current),
                        Task
                    },
                    ex => ex is OperationCanceledException);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            // Null when neither rendering nor waiting reported an error.
            return exception;
        }

        Func<HtmlStreamInfo, HtmlStream> CreateStreamProvider(Func<string> getPrefix)
        {
            return info =>
                   {
                       // The table of contents JSON always goes to the fixed name ".toc.json".
                       if (info.Name == ".toc" && info.MimeType == "application/json")
                       {
                           return StreamExtensions.GetStream(StreamBuffer, ".toc.json");
                       }

                       // HTML and JSON streams keep their plain names; only other resources get
                       // the counter prefix.
                       var prefix = info.MimeType == "text/html" || info.MimeType == "application/json"
                           ? string.Empty
                           : getPrefix();
                       // The extension comes from the MIME subtype without any "+" suffix:
                       // "image/svg+xml" gives "svg", "text/html" gives "html".
                       var extension = info.MimeType.Split('/')[1].Split('+')[0];
                       // For example, prefix "3", name "img" and type "image/png" give "3img.png";
                       // ChangeExtension replaces any extension already in the name.
                       var fileName = Path.ChangeExtension(prefix + info.Name, extension);

                       return StreamExtensions.GetStream(StreamBuffer, fileName);
                   };
        }

        void Run(
            object buildedReport,
            Func<HtmlStreamInfo, HtmlStream> streamProvider,
            ExportSettings exportSettings,
            Action onPageReady,
            CancellationToken cancellationToken)
        {
            // The document task's result must be a RenderContext2, otherwise the cast throws.
            var report = (RenderContext2)buildedReport;
            IFontsFactory fontsFactory = report.Fonts ?? FontsFactory.Instance;
            LineBreakingAlgorithm algorithm = report.LineBreaking;
            IReport reportDocument = ReportBuilderExtensions.BuildReport(report, exportSettings, fontsFactory);

            // A report loaded from a snapshot disables interactive parameters and is passed
            // inverted to the metrics factory.
            var isLoadedFromSnapshot = report.IsLoadedFromSnapshot;

            // Hidden sections are skipped, so entries follow the order of the visible sections
            // only.
            Sections = ((ReportBase)reportDocument).ReportSections
                .Where(rs => !rs.Hidden)
                .Select(rs => rs.DisplayName)
                .ToArray();

            var galleryMode = exportSettings.GalleyMode;
            // The SVG renderers factory is disposed only after rendering returns.
            using (var renderersFactory = new SvgRenderersFactory(
                fontsFactory,
                MetricsFactory.GetRenderersFactory(fontsFactory, algorithm, !isLoadedFromSnapshot),
                new SvgRenderersFactory.ExportSettings
                {
                    ConverterService = MetricsFactory.GetImageConverter(),
                    LineBreaking = algorithm,
                    DoNotSupportInteractiveParameters = isLoadedFromSnapshot,
                }))
            {
                linkProvider = new ViewerLinkProvider(hyperlinkFilter);
                htmlRendering = new HtmlRendering(
                    MetricsFactory.GetTextMetricsProvider(fontsFactory, algorithm),
                    renderersFactory,
                    linkProvider);
                // Any value for RawHtml selects the paginated path; only its presence is tested.
                var handlePaginatedStream = exportSettings.Settings.Get("RawHtml") != null;
                if (onPageReady != null)
                {
                    // Subscribed before rendering starts so that the first rendered page already
                    // raises the ready signal.
                    htmlRendering.PageRendered += (sender, e) => onPageReady();
                }
                // Defaults fill only missing keys, so values supplied by the caller win; Mode
                // follows the galley setting.
                exportSettings.Settings
                    .AddIfAbsent("EmbedImages", "false")
                    .AddIfAbsent("IncludePageMargins", "true")
                    .AddIfAbsent("Target", "Screen")
                    .AddIfAbsent("StyleStream", "false")
                    .AddIfAbsent("Mode", galleryMode ? "Galley" : "Paginated")
                    .AddIfAbsent("StylePrefix", "ar-report-viewer-");

                if (handlePaginatedStream)
                {
                    // In raw paginated output the TOC and TOC tree are off unless the caller
                    // enabled them.
                    exportSettings.Settings
                        .AddIfAbsent("OutputTOC", "false")
                        .AddIfAbsent("RenderTocTree", "false");
                    // Built after the defaults are added so the HtmlSettings sees them.
                    HtmlSettings reportWriterSettings = new HtmlSettings(exportSettings.Settings);

                    htmlRendering.Render(reportDocument, streamProvider, reportWriterSettings);
                }
                else
                {
                    exportSettings.Settings
                        .AddIfAbsent("OutputTOC", "true")
                        .AddIfAbsent("StreamingEnabled", "true")
                        .AddIfAbsent("WebViewer", "true")
                        .AddIfAbsent("FrozenEnabled", "true");

                    HtmlSettings reportWriterSettings = new HtmlSettings(exportSettings.Settings);

                    // The cancellation token lets the streaming render stop when the task is
                    // cancelled.
                    htmlRendering.RenderInStreamingMode(reportDocument, streamProvider, reportWriterSettings, cancellationToken, null);
                }
            }
        }

        public string[] Sections
        {
            get => sections;
            private set => sections = value;
        }

        /// <summary>
        /// Yields false, page 0 and a null target when rendering hasn't started or the bookmark is
        /// unknown.
        /// </summary>
        public bool TryResolveBookmark(string bookmarkId, out int pageNumber, out string targetId)
        {
            var bookmarkInfo = htmlRendering?.BookmarkService?.ResolveBookmark(bookmarkId);
            if (bookmarkInfo == null)
            {
                pageNumber = 0;
                targetId = null;
                return false;
            }

            pageNumber = bookmarkInfo.PhysicalPageNumber;
            // The target id comes from the link provider, not from the resolved bookmark info.
            targetId = linkProvider.BookmarkLinkTarget(bookmarkId);
            return true;
        }
    }

}
