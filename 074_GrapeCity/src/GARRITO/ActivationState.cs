/*
 * Activation states, numbered unevenly: GracePeriod 5 sits between Expired 2 and Valid 10.
 */
namespace GARRITO
{
	internal enum ActivationState
	{
		None = 0,
		Invalid = 1,
		Expired = 2,
		GracePeriod = 5,
		Valid = 10
	}
}
