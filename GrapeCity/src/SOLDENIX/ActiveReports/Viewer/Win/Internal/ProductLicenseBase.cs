/*
 * Fixes the base provider's product type to ActiveReportsProduct for derived license providers.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal abstract class ProductLicenseBase : LicenseProviderBase<ActiveReportsProduct>
	{
	}
}
