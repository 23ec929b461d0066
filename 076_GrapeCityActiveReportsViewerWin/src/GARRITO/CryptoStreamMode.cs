/*
 * Crypto stream direction, with Read as its only member.
 */
namespace GARRITO
{
	internal enum CryptoStreamMode
	{
		Read
	}
}
