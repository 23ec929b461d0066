/*
 * Turns chart data values into display text: null values and NaN numbers or dates become empty
 * strings, strings pass through unchanged, numbers are divided by an optional unit and then
 * formatted, dates are formatted, and anything else falls back to its own toString. Both numbers
 * and dates go through _Globalize with either the caller's pattern or a default. The class holds
 * no state and acts as its own builder and interface provider.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart {
    public class _StringFormatting : IStringFormatting, IStringFormatBuilder, IQueryInterface {
        /// <summary>
        /// The builder step has nothing to configure, so it returns the same instance.
        /// </summary>
        public IStringFormatting build() {
            var _this = this;
            return _this;
        }
        /// <summary>
        /// Only the two format interface names return this instance; any other name gives null,
        /// including "IQueryInterface".
        /// </summary>
        public IQueryInterface queryInterface(string name) {
            var _this = this;
            switch (name) {
                case "IStringFormatting": {
                    return _this;
                }
                ;
                case "IStringFormatBuilder": {
                    return _this;
                }
                ;
                default: {
                    return null;
                }
                ;
            }
            ;
        }
        /// <summary>
        /// The type argument is a unit name that only affects numbers. Strings are checked before
        /// numbers, so a string value is returned as is even when it looks numeric.
        /// </summary>
        public string format(string format, DataValueType value, string type = null) {
            var _this = this;
            if (value == null) {
                return "";
            }
            if (_DataValueTypeExtension._isString(value)) {
                return _DataValueTypeExtension._toString(value);
            }
            if (_DataValueTypeExtension._isNumber(value)) {
                var number = _DataValueTypeExtension._toNumber(value);
                if (Functions.isNaN(number)) {
                    return "";
                }
                // Scaling runs before the default pattern is chosen, so the integer check sees the
                // scaled value: 1500 with "Thousands" picks "n2" and shows 1.5 as "1.50".
                number = _this.scale(number, type);
                // An empty pattern gets a default here, but a custom pattern is normalized and
                // trimmed only after this check.
                if (format == null || format == "") {
                    format = _Utility._isInteger(number) ? "n0" : "n2";
                } else {
                    format = _EscapedCharacterStringUtility._normalize(format);
                    format = _EscapedCharacterStringUtility._trim(format);
                }
                return _Globalize._format((object)number, format, true);
            }
            if (value.Value is Date) {
                var date = (Date)value;
                if (Functions.isNaN(date.valueOf())) {
                    return "";
                }
                // For dates the pattern is normalized before the empty check, so a pattern that
                // ends up empty still falls back to "d".
                if (format != null) {
                    format = _EscapedCharacterStringUtility._normalize(format);
                    format = _EscapedCharacterStringUtility._trim(format);
                }
                if (format == null || format == "") {
                    format = _this.defaultFormat(DataType.Date, false);
                }
                return _Globalize._format((object)date, format, false);
            }
            // Values that are not strings, numbers or dates use their own text form.
            return value.toString();
        }
        /// <summary>
        /// A null percentage flag is treated like false and gives "N"; non-date, non-number types
        /// have no default and get null.
        /// </summary>
        public string defaultFormat(DataType dataType, bool? percentage = false) {
            var _this = this;
            if (dataType != DataType.Number) {
                if (dataType == DataType.Date) {
                    return "d";
                }
                return null;
            }
            if (percentage == true) {
                return "p";
            }
            return "N";
        }
        /// <summary>
        /// Unit names must match exactly, case included; a null or unknown unit leaves the value
        /// unchanged. For example, "Millions" turns 2500000 into 2.5.
        /// </summary>
        private double scale(double value, string unit) {
            switch (unit) {
                case "Hundreds": {
                    return value / 100;
                }
                ;
                case "Thousands": {
                    return value / 1000;
                }
                ;
                case "10000": {
                    return value / 10000;
                }
                ;
                case "100000": {
                    return value / 100000;
                }
                ;
                case "Millions": {
                    return value / 1000000;
                }
                ;
                case "100000000": {
                    return value / 100000000;
                }
                ;
                case "10000000": {
                    return value / 10000000;
                }
                ;
                case "Billions": {
                    return value / 1000000000;
                }
                ;
                case "Trillions": {
                    return value / 1000000000000;
                }
                ;
                default: {
                    return value;
                }
                ;
            }
            ;
        }
    }
}
