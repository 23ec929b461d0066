/*
 * Turns a callback into an IDisposable: every Dispose call runs the action passed to the
 * constructor.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
    internal class EventHandlerWrapper : IDisposable
    {
        private Action disposeAction;

        public EventHandlerWrapper(Action dispose)
        {
            disposeAction = dispose;
        }

        public void Dispose()
        {
            disposeAction.Invoke();
        }
    }
}
