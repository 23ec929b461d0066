/*
 * Percentage converter where empty text means the minimum. Empty strings parse to MinValue / 100,
 * and a NaN value displays as MinValue formatted with P0; all other input goes through the base
 * conversions.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	internal class PercentageValueConverter : PercentageConverter
	{
		public PercentageValueConverter() : base() { }

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string val)
			{
				if (string.IsNullOrEmpty(val))
					return (double)MinValue / 100.0;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context,
			CultureInfo culture, object value, Type destinationType)
		{
			if ((destinationType == typeof(string)) && value is double)
			{
				double val = (double)value;
				if (double.IsNaN(val))
				{
					// With MinValue 0, this formats 0.0, so NaN shows as 0 percent instead of
					// empty text.
					return ((double)MinValue).ToString("P0", culture);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
