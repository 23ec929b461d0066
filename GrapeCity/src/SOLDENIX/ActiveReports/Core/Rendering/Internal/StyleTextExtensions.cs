using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class StyleTextExtensions
    {
        public static FontInfo CreateFontInfo(this IStyle style)
        {
            // The font size is converted to points, which FontInfo takes as its size unit.
            return new FontInfo(style.FontFamily, style.FontSize.ToPoints(), style.FontStyle, style.FontWeight, style.TextDecoration);
        }

        /// <summary>
        /// Measures the string via the specified metrics provider.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <param name="textMetricsProvider">The text metrics provider.</param>
        /// <param name="text">The text.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="clientHeight">Height of the client.</param>
        /// <returns>
        /// The measuring result.
        /// </returns>
        /// <remarks>
        /// You should consider using a drawing canvas for this method in the pagination phase.
        /// </remarks>
        public static SizeF MeasureString(this IStyle style, ITextMetricsProvider textMetricsProvider,
                                          string text, float lineWidth, float clientHeight)
        {
            // A missing metrics provider returns an empty size instead of throwing.
            if (textMetricsProvider == null)
                return SizeF.Empty;
            var fi = CreateFontInfo(style);
            var m = textMetricsProvider.MeasureString(fi, text, style, lineWidth, clientHeight);
            return new SizeF(m.Width, m.Height);
        }

        /// <summary>
        /// Measures the string via the specified metrics provider.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <param name="textMetricsProvider">The text metrics provider.</param>
        /// <param name="text">The text.</param>
        /// <param name="stringFormat">The string format.</param>
        /// <returns>
        /// The measuring result.
        /// </returns>
        /// <remarks>
        /// You should consider using a drawing canvas for this method in the pagination phase.
        /// </remarks>
        public static SizeF MeasureString(this IStyle style, ITextMetricsProvider textMetricsProvider,
            string text, StringFormatEx stringFormat)
        {
            if (textMetricsProvider == null)
                return SizeF.Empty;
            var fi = CreateFontInfo(style);
            var m = textMetricsProvider.MeasureString(fi, text, style, stringFormat);
            return new SizeF(m.Width, m.Height);
        }

        /// <summary>
        /// Measures the string via the specified metrics provider.
        /// </summary>
        /// <param name="style">The style.</param>
        /// <param name="textMetricsProvider">The text metrics provider.</param>
        /// <param name="text">The text.</param>
        /// <returns>
        /// The measuring result.
        /// </returns>
        /// <remarks>
        /// You should consider using a drawing canvas for this method in the pagination phase.
        /// </remarks>
        public static SizeF MeasureString(this IStyle style, ITextMetricsProvider textMetricsProvider, string text)
        {
            // The maximum value is used for both limits so the text is measured without wrapping
            // or height clipping.
            float lw = float.MaxValue;
            float ch = float.MaxValue;
            return MeasureString(style, textMetricsProvider, text, lw, ch);
        }
    }
}
