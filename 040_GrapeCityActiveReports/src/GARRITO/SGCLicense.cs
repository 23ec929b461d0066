using System.Linq;

namespace GARRITO
{
    /// <summary>
    /// These enums share names with the System.Security.Cryptography types but are separate types
    /// in this namespace. Their values are not the library's types.
    /// </summary>
    internal enum CryptoStreamMode
    {
        Read,
    }

    /// <summary>
    /// PKCS7 is 0, so it is the value of an unset field of this type.
    /// </summary>
    internal enum PaddingMode
    {
        PKCS7,
        None
    }

    internal enum CipherMode
    {
        CBC,
    }

    internal enum HashAlgorithmName
    {
        SHA1,
        SHA256,
    }

    internal enum RSASignaturePadding
    {
        Pkcs1,
    }

    internal enum RSAEncryptionPadding
    {
        Pkcs1,
        OaepSHA1,
        OaepSHA256
    }

    /// <summary>
    /// The numbers are not consecutive: 3, 4 and 6 to 9 are unnamed, so a cast from a stored number
    /// can give an undefined value. An unset field is None.
    /// </summary>
    internal enum ActivationState
    {
        None = 0,
        Invalid = 1,
        Expired = 2,
        GracePeriod = 5,
        Valid = 10,
    }

    /// <summary>
    /// NormalKey, VersionUpKey and LocalKey take 0, 1 and 2. An unset field is therefore NormalKey,
    /// not Error.
    /// </summary>
    internal enum SerialKeyKind
    {
        NormalKey,
        VersionUpKey,
        LocalKey,
        /// <summary>
        /// Negative, so it never collides with the numbered kinds.
        /// </summary>
        Error = -1,
    }
    /// <summary>
    /// Hex is 16 and Hundred is 100. No member is 0, so an unset field holds an unnamed value.
    /// </summary>
    internal enum InstancePolicy
    {
        Hex = 0x10,
        Hundred = 0x64,
    }
    /// <summary>
    /// Codes are grouped by thousand: request, response, licence, operation, server, migration and
    /// local package run from 1000 to 7000. Integer division by 1000 gives the group, for example
    /// 4003 / 1000 = 4 for operation. Each round x000 code is the general error of its group. OK is
    /// 0, so an unset field reads as success. Unknown is 65535, the largest unsigned 16-bit value.
    /// </summary>
    internal enum ActivationResult
    {
        /// <summary>
        /// Activation was successful.
        /// </summary>
        OK = 0,

        // Request error
        /// <summary>
        /// Network error.
        /// </summary>
        /// <remarks>
        /// Unmatched response from activation server.
        /// </remarks>
        RequestError = 1000,
        /// <summary>
        /// Request data verify error.
        /// </summary>
        RequestInvalidData = 1001,
        /// <summary>
        /// Request schema is not valid.
        /// </summary>
        RequestInvalidSchema = 1002,
        /// <summary>
        /// Review the local machine date for correctness.
        /// </summary>
        /// <remarks>
        /// Unmatched response from activation server.
        /// </remarks>
        RequestInvalidDate = 1003,
        /// <summary>
        /// License key is invalid.
        /// </summary>
        /// <remarks>
        /// Check serial has been typed in correctly.
        /// </remarks>
        RequestInvalidKey = 1004,
        /// <summary>
        /// License key is for a different version.
        /// </summary>
        /// <remarks>
        /// Only activation key for version beyond 9.1 can only be used.
        /// </remarks>
        RequestInvalidVersion = 1005,
        RequestInvalidInstance = 1006,
        RequestInvalidPreviousActivation = 1007,
        RequestInvalidExtras = 1008,
        /// <summary>
        /// License key is not the base key.
        /// </summary>
        RequestInvalidBaseKey = 1009,

