/*
 * Bridges report actions from the viewer model to the viewer's Action event. Each action becomes
 * an ActionEventArgs with page number -1, and the subscribers' Cancel flag is returned.
 * Drillthrough always returns false.
 */
using GrapeCity.Viewer.Common.Model.Interactivity;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    public partial class Viewer
    {
        private sealed class DocumentActionHandler : IActionHandler
        {
            private readonly Viewer _viewer;
            public DocumentActionHandler(Viewer viewer)
            {
                _viewer = viewer;
            }

            public bool ProcessAction(IAction action)
            {
                var args = new ActionEventArgs(action);
                _viewer.OnAction(_viewer, args);
                return args.Cancel;
            }
            public bool Drillthrough(DrillthroughAction action) => false;
        }
    }
}
