using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	/// <summary>
	/// Represents the plot area component.
	/// </summary>
	class PlotAreaComponent : IPlotArea
	{
		private IItemCollection<IAxis> _axes;

		/// <summary>
		/// Initializes a new instance of the <see cref="PlotAreaComponent"/> class.
		/// </summary>
		/// <param name="chart">The chart.</param>
		/// <param name="chartPlotArea">The chart plot area.</param>
		/// <param name="expressionEvaluatorService">The expression evaluator.</param>
		public PlotAreaComponent(Chart chart, PlotArea chartPlotArea, IExpressionEvaluatorService expressionEvaluatorService)
		{

			// Style is a design-time wrapper that evaluates the plot area's style expressions with
			// the given evaluator.
			Style = new DesignStyle(chartPlotArea.Style, expressionEvaluatorService);
			// One axis wrapper is made per definition axis, in the same order, and the list is
			// fixed once built.
			_axes = new AxisCollection(chart, chartPlotArea.Axes, expressionEvaluatorService);
		}

		/// <summary>
		/// Gets the axes.
		/// </summary>
		/// <value>
		/// The axes.
		/// </value>
		public IItemCollection<IAxis> Axes => _axes;
		/// <summary>
		/// Gets the style.
		/// </summary>
		/// <value>
		/// The style.
		/// </value>
		public IStyle Style { get; }
	}
}
