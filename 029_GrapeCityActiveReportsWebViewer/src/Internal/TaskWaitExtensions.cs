/*
 * Waits on one task, or on any of several, and passes an AggregateException to the predicate.
 * Handle rethrows the exceptions the predicate rejects in a new AggregateException.
 */
using System;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal static class TaskWaitExtensions
	{
		public static void WaitAndHandle(this Task task, Func<Exception, bool> predicate)
		{
			Invoke(task.Wait, predicate);
		}

		public static void WaitAnyAndHandle(this Task[] tasks, Func<Exception, bool> predicate)
		{
			Invoke(() => Task.WaitAny(tasks), predicate);
		}

		private static void Invoke(Action action, Func<Exception, bool> predicate)
		{
			try
			{
				action();
			}
			catch (AggregateException aggregateException)
			{
				aggregateException.Handle(predicate);
			}
		}
	}
}
