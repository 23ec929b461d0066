/*
 * Wraps a LicenseInfo as a component-model License, exposing its text as the license key.
 */
using System.ComponentModel;
namespace GrapeCity.ActiveReports.Win.Internal;

internal class InfoLicense : License
{
    public override string LicenseKey => Info.LicenseText;

    public LicenseInfo Info { get; }

    public InfoLicense(LicenseInfo info)
    {
        Info = info;
    }

    /// <summary>
    /// Nothing is held that needs releasing.
    /// </summary>
    public override void Dispose()
    {
    }
}
