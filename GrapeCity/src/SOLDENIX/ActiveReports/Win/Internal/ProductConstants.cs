/*
 * Product naming constants, plus values computed from the executing assembly when the class is
 * first used. Static field initialisers run in text order, so ActiveReportsKey is built after
 * MajorVersion and CompanyName are set.
 */
using System.Diagnostics;
using System.Reflection;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class ProductConstants
	{
		public const string ProductName = "ActiveReports";
		public const string SalesEmail = "sales@vendor.example";
		public const string SupportEmail = "support@vendor.example";
		public const string SoftwareKeyPrefix = "SOFTWARE\\";
		public const string Software64KeyPrefix = "SOFTWARE\\Wow6432Node\\";

		private static string GetCopyright()
		{
			string location = Assembly.GetExecutingAssembly().Location;
			// An assembly loaded without a file location has an empty Location, so no version info
			// can be read.
			if( string.IsNullOrEmpty( location ) )
				return null;

			return FileVersionInfo.GetVersionInfo( location )?.LegalCopyright;
		}

		/// <summary>
		/// IsAppToolsLicensingMode compares the entry assembly's major version against this.
		/// </summary>
		public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
		/// <summary>
		/// Takes the text before the first dot of the full name: "A.B, Version=..." gives "A".
		/// </summary>
		public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split( new char[1]
		{
			'.'
		} )[0];
		public static string Copyright = GetCopyright();
		/// <summary>
		/// For example, CompanyName "A" and MajorVersion 5 give "A\ActiveReports\v5".
		/// </summary>
		public static string ActiveReportsKey = CompanyName + "\\" + ProductName + "\\v" + MajorVersion;
	}
}
