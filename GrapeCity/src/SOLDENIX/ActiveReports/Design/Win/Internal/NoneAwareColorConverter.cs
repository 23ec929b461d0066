/*
 * Two color converters built on ColorStandardValuesConverter that differ only in the last flag
 * passed to ConvertTo. Both hand true to the four-argument ConvertFrom overload. When converting
 * back, NoneAwareColorConverter passes true and StrictColorConverter passes false.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

    /// <summary>
    /// Every conversion is routed to the overloads that take an extra flag, with true in both
    /// directions.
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
    /// Not sealed, unlike NoneAwareColorConverter, so other classes can derive from it.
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
}
