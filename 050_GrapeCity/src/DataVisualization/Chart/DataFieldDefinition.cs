/*
 * Wraps a data field with a format string and a display label, and uses the field's name as the
 * label when none is given. The bin variant narrows the wrapped field to IBinDataField. Its
 * builder overrides the creation hook so that a field without bin support produces null.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataFieldDefinition : IDataFieldDefinition
    {
        public IDataField _dataField { get; private set; }
        public string _format { get; private set; }
        public string _label { get; private set; }

        public _DataFieldDefinition(IDataField dataField, string format, string label)
        {
            this._dataField = dataField;
            this._format = format;
            if (label != null)
            {
                this._label = label;
            }
            else
            {
                // A null label requires a non-null dataField, because its name is read here.
                this._label = this._dataField._name;
            }
        }
        /// <summary>
        /// The label is ignored, so two definitions with the same format and equal fields match
        /// even when their labels differ; any _DataFieldDefinition subclass passes the type check.
        /// </summary>
        public bool equalsWith(IDataFieldDefinition definition)
        {
            if (this == definition)
            {
                return true;
            }
            if (!(definition is _DataFieldDefinition))
            {
                return false;
            }

            if (this._format != (definition as _DataFieldDefinition)._format)
            {
                return false;
            }

            // The other definition's field runs the comparison against this one's.
            return (definition as _DataFieldDefinition)._dataField.equalsWith(this._dataField);
        }
    }

    public class _BinDataFieldDefinition : _DataFieldDefinition, IBinDataFieldDefinition
    {
        public _BinDataFieldDefinition(IBinDataField dataField, string format, string label)
            : base(dataField, format, label)
        {
        }

        public IBinDataField binDataField()
        {
            return this._dataField as IBinDataField;
        }
    }

    public class _BinDataFieldDefinitionBuilder : _DataFieldDefinitionBuilder
    {
        public static readonly _BinDataFieldDefinitionBuilder _binDataFieldDefinitionBuilder = new _BinDataFieldDefinitionBuilder();
        /// <summary>
        /// Returns null for a non-bin field, so the build produces no definition instead of a plain
        /// one.
        /// </summary>
        override protected IDataFieldDefinition _createDataFieldDefinition(IDataField dataField, string format, string label)
        {
            if (dataField is IBinDataField)
            {
                return new _BinDataFieldDefinition(dataField as IBinDataField, format, label);
            }
            return null;
        }
    }
}
