/*
 * Defines the result codes and warning flags of an activation exchange. Result codes come in
 * blocks of a thousand grouped by where the failure arose (request, response, license, operation,
 * server, migration or local package). Each block's base value names the general case, and its
 * later members count up from it.
 */
using System;

namespace GARRITO {
    internal enum ActivationResult {
        /// <summary>
        /// OK takes the default value 0, the only member below 1000.
        /// </summary>
        OK,

        // Request error
        RequestError = 1000,
        /// <summary>
        /// Implicit numbering continues from the base, so this is 1001; inserting a member shifts
        /// every later value in its block.
        /// </summary>
        RequestInvalidData,
        RequestInvalidSchema,
        RequestInvalidDate,
        RequestInvalidKey,
        RequestInvalidVersion,
        RequestInvalidInstance,
        RequestInvalidPreviousActivation,
        RequestInvalidExtras,
        RequestInvalidBaseKey,

        // Response error
        ResponseError = 2000,
        ResponseInvalidData,
        ResponseInvalidSchema,
        ResponseInvalidToken,
        ResponseInvalidDate,

        // License error
        LicenseError = 3000,
        LicenseDisabled,
        LicenseExpired,
        LicenseInvalidVersion,
        LicenseInvalidReleaseDate,

        // Operation error
        OperationError = 4000,
        OperationDisallowOffline,
        OperationDisallowDeactivation,
        OperationOverCount,
        OperationOverFrequency,

        // Server error
        ServerError = 5000,
        ServerDatabaseError,
        ServerBaseDatabaseError,

        // Migration error
        MigrationError = 6000,
        MigrationErrorKeyNotFound,
        MigrationErrorProductNotFound,
        MigrationErrorTemplateNotFound,
        MigrationErrorUnknown,

        // Local package error
        LocalPackageError = 7000,
        LocalPackageInvalidFile,
        LocalPackageInvalidSchema,
        LocalPackageInvalidKey,
        LocalPackageInvalidPassword,
        LocalPackageInvalidDate,
        LocalPackageInvalidLicense,

        /// <summary>
        /// ushort.MaxValue puts Unknown at 65535, outside every block.
        /// </summary>
        Unknown = ushort.MaxValue
    }

    /// <summary>
    /// Members combine with bitwise OR; None means no bit is set.
    /// </summary>
    [Flags]
    internal enum ActivationWarnings {
        None = 0,
        DeactivationFailed = 1 << 0,
        /// <summary>
        /// No member uses bits 1 to 3, so the values jump from 1 to 16.
        /// </summary>
        AlmostlyOverFrequency = 1 << 4,
        AlmostlyOverMaxInstanceCount = 1 << 5,
    }
}
