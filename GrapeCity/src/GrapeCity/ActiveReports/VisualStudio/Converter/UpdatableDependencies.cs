/*
 * Reads package-version overrides from dependencies.json in a local NuGet repository folder and
 * looks up a version per framework and package. GetDependeciesForUpdate returns an empty
 * Dependencies if the path is blank, the folder or file is missing, or the file is blank.
 * GetVersionForUpdated searches that result and falls back to the caller's default.
 */
using System;
using System.IO;
using System.Text.Json;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal static class UpdatableDependencies
    {
        internal static Dependencies GetDependeciesForUpdate(string localNugetRepositoryFolder)
        {
            if (string.IsNullOrWhiteSpace(localNugetRepositoryFolder))
            {
                return new Dependencies();
            }

            if (!Directory.Exists(localNugetRepositoryFolder))
            {
                return new Dependencies();
            }

            var dependencieJsonPath = Path.Combine(localNugetRepositoryFolder, "dependencies.json");
            if (!File.Exists(dependencieJsonPath))
            {
                return new Dependencies();
            }

            var jsonString = File.ReadAllText(dependencieJsonPath);

            if (string.IsNullOrWhiteSpace(jsonString))
            {
                return new Dependencies();
            }

            // Malformed JSON makes the deserializer throw a JsonException instead of falling back
            // to an empty instance.
            return JsonSerializer.Deserialize<Dependencies>(jsonString);
        }
        
        internal static string GetVersionForUpdated(string framework, string packageName, string defaultVersion, Dependencies dependenciesFromJsonFile)
        {
            // No dependencies object, or no entries in Data, means no overrides apply.
            if (dependenciesFromJsonFile == null || dependenciesFromJsonFile.Data.Count <= 0)
            {
                return defaultVersion;
            }

            if(string.IsNullOrWhiteSpace(framework) || string.IsNullOrWhiteSpace(packageName))
            {
                return defaultVersion;
            }

            // Data is looked up in two levels: by framework, then by package name, and the matched
            // entry's Version is returned. For example, framework "net6.0" with package "A" listed
            // under it returns A's Version; if either key is missing, defaultVersion is returned.
            if (dependenciesFromJsonFile.Data.TryGetValue(framework, out var frameworkPackages) && frameworkPackages.ContainsKey(packageName))
            {
                return frameworkPackages[packageName].Version;
            }

            return defaultVersion;
        }
    }
}
