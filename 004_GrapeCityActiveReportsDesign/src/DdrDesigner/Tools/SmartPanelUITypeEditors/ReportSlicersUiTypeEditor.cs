using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.XmlDesign;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.DesignSurface.Win.Forms;
using GrapeCity.ActiveReports.Design.XmlDesign.Rdlc;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    /// <summary>
    /// Differs from the other report editors only by the ReportSlicers command id passed to the
    /// base.
    /// </summary>
    internal class ReportSlicersUiTypeEditor : SmartPanelUiTypeEditor<GrapeCity.ActiveReports.PageReportModel.Report>
    {
        public ReportSlicersUiTypeEditor() : base(DesignerCommandIds.ReportSlicers)
        {
        }
    }
}
