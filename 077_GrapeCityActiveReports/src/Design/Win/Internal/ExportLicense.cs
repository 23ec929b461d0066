using System.ComponentModel;
using GrapeCity.Licenses;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ExportLicense : EngineLicense
	{
		/// <summary>
		/// A paid, non-professional license without the Export flag now gets the prompt.
		/// </summary>
		internal override Features FeatureRequired => Features.Export;

		public static new bool IsLicensed(License a)
		{
			return LicenseExtensions.IsLicensed(a, Features.Export);
		}

		public static new bool IsProLicensed(License a)
		{
			return LicenseExtensions.IsLicensed(a, Features.ExportPro);
		}

		public static new bool IsTrial(License a)
		{
			return !(a is ProductLicense2 license) || license.Info.IsTrial;
		}
	}
}
