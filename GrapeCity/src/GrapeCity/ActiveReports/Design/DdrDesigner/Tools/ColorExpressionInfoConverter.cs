using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Converts a color expression property: a constant must be a color name or an HTML color
    /// (#RRGGBB); Transparent is accepted only where <see cref="AllowTransparent"/> says so. The
    /// standard values are the designer's color list. Written from its callers (declared in no
    /// file of the tree).
    /// </summary>
    public class ColorExpressionInfoConverter : ExpressionInfoConverterBase
    {
        protected virtual bool AllowTransparent => false;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return ConvertFrom(context, culture, value, false);
        }

        /// <summary>
        /// Converts text to an <see cref="ExpressionInfo"/>; empty text gives an empty expression
        /// when <paramref name="allowEmpty"/> is set and is rejected otherwise.
        /// </summary>
        public object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value, bool allowEmpty)
        {
            if (!(value is string text))
                return base.ConvertFrom(context, culture, value);
            text = text.Trim();
            if (text.Length == 0)
            {
                if (allowEmpty)
                    return ExpressionInfo.FromString(string.Empty);
                throw new ArgumentException(CommonResources.InvalidExpressionColor);
            }
            if (IsValueExpression(text))
                return base.ConvertFrom(context, culture, text);
            Color color;
            try
            {
                color = ColorTranslator.FromHtml(text);
            }
            catch (Exception)
            {
                throw new ArgumentException(CommonResources.InvalidExpressionColor);
            }
            if (color.IsEmpty || (color.A == 0 && !AllowTransparent))
                throw new ArgumentException(CommonResources.InvalidExpressionColor);
            return ExpressionInfo.Parse(text, ExpressionResultType.String);
        }

        /// <summary>
        /// Converts an <see cref="ExpressionInfo"/> to text; an empty value gives empty text when
        /// <paramref name="allowEmpty"/> is set and the default color's name otherwise.
        /// </summary>
        public object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType, bool allowEmpty)
        {
            if (destinationType == typeof(string) && !allowEmpty && (value == null || (value is ExpressionInfo info && info.IsNullOrEmpty())))
                return Color.Black.Name;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var colors = ColorListBox.GetColors(false);
            if (AllowTransparent)
                colors = new[] { Color.Transparent }.Concat(colors).ToArray();
            return new StandardValuesCollection(ConvertToExpressionInfo(colors));
        }

        /// <summary>
        /// The colors as constant expressions, by name where the color has one.
        /// </summary>
        protected static ExpressionInfo[] ConvertToExpressionInfo(Color[] colors)
        {
            return colors.Select(c => ExpressionInfo.Parse(c.IsNamedColor ? c.Name : ColorTranslator.ToHtml(c), ExpressionResultType.String)).ToArray();
        }
    }
}
