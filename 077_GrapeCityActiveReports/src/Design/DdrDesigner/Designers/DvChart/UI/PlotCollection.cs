/*
 * Builds the chart's plot list by wrapping each Plot definition in a PlotComponent, in order, with
 * all wrappers sharing one evaluator and chart.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;

    class PlotCollection : ItemCollection<IPlot>
    {
        /// <summary>
        /// ToList creates every wrapper at construction, so later changes to the source collection
        /// do not reach this list.
        /// </summary>
        public PlotCollection(IExpressionEvaluatorService evaluator, Collection<Plot> plots, Chart chart) : base(plots.Select(a => (IPlot)new PlotComponent(a, evaluator, chart)).ToList())
        {
        }
    }
}
