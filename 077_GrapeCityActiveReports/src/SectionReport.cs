/*
 * Defines a banded report component that owns a document, a section collection, a data layer, a
 * style sheet and a script engine, and turns them into output pages. Layouts are written to and
 * read from XML: documents below version 4 use the attribute-based reader, and later ones go
 * through a serialization manager. Style sheets, the watermark, data sources and the component
 * tray each have their own reader and writer. A run goes RunImpl → ProcessInit (events, scripts,
 * printer settings, section-order check, data open, page geometry) → ProcessPage repeated while
 * the state is InProgress and cancel is not set → ProcessClose. Per-thread static state (a
 * master-report queue and a default style sheet) links BeginInit/EndInit across reports
 * initialized on one thread.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Drawing;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Configuration;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// This is the ActiveReports one section report class
	/// </summary>
	[LicenseProvider(typeof(Internal.LicenseHelper))]
	[DefaultEvent("ReportStart")]
	[ToolboxItem(false)]
	[DefaultProperty("Name")]
	[DesignerCategory("Component")]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner, SOLDENIX.ActiveReports.Design.Win, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IRootDesigner))]
	[RootDesignerSerializer("GrapeCity.ActiveReports.Serializer.ReportRootCodeDomSerializer, SOLDENIX.ActiveReports.Serializer, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design", true)]
	[DesignerSerializer("GrapeCity.ActiveReports.Serializer.ReportCodeDomSerializer, SOLDENIX.ActiveReports.Serializer, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public class SectionReport : MarshalByRefObject,
	  IComponent,
	  IDisposable,
	  IStyleSheetProvider,
	  ISupportInitialize, ICloneable	  
	{
		#region Services

		/// <summary>
		/// Platform services are filled once by the static constructor. They stay null when not on
		/// Windows or not fully trusted, which is why callers such as RunImpl use null-conditional
		/// access.
		/// </summary>
		internal static readonly IUiService UiService;
		internal static readonly IWinFormsService WinFormsService;
		internal static readonly IRichTextService RichTextService;
		internal static readonly IGdiChartRenderer GdiChartRenderer;
		internal static readonly IOleObjectRenderer OleRenderer;
		internal static readonly ICustomControlRenderer CustomControlRenderer;

		#endregion

		#region Class private members

		/// <summary>
		/// Empty root document that GetXMLStyleSheet loads before appending the StyleSheet element
		/// to it.
		/// </summary>
		private const string ACTIVEREPORTSSTYLES = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><ActiveReportsStyles></ActiveReportsStyles>";
		/// <summary>
		/// Written as the Version attribute by SaveXmlLayout and by the parameter and page-settings
		/// XML helpers. Because it is below 4, layouts saved by this class are read back through
		/// the attribute-based LoadXmlLayout path, not LoadLayout2.
		/// </summary>
		private const decimal CurrentLayoutVersion = 3.6m;

		/// <summary>
		/// Guards the one-time build of _assembliesFromConfig in AssembliesFromConfig.
		/// </summary>
		private static readonly object _lock = new object();
		private static HashSet<Assembly> _assembliesFromConfig;
		/// <summary>
		/// Style property names that IsFullyQualifiedStyle requires to all appear in a rule's CSS
		/// text before XMLReadStyleSheet lets that rule stay without a parent.
		/// </summary>
		private static string[] baseStyles = new string[] { "font-style", "text-decoration", "font-weight", "font-size", "color", "text-align", "vertical-align", "font-family", "ddo-char-set" };
		private Internal.GraphicsCache _gcGraphicsCache;
		private Internal.IFieldsCache _fieldsCache;
		/// <summary>
		/// Per-thread default sheet behind GlobalStyleSheet. ThreadStatic means each thread lazily
		/// creates and keeps its own instance.
		/// </summary>
		[ThreadStatic] private static MivoVia.StyleSheet globalStyleSheet;

		/// <summary>
		/// Per-thread queue that BeginInit clears and EndInit fills with each report's MasterReport
		/// flag. ValidateInheritance reads it to decide whether the local Detail section is used.
		/// </summary>
		[ThreadStatic] private static Queue<bool> _masterReportQueue;

		/// <summary>
		/// Version attribute of the layout last parsed by LoadXmlDoc or LoadXmlLayout, 0 when
		/// absent. It selects the load path (below 4 or not) and whether names are checked (below
		/// 3.1).
		/// </summary>
		private decimal _xmlPersistVersion;
		private string name;
		private bool isSerializing;
		private bool _enableScriptDebugging = false;
		private ScriptReferences _scriptReferences;
		private IDictionary<string, object> _namesItems;
		private IList<string> m_scriptReferences;
		private string m_scriptGlobalCode;		
		private string expressionErrorMessage;
		private string m_scriptLang;
		private System.Globalization.CultureInfo _cultureInfo;
		private bool _isDirty = false;
		/// <summary>
		/// Set by the Script setter and cleared before the ReportStart and DataInitialize handlers
		/// run, so ProcessInit can tell that a handler changed the script and rebuild the engine.
		/// </summary>
		private bool _scriptUpdated;

		private bool masterReport;
		private bool initializing;

		private Drawing.ITextMetricsProvider _metricsProvider;
		private FieldCollection calculatedFields;
		/// <summary>
		/// Buffers produced pages before they reach Document.Pages. RunImpl replaces it at each
		/// run, and ProcessInit subscribes cross-section rendering to its PageAdded event.
		/// </summary>
		internal Internal.PageOutputQueue delayedPages;
		private bool _disposed;
		private ISite site;
		private GrapeCity.ActiveReports.SectionReportModel.StyleSheet styleSheet;
		internal MivoVia.StyleSheet _styleSheet;
		private float m_printWidth;
		private SectionCollection m_sections;
		protected readonly SectionDocument m_document;
		private PageSettings m_pageSettings;
		private Picture m_watermark;
		private SizeModes m_watermarkSizeMode;
		/// <summary>
		/// Comma-delimited list of pages for the watermark. Null or empty means every page; see
		/// CanRenderWatermark.
		/// </summary>
		private string m_watermarkPrintOnPages;
		private object m_userData;
		/// <summary>
		/// When true, RunImpl returns without producing pages. Cancel and Restart clear it.
		/// </summary>
		private bool m_bReportOutputReady;
		/// <summary>
		/// Set by Cancel and cleared during ProcessInit. The RunImpl loop and ProcessPage stop
		/// producing pages once it is true.
		/// </summary>
		internal bool m_bCancelFlag;
		/// <summary>
		/// First Detail section, found by ProcessInit and cleared by ProcessClose.
		/// </summary>
		private Section m_detailSection;
		/// <summary>
		/// Page processor, created on the first run or by GetIExecReport when a parent report
		/// drives this one.
		/// </summary>
		private Internal.ReportPageProcessor m_process;
		/// <summary>
		/// Becomes true only when GetIExecReport creates the processor, i.e. when a parent report
		/// drives this one. It skips printer-settings application, the page-height check and, in
		/// Dispose, processor disposal.
		/// </summary>
		private bool m_bIsSubReport;
		/// <summary>
		/// Full paper rectangle from CalcBoundaries before margins are removed. ProcessPage shrinks
		/// a copy of it by the current page's margins to get the render area.
		/// </summary>
		private RectangleF m_pageOrigRect;
		/// <summary>
		/// Paper rectangle minus the margins, offset to the top-left margin corner.
		/// </summary>
		private RectangleF m_pageRect;
		/// <summary>
		/// Holds the four margins in rectangle form; see CalcBoundaries for how Left, Top, Right
		/// and Bottom map back to margin values.
		/// </summary>
		private RectangleF m_margRect;
		/// <summary>
		/// Size given to each new page: the paper height, and the larger of the paper width or
		/// PrintWidth plus the side margins.
		/// </summary>
		private SizeF m_canvasSize;
		/// <summary>
		/// Zero-based index of the page being produced. PageNumber adds one, and
		/// GetCurrentPageMargins uses its parity for mirrored gutters.
		/// </summary>
		private int m_nCurPage;
		private int m_nProcessedPageCount;
		/// <summary>
		/// Run state: Idle after Stop, InProgress during init and the page loop, Completed when the
		/// run ends or aborts.
		/// </summary>
		internal ReportState m_state;
		internal Page m_page;
		private Page m_currentPage;
		internal Internal.ScriptEngine m_scriptEngine;
		/// <summary>
		/// Last ParamQuery parsed into m_parameters. OnParametersCleared resets it so the next
		/// GetParameters reparses.
		/// </summary>
		private string cachedParamQuery;
		private ParameterCollection m_parameters;
		/// <summary>
		/// Stamped with the local time at the start of each RunImpl.
		/// </summary>
		private DateTime runDateTime;
		private Container reportComponents;
		private volatile License _license;
		/// <summary>
		/// License failure captured in the constructor. Run rethrows it instead of letting
		/// construction fail.
		/// </summary>
		private LicenseException _licenseError;

		/// <summary>
		/// Cross-section line and box elements. FillCrossSectionControlList rebuilds them from
		/// scratch for each run.
		/// </summary>
		private readonly List<Internal.CrossSectionElement> _crossSectionControls = new List<Internal.CrossSectionElement>();
		/// <summary>
		/// Assemblies added by AddAssembly. ResetScripts clears this list and Clone copies it.
		/// </summary>
		private readonly List<Assembly> _externalAssemblyList = new List<Assembly>();
		private string m_script = string.Empty;
		private PictureAlignment m_watermarkAlignment = PictureAlignment.Center;
		private bool m_bShowParamUI = true;

		#endregion

		#region Events

		/// <summary>
		/// Backing delegates for the custom PrintProgress and PrintAborted events. The document's
		/// events are re-raised to them with the report as sender.
		/// </summary>
		private event EventHandler _printProgress;
		private event EventHandler _printAborted;

		/// <summary>
		/// Raised by BeginInit before the style sheet is cleared.
		/// </summary>
		internal event EventHandler InitializationStarted;

		/// <summary>
		/// Occurs when the database credentials for the report data source are required
		/// </summary>
		public event Chart.Designer.LocateCredentialsEventHandler LocateCredentials;

		/// <summary>
		/// Occurs when the database credentials for a data source connection are required
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event Data.Internal.LocateCredentialsEventHandler LocateDataSourceCredentials;

		/// <summary>
		/// Occurs when the report run is cancelled
		/// </summary>
		[Internal.DescriptionResource("Desc_Event_OnCancel")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event Action OnCancel;

		/// <summary>
		/// Occurs when the report is disposed
		/// </summary>
		[Browsable(false)]
		[Internal.DescriptionResource("Desc_ActiveReport_Disposed")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler Disposed;

		#endregion //Events

		#region Internal Global Variables

		/// <summary>
		/// Master Report Queue
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Queue<bool> CurrentMasterReportQueue
		{
			// Lazily creates the queue for the current thread. The setter may replace it or set it
			// to null, and EndInit throws when the field is null.
			get
			{
				if (_masterReportQueue == null)
				{
					_masterReportQueue = new Queue<bool>();
				}
				return _masterReportQueue;
			}
			set
			{
				_masterReportQueue = value;
			}
		}

		/// <summary>
		/// Created on first access on each thread, with default values loaded.
		/// </summary>
		internal static MivoVia.StyleSheet GlobalStyleSheet
		{
			get
			{
				if (globalStyleSheet == null)
				{
					globalStyleSheet = new MivoVia.StyleSheet(true);
				}
				return globalStyleSheet;
			}
		}

		/// <summary>
		/// Double-checked lazy build: the unlocked read returns an already-published set, and the
		/// second check under the lock stops two threads from both building it. Each configured
		/// data provider's assembly-qualified type name is resolved; names that are null, do not
		/// resolve or throw are skipped. A failure reading the configuration leaves an empty set,
		/// which is cached and not rebuilt.
		/// </summary>
		internal static HashSet<Assembly> AssembliesFromConfig
		{
			get
			{
				if (_assembliesFromConfig != null)
				{
					return _assembliesFromConfig;
				}
				lock (_lock)
				{
					if (_assembliesFromConfig != null)
					{
						return _assembliesFromConfig;
					}
					var assemblies = new HashSet<Assembly>();
					try
					{
						foreach (string typeName in new ReportingConfiguration(null).DataProviders.Select(provider => provider.AssemblyQualifiedName))
						{
							if (typeName != null)
							{
								try
								{
									Assembly assembly = Type.GetType(typeName)?.Assembly;
									if (assembly != null)
									{
										assemblies.Add(assembly);
									}
								}
								catch
								{
								}
							}
						}
					}
					catch
					{
					}
					// The set is published only after it is fully filled, so readers on the
					// unlocked path never see it half-built.
					_assembliesFromConfig = assemblies;
				}
				return _assembliesFromConfig;
			}
		}

		#endregion //Internal Global Variables

		#region Constructors

		/// <summary>
		/// Injects embedded resources first. It then fetches the platform services only on Windows
		/// under full trust; otherwise the static service fields keep their null defaults.
		/// </summary>
		static SectionReport()
		{
			Tools.EmbeddedResourceManager.InjectTo(typeof(Resources));
			if (!Internal.ReportHelpers.IsWindows || !AppDomain.CurrentDomain.IsFullyTrusted)
			{
				return;
			}
			Tools.WinCoreTools.GetServices(out UiService, out WinFormsService, out RichTextService, out GdiChartRenderer, out OleRenderer, out CustomControlRenderer);
		}

		/// <summary>
		/// An optional default constructor
		/// </summary>
		///
		public SectionReport() : this(CreateSectionDocument())
		{
			// The private constructor has already built the document. Services come after it
			// because InitMetricsProvider reads Document.FontResolver and CompatibilityMode.
			InitServices();
			Document.NoPrinterUpdate = true;
			// Document print events are forwarded through PrintProgressEventHandler and
			// PrintAbortedEventHandler to whoever subscribed to the report's own events.
			Document.PrintProgress += PrintProgressEventHandler;
			Document.PrintAborted += PrintAbortedEventHandler;
			Document.NoPrinterUpdate = false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SectionDocument CreateSectionDocument()
		{
			// Tries the serializable subclass and falls back to a plain SectionDocument if that
			// throws. Because CreateSerializableSectionDocument is never inlined, any exception
			// from preparing or running it is raised at the call inside this try and caught here.
			try
			{
				return CreateSerializableSectionDocument();
			}
			catch (Exception)
			{
				return new SectionDocument();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static SectionDocument CreateSerializableSectionDocument()
		{
			return new SerializableSectionDocument();
		}

		/// <summary>
		/// Builds the collaborators in dependency order: the document, the page queue over
		/// Document.Pages, sections, the data and binding layers, page settings, resource defaults,
		/// and script references for the default language. License validation is recorded rather
		/// than thrown. The resource locator's base is the current working directory.
		/// </summary>
		private SectionReport(SectionDocument document)
		{
			if (document == null)
			{
				throw new ArgumentNullException(nameof(document));
			}
			this.m_document = document;
			// Whenever the document's font resolver changes, InitMetricsProvider runs again, so
			// text metrics follow FontResolver assignments.
			this.m_document.FontResolverChanged += InitMetricsProvider;
			this.delayedPages = new Internal.PageOutputQueue(this.Document.Pages);

			_styleSheet = new MivoVia.StyleSheet(true); // true because we need to deserialize default values

			this.m_sections = new SectionCollection(this);
			// Section changes mark the report dirty and re-hook the control-change handlers; see
			// OnSectionsChanged.
			this.m_sections.Changed += OnSectionsChanged;
			this.m_maxPages = 0;

			// The data layer's fetch callback is OnFetchData, which lets event handlers and the
			// script change the end-of-data flag.
			this.m_dataLayer = Internal.ReportDataLayer.CreateForReport(this);
			this.m_dataLayer.FetchData += OnFetchData;
			this.m_bindingLayer = new Internal.ReportBindingLayer(this);

			this.m_pageSettings = new PageSettings();
			this.m_printWidth = GetDefaultPrintWidth();
			this.m_scriptLang = Resources.DefaultSectionReportScriptLanguage;
			this.calculatedFields = new FieldCollection(this);
			this.masterReport = false;
			this._scriptReferences = ScriptReferences.Create(m_scriptLang);

			// A license failure is stored in _licenseError, so construction succeeds and Run
			// throws it later.
			ValidateLicense();
			string directory = System.IO.Directory.GetCurrentDirectory();
			// The default base location for resources is the process's current directory at
			// construction time.
			SetResourceLocatorUri(directory);
		}

		/// <summary>
		/// Points the resource locator at a directory: the locator is created if missing, or has
		/// its BaseUri replaced. createUri true demands an absolute URI, while false also accepts a
		/// relative one, which callers pass for non-rooted paths. If parsing fails, an existing
		/// locator is left untouched and a missing one is created with no base. A null or empty
		/// directory changes nothing.
		/// </summary>
		private void SetResourceLocatorUri(string directory, bool createUri = true)
		{
			if (!string.IsNullOrEmpty(directory))
			{
				// Makes the path end in the platform separator. On Windows, "C:/reports/" first
				// loses its trailing '/' and then gains '\', and "C:\reports" simply gains '\'.
				if (directory[directory.Length - 1] != Path.DirectorySeparatorChar)
				{
					directory = directory.TrimEnd(Path.AltDirectorySeparatorChar); //workaround for rooted path ending with AltDirectorySeparatorChar - crashes Uri functions.
					directory += Path.DirectorySeparatorChar;
				}

				Uri uri;
				if (Uri.TryCreate(directory, createUri ? UriKind.Absolute : UriKind.RelativeOrAbsolute, out uri))
				{
					if (ResourceLocator == null)
					{
						ResourceLocator = new DefaultResourceLocator(uri);
					}
					else
					{
						ResourceLocator.BaseUri = uri;
					}
				}
				else
				{
					if (ResourceLocator == null)
					{
						ResourceLocator = new DefaultResourceLocator();
					}
				}
			}
		}

		/// <summary>
		/// Chooses a printer service: the platform one on Windows with full trust, or the built-in
		/// default when that is unavailable or returns null. If the document already holds a
		/// Windows printer, a service that supports it is initialized with that printer. The method
		/// always finishes by rebuilding the metrics provider; the CompatibilityMode setter and
		/// layout loading call it again when the mode changes.
		/// </summary>
		private void InitServices()
		{
			IPrinterService printerService;
			if (!Internal.ReportHelpers.IsWindows || !AppDomain.CurrentDomain.IsFullyTrusted)
			{
				printerService = DefaultPrinterService.Instance;
			}
			else
			{
				printerService = Tools.WinCoreTools.GetPrinterService() ?? DefaultPrinterService.Instance;
			}
			PrinterService = printerService;
			if (Document.Printer.WinPrinter != null)
			{
				(PrinterService as IWinPrinterService)?.Init(Document.Printer.WinPrinter);
			}
			InitMetricsProvider();
		}

		/// <summary>
		/// Uses the platform metrics factory only on Windows in GDI compatibility mode; otherwise a
		/// DefaultDrawingFactory reads Document.FontResolver at creation time. If creating the
		/// provider throws, a text metrics provider is built directly over the font resolver or the
		/// global fonts. The old provider is disposed only when a different instance replaced it,
		/// and each assignment raises MetricsProviderChanged.
		/// </summary>
		private void InitMetricsProvider()
		{
			Drawing.ITextMetricsProvider previous = MetricsProvider;
			IMetricsProvider factory = Internal.ReportHelpers.IsWindows && CompatibilityMode == CompatibilityModes.GDI
				? Tools.WinCoreTools.GetRTextMetricsFactory()
				: null;
			try
			{
				MetricsProvider = (factory ?? new DefaultDrawingFactory(() => Document.FontResolver)).CreateMetricsProvider();
			}
			catch
			{
				Drawing.Core.IFontsFactory fontsFactory;
				if (Document.FontResolver == null)
				{
					fontsFactory = GlobalFonts.Fonts;
				}
				else
				{
					fontsFactory = new Internal.FontResolverAdapter(Document.FontResolver);
				}
				MetricsProvider = new Drawing.Core.TextMetricsProvider(fontsFactory, new Drawing.Core.TextMetricsProvider.TextSettings { LineBreaking = GrapeCity.ActiveReports.Configuration.SettingsExtensions.LineBreaking });
			}
			if (!ReferenceEquals(MetricsProvider, previous))
			{
				(previous as IDisposable)?.Dispose();
			}
		}

		#endregion // Constructors

		#region Properties

		/// <summary>
		/// Gets or sets service to process reportitems like Chart and Map
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ResourceLocator ResourceLocator { get; set; }

		/// <summary>
		/// Gets ScriptReferences
		/// </summary>
		[Browsable(false)]
		public ScriptReferences ScriptReferences
		{
			get { return _scriptReferences; }
		}

		/// <summary>
		/// Gets or sets the path to the binaries used by the report
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string BinPath { get; set; }

		/// <summary>
		/// Gets or sets a flag indicating whether the report is being serialized
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsSerializing
		{
			// Set true by LoadXmlLayout for the duration of its work and set back to false at its
			// end.
			get { return isSerializing; }
			set
			{
				if (isSerializing != value)
				{
					isSerializing = value;
				}
			}
		}

		/// <summary>
		/// Gets a flag indicating whether the report has been disposed
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsDisposed
		{
			get { return _disposed; }
		}

		/// <summary>
		/// Created on first access and kept for the report's lifetime.
		/// </summary>
		internal Internal.GraphicsCache GcGraphicsCache
		{
			get
			{
				if (_gcGraphicsCache == null)
				{
					_gcGraphicsCache = new Internal.DefaultGraphicsCache();
				}
				return _gcGraphicsCache;
			}
		}

		/// <summary>
		/// Created on first access. SetDataSource resets it when the data source is assigned.
		/// </summary>
		internal Internal.IFieldsCache FieldsCache
		{
			get
			{
				if (_fieldsCache == null)
				{
					_fieldsCache = new Internal.ReportFieldsCache(this);
				}
				return _fieldsCache;
			}
		}

		protected internal Core.Document.DeviceInfo DeviceInfo { get; private set; } = Core.Document.DeviceInfo.Default;

		protected internal Core.Document.ITextLayoutService TextLayout
		{
			get { return Document.TextLayoutService; }
		}

		protected internal Core.Document.IImageConverterService ImageConverterService
		{
			get { return Document.ImageConverterService; }
		}

		internal IList<Internal.CrossSectionElement> CrossSectionControls
		{
			get { return _crossSectionControls; }
		}

		/// <summary>
		/// Returns zero once Dispose has dropped the queue.
		/// </summary>
		internal int DelayedPagesCount
		{
			get
			{
				if (delayedPages == null)
				{
					return 0;
				}
				return delayedPages.PageCount;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Converts inch value to centimeters
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_InchToCm")]
		public static float InchToCm( float value )
		{
			// Example: 2 inches gives 5.08 cm.
			return value * 2.54F;
		}

		/// <summary>
		/// Converts centimeter value to inches
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_CmToInch")]
		public static float CmToInch( float value )
		{
			// Example: 5.08 cm gives 2 inches.
			return value / 2.54F;
		}

		/// <summary>
		/// Performs default object cleanup.
		/// </summary>
		public void Dispose()
		{
			// Dispose of any unmanaged resources not wrapped in a safe handle.
			Dispose(true);

			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the resources used by the report.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// The managed teardown runs once. Control and section handlers are detached before the
			// section collection is disposed. Then the data and binding layers, page queue,
			// calculated fields, style sheet, page settings and tray components are released.
			// Disposed is raised after script state and parameters are dropped but before the
			// metrics provider goes. _disposed is set even when disposing is false.
			if (!_disposed)
			{
				if (disposing)
				{
					if (_license != null)
					{
						_license.Dispose();
						_license = null;
					}
					if (m_sections != null)
					{
						foreach (Section section in m_sections)
						{
							section.Controls.Changed -= OnControlsChanged;
						}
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
					// A subreport's processor is left alone here; only a top-level report disposes
					// its processor.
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
						// The parameter collection is unhooked and dropped, not disposed.
						m_parameters.Cleared -= OnParametersCleared;
						m_parameters = null;
					}
					// Subscribers run while MetricsProvider is still assigned; it is disposed and
					// nulled right after.
					Disposed?.Invoke(this, EventArgs.Empty);
					(MetricsProvider as IDisposable)?.Dispose();
					MetricsProvider = null;
				}
			}
			_disposed = true;
		}

		ISite IComponent.Site
		{
			get { return site; }
			set { site = value; }
		}

		/// <summary>
		/// The name of the report
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get { return this.GetName(); }
			set { this.SetName(value); }
		}

		/// <summary>
		/// When sited, the site's name wins and is copied into the field, so designer renames show
		/// up here.
		/// </summary>
		private string GetName()
		{
			if (site != null)
			{
				name = site.Name;
			}
			return name;
		}

		/// <summary>
		/// A sited report validates the new name as a language-independent identifier and pushes it
		/// to the site before storing it. An unsited report accepts any value, including null.
		/// </summary>
		private void SetName(string value)
		{
			if (site != null && name != value)
			{
				if (!Internal.IdentifierValidator.IsValidLanguageIndependentIdentifier(value))
				{
					throw new Exception(string.Format(Resources.SectionReportNameIsNotValidFormat, value));
				}
				site.Name = value;
			}
			if (name != value)
			{
				name = value;
			}
		}

		/// <summary>
		/// Returns false if any other component in the site's container already uses siteName
		/// (exact, case-sensitive match). An unsited or containerless report accepts every name.
		/// </summary>
		internal bool ValidateSiteName(IComponent component, string siteName)
		{
			if (site != null && site.Container != null)
			{
				foreach (IComponent other in site.Container.Components)
				{
					if (!ReferenceEquals(other, component) && other.Site != null && other.Site.Name == siteName)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Gets or sets the reference for the StyleSheet class
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_StyleSheet")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GrapeCity.ActiveReports.SectionReportModel.StyleSheet StyleSheet
		{
			// Creates the internal sheet, then the public wrapper around it, on demand. The
			// wrapper is cached, so LoadStyles replaces it through the private setter so that it
			// wraps the newly read sheet.
			get
			{
				if (_styleSheet == null)
				{
					_styleSheet = new MivoVia.StyleSheet(true);
				}

				if (styleSheet == null)
				{
					styleSheet = new GrapeCity.ActiveReports.SectionReportModel.StyleSheet(_styleSheet);
				}

				return styleSheet;
			}
			// Each assignment re-applies the wrapper's styles to every section's controls through
			// InvalidateStyles.
			private set
			{
				styleSheet = value;
				InvalidateStyles();
			}
		}

		/// <summary>
		/// Gets version of the component
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_Version")]
		public string Version
		{
			get { return "19.3.0.0"; }
		}

		#endregion

		#region Class properties & method

		/// <summary>
		/// Reference to IPrinterService instance.
		/// </summary>
		internal IPrinterService PrinterService { get; private set; }

		/// <summary>
		/// Reference to TextMetricsProviderBase instance.
		/// </summary>
		internal Drawing.ITextMetricsProvider MetricsProvider
		{
			get { return _metricsProvider; }
			// Raises MetricsProviderChanged on every assignment, including the null set during
			// Dispose.
			private set
			{
				_metricsProvider = value;
				this.MetricsProviderChanged?.Invoke();
			}
		}

		internal PrinterPageSettings PrinterPageSettings { get; set; }

		internal event System.Action MetricsProviderChanged;

		/// <summary>
		/// Gets the report printing width
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_PrintWidth")]
		[Category("Behavior")]
		[Internal.ResourceDefaultValue("DefaultSectionReportPrintWidth", typeof(float))]
		public float PrintWidth
		{
			get { return m_printWidth; }
			// Negative widths are clamped, so -1 stores 0. Every set marks the report dirty.
			set
			{
				m_printWidth = value;
				if (m_printWidth < 0)
				{
					m_printWidth = 0;
				}
				IsDirty = true;
			}
		}

		/// <summary>
		/// Gets the collection of sections stored in the report
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Internal.DescriptionResource("Desc_ActiveReport_Sections")]
		public SectionCollection Sections
		{
			get { return m_sections; }
		}

		/// <summary>
		/// Backing byte for LayoutAction; the setter stores a byte cast of the enum value, and the
		/// field starts at 7.
		/// </summary>
		internal byte m_layoutAction = 7;

		/// <summary>
		/// Gets and Sets the reference for the SectionDocument class
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_Document")]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public SectionDocument Document
		{
			get { return m_document; }
		}

		/// <summary>
		/// Compatibility mode for drawing layout
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_CompatibilityMode")]
		[Category("Behavior")]
		[DefaultValue(CompatibilityModes.GDI)]
		public CompatibilityModes CompatibilityMode
		{
			get
			{
				return Document.CompatibilityMode;
			}
			set
			{
				// The assignment goes to the document, and services are re-initialized on every
				// set, even when the value is unchanged, which rebuilds the metrics provider.
				Document.CompatibilityMode = value;
				InitServices();
			}
		}

		/// <summary>
		/// Gets and sets custom font provider
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFontResolver FontResolver
		{
			get
			{
				return Document.FontResolver;
			}
			set
			{
				Document.FontResolver = value;
			}
		}

		/// <summary>
		/// Gets sets the page limit (0=inf)
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_MaxPages")]
		[Category("Behavior")]
		[DefaultValue( 0 )]
		public long MaxPages
		{
			get
			{
				return m_maxPages;
			}
			// 0 means no limit. Otherwise ProcessPage ends the run once either the stored or the
			// queued page count reaches this value.
			set
			{
				IsDirty = true;
				if ( value < 0 ) {
					throw new ArgumentException( Resources.ARException1, Resources.ARException2 );
				}
				m_maxPages = value;
			}
		}

		/// <summary>
		/// Gets a collection of fields for unbound data source.
		/// </summary>
		/// <remarks>
		/// Fields are available for 'Microsoft .NET' data source only
		/// </remarks>
		[Internal.DescriptionResource("Desc_ActiveReport_Fields")]
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public FieldCollection Fields
		{
			get
			{
				// Each read may fire the credentials handlers (see TryGetCredentials) before the
				// data layer returns its fields, so repeated reads can prompt repeatedly.
				string userId, password;
				TryGetCredentials(DataSource, "Report", out userId, out password);
				return m_dataLayer.GetFields(userId, password);
			}
		}

		/// <summary>
		/// Gets a collection of calculated fields
		/// </summary>
		/// <remarks>
		/// Calculated fields are available for unbound data source only
		/// </remarks>
		[Internal.DescriptionResource("Desc_ActiveReport_CalculatedFields")]
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public FieldCollection CalculatedFields
		{
			get { return calculatedFields; }
		}

		/// <summary>
		/// Page settings to be used in report generation
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_PageSettings")]
		[Browsable(false)]
		[Category("Behavior")]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public PageSettings PageSettings
		{
			get { return m_pageSettings; }
			set { m_pageSettings = value; }
		}

		/// <summary>
		/// Global report script
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_Script")]
		[Browsable(false)]
		[Category("Data")]
		public string Script
		{
			get { return m_script; }
			// Clears any compiled engine and sets _scriptUpdated, which ProcessInit checks after
			// ReportStart and DataInitialize to rebuild the engine mid-run.
			set
			{
				m_script = value;
				m_scriptEngine?.Clear();
				IsDirty = true;
				_scriptUpdated = true;
			}
		}

		/// <summary>
		/// Enables embedded script debugging
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_EnableScriptDebugging")]
		[DefaultValue(false)]
		[Browsable(false)]
		public bool EnableScriptDebugging
		{
			get { return _enableScriptDebugging; }
			// Clearing the engine makes the next InitializeScriptEngine build a new one with the
			// new debug setting.
			set
			{
				_enableScriptDebugging = value;
				m_scriptEngine?.Clear();
			}
		}

		/// <summary>
		/// Runs the report
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_Run")]
		public void Run()
		{
			Run( false );
		}

		/// <summary>
		/// Returns a collection of all available data fields, including calculated, user and unbound fields
		/// </summary>
		public FieldCollection AllFields()
		{
			// With no calculated fields, Fields is returned as is. Otherwise the calculated fields
			// are appended, in order, to the result of Fields.Clone(), and that result is
			// returned.
			int calcFieldCount = calculatedFields.Count;
			if ( calcFieldCount == 0 ) {
				return Fields;
			}
			FieldCollection df = Fields.Clone();
			for ( int i = 0; i < calcFieldCount; i++ ) {
				df.Add( calculatedFields[i] );
			}
			return df;
		}

		/// <summary>
		/// Watermark which is currently using report
		/// </summary>
		/// <remarks>
		/// If the setter is called with a null value, the current watermark is removed
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GrapeCity.ActiveReports.Document.Drawing.Image Watermark
		{
			get
			{
				return m_watermark != null ? m_watermark.Image : null;
			}
			// Creates the Picture holder on first set, bound to this report. Setting null keeps
			// the holder with a null image, whereas ResetWatermark drops the holder entirely.
			set
			{
				IsDirty = true;
				if ( m_watermark == null ) {
					m_watermark = new Picture{m_theReport = this};
				}
				m_watermark.Image = value;
			}
		}

		/// <summary>
		/// Resets watermark to null.
		/// </summary>
		public virtual void ResetWatermark()
		{
			m_watermark = null;
			IsDirty = true;
		}

		/// <summary>
		/// Watermark image alignment
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_WatermarkAlignment")]
		[Category("Appearance")]
		[DefaultValue( typeof( PictureAlignment ), "Center" )]
		public PictureAlignment WatermarkAlignment
		{
			get { return m_watermarkAlignment; }
			set
			{
				m_watermarkAlignment = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Watermark image size mode
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_WatermarkSizeMode")]
		[Category("Appearance")]
		[DefaultValue( typeof( SizeModes ), "Clip" )]
		public SizeModes WatermarkSizeMode
		{
			get { return m_watermarkSizeMode; }
			set
			{
				m_watermarkSizeMode = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Specifies pages where to display watermark picture, blank specifies all pages
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_WatermarkPrintOnPages")]
		[Category("Appearance")]
		public string WatermarkPrintOnPages
		{
			get { return m_watermarkPrintOnPages; }
			set
			{
				m_watermarkPrintOnPages = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Returns a reference to the parent for subreport
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_ParentReport")]
		[Category("Data")]
		[Browsable(false)]
		public SectionReport ParentReport
		{
			get
			{
				// Null until a processor exists. For a subreport, the parent is whatever the
				// processor recorded, cast to SectionReport.
				if ( m_process == null ) {
					return null;
				}
				return m_process.m_parentReport as SectionReport;
			}
		}

		/// <summary>
		/// Gets or sets user-defined data
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_UserData")]
		[Category("Data")]
		[DefaultValue( null )]
		[TypeConverter( typeof( StringConverter ) )]
		public object UserData
		{
			get { return m_userData; }
			set { m_userData = value; }
		}

		/// <summary>
		/// Adds new object reference by specified name and prefix into ActiveReports component script declaration.
		/// </summary>
		/// <param name="objectName">Object name by which it will be accessible from any point in ActiveReports component script.</param>
		/// <param name="objectReference">Object reference to add into ActiveReports component script declaration</param>
		[Internal.DescriptionResource("Desc_ActiveReport_AddNamedItem")]
		public void AddNamedItem(string objectName, object objectReference)
		{
			// Items are stored for InitializeScriptEngine, which registers them after "rpt".
			// Dictionary.Add throws on a repeated name, so each name can be added once until
			// ResetScripts.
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
			_namesItems.Add(objectName, objectReference);
		}

		/// <summary>
		/// Removes all properties, code and references added to the report by call to AddNamedItem, AddCode or AddScriptReference methods
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_ResetScripts")]
		public void ResetScripts()
		{
			// Besides the AddNamedItem, AddCode and AddScriptReference data, this also rebuilds
			// script references for the current language and clears the external assemblies. The
			// Script property itself is kept.
			_namesItems = null;
			_scriptReferences = ScriptReferences.Create(m_scriptLang);
			m_scriptReferences = null;
			m_scriptEngine?.Clear();
			m_scriptGlobalCode = null;
			_externalAssemblyList.Clear();
		}

		/// <summary>
		/// Adds custom code to ActiveReports component object to reference in scripts.
		/// </summary>
		/// <param name="script">Code to append to the component code                </param>
		[Internal.DescriptionResource("Desc_ActiveReport_AddCode")]
		public void AddCode(string script)
		{
			// inject custom code into report code
			m_scriptGlobalCode += script + "\n\r";
		}

		/// <summary>
		/// Adds script reference to ActiveReports component to resolve type reference in scripts.
		/// </summary>
		/// <param name="scriptRef">Script reference to add into ActiveReports component script declaration</param>
		[Internal.DescriptionResource("Desc_ActiveReport_AddScriptReference")]
		public void AddScriptReference(string scriptRef)
		{
			// References accumulate in call order, duplicates included. InitializeScriptEngine
			// passes the list to the engine.
			if (m_scriptReferences == null)
			{
				m_scriptReferences = new List<string>();
			}
			m_scriptReferences.Add(scriptRef);
		}

		/// <summary>
		/// Scripting language used in all the script blocks
		/// </summary>
		[TypeConverter( typeof( GrapeCity.ActiveReports.Design.LanguageConverter ) )]
		[Internal.ResourceDefaultValue("DefaultSectionReportScriptLanguage", typeof(string))]
		[Internal.DescriptionResource("Desc_ActiveReport_ScriptLanguage")]
		[Category("Behavior")]
		public string ScriptLanguage
		{
			get { return m_scriptLang; }
			set { SetScriptLanguage( value ); }
		}

		/// <summary>
		/// Writes style sheet into xml file
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_SaveStyles")]
		public void SaveStyles( string fileName )
		{
			// Writes UTF-16 XML to the named file, and the writer is disposed when done.
			using ( XmlTextWriter w = new XmlTextWriter( fileName, System.Text.Encoding.Unicode ) )
			{
				SaveStyles( w );
			}
		}

		/// <summary>
		/// Writes style sheet into xml stream
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_SaveStyles")]
		public void SaveStyles( Stream outStream )
		{
			if ( outStream == null ) {
				throw new ReportException( Resources.Desc_ActiveReport_StreamIsNull );
			}
			XmlTextWriter w = new XmlTextWriter( new StreamWriter( outStream, System.Text.Encoding.Unicode ) );
			SaveStyles( w );
		}

		/// <summary>
		/// Loads style sheet from Xml file 
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_LoadStyles")]
		public void LoadStyles( string fileName )
		{
			using ( XmlTextReader r = new XmlTextReader( fileName ) )
			{
				LoadStyles( r );
			}
		}

		/// <summary>
		/// Loads style sheet from xml stream
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_LoadStyles")]
		public void LoadStyles( Stream inStream )
		{
			// The reader honours a byte-order mark, otherwise assumes UTF-16, uses a
			// 4096-character buffer and leaves inStream open afterwards.
			using ( XmlTextReader r = new XmlTextReader( new StreamReader( inStream, System.Text.Encoding.Unicode, true,
				4096, true ) ) ) {
				LoadStyles( r );
			}
		}

		/// <summary>
		/// Saves report layout
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_SaveLayout")]
		public void SaveLayout( XmlWriter writer )
		{
			// Builds the attribute-based layout in a fresh XmlDocument. SaveXmlLayout also clears
			// IsDirty.
			if ( writer == null ) {
				throw new ReportException("Can't save report layout. Output writer is null");
			}
			XmlDocument doc = new XmlDocument();
			SaveXmlLayout( doc );
			doc.Save( writer );
		}

		/// <summary>
		/// Gets or sets the layout action applied while the report runs
		/// </summary>
		[Browsable( false )]
		[Internal.DescriptionResource("Desc_ActiveReport_LayoutAction")]
		public LayoutAction LayoutAction
		{
			get { return (LayoutAction)m_layoutAction; }
			set { m_layoutAction = (byte)value; }
		}

		/// <summary>
		/// Loads report layout
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_LoadLayout")]
		public void LoadLayout(Type type, string resourceName)
		{
			Stream s = null;
			// First tries the name as given when it contains a dot. If nothing is found, a name
			// starting with the type's namespace is retried without that prefix and its dot,
			// scoped to the type. Any other name is retried scoped to the type, then with its
			// first segment removed. Example: for type A.B.R and "A.B.Sales.rpx", the exact name
			// is tried first, then "Sales.rpx" beside the type.
			if (resourceName.Split('.').Length >= 2)
			{
				s = type.Module.Assembly.GetManifestResourceStream(resourceName);
			}

			if (s == null)
			{
				if (resourceName.StartsWith(type.Namespace))
				{
					s = type.Module.Assembly.GetManifestResourceStream(type, resourceName.Substring(type.Namespace.Length + 1));
				}
				else
				{
					s = type.Module.Assembly.GetManifestResourceStream(type, resourceName);
					if (s == null)
					{
						s = type.Module.Assembly.GetManifestResourceStream(type, resourceName.Substring(resourceName.IndexOf('.') + 1));
					}
				}
			}

			if (s == null)
			{
				throw new ReportException($"Can't load report layout - resource \"{resourceName}\" is not available (check if renamed, moved, or deleted).");
			}

			// The resource stream is disposed after loading.
			using (s)
			{
				LoadLayout(s);
			}
		}

		/// <summary>
		/// Loads report layout from xml reader
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_LoadLayout")]
		public void LoadLayout( XmlReader reader )
		{
			ArrayList errors;
			LoadLayout( reader, out errors );
		}

		/// <summary>
		/// Loads report layout from xml reader
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		[Internal.DescriptionResource("Desc_ActiveReport_LoadLayout")]
		public void LoadLayout( XmlReader reader, out ArrayList errors )
		{
			// Raises LayoutLoading, parses the document (recording its Version), and for a
			// file-scheme BaseURI points the resource locator at the file's folder. Versions below
			// 4 go through LoadXmlLayout plus Validate, and others through LoadLayout2.
			// LayoutLoaded fires last.
			if ( reader == null ) {
				throw new ReportException("Can't load report layout - IO reader is null.");
			}
			OnLayoutLoading(System.EventArgs.Empty);
			XmlDocument doc = LoadXmlDoc( reader );
			Uri uri;
			if(!string.IsNullOrEmpty(reader.BaseURI) && Uri.TryCreate(reader.BaseURI, UriKind.RelativeOrAbsolute, out uri) && uri.Scheme == "file")
			{
				string directory = new FileInfo(uri.LocalPath).Directory?.FullName;

				SetResourceLocatorUri(directory);
			}
			// Guarantees a locator even when the reader had no usable file base.
			if(this.ResourceLocator == null)
			{
				this.ResourceLocator = new DefaultResourceLocator();
			}
			// Example: Version="3.6", which SaveXmlLayout writes, takes the first branch; a
			// document without a Version attribute reads as 0 and takes it too.
			if ( _xmlPersistVersion < 4 ) {
				LoadXmlLayout( doc, NeedsNameCheck );
				errors = Validate();
			} else {
				errors = LoadLayout2( doc );
			}
			OnLayoutLoaded(System.EventArgs.Empty);
		}

		/// <summary>
		/// Gets or sets the data source record set name
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_DataMember")]
		[Category("Data")]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataMemberUIEditor, SOLDENIX.ActiveReports.Design.Win, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string DataMember
		{
			get { return this.GetDataMember(); }
			set { this.SetDataMember(value); }
		}

		/// <summary>
		/// Fired when DataSource property is changed
		/// </summary>
		[Browsable(false)]
		[Internal.DescriptionResource("Desc_ActiveReport_DataSourceChanged")]
		public event EventHandler DataSourceChanged;

		/// <summary>
		/// Gets or sets the data source for the report
		/// </summary>
		/// <example>
		/// The following examples shows how to set the data source for the report
		/// <code>
		///  rpt.DataSource =
		///@"Provider=SQLOLEDB.1;Data Source=HOMEPC\SQLEXPRESS;Initial Catalog=AdventureWorks;Integrated Security=SSPI;";
		/// </code>
		/// </example>
		[Internal.DescriptionResource("Desc_ChartControl_DataSource")]
		[Category("Data")]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceUIEditor, SOLDENIX.ActiveReports.Design.Win, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeConverterAttribute(typeof(Internal.DataSourceTypeConverter))]
		public object DataSource
		{
			get { return GetDataSource(); }
			set { SetDataSource( value ); }
		}

		/// <summary>
		/// Runs the report with optionally syncing the document and refreshing the viewer
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_Run")]
		public void Run( bool syncDocument )
		{
			// A stored license failure is thrown on every call, and a disposed report returns
			// without running.
			if (this._licenseError != null)
			{
				throw this._licenseError;
			}

			if (IsDisposed)
			{
				return;
			}
			RunImpl( syncDocument );
		}

		/// <summary>
		/// Restarts the report to renew the print process.
		/// </summary>
		/// <remarks>
		/// Breaks the binding to the data source
		/// </remarks>
		[Internal.DescriptionResource("Desc_ChartControl_Restart")]
		public void Restart()
		{
			Restart( true );
		}

		/// <summary>
		/// Stops the report run
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_Stop")]
		public void Stop()
		{
			// Marks the document as no longer in progress, returns to Idle and resets each
			// ReportInfo control. It does not clear pages, close data or set the cancel flag, as
			// Cancel and Restart do.
			if ( Document != null ) {
				Document.InProgress = false;
			}
			m_state = ReportState.Idle;
			ResetControlInfo();
		}

		/// <summary>
		/// Cancels the report
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_Cancel")]
		public void Cancel()
		{
			// Sets the cancel flag first so the run loops exit, then stops, clears the
			// ready-output flag and all pages, and raises OnCancel.
			m_bCancelFlag = true;
			Stop();
			m_bReportOutputReady = false;
			Document.Pages.Clear();
			if ( OnCancel != null ) {
				OnCancel();
			}
		}

		#endregion

		#region Public/Internal Instance Variables

		/// <summary>
		/// Returns the one-based current page number
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_PageNumber")]
		[Browsable( false )]
		public int PageNumber
		{
			// Example: while the first page is being laid out m_nCurPage is 0, so this returns 1.
			get { return m_nCurPage+1; }
		}

		/// <summary>
		/// Current state of the report run
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_State")]
		[Browsable( false )]
		public ReportState State
		{
			get { return m_state; }
		}

		/// <summary>
		/// Returns current page if a report is in run. Otherwise null.
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_CurrentPage")]
		[Browsable( false )]
		public Page CurrentPage
		{
			get { return m_currentPage; }
		}

		/// <summary>
		/// Occurs when the next data record should be retrieved
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_FetchData")]
		public event FetchEventHandler FetchData;

		/// <summary>
		/// Occurs when the report starts the generation process
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_ReportStart")]
		public event EventHandler ReportStart;

		/// <summary>
		/// Occurs when the report has been completed
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_ReportEnd")]
		public event EventHandler ReportEnd;

		/// <summary>
		/// Occurs before the page is created
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_PageStart")]
		public event EventHandler PageStart;

		/// <summary>
		/// Occurs after the page has been created
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_PageEnd")]
		public event EventHandler PageEnd;

		/// <summary>
		/// Occurs after the data source is assigned to the report
		/// </summary>
		/// <remarks>
		/// Event handler may be used to perform dynamic report settings that depends on the data source contents
		/// </remarks>
		[Internal.DescriptionResource("Desc_ActiveReport_DataInitialize")]
		public event EventHandler DataInitialize;

		/// <summary>
		/// Bubbled PrintProgress event from the report's SectionDocument instance
		/// </summary>
		/// <remarks>
		/// See GrapeCity.ActiveReports.Printing.SectionDocument.PrintProgress event for more info.
		/// </remarks>
		[Internal.DescriptionResource("Desc_ActiveReport_PrintProgress")]
		public event EventHandler PrintProgress
		{
			add
			{
				// Each subscription change asks the document to update its printer state.
				_printProgress += value;
				Document.UpdatePrinter();
			}
			remove
			{
				_printProgress -= value;
				Document.UpdatePrinter();
			}
		}

		/// <summary>
		/// Bubbled PrintAborted event from the report's SectionDocument instance
		/// </summary>
		/// <remarks>
		/// See GrapeCity.ActiveReports.Printing.SectionDocument.PrintAborted event for more info.
		/// </remarks>
		[Internal.DescriptionResource("Desc_ActiveReport_PrintAborted")]
		public event EventHandler PrintAborted
		{
			add
			{
				_printAborted += value;
				Document.UpdatePrinter();
			}
			remove
			{
				_printAborted -= value;
				Document.UpdatePrinter();
			}
		}

		/// <summary>
		/// Occurs when there is no data to be processed.
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_NoData")]
		public event EventHandler NoData;

		/// <summary>
		/// Occurs when the report has been changed
		/// </summary>
		/// <remarks>
		/// This event is intended for internal use only
		/// </remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Internal.DescriptionResource("Desc_ActiveReport_Changed")]
		public event EventHandler Changed;

		/// <summary>
		/// Gets or sets the flag indicating whether the report requires regeneration
		/// </summary>
		[Browsable( false )]
		[Internal.DescriptionResource("Desc_ActiveReport_IsDirty")]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public bool IsDirty
		{
			get { return _isDirty; }
			set
			{
				// Changed fires on every set, even when the value is unchanged or false.
				_isDirty = value;
				Changed?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Flag to show UI prompt for parameters
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		[Internal.DescriptionResource("Desc_ActiveReport_ShowParameterUI")]
		public bool ShowParameterUI
		{
			get { return m_bShowParamUI; }
			set
			{
				m_bShowParamUI = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Event raised after the parameter UI (via command or ReportViewerBase.ShowParameterUI) has closed.
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_ParameterUIClosed")]
		public event ParameterUIClosedHandler ParameterUIClosed;

		/// <summary>
		/// Raises the ParameterUIClosed event
		/// </summary>
		public void RaiseParameterUIClosed(bool cancelled)
		{
			ParameterUIClosed?.Invoke(this, cancelled);
		}

		/// <summary>
		/// Gets the collection containing parameters for unbound data source.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ParameterCollection Parameters
		{
			get { return GetParameters(); }
		}

		/// <summary>
		/// Add an assembly resource to the list of assemblies the script engine should search during code compilation
		/// </summary>
		/// <param name="assembly"></param>
		public void AddAssembly(Assembly assembly)
		{
			// Duplicates are kept. ResetScripts clears the list and Clone copies it.
			_externalAssemblyList.Add(assembly);
		}

		/// <summary>
		/// Gets or sets the name of culture for Report.
		/// </summary>
		[Internal.DescriptionResource("CulturePropertyDescription")]
		[Category("Data")]
		[DefaultValue(null)]
		[Localizable(true)]
		[TypeConverter(typeof(Internal.CultureTypeConverter))]
		public CultureInfo Culture
		{
			get { return _cultureInfo; }
			set
			{
				// Null is allowed and makes GetCurrentCulture fall back to a clone of the thread
				// culture. A neutral culture, one without a region, is rejected with
				// ArgumentException.
				if (value != _cultureInfo)
				{
					if (value != null)
					{
						if (value.IsNeutralCulture)
						{
							throw new ArgumentException(Resources.ERROR_INVALID_CULTURE);
						}
					}

					_cultureInfo = value;
				}
			}
		}

		/// <summary>
		/// Fired when the LayoutLoaded event occurs
		/// </summary>
		[Browsable( false )]
		[Internal.DescriptionResource("Desc_ActiveReport_LayoutLoaded")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler LayoutLoaded;

		/// <summary>
		/// Raises the LayoutLoaded event.
		/// </summary>
		protected virtual void OnLayoutLoaded(System.EventArgs args)
		{
			// Exceptions from LayoutLoaded handlers are swallowed. LayoutLoading handler
			// exceptions are not caught and abort the load before parsing.
			try
			{
				LayoutLoaded?.Invoke(this, args);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Fired when LayoutLoaded event occurs
		/// </summary>
		[Browsable( false )]
		[Internal.DescriptionResource("Desc_ActiveReport_LayoutLoading")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler LayoutLoading;

		/// <summary>
		/// Raises the LayoutLoading event.
		/// </summary>
		protected virtual void OnLayoutLoading(System.EventArgs args)
		{
			LayoutLoading?.Invoke(this, args);
		}

		#endregion

		#region Class public overridden methods

		private bool NeedsNameCheck
		{
			get
			{
				// The decimal built from 31 with scale 1 is 3.1, so layouts older than 3.1 get
				// their component names validated and corrected before being read.
				return _xmlPersistVersion < new decimal( 31, 0, 0, false, 1 );
			}
		}

		/// <summary>
		/// Loads version 4+ layouts. An unsited report gets fresh page settings, the serialization
		/// manager fills this report and returns its errors, and the script is normalized by
		/// ScriptFixer. Load-complete notifications then go to sections, parameters and calculated
		/// fields.
		/// </summary>
		private ArrayList LoadLayout2( XmlDocument doc )
		{
			if (site == null)
			{
				m_pageSettings = new PageSettings();
			}
			SerializationManager sm = new SerializationManager();
			ArrayList errors = sm.Deserialize( this, doc );
			// move embedded script from Tag property to the Script property
			Script = Internal.ScriptFixer.FixScript( Script );
			if ( Sections != null ) {
				Sections.FireChanged();
			}
			if ( m_parameters != null ) {
				// m_parameters is tested instead of Parameters because reading the property would
				// create the collection.
				Parameters.FireLoadComplete();
			}
			if ( CalculatedFields != null ) {
				CalculatedFields.FireLoadComplete();
			}
			return errors;
		}

		/// <summary>
		/// Rebuilds the cross-section elements. Every visible CrossSectionLine or CrossSectionBox
		/// is paired with the section at the mirrored position; a start anchor goes to the
		/// control's own section and an end anchor to the mirrored one. When any Detail has more
		/// than one column, group-header controls whose section or mirrored section uses column
		/// layout are skipped. excludeMoreToComeFromPageHeader skips page-header controls.
		/// </summary>
		internal void FillCrossSectionControlList(SectionCollection scs, bool excludeMoreToComeFromPageHeader)
		{
			CrossSectionControls.Clear();
			bool colMode = false;
			foreach ( Section section in scs)
			{
				Detail d = section as Detail;
				if ( d != null && d.ColumnCount > 1 ) {
					colMode = true;
					break;
				}
			}
			foreach ( Section section in scs )
			{
				if ( excludeMoreToComeFromPageHeader && section.Type == SectionType.PageHeader) continue;
				for ( int j = 0; j < section.Controls.Count; j++)
				{
					ARControl ctrl1 = section.Controls[j];
					if (!ctrl1.Visible) continue;
					CrossSectionControl ctrl = ctrl1 as CrossSectionControl;
					if ( ctrl == null )continue;
					// GetOppositeSection relies on headers and footers being arranged
					// symmetrically around the detail, an order VerifyReportIntegrity checks
					// before ProcessInit calls this.
					Section oppositeSection = GetOppositeSection(scs, section);
					if ( colMode && section is GroupHeader && ( section.m_bColumnLayout || oppositeSection.m_bColumnLayout ) ) continue;
					Internal.CrossSectionBoundary end = Internal.CrossSectionBoundary.From(section);
					Internal.CrossSectionBoundary start = Internal.CrossSectionBoundary.From(oppositeSection);
					Internal.CrossSectionElement cMarks;
					if ( ctrl1 is CrossSectionLine line) {
						cMarks = new Internal.CrossSectionLine2(end, start ,  line.LineWeight, line.LineStyle, line.LineColor);
					}
					else if ( ctrl1 is CrossSectionBox box )
					{
						// Box positions are verified before its width and corner radii are read
						// into the new element.
						box.VerifyPositions();
						var y = box.Width;
						var radius = box.Radius.Default.GetValueOrDefault() / 72 * 2;
						var topLeft = box.Radius.TopLeft/72*2;
						var c = box.Radius.TopRight/72*2;
						var d = box.Radius.BottomRight/72*2;
						var g = box.Radius.BottomLeft/72*2;
						cMarks = new Internal.CrossSectionBox2(end, start, y, radius, topLeft, c, d, g, box.LineWeight, box.LineStyle, box.LineColor, box.BackColor, box.CloseBorder);
					}
					else
					{
						continue;
					}
					CrossSectionControls.Add( cMarks );
					// Both anchors carry the element's Identity, tying them to the entry just
					// added to CrossSectionControls.
					var beginMarks = new Internal.CrossSectionAnchor(cMarks.Identity) {Location = ctrl.Start};
					var endMarks = new Internal.CrossSectionAnchor(cMarks.Identity) {Location = ctrl.End};
					section.AddVirtualControl(beginMarks);
					oppositeSection.AddVirtualControl(endMarks);
				}
			}
		}

		private static Section GetOppositeSection(SectionCollection scs, Section section)
		{
			// Mirrors the index. With 7 sections, index 1 maps to 5, index 0 maps to 6 and index 3
			// maps to itself.
			var index = scs.Count - scs.IndexOf(section) - 1;
			return scs[index];
		}

		/// <summary>
		/// Verifies uniqueness of the report component name
		/// </summary>
		internal void VerifyReportComponentName( IComponent component )
		{
			// Throws when the component's name matches, ignoring case, any section, control,
			// parameter key, calculated field or tray component other than the component itself.
			// Controls are compared by lowercasing both names; the others use invariant-culture
			// case-insensitive comparison.
			foreach ( Section currSec in Sections )
			{
				if ( String.Compare(GetComponentName(component), currSec.Name, StringComparison.InvariantCultureIgnoreCase) == 0
					&& !ReferenceEquals( component, currSec ) )
				{
					throw new System.Exception( string.Format( Resources.DuplicateComponentNameException, currSec.Name ) );
				}
				foreach ( ARControl ctl in currSec.Controls )
				{
					if ( GetComponentName(component).ToLower() == ctl.Name.ToLower() && !ReferenceEquals( component, ctl ) )
					{
						throw new System.Exception( string.Format( Resources.DuplicateComponentNameException, ctl.Name ) );
					}
				}
			}

			foreach ( Parameter parameter in Parameters )
			{
				if ( String.Compare( GetComponentName(component), parameter.Key, StringComparison.InvariantCultureIgnoreCase ) == 0
					&& !ReferenceEquals( component, parameter ) )
				{
					throw new System.Exception( string.Format( Resources.DuplicateComponentNameException, parameter.Key ) );
				}
			}

			foreach ( Field field in CalculatedFields )
			{
				if ( String.Compare( GetComponentName(component), field.Name, StringComparison.InvariantCultureIgnoreCase ) == 0
					&& !ReferenceEquals( component, field ) )
				{
					throw new System.Exception( string.Format( Resources.DuplicateComponentNameException, field.Name ) );
				}
			}

			foreach ( IComponent otherComponent in Components.Components )
			{
				if ( String.Compare( GetComponentName(component), otherComponent.Site.Name, StringComparison.InvariantCultureIgnoreCase ) == 0 
					&& !ReferenceEquals( component, otherComponent ) )
				{
					throw new System.Exception( string.Format( Resources.DuplicateComponentNameException, otherComponent.Site.Name ) );
				}
			}
		}

		private string GetComponentName( IComponent component )
		{
			// Picks the name by type: report, section, control, parameter (its Key) and field are
			// checked in that order, then the site name. The result is empty when none of them
			// apply.
			if (component is SectionReport)
				return (component as SectionReport).Name;
			if (component is Section)
				return (component as Section).Name;
			if (component is ARControl)
				return (component as ARControl).Name;
			if (component is Parameter)
				return (component as Parameter).Key;
			if (component is Field)
				return (component as Field).Name;
			if (component.Site != null)
				return component.Site.Name;
			return String.Empty;
		}

		[Obsolete("Server reports are no longer supported")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string ReportServerUri
		{
			get;
			set;
		}

		[TypeConverter( typeof( ExpandableObjectConverter ) ) ]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		MivoVia.StyleSheet IStyleSheetProvider.StyleSheet
		{
			get
			{
				return _styleSheet;
			}
		}

		public void InvalidateStyles()
		{
			// Does nothing until the public StyleSheet wrapper exists; after that, it pushes the
			// wrapper's Styles to every section's controls.
			if ( styleSheet != null )
			{
				foreach ( Section section in Sections )
				{
					section.Controls.SetStyleSheet( styleSheet.Styles );
				}
			}
		}

		#endregion

		#region Implementation

		#region Implementation Variables

		/// <summary>
		/// Holds DataSource, DataMember and the fields. It is created by the constructor and set to
		/// null in Dispose.
		/// </summary>
		internal Internal.ReportDataLayer m_dataLayer;
		internal Internal.ReportBindingLayer m_bindingLayer;

		#endregion

		#region Implementation Functions

		[EditorBrowsable( EditorBrowsableState.Never )]
		internal Internal.ReportDataLayer DataLayer()
		{
			return m_dataLayer;
		}

		/// <summary>
		/// Opens current data layer
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void OpenDataLayer()
		{
			OpenDataLayer( null, null );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		internal void OpenDataLayer( string userid, string password )
		{
			// A data set layer failure is rethrown as ReportDataException, naming the data member
			// and "Name[TypeName]", with ErrorCode InvalidData. Other exceptions pass through
			// unchanged.
			try {
				m_dataLayer.Open( userid, password );
			}
			catch ( Internal.ReportDataLayer.DataSetLayerException e )
			{
				throw new ReportDataException(string.Format(Resources.DataLayerException1, e.DataMember, Name + "[" + this.GetType().Name + "]"))
					{ErrorCode = ReportProcessingError.InvalidData};
			}
		}

		/// <summary>
		/// Closes current data layer
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void CloseDataLayer()
		{
			m_dataLayer.Close();
		}


		#endregion

		#region Implementation Functions

		/// <summary>
		/// Called when a section was added to a report
		/// </summary>
		[Browsable( false )]
		[Internal.DescriptionResource("Desc_ActiveReport_SectionAdded")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event SectionEventHandler SectionAdded;

		/// <summary>
		/// Occurs when a <see cref="Section" /> is removed from the <see cref="SectionReport" />.
		/// </summary>
		/// <remarks>
		/// This event is raised after the <see cref="Section" /> is removed.
		/// </remarks>
		[Browsable( false )]
		[Internal.DescriptionResource( "Desc_ActiveReport_SectionRemoved" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public event SectionEventHandler SectionRemoved;

		/// <summary>
		/// Occurs before a <see cref="Section" /> is removed from the <see cref="SectionReport" />.
		/// </summary>
		/// <remarks>
		/// This event is raised before the <see cref="Section" /> is removed.
		/// </remarks>
		[Browsable( false )]
		[Internal.DescriptionResource( "Desc_ActiveReport_SectionRemoving" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public event SectionEventHandler SectionRemoving;

		internal void OnSectionAdded(SectionEventArgs e)
		{
			if (SectionAdded != null)
			{
				SectionAdded(this, e);
			}
		}

		internal void OnSectionRemoved(SectionEventArgs e)
		{
			if (SectionRemoved != null)
			{
				SectionRemoved(this, e);
			}
		}

		internal void OnSectionRemoving(SectionEventArgs e)
		{
			if (SectionRemoving != null)
			{
				SectionRemoving(this, e);
			}
		}

		/// <summary>
		/// Returns a boolean indicating whether the report has a script
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HasScript
		{
			get
			{
				// Whitespace-only script and global code count as no script, so
				// InitializeScriptEngine builds no engine for them.
				return !string.IsNullOrWhiteSpace(m_script) ||
				!string.IsNullOrWhiteSpace(m_scriptGlobalCode);
			}
		}

		/// <summary>
		/// Gets the printer settings for the report in binary format
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] PrinterSettings
		{
			get { return Document.PrinterSettings; }
		}

		/// <summary>
		/// Runs the report and save the document
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RunAndSaveDocument(Stream stream)
		{
			if (_licenseError != null)
			{
				// A stored license failure is thrown only when the caller's assembly name and this
				// assembly's name differ in their last comma-separated part. The run then forces
				// script debugging on, restores the previous setting, and saves the document
				// compressed to stream.
				if (GetPublicKeyToken(Assembly.GetCallingAssembly()) != GetPublicKeyToken(Assembly.GetExecutingAssembly()))
				{
					throw _licenseError;
				}
			}
			var storeScriptDebug = EnableScriptDebugging;
			EnableScriptDebugging = true;
			RunImpl(true);
			EnableScriptDebugging = storeScriptDebug;
			Document.Save(stream, RdfFormat.ARNet, SaveOptions.Compressed);
		}

		private static string GetPublicKeyToken(Assembly assembly)
		{
			// Returns the last comma-separated part of the assembly's full name.
			string[] strings = assembly.FullName.Split(new char[] { ',' });

			if (strings == null || strings.Length == 0)
			{
				return string.Empty;
			}

			return strings[strings.Length - 1];
		}

		internal FieldCollection AllFieldsInternal()
		{
			// Same merge as AllFields, but the data layer is read with null credentials, so no
			// credentials events fire.
			int calcFieldCount = calculatedFields.Count;
			if ( calcFieldCount == 0 ) {
				return m_dataLayer.GetFields( null, null );
			}
			FieldCollection df = m_dataLayer.GetFields(null, null).Clone();
			for ( int i = 0; i < calcFieldCount; i++ ) {
				df.Add( calculatedFields[i] );
			}
			return df;
		}

		/// <summary>
		/// Gets Fields
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public FieldCollection GetFields(string userid = null, string password = null)
		{
			// Returns null after Dispose has dropped the data layer.
			return m_dataLayer == null ? null : m_dataLayer.GetFields(userid, password);
		}

		/// <summary>
		/// Tries to get the database credetials.
		/// </summary>
		internal bool TryGetCredentials(object dataSource, string reportName, out string userName, out string password)
		{
			// Only a DbDataSource can need credentials. NoCredentials, or WindowsOrBuiltIn when
			// none are needed, returns false with nulls. Otherwise LocateCredentials is preferred
			// over LocateDataSourceCredentials, and the result is true whenever either handler was
			// called, even if it left the values null.
			DbDataSource dbDataSource = dataSource as DbDataSource;
			if (dbDataSource == null)
			{
				userName = null;
				password = null;
				return false;
			}

			if (dbDataSource.CredentialsMode == GrapeCity.ActiveReports.Data.CredentialsMode.NoCredentials)
			{
				userName = null;
				password = null;
				return false;
			}

			if (dbDataSource.CredentialsMode == GrapeCity.ActiveReports.Data.CredentialsMode.WindowsOrBuiltIn)
			{
				if (!dbDataSource.NeedsToSetCredentials())
				{
					userName = null;
					password = null;
					return false;
				}
			}

			var located = false;
			userName = password = null;
			if (LocateCredentials != null)
			{
				var args = new Chart.Designer.LocateCredentialsEventArgs(dataSource, string.Empty, Resources.DefaultCredentialsPrompt, reportName);
				LocateCredentials(this, args);
				userName = args.UserName;
				password = args.Password;
				located = true;
			}
			else if (LocateDataSourceCredentials != null)
			{
				// The other handler fills a credentials object built from the provider name and
				// connection string, and the values are read back from that object.
				var credentials = new Internal.DataSourceCredentials(dbDataSource.ProviderName, dbDataSource.ConnectionString);
				var args = new Data.Internal.LocateCredentialsEventArgs(credentials, string.Empty, Resources.DefaultCredentialsPrompt, reportName);
				LocateDataSourceCredentials(this, args);
				userName = credentials.UserName;
				password = credentials.Password;
				located = true;
			}
			return located;
		}

		/// <summary>
		/// Forwards the log-in information request of a subreport to the credentials handlers of this report
		/// </summary>
		internal void OnSubreportLocateCredentials(object sender, Chart.Designer.LocateCredentialsEventArgs e)
		{
			// Forwards to this report's handlers. LocateCredentials keeps the subreport as sender;
			// LocateDataSourceCredentials gets this report and runs only when the data source
			// exposes connection properties, with its values copied back into the subreport's
			// arguments.
			if (e == null || e.DataSource == null)
			{
				return;
			}

			if (LocateCredentials != null)
			{
				LocateCredentials(sender, e);
			}
			else if (LocateDataSourceCredentials != null)
			{
				var dbProperties = e.DataSource as IDbConnectionProperties;
				if (dbProperties != null)
				{
					var connection = new Internal.DataSourceCredentials(dbProperties.ProviderName, dbProperties.ConnectionString);
					var newArg = new Data.Internal.LocateCredentialsEventArgs(connection, e.ReportPath, e.PromptText, e.Name);
					LocateDataSourceCredentials(this, newArg);
					e.UserName = connection.UserName;
					e.Password = connection.Password;
				}
			}
		}

		/// <summary>
		/// Verifies if a specified named object exists in the report
		/// </summary>
		internal bool OnCheckNamedItem( string name )
		{
			// An XML data source answers by field lookup. Otherwise a name exists when it is a
			// data field, a calculated field or a parameter key.
			if ( ( DataSource is XMLDataSource ) ) {
				return ( (XMLDataSource)DataSource ).FieldExists( name );
			}

			// validate
			FieldCollection fields = AllFieldsInternal();
			if ( fields == null ) {
				return false;
			}

			if ( !fields.Contains( name ) ) {
				if ( Parameters[name] == null ) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets Named Values
		/// </summary>
		internal void OnGetNamedValue( string name, out object value )
		{
			// Lookup order: XML source field, JSON source field, data and calculated fields, then
			// parameters. Unbound fields and parameters fall back to DefaultValue when Value is
			// null, and DBNull becomes null. Example: an unbound field with Value null and
			// DefaultValue 5 yields 5.
			value = null;

			if ( ( DataSource is XMLDataSource ) ) {
				value = ( (XMLDataSource)DataSource ).Field( name, false );
				return;
			}

			var jsonDataSource = DataSource as JsonDataSource;
			if (jsonDataSource != null)
			{
				value = jsonDataSource.Field(name);
				return;
			}

			FieldCollection fields = AllFieldsInternal();
			// Returns early only when there are neither fields nor parameters; with parameters
			// alone, lookup continues to them.
			if ( fields == null && Parameters.Count == 0) {
				return;
			}

			Field fld = fields != null ? fields[name] : null;
			if ( fld != null ) {
				if ( fld.type == Field.Type.Unbound ) {
					value = fld.Value ?? fld.DefaultValue;
				}
				else {
					value = fld.Value;
				}
			}
			else {
				Parameter prm = Parameters[name];
				value = prm == null ? null : prm.Value;
				if ( value == null && prm != null ) {
					value = prm.DefaultValue;
				}
			}
			if ( value is DBNull )
			{
				value = null;
			}
		}

		/// <summary>
		/// Gets or sets the background image for the report (deserialization only)
		/// </summary>
		[DisplayName("Watermark")]
		[Internal.DescriptionResource("Desc_ActiveReport_Watermark")]
		[Category("Appearance")]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.PictureUIEditor, SOLDENIX.ActiveReports.Design.Win, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeConverter(typeof(Internal.ImageBase64Converter))]
		public string WatermarkBase64String
		{
			get
			{
				// Returns an empty string, not null, when there is no watermark.
				if (m_watermark != null)
				{
					return m_watermark.ImageBase64String;
				}
				return "";
			}
			set
			{
				// A non-empty value creates or refills the Picture and marks the report dirty.
				// Null or empty removes the watermark without touching IsDirty.
				if (value != null && value.Length > 0)
				{
					IsDirty = true;
					if (m_watermark == null)
					{
						m_watermark = new Picture { m_theReport = this };
					}
					m_watermark.ImageBase64String = value;
				}
				else
				{
					m_watermark = null;
				}
			}
		}

		/// <summary>
		/// Deprecated; has no effect.
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_AddControlLicense")]
		[Obsolete("This method has been deprecated.")]
		public void AddControlLicense( string className, string license )
		{
		}

		/// <summary>
		/// Gets and sets the custom error message when the expression is incorrect and can not be evaluated
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_ExpressionErrorMessage")]
		[Browsable(true)]
		[Obsolete("This method has been deprecated.")]
		[DefaultValue( null )]
		public string ExpressionErrorMessage
		{
			get { return expressionErrorMessage; }
			set
			{
				expressionErrorMessage = value;
				IsDirty = true;
			}
		}

		private void SetScriptLanguage( string language )
		{
			// "VBScript" is stored as "VB.NET". Any value other than "C#" or "VB.NET" throws
			// ReportScriptException when the report is unsited, and becomes "C#" when sited.
			// Script references are rebuilt for the final language whenever the value changed.
			if ( m_scriptLang == language ) {
				return;
			}
			string prevLang = language;
			if ( language == "VBScript" )
			{
				prevLang = "VB.NET";
			}
			m_scriptLang = prevLang;
			if ( m_scriptLang != "C#" && m_scriptLang != "VB.NET" ) {
				if ( site == null ) {
					throw new ReportScriptException( string.Format( Resources.ARException7, m_scriptLang ) ) { ErrorCode = ReportProcessingError.InvalidReport };
				}
				m_scriptLang = "C#";
			}
			_scriptReferences = ScriptReferences.Create(m_scriptLang);
		}

		/// <summary>
		/// Gets and sets the editing/design-time support mode
		/// </summary>
		/// <remarks>
		/// Not used anymore
		/// </remarks>
		[Obsolete("Not used anymore")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UseEvidence
		{
			get; set;
		}

		private XmlDocument GetXMLStyleSheet()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml( ACTIVEREPORTSSTYLES );
			WriteXMLStyleSheet( doc );
			return doc;
		}

		/// <summary>
		/// Writes style sheet to the output writer
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_SaveStyles")]
		internal void SaveStyles( XmlWriter writer )
		{
			if (writer == null)
			{
				throw new ReportException(Resources.Desc_ActiveReport_WriteIsNull);
			}
			XmlDocument doc = GetXMLStyleSheet();
			doc.Save(writer);
		}

		/// <summary>
		/// Reads style sheet from input reader
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_LoadStyles")]
		internal void LoadStyles( XmlReader reader )
		{
			// Only the root's first child is read as the style sheet, matching the
			// root-wrapping-StyleSheet shape that GetXMLStyleSheet writes. A root without children
			// throws.
			XmlDocument doc = new XmlDocument();
			doc.Load( reader );
			XmlElement root = doc.DocumentElement;

			if ( root.ChildNodes.Count < 1 ) {
				throw new System.Exception(Resources.Desc_ActiveReport_LoadStyleError);
			}
			XMLReadStyleSheet(root.ChildNodes[0]);
			// Built after reading because XMLReadStyleSheet may replace _styleSheet with a fresh
			// default instance.
			StyleSheet = new GrapeCity.ActiveReports.SectionReportModel.StyleSheet(_styleSheet);
		}

		/// <summary>
		/// Saves report layout to a file with specified name or to the specified stream
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_SaveLayout")]
		[Obsolete("This method has been deprecated. Please, use SaveLayout(XmlWriter) method instead")]
		public void SaveLayout( string fileName )
		{
			SaveLayout( fileName, RpxFormat.Arnet );
		}

		/// <summary>
		/// Save report layout to an external file with a given format
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_SaveLayout")]
		[Obsolete("This method has been deprecated.  RpxFormat.Arnet3 format has been deprecated.  Report will be saved to Arnet Format.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SaveLayout( string fileName, RpxFormat rpxFormat )
		{
			// Both enum values write the same attribute-based XML. After saving, the locator
			// points at the file's folder, and a relative URI is accepted when that folder path is
			// not rooted.
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ReportException("Can't save report layout. Output file name is not specified");
			}

			switch ( rpxFormat )
			{
				case RpxFormat.Arnet:
				case RpxFormat.Arnet3:
				{
					XmlDocument doc = new XmlDocument();
					SaveXmlLayout( doc );
					doc.Save( fileName );
					string directory = new FileInfo(fileName).DirectoryName;
					SetResourceLocatorUri(directory, Path.IsPathRooted(directory));
				}
					break;
				default:
					throw new InvalidEnumArgumentException( "rpxFormat" );
			}
		}

		/// <summary>
		/// Saves report layout to a file with specified name or to the specified stream
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_SaveLayout")]
		[Obsolete("This method has been deprecated. Please, use SaveLayout(XmlWriter) method instead")]
		public void SaveLayout( Stream stream )
		{
			SaveLayout( stream, RpxFormat.Arnet );
		}

		/// <summary>
		/// Save report layout to an external stream with a given format
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_SaveLayout")]
		[Obsolete("This method has been deprecated.  RpxFormat.Arnet3 has been deprecated.  Report will be saved to Arnet Format.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SaveLayout( Stream stream, RpxFormat rpxFormat )
		{
			if ( stream == null ) {
				throw new ReportException("Can't save report layout. Output file stream is null");
			}
			switch ( rpxFormat )
			{
				case RpxFormat.Arnet:
				case RpxFormat.Arnet3:
				{
					XmlDocument doc = new XmlDocument();
					SaveXmlLayout( doc );
					doc.Save( new XmlTextWriter( stream, Encoding.Unicode ) );
				}
					break;
				default:
					throw new InvalidEnumArgumentException( "rpxFormat" );
			}
		}

		/// <summary>
		/// Reads report layout from the external Xml/ARNET file
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_LoadLayout")]
		[Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead")]
		public void LoadLayout( string fileName )
		{
			ArrayList errors;
			LoadLayout( fileName, out errors );
		}

		/// <summary>
		/// Reads report layout from the external Xml/ARNET file
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_LoadLayout")]
		[Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead")]
		public void LoadLayout( string fileName, out ArrayList errors )
		{
			// LayoutLoading fires before the file is opened, and the locator is pointed at the
			// file's folder before parsing begins.
			OnLayoutLoading(System.EventArgs.Empty);

			string directory = Path.GetDirectoryName(fileName);

			// a relative directory cannot be used as an absolute base Uri
			SetResourceLocatorUri(directory, Path.IsPathRooted(directory));
			using ( XmlTextReader reader = new XmlTextReader( fileName ) ) {
				XmlDocument doc = LoadXmlDoc( reader );
				if ( _xmlPersistVersion < 4 ) {
					LoadXmlLayout( doc, NeedsNameCheck );
					errors = Validate();
				} else {
					errors = LoadLayout2( doc );
				}
				OnLayoutLoaded(System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Reads report layout from the stream with Xml/ARNET format
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_LoadLayout")]
		[Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead")]
		public void LoadLayout( Stream stream )
		{
			ArrayList errors;
			LoadLayout( stream, out errors );
		}

		/// <summary>
		/// Reads report layout from the stream with Xml/ARNET format
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_LoadLayout")]
		[Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead")]
		public void LoadLayout( Stream stream, out ArrayList errors )
		{
			if ( stream == null ) {
				throw new ReportException("Can't load report layout - IO stream is null.");
			}
			OnLayoutLoading(System.EventArgs.Empty);
			// The caller keeps ownership of the stream because the StreamReader is created with
			// leaveOpen true. Unlike the XmlReader overload, this one does not change the resource
			// locator.
			using ( XmlTextReader reader = new XmlTextReader( new StreamReader( stream, Encoding.Unicode, true,
				4096, true ) ) ) {
				XmlDocument doc = LoadXmlDoc( reader );
				if ( _xmlPersistVersion < 4 ) {
					LoadXmlLayout( doc, NeedsNameCheck );
					errors = Validate();
				} else {
					errors = LoadLayout2( doc );
				}

				OnLayoutLoaded(System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Loads the whole document and records its Version attribute, parsed with invariant
		/// formatting, or 0 when absent. For example, "3.6" gives 3.6 whatever the current culture.
		/// </summary>
		private XmlDocument LoadXmlDoc(XmlReader reader)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(reader);

			var root = doc.DocumentElement;
			var aList = root.Attributes;
			_xmlPersistVersion = 0;
			XmlNode n = aList.GetNamedItem("Version");
			if (n != null)
			{
				_xmlPersistVersion = decimal.Parse(n.Value, NumberFormatInfo.InvariantInfo);
			}
			return doc;
		}

		/// <summary>
		/// Writes root attributes, the optional ones only when they differ from their defaults
		/// (ShowParamUI only when false, CompatibilityMode only when not GDI). Child elements
		/// follow in a fixed order: style sheet, sections, component tray, data sources, calculated
		/// fields, script, page settings, watermark, parameters. Finally IsDirty is cleared.
		/// </summary>
		private void SaveXmlLayout(XmlDocument doc)
		{
			doc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><ActiveReportsLayout></ActiveReportsLayout>");
			Internal.ReportHelpers.WriteStringAttr(doc.DocumentElement, "Version", CurrentLayoutVersion.ToString(CultureInfo.InvariantCulture));
			// Stored multiplied by 1440 and divided back on load, so 6.5 is written as 9360.
			float printWidth = m_printWidth * 1440f;
			Internal.ReportHelpers.WriteSingleAttr(doc.DocumentElement, "PrintWidth", printWidth);
			if (!string.IsNullOrEmpty(expressionErrorMessage))
			{
				Internal.ReportHelpers.WriteStringAttr(doc.DocumentElement, "ExprError", expressionErrorMessage);
			}
			if (m_maxPages != 0)
			{
				Internal.ReportHelpers.WriteLongAttr(doc.DocumentElement, "MaxPages", m_maxPages);
			}
			Internal.ReportHelpers.WriteStringAttr(doc.DocumentElement, "DocumentName", m_document.Name);
			Internal.ReportHelpers.WriteStringAttr(doc.DocumentElement, "ScriptLang", m_scriptLang);
			if (!string.IsNullOrEmpty(ReportServerUri))
			{
				Internal.ReportHelpers.WriteStringAttr(doc.DocumentElement, "ReportServerUri", ReportServerUri);
			}
			if (m_userData != null)
			{
				Internal.ReportHelpers.WriteObjectAttr(doc.DocumentElement, "UserData", m_userData);
			}
			if (!m_bShowParamUI)
			{
				Internal.ReportHelpers.WriteBoolAttr(doc.DocumentElement, "ShowParamUI", m_bShowParamUI);
			}
			Internal.ReportHelpers.WriteBoolAttr(doc.DocumentElement, "MasterReport", masterReport);
			if (_cultureInfo != null)
			{
				Internal.ReportHelpers.WriteStringAttr(doc.DocumentElement, "culture", _cultureInfo.Name);
			}
			if (CompatibilityMode != CompatibilityModes.GDI)
			{
				Internal.ReportHelpers.WriteStringAttr(doc.DocumentElement, "CompatibilityMode", CompatibilityMode.ToString());
			}
			WriteXMLStyleSheet(doc);
			Sections.WriteXML(doc);
			WriteXMLComponentTray(doc);
			WriteXMLDataSource(doc);
			calculatedFields.WriteXML(doc);
			WriteXMLScript(doc, doc.DocumentElement, m_script);
			m_pageSettings.XMLWrite(doc);
			WriteXMLWatermark(doc);
			Parameters.WriteXml(doc);
			IsDirty = false;
		}

		/// <summary>
		/// Skipped when there is no data member and the source is none of the XML, CSV, JSON or
		/// database types. A connection-provider source writes its own content. A DataSet or
		/// DataView records only its site name, which XMLReadDataSources later resolves in a
		/// component container.
		/// </summary>
		private void WriteXMLDataSource(XmlDocument doc)
		{
			if (m_dataLayer.DataMember == null && !(DataSource is XMLDataSource) && !(DataSource is CsvDataSource)
				&& !(DataSource is JsonDataSource) && !(DataSource is DbDataSource))
			{
				return;
			}
			XmlElement element = doc.CreateElement("DataSources");
			doc.DocumentElement.AppendChild(element);
			if (m_dataLayer.DataMember != null)
			{
				element.SetAttribute("DataMember", m_dataLayer.DataMember);
			}
			if (DataSource is Internal.IConnectionProvider)
			{
				(DataSource as Internal.IConnectionProvider).XmlWrite(doc, element);
				return;
			}
			if (DataSource is DataSet || DataSource is DataView)
			{
				IComponent component = DataSource as IComponent;
				if (component != null && component.Site != null)
				{
					element.SetAttribute("Name", component.Site.Name);
				}
			}
		}

		/// <summary>
		/// Each rule becomes a Style element with Name and CSS Value. Parent is omitted when it is
		/// Normal; on load, a rule without Parent gets Normal unless its CSS names every base
		/// style.
		/// </summary>
		private void WriteXMLStyleSheet(XmlDocument doc)
		{
			int count = _styleSheet.Count;
			XmlElement sheetElement = doc.CreateElement("StyleSheet");
			doc.DocumentElement.AppendChild(sheetElement);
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
				if (rule.ParentStyleSheetRule != null && !ReferenceEquals(rule.ParentStyleSheetRule, normalRule))
				{
					attribute = doc.CreateAttribute("Parent");
					attribute.Value = rule.ParentStyleSheetRule.ClassName;
					styleElement.Attributes.Append(attribute);
				}
				sheetElement.AppendChild(styleElement);
			}
		}

		/// <summary>
		/// Null or empty script writes nothing. The text is round-tripped through UTF-8, so
		/// anything UTF-8 cannot encode, such as a lone surrogate, becomes a replacement character
		/// inside the CDATA section.
		/// </summary>
		private void WriteXMLScript(XmlDocument doc, XmlNode parent, string script)
		{
			if (string.IsNullOrEmpty(script))
			{
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(script);
			string text = new string(Encoding.UTF8.GetChars(bytes));
			XmlElement element = doc.CreateElement("Script");
			XmlCDataSection cdata = doc.CreateCDataSection(text);
			element.AppendChild(cdata);
			parent.AppendChild(element);
		}

		/// <summary>
		/// Writes only when an image exists: alignment and size mode as integers, the page list,
		/// and the picture's SaveWithMagic bytes hex-encoded into CDATA. XMLReadWatermark reverses
		/// each step.
		/// </summary>
		private void WriteXMLWatermark(XmlDocument doc)
		{
			if (m_watermark == null || m_watermark.Image == null)
			{
				return;
			}
			XmlElement element = doc.CreateElement("Watermark3");
			Internal.ReportHelpers.WriteI4Attr(element, "WatermarkAlignment", (int)m_watermarkAlignment);
			Internal.ReportHelpers.WriteI4Attr(element, "SizeMode", (int)m_watermarkSizeMode);
			Internal.ReportHelpers.WriteStringAttr(element, "WatermarkPrintOnPages", m_watermarkPrintOnPages);
			MemoryStream stream = new MemoryStream();
			m_watermark.SaveWithMagic(stream);
			stream.Seek(0, SeekOrigin.Begin);
			XmlCDataSection cdata = doc.CreateCDataSection(Internal.ReportHelpers.HexEncoder.Encode(stream, -1));
			element.AppendChild(cdata);
			doc.DocumentElement.AppendChild(element);
		}

		/// <summary>
		/// Missing attributes fall back to Center, Clip and a null page list. Empty data disposes
		/// and drops any existing watermark. Otherwise the hex text becomes a stream and is loaded
		/// only if it is non-empty, so a zero-length decode leaves an empty Picture holder.
		/// </summary>
		private void XMLReadWatermark(XmlNode node)
		{
			int value = 0;
			if (Internal.XmlAttributeReader.ReadInt32(node, "WatermarkAlignment", ref value))
			{
				m_watermarkAlignment = (PictureAlignment)value;
			}
			else
			{
				m_watermarkAlignment = PictureAlignment.Center;
			}
			if (Internal.XmlAttributeReader.ReadInt32(node, "SizeMode", ref value))
			{
				m_watermarkSizeMode = (SizeModes)value;
			}
			else
			{
				m_watermarkSizeMode = SizeModes.Clip;
			}
			m_watermarkPrintOnPages = null;
			Internal.XmlAttributeReader.ReadString(node, "WatermarkPrintOnPages", ref m_watermarkPrintOnPages);
			string data = Internal.ReportHelpers.ReadCDataUTF8(node);
			if (string.IsNullOrEmpty(data))
			{
				m_watermark?.Dispose();
				m_watermark = null;
				return;
			}
			Stream stream = Internal.ReportHelpers.HexEncoder.ConvertToStream(data, 0);
			if (m_watermark == null)
			{
				m_watermark = new Picture { m_theReport = this };
			}
			if (stream.Length > 0)
			{
				m_watermark.LoadWithMagic(stream);
			}
			stream.Close();
		}

		private float GetDefaultPrintWidth()
		{
			// Parses the resource default with invariant culture and clamps negatives to 0.
			float width = float.Parse(Resources.DefaultSectionReportPrintWidth, CultureInfo.InvariantCulture);
			if (width < 0)
			{
				width = 0;
			}
			return width;
		}

		/// <summary>
		/// Reads the attribute-based layout, with IsSerializing true throughout. Root attributes
		/// are first reset to defaults and then applied, through property descriptors where setters
		/// validate. Existing content is then cleared: style sheet, controls, page settings,
		/// watermark, data source, calculated fields, parameters and sections. Child elements are
		/// read by name, so unknown elements are ignored.
		/// </summary>
		private void LoadXmlLayout(XmlDocument doc, bool checkNames)
		{
			IsSerializing = true;
			if (checkNames)
			{
				Internal.ComponentNameFixer.ValidateAndCorrectComponentNames(doc);
			}
			XmlElement root = doc.DocumentElement;
			XmlAttributeCollection attributes = root.Attributes;
			_xmlPersistVersion = 0;
			XmlNode node = attributes.GetNamedItem("Version");
			if (node != null)
			{
				_xmlPersistVersion = decimal.Parse(node.Value, CultureInfo.InvariantCulture);
			}
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this);
			PropertyDescriptor property;

			node = attributes.GetNamedItem("PrintWidth");
			m_printWidth = GetDefaultPrintWidth();
			if (node != null)
			{
				// Example: PrintWidth="9360" sets 6.5.
				float width = float.Parse(node.Value, CultureInfo.InvariantCulture) / 1440f;
				property = properties["PrintWidth"];
				if (property != null)
				{
					property.SetValue(this, width);
				}
			}

			expressionErrorMessage = null;
			node = attributes.GetNamedItem("ExprError");
			if (node != null)
			{
				expressionErrorMessage = node.Value;
			}

			m_maxPages = 0;
			node = attributes.GetNamedItem("MaxPages");
			if (node != null)
			{
				// Parsed with the current culture, whereas PrintWidth uses the invariant culture.
				long maxPages = long.Parse(node.Value);
				property = properties["MaxPages"];
				if (property != null)
				{
					property.SetValue(this, maxPages);
				}
			}

			m_document.Name = Resources.DefaultSectionReportDocumentName;
			node = attributes.GetNamedItem("DocumentName");
			if (node != null)
			{
				m_document.Name = node.Value;
			}

			m_scriptLang = Resources.DefaultSectionReportScriptLanguage;
			node = attributes.GetNamedItem("ScriptLang");
			if (node != null)
			{
				property = properties["ScriptLanguage"];
				if (property != null)
				{
					property.SetValue(this, node.Value);
				}
			}

			node = attributes.GetNamedItem("ReportServerUri");
			if (node != null)
			{
				ReportServerUri = node.Value;
			}

			m_userData = null;
			node = attributes.GetNamedItem("UserData");
			if (node != null)
			{
				m_userData = node.Value;
			}

			m_bShowParamUI = true;
			node = attributes.GetNamedItem("ShowParamUI");
			if (node != null)
			{
				property = properties["ShowParameterUI"];
				if (property != null)
				{
					// The attribute's value is not read; its presence alone sets ShowParameterUI
					// to false, which matches SaveXmlLayout writing it only when false.
					property.SetValue(this, false);
				}
			}

			node = attributes.GetNamedItem("MasterReport");
			if (node != null)
			{
				property = properties["MasterReport"];
				if (property != null)
				{
					// Any value except "0" means true, and the MasterReport setter then decides
					// whether it sticks.
					property.SetValue(this, node.Value != "0");
				}
			}

			node = attributes.GetNamedItem("culture");
			property = properties["Culture"];
			if (property != null)
			{
				CultureInfo culture = null;
				if (node != null && !string.IsNullOrEmpty(node.Value))
				{
					culture = new CultureInfo(node.Value);
				}
				// Culture is always assigned, so a layout without the attribute resets it to null.
				property.SetValue(this, culture);
			}

			node = attributes.GetNamedItem("CompatibilityMode");
			// Off Windows the document's mode is left unchanged. On Windows a missing attribute
			// means GDI. Services are rebuilt only when the mode actually changes.
			if (node != null && Internal.ReportHelpers.IsWindows)
			{
				CompatibilityModes previousMode = Document.CompatibilityMode;
				Document.CompatibilityMode = (CompatibilityModes)Enum.Parse(typeof(CompatibilityModes), node.Value, true);
				if (previousMode != Document.CompatibilityMode)
				{
					InitServices();
				}
			}
			else if (Internal.ReportHelpers.IsWindows)
			{
				CompatibilityModes previousMode = Document.CompatibilityMode;
				Document.CompatibilityMode = CompatibilityModes.GDI;
				if (previousMode != Document.CompatibilityMode)
				{
					InitServices();
				}
			}

			_styleSheet.Clear();
			foreach (Section section in m_sections)
			{
				section.Controls.Clear();
			}
			string script = string.Empty;
			m_pageSettings = new PageSettings();
			m_watermarkAlignment = PictureAlignment.Center;
			m_watermarkSizeMode = SizeModes.Clip;
			m_watermarkPrintOnPages = null;
			if (m_watermark != null)
			{
				m_watermark.Dispose();
			}
			m_watermark = null;
			if (m_dataLayer != null)
			{
				m_dataLayer.DataMember = null;
			}
			// Assigning through the property goes via SetDataSource, which marks dirty, raises
			// DataSourceChanged and resets the fields cache.
			DataSource = null;
			if (m_dataLayer != null)
			{
				m_dataLayer.Close();
			}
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
			bool hasStyleSheet = false;
			m_sections.DestroyComponents();
			for (int i = 0; i < root.ChildNodes.Count; i++)
			{
				node = root.ChildNodes[i];
				if (node.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				switch (node.Name)
				{
					case "StyleSheet":
						XMLReadStyleSheet(node);
						hasStyleSheet = true;
						break;
					case "Sections":
						if (m_sections == null)
						{
							m_sections = new SectionCollection(this);
						}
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
						{
							m_parameters = CreateParameterCollection();
						}
						m_parameters.ReadXml(node);
						break;
					case "ReportComponentTray":
						XMLReadComponentTray(node);
						break;
				}
			}
			// Version 0 layouts use older handler names, which are renamed to the names the script
			// engine calls. Plain text replacement also changes any other occurrence of those
			// words in the script.
			if (_xmlPersistVersion == 0 && !string.IsNullOrEmpty(script))
			{
				script = script.Replace("OnReportStart", "ActiveReport_ReportStart");
				script = script.Replace("OnReportEnd", "ActiveReport_ReportEnd");
				script = script.Replace("OnPageStart", "ActiveReport_PageStart");
				script = script.Replace("OnPageEnd", "ActiveReport_PageEnd");
				script = script.Replace("OnDataInitialize", "ActiveReport_DataInitialize");
				script = script.Replace("OnFetchData", "ActiveReport_FetchData");
				script = script.Replace("OnNoData", "ActiveReport_NoData");
			}
			script = Internal.ScriptFixer.FixScript(script);
			// Set through the property so the compiled engine is cleared and IsDirty set.
			property = properties["Script"];
			if (property != null)
			{
				property.SetValue(this, script);
			}
			// A layout without a StyleSheet element gets a fresh default sheet.
			if (!hasStyleSheet)
			{
				_styleSheet = new MivoVia.StyleSheet(true);
			}
			IsSerializing = false;
		}

		private void XMLReadDataSources(XmlNode node)
		{
			// Resets the data member and source and closes the layer first. A Name attribute
			// resolves a component: from this report's Components when unsited, or from the
			// designer host's container when sited. An empty name leaves no source. Without Name,
			// the first child is handed to ProviderSerializer, and the layer is closed again after
			// assignment.
			if (node.Attributes.GetNamedItem("DataMember") != null)
			{
				m_dataLayer.DataMember = node.Attributes.GetNamedItem("DataMember").Value;
			}
			else
			{
				m_dataLayer.DataMember = null;
			}
			DataSource = null;
			m_dataLayer.Close();
			XmlNode nameNode = node.Attributes.GetNamedItem("Name");
			if (nameNode != null)
			{
				string dataSourceName = nameNode.Value;
				if (string.IsNullOrEmpty(dataSourceName))
				{
					return;
				}
				IComponent component = this;
				if (component.Site == null)
				{
					DataSource = Components.Components[dataSourceName];
					return;
				}
				IDesignerHost host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host == null)
				{
					return;
				}
				DataSource = host.Container.Components[dataSourceName];
				return;
			}
			if (node.ChildNodes.Count == 0)
			{
				return;
			}
			DataSource = ProviderSerializer.Deserialize(node.ChildNodes[0]);
			m_dataLayer.Close();
		}

		private string XMLReadScript(XmlNode node)
		{
			// Missing CDATA yields an empty string rather than null.
			string script = Internal.ReportHelpers.ReadCDataUTF8(node);
			if (script == null)
			{
				script = string.Empty;
			}
			return script;
		}

		private void XMLReadStyleSheet(XmlNode node)
		{
			// The first Style must be Normal; otherwise reading stops and the whole sheet is
			// replaced by defaults. An empty Normal value takes the default Normal CSS, and a
			// white background becomes transparent. Later rules take their named parent, or Normal
			// when they have no Parent and their CSS does not name every base style.
			_styleSheet.Clear();
			MivoVia.StyleSheetRule normalRule = null;
			MivoVia.StyleSheetRule rule = null;
			bool invalid = false;
			foreach (XmlNode styleNode in node.ChildNodes)
			{
				XmlAttribute attribute = styleNode.Attributes["Name"];
				string ruleName = null;
				if (attribute != null)
				{
					ruleName = attribute.Value;
				}
				string value = null;
				attribute = styleNode.Attributes["Value"];
				if (attribute != null)
				{
					value = attribute.Value;
				}
				if ("Normal".Equals(ruleName, StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrEmpty(value))
				{
					value = new MivoVia.StyleSheet(true).GetRuleByClassName("Normal").CSSText;
				}
				string parentName = null;
				attribute = styleNode.Attributes["Parent"];
				if (attribute != null)
				{
					parentName = attribute.Value;
				}
				if (ruleName != null)
				{
					rule = _styleSheet.Add(ruleName, value, parentName);
				}
				if (normalRule == null)
				{
					if (string.Compare("Normal", ruleName, true, CultureInfo.InvariantCulture) == 0)
					{
						normalRule = rule;
						// ToArgb() == -1 is opaque white (all four bytes 0xFF), so white given as
						// a number is caught as well as Color.White.
						if (normalRule.BackColor == System.Drawing.Color.White || normalRule.BackColor.ToArgb() == -1)
						{
							normalRule.BackColor = System.Drawing.Color.Transparent;
						}
					}
					else
					{
						invalid = true;
					}
				}
				else
				{
					// A missing or unknown parent name leaves the parent null.
					rule.ParentStyleSheetRule = _styleSheet.GetRuleByClassNameOrNull(parentName);
					if (!string.IsNullOrEmpty(value) && !IsFullyQualifiedStyle(value) && parentName == null)
					{
						rule.ParentStyleSheetRule = _styleSheet.GetRuleByClassName("Normal");
					}
				}
				if (invalid)
				{
					break;
				}
			}
			if (invalid)
			{
				_styleSheet = new MivoVia.StyleSheet(true);
			}
		}

		private bool IsFullyQualifiedStyle(string styleValue)
		{
			// True only when the CSS text contains each of the nine property names as a substring.
			// Matching is by substring, so "color" is also satisfied by "background-color".
			return baseStyles.All(style => styleValue.Contains(style));
		}

		private void XMLReadComponentTray(XmlNode node)
		{
			// The designer host is passed when the report is sited, and null otherwise; the
			// serialization manager does the reading.
			IComponent component = this;
			IDesignerHost host = null;
			if (component.Site != null)
			{
				host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			}
			SerializationManager manager = new SerializationManager(host);
			manager.ReadComponentTray(this, node);
		}

		private void WriteXMLComponentTray(XmlDocument doc)
		{
			// Only a sited report with a designer host writes a tray. Report-model components
			// (report, sections, controls, parameters, fields) only register their site names in
			// the manager's name table. Every other component is name-checked, which throws on a
			// clash, and then serialized. The tray element is appended even when it is empty.
			IComponent component = this;
			if (component.Site == null)
			{
				return;
			}
			IDesignerHost host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return;
			}
			XmlElement trayElement = doc.CreateElement("ReportComponentTray");
			SerializationManager manager = new SerializationManager(host);
			manager.NameTable = new Hashtable(host.Container.Components.Count);
			foreach (IComponent item in host.Container.Components)
			{
				if (item is SectionReport || item is Section || item is ARControl || item is Parameter || item is Field)
				{
					if (!manager.NameTable.ContainsKey(item) && item.Site != null)
					{
						manager.NameTable[item] = item.Site.Name;
					}
				}
				else
				{
					VerifyReportComponentName(item);
					XmlNode trayNode = manager.WriteComponentTray(doc, item);
					if (trayNode != null)
					{
						trayElement.AppendChild(trayNode);
					}
				}
			}
			doc.DocumentElement.AppendChild(trayElement);
		}
		#endregion

		#region Client Interface Functions

		/// <summary>
		/// Gets the data member object
		/// </summary>
		private string GetDataMember()
		{
			// Returns an empty string after Dispose; otherwise the layer's value, which may be
			// null.
			if ( m_dataLayer == null ) {
				return string.Empty;
			}
			return m_dataLayer.DataMember;
		}

		/// <summary>
		/// Sets the data member object
		/// </summary>
		private void SetDataMember( string value )
		{
			// Only a real change marks the report dirty and raises DataSourceChanged, with null
			// event arguments.
			if ( m_dataLayer.DataMember != value ) {
				m_dataLayer.DataMember = value;
				IsDirty = true;
				if (DataSourceChanged != null) DataSourceChanged.Invoke(this, null);
			}
		}

		/// <summary>
		/// Gets the data source object
		/// </summary>
		private object GetDataSource()
		{
			if ( m_dataLayer == null ) {
				return null;
			}
			return m_dataLayer.DataSource;
		}
		/// <summary>
		/// Sets the data source object
		/// </summary>
		private void SetDataSource( object value )
		{
			if ( !ReferenceEquals(m_dataLayer, value) ) {
				// Assigns the layer's source, marks dirty, raises DataSourceChanged and resets the
				// fields cache when one has been created.
				m_dataLayer.DataSource = value;
				IsDirty = true;
				if (DataSourceChanged != null) DataSourceChanged.Invoke(this, null);
				if (_fieldsCache != null)
				{
					_fieldsCache.Reset();
				}
			}
		}

		#endregion // Client Interface Functions

		#region Implementation Functions

		private void RunImpl( bool syncDocument )
		{
			// Stamps the run time and starts a new page queue, then returns early if output is
			// already marked ready. A sited report resets control state first. ProcessInit
			// prepares the run, ProcessPage repeats while the state is InProgress and cancel is
			// unset, and ProcessClose runs after the loop. With syncDocument, pending UI messages
			// are pumped before each page and at the end.
			runDateTime = DateTime.Now;
			delayedPages = new Internal.PageOutputQueue(Document.Pages);
			if ( m_bReportOutputReady == true ) {
				return;
			}

			// initialize control information
			if ( ((IComponent)this).Site != null ) {
				ResetControlInfo();
			}

			ProcessInit( false );
			// Each iteration produces at most one page. ProcessPage moves the state to Completed
			// at the end of the data, at MaxPages, on cancellation or when margins cannot be read.
			while ( m_state == ReportState.InProgress && !m_bCancelFlag )
			{
				if ( syncDocument )
				{
					WinFormsService?.DoEvents();
				}
				ProcessPage();
			}
			ProcessClose();

			if ( syncDocument )
			{
				WinFormsService?.DoEvents();
			}
		}

		internal void ResetControlInfo()
		{
			// Calls Reset on each control that implements ReportInfo, in every section.
			int nSections = Sections.Count;
			for ( int j = 0; j < nSections; ++j )
			{
				Section section = Sections[j];
				int nControls = section.Controls.Count;
				for ( int i = 0; i < nControls; ++i )
				{
					ReportInfo currControlInfo = section.Controls[i] as ReportInfo;
					if ( currControlInfo != null )
					{
						currControlInfo.Reset();
					}
				}
			}
		}

		internal void VerifyReportIntegrity()
		{
			// Expected order: optional ReportHeader, optional PageHeader, any number of
			// GroupHeaders, one Detail, one GroupFooter per GroupHeader, a PageFooter if there was
			// a PageHeader, a ReportFooter if there was a ReportHeader, and nothing after.
			// Example: RH, PH, GH, Detail, GF, PF, RF passes; RH, PH, Detail, PF fails for lack of
			// a ReportFooter. An empty collection fails too.
			int i = 0;
			bool hasReportHeader = false, hasPageHeader = false;
			int groupLevel = 0;
			int sectionCount = m_sections.Count;
			if ( sectionCount > 0 ) {
				if ( m_sections[i].Type == SectionType.ReportHeader ) {
					hasReportHeader = true; i++;
				}
			}
			if ( i < sectionCount && m_sections[i].Type == SectionType.PageHeader ) {
				hasPageHeader = true; i++;
			}
			while ( i < sectionCount && m_sections[i].Type == SectionType.GroupHeader ) {
				groupLevel++; i++;
			}
			bool valid = false;
			// The section after the headers must be Detail; the increment below steps past it.
			if ( !( sectionCount > 0 && m_sections[i].Type != SectionType.Detail ) ) {
				i++;
				valid = true;
				for ( int j = 0; j < groupLevel && valid; j++ ) {
					if ( i < sectionCount && m_sections[i].Type == SectionType.GroupFooter ) {
						i++;
					} else {
						valid = false;
					}
				}
				if ( valid && hasPageHeader ) {
					if ( i < sectionCount && m_sections[i].Type == SectionType.PageFooter ) {
						i++;
					} else {
						valid = false;
					}
				}
				if ( valid && hasReportHeader ) {
					if ( i < sectionCount && m_sections[i].Type == SectionType.ReportFooter ) {
						i++;
					} else {
						valid = false;
					}
				}
				valid = valid && i == sectionCount;
			}
			if ( !valid ) {
				throw new ReportException( Resources.ARException4 ) {ErrorCode = ReportProcessingError.InvalidReport};
			}
		}
		/// <summary>
		/// Restarts report to renew print process.
		/// </summary>
		public void Restart(bool applyPrinterSettings)
		{
			// Stops, clears the ready-output flag and the DataInitialize-fired flag so the next
			// run raises DataInitialize again, closes data and clears pages. Top-level reports
			// reapply printer settings, falling back to the default printer service if the
			// configured one throws. Parameters are flagged to prompt again.
			Stop();
			m_bReportOutputReady = false;
			if ( m_process != null ) {
				m_process.m_bDataInitializeFired = false;
			}
			if ( m_dataLayer != null ) {
				m_dataLayer.Close();
			}
			Document.Pages.Clear();

			if (!IsSubReport())
			{
				try
				{
					PrinterPageSettings = PrinterService.ApplyPrinterSettings(PageSettings);
				}
				catch
				{
					PrinterPageSettings = DefaultPrinterService.Instance.ApplyPrinterSettings(PageSettings);
				}
			}

			if ( Parameters != null ) {
				Parameters.NeedsPrompt = true;
			}
		}

		/// <summary>
		/// Metrics factory that reads the font resolver through the delegate each time a provider
		/// is created, and uses the global fonts when none is set.
		/// </summary>
		private sealed class DefaultDrawingFactory : IMetricsProvider
		{
			private readonly Func<IFontResolver> _fonts;

			public DefaultDrawingFactory(Func<IFontResolver> fonts)
			{
				_fonts = fonts;
			}

			public Drawing.ITextMetricsProvider CreateMetricsProvider()
			{
				var fonts = _fonts.Invoke();
				Drawing.Core.IFontsFactory fontsFactory;
				if (fonts == null)
				{
					fontsFactory = GlobalFonts.Fonts;
				}
				else
				{
					fontsFactory = new Internal.FontResolverAdapter(fonts);
				}
				return new Drawing.Core.TextMetricsProvider(fontsFactory, new Drawing.Core.TextMetricsProvider.TextSettings {LineBreaking = GrapeCity.ActiveReports.Configuration.SettingsExtensions.LineBreaking});
			}
		}

		internal bool IsSubReport()
		{
			return m_bIsSubReport;
		}

		internal Internal.ReportPageProcessor Process
		{
			get { return m_process; }
		}
		internal RectangleF PageRect
		{
			get { return m_pageRect; }
		}
		internal RectangleF MarginRect
		{
			get { return m_margRect; }
		}
		internal SizeF CanvasSize
		{
			get { return m_canvasSize; }
		}
		internal int GetRunningPageNo() { return m_nCurPage; }
		
		private void ProcessInit( bool delayedInit )
		{
			// Prepares a run. With delayedInit it only creates or resets the processor, marks it
			// for deferred initialization and returns; the full path follows below.
			Document.InProgress = true;
			string userid, password;
			for ( int i = 0; i < Sections.Count; ++i ) {
				Section section = Sections[i];
				if ( section.Type == SectionType.Detail ) {
					m_detailSection = section;
					break;
				}
			}

			m_state = ReportState.InProgress;
			if ( m_process == null ) {
				m_process = new Internal.ReportPageProcessor(this);
			} else {
				m_process.ClearDrawingLog();
			}

			// Each page the queue outputs is passed to the layout's cross-section renderer. The
			// handler is attached to the queue that RunImpl just created.
			delayedPages.PageAdded += m_process.m_pageLayout.RenderCrossSectionControls;

			if ( delayedInit == true ) {
				m_process.m_bDelayedInit = true;
				return;
			}
			m_process.InitStep1();

			m_bCancelFlag = false;
			// ReportStart handlers run before the script engine is built, so they can still change
			// Script or add code and references.
			RaiseReportStart();

			InitializeScriptEngine();
			_scriptUpdated = false;
			RaiseReportStartScript();
			if (_scriptUpdated) InitializeScriptEngine(); //if script property has been updated because of code in ReportStart Reset the engine

			if ( !IsSubReport() ) {
				try {
					PrinterPageSettings = PrinterService.ApplyPrinterSettings(PageSettings);
				} catch {
					PrinterPageSettings = DefaultPrinterService.Instance.ApplyPrinterSettings(PageSettings);
				}
			}

			// Checked after ReportStart, so handlers may alter sections before the order is
			// verified.
			VerifyReportIntegrity();
			FillCrossSectionControlList(Sections, false);
			LockShape( true );

			if ( !m_bCancelFlag ) {
				// DataInitialize fires once per processor. Restart, and RaiseReportEnd2 for
				// subreports, clear the flag to allow it again.
				if ( !m_process.m_bDataInitializeFired ) {
					m_process.m_bDataInitializeFired = true;
					_scriptUpdated = false;
					RaiseDataInitialize();
					if (_scriptUpdated) InitializeScriptEngine(); //if script property has been updated because of code in DataInitialize Reset the engine
				}
				if ( !m_bCancelFlag ) {
					try {
						// An unnamed report is announced to the credentials handlers as "Report".
						TryGetCredentials(DataSource, String.IsNullOrEmpty(Name) ? "Report" : Name, out userid, out password);
						m_dataLayer.Open(userid, password);
						InitializeSectionScripts();

						// Parameters are prompted only when flagged, and the flag is cleared
						// afterwards, so a second run without Restart does not prompt again.
						if ( Parameters.NeedsPrompt ) {
							ParamQuery.Build( this, string.Empty , false);
						}
						Parameters.NeedsPrompt = false;
					}
					catch
					{
						// Any failure while opening data, preparing section scripts or prompting
						// closes data, unlocks shapes and completes the state before the exception
						// is rethrown.
						m_dataLayer.Close();
						ProcessFailure();
						throw;
					}

					CalcBoundaries();
					// A negative printable height, meaning the top and bottom margins exceed the
					// paper height, aborts a top-level report with InvalidReport.
					if ( !m_bIsSubReport && ( m_pageRect.Bottom - m_pageRect.Top < 0 ) ) {
						ProcessFailure();
						throw new ReportException( Resources.ARException5 ) {ErrorCode = ReportProcessingError.InvalidReport};
					}

					((Internal.IExecReport)m_process).SE_Initialize(null, userid, password, m_pageRect.X, m_pageRect.Y,
						Math.Max(m_pageRect.Right, m_pageRect.Left + m_process.BaseWidth), m_pageRect.Bottom);

					// Page counters start at zero for the page loop.
					m_nCurPage = 0;
					m_nProcessedPageCount = 0;
					return;
				}
			}
			// Reached only when cancel was set during ReportStart or DataInitialize. Data is
			// closed, shapes are unlocked and the state becomes Completed, so RunImpl's loop never
			// runs.
			Document.InProgress = false;
			m_dataLayer.Close();
			LockShape( false );

			Abort();
		}

		private void ProcessFailure()
		{
			// Undoes ProcessInit on the error path and leaves the state Completed.
			m_dataLayer.Close();
			LockShape( false );
			Abort();
			Document.InProgress = false;
		}

		internal Internal.IExecReport GetIExecReport()
		{
			// Lazily creates a processor for a parent report to drive. It takes this report's
			// sections and is marked for delayed init, and the report becomes a subreport; nothing
			// in this class clears that flag.
			if ( m_process == null ) {
				m_process = new Internal.ReportPageProcessor(this);
				m_process.m_sections = Sections;
				m_process.m_bDelayedInit = true;
				m_bIsSubReport = true;
				delayedPages.PageAdded += m_process.m_pageLayout.RenderCrossSectionControls;
			}
			return m_process;
		}

		private void Abort()
		{
			m_state = ReportState.Completed;
		}

		internal Margins GetCurrentPageMargins()
		{
			// Copies the margins and adds the gutter. Without mirroring it goes on the left of
			// every page; with mirroring, on the left for even m_nCurPage and on the right for
			// odd. Example: gutter 0.5 with mirroring on the second page (m_nCurPage 1) adds 0.5
			// to Right.
			Margins mar = new Margins( PageSettings.Margins.Left, PageSettings.Margins.Top, PageSettings.Margins.Right,
				PageSettings.Margins.Bottom );
			float gutter = m_pageSettings.Gutter;
			if ( gutter != 0 ) {
				if ( !m_pageSettings.MirrorMargins || ( ( m_nCurPage & 1 ) == 0 ) ) {
					mar.Left += gutter;
				} else {
					mar.Right += gutter;
				}
			}
			return mar;
		}

		/// <summary>
		/// Page limit; 0 means unlimited.
		/// </summary>
		internal long m_maxPages;
		private void ProcessPage()
		{
			// Produces one page. It creates the page (null ends the run), sets orientation and
			// size, applies the current margins, draws the watermark if due, and has the processor
			// render into the margin-reduced area.
			Layout.ExecStatus result = Layout.ExecStatus.Init;

			if ( m_process == null ) {
				return;
			}

			Page currPage = Document.CreatePage();
			m_currentPage = currPage;
			if ( currPage == null ) {
				m_state = ReportState.Completed;
				return;
			}

			int isLandscape;
			try {
				// If reading the orientation throws, -1 skips both branches below and the page
				// keeps its default orientation.
				isLandscape = PrinterPageSettings.IsLandscape ? 1 : 0;
			} catch ( Exception ) {
				isLandscape = -1;
			}

			if ( isLandscape == 1 ) {
				currPage.Orientation = PageOrientation.Landscape;
			} else if ( isLandscape == 0 ) {
				currPage.Orientation = PageOrientation.Portrait;
			}
			currPage.Width=m_canvasSize.Width;
			currPage.Height=m_canvasSize.Height;
			if ( !m_bCancelFlag ) {
				Margins mar = null;
				try {
					mar = GetCurrentPageMargins();
					currPage.Margins.Left=mar.Left;
					currPage.Margins.Top=mar.Top;
					currPage.Margins.Right=mar.Right;
					currPage.Margins.Bottom=mar.Bottom;
				} catch ( Exception ) {
					mar = null;
				}
				if ( mar != null ) {
					// Watermark eligibility uses the larger of the stored and queued page counts
					// as the zero-based page index; CanRenderWatermark adds one.
					if ( CanRenderWatermark(Math.Max(Document.Pages.Count, delayedPages.PageCount) )  && ( m_watermark != null ) ) {
						// The watermark area is the canvas minus the left+right and top+bottom
						// margins.
						float width = m_canvasSize.Width - ( m_margRect.Left + m_margRect.Right );
						float height = m_canvasSize.Height - ( m_margRect.Bottom + m_margRect.Top );
						m_watermark.Size=new SizeF( width, height );
						m_watermark.PictureAlignment = m_watermarkAlignment;
						m_watermark.SizeMode = m_watermarkSizeMode;
						DrawCanvas wmarkCanvas = new DrawCanvas( DeviceInfo, TextLayout, ImageConverterService, currPage );
						( (Internal.IRenderable)m_watermark ).Render( wmarkCanvas, new PointF( m_margRect.Left, m_margRect.Top ), 0, height );
					}

					RectangleF range=m_pageOrigRect;
					try {
						mar = GetCurrentPageMargins();
						range.X+=mar.Left;
						range.Y+=mar.Top;
						range.Width-=mar.Left+mar.Right;
						range.Height-=mar.Top+mar.Bottom;
					} catch ( Exception ) {
						mar = null;
					}
					if ( mar != null ) {
						((Internal.IExecReport)m_process).RenderPage( currPage, range.Left, range.Top, Math.Max( range.Right, range.Left + m_process.BaseWidth ), range.Bottom,
							Layout.ExecMode.IsStartOfPage, ref result );
						// When unlicensed, the notice is placed only on the first page or on a
						// page where the processor produced output.
						if ( m_nCurPage == 0 || m_process.m_bAnyOutputAtAll ) {
							if ( !IsLicensed ) {
								currPage.PutCopyright( false );
							}
						}

						// report is canceled in event handlers
						if ( m_process == null ) {
							return;
						}

						if ( result != Layout.ExecStatus.Cancelled ) {
							// A page is kept only if it is the first one or the processor emitted
							// output; later empty pages are not passed to the queue.
							if ( m_nCurPage == 0 || m_process.m_bAnyOutputAtAll ) {
								delayedPages.OutputPage( currPage );
								ApplyUnboundTOCEntries();
								m_nCurPage++;
								// The processed count advances only while it trails m_nCurPage by
								// one, so it keeps pace without overtaking.
								if ( m_nProcessedPageCount == m_nCurPage - 1 ) {
									m_nProcessedPageCount++;
								}
							}

							// The run ends when the processor completes or a non-zero MaxPages is
							// reached by stored or queued pages. Example: MaxPages 10 with 10
							// queued pages finishes even if data remains, and group page counts
							// are fixed up first. Grand totals are then fixed, the queue flushed
							// and ReportEnd raised.
							if ( result == Layout.ExecStatus.Completed || ( m_maxPages != 0 && ( Document.Pages.Count >= m_maxPages || DelayedPagesCount >= m_maxPages ) ) ) {
								if ( result != Layout.ExecStatus.Completed ) {
									m_process.FixupGroupPageCounts( 0x70000000u, -1, false );
								}
								m_process.FixUpGrandTotals();
								delayedPages.Flush();
								m_state = ReportState.Completed;
								Document.InProgress = false;
								// Steps back after the final increment. Example: after three
								// output pages m_nCurPage is 3 and becomes 2, so PageNumber reads
								// 3.
								m_nCurPage--;
								RaiseReportEnd();
							}
							return;
						}
					}
				}
			}
			// Reached on cancellation, a Cancelled result or unreadable margins: data is closed,
			// shapes are unlocked and the state is completed.
			Document.InProgress = false;
			m_dataLayer.Close();
			LockShape( false );

			Abort();
		}

		internal void SetTOCActiveSection( Section section )
		{
		}
		internal void SetTOCInfo( int lastPageNumber )
		{
		}

		internal void SetCurrentPage( Page page )
		{
			m_page = page;
		}

		private void ProcessClose()
		{
			// Unlocks shapes, closes data and clears the cached Detail reference, leaving the
			// state as the loop set it.
			LockShape( false );
			m_dataLayer.Close();
			m_detailSection = null;

			Document.InProgress = false;
		}

		internal void CalcBoundaries()
		{
			// Derives page geometry from printer settings, swapping width and height for landscape
			// and using 8.5 by 11 if reading them throws. m_margRect is built so its Left, Top,
			// Right and Bottom read back the four margins. Example: portrait 8.5 by 11 with 1-inch
			// margins and PrintWidth 7 gives a page rect of (1, 1, 6.5, 9) and a canvas width of
			// 9, since 7+1+1 exceeds 8.5.
			float paperWidth, paperHeight;

			try
			{
				if (PrinterPageSettings.IsLandscape)
				{
					paperWidth = PrinterPageSettings.PaperHeight;
					paperHeight = PrinterPageSettings.PaperWidth;
				}
				else
				{
					paperWidth = PrinterPageSettings.PaperWidth;
					paperHeight = PrinterPageSettings.PaperHeight;
				}
			}
			catch (Exception)
			{
				paperWidth = (8.5f);
				paperHeight = (11.0f);
			}

			m_pageRect = new RectangleF(0, 0, paperWidth, paperHeight);

			m_margRect = RectangleF.Empty;
			Margins margins = GetCurrentPageMargins();
			m_margRect.X = margins.Left;
			m_margRect.Y = margins.Top;
			m_margRect.Width = margins.Right - margins.Left;
			m_margRect.Height = margins.Bottom - margins.Top;

			m_pageOrigRect = m_pageRect;
			m_pageRect.Width -= m_margRect.Left + m_margRect.Right;
			m_pageRect.Height -= m_margRect.Top + m_margRect.Bottom;
			m_pageRect.Offset(m_margRect.Left, m_margRect.Top);

			var printWidth = PrintWidth;
			if (m_process != null)
			{
				m_process.BaseWidth = printWidth;
			}

			if ((printWidth + m_margRect.Left + m_margRect.Right) > paperWidth)
			{
				m_canvasSize.Width = printWidth + m_margRect.Left + m_margRect.Right;
			}
			else
			{
				m_canvasSize.Width = paperWidth;
			}
			m_canvasSize.Height = paperHeight;
		}

		private void ApplyUnboundTOCEntries()
		{
		}

		private bool CanRenderWatermark( int pageNumber )
		{
			// No image means no watermark, and an empty page list means every page. Otherwise the
			// list is parsed and the one-based page (pageNumber + 1) must be in it; an unparsable
			// list disables the watermark. Example: "1,3" with pageNumber 2 draws on page 3.
			if ( Watermark == null ) {
				return false;
			}

			if ( WatermarkPrintOnPages == null || WatermarkPrintOnPages.Length == 0 ) {
				return true;
			}

			ArrayList valueList = new ArrayList();
			if ( !Internal.ReportHelpers.ParseCommaDelimitedPageList( WatermarkPrintOnPages, valueList ) ) {
				return false;
			}

			if ( !valueList.Contains( pageNumber + 1 ) ) {
				return false;
			}
			return true;
		}

		private void FormatSection(Section section)
		{
			section.FireFormat(this, new PointF(0, 0));
		}

		/// <summary>
		/// Occurs after the report initialization is completed. Handled internally.
		/// </summary>
		internal event EventHandler<InitializationCompletedEventArgs> InitializationCompleted;

		/// <summary>
		/// Raises the FetchData event and runs the FetchData script handler.
		/// </summary>
		/// <returns>true when the end of the data has been reached</returns>
		internal bool OnFetchData( bool eof )
		{
			// Event handlers see the incoming flag and may change it. The script's fetch handler
			// then receives the updated value, and its return replaces the flag only when it was a
			// bool and the call completed.
			FetchEventArgs e = new FetchEventArgs( eof );
			if ( FetchData != null ) {
				FetchData( this, e );
			}
			eof = e.EOF;

			if ( m_scriptEngine != null ) {
				bool done;
				object retVal = m_scriptEngine.ExecuteMethod( "ActiveReport_FetchData", new object[] { eof }, out done );
				if ( ( retVal is bool ) && done ) {
					eof = (bool)retVal;
				}
			}

			return eof;
		}

		/// <summary>
		/// FetchData event arguments
		/// </summary>
		public class FetchEventArgs : EventArgs
		{
			private bool eof;
			/// <summary>
			/// Initializes a new instance of the FetchEventArgs class
			/// </summary>
			/// <param name="eof"></param>
			public FetchEventArgs( bool eof )
			{
				this.eof = eof;
			}

			/// <summary>
			/// Gets or sets a flag indicating that the last data record has been retrieved
			/// </summary>
			public bool EOF
			{
				get
				{
					return eof;
				}
				set
				{
					eof = value;
				}
			}
		}


		internal void InitializeScriptEngine()
		{
			// Clears any previous engine and builds a new one only when HasScript. Global code
			// from AddCode is added as a module before the Script text. The language is VB for
			// "VB.NET" (case-insensitive) and C# otherwise. Names are registered as "rpt" for this
			// report, then AddNamedItem entries, then each named section with its named controls,
			// skipping names already taken.
			m_scriptEngine?.Clear();
			var hasScriptToCompute = false;
			if (this.HasScript)
			{
				m_scriptEngine = new Internal.ScriptEngine(DefaultScriptCompiler.Instance);
				if (m_scriptEngine != null)
				{
					var scripts = new List<string>();
					if (m_scriptGlobalCode != null)
					{
						scripts.Add(m_scriptGlobalCode);
					}
					if (m_script != null)
					{
						scripts.Add(m_script);
					}

					m_scriptEngine.Language = ScriptLanguage.Equals("VB.NET", StringComparison.InvariantCultureIgnoreCase)
						? Language.VB
						: Language.CSharp;

					if (scripts != null)
					{
						foreach (var script in scripts)
						{
							m_scriptEngine.AddModule(script);
						}
					}

					if (this.ScriptReferences != null)
					{
						m_scriptEngine.AddReferences(m_scriptReferences);
					}

					m_scriptEngine.SetEnableDebug(EnableScriptDebugging);
					m_scriptEngine.SetRootComponent(this);
					hasScriptToCompute = true;
				}
			}

			if (m_scriptEngine != null && hasScriptToCompute)
			{
				IList<string> objectsAdded = new List<string>();
				m_scriptEngine.AddNamedItem("rpt", GetType(), this);
				objectsAdded.Add("rpt");
				if (_namesItems != null)
				{
					foreach (var namesItem in _namesItems)
					{
						m_scriptEngine.AddNamedItem(namesItem.Key, namesItem.Value.GetType(), namesItem.Value);
						objectsAdded.Add(namesItem.Key);
					}
				}

				foreach (Section section in this.Sections)
				{
					string secName = section.Name;
					if (!string.IsNullOrEmpty(secName))
					{
						// When a section's name is already taken, that section's controls are
						// skipped as well.
						if (!objectsAdded.Contains(secName))
						{
							m_scriptEngine.AddNamedItem(secName, section.GetType(), section);
							objectsAdded.Add(secName);

							foreach (ARControl control in section.Controls)
							{
								string controlName = control.Name;
								if (!string.IsNullOrEmpty(controlName) && !objectsAdded.Contains(controlName))
								{
									m_scriptEngine.AddNamedItem(controlName, control.GetType(), control);
									objectsAdded.Add(controlName);
								}
							}
						}
					}
				}
			}
		}

		internal void InitializeSectionScripts()
		{
			// Each section builds its own script state with this report as root. ProcessInit calls
			// this after the data layer opens.
			int nSections = m_sections.Count;
			for ( int i = 0; i < nSections; ++i ) {
				m_sections[i].InitializeScriptEngine( this );
			}
		}

		internal void RaiseReportStart()
		{
			// The event and the script handler are raised separately, so ProcessInit can build the
			// engine between them.
			if ( ReportStart != null ) {
				ReportStart( this, new EventArgs() );
			}
		}

		internal void RaiseReportStartScript()
		{
			if ( m_scriptEngine != null ) {
				m_scriptEngine.ExecuteMethod( "ActiveReport_ReportStart" );
			}
		}

		internal void RaiseReportEnd()
		{
			// Raises the event, then the script handler, after which the engine is cleared.
			// RaiseReportEnd2 keeps the engine and, for subreports, re-arms DataInitialize.
			if ( ReportEnd != null ) {
				ReportEnd( this, new EventArgs() );
			}
			if ( m_scriptEngine != null ) {
				m_scriptEngine.ExecuteMethod( "ActiveReport_ReportEnd" );
				m_scriptEngine.Clear();
			}
		}

		internal void RaiseReportEnd2()
		{
			if ( ReportEnd != null ) {
				ReportEnd( this, new EventArgs() );
			}
			if ( m_scriptEngine != null ) {
				m_scriptEngine.ExecuteMethod( "ActiveReport_ReportEnd" );
			}
			if ( m_process != null && IsSubReport() ) {
				m_process.m_bDataInitializeFired = false;
			}
		}

		internal void RaisePageStart()
		{
			if ( PageStart != null ) {
				PageStart( this, new EventArgs() );
			}
			if ( m_scriptEngine != null ) {
				m_scriptEngine.ExecuteMethod( "ActiveReport_PageStart" );
			}
		}

		internal void RaisePageEnd()
		{
			if ( PageEnd != null ) {
				PageEnd( this, new EventArgs() );
			}
			if ( m_scriptEngine != null ) {
				m_scriptEngine.ExecuteMethod( "ActiveReport_PageEnd" );
			}
		}

		internal void RaiseDataInitialize()
		{
			if ( DataInitialize != null ) {
				DataInitialize( this, new EventArgs() );
			}
			if ( m_scriptEngine != null ) {
				m_scriptEngine.ExecuteMethod( "ActiveReport_DataInitialize" );
			}
		}

		/// <summary>
		/// Processes PrintProgress event raised by SectionDocument.
		/// Raises PrintProgress event with the report as sender.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected void PrintProgressEventHandler(object sender, EventArgs e)
		{
			if (_printProgress != null)
			{
				_printProgress(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Processes PrintAborted event raised by SectionDocument.
		/// Raises PrintAborted event with the report as sender.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event args</param>
		protected void PrintAbortedEventHandler(object sender, EventArgs e)
		{
			if (_printAborted != null)
			{
				_printAborted(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Invokes no record action
		/// </summary>
		internal void RaiseNoData()
		{
			// The script handler's completion flag is not used.
			if ( NoData != null ) {
				NoData( this, new EventArgs() );
			}
			if ( m_scriptEngine != null ) {
				bool done;
				m_scriptEngine.ExecuteMethod( "ActiveReport_NoData", new object[0], out done );
			}
		}

		private void OnSectionsChanged(object sender, EventArgs e)
		{
			// Removing before adding keeps a single OnControlsChanged subscription per section,
			// however often the collection changes.
			IsDirty = true;
			int count = m_sections.Count;
			for (int i = 0; i < count; i++)
			{
				m_sections[i].Controls.Changed -= OnControlsChanged;
				m_sections[i].Controls.Changed += OnControlsChanged;
			}
		}

		private void OnControlsChanged(object sender, EventArgs e)
		{
			IsDirty = true;
		}

		private ParameterCollection GetParameters()
		{
			// Creates the collection on first use. When the data source supplies a ParamQuery
			// different from the cached one, query-created parameters are cleared and the new
			// query parsed. Without such a source, the cached query is compared with itself, so
			// nothing is reparsed. Clearing the collection resets the cache through
			// OnParametersCleared.
			Internal.IDataSourceSettings settings = DataSource as Internal.IDataSourceSettings;
			string paramQuery = settings == null ? cachedParamQuery : settings.ParamQuery;
			if (m_parameters == null || paramQuery != cachedParamQuery)
			{
				if (m_parameters == null)
				{
					m_parameters = CreateParameterCollection();
				}
				if (settings != null)
				{
					m_parameters.ClearQueryCreated();
					m_parameters.Parse(paramQuery);
					cachedParamQuery = paramQuery;
				}
			}
			return m_parameters;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal string SaveParametersAsXml()
		{
			// Produces a standalone document with only the Version attribute and the parameters,
			// returned as a string.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("ActiveReportsLayout"));
			Internal.ReportHelpers.WriteStringAttr(doc.DocumentElement, "Version", CurrentLayoutVersion.ToString(CultureInfo.InvariantCulture));
			Parameters.WriteXml(doc);
			StringBuilder builder = new StringBuilder();
			doc.Save(new StringWriter(builder));
			return builder.ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal string SavePageSettingsAsXml()
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("ActiveReportsLayout"));
			Internal.ReportHelpers.WriteStringAttr(doc.DocumentElement, "Version", CurrentLayoutVersion.ToString(CultureInfo.InvariantCulture));
			PageSettings.XMLWrite(doc);
			StringBuilder builder = new StringBuilder();
			doc.Save(new StringWriter(builder));
			return builder.ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void SetParameter(string key, string value)
		{
			Parameters[key].Value = value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void SetResourceLocatorBaseUri(string path)
		{
			SetResourceLocatorUri(path, true);
		}

		private ParameterCollection CreateParameterCollection()
		{
			// Every collection created here resets cachedParamQuery when cleared; Dispose unhooks
			// the handler.
			ParameterCollection parameters = new ParameterCollection(this);
			parameters.Cleared += OnParametersCleared;
			return parameters;
		}

		private void OnParametersCleared(object sender, EventArgs e)
		{
			cachedParamQuery = null;
		}

		internal void LockShape(bool locked)
		{
			// Set true by ProcessInit and false when the run closes, fails or is cancelled.
			if (m_sections != null)
			{
				m_sections.LockShape = locked;
			}
		}

		internal DateTime RunDateTime
		{
			get { return runDateTime; }
			set { runDateTime = value; }
		}

		internal IEnumerable<Assembly> ExternalAssemblyList
		{
			get { return _externalAssemblyList; }
		}

		internal bool ValidateControlName(string controlName)
		{
			// Rejects null, empty, and any exact case-sensitive match with a section or control
			// name, searching from the last section backwards. It then checks identifier syntax.
			if (controlName == null)
			{
				return false;
			}
			if (string.Empty == controlName)
			{
				return false;
			}
			for (int i = Sections.Count - 1; i >= 0; i--)
			{
				Section section = Sections[i];
				if (section.Name == controlName)
				{
					return false;
				}
				for (int j = section.Controls.Count - 1; j >= 0; j--)
				{
					ARControl control = section.Controls[j];
					if (control.Name != null && control.Name == controlName)
					{
						return false;
					}
				}
			}
			return ValidateNameSyntax(controlName);
		}

		internal static bool ValidateNameSyntax(string controlName)
		{
			// The first character must be a letter, a letter-number or an underscore. Later
			// characters may also be digits, connector punctuation, combining or non-spacing
			// marks, or format characters. Example: "_total1" passes; "1total" and "total-1" fail.
			if (controlName.Length == 0)
			{
				return false;
			}
			for (int i = 0; i < controlName.Length; i++)
			{
				char ch = controlName[i];
				UnicodeCategory category = char.GetUnicodeCategory(ch);
				if (i == 0)
				{
					if (!char.IsLetter(ch) && category != UnicodeCategory.LetterNumber && ch != '_')
					{
						return false;
					}
				}
				else if (!char.IsLetterOrDigit(ch) && ch != '_'
					&& category != UnicodeCategory.ConnectorPunctuation
					&& category != UnicodeCategory.LetterNumber
					&& category != UnicodeCategory.SpacingCombiningMark
					&& category != UnicodeCategory.NonSpacingMark
					&& category != UnicodeCategory.DecimalDigitNumber
					&& category != UnicodeCategory.Format)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets a value indicating whether the report is being initialized
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Initializing
		{
			get { return initializing; }
		}

		void System.ComponentModel.ISupportInitialize.BeginInit()
		{

			// A report that is not already initializing and has no sections starts a fresh
			// master-report queue for this thread. InitializationStarted is raised before the
			// style sheet is cleared and initializing is set.
			if (!initializing && Sections!=null && Sections.Count == 0 )
			{
				CurrentMasterReportQueue.Clear();
			}
			if ( InitializationStarted != null )
			{
				InitializationStarted(this, EventArgs.Empty);
			}
			StyleSheet.Clear();
			initializing = true;
		}

		void System.ComponentModel.ISupportInitialize.EndInit()
		{
			// Enqueues this report's MasterReport flag, and ValidateInheritance decides whether
			// the local Detail is used; that decision travels in InitializationCompleted. A queue
			// set to null through the static setter makes this throw.
			if ( initializing )
			{
				initializing = false;
				if ( _masterReportQueue == null ) {
					throw new ReportException(Resources.MasterReportException);
				}
				CurrentMasterReportQueue.Enqueue( masterReport );
				bool useLocalDetailForInherited = ValidateInheritance();

				if ( this.InitializationCompleted != null )
				{
					InitializationCompleted( this, new InitializationCompletedEventArgs( useLocalDetailForInherited ) );
				}
			}
		}

		internal sealed class InitializationCompletedEventArgs : EventArgs
		{
			readonly private bool useLocalDetail;
			public InitializationCompletedEventArgs(bool useLocalDetail)
			{
				this.useLocalDetail = useLocalDetail;
			}

			public bool UseLocalDetail
			{
				get { return useLocalDetail; }
			}
		}

		/// <summary>
		/// Indictes the report is a master Report
		/// </summary>
		[Internal.DescriptionResource("Desc_ActiveReport_MasterReport")]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool MasterReport {
			get { return masterReport; }
			set
			{
				// The value is kept during initialization, or when sited under a site whose
				// ToString differs from the design-host site type name. In every other case,
				// including unsited outside initialization, it is forced to false.
				if ( !initializing && ( ((IComponent)this).Site != null && ((IComponent)this).Site.ToString() != "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite" ))
				{
					this.masterReport = value;
				}
				else
				{
					if ( initializing )
					{
						this.masterReport = value;
					}
					else
					{
						this.masterReport = false;
					}
				}
			}
		}

		private static bool ValidateInheritance()
		{
			// More than one queued entry clears the queue and throws. A false entry (not a master)
			// is put back and yields true, meaning the local Detail is used; a true entry is
			// consumed and yields false. Example: one BeginInit/EndInit pair with MasterReport
			// false returns true and leaves [false] queued.
			if (CurrentMasterReportQueue.Count > 1)
			{
				CurrentMasterReportQueue.Clear();
				throw new ReportException(Resources.MasterReportException);
			}

			if ( !CurrentMasterReportQueue.Dequeue() ) {
				CurrentMasterReportQueue.Enqueue( false );
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets a collection of components that are stored within the report (not on report layout).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Container Components
		{
			get
			{
				// Created on first access. Dispose disposes the container and its components.
				if (reportComponents == null)
				{
					reportComponents = new Container();
				}
				return reportComponents;
			}
		}

		internal bool IsDuplicateName( IComponent component ) {
			// Compares invariant-lowercased names with sections and controls only; an empty name
			// is never a duplicate.
			string name = GetComponentName(component).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string name2 = null;
			if ( name == string.Empty ) {
				return false;
			}
			foreach ( Section section in Sections )
			{
				name2 = section.Name;
				if ( name2 != null ) {
					name2= name2.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				}
				if (name2 == name)
				{
					return true;
				}
				foreach (ARControl control in section.Controls)
				{
					name2 = control.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if (name2!=null)
					{
						name2 = name2.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					}
					if (name2 == name)
					{
						return true;
					}
				}
			}
			return false;
		}


		#endregion // Implementation Functions

		#endregion // Implementation

		#region License Validation

		private void ValidateLicense()
		{
			// Only LicenseException is captured; any other exception from validation propagates
			// out of the constructor.
			try
			{
				_license = GetLicense(this);
			}
			catch (LicenseException ex)
			{
				_licenseError = ex;
			}
		}

		private bool IsLicensed
		{
			get
			{
				// False for trial licenses even when they are valid.
				return Internal.LicenseHelper.IsLicensed(_license) && !Internal.LicenseHelper.IsTrial(_license);
			}
		}

		private License GetLicense(object target)
		{
			// Validation runs inside the assertion helper's callback, and the result comes out
			// through the captured local.
			object localTarget = target;
			License result = null;

			AssertionHelper.ExecuteWithMemberAccessAssert(delegate(bool ignoredResult)
			{
				result = LicenseManager.Validate(typeof(SectionReport), localTarget);
			});

			return result;
		}

		#endregion

		private ArrayList Validate()
		{
			// Validation applied after loading an old-format layout: a report without sections
			// yields one message.
			ArrayList list = new ArrayList();
			if ( Sections == null || Sections.Count == 0 ) {
				list.Add( "Report does not contain sections" );
			}
			return list;
		}

		internal CultureInfo GetCurrentCulture()
		{
			// Returns the configured culture, or a clone of the thread's current culture, so
			// changes made to the result do not reach the thread.
			var cultureInfo = _cultureInfo ?? (CultureInfo)CultureInfo.CurrentCulture.Clone();
			return cultureInfo;
		}

		internal static bool IsRunning( SectionReport report )
		{
			return report != null && ReportState.InProgress == report.m_state;
		}

		object ICloneable.Clone()
		{
			// A new report is created and filled by the protected Clone.
			var clone = new SectionReport();
			Clone(clone);
			return clone;
		}

		/// <summary>
		/// Supports the runtime ActiveReports clone process.
		/// </summary>
		/// <param name="clone">A clone of this report.</param>
		protected void Clone(SectionReport clone)
		{
			// Copies by round-tripping the layout through the stream format, then restores
			// IsDirty. The resource locator, font resolver and LocateCredentials handlers are set
			// before loading. Afterwards the script extras (assemblies, named items, global code,
			// custom namespaces, references), name, data source, data member and debug flag are
			// copied.
			using (var rpt = new MemoryStream())
			{
				var dirty = IsDirty;
				try
				{
					SaveLayout(rpt);
				}
				finally
				{
					// SaveXmlLayout clears IsDirty, so the caller's value is put back even if
					// saving throws.
					IsDirty = dirty;
				}
				rpt.Position = 0;
				clone.ResourceLocator = ResourceLocator;
				clone.FontResolver = FontResolver;
				clone.LocateCredentials = LocateCredentials;
				clone.LoadLayout(rpt);
				clone._externalAssemblyList.AddRange(_externalAssemblyList);
				if (_namesItems != null)
				{
					foreach (var namesItem in _namesItems)
					{
						clone.AddNamedItem(namesItem.Key, namesItem.Value);
					}
				}
				if (!string.IsNullOrEmpty(m_scriptGlobalCode))
				{
					clone.AddCode(m_scriptGlobalCode);
				}
				if (_scriptReferences != null)
				{
					foreach (var customNamespace in _scriptReferences.CustomNamespaces)
					{
						clone._scriptReferences.CustomNamespaces.Add(customNamespace);
					}
				}
				if (m_scriptReferences != null && m_scriptReferences.Count > 0)
				{
					clone.m_scriptReferences = new List<string>(m_scriptReferences);
				}
				clone.Name = Name;
				clone.DataSource = DataSource;
				clone.DataMember = DataMember;
				clone.EnableScriptDebugging = EnableScriptDebugging;
			}
		}

		#region Nested Types

		/// <summary>
		/// Document subclass implementing ISerializable: the deserializing constructor defers to
		/// the base, and GetObjectData forwards to the base implementation.
		/// </summary>
		[Serializable]
		private class SerializableSectionDocument : SectionDocument, System.Runtime.Serialization.ISerializable
		{
			public SerializableSectionDocument()
			{
			}

			protected SerializableSectionDocument(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
				: base(info, context)
			{
			}

			[System.Security.SecurityCritical]
			[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
			void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			{
				GetObjectData(info, context);
			}
		}

		/// <summary>
		/// Printer-independent fallback: known paper kinds give their standard size, and
		/// orientation comes from PageSettings.
		/// </summary>
		private sealed class DefaultPrinterService : IPrinterService
		{
			public static readonly IPrinterService Instance = new DefaultPrinterService();

			private DefaultPrinterService()
			{
			}

			public PrinterPageSettings ApplyPrinterSettings(PageSettings pageSettings)
			{
				SizeF size = pageSettings.PaperKind == System.Drawing.Printing.PaperKind.Custom
					? SizeF.Empty
					: GrapeCity.ActiveReports.PageSettings.CalcKnownPaperSize(pageSettings.PaperKind);
				// Custom yields SizeF.Empty, so it always takes PageSettings' own width and
				// height, as does any lookup returning a zero dimension.
				if (size.Width == 0 || size.Height == 0)
				{
					size = new SizeF(pageSettings.PaperWidth, pageSettings.PaperHeight);
				}
				return new PrinterPageSettings(pageSettings.Orientation == PageOrientation.Landscape, size.Width, size.Height);
			}

			public bool IsLandscape(PageSettings pageSettings)
			{
				return pageSettings.Orientation == PageOrientation.Landscape;
			}
		}

		/// <summary>
		/// Compiles each script with a new AssemblyLoader that is disposed after the call; the
		/// explicit interface method forwards to the private static one.
		/// </summary>
		private sealed class DefaultScriptCompiler : Internal.IScriptCompiler
		{
			public static readonly Internal.IScriptCompiler Instance = new DefaultScriptCompiler();

			private DefaultScriptCompiler()
			{
			}

			private static bool TryCompile(Language language, string code, string[] references, out Assembly assembly, out IEnumerable<CompilationResult> compileResults, bool throwException = false)
			{
				using (var loader = new AssemblyLoader())
				{
					return CodeCompiler.TryCompile(language, code, references, loader, out assembly, out compileResults, throwException);
				}
			}

			bool Internal.IScriptCompiler.TryCompile(Language language, string code, string[] references, out Assembly assembly, out IEnumerable<CompilationResult> compileResults, bool throwException)
			{
				return TryCompile(language, code, references, out assembly, out compileResults, throwException);
			}
		}

		#endregion

		#region Public Events/Delegates

		/// <summary>
		/// FetchData event handler type declaration
		/// </summary>
		public delegate void FetchEventHandler( object sender, FetchEventArgs eArgs );
		public delegate void ParameterUIClosedHandler(object sender, bool cancelled);

		/// <summary>
		/// States of the report run
		/// </summary>
		public enum ReportState
		{
			/// <summary>
			/// Idle after Stop, InProgress during init and the page loop, Completed after the last
			/// page, a cancellation or a failed init.
			/// </summary>
			Idle = 0,
			InProgress = 1,
			Completed = 2,
		}

		/// <summary>
		/// Formats of the saved report layout
		/// </summary>
		public enum RpxFormat
		{
			/// <summary>
			/// Both values are saved the same way by the SaveLayout overloads; any other value
			/// throws InvalidEnumArgumentException.
			/// </summary>
			Arnet = 0,
			Arnet3 = 1,
		}

		#endregion

	}
}
