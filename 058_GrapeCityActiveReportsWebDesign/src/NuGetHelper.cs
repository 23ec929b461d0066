/*
 * Finds the local NuGet package folder registered for this product's major version in the machine
 * registry.
 */
using GrapeCity.ActiveReports.Web.Design.Tools;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Web.Design
{
    public static class NuGetHelper
    {
        #region Public fields
        public static readonly string PackageSuffix;
        public static readonly string RepositoryKey;
        #endregion

        #region Ctor.
        static NuGetHelper()
        {
            // Resources are injected before the fields are set.
            EmbeddedResourceManager.InjectTo(typeof(Resources));
            PackageSuffix = string.Empty;
            // With a major version of 20 and the empty suffix, the key is "ActiveReports20".
            RepositoryKey = $"ActiveReports{AssemblyInfo.MajorVersion}{PackageSuffix}";
        }
        #endregion Ctor.

        #region Public methods

        public static bool IsNugetRegistryExists(out string pathToPackages)
        {
            try
            {
                // The WOW6432Node key wins when it exists, even if it lacks this value. Success
                // needs a non-blank path to an existing directory; any exception gives false with
                // a null path.
                using (RegistryKey storagesKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\NuGet\Repository") ?? Registry.LocalMachine.OpenSubKey(@"SOFTWARE\NuGet\Repository"))
                {
                    if (storagesKey != null)
                    {
                        pathToPackages = storagesKey.GetValue(RepositoryKey)?.ToString();
                        return !string.IsNullOrWhiteSpace(pathToPackages) && System.IO.Directory.Exists(pathToPackages);
                    }
                }

            }
            catch { }

            pathToPackages = null;
            return false;
        }
        #endregion
    }
}
