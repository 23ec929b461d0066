/*
 * Turns one plot option, within a plot-list layout and a build context, into an IPlotDefinition;
 * builders are found through IQueryInterface.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotDefinitionBuilder : IQueryInterface
	{
		IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context);
	}
}
