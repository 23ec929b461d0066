using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal class LicenseEnvironment
    {
        /// <summary>
        /// True only when all three hold: the entry assembly's public key token matches the fixed
        /// token case-insensitively, its major version equals ProductInfo.MajorVersion, and its
        /// simple name is one of the four listed names; a null entry assembly gives false.
        /// </summary>
        public static bool IsAppToolsLicensingMode
        {
            get
            {
                var entry = Assembly.GetEntryAssembly();
                if (entry != null)
                {
                    var token = PublicKeyHelper.GetPublicKeyToken(entry);
                    var name = entry.GetName();

                    var entryName = name.Name;
                    // Case-insensitive, invariant-culture membership test; an empty array yields
                    // false.
                    bool AnyOf(string[] strings, string target)
                    {
                        foreach (var s in strings)
                        {
                            if (s.Equals(target, StringComparison.InvariantCultureIgnoreCase))
                                return true;
                        }
                        return false;
                    }

                    // The version test ties the tool to this library's own build, so a tool with
                    // version 17.x matches only when this assembly's major version is also 17.
                    return "cc4967777c49a3ff".Equals(token, StringComparison.InvariantCultureIgnoreCase) && name.Version.Major == ProductInfo.MajorVersion && (AnyOf(new[]
                    {
                        "ActiveReports.Viewer", "ActiveReports.DesignerClassic", "ActiveReports.WpfViewer",
                        "ActiveReports.Designer"
                    }, entryName));
                }
                return false;
            }
        }

        public static bool RunActivateTool()
        {
            // The path is CommonApplicationData\GrapeCity\gclm\gclm.exe; when the file is absent
            // nothing is started and false is returned, while errors from Process.Start propagate
            // to the caller.
            var target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GrapeCity", "gclm", "gclm.exe");
            if(!File.Exists(target))
                return false;
            Process.Start(target);
            return true;
        }

        internal static string GetMachineName()
        {
            // Empty string means "unknown"; ShouldShowDialog skips its machine-name comparison
            // when it gets this value.
            string machine = "";
            try
            {
                machine = Environment.MachineName;
            }
            catch
            {
                // If the user doesn't have sufficient permissions to read
                // HKEY_LOCAL_MACHINE, MachineName throws an InvalidOperationException.
            }

            return machine;
        }
    }
    internal static class ProductInfo
    {
        public const string ProductName = "ActiveReports";
        public const string SalesEmail = "sales@vendor.example";
        public const string SupportEmail = "support@vendor.example";
        public const string SoftwareKeyPrefix = @"SOFTWARE\";
        public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

        // ReSharper disable once UnusedMethodReturnValue.Local
        private static string GetCopyright()
        {
            var fileName = Assembly.GetExecutingAssembly().Location;
            if (string.IsNullOrEmpty(fileName))
                return null;
            var versionInfo = FileVersionInfo.GetVersionInfo(fileName);
            return versionInfo?.LegalCopyright;
        }

        /// <summary>
        /// Static initializers run in textual order, so MajorVersion and CompanyName must stay
        /// above ActiveReportsKey or the key would be built from 0 and null.
        /// </summary>
        public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
        /// <summary>
        /// Takes the text before the first dot of the assembly's full name, e.g. "Acme.Reports.Win,
        /// Version=..." gives "Acme".
        /// </summary>
        public static string CompanyName =
            Assembly.GetExecutingAssembly().FullName.Split('.')[0];
        public static string Copyright = GetCopyright();
        /// <summary>
        /// With CompanyName "Acme" and MajorVersion 17 this becomes Acme\ActiveReports\v17.
        /// </summary>
        public static string ActiveReportsKey = $@"{CompanyName}\ActiveReports\v{MajorVersion}";
    }

    /// <summary>
    /// Its values are computed in the same way and in the same initialization order as ProductInfo.
    /// </summary>
    internal static class LegacyProductInfo
    {
        public const string ProductName = "ActiveReports";
        public const string SalesEmail = "sales@vendor.example";
        public const string SupportEmail = "support@vendor.example";
        public const string SoftwareKeyPrefix = @"SOFTWARE\";
        public const string Software64KeyPrefix = @"SOFTWARE\Wow6432Node\";

        // ReSharper disable once UnusedMethodReturnValue.Local
        private static string GetCopyright()
        {
            var fileName = Assembly.GetExecutingAssembly().Location;
            if (string.IsNullOrEmpty(fileName))
                return null;
            var versionInfo = FileVersionInfo.GetVersionInfo(fileName);
            return versionInfo?.LegalCopyright;
        }
        
        public static int MajorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
        public static string CompanyName =
            Assembly.GetExecutingAssembly().FullName.Split('.')[0];
        public static string Copyright = GetCopyright();
        public static string ActiveReportsKey = $@"{CompanyName}\ActiveReports\v{MajorVersion}";
    }

    internal static class LicenseAssets
    {
        #region constant values

        /// <summary>
        /// Email Address to sales services
        /// </summary>
        public const string ActiveReportsSalesEmail = "sales@vendor.example";

        /// <summary>
        /// Email Address to support services
        /// </summary>
        public const string ActiveReportsSupportEmail = "support@vendor.example";

        /// <summary>
        /// URL to documents
        /// </summary>
        public const string About_WebURL = "https://developer.vendor.example/reports";

        /// <summary>
        /// URL of the activation guide
        /// </summary>
        public const string ActiveReportsActivationUrl = "https://developer.vendor.example/reports";

        /// <summary>
        /// URL of the FAQ
        /// </summary>
        public const string ActiveReportsFAQUrl = "https://developer.vendor.example/reports";

        /// <summary>
        /// navigate URL for shop 
        /// </summary>
        public const string ActiveReportsOrderUrl = "https://developer.vendor.example/reports/pricing";

        /// <summary>
        /// URL of the shop
        /// </summary>
        public const string ActiveReportsShopUrl = "https://developer.vendor.example/pricing#reports";

        /// <summary>
        /// Image URL path
        /// </summary>
        public const string ActiveReportsAboutBackGroundImagePath = "ActiveReportsAboutBackGround.png";

        /// <summary>
        /// Icon path
        /// </summary>
        public const string ActiveReportsIconPath = "ActiveReports.ico";

        public const string LicenseIconPath = "SOLDENIX.ico";
        #endregion

        #region method

        /// <summary>
        /// Returns the stream of the first manifest resource whose name contains fileName, so when
        /// several names contain it, the order of the manifest names decides which one is used.
        /// </summary>
        public static System.IO.Stream GetResourceStream(string fileName)
        {
            string searchName = fileName;
            var resourceNames = new System.Collections.Generic.List<string>(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames());
            return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(
                resourceNames.Find(x => x.Contains(searchName)));
        }
        #endregion
    }
}
