using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// A <see cref="ColorExpressionInfoConverter"/> for a color that may be left empty (a border
    /// side that follows the default). Written from its callers (declared in no file of the tree).
    /// </summary>
    public class NullableColorExpressionInfoConverter : ColorExpressionInfoConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return ConvertFrom(context, culture, value, true);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return ConvertTo(context, culture, value, destinationType, true);
        }
    }
}
