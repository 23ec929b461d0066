using System;
using System.Diagnostics;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Product, contact and registry details. The non-const fields are computed once when the class
    /// is first used.
    /// </summary>
    internal static class ProductInfo
    {

        /// <summary>ActiveReports</summary>
        public const string ProductName = "ActiveReports";

        public static int MajorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;

        /// <summary>
        /// Takes the text before the first dot of the running assembly's full name, so for a name
        /// such as "X.ActiveReports.Design.Win, ..." this gives "X".
        /// </summary>
        public static string CompanyName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];

        /// <summary>Copy Right info</summary>
        public static string Copyright = GetCopyright();

        /// <summary>
        /// Email of the sales dept to place order on AR
        /// </summary>
        public const string SalesEmail = "sales@reports-vendor.example";

        /// <summary>
        /// Email for general customer support for AR
        /// </summary>
        public const string SupportEmail = "support@reports-vendor.example";

        /// <summary>
        /// Url for getting support for ActiveReports
        /// </summary>
        public const string SupportUrl = @"developer.reports-vendor.example/my-account/my-support";

        /// <summary>
        /// Prefix for registry path of 32-bit Software
        /// </summary>
        public const string SoftwareKeyPrefix = @"SOFTWARE\";

        /// <summary>
        /// Prefix for registry path of 64-bit Software
        /// </summary>
        public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

        /// <summary>
        /// Reads the file version resource of the running assembly. Returns null when the assembly
        /// has no file location, such as one loaded from bytes or bundled into a single file.
        /// </summary>
        private static string GetCopyright()
        {
            var location = Assembly.GetExecutingAssembly().Location;
            if (string.IsNullOrEmpty(location)) return null;
            var info = FileVersionInfo.GetVersionInfo(location);
            return info?.LegalCopyright;
        }

        /// <summary>
        /// Registry subpath under one of the Software prefixes; with major version 20 this ends in
        /// "\ActiveReports\v20". It is declared after CompanyName and MajorVersion, and static
        /// fields start in text order, so both are already set when this runs.
        /// </summary>
        public static string ActiveReportsKey = $@"{CompanyName}\ActiveReports\v{MajorVersion}";
    }
}
