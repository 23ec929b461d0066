/*
 * Smart-panel type editor for Report objects whose only setup is passing
 * ReportCommands.ReportSlicers to the base constructor.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportSlicersUiTypeEditor : SmartPanelUiTypeEditor<Report>
    {
        public ReportSlicersUiTypeEditor() : base(ReportCommands.ReportSlicers) { }
    }
}
