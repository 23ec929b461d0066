/*
 * Enumerates four link targets, with None first and so the enum's default zero value.
 */
namespace GrapeCity.ActiveReports.Licensing.Resources
{
    internal enum LicenseDialogWebLinkTarget
    {
        None,
        GotoWebFAQ,
        GotoWebActivation,
        GotoWebShop
    }
}
