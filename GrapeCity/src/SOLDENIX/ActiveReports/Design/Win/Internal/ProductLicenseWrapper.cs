/*
 * Adapts a LicenseInfo to the ComponentModel License type: the key is the info's license text,
 * Dispose does nothing, and callers reach the info by casting back.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ProductLicenseWrapper : License
    {
        public ProductLicenseWrapper(LicenseInfo licenseInfo)
        {
            this.Info = licenseInfo;
        }

        public override string LicenseKey
        {
            get
            {
                return Info.LicenseText;
            }
        }

        public override void Dispose()
        {
        }

        public LicenseInfo Info
        {
            get;
        }
    }
}
