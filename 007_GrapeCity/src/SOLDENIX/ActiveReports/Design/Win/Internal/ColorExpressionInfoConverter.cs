using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Offers the colour list of the property's ColorTypeEditor2 as pick-list values.
    /// </summary>
    internal class ColorStandardValuesConverter : ColorExpressionInfoConverter
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext a)
        {
            // Without a ColorTypeEditor2 editor the base standard values are used.
            ColorTypeEditor2 colorTypeEditor = a.PropertyDescriptor.GetEditor(typeof(System.Drawing.Design.UITypeEditor)) as ColorTypeEditor2;
            if (colorTypeEditor == null)
            {
                return base.GetStandardValues(a);
            }

            // A TransparentColorTypeEditor asks ColorListBox for a list that includes the
            // transparent entry.
            return new StandardValuesCollection(ConvertToExpressionInfo(ColorListBox.GetColors((object)colorTypeEditor is TransparentColorTypeEditor)));
        }
    }

    /// <summary>
    /// Passes true in both directions, unlike StrictColorConverter, which passes false when
    /// converting to text.
    /// </summary>
    internal sealed class NoneAwareColorConverter : ColorStandardValuesConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext a, System.Globalization.CultureInfo b, object c)
        {
            return ConvertFrom(a, b, c, true);
        }

        public override object ConvertTo(ITypeDescriptorContext a, System.Globalization.CultureInfo b, object c, Type d)
        {
            return ConvertTo(a, b, c, d, true);
        }
    }

    /// <summary>
    /// Converts from text with the flag set to true, but converts to text with it set to false.
    /// </summary>
    internal class StrictColorConverter : ColorStandardValuesConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext a, System.Globalization.CultureInfo b, object c)
        {
            return ConvertFrom(a, b, c, true);
        }

        public override object ConvertTo(ITypeDescriptorContext a, System.Globalization.CultureInfo b, object c, Type d)
        {
            return ConvertTo(a, b, c, d, false);
        }
    }

    internal sealed class TransparentColorConverter : StrictColorConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext a, System.Globalization.CultureInfo b, object c)
        {
            // "transparent" in any casing becomes the canonical "Transparent" expression before
            // the general parsing runs.
            if (c is string s && s.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "transparent")
            {
                return ExpressionInfo.FromString("Transparent");
            }

            return ConvertFrom(a, b, c, true);
        }
    }
}
