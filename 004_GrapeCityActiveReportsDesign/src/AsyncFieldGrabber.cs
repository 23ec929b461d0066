/*
 * Runs one field-gathering AsyncTask at a time on the thread pool and aborts the previous task
 * when a new one starts or Reset is called. The background thread uses the culture and UI culture
 * of the requesting thread. _currentAsyncFieldInfo holds the running task: StartThread sets it,
 * ShutdownThread aborts and clears it, and Dispose also disposes it. When AllowBackgroundThread is
 * false, the task runs on the caller's thread and is never stored.
 */
using System;
using System.Threading;
using GrapeCity.ActiveReports.Design.ReportExplorer;

namespace GrapeCity.ActiveReports.Design
{
	internal class AsyncFieldGrabber : IDisposable
	{
		/// <summary>
		/// Internal flag for testing purposes to disable AsyncFieldGrabber thread
		/// </summary>
		internal static bool AllowBackgroundThread = true;

		private AsyncTask _currentAsyncFieldInfo;
		private bool _isDisposed;

		public void GrabFields(AsyncTask afi)
		{
			if (!AllowBackgroundThread)
			{
				afi.ThreadProc();
				return;
			}

			ShutdownThread();

			StartThread(afi);
		}

		private void StartThread(AsyncTask afi)
		{
			_currentAsyncFieldInfo = afi;
			ThreadPool.QueueUserWorkItem(PropagateCulture(afi.ThreadProc));
		}

		private static WaitCallback PropagateCulture(Action action)
		{
			// These are captured on the calling thread when the callback is built, not when it
			// runs. The pool thread therefore formats and localizes like the requester.
			var currentCulture = Thread.CurrentThread.CurrentCulture;
			var currentUiCulture = Thread.CurrentThread.CurrentUICulture;

			return x =>
			{
				var oldCulture = Thread.CurrentThread.CurrentCulture;
				var oldUiCulture = Thread.CurrentThread.CurrentUICulture;
				Thread.CurrentThread.CurrentCulture = currentCulture;
				Thread.CurrentThread.CurrentUICulture = currentUiCulture;

				action();

				// The pool thread's earlier cultures are restored so that later work items on the
				// reused thread are unaffected. If action throws, these lines are not reached.
				Thread.CurrentThread.CurrentCulture = oldCulture;
				Thread.CurrentThread.CurrentUICulture = oldUiCulture;
			};
		}

		public void Reset()
		{
			ShutdownThread();
		}

		private void ShutdownThread()
		{
			if (_currentAsyncFieldInfo == null) return;

			_currentAsyncFieldInfo.Abort();
			_currentAsyncFieldInfo = null;
		}

		#region IDisposable members
		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && !_isDisposed)
			{
				var currentTask = _currentAsyncFieldInfo;
				if (currentTask != null)
				{
					ShutdownThread();

					// release shared data
					((IDisposable)currentTask).Dispose();
					_currentAsyncFieldInfo = null;
				}

				_isDisposed = true;
			}
		}

		~AsyncFieldGrabber()
		{
			Dispose(false);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
