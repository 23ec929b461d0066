namespace GARRITO
{
    /// <summary>
    /// The cipher mode.
    /// </summary>
    internal enum CipherMode : int
    {
        /// <summary>
        /// Cipher block chaining.
        /// </summary>
        CBC = 0,
    }

    /// <summary>
    /// The crypto stream mode.
    /// </summary>
    internal enum CryptoStreamMode : int
    {
        /// <summary>
        /// Read access.
        /// </summary>
        Read = 0,
    }

    /// <summary>
    /// The hash algorithm name.
    /// </summary>
    internal enum HashAlgorithmName : int
    {
        /// <summary>
        /// The SHA1 algorithm.
        /// </summary>
        SHA1 = 0,
        /// <summary>
        /// The SHA256 algorithm.
        /// </summary>
        SHA256 = 1,
    }

    /// <summary>
    /// The padding mode.
    /// </summary>
    internal enum PaddingMode : int
    {
        /// <summary>
        /// PKCS #7 padding.
        /// </summary>
        PKCS7 = 0,
        /// <summary>
        /// No padding.
        /// </summary>
        None = 1,
    }

    /// <summary>
    /// The RSA encryption padding.
    /// </summary>
    internal enum RSAEncryptionPadding : int
    {
        /// <summary>
        /// PKCS #1 padding.
        /// </summary>
        Pkcs1 = 0,
        /// <summary>
        /// OAEP padding with SHA1.
        /// </summary>
        OaepSHA1 = 1,
        /// <summary>
        /// OAEP padding with SHA256.
        /// </summary>
        OaepSHA256 = 2,
    }

    /// <summary>
    /// The RSA signature padding.
    /// </summary>
    internal enum RSASignaturePadding : int
    {
        /// <summary>
        /// PKCS #1 padding.
        /// </summary>
        Pkcs1 = 0,
    }
}
