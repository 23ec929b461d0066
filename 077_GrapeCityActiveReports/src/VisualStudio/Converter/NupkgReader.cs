/*
 * Reads metadata from .nupkg files, which are zip archives. One method returns the text of the
 * package's .nuspec entry. The other extracts matching framework DLLs to temporary files, reads
 * their assembly versions and returns the highest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Nupkg file reader
    /// </summary>
    internal static class NupkgReader
    {
        /// <summary>
        /// Returns nuspec file data
        /// </summary>
        /// <param name="nupkgFile">
        /// Nupkg file.
        /// </param>
        /// <returns> nuspec content </returns>
        public static string GetNuspecContent(string nupkgFile)
        {
            string content = "";
            using (ZipArchive archive = ZipFile.OpenRead(nupkgFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // If several entries end in .nuspec, the last one read wins; if none does, the
                    // method returns an empty string.
                    if (entry.FullName.EndsWith(".nuspec", StringComparison.OrdinalIgnoreCase))
                    {
                        using (StreamReader sr = new StreamReader(entry.Open()))
                        {
                            content = sr.ReadToEnd();
                        }
                    }
                }
                return content;
            }
        }

        /// <summary>
        /// Returns DLL version given the nupkg file
        /// </summary>
        /// <param name="nupkgFile">
        /// Nupkg file.
        /// </param>
        /// <param name="nugetName">
        /// Nupkg name.
        /// </param>
        /// <returns> DLL version </returns>
        public static string GetAssemblyVersion(string nupkgFile, string nugetName)
        {
            List<Version> versions = new List<Version>();
            using (ZipArchive archive = ZipFile.OpenRead(nupkgFile))
            {
                // The pattern needs "/net" followed by two digits, so "lib/net48/Abc.dll" matches
                // while "lib/netstandard2.0/..." and "lib/net6.0/..." do not. The .dll and name
                // checks are case-sensitive.
                foreach (ZipArchiveEntry entry in archive.Entries.Where(x =>
                    Regex.IsMatch(x.FullName, @"/net[0-9]{2}") && x.FullName.EndsWith(".dll") && x.FullName.Contains(nugetName)
                    ))
                {
                    // GetAssemblyName needs a file on disk, so each entry is written to a
                    // temporary path, read for its version and then deleted.
                    string dllPath = Path.GetTempFileName() + ".dll";
                    var tempInfo = new FileInfo(dllPath);
                    entry.ExtractToFile(dllPath);
                    versions.Add(AssemblyName.GetAssemblyName(dllPath).Version);
                    tempInfo.Delete();
                }
                // Sorting ascending and taking the last item gives the highest version, or an
                // empty string when no DLL matched.
                versions.Sort();
                return versions.LastOrDefault()?.ToString() ?? "";
            }
        }
    }
}
