/*
 * Every query operation follows the same pattern. Off the control's thread, the call runs
 * synchronously through Control.Invoke and its result comes back through a captured local. On the
 * control's own thread, the wrapped service is called directly with no cursor change. The
 * CloseDialogRequested event is passed straight through.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.QueryDesigner.Joins;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// Wraps an IQueryService so each call runs on the thread that owns the control, with a wait
    /// cursor shown while a call from another thread is marshaled across.
    /// </summary>
    internal sealed class MarshaledQueryService : IQueryService
    {
        /// <summary>
        /// This is the service that does the real work; every interface member forwards to it.
        /// </summary>
        private readonly IQueryService _service;

        /// <summary>
        /// This control provides the owning thread used by InvokeRequired and Invoke, and it is
        /// also where the wait cursor is shown.
        /// </summary>
        private readonly Control _control;

        object IQueryService.GetSchema()
        {
            object result = null;
            if (_control.InvokeRequired)
            {
                // The cursor is set and reset on the control's thread, around the service call; if
                // the service throws, Invoke rethrows here and the wait cursor stays set.
                _control.Invoke(new MethodInvoker(delegate
                {
                    _control.Cursor = Cursors.WaitCursor;
                    result = _service.GetSchema();
                    _control.Cursor = Cursors.Default;
                }));
                // Invoke blocks until the delegate has run, so by this point result holds the
                // service's value.
                return result;
            }
            return _service.GetSchema();
        }

        QueryDesignerViewModel IQueryService.GetViewModel()
        {
            QueryDesignerViewModel result = null;
            if (_control.InvokeRequired)
            {
                _control.Invoke(new MethodInvoker(delegate
                {
                    _control.Cursor = Cursors.WaitCursor;
                    result = _service.GetViewModel();
                    _control.Cursor = Cursors.Default;
                }));
                return result;
            }
            return _service.GetViewModel();
        }

        int IQueryService.SaveQuery()
        {
            // The 0 is only a starting value; Invoke runs the delegate before the return below and
            // overwrites it.
            int result = 0;
            if (_control.InvokeRequired)
            {
                _control.Invoke(new MethodInvoker(delegate
                {
                    _control.Cursor = Cursors.WaitCursor;
                    result = _service.SaveQuery();
                    _control.Cursor = Cursors.Default;
                }));
                return result;
            }
            return _service.SaveQuery();
        }

        /// <summary>
        /// The fully qualified return type is the query designer's own DataTable, not the one from
        /// System.Data.
        /// </summary>
        GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.DataTable IQueryService.Execute()
        {
            GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.DataTable result = null;
            if (_control.InvokeRequired)
            {
                _control.Invoke(new MethodInvoker(delegate
                {
                    _control.Cursor = Cursors.WaitCursor;
                    result = _service.Execute();
                    _control.Cursor = Cursors.Default;
                }));
                return result;
            }
            return _service.Execute();
        }

        string IQueryService.Validate()
        {
            string result = null;
            if (_control.InvokeRequired)
            {
                _control.Invoke(new MethodInvoker(delegate
                {
                    _control.Cursor = Cursors.WaitCursor;
                    result = _service.Validate();
                    _control.Cursor = Cursors.Default;
                }));
                return result;
            }
            return _service.Validate();
        }

        /// <summary>
        /// Cancel and Clear return a view model just as GetViewModel does, and they are marshaled
        /// the same way, so a caller on a worker thread gets a model produced by a service call
        /// made on the control's thread.
        /// </summary>
        QueryDesignerViewModel IQueryService.Cancel()
        {
            QueryDesignerViewModel result = null;
            if (_control.InvokeRequired)
            {
                _control.Invoke(new MethodInvoker(delegate
                {
                    _control.Cursor = Cursors.WaitCursor;
                    result = _service.Cancel();
                    _control.Cursor = Cursors.Default;
                }));
                return result;
            }
            return _service.Cancel();
        }

        QueryDesignerViewModel IQueryService.Clear()
        {
            QueryDesignerViewModel result = null;
            if (_control.InvokeRequired)
            {
                _control.Invoke(new MethodInvoker(delegate
                {
                    _control.Cursor = Cursors.WaitCursor;
                    result = _service.Clear();
                    _control.Cursor = Cursors.Default;
                }));
                return result;
            }
            return _service.Clear();
        }

        /// <summary>
        /// Subscriptions go straight to the wrapped service. This wrapper adds no marshaling, so
        /// handlers run on whichever thread the wrapped service raises the event from.
        /// </summary>
        event Action<DialogResult> IQueryService.CloseDialogRequested
        {
            add
            {
                _service.CloseDialogRequested += value;
            }
            remove
            {
                _service.CloseDialogRequested -= value;
            }
        }

        /// <summary>
        /// Neither argument is checked. Each method reads _control.InvokeRequired before it uses
        /// _service, and the event accessors use _service, so both must be set before any member is
        /// used.
        /// </summary>
        public MarshaledQueryService(IQueryService service, Control control)
        {
            _service = service;
            _control = control;
        }
    }
}
