/*
 * Lets a view model get and set whether it uses Windows authentication.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common
{
    internal interface ISupportWindowsAuthentication
    {
        bool IsWindowsAuth { get; set; }
    }
}
