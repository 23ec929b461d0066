/*
 * Block padding choices; PKCS7 is 0, so it is the default.
 */
namespace GARRITO
{
	internal enum PaddingMode
	{
		PKCS7,
		None
	}
}
