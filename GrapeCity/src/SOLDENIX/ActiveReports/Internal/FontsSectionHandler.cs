/*
 * Turns the Extensions/FontFactory XML element into a FontsConfiguration by running six
 * independent scans over it, each collecting one kind of entry: font folders, font links,
 * substitutions, fallback fonts, default Eudc files and per-font Eudc files. Each scan uses
 * GetElementsByTagName, so matching elements are found at any depth below the section, not only as
 * direct children. Entries whose required attributes are missing or empty are skipped, and for
 * duplicates the first occurrence wins. Paths containing % are expanded from environment variables
 * before use.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using System.Xml;
using System.Collections;
using System.Security.Policy;


namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Handles xml data in "Extensions/FontFactory" section of configuration file.
    /// </summary>
    internal class FontsSectionHandler : IConfigurationSectionHandler
    {
        #region IConfigurationSectionHandler Members


        public object Create(object parent, object configContext, XmlNode section)
        {

            var element = section as XmlElement;

            // Non-element nodes yield null rather than an empty configuration.
            if (element == null)
            {
                return null;
            }

            return new FontsConfiguration(
                GetFolders(element), 
                GetFontLinks(element), 
                GetSubstitutes(element), 
                GetFallbackFonts(element),
                GetDefaultEudc(element),
                GetEudc(element)
            );
        }

        static IDictionary<string, string> GetEudc(XmlElement element)
        {
            var files = new Dictionary<string, string>();
            var nodes = element.GetElementsByTagName("AddEudcFont");
            for (int n = 0; n < nodes.Count; n++)
            {
                var node = nodes[n];
                // Null-conditional access turns a missing attribute into null, which the emptiness
                // checks below then reject.
                var fontFamily = node?.Attributes["Font"]?.Value;
                var file = node?.Attributes["File"]?.Value;

                if (!string.IsNullOrEmpty(file))
                {

                    try
                    {
                        // Only strings containing % are expanded; for example %FONTDIR%\x.tte
                        // becomes the value of FONTDIR followed by \x.tte, while an undefined
                        // variable is left as written.
                        if (file.Contains("%"))
                        {
                            file = Environment.ExpandEnvironmentVariables(file);
                        }
                    }
                    catch
                    {
                        // An expansion failure skips only this entry; the remaining elements are
                        // still read.
                        continue;
                    }

                    // Font names are compared case-sensitively here, so "Arial" and "arial" become
                    // two entries; for a repeated font the first file wins.
                    if (
                           !string.IsNullOrEmpty(fontFamily) &&
                           !string.IsNullOrEmpty(file) &&
                           !files.ContainsKey(fontFamily)
                        )
                    {
                        files.Add(fontFamily, file);
                    }
                }
            }

            return files;
        }

        static IList<string> GetDefaultEudc(XmlElement element)
        {
            var files = new List<string>();
            var nodes = element.GetElementsByTagName("DefaultEudcFont");
            for (int n = 0; n < nodes.Count; n++)
            {
                var file = nodes[n]?.Attributes["File"]?.Value;

                if (!string.IsNullOrEmpty(file))
                {

                    try
                    {
                        if (file.Contains("%"))
                        {
                            file = Environment.ExpandEnvironmentVariables(file);
                        }
                    }
                    catch
                    {
                        continue;
                    }

                    // Repeated file paths are dropped using an ordinal comparison, keeping
                    // first-seen order.
                    if (
                           !string.IsNullOrEmpty(file) &&
                           !files.Contains(file)
                        )
                    {
                        files.Add(file);
                    }
                }
            }

            return files;
        }

        static IDictionary<string, IEnumerable<string>> GetFontLinks(XmlElement element)
        {
            var links = new Dictionary<string, IEnumerable<string>>();
            var nodes = element.GetElementsByTagName("AddFontLink");
            for (int n = 0; n < nodes.Count; n++)
            {
                var node = nodes[n];
                var fontFamily = node?.Attributes["Font"]?.Value;
                var fallbacks = node?.Attributes["List"]?.Value;
                if (
                       !string.IsNullOrEmpty(fontFamily) &&
                       !string.IsNullOrEmpty(fallbacks) &&
                       !links.ContainsKey(fontFamily)
                    )
                {
                    // List is comma-separated; for example "A, B,,C " gives A, B and C. Empty
                    // pieces are removed before trimming, so a piece made only of spaces survives
                    // as an empty string.
                    links.Add(fontFamily, fallbacks.Split(',').Where(ch => !string.IsNullOrEmpty(ch)).Select(ci => ci.Trim()).ToList());
                }
            }

            return links;
        }

        static IList<string> GetFallbackFonts(XmlElement element)
        {
            var fonts = new List<string>();
            var nodes = element.GetElementsByTagName("SetFallbackFont");
            for (int n = 0; n < nodes.Count; n++)
            {
                var fontFamily = nodes[n]?.Attributes["Font"]?.Value;
                if (
                    !string.IsNullOrEmpty(fontFamily) &&
                    !fonts.Contains(fontFamily)
                    )
                {
                    fonts.Add(fontFamily);
                }
            }
            return fonts;
        }

        static IDictionary<string, string> GetSubstitutes(XmlElement element)
        {
            // Unlike the other maps, source names match case-insensitively, so a later Substitute
            // for "arial" after one for "Arial" is ignored.
            var substitutes = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            var nodes = element.GetElementsByTagName("Substitute");
            for (int n = 0; n < nodes.Count; n++)
            {
                var node = nodes[n];
                var source = node?.Attributes["Font"]?.Value;
                var substitute = node?.Attributes["To"]?.Value;
                if (
                        !string.IsNullOrEmpty(source) &&
                        !string.IsNullOrEmpty(substitute) &&
                        !substitutes.ContainsKey(source)
                    )
                {
                    substitutes.Add(source, substitute);
                }
            }

            return substitutes;
        }

        static IList<string> GetFolders(XmlElement element)
        {
            var dirs = new List<string>();
            var nodes = element.GetElementsByTagName("AddFolder");
            for (int n = 0; n < nodes.Count; n++)
            {
                var directory = nodes[n]?.Attributes["Path"]?.Value;
                var recurse = nodes[n]?.Attributes["Recurse"]?.Value;

                if (!string.IsNullOrEmpty(directory))
                {

                    try
                    {
                        if (directory.Contains("%"))
                        {
                            directory = Environment.ExpandEnvironmentVariables(directory);
                        }
                    }
                    catch
                    {
                        continue;
                    }

                    if (Uri.TryCreate(directory, UriKind.Absolute, out var uri)) directory = uri.LocalPath;

                    // Folders that do not exist when the section is read are dropped, and a folder
                    // already listed, for example as a subfolder of an earlier recursive entry, is
                    // not added twice.
                    if (Directory.Exists(directory) && !dirs.Contains(directory))
                    {
                        dirs.Add(directory);

                        // Recursion is enabled only by the text "true" in any letter case; every
                        // subfolder at any depth is then appended after its parent.
                        if (recurse?.ToLowerInvariant() == "true")
                        {
                            foreach (var dir in Directory.GetDirectories(directory, "*", SearchOption.AllDirectories))
                            {
                                if (!dirs.Contains(dir))
                                {
                                    dirs.Add(dir);
                                }
                            }
                        }
                    }
                }
            }

            return dirs;
        }

        #endregion
    }
}
