/*
 * Public contract for starting asynchronous work and switching to the main thread with
 * cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public interface ITaskFactory
	{
		void RunAsync(Func<Task> action);
		Task SwitchToMainThreadAsync(CancellationToken cancellationToken);
	}
}
