/*
 * Product identity values. Constants give the name, contact addresses and registry key prefixes.
 * Static fields are filled from the executing assembly at type initialisation.
 */
using System.Diagnostics;
using System.Reflection;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class ProductIdentifiers
    {
        public const string ProductName = "ActiveReports";
        public const string SalesEmail = "sales@vendor.example";
        public const string SupportEmail = "support@vendor.example";
        public const string SoftwareKeyPrefix = @"SOFTWARE\";
        public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

        public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
        /// <summary>
        /// Keeps only the first dot-separated segment of the assembly's full name, so A.B,
        /// Version=… gives A.
        /// </summary>
        public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
        public static string Copyright = GetCopyright();
        /// <summary>
        /// Relies on the textual order of the static initialisers: CompanyName and MajorVersion are
        /// already set here, giving for example A\ActiveReports\v5.
        /// </summary>
        public static string ActiveReportsKey = CompanyName + @"\ActiveReports\v" + MajorVersion;


        /// <summary>
        /// An assembly without a file location, such as one loaded from bytes, yields null instead
        /// of reading file version data.
        /// </summary>
        private static string GetCopyright()
        {
            string location = Assembly.GetExecutingAssembly().Location;
            if (string.IsNullOrEmpty(location))
                return null;
            return FileVersionInfo.GetVersionInfo(location)?.LegalCopyright;
        }
    }
}
