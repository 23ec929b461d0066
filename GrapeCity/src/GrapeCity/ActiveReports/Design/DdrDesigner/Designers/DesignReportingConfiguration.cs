/*
 * Serves designer configuration by forwarding most reporting settings to a wrapped configuration
 * manager, while reading report types, data source types and custom report item designers from the
 * XML text held by an IConfigurationProvider. Each of those sections is found by element name
 * anywhere in that XML, handed to a nested IConfigurationSectionHandler, and the result is kept in
 * a field once it is non-null. The data provider list is narrowed to drop four providers unless a
 * package service is registered or the provider has content. Custom designers always start with a
 * built-in default set, and entries read from the XML follow them.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    public class DesignReportingConfiguration : GrapeCity.ActiveReports.Configuration.IConfigurationManager, IDesignConfiguration
    {
        /// <summary>
        /// Wrapped manager; every pass-through member below reads from it on each call, so nothing
        /// here copies or caches its values.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Configuration.IConfigurationManager _reportingConfiguration;
        /// <summary>
        /// Source of the designer XML text; it may be null, and its content is parsed again on
        /// every section lookup.
        /// </summary>
        private readonly IConfigurationProvider _provider;
        /// <summary>
        /// Null until CustomItemDesigners is first read, then never null again.
        /// </summary>
        private GrapeCity.ActiveReports.Configuration.CustomDesignerConfigurationDictionary _customDesignerConfigurationDictionary;
        /// <summary>
        /// GetNode prefixes this with "//", so it matches a ReportItemDesigner element whose parent
        /// is Extensions at any depth.
        /// </summary>
        private const string ReportItemDesignerSectionName = "Extensions/ReportItemDesigner";
        private ReportTypesConfiguration _reportTypesConfiguration;
        private DataSourceTypesConfiguration _dataSourceTypesConfiguration;
        private const string ReportTypesSectionName = "ReportTypes";
        private const string DataSourceTypesSectionName = "DataSourceTypes";

        /// <summary>
        /// Compared to InvariantName with string.Equals, which is ordinal and case-sensitive, so a
        /// provider named "Excel" would not match these upper-case names.
        /// </summary>
        private const string ExcelProviderName = "EXCEL";
        private const string MySqlProviderName = "MYSQL";
        private const string PgProviderName = "POSTGRESQL";
        private const string SqliteProviderName = "SQLITE";

        public DesignReportingConfiguration(GrapeCity.ActiveReports.Configuration.IConfigurationManager reportingConfiguration, IConfigurationProvider provider)
        {
            _reportingConfiguration = reportingConfiguration;
            _provider = provider;
        }

        public RenderingExtensionInfoCollection RenderingExtensions
        {
            get { return _reportingConfiguration.RenderingExtensions; }
        }

        public ReportItemsConfigurationDictionary ReportItems
        {
            get
            {
                return _reportingConfiguration.ReportItems;
            }
        }

        public IList<DataProviderInfo> DataProviders
        {
            get
            {
                // In effect the full list is returned when a package service is registered or when
                // the provider's content is non-empty; otherwise a new collection without the four
                // named providers is built on each read, leaving the wrapped list unchanged.
                if (GlobalServices.Instance.GetService(typeof(IPackageService)) != null || (GlobalServices.Instance.GetService(typeof(IPackageService)) == null && !string.IsNullOrEmpty(_provider.Content)))
                    return _reportingConfiguration.DataProviders;
                return new DataProviderInfoCollection().AddRange(_reportingConfiguration.DataProviders.Where(a => !a.InvariantName.Equals(ExcelProviderName) && !a.InvariantName.Equals(MySqlProviderName) && !a.InvariantName.Equals(PgProviderName) && !a.InvariantName.Equals(SqliteProviderName)));
            }
        }

        public ReportTypesConfiguration ReportTypesConfiguration
        {
            get
            {
                // Only a non-null result is cached; with no ReportTypes element the lookup,
                // including the XML parse, repeats on every read and the property returns null.
                if (_reportTypesConfiguration == null)
                    _reportTypesConfiguration = GetSectionObject(ReportTypesSectionName, typeof(ReportTypesConfigurationHandler)) as ReportTypesConfiguration;
                return _reportTypesConfiguration;
            }
        }

        public DataSourceTypesConfiguration DataSourceTypesConfiguration
        {
            get
            {
                // Same caching rule as ReportTypesConfiguration: a missing DataSourceTypes section
                // gives null and the lookup repeats on every read.
                if (_dataSourceTypesConfiguration == null)
                    _dataSourceTypesConfiguration = GetSectionObject(DataSourceTypesSectionName, typeof(DataSourceTypesConfigurationHandler)) as DataSourceTypesConfiguration;
                return _dataSourceTypesConfiguration;
            }
        }

        public CustomDesignerConfigurationDictionary CustomItemDesigners
        {
            get
            {
                if (_customDesignerConfigurationDictionary == null)
                {
                    // A missing section or a result of another type falls back to the defaults
                    // alone, so the field is always set after the first read.
                    _customDesignerConfigurationDictionary =
                        GetSectionObject(
                            ReportItemDesignerSectionName, typeof(ReportItemDesignerExtensionsConfigurationHandler))
                            as CustomDesignerConfigurationDictionary ??
                        new CustomDesignerConfigurationDictionary(GetDefaultConfigs());
                }
                return _customDesignerConfigurationDictionary;
            }
        }

        /// <summary>
        /// Returns null when handlerType is null, the section element is absent, or the type does
        /// not implement IConfigurationSectionHandler; the handler is built through its
        /// parameterless constructor, and parent and context are passed as null.
        /// </summary>
        private object GetSectionObject(string sectionName, Type handlerType)
        {
            if (handlerType == null)
                return null;

            XmlNode sectionNode = GetNode(sectionName);
            if (sectionNode != null)
            {
                var handler = Activator.CreateInstance(handlerType) as IConfigurationSectionHandler;
                if (handler != null)
                    return handler.Create(null, null, sectionNode);
            }
            return null;
        }

        private XmlNode GetNode(string sectionName)
        {
            // With no provider or empty content every section reads as missing.
            if (_provider == null || string.IsNullOrEmpty(_provider.Content))
                return null;

            try
            {
                var document = new XmlDocument();
                // Malformed XML raises XmlException, which is caught below and treated as a
                // missing section.
                document.LoadXml(_provider.Content);
                // Returns the first match in document order, so a duplicate section later in the
                // XML is ignored.
                return document.SelectSingleNode("//" + sectionName);
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Represents the configuration handler for ReportType sections of the REPORT configuration file.
        /// </summary>
        internal sealed class ReportTypesConfigurationHandler : IConfigurationSectionHandler
        {
            private const string ReportTypeSectionName = "ReportType";
            private const string ReportTypeNameAttribute = "Name";

            /// <summary>
            /// A null section yields an empty list; otherwise the parsed sequence replaces it only
            /// when it has at least one entry.
            /// </summary>
            public object Create(object parent, object configContext, XmlNode section)
            {
                var configuration = new ReportTypesConfiguration
                {
                    ReportTypes = new List<ReportTypes>()
                };
                if (section == null)
                    return configuration;

                // The iterator is lazy: Count() runs it once, and the stored sequence runs
                // SelectNodes against the held node again each time it is enumerated.
                var dsConfig = GetSequenceReportTypes(section);
                if (dsConfig != null && dsConfig.Count() > 0)
                    configuration.ReportTypes = dsConfig;

                return configuration;
            }

            private IEnumerable<ReportTypes> GetSequenceReportTypes(XmlNode node)
            {
                // A relative name selects only direct children named ReportType.
                XmlNodeList reportTypesNode = node.SelectNodes(ReportTypeSectionName);

                if (reportTypesNode != null && reportTypesNode.Count > 0)
                {
                    for (int i = 0; i < reportTypesNode.Count; i++)
                    {
                        // A missing Name attribute gives null, which TryParse rejects, so the
                        // entry is skipped; names match in any letter case, and a numeric string
                        // parses to that number even if no member has it.
                        string reportName = reportTypesNode[i]?.Attributes[ReportTypeNameAttribute]?.Value;
                        if (!ParseEnumeration(reportName, out ReportTypes reportType))
                            continue;

                        yield return reportType;
                    }
                }
            }

            private bool ParseEnumeration<T>(string value, out T e) where T : struct
            {
                return Enum.TryParse(value, true, out e);
            }
        }

        internal sealed class DataSourceTypesConfigurationHandler : IConfigurationSectionHandler
        {
            private const string DataSourceTypeSectionName = "DataSourceType";
            private const string DataSourceTypeNameAttribute = "Name";

            /// <summary>
            /// Same rules as the report types handler: null section gives an empty list, and parsed
            /// values replace it only when at least one parses.
            /// </summary>
            public object Create(object parent, object configContext, XmlNode section)
            {
                var configuration = new DataSourceTypesConfiguration
                {
                    DataSourceTypes = new List<DataSourceType>()
                };
                if (section == null)
                    return configuration;

                var dsConfig = GetSequenceReportTypes(section);
                if (dsConfig != null && dsConfig.Count() > 0)
                    configuration.DataSourceTypes = dsConfig;

                return configuration;
            }

            private IEnumerable<DataSourceType> GetSequenceReportTypes(XmlNode node)
            {
                XmlNodeList reportTypesNode = node.SelectNodes(DataSourceTypeSectionName);

                if (reportTypesNode != null && reportTypesNode.Count > 0)
                {
                    for (int i = 0; i < reportTypesNode.Count; i++)
                    {
                        // Entries without a Name, or whose Name is not a DataSourceType member in
                        // any casing, are skipped.
                        string reportName = reportTypesNode[i]?.Attributes[DataSourceTypeNameAttribute]?.Value;
                        if (!ParseEnumeration(reportName, out DataSourceType reportType))
                            continue;

                        yield return reportType;
                    }
                }
            }

            private bool ParseEnumeration<T>(string value, out T e) where T : struct
            {
                return Enum.TryParse(value, true, out e);
            }
        }

        internal sealed class ReportItemDesignerExtensionsConfigurationHandler : IConfigurationSectionHandler
        {
            // Report item designers are registered in the ReportItemDesigner section with entries of the following format.
            // <ReportItem 
            //   Name="Dummy" Type="Fully Qualified Type Name" BitmapResource="Optional Toolbox Item Bitmap Resource Name" />
            private const string SectionName = "ReportItemDesigner";
            /// <summary>
            /// Matched only as direct children of the section element.
            /// </summary>
            private const string NodeName = "ReportItem";
            private const string NameKey = "Name";
            private const string TypeKey = "Type";
            private const string BitmapResourceKey = "BitmapResource";

            object IConfigurationSectionHandler.Create(object parent, object configContext,
                XmlNode section)
            {
                // Defaults come first, then entries from the XML; a null section makes SelectNodes
                // throw, which ReadCustomDesigners catches, so only the defaults result.
                return new CustomDesignerConfigurationDictionary(GetDefaultConfigs().Concat(ReadCustomDesigners(section)));
            }

            private static bool IsValidAttribute(XmlAttribute attribute)
            {
                return attribute != null && !string.IsNullOrEmpty(attribute.Value);
            }

            private IEnumerable<CustomDesignerConfig> ReadCustomDesigners(XmlNode section)
            {
                var designerList = new List<CustomDesignerConfig>();
                try
                {
                    foreach (XmlNode designerNode in section.SelectNodes(NodeName))
                    {
                        // Name and Type must both be non-empty, while BitmapResource is optional
                        // and becomes "" when absent.
                        if (IsValidAttribute(designerNode.Attributes[NameKey]) &&
                            IsValidAttribute(designerNode.Attributes[TypeKey]))
                        {
                            var name = IsValidAttribute(designerNode.Attributes[NameKey])
                                ? designerNode.Attributes[NameKey].Value
                                : "";
                            var typeName = IsValidAttribute(designerNode.Attributes[TypeKey])
                                ? designerNode.Attributes[TypeKey].Value
                                : "";
                            var bitmapResource = IsValidAttribute(designerNode.Attributes[BitmapResourceKey])
                                ? designerNode.Attributes[BitmapResourceKey].Value
                                : "";

                            // Type.GetType finds names that are not assembly-qualified only in the
                            // calling assembly and the core library; an unresolved type drops the
                            // entry silently.
                            var itemType = TryGetType(typeName);
                            if (itemType != null)
                            {
                                designerList.Add(new CustomDesignerConfig(name, itemType, bitmapResource));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // malformed configuration - keep what has been read so far.
                }
                // After any exception this holds the entries read before it.
                return designerList;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification =
                "We need to return null instead of throwing an exception to speed up serialization with partial names. See details in http://kb.example/performance-issues-on-opening-report-file"
        )]
        internal static Type TryGetType(string fullTypeName)
        {
            Type itemType = null;

            try
            {
                // With throwOnError false an unknown type gives null; a null name throws
                // ArgumentNullException, an ArgumentException caught below, so it also yields
                // null, while other exceptions propagate.
                itemType = Type.GetType(fullTypeName, throwOnError: false, ignoreCase: false);
            }
            catch (TargetInvocationException)
            {
            }
            catch (ArgumentException)
            {
            }

            return itemType;
        }

        /// <summary>
        /// Provides CustomReportItemDesigners for all default ActiveReports report items in ReportExplorer
        /// </summary>
        public ICollection ToolboxItems
        {
            // Reading this triggers the lazy load of CustomItemDesigners, including the XML parse,
            // on first use.
            get { return CustomItemDesigners.GetToolboxItems(); }
        }

        public NameValueCollection Settings
        {
            get { return _reportingConfiguration.Settings; }
        }

        public IEnumerable<TileProviderInfo> TileProviders => _reportingConfiguration.TileProviders;

        public GrapeCity.ActiveReports.Configuration.FontsConfiguration FontFactory => _reportingConfiguration.FontFactory;

        public MapTileServerConfiguration MapTileServerConfiguration => _reportingConfiguration.MapTileServerConfiguration;

        /// <summary>
        /// One static dictionary shared by every Barcode config that GetDefaultConfigs creates; its
        /// string values reach ExpressionInfo by implicit conversion.
        /// </summary>
        private static IDictionary<string, ExpressionInfo> BarcodeStyleDefaults = new Dictionary<string, ExpressionInfo> {
            { "FontFamily", "Courier New" },
            { "FontSize", "8pt" },
        };

        /// <summary>
        /// Each enumeration creates new config objects in this fixed order; both the
        /// CustomItemDesigners fallback and the section handler use it.
        /// </summary>
        private static IEnumerable<CustomDesignerConfig> GetDefaultConfigs()
        {
            yield return new CustomDesignerConfig("FormattedText", typeof(FormattedTextDesigner), "");
            yield return new CustomDesignerConfig("ContentPlaceHolder", typeof(ContentPlaceHolderDesigner), "");
            yield return new CustomDesignerConfig("BandedList", typeof(BandedListDesigner), "");
            yield return new CustomDesignerConfig("Barcode", typeof(BarcodeDesigner), "", BarcodeStyleDefaults);
            yield return new CustomDesignerConfig("Bullet", typeof(BulletChartDesigner), "");
            yield return new CustomDesignerConfig("Sparkline", typeof(SparklineChartDesigner), "");
            yield return new CustomDesignerConfig("InputField", typeof(TextInputDesigner), "");
            yield return new CustomDesignerConfig("CheckBox", typeof(CheckboxInputDesigner), "", null, false);

        }
    }
}
