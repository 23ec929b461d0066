/*
 * Renders a report in the background into recorded per-page drawing streams kept in a stream
 * buffer, and turns each stored page into SVG on request. RunAfter chains RenderReport onto the
 * document task. For each page, the streaming renderer asks SvgStreamingGenerator for a page,
 * which writes a size record and a drawing stream and registers a per-page interactivity collector
 * and group store. GetPage reads both files back, replays the drawing onto a fresh SVG page, and
 * adds the collected interactivity and a metadata comment. RenderReport must have created the
 * generator, page factory and link provider before GetPage or TryResolveBookmark use them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Aspnetcore.Viewer;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Core.Export.Svg.Internal.SvgMetaCanvas;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.Export.Streaming;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;
using GrapeCity.ActiveReports.Web.Viewer.Services;
using GrapeCity.Documents.Svg;
using GrapeCity.Documents.Text;
using Interactivity = GrapeCity.ActiveReports.Rendering.Export.Streaming.IInteractivity;
using Converter = GrapeCity.ActiveReports.Drawing.Core.Canvas.Converter;
using DelayedContent = GrapeCity.ActiveReports.Drawing.Serialization.ReportMetaCanvas.DelayedContent;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    using IPage = GrapeCity.ActiveReports.Rendering.Export.Streaming.IPage;
    /// <summary>
    /// The per-page dictionaries are concurrent, so the render continuation can add entries while
    /// page requests read them.
    /// </summary>
    internal class SvgPageRenderTask : RenderTask, IPageProvider, ISectionProvider, IBookmarkResolver
    {
        public SvgPageRenderTask(
            Id<DocumentTask> documentId,
            IStreamBuffer streamBuffer,
            ExportSettings exportSettings,
            Func<string, string> filterHyperlink
        ) : base(documentId, streamBuffer, exportSettings, true)
        {
            _filterHyperlink = filterHyperlink;
        }

        /// <summary>
        /// Each page is stored as two buffer entries keyed by its 1-based number: page3.bin holds
        /// the recorded drawing and page3.info holds its width and height as two floats.
        /// </summary>
        private string CreatePageFileName(int pageNumber) => $"page{pageNumber}.bin";
        private string CreateSizeFileName(int pageNumber)=>$"page{pageNumber}.info";

        private readonly Func<string, string> _filterHyperlink;
        private SvgPageFactory _pageFactory;
        private ViewerLinkProvider _linkProvider;
        private bool _reportReady;
        private SvgStreamingGenerator _cachingGenerator;
        private string[] _sections;
        private readonly ImageStore _imageStore = new ImageStore();

        /// <summary>
        /// Keyed by 1-based page number and filled by the generator callbacks as pages are created.
        /// </summary>
        private ConcurrentDictionary<int, InteractivityCollector> _interactivities = new();
        private ConcurrentDictionary<int, SvgGroupStore> _groupStores = new();

        public Response GetPage(int pageIndex)
        {
            // Callers pass a 0-based index, while the stored files and dictionaries use 1-based
            // numbers, so index 0 reads page1.bin.
            int pageNumber = pageIndex + 1; //pageNumber starts from 1
            // This value is written as delayedContent in the page metadata. It is true when the
            // shared delayed-content store has entries, when the page has an interactivity
            // collector, or when it has a group store while rendering is still in progress.
            var pageReady = !_cachingGenerator.DelayedContent.IsEmpty || _interactivities.ContainsKey(pageNumber) || (_groupStores.ContainsKey(pageNumber) && !_reportReady);
            var pageStream = new MemoryStream();
            // A page whose files are not yet in the buffer yields NotFound rather than an error.
            if(!TryBuildPage(pageNumber, pageStream, pageReady, _cachingGenerator.DelayedContent))
                return Response.NotFound;

            // ToArray copies the whole buffer regardless of the writer's position, so the response
            // gets a fresh stream that starts at position 0.
            return Response.FileStream(new MemoryStream(pageStream.ToArray()), "image/svg+xml");
        }

        /// <summary>
        /// Rebuilds one SVG page from the recorded drawing and the size record, and returns false
        /// when either buffer entry is missing.
        /// </summary>
        private bool TryBuildPage(int pageNumber, Stream pageStream,bool delayedContent, DelayedContent delayedContentStore)
        {
            var fs = StreamBuffer.OpenRead(CreatePageFileName(pageNumber));
            if (fs == null)
                return false;

            var infoStream = StreamBuffer.OpenRead(CreateSizeFileName(pageNumber));
            if (infoStream == null)
                return false;

            using var reader = new BinaryReader(infoStream);

            // Reads the two floats in the order CreatePageStream wrote them: width first, then
            // height.
            var width = reader.ReadSingle();
            var height = reader.ReadSingle();

            var size = new SizeF(width, height);
            var page = _pageFactory.CreatePage(size);
            // Replays the recorded drawing onto the new SVG canvas, resolving group ids through
            // this page's group store and image ids through the shared image store.
            SvgReportMetaCanvas.Draw(page.Canvas, fs, delayedContentStore, _groupStores[pageNumber], _imageStore, TargetDeviceKind.Svg);

            // Interactivity should be added at the end,
            // so it gets on the top of regenerated content ids:
            if (_interactivities.TryGetValue(pageNumber, out var interactivity))
            {
                foreach (var t in interactivity.Interactivities)
                {
                    page.Interactivity.AddInteractivity(t.Item1, t.Item2);
                }

                foreach (var action in interactivity.Actions)
                {
                    page.Interactivity.AddAction(action.Item1, action.Item2);
                }

                foreach (var area in interactivity.Areas)
                {
                    page.Interactivity.RenderInteractiveArea(area);
                }
            }

            // Converts the stored page size with 96 as the resolution, and the metadata carries
            // the result truncated to whole pixels.
            var canvasSize = Converter.ToSize(new SizeF(width, height), 96f);
            // The metadata reports a 0-based page index, so page number 3 is written as pageindex:
            // 2.
            var comment = "@ar.page.metadata { " +
                          $"pageindex: {pageNumber - 1}, " +
                          $"width:\"{(int)canvasSize.Width}px\", " +
                          $"height:\"{(int)canvasSize.Height}px\", " +
                          $"delayedContent:{(delayedContent ? "true" : "false")},"+
                          "updateType:\"reload\"}";

            page.Comment = comment;
            // Writes the finished SVG into pageStream, which GetPage then copies.
            page.Flush(pageStream);

            return true;
        }

        /// <summary>
        /// Starts rendering after the document task and blocks until the first page-ready signal or
        /// the end of rendering. Returns an exception captured from rendering, the progress
        /// callback or the wait, or null if there was none.
        /// </summary>
        public override System.Exception RunAfter(Task<object> documentTask)
        {
            Exception exception = null;
            // Runs only when the document task ran to completion. Its result must be a
            // RenderContext2, otherwise the cast throws and is captured like any other render
            // error.
            Task = documentTask.ContinueWith((t) => {
                try
                {
                    RenderReport(
                        (RenderContext2)t.Result,
                        ExportSettings,
                        new Progress<ProgressInfo>((_) => {
                            try
                            {
                                // Each progress report from the renderer signals that a page is
                                // available. Errors here are stored instead of being thrown into
                                // the renderer.
                                PageReady();
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                            }
                        }),
                        CancellationToken.Token);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }, CancellationToken.Token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Current);

            try
            {
                // Waiting on the signal and the render task together lets this return as soon as
                // the first page is ready, or when rendering ends without ever signalling.
                Task[] tasks =
                {
                    Task.Factory.StartNew(() => PageReadySignal.Wait(), CancellationToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Current),
                    Task,
                };
                TaskWaitExtensions.WaitAnyAndHandle(tasks, e => e is OperationCanceledException);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            return exception;
        }

        private void RenderReport(RenderContext2 reportInstance, ExportSettings exportSettings, IProgress<ProgressInfo> progress, CancellationToken cancellationToken)
        {
            // Uses the report's own fonts when set, otherwise the shared factory. The same factory
            // is passed to the page factory, the text metrics and the generator.
            var fontsFactory = reportInstance.Fonts ?? FontsFactory.Instance;
            var lineBreakingAlgorithm = reportInstance.LineBreaking;
            var report = ReportBuilderExtensions.BuildReport(reportInstance, exportSettings, fontsFactory);

            // Lists only the visible sections, by display name, in report order.
            Sections = ((ReportBase)report).ReportSections.Where(s => !s.Hidden).Select(s => s.DisplayName).ToArray();
            // Must run before the generator is built, because it creates the link provider that
            // the generator receives and later updates in Init.
            InitPageFactory(reportInstance, fontsFactory, exportSettings.EmbedFonts);
            var textMetricsProvider = MetricsFactory.GetTextMetricsProvider(fontsFactory, lineBreakingAlgorithm);
            // The generator calls back into this task for page streams, interactivity collectors
            // and group stores, so each page's data lands in this task's buffer and dictionaries.
            _cachingGenerator = new SvgStreamingGenerator(
                CreatePageStream,
                _imageStore,
                CreateInteractivity,
                CreateGroupStore,
                fontsFactory,
                _linkProvider);
            var renderer = new DocumentStreamingRenderer(
                textMetricsProvider,
                _cachingGenerator,
                RenderersFactory.Instance);
            // Interactivity is collected as areas, and galley mode turns pagination off.
            var rendererSettings = new StreamingRendererSettings
            {
                InteractivitySupport = InteractivityType.InteractivityAreas,
                PageSettings = { IsPaginated = !exportSettings.GalleyMode }
            };
            // Blocks until rendering ends or is cancelled. Pages are written through
            // CreatePageStream as they are produced, and progress reports raise the page-ready
            // signal.
            renderer.Render(report, rendererSettings, cancellationToken, progress);
            var toc = BookmarkTocExtensions.ExtractTocBookmarks(_cachingGenerator.Bookmarks, _linkProvider);
            // A TOC file is written only when the table of contents has child entries; a null
            // result or a leaf writes nothing.
            if (toc is { IsLeaf: false })
            {
                using var tocStream = StreamExtensions.GetStream(StreamBuffer, ".toc.json").Stream;
                using var tocWriter = new Utf8JsonWriter(tocStream);
                JsonSerializer.Serialize(tocWriter, toc);
            }

            // Set only after the TOC is written. Until then, GetPage flags a page that has a group
            // store as having delayed content.
            _reportReady = true;
        }

        /// <summary>
        /// Creates the link provider, which filters hyperlinks through the constructor's function,
        /// and the factory that makes the empty SVG pages TryBuildPage draws on.
        /// </summary>
        private void InitPageFactory(RenderContext2 reportInstance, IFontsFactory fontsFactory, bool embedFonts)
        {
            _linkProvider = new ViewerLinkProvider(_filterHyperlink);
            _pageFactory = new SvgPageFactory(
                fontsFactory,
                _linkProvider,
                new ImageManager(MetricsFactory.GetImageConverter()),
                new SvgPageFactorySettings()
                {
                    LineBreakingAlgorithm = reportInstance.LineBreaking,
                    DrawTextAsPath = false,
                    EmbedFonts = embedFonts
                }
            );
        }

        private Stream CreatePageStream(PageInfo pageInfo)
        {
            // The using writes the size record and closes it before the page stream is opened.
            // TryBuildPage later reads these two floats back.
            using var sizeWriter = new BinaryWriter(StreamBuffer.OpenWrite(CreateSizeFileName(pageInfo.PageNumber)));
            sizeWriter.Write(pageInfo.Size.Width);
            sizeWriter.Write(pageInfo.Size.Height);
            // Returned open; SvgStreamingPage.Flush disposes it when the page is finished.
            return StreamBuffer.OpenWrite(CreatePageFileName(pageInfo.PageNumber));
        }

        private InteractivityCollector CreateInteractivity(int pageNumber)
        {
            var interactivity = new InteractivityCollector();
            // If this page number is already registered, the dictionary keeps the first collector,
            // while the new one is still returned to the caller.
            _interactivities.TryAdd(pageNumber, interactivity);
            return interactivity;
        }

        private ISvgGroupStore CreateGroupStore(int pageNumber)
        {
            var groupStore = new SvgGroupStore();
            // As with collectors, a duplicate page number keeps the first store in the dictionary
            // but still returns the new one.
            _groupStores.TryAdd(pageNumber, groupStore);
            return groupStore;
        }

        /// <summary>
        /// Connects the streaming renderer to this task: each page it creates records its drawing
        /// to a buffer stream and registers per-page stores through the callbacks.
        /// </summary>
        private class SvgStreamingGenerator : IStreamingGenerator
        {
            private Func<PageInfo, Stream> getPageStream;
            private readonly IImageWriter images;
            private readonly Func<int, InteractivityCollector> _getInteractivities;
            readonly Func<int, ISvgGroupStore> _getGroupStore;
            private readonly IFontsFactory fonts;
            private readonly ViewerLinkProvider _linkProvider;
            public SvgStreamingGenerator(Func<PageInfo, Stream> getPageStream, IImageWriter images, Func<int, InteractivityCollector> interactivitiesFn, Func<int, ISvgGroupStore> groupStoreFn, IFontsFactory fonts, ViewerLinkProvider linkProvider)
            {
                this.getPageStream = getPageStream;
                this.images = images;
                this._getInteractivities = interactivitiesFn;
                this.fonts = fonts;
                this._getGroupStore = groupStoreFn;
                this._linkProvider = linkProvider;
            }

            /// <summary>
            /// Relies on Init having run first, because the shared DelayedContent is handed to
            /// every page.
            /// </summary>
            public IPage CreatePage(PageInfo pageInfo)
            {
                var canvasInteractivity = this._getInteractivities(pageInfo.PageNumber);
                var svgGroupStore = this._getGroupStore(pageInfo.PageNumber);
                return new SvgStreamingPage(getPageStream(pageInfo), images, DelayedContent, canvasInteractivity, fonts, svgGroupStore);
            }

            public void Init(IBookmarkService bookmarkService)
            {
                // Bookmarks is null if the service is not a BookmarkService, and
                // TryResolveBookmark then reports every bookmark as unresolved.
                Bookmarks = bookmarkService as BookmarkService;
                DelayedContent = new DelayedContent(bookmarkService);
                _linkProvider.BookmarkService = Bookmarks;
            }

            public DelayedContent DelayedContent { get; private set; }
            public BookmarkService Bookmarks { get; private set; }
        }

        /// <summary>
        /// A recording page: drawing calls go to a meta canvas that writes them to the page stream,
        /// and interactivity goes to the page's collector for later replay in TryBuildPage.
        /// </summary>
        private class SvgStreamingPage : IPage
        {
            private readonly Stream _pageContentStream;
            private readonly IDrawingCanvas _rocCanvas;
            private readonly Interactivity _interactivity;

            public SvgStreamingPage(Stream stream, IImageWriter images, DelayedContent delayedContentStore, InteractivityCollector interactivity, IFontsFactory fonts, ISvgGroupStore groupStore)
            {
                this._pageContentStream = stream;
                // The canvas uses MeasureSvgDocument, with this page's fonts, to size the SVG
                // streams it receives.
                _rocCanvas = SvgReportMetaCanvas.Create(_pageContentStream, delayedContentStore, groupStore, images, s => MeasureSvgDocument(s, fonts));
                _interactivity = interactivity;
            }

            /// <summary>
            /// Loads the SVG from the stream, then rewinds the stream to 0 so it can be read again
            /// after measuring.
            /// </summary>
            private static SizeF MeasureSvgDocument(Stream stream, IFontsFactory fonts)
            {
                using GcSvgDocument document = GcSvgDocument.FromStream(stream.MakeUndisposable());
                stream.Position = 0;
                var list = (fonts as IGlobalFontsProvider)?.GetFonts();

                // When the fonts factory provides a global font list, lookup is restricted to
                // those fonts and fallback covers all text. Otherwise the document's defaults are
                // kept.
                if(list != null && list.Count > 0)
                {
                    document.FontCollection = list;
                    document.FontFallbackScope = FontFallbackScope.AllText;
                    document.RestrictedFontLookup = true;
                }

                var sizeF = document.Measure(PointF.Empty, 1440f);
                return sizeF.Size;
            }

            /// <summary>
            /// Disposing the page stream ends the recording for this page.
            /// </summary>
            public void Flush()
            {
                _pageContentStream.Dispose();
            }

            public IDrawingCanvas Canvas => _rocCanvas;
            public Interactivity Interactivity => _interactivity;
        }

        /// <summary>
        /// Stores the interactivity reported during rendering, so that TryBuildPage can replay each
        /// list on the rebuilt page.
        /// </summary>
        private class InteractivityCollector : Interactivity, IInteractiveAreaRenderer
        {
            /// <summary>
            /// Always reports the action as accepted.
            /// </summary>
            public bool AddAction(ActionBase action, RectangleF bounds)
            {
                Actions.Add(new (action, bounds));
                return true;
            }

            public void AddInteractivity(string actionKey, RectangleF area)
            {
                Interactivities.Add(new(actionKey, area));
            }

            public void RenderInteractiveArea(InteractiveArea area)
            {
                Areas.Add(area);
            }

            public readonly List<Tuple<ActionBase, RectangleF>> Actions = new();
            public readonly List<Tuple<string, RectangleF>> Interactivities = new();
            public readonly List<InteractiveArea> Areas = new();
        }

        /// <summary>
        /// Per-page group registry whose ids are strings from a counter, so the first group is "0"
        /// and the third is "2". GetGroup returns null for an id that was never added.
        /// </summary>
        public class SvgGroupStore:ISvgGroupStore
        {
            private int _id;
            readonly Dictionary<string, SvgGroup> _data = new Dictionary<string, SvgGroup>();
            public string AddGroup(SvgGroup data)
            {
                var groupId=_id.ToString();
                _data.Add(groupId,data);
                _id++;
                return groupId;
            }

            public SvgGroup GetGroup(string id)
            {
                if (!_data.TryGetValue(id, out var result))
                    return null;

                return result;
            }
        }

        /// <summary>
        /// One store is shared by all pages, and an image's id is its index in the list: the first
        /// image written gets id 0, the third gets id 2. Get throws for an id outside the list.
        /// </summary>
        private class ImageStore: IImageWriter, IImageStore
        {
            public int WriteImage(Extensibility.Rendering.ImageInfo imageInfo)
            {
                _list.Add(new ImageEntry(StreamToByteArray(imageInfo), imageInfo.MimeType));
                return _list.Count - 1;
            }

            public Extensibility.Rendering.ImageInfo Get(int imageId)
            {
                var record = _list[imageId];
                // Each call returns a new read-only stream over the stored bytes, so readers do
                // not share a position.
                return new Extensibility.Rendering.ImageInfo(new MemoryStream(record.Data, false), record.MimeType);
            }

            //list index is image Id
            private readonly List<ImageEntry> _list = new ();

            internal record ImageEntry(byte[] Data, string MimeType);

            private static byte[] StreamToByteArray(Extensibility.Rendering.ImageInfo imageInfo)
            {
                var stream = imageInfo.Stream;
                var memoryStream = stream as MemoryStream;
                // MemoryStream.ToArray copies the whole buffer regardless of position, while any
                // other stream is copied from its current position.
                if (memoryStream == null)
                {
                    memoryStream= new MemoryStream();
                    stream.CopyTo(memoryStream);
                }

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Null until RenderReport sets it.
        /// </summary>
        public string[] Sections { get => _sections; private set =>_sections= value; }

        /// <summary>
        /// Returns false, with page 0 and a null target, when rendering has not created the
        /// generator, there is no bookmark service, or the id is unknown.
        /// </summary>
        public bool TryResolveBookmark(string bookmarkId, out int pageNumber, out string targetId)
        {
            var bookmarkInfo = _cachingGenerator?.Bookmarks?.ResolveBookmark(bookmarkId);
            if (bookmarkInfo is null)
            {
                pageNumber = 0;
                targetId = null;
                return false;
            }
            
            // Gives the physical page number, and the link provider supplies the target id for the
            // bookmark.
            pageNumber = bookmarkInfo.PhysicalPageNumber;
            targetId = _linkProvider.BookmarkLinkTarget(bookmarkId);
            return true;
        }
    }
}
