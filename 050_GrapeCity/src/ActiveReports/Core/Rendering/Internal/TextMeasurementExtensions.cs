/*
 * Measures text for an IStyle through an ITextMetricsProvider. Each overload builds a FontInfo
 * from the style's family, size in points, font style, weight and decoration, asks the provider
 * for metrics and returns only width and height. A null provider yields SizeF.Empty, zero by zero,
 * without measuring.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class TextMeasurementExtensions
    {
        public static FontInfo CreateFontInfo(this IStyle style)
        {
            return new FontInfo(style.FontFamily, style.FontSize.ToPoints(), style.FontStyle, style.FontWeight, style.TextDecoration);
        }

        public static System.Drawing.SizeF MeasureString(this IStyle style, ITextMetricsProvider textMetricsProvider, string text, float width, float height)
        {
            if (textMetricsProvider == null)
                return System.Drawing.SizeF.Empty;

            var fontInfo = style.CreateFontInfo();
            var textMetrics = textMetricsProvider.MeasureString(fontInfo, text, style, width, height);

            return new System.Drawing.SizeF(textMetrics.Width, textMetrics.Height);
        }

        public static System.Drawing.SizeF MeasureString(this IStyle style, ITextMetricsProvider textMetricsProvider, string text, StringFormatEx sf)
        {
            if (textMetricsProvider == null)
                return System.Drawing.SizeF.Empty;

            var fontInfo = style.CreateFontInfo();
            var textMetrics = textMetricsProvider.MeasureString(fontInfo, text, style, sf, float.MaxValue, float.MaxValue);

            return new System.Drawing.SizeF(textMetrics.Width, textMetrics.Height);
        }

        public static System.Drawing.SizeF MeasureString(this IStyle style, ITextMetricsProvider textMetricsProvider, string text)
        {
            // Passing float.MaxValue for both limits measures the text without a width or height
            // bound, the same limits the StringFormatEx overload uses.
            float width = float.MaxValue;
            float height = float.MaxValue;
            return MeasureString(style, textMetricsProvider, text, width, height);
        }
    }
}
