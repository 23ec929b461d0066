/*
 * A WPF value converter that shows a bound exception as its stack trace text, and shows an empty
 * string when the value is null. It converts one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GrapeCity.ActiveReports.Framework.Converters
{
    /// <summary>
    /// Converts <see cref="Exception"/> into its StackTrace string.
    /// </summary>
    public sealed class ExceptionDetailsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null passes this cast and yields an empty string. A non-null value that is not an
            // Exception throws InvalidCastException.
            var ex = (Exception)value;
            if (ex == null)
            {
                return string.Empty;
            }


            // An exception that was never thrown has a null StackTrace, so this can return null.
            return ex.StackTrace;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
