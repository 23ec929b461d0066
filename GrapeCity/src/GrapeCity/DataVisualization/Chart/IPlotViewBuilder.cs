/*
 * Creates an IPlotView from a plot definition, the plot-list layout view it sits in, and the
 * plot's data model.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotViewBuilder
	{
		IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData);
	}
}
