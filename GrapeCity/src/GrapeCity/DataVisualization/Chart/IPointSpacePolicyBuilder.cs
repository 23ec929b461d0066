/*
 * Builds the point space policy for a given plot view from a configuration plugin option; the
 * builder is found through IQueryInterface.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointSpacePolicyBuilder : IQueryInterface
	{
		IPointSpacePolicy _buildPointSpacePolicy(IPlotView plotView, GrapeCity.DataVisualization.Options.IConfigPluginOption option);
}
}
