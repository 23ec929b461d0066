/*
 * Engine-level license provider. When LicenseEnvironment.IsAppToolsLicensingMode is set, it skips
 * error and end-of-application handling, and the run-time lookup returns the design-time license
 * instead. Otherwise the base behavior applies. Static helpers test a License for the Engine or
 * EnginePro feature flags.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal class EngineLicense : ProductLicenseBase
	{
		internal override void EndApplication(LicenseUsageMode mode, Type type, LicenseInfo info)
		{
			if (LicenseEnvironment.IsAppToolsLicensingMode)
			{
				return;
			}
			base.EndApplication(mode, type, info);
		}

		internal override void OnError(LicenseUsageMode mode, Type type)
		{
			if (LicenseEnvironment.IsAppToolsLicensingMode)
			{
				return;
			}
			base.OnError(mode, type);
		}

		internal override LicenseInfo GetRunTimeLicense(Type type)
		{
			if (LicenseEnvironment.IsAppToolsLicensingMode)
			{
				return this.GetDesignTimeLicense(type);
			}
			return base.GetRunTimeLicense(type);
		}

		public static bool IsLicensed(License license)
		{
			return license.IsLicensed(GrapeCity.Licenses.Features.Engine);
		}

		public static bool IsProLicensed(License license)
		{
			return license.IsLicensed(GrapeCity.Licenses.Features.EnginePro);
		}

		/// <summary>
		/// Any license that is not a LicenseHandle, including null, counts as a trial.
		/// </summary>
		public static bool IsTrial(License license)
		{
			LicenseHandle handle = license as LicenseHandle;
			return handle == null || handle.Info.IsTrial;
		}
	}
}
