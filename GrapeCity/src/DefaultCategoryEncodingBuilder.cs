/*
 * Wraps the base Cartesian category encoding builder and passes its definition through only when
 * it has exactly one hierarchical grouping level; otherwise it returns null.
 */
using GrapeCity.DataVisualization.Chart;

/** @ignore */
internal class DefaultCategoryEncodingBuilder : _CartesianCategoryEncodingDefinitionBuilder
{
    public static readonly DefaultCategoryEncodingBuilder Instance = new DefaultCategoryEncodingBuilder();

    public override ICartesianCategoryEncodingDefinition _buildCategoryEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.ICategoryEncodingOption option)
    {
        var definition = base._buildCategoryEncodingDefinition(plotDefinition, option);

        if (definition == null)
        {
            return null;
        }

        // Multi-level groupings are rejected here even when the base builder accepted them.
        if (definition._hierarchicalGroupingDefinitions.Count != 1)
        {
            return null;
        }

        return definition;
    }
}
