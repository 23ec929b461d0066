/*
 * Builds a Data Matrix ECC200 symbol from binaryData and draws it. AllocateCodewords drives
 * encoding. It picks a working symbol, writes an optional macro or structured-append header, and
 * plans segments with EncodeSegment: fixed modes through GetMaxTripletBytes, Auto through
 * EncodeAuto and GetTargetMode. It then settles the final SymbolSize, emits the segments into
 * altBinaryData with WriteSegment, pads, and appends interleaved Reed-Solomon codewords. InitImage
 * maps the bits of those codewords into ModuleMap with PlaceModules. CalculateAutoModuleSize,
 * MeasureContentSize and DrawContent turn the map into region borders and dark modules. Every
 * stage reads CurrentSymbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.BarCodes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal partial class DataMatrixEncoder : DataMatrixBase
    {
        #region Bitmap Creator

        /// <summary>
        /// Size parameters of one symbol. Rows and columns include the region borders; data
        /// capacity and ECC length are in codewords, split over InterleavedBlocks Reed-Solomon
        /// blocks. The interior holds Regions data regions of RegionRows by RegionColumns modules.
        /// For example, 32x32 holds 62 data and 36 ECC codewords in one block, laid out as four
        /// 14x14 regions.
        /// </summary>
        internal struct SymbolSize
        {
            public int SymbolRows;
            public int SymbolColumns;
            public int SymbolDataCapacity;
            public int ECCLength;
            public int InterleavedBlocks;
            public int Regions;
            public int RegionRows;
            public int RegionColumns;

            public SymbolSize(int symbolRows, int symbolColumns,
                int symbolDataCapacity, int eccLength, int interleavedBlocks,
                int regions, int regionRows, int regionColumns)
            {
                this.SymbolRows = symbolRows;
                this.SymbolColumns = symbolColumns;
                this.SymbolDataCapacity = symbolDataCapacity;
                this.ECCLength = eccLength;
                this.InterleavedBlocks = interleavedBlocks;
                this.Regions = regions;
                this.RegionRows = regionRows;
                this.RegionColumns = regionColumns;
            }
        }

        /// <summary>
        /// Starts as the largest square symbol so that planning has the most room.
        /// AllocateCodewords replaces it once the final size is known.
        /// </summary>
        protected SymbolSize CurrentSymbol = new SymbolSize(144, 144, 1558, 620, 10, 36, 22, 22);
        /// <summary>
        /// Mapping matrix without region borders. Null means not yet placed by PlaceModules, true
        /// means dark and false means light.
        /// </summary>
        protected bool?[,] ModuleMap;

        #endregion

        #region Properties

        public override int MaxCodeWords => EncodingConstants.MaxCodeWrods;

        #endregion

        #region Members

        /// <summary>
        /// Encodes binaryData into altBinaryData for the chosen symbol. It produces the data
        /// codewords first, then the pads, then the error-correction codewords. With
        /// StructuredAppend, every structure is planned but only the one numbered StructureNumber
        /// is written.
        /// </summary>
        protected override void AllocateCodewords()
        {
            base.AllocateCodewords();
            // Input above 3116 bytes per symbol, or 16 times that with structured append, is
            // rejected before any planning.
            if (binaryData.Length > 3116 * (StructuredAppend ? EncodingConstants.MaxStructures : 1))
            {
                throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
            }
            // index walks binaryData, numSequence counts codewords written to altBinaryData, and
            // numSequence2 is the planned total used for sizing. num accumulates the XOR checksum.
            int index = 0;
            int numSequence = 0;
            int numSequence2 = 0;
            int structureCount = 0;
            int num = 0;
            // RectangularAuto plans against the last entry, 16x48 with 49 codewords. Other
            // negative sizes keep CurrentSymbol unchanged while planning.
            if ((int)Ecc200SymbolSize >= 0)
            {
                CurrentSymbol = EncodingConstants.SymbolInfos[(int)Ecc200SymbolSize];
            }
            else if (Ecc200SymbolSize == DataMatrixEcc200SymbolSize.RectangularAuto)
            {
                CurrentSymbol = EncodingConstants.SymbolInfos[EncodingConstants.SymbolInfos.Length - 1];
            }
            // The macro header and structured append are exclusive; with structured append, a
            // leading 245 or 246 is encoded as ordinary data.
            if (!StructuredAppend)
            {
                WriteMacroHeader(ref numSequence, ref index);
            }
            int symbolDataCapacity = CurrentSymbol.SymbolDataCapacity;
            // The structured-append header always takes four codewords, so the data budget shrinks
            // by four. For example, 62 becomes 58 in a 32x32 symbol.
            if (StructuredAppend)
            {
                symbolDataCapacity -= 4;
                numSequence2 = 4;
            }
            else
            {
                symbolDataCapacity -= numSequence;
                numSequence2 = numSequence;
            }
            if (!CanEncodeAllValues(index))
            {
                throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
            }
            EncodingSegment[] array = null;
            // Each pass plans the next structure from index within the budget and advances index
            // by the bytes consumed. The segments and length of structure StructureNumber are
            // kept. For example, with StructureNumber 1 and data needing three structures, passes
            // 0 and 2 only move index.
            while (structureCount < (StructuredAppend ? EncodingConstants.MaxStructures : 1) && index < binaryData.Length)
            {
                // Folds the first byte of each structure into the checksum.
                num ^= binaryData[index];
                EncodingSegment[] segments = EncodeSegment(index, symbolDataCapacity, out var codeWordLength, out var i);
                index += i;
                if (structureCount == StructureNumber)
                {
                    array = segments;
                    numSequence2 += codeWordLength;
                }
                structureCount++;
            }
            // Data still left after the structure limit does not fit, even in the working symbol.
            if (index < binaryData.Length)
            {
                throw new BarCodeException(BarCodeException.ErrorCodes.TooBigValue);
            }
            // Auto sizes take the smallest symbol whose capacity holds numSequence2, which is the
            // header plus the kept structure's codewords.
            if ((int)Ecc200SymbolSize < 0)
            {
                DataMatrixEcc200SymbolSize? ecc200SymbolSize = Ecc200SymbolSize;
                CurrentSymbol = SelectSymbolSize(ecc200SymbolSize, numSequence2);
            }
            if (StructuredAppend)
            {
                // The last data byte is folded in here, so the checksum is the XOR of every
                // structure's first byte and the final byte.
                WriteStructuredAppendHeader(ref numSequence, structureCount, (byte)(num ^ binaryData[binaryData.Length - 1]));
            }
            foreach (EncodingSegment item in array)
            {
                WriteSegment(item, ref numSequence);
            }
            // Any space left after the data is filled with pad codewords before error correction
            // is computed over the full capacity.
            if (numSequence < CurrentSymbol.SymbolDataCapacity)
            {
                PadCodewords(numSequence);
            }
            GenerateErrorCorrection();
        }

        /// <summary>
        /// Only the first byte of binaryData is examined. Macro input 245 becomes codeword 236, 246
        /// becomes 237, and index moves past it so the marker is not encoded as data.
        /// </summary>
        protected void WriteMacroHeader(ref int count, ref int index)
        {
            byte b = binaryData[0];
            if (b == 245 || b == 246)
            {
                altBinaryData[count++] = ((b == 245) ? ((byte)236) : ((byte)237));
                index++;
            }
        }

        /// <summary>
        /// Checks only the X12 and EDIFACT modes. Each byte from index is looked up through
        /// GetTripletCharValue, and any byte.MaxValue result returns false. For example, a
        /// lowercase letter in X12 fails. Other modes always pass here.
        /// </summary>
        protected bool CanEncodeAllValues(int index)
        {
            if (Ecc200EncodingMode == DataMatrixEcc200EncodingMode.X12 || Ecc200EncodingMode == DataMatrixEcc200EncodingMode.EDIFACT)
            {
                for (int i = index; i < binaryData.Length; i++)
                {
                    if (EncodingTables.GetTripletCharValue(Ecc200EncodingMode, binaryData[i]) == byte.MaxValue)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the four header codewords: 233, then the structure position in the high nibble
        /// with 17 minus the count in the low nibble, then the two file-identifier bytes. For
        /// example, structure 0 of 3 gives a second codeword of 14.
        /// </summary>
        protected void WriteStructuredAppendHeader(ref int index, int structureCount, byte checkSum)
        {
            altBinaryData[index++] = 233;
            altBinaryData[index++] = (byte)((StructureNumber << 4) | ((16 - structureCount) + 1));
            ushort num = CalculateFileIdentifier(structureCount, checkSum);
            altBinaryData[index++] = (byte)(num >> 8);
            altBinaryData[index++] = (byte)num;
        }

        /// <summary>
        /// The high byte derives from the checksum and the low byte from FileIdentifier; when
        /// FileIdentifier is 0, the data length is used instead. Each derived byte falls in 1-254.
        /// For example, checksum 300 and length 10 give 47 and 11, which is 0x2F0B.
        /// </summary>
        private ushort CalculateFileIdentifier(int totalStructures, int checkSum)
        {
            byte b = (byte)(checkSum % 254 + 1);
            byte b2 = ((FileIdentifier == 0) ? ((byte)(binaryData.Length % 254 + 1)) : FileIdentifier);
            return (ushort)((b << 8) | b2);
        }

        /// <summary>
        /// A non-negative preference indexes SymbolInfos directly. Null becomes -2 and scans every
        /// entry from the smallest square. Any other negative value scans only entries 24-29, the
        /// rectangular sizes. Throws when nothing holds codeLength.
        /// </summary>
        protected SymbolSize SelectSymbolSize(DataMatrixEcc200SymbolSize? preferredSize, int codeLength)
        {
            int num = (preferredSize.HasValue ? ((int)preferredSize.Value) : (-2));
            if (num >= 0)
            {
                return EncodingConstants.SymbolInfos[num];
            }
            for (int i = ((num == -2) ? 0 : 24); i < EncodingConstants.SymbolInfos.Length; i++)
            {
                if (EncodingConstants.SymbolInfos[i].SymbolDataCapacity >= codeLength)
                {
                    return EncodingConstants.SymbolInfos[i];
                }
            }
            throw new ArgumentOutOfRangeException("codeLength");
        }

        /// <summary>
        /// Plans one structure starting at index. It returns the segments and reports through
        /// codeWordLength the codewords they will occupy and through consumedBytes the bytes they
        /// cover. A fixed mode yields a single segment; Auto yields the merged output of
        /// EncodeAuto.
        /// </summary>
        protected EncodingSegment[] EncodeSegment(int index, int maxWordCount, out int codeWordLength, out int consumedBytes)
        {
            EncodingSegment[] result = null;
            codeWordLength = 0;
            consumedBytes = 0;
            if (index < binaryData.Length)
            {
                if (Ecc200EncodingMode != DataMatrixEcc200EncodingMode.Auto)
                {
                    if (Ecc200EncodingMode == DataMatrixEcc200EncodingMode.C40 || Ecc200EncodingMode == DataMatrixEcc200EncodingMode.Text || Ecc200EncodingMode == DataMatrixEcc200EncodingMode.X12)
                    {
                        // GetEncodingLength counts both a latch and an unlatch for triplet modes.
                        // One extra codeword of budget is allowed here, and the loop below
                        // subtracts one from the total for a trailing C40 or Text segment.
                        maxWordCount++;
                    }
                    consumedBytes = GetMaxTripletBytes(index, maxWordCount);
                    EncodingSegment segment = new EncodingSegment(Ecc200EncodingMode, index, consumedBytes);
                    segment.CodeWords = GetCodeWords(segment.CharSet, segment.Start, segment.Length);
                    segment.EncodingLength = GetEncodingLength(segment.CharSet, segment.CodeWords, segment.Start, segment.Length);
                    // When an X12 run exactly meets the budget with two values left over, one byte
                    // is dropped from the run.
                    if (segment.CharSet == DataMatrixEcc200EncodingMode.X12 && segment.EncodingLength == maxWordCount && segment.CodeWords % 3 == 2)
                    {
                        consumedBytes--;
                        segment.Length--;
                        segment.CodeWords--;
                        segment.EncodingLength--;
                    }
                    result = new EncodingSegment[1] { segment };
                }
                else
                {
                    result = EncodeAuto(index, maxWordCount, out consumedBytes);
                }
                // The total is recounted from Start and Length for each segment. Only the last
                // segment can take the one-codeword reduction.
                for (int i = 0; i < result.Length; i++)
                {
                    codeWordLength += GetEncodingLength(result[i]);
                    if (i == result.Length - 1 && (result[i].CharSet == DataMatrixEcc200EncodingMode.C40 || result[i].CharSet == DataMatrixEcc200EncodingMode.Text || (result[i].CharSet == DataMatrixEcc200EncodingMode.X12 && (result[i].CodeWords & 1) == 1)))
                    {
                        codeWordLength--;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Binary search for the largest number of bytes from index whose encoded length in
        /// Ecc200EncodingMode is non-negative and at most maxWordCount. A negative length, caused
        /// by an unencodable X12 or EDIFACT byte, counts as not fitting. Returns at least 0.
        /// </summary>
        private int GetMaxTripletBytes(int index, int maxWordCount)
        {
            int num = index + 1;
            int num2 = binaryData.Length;
            int num3 = (num + num2) / 2;
            int result = 0;
            int encodingLength = 0;
            // Searches end positions between index+1 and the data end. A fitting midpoint raises
            // the lower bound; a failing one lowers the upper bound.
            while (num < num2)
            {
                num3 = (num + num2) / 2;
                encodingLength = GetEncodingLength(Ecc200EncodingMode, GetCodeWords(Ecc200EncodingMode, index, num3 - index), index, num3 - index);
                if (encodingLength < 0 || encodingLength > maxWordCount)
                {
                    num2 = num3 - 1;
                }
                else
                {
                    num = num3 + 1;
                }
            }
            // The search can stop one position off, so the last candidate is tested once more and
            // the answer is stepped back by one if it fails.
            if (num > index)
            {
                if (num3 < num)
                {
                    encodingLength = GetEncodingLength(Ecc200EncodingMode, GetCodeWords(Ecc200EncodingMode, index, num - index), index, num - index);
                    if (encodingLength < 0 || encodingLength > maxWordCount)
                    {
                        result = num3 - index;
                    }
                    else
                    {
                        result = num - index;
                    }
                }
                else
                {
                    num3 = Math.Min(num3, num);
                    encodingLength = GetEncodingLength(Ecc200EncodingMode, GetCodeWords(Ecc200EncodingMode, index, num3 - index), index, num3 - index);
                    if (encodingLength < 0 || encodingLength > maxWordCount)
                    {
                        result = num3 - index - 1;
                    }
                    else
                    {
                        result = num3 - index;
                    }
                }
            }
            return Math.Max(0, result);
        }

        /// <summary>
        /// Merges neighbouring segments that share a CharSet into one and drops empty ones. Only
        /// CharSet, Start and Length are carried over. Later sizing recounts code words from Start
        /// and Length through GetEncodingLength(EncodingSegment).
        /// </summary>
        private EncodingSegment[] SimplifyResult(EncodingSegment[] sequence)
        {
            List<EncodingSegment> list = new List<EncodingSegment>();
            if (sequence.Length != 0)
            {
                EncodingSegment item = sequence[0];
                for (int i = 1; i < sequence.Length; i++)
                {
                    if (sequence[i].CharSet != item.CharSet)
                    {
                        if (item.Length > 0)
                        {
                            list.Add(item);
                        }
                        item.CharSet = sequence[i].CharSet;
                        item.Start = sequence[i].Start;
                        item.Length = sequence[i].Length;
                    }
                    else
                    {
                        item.Length += sequence[i].Length;
                    }
                }
                if (item.Length > 0)
                {
                    list.Add(item);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Plans Auto mode. It walks binaryData from index in the current mode one unit at a time,
        /// asks GetTargetMode whether to switch, and closes the segment whenever the mode changes.
        /// It stops when the next step would pass maxWordCount. Bytes not covered are then appended
        /// as an ASCII tail while the budget allows.
        /// </summary>
        private EncodingSegment[] EncodeAuto(int index, int maxWordCount, out int consumedBytes)
        {
            consumedBytes = 0;
            List<EncodingSegment> list = new List<EncodingSegment>();
            EncodingSegment item = new EncodingSegment(DataMatrixEcc200EncodingMode.ASCII, index, 0);
            // num holds the codewords of closed segments, num2 is the read position, and flag
            // marks a segment opened in this pass.
            int num = 0;
            int num2 = index;
            bool flag = false;
            int num3 = binaryData.Length;
            while (num2 < num3)
            {
                flag = false;
                int num6;
                switch (item.CharSet)
                {
                    case DataMatrixEcc200EncodingMode.ASCII:
                        {
                            int num4 = 0;
                            // Consumes as many ASCII digit pairs as fit, each costing one
                            // codeword. For example, "1234A" takes "12" and "34" for two
                            // codewords. After a pair run, the loop restarts at the top without
                            // asking for a new mode.
                            for (; num2 + num4 < binaryData.Length - 1 && num + item.CodeWords + num4 / 2 < maxWordCount && EncodingTables.IsDigit(binaryData[num2 + num4]) && EncodingTables.IsDigit(binaryData[num2 + num4 + 1]); num4 += 2)
                            {
                            }
                            if (num4 > 0)
                            {
                                item.CodeWords += num4 >> 1;
                                num2 += num4;
                                if (num + num4 / 2 < maxWordCount)
                                {
                                    continue;
                                }
                            }
                            break;
                        }
                    case DataMatrixEcc200EncodingMode.C40:
                    case DataMatrixEcc200EncodingMode.Text:
                    case DataMatrixEcc200EncodingMode.X12:
                        // Triplet modes consume bytes until the value count is a multiple of
                        // three, so a segment is never split inside a triplet. An extended byte
                        // adds two values for the Upper Shift pair, and a shifted byte adds one.
                        do
                        {
                            if (binaryData[num2] > 127)
                            {
                                item.CodeWords += 2;
                            }
                            if (EncodingTables.GetTripletCharSetChannel(item.CharSet, binaryData[num2]) > 0)
                            {
                                item.CodeWords++;
                            }
                            item.CodeWords++;
                            num2++;
                        }
                        while (item.CodeWords % 3 != 0 && num2 < num3);
                        break;
                    case DataMatrixEcc200EncodingMode.EDIFACT:
                        // EDIFACT consumes bytes until the value count is a multiple of four,
                        // which is one full three-codeword group.
                        do
                        {
                            item.CodeWords++;
                            num2++;
                        }
                        while ((item.CodeWords & 3) != 0 && num2 < num3);
                        break;
                    case DataMatrixEcc200EncodingMode.Base256:
                        item.CodeWords++;
                        num2++;
                        break;
                }
                num6 = 0;
                // Budget left once the current segment, as consumed so far, is priced in its own
                // mode.
                int remainingCodeWordCount = maxWordCount - (num + GetEncodingLength(item.CharSet, item.CodeWords, item.Start, num2 - item.Start));
                int num7 = remainingCodeWordCount;
                DataMatrixEcc200EncodingMode charSet = item.CharSet;
                // Asks GetTargetMode for a mode with a shrinking budget until the run it looked
                // ahead over, num6 bytes, fits the remaining budget. The walk ends when the budget
                // reaches zero.
                while (true)
                {
                    charSet = GetTargetMode(item.CharSet, num2, num7, out num6);
                    int num8;
                    num7 = (num8 = num7 - 1);
                    if (num8 <= 0 || GetEncodingLength(charSet, GetCodeWords(charSet, num2, num6), num2, num6) <= remainingCodeWordCount)
                    {
                        break;
                    }
                }
                if (num7 <= 0)
                {
                    break;
                }
                // A different mode closes the current segment at num2, adds its codewords to num
                // and opens an empty segment in the new mode.
                if (item.CharSet != charSet)
                {
                    item.Length = num2 - item.Start;
                    if (item.Length > 0)
                    {
                        list.Add(item);
                        num += GetEncodingLength(item.CharSet, item.CodeWords, item.Start, item.Length);
                    }
                    item = new EncodingSegment(charSet, num2, 0);
                    flag = true;
                }
                // The stop margin is one codeword, two for EDIFACT and none for Base256.
                int num9 = maxWordCount - 1;
                if (item.CharSet == DataMatrixEcc200EncodingMode.EDIFACT)
                {
                    num9--;
                }
                if (item.CharSet == DataMatrixEcc200EncodingMode.Base256)
                {
                    num9++;
                }
                if (num + GetEncodingLength(item.CharSet, item.CodeWords, item.Start, item.Length) >= num9)
                {
                    break;
                }
                // In ASCII, one non-digit byte is consumed per pass. This is skipped right after a
                // switch so the new mode's first pass reads that byte.
                if (!flag && item.CharSet == DataMatrixEcc200EncodingMode.ASCII)
                {
                    item.CodeWords++;
                    num2++;
                }
            }
            item.Length = num2 - item.Start;
            if (item.Length > 0)
            {
                list.Add(item);
                num += GetEncodingLength(item.CharSet, item.CodeWords, item.Start, item.Length);
            }
            item = new EncodingSegment(DataMatrixEcc200EncodingMode.ASCII, num2, 0);
            // Each tail byte costs one codeword, or two for bytes above 127 other than 241. An
            // extended byte that would need the last single codeword ends the tail.
            while (num < maxWordCount && num2 < binaryData.Length)
            {
                if (binaryData[num2] > 127 && binaryData[num2] != 241)
                {
                    if (num >= maxWordCount - 1)
                    {
                        break;
                    }
                    num++;
                }
                num++;
                num2++;
            }
            if (num2 > item.Start)
            {
                item.Length = num2 - item.Start;
                list.Add(item);
            }
            consumedBytes = num2 - index;
            return SimplifyResult(list.ToArray());
        }

        /// <summary>
        /// Look-ahead mode chooser. Starting at position, it adds a fractional codeword cost per
        /// byte for every mode and returns the mode that becomes cheapest. triplets reports how
        /// many bytes were examined, and EncodeAuto prices that run in the chosen mode. C40 is
        /// returned when no rule picks another mode.
        /// </summary>
        private GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode GetTargetMode(GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode currentMode, int position, int remainingCodeWordCount, out int triplets)
        {
            triplets = 0;
            bool flag = false;
            int num = position;
            // Starting costs by mode index: index 0 is 0, indexes 1-4 are 1 for the latch, and
            // index 5 is 1.25. When the current mode is not ASCII, each cost gets one more to
            // return to ASCII, and the current mode's cost is then reset to 0.
            double[] array = new double[6] { 0.0, 1.0, 1.0, 1.0, 1.0, 1.25 };
            GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode result = GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode.C40;
            if (currentMode != DataMatrixEcc200EncodingMode.ASCII)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] += 1.0;
                }
            }
            array[(int)currentMode] = 0.0;
            // Reads at most MaxLookAheadOffset+1 bytes past the starting position.
            while (position < binaryData.Length && position - num <= EncodingConstants.MaxLookAheadOffset)
            {
                triplets++;
                byte b = binaryData[position];
                bool num2 = b == 241;
                bool num3 = b == 232 && position == num;
                bool flag2 = b > 127;
                // Per-byte costs: ASCII 0.5 for a digit, 1 otherwise, and extended bytes round up
                // and add 2. C40/Text cost 2/3 for a basic value, 4/3 for a shifted value or FNC1,
                // and 8/3 for an extended byte. X12 costs 2/3, 10/3 or 13/3, EDIFACT 3/4, 13/4 or
                // 17/4, and Base256 1.
                for (int j = 0; j < array.Length; j++)
                {
                    switch ((DataMatrixEcc200EncodingMode)j)
                    {
                        case DataMatrixEcc200EncodingMode.ASCII:
                            if (flag2 && !num2)
                            {
                                array[j] = GetCodingChannelNumber(array[j]) + 2.0;
                            }
                            else if (EncodingTables.IsDigit(b))
                            {
                                array[j] += 0.5;
                            }
                            else
                            {
                                array[j]++;
                            }
                            break;
                        case DataMatrixEcc200EncodingMode.C40:
                        case DataMatrixEcc200EncodingMode.Text:
                            if (num2 || num3)
                            {
                                array[j] += 1.3333333333333333;
                            }
                            else if (flag2)
                            {
                                array[j] += 2.6666666666666665;
                            }
                            else
                            {
                                array[j] += ((EncodingTables.GetTripletCharSetChannel((DataMatrixEcc200EncodingMode)j, b) != 0) ? 1.3333333333333333 : 0.6666666666666666);
                            }
                            break;
                        case DataMatrixEcc200EncodingMode.X12:
                            if (flag2)
                            {
                                array[j] += 4.333333333333333;
                            }
                            else if (EncodingTables.GetX12Value(b) != byte.MaxValue)
                            {
                                array[j] += 0.6666666666666666;
                            }
                            else
                            {
                                array[j] += 3.3333333333333335;
                            }
                            break;
                        case DataMatrixEcc200EncodingMode.EDIFACT:
                            if (flag2)
                            {
                                array[j] += 4.25;
                            }
                            else if (EncodingTables.GetEDIFACTValue(b) != byte.MaxValue)
                            {
                                array[j] += 0.75;
                            }
                            else
                            {
                                array[j] += 3.25;
                            }
                            break;
                        case DataMatrixEcc200EncodingMode.Base256:
                            array[j]++;
                            break;
                    }
                }
                // After more than three bytes, candidates are tested in the order of array2
                // against every cost, and the first to pass becomes the result.
                int[] array2 = new int[6] { 0, 5, 4, 2, 3, 1 };
                if (triplets > 3)
                {
                    for (int k = 0; k < array2.Length; k++)
                    {
                        bool flag3 = true;
                        int num4 = array2[k];
                        double num5 = array[num4] + 1.0;
                        for (int l = 0; l < array.Length; l++)
                        {
                            switch ((DataMatrixEcc200EncodingMode)num4)
                            {
                                case DataMatrixEcc200EncodingMode.ASCII:
                                    if (array[l] < num5)
                                    {
                                        flag3 = false;
                                    }
                                    break;
                                case DataMatrixEcc200EncodingMode.Base256:
                                    if ((l == 0 && array[l] < num5) || array[l] <= num5)
                                    {
                                        flag3 = false;
                                    }
                                    break;
                                case DataMatrixEcc200EncodingMode.Text:
                                case DataMatrixEcc200EncodingMode.X12:
                                case DataMatrixEcc200EncodingMode.EDIFACT:
                                    if (array[l] <= num5)
                                    {
                                        flag3 = false;
                                    }
                                    break;
                                case DataMatrixEcc200EncodingMode.C40:
                                    if (l != 3 && array[l] <= num5)
                                    {
                                        flag3 = false;
                                        break;
                                    }
                                    num5 -= 1.0;
                                    if (array[l] < num5)
                                    {
                                        flag3 = false;
                                        break;
                                    }
                                    // On an exact tie in the C40 test, the examined bytes are
                                    // scanned. The first byte whose X12 value is below 3 (CR, '*'
                                    // or '>') returns X12. Reaching a byte with no X12 value, or
                                    // the end of the scan, returns C40.
                                    if (array[l] == num5)
                                    {
                                        int num6 = num;
                                        while (num6 <= position)
                                        {
                                            byte x12Value = EncodingTables.GetX12Value(binaryData[num6++]);
                                            if (x12Value < 3)
                                            {
                                                return GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode.X12;
                                            }
                                            if (x12Value == byte.MaxValue)
                                            {
                                                break;
                                            }
                                        }
                                        return GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode.C40;
                                    }
                                    break;
                            }
                            if (!flag3)
                            {
                                break;
                            }
                        }
                        if (flag3)
                        {
                            result = (DataMatrixEcc200EncodingMode)num4;
                            break;
                        }
                    }
                }
                position++;
                int num7 = 0;
                for (int m = 0; m < array.Length; m++)
                {
                    if (GetCodingChannelNumber(array[m]) < GetCodingChannelNumber(array[num7]))
                    {
                        num7 = m;
                    }
                }
                // Stops reading once even the cheapest rounded cost uses up the remaining budget
                // while data remain.
                if (position < binaryData.Length && GetCodingChannelNumber(array[num7]) >= remainingCodeWordCount)
                {
                    flag = true;
                    break;
                }
            }
            // At the end of the data, at the look-ahead limit, or on a budget stop, costs are
            // rounded up and the lowest index with the smallest cost is chosen. Index 0 or 1 is
            // taken outright; any other index must be strictly cheaper than all others, or the
            // earlier result stands.
            if (position == binaryData.Length || position - num >= EncodingConstants.MaxLookAheadOffset || flag)
            {
                int num8 = 0;
                for (int n = 0; n < array.Length; n++)
                {
                    array[n] = GetCodingChannelNumber(array[n]);
                    if (array[n] < array[num8])
                    {
                        num8 = n;
                    }
                }
                if (num8 == 0 || num8 == 1)
                {
                    result = (DataMatrixEcc200EncodingMode)num8;
                }
                else
                {
                    bool flag4 = true;
                    double num9 = array[num8];
                    for (int num10 = 0; num10 < array.Length; num10++)
                    {
                        if (num10 != num8 && array[num10] <= num9)
                        {
                            flag4 = false;
                            break;
                        }
                    }
                    if (flag4)
                    {
                        result = (DataMatrixEcc200EncodingMode)num8;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Counts mode values for length bytes from index. ASCII counts one per byte or digit pair
        /// and two per extended byte. C40/Text count one per basic value, two per shifted value and
        /// two more for an extended byte. Base256 counts one per byte. X12 and EDIFACT return -1 at
        /// the first unencodable byte. For example, "AB1" counts 3 in C40 and 5 in Text.
        /// </summary>
        private int GetCodeWords(GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode charSet, int index, int length)
        {
            int num = 0;
            for (int i = index; i < index + length; i++)
            {
                bool flag = i == index;
                byte b = binaryData[i];
                switch (charSet)
                {
                    case DataMatrixEcc200EncodingMode.ASCII:
                        num += ((b > 127 && b != 241) ? 2 : 1);
                        // A digit followed by a digit within the range is counted with it as one
                        // ASCII codeword.
                        if (i < index + length - 1 && EncodingTables.IsDigit(b) && EncodingTables.IsDigit(binaryData[i + 1]))
                        {
                            i++;
                        }
                        break;
                    case DataMatrixEcc200EncodingMode.C40:
                    case DataMatrixEcc200EncodingMode.Text:
                        // FNC1 input anywhere, or GS as the first byte, is priced as the shifted
                        // FNC1 value, which is two values. This matches
                        // GetTripletEncodeFirstValues.
                        if (b == 241 || (b == 29 && flag))
                        {
                            b = 155;
                        }
                        else if (b > 127)
                        {
                            num += 2;
                            b -= 128;
                        }
                        num += ((EncodingTables.GetTripletCharSetChannel(charSet, b) == 0) ? 1 : 2);
                        break;
                    case DataMatrixEcc200EncodingMode.X12:
                        if (EncodingTables.GetX12Value(b) == byte.MaxValue)
                        {
                            num = -1;
                        }
                        else
                        {
                            num++;
                        }
                        break;
                    case DataMatrixEcc200EncodingMode.EDIFACT:
                        if (EncodingTables.GetEDIFACTValue(b) == byte.MaxValue)
                        {
                            num = -1;
                        }
                        else
                        {
                            num++;
                        }
                        break;
                    case DataMatrixEcc200EncodingMode.Base256:
                        num++;
                        break;
                }
                if (num < 0)
                {
                    return num;
                }
            }
            return num;
        }

        /// <summary>
        /// Converts a value count into codewords including latch and unlatch, and passes -1
        /// through. start and length are read only by X12 to inspect the run's last two bytes.
        /// </summary>
        private int GetEncodingLength(GrapeCity.ActiveReports.BarCodes.DataMatrixEcc200EncodingMode charSet, int codeWordLength, int start, int length)
        {
            if (codeWordLength < 0)
            {
                return -1;
            }
            int result = 0;
            switch (charSet)
            {
                case DataMatrixEcc200EncodingMode.ASCII:
                    result = codeWordLength;
                    break;
                case DataMatrixEcc200EncodingMode.C40:
                case DataMatrixEcc200EncodingMode.Text:
                    // Two codewords per started triplet plus a latch and an unlatch. For example,
                    // 5 values give 2*2+2 = 6.
                    result = (codeWordLength + 2) / 3 * 2 + 2;
                    break;
                case DataMatrixEcc200EncodingMode.X12:
                    result = (codeWordLength + 2) / 3 * 2 + 2;
                    // One leftover value, or two leftover values that are both digits, are
                    // finished in ASCII after the unlatch as one codeword, which saves a codeword.
                    // For example, 4 values give 6-1 = 5.
                    if (codeWordLength % 3 == 1 || (codeWordLength % 3 == 2 && EncodingTables.IsDigit(binaryData[start + length - 2]) && EncodingTables.IsDigit(binaryData[start + length - 1])))
                    {
                        result--;
                    }
                    break;
                case DataMatrixEcc200EncodingMode.EDIFACT:
                    // The extra value is the unlatch. Full groups of four values take three
                    // codewords, each leftover value one codeword, and the latch one more. For
                    // example, 3 values become 4, giving 3+0+1 = 4.
                    codeWordLength++;
                    result = codeWordLength / 4 * 3 + codeWordLength % 4 + 1;
                    break;
                case DataMatrixEcc200EncodingMode.Base256:
                    // The latch plus a one-byte length field, or a two-byte field above 249 bytes.
                    // For example, 10 bytes give 12.
                    result = codeWordLength + 1 + ((codeWordLength > 249) ? 2 : 1);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Rounds a fractional cost up while tolerating floating-point drift. A sum of thirds that
        /// lands just above 2 still counts as 2, not 3.
        /// </summary>
        private double GetCodingChannelNumber(double encodingLength)
        {
            return Math.Ceiling(encodingLength - 1.0E-05);
        }

        private int GetEncodingLength(EncodingSegment encodedSequence)
        {
            return GetEncodingLength(encodedSequence.CharSet, GetCodeWords(encodedSequence.CharSet, encodedSequence.Start, encodedSequence.Length), encodedSequence.Start, encodedSequence.Length);
        }

        /// <summary>
        /// Dispatches one planned segment to its emitter. Each emitter writes from
        /// altBinaryData[count] onward and advances count.
        /// </summary>
        protected void WriteSegment(EncodingSegment block, ref int count)
        {
            switch (block.CharSet)
            {
                case DataMatrixEcc200EncodingMode.ASCII:
                    EncodeAscii(block.Start, block.Length, ref count);
                    break;
                case DataMatrixEcc200EncodingMode.C40:
                    EncodeC40(block.Start, block.Length, ref count);
                    break;
                case DataMatrixEcc200EncodingMode.Text:
                    EncodeText(block.Start, block.Length, ref count);
                    break;
                case DataMatrixEcc200EncodingMode.X12:
                    EncodeX12(block.Start, block.Length, ref count);
                    break;
                case DataMatrixEcc200EncodingMode.EDIFACT:
                    EncodeEdifact(block.Start, block.Length, ref count);
                    break;
                case DataMatrixEcc200EncodingMode.Base256:
                    EncodeBase256(block.Start, block.Length, ref count);
                    break;
            }
        }

        /// <summary>
        /// Writes ASCII codewords for the run. For example, 'A' becomes 66, "42" becomes 172
        /// (42+130), and byte 200 becomes 235 followed by 73.
        /// </summary>
        private void EncodeAscii(int start, int length, ref int encodedCount)
        {
            for (int i = start; i < start + length; i++)
            {
                switch (EncodingTables.GetCharType(binaryData[i]))
                {
                    case CharType.GS:
                        // GS is written as the FNC1 codeword 232 only as the first byte of a run.
                        // Elsewhere it is written as plain 30.
                        if (i > start)
                        {
                            altBinaryData[encodedCount++] = (byte)(binaryData[i] + 1);
                        }
                        else
                        {
                            altBinaryData[encodedCount++] = 232;
                        }
                        break;
                    case CharType.FNC1:
                        altBinaryData[encodedCount++] = 232;
                        break;
                    case CharType.ExtendedASCII:
                        altBinaryData[encodedCount++] = 235;
                        // Upper Shift (235) is followed by the byte minus 127, which is the same
                        // as (byte - 128) + 1.
                        altBinaryData[encodedCount++] = (byte)(binaryData[i] - 127);
                        break;
                    case CharType.Numeric:
                        if (i < start + length - 1 && EncodingTables.GetCharType(binaryData[i + 1]) == CharType.Numeric)
                        {
                            // Two digits become one codeword, 130 plus their two-digit number, and
                            // the second digit is skipped.
                            altBinaryData[encodedCount++] = (byte)((binaryData[i] - 48) * 10 + (binaryData[i + 1] - 48) + 130);
                            i++;
                        }
                        else
                        {
                            altBinaryData[encodedCount++] = (byte)(binaryData[i] + 1);
                        }
                        break;
                    default:
                        altBinaryData[encodedCount++] = (byte)(binaryData[i] + 1);
                        break;
                }
            }
        }

        private void EncodeC40(int start, int length, ref int encodedCount)
        {
            EncodeCXX(DataMatrixEcc200EncodingMode.C40, start, length, ref encodedCount);
        }

        private void EncodeText(int start, int length, ref int encodedCount)
        {
            EncodeCXX(DataMatrixEcc200EncodingMode.Text, start, length, ref encodedCount);
        }

        private void EncodeX12(int start, int length, ref int encodedCount)
        {
            EncodeCXX(DataMatrixEcc200EncodingMode.X12, start, length, ref encodedCount);
        }

        /// <summary>
        /// Writes a C40, Text or X12 run. It emits the latch, queues the value lists of all bytes,
        /// and packs triplets as v1*1600 + v2*40 + v3 + 1 in two codewords. For example, C40 "AB1"
        /// gives values 14, 15, 5, so 23006, written as 89 and 222. Leftover values are then
        /// finished as described below.
        /// </summary>
        private void EncodeCXX(DataMatrixEcc200EncodingMode charSet, int start, int length, ref int encodedCount)
        {
            uint num = 0u;
            byte b = 0;
            byte[] array = null;
            Queue<byte> queue = new Queue<byte>();
            int num2 = start;
            switch (charSet)
            {
                case DataMatrixEcc200EncodingMode.C40:
                    altBinaryData[encodedCount++] = 230;
                    break;
                case DataMatrixEcc200EncodingMode.Text:
                    altBinaryData[encodedCount++] = 239;
                    break;
                case DataMatrixEcc200EncodingMode.X12:
                    altBinaryData[encodedCount++] = 238;
                    break;
            }
            while (num2 < start + length)
            {
                // The first byte goes through GetTripletEncodeFirstValues so that a leading GS
                // counts as FNC1.
                array = ((num2 > start) ? EncodingTables.GetTripletEncodeValues(charSet, binaryData[num2++]) : EncodingTables.GetTripletEncodeFirstValues(charSet, binaryData[num2++]));
                for (int i = 0; i < array.Length; i++)
                {
                    queue.Enqueue(array[i]);
                }
            }
            // Packs only full triplets and only while at least two codeword slots remain before
            // SymbolDataCapacity.
            while (encodedCount <= CurrentSymbol.SymbolDataCapacity - 2 && queue.Count >= 3)
            {
                num = 0u;
                for (b = 0; b < 3; b++)
                {
                    num *= 40;
                    num += (uint)((queue.Count > 0) ? queue.Dequeue() : 0);
                }
                num++;
                altBinaryData[encodedCount++] = (byte)(num >> 8);
                altBinaryData[encodedCount++] = (byte)(num & 0xFFu);
            }
            bool flag = true;
            // Values remain either because one or two did not complete a triplet or because space
            // ran out.
            if (queue.Count > 0)
            {
                int num3 = CurrentSymbol.SymbolDataCapacity - encodedCount;
                flag = false;
                if (num3 >= 2)
                {
                    // X12 leftovers always come from whole bytes, one value per byte, so the last
                    // queue.Count bytes are re-encoded as ASCII after the unlatch.
                    if (charSet == DataMatrixEcc200EncodingMode.X12)
                    {
                        altBinaryData[encodedCount++] = 254;
                        EncodeAscii(num2 - queue.Count, queue.Count, ref encodedCount);
                        return;
                    }
                    // C40/Text pad the final triplet with zero values and still end with an
                    // unlatch when room remains.
                    flag = true;
                    b = 0;
                    num = 0u;
                    for (; b < 3; b++)
                    {
                        num *= 40;
                        num += (uint)((queue.Count > 0) ? queue.Dequeue() : 0);
                    }
                    num++;
                    altBinaryData[encodedCount++] = (byte)(num >> 8);
                    altBinaryData[encodedCount++] = (byte)(num & 0xFFu);
                }
                else
                {
                    // With fewer than two slots left, the final byte is written as a single ASCII
                    // codeword instead of a triplet.
                    byte b2 = binaryData[num2 - 1];
                    if (charSet == DataMatrixEcc200EncodingMode.X12)
                    {
                        EncodeAscii(num2 - 1, 1, ref encodedCount);
                        return;
                    }
                    if (b2 > 127)
                    {
                        altBinaryData[encodedCount - 2] = 254;
                        encodedCount--;
                    }
                    EncodeAscii(num2 - 1, 1, ref encodedCount);
                }
            }
            // The unlatch is omitted when the run fills the symbol exactly.
            if (flag && encodedCount < CurrentSymbol.SymbolDataCapacity)
            {
                altBinaryData[encodedCount++] = 254;
            }
        }

        /// <summary>
        /// Writes an EDIFACT run: the latch 240, then four six-bit values per three codewords, with
        /// the unlatch value 31 appended after the last byte. Throws on a byte outside 32-94. For
        /// example, "ABC" followed by 31 packs to 4, 32, 223.
        /// </summary>
        private void EncodeEdifact(int start, int length, ref int encodedCount)
        {
            altBinaryData[encodedCount++] = 240;
            int num = 0;
            int num2 = 0;
            int num3 = start;
            bool flag = false;
            // Groups are packed only while more than two codewords remain.
            while (num3 < start + length && CurrentSymbol.SymbolDataCapacity - encodedCount > 2)
            {
                num = 0;
                num2 = 0;
                while (num < 4)
                {
                    num++;
                    byte b = 0;
                    if (num3 < start + length)
                    {
                        b = EncodingTables.GetEDIFACTValue(binaryData[num3++]);
                        if (b == byte.MaxValue)
                        {
                            throw new BarCodeException(BarCodeException.ErrorCodes.BadValue);
                        }
                    }
                    else if (num3 == start + length)
                    {
                        // The unlatch value is added once; the position then moves past the end so
                        // the next iteration ends the group.
                        b = 31;
                        flag = true;
                        num3++;
                    }
                    else
                    {
                        num--;
                        break;
                    }
                    num2 <<= 6;
                    num2 |= b;
                }
                // A partial group keeps only the codewords its values reach, with the value bits
                // left-aligned. For example, one value v gives v<<2.
                switch (num)
                {
                    case 1:
                        altBinaryData[encodedCount++] = (byte)(num2 << 2);
                        break;
                    case 2:
                        altBinaryData[encodedCount++] = (byte)(num2 >> 4);
                        altBinaryData[encodedCount++] = (byte)(num2 << 4);
                        break;
                    case 3:
                        altBinaryData[encodedCount++] = (byte)(num2 >> 10);
                        altBinaryData[encodedCount++] = (byte)(num2 >> 2);
                        altBinaryData[encodedCount++] = (byte)(num2 << 6);
                        break;
                    case 4:
                        altBinaryData[encodedCount++] = (byte)(num2 >> 16);
                        altBinaryData[encodedCount++] = (byte)(num2 >> 8);
                        altBinaryData[encodedCount++] = (byte)num2;
                        break;
                }
            }
            // Bytes that did not fit in EDIFACT are finished in ASCII from num3 to the end of
            // this segment.
            if (num3 < start + length)
            {
                EncodeAscii(num3, start + length - num3, ref encodedCount);
            }
            else if (!flag && encodedCount < CurrentSymbol.SymbolDataCapacity - 2)
            {
                altBinaryData[encodedCount++] = 124;
            }
        }

        /// <summary>
        /// Writes a Base256 run: the latch 231, a length field, then the bytes. The length field
        /// and every byte are randomised with a range of 255.
        /// </summary>
        private void EncodeBase256(int start, int length, ref int encodedCount)
        {
            altBinaryData[encodedCount++] = 231;
            if (length > 249)
            {
                // Runs of 250 bytes or more use two length bytes. For example, 300 gives 250 and
                // 50.
                altBinaryData[encodedCount++] = GetRandomisedValue((byte)(249 + length / 250), encodedCount, byte.MaxValue);
            }
            altBinaryData[encodedCount++] = GetRandomisedValue((byte)(length % 250), encodedCount, byte.MaxValue);
            for (int i = start; i < start + length; i++)
            {
                // The index passed is the 1-based codeword position, because encodedCount++ in the
                // target index is evaluated before the argument.
                altBinaryData[encodedCount++] = GetRandomisedValue(binaryData[i], encodedCount, byte.MaxValue);
            }
        }

        /// <summary>
        /// Fills from count to capacity. The first pad is 129 as-is, and later pads are randomised
        /// with their 1-based position. For example, the pad at index 4 (position 5) is 129+239+1 =
        /// 369, which wraps to 115.
        /// </summary>
        protected void PadCodewords(int count)
        {
            for (int i = count; i < CurrentSymbol.SymbolDataCapacity; i++)
            {
                altBinaryData[i] = ((i == count) ? ((byte)129) : GetRandomisedValue(129, i + 1, 253));
            }
        }

        /// <summary>
        /// Splits the data codewords into InterleavedBlocks blocks by taking every n-th codeword.
        /// Each block is encoded with ReedSolomon.Encode, and the returned codewords are written
        /// back after the data in the same interleaved order. For example, 52x52 has two blocks of
        /// 102 data and 42 ECC codewords each.
        /// </summary>
        protected void GenerateErrorCorrection()
        {
            int num = CurrentSymbol.SymbolDataCapacity / CurrentSymbol.InterleavedBlocks;
            int eCCLength = CurrentSymbol.ECCLength / CurrentSymbol.InterleavedBlocks;
            // 1558 does not divide by 10, so each block gets room for 156 codewords. The capacity
            // limit in the gather loop leaves blocks 8 and 9 with 155.
            if (CurrentSymbol.SymbolRows == 144)
            {
                num++;
            }
            byte[] array = new byte[num];
            for (int i = 0; i < CurrentSymbol.InterleavedBlocks; i++)
            {
                int num2 = 0;
                int num3 = i;
                // Block i gathers codewords i, i+blocks, i+2*blocks and so on. The array is reused
                // between blocks, and num2 gives the length for each block.
                while (num2 < num && num3 < CurrentSymbol.SymbolDataCapacity)
                {
                    array[num2] = altBinaryData[num3];
                    num2++;
                    num3 += CurrentSymbol.InterleavedBlocks;
                }
                byte[] array2 = ReedSolomon.Encode(array, 0, num2, eCCLength);
                num3 = i;
                // With ISO placement on 144x144, the ECC of block i is written in the slot of
                // block (i+2) mod 10.
                if (UseISOStandardPlacement && CurrentSymbol.SymbolRows == 144)
                {
                    num3 = (num3 + 2) % CurrentSymbol.InterleavedBlocks;
                }
                for (int j = 0; j < array2.Length; j++)
                {
                    altBinaryData[CurrentSymbol.SymbolDataCapacity + num3] = array2[j];
                    num3 += CurrentSymbol.InterleavedBlocks;
                }
            }
        }

        #endregion

        #region Placement algorithm

        /// <summary>
        /// Computes the mapping matrix by removing two border modules per region in each direction,
        /// then fills it. For example, 32x32 with four regions (two rows of two) gives a 28x28
        /// matrix.
        /// </summary>
        protected override void InitImage()
        {
            base.InitImage();
            int regions = GetRegions(CurrentSymbol.Regions);
            int num = CurrentSymbol.Regions / regions;
            int num2 = CurrentSymbol.SymbolRows - regions * 2;
            int num3 = CurrentSymbol.SymbolColumns - num * 2;
            ModuleMap = new bool?[num2, num3];
            PlaceModules(num2, num3);
        }

        /// <summary>
        /// Follows the ECC200 placement walk. It moves diagonally up-right, then down-left, placing
        /// each unvisited codeword's eight bits, and inserts the corner patterns when the walk
        /// reaches the start positions each one requires. num counts codewords placed, so
        /// altBinaryData must already hold data and ECC.
        /// </summary>
        private void PlaceModules(int nrow, int ncol)
        {
            int num = 0;
            int num2 = 4;
            int num3 = 0;
            do
            {
                // Each corner pattern is tied to a specific start position and matrix shape. For
                // example, the second pattern is used only when ncol is not a multiple of 4.
                if (num2 == nrow && num3 == 0)
                {
                    PlaceModule(nrow, ncol, num++);
                }

                if (num2 == nrow - 2 && num3 == 0 && ncol % 4 != 0)
                {
                    PlaceModule1(nrow, ncol, num++);
                }

                if (num2 == nrow - 2 && num3 == 0 && ncol % 8 == 4)
                {
                    PlaceModule2(nrow, ncol, num++);
                }

                if (num2 == nrow + 4 && num3 == 2 && ncol % 8 == 0)
                {
                    PlaceModule3(nrow, ncol, num++);
                }

                while (true)
                {
                    if (num2 < nrow && num3 >= 0 && !ModuleMap[num2, num3].HasValue)
                    {
                        PlaceModule4(nrow, ncol, num2, num3, num++);
                    }

                    num2 -= 2;
                    num3 += 2;
                    if (num2 < 0 || num3 >= ncol)
                    {
                        break;
                    }
                }

                // Shifts the start of the next down-left diagonal.
                num2++;
                num3 += 3;

                while (true)
                {
                    if (num2 >= 0 && num3 < ncol && !ModuleMap[num2, num3].HasValue)
                    {
                        PlaceModule4(nrow, ncol, num2, num3, num++);
                    }

                    num2 += 2;
                    num3 -= 2;
                    if (num2 >= nrow || num3 < 0)
                    {
                        break;
                    }
                }

                num2 += 3;
                num3++;
            }
            while (num2 < nrow || num3 < ncol);
            // A bottom-right 2x2 left empty by the walk gets a fixed dark-light pattern.
            if (!ModuleMap[nrow - 1, ncol - 1].HasValue)
            {
                ModuleMap[nrow - 1, ncol - 1] = true;
                ModuleMap[nrow - 2, ncol - 2] = true;
                ModuleMap[nrow - 2, ncol - 1] = false;
                ModuleMap[nrow - 1, ncol - 2] = false;
            }
        }

        /// <summary>
        /// Sets one module from bit k of codeword index, where k=1 is the most significant bit: the
        /// mask is 1 &lt;&lt; (8-k), so k=1 gives 128. Positions above the top or left of the
        /// matrix wrap to the opposite edge with the required offset.
        /// </summary>
        private void PlaceModule5(int row, int col, int weightRow, int weightCol, int index, int k)
        {
            if (weightRow < 0)
            {
                weightRow += row;
                weightCol += 4 - (row + 4) % 8;
            }

            if (weightCol < 0)
            {
                weightCol += col;
                weightRow += 4 - (col + 4) % 8;
            }

            byte num = (byte)(1 << 8 - k);
            ModuleMap[weightRow, weightCol] = (altBinaryData[index] & num) != 0;
        }

        /// <summary>
        /// Places the eight bits of one codeword in the standard shape whose last bit sits at (r,
        /// c). Bits 1-2 go in row r-2, bits 3-5 in row r-1 and bits 6-8 in row r.
        /// </summary>
        private void PlaceModule4(int row, int col, int r, int c, int index)
        {
            PlaceModule5(row, col, r - 2, c - 2, index, 1);
            PlaceModule5(row, col, r - 2, c - 1, index, 2);
            PlaceModule5(row, col, r - 1, c - 2, index, 3);
            PlaceModule5(row, col, r - 1, c - 1, index, 4);
            PlaceModule5(row, col, r - 1, c, index, 5);
            PlaceModule5(row, col, r, c - 2, index, 6);
            PlaceModule5(row, col, r, c - 1, index, 7);
            PlaceModule5(row, col, r, c, index, 8);
        }

        /// <summary>
        /// Corner pattern that splits one codeword between the bottom-left corner and the top-right
        /// column.
        /// </summary>
        private void PlaceModule(int row, int col, int index)
        {
            PlaceModule5(row, col, row - 1, 0, index, 1);
            PlaceModule5(row, col, row - 1, 1, index, 2);
            PlaceModule5(row, col, row - 1, 2, index, 3);
            PlaceModule5(row, col, 0, col - 2, index, 4);
            PlaceModule5(row, col, 0, col - 1, index, 5);
            PlaceModule5(row, col, 1, col - 1, index, 6);
            PlaceModule5(row, col, 2, col - 1, index, 7);
            PlaceModule5(row, col, 3, col - 1, index, 8);
        }

        private void PlaceModule1(int row, int col, int index)
        {
            PlaceModule5(row, col, row - 3, 0, index, 1);
            PlaceModule5(row, col, row - 2, 0, index, 2);
            PlaceModule5(row, col, row - 1, 0, index, 3);
            PlaceModule5(row, col, 0, col - 4, index, 4);
            PlaceModule5(row, col, 0, col - 3, index, 5);
            PlaceModule5(row, col, 0, col - 2, index, 6);
            PlaceModule5(row, col, 0, col - 1, index, 7);
            PlaceModule5(row, col, 1, col - 1, index, 8);
        }

        private void PlaceModule2(int row, int col, int index)
        {
            PlaceModule5(row, col, row - 3, 0, index, 1);
            PlaceModule5(row, col, row - 2, 0, index, 2);
            PlaceModule5(row, col, row - 1, 0, index, 3);
            PlaceModule5(row, col, 0, col - 2, index, 4);
            PlaceModule5(row, col, 0, col - 1, index, 5);
            PlaceModule5(row, col, 1, col - 1, index, 6);
            PlaceModule5(row, col, 2, col - 1, index, 7);
            PlaceModule5(row, col, 3, col - 1, index, 8);
        }

        private void PlaceModule3(int row, int col, int index)
        {
            PlaceModule5(row, col, row - 1, 0, index, 1);
            PlaceModule5(row, col, row - 1, col - 1, index, 2);
            PlaceModule5(row, col, 0, col - 3, index, 3);
            PlaceModule5(row, col, 0, col - 2, index, 4);
            PlaceModule5(row, col, 0, col - 1, index, 5);
            PlaceModule5(row, col, 1, col - 3, index, 6);
            PlaceModule5(row, col, 1, col - 2, index, 7);
            PlaceModule5(row, col, 1, col - 1, index, 8);
        }

        /// <summary>
        /// Converts a total region count into regions per column of the grid. InitImage and
        /// DrawContent divide the total by this to get regions per row. For example, 16 gives 4 by
        /// 4, and 2 gives one row of two.
        /// </summary>
        private int GetRegions(int regions)
        {
            switch (regions)
            {
                case 1:
                case 2:
                    return 1;
                case 4:
                    return 2;
                case 16:
                    return 4;
                case 36:
                    return 6;
                default:
                    throw new ArgumentException("regions");
            }
        }

        /// <summary>
        /// 253/255-state randomising: the value plus ((149*position) mod range) plus 1, reduced by
        /// range+1 when above range+1. (149*index) % symbolCapacity is evaluated before the
        /// additions.
        /// </summary>
        private static byte GetRandomisedValue(byte value, int index, byte symbolCapacity)
        {
            int num = value + 149 * index % symbolCapacity + 1;
            return (byte)((num <= symbolCapacity + 1) ? num : (num - symbolCapacity - 1));
        }

        /// <summary>
        /// InnerModuleSize starts at 250 and may then be rescaled by ApplyDpiScaling. A known clip
        /// width divided by the column count replaces it only when larger. For example, width 7000
        /// over 20 columns gives 350.
        /// </summary>
        protected override void CalculateAutoModuleSize()
        {
            int symbolColumns = CurrentSymbol.SymbolColumns;
            InnerModuleSize = 250.0;
            if (DpiX != -1)
            {
                ApplyDpiScaling();
            }
            double num = ((ClipSize.Width != -1f) ? (ClipSize.Width / (float)symbolColumns) : InnerModuleSize);
            if (num < InnerModuleSize)
            {
                num = InnerModuleSize;
            }
            InnerModuleSize = num;
        }

        /// <summary>
        /// Vertical modules use scaledModuleSize, which is InnerModuleSize times DpiY/DpiX and
        /// never below 1. For example, 250 at 96x192 DPI gives 500. Width and height are columns
        /// and rows times InnerModuleSize, rounded.
        /// </summary>
        protected override System.Drawing.SizeF MeasureContentSize()
        {
            System.Drawing.SizeF result = new System.Drawing.SizeF(0f, 0f);
            int symbolColumns = CurrentSymbol.SymbolColumns;
            int symbolRows = CurrentSymbol.SymbolRows;
            scaledModuleSize = InnerModuleSize;
            if (DpiX != -1)
            {
                scaledModuleSize = scaledModuleSize * DpiY / DpiX;
            }
            if (scaledModuleSize < 1.0)
            {
                scaledModuleSize = 1.0;
            }
            barSizeX = Math.Round((double)symbolColumns * InnerModuleSize);
            result.Width = (float)barSizeX;
            result.Height = (float)Math.Round((double)symbolRows * InnerModuleSize);
            return result;
        }

        /// <summary>
        /// Draws each region's border with DrawBounding, then its modules with DrawModule one
        /// module inside the border. The module area reads the region's slice of ModuleMap, offset
        /// by RegionRows per region row and RegionColumns per region column.
        /// </summary>
        protected override void DrawContent(IDrawingDevice idd)
        {
            int regions = GetRegions(CurrentSymbol.Regions);
            int num = CurrentSymbol.Regions / regions;
            double num2 = 0.0 * InnerModuleSize;
            for (int i = 0; i < regions; i++)
            {
                double num3 = 0.0 * InnerModuleSize;
                for (int j = 0; j < num; j++)
                {
                    DrawBounding(idd, num3, num2);
                    DrawModule(idd, num3 + InnerModuleSize, num2 + scaledModuleSize, (int)((double)i * (double)CurrentSymbol.RegionRows), j * CurrentSymbol.RegionColumns);
                    num3 += (CurrentSymbol.RegionColumns + 2) * InnerModuleSize;
                }

                num2 += (CurrentSymbol.RegionColumns + 2) * scaledModuleSize;
            }
        }

        /// <summary>
        /// Draws one region's border. The top row is dark on even columns and the bottom row is
        /// solid. The left column is solid over the interior rows, and the right column is dark on
        /// odd rows.
        /// </summary>
        private void DrawBounding(IDrawingDevice idd, double x, double y)
        {
            int num = (int)y;
            double num2 = x;
            double num3 = y + (double)(CurrentSymbol.RegionRows + 1) * scaledModuleSize;
            for (int i = 0; i <= CurrentSymbol.RegionColumns + 1; i++)
            {
                int num4 = (int)num2;
                int num5 = (int)(num2 + InnerModuleSize);
                if (i == CurrentSymbol.RegionColumns + 1)
                {
                    num5 = (int)Math.Round((double)(float)CurrentSymbol.SymbolColumns * InnerModuleSize);
                }

                if ((i & 1) == 0)
                {
                    DrawBar(idd, num4, num, num5, Math.Round(y + scaledModuleSize));
                }

                DrawBar(idd, num4, (int)num3, num5, Math.Round(num3 + scaledModuleSize));
                num2 += InnerModuleSize;
            }

            int num6 = (int)x;
            int num7 = (int)(x + InnerModuleSize);
            double num8 = x + (double)(CurrentSymbol.RegionColumns + 1) * InnerModuleSize;
            for (int j = 1; j <= CurrentSymbol.RegionRows; j++)
            {
                y += scaledModuleSize;
                int num9 = (int)(y + scaledModuleSize);
                DrawBar(idd, num6, (int)y, num7, num9);
                if ((j & 1) != 0)
                {
                    DrawBar(idd, (int)num8, (int)y, (int)Math.Round(num8 + InnerModuleSize), num9);
                }
            }
        }

        /// <summary>
        /// Draws only modules set to true; unplaced (null) modules are treated as light.
        /// </summary>
        private void DrawModule(IDrawingDevice idd, double x, double y, int row, int col)
        {
            for (int i = 0; i < CurrentSymbol.RegionRows; i++)
            {
                for (int j = 0; j < CurrentSymbol.RegionColumns; j++)
                {
                    if (ModuleMap[i + row, j + col].GetValueOrDefault())
                    {
                        double num = x + (double)j * InnerModuleSize;
                        double num2 = y + (double)i * scaledModuleSize;
                        int num3 = (int)num;
                        int num4 = (int)num2;
                        int num5 = (int)(num + InnerModuleSize);
                        int num6 = (int)(num2 + scaledModuleSize);
                        DrawBar(idd, num3, num4, num5, num6);
                    }
                }
            }
        }

        #endregion

    }
}
