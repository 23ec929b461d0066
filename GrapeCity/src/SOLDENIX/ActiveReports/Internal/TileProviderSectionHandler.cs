/*
 * Turns a configuration section into a list of TileProviderInfo, one per MapTileProvider child
 * element that has a Name attribute. DisplayName and Type are optional and become null when
 * absent. A nested Settings element is parsed as a standard name-value section and copied into
 * that provider's Settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class TileProviderSectionHandler : IConfigurationSectionHandler
	{
		private const string TileProviderSectionName = "MapTileProvider";
		private const string ProviderNameAttribute = "Name";
		private const string ProviderDisplayNameAttribute = "DisplayName";
		private const string ProviderTypeAttributeName = "Type";
		private const string ProviderSettingsSectionName = "Settings";

		public object Create(object parent, object configContext, XmlNode section)
		{
			List<TileProviderInfo> results = new List<TileProviderInfo>();
			// Only direct MapTileProvider children are selected, and elements without a Name
			// attribute are skipped silently.
			XmlNodeList nodeList = section.SelectNodes(TileProviderSectionName);
			if (nodeList != null)
			{
				foreach (XmlNode node in nodeList)
				{
					if (node.Attributes != null && node.Attributes[ProviderNameAttribute] != null)
					{
						string name = node.Attributes[ProviderNameAttribute].Value;
						string displayName = node.Attributes[ProviderDisplayNameAttribute] != null ? node.Attributes[ProviderDisplayNameAttribute].Value : null;
						string type = node.Attributes[ProviderTypeAttributeName] != null ? node.Attributes[ProviderTypeAttributeName].Value : null;
						TileProviderInfo providerInfo = new TileProviderInfo(name, displayName, type);
						results.Add(providerInfo);

						XmlElement settings = node[ProviderSettingsSectionName];
						if (settings != null)
						{
							//settings should be a name-value collection
							NameValueSectionHandler handler = new NameValueSectionHandler();
							// NameValueSectionHandler builds the collection from the add, remove
							// and clear elements inside Settings; a malformed element there throws
							// out of Create.
							NameValueCollection nameValueSettings = (NameValueCollection)handler.Create(parent, configContext, settings);
							providerInfo.Settings.SetFrom(nameValueSettings);
						}
					}
				}
			}
			return results;
		}
	}
}
