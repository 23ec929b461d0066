/*
 * The values equal the numbers the names spell: 16 and 100.
 */
namespace GARRITO
{
	internal enum InstancePolicy
	{
		Hex			= 16,
		Hundred		= 100
	}
}
