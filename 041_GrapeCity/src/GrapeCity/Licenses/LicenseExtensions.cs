/*
 * A feature counts only for a GcLicense that exists, is valid and is not expired, and whose
 * Features include every flag in feature.
 */
using System.ComponentModel;

namespace GrapeCity.Licenses
{
	internal static class LicenseExtensions
	{
		public static bool IsLicensed(this License license, Features feature)
		{
			var gcLicense = license as GcLicense;
			return gcLicense != null
				&& !gcLicense.Info.Expired
				&& gcLicense.Info.Exist
				&& gcLicense.Info.Valid
				&& gcLicense.Info.Features.HasFlag(feature);
		}
	}
}
