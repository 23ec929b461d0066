/*
 * Declares the wizard driver. It exposes the root and active view models, the current step and
 * finish state, the title, button visibility and commands, and a busy flag with an event raised
 * before that flag changes.
 */
using GrapeCity.Viewer.Common;
using System.ComponentModel;
using System;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IWizardManager : INotifyPropertyChanged
	{
		IWizardViewModel RootViewModel { get; }

		IWizardViewModel ActiveViewModel { get; }

		WizardManager.IStep<INotifyPropertyChanged> CurrentStep { get; }

		InfoViewModel InfoViewModel { get; }

		WizardManager.FinishState CurrentFinishState { get; }

		string Title { get; }

		bool InProgressToPreviousStep { get; }

		bool IsBusy { get; }

		event Action<bool> BeforeBusyStateChanged;

		/// <summary>
		/// This is the only settable member of the interface; all the others are read-only.
		/// </summary>
		bool SuppessBusyState { get; set; }

		string HelpButtonLink { get; }

		bool HelpButtonVisible { get; }

		bool BackButtonVisible { get; }

		bool SkipAndCreateVisible { get; }

		bool NextButtonVisible { get; }

		IDelegateCommand CancelCmd { get; }

		IAsyncCommand FinishCmd { get; }

		IDelegateCommand BackCmd { get; }

		IDelegateCommand SkipAndCreateCmd { get; }

		IAsyncCommand NextCmd { get; }

		/// <summary>
		/// Returns a task of bool, with the same signature as BeforeNextAsync on the wizard view
		/// model.
		/// </summary>
		Task<bool> BeforeNextAsync();

		/// <summary>
		/// Takes the same view model type that RootViewModel and ActiveViewModel expose.
		/// </summary>
		void AddViewModel(IWizardViewModel viewModel);
	}
}
