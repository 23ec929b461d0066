/*
 * Turns a data value or an IValue into display text, using an optional IStringFormatting. The
 * single shared instance is created lazily and holds no fields, so every caller can share it.
 * _convertDataValue picks a default number or date format when the caller gives none.
 * _convertValueInfo leaves the formatting to the value itself.
 */
namespace GrapeCity.DataVisualization.Chart {
    
    
    public class _BuildInTextInfoConverter : ITextInfoConverter {
        private static _BuildInTextInfoConverter defaultInstance = null;
        
        /// <summary>
        /// The lock on the type keeps concurrent first calls from creating two instances.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInTextInfoConverter _buildInTextInfoConverter() {
            if ((_BuildInTextInfoConverter.defaultInstance == null)) {
                _BuildInTextInfoConverter.defaultInstance = new _BuildInTextInfoConverter();
            }
            return _BuildInTextInfoConverter.defaultInstance;
        }
        
        public string _convertDataValue(GrapeCity.DataVisualization.Options.DataValueType value, string format, string formatType, IStringFormatting stringFormatting) {
            // Without a formatter the value's own toString is used, and a null value gives an
            // empty string.
            if ((stringFormatting == null)) {
                if ((value != null)) {
                    return value.toString();
                }
                return "";
            }
            // A default is chosen only when no format was passed. Number is tested before date,
            // and a value that is neither keeps a null format when it reaches format.
            if ((format == null)) {
                if (_DataValueTypeExtension._isNumber(value)) {
                    format = stringFormatting.defaultFormat(GrapeCity.DataVisualization.Options.DataType.Number, false);
                }
                else {
                    if (_DataValueTypeExtension._isDate(value)) {
                        format = stringFormatting.defaultFormat(GrapeCity.DataVisualization.Options.DataType.Date, false);
                    }
                }
            }
            return stringFormatting.format(format, value, formatType);
        }
        
        public string _convertValueInfo(IValue value, string format, string formatType, IStringFormatting stringFormatting) {
            if ((value != null)) {
                return value._toString(format, formatType);
            }
            // A null value with a formatter is still handed to format as null, so the formatter
            // decides what text an absent value shows.
            if ((stringFormatting != null)) {
                return stringFormatting.format(format, null, formatType);
            }
            return "";
        }
    }
}
