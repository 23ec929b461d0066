/*
 * Pairs an info panel kind with its width in a header or footer strip.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class InfoPanelDescriptor
	{
		internal GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType Type { get; set; }

		internal GrapeCity.ActiveReports.PageReportModel.Length Width { get; set; }
	}
}
