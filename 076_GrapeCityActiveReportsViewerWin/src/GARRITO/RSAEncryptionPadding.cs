/*
 * RSA encryption paddings: PKCS#1 as the default, and OAEP with SHA1 or SHA256.
 */
namespace GARRITO
{
	internal enum RSAEncryptionPadding
	{
		Pkcs1,
		OaepSHA1,
		OaepSHA256
	}
}
