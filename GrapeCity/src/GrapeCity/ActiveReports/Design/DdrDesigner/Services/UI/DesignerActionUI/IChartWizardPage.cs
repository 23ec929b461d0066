/*
 * Tells a chart wizard page that the selected step is changing, giving the next page and whether
 * the change is valid.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;

internal interface IChartWizardPage
{
	void SelectedStepChanging(DesignerActionPage nextPage, bool validPageChange);
}
