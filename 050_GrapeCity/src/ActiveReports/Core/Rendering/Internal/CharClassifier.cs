/*
 * Classifies single UTF-16 characters into CharType flags, mainly to tell full-width East Asian
 * characters from narrow ones. GetCharType starts from char.GetUnicodeCategory and refines kana
 * and half/full-width forms using the Unicode block that GetBlocks finds. It then ORs in FullWidth
 * from IsFullWidth. Both lookups are binary searches over sorted start tables: _charstarts runs
 * parallel to the Blocks enum, and _fullhalfblocks runs parallel to _mwtable. Outside the listed
 * CJK blocks, width also depends on the current culture and the code page 0 encoding, so results
 * can differ between threads or machines.
 */
using System;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class CharClassifier
	{
		public const char Null = '\0';
		public const char Backspace = '\b';
		public const char Tab = '\t';
		public const char Space = ' ';

		/// <summary>
		/// Most categories just pick a base type and fall through to the final width check; the
		/// space, kana and half/full-width cases return early and skip it. Example: 'Ａ' (U+FF21) is
		/// UppercaseLetter, giving UpperCase, and IsFullWidth then adds FullWidth.
		/// </summary>
		public static CharType GetCharType(char c)
		{
			var a = CharType.OtherChar;
			UnicodeCategory cat = char.GetUnicodeCategory(c);
			Blocks blocks = GetBlocks(c);
			switch (cat)
			{
				case UnicodeCategory.Control:
					a = CharType.Control;
					break;
				case UnicodeCategory.SpaceSeparator:
					// Only the ideographic space U+3000 is marked full width; every other space
					// separator is a bare Separator, with no culture check.
					return CharType.Separator | (c == '\u3000' ? CharType.FullWidth : 0);
				case UnicodeCategory.UppercaseLetter:
					a = CharType.UpperCase;
					break;
				case UnicodeCategory.LowercaseLetter:
					a = CharType.LowerCase;
					break;
				case UnicodeCategory.DecimalDigitNumber:
					a = CharType.Numeric;
					break;
				case UnicodeCategory.MathSymbol:
					a = CharType.MathSymbol;
					break;
				case UnicodeCategory.CurrencySymbol:
					a = CharType.Symbol;
					break;
				case UnicodeCategory.DashPunctuation:
				case UnicodeCategory.OpenPunctuation:
				case UnicodeCategory.ClosePunctuation:
				case UnicodeCategory.InitialQuotePunctuation:
				case UnicodeCategory.FinalQuotePunctuation:
					a = CharType.Punctuation;
					break;
				case UnicodeCategory.ModifierLetter:
				case UnicodeCategory.OtherLetter:
				case UnicodeCategory.NonSpacingMark:
				case UnicodeCategory.ConnectorPunctuation:
				case UnicodeCategory.ModifierSymbol:
				// Kana and half/full-width characters return here. Anything else in these
				// categories keeps OtherChar and can still gain FullWidth below.
				case UnicodeCategory.OtherNotAssigned:
					if (Blocks.KATAKANA == blocks)
						return CharType.FullWidth | CharType.Katakana;
					if (Blocks.HIRAGANA == blocks)
						return CharType.FullWidth | CharType.Hiragana;
					if (blocks == Blocks.HALFWIDTH_AND_FULLWIDTH_FORMS)
						return GetHalfFullInfo(c);
					break;
				case UnicodeCategory.OtherSymbol:
					a = CharType.Symbol;
					break;
				case UnicodeCategory.OtherPunctuation:
					// The katakana middle dot U+30FB becomes full-width katakana, and the
					// halfwidth middle dot U+FF65 goes to the half/full-width table, where its
					// entry is Katakana. All other punctuation in this category becomes Symbol.
					if (Blocks.KATAKANA != blocks)
					{
						if (Blocks.HALFWIDTH_AND_FULLWIDTH_FORMS == blocks && c.CompareTo('･') == 0)
						{
							return GetHalfFullInfo(c);
						}
					}
					else if (c.CompareTo('・') == 0)
						return CharType.FullWidth | CharType.Katakana;
					a = CharType.Symbol;
					break;
			}
			// The width bit is added after the type is chosen. For ASCII 'A' under a culture
			// outside the list in IsFullWidth(Blocks, char), no bit is added and the result stays
			// UpperCase.
			if (IsFullWidth(c))
				a |= CharType.FullWidth;
			return a;
		}

		/// <summary>
		/// Starts from the block-based answer, which the table overrides for the
		/// halfwidth/fullwidth forms block. U+FF21 gives true, and U+FF71 (halfwidth katakana)
		/// gives false because its Katakana entry has no FullWidth bit.
		/// </summary>
		public static bool IsFullWidth(char c)
		{
			Blocks blocks = GetBlocks(c);
			var a = IsFullWidth(blocks, c);
			if (blocks == Blocks.HALFWIDTH_AND_FULLWIDTH_FORMS)
			{
				a = (GetHalfFullInfo(c) & CharType.FullWidth) == CharType.FullWidth;
			}
			return a;
		}

		/// <summary>
		/// Masks off only FullWidth and then compares exactly, so fullwidth '５' (U+FF15) counts as
		/// a digit, while a type with any other extra flag would not.
		/// </summary>
		public static bool IsDigit(char c)
		{
			return (GetCharType(c) & ~CharType.FullWidth) == CharType.Numeric;
		}

		/// <summary>
		/// Uses the same masking as IsDigit. Currency symbols, OtherSymbol characters and most
		/// OtherPunctuation characters map to Symbol in GetCharType and so count here.
		/// </summary>
		public static bool IsSymbol(char c)
		{
			return (GetCharType(c) & ~CharType.FullWidth) == CharType.Symbol;
		}

		/// <summary>
		/// The order must match _charstarts entry by entry, because GetBlocks casts the index it
		/// finds straight to this enum.
		/// </summary>
		[Serializable]
		internal enum Blocks
		{
			BASIC_LATIN,
			LATIN_1_SUPPLEMENT,
			LATIN_EXTENDED_A,
			LATIN_EXTENDED_B,
			IPA_EXTENSIONS,
			SPACING_MODIFIER_LETTERS,
			COMBINING_DIACRITICAL_MARKS,
			GREEK,
			CYRILLIC,
			ARMENIAN,
			HEBREW,
			ARABIC,
			SYRIAC,
			THAANA,
			DEVANAGARI,
			BENGALI,
			GURMUKHI,
			GUJARATI,
			ORIYA,
			TAMIL,
			TELUGU,
			KANNADA,
			MALAYALAM,
			SINHALA,
			THAI,
			LAO,
			TIBETAN,
			MYANMAR,
			GEORGIAN,
			HANGUL_JAMO,
			ETHIOPIC,
			CHEROKEE,
			UNIFIED_CANADIAN_ABORIGINAL_SYLLABIC,
			OGHAM,
			RUNIC,
			KUMER,
			MONGOLIAN,
			LATIN_EXTENDED_ADDITIONAL,
			GREEK_EXTENDED,
			GENERAL_PUNCTUATION,
			SUPERSCRIPTS_AND_SUBSCRIPTS,
			CURRENCY_SYMBOLS,
			COMBINING_MARKS_FOR_SYMBOLS,
			LETTERLIKE_SYMBOLS,
			NUMBER_FORMS,
			ARROWS,
			MATHEMATICAL_OPERATORS,
			MISCELLANEOUS_TECHNICAL,
			CONTROL_PICTURES,
			OPTICAL_CHARACTER_RECOGNITION,
			ENCLOSED_ALPHANUMERICS,
			BOX_DRAWING,
			BLOCK_ELEMENTS,
			GEOMETRIC_SHAPES,
			MISCELLANEOUS_SYMBOLS,
			DINGBATS,
			BRAILLE_PATTERNS,
			CJK_RADICALS_SUPPLEMENT,
			KANGXI_RADICALS,
			IDEOGRAPHIC_DESCRIPTION_CHARACTERS,
			CJK_SYMBOLS_AND_PUNCTUATION,
			HIRAGANA,
			KATAKANA,
			BOPOMOFO,
			HANGUL_COMPATIBILITY_JAMO,
			KANBUN,
			BOPOMOFO_EXTENDED,
			ENCLOSED_CJK_LETTERS_AND_MONTHS,
			CJK_COMPATIBILITY,
			CJK_UNIFIED_IDEOGRAPHS_EXTENSION,
			CJK_UNIFIED_IDEOGRAPHS,
			YI_SYLLABLES,
			YI_RADICALS,
			HANGUL_SYLLABLES,
			CJK_COMPATIBILITY_IDEOGRAPHS,
			ALPHABETIC_PRESENTATION_FORMS,
			ARABIC_PRESENTATION_FORMS_A,
			COMBINING_HALF_MARKS,
			CJK_COMPATIBILITY_FORMS,
			SMALL_FORM_VARIANTS,
			ARABIC_PRESENTATION_FORMS_B,
			HALFWIDTH_AND_FULLWIDTH_FORMS,
			SPECIALS
		};

		/// <summary>
		/// Start code point of each block, sorted ascending. Entry 0 starts at 0x0000, so every
		/// char lands in some block.
		/// </summary>
		private static char[] _charstarts =
			{
				(char)0x0000, // Basic Latin
				(char)0x0080, // Latin-1 Supplement
				(char)0x0100, // Latin Extended-A
				(char)0x0180, // Latin Extended-B
				(char)0x0250, // IPA Extensions
				(char)0x02B0, // Spacing Modifier Letters
				(char)0x0300, // Combining Diacritical Marks
				(char)0x0370, // Greek
				(char)0x0400, // Cyrillic
				(char)0x0530, // Armenian
				(char)0x0590, // Hebrew
				(char)0x0600, // Arabic
				(char)0x0700, // Syriac
				(char)0x0780, // Thaana
				(char)0x0900, // Devanagari
				(char)0x0980, // Bengali
				(char)0x0A00, // Gurmukhi
				(char)0x0A80, // Gujarati
				(char)0x0B00, // Oriya
				(char)0x0B80, // Tamil
				(char)0x0C00, // Telugu
				(char)0x0C80, // Kannada
				(char)0x0D00, // Malayalam
				(char)0x0D80, // Sinhala
				(char)0x0E00, // Thai
				(char)0x0E80, // Lao
				(char)0x0F00, // Tibetan
				(char)0x1000, // Myanmar
				(char)0x10A0, // Georgian
				(char)0x1100, // Hangul Jamo
				(char)0x1200, // Ethiopic
				(char)0x13A0, // Cherokee
				(char)0x1400, // Unified Canadian Aboriginal Syllabics
				(char)0x1680, // Ogham
				(char)0x16A0, // Runic
				(char)0x1780, // Khmer
				(char)0x1800, // Mongolian
				(char)0x1E00, // Latin Extended Additional
				(char)0x1F00, // Greek Extended
				(char)0x2000, // General Punctuation
				(char)0x2070, // Superscripts and Subscripts
				(char)0x20A0, // Currency Symbols
				(char)0x20D0, // Combining Marks for Symbols
				(char)0x2100, // Letterlike Symbols
				(char)0x2150, // Number Forms
				(char)0x2190, // Arrows
				(char)0x2200, // Mathematical Operators
				(char)0x2300, // Miscellaneous Technical
				(char)0x2400, // Control Pictures
				(char)0x2440, // Optical Character Recognition
				(char)0x2460, // Enclosed Alphanumerics
				(char)0x2500, // Box Drawing
				(char)0x2580, // Block Elements
				(char)0x25A0, // Geometric Shapes
				(char)0x2600, // Miscellaneous Symbols
				(char)0x2700, // Dingbats
				(char)0x2800, // Braille Patterns
				(char)0x2E80, // CJK Radicals Supplement
				(char)0x2F00, // KangXi Radicals
				(char)0x2FF0, // Ideographic Description Characters
				(char)0x3000, // CJK Symbols and Punctuation
				(char)0x3040, // Hiragana
				(char)0x30A0, // Katakana
				(char)0x3100, // Bopomofo
				(char)0x3130, // Hangul Compatibility Jamo
				(char)0x3190, // Kanbun
				(char)0x31A0, // Bopomofo Extended
				(char)0x3200, // Enclosed CJK Letters and Months
				(char)0x3300, // CJK Compatibility
				(char)0x3400, // CJK Unified Ideographs Extension A
				(char)0x4E00, // CJK Unified Ideographs
				(char)0xA000, // Yi Syllables
				(char)0xA4D0, // Yi Radicals
				(char)0xAC00, // Hangul Syllables
				(char)0xF900, // CJK Compatibility Ideographs
				(char)0xFB00, // Alphabetic Presentation Forms
				(char)0xFB50, // Arabic Presentation Forms-A
				(char)0xFE20, // Combining Half Marks
				(char)0xFE30, // CJK Compatibility Forms
				(char)0xFE50, // Small Form Variants
				(char)0xFE70, // Arabic Presentation Forms-B
				(char)0xFF00, // Halfwidth and Fullwidth Forms
				(char)0xFFF0  // Specials
			};

		/// <summary>
		/// Binary search for the last start not greater than c: a is the lower bound, n the
		/// exclusive upper bound, and once they differ by one, i equals a. Example: 'あ' (U+3042)
		/// ends between 0x3040 and 0x30A0 and returns HIRAGANA. Code points in gaps between listed
		/// starts, such as U+1900, fall into the preceding block, here MONGOLIAN.
		/// </summary>
		private static Blocks GetBlocks(char c)
		{
			int a = 0;
			int n = _charstarts.Length;
			int i = n >> 1;

			while (n - a > 1)
			{
				if (c >= _charstarts[i])
				{
					a = i;
				}
				else
				{
					n = i;
				}
				i = (n + a) >> 1;
			}
			return (Blocks)i;
		}

		/// <summary>
		/// Sub-range starts inside the halfwidth/fullwidth forms block, parallel to _mwtable.
		/// U+FF00 lies below the first entry and still maps to index 0.
		/// </summary>
		private static char[] _fullhalfblocks =
			{
				(char)0xFF01, // '！'
				(char)0xFF10, // '０'
				(char)0xFF1A, // '：'
				(char)0xFF21, // 'Ａ'
				(char)0xFF3B, // '［'
				(char)0xFF41, // 'ａ'
				(char)0xFF5B, // '｛'
				(char)0xFF61, // '｡'
				(char)0xFF65, // '･'
				(char)0xFFA0, // Halfwidth Hangul
				(char)0xFFE0, // '￠'
				(char)0xFFE8  // '￨'
			};

		/// <summary>
		/// Type for each _fullhalfblocks range at the same index. The entries at indices 7, 8, 9
		/// and 11 carry no FullWidth bit.
		/// </summary>
		private static CharType[] _mwtable = { CharType.FullWidth | CharType.Symbol, CharType.FullWidth | CharType.Numeric, CharType.FullWidth | CharType.Symbol, CharType.FullWidth | CharType.UpperCase, CharType.FullWidth | CharType.Symbol, CharType.FullWidth | CharType.LowerCase,
                              CharType.FullWidth | CharType.Symbol, CharType.FarEastPunctation, CharType.Katakana, CharType.Hangul, CharType.FullWidth | CharType.Symbol, CharType.Symbol};

		/// <summary>
		/// Runs the same search as GetBlocks, over _fullhalfblocks. Example: U+FF41 'ａ' matches
		/// start 0xFF41 and returns FullWidth | LowerCase. Both callers use it only for chars in
		/// HALFWIDTH_AND_FULLWIDTH_FORMS.
		/// </summary>
		private static CharType GetHalfFullInfo(char c)
		{
			int a = 0;
			int n = _fullhalfblocks.Length;
			int i = n >> 1;

			while (n - a > 1)
			{
				if (c >= _fullhalfblocks[i])
				{
					a = i;
				}
				else
				{
					n = i;
				}
				i = (n + a) >> 1;
			}
			return _mwtable[i];
		}

		private static bool IsFullWidth(Blocks block, char c)
		{
			// The listed CJK, kana and Hangul blocks are full width whatever the culture.
			switch (block)
			{
				case Blocks.HANGUL_JAMO:
				case Blocks.CJK_RADICALS_SUPPLEMENT:
				case Blocks.CJK_SYMBOLS_AND_PUNCTUATION:
				case Blocks.HIRAGANA:
				case Blocks.KATAKANA:
				case Blocks.BOPOMOFO:
				case Blocks.HANGUL_COMPATIBILITY_JAMO:
				case Blocks.KANBUN:
				case Blocks.BOPOMOFO_EXTENDED:
				case Blocks.CJK_COMPATIBILITY:
				case Blocks.CJK_UNIFIED_IDEOGRAPHS_EXTENSION:
				case Blocks.CJK_UNIFIED_IDEOGRAPHS:
				case Blocks.HANGUL_SYLLABLES:
				case Blocks.CJK_COMPATIBILITY_IDEOGRAPHS:
				case Blocks.CJK_COMPATIBILITY_FORMS:
				case Blocks.HALFWIDTH_AND_FULLWIDTH_FORMS:
					return true;
				default:
					// In other blocks, a char is full width only when the current culture's LCID
					// is in this list. Even then, it must be a curly quote from _feQuotes, need
					// more than one byte in the code page 0 encoding, or lie above U+00FF.
					// Example: U+2019 is full width under these cultures and narrow under any
					// other.
					switch (CultureInfo.CurrentCulture.LCID)
					{
						case 1028:
						case 1041:
						case 1042:
						case 2052:
						case 2066:
						case 3076:
						case 4100:
						case 5124:

							if (Array.IndexOf(_feQuotes, c) != -1)
								return true;
							if (Encoding.GetEncoding(0).GetByteCount(new char[] { c }) > 1)
								return true;
							if (c > 0x00FF)
								return true;
							break;
					}
					return false;
			}
		}

		/// <summary>
		/// The left and right single and double curly quotation marks: U+2018, U+2019, U+201C and
		/// U+201D.
		/// </summary>
		private static char[] _feQuotes = { (char)0x2018, (char)0x2019, (char)0x201c, (char)0x201d };
	}
}
