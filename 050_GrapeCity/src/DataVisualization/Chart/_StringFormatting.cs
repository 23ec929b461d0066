/*
 * Turns a chart data value into display text. The format method branches on the kind of value:
 * strings pass through unchanged, numbers are scaled by a named unit and then formatted, dates get
 * a given or default date pattern, and anything else falls back to its own toString. The class
 * acts as its own builder and answers interface queries for both roles. It keeps no fields, so
 * calls need no particular order.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _StringFormatting : IStringFormatting, IStringFormatBuilder, IQueryInterface {
        public IStringFormatting build() {
            return this;
        }

        public IQueryInterface queryInterface(string name) {
            // Only the exact names "IStringFormatBuilder" and "IStringFormatting" return this
            // object; any other name, including "IQueryInterface", yields null.
            if (name == "IStringFormatBuilder") {
                return this;
            }
            if (name == "IStringFormatting") {
                return this;
            }
            return null;
        }

        public string format(string format, GrapeCity.DataVisualization.Options.DataValueType value, string type = null) {
            // A null value, a NaN number and an invalid date all print as an empty string rather
            // than throwing.
            if (value == (GrapeCity.DataVisualization.Options.DataValueType)null) {
                return "";
            }
            if (_DataValueTypeExtension._isString(value)) {
                return _DataValueTypeExtension._toString(value);
            }
            if (_DataValueTypeExtension._isNumber(value)) {
                double number = _DataValueTypeExtension._toNumber(value);
                if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(number)) {
                    return "";
                }
                // With no pattern, 3000 under "Thousands" scales to a whole 3 and gets "n0". An
                // explicit pattern is normalized and trimmed, but it is not checked for emptiness
                // afterwards.
                if (format == null || format == "") {
                    format = _Utility._isInteger(this._scale(number, type)) ? "n0" : "n2";
                } else {
                    format = _EscapedCharacterStringUtility._normalize(format);
                    format = _EscapedCharacterStringUtility._trim(format);
                }
                // The integer test above runs on the scaled value, so 1500 with "Thousands"
                // picks "n2" and prints 1.5 with its decimals; the value itself is scaled after
                // the format is chosen.
                number = this._scale(number, type);
                return _Globalize._format((object)number, format, true);
            }
            // Any value that is neither a string, a number nor a Date ignores the format argument.
            if (!(value.Value is GrapeCity.DataVisualization.TypeScript.Date)) {
                return value.toString();
            }
            GrapeCity.DataVisualization.TypeScript.Date date = (GrapeCity.DataVisualization.TypeScript.Date)value;
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(date.valueOf())) {
                return "";
            }
            // Here the pattern is checked after trimming, so a pattern left empty still falls back
            // to the default date pattern.
            if (format != null) {
                format = _EscapedCharacterStringUtility._normalize(format);
                format = _EscapedCharacterStringUtility._trim(format);
            }
            if (format == null || format == "") {
                format = defaultFormat(GrapeCity.DataVisualization.Options.DataType.Date, false);
            }
            return _Globalize._format(date, format, false);
        }

        /// <summary>
        /// A null percentage counts as false. Any data type other than Number or Date returns null.
        /// </summary>
        public string defaultFormat(GrapeCity.DataVisualization.Options.DataType dataType, bool? percentage = false) {
            if (dataType == GrapeCity.DataVisualization.Options.DataType.Number) {
                if (percentage.HasValue && percentage.Value) {
                    return "p";
                }
                return "N";
            }
            if (dataType == GrapeCity.DataVisualization.Options.DataType.Date) {
                return "d";
            }
            return null;
        }

        /// <summary>
        /// Unit names must match exactly, and a null or unknown unit leaves the value unchanged.
        /// For example, 2,500,000 with "Millions" becomes 2.5.
        /// </summary>
        private double _scale(double value, string unit) {
            switch (unit) {
                case "Hundreds":
                    return value / 100d;
                case "Thousands":
                    return value / 1000d;
                case "10000":
                    return value / 10000d;
                case "100000":
                    return value / 100000d;
                case "Millions":
                    return value / 1e+06;
                case "10000000":
                    return value / 1e+07;
                case "100000000":
                    return value / 1e+08;
                case "Billions":
                    return value / 1e+09;
                case "Trillions":
                    return value / 1e+12;
                default:
                    return value;
            }
        }

        public _StringFormatting() {
        }
    }
}
