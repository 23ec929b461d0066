/*
 * Receives the wizard form through a setter and is notified whenever the data source changes.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
    using GrapeCity.ActiveReports.Chart.Win.Wizard;

    internal interface IWizardDatasourceListener
    {
        WizardForm WizardForm { set; }

        void OnDatasourceChanged();
    }
}
