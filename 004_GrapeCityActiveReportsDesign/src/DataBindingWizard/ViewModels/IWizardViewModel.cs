/*
 * Declares one wizard flow: its first step, its model and its form title. It has hooks that run
 * before moving next, going back or cancelling.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IWizardViewModel
	{
		WizardManager.IStep<INotifyPropertyChanged> FirstStep { get; }

		IWizardModel Model { get; }

		string GetFormTitle();

		Task<bool> BeforeNextAsync();

		void BeforeGoBack(
			WizardManager.IStep<INotifyPropertyChanged> previousStep,
			WizardManager.IStep<INotifyPropertyChanged> currentStep);

		void BeforeCancel(WizardManager.IStep<INotifyPropertyChanged> currentStep);

		/// <summary>
		/// Follows the Try pattern: the result says whether a next step was produced, and the out
		/// parameter holds that step.
		/// </summary>
		bool TryGetNextStep(out WizardManager.IStep<INotifyPropertyChanged> nextStep);
	}
}
