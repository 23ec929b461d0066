using GrapeCity.Viewer.Common;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Common
{
    /// <summary>
    /// Underlying worker class that uses BackgroundWorker to generate reports asynchronously. 
    /// </summary>
    /// <remarks>
    /// Thread cancellations are graceful when possible.
    /// Doing things gracefully, when possible, is important because this class is used to cancel printing of reports.
    /// When cancelling printing we are often using an interactive confirmation dialog.
    /// It is not very nice to have the UI thread be completely locked up while this confirmation dialog is in place and the
    /// report continues to print in the background on a worker thread.
    /// </remarks>
    internal class AsyncLoader : IDisposable
    {
        /// <summary>
        /// Holds the unsubscribe actions for every worker handler attached in DoAsync, and is run
        /// on Dispose.
        /// </summary>
        private readonly DisposablesCollection _disposablesCollection = new DisposablesCollection();

        private BackgroundWorker _worker;
        private System.Threading.Timer _gracePeriodTimer;
        /// <summary>
        /// Set by CancelAsync. Cleared by each LoadAsync and after each completion callback.
        /// </summary>
        private bool _pendingCancellation;
        private int _gracePeriod;
        private Action _gracefulShutdown;
        private bool _disposed;

        /// <summary>
        /// Generate a report asynchronously and do nothing on graceful shutdown
        /// </summary>
        /// <param name="work">work to perform on a different thread</param>
        /// <param name="finishedCallback">callback to perform on the main thread on completion of work</param>
        /// <param name="exceptionHandler">callback to perform on the main thread if the work generates an exception</param>
        /// <param name="gracePeriodMs">milliseconds to wait for graceful shutdown of the work before canceling its thread</param>
        public void LoadAsync(Action work, Action<bool> finishedCallback, Action<Exception> exceptionHandler, int gracePeriodMs)
        {
            // Same as the full overload with a graceful shutdown that does nothing.
            this.LoadAsync(work, finishedCallback, exceptionHandler, gracePeriodMs, () => { });
        }

        /// <summary>
        /// Generate a report asynchronously
        /// </summary>
        /// <param name="work">work to perform on a different thread</param>
        /// <param name="finishedCallback">callback to perform on the main thread on completion of work</param>
        /// <param name="exceptionHandler">callback to perform on the main thread if the work generates an exception</param>
        /// <param name="gracePeriodMs">milliseconds to wait for graceful shutdown of the work before canceling its thread</param>
        /// <param name="gracefulShutDown">this work will be executed on the main thread when the user requests cancellation of the work being asynchronously performed</param>
        public void LoadAsync(
            Action work,
            Action<bool> finishedCallback,
            Action<Exception> exceptionHandler,
            int gracePeriodMs,
            Action gracefulShutDown)
        {
            if (work == null) { throw new ArgumentNullException(nameof(work)); }
            if (finishedCallback == null) { throw new ArgumentNullException(nameof(finishedCallback)); }
            if (gracefulShutDown == null) { throw new ArgumentNullException(nameof(gracefulShutDown)); }
            if (exceptionHandler == null) { throw new ArgumentNullException(nameof(exceptionHandler)); }
            // The grace period is the timer's due time in CancelAsync, so it must be at least 1
            // ms.
            if (gracePeriodMs < 1) { throw new ArgumentException("gracePeriod must be >= 1 ms"); }

            _gracePeriod = gracePeriodMs;
            _gracefulShutdown = gracefulShutDown;
            // Reset so a new load does not inherit a cancellation request from the previous one.
            _pendingCancellation = false;

            DoAsync(work, finishedCallback, exceptionHandler);
        }

        /// <summary>
        /// Attempts to cancel the work.  All work exits gracefully when possible, otherwise the background worker is asked to cancel.
        /// </summary>
        public void CancelAsync()
        {
            // A second cancel before the completion callback throws. The flag is cleared after
            // completion or by the next LoadAsync.
            if (_pendingCancellation)
            {
                throw new InvalidOperationException("work already pending cancellation");
            }

            _pendingCancellation = true;
            // The graceful shutdown runs on the calling thread before the timer starts, so it gets
            // the full grace period.
            _gracefulShutdown();

            // start our timer so that we can force a cancel if the client does not gracefully shut down
            _gracePeriodTimer = new System.Threading.Timer((o) =>
            {
                if (this._pendingCancellation && _worker != null)
                {
                    _worker.CancelAsync();
                }
                // Dispose may already have disposed and cleared the timer before this callback
                // runs.
                if (_gracePeriodTimer == null)
                {
                    return;
                }
                _gracePeriodTimer.Dispose();
                _gracePeriodTimer = null;
            }, null, _gracePeriod, -1);
        }

        private void DoAsync(Action work, Action<bool> finishedCallback, Action<Exception> exceptionHandler)
        {
            // A new worker is created for each load, and _worker is replaced below.
            var worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            RunWorkerCompletedEventHandler runCallback = (_, e) =>
            {
                // Once disposed, neither callback is invoked.
                if (_disposed)
                {
                    return;
                }

                if (e.Error != null)
                {
                    exceptionHandler(e.Error);
                }
                else
                {
                    // Reports true whenever cancellation was requested, even if the work ran to
                    // the end.
                    finishedCallback(_pendingCancellation);
                }
                // Cleared after the callback so CancelAsync can be used again for a later load.
                _pendingCancellation = false;
            };

            worker.RunWorkerCompleted += runCallback;
            _disposablesCollection.Add(() => worker.RunWorkerCompleted -= runCallback);

            DoWorkEventHandler doCallback = (a, b) =>
            {
                // If cancellation was requested before the worker thread started, the work is
                // skipped and completion reports it as cancelled.
                if (!_pendingCancellation)
                {
                    work();
                }
            };
            worker.DoWork += doCallback;
            _disposablesCollection.Add(() => worker.DoWork -= doCallback);

            _worker = worker;
            // RunWorkerCompleted is raised through the synchronization context current at this
            // call. Starting from the UI thread therefore brings the callbacks back to it.
            _worker.RunWorkerAsync();
        }

        public bool PendingCancellation { get { return _pendingCancellation; } }

        /// <summary>
        /// release resources
        /// </summary>
        public void Dispose()
        {
            // Set first so that a completion arriving after disposal is ignored by the completion
            // handler.
            _disposed = true;
            if (_gracePeriodTimer != null)
            {
                _gracePeriodTimer.Dispose();
                _gracePeriodTimer = null;
            }
            if (_worker != null)
            {
                _worker.Dispose();
                _worker = null;
            }
            _disposablesCollection.Dispose();
        }
    }
}
