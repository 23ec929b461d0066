/*
 * Converts a section height between the float stored in inches and the designer's display text,
 * which is in centimetres when the design units are Metric.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal sealed class SectionHeightTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		/// <remarks>
		///  This examines the given value.
		/// </remarks>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// float.Parse throws for invalid text. In Metric units "2.54" is stored as 1 inch.
				float result = float.Parse(value as string, culture);

				if (DesignSettings.DesignUnits == MeasurementUnits.Metric)
					result /= 2.54f;

				return result;
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
										 object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException(CommonResources.UnitConverterArgumentError);
			}

			if (destinationType == typeof(string))
			{
				if (value is float)
				{
					float f = (float)value;
					// Output keeps at most three decimals, so 0.25 inches shows as "0.635" in
					// Metric units.
					if (DesignSettings.DesignUnits == MeasurementUnits.Metric)
						return String.Format("{0:0.###}", f * 2.54f);
					else
						return String.Format("{0:0.###}", f);
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
