/*
 * Turns a JSON value into a legend gradient option. A boolean is shorthand that builds an option
 * with only enabled set. An object or null is deserialized onto a new _LegendGradientOption. Any
 * other kind is reported through _processError as UnexpectedValue and yields null.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _LegendGradientOptionConverter : _BaseOptionConverter<ILegendGradientOption>
    {
        public _LegendGradientOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override ILegendGradientOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            switch (json)
            {
                case var _ when _JsonElementUtility._isBoolean(json):
                    // Strict mode is passed on only when settings.strictMode is exactly true; a
                    // null setting counts as false.
                    return new _LegendGradientOption(default, settings.strictMode != null && settings.strictMode != false) {enabled = _JsonElementUtility._getAsBoolean(json)};
                case var _ when _JsonElementUtility._isObject(json):
                case var _ when _JsonElementUtility._isNull(json):
                    return OptionSerializer.deserialize(new _LegendGradientOption(default), json, settings);
            }

            _processError(json, ErrorCode.UnexpectedValue);

            return null;
        }
    }
}
