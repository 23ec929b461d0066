using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    /// <summary>
    /// Custom converter for float type.
    /// </summary>
	internal sealed class FloatTypeConverter : TypeConverter
	{
        /// <summary>
        /// Can convert from.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

        /// <summary>
        /// Can convert to.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

        /// <summary>
        /// Convert from.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
                // Parsed with the caller's culture, so the decimal separator follows it. Bad text
                // throws FormatException.
                var result = Convert.ToSingle((string)value, culture);

                //When measurement units are in cm need to convert it to inches first
                if (DesignSettings.DesignUnits == MeasurementUnits.Metric)
                    result = (result / 2.54f);

				return result;
			}
			return base.ConvertFrom(context, culture, value);
		}

        /// <summary>
        /// Convert to.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
                throw new ArgumentNullException(GrapeCity.ActiveReports.Design.Resources.CommonResources.FloatTypeConverterArgumentError);
			}
			if (destinationType == typeof(string))
			{
				if (value is float)
				{
					var result = (float)value;

                    //When measurement units are in cm need to convert inches to cm before showing in the Properties window
                    if (DesignSettings.DesignUnits == MeasurementUnits.Metric)
                    {
                        // For example, 2 inches is shown as 5.08. The result is rounded to three
                        // decimals, so a round trip can lose precision.
                        result = (result * 2.54f);
                        return string.Format("{0:0.###}", result);
                    }

					// The string is formatted with the current thread culture, not the culture
					// argument.
					return string.Format("{0:0.###}", result);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
    }
}
