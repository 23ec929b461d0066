/*
 * Registers task providers and returns an int cookie that later identifies the provider for
 * refreshing or unregistering it; also exposes a settable silent output flag.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.TaskList;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface ITaskListService
    {
        int RegisterTaskProvider(ITaskProvider provider);
        void UnregisterTaskProvider(int providerCookie);
        void RefreshTasks(int providerCookie);
        bool IsSilentOutputMode { get; set; }
    }
}
