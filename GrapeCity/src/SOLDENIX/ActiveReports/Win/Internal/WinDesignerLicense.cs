/*
 * Designer licence. A licence passes the static check if it grants the designer feature, or, in
 * app-tools licensing mode, if it is a runtime licence that exists, is non-empty, is valid and has
 * not expired.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class WinDesignerLicense : WinLicenseBase
	{

		internal override Features FeatureRequired
		{
			get
			{
				return Features.WinDesigner;
			}
		}

		public static bool IsLicensed(License license)
		{
			return (LicenseExtensions.IsLicensed(license, Features.WinDesigner) || (LicensingTools.IsAppToolsLicensingMode && IsValid(license)));
		}

		private static bool IsValid(License license)
		{
			RuntimeLicense runtimeLicense = license as RuntimeLicense;
			return ((runtimeLicense != null) && ((!runtimeLicense.Info.IsEmpty && runtimeLicense.Info.Exist) && runtimeLicense.Info.Valid) && (!runtimeLicense.Info.Expired));
		}

		internal override bool ShouldShowDialog(LicenseUsageMode usageMode, LicenseInfo license, object instance)
		{
			string serviceName = instance?.GetType().Name;
			// For non-trial licences, no dialog is shown when the requesting instance's type is
			// named EditorPane or ReportWizardService; a null instance falls through to the base
			// rule.
			if (!license.IsTrial)
			{
				if (serviceName == "EditorPane" || serviceName == "ReportWizardService")
					return false;
			}
			return base.ShouldShowDialog(usageMode, license, instance);
		}

	}

}
