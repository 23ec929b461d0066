/*
 * Describes a product a license can be checked against, and decides by version whether a license
 * applies.
 */
using System;
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal abstract class LicensedProduct
    {
        public abstract string ProductName { get; }
        public abstract string Code { get; }
        public abstract Guid Guid { get; }
        public abstract Version Version { get; }
        public virtual bool Accepts(ProductLicense license)
        {
            // A license version that maps to zero applies to every version; otherwise the mapped
            // numbers must be equal.
            if (LicenseCrypto.VersionToNumber(license.Version) == 0ul ||
                LicenseCrypto.VersionToNumber(license.Version) == LicenseCrypto.VersionToNumber(Version))
            {
                return true;
            }
            return false;
        }
    }
}
