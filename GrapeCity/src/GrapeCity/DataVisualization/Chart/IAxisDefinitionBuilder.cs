/*
 * Builds an axis definition from a coordinate system definition, a plot definition and an axis
 * option.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisDefinitionBuilder : IQueryInterface
	{
		IAxisDefinition _buildAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, IAxisOption axisOption);
	}
}
