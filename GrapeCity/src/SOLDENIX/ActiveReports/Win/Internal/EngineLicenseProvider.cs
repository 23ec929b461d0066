using System.ComponentModel;

namespace GrapeCity.ActiveReports.Win.Internal
{
	/// <summary>
	/// In app-tools licensing mode, errors and end-of-application handling are suppressed, and
	/// run-time requests are served from the design-time license.
	/// </summary>
	internal class EngineLicenseProvider : LicenseProviderBase
	{
		internal override void EndApplication(System.ComponentModel.LicenseUsageMode contextUsageMode, System.Type type, LicenseInfo context)
		{
			if (LicensingTools.IsAppToolsLicensingMode)
				return;

			base.EndApplication(contextUsageMode, type, context);
		}

		internal override void OnError(System.ComponentModel.LicenseUsageMode contextUsageMode, System.Type type)
		{
			if (LicensingTools.IsAppToolsLicensingMode)
				return;

			base.OnError(contextUsageMode, type);
		}

		internal override LicenseInfo GetRunTimeLicense(System.Type type)
		{
			if (LicensingTools.IsAppToolsLicensingMode)
				return GetDesignTimeLicense(type);

			return base.GetRunTimeLicense(type);
		}

		/// <summary>
		/// Checks whether the license includes the Engine feature.
		/// </summary>
		/// <param name="license">The license to check.</param>
		/// <returns>True, if the license contains the Engine feature.</returns>
		public static bool IsLicensed(License license)
		{
			return LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.Engine);
		}

		/// <summary>
		/// Checks whether the license includes the EnginePro feature.
		/// </summary>
		/// <param name="license">The license to check.</param>
		/// <returns>True, if the license contains the EnginePro feature.</returns>
		public static bool IsProLicensed(License license)
		{
			return LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.EnginePro);
		}

		/// <summary>
		/// Checks whether the user controls is running in an trial edition or not.
		/// </summary>
		/// <param name="license">The license to check.</param>
		/// <returns>True if there is no runtime license or it is a trial, false otherwise.</returns>
		public static bool IsTrial(License license)
		{
			// A missing or non-runtime license counts as a trial.
			RuntimeLicense arlicense = license as RuntimeLicense;
			return arlicense == null || arlicense.Info.IsTrial;
		}
	}
}
