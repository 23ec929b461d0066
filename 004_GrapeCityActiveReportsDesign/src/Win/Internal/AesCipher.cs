/*
 * Holds an AES key, IV, cipher mode and padding and passes them to AesCryptoTransform, which does
 * the block work in either direction. Callers get an instance from Create, set Key and IV, then
 * ask for an encryptor or a decryptor. The parameterless factories pass the stored values, which
 * are null if Key or IV was never set. Dispose zeroes the stored arrays in place.
 */
using System;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class AesCipher : IDisposable
    {
        private byte[] _key;
        private byte[] _iv;
        private int _keySize;
        private CipherMode _mode;
        private PaddingMode _padding;

        public byte[] Key
        {
            get { return _key; }
            // Accepts only 16, 24 or 32 bytes and derives KeySize in bits, so a 24-byte key gives
            // 192. The caller's array is stored by reference, not copied.
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                if (value.Length != 16 && value.Length != 24 && value.Length != 32)
                    throw new ArgumentException("Key must be 16, 24, or 32 bytes for AES-128, AES-192, or AES-256");
                _key = value;
                _keySize = value.Length * 8;
            }
        }

        public byte[] IV
        {
            get { return _iv; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                if (value.Length != 16)
                    throw new ArgumentException("IV must be 16 bytes for AES");
                _iv = value;
            }
        }

        public int KeySize
        {
            get { return _keySize; }
        }

        public CipherMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public PaddingMode Padding
        {
            get { return _padding; }
            set { _padding = value; }
        }

        public static AesCipher Create()
        {
            return new AesCipher();
        }

        public CryptoTransform CreateDecryptor()
        {
            return CreateDecryptor(_key, _iv);
        }

        /// <summary>
        /// A key and IV passed here skip the property checks and go straight to the transform,
        /// together with the current Mode and Padding.
        /// </summary>
        public CryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            return new AesCryptoTransform(key, iv, false, _mode, _padding);
        }

        public CryptoTransform CreateEncryptor()
        {
            return CreateEncryptor(_key, _iv);
        }

        public CryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            return new AesCryptoTransform(key, iv, true, _mode, _padding);
        }

        /// <summary>
        /// These are the same arrays the caller assigned to Key and IV.
        /// </summary>
        public void Dispose()
        {
            _key?.AsSpan().Clear();
            _iv?.AsSpan().Clear();
        }
    }
}
