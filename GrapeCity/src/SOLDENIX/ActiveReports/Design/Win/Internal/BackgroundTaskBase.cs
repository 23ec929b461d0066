/*
 * Runs work off the UI thread and reports back to the owner control. A subclass overrides
 * ThreadProc to do its work, records any failure with SetException, and then calls the base
 * ThreadProc. The base ThreadProc raises ResultReady through Invoke on the owner when a
 * cross-thread call is needed and the owner is not disposed; otherwise it raises the event
 * directly on the current thread. Abort only sets a flag that keeps the event from firing. A
 * handler can read the stored failure through HasException and GetException.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal abstract class BackgroundTaskBase : IDisposable
{
    private bool _aborted;

    private Exception _storedException;

    private readonly Control _owner;

    private EventHandler _resultReady;

    public bool IsAborted => _aborted;

    void IDisposable.Dispose()
    {
        Dispose(true);
    }

    public event EventHandler ResultReady
    {
        add
        {
            // Lock-free add: the loop retries whenever another thread changed the delegate between
            // the read and the swap, so no subscriber is lost.
            EventHandler eventHandler = _resultReady;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref _resultReady, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler eventHandler = _resultReady;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref _resultReady, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    protected abstract void Dispose(bool disposing);

    public BackgroundTaskBase(Control owner)
    {
        _owner = owner;
    }

    public virtual void ThreadProc()
    {
        // With no owner, with the caller already on the UI thread, or with a disposed owner, the
        // else branch raises the event on the calling thread instead.
        if (_owner != null && _owner.InvokeRequired && !_owner.IsDisposed)
        {
            _owner.Invoke(new MethodInvoker(delegate
            {
                // The abort check runs inside the marshalled delegate, so an Abort made on the UI
                // thread before the delegate runs still suppresses the event.
                if (_resultReady != null && !_aborted)
                {
                    _resultReady(this, null);
                }
            }));
        }
        else if (_resultReady != null && !_aborted)
        {
            _resultReady(this, null);
        }
    }

    public void Abort()
    {
        // Abort does not interrupt running work. It only stops ResultReady from being raised
        // afterwards.
        _aborted = true;
    }

    public void SetException(string message)
    {
        _storedException = new Exception(message);
    }

    public void SetException(Exception exception)
    {
        _storedException = exception;
    }

    public bool HasException()
    {
        return _storedException != null;
    }

    public Exception GetException()
    {
        return _storedException;
    }
}
