using System.ComponentModel;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface BusyStateUpdater
    {
        bool SetBusyState(bool isBusy);
    }

    internal interface AlertManager
    {
        void ShowSuccess(string msg);

        void ShowError(string title, string msg, string details);

        void HideInfo();

        void SuppressSuccessMsg(bool suppress);
    }

    /// <summary>
    /// It inherits INotifyPropertyChanged, so bound controls can watch its read-only properties for
    /// changes.
    /// </summary>
    internal interface WizardManager : INotifyPropertyChanged
    {
        IStepViewModel RootViewModel { get; }

        IStepViewModel ActiveViewModel { get; }

        WizardModel2.IWizardStep<INotifyPropertyChanged> CurrentStep { get; }

        InfoPanelViewModel InfoViewModel { get; }

        WizardModel2.FinishState CurrentFinishState { get; }

        string Title { get; }

        bool InProgressToPreviousStep { get; }

        bool IsBusy { get; }

        string HelpButtonLink { get; }

        bool HelpButtonVisible { get; }

        bool BackButtonVisible { get; }

        bool SkipAndCreateVisible { get; }

        bool NextButtonVisible { get; }

        IDelegateCommand CancelCmd { get; }

        /// <summary>
        /// Finish and Next are asynchronous commands, unlike Cancel, Back and SkipAndCreate.
        /// </summary>
        IAsyncCommand FinishCmd { get; }

        IDelegateCommand BackCmd { get; }

        IDelegateCommand SkipAndCreateCmd { get; }

        IAsyncCommand NextCmd { get; }

        /// <summary>
        /// It returns a Task&lt;bool&gt;, so await it before acting on the result.
        /// </summary>
        Task<bool> BeforeNextAsync();

        void AddViewModel(IStepViewModel viewModel);
    }
}
