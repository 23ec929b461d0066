/*
 * Engine license provider that uses the base behaviour unless the entry assembly is one of the
 * recognised viewer or designer tools. In that case it does not end the application, raises no
 * error, and uses the design-time license at runtime. Static helpers test a License for engine
 * features.
 */
using System;
using System.ComponentModel;
using GARRITO;

namespace GrapeCity.Licenses
{
	internal class ActiveReportsEngineLicenseProvider : ActiveReportsLicenseProvider
	{
		internal override void EndApplication(LicenseUsageMode actualUsageMode, Type componentType, GcLicenseInfo licenseInfo)
		{
			if (Utils.IsAppToolsLicensingMode)
				return;

			base.EndApplication(actualUsageMode, componentType, licenseInfo);
		}

		internal override void OnError(LicenseUsageMode actualUsageMode, Type type)
		{
			if (Utils.IsAppToolsLicensingMode)
				return;

			base.OnError(actualUsageMode, type);
		}

		internal override GcLicenseInfo GetRunTimeLicense(Type componentType)
		{
			if (Utils.IsAppToolsLicensingMode)
				return GetDesignTimeLicense(componentType);
			return base.GetRunTimeLicense(componentType);
		}

		public static bool IsLicensed(License license)
		{
			return license.IsLicensed(Features.Engine);
		}

		public static bool IsProLicensed(License license)
		{
			return license.IsLicensed(Features.EnginePro);
		}

		public static bool IsTrial(License license)
		{
			// A null license, or one that is not a GcLicense, counts as trial.
			var gcLicense = license as GcLicense;
			return gcLicense == null || gcLicense.Info.IsTrial;
		}
	}
}
