/*
 * Converts text such as "40%" to the fraction 0.4 and back, checking the number against MinValue
 * and MaxValue, which subclasses override to change the range. Empty text and NaN map to each
 * other, so an unset value round-trips as empty text. CanConvertFrom and CanConvertTo report true
 * for every type.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
	internal class PercentageConverter : TypeConverter
	{
		protected virtual int MinValue
		{
			get { return 0; }
		}

		protected virtual int MaxValue { get; } = 100;

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string val)
			{
				if (string.IsNullOrEmpty(val))
					return double.NaN;

				double result;
				try
				{
					// Splits on the first character of the current culture's percent symbol and
					// parses the text before it with the given culture, so "40%" gives 40, and
					// text without the symbol is parsed whole.
					result = double.Parse(val.Split(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol[0])[0], culture);
					if ((result < MinValue) || (result > MaxValue))
						throw new ArgumentOutOfRangeException();
				}
				catch
				{
					// Parse errors and range failures both end up as this one exception, which
					// names the allowed range.
					throw new ArgumentOutOfRangeException(String.Format(Resources.Ddr.Resources.InvalidRange, MinValue, MaxValue));
				}
				// The stored value is a fraction, so 40 becomes 0.4.
				return result / 100.0;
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
					return string.Empty;
				}
				// P0 multiplies by 100 and rounds to a whole number, so 0.4 displays as 40 with
				// the culture's percent symbol.
				return val.ToString("P0", culture);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return true;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return true;
		}
	}
}
