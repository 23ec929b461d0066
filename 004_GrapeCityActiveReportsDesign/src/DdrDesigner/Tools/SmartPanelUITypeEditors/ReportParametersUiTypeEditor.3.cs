/*
 * Binds the smart-panel type editor for PageReportModel.Report to the ReportParams command through
 * the base constructor, adding no other members or logic.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportParametersUiTypeEditor : SmartPanelUiTypeEditor<PageReportModel.Report>
    {
        public ReportParametersUiTypeEditor() : base(DataExplorerCommands.ReportParams) { }
    }
}
