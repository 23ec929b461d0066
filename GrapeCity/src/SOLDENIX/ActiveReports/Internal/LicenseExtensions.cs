/*
 * Grants features only to a FeatureLicense whose info is unexpired, present and valid, and whose
 * feature flags include every requested flag.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class LicenseExtensions
	{
		public static bool IsLicensed(this License license, Features3 features)
		{
			if (license is FeatureLicense impl)
				return !impl.Info.Expired && impl.Info.Exist && impl.Info.Valid && impl.Info.Features.HasFlag(features);
			return false;
		}
	}
}
