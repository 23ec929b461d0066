/*
 * Four page margin presets, with Normal at zero as the default.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum MarginType
	{
		Normal,
		Narrow,
		Moderate,
		Wide
	}
}
