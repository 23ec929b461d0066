/*
 * Lets code check for, assert, or asynchronously switch to the main thread, with optional
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions
{
    public interface IThreadingContext
    {
        bool IsOnMainThread { get; }

        Task SwitchToMainThreadAsync(CancellationToken ct = default);

        void AssertOnMainThread();
    }
}
