/*
 * Turns a field reference such as "Sales:0.00" into a typed field definition for a chart encoding.
 * _buildDataFieldDefinition splits the text on ':', looks up the first part in the schema's field
 * dictionary and rebuilds a format from the remaining parts. It then passes the field, format and
 * label to _createDataFieldDefinition. That method picks a definition class by field type, and
 * subclasses override it to accept only some types. Any empty input, unknown field or unsupported
 * type yields null instead of an exception.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataFieldDefinitionBuilder : IDataFieldDefinitionBuilder
    {
        #region builder
        /// <summary>
        /// Shared instance with no state, so every caller can use it.
        /// </summary>
        public static readonly _DataFieldDefinitionBuilder _dataFieldDefinitionBuilder = new _DataFieldDefinitionBuilder();

        /// <summary>
        /// Type tests run in this order and the first match wins, so a field that implements more
        /// than one interface gets the earliest class listed. Boolean, string and null fields share
        /// the plain _DataFieldDefinition, and any other field type returns null.
        /// </summary>
        protected virtual IDataFieldDefinition _createDataFieldDefinition(IDataField dataField, string format, string label)
        {
            return
                dataField is IBooleanDataField ? new _DataFieldDefinition(dataField, format, label) :
                dataField is IDateDataField ? new _DateDataFieldDefinition(dataField as IDateDataField, format, label) :
                dataField is INumberDataField ? new _NumberDataFieldDefinition(dataField as INumberDataField, format, label) :
                dataField is IStringDataField ? new _DataFieldDefinition(dataField, format, label) :
                dataField is IBinDataField ? new _BinDataFieldDefinition(dataField as IBinDataField, format, label) :
                dataField is INullDataField ? new _DataFieldDefinition(dataField, format, label) :
                (IDataFieldDefinition)null;
        }
        #endregion

        #region build
        private IDataField _getDataField(IDataSchema dataSchema, string fieldName)
        {
            string name;
            // The name is trimmed and normalized before the lookup, so the key must match the
            // schema's stored form.
            name = _EscapedCharacterStringUtility._normalize(_EscapedCharacterStringUtility._trim(fieldName));
            return DictionaryExtension.get<string, IDataField>(dataSchema._fields, name);
        }

        private string _getFormat(List<string> parts, double count)
        {
            // For "Sales" there is one part and the format is null. For "Date:HH:mm" there are
            // three parts, and parts 1..2 are joined back into "HH:mm", so colons inside a format
            // survive the split.
            return count == 2 ? (ArrayExtension.get<string>(parts, 1)) : (count < 2 ? null : (ArrayExtension.join<string>(ArrayExtension.slice<string>(parts, 1), ":")));
        }

        public IDataFieldDefinition _buildDataFieldDefinition(string fieldWithFormat, IDataSchema dataSchema, string label)
        {
            List<string> parts;
            double count;
            IDataField dataField;
            string format;
            // A null or empty reference yields no definition.
            if (_NativeExtension._isNullOrEmptyString(fieldWithFormat)) return null;
            parts = _EscapedCharacterStringUtility._split(fieldWithFormat, ":");
            count = parts.Count;
            if (count < 1) return null;
            dataField = this._getDataField(dataSchema, ArrayExtension.get<string>(parts, 0));
            // A name that is not in the schema gives null, and the caller must skip it.
            if (dataField == null) return null;
            format = this._getFormat(parts, count);
            return _createDataFieldDefinition(dataField, format, label);
        }
        #endregion
    }
}
