/*
 * Activation states with gapped values, from None (0) up to Valid (10).
 */
namespace GARRITO
{
	internal enum ActivationState
	{
		None		= 0,
		Invalid		= 1,
		Expired		= 2,
		GracePeriod	= 5,
		Valid		= 10
	}
}
