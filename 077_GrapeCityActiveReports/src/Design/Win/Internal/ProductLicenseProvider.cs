using GrapeCity.Licenses;
using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Fixes the generic provider to ActiveReportsProduct so the feature providers derived from it
	/// share one store.
	/// </summary>
	internal abstract class ProductLicenseProvider : LicenseProviderBase<ActiveReportsProduct>
	{
	}
}
