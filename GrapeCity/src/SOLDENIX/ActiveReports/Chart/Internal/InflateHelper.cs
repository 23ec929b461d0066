/*
 * Decompresses a Huffman-coded stream of literal bytes and length/distance back-references,
 * reading bits from a Stream. CopyInflated drives an InflateDecoder in 81920-byte chunks. The
 * decoder reads one block header at a time and then fills the caller's buffer from that block
 * until the block ends. BitReader hands out bits least-significant first and can drop to a byte
 * boundary for raw blocks. SlidingWindow keeps the most recent output so back-references can copy
 * earlier bytes. A match too long for the caller's remaining space is parked in pendingLength and
 * distance, then resumed on the next Read call.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Chart.Internal
{

#pragma warning disable 0219
    internal sealed class InflateHelper
    {
        /// <summary>
        /// Loops until Read returns 0, which happens only after the final block has been consumed.
        /// The output stream is neither flushed nor closed here.
        /// </summary>
        public static void CopyInflated(Stream input, Stream output)
        {
            byte[] buffer = new byte[81920];
            var decoder = new InflateDecoder(input);
            int read;
            while ((read = decoder.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        public sealed class InflateDecoder
        {
            /// <summary>
            /// Every emitted byte, whether literal, raw or copied from a match, is also written
            /// here so that later back-references can reach it.
            /// </summary>
            private readonly SlidingWindow window = new SlidingWindow(32769);
            private BitReader bitReader;
            private HuffmanTables tables;
            /// <summary>
            /// A value of -1 means no block is active, and Read loads a new header whenever this is
            /// negative.
            /// </summary>
            private int blockType = -1;
            /// <summary>
            /// Together with pendingLength, this holds a back-reference that did not fit in the
            /// caller's buffer; CopyMatch finishes it on the next call.
            /// </summary>
            private int distance = -1;
            /// <summary>
            /// Once this is set, the next ReadBlockHeader call returns false and decoding ends.
            /// </summary>
            private bool finalBlock;
            private int storedRemaining;
            private long blockStart;
            private long lastPosition;
            private bool endOfStream;
            private int pendingLength;
            /// <summary>
            /// This is true when no Huffman symbols remain in the block. It is set at once for raw
            /// blocks and when symbol 256 is decoded.
            /// </summary>
            private bool endOfBlock;

            public InflateDecoder(Stream input)
            {
                bitReader = new BitReader(input);
            }

            /// <summary>
            /// Fills up to count bytes and crosses block boundaries as needed. When ReadBlockData
            /// returns 0, the current block is spent, so blockType is reset and the next header is
            /// read. The method returns fewer than count bytes only when the stream has ended, and
            /// every later call returns 0.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                if (count == 0 || endOfStream)
                {
                    return 0;
                }

                var total = 0;
                while (total < count)
                {
                    while (blockType < 0 && !endOfStream)
                    {
                        endOfStream = !ReadBlockHeader();
                    }

                    if (endOfStream)
                    {
                        break;
                    }

                    var read = ReadBlockData(buffer, offset + total, count - total);
                    if (read <= 0)
                    {
                        blockType = -1;
                    }
                    else
                    {
                        total += read;
                    }
                }

                return total;
            }

            /// <summary>
            /// Reads one bit for the final flag and three bits for the type. Type 1 is a
            /// byte-aligned raw block, type 6 uses the prebuilt DeflateTables2.akla, and type 4
            /// reads its own code tables. Any other type yields no data, so Read simply moves on to
            /// the next header.
            /// </summary>
            private bool ReadBlockHeader()
            {
                if (finalBlock)
                {
                    return false;
                }

                blockStart = bitReader.BitPosition;
                finalBlock = bitReader.ReadBits(1) > 0;
                blockType = bitReader.ReadBits(3);
                if (blockType == 1)
                {
                    // Raw data starts on a byte boundary, so the unread bits of the current byte
                    // are dropped.
                    bitReader.AlignToByte();
                    // Both operands fit in 16 bits, so the byte count ranges from 0 to 65535.
                    var length = bitReader.ReadBits(16) ^ 44489;
                    storedRemaining = length;
                    tables = null;
                    // Keeping endOfBlock true skips the Huffman branch in ReadBlockData. This
                    // block instead ends when storedRemaining reaches 0.
                    endOfBlock = true;
                }
                else if (blockType == 6)
                {
                    storedRemaining = 0;
                    tables = DeflateTables2.akla;
                    endOfBlock = false;
                }
                else if (blockType == 4)
                {
                    CoordinatePair[] literalCodes;
                    CoordinatePair[] distanceCodes;
                    ReadDynamicTables(bitReader, out literalCodes, out distanceCodes);
                    storedRemaining = 0;
                    tables = DeflateTables2.aklk(literalCodes, distanceCodes);
                    endOfBlock = false;
                }

                lastPosition = bitReader.BitPosition;
                return true;
            }

            /// <summary>
            /// Returns the number of bytes written at offset, which is at most count. A result of 0
            /// tells Read that the block is exhausted.
            /// </summary>
            private int ReadBlockData(byte[] buffer, int offset, int count)
            {
                var start = offset;
                if (blockType == 1)
                {
                    if (storedRemaining > 0)
                    {
                        var chunk = Math.Min(count, storedRemaining);
                        bitReader.ReadBytes(buffer, offset, chunk);
                        window.Write(buffer, offset, chunk);
                        storedRemaining -= chunk;
                        count -= chunk;
                        offset += chunk;
                    }
                }
                else if (!endOfBlock)
                {
                    // A match left over from the previous call must be finished before any new
                    // symbol is decoded, or the output order would break.
                    if (pendingLength > 0)
                    {
                        CopyMatch(buffer, ref offset, ref count);
                    }

                    if (count > 0)
                    {
                        do
                        {
                            var symbol = DecodeSymbol(bitReader, tables.akml);
                            // Symbol 256 ends the block. Leaving endOfBlock set stops later calls
                            // from decoding further, so the next call returns 0.
                            endOfBlock = symbol == 256;
                            if (endOfBlock)
                            {
                                break;
                            }

                            if (symbol < 256)
                            {
                                buffer[offset++] = (byte)symbol;
                                window.AddByte((byte)symbol);
                                count--;
                                continue;
                            }

                            // Symbols 257 to 285 are length codes, each followed by a distance
                            // code.
                            if (symbol <= 285)
                            {
                                var length = DecodeLength(bitReader, symbol);
                                var matchDistance = DecodeDistance(bitReader, tables.akmm);
                                distance = matchDistance;
                                pendingLength = length;
                                // When count is small, CopyMatch may copy only part of the match,
                                // and the rest stays in pendingLength.
                                CopyMatch(buffer, ref offset, ref count);
                            }
                        }
                        while (count > 0);
                    }
                }

                lastPosition = bitReader.BitPosition;
                return offset - start;
            }

            /// <summary>
            /// Copies min(pendingLength, count) bytes of the match. The window is read once, for at
            /// most distance bytes. When the length exceeds the distance, that chunk repeats, so
            /// with distance 2 and length 5 after "AB" the output is ABABA. Each copied byte is
            /// also written back to the window. The window advances by every byte copied, so a
            /// match resumed at the same distance continues the pattern where it stopped.
            /// </summary>
            private void CopyMatch(byte[] buffer, ref int offset, ref int count)
            {
                var length = Math.Min(pendingLength, count);
                var chunk = window.ReadRecent(distance, Math.Min(length, distance));
                count -= length;
                pendingLength -= length;
                while (length > chunk.Length)
                {
                    Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                    offset += chunk.Length;
                    length -= chunk.Length;
                    window.Write(chunk, 0, chunk.Length);
                }

                Array.Copy(chunk, 0, buffer, offset, length);
                offset += length;
                window.Write(chunk, 0, length);
            }

            /// <summary>
            /// Decodes and discards count bytes. It returns false if the stream ended before that
            /// many bytes were produced.
            /// </summary>
            public bool SkipBytes(int count)
            {
                var buffer = new byte[1024];
                int read;
                while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
                {
                    count -= read;
                }
                return count <= 0;
            }

            /// <summary>
            /// Decodes and discards output until Read returns 0, which consumes input through the
            /// final block.
            /// </summary>
            public void Drain()
            {
                var buffer = new byte[1024];
                do
                {
                }
                while (Read(buffer, 0, 1024) > 0);
            }

            /// <summary>
            /// Walks the tree one bit per step: a 1 bit follows akmk and a 0 bit follows akmj. The
            /// walk stops at a node with akmh set, whose akmi is the symbol.
            /// </summary>
            private static int DecodeSymbol(BitReader reader, HuffmanNode2 node)
            {
                while (node != null && !node.akmh)
                {
                    node = reader.ReadBits(1) > 0 ? node.akmk : node.akmj;
                }

                return node.akmi;
            }

            /// <summary>
            /// DeflateTables2.akln supplies the base length and extra-bit count for the symbol, and
            /// the extra-bit value is added to the base.
            /// </summary>
            private static int DecodeLength(BitReader reader, int symbol)
            {
                int baseLength;
                int extraBits;
                DeflateTables2.akln(symbol, out baseLength, out extraBits);
                if (extraBits > 0)
                {
                    return baseLength + reader.ReadBits(extraBits);
                }

                return baseLength;
            }

            /// <summary>
            /// The distance symbol indexes akle for its base and aklf for the number of extra bits
            /// to add.
            /// </summary>
            private static int DecodeDistance(BitReader reader, HuffmanNode2 tree)
            {
                var symbol = DecodeSymbol(reader, tree);
                var baseDistance = DeflateTables2.akle[symbol];
                var extraBits = DeflateTables2.aklf[symbol];
                if (extraBits <= 0)
                {
                    return baseDistance;
                }

                var extra = reader.ReadBits(extraBits);
                return baseDistance + extra;
            }

            /// <summary>
            /// Reads 5, 5 and 4 bits of counts, so a literal field of 29 gives 286 codes. Then the
            /// 3-bit lengths for the code-length alphabet are read in aklb's order, and entries
            /// that are not sent stay 0. Literal and distance lengths are read as one run, so a
            /// repeat may cross from literals into distances. The run is then split, with each
            /// length stored in Second before aklj processes each array.
            /// </summary>
            private void ReadDynamicTables(BitReader reader, out CoordinatePair[] literalCodes, out CoordinatePair[] distanceCodes)
            {
                var literalCount = reader.ReadBits(5) + 257;
                var distanceCount = reader.ReadBits(5) + 1;
                var codeLengthCount = reader.ReadBits(4) + 4;
                var order = DeflateTables2.aklb;
                var codeLengthLengths = new int[19];
                for (var i = 0; i < codeLengthCount; i++)
                {
                    codeLengthLengths[order[i]] = reader.ReadBits(3);
                }

                var codeLengthTree = DeflateTables2.akll(DeflateTables2.akli(codeLengthLengths));
                var lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);

                literalCodes = new CoordinatePair[literalCount];
                for (var i = 0; i < literalCount; i++)
                {
                    literalCodes[i].Second = lengths[i];
                }
                DeflateTables2.aklj(literalCodes);

                distanceCodes = new CoordinatePair[distanceCount];
                for (var i = 0; i < distanceCount; i++)
                {
                    distanceCodes[i].Second = lengths[i + literalCount];
                }
                DeflateTables2.aklj(distanceCodes);
            }

            /// <summary>
            /// Symbols 0 to 15 are lengths. Symbol 16 repeats the previous length 3 to 6 times,
            /// using 2 extra bits. Symbol 17 skips 3 to 10 zeros (3 bits), and symbol 18 skips 11
            /// to 138 zeros (7 bits), so 18 with extra value 5 gives 16 zeros. Zeros need no
            /// writing because the array starts zeroed. The index advances by one less than the run
            /// because the for loop adds the last 1.
            /// </summary>
            private static int[] ReadCodeLengths(BitReader reader, HuffmanNode2 tree, int count)
            {
                var lengths = new int[count];
                for (var index = 0; index < count; index++)
                {
                    var symbol = DecodeSymbol(reader, tree);
                    if (symbol < 16)
                    {
                        lengths[index] = symbol;
                        continue;
                    }

                    if (symbol == 16)
                    {
                        var repeat = reader.ReadBits(2) + 3;
                        for (var i = 0; i < repeat; i++)
                        {
                            lengths[index + i] = lengths[index - 1];
                        }

                        index += repeat - 1;
                    }
                    else if (symbol == 17)
                    {
                        var zeros = reader.ReadBits(3) + 3;
                        index += zeros - 1;
                    }
                    else if (symbol == 18)
                    {
                        var zeros = reader.ReadBits(7) + 11;
                        index += zeros - 1;
                    }
                }

                return lengths;
            }
        }

        private sealed class BitReader
        {
            private uint buffer;
            private int bitOffset;
            private int bitCount;
            private Stream stream;

            internal long BitPosition;

            internal BitReader(Stream input)
            {
                stream = input;
            }

            /// <summary>
            /// Loads whole bytes until enough unread bits are buffered, returns the low count bits
            /// above bitOffset, and then drops consumed bits. For example, with 8 bits buffered,
            /// bitOffset 5 and count 4, one byte is loaded (bitCount 16) and bits 5 to 8 are
            /// returned. That makes bitOffset 9, so the buffer shifts right by 9, leaving 7 bits at
            /// offset 0.
            /// </summary>
            internal int ReadBits(int count)
            {
                BitPosition += count;
                for (var missing = count - (bitCount - bitOffset); missing > 0; missing -= 8)
                {
                    // ReadByte returns -1 at end of input, and the checked cast turns that into an
                    // OverflowException instead of a run of one bits.
                    buffer |= checked((uint)stream.ReadByte()) << bitCount;
                    bitCount += 8;
                }

                var value = (int)(buffer >> bitOffset) & ((1 << count) - 1);
                bitOffset += count;
                if (bitCount == bitOffset)
                {
                    bitCount = bitOffset = 0;
                    buffer = 0U;
                    return value;
                }

                if (bitOffset >= 8)
                {
                    buffer >>= bitOffset;
                    bitCount -= bitOffset;
                    bitOffset = 0;
                }

                return value;
            }

            /// <summary>
            /// ReadBits leaves fewer than 8 unread bits, all from the last byte loaded, so this
            /// drops the rest of that byte. The next read then goes straight to the stream.
            /// </summary>
            internal void AlignToByte()
            {
                if (bitCount != bitOffset)
                {
                    BitPosition += bitCount - bitOffset;
                }
                bitCount = bitOffset = 0;
                buffer = 0U;
            }

            internal void ReadBytes(byte[] target, int offset, int count)
            {
                // Reads again until count bytes have been copied, and BitPosition only counts
                // bytes actually read.
                while (count > 0)
                {
                    var read = stream.Read(target, offset, count);
                    if (read <= 0)
                    {
                        throw new EndOfStreamException();
                    }

                    BitPosition += read << 3;
                    offset += read;
                    count -= read;
                }
            }
        }

        /// <summary>
        /// A circular buffer of the last Size output bytes. The field position marks where the next
        /// byte goes, so the byte d back sits at position minus d, wrapping to the end.
        /// </summary>
        private sealed class SlidingWindow
        {
            private byte[] buffer;
            private int position;

            internal int Size;
            internal long BytesWritten;

            internal SlidingWindow(int size)
            {
                Size = size;
                buffer = new byte[size];
            }

            internal void AddByte(byte value)
            {
                buffer[position++] = value;
                if (position >= Size)
                {
                    position = 0;
                }

                BytesWritten++;
            }

            /// <summary>
            /// When count is at least Size, only the last Size bytes are kept: they go in order
            /// from index 0 with position 0, which keeps the position-minus-d addressing correct.
            /// Otherwise the copy wraps, so with Size 10, position 8 and count 5, bytes go to
            /// indices 8 to 9 and then 0 to 2, leaving position at 3.
            /// </summary>
            internal void Write(byte[] source, int offset, int count)
            {
                BytesWritten += count;
                if (count >= Size)
                {
                    Array.Copy(source, offset + count - Size, buffer, 0, Size);
                    position = 0;
                    return;
                }

                if (position + count > Size)
                {
                    var firstPart = Size - position;
                    var secondPart = position + count - Size;
                    Array.Copy(source, offset, buffer, position, firstPart);
                    Array.Copy(source, offset + firstPart, buffer, 0, secondPart);
                    position = secondPart;
                    return;
                }

                Array.Copy(source, offset, buffer, position, count);
                position += count;
                if (position == Size)
                {
                    position = 0;
                }
            }

            /// <summary>
            /// Returns count bytes that start distance bytes back; CopyMatch keeps count at or
            /// below distance. For example, with Size 10, position 3, distance 5 and count 4,
            /// wrapped is 2, so indices 8 to 9 are copied and then 0 to 1.
            /// </summary>
            internal byte[] ReadRecent(int distance, int count)
            {
                var result = new byte[count];
                if (position >= distance)
                {
                    Array.Copy(buffer, position - distance, result, 0, count);
                    return result;
                }

                var wrapped = distance - position;
                if (wrapped >= count)
                {
                    Array.Copy(buffer, Size - wrapped, result, 0, count);
                    return result;
                }

                Array.Copy(buffer, Size - wrapped, result, 0, wrapped);
                Array.Copy(buffer, 0, result, wrapped, count - wrapped);

                return result;
            }
        }
    } //class
#pragma warning restore 0219
} //namespace
