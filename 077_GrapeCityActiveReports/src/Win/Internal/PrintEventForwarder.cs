/*
 * Relays print progress and abort notifications from a ReportPrintController to the two handlers
 * passed to the constructor. Attach and Detach subscribe and unsubscribe its own forwarding
 * methods. SyncEvents copies existing progress subscribers onto a replacement controller. Dispose
 * only drops the stored handlers, so Detach must still be called to unhook from a controller.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Printing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class PrintEventForwarder : IDisposable
	{
		public PrintEventForwarder(PrintProgressEventHandler printProgress, PrintAbortedEventHandler printAborted)
		{
			PrintProgress = printProgress;
			PrintAborted = printAborted;
		}

		public void Attach(PrintController printController)
		{
			// Any other controller type is ignored silently. Calling Attach twice subscribes
			// twice, so each event is forwarded twice until Detach runs as many times.
			if (printController is not ReportPrintController printControllerWrapper)
				return;

			printControllerWrapper.PrintingProgress += OnPrintProgress;
			printControllerWrapper.PrintAborted += OnPrintAborted;
		}

		public void Detach(PrintController printController)
		{
			if (printController is not ReportPrintController printControllerWrapper)
				return;

			printControllerWrapper.PrintingProgress -= OnPrintProgress;
			printControllerWrapper.PrintAborted -= OnPrintAborted;
		}

		public void SyncEvents(PrintController printController, PrintController replacement)
		{
			if (printController == null || replacement == null)
				return;

			var list = GetEventSubscribers(printController);
			// Every returned delegate is cast to PrintProgressEventHandler and added to
			// PrintingProgress, so abort subscribers are not copied. Nothing is copied unless both
			// controllers are ReportPrintController instances.
			foreach (PrintProgressEventHandler eventListener in list)
			{
				if (replacement is ReportPrintController printControllerWrapper)
					printControllerWrapper.PrintingProgress += eventListener;
			}
		}

		private static IEnumerable<Delegate> GetEventSubscribers(PrintController targetPrintController)
		{
			if (targetPrintController is not ReportPrintController printerControllerWrapper)
				return Array.Empty<Delegate>();

			return printerControllerWrapper.GetDelegates();
		}

		private void OnPrintAborted(object sender, EventArgs e)
		{
			PrintAborted?.Invoke(sender, e);
		}

		private void OnPrintProgress(object sender, PrintProgressEventArgs e)
		{
			PrintProgress?.Invoke(sender, e);
		}

		public void Dispose()
		{
			if (_isDisposed)
				return;

			// Once the handlers are null, the null-conditional Invoke in the forwarding methods
			// turns any later events into no-ops.
			PrintProgress = null;
			PrintAborted = null;

			_isDisposed = true;
		}

		private PrintAbortedEventHandler PrintAborted { get; set; }
		private PrintProgressEventHandler PrintProgress { get; set; }

		private bool _isDisposed = false;
	}
}
