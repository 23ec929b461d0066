/*
 * Presents one report page at a time, holding rendered pages in a small PageViewCache whose fetch
 * handler renders a requested page index with a renderer made for the viewer's current document.
 * The constructor wires the cache's fetch and purge handlers, then, outside a design tool,
 * registers listeners on the viewer model, the report pane model and itself. Those listeners purge
 * cached pages when their inputs change and raise change notifications so bound views re-read
 * PageView, AnnotationLayer, ScrollArea and the other properties. Page offset, scroll area and
 * scroll position accessors pass straight through to the report pane model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;
using Tuple = System.Tuple;


namespace GrapeCity.Viewer.Common.ViewModel
{
	/// <summary>
	/// ViewModel to support <see cref="ViewTypeViewModel"/> view type. This class only supports internal infrastructure and not a part of public API.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class SinglePageViewModel : ViewTypeViewModel, IDisposable
	{
		/// <summary>
		/// Stays null when constructed inside a design tool, because the constructor returns before
		/// creating it.
		/// </summary>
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

            // The cache keeps one page for WPF and four otherwise.
            int size = viewerModel.IsWpf ? 1 : 4;
            _pageViewCache = new PageViewCache(size);

            // Pairs a renderer with the document it was made for. It starts as NullRenderer with a
            // null document, so a fetch while the viewer's document is still null keeps using
            // NullRenderer instead of calling CreateRenderer.
            Tuple<IDocumentRenderer, DocumentModel> rendererCache = Tuple.Create<IDocumentRenderer, DocumentModel>(NullRenderer.Instance, null);
            EventHandler<PageViewCache.FetchItemEventArgs> pageFetch = (sender, args) =>
            {
                DocumentModel document = viewerModel.Document;
                // A new renderer is created only when the viewer's document differs from the one
                // the cached renderer was made for.
                if (rendererCache.Item2 != document)
                    rendererCache = Tuple.Create(context.CreateRenderer(viewerModel.Document), document);

                IDocumentRenderer renderer = rendererCache.Item1;
                PageViewCache.FetchItemEventArgs args1 = args;
                IRasteredRenderer rasteredRenderer = renderer as IRasteredRenderer;
                // Only rastered renderers receive the zoom, so their cached pages depend on the
                // zoom at fetch time; the Zoom listener below purges them for that reason.
                args1.Value = rasteredRenderer != null ? rasteredRenderer.RenderPage(args.Key, Zoom) : renderer.RenderPage(args.Key);
            };

            EventHandler<PageViewCache.PurgeItemEventArgs> pagePurge = (sender, args) =>
            {
                // Purged pages are disposed when they implement IDisposable, so their resources
                // are released as they leave the cache.
                if (args.Node.Value is IDisposable)
                {
                    ((IDisposable)(args.Node.Value)).Dispose();
                }
            };


            // Yields null when there is no current page (index -1) or the view type is not
            // Paginated; otherwise the page comes from the cache.
            _getPageView = () => CurrentPageIndex == -1 || ViewType != ViewType.Paginated
                ? null
                : _pageViewCache[CurrentPageIndex];

            _getScrollArea = () => reportPaneModel.ScrollArea;

            _pageViewCache.FetchItem += pageFetch;
            _pageViewCache.PurgeItem += pagePurge;

            // In a design tool no listeners are registered and no disposables are kept.
            if (GrapeCity.Viewer.Common.DesignModeDetector.IsInDesignTool) return;

            _disposables = new DisposablesCollection {
                () => _pageViewCache.PurgeAll(),
                () => {
                    _pageViewCache.FetchItem -= pageFetch;
                    _pageViewCache.PurgeItem -= pagePurge;
                },
                reportPaneModel.Listen(m=>m.CurrentPageIndex, () => {
                    RaisePropertyChanged(()=>PageView);
                    RaisePropertyChanged(()=>AnnotationLayer);
                }),
                reportPaneModel.Listen(m=>m.ScrollArea, () => {
                    RaisePropertyChanged(()=>ScrollArea);
                }),
                viewerModel.Listen(m=>m.Report, r=>r.GalleyMode, () => {
                    // Galley mode turns vertical centering on, and leaving it turns centering off.
                    VerticallyCentered = viewerModel.Report.GalleyMode;
                }),
                viewerModel.Listen(m=>m.Document, () => {
                    _pageViewCache.PurgeAll();
                    RaisePropertyChanged(()=>PageView);
                    RaisePropertyChanged(()=>AnnotationLayer);
                }),
                this.Listen(vm=>vm.Annotations, () => {
                    RaisePropertyChanged(()=>AnnotationLayer);
                }),
                this.Listen(vm=>vm.Zoom, () => {
                    // Only rastered page views are purged, since other page views were rendered
                    // without the zoom and stay valid.
                    foreach (var key in _pageViewCache.GetKeys())
                    {
                        var pageView = _pageViewCache.GetValue(key);
                        var ris = pageView as IRasteredPageView;
                        if (ris != null) _pageViewCache.Purge(key);
                    }

                    var renderer = rendererCache.Item1;
                    // PageView is re-announced only for a rastered renderer, whose output changes
                    // with zoom.
                    if (renderer is IRasteredRenderer)
                        RaisePropertyChanged(()=> PageView); 
                }),
                this.Listen(vm=>vm.ViewType, () => RaisePropertyChanged(()=>PageView)),
                viewerModel.Listen(m=>m.Report, r=>r.LoadState, () => {
                    // When loading completes or is cancelled, pages fetched during the load are
                    // dropped so they are rendered again from the final report.
                    if (viewerModel.Report.LoadState == LoadState.Completed || viewerModel.Report.LoadState == LoadState.Cancelled)
                    {
                        _pageViewCache.PurgeAll();

                        RaisePropertyChanged(()=>PageView);
                    }
                }),
                reportPaneModel.Listen(m => m.PageOffset, ()=>RaisePropertyChanged(()=>PageOffset)),
                _viewerModel.Listen(m => m.PagesBackColor, ()=>RaisePropertyChanged(()=>BackgroundColor))
            };
        }

		/// <summary>
		/// Invalidates pages cache.
		/// </summary>
		public void InvalidateCache()
		{
			// No change notification is raised here, so a bound view sees new pages only the next
			// time it reads PageView.
			_pageViewCache.PurgeAll();
		}

		/// <summary>
		/// Gets or sets a value indicating whether the vertical margins are adjusted so the document is centered in the viewer.
		/// </summary>
		/// <value>
		///   <c>true</c> if the vertical margins are adjusted so the document is centered; otherwise, <c>false</c>.
		/// </value>
		public bool VerticallyCentered
		{
			get { return _verticallyCentered; }
			set { SetProperty(() => VerticallyCentered, ref _verticallyCentered, value); }
		}

        /// <summary>
        /// Gets the <see cref="PageView"/> of current page. 
        /// </summary>
        public PageView PageView
        {
            get { return _getPageView(); }
        }


        public Color BackgroundColor
        {
            get { return _viewerModel.PagesBackColor; }
        }

        public bool RepositionPage
        {
            get { return _viewerModel.RepositionPage; }
        }

        public Rect ScrollArea
        {
            get { return _getScrollArea(); }
        }

        public void Dispose()
        {
            // The null-conditional call covers the design-tool case, where no disposables were
            // created.
            _disposables?.Dispose();
        }

        public Point PageOffset
        {
            get { return _reportPaneModel.PageOffset; }
            set { _reportPaneModel.PageOffset = value; }
        }

        /// <summary>
        /// The pane model stores the delegate, so scroll reads go through the view that supplies
        /// it.
        /// </summary>
        public void SetScrollPositionGetter(Func<Point> value)
        {
            _reportPaneModel.ScrollPositionGetter = value;
        }

        public void SetScrollPositionSetter(Action<Point> value)
        {
            _reportPaneModel.ScrollPositionSetter = value;
        }
    }
}
