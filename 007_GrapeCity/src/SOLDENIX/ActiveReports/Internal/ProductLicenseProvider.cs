using GrapeCity.Licenses;

namespace SOLDENIX.ActiveReports.Internal
{
	/// <summary>
	/// Binds the shared provider logic to ActiveReportsProduct.
	/// </summary>
	internal abstract class ProductLicenseProvider : LicenseProviderBase<ActiveReportsProduct>
	{
	}
}
