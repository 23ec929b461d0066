/*
 * Six activation outcomes: no or invalid license, and activated or expired product and trial.
 */
namespace GrapeCity.Common {
	internal enum ActivationState {
		NoLicense,
		InvalidLicense,
		ProductActivated,
		ProductExpired,
		TrialActivated,
		TrialExpired
	}
}
