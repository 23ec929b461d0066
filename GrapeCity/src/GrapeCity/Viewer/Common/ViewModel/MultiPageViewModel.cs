using System;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.Viewer.Common.ViewModel
{
    /// <summary>
    /// Represents the view model for multipage view.
    /// </summary>
    public sealed class MultiPageViewModel : ViewTypeViewModel, IDisposable
    {
        /// <summary>
        /// This is the capacity given to each of the two caches, report pages and annotation pages.
        /// </summary>
        private const int CacheCapacity = 40;
        private readonly CachedMap<SequenceCollection, PageView> _pages;
        private readonly CachedMap<SequenceCollection, PageView> _annotationPages;
        private readonly ReportPaneModel _reportPaneModel;
        private Size _maxPageSize;
        private readonly DisposablesCollection _disposables;

        internal MultiPageViewModel(ViewerModel viewerModel, ReportPaneModel reportPaneModel, IApplicationContext context)
            : base(viewerModel, reportPaneModel)
        {
            if (viewerModel == null) throw new ArgumentNullException(nameof(viewerModel));
            if (reportPaneModel == null) throw new ArgumentNullException(nameof(reportPaneModel));
            if (context == null) throw new ArgumentNullException(nameof(context));

            _reportPaneModel = reportPaneModel;

            // Until the first document change arrives, pages come from NullRenderer.
            IDocumentRenderer renderer = NullRenderer.Instance; 
            IDocumentRenderer annoRenderer = null;
            // Both caches share this sequence, so setting its Count resizes pages and annotation
            // pages together. A document with no page count gives an empty sequence.
            SequenceCollection pagesSeq = new SequenceCollection(viewerModel.Document.PageCount ?? 0);
            // An evicted or cleared view is disposed only if it implements IDisposable; the using
            // block does nothing when the cast yields null.
            Action<int, PageView> dispose = (i, view) => { using (view as IDisposable) { } };
            Func<int, PageView> getPage = i =>
                {
                    IRasteredRenderer rasteredRenderer = renderer as IRasteredRenderer;
                    // Rastered renderers get the current Zoom, so a zoom change shows only on
                    // pages rendered after the cache is cleared.
                    return rasteredRenderer == null ? renderer.RenderPage(i) : rasteredRenderer.RenderPage(i, Zoom);
                };
            _pages = new CachedMap<SequenceCollection, PageView>(CacheCapacity, pagesSeq, getPage, dispose);
            _annotationPages = new CachedMap<SequenceCollection, PageView>(
                CacheCapacity, 
                pagesSeq,
                i =>
                {
                    // The annotations renderer is built lazily on the first page request and
                    // reused until a document or annotations change resets it to null. If the
                    // document gives no renderer, NullRenderer stands in so that RenderPage is
                    // never called on null.
                    annoRenderer = annoRenderer
                        ?? viewerModel.Document.AnnotationsDocument.CreateAnnotationsRenderer()
                        ?? NullRenderer.Instance;
                    return annoRenderer.RenderPage(i);
                },
                dispose);
            _maxPageSize = viewerModel.Document.MaxPageSize;
            
            // In a design tool no listeners are attached, and _disposables stays null, which is
            // why Dispose uses a null check.
            if (DesignToolState.IsInDesignTool)
                return;

            // Disposing this collection clears both caches and also removes every listener
            // registered here.
            _disposables = new DisposablesCollection
                {
                    () => _pages.ClearCache(),
                    _annotationPages.ClearCache,
                    reportPaneModel.Listen(m => m.RowsCount, () => RaisePropertyChanged(() => Rows)),
                    reportPaneModel.Listen(m => m.ColumnsCount, () => RaisePropertyChanged(() => Columns)),
                    reportPaneModel.Listen(m => m.ScrollArea, () => RaisePropertyChanged(() => ScrollArea)),
                    viewerModel.Listen(m => m.Document, () =>
                        {
                            // Each document change swaps in a new renderer that the getPage
                            // closure captures, so cached pages from the old renderer are cleared
                            // before the page count and Pages notification go out.
                            renderer = context.CreateRenderer(viewerModel.Document);
                            annoRenderer = null;
                            _pages.ClearCache();
                            _annotationPages.ClearCache();
                            pagesSeq.Count = viewerModel.Document.PageCount ?? 0;
                            RaisePropertyChanged(() => Pages);
                        }),
                    viewerModel.Listen(m => m.Annotations, () =>
                    {
                        // Dropping the renderer makes the next annotation page request create one
                        // for the new annotations. Report pages stay cached.
                        annoRenderer = null;
                        _annotationPages.ClearCache();
                    }),
                    viewerModel.Listen(m => m.Document, d => d.MaxPageSize, () => MaxPageSize = viewerModel.Document.MaxPageSize),
                    viewerModel.Listen(m => m.Document, d => d.PageCount, () => pagesSeq.Count = viewerModel.Document.PageCount ?? 0),
                    viewerModel.Listen(m => m.Report, r => r.GalleyMode, () => RaisePropertyChanged(() => GalleyMode)),
                    viewerModel.Listen(m => m.Report, r => r.LoadState, () =>
                        {
                            // The page cache is cleared only once loading finishes or is
                            // cancelled, so pages drawn from a partly loaded report get rendered
                            // again. Other load states keep the cache.
                            if (viewerModel.Report.LoadState == LoadState.Completed || viewerModel.Report.LoadState == LoadState.Cancelled)
                            {
                                _pages.ClearCache();
                                // this causes page view invalidation/redraw
                                RaisePropertyChanged(() => IsActive);
                            }
                        }),
                };
        }

        /// <summary>
        /// Invalidates the cache.
        /// </summary>
        public void InvalidateCache()
        {
            _pages.ClearCache();
        }

        /// <summary>
        /// Gets the collection of pages to display.
        /// </summary>
        /// <value>The collection of pages to display.</value>
        public INotificationCollection<PageView> Pages
        {
            get { return _pages; }
        }

        /// <summary>
        /// Gets the collection of annotation pages to display.
        /// </summary>
        /// <value>The collection of annotation pages to display.</value>
        public INotificationCollection<PageView> AnnotationPages
        {
            get { return _annotationPages; }
        }

        /// <summary>
        /// Gets the max size of the page.
        /// </summary>
        /// <value>The max size of the page.</value>
        public Size MaxPageSize
        {
            get { return _maxPageSize; }
            private set { this.SetProperty(() => MaxPageSize, ref _maxPageSize, value); }
        }

        /// <summary>
        /// Gets the number of displayed rows.
        /// </summary>
        /// <value>Number of displayed rows.</value>
        public int Rows
        {
            get { return _reportPaneModel.RowsCount; }
        }

        /// <summary>
        /// Gets the number of displayed columns.
        /// </summary>
        /// <value>Number of displayed columns.</value>
        public int Columns
        {
            get { return _reportPaneModel.ColumnsCount; }
        }

        /// <summary>
        /// Gets the scroll area.
        /// </summary>
        /// <value>The scroll area.</value>
        public Rect ScrollArea
        {
            get { return _reportPaneModel.ScrollArea; }
        }

        /// <summary>
        /// Gets a value indicating whether Galley mode is on.
        /// </summary>
        /// <value><c>true</c> if Galley mode is on; otherwise, <c>false</c>.</value>
        public bool GalleyMode
        {
            get { return _viewerModel.Report.GalleyMode; }
        }

        public bool RepositionPage
        {
            get { return _viewerModel.RepositionPage; }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // A null _disposables means the instance was built in a design tool and has nothing to
            // release.
            _disposables?.Dispose();
        }
    }
}
