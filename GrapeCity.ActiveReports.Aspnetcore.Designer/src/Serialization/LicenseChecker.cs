/*
 * Decides whether a license allowing the web designer is present and usable. The first
 * CheckLicense call triggers one thread-safe lookup of runtime licenses for the perpetual and
 * subscription product descriptors. The best-ranked license is cached for the life of the process,
 * so every later call reads the same result. The cached license's activation state and feature
 * list are then mapped to a LicenseState.
 */
namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	using System;
	using System.Linq;

    using GARRITO;
    // This version's licence layer is the report library's built one (029's LicenseValidator, LicenseInfo,
    // LicensedProduct and LicenseHelper), the same that the viewer's License checks.
    using GrapeCity.ActiveReports.Web.Viewer.Internal;
    using ProductInfo = GrapeCity.ActiveReports.Web.Viewer.Internal.LicensedProduct;

    static class LicenseChecker
	{
		public enum LicenseState
		{
			Active = 0,
			Expired = 1,
			InAppropriate = 2,
			NoLicense = 3
		}

		public static LicenseState CheckLicense()
		{
			var license = _license.Value;
			// Null means the lookup found no license at all.
			if (license == null) return LicenseState.NoLicense;

			switch (license.State)
			{
				case ActivationState.None:
					return LicenseState.NoLicense;
				case ActivationState.Expired:
					return LicenseState.Expired;
			}

			// States other than None and Expired reach this feature test. The license counts as
			// Active only if it grants "all" or "web-designer".
			var features = license.Features;

			if (features.Contains("all") || features.Contains("web-designer"))
				return LicenseState.Active;

			return LicenseState.InAppropriate;
		}

		/// <summary>
		/// These are the rank parts summed by GetLicensePriority. Lower totals win because
		/// FindActiveLicense sorts ascending and takes the first.
		/// </summary>
		private const int LPN = 1;
		private const int LPET = 2;
		private const int LPT = 3;
		private const int LPEP = 4;
		private const int LPERR = 8;

		private static readonly ProductInfo[] Products = { new PerpetualProduct(), new SubscriptionProduct() };
		private static Lazy<LicenseInfo> _license = new Lazy<LicenseInfo>(FindActiveLicense, true);
		internal static LicenseInfo FindActiveLicense()
		{
			// On an empty list FirstOrDefault yields null, which CheckLicense reports as
			// NoLicense.
			return LicenseValidator.GetLicensesInRuntime(string.Empty, Products).Licenses.OrderBy(GetLicensePriority).FirstOrDefault() as LicenseInfo;
		}

		private static int GetLicensePriority(LicenseInfo lic)
		{
			var exportPro = lic.Features.Contains("export-pro");

			// None and Invalid states fall through to LPERR, the lowest rank.
			var isValid = !(lic?.State is ActivationState.None or ActivationState.Invalid);

			int expired = 0;
			if (isValid)
			{
				// Expiry adds LPEP, which puts every expired license below every valid one. For
				// example, an expired non-trial export-pro license scores 4 and loses to a valid
				// trial without export-pro at 3.
				expired = lic.State == ActivationState.Expired ? LPEP : 0;

				if (exportPro && lic.Trial == false)
					return expired;

				if (exportPro == false && lic.Trial == false)
					return LPN + expired;

				if (lic.Trial && exportPro)
					return LPET + expired;

				if (lic.Trial && exportPro == false)
					return LPT + expired;
			}

			return LPERR;
		}

		private class ProductBase : ProductInfo
		{
			/// <summary>
			/// Only the major part of the assembly version is kept. For version 17.2.5 this gives
			/// 17.0, and the product names read "ActiveReports 17".
			/// </summary>
			protected static readonly Version ProductVersion = new Version(typeof(PerpetualProduct).Assembly.GetName().Version.Major, 0);

			/// <summary>
			/// This runs before the first product object for Products is built, so VendorCode is
			/// set before any lookup uses these descriptors.
			/// </summary>
			static ProductBase()
			{
				LicenseHelper.VendorCode = "1F";
			}

			public override string Code => string.Empty;
			public override Guid Guid => Guid.Empty;
			public override string ProductName => string.Empty;
			public override Version Version => ProductVersion;
		}

		private class PerpetualProduct : ProductBase
		{
			private static readonly Guid ProductId = new Guid("43e54b05-ff61-4339-b52d-b0308373feb1");
			private static readonly string Name = $"ActiveReports {ProductVersion.Major}";

			public override string Code => LicenseCodes.EnPerpetual;
			public override Guid Guid => ProductId;
			public override string ProductName => Name;
		}

		private class SubscriptionProduct : ProductBase
		{
			private static readonly Guid ProductId = new Guid("47237e7a-c301-4986-bb7f-4d4b3fd9e7cd");
			private static readonly string Name = $"ActiveReports {ProductVersion.Major}";

			public override string Code => LicenseCodes.EnSubscription;
			public override Guid Guid => ProductId;
			public override string ProductName => Name;
		}

		internal static class LicenseCodes
		{
			public const string EnPerpetual = "ARP";
			public const string EnSubscription = "ARS";
			public const string JPPerpetual = "ARPJ";
			public const string CNPerpetual = "ARZ";
		}
	}
}
