/*
 * Hosts a single visibility editor for the sparkline's report item, wrapped by the base class's
 * Stack helper and added while this page's layout is suspended.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Sparkline
{
    internal class ChartVisibilityPage : ChartPageBase
    {
        public ChartVisibilityPage(SparklineChartDesigner designer) : base(designer, "Visibility_Panel")
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            using (new SuspendLayoutTransaction(this, true))
            {
                // The editor is bound to the report item itself rather than to one of its
                // properties.
                Controls.Add(Stack(new Control[]
                {
                    new VisibilityEditor(ServiceProvider, Designer.ReportItem) 
                }));
            }
        }
    }
}
