/*
 * Turns a bin setting from JSON into an IBinOption. Null or false gives null, true gives a default
 * _BinOption with an empty steps list, and an object is deserialized into a new _BinOption. Any
 * other kind of JSON is reported as UnexpectedValue and yields null.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Text.Json;
    
#nullable enable
    /** @public */
    public class _BinOptionConverter : _BaseOptionConverter<IBinOption>
    {
        public _BinOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override IBinOption? fromJson(JsonElement json, JsonSerializerSettings settings) {
            if (_JsonElementUtility._isNull(json)) {
                return null;
            }

            if (_JsonElementUtility._isBoolean(json))
            {
                var enabled = _JsonElementUtility._getAsBoolean(json);

                if (!enabled)
                {
                    return null;
                }

                var steps = new List<double>();
                JsonElement? defOption = null;

                // Strict mode for the new option is on only when settings.strictMode is set and
                // not false, so an unset setting counts as off.
                return new _BinOption(defOption, (settings.strictMode != null && settings.strictMode != false) ? true : false) { steps = steps };
            }

            if (_JsonElementUtility._isObject(json))
            {
                JsonElement? defOption = null;

                // Unlike the boolean path, the seed here is always built with strict mode off, and
                // OptionSerializer fills it from json.
                return OptionSerializer.deserialize(new _BinOption(defOption, false), json, settings);
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
#nullable restore
}
