/*
 * Measures a view against a suggested size with a render and returns the resulting size.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRectangleViewMetrics
	{
		IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize);
	}
}
