/*
 * Performs raw RSA with an imported public key using BigInteger arithmetic rather than a platform
 * RSA provider. ImportParameters must run first, because it sets the modulus, exponent and modulus
 * length that Encrypt, Decrypt and VerifyData all read. Encrypt pads the message with PKCS#1 v1.5
 * type 2 or with OAEP built on MGF1. It then turns the padded block into a big-endian integer,
 * raises it to the exponent modulo the modulus, and writes the result back as a fixed-length
 * big-endian block. VerifyData hashes the input with the in-house SHA-256 and hands this instance
 * to Verification.Verify_v15.
 */
using System;
using System.Numerics;
using System.Text;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal class RsaCipher : IDisposable
	{
		public static RsaCipher Create() => new RsaCipher();
		/// <summary>
		/// The parameterless form fixes the key size at 2048 bits, so ImportParameters then accepts
		/// only a 256-byte modulus.
		/// </summary>
		public RsaCipher() : this(2048) { }

		private readonly int _keySize = 2048;

		public RsaCipher(int keySize)
		{
			_keySize = keySize;
		}


		private BigInteger _modulus;
		private BigInteger _exponent;
		/// <summary>
		/// Byte count of the modulus exactly as supplied; Encrypt and Decrypt use it as both the
		/// padding target and the output length.
		/// </summary>
		private int _modulusLength;

		public int ModulusLength { get => _modulusLength; private set => _modulusLength = value; }

		public byte[] Encrypt(byte[] data, GARRITO.RSAEncryptionPadding padding)
		{
			// A 2048-bit key gives mLen 256, so every ciphertext is exactly 256 bytes.
			int mLen = this.ModulusLength;
			byte[] paddedData;

			switch (padding)
			{
				case GARRITO.RSAEncryptionPadding.Pkcs1:
					paddedData = ApplyPkcs1Padding(data, mLen);
					break;
				case GARRITO.RSAEncryptionPadding.OaepSHA1:
					// Both OAEP modes go through the same method; only the hash name differs, and
					// it selects the hash length and the hash used by MGF1.
					paddedData = ApplyOaepSha1Padding(data, mLen, "SHA1");
					break;
				case GARRITO.RSAEncryptionPadding.OaepSHA256:
					paddedData = ApplyOaepSha1Padding(data, mLen, "SHA256");
					break;
				default:
					throw new ArgumentException($"Unsupported padding mode: {padding}");
			}

			var msgNum = BigEndianConverter.FromUnsignedBigEndian(paddedData);
			// ToUnsignedAndBigEndian left-pads with zeros to mLen, so a result whose top byte is
			// zero still comes out 256 bytes long.
			var output = BigInteger.ModPow(msgNum, _exponent, _modulus);
			return BigEndianConverter.ToUnsignedAndBigEndian(output, mLen);
		}

		public byte[] Decrypt(byte[] data)
		{
			var encNum = BigEndianConverter.FromUnsignedBigEndian(data);
			// This uses the same exponent as Encrypt. With a public key imported, it recovers a
			// block that was produced with the private key; it does not invert Encrypt.
			var decNum = BigInteger.ModPow(encNum, _exponent, _modulus);
			return BigEndianConverter.ToUnsignedAndBigEndian(decNum, ModulusLength);
		}

		public void ImportParameters(RsaPublicKey parameters)
		{
			_exponent = BigEndianConverter.FromUnsignedBigEndian(parameters.Exponent);
			_modulus = BigEndianConverter.FromUnsignedBigEndian(parameters.Modulus);
			// The length is the raw byte count, so a leading zero byte counts: a 257-byte modulus
			// gives 2056 bits and fails the check below.
			ModulusLength = parameters.Modulus.Length;

			if (ModulusLength * 8 != _keySize)
			{
				throw new ArgumentException($"RSA modulus length ({ModulusLength * 8} bits) does not match expected key size {_keySize} bits.");
			}
		}

		private byte[] ApplyPkcs1Padding(byte[] data, int size)
		{
			// The data must be shorter than size - 11. For a 256-byte modulus, 244 bytes is the
			// largest input that passes.
			if (data.Length >= size - 11)
			{
				throw new ArgumentException($"Data too large for RSA encryption with PKCS#1 padding. Maximum is {size - 11} bytes.");
			}

			byte[] paddedData = new byte[size];
			int paddedDataOffset = 0;
			paddedData[paddedDataOffset++] = 0x00;
			paddedData[paddedDataOffset++] = 0x02;

			// The block layout is 00 02 PS 00 M. For size 256 and 100 data bytes, PS is 256 - 100
			// - 3 = 153 bytes; the size check keeps it at 8 bytes or more.
			int padLength = size - data.Length - 3;
			using (var random = RandomNumberGenerator.Create())
			{
				byte[] randomByte = new byte[1];
				for (int i = 0; i < padLength; i++)
				{
					byte padByte;
					// Zero bytes are drawn again because a zero inside PS would be read as the
					// separator before the message.
					do
					{
						random.GetBytes(randomByte);
						padByte = randomByte[0];
					} while (padByte == 0);

					paddedData[paddedDataOffset++] = padByte;
				}
			}

			paddedData[paddedDataOffset++] = 0x00;

			Array.Copy(data, 0, paddedData, paddedDataOffset, data.Length);

			return paddedData;
		}

		private byte[] ApplyOaepSha1Padding(byte[] data, int size, string hashAlgorithm)
		{
			int hLen = HashLength(hashAlgorithm);

			// For a 256-byte modulus with SHA-256 (hLen 32), this allows 256 - 64 - 2 = 190 bytes.
			int maxDataLength = size - 2 * hLen - 2;
			if (data.Length > maxDataLength)
			{
				throw new ArgumentException($"Data too large for RSA encryption with OAEP padding. Maximum is {maxDataLength} bytes.");
			}


			byte[] seed = new byte[hLen];
			using (var random = RandomNumberGenerator.Create())
			{
				random.GetBytes(seed);
			}

			// The zeros before the 0x01 marker form PS, and the message is right-aligned after the
			// marker.
			byte[] dataWithPadding = new byte[maxDataLength + 1];
			Array.Copy(data, 0, dataWithPadding, dataWithPadding.Length - data.Length, data.Length);

			dataWithPadding[dataWithPadding.Length - data.Length - 1] = 0x01;


			// This is the hash of an empty label.
			byte[] LHash = ComputeHash(new byte[0], hashAlgorithm);
			// DB = lHash || PS || 01 || M, with length size - hLen - 1; for 256 and 32 that is 223
			// bytes.
			byte[] DB = new byte[size - hLen - 1];
			Array.Copy(LHash, 0, DB, 0, hLen);
			Array.Copy(dataWithPadding, 0, DB, hLen, dataWithPadding.Length);

			byte[] dbMask = MGF1(seed, DB.Length, hashAlgorithm);
			byte[] maskedDB = new byte[DB.Length];
			for (int i = 0; i < DB.Length; i++)
			{
				maskedDB[i] = (byte)(DB[i] ^ dbMask[i]);
			}

			// The seed mask is derived from the already masked DB, so DB has to be masked first.
			byte[] seedMask = MGF1(maskedDB, hLen, hashAlgorithm);
			byte[] maskedSeed = new byte[seed.Length];
			for (int i = 0; i < seed.Length; i++)
			{
				maskedSeed[i] = (byte)(seed[i] ^ seedMask[i]);
			}


			// Total length is 1 + hLen + (size - hLen - 1) = size.
			byte[] paddedMessage = new byte[size];
			paddedMessage[0] = 0x00;
			Array.Copy(maskedSeed, 0, paddedMessage, 1, maskedSeed.Length);
			Array.Copy(maskedDB, 0, paddedMessage, 1 + maskedSeed.Length, maskedDB.Length);

			return paddedMessage;
		}


		private byte[] MGF1(byte[] seed, int length, string hashAlgorithm)
		{

			int hLen = HashLength(hashAlgorithm);
			byte[] mask = new byte[length];
			byte[] counterBytes = new byte[4];

			// The loop runs ceil(length / hLen) times. For 223 bytes and hLen 32 that is 7 blocks,
			// and the last block copies only 223 - 192 = 31 bytes.
			for (int count = 0; count < Math.Ceiling((double)length / hLen); count++)
			{
				// The counter is appended to the seed as a 4-byte big-endian value.
				counterBytes[0] = (byte)(count >> 24);
				counterBytes[1] = (byte)(count >> 16);
				counterBytes[2] = (byte)(count >> 8);
				counterBytes[3] = (byte)(count);

				byte[] concatenatedBytes = new byte[seed.Length + 4];
				Array.Copy(seed, 0, concatenatedBytes, 0, seed.Length);
				Array.Copy(counterBytes, 0, concatenatedBytes, seed.Length, 4);

				byte[] hashBytes = ComputeHash(concatenatedBytes, hashAlgorithm);
				int copyLength = Math.Min(hLen, length - count * hLen);
				Array.Copy(hashBytes, 0, mask, count * hLen, copyLength);
			}

			return mask;

		}

		private int HashLength(string hashAlgorithm)
		{
			switch (hashAlgorithm.ToUpper())
			{
				case "SHA1":
					return 20;
				case "SHA256":
					return 32;
			}
			throw new ArgumentException("Unsupported hash algorithm: " + hashAlgorithm);
		}
		/// <summary>
		/// Only SHA256 is computed, through Sha256Hash; any other name throws
		/// NotSupportedException.
		/// </summary>
		private byte[] ComputeHash(byte[] data, string hashAlgorithm)
		{
			if (hashAlgorithm.ToUpper() == "SHA256")
			{
				return Sha256Hash.ComputeHash(data);
			}
			throw new NotSupportedException("Unsupported hash algorithm: " + hashAlgorithm);
		}

		public bool VerifyData(byte[] buffer, byte[] signature, GARRITO.HashAlgorithmName algorithmName, GARRITO.RSASignaturePadding padding)
		{
			// Only SHA-256 with PKCS#1 passes; any other combination throws ArgumentException
			// before any hashing.
			if (algorithmName != GARRITO.HashAlgorithmName.SHA256)
				throw new ArgumentException($"Unsupported algorithm: {algorithmName}");
			if (padding != GARRITO.RSASignaturePadding.Pkcs1)
				throw new ArgumentException($"Unsupported padding: {padding}");

			byte[] hash = Sha256Hash.ComputeHash(buffer);
			return VerifyHash(hash, signature, padding);
		}

		private bool VerifyHash(byte[] hash, byte[] signature, GARRITO.RSASignaturePadding padding)
		{
			if (padding != GARRITO.RSASignaturePadding.Pkcs1)
				throw new ArgumentException("Unsupported padding");

			// Passing this instance lets the verifier use the modulus and exponent imported here.
			var rsa = this;
			return Verification.Verify_v15(rsa, hash, signature);
		}

		public void Dispose()
		{
			// No resources are held, so Dispose has no effect beyond suppressing finalization.
			GC.SuppressFinalize(this);
		}
	}
}
