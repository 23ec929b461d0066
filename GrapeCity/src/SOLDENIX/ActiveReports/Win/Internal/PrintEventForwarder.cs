/*
 * Relays progress and abort events from print controllers that implement IDelegateSource to the
 * two handlers given at construction. Attach and Detach add and remove the relay methods on a
 * controller, and SyncEvents copies one controller's progress subscribers onto another. Dispose
 * clears the stored handlers, after which relayed events are dropped.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class PrintEventForwarder : IDisposable
	{
		private bool _isDisposed;

		private PrintAbortedEventHandler PrintAborted { get; set; }
		private PrintProgressEventHandler PrintProgress { get; set; }

		public PrintEventForwarder(PrintProgressEventHandler onProgress, PrintAbortedEventHandler onAbort)
		{
			PrintProgress = onProgress;
			PrintAborted = onAbort;
		}

		/// <summary>
		/// Controllers that do not implement IDelegateSource are ignored. Calling Attach twice on
		/// the same controller subscribes twice, so each event is then relayed twice.
		/// </summary>
		public void Attach(PrintController printController)
		{
			if (!(printController is IDelegateSource))
			{
				return;
			}

			((IDelegateSource)printController).PrintingProgress += OnPrintProgress;
			((IDelegateSource)printController).PrintAborted += OnPrintAborted;
		}

		/// <summary>
		/// Pair this with Attach on the same controller. Removing handlers that were never added
		/// has no effect.
		/// </summary>
		public void Detach(PrintController printController)
		{
			if (!(printController is IDelegateSource))
			{
				return;
			}

			((IDelegateSource)printController).PrintingProgress -= OnPrintProgress;
			((IDelegateSource)printController).PrintAborted -= OnPrintAborted;
		}

		/// <summary>
		/// Adds the progress subscribers of controller to beginPrintController, so progress it
		/// raises also reaches them. Each delegate from GetDelegates must be a
		/// PrintProgressEventHandler, or the foreach cast throws.
		/// </summary>
		public void SyncEvents(PrintController controller, PrintController beginPrintController)
		{
			if (controller == null || beginPrintController == null) return;

			foreach (PrintProgressEventHandler printProgress in GetEventSubscribers(controller))
			{
				if (beginPrintController is IDelegateSource)
				{
					((IDelegateSource)beginPrintController).PrintingProgress += printProgress;
				}
			}
		}

		private static IEnumerable<Delegate> GetEventSubscribers(PrintController controller)
		{
			if (!(controller is IDelegateSource))
			{
				return new Delegate[0];
			}
			return ((IDelegateSource)controller).GetDelegates();
		}

		private void OnPrintAborted(object sender, EventArgs e)
		{
			if (PrintAborted != null)
				PrintAborted(sender, e);
		}

		private void OnPrintProgress(object sender, PrintProgressEventArgs e)
		{
			if (PrintProgress != null)
				PrintProgress(sender, e);
		}

		/// <summary>
		/// Only clears the handlers and does not detach. Controllers that are still attached keep
		/// calling OnPrintProgress and OnPrintAborted, which then do nothing.
		/// </summary>
		public void Dispose()
		{
			if (_isDisposed) return;
			_isDisposed = true;

			PrintProgress = null;
			PrintAborted = null;
		}
	}
}
