/*
 * Report-level editor whose only behavior is handing the report-images designer command to its
 * smart-panel base.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportImagesUiTypeEditor : SmartPanelUiTypeEditor<Report>
    {
        public ReportImagesUiTypeEditor() : base(ReportDesignerCommands.ReportImages)
        {
        }
    }
}
