/*
 * Reads padding from JSON given as a comma-separated string, a single number, an object or null.
 * Strings and numbers are expanded to all four sides as pixel values. Objects go through the
 * general option serializer. Any other kind of value is reported as unexpected and yields null.
 */
using global::System.Collections;
using global::System.Text.Json;
using global::GrapeCity.DataVisualization.Chart;
using global::GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _PaddingOptionConverter : _BaseOptionConverter<IPaddingOption>
    {
        public _PaddingOptionConverter(bool strictMode) : base(strictMode) { }

        public override IPaddingOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            // Strict mode is on only when the settings set it explicitly to true; an unset value
            // counts as off.
            bool strictMode = settings.strictMode.HasValue && settings.strictMode != false;

            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }

            if (_JsonElementUtility._isString(json))
            {
                var optionString = _JsonElementUtility._getAsString(json);
                if (_NativeExtension._isNullOrEmptyString(optionString))
                {
                    return null;
                }

                // The string is split into at most four parts, each parsed as a pixel value; for
                // example "5,10" gives top and bottom 5 and left and right 10.
                var values = optionString.split(",", 4).map(s => _ValueOptionExtension._parseStringPixelValueOption(s));
                var optionObject = new _PaddingOption(null, strictMode);
                if (values.Count == 1)
                {
                    optionObject.left = values.get(0);
                    optionObject.right = values.get(0);
                    optionObject.top = values.get(0);
                    optionObject.bottom = values.get(0);
                }
                else if (values.Count == 2)
                {
                    optionObject.top = values.get(0);
                    optionObject.bottom = values.get(0);
                    optionObject.left = values.get(1);
                    optionObject.right = values.get(1);
                }
                else if (values.Count == 3)
                {
                    // Three values follow the shorthand order: top, then left and right shared,
                    // then bottom.
                    optionObject.top = values.get(0);
                    optionObject.left = values.get(1);
                    optionObject.right = values.get(1);
                    optionObject.bottom = values.get(2);
                }
                else if (values.Count == 4)
                {
                    // Four values run clockwise from the top: top, right, bottom, left.
                    optionObject.top = values.get(0);
                    optionObject.right = values.get(1);
                    optionObject.bottom = values.get(2);
                    optionObject.left = values.get(3);
                }
                return optionObject;
            }

            if (_JsonElementUtility._isNumber(json))
            {
                var numberValue = _JsonElementUtility._getAsDouble(json);
                var numberOption = new _PaddingOption(null, strictMode);
                // A bare number such as 8 becomes the same pixel value on every side.
                var pixelValue = _ValueOptionExtension._pixelValueOption(numberValue);
                numberOption.left = pixelValue;
                numberOption.right = pixelValue;
                numberOption.top = pixelValue;
                numberOption.bottom = pixelValue;
                return numberOption;
            }

            if (_JsonElementUtility._isObject(json))
            {
                // An empty object yields null instead of a padding with no sides set.
                if (_JsonElementUtility._isEmpty(json))
                {
                    return null;
                }
                // The target is built with strict mode off here, unlike the string and number
                // branches, which pass the setting read above.
                return OptionSerializer.deserialize<_PaddingOption>(new _PaddingOption(null, false), json, settings);
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
