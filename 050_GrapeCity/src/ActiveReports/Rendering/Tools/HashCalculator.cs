using System;
using System.IO;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Implements simplified version of md5 hash function.
	/// </summary>
	public static class HashCalculator
	{
#pragma warning disable S100 // Methods and properties should be named in camelcase
		/// <summary>
		/// Hash state as four 32-bit words; the digest is these registers written little-endian, A
		/// first, giving 16 bytes.
		/// </summary>
		readonly struct MD5Digest
		{
			public readonly uint RegisterA;
			public readonly uint RegisterB;
			public readonly uint RegisterC;
			public readonly uint RegisterD;

			public MD5Digest(uint a, uint b, uint c, uint d)
			{
				RegisterA = a;
				RegisterB = b;
				RegisterC = c;
				RegisterD = d;
			}
		}

		/* Initial state of MD5 algorithm */
		private const uint InitState0 = 0x67452301;
		/// <summary>
		/// Standard MD5 initial values; both transforms start from them, so the simple hash's first
		/// round matches MD5's first round.
		/// </summary>
		private const uint InitState1 = 0xefcdab89;
		private const uint InitState2 = 0x98badcfe;
		private const uint InitState3 = 0x10325476;

		/* Some constants for FF() */
		private const int S11 = 7;
		private const int S12 = 12;
		private const int S13 = 17;
		private const int S14 = 22;

		/* Some constants for GG() */
		private const int S21 = 5;
		private const int S22 = 9;
		private const int S23 = 14;
		private const int S24 = 20;

		/* Some constants for HH() */
		private const int S31 = 4;
		private const int S32 = 11;
		private const int S33 = 16;
		private const int S34 = 23;

		/* Some constants for II() */
		private const int S41 = 6;
		private const int S42 = 10;
		private const int S43 = 15;
		private const int S44 = 21;

		/* T values for FF()  */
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

		/* T values for GG() */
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

		/* T values for HH() */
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

		/* T values for II() */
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

		/* Block size. */
		private const int BlockSize = 64;
#pragma warning restore S100 // Methods and properties should be named in camelcase

		/// <summary>
		/// Full 64-step MD5 over the stream read to its end; returns 16 bytes.
		/// </summary>
		public static byte[] ComputeMD5(Stream stream)
		{
			return Compute(stream, TransformMD5);
		}

		public static byte[] ComputeMD5(byte[] stream)
		{
			return Compute(stream, TransformMD5);
		}

		/// <summary>
		/// Reduced hash as 32 uppercase hex chars, e.g. bytes 0A 1B become "0A1B" once
		/// BitConverter's dashes are removed.
		/// </summary>
		public static string ComputeSimpleStringHash(Stream stream)
		{
			return BitConverter.ToString(Compute(stream, TransformSimple)).Replace("-", string.Empty);
		}

		public static string ComputeSimpleStringHash(byte[] stream)
		{
			return BitConverter.ToString(Compute(stream, TransformSimple)).Replace("-", string.Empty);
		}

		/// <summary>
		/// Reduced hash: only the first 16 MD5 steps per block, so results differ from MD5 and must
		/// not be compared with it.
		/// </summary>
		public static byte[] ComputeSimpleHash(Stream stream)
		{
			return Compute(stream, TransformSimple);
		}

		public static byte[] ComputeSimpleHash(byte[] stream)
		{
			return Compute(stream, TransformSimple);
		}

		/// <summary>
		/// Core function, that calculates md5-like hash or simple hash of given data, depending on transform method used.
		/// </summary>
		/// <param name="data">Byte array to calculate a hash code for.</param>
		/// <param name="transform">Pointer to function that makes final state from the previous one.</param>
		/// <returns>Hash value for the two translations resultant array</returns>
		private static byte[] Compute(byte[] data, Func<MD5Digest, byte[], MD5Digest> transform)
		{
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			MD5Digest md5 = new MD5Digest(InitState0, InitState1, InitState2, InitState3);
			ulong numberOfBits = 0;
			byte[] buffer = new byte[BlockSize];

			int index = 0;
			int bytesRead;
			do
			{
				/* Calculates how many bytes have to be copied */
				bytesRead = Math.Min(data.Length - index, BlockSize);

				/* If zero was read, we have the hash and have reached the end */
				if (bytesRead == 0)
				{
					break;
				}

				/* Copy the data into our buffer */
				Array.Copy(data, index, buffer, 0, bytesRead);

				/* Increases a counter */
				index += bytesRead;

				// A partial tail is only copied here; Finalize pads and hashes it.
				if (bytesRead == BlockSize)
				{
					/* Translates the state */
					md5 = transform(md5, buffer);
				}

				// Bit count accumulates per chunk; with at most 64 bytes the shift cannot overflow
				// int (64 << 3 = 512).
				numberOfBits += (uint)(bytesRead << 3); /* x8 */
			} while (bytesRead == BlockSize);


			// Empty input reaches here with bytesRead 0, giving a single block of 0x80, zeros and
			// a zero length.
			return Finalize(md5, bytesRead, buffer, numberOfBits, transform);
		}

		/// <summary>
		/// Core function, that calculates md5-like hash or simple hash of given data, depending on transform method used.
		/// </summary>
		/// <param name="stream">Stream to calculate a hash code for.</param>
		/// <param name="transform">Pointer to function that makes final state from the previous one.</param>
		/// <returns>Hash value for the two translations resultant array</returns>
		private static byte[] Compute(Stream stream, Func<MD5Digest, byte[], MD5Digest> transform)
		{
			if (stream == null)
			{
				throw new ArgumentNullException(nameof(stream));
			}

			MD5Digest md5 = new MD5Digest(InitState0, InitState1, InitState2, InitState3);
			ulong numberOfBits = 0;

			byte[] buffer = new byte[BlockSize];
			int bytesRead;
			do
			{
				/* Reads block */
				bytesRead = 0;
				int count;
				while (bytesRead < BlockSize && (count = stream.Read(buffer, bytesRead, BlockSize - bytesRead)) > 0)
				{
					bytesRead += count;
				}

				if (bytesRead == BlockSize)
				{
					md5 = transform(md5, buffer);
				}

				numberOfBits += (uint)(bytesRead << 3); /* x8 */
			} while (bytesRead == BlockSize);

			return Finalize(md5, bytesRead, buffer, numberOfBits, transform);
		}

		/// <summary>
		/// MD5 padding: 0x80, zeros, then the 64-bit bit length little-endian in bytes 56..63.
		/// bytesRead must be 0..63 here; at 64 the 0x80 would not be written.
		/// </summary>
		private static byte[] Finalize(MD5Digest md5, int bytesRead, byte[] buffer, ulong bitCount, Func<MD5Digest, byte[], MD5Digest> transform)
		{
			int i;
			for (i = bytesRead; i < BlockSize; i++)
			{
				if (i == bytesRead)
				{
					/* Stuffing with 0x80 */
					buffer[i] = 0x80;
				}
				else
				{
					/* Filling with 0x00 */
					buffer[i] = 0x00;
				}
			}

			byte[] lastBlock = DWordToByte(new[]
			{
				(uint)(bitCount & 0xffffffff),
				(uint)((bitCount >> 32) & 0xffffffff),
			});

			// A tail of 56+ bytes leaves no room for the 8-byte length, so an extra zero block
			// carrying only the length is hashed. E.g. 60 bytes: one padded block, then a length
			// block.
			if (bytesRead < 56)
			{
				/* Adds the bit-number */
				lastBlock.CopyTo(buffer, 56);

				/* Translates the state */
				md5 = transform(md5, buffer);
			}
			else
			{
				/* Translates the state */
				md5 = transform(md5, buffer);

				/* Reset the buffer */
				Array.Clear(buffer, 0, BlockSize);

				/* Adds the bit-number */
				lastBlock.CopyTo(buffer, 56);

				/* Translates the state */
				md5 = transform(md5, buffer);
			}

			/* We are finished */
			return DWordToByte(new[] { md5.RegisterA, md5.RegisterB, md5.RegisterC, md5.RegisterD });
		}

		/// <summary>
		/// Shift and rotate the data
		/// </summary>
		private static uint RotateLeft(uint x, int n)
		{
			// Valid for n in 1..31; every shift amount used here is in 4..23.
			return (x << n) | (x >> (32 - n));
		}

		/// <summary>
		/// The first round
		/// </summary>
		private static void FF(ref uint A, uint B, uint C, uint D, uint X, int S, uint T)
		{
			/* (b & c) | (~b & d) */
			uint f = (B & C) | (~B & D);
			// Additions wrap modulo 2^32, as MD5 requires; the project must not enable checked
			// arithmetic for this.
			A += f + X + T;
			A = RotateLeft(A, S);
			A += B;
		}

		/// <summary>
		/// The second round
		/// </summary>
		private static void GG(ref uint A, uint B, uint C, uint D, uint X, int S, uint T)
		{
			/* (b & d) | (c & ~d) */
			uint g = (B & D) | (C & ~D);
			A += g + X + T;
			A = RotateLeft(A, S);
			A += B;
		}

		/// <summary>
		/// The third round
		/// </summary>
		private static void HH(ref uint A, uint B, uint C, uint D, uint X, int S, uint T)
		{
			/* b ^ c ^ d */
			uint h = B ^ C ^ D;
			A += h + X + T;
			A = RotateLeft(A, S);
			A += B;
		}

		/// <summary>
		/// The fourth round
		/// </summary>
		private static void II(ref uint A, uint B, uint C, uint D, uint X, int S, uint T)
		{
			/* c ^ (b | ~d) */
			uint i = C ^ (B | ~D);
			A += i + X + T;
			A = RotateLeft(A, S);
			A += B;
		}

		/// <summary>
		/// Translate Bytes to DWords.
		/// </summary>
		private static uint[] ByteToDWord(byte[] input)
		{
			int len = input.Length;
			if (len % 4 != 0)
			{
#pragma warning disable S3928 // Parameter names used into ArgumentException constructors should match an existing one
				throw new ArgumentException("Incorrect buffers");
#pragma warning restore S3928 // Parameter names used into ArgumentException constructors should match an existing one
			}

			// Little-endian packing: bytes 01 02 03 04 become 0x04030201.
			uint[] output = new uint[len / 4];
			int j = 0;
			for (int i = 0; i < len; i += 4)
			{
				output[j] = (uint)(input[i] | (input[i + 1] << 8) | (input[i + 2] << 16) | (input[i + 3] << 24));
				j++;
			}

			return output;
		}

		/// <summary>
		/// Translate DWords to Bytes.
		/// </summary>
		private static byte[] DWordToByte(uint[] input)
		{
			int len = input.Length;
			byte[] output = new byte[len * 4];
			int i = 0;
			int j = 0;
			while (i < len)
			{
				output[j] = (byte)(input[i] & 0xff);
				output[j + 1] = (byte)((input[i] >> 8) & 0xff);
				output[j + 2] = (byte)((input[i] >> 16) & 0xff);
				output[j + 3] = (byte)((input[i] >> 24) & 0xff);

				i++;
				j += 4;
			}

			return output;
		}

		/// <summary>
		/// Translate the state.
		/// </summary>
		private static MD5Digest TransformMD5(MD5Digest md5, byte[] block)
		{
			// ByteToDWord yields 16 words only for a 64-byte block, which the x[0]..x[15] indexing
			// needs.
			if (block.Length != BlockSize)
			{
#pragma warning disable S3928 // Parameter names used into ArgumentException constructors should match an existing one
				throw new ArgumentException("Incorrect block size", nameof(block));
#pragma warning restore S3928 // Parameter names used into ArgumentException constructors should match an existing one
			}

			uint a0 = md5.RegisterA;
			uint a1 = md5.RegisterB;
			uint a2 = md5.RegisterC;
			uint a3 = md5.RegisterD;

			// Register rotation in the calls below (a0,a3,a2,a1) and the message-word order per
			// round must stay exactly as written, or the result is no longer MD5.
			uint[] x = ByteToDWord(block);

			/* Round 1 */
			FF(ref a0, a1, a2, a3, x[0], S11, T01); /* Step 1 */
			FF(ref a3, a0, a1, a2, x[1], S12, T02); /* Step 2 */
			FF(ref a2, a3, a0, a1, x[2], S13, T03); /* Step 3 */
			FF(ref a1, a2, a3, a0, x[3], S14, T04); /* Step 4 */
			FF(ref a0, a1, a2, a3, x[4], S11, T05); /* Step 5 */
			FF(ref a3, a0, a1, a2, x[5], S12, T06); /* Step 6 */
			FF(ref a2, a3, a0, a1, x[6], S13, T07); /* Step 7 */
			FF(ref a1, a2, a3, a0, x[7], S14, T08); /* Step 8 */
			FF(ref a0, a1, a2, a3, x[8], S11, T09); /* Step 9 */
			FF(ref a3, a0, a1, a2, x[9], S12, T10); /* Step 10 */
			FF(ref a2, a3, a0, a1, x[10], S13, T11); /* Step 11 */
			FF(ref a1, a2, a3, a0, x[11], S14, T12); /* Step 12 */
			FF(ref a0, a1, a2, a3, x[12], S11, T13); /* Step 13 */
			FF(ref a3, a0, a1, a2, x[13], S12, T14); /* Step 14 */
			FF(ref a2, a3, a0, a1, x[14], S13, T15); /* Step 15 */
			FF(ref a1, a2, a3, a0, x[15], S14, T16); /* Step 16 */

			/* Round 2 */
			GG(ref a0, a1, a2, a3, x[1], S21, T17); /* Step 17 */
			GG(ref a3, a0, a1, a2, x[6], S22, T18); /* Step 18 */
			GG(ref a2, a3, a0, a1, x[11], S23, T19); /* Step 19 */
			GG(ref a1, a2, a3, a0, x[0], S24, T20); /* Step 20 */
			GG(ref a0, a1, a2, a3, x[5], S21, T21); /* Step 21 */
			GG(ref a3, a0, a1, a2, x[10], S22, T22); /* Step 22 */
			GG(ref a2, a3, a0, a1, x[15], S23, T23); /* Step 23 */
			GG(ref a1, a2, a3, a0, x[4], S24, T24); /* Step 24 */
			GG(ref a0, a1, a2, a3, x[9], S21, T25); /* Step 25 */
			GG(ref a3, a0, a1, a2, x[14], S22, T26); /* Step 26 */
			GG(ref a2, a3, a0, a1, x[3], S23, T27); /* Step 27 */
			GG(ref a1, a2, a3, a0, x[8], S24, T28); /* Step 28 */
			GG(ref a0, a1, a2, a3, x[13], S21, T29); /* Step 29 */
			GG(ref a3, a0, a1, a2, x[2], S22, T30); /* Step 30 */
			GG(ref a2, a3, a0, a1, x[7], S23, T31); /* Step 31 */
			GG(ref a1, a2, a3, a0, x[12], S24, T32); /* Step 32 */

			/* Round 3 */
			HH(ref a0, a1, a2, a3, x[5], S31, T33); /* Step 33 */
			HH(ref a3, a0, a1, a2, x[8], S32, T34); /* Step 34 */
			HH(ref a2, a3, a0, a1, x[11], S33, T35); /* Step 35 */
			HH(ref a1, a2, a3, a0, x[14], S34, T36); /* Step 36 */
			HH(ref a0, a1, a2, a3, x[1], S31, T37); /* Step 37 */
			HH(ref a3, a0, a1, a2, x[4], S32, T38); /* Step 38 */
			HH(ref a2, a3, a0, a1, x[7], S33, T39); /* Step 39 */
			HH(ref a1, a2, a3, a0, x[10], S34, T40); /* Step 40 */
			HH(ref a0, a1, a2, a3, x[13], S31, T41); /* Step 41 */
			HH(ref a3, a0, a1, a2, x[0], S32, T42); /* Step 42 */
			HH(ref a2, a3, a0, a1, x[3], S33, T43); /* Step 43 */
			HH(ref a1, a2, a3, a0, x[6], S34, T44); /* Step 44 */
			HH(ref a0, a1, a2, a3, x[9], S31, T45); /* Step 45 */
			HH(ref a3, a0, a1, a2, x[12], S32, T46); /* Step 46 */
			HH(ref a2, a3, a0, a1, x[15], S33, T47); /* Step 47 */
			HH(ref a1, a2, a3, a0, x[2], S34, T48); /* Step 48 */

			/* Round 4 */
			II(ref a0, a1, a2, a3, x[0], S41, T49); /* Step 49 */
			II(ref a3, a0, a1, a2, x[7], S42, T50); /* Step 50 */
			II(ref a2, a3, a0, a1, x[14], S43, T51); /* Step 51 */
			II(ref a1, a2, a3, a0, x[5], S44, T52); /* Step 52 */
			II(ref a0, a1, a2, a3, x[12], S41, T53); /* Step 53 */
			II(ref a3, a0, a1, a2, x[3], S42, T54); /* Step 54 */
			II(ref a2, a3, a0, a1, x[10], S43, T55); /* Step 55 */
			II(ref a1, a2, a3, a0, x[1], S44, T56); /* Step 56 */
			II(ref a0, a1, a2, a3, x[8], S41, T57); /* Step 57 */
			II(ref a3, a0, a1, a2, x[15], S42, T58); /* Step 58 */
			II(ref a2, a3, a0, a1, x[6], S43, T59); /* Step 59 */
			II(ref a1, a2, a3, a0, x[13], S44, T60); /* Step 60 */
			II(ref a0, a1, a2, a3, x[4], S41, T61); /* Step 61 */
			II(ref a3, a0, a1, a2, x[11], S42, T62); /* Step 62 */
			II(ref a2, a3, a0, a1, x[2], S43, T63); /* Step 63 */
			II(ref a1, a2, a3, a0, x[9], S44, T64); /* Step 64 */

			/* Update finger of MD5 Code */
			return new MD5Digest(md5.RegisterA + a0, md5.RegisterB + a1, md5.RegisterC + a2, md5.RegisterD + a3);
		}

		/// <summary>
		/// Translate the state.
		/// </summary>
		private static MD5Digest TransformSimple(MD5Digest md5, byte[] block)
		{
			if (block.Length != BlockSize)
			{
#pragma warning disable S3928 // Parameter names used into ArgumentException constructors should match an existing one
				throw new ArgumentException("Incorrect block size", nameof(block));
#pragma warning restore S3928 // Parameter names used into ArgumentException constructors should match an existing one
			}

			uint a0 = md5.RegisterA;
			uint a1 = md5.RegisterB;
			uint a2 = md5.RegisterC;
			uint a3 = md5.RegisterD;

			uint[] x = ByteToDWord(block);

			/* Round 1 */
			FF(ref a0, a1, a2, a3, x[0], S11, T01); /* Step 1 */
			FF(ref a3, a0, a1, a2, x[1], S12, T02); /* Step 2 */
			FF(ref a2, a3, a0, a1, x[2], S13, T03); /* Step 3 */
			FF(ref a1, a2, a3, a0, x[3], S14, T04); /* Step 4 */
			FF(ref a0, a1, a2, a3, x[4], S11, T05); /* Step 5 */
			FF(ref a3, a0, a1, a2, x[5], S12, T06); /* Step 6 */
			FF(ref a2, a3, a0, a1, x[6], S13, T07); /* Step 7 */
			FF(ref a1, a2, a3, a0, x[7], S14, T08); /* Step 8 */
			FF(ref a0, a1, a2, a3, x[8], S11, T09); /* Step 9 */
			FF(ref a3, a0, a1, a2, x[9], S12, T10); /* Step 10 */
			FF(ref a2, a3, a0, a1, x[10], S13, T11); /* Step 11 */
			FF(ref a1, a2, a3, a0, x[11], S14, T12); /* Step 12 */
			FF(ref a0, a1, a2, a3, x[12], S11, T13); /* Step 13 */
			FF(ref a3, a0, a1, a2, x[13], S12, T14); /* Step 14 */
			FF(ref a2, a3, a0, a1, x[14], S13, T15); /* Step 15 */
			FF(ref a1, a2, a3, a0, x[15], S14, T16); /* Step 16 */

			/* Update "fingerprint" of the current block of MD5 Code */
			return new MD5Digest(md5.RegisterA + a0, md5.RegisterB + a1, md5.RegisterC + a2, md5.RegisterD + a3);
		}
	}
}
