/*
 * Tests a license for a feature: true only when it is a ProductLicenseWrapper whose info is
 * unexpired, exists, is valid, and has every bit of Feature set in Features; anything else,
 * including null, gives false.
 */
using System.ComponentModel;
using GrapeCity.Licenses;
using Features1 = GrapeCity.Licenses.Features;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class LicenseExtensions
    {
        public static bool IsLicensed(this License License, Features1 Feature)
        {
            ProductLicenseWrapper RuntimeLib = License as ProductLicenseWrapper;
            if (RuntimeLib != null)
            {
                if (!RuntimeLib.Info.Expired)
                {
                    if (RuntimeLib.Info.Exist && RuntimeLib.Info.Valid)
                    {
                        return RuntimeLib.Info.Features.HasFlag(Feature);
                    }
                }
            }
            return false;
        }
    }
}
