/*
 * Builds a registry key from the assembly's company prefix and major version.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
    using System;
    using System.Reflection;

    internal static class RegistryKeys
    {
        public const string SoftwareKeyPrefix = @"SOFTWARE\";
        public static string MajorVersion = typeof(RegistryKeys).Assembly.GetName().Version.Major.ToString();
        public static string CompanyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
        /// <summary>
        /// Static initializers run in textual order, so both fields above are already set.
        /// </summary>
        public static string ActiveReportsKey = CompanyName + @"\ActiveReports\v" + MajorVersion;
    }
}
