/*
 * Hash algorithm choices: SHA1, the default value 0, and SHA256.
 */
namespace GARRITO
{
	internal enum HashAlgorithmName
	{
		SHA1,
		SHA256
	}
}
