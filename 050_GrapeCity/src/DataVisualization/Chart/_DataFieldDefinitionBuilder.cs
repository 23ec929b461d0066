/*
 * Turns a "field:format" string into a data field definition: the text is split on ":", the first
 * part is looked up in the schema, and any remaining parts become the format.
 * _buildDataFieldDefinition runs this parsing and lookup, then calls the virtual
 * _createDataFieldDefinition to pick a definition class by the field's interface type. Subclasses
 * override only that creation step to accept fewer field kinds. A shared instance is exposed as a
 * static field.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataFieldDefinitionBuilder : IDataFieldDefinitionBuilder
    {
        public static readonly _DataFieldDefinitionBuilder _dataFieldDefinitionBuilder = new _DataFieldDefinitionBuilder();

        protected virtual IDataFieldDefinition _createDataFieldDefinition(IDataField dataField, string format, string label)
        {
            // The first matching interface wins. Boolean, string and null fields fall through to
            // the plain _DataFieldDefinition at the end, while a field matching none of the
            // checked interfaces returns null.
            if (dataField is IBooleanDataField)
            {
            }
            else if (dataField is IDateDataField)
            {
                return new _DateDataFieldDefinition((dataField as IDateDataField), format, label);
            }
            else if (dataField is INumberDataField)
            {
                return new _NumberDataFieldDefinition((dataField as INumberDataField), format, label);
            }
            else if (dataField is IStringDataField)
            {
            }
            else if (dataField is IBinDataField)
            {
                return new _BinDataFieldDefinition((dataField as IBinDataField), format, label);
            }
            else if (dataField is INullDataField)
            {
            }
            else
            {
                return null;
            }
            return new _DataFieldDefinition(dataField, format, label);
        }

        private IDataField _getDataField(IDataSchema dataSchema, string field)
        {
            // The field name goes through the escaping utility's _trim and then _normalize, so the
            // key matches how schema field names are stored.
            string key = _EscapedCharacterStringUtility._normalize(_EscapedCharacterStringUtility._trim(field));
            return dataSchema._fields.get(key);
        }

        private string _getFormat(List<string> list, double listLength)
        {
            // Examples: "amount" splits into 1 part and gives a null format; "amount:n2" gives 2
            // parts and format "n2"; "date:HH:mm" gives 3 parts, which are rejoined as "HH:mm".
            if (listLength < 2.0)
            {
                return null;
            }
            else if (listLength == 2.0)
            {
                return list.get(1);
            }
            else
            {
                return list.slice(1).join(":");
            }
        }

        public IDataFieldDefinition _buildDataFieldDefinition(string fieldWithFormat, IDataSchema dataSchema, string label)
        {
            if (_NativeExtension._isNullOrEmptyString(fieldWithFormat))
            {
                return null;
            }

            List<string> list = _EscapedCharacterStringUtility._split(fieldWithFormat, ":");
            double listLength = list.Count;
            // Null, empty, unsplittable text or a field missing from the schema all yield null
            // rather than throwing.
            if (listLength < 1.0)
            {
                return null;
            }

            IDataField dataField = this._getDataField(dataSchema, list.get(0));
            if (dataField == null)
            {
                return null;
            }

            string format = this._getFormat(list, listLength);
            return _createDataFieldDefinition(dataField, format, label);
        }
    }
}
