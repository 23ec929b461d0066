/*
 * Type converter base that parses property text into an integer within an inclusive range set by
 * the derived class; text that cannot be parsed or is out of range throws, and values that are not
 * strings go to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	abstract class IntTypeConverter : TypeConverter
	{
		internal IntTypeConverter(int minValue, int maxValue)
		{
			_minValue = minValue;
			_maxValue = maxValue;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text != null)
			{
				int result;
				// NumberStyles.Any with the given culture accepts group separators, so "1,000"
				// parses to 1000 under en-US.
				if (int.TryParse(text, NumberStyles.Any, culture, out result))
				{
					// Both bounds are inclusive: with -90 to 90, "90" is accepted and "91" throws.
					if (result >= _minValue && result <= _maxValue)
               {
						return result;
               }
					else
               {
						throw new ArgumentOutOfRangeException("value", string.Format(Resources.Ddr.Resources.InvalidRange, _minValue, _maxValue));
               }
				}
				else
				{
					throw new ArgumentException(Resources.CommonResources.InvalidIntegerValue);
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		private int _minValue;
		private int _maxValue;
	}
}
