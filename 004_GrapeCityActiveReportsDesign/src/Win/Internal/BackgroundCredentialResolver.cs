using System;
using System.Threading;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Same one-at-a-time pattern as the field grabber, used for credential checks.
	/// </summary>
	internal class BackgroundCredentialResolver : IDisposable
	{
		internal static bool AllowBackgroundThread = true;

		private BackgroundTaskBase _currentAsyncTask;
		private bool _isDisposed;

		/// <summary>
		/// Creates a new running thread
		/// </summary>
		public void ResolveCredentials(BackgroundTaskBase afi)
		{
			// When false, the check runs synchronously on the caller and is not tracked, so Reset
			// has nothing to abort.
			if (AllowBackgroundThread == false)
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
			_currentAsyncTask = afi;
			ThreadPool.QueueUserWorkItem(PropagateCulture(afi.ThreadProc));
		}

		/// <summary>
		/// Unlike the field grabber, no culture is captured, so the work runs under the pool
		/// thread's own culture.
		/// </summary>
		private static WaitCallback PropagateCulture(Action action)
		{
			return x =>	action();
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
			if (_currentAsyncTask != null)
			{
				_currentAsyncTask.Abort();
				_currentAsyncTask = null;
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
					// Only the tracked task is disposed; earlier tasks were aborted when replaced
					// but not disposed here.
					if (_currentAsyncTask != null)
					{
						BackgroundTaskBase task = _currentAsyncTask;
						ShutdownThread();
						((IDisposable)task).Dispose();
						_currentAsyncTask = null;
					}
					_isDisposed = true;
				}
			}
		}

		#endregion

		~BackgroundCredentialResolver()
		{
			Dispose(false);
			GC.SuppressFinalize(this);
		}
	}
}
