/*
 * Wraps a runtime reporting configuration for the designer. Settings, report items, fonts and tile
 * providers pass straight through to the wrapped manager. Report types, wizard data source types
 * and custom item designers are read from the XML text held by the configuration provider. Each of
 * these three lookups searches first for the newer section path and then for the older one, and
 * hands the node it finds to the matching IConfigurationSectionHandler; the first non-null result
 * is cached in a field. The data provider list is trimmed of four providers unless the designer
 * runs packaged or the provider content is non-empty.
 */
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Configuration;
using System.Collections.Specialized;
using System.Xml;
using System.ComponentModel;
using System;
using System.IO;


namespace GrapeCity.ActiveReports.Design.Configuration
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class DesignReportingConfiguration : GrapeCity.ActiveReports.Configuration.IConfigurationManager,
        IDesignConfiguration
    {
        /// <summary>
        /// Source of every pass-through member and of the data provider list that DataProviders may
        /// filter.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Configuration.IConfigurationManager _reportingConfiguration;
        /// <summary>
        /// Supplies the raw XML in Content; GetNode parses it on every section lookup, and a null
        /// provider or empty Content makes each lookup return null.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Configuration.IConfigurationProvider _provider;

        #region ItemDesigners

        /// <summary>
        /// Extensions/ReportItemDesigner
        /// </summary>
        private const string LegacyReportItemDesignerSectionName = "Extensions/ReportItemDesigner";

        /// <summary>
        /// Configuration/ActiveReportsConfig.Desktop/CustomReportItems
        /// We use the DesignComponents rather than RuntimeComponents,
        /// so the 'ComponentTypes' attribute in the config file is ignored.
        /// </summary>
        private const string NewReportItemDesignerSectionName = "Configuration/ActiveReportsConfig.Desktop/CustomReportItems/DesignComponents";
        /// <summary>
        /// Cached result of CustomItemDesigners; once the getter has run it is never null, because
        /// the getter falls back to the built-in defaults.
        /// </summary>
        private CustomDesignerConfigurationDictionary _customDesignerConfigurationDictionary;

        #endregion

        #region WizardConfigurations

        /// <summary>
        /// Filled lazily by their getters. A null result is not stored, so while neither section is
        /// found each read repeats the XML parse and both lookups.
        /// </summary>
        private ReportTypesConfiguration _reportTypesConfiguration;
        private ReportWizardDataSourceTypesConfiguration _reportWizardDataSourceTypesConfiguration;

        /// <summary>
        /// Extensions/ReportTypes
        /// </summary>
        private const string LegacyReportTypesSectionName = "ReportTypes";

        /// <summary>
        /// Configuration/ActiveReportsConfig.Desktop/ReportWizardReportTypes
        /// </summary>
        private const string NewReportTypesSectionName = "Configuration/ActiveReportsConfig.Desktop/ReportWizardReportTypes";

        /// <summary>
        /// Extensions/DataSourceTypes
        /// </summary>
        private const string LegacyDataSourceTypesSectionName = "DataSourceTypes";

        /// <summary>
        /// Configuration/ActiveReportsConfig.Desktop/ReportWizardDataSourceTypes
        /// </summary>
        private const string NewDataSourceTypesSectionName = "Configuration/ActiveReportsConfig.Desktop/ReportWizardDataSourceTypes";
        #endregion

        // The name of the excel data provider
        private const string ExcelProviderName = "EXCEL";

        // The name of the MySql provider
        private const string MySqlProviderName = "MYSQL";

        // The name of the Npgsql provider
        private const string PgProviderName = "POSTGRESQL";

        // The name of the Sqlite provider
        private const string SqliteProviderName = "SQLITE";

        /// <summary>
        /// Both references are kept as given; GetNode returns null for a null provider rather than
        /// throwing.
        /// </summary>
        public DesignReportingConfiguration(
            GrapeCity.ActiveReports.Configuration.IConfigurationManager reportingConfiguration, GrapeCity.ActiveReports.Configuration.IConfigurationProvider provider)
        {
            _reportingConfiguration = reportingConfiguration;
            _provider = provider;
        }

        public ReportItemsConfigurationDictionary ReportItems { get { return _reportingConfiguration.ReportItems; } }

        /// <summary>
        /// Remove EXCEL/MYSQL/POSTGRESQL/SQLITE Providers based on the mode.<br></br>
        /// The ReportProvidersInfoSection is excluded from the process of detele.<br></br>
        /// </summary>
        public IList<DataProviderInfo> DataProviders
        {
            // The package check comes first: a registered IPackageService returns the wrapped list
            // unchanged. Non-empty provider content also returns it unchanged, and only the
            // remaining case filters.
            get
            {
                //Trim these providers in the merged version from MS(Web).Only include them in packaged version 
                bool isPackaged = GlobalServices.Instance.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)) != null;
                if (isPackaged)
                {
                    return _reportingConfiguration.DataProviders;
                }
                //Not web 
                if (!isPackaged && !string.IsNullOrEmpty(_provider.Content))
                {
                    return _reportingConfiguration.DataProviders;
                }
                // InvariantName is compared with string.Equals, which is ordinal and
                // case-sensitive, so an entry named "MySql" stays while "MYSQL" is dropped. Every
                // call builds a new list.
                return _reportingConfiguration.DataProviders
                    .Where(x => !x.InvariantName.Equals(ExcelProviderName) &&
                        !x.InvariantName.Equals(MySqlProviderName) &&
                        !x.InvariantName.Equals(PgProviderName) &&
                        !x.InvariantName.Equals(SqliteProviderName))
                    .ToList();
            }
        }

        public ReportTypesConfiguration ReportTypesConfiguration
        {
            get
            {
                // NewReportTypesConfigurationHandler returns an object whenever it gets a node, so
                // the legacy section is read only when the newer node is absent. A
                // ConfigurationErrorsException for an unknown element in the newer section passes
                // out of this getter.
                if (_reportTypesConfiguration == null)
                {
                    _reportTypesConfiguration = GetSectionObject(NewReportTypesSectionName, typeof(NewReportTypesConfigurationHandler)) as ReportTypesConfiguration;
                    if (_reportTypesConfiguration == null)
                    {
                        // The legacy handler also returns an object for any node it receives, with
                        // an empty ReportTypes list when no entry parses.
                        _reportTypesConfiguration = GetSectionObject(LegacyReportTypesSectionName, typeof(LegacyReportTypesConfigurationHandler)) as ReportTypesConfiguration;
                    }
                }
                return _reportTypesConfiguration;
            }
        }

        public ReportWizardDataSourceTypesConfiguration ReportWizardDataSourceTypesConfiguration
        {
            get
            {
                // Same newer-then-legacy lookup as ReportTypesConfiguration, using the data source
                // type handlers; an exception from the newer handler likewise leaves this getter.
                if (_reportWizardDataSourceTypesConfiguration == null)
                {
                    _reportWizardDataSourceTypesConfiguration = GetSectionObject(NewDataSourceTypesSectionName, typeof(NewDataSourceTypesConfigurationHandler)) as ReportWizardDataSourceTypesConfiguration;
                    if (_reportWizardDataSourceTypesConfiguration == null)
                    {
                        _reportWizardDataSourceTypesConfiguration = GetSectionObject(LegacyDataSourceTypesSectionName, typeof(LegacyDataSourceTypesConfigurationHandler)) as ReportWizardDataSourceTypesConfiguration;
                    }
                }
                return _reportWizardDataSourceTypesConfiguration;
            }
        }

        /// <summary>
        /// Load the ItemDesigners info from the .config file.
        /// </summary>
        public CustomDesignerConfigurationDictionary CustomItemDesigners
        {
            get
            {
                // The newer handler returns null when the found node is not an XmlElement, which
                // also sends the lookup on to the legacy section below.
                if (_customDesignerConfigurationDictionary == null)
                {
                    _customDesignerConfigurationDictionary =
                        GetSectionObject(NewReportItemDesignerSectionName, typeof(NewReportItemDesignerExtensionsConfigurationHandler)) as CustomDesignerConfigurationDictionary;
                }

                if (_customDesignerConfigurationDictionary == null)
                {
                    _customDesignerConfigurationDictionary =
                        GetSectionObject(LegacyReportItemDesignerSectionName, typeof(LegacyReportItemDesignerExtensionsConfigurationHandler)) as CustomDesignerConfigurationDictionary;
                }

                // If there are no custom report designers then pass a new instance...
                if (_customDesignerConfigurationDictionary == null)
                {
                    // Reached when neither section is found or the provider has no content. The
                    // cached dictionary then holds only the eight built-in designers.
                    _customDesignerConfigurationDictionary = new CustomDesignerConfigurationDictionary(GetDefaultConfigs());
                }

                return _customDesignerConfigurationDictionary;
            }
        }

        /// <summary>
        /// Returns null when the handler type is null or no node matches sectionName. It also
        /// returns null when the created instance is not an IConfigurationSectionHandler. Otherwise
        /// it returns whatever the handler's Create builds from the node. The handler type needs a
        /// public parameterless constructor for Activator.CreateInstance.
        /// </summary>
        private object GetSectionObject(string sectionName, Type sectionHandlerType)
        {
            if (sectionHandlerType == null)
                return null;

            var node = GetNode(sectionName);
            if (node != null)
            {
                var configurationSectionHandler = Activator.CreateInstance(sectionHandlerType) as System.Configuration.IConfigurationSectionHandler;
                if (configurationSectionHandler != null)
                {
                    // Parent and context are passed as null; the handlers in this namespace read
                    // only the section node.
                    return configurationSectionHandler.Create(null, null, node);
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the whole provider content on each call and returns the first node matching "//"
        /// plus nodeName. A path such as
        /// Configuration/ActiveReportsConfig.Desktop/ReportWizardReportTypes therefore matches at
        /// any depth in the document. Malformed XML gives null instead of an exception.
        /// </summary>
        private XmlNode GetNode(string nodeName)
        {
            if (_provider == null || string.IsNullOrEmpty(_provider.Content))
                return null;

            try
            {
                var document = new XmlDocument();
                // DTD processing is prohibited and no resolver is set, so a DOCTYPE makes Load
                // throw an XmlException, which the catch below turns into null, and no external
                // resources are fetched.
                var readerSettings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };
                using (var reader = XmlReader.Create(new StringReader(_provider.Content), readerSettings))
                {
                    document.Load(reader);
                }
                // The section names contain no leading slash, so prefixing "//" turns them into
                // descendant searches from the document root.
                var node = document.SelectSingleNode("//" + nodeName);

                return node;
            }
            catch (XmlException)
            {
                //don't raise any exception      
            }

            return null;
        }

        public NameValueCollection Settings
        {
            get
            {
                return _reportingConfiguration.Settings;
            }
        }

        public IEnumerable<GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders.TileProviderInfo> TileProviders { get { return _reportingConfiguration.TileProviders; } }

        public GrapeCity.ActiveReports.Configuration.FontsConfiguration FontFactory
        {
            get
            {
                return _reportingConfiguration.FontFactory;
            }
        }
        /// <summary>
        /// Each enumeration yields new CustomDesignerConfig objects for eight built-in designers in
        /// a fixed order. The legacy item designer handler always puts this sequence before the
        /// entries it reads. The newer handler does so unless the section contains a clear element.
        /// CustomItemDesigners uses the sequence alone when no section is found.
        /// </summary>
        internal static IEnumerable<CustomDesignerConfig> GetDefaultConfigs()
        {
            yield return new CustomDesignerConfig("FormattedText", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText.FormattedTextDesigner), "", null, true);
            yield return new CustomDesignerConfig("ContentPlaceHolder", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner), "", null, true);
            yield return new CustomDesignerConfig("BandedList", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner), "", null, true);
            yield return new CustomDesignerConfig("Barcode", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.BarcodeDesigner), "", BarcodeStyleDefaults, true);
            yield return new CustomDesignerConfig("Bullet", typeof(GrapeCity.ActiveReports.Dashboard.Design.BulletChartDesigner), "", null, true);
            yield return new CustomDesignerConfig("Sparkline", typeof(GrapeCity.ActiveReports.Dashboard.Design.SparklineChartDesigner), "", null, true);
            yield return new CustomDesignerConfig("InputField", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.TextInputDesigner), "", null, true);
            yield return new CustomDesignerConfig("CheckBox", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.CheckboxInputDesigner), "", null, false);
        }
        /// <summary>
        /// The same dictionary instance is passed to every Barcode default. Its string values
        /// become ExpressionInfo through an implicit conversion, and as a static field it is
        /// initialized before GetDefaultConfigs first reads it.
        /// </summary>
        private static IDictionary<string, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo> BarcodeStyleDefaults = new Dictionary<string, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>
        {
            { "FontFamily", "Courier New" },
            { "FontSize", "8pt" }
        };
    }
}
