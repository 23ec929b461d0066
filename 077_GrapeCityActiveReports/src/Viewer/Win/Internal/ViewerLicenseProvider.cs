/*
 * Handles licensing for the WinForms viewer. It requires the WinViewer feature, allows no dialog
 * when no component instance is passed, and otherwise defers to LicenseBase.
 */
using GrapeCity.Licenses;
using System.ComponentModel;
using GrapeCity.ActiveReports.Licensing;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	/// <summary>
	/// 	Win. Form版APIのライセンス管理クラス
	/// </summary>
	internal class ViewerLicenseProvider : LicenseBase
	{
		internal override Features2 FeatureRequired => Features2.WinViewer;

        internal override bool AllowShowDialog(LicenseUsageMode a, LicenseInfo b, object c)
        {
            return (c == null) ? false : base.AllowShowDialog(a, b, c);
        }
	}
}
