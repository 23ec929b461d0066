namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    using System.Reflection;

    internal static class ProductInfo2
	{
		public const string ProductName = "ActiveReports";
		public const string SalesEmail = "sales@vendor.example";
		public const string SupportEmail = "support@vendor.example";
		public const string SoftwareKeyPrefix = @"SOFTWARE\";
		public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

		/// <summary>
		/// Returns null instead of calling FileVersionInfo when the assembly has no file location.
		/// </summary>
		private static string GetCopyright()
		{
			var executingAssemblyLocation = Assembly.GetExecutingAssembly().Location;
			if (string.IsNullOrEmpty(executingAssemblyLocation))
			{
				return null;
			}

			return System.Diagnostics.FileVersionInfo.GetVersionInfo(executingAssemblyLocation)?.LegalCopyright;
		}
		/// <summary>
		/// Static initializers run in the order they are written, so MajorVersion and CompanyName
		/// are set before ActiveReportsKey uses them. Moving them below it would give 0 and an
		/// empty string there.
		/// </summary>
		public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
        public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];

		public static string Copyright = GetCopyright();
		/// <summary>
		/// With CompanyName "A" and MajorVersion 17, the key is "A", then the fixed middle segment,
		/// then "v17", joined by backslashes.
		/// </summary>
		public static string ActiveReportsKey = CompanyName + @"\ActiveReports\v" + MajorVersion.ToString();
	}

	internal static class ProductDetails2
	{
		public const string ProductName = "ActiveReports";
		public const string SalesEmail = "sales@vendor.example";
		public const string SupportEmail = "support@vendor.example";
		public const string SoftwareKeyPrefix = @"SOFTWARE\";
		public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

		private static string GetCopyright()
		{
			var executingAssemblyLocation = Assembly.GetExecutingAssembly().Location;
			if (string.IsNullOrEmpty(executingAssemblyLocation))
			{
				return null;
			}

			return System.Diagnostics.FileVersionInfo.GetVersionInfo(executingAssemblyLocation)?.LegalCopyright;
		}
		public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
        public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];

		public static string Copyright = GetCopyright();
		public static string ActiveReportsKey = CompanyName + @"\ActiveReports\v" + MajorVersion.ToString();
	}

	internal static class AboutResources
	{
		public const string ActiveReportsSalesEmail = "sales@vendor.example";
		public const string ActiveReportsSupportEmail = "support@vendor.example";

		public const string About_WebURL = "https://vendor.example/activereportsnet";
		public const string ActiveReportsActivationUrl = "https://vendor.example/activereportsnet";
		public const string ActiveReportsFAQUrl = "https://vendor.example/activereportsnet";
		public const string ActiveReportsOrderUrl = "https://vendor.example/activereportsnet/pricing";
		public const string ActiveReportsShopUrl = "https://vendor.example/pricing#activereports";

		public const string ActiveReportsAboutBackGroundImagePath = "ActiveReportsAboutBackGround.png";
		public const string ActiveReportsIconPath = "ActiveReports.ico";
		public const string LicenseIconPath = "SOLDENIX.ico";

		/// <summary>
		/// Returns the first manifest resource name, in list order, that contains resourceName. If
		/// none matches, Find returns null and GetManifestResourceStream throws
		/// ArgumentNullException.
		/// </summary>
		public static global::System.IO.Stream GetResourceStream(string resourceName)
		{
			var names = new global::System.Collections.Generic.List<string>(
				global::System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames());
			return global::System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(
				names.Find(delegate (string name) { return name.Contains(resourceName); }));
		}
	}
}
