using System;
using System.Security.Cryptography;
using System.Numerics;
using Sha256 = GrapeCity.ActiveReports.Web.Viewer.Internal.Sha256Hash;

namespace GARRITO
{
    /// <summary>
    /// Implementation of RSA cryptography
    /// </summary>
    class RSA : IDisposable
    {
        public static RSA Create()
        {
            return new RSA();
        }

        /// <summary>
        /// Creates a new RSA instance with a key size of 2048 bits (256 bytes).
        /// </summary>
        public RSA() : this(2048)
        {
        }

        private readonly int _keySize = 2048;
        private BigInteger n; // modulus
        private BigInteger e; // exponent

        /// <summary>
        /// Creates a new RSA instance with the specified key size.
        /// </summary>
        /// <param name="keySize">The key size ( 1024 bit = 128 bytes, 2048 bit = 256 bytes).</param>
        public RSA(int keySize)
        {
            _keySize = keySize;
        }

        /// <summary>
        /// Encrypts the specified data using the RSA algorithm and the specified padding mode.
        /// </summary>
        /// <param name="data">The data to encrypt.</param>
        /// <param name="padding">The padding mode to use during encryption.</param>
        /// <returns>The encrypted data as a byte array.</returns>
        public byte[] Encrypt(byte[] data, RSAEncryptionPadding padding)
        {
            int modulusLength = ModulusLength;
            byte[] paddedData;
            switch (padding)
            {
                case var p when p == RSAEncryptionPadding.Pkcs1:
                    paddedData = ApplyPKCS1Padding(data, modulusLength);
                    break;

                case var p when p == RSAEncryptionPadding.OaepSHA1:
                    paddedData = ApplyOAEPPadding(data, modulusLength, "SHA1");
                    break;

                case var p when p == RSAEncryptionPadding.OaepSHA256:
                    paddedData = ApplyOAEPPadding(data, modulusLength, "SHA256");
                    break;

                default:
                    throw new ArgumentException($"Unsupported padding mode: {padding}");
            }

            // The padded block is read as a big-endian integer and raised to e mod n; the result
            // is left-padded with zeros to the modulus length, so the ciphertext is always
            // ModulusLength bytes.
            return BigIntegerConvert.ToUnsignedAndBigEndian(BigInteger.ModPow(BigIntegerConvert.FromUnsignedBigEndian(paddedData), e, n), modulusLength);
        }

        /// <summary>
        /// Decrypts the specified data using the RSA algorithm.
        /// </summary>
        /// <param name="data">The encrypted data to decrypt.</param>
        /// <returns>The decrypted data as a byte array.</returns>
        public byte[] Decrypt(byte[] data)
        {
            // Raw modular exponentiation with the imported public exponent, without padding
            // removal; the output is always ModulusLength bytes, with leading zero bytes kept.
            return BigIntegerConvert.ToUnsignedAndBigEndian(BigInteger.ModPow(BigIntegerConvert.FromUnsignedBigEndian(data), e, n), ModulusLength);
        }

        /// <summary>
        /// Imports the RSA parameters.
        /// </summary>
        /// <param name="parameters">The RSA parameters to import.</param>
        public void ImportParameters(RSAParameters parameters)
        {
            // Convert public exponent and modulus from byte arrays to BigInteger objects
            e = BigIntegerConvert.FromUnsignedBigEndian(parameters.Exponent);
            n = BigIntegerConvert.FromUnsignedBigEndian(parameters.Modulus);
            // ModulusLength is set before the size check, so it reflects the new modulus even when
            // the check then throws.
            ModulusLength = parameters.Modulus.Length;

            // Verify that the modulus length matches the expected key size
            if (ModulusLength * 8 != _keySize)
            {
                // The key size must match exactly; a 1024-bit modulus imported into a default
                // instance (2048 bits) is rejected.
                throw new ArgumentException($"RSA modulus length ({ModulusLength * 8} bits) does not match expected key size {_keySize} bits.");
            }
        }

