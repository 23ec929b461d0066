/*
 * Two output report kinds for report-from-image, with Page at zero.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum ReportFromImageReportType
	{
		Page,
		RDLX
	}
}
