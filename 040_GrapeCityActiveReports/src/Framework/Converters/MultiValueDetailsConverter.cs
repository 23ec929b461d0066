/*
 * A multi-binding converter that returns the first non-empty text among its bound values.
 * Exceptions become their stack trace through ExceptionDetailsConverter, and strings are used as
 * they are. If no value yields text, the result is an empty string.
 */
using System.Globalization;
using System.Windows.Data;

namespace GrapeCity.ActiveReports.Framework.Converters
{
    /// <summary>
    /// A converter performing multiselect conversion (i.e more than one value at a time).
    /// </summary>
    public sealed class MultiValueDetailsConverter : IMultiValueConverter
    {
        /// <summary>
        /// Holds an ExceptionDetailsConverter, so exception values are shown as stack traces.
        /// </summary>
        private readonly ExceptionDetailsConverter _exceptionInfoConverter = new ExceptionDetailsConverter();
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Binding order sets the priority. For example, values {null, "", ex} skip null and ""
            // and return ex's stack trace.
            foreach (var value in values)
            {
                var result = GetConvertedValue(value, targetType, parameter, culture);
                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }
            }
            return string.Empty;
        }

        private string GetConvertedValue(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value is System.Exception)
            {
                return _exceptionInfoConverter.Convert(value, targetType, parameter, culture) as string;
            }
            // Values that are neither exceptions nor strings give null here, so Convert skips
            // them.
            return value as string;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
