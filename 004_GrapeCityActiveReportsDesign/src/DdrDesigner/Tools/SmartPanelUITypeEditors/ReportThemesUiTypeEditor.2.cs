/*
 * Smart-panel type editor for Report objects whose only setup is passing
 * ReportCommands.ReportThemes to the base constructor.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportThemesUiTypeEditor : SmartPanelUiTypeEditor<Report>
    {
        public ReportThemesUiTypeEditor() : base(ReportCommands.ReportThemes) { }
    }
}
