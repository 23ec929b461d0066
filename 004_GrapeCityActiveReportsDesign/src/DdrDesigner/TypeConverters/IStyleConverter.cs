/*
 * Converts style values to and from strings. Conversion to string also takes the owning instance
 * and a culture; conversion from string takes neither.
 */
using System.ComponentModel;
using System.Globalization;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.TypeConverters
{
    internal interface IStyleConverter
    {
        string ConvertToString(ITypeDescriptorContext context, object instance, CultureInfo culture, object value);

        object ConvertFromString(ITypeDescriptorContext context, string value);
    }

}
