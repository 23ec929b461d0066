using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    /// <summary>
    /// Base for work run off the UI thread that raises ResultReady once, after the work ends,
    /// whether or not an exception was recorded. Aborting or disposing suppresses the notification.
    /// </summary>
    internal abstract class AsyncTask : IDisposable
    {
        private readonly Control _owner;
        private bool _aborted;
        private Exception _storedException;

        public AsyncTask(Control owner)
        {
            _owner = owner;
        }

        public event EventHandler ResultReady;

        public virtual void ThreadProc()
        {
            // When called from a worker thread the event is marshalled to the owner's thread with
            // BeginInvoke, so the worker does not wait for handlers to run.
            if (_owner != null && _owner.InvokeRequired && !_owner.IsDisposed && !_aborted)
                _owner.BeginInvoke(new MethodInvoker(() =>
                {
                    // Abort and owner disposal are checked again here because either can happen
                    // between queueing and running.
                    if (!_owner.IsDisposed && ResultReady != null && !_aborted)
                        try
                        {
                            ResultReady.Invoke(this, null);
                        }
                        catch
                        {
                        }
                }));
            else
            {
                // With no owner, or when already on the owner's thread, handlers run synchronously
                // here.
                if (ResultReady != null && !_aborted)
                {
                    try
                    {
                        ResultReady(this, null);
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void Abort()
        {
            _aborted = true;
        }

        public bool IsAborted => _aborted;

        /// <summary>
        /// Records the exception only; subclasses then call ThreadProc, which raises ResultReady.
        /// </summary>
        public void SetException(Exception e)
        {
            _storedException = e;
        }

        public bool HasException()
        {
            return _storedException != null;
        }

        public Exception GetException()
        {
            return _storedException;
        }

        void IDisposable.Dispose()
        {
            _aborted = true;
        }
    }
}
