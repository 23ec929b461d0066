using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Converts a color expression that may carry an alpha channel: besides what
    /// <see cref="ColorExpressionInfoConverter"/> accepts, a constant may be an HTML color with alpha
    /// (#AARRGGBB), and Transparent is allowed. Used by the chart's custom palette grid. Written from
    /// its callers (declared in no file of the tree).
    /// </summary>
    public sealed class ColorAlphaExpressionInfoConverter : ColorExpressionInfoConverter
    {
        private static readonly Regex ArgbHtmlColor = new Regex("^#[0-9A-Fa-f]{8}$");

        protected override bool AllowTransparent => true;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text && ArgbHtmlColor.IsMatch(text.Trim()))
                return ExpressionInfo.Parse(text.Trim(), ExpressionResultType.String);
            return base.ConvertFrom(context, culture, value);
        }
    }
}
