/*
 * Converts a maximum-length value between property-grid text and an integer. Empty text maps to 0
 * and 0 maps back to empty text, so the two directions round-trip. Any other text must be a whole
 * number from 1 through 1,000,000,000; otherwise an ArgumentException with a localized message is
 * thrown.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Win.Internal;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class MaxLengthConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string stringValue = value as string;
            if (stringValue != null)
            {
                if (string.IsNullOrEmpty(stringValue))
                {
                    return 0;
                }

                // For example, "50" yields 50; "0", "-5" and "1000000001" fail the range check and
                // "abc" fails parsing, and all of these reach the throw.
                if (Int32.TryParse(stringValue, out int intValue) && intValue >= 1 && intValue <= 1000000000)
                {
                    return intValue;
                }

                throw new ArgumentException(CommonResources.InputFieldMaxLengthError);
            }

            // Non-string input, including null, is handed to the base TypeConverter.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is int intValue)
                {
                    if (intValue == 0)
                    {
                        return string.Empty;
                    }

                    // Non-zero values are formatted with the given culture; non-int values and
                    // other destination types go to the base converter.
                    return intValue.ToString(culture);
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string) || base.CanConvertFrom(context, sourceType))
            {
                return true;
            }

            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string) || base.CanConvertTo(context, destinationType))
            {
                return true;
            }

            return false;
        }
    }
}
