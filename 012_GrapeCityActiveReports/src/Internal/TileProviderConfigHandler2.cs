/*
 * Builds the list of map tile providers by starting from the built-in defaults in
 * TileProvidersManager and applying the configuration section's child elements in document order.
 * Create walks the section: each "add" element either creates a new TileProviderInfo or overwrites
 * fields and settings on a built-in provider of the same name, and "clear" empties the list so
 * far. GetTileSettings turns an add element's optional Settings child into key/value pairs that
 * are merged into the provider. Any other element name raises ConfigurationErrorsException.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class TileProviderConfigHandler2 : IConfigurationSectionHandler
    {
        #region constants
        private const string ElementAdd = "add";
        private const string ElementClear = "clear";
        private const string ElementSettings = "Settings";

        private const string AttrName = "name";
        private const string AttrDisplayName = "displayName";

        private const string AttrType = "type";
        private const string AttrKey = "key";
        private const string AttrValue = "value";
        #endregion

        /// <summary>
        /// Combines the default TileProviderInfo with what is configued in the configuration file.
        /// </summary>
        /// <param name="parent">The parent object.</param>
        /// <param name="configContext">The configuration context object.</param>
        /// <param name="section">The section XmlNode.</param>
        /// <returns>The combined list of TileProviderInfo items.</returns>
        public object Create(object parent, object configContext, XmlNode section)
        {
            // The default providers are used twice: as the starting list, and as the lookup that
            // tells overrides of built-in names apart from new entries.
            var defaultConfig = new TileProvidersManager();
            var tileProviders = defaultConfig.Providers.ToList();

            foreach (XmlNode child in section)
            {
                // Comments, whitespace and other non-element nodes are ignored, so only element
                // names can trigger the unknown-element error below.
                if (child.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (child.Name == ElementAdd)
                {
                    //add section
                    var tileName = child.Attributes.FindAttributeIgnoreCase(AttrName);
                    var displayName = child.Attributes.FindAttributeIgnoreCase(AttrDisplayName);
                    var type = child.Attributes.FindAttributeIgnoreCase(AttrType);
                    // && binds tighter than ||, so an entry is skipped when its name is empty, or
                    // when displayName or type is missing and the name matches no built-in
                    // provider. For example, an add with a built-in name and only a Settings child
                    // is kept as a partial override, while the same add with an unknown name is
                    // dropped.
                    if (string.IsNullOrEmpty(tileName) ||
                        (string.IsNullOrEmpty(displayName) || string.IsNullOrEmpty(type)) &&
                        defaultConfig.Providers.All(tile => tile.Name != tileName))
                    {
                        continue;
                    }
                    var info = new TileProviderInfo(tileName, displayName, type);
                    // Only the first child element named exactly "Settings" is read; the indexer
                    // matches element names case-sensitively.
                    var tileSettings = child[ElementSettings];
                    if (tileSettings != null)
                    {
                        var settings = GetTileSettings(tileSettings);
                        info.Settings.SetFrom(settings);
                    }

                    // The match is an exact, case-sensitive name comparison against the built-in
                    // providers only. An add whose name is not built-in is appended as a new entry
                    // even if an earlier add used the same name.
                    var duplicate = defaultConfig.Providers.FirstOrDefault(tile => tile.Name == tileName);
                    if (duplicate != null)
                    {
                        //flush
                        if (!string.IsNullOrWhiteSpace(info.DisplayName))
                        {
                            duplicate.DisplayName = info.DisplayName;
                        }
                        if (!string.IsNullOrWhiteSpace(info.AssemblyQualifiedName))
                        {
                            duplicate.AssemblyQualifiedName = info.AssemblyQualifiedName;
                        }

                        duplicate.Settings.SetFrom(info.Settings);
                        // The list may no longer hold the built-in entry after a preceding clear;
                        // in that case the updated entry is appended at the end, after anything
                        // added since the clear.
                        if (!tileProviders.Contains(duplicate))
                        {
                            tileProviders.Add(duplicate);
                        }
                    }
                    else
                    {
                        tileProviders.Add(info);
                    }
                }
                else if (child.Name == ElementClear)
                {
                    // Entries dropped here can come back only through later add elements, so a
                    // section that starts with clear lists exactly the providers it adds.
                    tileProviders.Clear();
                }
                else
                {
                    throw new ConfigurationErrorsException("Unknown element '" + child.Name + "' in <" + section.Name + ">.");
                }
            }
            return tileProviders;
        }

        /// <summary>
        /// Collects the add key/value pairs of a Settings element. Pairs with an empty key or value
        /// are skipped, and a repeated key replaces the earlier value, because the indexer set
        /// overwrites rather than appends.
        /// </summary>
        private NameValueCollection GetTileSettings(XmlNode settingsSection)
        {
            var settings = new NameValueCollection();
            foreach (XmlNode child in settingsSection)
            {
                if (child.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (child.Name == ElementAdd)
                {
                    var key = child.Attributes.FindAttributeIgnoreCase(AttrKey);
                    var value = child.Attributes.FindAttributeIgnoreCase(AttrValue);
                    if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
                    {
                        continue;
                    }

                    settings[key] = value;
                }
                else
                {
                    throw new ConfigurationErrorsException("Unknown element '" + child.Name + "' in <" + settingsSection.Name + ">.");
                }
            }

            return settings;
        }
    }
}
