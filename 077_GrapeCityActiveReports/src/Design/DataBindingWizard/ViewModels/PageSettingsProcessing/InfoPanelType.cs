/*
 * Items an info panel can show: ReportName, CurrentDate or PageNumbers.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
    internal enum InfoPanelType
    {
        ReportName = 0,
        CurrentDate = 1,
        PageNumbers = 2
    }
}
