/*
 * Receives a WizardForm through a write-only property and gets a data source changed callback.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	using GrapeCity.ActiveReports.Chart.Win.Wizard;

	internal interface IWizardAware
	{
		WizardForm WizardForm { set; }
		void OnDatasourceChanged();
	}
}
