using System;
using System.Reflection;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ProductConstants
	{
		public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;

		public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split(new char[]
		{
			'.'
		})[0];

		public const string ProductName = "ActiveReports";

		public static string Copyright = GetCopyright();

		/// <summary>
		/// Must stay below CompanyName and MajorVersion, because static fields initialize in
		/// textual order. With A and 3 this gives "A\ActiveReports\v3".
		/// </summary>
		public static string ActiveReportsKey = string.Concat(new string[]
		{
			CompanyName,
			"\\ActiveReports\\v",
			MajorVersion.ToString()
		});

		public const string SalesEmail = "sales@vendor.example";

		public const string SupportEmail = "support@vendor.example";

		public const string SoftwareKeyPrefix = "SOFTWARE\\";

		public const string Software64KeyPrefix = "SOFTWARE\\Wow6432Node\\";

		private static string GetCopyright()
		{
			string location = Assembly.GetExecutingAssembly().Location;
			if (string.IsNullOrEmpty(location))
			{
				return null;
			}
			return System.Diagnostics.FileVersionInfo.GetVersionInfo(location)?.LegalCopyright;
		}
	}
}
