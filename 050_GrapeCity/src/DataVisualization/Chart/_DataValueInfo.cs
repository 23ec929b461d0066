/*
 * Wraps one data value and turns it into display text. It uses the supplied formatter when there
 * is one, and the value's own toString otherwise. When no format is passed, a default number or
 * date format is chosen from the kind of value held.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataValueInfo : _ValueInfo, IDataValue
    {
        private readonly DataValueType _value;

        private readonly IStringFormatting _stringFormatting;

        public DataValueType value => _value;

        public _DataValueInfo(DataValueType value, IStringFormatting stringFormatting)
        {
            this._value = value;
            this._stringFormatting = stringFormatting;
        }

        public override string _toString(string format = null, string type = null)
        {
            if (this._stringFormatting != null)
            {
                // If the value is neither a number nor a date, format stays null and is handed to
                // the formatter unchanged.
                if (format == null)
                {
                    if (_DataValueTypeExtension._isNumber(_value))
                    {
                        format = _stringFormatting.defaultFormat(DataType.Number, false);
                    }
                    else if (_DataValueTypeExtension._isDate(_value))
                    {
                        format = _stringFormatting.defaultFormat(DataType.Date, false);
                    }
                }

                return this._stringFormatting.format(format, _value, type);
            }

            // Without a formatter, a null value gives an empty string.
            return _value != null ? _value.toString() : "";
        }
    }
}
