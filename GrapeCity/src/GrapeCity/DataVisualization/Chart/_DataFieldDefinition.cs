/*
 * Pairs a data field with a display format and a label, falling back to the field's name for the
 * label. Two definitions are treated as equal when their format and field match.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataFieldDefinition : IDataFieldDefinition
    {
        public _DataFieldDefinition(IDataField dataField, string format, string label)
        {
            _dataField = dataField;
            _format = format;
            // When label is null, dataField must be non-null, because its name is read here.
            _label = label ?? _dataField._name;
        }

        public IDataField _dataField { get; private set; }

        public string _format { get; private set; }

        public string _label { get; private set; }

        public bool equalsWith(IDataFieldDefinition definition)
        {
            if (((Object)this) == definition)
            {
                return true;
            }
            if (!(definition is _DataFieldDefinition))
            {
                return false;
            }
            if (_format != ((_DataFieldDefinition)definition)._format)
            {
                return false;
            }
            // The label is left out of the comparison.
            return ((_DataFieldDefinition)definition)._dataField.equalsWith(_dataField);
        }
    }
}
