/*
 * Reads AI provider entries from designer configuration XML. It finds the
 * ReportDesignerAiProviders section and replays its add, remove and clear elements in document
 * order against a dictionary keyed by name. GetProviders drives the walk, GetNode parses the text
 * and locates the section, and TryGetProviderInfo turns one add element into an AiProviderInfo.
 * Malformed XML or a missing section yields an empty array and an unusable add entry is skipped,
 * but an empty input string or an unknown element name throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Tools.Configurations
{
	/// <summary>
	/// Tool for getting AI providers configured through report designer xml configuration.
	/// </summary>
	internal class AiProviderInfo
	{
		public string Name { get; }
		public string Type { get; }
		public NameValueCollection Settings { get; }

		public AiProviderInfo(string name, string type, NameValueCollection settings)
		{
			Name = name;
			Type = type;
			Settings = settings;
		}
	}

	internal static class AiProvidersConfigurator
	{
		private const string ElementAdd = "add";
		private const string ElementRemove = "remove";
		private const string ElementClear = "clear";
		private const string AttrName = "name";
		private const string AttrType = "type";
		private const string SettingsSectionName = "Settings";
		/// <summary>
		/// Used as an XPath suffix after "//", so it matches a ReportDesignerAiProviders element
		/// whose parent is ActiveReportsConfig.Desktop at any depth, and the first match wins.
		/// </summary>
		private const string AiProvidersSectionName = "ActiveReportsConfig.Desktop/ReportDesignerAiProviders";

		public static AiProviderInfo[] GetProviders(string configurationXml)
		{
			var node = GetNode(configurationXml, AiProvidersSectionName);
			if (node == null)
			{
				return Array.Empty<AiProviderInfo>();
			}

			var providers = new Dictionary<string, AiProviderInfo>();
			foreach (XmlNode providerNode in node.ChildNodes)
			{
				if (providerNode.NodeType == XmlNodeType.Element)
				{
					// Element names are matched case-insensitively, but attribute names are not.
					// Order matters: add A, add B, remove A leaves only B, and a clear drops
					// everything declared before it.
					switch (providerNode.Name.ToLowerInvariant())
					{
						case ElementClear:
							// Clear local storage
							providers.Clear();
							break;
						case ElementRemove:
							var removeName = providerNode.Attributes[AttrName]?.Value;
							// Remove from local storage.
							if (!string.IsNullOrEmpty(removeName))
							{
								providers.Remove(removeName);
							}

							break;
						case ElementAdd:
							if (TryGetProviderInfo(providerNode, out AiProviderInfo provider))
							{
								// Indexer assignment lets a later add with the same name replace
								// the earlier one instead of throwing.
								var name = provider.Name;
								// Add to local storage.
								providers[name] = provider;
							}

							break;
						default:
							throw new Exception("Unknown element '" + providerNode.Name +
								"' in ActiveReportsConfig.Desktop/ReportDesignerAiProviders section.");
					}
				}
			}

			return providers.Values.ToArray();
		}

		// This method is made similar to AppSettings.GetSettings to be consistent when reading configuration.
		private static bool TryGetProviderInfo(XmlNode node, out AiProviderInfo provider)
		{
			provider = null;
			try
			{
				var attributes = node.Attributes;
				if (attributes == null)
				{
					return false;
				}

				var name = attributes[AttrName]?.Value;
				var type = attributes[AttrType]?.Value;

				// The indexer returns the first child element named Settings; an add without one
				// is ignored.
				var settingsElement = node[SettingsSectionName];
				if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(type) || settingsElement == null)
				{
					return false;
				}

				var SettingsHandler = new NameValueSectionHandler();
				// NameValueSectionHandler reads the add, remove and clear children of Settings
				// into a NameValueCollection.
				var settings = (NameValueCollection)SettingsHandler.Create(null, null, settingsElement);

				provider = new AiProviderInfo(name, type, settings);

				return true;
			}
			catch (Exception)
			{
				// Exception on reading a particular node - skip it and proceed.
				return false;
			}
		}

		private static XmlNode GetNode(string configurationXml, string nodeName)
		{
			if (string.IsNullOrEmpty(configurationXml))
			{
				throw new ArgumentException("Configuration content is null or empty.", nameof(configurationXml));
			}

			try
			{
				var xmlDoc = new XmlDocument();
				// DTDs are prohibited and no resolver is set, so input containing a DTD raises
				// XmlException and the method returns null.
				var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
				using (var xmlReader = XmlReader.Create(new StringReader(configurationXml), settings))
				{
					xmlDoc.Load(xmlReader);
					return xmlDoc.SelectSingleNode("//" + nodeName);
				}
			}
			catch (XmlException)
			{
				return null;
			}
		}
	}
}
