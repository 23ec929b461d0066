/*
 * Whether input came from code or from the user; Programmatic is the default.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum InputSource
	{
		Programmatic,
		Interactive
	}
}
