/*
 * Report-level editor whose only behavior is handing the report-parameters designer command to its
 * smart-panel base class.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportParametersUiTypeEditor : SmartPanelUiTypeEditor<Report>
    {
        public ReportParametersUiTypeEditor() : base(ReportDesignerCommands.ReportParams)
        {
        }
    }
}
