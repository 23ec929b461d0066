/*
 * Builds, configures, persists and runs a banded report made of ordered sections, together with
 * its data binding, styles, watermark, parameters and script. Running goes from Run through
 * RunImpl into ProcessInit, which checks section order, compiles scripts, opens the data layer and
 * computes page geometry. ProcessPage then repeats while the state stays InProgress and the cancel
 * flag is clear, and ProcessClose releases the data layer and shape locks. Loading a layout reads
 * the root Version attribute first, then uses the attribute-by-attribute reader below version 4
 * and the serialization manager from 4 up; saving always writes version 3.6. Most setters mark the
 * report dirty, which raises Changed, and a thread-static queue pairs MasterReport flags across
 * nested BeginInit/EndInit calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Tools;
using MivoVia;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	///   The class that provides a run-time engine for section reports.
	/// </summary>
	/// <remarks>
	///   The <b>SectionReport</b> class lets you create sectioned reports that are completely 
	///   self-contained and able to preview or print themselves. 
	/// </remarks>
	[LicenseProvider(typeof(LicenseChecker))]
	[ToolboxItem(false)]
	[DefaultProperty("Name")]
	[DefaultEvent("ReportStart")]
	[RootDesignerSerializer("GrapeCity.ActiveReports.Serializer.ReportRootCodeDomSerializer, SOLDENIX.ActiveReports.Serializer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design", true)]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		typeof(IRootDesigner))]
	[DesignerSerializer("GrapeCity.ActiveReports.Serializer.ReportCodeDomSerializer, SOLDENIX.ActiveReports.Serializer, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[DesignerCategory("Component")]
	public partial class SectionReport : MarshalByRefObject, IComponent, IDisposable, IStyleSheetProvider,
		ISupportInitialize, ICloneable
	{
		/// <summary>
		/// Empty root documents that are loaded as skeletons: the styles one by GetXMLStyleSheet
		/// for style export, the layout one by SaveXmlLayout before attributes and child elements
		/// are appended.
		/// </summary>
		private const string ACTIVEREPORTSSTYLES = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><ActiveReportsStyles></ActiveReportsStyles>";
		private const string ACTIVEREPORTSLAYOUT = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><ActiveReportsLayout></ActiveReportsLayout>";

		/// <summary>
		/// Renderers for cross-section lines and boxes, rebuilt by FillCrossSectionControlList on
		/// each run and cleared at the start of every fill.
		/// </summary>
		private readonly List<SectionLineBase> _crossSectionControls = new List<SectionLineBase>();
		/// <summary>
		/// Assemblies registered through AddAssembly; ResetScripts empties the list and Clone
		/// copies it to the new report.
		/// </summary>
		private readonly List<Assembly> _externalAssemblyList = new List<Assembly>();

		/// <summary>
		/// Filled once by the static constructor, and only on Windows in a fully trusted AppDomain;
		/// elsewhere they stay null, which is why callers such as RunImpl use null-conditional
		/// access.
		/// </summary>
		internal static readonly IUiService UiService;
		internal static readonly IWinFormsService WinFormsService;
		internal static readonly IRichTextService RichTextService;
		internal static readonly IGdiChartRenderer GdiChartRenderer;
		internal static readonly IOleObjectRenderer OleRenderer;
		internal static readonly ICustomControlRenderer CustomControlRenderer;

		/// <summary>
		/// Version read from the root "Version" attribute of the last loaded layout, or 0 when the
		/// attribute is absent; it selects the loader and whether component names get checked.
		/// </summary>
		private decimal _xmlPersistVersion;
		private bool isSerializing;
		private bool _enableScriptDebugging;
		private ScriptReferences _scriptReferences;
		private bool _isDirty;
		/// <summary>
		/// Cleared just before the report-start and data-initialize hooks run; the Script setter
		/// sets it, so ProcessInit can tell that a handler replaced the script and rebuild the
		/// engine.
		/// </summary>
		private bool _scriptUpdated;
		private Func<object, string, LoginPasswordCredentials> _resolver;
		private ITextMetricsProvider _metricsProvider;
		/// <summary>
		/// Receives finished pages during a run; RunImpl replaces it with a new manager on every
		/// call, before checking whether output is already ready.
		/// </summary>
		internal PageOutputManager delayedPages;
		private bool _disposed;
		private ISite site;
		private PageSettings m_pageSettings;
		private Picture m_watermark;
		private object m_userData;
		internal FieldDataLayer m_dataLayer;
		internal BindingManager m_bindingLayer;
		/// <summary>
		/// When true, RunImpl returns without processing; Restart and Cancel clear it so the next
		/// Run builds pages again.
		/// </summary>
		private bool m_bReportOutputReady;
		/// <summary>
		/// Set by Cancel and polled by the RunImpl loop, ProcessInit and ProcessPage; ProcessInit
		/// resets it to false before raising ReportStart.
		/// </summary>
		internal bool m_bCancelFlag;
		private SectionReportModel.Section m_detailSection;
		/// <summary>
		/// Created by ProcessInit or GetIExecReport and reused across runs; Dispose leaves it in
		/// place when this report runs as a subreport.
		/// </summary>
		private ReportProcessor2 m_process;
		/// <summary>
		/// Set only by GetIExecReport, when another processor asks for this report's executor.
		/// </summary>
		private bool m_bIsSubReport;
		/// <summary>
		/// Full paper rectangle as computed by CalcBoundaries; ProcessPage starts from it and
		/// subtracts that page's margins.
		/// </summary>
		private RectangleF m_pageOrigRect;
		/// <summary>
		/// Printable area: the paper rectangle shrunk by the margins and offset to the top-left
		/// margin.
		/// </summary>
		private RectangleF m_pageRect;
		/// <summary>
		/// Margins packed so that Left, Top, Right and Bottom read back as the four margin values;
		/// see CalcBoundaries.
		/// </summary>
		private RectangleF m_margRect;
		/// <summary>
		/// Page size given to each new page; its width grows beyond the paper width when PrintWidth
		/// plus margins does not fit.
		/// </summary>
		private SizeF m_canvasSize;
		/// <summary>
		/// Zero-based count of pages output so far; PageNumber adds one, and GetCurrentPageMargins
		/// uses its parity for mirrored gutters.
		/// </summary>
		private int m_nCurPage;
		private int m_nProcessedPageCount;
		internal ReportState m_state;
		private GrapeCity.ActiveReports.Document.Section.Page m_currentPage;
		internal ScriptEngine m_scriptEngine;
		internal IAssemblyLoader m_assemblyLoader;
		/// <summary>
		/// The parameter query last parsed into m_parameters; GetParameters reparses whenever the
		/// data source reports a different query, and clearing the parameters resets it to null.
		/// </summary>
		private string cachedParamQuery;
		private SectionReportModel.ParameterCollection m_parameters;
		private volatile License _license;
		/// <summary>
		/// A license failure is captured here by the constructor instead of being thrown, and Run
		/// rethrows it on every call.
		/// </summary>
		private LicenseException _licenseError;
		/// <summary>
		/// Stored as a byte and exposed through LayoutAction by casting in both directions.
		/// </summary>
		internal byte m_layoutAction = 7;
		private bool m_bShowParamUI = true;

		/// <summary>
		/// Device description handed to the DrawCanvas that renders the watermark in ProcessPage.
		/// </summary>
		protected internal DeviceInfo DeviceInfo { get; private set; } = DeviceInfo.Default;

		public delegate void FetchEventHandler(object sender, FetchEventArgs eArgs);

		public delegate void ParameterUIClosedHandler(object sender, bool cancelled);

		/// <summary>
		///  Creates a new section report.
		/// </summary>
		public SectionReport() : this(CreateSectionDocument())
		{
			// InitServices needs the document created by the private constructor, so it runs here;
			// printer updates are switched off while the document's print events are forwarded to
			// this report's handlers, then switched back on.
			InitServices();
			this.Document.NoPrinterUpdate = true;
			this.Document.PrintProgress += PrintProgressEventHandler;
			this.Document.PrintAborted += PrintAbortedEventHandler;
			this.Document.NoPrinterUpdate = false;
		}

		private SectionReport(SectionDocument document)
		{
			// Every other member reaches the document through m_document, so a null document is
			// rejected at once.
			m_document = document ?? throw new ArgumentNullException("document");
			// A new font resolver changes text measurement, so the metrics provider is rebuilt
			// each time the document's resolver changes.
			m_document.FontResolverChanged += InitMetricsProvider;
			delayedPages = new PageOutputManager(this.Document.Pages);
			_styleSheet = new MivoVia.StyleSheet(true);
			m_sections = new SectionCollection(this);
			m_sections.Changed += OnSectionsChanged;
			m_maxPages = 0;
			// Rows read by the data layer pass through OnFetchData, where FetchData handlers and
			// the script's fetch method can change the end-of-data flag.
			m_dataLayer = ReportDataLayer.CreateForReport(this);
			m_dataLayer.FetchData += OnFetchData;
			m_bindingLayer = new BindingManager(this);
			m_pageSettings = new PageSettings();
			m_printWidth = GetDefaultPrintWidth();
			m_scriptLang = Resources.DefaultSectionReportScriptLanguage;
			calculatedFields = new FieldCollection((IComponent)this);
			masterReport = false;
			_scriptReferences = ScriptReferences.Create(m_scriptLang);
			// ValidateLicense stores a LicenseException in _licenseError rather than letting
			// construction fail.
			ValidateLicense();
			var currentDirectory = Directory.GetCurrentDirectory();
			// Relative resources start out resolving against the process's current working
			// directory; loading or saving a layout file later moves this base to the file's
			// folder.
			SetResourceLocatorUri(currentDirectory, true);
		}

		/// <summary>
		///  Occurs when credentials for a data source are required.
		/// </summary>
		public event Chart.Designer.LocateCredentialsEventHandler LocateCredentials;

		/// <summary>
		///	All resources in the report, such as Picture Boxes, Data Sources and
		///	Sub Reports, will be accessed using relative Uri to this property. Only if the requested
		///	source can not be located, will the report attempt to open it as an absolute path.
		///	</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ResourceLocator ResourceLocator { get; set; }

		/// <summary>
		///  Gets the references used when compiling the report script.
		/// </summary>
		[Browsable(false)]
		public ScriptReferences ScriptReferences
		{
			get { return _scriptReferences; }
		}

		/// <summary>
		///  Converts inches to centimeters.
		/// </summary>
		public static float InchToCm(float value)
		{
			// Uses 2.54 cm per inch; for example 2 inches gives 5.08 cm.
			return value * 2.54f;
		}

		/// <summary>
		///  Converts centimeters to inches.
		/// </summary>
		public static float CmToInch(float value)
		{
			// Inverse of InchToCm; for example 5.08 cm gives 2 inches.
			return value / 2.54f;
		}

		/// <summary>
		///  Releases the resources used by the report.
		/// </summary>
		public void Dispose()
		{
			// Runs the managed cleanup in Dispose(bool) and tells the runtime no finalization is
			// needed afterwards.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		///  Gets or sets the name of the report.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			// When the report is sited, GetName copies the site's name into the local field before
			// returning it, so the designer's name wins.
			get { return GetName(); }
			set { SetName(value); }
		}

		private string m_script = string.Empty;
		private PictureAlignment m_watermarkAlignment = PictureAlignment.Center;

		/// <summary>
		///  Width of the printed report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_PrintWidth")]
		[Category("Behavior")]
		[LocalizedDefaultValue("DefaultSectionReportPrintWidth", typeof(float))]
		public float PrintWidth
		{
			get { return m_printWidth; }
			set
			{
				// Negative widths are clamped, so setting -1 stores 0; every assignment marks the
				// report dirty.
				m_printWidth = value;
				if (m_printWidth < 0f)
					m_printWidth = 0f;
				IsDirty = true;
			}
		}

		/// <summary>
		///  Collection of sections that belong to the report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_Sections")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public SectionCollection Sections
		{
			get { return m_sections; }
		}

		/// <summary>
		///  The section document produced by this report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_Document")]
		[Category("Data")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SectionDocument Document => m_document;

		[DefaultValue(CompatibilityModes.GDI)]
		[DescriptionKey("Desc_ActiveReport_CompatibilityMode")]
		[Category("Behavior")]
		public CompatibilityModes CompatibilityMode
		{
			get { return Document.CompatibilityMode; }
			// Changing the mode reruns InitServices so the printer service and text metrics
			// provider match the new mode.
			set
			{
				Document.CompatibilityMode = value;
				InitServices();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[CLSCompliant(false)]
		public IFontResolver FontResolver
		{
			get { return this.Document.FontResolver; }
			set { this.Document.FontResolver = value; }
		}

		protected readonly SectionDocument m_document;
		internal long m_maxPages;

		/// <summary>
		///  The maximum number of pages the report will generate.
		/// </summary>
		[DefaultValue(0)]
		[DescriptionKey("Desc_ActiveReport_MaxPages")]
		[Category("Behavior")]
		public long MaxPages
		{
			get { return m_maxPages; }
			set
			{
				// The report is marked dirty before validation, so a rejected negative value still
				// raises Changed; zero is the default stored by the constructor.
				IsDirty = true;
				if (value < 0)
					throw new ArgumentException(Resources.ARException1, Resources.ARException2);
				m_maxPages = value;
			}
		}

		/// <summary>
		///  Gets a collection of data <see cref="Field">fields</see>.
		/// </summary>
		[Browsable(false)]
		[DescriptionKey("Desc_ActiveReport_Fields")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FieldCollection Fields
		{
			get
			{
				// Every read asks for credentials with origin "Report" through TryGetCredentials,
				// so credential events or the resolver can fire on each access.
				string userId, password;
				TryGetCredentials(DataSource, "Report", out userId, out password);
				return m_dataLayer.GetFields(userId, password);
			}
		}

		[DescriptionKey("Desc_ActiveReport_CalculatedFields")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public FieldCollection CalculatedFields => calculatedFields;

		/// <summary>
		///  Gets or sets the report page settings which contains all the 
		///  common page settings for the Report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_PageSettings")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Behavior")]
		public PageSettings PageSettings
		{
			get { return m_pageSettings; }
			set { m_pageSettings = value; }
		}

		/// <summary>
		///  Script that should be executed.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_Script")]
		[Browsable(false)]
		[Category("Data")]
		public string Script
		{
			get { return m_script; }
			set
			{
				// Replacing the script discards the compiled engine and sets _scriptUpdated, so
				// ProcessInit recompiles when a start or data-initialize handler assigned a new
				// script.
				m_script = value;
				m_scriptEngine?.Clear();
				IsDirty = true;
				_scriptUpdated = true;
			}
		}

		/// <summary>
		///   Indicates whether or not script debugging is enabled.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		[DescriptionKey("Desc_ActiveReport_EnableScriptDebugging")]
		public bool EnableScriptDebugging
		{
			get { return _enableScriptDebugging; }
			set
			{
				_enableScriptDebugging = value;
				m_scriptEngine?.Clear();
			}
		}

		/// <summary>
		///  Runs the report engine.
		/// </summary>
		public void Run()
		{
			Run(false);
		}

		/// <summary>
		///  Returns the data fields together with the calculated fields.
		/// </summary>
		public FieldCollection AllFields()
		{
			// With no calculated fields the data layer's collection is returned as is; otherwise
			// calculated fields are appended to a clone of it.
			var count = calculatedFields.Count;

			if (count == 0)
			{
				return Fields;
			}

			var fields = Fields.Clone();
			for (var i = 0; i < count; i++)
			{
				fields.Add(calculatedFields[i]);
			}

			return fields;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GrapeCity.ActiveReports.Document.Drawing.Image Watermark
		{
			get
			{
				// Null when no watermark picture exists, which happens after ResetWatermark or
				// after an empty Base64 string was assigned.
				if (m_watermark != null)
				{
					return m_watermark.Image;
				}
				else
				{
					return null;
				}
			}
			set
			{
				IsDirty = true;
				// The picture is created lazily and linked back to this report the first time an
				// image is assigned.
				if (m_watermark == null)
				{
					m_watermark = new Picture {m_theReport = this};
				}
				m_watermark.Image = value;
			}
		}

		/// <summary>
		///  Removes the watermark.
		/// </summary>
		public virtual void ResetWatermark()
		{
			m_watermark = null;
			IsDirty = true;
		}

		/// <summary>
		///   Gets or sets the watermark alignment.
		/// </summary>
		[DefaultValue(typeof(PictureAlignment), "Center")]
		[DescriptionKey("Desc_ActiveReport_WatermarkAlignment")]
		[Category("Appearance")]
		public PictureAlignment WatermarkAlignment
		{
			get { return m_watermarkAlignment; }
			set
			{
				m_watermarkAlignment = value;
				IsDirty = true;
			}
		}

		private SizeModes m_watermarkSizeMode = SizeModes.Clip;

		/// <summary>
		///   Gets or sets the watermark <see cref="SizeModes">size mode</see>. 
		/// </summary>
		[DefaultValue(typeof(SizeModes), "Clip")]
		[DescriptionKey("Desc_ActiveReport_WatermarkSizeMode")]
		[Category("Appearance")]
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
		/// Null or empty means every page; CanRenderWatermark parses any other value as a page
		/// list.
		/// </summary>
		private string m_watermarkPrintOnPages = null;

		/// <summary>
		///   Gets or sets the pages that the watermark will print on. 
		/// </summary>
		/// <value>The default is <b>NULL</b> which implies all pages.</value> 
		/// <remarks>The string is in the form of "1-n,1-n,1-n" to identify pages.</remarks>
		[DescriptionKey("Desc_ActiveReport_WatermarkPrintOnPages")]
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
		///  Gets the report that nested this report as sub-report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_ParentReport")]
		[Category("Data")]
		[Browsable(false)]
		public SectionReport ParentReport
		{
			get
			{
				// Null until a run or subreport use has created the processor; after that the
				// processor's parent report is returned when it is a SectionReport.
				if (m_process == null)
				{
					return null;
				}
				else
				{
					return m_process.m_parentReport as SectionReport;
				}
			}
		}

		/// <summary>
		///   Gets or sets general purpose user data to be held in the report object.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_UserData")]
		[DefaultValue(null)]
		[TypeConverter(typeof(StringConverter))]
		[Category("Data")]
		public object UserData
		{
			get { return m_userData; }
			set { m_userData = value; }
		}

		/// <summary>
		/// Extra objects exposed to scripts by name; InitializeScriptEngine registers them right
		/// after "rpt", and ResetScripts drops them.
		/// </summary>
		private IDictionary<string, object> _namesItems;

		/// <summary>
		/// Adds the object to the collection used by the script compiler in order to always have it available.
		/// </summary>
		/// <param name="objectName">Name of the object that should be added.</param>
		/// <param name="objectReference">Object reference that should be added.</param>
		public void AddNamedItem(string objectName, object objectReference)
		{
			// Null or empty names and null objects are rejected; a name that is already registered
			// makes Dictionary.Add throw ArgumentException.
			if (string.IsNullOrEmpty(objectName))
				throw new ArgumentNullException("objectName");

			if (objectReference == null)
				throw new ArgumentNullException("objectReference");

			if (_namesItems == null)
				_namesItems = new Dictionary<string, object>();

			_namesItems.Add(objectName, objectReference);
		}

		/// <summary>
		/// Clears all the scripts cached.
		/// </summary>
		public void ResetScripts()
		{
			// Drops named items, extra references, global code, external assemblies and the
			// compiled engine, and recreates the script references for the current language.
			this._namesItems = null;
			this._scriptReferences = ScriptReferences.Create(this.m_scriptLang);
			this.m_scriptReferences = null;
			this.m_scriptEngine?.Clear();
			this.m_scriptGlobalCode = null;
			this._externalAssemblyList.Clear();
		}

		/// <summary>
		/// Adds the specified script to the scripts that will be used when compiling a script.
		/// </summary>
		/// <param name="script">Script that should be included.</param>
		public void AddCode(string script)
		{
			// Each call appends the code and a separator; InitializeScriptEngine compiles the
			// accumulated global code as a module ahead of Script.
			m_scriptGlobalCode += script + "\n\r";
		}

		/// <summary>
		/// Extra reference names added through AddScriptReference and passed to the script engine
		/// when it is built.
		/// </summary>
		private IList<string> m_scriptReferences;

		/// <summary>
		///   Adds a new reference that will be used when compiling a script.
		/// </summary>
		/// <param name="scriptRef">
		///   The new reference that should be added. Must be a fully qualified file name, e.g. "myassembly.dll".
		/// </param>
		public void AddScriptReference(string scriptRef)
		{
			if (this.m_scriptReferences == null)
				this.m_scriptReferences = new List<string>();

			this.m_scriptReferences.Add(scriptRef);
		}

		/// <summary>
		/// Accumulated code from AddCode; together with m_script it decides HasScript.
		/// </summary>
		private string m_scriptGlobalCode;
		private string expressionErrorMessage;

		/// <summary>
		///  Determines the script language used by the report.
		/// </summary>
		/// <value>
		///  The default is <b>C#</b>. Other possibility is <b>VB.NET</b>.
		/// </value>
		[TypeConverter(typeof(Design.LanguageConverter))]
		[LocalizedDefaultValue("DefaultSectionReportScriptLanguage", typeof(string))]
		[DescriptionKey("Desc_ActiveReport_ScriptLanguage")]
		[Category("Behavior")]
		public string ScriptLanguage
		{
			get { return m_scriptLang; }
			set { this.SetScriptLanguage(value); }
		}

		/// <summary>
		///  Saves the styles for the report.
		/// </summary>
		/// <param name="fileName">The name of the file where the styles will be saved.</param>
		public void SaveStyles(string fileName)
		{
			// The file is written as UTF-16 because Encoding.Unicode is UTF-16 little-endian.
			using (var writer = new XmlTextWriter(fileName, System.Text.Encoding.Unicode))
			{
				this.SaveStyles(writer);
			}
		}

		/// <summary>
		///  Saves the styles for this report.
		/// </summary>
		/// <param name="outStream">Output stream which should be used.</param>
		public void SaveStyles(Stream outStream)
		{
			if (outStream == null)
			{
				throw new ReportException(Resources.Desc_ActiveReport_StreamIsNull);
			}
			// The writer is not disposed here, so the caller's stream stays open.
			var textWriter = new XmlTextWriter(new StreamWriter(outStream, System.Text.Encoding.Unicode));
			this.SaveStyles(textWriter);
		}

		/// <summary>
		///  Loads the styles for the report.
		/// </summary>
		/// <param name="fileName">The name of the file that contains the styles.</param>
		public void LoadStyles(string fileName)
		{
			// DTD processing is prohibited and no resolver is set, so the style file cannot pull
			// in external entities or documents.
			var xmlReaderSettings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null,
			};

			using (var reader = XmlReader.Create(fileName, xmlReaderSettings))
			{
				this.LoadStyles(reader);
			}
		}

		/// <summary>
		///  Loads the styles for the report.
		/// </summary>
		/// <param name="inStream">Input stream to be used.</param>
		public void LoadStyles(Stream inStream)
		{
			var xmlReaderSettings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null,
				CloseInput = false,
			};

			// UTF-16 is assumed unless a byte order mark says otherwise, the buffer is 4096
			// characters, and leaveOpen keeps the caller's stream open after reading.
			using (var tr = new StreamReader(inStream, Encoding.Unicode, true, 1024 * 4, true))
			using (var reader = XmlReader.Create(tr, xmlReaderSettings))
			{
				this.LoadStyles(reader);
			}
		}

		/// <summary>
		///  Saves the layout of the RPX.
		/// </summary>
		/// <param name="writer">The XML writer to write the RPX out to.</param>
		public void SaveLayout(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ReportException("Can't save report layout. Output writer is null");
			}

			// The whole layout is built in memory by SaveXmlLayout, which also clears IsDirty, and
			// then written to the caller's writer.
			var layoutDoc = new XmlDocument();
			this.SaveXmlLayout(layoutDoc);
			layoutDoc.Save(writer);
		}

		/// <summary>
		/// Instructs the report to load its layout from an embedded resource.
		/// </summary>
		/// <param name="type">Type of the resource.</param>
		/// <param name="resourceName">The resource name.</param>
		public void LoadLayout(Type type, string resourceName)
		{
			// Resource lookup tries several names. For "Acme.Reports.Invoice.rpx" with a type in
			// namespace "Acme.Reports", the full manifest name is tried first; failing that, the
			// namespace prefix is stripped and "Invoice.rpx" is looked up scoped to the type. A
			// name outside the namespace is tried scoped to the type, then again with everything
			// up to its first dot removed.
			Stream resourceStream = null;
			if (resourceName.Split('.').Length >= 2)
				resourceStream = type.Module.Assembly.GetManifestResourceStream(resourceName);
			if (resourceStream == null)
			{
				if (resourceName.StartsWith(type.Namespace))
					resourceStream = type.Module.Assembly.GetManifestResourceStream(type, resourceName.Substring(type.Namespace.Length + 1));
				else
				{
					resourceStream = type.Module.Assembly.GetManifestResourceStream(type, resourceName);
					if (resourceStream == null)
						resourceStream = type.Module.Assembly.GetManifestResourceStream(type, resourceName.Substring(resourceName.IndexOf('.') + 1));
				}
			}

			// None of the name forms matched a manifest resource, so loading cannot continue.
			if (resourceStream == null)
			{
				throw new ReportException($"Can't load report layout " +
										  $"- resource \"{resourceName}\" is not available (check if renamed, moved, or deleted).");
			}

			// Resources are read as UTF-16 unless a byte order mark says otherwise, with DTDs
			// prohibited and no resolver.
			using (var reader = new StreamReader(resourceStream, Encoding.Unicode))
			using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
				)
			{
				LoadLayout(xmlReader);
			}
		}

		/// <summary>
		///  Instructs the report to load its layout from an XmlReader.
		/// </summary>
		/// <param name="reader">An XmlReader object that can deliver the report layout.</param>
		public void LoadLayout(XmlReader reader)
		{
			// Discards the error list produced by the full overload.
			ArrayList errors;
			LoadLayout(reader, out errors);
		}

		/// <summary>
		///  Instructs the report to load its layout from an XmlReader.
		/// </summary>
		/// <param name="reader">An XmlReader object that can deliver the report layout.</param>
		/// <param name="errors">List of occured errors.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadLayout(XmlReader reader, out ArrayList errors)
		{
			if (reader == null)
			{
				throw new ReportException("Can't load report layout - IO reader is null.");
			}

			// LayoutLoading fires before any parsing; LayoutLoaded fires only if loading did not
			// throw.
			this.OnLayoutLoading(EventArgs.Empty);

			// LoadXmlDoc sets _xmlPersistVersion, which the version branch below depends on.
			var layoutDoc = this.LoadXmlDoc(reader);
			// When the reader came from a file URI, resources then resolve relative to that file's
			// folder; other readers keep the current locator.
			if (!string.IsNullOrEmpty(reader.BaseURI) &&
				Uri.TryCreate(reader.BaseURI, UriKind.RelativeOrAbsolute, out var uri) && uri.Scheme == "file")
			{
				var directory = new FileInfo(uri.LocalPath).Directory?.FullName;
				SetResourceLocatorUri(directory);
			}

			if (this.ResourceLocator == null)
			{
				this.ResourceLocator = new DefaultResourceLocator();
			}

			// Layouts below version 4 use the attribute reader, with name correction below 3.1,
			// and Validate only reports an empty section list; version 4 and above go through the
			// serialization manager.
			if (this._xmlPersistVersion < 4m)
			{
				this.LoadXmlLayout(layoutDoc, this.NeedsNameCheck);
				errors = this.Validate();
			}
			else
			{
				errors = this.LoadLayout2(layoutDoc);
			}

			this.OnLayoutLoaded(EventArgs.Empty);
		}

		/// <summary>
		///  Specifies which table, view, or access method gets data from the data source.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_DataMember")]
		[Category("Data")]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataMemberUIEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string DataMember
		{
			get { return GetDataMember(); }
			set { SetDataMember(value); }
		}

		/// <summary>
		///  Occurs when the <see cref="DataSource">DataSource</see> changes.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_DataSourceChanged")]
		[Browsable(false)]
		public event EventHandler DataSourceChanged;

		/// <summary>
		///  Data source for the report.
		/// </summary>
		[DescriptionKey("Desc_ChartControl_DataSource")]
		[Category("Data")]
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceUIEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeConverter("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.DataSourceTypeConverter, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
		public object DataSource
		{
			get { return GetDataSource(); }
			set { SetDataSource(value); }
		}

		/// <summary>
		/// Runs the report. 
		/// </summary>
		/// <param name="syncDocument">
		///  Set this value to <b>true</b> to make run operation syncronous.
		/// </param>
		public void Run(bool syncDocument)
		{
			// A license failure recorded at construction is rethrown on every run, and a disposed
			// report returns without doing anything.
			if (_licenseError != null)
				throw _licenseError;

			if (IsDisposed)
			{
				return;
			}

			RunImpl(syncDocument);
		}

		/// <summary>
		///  Restarts the report.
		/// </summary>
		public void Restart()
		{
			this.Restart(true);
		}

		/// <summary>
		///  Stops the report.
		/// </summary>
		public void Stop()
		{
			// Marks the report idle and resets ReportInfo controls; the data layer and the pages
			// already produced are left alone.
			if (this.Document != null)
			{
				this.Document.InProgress = false;
			}

			m_state = ReportState.Idle;
			this.ResetControlInfo();
		}

		/// <summary>
		/// Use to cancel pagination while in the process of creating report pages.
		/// </summary>
		public void Cancel()
		{
			// The flag stops the RunImpl loop and makes ProcessInit and ProcessPage take their
			// abort paths; pages already produced are cleared before OnCancel fires.
			m_bCancelFlag = true;
			Stop();
			m_bReportOutputReady = false;
			this.Document.Pages.Clear();

			OnCancel?.Invoke();
		}

		/// <summary>
		///  Gets the current page number.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_PageNumber")]
		[Browsable(false)]
		public int PageNumber
		{
			// m_nCurPage is zero-based, so the first page reports 1.
			get { return m_nCurPage + 1; }
		}

		/// <summary>
		///  Gets or sets the report's layout action.
		/// </summary>
		[Browsable(false)]
		[DescriptionKey("Desc_ActiveReport_LayoutAction")]
		public LayoutAction LayoutAction
		{
			get { return (LayoutAction)m_layoutAction; }
			set { m_layoutAction = (byte)value; }
		}

		/// <summary>
		///  Describes the current state of the report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_State")]
		[Browsable(false)]
		public ReportState State
		{
			get { return m_state; }
		}

		/// <summary>
		/// Page set from outside through SetCurrentPage; ProcessPage tracks its own page in
		/// m_currentPage.
		/// </summary>
		internal GrapeCity.ActiveReports.Document.Section.Page m_page;

		/// <summary>
		///  Gets the current active page.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_CurrentPage")]
		[Browsable(false)]
		public GrapeCity.ActiveReports.Document.Section.Page CurrentPage
		{
			get { return m_currentPage; }
		}

		/// <summary>
		///  Occurs before seeking the report to another row.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_FetchData")]
		public event FetchEventHandler FetchData;

		/// <summary>
		///  Occurs when the report starts.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_ReportStart")]
		public event EventHandler ReportStart;

		/// <summary>
		///  Occurs when the report ends.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_ReportEnd")]
		public event EventHandler ReportEnd;

		/// <summary>
		///  Occurs when a new page starts.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_PageStart")]
		public event EventHandler PageStart;

		/// <summary>
		///  Occurs when a page ends.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_PageEnd")]
		public event EventHandler PageEnd;

		/// <summary>
		///  Occurs after report initialization starts with <see cref="Run()">Run</see>.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_DataInitialize")]
		public event EventHandler DataInitialize;

		/// <summary>
		///  Occurs while the report is being printed.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_PrintProgress")]
		public event EventHandler PrintProgress
		{
			add
			{
				// Each subscription change asks the document to update its printer; the public
				// constructor forwards the document's event through PrintProgressEventHandler to
				// these handlers.
				_printProgress += value;
				this.Document.UpdatePrinter();
			}
			remove
			{
				_printProgress -= value;
				this.Document.UpdatePrinter();
			}
		}

		/// <summary>
		///  Occurs while the printing is aborted due to the user abort request.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_PrintAborted")]
		public event EventHandler PrintAborted
		{
			add
			{
				// Same pattern as PrintProgress: subscribers are kept here and the document's
				// printer is updated on each change.
				_printAborted += value;
				this.Document.UpdatePrinter();
			}
			remove
			{
				_printAborted -= value;
				this.Document.UpdatePrinter();
			}
		}

		/// <summary>
		///  Occurs if there is no data to display in a sectioned report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_NoData")]
		public event EventHandler NoData;

		/// <summary>
		/// Indicates whether report settings have been changed.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_IsDirty")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsDirty
		{
			get { return _isDirty; }
			set
			{
				// Changed fires on every assignment, including when the value does not change and
				// when it is set to false.
				_isDirty = value;
				Changed?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		///   Gets or sets the value to determine if the Parameter input window is shown.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_ShowParameterUI")]
		[DefaultValue(true)]
		[Category("Appearance")]
		public bool ShowParameterUI
		{
			get { return m_bShowParamUI; }
			// Setting this also marks the report dirty; LoadXmlLayout restores it from the
			// ShowParamUI attribute.
			set { m_bShowParamUI = value; IsDirty = true; }
		}

		/// <summary>
		///   Occurs when the parameter input window is closed.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_ParameterUIClosed")]
		public event ParameterUIClosedHandler ParameterUIClosed;

		/// <summary>
		///   Raises the <see cref="ParameterUIClosed">ParameterUIClosed</see> event for a report.
		/// </summary>
		/// <param name="cancelled">Set this value to <b>true</b> to cancel the running report.</param>
		public void RaiseParameterUIClosed(bool cancelled)
		{
			// Raised with the caller's cancelled flag; nothing happens when no handler is
			// attached.
			if (ParameterUIClosed != null)
			{
				ParameterUIClosed(this, cancelled);
			}
		}

		/// <summary>
		///   Gets a collection of parameter objects.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SectionReportModel.ParameterCollection Parameters => GetParameters();

		/// <summary>
		///  Adds an assembly to the externally-located assemblies for the report.
		/// </summary>
		/// <param name="assembly">The assembly to be added into the report.</param>
		public void AddAssembly(Assembly assembly)
		{
			// These assemblies are exposed through ExternalAssemblyList; ResetScripts clears them
			// and Clone copies them.
			_externalAssemblyList.Add(assembly);
		}

		private CultureInfo _cultureInfo;

		/// <summary>
		///	Gets or sets the culture that is used for localization formatting.
		///	</summary>
		///	<value>
		///	Default is <b>null</b>, which means current Windows culture will be used.
		///	</value> 
		[DefaultValue(null)]
		[DescriptionKey("CulturePropertyDescription")]
		[TypeConverter(typeof(AR.TypeConverters.CultureStringConverter))]
		[Category("Data")]
		[Localizable(true)]
		public CultureInfo Culture
		{
			get { return _cultureInfo; }
			set
			{
				// Compared by reference, so an equal but distinct instance is still validated and
				// stored; neutral cultures are rejected, and null means GetCurrentCulture clones
				// the current culture.
				if (value != _cultureInfo)	// Compare by reference
				{
					if (value != null && value.IsNeutralCulture)
						throw new ArgumentException(Resources.ERROR_INVALID_CULTURE);

					_cultureInfo = value;
				}
			}
		}

		internal GraphicsCache GcGraphicsCache
		{
			get
			{
				// Created on first use and kept for the lifetime of the report.
				if (_gcGraphicsCache == null)
				{
					_gcGraphicsCache = new GraphicsCache2();
				}

				return _gcGraphicsCache;
			}
		}
		private GraphicsCache _gcGraphicsCache;

		internal static IConfigurationManager ConfigurationManager
		{
			get
			{
				// Shared by all reports and created on first use.
				if (_configurationManager == null)
				{
					_configurationManager = new ReportingConfiguration(null);
				}

				return _configurationManager;
			}
		}
		private static volatile IConfigurationManager _configurationManager;

		static SectionReport()
		{
			// Embedded resources are registered for every platform; the native services are
			// fetched only on Windows in a fully trusted AppDomain.
			EmbeddedResourceManager.InjectTo(typeof(Resources));
			if (!PlatformInfo.IsWindows || !AppDomain.CurrentDomain.IsFullyTrusted)
				return;
			WinCoreTools.GetServices(out UiService, out WinFormsService,
			  out RichTextService, out GdiChartRenderer, out OleRenderer, out CustomControlRenderer);
		}

		internal static HashSet<Assembly> AssembliesFromConfig
		{
			get
			{
				// Double-checked locking: the set is built once under the lock from the configured
				// data providers' types, and later calls return the cached set.
				if (_assembliesFromConfig != null)
					return _assembliesFromConfig;

				lock (_lock)
				{
					if (_assembliesFromConfig != null)
						return _assembliesFromConfig;

					var assemblies = new HashSet<Assembly>();
					try
					{
						foreach (var assemblyName in ConfigurationManager.DataProviders.Select(x => x.AssemblyQualifiedName))
						{
							if (assemblyName != null)
							{
								// Types that fail to resolve or throw are skipped, and a failure
								// while enumerating providers keeps whatever was collected so far.
								try
								{
									var type = Type.GetType(assemblyName);
									var assembly = type != null ? type.Assembly : null;
									if (assembly != null)
									{
										assemblies.Add(assembly);
									}
								}
								catch {}
							}
						}
					} catch{}

					_assembliesFromConfig = assemblies;
				}

				return _assembliesFromConfig;
			}
		}

		private static readonly object _lock = new object();
		private static HashSet<Assembly> _assembliesFromConfig;

		/// <summary>
		/// One global style sheet per thread, created lazily by GlobalStyleSheet.
		/// </summary>
		[ThreadStatic]
		private static MivoVia.StyleSheet globalStyleSheet;

		internal IFieldsCache FieldsCache
		{
			get
			{
				// Created on first use; SetDataSource resets it so cached fields follow the new
				// data source.
				return _fieldsCache ?? (_fieldsCache = new ReportFieldsCache(this));
			}
		}
		private IFieldsCache _fieldsCache;

		private void InitServices()
		{
			IPrinterService printerService;
			// The default printer service is used off Windows, in partial trust, or when the
			// Windows service is unavailable.
			if (!PlatformInfo.IsWindows || !AppDomain.CurrentDomain.IsFullyTrusted)
			{
				printerService = DefaultPrinterService.Instance;
			}
			else
			{
				var service = WinCoreTools.GetPrinterService();
				printerService = service ?? DefaultPrinterService.Instance;
			}

			PrinterService = printerService;
			// A Windows printer already attached to the document is handed to the service when it
			// supports Windows printers.
			if (this.Document.Printer.WinPrinter != null)
				(PrinterService as IWinPrinterService)?.Init(this.Document.Printer.WinPrinter);

			// The metrics provider depends on platform and compatibility mode, so it is rebuilt
			// whenever services are initialized.
			InitMetricsProvider();
		}

		private void InitMetricsProvider()
		{
			var oldMetricsProvider = MetricsProvider;
			// Only GDI mode on Windows uses the native metrics factory; other cases use
			// DefaultDrawingFactory with the document's font resolver.
			var metricsFactory = PlatformInfo.IsWindows && CompatibilityMode==CompatibilityModes.GDI ?
				WinCoreTools.GetRTextMetricsFactory() : null;
			try
			{
				MetricsProvider = (metricsFactory ?? new DefaultDrawingFactory(()=>this.Document.FontResolver)).CreateMetricsProvider();
			}
			catch
			{
				// If creating the provider throws, a text metrics provider is built directly over
				// the resolver's fonts, or the global fonts when no resolver is set.
				var fonts =
					(this.Document.FontResolver == null
						? (IFontsFactory) GlobalFonts.Fonts
						: new FontResolverAdapter(this.Document.FontResolver));
				MetricsProvider = new TextMetricsProvider(fonts,
					new TextMetricsProvider.TextSettings {LineBreaking = SettingsExtensions.LineBreaking});
			}
			// The previous provider is disposed only when it was actually replaced, so a shared
			// instance is not disposed while still in use.
			if(MetricsProvider != oldMetricsProvider)
				(oldMetricsProvider as IDisposable)?.Dispose();
		}

		private void SetResourceLocatorUri(string path, bool isAbsolute = true)
		{
			if (string.IsNullOrEmpty(path))
				return;

			// A trailing separator makes the URI treat the last segment as a folder; "C:\reports/"
			// becomes "C:\reports\" and "C:\reports" gets a "\" appended.
			if (path[path.Length - 1] != Path.DirectorySeparatorChar)
				path = path.TrimEnd(Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

			// A parsable path updates the existing locator's base or creates one; an unparsable
			// path leaves any locator as it is, creating a default one only when none exists.
			if (Uri.TryCreate(path, isAbsolute ? UriKind.Absolute : UriKind.RelativeOrAbsolute, out var uri))
			{
				if (this.ResourceLocator == null)
					this.ResourceLocator = new DefaultResourceLocator(uri);
				else
					this.ResourceLocator.BaseUri = uri;
				return;
			}

			if (this.ResourceLocator == null)
				this.ResourceLocator = new DefaultResourceLocator();
		}

		protected internal GrapeCity.ActiveReports.Core.Document.ITextLayoutService TextLayout { get { return this.Document.TextLayoutService; } }
		protected internal GrapeCity.ActiveReports.Core.Document.IImageConverterService ImageConverterService { get { return this.Document.ImageConverterService; } }
		/// <summary>
		/// Chosen by InitServices; Restart and ProcessInit use it to compute PrinterPageSettings.
		/// </summary>
		internal IPrinterService PrinterService { get; private set; }
		internal ITextMetricsProvider MetricsProvider
		{
			get { return _metricsProvider; }
			private set
			{
				// Listeners are notified on every assignment, including the null assigned during
				// disposal.
				_metricsProvider = value;
				MetricsProviderChanged?.Invoke();
			}
		}
		/// <summary>
		/// Computed by Restart and ProcessInit; ProcessPage and CalcBoundaries fall back to
		/// defaults when reading it throws.
		/// </summary>
		internal PrinterPageSettings PrinterPageSettings { get; set; }

		private event EventHandler _printProgress;
		private event EventHandler _printAborted;

		/// <summary>
		///  Occurs when credentials for a database connection are required.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event Data.Internal.LocateCredentialsEventHandler LocateDataSourceCredentials;

		/// <summary>
		///  Sets the function used to resolve data source credentials.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetCredentialsResolver(Func<object, string, LoginPasswordCredentials> resolver)
		{
			// TryGetCredentials and OnSubreportLocateCredentials call the resolver only when
			// neither credential event has a handler.
			_resolver = resolver;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IList<DataProviderInfo> DataProviders { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ScriptExecutionPolicy ScriptExecutionPolicy { get; set; }

		internal event Action MetricsProviderChanged;

		/// <summary>
		/// Gets or sets the report path that overrides the base path for this report and all subreports.
		/// </summary>
		/// <value>The report bin path.</value>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string BinPath { get; set; }

		/// <summary>
		/// Filled by FillCrossSectionControlList and rendered through the page-added handler that
		/// ProcessInit attaches.
		/// </summary>
		internal IList<SectionLineBase> CrossSectionControls { get { return _crossSectionControls; } }

		internal static MivoVia.StyleSheet GlobalStyleSheet
		{
			get
			{
				// Each thread gets its own instance, created on first access.
				if (globalStyleSheet == null)
				{
					globalStyleSheet = new MivoVia.StyleSheet(true);
				}

				return globalStyleSheet;
			}
		}

		/// <summary>
		/// Per-thread queue of MasterReport flags that pairs BeginInit/EndInit across a master
		/// report and the report that inherits from it.
		/// </summary>
		[ThreadStatic]
		private static Queue<bool> _masterReportQueue;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Queue<bool> CurrentMasterReportQueue
		{
			// Created lazily per thread; EndInit checks the field directly, so it throws if the
			// queue was never touched on this thread.
			get { return _masterReportQueue ?? (_masterReportQueue = new Queue<bool>()); }
			set { _masterReportQueue = value; }
		}

		internal int DelayedPagesCount
		{
			get
			{
				// Zero after disposal, when the page manager has been released.
				if (delayedPages == null)
					return 0;
				return this.delayedPages.PageCount;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsSerializing
		{
			get { return isSerializing; }
			set
			{
				// Set by LoadXmlLayout while it reads a layout, and back to false when it
				// finishes.
				if (this.isSerializing != value)
				{
					this.isSerializing = value;
				}
			}
		}

		internal bool ValidateSiteName(IComponent comp, string value)
		{
			// Returns false when another component in the site's container already uses the name;
			// without a site or container any name passes.
			if (this.site != null)
			{
				if (this.site.Container != null)
				{
					foreach (IComponent siteComponent in this.site.Container.Components)
					{
						if (siteComponent != comp && siteComponent.Site != null && siteComponent.Site.Name == value)
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		[DescriptionKey("Desc_Event_OnCancel")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event Action OnCancel;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsDisposed => _disposed;

		protected virtual void Dispose(bool disposing)
		{
			// Cleanup runs only once; later calls merely set the disposed flag again.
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
						// Section change handlers are unhooked before the collection is disposed,
						// so disposal cannot call back into this report.
						foreach (SectionReportModel.Section section in m_sections)
						{
							section.Controls.Changed -= this.OnControlsChanged;
						}

						m_sections.Changed -= this.OnSectionsChanged;
						m_sections.Dispose();
						m_sections = null;
					}

					if (m_dataLayer != null)
					{
						m_dataLayer.Dispose();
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

					// The processor is left in place when this report runs as a subreport.
					if (m_process != null && !this.IsSubReport())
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
						m_parameters.Cleared -= this.OnParametersCleared;
						m_parameters = null;
					}

					// The loader is released only when it implements IDisposable; other loaders
					// stay referenced.
					if (m_assemblyLoader is IDisposable disposable)
					{
						disposable.Dispose();
						m_assemblyLoader = null;
					}

					// Disposed fires after the report's own collections have been released but
					// before the metrics provider is disposed.
					if (Disposed != null)
					{
						Disposed(this, EventArgs.Empty);
					}

					(MetricsProvider as IDisposable)?.Dispose();
					MetricsProvider = null;
				}
			}
			// Set even when disposing is false, so Run and RunAndSaveDocument stop after any call
			// to Dispose.
			_disposed = true;
		}

		/// <summary>
		/// Occurs during <see cref="SectionReport">SectionReport</see> disposal.
		/// </summary>
		[Browsable(false)]
		[DescriptionKey("Desc_ActiveReport_Disposed")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler Disposed;

		ISite IComponent.Site
		{
			// Setting the site is what enables the designer-only paths in naming, script language,
			// data source lookup and component tray writing.
			get { return site; }
			set { site = value; }
		}

		private string GetName()
		{
			// The site's name overwrites the local name on each read, so designer renames are
			// picked up.
			if (site != null)
			{
				name = site.Name;
			}

			return name;
		}

		private void SetName(string value)
		{
			// With a site, the new name must be a valid identifier before the site is renamed; the
			// local field is updated either way.
			if (site != null && name != value)
			{
				if (!IdentifierValidator.IsValidLanguageIndependentIdentifier(value))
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
		///  The URI location of the Report Server associated with this report.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Server reports are no longer supported")]
		public string ReportServerUri { get; set; }

		private string name;

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		MivoVia.StyleSheet IStyleSheetProvider.StyleSheet
		{
			get { return _styleSheet; }
		}

		/// <summary>
		///  Applies the current styles to the controls of all sections.
		/// </summary>
		public void InvalidateStyles()
		{
			// Does nothing until the StyleSheet wrapper exists; otherwise it pushes the wrapper's
			// styles to the controls of every section.
			if (styleSheet != null)
			{
				foreach (SectionReportModel.Section section in Sections)
				{
					section.Controls.SetStyleSheet(styleSheet.Styles);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal ReportDataLayer DataLayer()
		{
			// Null when the data layer is not a ReportDataLayer or has been disposed.
			return m_dataLayer as ReportDataLayer;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OpenDataLayer()
		{
			// Opens without credentials; ProcessInit opens with credentials from TryGetCredentials
			// instead.
			m_dataLayer.Open(null, null);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CloseDataLayer()
		{
			m_dataLayer.Close();
		}

		/// <summary>
		///   Gets the shared StyleSheet object associated with the report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_StyleSheet")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SectionReportModel.StyleSheet StyleSheet
		{
			get
			{
				// Both sheets are created on demand; the public wrapper wraps the internal sheet
				// that persistence reads and writes.
				if (_styleSheet == null)
				{
					_styleSheet = new MivoVia.StyleSheet(true);
				}

				if (styleSheet == null)
				{
					styleSheet = new SectionReportModel.StyleSheet(_styleSheet);
				}

				return styleSheet;
			}
			private set
			{
				// Replacing the wrapper immediately reapplies styles to all section controls.
				styleSheet = value;
				this.InvalidateStyles();
			}
		}

		private SectionReportModel.StyleSheet styleSheet;

		/// <summary>
		///  The version of the report running.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_Version")]
		[Browsable(false)]
		public string Version
		{
			get { return "20.2.1.0"; }
		}

		/// <summary>
		/// The sheet that persistence reads and writes; XMLReadStyleSheet and LoadXmlLayout can
		/// replace it with a new default instance.
		/// </summary>
		internal MivoVia.StyleSheet _styleSheet;

		/// For design only, for attributes only
		private float m_printWidth;

		/// Collection of sections
		private SectionCollection m_sections;

		/// <summary>
		///  The event that is raised when a section is added to the report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_SectionAdded")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event SectionEventHandler SectionAdded;

		/// <summary>
		///  The event that is raised when a section is removed from the report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_SectionRemoved")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event SectionEventHandler SectionRemoved;

		/// <summary>
		///  The event that is raised when a section is going to be removed from the report.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_SectionRemoving")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event SectionEventHandler SectionRemoving;

		internal void OnSectionAdded(SectionEventArgs sectionEventArgs)
		{
			this.SectionAdded?.Invoke(this, sectionEventArgs);
		}

		internal void OnSectionRemoved(SectionEventArgs sectionEventArgs)
		{
			this.SectionRemoved?.Invoke(this, sectionEventArgs);
		}

		internal void OnSectionRemoving(SectionEventArgs sectionEventArgs)
		{
			this.SectionRemoving?.Invoke(this, sectionEventArgs);
		}

		/// <summary>
		///  Determines whether this report has a script.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool HasScript => !string.IsNullOrWhiteSpace(m_script) ||
								 !string.IsNullOrWhiteSpace(m_scriptGlobalCode);

		/// <summary>
		///  Serialized form of the printer settings.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public byte[] PrinterSettings
		{
			// Comes straight from the document's printer settings.
			get { return this.Document.PrinterSettings; }
		}

		/// <summary>
		///  Retrieve the <see cref="FieldCollection">fields</see> from the data source.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public GrapeCity.ActiveReports.Data.FieldCollection GetFields(string userid = null, string password = null)
		{
			// Returns null after disposal, when the data layer has been released.
			return m_dataLayer?.GetFields(userid, password);
		}

		internal bool TryGetCredentials(object dataSource, string origin, out string userId, out string password)
		{
			// Only a DbDataSource that needs credentials goes on to ask for them; any other
			// source, or none, returns false with both values null.
			var source = dataSource as DbDataSource;

			if (source == null || source.CredentialsMode == CredentialsMode.NoCredentials ||
				(source.CredentialsMode == CredentialsMode.ReadFromFile && !source.NeedsToSetCredentials()))
			{
				userId = null;
				password = null;
				return false;
			}

			var found = false;
			userId = password = null;
			// LocateCredentials takes precedence over LocateDataSourceCredentials, which takes
			// precedence over the resolver; true means one of them ran, even if it supplied no
			// values.
			if (LocateCredentials != null)
			{
				var args = new Chart.Designer.LocateCredentialsEventArgs(dataSource, string.Empty, Resources.DefaultCredentialsPrompt, origin);
				LocateCredentials(this, args);
				userId = args.UserName;
				password = args.Password;
				found = true;
			}
			else if (LocateDataSourceCredentials != null)
			{
				var info = new DataSourceCredentials(source.ProviderName, source.ConnectionString);
				var args = new Data.Internal.LocateCredentialsEventArgs(info, string.Empty, Resources.DefaultCredentialsPrompt, origin);
				LocateDataSourceCredentials(this, args);
				userId = info.UserName;
				password = info.Password;
				found = true;
			}
			else if (_resolver != null)
			{
				var credentials = _resolver(dataSource, origin);
				userId = credentials.Login;
				password = credentials.Password;
				found = true;
			}

			return found;
		}

		internal void OnSubreportLocateCredentials(object sender, Chart.Designer.LocateCredentialsEventArgs args)
		{
			// Requests from subreports follow the same precedence, with results written back into
			// the caller's event arguments.
			if(args?.DataSource == null)
				return;
			if (LocateCredentials != null)
			{
				LocateCredentials(sender, args);
			}
			else if (LocateDataSourceCredentials != null && args.DataSource is IDbConnectionProperties info)
			{
				var dbInfo = new DataSourceCredentials(info.ProviderName, info.ConnectionString);
				var eventArgs = new Data.Internal.LocateCredentialsEventArgs(dbInfo, args.ReportPath, args.PromptText, args.Name);
				LocateDataSourceCredentials(this, eventArgs);
				args.UserName = dbInfo.UserName;
				args.Password = dbInfo.Password;
			}
			else if (_resolver != null)
			{
				var credentials = _resolver(args.DataSource, args.Name);
				args.UserName = credentials.Login;
				args.Password = credentials.Password;
			}
		}

		internal bool OnCheckNamedItem(string name)
		{
			// XML data sources answer directly; other sources check data and calculated fields
			// without credentials, then parameters.
			if (this.DataSource is XMLDataSource)
			{
				return ((XMLDataSource)this.DataSource).FieldExists(name);
			}

			var fields = this.AllFieldsInternal();
			if (fields == null)
			{
				return false;
			}

			if (!fields.Contains(name) && this.Parameters[name] == null)
			{
				return false;
			}

			return true;
		}

		internal void OnGetNamedValue(string name, out object result)
		{
			// XML sources read the field without further fallback; otherwise fields take
			// precedence over parameters.
			result = null;
			if (this.DataSource is XMLDataSource)
			{
				result = ((XMLDataSource) this.DataSource).Field(name, false);
				return;
			}

			var fields = this.AllFieldsInternal();
			if (fields == null && this.Parameters.Count == 0)
			{
				return;
			}

			var field = fields?[name];
			if (field != null)
			{
				// An unbound field with no value yields its default value; bound fields return
				// their value as is.
				result = field.type == GrapeCity.ActiveReports.Data.Field.Type.Unbound
					? (field.Value ?? field.DefaultValue)
					: field.Value;
			}
			else
			{
				// A parameter with a null value falls back to its default value; an unknown name
				// leaves the result null.
				var parameter = this.Parameters[name];
				result = (parameter == null) ? null : parameter.Value;
				if (result == null && parameter != null)
				{
					result = parameter.DefaultValue;
				}
			}

			// Database nulls reach scripts and expressions as plain null.
			if (result is DBNull)
			{
				result = null;
			}
		}

		private System.String m_scriptLang;

		/// <summary>
		///  Gets or sets the string that will provide a background picture to the report.
		/// </summary>
		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.PictureUIEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
			"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DescriptionKey("Desc_ActiveReport_Watermark")]
		[Category("Appearance")]
		[Browsable(true)]
		[DisplayName("Watermark")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[TypeConverter(typeof(AR.TypeConverters.ImageBase64Converter))]
		[DefaultValue("")]
		public String WatermarkBase64String
		{
			get
			{
				// An empty string stands for no watermark, matching the property's default value.
				if (m_watermark != null)
					return m_watermark.ImageBase64String;
				return "";
			}
			set
			{
				// Any non-empty string creates the picture if needed and loads the image; null or
				// empty removes the watermark.
				if (value != null && value.Length > 0)
				{
					IsDirty = true;
					if (m_watermark == null)
						m_watermark = new Picture() {m_theReport = this};
					m_watermark.ImageBase64String = value;
				}
				else
					m_watermark = null;
			}
		}

		[Obsolete("This method has been deprecated.")]
		public void AddControlLicense(string className, string license)
		{
		}

		/// <summary>
		///  Gets or sets the expression error message to display on errors.
		/// </summary>
		[DescriptionKey("Desc_ActiveReport_ExpressionErrorMessage")]
		[DefaultValue(null)]
		[Browsable(true)]
		public string ExpressionErrorMessage
		{
			get { return expressionErrorMessage; }
			set
			{
				expressionErrorMessage = value;
				IsDirty = true;
			}
		}

		private void SetScriptLanguage(string value)
		{
			// Setting the current language again returns early, keeping the existing references
			// and custom namespaces.
			if (m_scriptLang == value)
			{
				return;
			}

			var language = value;
			// "VBScript" is mapped to "VB.NET", so older layouts keep loading.
			if (value == @"VBScript")
				language = "VB.NET";

			m_scriptLang = language;

			// Outside a designer an unsupported language throws with an invalid-report code;
			// inside a designer it falls back to C#.
			if (m_scriptLang != "C#" && m_scriptLang != "VB.NET")
			{
				if (site == null)
				{
					var ex = new ReportScriptException(string.Format(Resources.ARException7, m_scriptLang));
					ex.ErrorCode = ReportProcessingError.InvalidReport;
					throw ex;
				}
				else
				{
					m_scriptLang = "C#";
				}
			}

			// References are rebuilt for the new language, which drops any custom namespaces added
			// earlier.
			this._scriptReferences = ScriptReferences.Create(this.m_scriptLang);
		}

		/// <summary>
		/// 	<para><b>Not used anymore</b></para>
		/// </summary>
		[Obsolete("Not used anymore")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UseEvidence { get; set; }

		private XmlDocument GetXMLStyleSheet()
		{
			// Loads the empty styles skeleton and appends the current styles through
			// WriteXMLStyleSheet.
			var doc = new XmlDocument();
			var xmlReaderSettings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null,
			};

			using (var xrdr = XmlReader.Create(new StringReader(ACTIVEREPORTSSTYLES), xmlReaderSettings))
				doc.Load(xrdr);

			WriteXMLStyleSheet(doc);

			return doc;
		}

		internal void SaveStyles(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ReportException(Resources.Desc_ActiveReport_WriteIsNull);
			}
			// A null writer is rejected before the document is built.
			GetXMLStyleSheet().Save(writer);
		}

		internal void LoadStyles(XmlReader reader)
		{
			var doc = new XmlDocument();
			doc.Load(reader);

			var element = doc.DocumentElement;
			// Styles are read only from the root's first child; an empty root throws.
			if (element.ChildNodes.Count < 1)
			{
				throw new Exception(Resources.Desc_ActiveReport_LoadStyleError);
			}
			XMLReadStyleSheet(element.ChildNodes[0]);

			// Also need to update the current stylesheet as well.
			this.StyleSheet = new SectionReportModel.StyleSheet(this._styleSheet);
		}

		/// <summary>
		///  Instructs the report to save its layout to disk.
		/// </summary>
		/// <param name="fileName">The xml file name to save the report to.</param>
		[Obsolete("This method has been deprecated. Please, use SaveLayout(XmlWriter) method instead")]
		public void SaveLayout(string fileName)
		{
			// Delegates to the format overload, which saves the layout and moves the resource base
			// to the file's folder.
			SaveLayout(fileName, RpxFormat.Arnet);
		}

		/// <summary>
		///  Instructs the report to save itself to disk.
		/// </summary>
		/// <param name="fileName">Xml file name specifiying name of rpx file.</param>
		/// <param name="rpxFormat">Rpx format version. Default is Arnet.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This method has been deprecated.  RpxFormat.Arnet3 format has been deprecated.  Report will be saved to Arnet Format.")]
		public void SaveLayout(string fileName, RpxFormat rpxFormat)
		{
			// Both formats produce the same layout; afterwards relative resources resolve against
			// the saved file's folder, and a relative folder is accepted as a relative URI.
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ReportException("Can't save report layout. Output file name is not specified");
			}

			switch (rpxFormat)
			{
				case RpxFormat.Arnet:
				case RpxFormat.Arnet3:
					var layoutDoc = new XmlDocument();
					this.SaveXmlLayout(layoutDoc);
					layoutDoc.Save(fileName);
					var path = new FileInfo(fileName).DirectoryName;
					SetResourceLocatorUri(path, Path.IsPathRooted(path));
					break;

				default:
					throw new InvalidEnumArgumentException("rpxFormat");
			}
		}

		/// <summary>
		///  Instructs the report to save its layout to a stream.
		/// </summary>
		/// <param name="stream">The stream to save the report to.</param>
		[Obsolete("This method has been deprecated. Please, use SaveLayout(XmlWriter) method instead")]
		public void SaveLayout(Stream stream)
		{
			SaveLayout(stream, RpxFormat.Arnet);
		}

		/// <summary>
		///  Instructs the report to save itself to a stream.
		/// </summary>
		/// <param name="stream">Output stream.</param>
		/// <param name="rpxFormat">Rpx format version. Default is Arnet.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This method has been deprecated.  RpxFormat.Arnet3 has been deprecated.  Report will be saved to Arnet Format.")]
		public void SaveLayout(Stream stream, RpxFormat rpxFormat)
		{
			if (stream == null)
			{
				throw new ReportException("Can't save report layout. Output file stream is null");
			}

			switch (rpxFormat)
			{
				case RpxFormat.Arnet:
				case RpxFormat.Arnet3:
					{
						var layoutDoc = new XmlDocument();
						this.SaveXmlLayout(layoutDoc);
						// The layout is written as UTF-16; the writer is not disposed, so the
						// caller's stream stays open.
						layoutDoc.Save(new XmlTextWriter(stream, System.Text.Encoding.Unicode));
					}

					break;

				default:
					throw new InvalidEnumArgumentException("rpxFormat");
			}
		}

		/// <summary>
		///    The event raised after the report layout has been loaded.
		/// </summary>
		[Browsable(false)]
		[DescriptionKey("Desc_ActiveReport_LayoutLoaded")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler LayoutLoaded;

		/// <summary>
		///    The event raised before the report layout has been loaded.
		/// </summary>
		[Browsable(false)]
		[DescriptionKey("Desc_ActiveReport_LayoutLoading")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler LayoutLoading;

		private bool NeedsNameCheck
		{
			// Layouts older than 3.1 go through component name correction before loading.
			get { return _xmlPersistVersion < 3.1m; }
		}

		/// <summary>
		///  Instructs the report to load its layout from disk.
		/// </summary>
		/// <param name="fileName">The xml file to load the report from.</param>
		[Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead")]
		public void LoadLayout(string fileName)
		{
			ArrayList errors;
			LoadLayout(fileName, out errors);
		}

		/// <summary>
		///  Instructs the report to load itself from an Xml file.
		/// </summary>
		/// <param name="fileName">Xml file name to load report from.</param>
		/// <param name="errors">List of occured errors.</param>
		[Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead")]
		public void LoadLayout(string fileName, out ArrayList errors)
		{
			this.OnLayoutLoading(EventArgs.Empty);

			// The resource base moves to the layout's folder before reading, so relative resources
			// in the file resolve against it.
			var directory = Path.GetDirectoryName(fileName);
			SetResourceLocatorUri(directory, Path.IsPathRooted(directory));

			var settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null,
			};

			using (var reader = XmlReader.Create(fileName, settings))
			{
				var layoutDoc = this.LoadXmlDoc(reader);

				// Same version split as the XmlReader overload: below 4 the attribute reader with
				// validation, otherwise the serialization manager.
				if (this._xmlPersistVersion < 4m)
				{
					this.LoadXmlLayout(layoutDoc, this.NeedsNameCheck);
					errors = this.Validate();
				}
				else
				{
					errors = this.LoadLayout2(layoutDoc);
				}

				this.OnLayoutLoaded(EventArgs.Empty);
			}
		}

		/// <summary>
		///  Instructs the report to load its layout from a stream.
		/// </summary>
		/// <param name="stream">The stream to load the report from.</param>
		[Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead")]
		public void LoadLayout(Stream stream)
		{
			ArrayList errors;
			LoadLayout(stream, out errors);
		}

		/// <summary>
		///  Instructs the report to load itself from a stream.
		/// </summary>
		/// <param name="stream">Stream to load report from.</param>
		/// <param name="errors">List of occured errors.</param>
		[Obsolete("This method has been deprecated. Please, use LoadLayout(XmlReader) method instead")]
		public void LoadLayout(Stream stream, out ArrayList errors)
		{
			// A null stream is rejected before LayoutLoading fires.
			if (stream == null)
			{
				throw new ReportException("Can't load report layout - IO stream is null.");
			}

			this.OnLayoutLoading(EventArgs.Empty);

			var settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null,
				CloseInput = false,
			};

			// The stream reader leaves the original stream open.
			using (var reader = XmlReader.Create(new StreamReader(stream, System.Text.Encoding.Unicode, true, 1024 * 4, true), settings))
			{
				// The StreamReader is created with leaveOpen set and CloseInput is false, so the
				// caller's stream stays open.
				var layoutDoc = this.LoadXmlDoc(reader);

				if (this._xmlPersistVersion < 4m)
				{
					this.LoadXmlLayout(layoutDoc, this.NeedsNameCheck);
					errors = this.Validate();
				}
				else
				{
					errors = this.LoadLayout2(layoutDoc);
				}

				this.OnLayoutLoaded(EventArgs.Empty);
			}
		}

		private XmlDocument LoadXmlDoc(XmlReader reader)
		{
			var layoutDoc = new XmlDocument();
			layoutDoc.Load(reader);

			// Only the root's Version attribute is read here; the rest of the document is parsed
			// by the chosen loader.
			var nodes = layoutDoc.DocumentElement.Attributes;

			this._xmlPersistVersion = 0;
			var attr = nodes.GetNamedItem("Version");
			if (attr != null)
			{
				// Parsed with the invariant culture, so "3.6" reads the same everywhere; a missing
				// attribute leaves 0 and a non-numeric one throws.
				this._xmlPersistVersion = decimal.Parse(attr.Value, CultureInfo.InvariantCulture);
			}

			return layoutDoc;
		}

		/// <summary>
		///    Raises the LayoutLoading event.
		/// </summary>
		/// <param name="args">Object holding event arguments.</param>
		protected virtual void OnLayoutLoading(EventArgs args)
		{
			if (this.LayoutLoading != null)
			{
				this.LayoutLoading(this, args);
			}
		}

		/// <summary>
		///    Raises the LayoutLoaded event.
		/// </summary>
		/// <param name="args">Object holding event arguments.</param>
		protected virtual void OnLayoutLoaded(EventArgs args)
		{
			// Exceptions from LayoutLoaded handlers are swallowed, so a failing handler cannot
			// fail a load that already succeeded.
			try
			{
				if (this.LayoutLoaded != null)
				{
					this.LayoutLoaded(this, args);
				}
			}
			catch (System.Exception)
			{
			}
		}

		private ArrayList LoadLayout2(XmlDocument xmlDocument)
		{
			// Outside a designer the page settings are replaced with fresh defaults before
			// deserializing into this report.
			if (this.site == null)
				m_pageSettings = new PageSettings();
			var manager = new SerializationManager();
			var res = manager.Deserialize(this, xmlDocument);
			// Going through the Script setter clears any compiled engine, sets _scriptUpdated and
			// marks the report dirty.
			this.Script = ScriptFixer.FixScript(this.Script);
			// The collections are notified after deserialization so their listeners see the loaded
			// state.
			if (this.Sections != null)
				this.Sections.FireChanged();
			if (this.m_parameters != null)
				this.Parameters.FireLoadComplete();
			if (this.CalculatedFields != null)
				this.CalculatedFields.FireLoadComplete();

			return res;
		}

		internal void FillCrossSectionControlList(SectionCollection sections, bool isSubReport)
		{
			// The list is rebuilt from scratch, so controls from a previous run are not rendered
			// twice.
			CrossSectionControls.Clear();
			bool hasColumns = false;

			// Any detail section with more than one column changes how group header cross-section
			// controls are treated below.
			foreach (SectionReportModel.Section section in sections)
			{
				Detail d = section as Detail;
				if (d != null && d.ColumnCount > 1)
				{
					hasColumns = true;
					break;
				}
			}

			foreach (GrapeCity.ActiveReports.SectionReportModel.Section sec in sections)
			{
				// Subreports skip their page header, so no cross-section control starts there.
				if (isSubReport == true && sec.Type == SectionType.PageHeader)
				{
					continue;
				}

				for (int i = 0; i < sec.Controls.Count; ++i)
				{
					ARControl ctrl = sec.Controls[i];
					if (!ctrl.Visible)
						continue;
					CrossSectionControl crossSectionCtrl = ctrl as CrossSectionControl;
					if (crossSectionCtrl != null)
					{
						// A cross-section control runs from its section to the mirrored section,
						// such as a group header to its footer.
						var oppositeSection = GetOppositeSection(sections, sec);
						// With multiple columns, group header controls are skipped when either end
						// uses column layout.
						if (hasColumns && sec is GrapeCity.ActiveReports.SectionReportModel.GroupHeader && (sec.m_bColumnLayout || oppositeSection.m_bColumnLayout))
							continue;
						// Both ends are wrapped as section boundaries so the renderer can track
						// where each section starts and ends on the page.
						var sectionProxy = SectionBoundary.From(sec);
						var oppositeSectionProxy = SectionBoundary.From(oppositeSection);
						SectionLineBase ctrlCloner;
						if (ctrl is CrossSectionLine csl)
						{
							ctrlCloner = new LineSectionLine(sectionProxy,
								oppositeSectionProxy,
								csl.LineWeight,
								csl.LineStyle,
								csl.LineColor);
						}
						else if (ctrl is CrossSectionBox csb)
						{
							// Positions are checked before the box's size, corner radii, border
							// and colors are copied into the renderer.
							csb.VerifyPositions();
							ctrlCloner = new CrossSectionBoxBase(sectionProxy, oppositeSectionProxy,
								csb.Width,
								csb.Radius.Default.GetValueOrDefault() / 72 * 2,
								csb.Radius.TopLeft / 72 * 2,
								csb.Radius.TopRight / 72 * 2,
								csb.Radius.BottomRight / 72 * 2,
								csb.Radius.BottomLeft / 72 * 2,
								csb.LineWeight,
								csb.LineStyle,
								csb.LineColor,
								csb.BackColor,
								csb.CloseBorder);
						}
						else
							continue;
						// Only lines and boxes get a renderer; other cross-section controls were
						// skipped by the continue above.
						CrossSectionControls.Add(ctrlCloner);

						// Invisible markers carrying the renderer's identity are placed at the
						// start and end positions, one in each section, so rendering can find
						// where the control begins and ends.
						var startMarker = new ControlIdentityLine(ctrlCloner.Identity);
						startMarker.Location = crossSectionCtrl.Start;
						var endMarker = new ControlIdentityLine(ctrlCloner.Identity);
						endMarker.Location = crossSectionCtrl.End;
						sec.AddVirtualControl(startMarker);
						oppositeSection.AddVirtualControl(endMarker);
					}
				}
			}
		}

		private static SectionReportModel.Section GetOppositeSection(SectionCollection sections, SectionReportModel.Section header)
		{
			// Since we know the only types of sections we deal with here are Header and Footer types, 
			// Header&Footer types are mutally inclusive, we can do the following
			var idx = sections.Count - sections.IndexOf(header) - 1;
			return sections[idx];
		}

		internal void VerifyReportComponentName(IComponent component)
		{
			foreach (SectionReportModel.Section section in Sections)
			{
				// Names are compared case-insensitively against sections, controls, parameters,
				// calculated fields and the Components container; the component itself is skipped
				// by reference.
				if (string.Compare(GetComponentName(component), section.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
					if (component != section)
						throw new Exception(string.Format(Resources.DuplicateComponentNameException, section.Name));

				foreach (ARControl control in section.Controls)
				{
					if (GetComponentName(component).ToLower() == control.Name.ToLower())
					{
						if (component != control)
							throw new Exception(string.Format(Resources.DuplicateComponentNameException, control.Name));
					}
				}
			}

			foreach (SectionReportModel.Parameter parameter in Parameters)
			{
				if (string.Compare(GetComponentName(component), parameter.Key, StringComparison.InvariantCultureIgnoreCase) == 0)
					if (component != parameter)
						throw new Exception(string.Format(Resources.DuplicateComponentNameException, parameter.Key));
			}

			foreach (Data.Field field in CalculatedFields)
			{
				if (string.Compare(GetComponentName(component), field.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
					if (component != field)
						throw new Exception(string.Format(Resources.DuplicateComponentNameException, field.Name));
			}

			foreach (IComponent componentIn in Components.Components)
			{
				if (string.Compare(GetComponentName(component), componentIn.Site.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
					if (component != componentIn)
						throw new Exception(string.Format(Resources.DuplicateComponentNameException, componentIn.Site.Name));
			}
			return;
		}

		private string GetComponentName(IComponent component)
		{
			// Report model types use their own name or key; any other component falls back to its
			// site name, or an empty string when unsited.
			if (component is SectionReport)
				return (component as SectionReport).Name;
			if (component is SectionReportModel.Section)
				return (component as SectionReportModel.Section).Name;
			if (component is SectionReportModel.ARControl)
				return (component as SectionReportModel.ARControl).Name;
			if (component is SectionReportModel.Parameter)
				return (component as SectionReportModel.Parameter).Key;
			if (component is Data.Field)
				return (component as Data.Field).Name;
			if (component.Site != null)
				return component.Site.Name;
			return string.Empty;
		}

		private void SaveXmlLayout(XmlDocument layoutDoc)
		{
			var settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null,
			};

			// Starts from the empty layout skeleton, so earlier content in the target document is
			// replaced.
			using (XmlReader reader = XmlReader.Create(new StringReader(ACTIVEREPORTSLAYOUT), settings))
			{
				layoutDoc.Load(reader);
			}

			// Always writes 3.6, so reloading the saved file takes the attribute-based loader
			// path.
			layoutDoc.DocumentElement.WriteStringAttr("Version", 3.6m.ToString(CultureInfo.InvariantCulture));

			// Stored in twips at 1440 per inch; for example 6.5 inches is written as 9360.
			var printWidthTwips = m_printWidth * 1440f;
			layoutDoc.DocumentElement.WriteSingleAttr("PrintWidth", printWidthTwips);

			// Write the ExpressionErrorMessage
			if (this.expressionErrorMessage != null && this.expressionErrorMessage.Length > 0)
			{
				// Optional attributes such as this one, MaxPages, ReportServerUri, UserData and
				// culture are written only when set.
				layoutDoc.DocumentElement.WriteStringAttr("ExprError", this.expressionErrorMessage);
			}

			if (m_maxPages != 0)
			{
				layoutDoc.DocumentElement.WriteLongAttr("MaxPages", m_maxPages);
			}

			layoutDoc.DocumentElement.WriteStringAttr("DocumentName", this.m_document.Name);
			layoutDoc.DocumentElement.WriteStringAttr("ScriptLang", m_scriptLang);

			if (!string.IsNullOrEmpty(ReportServerUri))
			{
				layoutDoc.DocumentElement.WriteStringAttr("ReportServerUri", ReportServerUri);
			}

			if (m_userData != null)
			{
				layoutDoc.DocumentElement.WriteObjectAttr("UserData", m_userData);
			}

			if (m_bShowParamUI == false)
				layoutDoc.DocumentElement.WriteBoolAttr("ShowParamUI", m_bShowParamUI);

			layoutDoc.DocumentElement.WriteBoolAttr("MasterReport", masterReport);

			if (_cultureInfo != null)
			{
				layoutDoc.DocumentElement.WriteStringAttr("culture", _cultureInfo.Name);
			}

			// GDI is left implicit; LoadXmlLayout treats a missing attribute as GDI on Windows.
			if (this.CompatibilityMode != CompatibilityModes.GDI)
			{
				layoutDoc.DocumentElement.WriteStringAttr("CompatibilityMode", this.CompatibilityMode.ToString());
			}

			// Child elements are appended in a fixed order; the loader dispatches on element
			// names, so readers do not rely on this order.
			WriteXMLStyleSheet(layoutDoc);
			Sections.WriteXML(layoutDoc);
			WriteXMLComponentTray(layoutDoc);
			WriteXMLDataSource(layoutDoc);
			calculatedFields.WriteXML(layoutDoc);
			WriteXMLScript(layoutDoc, layoutDoc.DocumentElement, m_script);
			m_pageSettings.XMLWrite(layoutDoc);
			WriteXMLWatermark(layoutDoc);
			Parameters.WriteXml(layoutDoc);

			// Saving counts as the point where the report is no longer dirty, which also raises
			// Changed.
			IsDirty = false;
		}

		private void WriteXMLDataSource(XmlDocument layoutDoc)
		{
			// Nothing is written unless a data member is set or the source is one of the known
			// XML, CSV, JSON or database types.
			if (m_dataLayer.DataMember == null &&
				!(DataSource is XMLDataSource) &&
				!(DataSource is CsvDataSource) &&
				!(DataSource is JsonDataSource) &&
				!(DataSource is DbDataSource))
				return;
			XmlElement ds = layoutDoc.CreateElement("DataSources");
			layoutDoc.DocumentElement.AppendChild(ds);

			if (m_dataLayer.DataMember != null)
			{
				ds.SetAttribute("DataMember", m_dataLayer.DataMember);
			}

			// Persistable sources write their own content into the element; DataSet and DataView
			// are stored only by their site name, which XMLReadDataSources looks up again.
			if (DataSource is IXmlPersistable)
			{
				(DataSource as IXmlPersistable).XmlWrite(layoutDoc, ds);
			}
			else if (DataSource is System.Data.DataSet || DataSource is System.Data.DataView)
			{
				var component = DataSource as IComponent;
				if (component != null && component.Site != null)
					ds.SetAttribute("Name", component.Site.Name);
			}
		}

		private void WriteXMLStyleSheet(XmlDocument layoutDoc)
		{
			int cnt = _styleSheet.Count;
			var styleSheet = layoutDoc.CreateElement("StyleSheet");
			layoutDoc.DocumentElement.AppendChild(styleSheet);

			// The Normal rule is fetched once so that child styles parented to Normal can omit the
			// Parent attribute.
			var normalRule = _styleSheet.GetRuleByClassName("Normal");

			for (int i = 0; i < cnt; i++)
			{
				var rule = _styleSheet[i];
				var styleElement = layoutDoc.CreateElement("Style");

				var att = layoutDoc.CreateAttribute("Name");
				att.Value = rule.ClassName;
				styleElement.Attributes.Append(att);
				att = layoutDoc.CreateAttribute("Value");
				att.Value = rule.CSSText;
				styleElement.Attributes.Append(att);
				// A Parent attribute is written only for non-Normal parents; the reader attaches
				// Normal to styles that lack a parent and are not fully qualified.
				if (rule.ParentStyleSheetRule != null && rule.ParentStyleSheetRule != normalRule)
				{
					att = layoutDoc.CreateAttribute("Parent");
					att.Value = rule.ParentStyleSheetRule.ClassName;
					styleElement.Attributes.Append(att);
				}
				styleSheet.AppendChild(styleElement);
			}
		}

		private void WriteXMLScript(XmlDocument layoutDoc, XmlNode parent, string script)
		{
			// An empty or null script writes no element at all.
			if (script == null || script.Length == 0) return;

			XmlElement scriptNode;
			XmlCDataSection cdataSection;

			// The text is round-tripped through UTF-8 before being stored in a CDATA section under
			// a Script element.
			byte[] buf = System.Text.Encoding.UTF8.GetBytes(script);
			string rptdata = new string(System.Text.Encoding.UTF8.GetChars(buf));

			scriptNode = layoutDoc.CreateElement("Script");
			cdataSection = layoutDoc.CreateCDataSection(rptdata);

			scriptNode.AppendChild(cdataSection);
			parent.AppendChild(scriptNode);
		}

		private void WriteXMLWatermark(XmlDocument layoutDoc)
		{
			// Skipped when there is no picture or no image, so no Watermark3 element appears.
			if (m_watermark == null || m_watermark.Image == null) return;
			XmlElement wmNode;
			XmlCDataSection cdataSection;

			wmNode = layoutDoc.CreateElement("Watermark3");
			wmNode.WriteI4Attr("WatermarkAlignment", (Int32)m_watermarkAlignment);
			wmNode.WriteI4Attr("SizeMode", (Int32)m_watermarkSizeMode);
			wmNode.WriteStringAttr("WatermarkPrintOnPages", m_watermarkPrintOnPages);

			var ms = new MemoryStream();

			if (m_watermark.Image != null)
			{
				m_watermark.SaveWithMagic(ms);
			}

			// The stream is rewound so the codec encodes the image bytes from the start.
			ms.Seek(0, SeekOrigin.Begin);
			cdataSection = layoutDoc.CreateCDataSection(PlatformInfo.EncodedStreamCodec.Encode(ms, -1));

			wmNode.AppendChild(cdataSection);
			layoutDoc.DocumentElement.AppendChild(wmNode);
		}

		private void XMLReadWatermark(XmlNode node)
		{
			Int32 nAlignment = 0;
			// Missing attributes fall back to Center alignment and Clip size mode; the same
			// variable is reused as the target for both reads.
			if (node.ReadInt32("WatermarkAlignment", ref nAlignment))
				m_watermarkAlignment = (PictureAlignment)nAlignment;
			else
				m_watermarkAlignment = PictureAlignment.Center;

			if (node.ReadInt32("SizeMode", ref nAlignment))
				m_watermarkSizeMode = (SizeModes)nAlignment;
			else
				m_watermarkSizeMode = SizeModes.Clip;

			m_watermarkPrintOnPages = null;
			node.ReadString("WatermarkPrintOnPages", ref m_watermarkPrintOnPages);

			string sData = node.ReadCDataUTF8();
			// An element with no data disposes and removes any existing watermark.
			if (sData == null || sData.Length == 0)
			{
				m_watermark?.Dispose();
				m_watermark = null;
				return;
			}

			using (var data = PlatformInfo.EncodedStreamCodec.ConvertToStream(sData, 0))
			{
				if (m_watermark == null)
					m_watermark = new Picture() {m_theReport = this};

				// since the file may have been saved as arnet/magic
				if (data.Length > 0)
				{
					m_watermark.LoadWithMagic(data);
				}
			}
		}

		private float GetDefaultPrintWidth()
		{
			// The default comes from a resource string parsed with the invariant culture and
			// clamped to zero or more.
			float width = float.Parse(Resources.DefaultSectionReportPrintWidth, CultureInfo.InvariantCulture);
			if (width < 0f)
				width = 0f;
			return width;
		}

		private void LoadXmlLayout(XmlDocument layoutDoc, bool checkNames)
		{
			// The flag stays set while the layout is read and is cleared at the end.
			this.IsSerializing = true;

			if (checkNames)
			{
				// Older layouts get their component names checked and corrected in the XML before
				// anything is read.
				ComponentNameValidator.ValidateAndCorrectComponentNames(layoutDoc);
			}

			XmlElement root = layoutDoc.DocumentElement;
			XmlAttributeCollection nodes = root.Attributes;
			XmlNode node;
			this._xmlPersistVersion = 0;
			node = nodes.GetNamedItem("Version");
			if (node != null)
			{
				this._xmlPersistVersion = decimal.Parse(node.Value, CultureInfo.InvariantCulture);
			}

			// Several attributes are applied through property descriptors, so the public setters
			// run with their validation and dirty marking.
			PropertyDescriptorCollection prps = TypeDescriptor.GetProperties(this);

			node = nodes.GetNamedItem("PrintWidth");
			// The width is reset to the default first, so a file without PrintWidth does not keep
			// a previous value; the stored twips are divided by 1440 to get inches.
			m_printWidth = GetDefaultPrintWidth();
			if (node != null)
			{
				float printWidthTwips = float.Parse(node.Value, CultureInfo.InvariantCulture);
				printWidthTwips /= 1440f;
				PropertyDescriptor prp_printWidth = prps["PrintWidth"];
				if (prp_printWidth != null)
					prp_printWidth.SetValue(this, printWidthTwips);
			}

			// allow for nonexistence of these attributes
			expressionErrorMessage = null;
			node = nodes.GetNamedItem("ExprError");
			if (node != null)
			{
				this.expressionErrorMessage = node.Value;
			}

			m_maxPages = 0;
			node = nodes.GetNamedItem("MaxPages");
			if (node != null)
			{
				long lngVal = long.Parse(node.Value);
				PropertyDescriptor prp = prps["MaxPages"];
				// Through the MaxPages setter, a negative stored value throws ArgumentException.
				if (prp != null)
					prp.SetValue(this, lngVal);
			}

			m_document.Name = Resources.DefaultSectionReportDocumentName;
			node = nodes.GetNamedItem("DocumentName");
			if (node != null)
			{
				m_document.Name = node.Value;
			}

			m_scriptLang = Resources.DefaultSectionReportScriptLanguage;
			node = nodes.GetNamedItem("ScriptLang");
			if (node != null)
			{
				string strVal = node.Value;
				// Through ScriptLanguage, so "VBScript" is mapped and unsupported names throw or
				// fall back as in SetScriptLanguage.
				PropertyDescriptor prp = prps["ScriptLanguage"];
				if (prp != null)
					prp.SetValue(this, strVal);
			}

			// Load the report Server Path if one was set
			node = nodes.GetNamedItem("ReportServerUri");
			if (node != null)
			{
				this.ReportServerUri = node.Value;
			}

			m_userData = null;
			node = nodes.GetNamedItem("UserData");
			if (node != null)
			{
				this.m_userData = node.Value;
			}

			m_bShowParamUI = true;
			node = nodes.GetNamedItem("ShowParamUI");
			// The presence of the attribute alone turns the parameter prompt off; its value is not
			// read.
			if (node != null)
			{
				PropertyDescriptor prp = prps["ShowParameterUI"];
				if (prp != null)
					prp.SetValue(this, false);
			}

			node = nodes.GetNamedItem("MasterReport");
			if (node != null)
			{
				PropertyDescriptor prp = prps["MasterReport"];
				if (prp != null)
				{
					// "0" means false and any other value means true.
					if (node.Value == "0")
						prp.SetValue(this, false);
					else
						prp.SetValue(this, true);
				}
			}

			node = nodes.GetNamedItem("culture");
			// The culture is always assigned, so a file without the attribute resets it to null.
			PropertyDescriptor prp2 = prps["Culture"];
			if (prp2 != null)
			{
				CultureInfo cultureInfo = null;
				if (node != null && !String.IsNullOrEmpty(node.Value))
				{
					cultureInfo = new CultureInfo(node.Value);
				}

				prp2.SetValue(this, cultureInfo);
			}

			// The mode is applied only on Windows, and services are reinitialized only when the
			// mode actually changed.
			node = nodes.GetNamedItem("CompatibilityMode");
			if (node != null && PlatformInfo.IsWindows)
			{
				var compatibilityMode = this.Document.CompatibilityMode;
				this.Document.CompatibilityMode =
					(CompatibilityModes) Enum.Parse(typeof(CompatibilityModes), node.Value, true);
				if (compatibilityMode != this.Document.CompatibilityMode)
					InitServices();
			}
			else if (PlatformInfo.IsWindows)
			{
				var oldCompatibilityMode = this.Document.CompatibilityMode;
				// No node indicates an old RPX, always set to GDI compatibility mode
				this.Document.CompatibilityMode = CompatibilityModes.GDI;
				if (oldCompatibilityMode != this.Document.CompatibilityMode)
					InitServices();
			}

			// Styles and section controls are cleared before the child elements are read, so the
			// layout replaces the current content instead of merging with it.
			_styleSheet.Clear();
			foreach (SectionReportModel.Section section in m_sections)
			{
				section.Controls.Clear();
			}

			string script = string.Empty;
			m_pageSettings = null;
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

			// Setting the data source goes through SetDataSource, which raises DataSourceChanged
			// and resets the fields cache.
			this.DataSource = null;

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

			bool stylesFound = false;

			// Existing section components are destroyed so the Sections element can rebuild them.
			m_sections.DestroyComponents();

			// Only element children are read, each by name; unknown elements are ignored.
			for (int i = 0; i < root.ChildNodes.Count; ++i)
			{
				node = root.ChildNodes[i];
				if (node.NodeType == XmlNodeType.Element)
				{
					switch ( ((XmlElement) node).Name )
					{
						case "StyleSheet":
						{
							XMLReadStyleSheet(node);
							stylesFound = true;
						}
						break;
						case "Sections":
						{
							if (m_sections == null)
								m_sections = new SectionCollection(this);
							m_sections.ReadXml(node);
						}
						break;
						case "Script":
						{
							script = XMLReadScript(node);
						}
						break;
						case "PageSettings":
						{
							m_pageSettings.XMLRead(node);
						}
						break;
						case "Watermark3":
						{
							XMLReadWatermark(node);
						}
						break;
						case "DataSources":
						{
							XMLReadDataSources(node);
						}
						break;
						case "CalculatedFields":
						{
							calculatedFields.XMLRead(node);
						}
						break;
						case "Parameters":
						{
							if (m_parameters == null)
								m_parameters = CreateParameterCollection();
							m_parameters.ReadXml(node);
						}
						break;
						case "ReportComponentTray":
						{
							this.XMLReadComponentTray(node);
						}
						break;
					}
				}
			}

			// fix up data for old rpx
			if (_xmlPersistVersion == 0.0M && !string.IsNullOrEmpty(script))
			{
				// Layouts without a version get old handler names renamed; for example
				// "OnReportStart" becomes "ActiveReport_ReportStart", the method name
				// RaiseReportStartScript calls.
				script = script.Replace("OnReportStart", "ActiveReport_ReportStart");
				script = script.Replace("OnReportEnd", "ActiveReport_ReportEnd");
				script = script.Replace("OnPageStart", "ActiveReport_PageStart");
				script = script.Replace("OnPageEnd", "ActiveReport_PageEnd");
				script = script.Replace("OnDataInitialize", "ActiveReport_DataInitialize");
				script = script.Replace("OnFetchData", "ActiveReport_FetchData");
				script = script.Replace("OnNoData", "ActiveReport_NoData");
			}
			// Every loaded script is normalized by ScriptFixer before it is assigned through the
			// Script property.
			script = ScriptFixer.FixScript(script);

			{
				var prp = prps["Script"];
				if (prp != null)
					prp.SetValue(this, script);
			}

			// A layout with no StyleSheet element gets a new default internal sheet.
			if (!stylesFound)
			{
				// If no styles loads up the default.
				this._styleSheet = new MivoVia.StyleSheet(true);
			}

			this.IsSerializing = false;
		}

		private void XMLReadDataSources(XmlNode node)
		{
			// The data member is set from the attribute, or cleared when the attribute is absent.
			if (node.Attributes.GetNamedItem("DataMember") != null)
			{
				m_dataLayer.DataMember = node.Attributes.GetNamedItem("DataMember").Value;
			}
			else
			{
				m_dataLayer.DataMember = null;
			}

			this.DataSource = null;
			m_dataLayer.Close();

			// A Name attribute means a component reference: outside a designer it is looked up in
			// Components, inside one in the designer host's container, and an empty name leaves
			// the source null.
			XmlNode nodeVal = node.Attributes.GetNamedItem("Name");
			if (nodeVal != null)
			{
				// find the corresponding dataset
				string dataSetName = nodeVal.Value;
				if (dataSetName == null || dataSetName == String.Empty)
					return;

				if (site == null)
				{
					this.DataSource = Components.Components[dataSetName];
				}
				else
				{
					IDesignerHost host = site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (host != null)
					{
						this.DataSource = host.Container.Components[dataSetName];
					}
				}
			}
			else
			{
				// Without a name the first child element holds a serialized provider, deserialized
				// with the report's DataProviders.
				if (node.ChildNodes.Count == 0)
					return;
				XmlNode datanode = node.ChildNodes[0];
				this.DataSource = ProviderSerializer.Deserialize(datanode, DataProviders);
				m_dataLayer.Close();
			}
		}

		private string XMLReadScript(XmlNode node)
		{
			// A missing CDATA section becomes an empty string, so callers never see null.
			string script = node.ReadCDataUTF8();
			if (script == null)
				script = string.Empty;
			return script;
		}

		private void XMLReadStyleSheet(XmlNode node)
		{
			_styleSheet.Clear();
			StyleSheetRule normalStyle = null;
			StyleSheetRule currentRule = null;

			bool isUpdatedDesigner = false;

			// The first named style must be Normal; if it is not, or the first node has no name,
			// the sheet is treated as edited in the designer and replaced with defaults.
			foreach (XmlNode styleNode in node.ChildNodes)
			{
				string name = null;
				XmlAttribute attr = styleNode.Attributes["Name"];
				if (attr != null)
					name = attr.Value;

				string value = null;
				attr = styleNode.Attributes["Value"];
				if (attr != null)
					value = attr.Value;

				// A Normal style saved with an empty value gets the CSS text of a default sheet's
				// Normal rule.
				if ("Normal".Equals(name, StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrEmpty(value))
				{
					value = new MivoVia.StyleSheet(true).GetRuleByClassName("Normal").CSSText;
				}

				string parent = null;
				attr = styleNode.Attributes["Parent"];
				if (attr != null)
					parent = attr.Value;

				if (name != null)
					currentRule = _styleSheet.Add(name, value, parent);
				if (normalStyle == null)
				{
					if (string.Compare("Normal", name, true, CultureInfo.InvariantCulture) == 0)
					{
						normalStyle = currentRule;
						// ToArgb of -1 is opaque white in ARGB; such a Normal background is turned
						// into transparent.
						if (normalStyle.BackColor == System.Drawing.Color.White || normalStyle.BackColor.ToArgb() == -1)
						{
							// Old reports used opaque white for transparent backgrounds.
							normalStyle.BackColor = System.Drawing.Color.Transparent;
						}
					}
					else
					{
						isUpdatedDesigner = true;
					}
				}
				else
				{
					// After Normal, each rule is linked to its named parent when one exists in the
					// sheet.
					currentRule.ParentStyleSheetRule = _styleSheet.GetRuleByClassNameOrNull(parent);

					// Styles that are not fully qualified inherit from the Normal style.
					if (!String.IsNullOrEmpty(value))
					{
						// A style without all base properties and without an explicit parent
						// inherits from Normal, reversing the writer's omission of Normal parents.
						if (!IsFullyQualifiedStyle(value))
						{
							if (parent == null)
								currentRule.ParentStyleSheetRule = _styleSheet.GetRuleByClassName("Normal");
						}
					}
				}

				if (isUpdatedDesigner)
					break;
			}

			if (isUpdatedDesigner)
			{
				//StyleSheet was updated in the designer - drop current stylesheet and load new one
				this._styleSheet = new MivoVia.StyleSheet(true);
			}
		}

		private bool IsFullyQualifiedStyle(string styleValue)
		{
			// Fully qualified means every base property name occurs in the CSS text; "font-size:
			// 10pt; color: Black" lacks the others and so is not.
			return baseStyles.All(x => styleValue.Contains(x));
		}

		/// <summary>
		/// The nine property names checked by IsFullyQualifiedStyle.
		/// </summary>
		private static string[] baseStyles = new String[]
			{"font-style", "text-decoration", "font-weight", "font-size", "color", "text-align", "vertical-align", "font-family", "ddo-char-set"};

		private void XMLReadComponentTray(XmlNode node)
		{
			// In a designer the host is passed to the serialization manager, so tray components
			// are created through it.
			IDesignerHost host = null;
			if (this.site != null)
			{
				host = this.site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			}

			SerializationManager manager = new SerializationManager(host);
			manager.ReadComponentTray(this, node);
		}

		private void WriteXMLComponentTray(XmlDocument layoutDoc)
		{
			// The component tray is written only when the report is sited in a designer host.
			if (this.site == null)
			{
				return;
			}

			IDesignerHost host = this.site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return;
			}

			XmlElement root = layoutDoc.CreateElement("ReportComponentTray");

			var manager = new SerializationManager(host);
			manager.NameTable = new Hashtable(host.Container.Components.Count);
			foreach (IComponent component in host.Container.Components)
			{
				// Report model components are only recorded in the name table; every other
				// component is checked for name clashes and serialized into the tray.
				if (component is SectionReport || component is SectionReportModel.Section ||
					component is SectionReportModel.ARControl || component is SectionReportModel.Parameter ||
					component is Data.Field)
				{
					if (!manager.NameTable.ContainsKey(component) && component.Site != null)
					{
						manager.NameTable[component] = component.Site.Name;
					}
				}
				else
				{
					this.VerifyReportComponentName(component);
					XmlNode node = manager.WriteComponentTray(layoutDoc, component);
					if (node != null)
					{
						root.AppendChild(node);
					}
				}
			}
			layoutDoc.DocumentElement.AppendChild(root);
		}

		private string GetDataMember()
		{
			// Returns an empty string once the data layer has been released.
			if (m_dataLayer == null)
			{
				return string.Empty;
			}

			return m_dataLayer.DataMember;
		}

		private void SetDataMember(string value)
		{
			// Only a real change marks the report dirty and raises DataSourceChanged, with null
			// event arguments.
			if (m_dataLayer.DataMember != value)
			{
				m_dataLayer.DataMember = value;
				IsDirty = true;

				if (DataSourceChanged != null)
				{
					DataSourceChanged(this, null);
				}
			}
		}

		private object GetDataSource()
		{
			// Returns null once the data layer has been released.
			if (m_dataLayer == null)
			{
				return null;
			}

			return m_dataLayer.DataSource;
		}

		private void SetDataSource(object value)
		{
			// Raises DataSourceChanged with null arguments and resets the fields cache when one
			// exists.
			if (m_dataLayer != value)
			{
				m_dataLayer.DataSource = value;
				IsDirty = true;

				if (DataSourceChanged != null)
				{
					DataSourceChanged(this, null);
				}

				if (_fieldsCache != null)
					_fieldsCache.Reset();
			}
		}

		/// <summary>
		///  Run the report.
		/// </summary>
		private void RunImpl(bool syncDocument)
		{
			// The run time is captured and a new page manager created before the ready check, so
			// even a skipped run updates both.
			RunDateTime = DateTime.Now; //set the time of the report creation
			delayedPages = new PageOutputManager(this.Document.Pages);

			if (m_bReportOutputReady)
				return;

			// In a designer, ReportInfo controls are reset before a run.
			if (site != null)
			{
				// cleanup the report for particular gui environment
				ResetControlInfo();
			}

			ProcessInit(false);

			// ProcessPage runs until the state leaves InProgress or Cancel sets the flag; in
			// synchronous mode pending UI messages are pumped before each page and after the run.
			while (m_state == ReportState.InProgress && !m_bCancelFlag)
			{
				if (syncDocument)
					WinFormsService?.DoEvents();
				ProcessPage();
			}

			// Runs even after a cancel or an abort, releasing shape locks and the data layer.
			ProcessClose();
			if (syncDocument)
				WinFormsService?.DoEvents();
		}

		internal void ResetControlInfo()
		{
			int count = (this.Sections != null) ? this.Sections.Count : 0;
			for (int secIndex = 0; secIndex < count; ++secIndex)
			{
				SectionReportModel.Section section = this.Sections[secIndex];
				int subcount = section.Controls.Count;
				for (int ctrlIndex = 0; ctrlIndex < subcount; ++ctrlIndex)
				{
					// Only ReportInfo controls carry per-run state to reset; other controls are
					// skipped.
					SectionReportModel.ReportInfo info = section.Controls[ctrlIndex] as SectionReportModel.ReportInfo;
					info?.Reset();
				}
			}
		}

		/// <summary>
		/// Accepts only nested pairs: optional report header, optional page header, any group
		/// headers, one detail, matching group footers, then page and report footers. For example
		/// RH, PH, GH, D, GF, PF, RF passes, while a missing GF or an empty collection throws.
		/// </summary>
		internal void VerifyReportIntegrity()
		{
			ReportException InvalidReport() =>
				new ReportException(Resources.ARException4) { ErrorCode = ReportProcessingError.InvalidReport };

			int index = 0;
			bool hasReportHeader = false;
			bool hasPageHeader = false;
			int numGroupHeaders = 0;
			int cnt = m_sections.Count;
			if (cnt > 0)
			{
				if (m_sections[index].Type == SectionType.ReportHeader)
				{
					hasReportHeader = true;
					index++;
				}

				if (index < cnt && m_sections[index].Type == SectionType.PageHeader)
				{
					hasPageHeader = true;
					index++;
				}

				for (; index < cnt && m_sections[index].Type == SectionType.GroupHeader; ++index)
				{
					numGroupHeaders++;
				}
			}

			// After the optional headers the next section must be the detail.
			if (cnt > 0 && m_sections[index].Type != SectionType.Detail)
			{
				throw InvalidReport();
			}

			index++;
			for (int i = 0; i < numGroupHeaders; ++i)
			{
				if (index >= cnt || m_sections[index].Type != SectionType.GroupFooter)
				{
					throw InvalidReport();
				}

				index++;
			}

			if (hasPageHeader)
			{
				if (index >= cnt || m_sections[index].Type != SectionType.PageFooter)
				{
					throw InvalidReport();
				}

				index++;
			}

			if (hasReportHeader)
			{
				if (index >= cnt || m_sections[index].Type != SectionType.ReportFooter)
				{
					throw InvalidReport();
				}

				index++;
			}

			// Any section left over after the expected footers makes the report invalid.
			if (index != cnt)
			{
				throw InvalidReport();
			}
		}

		/// <summary>
		///  Restart the report.
		/// </summary>
		public void Restart(bool applyPrinterSettings)
		{
			// Restart undoes a run: output is cleared, DataInitialize may fire again, the data
			// layer closes, and printer settings are recomputed, with the default service used if
			// the active one throws.
			Stop();

			m_bReportOutputReady = false;
			if (m_process != null)
			{
				m_process.m_bDataInitializeFired = false;
			}

			if (m_dataLayer != null)
			{
				m_dataLayer.Close();
			}

			this.Document.Pages.Clear();
			if (!IsSubReport())
			{
				try
				{
					this.PrinterPageSettings = PrinterService.ApplyPrinterSettings(this.PageSettings);
				}
				catch
				{
					this.PrinterPageSettings = DefaultPrinterService.Instance.ApplyPrinterSettings(this.PageSettings);
				}
			}

			// The next run prompts for parameters again.
			if (Parameters != null)
				Parameters.NeedsPrompt = true;
		}

		internal bool IsSubReport()
		{
			return m_bIsSubReport;
		}

		internal ReportProcessor2 Process
		{
			get { return this.m_process; }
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

		internal int GetRunningPageNo()
		{
			return m_nCurPage;
		}

		private void ProcessInit(bool bDelayedInit)
		{
			// The document is marked busy until ProcessPage, ProcessClose or an abort clears it.
			this.Document.InProgress = true;

			// define columns
			for (int i = 0; i < Sections.Count; ++i)
			{
				SectionReportModel.Section sec = Sections[i];
				if (sec.Type == SectionType.Detail)
				{
					m_detailSection = sec;
					break;
				}
			}

			m_state = ReportState.InProgress;

			// The script policy is decided once per run and used for the processor, the report
			// engine and the section scripts.
			var determineScriptAllowed = this.GetActualScriptExecutionPolicy();

			if (m_process == null)
				m_process = new ReportProcessor2(this, determineScriptAllowed);
			else
				m_process.ClearDrawingLog();

			// Pages added to the current page manager trigger rendering of cross-section controls;
			// RunImpl creates a new manager before each call.
			this.delayedPages.PageAdded += new PageOutputManager.PageAddedHandler(m_process.m_pageLayout.RenderCrossSectionControls);

			// Delayed initialization only flags the processor and stops here; the processor
			// completes the rest later.
			if (bDelayedInit)
			{
				m_process.m_bDelayedInit = true;
				return;
			}

			m_process.InitStep1();

			m_bCancelFlag = false;
			// ReportStart handlers run before scripts are compiled, and the script's start method
			// runs after; either may replace the script, which triggers a rebuild.
			RaiseReportStart();

			InitializeScriptEngine(determineScriptAllowed);
			_scriptUpdated = false;
			RaiseReportStartScript();
			if (_scriptUpdated)
				InitializeScriptEngine(determineScriptAllowed);

			// Subreports reuse the parent's printer settings; the default service is used if the
			// active one throws.
			if (!IsSubReport())
			{
				try
				{
					this.PrinterPageSettings = PrinterService.ApplyPrinterSettings(this.PageSettings);
				}
				catch
				{
					this.PrinterPageSettings = DefaultPrinterService.Instance.ApplyPrinterSettings(this.PageSettings);
				}
			}

			// The section order is checked before any data is opened; an invalid layout throws
			// from here.
			VerifyReportIntegrity();

			FillCrossSectionControlList(Sections, false);
			LockShape(true);

			// A cancel from ReportStart or its script skips the rest and reaches the abort path at
			// the end.
			if (!m_bCancelFlag)
			{
				// DataInitialize fires once per processor until Restart or RaiseReportEnd2 clears
				// the flag; a script replaced there is recompiled.
				if (!m_process.m_bDataInitializeFired)
				{
					m_process.m_bDataInitializeFired = true;
					_scriptUpdated = false;
					RaiseDataInitialize();
					if (_scriptUpdated)
						InitializeScriptEngine(determineScriptAllowed);
				}

				if (!m_bCancelFlag)
				{
					string userId;
					string password;

					try
					{
						// The report name is used as the credential origin, or "Report" when the
						// report has no name.
						TryGetCredentials(DataSource, string.IsNullOrEmpty(Name) ? "Report" : Name, out userId, out password);
						m_dataLayer.Open(userId, password);
						InitializeSectionScripts(determineScriptAllowed);

						// Parameters are prompted once and not again until Restart sets
						// NeedsPrompt.
						if (Parameters.NeedsPrompt)
						{
							ParamQuery.Build(this, string.Empty, false);
						}

						Parameters.NeedsPrompt = false;
					}
					catch
					{
						// On failure the data layer is closed, shapes are unlocked and the report
						// is aborted before the exception continues up.
						m_dataLayer.Close();
						this.ProcessFailure();
						throw;
					}

					// Page geometry is computed after the data layer opens; the processor is then
					// initialized with a width of at least PrintWidth.
					CalcBoundaries();

					// A top-level report whose margins leave negative printable height fails here;
					// subreports skip the check.
					if (!m_bIsSubReport && m_pageRect.Bottom - m_pageRect.Top < 0)
					{
						this.ProcessFailure();
						throw new ReportException(Resources.ARException5)
						{
							ErrorCode = ReportProcessingError.InvalidReport
						};
					}

					((IExecReport)m_process).SE_Initialize(null, userId, password, m_pageRect.X, m_pageRect.Y,
						Math.Max(m_pageRect.Right, m_pageRect.Left + m_process.BaseWidth), m_pageRect.Bottom);
					// Page counters start from zero for every run.
					m_nCurPage = 0;
					m_nProcessedPageCount = 0;
					return;
				}
			}

			// Reached only after a cancel; the same cleanup as ProcessFailure, without throwing.
			this.Document.InProgress = false;
			m_dataLayer.Close();
			LockShape(false);
			Abort();
		}

		// reset state after failure in the middle of init
		private void ProcessFailure()
		{
			// Leaves the report idle-safe after an initialization error: data closed, shapes
			// unlocked, state Completed, document no longer busy.
			m_dataLayer.Close();
			LockShape(false);
			Abort();
			this.Document.InProgress = false;
		}

		internal IExecReport GetIExecReport()
		{
			// When another report uses this one as a subreport, the processor is created in
			// delayed-init mode and the subreport flag set; an existing processor is returned as
			// is.
			if (m_process == null)
			{
				m_process = new ReportProcessor2(this, this.GetActualScriptExecutionPolicy());
				m_process.m_sections = this.Sections;
				m_process.m_bDelayedInit = true;
				m_bIsSubReport = true;

				this.delayedPages.PageAdded += new PageOutputManager.PageAddedHandler(m_process.m_pageLayout.RenderCrossSectionControls);
			}

			return this.m_process;
		}

		private void Abort()
		{
			// Completed ends the RunImpl loop at its next check.
			m_state = ReportState.Completed;
		}

		internal GrapeCity.ActiveReports.Document.Section.Margins GetCurrentPageMargins()
		{
			var margins = new GrapeCity.ActiveReports.Document.Section.Margins(this.PageSettings.Margins.Left, this.PageSettings.Margins.Top,
											this.PageSettings.Margins.Right, this.PageSettings.Margins.Bottom);
			// Without mirror margins the gutter always goes left; with them, even zero-based page
			// indexes get it on the left and odd ones on the right. With margins of 1 and a 0.5
			// gutter, page index 0 has left 1.5 and page index 1 has right 1.5.
			float gutter = m_pageSettings.Gutter;
			if (gutter != 0f)
			{
				// using a direct relationship between Mirror margins and actual page number
				if (!m_pageSettings.MirrorMargins || (m_nCurPage & 1) == 0) // Even page numbers are left-pages
					margins.Left += gutter;
				else
					margins.Right += gutter;
			}

			return margins;
		}

		private void ProcessPage()
		{
			ExecStatus status = ExecStatus.Init;
			if (m_process == null)
				return;

			// A null page from the document ends the report as completed.
			GrapeCity.ActiveReports.Document.Section.Page page = this.Document.CreatePage();
			m_currentPage = page;
			if (page == null)
			{
				m_state = ReportState.Completed;
				return;
			}

			int isLandscape;
			// If reading printer settings throws, the page keeps its default orientation.
			try
			{
				isLandscape = this.PrinterPageSettings.IsLandscape ? 1 : 0;
			}
			catch (Exception)
			{
				isLandscape = -1;
			}

			if (isLandscape == 1)
			{
				page.Orientation = PageOrientation.Landscape;
			}
			else if (isLandscape == 0)
			{
				page.Orientation = PageOrientation.Portrait;
			}

			// page size must be set before any control is rendered
			page.Width = m_canvasSize.Width;
			// Page size must be set before anything is rendered onto the page.
			page.Height = m_canvasSize.Height;

			if (!m_bCancelFlag)
			{
				GrapeCity.ActiveReports.Document.Section.Margins margins = null;
				// If margins cannot be computed the page is not rendered, and the report is
				// aborted at the end.
				try
				{
					margins = GetCurrentPageMargins();
					page.Margins.Left = margins.Left;
					page.Margins.Top = margins.Top;
					page.Margins.Right = margins.Right;
					page.Margins.Bottom = margins.Bottom;
				}
				catch (Exception)
				{
					margins = null;
				}

				// The watermark is drawn before the page content so the content is drawn over it;
				// the page index passed is the larger of the document and page manager counts.
				if (margins != null)
				{
					// render watermark if any
					if (CanRenderWatermark(Math.Max(this.Document.Pages.Count, this.delayedPages.PageCount)) && m_watermark != null)
					{
						// Margin Left plus Right adds the two margins because of how
						// CalcBoundaries packs them; the picture fills the space between the
						// margins.
						float width = m_canvasSize.Width - (m_margRect.Left + m_margRect.Right);
						float height = m_canvasSize.Height - (m_margRect.Bottom + m_margRect.Top);
						m_watermark.Size = new SizeF(width, height);
						m_watermark.PictureAlignment = m_watermarkAlignment;
						m_watermark.SizeMode = m_watermarkSizeMode;

						DrawCanvas r_can = new DrawCanvas(this.DeviceInfo, this.TextLayout, this.ImageConverterService, page);
						// The page is locked while drawing, as it is for content rendering and
						// output below.
						lock (page)
						{
							((IRenderableControl)m_watermark).Render(r_can, new PointF(m_margRect.Left, m_margRect.Top), 0, height);
						}
					}

					// The printable area is recomputed per page from the full paper rectangle,
					// because the gutter can move between left and right margins.
					RectangleF pageRect = m_pageOrigRect;
					try
					{
						margins = GetCurrentPageMargins();
						pageRect.X += margins.Left;
						pageRect.Y += margins.Top;
						pageRect.Width -= margins.Left + margins.Right;
						pageRect.Height -= margins.Top + margins.Bottom;
					}
					catch (Exception)
					{
						margins = null;
					}

					if (margins != null)
					{
						// The processor fills the page within the margins, using at least
						// PrintWidth as width, and reports via status whether the report completed
						// or was cancelled.
						lock (page)
						{
							((IExecReport)m_process).RenderPage(page, pageRect.Left, pageRect.Top,
								Math.Max(pageRect.Right, pageRect.Left + m_process.BaseWidth), pageRect.Bottom,
								ExecMode.IsStartOfPage, ref status);
						}

						// Unlicensed or trial use marks the first page and every page with output.
						if (m_nCurPage == 0 || m_process.m_bAnyOutputAtAll)
						{
							if (!(IsLicensed))
								page.PutCopyright(false);
						}

						// An event handler can cancel the report while the page is rendered, and
						// the processor check covers that.
						if (m_process == null)
							return; // the process can be cancelled from an event handler

						if (status != ExecStatus.Cancelled)
						{
							// Pages are kept only when they are the first page or received output;
							// an empty later page is dropped after grand totals are fixed up.
							if (m_nCurPage == 0 || m_process.m_bAnyOutputAtAll)
							{
								lock (page)
								{
									delayedPages.OutputPage(page);
								}

								this.ApplyUnboundTOCEntries();

								m_nCurPage++;
								// The processed count follows the current page only while it
								// trails by exactly one.
								if (m_nProcessedPageCount == m_nCurPage - 1)
									m_nProcessedPageCount++;
							}
							else
							{
								if (m_process.m_bAnyOutputAtAll)
								{
									m_process.FixUpGrandTotals();
								}
							}

							// The report ends on completion or once MaxPages is reached in either
							// count; with MaxPages 3 the third output page triggers the end.
							if (status == ExecStatus.Completed ||
								m_maxPages != 0 && (this.Document.Pages.Count >= m_maxPages || this.DelayedPagesCount >= m_maxPages))
							{
								// Stopping early at MaxPages fixes up group page counts before
								// grand totals are finalized.
								if (status != ExecStatus.Completed)
								{
									m_process.FixupGroupPageCounts(0x70000000u, -1, false);
								}

								m_process.FixUpGrandTotals();
								// Pages still held by the page manager are written out before the
								// report is marked Completed.
								delayedPages.Flush();
								m_state = ReportState.Completed;
								this.Document.InProgress = false;
								// The counter was already advanced past the last page, so it is
								// stepped back to point at it before ReportEnd.
								--m_nCurPage;
								RaiseReportEnd();
							}

							return;
						}
					}
				}
			}

			// cancelling the report
			this.Document.InProgress = false;
			// Reached after a cancel, failed margin computation or a Cancelled status: the data
			// layer closes, shapes unlock and the state becomes Completed.
			m_dataLayer.Close();
			LockShape(false);
			Abort();
		}

		internal void SetTOCActiveSection(SectionReportModel.Section section)
		{
		}

		internal void SetTOCInfo(int pageNum)
		{
		}

		internal void SetCurrentPage(GrapeCity.ActiveReports.Document.Section.Page page)
		{
			// Only stores the page; ProcessPage keeps its own current page in m_currentPage.
			m_page = page;
		}

		private void ProcessClose()
		{
			// Called once after the page loop; a later run sets the detail section again in
			// ProcessInit.
			LockShape(false);
			m_dataLayer.Close();
			m_detailSection = null;
			Document.InProgress = false;
		}

		internal void CalcBoundaries()
		{
			// Default paper size of 8.5 by 11 is used when printer settings are missing or throw;
			// landscape swaps width and height.
			var length1 = 8.5f;
			var length2 = 11f;
			try
			{
				if (!this.PrinterPageSettings.IsLandscape)
				{
					length1 = this.PrinterPageSettings.PaperWidth;
					length2 = this.PrinterPageSettings.PaperHeight;
				}
				else
				{
					length1 = this.PrinterPageSettings.PaperHeight;
					length2 = this.PrinterPageSettings.PaperWidth;
				}
			}
			catch (Exception)
			{
				length1 = 8.5f;
				length2 = 11f;
			}

			m_pageRect = new RectangleF(0, 0, length1, length2);

			m_margRect = RectangleF.Empty;
			var margins = GetCurrentPageMargins();
			m_margRect.X = margins.Left;
			m_margRect.Y = margins.Top;
			// Width and height hold differences so that Right and Bottom read back as the right
			// and bottom margins; left 1 and right 0.75 give X 1, Width -0.25, Right 0.75.
			m_margRect.Width = margins.Right - margins.Left;
			m_margRect.Height = margins.Bottom - margins.Top;

			m_pageOrigRect = m_pageRect;
			// Printable area is the paper minus all four margins, offset to the top-left margin.
			m_pageRect.Width -= m_margRect.Left + m_margRect.Right;
			m_pageRect.Height -= m_margRect.Top + m_margRect.Bottom;
			m_pageRect.Offset(m_margRect.Left, m_margRect.Top);

			float baseWidth = PrintWidth;
			// The processor receives PrintWidth as its base width before the canvas is sized.
			if (m_process != null)
				m_process.BaseWidth = baseWidth;
			// The canvas widens to fit the report: paper 8.5 with margins 1 and 1 and PrintWidth 7
			// gives 9, while PrintWidth 6 keeps 8.5.
			if (baseWidth + m_margRect.Left + m_margRect.Right > length1)
			{
				m_canvasSize.Width = baseWidth + m_margRect.Left + m_margRect.Right;
			}
			else
			{
				m_canvasSize.Width = length1;
			}

			m_canvasSize.Height = length2;
		}

		private void ApplyUnboundTOCEntries()
		{
		}

		private bool CanRenderWatermark(int pageNumber)
		{
			// No watermark image means nothing to render, whatever the page list says.
			if (this.Watermark == null)
				return false;

			// The default is to render on all pages.
			if (this.WatermarkPrintOnPages == null || this.WatermarkPrintOnPages.Length == 0)
				return true;

			System.Collections.ArrayList list = new System.Collections.ArrayList();
			// A page list that fails to parse disables the watermark on every page.
			if (!PlatformInfo.ParseCommaDelimitedPageList(this.WatermarkPrintOnPages, list))
			{
				return false;
			}

			// The page index is zero-based while the list holds page numbers, so index 4 is tested
			// as page 5.
			if (list.Contains(pageNumber + 1))
			{
				return true;
			}

			return false;
		}

		private void FormatSection(SectionReportModel.Section section)
		{
			// Fires the section's format event at the origin.
			section.FireFormat(this, new PointF(0, 0));
		}

		/// <summary>
		/// Raised from BeginInit and EndInit; the completed event tells listeners whether to use
		/// the local detail section.
		/// </summary>
		internal event EventHandler InitializationStarted;
		internal event EventHandler<InitializationCompletedEventArgs> InitializationCompleted;

		internal sealed class InitializationCompletedEventArgs : EventArgs
		{
			private readonly bool useLocalDetail;

			public InitializationCompletedEventArgs(bool useLocalDetail)
			{
				this.useLocalDetail = useLocalDetail;
			}

			public bool UseLocalDetail
			{
				get { return this.useLocalDetail; }
			}
		}

		internal bool OnFetchData(bool eof)
		{
			// FetchData handlers can change the end-of-data flag first, and the script's fetch
			// method can override it afterwards.
			FetchEventArgs eArgs = new FetchEventArgs(eof);
			if (FetchData != null)
				FetchData(this, eArgs);
			eof = eArgs.EOF;

			// execute scripting too
			if (m_scriptEngine != null)
			{
				bool isExecuted = false;
				object result = m_scriptEngine.ExecuteMethod("ActiveReport_FetchData", new object[] { eof }, out isExecuted);
				// The script's result counts only when the method ran and returned a bool.
				if (result is bool && isExecuted)
				{
					eof = (bool)result;
				}
			}

			return eof;
		}

		/// <summary>
		/// Initializes the script engine for the report.
		/// </summary>
		internal void InitializeScriptEngine(bool allowScripts)
		{
			// The old engine is cleared first; with scripts disallowed or no script present no new
			// engine is built and no named items are registered.
			m_scriptEngine?.Clear();

			var success = false;
			if (!allowScripts)
				return;

			if (this.HasScript)
			{
				this.m_scriptEngine = new ScriptEngine(DefaultScriptCompiler.Instance, AssemblyLoader);
				if (this.m_scriptEngine != null)
				{
					// Global code from AddCode is added as a module before the report script.
					List<string> script = new List<string>();
					if (m_scriptGlobalCode != null)
						script.Add(m_scriptGlobalCode);
					if (m_script != null)
						script.Add(m_script);

					// Any language other than "VB.NET", ignoring case, compiles as C#.
					m_scriptEngine.Language = ScriptLanguage.Equals("VB.NET", StringComparison.InvariantCultureIgnoreCase)
						? Language.VB : Language.CSharp;

					if (script != null)
					{
						foreach (string s in script)
						{
							m_scriptEngine.AddModule(s);
						}
					}
					if (this.ScriptReferences != null)
					{
						m_scriptEngine.AddReferences(this.m_scriptReferences);
					}

					// Debug mode and the root component are set before the engine is used.
					m_scriptEngine.SetEnableDebug(this.EnableScriptDebugging);
					m_scriptEngine.SetRootComponent(this);
					success = true;
				}
			}

			if (m_scriptEngine != null && success)
			{
				IList<string> nameCollection = new List<string>();

				// "rpt" is registered first, then named items, then sections with their controls;
				// the first owner of a name wins and later duplicates are skipped.
				m_scriptEngine.AddNamedItem("rpt", this.GetType(), this);
				nameCollection.Add("rpt");

				if (_namesItems != null)
				{
					foreach (var entry in _namesItems)
					{
						m_scriptEngine.AddNamedItem(entry.Key, entry.Value.GetType(), entry.Value);
						nameCollection.Add(entry.Key);
					}
				}

				foreach (SectionReportModel.Section sec in this.Sections)
				{
					var name = sec.Name;

					// A section with an empty or duplicate name is skipped together with all of
					// its controls.
					if (!string.IsNullOrEmpty(name) && !nameCollection.Contains(name))
					{
						m_scriptEngine.AddNamedItem(name, sec.GetType(), sec);
						nameCollection.Add(name);

						foreach (SectionReportModel.ARControl control in sec.Controls)
						{
							var controlName = control.Name;
							if (!string.IsNullOrEmpty(controlName) && !nameCollection.Contains(controlName))
							{
								m_scriptEngine.AddNamedItem(controlName, control.GetType(), control);
								nameCollection.Add(controlName);
							}
						}
					}
				}
			}
		}

		internal void InitializeSectionScripts(bool allowReadTypes)
		{
			// Every section builds its own script engine, using the report's policy.
			for (int i = 0; i < this.m_sections.Count; i++)
			{
				m_sections[i].InitializeScriptEngine(this, allowReadTypes);
			}
		}

		private bool GetActualScriptExecutionPolicy()
		{
			// Disabled always blocks; Configuration defers to the configuration, and a failure
			// reading it is treated as allowed; any other policy allows scripts.
			if (this.ScriptExecutionPolicy == ScriptExecutionPolicy.Disabled)
				return false;
			try
			{
				if (this.ScriptExecutionPolicy == ScriptExecutionPolicy.Configuration &&
					ConfigurationManager.GetScriptExecutionPolicy() == ScriptExecutionPolicy.Disabled)
					return false;
			}
			catch{}

			return true;
		}

		internal IAssemblyLoader AssemblyLoader
		{
			get
			{
				// A loader from the designer site's provider is preferred; otherwise a default
				// loader is created, and either is cached.
				return m_assemblyLoader ?? (m_assemblyLoader =
					(site?.GetService(typeof(Internal.IAssemblyLoaderProvider)) as Internal.IAssemblyLoaderProvider)
					?.GetAssemblyLoader() ?? new AssemblyLoader());
			}
		}

		internal void RaiseReportStart()
		{
			// The .NET event fires before the script method in each raiser below.
			if (ReportStart != null)
				ReportStart(this, new EventArgs());
		}

		internal void RaiseReportStartScript()
		{
			// Called separately from RaiseReportStart so ProcessInit can compile the script
			// between the two.
			if (m_scriptEngine != null)
				m_scriptEngine.ExecuteMethod("ActiveReport_ReportStart");
		}

		internal void RaiseReportEnd()
		{
			// Ends a top-level run; the script engine is cleared after its end method runs.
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
			// Keeps the script engine; for a subreport it also resets DataInitialize so the next
			// use fires it again.
			if (ReportEnd != null)
				ReportEnd(this, new EventArgs());
			if (m_scriptEngine != null)
				m_scriptEngine.ExecuteMethod("ActiveReport_ReportEnd");
			if (m_process != null && this.IsSubReport())
				m_process.m_bDataInitializeFired = false;
		}

		internal void RaisePageStart()
		{
			if (PageStart != null)
				PageStart(this, new EventArgs());
			if (m_scriptEngine != null)
				m_scriptEngine.ExecuteMethod("ActiveReport_PageStart");
		}

		internal void RaisePageEnd()
		{
			if (PageEnd != null)
				PageEnd(this, new EventArgs());
			if (m_scriptEngine != null)
				m_scriptEngine.ExecuteMethod("ActiveReport_PageEnd");
		}

		internal void RaiseDataInitialize()
		{
			if (DataInitialize != null)
				DataInitialize(this, new EventArgs());
			if (m_scriptEngine != null)
				m_scriptEngine.ExecuteMethod("ActiveReport_DataInitialize");
		}

		protected void PrintProgressEventHandler(object sender, EventArgs e)
		{
			// Forwards the document's print progress to this report's subscribers with the report
			// as sender.
			_printProgress?.Invoke(this, EventArgs.Empty);
		}

		protected void PrintAbortedEventHandler(object sender, EventArgs e)
		{
			_printAborted?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		///  Event that is raised when the report changes.
		/// </summary>
		[Browsable(false)]
		[DescriptionKey("Desc_ActiveReport_Changed")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler Changed;

		/// <summary>
		///		Raises the NoData event.
		///		</summary>
		internal void RaiseNoData()
		{
			// The script's NoData method is called with no arguments, and its execution result is
			// ignored.
			if (NoData != null)
				NoData(this, new EventArgs());
			if (m_scriptEngine != null)
			{
				bool isExecuted;
				object[] parameters = new object[] {};
				m_scriptEngine.ExecuteMethod("ActiveReport_NoData", parameters, out isExecuted);
			}
		}

		private void OnSectionsChanged(object sender, EventArgs e)
		{
			// Every section change marks the report dirty and subscribes the controls handler on
			// each current section.
			IsDirty = true;
			int cnt = m_sections.Count;
			for (int i = 0; i < cnt; i++)
			{
				m_sections[i].Controls.Changed += this.OnControlsChanged;
			}
		}

		private void OnControlsChanged(object sender, EventArgs e)
		{
			IsDirty = true;
		}

		private GrapeCity.ActiveReports.SectionReportModel.ParameterCollection GetParameters()
		{
			// Without a query provider the cached query is compared with itself, so existing
			// definitions are kept; with one, a changed query clears query-created parameters and
			// reparses.
			IParamQueryProvider iparams = DataSource as IParamQueryProvider;
			string paramQuery = (iparams == null) ? cachedParamQuery : iparams.ParamQuery;
			if (m_parameters == null || paramQuery != cachedParamQuery)
			{
				if (m_parameters == null)
					m_parameters = CreateParameterCollection();

				// only grab definitions if we need to
				if (iparams != null)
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
			// Writes a standalone version 3.6 layout document that holds only the parameters
			// element.
			SectionReportModel.Parameter[] parameters = new SectionReportModel.Parameter[this.Parameters.Count];
			for (int i = 0; i < parameters.Length; i++)
			{
				parameters[i] = this.Parameters[i];
			}

			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("ActiveReportsLayout"));
			doc.DocumentElement.WriteStringAttr("Version", 3.6m.ToString(CultureInfo.InvariantCulture));
			Parameters.WriteXml(doc);
			StringBuilder stringBuilder = new StringBuilder();
			doc.Save(new StringWriter(stringBuilder));
			return stringBuilder.ToString();
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal string SavePageSettingsAsXml()
		{
			// Writes a standalone version 3.6 layout document that holds only the page settings.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateElement("ActiveReportsLayout"));
			doc.DocumentElement.WriteStringAttr("Version", 3.6m.ToString(CultureInfo.InvariantCulture));
			this.PageSettings.XMLWrite(doc);
			StringBuilder stringBuilder = new StringBuilder();
			doc.Save(new StringWriter(stringBuilder));
			return stringBuilder.ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void SetParameter(string key, string value)
		{
			// Assigns the value through the parameter indexer.
			this.Parameters[key].Value = value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal void SetResourceLocatorBaseUri(string path)
		{
			SetResourceLocatorUri(path);
		}

		private SectionReportModel.ParameterCollection CreateParameterCollection()
		{
			// Clearing the collection resets the cached parameter query, so the next read reparses
			// it.
			SectionReportModel.ParameterCollection collection = new SectionReportModel.ParameterCollection(this);
			collection.Cleared += this.OnParametersCleared;
			return collection;
		}

		private void OnParametersCleared(object sender, EventArgs args)
		{
			cachedParamQuery = null;
		}

		internal void LockShape(bool bLock)
		{
			// Lock state is forwarded to the section collection; ProcessInit locks shapes for a
			// run, and close or abort unlocks them.
			if (m_sections != null)
				m_sections.LockShape = bLock;
		}

		internal DateTime RunDateTime { get; set; }
		internal IEnumerable<Assembly> ExternalAssemblyList { get { return _externalAssemblyList; } }

		private GrapeCity.ActiveReports.Data.FieldCollection calculatedFields;

		internal bool ValidateControlName(string baseName)
		{
			// A name must be non-empty, unused by any section or control with exact-case
			// comparison, and syntactically valid.
			if (baseName == null)
				return false;

			if (string.Empty == baseName)
				return false;

			// check sections
			for (int i = Sections.Count - 1; i >= 0; i--)
			{
				SectionReportModel.Section section = Sections[i];
				if (section.Name == baseName)
					return false;

				for (int j = section.Controls.Count - 1; j >= 0; j--)
				{
					SectionReportModel.ARControl control = section.Controls[j];
					if (control.Name != null && control.Name == baseName)
						return false;
				}
			}

			return ValidateNameSyntax(baseName);
		}

		internal static bool ValidateNameSyntax(string baseName)
		{
			// last syntax check
			int len = baseName.Length;

			if (len == 0)
				return false;

			// The first character must be a letter, letter-number or underscore; later ones may
			// also be digits, connectors, combining marks or format characters. "_total1" passes,
			// while "1total" and "my-field" fail.
			for (int i = 0; i < len; i++)
			{
				char ch = baseName[i];
				UnicodeCategory cat = CharUnicodeInfo.GetUnicodeCategory(ch);
				if (i == 0)
				{
					if (!(Char.IsLetter(ch)
						|| cat == UnicodeCategory.LetterNumber
						|| ch == '_')
						)
						return false;
				}
				else
				{
					if (!(Char.IsLetterOrDigit(ch)
						|| ch == '_'
						|| cat == UnicodeCategory.ConnectorPunctuation
						|| cat == UnicodeCategory.LetterNumber
						|| cat == UnicodeCategory.SpacingCombiningMark
						|| cat == UnicodeCategory.NonSpacingMark
						|| cat == UnicodeCategory.DecimalDigitNumber
						|| cat == UnicodeCategory.Format)
						)
					{
						return false;
					}
				}
			}

			return true;
		}

		private bool initializing;

		/// <summary>
		///    Indicates whether the SectionReport is in the process of initialization.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool Initializing
		{
			get { return initializing; }
		}

		void ISupportInitialize.BeginInit()
		{
			// Only a report with no sections outside initialization clears the per-thread master
			// queue.
			if (!initializing && Sections != null && Sections.Count == 0)
			{
				CurrentMasterReportQueue.Clear();
			}

			EventHandler eventHandler = this.InitializationStarted;

			if (eventHandler != null)
			{
				eventHandler(this, EventArgs.Empty);
			}
			// Styles are cleared at the start of initialization, before designer code adds them
			// back.
			this.StyleSheet.Clear();
			initializing = true;
		}

		void ISupportInitialize.EndInit()
		{
			if (!initializing) return;

			// EndInit without a matching BeginInit does nothing; the thread's queue must already
			// exist or initialization fails.
			initializing = false;
			if (_masterReportQueue == null)
			{
				throw new ReportException(Resources.MasterReportException);
			}

			CurrentMasterReportQueue.Enqueue(masterReport);
			bool useLocal = ValidateInheritance();

			var initializationCompletedHandler = this.InitializationCompleted;

			if (initializationCompletedHandler != null)
			{
				initializationCompletedHandler(this, new InitializationCompletedEventArgs(useLocal));
			}
		}

		private bool masterReport;

		[DescriptionKey("Desc_ActiveReport_MasterReport")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool MasterReport
		{
			get { return masterReport; }
			set
			{
				// Outside initialization the flag is kept only when the report is sited by a
				// non-designer site; any other case forces false.
				if (!initializing)
				{
					if (this.site != null)
					{
						if (this.site.ToString() != "GrapeCity.ActiveReports.Design.DesignerHost.DesignSite")
						{
							masterReport = value;
						}
						else
						{
							masterReport = false;
						}
					}
					else
					{
						masterReport = false;
					}
				}
				else
				{
					masterReport = value;
				}
			}
		}

		private static bool ValidateInheritance()
		{
			// More than one pending flag means inheritance cannot be resolved, so the queue is
			// cleared and initialization fails.
			if (CurrentMasterReportQueue.Count > 1)
			{
				CurrentMasterReportQueue.Clear();
				throw new ReportException(Resources.MasterReportException);
			}
			// A false flag is put back for the next report and means the local detail section is
			// used; a true flag is consumed.
			bool result = CurrentMasterReportQueue.Dequeue();
			if (result == false)
			{
				CurrentMasterReportQueue.Enqueue(false);
				return true;
			}

			return false;
		}

		private System.ComponentModel.Container reportComponents;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.ComponentModel.Container Components
		{
			get
			{
				// Created on demand; VerifyReportComponentName and the data source lookup search
				// it by name.
				if (reportComponents == null)
				{
					reportComponents = new System.ComponentModel.Container();
				}

				return reportComponents;
			}
		}

		internal bool IsDuplicateName(System.ComponentModel.IComponent component)
		{
			// Names are compared lowercased in the invariant culture; a component without a name
			// never counts as a duplicate.
			string compName = GetComponentName(component).ToLower(CultureInfo.InvariantCulture);
			string tmp = null;

			if (compName == string.Empty)
			{
				return false;
			}

			foreach (SectionReportModel.Section s in Sections)
			{
				tmp = s.Name;
				if (tmp != null)
					tmp = tmp.ToLower(CultureInfo.InvariantCulture);
				if (tmp == compName)
				{
					return true;
				}

				foreach (SectionReportModel.ARControl c in s.Controls)
				{
					tmp = c.Name.ToLower(CultureInfo.InvariantCulture);
					if (tmp != null)
						tmp = tmp.ToLower(CultureInfo.InvariantCulture);
					if (tmp == compName)
					{
						return true;
					}
				}
			}

			return false;
		}

		private void ValidateLicense()
		{
			// Called from the constructor; a LicenseException is kept for Run instead of failing
			// construction.
			try
			{
				// Validate the license.
				_license = GetLicense(this);
			}
			catch (LicenseException e)
			{
				_licenseError = e;
			}
		}

		private bool IsLicensed => LicenseChecker.IsLicensed(_license) && !LicenseChecker.IsTrial(_license);

		private License GetLicense(object obj)
		{
			License license = null;
			// The validation call runs inside a member-access assertion.
			AssertionHelper.ExecuteWithMemberAccessAssert(_ =>
				{
					license = LicenseManager.Validate(typeof(SectionReport), obj);
				});
			return license;
		}

		private ArrayList Validate()
		{
			// Only checks that sections exist; the returned list is the error output of the
			// loaders below version 4.
			var validationErrors = new ArrayList();
			if (this.Sections == null || this.Sections.Count == 0)
			{
				validationErrors.Add("Report does not contain sections");
			}

			return validationErrors;
		}

		internal CultureInfo GetCurrentCulture()
		{
			// Without an explicit culture, callers get a clone of the current culture.
			return _cultureInfo ?? (CultureInfo.CurrentCulture.Clone() as CultureInfo);
		}

		internal static bool IsRunning(SectionReport report)
		{
			// True only for a non-null report whose state is InProgress.
			return report != null && ReportState.InProgress == report.State;
		}

		/// <summary>
		/// Creates a deep copy of the <see cref="SectionReport"/> instance.
		/// </summary>
		/// <returns>Deep copy of the <see cref="SectionReport"/> instance.</returns>
		/// <remarks>
		///   Serialization is performed using XML, therefore cloning is limited to the report layout
		///   and the settings copied explicitly.
		/// </remarks>
		object ICloneable.Clone()
		{
			// Fills a new report from this one's layout and settings through Clone.
			SectionReport newReport = new SectionReport();

			Clone(newReport);

			return newReport;
		}

		/// <summary>
		/// Creates a deep copy of the <see cref="SectionReport"/>.
		/// </summary>
		/// <param name="clone">Target instance of the <see cref="SectionReport"/>.</param>
		protected void Clone(SectionReport clone)
		{
			// The layout is saved to memory and loaded into the clone; rich text boxes are flagged
			// while saving, and IsDirty is restored because saving clears it.
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
			{
				var isDirty = this.IsDirty;
				try
				{
					foreach (var section in this.Sections)
					{
						foreach (var control in ((GrapeCity.ActiveReports.SectionReportModel.Section)section).Controls)
						{
							var rich = control as GrapeCity.ActiveReports.SectionReportModel.RichTextBox;
							if (rich != null)
								rich.IsCloning = true;
						}
					}

					this.SaveLayout(stream);

					foreach (var section in this.Sections)
					{
						foreach (var control in ((GrapeCity.ActiveReports.SectionReportModel.Section)section).Controls)
						{
							var rich = control as GrapeCity.ActiveReports.SectionReportModel.RichTextBox;
							if (rich != null)
								rich.IsCloning = false;
						}
					}
				}
				finally
				{
					this.IsDirty = isDirty;
				}
				stream.Position = 0;

				// Runtime settings are copied before loading, so the loader already uses them, for
				// example DataProviders when reading a serialized data source.
				clone.ResourceLocator = this.ResourceLocator;
				clone.FontResolver = this.FontResolver;
				clone.DataProviders = this.DataProviders;
				clone.ScriptExecutionPolicy = this.ScriptExecutionPolicy;
				clone._resolver = this._resolver;
				clone.LocateCredentials = this.LocateCredentials;
				clone.LocateDataSourceCredentials = this.LocateDataSourceCredentials;

				using (var xmlReader = XmlReader.Create(stream))
					clone.LoadLayout(xmlReader);

				// Script state that is not part of the layout XML is copied after loading.
				clone._externalAssemblyList.AddRange(this._externalAssemblyList);
				if (this._namesItems != null)
					foreach (var kvp in this._namesItems)
						clone.AddNamedItem(kvp.Key, kvp.Value);
				if (!string.IsNullOrEmpty(this.m_scriptGlobalCode))
					clone.AddCode(this.m_scriptGlobalCode);
				if (this._scriptReferences != null)
					foreach (var customNamespace in this._scriptReferences.CustomNamespaces)
						clone._scriptReferences.CustomNamespaces.Add(customNamespace);
				if (this.m_scriptReferences != null && this.m_scriptReferences.Count > 0)
					clone.m_scriptReferences = new List<string>(this.m_scriptReferences);
				// Name, data binding and debug mode are applied last, since loading the layout
				// resets the data source.
				clone.Name = this.Name;
				clone.DataSource = this.DataSource;
				clone.DataMember = this.DataMember;
				clone.EnableScriptDebugging = this.EnableScriptDebugging;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static SectionDocument CreateSectionDocument()
		{
			// If the serializable document cannot be created, for example in partial trust, a
			// plain document is used.
			try
			{
				return CreateSerializableSectionDocument();
			}
			// Handles initialization issues when the AppDomain is not fully trusted
			catch (Exception)
			{
				return new SectionDocument();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static SectionDocument CreateSerializableSectionDocument()
		{
			// NoInlining keeps the reference to the serializable type in its own method, so a
			// failure loading it is thrown from inside the caller's try block.
			return new SerializableSectionDocument();
		}

		[Serializable]
		private class SerializableSectionDocument : SectionDocument, ISerializable
		{
			public SerializableSectionDocument()
			{
			}

			protected SerializableSectionDocument(SerializationInfo info, StreamingContext context)
				: base(info, context)
			{
			}

			[SecurityCritical]
			[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
			void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
			{
				// Serialization goes through the base document's GetObjectData.
				this.GetObjectData(info, context);
			}
		}

		private sealed class DefaultDrawingFactory : IMetricsProvider
		{
			private readonly Func<IFontResolver> _fonts;
			public DefaultDrawingFactory(Func<IFontResolver> fonts)
			{
				_fonts = fonts;
			}
			public ITextMetricsProvider CreateMetricsProvider()
			{
				// The font resolver is read when the provider is created, with the global fonts
				// used when none is set.
				var font = _fonts.Invoke();
				var fonts = (font == null
					? (IFontsFactory)GlobalFonts.Fonts
					: new FontResolverAdapter(font));

				var settings = new TextMetricsProvider.TextSettings();
				try
				{
					// If reading the line breaking setting throws, the default text settings are
					// kept.
					settings.LineBreaking = SettingsExtensions.LineBreaking;
				}
				catch{}
				
				return new TextMetricsProvider(fonts, settings);
			}
		}

		private sealed class DefaultPrinterService : IPrinterService
		{
			public static readonly IPrinterService Instance = new DefaultPrinterService();

			private DefaultPrinterService()
			{
			}

			public PrinterPageSettings ApplyPrinterSettings(PageSettings pageSettings)
			{
				// Known paper kinds use their standard size; custom kinds, or a known kind with a
				// zero dimension, use the explicit paper width and height.
				var size = (pageSettings.PaperKind == PaperKind.Custom)
					? SizeF.Empty
					: PageSettings.CalcKnownPaperSize(pageSettings.PaperKind);
				if (size.Width == 0 || size.Height == 0)
					size = new SizeF(pageSettings.PaperWidth, pageSettings.PaperHeight);
				return new PrinterPageSettings(pageSettings.Orientation == PageOrientation.Landscape,
											   size.Width, size.Height);
			}

			public bool IsLandscape(PageSettings pageSettings)
			{
				return pageSettings.Orientation == PageOrientation.Landscape;
			}
		}

		private sealed class DefaultScriptCompiler : IScriptCompiler
		{
			public static readonly IScriptCompiler Instance = new DefaultScriptCompiler();

			private DefaultScriptCompiler()
			{
			}

			#region IScriptCompiler Members
			private static bool TryCompile(Language language, string sourceCode, string[] references,
				IAssemblyLoader loader, out Assembly assembly, out IEnumerable<CompilationResult> compilationResults,
				bool enableDebug = false)
			{
				// A collection runs before each compile, before the code compiler is called.
				GC.Collect(); // assemblies with the same name may need to be compiled and loaded once again
				return CodeCompiler.TryCompile(language, sourceCode, references, loader, out assembly,
					out compilationResults, enableDebug);
			}

			bool IScriptCompiler.TryCompile(Language language, string sourceCode, string[] references, IAssemblyLoader loader,
				out Assembly assembly, out IEnumerable<CompilationResult> compilationResults, bool enableDebug)
			{
				return TryCompile(language, sourceCode, references, loader, out assembly, out compilationResults, enableDebug);
			}
			#endregion
		}

		/// <summary>
		/// Handlers set EOF to report whether the data is exhausted; OnFetchData returns the final
		/// value.
		/// </summary>
		public class FetchEventArgs : EventArgs
		{
			private bool eof;

			public FetchEventArgs(bool eof)
			{
				this.eof = eof;
			}

			public bool EOF
			{
				get { return this.eof; }
				set { this.eof = value; }
			}
		}

		/// <summary>
		///  Describes the processing state of a report.
		/// </summary>
		public enum ReportState : int
		{
			/// <summary>
			/// RunImpl loops while InProgress; Completed is set by Abort or at the end of the last
			/// page, and Stop returns to Idle.
			/// </summary>
			Idle = 0,
			InProgress = 1,
			Completed = 2,
		}

		/// <summary>
		///  Determines the rpx format that should be used.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public enum RpxFormat : int
		{
			/// <summary>
			/// Both values produce the same layout output in the SaveLayout overloads.
			/// </summary>
			[EditorBrowsable(EditorBrowsableState.Never)]
			Arnet,
			[EditorBrowsable(EditorBrowsableState.Never)]
			Arnet3
		}
	}
}
