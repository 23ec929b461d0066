/*
 * Holds a value encoding bound to one data field with an optional aggregate. The field's name is
 * used as the identifier, and the field definition's label is used as the display label. Equality
 * is checked in stages: reference identity first, then the base comparison, then the other
 * definition must be an aggregate value encoding with an equal field definition and the same
 * aggregate.
 */
using GrapeCity.DataVisualization.Options;
using System;
namespace GrapeCity.DataVisualization.Chart;

public class _AggregateValueEncodingDefinition : _ValueEncodingDefinition, IAggregateValueEncodingDefinition, IValueEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
{
    private readonly IDataFieldDefinition fieldDefinition;

    private readonly global::GrapeCity.DataVisualization.Options.Aggregate? aggregate;

    public _AggregateValueEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition fieldDefinition, ISortDefinition sortDefinition, bool excludeNulls, global::GrapeCity.DataVisualization.Options.Aggregate? aggregate)
        : base(plotDefinition, excludeNulls, sortDefinition)
    {
        this.fieldDefinition = fieldDefinition;
        this.aggregate = aggregate;
    }

    public IDataFieldDefinition _getDataFieldDefinition()
    {
        return fieldDefinition;
    }

    public global::GrapeCity.DataVisualization.Options.Aggregate? _getAggregate()
    {
        return aggregate;
    }

    public override string _getIdentifier()
    {
        // Two definitions over the same field but with different aggregates share this identifier,
        // so only equalsWith tells them apart.
        return fieldDefinition._dataField._name;
    }

    public override string _getLabel()
    {
        return fieldDefinition._label;
    }

    public override bool equalsWith(IEncodingDefinition definition)
    {
        if ((object)this == definition)
        {
            return true;
        }

        // The base check runs first, so a mismatch in the shared value-encoding state rejects the
        // comparison before the field is looked at.
        if (!base.equalsWith(definition))
        {
            return false;
        }

        IAggregateValueEncodingDefinition aggregateValueEncodingDefinition = definition as IAggregateValueEncodingDefinition;
        if (aggregateValueEncodingDefinition == null)
        {
            return false;
        }

        if (!_getDataFieldDefinition().equalsWith(aggregateValueEncodingDefinition._getDataFieldDefinition()))
        {
            return false;
        }

        // Nullable enum equality means two missing aggregates match, while a missing aggregate
        // never matches a set one.
        return _getAggregate() == aggregateValueEncodingDefinition._getAggregate();
    }
}
