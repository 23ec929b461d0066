namespace GARRITO
{
    /// <summary>
    /// Returns the static result.
    /// </summary>
    internal enum ActivationResult : int
    {
        // ProcessLicence success
        /// <summary>
        /// The OK result.
        /// </summary>
        OK = 0,

        // Request errors
        /// <summary>
        /// The request error.
        /// </summary>
        RequestError = 1000,
        /// <summary>
        /// The reqest invalid data.
        /// </summary>
        RequestInvalidData = 1001,
        /// <summary>
        /// The reqest invalid schema.
        /// </summary>
        RequestInvalidSchema = 1002,
        /// <summary>
        /// The reqest invalid date.
        /// </summary>
        RequestInvalidDate = 1003,
        /// <summary>
        /// The reqest invalid key.
        /// </summary>
        RequestInvalidKey = 1004,
        /// <summary>
        /// The reqest invalid version.
        /// </summary>
        RequestInvalidVersion = 1005,
        /// <summary>
        /// The reqest invalid instance.
        /// </summary>
        RequestInvalidInstance = 1006,
        /// <summary>
        /// The reqest invalid previous activation.
        /// </summary>
        RequestInvalidPreviousActivation = 1007,
        /// <summary>
        /// The reqest invalid extras.
        /// </summary>
        RequestInvalidExtras = 1008,
        /// <summary>
        /// The request invalid base key.
        /// </summary>
        RequestInvalidBaseKey = 1009,

        // Response errors
        /// <summary>
        /// The response error.
        /// </summary>
        ResponseError = 2000,
        /// <summary>
        /// The response invalid data.
        /// </summary>
        ResponseInvalidData = 2001,
        /// <summary>
        /// The response invalid schema.
        /// </summary>
        ResponseInvalidSchema = 2002,
        /// <summary>
        /// The response invalid token.
        /// </summary>
        ResponseInvalidToken = 2003,
        /// <summary>
        /// The response invalid date.
        /// </summary>
        ResponseInvalidDate = 2004,

        /// <summary>
        /// The license error.
        /// </summary>
        // License errors
        LicenseError = 3000,
        /// <summary>
        /// The license disabled.
        /// </summary>
        LicenseDisabled = 3001,
        /// <summary>
        /// The license expired.
        /// </summary>
        LicenseExpired = 3002,
        /// <summary>
        /// The license invalid version.
        /// </summary>
        LicenseInvalidVersion = 3003,
        /// <summary>
        /// The license invalid release date.
        /// </summary>
        LicenseInvalidReleaseDate = 3004,

        /// <summary>
        /// The operation error.
        /// </summary>
        // Operation errors
        OperationError = 4000,
        /// <summary>
        /// The operation disallow off line.
        /// </summary>
        OperationDisallowOffline = 4001,
        /// <summary>
        /// The operation disallow deactivation.
        /// </summary>
        OperationDisallowDeactivation = 4002,
        /// <summary>
        /// The operation over count.
        /// </summary>
        OperationOverCount = 4003,
        /// <summary>
        /// The operation over frequency.
        /// </summary>
        OperationOverFrequency = 4004,

        /// <summary>
        /// The server error.
        /// </summary>
        // Server errors
        ServerError = 5000,
        /// <summary>
        /// The server database error.
        /// </summary>
        ServerDatabaseError = 5001,
        /// <summary>
        /// The server base database error.
        /// </summary>
        ServerBaseDatabaseError = 5002,

        /// <summary>
        /// The migration error.
        /// </summary>
        // Database migration errors
        MigrationError = 6000,
        /// <summary>
        /// The migration error key not found.
        /// </summary>
        MigrationErrorKeyNotFound = 6001,
        /// <summary>
        /// The migration error product not found.
        /// </summary>
        MigrationErrorProductNotFound = 6002,
        /// <summary>
        /// The migration error template not found.
        /// </summary>
        MigrationErrorTemplateNotFound = 6003,
        /// <summary>
        /// The migration error unknown.
        /// </summary>
        MigrationErrorUnknown = 6004,

        /// <summary>
        /// The local package error.
        /// </summary>
        // Local package errors
        LocalPackageError = 7000,
        /// <summary>
        /// The local package invalid file.
        /// </summary>
        LocalPackageInvalidFile = 7001,
        /// <summary>
        /// The local package invalid schema.
        /// </summary>
        LocalPackageInvalidSchema = 7002,
        /// <summary>
        /// The local package invalid key.
        /// </summary>
        LocalPackageInvalidKey = 7003,
        /// <summary>
        /// The local package invalid password.
        /// </summary>
        LocalPackageInvalidPassword = 7004,
        /// <summary>
        /// The local package invalid date.
        /// </summary>
        LocalPackageInvalidDate = 7005,
        /// <summary>
        /// The local package invalid license.
        /// </summary>
        LocalPackageInvalidLicense = 7006,

        /// <summary>
        /// The unknown.
        /// </summary>
        Unknown = 65535,
    }
}
