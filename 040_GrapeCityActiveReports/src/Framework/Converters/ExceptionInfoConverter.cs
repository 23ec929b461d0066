/*
 * A one-way WPF value converter that shows a bound exception as its Message text, and shows an
 * empty string for null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GrapeCity.ActiveReports.Framework.Converters
{
    /// <summary>
    /// Converts <see cref="Exception"/> into its Message string.
    /// </summary>
    public sealed class ExceptionInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null passes this cast and gives the empty-string result. Any other non-Exception
            // value throws InvalidCastException.
            var ex = (Exception)value;
            if (ex == null)
            {
                return string.Empty;
            }


            return ex.Message;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
