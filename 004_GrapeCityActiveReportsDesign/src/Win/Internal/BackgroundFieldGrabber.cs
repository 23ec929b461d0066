using System;
using System.Threading;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Runs one background field lookup at a time; starting a new lookup first aborts the one still
	/// tracked.
	/// </summary>
	internal class BackgroundFieldGrabber : IDisposable
	{
		/// <summary>
		/// When false, the lookup runs synchronously on the calling thread and is not tracked, so
		/// Reset and Dispose do not affect it.
		/// </summary>
		internal static bool AllowBackgroundThread = true;

		private BackgroundTaskBase _currentAsyncFieldInfo;
		private bool _isDisposed;

		/// <summary>
		/// Creates a new running thread
		/// </summary>
		public void GrabFields(BackgroundTaskBase afi)
		{
			if (!AllowBackgroundThread)
			{
				afi.ThreadProc();
			}
			else
			{
				//make sure any existing thread is shutdown.
				ShutdownThread();

				//create a new task using this afi info
				StartThread(afi);
			}
		}

		/// <summary>
		/// Does the actual starting of the thread.
		/// </summary>
		private void StartThread(BackgroundTaskBase afi)
		{
			_currentAsyncFieldInfo = afi;
			ThreadPool.QueueUserWorkItem(PropagateCulture(afi.ThreadProc));
		}

		/// <summary>
		/// Pool threads do not take the caller's culture, so it is captured here, on the calling
		/// thread, and applied inside the work item.
		/// </summary>
		private static WaitCallback PropagateCulture(Action action)
		{
			var originalCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
			var originalUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			return x =>	{
					var oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
					var oldUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

					System.Threading.Thread.CurrentThread.CurrentCulture = originalCulture;
					System.Threading.Thread.CurrentThread.CurrentUICulture = originalUiCulture;
					// If the action throws, the pool thread keeps the captured culture because the
					// restore below is skipped.
					action();
					System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture;
					System.Threading.Thread.CurrentThread.CurrentUICulture = oldUiCulture;
				};
		}

		/// <summary>
		/// Resets the currently running thread.
		/// </summary>
		public void Reset()
		{
			//make sure any existing thread is shutdown.
			ShutdownThread();
		}

		/// <summary>
		/// Shuts down the current running thread.
		/// </summary>
		private void ShutdownThread()
		{
			// Abort is the only stop signal; the queued work item itself cannot be removed from
			// the pool.
			if (_currentAsyncFieldInfo != null)
			{
				_currentAsyncFieldInfo.Abort();
				_currentAsyncFieldInfo = null;
			}
		}
		#region IDisposable Members

		/// <summary>
		/// Shuts down the thread.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!_isDisposed)
				{
					// Only the task still tracked is disposed; a task already replaced or reset
					// was aborted but not disposed here.
					var currentTask = _currentAsyncFieldInfo;
					if (currentTask != null)
					{
						ShutdownThread();
						((IDisposable)currentTask).Dispose();
						_currentAsyncFieldInfo = null;
					}
					_isDisposed = true;
				}
			}
		}

		#endregion

		/// <summary>
		/// Nothing is released from the finalizer, because Dispose(false) does nothing.
		/// </summary>
		~BackgroundFieldGrabber()
		{
			Dispose(false);
			GC.SuppressFinalize(this);
		}
	}
}
