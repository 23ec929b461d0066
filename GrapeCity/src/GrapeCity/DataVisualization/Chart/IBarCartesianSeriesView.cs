/*
 * Bar series view that reports its bar index within a cluster as a double.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarCartesianSeriesView : ICartesianSeriesView
	{
		double _getBarIndexInCluster();
	}
}
