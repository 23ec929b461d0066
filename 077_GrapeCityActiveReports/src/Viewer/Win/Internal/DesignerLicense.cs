using GrapeCity.Licenses;

using System.ComponentModel;
using GrapeCity.ActiveReports.Licensing;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	/// <summary>
	/// 	Win用レポートデザイナーのライセンス管理クラス
	/// </summary>
	internal class DesignerLicense : LicenseBase
	{
		internal override Features2 FeatureRequired => Features2.WinDesigner;
		public static bool IsLicensed(License a)
		{
			// Licensed either through the designer feature itself or, in AppTools licensing mode,
			// through any valid product license key.
			return (LicenseExtensions.IsLicensed(a, Features2.WinDesigner) || (LicensingUtilities.IsAppToolsLicensingMode && IsValid(a)));
        }

        /// <summary>
        /// AR Server 利用に対して、AppToolsのライセンスキーが有効かどうかを確認する
        /// </summary>
        static bool IsValid(License a)
        {
            ProductLicense b = a as ProductLicense;
			// Only a ProductLicense whose info is non-empty, present, valid and not expired
			// passes; any other license type fails.
			return (b != null) &&
                   (!b.Info.IsEmpty) &&
                   (b.Info.Exist && b.Info.Valid) &&
                   (!b.Info.Expired);
        }

        internal override bool ShouldShowDialog(LicenseUsageMode a, LicenseInfo b, object c)
        {
			// A null component gives a null name, which matches neither exemption below.
			var cName = c?.GetType().Name;

			//Show Dialog: When the component is designer (either the user clicks about button or the designer is open)
			if (!b.IsTrial && (cName == "EditorPane" || cName == "ReportWizardService"))
				return false;
            return base.ShouldShowDialog(a, b, c);
        }
	}
}
