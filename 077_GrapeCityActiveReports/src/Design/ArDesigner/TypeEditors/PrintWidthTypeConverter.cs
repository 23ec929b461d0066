/*
 * Converts a print width between the float stored in inches and the text shown in the designer,
 * which is in centimetres when the design units are Metric.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal sealed class PrintWidthTypeConverter : TypeConverter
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
				float result = Convert.ToSingle(value, culture);

				// Example in Metric units: "5.08" becomes 2 inches; in other units the number is
				// kept as typed. Invalid text makes Convert.ToSingle throw FormatException.
				if (DesignSettings.DesignUnits == MeasurementUnits.Metric)
					result = result / 2.54f;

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
					// At most three decimals are kept, so 1.5 inches shows as "3.81" in Metric
					// units.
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
