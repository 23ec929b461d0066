/*
 * Parses strings into integers limited by bounds that a derived class passes to the constructor,
 * and throws on unparsable or out-of-range text; other source types go to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal abstract class IntTypeConverter : TypeConverter
	{
		int _minValue;
		int _maxValue;
		internal IntTypeConverter(int minValue, int maxValue)
		{
			_minValue = minValue;
			_maxValue = maxValue;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// NumberStyles.Any with the given culture accepts signs, group separators and a
				// decimal point, but text with nonzero fractional digits, such as "2.5", still
				// fails.
				if (int.TryParse((string)value, NumberStyles.Any, culture, out int result))
				{
					// Both bounds are inclusive: with limits 1 and 10, "1" and "10" pass but "11"
					// throws.
					if (result >= _minValue && result <= _maxValue)
						return result;
					else
						throw new ArgumentOutOfRangeException("value", string.Format(Resources.Ddr.Resources.InvalidRange, _minValue, _maxValue));
				}
				else
					throw new ArgumentException(CommonResources.InvalidIntegerValue);
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
