/*
 * Declares an object with a settable validity flag and a Validate call that returns a result.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IValidatable
	{
		bool IsValid { get; set; }

		ValidationResult Validate();
	}
}
