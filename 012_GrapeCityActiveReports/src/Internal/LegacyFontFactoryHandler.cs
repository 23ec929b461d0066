/*
 * Builds a FontsConfiguration from the Extensions/FontFactory section using named elements instead
 * of add lists: AddFolder, AddFontLink, Substitute, SetFallbackFont, DefaultEudcFont and
 * AddEudcFont. Each method collects its elements with GetElementsByTagName, so they are found at
 * any depth in document order, and unknown elements are ignored rather than rejected. Attributes
 * such as Path, Font and File are looked up by exact, case-sensitive name. Entries missing a
 * required attribute are skipped, and the first entry for a key or value wins.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Internal
{
    internal class LegacyFontFactoryHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            // A non-element node gives null; otherwise all six collections are built, each
            // possibly empty.
            if (section is XmlElement xml)
                return new Configuration.FontsConfiguration(GetFolders(xml), GetFontLinks(xml), GetSubstitutes(xml), GetFallbackFonts(xml), GetDefaultEudc(xml), GetEudc(xml));
            return null;
        }

        /// <summary>
        /// Expands File before checking Font, then keeps the first file for each font. Font keys
        /// are case-sensitive, and an expansion failure skips only that element.
        /// </summary>
        private static IDictionary<string, string> GetEudc(XmlElement xml)
        {
            var eudc = new Dictionary<string, string>();
            var nodes = xml.GetElementsByTagName("AddEudcFont");
            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                var font = node?.Attributes["Font"]?.Value;
                var file = node?.Attributes["File"]?.Value;
                if (string.IsNullOrEmpty(file)) continue;
                // expand environment variables, if any
                try
                {
                    if (file.Contains("%")) file = System.Environment.ExpandEnvironmentVariables(file);
                }
                catch
                {
                    continue;
                }

                if (string.IsNullOrEmpty(font) || string.IsNullOrEmpty(file)) continue;
                if (!eudc.ContainsKey(font))
                    eudc.Add(font, file);
            }
            return eudc;
        }

        /// <summary>
        /// Follows the same expansion and duplicate rules as GetEudc, but only the File attribute
        /// matters; files are not checked for existence.
        /// </summary>
        private static IList<string> GetDefaultEudc(XmlElement xml)
        {
            var eudc = new List<string>();
            var nodes = xml.GetElementsByTagName("DefaultEudcFont");
            for (var i = 0; i < nodes.Count; i++)
            {
                var file = nodes[i]?.Attributes["File"]?.Value;
                if (string.IsNullOrEmpty(file)) continue;
                // expand environment variables, if any
                try
                {
                    if (file.Contains("%")) file = System.Environment.ExpandEnvironmentVariables(file);
                }
                catch
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(file) && !eudc.Contains(file))
                    eudc.Add(file);
            }
            return eudc;
        }

        /// <summary>
        /// For example, an AddFontLink with Font="MS UI Gothic" and List="Arial, SimSun" maps MS UI
        /// Gothic to [Arial, SimSun]. Empty pieces are dropped before trimming, and later entries
        /// for the same font are ignored.
        /// </summary>
        private static IDictionary<string, IEnumerable<string>> GetFontLinks(XmlElement xml)
        {
            var links = new Dictionary<string, IEnumerable<string>>();
            var nodes = xml.GetElementsByTagName("AddFontLink");
            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                var font = node?.Attributes["Font"]?.Value;
                var list = node?.Attributes["List"]?.Value;

                if (!string.IsNullOrEmpty(font) && !string.IsNullOrEmpty(list))
                {
                    if (!links.ContainsKey(font))
                        links.Add(font, list.Split(',').Where(f => !string.IsNullOrEmpty(f)).Select(f => f.Trim()).ToList());
                }
            }
            return links;
        }

        /// <summary>
        /// Collects the Font of each SetFallbackFont in document order, dropping exact duplicates.
        /// </summary>
        private static IList<string> GetFallbackFonts(XmlElement xml)
        {
            var substitutes = new List<string>();
            var nodes = xml.GetElementsByTagName("SetFallbackFont");
            for (var i = 0; i < nodes.Count; i++)
            {
                var font = nodes[i]?.Attributes["Font"]?.Value;
                if (!string.IsNullOrEmpty(font))
                {
                    if (!substitutes.Contains(font))
                        substitutes.Add(font);
                }
            }
            return substitutes;
        }

        /// <summary>
        /// Font names are matched ignoring case under the invariant culture, so Substitute entries
        /// for "arial" and "Arial" collapse to the first one.
        /// </summary>
        private static IDictionary<string, string> GetSubstitutes(XmlElement xml)
        {
            var substitutes = new Dictionary<string, string>(System.StringComparer.InvariantCultureIgnoreCase);
            var nodes = xml.GetElementsByTagName("Substitute");
            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                var font = node?.Attributes["Font"]?.Value;
                var to = node?.Attributes["To"]?.Value;

                if (!string.IsNullOrEmpty(font) && !string.IsNullOrEmpty(to))
                {
                    if (!substitutes.ContainsKey(font))
                        substitutes.Add(font, to);
                }
            }
            return substitutes;
        }

        /// <summary>
        /// Follows the same steps as the FontFolders section: expand %-variables, turn an absolute
        /// URI into a local path, and skip missing or already listed folders. When Recurse is
        /// "true" in any casing, it also adds every subfolder at any depth.
        /// </summary>
        private static IList<string> GetFolders(XmlElement xml)
        {
            var paths = new List<string>();
            var nodes = xml.GetElementsByTagName("AddFolder");
            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                var path = node?.Attributes["Path"]?.Value;
                var recurse = node?.Attributes["Recurse"]?.Value;
                if (!string.IsNullOrEmpty(path))
                {
                    // expand environment variables, if any
                    try
                    {
                        if (path.Contains("%")) path = System.Environment.ExpandEnvironmentVariables(path);
                    }
                    catch
                    {
                        continue;
                    }

                    // do not raise exception here if folder does not exist, this is not a fatal error
                    // in addition, directory may be named using URI instead of local path
                    // remove these non-local-path notations
                    if (System.Uri.TryCreate(path, System.UriKind.Absolute, out var uri)) path = uri.LocalPath;
                    // The existence check comes before the duplicate check, and both skip the
                    // element silently.
                    if (!System.IO.Directory.Exists(path)) continue;
                    if (paths.Contains(path)) continue;
                    paths.Add(path);

                    // Support recursive font folders
                    if (recurse?.ToLowerInvariant() == "true")
                    {
                        // Reached only for a folder added just above, so an AddFolder skipped as a
                        // duplicate never has its Recurse flag applied.
                        var recursiveFolders = System.IO.Directory.GetDirectories(path, "*", System.IO.SearchOption.AllDirectories);
                        foreach (var recursiveFolder in recursiveFolders)
                        {
                            if (!paths.Contains(recursiveFolder))
                                paths.Add(recursiveFolder);
                        }
                    }
                }
            }
            return paths;
        }
    }
}
