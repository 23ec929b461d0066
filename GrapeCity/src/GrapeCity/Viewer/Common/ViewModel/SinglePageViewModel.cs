/*
 * Shows one page of the current document at a time and keeps that page in step with the viewer and
 * report-pane models. Pages are rendered on demand into a small PageViewCache whose fetch handler
 * builds a renderer for the current document. The renderer is rebuilt only when the document
 * reference changes. Model listeners purge cached pages when the document, zoom or load state
 * change, and raise property-changed notifications so bound views read PageView, ScrollArea,
 * PageOffset and BackgroundColor again. Dispose detaches these listeners; in a design tool none
 * are attached.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.Viewer.Common.ViewModel
{
        public sealed class SinglePageViewModel : ViewTypeViewModel, IDisposable
    {
        private readonly DisposablesCollection _disposables;
        private bool _verticallyCentered;
        private readonly Func<PageView> _getPageView;
        private readonly Func<Rect> _getScrollArea;
        private readonly ReportPaneModel _reportPaneModel;
        private readonly PageViewCache _pageViewCache;
        public SinglePageViewModel(ViewerModel viewerModel, ReportPaneModel reportPaneModel, IApplicationContext context) : base(viewerModel, reportPaneModel)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            _reportPaneModel = reportPaneModel;
            // WPF keeps a single cached page view; other hosts keep four.
            int cacheSize = viewerModel.IsWpf ? 1 : 4;
            _pageViewCache = new PageViewCache(cacheSize);
            // Starts as the null renderer paired with a null document, so a fetch while the viewer
            // has no document still uses the null renderer, because ReferenceEquals(null, null) is
            // true.
            var rendererCache = Tuple.Create(NullRenderer.Instance, (DocumentModel) null);

            EventHandler<GenericCache<int, PageView, PageViewCache.PageViewPoolNodeFactory>.FetchItemEventArgs>
                pageFetch = (sender, args) =>
                    {
                        DocumentModel model = viewerModel.Document;
                        // Builds a new renderer only when the document object itself has changed,
                        // so consecutive page fetches for one document share a renderer.
                        if (!ReferenceEquals(rendererCache.Item2, model))
                            rendererCache = Tuple.Create(context.CreateRenderer(viewerModel.Document), model);
                        IDocumentRenderer renderer = rendererCache.Item1;
                        // Rastered renderers get the current Zoom, so their page views are only
                        // valid at that zoom; this is why the Zoom listener purges them.
                        args.Value = renderer is IRasteredRenderer ?
                            ((IRasteredRenderer) renderer).RenderPage(args.Key, Zoom) :
                            renderer.RenderPage(args.Key);
                    };
            EventHandler<GenericCache<int, PageView, PageViewCache.PageViewPoolNodeFactory>.PurgeItemEventArgs>
                pagePurge = (sender, args) =>
                    {
                        // Releases a purged page view if it holds disposable resources.
                        if (args.Node.Value is IDisposable) ((IDisposable)args.Node.Value).Dispose();
                        // PageView purging don't affect any state changes
                    };
            _getPageView = () =>
                {
                    // Returns null while no page is selected or the view type is not Normal, so
                    // nothing is fetched or rendered in those states.
                    if (CurrentPageIndex == -1)
                        return null;
                    if(ViewType != ViewType.Normal)
                        return null;

                    return _pageViewCache[CurrentPageIndex];
                };
            _getScrollArea = () => reportPaneModel.ScrollArea;
            _pageViewCache.FetchItem += pageFetch;
            _pageViewCache.PurgeItem += pagePurge;

            // In a design tool no listeners are attached and _disposables stays null, which
            // Dispose allows for.
            if (DesignToolState.IsInDesignTool) return;

            // Each entry undoes one effect of the constructor: emptying the cache, detaching both
            // cache handlers, and ending each model subscription.
            _disposables = new DisposablesCollection
            {
                _pageViewCache.PurgeAll,
                () =>
                    {
                        _pageViewCache.FetchItem -= pageFetch;
                        _pageViewCache.PurgeItem -= pagePurge;
                    },
                reportPaneModel.Listen(m => m.CurrentPageIndex, () =>
                                                                    {
                                                                        RaisePropertyChanged(() => PageView);
                                                                        RaisePropertyChanged(() => AnnotationLayer);
                                                                    }),
                reportPaneModel.Listen(m => m.ScrollArea, () => RaisePropertyChanged(() => ScrollArea)),
                viewerModel.Listen(m => m.Report,
                                   r => r.GalleyMode,
                                   () => VerticallyCentered = viewerModel.Report.GalleyMode),
                viewerModel.Listen(m => m.Document, () =>
                                                        {
                                                            // Views cached from the previous document are
                                                            // dropped; the renderer itself is replaced on the
                                                            // next fetch because the document reference no
                                                            // longer matches.
                                                            _pageViewCache.PurgeAll();

                                                            RaisePropertyChanged(() => PageView);
                                                            RaisePropertyChanged(() => AnnotationLayer);
                                                        }),
                this.Listen(vm => vm.Annotations, () => RaisePropertyChanged(() => AnnotationLayer)),
                this.Listen(vm => vm.Zoom,
                            () =>
                                {
                                    //marks all raster pageviews as dirty
                                    //so we need to re-generate these
                                    foreach (int key in _pageViewCache.GetKeys())
                                    {
                                        // Only rastered views depend on zoom, so other cached
                                        // views are kept.
                                        switch (_pageViewCache.GetValue(key))
                                        {        
                                            case IRasteredPageView view:
                                                _pageViewCache.Purge(key);
                                                break;
                                        }
                                    }

                                    // Checks the renderer last used; if it is not rastered, the
                                    // current page is unchanged by zoom and no notification is
                                    // sent.
                                    if (rendererCache.Item1 is IRasteredRenderer)
                                    {
                                        RaisePropertyChanged(() => PageView);
                                    }
                                }),
                viewerModel.Listen(m => m.Report, r => r.LoadState, () =>
                                                                        {
                                                                            // Once loading ends, whether Completed or Cancelled,
                                                                            // every cached view is dropped and PageView is
                                                                            // raised so the page is rendered again.
                                                                            if (viewerModel.Report.LoadState ==
                                                                                LoadState.Completed ||
                                                                                viewerModel.Report.LoadState ==
                                                                                LoadState.Cancelled)
                                                                            {
                                                                                _pageViewCache.PurgeAll();
                                                                                RaisePropertyChanged(() => PageView);
                                                                            }
                                                                        }),
                reportPaneModel.Listen(m => m.PageOffset, () => RaisePropertyChanged(() => PageOffset)),
                _viewerModel.Listen(m => m.PagesBackColor, () => RaisePropertyChanged(() => BackgroundColor))
            };
        }

        /// <summary>
        /// Empties the cache without raising PageView, so a bound view gets a fresh render only on
        /// its next read.
        /// </summary>
        public void InvalidateCache()
        {
            _pageViewCache.PurgeAll();
        }

        /// <summary>
        /// Driven by the report's GalleyMode through the listener set up in the constructor.
        /// </summary>
        public bool VerticallyCentered
        {
            get
            {
                return _verticallyCentered;
            }
            set
            {
                SetProperty(() => VerticallyCentered, ref _verticallyCentered, value);
            }
        }

        /// <summary>
        /// Each read goes through the cache and may render the current page; it is null under the
        /// conditions in _getPageView.
        /// </summary>
        public PageView PageView
        {
            get { return _getPageView(); }
        }

        public Color BackgroundColor
        {
            get { return _viewerModel.PagesBackColor; }
        }

        public Rect ScrollArea
        {
            get { return _getScrollArea(); }
        }

        /// <summary>
        /// _disposables is null when constructed inside a design tool.
        /// </summary>
        public void Dispose()
        {
            if (_disposables != null)
                _disposables.Dispose();
        }

        public bool RepositionPage {
            get { return _viewerModel.RepositionPage; }
        }

        /// <summary>
        /// Reads and writes go to the report pane model; its PageOffset listener raises this
        /// property's change.
        /// </summary>
        public Point PageOffset
        {
            get { return _reportPaneModel.PageOffset; }
            set { _reportPaneModel.PageOffset = value; }
        }

        /// <summary>
        /// Passes the view's callback for reading the scroll position to the report pane model.
        /// </summary>
        public void SetScrollPositionGetter(Func<Point> value)
        {
            _reportPaneModel.ScrollPositionGetter = value;
        }

        /// <summary>
        /// Passes the view's callback for moving the scroll position to the report pane model.
        /// </summary>
        public void SetScrollPositionSetter(Action<Point> value)
        {
            _reportPaneModel.ScrollPositionSetter = value;
        }
    }
}
