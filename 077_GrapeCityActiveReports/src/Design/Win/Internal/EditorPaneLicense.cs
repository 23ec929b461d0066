/*
 * Licenses the editor pane feature through LicenseChecker alone, without the app-tools fallback
 * that DesignerLicense has.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class EditorPaneLicense : WinFormsLicenseBase
    {
        internal override Features FeatureRequired => Features.EditorPane;

        public static bool IsLicensed(System.ComponentModel.License license)
        {
            return LicenseChecker.IsLicensed(license, Features.EditorPane);
        }
    }
}
