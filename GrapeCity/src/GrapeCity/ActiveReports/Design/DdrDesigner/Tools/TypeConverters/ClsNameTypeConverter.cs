/*
 * String converter that accepts text only when a helper judges it to be a valid CLR identifier.
 * IsValid rejects non-strings and names that fail the check. ConvertFrom runs the same check on
 * incoming strings, throwing with its own message for empty text, and then defers to the base
 * string conversion. Non-string values skip the check entirely.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters
{
    internal class ClsNameTypeConverter : StringConverter
    {
        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            var classname = value as string;
            return classname != null && ReportDesignHelpers.IsValidCLRIdentifier(classname);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) ||
                   base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var identifier = value as string;
            if (identifier != null)
            {
                // Empty text is caught before the identifier check, so the user sees a distinct
                // message instead of the generic invalid-identifier one.
                if (string.IsNullOrEmpty(identifier))
                    throw new ArgumentException(CommonResources.Error_NullOrEmptyIdentifier);
                if (!IsValid(context, identifier))
                    throw new ArgumentException(string.Format(CommonResources.Error_InvalidIdentifier, identifier));
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
