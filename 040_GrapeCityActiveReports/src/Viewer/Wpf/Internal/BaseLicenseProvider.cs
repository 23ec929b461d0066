/*
 * ProductLicenseProvider fixes the product list used for license lookups, and LicenseExtensions
 * tests one license for a single feature flag.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal abstract class ProductLicenseProvider : LicenseProviderBase<ProductBase>
	{
		protected override LicensedProduct[] Products => new LicensedProduct[]
		{
			new ProfessionalProduct(),
			new StandardProduct()
		};
	}

	internal static class LicenseExtensions
	{
		public static bool IsLicensed(this System.ComponentModel.License license, GrapeCity.Licenses.Features feature)
		{
			if (license is ProductLicense2 candidate)
			{
				// Passes only for a ProductLicense2 whose Info exists, is valid and unexpired, and
				// whose Features include every bit of the requested flag; other License types,
				// null, or a null Info give false.
				return candidate.Info is {
					Expired: false,
					Exist: true,
					Valid: true
				} && candidate.Info.Features.HasFlag(feature);
			}

			return false;
		}
	}
}
