/*
 * Handles licensing for the WinForms editor pane. It requires the EditorPane feature and checks a
 * License for it through LicenseExtensions.IsLicensed.
 */
using GrapeCity.Licenses;
using System.ComponentModel;
using GrapeCity.ActiveReports.Licensing;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    /// <summary>
    ///  Win用Editorコンポーネントのライセンス管理クラス
    /// </summary>
    internal sealed class EditorPaneLicense : LicenseBase
    {
        internal override Features2 FeatureRequired => Features2.EditorPane;

        public static bool IsLicensed(License a)
        {
			return LicenseExtensions.IsLicensed(a, Features2.EditorPane);
        }

    }
}
