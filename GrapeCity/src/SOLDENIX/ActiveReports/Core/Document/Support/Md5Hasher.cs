using System;
using System.IO;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	/// <summary>
	/// This class contains methods for computing hash
	/// </summary>
	internal static class Md5Hasher
	{
		#region Definition of MD5 constants

		/// <summary>
		/// The standard MD5 initial state words A..D. Both hash variants start from them.
		/// </summary>
		private const uint InitState0 = 0x67452301;
		private const uint InitState1 = 0xefcdab89;
		private const uint InitState2 = 0x98badcfe;
		private const uint InitState3 = 0x10325476;

		/// <summary>
		/// Per-step rotate amounts: Snm is used by round n, step position m of each group of four.
		/// </summary>
		private const int S11 = 7;
		private const int S12 = 12;
		private const int S13 = 17;
		private const int S14 = 22;
		private const int S21 = 5;
		private const int S22 = 9;
		private const int S23 = 14;
		private const int S24 = 20;
		private const int S31 = 4;
		private const int S32 = 11;
		private const int S33 = 16;
		private const int S34 = 23;
		private const int S41 = 6;
		private const int S42 = 10;
		private const int S43 = 15;
		private const int S44 = 21;
		/// <summary>
		/// Additive constants for steps 1..64 in order. DoFor2Bytes uses only T01..T16.
		/// </summary>
		private const uint T01 = 0xd76aa478;
		private const uint T02 = 0xe8c7b756;
		private const uint T03 = 0x242070db;
		private const uint T04 = 0xc1bdceee;
		private const uint T05 = 0xf57c0faf;
		private const uint T06 = 0x4787c62a;
		private const uint T07 = 0xa8304613;
		private const uint T08 = 0xfd469501;
		private const uint T09 = 0x698098d8;
		private const uint T10 = 0x8b44f7af;
		private const uint T11 = 0xffff5bb1;
		private const uint T12 = 0x895cd7be;
		private const uint T13 = 0x6b901122;
		private const uint T14 = 0xfd987193;
		private const uint T15 = 0xa679438e;
		private const uint T16 = 0x49b40821;
		private const uint T17 = 0xf61e2562;
		private const uint T18 = 0xc040b340;
		private const uint T19 = 0x265e5a51;
		private const uint T20 = 0xe9b6c7aa;
		private const uint T21 = 0xd62f105d;
		private const uint T22 = 0x02441453;
		private const uint T23 = 0xd8a1e681;
		private const uint T24 = 0xe7d3fbc8;
		private const uint T25 = 0x21e1cde6;
		private const uint T26 = 0xc33707d6;
		private const uint T27 = 0xf4d50d87;
		private const uint T28 = 0x455a14ed;
		private const uint T29 = 0xa9e3e905;
		private const uint T30 = 0xfcefa3f8;
		private const uint T31 = 0x676f02d9;
		private const uint T32 = 0x8d2a4c8a;
		private const uint T33 = 0xfffa3942;
		private const uint T34 = 0x8771f681;
		private const uint T35 = 0x6d9d6122;
		private const uint T36 = 0xfde5380c;
		private const uint T37 = 0xa4beea44;
		private const uint T38 = 0x4bdecfa9;
		private const uint T39 = 0xf6bb4b60;
		private const uint T40 = 0xbebfbc70;
		private const uint T41 = 0x289b7ec6;
		private const uint T42 = 0xeaa127fa;
		private const uint T43 = 0xd4ef3085;
		private const uint T44 = 0x04881d05;
		private const uint T45 = 0xd9d4d039;
		private const uint T46 = 0xe6db99e5;
		private const uint T47 = 0x1fa27cf8;
		private const uint T48 = 0xc4ac5665;
		private const uint T49 = 0xf4292244;
		private const uint T50 = 0x432aff97;
		private const uint T51 = 0xab9423a7;
		private const uint T52 = 0xfc93a039;
		private const uint T53 = 0x655b59c3;
		private const uint T54 = 0x8f0ccc92;
		private const uint T55 = 0xffeff47d;
		private const uint T56 = 0x85845dd1;
		private const uint T57 = 0x6fa87e4f;
		private const uint T58 = 0xfe2ce6e0;
		private const uint T59 = 0xa3014314;
		private const uint T60 = 0x4e0811a1;
		private const uint T61 = 0xf7537e82;
		private const uint T62 = 0xbd3af235;
		private const uint T63 = 0x2ad7d2bb;
		private const uint T64 = 0xeb86d391;

		/// <summary>
		/// MD5 works on 512-bit blocks. The length field takes the last 8 bytes, which is why 56 is
		/// the split point in GetEndState.
		/// </summary>
		private const int BlockSize = 64;

		#endregion
		#region Public members

		/// <summary>
		/// Compute hash for stream using MD5 algorithm
		/// </summary>
		public static byte[] ComputeMD5(Stream stream)
		{
			// Runs the full four rounds, so the result is a standard MD5 digest.
			return ComputeMD5Hash(stream, DoFor4Bytes);
		}


		/// <summary>
		/// Compute hash for byte array using MD5 algorithm
		/// </summary>
		public static byte[] ComputeMD5(byte[] stream)
		{
			return ComputeMD5Hash(stream, DoFor4Bytes);
		}

		/// <summary>
		/// Compute hash string for stream
		/// </summary>
		public static string ComputeSimpleStringHash(Stream stream)
		{
			// BitConverter gives upper-case pairs joined by dashes. With the dashes removed, the
			// 16 bytes become 32 hex characters.
			return BitConverter.ToString(ComputeMD5Hash(stream, DoFor2Bytes)).Replace("-", string.Empty);
		}

		/// <summary>
		/// Compute hash string for byte array
		/// </summary>
		public static string ComputeSimpleStringHash(byte[] stream)
		{
			return BitConverter.ToString(ComputeMD5Hash(stream, DoFor2Bytes)).Replace("-", string.Empty);
		}


		/// <summary>
		/// Compute hash for stream
		/// </summary>
		public static byte[] ComputeSimpleHash(Stream stream)
		{
			// Runs only the first round. The result is not an MD5 digest, so compare it only with
			// results from the Simple methods.
			return ComputeMD5Hash(stream, DoFor2Bytes);
		}

		/// <summary>
		/// Compute hash for byte array
		/// </summary>
		public static byte[] ComputeSimpleHash(byte[] stream)
		{
			return ComputeMD5Hash(stream, DoFor2Bytes);
		}

		#endregion
		#region Private members

		/// <summary>
		/// Splits the array into 64-byte blocks and hashes each full block; the tail of fewer than
		/// 64 bytes goes to GetEndState for padding.
		/// </summary>
		private static byte[] ComputeMD5Hash(byte[] data, Func<HashState, byte[], HashState> doBlocks)
		{
			if (data == null) { throw new ArgumentNullException("data"); }

			HashState state = new HashState(InitState0, InitState1, InitState2, InitState3);

			ulong dataSize = 0;
			byte[] block = new byte[BlockSize];

			// read blocks 
			int idx = 0;
			int bytesRead;
			do
			{
				// On the last pass this is 0..63. When the length is an exact multiple of 64, an
				// extra pass gets 0 and breaks, so GetEndState sees bytesRead 0. An empty array
				// also arrives with 0, and the result is the hash of an empty message.
				bytesRead = Math.Min(data.Length - idx, BlockSize);
				if (bytesRead == 0)
				{
					// Leaving here skips the size update, which is fine because zero bytes add
					// nothing. The block still holds the previous data, but GetEndState overwrites
					// every byte from position 0.
					break;
				}
				Array.Copy(data, idx, block, 0, bytesRead);
				idx += bytesRead;
				if (bytesRead == BlockSize)
				{
					state = doBlocks(state, block);
				}

				// Counts bits, not bytes: 100 bytes give 800. The ulong wraps past 2^64 bits,
				// which matches the length-mod-2^64 rule of MD5.
				dataSize += (ulong)bytesRead * 8;
			} while (bytesRead == BlockSize);

			//  returns end state
			return GetEndState(state, bytesRead, block, dataSize, doBlocks);
		}

		/// <summary>
		/// Reads from the stream's current position to its end. The stream is neither rewound nor
		/// disposed, so a second call on the same stream without seeking hashes only what is left.
		/// </summary>
		private static byte[] ComputeMD5Hash(Stream input, Func<HashState, byte[], HashState> doBlocks)
		{
			if (input == null) { throw new ArgumentNullException("stream"); }

			HashState state = new HashState(InitState0, InitState1, InitState2, InitState3);

			//Size of sequence when adding padding
			ulong dataSize = 0;
			byte[] block = new byte[BlockSize];

			// read blocks 
			int bytesRead;
			do
			{
				bytesRead = 0;
				int count;
				// Stream.Read may return fewer bytes than asked before the end, so reads repeat
				// until the block is full or Read returns 0. Without this loop, a short read would
				// be treated as the end of the data and give a wrong hash.
				while (bytesRead < BlockSize && (count = input.Read(block, bytesRead, BlockSize - bytesRead)) > 0)
				{
					bytesRead += count;
				}
				if (bytesRead == BlockSize)
				{
					state = doBlocks(state, block);
				}
				dataSize += (ulong)bytesRead * 8;
			}
			while (bytesRead == BlockSize);

			return GetEndState(state, bytesRead, block, dataSize, doBlocks);
		}

		/// <summary>
		/// Called only after a short block, so bytesRead is always 0..63. It appends 0x80, zero
		/// fill and the 64-bit bit length, then returns the four state words as 16 little-endian
		/// bytes.
		/// </summary>
		private static byte[] GetEndState(HashState state, int bytesRead, byte[] block, ulong dataSize, Func<HashState, byte[], HashState> doBlocks)
		{
			// Add padding
			for (int j = bytesRead; j < BlockSize; j++)
			{
				if (j == bytesRead)
				{
					// The 0x80 marker always goes right after the data, even when bytesRead is 0.
					block[j] = 0x80;
				}
				else
				{
					block[j] = 0x00;
				}
			}

			// Put the padding length in bits at the end of the block
			byte[] bits = TakeBytes(new[] { (uint)(dataSize & 0xffffffff), (uint)(dataSize >> 0x20 & 0xffffffff) });

			//Buffer block[] should have enough space for data with padding and bits of the length. 
			//Otherwise it should be cleared and computed separately
			if (bytesRead >= 56)   //On 56th (BlockSize - 8) byte starts 8 byte section of length bits
			{
				// If data with padding and length of the added bits doesn't fit to the buffer, 
				// we compute block without this padding...
				state = doBlocks(state, block);
				// Worked example for 60 bytes: 0x80 sits at byte 60 and zeros fill 61..63, and
				// that block is hashed. Then a zeroed block carries only the length, 480 bits, at
				// bytes 56..63.
				Array.Clear(block, 0, BlockSize);

				// .. and blanked block buffer and compute block with only length bits
				bits.CopyTo(block, 0x38);
				state = doBlocks(state, block);
			}
			else
			{
				// if data with padding fits to the buffer, we just add length bits to the same buffer
				bits.CopyTo(block, 0x38);
				// Worked example for 55 bytes: 0x80 sits at byte 55 and the 8 length bytes fill
				// 56..63 exactly, so one block is enough.
				state = doBlocks(state, block);
			}

			// Word A comes first and each word is little-endian, as MD5 output requires. Any other
			// order changes every result.
			return TakeBytes(new[] { state.WordA, state.WordB, state.WordC, state.WordD });
		}

		private static uint RotateLeft(uint i, int n)
		{
			// Called with s values in 4..23. Those are all inside 1..31, so both shifts are well
			// defined.
			return (i << n) | (i >> (32 - n));
		}

		private static void FF(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
		{
			uint F = (b & c) | (~b & d);
			// These additions wrap modulo 2^32 by design. The build must not enable checked
			// arithmetic, or they would throw OverflowException.
			a += F + x + ac;
			a = RotateLeft(a, s);
			a += b;
		}

		private static void GG(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
		{
			uint G = (b & d) | (c & ~d);
			a += G + x + ac;
			a = RotateLeft(a, s);
			a += b;
		}

		private static void HH(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
		{
			uint H = b ^ c ^ d;
			a += H + x + ac;
			a = RotateLeft(a, s);
			a += b;
		}

		private static void II(ref uint a, uint b, uint c, uint d, uint x, int s, uint ac)
		{
			uint I = c ^ (b | ~d);
			a += I + x + ac;
			a = RotateLeft(a, s);
			a += b;
		}

		/// <summary>
		/// Take bytes by groups of four (little-endian) and convert them to array of unsigned integers.
		/// Example: [0x00, 0x01, 0x02, 0x03] -> [0x03020100]
		/// </summary>
		/// <param name="data">Array of bytes (length should be divisible by 4)</param>
		/// <returns>Array of numbers</returns>
		private static uint[] TakeNumbers(byte[] data)
		{
			int length = data.Length;
			if (length % 4 != 0)
			{
				throw new ArgumentException("Incorrect buffers");
			}

			uint[] result = new uint[length / 4];

			for (int i = 0, j = 0; i < length; i += 4, j++)
			{
				// Byte i is the lowest byte of the word, so the words match MD5's little-endian
				// message words.
				result[j] = data[i + 0]
					| (uint)data[i + 1] << 8
					| (uint)data[i + 2] << 16
					| (uint)data[i + 3] << 24;
			}

			return result;
		}

		/// <summary>
		/// Divide numbers on bytes (little-endian).
		/// Example: [0x00010203, 0x07080910] -> [0x03, 0x02, 0x01, 0x00, 0x10, 0x09, 0x08, 0x07]
		/// </summary>
		/// <param name="data">Array of numbers.</param>
		/// <returns>Bytes that correspond to argument</returns>
		private static byte[] TakeBytes(uint[] data)
		{
			int length = data.Length;
			byte[] result = new byte[length * 4];
			for (int i = 0, j = 0; i < length; i++, j += 4)
			{
				result[j + 0] = (byte)(data[i] & 0xff);
				result[j + 1] = (byte)((data[i] >> 0x8) & 0xff);
				result[j + 2] = (byte)((data[i] >> 0x10) & 0xff);
				result[j + 3] = (byte)((data[i] >> 0x18) & 0xff);
			}

			return result;
		}

		#endregion

		/// <summary>
		/// Passes array of bytes through the first round of MD5 only (other rounds dropped for short hashing),
		/// i.e. the result is not a valid MD5 hash.
		/// </summary>
		/// <param name="state">Is starting state</param>
		/// <param name="block">Array of 64 bytes (512 block size)</param>
		/// <returns>New state after the block</returns>
		private static HashState DoFor2Bytes(HashState state, byte[] block)
		{
			// TakeNumbers and the sixteen steps below need exactly 16 words, so any length other
			// than 64 is rejected.
			if (block.Length != BlockSize)
			{
				throw new ArgumentException("Incorrect block size", "block");
			}

			// Decompose the current state to four numbers.
			uint a = state.WordA;
			uint b = state.WordB;
			uint c = state.WordC;
			uint d = state.WordD;

			// Take new block as array of numbers.
			uint[] numbers = TakeNumbers(block);

			/* Round 1 */
			FF(ref a, b, c, d, numbers[0], S11, T01); /* 1 */
			// Each step rotates which variable is the target (a, d, c, b). Changing the order or
			// the message index breaks compatibility with stored hashes.
			FF(ref d, a, b, c, numbers[1], S12, T02); /* 2 */
			FF(ref c, d, a, b, numbers[2], S13, T03); /* 3 */
			FF(ref b, c, d, a, numbers[3], S14, T04); /* 4 */
			FF(ref a, b, c, d, numbers[4], S11, T05); /* 5 */
			FF(ref d, a, b, c, numbers[5], S12, T06); /* 6 */
			FF(ref c, d, a, b, numbers[6], S13, T07); /* 7 */
			FF(ref b, c, d, a, numbers[7], S14, T08); /* 8 */
			FF(ref a, b, c, d, numbers[8], S11, T09); /* 9 */
			FF(ref d, a, b, c, numbers[9], S12, T10); /* 10 */
			FF(ref c, d, a, b, numbers[10], S13, T11); /* 11 */
			FF(ref b, c, d, a, numbers[11], S14, T12); /* 12 */
			FF(ref a, b, c, d, numbers[12], S11, T13); /* 13 */
			FF(ref d, a, b, c, numbers[13], S12, T14); /* 14 */
			FF(ref c, d, a, b, numbers[14], S13, T15); /* 15 */
			FF(ref b, c, d, a, numbers[15], S14, T16); /* 16 */

			// Return new state with value of current block.
			return new HashState(state.WordA + a, state.WordB + b, state.WordC + c, state.WordD + d);
		}

		/// <summary>
		/// Passes array of bytes through the 4 rounds of MD5.
		/// </summary>
		/// <param name="state">Is starting state</param>
		/// <param name="block">Array of 64 bytes (512 block size)</param>
		/// <returns>New state after the block</returns>
		private static HashState DoFor4Bytes(HashState state, byte[] block)
		{
			if (block.Length != BlockSize)
			{
				throw new ArgumentException("Incorrect block size", "block");
			}

			// Decompose the current state to four numbers.
			uint a = state.WordA;
			uint b = state.WordB;
			uint c = state.WordC;
			uint d = state.WordD;

			// Take new block as array of numbers.
			uint[] numbers = TakeNumbers(block);

			/* Round 1 */
			FF(ref a, b, c, d, numbers[0], S11, T01); /* 1 */
			FF(ref d, a, b, c, numbers[1], S12, T02); /* 2 */
			FF(ref c, d, a, b, numbers[2], S13, T03); /* 3 */
			FF(ref b, c, d, a, numbers[3], S14, T04); /* 4 */
			FF(ref a, b, c, d, numbers[4], S11, T05); /* 5 */
			FF(ref d, a, b, c, numbers[5], S12, T06); /* 6 */
			FF(ref c, d, a, b, numbers[6], S13, T07); /* 7 */
			FF(ref b, c, d, a, numbers[7], S14, T08); /* 8 */
			FF(ref a, b, c, d, numbers[8], S11, T09); /* 9 */
			FF(ref d, a, b, c, numbers[9], S12, T10); /* 10 */
			FF(ref c, d, a, b, numbers[10], S13, T11); /* 11 */
			FF(ref b, c, d, a, numbers[11], S14, T12); /* 12 */
			FF(ref a, b, c, d, numbers[12], S11, T13); /* 13 */
			FF(ref d, a, b, c, numbers[13], S12, T14); /* 14 */
			FF(ref c, d, a, b, numbers[14], S13, T15); /* 15 */
			FF(ref b, c, d, a, numbers[15], S14, T16); /* 16 */

			/* Round 2 */
			GG(ref a, b, c, d, numbers[1], S21, T17); /* 17 */
			GG(ref d, a, b, c, numbers[6], S22, T18); /* 18 */
			GG(ref c, d, a, b, numbers[11], S23, T19); /* 19 */
			GG(ref b, c, d, a, numbers[0], S24, T20); /* 20 */
			GG(ref a, b, c, d, numbers[5], S21, T21); /* 21 */
			GG(ref d, a, b, c, numbers[10], S22, T22); /* 22 */
			GG(ref c, d, a, b, numbers[15], S23, T23); /* 23 */
			GG(ref b, c, d, a, numbers[4], S24, T24); /* 24 */
			GG(ref a, b, c, d, numbers[9], S21, T25); /* 25 */
			GG(ref d, a, b, c, numbers[14], S22, T26); /* 26 */
			GG(ref c, d, a, b, numbers[3], S23, T27); /* 27 */
			GG(ref b, c, d, a, numbers[8], S24, T28); /* 28 */
			GG(ref a, b, c, d, numbers[13], S21, T29); /* 29 */
			GG(ref d, a, b, c, numbers[2], S22, T30); /* 30 */
			GG(ref c, d, a, b, numbers[7], S23, T31); /* 31 */
			GG(ref b, c, d, a, numbers[12], S24, T32); /* 32 */

			/* Round 3 */
			HH(ref a, b, c, d, numbers[5], S31, T33); /* 33 */
			HH(ref d, a, b, c, numbers[8], S32, T34); /* 34 */
			HH(ref c, d, a, b, numbers[11], S33, T35); /* 35 */
			HH(ref b, c, d, a, numbers[14], S34, T36); /* 36 */
			HH(ref a, b, c, d, numbers[1], S31, T37); /* 37 */
			HH(ref d, a, b, c, numbers[4], S32, T38); /* 38 */
			HH(ref c, d, a, b, numbers[7], S33, T39); /* 39 */
			HH(ref b, c, d, a, numbers[10], S34, T40); /* 40 */
			HH(ref a, b, c, d, numbers[13], S31, T41); /* 41 */
			HH(ref d, a, b, c, numbers[0], S32, T42); /* 42 */
			HH(ref c, d, a, b, numbers[3], S33, T43); /* 43 */
			HH(ref b, c, d, a, numbers[6], S34, T44); /* 44 */
			HH(ref a, b, c, d, numbers[9], S31, T45); /* 45 */
			HH(ref d, a, b, c, numbers[12], S32, T46); /* 46 */
			HH(ref c, d, a, b, numbers[15], S33, T47); /* 47 */
			HH(ref b, c, d, a, numbers[2], S34, T48); /* 48 */

			/* Round 4 */
			II(ref a, b, c, d, numbers[0], S41, T49); /* 49 */
			II(ref d, a, b, c, numbers[7], S42, T50); /* 50 */
			II(ref c, d, a, b, numbers[14], S43, T51); /* 51 */
			II(ref b, c, d, a, numbers[5], S44, T52); /* 52 */
			II(ref a, b, c, d, numbers[12], S41, T53); /* 53 */
			II(ref d, a, b, c, numbers[3], S42, T54); /* 54 */
			II(ref c, d, a, b, numbers[10], S43, T55); /* 55 */
			II(ref b, c, d, a, numbers[1], S44, T56); /* 56 */
			II(ref a, b, c, d, numbers[8], S41, T57); /* 57 */
			II(ref d, a, b, c, numbers[15], S42, T58); /* 58 */
			II(ref c, d, a, b, numbers[6], S43, T59); /* 59 */
			II(ref b, c, d, a, numbers[13], S44, T60); /* 60 */
			II(ref a, b, c, d, numbers[4], S41, T61); /* 61 */
			II(ref d, a, b, c, numbers[11], S42, T62); /* 62 */
			II(ref c, d, a, b, numbers[2], S43, T63); /* 63 */
			II(ref b, c, d, a, numbers[9], S44, T64); /* 64 */

			// Return new state with value of current block.
			return new HashState(state.WordA + a, state.WordB + b, state.WordC + c, state.WordD + d);
		}

		/// <summary>
		/// Holds the MD5 state.
		/// </summary>
		private struct HashState
		{
			/// <summary>
			/// The fields are readonly, so each block step returns a new state and the caller's
			/// state is never changed.
			/// </summary>
			public readonly uint WordA;
			public readonly uint WordB;
			public readonly uint WordC;
			public readonly uint WordD;

			public HashState(uint a, uint b, uint c, uint d)
			{
				WordA = a;
				WordB = b;
				WordC = c;
				WordD = d;
			}
		}
	}
}
