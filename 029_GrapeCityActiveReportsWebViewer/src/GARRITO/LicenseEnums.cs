/*
 * Declares the enumerations for a license activation scheme: the result codes of an activation
 * attempt, activation states, serial key kinds and instance policies. It also declares local enums
 * named after cryptography options such as cipher mode, padding, hash name and RSA padding. They
 * carry no behavior, only names and values.
 */
namespace GARRITO
{
	/// <summary>
	/// Results come in blocks of a thousand: request, response, license, operation, server,
	/// migration and local package. Each block opens with its general error code; OK is zero and
	/// Unknown stands apart at 65535.
	/// </summary>
	internal enum ActivationResult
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
		Unknown = 65535
	}

	internal enum ActivationState
	{
		None = 0,
		Invalid = 1,
		Expired = 2,
		GracePeriod = 5,
		Valid = 10
	}

	internal enum CipherMode
	{
		CBC = 0
	}

	internal enum CryptoStreamMode
	{
		Read = 0
	}

	internal enum HashAlgorithmName
	{
		SHA1 = 0,
		SHA256 = 1
	}

	internal enum InstancePolicy
	{
		Hex = 16,
		Hundred = 100
	}

	internal enum PaddingMode
	{
		PKCS7 = 0,
		None = 1
	}

	internal enum RSAEncryptionPadding
	{
		Pkcs1 = 0,
		OaepSHA1 = 1,
		OaepSHA256 = 2
	}

	internal enum RSASignaturePadding
	{
		Pkcs1 = 0
	}

	internal enum SerialKeyKind
	{
		NormalKey = 0,
		VersionUpKey = 1,
		LocalKey = 2,
		Error = -1
	}
}
