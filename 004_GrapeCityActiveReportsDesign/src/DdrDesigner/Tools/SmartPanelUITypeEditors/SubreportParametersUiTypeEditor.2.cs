/*
 * Smart-panel type editor for Subreport items that passes the general ReportCommands.Parameters
 * command, not ReportParams, to its base.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class SubreportParametersUiTypeEditor : SmartPanelUiTypeEditor<Subreport>
    {
        public SubreportParametersUiTypeEditor() : base(ReportCommands.Parameters) { }
    }
}
