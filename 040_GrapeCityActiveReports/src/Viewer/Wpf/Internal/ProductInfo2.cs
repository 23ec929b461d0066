#pragma warning disable 1591

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal static class ProductInfo2
	{
		public const string ProductName = "ActiveReports";
		public const string SalesEmail = "sales@vendor.example";
		public const string SupportEmail = "support@vendor.example";
		public const string SupportUrl = "support.vendor.example/account/support";

		public static int MajorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
		public static string CompanyName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];
		public static string Copyright = GetCopyright();


		public const string SoftwareKeyPrefix = "SOFTWARE\\";
		public const string Software64KeyPrefix = "SOFTWARE\\Wow6432Node\\";
		/// <summary>
		/// Static fields initialize in declaration order, so this key needs CompanyName and
		/// MajorVersion declared above it; version 20 yields a key ending in \ActiveReports\v20.
		/// </summary>
		public static string ActiveReportsKey = CompanyName + "\\ActiveReports\\v" + MajorVersion.ToString();

		private static string GetCopyright() {
			var filename = System.Reflection.Assembly.GetExecutingAssembly().Location;

			if (string.IsNullOrEmpty(filename))
				return null;

			return System.Diagnostics.FileVersionInfo.GetVersionInfo(filename)?.LegalCopyright;
		}
	}
}
#pragma warning restore 1591
