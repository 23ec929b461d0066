/*
 * Converts values to and from strings, but the two directions differ: only ConvertToString takes a
 * culture and an extra point object.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IStringValueConverter
    {
        string ConvertToString(ITypeDescriptorContext context, object value, System.Globalization.CultureInfo culture, object point);
        object ConvertFromString(ITypeDescriptorContext context, string value);
    }
}
