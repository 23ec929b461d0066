/*
 * Converts style strings from report definitions into drawing enums through case-insensitive
 * lookup tables built once in the static constructor. Each parser checks for null or empty input
 * first, then tries its table, and returns its own fallback for empty or unknown text; these
 * fallbacks differ from parser to parser. Font style and font decoration use no table: the first
 * compares one word, the second scans for substrings and combines flags. The parsers keep no state
 * beyond the read-only tables, so callers may use them in any order.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using FontWeight = GrapeCity.ActiveReports.Drawing.FontWeight;
    internal static class StyleParsers
    {
        static StyleParsers()
        {
            // Every table shares this comparer, so "bold", "Bold" and "BOLD" find the same entry
            // regardless of the current culture.
            var comparer = System.StringComparer.InvariantCultureIgnoreCase;

            // Several spellings share one style: "Dotted" and "Dot" both give Dot, and "Dash" and
            // "Dashed" both give Dash. "Transparent" maps to Invalid rather than None.
            BorderStyles = new Dictionary<string, BorderDrawingStyle>(comparer)
            {
                { "Transparent", BorderDrawingStyle.Invalid },
                { "Solid", BorderDrawingStyle.Solid },
                { "Dotted", BorderDrawingStyle.Dot },
                { "Dot", BorderDrawingStyle.Dot },
                { "Dash", BorderDrawingStyle.Dash },
                { "Dashed", BorderDrawingStyle.Dash },
                { "Double", BorderDrawingStyle.Double },
                { "Groove", BorderDrawingStyle.Groove },
                { "Ridge", BorderDrawingStyle.Ridge },
                { "Inset", BorderDrawingStyle.Inset },
                { "WindowInset", BorderDrawingStyle.WindowInset },
                { "Outset", BorderDrawingStyle.Outset },
                { "DashDot", BorderDrawingStyle.DashDot },
                { "DashDotDot", BorderDrawingStyle.DashDotDot },
            };

            // Each weight has a keyword and a numeric string, so "700" and "Bold" give the same
            // value. The relative keywords "Bolder" and "Lighter" map to the fixed extremes W1000
            // and W0.
            FontWeights = new Dictionary<string, FontWeight>(comparer)
            {
                { "Bolder", FontWeight.W1000 },
                { "1000", FontWeight.W1000 },
                { "Heavy", FontWeight.W900 },
                { "900", FontWeight.W900 },
                { "ExtraBold", FontWeight.W800 },
                { "800", FontWeight.W800 },
                { "Bold", FontWeight.Bold },
                { "700", FontWeight.Bold },
                { "SemiBold", FontWeight.W600 },
                { "600", FontWeight.W600 },
                { "Medium", FontWeight.W500 },
                { "500", FontWeight.W500 },
                { "Normal", FontWeight.Normal },
                { "400", FontWeight.Normal },
                { "Light", FontWeight.Light },
                { "300", FontWeight.Light },
                { "ExtraLight", FontWeight.W200 },
                { "200", FontWeight.W200 },
                { "Thin", FontWeight.Thin },
                { "100", FontWeight.Thin },
                { "Lighter", FontWeight.W0 },
                { "0", FontWeight.W0 },
            };

            // Values are nullable so that "Transparent" and "None" can mean no pen at all. A
            // missing key is handled differently in ParseDashStyle.
            DashStyles = new Dictionary<string, PenStyleEx?>(comparer)
            {
                { "Dashed", PenStyleEx.Dash },
                { "Dotted", PenStyleEx.Dot },
                { "DashDot", PenStyleEx.DashDot },
                { "DashDotDot", PenStyleEx.DashDotDot },
                { "Transparent", null },
                { "None", null }
            };

            ImageAlignments = new Dictionary<string, ImageAlignment>(comparer)
            {
                { "Center", ImageAlignment.Center },
                { "Right", ImageAlignment.Right },
                { "Middle", ImageAlignment.Middle },
                { "Bottom", ImageAlignment.Bottom }
            };

            BackgroundRepeatOptions = new Dictionary<string, BackgroundRepeatOption>(comparer)
            {
                { "Repeat", BackgroundRepeatOption.Repeat },
                { "NoRepeat", BackgroundRepeatOption.NoRepeat },
                { "RepeatX", BackgroundRepeatOption.RepeatX },
                { "RepeatY", BackgroundRepeatOption.RepeatY }
            };
        }

        private static readonly Dictionary<string, FontWeight> FontWeights;
        private static readonly Dictionary<string, PenStyleEx?> DashStyles;
        private static readonly Dictionary<string, ImageAlignment> ImageAlignments;
        private static readonly Dictionary<string, BorderDrawingStyle> BorderStyles;
        private static readonly Dictionary<string, BackgroundRepeatOption> BackgroundRepeatOptions;

        /// <summary>
        /// Empty input gives Solid, but unrecognised text gives None, so "" and "foo" draw
        /// differently.
        /// </summary>
        internal static BorderDrawingStyle ParseBorderStyle(string s)
        {
            if (string.IsNullOrEmpty(s))
                return BorderDrawingStyle.Solid;

            if (!BorderStyles.TryGetValue(s, out BorderDrawingStyle result))
                return BorderDrawingStyle.None;

            return result;
        }

        /// <summary>
        /// Both empty and unrecognised input return the caller's defaultValue.
        /// </summary>
        public static BackgroundRepeatOption ParseBackgroundRepeat(string s, BackgroundRepeatOption defaultValue)
        {
            if (string.IsNullOrEmpty(s))
                return defaultValue;

            if (!BackgroundRepeatOptions.TryGetValue(s, out var result))
                return defaultValue;

            return result;
        }

        public static FontStyle ParseFontStyle(string s)
        {
            // Only the whole word "italic" matches, in any case. "oblique", null or "italic " all
            // give Normal.
            if (!"italic".Equals(s, System.StringComparison.InvariantCultureIgnoreCase))
                return FontStyle.Normal;

            return FontStyle.Italic;
        }

        /// <summary>
        /// Null, empty or unknown text, such as "550", all give Normal.
        /// </summary>
        public static FontWeight ParseFontWeight(string s)
        {
            if (string.IsNullOrEmpty(s))
                return FontWeight.Normal;

            if (!FontWeights.TryGetValue(s, out FontWeight result))
                return FontWeight.Normal;

            return result;
        }

        public static FontDecoration ParseFontDecoration(string s)
        {
            if (string.IsNullOrEmpty(s))
                return FontDecoration.None;

            FontDecoration result = FontDecoration.None;
            // Lower-casing lets plain Contains checks match regardless of how the input is
            // capitalised.
            s = s.ToLowerInvariant();

            if (s.Contains("linethrough"))
                result |= FontDecoration.Linethrough;

            if (s.Contains("overline"))
                result |= FontDecoration.Overline;

            // "doubleunderline" also contains "underline", so it is tested first and the else
            // prevents both flags. For example, "Underline, LineThrough" becomes "underline,
            // linethrough" and yields Linethrough | Underline.
            if (s.Contains("doubleunderline"))
                result |= FontDecoration.DoubleUnderline;
            else if (s.Contains("underline"))
                result |= FontDecoration.Underline;

            return result;
        }

        /// <summary>
        /// Empty input gives null, meaning no dash style. Unknown text such as "Solid" gives
        /// PenStyleEx.Solid. "None" and "Transparent" return the null stored in the table.
        /// </summary>
        public static PenStyleEx? ParseDashStyle(string s)
        {
            if (string.IsNullOrEmpty(s))
                return null;

            if (!DashStyles.TryGetValue(s, out PenStyleEx? result))
                return PenStyleEx.Solid;

            return result;
        }

        internal static ImageAlignment ParseImageAlignment(string s)
        {
            // Empty and unknown input both give Default. Only the four keys in the table produce
            // other alignments.
            if (string.IsNullOrEmpty(s))
                return ImageAlignment.Default;

            if (!ImageAlignments.TryGetValue(s, out ImageAlignment result))
                return ImageAlignment.Default;

            return result;
        }
    }
}
