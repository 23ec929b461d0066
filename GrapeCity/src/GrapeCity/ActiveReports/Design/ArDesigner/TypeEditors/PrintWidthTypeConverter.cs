using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Converts a print width stored in inches to and from its string form in the current design units.
	/// </summary>
	internal sealed class PrintWidthTypeConverter : TypeConverter
	{
		// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		// Converts the given object to the type of this converter, using the specified context and culture information.
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Input uses the current design units. In metric, "2.54" is stored as 1 inch.
				// Parsing failures propagate as exceptions.
				float width = Convert.ToSingle(value, culture);
				if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
				{
					width /= 2.54f;
				}

				return width;
			}
			return base.ConvertFrom(context, culture, value);
		}

		// Converts the given value object to the specified type, using the specified context and culture information.
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException(CommonResources.UnitConverterArgumentError);
			}
			if (destinationType == typeof(string) && value is float)
			{
				float width = (float)value;
				if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
				{
					// The result has no unit suffix, so ConvertFrom relies on the design units
					// being unchanged between display and entry.
					return string.Format("{0:0.###}", width * 2.54f);
				}
				return string.Format("{0:0.###}", width);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
