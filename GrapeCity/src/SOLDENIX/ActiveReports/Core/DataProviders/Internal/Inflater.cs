/*
 * Decompresses a Huffman-coded stream made of blocks that are stored raw, use fixed code tables or
 * use tables read from the input. BitReader supplies bits least-significant first. InflateReader
 * reads one block header at a time and decodes literals and back-references into the caller's
 * buffer. It writes every output byte into the circular OutputWindow2 as well, so later matches
 * can copy from the last 32769 bytes. A match that does not fit in the caller's buffer is kept in
 * pendingLength and pendingDistance and finished on the next read call.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	internal sealed class Inflater
	{
		public sealed class InflateReader
		{
			private const int StoredBlockType = 10;

			private const int FixedBlockType = 14;

			private const int DynamicBlockType = 5;

			private BitReader bitReader;

			private HuffmanCodeSet codeSet;

			private OutputWindow2 window = new OutputWindow2(32769);

			private int blockType = -1;

			private bool isFinalBlock;

			private int storedRemaining;

			private long blockStartPosition;

			private long lastBitPosition;

			private bool endOfStream;

			private int pendingLength;

			private int pendingDistance = -1;

			private bool blockEnded;

			public InflateReader(Stream input)
			{
				bitReader = new BitReader(input);
			}

			/// <summary>
			/// Fills up to count bytes, crossing block boundaries as needed. A return of 0 from
			/// ReadFromBlock means the block is used up, so blockType is reset to -1 and the next
			/// header is read. Once the final block is done, endOfStream stays set and later calls
			/// return 0.
			/// </summary>
			public int ReadInflated(byte[] buffer, int offset, int count)
			{
				if (count == 0 || endOfStream)
				{
					return 0;
				}
				int total = 0;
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
					int read = ReadFromBlock(buffer, offset + total, count - total);
					if (read > 0)
					{
						total += read;
					}
					else
					{
						blockType = -1;
					}
				}
				return total;
			}

			private bool ReadBlockHeader()
			{
				// The final-block flag is checked before reading more input, so nothing past the
				// last block's data is read.
				if (isFinalBlock)
				{
					return false;
				}
				blockStartPosition = bitReader.BitsRead;
				isFinalBlock = bitReader.ReadBits(1) > 0;
				blockType = bitReader.ReadBits(4);
				if (blockType == StoredBlockType)
				{
					// AlignToByte drops fewer than 8 buffered bits, and the 16-bit length then
					// consumes exactly two bytes and empties the bit buffer. This is why ReadBytes
					// can take the raw bytes straight from the stream.
					bitReader.AlignToByte();
					storedRemaining = bitReader.ReadBits(16) ^ 33708;
					codeSet = null;
					// Setting blockEnded keeps the Huffman decoding branch of ReadFromBlock from
					// running for a stored block.
					blockEnded = true;
				}
				else if (blockType == FixedBlockType)
				{
					storedRemaining = 0;
					codeSet = HuffmanTables2.bekx;
					blockEnded = false;
				}
				else if (blockType == DynamicBlockType)
				{
					ReadDynamicTables(bitReader, out LengthPair[] literalLengths, out LengthPair[] distanceLengths);
					codeSet = HuffmanTables2.belh(literalLengths, distanceLengths);
					storedRemaining = 0;
					blockEnded = false;
				}
				lastBitPosition = bitReader.BitsRead;
				return true;
			}

			/// <summary>
			/// Returns the number of bytes written, which is 0 only once the block has no more
			/// output. A match cut short by a full buffer resumes first through CopyMatch.
			/// </summary>
			private int ReadFromBlock(byte[] buffer, int offset, int count)
			{
				int start = offset;
				if (blockType == StoredBlockType)
				{
					if (storedRemaining > 0)
					{
						int length = Math.Min(count, storedRemaining);
						bitReader.ReadBytes(buffer, offset, length);
						window.WriteBytes(buffer, offset, length);
						storedRemaining -= length;
						count -= length;
						offset += length;
					}
				}
				else if (!blockEnded)
				{
					if (pendingLength > 0)
					{
						CopyMatch(buffer, ref offset, ref count);
					}
					if (count > 0)
					{
						do
						{
							int symbol = ReadSymbol(bitReader, codeSet.bemi);
							// Symbol 256 ends the block; the next call then returns 0 and
							// ReadInflated reads a new header.
							blockEnded = (symbol == 256);
							if (blockEnded)
							{
								break;
							}
							if (symbol < 256)
							{
								buffer[offset++] = (byte)symbol;
								window.PutByte((byte)symbol);
								count--;
							}
							else if (symbol <= 285)
							{
								int length = ReadLength(bitReader, symbol);
								int distance = ReadDistance(bitReader, codeSet.bemj);
								// A distance of zero or beyond the window would index outside the
								// history, so it is rejected before any copy.
								if (distance <= 0 || distance > window.Size)
								{
									throw new InvalidDataException("Invalid match distance in compressed data.");
								}
								pendingDistance = distance;
								pendingLength = length;
								CopyMatch(buffer, ref offset, ref count);
							}
							else
							{
								throw new InvalidDataException("Invalid literal/length symbol in compressed data.");
							}
						}
						while (count > 0);
					}
				}
				lastBitPosition = bitReader.BitsRead;
				return offset - start;
			}

			/// <summary>
			/// Copies the pending match. When the match is longer than its distance, the history
			/// chunk repeats. For example, with distance 3 and length 7, a 3-byte chunk is written
			/// twice and its first byte once more. Each piece also goes into the window. Because of
			/// this, a match resumed on a later call can reuse the same distance and get the next
			/// bytes.
			/// </summary>
			private void CopyMatch(byte[] buffer, ref int offset, ref int count)
			{
				int length = Math.Min(pendingLength, count);
				byte[] history = window.CopyFromHistory(pendingDistance, Math.Min(length, pendingDistance));
				count = count - length;
				pendingLength -= length;
				while (length > history.Length)
				{
					Array.Copy(history, 0, buffer, offset, history.Length);
					offset += history.Length;
					length -= history.Length;
					window.WriteBytes(history, 0, history.Length);
				}
				Array.Copy(history, 0, buffer, offset, length);
				offset += length;
				window.WriteBytes(history, 0, length);
			}

			/// <summary>
			/// Discards count decoded bytes in 1024-byte pieces and returns false if the data ends
			/// first.
			/// </summary>
			public bool SkipBytes(int count)
			{
				byte[] array = new byte[1024];
				while (count > 0)
				{
					int num = ReadInflated(array, 0, Math.Min(1024, count));
					if (num <= 0)
					{
						break;
					}
					count -= num;
				}
				return count <= 0;
			}

			public void Drain()
			{
				byte[] array = new byte[1024];
				do
				{
				}
				while (ReadInflated(array, 0, 1024) > 0);
			}

			private static int ReadSymbol(BitReader reader, HuffmanNode3 node)
			{
				// Walks the tree one bit at a time, going to bemh on 1 and bemg on 0, while beme
				// is set. A missing child yields null and is reported as a bad code.
				while (node != null && node.beme)
				{
					node = ((reader.ReadBits(1) > 0) ? node.bemh : node.bemg);
				}
				if (node == null)
				{
					throw new InvalidDataException("Invalid Huffman code in compressed data.");
				}
				return node.bemf;
			}

			private static int ReadLength(BitReader reader, int symbol)
			{
				HuffmanTables2.belk(symbol, out var baseLength, out var extraBits);
				if (extraBits > 0)
				{
					return baseLength + reader.ReadBits(extraBits);
				}
				return baseLength;
			}

			private static int ReadDistance(BitReader reader, HuffmanNode3 node)
			{
				int num = ReadSymbol(reader, node);
				// belb and belc are indexed by the decoded symbol to give a base value and a
				// number of extra bits to add.
				int result = HuffmanTables2.belb[num];
				int num2 = HuffmanTables2.belc[num];
				if (num2 > 0)
				{
					int num3 = reader.ReadBits(num2);
					return result + num3;
				}
				return result;
			}

			private void ReadDynamicTables(BitReader reader, out LengthPair[] literalLengths, out LengthPair[] distanceLengths)
			{
				// Header counts are read as biased values: 257 to 288 literal/length lengths, 1 to
				// 32 distance lengths and 4 to 19 code-length lengths. The code-length lengths are
				// placed in the order listed by beky, and any not read stay zero.
				int num = reader.ReadBits(5) + 257;
				int num2 = reader.ReadBits(5) + 1;
				int num3 = reader.ReadBits(4) + 4;
				int[] array = new int[19];
				for (int i = 0; i < num3; i++)
				{
					array[HuffmanTables2.beky[i]] = reader.ReadBits(3);
				}
				HuffmanNode3 codeLengthTree = HuffmanTables2.beli(HuffmanTables2.belf(array));
				// Both length sets are read as one sequence, so a repeat code can run from the
				// literal lengths into the distance lengths. The sequence is then split at num.
				int[] array2 = ReadCodeLengths(reader, codeLengthTree, num + num2);
				literalLengths = new LengthPair[num];
				for (int j = 0; j < num; j++)
				{
					literalLengths[j].bemd = array2[j];
				}
				HuffmanTables2.belg(literalLengths);
				distanceLengths = new LengthPair[num2];
				for (int k = 0; k < num2; k++)
				{
					distanceLengths[k].bemd = array2[k + num];
				}
				HuffmanTables2.belg(distanceLengths);
			}

			private static int[] ReadCodeLengths(BitReader reader, HuffmanNode3 tree, int count)
			{
				int[] array = new int[count];
				for (int index = 0; index < count; index++)
				{
					int num = ReadSymbol(reader, tree);
					if (num < 16)
					{
						array[index] = num;
					}
					else
					{
						// Symbol 16 repeats the previous length 3 to 6 times. For example, at
						// index 5 with extra bits 2, array[4] is copied into indexes 5 to 9 and
						// the loop resumes at 10.
						if (num == 16)
						{
							int num3 = reader.ReadBits(2) + 3;
							if (index == 0 || index + num3 > count)
							{
								throw new InvalidDataException("Invalid code length repeat in compressed data.");
							}
							for (int i = 0; i < num3; i++)
							{
								array[index + i] = array[index - 1];
							}
							index = index + num3 - 1;
						}
						else if (num == 17)
						{
							int num4 = reader.ReadBits(3) + 3;
							if (index + num4 > count)
							{
								throw new InvalidDataException("Invalid code length repeat in compressed data.");
							}
							index += num4 - 1;
						}
						else if (num == 18)
						{
							int num5 = reader.ReadBits(7) + 11;
							if (index + num5 > count)
							{
								throw new InvalidDataException("Invalid code length repeat in compressed data.");
							}
							index += num5 - 1;
						}
					}
				}
				return array;
			}
		}

		private sealed class BitReader
		{
			private Stream stream;

			internal long BitsRead;

			private int bitCount;

			private uint bitBuffer;

			private int bitOffset;

			internal BitReader(Stream input)
			{
				stream = input;
			}

			/// <summary>
			/// Adds whole bytes above the unread bits until count bits are available. For example,
			/// with bitCount 8, bitOffset 5 and count 6, one byte is loaded (bitCount 16) and bits
			/// 5 to 10 are returned. The buffer is then shifted by 11, leaving bitCount 5 and
			/// bitOffset 0. At end of input, ReadByte returns -1 and the checked cast throws
			/// OverflowException.
			/// </summary>
			internal int ReadBits(int count)
			{
				BitsRead += count;
				for (int num = count - (bitCount - bitOffset); num > 0; num -= 8)
				{
					bitBuffer |= checked((uint)stream.ReadByte()) << bitCount;
					bitCount += 8;
				}
				int result = (int)(bitBuffer >> bitOffset) & ((1 << count) - 1);
				bitOffset += count;
				if (bitCount == bitOffset)
				{
					bitCount = bitOffset = 0;
					bitBuffer = 0u;
					return result;
				}
				if (bitOffset >= 8)
				{
					bitBuffer >>= bitOffset;
					bitCount -= bitOffset;
					bitOffset = 0;
					return result;
				}
				return result;
			}

			internal void AlignToByte()
			{
				if (bitCount != bitOffset)
				{
					BitsRead += bitCount - bitOffset;
				}
				bitCount = bitOffset = 0;
				bitBuffer = 0u;
			}

			internal void ReadBytes(byte[] buffer, int offset, int count)
			{
				// Reads again until count bytes have been copied; a stream that ends first throws.
				while (count > 0)
				{
					int num = stream.Read(buffer, offset, count);
					if (num <= 0)
					{
						throw new EndOfStreamException();
					}
					BitsRead += num << 3;
					offset += num;
					count -= num;
				}
			}
		}

		private sealed class OutputWindow2
		{
			private byte[] buffer;

			private int position;

			internal int Size;

			internal long TotalWritten;

			internal OutputWindow2(int size)
			{
				Size = size;
				buffer = new byte[size];
			}

			/// <summary>
			/// position wraps to 0 on reaching Size, so the buffer always holds the most recent
			/// Size bytes.
			/// </summary>
			internal void PutByte(byte value)
			{
				buffer[position++] = value;
				if (position >= Size)
				{
					position = 0;
				}
				TotalWritten++;
			}

			internal void WriteBytes(byte[] data, int offset, int count)
			{
				int num;
				// A write of at least Size bytes keeps only its last Size bytes.
				if (count >= Size)
				{
					Array.Copy(data, offset + count - Size, buffer, 0, Size);
					position = 0;
				}
				else
				{
					// A write that would run past the end is split. For example, with Size 10,
					// position 8 and count 5, two bytes fill slots 8 and 9, three go to 0 to 2,
					// and position becomes 3.
					if (position + count > Size)
					{
						int num2 = Size - position;
						Array.Copy(data, offset, buffer, position, num2);
						num = position + count - Size;
						Array.Copy(data, offset + num2, buffer, 0, num);
						position = num;
					}
					else
					{
						Array.Copy(data, offset, buffer, position, count);
						if ((position += count) == Size)
						{
							position = 0;
						}
					}
				}
				TotalWritten += count;
			}

			internal byte[] CopyFromHistory(int distance, int length)
			{
				byte[] array = new byte[length];
				// If the match starts before the current position, one contiguous copy is enough.
				// Otherwise num bytes come from the end of the buffer and the rest from its start.
				// CopyMatch never asks for more than distance bytes, so the copy stops before
				// position.
				if (position >= distance)
				{
					Array.Copy(buffer, position - distance, array, 0, length);
				}
				else
				{
					int num = distance - position;
					if (num < length)
					{
						Array.Copy(buffer, Size - num, array, 0, num);
						Array.Copy(buffer, 0, array, num, length - num);
					}
					else
					{
						Array.Copy(buffer, Size - num, array, 0, length);
					}
				}
				return array;
			}
		}

		/// <summary>
		/// Decodes all of input into output in chunks of up to 81920 bytes, stopping at the first
		/// read that returns 0.
		/// </summary>
		public static void Decompress(Stream input, Stream output)
		{
			byte[] array = new byte[81920];
			InflateReader reader = new InflateReader(input);
			while (true)
			{
				int num = reader.ReadInflated(array, 0, array.Length);
				if (num > 0)
				{
					output.Write(array, 0, num);
					continue;
				}
				break;
			}
		}
	}
}
