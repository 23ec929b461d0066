/*
 * Product descriptors handed to the license resolver: ProductBase sets a shared version, the
 * assembly's major number with minor 0, and the vendor code once in its static constructor.
 * StandardProduct and ProfessionalProduct supply distinct codes and GUIDs under the same display
 * name.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal class ProductBase : LicensedProduct
	{
		protected static readonly Version ProductVersion;

		static ProductBase()
		{
			ProductVersion = new Version(typeof(ProfessionalProduct).Assembly.GetName().Version.Major, 0);
			LicenseCrypto.VendorCode = "1F";
		}

		public override string Code => string.Empty;

		public override Guid Guid => Guid.Empty;

		public override string ProductName => string.Empty;

		public override Version Version => ProductBase.ProductVersion;
	}

	internal class StandardProduct : ProductBase
	{
		private static readonly Guid ProductId = new Guid("47237e7a-c301-4986-bb7f-4d4b3fd9e7cd");
		private static readonly string Name = string.Format("ActiveReports {0}", ProductBase.ProductVersion.Major);

		public override string Code => "ARS";

		public override Guid Guid => ProductId;

		public override string ProductName => Name;
	}

	internal class ProfessionalProduct : ProductBase
	{
		private static readonly Guid ProductId = new Guid("43e54b05-ff61-4339-b52d-b0308373feb1");
		private static readonly string Name = string.Format("ActiveReports {0}", ProductBase.ProductVersion.Major);

		public override string Code => "ARP";

		public override Guid Guid => ProductId;

		public override string ProductName => Name;
	}
}
