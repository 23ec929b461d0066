/*
 * Fixes the generic provider to ProductIdentity, so all its subclasses share one licence cache and
 * one dialog launcher field.
 */
namespace GrapeCity.ActiveReports.Internal
{
    internal abstract class ProductLicenseBase : LicenseProviderBase<ProductIdentity>
    {
    }
}
