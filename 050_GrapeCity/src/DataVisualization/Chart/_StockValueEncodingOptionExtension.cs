/*
 * Normalizes a plot's value encodings for stock charts: each untyped entry that carries JSON is
 * replaced by a stock encoding parsed from it, or dropped when the JSON fits no stock form.
 * Parsing chooses the form from the JSON shape of "field": a string gives a fields encoding, and
 * an object gives a stock field encoding.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StockValueEncodingOptionExtension
    {
        public static List<IValueEncodingOption> _fromEncodingOption(IPlotEncodingsOption plotEncodingsOption)
        {
            IValueEncodingOption valueEncodingOption;
            JsonElement? jsonElement;
            IValueEncodingOption result;

            List<IValueEncodingOption> list = plotEncodingsOption.values;
            // Walks backwards so that removing an entry never shifts the indices still to be
            // visited.
            for (int index = list.Count - 1; index >= 0; --index)
            {
                valueEncodingOption = list[index];
                // Entries that already have a type are kept as they are.
                if (valueEncodingOption.type != null)
                {
                    continue;
                }
                jsonElement = valueEncodingOption.option();
                // Entries without JSON are also kept unchanged.
                if (jsonElement == null)
                {
                    continue;
                }
                result = _stockValueEncodingOptionFromJson(valueEncodingOption.option());
                if (result == null)
                {
                    // No stock form matched, so the entry is removed rather than left untyped.
                    list.splice(index, 1);
                    continue;
                }
                list.set(index, result);
            }
            return list;
        }

        static IValueEncodingOption _stockValueEncodingOptionFromJson(JsonElement? json)
        {
            JsonElement jsonElement;
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }
            jsonElement = json.Value;
            // For example, {"field":"close"} takes this branch, and it is accepted only if the
            // parsed option exposes a non-null field.
            if (_JsonElementUtility._isObject(jsonElement)
                && _JsonElementUtility._hasProperty(jsonElement, "field")
                && _JsonElementUtility._isString(_JsonElementUtility._getProperty(jsonElement, "field")))
            {
                _FieldsValueEncodingOption fieldsValueEncodingOption = new _FieldsValueEncodingOption(jsonElement, false);
                if (fieldsValueEncodingOption.field != null)
                {
                    return fieldsValueEncodingOption;
                }
                return null;
            }
            if (_JsonElementUtility._isObject(jsonElement)
                && _JsonElementUtility._hasProperty(jsonElement, "field")
                && _JsonElementUtility._isObject(_JsonElementUtility._getProperty(jsonElement, "field")))
            {
                _StockFieldValueEncodingOption fieldValueEncodingOption = new _StockFieldValueEncodingOption(jsonElement, false);
                if (fieldValueEncodingOption.field != null)
                {
                    return fieldValueEncodingOption;
                }
                return null;
            }
            // Non-objects, objects lacking "field", and objects whose "field" is neither a string
            // nor an object give null.
            return null;
        }
    }
}
