/*
 * Smart-panel type editor for Report objects whose only setup is passing
 * ReportCommands.ReportParams to the base constructor.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportParametersUiTypeEditor : SmartPanelUiTypeEditor<Report>
    {
        public ReportParametersUiTypeEditor() : base(ReportCommands.ReportParams) { }
    }
}
