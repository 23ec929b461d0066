/*
 * Declares the licensing enums and same-named RSA and AES types. Because these types live in the
 * GARRITO namespace, code in that namespace resolves names such as HashAlgorithmName,
 * RSAParameters and PaddingMode to these declarations. The System.Security.Cryptography types
 * brought in by the using directive are not used for those names.
 */
using System.Security.Cryptography;

namespace GARRITO
{
	#region enums
	/// <summary>
	/// None, Invalid and Expired take 0, 1 and 2, which leaves a numeric gap below GracePeriod (5)
	/// and Valid (10).
	/// </summary>
	internal enum ActivationState
	{
		None,
		Invalid,
		Expired,
		GracePeriod = 5,
		Valid = 10
	}

	/// <summary>
	/// Each group opens on a multiple of 1000, and its members count up by one from there. For
	/// example, RequestInvalidData is 1001 and RequestInvalidBaseKey is 1009. Unknown is pinned at
	/// 65535.
	/// </summary>
	internal enum ActivationResult
	{
		OK = 0,
		// Request Error
		RequestError = 1000,
		RequestInvalidData,
		RequestInvalidSchema,
		RequestInvalidDate,
		RequestInvalidKey,
		RequestInvalidVersion,
		RequestInvalidInstance,
		RequestInvalidPreviousActivation,
		RequestInvalidExtras,
		RequestInvalidBaseKey,
		// Response Error
		ResponseError = 2000,
		ResponseInvalidData,
		ResponseInvalidSchema,
		ResponseInvalidToken,
		ResponseInvalidDate,
		// License Error
		LicenseError = 3000,
		LicenseDisabled,
		LicenseExpired,
		LicenseInvalidVersion,
		LicenseInvalidReleaseDate,
		// Operation Error
		OperationError = 4000,
		OperationDisallowOffline,
		OperationDisallowDeactivation,
		OperationOverCount,
		OperationOverFrequency,
		// Server Error
		ServerError = 5000,
		ServerDatabaseError,
		ServerBaseDatabaseError,
		// Migration Error
		MigrationError = 6000,
		MigrationErrorKeyNotFound,
		MigrationErrorProductNotFound,
		MigrationErrorTemplateNotFound,
		MigrationErrorUnknown,
		// Local Package Error
		LocalPackageError = 7000,
		LocalPackageInvalidFile,
		LocalPackageInvalidSchema,
		LocalPackageInvalidKey,
		LocalPackageInvalidPassword,
		LocalPackageInvalidDate,
		LocalPackageInvalidLicense,

		Unknown = ushort.MaxValue
	}

	internal enum SerialKeyKind
	{
		Error = -1,
		NormalKey = 0x0,
		VersionUpKey = 0x1,
		LocalKey = 0x2
	}

	/// <summary>
	/// Hex is 16 and Hundred is 100.
	/// </summary>
	internal enum InstancePolicy
	{
		Hex = 0x10,
		Hundred = 0x64
	}
	#endregion enums

	#region RSA
	internal enum HashAlgorithmName
	{
		SHA1,
		SHA256
	}

	internal enum RSASignaturePadding
	{
		Pkcs1
	}

	internal enum RSAEncryptionPadding
	{
		Pkcs1,
		OaepSHA1, // Legacy name for OAEP with SHA-1 hashing
		OaepSHA256
	}

	internal struct RSAParameters
	{
		public byte[] Exponent;
		public byte[] Modulus;
	}
	#endregion RSA

	#region AES
	/// <summary>
	/// PKCS7 is implicitly 0, so it is the default value of this enum.
	/// </summary>
	internal enum PaddingMode
	{
		PKCS7,
		None = 1,
	}

	internal enum CryptoStreamMode
	{
		Read,
	}

	internal enum CipherMode
	{
		CBC,
	}
	#endregion AES
}
