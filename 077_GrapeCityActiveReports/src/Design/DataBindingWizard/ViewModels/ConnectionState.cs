/*
 * Connection status: Unknown, Connected, InProgress or Error.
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
}
