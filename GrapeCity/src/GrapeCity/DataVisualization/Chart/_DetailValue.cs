/*
 * Stores a detail-encoding definition with a key value, turning string keys into dates when the
 * definition's data field is a date field. The conversion runs once in the constructor, so _key
 * returns the already converted value.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DetailValue : IDetailValue
    {
        readonly ISingleDataFieldDetailEncodingDefinition _definitionField;
        readonly GrapeCity.DataVisualization.Options.DataValueType _keyField;

        public _DetailValue(ISingleDataFieldDetailEncodingDefinition definition, GrapeCity.DataVisualization.Options.DataValueType key)
        {
            this._definitionField = definition;
            this._keyField = this.__transferTime(definition, key);
        }

        public ISingleDataFieldDetailEncodingDefinition _definition()
        {
            return this._definitionField;
        }

        public GrapeCity.DataVisualization.Options.DataValueType _key()
        {
            return this._keyField;
        }

        /// <summary>
        /// A string value is parsed with the date field's parser and replaced by the resulting
        /// date. For example, a string key on a date field whose parser returns a date becomes that
        /// date value. Non-string values, non-date fields, a missing parser or a null parse result
        /// leave the value unchanged.
        /// </summary>
        private GrapeCity.DataVisualization.Options.DataValueType __transferTime(ISingleDataFieldDetailEncodingDefinition definition, GrapeCity.DataVisualization.Options.DataValueType value)
        {
            IDateStringParser dateParser;
            Date date;
            // The definition and its data field definition are dereferenced without checks, so
            // both must be non-null.
            IDataField dataField = definition._dataFieldDefinition._dataField;
         
            if (_DataValueTypeExtension._isString(value))
            {
                if (dataField is IDateDataField)
                {
                    dateParser = (dataField as IDateDataField)._dateParser();
                    if (dateParser != null)
                    {
                        date = dateParser._parseDate(_DataValueTypeExtension._toString(value));
                        if (date != null)
                        {
                            return _DataValueTypeExtension._toDataValueType(date);
                        }
                    }
                }
            }

            return value;
        }
    }
}
