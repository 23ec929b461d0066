/*
 * Names of embedded images, icons and product links, plus a lookup that opens an embedded resource
 * by partial name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class ProductResources
	{
		public const string ActiveReportsSalesEmail = "sales@vendor.example";

		public const string ActiveReportsSupportEmail = "support@vendor.example";

		public const string About_WebURL = "https://developer.vendor.example/reports";

		public const string ActiveReportsActivationUrl = "https://developer.vendor.example/reports";

		public const string ActiveReportsFAQUrl = "https://developer.vendor.example/reports";

		public const string ActiveReportsOrderUrl = "https://developer.vendor.example/reports/pricing";

		public const string ActiveReportsShopUrl = "https://developer.vendor.example/pricing#reports";

		public const string ActiveReportsAboutBackGroundImagePath = "ActiveReportsAboutBackGround.png";

		public const string ActiveReportsIconPath = "ActiveReports.ico";

		public const string LicenseIconPath = "SOLDENIX.ico";

		/// <summary>
		/// Returns the stream of the first manifest resource whose name contains resourceName,
		/// matched case-sensitively as a substring, so an earlier, longer name holding the same
		/// text wins. When nothing matches, Find yields null and GetManifestResourceStream throws
		/// ArgumentNullException.
		/// </summary>
		public static Stream GetResourceStream( string resourceName )
		{
			List<string> list = new List<string>( Assembly.GetExecutingAssembly().GetManifestResourceNames() );
			return Assembly.GetExecutingAssembly().GetManifestResourceStream( list.Find( ( name ) =>
			{
				return name.Contains( resourceName );
			} ) );
		}
	}
}
