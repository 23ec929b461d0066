/*
 * Supplies design-time configuration by forwarding most settings to a wrapped
 * IConfigurationManager, while report types, data source types and custom item designers are read
 * from XML text held by an IConfigurationProvider. Each of those section getters calls
 * GetSectionObject, which parses the provider's Content through GetNode, finds the first element
 * matching the section path, and passes it to a nested IConfigurationSectionHandler created by
 * reflection. The result is cached in a field once it is non-null. The data provider list is
 * filtered unless a package service is registered or the provider has content. A small adapter in
 * a nested namespace pushes a bool into a tree query editor control.
 */
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText;
using GrapeCity.ActiveReports.Dashboard.Design;
using GrapeCity.ActiveReports.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Delegates retrieving of config parameters to the regular config manager. 
	/// Provides overloaded implementation of configs for Design-time type providers 
	/// acquired at runtime from VSIX.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(
		System.ComponentModel.EditorBrowsableState.Never)]
	public class DesignReportingConfiguration : IConfigurationManager, IDesignConfiguration
	{
		/// <summary>
		/// Wrapped manager; every forwarded property reads straight from it on each access.
		/// </summary>
		private readonly IConfigurationManager _reportingConfiguration;
		/// <summary>
		/// Source of the XML text parsed by GetNode; a null provider or empty Content makes every
		/// section lookup return null.
		/// </summary>
		private readonly IConfigurationProvider _provider;
		/// <summary>
		/// Built on the first read of CustomItemDesigners and never rebuilt afterwards.
		/// </summary>
		private CustomDesignerConfigurationDictionary _customDesignerConfigurationDictionary;
		/// <summary>
		/// GetNode prefixes this with "//", so it matches a ReportItemDesigner element whose parent
		/// is an Extensions element, at any depth.
		/// </summary>
		private const string ReportItemDesignerSectionName = "Extensions/ReportItemDesigner";

		public DesignReportingConfiguration(IConfigurationManager reportingConfiguration, IConfigurationProvider provider)
		{
			_reportingConfiguration = reportingConfiguration;
			_provider = provider;
		}

		/// <inheritdoc />
		public RenderingExtensionInfoCollection RenderingExtensions
		{
			get { return _reportingConfiguration.RenderingExtensions; }
		}

		/// <inheritdoc />
		public ReportItemsConfigurationDictionary ReportItems
		{
			get { return _reportingConfiguration.ReportItems; }
		}

		/// <inheritdoc />
		/// <remarks>If the designer has an IPackageService (VSIX) or the provider has content,
		/// all data providers are returned; otherwise the Excel, MySQL, PostgreSQL and SQLite
		/// providers are left out.</remarks>
		public DataProviderInfoCollection DataProviders
		{
			get
			{
				// The service is looked up on every read, so the same instance can return
				// different collections over time.
				var isPackageService = GlobalServices.Instance.GetService<IPackageService>() != null;
				if (isPackageService) return _reportingConfiguration.DataProviders;

				if (!isPackageService && !string.IsNullOrEmpty(_provider.Content))
					return _reportingConfiguration.DataProviders;

				// A new collection is built on each read, keeping only providers whose
				// InvariantName matches none of the four constants exactly; a name such as
				// "Sqlite" in other casing would stay.
				return new DataProviderInfoCollection().AddRange(_reportingConfiguration.DataProviders.Where(a =>
				  (!a.InvariantName.Equals(ExcelProviderName) &&
				  !a.InvariantName.Equals(MySqlProviderName) &&
				  !a.InvariantName.Equals(PgProviderName) &&
				  !a.InvariantName.Equals(SqliteProviderName))));
			}
		}

		private ReportTypesConfiguration _reportTypesConfiguration;
		private DataSourceTypesConfiguration _dataSourceTypesConfiguration;
		private const string ReportTypesSectionName = "ReportTypes";
		private const string DataSourceTypesSectionName = "DataSourceTypes";
		private const string ExcelProviderName = "EXCEL";
		private const string MySqlProviderName = "MYSQL";
		private const string PgProviderName = "POSTGRESQL";
		private const string SqliteProviderName = "SQLITE";

		/// <summary>
		/// Load config objects from the section "ReportTypes" of the configuration file into the property ReportTypesConfiguration.
		/// </summary>
		public ReportTypesConfiguration ReportTypesConfiguration
		{
			get
			{
				// Only a non-null result is cached, so a missing section re-parses the whole XML
				// on every access.
				if (_reportTypesConfiguration == null)
					_reportTypesConfiguration = GetSectionObject(ReportTypesSectionName, typeof(ReportTypesConfigurationHandler)) as ReportTypesConfiguration;
				return _reportTypesConfiguration;
			}
		}

		/// <summary>
		/// Load config objects from the section "DataSourceTypes" of the configuration file into the property DataSourceTypesConfiguration.
		/// </summary>
		public DataSourceTypesConfiguration DataSourceTypesConfiguration
		{
			get
			{
				// Same caching rule as ReportTypesConfiguration: a null result is retried on the
				// next read.
				if (_dataSourceTypesConfiguration == null)
					_dataSourceTypesConfiguration = GetSectionObject(DataSourceTypesSectionName, typeof(DataSourceTypesConfigurationHandler)) as DataSourceTypesConfiguration;
				return _dataSourceTypesConfiguration;
			}
		}

		/// <inheritdoc />
		public CustomDesignerConfigurationDictionary CustomItemDesigners
		{
			get
			{
				if (_customDesignerConfigurationDictionary == null)
				{
					_customDesignerConfigurationDictionary =
						GetSectionObject(ReportItemDesignerSectionName, typeof(ReportItemDesignerExtensionsConfigurationHandler)) as CustomDesignerConfigurationDictionary;

					// With no section or unparsable XML, the eight built-in designers are used, so
					// this getter never returns null.
					if (_customDesignerConfigurationDictionary == null)
					{
						_customDesignerConfigurationDictionary = new CustomDesignerConfigurationDictionary(GetDefaultConfigs());
					}
				}
				return _customDesignerConfigurationDictionary;
			}
		}

		/// <summary>
		/// The handler needs a public parameterless constructor; parent and context are passed as
		/// null, and the handlers below ignore them.
		/// </summary>
		private object GetSectionObject(string sectionName, Type sectionType)
		{
			if (sectionType == null)
				return null;

			var node = GetNode(sectionName);

			if (node != null)
			{
				var sectionHandler = Activator.CreateInstance(sectionType) as IConfigurationSectionHandler;
				if (sectionHandler != null)
					return sectionHandler.Create(null, null, node);
			}
			return null;
		}

		/// <summary>
		/// Content is parsed afresh on each call; malformed XML is caught and reported the same way
		/// as a missing node, and the first match in document order wins.
		/// </summary>
		private XmlNode GetNode(string nodeName)
		{
			if (_provider == null || string.IsNullOrEmpty(_provider.Content))
				return null;
			try
			{
				var doc = new XmlDocument();
				doc.LoadXml(_provider.Content);
				return doc.SelectSingleNode("//" + nodeName);
			}
			catch (XmlException ex){}
			return null;
		}

		/// <inheritdoc />
		public ICollection ToolboxItems
		{
			// Reading this forces CustomItemDesigners to load and cache its dictionary.
			get { return this.CustomItemDesigners.GetToolboxItems(); }
		}

		/// <inheritdoc />
		public NameValueCollection Settings
		{
			get { return _reportingConfiguration.Settings; }
		}

		/// <inheritdoc />
		public MapTileServerConfiguration MapTileServerConfiguration
		{
			get { return _reportingConfiguration.MapTileServerConfiguration; }
		}

		/// <inheritdoc />
		public IEnumerable<TileProviderInfo> TileProviders
		{
			get
			{
				return _reportingConfiguration.TileProviders;
			}
		}

		/// <inheritdoc />
		public FontsConfiguration FontFactory
		{
			get
			{
				return _reportingConfiguration.FontFactory;
			}
		}

		/// <summary>
		/// Builds the designer dictionary from ReportItem child elements, each needing non-empty
		/// Name and Type attributes, with BitmapResource optional.
		/// </summary>
		internal sealed class ReportItemDesignerExtensionsConfigurationHandler : IConfigurationSectionHandler
		{
			private const string SectionName = "ReportItemDesigner";
			private const string NodeName = "ReportItem";
			private const string NameKey = "Name";
			private const string TypeKey = "Type";
			private const string BitmapResourceKey = "BitmapResource";

			object IConfigurationSectionHandler.Create(object parent, object configContext, XmlNode section)
			{
				// Built-in designers come first, then the ones read from the section.
				return new CustomDesignerConfigurationDictionary(GetDefaultConfigs().Concat(ReadCustomDesigners(section)));
			}

			private static bool IsValidAttribute(XmlAttribute attribute)
			{
				return attribute != null && !string.IsNullOrEmpty(attribute.Value);
			}

			/// <summary>
			/// Any exception ends the loop but keeps entries already collected; for example, if the
			/// third node throws, the first two are still returned.
			/// </summary>
			private IEnumerable<CustomDesignerConfig> ReadCustomDesigners(XmlNode section)
			{
				var customDesignerConfigs = new List<CustomDesignerConfig>();
				try
				{
					foreach (XmlNode node in section.SelectNodes(NodeName))
					{
						if (IsValidAttribute(node.Attributes[NameKey]) &&
							IsValidAttribute(node.Attributes[TypeKey]))
						{
							// The enclosing check already guarantees non-empty Name and Type, so
							// these two fallbacks to "" never apply; only resourceName can end up
							// empty.
							string name = IsValidAttribute(node.Attributes[NameKey]) ? node.Attributes[NameKey].Value : "";
							string typeName = IsValidAttribute(node.Attributes[TypeKey]) ? node.Attributes[TypeKey].Value : "";
							string resourceName = IsValidAttribute(node.Attributes[BitmapResourceKey]) ? node.Attributes[BitmapResourceKey].Value : "";

							// Type.GetType needs an assembly-qualified name unless the type lives
							// in the calling assembly or mscorlib; a name that does not resolve
							// skips the node silently.
							Type derivedType = TryGetType(typeName);
							if (derivedType != null)
							{
								// Custom entries get no default styles and true as the last flag,
								// like the InputField default.
								customDesignerConfigs.Add(new CustomDesignerConfig(
									name,
									derivedType,
									resourceName, null, true));
							}
						}
					}
				}
				catch (Exception ex)
				{
				}
				return customDesignerConfigs;
			}
		}

		/// <summary>
		/// Each enumeration creates eight new config objects; only Barcode carries default styles,
		/// and CheckBox alone passes false as the last flag.
		/// </summary>
		private static IEnumerable<CustomDesignerConfig> GetDefaultConfigs()
		{
			yield return new CustomDesignerConfig("ContentPlaceHolder", typeof(ContentPlaceHolderDesigner), "");
			yield return new CustomDesignerConfig("BandedList", typeof(BandedListDesigner), "");
			yield return new CustomDesignerConfig(
				name: "Barcode",
				type: typeof(BarcodeDesigner),
				resourceName: "",
				styles: BarcodeStyleDefaults,
				isRdlBaseDesigner: true);
			yield return new CustomDesignerConfig("Bullet", typeof(BulletChartDesigner), "");
			yield return new CustomDesignerConfig("Sparkline", typeof(SparklineChartDesigner), "");
			yield return new CustomDesignerConfig("InputField", typeof(TextInputDesigner), "", null, true);
			yield return new CustomDesignerConfig("CheckBox", typeof(CheckboxInputDesigner), "", null, false);
			yield return new CustomDesignerConfig("FormattedText", typeof(FormattedTextDesigner), "", null, true);
		}

		/// <summary>
		/// An unknown type yields null because throwOnError is false; the two caught exception
		/// types also yield null, and any other exception propagates to the caller.
		/// </summary>
		internal static Type TryGetType(string typeName)
		{
			Type type = null;
			try
			{
				type = Type.GetType(typeName, throwOnError: false, ignoreCase: false);
			}
			catch (TargetInvocationException ex)
			{
			}
			catch (ArgumentException ex)
			{
			}
			return type;
		}

		/// <summary>
		/// Runs before any static member is used, so GetDefaultConfigs always sees a populated
		/// BarcodeStyleDefaults.
		/// </summary>
		static DesignReportingConfiguration()
		{
			BarcodeStyleDefaults = new Dictionary<string, ExpressionInfo>
			{
				{ "FontFamily", "Courier New" },
				{ "FontSize", "8pt" }
			};
		}

		/// <summary>
		/// A single shared dictionary; every Barcode config receives this same instance.
		/// </summary>
		private static IDictionary<string, ExpressionInfo> BarcodeStyleDefaults;

		internal sealed class ReportTypesConfigurationHandler : IConfigurationSectionHandler
		{
			private const string ReportTypeSectionName = "ReportType";
			private const string ReportTypeNameAttribute = "Name";

			/// <summary>
			/// Starts with an empty list, so callers always get a non-null ReportTypes, even for a
			/// null node or a section with no valid entries.
			/// </summary>
			public object Create(object parent, object configContext, XmlNode node)
			{
				var configuration = new ReportTypesConfiguration();
				configuration.ReportTypes = new List<ReportTypes>();

				if (node == null)
				{
					return configuration;
				}

				// The result is a lazy iterator: Count() enumerates it once, and each later
				// enumeration of configuration.ReportTypes re-runs the XPath query and parsing.
				var reportTypes = GetSequenceReportTypes(node);
				if (reportTypes != null && reportTypes.Count() > 0)
				{
					configuration.ReportTypes = reportTypes;
				}

				return configuration;
			}

			private IEnumerable<ReportTypes> GetSequenceReportTypes(XmlNode node)
			{
				var xmlReports = node.SelectNodes(ReportTypeSectionName);
				if (xmlReports != null && xmlReports.Count > 0)
				{
					foreach (XmlNode xmlReport in xmlReports)
					{
						// A missing Name attribute gives null, which TryParse rejects, so that
						// element is skipped.
						var reportTypeAttribute = xmlReport?.Attributes[ReportTypeNameAttribute]?.Value;
						if (ParseEnumeration<ReportTypes>(reportTypeAttribute, out ReportTypes reportType))
						{
							yield return reportType;
							continue;
						}
					}
				}
			}

			private bool ParseEnumeration<T>(string value, out T result) where T : struct
			{
				// Case is ignored, and Enum.TryParse also accepts numeric strings, including
				// values not defined in the enum.
				return Enum.TryParse<T>(value, true, out result);
			}
		}

		internal sealed class DataSourceTypesConfigurationHandler : IConfigurationSectionHandler
		{
			private const string DataSourceTypeSectionName = "DataSourceType";
			private const string DataSourceTypeNameAttribute = "Name";

			/// <summary>
			/// Mirrors ReportTypesConfigurationHandler for DataSourceType elements, with the same
			/// empty-list default.
			/// </summary>
			public object Create(object parent, object configContext, XmlNode node)
			{
				var configuration = new DataSourceTypesConfiguration();
				configuration.DataSourceTypes = new List<DataSourceType>();

				if (node == null)
				{
					return configuration;
				}

				IEnumerable<DataSourceType> reportTypes = GetSequenceReportTypes(node);
				// As with report types, the assigned sequence stays lazy and is re-evaluated on
				// every enumeration.
				if (reportTypes != null && reportTypes.Count() > 0)
				{
					configuration.DataSourceTypes = reportTypes;
				}

				return configuration;
			}

			private IEnumerable<DataSourceType> GetSequenceReportTypes(XmlNode node)
			{
				var xmlReports = node.SelectNodes(DataSourceTypeSectionName);
				if (xmlReports != null && xmlReports.Count > 0)
				{
					foreach (XmlNode xmlReport in xmlReports)
					{
						// A missing or unparsable Name attribute skips the element rather than
						// failing the section.
						var reportTypeAttribute = xmlReport?.Attributes[DataSourceTypeNameAttribute]?.Value;
						if (ParseEnumeration<DataSourceType>(reportTypeAttribute, out DataSourceType reportType))
						{
							yield return reportType;
							continue;
						}
					}
				}
			}

			private bool ParseEnumeration<T>(string value, out T result) where T : struct
			{
				return Enum.TryParse<T>(value, true, out result);
			}
		}
	}

	namespace DataSource.SmartPanel
	{
		internal partial class TreeQueryEditorAdapter : ControlAdapter<bool>
		{
			/// <summary>
			/// The adapter takes ownership of the control passed here.
			/// </summary>
			internal TreeQueryEditorAdapter(TreeQueryEditorControl treeQueryEditorControl)
			{
				_treeQueryEditorControl = treeQueryEditorControl;
			}

			/// <summary>
			/// Disposing the adapter also disposes the wrapped control, so the control must not be
			/// used after this.
			/// </summary>
			public override void Dispose()
			{
				_treeQueryEditorControl.Dispose();
			}

			/// <summary>
			/// Assigning only on change avoids triggering the control's setter when the value is
			/// already current.
			/// </summary>
			protected override void SetValueImpl(bool value)
			{
				if (_treeQueryEditorControl.MultiDatasetsEnabled.Equals(value))
					return;
				_treeQueryEditorControl.MultiDatasetsEnabled = value;
			}
		}
	}
}
