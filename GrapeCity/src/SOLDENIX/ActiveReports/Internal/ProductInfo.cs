using System.Reflection;
using System.Diagnostics;
using GrapeCity.Common;

namespace GrapeCity.ActiveReports.Internal
{
	internal
	static class ProductInfo
	{
		public
		const string ProductName = "ActiveReports";

		public
		const string SalesEmail = "sales@vendor.example";

		public
		const string SupportEmail = "support@vendor.example";

		public
		const string SoftwareKeyPrefix = @"SOFTWARE\";

		public
		const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

		public
		static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;

		public
		static string CompanyName =
			Assembly.GetExecutingAssembly().FullName.Split('.')[0];

		public
		static string Copyright = GetCopyright();

		/// <summary>
		/// Static fields initialize in textual order, so CompanyName and MajorVersion are already
		/// set here; version 17 gives "&lt;company&gt;\ActiveReports\v17".
		/// </summary>
		public
		static string ActiveReportsKey = CompanyName + @"\" + ProductName + "\\v" + MajorVersion;

		private
		static string GetCopyright()
		{
			var filePath = Assembly.GetExecutingAssembly().Location;
			if (string.IsNullOrEmpty(filePath))
			{
				return null;
			}

			return FileVersionInfo.GetVersionInfo(filePath)?.LegalCopyright;
		}
	}
}
