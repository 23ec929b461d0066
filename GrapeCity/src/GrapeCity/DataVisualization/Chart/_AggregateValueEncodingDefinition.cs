/*
 * Describes a value encoding bound to one data field with an optional aggregate, on top of the
 * plot, null-exclusion and sort settings kept by the base class. Its identifier is the data
 * field's name and its label comes from the field definition. Equality first defers to the base
 * comparison, then requires an IAggregateValueEncodingDefinition with an equal field definition
 * and the same aggregate.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart;

public class _AggregateValueEncodingDefinition : _ValueEncodingDefinition, IAggregateValueEncodingDefinition
{
    private readonly IDataFieldDefinition _dataFieldDefinitionM;
    /// <summary>
    /// Null when no aggregate was given; equalsWith compares it with ==, so a null aggregate
    /// matches only another null.
    /// </summary>
    private readonly Aggregate? _aggregateM;

    public _AggregateValueEncodingDefinition(
        IPlotDefinition plotDefinition, 
        IDataFieldDefinition fieldDefinition, 
        ISortDefinition sortDefinition, 
        bool excludeNulls,
        Aggregate? aggregate)
        : base(plotDefinition, excludeNulls, sortDefinition)
    {
        _dataFieldDefinitionM = fieldDefinition;
        _aggregateM = aggregate;
    }

    public IDataFieldDefinition _getDataFieldDefinition()
    {
        return _dataFieldDefinitionM;
    }

    public Aggregate? _getAggregate()
    {
        return _aggregateM;
    }

    public override string _getIdentifier()
    {
        return _dataFieldDefinitionM._dataField._name;
    }

    public override string _getLabel()
    {
        return _dataFieldDefinitionM._label;
    }

    public override bool equalsWith(IEncodingDefinition definition)
    {
        if (this == definition)
        {
            return true;
        }

        if (!base.equalsWith(definition))
        {
            return false;
        }

        if (definition is not IAggregateValueEncodingDefinition aggregateValueEncodingDefinition)
            return false;

        return _getDataFieldDefinition().equalsWith(aggregateValueEncodingDefinition._getDataFieldDefinition()) &&
               _getAggregate() == aggregateValueEncodingDefinition._getAggregate();
    }
}
