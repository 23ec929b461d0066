/*
 * Parses the FontSettings section into a FontsConfiguration. Each of six child sections
 * (FontFolders, FontLinks, FontSubstitutions, FallbackFonts, DefaultEudcFonts, EudcFonts) is
 * looked up by name and walked by ProcessSection. ProcessSection hands every add element to a
 * per-section method that checks its attributes and appends to one collection. Entries missing a
 * required attribute are skipped silently, and for a repeated key or value the first entry wins.
 * Only an unknown element inside a child section raises an error.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
    using XmlAttributeHelper = GrapeCity.ActiveReports.Configuration.ConfigurationHelper;

    internal class FontSettingsSectionHandler : IConfigurationSectionHandler
    {
        private const string ElementAdd = "add";
        private const string ElementFontFolders = "FontFolders";

        private const string ElementFontLinks = "FontLinks";

        private const string ElementFontSubstitutions = "FontSubstitutions";

        private const string ElementFallbackFonts = "FallbackFonts";

        private const string ElementDefaultEudcFonts = "DefaultEudcFonts";

        private const string ElementEudcFonts = "EudcFonts";

        private const string AttrPath = "path";

        private const string AttrRecurse = "recurse";

        private const string AttrFrom = "from";

        private const string AttrTo = "to";

        private const string AttrFont = "font";

        private const string AttrList = "list";

        private const string AttrFile = "file";

        /// <summary>
        /// Returns null when the node is not an element; a missing child section just leaves its
        /// collection empty.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            var sectionElement = section as XmlElement;
            if (sectionElement == null)
            {
                return null;
            }

            return new Configuration.FontsConfiguration(GetFontFolders(sectionElement), GetFontLinks(sectionElement),
                GetFontSubstitutions(sectionElement), GetFallbackFonts(sectionElement), GetDefaultEudcFonts(sectionElement), GetEudcFonts(sectionElement));
        }

        private static IList<string> GetFontFolders(XmlElement xml)
        {
            var fontFolders = new List<string>();
            ProcessSection(xml, ElementFontFolders, node => FontFolderElementAdd(fontFolders, node));

            return fontFolders;
        }

        /// <summary>
        /// Adds a folder only if it exists after expansion and URI conversion. With recurse="true"
        /// in any casing, it also adds every subfolder at any depth.
        /// </summary>
        private static void FontFolderElementAdd(List<string> fontFolders, XmlNode node)
        {
            string path = XmlAttributeHelper.FindAttributeIgnoreCase(node.Attributes, AttrPath);
            string isRecurse = XmlAttributeHelper.FindAttributeIgnoreCase(node.Attributes, AttrRecurse);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // expand environment variables, if any
            try
            {
                // Expansion runs only when the path contains a '%', for example %WINDIR%\Fonts; if
                // expansion throws, the entry is dropped.
                if (path.Contains("%"))
                    path = System.Environment.ExpandEnvironmentVariables(path);
            }
            catch
            {
                return;
            }

            // do not raise exception here if folder does not exist, this is not a fatal error
            // in addition, directory may be named using URI instead of local path
            // remove these non-local-path notations
            System.Uri uri;
            if (System.Uri.TryCreate(path, System.UriKind.Absolute, out uri))
                path = uri.LocalPath;
            // Missing folders are skipped without error. A folder already in the list also returns
            // here, before the recursive step, even when this entry asks for recursion; the
            // comparison is exact, case-sensitive string equality.
            if (!System.IO.Directory.Exists(path) || fontFolders.Contains(path))
            {
                return;
            }

            fontFolders.Add(path);

            // Support recursive font folders
            if (string.Equals(isRecurse, "true", System.StringComparison.OrdinalIgnoreCase))
            {
                // Subfolders at any depth are appended after their root, skipping ones already
                // listed; exceptions from GetDirectories are not caught in this method.
                var recursiveFolders = System.IO.Directory.GetDirectories(path, "*", SearchOption.AllDirectories);
                foreach (var recursiveFolder in recursiveFolders)
                {
                    if (!fontFolders.Contains(recursiveFolder))
                    {
                        fontFolders.Add(recursiveFolder);
                    }
                }
            }
        }

        private static IDictionary<string, IEnumerable<string>> GetFontLinks(XmlElement xml)
        {
            var fontLinks = new Dictionary<string, IEnumerable<string>>();
            ProcessSection(xml, ElementFontLinks, node => FontLinkElementAdd(fontLinks, node));

            return fontLinks;
        }

        /// <summary>
        /// Maps a font name to its comma-separated list; for example, list="Arial,,MS Gothic" gives
        /// [Arial, MS Gothic], because empty pieces are dropped before each one is trimmed. Keys
        /// use the default case-sensitive comparer, and the first entry for a font wins.
        /// </summary>
        private static void FontLinkElementAdd(Dictionary<string, IEnumerable<string>> fontLinks, XmlNode node)
        {
            var font = XmlAttributeHelper.FindAttributeIgnoreCase(node.Attributes, AttrFont);
            var list = XmlAttributeHelper.FindAttributeIgnoreCase(node.Attributes, AttrList);
            if (string.IsNullOrEmpty(font) || string.IsNullOrEmpty(list) || fontLinks.ContainsKey(font))
            {
                return;
            }

            var links = list.Split(',').Where(f => !string.IsNullOrEmpty(f)).Select(f => f.Trim()).ToList();
            fontLinks.Add(font, links);
        }

        private static IDictionary<string, string> GetFontSubstitutions(XmlElement xml)
        {
            // Source names match ignoring case under the invariant culture, so "arial" and "Arial"
            // count as one key and the first is kept.
            var fontSubstitutions = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            ProcessSection(xml, ElementFontSubstitutions, node => FontSubstitutionElementAdd(fontSubstitutions, node));

            return fontSubstitutions;
        }

        private static void FontSubstitutionElementAdd(Dictionary<string, string> fontSubstitutions, XmlNode node)
        {
            var from = XmlAttributeHelper.FindAttributeIgnoreCase(node.Attributes, AttrFrom);
            var to = XmlAttributeHelper.FindAttributeIgnoreCase(node.Attributes, AttrTo);
            if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to) || fontSubstitutions.ContainsKey(from))
            {
                return;
            }

            fontSubstitutions[from] = to;
        }
        private IList<string> GetFallbackFonts(XmlElement xml)
        {
            var fallbackFonts = new List<string>();
            ProcessSection(xml, ElementFallbackFonts, node => FallbackFontElementAdd(fallbackFonts, node));

            return fallbackFonts;
        }

        /// <summary>
        /// Keeps document order and drops exact duplicates; only the font attribute is read.
        /// </summary>
        private static void FallbackFontElementAdd(List<string> fallbackFonts, XmlNode node)
        {
            var font = XmlAttributeHelper.FindAttributeIgnoreCase(node.Attributes, AttrFont);
            if (string.IsNullOrEmpty(font) || fallbackFonts.Contains(font))
            {
                return;
            }

            fallbackFonts.Add(font);
        }

        private IList<string> GetDefaultEudcFonts(XmlElement xml)
        {
            var defaultEudcFonts = new List<string>();
            ProcessSection(xml, ElementDefaultEudcFonts, node => DefaultEudcFontElementAdd(defaultEudcFonts, node));

            return defaultEudcFonts;
        }

        /// <summary>
        /// Stores the expanded file path of each default EUDC font; unlike folders, the file is not
        /// checked for existence.
        /// </summary>
        private static void DefaultEudcFontElementAdd(List<string> defaultEudcFonts, XmlNode node)
        {
            var file = XmlAttributeHelper.FindAttributeIgnoreCase(node.Attributes, AttrFile);
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            // expand environment variables, if any
            try
            {
                if (file.Contains("%")) file = System.Environment.ExpandEnvironmentVariables(file);
            }
            catch
            {
                return;
            }

            // Duplicates are compared on the expanded path, so %WINDIR%\a.tte and its already
            // expanded form count as one entry.
            if (string.IsNullOrEmpty(file) || defaultEudcFonts.Contains(file))
            {
                return;
            }

            defaultEudcFonts.Add(file);
        }

        private static IDictionary<string, string> GetEudcFonts(XmlElement xml)
        {
            var eudcFonts = new Dictionary<string, string>();
            ProcessSection(xml, ElementEudcFonts, node => EudcFontElementAdd(eudcFonts, node));

            return eudcFonts;
        }

        /// <summary>
        /// Maps a font name to its expanded EUDC file. The file is expanded before the font is
        /// checked, and an entry without a font is then dropped. Keys are case-sensitive, and the
        /// first entry for a font wins.
        /// </summary>
        private static void EudcFontElementAdd(Dictionary<string, string> eudcFonts, XmlNode node)
        {
            var font = XmlAttributeHelper.FindAttributeIgnoreCase(node.Attributes, AttrFont);
            var file = XmlAttributeHelper.FindAttributeIgnoreCase(node.Attributes, AttrFile);
            if (string.IsNullOrEmpty(file)) return;
            // expand environment variables, if any
            try
            {
                if (file.Contains("%")) file = System.Environment.ExpandEnvironmentVariables(file);
            }
            catch
            {
                return;
            }

            if (string.IsNullOrEmpty(font) || string.IsNullOrEmpty(file) || eudcFonts.ContainsKey(font))
            {
                return;
            }

            eudcFonts[font] = file;
        }

        /// <summary>
        /// Uses the first child element whose name matches sectionName exactly. Text, comment and
        /// other non-element children are ignored. Each element must be named exactly "add";
        /// otherwise a ConfigurationErrorsException naming the element and the section is thrown
        /// out of Create.
        /// </summary>
        private static void ProcessSection(XmlElement parentXml, string sectionName, Action<XmlNode> addElement)
        {
            var xml = parentXml[sectionName];
            if (xml == null)
            {
                return;
            }

            foreach (XmlNode child in xml.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    if (child.Name == ElementAdd)
                    {
                        addElement(child);
                    }
                    else
                    {
                        throw new ConfigurationErrorsException($"Unknown element '{child.Name}' in <{sectionName}> section in <FontSettings>.");
                    }
                }
            }
        }
    }
}
