/*
 * Binds the smart-panel type editor for PageReportModel.Report to the ReportThemes command by
 * handing it to the base constructor, adding nothing further.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportThemesUiTypeEditor : SmartPanelUiTypeEditor<PageReportModel.Report>
    {
        public ReportThemesUiTypeEditor() : base(DataExplorerCommands.ReportThemes) { }
    }
}
