using System;
using System.Collections.Generic;
using System.Text;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
#if COREBUILD
    /// <exclude />
#endif
    public static class ConvertNumber
    {
        public static string ToString(int value, NumberingStyle style)
        {
            if (style != NumberingStyle.Unspecified)
                return ToString(value, style.ToString());
            return string.Empty;
        }

        public static string ToString(int value, string style)
        {
            if (string.IsNullOrEmpty(style))
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Func<int, string> conv;
            if (!Converters.TryGetValue(style, out conv))
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return conv(value);
        }

        internal static double ToDouble(object value)
        {
            return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        static readonly IDictionary<string, Func<int, string>> Converters =
            new Dictionary<string, Func<int, string>>(StringComparer.OrdinalIgnoreCase)
                {
                    {"decimal", v => v.ToString(System.Globalization.CultureInfo.InvariantCulture)},
                    {"decimal-leading-zero", v => v.ToString("00", System.Globalization.CultureInfo.InvariantCulture) },
                    {"DecimalLeadingZero", v => v.ToString("00", System.Globalization.CultureInfo.InvariantCulture) },
                    {"roman", ToUpperRoman},
                    {"upper-roman", ToUpperRoman},
                    {"UpperRoman", ToUpperRoman},
                    {"lower-roman", ToLowerRoman},
                    {"LowerRoman", ToLowerRoman},
                    {"latin", ToLowerLatin},
                    {"lower-latin", ToLowerLatin},
                    {"LowerLatin", ToLowerLatin},
                    {"lower-alpha", ToLowerLatin},
                    {"LowerAlpha", ToLowerLatin},
                    {"upper-latin", ToUpperLatin},
                    {"UpperLatin", ToUpperLatin},
                    {"upper-alpha", ToUpperLatin},
                    {"UpperAlpha", ToUpperLatin},
                    {"greek", ToLowerGreek},
                    {"lower-greek", ToLowerGreek},
                    {"LowerGreek", ToLowerGreek},
                    {"upper-greek", ToUpperGreek},
                    {"UpperGreek", ToUpperGreek},
                    {"armenian", v => ToArmenian(v, true)},
                    {"upper-armenian", v => ToArmenian(v, true)},
                    {"UpperArmenian", v => ToArmenian(v, true)},
                    {"lower-armenian", v => ToArmenian(v, false)},
                    {"LowerArmenian", v => ToArmenian(v, false)},
                    {"georgian", ToGeorgian},
                    {"CircledNumber", ToCircledNumber},
                    {"KatakanaBrackets", ToKatakanaBrackets},
                    {"KatakanaIrohaBrackets", ToKatakanaIrohaBrackets},
                    {"Katakana",  ToKatakana},
                    {"KatakanaIroha",  ToKatakanaIroha},
                    {"KatakanaLower",  ToKatakanaLower},
                    {"KatakanaIrohaLower",  ToKatakanaIrohaLower},
                };


        #region Numerals


        private static readonly char[] UpperRomanDigits = { 'I', 'V', 'X', 'L', 'C', 'D', 'M' };
        private static readonly char[] LowerRomanDigits = { 'i', 'v', 'x', 'l', 'c', 'd', 'm' };

        /// <summary>
        /// Romans numerals
        /// </summary>
        /// <param name="value">Any integer within the range 1-3999.</param>
        /// <param name="digits">Roman characters.</param>
        private static string ToRoman(int value, char[] digits)
        {
            if (value < 1 || value > 3999)
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);

            var chars = new char[15];
            int ichar = 0;
            int ilet = 0;
            do
            {
                int res = value % 10;
                if (res % 5 < 4)
                {
                    for (int k = res % 5; k > 0; k--)
                        chars[15 - ++ichar] = digits[ilet];
                }
                if (res >= 4 && res <= 8)
                    chars[15 - ++ichar] = digits[ilet + 1];
                if (res == 9)
                    chars[15 - ++ichar] = digits[ilet + 2];
                if (res % 5 == 4)
                    chars[15 - ++ichar] = digits[ilet];
                value /= 10;
                ilet += 2;
            }
            while (value != 0);
            return new string(chars, 15 - ichar, ichar);
        }

        private static string ToUpperRoman(int value) => ToRoman(value, UpperRomanDigits);

        private static string ToLowerRoman(int value) => ToRoman(value, LowerRomanDigits);

        #endregion

        #region Latin

        private static string Range(char first, int count)
        {
            var chars = new char[count];
            for (int k = 0; k < count; k++)
                chars[k] = (char)(first + k);
            return new string(chars);
        }

        private static readonly string LowerLatinChars = Range('a', 26); // ASCII: 97-122
        private static readonly string UpperLatinChars = Range('A', 26); // ASCII: 65-90

        private static string ToLowerLatin(int value) => Alpha(value, LowerLatinChars);

        private static string ToUpperLatin(int value) => Alpha(value, UpperLatinChars);

        #endregion

        #region Greek

        private const string LowerGreekChars = "αβγδεζηθικλμνξοπρστυφχψω"; // Unicode: 945-969
        private const string UpperGreekChars = "ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩ"; // Unicode: 913-937

        private static string ToLowerGreek(int value) => Alpha(value, LowerGreekChars);

        private static string ToUpperGreek(int value) => Alpha(value, UpperGreekChars);

        #endregion

        private static string Alpha(int value, string alphabet)
        {
            var len = alphabet.Length;

            // Special handling
            int firstIndex = 0;
            var result = new StringBuilder();
            if (value < 0)
            {
                result.Append('-');
                firstIndex = 1;
            }
            else if (value >= 1)
                value -= 1;

            do
            {
                int index = Math.Abs(value % len);
                result.Insert(firstIndex, alphabet[index]);
                value /= len;
            }
            while (value-- > 0);
            return result.ToString();
        }

        #region Armenian

        private static string ToArmenian(int value, bool upper)
        {
            if (value < 1 || value > 99999999)
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var chars = new char[18];
            int posChar = 0;
            ToArmenianUnder10000(value / 10000, upper, true, chars, ref posChar);
            ToArmenianUnder10000(value % 10000, upper, false, chars, ref posChar);
            return new string(chars, 0, posChar);
        }

        private static void ToArmenianUnder10000(int value, bool upper, bool addCircumflex, char[] letters, ref int index)
        {
            var offset = upper ? 0 : 0x35 - 5;
            //Thousands
            int i = value / 1000;
            if (i != 0)
            {
                if (i == 7)
                {
                    letters[index++] = (char)(0x0548 + offset);     // Up - 8
                    letters[index++] = (char)(0x0552 + offset);     // Up - 7
                }
                else
                    letters[index++] = (char)(0x054B + offset + i);     // Up 1-6, 8-9
                if (addCircumflex)
                    letters[index++] = '\u0302';
            }

            //Hundreds
            i = value / 100 % 10;
            if (i != 0)
            {
                letters[index++] = (char)(0x0542 + offset + i);
                if (addCircumflex)
                    letters[index++] = '\u0302';
            }

            //Tens
            i = value / 10 % 10;
            if (i != 0)
            {
                letters[index++] = (char)(0x0539 + offset + i);
                if (addCircumflex)
                    letters[index++] = '\u0302';
            }

            //Ones
            i = value % 10;
            if (i != 0)
            {
                letters[index++] = (char)(0x0530 + offset + i);
                if (addCircumflex)
                    letters[index++] = '\u0302';
            }
        }

        #endregion

        #region Georgian

        private static string ToGeorgian(int value)
        {
            if (value < 1 || value > 19999)
                return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var tmp = new char[5];
            int k = 0;

            if (value > 9999)
            {
                tmp[k++] = 'ჵ';
            }

            var one = value / 1000 % 10;
            if (one != 0)
                tmp[k++] = Georgian.Thousands[one - 1];

            one = value / 100 % 10;
            if (one != 0)
            {
                tmp[k++] = Georgian.Hundreds[one - 1];
            }

            one = value / 10 % 10;
            if (one != 0)
                tmp[k++] = Georgian.Tens[one - 1];

            one = value % 10;
            if (one != 0)
                tmp[k++] = Georgian.Ones[one - 1];

            return new string(tmp, 0, k);
        }

        static class Georgian
        {
            public static readonly char[] Thousands = { 'ჩ', 'ც', 'ძ', 'წ', 'ჭ', 'ხ', 'ჴ', 'ჯ', 'ჰ' };
            public static readonly char[] Hundreds = { 'რ', 'ს', 'ტ', 'ჳ', 'ფ', 'ქ', 'ღ', 'ყ', 'შ' };
            public static readonly char[] Tens = { 'ი', 'კ', 'ლ', 'მ', 'ნ', 'ჲ', 'ო', 'პ', 'ჟ' };
            public static readonly char[] Ones = { 'ა', 'ბ', 'გ', 'დ', 'ე', 'ვ', 'ზ', 'ჱ', 'თ' };
        }

        #endregion

        #region Katakana

        private const string KatakanaChars = "アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワヲン";
        private const string KatakanaIrohaChars = "イロハニホヘトチリヌルヲワカヨタレソツネナラムウヰノオクヤマケフコエテアサキユメミシヱヒモセスン";

        private const string KatakanaLowerChars = "ｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜｦﾝ";
        private const string KatakanaIrohaLowerChars = "ｨﾛﾊﾆﾎﾍﾄﾁﾘﾇﾙｦﾜｶﾖﾀﾚｿﾂﾈﾅﾗﾑｳヰﾉｵｸﾔﾏｹﾌｺｪﾃｱｻｷｭﾒﾐｼヱﾋﾓｾｽﾝ";

        private static string ToKatakana(int arg) => Alpha(arg, KatakanaChars);

        private static string ToKatakanaIroha(int arg) => Alpha(arg, KatakanaIrohaChars);

        #endregion

        #region Katakana with brackets

        private static string ToKatakanaBrackets(int val)
        {
            return "(" + ToKatakana(val) + ")";
        }

        private static string ToKatakanaIrohaBrackets(int val)
        {
            return ToKatakanaIroha(val) + ")";
        }
        #endregion

        #region Lower

        private static string ToKatakanaLower(int val) => Alpha(val, KatakanaLowerChars);

        private static string ToKatakanaIrohaLower(int val) => Alpha(val, KatakanaIrohaLowerChars);

        #endregion

        private static string ToCircledNumber(int val)
        {
            if (val >= 1 && val <= 20)
                return char.ConvertFromUtf32(0x245F + val);

            return val.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
