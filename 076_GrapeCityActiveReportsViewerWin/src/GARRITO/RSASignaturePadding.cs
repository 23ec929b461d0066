/*
 * RSA signature padding choices, with PKCS#1 as the only member.
 */
namespace GARRITO
{
	internal enum RSASignaturePadding
	{
		Pkcs1
	}
}
