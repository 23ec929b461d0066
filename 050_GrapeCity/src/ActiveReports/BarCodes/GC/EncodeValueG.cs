/*
 * Declares two internal enums for barcode encoding: QR Code symbol versions named by their module
 * grid, and character classes.
 */
namespace GrapeCity.ActiveReports.BarCodes.GC
{
    /// <summary>
    /// Versions run from 1 to 40, and each name gives the side length as 17 plus 4 times the
    /// version: 1 gives 21x21 and 40 gives 177x177.
    /// </summary>
    internal enum QrCodeVersion
    {
        v21x21 = 1,
       v25x25 = 2,
       v29x29 = 3,
       v33x33 = 4,
       v37x37 = 5,
       v41x41 = 6,
       v45x45 = 7,
       v49x49 = 8,
       v53x53 = 9,
       v57x57 = 10,
       v61x61 = 11,
       v65x65 = 12,
       v69x69 = 13,
       v73x73 = 14,
       v77x77 = 15,
       v81x81 = 16,
       v85x85 = 17,
       v89x89 = 18,
       v93x93 = 19,
       v97x97 = 20,
       v101x101 = 21,
       v105x105 = 22,
       v109x109 = 23,
       v113x113 = 24,
       v117x117 = 25,
       v121x121 = 26,
       v125x125 = 27,
       v129x129 = 28,
       v133x133 = 29,
       v137x137 = 30,
       v141x141 = 31,
       v145x145 = 32,
       v149x149 = 33,
       v153x153 = 34,
       v157x157 = 35,
       v161x161 = 36,
       v165x165 = 37,
       v169x169 = 38,
       v173x173 = 39,
       v177x177 = 40,
    }

    internal enum CharType
    {
        OtherChar = 0,
        Control = 1,
        Numeric = 2,
        MathSymbol = 3,
        Symbol = 4,
        Punctuation = 5,
        Space = 6,
        UpperCase = 7,
        LowerCase = 8,
        Katakana = 9,
        Hiragana = 10,
        FarEastPunctation = 11,
        Hangul = 12,
        /// <summary>
        /// Sits on bit 15, above the 0 to 12 range of the other members, so OR-ing it with a class
        /// keeps both readable: FullWidth | Numeric is 32770.
        /// </summary>
        FullWidth = 32768
    }
}
