/*
 * Parses a configuration section into a list of TileProviderInfo objects, one for each
 * MapTileProvider child element that has a Name attribute. An optional Settings child of that
 * element is read as name/value pairs and copied into the provider's Settings.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Internal;

internal sealed class TileProviderConfigHandler : IConfigurationSectionHandler
{
    const string TileProviderSectionName = "MapTileProvider";
    const string ProviderNameAttribute = "Name";
    const string ProviderDisplayNameAttribute = "DisplayName";
    const string ProviderTypeAttributeName = "Type";
    const string ProviderSettingsSectionName = "Settings";

    /// <summary>
    /// Called by the configuration system; returns an empty list when no provider elements are
    /// present.
    /// </summary>
    public object Create(object parent, object configContext, XmlNode section)
    {
        var providers = new List<TileProviderInfo>();

        // The relative path matches only direct child elements named MapTileProvider.
        var providerNodes = section.SelectNodes(TileProviderSectionName);
        if (providerNodes != null)
        {
            foreach (XmlNode provider in providerNodes)
            {
                // Elements without a Name attribute are skipped silently.
                if (provider.Attributes != null && provider.Attributes[ProviderNameAttribute] != null)
                {
                    string name = provider.Attributes[ProviderNameAttribute].Value;
                    // DisplayName and Type are optional and stay null when absent.
                    string displayName = provider.Attributes[ProviderDisplayNameAttribute]?.Value;
                    string type = provider.Attributes[ProviderTypeAttributeName]?.Value;
                    var info = new TileProviderInfo(name, displayName, type);
                    providers.Add(info);

                    // The element indexer returns the first child element named Settings, or null.
                    XmlElement settings = provider[ProviderSettingsSectionName];

                    if (settings != null)
                    {
                        // The standard handler turns the add, remove and clear children into a
                        // NameValueCollection.
                        NameValueSectionHandler defaultSectionHandler = new NameValueSectionHandler();
                        var values = (NameValueCollection)defaultSectionHandler.Create(parent, configContext, settings);

                        NameValueCollectionExtensions.SetFrom(info.Settings, values);
                    }
                }
            }
        }

        return providers;
    }
}
