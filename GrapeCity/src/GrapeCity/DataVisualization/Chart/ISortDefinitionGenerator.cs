/*
 * Builds a sort definition from a sort option, a data schema and a base field, with an optional
 * aggregate that defaults to null.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISortDefinitionGenerator
    {
        ISortDefinition _buildSortDefinition(ISortEncodingOption sortOption, IDataSchema dataSchema, string baseField, Aggregate? baseAggregate = null);
    }
}
