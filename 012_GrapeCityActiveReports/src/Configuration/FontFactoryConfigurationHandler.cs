/*
 * Turns the FontFactory configuration element into a FontsConfiguration made of six parts: font
 * folders, font links, substitutions, fallback fonts, default EUDC files and per-font EUDC files.
 * Each part is read by its own helper, which scans every descendant element with the given tag
 * name. Because the helpers share no state, the order of the calls in Create does not matter.
 * Entries with missing values, entries whose environment-variable expansion fails and repeated
 * entries are skipped, and the first occurrence wins. Attribute names such as Font, File, List,
 * To, Path and Recurse are matched case-sensitively.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Configuration
{
    internal class FontFactoryConfigurationHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// Parses XML, retrieves FontFactory element and creates FontsConfiguration for report.
        /// </summary>
        /// <param name="parent">Configuration settings in a corresponding parent configuration section.</param>
        /// <param name="configContext">Configuration context object.</param>
        /// <param name="section">An <see cref="XmlNode"/> that contains the configuration information from the configuration file.</param>
        public object Create(object parent, object configContext, XmlNode section)
        {
            // Anything other than an XmlElement, including a null section, returns null instead of
            // an empty configuration.
            if (!(section is XmlElement xml))
            {
                return null;
            }

            // GetElementsByTagName searches all descendants in document order, so matching tags
            // nested at any depth are also read.
            var folders = GetFolders(xml);
            var fontLinks = GetFontLinks(xml);
            var substitutes = GetSubstitutes(xml);
            var fallbacks = GetFallbackFonts(xml);
            var defaultEudc = GetDefaultEudc(xml);
            var eudc = GetEudc(xml);

            return new FontsConfiguration(folders, fontLinks, substitutes, fallbacks, defaultEudc, eudc);
        }

        /// <summary>
        /// Maps a font name to an EUDC file. A File value containing "%" has environment variables
        /// expanded first, and a failed expansion skips the node.
        /// </summary>
        private static IDictionary<string, string> GetEudc(XmlElement xml)
        {
            var result = new Dictionary<string, string>();
            var nodes = xml.GetElementsByTagName("AddEudcFont");

            for (var i = 0; i < nodes.Count; i++)
            {
                var n = nodes[i];
                var font = n?.Attributes["Font"]?.Value;
                var file = n?.Attributes["File"]?.Value;
                if (string.IsNullOrEmpty(file))
                {
                    continue;
                }

                try
                {
                    if (file.Contains("%"))
                    {
                        file = System.Environment.ExpandEnvironmentVariables(file);
                    }
                }
                catch
                {
                    continue;
                }

                // A missing font name, an empty file after expansion or a font name already seen
                // skips the node. Keys compare case-sensitively, so "MS Gothic" and "ms gothic"
                // are separate entries.
                if (string.IsNullOrEmpty(font) || string.IsNullOrEmpty(file) || result.ContainsKey(font))
                {
                    continue;
                }

                result.Add(font, file);
            }
            return result;
        }

        /// <summary>
        /// Collects EUDC file paths in document order, without repeats. Paths are expanded the same
        /// way as in GetEudc.
        /// </summary>
        private static IList<string> GetDefaultEudc(XmlElement xml)
        {
            var defaultEudc = new List<string>();
            var nodes = xml.GetElementsByTagName("DefaultEudcFont");

            for (var i = 0; i < nodes.Count; i++)
            {
                var file = nodes[i]?.Attributes["File"]?.Value;
                if (string.IsNullOrEmpty(file))
                {
                    continue;
                }

                if (file.Contains("%"))
                {
                    try
                    {
                        file = System.Environment.ExpandEnvironmentVariables(file);
                    }
                    catch
                    {
                        continue;
                    }
                }

                // The duplicate test uses ordinal string comparison after expansion, so two
                // spellings of the same path can both be kept.
                if (!string.IsNullOrEmpty(file) && !defaultEudc.Contains(file))
                {
                    defaultEudc.Add(file);
                }
            }

            return defaultEudc;
        }

        /// <summary>
        /// Maps a font to the fonts linked to it. Only the first AddFontLink for a given font name
        /// is kept, and an element without a Font or List value is ignored.
        /// </summary>
        private static IDictionary<string, IEnumerable<string>> GetFontLinks(XmlElement xml)
        {
            var result = new Dictionary<string, IEnumerable<string>>();
            var linkedNodes = xml.GetElementsByTagName("AddFontLink");
            for (var i = 0; i < linkedNodes.Count; i++)
            {
                var node = linkedNodes[i];
                var font = node?.Attributes["Font"]?.Value;
                var fontsList = node?.Attributes["List"]?.Value;
                if (string.IsNullOrEmpty(font) || string.IsNullOrEmpty(fontsList))
                {
                    continue;
                }

                if (result.ContainsKey(font))
                {
                    continue;
                }

                // The List value is split on commas, empty pieces are dropped and the rest are
                // trimmed, so "Arial, MS Gothic" becomes ["Arial", "MS Gothic"]. ToList captures
                // the list now instead of leaving a lazy query.
                result.Add(font, fontsList.Split(',').Where(x => !string.IsNullOrEmpty(x)).Select(f => f.Trim()).ToList());
            }

            return result;
        }

        /// <summary>
        /// Collects fallback fonts in document order, without repeats and without empty values.
        /// </summary>
        private static IList<string> GetFallbackFonts(XmlElement xml)
        {
            var fallbacks = new List<string>();
            var fallbackNodes = xml.GetElementsByTagName("SetFallbackFont");
            for (var i = 0; i < fallbackNodes.Count; i++)
            {
                var fallback = fallbackNodes[i]?.Attributes["Font"]?.Value;
                if (!string.IsNullOrEmpty(fallback) && !fallbacks.Contains(fallback))
                {
                    fallbacks.Add(fallback);
                }
            }

            return fallbacks;
        }

        /// <summary>
        /// Maps a font name to the font used in its place. Keys ignore case, so a later Substitute
        /// for "arial" is skipped when "Arial" has already been mapped.
        /// </summary>
        private static IDictionary<string, string> GetSubstitutes(XmlElement xml)
        {
            var substitutes = new Dictionary<string, string>(System.StringComparer.InvariantCultureIgnoreCase);
            var substitutesNodes = xml.GetElementsByTagName("Substitute");
            for (var i = 0; i < substitutesNodes.Count; i++)
            {
                var node = substitutesNodes[i];
                var substitutionTarget = node?.Attributes["Font"]?.Value;
                var substitutionValue = node?.Attributes["To"]?.Value;

                if (string.IsNullOrEmpty(substitutionTarget) || string.IsNullOrEmpty(substitutionValue) || substitutes.ContainsKey(substitutionTarget))
                {
                    continue;
                }

                substitutes.Add(substitutionTarget, substitutionValue);
            }

            return substitutes;
        }

        /// <summary>
        /// Collects font folders after expansion and URI conversion. A folder that does not exist
        /// at read time is skipped.
        /// </summary>
        private static IList<string> GetFolders(XmlElement xml)
        {
            var result = new List<string>();
            var folderNodes = xml.GetElementsByTagName("AddFolder");
            for (var i = 0; i < folderNodes.Count; i++)
            {
                var node = folderNodes[i];
                var folder = node?.Attributes["Path"]?.Value;
                var recurse = node?.Attributes["Recurse"]?.Value;
                if (string.IsNullOrEmpty(folder))
                {
                    continue;
                }

                if (folder.Contains("%"))
                {
                    try
                    {
                        folder = System.Environment.ExpandEnvironmentVariables(folder);
                    }
                    catch
                    {
                        continue;
                    }
                }

                // A folder written as a URI is turned into its local path; a relative path is
                // kept as written.
                if (System.Uri.TryCreate(folder, System.UriKind.Absolute, out var uri)) folder = uri.LocalPath;

                // A folder already in the list is skipped, which also prevents it from being
                // recursed into a second time.
                if (!Directory.Exists(folder) || result.Contains(folder))
                {
                    continue;
                }

                result.Add(folder);
                // Only a Recurse value of "true", in any case, adds subfolders. A missing value or
                // any other value means no recursion.
                if (recurse?.ToLowerInvariant() != "true")
                {
                    continue;
                }

                // Adds every descendant directory at any depth, skipping those already listed, for
                // example by an earlier AddFolder or another recursive scan.
                foreach (var subFolder in Directory.GetDirectories(folder, "*", SearchOption.AllDirectories))
                {
                    if (!result.Contains(subFolder))
                    {
                        result.Add(subFolder);
                    }
                }
            }

            return result;
        }
    }
}
