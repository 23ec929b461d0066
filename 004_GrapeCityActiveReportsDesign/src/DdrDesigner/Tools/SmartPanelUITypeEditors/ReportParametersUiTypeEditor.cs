using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DesignSurface;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.XmlDesign;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.DesignSurface.Win.Forms;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Win.Internal.Forms;
using GrapeCity.ActiveReports.Design.Win.Serialization;
using GrapeCity.ActiveReports.Design.Win.Tools;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.XmlDesign.Rdlc;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
    /// <summary>
    /// Report-level parameters use ReportParams, while the sub-report editor uses the separate
    /// Parameters id; swapping them ties each property to the other's command.
    /// </summary>
    internal class ReportParametersUiTypeEditor : SmartPanelUiTypeEditor<GrapeCity.ActiveReports.PageReportModel.Report>
    {
        public ReportParametersUiTypeEditor() : base(DesignerCommandIds.ReportParams)
        {
        }
    }
}
