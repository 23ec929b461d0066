/*
 * Applies or reads a chart template for the components selected in the report designer. Both
 * template methods get the designer host and selection service from the report's site, and map
 * each selected component to a chart designer. The mapping is direct for the chart itself; for a
 * plot, axis, plot area, header/footer or legend designer, it goes through that element's parent
 * chart. ApplyPlotTemplate sets the template on every chart it resolves, while CheckPlotTemplate
 * reports the template of the first one and falls back to Column. IsRelatedToDVChart is a plain
 * type test on a component.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using Definition = GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// Provides helper method for DC Helper.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DVHelper
    {
        /// <summary>
        /// Apply plot plate.
        /// </summary>
        /// <param name="reportDesigner">Instance of Designer.</param>
        /// <param name="type">Instance of DvChartDesigner ChartTemplateType.</param>
        public static void ApplyPlotTemplate(Designer reportDesigner, DvChartTemplateType type)
        {
            var host = ((IComponent)reportDesigner.Report).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            var selectionService = host?.GetService(typeof(ISelectionService)) as ISelectionService;
            // With no designer host or selection service, nothing is applied.
            if (selectionService == null)
                return;
            foreach (object component in selectionService.GetSelectedComponents())
            {
                // A selected chart resolves to its DvChartDesigner directly; any other component
                // yields null here and is resolved through its parent chart below.
                var chartDesinger = host.GetDesigner(component as IComponent) as DvChartDesigner;
                if (chartDesinger == null)
                {
                    Definition.Chart chart = null;
                    if (component is PlotDesigner plotDesigner)
                        chart = plotDesigner.Parent as Definition.Chart;
                    else if (component is AxisDesigner axisDesigner)
                        chart = axisDesigner.Parent as Definition.Chart;
                    else if (component is PlotAreaDesigner plotAreaDesigner)
                        chart = plotAreaDesigner.Parent as Definition.Chart;
                    else if (component is HeaderFooterDesigner headerFooterDesigner)
                        chart = headerFooterDesigner.Parent as Definition.Chart;
                    else if (component is LegendSeriesDesigner legendSeriesDesigner)
                        chart = legendSeriesDesigner.Parent as Definition.Chart;

                    // Selected components whose type is not in the list above leave the chart null
                    // and are skipped by the continue below.
                    if (chart != null)
                    {
                        chartDesinger = host.GetDesigner(chart) as DvChartDesigner;
                        // If the parent chart has no DvChartDesigner, the method stops at once,
                        // and later selected components are not processed.
                        if (chartDesinger == null)
                            return;
                    }
                }

                if (chartDesinger == null)
                    continue;

                // Each chart's template change is made inside its own ComponentUpdate on the
                // chart's report item, which is disposed right after SetTemplate.
                using (new ComponentUpdate(chartDesinger.ReportItem))
                {
                    chartDesinger.SetTemplate(type);
                }
            }
        }

        /// <summary>
        /// Check exist plot plate.
        /// </summary>
        /// <param name="reportDesigner">Instance of Designer.</param>
        /// <returns>Chart Template type.</returns>
        public static DvChartTemplateType CheckPlotTemplate(Designer reportDesigner)
        {
            var host = ((IComponent)reportDesigner.Report).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            var selectionService = host?.GetService(typeof(ISelectionService)) as ISelectionService;
            // Column is also the answer when no selection service can be reached.
            if (selectionService == null)
                return DvChartTemplateType.Column;

            foreach (object component in selectionService.GetSelectedComponents())
            {
                var chartDesinger = host.GetDesigner(component as IComponent) as DvChartDesigner;
                if (chartDesinger == null)
                {
                    Definition.Chart chart = null;
                    if (component is PlotDesigner plotDesigner)
                        chart = plotDesigner.Parent as Definition.Chart;
                    else if (component is AxisDesigner axisDesigner)
                        chart = axisDesigner.Parent as Definition.Chart;
                    else if (component is PlotAreaDesigner plotAreaDesigner)
                        chart = plotAreaDesigner.Parent as Definition.Chart;
                    else if (component is HeaderFooterDesigner headerFooterDesigner)
                        chart = headerFooterDesigner.Parent as Definition.Chart;
                    else if (component is LegendSeriesDesigner legendSeriesDesigner)
                        chart = legendSeriesDesigner.Parent as Definition.Chart;

                    // Unlike ApplyPlotTemplate, a parent chart without a DvChartDesigner does not
                    // end the search; the loop moves on to the next selected component.
                    if (chart != null)
                        chartDesinger = host.GetDesigner(chart) as DvChartDesigner;
                }

                if (chartDesinger != null)
                {
                    // The first resolved chart decides the result, so a selection holding charts
                    // with different templates reports only the one that comes first in selection
                    // order.
                    return TemplateManager.ResolveCurrentTemplateType(chartDesinger);
                }
            }

            // Column is returned when no selected component resolves to a chart designer,
            // including when the selection is empty.
            return DvChartTemplateType.Column;
        }

        /// <summary>
        /// Determines whether the specified component is related to dv chart.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <returns>
        /// 	<c>true</c> if the specified component is related to dv chart; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsRelatedToDVChart(IComponent component)
        {
            // The test accepts the chart definition and the plot, axis, plot area and
            // header/footer designers; LegendSeriesDesigner is not among the accepted types.
            if ((component is Definition.Chart) || (component is PlotDesigner) || (component is AxisDesigner) || (component is PlotAreaDesigner) || (component is HeaderFooterDesigner))
                return true;
            return false;
        }
    }
}
