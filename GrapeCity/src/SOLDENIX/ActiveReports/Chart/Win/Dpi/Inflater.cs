/*
 * Decompresses a Huffman-coded, LZ77-style block stream. Inflate repeatedly pulls decoded bytes
 * from InflaterCore.ReadDecoded into a fixed buffer and writes them to the output. InflaterCore
 * reads a block header, then either copies stored bytes or decodes literal and length/distance
 * symbols. It keeps its place between calls, so a caller can ask for any amount at a time.
 * BitReader supplies bits least-significant first and counts its position in bits, and
 * OutputWindow2 is the ring of recent output that back-references copy from.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi;

internal sealed class Inflater
{
	public static void Inflate(Stream input, Stream output)
	{
		byte[] buffer = new byte[81920];
		InflaterCore core = new InflaterCore(input);
		while (true)
		{
			int read = core.ReadDecoded(buffer, 0, buffer.Length);
			// A result of zero or less means the last block has been fully read.
			if (read <= 0)
			{
				break;
			}
			output.Write(buffer, 0, read);
		}
	}

	public sealed class InflaterCore
	{
		private const int StoredBlock = 2;

		private const int DynamicBlock = 4;

		private const int FixedBlock = 5;

		private const int EndOfBlock = 256;

		private BitReader reader;

		private HuffmanDecoder decoder;

		private bool isFinalBlock;

		/// <summary>
		/// Bytes still to copy from the current stored block.
		/// </summary>
		private int storedRemaining;

		private long blockStartBit;

		private long blockEndBit;

		private bool endOfStream;

		/// <summary>
		/// Part of a match left unwritten because the caller's buffer filled; the next ReadBlock
		/// resumes it using pendingDistance.
		/// </summary>
		private int pendingLength;

		private bool blockEnded;

		/// <summary>
		/// Keeps the last 32769 decoded bytes, so distances can reach output that earlier calls
		/// already returned.
		/// </summary>
		private OutputWindow2 window = new OutputWindow2(32769);

		/// <summary>
		/// -1 means no block is open, so ReadDecoded must read a header before it decodes.
		/// </summary>
		private int blockType = -1;

		private int pendingDistance = -1;

		public InflaterCore(Stream input)
		{
			reader = new BitReader(input);
		}

		/// <summary>
		/// Fills up to count bytes across block boundaries: each time ReadBlock returns zero, the
		/// block is closed and the next header is read. It returns fewer than count only when the
		/// last block is exhausted, and returns 0 from then on.
		/// </summary>
		public int ReadDecoded(byte[] buffer, int offset, int count)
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
				int read = ReadBlock(buffer, offset + total, count - total);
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

		private bool ReadBlockHeader()
		{
			// After the block flagged as final has been read, this returns false, and ReadDecoded
			// turns that into end of stream.
			if (isFinalBlock)
			{
				return false;
			}
			blockStartBit = reader.Position;
			isFinalBlock = reader.ReadBits(1) > 0;
			blockType = reader.ReadBits(3);
			if (blockType == StoredBlock)
			{
				// Stored data starts on a byte boundary. After the 16-bit length the bit buffer is
				// empty, so ReadBytes can read straight from the stream.
				reader.AlignToByte();
				storedRemaining = reader.ReadBits(16) ^ 47306;
				decoder = null;
				// A stored block never takes the symbol path in ReadBlock; only storedRemaining
				// drives it.
				blockEnded = true;
			}
			else if (blockType == FixedBlock)
			{
				storedRemaining = 0;
				decoder = DeflateTables.afzi;
				blockEnded = false;
			}
			else if (blockType == DynamicBlock)
			{
				ReadDynamicTables(reader, out RangePair[] literalLengths, out RangePair[] distanceLengths);
				decoder = DeflateTables.afzs(literalLengths, distanceLengths);
				storedRemaining = 0;
				blockEnded = false;
			}
			blockEndBit = reader.Position;
			return true;
		}

		/// <summary>
		/// Writes at most count bytes and returns how many it wrote; 0 tells ReadDecoded the block
		/// is finished. Every byte also goes into the window so later distances can refer to it.
		/// </summary>
		private int ReadBlock(byte[] buffer, int offset, int count)
		{
			int start = offset;
			if (blockType == StoredBlock)
			{
				if (storedRemaining > 0)
				{
					int chunk = Math.Min(count, storedRemaining);
					reader.ReadBytes(buffer, offset, chunk);
					window.WriteBytes(buffer, offset, chunk);
					storedRemaining -= chunk;
					count -= chunk;
					offset += chunk;
				}
			}
			else if (!blockEnded)
			{
				// First finishes any match that the previous call cut short.
				if (pendingLength > 0)
				{
					CopyMatch(buffer, ref offset, ref count);
				}
				if (count > 0)
				{
					do
					{
						int symbol = DecodeSymbol(reader, decoder.agat);
						blockEnded = symbol == EndOfBlock;
						if (blockEnded)
						{
							break;
						}
						// Symbols below 256 are literal bytes, 256 ends the block, and 257 through
						// 285 start a length/distance match.
						if (symbol < 256)
						{
							buffer[offset++] = (byte)symbol;
							window.WriteByte((byte)symbol);
							count--;
							continue;
						}
						if (symbol <= 285)
						{
							int length = ReadLength(reader, symbol);
							int distance = ReadDistance(reader, decoder.agau);
							pendingDistance = distance;
							pendingLength = length;
							CopyMatch(buffer, ref offset, ref count);
						}
					}
					while (count > 0);
				}
			}
			blockEndBit = reader.Position;
			return offset - start;
		}

		/// <summary>
		/// Copies min(pendingLength, count) bytes. When the distance is shorter than the length,
		/// the same history slice repeats: with distance 2 and length 5 after "ab", the output is
		/// "ababa". Anything not copied stays in pendingLength for the next call.
		/// </summary>
		private void CopyMatch(byte[] buffer, ref int offset, ref int count)
		{
			int length = Math.Min(pendingLength, count);
			byte[] history = window.ReadFromHistory(pendingDistance, Math.Min(length, pendingDistance));
			count -= length;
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
		/// Decodes and discards up to count bytes; returns false if the stream ends first.
		/// </summary>
		public bool SkipBytes(int count)
		{
			byte[] buffer = new byte[1024];
			int read;
			while (count > 0 && (read = ReadDecoded(buffer, 0, Math.Min(1024, count))) > 0)
			{
				count -= read;
			}
			return count <= 0;
		}

		public void Discard()
		{
			byte[] buffer = new byte[1024];
			while (ReadDecoded(buffer, 0, 1024) > 0)
			{
			}
		}

		private static int DecodeSymbol(BitReader reader, HuffmanNode node)
		{
			while (node != null && !node.agap)
			{
				// Follows agas on a 1 bit and agar on a 0 bit, until it reaches a node with agap
				// set; that node's agaq is the symbol.
				node = reader.ReadBits(1) > 0 ? node.agas : node.agar;
			}
			return node.agaq;
		}

		private static int ReadLength(BitReader reader, int symbol)
		{
			// The symbol gives a base length and a number of extra bits, whose value is added to
			// the base.
			DeflateTables.afzv(symbol, out int baseLength, out int extraBits);
			if (extraBits > 0)
			{
				return baseLength + reader.ReadBits(extraBits);
			}
			return baseLength;
		}

		private static int ReadDistance(BitReader reader, HuffmanNode node)
		{
			int code = DecodeSymbol(reader, node);
			int baseDistance = DeflateTables.afzm[code];
			int extraBits = DeflateTables.afzn[code];
			if (extraBits <= 0)
			{
				return baseDistance;
			}
			int extra = reader.ReadBits(extraBits);
			return baseDistance + extra;
		}

		private void ReadDynamicTables(BitReader reader, out RangePair[] literalLengths, out RangePair[] distanceLengths)
		{
			// From the header: 257 to 288 literal/length lengths, 1 to 32 distance lengths, and 4
			// to 19 code-length lengths.
			int literalCount = reader.ReadBits(5) + 257;
			int distanceCount = reader.ReadBits(5) + 1;
			int codeLengthCount = reader.ReadBits(4) + 4;
			int[] order = DeflateTables.afzj;
			int[] codeLengthLengths = new int[19];
			// Code-length lengths arrive in the order given by DeflateTables.afzj; any entry that
			// is not sent stays 0.
			for (int i = 0; i < codeLengthCount; i++)
			{
				codeLengthLengths[order[i]] = reader.ReadBits(3);
			}
			HuffmanNode codeLengthTree = DeflateTables.afzt(DeflateTables.afzq(codeLengthLengths));
			// Literal and distance lengths are read as one run, so a repeat can cross the
			// boundary. The first literalCount lengths go to literals and the rest go to
			// distances.
			int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
			literalLengths = new RangePair[literalCount];
			for (int i = 0; i < literalCount; i++)
			{
				literalLengths[i].Second = lengths[i];
			}
			DeflateTables.afzr(literalLengths);
			distanceLengths = new RangePair[distanceCount];
			for (int i = 0; i < distanceCount; i++)
			{
				distanceLengths[i].Second = lengths[i + literalCount];
			}
			DeflateTables.afzr(distanceLengths);
		}

		private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
		{
			int[] lengths = new int[count];
			for (int i = 0; i < count; i++)
			{
				int symbol = DecodeSymbol(reader, tree);
				// Symbols 0 to 15 are lengths. 16 repeats the previous length 3 to 6 times, 17
				// skips 3 to 10 entries, and 18 skips 11 to 138; skipped entries stay 0. For
				// example, 16 followed by the bits 01 gives repeat 4, and i advances by 3 because
				// the loop adds the fourth.
				if (symbol < 16)
				{
					lengths[i] = symbol;
				}
				else if (symbol == 16)
				{
					int repeat = reader.ReadBits(2) + 3;
					for (int j = 0; j < repeat; j++)
					{
						lengths[i + j] = lengths[i - 1];
					}
					i += repeat - 1;
				}
				else if (symbol == 17)
				{
					int zeros = reader.ReadBits(3) + 3;
					i += zeros - 1;
				}
				else if (symbol == 18)
				{
					int zeros = reader.ReadBits(7) + 11;
					i += zeros - 1;
				}
			}
			return lengths;
		}
	}

	private sealed class BitReader
	{
		private uint bits;

		private int consumed;

		private int available;

		private Stream stream;

		internal long Position;

		internal BitReader(Stream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// Returns count bits, least significant first, loading whole bytes above the unread bits
		/// as needed. From empty, ReadBits(3) loads one byte and returns its low 3 bits. A
		/// following ReadBits(5) loads nothing, takes bits 3 to 7, and then clears the buffer
		/// because consumed equals available. Past end of stream, ReadByte gives -1 and the checked
		/// cast throws OverflowException.
		/// </summary>
		internal int ReadBits(int count)
		{
			Position += count;
			for (int missing = count - (available - consumed); missing > 0; missing -= 8)
			{
				bits |= checked((uint)stream.ReadByte()) << available;
				available += 8;
			}
			int value = (int)(bits >> consumed) & ((1 << count) - 1);
			consumed += count;
			if (available == consumed)
			{
				available = consumed = 0;
				bits = 0u;
				return value;
			}
			// Shifts out the used whole bytes so the 32-bit buffer has room for the next load.
			if (consumed >= 8)
			{
				bits >>= consumed;
				available -= consumed;
				consumed = 0;
			}
			return value;
		}

		/// <summary>
		/// Drops the unread bits of the current byte but still counts them in Position.
		/// </summary>
		internal void AlignToByte()
		{
			if (available != consumed)
			{
				Position += available - consumed;
			}
			available = consumed = 0;
			bits = 0u;
		}

		internal void ReadBytes(byte[] buffer, int offset, int count)
		{
			// Reads again until count bytes have been copied; a stream that ends first throws.
			while (count > 0)
			{
				int read = stream.Read(buffer, offset, count);
				if (read <= 0)
				{
					throw new EndOfStreamException();
				}
				// Position counts bits, so each byte adds 8.
				Position += read << 3;
				offset += read;
				count -= read;
			}
		}
	}

	/// <summary>
	/// Ring buffer of recent output; position is the next write index and wraps to 0 at Size.
	/// </summary>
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

		internal void WriteByte(byte value)
		{
			buffer[position++] = value;
			if (position >= Size)
			{
				position = 0;
			}
			TotalWritten++;
		}

		internal void WriteBytes(byte[] source, int offset, int count)
		{
			TotalWritten += count;
			// A write at least as long as the window keeps only its last Size bytes.
			if (count >= Size)
			{
				Array.Copy(source, offset + count - Size, buffer, 0, Size);
				position = 0;
				return;
			}
			// Example: with Size 10, position 8 and count 5, two bytes go to slots 8 and 9, three
			// go to 0 to 2, and position becomes 3.
			if (position + count > Size)
			{
				int first = Size - position;
				int rest = position + count - Size;
				Array.Copy(source, offset, buffer, position, first);
				Array.Copy(source, offset + first, buffer, 0, rest);
				position = rest;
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
		/// Returns count bytes that start distance bytes before position, reading across the wrap.
		/// With Size 10, position 3, distance 5 and count 4, wrapped is 2, so slots 8 and 9, then 0
		/// and 1, are returned. CopyMatch keeps count no larger than distance.
		/// </summary>
		internal byte[] ReadFromHistory(int distance, int count)
		{
			byte[] result = new byte[count];
			if (position >= distance)
			{
				Array.Copy(buffer, position - distance, result, 0, count);
				return result;
			}
			int wrapped = distance - position;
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
}
