/*
 * Creates the point visibility policy for a given plot view; the builder is found through
 * IQueryInterface.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointVisibilityPolicyBuilder : IQueryInterface
	{
		IPointVisibilityPolicy _buildPointVisibilityPolicy(IPlotView plotView);
	}
}
