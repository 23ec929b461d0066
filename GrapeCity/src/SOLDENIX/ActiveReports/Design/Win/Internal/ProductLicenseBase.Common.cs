/*
 * Binds the generic license provider base to this product's identity type.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class ProductLicenseBase : LicenseProviderBase<ActiveReportsProductInfo>
    {
    }
}
