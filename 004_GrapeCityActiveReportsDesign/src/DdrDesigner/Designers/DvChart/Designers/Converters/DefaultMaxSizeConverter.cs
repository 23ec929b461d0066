/*
 * Percentage converter where empty text means 100 percent. An empty string parses to 1.0, and a
 * NaN value displays as 1.0 formatted with P0, where the base class would give NaN and empty text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	internal class DefaultMaxSizeConverter : PercentageConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string val)
			{
				if (string.IsNullOrEmpty(val))
					return 1.0;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context,
			CultureInfo culture, object value, Type destinationType)
		{
			if ((destinationType == typeof(string)) && value is double)
			{
				double val = (double)value;
				// NaN is shown as the full percentage, so a blank entry and the display of an
				// unset value agree on 1.0.
				if (double.IsNaN(val))
				{
					return (1.0).ToString("P0", culture);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
