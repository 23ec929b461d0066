using System;

namespace GARRITO
{
    // GARRITO Aes implementation that matches System.Security.Cryptography.Aes API
    internal class Aes : IDisposable
    {
        private byte[] _key;
        private byte[] _iv;
        private int _keySize;
        private CipherMode _mode;
        private PaddingMode _padding;

        public byte[] Key
        {
            get { return _key; }
            set
            {
                // A null key is rejected here rather than surfacing later, when a transform is
                // created.
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                // The key length fixes the variant: 16, 24 or 32 bytes give KeySize 128, 192 or
                // 256. Any other length is refused before the stored key is touched.
                if (value.Length != 16 && value.Length != 24 && value.Length != 32)
                    throw new ArgumentException("Key must be 16, 24, or 32 bytes for AES-128, AES-192, or AES-256");
                // The caller's array is stored without copying. Later changes to it, and Dispose
                // clearing it, affect both sides.
                _key = value;
                // KeySize is derived only here and stays 0 until a key is set. For example, a
                // 24-byte key gives 24 * 8 = 192.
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
                // The IV is always one 16-byte AES block, whatever the key size.
                if (value.Length != 16)
                    throw new ArgumentException("IV must be 16 bytes for AES");
                // As with Key, this stores a reference to the caller's array, so Dispose zeroes
                // the caller's buffer too.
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

        /// <summary>
        /// Creates a new instance of the Aes algorithm.
        /// </summary>
        /// <returns>A new Aes instance.</returns>
        public static Aes Create()
        {
            return new Aes();
        }

        /// <summary>
        /// Creates a symmetric decryptor object with the current key and initialization vector (IV).
        /// </summary>
        /// <returns>A symmetric decryptor object.</returns>
        public ICryptoTransform CreateDecryptor()
        {
            // If Key or IV was never set, null is passed on to the transform.
            return CreateDecryptor(_key, _iv);
        }

        /// <summary>
        /// Creates a symmetric decryptor object with the specified key and initialization vector (IV).
        /// </summary>
        /// <param name="key">The secret key to be used for the symmetric algorithm.</param>
        /// <param name="iv">The IV to be used for the symmetric algorithm.</param>
        /// <returns>A symmetric decryptor object.</returns>
        public ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            // Mode and padding are read at this moment. Changing them afterwards does not affect
            // transforms already handed out. This overload bypasses the length checks in the Key
            // and IV setters.
            return new AesTransform(key, iv, encrypt: false, _mode, _padding);
        }

        /// <summary>
        /// Creates a symmetric encryptor object with the current key and initialization vector (IV).
        /// </summary>
        /// <returns>A symmetric encryptor object.</returns>
        public ICryptoTransform CreateEncryptor()
        {
            return CreateEncryptor(_key, _iv);
        }

        /// <summary>
        /// Creates a symmetric encryptor object with the specified key and initialization vector (IV).
        /// </summary>
        /// <param name="key">The secret key to be used for the symmetric algorithm.</param>
        /// <param name="iv">The IV to be used for the symmetric algorithm.</param>
        /// <returns>A symmetric encryptor object.</returns>
        public ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            // Uses the same mode and padding as the matching decryptor. Both ends must agree on
            // these as well as on the key and IV.
            return new AesTransform(key, iv, encrypt: true, _mode, _padding);
        }

        public void Dispose()
        {
            // The arrays are zeroed in place, not released. After Dispose, Key and IV still return
            // the same arrays, now all zeros. Calling Dispose twice is harmless.
            if (_key != null)
                Array.Clear(_key, 0, _key.Length);
            if (_iv != null)
                Array.Clear(_iv, 0, _iv.Length);
        }
    }
}
