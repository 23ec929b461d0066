/*
 * Ties the Report model to the ReportParams designer command id given to the base constructor.
 * Everything else is inherited.
 */
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class ReportParametersUiTypeEditor : SmartPanelUiTypeEditor<GrapeCity.ActiveReports.PageReportModel.Report>
    {
        /// <summary>
        /// Report-level parameters use ReportParams, while the subreport editor uses the separate
        /// Parameters id.
        /// </summary>
        public ReportParametersUiTypeEditor() : base(DesignerCommandIds.ReportParams)
        {
        }
    }
}
