/*
 * Converts input bytes into the value sets of the Data Matrix ECC200 encodation modes, and defines
 * the record used to plan runs of input. EncodingTables sorts a byte into a CharType. It also
 * gives a byte's X12, EDIFACT or C40/Text value and the shift set that a C40/Text value belongs
 * to. GetTripletEncodeValues combines these into the shift-prefixed value list that EncodeCXX
 * packs three at a time. EncodingSegment describes one run of binaryData in one mode:
 * EncodeSegment and EncodeAuto create these runs, and WriteSegment later emits them. Value lookups
 * report an unencodable byte as byte.MaxValue, while the encode-value builders throw for it
 * instead.
 */
#pragma warning disable CS1591

using System.Collections.Generic;
using GrapeCity.ActiveReports.BarCodes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal partial class DataMatrixEncoder
    {
        /// <summary>
        /// Static lookups shared by the planning code (GetCodeWords, GetTargetMode) and the
        /// emitting code (EncodeAscii, EncodeCXX, EncodeEdifact), so that size estimates and actual
        /// output agree on each byte's value.
        /// </summary>
        private static class EncodingTables
        {
            public const byte ASCIIMax = 127;
            public const byte ExtendedASCIIMin = 128;
            public const byte Space = 32;
            public const byte NumericMin = 48;
            public const byte NumericMax = 57;
            public const byte LowerCasedLetterMin = 97;
            public const byte LowerCasedLetterMax = 122;
            public const byte UpperCasedLetterMin = 65;
            public const byte UpperCasedLetterMax = 90;

            /// <summary>
            /// The order of the tests matters. GS (29) and FNC1 input (241) are checked before the
            /// range tests, so 241 is never reported as ExtendedASCII. Space (32) and punctuation
            /// both fall through to ASCIIOther.
            /// </summary>
            public static CharType GetCharType(byte value)
            {
                if (value == 29)
                {
                    return CharType.GS;
                }
                if (value == 241)
                {
                    return CharType.FNC1;
                }
                if (value > 127)
                {
                    return CharType.ExtendedASCII;
                }
                if (value >= 48 && value <= 57)
                {
                    return CharType.Numeric;
                }
                if (value >= 97 && value <= 122)
                {
                    return CharType.LowerCasedLetter;
                }
                if (value >= 65 && value <= 90)
                {
                    return CharType.UpperCasedLetter;
                }
                return CharType.ASCIIOther;
            }

            /// <summary>
            /// True only for the bytes '0' (48) to '9' (57); the ASCII digit-pair rules rely on
            /// this.
            /// </summary>
            public static bool IsDigit(byte value)
            {
                if (value >= 48)
                {
                    return value <= 57;
                }
                return false;
            }

            /// <summary>
            /// Maps a byte to its X12 value: CR is 0, '*' is 1, '&gt;' is 2, space is 3, '0'-'9'
            /// are 4-13 and 'A'-'Z' are 14-39. For example, '7' (55) gives 11 and 'C' (67) gives
            /// 16. Every other byte gives byte.MaxValue, which GetCodeWords and GetTargetMode treat
            /// as "not encodable in X12".
            /// </summary>
            public static byte GetX12Value(byte value)
            {
                switch (GetCharType(value))
                {
                    case CharType.Numeric:
                        return (byte)(value - 44);
                    case CharType.UpperCasedLetter:
                        return (byte)(value - 51);
                }
                if (value <= 32u)
                {
                    switch (value)
                    {
                        case 13:
                            return 0;
                        case 32:
                            return 3;
                    }
                }
                else
                {
                    if (value == 42)
                    {
                        return 1;
                    }
                    if (value == 62)
                    {
                        return 2;
                    }
                }
                // Reached by lowercase letters, extended bytes and any punctuation other than '*',
                // '>' and space.
                return byte.MaxValue;
            }

            /// <summary>
            /// EDIFACT accepts only bytes 32-94 and keeps their low six bits. For example, 'A' (65)
            /// gives 1, '@' (64) gives 0 and space (32) gives 32. Every other byte gives
            /// byte.MaxValue.
            /// </summary>
            public static byte GetEDIFACTValue(byte value)
            {
                if (value >= 32 && value <= 94)
                {
                    return (byte)(value & 0x3Fu);
                }
                return byte.MaxValue;
            }

            /// <summary>
            /// Gives the value of a byte inside its C40 or Text shift set; GetTripletCharSetChannel
            /// picks that set. X12 delegates to GetX12Value and can return byte.MaxValue. For C40
            /// and Text, only bytes above 127 other than 155 and 158 throw; callers reduce extended
            /// bytes by 128 first.
            /// </summary>
            public static byte GetTripletCharValue(DataMatrixEcc200EncodingMode charSet, byte value)
            {
                if (charSet == DataMatrixEcc200EncodingMode.X12)
                {
                    return GetX12Value(value);
                }
                // Control bytes 0-31 keep their own value in shift set 1.
                if (value < 32)
                {
                    return value;
                }
                if (value == 32)
                {
                    return 3;
                }
                // Punctuation 33-47 maps to 0-14 in shift set 2; for example, '!' gives 0.
                if (value < 48)
                {
                    return (byte)(value - 33);
                }
                // Digits map to 4-13 in the basic set for both C40 and Text.
                if (value < 58)
                {
                    return (byte)(value - 44);
                }
                if (value < 65)
                {
                    return (byte)(value - 43);
                }
                if (value < 91)
                {
                    // Uppercase letters are basic values 14-39 in C40, but shift-3 values 1-26 in
                    // Text. For example, 'A' gives 14 in C40 and 1 in Text.
                    return (byte)((charSet == DataMatrixEcc200EncodingMode.C40) ? (value - 51) : (value - 64));
                }
                // Bytes 91-95 map to 22-26 in shift set 2; for example, '[' (91) gives 22.
                if (value < 96)
                {
                    return (byte)(value - 69);
                }
                if (value == 96)
                {
                    return 0;
                }
                // Lowercase letters mirror the uppercase case: shift-3 values 1-26 in C40 and
                // basic values 14-39 in Text.
                if (value < 123)
                {
                    return (byte)((charSet == DataMatrixEcc200EncodingMode.C40) ? (value - 96) : (value - 83));
                }
                if (value < 128)
                {
                    return (byte)(value - 96);
                }
                // 155 and 158 are the internal markers for FNC1 and Upper Shift. Both land in
                // shift set 2, as 27 and 30.
                if (value == 155 || value == 158)
                {
                    return (byte)(value - 128);
                }
                throw new System.ArgumentOutOfRangeException("value");
            }

            /// <summary>
            /// Returns 0 for the basic set and 1-3 for the three shift sets. EncodeAuto,
            /// GetCodeWords and GetTargetMode use a non-zero result to charge one extra value for
            /// the shift prefix. X12 has no shifts, so every byte is in set 0.
            /// </summary>
            public static byte GetTripletCharSetChannel(DataMatrixEcc200EncodingMode charSet, byte value)
            {
                if (charSet == DataMatrixEcc200EncodingMode.X12)
                {
                    return 0;
                }
                if (value < 32)
                {
                    return 1;
                }
                if (value == 32)
                {
                    return 0;
                }
                if (value < 48)
                {
                    return 2;
                }
                if (value < 58)
                {
                    return 0;
                }
                if (value < 65)
                {
                    return 2;
                }
                if (value < 91)
                {
                    // Uppercase letters need shift 3 in Text but no shift in C40; lowercase
                    // letters are the reverse below.
                    return (byte)((charSet != DataMatrixEcc200EncodingMode.C40) ? 3 : 0);
                }
                if (value < 96)
                {
                    return 2;
                }
                if (value == 96)
                {
                    return 3;
                }
                if (value < 123)
                {
                    return (byte)((charSet != DataMatrixEcc200EncodingMode.C40) ? 0 : 3);
                }
                if (value == 155 || value == 158)
                {
                    return 2;
                }
                // Covers 96-127 other than the cases above and any byte above 127 that is not a
                // marker; all of these go in shift set 3.
                return 3;
            }

            /// <summary>
            /// Used only for the first byte of a C40, Text or X12 segment. There, both GS (29) and
            /// FNC1 input (241) become the FNC1 marker 155. Later bytes go straight to
            /// GetTripletEncodeValues, where only 241 is converted.
            /// </summary>
            public static byte[] GetTripletEncodeFirstValues(DataMatrixEcc200EncodingMode charSet, byte value)
            {
                // X12 has no FNC1 value, so these bytes make the whole barcode value invalid in
                // that mode.
                if (value == 241 || value == 29)
                {
                    if (charSet == DataMatrixEcc200EncodingMode.X12)
                    {
                        throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
                    }
                    value = 155;
                }
                return GetTripletEncodeValues(charSet, value);
            }

            /// <summary>
            /// Builds the complete value list for one input byte: an optional Upper Shift pair, an
            /// optional shift prefix, then the value itself. For example, byte 200 in C40 gives [1,
            /// 30] for Upper Shift, then 72 ('H'), which is a basic value 21, so the result is [1,
            /// 30, 21]. FNC1 gives [1, 27].
            /// </summary>
            public static byte[] GetTripletEncodeValues(DataMatrixEcc200EncodingMode charSet, byte value)
            {
                List<byte> list = new List<byte>();
                // 155 is already the internal FNC1 marker and skips straight to the channel
                // lookup.
                if (value != 155)
                {
                    if (value == 241)
                    {
                        if (charSet == DataMatrixEcc200EncodingMode.X12)
                        {
                            throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
                        }

                        value = 155;
                    }
                    else if (value > 127)
                    {
                        // Only C40 and Text can reach extended bytes, through Upper Shift; X12 and
                        // EDIFACT reject them here.
                        if (charSet != DataMatrixEcc200EncodingMode.C40 && charSet != DataMatrixEcc200EncodingMode.Text)
                        {
                            throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
                        }

                        // TripletShifts[2] is the shift-2 prefix value 1, and 158 resolves to the
                        // Upper Shift value 30. The byte is then reduced by 128 and encoded like
                        // its plain counterpart.
                        list.Add(EncodingConstants.TripletShifts[2]);
                        list.Add(GetTripletCharValue(charSet, 158));
                        value -= 128;
                    }
                }

                // A channel of 0 adds no prefix. Channels 1-3 add prefix values 0-2 taken from
                // TripletShifts.
                byte tripletCharSetChannel = GetTripletCharSetChannel(charSet, value);
                if (tripletCharSetChannel > 0)
                {
                    list.Add(EncodingConstants.TripletShifts[tripletCharSetChannel]);
                }

                list.Add(GetTripletCharValue(charSet, value));
                return list.ToArray();
            }
        }

        /// <summary>
        /// One planned run of binaryData encoded in a single mode. Start and Length index
        /// binaryData.
        /// </summary>
        protected struct EncodingSegment
        {
            public DataMatrixEcc200EncodingMode CharSet;
            public int Start;
            public int Length;
            /// <summary>
            /// Number of mode values for the run, as counted by GetCodeWords: ASCII codewords,
            /// C40/Text/X12 values or EDIFACT values. This is not yet the codeword total.
            /// </summary>
            public int CodeWords;
            /// <summary>
            /// Codeword total including latch and unlatch, as returned by GetEncodingLength.
            /// </summary>
            public int EncodingLength;

            public EncodingSegment(DataMatrixEcc200EncodingMode charSet, int start, int length)
            {
                CharSet = charSet;
                Start = start;
                Length = length;
                CodeWords = 0;
                EncodingLength = 0;
            }

            public EncodingSegment(DataMatrixEcc200EncodingMode charSet, int start, int length, int codeWords, int encodingLength)
            {
                CharSet = charSet;
                Start = start;
                Length = length;
                CodeWords = codeWords;
                EncodingLength = encodingLength;
            }
        }

        /// <summary>
        /// Classification that GetCharType returns and EncodeAscii switches on.
        /// </summary>
        private enum CharType
        {
            Space,
            Numeric,
            UpperCasedLetter,
            LowerCasedLetter,
            ASCIIOther,
            ExtendedASCII,
            FNC1,
            GS
        }
    }
}
