/*
 * Binds the smart-panel type editor for PageReportModel.Report to the ReportImages command through
 * the base constructor and adds no behavior of its own.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportImagesUiTypeEditor : SmartPanelUiTypeEditor<PageReportModel.Report>
    {
        public ReportImagesUiTypeEditor() : base(DataExplorerCommands.ReportImages) { }
    }
}
