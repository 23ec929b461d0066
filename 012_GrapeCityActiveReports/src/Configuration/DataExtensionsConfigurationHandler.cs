/*
 * Produces the list of data provider descriptions by starting from the built-in defaults and
 * layering the section's Extension elements on top. Create walks the child nodes, ignores any not
 * named Extension, and asks TryCreateDataProvider to turn each into a DataProviderInfo. A result
 * whose invariant name matches an existing entry replaces it, and extensions that cannot be built
 * are dropped without any error.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Configuration
{
	/// <summary>
	/// Handles the DataExtensions.
	/// </summary>
	sealed class DataExtensionsConfigurationHandler : IConfigurationSectionHandler
	{
		const string ExtensionNodeName = "Extension";
		const string NameAttributeName = "Name";
		const string TypeAttributeName = "Type";
		const string AdapterTypeAttributeName = "AdapterType";
		const string SchemaProviderTypeAttributeName = "SchemaProviderType";
		const string QueryDesignerSupportedAttributeName = "QueryDesignerSupported";
		const string DisplayNameAttributeName = "DisplayName";
		const string CommandTextEditorTypeName = "CommandTextEditorType";
		const string ConnectStringEditorTypeName = "ConnectStringEditorType";

		public object Create(object parent, object configContext, XmlNode section)
		{
			var dataProviders = DataProviderDefaults.GetDefaultDataProviders();

			// Load custom data providers
			foreach (XmlNode node in section.ChildNodes)
			{
				if (node.Name != ExtensionNodeName)
					continue;

				var dataProvider = TryCreateDataProvider(node);
				if (dataProvider.HasValue)
				{
					var name = dataProvider.Value.InvariantName;
					// Either way, the entry for this name ends up holding the custom provider
					// rather than the default or an earlier extension.
					if (dataProviders.ContainsKey(name))
						dataProviders.Remove(name);

					dataProviders[name] = dataProvider.Value;
				}
			}

			return dataProviders.Values.ToList();
		}

		private DataProviderInfo? TryCreateDataProvider(XmlNode extensionNode)
		{
			// Any exception while reading attributes or resolving types is caught below, and the
			// extension is ignored by returning null.
			try
			{
				var xmlAttributes = extensionNode.Attributes;
				var name = xmlAttributes[NameAttributeName]?.Value;
				var type = xmlAttributes[TypeAttributeName]?.Value;
				// Name and Type are required; without either, the extension is ignored.
				if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(type))
					return null;

				// DisplayName falls back to Name when the attribute is absent.
				var displayName = xmlAttributes[DisplayNameAttributeName]?.Value ?? name;
				var adapterName = xmlAttributes[AdapterTypeAttributeName]?.Value;
				var schemaProviderName = xmlAttributes[SchemaProviderTypeAttributeName]?.Value;
				var commandTextEditorName = xmlAttributes[CommandTextEditorTypeName]?.Value;
				var connectStringEditorName = xmlAttributes[ConnectStringEditorTypeName]?.Value;
				// An explicit QueryDesignerSupported value goes through bool.Parse, so anything
				// other than true or false (in any case) throws and drops the whole extension;
				// when the attribute is absent, support is decided from the provider name.
				var isQuerySupported = xmlAttributes[QueryDesignerSupportedAttributeName] != null
					? bool.Parse(xmlAttributes[QueryDesignerSupportedAttributeName].Value)
					: DataProviderUtils.IsQueryDesignerSupported(name);

				var (commandTextEditorType, connectStringEditorType) = DataProviderUtils.GetEditorTypes(commandTextEditorName, connectStringEditorName);
				// Adapter and schema provider names are resolved against the provider name, with
				// the attribute value, possibly null, as input.
				adapterName = DataProviderUtils.ResolveAdapterAssemblyName(name, adapterName);
				schemaProviderName = DataProviderUtils.ResolveSchemaProviderAssemblyName(name, schemaProviderName);

				return new DataProviderInfo(
					name,
					type,
					displayName,
					commandTextEditorType,
					connectStringEditorType,
					isQuerySupported,
					adapterName,
					schemaProviderName,
					true);
			}
			catch (Exception) { }

			return null;
		}
	}
}
