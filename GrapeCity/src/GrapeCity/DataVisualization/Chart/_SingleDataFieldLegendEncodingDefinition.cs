/*
 * Holds a legend definition tied to one data field, with a non-nullable aggregate and an optional
 * sort definition, and passes the field's label and format to the base class. equalsWith treats
 * two definitions as equal when they are the same reference. Otherwise the other must also be a
 * _SingleDataFieldLegendEncodingDefinition with the same aggregate, matching sort definitions and
 * an equal field definition.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart;

public class _SingleDataFieldLegendEncodingDefinition : _LegendEncodingDefinition
{
    private readonly IDataFieldDefinition _dataFieldDefinitionM;
    private readonly ISortDefinition _sortDefinitionM;
    private readonly Aggregate _aggregateM;

    public _SingleDataFieldLegendEncodingDefinition(
        IPlotDefinition plotDefinition,
        LegendType legendType,
        string legendVisualType,
        IDataFieldDefinition fieldDefinition,
        Aggregate aggregate,
        ISortDefinition sortDefinition,
        ILegendDataModelBuilder legendDataModelBuilder)
        : base(plotDefinition, legendType, legendVisualType, fieldDefinition._label, legendDataModelBuilder,
            fieldDefinition._format)
    {
        if (fieldDefinition == null)
            throw new AssertError(ErrorCode.UnexpectedNullValue);

        _aggregateM = aggregate;
        _dataFieldDefinitionM = fieldDefinition;
        _sortDefinitionM = sortDefinition;
    }

    public Aggregate _aggregate()
    {
        return _aggregateM;
    }

    public IDataFieldDefinition _fieldDefinition()
    {
        return _dataFieldDefinitionM;
    }

    public ISortDefinition _sortDefinition()
    {
        return _sortDefinitionM;
    }

    public override bool equalsWith(ILegendDefinition definition)
    {
        if (this == definition)
        {
            return true;
        }

        // Only members declared in this class are compared; constructor arguments handed to the
        // base, such as legendType and the legend data model builder, are not checked.
        if (!(definition is _SingleDataFieldLegendEncodingDefinition definition1))
        {
            return false;
        }

        if (_aggregate() != definition1._aggregate())
            return false;
        
        // Sort definitions match when both are null, or when both are present and equalsWith
        // reports them equal; one null and one present is a mismatch.
        if (_sortDefinition() == null && definition1._sortDefinition() != null)
            return false;

        if (_sortDefinition() != null && definition1?._sortDefinition() == null)
            return false;
        
        if (_sortDefinition() != null && !_sortDefinition().equalsWith(definition1._sortDefinition()))
            return false;
        
        return _fieldDefinition().equalsWith(definition1._fieldDefinition());
    }
}
