/*
 * Serial key kinds (Error is -1) and instance policies valued 16 and 100.
 */
namespace GARRITO
{
	internal enum SerialKeyKind
	{
		Error = -1,
		NormalKey = 0,
		VersionUpKey = 1,
		LocalKey = 2
	}

	internal enum InstancePolicy
	{
		Hex = 16,
		Hundred = 100
	}
}
