/*
 * Serial key kinds; Error is -1, apart from the non-negative kinds.
 */
namespace GARRITO
{
	internal enum SerialKeyKind
	{
		NormalKey	= 0,
		VersionUpKey	= 1,
		LocalKey	= 2,
		Error		= -1
	}
}
