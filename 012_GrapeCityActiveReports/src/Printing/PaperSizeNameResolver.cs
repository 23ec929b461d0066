/*
 * Turns a paper kind into a display name taken from PrintingResources, and falls back to plain
 * text when the kind has no entry. A static dictionary is filled once, when the class is first
 * used, and both public overloads only read it. The enum overload looks the kind up directly. The
 * string overload first parses the text into a PaperKind, ignoring case, then does the same
 * lookup. On a failed parse or lookup, each overload returns its own argument's text: the enum's
 * member name in one case, the caller's original string in the other.
 */
using GrapeCity.ActiveReports.AR.Printing;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Encapsulates paper sizes definitions.
    /// </summary>
    public static class PaperSizeNameResolver
    {
        /// <summary>
        /// Lookup table from paper kind to resource text, built by the static field initializer on
        /// first use of the class. A value does not have to share its key's name; for example,
        /// C6Envelope reads PrintingResources.Envelope6 and C65Envelope reads Envelope65. The
        /// collection initializer calls Add for every pair, so a repeated key would throw while the
        /// type initializes and leave the whole class unusable. Any new entry must therefore use a
        /// kind that is not already listed.
        /// </summary>
        private static Dictionary<PaperKind, string> _paperNameMap =
            new Dictionary<PaperKind, string>()
            {
                { PaperKind.Letter, PrintingResources.Letter },
                { PaperKind.LetterSmall, PrintingResources.LetterSmall },
                { PaperKind.Tabloid, PrintingResources.Tabloid },
                { PaperKind.Ledger, PrintingResources.Ledger },
                { PaperKind.Legal, PrintingResources.Legal },
                { PaperKind.Statement, PrintingResources.Statement },
                { PaperKind.Executive, PrintingResources.Executive },
                { PaperKind.A3, PrintingResources.A3 },
                { PaperKind.A4, PrintingResources.A4 },
                { PaperKind.A4Rotated, PrintingResources.A4Rotated },
                { PaperKind.A4Small, PrintingResources.A4Small },
                { PaperKind.A5, PrintingResources.A5 },
                { PaperKind.B4, PrintingResources.B4 },
                { PaperKind.B5, PrintingResources.B5 },
                { PaperKind.Folio, PrintingResources.Folio },
                { PaperKind.Quarto, PrintingResources.Quarto },
                { PaperKind.Standard10x14, PrintingResources.Standard10x14 },
                { PaperKind.Standard11x17, PrintingResources.Standard11x17 },
                { PaperKind.Note, PrintingResources.Note },
                { PaperKind.Number9Envelope, PrintingResources.Number9Envelope },
                { PaperKind.Number10Envelope, PrintingResources.Number10Envelope },
                { PaperKind.Number11Envelope, PrintingResources.Number11Envelope },
                { PaperKind.Number12Envelope, PrintingResources.Number12Envelope },
                { PaperKind.Number14Envelope, PrintingResources.Number14Envelope },
                { PaperKind.CSheet, PrintingResources.CSheet },
                { PaperKind.DSheet, PrintingResources.DSheet },
                { PaperKind.ESheet, PrintingResources.ESheet },
                { PaperKind.DLEnvelope, PrintingResources.DLEnvelope },
                { PaperKind.C5Envelope, PrintingResources.C5Envelope },
                { PaperKind.C3Envelope, PrintingResources.C3Envelope },
                { PaperKind.C4Envelope, PrintingResources.C4Envelope },
                { PaperKind.C6Envelope, PrintingResources.Envelope6 },
                { PaperKind.C65Envelope, PrintingResources.Envelope65 },
                { PaperKind.B4Envelope, PrintingResources.B4Envelope },
                { PaperKind.B5Envelope, PrintingResources.B5Envelope },
                { PaperKind.B6Envelope, PrintingResources.B6Envelope },
                { PaperKind.ItalyEnvelope, PrintingResources.ItalyEnvelope },
                { PaperKind.MonarchEnvelope, PrintingResources.MonarchEnvelope},
                { PaperKind.PersonalEnvelope, PrintingResources.PersonalEnvelope },
                { PaperKind.USStandardFanfold, PrintingResources.USStandardFanfold },
                { PaperKind.GermanStandardFanfold, PrintingResources.GermanStandardFanfold },
                { PaperKind.GermanLegalFanfold, PrintingResources.GermanLegalFanfold },
                { PaperKind.IsoB4, PrintingResources.IsoB4 },
                { PaperKind.JapanesePostcard, PrintingResources.JapanesePostcard },
                { PaperKind.JapanesePostcardRotated, PrintingResources.JapanesePostcardRotated },
                { PaperKind.JapaneseDoublePostcard, PrintingResources.JapaneseDoublePostcard },
                { PaperKind.JapaneseDoublePostcardRotated, PrintingResources.JapaneseDoublePostcardRotated },
                { PaperKind.JapaneseEnvelopeKakuNumber2, PrintingResources.JapaneseEnvelopeKakuNumber2 },
                { PaperKind.JapaneseEnvelopeKakuNumber3, PrintingResources.JapaneseEnvelopeKakuNumber3 },
                { PaperKind.JapaneseEnvelopeChouNumber3, PrintingResources.JapaneseEnvelopeChouNumber3 },
                { PaperKind.JapaneseEnvelopeChouNumber4, PrintingResources.JapaneseEnvelopeChouNumber4 },
                { PaperKind.JapaneseEnvelopeKakuNumber2Rotated, PrintingResources.JapaneseEnvelopeKakuNumber2Rotated },
                { PaperKind.JapaneseEnvelopeKakuNumber3Rotated, PrintingResources.JapaneseEnvelopeKakuNumber3Rotated },
                { PaperKind.JapaneseEnvelopeChouNumber3Rotated, PrintingResources.JapaneseEnvelopeChouNumber3Rotated },
                { PaperKind.JapaneseEnvelopeChouNumber4Rotated, PrintingResources.JapaneseEnvelopeChouNumber4Rotated },
                { PaperKind.JapaneseEnvelopeYouNumber4, PrintingResources.JapaneseEnvelopeYouNumber4 },
                { PaperKind.JapaneseEnvelopeYouNumber4Rotated, PrintingResources.JapaneseEnvelopeYouNumber4Rotated },
                { PaperKind.LetterRotated, PrintingResources.LetterRotated },
                { PaperKind.Prc16K, PrintingResources.Prc16K },
                { PaperKind.Prc32K, PrintingResources.Prc32K },
                { PaperKind.Prc32KBig, PrintingResources.Prc32KBig },
                { PaperKind.PrcEnvelopeNumber1, PrintingResources.PrcEnvelopeNumber1 },
                { PaperKind.PrcEnvelopeNumber2, PrintingResources.PrcEnvelopeNumber2 },
                { PaperKind.PrcEnvelopeNumber3, PrintingResources.PrcEnvelopeNumber3 },
                { PaperKind.PrcEnvelopeNumber4, PrintingResources.PrcEnvelopeNumber4 },
                { PaperKind.PrcEnvelopeNumber5, PrintingResources.PrcEnvelopeNumber5 },
                { PaperKind.PrcEnvelopeNumber6, PrintingResources.PrcEnvelopeNumber6 },
                { PaperKind.PrcEnvelopeNumber7, PrintingResources.PrcEnvelopeNumber7 },
                { PaperKind.PrcEnvelopeNumber8, PrintingResources.PrcEnvelopeNumber8 },
                { PaperKind.PrcEnvelopeNumber9, PrintingResources.PrcEnvelopeNumber9 },
                { PaperKind.PrcEnvelopeNumber10, PrintingResources.PrcEnvelopeNumber10 },
                { PaperKind.PrcEnvelopeNumber1Rotated, PrintingResources.PrcEnvelopeNumber1Rotated },
                { PaperKind.PrcEnvelopeNumber2Rotated, PrintingResources.PrcEnvelopeNumber2Rotated },
                { PaperKind.PrcEnvelopeNumber3Rotated, PrintingResources.PrcEnvelopeNumber3Rotated },
                { PaperKind.PrcEnvelopeNumber4Rotated, PrintingResources.PrcEnvelopeNumber4Rotated },
                { PaperKind.PrcEnvelopeNumber5Rotated, PrintingResources.PrcEnvelopeNumber5Rotated },
                { PaperKind.PrcEnvelopeNumber6Rotated, PrintingResources.PrcEnvelopeNumber6Rotated },
                { PaperKind.PrcEnvelopeNumber7Rotated, PrintingResources.PrcEnvelopeNumber7Rotated },
                { PaperKind.PrcEnvelopeNumber8Rotated, PrintingResources.PrcEnvelopeNumber8Rotated },
                { PaperKind.PrcEnvelopeNumber9Rotated, PrintingResources.PrcEnvelopeNumber9Rotated },
                { PaperKind.PrcEnvelopeNumber10Rotated, PrintingResources.PrcEnvelopeNumber10Rotated },
                { PaperKind.Prc16KRotated, PrintingResources.Prc16KRotated },
                { PaperKind.Prc32KRotated, PrintingResources.Prc32KRotated },
                { PaperKind.Prc32KBigRotated, PrintingResources.Prc32KBigRotated },
                { PaperKind.Standard9x11, PrintingResources.Standard9x11 },
                { PaperKind.Standard10x11, PrintingResources.Standard10x11 },
                { PaperKind.Standard15x11, PrintingResources.Standard15x11 },
                { PaperKind.InviteEnvelope, PrintingResources.InviteEnvelope },
                { PaperKind.LetterExtra, PrintingResources.LetterExtra },
                { PaperKind.LegalExtra, PrintingResources.LegalExtra },
                { PaperKind.TabloidExtra, PrintingResources.TabloidExtra },
                { PaperKind.A4Extra, PrintingResources.A4Extra },
                { PaperKind.LetterTransverse, PrintingResources.LetterTransverse },
                { PaperKind.A4Transverse, PrintingResources.A4Transverse },
                { PaperKind.LetterExtraTransverse, PrintingResources.LetterExtraTransverse },
                { PaperKind.APlus, PrintingResources.APlus },
                { PaperKind.BPlus, PrintingResources.BPlus },
                { PaperKind.LetterPlus, PrintingResources.LetterPlus },
                { PaperKind.A4Plus, PrintingResources.A4Plus },
                { PaperKind.A5Transverse, PrintingResources.A5Transverse },
                { PaperKind.B5Transverse, PrintingResources.B5Transverse },
                { PaperKind.A3Extra, PrintingResources.A3Extra },
                { PaperKind.A3Rotated, PrintingResources.A3Rotated },
                { PaperKind.A5Extra, PrintingResources.A5Extra },
                { PaperKind.B5Extra, PrintingResources.B5Extra },
                { PaperKind.A2, PrintingResources.A2 },
                { PaperKind.A3Transverse, PrintingResources.A3Transverse },
                { PaperKind.A3ExtraTransverse, PrintingResources.A3ExtraTransverse },
                { PaperKind.A6, PrintingResources.A6 },
                { PaperKind.A6Rotated, PrintingResources.A6Rotated },
                { PaperKind.A5Rotated, PrintingResources.A5Rotated },
                { PaperKind.B4JisRotated, PrintingResources.B4JisRotated },
                { PaperKind.B5JisRotated, PrintingResources.B5JisRotated },
                { PaperKind.B6Jis, PrintingResources.B6Jis },
                { PaperKind.B6JisRotated, PrintingResources.B6JisRotated },
                { PaperKind.Standard12x11, PrintingResources.Standard12x11 }
            };

        /// <summary>
        /// Resolves paper name for the specified paper kind.
        /// </summary>
        /// <param name="paperKind">Paper kind for which name is resolved.</param>
        /// <returns>The paper name.</returns>
        public static string ResolvePaperName(PaperKind paperKind)
        {
            // Receives the mapped name when the lookup below succeeds; otherwise it is left
            // unused.
            string retVal;
            // TryGetValue does a single lookup and returns false instead of throwing for a kind
            // that has no entry. This lets unlisted or out-of-range enum values reach the fallback
            // below.
            if (_paperNameMap.TryGetValue(paperKind, out retVal))
            {
                // Returns the resource text stored for this kind when the table was built.
                return retVal;
            }

            // Fallback for kinds missing from the table, so the method never returns an empty
            // result because of a failed lookup. Enum.ToString gives the member name if the value
            // has one. For a value with no named member, such as (PaperKind)9999, it gives the
            // number's text, "9999".
            return paperKind.ToString();
        }

        /// <summary>
        /// Resolves paper name for the specified paper kind.
        /// </summary>
        /// <param name="paperKind">Paper kind for which name is resolved.</param>
        /// <returns>The paper name.</returns>
        public static string ResolvePaperName(string paperKind)
        {
            // Holds the parsed enum value; it is meaningful only when TryParse returns true.
            PaperKind kind;
            // The second argument, true, makes the match ignore case, so "a4", "A4" and "a4" all
            // parse to PaperKind.A4. Enum.TryParse also accepts numeric text: "9" parses to
            // (PaperKind)9 whether or not a member has that value. Null, empty or unrecognised
            // text returns false and skips straight to the fallback.
            if(Enum.TryParse(paperKind, true, out kind))
            {
                // Receives the mapped name when the parsed kind has an entry.
                string retVal;
                // A successful parse can still miss the table, for example numeric text for a
                // value that has no entry. That case also ends at the fallback.
                if (_paperNameMap.TryGetValue(kind, out retVal))
                {
                    // Returns the same resource text the enum overload would give for this kind.
                    // Because of this, "a4" and PaperKind.A4 resolve to one name.
                    return retVal;
                }
            }

            // Returns the caller's text unchanged, not a normalised enum name. For example,
            // "Custom Size" comes back as "Custom Size", and "9" comes back as "9" if kind 9 has
            // no entry. A null argument fails TryParse and then throws NullReferenceException
            // here, so callers must pass a non-null string.
            return paperKind.ToString();
        }
    }
}
