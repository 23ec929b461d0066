/*
 * Turns a JSON value into a pixel, percentage or Auto value option, or null. Numbers and strings
 * other than "Auto" go through the shared pixel/percentage parse helpers with the constructor's
 * bounds. The string "Auto" becomes an Enum option with value 0. Objects with a "type" property
 * are read by that type. Every path that breaks out of the outer switch ends at defaultHandle,
 * which reports UnexpectedValue on the whole element and returns null.
 */
using System;
using System.Text.Json;

using GrapeCity.DataVisualization.Chart;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Options
{
    public class _ValueOptionWithPixelPercentageAutoOrNullConverter : _BaseOptionConverter<IValueOption>
    {
        /// <summary>
        /// The bounds and closedness flags reach only the number and string parse helpers; the
        /// object form takes its number as given.
        /// </summary>
        private readonly double? _minPercentage;

        private readonly double? _maxPercentage;

        private readonly bool _leftClose;

        private readonly bool _rightClose;

        public _ValueOptionWithPixelPercentageAutoOrNullConverter(bool strictMode, double? minPercentage = default, double? maxPercentage = default, bool leftClose = false, bool rightClose = false) : base(strictMode)
        {
            _minPercentage = minPercentage;
            _maxPercentage = maxPercentage;
            _leftClose = leftClose;
            _rightClose = rightClose;
        }

        public override IValueOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            double? f;
            string e;
            IValueOption a, b;
            JsonElement property;
            int? typeValue;
            ValueOptionType type;
            double value;

            // Shared failure exit. An inner case that already reported on its "value" property
            // breaks out and is then followed by a second report on the whole element.
            void defaultHandle()
            {
                _processError(json, ErrorCode.UnexpectedValue);
            }

            switch (true)
            {
            case true when _JsonElementUtility._isNull(json):
                return null;

            case true when _JsonElementUtility._isNumber(json):
                f = _JsonElementUtility._getAsDouble(json);
                // The helper returns null when it rejects the number; the case then breaks to the
                // error report instead of returning.
                a = _ValueOptionExtension._parseNumberPixelPercentageValueOption(f, _minPercentage, _maxPercentage, _leftClose, _rightClose);
                if (a != null)
                {
                    return a;
                }
                break;

            case true when _JsonElementUtility._isString(json):
                e = _JsonElementUtility._getAsString(json);
                switch (true)
                {
                case true when _NativeExtension._isNullOrEmptyString(e):
                    return null;

                // The comparison is ordinal and case-sensitive, so "auto" falls to the parsing
                // default. The new option takes strictMode from settings, defaulting to false, not
                // from this converter.
                case true when e == "Auto":
                    return new _ValueOption(default(JsonElement?), settings.strictMode ?? false)
                    {
                        type = ValueOptionType.Enum,
                        value = 0d
                    };

                default:
                    b = _ValueOptionExtension._parseStringPixelPercentageValueOption(e, _minPercentage, _maxPercentage, _leftClose, _rightClose);
                    if (b != null)
                    {
                        return b;
                    }
                    break;
                }
                break;

            // Objects without "type" match no case and end in the error report. A type the enum
            // converter cannot read also breaks out to that report.
            case true when _JsonElementUtility._isObject(json) && _JsonElementUtility._hasProperty(json, "type"):
                typeValue = new _EnumConverter(_strictMode, typeof(ValueOptionType), default).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
                if (!typeValue.HasValue)
                {
                    break;
                }
                type = _NativeExtension._enumValueToEnum<ValueOptionType>(typeValue.Value, typeof(ValueOptionType));
                switch (true)
                {
                case true when type == ValueOptionType.Percentage:
                case true when type == ValueOptionType.Pixel:
                    if (!_JsonElementUtility._hasProperty(json, "value"))
                    {
                        break;
                    }
                    property = _JsonElementUtility._getProperty(json, "value");
                    // Accepts a number or a numeric string; for example,
                    // {"type":"Pixel","value":"10"} goes through parseFloat and yields Pixel 10.
                    value = _toDoubleOrNaN(property);
                    if (!isNaN(value))
                    {
                        return new _ValueOption(default(JsonElement?), settings.strictMode ?? false)
                        {
                            type = type,
                            value = value
                        };
                    }
                    _processError(property, ErrorCode.UnexpectedValue);
                    break;

                case true when type == ValueOptionType.Enum:
                    if (!_JsonElementUtility._hasProperty(json, "value"))
                    {
                        break;
                    }
                    property = _JsonElementUtility._getProperty(json, "value");
                    // The value only has to convert to some HeaderFooterWidthOptionType member.
                    // Whichever member it is, the result is the same Enum option with value 0 that
                    // "Auto" produces.
                    var p = _AnyTypeExtension._toEnumValueOrNull(property, typeof(HeaderFooterWidthOptionType));
                    if (p.HasValue)
                    {
                        return new _ValueOption(default(JsonElement?), settings.strictMode ?? false)
                        {
                            type = ValueOptionType.Enum,
                            value = 0d
                        };
                    }
                    _processError(property, ErrorCode.UnexpectedValue);
                    break;
                }
                break;
            }

            defaultHandle();
            return null;
        }

        /// <summary>
        /// Anything other than a number or a string gives NaN, which is the one invalid signal
        /// fromJson tests.
        /// </summary>
        private double _toDoubleOrNaN(JsonElement a)
        {
            switch (true)
            {
            case true when _JsonElementUtility._isString(a):
                return parseFloat(_JsonElementUtility._getAsString(a));

            case true when _JsonElementUtility._isNumber(a):
                return _JsonElementUtility._getAsDouble(a);

            default:
                return double.NaN;
            }
        }
    }
}
