/*
 * Works like EngineLicense but requires the Export feature. Its static helpers hide
 * EngineLicense's helpers and test Export and ExportPro instead; any non-LicenseHandle license
 * counts as a trial.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal class ExportLicense : EngineLicense
	{
		internal override Features FeatureRequired
		{
			get
			{
				return Features.Export;
			}
		}

		public static bool IsLicensed(License license)
		{
			return license.IsLicensed(Features.Export);
		}

		public static bool IsProLicensed(License license)
		{
			return license.IsLicensed(Features.ExportPro);
		}

		public static bool IsTrial(License license)
		{
			LicenseHandle handle = license as LicenseHandle;
			return handle == null || handle.Info.IsTrial;
		}
	}
}
