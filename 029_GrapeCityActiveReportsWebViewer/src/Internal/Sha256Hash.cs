using System;
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// SHA-256 in managed code. The whole buffer is hashed in one call, so this type keeps no state
	/// between calls.
	/// </summary>
	internal static class Sha256Hash
	{
		public static byte[] ComputeHash(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException(nameof(buffer));

			// Initialize hash values (H)
			uint[] H = InitializeHashValues();

			// Process the message in 512-bit chunks
			const int chunkSize = 64;
			// Counts the message length in bits, 8 per byte, which is the value stored in the
			// final length field.
			ulong totalLength = 0;
			byte[] chunk = new byte[chunkSize];
			uint[] w = new uint[64];

			int offset = 0;
			// Bytes are buffered into 64-byte blocks, and each block is compressed as soon as it
			// is full; a partial block stays in chunk for padding.
			for (int i = 0; i < buffer.Length; i++)
			{
				chunk[offset++] = buffer[i];
				totalLength += 8;

				if (offset == chunkSize)
				{
					ProcessChunk(w, H, chunk);
					offset = 0;
				}
			}

			// Padding the message
			PadMessage(w, H, chunk, offset, totalLength);

			// Collect the hash values into a single byte array
			byte[] result = new byte[32];
			for (int i = 0; i < 8; i++)
			{
				result[i * 4] = (byte)(H[i] >> 24);
				result[i * 4 + 1] = (byte)(H[i] >> 16);
				result[i * 4 + 2] = (byte)(H[i] >> 8);
				result[i * 4 + 3] = (byte)(H[i]);
			}

			return result;
		}

		private static uint[] InitializeHashValues()
		{
			return new uint[]
			{
				0x6a09e667, 0xbb67ae85, 0x3c6ef372, 0xa54ff53a,
				0x510e527f, 0x9b05688c, 0x1f83d9ab, 0x5be0cd19
			};
		}

		private static readonly uint[] _K = new uint[]
		{
			0x428a2f98, 0x71374491, 0xb5c0fbcf, 0xe9b5dba5, 0x3956c25b, 0x59f111f1, 0x923f82a4, 0xab1c5ed5,
			0xd807aa98, 0x12835b01, 0x243185be, 0x550c7dc3, 0x72be5d74, 0x80deb1fe, 0x9bdc06a7, 0xc19bf174,
			0xe49b69c1, 0xefbe4786, 0x0fc19dc6, 0x240ca1cc, 0x2de92c6f, 0x4a7484aa, 0x5cb0a9dc, 0x76f988da,
			0x983e5152, 0xa831c66d, 0xb00327c8, 0xbf597fc7, 0xc6e00bf3, 0xd5a79147, 0x06ca6351, 0x14292967,
			0x27b70a85, 0x2e1b2138, 0x4d2c6dfc, 0x53380d13, 0x650a7354, 0x766a0abb, 0x81c2c92e, 0x92722c85,
			0xa2bfe8a1, 0xa81a664b, 0xc24b8b70, 0xc76c51a3, 0xd192e819, 0xd6990624, 0xf40e3585, 0x106aa070,
			0x19a4c116, 0x1e376c08, 0x2748774c, 0x34b0bcb5, 0x391c0cb3, 0x4ed8aa4a, 0x5b9cca4f, 0x682e6ff3,
			0x748f82ee, 0x78a5636f, 0x84c87814, 0x8cc70208, 0x90befffa, 0xa4506ceb, 0xbef9a3f7, 0xc67178f2
		};

		/// <summary>
		/// Compresses one 64-byte block into H. The w array is reused as scratch space and is
		/// cleared first.
		/// </summary>
		private static void ProcessChunk(uint[] w, uint[] H, byte[] chunk)
		{
			// Prepare the message schedule
			Array.Clear(w, 0, w.Length);

			for (int t = 0; t < 16; t++)
			{
				// Block words are read big-endian, as the SHA-256 standard requires.
				w[t] = (uint)(chunk[t * 4] << 24 | chunk[t * 4 + 1] << 16 | chunk[t * 4 + 2] << 8 | chunk[t * 4 + 3]);
			}

			for (int t = 16; t < 64; t++)
			{
				w[t] = GammaOne(w[t - 2]) + w[t - 7] + GammaZero(w[t - 15]) + w[t - 16];
			}

			// Initialize working variables
			uint a = H[0], b = H[1], c = H[2], d = H[3], e = H[4], f = H[5], g = H[6], h = H[7];

			// All additions wrap modulo 2^32 because uint arithmetic is unchecked by default.
			for (int t = 0; t < 64; t++)
			{
				uint temp1 = h + SigmaOne(e) + Ch(e, f, g) + _K[t] + w[t];
				uint temp2 = SigmaZero(a) + Maj(a, b, c);

				h = g;
				g = f;
				f = e;
				e = d + temp1;
				d = c;
				c = b;
				b = a;
				a = temp1 + temp2;
			}

			// Update hash values
			H[0] += a;
			H[1] += b;
			H[2] += c;
			H[3] += d;
			H[4] += e;
			H[5] += f;
			H[6] += g;
			H[7] += h;
		}

		private static void PadMessage(uint[] w, uint[] H, byte[] chunk, int offset, ulong totalLength)
		{
			// Padding the message: append a bit '1' to the message
			chunk[offset++] = 0x80;

			// If there is not enough space to append the length, process the current block and start a new one
			if (offset > 56)
			{
				while (offset < 64)
				{
					chunk[offset++] = 0x00;
				}

				ProcessChunk(w, H, chunk);
				offset = 0;
			}

			// Pad the message with zeros until the end of the block
			while (offset < 56)
			{
				chunk[offset++] = 0x00;
			}

			// Append the original length of the message in bits at the end of the block
			chunk[56] = (byte)(totalLength >> 56);
			chunk[57] = (byte)(totalLength >> 48);
			chunk[58] = (byte)(totalLength >> 40);
			chunk[59] = (byte)(totalLength >> 32);
			chunk[60] = (byte)(totalLength >> 24);
			chunk[61] = (byte)(totalLength >> 16);
			chunk[62] = (byte)(totalLength >> 8);
			chunk[63] = (byte)(totalLength);

			ProcessChunk(w, H, chunk);
		}

		private static uint RotateRight(uint x, int n) => (x >> n) | (x << (32 - n));
		private static uint Ch(uint x, uint y, uint z) => (x & y) ^ (~x & z);
		private static uint Maj(uint x, uint y, uint z) => (x & y) ^ (x & z) ^ (y & z);
		private static uint GammaZero(uint x) => RotateRight(x, 7) ^ RotateRight(x, 18) ^ (x >> 3);
		private static uint GammaOne(uint x) => RotateRight(x, 17) ^ RotateRight(x, 19) ^ (x >> 10);
		private static uint SigmaZero(uint x) => RotateRight(x, 2) ^ RotateRight(x, 13) ^ RotateRight(x, 22);
		private static uint SigmaOne(uint x) => RotateRight(x, 6) ^ RotateRight(x, 11) ^ RotateRight(x, 25);
	}
}
