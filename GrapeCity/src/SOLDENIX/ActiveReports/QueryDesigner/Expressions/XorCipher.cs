using System;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    /// <summary>
    /// Provides a simple XOR-based symmetric transform with 128-bit key and block sizes.
    /// </summary>
    /// <remarks>
    /// This is not a real cryptographic algorithm and should not be used in real
    /// cryptography applications. It can be used as a cheap obfuscation algorithm.
    /// </remarks>
    internal sealed class XorCipher : SymmetricAlgorithm, ICryptoTransform, IDisposable
    {
        /// <summary>
        /// Creates an instance of the XorCipher class with the default algorithm properties.
        /// </summary>
        public XorCipher()
        {
            _rnd = RandomNumberGenerator.Create();
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            // The KeySize setter checks against the legal key sizes, so they must be set first;
            // the same order holds for BlockSize.
            KeySize = 128;
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            BlockSize = 128;
        }

        /// <summary>
        /// Creates an algorithm encryptor.
        /// </summary>
        /// <returns>XorCipher instance as ICryptoTransform.</returns>
        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            byte[] k = Key;
            byte[] v = IV;
            key.CopyTo(k, 0);
            iv.CopyTo(v, 0);
            Key = k;
            IV = v;
            return this;
        }

        /// <summary>
        /// Creates an algorithm decryptor.
        /// </summary>
        /// <returns>XorCipher instance as ICryptoTransform.</returns>
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            byte[] k = Key;
            byte[] v = IV;
            key.CopyTo(k, 0);
            iv.CopyTo(v, 0);
            Key = k;
            IV = v;
            return this;
        }

        /// <summary>
        /// Creates a random IV and sets SymmetricAlgorithm.IV property.
        /// </summary>
        public override void GenerateIV()
        {
            // 16 bytes matches the 128-bit block size, and the IV setter rejects any other length.
            byte[] newIV = new byte[16];
            _rnd.GetBytes(newIV);
            IV = newIV;
        }

        /// <summary>
        /// Creates a random key and sets SymmetricAlgorithm.Key property.
        /// </summary>
        public override void GenerateKey()
        {
            // 16 bytes is the only legal key size.
            byte[] newKey = new byte[16];
            _rnd.GetBytes(newKey);
            Key = newKey;
        }

        /// <summary>
        /// Transforms the specified region of the input byte array and copies
        /// the result to the specified region of the output byte array.
        /// </summary>
        /// <param name="inputBuffer">
        /// The input array.</param>
        /// <param name="inputOffset">
        /// The offset into inputBuffer to begin using data.</param>
        /// <param name="inputCount">
        /// The number of bytes in the inputBuffer array to use as data.</param>
        /// <param name="outputBuffer">
        /// The output array.</param>
        /// <param name="outputOffset">
        /// The offset into outputBuffer to begin writing data.</param>
        /// <returns>The number of bytes written.</returns>
        public int TransformBlock(
            byte[] inputBuffer, int inputOffset, int inputCount,
            byte[] outputBuffer, int outputOffset)
        {
            int vk = Key.Length;
            int vi = IV.Length;
            // The position restarts at 0 on every call. Splitting data across calls matches a
            // single call only when each call but the last covers a multiple of 16 bytes.
            for (int i = 0; i < inputCount; i++)
            {
                // The IV byte (0 to 255) picks a key position: an IV byte of 37 with a 16-byte key
                // selects Key[37 % 16], which is Key[5]. Key bytes that no IV byte points at are
                // never used.
                int idx = IV[i % vi];
                // XOR with the same key byte undoes itself, so this one transform serves as both
                // encryptor and decryptor.
                outputBuffer[i + outputOffset] = (byte)(inputBuffer[i + inputOffset] ^ Key[idx % vk]);
            }
            return inputCount;
        }

        /// <summary>
        /// Transforms the specified region of the specified byte array.
        /// </summary>
        /// <param name="inputBuffer">
        /// The byte array to transform.</param>
        /// <param name="inputOffset">
        /// The offset into inputBuffer to begin using data.</param>
        /// <param name="inputCount">
        /// The number of bytes in the inputBuffer array to use as data.</param>
        /// <returns>The transformed bytes.</returns>
        public byte[] TransformFinalBlock(
            byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // An inputCount of zero yields an empty array.
            byte[] tmp = new byte[inputCount];
            TransformBlock(inputBuffer, inputOffset, inputCount, tmp, 0);
            return tmp;
        }

        /// <summary>
        /// Gets a value indicating whether the current transformation can be reused.
        /// </summary>
        /// <value><b>true</b> in all instances.</value>
        public bool CanReuseTransform
        {
            // Reuse works because nothing carries over from one call to the next.
            get { return true; }
        }

        /// <summary>
        /// Gets a Boolean value that indicates whether multiple blocks can be transformed.
        /// </summary>
        /// <value><b>true</b> in all instances.</value>
        public bool CanTransformMultipleBlocks
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the input block size.
        /// </summary>
        /// <value>The input block size, in bytes.</value>
        public int InputBlockSize
        {
            get { return 16; }
        }

        /// <summary>
        /// Get the output block size.
        /// </summary>
        /// <value>The output block size, in bytes.</value>
        public int OutputBlockSize
        {
            get { return 16; }
        }

        private RandomNumberGenerator _rnd;
    }
}
