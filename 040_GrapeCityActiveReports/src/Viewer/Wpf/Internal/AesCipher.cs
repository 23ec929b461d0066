namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    /// <summary>
    /// Holds the AES settings and creates transforms that use them. It performs no encryption
    /// itself.
    /// </summary>
    internal class AesCipher : System.IDisposable
    {
        // AES encryption/decryption fields
        private byte[] _key;
        /// <summary>
        /// Stays null until IV is assigned. In that case the parameterless Create* methods pass
        /// null through to AesTransform.
        /// </summary>
        private byte[] _iv;
        /// <summary>
        /// Key length in bits: 128, 192 or 256 once Key has been set, and 0 before that.
        /// </summary>
        private int _keySize;
        /// <summary>
        /// Mode and padding start at their enum defaults and are copied into each transform when it
        /// is created. Later changes do not affect transforms that already exist.
        /// </summary>
        private ActivationApi.CipherMode _mode;
        private ActivationApi.PaddingMode _padding;
        #region Public

        /// <summary>
        /// Gets or sets the secret cipher key used for encryption or decryption.
        /// </summary>
        /// <exception cref="System.ArgumentException">The key size is not 16, 24, or 32 bytes.</exception>
        public byte[] Key
        {
            get { return _key; }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException(nameof(value));
                if (value.Length != 16 && value.Length != 24 && value.Length != 32)
                    throw new System.ArgumentException("Key must be 16, 24, or 32 bytes for AES-128, AES-192, or AES-256");
                // The caller's array is kept by reference, not copied. Later changes to it, and
                // the zeroing in Dispose, show up on both sides.
                _key = value;
                // Bytes to bits. A 24-byte key gives 192.
                _keySize = value.Length * 8;
            }
        }

        /// <summary>
        /// Gets or sets the secret initialization vector (IV) used for 
        /// encryption or decryption.
        /// </summary>
        public byte[] IV
        {
            get { return _iv; }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException(nameof(value));
                // AES always uses a 128-bit block, so the IV length is 16 bytes regardless of the
                // key size.
                if (value.Length != 16)
                    throw new System.ArgumentException("IV must be 16 bytes for AES");
                _iv = value;
            }
        }

        /// <summary>
        /// Gets the size, in bits, of the secret cipher key.
        /// </summary>
        public int KeySize
        {
            get { return _keySize; }
        }

        /// <summary>
        /// Gets or sets the mode for operation of the encryption engine.
        /// </summary>
        public ActivationApi.CipherMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Gets or sets the padding mode used in the encryption engine.
        /// </summary>
        public ActivationApi.PaddingMode Padding
        {
            get { return _padding; }
            set { _padding = value; }
        }


        #region Create Method

        /// <summary>
        /// Creates a new cipher instance.
        /// </summary>
        /// <returns>The new cipher.</returns>
        public static AesCipher Create()
        {
            return new AesCipher();
        }

        #endregion

        #region CreateDecryptor Methods

        /// <summary>
        /// Creates a symmetric AES decryptor using default key and initialization vector (IV).
        /// </summary>
        /// <returns>The decrypting transform.</returns>
        public ICipherTransform CreateDecryptor()
        {
            // Uses the current Key and IV. These have only been validated if they were assigned
            // through the property setters.
            return CreateDecryptor(_key, _iv);
        }

        /// <summary>
        /// Creates a symmetric AES decryptor using the specified key and initialization vector (IV).
        /// </summary>
        /// <param name="key">The secret key.</param>
        /// <param name="iv">The initialization vector.</param>
        /// <returns>The decrypting transform.</returns>
        public ICipherTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            // The key and IV given here bypass the length checks in the property setters.
            return new AesTransform(key, iv, false, _mode, _padding);
        }

        #endregion

        #region CreateEncryptor Methods

        /// <summary>
        /// Creates a symmetric AES encryptor using the default key and initialization vector.
        /// </summary>
        /// <returns>The encrypting transform.</returns>
        public ICipherTransform CreateEncryptor()
        {
            return CreateEncryptor(_key, _iv);
        }

        /// <summary>
        /// Creates a symmetric AES encryptor using the specified key and initialization vector.
        /// </summary>
        /// <param name="key">The secret key.</param>
        /// <param name="iv">The initialization vector.</param>
        /// <returns>The encrypting transform.</returns>
        public ICipherTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            // The third argument, true, selects encryption. The decryptor passes false with
            // otherwise identical arguments.
            return new AesTransform(key, iv, true, _mode, _padding);
        }

        #endregion
        #endregion

        /// <summary>
        /// Zeroes the key and IV arrays in place. Because they are shared references, this also
        /// clears the arrays the caller assigned. Null fields are skipped, so calling this twice,
        /// or without ever setting a key, is harmless.
        /// </summary>
        public void Dispose()
        {
            if (_key != null)
                System.Array.Clear(_key, 0, _key.Length);
            if (_iv != null)
                System.Array.Clear(_iv, 0, _iv.Length);
        }
    }

}
