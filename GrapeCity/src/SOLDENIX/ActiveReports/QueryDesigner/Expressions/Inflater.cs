/*
 * Decompresses a bit-packed stream made of blocks: stored blocks copied byte for byte, and
 * Huffman-coded blocks whose symbols are either literal bytes or length/distance back-references
 * into earlier output. CopyDecompressed wraps the input in an InflaterStream and pumps its output
 * to a destination stream. InflaterStream pulls bits through a BitReader and appends every
 * produced byte to an OutputWindow2 ring buffer, which is where back-references are resolved.
 * Decoding state persists between Read calls, so a long match or stored block can be delivered
 * across several calls.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal sealed class Inflater
	{
		public sealed class InflaterStream
		{
			private Inflater.BitReader bitReader;
			private BlockCodes blockCodes;
			/// <summary>
			/// Ring buffer of recent output; back-reference distances larger than its size are
			/// rejected in ReadFromBlock.
			/// </summary>
			private Inflater.OutputWindow2 window = new Inflater.OutputWindow2(32769);
			/// <summary>
			/// -1 means no block is in progress, and Read must parse a new header before producing
			/// more bytes.
			/// </summary>
			private int blockType = -1;
			private int copyDistance = -1;
			private bool isLastBlock;
			private int storedRemaining;
			private long blockStartPosition;
			private long blockEndPosition;
			private bool finished;
			/// <summary>
			/// Bytes of the current match not yet delivered; together with copyDistance it lets a
			/// match resume on the next ReadFromBlock call when the caller's buffer fills.
			/// </summary>
			private int copyRemaining;
			/// <summary>
			/// True once a Huffman block has decoded symbol 256; stored blocks set it up front so
			/// the Huffman path is skipped for them.
			/// </summary>
			private bool blockDone;
			public InflaterStream(System.IO.Stream stream)
			{
				this.bitReader = new Inflater.BitReader(stream);
			}
			/// <summary>
			/// Loops until count bytes are produced or the last block is exhausted, and may return
			/// fewer than count. When ReadFromBlock returns 0, the current block is treated as used
			/// up, and the next pass reads a fresh header.
			/// </summary>
			public int Read(byte[] buffer, int offset, int count)
			{
				if (count == 0 || this.finished)
				{
					return 0;
				}
				int i = 0;
				while (i < count)
				{
					if (this.blockType < 0)
					{
						if (this.finished)
						{
							return i;
						}
						this.finished = !this.ReadBlockHeader();
						if (this.blockType < 0)
						{
							continue;
						}
					}
					if (this.finished)
					{
						break;
					}
					int read = this.ReadFromBlock(buffer, offset + i, count - i);
					if (read > 0)
					{
						i += read;
					}
					else
					{
						this.blockType = -1;
					}
				}
				return i;
			}
			/// <summary>
			/// Returns false only when the block just finished was flagged as last. The block kind
			/// comes from a 3-bit field: 2 selects stored, 1 the DeflateTables.alop codes, and 4
			/// codes read from the stream.
			/// </summary>
			private bool ReadBlockHeader()
			{
				if (this.isLastBlock)
				{
					return false;
				}
				this.blockStartPosition = this.bitReader.totalBitsRead;
				this.isLastBlock = this.bitReader.ReadBits(1) > 0;
				this.blockType = this.bitReader.ReadBits(3);
				if (this.blockType == 2)
				{
					// Stored data starts on a byte boundary. After this alignment the 16-bit read
					// below consumes exactly two whole bytes, so the bit buffer ends up empty and
					// ReadRawBytes can read straight from the stream.
					this.bitReader.AlignToByte();
					int length = this.bitReader.ReadBits(16) ^ 53197;
					this.storedRemaining = length;
					this.blockCodes = null;
					this.blockDone = true;
				}
				else if (this.blockType == 1)
				{
					this.storedRemaining = 0;
					this.blockCodes = DeflateTables.alop;
					this.blockDone = false;
				}
				else if (this.blockType == 4)
				{
					PointPair[] literalCodes;
					PointPair[] distanceCodes;
					this.ReadDynamicCodes(this.bitReader, out literalCodes, out distanceCodes);
					this.storedRemaining = 0;
					this.blockCodes = DeflateTables.aloz(literalCodes, distanceCodes);
					this.blockDone = false;
				}
				this.blockEndPosition = this.bitReader.totalBitsRead;
				return true;
			}
			/// <summary>
			/// Returns the number of bytes written. For a stored block, 0 means its length is used
			/// up. For a Huffman block, 0 means symbol 256 was reached or blockDone was already
			/// set.
			/// </summary>
			private int ReadFromBlock(byte[] buffer, int offset, int count)
			{
				int start = offset;
				if (this.blockType == 2)
				{
					if (this.storedRemaining > 0)
					{
						int toCopy = Math.Min(count, this.storedRemaining);
						this.bitReader.ReadRawBytes(buffer, offset, toCopy);
						this.window.Write(buffer, offset, toCopy);
						this.storedRemaining -= toCopy;
						count -= toCopy;
						offset += toCopy;
					}
				}
				else if (!this.blockDone)
				{
					// A match left unfinished by the previous call is delivered before any new
					// symbol is decoded.
					if (this.copyRemaining > 0)
					{
						this.CopyMatch(buffer, ref offset, ref count);
					}
					if (count > 0)
					{
						do
						{
							int symbol = InflaterStream.DecodeSymbol(this.bitReader, this.blockCodes.alqa);
							this.blockDone = (symbol == 256);
							if (this.blockDone)
							{
								break;
							}
							if (symbol < 256)
							{
								buffer[offset++] = (byte)symbol;
								this.window.WriteByte((byte)symbol);
								count--;
							}
							else if (symbol <= 285)
							{
								int length = InflaterStream.DecodeLength(this.bitReader, symbol);
								int distance = InflaterStream.DecodeDistance(this.bitReader, this.blockCodes.alqb);
								// The distance must point inside both the window and the bytes
								// actually produced so far; for example, a distance of 5 after
								// only 3 output bytes throws.
								if (distance <= 0 || distance > this.window.size || (long)distance > this.window.totalWritten)
								{
									throw new InvalidDataException("Invalid back-reference distance in compressed data.");
								}
								this.copyDistance = distance;
								this.copyRemaining = length;
								this.CopyMatch(buffer, ref offset, ref count);
							}
						}
						while (count > 0);
					}
				}
				this.blockEndPosition = this.bitReader.totalBitsRead;
				return offset - start;
			}
			/// <summary>
			/// Delivers min(copyRemaining, count) bytes. When the match is longer than its distance
			/// it overlaps itself, so the fetched chunk is repeated: distance 2 over "ab" with
			/// length 5 yields "ab", "ab", then "a", giving "ababa". Each chunk is also written to
			/// the window, so a resumed match still reads the right bytes.
			/// </summary>
			private void CopyMatch(byte[] buffer, ref int offset, ref int count)
			{
				int length = Math.Min(this.copyRemaining, count);
				byte[] array = this.window.CopyLast(this.copyDistance, Math.Min(length, this.copyDistance));
				this.copyRemaining -= length;
				count -= length;
				while (length > array.Length)
				{
					System.Array.Copy(array, 0, buffer, offset, array.Length);
					length -= array.Length;
					offset += array.Length;
					this.window.Write(array, 0, array.Length);
				}
				System.Array.Copy(array, 0, buffer, offset, length);
				this.window.Write(array, 0, length);
				offset += length;
			}
			/// <summary>
			/// Discards up to count bytes through Read; returns false if the data ends before that
			/// many were skipped.
			/// </summary>
			public bool Skip(int count)
			{
				byte[] array = new byte[1024];
				while (count > 0)
				{
					int read = this.Read(array, 0, Math.Min(1024, count));
					if (read <= 0)
					{
						break;
					}
					count -= read;
				}
				return count <= 0;
			}
			public void Drain()
			{
				byte[] buffer = new byte[1024];
				while (this.Read(buffer, 0, 1024) > 0)
				{
				}
			}
			/// <summary>
			/// Walks from the given node, taking alpz on a 1 bit and alpy on a 0 bit, until a node
			/// with alpw set, and returns its alpx.
			/// </summary>
			private static int DecodeSymbol(Inflater.BitReader reader, HuffmanNode node)
			{
				while (node != null && !node.alpw)
				{
					node = ((reader.ReadBits(1) != 0) ? node.alpz : node.alpy);
				}
				return node.alpx;
			}
			private static int DecodeLength(Inflater.BitReader reader, int symbol)
			{
				// alpc gives the base length and the number of extra bits for the symbol; those
				// extra bits are added to the base.
				DeflateTables.alpc(symbol, out var baseLength, out var extraBits);
				return (extraBits > 0) ? (baseLength + reader.ReadBits(extraBits)) : baseLength;
			}
			private static int DecodeDistance(Inflater.BitReader reader, HuffmanNode tree)
			{
				// The decoded symbol indexes the parallel tables alot (base distance) and alou
				// (extra bit count).
				int i = InflaterStream.DecodeSymbol(reader, tree);

				int baseDistance = DeflateTables.alot[i];
				int extraBits = DeflateTables.alou[i];
				if (extraBits > 0)
				{
					baseDistance += reader.ReadBits(extraBits);
				}
				return baseDistance;
			}
			/// <summary>
			/// The header gives 257–288 literal lengths, 1–32 distance lengths and 4–19
			/// code-length-code lengths. The latter are read 3 bits each in the order from aloq;
			/// slots not read stay 0.
			/// </summary>
			private void ReadDynamicCodes(Inflater.BitReader reader, out PointPair[] literalCodes, out PointPair[] distanceCodes)
			{
				int literalCount = reader.ReadBits(5) + 257;
				int distanceCount = reader.ReadBits(5) + 1;
				int codeLengthCount = reader.ReadBits(4) + 4;
				int[] order = DeflateTables.aloq;
				int[] array = new int[19];
				for (int i = 0; i < codeLengthCount; i++)
				{
					array[order[i]] = reader.ReadBits(3);
				}
				HuffmanNode codeLengthTree = DeflateTables.alpa(DeflateTables.alox(array));
				// Both alphabets' lengths are decoded as one run, so a repeat code may span from
				// literal into distance lengths.
				int[] lengths = InflaterStream.ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
				literalCodes = new PointPair[literalCount];
				for (int i = 0; i < literalCount; i++)
				{
					literalCodes[i].Y = lengths[i];
				}
				DeflateTables.aloy(literalCodes);
				distanceCodes = new PointPair[distanceCount];
				for (int i = 0; i < distanceCount; i++)
				{
					distanceCodes[i].Y = lengths[i + literalCount];
				}
				DeflateTables.aloy(distanceCodes);
			}
			/// <summary>
			/// Symbols below 16 are lengths. 16 repeats the previous length 3–6 times, 17 gives
			/// 3–10 zeros and 18 gives 11–138 zeros; zeros need no writes because the array starts
			/// zeroed. Example: symbol 18 at i=10 with extra bits 5 means 16 zeros, covering
			/// entries 10 through 25, and the loop resumes at 26.
			/// </summary>
			private static int[] ReadCodeLengths(Inflater.BitReader reader, HuffmanNode tree, int count)
			{
				int[] array = new int[count];
				for (int i = 0; i < count; i++)
				{
					int symbol = InflaterStream.DecodeSymbol(reader, tree);
					if (symbol < 16)
					{
						array[i] = symbol;
						continue;
					}
					if (symbol == 16)
					{
						int repeat = reader.ReadBits(2) + 3;
						if (i == 0 || i + repeat > count)
						{
							throw new InvalidDataException("Invalid code length repeat in compressed data.");
						}
						for (int j = 0; j < repeat; j++)
						{
							array[i + j] = array[i - 1];
						}
						i += repeat - 1;
						continue;
					}
					if (symbol == 17)
					{
						int repeatZeros = reader.ReadBits(3) + 3;
						if (i + repeatZeros > count)
						{
							throw new InvalidDataException("Invalid code length repeat in compressed data.");
						}
						i += repeatZeros - 1;
						continue;
					}
					if (symbol == 18)
					{
						int zeros = reader.ReadBits(7) + 11;
						if (i + zeros > count)
						{
							throw new InvalidDataException("Invalid code length repeat in compressed data.");
						}
						i += zeros - 1;
						continue;
					}
				}
				return array;
			}
		}
		/// <summary>
		/// Bits are consumed least-significant first from bytes loaded on demand. At the end of the
		/// input, ReadByte returns -1 and the checked cast throws OverflowException.
		/// </summary>
		private sealed class BitReader
		{
			private uint bitBuffer;
			private int bitPosition;
			private int bitCount;
			private System.IO.Stream stream;
			internal long totalBitsRead;
			internal BitReader(System.IO.Stream stream)
			{
				this.stream = stream;
			}
			internal int ReadBits(int count)
			{
				// Counted before reading, so the total covers all requested bits.
				this.totalBitsRead += (long)count;
				for (int missing = count - (this.bitCount - this.bitPosition); missing > 0; missing -= 8)
				{
					this.bitBuffer |= checked((uint)this.stream.ReadByte()) << this.bitCount;
					this.bitCount += 8;
				}
				int value = (int)(this.bitBuffer >> this.bitPosition & (uint)((1 << count) - 1));
				this.bitPosition += count;
				int result;
				if (this.bitCount == this.bitPosition)
				{
					this.bitCount = (this.bitPosition = 0);
					this.bitBuffer = 0u;
					result = value;
				}
				else
				{
					// Consumed bits are shifted out so bitPosition stays below 8 between calls;
					// with that, a 16-bit read never needs more than 31 buffered bits.
					if (this.bitPosition >= 8)
					{
						this.bitBuffer >>= this.bitPosition;
						this.bitCount -= this.bitPosition;
						this.bitPosition = 0;
					}
					result = value;
				}
				return result;
			}
			/// <summary>
			/// Drops the unread bits of the current partial byte and counts them as read. Because
			/// whole bytes are loaded only on demand, the stream itself is then at a byte boundary.
			/// </summary>
			internal void AlignToByte()
			{
				if (this.bitCount != this.bitPosition)
				{
					checked
					{
						this.totalBitsRead += (long)(this.bitCount - this.bitPosition);
					}
				}
				this.bitCount = (this.bitPosition = 0);
				this.bitBuffer = 0u;
			}
			/// <summary>
			/// Reads directly from the stream, bypassing the bit buffer, so any bits still buffered
			/// would be skipped. Stream.Read may return fewer bytes than asked, hence the loop.
			/// </summary>
			internal void ReadRawBytes(byte[] buffer, int offset, int count)
			{
				int read = 0;
				while (read < count)
				{
					int n = this.stream.Read(buffer, offset + read, count - read);
					if (n <= 0)
					{
						throw new InvalidDataException("Unexpected end of stored block in compressed data.");
					}
					read += n;
				}
				checked
				{
					this.totalBitsRead += (long)((long)read << 3);
				}
			}
		}
		/// <summary>
		/// Circular history of output bytes; position is the next write index and totalWritten
		/// counts every byte ever written.
		/// </summary>
		private sealed class OutputWindow2
		{
			private byte[] buffer;
			private int position;
			internal int size;
			internal long totalWritten;
			internal OutputWindow2(int size)
			{
				this.size = size;
				this.buffer = new byte[size];
			}
			internal void WriteByte(byte value)
			{
				this.buffer[this.position++] = value;
				if (this.position >= this.size)
				{
					this.position = 0;
				}
				checked
				{
					this.totalWritten += unchecked((long)1);
				}
			}
			internal void Write(byte[] data, int offset, int count)
			{
				checked
				{
					this.totalWritten += (long)count;
				}
				// Only the last size bytes matter, so they are stored from index 0 and position
				// wraps to 0.
				if (count >= this.size)
				{
					System.Array.Copy(data, offset + count - this.size, this.buffer, 0, this.size);
					this.position = 0;
					return;
				}
				if (this.position + count > this.size)
				{
					int firstPart = this.size - this.position;
					System.Array.Copy(data, offset, this.buffer, this.position, firstPart);
					int secondPart = this.position + count - this.size;
					System.Array.Copy(data, offset + firstPart, this.buffer, 0, secondPart);
					this.position = secondPart;
					return;
				}
				System.Array.Copy(data, offset, this.buffer, this.position, count);
				checked
				{
					this.position += count;
				}
				if (this.position == this.size)
				{
					this.position = 0;
				}
			}
			/// <summary>
			/// Returns count bytes starting distance bytes before position; callers keep count at
			/// most distance. Example with size 32769: position 10, distance 30, count 25 gives
			/// wrapped=20, so 20 bytes come from index 32749 onward and 5 from index 0.
			/// </summary>
			internal byte[] CopyLast(int distance, int count)
			{
				byte[] array = new byte[count];
				if (this.position >= distance)
				{
					System.Array.Copy(this.buffer, this.position - distance, array, 0, count);
				}
				else
				{
					int wrapped = distance - this.position;
					if (wrapped < count)
					{
						System.Array.Copy(this.buffer, this.size - wrapped, array, 0, wrapped);
						System.Array.Copy(this.buffer, 0, array, wrapped, count - wrapped);
					}
					else
					{
						System.Array.Copy(this.buffer, this.size - wrapped, array, 0, count);
					}
				}
				return array;
			}
		}
		/// <summary>
		/// Reads in 81920-byte chunks until Read returns 0; neither stream is disposed here.
		/// </summary>
		public static void CopyDecompressed(System.IO.Stream input, System.IO.Stream output)
		{
			byte[] array = new byte[81920];
			Inflater.InflaterStream stream = new Inflater.InflaterStream(input);
			int read;
			while ((read = stream.Read(array, 0, array.Length)) > 0)
			{
				output.Write(array, 0, read);
			}
		}
	}
}
