/*
 * Turns a JSON value into a pixel or percentage value option, or null, with no Auto form. Numbers
 * and non-empty strings go through the shared parse helpers with the constructor's bounds, and a
 * rejected value reports UnexpectedValue. Objects are read by their "type" and "value" properties:
 * a missing or unreadable part returns null without a report, while a type other than Pixel or
 * Percentage is reported. Any other JSON kind, such as an array or a boolean, is also reported.
 */
using System.Text.Json;

using GrapeCity.DataVisualization.Chart;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Options
{
    public class _ValueOptionWithPixelPercentageConverter : _BaseOptionConverter<IValueOption>
    {
        /// <summary>
        /// The bounds and interval flags reach only the number and string parse helpers; the object
        /// branch does not check them.
        /// </summary>
        private readonly double? _minPercentage;

        private readonly double? _maxPercentage;

        private readonly bool _leftClose;

        private readonly bool _rightClose;

        public _ValueOptionWithPixelPercentageConverter(bool strictMode, double? minPercentage = default, double? maxPercentage = default, bool leftClose = false, bool rightClose = false) : base(strictMode)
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
            IValueOption a;
            int? typeValue;
            ValueOptionType type;
            JsonElement property;
            double? value;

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
                a = _ValueOptionExtension._parseNumberPixelPercentageValueOption(f, _minPercentage, _maxPercentage, _leftClose, _rightClose);
                if (a != null)
                {
                    return a;
                }
                defaultHandle();
                return null;

            case true when _JsonElementUtility._isString(json):
                e = _JsonElementUtility._getAsString(json);
                switch (true)
                {
                // An empty string counts as unset, like JSON null, and returns null with no error.
                case true when _NativeExtension._isNullOrEmptyString(e):
                    return null;

                default:
                    a = _ValueOptionExtension._parseStringPixelPercentageValueOption(e, _minPercentage, _maxPercentage, _leftClose, _rightClose);
                    if (a != null)
                    {
                        return a;
                    }
                    else
                    {
                        defaultHandle();
                        return null;
                    }
                }

            case true when _JsonElementUtility._isObject(json):
                // A missing "type" returns null without a report from this method.
                if (!_JsonElementUtility._hasProperty(json, "type"))
                {
                    return null;
                }
                // If the enum converter yields no value, null is returned with no further report
                // here.
                typeValue = new _EnumConverter(_strictMode, typeof(ValueOptionType), default).fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
                if (!typeValue.HasValue)
                {
                    return null;
                }
                type = _NativeExtension._enumValueToEnum<ValueOptionType>(typeValue.Value, typeof(ValueOptionType));
                switch (true)
                {
                case true when type == ValueOptionType.Percentage:
                case true when type == ValueOptionType.Pixel:
                    if (!_JsonElementUtility._hasProperty(json, "value"))
                    {
                        return null;
                    }
                    property = _JsonElementUtility._getProperty(json, "value");
                    if (_JsonElementUtility._isNull(property))
                    {
                        return null;
                    }
                    // The value goes through the number converter with LegalNumberValueRequired as
                    // its error code, and a null or NaN result returns null. For example,
                    // {"type":"Percentage","value":50} gives Percentage 50.
                    value = new _NumberConverter(_strictMode, default(double?), false, ErrorCode.LegalNumberValueRequired).fromJson(property, settings);
                    if (!value.HasValue || isNaN(value))
                    {
                        return null;
                    }
                    return new _ValueOption(default(JsonElement?), settings.strictMode ?? false)
                    {
                        type = type,
                        value = value.Value
                    };

                // Enum and every other type are rejected here, since this converter has no Auto
                // form.
                default:
                    defaultHandle();
                    return null;
                }

            default:
                defaultHandle();
                return null;
            }
        }
    }
}
