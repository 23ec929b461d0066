/*
 * Parses a border radius into a horizontal and a vertical value. A string is split on '/' to give
 * either one value for both axes or one value per axis. A number sets both axes, and an object is
 * deserialized into a fresh _BorderRadiusOption. Each per-axis value comes from
 * _BorderRadiusOptionExtension's _parseString or _parseNumber. Null gives null, and anything else
 * is reported as UnexpectedValue.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Text.Json;
    
#nullable enable
    /** @hidden */
    public class _BorderRadiusOptionConverter : _BaseOptionConverter<IBorderRadiusOption>
    {
        public _BorderRadiusOptionConverter(bool strictMode) : base(strictMode) {
        }

        public override IBorderRadiusOption? fromJson(JsonElement json, JsonSerializerSettings settings) {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }

            if (_JsonElementUtility._isString(json))
            {
                // For example, "10/20" gives two parts, so the horizontal value is parsed from
                // "10" and the vertical from "20", while "10" gives one part that is used for
                // both. Any other count leaves the string unhandled, and it falls through to the
                // error at the end.
                var parts = _JsonElementUtility._getAsString(json).split("/", 2);

                if (parts.Count == 1)
                {
                    var part = parts.@get(0);
                    JsonElement? defOption = null;

                    // Each axis gets its own _parseString call, so the two values are separate
                    // results and not one shared object.
                    return new _BorderRadiusOption(defOption, (settings.strictMode != null && settings.strictMode != false) ? true : false)
                    {
                        horizontalRadius = _BorderRadiusOptionExtension._parseString(part, settings),
                        verticalRadius = _BorderRadiusOptionExtension._parseString(part, settings),
                    };
                }
                else if (parts.Count == 2)
                {
                    JsonElement? defOption = null;

                    return new _BorderRadiusOption(defOption, (settings.strictMode != null && settings.strictMode != false) ? true : false)
                    {
                        horizontalRadius = _BorderRadiusOptionExtension._parseString(parts.@get(0), settings),
                        verticalRadius = _BorderRadiusOptionExtension._parseString(parts.@get(1), settings),
                    };
                }
            }

            if (_JsonElementUtility._isNumber(json))
            {
                // A number such as 5 is read as a double and parsed once per axis, so both radii
                // get the same value.
                var r = _JsonElementUtility._getAsDouble(json);
                JsonElement? defOption = null;

                return new _BorderRadiusOption(defOption, (settings.strictMode != null && settings.strictMode != false) ? true : false)
                {
                    horizontalRadius = _BorderRadiusOptionExtension._parseNumber(r, settings),
                    verticalRadius = _BorderRadiusOptionExtension._parseNumber(r, settings),
                };
            }
            else if (_JsonElementUtility._isObject(json))
            {
                JsonElement? defOption = null;

                // As in the other object paths in these converters, the seed is created with
                // strict mode off no matter what the settings say.
                return OptionSerializer.deserialize(new _BorderRadiusOption(defOption, false), json, settings);
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
#nullable restore
}
