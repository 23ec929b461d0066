/*
 * Generic builder that turns a plot definition and a category encoding option into a category
 * encoding definition of the constrained type parameter.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICategoryEncodingDefinitionBuilder<TCategoryEncodingDefinition>
		where TCategoryEncodingDefinition : ICategoryEncodingDefinition
	{
		TCategoryEncodingDefinition _buildCategoryEncodingDefinition(IPlotDefinition plotDefinition, ICategoryEncodingOption option);
	}
}
