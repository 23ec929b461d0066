/*
 * Shows a success or error message in the wizard and hides it again; errors also carry verbatim
 * text and a location.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IWizardInfoHost
    {
        void ShowSuccess(string message);
        void ShowError(string message, string verbatim, string location);
        void HideInfo();
    }
}
