/*
 * Describes wizard step navigation: FirstStep starts it, TryGetNextStep hands out the next step,
 * BeforeNextAsync returns an awaitable bool, and BeforeGoBack receives a step.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IStepViewModel
    {
        WizardModel2.IWizardStep<INotifyPropertyChanged> FirstStep { get; }
        IReportWizardModel Model { get; }
        string GetFormTitle();
        Task<bool> BeforeNextAsync();
        void BeforeGoBack(WizardModel2.IWizardStep<INotifyPropertyChanged> step);
        bool TryGetNextStep(out WizardModel2.IWizardStep<INotifyPropertyChanged> step);
    }
}
