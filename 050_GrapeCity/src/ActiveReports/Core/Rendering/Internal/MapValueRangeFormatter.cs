/*
 * Turns a range boundary into display text by replacing #FROMVALUE, #TOVALUE and #VALUE in a
 * format string, each optionally followed by a braced format spec. An empty format falls back to
 * the default "from - to" pattern. For a non-scalar range, that default is reduced to #VALUE, so
 * only the middle value is shown.
 */
using System;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class MapValueRangeFormatter
    {
        private const string FromValueKeyword = "#FROMVALUE";
        private const string ToValueKeyword = "#TOVALUE";
        private const string ValueKeyword = "#VALUE";
        private const string DefaultFormat = "#FROMVALUE{N0} - #TOVALUE{N0}";
        private const string NullValue = "(null)";

        /// <summary>
        /// Captures the keyword and, if braces follow, everything up to the first closing brace as
        /// the format. For example, "#TOVALUE{N2}" yields the keyword #TOVALUE and the format N2.
        /// </summary>
        private static readonly Regex Regex =
            new Regex(string.Format("(?<keyword>({0}|{1}|{2}))(\\{{(?<format>([^\\}}]*))\\}})?", FromValueKeyword,
                ToValueKeyword, ValueKeyword), RegexOptions.Compiled);

        public static string Format<T>(string format, RangeBoundary<T> mapValueRange)
        {
            if (string.IsNullOrEmpty(format))
                format = DefaultFormat;

            if (!mapValueRange.IsScalar && format == DefaultFormat)
                format = ValueKeyword;

            return Regex.Replace(format, match =>
            {
                var formatting = match.Groups["format"].Value;
                var keyword = match.Groups["keyword"].Value;

                object value;
                // Only #VALUE reaches the default branch, which shows the range's middle value.
                switch (keyword)
                {
                    case FromValueKeyword:
                        value = mapValueRange.Start;
                        break;
                    default:
                        value = mapValueRange.Middle;
                        break;
                    case ToValueKeyword:
                        value = mapValueRange.End;
                        break;
                }

                // A missing boundary prints as "(null)" and ignores any format spec.
                if (value == null)
                    return NullValue;
                
                // Geo shapes are first turned into their well-known text string.
                if (value is GeoShape)
                    value = WkCoder.ToString((GeoShape)value);
                
                if (string.IsNullOrEmpty(formatting))
                    return value.ToString();
                
                // An invalid spec raises FormatException, and the plain ToString text is used
                // instead of failing the whole label. With a valid spec such as N0, 1234.5 formats
                // as "1,235" under an English culture.
                try
                {
                    keyword = string.Format("{0:" + formatting + "}", value);
                }
                catch (FormatException)
                {
                    keyword = value.ToString();
                }

                return keyword;
            });
        }
    }
}
