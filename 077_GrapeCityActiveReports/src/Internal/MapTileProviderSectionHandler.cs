/*
 * Turns each MapTileProvider child element of a configuration section into a TileProviderInfo.
 * Each one holds the element's Name, DisplayName and Type attributes, plus any key/value settings
 * nested under a Settings element. Elements without a Name attribute are skipped, and the rest are
 * returned in document order as a list, duplicates included.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class MapTileProviderSectionHandler : IConfigurationSectionHandler
	{
		private const string TileProviderSectionName = "MapTileProvider";
		private const string ProviderNameAttribute = "Name";
		private const string ProviderDisplayNameAttribute = "DisplayName";
		private const string ProviderTypeAttributeName = "Type";
		private const string ProviderSettingsSectionName = "Settings";

		public object Create(object parent, object configContext, XmlNode section)
		{
			var providers = new List<TileProviderInfo>();
			var providerNodes = section.SelectNodes(TileProviderSectionName);
			if (providerNodes != null)
			{
				foreach (XmlNode providerNode in providerNodes)
				{
					// Only Name is required, and an empty Name is still accepted. A missing
					// DisplayName or Type becomes null instead of causing the provider to be
					// skipped.
					if (providerNode.Attributes != null && providerNode.Attributes[ProviderNameAttribute] != null)
					{
						var providerName = providerNode.Attributes[ProviderNameAttribute].Value;
						var providerDisplayName = providerNode.Attributes[ProviderDisplayNameAttribute] != null
							? providerNode.Attributes[ProviderDisplayNameAttribute].Value
							: null;
						var providerType = providerNode.Attributes[ProviderTypeAttributeName] != null
							? providerNode.Attributes[ProviderTypeAttributeName].Value
							: null;
						var providerInfo = new TileProviderInfo(providerName, providerDisplayName, providerType);
						providers.Add(providerInfo);

						// The XmlNode indexer returns the first child element named Settings. Its
						// entries are parsed by NameValueSectionHandler and copied into the info's
						// Settings, which is the same object already added to the list.
						var settingsSection = providerNode[ProviderSettingsSectionName];
						if (settingsSection != null)
						{
							var settingHandler = new NameValueSectionHandler();
							var settings = (System.Collections.Specialized.NameValueCollection)settingHandler.Create(parent, configContext, settingsSection);
							NameValueCollectionExtensions.SetFrom(providerInfo.Settings, settings);
						}
					}
				}
			}

			return providers;
		}
	}
}
