/*
 * Reads the Extensions sections and appSettings through a ConfigurationSectionLoader that is given
 * a fixed map from section name to handler type; it serves as the second step of
 * ReportingConfiguration's fallback. Each property loads one section and casts it, so a null or
 * differently typed result yields null. Font settings come from Extensions/FontFactory and are
 * parsed by LegacyFontFactoryHandler, whose element layout differs from the FontSettings section.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    ///  Configuration of the ActiveReportsConfiguration sections Extensions and appSettings.
    /// </summary>
    internal class LegacyConfigurationManager : IConfigurationManager
    {
        private const string ReportItemsSectionName = "Extensions/ReportItems";

        private const string AppSettingsSectionName = "appSettings";

        private const string DataExtensionsSectionName = "Extensions/Data";

        private const string MapTileProvidersSectionName = "Extensions/MapTileProviders";

        private const string FontFactorySectionName = "Extensions/FontFactory";

        private readonly ConfigurationSectionLoader _loader;

        /// <summary>
        /// Shared by all instances and filled once by the static constructor; an exception there is
        /// swallowed and leaves the map holding only the entries added before it.
        /// </summary>
        private static readonly Dictionary<string, System.Type> ConfigurationHandlers;

        static LegacyConfigurationManager()
        {
            ConfigurationHandlers = new Dictionary<string, System.Type>();
            // Issues during the static ctor do not produce nice exceptions
            // better to let individual settings handle what is wrong
            try
            {
                ConfigurationHandlers.Add(AppSettingsSectionName, typeof(AppSettingsSectionHandler));
                ConfigurationHandlers.Add(ReportItemsSectionName, typeof(ReportItemsConfigurationSectionHandler));
                ConfigurationHandlers.Add(DataExtensionsSectionName, typeof(DataExtensionsConfigurationHandler));
                ConfigurationHandlers.Add(MapTileProvidersSectionName, typeof(TileProviderConfigHandler));
                ConfigurationHandlers.Add(FontFactorySectionName, typeof(LegacyFontFactoryHandler));
            }
            catch { }
        }

        public LegacyConfigurationManager(IConfigurationProvider provider = null)
        {
            _loader = new ConfigurationSectionLoader(provider, ConfigurationHandlers);
        }

        public ReportItemsConfigurationDictionary ReportItems => _loader.LoadSection(ReportItemsSectionName) as ReportItemsConfigurationDictionary;

        /// <summary>
        /// Only a concrete List&lt;DataProviderInfo&gt; passes the cast; other IList types give
        /// null.
        /// </summary>
        public IList<DataProviderInfo> DataProviders => _loader.LoadSection(DataExtensionsSectionName) as List<DataProviderInfo>;

        /// <summary>
        /// appSettings is returned as loaded, with no merging, unlike the two-section Settings of
        /// ActiveReportsConfigurationManager.
        /// </summary>
        public NameValueCollection Settings => _loader.LoadSection(AppSettingsSectionName) as NameValueCollection;

        public IEnumerable<TileProviderInfo> TileProviders => _loader.LoadSection(MapTileProvidersSectionName) as IList<TileProviderInfo>;

        public FontsConfiguration FontFactory => _loader.LoadSection(FontFactorySectionName) as FontsConfiguration;
    }
}
