using System;
using System.Threading;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// <para>
	/// Runs work on a WinForms' BackgroundWorker with the following additions:
	/// <list type="number">
	/// <item>
	/// Cancellation is graceful: the actual cancellation of the worker only happens after a grace period.
	/// That what actual `workItem` delegate should do is responsibility of consumer of this class.
	/// </item>
	/// <item>The class is IDisposable and applies the disposing pattern when necessary</item>
	/// </list>
	/// </para>
	/// </summary>
	internal class ReportLoader : IDisposable
	{
		private System.ComponentModel.BackgroundWorker _worker;

		private System.Threading.Timer _gracePeriodTimer;
		private bool _pendingCancellation;

		private int _gracePeriod;
		private Action _gracefulShutdown;

		public void LoadAsync(Action work, Action<bool> finishedCallback, Action<Exception> exceptionHandler,
			int gracePeriodMs)
		{
			LoadAsync(work, finishedCallback, exceptionHandler, gracePeriodMs, () => { });
		}

		public void LoadAsync(Action work, Action<bool> finishedCallback, Action<Exception> exceptionHandler,
			int gracePeriodMs, Action gracefulShutDown)
		{
			if (work == null)
				throw new ArgumentNullException(nameof(work));
			if (finishedCallback == null)
				throw new ArgumentNullException(nameof(finishedCallback));
			if (gracefulShutDown == null)
				throw new ArgumentNullException(nameof(gracefulShutDown));
			if (exceptionHandler == null)
				throw new ArgumentNullException(nameof(exceptionHandler));
			// The grace period becomes the timer's due time, so it must be at least 1 ms.
			if (gracePeriodMs < 1)
				throw new ArgumentException(@"gracePeriod must be >= 1 ms");

			_gracePeriod = gracePeriodMs;
			_gracefulShutdown = gracefulShutDown;
			// Clearing the flag lets a new load run its work and be cancelled again, whatever an
			// earlier load left behind.
			_pendingCancellation = false;
			DoAsync(work, finishedCallback, exceptionHandler);
		}

		private void DoAsync(Action work, Action<bool> finishedCallback, Action<Exception> exceptionHandler)
		{
			// Each load gets a new worker. _worker refers only to the latest one, while every
			// worker's handlers stay registered until Dispose.
			var worker = new System.ComponentModel.BackgroundWorker
			{
				WorkerSupportsCancellation = true
			};

			var runCallback = new System.ComponentModel.RunWorkerCompletedEventHandler(
				(_, e) =>
				{
					// Completions that arrive after Dispose are dropped, so no callback runs.
					if (_disposed) return;

					if (e.Error != null)
					{
						exceptionHandler(e.Error);
					}
					else
					{
						// The argument is true whenever cancellation was requested, even if the
						// work ran to the end.
						finishedCallback(_pendingCancellation);
					}

					// This is cleared after completion so a later CancelAsync does not throw.
					_pendingCancellation = false;
				});

			worker.RunWorkerCompleted += runCallback;
			_disposablesCollection.Add(() => worker.RunWorkerCompleted -= runCallback);

			var doCallback = new System.ComponentModel.DoWorkEventHandler(
				(_, __) =>
				{
					// If cancellation came before the worker thread started, the work is skipped,
					// but completion still fires.
					if (_pendingCancellation) return;
					work();
				});

			worker.DoWork += doCallback;
			_disposablesCollection.Add(() => worker.DoWork -= doCallback);

			_worker = worker;

			_worker.RunWorkerAsync();
		}

		/// <summary>
		/// Actual cancellation (in particular calling `worker.CancelAsync()`) would only be called 
		/// when grace period is ended
		/// </summary>
		public void CancelAsync()
		{
			// Only one cancellation is allowed per load. A second call throws until the load
			// completes or a new one starts.
			if (_pendingCancellation)
				throw new InvalidOperationException(@"work already pending cancellation");

			_pendingCancellation = true;

			// graceful shutdown would be responsibility of `work` delegate
			// any additional stuff consumer can deem necessary during grace period
			_gracefulShutdown();

			// The timer fires once after the grace period, because a period of -1 disables
			// repeats. BackgroundWorker.CancelAsync only sets CancellationPending, so the work
			// must check that flag itself.
			_gracePeriodTimer =
				new Timer(_ =>
				{
					if (_pendingCancellation && _worker != null)
						_worker.CancelAsync();
					if (_gracePeriodTimer == null) return;
					_gracePeriodTimer.Dispose();
					_gracePeriodTimer = null;
				}, null, _gracePeriod, -1);
		}

		public bool PendingCancellation => _pendingCancellation;

		public void Dispose()
		{
			// This is set first so a completion racing with disposal is ignored.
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

			// This unhooks the handlers of every worker this instance created.
			_disposablesCollection.Dispose();
		}
		private readonly GrapeCity.Viewer.Common.DisposablesCollection _disposablesCollection = new GrapeCity.Viewer.Common.DisposablesCollection();
		private bool _disposed;
	}        
}
