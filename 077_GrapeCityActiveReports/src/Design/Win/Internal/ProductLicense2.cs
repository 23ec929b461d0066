using System.ComponentModel;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ProductLicense2 : License
	{
		public LicenseInfo2 Info { get; }

		public override string LicenseKey => Info.LicenseText;

		public ProductLicense2(LicenseInfo2 a)
		{
			Info = a;
		}

		/// <summary>
		/// Holds no resources, so there is nothing to release.
		/// </summary>
		public override void Dispose()
		{
		}
	}
}
