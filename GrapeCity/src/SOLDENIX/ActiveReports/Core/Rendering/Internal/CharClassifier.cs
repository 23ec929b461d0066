/*
 * Classifies a single UTF-16 char into CharType flags for text rendering. It combines the .NET
 * Unicode category with the Unicode block the char falls in. GetBlock finds the block by binary
 * search over _charstarts. GetHalfFullWidthType refines chars in the halfwidth and fullwidth forms
 * block through the parallel _fullhalfblocks and _mwtable arrays. GetCharType picks a base kind
 * from the category, returns early for spaces, kana and halfwidth forms, and otherwise adds the
 * FullWidth flag from IsFullWidth, whose answer outside the fixed CJK blocks depends on the
 * current culture.
 */
using System;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.BarCodes.GC;
using GrapeCity.ActiveReports.BarCodes;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class CharClassifier
    {
        public const char Null = '\x0000';
        public const char Backspace = '\x0008';
        public const char Tab = '\x0009';
        public const char Space = '\x0020';

        #region Blocks
        /// <summary>
        /// Member order matters because GetBlock casts an index into _charstarts straight to this
        /// enum, so member N must name the block that starts at _charstarts[N].
        /// </summary>
        [Serializable]
        internal enum Blocks : int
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
        }
        #endregion

        /// <summary>
        /// Holds one start code point per Blocks member, in the same ascending order. GetBlock's
        /// binary search relies on that order, and any gap between one block's end and the next
        /// start is counted as part of the earlier block.
        /// </summary>
        private static char[] _charstarts =
            new char[] {
				'\x0000', // BASIC_LATIN
				'\x0080', // LATIN_1_SUPPLEMENT
				'\x0100', // LATIN_EXTENDED_A
				'\x0180', // LATIN_EXTENDED_B
				'\x0250', // IPA_EXTENSIONS
				'\x02B0', // SPACING_MODIFIER_LETTERS
				'\x0300', // COMBINING_DIACRITICAL_MARKS
				'\x0370', // GREEK
				'\x0400', // CYRILLIC
				'\x0530', // ARMENIAN
				'\x0590', // HEBREW
				'\x0600', // ARABIC
				'\x0700', // SYRIAC
				'\x0780', // THAANA
				'\x0900', // DEVANAGARI
				'\x0980', // BENGALI
				'\x0A00', // GURMUKHI
				'\x0A80', // GUJARATI
				'\x0B00', // ORIYA
				'\x0B80', // TAMIL
				'\x0C00', // TELUGU
				'\x0C80', // KANNADA
				'\x0D00', // MALAYALAM
				'\x0D80', // SINHALA
				'\x0E00', // THAI
				'\x0E80', // LAO
				'\x0F00', // TIBETAN
				'\x1000', // MYANMAR
				'\x10A0', // GEORGIAN
				'\x1100', // HANGUL_JAMO
				'\x1200', // ETHIOPIC
				'\x13A0', // CHEROKEE
				'\x1400', // UNIFIED_CANADIAN_ABORIGINAL_SYLLABIC
				'\x1680', // OGHAM
				'\x16A0', // RUNIC
				'\x1780', // KUMER
				'\x1800', // MONGOLIAN
				'\x1E00', // LATIN_EXTENDED_ADDITIONAL
				'\x1F00', // GREEK_EXTENDED
				'\x2000', // GENERAL_PUNCTUATION
				'\x2070', // SUPERSCRIPTS_AND_SUBSCRIPTS
				'\x20A0', // CURRENCY_SYMBOLS
				'\x20D0', // COMBINING_MARKS_FOR_SYMBOLS
				'\x2100', // LETTERLIKE_SYMBOLS
				'\x2150', // NUMBER_FORMS
				'\x2190', // ARROWS
				'\x2200', // MATHEMATICAL_OPERATORS
				'\x2300', // MISCELLANEOUS_TECHNICAL
				'\x2400', // CONTROL_PICTURES
				'\x2440', // OPTICAL_CHARACTER_RECOGNITION
				'\x2460', // ENCLOSED_ALPHANUMERICS
				'\x2500', // BOX_DRAWING
				'\x2580', // BLOCK_ELEMENTS
				'\x25A0', // GEOMETRIC_SHAPES
				'\x2600', // MISCELLANEOUS_SYMBOLS
				'\x2700', // DINGBATS
				'\x2800', // BRAILLE_PATTERNS
				'\x2E80', // CJK_RADICALS_SUPPLEMENT
				'\x2F00', // KANGXI_RADICALS
				'\x2FF0', // IDEOGRAPHIC_DESCRIPTION_CHARACTERS
				'\x3000', // CJK_SYMBOLS_AND_PUNCTUATION
				'\x3040', // HIRAGANA
				'\x30A0', // KATAKANA
				'\x3100', // BOPOMOFO
				'\x3130', // HANGUL_COMPATIBILITY_JAMO
				'\x3190', // KANBUN
				'\x31A0', // BOPOMOFO_EXTENDED
				'\x3200', // ENCLOSED_CJK_LETTERS_AND_MONTHS
				'\x3300', // CJK_COMPATIBILITY
				'\x3400', // CJK_UNIFIED_IDEOGRAPHS_EXTENSION
				'\x4E00', // CJK_UNIFIED_IDEOGRAPHS
				'\xA000', // YI_SYLLABLES
				'\xA490', // YI_RADICALS
				'\xAC00', // HANGUL_SYLLABLES
				'\xF900', // CJK_COMPATIBILITY_IDEOGRAPHS
				'\xFB00', // ALPHABETIC_PRESENTATION_FORMS
				'\xFB50', // ARABIC_PRESENTATION_FORMS_A
				'\xFE20', // COMBINING_HALF_MARKS
				'\xFE30', // CJK_COMPATIBILITY_FORMS
				'\xFE50', // SMALL_FORM_VARIANTS
				'\xFE70', // ARABIC_PRESENTATION_FORMS_B
				'\xFF00', // HALFWIDTH_AND_FULLWIDTH_FORMS
				'\xFFF0'  // SPECIALS
			};

        /// <summary>
        /// Holds ascending sub-range starts inside the halfwidth and fullwidth forms block. Each
        /// start selects the _mwtable entry at the same index, so both arrays must keep the same
        /// length and order.
        /// </summary>
        private static char[] _fullhalfblocks =
            new char[] { '\xFF01', '\xFF10', '\xFF1A', '\xFF21', '\xFF3B', '\xFF41', '\xFF5B', '\xFF61', '\xFF65', '\xFFA0', '\xFFE0', '\xFFE8' };

        /// <summary>
        /// Gives the type of each sub-range in _fullhalfblocks. The entries at indices 7, 8, 9 and
        /// 11 carry no FullWidth flag, so IsFullWidth reports those sub-ranges as narrow.
        /// </summary>
        private static CharType[] _mwtable =
            new CharType[] {
				CharType.OtherChar | CharType.FullWidth,
				CharType.Numeric | CharType.FullWidth,
				CharType.OtherChar | CharType.FullWidth,
				CharType.UpperCase | CharType.FullWidth,
				CharType.OtherChar | CharType.FullWidth,
				CharType.LowerCase | CharType.FullWidth,
				CharType.OtherChar | CharType.FullWidth,
				CharType.FarEastPunctation,
				CharType.Katakana,
				CharType.Hangul,
			    CharType.OtherChar | CharType.FullWidth,
                CharType.Symbol
			};

        /// <summary>
        /// These curly quotation marks count as wide in IsWideChar when the current culture is one
        /// of its listed identifiers, even though they lie in the general punctuation block.
        /// </summary>
        private static char[] _feQuotes =
            new char[] { '‘', '’', '“', '”' };

        public static CharType GetCharType(char c)
        {
            // Categories not handled below, such as format, surrogate, private use or other
            // numbers, keep OtherChar, plus FullWidth if the final width check applies.
            CharType result = CharType.OtherChar;
            UnicodeCategory category = char.GetUnicodeCategory(c);
            Blocks block = GetBlock(c);
            switch(category)
            {
                case UnicodeCategory.Control:
                    result = CharType.Control;
                    break;
                case UnicodeCategory.SpaceSeparator:
                    // Spaces return here and skip IsFullWidth, and only the ideographic space
                    // U+3000 gets FullWidth.
                    return CharType.Space | (c == '\u3000' ? CharType.FullWidth : 0);
                case UnicodeCategory.UppercaseLetter:
                    result = CharType.UpperCase;
                    break;
                case UnicodeCategory.LowercaseLetter:
                    result = CharType.LowerCase;
                    break;
                case UnicodeCategory.DecimalDigitNumber:
                    result = CharType.Numeric;
                    break;
                case UnicodeCategory.MathSymbol:
                    result = CharType.MathSymbol;
                    break;
                case UnicodeCategory.CurrencySymbol:
                    result = CharType.Symbol;
                    break;
                case UnicodeCategory.DashPunctuation:
                case UnicodeCategory.OpenPunctuation:
                case UnicodeCategory.ClosePunctuation:
                case UnicodeCategory.InitialQuotePunctuation:
                case UnicodeCategory.FinalQuotePunctuation:
                    result = CharType.Punctuation;
                    break;
                case UnicodeCategory.ModifierLetter:
                case UnicodeCategory.OtherLetter:
                case UnicodeCategory.NonSpacingMark:
                case UnicodeCategory.ConnectorPunctuation:
                case UnicodeCategory.ModifierSymbol:
                case UnicodeCategory.OtherNotAssigned:
                    // Letters and marks from the kana blocks get a fixed kana type, and in the
                    // halfwidth and fullwidth forms block the sub-range table decides. Anything
                    // else, such as CJK ideographs, stays OtherChar and only gains FullWidth
                    // below.
                    switch(block)
                    {
                        case Blocks.KATAKANA:
                            return CharType.Katakana | CharType.FarEastPunctation | CharType.FullWidth;
                        case Blocks.HIRAGANA:
                            return CharType.Hiragana | CharType.FarEastPunctation | CharType.FullWidth;
                    }
                    if(block == Blocks.HALFWIDTH_AND_FULLWIDTH_FORMS)
                        return GetHalfFullWidthType(c);
                    break;
                case UnicodeCategory.OtherSymbol:
                    result = CharType.Symbol;
                    break;
                case UnicodeCategory.OtherPunctuation:
                    // The katakana middle dot and its halfwidth form are punctuation by category
                    // but are typed like the kana around them, and all other punctuation of this
                    // category becomes Symbol.
                    if(block == Blocks.KATAKANA && c.CompareTo('・') == 0)
                        return CharType.Katakana | CharType.FarEastPunctation | CharType.FullWidth;
                    else if(block == Blocks.HALFWIDTH_AND_FULLWIDTH_FORMS && c.CompareTo('･') == 0)
                        return GetHalfFullWidthType(c);
                    result = CharType.Symbol;
                    break;
            }
            // Example: U+FF15, the fullwidth digit five, is DecimalDigitNumber, so result is
            // Numeric. IsFullWidth then lands on sub-range index 1, whose entry has FullWidth,
            // giving Numeric | FullWidth.
            if(IsFullWidth(c))
                result |= CharType.FullWidth;
            return result;
        }

        /// <summary>
        /// IsWideChar calls every char of the halfwidth and fullwidth forms block wide, so for that
        /// block the FullWidth flag from the sub-range table overrides it.
        /// </summary>
        public static bool IsFullWidth(char c)
        {
            Blocks block = GetBlock(c);
            bool result = IsWideChar(block, c);
            if(block == Blocks.HALFWIDTH_AND_FULLWIDTH_FORMS)
                result = (GetHalfFullWidthType(c) & CharType.FullWidth) == CharType.FullWidth;
            return result;
        }

        /// <summary>
        /// Masking off FullWidth lets both the ASCII digit and its fullwidth form count, but the
        /// remaining flags must equal Numeric exactly.
        /// </summary>
        public static bool IsDigit(char c)
        {
            return (GetCharType(c) & ~CharType.FullWidth) == CharType.Numeric;
        }

        /// <summary>
        /// Uses the same exact comparison as IsDigit. Currency signs, other symbols and
        /// other-punctuation chars except the two kana dots map to Symbol, while MathSymbol chars
        /// do not count.
        /// </summary>
        public static bool IsSymbol(char c)
        {
            return (GetCharType(c) & ~CharType.FullWidth) == CharType.Symbol;
        }

        /// <summary>
        /// Binary search for the last start not above c, with offset and len bounding the
        /// candidates and ix = (len + offset) &gt;&gt; 1, since + binds tighter than &gt;&gt;.
        /// Because the first start is 0, every char maps to some block. Example: for U+3042, ix
        /// visits 41, 62, 51, 56, 59, 60 and 61, then stops at 61, HIRAGANA, whose start U+3040 is
        /// the greatest one not above it.
        /// </summary>
        private static Blocks GetBlock(char c)
        {
            int offset = 0;
            int len = _charstarts.Length;
            int ix = len >> 1;
            while(len - offset > 1)
            {
                if(c >= _charstarts[ix])
                    offset = ix;
                else
                    len = ix;
                ix = len + offset >> 1;
            }
            return (Blocks)ix;
        }

        /// <summary>
        /// Runs the same search over _fullhalfblocks and returns the type of the sub-range holding
        /// c, so U+FF00, below the first start, lands on index 0. Example: U+FF21 visits indices 6,
        /// 3 and 4, ends at 3 and yields UpperCase | FullWidth.
        /// </summary>
        private static CharType GetHalfFullWidthType(char c)
        {
            int offset = 0;
            int len = _fullhalfblocks.Length;
            int ix = len >> 1;
            while(len - offset > 1)
            {
                if(c >= _fullhalfblocks[ix])
                    offset = ix;
                else
                    len = ix;
                ix = len + offset >> 1;
            }
            return _mwtable[ix];
        }

        /// <summary>
        /// A char is wide if its block is one of the listed CJK blocks. Otherwise it is wide only
        /// under a fixed set of culture identifiers, where the listed quotes, any char that the
        /// code page 0 encoding writes as more than one byte, and any char above U+00FF count as
        /// wide.
        /// </summary>
        private static bool IsWideChar(Blocks block, char c)
        {
            switch(block)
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
            }
            // The culture is read on every call, so changing CultureInfo.CurrentCulture changes
            // the results for chars outside the listed blocks.
            int lcid = CultureInfo.CurrentCulture.LCID;
            if(lcid == 1028 || lcid == 1041 || lcid == 1042 || lcid == 2052 || lcid == 2066 || lcid == 3076 || lcid == 4100 || lcid == 5124)
            {
                if(Array.IndexOf(_feQuotes, c) != -1 || Encoding.GetEncoding(0).GetByteCount(new char[] { c }) > 1)
                    return true;
                if(c > '\xFF')
                    return true;
            }
            return false;
        }
    }
}
