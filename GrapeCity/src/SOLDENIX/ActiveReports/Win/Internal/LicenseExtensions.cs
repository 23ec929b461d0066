/*
 * A license counts only if it is an unexpired, existing, valid runtime license that carries the
 * feature flag; null or any other license yields false.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class LicenseExtensions
	{
		public static bool IsLicensed(this License license, Features feature)
		{
			var arlicense = license as RuntimeLicense;
			if (arlicense != null && !arlicense.Info.Expired && arlicense.Info.Exist && arlicense.Info.Valid)
				return arlicense.Info.Features.HasFlag(feature);
			return false;
		}
	}
}
