/*
 * Reads a list of names from JSON given in several shapes. An array gives one entry per item, a
 * single string is split on commas, and null stays null. Any other lone value is treated as a
 * one-item array. Each array item goes through _StringConverter with the same strict mode, so
 * every item is checked the same way.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
    /** @ignore */
    public class _NameArrayOptionConverter: JsonConverter<List<string>>
    {
        public _NameArrayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override List<string> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            List<string> value = default;
            if (_JsonElementUtility._isArray(json))
            {
                var array = _JsonElementUtility._getAsArray(json);
                value = _fromOptionArray(array, settings);
            }
            else if (_JsonElementUtility._isString(json))
            {
                // A string such as "a,b,c" gives ["a","b","c"]. No trimming is applied here, so in
                // "a, b" the space stays at the start of " b".
                return _JsonElementUtility._getAsString(json).split(",");
            }
            else if (_JsonElementUtility._isNull(json))
            {
                return null;
            }
            else
            {
                // Wrapping the lone value lets _StringConverter decide whether a value such as a
                // number or a boolean is acceptable as a name.
                List<JsonElement> singleElementArray = new List<JsonElement> { json };
                value = _fromOptionArray(singleElementArray, settings);
            }

            return value;
        }

        List<string> _fromOptionArray(List<JsonElement> jsonArray, JsonSerializerSettings settings)
        {
            var array = new List<string>();
            foreach (var json in jsonArray)
            {
                // Whatever the converter returns, null included, is pushed, so the result has one
                // entry per input item.
                var item = new _StringConverter(_strictMode).fromJson(json, settings);
                array.push(item);
            }
            return array;
        }
    }
}
