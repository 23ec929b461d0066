/*
 * Turns a JSON padding value into a coordinate-system padding option with top, right, bottom and
 * left sides. fromJson branches on the kind of JSON it gets. Null, an empty string or an empty
 * object gives null. A comma-separated string is split, and each part is parsed into a side value.
 * A single number is applied to all four sides, and a non-empty object is deserialized through
 * OptionSerializer. Any other kind is reported through _processError and yields null.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization;
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;
    using System.Text.Json;

    public class _CoordinateSystemPaddingOptionConverter: _BaseOptionConverter<IPaddingOption>
    {
        public _CoordinateSystemPaddingOptionConverter(bool strictMode) : base(strictMode) { }

        public override IPaddingOption fromJson(JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }

            if (_JsonElementUtility._isString(json))
            {
                string str = _JsonElementUtility._getAsString(json);
                if (_NativeExtension._isNullOrEmptyString(str))
                {
                    return null;
                }

                // The string and number branches pass on the caller's strict mode, while the
                // object branch below builds its target with strict mode off.
                _CoordinateSystemPaddingOption option = new _CoordinateSystemPaddingOption(null, settings.strictMode == true);
                // Each comma-separated part goes through _parsePaddingItem to become one side
                // value, and the branches below assign sides by how many parts there are.
                List<IValueOption> arr = ArrayExtension.map<IValueOption, string>(StringExtension.split(str, ",", 4d), _parsePaddingItem);
                if (arr.Count == 1)
                {
                    option.left = ArrayExtension.get<IValueOption>(arr, 0);
                    option.right = ArrayExtension.get<IValueOption>(arr, 0);
                    option.top = ArrayExtension.get<IValueOption>(arr, 0);
                    option.bottom = ArrayExtension.get<IValueOption>(arr, 0);
                }
                else if (arr.Count == 2)
                {
                    // With two parts, the first sets top and bottom and the second sets left and
                    // right, so "5,10" gives top = bottom = 5 and left = right = 10.
                    option.top = ArrayExtension.get<IValueOption>(arr, 0);
                    option.bottom = ArrayExtension.get<IValueOption>(arr, 0);
                    option.left = ArrayExtension.get<IValueOption>(arr, 1);
                    option.right = ArrayExtension.get<IValueOption>(arr, 1);
                }
                else if (arr.Count == 3)
                {
                    // With three parts, the first is top, the second is shared by left and right,
                    // and the third is bottom.
                    option.top = ArrayExtension.get<IValueOption>(arr, 0);
                    option.left = ArrayExtension.get<IValueOption>(arr, 1);
                    option.right = ArrayExtension.get<IValueOption>(arr, 1);
                    option.bottom = ArrayExtension.get<IValueOption>(arr, 2);
                }
                else if (arr.Count == 4)
                {
                    // Four parts run clockwise from the top, so "1,2,3,4" gives top 1, right 2,
                    // bottom 3 and left 4.
                    option.top = ArrayExtension.get<IValueOption>(arr, 0);
                    option.right = ArrayExtension.get<IValueOption>(arr, 1);
                    option.bottom = ArrayExtension.get<IValueOption>(arr, 2);
                    option.left = ArrayExtension.get<IValueOption>(arr, 3);
                }
                // With zero or more than four parts, no side is assigned here, yet the option is
                // still returned.
                return option;
            }

            if (_JsonElementUtility._isNumber(json))
            {
                IValueOption value = _ValueOptionExtension._parseNumberPixelPercentageValueOption(_JsonElementUtility._getAsDouble(json), 0.0, 1.0, true, false);
                return new _CoordinateSystemPaddingOption(null, settings.strictMode == true)
                {
                    left = value,
                    right = value,
                    top = value,
                    bottom = value
                };
            }

            if (_JsonElementUtility._isObject(json))
            {
                if (_JsonElementUtility._isEmpty(json))
                {
                    return null;
                }
                return OptionSerializer.deserialize<_CoordinateSystemPaddingOption>(new _CoordinateSystemPaddingOption(null, false), json, settings);
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }

        private IValueOption _parsePaddingValue(string value)
        {
            return _ValueOptionExtension._parseStringPixelPercentageValueOption(value, 0.0, 1.0, true, false);
        }

        private IValueOption _parsePaddingItem(string value)
        {
            return _parsePaddingValue(value);
        }
    }
}
