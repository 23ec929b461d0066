/*
 * Extends the wizard model with a settable nested sub model of the same interface.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IWizardModelContainer : IWizardModel
	{
		IWizardModel SubModel { get; set; }
	}
}
