/*
 * Puts the threading abstraction on top of the Visual Studio ThreadHelper, reporting whether the
 * caller is on the main thread, switching to it, or throwing when off it.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Threading
{
    using Microsoft.VisualStudio.Shell;
    using System.Threading;
    using System.Threading.Tasks;

    internal sealed class VsThreadingContext : Core.Abstractions.IThreadingContext
    {
        public bool IsOnMainThread => ThreadHelper.CheckAccess();

        public async Task SwitchToMainThreadAsync(CancellationToken ct = default)
        {
            // Resumes on the main thread, or ends with cancellation when ct is cancelled first.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync(ct);
        }

        public void AssertOnMainThread()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
        }
    }
}
