/*
 * Turns border color and border width values into one display string for expandable property-grid
 * entries, and rebuilds them from edited sub-property values. Both converters read five
 * ExpressionInfo sides: Default, Left, Right, Top and Bottom. When ExternalStyleResolver finds an
 * external style, any side that reports an inherited value is replaced with the matching side of
 * that style. If all four edge sides are empty, only the default is shown; otherwise all five are
 * joined. CreateInstance goes the other way, putting an "Inherit" expression in place of each
 * empty entry before building the designer object.
 */
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class BorderColorConverter2<T> : ExpandableExpressionConverter<T> where T : System.ComponentModel.TypeConverter
    {
        public override string ConvertToString(ITypeDescriptorContext context, object instance,
            CultureInfo culture, object value)
        {
            // A value that is not an IBorderColor, including null, yields an empty string instead
            // of an exception.
            if (!(value is IBorderColor o))
            {
                return string.Empty;
            }

            // A null culture falls back to the UI culture, which also decides the list separator
            // used below.
            culture ??= CultureInfo.CurrentUICulture;

            ExpressionInfo exDefult = o.Default;
            ExpressionInfo exLeft = o.Left;
            ExpressionInfo exRight = o.Right;
            ExpressionInfo exTop = o.Top;
            ExpressionInfo exBottom = o.Bottom;
            // Sides still marked as inherited are swapped for the external style's sides so the
            // grid shows the effective color. If no style is found, the inherited values are
            // formatted as they are.
            Style externalStyle = ExternalStyleResolver.GetExternalStyle(this, context, instance);
            if (externalStyle != null)
            {
                if (exDefult.IsInheritedValue())
                {
                    exDefult = externalStyle.BorderColor.Default;
                }
                if (exLeft.IsInheritedValue())
                {
                    exLeft = externalStyle.BorderColor.Left;
                }
                if (exRight.IsInheritedValue())
                {
                    exRight = externalStyle.BorderColor.Right;
                }
                if (exTop.IsInheritedValue())
                {
                    exTop = externalStyle.BorderColor.Top;
                }
                if (exBottom.IsInheritedValue())
                {
                    exBottom = externalStyle.BorderColor.Bottom;
                }
            }

            ColorExpressionInfoConverter colorConverter = new ColorExpressionInfoConverter();
            // The default side is formatted with the plain color converter, and the four edges
            // with the nullable color converter.
            NullableColorExpressionInfoConverter borderColorConvertor = new NullableColorExpressionInfoConverter();

            // The Default side is not checked here, so when every edge is empty the result is just
            // the default's text, even if the default is empty too.
            if (ReportHelper.IsEmptyExpression(exLeft) && ReportHelper.IsEmptyExpression(exRight) && ReportHelper.IsEmptyExpression(exTop) && ReportHelper.IsEmptyExpression(exBottom))
            {
                return colorConverter.ConvertTo(context, culture, exDefult, typeof(string)) as string;
            }

            // With an en-US culture the list separator is a comma, so five sides read like "A, B,
            // C, D, E" in the order Default, Left, Right, Top, Bottom.
            string separator = $"{culture.TextInfo.ListSeparator} ";

            // The value 50 is only an initial capacity; the builder grows if the joined text is
            // longer.
            StringBuilder builder = new StringBuilder(50);
            builder.Append(colorConverter.ConvertTo(context, culture, exDefult, typeof(string)));
            builder.Append(separator);
            builder.Append(borderColorConvertor.ConvertTo(context, culture, exLeft, typeof(string)));
            builder.Append(separator);
            builder.Append(borderColorConvertor.ConvertTo(context, culture, exRight, typeof(string)));
            builder.Append(separator);
            builder.Append(borderColorConvertor.ConvertTo(context, culture, exTop, typeof(string)));
            builder.Append(separator);
            builder.Append(borderColorConvertor.ConvertTo(context, culture, exBottom, typeof(string)));

            return builder.ToString();
        }

        /// <summary>
        /// Reads the five sides from the dictionary by name. Any side that ReportHelper reports as
        /// empty becomes an Inherit expression, so clearing a sub-property makes that side inherit
        /// again.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // One Inherit expression instance is shared by every empty side.
            ExpressionInfo inherit = ExpressionInfo.FromString("Inherit");
            ExpressionInfo defaultColor = (ExpressionInfo)propertyValues["Default"];
            if (ReportHelper.IsEmptyExpression(defaultColor))
                defaultColor = inherit;
            ExpressionInfo topColor = (ExpressionInfo)propertyValues["Top"];
            if (ReportHelper.IsEmptyExpression(topColor))
                topColor = inherit;
            ExpressionInfo bottomColor = (ExpressionInfo)propertyValues["Bottom"];
            if (ReportHelper.IsEmptyExpression(bottomColor))
                bottomColor = inherit;
            ExpressionInfo leftColor = (ExpressionInfo)propertyValues["Left"];
            if (ReportHelper.IsEmptyExpression(leftColor))
                leftColor = inherit;
            ExpressionInfo rightColor = (ExpressionInfo)propertyValues["Right"];
            if (ReportHelper.IsEmptyExpression(rightColor))
                rightColor = inherit;

            // The arguments go in the order default, left, right, top, bottom, which differs from
            // the order in which the dictionary entries are read.
            return new BorderColorDesigner(defaultColor, leftColor, rightColor, topColor, bottomColor);
        }
    }


    /// <summary>
    /// Mirrors the border color converter for border widths, but a single length converter formats
    /// all five sides.
    /// </summary>
    internal sealed class BorderWidthConverter2<T> : ExpandableExpressionConverter<T> where T : System.ComponentModel.TypeConverter
    {
        public override string ConvertToString(ITypeDescriptorContext context, object instance,
                                               CultureInfo culture, object value)
        {
            if (!(value is IBorderWidth o))
            {
                return string.Empty;
            }

            culture ??= CultureInfo.CurrentUICulture;

            ExpressionInfo exDefult = o.Default;
            ExpressionInfo exLeft = o.Left;
            ExpressionInfo exRight = o.Right;
            ExpressionInfo exTop = o.Top;
            ExpressionInfo exBottom = o.Bottom;
            // Inherited sides are taken from the external style's BorderWidth; without a style
            // they stay as they are.
            Style externalStyle = ExternalStyleResolver.GetExternalStyle(this, context, instance);
            if (externalStyle != null)
            {
                if (exDefult.IsInheritedValue())
                {
                    exDefult = externalStyle.BorderWidth.Default;
                }
                if (exLeft.IsInheritedValue())
                {
                    exLeft = externalStyle.BorderWidth.Left;
                }
                if (exRight.IsInheritedValue())
                {
                    exRight = externalStyle.BorderWidth.Right;
                }
                if (exTop.IsInheritedValue())
                {
                    exTop = externalStyle.BorderWidth.Top;
                }
                if (exBottom.IsInheritedValue())
                {
                    exBottom = externalStyle.BorderWidth.Bottom;
                }
            }

            LengthExpressionInfoConverter lengthInfoConvertor = new LengthExpressionInfoConverter();
            // For example, Default at 1pt with all four edges empty shows only the default's text;
            // setting any one edge switches to the five-part joined form.
            if (ReportHelper.IsEmptyExpression(exLeft) && ReportHelper.IsEmptyExpression(exRight) && ReportHelper.IsEmptyExpression(exTop) && ReportHelper.IsEmptyExpression(exBottom))
            {
                return lengthInfoConvertor.ConvertTo(context, culture, exDefult, typeof(string)) as string;
            }

            string separator = $"{culture.TextInfo.ListSeparator} ";

            // The value 35 is only an initial capacity and does not limit the length of the
            // result.
            StringBuilder builder = new StringBuilder(35);
            builder.Append(lengthInfoConvertor.ConvertTo(context, culture, exDefult, typeof(string)));
            builder.Append(separator);
            builder.Append(lengthInfoConvertor.ConvertTo(context, culture, exLeft, typeof(string)));
            builder.Append(separator);
            builder.Append(lengthInfoConvertor.ConvertTo(context, culture, exRight, typeof(string)));
            builder.Append(separator);
            builder.Append(lengthInfoConvertor.ConvertTo(context, culture, exTop, typeof(string)));
            builder.Append(separator);
            builder.Append(lengthInfoConvertor.ConvertTo(context, culture, exBottom, typeof(string)));

            return builder.ToString();
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            ExpressionInfo inherit = ExpressionInfo.FromString("Inherit");
            ExpressionInfo defaultWidth = (ExpressionInfo)propertyValues["Default"];
            if (ReportHelper.IsEmptyExpression(defaultWidth))
                defaultWidth = inherit;
            ExpressionInfo top = (ExpressionInfo)propertyValues["Top"];
            if (ReportHelper.IsEmptyExpression(top))
                top = inherit;
            ExpressionInfo bottom = (ExpressionInfo)propertyValues["Bottom"];
            if (ReportHelper.IsEmptyExpression(bottom))
                bottom = inherit;
            ExpressionInfo left = (ExpressionInfo)propertyValues["Left"];
            if (ReportHelper.IsEmptyExpression(left))
                left = inherit;
            ExpressionInfo right = (ExpressionInfo)propertyValues["Right"];
            if (ReportHelper.IsEmptyExpression(right))
                right = inherit;

            // Unlike the color converter, construction runs through LocalizeException with the
            // context, so an exception thrown by the BorderWidthDesigner constructor is passed to
            // that base-class helper.
            return LocalizeException(() => new BorderWidthDesigner(defaultWidth, left, right, top, bottom), context);
        }
    }
}
