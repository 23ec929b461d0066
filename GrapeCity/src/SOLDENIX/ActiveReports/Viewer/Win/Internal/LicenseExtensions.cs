/*
 * Returns true only when the license is a LicenseHandle whose info is not expired, exists and is
 * valid, and whose feature flags contain every bit of the requested feature. Anything else, null
 * included, gives false.
 */
using System.ComponentModel;
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal static class LicenseExtensions
	{
		public static bool IsLicensed(this License license, Features feature)
		{
			LicenseHandle handle = license as LicenseHandle;
			if (handle != null)
			{
				if (!handle.Info.Expired)
				{
					if (handle.Info.Exist && handle.Info.Valid)
					{
						return handle.Info.Features.HasFlag(feature);
					}
				}
			}
			return false;
		}
	}
}
