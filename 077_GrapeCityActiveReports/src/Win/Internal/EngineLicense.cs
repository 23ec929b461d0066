/*
 * Engine licensing, with static helpers that read feature and trial state from a license object.
 * When LicensingMode2.IsAppToolsLicensingMode is set, the end-of-application and error hooks do
 * nothing. In that mode, a runtime license request is answered with the design-time license
 * instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.Licenses;
namespace GrapeCity.ActiveReports.Win.Internal;

internal class EngineLicense : ProductLicenseBase
{
    internal override void EndApplication(LicenseUsageMode mode, Type type, LicenseInfo info)
    {
        // In this mode the base end-of-application handling is skipped entirely.
        if (LicensingMode2.IsAppToolsLicensingMode)
        {
            return;
        }

        base.EndApplication(mode, type, info);
    }

    internal override void OnError(LicenseUsageMode mode, Type type)
    {
        if (LicensingMode2.IsAppToolsLicensingMode)
        {
            return;
        }

        base.OnError(mode, type);
    }

    internal override LicenseInfo GetRunTimeLicense(Type type)
    {
        // Runtime callers then receive the same result as a design-time lookup.
        if (LicensingMode2.IsAppToolsLicensingMode)
        {
            return GetDesignTimeLicense(type);
        }

        return base.GetRunTimeLicense(type);
    }

    /// <summary>
    /// Delegates to the extension method, so a license that is null, not an InfoLicense, missing,
    /// invalid or expired gives false.
    /// </summary>
    public static bool IsLicensed(License license)
    {
        return license.IsLicensed(Features.Engine);
    }

    public static bool IsProLicensed(License license)
    {
        return license.IsLicensed(Features.EnginePro);
    }

    public static bool IsTrial(License license)
    {
        // Anything that is not an InfoLicense, including null, counts as a trial.
        InfoLicense obj = license as InfoLicense;
        return obj == null || obj.Info.IsTrial;
    }
}
