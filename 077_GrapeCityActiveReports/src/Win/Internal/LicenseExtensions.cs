/*
 * Feature test used by the license helpers.
 */
using System.ComponentModel;
using GrapeCity.Licenses;
namespace GrapeCity.ActiveReports.Win.Internal;

internal static class LicenseExtensions
{
    public static bool IsLicensed(this License license, Features feature)
    {
        InfoLicense obj = license as InfoLicense;
        // Every condition must hold before the feature flags are consulted.
        if (obj != null && obj.Info.Exist && obj.Info.Valid && !obj.Info.Expired)
        {
            // HasFlag needs all bits of the requested feature, so a combined value passes only
            // when each part is present.
            return obj.Info.Features.HasFlag(feature);
        }

        return false;
    }
}
