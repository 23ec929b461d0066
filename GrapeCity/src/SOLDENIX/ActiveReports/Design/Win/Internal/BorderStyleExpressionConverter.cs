/*
 * Formats a border-style designer as one line of text and builds a new BorderStyleDesigner from
 * edited sub-properties, following the same steps as the color and width converters. Inherited
 * sides are resolved against the external style for display only, and empty entries become the
 * literal Inherit when the designer is rebuilt. Every part, the default and the sides alike, is
 * rendered through a single EnumExpressionInfoConverter.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class BorderStyleExpressionConverter<T> : ExpandableStyleConverter<T> where T : TypeConverter
    {
        /// <summary>
        /// Values that are not IBorderStyle, null included, format as empty text. A null culture
        /// becomes the current UI culture.
        /// </summary>
        public override string ConvertToString(ITypeDescriptorContext a, object b, CultureInfo c, object d)
        {
            if (!(d is IBorderStyle borderStyle))
            {
                return string.Empty;
            }

            if (c == null)
            {
                c = CultureInfo.CurrentUICulture;
            }

            ExpressionInfo expressionInfo = borderStyle.Default;
            ExpressionInfo expressionInfo2 = borderStyle.Left;
            ExpressionInfo expressionInfo3 = borderStyle.Right;
            ExpressionInfo expressionInfo4 = borderStyle.Top;
            ExpressionInfo expressionInfo5 = borderStyle.Bottom;
            // Substitution happens only for sides marked inherited and only when an external style
            // is found. The edited designer itself is not changed.
            if (StyleConverterExtensions.GetExternalStyle(this, a, b) is GrapeCity.ActiveReports.PageReportModel.Style style)
            {
                if (expressionInfo.IsInheritedValue())
                {
                    expressionInfo = style.BorderStyle.Default;
                }

                if (expressionInfo2.IsInheritedValue())
                {
                    expressionInfo2 = style.BorderStyle.Left;
                }

                if (expressionInfo3.IsInheritedValue())
                {
                    expressionInfo3 = style.BorderStyle.Right;
                }

                if (expressionInfo4.IsInheritedValue())
                {
                    expressionInfo4 = style.BorderStyle.Top;
                }

                if (expressionInfo5.IsInheritedValue())
                {
                    expressionInfo5 = style.BorderStyle.Bottom;
                }
            }

            var enumConverter = new EnumExpressionInfoConverter();
            // If all four sides are empty, the default alone is shown. Otherwise the five parts
            // are joined in the order Default, Left, Right, Top, Bottom, using the culture's list
            // separator plus a space.
            if (ReportDesignHelpers.IsEmptyExpression(expressionInfo2) && ReportDesignHelpers.IsEmptyExpression(expressionInfo3) && ReportDesignHelpers.IsEmptyExpression(expressionInfo4) && ReportDesignHelpers.IsEmptyExpression(expressionInfo5))
            {
                return (string)enumConverter.ConvertTo(a, c, expressionInfo, typeof(string));
            }

            string value = c.TextInfo.ListSeparator + " ";
            StringBuilder stringBuilder = new StringBuilder(50);
            stringBuilder.Append(enumConverter.ConvertTo(a, c, expressionInfo, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(enumConverter.ConvertTo(a, c, expressionInfo2, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(enumConverter.ConvertTo(a, c, expressionInfo3, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(enumConverter.ConvertTo(a, c, expressionInfo4, typeof(string)));
            stringBuilder.Append(value);
            stringBuilder.Append(enumConverter.ConvertTo(a, c, expressionInfo5, typeof(string)));
            return stringBuilder.ToString();

        }

        public override object CreateInstance(ITypeDescriptorContext a, System.Collections.IDictionary b)
        {
            // Entries that ReportDesignHelpers.IsEmptyExpression reports as empty are replaced by
            // this Inherit expression, so clearing a side in the grid makes it inherit again.
            ExpressionInfo inherit = ExpressionInfo.FromString("Inherit");

            ExpressionInfo defaultStyle = (ExpressionInfo)b["Default"];
            if (ReportDesignHelpers.IsEmptyExpression(defaultStyle))
            {
                defaultStyle = inherit;
            }

            // Reads follow Top, Bottom, Left, Right, while the constructor below takes left,
            // right, top, bottom. Here expressionInfo4 is Left and expressionInfo5 is Right.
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

            // Construction runs inside the base class's LocalizeException with the context, so any
            // exception from BorderStyleDesigner passes through that helper before reaching the
            // grid.
            return LocalizeException(() => new BorderStyleDesigner(defaultStyle, expressionInfo4, expressionInfo5, expressionInfo2, expressionInfo3), a);
        }
    }
}
