/*
 * Reads a line style setting into an ILineStyleOption. JSON null or false gives null. True gives a
 * default style. An object is deserialized into a _LineStyleOption.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _LineStyleOptionConverter : _BaseOptionConverter<ILineStyleOption>
    {
        public _LineStyleOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override ILineStyleOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return null;
            if (_JsonElementUtility._isBoolean(json))
            {
                bool enabled = _JsonElementUtility._getAsBoolean(json);
                if (!enabled)
                    return null;
                JsonElement? mustache = null;
                // The default built for true has no stroke and a stroke width of 1.
                return new _LineStyleOption(mustache, settings.strictMode == true)
                {
                    stroke = null,
                    strokeWidth = 1
                };
            }
            if (_JsonElementUtility._isObject(json))
                return OptionSerializer.deserialize<_LineStyleOption>(new _LineStyleOption(), json, settings);
            // Numbers, strings and arrays fall through to null without a call to _processError.
            return null;
        }
    }
}
