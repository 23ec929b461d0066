/*
 * Property editor for a Report that, through the shared smart-panel base, runs
 * ReportDesignerCommands.ReportThemes on the report and leaves the property value as it was.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportThemesUiTypeEditor : SmartPanelUiTypeEditor<Report>
    {
        public ReportThemesUiTypeEditor()
            : base(ReportDesignerCommands.ReportThemes)
        { }
    }
}
