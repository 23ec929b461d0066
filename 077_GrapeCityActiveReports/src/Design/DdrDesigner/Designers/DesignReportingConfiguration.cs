using System;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using System.Collections;
using System.Configuration;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Rdl.Tools;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Inside the implementation of the AR designer to avoid problems the configuration manager is implemented
    /// This configuration manager tries to extract the configuration from config.xml from the application
    /// If it is not available it uses the default configuration
    /// In case of DDR all these functionalities are built inside the reporting configuration manager
    /// For that we need to implement our own configruation manager on top of it
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DesignReportingConfiguration : IConfigurationManager, IDesignConfiguration
    {
        private readonly IConfigurationManager _reportingConfiguration;
        private readonly IConfigurationProvider _provider;
        private CustomDesignerConfigurationDictionary _customDesignerConfigurationDictionary;

        private static IDictionary<string, ExpressionInfo> BarcodeStyleDefaults =
            new Dictionary<string, ExpressionInfo>
            {
                ["FontFamily"] = "Courier New",
                ["FontSize"] = "8pt"
            };

        private const string ReportItemDesignerSectionName = "Extensions/ReportItemDesigner";

        /// <summary>
        /// Creates an instance of DesignConfiguration that reads its sections from the content
        /// of the given configuration provider.
        /// </summary>
        /// <param name="reportingConfiguration"></param>
        /// <param name="provider"></param>
        public DesignReportingConfiguration(IConfigurationManager reportingConfiguration, IConfigurationProvider provider)
        {
            _reportingConfiguration = reportingConfiguration;
            _provider = provider;
        }

        /// <inheritdoc/>
        public RenderingExtensionInfoCollection RenderingExtensions
        {
            get { return _reportingConfiguration.RenderingExtensions; }
        }


        /// <inheritdoc/>
        public ReportItemsConfigurationDictionary ReportItems
        {
            get { return _reportingConfiguration.ReportItems; }
        }

        /// <summary>
        /// This property is added in order to resolve the issue of the LocalDataProvider being always available in the DataProvider dialog.
        /// When AR designer is in package it gets registered and comes up in config.xml
        /// When AR designer is just nugetted it uses default configurations which has all the things including an entry for Local data provider
        /// For the AR designer we should not remove anything
        /// For DDR designer we dont want to provide excel, MySQL, PostgreSQL & SQLite inside our datasource dialog.
        /// </summary>
        public DataProviderInfoCollection DataProviders
        {
            // DataProviders is computed on every get and is never cached, so the result follows
            // whatever IPackageService registration exists at the moment of the call.
            get {

                // Check if IPackageService is available
                bool isPackageServiceAvailable = GlobalServices.Instance.GetService(typeof(IPackageService)) != null;

                // If IPackageService is available, return all data providers
                if (isPackageServiceAvailable)
                {
                    return _reportingConfiguration.DataProviders;
                }

                // Check if package is available, if package is available this means that we are using AR designer in VS then no need to check here
                if (!isPackageServiceAvailable)
                {
                    // Any non-empty provider content is treated as a config.xml that has already
                    // chosen its providers, so the reporting configuration's list is returned as
                    // it stands. Only empty or null content reaches the filter below.
                    if (_provider.Content != null && _provider.Content != string.Empty)
                    {
                        return _reportingConfiguration.DataProviders;
                    }
                }

                // If IPackageService is not available, filter out certain data providers
                var filteredDataProviders = new DataProviderInfoCollection()
                    .AddRange(_reportingConfiguration.DataProviders
                    .Where(a => !a.InvariantName.Equals(ExcelProviderName) &&
                                !a.InvariantName.Equals(MySqlProviderName) &&
                                !a.InvariantName.Equals(PgProviderName) &&
                                !a.InvariantName.Equals(SqliteProviderName)));

                return filteredDataProviders;
            }
        }

        /// <inheritdoc/>
        // These are defined only in AR designer not in ActiveReports API DefaultConfiguration
        // So these are created in DesignReportingConfiguration
        // If found in config.xml they will be used
        public ReportTypesConfiguration ReportTypesConfiguration
        {
            get
            {
                // A null result from GetSectionObject, caused by no content or no section, is not
                // cached. Each get therefore retries the lookup and keeps returning null.
                if (_reportTypesConfiguration == null)
                    _reportTypesConfiguration = GetSectionObject(ReportTypesSectionName,
                        typeof(ReportTypesConfigurationHandler)) as ReportTypesConfiguration;
                return _reportTypesConfiguration;
            }

        }

        /// <inheritdoc/>
        // These are defined only in AR designer not in ActiveReports API DefaultConfiguration
        // So these are created in DesignReportingConfiguration
        // If found in config.xml they will be used
        public DataSourceTypesConfiguration DataSourceTypesConfiguration
        {
            get
            {
                // As with ReportTypesConfiguration, a missing section leaves the field null, so
                // the lookup repeats on every get and the property can return null.
                if (_dataSourceTypesConfiguration == null)
                    _dataSourceTypesConfiguration = GetSectionObject(DataSourceTypesSectionName,
                        typeof(DataSourceTypesConfigurationHandler)) as DataSourceTypesConfiguration;
                return _dataSourceTypesConfiguration;
            }
        }


        #region ReportTypesConfigurationHandler

        internal sealed class ReportTypesConfigurationHandler : IConfigurationSectionHandler
        {
            private const string ReportTypeSectionName = "ReportType";
            private const string ReportTypeNameAttribute = "Name";

            /// <summary>
            /// If there are customizations in the config.xml
            /// loads report types with the customizations
            /// </summary>
            /// <param name="parent"></param>
            /// <param name="configContext"></param>
            /// <param name="node"></param>
            /// <returns></returns>
            public object Create(object parent, object configContext, XmlNode node)
            {
                ReportTypesConfiguration reportTypesConfiguration = new ReportTypesConfiguration()
                {
                    ReportTypes = new List<ReportTypes>()
                };

                // Create always returns a non-null configuration with an empty ReportTypes list
                // when the input is empty. The callers, however, never pass a null node, because
                // GetSectionObject returns null first.
                if (node == null)
                    return reportTypesConfiguration;

                var readSequenceTypes = GetSequenceReportTypes(node);
                // Count() enumerates the lazy iterator once, and assigning the sequence lets every
                // later consumer enumerate and re-parse the XML again. When nothing parses, the
                // empty list is kept.
                if (readSequenceTypes != null && readSequenceTypes.Count() > 0)
                {
                    reportTypesConfiguration.ReportTypes = readSequenceTypes;
                }
                return reportTypesConfiguration;
            }


            private IEnumerable<ReportTypes> GetSequenceReportTypes(XmlNode node)
            {
                XmlNodeList reportList = node.SelectNodes(ReportTypeSectionName);
                if (reportList != null && reportList.Count > 0)
                {
                    for (int i = 0; i < reportList.Count; i++)
                    {
                        // "Name" is the only attribute
                        string name = reportList[i]?.Attributes[ReportTypeNameAttribute]?.Value;
                        if (ParseEnumeration<ReportTypes>(name, out ReportTypes reportTypes))
                        {
                            yield return reportTypes;
                        }
                    }
                }
            }

            private bool ParseEnumeration<T>(string toParse, out T value) where T : struct
            {
                // The parse ignores case. Numeric strings such as "7" also parse, even when 7 is
                // not a defined member of the enum.
                return Enum.TryParse<T>(toParse, true, out value);
            }
        }
        #endregion


        #region DataSourceTypesConfigurationHandler

        internal sealed class DataSourceTypesConfigurationHandler : IConfigurationSectionHandler
        {
            private const string DataSourceTypeSectionName = "DataSourceType";
            private const string DataSourceTypeNameAttribute = "Name";

            /// <summary>
            /// If there are customizations in the config.xml
            /// loads  source types with the customizations
            /// </summary>
            /// <param name="parent"></param>
            /// <param name="configContext"></param>
            /// <param name="node"></param>
            /// <returns></returns>
            public object Create(object parent, object configContext, XmlNode node)
            {
                DataSourceTypesConfiguration dataSourceTypesConfiguration = new DataSourceTypesConfiguration()
                {
                    DataSourceTypes = new List<DataSourceType>()
                };

                if (node == null)
                    return dataSourceTypesConfiguration;

                var readSequenceTypes = GetSequenceReportTypes(node);
                // This follows the same lazy-sequence rule as the report types: the sequence is
                // counted once here and re-enumerated by whoever reads DataSourceTypes.
                if (readSequenceTypes != null && readSequenceTypes.Count() > 0)
                {
                    dataSourceTypesConfiguration.DataSourceTypes = readSequenceTypes;
                }
                return dataSourceTypesConfiguration;
            }


            private IEnumerable<DataSourceType> GetSequenceReportTypes(XmlNode node)
            {
                XmlNodeList dataSourceList = node.SelectNodes(DataSourceTypeSectionName);
                if (dataSourceList != null && dataSourceList.Count > 0)
                {
                    for (int i = 0; i < dataSourceList.Count; i++)
                    {
                        // "Name" is the only attribute
                        string name = dataSourceList[i]?.Attributes[DataSourceTypeNameAttribute]?.Value;
                        if (ParseEnumeration<DataSourceType>(name, out DataSourceType dataSourceType))
                        {
                            yield return dataSourceType;
                        }
                    }
                }
            }

            private bool ParseEnumeration<T>(string toParse, out T value) where T : struct
            {
                return Enum.TryParse<T>(toParse, true, out value);
            }
        }
        #endregion

        /// <inheritdoc/>
        public CustomDesignerConfigurationDictionary CustomItemDesigners
        {
            get {
                if (_customDesignerConfigurationDictionary == null)
                {
                    // A missing section, empty content or malformed XML makes GetSectionObject
                    // return null, which leads to the built-in defaults below. The handler itself
                    // already puts the defaults ahead of any custom entries.
                    _customDesignerConfigurationDictionary = GetSectionObject(ReportItemDesignerSectionName, typeof(ReportItemDesignerExtensionsConfigurationHandler)) as CustomDesignerConfigurationDictionary;

                    if (_customDesignerConfigurationDictionary == null)
                    {
                        // The default list is materialized once here. Because the field is then
                        // non-null, later calls never re-read the provider content.
                        _customDesignerConfigurationDictionary = new CustomDesignerConfigurationDictionary(GetDefaultConfigs());
                    }
                }

                return _customDesignerConfigurationDictionary;
            }
        }


        #region ReportItemDesignerExtensionsConfigurationHandler

        internal sealed class ReportItemDesignerExtensionsConfigurationHandler : IConfigurationSectionHandler
        {
            private const string SectionName = "ReportItemDesigner";
            private const string NodeName = "ReportItem";
            private const string NameKey = "Name";
            private const string TypeKey = "Type";
            private const string BitmapResourceKey = "BitmapResource";

            /// <summary>
            /// Loads the default Report Item Designers
            /// AND loads the Designers speicified in the config.xml file with ReportItemDesigner section
            /// </summary>
            /// <param name="parent"></param>
            /// <param name="configContext"></param>
            /// <param name="node"></param>
            /// <returns></returns>
            object IConfigurationSectionHandler.Create(object parent, object configContext, XmlNode node)
            {
                // Defaults come first and custom designers from config.xml are appended after
                // them. A custom entry with the same name as a default, such as "Barcode",
                // therefore sits alongside it rather than replacing it here. How duplicates end up
                // is left to CustomDesignerConfigurationDictionary.
                return new CustomDesignerConfigurationDictionary(
                    GetDefaultConfigs().Concat(ReadCustomDesigners(node))
                );
            }

            private static bool IsValidAttribute(XmlAttribute attribute)
            {
                return attribute != null && !string.IsNullOrEmpty(attribute.Value);
            }

            private IEnumerable<CustomDesignerConfig> ReadCustomDesigners(XmlNode node)
            {
                List<CustomDesignerConfig> customDesignerList = new List<CustomDesignerConfig>();
                // Any exception while reading entries is swallowed. Entries added before the
                // failure are kept, so a bad node can silently truncate the list instead of
                // failing the whole section.
                try
                {
                    // GetNode uses "//" + "Extensions/ReportItemDesigner", so node is the first
                    // ReportItemDesigner element under any Extensions element. Only its direct
                    // ReportItem children are read.
                    foreach (XmlNode xmlNode in node.SelectNodes(NodeName))
                    {
                        // Both Name and Type must be present and non-empty. BitmapResource is
                        // optional and falls back to "". That makes the ternaries on the next two
                        // lines always take their first branch.
                        if (IsValidAttribute(xmlNode.Attributes[NameKey]) && IsValidAttribute(xmlNode.Attributes[TypeKey]))
                        {
                            var name = IsValidAttribute(xmlNode.Attributes[NameKey]) ? xmlNode.Attributes[NameKey].Value : "";
                            var type = IsValidAttribute(xmlNode.Attributes[TypeKey]) ? xmlNode.Attributes[TypeKey].Value : "";
                            var bitmapResource = IsValidAttribute(xmlNode.Attributes[BitmapResourceKey]) ? xmlNode.Attributes[BitmapResourceKey].Value : "";
                            // Entries whose type cannot be resolved are dropped without any error.
                            // Type.GetType without an assembly-qualified name only searches the
                            // calling assembly and mscorlib.
                            var parsedType = TryGetType(type);
                            if (parsedType != null)
                            {
                                customDesignerList.Add(new CustomDesignerConfig(name, parsedType, bitmapResource, null));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                return customDesignerList;
            }
        }
        #endregion

        /// <summary>
        /// This instantiates the handler through its parameterless constructor and passes null for
        /// both parent and context. The result is null when the section is absent or the handler
        /// type does not implement IConfigurationSectionHandler.
        /// </summary>
        private object GetSectionObject(string sectionName, Type handlerType)
        {
            if (handlerType == null)
                return null;

            XmlNode node = GetNode(sectionName);
            if (node != null)
            {
                var handler = Activator.CreateInstance(handlerType) as IConfigurationSectionHandler;
                if (handler != null)
                    return handler.Create(null, null, node);
            }
            return null;
        }

        private XmlNode GetNode(string sectionName)
        {
            // The whole provider content is re-parsed on every call. The callers cache the
            // results, so each section is parsed once per instance in practice.
            if (_provider == null || string.IsNullOrEmpty(_provider.Content))
                return null;

            try
            {
                // Setting XmlResolver to null stops DTDs and external entities in the config
                // content from being resolved.
                XmlDocument document = new XmlDocument { XmlResolver = null };
                document.LoadXml(_provider.Content);
                // Only the first matching element anywhere in the document is used. Later sections
                // with the same name are ignored.
                return document.SelectSingleNode("//" + sectionName);
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <inheritdoc/>
        public ICollection ToolboxItems => CustomItemDesigners.GetToolboxItems();


        /// <inheritdoc/>
        public NameValueCollection Settings
        {
            get { return _reportingConfiguration.Settings; }
        }

        /// <inheritdoc/>
        public MapTileServerConfiguration MapTileServerConfiguration
        {
            get { return _reportingConfiguration.MapTileServerConfiguration; }
        }

        /// <inheritdoc/>
        public IEnumerable<TileProviderInfo> TileProviders
        {
            get { return _reportingConfiguration.TileProviders; }
        }

        /// <inheritdoc/>
        public FontsConfiguration FontFactory
        {
            get { return _reportingConfiguration.FontFactory; }
        }

        private static IEnumerable<CustomDesignerConfig> GetDefaultConfigs()
        {
            yield return new CustomDesignerConfig("FormattedText", typeof(FormattedTextDesigner), "");
            yield return new CustomDesignerConfig("ContentPlaceHolder", typeof(ContentPlaceHolderDesigner), "");
            yield return new CustomDesignerConfig("BandedList", typeof(BandedListDesigner), "");
            // Barcode is the only default that carries style defaults. It gets Courier New at 8pt
            // from the shared static dictionary, which every instance receives.
            yield return new CustomDesignerConfig("Barcode", typeof(BarcodeDesigner), "", BarcodeStyleDefaults);
            yield return new CustomDesignerConfig("Bullet", typeof(GrapeCity.ActiveReports.Dashboard.Design.BulletChartDesigner), "", null);
            yield return new CustomDesignerConfig("Sparkline", typeof(GrapeCity.ActiveReports.Dashboard.Design.SparklineChartDesigner), "", null);
            yield return new CustomDesignerConfig("InputField", typeof(TextInputDesigner), "", null);
            // CheckBox passes an extra false argument, which is the only place a default differs
            // from the others in that position.
            yield return new CustomDesignerConfig("CheckBox", typeof(CheckboxInputDesigner), "", null, false);

        }

        /// <summary>
        /// Try and get a type given a fully qualified name. Null if failed.
        /// </summary>
        internal static Type TryGetType(string typeName)
        {
            Type type = null;
            try
            {
                // Passing false for throwOnError makes an unknown type return null. Malformed
                // names can still throw ArgumentException, and type initializers can throw
                // TargetInvocationException, and those are caught below and also mean null.
                type = Type.GetType(typeName, false, false);
            }
            catch (TargetInvocationException)
            {
            }
            catch (ArgumentException)
            {
            }

            return type;
        }

        private const string ReportTypesSectionName = "ReportTypes";

        // Configurations for DataSource
        private const string DataSourceTypesSectionName = "DataSourceTypes";
        private const string ExcelProviderName = "EXCEL";
        private const string MySqlProviderName = "MYSQL";
        private const string PgProviderName = "POSTGRESQL";
        private const string SqliteProviderName = "SQLITE";

        private GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypesConfiguration _reportTypesConfiguration;
        private GrapeCity.ActiveReports.ReportsCore.Configuration.DataSourceTypesConfiguration _dataSourceTypesConfiguration;
    }
}
