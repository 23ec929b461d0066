/*
 * Reads a size-like option that may be null, the string "Auto", a pixel or percentage given as a
 * string or number, or an object with "type" and "value". "Auto" becomes an Enum option holding 0.
 * So does any object whose Enum value names a HeaderFooterWidthOptionType member. Pixel and
 * Percentage objects keep their numeric value. String and number inputs are checked by
 * _ValueOptionExtension against the stored bounds. Each rejected input is passed to _processError
 * and yields null.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.TypeScript;

    using System;
    using System.Text.Json;

    public class _ValueOptionWithPixelPercentageAutoOrNullConverter : _BaseOptionConverter<IValueOption>
    {
        /// <summary>
        /// The bounds and their closedness flags are only passed to the string and number parse
        /// helpers; the object form does not apply them.
        /// </summary>
        private readonly double? _minPercentage;
        private readonly double? _maxPercentage;
        private readonly bool _leftClose;
        private readonly bool _rightClose;

        public _ValueOptionWithPixelPercentageAutoOrNullConverter(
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
                string str = _JsonElementUtility._getAsString(json);

                // An empty string returns null with no error reported.
                if (!_NativeExtension._isNullOrEmptyString(str)) {
                    // The match is exact and case-sensitive, so "auto" goes on to the
                    // pixel/percentage parser.
                    if (str == "Auto") {
                        return new _ValueOption(
                            null,
                            settings.strictMode == true)
                        {
                            type = ValueOptionType.Enum,
                            value = 0
                        };
                    }

                    IValueOption parsed = _ValueOptionExtension._parseStringPixelPercentageValueOption(
                        str, _minPercentage, _maxPercentage, _leftClose, _rightClose);
                    if (parsed != null) {
                        return parsed;
                    }
                    _processError(json, ErrorCode.UnexpectedValue);
                }
                return null;
            }

            if (_JsonElementUtility._isNumber(json)) {
                IValueOption result = _ValueOptionExtension._parseNumberPixelPercentageValueOption(
                    _JsonElementUtility._getAsDouble(json), _minPercentage, _maxPercentage, _leftClose, _rightClose);
                if (result != null) {
                    return result;
                }
                _processError(json, ErrorCode.UnexpectedValue);
                return null;
            }

            // An object without "type", or with a type the enum converter cannot read, skips every
            // branch and reaches the final error report.
            if (_JsonElementUtility._isObject(json) && _JsonElementUtility._hasProperty(json, "type")) {
                Nullable<int> maybeValueOptionType = new _EnumConverter(_strictMode, typeof(ValueOptionType))
                    .fromJson(_JsonElementUtility._getProperty(json, "type"), settings);

                if (maybeValueOptionType != null) {
                    var valueOptionType = _NativeExtension._enumValueToEnum<ValueOptionType>(maybeValueOptionType.Value, typeof(ValueOptionType));

                    if (valueOptionType == ValueOptionType.Percentage || valueOptionType == ValueOptionType.Pixel) {
                        if (_JsonElementUtility._hasProperty(json, "value")) {
                            // The value may be a number or a numeric string; any other JSON kind
                            // gives NaN, as in {"type":"Pixel","value":true}.
                            var value = (double)_invokeNumberPixelPercentageConverter(_JsonElementUtility._getProperty(json, "value"));
                            if (double.IsNaN(value)) {
                                // After this report, control leaves the branch and also reaches
                                // the final report for the whole object.
                                _processError(_JsonElementUtility._getProperty(json, "value"), ErrorCode.UnexpectedValue);
                            }
                            else {
                                return new _ValueOption(
                                    null,
                                    settings.strictMode == true)
                                {
                                    type = valueOptionType,
                                    value = value
                                };
                            }
                        }
                    }
                    else if (valueOptionType == ValueOptionType.Enum) {
                        if (_JsonElementUtility._hasProperty(json, "value")) {
                            // Only whether the value names a HeaderFooterWidthOptionType member
                            // matters; the member itself is dropped, so the result is the same as
                            // the "Auto" form.
                            var headerFooterType = (HeaderFooterWidthOptionType?)_AnyTypeExtension._toEnumValueOrNull(_JsonElementUtility._getProperty(json, "value"), typeof(HeaderFooterWidthOptionType));
                            if (headerFooterType != null) {
                                return new _ValueOption(
                                    null,
                                    settings.strictMode == true)
                                {
                                    type = ValueOptionType.Enum,
                                    value = 0
                                };
                            }
                            // A value that is not such a member is reported here and again at the
                            // end; an Enum object with no "value" reaches only the final report.
                            _processError(_JsonElementUtility._getProperty(json, "value"), ErrorCode.UnexpectedValue);
                        }
                    }
                }
            }

            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }

        /// <summary>
        /// Reads a number directly, hands a string to Functions.parseFloat, and returns NaN for any
        /// other JSON kind so the caller can reject it.
        /// </summary>
        private double _invokeNumberPixelPercentageConverter(JsonElement json)
        {
            if (_JsonElementUtility._isNumber(json)) {
                return _JsonElementUtility._getAsDouble(json);
            }

            if (_JsonElementUtility._isString(json)) {
                var percentPixelString = _JsonElementUtility._getAsString(json);
                return Functions.parseFloat(percentPixelString);
            }

            return double.NaN;
        }
    }
}
