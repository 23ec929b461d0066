/*
 * Adapts the appearance page for the chart wizard: when the listener interface hands it the wizard
 * form, the page switches to wizard mode and edits that form's preview control.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	using GrapeCity.ActiveReports.Chart.Win.Designer;
	using GrapeCity.ActiveReports.Chart.Win.Designer.Pages;
	using GrapeCity.ActiveReports.Chart.Win.Globalization;

	/// <summary>
	/// WizardAppearancePage
	/// </summary>
	internal class WizardAppearancePage : AppearancePage, GrapeCity.ActiveReports.Chart.Win.Internal2.IWizardDatasourceListener
	{
		WizardForm GrapeCity.ActiveReports.Chart.Win.Internal2.IWizardDatasourceListener.WizardForm
		{
			set
			{
				// Runs on every assignment, including null, before the control changes.
				setWizardMode();
				// A null form leaves the page with no control.
				Control = (value == null) ? null : value.PreviewControl;
			}
		}

		void GrapeCity.ActiveReports.Chart.Win.Internal2.IWizardDatasourceListener.OnDatasourceChanged()
		{
		}
	}
}
