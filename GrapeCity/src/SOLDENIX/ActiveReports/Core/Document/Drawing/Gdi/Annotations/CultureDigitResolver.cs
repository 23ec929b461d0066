/*
 * Supplies cultures whose native digits and number separators replace ASCII characters.
 * CultureDigitResolver picks a digit set from the low byte of a culture's LCID and builds a
 * writable clone carrying those ten digits and matching separators. It caches the last clone it
 * built. NativeDigitConverter then maps ASCII digits, 37, 44 and the other mappable codes to a
 * culture's symbols as code points, combining UTF-16 surrogate pairs where needed.
 */
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	internal class CultureDigitResolver
	{
		/// <summary>
		/// Holds the last substitute built by GetDigitCulture. It is reused while the same LCID is
		/// requested and replaced when another LCID yields a substitute.
		/// </summary>
		private CultureInfo cachedCulture;

		/// <summary>
		/// Returns true only when each of the first ten native digits is the single character '0' +
		/// i. NativeDigits needs at least ten entries.
		/// </summary>
		private static bool HasAsciiDigits(CultureInfo culture)
		{
			string[] array = culture.NumberFormat.NativeDigits;
			for (int i = 0; i < 10; i++)
			{
				string text = array[i];
				if (text.Length != 1 || text[0] != (char)(48 + i))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns null when no digit set applies and the culture already has ASCII digits, and
		/// returns the culture itself when its native digits differ. Only built substitutes are
		/// cached, so those two results are recomputed on every call.
		/// </summary>
		internal CultureInfo GetDigitCulture(CultureInfo culture)
		{
			int lcid = culture.LCID;
			if (cachedCulture != null && cachedCulture.LCID == lcid)
			{
				return cachedCulture;
			}
			CultureInfo cultureInfo = null;
			// Some cases also test the full LCID. For example, 2118 & 255 = 70, and lcid 2118 then
			// gets zero digit 1776 with useArabicSeparators true. Another LCID with low byte 70,
			// other than 1094, builds nothing.
			switch (lcid & 255)
			{
				case 1:
					cultureInfo = CreateDigitCulture(culture, 1632, true);
					break;
				case 30:
					cultureInfo = CreateDigitCulture(culture, 3664, false);
					break;
				case 32:
				case 41:
					cultureInfo = CreateDigitCulture(culture, 1776, true);
					break;
				case 57:
					cultureInfo = CreateDigitCulture(culture, 2406, false);
					break;
				case 69:
					cultureInfo = CreateDigitCulture(culture, 2534, false);
					break;
				case 70:
					if (lcid == 1094)
					{
						cultureInfo = CreateDigitCulture(culture, 2662, false);
					}
					else if (lcid == 2118)
					{
						cultureInfo = CreateDigitCulture(culture, 1776, true);
					}
					break;
				case 71:
					cultureInfo = CreateDigitCulture(culture, 2790, false);
					break;
				case 72:
					cultureInfo = CreateDigitCulture(culture, 2918, false);
					break;
				case 73:
					cultureInfo = CreateDigitCulture(culture, 3046, false);
					break;
				case 74:
					cultureInfo = CreateDigitCulture(culture, 3174, false);
					break;
				case 75:
					cultureInfo = CreateDigitCulture(culture, 3302, false);
					break;
				case 76:
					cultureInfo = CreateDigitCulture(culture, 3430, false);
					break;
				case 77:
					cultureInfo = CreateDigitCulture(culture, 2534, false);
					break;
				case 78:
				case 79:
					cultureInfo = CreateDigitCulture(culture, 2406, false);
					break;
				case 80:
					if (lcid == 2128)
					{
						cultureInfo = CreateDigitCulture(culture, 6160, false);
					}
					break;
				case 81:
					cultureInfo = CreateDigitCulture(culture, 3872, false);
					break;
				case 83:
					cultureInfo = CreateDigitCulture(culture, 6112, false);
					break;
				case 84:
					cultureInfo = CreateDigitCulture(culture, 3792, false);
					break;
				case 85:
					cultureInfo = CreateDigitCulture(culture, 4160, false);
					break;
				case 87:
					cultureInfo = CreateDigitCulture(culture, 2406, false);
					break;
				case 88:
					cultureInfo = CreateDigitCulture(culture, 2534, false);
					break;
				case 89:
					if (lcid == 1113)
					{
						cultureInfo = CreateDigitCulture(culture, 2406, false);
					}
					else if (lcid == 2137)
					{
						cultureInfo = CreateDigitCulture(culture, 1776, true);
					}
					break;
				case 95:
					if (lcid == 1119)
					{
						cultureInfo = CreateDigitCulture(culture, 1632, true);
					}
					break;
				case 96:
					if (lcid == 1120)
					{
						cultureInfo = CreateDigitCulture(culture, 1776, true);
					}
					else if (lcid == 2144)
					{
						cultureInfo = CreateDigitCulture(culture, 2406, false);
					}
					break;
				case 97:
					cultureInfo = CreateDigitCulture(culture, 2406, false);
					break;
				case 99:
				case 140:
					cultureInfo = CreateDigitCulture(culture, 1776, true);
					break;
			}
			if (cultureInfo == null)
			{
				if (!HasAsciiDigits(culture))
				{
					cultureInfo = culture;
				}
			}
			else
			{
				cachedCulture = cultureInfo;
			}
			return cultureInfo;
		}

		/// <summary>
		/// Clone gives a writable copy, so the caller's culture stays unchanged. Digit i is the
		/// code point zeroDigit + i, written as one char below 65536 and as a UTF-16 surrogate pair
		/// above it.
		/// </summary>
		private CultureInfo CreateDigitCulture(CultureInfo culture, int zeroDigit, bool useArabicSeparators)
		{
			CultureInfo cultureInfo = (CultureInfo)culture.Clone();
			string[] array = new string[10];
			if (zeroDigit < 65536)
			{
				for (int i = 0; i < 10; i++)
				{
					array[i] = new string((char)(zeroDigit + i), 1);
				}
			}
			else
			{
				for (int j = 0; j < 10; j++)
				{
					int num = zeroDigit + j - 65536;
					array[j] = new string(new char[]
					{
					(char)((num >> 10) + 55296),
					(char)((num & 1023) + 56320)
					});
				}
			}
			cultureInfo.NumberFormat.NativeDigits = array;
			if (useArabicSeparators)
			{
				cultureInfo.NumberFormat.PercentSymbol = "٪";
				cultureInfo.NumberFormat.NumberDecimalSeparator = "٫";
				cultureInfo.NumberFormat.NumberGroupSeparator = "٬";
			}
			else
			{
				cultureInfo.NumberFormat.PercentSymbol = "%";
				cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
				cultureInfo.NumberFormat.NumberGroupSeparator = ",";
			}
			return cultureInfo;
		}
	}
	/// <summary>
	/// Reads digits and separators from a culture's NumberFormat. A null culture leaves both fields
	/// null, and the indexer then returns every input unchanged.
	/// </summary>
	internal struct NativeDigitConverter
	{
		private System.Globalization.NumberFormatInfo numberFormat;

		private string[] nativeDigits;

		internal NativeDigitConverter(System.Globalization.CultureInfo culture)
		{
			if (culture != null)
			{
				numberFormat = culture.NumberFormat;
				nativeDigits = numberFormat.NativeDigits;
				return;
			}
			numberFormat = null;
			nativeDigits = null;
		}

		/// <summary>
		/// Maps '0'–'9' to the matching native digit, 37 to the percent symbol, 44 to the group
		/// separator, and any other mappable code to the decimal separator. For example, with a
		/// culture built from zero digit 1776, '3' (51) gives index 3 and returns 1779.
		/// </summary>
		internal int this[int ch]
		{
			get
			{
				if (numberFormat != null && IsMappableChar(ch))
				{
					uint num = (uint)(ch - 48);
					if (num <= 9u)
					{
						ch = ToCodePoint(nativeDigits[(int)num], ch);
					}
					else if (ch == 37)
					{
						ch = ToCodePoint(numberFormat.PercentSymbol, ch);
					}
					else if (ch == 44)
					{
						ch = ToCodePoint(numberFormat.NumberGroupSeparator, ch);
					}
					else
					{
						ch = ToCodePoint(numberFormat.NumberDecimalSeparator, ch);
					}
				}
				return ch;
			}
		}

		/// <summary>
		/// Maps three specific code points to replacements and returns 0 for every other input, so
		/// 0 means no replacement.
		/// </summary>
		internal static int NormalizeSeparator(int ch)
		{
			if (ch == 1643)
			{
				return 44;
			}
			if (ch == 1644)
			{
				return 1548;
			}
			if (ch != 3046)
			{
				return 0;
			}
			return 48;
		}

		/// <summary>
		/// Falls back to the original character when the symbol is neither one char nor a valid
		/// surrogate pair, such as a multi-character separator.
		/// </summary>
		private static int ToCodePoint(string text, int fallback)
		{
			if (text.Length == 1)
			{
				return (int)text[0];
			}
			if (text.Length == 2 && IsHighSurrogate(text[0]) && IsLowSurrogate(text[1]))
			{
				return NativeDigitConverter.CombineSurrogatePair(text[0], text[1]);
			}
			return fallback;
		}

		internal static bool IsHighSurrogate(int ch)
		{
			return ch >= 55296 && ch < 56320;
		}

		internal static bool IsLowSurrogate(int ch)
		{
			return ch >= 56320 && ch < 57344;
		}

		internal static bool IsSurrogate(int ch)
		{
			return NativeDigitConverter.IsHighSurrogate(ch) || NativeDigitConverter.IsLowSurrogate(ch);
		}

		/// <summary>
		/// Reverses the split in CreateDigitCulture. For example, code point 66566 splits into num
		/// 1030, high 55297 and low 56326, and (1 &lt;&lt; 10 | 6) + 65536 gives 66566 back.
		/// </summary>
		internal static int CombineSurrogatePair(int high, int low)
		{
			return ((high & 1023) << 10 | (low & 1023)) + 65536;
		}

		/// <summary>
		/// The unsigned subtraction limits ch to 37..57, and bit ch - 37 of the mask then selects
		/// which of those codes the indexer maps.
		/// </summary>
		private static bool IsMappableChar(int ch)
		{
			return (uint)(ch - 37) <= 20u && ((2095745 >> (ch - 37)) & 1) != 0;
		}
	}
}
