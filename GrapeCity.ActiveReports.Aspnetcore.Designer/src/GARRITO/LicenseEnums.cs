// Another version's GARRITO licence enums, moved out of SOLDENIX.ActiveReports.Aspnetcore.Designer.cs: the library's own
// (029's GARRITO/LicenseEnums.cs and the licence files beside it) are the built ones; nothing compiles this copy.
namespace GARRITO
    {
    using System;
    using System.IO;
    using System.Text;
    
    enum InstancePolicy
        {
        Hundred = 100,
        Hex = 16
        }

    enum HashAlgorithmName
        {
        SHA256 = 1,
        SHA1 = 0,
        }
    
    enum RSAEncryptionPadding
        {
        Pkcs1,
        OaepSHA1,
        OaepSHA256,
        }

    enum RSASignaturePadding
        {
        Pkcs1,
        }

    enum ActivationResult
        {
        OK = 0,
        RequestError = 1000,
        RequestInvalidData = 1001,
        RequestInvalidSchema = 1002,
        RequestInvalidDate = 1003,
        RequestInvalidKey = 1004,
        RequestInvalidVersion = 1005,
        RequestInvalidInstance = 1006,
        RequestInvalidPreviousActivation = 1007,
        RequestInvalidExtras = 1008,
        RequestInvalidBaseKey = 1009,
        ResponseError = 2000,
        ResponseInvalidData = 2001,
        ResponseInvalidSchema = 2002,
        ResponseInvalidToken = 2003,
        ResponseInvalidDate = 2004,
        LicenseError = 3000,
        LicenseDisabled = 3001,
        LicenseExpired = 3002,
        LicenseInvalidVersion = 3003,
        LicenseInvalidReleaseDate = 3004,
        OperationError = 4000,
        OperationDisallowOffline = 4001,
        OperationDisallowDeactivation = 4002,
        OperationOverCount = 4003,
        OperationOverFrequency = 4004,
        ServerError = 5000,
        ServerDatabaseError = 5001,
        ServerBaseDatabaseError = 5002,
        MigrationError = 6000,
        MigrationErrorKeyNotFound = 6001,
        MigrationErrorProductNotFound = 6002,
        MigrationErrorTemplateNotFound = 6003,
        MigrationErrorUnknown = 6004,
        LocalPackageError = 7000,
        LocalPackageInvalidFile = 7001,
        LocalPackageInvalidSchema = 7002,
        LocalPackageInvalidKey = 7003,
        LocalPackageInvalidPassword = 7004,
        LocalPackageInvalidDate = 7005,
        LocalPackageInvalidLicense = 7006,
        Unknown = 65535,
        }

    enum ActivationState
        {
        None = 0,
        Invalid = 1,
        Expired = 2,
        GracePeriod = 5,
        Valid = 10,
        }

    enum SerialKeyKind
        {
        Error = -1,
        NormalKey,
        VersionUpKey,
        LocalKey
        }

    enum CipherMode
        {
        CBC
        }

    enum PaddingMode
        {
        None = 1,
        PKCS7 = 0
        }

    enum CryptoStreamMode
        {
        Read
        }
    }
