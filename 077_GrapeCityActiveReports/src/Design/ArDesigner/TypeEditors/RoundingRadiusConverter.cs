/*
 * Converts a rounding radius between a float from 0 to 100 and a percentage string. Values outside
 * that range are rejected in both directions.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <remarks>
	/// The RoundingRadiusConverter converts a rounding radius between a float and a percentage string.
	/// </remarks>
	internal sealed class RoundingRadiusConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		/// <remarks>
		///  This examines the given value.
		/// </remarks>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				var rrString = value as string;
				// Blank or all-space text converts to null rather than to a number.
				rrString = rrString.Trim();
				if (rrString.Length == 0)
					return null;
				// Everything from the first percent sign on is dropped before parsing. "25.5%"
				// gives 25.5, and "30 %" gives 30 because the parse accepts the trailing space.
				var percentSymbIndex = rrString.IndexOf("%");
				if (percentSymbIndex != -1)
					rrString = rrString.Substring(0, percentSymbIndex);
				float convertedValue = Convert.ToSingle(rrString, culture);
				// Values such as 150 or -1 throw with the out-of-range message instead of being
				// clamped.
				if (convertedValue > 100.0f || convertedValue < 0.0f)
					throw new Exception(string.Format(CommonResources.RoundingRadiusOutOfRange, convertedValue));
				return convertedValue;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException(CommonResources.FloatTypeConverterArgumentError);
			}

			if (destinationType == typeof(string))
			{
				if (value is float)
				{
					float f = (float)value;
					if (f > 100.0f || f < 0.0f)
						throw new Exception(string.Format(CommonResources.RoundingRadiusOutOfRange, f));
					// At most two decimals are kept, so 33.333 shows as "33.33%".
					return String.Format(culture, "{0:0.##}%", f);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
