/*
 * Ties the editor pane to the EditorPane feature. IsLicensed checks for that one feature only,
 * with no App Tools fallback.
 */
using GrapeCity.Licenses;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    internal sealed class EditorPaneLicenseProvider : LicenseProviderBase2
    {
        internal override Features FeatureRequired => Features.EditorPane;

        /// <summary>
        /// 指定されたライセンスにより<see cref="LicensedComponent.EditorPane">ActiveReports.EditorPaneの機能</see>が使用できるか判定します。
        /// </summary>
        /// <param name="license">設計時ライセンス</param>
        /// <returns>ActiveReports.EditorPaneの機能を使用可能な場合は true, 使用できない場合は false を戻します。</returns>
        public static bool IsLicensed(License license)
        {
            return LicenseExtensions.IsLicensed(license, Features.EditorPane);
        }
    }
}
