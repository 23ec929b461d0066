/*
 * Maps each character to its bidirectional class for the bidi layout code. The static constructor
 * runs ClassOf once for every UTF-16 unit and stores the results in a 65536-entry table.
 * GetUnicodeClass and Classify then read that table, and Classify computes classes above 0xFFFF on
 * demand. ClassOf gives fixed code points, such as the embedding controls and a set of separators
 * and terminators, their classes first. Everything else is classed by its Unicode category and by
 * whether it falls in the Hebrew-side or Arabic-side ranges.
 */
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static partial class BidiClassTable
    {
        /// <summary>
        /// The bidi class of each UTF-16 unit, filled by the static constructor.
        /// </summary>
        private static readonly GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass[] UnicodeClasses;

        /// <summary>
        /// The class table is worked out from the character categories (the Unicode bidi data is not
        /// in the tree): letters are left-to-right except the Hebrew, Syriac, Thaana, NKo and the
        /// Hebrew presentation blocks (right-to-left) and the Arabic blocks (Arabic letters); decimal
        /// digits are European numbers except the Arabic-Indic ones; the explicit embedding and
        /// override controls, separators, white space and marks get their own classes; the rest is
        /// neutral.
        /// </summary>
        static BidiClassTable()
        {
            // One entry per UTF-16 unit (0 to 0xFFFF), built eagerly so later lookups are a single
            // array read.
            UnicodeClasses = new GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass[65536];
            for (int c = 0; c < UnicodeClasses.Length; c++)
            {
                UnicodeClasses[c] = ClassOf(c);
            }
        }

        /// <summary>The bidi class of a code point; those beyond the first plane by their category.</summary>
        internal static GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass Classify(int codePoint)
        {
            // Values inside the table are read from it. Values above 0xFFFF are recomputed on
            // every call and not cached.
            return codePoint >= 0 && codePoint < UnicodeClasses.Length ? UnicodeClasses[codePoint] : ClassOf(codePoint);
        }

        private static GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass ClassOf(int c)
        {
            // These explicit cases run before the category lookup and override it. For example,
            // '-' is a dash punctuation and would otherwise fall to OtherNeutral. 0xA0 is a space
            // separator and would otherwise become WhiteSpace, but here it is a CommonSeparator.
            // '\t' is a control and would otherwise be BoundaryNeutral.
            switch (c)
            {
                case 0x202A: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.EmbedLtr;
                case 0x202B: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.EmbedRtl;
                case 0x202C: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.Pop;
                case 0x202D: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.OverrideLtr;
                case 0x202E: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.OverrideRtl;
                case 0x200E: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.LeftToRight;
                case 0x200F: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.RightToLeft;
                case '\t': case 0x0B: case 0x1F: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.SegmentSeparator;
                case '\n': case '\r': case 0x1C: case 0x1D: case 0x1E: case 0x85: case 0x2029: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.ParagraphSeparator;
                case '+': case '-': return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.EuropeanSeparator;
                case '#': case '$': case '%': case 0xA2: case 0xA3: case 0xA4: case 0xA5: case 0xB0: case 0xB1: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.EuropeanTerminator;
                case ',': case '.': case '/': case ':': case 0xA0: case 0x060C: return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.CommonSeparator;
            }
            // Surrogate units have no class of their own. Without this check their Surrogate
            // category would land in the default and become OtherNeutral. Returning here also
            // keeps them away from char.ConvertFromUtf32, which rejects surrogate values.
            if (c >= 0xD800 && c <= 0xDFFF)
            {
                return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.LeftToRight;
            }
            // For values above 0xFFFF, the code point is turned into its surrogate-pair string so
            // the category is read for the whole pair at index 0. char.ConvertFromUtf32 throws for
            // values above 0x10FFFF.
            var category = c <= 0xFFFF ? System.Globalization.CharUnicodeInfo.GetUnicodeCategory((char)c) : System.Globalization.CharUnicodeInfo.GetUnicodeCategory(char.ConvertFromUtf32(c), 0);
            // The Hebrew-side and Arabic-side ranges do not overlap, so the order in which they
            // are tested later never changes the result.
            bool hebrew = (c >= 0x0590 && c <= 0x05FF) || (c >= 0x07C0 && c <= 0x085F) || (c >= 0xFB1D && c <= 0xFB4F) || (c >= 0x10800 && c <= 0x10FFF);
            bool arabic = (c >= 0x0600 && c <= 0x07BF) || (c >= 0x0860 && c <= 0x08FF) || (c >= 0xFB50 && c <= 0xFDFF) || (c >= 0xFE70 && c <= 0xFEFF);
            switch (category)
            {
                case System.Globalization.UnicodeCategory.DecimalDigitNumber:
                    // Only 0x0660–0x0669 and 0x06F0–0x06F9 become ArabicNumber. For example,
                    // 0x0663 gives ArabicNumber, while '5' (0x35) and other scripts' decimal
                    // digits give EuropeanNumber.
                    return (c >= 0x0660 && c <= 0x0669) || (c >= 0x06F0 && c <= 0x06F9) ? GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.ArabicNumber : GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.EuropeanNumber;
                case System.Globalization.UnicodeCategory.NonSpacingMark:
                case System.Globalization.UnicodeCategory.EnclosingMark:
                    return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.NonSpacingMark;
                case System.Globalization.UnicodeCategory.SpaceSeparator:
                case System.Globalization.UnicodeCategory.LineSeparator:
                    return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.WhiteSpace;
                case System.Globalization.UnicodeCategory.Format:
                case System.Globalization.UnicodeCategory.Control:
                    return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.BoundaryNeutral;
                case System.Globalization.UnicodeCategory.UppercaseLetter:
                case System.Globalization.UnicodeCategory.LowercaseLetter:
                case System.Globalization.UnicodeCategory.TitlecaseLetter:
                case System.Globalization.UnicodeCategory.ModifierLetter:
                case System.Globalization.UnicodeCategory.OtherLetter:
                case System.Globalization.UnicodeCategory.SpacingCombiningMark:
                case System.Globalization.UnicodeCategory.LetterNumber:
                case System.Globalization.UnicodeCategory.OtherNumber:
                    // Letters, spacing marks and non-decimal numbers take their direction from the
                    // range flags. For example, 0x05D0 gives RightToLeft, 0x0628 gives
                    // ArabicLetter and 'A' gives LeftToRight.
                    return hebrew ? GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.RightToLeft : arabic ? GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.ArabicLetter : GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.LeftToRight;
                default:
                    return GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass.OtherNeutral;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static GrapeCity.ActiveReports.Rendering.Bidi.UnicodeClass GetUnicodeClass(char character)
        {
            // A char is always between 0 and 0xFFFF, so this index is always within the table and
            // needs no range check, unlike Classify.
            return UnicodeClasses[character];
        }
    }
}
