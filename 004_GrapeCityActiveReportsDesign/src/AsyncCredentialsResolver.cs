/*
 * Runs one AsyncTask at a time on the thread pool and aborts the task started before it whenever a
 * new one is requested or Reset is called. _currentAsyncTask is the only shared state: StartThread
 * sets it, ShutdownThread aborts and clears it, and Dispose aborts and then disposes the task it
 * held. When the static AllowBackgroundThread is false, the task runs on the caller's thread and
 * is never stored, so Reset and Dispose have nothing to stop.
 */
using System;
using System.Threading;
using GrapeCity.ActiveReports.Design.ReportExplorer;

namespace GrapeCity.ActiveReports.Design
{
    internal class AsyncCredentialsResolver : IDisposable
    {
        /// <summary>
        /// Internal flag for testing purposes to disable AsyncCredentialsResolver thread
        /// </summary>
        internal static bool AllowBackgroundThread = true;

        private AsyncTask _currentAsyncTask;
        private bool _isDisposed;

        public void ResolveCredentials(AsyncTask afi)
        {
            if (!AllowBackgroundThread)
            {
                afi.ThreadProc();
                return;
            }

            // The previous task is aborted before the next one starts, so at most one task is
            // stored. The aborted task is not disposed here.
            ShutdownThread();

            StartThread(afi);
        }

        private void StartThread(AsyncTask afi)
        {
            _currentAsyncTask = afi;
            ThreadPool.QueueUserWorkItem(PropagateCulture(afi.ThreadProc));
        }

        private static WaitCallback PropagateCulture(Action action)
        {
            // The wait-callback state argument is ignored, and the action runs on the pool thread
            // as it is.
            return x => action();
        }

        public void Reset()
        {
            ShutdownThread();
        }

        private void ShutdownThread()
        {
            if (_currentAsyncTask == null) return;

            _currentAsyncTask.Abort();
            _currentAsyncTask = null;
        }

        #region IDisposable members
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !_isDisposed)
            {
                // The task is copied to a local because ShutdownThread nulls the field before
                // Dispose is called on the task.
                var currentTask = _currentAsyncTask;
                if (currentTask != null)
                {
                    ShutdownThread();

                    // release shared data
                    ((IDisposable)currentTask).Dispose();
                    _currentAsyncTask = null;
                }

                _isDisposed = true;
            }
        }

        ~AsyncCredentialsResolver()
        {
            Dispose(false);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
