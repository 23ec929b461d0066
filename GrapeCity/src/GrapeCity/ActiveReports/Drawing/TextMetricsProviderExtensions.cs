/*
 * Measures text so that the result matches how styled text is later drawn. A string format is
 * taken from the style, or from a caller-supplied format adjusted by the style. If the style and
 * report culture call for digit substitution, the text is converted with SwitchToNativeDigits
 * before the measurement. The final measurement is delegated to the provider's own MeasureString
 * overload.
 */
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Drawing
{
    /// <summary>
    /// Provides extensions for <see cref="ITextMetricsProvider"/> interface.
    /// </summary>
    public static class TextMetricsProviderExtensions {
        /// <summary>
        /// Measures string using font from style and options that are determined by style,
        /// to have the same behavior as when rendering styled text.
        /// </summary>
        public static TextMetrics MeasureString(this ITextMetricsProvider tm, FontInfo font, string contentText, IStyle style, float boundWidth, float boundHeight, CultureInfo reportCulture = null) {
            var stringFormat = style.GetStringFormat(boundHeight, reportCulture);
            // The same digit substitution is applied to the measured text as to the rendered text,
            // so the measured width matches the drawn glyphs.
            if (style != null && TextLayoutService.GetDigitSubstitution(style, reportCulture, out int digits, out StringDigitSubstituteEx substitute)) {
                contentText = contentText.SwitchToNativeDigits(digits);
            }
            return tm.MeasureString(font, contentText, stringFormat, boundWidth, boundHeight);
        }

        /// <summary>
        /// Measures string using font, stringFormat and digit substitution from style.
        /// </summary>
        public static TextMetrics MeasureString(this ITextMetricsProvider tm, FontInfo font, string contentText, IStyle style, StringFormatEx stringFormat, float boundWidth = float.MaxValue, float boundHeight = float.MaxValue, CultureInfo reportCulture = null) {
            if (stringFormat == null) {
                // With neither a format nor a style, the fallback trims at word boundaries and
                // wraps by word. A style instead builds its format from boundHeight and the report
                // culture.
                stringFormat = style == null ? new StringFormatEx { Trimming = StringTrimmingEx.Word, WrapMode = WrapMode.WordWrap } : style.GetStringFormat(boundHeight, reportCulture);
            }
            else {
                // FixStringFormat is applied to the clone rather than the caller's instance, so a
                // format the caller shares stays as it was.
                stringFormat = stringFormat.Clone();
                if (style != null) {
                    style.FixStringFormat(stringFormat);
                }
            }
            if (style != null && TextLayoutService.GetDigitSubstitution(style, reportCulture, out int digits, out StringDigitSubstituteEx substitute)) {
                contentText = contentText.SwitchToNativeDigits(digits);
            }
            return tm.MeasureString(font, contentText, stringFormat, boundWidth, boundHeight);
        }
    }
}
