/*
 * Holds the codeword values, limits and symbol table used across the encoder. The latch, shift,
 * pad and header values written into altBinaryData are listed alongside the input markers that are
 * looked for in binaryData. SymbolInfos lists the ECC200 symbol sizes that AllocateCodewords,
 * SelectSymbolSize, GenerateErrorCorrection and the drawing code read through CurrentSymbol.
 */
#pragma warning disable CS1591

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal partial class DataMatrixEncoder
    {
        protected static class EncodingConstants
        {
            /// <summary>
            /// 29 (GS) is treated as FNC1 at the start of a segment. 241 is the input byte that
            /// means FNC1 anywhere.
            /// </summary>
            public const byte FNC1 = 29;
            public const byte FNC1Input = 241;

            /// <summary>
            /// A leading 245 or 246 in binaryData is replaced by Macro05 or Macro06 in
            /// WriteMacroHeader.
            /// </summary>
            public const byte Macro05Input = 245;
            public const byte Macro06Input = 246;

            /// <summary>
            /// First byte of the four-byte header written by WriteStructuredAppendHeader.
            /// </summary>
            public const byte StructuredAppand = 233;
            public const byte FileIdentifierMax = 254;

            /// <summary>
            /// The first pad after the data is written as-is; the following pads are randomised in
            /// PadCodewords.
            /// </summary>
            public const byte ASCIIPad = 129;
            public const byte ASCIIUpperShift = 235;
            public const byte ASCIIFNC1 = 232;

            public const byte Macro05 = 236;
            public const byte Macro06 = 237;

            /// <summary>
            /// Internal markers passed to GetTripletCharValue; they resolve to shift-2 values 30
            /// and 27.
            /// </summary>
            public const byte TripletUppershift = 158;
            public const byte TripletFNC1 = 155;
            public const byte TripletPad = 0;
            public const byte InvalidTripletValue = byte.MaxValue;

            public const byte LatchToC40 = 230;
            public const byte LatchToBase256 = 231;
            public const byte LatchToX12 = 238;
            public const byte LatchToText = 239;
            public const byte LatchToEDIFACT = 240;

            /// <summary>
            /// Ends a C40, Text or X12 run in EncodeCXX. EDIFACT instead ends with the six-bit
            /// value 31.
            /// </summary>
            public const byte TripletUnlatch = 254;
            public const byte EDIFACTUnlatch = 31;
            /// <summary>
            /// Multiplier in GetRandomisedValue. Pads use a range of 253 and Base256 bytes a range
            /// of 255.
            /// </summary>
            public const byte PseudoRandomSeed = 149;
            public const byte PadRandomBase = 253;
            public const byte Base256RandomBase = byte.MaxValue;
            /// <summary>
            /// Base256 runs longer than this need a two-byte length field.
            /// </summary>
            public const byte Base256SmallBlockSize = 249;
            public const byte EDIFACTMask = 63;
            public const byte  Unvisited = byte.MaxValue;

            /// <summary>
            /// Equals 1558 data plus 620 error-correction codewords, the largest symbol in
            /// SymbolInfos.
            /// </summary>
            public const int MaxCodeWrods = 2178;
            /// <summary>
            /// The structured-append header stores 17 minus the structure count in four bits, so at
            /// most 16 structures fit.
            /// </summary>
            public const int MaxStructures = 16;
            /// <summary>
            /// Bound on how far GetTargetMode reads ahead from its starting position.
            /// </summary>
            public const int MaxLookAheadOffset = 50;

            /// <summary>
            /// Indexed by the shift channel. Channels 1-3 give prefix values 0-2; index 0 is never
            /// emitted because GetTripletEncodeValues adds a prefix only for channels above 0.
            /// </summary>
            public static byte[] TripletShifts = new byte[] { byte.MaxValue, 0, 1, 2 };

            /// <summary>
            /// Entries 0-23 are square symbols in ascending capacity, and entries 24-29 are
            /// rectangular symbols in ascending capacity. SelectSymbolSize returns the first entry
            /// that fits, so this order makes it choose the smallest. Non-negative Ecc200SymbolSize
            /// values index this array directly.
            /// </summary>
            internal static SymbolSize[] SymbolInfos = new SymbolSize[30] {
                new SymbolSize(10, 10, 3, 5, 1, 1, 8, 8),
                new SymbolSize(12, 12, 5, 7, 1, 1, 10, 10),
                new SymbolSize(14, 14, 8, 10, 1, 1, 12, 12),
                new SymbolSize(16, 16, 12, 12, 1, 1, 14, 14),
                new SymbolSize(18, 18, 18, 14, 1, 1, 16, 16),
                new SymbolSize(20, 20, 22, 18, 1, 1, 18, 18),
                new SymbolSize(22, 22, 30, 20, 1, 1, 20, 20),
                new SymbolSize(24, 24, 36, 24, 1, 1, 22, 22),
                new SymbolSize(26, 26, 44, 28, 1, 1, 24, 24),
                new SymbolSize(32, 32, 62, 36, 1, 4, 14, 14),
                new SymbolSize(36, 36, 86, 42, 1, 4, 16, 16),
                new SymbolSize(40, 40, 114, 48, 1, 4, 18, 18),
                new SymbolSize(44, 44, 144, 56, 1, 4, 20, 20),
                new SymbolSize(48, 48, 174, 68, 1, 4, 22, 22),
                new SymbolSize(52, 52, 204, 84, 2, 4, 24, 24),
                new SymbolSize(64, 64, 280, 112, 2, 16, 14, 14),
                new SymbolSize(72, 72, 368, 144, 4, 16, 16, 16),
                new SymbolSize(80, 80, 456, 192, 4, 16, 18, 18),
                new SymbolSize(88, 88, 576, 224, 4, 16, 20, 20),
                new SymbolSize(96, 96, 696, 272, 4, 16, 22, 22),
                new SymbolSize(104, 104, 816, 336, 6, 16, 24, 24),
                new SymbolSize(120, 120, 1050, 408, 6, 36, 18, 18),
                new SymbolSize(132, 132, 1304, 496, 8, 36, 20, 20),
                new SymbolSize(144, 144, 1558, 620, 10, 36, 22, 22),
                new SymbolSize(8, 18, 5, 7, 1, 1, 6, 16),
                new SymbolSize(8, 32, 10, 11, 1, 2, 6, 14),
                new SymbolSize(12, 26, 16, 14, 1, 1, 10, 24),
                new SymbolSize(12, 36, 22, 18, 1, 2, 10, 16),
                new SymbolSize(16, 36, 32, 24, 1, 2, 14, 16),
                new SymbolSize(16, 48, 49, 28, 1, 2, 14, 22)
            };
        }
    }
}
