/*
 * Base for render jobs that run after a document task. Each job holds its own cancellation source,
 * output buffer and export settings, plus the id of its parent document. Subclasses call PageReady
 * as pages are produced, which checks for cancellation and then advances the progress counter and
 * signal. Cancel signals the source and waits for the task to settle, and Dispose releases the
 * buffer, the signal and the source once.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Aspnetcore.Viewer.Services;
using GrapeCity.ActiveReports.Web.Viewer.Internal;
using GrapeCity.ActiveReports.Web.Viewer.Services;

namespace GrapeCity.ActiveReports.Web.Viewer.Implementation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class RenderTask : IDisposable
    {
        public readonly CancellationTokenSource CancellationToken = new CancellationTokenSource();
        public readonly IStreamBuffer StreamBuffer;
        public readonly Id<DocumentTask> DocumentId;
        public readonly bool DisposeWithDocument;
        /// <summary>
        /// This signal is manual-reset and is never reset here, so after the first page it stays
        /// set.
        /// </summary>
        public readonly ManualResetEventSlim PageReadySignal = new ManualResetEventSlim(false);

        public Task Task { get; set; }

        public readonly ExportSettings ExportSettings;

        public bool IsCanceled { get; private set; } = false;
        public int ProgressCounter { get; private set; }

        internal RenderTask(Id<DocumentTask> documentId, IStreamBuffer streamBuffer, ExportSettings exportSettings, bool disposeWithDocument = false)
        {
            DocumentId = documentId;
            StreamBuffer = streamBuffer;
            ExportSettings = exportSettings;
            DisposeWithDocument = disposeWithDocument;
        }

        protected void PageReady()
        {
            // Throwing here stops a subclass's page loop at the next page after Cancel.
            if (CancellationToken.IsCancellationRequested)
                throw new OperationCanceledException();
            ProgressCounter++;
            PageReadySignal.Set();
        }

        public void Cancel()
        {
            if (IsCanceled || _disposed)
                return;
            IsCanceled = true;
            CancellationToken.Cancel();
            // Waiting on a task that was never started would block, so that case is skipped.
            // Otherwise the predicate passed to WaitAndHandle matches only
            // OperationCanceledException.
            if (Task.Status != TaskStatus.Created)
                TaskWaitExtensions.WaitAndHandle(Task, e => (e is OperationCanceledException));
        }

        public abstract Exception RunAfter(Task<object> documentTask);

        private volatile bool _disposed = false;
        public void Dispose()
        {
            if (_disposed) 
                return;
            _disposed = true;
            (StreamBuffer as IDisposable)?.Dispose();
            PageReadySignal?.Dispose();
            CancellationToken?.Dispose();
        }
    }
}
