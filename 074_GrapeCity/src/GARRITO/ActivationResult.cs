/*
 * Activation outcome codes grouped by thousands: 0 is success, then request (1000s), response
 * (2000s), license (3000s), operation (4000s), server (5000s), migration (6000s) and local package
 * (7000s) failures.
 */
namespace GARRITO
{
	internal enum ActivationResult
	{
		OK = 0,
		/// <summary>
		/// Each group's round value is its generic error, and its specific causes follow it, so
		/// integer division by 1000 gives the group: 1004 / 1000 = 1, a request error.
		/// </summary>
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

		/// <summary>
		/// Unknown is 65535, the largest 16-bit unsigned value, outside every group range.
		/// </summary>
		Unknown = 65535
	}
}
