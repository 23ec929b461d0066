namespace GrapeCity.ActiveReports.Rendering.Tools
{

	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Globalization;

	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Provides methods to convert numbers to string values using different numbering styles.
	/// </summary>
	/// <remarks>
	/// 	<para>Specification: https://www.w3.org/TR/css-counter-styles-3/</para>
	/// </remarks>
	public static class ConvertNumber
	{
		/// <summary>
		/// Converts the specified value to string using the specified numbering style.
		/// </summary>
		/// <param name="value">The integer value to convert to string.</param>
		/// <param name="style">One of the <see cref="NumberingStyle"/> values specifying the style to use while converting.</param>
		/// <returns>
		/// A string value corresponding to the given input value and the numbering style; 
		/// <see cref="String.Empty"/> if style is <see cref="NumberingStyle.None"/>.
		/// </returns>
		public static string ToString(int value, NumberingStyle style)
		{
			// NumberingStyle.None maps to an empty string; every other enum value is looked up by
			// its name in Converters.
			if (style != NumberingStyle.None)
				return ToString(value, style.ToString());
			return String.Empty;
		}

		/// <summary>
		/// Converts the specified value to string using the specified numbering style.
		/// </summary>
		/// <param name="value">The integer value to convert to string.</param>
		/// <param name="style">A string specifying the numbering style to use (see Remarks).</param>
		/// <returns>
		/// A string value corresponding to the given input value and the numbering style; 
		/// value in invariant culture when the specified style is unknown.
		/// </returns>
		/// <remarks>
		/// Style parameter can be 
		/// one of the values of the <see cref="NumberingStyle"/> enumeration, 
		/// or any custom style name. 
		/// Style names are case-insensitive for matching purposes, but still the casing is significant when used as an enum value.
		/// </remarks>
		public static string ToString(int value, string style)
		{
			if (string.IsNullOrEmpty(style))
				return value.ToString(CultureInfo.InvariantCulture);
			Func<int, string> converter;
			// Matching ignores case, so "Roman", "roman" and "ROMAN" all select the same
			// converter. An unknown style falls back to plain invariant digits instead of
			// throwing.
			return Converters.TryGetValue(style, out converter) ? converter(value) : value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Uses the invariant culture so that "1.5" parses the same way whatever the thread culture
		/// is.
		/// </summary>
		internal static double ToDouble(object a)
		{
			return Convert.ToDouble(a, CultureInfo.InvariantCulture);
		}

		#region Decimal

		/// <summary>
		/// Both the hyphenated names and the enum-style names are listed, so either spelling can be
		/// used as a style. The comparer is case-insensitive, so no two keys may differ only by
		/// case, or the initializer throws.
		/// </summary>
		static readonly IDictionary<string, Func<int, string>> Converters = new Dictionary<string, Func<int, string>>(StringComparer.OrdinalIgnoreCase)
		{
			{ "decimal", a => a.ToString(CultureInfo.InvariantCulture) },
			{ "decimal-leading-zero", a => a.ToString("00", CultureInfo.InvariantCulture) },
			{ "DecimalLeadingZero", a => a.ToString("00", CultureInfo.InvariantCulture) },
			{ "roman", ToUpperRoman },
			{ "upper-roman", ToUpperRoman },
			{ "UpperRoman", ToUpperRoman },
			{ "lower-roman", ToLowerRoman },
			{ "LowerRoman", ToLowerRoman },
			{ "latin", ToLowerLatin },
			{ "lower-latin", ToLowerLatin },
			{ "LowerLatin", ToLowerLatin },
			{ "lower-alpha", ToLowerLatin },
			{ "LowerAlpha", ToLowerLatin },
			{ "upper-latin", ToUpperLatin },
			{ "UpperLatin", ToUpperLatin },
			{ "upper-alpha", ToUpperLatin },
			{ "UpperAlpha", ToUpperLatin },
			{ "greek", ToLowerGreek },
			{ "lower-greek", ToLowerGreek },
			{ "LowerGreek", ToLowerGreek },
			{ "upper-greek", ToUpperGreek },
			{ "UpperGreek", ToUpperGreek },
			{ "armenian", (int a) => ToArmenian(a, true) },
			{ "upper-armenian", (int a) => ToArmenian(a, true) },
			{ "UpperArmenian", (int a) => ToArmenian(a, true) },
			{ "lower-armenian", (int a) => ToArmenian(a, false) },
			{ "LowerArmenian", (int a) => ToArmenian(a, false) },
			{ "georgian", ToGeorgian },
			{ "CircledNumber", ToCircledNumber },
			{ "KatakanaBrackets", ToKatakanaBrackets },
			{ "KatakanaIrohaBrackets", ToKatakanaIrohaBrackets },
			{ "Katakana", ToKatakana },
			{ "KatakanaIroha", ToKatakanaIroha },
			{ "KatakanaLower", ToKatakanaLower },
			{ "KatakanaIrohaLower", ToKatakanaIrohaLower },
		};

		#endregion

		#region Roman

		static readonly char[] UpperRomanDigits = { 'I', 'V', 'X', 'L', 'C', 'D', 'M' };
		static readonly char[] LowerRomanDigits = { 'i', 'v', 'x', 'l', 'c', 'd', 'm' };

		static string ToUpperRoman(int a)
		{
			return ToRoman(a, UpperRomanDigits);
		}

		static string ToLowerRoman(int a)
		{
			return ToRoman(a, LowerRomanDigits);
		}

		static string ToRoman(int a, char[] b)
		{
			// Values outside 1..3999 are written as plain decimal digits.
			if (a < 1 || a > 3999)
				return a.ToString(CultureInfo.InvariantCulture); // for unsupported numbers (range limited in spec), just output the number
			// The digits are filled from the right end of the buffer, one decimal place at a time,
			// starting with the ones.
			var digits = new char[15]; // longest roman numeral below 4000 is 3888 = MMMDCCCLXXXVIII
			var s = 0;
			var i = 0;
			do
			{
				int n = a % 10;
				if (n % 5 < 4)
					for (int j = n % 5; j > 0; j--)
						digits[15 - ++s] = b[i];
				// A digit from 4 to 8 needs the five-symbol. For 4 it is written before the
				// leading one-symbol is added, so the result reads "IV".
				if (n >= 4 && n <= 8)
					digits[15 - ++s] = b[i + 1];
				// For 9, the ten-symbol is written first and the one-symbol is prefixed next,
				// giving "IX". The n % 5 < 4 branch adds nothing for 9 because 9 % 5 is 4.
				if (n == 9) // special case: subtractive notation
					digits[15 - ++s] = b[i + 2];
				if (n % 5 == 4)
					digits[15 - ++s] = b[i];
				a /= 10;
				i += 2;
			}
			while (a != 0);
			// The result is the last s characters of the buffer.
			return new string(digits, 15 - s, s);
		}

		#endregion

		#region Latin

		static readonly string LowerLatinChars = Range('a', 26);
		static readonly string UpperLatinChars = Range('A', 26);

		static string ToLowerLatin(int a)
		{
			return Alpha(a, LowerLatinChars);
		}

		static string ToUpperLatin(int a)
		{
			return Alpha(a, UpperLatinChars);
		}

		#endregion

		#region Greek

		const string LowerGreekChars = "αβγδεζηθικλμνξοπρστυφχψω";
		const string UpperGreekChars = "ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩ";

		static string ToLowerGreek(int a)
		{
			return Alpha(a, LowerGreekChars);
		}

		static string ToUpperGreek(int a)
		{
			return Alpha(a, UpperGreekChars);
		}

		#endregion

		#region Alpha

		/// <summary>
		/// Bijective base-N numbering with no zero digit. With 26 letters, 1 gives "a", 26 gives
		/// "z" and 27 gives "aa". Negative values get a '-' prefix, and insertions go after it.
		/// </summary>
		static string Alpha(int a, string b)
		{
			var i = b.Length;
			var s = 0;
			var sb = new StringBuilder();
			if (a < 0)
			{
				sb.Append('-');
				s = 1;
			}
			else if (a >= 1)
				a--; // reduce value by one when positive because it's the 1-based offset of the digits
			do
			{
				// Math.Abs is needed because the remainder of a negative value is negative in C#.
				var n = Math.Abs(a % i);
				// Digits are inserted at position s, so each more significant digit ends up to the
				// left of the earlier ones.
				sb.Insert(s, b[n]);
				a /= i;
			}
			while (a-- > 0);
			return sb.ToString();
		}

		#endregion

		#region Range

		static string Range(char c, int n)
		{
			var chars = new char[n];
			for (var i = 0; i < n; i++)
				chars[i] = (char)(c + i);
			return new string(chars);
		}

		#endregion

		#region Armenian

		static string ToArmenian(int a, bool upper)
		{
			// Values up to 99999999 are split into two groups of four digits. The upper group is
			// marked as multiplied by 10000.
			if (a < 1 || a > 99999999)
				return a.ToString(CultureInfo.InvariantCulture);
			var chars = new char[18]; // up to 8 characters per number: 4 for the numbers themselfs, up to 4 for marks
			var i = 0;
			ToArmenianUnder10000(a / 10000, upper, true, chars, ref i);
			ToArmenianUnder10000(a % 10000, upper, false, chars, ref i);
			return new string(chars, 0, i);
		}

		/// <remarks>Specification: https://www.unicode.org/L2/L1999/99369.htm#Additional%20Information/2.3</remarks>
		static void ToArmenianUnder10000(int a, bool upper, bool multiply, char[] digits, ref int i)
		{
			// The code values are computed as base + digit, so each place needs its own base.
			// Lower-case Armenian letters sit 48 code points above the upper-case ones.
			var baseN = upper ? 0 : 48; // delta between upper and lower case Unicode slices for Armenian alphabet
			var n = a / 1000; // thousands
			if (n != 0)
			{
				// 7000 series is very special in the standard
				if (n == 7)
				{
					digits[i++] = (char)(1352 + baseN);
					digits[i++] = (char)(1362 + baseN);
					if (multiply)
						digits[i++] = '̂';
				}
				else
				{
					digits[i++] = (char)(1355 + baseN + n);
					if (multiply)
						digits[i++] = '̂';
				}
			}
			n = a / 100 % 10; // hundreds
			if (n != 0)
			{
				digits[i++] = (char)(1346 + baseN + n);
				if (multiply)
					digits[i++] = '̂';
			}
			n = a / 10 % 10; // tens
			if (n != 0)
			{
				digits[i++] = (char)(1337 + baseN + n);
				if (multiply)
					digits[i++] = '̂';
			}
			n = a % 10; // ones
			if (n != 0)
			{
				digits[i++] = (char)(1328 + baseN + n);
				if (multiply)
					digits[i++] = '̂';
			}
		}

		#endregion

		#region Georgian

		/// <remarks>Specification: https://www.unicode.org/Public/mappings/Symbols/Enumerating/index.html</remarks>
		static string ToGeorgian(int a)
		{
			if (a < 1 || a > 19999)
				return a.ToString(CultureInfo.InvariantCulture);
			var digits = new char[5]; // up to 5 characters per number: Chari, 4 for the numbers themselfs
			var i = 0;
			// Numbers from 10000 to 19999 get the leading Chari sign, followed by the lower four
			// digits.
			if (a > 9999)
				digits[i++] = '\u10F5'; // Chari
			var n = a / 1000 % 10;
			// Zero digits produce no character, and the tables are 0-based, so digit n is at index
			// n - 1.
			if (n != 0)
				digits[i++] = Georgian.Thousands[n - 1];
			n = a / 100 % 10;
			if (n != 0)
				digits[i++] = Georgian.Hundreds[n - 1];
			n = a / 10 % 10;
			if (n != 0)
				digits[i++] = Georgian.Tens[n - 1];
			n = a % 10;
			if (n != 0)
				digits[i++] = Georgian.Ones[n - 1];
			return new string(digits, 0, i);
		}

		static class Georgian
		{
			public static readonly char[] Thousands = { '\u10E9', '\u10EA', '\u10EB', '\u10EC', '\u10ED', '\u10EE', '\u10F4', '\u10EF', '\u10F0' };
			public static readonly char[] Hundreds = { '\u10E0', '\u10E1', '\u10E2', '\u10F3', '\u10E4', '\u10E5', '\u10E6', '\u10E7', '\u10E8' };
			public static readonly char[] Tens = { '\u10D8', '\u10D9', '\u10DA', '\u10DB', '\u10DC', '\u10F2', '\u10DD', '\u10DE', '\u10DF' };
			public static readonly char[] Ones = { '\u10D0', '\u10D1', '\u10D2', '\u10D3', '\u10D4', '\u10D5', '\u10D6', '\u10F1', '\u10D7' };
		}

		#endregion

		#region Katakana

		const string KatakanaChars = "アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワヲン";

		const string KatakanaIrohaChars = "イロハニホヘトチリヌルヲワカヨタレソツネナラムウヰノオクヤマケフコエテアサキユメミシヱヒモセスン";

		const string KatakanaLowerChars = "ｱｲｳｴｵｶｷｸｹｺｻｼｽｾｿﾀﾁﾂﾃﾄﾅﾆﾇﾈﾉﾊﾋﾌﾍﾎﾏﾐﾑﾒﾓﾔﾕﾖﾗﾘﾙﾚﾛﾜｦﾝ";

		const string KatakanaIrohaLowerChars = "ｲﾛﾊﾆﾎﾍﾄﾁﾘﾇﾙｦﾜｶﾖﾀﾚｿﾂﾈﾅﾗﾑｳヰﾉｵｸﾔﾏｹﾌｺｴﾃｱｻｷﾕﾒﾐｼヱﾋﾓｾｽﾝ";

		static string ToKatakana(int a)
		{
			return Alpha(a, KatakanaChars);
		}

		static string ToKatakanaIroha(int a)
		{
			return Alpha(a, KatakanaIrohaChars);
		}

		static string ToKatakanaBrackets(int a)
		{
			// The brackets are added around the Alpha result, so a negative number becomes "(-…)".
			return "(" + ToKatakana(a) + ")";
		}

		static string ToKatakanaIrohaBrackets(int a)
		{
			return "(" + ToKatakanaIroha(a) + ")";
		}

		static string ToKatakanaLower(int a)
		{
			return Alpha(a, KatakanaLowerChars);
		}

		static string ToKatakanaIrohaLower(int a)
		{
			return Alpha(a, KatakanaIrohaLowerChars);
		}

		#endregion

		#region Circled

		/// <remarks>
		/// Only supports the most common use case (up to 20).
		/// </remarks>
		static string ToCircledNumber(int a)
		{
			if (a >= 1 && a <= 20)
				return char.ConvertFromUtf32(0x245F + a);
			return a.ToString(CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
