/*
 * Binds the smart-panel type editor for PageReportModel.Subreport to the Parameters command, not
 * ReportParams, through the base constructor, with no other members.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class SubreportParametersUiTypeEditor : SmartPanelUiTypeEditor<PageReportModel.Subreport>
    {
        public SubreportParametersUiTypeEditor() : base(DataExplorerCommands.Parameters) { }
    }
}
