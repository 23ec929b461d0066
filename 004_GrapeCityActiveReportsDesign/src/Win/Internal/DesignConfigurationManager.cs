/*
 * Adapts a reporting configuration manager for the report designer. Report items, settings, tile
 * providers and fonts are passed straight through to the wrapped manager, and data providers may
 * be filtered first. Report types, wizard data source types and custom item designers are read
 * from the XML text of the configuration provider instead. Each of those three is looked up under
 * a new section path, then under a legacy one, and kept in a field once found. Custom item
 * designers also fall back to a built-in list, so that property never returns null.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Configuration = GrapeCity.ActiveReports.Design.Configuration;
    using Expressions = GrapeCity.Enterprise.Data.Expressions;
    using IO = System.IO;
    using Xml = System.Xml;

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class DesignConfigurationManager : GrapeCity.ActiveReports.Configuration.IConfigurationManager, Configuration.IDesignConfiguration
    {
        /// <summary>
        /// Wrapped manager that supplies every pass-through property and the unfiltered data
        /// provider list.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Configuration.IConfigurationManager _reportingConfiguration;
        /// <summary>
        /// Source of the raw XML text that the designer-only sections are parsed from; GetNode
        /// treats a null provider or empty content as no section.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Configuration.IConfigurationProvider _provider;
        /// <summary>
        /// Cache filled on the first get of CustomItemDesigners and reused after that.
        /// </summary>
        private GrapeCity.ActiveReports.Design.Configuration.CustomDesignerConfigurationDictionary _customDesignerConfigurationDictionary;
        /// <summary>
        /// Section names are XPath steps: GetNode prefixes them with "//", so the first element
        /// matching the path anywhere in the document is used.
        /// </summary>
        private const string LegacyReportItemDesignerSectionName = "Extensions/ReportItemDesigner";
        private const string NewReportItemDesignerSectionName = "Configuration/ActiveReportsConfig.Desktop/CustomReportItems/DesignComponents";

        /// <summary>
        /// Both caches stay null while neither the new nor the legacy section is found, so each get
        /// re-parses the content until one appears.
        /// </summary>
        private Configuration.ReportTypesConfiguration _reportTypesConfiguration;
        private Configuration.ReportWizardDataSourceTypesConfiguration _reportWizardDataSourceTypesConfiguration;
        private const string LegacyReportTypesSectionName = "ReportTypes";
        private const string NewReportTypesSectionName = "Configuration/ActiveReportsConfig.Desktop/ReportWizardReportTypes";
        private const string LegacyDataSourceTypesSectionName = "DataSourceTypes";
        private const string NewDataSourceTypesSectionName = "Configuration/ActiveReportsConfig.Desktop/ReportWizardDataSourceTypes";
        /// <summary>
        /// Matched exactly and case-sensitively against DataProviderInfo.InvariantName in
        /// DataProviders, so "Excel" would not be filtered.
        /// </summary>
        private const string ExcelProviderName = "EXCEL";
        private const string MySqlProviderName = "MYSQL";
        private const string PgProviderName = "POSTGRESQL";
        private const string SqliteProviderName = "SQLITE";

        public DesignConfigurationManager(GrapeCity.ActiveReports.Configuration.IConfigurationManager reportingConfiguration, GrapeCity.ActiveReports.Configuration.IConfigurationProvider provider)
        {
            _reportingConfiguration = reportingConfiguration;
            _provider = provider;
        }

        public GrapeCity.ActiveReports.Configuration.ReportItemsConfigurationDictionary ReportItems
        {
            get
            {
                return _reportingConfiguration.ReportItems;
            }
        }

        public IList<GrapeCity.ActiveReports.Configuration.DataProviderInfo> DataProviders
        {
            get
            {
                // Package mode is decided only by whether the global service locator returns a
                // package service.
                var isPackage = GlobalServices.Instance.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)) != null;
                if (isPackage)
                {
                    return _reportingConfiguration.DataProviders;
                }
                
                if (!isPackage)
                {
                    // Execution reaches here only when no package service is registered; non-empty
                    // provider content also returns the full list.
                    if (!String.IsNullOrEmpty(_provider.Content))
                    {
                        return _reportingConfiguration.DataProviders;
                    }
                }

                // Builds a new list without the four providers named by the constants, e.g.
                // providers EXCEL, SQL and MYSQL give a list holding only SQL.
                return _reportingConfiguration.DataProviders.Where(x => 
                {
                    return !(x.InvariantName.Equals(ExcelProviderName)
                        || x.InvariantName.Equals(MySqlProviderName)
                        || x.InvariantName.Equals(PgProviderName)
                        || x.InvariantName.Equals(SqliteProviderName));
                }).ToList();
            }
        }

        public Configuration.ReportTypesConfiguration ReportTypesConfiguration
        {
            get
            {
                if (_reportTypesConfiguration == null)
                {
                    // A handler result of another type becomes null through "as", which sends the
                    // lookup on to the legacy section.
                    _reportTypesConfiguration = GetSectionObject(NewReportTypesSectionName, typeof(ReportTypesSectionHandler)) as Configuration.ReportTypesConfiguration;
                    if(_reportTypesConfiguration == null)
                    {
                        _reportTypesConfiguration = GetSectionObject(LegacyReportTypesSectionName, typeof(LegacyReportTypesSectionHandler)) as Configuration.ReportTypesConfiguration;
                    }
                }
                return _reportTypesConfiguration;
            }
        }
        public Configuration.ReportWizardDataSourceTypesConfiguration ReportWizardDataSourceTypesConfiguration
        {
            get
            {
                if (_reportWizardDataSourceTypesConfiguration == null)
                {
                    _reportWizardDataSourceTypesConfiguration = GetSectionObject(NewDataSourceTypesSectionName, typeof(DataSourceTypesSectionHandler)) 
                        as Configuration.ReportWizardDataSourceTypesConfiguration;
                    if (_reportWizardDataSourceTypesConfiguration == null)
                    {
                        _reportWizardDataSourceTypesConfiguration = GetSectionObject(LegacyDataSourceTypesSectionName, typeof(LegacyDataSourceTypesSectionHandler)) 
                        as Configuration.ReportWizardDataSourceTypesConfiguration;
                    }
                }
                return _reportWizardDataSourceTypesConfiguration;
            }
        }

        public Configuration.CustomDesignerConfigurationDictionary CustomItemDesigners
        {
            get
            {
                // Three-step fallback: new section, legacy section, then the built-in defaults.
                // Because the last step always yields an object, the field is set on the first get
                // and the sections are never read again.
                if (_customDesignerConfigurationDictionary == null)
                    _customDesignerConfigurationDictionary = GetSectionObject(NewReportItemDesignerSectionName, typeof(CustomDesignerConfigSectionHandler))
                        as Configuration.CustomDesignerConfigurationDictionary;
                if (_customDesignerConfigurationDictionary == null)
                    _customDesignerConfigurationDictionary = GetSectionObject(LegacyReportItemDesignerSectionName, typeof(LegacyCustomItemDesignerSectionHandler))
                        as Configuration.CustomDesignerConfigurationDictionary;
                if (_customDesignerConfigurationDictionary == null)
                    _customDesignerConfigurationDictionary = new Configuration.CustomDesignerConfigurationDictionary(GetDefaultConfigs());
                return _customDesignerConfigurationDictionary;
            }
        }

        /// <summary>
        /// Returns null when the type is null, the node is absent or the type does not implement
        /// IConfigurationSectionHandler. The handler type needs a public parameterless constructor
        /// for Activator.CreateInstance. Create gets the node with null parent and context, so
        /// handlers must not depend on those.
        /// </summary>
        private object GetSectionObject(string sectionName, Type sectionHandlerType)
        {
            if (sectionHandlerType == null)
                return null;

            var node = GetNode(sectionName);
            if (node != null && Activator.CreateInstance(sectionHandlerType) is System.Configuration.IConfigurationSectionHandler handler)
            {
                return handler.Create(null, null, node);
            }

            return null;
        }

        private Xml.XmlNode GetNode(string nodeName)
        {
            // Content is parsed again on every call; nothing is cached at this level.
            if (_provider == null || string.IsNullOrEmpty(_provider.Content))
                return null;
            try
            {
                var xmlDocument = new Xml.XmlDocument();
                // DTDs are prohibited and no resolver is set, so the text cannot pull in external
                // entities or documents.
                var settings = new Xml.XmlReaderSettings {DtdProcessing = Xml.DtdProcessing.Prohibit, XmlResolver = null};
                using (var reader = Xml.XmlReader.Create(new IO.StringReader(_provider.Content), settings))
                {
                    xmlDocument.Load(reader);
                }
                // Returns null when nothing matches the path.
                return xmlDocument.SelectSingleNode("//" + nodeName);
            }
            catch (Xml.XmlException)
            {
            }
            return null;
        }

        public System.Collections.Specialized.NameValueCollection Settings
        {
            get
            {
                return _reportingConfiguration.Settings;
            }
        }

        public IEnumerable<GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders.TileProviderInfo> TileProviders
        {
            get
            {
                return _reportingConfiguration.TileProviders;
            }
        }


        public GrapeCity.ActiveReports.Configuration.FontsConfiguration FontFactory
        {
            get { return _reportingConfiguration.FontFactory; }
        }

        /// <summary>
        /// Lazy iterator that creates eight new config objects on each enumeration. Only CheckBox
        /// passes false as the last argument, and only Barcode carries style defaults.
        /// </summary>
        internal static IEnumerable<GrapeCity.ActiveReports.Design.Configuration.CustomDesignerConfig> GetDefaultConfigs()
        {
            yield return new GrapeCity.ActiveReports.Design.Configuration.CustomDesignerConfig("FormattedText", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText.FormattedTextDesigner), "", null, true);
            yield return new GrapeCity.ActiveReports.Design.Configuration.CustomDesignerConfig("ContentPlaceHolder", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner), "", null, true);
            yield return new GrapeCity.ActiveReports.Design.Configuration.CustomDesignerConfig("BandedList", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner), "", null, true);
            yield return new GrapeCity.ActiveReports.Design.Configuration.CustomDesignerConfig("Barcode", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.BarcodeDesigner), "", BarcodeStyleDefaults, true);
            yield return new GrapeCity.ActiveReports.Design.Configuration.CustomDesignerConfig("Bullet", typeof(GrapeCity.ActiveReports.Dashboard.Design.BulletChartDesigner), "", null, true);
            yield return new GrapeCity.ActiveReports.Design.Configuration.CustomDesignerConfig("Sparkline", typeof(GrapeCity.ActiveReports.Dashboard.Design.SparklineChartDesigner), "", null, true);
            yield return new GrapeCity.ActiveReports.Design.Configuration.CustomDesignerConfig("InputField", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.TextInputDesigner), "", null, true);
            yield return new GrapeCity.ActiveReports.Design.Configuration.CustomDesignerConfig("CheckBox", typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.CheckboxInputDesigner), "", null, false);
        }

        /// <summary>
        /// A single static dictionary shared by every Barcode config the iterator creates. The
        /// string values become ExpressionInfo through implicit conversion.
        /// </summary>
        private static IDictionary<string, Expressions.ExpressionInfo> BarcodeStyleDefaults = new Dictionary<string, Expressions.ExpressionInfo>()
        {
            ["FontFamily"] = "Courier New",
            ["FontSize"] = "8pt"
        };
    }
}
