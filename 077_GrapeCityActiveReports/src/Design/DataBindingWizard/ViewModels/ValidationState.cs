/*
 * Validation status: Unknown, Validated, InProgress or Error.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal enum ValidationState
    {
        Unknown,
        Validated,
        InProgress,
        Error
    }
}
