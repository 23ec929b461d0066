/*
 * Decides whether the Windows designer feature is licensed and when its license dialog appears. A
 * license passes if it carries WinDesigner, or if app-tools licensing mode is active and its
 * wrapped info exists, is valid and has not expired. For non-trial licenses, the dialog is
 * suppressed when the caller passes an object whose type is named EditorPane or
 * ReportWizardService.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.Licenses;

using Features1 = GrapeCity.Licenses.Features;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DesignerLicense : ProductLicenseBase2
	{
		internal override Features1 FeatureRequired => Features1.WinDesigner;

		public static bool IsLicensed(License license)
		{
			// && binds tighter than ||, so the app-tools check applies only to the IsValid branch.
			return LicenseExtensions.IsLicensed(license, Features1.WinDesigner) || LicenseEnvironment.IsAppToolsLicensingMode && IsValid(license);
		}

		private static bool IsValid(License license)
		{
			if (license is ProductLicenseWrapper licenseData && !licenseData.Info.IsEmpty)
			{
				return licenseData.Info.Exist && licenseData.Info.Valid && !licenseData.Info.Expired;
			}
			return false;
		}

		internal override bool ShouldShowDialog(LicenseUsageMode usageMode, LicenseInfo licenseService, Object additional)
		{
			// A null additional gives a null type name, which matches neither name and falls
			// through to the base decision.
			var additionalType = additional?.GetType().Name;
			if (!licenseService.IsTrial)
			{
				if (additionalType == "EditorPane" || additionalType == "ReportWizardService")
					return false;
			}
			return base.ShouldShowDialog(usageMode, licenseService, additional);
		}
	}
}
