/*
 * Converts a FontDesigner to and from a single line of text for the property grid. ConvertTo joins
 * style, family, size and weight with the culture's list separator. ConvertFrom splits such text,
 * parses each part with its own converter and applies the results through FontDesigner.Update, so
 * defaults end up stored as Inherit.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using Enums = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
    internal sealed class FontItemDesignerConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
        {
            if (type == typeof(string))
                return true;
            return base.CanConvertTo(context, type);
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
        {
            if (type == typeof(string))
                return true;
            return base.CanConvertFrom(context, type);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var designer = value as FontDesigner;
                if (designer != null)
                {
                    // With an en-US culture the list separator is a comma, so the text reads like
                    // Normal, Arial, 10pt, Normal.
                    return String.Format(CultureInfo.InvariantCulture, "{0}{4} {1}{4} {2}{4} {3}",
                        designer.FontStyle,
                        designer.FontFamily,
                        designer.FontSize,
                        designer.FontWeight,
                        culture.TextInfo.ListSeparator
                    );
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var stringValue = value as string;
            if (stringValue != null)
            {
                // The text is applied to the designer already held by the edited property, and
                // that same instance is returned. Without such a designer, the base conversion is
                // used.
                var designer = context.PropertyDescriptor?.GetValue(context.Instance) as FontDesigner;
                if (designer != null)
                {
                    var trimmedText = stringValue.Trim();
                    // Blank input leaves the font unchanged.
                    if (string.IsNullOrEmpty(trimmedText))
                    {
                        return designer;
                    }
                    // Parts are taken by position, so the text must yield at least four entries in
                    // style, family, size, weight order.
                    var valueStrings = BaseExpandableConverter.GetValuesFromList(trimmedText, culture);

                    var fontStyleValue =
                      EnumExpressionInfoConverter.CreateForEnum(typeof(Enums.FontStyle))
                        .ConvertFrom(context,
                          culture,
                          valueStrings[0]) as ExpressionInfo;

                    var fontFamilyValue = ExpressionInfo.FromString(valueStrings[1]);
                    
                    // Arial is mapped to Inherit here already; Update would map it the same way.
                    if (fontFamilyValue?.ToString() == "Arial")
                        fontFamilyValue = ExpressionInfo.FromString("Inherit");

                    var fontSizeValue =
                      new FontSizeExpressionInfoConverter().ConvertFrom(context,
                          culture,
                          valueStrings[2])
                        as ExpressionInfo;

                    var fontWeightValue =
                      EnumExpressionInfoConverter.CreateForEnum(typeof(Enums.FontWeight)).ConvertFrom(
                          context,
                          culture,
                          valueStrings[3]) as ExpressionInfo;

                    // Update maps the remaining defaults (Normal style and weight, 10pt size) to
                    // Inherit and writes all four together.
                    designer.Update(fontStyleValue, fontFamilyValue, fontSizeValue, fontWeightValue);
                    return designer;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
