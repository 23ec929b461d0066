/*
 * Finds Visual Studio instances through the Setup Configuration API and checks whether a given
 * extension is installed in them. GetVsInstances maps each supported major version to an install
 * path, and the other methods build on that map. VsExtensionExists walks the per-user and
 * per-instance extension folders for that version and reads every manifest.json. For a manifest
 * that mentions the extension id, it compares the version found there against the product version.
 * Each call queries the instances again; nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.SetupWizard
{
    internal static class VSTools
    {
        /// <summary>
        /// The values equal Visual Studio major version numbers, so versions are cast to and from
        /// int when matching folders and instances.
        /// </summary>
        public enum VsVersion : int
        {
            VS2019 = 16,
            VS2022 = 17,
            VS2026 = 18
        }

        /// <summary>
        /// Verifies if there's any Visual Studio installation found.
        /// </summary>
        public static bool VsVersionExists(VsVersion vsVersion)
        {
            return GetVsInstances().ContainsKey(vsVersion);
        }

        /// <summary>
        /// Verifies if vsix exists and is greater or equal than targeted version
        /// (or any in case targeted version information is invalid).
        /// </summary>
        public static bool VsExtensionExists(VsVersion vsVersion, string vsixId, Version productVersion, out Version vsixVersion)
        {
            // Holds the last parsed manifest version even when the method returns false.
            vsixVersion = null;
            foreach (string dir in GetVsExtensionsDirectories(vsVersion))
            {
                foreach (string manifestSreach in Directory.GetFiles(dir, "manifest.json", SearchOption.AllDirectories))
                {
                    IEnumerable<string> lines = File.ReadLines(manifestSreach);
                    // The id only has to appear as a substring anywhere in the file.
                    if (lines.Any(line => line.Contains(vsixId)))
                    {
                        // Only the first line that contains the "version" key is used.
                        string jsonVersion = lines.FirstOrDefault(line => line.Trim().Contains("\"version\""));
                        vsixVersion = ParseVersion(jsonVersion);
                        // Manifests with a lower major version are skipped and the search
                        // continues. For product 17.2.0, a 16.x manifest is skipped, 17.1 returns
                        // false at once, and 18.0 returns true.
                        if(vsixVersion != null && vsixVersion.Major >= productVersion.Major)
                          return vsixVersion != null && vsixVersion >= productVersion;
                    }
                }
            }

            return false;
        }

        private static Version ParseVersion(string json)
        {
            try
            {
                // For the line `"version": "17.2.0",` the text between the key and the comma is
                // trimmed of spaces, colons and quotes to 17.2.0. A null line throws and is
                // caught, giving null, and an unparsable value leaves result null.
                var start = json.IndexOf("\"version\"") + "\"version\"".Length;
                var end = json.IndexOf(",", start);
                if (end == -1)
                {
                    end = json.Length;
                }
                var raw = json.Substring(start, end - start);
                raw = raw.Trim(' ', ':', '"');
                Version.TryParse(raw, out Version result);
                return result;
            }
            catch { }
            return null;
        }

        private static List<string> GetVsExtensionsDirectories(VsVersion vsVersion)
        {
            var instances = GetVsInstances();
            List<string> directories = new List<string>();
            if (instances.ContainsKey(vsVersion))
            {
                // Per-user folders are matched by major-version prefix, so version 17 matches any
                // folder name starting with "17".
                string userSpecifiedPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "VisualStudio");
                if (Directory.Exists(userSpecifiedPath))
                {
                    directories = directories.Concat(Directory.GetDirectories(userSpecifiedPath, ((int)vsVersion).ToString() + "*", SearchOption.TopDirectoryOnly)).ToList();
                }

                // Every subfolder of the instance's Common7\IDE\Extensions folder is added.
                string vsSpecifiedpath = Path.Combine(instances[vsVersion], "Common7", "IDE", "Extensions");
                if (Directory.Exists(vsSpecifiedpath))
                {
                    directories = directories.Concat(Directory.GetDirectories(vsSpecifiedpath, "*", SearchOption.TopDirectoryOnly)).ToList();
                }
            }

            return directories;
        }

        private static Dictionary<VsVersion, string> GetVsInstances()
        {
            Dictionary<VsVersion, string> instances = new Dictionary<VsVersion, string>();
            try
            {
                Microsoft.VisualStudio.Setup.Configuration.SetupConfiguration configuration = new Microsoft.VisualStudio.Setup.Configuration.SetupConfiguration();
                Microsoft.VisualStudio.Setup.Configuration.IEnumSetupInstances enumerator = configuration.EnumAllInstances();

                int fetched;
                Microsoft.VisualStudio.Setup.Configuration.ISetupInstance[] instance = { null };

                do
                {
                    // Instances are fetched one at a time; the loop ends when a call fetches none.
                    enumerator.Next(1, instance, out fetched);

                    if (fetched > 0)
                    {
                        string version = instance[0].GetInstallationVersion();
                        string installPath = instance[0].GetInstallationPath();
                        // A version that fails to parse throws to the outer catch, which ends
                        // enumeration and keeps the instances collected so far.
                        var ver = Version.Parse(version);
                        // To avoid VS Build tools from being read as string path.
                        if (ver.Major >= (int)VsVersion.VS2019 && ver.Major <= (int)VsVersion.VS2026
                            && !installPath.Contains("BuildTools")
                            && !instances.ContainsKey((VsVersion)ver.Major))
                        {
                            // Only the first instance found for each major version is kept.
                            instances.Add((VsVersion)ver.Major, installPath);
                        }
                    }
                }
                while (fetched > 0);
            }
            catch { }

            // On any failure the map is returned partly filled or empty.
            return instances;
        }
    }
}
