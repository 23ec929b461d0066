/*
 * Supplies type converters for report designer property editing. A length converter forwards both
 * conversion directions to base overloads with an extra true argument. A font-size converter uses
 * points as its default unit, rejects lengths outside 1pt to 200pt, and offers theme and catalog
 * sizes as choices. A font-style converter puts theme styles ahead of the base enum values. A
 * string converter lists the names of .rds resources found through a resource provider service,
 * and the two font converters cache their value lists per converter instance.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Globalization;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.PageReportModel;
    using SR = GrapeCity.ActiveReports.Design.Resources.CommonResources;

    /// <summary>
    /// Both overrides pass true as the extra final argument of the matching base overload.
    /// </summary>
    internal sealed class NullableLengthConverter : LengthConverter
    {
        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
        {
            return ConvertFrom(context, culture, value, true);
        }

        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object value, Type destinationType)
        {
            return ConvertTo(context, culture, value, destinationType, true);
        }
    }

    internal sealed class FontSizeExpressionInfoConverter : LengthExpressionInfoConverter
    {
        private StandardValuesCollection? _standardValues;

        public FontSizeExpressionInfoConverter() : base()
        {
            // Sets the inherited default unit field to points.
            _defaultUnit = "pt";
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object? value)
        {
            // This validation will prohibit entering values out of possible range (1-200).
            object? result = base.ConvertFrom(context, culture, value);
            // The converted result is turned back into text so it can be parsed as a Length. Text
            // that does not parse as a valid Length skips the range check and is returned
            // unchanged.
            string? resultString = Convert.ToString(result);
            var inputLength = new Length(resultString);
            var minLength = new Length("1pt");
            var maxLength = new Length("200pt");
            // For example, "250pt" exceeds 200pt and "0.5pt" is below 1pt, so both throw.
            if (inputLength.IsValid &&
                (inputLength < minLength || inputLength > maxLength))
            {
                throw new ArgumentException(SR.OutOfRangeExpressionLength);
            }
            return result;
        }

        public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
        {
            // The list is built on the first call and reused afterwards.
            if (this._standardValues == null)
            {
                var values = SizeListCatalog.SizeList;
                // Two extra slots hold the theme major and minor sizes first, so a catalog of 16
                // sizes yields 18 entries.
                object[] convertedValues = new object[values.Count + 2];
                convertedValues[0] = ConvertFromString("=Theme.Fonts!MajorFont.Size");
                convertedValues[1] = ConvertFromString("=Theme.Fonts!MinorFont.Size");
                int i = 2;
                foreach (string v in values)
                {
                    // Appending the unit turns a catalog entry such as "12" into "12pt" before
                    // conversion.
                    convertedValues[i++] = ConvertFromString(v + "pt");
                }
                this._standardValues = new StandardValuesCollection(convertedValues);
            }
            return this._standardValues;
        }
    }

    internal sealed class FontStyleExpressionInfoConverter : EnumExpressionInfoConverter
    {
        private StandardValuesCollection? _standardValues;

        public override StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
        {
            if (this._standardValues == null)
            {
                StandardValuesCollection values = base.GetStandardValues(context);
                // When the base returns null, nothing is cached, so each later call asks the base
                // again and returns null.
                if (values != null)
                {
                    object?[] newValues = new object[values.Count + 2];
                    newValues[0] = ConvertFromString("=Theme.Fonts!MajorFont.Style");
                    newValues[1] = ConvertFromString("=Theme.Fonts!MinorFont.Style");
                    // The base values are copied starting at index 2, after the two theme entries.
                    values.CopyTo(newValues, 2);
                    this._standardValues = new StandardValuesCollection(newValues);
                }
            }
            return this._standardValues;
        }
    }

    #region SharedReferenceTypeConverter

    internal class SharedReferenceTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection? GetStandardValues(ITypeDescriptorContext? context)
        {
            // Without a context or container, no value list is offered.
            if (context != null && context.Container != null)
            {
                // If the resource provider service cannot be obtained, no list is offered.
                if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.IReportResourceProvider), context) is not GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.IReportResourceProvider resourceProvider)
                {
                    return null;
                }
                PageReport? report = DesignerUtilities.GetReportDefinition(context.Instance as IComponent);
                // The report's resource base URI is used, or null when no report definition is
                // found for the instance.
                System.Uri? uri = report != null ? report.ResourceLocator.BaseUri : null;
                // Only resources with the .rds extension are requested.
                System.Collections.ICollection? resources = resourceProvider.GetResources(uri, new string[] { ".rds" });
                if (resources == null)
                {
                    return null;
                }
                // The array is sized from the collection count and filled in enumeration order.
                string[] values = new string[resources.Count];
                int counter = 0;
                // The foreach casts each item to IReportResource, so an item of any other type
                // throws InvalidCastException.
                foreach (GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.IReportResource resource in resources)
                {
                    values[counter++] = resource.Name;
                }
                return new StandardValuesCollection(values);
            }
            return null;
        }
    }
    #endregion

}
