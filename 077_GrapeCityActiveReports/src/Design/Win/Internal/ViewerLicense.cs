/*
 * Licenses the Windows viewer feature and never allows a license dialog for a null instance. Other
 * cases defer to the base rule, which includes the app-tools override.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ViewerLicense : WinFormsLicenseBase
    {
        internal override Features FeatureRequired => Features.WinViewer;

        internal override bool AllowShowDialog(LicenseUsageMode mode, LicenseInfo info, object instance)
        {
            if (instance == null)
            {
                return false;
            }
            return base.AllowShowDialog(mode, info, instance);
        }
    }
}
