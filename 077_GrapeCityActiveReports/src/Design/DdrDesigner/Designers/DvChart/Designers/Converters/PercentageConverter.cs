/*
 * Converts between percent text in the property grid and fractional double values, with a range
 * check on the whole-number percent. PercentageConverter parses text such as "45%" into 0.45 and
 * formats 0.45 back with the "P0" format. It maps empty text to NaN and NaN to empty text.
 * Subclasses change the allowed range through MinValue and MaxValue, and PercentageValueConverter
 * maps empty text and NaN to MinValue instead.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters
{
    internal class PercentageConverter : TypeConverter
    {
        /// <summary>
        /// The bounds are whole percents, checked before the division by 100 and inclusive at both
        /// ends.
        /// </summary>
        protected virtual int MinValue => 0;

        protected virtual int MaxValue => 100;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string stringValue)
            {
                if (string.IsNullOrEmpty(stringValue))
                {
                    return double.NaN;
                }
                double doubleValue;
                try
                {
                    // Keeps the text before the first character of the current culture's percent
                    // symbol and parses it with the supplied culture, so "45%" and "45" both give
                    // 45. Any failure here, a parse error included, is rethrown below as the range
                    // error.
                    doubleValue = double.Parse(stringValue.Split(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol[0])[0], culture);
                    if (doubleValue < MinValue || doubleValue > MaxValue)
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                }
                catch
                {
                    // The message is the InvalidRange resource filled with both bounds, so bad
                    // format and bad range reach the caller as the same exception type.
                    throw new ArgumentOutOfRangeException(string.Format(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.InvalidRange,
                        MinValue, MaxValue));
                }
                // Stores a fraction: 45 becomes 0.45, and -50 under OverlapConverter becomes -0.5.
                return doubleValue / 100;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is double)
                {
                    var doubleValue = (double)value;
                    if (double.IsNaN(doubleValue))
                    {
                        return string.Empty;
                    }
                    else
                    {
                        // P0 multiplies by 100 and rounds to a whole percent, so 0.456 shows as 46
                        // with the culture's percent sign.
                        return doubleValue.ToString("P0", culture);
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Both Can methods claim every type; pairs not handled above fall through to the base
        /// TypeConverter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }
    }

    internal class PercentageValueConverter : PercentageConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string stringValue)
            {
                if (string.IsNullOrEmpty(stringValue))
                {
                    // Empty text yields MinValue as a fraction (0 with the default bounds) instead
                    // of NaN.
                    return MinValue / 100d;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is double)
                {
                    var doubleValue = (double)value;
                    if (double.IsNaN(doubleValue))
                    {
                        // NaN shows as MinValue formatted as a percent, 0 percent with the default
                        // bounds, rather than as empty text.
                        return MinValue.ToString("P0", culture);
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    internal class OverlapConverter : PercentageConverter
    {
        /// <summary>
        /// Widens the range to -100 through 100, so text such as "-50%" parses to -0.5.
        /// </summary>
        protected override int MinValue => -100;
    }

    internal class InnerRadiusConverter : PercentageConverter
    {
        /// <summary>
        /// Caps the range at 99, so "100%" is rejected with the range error while "99%" gives 0.99.
        /// </summary>
        protected override int MaxValue => 99;
    }
}
