/*
 * Validation states; Unknown is zero, so values start out unknown.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum ValidationState
	{
		Unknown,
		Validated,
		InProgress,
		Error
	}
}
