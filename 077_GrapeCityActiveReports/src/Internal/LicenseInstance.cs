/*
 * Wraps a LicenseInfo as a framework License. The licence key is the stored licence text, and
 * Dispose has nothing to release.
 */
namespace GrapeCity.ActiveReports.Internal
{
    internal class LicenseInstance : System.ComponentModel.License
    {
        public override string LicenseKey => Info.LicenseText;
        public LicenseInfo Info { get; }

        public LicenseInstance(LicenseInfo info)
        {
            Info = info;
        }

        public override void Dispose()
        {
        }
    }
}
