/*
 * Reads the ActiveReportsConfig sections through a ConfigurationSectionLoader that is given a
 * fixed map from section path to handler type. Each property loads one section and casts the
 * result to the expected type, so a null or differently typed result yields null, which lets
 * ReportingConfiguration fall back. Settings merges two sections, ActiveReportsConfig/Settings and
 * ActiveReportsConfig.Desktop/Settings, which share one handler type.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Configuration manager for ActiveReportsConfig sections Settings, CustomReportItems, DataProviders, FontSettings and MapTileProviders
    /// </summary>
    internal class ActiveReportsConfigurationManager : IConfigurationManager
    {
        private const string DataProvidersSectionName = "ActiveReportsConfig/DataProviders";
        private const string FontSettingsSectionName = "ActiveReportsConfig/FontSettings";
        private const string SettingsSectionName = "ActiveReportsConfig/Settings";
        private const string DesktopSettingsSectionName = "ActiveReportsConfig.Desktop/Settings";
        private const string CustomReportItemsSectionName = "ActiveReportsConfig/CustomReportItems/RuntimeComponents";
        private const string MapTileProvidersSettingsSectionName = "ActiveReportsConfig/MapTileProviders";
        private readonly ConfigurationSectionLoader _loader;
        /// <summary>
        /// Shared by all instances and filled once by the static constructor; an exception there is
        /// swallowed and leaves the map holding only the entries added before it.
        /// </summary>
        private static readonly Dictionary<string, Type> ConfigurationHandlers;

        static ActiveReportsConfigurationManager()
        {
            ConfigurationHandlers = new Dictionary<string, Type>();
            // Issues during the static ctor do not produce nice exceptions
            // better to let individual settings handle what is wrong
            try
            {
                ConfigurationHandlers.Add(DataProvidersSectionName, typeof(DataProvidersSectionHandler2));
                ConfigurationHandlers.Add(FontSettingsSectionName, typeof(FontSettingsSectionHandler));
                ConfigurationHandlers.Add(SettingsSectionName, typeof(ApplicationSettingsConfigurationHandler));
                ConfigurationHandlers.Add(DesktopSettingsSectionName, typeof(ApplicationSettingsConfigurationHandler));
                ConfigurationHandlers.Add(CustomReportItemsSectionName, typeof(ReportItemsSectionHandler));
                ConfigurationHandlers.Add(MapTileProvidersSettingsSectionName, typeof(TileProviderConfigHandler2));
            }
            catch { }
        }

        public ActiveReportsConfigurationManager(IConfigurationProvider provider = null)
        {
            _loader = new ConfigurationSectionLoader(provider, ConfigurationHandlers);
        }

        public ReportItemsConfigurationDictionary ReportItems => _loader.LoadSection(CustomReportItemsSectionName) as ReportItemsConfigurationDictionary;

        /// <summary>
        /// The cast is to the concrete List&lt;DataProviderInfo&gt;, so any other IList
        /// implementation returned by the handler comes out as null.
        /// </summary>
        public IList<DataProviderInfo> DataProviders => _loader.LoadSection(DataProvidersSectionName) as List<DataProviderInfo>;

        /// <summary>
        /// ActiveReportsConfig/Settings is merged first, so its non-empty values win over the
        /// Desktop section for the same key.
        /// </summary>
        public NameValueCollection Settings => CombineNameValueCollection(
            () => _loader.LoadSection(SettingsSectionName) as NameValueCollection,
            () => _loader.LoadSection(DesktopSettingsSectionName) as NameValueCollection);

        public IEnumerable<TileProviderInfo> TileProviders => _loader.LoadSection(MapTileProvidersSettingsSectionName) as IList<TileProviderInfo>;

        public FontsConfiguration FontFactory => _loader.LoadSection(FontSettingsSectionName) as FontsConfiguration;

        /// <summary>
        /// Merges the collections in order and copies a key only while the result holds no
        /// non-empty value for it, so the earliest non-empty value wins. For example, Settings
        /// {A=1, B=""} and Desktop {A=2, B=3, C=4} give {A=1, B=3, C=4}. A provider that throws is
        /// skipped. An empty merge returns null rather than an empty collection, so the caller
        /// treats the settings as absent.
        /// </summary>
        private static NameValueCollection CombineNameValueCollection(params Func<NameValueCollection>[] providers)
        {
            var result = new NameValueCollection();
            foreach (var provider in providers)
            {
                try
                {
                    var collection = provider.Invoke();
                    if (collection != null)
                    {
                        for (int i = 0; i < collection.Count; i++)
                        {
                            if (string.IsNullOrEmpty(result[collection.GetKey(i)]))
                            {
                                result[collection.GetKey(i)] = collection[i];
                            }
                        }
                    }
                }
                catch { }
            }

            if (result.Count <= 0)
            {
                return null;
            }

            return result;
        }
    }
}
