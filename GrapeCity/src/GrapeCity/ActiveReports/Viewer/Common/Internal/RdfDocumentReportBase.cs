/*
 * Loads a SectionDocument through the abstract LoadDocument hook and reports progress to an
 * IDocumentConsumer as pages arrive. LoadImpl builds the document and its model, then hooks a
 * Pages.Changed handler that tracks the largest page size and marshals model, wait-message and
 * page-count updates through the SynchronizationContext. When IsDocumentChangeable is false,
 * loading runs inline using Send and pumps messages. Otherwise it is handed to
 * ReportLoader.LoadAsync with completion and error callbacks. OnLoadFinished sets the final
 * LoadState, extracts bookmarks and unhooks the handler, while the disposed flag makes late
 * page-count updates no-ops.
 */
using System;
using System.Threading;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Base class that provides working with RDF-serialized Section documents.
    /// </summary>
    public abstract class RdfDocumentReportBase : ReportModelBase
    {
        /// <summary>
        /// Every consumer update from a load goes through this context: with Post by default, or
        /// with Send when the document is not changeable.
        /// </summary>
        protected readonly SynchronizationContext _context;
        readonly IDocumentConsumer _consumer;
        /// <summary>
        /// Created lazily by LoadImpl and reused across loads; CallCancelAsync clears it so the
        /// next load gets a new one.
        /// </summary>
        ReportLoader _reportLoader;
        bool _disposed = false;

        /// <summary>
        /// Gets or sets the current document.
        /// </summary>
        public SectionDocument Document { get; protected set; }

        /// <summary>
        /// Fills the given document; its Pages.Changed events drive all progress reporting in
        /// LoadImpl.
        /// </summary>
        protected abstract void LoadDocument(SectionDocument document);

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="context">Synchronizes the current thread.</param>
        /// <param name="consumer">An IDocumentConsumer implementation.</param>
        protected RdfDocumentReportBase(SynchronizationContext context, IDocumentConsumer consumer)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (consumer == null)
            {
                throw new ArgumentNullException("consumer");
            }
            _context = context;
            _consumer = consumer;
        }

        public override void Dispose()
        {
            // Set before the loader is disposed so that page-count updates still queued on the
            // context are ignored.
            _disposed = true;
            if (_reportLoader != null)
            {
                _reportLoader.Dispose();
            }
            base.Dispose();
        }

        protected void SetDocument(DocumentModel model)
        {
            _consumer.Document = model;
        }

        protected void HandleError(Exception e)
        {
            HandleError(_consumer, e);
        }

        protected override IDelegateCommand CreateExecuteCommand()
        {
            // The command cannot run while a load is in progress, so two loads never share the
            // loader or its callbacks at once.
            return new DelegateCommand(() => LoadImpl(), () => LoadState != LoadState.InProgress);
        }

        protected virtual SectionDocument CreateDocument()
        {
            return (Document = new SectionDocument());
        }

        protected override void CancelLoad()
        {
            base.CancelLoad();
            if (_reportLoader != null)
            {
                _reportLoader.CancelAsync();
            }
        }

        protected virtual void GracefullyStopReportLoading()
        {
        }

        protected virtual bool IsDocumentChangeable
        {
            get { return true; }
        }

        void LoadImpl()
        {
            _context.Send(_ => _consumer.ShowWaitMessage = true, null);
            // Reset before creation so the Error check below only reacts to an error set while the
            // document or model is being created.
            LoadState = LoadState.NotStarted;
            // Captured by the handler: index is how many pages have already been measured, so each
            // Changed event only scans new pages.
            int index = 0;
            Size maxPageSize = Size.Empty;
            bool isModelSet = false;

            var document = CreateDocument();

            var model = new SectionDocumentModel(document) { TotalPageCount = MaxTotalPageCount };

            if (LoadState == LoadState.Error)
            {
                return;
            }

            var postMethod = new Action<SendOrPostCallback, object>(_context.Post);

            if (IsDocumentChangeable == false)
            {
                // Send makes each update run before the inline load continues.
                postMethod = new Action<SendOrPostCallback, object>(_context.Send);
            }

            ChangedEventHandler h = (s, e) =>
            {
                if (_reportLoader != null)
                {
                    // Once cancellation is pending, later page events stop updating the consumer.
                    if (_reportLoader.PendingCancellation)
                    {
                        return;
                    }
                }
                var count = document.Pages.Count;

                maxPageSize = CalcMaxPageSize(document, count, maxPageSize, ref index);

                // The model reaches the consumer once, on the first event that has at least one
                // page.
                if (!isModelSet && count > 0)
                {
                    postMethod(_ => SetDocument(model), null);
                    isModelSet = true;
                }
                if (_consumer.ShowWaitMessage && count > 0)
                {
                    postMethod(_ => _consumer.ShowWaitMessage = false, null);
                }

                postMethod(_ => SetPageCountAndSize(model, count, maxPageSize), null);

                // NumberOfPages caps the load, and zero means no cap; with a cap of 10, the event
                // that brings the count to 10 cancels the loader.
                if (count == NumberOfPages && NumberOfPages != 0)
                {
                    _reportLoader?.CancelAsync();
                }
            };
            document.Pages.Changed += h;
            LoadState = LoadState.InProgress;

            ExtractBookmarksAction = () => model.Bookmarks = BookmarkExtractor.ExtractBookmarks(document) ?? new TocTreeNode(String.Empty);
            ClearBookmarksAction = () => model.Bookmarks = new TocTreeNode(String.Empty);

            if (IsDocumentChangeable == false)
            {
                // Pumps UI messages on each page change so the UI keeps responding while
                // LoadDocument runs on this thread.
                ChangedEventHandler cb = (sender, args) => System.Windows.Forms.Application.DoEvents();
                document.Pages.Changed += cb;
                LoadDocument(document);
                document.Pages.Changed -= cb;
                // One final pass reports the finished page count and size, even if the last page
                // raised no further event.
                h(null, EventArgs.Empty);
                postMethod(_ =>
                    OnLoadFinished(false, model, document.Pages, h, true), null);
                // Covers a document with no pages, where the handler never set the model.
                if (!isModelSet)
                {
                    postMethod(_ => SetDocument(model), null);
                }
            }
            else
            {
                if (_reportLoader == null)
                {
                    _reportLoader = new ReportLoader();
                }
                _reportLoader.LoadAsync(() =>
                {
                    LoadDocument(document);
                    // Rescans every page from the start, beginning with the size already stored on
                    // the model.
                    index = 0;
                    maxPageSize = CalcMaxPageSize(model.Document, document.Pages.Count, model.MaxPageSize, ref index);
                    var count = document.Pages.Count;
                    postMethod(_ => SetPageCountAndSize(model, count, maxPageSize), null);
                }, cancelled =>
                    postMethod(_ =>
                        OnLoadFinished(cancelled, model, document.Pages, h, isModelSet), null)
                , exception => HandleError(_consumer, exception), GracefulShutdownTimeoutMs, GracefullyStopReportLoading);
            }

        }

        /// <summary>
        /// Cancels only when no cancellation is pending, then drops the loader.
        /// </summary>
        protected void CallCancelAsync()
        {
            if (_reportLoader != null)
            {
                if (!_reportLoader.PendingCancellation)
                {
                    _reportLoader.CancelAsync();
                    _reportLoader = null;
                }
            }
        }

        void OnLoadFinished(bool cancelled, SectionDocumentModel model, PagesCollection pages, ChangedEventHandler h, bool isFirstPageReady)
        {
            _consumer.ShowWaitMessage = false;
            // A cancelled load is marked Interrupted only when the page count has reached the set
            // limit; any other cancellation counts as Loaded.
            LoadState = cancelled && pages.Count >= NumberOfPages && NumberOfPages != 0 ? LoadState.Inerrupted : LoadState.Loaded;
            ExtractBookmarksAction();

            // The count is now final, so TotalPageCount replaces the MaxTotalPageCount value set
            // at the start.
            model.PageCount = model.TotalPageCount = pages.Count;
            pages.Changed -= h;

            // The handler never set the model, so it is set here unless the loader is gone or
            // being cancelled.
            if (isFirstPageReady == false && _reportLoader != null && !_reportLoader.PendingCancellation)
            {
                SetDocument(model);
            }
        }

        /// <summary>
        /// Widens maxPageSize separately by each page's width and height, from index up to count,
        /// and leaves index at count. With index 2, count 4, a start of (8.5, 11) and pages of (11,
        /// 8.5) and (8.5, 14), the result is (11, 14) and index ends at 4.
        /// </summary>
        internal static Size CalcMaxPageSize(SectionDocument document, int count, Size maxPageSize, ref int index)
        {
            while (index < count)
            {
                var page = document.Pages[index];
                maxPageSize = new Size(Math.Max(maxPageSize.Width, page.Width), Math.Max(maxPageSize.Height, page.Height));
                index++;
            }
            return maxPageSize;
        }

        void SetPageCountAndSize(SectionDocumentModel model, int count, Size maxPageSize)
        {
            if (_disposed)
            {
                return;
            }
            // Uses the smaller of the posted count and the document's current page count.
            model.PageCount = model.Document != null ? Math.Min(model.Document.Pages.Count, count) : count;
            model.MaxPageSize = maxPageSize;
        }
    }
}
