/*
 * Provides RSA public-key operations built on System.Numerics.BigInteger, plus a separate 5-bit
 * text encoding. RsaEngine keeps an imported exponent and modulus, pads input with PKCS#1 v1.5 or
 * OAEP, and raises it to e mod n; it hands signature checks to Pkcs1SignatureVerifier, passing
 * itself. Every RsaEngine operation goes through BigIntegerConverter to move between unsigned
 * big-endian byte arrays and BigInteger. ImportParameters must run before Encrypt, Decrypt or
 * VerifyData, because until then n and e are zero and ModulusLength is 0. Base32Encoder converts
 * bytes and UTF-8 text to and from a 32-symbol alphabet, packing bits least-significant first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    /// <summary>
    /// Holds only an exponent and a modulus, and every operation is a single ModPow with e, so the
    /// engine has no second exponent to undo its own Encrypt.
    /// </summary>
    internal class RsaEngine : IDisposable
    {
        private BigInteger n;
        private BigInteger e;

        public static RsaEngine Create()
        {
            return new RsaEngine();
        }
        /// <summary>
        /// Expected modulus size in bits; the constructor overwrites the initializer, and
        /// ImportParameters compares against it.
        /// </summary>
        private readonly int _keySize = 2048;

        public RsaEngine()
            : this(2048)
        { }

        public RsaEngine(int keySize)
        {
            this._keySize = keySize;
        }

        /// <summary>
        /// Pads data to exactly ModulusLength bytes, reads the block as an unsigned big-endian
        /// integer, computes message^e mod n and returns the result at the same fixed length.
        /// </summary>
        public byte[] Encrypt(byte[] data, ActivationApi.RSAEncryptionPadding padding)
        {
            int modulusLength = this.ModulusLength;

            byte[] paddedData;
            switch (padding)
            {
                case ActivationApi.RSAEncryptionPadding.Pkcs1:
                    paddedData = this.ApplyPKCS1Padding(data, modulusLength);
                    break;
                case ActivationApi.RSAEncryptionPadding.OaepSHA1:
                    paddedData = this.ApplyOAEPPadding(data, modulusLength, "SHA1");
                    break;
                case ActivationApi.RSAEncryptionPadding.OaepSHA256:
                    paddedData = this.ApplyOAEPPadding(data, modulusLength, "SHA256");
                    break;
                default:
                    throw new ArgumentException($"Unsupported padding mode: {padding}");
            }

            BigInteger message = BigIntegerConverter.FromUnsignedBigEndian(paddedData);
            BigInteger result = BigInteger.ModPow(message, this.e, this.n);

            // Left-pads with zeros, so a 2048-bit key always yields 256 output bytes even when the
            // result's top bytes are zero.
            return BigIntegerConverter.ToUnsignedAndBigEndian(result, modulusLength);
        }

        /// <summary>
        /// Applies the same raw exponentiation with e and no padding handling, so the caller gets
        /// the whole ModulusLength-byte block with any padding still in place.
        /// </summary>
        public byte[] Decrypt(byte[] data)
        {
            return BigIntegerConverter.ToUnsignedAndBigEndian(BigInteger.ModPow(BigIntegerConverter.FromUnsignedBigEndian(data), this.e, this.n), this.ModulusLength);
        }

        /// <summary>
        /// The fields are assigned before the size check, so a rejected key still replaces n and e.
        /// </summary>
        public void ImportParameters(RsaKeyParameters parameters)
        {
            this.e = BigIntegerConverter.FromUnsignedBigEndian(parameters.Exponent);
            this.n = BigIntegerConverter.FromUnsignedBigEndian(parameters.Modulus);
            // Length comes from the byte count, not the numeric size: a 256-byte modulus gives
            // 2048 bits, but a 257-byte one with a leading zero gives 2056 and throws under the
            // default size.
            this.ModulusLength = parameters.Modulus.Length;

            if (this.ModulusLength * 8 != this._keySize)
            {
                throw new ArgumentException($"RSA modulus length ({this.ModulusLength * 8} bits) does not match expected key size {this._keySize} bits.");
            }
        }

        public int ModulusLength { get; private set; }

        /// <summary>
        /// Builds 00 02 PS 00 M, where PS is k - len - 3 bytes; for k = 256 and a 32-byte message,
        /// PS is 221 bytes. The guard rejects data of k - 11 bytes or more, which keeps PS at least
        /// 9 bytes.
        /// </summary>
        private byte[] ApplyPKCS1Padding(byte[] data, int modulusLength)
        {
            if (data.Length >= modulusLength - 11)
            {
                throw new ArgumentException($"Data too large for RSA encryption with PKCS#1 padding. Maximum is {modulusLength - 11} bytes.");
            }

            byte[] paddedData = new byte[modulusLength];
            int offset = 0;

            // First byte must be 0
            paddedData[offset++] = 0x00;

            // Second byte: block type 02 (for encryption)
            paddedData[offset++] = 0x02;

            // PS (padding string) - random non-zero bytes
            int paddingLength = modulusLength - data.Length - 3; // 3 = 1 (first byte) + 1 (second byte) + 1 (separator byte)

            // Generate random padding that doesn't contain zeros
            for (int i = 0; i < paddingLength; i++)
            {
                byte randomByte;
                do
                {
                    // The upper bound of GetInt32 is exclusive, so values are 1..255. Zero must
                    // stay out of PS because the first zero byte marks where the message starts.
                    randomByte = (byte)RandomNumberGenerator.GetInt32(1, 256); // Range 1-255 to avoid zeros
                } while (randomByte == 0);

                paddedData[offset++] = randomByte;
            }

            // Separator byte (00)
            paddedData[offset++] = 0x00;

            // Copy the actual data to the end of the padded data
            Array.Copy(data, 0, paddedData, offset, data.Length);

            return paddedData;
        }

        /// <summary>
        /// Produces 00 || maskedSeed (hLen bytes) || maskedDB (k - hLen - 1 bytes). For k = 256
        /// with hLen = 32, the message may be up to 190 bytes and maskedDB is 223 bytes.
        /// </summary>
        private byte[] ApplyOAEPPadding(byte[] data, int modulusLength, string hashAlgorithm)
        {
            // Get hash parameters based on selected hash algorithm
            int hashSize = this.GetHashSize(hashAlgorithm);

            // Check if data can fit with OAEP padding
            // For OAEP, maximum data size is k - 2hLen - 2 where k is modulus length and hLen is hash size
            int maxDataSize = modulusLength - 2 * hashSize - 2;
            if (data.Length > maxDataSize)
            {
                throw new ArgumentException($"Data too large for RSA encryption with OAEP padding. Maximum is {maxDataSize} bytes.");
            }

            // Generate a random seed
            byte[] seed = new byte[hashSize];
            RandomNumberGenerator.Fill(seed);

            // Prepare the data block DB = lHash || PS || 0x01 || M
            // where lHash is hash of empty string, PS is padding string
            byte[] dataBlock = new byte[maxDataSize + 1];
            Array.Copy(data, 0, dataBlock, dataBlock.Length - data.Length, data.Length);
            dataBlock[dataBlock.Length - data.Length - 1] = 0x01;

            // Compute the hash of the empty string as lHash
            byte[] lHash = this.ComputeHash(new byte[0], hashAlgorithm);

            // Prepare padded block
            byte[] paddedBlock = new byte[modulusLength - hashSize - 1];
            Array.Copy(lHash, 0, paddedBlock, 0, hashSize);
            Array.Copy(dataBlock, 0, paddedBlock, hashSize, dataBlock.Length);

            // Generate a MGF1 mask
            byte[] dbMask = this.MGF1(seed, paddedBlock.Length, hashAlgorithm);

            // Apply the mask to paddedBlock
            byte[] maskedDB = new byte[paddedBlock.Length];
            for (int i = 0; i < paddedBlock.Length; i++)
            {
                maskedDB[i] = (byte)(paddedBlock[i] ^ dbMask[i]);
            }

            // Generate seed mask
            byte[] seedMask = this.MGF1(maskedDB, hashSize, hashAlgorithm);

            // Mask the seed
            byte[] maskedSeed = new byte[seed.Length];
            for (int i = 0; i < seed.Length; i++)
            {
                maskedSeed[i] = (byte)(seed[i] ^ seedMask[i]);
            }

            // Prepare the final padded data
            byte[] paddedData = new byte[modulusLength];
            // The zero top byte keeps the padded integer below the modulus.
            paddedData[0] = 0x00; // First byte must be 0
            Array.Copy(maskedSeed, 0, paddedData, 1, maskedSeed.Length);
            Array.Copy(maskedDB, 0, paddedData, 1 + maskedSeed.Length, maskedDB.Length);

            return paddedData;
        }

        /// <summary>
        /// Concatenates hash(seed || counter) for counters 0, 1, 2 and so on, each counter as four
        /// big-endian bytes, until length bytes are filled. For length 223 and hLen 32, that is 7
        /// blocks, and the last one contributes 31 bytes.
        /// </summary>
        private byte[] MGF1(byte[] seed, int length, string hashAlgorithm)
        {
            // MGF1 is a mask generation function based on a hash function
            int hashSize = this.GetHashSize(hashAlgorithm);
            byte[] mask = new byte[length];
            byte[] counter = new byte[4];

            // Counter starts from 0
            for (int i = 0; i < Math.Ceiling((double)length / (double)hashSize); i++)
            {
                // Convert counter to byte array
                counter[0] = (byte)(i >> 24);
                counter[1] = (byte)(i >> 16);
                counter[2] = (byte)(i >> 8);
                counter[3] = (byte)i;

                // counter = I2OSP(i, 4)

                // Concatenate seed and counter
                byte[] seedPlusCounter = new byte[seed.Length + 4];
                Array.Copy(seed, 0, seedPlusCounter, 0, seed.Length);
                Array.Copy(counter, 0, seedPlusCounter, seed.Length, 4);

                // Hash the concatenated seed and counter
                byte[] hash = this.ComputeHash(seedPlusCounter, hashAlgorithm);

                // Copy the hash bytes to the mask
                int bytesToCopy = Math.Min(hashSize, length - i * hashSize);
                Array.Copy(hash, 0, mask, i * hashSize, bytesToCopy);
            }

            return mask;
        }

        /// <summary>
        /// Returns the digest length in bytes. Matching is case-insensitive because of ToUpper.
        /// </summary>
        private int GetHashSize(string hashAlgorithm)
        {
            switch (hashAlgorithm.ToUpper())
            {
                case "SHA1":
                    return 20; // 160 bits
                case "SHA256":
                    return 32; // 256 bits
                default:
                    throw new ArgumentException("Unsupported hash algorithm: " + hashAlgorithm);
            }
        }
        /// <summary>
        /// Only the name SHA256 is passed on to HashProvider.ComputeHash; every other name throws
        /// NotSupportedException.
        /// </summary>
        private byte[] ComputeHash(byte[] data, string hashAlgorithm)
        {
            if (hashAlgorithm.ToUpper() == "SHA256")
            {
                return HashProvider.ComputeHash(data);
            }
            else
            {
                throw new NotSupportedException("Unsupported hash algorithm: " + hashAlgorithm);
            }
        }

        /// <summary>
        /// Hashes the buffer with HashProvider and checks the signature against that digest. An
        /// unsupported algorithm or padding throws rather than returning false.
        /// </summary>
        public bool VerifyData(byte[] buffer, byte[] signature, ActivationApi.HashAlgorithmName algorithmName, ActivationApi.RSASignaturePadding padding)
        {
            // Only SHA256 with PKCS1 signature padding is supported.
            if (algorithmName != ActivationApi.HashAlgorithmName.SHA256)
            {
                throw new ArgumentException($"Unsupported algorithm: {algorithmName}");
            }
            if (padding != ActivationApi.RSASignaturePadding.Pkcs1)
            {
                throw new ArgumentException($"Unsupported padding: {padding}");
            }

            byte[] hash = HashProvider.ComputeHash(buffer);

            return this.VerifySignature(hash, signature, padding);
        }

        /// <summary>
        /// Passes this engine along with the digest, so the verifier works with the key imported
        /// here.
        /// </summary>
        private bool VerifySignature(byte[] hash, byte[] signature, ActivationApi.RSASignaturePadding padding)
        {
            // Only PKCS1 signature padding is supported.
            if (padding != ActivationApi.RSASignaturePadding.Pkcs1)
            {
                throw new ArgumentException("Unsupported padding");
            }

            return Pkcs1SignatureVerifier.Verify_v15(this, hash, signature);
        }

        /// <summary>
        /// Nothing is released; n, e and ModulusLength are left as they are.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// BigInteger's byte constructor and ToByteArray use little-endian two's complement, so each
    /// conversion reverses the byte order and manages a sign byte.
    /// </summary>
    internal class BigIntegerConverter
    {
        public static BigInteger FromUnsignedBigEndian(byte[] data)
        {
            // Handle empty data case
            if (data == null || data.Length == 0)
            {
                // A null or empty array becomes zero instead of throwing.
                return new BigInteger(new byte[1]); // Returns zero
            }

            // Create a copy of the data
            byte[] bigEndianData = new byte[data.Length];
            Array.Copy(data, 0, bigEndianData, 0, data.Length);

            // Convert to little-endian if needed (BigInteger expects little-endian)
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bigEndianData);
            }

            // Ensure non-negative value by checking the most significant bit
            if ((data[0] & 0x80) != 0)
            {
                // Add a zero byte at the end for unsigned behavior
                var leExtendedData = new byte[bigEndianData.Length + 1];
                Array.Copy(bigEndianData, 0, leExtendedData, 0, bigEndianData.Length);
                leExtendedData[leExtendedData.Length - 1] = 0;
                bigEndianData = leExtendedData;
            }

            return new BigInteger(bigEndianData);
        }

        /// <summary>
        /// Turns the value into big-endian bytes of exactly expectedLength. For example, 128 gives
        /// ToByteArray {0x80, 0x00}, the sign byte is dropped to leave {0x80}, and padding to
        /// length 4 gives {0, 0, 0, 0x80}.
        /// </summary>
        public static byte[] ToUnsignedAndBigEndian(BigInteger value, int expectedLength)
        {
            byte[] asByteArray = value.ToByteArray();
            // Drops at most one trailing zero. Zero serializes as {0}, becomes empty here, and
            // then pads out to all zeros.
            if (asByteArray.Length != 0 && asByteArray[asByteArray.Length - 1] == (byte)0)
            {
                Array.Resize(ref asByteArray, asByteArray.Length - 1);
            }
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(asByteArray);
            }
            if (asByteArray.Length < expectedLength)
            {
                byte[] paddedValue = new byte[expectedLength];
                Array.Copy(asByteArray, 0, paddedValue, expectedLength - asByteArray.Length, asByteArray.Length);
                return paddedValue;
            }
            // When the value is too long, the low-order expectedLength bytes are kept and the
            // high-order ones are dropped.
            if (asByteArray.Length > expectedLength)
            {
                byte[] trimmedValue = new byte[expectedLength];
                Array.Copy(asByteArray, asByteArray.Length - expectedLength, trimmedValue, 0, expectedLength);
                return trimmedValue;
            }
            return asByteArray;
        }

    }
    /// <summary>
    /// Each symbol carries 5 bits. The alphabet is digits and uppercase letters without I, L, O and
    /// U, and no padding characters are emitted.
    /// </summary>
    internal static class Base32Encoder
    {
        private static readonly char[] Base32Map = {
            '0', '1', '2', '3',
            '4', '5', '6', '7',
            '8', '9', 'A', 'B',
            'C', 'D', 'E', 'F',
            'G', 'H', 'J', 'K',
            'M', 'N', 'P', 'Q',
            'R', 'S', 'T', 'V',
            'W', 'X', 'Y', 'Z'
        };

        /// <summary>
        /// Entry i is 1 &lt;&lt; i. Byte positions use indexes 0..7, while 5-bit groups use only
        /// 0..4.
        /// </summary>
        private static readonly byte[] BitsMask = { 1, 2, 4, 8, 16, 32, 64, 128 };

        private static Dictionary<char, char> Base32Replacements
        {
            get { return _base32Replacements; }
        }
        /// <summary>
        /// During decoding, look-alike letters are mapped onto alphabet symbols. The keys are
        /// uppercase only, so a lowercase symbol reaches the reverse-map lookup unchanged and
        /// throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<char, char> _base32Replacements = new Dictionary<char, char>
	    {
		    {'I', '1'},
		    {'L', '1'},
		    {'O', '0'},
		    {'U', 'V'}
	    };

        private static Dictionary<char, byte> Base32ReverseMap
        {
            get
            {
                return _base32ReverseMap;
            }
        }
        /// <summary>
        /// Maps each symbol to its index in Base32Map, for example 'A' to 10 and 'Z' to 31.
        /// </summary>
        private static readonly Dictionary<char, byte> _base32ReverseMap = Base32Map
		    .Select((value, i) => new { value, i })
		    .ToDictionary(item => item.value, item => (byte)item.i);

        /// <summary>
        /// Bit i of the input, counted from each byte's lowest bit, becomes bit i % 5 of group i /
        /// 5. For 2 bytes, 16 bits give three full groups plus one group holding only bit 15, so
        /// the output has 4 symbols.
        /// </summary>
        public static string ToBase32(byte[] bit8Array)
        {
            int bit8count = bit8Array.Length * 8;
            int bit5count = bit8count % 5;
            byte[] bit5Array = new byte[bit8count / 5 + (bit5count > 0 ? 1 : 0)];

            for (int i = 0; i < bit8count; i++)
            {
                var bitValue = GetBit(bit8Array[i / 8], i % 8);
                bit5Array[i / 5] = SetBit(bit5Array[i / 5], i % 5, bitValue);
            }

            var result = new StringBuilder();
            for (int i = 0; i < bit5Array.Length; i++)
            {
                result.Append(Base32Map[bit5Array[i]]);
            }
            return result.ToString();
        }

        /// <summary>
        /// Produces floor(len * 5 / 8) bytes and ignores leftover bits; 4 symbols carry 20 bits and
        /// yield 2 bytes. Since ToBase32 adds fewer than 8 spare bits, a round trip restores the
        /// original length.
        /// </summary>
        public static byte[] FromBase32(string text)
        {
            int bit8count = (text.Length * 5) / 8;//  we want lowest integer
            byte[] bit8Array = new byte[bit8count];
            // text index run by low order bits
            for (int i = (bit8count * 8), j = 0; j < i; j++)
            {
                char symbol = text[j / 5];
                if (Base32Replacements.ContainsKey(symbol))
                    symbol = Base32Replacements[symbol];

                var bitValue = GetBit(Base32ReverseMap[symbol], j % 5);
                bit8Array[j / 8] = SetBit(bit8Array[j / 8], j % 8, bitValue);
            }
            return bit8Array;
        }

        /// <summary>
        /// Null or empty text returns an empty string. Otherwise the text is encoded as UTF-8 bytes
        /// before ToBase32.
        /// </summary>
        public static string TextToBase32(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return ToBase32(System.Text.Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Decodes the recovered bytes as UTF-8, so the input must come from bytes that are valid
        /// UTF-8.
        /// </summary>
        public static string TextFromBase32(string base32)
        {
            if (string.IsNullOrEmpty(base32))
                return string.Empty;

            byte[] result = FromBase32(base32);
            return System.Text.Encoding.UTF8.GetString(result);
        }

        private static bool GetBit(byte data, int index)
        {
            return (data & BitsMask[index]) != 0;
        }

        /// <summary>
        /// Only ever sets bits; false leaves data unchanged. This works because callers write into
        /// freshly allocated, zeroed arrays.
        /// </summary>
        private static byte SetBit(byte data, int index, bool value)
        {
            if (value)
                return (byte)(data | BitsMask[index]);
            return data;
        }
    }
}
