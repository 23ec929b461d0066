/*
 * Reads the legend range setting into a list of ILegendRangeOption. JSON null gives a null list.
 * An array gives one deserialized _LegendRangeOption per element. Any other single value is
 * treated as a one-element array, so callers always get a list unless the input was null.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _LegendRangeOptionsOrNullConverter : JsonConverter<List<ILegendRangeOption>>
    {
        public _LegendRangeOptionsOrNullConverter(bool strictMode) : base(strictMode)
        {
        }
        public override List<ILegendRangeOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return null;
            if (_JsonElementUtility._isArray(json))
            {
                var jsons = _JsonElementUtility._getAsArray(json);
                var result = new List<ILegendRangeOption>();
                foreach (var valueJson in jsons)
                {
                    // A null element ends the loop instead of being skipped, so every element
                    // after it is dropped. For example, [a, null, b] yields a list holding only a.
                    if (_JsonElementUtility._isNull(valueJson))
                        break;
                    var value = OptionSerializer.deserialize<_LegendRangeOption>(new _LegendRangeOption(), valueJson, settings);
                    result.push(value);
                }
                return result;
            }
            // A lone value, such as one object, is wrapped so it goes through the same per-element
            // deserialization and returns a one-item list.
            var jsons1 = new List<JsonElement>
            {
                json
            };
            var result1 = new List<ILegendRangeOption>();
            foreach (var valueJson in jsons1)
            {
                if (_JsonElementUtility._isNull(valueJson))
                    break;
                var value = OptionSerializer.deserialize<_LegendRangeOption>(new _LegendRangeOption(), valueJson, settings);
                result1.push(value);
            }
            return result1;
        }
    }
}
