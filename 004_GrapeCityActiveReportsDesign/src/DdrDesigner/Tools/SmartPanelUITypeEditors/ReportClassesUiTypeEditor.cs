using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.XmlDesign;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.DesignSurface.Win.Forms;
using GrapeCity.ActiveReports.Design.XmlDesign.Rdlc;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    /// <summary>
    /// Bound to the report model; the ReportClasses id passed to the base is its only difference
    /// from the sibling report editors.
    /// </summary>
    internal class ReportClassesUiTypeEditor : SmartPanelUiTypeEditor<GrapeCity.ActiveReports.PageReportModel.Report>
    {
        public ReportClassesUiTypeEditor() : base(DesignerCommandIds.ReportClasses)
        {
        }
    }
}
