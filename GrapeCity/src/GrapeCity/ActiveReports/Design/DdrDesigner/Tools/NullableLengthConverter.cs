/*
 * Converts lengths with empty text mapping to Length.Empty, and an undefined Length mapping back
 * to an empty string. It does this by passing true to LengthConverter's protected overloads.
 */
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class NullableLengthConverter : LengthConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return ConvertFrom(context, culture, value, true);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			return ConvertTo(context, culture, value, destinationType, true);
		}
	}
}
