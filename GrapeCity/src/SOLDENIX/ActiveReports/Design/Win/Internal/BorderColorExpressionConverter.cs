/*
 * Shows a border-color designer as a single line of text in the property grid and rebuilds it from
 * edited sub-property values. When formatting, each side still set to inherit is replaced by the
 * external style's value, if one is found, so the text reflects what will apply. Rebuilding turns
 * every empty entry into the literal expression Inherit before the BorderColorDesigner is created.
 */
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class BorderColorExpressionConverter<T> : ExpandableStyleConverter<T> where T : TypeConverter
    {
        /// <summary>
        /// Any value that is not an IBorderColor, including null, gives empty text. A missing
        /// culture falls back to the current UI culture, whose list separator joins the parts.
        /// </summary>
        public override string ConvertToString(ITypeDescriptorContext a, object b, CultureInfo c, object d)
        {
            if (!(d is IBorderColor))
            {
                return string.Empty;
            }

            if (c == null)
            {
                c = CultureInfo.CurrentUICulture;
            }
            var borderColor = d as IBorderColor;
            ExpressionInfo expressionInfo = borderColor.Default;
            ExpressionInfo expressionInfo2 = borderColor.Left;
            ExpressionInfo expressionInfo3 = borderColor.Right;
            ExpressionInfo expressionInfo4 = borderColor.Top;
            ExpressionInfo expressionInfo5 = borderColor.Bottom;
            // Only sides whose own value is inherited are swapped. Explicitly set sides keep their
            // value even when an external style exists, and the designer itself is left unchanged.
            if (StyleConverterExtensions.GetExternalStyle(this, a, b) is GrapeCity.ActiveReports.PageReportModel.Style style)
            {
                if (expressionInfo.IsInheritedValue())
                {
                    expressionInfo = style.BorderColor.Default;
                }

                if (expressionInfo2.IsInheritedValue())
                {
                    expressionInfo2 = style.BorderColor.Left;
                }

                if (expressionInfo3.IsInheritedValue())
                {
                    expressionInfo3 = style.BorderColor.Right;
                }

                if (expressionInfo4.IsInheritedValue())
                {
                    expressionInfo4 = style.BorderColor.Top;
                }

                if (expressionInfo5.IsInheritedValue())
                {
                    expressionInfo5 = style.BorderColor.Bottom;
                }
            }

            // The default color goes through the plain color converter and the four sides through
            // the nullable one.
            ColorExpressionInfoConverter colorExpressionInfoConverter = new ColorExpressionInfoConverter();
            NullableColorExpressionInfoConverter nullableColorExpressionInfoConverter = new NullableColorExpressionInfoConverter();
            // When all four sides are empty, only the default is shown; otherwise all five parts
            // are listed.
            if (ReportDesignHelpers.IsEmptyExpression(expressionInfo2) && ReportDesignHelpers.IsEmptyExpression(expressionInfo3) && ReportDesignHelpers.IsEmptyExpression(expressionInfo4) && ReportDesignHelpers.IsEmptyExpression(expressionInfo5))
            {
                return (string)colorExpressionInfoConverter.ConvertTo(a, c, expressionInfo, typeof(string));
            }

            // The order is Default, Left, Right, Top, Bottom. With the en-US separator ',' the
            // text takes the form D, L, R, T, B.
            string value = c.TextInfo.ListSeparator + " ";
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(50);
            stringBuilder.Append(colorExpressionInfoConverter.ConvertTo(a, c, expressionInfo, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(nullableColorExpressionInfoConverter.ConvertTo(a, c, expressionInfo2, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(nullableColorExpressionInfoConverter.ConvertTo(a, c, expressionInfo3, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(nullableColorExpressionInfoConverter.ConvertTo(a, c, expressionInfo4, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(nullableColorExpressionInfoConverter.ConvertTo(a, c, expressionInfo5, typeof(string)));
            return stringBuilder.ToString();

        }

        /// <summary>
        /// Dictionary keys are read in the order Default, Top, Bottom, Left, Right. An entry of any
        /// type other than ExpressionInfo makes the cast throw InvalidCastException.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext a, System.Collections.IDictionary b)
        {
            // One shared Inherit expression stands in for every cleared entry, so a blanked side
            // reverts to inheriting rather than staying empty.
            ExpressionInfo inherit = ExpressionInfo.FromString("Inherit");
            ExpressionInfo expressionInfo = (ExpressionInfo)b["Default"];
            if (ReportDesignHelpers.IsEmptyExpression(expressionInfo))
            {
                expressionInfo = inherit;
            }

            ExpressionInfo expressionInfo2 = (ExpressionInfo)b["Top"];
            if (ReportDesignHelpers.IsEmptyExpression(expressionInfo2))
            {
                expressionInfo2 = inherit;
            }

            ExpressionInfo expressionInfo3 = (ExpressionInfo)b["Bottom"];
            if (ReportDesignHelpers.IsEmptyExpression(expressionInfo3))
            {
                expressionInfo3 = inherit;
            }

            ExpressionInfo expressionInfo4 = (ExpressionInfo)b["Left"];
            if (ReportDesignHelpers.IsEmptyExpression(expressionInfo4))
            {
                expressionInfo4 = inherit;
            }

            ExpressionInfo expressionInfo5 = (ExpressionInfo)b["Right"];
            if (ReportDesignHelpers.IsEmptyExpression(expressionInfo5))
            {
                expressionInfo5 = inherit;
            }

            // The variables are numbered in reading order, but the designer takes default, left,
            // right, top, bottom. So expressionInfo4 (Left) and expressionInfo5 (Right) come
            // before expressionInfo2 (Top) and expressionInfo3 (Bottom).
            return new BorderColorDesigner(expressionInfo, expressionInfo4, expressionInfo5, expressionInfo2, expressionInfo3);
        }
    }
}
