/*
 * Holds fixed link targets, contact addresses and embedded resource file names, and finds this
 * assembly's embedded resources by partial name.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ProductResources
    {
        public const string About_WebURL = "https://www.vendor.example/reports";
        public const string ActiveReportsActivationUrl = "https://www.vendor.example/reports";
        public const string ActiveReportsFAQUrl = "https://www.vendor.example/reports";
        public const string ActiveReportsOrderUrl = "https://www.vendor.example/reports/pricing";
        public const string ActiveReportsShopUrl = "https://www.vendor.example/pricing#reports";
        public const string ActiveReportsSalesEmail = "sales@vendor.example";
        public const string ActiveReportsSupportEmail = "support@vendor.example";
        public const string ActiveReportsAboutBackGroundImagePath = "ActiveReportsAboutBackGround.png";
        public const string ActiveReportsIconPath = "ActiveReports.ico";
        public const string LicenseIconPath = "SOLDENIX.ico";

        /// <summary>
        /// Lists the manifest resource names and takes the first, in listed order, that contains
        /// resourceName anywhere, so a namespace-qualified name ending in the file name matches. If
        /// nothing matches, Find returns null and GetManifestResourceStream receives null, which it
        /// rejects with ArgumentNullException.
        /// </summary>
        public static Stream GetResourceStream(string resourceName)
        {
            var Resources =
                new List<string>(Assembly.GetExecutingAssembly().GetManifestResourceNames());
            return
                Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    Resources.Find
                    (
                        (b) => b.Contains(resourceName)
                    )
                );
        }
    }
}
