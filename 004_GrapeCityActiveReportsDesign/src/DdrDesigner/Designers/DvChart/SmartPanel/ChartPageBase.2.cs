/*
 * Base for the chart smart panel pages. It keeps the chart designer and its report item and
 * exposes them to subclasses as ChartDesigner and Chart. It can also attach a vertical stack
 * layout manager to the page.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartPageBase : DesignerActionPage
    {
        public ChartPageBase(DvChartDesigner chartDesigner, bool stacking, string pageName)
            : base(chartDesigner.ReportItem.Site, pageName)
        {
            _chartDesigner = chartDesigner;
            _chart = chartDesigner.ReportItem;

            // Pages passing false build their own Stack container instead. The manager goes into
            // ComponentsToDispose so it is released along with the page.
            if (stacking)
            {
                StackLayoutManager stack = new StackLayoutManager(this, ServiceProvider);
                stack.Direction = StackLayoutDirection.Vertical;

                ComponentsToDispose.Add(stack);
            }
        }

        /// <summary>
        /// This two-argument form defaults stacking to true, as the title and ranges pages use.
        /// </summary>
        public ChartPageBase(DvChartDesigner chartDesigner, string pageName)
            : this(chartDesigner, true, pageName)
        {
        }

        protected Chart Chart => _chart;

        protected DvChartDesigner ChartDesigner => _chartDesigner;
    }
}
