/*
 * Pairs a detail encoding definition with a key value. A string key for a date field is turned
 * into a date when the object is built, so later readers and comparisons see the parsed date and
 * not the raw text.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    using _fieldDefinition = ISingleDataFieldDetailEncodingDefinition;
    using _dataValueType = GrapeCity.DataVisualization.Options.DataValueType;

    public class _DetailValue : IDetailValue
    {
        private readonly _fieldDefinition _fieldDefinition_;

        private readonly _dataValueType _key_;

        public _DetailValue(ISingleDataFieldDetailEncodingDefinition definition, DataValueType key)
        {
            _fieldDefinition_ = definition;
            // The key is normalized once here and stored. When the key is a string, _parse reads
            // the definition's data field definition.
            this._key_ = _parse(definition, key);
        }

        public _fieldDefinition _definition()
        {
            return _fieldDefinition_;
        }

        public _dataValueType _key()
        {
            return _key_;
        }

        /// <summary>
        /// A string key is converted only when the field is an IDateDataField that has a date
        /// parser and the parse gives a date. In every other case, including a failed parse, the
        /// key comes back unchanged.
        /// </summary>
        private _dataValueType _parse(_fieldDefinition d, _dataValueType k)
        {
            if (_DataValueTypeExtension._isString(k) && d._dataFieldDefinition._dataField is IDateDataField)
            {
                var dp = ((d._dataFieldDefinition._dataField as IDateDataField)._dateParser());
                if (dp != null)
                {
                    Date date = dp._parseDate(_DataValueTypeExtension._toString(k));
                    if (date != null)
                    {
                        return _DataValueTypeExtension._toDataValueType(date);
                    }
                }
            }
            return k;
        }
    }

}
