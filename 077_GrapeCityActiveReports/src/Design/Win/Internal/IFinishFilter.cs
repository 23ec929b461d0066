/*
 * Declares a next-step check and a hook that may replace the FinishState before finish.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IFinishFilter
    {
        bool CanGoNext();

        WizardModel2.FinishState BeforeFinish(WizardModel2.FinishState currentState);
    }
}
