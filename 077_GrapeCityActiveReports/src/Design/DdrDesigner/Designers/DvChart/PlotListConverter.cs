/*
 * Converts a list of plot names to and from a single string joined by the culture's list
 * separator.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	class PlotListConverter : TypeConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			// For example, with "," as the separator, the names A and B become "A,B".
			if (destinationType == typeof(string) && value is ICollection<string>)
				return string.Join(culture.TextInfo.ListSeparator, (value as ICollection<string>));

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Empty entries are kept and no trimming is done. An empty string gives a list holding
			// one empty name, and "A, B" gives "A" and " B".
			return value.ToString().Split(new[] { culture.TextInfo.ListSeparator }, System.StringSplitOptions.None).ToList();
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
		{
			// Reports every destination type as supported. Conversions to types other than string
			// fall through to the base ConvertTo.
			return true;
		}
	}
}
