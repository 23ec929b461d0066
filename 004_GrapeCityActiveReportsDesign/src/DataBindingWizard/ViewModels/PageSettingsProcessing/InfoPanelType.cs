/*
 * Info panel contents: the report name, the current date or page numbers.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
	internal enum InfoPanelType
	{
		ReportName,
		CurrentDate,
		PageNumbers
	}
}
