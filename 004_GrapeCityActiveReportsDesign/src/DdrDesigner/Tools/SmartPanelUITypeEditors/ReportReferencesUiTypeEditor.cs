/*
 * Ties the Report model to the ReportReferences designer command id given to the base constructor.
 * Everything else is inherited.
 */
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportReferencesUiTypeEditor : SmartPanelUiTypeEditor<GrapeCity.ActiveReports.PageReportModel.Report>
    {
        public ReportReferencesUiTypeEditor() : base(DesignerCommandIds.ReportReferences)
        {
        }
    }
}
