using System;
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Internal
{
	internal class ProductLicenseBase : ProductLicenseProvider
	{
		/// <summary>
		/// Skipping the base call keeps AppTools mode from writing to the shared folder.
		/// </summary>
		internal override void EndApplication(LicenseUsageMode usageMode, Type type, LicenseInfo2 info)
		{
			// In AppTools mode, do not write into GrapeCity folder.
			if (AppToolsLicensing.IsAppToolsLicensingMode)
				return;
			base.EndApplication(usageMode, type, info);
		}

		internal override void OnError(LicenseUsageMode usageMode, Type type)
		{
			// In AppTools mode, do not throw exception when no license found.
			if (AppToolsLicensing.IsAppToolsLicensingMode)
				return;
			base.OnError(usageMode, type);
		}

		/// <summary>
		/// In AppTools mode, run-time checks are satisfied by the design-time license.
		/// </summary>
		internal override LicenseInfo2 GetRunTimeLicense(Type type)
		{
			// Replace Runtime license with Designtime license in AppTools mode.
			if (AppToolsLicensing.IsAppToolsLicensingMode)
				return GetDesignTimeLicense(type);
			return base.GetRunTimeLicense(type);
		}

		public static bool IsLicensed(License license)
		{
			return license.IsLicensed(Features3.Engine);
		}

		public static bool IsProLicensed(License license)
		{
			return license.IsLicensed(Features3.EnginePro);
		}

		/// <summary>
		/// Anything other than a FeatureLicense, including null, counts as a trial.
		/// </summary>
		public static bool IsTrial(License license)
		{
			var lic = license as FeatureLicense;
			return lic == null || lic.Info.IsTrial;
		}
	}
}
