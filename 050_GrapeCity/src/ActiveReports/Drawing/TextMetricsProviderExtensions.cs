using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Text;
using System.Globalization;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Core.Rendering.Tools;

namespace GrapeCity.ActiveReports.Drawing
{
    public static class TextMetricsProviderExtensions
    {
        public static TextMetrics MeasureString(this ITextMetricsProvider tm, FontInfo font, string contentText, IStyle style, float boundWidth, float boundHeight, CultureInfo reportCulture = null)
        {
            // The string format always comes from the style; GetStringFormat is called even when
            // style is null.
            var stringFormat = StyleExtensions.GetStringFormat(style, boundHeight, reportCulture);
            if(style != null)
            {
                if (TextLayoutService.GetDigitSubstitution(style, reportCulture, out var lang, out var subst))
                {
                    // Digits are swapped for native ones before measuring, so the width matches
                    // what is rendered.
                    contentText = contentText.SwitchToNativeDigits(lang);
                }
            }
            return tm.MeasureString(font, contentText, stringFormat, boundWidth, boundHeight);
        }

        /// <summary>
        /// Measures the specified string when drawn with the specified Font within the bounds.
        /// </summary>
        /// <param name="tm">The ITextMetricsProvider</param>
        /// <param name="font">Text font info</param>
        /// <param name="contentText">Text content</param>
        /// <param name="style">Style of object to measure. If not null used to create StringFormatEx</param>
        /// <param name="stringFormat">If the style is null, creates a new StringFormatEx for measuring else uses specified one</param>
        /// <param name="boundWidth">The maximum width to measure the string in.</param>
        /// <param name="boundHeight">The maximum height to measure the string in.</param>
        /// <param name="reportCulture">Culture of report</param>
        /// <returns>provides measure results</returns>
        public static TextMetrics MeasureString(this ITextMetricsProvider tm, FontInfo font, string contentText, IStyle style, StringFormatEx stringFormat, float boundWidth = float.MaxValue, float boundHeight = float.MaxValue, CultureInfo reportCulture = null)
        {
            // A null format is built from the style, or falls back to word wrapping and word
            // trimming when there is no style.
            if (stringFormat == null)
            {
                stringFormat = style != null ? StyleExtensions.GetStringFormat(style, boundHeight, reportCulture) : new StringFormatEx() { Trimming = StringTrimmingEx.Word, WrapMode = WrapMode.WordWrap };
            }
            else
            {
                // The caller's format is cloned before the style adjusts it, so the object that
                // was passed in is never changed.
                stringFormat = stringFormat.Clone();
                if (style != null)
                {
                    StyleExtensions.FixStringFormat(style, stringFormat);
                }
            }
            // Digit substitution is applied only when a style is given.
            if(style != null && TextLayoutService.GetDigitSubstitution(style, reportCulture, out var lang, out var subst))
            {
                contentText = contentText.SwitchToNativeDigits(lang);
            }

            return tm.MeasureString(font, contentText, stringFormat, boundWidth, boundHeight);
        }
    }
}
