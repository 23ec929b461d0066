/*
 * A category encoding for Sankey charts defined by a from field and a to field, plus a Sankey
 * grouping definition that exposes the same two field slots.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyCategoryEncodingDefinition : ICategoryEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
    {
        IDataFieldDefinition _fromFieldDefinition
        {
            get;
        }
        IDataFieldDefinition _toFieldDefinition
        {
            get;
        }
        ISankeyGroupingDefinition _sankeyGroupingDefinition
        {
            get;
        }
    }
}
