/*
 * Presents a border-width designer as one line of text and rebuilds a BorderWidthDesigner from the
 * grid's edited sub-properties. Display resolves inherited sides against the external style and
 * formats all five parts with one LengthExpressionInfoConverter. Rebuilding maps empty entries to
 * the literal Inherit. The steps and the part order match the border color and style converters.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class BorderWidthExpressionConverter<T> : ExpandableStyleConverter<T> where T : TypeConverter
    {
        /// <summary>
        /// Returns empty text for anything that is not an IBorderWidth. A null culture becomes the
        /// current UI culture, so a list separator is always available.
        /// </summary>
        public override string ConvertToString(ITypeDescriptorContext a, object b, CultureInfo c, object d)
        {
            if (!(d is IBorderWidth borderWidth))
            {
                return string.Empty;
            }

            if (c == null)
            {
                c = CultureInfo.CurrentUICulture;
            }

            ExpressionInfo expressionInfo = borderWidth.Default;
            ExpressionInfo expressionInfo2 = borderWidth.Left;
            ExpressionInfo expressionInfo3 = borderWidth.Right;
            ExpressionInfo expressionInfo4 = borderWidth.Top;
            ExpressionInfo expressionInfo5 = borderWidth.Bottom;
            // A side keeps its own value unless it is inherited and an external style exists. In
            // that case the style's width for the same side is shown.
            if (StyleConverterExtensions.GetExternalStyle(this, a, b) is GrapeCity.ActiveReports.PageReportModel.Style style)
            {
                if (expressionInfo.IsInheritedValue())
                {
                    expressionInfo = style.BorderWidth.Default;
                }

                if (expressionInfo2.IsInheritedValue())
                {
                    expressionInfo2 = style.BorderWidth.Left;
                }

                if (expressionInfo3.IsInheritedValue())
                {
                    expressionInfo3 = style.BorderWidth.Right;
                }

                if (expressionInfo4.IsInheritedValue())
                {
                    expressionInfo4 = style.BorderWidth.Top;
                }

                if (expressionInfo5.IsInheritedValue())
                {
                    expressionInfo5 = style.BorderWidth.Bottom;
                }
            }

            var lengthConverter = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LengthExpressionInfoConverter();
            // With all four sides empty, only the default is shown. Any non-empty side switches
            // the output to the five-part form.
            if (ReportDesignHelpers.IsEmptyExpression(expressionInfo2) && ReportDesignHelpers.IsEmptyExpression(expressionInfo3) && ReportDesignHelpers.IsEmptyExpression(expressionInfo4) && ReportDesignHelpers.IsEmptyExpression(expressionInfo5))
            {
                return (string)lengthConverter.ConvertTo(a, c, expressionInfo, typeof(string));
            }

            // Parts follow the order Default, Left, Right, Top, Bottom. With ', ' as the
            // separator, the result looks like D, L, R, T, B.
            string value = c.TextInfo.ListSeparator + " ";
            // 35 is only the starting capacity; the builder grows if the formatted lengths are
            // longer.
            StringBuilder stringBuilder = new StringBuilder(35);
            stringBuilder.Append(lengthConverter.ConvertTo(a, c, expressionInfo, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(lengthConverter.ConvertTo(a, c, expressionInfo2, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(lengthConverter.ConvertTo(a, c, expressionInfo3, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(lengthConverter.ConvertTo(a, c, expressionInfo4, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(lengthConverter.ConvertTo(a, c, expressionInfo5, typeof(string)));
            return stringBuilder.ToString();

        }

        public override object CreateInstance(ITypeDescriptorContext a, System.Collections.IDictionary b)
        {
            // Cleared entries, as judged by ReportDesignHelpers.IsEmptyExpression, become this
            // literal Inherit expression.
            ExpressionInfo inherit = ExpressionInfo.FromString("Inherit");

            ExpressionInfo defaultWidth = (ExpressionInfo)b["Default"];
            if (ReportDesignHelpers.IsEmptyExpression(defaultWidth))
            {
                defaultWidth = inherit;
            }

            ExpressionInfo top = (ExpressionInfo)b["Top"];
            if (ReportDesignHelpers.IsEmptyExpression(top))
            {
                top = inherit;
            }

            ExpressionInfo bottom = (ExpressionInfo)b["Bottom"];
            if (ReportDesignHelpers.IsEmptyExpression(bottom))
            {
                bottom = inherit;
            }

            ExpressionInfo left = (ExpressionInfo)b["Left"];
            if (ReportDesignHelpers.IsEmptyExpression(left))
            {
                left = inherit;
            }

            ExpressionInfo right = (ExpressionInfo)b["Right"];
            if (ReportDesignHelpers.IsEmptyExpression(right))
            {
                right = inherit;
            }

            // The named locals make the argument order explicit: default, left, right, top,
            // bottom. Construction goes through the base class's LocalizeException with the
            // context.
            return LocalizeException(() => new BorderWidthDesigner(defaultWidth, left, right, top, bottom), a);
        }
    }
}
