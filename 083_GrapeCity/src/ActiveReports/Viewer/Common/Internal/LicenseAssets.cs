/*
 * Holds fixed contact, web and icon asset names used by the license dialog texts, and finds an
 * embedded resource stream in the executing assembly by partial name match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

#nullable enable

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal static class LicenseAssets
	{
		public const string ActiveReportsSalesEmail = "sales@vendor.example";
		public const string ActiveReportsSupportEmail = "support@vendor.example";
		public const string About_WebURL = "https://vendor.example/reports";
		public const string ActiveReportsLicensingFAQUrl = "https://vendor.example/reports/licensing";
		public const string ActiveReportsLicensingDocsUrl = "https://vendor.example/reports/docs/licensing";
		public const string ActiveReportsOrderUrl = "https://vendor.example/reports/pricing";
		public const string ContactSalesUrl = "https://vendor.example/contact";
		public const string ActiveReportsAboutBackGroundImagePath = "ActiveReportsAboutBackGround.png";
		public const string ActiveReportsIconPath = "ActiveReports.ico";
		public const string LicenseIconPath = "SOLDENIX.ico";

		/// <summary>
		/// Returns the stream of the first manifest resource name that contains resourceName as a
		/// case-sensitive substring, so a short name can match a longer, namespaced resource name.
		/// If no name matches, Find returns null, which GetManifestResourceStream rejects with
		/// ArgumentNullException.
		/// </summary>
		public static Stream? GetResourceStream(string resourceName)
		{
			List<string> manifestResourceNames = new List<string>(Assembly.GetExecutingAssembly().GetManifestResourceNames());
			return Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestResourceNames.Find((string target) => {
				return target.Contains(resourceName);
			})!);
		}
	}
}
