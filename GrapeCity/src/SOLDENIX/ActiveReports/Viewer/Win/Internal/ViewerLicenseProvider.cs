/*
 * Viewer provider that requires WinViewer. It never allows the license dialog without a component
 * instance and otherwise uses the shared base rules.
 */
using GrapeCity.Licenses;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    internal class ViewerLicenseProvider : LicenseProviderBase2
    {
        internal override Features FeatureRequired => Features.WinViewer;
        internal override bool AllowShowDialog(LicenseUsageMode usageMode, LicenseInfo info, object instance)
        {
            if(instance == null)
            {
                return false;
            }
            return base.AllowShowDialog(usageMode, info, instance);
        }
    }
}
