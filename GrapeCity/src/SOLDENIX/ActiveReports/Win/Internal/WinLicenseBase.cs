/*
 * Shared behaviour for the Windows licence classes. In app-tools licensing mode, dialogs are
 * always allowed and runtime lookups use the design-time licence. Both kinds of dialog show the
 * licence dialog with the about box attached, and an Abort result from the runtime dialog ends the
 * application.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal abstract class WinLicenseBase : AboutBoxHostBase
	{
		internal override bool AllowShowDialog(LicenseUsageMode usageMode, LicenseInfo license, object instance)
		{
			if (LicensingTools.IsAppToolsLicensingMode)
				return true;

			return base.AllowShowDialog(usageMode, license, instance);
		}

		internal override void ShowDesignTimeLicenseDialog(Type type, LicenseInfo license, object instance)
		{
			LicenseDialog.ShowDialog(this.ShowAboutBox, type, license, null, instance);
		}

		internal override void ShowRunTimeLicenseDialog(
			Type type,
			LicenseInfo license,
			Assembly callingAssembly,
			object instance)
		{
			var result = LicenseDialog.ShowDialog(this.ShowAboutBox, type, license, callingAssembly, instance);
			if (result == System.Windows.Forms.DialogResult.Abort)
			{
				EndApplication(license.UsageMode, type, license);
			}
		}

		internal override void EndApplication(LicenseUsageMode usageMode, Type type, LicenseInfo license)
		{
			// At runtime, when IsLicenseCompiler is false, the process exits with code 0; if Exit
			// throws, or in any other case, the base handling applies.
			if (!LicenseProviderBase2<ActiveReportsProduct>.IsLicenseCompiler && usageMode == LicenseUsageMode.Runtime)
			{
				try
				{
					Environment.Exit(0);
				}
				catch (Exception)
				{
					base.EndApplication(usageMode, type, license);
				}
			}
			else
				base.EndApplication(usageMode, type, license);
		}

		internal override LicenseInfo GetRunTimeLicense(Type type)
		{
			if (LicensingTools.IsAppToolsLicensingMode)
				return GetDesignTimeLicense(type);
			return base.GetRunTimeLicense(type);
		}
	}

}
