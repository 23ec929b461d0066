/*
 * Computes a 16-byte MD5 digest, or a lighter hash that runs only the first MD5 round, over a byte
 * array or a stream. The public methods choose a block transform and pass it to Compute. Compute
 * feeds each full 64-byte block through the transform while counting the bits seen, then hands the
 * leftover bytes to Finalize. Finalize pads them, appends the bit length and runs the last one or
 * two blocks. The only state is the immutable MD5Digest passed from call to call, so every method
 * is static and nothing is kept between calls.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// MD5 compute implementation .
	/// </summary>
	public static class HashCalculator
	{
		#region API Region

		/// <summary>
		/// Compute MD5 hash on specified stream.
		/// </summary>
		/// <param name="stream">The stream with data.</param>
		/// <returns>The computed MD5 hash.</returns>
		public static byte[] ComputeMD5(Stream stream)
		{
			// The stream is read from its current position until Read returns 0; nothing here
			// seeks or disposes it.
			return Compute(stream, TransformMD5);
		}

		/// <summary>
		/// Compute MD5 hash of the specified data.
		/// </summary>
		/// <param name="stream">The data as array of bytes.</param>
		/// <returns>The computed MD5 hash.</returns>
		public static byte[] ComputeMD5(byte[] stream)
		{
			return Compute(stream, TransformMD5);
		}

		/// <summary>
		/// Compute simple hash on specified stream.
		/// </summary>
		/// <param name="stream">The stream with data.</param>
		/// <returns>The computed hash string .</returns>
		public static string ComputeSimpleStringHash(Stream stream)
		{
			// BitConverter.ToString yields pairs like "0A-1B-…"; removing the dashes leaves 32
			// uppercase hex characters for the 16-byte result.
			return BitConverter.ToString(Compute(stream, TransformSimple)).Replace("-", String.Empty);
		}

		/// <summary>
		/// Compute simple hash of the specified data.
		/// </summary>
		/// <param name="stream">The data as array of bytes.</param>
		/// <returns>The computed hash string.</returns>
		public static string ComputeSimpleStringHash(byte[] stream)
		{
			return BitConverter.ToString(Compute(stream, TransformSimple)).Replace("-", String.Empty);
		}


		/// <summary>
		/// Uses the same padding and length suffix as MD5, but each block gets only the 16
		/// round-one steps, so the bytes differ from ComputeMD5 for the same input.
		/// </summary>
		public static byte[] ComputeSimpleHash(Stream stream)
		{
			return Compute(stream, TransformSimple);
		}


		public static byte[] ComputeSimpleHash (byte []stream )
		{
			return Compute(stream, TransformSimple);
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Starting values of the four state words; both Compute overloads begin every run from
		/// them.
		/// </summary>
		private const uint
			InitState0 = 0x67452301,
			InitState1 = 0xefcdab89,
			InitState2 = 0x98badcfe,
			InitState3 = 0x10325476;

		/// <summary>
		/// Left-rotation amounts per step: Sxy belongs to round x and is reused every fourth step
		/// within that round.
		/// </summary>
		private const int
			S11 = 7,
			S12 = 12,
			S13 = 17,
			S14 = 22,
			S21 = 5,
			S22 = 9,
			S23 = 14,
			S24 = 20,
			S31 = 4,
			S32 = 11,
			S33 = 16,
			S34 = 23,
			S41 = 6,
			S42 = 10,
			S43 = 15,
			S44 = 21;
		/// <summary>
		/// Additive constants, one per step in order; T01–T16 serve round one and so are the only
		/// ones TransformSimple uses.
		/// </summary>
		private const uint
					T01 = 0xd76aa478,
					T02 = 0xe8c7b756,
					T03 = 0x242070db,
					T04 = 0xc1bdceee,
					T05 = 0xf57c0faf,
					T06 = 0x4787c62a,
					T07 = 0xa8304613,
					T08 = 0xfd469501,
					T09 = 0x698098d8,
					T10 = 0x8b44f7af,
					T11 = 0xffff5bb1,
					T12 = 0x895cd7be,
					T13 = 0x6b901122,
					T14 = 0xfd987193,
					T15 = 0xa679438e,
					T16 = 0x49b40821,
					T17 = 0xf61e2562,
					T18 = 0xc040b340,
					T19 = 0x265e5a51,
					T20 = 0xe9b6c7aa,
					T21 = 0xd62f105d,
					T22 = 0x02441453,
					T23 = 0xd8a1e681,
					T24 = 0xe7d3fbc8,
					T25 = 0x21e1cde6,
					T26 = 0xc33707d6,
					T27 = 0xf4d50d87,
					T28 = 0x455a14ed,
					T29 = 0xa9e3e905,
					T30 = 0xfcefa3f8,
					T31 = 0x676f02d9,
					T32 = 0x8d2a4c8a,
					T33 = 0xfffa3942,
					T34 = 0x8771f681,
					T35 = 0x6d9d6122,
					T36 = 0xfde5380c,
					T37 = 0xa4beea44,
					T38 = 0x4bdecfa9,
					T39 = 0xf6bb4b60,
					T40 = 0xbebfbc70,
					T41 = 0x289b7ec6,
					T42 = 0xeaa127fa,
					T43 = 0xd4ef3085,
					T44 = 0x04881d05,
					T45 = 0xd9d4d039,
					T46 = 0xe6db99e5,
					T47 = 0x1fa27cf8,
					T48 = 0xc4ac5665,
					T49 = 0xf4292244,
					T50 = 0x432aff97,
					T51 = 0xab9423a7,
					T52 = 0xfc93a039,
					T53 = 0x655b59c3,
					T54 = 0x8f0ccc92,
					T55 = 0xffeff47d,
					T56 = 0x85845dd1,
					T57 = 0x6fa87e4f,
					T58 = 0xfe2ce6e0,
					T59 = 0xa3014314,
					T60 = 0x4e0811a1,
					T61 = 0xf7537e82,
					T62 = 0xbd3af235,
					T63 = 0x2ad7d2bb,
					T64 = 0xeb86d391;

		/// <summary>
		/// 64 bytes hold sixteen 32-bit words, which is what ByteToDWord and the x[0]..x[15]
		/// indexing in the transforms expect.
		/// </summary>
		private const int BlockSize = 64;

		/// <summary>
		/// Four-word chaining state; the transforms return a new instance instead of changing the
		/// one passed in.
		/// </summary>
		private struct MD5Digest
		{
			public readonly uint StateA, StateB, StateC, StateD;

			public MD5Digest(uint a, uint b, uint c, uint d)
			{
				StateA = a;
				StateB = b;
				StateC = c;
				StateD = d;
			}
		}

		/// <summary>
		/// Copies the data into block 64 bytes at a time. A full block is transformed at once,
		/// while a shorter or empty tail stays in block and ends the loop. Example: 130 bytes gives
		/// two transformed blocks, then chunkSize 2 and 1040 bits go to Finalize. When data.Length
		/// is a multiple of 64, the extra pass finds chunkSize 0 and breaks, so Finalize pads an
		/// empty tail.
		/// </summary>
		private static byte[] Compute(byte[] data, Func<MD5Digest, byte[], MD5Digest> transformFunc)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			var state = new MD5Digest(InitState0, InitState1, InitState2, InitState3);
			ulong length = 0;

			var block = new byte[BlockSize];
			var src = 0;
			int chunkSize;
			do
			{
				chunkSize = Math.Min(data.Length - src, BlockSize);
				if (chunkSize == 0)
					break;
				Array.Copy(data, src, block, 0, chunkSize);
				src += chunkSize;
				if (chunkSize == BlockSize)
				{
					state = transformFunc(state, block);
				}
				// Bits are counted per chunk; a chunk is at most 64 bytes, so the shifted value is
				// at most 512.
				length += (uint)(chunkSize << 3);
			} while (chunkSize == BlockSize);

			return Finalize(state, chunkSize, block, length, transformFunc);
		}

		/// <summary>
		/// Reads 64-byte blocks until the stream ends; a short read in the middle of the stream is
		/// followed by further reads until the block is full.
		/// </summary>
		private static byte[] Compute(Stream stream, Func<MD5Digest, byte[], MD5Digest> transformFunc)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			var state = new MD5Digest(InitState0, InitState1, InitState2, InitState3);
			ulong length = 0;

			var block = new byte[BlockSize];
			int chunkSize;
			do
			{
				chunkSize = 0;
				int count;
				// Read may return fewer bytes than requested, so reading repeats until the block
				// is full or Read returns 0; a block is only left short at the end of the stream.
				while (chunkSize < BlockSize && (count = stream.Read(block, chunkSize, BlockSize - chunkSize)) > 0)
				{
					chunkSize += count;
				}
				if (chunkSize == BlockSize)
				{
					state = transformFunc(state, block);
				}
				length += (uint)(chunkSize << 3);
			} while (chunkSize == BlockSize);

			return Finalize(state, chunkSize, block, length, transformFunc);
		}

		/// <summary>
		/// length is the number of tail bytes already in block (0–63). Byte 0x80 follows them,
		/// zeros fill the rest, and the 64-bit bit count goes into bytes 56–63. A tail of 56 bytes
		/// or more leaves no room for the count, so the padded block is transformed and a zeroed
		/// second block carries the count. Example: a 20-byte tail needs one transform, a 60-byte
		/// tail two.
		/// </summary>
		private static byte[] Finalize(MD5Digest state, int length, byte[] block, ulong bitLength, Func<MD5Digest, byte[], MD5Digest> transformFunc)
		{
			for (var i = length; i < BlockSize; i++)
			{
				if (i == length)
				{
					block[i] = 0x80;
				}
				else
				{
					block[i] = 0x00;
				}
			}

			// Low 32 bits come first and each word is written low byte first, giving an 8-byte
			// little-endian count.
			var lengthBytes = DWordToByte(new[] { (uint)(bitLength & 0xFFFFFFFF), (uint)(bitLength >> 32 & 0xFFFFFFFF) });

			if (length < 56)
			{
				lengthBytes.CopyTo(block, 56);
				state = transformFunc(state, block);
			}
			else
			{
				state = transformFunc(state, block);
				Array.Clear(block, 0, BlockSize);
				lengthBytes.CopyTo(block, 56);
				state = transformFunc(state, block);
			}

			// Result is 16 bytes: the words A, B, C, D in turn, each low byte first.
			return DWordToByte(new[] { state.StateA, state.StateB, state.StateC, state.StateD });
		}

		/// <summary>
		/// The shift amounts passed in are 4–23, so both shifts stay within 1..31.
		/// </summary>
		private static uint RotateLeft(uint x, int n)
		{
			return (x << n) | (x >> 32 - n);
		}

		/// <summary>
		/// For each bit, the function takes c where b is 1 and d where b is 0. The result plus x
		/// and ac is added to a, rotated by s, then b is added; a is updated through ref. uint
		/// additions wrap modulo 2^32 in unchecked context.
		/// </summary>
		private static void FF(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
		{
			var num = (b & c) | (~b & d);
			a = a + (num + x + ac);
			a = RotateLeft(a, s);
			a = a + b;
		}

		/// <summary>
		/// Same step shape as FF, but the selection is made by d: b where d is 1, c where d is 0.
		/// </summary>
		private static void GG(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
		{
			var num = (b & d) | (c & ~d);
			a = a + (num + x + ac);
			a = RotateLeft(a, s);
			a = a + b;
		}

		/// <summary>
		/// Same step shape, using the bitwise parity of b, c and d.
		/// </summary>
		private static void HH(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
		{
			var num = b ^ c ^ d;
			a = a + (num + x + ac);
			a = RotateLeft(a, s);
			a = a + b;
		}

		/// <summary>
		/// Same step shape, using c XOR (b OR NOT d).
		/// </summary>
		private static void II(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
		{
			var num = c ^ (b | ~d);
			a = a + (num + x + ac);
			a = RotateLeft(a, s);
			a = a + b;
		}

		/// <summary>
		/// Packs each four bytes little-endian into one word, so bytes 01 02 03 04 give 0x04030201.
		/// A 64-byte block gives 16 words; a length that is not a multiple of 4 throws.
		/// </summary>
		private static uint[] ByteToDWord(byte[] b)
		{
			var blen = b.Length;

			if (blen % 4 != 0)
				throw new ArgumentException("Incorrect buffers");

			var result = new uint[blen / 4];
			var r = 0;
			for (var i = 0; i < blen; i += 4)
			{
				result[r] = (uint)(b[i] | b[i + 1] << 8 | b[i + 2] << 16 | b[i + 3] << 24);
				r++;
			}
			return result;
		}

		/// <summary>
		/// Inverse of ByteToDWord: each word becomes four bytes, lowest first, so the output is
		/// four times the input length.
		/// </summary>
		private static byte[] DWordToByte(uint[] b)
		{
			var blen = b.Length;
			var r = new byte[blen * 4];

			var c = 0;
			var j = 0;
			while (c < blen)
			{
				r[j] = (byte)(b[c] & 0x00FF);
				r[j + 1] = (byte)((b[c] >> 8) & 0x00FF);
				r[j + 2] = (byte)((b[c] >> 16) & 0x00FF);
				r[j + 3] = (byte)((b[c] >> 24) & 0x00FF);

				c++;
				j += 4;
			}
			return r;
		}

		/// <summary>
		/// Runs four rounds of 16 steps. Each step updates one of a, d, c, b in turn, which is why
		/// the argument order rotates. Adding the incoming state at the end makes the result depend
		/// on both the block and the earlier state.
		/// </summary>
		private static MD5Digest TransformMD5(MD5Digest state, byte[] block)
		{
			if (block.Length != BlockSize)
				throw new ArgumentException("Incorrect block size", "block");
			
			uint a = state.StateA;
			uint b = state.StateB;
			uint c = state.StateC;
			uint d = state.StateD;

			// The message words x[0]..x[15]; round one takes them in order and rounds two to four
			// visit them in their own permutations.
			var x = ByteToDWord(block);

			/* Round 1 */
			FF(ref a, b, c, d, x[0], S11, T01); /* 1 */
			FF(ref d, a, b, c, x[1], S12, T02); /* 2 */
			FF(ref c, d, a, b, x[2], S13, T03); /* 3 */
			FF(ref b, c, d, a, x[3], S14, T04); /* 4 */
			FF(ref a, b, c, d, x[4], S11, T05); /* 5 */
			FF(ref d, a, b, c, x[5], S12, T06); /* 6 */
			FF(ref c, d, a, b, x[6], S13, T07); /* 7 */
			FF(ref b, c, d, a, x[7], S14, T08); /* 8 */
			FF(ref a, b, c, d, x[8], S11, T09); /* 9 */
			FF(ref d, a, b, c, x[9], S12, T10); /* 10 */
			FF(ref c, d, a, b, x[10], S13, T11); /* 11 */
			FF(ref b, c, d, a, x[11], S14, T12); /* 12 */
			FF(ref a, b, c, d, x[12], S11, T13); /* 13 */
			FF(ref d, a, b, c, x[13], S12, T14); /* 14 */
			FF(ref c, d, a, b, x[14], S13, T15); /* 15 */
			FF(ref b, c, d, a, x[15], S14, T16); /* 16 */

			/* Round 2 */
			GG(ref a, b, c, d, x[1], S21, T17); /* 17 */
			GG(ref d, a, b, c, x[6], S22, T18); /* 18 */
			GG(ref c, d, a, b, x[11], S23, T19); /* 19 */
			GG(ref b, c, d, a, x[0], S24, T20); /* 20 */
			GG(ref a, b, c, d, x[5], S21, T21); /* 21 */
			GG(ref d, a, b, c, x[10], S22, T22); /* 22 */
			GG(ref c, d, a, b, x[15], S23, T23); /* 23 */
			GG(ref b, c, d, a, x[4], S24, T24); /* 24 */
			GG(ref a, b, c, d, x[9], S21, T25); /* 25 */
			GG(ref d, a, b, c, x[14], S22, T26); /* 26 */
			GG(ref c, d, a, b, x[3], S23, T27); /* 27 */
			GG(ref b, c, d, a, x[8], S24, T28); /* 28 */
			GG(ref a, b, c, d, x[13], S21, T29); /* 29 */
			GG(ref d, a, b, c, x[2], S22, T30); /* 30 */
			GG(ref c, d, a, b, x[7], S23, T31); /* 31 */
			GG(ref b, c, d, a, x[12], S24, T32); /* 32 */

			/* Round 3 */
			HH(ref a, b, c, d, x[5], S31, T33); /* 33 */
			HH(ref d, a, b, c, x[8], S32, T34); /* 34 */
			HH(ref c, d, a, b, x[11], S33, T35); /* 35 */
			HH(ref b, c, d, a, x[14], S34, T36); /* 36 */
			HH(ref a, b, c, d, x[1], S31, T37); /* 37 */
			HH(ref d, a, b, c, x[4], S32, T38); /* 38 */
			HH(ref c, d, a, b, x[7], S33, T39); /* 39 */
			HH(ref b, c, d, a, x[10], S34, T40); /* 40 */
			HH(ref a, b, c, d, x[13], S31, T41); /* 41 */
			HH(ref d, a, b, c, x[0], S32, T42); /* 42 */
			HH(ref c, d, a, b, x[3], S33, T43); /* 43 */
			HH(ref b, c, d, a, x[6], S34, T44); /* 44 */
			HH(ref a, b, c, d, x[9], S31, T45); /* 45 */
			HH(ref d, a, b, c, x[12], S32, T46); /* 46 */
			HH(ref c, d, a, b, x[15], S33, T47); /* 47 */
			HH(ref b, c, d, a, x[2], S34, T48); /* 48 */

			/* Round 4 */
			II(ref a, b, c, d, x[0], S41, T49); /* 49 */
			II(ref d, a, b, c, x[7], S42, T50); /* 50 */
			II(ref c, d, a, b, x[14], S43, T51); /* 51 */
			II(ref b, c, d, a, x[5], S44, T52); /* 52 */
			II(ref a, b, c, d, x[12], S41, T53); /* 53 */
			II(ref d, a, b, c, x[3], S42, T54); /* 54 */
			II(ref c, d, a, b, x[10], S43, T55); /* 55 */
			II(ref b, c, d, a, x[1], S44, T56); /* 56 */
			II(ref a, b, c, d, x[8], S41, T57); /* 57 */
			II(ref d, a, b, c, x[15], S42, T58); /* 58 */
			II(ref c, d, a, b, x[6], S43, T59); /* 59 */
			II(ref b, c, d, a, x[13], S44, T60); /* 60 */
			II(ref a, b, c, d, x[4], S41, T61); /* 61 */
			II(ref d, a, b, c, x[11], S42, T62); /* 62 */
			II(ref c, d, a, b, x[2], S43, T63); /* 63 */
			II(ref b, c, d, a, x[9], S44, T64); /* 64 */

			return new MD5Digest(state.StateA + a, state.StateB + b, state.StateC + c, state.StateD + d);
		}

		/// <summary>
		/// Runs only the 16 round-one steps, each word x[0]..x[15] once in order, then adds the
		/// incoming state the same way as TransformMD5.
		/// </summary>
		private static MD5Digest TransformSimple(MD5Digest state, byte[] block)
		{
			if (block.Length != BlockSize)
				throw new ArgumentException("Incorrect block size", "block");

			uint a = state.StateA;
			uint b = state.StateB;
			uint c = state.StateC;
			uint d = state.StateD;

			var x = ByteToDWord(block);

			/* Round 1 */
			FF(ref a, b, c, d, x[0], S11, T01); /* 1 */
			FF(ref d, a, b, c, x[1], S12, T02); /* 2 */
			FF(ref c, d, a, b, x[2], S13, T03); /* 3 */
			FF(ref b, c, d, a, x[3], S14, T04); /* 4 */
			FF(ref a, b, c, d, x[4], S11, T05); /* 5 */
			FF(ref d, a, b, c, x[5], S12, T06); /* 6 */
			FF(ref c, d, a, b, x[6], S13, T07); /* 7 */
			FF(ref b, c, d, a, x[7], S14, T08); /* 8 */
			FF(ref a, b, c, d, x[8], S11, T09); /* 9 */
			FF(ref d, a, b, c, x[9], S12, T10); /* 10 */
			FF(ref c, d, a, b, x[10], S13, T11); /* 11 */
			FF(ref b, c, d, a, x[11], S14, T12); /* 12 */
			FF(ref a, b, c, d, x[12], S11, T13); /* 13 */
			FF(ref d, a, b, c, x[13], S12, T14); /* 14 */
			FF(ref c, d, a, b, x[14], S13, T15); /* 15 */
			FF(ref b, c, d, a, x[15], S14, T16); /* 16 */


			return new MD5Digest(state.StateA + a, state.StateB + b, state.StateC + c, state.StateD + d);
		}

		#endregion
	}
}
