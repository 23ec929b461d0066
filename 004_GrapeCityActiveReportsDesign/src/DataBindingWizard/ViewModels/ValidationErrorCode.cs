/*
 * Validation error codes; None, at zero, means no error.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum ValidationErrorCode
	{
		None,
		InvalidCaption
	}
}
