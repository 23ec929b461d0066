/*
 * Pairs the Subreport model type with the general Parameters designer command id, while the
 * report-level parameters editor uses ReportParams. It has no members beyond its constructor, so
 * its behavior comes from the smart panel base.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    internal class SubreportParametersUiTypeEditor : SmartPanelUiTypeEditor<GrapeCity.ActiveReports.PageReportModel.Subreport>
    {
        /// <summary>
        /// Create editor
        /// </summary>
        public SubreportParametersUiTypeEditor() : base(DesignerCommandIds.Parameters)
        {
        }
    }
}
