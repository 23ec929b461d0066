/*
 * Turns a JSON animation setting into an animation option. Null or false yields no option, and
 * true yields a default option. An object is deserialized onto a fresh option, and any other kind
 * of value is reported as an unexpected-value error, with null returned.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _AnimationOptionConverter : _BaseOptionConverter<IAnimationOption>
    {
        public _AnimationOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override IAnimationOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }

            if (_JsonElementUtility._isBoolean(json))
            {
                if (_JsonElementUtility._getAsBoolean(json))
                {
                    // Strict mode is on here only when the settings hold an explicit true; a
                    // missing or false value leaves it off.
                    return new _AnimationOption(null, settings.strictMode.HasValue && settings.strictMode != false);
                }
                else
                {
                    return null;
                }
            }

            if (_JsonElementUtility._isObject(json))
            {
                return OptionSerializer.deserialize(new _AnimationOption(null, false), json, settings);
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
