/*
 * Holds one data value with optional formatting and renders it as text. With a formatter, numbers
 * and dates get the formatter's default format when none is given. Without one, a null value gives
 * an empty string and any other value its own toString.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;

    public class _DataValueInfo : _ValueInfo, IDataValue {
        private readonly DataValueType _value;
        private readonly IStringFormatting _stringFormatting;

        public DataValueType value {
            get {
                return this._value;
            }
        }

        public _DataValueInfo(DataValueType value, IStringFormatting stringFormatting) {
            this._value = value;
            this._stringFormatting = stringFormatting;
        }

        public override string _toString(string format = null, string type = null)
        {
            if(this._stringFormatting != null) {
                // An explicit format wins. For values that are neither number nor date, the format
                // stays null when it is passed to the formatter.
                if (format == null)
                {
                    if (_DataValueTypeExtension._isNumber(this._value))
                    {
                        format = this._stringFormatting.defaultFormat(DataType.Number, false);
                    }
                    else if (_DataValueTypeExtension._isDate(this._value))
                    {
                        format = this._stringFormatting.defaultFormat(DataType.Date, false);
                    }
                }
                return this._stringFormatting.format(format, this._value, type);
            }
            if (this._value == null) {
                return "";
            }
            return this._value.toString();
        }

    }
}
