/*
 * Builds a border-radius option from JSON in one of several shapes. A number sets the horizontal
 * and vertical radius to the same parsed value. A string is split on "/": one part sets both
 * radii, and two parts give the horizontal then the vertical radius. An object is deserialized
 * through OptionSerializer, and null gives null. Each radius value is parsed by
 * _BorderRadiusOptionExtension.
 */
using System.Collections.Generic;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _BorderRadiusOptionConverter : _BaseOptionConverter<IBorderRadiusOption>
    {
        public _BorderRadiusOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override IBorderRadiusOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            List<string> stringValueArray;
            JsonElement? jsonElement = null;
            double numberValue;

            if (_JsonElementUtility._isNull(json))
                return null;
            else if (_JsonElementUtility._isNumber(json))
            {
                numberValue = _JsonElementUtility._getAsDouble(json);
                jsonElement = null;
                // The number is parsed twice, once for each radius, so the two radii come from the
                // same input but are separate results.
                return new _BorderRadiusOption(jsonElement, settings.strictMode == true)
                {
                    horizontalRadius = _BorderRadiusOptionExtension._parseNumber(numberValue, settings),
                    verticalRadius = _BorderRadiusOptionExtension._parseNumber(numberValue, settings)
                };
            }
            else if (_JsonElementUtility._isString(json))
            {
                // Only the count of the split result decides what follows: one element or two
                // elements build an option, and any other count falls through to the error.
                stringValueArray = StringExtension.split(_JsonElementUtility._getAsString(json), "/", 2);
                if (stringValueArray.Count == 1)
                {
                    jsonElement = null;
                    return new _BorderRadiusOption(jsonElement, settings.strictMode == true)
                    {
                        horizontalRadius = _BorderRadiusOptionExtension._parseString(ArrayExtension.get(stringValueArray, 0), settings),
                        verticalRadius = _BorderRadiusOptionExtension._parseString(ArrayExtension.get(stringValueArray, 0), settings)
                    };
                }
                else if (stringValueArray.Count == 2)
                {
                    // With two parts, element 0 becomes the horizontal radius and element 1 the
                    // vertical radius.
                    jsonElement = null;
                    return new _BorderRadiusOption(jsonElement, settings.strictMode == true)
                    {
                        horizontalRadius = _BorderRadiusOptionExtension._parseString(ArrayExtension.get(stringValueArray, 0), settings),
                        verticalRadius = _BorderRadiusOptionExtension._parseString(ArrayExtension.get(stringValueArray, 1), settings)
                    };
                }
                // Reached when the split gives neither one nor two parts. If _processError
                // returns, null is returned at the end of the method.
                _processError(json, ErrorCode.UnexpectedValue);
            }
            else if (_JsonElementUtility._isObject(json))
            {
                jsonElement = null;
                // The new instance is built with strict set to false, while the settings passed to
                // the deserializer keep their own strict mode.
                return OptionSerializer.deserialize<_BorderRadiusOption>(new _BorderRadiusOption(jsonElement, false),
					json, settings);
            }
            else
                _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
