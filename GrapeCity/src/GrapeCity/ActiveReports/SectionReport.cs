using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Internal;


namespace GrapeCity.ActiveReports
{
	// The section report's parameters (the document model holds a ParameterCollection too).
	using ParameterCollection = GrapeCity.ActiveReports.SectionReportModel.ParameterCollection;
	/// <summary>
	/// Defines an ActiveReport Section report.
	/// </summary>
	[
	DefaultProperty("Name"),
	DefaultEvent("ReportStart"),
	DesignerCategory("Component"),
	Designer("GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner, SOLDENIX.ActiveReports.Design.Win, "
	+ "Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IRootDesigner)),
	RootDesignerSerializer("GrapeCity.ActiveReports.Serializer.ReportRootCodeDomSerializer, SOLDENIX.ActiveReports.Serializer, "
	+ "Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design", true),
	DesignerSerializer("GrapeCity.ActiveReports.Serializer.ReportCodeDomSerializer, SOLDENIX.ActiveReports.Serializer, "
	+ "Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"),
	ToolboxItem(false),
	LicenseProvider(typeof(LicenseHelper))
	]
	public class SectionReport : MarshalByRefObject, IComponent, IDisposable, IStyleSheetProvider, ISupportInitialize, ICloneable
	{
		/// <summary>
		/// Specifies the layout format of a saved report.
		/// </summary>
		public enum RpxFormat
		{
			/// <summary>
			/// Both values take the same path in every SaveLayout overload; any other integer cast
			/// to RpxFormat makes SaveLayout throw InvalidEnumArgumentException.
			/// </summary>
			Arnet,
			Arnet3
		} // RpxFormat

		/// <summary>
		/// Specifies the processing state of a report.
		/// </summary>
		public enum ReportState
		{
			/// <summary>
			/// Default value of m_state before any run, and the value Stop sets.
			/// </summary>
			Idle,
			/// <summary>
			/// Set by ProcessInit; RunImpl keeps calling ProcessPage while the state stays here and
			/// no cancel has been flagged.
			/// </summary>
			InProgress,
			/// <summary>
			/// Set by Abort, by ProcessPage when the document cannot create a page, and when the
			/// engine reports completion or the page limit is reached.
			/// </summary>
			Completed
		}

		/// <summary>
		/// Guards the one-time build of _assembliesFromConfig for all instances in the process.
		/// </summary>
		static readonly object _lock = new object();
		/// <summary>
		/// Data provider assemblies named in the reporting configuration; null until the first read
		/// of AssembliesFromConfig, after which this class never resets it.
		/// </summary>
		static HashSet<Assembly> _assembliesFromConfig;
		/// <summary>
		/// CSS property names a style value must all contain to count as fully qualified in
		/// IsFullyQualifiedStyle; when loading, a style missing any of them and having no Parent
		/// attribute is linked to the Normal rule.
		/// </summary>
		static string[] baseStyles = { "font-style", "text-decoration", "font-weight", "font-size", "color", "text-align", "vertical-align", "font-family", "ddo-char-set" };
		/// <summary>
		/// Drawable cross-section lines and boxes built by FillCrossSectionControlList; emptied and
		/// rebuilt on every call, so it only reflects the latest run.
		/// </summary>
		readonly List<SectionLineBase> _crossSectionControls = new List<SectionLineBase>();
		/// <summary>
		/// Assemblies from AddAssembly, seeded in the constructor with the configured data provider
		/// assemblies, emptied by ResetScripts and copied into clones.
		/// </summary>
		readonly List<Assembly> _externalAssemblyList = new List<Assembly>();
		/// <summary>
		/// Created on the first FieldsCache read and reset whenever DataSource is assigned, so
		/// cached field information never outlives a data source change.
		/// </summary>
		private IReportContextInfo _fieldsCache;

		/// <summary>
		/// Because the field is ThreadStatic, every thread gets its own sheet and an initializer
		/// would only run on the first thread, so GlobalStyleSheet creates it lazily per thread.
		/// </summary>
		[ThreadStatic]
		private static MivoVia.StyleSheet globalStyleSheet;
		/// <summary>
		/// Backing value for Name; while the report is sited, each read overwrites it with the
		/// site's name.
		/// </summary>
		private string name;
		/// <summary>
		/// Whether this report is a base for inheritance; EndInit pushes it into
		/// CurrentMasterReportQueue and SaveXmlLayout always writes it.
		/// </summary>
		private bool masterReport;
		/// <summary>
		/// True between ISupportInitialize.BeginInit and EndInit; while true, the MasterReport
		/// setter keeps whatever value it is given.
		/// </summary>
		private bool initializing;

		/// <summary>
		/// These six services are filled once by the static constructor; off Windows or in a
		/// partially trusted domain they stay null, which is why callers such as RunImpl use
		/// null-conditional access.
		/// </summary>
		internal static readonly IUiService UiService;
		internal static readonly IWinFormsService WinFormsService;
		internal static readonly IRichTextService RichTextService;
		internal static readonly IGdiChartRenderer GdiChartRenderer;
		internal static readonly IOleObjectRenderer OleRenderer;
		internal static readonly ICustomControlRenderer CustomControlRenderer;

		/// <summary>
		/// Per-thread queue of master flags: EndInit pushes one and ValidateInheritance consumes
		/// it; ThreadStatic, so CurrentMasterReportQueue creates it on demand.
		/// </summary>
		[ThreadStatic]
		private static Queue<bool> _masterReportQueue;
		/// <summary>
		/// Version attribute of the last loaded layout root, 0 when absent; below 4 selects
		/// LoadXmlLayout and below 3.1 turns on name correction through NeedsNameCheck.
		/// </summary>
		private decimal _xmlPersistVersion;
		/// <summary>
		/// Set to true for the duration of LoadXmlLayout.
		/// </summary>
		private bool isSerializing;
		private bool _enableScriptDebugging;
		/// <summary>
		/// Language-specific reference set; recreated whenever ScriptLanguage changes to a new
		/// value and by ResetScripts, and its custom namespaces are copied by Clone.
		/// </summary>
		private ScriptReferences _scriptReferences;
		/// <summary>
		/// Objects registered through AddNamedItem and exposed to scripts by name in
		/// InitializeScriptEngine; null until the first registration and again after ResetScripts.
		/// </summary>
		private IDictionary<string, object> _namesItems;
		/// <summary>
		/// Reference strings added by AddScriptReference; these are what InitializeScriptEngine
		/// passes to the script host.
		/// </summary>
		private IList<string> m_scriptReferences;
		/// <summary>
		/// Code accumulated by AddCode; InitializeScriptEngine adds it as a module ahead of the
		/// report script.
		/// </summary>
		private string m_scriptGlobalCode;
		private string expressionErrorMessage;
		/// <summary>
		/// After any assignment through ScriptLanguage this is either C# or VB.NET; the constructor
		/// and LoadXmlLayout also assign the resource default directly.
		/// </summary>
		private string m_scriptLang;
		private CultureInfo _cultureInfo;
		/// <summary>
		/// Set by the Script setter; ProcessInit clears it before running event or script code that
		/// may replace the script and rebuilds the script host if it is set again.
		/// </summary>
		private bool _scriptUpdated;
		private GrapeCity.ActiveReports.Drawing.ITextMetricsProvider _metricsProvider;
		private FieldCollection calculatedFields;
		/// <summary>
		/// Buffers finished pages on their way to Document.Pages; RunImpl replaces it at the start
		/// of every run and Dispose releases it.
		/// </summary>
		internal PageOutputManager delayedPages;
		private bool _disposed;
		private ISite site;
		private StyleSheet styleSheet;
		internal MivoVia.StyleSheet _styleSheet;
		private float m_printWidth;
		private SectionCollection m_sections;
		/// <summary>
		/// Target of generated pages; never null after construction and never replaced.
		/// </summary>
		protected readonly GrapeCity.ActiveReports.Document.SectionDocument m_document;
		/// <summary>
		/// Page limit, where 0 means no limit because ProcessPage only compares against it when
		/// nonzero.
		/// </summary>
		internal long m_maxPages;
		private PageSettings m_pageSettings;
		private Picture m_watermark;
		private SizeModes m_watermarkSizeMode;
		private string m_watermarkPrintOnPages;
		private object m_userData;
		/// <summary>
		/// Empty root document that GetXMLStyleSheet loads before appending the StyleSheet element.
		/// </summary>
		private const string ACTIVEREPORTSSTYLES = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><ActiveReportsStyles></ActiveReportsStyles>";
		internal ReportDataCursor m_dataLayer;
		internal BindingManager m_bindingLayer;
		/// <summary>
		/// When true, RunImpl returns right after creating a new page buffer without processing
		/// anything; Restart and Cancel set it back to false.
		/// </summary>
		private bool m_bReportOutputReady;
		/// <summary>
		/// Set by Cancel and cleared in ProcessInit; the run loop, ProcessInit and ProcessPage all
		/// stop work once it is set.
		/// </summary>
		internal bool m_bCancelFlag;
		private Section m_detailSection;
		/// <summary>
		/// Layout engine created on the first ProcessInit (or by GetIExecReport) and kept for later
		/// runs; Dispose releases it only for a report that is not a subreport.
		/// </summary>
		private ReportLayoutEngine m_process;
		/// <summary>
		/// Set only by GetIExecReport; a subreport skips printer paper lookup, the negative page
		/// height check and disposal of its engine.
		/// </summary>
		private bool m_bIsSubReport;
		/// <summary>
		/// Whole paper rectangle at the origin before margins; ProcessPage shrinks a copy of it by
		/// each page's own margins.
		/// </summary>
		private RectangleF m_pageOrigRect;
		/// <summary>
		/// Paper rectangle reduced by the margins and offset by the left and top margins; used to
		/// initialize the engine and checked for negative height.
		/// </summary>
		private RectangleF m_pageRect;
		/// <summary>
		/// Holds the margins so that Left, Top, Right and Bottom return the four margin values;
		/// CalcBoundaries shows how Width and Height are chosen for that.
		/// </summary>
		private RectangleF m_margRect;
		/// <summary>
		/// Size given to every new page; its width grows past the paper when PrintWidth plus the
		/// side margins is wider than the paper.
		/// </summary>
		private SizeF m_canvasSize;
		/// <summary>
		/// Zero-based index of the page being rendered; PageNumber adds one, and
		/// GetCurrentPageMargins mirrors the gutter on odd values.
		/// </summary>
		private int m_nCurPage;
		/// <summary>
		/// Starts at 0 in ProcessInit and is incremented together with m_nCurPage while both move
		/// in step.
		/// </summary>
		private int m_nProcessedPageCount;
		internal ReportState m_state;
		internal GrapeCity.ActiveReports.Document.Section.Page m_page;
		private GrapeCity.ActiveReports.Document.Section.Page m_currentPage;
		private EventHandler _printProgress;
		/// <summary>
		/// Parameter query text last parsed into m_parameters; the Parameters getter reparses when
		/// the data source's query differs, and clearing the collection resets it to null.
		/// </summary>
		private string cachedParamQuery;
		private ParameterCollection m_parameters;
		/// <summary>
		/// Time stamp taken at the start of each RunImpl and exposed through RunDateTime.
		/// </summary>
		private DateTime runDateTime;
		/// <summary>
		/// Container for non-report components such as data sets; created on first access through
		/// Components.
		/// </summary>
		private Container reportComponents;
		private volatile License _license;
		/// <summary>
		/// LicenseException caught during construction; Run rethrows it before any processing.
		/// </summary>
		private LicenseException _licenseError;

		/// <summary>
		/// Starts empty rather than null, so InitializeScriptEngine does not build a host for a new
		/// report with no code.
		/// </summary>
		private string m_script = string.Empty;
		private PictureAlignment m_watermarkAlignment = PictureAlignment.Center;
		/// <summary>
		/// Raw storage behind LayoutAction, cast to and from the enum on each access.
		/// </summary>
		internal byte m_layoutAction = 7;
		/// <summary>
		/// Defaults to true; the layout writer only emits ShowParamUI when this is false.
		/// </summary>
		private bool m_bShowParamUI = true;
		private string _linkedStyleSheet = "";

		/// <summary>
		/// Runs once per application domain: it registers embedded resources and, only on Windows
		/// in a fully trusted domain, fills the static service fields; elsewhere they stay null and
		/// the report uses its built-in fallbacks.
		/// </summary>
		static SectionReport()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources));
			if (!ReportUtilities.IsWindows || !AppDomain.CurrentDomain.IsFullyTrusted)
				return;
			WinCoreTools.GetServices(out UiService, out WinFormsService, out RichTextService, out GdiChartRenderer, out OleRenderer, out CustomControlRenderer);
		}

		/// <summary>
		/// Double-checked lazy initialization: the fast path reads the field without locking, and
		/// the build happens at most once under _lock.
		/// </summary>
		private static HashSet<Assembly> AssembliesFromConfig
		{
			get
			{
				// Fast path once the set exists, without taking the lock.
				if (_assembliesFromConfig != null)
				{
					return _assembliesFromConfig;
				}

				lock (_lock)
				{
					// Checked again inside the lock so that threads that raced past the first
					// check do not build the set a second time.
					if (_assembliesFromConfig != null)
					{
						return _assembliesFromConfig;
					}

					// Filled in a local and published to the field only when complete, so readers
					// on the fast path never see a partly filled set.
					var assembliesFromConfig = new HashSet<Assembly>();

					try
					{
						var config = new ReportingConfiguration(null);
						// Each configured data provider contributes its assembly-qualified type
						// name; null names are skipped below.
						var assemblyQualifiedTypeNames = config.DataProviders.Select(a => a.AssemblyQualifiedName).ToArray();
						foreach (var assemblyQualifiedTypeName in assemblyQualifiedTypeNames)
						{
							if (assemblyQualifiedTypeName != null)
							{
								try
								{
									// Type.GetType returns null for a name it cannot resolve, and
									// any exception from loading is swallowed per entry, so one
									// bad entry leaves the others in the set.
									var assemblyFromConfig = Type.GetType(assemblyQualifiedTypeName)?.Assembly;
									if (assemblyFromConfig != null)
									{
										assembliesFromConfig.Add(assemblyFromConfig);
									}
								}
								catch
								{
									// ignore if we cannot get the assembly.
								}
							}
						}
					}
					catch
					{
						// if the configuration cannot be read, no assemblies are added.
					}

					// Even when reading the configuration fails, an empty set is published, so the
					// configuration is not read again on later calls.
					_assembliesFromConfig = assembliesFromConfig;
				}

				return _assembliesFromConfig;
			}
		}

		/// <summary>
		/// Device description passed to the DrawCanvas when the watermark is drawn.
		/// </summary>
		protected internal GrapeCity.ActiveReports.Core.Document.DeviceInfo DeviceInfo { get; private set; } = GrapeCity.ActiveReports.Core.Document.DeviceInfo.Default;

		/// <summary>
		/// Initializes a new instance of the <see cref="SectionReport"/> class.
		/// </summary>
		public SectionReport() : this(CreateSectionDocument())
		{
			// Runs after the private constructor has created the document, data layer and
			// collections.
			InitServices();
			// Printer updates are turned off while the two print handlers are attached and turned
			// back on afterwards.
			Document.NoPrinterUpdate = true;
			// The document's print events are relayed through PrintProgressEventHandler and
			// PrintAbortedEventHandler to handlers added to this report's PrintProgress and
			// PrintAborted.
			Document.PrintProgress += PrintProgressEventHandler;
			Document.PrintAborted += PrintAbortedEventHandler;
			Document.NoPrinterUpdate = false;
		}

		private SectionReport(GrapeCity.ActiveReports.Document.SectionDocument document)
		{
			// A null document throws at once; every other member relies on m_document being set.
			m_document = document ?? throw new ArgumentNullException("document");
			// Text metrics are rebuilt whenever the document raises FontResolverChanged.
			m_document.FontResolverChanged += InitMetricsProvider;
			// First page buffer; RunImpl replaces it at the start of every run.
			delayedPages = new PageOutputManager(Document.Pages);
			_styleSheet = new MivoVia.StyleSheet(true);
			m_sections = new SectionCollection(this);
			m_sections.Changed += OnSectionsChanged;
			m_maxPages = 0;
			m_dataLayer = new ReportDataCursor(this);
			m_bindingLayer = new BindingManager(this);
			m_pageSettings = new PageSettings();
			// The default print width comes from resources and is clamped to zero or more.
			m_printWidth = GetDefaultPrintWidth();
			m_scriptLang = Resources.DefaultSectionReportScriptLanguage;
			calculatedFields = new FieldCollection((IComponent)this);
			masterReport = false;
			// The reference set matches the default script language chosen just above.
			_scriptReferences = GrapeCity.ActiveReports.ScriptReferences.Create(m_scriptLang);
			// Every assembly the configuration names for data providers is made available to this
			// report's scripts and runtime.
			foreach (Assembly assembly in AssembliesFromConfig)
			{
				AddAssembly(assembly);
			}
			// License problems are stored rather than thrown, so construction succeeds and Run
			// throws them later.
			ValidateLicense();
			try
			{
				// The trailing separator makes the current directory itself the base, so a
				// relative name such as img.png resolves inside that directory rather than beside
				// it.
				string currentDirectory = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar;
				Uri baseUri;
				ResourceLocator = Uri.TryCreate(currentDirectory, UriKind.Absolute, out baseUri)
					? new DefaultResourceLocator(baseUri) : new DefaultResourceLocator();
			}
			catch
			{
				// Any failure reading the current directory falls back to a locator without a base
				// URI.
				ResourceLocator = new DefaultResourceLocator();
			}
		}

		/// <summary>
		/// Created on first read and reset by the DataSource setter.
		/// </summary>
		internal IReportContextInfo FieldsCache
		{
			get
			{
				if (_fieldsCache == null)
				{
					_fieldsCache = new ReportFieldsCache(this);
				}
				return _fieldsCache;
			}
		}

		/// <summary>
		/// Chooses the printer service: the platform one on Windows in a fully trusted domain when
		/// available, otherwise the printer-free DefaultPrinterService; then rebuilds the text
		/// metrics.
		/// </summary>
		private void InitServices()
		{
			PrinterService = ReportUtilities.IsWindows && AppDomain.CurrentDomain.IsFullyTrusted
			? (WinCoreTools.GetPrinterService() ?? DefaultPrinterService.Instance) : DefaultPrinterService.Instance;
			// The platform service is bound to the document's printer only when one exists;
			// DefaultPrinterService ignores this because it does not implement IWinPrinterService.
			if (Document.Printer.WinPrinter != null)
			{
				(PrinterService as IWinPrinterService)?.Init(Document.Printer.WinPrinter);
			}
			InitMetricsProvider();
		}

		/// <summary>
		/// Replaces the text metrics provider, disposing the previous one first; every assignment
		/// raises MetricsProviderChanged.
		/// </summary>
		private void InitMetricsProvider()
		{
			(MetricsProvider as IDisposable)?.Dispose();
			// The platform metrics factory is used only on Windows in GDI compatibility mode; it
			// may still be null, in which case the font-resolver factory is used.
			IMetricsProvider rtextMetricsFactory = ReportUtilities.IsWindows && CompatibilityMode == CompatibilityModes.GDI
				? WinCoreTools.GetRTextMetricsFactory() : null;
			try
			{
				// The factory reads the document's font resolver when it creates the provider,
				// falling back to the global fonts when there is none.
				MetricsProvider = (rtextMetricsFactory ?? new MetricsProviderFactory(() => Document.FontResolver)).CreateMetricsProvider();
			}
			catch
			{
				// If creating the provider throws, a provider is built directly from the same font
				// choice.
				MetricsProvider = new GrapeCity.ActiveReports.Drawing.Core.TextMetricsProvider((Document.FontResolver == null)
					? (GrapeCity.ActiveReports.Drawing.Core.IFontsFactory)GlobalFonts.Fonts : new FontResolverAdapter(Document.FontResolver), true);
			}
		}

		/// <summary>
		/// Occurs when the report need credentials of the data source to connect it.
		/// </summary>
		public event GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventHandler LocateCredentials;
		/// <summary>
		/// Occurs when the report need credentials of the data source to connect it.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event GrapeCity.ActiveReports.Data.Internal.LocateCredentialsEventHandler LocateDataSourceCredentials;

		/// <summary>
		/// Last fallback in TryGetCredentials, asked only when neither credentials event has
		/// subscribers.
		/// </summary>
		private Func<object, string, GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials> _resolver;

		/// <summary>
		///  Sets the function used to resolve data source credentials when no credentials event is handled.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetCredentialsResolver(Func<object, string, GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials> resolver)
		{
			_resolver = resolver;
		}

		/// <summary>
		/// The data providers that the report's data source is read with; null takes the configuration's.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList<DataProviderInfo> DataProviders { get; set; }

		/// <summary>
		/// Whether the report's scripts may run (set by the web viewer from its configuration).
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ScriptExecutionPolicy ScriptExecutionPolicy { get; set; }

		/// <summary>
		/// Raised on every MetricsProvider assignment, including the null set in Dispose.
		/// </summary>
		internal event Action MetricsProviderChanged;

		/// <summary>
		/// Text layout and image conversion come from the document, so they follow the document's
		/// current settings.
		/// </summary>
		protected internal GrapeCity.ActiveReports.Core.Document.ITextLayoutService TextLayout => Document.TextLayoutService;

		protected internal GrapeCity.ActiveReports.Core.Document.IImageConverterService ImageConverterService => Document.ImageConverterService;

		/// <summary>
		/// Set by InitServices; ProcessInit and Restart fall back to DefaultPrinterService when
		/// this one throws.
		/// </summary>
		internal IPrinterService PrinterService { get; private set; }

		internal GrapeCity.ActiveReports.Drawing.ITextMetricsProvider MetricsProvider
		{
			get { return _metricsProvider; }
			private set
			{
				_metricsProvider = value;
				MetricsProviderChanged?.Invoke();
			}
		}

		/// <summary>
		/// Paper size and orientation from the printer service, computed in ProcessInit and
		/// Restart; CalcBoundaries and ProcessPage fall back to defaults when reading it throws.
		/// </summary>
		internal PrinterPageSettings PrinterPageSettings { get; set; }

		/// <summary>
		/// Gets or sets the root of where the images of the document exist.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ResourceLocator ResourceLocator { get; set; }

		/// <summary>
		/// Gets or sets the location of a binary file.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string BinPath { get; set; }

		/// <summary>
		/// Gets a list of additional script reference.
		/// </summary>
		/// <value>The script references.</value>
		[Browsable(false)]
		public ScriptReferences ScriptReferences => _scriptReferences;

		/// <summary>
		/// Read and cleared by FillCrossSectionControlList; the list instance itself never changes.
		/// </summary>
		internal IList<SectionLineBase> CrossSectionControls => _crossSectionControls;

		internal static MivoVia.StyleSheet GlobalStyleSheet
		{
			get
			{
				// The null check is needed because the ThreadStatic field starts null on every
				// thread.
				if (globalStyleSheet == null)
					globalStyleSheet = new MivoVia.StyleSheet(true);
				return globalStyleSheet;
			}
		}

		/// <summary>
		/// Gets or sets the stack of report's master states the design tiime.
		/// </summary>
		[Browsable(false),EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public static Queue<bool> CurrentMasterReportQueue
		{
			get
			{
				// Created on demand per thread; EndInit reads the field directly instead, so it
				// throws when no queue has been created on the thread.
				if (_masterReportQueue == null)
					_masterReportQueue = new Queue<bool>();

				return _masterReportQueue;
			}
			set { _masterReportQueue = value; }
		}
		internal int DelayedPagesCount
		{
			// Returns 0 after Dispose has released the buffer.
			get { return delayedPages == null ? 0 : delayedPages.PageCount; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="GrapeCity.ActiveReports.SectionReport"/> is serializing.
		/// </summary>
		/// <value>
		///   <c>true</c> if serializing; otherwise, <c>false</c>.
		/// </value>
		[Browsable(false),EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsSerializing
		{
			get { return isSerializing; }
			set { if (isSerializing != value) isSerializing = value; }
		}
		/// <summary>
		/// Returns false only when another component in the site's container already uses the name;
		/// an unsited report or a site without a container accepts any name, and the component
		/// itself is skipped so keeping its own name passes.
		/// </summary>
		internal bool ValidateSiteName( IComponent comp, string name )
		{
			if( site == null )
				return true;
			if( site.Container == null )
				return true;
			foreach (IComponent c in site.Container.Components)
			{
				if( c != comp && c.Site != null && c.Site.Name == name )
					return false;
			}
			return true;
		}

		/// <summary>
		/// Occurs when the report is cancelled.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never),Browsable(false), LocalizedDescription("Desc_Event_OnCancel")]
		public event Action OnCancel;
		/// <summary>
		/// Converts an inch value to a centimeter value.
		/// </summary>
		/// <param name="value">The inch value to convert.</param>
		/// <returns>The centimeter equivalent of the inch value.</returns>
		[LocalizedDescription("Desc_ActiveReport_InchToCm")]
		public static float InchToCm(float value)
		{
			// Example: 2 inches becomes 5.08 centimeters.
			return value * 2.54f;
		}

		/// <summary>
		/// Converts a centimeter value to an inch value.
		/// </summary>
		/// <param name="value">The centimeter value to convert.</param>
		/// <returns>The inch equivalent of the centimeter value.</returns>
		[LocalizedDescription("Desc_ActiveReport_CmToInch")]
		public static float CmToInch(float value)
		{
			// Example: 5.08 centimeters becomes 2 inches.
			return value / 2.54f;
		}

		public void Dispose()
		{
			// The finalizer is suppressed because Dispose(true) has already released everything.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Gets a value indicating whether this instance is disposed.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is disposed; otherwise, <c>false</c>.
		/// </value>
		[EditorBrowsable(EditorBrowsableState.Never),Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsDisposed { get { return _disposed; } }

		/// <summary>
		/// Releases the resources used by the report.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release managed resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Managed members are released only on the first call with disposing true; _disposed
			// is set in every case, so later calls do nothing.
			if (!_disposed && disposing)
			{
				if (_license != null)
				{
					_license.Dispose();
					_license = null;
				}
				if (m_sections != null)
				{
					// Control and section handlers are removed before the collection is disposed
					// so the collections no longer refer back to this report.
					foreach (Section section in m_sections)
						section.Controls.Changed -= OnControlsChanged;
					m_sections.Changed -= OnSectionsChanged;
					m_sections.Dispose();
					m_sections = null;
				}
				if (m_dataLayer != null)
				{
					((IDisposable)m_dataLayer).Dispose();
					m_dataLayer = null;
				}
				if (m_bindingLayer != null)
				{
					m_bindingLayer.Dispose();
					m_bindingLayer = null;
				}
				if (delayedPages != null)
				{
					delayedPages.Dispose();
					delayedPages = null;
				}
				if (calculatedFields != null)
				{
					calculatedFields.Dispose();
					calculatedFields = null;
				}
				if (_styleSheet != null)
				{
					_styleSheet.Dispose();
					_styleSheet = null;
				}
				if (m_pageSettings != null)
				{
					m_pageSettings.Dispose();
					m_pageSettings = null;
				}
				if (reportComponents != null)
				{
					reportComponents.Dispose();
					reportComponents = null;
				}
				// A subreport's engine, created by GetIExecReport, is left undisposed here.
				if (m_process != null && !IsSubReport())
				{
					m_process.Dispose();
					m_process = null;
				}
				m_script = null;
				m_scriptGlobalCode = null;
				if (m_scriptEngine != null)
				{
					m_scriptEngine.Clear();
					m_scriptEngine = null;
				}
				m_scriptReferences = null;
				_scriptReferences = null;
				if (m_parameters != null)
				{
					// The Cleared handler is removed so the parameter collection no longer calls
					// back into this report.
					m_parameters.Cleared -= OnParametersCleared;
					m_parameters = null;
				}
				// Disposed subscribers run while the metrics provider is still available.
				Disposed?.Invoke(this, EventArgs.Empty);
				(MetricsProvider as IDisposable)?.Dispose();
				// Assigning null raises MetricsProviderChanged once more.
				MetricsProvider = null;
			}
			_disposed = true;
		}

		/// <summary>
		/// Occurs when the component is disposed by calling the <see cref="Dispose()"/> method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never),Browsable(false), LocalizedDescription("Desc_ActiveReport_Disposed")]
		public event EventHandler Disposed;

		ISite IComponent.Site
		{
			// Used by the Name, ScriptLanguage and MasterReport setters and by tray and data
			// source persistence to tell designer-hosted reports apart.
			get { return site; }
			set { site = value; }
		}

		internal ISite Site => site;

		internal static IConfigurationManager ConfigurationManager
		{
			get
			{
				// Created on first use and then shared by all reports.
				if (_configurationManager == null)
					_configurationManager = new ReportingConfiguration(null);
				return _configurationManager;
			}
		}
		private static volatile IConfigurationManager _configurationManager;

		#region Properties

		/// <summary>
		/// Gets or sets the name of the component.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get
			{
				// While sited, the site's name wins and is copied into the field on every read.
				if (site != null)
					name = site.Name;
				return name;
			}
			set
			{
				// A sited report validates the new value as an identifier and renames the site; an
				// unsited report accepts any value.
				if (site !=null && name != value)
				{
					if (!IdentifierValidator.IsValidLanguageIndependentIdentifier(value))
					{
						throw new Exception(string.Format(Resources.SectionReportNameIsNotValidFormat, value));
					}
					site.Name = value;
				}
				// The field is updated in both cases, so an unsited report returns exactly what
				// was assigned.
				if( name != value )
					name = value;
			}
		}

		/// <summary>
		/// Gets or sets the Web server hosting the report.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), Obsolete("Server reports are no longer supported")]
		public string ReportServerUri { get; set; }

		/// <summary>
		/// Exposes the raw style sheet that controls read their styles from; StyleSheet wraps the
		/// same object.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter)), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		MivoVia.StyleSheet IStyleSheetProvider.StyleSheet => _styleSheet;

		/// <summary>
		/// Gets or sets the memory represenatation of this report's Cascading Style Sheet configuration.
		/// </summary>
		[
		LocalizedDescription("Desc_ActiveReport_StyleSheet"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public StyleSheet StyleSheet
		{
			get
			{
				// Both the raw sheet and its wrapper are created on demand; the wrapper is cached
				// and replaced by LoadStyles.
				if (_styleSheet == null)
					_styleSheet = new MivoVia.StyleSheet(true);

				if (styleSheet == null)
					styleSheet = new StyleSheet(_styleSheet);

				return styleSheet;
			}
			private set
			{
				// Assigning also pushes the new wrapper's styles into every section's controls.
				styleSheet = value;
				InvalidateStyles( );
			}
		}

		/// <summary>
		/// Invalidates all of the styles in the report.
		/// </summary>
		public void InvalidateStyles( )
		{
			// Does nothing until the StyleSheet wrapper has been created.
			if( styleSheet == null )
				return;
			foreach( Section section in Sections )
				section.Controls.SetStyleSheet( styleSheet.Styles );
		}

		/// <summary>
		/// Provides access to this report's data layer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal ReportDataCursor DataLayer()
		{
			return m_dataLayer;
		}

		/// <summary>
		/// Opens the report's data layer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OpenDataLayer()
		{
			// Opens without credentials; Run instead obtains credentials through TryGetCredentials
			// before opening.
			m_dataLayer.Open(null, null);
		}

		/// <summary>
		/// Closes the report's data layer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CloseDataLayer()
		{
			m_dataLayer.Close();
		}

		/// <summary>
		/// Gets the version of ActiveReports.NET that created this report.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_Version")]
		public string Version => "18.3.0.0";

		/// <summary>
		/// Gets or sets the default printing width for the report.
		/// </summary>
		[Category("Behavior"), LocalizedDescription("Desc_ActiveReport_PrintWidth"), ResourceDefaultValue("DefaultSectionReportPrintWidth", typeof(float))]
		public float PrintWidth
		{
			get { return m_printWidth; }
			set
			{ 
				// Negative values are clamped to zero; every assignment marks the report dirty.
				m_printWidth = value;
				if (m_printWidth < 0)
				{
					m_printWidth = 0;
				}
				IsDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets the collection of sections on this report.
		/// </summary>
		[
		 LocalizedDescription("Desc_ActiveReport_Sections"),
		 Browsable(false),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public SectionCollection Sections => m_sections;

		/// <summary>
		/// Occurs when a section of the report is added.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), LocalizedDescription("Desc_ActiveReport_SectionAdded")]
		public event SectionEventHandler SectionAdded;
		/// <summary>
		/// Occurs after a section of the report is removed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), LocalizedDescription("Desc_ActiveReport_SectionRemoved")]
		public event SectionEventHandler SectionRemoved;
		/// <summary>
		/// Occurs when a section of the report is removed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), LocalizedDescription("Desc_ActiveReport_SectionRemoving")]
		public event SectionEventHandler SectionRemoving;

		/// <summary>
		/// Raises the <see cref="SectionAdded"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SectionAdded"/> that contains the event data.</param>
		internal void OnSectionAdded( SectionEventArgs e )
		{
			// Raised by the section collection; handlers receive this report as sender.
			if (SectionAdded != null)
				SectionAdded(this, e);
		}

		/// <summary>
		/// Raises the <see cref="SectionRemoved"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SectionRemoved"/> that contains the event data.</param>
		internal void OnSectionRemoved( SectionEventArgs e )
		{
			if (SectionRemoved != null)
				SectionRemoved(this, e);
		}

		/// <summary>
		/// Raises the <see cref="SectionRemoving"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SectionRemoving"/> that contains the event data.</param>
		internal void OnSectionRemoving( SectionEventArgs e)
		{
			if (SectionRemoving != null)
				SectionRemoving(this, e);
		}

		/// <summary>
		/// Gets or sets the <see cref="SectionDocument"/> associated with this report.
		/// </summary>
		[
		Category("Data"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		LocalizedDescription("Desc_ActiveReport_Document")
		]
		public GrapeCity.ActiveReports.Document.SectionDocument Document => m_document;

		/// <summary>
		/// The report's printer settings characteristics.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] PrinterSettings => Document.PrinterSettings;
		/// <summary>
		/// Gets or sets the report validation mode in case of report is loaded from xml
		/// </summary>
		[DefaultValue(CompatibilityModes.GDI), LocalizedDescription("Desc_ActiveReport_CompatibilityMode"),
		Category("Behavior")]
		public CompatibilityModes CompatibilityMode
		{
			get { return Document.CompatibilityMode; }
			set
			{ 
				// The mode is stored on the document and the services are rebuilt, because GDI
				// mode on Windows chooses the platform metrics factory.
				Document.CompatibilityMode = value;
				InitServices();
			}
		}
		/// <summary>
		/// Gets or sets an instance of class that implements interface <see cref="IFontResolver"/> for rendering PdfSection.
		/// </summary>
		/// <value>The font resolver.</value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFontResolver FontResolver
		{
			// Stored on the document; this report rebuilds its metrics whenever the document
			// raises FontResolverChanged.
			set { Document.FontResolver = value; }
			get { return Document.FontResolver; }
		}


		/// <summary>
		/// Activates data binding to the data source, processes the report, and saves the results as an RDF stream.
		/// </summary>
		/// <param name="stream">The <c>Stream</c> instance. The stream must be open and writable.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RunAndSaveDocument(Stream stream)
		{
			// A license error is raised only for callers whose assembly ends in a different public
			// key token. Callers with this assembly's token run even when unlicensed; an unsigned
			// build has no token (PublicKeyToken=null), so there every caller gets the error.
			if (_licenseError != null &&
				(GetPublicKeyToken(Assembly.GetCallingAssembly()) !=
				GetPublicKeyToken(Assembly.GetExecutingAssembly()) || GetPublicKeyToken(Assembly.GetExecutingAssembly()).EndsWith("=null")))
			{
				throw _licenseError;
			}

			// Runs with message pumping between pages when the platform service exists, then
			// writes the pages as compressed RDF.
			RunImpl(true);
			Document.Save(stream, RdfFormat.ARNet, SaveOptions.Compressed);
		}

		private static string GetPublicKeyToken(Assembly assembly)
		{
			var nameArray = assembly.FullName.Split(',');
			if (nameArray == null || nameArray.Length == 0)
				return string.Empty;
			return nameArray[nameArray.Length - 1];
		}

		/// <summary>
		/// Gets or sets the maximum number of pages on which the report will be rendered.
		/// </summary>
		[DefaultValue(0)
		, LocalizedDescription("Desc_ActiveReport_MaxPages")
		, Category("Behavior")
		]
		public long MaxPages
		{
			get { return m_maxPages; }
			set
			{
				// The dirty flag is set before validation, so a rejected negative value still
				// marks the report dirty.
				IsDirty = true;
				if (value < 0)
				{
					throw new ArgumentException(Resources.ARException1, Resources.ARException2);
				}
				m_maxPages = value;
			}
		}

		/// <summary>
		/// Gets a <see cref="FieldCollection"/> of bound fields obtained from the report's data source.
		/// </summary>
		/// <remarks>The report must be run before invoking this property.</remarks>
		[LocalizedDescription("Desc_ActiveReport_Fields")
		, Browsable(false)
		, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public FieldCollection Fields
		{
			get
			{
				// Each read may raise the credential events through TryGetCredentials before
				// reading the schema from the data layer.
				string sUserId, sPassword;
				TryGetCredentials(DataSource, "Report", out sUserId, out sPassword);
				return m_dataLayer.GetFields(sUserId, sPassword);
			}
		}

		/// <summary>
		/// Indicates field names that are defined more than once in a data layer.
		/// </summary>
		/// <remarks>
		/// The report must be run before invoking this property.
		/// Duplicate field names can be accessed from the script by indexer.
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HashSet<string> DuplicateFieldNames
		{
			get
			{
				// Returns a new empty set when the data layer is gone or has no duplicates to
				// report.
				return m_dataLayer?.DuplicateFieldNames ?? new HashSet<string>();
			}
		}

		/// <summary>
		/// Gets the <see cref="FieldCollection"/> of unbound and calculated fields associated with this report.
		/// </summary>
		[
		LocalizedDescription("Desc_ActiveReport_CalculatedFields"),
		Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		]
		public FieldCollection CalculatedFields => calculatedFields;

		/// <summary>
		/// Gets or sets the print page settings for the report.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Browsable(false),
		LocalizedDescription("Desc_ActiveReport_PageSettings"), Category("Behavior")]
		public PageSettings PageSettings
		{
			get { return m_pageSettings; }
			set { m_pageSettings = value; }
		}

		/// <summary>
		/// Gets or sets the text (data) that represents the script code on the report.
		/// </summary>
		[Category("Data"), LocalizedDescription("Desc_ActiveReport_Script"),
		Browsable(false)
		]
		public string Script
		{
			get { return m_script; }
			set
			{
				m_script = value;
				m_scriptEngine?.Clear();
				IsDirty = true;
				_scriptUpdated = true;
			}
		}

		/// <summary>
		/// Gets or sets whether script debug is enabled when report.Run() or report.Load() is executed. 
		/// The default value is false (not inspectable).
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_EnableScriptDebugging"), Browsable(false), DefaultValue(false)]
		public bool EnableScriptDebugging
		{
			get { return _enableScriptDebugging; }
			set
			{
				_enableScriptDebugging = value;

				m_scriptEngine?.Clear();

			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Processes the report.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_Run")]
		public void Run()
		{
			Run(false);
		}
		/// <summary>
		/// Returns a <see cref="FieldCollection"/> of all bound and calculated fields in the report's associated data source.
		/// </summary>
		/// <exception cref="GrapeCity.ActiveReports.Data.DataException">The associated data source and calculated fields have name conflicts.</exception>
		public FieldCollection AllFields()
		{
			// Without calculated fields the data layer's collection is returned as is; otherwise
			// the calculated fields are added, in collection order, to its Clone.
			int calcedFieldsCount = calculatedFields.Count;

			if (calcedFieldsCount == 0)
				return Fields;

			FieldCollection AllFields = Fields.Clone();
			for (int i = 0; i < calcedFieldsCount; ++i)
				AllFields.Add(calculatedFields[i]);
			return AllFields;
		}
		internal FieldCollection AllFieldsInternal()
		{
			// Same merge as AllFields, but the schema is read without credentials, so no
			// credential event is raised.
			int calcedFieldsCount = calculatedFields.Count;

			if( calcedFieldsCount == 0 )
				return m_dataLayer.GetFields(null, null);

			FieldCollection AllFields = m_dataLayer.GetFields(null, null).Clone();
			for( int i = 0 ; i < calcedFieldsCount ; ++i )
				AllFields.Add( calculatedFields[ i ] );
			return AllFields;
		}

		/// <summary>
		/// Returns a <see cref="FieldCollection"/> of field objects that represent the schema of the data source.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public FieldCollection GetFields(string userid = null, string password = null) => m_dataLayer?.GetFields(userid, password);

		internal bool TryGetCredentials(object dataSource, string sName, out string sUserId, out string sPassword)
		{
			// Only a DbDataSource that reports needing credentials goes further; everything else
			// returns false with both outputs null.
			var dbSource = dataSource as DbDataSource;
			if (dbSource == null)
			{
				sUserId = sPassword = null;
				return false;
			}

			if (!dbSource.NeedsToSetCredentials())
			{
				sUserId = sPassword = null;
				return false;
			}

			// Exactly one source is asked, in order: LocateCredentials, then
			// LocateDataSourceCredentials, then the resolver; the result is true when any of them
			// was asked, even if it left the values null.
			bool bProvidedCreds = false;
			sUserId = sPassword = null;
			if (LocateCredentials != null)
			{
				var args = new GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventArgs(dataSource, string.Empty, Resources.DefaultCredentialsPrompt, sName);
				LocateCredentials(this, args);
				sUserId = args.UserName;
				sPassword = args.Password;
				bProvidedCreds = true;
			}
			else if (LocateDataSourceCredentials != null)
			{
				// The second event fills a connection-properties object rather than its event
				// args, so the user name and password are read back from that object.
				var cnn = new DataConnectionProperties(dbSource.ProviderName, dbSource.ConnectionString);
				var args = new GrapeCity.ActiveReports.Data.Internal.LocateCredentialsEventArgs(cnn, string.Empty, Resources.DefaultCredentialsPrompt, sName);
				LocateDataSourceCredentials(this, args);
				sUserId = cnn.UserName;
				sPassword = cnn.Password;
				bProvidedCreds = true;
			}
			else if (_resolver != null)
			{
				var credentials = _resolver(dataSource, sName);
				sUserId = credentials.Login;
				sPassword = credentials.Password;
				bProvidedCreds = true;
			}
			return bProvidedCreds;
		}

		internal void OnSubreportLocateCredentials(object sender, GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventArgs e)
		{
			// Requests without a data source are ignored; with no subscribers to either event, e
			// is left unchanged.
			if (e?.DataSource == null)
			{
				return;
			}

			if (LocateCredentials != null)
			{
				LocateCredentials.Invoke(sender, e);
			}
			else if (LocateDataSourceCredentials != null)
			{
				// Only sources exposing provider name and connection string can be translated for
				// the data-layer event; the results are copied back into the subreport's event
				// args.
				if (e.DataSource is IDbConnectionProperties props)
				{
					var consProps = new DataConnectionProperties(props.ProviderName, props.ConnectionString);
					var args = new GrapeCity.ActiveReports.Data.Internal.LocateCredentialsEventArgs(consProps, e.ReportPath, e.PromptText, e.Name);
					LocateDataSourceCredentials(this, args);
					e.UserName = consProps.UserName;
					e.Password = consProps.Password;
				}
			}
		}

		internal bool OnCheckNamedItem(string sName)
		{
			// XML sources answer by field lookup alone; other sources count a name as known when
			// it is a bound or calculated field or a parameter.
			if (DataSource is XMLDataSource)
				return ((XMLDataSource)DataSource).FieldExists(sName);

			FieldCollection fields = AllFieldsInternal();
			if (fields == null)
				return false;

			if (!fields.Contains(sName) && Parameters[sName] == null)
				return false;

			return true;
		}

		internal void OnGetNamedValue(string sName, out object ov)
		{
			// Lookup order: XML source, JSON source, bound and calculated fields, then parameters;
			// the first that applies decides the value.
			ov = null;
			if( DataSource is XMLDataSource )
			{
				ov = ( ( XMLDataSource ) DataSource ).Field( sName, false );
				return;
			}

			if (DataSource is JsonDataSource jsonDataSource)
			{
				ov = jsonDataSource.Field(sName);
				return;
			}
			FieldCollection fields = AllFieldsInternal();
			// Nothing to look in when there are no fields and no parameters, so the value stays
			// null.
			if (fields == null && Parameters.Count==0)
			{
				return;
			}

			Field fie = fields?[ sName ];
			if (fie != null)
			{
				// Unbound fields fall back to their default value while no value has been
				// assigned; bound fields return their value as is.
				if (fie.type == Field.Type.Unbound)
				{
					ov = (fie.Value == null) ? fie.DefaultValue : fie.Value;
				}
				else
				{
					ov = fie.Value;
				}
			}
			else
			{
				// Names that are not fields are tried as parameters, again falling back to the
				// default value when the value is null.
				Parameter par = Parameters[ sName ];
				ov = (par == null) ? null : par.Value;
				if( ov == null && par != null )
					ov = par.DefaultValue;
			}

			// Database nulls reach scripts and expressions as plain null.
			if (ov is DBNull)
				ov = null;
		}

		/// <summary>
		/// Gets or sets the watermark for this report.
		/// </summary>
		/// <remarks>
		/// To indicate where a watermark appears, set the <CODE><see cref="ActiveReports.Watermark">Watermark</see></CODE>, <CODE><see cref="ActiveReports.WatermarkAlignment">WatermarkAlignment</see></CODE>, and
		/// <CODE><see cref="ActiveReports.WatermarkSizeMode">WatermarkSizeMode</see></CODE> settings.
		/// </remarks>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public GrapeCity.ActiveReports.Document.Drawing.Image Watermark
		{
			set
			{
				// The picture is created on first use and linked back to this report; every
				// assignment marks the report dirty.
				IsDirty = true;
				if (m_watermark == null)
				{
					m_watermark = new Picture();
					m_watermark.m_theReport = this;
				}
				m_watermark.Image = value;
			}
			get
			{
				// Null until a watermark has been assigned or loaded.
				if (m_watermark != null)
					return m_watermark.Image;
				return null;
			}
		}

		/// <summary>
		/// Specifies the name of the image file, or the URL of the image to use as a watermark.
		/// </summary>
		/// <remarks>
		/// To indicate where a watermark appears, set the <CODE><see cref="ActiveReports.WatermarkBase64String">WatermarkBase64String</see></CODE>, <CODE><see cref="ActiveReports.WatermarkAlignment">WatermarkAlignment</see></CODE>, and
		/// <CODE><see cref="ActiveReports.WatermarkSizeMode">WatermarkSizeMode</see></CODE> settings.
		/// </remarks>
		[
		LocalizedDescription("Desc_ActiveReport_Watermark"),
		Category("Appearance"),
		Browsable(true),
		DisplayName("Watermark"),
		Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.PictureUIEditor, SOLDENIX.ActiveReports.Design.Win, "
		   + "Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor)),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		TypeConverter(typeof(ImageBase64Converter))
		]
		public string WatermarkBase64String
		{
			get
			{
				if (m_watermark != null)
					return m_watermark.ImageBase64String;
				// Returns an empty string when there is no watermark.
				return "";
			}
			set
			{
				// Null or empty clears the watermark without marking the report dirty.
				if (value == null || value.Length <= 0)
				{
					m_watermark = null;
					return;
				}
				IsDirty = true;
				if (m_watermark == null)
				{
					m_watermark = new Picture();
					m_watermark.m_theReport = this;
				}
				m_watermark.ImageBase64String = value;
			}
		}
		/// <summary>
		/// Resets the watermark to the default value.
		/// </summary>
		public virtual void ResetWatermark()
		{
			// The picture is dropped, so WriteXMLWatermark writes nothing and CanRenderWatermark
			// returns false.
			m_watermark = null;
			IsDirty = true;
		}

		/// <summary>
		/// Specifies how the watermark is aligned in each report page.
		/// </summary>
		[DefaultValue(typeof(PictureAlignment), "Center"), LocalizedDescription("Desc_ActiveReport_WatermarkAlignment")
		, Category("Appearance")
		]
		public PictureAlignment WatermarkAlignment
		{
			get { return m_watermarkAlignment; }
			set
			{
				// Applied to the picture on each rendered page in ProcessPage.
				m_watermarkAlignment = value;
				IsDirty = true;
			}
		}


		/// <summary>
		/// Indicates how a watermark is sized.
		/// </summary>
		/// <remarks>
		/// This setting uses the <CODE><see cref="ActiveReports.SizeModes">SizeModes</see></CODE> enumeration. The following table lists valid values:
		/// <list type="table">
		/// <listheader><term>Member name</term><description>Description</description></listheader>
		/// <item><term>Clip</term><description>Displays the original watermark at the selected alignment, clipping the image if necessary.</description></item>
		/// <item><term>Zoom</term><description>Increases or decreases the size of the image to fill the watermark area in the given direction while maintaining the original proportions of the image.</description></item>
		/// <item><term>Stretch</term><description>Increases or decreases the size of the image to completely fill the watermark area. Image proportions are not maintained.</description></item>
		/// </list></remarks>
		[
		DefaultValue(typeof(SizeModes),"Clip"),
		Category("Appearance"), LocalizedDescription("Desc_ActiveReport_WatermarkSizeMode")
		]
		public SizeModes WatermarkSizeMode
		{
			get { return m_watermarkSizeMode; }
			set
			{
				// Applied together with the page area size when the watermark is drawn.
				m_watermarkSizeMode = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Specifies which pages on which the watermark should appear.
		/// </summary>
		/// <remarks>
		/// Use this property to print the watermark on selected pages only. The watermark prints on all pages when this property is
		/// empty. To print a watermark on nonconsecutive pages, enter the the page numbers delimited by commas. To print
		/// a watermark on a range of pages, enter the hyphenated page numbers.
		/// </remarks>
		[
		LocalizedDescription("Desc_ActiveReport_WatermarkPrintOnPages"),
		Category("Appearance")
		]
		public String WatermarkPrintOnPages
		{
			get { return m_watermarkPrintOnPages; }
			set
			{
				// Parsed again by CanRenderWatermark for each page; null or empty means every
				// page.
				m_watermarkPrintOnPages = value;
				IsDirty = true;
			}
		}
		/// <summary>
		/// Gets if the report is a subreport, the name of the parent report.
		/// </summary>
		/// <remarks>
		/// If the report is not a subreport, null is returned.
		/// </remarks>
		[LocalizedDescription("Desc_ActiveReport_ParentReport"),
		Category("Data"),
		Browsable(false)
		]
		public SectionReport ParentReport
		{
			get
			{
				// Read from the layout engine, so it is null before the first run or
				// GetIExecReport call.
				return (m_process == null) ? null : (m_process.m_parentReport as SectionReport);
			}
		}

		/// <summary>
		/// Adds a control license to the report.
		/// </summary>
		/// <param name="className">The full name of the type of the control to which the license applies.</param>
		/// <param name="license">The license text.</param>
		[LocalizedDescription("Desc_ActiveReport_AddControlLicense")]
		public void AddControlLicense(string className, string license)
		{
		}

		/// <summary>
		/// Gets or sets an object that contains user-defined data.
		/// </summary>
		[
		LocalizedDescription("Desc_ActiveReport_UserData"),
		DefaultValue((string)null), TypeConverter(typeof(StringConverter)),
		Category("Data"),
		]
		public object UserData
		{
			// Persisted through WriteObjectAttr and read back as the attribute's string value.
			get { return m_userData; }
			set { m_userData = value; }
		}

		/// <summary>
		/// Gets or sets the error message for process expression error.
		/// </summary>
		/// <value>The expression error message.</value>
		[LocalizedDescription("Desc_ActiveReport_ExpressionErrorMessage"), DefaultValue(null), Browsable(true)]
		public string ExpressionErrorMessage
		{
			get { return expressionErrorMessage; }
			// Written to the layout only when not empty.
			set { expressionErrorMessage = value; IsDirty = true; }
		}
		/// <summary>
		/// Adds a named item to report for use of script.
		/// </summary>
		/// <param name="objectName">The system name of object.</param>
		/// <param name="objectReference">The reference to object.</param>
		/// <example>
		/// The following example makes rpt1 available to the script of the running report.
		/// <code>SectionReport rpt1 = new SectionReport();<br/>
		/// SectionReport rpt = new SectionReport();<br/>
		/// rpt.AddNamedItem("rpt1", rpt);</code>
		/// </example>
		[LocalizedDescription("Desc_ActiveReport_AddNamedItem")]
		public void AddNamedItem(string objectName, object objectReference)
		{
			// Both arguments are required; the item is exposed to scripts the next time
			// InitializeScriptEngine runs.
			if (string.IsNullOrEmpty(objectName))
			{
				throw new ArgumentNullException("objectName");
			}
			if (objectReference == null)
			{
				throw new ArgumentNullException("objectReference");
			}
			if (_namesItems == null)
			{
				_namesItems = new Dictionary<string, object>();
			}
			// Dictionary.Add throws ArgumentException for a name that is already registered, and
			// the name "rpt" is taken by the report itself when scripts are built.
			_namesItems.Add(objectName, objectReference);
		}
		/// <summary>
		/// Clears all script with <see cref="AddScriptReference(string)"/> and <see cref="AddNamedItem(string, object)"/> from report.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_ResetScripts")]
		public void ResetScripts()
		{
			// Drops named items, reference strings, global code and external assemblies and
			// rebuilds the language reference set, so only the layout's own script remains.
			_namesItems = null;
			_scriptReferences = GrapeCity.ActiveReports.ScriptReferences.Create( m_scriptLang );
			m_scriptReferences = null;

			m_scriptEngine?.Clear();

			m_scriptGlobalCode = null;
			_externalAssemblyList.Clear();
		}
		/// <summary>
		/// Adds global script code to the report.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_AddCode")]
		public void AddCode(string script)
		{
			// Each call appends the code plus "\n\r"; e.g. AddCode("a") twice gives "a\n\ra\n\r",
			// since appending to null yields just the new text.
			m_scriptGlobalCode += script + "\n\r";
		}

		/// <summary>
		/// Register of possible script reference
		/// </summary>
		/// <param name="scriptRef"></param>
		[LocalizedDescription("Desc_ActiveReport_AddScriptReference")]
		public void AddScriptReference(string scriptRef)
		{
			// References accumulate in call order; duplicates are kept.
			if (m_scriptReferences == null)
			{
				m_scriptReferences = new List<string>();
			}
			m_scriptReferences.Add(scriptRef);
		}
		/// <summary>
		/// Gets or sets the script language used by the report.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_ScriptLanguage"),
		Category("Behavior"),
		TypeConverter(typeof(Design.LanguageConverter)),
		ResourceDefaultValue("DefaultSectionReportScriptLanguage", typeof(string))]
		public string ScriptLanguage
		{
			get { return m_scriptLang; }
			set
			{
				// Compared before the VBScript mapping, so assigning VBScript while the language
				// is VB.NET still rebuilds the reference set.
				if (m_scriptLang == value)
					return;

				var valueToSet = value;
				// VBScript is accepted and treated as VB.NET.
				if (value == "VBScript")
					valueToSet = "VB.NET";

				m_scriptLang = valueToSet;
				// Any other language throws ReportScriptException when unsited, while a sited
				// report switches to C# instead.
				if (m_scriptLang != "C#" && m_scriptLang != "VB.NET")
				{
					if (site == null)
					{
						throw (new ReportScriptException(
								   string.Format(Resources.ARException7,
												m_scriptLang)){ErrorCode = ReportProcessingError.InvalidReport});
					}
					m_scriptLang = "C#";
				}
				// The reference set always follows the language finally stored.
				_scriptReferences = GrapeCity.ActiveReports.ScriptReferences.Create( m_scriptLang );
			}
		}
		/// <summary>
		/// Gets or sets the flag that indicates whether to use or not to use Microsoft Evidence within compiled report
		/// </summary>
		/// <value><c>true</c> to use; otherwise, <c>false</c>.</value>
		[Obsolete("Not used anymore")]
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public bool UseEvidence { get; set; }

		private XmlDocument GetXMLStyleSheet()
		{
			// Builds a fresh document whose root holds the single StyleSheet element written by
			// WriteXMLStyleSheet.
			XmlDocument deskP = new XmlDocument();

			deskP.LoadXml(ACTIVEREPORTSSTYLES);
			WriteXMLStyleSheet(deskP);
			return deskP;
		}

		/// <summary>
		/// Saves the report styles.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_SaveStyles")]
		public void SaveStyles(string fileName)
		{
			// Writes UTF-16 text; the writer and its file are closed when the using block ends.
			using (XmlTextWriter textWriter = new XmlTextWriter(fileName, Encoding.Unicode))
			{
				SaveStyles(textWriter);
			}
		}

		/// <summary>
		/// Saves the report styles.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_SaveStyles")]
		internal void SaveStyles(XmlWriter outWriter)
		{
			// A null writer is reported as a ReportException rather than a null reference.
			if (outWriter == null)
			{
				throw new ReportException(Resources.Desc_ActiveReport_WriteIsNull);
			}
			XmlDocument xmlDoc = GetXMLStyleSheet();
			xmlDoc.Save(outWriter);
		}

		/// <summary>
		/// Saves the report styles.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_SaveStyles")]
		public void SaveStyles(Stream outStream)
		{
			if (outStream == null)
			{
				throw new ReportException(Resources.Desc_ActiveReport_StreamIsNull);
			}
			// The writer is not disposed here, so the caller's stream stays open.
			XmlWriter outWriter = new XmlTextWriter(new StreamWriter(outStream, Encoding.Unicode));
			SaveStyles(outWriter);
		}

		/// <summary>
		/// Loads the report styles.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_LoadStyles")]
		public void LoadStyles( string fileName )
		{
			// With XmlResolver null, external entities and DTD references are not fetched.
			using (XmlTextReader reader = new XmlTextReader(fileName) { XmlResolver = null })
			{
				LoadStyles(reader);
			}
		}

		/// <summary>
		/// Loads the report styles.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_LoadStyles")]
		public void LoadStyles(Stream inStream)
		{
			// The reader detects a byte order mark and falls back to UTF-16; the last argument
			// leaves the caller's stream open after the reader is disposed.
			using (XmlTextReader reader = new XmlTextReader(new StreamReader(inStream, Encoding.Unicode, true, 4096, true)) { XmlResolver = null })
			{
				LoadStyles(reader);
			}
		}

		/// <summary>
		/// Loads the report styles.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_LoadStyles")]
		internal void LoadStyles(XmlReader inReader)
		{
			XmlDocument xmlLoad = new XmlDocument();
			// Only the first child of the root is read as the style sheet; a root without children
			// throws.
			xmlLoad.Load(inReader);
			XmlElement xmlStyle = xmlLoad.DocumentElement;
			if (xmlStyle.ChildNodes.Count < 1)
			{
				throw (new Exception(Resources.Desc_ActiveReport_LoadStyleError));
			}
			XMLReadStyleSheet(xmlStyle.ChildNodes[0]);
			// Assigning through the private setter also pushes the loaded styles into every
			// section's controls.
			StyleSheet = new StyleSheet(_styleSheet);
		}

		/// <summary>
		/// Saves the report layout (and styles).
		/// </summary>
		/// <param name="fileName">The report file.</param>
		[LocalizedDescription("Desc_ActiveReport_SaveLayout"), Obsolete("This method has been deprecated. Please, use SaveLayout(XmlWriter) method instead")]
		public void SaveLayout(string fileName)
		{
			SaveLayout(fileName, RpxFormat.Arnet);
		}

		/// <summary>
		/// Saves the report layout (and styles).
		/// </summary>
		/// <param name="fileName">The report file.</param>
		/// <param name="rpxFormat">Obsolete
		/// Report will always be in Arnet format (report header doesn't store format information, i.e, rpx-version, since GC.AR v8.1).</param>
		[LocalizedDescription("Desc_ActiveReport_SaveLayout"), EditorBrowsable(EditorBrowsableState.Never),
		Obsolete("This method has been deprecated.  RpxFormat.Arnet3 format has been deprecated.  Report will be saved to Arnet Format.")]
		public void SaveLayout(string fileName, RpxFormat rpxFormat)
		{
			// An empty path is rejected before anything is written.
			if (string.IsNullOrEmpty(fileName))
				throw new ReportException("Can't save report layout. Output file name is not specified");
			switch (rpxFormat)
			{
				case RpxFormat.Arnet:
				case RpxFormat.Arnet3:
				{
					var doc = new XmlDocument();
					// The layout is always written in the version 3.5 format, whatever format
					// value was passed.
					SaveXmlLayout(doc);
					doc.Save(fileName);
					Uri baseUri;
					// After saving, the file path becomes the resource locator's base URI, so
					// relative image paths resolve against the saved file.
					if (Uri.TryCreate(fileName, UriKind.RelativeOrAbsolute, out baseUri))
					{
						ResourceLocator.BaseUri = baseUri;
					}
					break;
				}
				default:
					throw new InvalidEnumArgumentException("rpxFormat");
			}
		}

		/// <summary>
		/// Saves the report layout (and styles).
		/// </summary>
		/// <param name="stream"></param>
		[LocalizedDescription("Desc_ActiveReport_SaveLayout"), Obsolete("This method has been deprecated. Please, use SaveLayout(XmlWriter) method instead")]
		public void SaveLayout(Stream stream)
		{
			SaveLayout(stream, RpxFormat.Arnet);
		}

		/// <summary>
		/// Saves the report layout (and styles).
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="rpxFormat">Obsolete. Report will always be in Arnet format (report header doesn't store format information, i.e, rpx-version, since GC.AR v8.1).</param>
		[LocalizedDescription("Desc_ActiveReport_SaveLayout"), EditorBrowsable(EditorBrowsableState.Never),
		Obsolete("This method has been deprecated.  RpxFormat.Arnet3 has been deprecated.  Report will be saved to Arnet Format.")]
		public void SaveLayout(Stream stream, RpxFormat rpxFormat)
		{
			// A null stream is rejected before anything is written.
			if (stream == null)
				throw new ReportException("Can't save report layout. Output file stream is null");
			switch (rpxFormat)
			{
				case RpxFormat.Arnet:
				case RpxFormat.Arnet3:
				{
					var doc = new XmlDocument();
					SaveXmlLayout(doc);
					// Written as UTF-16; the writer is not disposed, so the stream stays open,
					// which Clone relies on when it rewinds and reads the same stream.
					var writer = new XmlTextWriter(stream, Encoding.Unicode);
					doc.Save(writer);
					break;
				}
				default:
					throw new InvalidEnumArgumentException("rpxFormat");
			}
		}

		[LocalizedDescription("Desc_ActiveReport_SaveLayout")]
		public void SaveLayout(XmlWriter writer)
		{
			// Nothing is written for a null writer; the whole document is built in memory first.
			if (writer == null)
				throw new ReportException("Can't save report layout. Output writer is null");
			var doc = new XmlDocument();
			SaveXmlLayout(doc);
			doc.Save(writer);
		}

        /// <summary>
		/// Occurs after the layout of the report has been loaded.
        /// </summary>
		[Browsable(false), LocalizedDescription("Desc_ActiveReport_LayoutLoaded"),
		EditorBrowsable(EditorBrowsableState.Never)
        ]
		public event EventHandler LayoutLoaded;

		[EditorBrowsable(EditorBrowsableState.Never),Browsable(false), LocalizedDescription("Desc_ActiveReport_LayoutLoading")]
		public event EventHandler LayoutLoading;

		/// <summary>
		/// Layouts older than 3.1, including those without a Version attribute (0), have component
		/// names validated and corrected while loading.
		/// </summary>
		bool NeedsNameCheck => _xmlPersistVersion < 3.1m;

        /// <summary>
        /// Loads the report layout (without styles).
        /// </summary>
		[LocalizedDescription("Desc_ActiveReport_LoadLayout"),
			Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead", false)]
        public void LoadLayout(string fileName)
        {
			ArrayList retArray;
			LoadLayout(fileName, out retArray);
        }

        /// <summary>
        /// Loads the report layout (without styles).
        /// </summary>
		[LocalizedDescription("Desc_ActiveReport_LoadLayout"),
			Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead",false)]
		public void LoadLayout(string fileName, out ArrayList errors)
        {
            // Subscribers are told before anything is read, and LayoutLoaded follows only when
            // loading succeeds.
            OnLayoutLoading(EventArgs.Empty);

            // The layout's directory with a trailing separator becomes the resource base, so
            // relative images resolve beside the layout file; rooted paths get an absolute URI.
            var dirRdf = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(dirRdf))
            {
                if (ResourceLocator != null)
                {
                    dirRdf += Path.DirectorySeparatorChar;
                    Uri baseUri;
                    if (Uri.TryCreate(dirRdf, Path.IsPathRooted(dirRdf) ? UriKind.Absolute : UriKind.RelativeOrAbsolute, out baseUri))
                    {
                        ResourceLocator.BaseUri = baseUri;
                    }
                }
            }

            // XmlResolver is null so external resources named in the file are not fetched.
            using (XmlTextReader reader = new XmlTextReader(fileName) { XmlResolver = null })
            {
                var filedoc = LoadXmlDoc(reader);
				// Version below 4 uses the direct XML reader, whose only reported error is a
				// missing section list; newer files go through the serialization manager, which
				// returns its own error list.
				if (_xmlPersistVersion < 4)
				{
					LoadXmlLayout(filedoc, NeedsNameCheck);
					errors = Validate();
				}
				else
				{
					errors = LoadLayout2(filedoc);
				}
                OnLayoutLoaded(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Loads the report layout (without styles).
        /// </summary>
		[LocalizedDescription("Desc_ActiveReport_LoadLayout"),
			Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead", false)]
        public void LoadLayout(Stream stream)
        {
			ArrayList errors;
			LoadLayout(stream, out errors);
        }
        /// <summary>
        /// Loads the report layout (without styles).
        /// </summary>
		[LocalizedDescription("Desc_ActiveReport_LoadLayout"),
			Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead", false)]
        public void LoadLayout(Stream stream, out ArrayList errors)
        {
            // A null stream is rejected before LayoutLoading is raised.
            if (stream == null)
                throw new ReportException("Can't load report layout - IO stream is null.");

            OnLayoutLoading(EventArgs.Empty);

            // A byte order mark decides the encoding, with UTF-16 as the fallback, and the
            // caller's stream stays open.
            using (XmlTextReader reader = new XmlTextReader(new StreamReader(stream,Encoding.Unicode,true,4096,true)) { XmlResolver = null })
            {
                var filedoc = LoadXmlDoc(reader);
				if (_xmlPersistVersion < 4)
				{
					LoadXmlLayout(filedoc, NeedsNameCheck);
					errors = Validate();
				}
				else
				{
					errors = LoadLayout2(filedoc);
				}
                OnLayoutLoaded(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loads the report where the layout is the specified resource.
        /// </summary>
		[LocalizedDescription("Desc_ActiveReport_LoadLayout")]
		public void LoadLayout(Type type, string resourceName)
		{
			Stream stream = null;
			// Names with at least one dot are first tried as full manifest names; e.g. Sales.rpx
			// for a type in App.Reports is tried as is, then scoped to the type as
			// App.Reports.Sales.rpx.
			if (resourceName.Split('.').Length >= 2)
			{
				stream = type.Module.Assembly.GetManifestResourceStream(resourceName);
			}
			if (stream == null)
			{
				// A name starting with the type's namespace has that prefix and its dot removed
				// before the type-scoped lookup, which adds the namespace back.
				if (resourceName.StartsWith(type.Namespace))
				{
					stream = type.Module.Assembly.GetManifestResourceStream(type, resourceName.Substring(type.Namespace.Length + 1));
				}
				else
				{
					stream = type.Module.Assembly.GetManifestResourceStream(type, resourceName);
					if (stream == null)
					{
						// Last try drops everything up to the first dot, e.g. Old.Sales.rpx is
						// looked up scoped to the type as Sales.rpx.
						stream = type.Module.Assembly.GetManifestResourceStream(type,resourceName.Substring(resourceName.IndexOf('.') + 1));
					}
				}
			}

			if (stream == null)
			{
				throw new ReportException(string.Format("Can't load report layout - resource \"{0}\" is not available (check if renamed, moved, or deleted).", resourceName));
			}
			// The resource stream is disposed after loading; the stream overload itself leaves it
			// open.
			using (stream)
				LoadLayout(stream);
		}

		///<summary>
		/// Loads the report layout (without styles).
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_LoadLayout")]
		public void LoadLayout(XmlReader reader)
		{
			ArrayList errors;
			LoadLayout(reader,out errors);
		}
		/// <summary>
		/// Loads the report layout (without styles).
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_LoadLayout"),EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadLayout(XmlReader reader, out ArrayList errors)
		{
			// A null reader is rejected before LayoutLoading is raised.
			if (reader == null)
				throw new ReportException("Can't load report layout - IO reader is null.");

			OnLayoutLoading(EventArgs.Empty);

			// Parsing first also sets _xmlPersistVersion, which chooses the loader below.
			var filedoc = LoadXmlDoc(reader);
			if (!string.IsNullOrEmpty(reader.BaseURI))
			{
				Uri uri;
				if (Uri.TryCreate(reader.BaseURI, UriKind.RelativeOrAbsolute, out uri))
				{
					// For a reader opened on a file, the base becomes the file's directory with a
					// trailing separator; other schemes keep the reader's base URI unchanged.
					if (uri.Scheme == "file")
					{
						var fileDirPath = new FileInfo(uri.LocalPath).Directory?.FullName;
						if (!string.IsNullOrEmpty(fileDirPath))
						{
							fileDirPath += Path.DirectorySeparatorChar;
							uri = new Uri(fileDirPath, UriKind.Absolute);
						}
					}
					// A missing locator is created here, otherwise only its base URI changes.
					if (ResourceLocator == null)
					{
						ResourceLocator = new DefaultResourceLocator(uri);
					}
					else
					{
						ResourceLocator.BaseUri = uri;
					}
				}
			}

			if (_xmlPersistVersion < 4)
			{
				LoadXmlLayout(filedoc, NeedsNameCheck);
				errors = Validate();
			}
			else
			{
				errors = LoadLayout2(filedoc);
			}
			OnLayoutLoaded(EventArgs.Empty);
		}

        /// <summary>
        /// Loads the specified XML reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        private XmlDocument LoadXmlDoc(XmlReader reader)
        {
            XmlDocument filedoc = new XmlDocument();
            filedoc.Load(reader);
            XmlAttributeCollection xmlAttributeCollection = filedoc.DocumentElement.Attributes;
			// A missing Version attribute leaves 0; a malformed value throws FormatException, and
			// the invariant culture keeps the decimal point fixed.
			_xmlPersistVersion = 0.0m;
			XmlNode oNode = xmlAttributeCollection.GetNamedItem("Version");
			if (oNode != null)
				_xmlPersistVersion =decimal.Parse(oNode.Value, CultureInfo.InvariantCulture);

			return filedoc;
        }

        protected virtual void OnLayoutLoading(EventArgs args)
        {
            // Raised before any parsing so subscribers can prepare the report.
            if (LayoutLoading != null)
                LayoutLoading(this,args);
        }

		protected virtual void OnLayoutLoaded(EventArgs args)
        {
            // Exceptions thrown by LayoutLoaded handlers are swallowed, so they never fail a load
            // that has already finished.
            try
            {
                if (LayoutLoaded != null)
                    LayoutLoaded(this, args);
            }
            catch (Exception)
            {
            }
        }
        private ArrayList LoadLayout2(XmlDocument doc)
        {
            // An unsited report gets fresh page settings before deserializing; a sited one keeps
            // its instance.
            if (site == null)
            {
                m_pageSettings = new PageSettings();
            }
            SerializationManager serializationManager = new SerializationManager();
            ArrayList retArray = serializationManager.Deserialize(this, doc);
            // The loaded script is normalized and assigned through Script, which also clears the
            // script host and marks the report dirty.
            Script = ScriptNormalizer.FixScript(Script);
            // Sections, parameters and calculated fields are notified once the whole document has
            // been read.
            if (Sections != null)
                Sections.FireChanged();
            if (Parameters != null)
                Parameters.FireLoadComplete();
            if (CalculatedFields != null)
                CalculatedFields.FireLoadComplete();
	        return retArray;
        }
		#endregion
		/// <summary>
		/// Turns each visible cross-section line or box into a drawable spanning from its section
		/// to the mirror section found by GetOppositeSection, and gives both sections a virtual
		/// control that marks where the span starts and ends.
		/// </summary>
		internal void FillCrossSectionControlList(SectionCollection sects, bool noPH)
		{
			// The list only reflects the latest call.
			CrossSectionControls.Clear();
			bool col = false;
			// One detail section with more than one column turns on the columnar rule applied
			// below.
			foreach (Section s in sects)
				if (s is Detail && ((Detail)s).ColumnCount > 1) { col = true; break; }
			foreach (Section s in sects)
			{
				// With noPH set, controls placed in the page header are left out.
				if (noPH)
					if (s.Type == SectionType.PageHeader) continue;
				foreach (ARControl ac in s.Controls)
				{
					if (!ac.Visible) continue;
					if (!(ac is CrossSectionControl)) continue;
					Section s2 = GetOppositeSection(sects, s);
					// In a multi-column report, group headers are skipped when either the header
					// or its mirror footer uses column layout.
					if (col && s is GroupHeader && (s.m_bColumnLayout || s2.m_bColumnLayout))
						//columnar reports make headers skip columns (as the columnar details too)
						continue;

					SectionBoundary csdr_s1 = SectionBoundary.From(s);
					SectionBoundary csdr_s2 = SectionBoundary.From(s2);
					SectionLineBase c;
					if (ac is CrossSectionLine)
					{
						CrossSectionLine cs = (CrossSectionLine)ac;
						c = new LineSectionLine(csdr_s1, csdr_s2, cs.LineWeight, cs.LineStyle, cs.LineColor);
					}
					else if (ac is CrossSectionBox)
					{
						CrossSectionBox cs = (CrossSectionBox)ac;
						// Positions are verified before the box's width and radii are read.
						cs.VerifyPositions();
						c = new CrossSectionBoxBase(csdr_s1, csdr_s2,
						   cs.Width,
						   cs.Radius.Default.GetValueOrDefault() / 72f * 2f,
						   cs.Radius.TopLeft / 72f * 2f,
						   cs.Radius.TopRight / 72f * 2f,
						   cs.Radius.BottomRight / 72f * 2f,
						   cs.Radius.BottomLeft / 72f * 2f,
						   cs.LineWeight, cs.LineStyle, cs.LineColor, cs.BackColor, cs.CloseBorder);
					}
					else continue;
					// Other control types never reach here because of the continue above.
					CrossSectionControls.Add(c);
					ControlIdentityLine v1 = new ControlIdentityLine(c.Identity);
					v1.Location = ((CrossSectionControl)ac).Start;
					ControlIdentityLine v2 = new ControlIdentityLine(c.Identity);
					v2.Location = ((CrossSectionControl)ac).End;
					// Both virtual controls share the drawable's identity, so layout can match the
					// start and end positions to the same span.
					s.AddVirtualControl(v1);
					s2.AddVirtualControl(v2);
				}
			}
		}

		private static Section GetOppositeSection(SectionCollection sects, Section s)
		{
			// Sections form a mirrored list (checked by VerifyReportIntegrity), so index i maps to
			// Count - 1 - i; with ReportHeader, PageHeader, Detail, PageFooter, ReportFooter,
			// index 1 maps to 3 and the detail maps to itself.
			int i0 = sects.Count - sects.IndexOf(s) - 1;
			return sects[i0];
		}

		#region Layout Persistence

		internal void VerifyReportComponentName(IComponent component)
		{
			// Names are compared ignoring case; the first clash found among sections, controls,
			// parameters, calculated fields or tray components throws, while the component itself
			// is never counted as a clash.
			string componentName = GetComponentName(component);
			foreach (Section section in Sections)
			{
				if (string.Compare(componentName, section.Name, StringComparison.InvariantCultureIgnoreCase) == 0 && component != section)
					throw new Exception(string.Format(Resources.DuplicateComponentNameException, section.Name));

				foreach (ARControl control in section.Controls)
				{
					if (GetComponentName(component).ToLower() == control.Name.ToLower() && component != control)
						throw new Exception(string.Format(Resources.DuplicateComponentNameException, control.Name));
				}
			}
			foreach (Parameter parameter in Parameters)
			{
				if (string.Compare(GetComponentName(component), parameter.Key, StringComparison.InvariantCultureIgnoreCase) == 0 && component != parameter)
					throw new Exception(string.Format(Resources.DuplicateComponentNameException, parameter.Key));
			}
			foreach (Field field in CalculatedFields)
			{
				if (string.Compare(GetComponentName(component), field.Name, StringComparison.InvariantCultureIgnoreCase) == 0 && component != field)
					throw new Exception(string.Format(Resources.DuplicateComponentNameException, field.Name));
			}
			foreach (IComponent trayComponent in Components.Components)
			{
				// Tray components are compared by their site names.
				if (string.Compare(GetComponentName(component), trayComponent.Site.Name, StringComparison.InvariantCultureIgnoreCase) == 0 && component != trayComponent)
					throw new Exception(string.Format(Resources.DuplicateComponentNameException, trayComponent.Site.Name));
			}
		}

		private string GetComponentName(IComponent component)
		{
			// Each report element type supplies its own name property; any other component uses
			// its site name, or an empty string when unsited.
			if (component is SectionReport)
				return ((SectionReport)component).Name;
			if (component is Section)
				return ((Section)component).Name;
			if (component is ARControl)
				return ((ARControl)component).Name;
			if (component is Parameter)
				return ((Parameter)component).Key;
			if (component is Field)
				return ((Field)component).Name;
			if (component.Site != null)
				return component.Site.Name;
			return string.Empty;
		}

		private void SaveXmlLayout(XmlDocument doc)
		{
			// Writes root attributes, then child elements in a fixed order: styles, sections,
			// tray, data source, calculated fields, script, page settings, watermark and
			// parameters.
			doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><ActiveReportsLayout></ActiveReportsLayout>");
			XmlElement root = doc.DocumentElement;
			// Version 3.5 is below 4, so loading this output goes through LoadXmlLayout.
			ReportUtilities.WriteStringAttr(root, "Version", 3.5m.ToString(CultureInfo.InvariantCulture));
			// Multiplied by 1440 here and divided by 1440 on load; e.g. 6.5 is written as 9360.
			ReportUtilities.WriteSingleAttr(root, "PrintWidth", m_printWidth * 1440f);
			if (!string.IsNullOrEmpty(expressionErrorMessage))
				ReportUtilities.WriteStringAttr(root, "ExprError", expressionErrorMessage);
			// A zero limit is left out; loading treats a missing attribute as zero.
			if (m_maxPages != 0)
				ReportUtilities.WriteLongAttr(root, "MaxPages", m_maxPages);
			ReportUtilities.WriteStringAttr(root, "DocumentName", m_document.Name);
			ReportUtilities.WriteStringAttr(root, "ScriptLang", m_scriptLang);
			if (!string.IsNullOrEmpty(ReportServerUri))
				ReportUtilities.WriteStringAttr(root, "ReportServerUri", ReportServerUri);
			if (m_userData != null)
				ReportUtilities.WriteObjectAttr(root, "UserData", m_userData);
			// Only the false value is written; the loader treats the mere presence of the
			// attribute as false.
			if (!m_bShowParamUI)
				ReportUtilities.WriteBoolAttr(root, "ShowParamUI", m_bShowParamUI);
			ReportUtilities.WriteBoolAttr(root, "MasterReport", masterReport);
			if (_cultureInfo != null)
				ReportUtilities.WriteStringAttr(root, "culture", _cultureInfo.Name);
			// The default GDI mode is left out; loading on Windows treats a missing attribute as
			// GDI.
			if (CompatibilityMode != CompatibilityModes.GDI)
				ReportUtilities.WriteStringAttr(root, "CompatibilityMode", CompatibilityMode.ToString());

			WriteXMLStyleSheet(doc);
			Sections.WriteXML(doc);
			WriteXMLComponentTray(doc);
			WriteXMLDataSource(doc);
			calculatedFields.WriteXML(doc);
			WriteXMLScript(doc, root, m_script);
			m_pageSettings.XMLWrite(doc);
			WriteXMLWatermark(doc);
			Parameters.WriteXml(doc);
			// Saving counts as the latest state, so the report is no longer dirty.
			IsDirty = false;
		}

		private void WriteXMLDataSource(XmlDocument doc)
		{
			// Nothing is written unless a data member is set or the source is an XML, CSV, JSON or
			// database source.
			if (m_dataLayer.DataMember == null
				&& !(DataSource is XMLDataSource) && !(DataSource is CsvDataSource)
				&& !(DataSource is JsonDataSource) && !(DataSource is DbDataSource))
				return;

			XmlElement dataSources = doc.CreateElement("DataSources");
			doc.DocumentElement.AppendChild(dataSources);
			if (m_dataLayer.DataMember != null)
				dataSources.SetAttribute("DataMember", m_dataLayer.DataMember);

			// Sources that persist themselves write their own content and stop here.
			if (DataSource is IXmlPersistable)
			{
				((IXmlPersistable)DataSource).XmlWrite(doc, dataSources);
				return;
			}
			// Data sets and data views are written by site name only, which XMLReadDataSources
			// resolves again from the component container.
			if (DataSource is System.Data.DataSet || DataSource is System.Data.DataView)
			{
				IComponent component = DataSource as IComponent;
				if (component != null && component.Site != null)
					dataSources.SetAttribute("Name", component.Site.Name);
			}
		}

		private void WriteXMLStyleSheet(XmlDocument doc)
		{
			int count = _styleSheet.Count;
			XmlElement styleSheetElement = doc.CreateElement("StyleSheet");
			doc.DocumentElement.AppendChild(styleSheetElement);
			// Style rules whose parent is Normal get no Parent attribute, because the reader links
			// parentless partial styles to Normal by itself.
			MivoVia.StyleSheetRule normalRule = _styleSheet.GetRuleByClassName("Normal");
			for (int i = 0; i < count; i++)
			{
				MivoVia.StyleSheetRule rule = _styleSheet[i];
				XmlElement styleElement = doc.CreateElement("Style");
				XmlAttribute attribute = doc.CreateAttribute("Name");
				attribute.Value = rule.ClassName;
				styleElement.Attributes.Append(attribute);
				attribute = doc.CreateAttribute("Value");
				attribute.Value = rule.CSSText;
				styleElement.Attributes.Append(attribute);
				if (rule.ParentStyleSheetRule != null && rule.ParentStyleSheetRule != normalRule)
				{
					attribute = doc.CreateAttribute("Parent");
					attribute.Value = rule.ParentStyleSheetRule.ClassName;
					styleElement.Attributes.Append(attribute);
				}
				styleSheetElement.AppendChild(styleElement);
			}
		}

		private void WriteXMLScript(XmlDocument doc, XmlNode parent, string script)
		{
			if (string.IsNullOrEmpty(script))
				return;

			// Round-tripping through UTF-8 replaces unpaired surrogates with U+FFFD, so the CDATA
			// holds only valid characters.
			string text = new string(Encoding.UTF8.GetChars(Encoding.UTF8.GetBytes(script)));
			XmlElement scriptElement = doc.CreateElement("Script");
			scriptElement.AppendChild(doc.CreateCDataSection(text));
			parent.AppendChild(scriptElement);
		}

		private void WriteXMLWatermark(XmlDocument doc)
		{
			// Nothing is written without an image, so a picture without one does not survive a
			// save.
			if (m_watermark == null || m_watermark.Image == null)
				return;

			XmlElement watermarkElement = doc.CreateElement("Watermark3");
			ReportUtilities.WriteI4Attr(watermarkElement, "WatermarkAlignment", (int)m_watermarkAlignment);
			ReportUtilities.WriteI4Attr(watermarkElement, "SizeMode", (int)m_watermarkSizeMode);
			ReportUtilities.WriteStringAttr(watermarkElement, "WatermarkPrintOnPages", m_watermarkPrintOnPages);
			using (MemoryStream stream = new MemoryStream())
			{
				if (m_watermark.Image != null)
					m_watermark.SaveWithMagic(stream);
				// Rewound so the hex encoder reads from the start of what was just written.
				stream.Seek(0, SeekOrigin.Begin);
				watermarkElement.AppendChild(doc.CreateCDataSection(ReportUtilities.HexCodec.Encode(stream, -1L)));
			}
			doc.DocumentElement.AppendChild(watermarkElement);
		}

		private void XMLReadWatermark(XmlNode node)
		{
			// The same variable serves both reads; it only matters when the read succeeds,
			// otherwise the defaults Center and Clip apply.
			int value = 0;
			m_watermarkAlignment = PropertyNames2.ReadInt32(node, "WatermarkAlignment", ref value)
				? (PictureAlignment)value : PictureAlignment.Center;
			m_watermarkSizeMode = PropertyNames2.ReadInt32(node, "SizeMode", ref value)
				? (SizeModes)value : SizeModes.Clip;
			// Reset first so a missing attribute leaves the page list empty, meaning every page.
			m_watermarkPrintOnPages = null;
			PropertyNames2.ReadString(node, "WatermarkPrintOnPages", ref m_watermarkPrintOnPages);

			string data = ReportUtilities.ReadCDataUTF8(node);
			// Empty image data disposes and clears the current watermark.
			if (string.IsNullOrEmpty(data))
			{
				m_watermark?.Dispose();
				m_watermark = null;
				return;
			}
			using (Stream stream = ReportUtilities.HexCodec.ConvertToStream(data, 0))
			{
				if (m_watermark == null)
				{
					m_watermark = new Picture();
					m_watermark.m_theReport = this;
				}
				// A zero-length decoded stream leaves the picture without new image data.
				if (stream.Length > 0)
					m_watermark.LoadWithMagic(stream);
			}
		}

		private float GetDefaultPrintWidth()
		{
			// Parsed with the invariant culture so the resource value reads the same under any
			// current culture; negative values become 0.
			float printWidth = float.Parse(Resources.DefaultSectionReportPrintWidth, CultureInfo.InvariantCulture);
			if (printWidth < 0)
				printWidth = 0;
			return printWidth;
		}

		private void LoadXmlLayout(XmlDocument doc, bool checkNames)
		{
			// Resets every persisted property to its default, then applies root attributes (mostly
			// through property descriptors so the setters' checks and side effects run), clears
			// existing content, reads child elements in document order and assigns the script
			// last.
			IsSerializing = true;
			// Names are corrected in the XML before anything is read from it.
			if (checkNames)
				ComponentNameValidator.ValidateAndCorrectComponentNames(doc);

			XmlElement root = doc.DocumentElement;
			XmlAttributeCollection attributes = root.Attributes;
			_xmlPersistVersion = 0m;
			XmlNode node = attributes.GetNamedItem("Version");
			if (node != null)
				_xmlPersistVersion = decimal.Parse(node.Value, CultureInfo.InvariantCulture);

			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this);
			PropertyDescriptor property;

			// The default is restored first so a missing attribute does not keep the previous
			// report's width.
			m_printWidth = GetDefaultPrintWidth();
			node = attributes.GetNamedItem("PrintWidth");
			if (node != null)
			{
				// Example: 9360 becomes 6.5, the inverse of the scaling in SaveXmlLayout.
				float printWidth = float.Parse(node.Value, CultureInfo.InvariantCulture) / 1440f;
				property = properties["PrintWidth"];
				if (property != null)
					property.SetValue(this, printWidth);
			}

			expressionErrorMessage = null;
			node = attributes.GetNamedItem("ExprError");
			if (node != null)
				expressionErrorMessage = node.Value;

			m_maxPages = 0;
			node = attributes.GetNamedItem("MaxPages");
			if (node != null)
			{
				long maxPages = long.Parse(node.Value);
				// Set through the MaxPages setter, which rejects negative values.
				property = properties["MaxPages"];
				if (property != null)
					property.SetValue(this, maxPages);
			}

			m_document.Name = Resources.DefaultSectionReportDocumentName;
			node = attributes.GetNamedItem("DocumentName");
			if (node != null)
				m_document.Name = node.Value;

			// The default is assigned directly; only a ScriptLang attribute goes through the
			// setter, which maps VBScript and rebuilds the reference set.
			m_scriptLang = Resources.DefaultSectionReportScriptLanguage;
			node = attributes.GetNamedItem("ScriptLang");
			if (node != null)
			{
				property = properties["ScriptLanguage"];
				if (property != null)
					property.SetValue(this, node.Value);
			}

			node = attributes.GetNamedItem("ReportServerUri");
			if (node != null)
				ReportServerUri = node.Value;

			m_userData = null;
			node = attributes.GetNamedItem("UserData");
			if (node != null)
				m_userData = node.Value;

			// Any ShowParamUI attribute means false, since the writer only emits it when false.
			m_bShowParamUI = true;
			node = attributes.GetNamedItem("ShowParamUI");
			if (node != null)
			{
				property = properties["ShowParameterUI"];
				if (property != null)
					property.SetValue(this, false);
			}

			node = attributes.GetNamedItem("MasterReport");
			if (node != null)
			{
				property = properties["MasterReport"];
				// Any value other than "0" counts as true; the MasterReport setter then applies
				// its own site rules.
				if (property != null)
					property.SetValue(this, node.Value != "0");
			}

			node = attributes.GetNamedItem("culture");
			// Culture is always assigned, null when the attribute is missing or empty; the setter
			// rejects neutral cultures.
			property = properties["Culture"];
			if (property != null)
			{
				CultureInfo culture = null;
				if (node != null && !string.IsNullOrEmpty(node.Value))
					culture = new CultureInfo(node.Value);
				property.SetValue(this, culture);
			}

			node = attributes.GetNamedItem("CompatibilityMode");
			// Compatibility mode is read only on Windows; elsewhere the current mode stays.
			// Services are rebuilt only when the mode actually changes.
			if (ReportUtilities.IsWindows)
			{
				CompatibilityModes previousMode = Document.CompatibilityMode;
				Document.CompatibilityMode = node != null
					? (CompatibilityModes)Enum.Parse(typeof(CompatibilityModes), node.Value, true)
					: CompatibilityModes.GDI;
				if (previousMode != Document.CompatibilityMode)
					InitServices();
			}

			// Existing styles and controls are cleared so the loaded layout replaces the report
			// rather than merging with it.
			_styleSheet.Clear();
			foreach (Section section in m_sections)
				section.Controls.Clear();

			string script = string.Empty;
			m_pageSettings = new PageSettings();
			m_watermarkAlignment = PictureAlignment.Center;
			m_watermarkSizeMode = SizeModes.Clip;
			m_watermarkPrintOnPages = null;
			if (m_watermark != null)
				m_watermark.Dispose();
			m_watermark = null;
			// The data member is cleared first; assigning DataSource then also clears fields,
			// resets the fields cache and raises DataSourceChanged.
			if (m_dataLayer != null)
				m_dataLayer.DataMember = null;
			DataSource = null;
			if (m_dataLayer != null)
				m_dataLayer.Close();
			if (calculatedFields != null)
			{
				calculatedFields.DestroyComponents();
				calculatedFields.Clear();
			}
			if (m_parameters != null)
			{
				m_parameters.DestroyComponents();
				m_parameters.Clear();
			}

			bool styleSheetLoaded = false;
			// Existing sections are destroyed before the Sections element is read.
			m_sections.DestroyComponents();
			for (int i = 0; i < root.ChildNodes.Count; i++)
			{
				node = root.ChildNodes[i];
				// Text, comment and whitespace nodes are skipped, and unknown element names fall
				// through the switch unread.
				if (node.NodeType != XmlNodeType.Element)
					continue;

				switch (((XmlElement)node).Name)
				{
					case "StyleSheet":
						XMLReadStyleSheet(node);
						styleSheetLoaded = true;
						break;
					case "Sections":
						if (m_sections == null)
							m_sections = new SectionCollection(this);
						m_sections.ReadXml(node);
						break;
					case "Script":
						script = XMLReadScript(node);
						break;
					case "PageSettings":
						m_pageSettings.XMLRead(node);
						break;
					case "Watermark3":
						XMLReadWatermark(node);
						break;
					case "DataSources":
						XMLReadDataSources(node);
						break;
					case "CalculatedFields":
						calculatedFields.XMLRead(node);
						break;
					case "Parameters":
						if (m_parameters == null)
							m_parameters = CreateParameterCollection();
						m_parameters.ReadXml(node);
						break;
					case "ReportComponentTray":
						XMLReadComponentTray(node);
						break;
				}
			}

			// Layouts without a Version attribute name script event methods the old way; they are
			// renamed to the names the engine invokes, e.g. OnFetchData becomes
			// ActiveReport_FetchData, replacing every occurrence in the text.
			if (_xmlPersistVersion == 0m && !string.IsNullOrEmpty(script))
			{
				script = script.Replace("OnReportStart", "ActiveReport_ReportStart");
				script = script.Replace("OnReportEnd", "ActiveReport_ReportEnd");
				script = script.Replace("OnPageStart", "ActiveReport_PageStart");
				script = script.Replace("OnPageEnd", "ActiveReport_PageEnd");
				script = script.Replace("OnDataInitialize", "ActiveReport_DataInitialize");
				script = script.Replace("OnFetchData", "ActiveReport_FetchData");
				script = script.Replace("OnNoData", "ActiveReport_NoData");
			}
			script = ScriptNormalizer.FixScript(script);
			property = properties["Script"];
			// Set through the descriptor so the Script setter clears the script host and marks the
			// report dirty.
			if (property != null)
				property.SetValue(this, script);

			// A layout without a StyleSheet element gets a fresh default sheet.
			if (!styleSheetLoaded)
				_styleSheet = new MivoVia.StyleSheet(true);
			// Only reached when loading completes without an exception.
			IsSerializing = false;
		}

		private void XMLReadDataSources(XmlNode node)
		{
			XmlNode dataMember = node.Attributes.GetNamedItem("DataMember");
			// The data member is taken from the attribute, and any current source is dropped and
			// its cursor closed before the new one is read.
			m_dataLayer.DataMember = dataMember != null ? dataMember.Value : null;
			DataSource = null;
			m_dataLayer.Close();

			XmlNode nameNode = node.Attributes.GetNamedItem("Name");
			// A Name attribute means the source is a container component: unsited reports look in
			// Components, sited ones in the designer host's container; an empty name leaves no
			// source.
			if (nameNode != null)
			{
				string dataSourceName = nameNode.Value;
				if (string.IsNullOrEmpty(dataSourceName))
					return;

				IComponent component = this;
				if (component.Site == null)
				{
					DataSource = Components.Components[dataSourceName];
					return;
				}
				IDesignerHost host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host == null)
					return;
				DataSource = host.Container.Components[dataSourceName];
				return;
			}

			if (node.ChildNodes.Count == 0)
				return;
			// Otherwise the first child is deserialized by the provider serializer, using the
			// report's DataProviders or, when those are null, the configuration's.
			DataSource = ProviderSerializer.Deserialize(node.ChildNodes[0], DataProviders ?? ConfigurationManager.DataProviders);
			m_dataLayer.Close();
		}

		private string XMLReadScript(XmlNode node)
		{
			// A missing CDATA section yields an empty script.
			return ReportUtilities.ReadCDataUTF8(node) ?? string.Empty;
		}

		private void XMLReadStyleSheet(XmlNode node)
		{
			// The first Style element must be Normal; otherwise reading stops and a default sheet
			// replaces the partly read one.
			_styleSheet.Clear();
			MivoVia.StyleSheetRule normalRule = null;
			MivoVia.StyleSheetRule rule = null;
			bool invalid = false;
			foreach (XmlNode styleNode in node.ChildNodes)
			{
				string ruleName = styleNode.Attributes["Name"]?.Value;
				string ruleValue = styleNode.Attributes["Value"]?.Value;
				// A Normal entry with an empty value takes the CSS text of a default sheet's
				// Normal rule.
				if ("Normal".Equals(ruleName, StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrEmpty(ruleValue))
					ruleValue = new MivoVia.StyleSheet(true).GetRuleByClassName("Normal").CSSText;
				string parentName = styleNode.Attributes["Parent"]?.Value;

				if (ruleName != null)
					rule = _styleSheet.Add(ruleName, ruleValue, parentName);

				if (normalRule == null)
				{
					if (string.Compare("Normal", ruleName, true, CultureInfo.InvariantCulture) == 0)
					{
						normalRule = rule;
						// -1 is the ARGB value of opaque white, so this catches white whether or
						// not the color carries the name White, and turns Normal's white
						// background transparent.
						if (normalRule.BackColor == System.Drawing.Color.White || normalRule.BackColor.ToArgb() == -1)
							normalRule.BackColor = System.Drawing.Color.Transparent;
					}
					else
					{
						invalid = true;
					}
				}
				else
				{
					// An unknown or missing parent name gives null here.
					rule.ParentStyleSheetRule = _styleSheet.GetRuleByClassNameOrNull(parentName);
					// A partial style without a Parent attribute inherits from Normal; a style
					// containing all base properties stands alone.
					if (!string.IsNullOrEmpty(ruleValue) && !IsFullyQualifiedStyle(ruleValue) && parentName == null)
						rule.ParentStyleSheetRule = _styleSheet.GetRuleByClassName("Normal");
				}

				if (invalid)
					break;
			}
			if (invalid)
				_styleSheet = new MivoVia.StyleSheet(true);
		}

		private bool IsFullyQualifiedStyle(string styleValue)
		{
			// Plain substring checks: "font-size:10pt; color:Black" lacks font-style and the other
			// base properties, so it is not fully qualified.
			return baseStyles.All(style => styleValue.Contains(style));
		}

		private void XMLReadComponentTray(XmlNode node)
		{
			IComponent component = this;
			IDesignerHost host = null;
			// A designer host is passed only for a sited report; otherwise the manager receives
			// null.
			if (component.Site != null)
				host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			SerializationManager serializationManager = new SerializationManager(host);
			serializationManager.ReadComponentTray(this, node);
		}

		private void WriteXMLComponentTray(XmlDocument doc)
		{
			IComponent component = this;
			// The tray is written only for a designer-hosted report; unsited reports write no
			// ReportComponentTray element.
			if (component.Site == null)
				return;
			IDesignerHost host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
				return;

			XmlElement trayElement = doc.CreateElement("ReportComponentTray");
			SerializationManager serializationManager = new SerializationManager(host);
			// Report elements (reports, sections, controls, parameters, fields) only go into the
			// name table; every other component in the host's container is name-checked and
			// written into the tray.
			serializationManager.NameTable = new Hashtable(host.Container.Components.Count);
			foreach (IComponent trayComponent in host.Container.Components)
			{
				if (trayComponent is SectionReport || trayComponent is Section || trayComponent is ARControl
					|| trayComponent is Parameter || trayComponent is Field)
				{
					if (!serializationManager.NameTable.ContainsKey(trayComponent) && trayComponent.Site != null)
						serializationManager.NameTable[trayComponent] = trayComponent.Site.Name;
				}
				else
				{
					// A duplicate name throws before the component is written.
					VerifyReportComponentName(trayComponent);
					XmlNode componentNode = serializationManager.WriteComponentTray(doc, trayComponent);
					if (componentNode != null)
						trayElement.AppendChild(componentNode);
				}
			}
			doc.DocumentElement.AppendChild(trayElement);
		}

		#endregion

		#region Data Binding

		/// <summary>
		/// Gets or sets the data member of the report's data source.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_DataMember"), Category("Data"),
		Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataMemberUIEditor, SOLDENIX.ActiveReports.Design.Win, "
		   + "Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		public string DataMember
		{
			get
			{
				// Returns an empty string after Dispose has released the data layer.
				if (m_dataLayer == null)
					return string.Empty;
				return m_dataLayer.DataMember;
			}
			set
			{
				// Only a real change marks the report dirty and raises DataSourceChanged, with
				// null event args.
				if (m_dataLayer.DataMember != value)
				{
					m_dataLayer.DataMember = value;
					IsDirty = true;
					if (DataSourceChanged != null)
						DataSourceChanged(this, null);
				}
			}
		}

		/// <summary>
		/// Occurs when the data source or data member of the report has changed.
		/// </summary>
		[Browsable(false), LocalizedDescription("Desc_ActiveReport_DataSourceChanged")]
		public event EventHandler DataSourceChanged;

		/// <summary>
		/// Gets or sets the data source of the report.
		/// </summary>
		[LocalizedDescription("Desc_ChartControl_DataSource"), Category("Data"),
		Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceUIEditor, SOLDENIX.ActiveReports.Design.Win, "
		   + "Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor)),
		TypeConverter(typeof(DataSourceConverter))]
		public object DataSource
		{
			get
			{
				// Returns null after Dispose has released the data layer.
				if (m_dataLayer == null)
					return null;
				return m_dataLayer.DataSource;
			}
			set
			{
				// Every assignment, even of the same object, clears fields, marks the report
				// dirty, raises DataSourceChanged and resets the fields cache.
				m_dataLayer.ClearFields();
				m_dataLayer.DataSource = value;
				IsDirty = true;
				if (DataSourceChanged != null)
					DataSourceChanged(this, null);
				if (_fieldsCache != null)
					_fieldsCache.Reset();
			}
		}

		#endregion

		#region Processing

		/// <summary>
		/// Processes the report.
		/// </summary>
		/// <param name="syncDocument">Whether to process pending window messages while the report runs.</param>
		[LocalizedDescription("Desc_ActiveReport_Run")]
		public void Run(bool syncDocument)
		{
			// A license error recorded at construction stops every run here.
			if (_licenseError != null)
				throw _licenseError;
			RunImpl(syncDocument);
		}

		private void RunImpl(bool syncDocument)
		{
			// Captured before anything else, so all pages of one run share the same run time.
			runDateTime = DateTime.Now;
			// A new buffer is created even when the run is skipped just below.
			delayedPages = new PageOutputManager(Document.Pages);
			if (m_bReportOutputReady)
				return;
			// Designer-hosted reports reset their report-info controls before each run.
			if (((IComponent)this).Site != null)
				ResetControlInfo();
			// ProcessInit may already end the report as Completed (for example when cancelled), in
			// which case the loop below does not run.
			ProcessInit(false);
			while (m_state == ReportState.InProgress && !m_bCancelFlag)
			{
				// With message pumping requested, pending window messages are processed before
				// each page.
				if (syncDocument)
					WinFormsService?.DoEvents();
				ProcessPage();
			}
			// Closing always follows the loop, whether it ended by completion or cancel.
			ProcessClose();
			if (syncDocument)
				WinFormsService?.DoEvents();
		}

		internal void ResetControlInfo()
		{
			int sectionCount = Sections.Count;
			for (int i = 0; i < sectionCount; i++)
			{
				Section section = Sections[i];
				int controlCount = section.Controls.Count;
				for (int j = 0; j < controlCount; j++)
				{
					// Only report-info controls are reset; other control types are left as they
					// are.
					ReportInfo reportInfo = section.Controls[j] as ReportInfo;
					if (reportInfo != null)
						reportInfo.Reset();
				}
			}
		}

		/// <summary>
		/// Requires a mirrored section list: optional ReportHeader, optional PageHeader, any number
		/// of GroupHeaders, one Detail, as many GroupFooters, then the PageFooter and ReportFooter
		/// matching the headers present, and nothing else; e.g. RH, PH, GH, D, GF, PF, RF passes,
		/// while dropping GF throws.
		/// </summary>
		internal void VerifyReportIntegrity()
		{
			int idx = 0;

			// Report Header
			bool isReportHeader = false;
			bool isPageHeader = false;

			// Group
			var gp = 0;

			SectionCollection secItems = m_sections;
			int secCount = secItems.Count;

			if (secCount > 0 && secItems[idx].Type == SectionType.ReportHeader)
			{
				isReportHeader = true;
				idx++;
			}

			if (idx < secCount && secItems[idx].Type == SectionType.PageHeader)
			{
				isPageHeader = true;
				idx++;
			}

			// Counts the group headers so the same number of footers can be required after the
			// detail.
			while ((idx < secCount) && (secItems[idx].Type == SectionType.GroupHeader))
			{
				gp++;
				idx++;
			}

			// At that point, the detail section is expected
			if (secCount > 0 && (secItems[idx].Type != SectionType.Detail))
			{
				throw new ReportException(Resources.ARException4) {ErrorCode = ReportProcessingError.InvalidReport};
			}
			idx++;
			if (gp > 0)
			{
				for (int n = 0; n < gp; n++)
				{
					if ((idx >= secCount) || (secItems[idx].Type != SectionType.GroupFooter))
					{
						throw new ReportException(Resources.ARException4) {ErrorCode = ReportProcessingError.InvalidReport};
					}
					idx++;
				}
			}
			if (isPageHeader)
			{
				if ((idx >= secCount) || (secItems[idx].Type != SectionType.PageFooter))
				{
					throw new ReportException(Resources.ARException4) {ErrorCode = ReportProcessingError.InvalidReport};
				}
				idx++;
			}
			if (isReportHeader)
			{
				if ((idx >= secCount) || (secItems[idx].Type != SectionType.ReportFooter))
				{
					throw new ReportException(Resources.ARException4){ErrorCode = ReportProcessingError.InvalidReport};
				}
				idx++;
			}
			// Any section left over after the matching footers also breaks the rule.
			if (idx != secCount)
			{
				throw new ReportException(Resources.ARException4) {ErrorCode = ReportProcessingError.InvalidReport};
			}
		}

		/// <summary>
		/// Restarts the report.
		/// </summary>
		[LocalizedDescription("Desc_ChartControl_Restart")]
		public void Restart()
		{
			Restart(true);
		}

		/// <summary>
		/// Restarts the report.
		/// </summary>
		public void Restart(bool applyPrinterSettings)
		{
			// Returns the report to a state where RunImpl processes again: stops, lets
			// DataInitialize fire again, closes data, clears pages, recomputes paper for a
			// top-level report and asks for parameter prompts again.
			Stop();
			m_bReportOutputReady = false;
			if (m_process != null)
				m_process.m_bDataInitializeFired = false;
			if (m_dataLayer != null)
				m_dataLayer.Close();
			Document.Pages.Clear();
			if (!IsSubReport())
			{
				try
				{
					// A failing printer service falls back to the printer-free service.
					PrinterPageSettings = PrinterService.ApplyPrinterSettings(PageSettings);
				}
				catch
				{
					PrinterPageSettings = DefaultPrinterService.Instance.ApplyPrinterSettings(PageSettings);
				}
			}
			if (Parameters != null)
				Parameters.NeedsPrompt = true;
		}

		/// <summary>
		/// Stops the report processing.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_Stop")]
		public void Stop()
		{
			// Only flags and report-info controls are reset; data stays open and pages stay.
			if (Document != null)
				Document.InProgress = false;
			m_state = ReportState.Idle;
			ResetControlInfo();
		}

		/// <summary>
		/// Cancels the report processing.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_Cancel")]
		public void Cancel()
		{
			// The flag is set before Stop so the run loop and ProcessPage see it; pages produced
			// so far are cleared before OnCancel subscribers are called.
			m_bCancelFlag = true;
			Stop();
			m_bReportOutputReady = false;
			Document.Pages.Clear();
			if (OnCancel != null)
				OnCancel();
		}

		internal bool IsSubReport()
		{
			return m_bIsSubReport;
		}

		internal ReportLayoutEngine Process => m_process;

		internal RectangleF PageRect => m_pageRect;

		internal RectangleF MarginRect => m_margRect;

		internal SizeF CanvasSize => m_canvasSize;

		/// <summary>
		/// Gets the number of the page being processed.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_PageNumber"), Browsable(false)]
		public int PageNumber => m_nCurPage + 1;

		internal int GetRunningPageNo()
		{
			// Zero-based, unlike PageNumber.
			return m_nCurPage;
		}

		private void ProcessInit(bool delayedInit)
		{
			// Prepares a run: marks the document busy, remembers the first Detail section, makes
			// sure an engine exists, runs start events and scripts, checks the section order,
			// opens data and computes the page area.
			Document.InProgress = true;
			for (int i = 0; i < Sections.Count; i++)
			{
				Section section = Sections[i];
				if (section.Type == SectionType.Detail)
				{
					m_detailSection = section;
					break;
				}
			}
			m_state = ReportState.InProgress;
			// The engine survives across runs; on later runs only its drawing log is cleared.
			if (m_process == null)
				m_process = new ReportLayoutEngine(this);
			else
				m_process.ClearDrawingLog();
			// The handler is attached to the new buffer created in RunImpl, so cross-section
			// controls are drawn as each page enters it.
			delayedPages.PageAdded += m_process.m_pageLayout.RenderCrossSectionControls;
			// With delayed initialization the engine is only flagged and nothing else is done;
			// RunImpl always passes false.
			if (delayedInit)
			{
				m_process.m_bDelayedInit = true;
				return;
			}

			// ReportStart handlers run before the script host is built, so they can still change
			// Script; if ActiveReport_ReportStart changes it again, the host is rebuilt.
			m_process.InitStep1();
			m_bCancelFlag = false;
			RaiseReportStart();
			InitializeScriptEngine(false);
			_scriptUpdated = false;
			RaiseReportStartScript();
			if (_scriptUpdated)
				InitializeScriptEngine(false);

			if (!IsSubReport())
			{
				try
				{
					// Paper comes from the printer service, falling back to the printer-free
					// service when it throws.
					PrinterPageSettings = PrinterService.ApplyPrinterSettings(PageSettings);
				}
				catch
				{
					PrinterPageSettings = DefaultPrinterService.Instance.ApplyPrinterSettings(PageSettings);
				}
			}
			// An invalid section order throws before any data is opened.
			VerifyReportIntegrity();
			FillCrossSectionControlList(Sections, false);
			LockShape(true);

			if (!m_bCancelFlag)
			{
				// DataInitialize fires once until Restart or a subreport's RaiseReportEnd2 clears
				// the flag; a script change made during it rebuilds the script host.
				if (!m_process.m_bDataInitializeFired)
				{
					m_process.m_bDataInitializeFired = true;
					_scriptUpdated = false;
					RaiseDataInitialize();
					if (_scriptUpdated)
						InitializeScriptEngine(false);
				}
				if (!m_bCancelFlag)
				{
					string userId, password;
					try
					{
						// Credentials are requested under the report's name, or "Report" when it
						// has none.
						TryGetCredentials(DataSource, string.IsNullOrEmpty(Name) ? "Report" : Name, out userId, out password);
						m_dataLayer.Open(userId, password);
						InitializeSectionScripts();
						// Parameter prompts are built once; NeedsPrompt is then cleared, and
						// Restart sets it again.
						if (Parameters.NeedsPrompt)
							ParamQuery.Build(this, string.Empty, false);
						Parameters.NeedsPrompt = false;
					}
					catch
					{
						// On any failure the data is closed, the state becomes Completed and the
						// exception is rethrown.
						m_dataLayer.Close();
						ProcessFailure();
						throw;
					}
					CalcBoundaries();
					// Margins larger than the paper make the height negative; top-level reports
					// fail then, subreports skip the check.
					if (!m_bIsSubReport && m_pageRect.Bottom - m_pageRect.Top < 0)
					{
						ProcessFailure();
						throw new ReportException(Resources.ARException5) { ErrorCode = ReportProcessingError.InvalidReport };
					}
					((IRenderEngine2)m_process).SE_Initialize(null, userId, password, m_pageRect.X, m_pageRect.Y,
						Math.Max(m_pageRect.Right, m_pageRect.Left + m_process.BaseWidth), m_pageRect.Bottom);
					// The counters restart only after the engine has been initialized with the
					// margin-reduced area, whose right edge is widened to Left + BaseWidth when
					// the print width is larger.
					m_nCurPage = 0;
					m_nProcessedPageCount = 0;
					return;
				}
			}
			// Reached only after a cancel during ReportStart or DataInitialize; the report ends as
			// Completed without any pages.
			Document.InProgress = false;
			m_dataLayer.Close();
			LockShape(false);
			Abort();
		}

		private void ProcessFailure()
		{
			m_dataLayer.Close();
			LockShape(false);
			Abort();
			Document.InProgress = false;
		}

		internal IRenderEngine2 GetIExecReport()
		{
			// Creates the engine in delayed mode and marks this report as a subreport, which
			// changes later Dispose, ProcessInit, Restart and RaiseReportEnd2 behaviour; later
			// calls return the same engine.
			if (m_process == null)
			{
				m_process = new ReportLayoutEngine(this);
				m_process.m_sections = Sections;
				m_process.m_bDelayedInit = true;
				m_bIsSubReport = true;
				delayedPages.PageAdded += m_process.m_pageLayout.RenderCrossSectionControls;
			}
			return m_process;
		}

		/// <summary>
		/// Gets or sets the layout action of the report.
		/// </summary>
		[Browsable(false), LocalizedDescription("Desc_ActiveReport_LayoutAction")]
		public LayoutAction LayoutAction
		{
			get { return (LayoutAction)m_layoutAction; }
			set { m_layoutAction = (byte)value; }
		}

		#endregion

		/// <summary>
		/// Gets the state of the report.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_State"),
		Browsable(false)
		]
		public ReportState State => m_state;

		private void Abort()
		{
			// Only the state changes; callers close data and unlock shapes themselves.
			m_state = ReportState.Completed;
		}

		/// <summary>
		/// Gets the margins for the current page in the report.
		/// </summary>
		/// <returns>A <see cref="Margins"/> instance that contains the current page margins.</returns>
		/// <remarks>This method returns the current page margins adjusted for the report's gutter and mirroring settings.</remarks>
		internal GrapeCity.ActiveReports.Document.Section.Margins GetCurrentPageMargins()
		{
            GrapeCity.ActiveReports.Document.Section.Margins margins =
				new GrapeCity.ActiveReports.Document.Section.Margins(this.PageSettings.Margins.Left, this.PageSettings.Margins.Top, this.PageSettings.Margins.Right, this.PageSettings.Margins.Bottom);
			// The gutter goes to the left margin, except on odd page indexes with mirrored
			// margins, where it goes to the right; e.g. left 1, right 1, gutter 0.5, mirrored:
			// index 0 gives left 1.5, index 1 gives right 1.5.
			float gutter = m_pageSettings.Gutter;
			if (gutter != 0)
			{
				if (m_pageSettings.MirrorMargins && ((m_nCurPage & 1) != 0))
					margins.Right += gutter;
				else
					margins.Left += gutter;
			}

			return margins;

		}

		private void ProcessPage()
		{
			// Renders one page per call: create, size and margin the page, draw the watermark, ask
			// the engine to fill it, keep or drop it, and end the run when the engine is done or
			// the page limit is reached.
			ExecStatus execStatus = ExecStatus.Init;
			if (m_process == null) return;
			m_currentPage = Document.CreatePage();
			// A document that cannot create a page ends the run.
			if( m_currentPage == null )
			{
				m_state = ReportState.Completed;
				return;
			}			
			int landScape;
			try 
			{ 				
				// When reading the paper settings throws, landScape is -1, matches no case below,
				// and the page keeps its default orientation.
				landScape = PrinterPageSettings.IsLandscape ? 1 : 0;
			}
			catch(System.Exception) 
			{ 
                // We are not connected to printer.
                landScape = -1;
			}

			switch (landScape)
			{
                case 1:
					m_currentPage.Orientation = PageOrientation.Landscape;
					break;
				case 0:
					m_currentPage.Orientation = PageOrientation.Portrait;
				    break;
			}
			m_currentPage.Width = m_canvasSize.Width;
			m_currentPage.Height = m_canvasSize.Height;
			if( ! m_bCancelFlag )
			{
                GrapeCity.ActiveReports.Document.Section.Margins currentPageMargins = null;
                try
                {
                    // Each page gets its own margins because the gutter can move between sides.
                    currentPageMargins = GetCurrentPageMargins();
                    m_currentPage.Margins.Left = currentPageMargins.Left;
                    m_currentPage.Margins.Top = currentPageMargins.Top;
                    m_currentPage.Margins.Right = currentPageMargins.Right;
                    m_currentPage.Margins.Bottom = currentPageMargins.Bottom;
                }
                catch (System.Exception)
                {
                    currentPageMargins = null;
                }

                if (currentPageMargins != null)
                {
                    // The page index passed is the larger of saved and buffered page counts, which
                    // CanRenderWatermark turns into a one-based page number.
                    if (CanRenderWatermark(Math.Max(Document.Pages.Count, delayedPages.PageCount)) && m_watermark != null)
                    {
                        // The watermark fills the canvas minus the margins; e.g. canvas 8.5 wide
                        // with left and right margins of 1 gives 6.5.
                        float w = m_canvasSize.Width - (m_margRect.Left + m_margRect.Right);
                        float h = m_canvasSize.Height - (m_margRect.Bottom + m_margRect.Top);
                        m_watermark.Size = new SizeF(w, h);
                        m_watermark.PictureAlignment = m_watermarkAlignment;
                        m_watermark.SizeMode = m_watermarkSizeMode;
                        DrawCanvas canvas = new DrawCanvas(DeviceInfo, TextLayout, ImageConverterService, m_currentPage);
                        ((IRenderableItem)m_watermark).Render(canvas, new PointF(m_margRect.Left, m_margRect.Top), 0, h);
                    }

                    // Starts from the whole paper and is shrunk by this page's margins, so
                    // mirrored gutters move the content from page to page.
                    RectangleF pageRect = m_pageOrigRect;
                    try
                    {
                        currentPageMargins = GetCurrentPageMargins();
                        pageRect.X += currentPageMargins.Left;
                        pageRect.Y += currentPageMargins.Top;
                        pageRect.Width -= currentPageMargins.Left + currentPageMargins.Right;
                        pageRect.Height -= currentPageMargins.Top + currentPageMargins.Bottom;
                    }
                    catch (System.Exception)
                    {
                        currentPageMargins = null;
                    }

					// The engine renders into the margin-reduced area, widened to Left + BaseWidth
					// when the print width is larger.
					if (currentPageMargins != null)
					{
						((IRenderEngine2)m_process).RenderPage(m_currentPage, pageRect.Left, pageRect.Top, Math.Max(pageRect.Right, pageRect.Left + m_process.BaseWidth), pageRect.Bottom, ExecMode.IsStartOfPage, ref execStatus);

						if (m_nCurPage == 0 || m_process.m_bAnyOutputAtAll)
						{
							if (false == IsLicensed)
							{
								m_currentPage.PutCopyright(false);
							}
						}
						if (m_process == null) return;

						if (execStatus != ExecStatus.Cancelled)
						{
							// A page is kept only when it is the first or the engine produced
							// output; otherwise it is dropped and the page index does not advance.
							if (m_nCurPage == 0 || m_process.m_bAnyOutputAtAll)
							{
								delayedPages.OutputPage(m_currentPage);
								ApplyUnboundTOCEntries();
								m_nCurPage++;
								// Both counters start at 0, so the processed count follows
								// m_nCurPage while pages are emitted in sequence.
								if (m_nProcessedPageCount == m_nCurPage - 1)
									m_nProcessedPageCount++;
							}
							else if (m_process.m_bAnyOutputAtAll)
								m_process.FixUpGrandTotals();

							// The run ends when the engine reports completion or, with a nonzero
							// limit, when saved or buffered pages reach it; e.g. MaxPages 3 stops
							// once the third page is buffered.
							if (execStatus == ExecStatus.Completed || (m_maxPages != 0 && (Document.Pages.Count >= m_maxPages
								|| DelayedPagesCount >= m_maxPages
								)))
							{
								// Group page counts are fixed up only when the run stopped at the
								// page limit rather than by completion.
								if (execStatus != ExecStatus.Completed)
									m_process.FixupGroupPageCounts(0x70000000u, -1, false);
								m_process.FixUpGrandTotals();
								// Buffered pages are flushed to the document before ReportEnd is
								// raised.
								delayedPages.Flush();
								m_state = ReportState.Completed;
								Document.InProgress = false;
								// Stepped back so m_nCurPage indexes the last emitted page instead
								// of one past it.
								m_nCurPage--;
								RaiseReportEnd();
							}
							return;
						}
					}
                }
            }
			// Reached after a cancel, a margin failure or an engine-reported cancel: the document
			// is released, data closed and the state set to Completed.
			Document.InProgress = false;
			m_dataLayer.Close();
			LockShape( false );
			Abort();
		}

        internal void SetTOCActiveSection(Section section)
		{
		}
		internal void SetTOCInfo(int id)
		{
	    }
		internal void SetCurrentPage(GrapeCity.ActiveReports.Document.Section.Page page)
		{
			// Stored separately from m_currentPage, which ProcessPage sets for the page it
			// creates.
			m_page = page;
		}

        #region Process Finish
        private void ProcessClose()
        {
            // Leaves m_state as ProcessPage set it; only shapes, data, the detail reference and
            // the document's busy flag are reset.
            LockShape(false);
            m_dataLayer.Close();
            m_detailSection = null;
            this.Document.InProgress = false;
        }
        #endregion

		/// <summary>
		/// Gets the page currently being processed.
		/// </summary>
		[LocalizedDescription("Desc_ActiveReport_CurrentPage"), Browsable(false)]
		public GrapeCity.ActiveReports.Document.Section.Page CurrentPage => m_currentPage;

		#region Utility

        internal void CalcBoundaries()
        {
			float paperW;
			float paperL;
			try
			{
				// Width and length swap for landscape, e.g. 8.5 by 11 becomes 11 by 8.5.
				paperW = PrinterPageSettings.IsLandscape ?
					PrinterPageSettings.PaperHeight : PrinterPageSettings.PaperWidth;
				paperL = PrinterPageSettings.IsLandscape ?
					PrinterPageSettings.PaperWidth : PrinterPageSettings.PaperHeight;
			}
			catch (System.Exception)
			{
				// in case anything goes wrong set Letter size
				paperW = 8.5F;
				paperL = 11;
			}

            m_pageRect = new RectangleF(0f, 0f, paperW, paperL);

            m_margRect = RectangleF.Empty;

			GrapeCity.ActiveReports.Document.Section.Margins currentPageMargins = GetCurrentPageMargins();

            // The rectangle keeps the left margin as Left and the right margin as Right.
            m_margRect.X = currentPageMargins.Left;
            m_margRect.Y = currentPageMargins.Top;
            // Width is Right - Left so RectangleF.Right returns the right margin; e.g. left 1 and
            // right 0.5 give Width -0.5 and Right 0.5.
            m_margRect.Width = currentPageMargins.Right - currentPageMargins.Left;
            m_margRect.Height = currentPageMargins.Bottom - currentPageMargins.Top;

            // The paper rectangle before margins is kept for ProcessPage, which applies each
            // page's own margins.
            m_pageOrigRect = m_pageRect;

            // Example: 8.5 by 11 paper with all margins 1 gives a page area at (1, 1) of 6.5 by 9.
            m_pageRect.Width -= m_margRect.Left + m_margRect.Right;
            m_pageRect.Height -= m_margRect.Top + m_margRect.Bottom;
            m_pageRect.Offset(m_margRect.Left, m_margRect.Top);

            float pageWidth = PrintWidth;
			// The engine's base width is the report's print width, independent of the paper.
			if (m_process != null) m_process.BaseWidth = (pageWidth);
			// Example: PrintWidth 7 with side margins 1 and 1 on 8.5 paper gives 9, wider than the
			// paper, so the canvas is 9 wide.
			bool bLessWidth = ((pageWidth + m_margRect.Left + m_margRect.Right) > paperW);

			if (bLessWidth) {
				// the report with its margins is wider than the paper
				m_canvasSize.Width = pageWidth + m_margRect.Left + m_margRect.Right;
			} else {
				m_canvasSize.Width = paperW;
			}
			m_canvasSize.Height = paperL;
        }

		void ApplyUnboundTOCEntries()
		{
		}

        /// <summary>
        /// Determines if the watermark is to be printed on current page
        /// </summary>
        /// <returns>Returns true if the watermark should be printed on current page</returns>
        private bool CanRenderWatermark(int pageNumber)
        {
            // must have a watermark
            if ( Watermark == null )
                 return false;

            // if no pages are specified, then show watermark for all pages
            if (null == WatermarkPrintOnPages || 0 == WatermarkPrintOnPages.Length )
                return true;

            // The page list is parsed again on every call; a list that fails to parse suppresses
            // the watermark.
            ArrayList pageList = new ArrayList();
            if (!ReportUtilities.ParseCommaDelimitedPageList(WatermarkPrintOnPages, pageList))
                { return false; }

            // The caller passes a page count, so one is added; e.g. with two pages already
            // produced, page 3 is checked.
            if (pageList.Contains(pageNumber + 1))
                return true;

            return false;
        }

        private void FormatSection(Section section)
        {
            section.FireFormat(this, new PointF(0, 0));
        }

        #endregion

        #region OnProcess Events

        /// <summary>
        /// Raised by BeginInit before the style sheet is emptied.
        /// </summary>
        internal event EventHandler InitializationStarted;

        /// <summary>
        /// Carries ValidateInheritance's answer to InitializationCompleted subscribers.
        /// </summary>
        internal sealed class ReportInitializationEventArgs : System.EventArgs {
            public ReportInitializationEventArgs(bool value) {
                useLocalDetail = value;
            }

            public bool UseLocalDetail
            {
                get { return useLocalDetail; }
            }
            private readonly bool useLocalDetail;
        }

        /// <summary>
        /// Raised by EndInit after the master flag has been checked.
        /// </summary>
        internal event EventHandler<ReportInitializationEventArgs> InitializationCompleted;

        /// <summary>
        /// Occurs when the report requests the next data record.
        /// </summary>
        [LocalizedDescription("Desc_ActiveReport_FetchData")]
        public event FetchEventHandler FetchData;

        /// <summary>
        /// Represents the method that handles the <see cref="FetchData"/> event.
        /// </summary>
        public delegate void FetchEventHandler(object sender, FetchEventArgs eArgs);

        /// <summary>
        /// Provides data for the <see cref="FetchData"/> event.
        /// </summary>
		public class FetchEventArgs : System.EventArgs
        {
            /// <summary>
            /// Starts as the engine's end-of-data state; handlers set it to true to end the data.
            /// </summary>
            private bool eof;

            public FetchEventArgs(bool eof)
            {
                this.eof = eof;
            }

            public bool EOF
            {
                get { return eof; }
                set { eof = value; }
            }
        }

        /// <summary>
        /// Raises the <see cref="FetchData"/> event and runs the corresponding script method.
        /// </summary>
        internal void RaiseFetchData(ref bool eof)
        {
            // Event handlers see the incoming EOF first and may change it; the script's
            // ActiveReport_FetchData then receives the updated value and overrides it only when it
            // ran and returned a bool.
            FetchEventArgs eargs = new FetchEventArgs(eof);
            if (FetchData != null)
                FetchData(this, eargs);
            eof = eargs.EOF;
            if (m_scriptEngine != null)
            {
                bool executed;
                object result = m_scriptEngine.ExecuteMethod("ActiveReport_FetchData", new object[] { eof }, out executed);
                if (result is bool && executed)
                    eof = (bool)result;
            }
        }

        /// <summary>
        /// Occurs before the report begins processing.
        /// </summary>
        [LocalizedDescription("Desc_ActiveReport_ReportStart")]
        public event EventHandler ReportStart;

        /// <summary>
        /// Current report-script engine instance.
        /// </summary>
        internal ScriptHost m_scriptEngine;

        /// <summary>
        /// Re-initializes the script engine with the current script code, references, and script language.
        /// </summary>
        /// <param name="forceClear">
        /// Whether to clear the old script engine even if the code, references, and language are the same.
        /// Usually it's so when the script changes.
        /// </param>
        internal void InitializeScriptEngine(bool forceClear)
        {
            // The previous host is cleared first; when there is nothing to compile and no force,
            // it stays assigned but cleared and no named items are added.
            m_scriptEngine?.Clear();

            bool bShouldEngine = false;
            // A new host is made only when forced or when report or global script code exists.
            if (forceClear || !string.IsNullOrEmpty(m_script) || !string.IsNullOrEmpty(m_scriptGlobalCode))
            {
                m_scriptEngine = new ScriptHost(ScriptCompilerService.Instance);

                if (m_scriptEngine != null)
                {
                    var scripts = new List<string>();
                    // The report's own script code is left out when its execution policy disallows it.
                    var scriptsAllowed = ScriptsAllowed();
                    if (m_scriptGlobalCode != null && scriptsAllowed)
                        scripts.Add(m_scriptGlobalCode);
                    if (m_script != null && scriptsAllowed)
                        scripts.Add(m_script);
                    // Compared ignoring case; every language other than VB.NET compiles as C#.
                    m_scriptEngine.Language = ScriptLanguage.Equals("VB.NET", StringComparison.InvariantCultureIgnoreCase)
                        ? Language.VisualBasic
                        : Language.CSharp;
                    if (scripts != null)
                    {
                        foreach (string oneScript in scripts)
                        {
                            m_scriptEngine.AddModule(oneScript);
                        }
                    }
                    if (ScriptReferences != null)
                    {
                        // The strings from AddScriptReference are what is passed to the host.
                        m_scriptEngine.AddReferences(m_scriptReferences);
                    }
                    m_scriptEngine.SetEnableDebug(EnableScriptDebugging);
                    // The report is the host's root component, in addition to being exposed as
                    // "rpt".
                    m_scriptEngine.SetRootComponent(this);
                    bShouldEngine = true;
                }
            }

            if (m_scriptEngine != null && bShouldEngine)
            {
                IList<string> namesArray = new List<string>();
                // "rpt" always names the report; registered items come next, then sections and
                // their controls, and a name already taken is skipped, so the first registration
                // wins and a section whose name is taken also has its controls skipped.
                m_scriptEngine.AddNamedItem("rpt", this.GetType(), this);
                namesArray.Add("rpt");
                if (_namesItems != null)
                {
                    foreach (var oneItem in _namesItems)
                    {
                        m_scriptEngine.AddNamedItem(oneItem.Key, oneItem.Value.GetType(), oneItem.Value);
                        namesArray.Add(oneItem.Key);
                    }
                }
                foreach (Section section in this.Sections)
                {
                    string name = section.Name;
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (!namesArray.Contains(name))
                        {
                            m_scriptEngine.AddNamedItem(name, section.GetType(), section);
                            namesArray.Add(name);
                            foreach (ARControl arControl in section.Controls)
                            {
                                string arControlName = arControl.Name;
                                if (!string.IsNullOrEmpty(arControlName))
                                {
                                    if (!namesArray.Contains(arControlName))
                                    {
                                        m_scriptEngine.AddNamedItem(arControlName, arControl.GetType(), arControl);
                                        namesArray.Add(arControlName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disabled always wins; Configuration follows the configuration's ScriptExecutionPolicy setting (an unreadable
        /// configuration allows); Auto allows.
        /// </summary>
        private bool ScriptsAllowed()
        {
            if (ScriptExecutionPolicy == ScriptExecutionPolicy.Disabled)
                return false;
            try
            {
                if (ScriptExecutionPolicy == ScriptExecutionPolicy.Configuration &&
                    ConfigurationManager.GetScriptExecutionPolicy() == ScriptExecutionPolicy.Disabled)
                    return false;
            }
            catch { }
            return true;
        }

        internal void InitializeSectionScripts()
        {
            // Called in ProcessInit after the data layer has opened; each section builds its own
            // script state from this report.
            int num = m_sections.Count;
            for (int i = 0; i < num; i++)
            {
                m_sections[i].InitializeScriptEngine(this);
            }
        }

        internal void RaiseReportStart()
        {
            // Raised before the script host is built in ProcessInit, so handlers can still change
            // the script.
            if (ReportStart != null)
                ReportStart(this, new EventArgs());
        }

        internal void RaiseReportStartScript()
        {
            if (m_scriptEngine != null)
            {
                // Runs only when a host exists; a missing ActiveReport_ReportStart method is left
                // to the host.
                m_scriptEngine.ExecuteMethod("ActiveReport_ReportStart");
            }
        }

        /// <summary>
        /// Occurs after the report finishes processing.
        /// </summary>
        [LocalizedDescription("Desc_ActiveReport_ReportEnd")]
        public event EventHandler ReportEnd;

        internal void RaiseReportEnd()
        {
            // The host is cleared after ActiveReport_ReportEnd, so a finished top-level run
            // releases its compiled script.
            if (ReportEnd != null)
                ReportEnd(this, new EventArgs());
            if (m_scriptEngine != null)
            {
                m_scriptEngine.ExecuteMethod("ActiveReport_ReportEnd");
                m_scriptEngine.Clear();
            }
        }

        internal void RaiseReportEnd2()
        {
            // Variant that keeps the script host and, for a subreport, lets DataInitialize fire
            // again on its next run.
            if (ReportEnd != null)
                ReportEnd(this, new EventArgs());
            if (m_scriptEngine != null)
            {
                m_scriptEngine.ExecuteMethod("ActiveReport_ReportEnd");
            }
            if (m_process != null && IsSubReport())
            {
                m_process.m_bDataInitializeFired = false;
            }
        }

        /// <summary>
        /// Occurs before a new page is processed.
        /// </summary>
        [LocalizedDescription("Desc_ActiveReport_PageStart")]
        public event EventHandler PageStart;

        internal void RaisePageStart()
        {
            // Event handlers run before the script's ActiveReport_PageStart.
            if (PageStart != null)
                PageStart(this, new EventArgs());
            if (m_scriptEngine != null)
            {
                m_scriptEngine.ExecuteMethod("ActiveReport_PageStart");
            }
        }

        /// <summary>
        /// Occurs after a page is processed.
        /// </summary>
        [LocalizedDescription("Desc_ActiveReport_PageEnd")]
        public event EventHandler PageEnd;

        internal void RaisePageEnd()
        {
            // Event handlers run before the script's ActiveReport_PageEnd.
            if (PageEnd != null)
                PageEnd(this, new EventArgs());
            if (m_scriptEngine != null)
            {
                m_scriptEngine.ExecuteMethod("ActiveReport_PageEnd");
            }
        }

        /// <summary>
        /// Occurs when report processing begins but before the first data record is fetched.
        /// </summary>
        [LocalizedDescription("Desc_ActiveReport_DataInitialize")]
        public event EventHandler DataInitialize;

        internal void RaiseDataInitialize()
        {
            // Event handlers run before the script's ActiveReport_DataInitialize; ProcessInit
            // rebuilds the host if either changed the script.
            if (DataInitialize != null)
                DataInitialize(this, new EventArgs());
            if (m_scriptEngine != null)
            {
                m_scriptEngine.ExecuteMethod("ActiveReport_DataInitialize");
            }
        }

        /// <summary>
        /// Occurs several times during the printing process, namely when the pagination progresses.
        /// </summary>
        [LocalizedDescription("Desc_ActiveReport_PrintProgress")]
        public event EventHandler PrintProgress
        {
            add
            {
                // Adding or removing a handler asks the document to update its printer state.
                this._printProgress += value;
                this.Document.UpdatePrinter();
            }
            remove
            {
                this._printProgress -= value;
                this.Document.UpdatePrinter();
            }
        }

        /// <summary>
        /// Relays the document's event with this report as sender and empty args.
        /// </summary>
        protected void PrintProgressEventHandler(object sender, System.EventArgs e)
        {
            if (this._printProgress != null)
            {
                this._printProgress(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when user cancels printing from a progress dialog.
        /// </summary>
        [LocalizedDescription("Desc_ActiveReport_PrintAborted")]
        public event EventHandler PrintAborted
        {
            add
            {
                // Adding or removing a handler asks the document to update its printer state.
                this._printAborted += value;
                this.Document.UpdatePrinter();
            }
            remove
            {
                this._printAborted -= value;
                this.Document.UpdatePrinter();
            }
        }

        private event EventHandler _printAborted;

        /// <summary>
        /// Relays the document's event with this report as sender and empty args.
        /// </summary>
        protected void PrintAbortedEventHandler(object sender, System.EventArgs e)
        {
            if (this._printAborted != null)
            {
                this._printAborted(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when a report information has changed.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), LocalizedDescription("Desc_ActiveReport_Changed")]
        public event EventHandler Changed;

        /// <summary>
        /// Occurs if there is no data to process a report.
        /// </summary>
        [LocalizedDescription("Desc_ActiveReport_NoData")]
        public event EventHandler NoData;

        internal void RaiseNoData()
        {
            if (NoData != null)
                NoData(this, new EventArgs());

            if (m_scriptEngine != null)
            {
                // The script method's result is not used.
                bool noDataRaised = false;
                var tempParams = new object[0];
                m_scriptEngine.ExecuteMethod("ActiveReport_NoData", tempParams, out noDataRaised);
            }
        }

        #region Event Handlers
        private void OnSectionsChanged(object sender, EventArgs e)
        {
            // Control-change handlers are attached to every section present each time the
            // collection changes.
            IsDirty = true;
            int num = m_sections.Count;
            for (int i = 0; i < num; i++)
            {
                m_sections[i].Controls.Changed += new System.EventHandler(this.OnControlsChanged);
            }
        }

        private void OnControlsChanged(object sender, EventArgs e)
        {
            IsDirty = true;
        }
        #endregion
        #endregion

        #region IsDirty Property
        private bool _isDirty;

        [Browsable(false), LocalizedDescription("Desc_ActiveReport_IsDirty"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                // Every assignment, even of the same value, raises Changed.
                _isDirty = value;
                if (Changed != null)
                    Changed(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Indicates whether to show the parameter UI.
        /// The default is true.
        /// </summary>
        [DefaultValue(true), LocalizedDescription("Desc_ActiveReport_ShowParameterUI"),
        Category("Appearance")]
        public bool ShowParameterUI
        {
            get { return m_bShowParamUI; }
            // Only false is written to the layout; see SaveXmlLayout.
            set { m_bShowParamUI = value; IsDirty = true; }
        }

        /// <summary>
        /// Occurs after the report Parameter UI is closed.
        /// </summary>
        [LocalizedDescription("Desc_ActiveReport_ParameterUIClosed")]
        public event ParameterUIClosedHandler ParameterUIClosed;

        /// <summary>
        /// Defines the report event <see cref="ParameterUIClosed"/> to .NET event delegate.
        /// </summary>
        public delegate void ParameterUIClosedHandler(object sender, bool cancelled);

        /// <summary>
        /// Raises the <see cref="ParameterUIClosed"/> event programmatically.
        /// </summary>
        /// <param name="cancelled"></param>
        public void RaiseParameterUIClosed(bool cancelled)
        {
            if (ParameterUIClosed != null)
            {
                // Raised only when called; this class itself never calls it.
                ParameterUIClosed(this, cancelled);
            }
        }


        #region Paramters Property

        /// <summary>
        /// Gets report parameters.
        /// </summary>
        [
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public ParameterCollection Parameters
        {
            get
            {
                // Query-created parameters are rebuilt when the data source exposes a query that
                // differs from the last one parsed; sources without a query reuse the cached text,
                // so the collection is only created.
                IQueryParameterSource pqb = DataSource as IQueryParameterSource;
                string nextQuery = (pqb == null) ? cachedParamQuery : pqb.ParamQuery;
                if (m_parameters == null ||
                    nextQuery != cachedParamQuery   // current query changed
                    )
                {
                    if (m_parameters == null)
                        m_parameters = CreateParameterCollection();
                    if (pqb != null)
                    {
                        // Example: the query changing from A to B clears the parameters created
                        // from A and parses B.
                        m_parameters.ClearQueryCreated();
                        m_parameters.Parse(nextQuery);
                        cachedParamQuery = nextQuery;
                    }
                }
                return m_parameters;
            }
        }

        /// <summary>
        /// Saves the report parameters as an XML string.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string SaveParametersAsXml()
        {
            // Writes the parameters under a layout root carrying Version 3.5, like a full layout.
            Parameter[] nameArray = new Parameter[Parameters.Count];
            for (int i = 0; i < nameArray.Length; i++)
                nameArray[i] = Parameters[i];

            XmlDocument tdoc = new XmlDocument();
            tdoc.AppendChild(tdoc.CreateElement("ActiveReportsLayout"));
            ReportUtilities.WriteStringAttr(tdoc.DocumentElement, "Version", 3.5m.ToString(CultureInfo.InvariantCulture));

            Parameters.WriteXml(tdoc);
            StringBuilder tsb = new StringBuilder();
            tdoc.Save(new StringWriter(tsb));
            return tsb.ToString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string SavePageSettingsAsXml()
        {
            XmlDocument tdoc = new XmlDocument();
            tdoc.AppendChild(tdoc.CreateElement("ActiveReportsLayout"));
            // Same root and version as full layouts, with only the page settings inside.
            ReportUtilities.WriteStringAttr(tdoc.DocumentElement, "Version", 3.5m.ToString(CultureInfo.InvariantCulture));

            PageSettings.XMLWrite(tdoc);

            StringBuilder tsb = new StringBuilder();
            tdoc.Save(new StringWriter(tsb));
            return tsb.ToString();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void SetParameter(string key, string value)
        {
            // Parameters[key] is used directly, so the key has to exist in the collection.
            Parameters[key].Value = value;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void SetResourceLocatorBaseUri(string path)
        {
            if (ResourceLocator != null)
            {
                // new Uri throws UriFormatException for a relative path.
                ResourceLocator.BaseUri = new Uri(path);
            }
        }


        private ParameterCollection CreateParameterCollection()
        {
            ParameterCollection pc = new ParameterCollection(this);
            // Clearing the collection forgets the cached query, so the next Parameters read parses
            // it again.
            pc.Cleared += new EventHandler(OnParametersCleared);
            return pc;
        }

        private void OnParametersCleared(object sender, EventArgs e)
        {
            cachedParamQuery = null;
        }

        #endregion
        #region Misc.
        /// <summary>
        /// Locks a sections object.
        /// </summary>
        internal void LockShape(bool locked)
        {
            // Set true during a run and false again on failure, cancel or close.
            if (m_sections != null)
                m_sections.LockShape = locked;
        }

        internal DateTime RunDateTime
        {
            get { return runDateTime; }
            set { runDateTime = value; }
        }

        /// <summary>
        /// Add external assembly to current execution context. Report can use an assembly from custom location by using this method.
        /// </summary>
        /// <param name="assembly">The assembly which will be used by runtime.</param>
        public void AddAssembly(Assembly assembly)
        {
            // Duplicates are kept in call order.
            _externalAssemblyList.Add(assembly);
        }

        internal IEnumerable<Assembly> ExternalAssemblyList => _externalAssemblyList;

        internal bool ValidateControlName(string name)
        {
            // False for null, empty, any name already used by a section or control (compared with
            // case), or invalid identifier syntax.
            if (name == null) return false;
            if (String.Empty == name) return false;
            for (int i = Sections.Count - 1; i >= 0; i--)
            {
                Section sect = Sections[i];
                if (sect.Name == name)
                    return false;
                for (int j = sect.Controls.Count - 1; j >= 0; j--)
                {
                    ARControl c = sect.Controls[j];
                    if (c.Name != null && c.Name == name)
                        return false;
                }
            }
            return ValidateNameSyntax(name);
        }

        internal static bool ValidateNameSyntax(string text)
        {
            // Identifier rule: the first character is a letter, letter number or underscore; later
            // ones may also be digits, connector punctuation, combining marks or format
            // characters; e.g. _x1 passes, while 1x and a-b fail.
            if (text.Length == 0)
                return false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                UnicodeCategory uni = Char.GetUnicodeCategory(c);
                if (i == 0)
                {
                    if (Char.IsLetter(c) || uni == UnicodeCategory.LetterNumber)
                        continue;
                    if (c == '_')
                        continue;
                }
                else
                {
                    if (Char.IsLetterOrDigit(c))
                        continue;
                    if (c == '_')
                        continue;
                    if (uni == UnicodeCategory.ConnectorPunctuation)
                        continue;
                    if (uni == UnicodeCategory.LetterNumber)
                        continue;
                    if (uni == UnicodeCategory.SpacingCombiningMark)
                        continue;
                    if (uni == UnicodeCategory.NonSpacingMark)
                        continue;
                    if (uni == UnicodeCategory.DecimalDigitNumber)
                        continue;
                    if (uni == UnicodeCategory.Format)
                        continue;
                }
                return false;
            }
            return true;
        }


        #endregion
        #region ISupportInitialize Members

        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
        public bool Initializing => initializing;

        void ISupportInitialize.BeginInit()
        {
			// If report started loading with some artifacts left from last not completed loading
			// we must clear the queue.
			if (!initializing && Sections != null && Sections.Count == 0)
			{
				CurrentMasterReportQueue.Clear();
			}
			// Raised before the style sheet is emptied and before initializing is set.
			InitializationStarted?.Invoke(this, EventArgs.Empty);
			// The getter creates the sheet if needed, and it is then emptied so styles added
			// during initialization start from nothing.
			StyleSheet.Clear();
			initializing = true;
		}

		void ISupportInitialize.EndInit()
		{
			// Acts only after a matching BeginInit.
			if (initializing)
			{
				initializing = false;
				// The field is read rather than CurrentMasterReportQueue, so a thread without a
				// queue throws here instead of creating one.
				if (_masterReportQueue == null)
				{
					throw new ReportException(Resources.MasterReportException);
				}

				// This report's flag is pushed and immediately checked by ValidateInheritance.
				CurrentMasterReportQueue.Enqueue(masterReport);

				var useLocalDetail = ValidateInheritance();
                InitializationCompleted?.Invoke(this, new ReportInitializationEventArgs(useLocalDetail));
			}
		}
        #endregion
        #region IsMasterReport
		/// <summary>
		/// Gets or sets whether report will be used for inheritance.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), LocalizedDescription("Desc_ActiveReport_MasterReport")]
		public bool MasterReport
		{
            get
			{ 
				return masterReport; 
			}
			set
			{
				// Outside initialization, only a sited report whose site's ToString() is not the
				// design-host site type keeps the value; all others get false. During
				// initialization any value is kept.
				if(!initializing)
				{
					if (((IComponent)this).Site != null)
					{
						if(((IComponent)this).Site.ToString() == "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite")
							masterReport = false;
						else
							masterReport = value;
					}
					else
						masterReport = false;
				}
				else
					masterReport = value;
			}
		}

		private static bool ValidateInheritance()
		{
			// Exactly one flag is expected, the one EndInit just pushed; more than one clears the
			// queue and throws.
			if (CurrentMasterReportQueue.Count > 1)
			{
				CurrentMasterReportQueue.Clear();
				throw new ReportException(Resources.MasterReportException);
			}
			// A false flag is pushed back and the result is true, giving UseLocalDetail; a true
			// flag leaves the queue empty and gives false. The leftover false is cleared by the
			// next BeginInit on a report without sections.
			if (!CurrentMasterReportQueue.Dequeue())
			{
				CurrentMasterReportQueue.Enqueue(false);
				return true;
			}
			return false;
		}
		#endregion
		#region IContainer Members

		/// <summary>
		/// Gets container for the report.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Container Components => reportComponents ?? (reportComponents = new Container());

		#endregion
		#region In Design-Time Validation

		/// <summary>
		/// Verify if the same name exists.
		/// </summary>
		internal bool IsDuplicateName(IComponent component)
		{
			// Compared ignoring case with the invariant culture against section and control names
			// only; components without a name never count as duplicates.
			string name = GetComponentName(component).ToLower(CultureInfo.InvariantCulture);
			string itemName = null;
			if (name == string.Empty) // no name
				return false;

			foreach (Section section in Sections)
			{
				itemName = section.Name;
				if (itemName != null)
					itemName = itemName.ToLower(CultureInfo.InvariantCulture);
				if (itemName == name) // Duplicate
					return true;

				foreach (Object item in section.Controls)
				{
					itemName = ((ARControl)item).Name.ToLower(CultureInfo.InvariantCulture);
					if (itemName != null)
						itemName = itemName.ToLower(CultureInfo.InvariantCulture);
					if (itemName == name) // Duplicate
						return true;
				}
			}
			return false;
		}

		#endregion
		#region License
	    private void ValidateLicense()
	    {
		    try
		    {
			    // LicenseManager.Validate throws LicenseException when no valid license is found;
			    // the exception is kept for Run instead of failing construction.
			    _license = GetLicense(this);
		    }
		    catch (LicenseException ex)
		    {
			    _licenseError = ex;
		    }
	    }

		/// <summary>
		/// Indicates whether a full, non-trial license is used.
		/// </summary>
		private bool IsLicensed => LicenseHelper.IsLicensed(_license) && !LicenseHelper.IsTrial(_license);

		private License GetLicense(object instance)
		{
			License license = null;
			// The validation runs inside a member-access assertion.
			AssertionHelper.ExecuteWithMemberAccessAssert(asserted =>
			{
				license = LicenseManager.Validate(typeof(SectionReport), instance);
			});
			return license;
		}
		#endregion

		private ArrayList Validate()
		{
			// The only check done for old-format layouts: an error when the report has no
			// sections.
			ArrayList errors = new ArrayList();
			if (Sections == null || Sections.Count == 0)
				errors.Add("Report does not contain sections");
			return errors;
		}

		/// <summary>
		/// Gets or sets the culture used by the report.
		/// </summary>
		[DefaultValue((string)null), TypeConverter(typeof(CultureConverter)), LocalizedDescription("CulturePropertyDescription"),
		Category("Data"), Localizable(true)]
		public CultureInfo Culture
		{
			get { return _cultureInfo; }
			set
			{
				if (value != _cultureInfo)
				{
					// Neutral cultures such as "en" throw; null makes GetCurrentCulture use the
					// current culture.
					if (value != null && value.IsNeutralCulture)
						throw new ArgumentException(Resources.ERROR_INVALID_CULTURE);
					_cultureInfo = value;
				}
			}
		}

		internal CultureInfo GetCurrentCulture()
		{
			// Returns a clone of the current culture, so callers can change it without touching
			// the thread's culture.
			return _cultureInfo ?? (CultureInfo)CultureInfo.CurrentCulture.Clone();
		}

		/// <summary>
		/// Returns true if the report is currently running, false otherwise
		/// </summary>
		internal static bool IsRunning(SectionReport report)
		{
			// True only while a run is between ProcessInit and completion or Stop.
			return (report != null && ReportState.InProgress == report.m_state);
		}

	    #region ICloneable Members

		object ICloneable.Clone()
		{
			// Copies a report by saving its layout and loading it into a new instance, plus the
			// runtime state the layout does not hold.
			SectionReport clone = new SectionReport();
			Clone(clone);
			return clone;
		}

		protected void Clone(SectionReport clone)
		{
			using (Stream stmClone = new MemoryStream())
			{
				// Saving clears IsDirty, so the original flag is restored even when saving fails.
				var dirty = IsDirty;
				try
				{
					SaveLayout(stmClone);
				}
				finally
				{
					IsDirty = dirty;
				}
				stmClone.Position = 0;

				// The locator is set before loading; the stream overload of LoadLayout does not
				// change its base URI.
				clone.ResourceLocator = ResourceLocator;
                clone.FontResolver = FontResolver;
                // Only LocateCredentials subscribers are copied; other event subscribers stay with
                // the original.
                clone.LocateCredentials = LocateCredentials;
				clone.LoadLayout(stmClone);
                // Assemblies, named items, global code and script references are runtime-only and
                // copied after loading.
                clone._externalAssemblyList.AddRange(_externalAssemblyList);
				if (_namesItems != null)
				{
					foreach (var oneKeyValue in _namesItems)
					{
						clone.AddNamedItem(oneKeyValue.Key, oneKeyValue.Value);
					}
				}
				if (!string.IsNullOrEmpty(m_scriptGlobalCode))
				{
					clone.AddCode(m_scriptGlobalCode);
				}
				if (_scriptReferences != null)
				{
					foreach (string reference in _scriptReferences.CustomNamespaces)
					{
                        clone._scriptReferences.CustomNamespaces.Add(reference);
					}
				}
				if (m_scriptReferences != null && m_scriptReferences.Count > 0)
				{
					clone.m_scriptReferences = new List<string>(m_scriptReferences);
				}
                // Name, data source and member are assigned after loading, so they replace
                // whatever the layout deserialized.
                clone.Name = Name;
				clone.DataSource = DataSource;
				clone.DataMember = DataMember;
				clone.EnableScriptDebugging = EnableScriptDebugging;
			}
		}
		#endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GrapeCity.ActiveReports.Document.SectionDocument CreateSectionDocument()
        {
            // Because neither method is inlined, an exception raised while creating the
            // serializable subclass, including one from compiling the method that refers to it,
            // surfaces inside this try and falls back to a plain SectionDocument.
            try
            {
				return CreateSerializableSectionDocument();
            }
            catch (Exception)
            {
                return new GrapeCity.ActiveReports.Document.SectionDocument();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GrapeCity.ActiveReports.Document.SectionDocument CreateSerializableSectionDocument()
        {
            return new SerializableSectionDocument();
        }

        /// <summary>
        /// Adds ISerializable to the document together with the deserialization constructor that
        /// passes its data to the base.
        /// </summary>
        [Serializable]
        private class SerializableSectionDocument : GrapeCity.ActiveReports.Document.SectionDocument, System.Runtime.Serialization.ISerializable
        {
            public SerializableSectionDocument() : base()
            {
            }

            protected SerializableSectionDocument(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }

            [System.Security.SecurityCritical]
            [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
                // Resolves to the base class's GetObjectData, because the explicit implementation
                // is reachable only through the interface.
                this.GetObjectData(info, context);
            }
        }

        /// <summary>
        /// The delegate is read when CreateMetricsProvider runs, so each call uses the document's
        /// current font resolver, or the global fonts when there is none.
        /// </summary>
        private sealed class MetricsProviderFactory : IMetricsProvider
        {
            private readonly Func<IFontResolver> _fonts;

            public MetricsProviderFactory(Func<IFontResolver> fonts)
            {
                _fonts = fonts;
            }

            public GrapeCity.ActiveReports.Drawing.ITextMetricsProvider CreateMetricsProvider()
            {
                IFontResolver fontResolver = _fonts();
                GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fontsFactory = fontResolver == null
                    ? (GrapeCity.ActiveReports.Drawing.Core.IFontsFactory)GlobalFonts.Fonts
                    : new FontResolverAdapter(fontResolver);
                // Line breaking follows the shared settings rather than the provider's default.
                return new GrapeCity.ActiveReports.Drawing.Core.TextMetricsProvider(fontsFactory,
                    new GrapeCity.ActiveReports.Drawing.Core.TextMetricsProvider.TextSettings { LineBreaking = SettingsExtensions.LineBreaking });
            }
        }

        /// <summary>
        /// Printer-free paper source: a known paper kind gives its size, while Custom or a kind
        /// with a zero dimension falls back to the page settings' own width and height, with
        /// landscape taken from the orientation.
        /// </summary>
        private sealed class DefaultPrinterService : IPrinterService
        {
            /// <summary>
            /// One shared instance; the class keeps no state.
            /// </summary>
            public static readonly IPrinterService Instance = new DefaultPrinterService();

            private DefaultPrinterService()
            {
            }

            public PrinterPageSettings ApplyPrinterSettings(PageSettings pageSettings)
            {
                SizeF paperSize = pageSettings.PaperKind == GrapeCity.ActiveReports.Printing.PaperKind.Custom
                    ? SizeF.Empty
                    : GrapeCity.ActiveReports.PageSettings.CalcKnownPaperSize(pageSettings.PaperKind);
                if (paperSize.Width == 0 || paperSize.Height == 0)
                    paperSize = new SizeF(pageSettings.PaperWidth, pageSettings.PaperHeight);
                return new PrinterPageSettings(pageSettings.Orientation == PageOrientation.Landscape, paperSize.Width, paperSize.Height);
            }

            public bool IsLandscape(PageSettings pageSettings)
            {
                return pageSettings.Orientation == PageOrientation.Landscape;
            }
        }

        /// <summary>
        /// Adapts the code compiler to the script host's compiler interface.
        /// </summary>
        private sealed class ScriptCompilerService : IScriptCompiler
        {
            public static readonly IScriptCompiler Instance = new ScriptCompilerService();

            private ScriptCompilerService()
            {
            }

            private static bool TryCompile(Language language, string code, string[] references, out Assembly assembly, out IEnumerable<CompilationResult> results, bool enableDebug = false)
            {
                bool compiled;
                IEnumerable<CompilationResult> compilationResults;
                // Each compilation uses its own assembly loader, disposed as soon as compilation
                // ends.
                using (AssemblyLoader loader = new AssemblyLoader())
                {
                    compiled = CodeCompiler.TryCompile(language, code, references, loader, out assembly, out compilationResults, enableDebug);
                }
                results = compilationResults;
                return compiled;
            }

            bool IScriptCompiler.TryCompile(Language language, string code, string[] references, out Assembly assembly, out IEnumerable<CompilationResult> results, bool enableDebug)
            {
                return TryCompile(language, code, references, out assembly, out results, enableDebug);
            }
        }
    }
}
