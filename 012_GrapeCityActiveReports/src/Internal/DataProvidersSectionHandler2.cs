/*
 * Builds the final provider list from a DataProviders configuration section. Create starts from a
 * copy of the built-in defaults and applies the section's child elements in document order. So a
 * clear followed by an add keeps only the added provider, while an add followed by a clear keeps
 * none. Each add goes through TryCreateDataProvider, which fills unspecified details from
 * DataProviderResolver; an entry it cannot build is skipped without error. The parent and
 * configContext arguments are not used.
 */
using GrapeCity.ActiveReports.Configuration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace GrapeCity.ActiveReports.Internal
{
	using XmlAttributeHelper = GrapeCity.ActiveReports.Configuration.ConfigurationHelper;

	internal class DataProvidersSectionHandler2 : IConfigurationSectionHandler
	{
		private const string ElementAdd = "add";

		private const string ElementRemove = "remove";

		private const string ElementClear = "clear";

		private const string AttrName = "name";

		private const string AttrType = "type";

		private const string AttrDisplayName = "displayName";

		private const string AttrAdapterType = "adapterType";

		private const string AttrSchemaProviderType = "schemaProviderType";

		private const string AttrCommandTextEditorType = "commandTextEditorType";

		private const string AttrConnectStringEditorType = "connectStringEditorType";

		private const string AttrQueryDesignerSupported = "queryDesignerSupported";

		public object Create(object parent, object configContext, XmlNode section)
		{
			var defaultProviders = DataProviderDefaults.GetDefaultDataProviders();
			// Like the defaults, this copy ignores key case, so remove name="sql" removes "SQL"
			// and adding "sql" replaces it.
			var dataProviders = new Dictionary<string, DataProviderInfo>(StringComparer.OrdinalIgnoreCase);
			foreach (var defaultProvider in defaultProviders)
			{
				dataProviders.Add(defaultProvider.Key, defaultProvider.Value);
			}
			
			// Comments, whitespace and other non-element nodes are skipped. Element names are
			// lowered, so <Add> and <CLEAR> are accepted, and any other element stops processing
			// with ConfigurationErrorsException.
			foreach (XmlNode child in section.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				var elementName = child.Name.ToLowerInvariant();
				switch (elementName)
				{
					case ElementClear:
						dataProviders.Clear();
						break;
					case ElementRemove:
						{
							var name = XmlAttributeHelper.FindAttributeIgnoreCase(child.Attributes, AttrName);
							if (!string.IsNullOrEmpty(name))
							{
								dataProviders.Remove(name);
							}
							break;
						}
					case ElementAdd:
						var dataProvider = TryCreateDataProvider(child, defaultProviders);
						if (dataProvider != null)
						{
							var dataProviderValue = dataProvider.Value;
							var key = dataProviderValue.InvariantName;
							// The indexer replaces an entry with the same name, ignoring case, so
							// a later add overrides a default or an earlier add.
							dataProviders[key] = dataProviderValue;
						}
						break;
					default:
						throw new ConfigurationErrorsException("Unknown element '" + child.Name + "' in <DataProviders> section.");
				}
			}
			// The result is a new list of the remaining values, in whatever order the dictionary
			// enumerates them.
			return new List<DataProviderInfo>(dataProviders.Values);
		}

		private DataProviderInfo? TryCreateDataProvider(XmlNode node, Dictionary<string, DataProviderInfo> defaultProviders)
		{
			try
			{
				var attributes = node.Attributes;
				var name = XmlAttributeHelper.FindAttributeIgnoreCase(attributes, AttrName);
				var type = XmlAttributeHelper.FindAttributeIgnoreCase(attributes, AttrType);
				// Both name and type are required; a missing or empty one drops the entry.
				if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(type))
				{
					return null;
				}
				var displayName = XmlAttributeHelper.FindAttributeIgnoreCase(attributes, AttrDisplayName) ?? name;
				var adapterType = XmlAttributeHelper.FindAttributeIgnoreCase(attributes, AttrAdapterType);
				var schemaProviderType = XmlAttributeHelper.FindAttributeIgnoreCase(attributes, AttrSchemaProviderType);
				var commandTextEditorType = XmlAttributeHelper.FindAttributeIgnoreCase(attributes, AttrCommandTextEditorType);
				var connectStringEditorType = XmlAttributeHelper.FindAttributeIgnoreCase(attributes, AttrConnectStringEditorType);
				// bool.Parse accepts only true or false, in any case. Any other text throws, and
				// the catch below then drops the whole entry.
				var queryDesignerSupported = XmlAttributeHelper.FindAttributeIgnoreCase(attributes, AttrQueryDesignerSupported) != null
												 ? bool.Parse(XmlAttributeHelper.FindAttributeIgnoreCase(attributes, AttrQueryDesignerSupported))
												 : DataProviderResolver.IsQueryDesignerSupported(name);
				Type commandTextEditor, connectStringEditor;
				(commandTextEditor, connectStringEditor) = DataProviderResolver.GetEditorTypes(commandTextEditorType, connectStringEditorType);
				adapterType = DataProviderResolver.ResolveAdapterAssemblyName(name, adapterType);
				schemaProviderType = DataProviderResolver.ResolveSchemaProviderAssemblyName(name, schemaProviderType);
				// Custom is decided against the built-in defaults, not the current list. So
				// re-adding SQL after a clear is still non-custom and keeps its type string
				// verbatim, while a new name such as MyProvider is custom and has its type
				// resolved by Type.GetType.
				var custom = !defaultProviders.ContainsKey(name);
				var newDataProvider = new DataProviderInfo(name, type, displayName, commandTextEditor, connectStringEditor, queryDesignerSupported, adapterType, schemaProviderType, custom);
				return newDataProvider;
			}
			catch (Exception)
			{
				// Any exception from parsing, resolution or the constructor ends here, so a bad
				// add entry is ignored instead of failing the section.
				return null;
			}
		}
	}
}
