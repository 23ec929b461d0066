/*
 * Binds the smart-panel type editor for PageReportModel.Report to the ReportSlicers command
 * through the base constructor and declares no other members here.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportSlicersUiTypeEditor : SmartPanelUiTypeEditor<PageReportModel.Report>
    {
        public ReportSlicersUiTypeEditor() : base(DataExplorerCommands.ReportSlicers) { }
    }
}
