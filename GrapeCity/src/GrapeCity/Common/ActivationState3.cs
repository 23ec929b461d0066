/*
 * Six activation outcomes with identical member order, NoLicense (0) through TrialExpired (5).
 */
namespace GrapeCity.Common {
	internal enum ActivationState3 {
		NoLicense,
		InvalidLicense,
		ProductActivated,
		ProductExpired,
		TrialActivated,
		TrialExpired
	}
}
