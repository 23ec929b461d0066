using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class PlotListConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var list = value as ICollection<string>;
                if (list != null)
                {
                    return string.Join(culture.TextInfo.ListSeparator, list);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return value.ToString().Split(new[] { culture.TextInfo.ListSeparator }, System.StringSplitOptions.None)
                .ToList();
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return true;
        }
    }
}
