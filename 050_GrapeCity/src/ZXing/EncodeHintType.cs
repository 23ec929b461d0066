/*
 * Encoding hint keys, numbered 0 to 2.
 */
namespace ZXing
{
	internal enum EncodeHintType
	{
		ERROR_CORRECTION = 0,
		CHARACTER_SET = 1,
		AZTEC_LAYERS = 2
	}
}
