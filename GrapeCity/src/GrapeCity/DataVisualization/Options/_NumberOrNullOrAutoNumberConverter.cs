/*
 * Reads a number that may be left to automatic choice. JSON null, "auto" or "Auto" give null, and
 * a JSON number gives its double value.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    /** @ignore */
    public class _NumberOrNullOrAutoNumberConverter : JsonConverter<double?>
    {
        public _NumberOrNullOrAutoNumberConverter(bool strictMode) : base(strictMode)
        {
        }

        public override double? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            // Only these two spellings count, so "AUTO" is reported below as UnexpectedValue.
            if (_JsonElementUtility._isNull(json) || (_JsonElementUtility._isString(json) && (_JsonElementUtility._getAsString(json) == "auto" || _JsonElementUtility._getAsString(json) == "Auto")))
            {
                return null;
            }
            else if (_JsonElementUtility._isNumber(json))
            {
                return _JsonElementUtility._getAsDouble(json);
            }
            // Booleans, objects, arrays and other strings are reported, then treated like auto.
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
