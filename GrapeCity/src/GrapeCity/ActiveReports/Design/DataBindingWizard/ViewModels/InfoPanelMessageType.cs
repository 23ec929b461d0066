/*
 * Message kinds for the info panel: success or error.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  internal enum InfoPanelMessageType
  {
    Success,
    Error
  }
}
