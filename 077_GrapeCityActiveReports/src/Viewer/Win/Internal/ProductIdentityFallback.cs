namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	using System;
	using System.Diagnostics;
	using System.Reflection;

	/// <summary>
	/// Core of licensing system
	/// </summary>
	internal static class ProductIdentityFallback
	{
		/// <summary>
		/// Product name
		/// </summary>
		public const string ProductName = "ActiveReports";

		/// <summary>
		/// Sales email address for licensing
		/// </summary>
		public const string SalesEmail = "sales@vendor.example";

		/// <summary>
		/// Support email address for licensing
		/// </summary>
		public const string SupportEmail = "support@vendor.example";

		/// <summary>
		/// Registery-key prefix of current user root
		/// </summary>
		public const string SoftwareKeyPrefix = @"SOFTWARE\";

		/// <summary>
		/// Registery-key prefix of local machine root
		/// </summary>
		public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

		/// <summary>
		/// The major version of library
		/// </summary>
		public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;

		/// <summary>
		/// The company name of library
		/// </summary>
		public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split( '.' )[0];

		/// <summary>
		/// The copyright of library
		/// </summary>
		public static string Copyright = GetCopyright();

		/// <summary>
		/// The registery key prefix of current product
		/// </summary>
		public static string ActiveReportsKey = CompanyName + @"\ActiveReports\v" + MajorVersion;

		/// <summary>
		/// Returns null when the assembly was not loaded from a file.
		/// </summary>
		private static string GetCopyright()
		{
			var path = Assembly.GetExecutingAssembly().Location;

			if ( string.IsNullOrEmpty( path ) )
				return null;

			return FileVersionInfo.GetVersionInfo( path )?.LegalCopyright;
		}
	 }
}
