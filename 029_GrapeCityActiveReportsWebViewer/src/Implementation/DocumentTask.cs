/*
 * Tracks one document-generation task: its result task, its cancellation source and its output
 * stream buffer, plus the ids of the view and export render tasks built from it. Cancel and
 * Dispose each check a flag, so repeated calls do nothing and the cancellation source is not
 * signalled after disposal. ReportDocumentTask adds page progress. For a loaded SectionDocument
 * the page count is known at construction. For a running SectionReport the PageEnd and ReportEnd
 * handlers update the counter and set the ready signal, and Dispose detaches those handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Web.Viewer.Implementation;

namespace GrapeCity.ActiveReports.Web.Viewer.Implementation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DocumentTask : IDisposable
    {
        /// <summary>
        /// Protected so ReportDocumentTask's event handlers can check whether cancellation was
        /// requested and stop the report.
        /// </summary>
        protected readonly CancellationTokenSource _cancellationToken;
        private bool _isCanceled;
        private volatile bool _disposed;

        public IStreamBuffer StreamBuffer { get; }

        public Task<object> Task { get; }

        public Id<RenderTask> View { get; set; }

        /// <summary>
        /// Export render-task ids are appended here so TaskRegistry.RemoveDocument can cancel and
        /// dispose them together with the document.
        /// </summary>
        public List<Id<RenderTask>> Exports { get; } = new List<Id<RenderTask>>();

        internal DocumentTask(Task<object> task, CancellationTokenSource cancellationToken, IStreamBuffer streamBuffer)
        {
            _cancellationToken = cancellationToken;
            StreamBuffer = streamBuffer;
            Task = task;
        }

        public void Cancel()
        {
            // Once Dispose has run, Cancel returns early, because the cancellation source has
            // already been disposed.
            if (_isCanceled || _disposed)
                return;
            _isCanceled = true;
            _cancellationToken.Cancel();
        }

        public virtual void Dispose()
        {
            if (_disposed)
                return;
            // The flag is set before anything is released, so a second call returns at once.
            _disposed = true;
            (StreamBuffer as IDisposable)?.Dispose();
            _cancellationToken?.Dispose();
        }
    }
}

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class ReportDocumentTask : DocumentTask
    {
        private int documentPagesCounter;

        public int DocumentPagesCounter
        {
            get => documentPagesCounter;
            private set => documentPagesCounter = value;
        }

        private readonly object report;

        public object Report => report;

        private IStreamBuffer currentPageStreamBuffer;

        /// <summary>
        /// This is a manual-reset signal: once set it stays set, so any later waiter passes
        /// straight through.
        /// </summary>
        public readonly ManualResetEventSlim DocumentPagePageReadySignal = new ManualResetEventSlim(false);
        public IStreamBuffer CurrentPageStreamBuffer
        {
            get => currentPageStreamBuffer;
            set => currentPageStreamBuffer = value;
        }

        private readonly RenderSettings renderSettings;

        public RenderSettings RenderSettings => renderSettings;

        public ReportDocumentTask(Task<object> task, CancellationTokenSource cancellationToken, IStreamBuffer streamBuffer, SectionDocument document, RenderSettings renderSettings)
            : base(task, cancellationToken, streamBuffer)
        {
            // A SectionDocument is already complete, so its page count is read once and no events
            // are attached.
            report = document;
            this.renderSettings = renderSettings;
            DocumentPagesCounter = document.Pages.Count;
            if (DocumentPagesCounter > 0)
            {
                // Only a document with at least one page releases waiters; an empty document
                // leaves the signal unset.
                DocumentPagePageReadySignal.Set();
            }
        }

        public ReportDocumentTask(Task<object> task, CancellationTokenSource cancellationToken, IStreamBuffer streamBuffer, SectionReport report, RenderSettings renderSettings)
            : base(task, cancellationToken, streamBuffer)
        {
            this.report = report;
            this.renderSettings = renderSettings;
            // A running SectionReport reports progress through these events, and Dispose removes
            // both handlers.
            report.PageEnd += OnPageEnd;
            report.ReportEnd += OnReportEnd;
        }

        private void OnPageEnd(object sender, EventArgs args)
        {
            if (Report is SectionReport report)
            {
                if (report.Document.Pages.Count > 0)
                {
                    // in some corner cases, we would like to halt the execution of the report, like when the page count is certain...
                    if (_cancellationToken.IsCancellationRequested)
                        report.Stop();
                    // Here the counter lags the document by one page. For example, when the second
                    // page ends, Count is 2, the counter becomes 1 and the signal is set.
                    DocumentPagesCounter = report.Document.Pages.Count - 1;
                    if (DocumentPagesCounter == 1)
                        DocumentPagePageReadySignal.Set();
                }
            }
        }

        private void OnReportEnd(object sender, EventArgs args)
        {
            if (Report is SectionReport report)
            {
                if (report.Document.Pages.Count > 0)
                {
                    // in some corner cases, we would like to halt the execution of the report, like when the page count is certain...
                    if (_cancellationToken.IsCancellationRequested)
                        report.Stop();
                    // At report end the counter takes the full count. A one-page report never
                    // reaches 1 in OnPageEnd, so it sets the signal here.
                    DocumentPagesCounter = report.Document.Pages.Count;
                    if (DocumentPagesCounter == 1)
                        DocumentPagePageReadySignal.Set();
                }
            }
        }

        public override void Dispose()
        {
            // Base disposal runs first, then the current page buffer is disposed. Last, both
            // handlers are detached so the report's events no longer reference this task.
            base.Dispose();
            (CurrentPageStreamBuffer as IDisposable)?.Dispose();
            if (Report is SectionReport report)
            {
                report.PageEnd -= OnPageEnd;
                report.ReportEnd -= OnReportEnd;
            }
            
        }
    }
}
