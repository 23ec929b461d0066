/*
 * Shows the chart's element name and output settings in one editor, stacked by a layout manager.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartDataOutputPage : ChartPageBase
    {
        public ChartDataOutputPage(ChartDesigner designer): base(designer, nameof(ChartDataSmartPanel.DataOutput_Panel))
        {
            using (SuspendLayoutTransaction.Create(this))
            {
                Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, designer.ReportItem, true, true));
                // The layout manager is added to ComponentsToDispose, so it is released together
                // with the page.
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider)); 
            }
        }
    }
}
