
/*
 * Declares a wizard model with a settable report type, page settings and an optional data region
 * type.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IWizardModel
	{
		ReportWizardReportType ReportType { get; set; }

		PageSettings PageSettings { get; set; }

		DataRegionType? DataRegionType { get; set; }
	}
}
