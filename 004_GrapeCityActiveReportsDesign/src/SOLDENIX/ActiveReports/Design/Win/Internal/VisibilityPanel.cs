/*
 * Shows the sparkline visibility page, made of a single VisibilityEditor2 bound to the designer's
 * report item.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class VisibilityPanel : SparklinePanelBase
    {
        public VisibilityPanel(SparklineChartDesigner designer) : base(designer, "Visibility_Panel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            // Adds the editor through the same Stack layout as the other pages, with layout
            // suspended while it is added.
            using(new LayoutSuspender(this, true))
                this.Controls.Add(Stack(new Control[]
                {
                    new VisibilityEditor2(ServiceProvider, this.Designer.ReportItem)
                }));
        }
    }
}
