/*
 * Builds the plot area's design-time view: a DesignStyle over the plot area's style and an
 * AxisCollection wrapping each of its axes. Both are created once in the constructor with the same
 * evaluator, and the properties return them unchanged.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using PlotArea = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotArea;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
    internal class PlotAreaComponent : IPlotArea
	{
        private IItemCollection<IAxis> _axes;

        public PlotAreaComponent(Chart chart, PlotArea plotArea, IExpressionEvaluatorService evaluator)
        {
            Style = new DesignStyle(plotArea.Style, evaluator);
            // The whole chart is passed on so that each AxisComponent is built with the chart as
            // well as its own axis.
            _axes = new AxisCollection(chart, plotArea.Axes, evaluator);
        }

        public IItemCollection<IAxis> Axes => _axes;

        public IStyle Style { get; }
		
	}
}
