/*
 * Reads report configuration from the XML text of an IConfigurationProvider and exposes each known
 * section as a typed object built on first use. A section property calls GetSectionObject, which
 * looks the section path up in the static handler table, parses the provider's Content into an
 * XmlDocument, selects the first node at that path, and passes it to a newly created
 * IConfigurationSectionHandler. The result is cached in an instance field. Most properties
 * substitute an empty object when the section is absent or fails, and that substitute is cached as
 * well, so later changes to the provider's content are not seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Provides access to the various parts of the report configuration file.
    /// </summary>
    /// <remarks>
    /// This class cannot be inherited.
    /// </remarks>
    public sealed class ReportingConfiguration : IConfigurationManager
    {
        private const string ReportItemsSectionName = "Extensions/ReportItems";
        private const string AppSettingsSectionName = "appSettings";
        private const string RenderingExtensionsSectionName = "Extensions/Render";
        private const string DataExtensionsSectionName = "Extensions/Data";
        private const string MapTileServerSectionName = "MapTileServerConfiguration";
        private const string MapTileProvidersSectionName = "Extensions/MapTileProviders";
        private const string FontFactorySectionName = "Extensions/FontFactory";

        /// <summary>
        /// Maps each section path to its handler type; shared by all instances and filled once by
        /// the static constructor.
        /// </summary>
        private static readonly Dictionary<string, Type> _configurationSections;

        private readonly IConfigurationProvider _configurationProvider;

        private RenderingExtensionInfoCollection _extensions;
        private ReportItemsConfigurationDictionary _reportItems;
        private ReportsCore.Configuration.MapTileServerConfiguration _mapTileServerConfiguration;
        private NameValueCollection _settings;
        private DataProviderInfoCollection _dataProviders;
        private IList<TileProviderInfo> _tileProviders;
        private FontsConfiguration _fonts;

        static ReportingConfiguration()
        {
            _configurationSections = new Dictionary<string, Type>();
            // Any exception while registering handlers is swallowed so type initialization cannot
            // fail; the table may then be partly filled, and paths missing from it resolve to
            // null.
            try
            {
                InitSections();
            }
            catch { }
        }

        private static void InitSections()
        {
            _configurationSections.Add(AppSettingsSectionName, typeof(AppSettingsSectionHandler));
            _configurationSections.Add(ReportItemsSectionName, typeof(ReportItemsSectionHandler));
            _configurationSections.Add(RenderingExtensionsSectionName, typeof(RenderingExtensionsSectionHandler));
            _configurationSections.Add(DataExtensionsSectionName, typeof(DataProviderSectionHandler));
            _configurationSections.Add(MapTileServerSectionName, typeof(MapTileServerSectionHandler));
            _configurationSections.Add(MapTileProvidersSectionName, typeof(TileProviderSectionHandler));
            _configurationSections.Add(FontFactorySectionName, typeof(FontsSectionHandler));
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ReportingConfiguration class.
        /// </summary>
        public ReportingConfiguration(IConfigurationProvider provider = null)
        {
            // With no provider given, DefaultConfigurationProvider supplies the content.
            _configurationProvider = provider ?? new DefaultConfigurationProvider();
        }

        #endregion

        /// <summary>
        /// Gets the ReportItems configuration data.
        /// </summary>
        public ReportItemsConfigurationDictionary ReportItems
        {
            get
            {
                if (_reportItems == null)
                {
                    // A missing or unreadable section yields an empty dictionary with zero names
                    // and zero types, so callers never get null.
                    _reportItems = GetSectionObject(ReportItemsSectionName) as ReportItemsConfigurationDictionary ??
                                   new ReportItemsConfigurationDictionary(new string[0], new Type[0]);
                }
                return _reportItems;
            }
        }

        /// <summary>
        /// Gets the AppSettings configuration data.
        /// </summary>
        public NameValueCollection Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = GetSectionObject(AppSettingsSectionName) as NameValueCollection ??
                                new NameValueCollection();
                }
                return _settings;
            }
        }

        /// <summary>
        /// Rendering extensions.
        /// </summary>
        public RenderingExtensionInfoCollection RenderingExtensions => _extensions ?? (_extensions = GetSectionObject(RenderingExtensionsSectionName) as RenderingExtensionInfoCollection ?? new RenderingExtensionInfoCollection());

        /// <summary>
        /// Data providers.
        /// </summary>
        public DataProviderInfoCollection DataProviders
        {
            get
            {
                if (_dataProviders == null)
                {
                    // The as-cast turns a missing section or a handler result of another type into
                    // null, which triggers the built-in provider list below.
                    _dataProviders = GetSectionObject(DataExtensionsSectionName) as DataProviderInfoCollection;
                    if (_dataProviders == null)
                    {
                        _dataProviders = new DataProviderInfoCollection();
                        // With no configuration content at all, both the default and the
                        // additional data providers are registered; with content present but no
                        // usable Data section, only the defaults are. Either way the Values of the
                        // returned dictionary are copied into a new collection.
                        var dataProviders =
                            (string.IsNullOrEmpty(_configurationProvider.Content)
                                ? DataProviderSectionHandler.GetDefaultAndAdditionalDataProviders()
                                : DataProviderSectionHandler.GetDefaultDataProviders()).Values;
                        foreach (var dp in dataProviders)
                        {
                            _dataProviders.Add(dp);
                        }
                    }
                }

                return _dataProviders;
            }
        }

        /// <summary>
        /// Toolbox items for adding custom report items.
        /// </summary>
        public ICollection ToolboxItems
        {
            // CustomItemDesigners is always null in this class, so this always returns an empty
            // ToolboxItemConfigCollection.
            get { return CustomItemDesigners?.GetToolboxItems() ?? new ToolboxItemConfigCollection(new ToolboxItemConfig[0]); }
        }

        /// <summary>
        /// Unlike most section properties this has no empty substitute: a missing section returns
        /// null, and because ?? stores nothing for null, the lookup and parse are repeated on every
        /// access.
        /// </summary>
        [Obsolete("Use TileProviders instead")]
        public ReportsCore.Configuration.MapTileServerConfiguration MapTileServerConfiguration => _mapTileServerConfiguration ??
                                                                                       (_mapTileServerConfiguration =
                                                                                           GetSectionObject(MapTileServerSectionName) as
                                                                                               ReportsCore.Configuration.MapTileServerConfiguration);

        /// <summary>
        /// Provides tile providers for rendering map.
        /// </summary>
        public IEnumerable<TileProviderInfo> TileProviders =>
            _tileProviders ?? (_tileProviders =
                GetSectionObject(MapTileProvidersSectionName) as IList<TileProviderInfo> ??
                new List<TileProviderInfo>());

        /// <summary>
        /// Font configuration.
        /// </summary>
        public FontsConfiguration FontFactory => _fonts ?? (_fonts = GetSectionObject(FontFactorySectionName) as FontsConfiguration);

        /// <summary>
        /// Gets type list for designer of provided configuration
        /// </summary>
        public CustomDesignerConfigurationDictionary CustomItemDesigners => null;

        #region Private Methods

        /// <summary>
        /// Creates instance of configuration section using its registered section handler.
        /// </summary>
        /// <param name="sectionName">Name of the section in configuration file.</param>
        /// <returns>Returns instance of configuration section, or null when the section is not registered.</returns>
        private object GetSectionObject(string sectionName)
        {
            Type sectionType;
            // Unregistered paths return null without reading the provider's content.
            return _configurationSections.TryGetValue(sectionName, out sectionType) ? GetSectionObject(sectionName, sectionType) : null;
        }

        /// <summary>
        /// Gets custom configuration section using specific section type.
        /// </summary>
        /// <param name="sectionName">Name of the section in configuration file.</param>
        /// <param name="sectionType">Type of the specific section handler.</param>
        /// <returns>Returns instance of configuration section.</returns>
        private object GetSectionObject(string sectionName, Type sectionType)
        {
            if (sectionType == null)
            {
                return null;
            }

            // Each call loads and parses the whole provider content again; the caching in the
            // properties limits this to one parse per section that produces a value.
            var node = GetNode(sectionName);
            if (node != null)
            {
                try
                {
                    // Any handler failure is swallowed and treated like a missing section, so the
                    // calling property falls back to its default.
                    return CreateConfigurationSection(sectionType, node);
                }
                catch { }
            }

            return null;
        }

        private static object CreateConfigurationSection(Type configurationSectionType, XmlNode node)
        {
            // A fresh handler is created for each lookup and called with null parent and context;
            // a type that does not implement IConfigurationSectionHandler gives null.
            return (Activator.CreateInstance(configurationSectionType) as IConfigurationSectionHandler)?.Create(null, null, node);
        }

        private XmlNode GetNode(string pathToConfigurationSection)
        {
            // Null or empty content means no configuration, so every section lookup reports
            // missing.
            if (_configurationProvider == null || string.IsNullOrEmpty(_configurationProvider.Content))
            {
                return null;
            }

            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(_configurationProvider.Content);
                // The leading // matches the path at any depth, so for "Extensions/Render" the
                // first Render element whose parent is an Extensions element is returned, whatever
                // the root element is; later matches are ignored.
                return doc.SelectSingleNode("//" + pathToConfigurationSection);
            }
            catch (XmlException)
            {
                // Only malformed XML is caught here and reported as a missing section.
                return null;
            }
        }
        #endregion
    }
}
#pragma warning restore 1591