        #region Private Methods
        /// <summary>
        /// The length of the modulus in bytes.
        /// </summary>
        public int ModulusLength
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds the block 00 02 PS 00 data, with PS made only of nonzero random bytes so the
        /// single zero separator marks where the data starts.
        /// </summary>
        private byte[] ApplyPKCS1Padding(byte[] data, int modulusLength)
        {
            // Check if the input data length is max key size in bytes - 11,
            // as at least 11 bytes are needed for the padding.
            if (data.Length > modulusLength - 11)
            {
                // Eleven bytes are the two header bytes, the separator and at least eight padding
                // bytes; for a 256-byte modulus the limit is 245 bytes.
                throw new ArgumentException($"Data too large for RSA encryption with PKCS#1 padding. Maximum is {modulusLength - 11} bytes.");
            }

            // Create a new byte array of length modulusLength
            byte[] paddedData = new byte[modulusLength];
            int index = 0;

            // Set the beginning of the padding
            paddedData[index++] = 0x00;
            paddedData[index++] = 0x02;

            // Generate some random data for padding
            int paddingLength = modulusLength - data.Length - 3;
            byte[] randomBytes = new byte[paddingLength];
            using (var rng = new RNGCryptoServiceProvider())
            {
                // The padded data may not contain zeros!
                rng.GetNonZeroBytes(randomBytes);
            }
            for (int i = 0; i < paddingLength; i++)
            {
                paddedData[index++] = randomBytes[i];
            }

            // Set the end of the padding
            paddedData[index++] = 0x00;

            // Copy the actual data into the padded data array
            Array.Copy(data, 0, paddedData, index, data.Length);

            return paddedData;
        }

        /// <summary>
        /// Produces 00 || maskedSeed || maskedDB, where seed and data block each mask the other
        /// through MGF1.
        /// </summary>
        private byte[] ApplyOAEPPadding(byte[] data, int modulusLength, string hashAlgorithm)
        {
            // Calculate hash size for the given hash algorithm (e.g. SHA-256)
            int hashSize = GetHashSize(hashAlgorithm);

            // Calculate maximum data length
            int maxDataLength = modulusLength - 2 * hashSize - 2;

            // Check if data is too large for OAEP padding
            if (data.Length > maxDataLength)
            {
                throw new ArgumentException($"Data too large for RSA encryption with OAEP padding. Maximum is {maxDataLength} bytes.");
            }

            // Create random seed
            byte[] seed = new byte[hashSize];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(seed);
            }

            // Create DB value
            byte[] db = new byte[maxDataLength + 1];
            Array.Copy(data, 0, db, db.Length - data.Length, data.Length);
            db[db.Length - data.Length - 1] = 0x01;

            // Hash the empty label
            byte[] dbHash = ComputeHash(Array.Empty<byte>(), hashAlgorithm);

            // Create data block: label hash followed by DB value
            byte[] maskedDB = new byte[modulusLength - hashSize - 1];
            Array.Copy(dbHash, 0, maskedDB, 0, hashSize);
            Array.Copy(db, 0, maskedDB, hashSize, db.Length);

            // Mask the data block with a mask derived from the seed
            byte[] mask = MGF1(seed, maskedDB.Length, hashAlgorithm);
            byte[] maskedSeed = new byte[maskedDB.Length];
            for (int i = 0; i < maskedDB.Length; i++)
            {
                maskedSeed[i] = (byte)(maskedDB[i] ^ mask[i]);
            }

            // Mask the seed with a mask derived from the masked data block
            byte[] dbMask = MGF1(maskedSeed, hashSize, hashAlgorithm);
            byte[] masked = new byte[seed.Length];
            for (int i = 0; i < seed.Length; i++)
            {
                masked[i] = (byte)(seed[i] ^ dbMask[i]);
            }

            // Create final OAEP padding value
            byte[] paddedData = new byte[modulusLength];
            // The leading zero keeps the padded integer below the modulus.
            paddedData[0] = 0x00;
            Array.Copy(masked, 0, paddedData, 1, masked.Length);
            Array.Copy(maskedSeed, 0, paddedData, 1 + masked.Length, maskedSeed.Length);

            return paddedData;
        }

        /// <summary>
        /// Concatenates Hash(seed || counter) for a 4-byte big-endian counter starting at 0 and
        /// truncates to length; with SHA-256 and length 223 it runs 7 rounds, and the last one
        /// copies 31 bytes.
        /// </summary>
        private byte[] MGF1(byte[] seed, int length, string hashAlgorithm)
        {
            int hashSize = GetHashSize(hashAlgorithm);
            byte[] mask = new byte[length];
            byte[] counter = new byte[4];

            // Iterate as many times as necessary to generate sufficient mask material
            for (int i = 0; i < Math.Ceiling((double)length / hashSize); i++)
            {
                // Compute hash of seed || counter
                counter[0] = (byte)((i >> 24) & 0xff);
                counter[1] = (byte)((i >> 16) & 0xff);
                counter[2] = (byte)((i >> 8) & 0xff);
                counter[3] = (byte)(i & 0xff);
                byte[] buffer = new byte[seed.Length + 4];
                Array.Copy(seed, 0, buffer, 0, seed.Length);
                Array.Copy(counter, 0, buffer, seed.Length, 4);
                byte[] maskPart = ComputeHash(buffer, hashAlgorithm);

                // Append mask to output
                int maskLength = Math.Min(hashSize, length - (i * hashSize));
                Array.Copy(maskPart, 0, mask, i * hashSize, maskLength);
            }

            return mask;
        }

