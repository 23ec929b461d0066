/*
 * Converts between text and BorderStyleDesigner values, which hold a default style plus left,
 * right, top and bottom styles. ConvertFrom gets the parts of the text from GetValuesFromList and
 * turns each part into an ExpressionInfo with EnumExpressionInfoConverter. ConvertTo writes the
 * parts back in the same order, joined by the culture's list separator. GetProperties and
 * CreateInstance expose the five styles as sub-properties and build a new designer from their
 * values. GetStandardValues builds a dropdown list from the enum named by the property's
 * ExpressionBaseTypeAttribute and caches it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class BorderStyleConverter : BaseExpandableConverter
    {
        /// <summary>
        /// Cache filled on the first successful GetStandardValues call and returned on every later
        /// call made on this converter instance, whatever context is passed.
        /// </summary>
        private StandardValuesCollection _enumValues;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                text = text.Trim();
                // Blank or whitespace-only text resets the property to the designer's default
                // border style.
                if (string.IsNullOrEmpty(text)) return new BorderStyleDesigner(DesignerDefaults.DefaultBorderStyle);
                string[] strings = GetValuesFromList(text, culture);
                int length = strings.Length;
                var eicConverter = new EnumExpressionInfoConverter();
                // A single part goes to the one-argument constructor as the default style; the
                // last argument of ConvertFrom is false for this part and for the default slot
                // below, and true for the four side slots.
                if (length == 1) return new BorderStyleDesigner(eicConverter.ConvertFrom(context, culture, strings[0], false) as ExpressionInfo);
                // Two to five parts fill the slots Default, Left, Right, Top and Bottom in that
                // order, and missing trailing slots get DesignerDefaults.BorderStyle. For example,
                // "Solid, Dashed" sets Default to Solid, Left to Dashed, and Right, Top and Bottom
                // to the designer default.
                if (length < 6)
                {
                    var eicExpInfo = new ExpressionInfo[5];
                    for (var i = 0; i < 5; ++i)
                    {
                        string s;
                        if (i > length - 1) s = (string)DesignerDefaults.BorderStyle;
                        else s = strings[i];
                        eicExpInfo[i] = eicConverter.ConvertFrom(context, culture, s, i != 0) as ExpressionInfo;
                    }
                    return new BorderStyleDesigner(eicExpInfo[0], eicExpInfo[1], eicExpInfo[2], eicExpInfo[3], eicExpInfo[4]);
                }
                // Six or more parts cannot be mapped onto the five slots.
                throw new ArgumentException(CommonResources.ParameterCountMismatch);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var eicConverter = new EnumExpressionInfoConverter();
                // A bare ExpressionInfo, such as the value of one expanded sub-property, is
                // formatted on its own.
                if (value is ExpressionInfo) return eicConverter.ConvertTo(context, culture, value, destinationType);
                // Any value that is neither an ExpressionInfo nor a BorderStyleDesigner is shown
                // as an empty string.
                if (!(value is BorderStyleDesigner)) return string.Empty;
                var borderStyleDesigner = (BorderStyleDesigner)value;
                // When culture is null, the separator comes from CurrentUICulture.
                if (culture == null) culture = CultureInfo.CurrentUICulture;
                string separator = culture.TextInfo.ListSeparator + " ";
                // When all four sides are empty expressions, only the default is written, for
                // example "Solid", which ConvertFrom reads back as one part.
                if (DesignerUtilities.IsEmptyExpression(borderStyleDesigner.Left) && DesignerUtilities.IsEmptyExpression(borderStyleDesigner.Right) && DesignerUtilities.IsEmptyExpression(borderStyleDesigner.Top) && DesignerUtilities.IsEmptyExpression(borderStyleDesigner.Bottom)) return eicConverter.ConvertTo(context, culture, borderStyleDesigner.Default, destinationType);
                // Otherwise all five parts are written in the order ConvertFrom expects, for
                // example "Solid, Dashed, Solid, Solid, Solid" when the list separator is a comma.
                var sb = new StringBuilder(50);
                sb.Append(eicConverter.ConvertTo(context, culture, borderStyleDesigner.Default, destinationType));
                sb.Append(separator);
                sb.Append(eicConverter.ConvertTo(context, culture, borderStyleDesigner.Left, destinationType));
                sb.Append(separator);
                sb.Append(eicConverter.ConvertTo(context, culture, borderStyleDesigner.Right, destinationType));
                sb.Append(separator);
                sb.Append(eicConverter.ConvertTo(context, culture, borderStyleDesigner.Top, destinationType));
                sb.Append(separator);
                sb.Append(eicConverter.ConvertTo(context, culture, borderStyleDesigner.Bottom, destinationType));
                return sb.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // These names must match the keys that CreateInstance reads.
            return GetProperties(context, value, attributes,
                                 new[] { "Default", "Left", "Right", "Top", "Bottom" });
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Each entry is cast to ExpressionInfo, so a value of any other type throws
            // InvalidCastException.
            return new BorderStyleDesigner(
                (ExpressionInfo)propertyValues["Default"],
                (ExpressionInfo)propertyValues["Left"],
                (ExpressionInfo)propertyValues["Right"],
                (ExpressionInfo)propertyValues["Top"],
                (ExpressionInfo)propertyValues["Bottom"]);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // Always true, even though GetStandardValues can return null for properties without an
            // ExpressionBaseTypeAttribute.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (_enumValues == null)
            {
                try
                {
                    var attr = context.PropertyDescriptor.Attributes[typeof(ExpressionBaseTypeAttribute)];
                    // Without the attribute, null is returned and nothing is cached, so the lookup
                    // runs again on the next call.
                    if (attr == null) return null;
                    // Each enum name becomes a designer whose default style is that name.
                    var values = Enum.GetNames(((ExpressionBaseTypeAttribute)attr).BaseType)
                        .Select((v) => new BorderStyleDesigner(ExpressionInfo.FromString(v)))
                        .ToArray();
                    // If Enum.GetNames throws ArgumentNullException or ArgumentException (for
                    // example, because the base type is not an enum), the catch blocks return
                    // _enumValues, which is still null at that point.
                    _enumValues = new StandardValuesCollection(values);
                }
                catch (ArgumentNullException) { return _enumValues; }
                catch (ArgumentException) { return _enumValues; }
            }
            return _enumValues;
        }
    }
}
