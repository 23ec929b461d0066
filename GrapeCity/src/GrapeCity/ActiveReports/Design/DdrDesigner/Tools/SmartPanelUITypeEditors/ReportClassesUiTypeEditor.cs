/*
 * Report-level editor whose only behavior is handing the report-classes designer command to its
 * smart-panel base.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportClassesUiTypeEditor : SmartPanelUiTypeEditor<Report>
    {
        public ReportClassesUiTypeEditor() : base(ReportDesignerCommands.ReportClasses)
        {
        }
    }
}
