#if ! METRO
using System.Security.Cryptography;

namespace GrapeCity.Common
{
	internal enum ActivationState
	{
		NoLicense = 0,
		InvalidLicense,
		ProductActivated,
		ProductExpired,
		TrialActivated,
		TrialExpired
	}
}
#endif
