/*
 * Holds contact and web page constants, some of which fill placeholders in the license dialog
 * text, and embedded resource file names. It also opens an embedded resource by partial name.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
#nullable enable

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class LicenseAssets
    {
        public const string ActiveReportsSalesEmail = "activereports.sales@vendor.example";
        public const string ActiveReportsSupportEmail = "customerengagement@vendor.example";

        public const string About_WebURL = @"https://developer.vendor.example/activereportsnet";
        public const string ActiveReportsLicensingFAQUrl = "https://developer.vendor.example/activereportsnet/licensing";
        public const string ActiveReportsLicensingDocsUrl = "https://developer.vendor.example/activereportsnet/docs/developers/ar-how-licensing-activereports";
        public const string ActiveReportsOrderUrl = "https://developer.vendor.example/activereportsnet/pricing";
        public const string ContactSalesUrl = "https://developer.vendor.example/contact";

        public const string ActiveReportsAboutBackGroundImagePath = "ActiveReportsAboutBackGround.png";
        public const string ActiveReportsIconPath = "ActiveReports.ico";
        public const string LicenseIconPath = "SOLDENIX.ico";

        public static Stream? GetResourceStream(string resourceName)
        {
            var result = new List<string>(Assembly.GetExecutingAssembly().GetManifestResourceNames());

            // Manifest resource names usually carry a namespace prefix, so the match is an
            // ordinal, case-sensitive substring test, and the first name in manifest order wins;
            // for example "Foo.png" matches "My.Resources.Foo.png".
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(result.Find(target => target.Contains(resourceName)));
        }
    }
}
