/*
 * A grouping definition keyed by a from data field and a to data field.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyGroupingDefinition : IGroupingDefinition, IEquatable<IGroupingDefinition>, IQueryInterface
    {
        IDataFieldDefinition _fromFieldDefinition { get; }

        IDataFieldDefinition _toFieldDefinition { get; }
    }
}
