/*
 * Reads provider entries from the ReportDesignerAiProviders section of a configuration XML string.
 * GetNode parses the text with DTD processing prohibited and no resolver, then locates the
 * section. GetProviders walks the section's element children in document order and applies clear,
 * remove and add to a dictionary keyed by provider name, so a later add with the same name
 * replaces an earlier one. TryGetProviderInfo turns each add element into a ProviderInfo and skips
 * entries that are incomplete or fail to parse.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using WinFormsConfigurationProvider = System.Configuration.NameValueSectionHandler;

	internal static class AiProviderConfigReader
	{
		private const string ElementAdd = "add";

		private const string ElementRemove = "remove";

		private const string ElementClear = "clear";

		private const string AttrName = "name";

		private const string AttrType = "type";

		private const string SettingsSectionName = "Settings";


		/// <summary>
		/// Used as an XPath after a leading "//", so it matches a ReportDesignerAiProviders child
		/// of an ActiveReportsConfig.Desktop element at any depth.
		/// </summary>
		private const string AiProvidersSectionName = "ActiveReportsConfig.Desktop/ReportDesignerAiProviders";


		public static ProviderInfo[] GetProviders(string configurationXml)
		{
			var aiProvidersSection = GetNode(configurationXml, AiProvidersSectionName);
			// No providers when the section is not specified
			if (aiProvidersSection == null)
			{
				// Malformed XML also ends here, because GetNode returns null on XmlException.
				return Array.Empty<ProviderInfo>();
			}
			var providers = new Dictionary<string, ProviderInfo>();
			// child nodes is either 'add', 'clear' or 'remove' nodes
			foreach (XmlNode childNode in aiProvidersSection.ChildNodes)
			{
				// Only elements are examined, so comments and whitespace between entries are
				// ignored rather than hitting the unknown-element throw.
				if (childNode.NodeType == XmlNodeType.Element)
				{
					// Lowercasing makes the element names case-insensitive, so "Add" and "ADD"
					// both match. Provider names are still compared case-sensitively by the
					// dictionary.
					switch (childNode.Name.ToLowerInvariant())
					{
						case ElementClear:
							providers.Clear();
							break;
						case ElementRemove:
							var removeProviderName = childNode.Attributes[AttrName]?.Value;
							if (!string.IsNullOrEmpty(removeProviderName))
							{
								providers.Remove(removeProviderName);
							}
							break;
						case ElementAdd:
							// An invalid add element is skipped silently and does not throw. For
							// example, the sequence add A, add B, remove A leaves only B.
							if (TryGetProviderInfo(childNode, out var provider))
							{
								var name = provider.Name;
								// add (or update) provider
								providers[name] = provider;
							}
							break;
						default:
							throw new Exception($"Unknown element '{childNode.Name}' in {AiProvidersSectionName} section.");
					}
				}
			}

			return providers.Values.ToArray();
		}

		private static bool TryGetProviderInfo(XmlNode node, out ProviderInfo provider)
		{
			provider = null;
			try
			{
				var attributes = node.Attributes;
				if (attributes == null)
					return false;
				var name = attributes[AttrName]?.Value;
				var type = attributes[AttrType]?.Value;
				// The indexer returns the first child element named exactly "Settings"
				// (case-sensitive), or null.
				var settings = node[SettingsSectionName];
				if (string.IsNullOrEmpty(name)
					|| string.IsNullOrEmpty(type)
					|| settings == null)
				{
					return false;
				}
				// The section handler reads the add, remove and clear children of Settings into
				// key/value pairs. Any exception it raises is caught below, and the provider is
				// then skipped.
				var nameValue = (System.Collections.Specialized.NameValueCollection)new WinFormsConfigurationProvider()
					.Create(null, null, settings);
				provider = new ProviderInfo(name, type, nameValue);

				return true;
			}
			catch (Exception)
			{
				// Provider info is invalid 
				return false;
			}
		}

		private static XmlNode GetNode(string configurationXml, string nodeName)
		{
			// Empty input is treated as a caller error, unlike malformed XML, which yields null.
			if (string.IsNullOrEmpty(configurationXml))
				throw new ArgumentException($"Configuration content is null or empty.", nameof(configurationXml));
			try
			{
				var document = new XmlDocument();
				var settings = new XmlReaderSettings
				{
					DtdProcessing = DtdProcessing.Prohibit,
					XmlResolver = null
				};
				using (var reader = XmlReader.Create(new System.IO.StringReader(configurationXml), settings))
				{
					document.Load(reader);
					// Returns the first match in document order, or null when the section is
					// absent.
					var node = document.SelectSingleNode("//" + nodeName);
					return node;
				}
			}
			catch (XmlException)
			{
				// Invalid configuration content
				return null;
			}
		}
	}
}
