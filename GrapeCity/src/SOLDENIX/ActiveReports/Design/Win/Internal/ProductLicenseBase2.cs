/*
 * Base for the designer-side providers. In app-tools licensing mode the dialog is always allowed,
 * and run-time checks reuse the design-time license. Both dialog paths show LicenseDialog with
 * ShowAboutBox as the about callback. On the run-time path, an Abort result ends the application.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.Licenses;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class ProductLicenseBase2: AboutBoxLicenseProvider
	{
		internal override bool AllowShowDialog(LicenseUsageMode usageMode, LicenseInfo licenseService, object additional)
		{
			if (LicenseEnvironment.IsAppToolsLicensingMode)
				return true;
			return base.AllowShowDialog(usageMode, licenseService, additional);
		}

		internal override void ShowDesignTimeLicenseDialog(Type type, LicenseInfo licenseService, Object additional)
		{
			LicenseDialog.ShowDialog(new Action<Type>(ShowAboutBox), type, licenseService, null, additional);
		}

		internal override void ShowRunTimeLicenseDialog(Type type, LicenseInfo licenseService, Assembly explicitAssembly, Object additional)
		{
			// Only DialogResult.Abort ends the application; any other result lets execution
			// continue.
			var ret = LicenseDialog.ShowDialog(new Action<Type>(ShowAboutBox), type, licenseService, explicitAssembly, additional) == DialogResult.Abort;
			if (ret)
			{
				EndApplication(licenseService.UsageMode, type, licenseService);
			}
		}

		internal override void EndApplication(LicenseUsageMode usageMode, Type type, LicenseInfo licenseService)
		{
			// At run time outside the license compiler, the process exits with code 0; only if
			// Environment.Exit throws does the base ending run. Every other case goes straight to
			// the base ending.
			if (!LicenseProviderBase<ActiveReportsProductInfo>.IsLicenseCompiler)
				if (usageMode == LicenseUsageMode.Runtime)
				{
					try
					{
						Environment.Exit(0);
					}
					catch (Exception)
					{
						base.EndApplication(usageMode, type, licenseService);
					}
					return;
				}
			base.EndApplication(usageMode, type, licenseService);
		}

		internal override LicenseInfo GetRunTimeLicense(Type type)
		{
			// In app-tools mode, run-time requests are answered from the design-time license.
			if (LicenseEnvironment.IsAppToolsLicensingMode)
				return GetDesignTimeLicense(type);
			return base.GetRunTimeLicense(type);
		}
	}
}
