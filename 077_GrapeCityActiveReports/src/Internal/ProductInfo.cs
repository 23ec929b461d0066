/*
 * Holds product, version and registry-key constants; the static fields are computed once from the
 * executing assembly when the class is first used. CompanyName is the text before the first '.' in
 * that assembly's full name. ActiveReportsKey joins CompanyName, ProductName and 'v' with the
 * major version, so major version 15 ends the key in 'v15'.
 */
using System;
using System.Reflection;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class ProductInfo
    {
        public const string ProductName = "ActiveReports";


        public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
        public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];

        public const string SalesEmail = "sales@company.example";
        public const string SupportEmail = "support@company.example";
        public const string SoftwareKeyPrefix = @"SOFTWARE\";
        public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";
        public static string Copyright = GetCopyright();
        public static string ActiveReportsKey = $"{CompanyName}\\ActiveReports\\v{MajorVersion.ToString()}";

        private static string GetCopyright()
        {
            var fileName = Assembly.GetExecutingAssembly().Location;
            return string.IsNullOrEmpty(fileName) ? null : FileVersionInfo.GetVersionInfo(fileName)?.LegalCopyright;
        }

    }
}
