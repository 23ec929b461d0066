/*
 * Reports whether a licence grants a feature. Only a LicenseInstance whose info exists, is valid
 * and is not expired can pass, and then its feature flags decide; anything else yields false.
 */
namespace GrapeCity.ActiveReports.Internal
{
    internal static class LicenseExtensions
    {
        public static bool IsLicensed(this System.ComponentModel.License license, GrapeCity.Licenses.Features feature)
        {
            if (license is LicenseInstance runtimeLicense)
            {
                var info = runtimeLicense.Info;
                if (!info.Expired
                    && info.Exist
                    && info.Valid)
                {
                    // HasFlag needs every bit of feature, so a combined value passes only if all
                    // its parts are granted.
                    return info.Features.HasFlag(feature);
                }
            }
            return false;
        }
    }
}