        private int GetHashSize(string hashAlgorithm)
        {
            // The name is compared case-insensitively.
            switch (hashAlgorithm.ToUpper())
            {
                case "SHA256":
                    return 32;
                case "SHA1":
                    return 20;
                default:
                    throw new ArgumentException("Unsupported hash algorithm: " + hashAlgorithm);
            }
        }

        private byte[] ComputeHash(byte[] data, string hashAlgorithm)
        {
            if (hashAlgorithm.ToUpper() == "SHA256")
                return Sha256.ComputeHash(data);
            else
                throw new NotSupportedException("Unsupported hash algorithm: " + hashAlgorithm);
        }

        public bool VerifyData(byte[] buffer, byte[] signature, HashAlgorithmName algorithmName, RSASignaturePadding padding)
        {
            // Only SHA-256 with PKCS#1 v1.5 signature padding is accepted; any other combination
            // throws instead of returning false.
            if (algorithmName != HashAlgorithmName.SHA256)
            {
                throw new ArgumentException($"Unsupported algorithm: {algorithmName}");
            }

            if (padding != RSASignaturePadding.Pkcs1)
            {
                throw new ArgumentException($"Unsupported padding: {padding}");
            }

            // Compute the hash of the data
            byte[] hash = Sha256.ComputeHash(buffer);

            // Verify the signature
            return VerifySignature(hash, signature, padding);
        }

        private bool VerifySignature(byte[] hash, byte[] signature, RSASignaturePadding padding)
        {
            if (padding != RSASignaturePadding.Pkcs1)
            {
                throw new ArgumentException("Unsupported padding");
            }

            // Verification is done with this instance's public key.
            return Pkcs1.Verify_v15(this, hash, signature);
        }

        #endregion

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    class BigIntegerConvert
    {
        /// <summary>
        /// Converts a big-endian unsigned byte array to a BigInteger.
        /// </summary>
        /// <param name="data">The byte array to convert to a BigInteger.</param>
        /// <returns>The BigInteger representation of the byte array.</returns>
        public static BigInteger FromUnsignedBigEndian(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                // Null or empty input yields zero.
                return new BigInteger(new byte[1]);
            }

            byte[] reversed = new byte[data.Length];
            Array.Copy(data, 0, reversed, 0, data.Length);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(reversed);
            }

            // BigInteger reads its bytes as little-endian two's complement, so a set top bit of
            // the most significant byte would turn the number negative; the extra zero byte keeps
            // it positive.
            if ((data[0] & 0x80) != 0) // If the high bit of the first byte is set
            {
                // Add a leading zero byte to preserve the positive value
                byte[] unsigned = new byte[reversed.Length + 1];
                Array.Copy(reversed, 0, unsigned, 0, reversed.Length);
                unsigned[unsigned.Length - 1] = 0;
                reversed = unsigned;
            }

            return new BigInteger(reversed);
        }

        /// <summary>
        /// Converts a BigInteger value to an unsigned byte array in big-endian format, 
        /// with the specified length (padded with leading zeros if necessary).
        /// </summary>
        /// <param name="value">The BigInteger value to convert.</param>
        /// <param name="expectedLength">The expected length of the resulting byte array.</param>
        /// <returns>An unsigned byte array in big-endian format, with the specified length.</returns>
        public static byte[] ToUnsignedAndBigEndian(BigInteger value, int expectedLength)
        {
            byte[] bytes = value.ToByteArray();
            // ToByteArray appends a zero sign byte when the top bit is set; dropping it lets a
            // value that fills the modulus keep its exact length.
            if (bytes.Length != 0 && bytes[bytes.Length - 1] == 0)
            {
                Array.Resize(ref bytes, bytes.Length - 1);
            }

            //if the system archicture is little-endian (that is, little end first), reverse the byte array.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // If the byte array length is less than the expected length, 
            // pad it with zeroes at the beginning to reach the expected length.
            if (bytes.Length < expectedLength)
            {
                byte[] result = new byte[expectedLength];
                Array.Copy(bytes, 0, result, expectedLength - bytes.Length, bytes.Length);
                return result;
            }

            // If the byte array length is greater than the expected length, 
            // truncate it from the beginning to reach the expected length.
            if (bytes.Length > expectedLength)
            {
                byte[] result = new byte[expectedLength];
                // The most significant bytes are dropped, so the result is always exactly
                // expectedLength bytes.
                Array.Copy(bytes, bytes.Length - expectedLength, result, 0, expectedLength);
                return result;
            }

            return bytes;
        }
    }
}
