/*
 * Maps paper kinds to display names for the printing layer. A single static table pairs each
 * listed PaperKind member with a text from PrintingResources. Two lookups read that table: one
 * takes the enum value directly, and the other first parses a name string into the enum. Both fall
 * back to plain text instead of failing when no entry matches, so callers always get some string
 * back. The table is filled once and is only read afterwards, so no call order is needed beyond
 * the type's own static initialization.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Printing
{
    /// <summary>
    /// Holds no instance state; every member is static and reads the shared table below.
    /// </summary>
    public static class PaperSizeNameResolver
    {
        /// <summary>
        /// Filled when the type is initialized, so each PrintingResources property is read once and
        /// the string it returned then is what every later lookup sees. If a resource property
        /// would later return a different text, this table does not pick it up. The collection
        /// initializer calls Add for each pair, so listing the same PaperKind twice throws while
        /// the type initializes, and every later use of the class then fails. Keys and resource
        /// names mostly match, but C6Envelope reads Envelope6 and C65Envelope reads Envelope65. A
        /// kind left out of this list is not an error: the resolvers return its enum text instead.
        /// </summary>
        private static Dictionary<PaperKind, string> _paperNameMap = new Dictionary<PaperKind, string>()
        {
                { PaperKind.Letter, AR.Printing.PrintingResources.Letter},
                { PaperKind.LetterSmall, AR.Printing.PrintingResources.LetterSmall},
                { PaperKind.Tabloid, AR.Printing.PrintingResources.Tabloid},
                { PaperKind.Ledger, AR.Printing.PrintingResources.Ledger},
                { PaperKind.Legal, AR.Printing.PrintingResources.Legal},
                { PaperKind.Statement, AR.Printing.PrintingResources.Statement},
                { PaperKind.Executive, AR.Printing.PrintingResources.Executive},
                { PaperKind.A3, AR.Printing.PrintingResources.A3},
                { PaperKind.A4, AR.Printing.PrintingResources.A4},
                { PaperKind.A4Rotated, AR.Printing.PrintingResources.A4Rotated},
                { PaperKind.A4Small, AR.Printing.PrintingResources.A4Small},
                { PaperKind.A5, AR.Printing.PrintingResources.A5},
                { PaperKind.B4, AR.Printing.PrintingResources.B4},
                { PaperKind.B5, AR.Printing.PrintingResources.B5},
                { PaperKind.Folio, AR.Printing.PrintingResources.Folio},
                { PaperKind.Quarto, AR.Printing.PrintingResources.Quarto},
                { PaperKind.Standard10x14, AR.Printing.PrintingResources.Standard10x14},
                { PaperKind.Standard11x17, AR.Printing.PrintingResources.Standard11x17},
                { PaperKind.Note, AR.Printing.PrintingResources.Note},
                { PaperKind.Number9Envelope, AR.Printing.PrintingResources.Number9Envelope},
                { PaperKind.Number10Envelope, AR.Printing.PrintingResources.Number10Envelope},
                { PaperKind.Number11Envelope, AR.Printing.PrintingResources.Number11Envelope},
                { PaperKind.Number12Envelope, AR.Printing.PrintingResources.Number12Envelope},
                { PaperKind.Number14Envelope, AR.Printing.PrintingResources.Number14Envelope},
                { PaperKind.CSheet, AR.Printing.PrintingResources.CSheet},
                { PaperKind.DSheet, AR.Printing.PrintingResources.DSheet},
                { PaperKind.ESheet, AR.Printing.PrintingResources.ESheet},
                { PaperKind.DLEnvelope, AR.Printing.PrintingResources.DLEnvelope},
                { PaperKind.C5Envelope, AR.Printing.PrintingResources.C5Envelope},
                { PaperKind.C3Envelope, AR.Printing.PrintingResources.C3Envelope},
                { PaperKind.C4Envelope, AR.Printing.PrintingResources.C4Envelope},
                { PaperKind.C6Envelope, AR.Printing.PrintingResources.Envelope6},
                { PaperKind.C65Envelope, AR.Printing.PrintingResources.Envelope65},
                { PaperKind.B4Envelope, AR.Printing.PrintingResources.B4Envelope},
                { PaperKind.B5Envelope, AR.Printing.PrintingResources.B5Envelope},
                { PaperKind.B6Envelope, AR.Printing.PrintingResources.B6Envelope},
                { PaperKind.ItalyEnvelope, AR.Printing.PrintingResources.ItalyEnvelope},
                { PaperKind.MonarchEnvelope, AR.Printing.PrintingResources.MonarchEnvelope},
                { PaperKind.PersonalEnvelope, AR.Printing.PrintingResources.PersonalEnvelope},
                { PaperKind.USStandardFanfold, AR.Printing.PrintingResources.USStandardFanfold},
                { PaperKind.GermanStandardFanfold, AR.Printing.PrintingResources.GermanStandardFanfold},
                { PaperKind.GermanLegalFanfold, AR.Printing.PrintingResources.GermanLegalFanfold},
                { PaperKind.IsoB4, AR.Printing.PrintingResources.IsoB4},
                { PaperKind.JapanesePostcard, AR.Printing.PrintingResources.JapanesePostcard},
                { PaperKind.JapanesePostcardRotated, AR.Printing.PrintingResources.JapanesePostcardRotated},
                { PaperKind.JapaneseDoublePostcard, AR.Printing.PrintingResources.JapaneseDoublePostcard},
                { PaperKind.JapaneseDoublePostcardRotated, AR.Printing.PrintingResources.JapaneseDoublePostcardRotated},
                { PaperKind.JapaneseEnvelopeKakuNumber2, AR.Printing.PrintingResources.JapaneseEnvelopeKakuNumber2},
                { PaperKind.JapaneseEnvelopeKakuNumber3, AR.Printing.PrintingResources.JapaneseEnvelopeKakuNumber3},
                { PaperKind.JapaneseEnvelopeChouNumber3, AR.Printing.PrintingResources.JapaneseEnvelopeChouNumber3},
                { PaperKind.JapaneseEnvelopeChouNumber4, AR.Printing.PrintingResources.JapaneseEnvelopeChouNumber4},
                { PaperKind.JapaneseEnvelopeKakuNumber2Rotated, AR.Printing.PrintingResources.JapaneseEnvelopeKakuNumber2Rotated},
                { PaperKind.JapaneseEnvelopeKakuNumber3Rotated, AR.Printing.PrintingResources.JapaneseEnvelopeKakuNumber3Rotated},
                { PaperKind.JapaneseEnvelopeChouNumber3Rotated, AR.Printing.PrintingResources.JapaneseEnvelopeChouNumber3Rotated},
                { PaperKind.JapaneseEnvelopeChouNumber4Rotated, AR.Printing.PrintingResources.JapaneseEnvelopeChouNumber4Rotated},
                { PaperKind.JapaneseEnvelopeYouNumber4, AR.Printing.PrintingResources.JapaneseEnvelopeYouNumber4},
                { PaperKind.JapaneseEnvelopeYouNumber4Rotated, AR.Printing.PrintingResources.JapaneseEnvelopeYouNumber4Rotated},
                { PaperKind.LetterRotated, AR.Printing.PrintingResources.LetterRotated},
                { PaperKind.Prc16K, AR.Printing.PrintingResources.Prc16K},
                { PaperKind.Prc32K, AR.Printing.PrintingResources.Prc32K},
                { PaperKind.Prc32KBig, AR.Printing.PrintingResources.Prc32KBig},
                { PaperKind.PrcEnvelopeNumber1, AR.Printing.PrintingResources.PrcEnvelopeNumber1},
                { PaperKind.PrcEnvelopeNumber2, AR.Printing.PrintingResources.PrcEnvelopeNumber2},
                { PaperKind.PrcEnvelopeNumber3, AR.Printing.PrintingResources.PrcEnvelopeNumber3},
                { PaperKind.PrcEnvelopeNumber4, AR.Printing.PrintingResources.PrcEnvelopeNumber4},
                { PaperKind.PrcEnvelopeNumber5, AR.Printing.PrintingResources.PrcEnvelopeNumber5},
                { PaperKind.PrcEnvelopeNumber6, AR.Printing.PrintingResources.PrcEnvelopeNumber6},
                { PaperKind.PrcEnvelopeNumber7, AR.Printing.PrintingResources.PrcEnvelopeNumber7},
                { PaperKind.PrcEnvelopeNumber8, AR.Printing.PrintingResources.PrcEnvelopeNumber8},
                { PaperKind.PrcEnvelopeNumber9, AR.Printing.PrintingResources.PrcEnvelopeNumber9},
                { PaperKind.PrcEnvelopeNumber10, AR.Printing.PrintingResources.PrcEnvelopeNumber10},
                { PaperKind.PrcEnvelopeNumber1Rotated, AR.Printing.PrintingResources.PrcEnvelopeNumber1Rotated},
                { PaperKind.PrcEnvelopeNumber2Rotated, AR.Printing.PrintingResources.PrcEnvelopeNumber2Rotated},
                { PaperKind.PrcEnvelopeNumber3Rotated, AR.Printing.PrintingResources.PrcEnvelopeNumber3Rotated},
                { PaperKind.PrcEnvelopeNumber4Rotated, AR.Printing.PrintingResources.PrcEnvelopeNumber4Rotated},
                { PaperKind.PrcEnvelopeNumber5Rotated, AR.Printing.PrintingResources.PrcEnvelopeNumber5Rotated},
                { PaperKind.PrcEnvelopeNumber6Rotated, AR.Printing.PrintingResources.PrcEnvelopeNumber6Rotated},
                { PaperKind.PrcEnvelopeNumber7Rotated, AR.Printing.PrintingResources.PrcEnvelopeNumber7Rotated},
                { PaperKind.PrcEnvelopeNumber8Rotated, AR.Printing.PrintingResources.PrcEnvelopeNumber8Rotated},
                { PaperKind.PrcEnvelopeNumber9Rotated, AR.Printing.PrintingResources.PrcEnvelopeNumber9Rotated},
                { PaperKind.PrcEnvelopeNumber10Rotated, AR.Printing.PrintingResources.PrcEnvelopeNumber10Rotated},
                { PaperKind.Prc16KRotated, AR.Printing.PrintingResources.Prc16KRotated},
                { PaperKind.Prc32KRotated, AR.Printing.PrintingResources.Prc32KRotated},
                { PaperKind.Prc32KBigRotated, AR.Printing.PrintingResources.Prc32KBigRotated},
                { PaperKind.Standard9x11, AR.Printing.PrintingResources.Standard9x11},
                { PaperKind.Standard10x11, AR.Printing.PrintingResources.Standard10x11},
                { PaperKind.Standard15x11, AR.Printing.PrintingResources.Standard15x11},
                { PaperKind.InviteEnvelope, AR.Printing.PrintingResources.InviteEnvelope},
                { PaperKind.LetterExtra, AR.Printing.PrintingResources.LetterExtra},
                { PaperKind.LegalExtra, AR.Printing.PrintingResources.LegalExtra},
                { PaperKind.TabloidExtra, AR.Printing.PrintingResources.TabloidExtra},
                { PaperKind.A4Extra, AR.Printing.PrintingResources.A4Extra},
                { PaperKind.LetterTransverse, AR.Printing.PrintingResources.LetterTransverse},
                { PaperKind.A4Transverse, AR.Printing.PrintingResources.A4Transverse},
                { PaperKind.LetterExtraTransverse, AR.Printing.PrintingResources.LetterExtraTransverse},
                { PaperKind.APlus, AR.Printing.PrintingResources.APlus},
                { PaperKind.BPlus, AR.Printing.PrintingResources.BPlus},
                { PaperKind.LetterPlus, AR.Printing.PrintingResources.LetterPlus},
                { PaperKind.A4Plus, AR.Printing.PrintingResources.A4Plus},
                { PaperKind.A5Transverse, AR.Printing.PrintingResources.A5Transverse},
                { PaperKind.B5Transverse, AR.Printing.PrintingResources.B5Transverse},
                { PaperKind.A3Extra, AR.Printing.PrintingResources.A3Extra},
                { PaperKind.A3Rotated, AR.Printing.PrintingResources.A3Rotated},
                { PaperKind.A5Extra, AR.Printing.PrintingResources.A5Extra},
                { PaperKind.B5Extra, AR.Printing.PrintingResources.B5Extra},
                { PaperKind.A2, AR.Printing.PrintingResources.A2},
                { PaperKind.A3Transverse, AR.Printing.PrintingResources.A3Transverse},
                { PaperKind.A3ExtraTransverse, AR.Printing.PrintingResources.A3ExtraTransverse},
                { PaperKind.A6, AR.Printing.PrintingResources.A6},
                { PaperKind.A6Rotated, AR.Printing.PrintingResources.A6Rotated},
                { PaperKind.A5Rotated, AR.Printing.PrintingResources.A5Rotated},
                { PaperKind.B4JisRotated, AR.Printing.PrintingResources.B4JisRotated},
                { PaperKind.B5JisRotated, AR.Printing.PrintingResources.B5JisRotated},
                { PaperKind.B6Jis, AR.Printing.PrintingResources.B6Jis},
                { PaperKind.B6JisRotated, AR.Printing.PrintingResources.B6JisRotated},
                { PaperKind.Standard12x11, AR.Printing.PrintingResources.Standard12x11}
        };

        /// <summary>
        /// Returns the table's resource text for a listed kind. For any other value it returns the
        /// enum's own ToString text. For example, A4 gives the A4 resource string, while a member
        /// with no entry gives its member name unchanged.
        /// </summary>
        public static string ResolvePaperName(PaperKind paperKind)
        {
            // Receives the table entry when one exists. It is read only on the success branch, so
            // its default value after a miss is never returned.
            string value;
            // A single hashed lookup picks the branch, so no exception path is involved. The table
            // is never written after initialization, and Dictionary supports any number of
            // concurrent readers when there are no writes, so parallel calls can share it.
            return _paperNameMap.TryGetValue(paperKind, out value) ? value : paperKind.ToString();
        }

        /// <summary>
        /// Resolves a paper kind given as text, for example a name stored in a report definition.
        /// Parsing ignores case, so "a4", "A4" and "LETTER" resolve the same way as the enum
        /// members. The result is the resource text, not the caller's spelling. Text that does not
        /// name a listed kind comes back as it was passed in.
        /// </summary>
        public static string ResolvePaperName(string paperKind)
        {
            // Set by Enum.TryParse. Besides member names, that parser also accepts numeric text,
            // so a string holding a member's underlying number resolves like the name would.
            PaperKind pkValue;
            // Assigned only when both the parse and the table lookup succeed. The && operator
            // short-circuits, so the lookup never runs with an unparsed value.
            string value;
            // Two steps decide the result, and both must succeed to return the resource text.
            // First Enum.TryParse turns the text into a PaperKind. Then that value is looked up in
            // the table. Calling ToString on a string returns the same text, so every miss echoes
            // the input. A made-up name such as "Custom Size" returns "Custom Size". An empty
            // string fails to parse and returns the empty string. A name that parses but has no
            // table entry is returned in the caller's own spelling, not in the enum's spelling.
            // This differs from the PaperKind overload, which returns the member name in that
            // case.
            return Enum.TryParse(paperKind, true, out pkValue) && _paperNameMap.TryGetValue(pkValue, out value) ? value : paperKind.ToString();
        }
    }
}
