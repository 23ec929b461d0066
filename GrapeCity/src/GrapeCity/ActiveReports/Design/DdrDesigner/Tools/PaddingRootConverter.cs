/*
 * Converts a padding value between a PaddingDesigner and one list-separated line of text, and
 * rebuilds it from the four sub-properties the property grid shows. Text is split by
 * GetValuesFromList into at most four parts. Each part is converted by
 * LengthExpressionInfoConverter in Left, Right, Top, Bottom order, and missing parts take
 * DesignerDefaults.Padding. ConvertTo writes the parts back in the same order, and CreateInstance
 * puts the default in place of any empty sub-value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <exclude/>
    internal sealed class PaddingRootConverter : BaseExpandableConverter
    {
        /// <exclude/>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string))
            {
                return base.ConvertFrom(context, culture, value);
            }

            var input = ((string)value).Trim();
            if (String.IsNullOrEmpty(input))
            {
                // Blank or whitespace-only input resets all four sides to the default.
                return new PaddingDesigner(DesignerDefaults.Padding, DesignerDefaults.Padding, DesignerDefaults.Padding, DesignerDefaults.Padding);
            }
            var values = GetValuesFromList(input, culture);
            var count = values.Length;
            var converter = new LengthExpressionInfoConverter();
            var array = new ExpressionInfo[4];
            // Five or more parts is an error; fewer than four are allowed.
            if (count >= 5)
                throw new ArgumentException(CommonResources.ParameterCountMismatch);
            for (int i = 0; i < 4; i++)
            {
                string val;
                // Positions past the parsed count take the default. With two parts, Left and Right
                // come from the text while Top and Bottom are defaulted.
                if (i > count - 1)
                    val = (string)DesignerDefaults.Padding;
                else
                    val = values[i];
                // Validation errors from the length converter come out of this call. A result that
                // is not an ExpressionInfo is stored as null.
                array[i] = converter.ConvertFrom(context, culture, val) as ExpressionInfo;
            }
            return new PaddingDesigner(array[0], array[1], array[2], array[3]);
        }

        /// <exclude/>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            if (!(value is PaddingDesigner))
            {
                return string.Empty;
            }

            if (culture == null)
            {
                // A null culture falls back to the current UI culture so that a list separator is
                // always available.
                culture = CultureInfo.CurrentUICulture;
            }

            var separator = culture.TextInfo.ListSeparator + " ";

            var sb = new StringBuilder(30);
            var pd = (PaddingDesigner)value;
            var converter = new LengthExpressionInfoConverter();
            // The order Left, Right, Top, Bottom must match the index order ConvertFrom uses, or
            // the text would not round-trip.
            sb.Append(converter.ConvertTo(context, culture, pd.Left, typeof(string)));
            sb.Append(separator);
            sb.Append(converter.ConvertTo(context, culture, pd.Right, typeof(string)));
            sb.Append(separator);
            sb.Append(converter.ConvertTo(context, culture, pd.Top, typeof(string)));
            sb.Append(separator);
            sb.Append(converter.ConvertTo(context, culture, pd.Bottom, typeof(string)));
            return sb.ToString();
        }

        /// <exclude/>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Sets the grid order of the sub-properties to the same Left, Right, Top, Bottom
            // sequence.
            return GetProperties(context, value, attributes, new[] { "Left", "Right", "Top", "Bottom" });
        }

        /// <exclude/>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary valuesDictionary)
        {
            // Each entry is looked up by sub-property name and cast to ExpressionInfo, so it must
            // exist with that type. An empty expression is replaced by the default.
            var top = (ExpressionInfo)valuesDictionary["Top"];
            if (ReportDesignHelpers.IsEmptyExpression(top))
                top = DesignerDefaults.Padding;
            var bottom = (ExpressionInfo)valuesDictionary["Bottom"];
            if (ReportDesignHelpers.IsEmptyExpression(bottom))
                bottom = DesignerDefaults.Padding;
            var left = (ExpressionInfo)valuesDictionary["Left"];
            if (ReportDesignHelpers.IsEmptyExpression(left))
                left = DesignerDefaults.Padding;
            var right = (ExpressionInfo)valuesDictionary["Right"];
            if (ReportDesignHelpers.IsEmptyExpression(right))
                right = DesignerDefaults.Padding;
            return new PaddingDesigner(left, right, top, bottom);
        }
    }
}
