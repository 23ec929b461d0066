/*
 * Builds a FontsConfiguration from a FontSettings XML section by running six independent parsers,
 * one for each optional child section. Each parser hands its own collection to ProcessSection,
 * which feeds every add child of the named section into a per-entry callback that validates it and
 * appends it. Entries with missing or empty attributes, or whose environment-variable expansion
 * throws, are skipped silently. Duplicate keys keep the first entry. Any child element other than
 * add makes the whole section fail with a ConfigurationErrorsException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Configuration
{
	internal class FontSettingsConfigurationHandler : IConfigurationSectionHandler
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
		/// A section that is not an XmlElement yields null rather than an empty configuration. Each
		/// collection is parsed separately, so a missing child section only leaves that collection
		/// empty.
		/// </summary>
		public object Create(object parent, object configContext, System.Xml.XmlNode section)
		{
			if (!(section is XmlElement xml))
				return null;

			return new FontsConfiguration(
				GetFontFolders(xml),
				GetFontLinks(xml),
				GetFontSubstitutions(xml),
				GetFallbackFonts(xml),
				GetDefaultEudcFonts(xml),
				GetEudcFonts(xml));
		}

		private static IList<string> GetFontFolders(XmlElement xml)
		{
			var fontFolders = new List<string>();
			ProcessSection(xml, ElementFontFolders, node => FontFolderElementAdd(fontFolders, node));
			return fontFolders;
		}

		private static void FontFolderElementAdd(List<string> fontFolders, XmlNode node)
		{
			// Both attributes are read through FindAttributeIgnoreCase. A null or empty path ends
			// the entry at the next check.
			var path = node.Attributes.FindAttributeIgnoreCase(AttrPath);
			var recurse = node.Attributes.FindAttributeIgnoreCase(AttrRecurse);
			if (string.IsNullOrEmpty(path))
				return;
			try
			{
				// expand environment variables
				if (path.Contains("%"))
					path = Environment.ExpandEnvironmentVariables(path);
			}
			catch
			{
				// An expansion failure drops only this folder; parsing continues with the next add
				// entry.
				return;
			}
			if (Uri.TryCreate(path, UriKind.Absolute, out var uri)) path = uri.LocalPath;
			// check whether font folder path exists on disk, and has not been added to the list already
			if (!Directory.Exists(path) || fontFolders.Contains(path))
				return;

			// The duplicate check above is List.Contains, an ordinal case-sensitive comparison, so
			// paths that differ only in case are both kept.
			fontFolders.Add(path);

			// add sub-directories to fontFolders if recurse="true"
			if (!string.Equals(recurse, "true", StringComparison.OrdinalIgnoreCase)) return;
			// Subfolders at every depth are added, but only when the top folder itself was just
			// added. A duplicate or missing top folder returns early and skips recursion.
			foreach (var folder in Directory.GetDirectories(path, "*", SearchOption.AllDirectories))
			{
				if (!fontFolders.Contains(folder))
					fontFolders.Add(folder);
			}
		}

		private static IDictionary<string, IEnumerable<string>> GetFontLinks(XmlElement xml)
		{
			var fontLinks = new Dictionary<string, IEnumerable<string>>();
			ProcessSection(xml, ElementFontLinks, node => FontLinkElementAdd(fontLinks, node));
			return fontLinks;
		}

		private static void FontLinkElementAdd(Dictionary<string, IEnumerable<string>> fontLinks, XmlNode node)
		{
			var font = node.Attributes.FindAttributeIgnoreCase(AttrFont);
			var list = node.Attributes.FindAttributeIgnoreCase(AttrList);
			// Keys use the default case-sensitive comparer, and the first entry for a font wins.
			if (string.IsNullOrEmpty(font) || string.IsNullOrEmpty(list) || fontLinks.ContainsKey(font))
				return;
			// Empty pieces are dropped before trimming, so "Arial, MS Gothic,," gives ["Arial",
			// "MS Gothic"].
			var linkedFonts = list.Split(',')
				.Where(f => !string.IsNullOrEmpty(f))
				.Select(f => f.Trim())
				.ToList();
			fontLinks.Add(font, linkedFonts);
		}

		private static IDictionary<string, string> GetFontSubstitutions(XmlElement xml)
		{
			// With the case-insensitive comparer, "arial" and "Arial" are the same key, and the
			// later one is ignored by the ContainsKey check.
			var fontSubstitutions = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			ProcessSection(xml, ElementFontSubstitutions, node => FontSubstitutionElementAdd(fontSubstitutions, node));
			return fontSubstitutions;
		}

		private static void FontSubstitutionElementAdd(Dictionary<string, string> fontSubstitutions, XmlNode node)
		{
			var from = node.Attributes.FindAttributeIgnoreCase(AttrFrom);
			var to = node.Attributes.FindAttributeIgnoreCase(AttrTo);
			if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to) || fontSubstitutions.ContainsKey(from))
				return;
			fontSubstitutions[from] = to;
		}

		private IList<string> GetFallbackFonts(XmlElement xml)
		{
			var fallbackFonts = new List<string>();
			ProcessSection(xml, ElementFallbackFonts, node => FallbackFontElementAdd(fallbackFonts, node));
			return fallbackFonts;
		}

		private static void FallbackFontElementAdd(List<string> fallbackFonts, XmlNode node)
		{
			var font = node.Attributes.FindAttributeIgnoreCase(AttrFont);
			if (string.IsNullOrEmpty(font) || fallbackFonts.Contains(font))
				return;
			// Configuration order is kept, and repeated names are dropped case-sensitively.
			fallbackFonts.Add(font);
		}

		private IList<string> GetDefaultEudcFonts(XmlElement xml)
		{
			var defaultEudcFonts = new List<string>();
			ProcessSection(xml, ElementDefaultEudcFonts, node => DefaultEudcFontElementAdd(defaultEudcFonts, node));
			return defaultEudcFonts;
		}

		private static void DefaultEudcFontElementAdd(List<string> defaultEudcFonts, XmlNode node)
		{
			var file = node.Attributes.FindAttributeIgnoreCase(AttrFile);
			if (string.IsNullOrEmpty(file))
				return;
			try
			{
				// expand environment variables
				if (file.Contains("%"))
					file = Environment.ExpandEnvironmentVariables(file);
			}
			catch
			{
				// The expanded value is checked for emptiness again below before it is added.
				return;
			}
			// check whether eudc font list already contains specified eudc font file
			if (string.IsNullOrEmpty(file) || defaultEudcFonts.Contains(file))
				return;
			// check for file existence is not performed here - we may have default lists on other machines in the network
			defaultEudcFonts.Add(file);
		}

		private static IDictionary<string, string> GetEudcFonts(XmlElement xml)
		{
			var eudcFonts = new Dictionary<string, string>();
			ProcessSection(xml, ElementEudcFonts, node => EudcFontElementAdd(eudcFonts, node));
			return eudcFonts;
		}

		private static void EudcFontElementAdd(Dictionary<string, string> eudcFonts, XmlNode node)
		{
			var font = node.Attributes.FindAttributeIgnoreCase(AttrFont);
			var file = node.Attributes.FindAttributeIgnoreCase(AttrFile);
			// The file is required before the font name is even looked at. The font name and
			// duplicates are checked only after expansion succeeds.
			if (string.IsNullOrEmpty(file))
				return;
			try
			{
				// expand environment variables
				if (file.Contains("%"))
					file = Environment.ExpandEnvironmentVariables(file);
			}
			catch
			{
				return;
			}
			// check whether eudcFonts already contains an entry for specified font
			if (string.IsNullOrEmpty(font) || string.IsNullOrEmpty(file) || eudcFonts.ContainsKey(font))
				return;
			// check for file existence is not performed here - we may have default lists on other machines in the network 
			eudcFonts[font] = file;
		}

		/// <summary>
		/// Calls addElement once per add child, in document order, and gives the callback its own
		/// collection to fill.
		/// </summary>
		private static void ProcessSection(XmlElement parentXml, string sectionName, Action<XmlNode> addElement)
		{
			// The XmlElement indexer returns the first child element with this exact name. If the
			// section is absent, nothing is added and the caller returns an empty collection.
			var section = parentXml[sectionName];
			if (section == null)
				return;

			foreach (XmlNode node in section.ChildNodes)
			{
				// Comments, whitespace and text nodes are passed over, so only real elements are
				// validated.
				if (node.NodeType != XmlNodeType.Element)
					continue;
				// The element name comparison is case-sensitive, so "Add" falls through to the
				// error.
				if (node.Name == ElementAdd)
				{
					addElement(node);
				}
				else
				{
					// Throwing here abandons the entire Create call, not just this section.
					throw new ConfigurationErrorsException($"Unknown element '{node.Name}' in <{sectionName}> section in <FontSettings>.");
				}
			}
		}
	}
}
