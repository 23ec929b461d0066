/*
 * Export licensing, inheriting the engine's mode handling but requiring the Export feature. Its
 * static helpers hide the engine ones, so the compile-time class name at the call decides which
 * feature is checked.
 */
using System.ComponentModel;
using GrapeCity.Licenses;
namespace GrapeCity.ActiveReports.Win.Internal;

internal class ExportLicense : EngineLicense
{
    internal override Features FeatureRequired => Features.Export;

    /// <summary>
    /// This is chosen only when called as ExportLicense.IsLicensed, since static members do not
    /// dispatch virtually.
    /// </summary>
    public static new bool IsLicensed(License license)
    {
        return license.IsLicensed(Features.Export);
    }

    public static new bool IsProLicensed(License license)
    {
        return license.IsLicensed(Features.ExportPro);
    }

    public static new bool IsTrial(License license)
    {
        InfoLicense obj = license as InfoLicense;
        return obj == null || obj.Info.IsTrial;
    }
}
