/*
 * Decides designer licensing. A license passes if it carries the WinDesigner feature, or, in App
 * Tools licensing mode, if it is a LicenseHandle whose info is present, exists, is valid and has
 * not expired. For the two component types named below, the license dialog is suppressed unless
 * the license is a trial.
 */
using GrapeCity.Licenses;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    /// <summary>
    /// 設計情報では対象パッケージの購入情報の有無よりも、ライセンスの有無を重視して表示制御をする。
    /// </summary>
    internal class DesignerLicenseProvider : LicenseProviderBase2
    {
        internal override Features FeatureRequired => Features.WinDesigner;

        /// <summary>
        /// 指定されたライセンスにより<see cref="LicensedComponent.Designer.WinDesigner">ActiveReports Designerの機能</see>が使用できるか判定します。
        /// </summary>
        /// <param name="license">設計時ライセンス</param>
        /// <returns>使用可能な場合は true, 使用できない場合は false を戻します。</returns>
        public static bool IsLicensed(License license)
        {
            return LicenseExtensions.IsLicensed(license, Features.WinDesigner) || (LicenseEnvironment.IsAppToolsLicensingMode && IsValid(license));
        }

        private static bool IsValid(License license)
        {
            if (license is LicenseHandle appToolsLicense)
            {
                var info = appToolsLicense.Info;
                return !info.IsEmpty && info.Exist && info.Valid && !info.Expired;
            }
            return false;
        }

        internal override bool ShouldShowDialog(LicenseUsageMode usageMode, LicenseInfo info, object instance)
        {
            // Only the simple type name is compared, so a type with the same name in any namespace
            // matches. A null instance yields null and falls through to the base rule.
            var currentType = instance?.GetType().Name;
            if (!info.IsTrial
                && (currentType == "EditorPane"
                    || currentType == "ReportWizardService"))
            {
                return false;
            }
            return base.ShouldShowDialog(usageMode, info, instance);
        }
    }
}
