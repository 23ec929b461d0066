/*
 * Local enums for RSA paddings, hash algorithms, cipher and padding modes, and stream mode.
 */
namespace GARRITO
{
	internal enum RSAEncryptionPadding
	{
		Pkcs1,
		OaepSHA1,
		OaepSHA256,
	}

	internal enum RSASignaturePadding
	{
		Pkcs1
	}

	internal enum HashAlgorithmName
	{
		SHA1,
		SHA256
	}

	internal enum PaddingMode
	{
		PKCS7,
		None
	}

	internal enum CipherMode
	{
		CBC
	}

	internal enum CryptoStreamMode
	{
		Read
	}
}
