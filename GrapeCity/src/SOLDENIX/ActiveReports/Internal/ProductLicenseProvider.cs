/*
 * Binds the generic license provider base to the ActiveReports product description.
 */
using GrapeCity.Licenses;

namespace GrapeCity.ActiveReports.Internal
{
	internal abstract class ProductLicenseProvider : LicenseProviderBase<ActiveReportsProduct>
	{
	}
}
