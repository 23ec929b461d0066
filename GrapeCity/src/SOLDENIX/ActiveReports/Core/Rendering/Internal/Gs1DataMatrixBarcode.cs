/*
 * Builds GS1 Data Matrix codewords. The input text is first split into GS1 element strings by
 * matching Application Identifier patterns. The encoded bytes are then divided into one symbol, or
 * up to 16 Structured Append symbols, and only the structure at StructureNumber is written out.
 * AllocateCodewords runs the steps in a fixed order: base allocation, capacity checks, symbol
 * choice, segment encoding, header, padding and error correction. The pattern array is built once
 * under a lock and shared by every instance.
 */
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class Gs1DataMatrixBarcode : DataMatrixEncoder
    {

        /// <summary>
        /// Group Separator character: line feeds in the input become this value, and it ends a
        /// variable-length element in the AI patterns.
        /// </summary>
        internal const char FNC1 = '\u001D';
        private static readonly object _mutex = new object();
        /// <summary>
        /// Each entry holds an AI and a "min,max" length that becomes a regex quantifier, so AI
        /// 8200 takes 1 to 70 data characters.
        /// </summary>
        private static readonly string[][] GS1QRSpecificVarSizeAi = new string[][] { new[] { "8200", "1,70" } };

        /// <summary>
        /// Volatile so the unlocked first read in AiRegexps sees an array that another thread has
        /// fully built.
        /// </summary>
        private static volatile System.Text.RegularExpressions.Regex[] _aiRegexps;

        protected override void AllocateCodewords()
        {
            base.AllocateCodewords();

            // Hard limit checked before any encoding: 3116 bytes for one symbol, or 3116 * 16 =
            // 49856 with Structured Append.
            if (binaryData.Length > 3116 * (StructuredAppend ? 16 : 1))
            {
                throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
            }
            int tempPos = 0;
            int fnc1Count = 0;
            int datacwsInStructureStart = 0;
            int parity = 0;
            // A non-negative size picks a fixed table entry and RectangularAuto starts from the
            // last entry; other negative values keep CurrentSymbol until SelectSymbolSize runs
            // after encoding.
            if (Ecc200SymbolSize >= 0)
            {
                CurrentSymbol = EncodingConstants.SymbolInfos[(int)Ecc200SymbolSize];
            }
            else
            {
                if (Ecc200SymbolSize == DataMatrixEcc200SymbolSize.RectangularAuto)
                {
                    CurrentSymbol = EncodingConstants.SymbolInfos[EncodingConstants.SymbolInfos.Length - 1];
                }
            }
            if (!StructuredAppend)
            {
                // The macro header advances both the read position in binaryData and the count of
                // codewords already written, and that count is then charged against capacity.
                WriteMacroHeader(ref fnc1Count, ref tempPos);
            }
            int availableSpace = CurrentSymbol.SymbolDataCapacity;
            if (StructuredAppend)
            {
                // Four codewords are reserved for the header that WriteStructuredAppendHeader
                // writes later.
                availableSpace -= 4;
                datacwsInStructureStart = 4;
            }
            else
            {
                availableSpace -= fnc1Count;
                datacwsInStructureStart = fnc1Count;
            }


            if (!CanEncodeAllValues(tempPos))
            {
                throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
            }

            EncodingSegment[] selectedSegments = null;
            int structureCount = 0;
            // Every structure is encoded so that tempPos moves past all the data, but only the
            // pass at StructureNumber keeps its segments; parity XORs the first byte of each
            // structure.
            while (structureCount < (StructuredAppend ? 16 : 1) && tempPos < binaryData.Length)
            {
                parity ^= binaryData[tempPos];
                int currAvailableSpace = availableSpace;
                if (StructuredAppend && structureCount == 0)
                {
                    currAvailableSpace--; // FNC1 after structure number
                }
                int segmentLength;
                int bytesInSegment;
                EncodingSegment[] arr = EncodeSegment(tempPos, currAvailableSpace, out bytesInSegment, out segmentLength);
                tempPos += segmentLength;
                if (structureCount == StructureNumber)
                {
                    // The first structure gets codeword 232, the Data Matrix FNC1, in front of
                    // altBinaryData, which marks the symbol as GS1; both counters grow by one to
                    // include it.
                    if (structureCount == 0)
                    {
                        byte[] prefixed = new byte[altBinaryData.Length + 1];
                        prefixed[0] = 232; // FNC1
                        Array.Copy(altBinaryData, 0, prefixed, 1, altBinaryData.Length);
                        altBinaryData = prefixed;
                        fnc1Count++;
                        datacwsInStructureStart++;
                    }
                    selectedSegments = arr;
                    datacwsInStructureStart += bytesInSegment;
                }
                structureCount++;
            }

            // Data still left after 16 structures, or after one without Structured Append, does
            // not fit.
            if (tempPos < binaryData.Length)
            {
                throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
            }

            // Auto sizes are resolved from the codeword count of the selected structure.
            if (Ecc200SymbolSize < 0)
            {
                CurrentSymbol = SelectSymbolSize(Ecc200SymbolSize, datacwsInStructureStart);
            }

            if (StructuredAppend)
            {
                // The parity passed is the XOR of each structure's first byte and the final data
                // byte.
                WriteStructuredAppendHeader(ref fnc1Count, structureCount, (byte)(parity ^ binaryData[binaryData.Length - 1]));
            }

            for (int i = 0; i < selectedSegments.Length; i++)
            {
                WriteSegment(selectedSegments[i], ref fnc1Count);
            }

            // Unused capacity is padded before error correction is generated.
            if (fnc1Count < CurrentSymbol.SymbolDataCapacity)
            {
                PadCodewords(fnc1Count);
            }
            GenerateErrorCorrection();
        }

        protected override string NormalizeValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return NormalizeGs1Value(Value);
        }

        private static string NormalizeGs1Value(string text)
        {
            var value = new StringBuilder();
            // CR is dropped and LF is treated as the separator between elements; elements are then
            // taken from the front until nothing is left.
            string buffer = text.Replace("\r", "").Replace('\n', '\x1d');
            while (buffer != string.Empty)
            {
                string s;
                buffer = ExtractNextElement(buffer, out s);
                value.Append(s);
            }
            return value.ToString();
        }

        private static string ExtractNextElement(string text, out string element)
        {
            element = null;
            // Patterns are tried in order and the first match wins; FieldSplitter's patterns come
            // before the AI 8200 ones, and text that matches none throws BadValue.
            foreach (var r in AiRegexps)
            {
                var m = r.Match(text);
                if (m.Success)
                {
                    string aiCode = m.Groups[1].Value;
                    string part1 = string.Empty;
                    string part2 = string.Empty;
                    // Patterns with more than four groups hold the data in groups 3 and 4 and the
                    // remainder in group 5. The AI 8200 patterns use group 2 for the data and
                    // group 3 for the remainder, which reads as empty in the end-of-text form.
                    if (m.Groups.Count > 4)
                    {
                        part1 = m.Groups[3].Value + m.Groups[4].Value;
                        part2 = m.Groups[5].Value;
                    }
                    else
                    {
                        part1 = m.Groups[2].Value;
                        part2 = m.Groups[3].Value;
                    }

                    // Separators are trimmed from both ends of the remainder so that the next call
                    // starts at an AI; an empty remainder ends the loop.
                    text = part2.Trim(new char[] { '\x1d' });
                    element = aiCode + part1;

                    return text;
                }
            }

            throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
        }

        private static IEnumerable<string> GetSpecificAiPatterns()
        {
            foreach (string[] ai in GS1QRSpecificVarSizeAi)
            {
                // Matches AI 8200, optionally in parentheses, then 1 to 70 allowed characters and
                // a group separator, and captures the rest; the second form needs the data to run
                // to the end of the text.
                yield return string.Format("^\\(?({0}{{1}})\\)?({2}{{{1}}}{3})(.{{0,}})$", ai[0], ai[1], "[!-\"%-/0-9:-?A-Z_a-z]", FNC1);
                yield return string.Format("^\\(?({0}{{1}})\\)?({2}{{{1}}})$", ai[0], ai[1], "[!-\"%-/0-9:-?A-Z_a-z]");
            }
        }

        private static System.Text.RegularExpressions.Regex[] AiRegexps
        {
            get
            {
                if (_aiRegexps != null)
                {
                    return _aiRegexps;
                }

                // Checked again inside the lock so that only one thread builds the compiled,
                // culture-invariant regexes.
                lock (_mutex)
                {
                    if (_aiRegexps != null)
                    {
                        return _aiRegexps;
                    }
                    _aiRegexps = FieldSplitter.aosm('\x1d').Concat(GetSpecificAiPatterns()).Select(pattern => new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.CultureInvariant)).ToArray();
                }

                return _aiRegexps;
            }
        }

        public override bool HasFnc1Support
        {
            get
            {
                return true;
            }
        }
       }
}
