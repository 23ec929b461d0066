/*
 * Represents a legend definition driven by one data field, together with its aggregate and an
 * optional sort definition. The field's label is passed to the base as the legend title.
 * equalsWith decides equality from the aggregate, the presence and equality of the sort, and the
 * field definitions only. Legend type and other state held by the base are not consulted.
 */
using GrapeCity.DataVisualization.Options;
using System;
namespace GrapeCity.DataVisualization.Chart;

public class _SingleDataFieldLegendEncodingDefinition : _LegendEncodingDefinition
{
    private readonly IDataFieldDefinition fieldDefinition;

    private readonly ISortDefinition sortDefinition;

    private readonly global::GrapeCity.DataVisualization.Options.Aggregate aggregate;

    public _SingleDataFieldLegendEncodingDefinition(IPlotDefinition plotDefinition, LegendType legendType, string legendVisualType, IDataFieldDefinition fieldDefinition, global::GrapeCity.DataVisualization.Options.Aggregate aggregate, ISortDefinition sortDefinition, ILegendDataModelBuilder legendDataModelBuilder)
        : base(plotDefinition, legendType, legendVisualType, fieldDefinition._label, legendDataModelBuilder, w.skm.a(fieldDefinition))
    {
        // A null field definition is rejected with an AssertError carrying UnexpectedNullValue.
        if (fieldDefinition == null)
        {
            throw new AssertError(ErrorCode.UnexpectedNullValue, Array.Empty<object>());
        }

        this.aggregate = aggregate;
        this.fieldDefinition = fieldDefinition;
        this.sortDefinition = sortDefinition;
    }

    public global::GrapeCity.DataVisualization.Options.Aggregate _aggregate()
    {
        return aggregate;
    }

    public IDataFieldDefinition _fieldDefinition()
    {
        return fieldDefinition;
    }

    public ISortDefinition _sortDefinition()
    {
        return sortDefinition;
    }

    public override bool equalsWith(ILegendDefinition definition)
    {
        if ((object)this == definition)
        {
            return true;
        }

        // Only instances of this class or its subclasses can compare equal; any other legend
        // definition returns false.
        _SingleDataFieldLegendEncodingDefinition other = definition as _SingleDataFieldLegendEncodingDefinition;
        if (other == null)
        {
            return false;
        }

        if ((object)this == other)
        {
            return true;
        }

        if (_aggregate() != other._aggregate())
        {
            return false;
        }

        // Exactly one side having a sort makes them unequal. When both are null, the comparison
        // moves on to the field.
        if ((_sortDefinition() == null) != (other._sortDefinition() == null))
        {
            return false;
        }

        if (_sortDefinition() != null && !_sortDefinition().equalsWith(other._sortDefinition()))
        {
            return false;
        }

        // The field comparison decides the result once aggregate and sort agree.
        return _fieldDefinition().equalsWith(other._fieldDefinition());
    }
}
