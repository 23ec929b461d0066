/*
 * Action that opens another report in the same viewer.
 */
namespace GrapeCity.Viewer.Common.Model.Interactivity
{
    public class DrillthroughAction : IAction
    {
        public DrillthroughAction(ReportModelBase targetReport)
        {
            this.TargetReport = targetReport;
        }

        public ReportModelBase TargetReport { get; private set; }
    }
}
