using System;

namespace GARRITO
{
    /// <summary>
    /// The AES block transform that <see cref="Aes"/> hands out. The cipher work is handed on to
    /// the framework's AES; this class only maps the GARRITO mode and padding onto it.
    /// </summary>
    internal sealed class AesTransform : ICryptoTransform
    {
        private readonly System.Security.Cryptography.Aes _aes;
        private readonly System.Security.Cryptography.ICryptoTransform _transform;

        public AesTransform(byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding)
        {
            if (mode != CipherMode.CBC)
                throw new NotSupportedException("Unsupported cipher mode: " + mode);
            _aes = System.Security.Cryptography.Aes.Create();
            _aes.Mode = System.Security.Cryptography.CipherMode.CBC;
            _aes.Padding = padding == PaddingMode.None
                ? System.Security.Cryptography.PaddingMode.None
                : System.Security.Cryptography.PaddingMode.PKCS7;
            _transform = encrypt ? _aes.CreateEncryptor(key, iv) : _aes.CreateDecryptor(key, iv);
        }

        public int InputBlockSize
        {
            get { return _transform.InputBlockSize; }
        }

        public int OutputBlockSize
        {
            get { return _transform.OutputBlockSize; }
        }

        public bool CanReuseTransform
        {
            get { return _transform.CanReuseTransform; }
        }

        public bool CanTransformMultipleBlocks
        {
            get { return _transform.CanTransformMultipleBlocks; }
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            return _transform.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            return _transform.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
        }

        public void Dispose()
        {
            _transform.Dispose();
            _aes.Dispose();
        }
    }
}
