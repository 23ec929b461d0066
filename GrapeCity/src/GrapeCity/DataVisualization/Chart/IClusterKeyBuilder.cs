/*
 * Builds a string cluster key from a bar plot view, a series data model and an axis mode.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IClusterKeyBuilder : IQueryInterface
	{
		string _buildClusterKey(IBarCartesianPlotView plot, ICartesianSeriesDataModel dataSeries, AxisMode axisMode);
	}
}
