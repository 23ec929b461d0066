/*
 * Implements RSA public-key operations, SHA-256 hashing and a Base32 codec directly over
 * BigInteger and byte arrays. RsaCipher keeps one imported key and runs every operation as a
 * single ModPow, so ImportParameters must run before Encrypt, Decrypt or VerifyData use the key.
 * Encryption first pads input with PKCS#1 v1.5 or OAEP; OAEP draws its label hash and masks from
 * the Sha256 class, which also supplies the digest that VerifyData hands to q.Verify_v15.
 * BigIntegerConverter moves between unsigned big-endian arrays and BigInteger by hand.
 * Base32Encoder packs bytes into 5-bit groups over a 32-character alphabet and back, accepting a
 * few look-alike letters when decoding.
 */
using System;
using System.Numerics;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// Holds the key as unsigned BigInteger values; the expected key size is fixed at construction
	/// and checked against the modulus on import.
	/// </summary>
	internal class RsaCipher : IDisposable
	{
		// Modulus parameter
		private BigInteger _modulus;

		// Public exponent
		private BigInteger _exponent;

		/// <summary>
		/// Stays 0 until ImportParameters sets it from the modulus byte count.
		/// </summary>
		private int _modulusLength; // Modulus length in bytes


		/// <summary>
		/// Same as the parameterless constructor, so the instance expects a 2048-bit modulus.
		/// </summary>
		public static RsaCipher Create()
		{
			return new RsaCipher();
		}

		public RsaCipher() : this(2048)
		{
		}
		
		/// <summary>
		/// The constructor overwrites this initializer, so the value that counts is the one passed
		/// to RsaCipher(int), including the 2048 chained from the parameterless constructor.
		/// </summary>
		private readonly int _keySize = 2048;

		public RsaCipher(int keySize)
		{
			_keySize = keySize;
		}

		/// <summary>
		/// Pads data to exactly ModulusLength bytes, reads it as an unsigned big-endian number and
		/// raises it to the exponent modulo the modulus.
		/// </summary>
		public byte[] Encrypt(byte[] data, GARRITO.RSAEncryptionPadding padding)
		{
			// With no key imported k is 0, and both padding routines reject every input because
			// their size limits go negative.
			var k = ModulusLength;
			byte[] paddedData;
			switch (padding)
			{
				case GARRITO.RSAEncryptionPadding.Pkcs1:
					paddedData = PadPkcs1(data, k);
					break;
				case GARRITO.RSAEncryptionPadding.OaepSHA1:
					// ComputeHash handles only SHA256, so this mode throws NotSupportedException
					// when OAEP hashes its label.
					paddedData = PadOaep(data, k, "SHA1");
					break;
				case GARRITO.RSAEncryptionPadding.OaepSHA256:
					paddedData = PadOaep(data, k, "SHA256");
					break;
				default:
					throw new ArgumentException($"Unsupported padding mode: {padding}");
			}

			// Convert byte array into number
			// The parameter isUnsigned = true signifies that the value should be considered as positive (unsigned) integer.
			// The parameter isBigEndian = true signifies that most significant byte is at the start of the array.
			var number = new BigInteger(paddedData, true, true);
			var resultNumber = BigInteger.ModPow(number, _exponent, _modulus);
			// Leading zero bytes are dropped by ToByteArray(isUnsigned, isBigEndian), so the
			// result can be shorter than ModulusLength.
			return resultNumber.ToByteArray(true, true);
		}

		/// <summary>
		/// Performs the same ModPow as Encrypt on the raw input, with no padding removed from the
		/// result, and the same leading-zero trimming on output.
		/// </summary>
		public byte[] Decrypt(byte[] data)
		{
			var number = new BigInteger(data, true, true);
			var resultNumber = BigInteger.ModPow(number, _exponent, _modulus);
			return resultNumber.ToByteArray(true, true);
		}

		/// <summary>
		/// Both values arrive as unsigned big-endian bytes; the byte length of the modulus array,
		/// leading zeros included, becomes ModulusLength.
		/// </summary>
		public void ImportParameters(RsaKeyParameters parameters)
		{
			_exponent = new BigInteger(parameters.Exponent, true, true);
			_modulus = new BigInteger(parameters.Modulus, true, true);
			ModulusLength = parameters.Modulus.Length;
			// A 256-byte modulus gives 2048 bits and passes for the default size, while a 257-byte
			// array with a leading zero is rejected.
			if (ModulusLength * 8 != _keySize)
			{
				throw new ArgumentException($"RSA modulus length ({ModulusLength * 8} bits) does not match expected key size {_keySize} bits.");
			}
		}

		public int ModulusLength
		{
			get { return _modulusLength; }
			private set { _modulusLength = value; }
		}

		/// <summary>
		/// Builds 00 02 PS 00 data, where PS is random nonzero filler, so the output is always
		/// exactly length bytes.
		/// </summary>
		private byte[] PadPkcs1(byte[] data, int length)
		{
			if (data.Length > length - 11)
			{
				throw new ArgumentException($"Data too large for RSA encryption with PKCS#1 padding. Maximum is {length - 11} bytes.");
			}

			byte[] padded = new byte[length];
			int bt = 0;
			padded[bt++] = 0x00;
			padded[bt++] = 0x02;

			// For length 256 and 32 data bytes, PS is 221 bytes: 2 + 221 + 1 + 32 = 256; the size
			// check keeps PS at 8 bytes or more.
			int paddingLength = length - data.Length - 3;

			for (int z = 0; z < paddingLength; z++)
			{
				byte paddingByte;
				do
				{
					// The upper bound is exclusive, so values fall in 1..255; no zero may appear
					// in PS, because the zero after it marks where the data starts.
					paddingByte = (byte)RandomNumberGenerator.GetInt32(1, 256);
				} while (paddingByte == 0);

				padded[bt++] = paddingByte;
			}

			padded[bt++] = 0x00;

			Array.Copy(data, 0, padded, bt, data.Length);

			return padded;
		}

		/// <summary>
		/// Produces 00 || maskedSeed || maskedDB, where each half is masked with output of
		/// GenerateMask seeded by the other.
		/// </summary>
		private byte[] PadOaep(byte[] data, int length, string hashAlgorithm)
		{
			int hashLength = GetHashLength(hashAlgorithm);
			// Largest message size; with length 256 and SHA-256 (32 bytes) that is 256 - 64 - 2 =
			// 190.
			int maskedDBLength = length - 2 * hashLength - 2;

			if (data.Length > maskedDBLength)
			{
				throw new ArgumentException($"Data too large for RSA encryption with OAEP padding. Maximum is {maskedDBLength} bytes.");
			}

			byte[] seed = new byte[hashLength];
			RandomNumberGenerator.Fill(seed);

			// DB holds zero filler, then 0x01, then the message right-aligned; it is one byte
			// longer than the maximum message to make room for the separator.
			byte[] DB = new byte[maskedDBLength + 1];
			Array.Copy(data, 0, DB, DB.Length - data.Length, data.Length);
			DB[DB.Length - data.Length - 1] = 0x01; // Separator

			// Hash the empty label and copy the hash into DB
			byte[] lHash = ComputeHash(new byte[0], hashAlgorithm);
			// Sized length - hashLength - 1, exactly hashLength + DB.Length, so it holds the label
			// hash followed by all of DB; with 256 and 32 that is 223 bytes.
			byte[] paddedLHash = new byte[length - hashLength - 1];
			Array.Copy(lHash, 0, paddedLHash, 0, hashLength);
			Array.Copy(DB, 0, paddedLHash, hashLength, DB.Length);

			// Mask DB
			byte[] dbMask = GenerateMask(seed, paddedLHash.Length, hashAlgorithm);
			// The seed mask generated next is derived from maskedDB, so maskedDB has to be
			// finished before the seed can be masked.
			byte[] maskedDB = new byte[paddedLHash.Length];
			for (int z = 0; z < paddedLHash.Length; z++)
			{
				maskedDB[z] = (byte)(paddedLHash[z] ^ dbMask[z]);
			}

			// Mask seed
			byte[] seedMask = GenerateMask(maskedDB, hashLength, hashAlgorithm);
			byte[] maskedSeed = new byte[seed.Length];
			for (int z = 0; z < seed.Length; z++)
			{
				maskedSeed[z] = (byte)(seed[z] ^ seedMask[z]);
			}

			// Construct final padded data
			byte[] paddedData = new byte[length];
			paddedData[0] = 0x00; // Encoded message starts with a 0x00 byte
			Array.Copy(maskedSeed, 0, paddedData, 1, maskedSeed.Length);
			// Total is 1 + hashLength + (length - hashLength - 1) = length bytes.
			Array.Copy(maskedDB, 0, paddedData, 1 + maskedSeed.Length, maskedDB.Length);

			return paddedData;
		}

		/// <summary>
		/// Concatenates hash(seed || counter) for counter 0, 1, 2 and so on, with the counter as
		/// four big-endian bytes, until length bytes are filled.
		/// </summary>
		private byte[] GenerateMask(byte[] seed, int length, string hashAlgorithm)
		{
			int hashLength = GetHashLength(hashAlgorithm);
			byte[] mask = new byte[length];
			byte[] counter = new byte[4];
			// For length 223 and 32-byte hashes this runs ceil(6.97) = 7 times.
			for (int z = 0; z < Math.Ceiling((double)length / hashLength); z++)
			{
				counter[0] = (byte)(z >> 24);
				counter[1] = (byte)(z >> 16);
				counter[2] = (byte)(z >> 8);
				counter[3] = (byte)z;

				byte[] input = new byte[seed.Length + 4];
				Array.Copy(seed, 0, input, 0, seed.Length);
				Array.Copy(counter, 0, input, seed.Length, 4);

				byte[] hash = ComputeHash(input, hashAlgorithm);
				// The last block is cut short: with length 223 the seventh copy takes 223 - 192 =
				// 31 bytes.
				int maskLength = Math.Min(hashLength, length - z * hashLength);
				Array.Copy(hash, 0, mask, z * hashLength, maskLength);
			}

			return mask;
		}

		/// <summary>
		/// The comparison is case-insensitive because the name is upper-cased first.
		/// </summary>
		private int GetHashLength(string hashAlgorithm)
		{
			switch (hashAlgorithm.ToUpper())
			{
				case "SHA1":
					return 20; // SHA-1 produces a 160-bit (20-byte) hash
				case "SHA256":
					return 32; // SHA-256 produces a 256-bit (32-byte) hash
				default:
					throw new ArgumentException("Unsupported hash algorithm: " + hashAlgorithm);
			}
		}

		/// <summary>
		/// Only SHA256 is computed; any other name, SHA1 included, throws NotSupportedException.
		/// </summary>
		private byte[] ComputeHash(byte[] data, string hashAlgorithm)
		{
			if (hashAlgorithm.ToUpper() == "SHA256")
			{
				return Sha256.ComputeHash(data);
			}
			else
			{
				throw new NotSupportedException("Unsupported hash algorithm: " + hashAlgorithm);
			}
		}

		/// <summary>
		/// Accepts only SHA256 with PKCS#1 padding and throws ArgumentException for anything else,
		/// before any hashing is done.
		/// </summary>
		public bool VerifyData(byte[] buffer, byte[] signature, GARRITO.HashAlgorithmName algorithmName, GARRITO.RSASignaturePadding padding)
		{
			if (algorithmName != GARRITO.HashAlgorithmName.SHA256)
			{
				throw new ArgumentException($"Unsupported algorithm: {algorithmName}");
			}

			if (padding != GARRITO.RSASignaturePadding.Pkcs1)
			{
				throw new ArgumentException($"Unsupported padding: {padding}");
			}

			var hash = Sha256.ComputeHash(buffer);

			return VerifyHash(hash, signature, padding);
		}

		private bool VerifyHash(byte[] hash, byte[] signature, GARRITO.RSASignaturePadding padding)
		{
			if (padding != GARRITO.RSASignaturePadding.Pkcs1)
			{
				throw new ArgumentException("Unsupported padding");
			}

			// The outcome comes entirely from q.Verify_v15, which receives this cipher with its
			// imported key.
			return q.Verify_v15(this, hash, signature);
		}


		#region Implementation of IDisposable

		/// <summary>
		/// Nothing is released here; the method only calls GC.SuppressFinalize.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}

		#endregion
	}
	
	/// <summary>
	/// Converts by hand between unsigned big-endian arrays and BigInteger's little-endian
	/// two's-complement byte form.
	/// </summary>
	class BigIntegerConverter
	{
		// Convert from big-endian byte array to BigInteger, considering as unsigned
		public static BigInteger FromUnsignedBigEndian(byte[] data)
		{
			// Null and empty input both read as zero, not as an error.
			if (data == null || data.Length == 0)
				return BigInteger.Zero; // Return zero if the array is empty

			// Create a mutable copy of the input data
			byte[] copy = new byte[data.Length];
			Array.Copy(data, 0, copy, 0, data.Length);

			// Convert to little-endian order if system architecture is little-endian
			if (BitConverter.IsLittleEndian)
				Array.Reverse(copy);

			// Check if the most significant byte has its sign bit set
			if ((data[0] & 0x80) != 0)
			{
				// Resize the array to 1 larger to reserve space for a positive value
				byte[] adjusted = new byte[copy.Length + 1];
				// Without the extra zero byte, {0x80} would read as -128; with it, the value is
				// 128.
				Array.Copy(copy, 0, adjusted, 0, copy.Length);
				adjusted[adjusted.Length - 1] = 0x00; // Set the sign bit to 0 to indicate positive value
				copy = adjusted;
			}

			// Initialize BigInteger from the modified array
			return new BigInteger(copy);
		}

		// Convert from BigInteger to unsigned big-endian byte array
		public static byte[] ToUnsignedAndBigEndian(BigInteger value, int expectedLength)
		{
			// Convert BigInteger to byte array, which may include a sign byte
			byte[] bytes = value.ToByteArray();

			// Remove the most significant zero byte if present
			if (bytes.Length > 0 && bytes[bytes.Length - 1] == 0)
			{
				// ToByteArray adds a zero sign byte when the top bit is set; dropping it here also
				// turns zero's single {0x00} into an empty array, which is then padded.
				Array.Resize(ref bytes, bytes.Length - 1);
			}

			// Reverse the array if the system architecture is little-endian
			if (BitConverter.IsLittleEndian)
				Array.Reverse(bytes);

			// If the array length is less than expected, pad it with zeros at the beginning
			if (bytes.Length < expectedLength)
			{
				// Left-pads with zeros: 128 with expectedLength 2 becomes {0x00, 0x80}.
				byte[] padded = new byte[expectedLength];
				Array.Copy(bytes, 0, padded, expectedLength - bytes.Length, bytes.Length);
				return padded;
			}
			// If the array length is more than expected, truncate it (should not typically happen if expectedLength is chosen appropriately)
			else if (bytes.Length > expectedLength)
			{
				// Keeps the low-order expectedLength bytes and drops the high ones.
				byte[] truncated = new byte[expectedLength];
				Array.Copy(bytes, bytes.Length - expectedLength, truncated, 0, expectedLength);
				return truncated;
			}

			// Return the array if it matches the expected size
			return bytes;
		}
	}
	
	/// <summary>
	/// Hashes a complete in-memory buffer to a 32-byte digest by filling 64-byte blocks and
	/// compressing each into eight running 32-bit words.
	/// </summary>
	static class Sha256
	{
		/// <summary>
		/// One constant per round; ProcessBlock indexes it by round number 0..63.
		/// </summary>
		private static readonly uint[] _K = new uint[] {
			0x428a2f98, 0x71374491, 0xb5c0fbcf, 0xe9b5dba5, 0x3956c25b, 0x59f111f1, 0x923f82a4, 0xab1c5ed5,
			0xd807aa98, 0x12835b01, 0x243185be, 0x550c7dc3, 0x72be5d74, 0x80deb1fe, 0x9bdc06a7, 0xc19bf174,
			0xe49b69c1, 0xefbe4786, 0x0fc19dc6, 0x240ca1cc, 0x2de92c6f, 0x4a7484aa, 0x5cb0a9dc, 0x76f988da,
			0x983e5152, 0xa831c66d, 0xb00327c8, 0xbf597fc7, 0xc6e00bf3, 0xd5a79147, 0x06ca6351, 0x14292967,
			0x27b70a85, 0x2e1b2138, 0x4d2c6dfc, 0x53380d13, 0x650a7354, 0x766a0abb, 0x81c2c92e, 0x92722c85,
			0xa2bfe8a1, 0xa81a664b, 0xc24b8b70, 0xc76c51a3, 0xd192e819, 0xd6990624, 0xf40e3585, 0x106aa070,
			0x19a4c116, 0x1e376c08, 0x2748774c, 0x34b0bcb5, 0x391c0cb3, 0x4ed8aa4a, 0x5b9cca4f, 0x682e6ff3,
			0x748f82ee, 0x78a5636f, 0x84c87814, 0x8cc70208, 0x90befffa, 0xa4506ceb, 0xbef9a3f7, 0xc67178f2
		};

		public static byte[] ComputeHash(byte[] buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			uint[] hash = InitialHash();
			// Counts message bits; Final writes the count into the last block as a big-endian
			// 64-bit value.
			ulong bitLen = 0;
			byte[] block = new byte[64];
			uint[] w = new uint[64];
			int blockIdx = 0;

			int length = buffer.Length;
			for (int z = 0; z < length; z++)
			{
				block[blockIdx++] = buffer[z];
				bitLen += 8;

				// Full blocks are compressed as soon as they fill, and the block array is reused;
				// bytes left over go to Final with blockIdx marking how many.
				if (blockIdx == 64)
				{
					ProcessBlock(w, hash, block);
					blockIdx = 0;
				}
			}

			// Runs even for an empty buffer, which yields a single padding block.
			Final(w, hash, block, blockIdx, bitLen);

			byte[] resultHash = new byte[32];
			// Each of the eight words is written most significant byte first.
			for(int h = 0; h < 8; h++)
			{
				resultHash[h * 4] = (byte)(hash[h] >> 24);
				resultHash[h * 4 + 1] = (byte)(hash[h] >> 16);
				resultHash[h * 4 + 2] = (byte)(hash[h] >> 8);
				resultHash[h * 4 + 3] = (byte)hash[h];
			}

			return resultHash;
		}

		private static uint[] InitialHash()
		{
			return new uint[] {
				0x6a09e667,0xbb67ae85,0x3c6ef372,0xa54ff53a,
				0x510e527f,0x9b05688c,0x1f83d9ab,0x5be0cd19
			};
		}

		/// <summary>
		/// Updates hash in place, so blocks must be processed in message order; the additions
		/// depend on uint arithmetic wrapping modulo 2^32.
		/// </summary>
		private static void ProcessBlock(uint[] ws, uint[] hash, byte[] block)
		{
			Array.Clear(ws, 0, ws.Length);

			for (int z = 0; z < 16; z++)
			{
				ws[z] = ((uint)block[z * 4] << 24) | ((uint)block[z * 4 + 1] << 16) |
						 ((uint)block[z * 4 + 2] << 8) | (block[z * 4 + 3]);
			}

			// Words 16..63 are derived from earlier words, so the first 16 must be loaded from the
			// block beforehand.
			for (int z = 16; z < 64; z++)
			{
				ws[z] = SmallSigma1(ws[z - 2]) + ws[z - 7] + SmallSigma0(ws[z - 15]) + ws[z - 16];
			}

			uint A = hash[0];
			uint B = hash[1];
			uint C = hash[2];
			uint D = hash[3];
			uint E = hash[4];
			uint F = hash[5];
			uint G = hash[6];
			uint H = hash[7];

			for (int z = 0; z < 64; z++)
			{
				uint ch = Ch(E, F, G);

				uint temp1 = H + BigSigma1(E) + ch + _K[z] + ws[z];
				uint maj = Maj(A, B, C);
				uint temp2 = BigSigma0(A) + maj;


				H = G;
				G = F;
				F = E;
				E = D + temp1;
				D = C;
				C = B;
				B = A;
				A = temp1 + temp2;
			}

			// Adding the working values back is what chains this block's result into the next one.
			hash[0] += A;
			hash[1] += B;
			hash[2] += C;
			hash[3] += D;
			hash[4] += E;
			hash[5] += F;
			hash[6] += G;
			hash[7] += H;
		}

		/// <summary>
		/// Appends the 0x80 marker, zero filler and the 8-byte bit length, using one or two blocks.
		/// </summary>
		private static void Final(uint[] ws, uint[] hash, byte[] block, int index, ulong bitLen)
		{
			block[index++] = 0x80;

			// With 55 leftover bytes the marker ends at index 56 and the length fits; with 56
			// leftover bytes index becomes 57, so an extra block is needed.
			if (index > 56)
			{  // Need additional padding block
				while (index < 64) block[index++] = 0x00;
				ProcessBlock(ws, hash, block);
				index = 0;
			}

			// Pad to 448 bits mod 512
			while (index < 56) block[index++] = 0x00;

			// Append length
			block[56] = (byte)(bitLen >> 56);
			block[57] = (byte)(bitLen >> 48);
			block[58] = (byte)(bitLen >> 40);
			block[59] = (byte)(bitLen >> 32);
			block[60] = (byte)(bitLen >> 24);
			block[61] = (byte)(bitLen >> 16);
			block[62] = (byte)(bitLen >> 8);
			block[63] = (byte)(bitLen & 0xFF);

			// The block array is reused, so the zero filler above must overwrite any leftover
			// bytes before this call.
			ProcessBlock(ws, hash, block);
		}

		/// <summary>
		/// Called only with constant shifts between 2 and 25.
		/// </summary>
		private static uint RotateRight(uint value, int bits)
		{
			return (value >> bits) | (value << (32 - bits));
		}
		private static uint Ch(uint x, uint y, uint z)
		{
			return (x & y) ^ (~x & z);
		}
		private static uint Maj(uint x, uint y, uint z)
		{
			return (x & y) ^ (x & z) ^ (y & z);
		}
		private static uint SmallSigma0(uint x)
		{
			return RotateRight(x, 7) ^ RotateRight(x, 18) ^ (x >> 3);
		}
		private static uint SmallSigma1(uint x)
		{
			return RotateRight(x, 17) ^ RotateRight(x, 19) ^ (x >> 10);
		}
		private static uint BigSigma0(uint x)
		{
			return RotateRight(x, 2) ^ RotateRight(x, 13) ^ RotateRight(x, 22);
		}
		private static uint BigSigma1(uint x)
		{
			return RotateRight(x, 6) ^ RotateRight(x, 11) ^ RotateRight(x, 25);
		}
	}

	/// <summary>
	/// Groups bits least significant first: input bit z is bit z % 8 of byte z / 8, and it becomes
	/// bit z % 5 of group z / 5.
	/// </summary>
	static class Base32Encoder
	{
		private static Dictionary<char, char> Replacements
		{
			get
			{
				return _base32Replacements;
			}
		}

		private static Dictionary<char, byte> ReverseMap
		{
			get
			{
				return _base32ReverseMap;
			}
		}

		// Base32 alphabet: 0123456789ABCDEFGHJKMNPQRSTVWXYZ (Crockford's Base32 alphabet with omitted chars I, L, O, U)
		private static readonly char[] Base32Map = {
			'0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
			'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K',
			'M', 'N', 'P', 'Q', 'R', 'S', 'T', 'V', 'W', 'X',
			'Y', 'Z'
		};

		/// <summary>
		/// Index is the bit position, 0 being the least significant bit.
		/// </summary>
		private static readonly byte[] BitsMask = { 0x1, 0x2, 0x4, 0x8, 0x10, 0x20, 0x40, 0x80 };

		// Base32 character replacements (for applying conventional common replacements during decoding)
		private static readonly Dictionary<char, char> _base32Replacements = new Dictionary<char, char> {
			{ 'I', '1' }, { 'L', '1' }, { 'O', '0' }, { 'U', 'V' }
		};

		// Reverse mapping of base32 alphabet to bit patterns
		private static readonly Dictionary<char, byte> _base32ReverseMap = Base32Map.Select((b, i) => new { value = b, i }).ToDictionary(k => k.value, v => (byte)v.i);

		public static string ToBase32(byte[] bit8Array)
		{
			int totalBits = bit8Array.Length * 8;
			int remainder = totalBits % 5;
			// One byte, 0xFF, gives 8 bits, so 2 groups: bits 0..4 make 31 ('Z') and bits 5..7
			// make 7 ('7'), producing "Z7".
			byte[] bit5Array = new byte[totalBits / 5 + (remainder > 0 ? 1 : 0)];

			// Bit-by-bit manipulation
			for (int z = 0; z < totalBits; z++)
			{
				bool bit = GetBit(bit8Array[z / 8], z % 8);
				bit5Array[z / 5] = SetBit(bit5Array[z / 5], z % 5, bit);
			}

			// Building text from the 5-bit array
			StringBuilder result = new StringBuilder();
			for (int z = 0; z < bit5Array.Length; z++)
				result.Append(Base32Map[bit5Array[z]]);

			return result.ToString();
		}

		/// <summary>
		/// Returns floor(length * 5 / 8) bytes; trailing bits that do not fill a whole byte are
		/// dropped, so "Z7" decodes back to {0xFF}.
		/// </summary>
		public static byte[] FromBase32(string text)
		{
			int totalBits = text.Length * 5;
			int count = totalBits / 8;
			byte[] result8bit = new byte[count];

			// Base32 to bit array conversion
			for (int z = 0, bit = count * 8; z < bit; z++)
			{
				char ch = text[z / 5];
				if (Replacements.ContainsKey(ch))
					ch = Replacements[ch];

				bool b = GetBit(ReverseMap[ch], z % 5);
				result8bit[z / 8] = SetBit(result8bit[z / 8], z % 8, b);
			}

			return result8bit;
		}

		public static string TextToBase32(string text)
		{
			// Null and empty both return an empty string rather than throwing.
			if (string.IsNullOrEmpty(text))
				return string.Empty;

			return ToBase32(Encoding.UTF8.GetBytes(text));
		}

		public static string TextFromBase32(string base32)
		{
			if (string.IsNullOrEmpty(base32))
				return string.Empty;

			byte[] text8bit = FromBase32(base32);

			// The decoded bytes are read as UTF-8, matching TextToBase32.
			return Encoding.UTF8.GetString(text8bit);
		}

		// Getting a bit from a byte
		private static bool GetBit(byte src, int pos)
		{
			return (src & BitsMask[pos]) != 0;
		}
		
		// Setting bit in a byte
		private static byte SetBit(byte src, int pos, bool value)
		{
			// Only ever turns bits on, so the target bytes must start at zero, which the freshly
			// allocated arrays guarantee.
			return value ? (byte)(src | BitsMask[pos]) : src;
		}
	}
}
