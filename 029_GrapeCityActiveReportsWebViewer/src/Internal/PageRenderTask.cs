/*
 * Serves individually rendered report pages to the viewer from a stream buffer, rendering on
 * demand when background rendering has not reached the page yet. RunAfter chains a full rendering
 * of the document onto the document-generation task, writing page streams into StreamBuffer and
 * reporting each through PageReady. On a first run, it blocks until the first-page signal or until
 * the render task finishes. GetPage then reads _pageN.<format> for pages already produced, or
 * renders just the requested page, which lands in _page1.
 */
using System;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Services;
using System.Threading;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    using RenderFormat = GrapeCity.ActiveReports.Web.Viewer.Services.RenderFormat;
    internal class PageRenderTask : Implementation.RenderTask, IPageProvider
    {
        private readonly TaskRegistry reportRepo;
        private readonly IRenderingService renderingService;

        public PageRenderTask(Id<DocumentTask> documentId, Aspnetcore.Viewer.Services.IStreamBuffer streamBuffer, ExportSettings exportSettings, TaskRegistry docStore, IRenderingService renderingService)
            : base(documentId, streamBuffer, exportSettings, true)
        {
            reportRepo = docStore;
            this.renderingService = renderingService;
        }

        public Aspnetcore.Viewer.Response GetPage(int pageIndex)
        {
            // When the settings contain a RawHtml entry with any non-null value, the single HTML
            // stream is returned for every page index. Both readers are supplied, and the deflate
            // one yields null when the buffer is not a DeflateStreamBuffer.
            if (ExportSettings.Settings.Get("RawHtml") is{ })
            {
                return Aspnetcore.Viewer.Response.FileStream(
                    () => ((StreamBuffer as DeflateStreamBuffer)?.OpenReadDeflate("_page1.html")), () => StreamBuffer.OpenRead("_page1.html"), "text/html");
            }

            // pageIndex is zero-based, while stream names and page ranges are one-based: index 4
            // asks for page 5.
            int currentPage = pageIndex + 1;
            reportRepo.TryGetDocument(DocumentId, out var docTask);
            var renderFormat = ExportSettings.RenderFormat;
            // auto is treated as SVG for stream names and content type.
            if (renderFormat == RenderFormat.auto)
            {
                renderFormat = RenderFormat.svg;
            }

            var sectionDocTask = (ReportDocumentTask)docTask;
            var sectionDocument = sectionDocTask.Report;

            // On-demand path, taken when the counter has not reached this page or no page has been
            // produced yet: with pageIndex 4 and a counter of 2, the page is rendered alone.
            if (ProgressCounter < pageIndex || ProgressCounter == 0)
            {
                // set page range to the lazily rendered page
                sectionDocTask.CurrentPageStreamBuffer = StreamBuffer;
                // The range is written into the document task's shared settings, replacing any
                // earlier range, so anything reading these settings afterwards sees it.
                if (sectionDocTask.RenderSettings.Settings.ContainsKey("PageRange"))
                {
                    sectionDocTask.RenderSettings.Settings["PageRange"] = $"{currentPage}-{currentPage}";
                }
                else
                {
                    sectionDocTask.RenderSettings.Settings.Add("PageRange", $"{currentPage}-{currentPage}");
                }

                var pageExportSettings = new ExportSettings(
                    DocumentId,
                    sectionDocTask.RenderSettings.Settings,
                    "View_Html",
                    Array.Empty<GrapeCity.ActiveReports.Core.Rendering.Interactivity.ActionKey>(),
                    false,
                    renderFormat,
                    ExportSettings.EmbedFonts,
                    null);
                // A one-page range is written as the first stream, which is why _page1 is read
                // back below rather than _page5.
                renderingService.RenderView(
                    sectionDocument,
                    info => StreamBuffer.GetStream(info.Name),
                    pageExportSettings,
                    null,
                    default);
                return Aspnetcore.Viewer.Response.FileStream(
                    () => ((StreamBuffer as DeflateStreamBuffer)?.OpenReadDeflate("_page1." + renderFormat)), () => StreamBuffer.OpenRead("_page1." + renderFormat),
                    renderFormat == RenderFormat.svg ? "image/svg+xml" : "text/html");
            }

            // The page was already produced by background rendering and is stored under its own
            // one-based number.
            var streamName = string.Format("_page{0}.{1}", currentPage, renderFormat);
            return Aspnetcore.Viewer.Response.FileStream(
                () => ((StreamBuffer as DeflateStreamBuffer)?.OpenReadDeflate(streamName)), () => StreamBuffer.OpenRead(streamName),
                "image/svg+xml");
        }

        public override Exception RunAfter(Task<object> task)
        {
            Exception exception = null;
            // Runs only if the document task completed successfully; render errors are caught into
            // the local variable instead of faulting the continuation.
            var renderTask = task.ContinueWith(t =>
                {
                    try
                    {
                        renderingService.RenderView(t.Result, info => StreamBuffer.GetStream(info.Name), ExportSettings, PageReady, CancellationToken.Token);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }
                }, CancellationToken.Token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);
            // Task is replaced by the continuation, so later waits observe rendering rather than
            // document generation.
            Task = renderTask;

            reportRepo.TryGetDocument(DocumentId, out var docTask);
            var sectionDocTask = (ReportDocumentTask)docTask;

            try
            {
                // On the first run, this blocks until the document signals its first page or the
                // rendering continuation ends, whichever comes first. The signal wait is started
                // as a LongRunning task, and the predicate passed along matches
                // OperationCanceledException.
                if (ProgressCounter == 0)
                {
                    TaskWaitExtensions.WaitAnyAndHandle(
                        new[]
                        {
                            Task.Factory.StartNew(() => sectionDocTask.DocumentPagePageReadySignal.Wait(), CancellationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current),
                            Task
                        },
                        e => e is OperationCanceledException);
                }
            }
            catch (Exception e)
            {
                exception = e;
            }

            return exception;
        }
    }

}
