/*
 * Two parallel state enums for connection and validation, each with Unknown first and Error last.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
  internal enum ConnectionState
  {
    Unknown,
    Connected,
    InProgress,
    Error
  }

  internal enum ValidationState
  {
    Unknown,
    Validated,
    InProgress,
    Error
  }
}
