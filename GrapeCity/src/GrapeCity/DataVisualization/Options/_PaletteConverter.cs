/*
 * Reads a color palette as a list of strings from either a JSON array or one comma-separated
 * string. Null and unsupported kinds of value give an empty list. An array with any item that is
 * neither a string nor null rejects the whole palette by returning null.
 */
using global::System.Collections;
using System.Collections.Generic;
using global::System.Text.Json;
using global::GrapeCity.DataVisualization.Chart;
using global::GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _PaletteConverter : JsonConverter<List<string>>
    {
        public _PaletteConverter(bool strictMode) : base(strictMode) { }

        public override List<string> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            List<string> value = null;
            if (_JsonElementUtility._isNull(json))
            {
                return new List<string>();
            }

            if (_JsonElementUtility._isArray(json))
            {
                value = new List<string>();
                foreach (var jsonItem in _JsonElementUtility._getAsArray(json))
                {
                    if (_JsonElementUtility._isNull(jsonItem))
                    {
                        // Null entries are kept, so positions in the list still match the array.
                        value.push(null);
                    }
                    else if (_JsonElementUtility._isString(jsonItem))
                    {
                        value.push(_JsonElementUtility._getAsString(jsonItem));
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else if (_JsonElementUtility._isString(json))
            {
                // For example "red,blue" gives two entries, "red" and "blue".
                value = _JsonElementUtility._getAsString(json).split(",");
            }
            else
            {
                return new List<string>();
            }

            return value;
        }
    }
}
