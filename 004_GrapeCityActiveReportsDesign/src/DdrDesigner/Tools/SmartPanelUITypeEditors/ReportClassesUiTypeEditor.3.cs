/*
 * Binds the smart-panel type editor for PageReportModel.Report to the ReportClasses command by
 * handing it to the base constructor, with no further members.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportClassesUiTypeEditor : SmartPanelUiTypeEditor<PageReportModel.Report>
    {
        public ReportClassesUiTypeEditor() : base(DataExplorerCommands.ReportClasses) { }
    }
}
