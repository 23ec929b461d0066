using System;
using System.ComponentModel;
using System.Threading;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using SectionPage = GrapeCity.ActiveReports.Document.Section.Page;
using SectionDocument = GrapeCity.ActiveReports.Document.SectionDocument;
using PagesCollection = GrapeCity.ActiveReports.Document.Section.PagesCollection;
using AsyncReportLoader = GrapeCity.ActiveReports.Viewer.Common.Internal.ReportLoader;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// This type supports infrastructure of the product and is not subject to the Application Programming Interface (API) and version compatibility standards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class RdfDocumentReportBase : ReportModelBase
    {
        private readonly SynchronizationContext _context;
        private readonly IDocumentConsumer _consumer;
        private AsyncReportLoader _reportLoader;
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="RdfDocumentReportBase"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="consumer">The consumer.</param>
        /// <exception cref="System.ArgumentNullException">context</exception>
        /// <exception cref="ArgumentNullException">consumer</exception>
        protected RdfDocumentReportBase(SynchronizationContext context, IDocumentConsumer consumer)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (consumer == null) throw new ArgumentNullException(nameof(consumer));

            _context = context;
            _consumer = consumer;
        }

        /// <summary>
        /// Releases the resources held by the model.
        /// </summary>
        public override void Dispose()
        {
            _disposed = true;

            if (_reportLoader != null)
                _reportLoader.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <value>
        /// The document.
        /// </value>
        public SectionDocument Document { get; protected set; }

        /// <summary>
        /// Sets the document model.
        /// May be called during the work in another thread.
        /// </summary>
        /// <param name="model">The value.</param>
        protected void SetDocument(DocumentModel model)
        {
            _consumer.Document = model;
        }

        /// <summary>
        /// Handles the error. It will be sent to the synchronization thread.
        /// </summary>
        protected void HandleError(Exception e)
        {
            HandleError(_consumer, e);
        }

        /// <summary>
        /// Creates the execution command.
        /// </summary>
        protected override IDelegateCommand CreateExecuteCommand()
        {
            return new DelegateCommand(LoadImpl, () => LoadState != LoadState.InProgress);
        }

        /// <summary>
        /// Create page collection instance
        /// </summary>
        protected virtual SectionDocument CreateDocument()
        {
            Document = new SectionDocument();
            return Document;
        }

        /// <summary>
        /// Load document using proper method: from file or with use of stream.
        /// </summary>
        /// <param name="document">Document to load</param>
        protected abstract void LoadDocument(SectionDocument document);

        /// <summary>
        /// Cancels the task that is loading the report.
        /// </summary>
        protected override void CancelLoad()
        {
            base.CancelLoad();
            if (_reportLoader != null)
            {
                _reportLoader.CancelAsync();
            }
        }

        /// <summary>
        /// Gracefully stop report loading.
        /// </summary>
        protected virtual void GracefullyStopReportLoading()
        {
        }

        /// <summary>
        /// Returns true if the loaded document is loaded by one instance for the ViewSession thread.
        /// </summary>
        protected virtual bool IsDocumentChangeable => true;

        private void LoadImpl()
        {
            // Send blocks until the consumer shows the wait message, so it is visible before
            // loading begins.
            _context.Send(a => _consumer.ShowWaitMessage = true, null);
            LoadState = LoadState.NotStarted;
            var index = 0;
            var maxPageSize = Size.Empty;
            var isModelSet = false;
            var document = CreateDocument();
            var model = new SectionDocumentModel(document) {TotalPageCount = MaxTotalPageCount};
            // CreateDocument or the model setup may have set an error state; loading is abandoned
            // in that case.
            if (LoadState == LoadState.Error)
                return;
            // Posted callbacks swallow their exceptions so that a failing UI update cannot break
            // the posting queue.
            Action<SendOrPostCallback, object> postMethod = (callback, sender) => _context.Post(a =>
            {
                try
                {
                    callback(a);
                }
                catch
                {
                }
            }, sender);
            // Stream and instance documents load synchronously on the calling thread, so updates
            // are sent and applied in order rather than queued.
            if (!IsDocumentChangeable) postMethod = _context.Send;
            // Runs on every page change; index and maxPageSize carry over between calls, so only
            // newly added pages are measured.
            var h = new ChangedEventHandler((s, e) =>
            {
                if (_reportLoader != null)
                    if (_reportLoader.PendingCancellation)
                        return;

                var count = document.Pages.Count;
                maxPageSize = CalcMaxPageSize(document, count, maxPageSize, ref index);

                // The consumer receives the model once, when the first page exists.
                if (!isModelSet && count > 0)
                {
                    postMethod(a => { SetDocument(model); }, null);

                    isModelSet = true;
                }

                if (_consumer.ShowWaitMessage && count > 0)
                {
                    postMethod(a => { _consumer.ShowWaitMessage = false; }, null);
                }

                postMethod(a => SetPageCountAndSize(model, count, maxPageSize), null);

                // Once the expected page count is reached, the background load is cancelled.
                if (count == NumberOfPages && NumberOfPages != 0)
                {
                    _reportLoader?.CancelAsync();
                }
            });
            document.Pages.Changed += h;
            LoadState = LoadState.InProgress;
            ExtractBookmarksAction = () => model.Bookmarks = BookmarkExtractor.ExtractBookmarks(document) ?? new Rendering.Components.ToC.TocTreeNode(string.Empty);
            ClearBookmarksAction = () => model.Bookmarks = new Rendering.Components.ToC.TocTreeNode(string.Empty);

            // The synchronous path pumps window messages on every page change so the UI stays
            // responsive while LoadDocument blocks.
            if (!IsDocumentChangeable)
            {
                //change the mechanics for load executing
                ChangedEventHandler disableEvent = (sender, args) => { System.Windows.Forms.Application.DoEvents(); };
                document.Pages.Changed += disableEvent;
                LoadDocument(document);
                document.Pages.Changed -= disableEvent;

                // One final manual call publishes the count and size after the disabling handler
                // is removed.
                h(null, EventArgs.Empty);
                postMethod(a => { OnLoadFinished(false, model, document.Pages, h, true); }, null);
                if (!isModelSet)
                {
                    postMethod(a =>
                    {
                        SetDocument(model);
                    }, null);
                }
                return;
            }

            if (_reportLoader == null)
            {
                _reportLoader = new AsyncReportLoader();
            }

            _reportLoader.LoadAsync(() =>
            {
                // This runs on the loader's thread; the final count is recomputed from index 0 in
                // case change events were skipped after a cancellation request.
                LoadDocument(document);
                index = 0;
                maxPageSize = CalcMaxPageSize(model.Document, document.Pages.Count, model.MaxPageSize, ref index);
                var count = document.Pages.Count;
                postMethod(a => SetPageCountAndSize(model, count, maxPageSize), null);
            }, cancelled =>
            {
                postMethod(a =>
                {
                    OnLoadFinished(cancelled, model, document.Pages, h, isModelSet);
                }, null);
            },
            exception => HandleError(_consumer, exception),
            GracefulShutdownTimeoutMs,
            GracefullyStopReportLoading);
        }

        /// <summary>
        /// Calling the loader CancelAsync method.
        /// </summary>
        protected void CallCancelAsync()
        {
            if (_reportLoader != null)
            {
                if (!_reportLoader.PendingCancellation)
                {
                    _reportLoader.CancelAsync();
                    // Dropping the loader makes the next LoadImpl create a fresh one instead of
                    // reusing a cancelled instance.
                    _reportLoader = null;
                }
            }
        }

        private void OnLoadFinished(bool cancelled, SectionDocumentModel model, PagesCollection pages, ChangedEventHandler h, bool isFirstPageReady)
        {
            _consumer.ShowWaitMessage = false;
            // A load counts as Cancelled only when it was cancelled before the expected page count
            // was reached, or with no expected count set; every other end is Completed.
            LoadState = cancelled && (pages.Count < NumberOfPages || NumberOfPages == 0) ? LoadState.Cancelled : LoadState.Completed;

            ExtractBookmarksAction();
            model.PageCount = model.TotalPageCount = pages.Count;
            // The change handler is detached so the finished document stops updating this model.
            pages.Changed -= h;

            // Covers a document that finished without the first-page handler having set the model.
            if (!isFirstPageReady && _reportLoader != null && !_reportLoader.PendingCancellation)
            {
                SetDocument(model);
            }
        }
        /// <summary>
        /// Measures pages from index to count-1 and advances index, so repeated calls scan each
        /// page only once.
        /// </summary>
        internal static Size CalcMaxPageSize(SectionDocument document, int count, Size maxPageSize, ref int index)
        {
            while (index < count)
            {
                var p = document.Pages[index];
                maxPageSize = new Size(Math.Max(maxPageSize.Width, p.Width), Math.Max(maxPageSize.Height, p.Height));
                index++;
            }
            return maxPageSize;
        }

        private void SetPageCountAndSize(SectionDocumentModel model, int count, Size maxPageSize)
        {
            // Queued updates may still arrive after disposal; they are ignored here.
            if (_disposed)
                return;
            // The count is capped by the pages actually present, because a posted count can be
            // older than the collection.
            model.PageCount = model.Document != null ? Math.Min(model.Document.Pages.Count, count) : count;
            model.MaxPageSize = maxPageSize;
        }
    }
}
