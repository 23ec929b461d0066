/*
 * Declares a next-step check and a hook that takes and returns the wizard finish state.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IViewModelWithFinishChecks
	{
		bool CanGoNext();

		WizardManager.FinishState BeforeFinish(WizardManager.FinishState finishState);
	}
}
