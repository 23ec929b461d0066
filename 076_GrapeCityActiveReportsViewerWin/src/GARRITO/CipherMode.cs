/*
 * Cipher chaining modes, with CBC as the only member.
 */
namespace GARRITO
{
	internal enum CipherMode
	{
		CBC
	}
}
