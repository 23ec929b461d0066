/*
 * Binds the smart-panel type editor for PageReportModel.Report to the ReportReferences command by
 * passing it to the base constructor, with nothing else added.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportReferencesUiTypeEditor : SmartPanelUiTypeEditor<PageReportModel.Report>
    {
        public ReportReferencesUiTypeEditor() : base(DataExplorerCommands.ReportReferences) { }
    }
}