        // Response error
        /// <summary>
        /// Network error.
        /// </summary>
        /// <remarks>
        /// Response error from Activation server.
        /// </remarks>
        ResponseError = 2000,
        /// <summary>
        /// Network error.
        /// </summary>
        /// <remarks>
        /// Response error from Activation server.
        /// </remarks>
        ResponseInvalidData = 2001,
        /// <summary>
        /// Network error.
        /// </summary>
        /// <remarks>
        /// Response error from Activation server.
        /// </remarks>
        ResponseInvalidSchema = 2002,
        /// <summary>
        /// Network error.
        /// </summary>
        /// <remarks>
        /// Response error from Activation server.
        /// </remarks>
        ResponseInvalidToken = 2003,
        /// <summary>
        /// Review the local machine date for correctness.
        /// </summary>
        /// <remarks>
        /// Unmatched response from activation server.
        /// </remarks>
        ResponseInvalidDate = 2004,

        // License error
        /// <summary>
        /// License key error. Please contact your sales representative regarding to invalid key.
        /// </summary>
        LicenseError = 3000,
        /// <summary>
        /// License key error. Please contact your sales representative regarding to invalid key.
        /// </summary>
        LicenseDisabled = 3001,
        /// <summary>
        /// License key error. Please contact your sales representative regarding to invalid key.
        /// </summary>
        LicenseExpired = 3002,
        /// <summary>
        /// License key error. Please contact your sales representative regarding to invalid key.
        /// </summary>
        LicenseInvalidVersion = 3003,
        /// <summary>
        /// Review the local machine date for correctness.
        /// </summary>
        LicenseInvalidReleaseDate = 3004,

        // Operation error
        /// <summary>
        /// Activation limit reached.
        /// </summary>
        OperationError = 4000,
        /// <summary>
        /// Activation is forced.
        /// </summary>
        OperationDisallowOffline = 4001,
        /// <summary>
        /// Activation is forced.
        /// </summary>
        OperationDisallowDeactivation = 4002,
        /// <summary>
        /// Maximum activation capacity surpassed.
        /// </summary>
        OperationOverCount = 4003,
        /// <summary>
        /// Maximum number of daily activations is exceeded for this key.
        /// </summary>
        OperationOverFrequency = 4004,

        // Server error
        /// <summary>
        /// Activation server error.
        /// </summary>
        /// <remarks>
        /// Contact sales representative.
        /// </remarks>
        ServerError = 5000,
        /// <summary>
        /// Activation server error.
        /// </summary>
        /// <remarks>
        /// Contact sales representative.
        /// </remarks>
        ServerDatabaseError = 5001,
        /// <summary>
        /// Activation server error.
        /// </summary>
        /// <remarks>
        /// Contact sales representative.
        /// </remarks>
        ServerBaseDatabaseError = 5002,

        // Migration error
        MigrationError = 6000,
        MigrationErrorKeyNotFound = 6001,
        MigrationErrorProductNotFound = 6002,
        MigrationErrorTemplateNotFound = 6003,
        MigrationErrorUnknown = 6004,

        /// <summary>
        /// Activation file is corrupt.
        /// </summary>
        LocalPackageError = 7000,
        /// <summary>
        /// Activation file is corrupt.
        /// </summary>
        LocalPackageInvalidFile = 7001,
        /// <summary>
        /// Activation file is corrupt.
        /// </summary>
        LocalPackageInvalidSchema = 7002,
        /// <summary>
        /// Activation file is corrupt.
        /// </summary>
        LocalPackageInvalidKey = 7003,
        /// <summary>
        /// Activation file is corrupt.
        /// </summary>
        LocalPackageInvalidPassword = 7004,
        /// <summary>
        /// Activation file is corrupt.
        /// </summary>
        LocalPackageInvalidDate = 7005,
        /// <summary>
        /// Activation file is corrupt.
        /// </summary>
        LocalPackageInvalidLicense = 7006,

        /// <summary>
        /// Unknown error.
        /// </summary>
        Unknown = 65535,
    }
}
