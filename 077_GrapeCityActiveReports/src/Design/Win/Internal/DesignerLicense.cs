/*
 * Decides licensing for the Windows designer feature. For non-trial licenses, it suppresses the
 * license dialog when the requesting object's type name is EditorPane or ReportWizardService.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DesignerLicense : WinFormsLicenseBase
    {
        internal override Features FeatureRequired => Features.WinDesigner;

        public static bool IsLicensed(
            System.ComponentModel.License license)
        {
            // && binds tighter than ||, so the feature check alone is enough. Only in app-tools
            // mode can a ProductLicense that passes IsValid succeed instead.
            return LicenseChecker.IsLicensed(license, Features.WinDesigner)
                   || LicensingMode.IsAppToolsLicensingMode && IsValid(license);
        }

        private static bool IsValid(System.ComponentModel.License license)
        {
            if ((license is ProductLicense productLicense) &&
                !productLicense.Info.IsEmpty &&
                productLicense.Info.Exist &&
                productLicense.Info.Valid)
            {
                return !productLicense.Info.Expired;
            }

            return false;
        }

        internal override bool ShouldShowDialog(
          LicenseUsageMode mode,
          LicenseInfo info,
          object instance)
        {
            // Compares the simple type name. A null instance gives null and falls through to the
            // base decision, as does every trial license.
            string fullName = instance?.GetType().Name;
            if (!info.IsTrial)
            {
                if (fullName == "EditorPane" || fullName == "ReportWizardService")
                {
                    return false;
                }
            }
            return base.ShouldShowDialog(mode, info, instance);
        }
    }
}
