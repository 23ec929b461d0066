using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using System;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary>
    /// Minimal AES encryptor built on BouncyCastle, shaped like SymmetricAlgorithm. KeySize is
    /// passed along but never checked, so the key length is whatever Key.Length is, and AesEngine
    /// rejects lengths other than 16, 24 or 32 bytes.
    /// </summary>
    internal sealed class AesCryptoProvider : IDisposable
    {
        /// <summary>
        /// Gets or sets the mode for operation of the symmetric algorithm.
        /// </summary>
        public CipherMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the size, in bits, of the secret key used by the symmetric algorithm. 
        /// </summary>
        public int KeySize { get; set; }

        /// <summary>
        /// Gets or sets the secret key used for the symmetric algorithm.
        /// </summary>
        public byte[] Key { get; set; }

        /// <summary>
        ///  Gets or sets the padding mode used in the symmetric algorithm.
        /// </summary>
        public PaddingMode Padding { get; set; }

        /// <summary>
        /// Creates a symmetric encryptor object.
        /// </summary>
        /// <returns>A symmetric encryptor object.</returns>
        public ICryptoTransform CreateEncryptor()
        {
            // A new transform is made on every call, so Mode, Padding and Key are read at that
            // moment.
            return new AesEncryptorTransform(Mode, Padding, KeySize, Key);
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }

        /// <summary>
        /// One-shot transform. Each call encrypts everything from inputOffset to the end of the
        /// buffer and then finalizes.
        /// </summary>
        private sealed class AesEncryptorTransform : ICryptoTransform
        {
            private readonly IBufferedCipher _impl;

            internal AesEncryptorTransform(
                CipherMode mode, PaddingMode padding, int keySize, byte[] key)
            {
                // CBC is built without an IV parameter, so BouncyCastle uses an all-zero IV.
                var aes = new AesEngine();
                IBlockCipher cipher;
                // Only CBC and ECB are supported. Any other CipherMode throws
                // NotSupportedException.
                switch (mode)
                {
                    case CipherMode.CBC:
                        cipher = new CbcBlockCipher(aes);
                        break;
                    case CipherMode.ECB:
                        cipher = new EcbBlockCipher(aes);
                        break;
                    default:
                        throw new NotSupportedException();
                }

                // PaddingMode.ANSIX923 and any other value are not supported and throw.
                switch (padding)
                {
                    case PaddingMode.None:
                        _impl = new BufferedBlockCipher(cipher);
                        break;
                    case PaddingMode.PKCS7:
                        _impl = new PaddedBufferedBlockCipher(cipher, new Pkcs7Padding());
                        break;
                    case PaddingMode.Zeros:
                        _impl = new PaddedBufferedBlockCipher(cipher, new ZeroBytePadding());
                        break;
                    case PaddingMode.ISO10126:
                        _impl = new PaddedBufferedBlockCipher(cipher, new ISO10126d2Padding());
                        break;
                    default:
                        throw new NotSupportedException();
                }

                // The key is wrapped over its full length.
                _impl.Init(forEncryption: true,
                    new KeyParameter(key, 0, key.Length));
            }

            /// <summary>
            /// Transforms the specified region of the input byte array and copies the resulting
            ///	transform to the specified region of the output byte array.
            /// </summary>
            /// <param name="inputBuffer">The input for which to compute the transform.</param>
            /// <param name="inputOffset">The offset into the byte array from which to begin using data.</param>
            /// <param name="inputCount">The number of bytes in the byte array to use as data.</param>
            /// <param name="outputBuffer">The output to which to write the transform.</param>
            /// <param name="outputOffset">The offset into the output byte array from which to begin writing data.</param>
            /// <returns>The number of bytes written.</returns>
            public int TransformBlock(
                                byte[] inputBuffer, int inputOffset, int inputCount,
                                byte[] outputBuffer, int outputOffset)
            {
                // inputCount is ignored. The length is always taken as inputBuffer.Length -
                // inputOffset.
                var r = _impl.ProcessBytes(inputBuffer, inputOffset,
                    inputBuffer.Length - inputOffset, outputBuffer, outputOffset);
                // DoFinal writes any padded final block after the bytes already produced. The
                // return value counts both the ProcessBytes output and what DoFinal wrote.
                r += _impl.DoFinal(outputBuffer, outputOffset + r);

                return r;
            }

            /// <summary>
            /// Transforms the specified region of the specified byte array.
            /// </summary>
            /// <param name="inputBuffer">The input for which to compute the transform.</param>
            /// <param name="inputOffset">The offset into the byte array from which to begin using data.</param>
            /// <param name="inputCount">The number of bytes in the byte array to use as data.</param>
            /// <returns>The computed transform.</returns>
            public byte[] TransformFinalBlock(
                                byte[] inputBuffer, int inputOffset, int inputCount)
            {
                // The output is sized by the cipher, with room for any padding, and trimmed to the
                // bytes written. With PaddingMode.None and input that is a multiple of 16 bytes,
                // the sizes match. For example, 4096 input bytes give 4096 output bytes.
                var output = new byte[_impl.GetOutputSize(inputBuffer.Length - inputOffset)];
                var written = TransformBlock(inputBuffer, inputOffset,
                    inputBuffer.Length - inputOffset, output, 0);
                Array.Resize(ref output, written);

                return output;
            }

            /// <summary>
            /// Gets a value indicating whether the current transform can be reused.
            /// </summary>
            public bool CanReuseTransform => false;

            /// <summary>
            /// Gets a value indicating whether multiple blocks can be transformed.
            /// </summary>
            public bool CanTransformMultipleBlocks => false;

            /// <summary>
            /// Gets the input block size.
            /// </summary>
            public int InputBlockSize => 16;

            /// <summary>
            /// Gets the output block size.
            /// </summary>
            public int OutputBlockSize => 16;

            public void Dispose()
            {
            }
        }
    }
}
