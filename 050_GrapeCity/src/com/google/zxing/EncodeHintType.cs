/*
 * Encoding hint keys, numbered 0 to 3.
 */
namespace com.google.zxing
{
	internal enum EncodeHintType
	{
		ERROR_CORRECTION = 0,
		CHARACTER_SET = 1,
		MICROQRCODE_VERSION = 2,
		MASK = 3
	}
}
