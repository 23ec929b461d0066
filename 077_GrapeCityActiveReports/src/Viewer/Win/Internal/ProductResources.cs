namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System;
	using System.Resources;
	using System.Reflection;
	using System.ComponentModel;
	using System.IO;

	/// <summary>
	/// Web/Email resources for licensing system
	/// </summary>
	internal static class ProductResources
	{
		/// <summary>
		/// ActiveReports Product Mail Address.
		/// </summary>
		public const string ActiveReportsSalesEmail = "sales@vendor.example";

		/// <summary>
		/// ActiveReports Product Support Mail Address.
		/// </summary>
		public const string ActiveReportsSupportEmail = "support@vendor.example";

		/// <summary>
		/// ActiveReports Product About WebURL
		/// </summary>
		public const string About_WebURL = "https://vendor.example/reports";
		/// <summary>
		/// ActiveReports Activation WebURL.
		/// </summary>
		public const string ActiveReportsActivationUrl = "https://vendor.example/reports";

		/// <summary>
		/// ActiveReports FAQ WebURL
		/// </summary>
		public const string ActiveReportsFAQUrl = "https://vendor.example/reports";

		/// <summary>
		/// ActiveReports Order WebURL
		/// </summary>
		public const string ActiveReportsOrderUrl = "https://vendor.example/reports/pricing";

		/// <summary>
		/// ActiveReports Shop WebURL
		/// </summary>
		public const string ActiveReportsShopUrl = "https://vendor.example/pricing#reports";

		/// <summary>
		/// ActiveReports About form background image file name.
		/// </summary>
		public const string ActiveReportsAboutBackGroundImagePath = "ActiveReportsAboutBackGround.png";

		/// <summary>
		/// ActiveReports Icon file name.
		/// </summary>
		public const string ActiveReportsIconPath = "ActiveReports.ico";

		/// <summary>
		/// License message icon file name.
		/// </summary>
		public const string LicenseIconPath = "SOLDENIX.ico";

		/// <summary>
		/// Return the stream of managed resource
		/// </summary>
		public static Stream GetResourceStream( string resourceName )
		{
			// Matches by substring against all manifest resource names and takes the first hit, so
			// a short name can pick the wrong resource.
			var resources = new System.Collections.Generic.List<string>( Assembly.GetExecutingAssembly().GetManifestResourceNames() );
			// When no name matches, Find returns null and GetManifestResourceStream throws
			// ArgumentNullException.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream( resources.Find( b => b.Contains( resourceName ) ) );
		}
	}
}
