/*
 * Registers task providers and returns an int cookie, which later identifies the provider when
 * refreshing or unregistering it.
 */
#nullable disable
using GrapeCity.ActiveReports.Design.DdrDesigner.TaskList;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface ITaskListService
  {
    int RegisterTaskProvider(ITaskProvider taskProvider);

    void UnregisterTaskProvider(int providerCookie);

    void RefreshTasks(int providerCookie);

    bool IsSilentOutputMode
    {
      get;set;
    }
  }
}
