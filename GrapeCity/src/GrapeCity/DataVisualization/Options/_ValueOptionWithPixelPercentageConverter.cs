/*
 * Reads a pixel or percentage value option from a JSON null, a string, a number, or an object with
 * "type" and "value". Strings and numbers go through _ValueOptionExtension with the stored bounds,
 * and rejected ones are passed to _processError. Objects are handled leniently: a missing or
 * unreadable type, a missing or null value, or an unusable number yields null without the final
 * report. Only a Pixel or Percentage type produces an option. Other JSON kinds, and objects whose
 * type is some other ValueOptionType, fall through to the final report.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.TypeScript;

    using System;
    using System.Text.Json;

    public class _ValueOptionWithPixelPercentageConverter : _BaseOptionConverter<IValueOption>
    {
        private readonly double? _minPercentage;
        private readonly double? _maxPercentage;
        private readonly bool _leftClose;
        private readonly bool _rightClose;

        public _ValueOptionWithPixelPercentageConverter(
            bool strictMode,
            double? minPercentage = null,
            double? maxPercentage = null,
            bool leftClose = false,
            bool rightClose = false)
            : base(strictMode)
        {
            this._minPercentage = minPercentage;
            this._maxPercentage = maxPercentage;
            this._leftClose = leftClose;
            this._rightClose = rightClose;
        }

        public override IValueOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json)) {
                return null;
            }

            if (_JsonElementUtility._isString(json)) {
                var str = _JsonElementUtility._getAsString(json);
                // An empty string yields null without an error report.
                if (!_NativeExtension._isNullOrEmptyString(str)) {
                    var parsed = _ValueOptionExtension._parseStringPixelPercentageValueOption(str, _minPercentage, _maxPercentage, _leftClose, _rightClose);
                    if (parsed != null) {
                        return parsed;
                    }
                    _processError(json, ErrorCode.UnexpectedValue);
                }
                return null;
            }

            if (_JsonElementUtility._isNumber(json)) {
                var parsed = _ValueOptionExtension._parseNumberPixelPercentageValueOption(_JsonElementUtility._getAsDouble(json), _minPercentage, _maxPercentage, _leftClose, _rightClose);
                if (parsed != null) {
                    return parsed;
                }
                _processError(json, ErrorCode.UnexpectedValue);
                return null;
            }

            if (_JsonElementUtility._isObject(json)) {
                // Stays null when "type" is absent, so such an object takes the else branch and
                // returns null.
                Nullable<int> maybeValueOptionType = null;

                if (_JsonElementUtility._hasProperty(json, "type")) {
                    maybeValueOptionType = new _EnumConverter(_strictMode, typeof(ValueOptionType))
                        .fromJson(_JsonElementUtility._getProperty(json, "type"), settings);
                }

                if (maybeValueOptionType != null) {
                    var valueOptionType = _NativeExtension._enumValueToEnum<ValueOptionType>(maybeValueOptionType.Value, typeof(ValueOptionType));

                    if (valueOptionType == ValueOptionType.Percentage || valueOptionType == ValueOptionType.Pixel) {
                        if (_JsonElementUtility._hasProperty(json, "value")) {
                            var jsonvalue = _JsonElementUtility._getProperty(json, "value");
                            if (_JsonElementUtility._isNull(jsonvalue)) {
                                return null;
                            }

                            // The value is read with LegalNumberValueRequired as its error code;
                            // the range fields are not applied to the object form.
                            var maybeValue = new _NumberConverter(_strictMode, null, false, ErrorCode.LegalNumberValueRequired)
                                .fromJson(jsonvalue, settings);

                            // Both a missing result and NaN are rejected, for example a value the
                            // number converter cannot read.
                            if (maybeValue.HasValue && !Functions.isNaN(maybeValue)) {
                                return new _ValueOption(
                                    null,
                                    settings.strictMode == true)
                                {
                                    type = valueOptionType,
                                    value = (double)maybeValue.Value
                                };
                            }
                        }
                        // Reached by Pixel or Percentage objects that have no "value" or an
                        // unusable one.
                        return null;
                    }
                }
                else {
                    return null;
                }
            }

            // Reached by booleans, arrays, and objects whose type is a ValueOptionType other than
            // Pixel or Percentage.
            _processError(json, ErrorCode.UnexpectedValue);

            return null;
        }
    }
}
