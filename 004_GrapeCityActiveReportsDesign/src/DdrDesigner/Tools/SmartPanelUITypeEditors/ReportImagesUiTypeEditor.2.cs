/*
 * Smart-panel type editor for Report objects whose only setup is passing
 * ReportCommands.ReportImages to the base constructor.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportImagesUiTypeEditor : SmartPanelUiTypeEditor<Report>
    {
        public ReportImagesUiTypeEditor() : base(ReportCommands.ReportImages) { }
    }
}
