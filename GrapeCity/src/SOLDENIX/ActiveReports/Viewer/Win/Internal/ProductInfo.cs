using System;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    internal static class ProductInfo
    {
        public const string ProductName = "ActiveReports";
        public const string SalesEmail = "sales@vendor.example";
        public const string SupportEmail = "support@vendor.example";

        public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
        /// <summary>
        /// CompanyName is the part of the executing assembly's full name before the first dot.
        /// </summary>
        public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split( '.' )[0];
        public static string Copyright = GetCopyright();

        public const string SoftwareKeyPrefix = @"SOFTWARE\";
        public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

        /// <summary>
        /// Static fields initialize in textual order, so MajorVersion and CompanyName must stay
        /// above this line; moved below it, they would be null and 0 when the key is built.
        /// </summary>
        public static string ActiveReportsKey = CompanyName + "\\ActiveReports\\v" + MajorVersion;

        private static string GetCopyright()
        {
            var location = Assembly.GetExecutingAssembly().Location;
            return string.IsNullOrEmpty( location )
                ? null
                : FileVersionInfo.GetVersionInfo( location )?.LegalCopyright;
        }
    }
}
