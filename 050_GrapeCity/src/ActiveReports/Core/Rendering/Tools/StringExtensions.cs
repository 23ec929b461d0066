/*
 * String helpers for text output: a CSS escaper, a reader that returns one full character from a
 * position (a surrogate pair counts as one), a code-point range test and a digit localizer. A
 * table of one-character strings for codes 0 through 127 is built once in the static constructor,
 * so GetUnicodeChar can return cached strings for ASCII.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Tools
{
    /// <summary>
    /// Helper class to unify opers on StirngExt
    /// </summary>
    public static class StringExtensions
    {
        private static readonly string[] ASCII_map;
        private const int IvsStartRange = 0xE0100;
        private const int IvsEndRange = 0xE01EF;

        static StringExtensions()
        {
            ASCII_map = new string[128];
            for (int i = 0; i < 128; i++)
            {
                ASCII_map[i] = ((char)i).ToString();

            }
        }

        /// <summary>
        /// Encodes every character of a string as a CSS hexadecimal escape,
        /// unless the string holds only letters, digits and spaces.
        /// </summary>
        /// <param name="value"> The value to Encode. </param>
        public static string CssEncode(this string value)
        {
            // Strings made only of ASCII letters, digits and spaces pass through unchanged. Any
            // other character causes every text element to be escaped, letters included. Example:
            // "a-b" becomes \061\02D\062, because X3 pads to at least three uppercase hex digits.
            if (string.IsNullOrEmpty(value) || System.Linq.Enumerable.All(value, IsEncodeNotRequired))
                return value;

            var sb = new System.Text.StringBuilder();
            var textElementEnumerator = System.Globalization.StringInfo.GetTextElementEnumerator(value);
            while (textElementEnumerator.MoveNext())
            {
                var textElement = textElementEnumerator.GetTextElement();
                if (textElement.Length == 1)
                {
                    var ch = textElement[0];
                    sb.Append("\\");
                    sb.Append(((int)ch).ToString("X3",
                                           System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                    // For an element of several chars, such as a surrogate pair, the code point
                    // that starts at its first char is written, so U+1F600 becomes \1F600.
                    sb.Append("\\");
                    sb.Append(char.ConvertToUtf32(textElement, 0)
                        .ToString("X3", System.Globalization.CultureInfo.InvariantCulture));
                }
            }

            return sb.ToString();
        }

        private static bool IsEncodeNotRequired(char ch) => ch >= '0' && ch <= '9' || ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch == ' ';

        /// <summary>
        /// Extracts full character from string
        /// Example: Surrogate pairs
        /// </summary>
        /// <param name="source">A string</param>
        /// <param name="i">A position at the string </param>
        /// <returns>A string that contained this character</returns>
        public static string GetUnicodeChar(this string source, ref int i)
        {
            // i must be a valid index. For a surrogate pair, i is moved onto the low surrogate, so
            // a caller that then advances i by one lands on the next character.
            char ch = source[i];
            string result = string.Empty;

            if (char.IsHighSurrogate(ch) && i + 1 < source.Length && char.IsLowSurrogate(source[i + 1]))
            {
                result = source.Substring(i, 2);
                i++;
            }
            else
            {
                result = ch < ASCII_map.Length ? ASCII_map[(int)ch] : ch.ToString();
            }

            return result;
        }

        public static bool IsIvs(this string text, int index)
        {
            // ConvertToUtf32 reads a surrogate pair at index as one code point, and the inclusive
            // range check runs on that value.
            var cp = char.ConvertToUtf32(text, index);
            return cp >= IvsStartRange && cp <= IvsEndRange;
        }

        public static string SwitchToNativeDigits(this string content, int language)
        {
            if (language == 4096) //non localized 
                return content;

            // useUserOverride false takes the culture's stock digits and ignores user settings.
            // Digits are replaced one after another, 0 through 9. For a culture whose native
            // digits are the ASCII ones, every replacement maps a digit to itself, so the text is
            // unchanged.
            var format = new System.Globalization.CultureInfo(language, false).NumberFormat;
            string[] nativeDigits = format.NativeDigits;
            var buffer = new System.Text.StringBuilder(content);
            string res = buffer.Replace("0", nativeDigits[0])
                               .Replace("1", nativeDigits[1])
                               .Replace("2", nativeDigits[2])
                               .Replace("3", nativeDigits[3])
                               .Replace("4", nativeDigits[4])
                               .Replace("5", nativeDigits[5])
                               .Replace("6", nativeDigits[6])
                               .Replace("7", nativeDigits[7])
                               .Replace("8", nativeDigits[8])
                               .Replace("9", nativeDigits[9])
                               .ToString();

            return res;
        }


    }
}
