/*
 * Ties the generic provider base to this product's license identity.
 */
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal abstract class LicenseProviderBase : LicenseProviderBase2<ActiveReportsProduct>
	{
		protected LicenseProviderBase()
		{ 
		}
	}
}
