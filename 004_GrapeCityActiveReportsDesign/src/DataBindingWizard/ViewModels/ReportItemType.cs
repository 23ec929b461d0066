/*
 * Three report item kinds, with Table at zero as the default.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum ReportItemType
	{
		Table,
		Tablix,
		Chart
	}
}
