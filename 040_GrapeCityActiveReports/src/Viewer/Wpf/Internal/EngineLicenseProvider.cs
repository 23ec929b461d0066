/*
 * Engine license provider: when the entry assembly is one of the product's own tools
 * (IsAppToolsLicensingMode), it skips ending the application and error throwing, and serves the
 * design-time license at run time; otherwise it defers to the base. Static helpers classify any
 * License by engine feature flags or by trial status.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal class EngineLicenseProvider : ProductLicenseProvider
	{
		internal override void EndApplication(System.ComponentModel.LicenseUsageMode actualUsageMode, Type componentType, LicenseInfo2 licenseInfo)
		{
			if (LicenseHelper.IsAppToolsLicensingMode)
			{
				return;
			}

			base.EndApplication(actualUsageMode, componentType, licenseInfo);
		}

		internal override void OnError(System.ComponentModel.LicenseUsageMode actualUsageMode, Type type)
		{
			if (LicenseHelper.IsAppToolsLicensingMode)
			{
				return;
			}

			base.OnError(actualUsageMode, type);
		}

		internal override LicenseInfo2 GetRunTimeLicense(Type componentType)
		{
			if (LicenseHelper.IsAppToolsLicensingMode)
			{
				return this.GetDesignTimeLicense(componentType);
			}

			return base.GetRunTimeLicense(componentType);
		}

		public static bool IsLicensed(System.ComponentModel.License license)
		{
			return LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.Engine);
		}

		public static bool IsProLicensed(System.ComponentModel.License license)
		{
			return LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.EnginePro);
		}

		public static bool IsTrial(System.ComponentModel.License license)
		{
			// Any license that is not a ProductLicense2, including null, counts as trial.
			return !(license is ProductLicense2 licenseInfo) || licenseInfo.Info.IsTrial;
		}
	}
}
