/*
 * Turns a JSON value for a legend gradient into an ILegendGradientOption. A bare boolean builds
 * the option directly. An object or a JSON null goes through OptionSerializer.deserialize into a
 * fresh _LegendGradientOption. Any other kind is passed to _processError as an unexpected value,
 * and the method returns null.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;
using static GrapeCity.DataVisualization.Chart._JsonElementUtility;

namespace GrapeCity.DataVisualization.Options
{
    public class _LegendGradientOptionConverter : _BaseOptionConverter<ILegendGradientOption>
    {
        public _LegendGradientOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override ILegendGradientOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isBoolean(json))
            {
                bool enabled = _JsonElementUtility._getAsBoolean(json);
                JsonElement? mustache = null;
                // The mustache argument is null and the strict flag comes from the settings.
                // Because enabled is set afterwards by the initializer, both true and false
                // produce an option object rather than null.
                return new _LegendGradientOption(mustache, settings.strictMode == true)
                {
                    enabled = enabled
                };
            }
            if (_JsonElementUtility._isObject(json) || _JsonElementUtility._isNull(json))
                return OptionSerializer.deserialize<_LegendGradientOption>(new _LegendGradientOption(), json, settings);
            this._processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
