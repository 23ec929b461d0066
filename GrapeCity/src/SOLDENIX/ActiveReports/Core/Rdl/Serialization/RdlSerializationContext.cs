/*
 * Builds the per-document context that RDL serializers share and the persistence layer that loads
 * and saves page reports. The context takes a namespace URI and an optional version, derives the
 * namespace identifier, the RDL version and whether it is an AR namespace, and registers the
 * serializer surrogates on the first access to Surrogates. Fork methods return contexts for older
 * or newer RDL namespaces and carry the starting version along as a base version.
 * PersistenceFilter loads reports through RdlSerializer or ReportJsonSerializer, then checks the
 * master report and gives DataElementName values unique names within each parent. It unmerges a
 * merged report before saving and, on request, merges a loaded report with its master.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Xml;
	using System.Xml.Schema;
	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.Rdl;
	using GrapeCity.ActiveReports.Rdl.Import;
	using GrapeCity.ActiveReports.Rdl.Persistence;

	/// <summary>
	/// Implements IReportComponentFactory so that serializers can create report components through
	/// the context, and passes each request to the factory it was given.
	/// </summary>
	sealed class RdlSerializationContext : IReportComponentFactory
	{
		/// <summary>
		/// Created with this context as its argument, so every surrogate registered later works
		/// against this context's version and namespace.
		/// </summary>
		readonly SurrogateRegistry _serializerManager;
		/// <summary>
		/// One stack for the context's whole lifetime, exposed as Context; a forked context starts
		/// with its own empty stack.
		/// </summary>
		readonly Stack _context;
		/// <summary>
		/// Null only when the five-argument constructor is called with null; the shorter
		/// constructors substitute ReportComponentFactory.Instance.
		/// </summary>
		readonly IReportComponentFactory _componentFactory;
		readonly NamespaceUriIdentifier _namespaceUriIdentifier;
		string _namespace;

		readonly int _rdlVersion;
		/// <summary>
		/// When set, this overrides _rdlVersion for IsBaseRdl2008 only, so a forked context still
		/// reports the version the document started from.
		/// </summary>
		readonly int? _forcedBaseRdlVersion;

		bool _initialized;
		/// <summary>
		/// True for the Ar2022, Ar2023_04 and Ar2023_08 identifiers, as set in the main
		/// constructor; the test constructor sets it directly.
		/// </summary>
		readonly bool _isArXmlNamespace;

		/// <summary>
		/// Choosing the surrogate set depends on this value: non-null selects
		/// InitializeSerializersSoftware and null selects InitializeSerializersCompatible.
		/// </summary>
		readonly ImportOptions _import;

		internal ImportOptions ImportOptions => _import;

		public RdlSerializationContext()
			: this((IReportComponentFactory)null)
		{
		}

		/// <summary>
		/// Runs the default constructor chain first and then overwrites the version, the AR flag
		/// and the identifier; the forced base version stays null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Should be used for tests only!")]
		internal RdlSerializationContext(int rdlVersion, bool isArExtenson)
			: this((IReportComponentFactory)null)
		{
			_rdlVersion = rdlVersion;
			_isArXmlNamespace = isArExtenson;
			_namespaceUriIdentifier = NamespaceUriIdentifier.Ar2023_08;
		}

		/// <summary>
		/// Because the check is "greater than 2005", versions 2008 and 2010 give true and versions
		/// 2003 and 2005 give false.
		/// </summary>
		public bool IsRdl2008 => this._rdlVersion > 2005;

		/// <summary>
		/// Example: Fork2005 on a 2010 context gives base 2010 and version 2005, so IsRdl2008 is
		/// false and IsBaseRdl2008 is true.
		/// </summary>
		public bool IsBaseRdl2008 => (this._forcedBaseRdlVersion ?? this._rdlVersion) > 2005;

		public bool IsArNamespace => this._isArXmlNamespace;

		public NamespaceUriIdentifier NamespaceId => this._namespaceUriIdentifier;

		public RdlSerializationContext(IReportComponentFactory componentFactory)
			: this(componentFactory ?? ReportComponentFactory.Instance, string.Empty, null, null, null)
		{
		}

		/// <summary>
		/// The namespaceUri string isn't stored; NamespaceUri is later rebuilt from the derived
		/// identifier.
		/// </summary>
		public RdlSerializationContext(IReportComponentFactory componentFactory, string namespaceUri, int? baseRdlVersion = null, int? rdlVersion = null, ImportOptions import = null)
		{
			_componentFactory = componentFactory;
			_serializerManager = new SurrogateRegistry(this);
			_context = new Stack();

			_namespaceUriIdentifier = ReportSchemas.GetNamespaceUriIdentifier(namespaceUri);
			_isArXmlNamespace = _namespaceUriIdentifier == NamespaceUriIdentifier.Ar2022 || _namespaceUriIdentifier == NamespaceUriIdentifier.Ar2023_04 || _namespaceUriIdentifier == NamespaceUriIdentifier.Ar2023_08;

			_forcedBaseRdlVersion = baseRdlVersion;
			// Order of precedence: an explicit rdlVersion wins, then the version read from the
			// namespace, then 2003 when the namespace yields none.
			this._rdlVersion = rdlVersion ?? ReportSchemas.GetRdlVersionFromNamespace(namespaceUri).GetValueOrDefault(2003);
			this._import = import;
		}

		/// <summary>
		/// For an AR namespace, returns a context with the same namespace, base 2005 and version
		/// 2008, unless this context already has those values. For any other namespace, a context
		/// above 2005 moves to the Rdl2005 namespace and keeps its current base (or version) as the
		/// base. Forked contexts receive no ImportOptions, so they always use the compatible
		/// surrogate set.
		/// </summary>
		public RdlSerializationContext Fork2005() => IsArNamespace ? (_forcedBaseRdlVersion != 2005 || _rdlVersion != 2008 ) ? new RdlSerializationContext(_componentFactory, this.NamespaceUri, 2005, 2008) : this :
				(_rdlVersion > 2005) ? new RdlSerializationContext(_componentFactory, ReportSchemas.GetRdlNamespaceUri(NamespaceUriIdentifier.Rdl2005), _forcedBaseRdlVersion ?? _rdlVersion, 2005) : this;
		/// <summary>
		/// An AR context is returned unchanged; a 2003 or 2005 context moves to the Rdl2008
		/// namespace with its old version kept as the base. Example: a 2005 context gives base 2005
		/// and version 2008.
		/// </summary>
		public RdlSerializationContext Fork2008() => IsArNamespace ? this :
				(_rdlVersion <= 2005) ? new RdlSerializationContext(_componentFactory, ReportSchemas.GetRdlNamespaceUri(NamespaceUriIdentifier.Rdl2008), _forcedBaseRdlVersion ?? _rdlVersion, 2008) : this;
		/// <summary>
		/// Same pattern as Fork2008 with 2010 as the target, so a 2008 context forks and a 2010
		/// context is returned as it is.
		/// </summary>
		public RdlSerializationContext Fork2010() => IsArNamespace ? this :
				(_rdlVersion <= 2008) ? new RdlSerializationContext(_componentFactory, ReportSchemas.GetRdlNamespaceUri(NamespaceUriIdentifier.Rdl2010), _forcedBaseRdlVersion ?? _rdlVersion, 2010) : this;

		/// <summary>
		/// Registers the surrogate set used when no ImportOptions are given. Each call goes through
		/// the Surrogates getter, which doesn't recurse because _initialized is already true at
		/// that point.
		/// </summary>
		void InitializeSerializersCompatible()
		{
			Surrogates.SetSurrogate(new ReportSerializer(this));
			Surrogates.SetSurrogate(new ReportItemsSerializer(this));
			Surrogates.SetSurrogate(new DataSetReferenceSerializer(this));
			Surrogates.SetSurrogate(new StyleSerializer(this));
			Surrogates.SetSurrogate(new ActionSerializer(this));
			Surrogates.SetSurrogate(new ImageSerializer(this));
			Surrogates.SetSurrogate(new LineSerializer(this));
			Surrogates.SetSurrogate(new RectangleSerializer(this));
			Surrogates.SetSurrogate(new TextBoxSerializer(this));
			Surrogates.SetSurrogate(new CheckBoxSerializer(this));
			Surrogates.SetSurrogate(new VisibilitySerializer(this));
			Surrogates.SetSurrogate(new CustomSerializer(this));
			Surrogates.SetSurrogate(new ListSerializer(this));
			Surrogates.SetSurrogate(new FiltersSerializer(this));
			Surrogates.SetSurrogate(new DatasetParametersSerializer(this));
			Surrogates.SetSurrogate(new FilterValuesSerializer(this));
			Surrogates.SetSurrogate(new GroupingSerializer(this, "Grouping"));
			Surrogates.SetSurrogate(new TableGroupingSerializer(this));
			// A second GroupingSerializer is registered with the extra arguments "Group" and this
			// context's NamespaceUri, besides the plain registration made two lines earlier.
			Surrogates.SetSurrogate(new GroupingSerializer(this, "Grouping"), "Group", NamespaceUri);
			Surrogates.SetSurrogate(new SortingSerializer(this));
			Surrogates.SetSurrogate(new SortByCollectionSerializer(this));
			Surrogates.SetSurrogate(new TableSerializer(this));
			Surrogates.SetSurrogate(new SubreportSerializer(this));
			Surrogates.SetSurrogate(new MatrixSerializer(this));
			Surrogates.SetSurrogate(new CustomReportItemSerializer(this));
			Surrogates.SetSurrogate(new ChartSerializer(this));
			Surrogates.SetSurrogate(new MapReportSerializer(this));
			Surrogates.SetSurrogate(new DataGroupingsSerializer(this));
			Surrogates.SetSurrogate(new CustomPropertiesSurrogate(this));
			Surrogates.SetSurrogate(new PageHeaderFooterSerializer(this));
			Surrogates.SetSurrogate(new DataValuesSerializer(this));
			Surrogates.SetSurrogate(new FixedPageSerializer(this));
			Surrogates.SetSurrogate(new PagesSerializer(this));
			Surrogates.SetSurrogate(new PageSerializer(this));
			Surrogates.SetSurrogate(new OverflowPlaceHolderSerializer(this));
			Surrogates.SetSurrogate(new ShapeSerializer(this));
			Surrogates.SetSurrogate(new TablixReader(this));
			Surrogates.SetSurrogate(new NavigationItemSerializer(this));
			Surrogates.SetSurrogate(new LabelDataSerializer(this));
			Surrogates.SetSurrogate(new SliderSerializer(this));
			Surrogates.SetSurrogate(new CoverFlowSurrogate(this));
			Surrogates.SetSurrogate(new PlayAxisSerializer(this));
			Surrogates.SetSurrogate(new TabStripSerializer(this));
			Surrogates.SetSurrogate(new BandLayoutOptionsSerializer(this));
			Surrogates.SetSurrogate(new PageBreakSerializer(this));
			Surrogates.SetSurrogate(new ActionInfoSerializer(this));
			Surrogates.SetSurrogate(new LocalizationResourcesSerializer(this));
			Surrogates.SetSurrogate(new TableOfContentsSerializer(this));
			Surrogates.SetSurrogate(new StyleSheetSerializer(this));
			Surrogates.SetSurrogate(new DataSetSerializer(this));
			Surrogates.SetSurrogate(new DataSetsSerializer(this));
			Surrogates.SetSurrogate(new DataSourceSerializer(this));
			Surrogates.SetSurrogate(new DataSourcesSerializer(this));
			Surrogates.SetSurrogate(new EmbeddedImageSerializer(this));
			Surrogates.SetSurrogate(new EmbeddedStyleSheetSerializer(this));
			Surrogates.SetSurrogate(new ReportParameterSerializer(this));
			Surrogates.SetSurrogate(new ReportParametersSerializer(this));
			Surrogates.SetSurrogate(ReportSectionMapping.Create(this));
			Surrogates.SetSurrogate(ReportSectionMapping.Collection(this));
			Surrogates.SetSurrogate(new ReportSectionPageSerializer(this));
			Surrogates.SetSurrogate(new BodySerializer(this));
			Surrogates.SetSurrogate(ReportSlicerMapping.Create(this));
			Surrogates.SetSurrogate(ReportSlicerMapping.Collection(this));
			Surrogates.SetSurrogate(new DefaultValueSerializer(this));
			Surrogates.SetSurrogate(new SeriesLineStyleSerializer(this));
			// Registered first, so the DVChart element name stays DVChartSerializer's (the reader) and the chart
			// definition type finds its writer.
			Surrogates.SetSurrogate(new ChartXmlWriter(this));
			Surrogates.SetSurrogate(new DVChartSerializer(this));
			Surrogates.SetSurrogate(new GridSerializer(this));
			Surrogates.SetSurrogate(PartItemMapping.Create(this));
			Surrogates.SetSurrogate(PartItemMapping.MappedPropertySurrogate(this));
			Surrogates.SetSurrogate(PartItemMapping.MappedPropertiesSurrogate(this));
			Surrogates.SetSurrogate(LibraryMapping.Create(this));
			Surrogates.SetSurrogate(LibraryMapping.Collection(this));
			Surrogates.SetSurrogate(ReportPartMapping.Create(this));
			Surrogates.SetSurrogate(ReportPartMapping.Collection(this));
			Surrogates.SetSurrogate(ReportPartMapping.ReportPartPropertiesSurrogate(this));
			Surrogates.SetSurrogate(ReportPartMapping.ReportPartPropertySurrogate(this));
		}

		/// <summary>
		/// Import variant: ChartImporter and TextBoxItemConverter, built from ImportOptions,
		/// replace ChartSerializer and TextBoxSerializer. The slicer, part item, library and report
		/// part mappings are absent.
		/// </summary>
		private void InitializeSerializersSoftware()
		{
			Surrogates.SetSurrogate(new ReportSerializer(this));
			Surrogates.SetSurrogate(new ReportItemsSerializer(this));
			Surrogates.SetSurrogate(new DataSetReferenceSerializer(this));
			Surrogates.SetSurrogate(new StyleSerializer(this));
			Surrogates.SetSurrogate(new ActionSerializer(this));
			Surrogates.SetSurrogate(new ImageSerializer(this));
			Surrogates.SetSurrogate(new LineSerializer(this));
			Surrogates.SetSurrogate(new RectangleSerializer(this));
			Surrogates.SetSurrogate(new CheckBoxSerializer(this));
			Surrogates.SetSurrogate(new VisibilitySerializer(this));
			Surrogates.SetSurrogate(new CustomSerializer(this));
			Surrogates.SetSurrogate(new ListSerializer(this));
			Surrogates.SetSurrogate(new FiltersSerializer(this));
			Surrogates.SetSurrogate(new DatasetParametersSerializer(this));
			Surrogates.SetSurrogate(new FilterValuesSerializer(this));
			Surrogates.SetSurrogate(new GroupingSerializer(this, "Grouping"));
			Surrogates.SetSurrogate(new TableGroupingSerializer(this));
			Surrogates.SetSurrogate(new GroupingSerializer(this, "Grouping"), "Group", NamespaceUri);
			Surrogates.SetSurrogate(new SortingSerializer(this));
			Surrogates.SetSurrogate(new SortByCollectionSerializer(this));
			Surrogates.SetSurrogate(new TableSerializer(this));
			Surrogates.SetSurrogate(new SubreportSerializer(this));
			Surrogates.SetSurrogate(new MatrixSerializer(this));
			Surrogates.SetSurrogate(new CustomReportItemSerializer(this));
			Surrogates.SetSurrogate(new ChartImporter(this, ImportOptions?.ChartOptions));
			Surrogates.SetSurrogate(new TextBoxItemConverter(this, ImportOptions?.TextBoxOptions));
			Surrogates.SetSurrogate(new MapReportSerializer(this));
			Surrogates.SetSurrogate(new DataGroupingsSerializer(this));
			Surrogates.SetSurrogate(new CustomPropertiesSurrogate(this));
			Surrogates.SetSurrogate(new PageHeaderFooterSerializer(this));
			Surrogates.SetSurrogate(new DataValuesSerializer(this));
			Surrogates.SetSurrogate(new FixedPageSerializer(this));
			Surrogates.SetSurrogate(new PagesSerializer(this));
			Surrogates.SetSurrogate(new PageSerializer(this));
			Surrogates.SetSurrogate(new OverflowPlaceHolderSerializer(this));
			Surrogates.SetSurrogate(new ShapeSerializer(this));
			Surrogates.SetSurrogate(new TablixReader(this));
			Surrogates.SetSurrogate(new NavigationItemSerializer(this));
			Surrogates.SetSurrogate(new LabelDataSerializer(this));
			Surrogates.SetSurrogate(new SliderSerializer(this));
			Surrogates.SetSurrogate(new CoverFlowSurrogate(this));
			Surrogates.SetSurrogate(new PlayAxisSerializer(this));
			Surrogates.SetSurrogate(new TabStripSerializer(this));
			Surrogates.SetSurrogate(new BandLayoutOptionsSerializer(this));
			Surrogates.SetSurrogate(new PageBreakSerializer(this));
			Surrogates.SetSurrogate(new ActionInfoSerializer(this));
			Surrogates.SetSurrogate(new LocalizationResourcesSerializer(this));
			Surrogates.SetSurrogate(new TableOfContentsSerializer(this));
			Surrogates.SetSurrogate(new StyleSheetSerializer(this));
			Surrogates.SetSurrogate(new DataSetSerializer(this));
			Surrogates.SetSurrogate(new DataSetsSerializer(this));
			Surrogates.SetSurrogate(new DataSourceSerializer(this));
			Surrogates.SetSurrogate(new DataSourcesSerializer(this));
			Surrogates.SetSurrogate(new EmbeddedImageSerializer(this));
			Surrogates.SetSurrogate(new EmbeddedStyleSheetSerializer(this));
			Surrogates.SetSurrogate(new ReportParameterSerializer(this));
			Surrogates.SetSurrogate(new ReportParametersSerializer(this));
			Surrogates.SetSurrogate(ReportSectionMapping.Create(this));
			Surrogates.SetSurrogate(ReportSectionMapping.Collection(this));
			Surrogates.SetSurrogate(new ReportSectionPageSerializer(this));
			Surrogates.SetSurrogate(new BodySerializer(this));
			Surrogates.SetSurrogate(new DefaultValueSerializer(this));
			Surrogates.SetSurrogate(new SeriesLineStyleSerializer(this));
			// Registered first, so the DVChart element name stays DVChartSerializer's (the reader) and the chart
			// definition type finds its writer.
			Surrogates.SetSurrogate(new ChartXmlWriter(this));
			Surrogates.SetSurrogate(new DVChartSerializer(this));
			Surrogates.SetSurrogate(new GridSerializer(this));
		}

		/// <summary>
		/// Lazy, so the surrogate set is chosen from ImportOptions on the first access and can't
		/// change afterwards.
		/// </summary>
		public SurrogateRegistry Surrogates
		{
			get
			{
				if (!_initialized)
				{
					// Must be set before registration, because each SetSurrogate call inside the
					// initializers reads this property again; otherwise the getter would call
					// itself forever.
					_initialized = true;
					if (ImportOptions != null)
						InitializeSerializersSoftware();
					else
						InitializeSerializersCompatible();
				}
				return _serializerManager;
			}
		}

		/// <summary>
		/// Cached the first time it is read; an empty cached value is recomputed on the next read.
		/// </summary>
		public string NamespaceUri
		{
			get
			{
				if (string.IsNullOrEmpty(this._namespace))
				{
					this._namespace = ReportSchemas.GetRdlNamespaceUri(this._namespaceUriIdentifier);
				}
				return this._namespace;
			}
		}

		public int RdlVersion => _rdlVersion;

		public string GetNamespaceUri(NamespaceUriIdentifier namespaceUriIdentifier) => ReportSchemas.GetRdlNamespaceUri(namespaceUriIdentifier);

		/// <summary>
		/// Non-AR contexts report RdlExtension as their AR namespace.
		/// </summary>
		public NamespaceUriIdentifier GetArNamespace() => IsArNamespace ? this._namespaceUriIdentifier : NamespaceUriIdentifier.RdlExtension;

		XmlReaderSettings _defaultSettings;
		/// <summary>
		/// Built once per context and then shared, so a caller that changes the returned settings
		/// changes them for every later caller. Schema validation runs against every schema that
		/// ReportSchemas provides.
		/// </summary>
		public XmlReaderSettings GetDefaultSettings()
		{
			if (_defaultSettings == null)
			{
				XmlReaderSettings defaultSettings = new XmlReaderSettings();
				foreach (var xmlSchema in ReportSchemas.GetSchemas())
				{
					defaultSettings.Schemas.Add(xmlSchema);
				}
				defaultSettings.ValidationType = ValidationType.Schema;
				// Because a handler is attached, XmlReader reports schema validation problems
				// through this event instead of throwing XmlSchemaValidationException.
				defaultSettings.ValidationEventHandler += DefaultSettings_ValidationEventHandler;
				_defaultSettings = defaultSettings;
			}
			return _defaultSettings;
		}

		private void DefaultSettings_ValidationEventHandler(object sender, ValidationEventArgs e)
		{
			if (e.Message != null)
				e.Message.IndexOf("http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");
		}

		public XmlSchema[] GetSchemas() => ReportSchemas.GetSchemas();

		public bool IsRdlNamespace(string namespaceURI) => ReportSchemas.IsRdlNamespace(namespaceURI);

		/// <summary>
		/// The comparison is case-insensitive and ordinal.
		/// </summary>
		public bool IsDDRdlExtensionNamespace(string namespaceURI) => String.Equals(GetNamespaceUri(NamespaceUriIdentifier.RdlExtension), namespaceURI, StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// Only the Ar2022 and Ar2023_08 URIs match, case-insensitively.
		/// </summary>
		public bool IsArRdlNamespace(string namespaceURI) =>
			String.Equals(GetNamespaceUri(NamespaceUriIdentifier.Ar2022), namespaceURI, StringComparison.OrdinalIgnoreCase)
			|| String.Equals(GetNamespaceUri(NamespaceUriIdentifier.Ar2023_08), namespaceURI, StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// Because of ConditionalAttribute, calls to this method and the three below are removed,
		/// arguments included, in builds without the DEBUG symbol.
		/// </summary>
		[Conditional("DEBUG")]
		public void RegisterError(string message, params object[] args)
		{
		}

		[Conditional("DEBUG")]
		public void RegisterWarning(string message, params object[] args)
		{
		}

		[Conditional("DEBUG")]
		public void RegisterVerbose(string message, params object[] args)
		{
		}

		/// <summary>
		/// Serializers share this stack to push and pop state while they walk nested elements.
		/// </summary>
		public Stack Context => this._context;

		public Serializers.ReportDefaults Defaults => Serializers.ReportDefaults.Singleton;

		/// <summary>
		/// A request goes to the injected factory when there is one; otherwise it uses the explicit
		/// implementation below, which returns null for a type that doesn't implement IComponent.
		/// </summary>
		public IComponent CreateComponent(Type componentType) =>
			this._componentFactory != null
			? this._componentFactory.CreateComponent(componentType)
			: ((IReportComponentFactory)this).CreateComponent(componentType);

		IComponent IReportComponentFactory.CreateComponent(Type componentType) => Activator.CreateInstance(componentType) as IComponent;

		/// <summary>
		/// Returns null for elements in the context's own namespace. For other namespaces it
		/// returns the prefix already bound on the writer, or "dd" when none is bound. The
		/// comparison is an ordinal string equality.
		/// </summary>
		public string GetPrefix(XmlWriter writer, string elementNamespace)
		{
			if (elementNamespace == this.NamespaceUri)
				return null;

			return writer.LookupPrefix(elementNamespace) ?? "dd";
		}
	}

	static class RdlContextExtensions
	{
		/// <summary>
		/// Shorthand that serializers use for the RdlExtension namespace URI.
		/// </summary>
		public static string RdlExtensionNs(this RdlSerializationContext manager)
		{
			return manager.GetNamespaceUri(NamespaceUriIdentifier.RdlExtension);
		}
	}

}
namespace GrapeCity.ActiveReports.Rdl.Persistence
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Xml;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Core.Rdl.Serialization;
	using GrapeCity.ActiveReports.Rdl.Json;

	/// <summary>
	/// Exception class.
	/// </summary>
	public sealed class PersistenceException : Exception
	{
		public enum ErrorCodes
		{
			UnrecognizedFileFormat,
			MissingNamespaceURI
		}

		/// <summary>
		/// Reads back the name stored by the constructor and parses it into the enum, so the code
		/// survives being copied through Data.
		/// </summary>
		public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), this.Data["ErrorCode"].ToString());

		public PersistenceException(ErrorCodes errorCode, string message) :
			base(message)
		{
			Data["ErrorCode"] = errorCode.ToString();
		}
	}

	/// <summary>
	/// Wraps RdlSerializer and ReportJsonSerializer with master-report handling: unmerging before a
	/// save, merging on request after a load, and DataElementName de-duplication after every load.
	/// </summary>
	public sealed class PersistenceFilter
	{
		private IMasterContentService _masterContentService;
		private readonly ResourceLocator _resourceLocator;
		private readonly IReportComponentFactory _factory;
		private Report _report;
		private bool _isSnapShotFilter;
		/// <summary>
		/// Matches the run of digits at the very end of a name; "TextBox12" gives "12", and "A1B"
		/// gives no match.
		/// </summary>
		private static Regex regExID = new Regex(@"\d+$", RegexOptions.Compiled);

		/// <summary>
		/// Whether the report read was converted from a legacy report; this reader converts none.
		/// </summary>
		public bool IsConvertedFromLegacyReport { get; private set; }

		/// <summary>
		/// PersistenceFilter constructor
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="factory">factory</paramref> parameter cannot be null</exception>
		public PersistenceFilter(IReportComponentFactory factory, Report report, ResourceLocator resourceLocator, IMasterContentService masterContentService = null, bool isSnapShotFilter = false)
		{
			// Only the factory is required; a null resourceLocator makes PostDeserialization,
			// MergeWithMaster and CreateFromMaster skip the master lookup.
			_factory = factory ?? throw new ArgumentNullException(nameof(factory));
			_report = report;
			_resourceLocator = resourceLocator;
			_masterContentService = masterContentService;
			_isSnapShotFilter = isSnapShotFilter;
		}

		/// <summary>
		/// Get Master Content Service
		/// </summary>
		public IMasterContentService MasterContentService => _masterContentService;

		/// <summary>
		/// A report that names a master and is merged is unmerged before saving. The first time
		/// this happens, the master content service is built from the master loaded through the
		/// resource locator. Any other report, null included, is returned as it is.
		/// </summary>
		private Report PreSerialization(Report report)
		{
			if (!string.IsNullOrWhiteSpace(report?.MasterReport))
			{
				if (report.IsMerged)
				{
					if (_masterContentService == null)
					{
						using (Stream masterReportStream = LocateMasterReport(report.MasterReport, _resourceLocator))
							_masterContentService = new MasterContentService(GetMasterReport(masterReportStream), report);
					}
					return MasterMerge.UnmergeCombinedReport(report, _masterContentService);
				}
			}
			return report;
		}

		/// <summary>
		/// Runs after every load, whatever its format.
		/// </summary>
		private static void PostDeserialization(Report report, ResourceLocator resourceLocator)
		{
			if (!string.IsNullOrEmpty(report.MasterReport))
			{
				if (resourceLocator != null)
				{
					// Opens and at once disposes the master stream, so a missing master throws
					// MasterReportNotFoundException during load. With a DefaultResourceLocator
					// this also updates its MasterReportUri.
					LocateMasterReport(report.MasterReport, resourceLocator).Dispose();
				}
			}

			// First occurrence wins. Example: two items in one parent both named "Total" leave the
			// first as "Total", and the second, a TextBox named TextBox5, becomes "TextBox5". A
			// synthesized name that matches a later item's own name causes that later item to be
			// renamed in turn.
			var reportItems = ReportItemExtensions2.AllReportItems(report);

			// Ensure unique DataElementName (PageReport.DataElementName)
			// Note: DataElementName is already unique, but "syntheticName + ID" could conflict with other actual name
			var dict = new Dictionary<IReportComponentContainer, HashSet<string>>();
			foreach (var ri in reportItems)
			{
				if (!string.IsNullOrEmpty(ri.DataElementName))
				{
					string dataElementName = ri.DataElementName;
					if (!dict.ContainsKey(ri.Parent))
						dict[ri.Parent] = new HashSet<string>();

					if (dict[ri.Parent].Contains(dataElementName))
					{
						dataElementName = CreateDataElementName(dict[ri.Parent], ri);
					}

					dict[ri.Parent].Add(dataElementName);
					ri.DataElementName = dataElementName;
				}
			}
		}

		/// <summary>
		/// Create unique name for PageReport.DataElementName from the Report Definition Component name.
		/// </summary>
		public static string CreateDataElementName(HashSet<string> names, ReportItem item)
		{
			// Doesn't add the result to names; the caller does that.
			if (names == null) throw new ArgumentNullException(nameof(names));
			if (item == null) throw new ArgumentNullException(nameof(item));

			string name;
			// The CLR type name is the prefix, except for CustomReportItem, which uses the short
			// class name taken from its Type string.
			string synthName = item.GetType().Name;
			if (item is CustomReportItem cri)
			{
				synthName = ExtractType(cri.Type);
			}

			// Counting starts from the trailing number of the item's own name, or from 1. Example:
			// "Chart3" with "Chart3" already taken yields "Chart4".
			long typeId = ExtractID(item.Name);
			do
			{
				// checked makes the counter throw OverflowException instead of wrapping when it
				// passes long.MaxValue.
				name = string.Format("{0}{1}", synthName, checked(typeId++));
			} while (names.Contains(name)); // Check uniqueness

			return name;
		}

		/// <summary>
		/// Returns 1 for a null or empty name or a name without trailing digits. long.Parse throws
		/// OverflowException for a digit run beyond the range of long.
		/// </summary>
		internal static long ExtractID(string name)
		{
			const int defaultID = 1;

			if (string.IsNullOrEmpty(name))
				return defaultID; // No ID part.

			var id = regExID.Match(name).Value;
			if (!string.IsNullOrEmpty(id))
				return long.Parse(id);

			return defaultID; // No ID part.
		}

		/// <summary>
		/// Returns string.Empty for a null or empty Type, so such a custom item gets a name made
		/// only of digits.
		/// </summary>
		internal static string ExtractType(string type)
		{
			if (string.IsNullOrEmpty(type))
				return string.Empty;

			string name = type;

			// Extract the first part, before "," since it has both "Namespace.ClassName" and "Assembly"
			// ex) "MyReports.Script.MyUserCustomReportItem,MyReports.Script, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null"
			int index = name.IndexOf(",");
			// "> 0" instead of ">= 0" leaves a string that begins with a comma or dot unchanged at
			// that step.
			if (index > 0)
				name = name.Substring(0, index).Trim();

			// Extract the last part after "."
			// ex) "MyReports.Script.MyUserCustomReportItem" ==> "MyUserCustomReportItem"
			index = name.LastIndexOf(".");
			if (index > 0)
				name = name.Substring(index + 1);

			return name;
		}

		/// <summary>
		/// Rejects null or empty text, a leading digit or underscore, and any character that isn't
		/// a Unicode letter, digit or underscore. Example: "Text_1" passes, while "_a" and "a-b"
		/// fail.
		/// </summary>
		private static bool IsValidCLRIdentifier(string identifier)
		{
			if (String.IsNullOrEmpty(identifier))
				return false;

			// cannot begin with a digit or underscore
			if (Char.IsDigit(identifier, 0) || identifier[0] == '_')
				return false;

			// letters, numbers and underscores are allowed
			for (int i = 0; i < identifier.Length; i++)
			{
				if (Char.IsLetterOrDigit(identifier, i) == false && identifier[i] != '_')
					return false;
			}

			return true;
		}

		private Report GetMasterReport(Stream stream)
		{
			// Rewinding is required because a stream copied into a MemoryStream ends positioned at
			// its end, and because MergeWithMaster reads the same stream twice.
			stream.Position = 0;
			// The StreamReader is not disposed here, which leaves the stream open for a second
			// read. mergeWithMaster is false, so the master's own master is not merged in.
			return Load(new StreamReader(stream, Encoding.UTF8), _resourceLocator, false);
		}

		/// <summary>
		/// Load Page report from stream reader
		/// </summary>
		public static Report Load(TextReader streamReader, ResourceLocator resourceLocator = null, bool mergeWithMaster = true)
		{
			// Use the default resource locator if null specified
			if (resourceLocator == null) resourceLocator = new DefaultResourceLocator();

			// The empty Report is only a placeholder; the setter lambda replaces it with the
			// deserialized report.
			var filter = new PersistenceFilter(new ReportComponentFactory(), new Report(), resourceLocator);
			filter.DeserializeRoot(streamReader, r => filter._report = r);
			// MergeWithMaster returns a different object than filter._report whenever a merge
			// happens.
			if (!filter._report.IsMerged & mergeWithMaster) return filter.MergeWithMaster();
			return filter._report;
		}

		/// <summary>
		/// The caller owns the returned stream, which is always non-null and seekable. An empty
		/// URI, a null resource, or any exception from the locator ends as
		/// MasterReportNotFoundException; the last case keeps the original exception as the inner
		/// exception.
		/// </summary>
		private static Stream LocateMasterReport(string masterReportUri, ResourceLocator resourceLocator)
		{
			if (string.IsNullOrEmpty(masterReportUri)) throw new MasterReportNotFoundException();

			Stream stream;
			try
			{
				var resource = resourceLocator.GetResource(new ResourceInfo(masterReportUri, ResourceType.MasterReport));

				if (resource.Value != null)
				{
					// Update the MasterReportUri property of DefaultResourceLocator
					if (resourceLocator is DefaultResourceLocator drl)
					{
						drl.MasterReportUri = resource.ParentUri;
					}
				}

				stream = resource.Value;

				// A non-seekable stream is copied into memory so that GetMasterReport can set
				// Position.
				if (stream != null && !stream.CanSeek)
				{
					var localMemory = new MemoryStream();
					stream.CopyTo(localMemory);
					stream = localMemory;
				}
			}
			catch (Exception e)
			{
				throw new MasterReportNotFoundException(e);
			}

			if (stream == null)
				throw new MasterReportNotFoundException();

			return stream;
		}

		/// <summary>
		/// Loads a second, untouched copy of the master from the same stream, separate from the
		/// object that was merged.
		/// </summary>
		private void UpdateMasterContentService(Stream masterReportStream, Report combinedReport)
		{
			// Get original master report
			var masterReport = GetMasterReport(masterReportStream);

			if (_masterContentService == null)
				_masterContentService = new MasterContentService(masterReport, combinedReport);
			else
				_masterContentService.UpdateReports(masterReport, combinedReport);
		}

		/// <summary>
		/// Serialize Page report root to file with FileInfo
		/// </summary>
		public void SerializeRoot(Report report, FileInfo file)
		{
			// Snapshot filters save the report exactly as it is and skip unmerging.
			if (!_isSnapShotFilter)
				report = PreSerialization(report);

			// The format is chosen only by the ".rdlx-json" extension; any other file, or a null
			// file, goes to RdlSerializer.
			if (IsJsonReport(file))
				ReportJsonSerializer.Save(report, file);
			else
				new RdlSerializer(_factory).SerializeRoot(report, file);
		}

		/// <summary>
		/// Serialize Page report root to writer with XmlWriter
		/// </summary>
		public void SerializeRoot(Report report, XmlWriter writer)
		{
			// This overload always writes RDL, since an XmlWriter can't carry JSON.
			if (!_isSnapShotFilter)
				report = PreSerialization(report);

			new RdlSerializer(_factory).SerializeRoot(report, writer);
		}

		/// <summary>
		/// Merge With master file
		/// </summary>
		public Report MergeWithMaster()
		{
			// Returns _report unchanged when it names no master, is already merged, or has no
			// resource locator; _report itself is never reassigned here.
			Report combinedReport = _report;
			if (combinedReport.MasterReport.Length > 0)
			{
				if (!combinedReport.IsMerged)
				{
          string name = combinedReport.MasterReport;
          if (_resourceLocator != null)
					{
						using (Stream masterReportStream = LocateMasterReport(name, _resourceLocator))
						{
							var masterReport = GetMasterReport(masterReportStream);
							// After MergeSourceIntoTarget(masterReport, combinedReport), the
							// object returned by this method is masterReport.
							MasterMerge.MergeSourceIntoTarget(masterReport, combinedReport);

							// Prepare MasterContentService for later use
							UpdateMasterContentService(masterReportStream, masterReport);
							combinedReport = masterReport;
						}
					}
				}
			}

			return combinedReport;
		}

		/// <summary>
		/// Deserialize Page report definition
		/// </summary>
		public void DeserializeRoot(TextReader reader, Action<Report> setter)
		{
			// RdlSerializer uses IReportComponentFactory
			var serialization = new RdlSerializer(_factory);

			// Reads RDL XML only.
			var rd = serialization.DeserializeRoot(reader);

			// Separated as RdlSerializer relies on IReportComponentFactory, and yet it's effectively a report model-specific persistence filter
			setter(rd);
			// The setter has already run, so the caller holds the report even when this step
			// throws because the master report can't be found.
			PostDeserialization(rd, _resourceLocator);
		}

		/// <summary>
		/// Deserialize of Page report definition
		/// </summary>
		public static Report DeserializeRoot(TextReader reader, ResourceLocator resourceLocator, IReportComponentFactory reportComponentFactory = null)
		{
			// RdlSerializer uses IReportComponentFactory
			var serialization = new RdlSerializer(reportComponentFactory ?? ReportComponentFactory.Instance);

			// A null factory falls back to the shared ReportComponentFactory.Instance; a null
			// locator skips only the master check, and de-duplication still runs.
			var rd = serialization.DeserializeRoot(reader);

			// Separated as RdlSerializer relies on IReportComponentFactory, and yet it's effectively a report model-specific persistence filter
			PostDeserialization(rd, resourceLocator);
			return rd;
		}

		public Report DeserializeRoot(FileInfo file)
		{
			// RdlSerializer uses IReportComponentFactory
			var serialization = new RdlSerializer(_factory);
			// The JSON path doesn't use the factory.
			var report = IsJsonReport(file) ? ReportJsonSerializer.Load(file) : serialization.DeserializeRoot(file);

			// Separated as DeserializeRoot relies on IReportComponentFactory, and yet it's effectively a report model-specific persistence filter
			PostDeserialization(report, _resourceLocator);
			return report;
		}

		/// <summary>
		/// An RDLX-JSON file (.rdlx-json) is read and written by ReportJsonSerializer, any other file as RDL (XML).
		/// </summary>
		private static bool IsJsonReport(FileInfo file)
			=> file != null && string.Equals(file.Extension, ".rdlx-json", StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// A report containing ContentPlaceholders is initialized from its master report.
		/// </summary>
		public Report CreateFromMaster()
		{
			// Works like MergeWithMaster, but calls only CopyContentPlaceHolders and always
			// returns the _report object itself, without touching the master content service.
			Report combinedMaster = _report;
			if (combinedMaster.MasterReport.Length > 0)
			{
				if (!combinedMaster.IsMerged)
				{
					string name = combinedMaster.MasterReport;
					if (_resourceLocator != null)
					{
						using (Stream masterReportStream = LocateMasterReport(name, _resourceLocator))
						{
							var masterReport = GetMasterReport(masterReportStream);
							MasterMerge.CopyContentPlaceHolders(masterReport, combinedMaster);
						}
					}
				}
			}

			return combinedMaster;
		}
	}

	/// <summary>
	/// Default factory for the context and the filter. Its direct cast throws InvalidCastException
	/// for a type that isn't IComponent, whereas the context's own fallback returns null.
	/// </summary>
	public class ReportComponentFactory : IReportComponentFactory
	{
		IComponent IReportComponentFactory.CreateComponent(Type componentType)
		{
			return (IComponent)Activator.CreateInstance(componentType);
		}

		/// <summary>
		/// Shared instance that the context constructor and the static DeserializeRoot use when
		/// they are given a null factory.
		/// </summary>
		public static ReportComponentFactory Instance = new ReportComponentFactory();
	}
}
