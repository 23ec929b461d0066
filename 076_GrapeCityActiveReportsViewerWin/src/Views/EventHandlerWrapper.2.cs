/*
 * Wraps a caller-supplied action so that calling Dispose, for example at the end of a using block,
 * runs it.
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
