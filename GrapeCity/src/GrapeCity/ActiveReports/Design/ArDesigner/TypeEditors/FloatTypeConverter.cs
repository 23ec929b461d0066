/*
 * Converts a float property to and from the text shown in the designer, scaling by 2.54 when
 * GridSettings2.DesignUnits is metric. This way the stored value keeps one scale while the user
 * types and reads metric figures. Other units pass the number through unscaled.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    internal sealed class FloatTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if ((sourceType == typeof(string)))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if ((destinationType == typeof(InstanceDescriptor)))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if ((value is string))
            {
                // Parsing uses the supplied culture. In metric mode the entered figure is divided
                // by 2.54, so "5.08" is stored as 2.
                float result = System.Convert.ToSingle(value, culture);
                if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
                    result /= 2.54f;
                return result;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (ReferenceEquals(destinationType, null))
            {
                throw new ArgumentNullException(CommonResources.FloatTypeConverterArgumentError);
            }

            if ((destinationType == typeof(string)))
            {
                if (value is float)
                {
                    var reportUnit = (float)value;
                    // Display multiplies back by 2.54 and keeps at most three decimals without
                    // trailing zeros: 2 shows as "5.08", and 1.23456 shows as "1.235" in the other
                    // mode.
                    if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
                        return string.Format("{0:0.###}", reportUnit * 2.54f);
                    else
                        return string.Format("{0:0.###}", reportUnit);
                }
            }
            // Non-float values and other destination types use the base converter.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
