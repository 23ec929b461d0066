/*
 * Builds the chart's data output page, holding one element-name-and-output editor bound to the
 * chart report item. A stack layout manager arranges the page's children and is registered for
 * disposal with the page. Layout is suspended while they are added.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal class ChartDataOutputPage : ChartPageBase
    {
        public ChartDataOutputPage(ChartDesigner designer)
            : base(designer, "DataOutput_Panel")
        {
            using (SuspendLayoutTransaction.Create(this))
            {
                Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, designer.ReportItem, true, true));
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
            }
        }
    }
}
