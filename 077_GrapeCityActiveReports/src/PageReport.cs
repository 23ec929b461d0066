using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Registry;
using System.Text.Json;
using System.Linq.Expressions;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports
{
	using IServiceContainer = System.ComponentModel.Design.IServiceContainer;
	/// <summary>
	/// A class wrapping a page report.
	/// </summary>
	[LicenseProvider(typeof(LicenseHelper))]
	[Designer("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner, SOLDENIX.ActiveReports.Design.Win, Version=19.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IRootDesigner))]
	[ToolboxItem(false)]
	public sealed class PageReport : Component, IReportComponentFactory
	{
		private Report _report;
		private ResourceLocator _resourceLocator;
		private PageDocument _document;
		private string _reportFolder = string.Empty;
		private string _reportName = string.Empty;
		private IConfigurationProvider _configurationProvider;
		private ThemeService _themeService;
		private volatile License _license;
		private LicenseException _licenseError;
		private bool? _hasDelayedContent;

		/// <summary>
		/// Initializes a new instance of the <see cref="PageReport"/> class.
		/// </summary>
		public PageReport()
		{
			// The parameterless constructor builds an empty Report through the factory interface
			// so that it always has a definition, unlike the TextReader constructor, which relies
			// on Load to set one.
			_report = (Report)((IReportComponentFactory)this).CreateComponent(typeof(Report));
			_resourceLocator = new DefaultResourceLocator();
			ValidateLicense();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PageReport"/> class.
		/// </summary>
		/// <param name="reportDefinitionFile">
		/// A report definition file.
		/// </param>
		public PageReport(System.IO.FileInfo reportDefinitionFile)
		{
			string reportFolder = reportDefinitionFile.DirectoryName;
			// The trailing separator makes the folder act as a directory base URI, so relative
			// resource names resolve inside it rather than beside it.
			_resourceLocator = new DefaultResourceLocator(new Uri(reportFolder + System.IO.Path.DirectorySeparatorChar));
			Load(reportDefinitionFile);
			ValidateLicense();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PageReport"/> class.
		/// </summary>
		/// <param name="reportDefinitionReader">
		/// A textReader for report definition file.
		/// </param>
		public PageReport(System.IO.TextReader reportDefinitionReader)
		{
			_resourceLocator = new DefaultResourceLocator();
			Load(reportDefinitionReader);
			ValidateLicense();
		}

		/// <summary>
		/// Initialize design-time environment for the report.
		/// The method is used at design time to provide service objects for <see cref="IDesignerHost"/>.
		/// </summary>
		public void Initialize()
		{
			if (Site == null)
			{
				return;
			}

			var serviceContainer = Site.GetService(typeof(IServiceContainer)) as IServiceContainer;
			if (serviceContainer == null)
			{
				return;
			}

			if (serviceContainer.GetService(typeof(ResourceLocator)) == null)
			{
				serviceContainer.AddService(typeof(ResourceLocator), ResourceLocator);
			}

			if (serviceContainer.GetService(typeof(ITheme)) == null)
			{
				serviceContainer.AddService(typeof(ITheme), ThemeService);
			}

			if (serviceContainer.GetService(typeof(PageReport)) == null)
			{
				serviceContainer.AddService(typeof(PageReport), this);
			}

			if (serviceContainer.GetService(typeof(IExpressionEvaluatorService)) == null)
			{
				serviceContainer.AddService(typeof(IExpressionEvaluatorService), ReportEval.MakeEvaluator(EvaluationContextFactory.MakeContext(this)));
			}

			if (serviceContainer.GetService(typeof(IEvaluationContext)) == null)
			{
				serviceContainer.AddService(typeof(IEvaluationContext), EvaluationContextFactory.MakeContext(this));
			}

			if (serviceContainer.GetService(typeof(IComponentSerializationProvider)) == null)
			{
				serviceContainer.AddService(typeof(IComponentSerializationProvider), new DesignerSerializationProvider(() => Report));
			}

			if (serviceContainer.GetService(typeof(IMasterContentService)) == null)
			{
				serviceContainer.AddService(typeof(IMasterContentService), new MasterContentService(Report, Report));
			}

			if (serviceContainer.GetService(typeof(ITextLayoutService)) == null)
			{
				string language = null;
				if (Report.Language != null && !Report.Language.IsEmptyString)
				{
					language = (string)Report.Language;
				}

				serviceContainer.AddService(typeof(ITextLayoutService), new TextLayoutService(language));
			}
		}

		/// <summary>
		/// Runs (processes) the report with all of the chunks, as is used internally by the Viewer.
		/// </summary>
		public void Run()
		{
			Document.GetRenderableReport(true, true);
		}

		/// <summary>
		/// Gets a page document (paginated copy of the report).
		/// </summary>
		public PageDocument Document
		{
			get
			{
				if (_document == null)
				{
					_document = new PageDocument(this);
				}

				return _document;
			}
			internal set => _document = value;
		}

		/// <summary>
		///	Gets or sets font resolver for rendered document.
		/// </summary>
		public IFontResolver FontResolver { get; set; }

		/// <summary>
		/// Loads a report from file and initializes attribute ReportFolder using the file information.
		/// </summary>
		/// <param name="reportDefinitionFile">
		/// A report definition file.
		/// </param>
		public void Load(FileInfo reportDefinitionFile)
		{
			// A null file is silently ignored and leaves the current report, folder and name
			// unchanged.
			if (reportDefinitionFile == null)
			{
				return;
			}
			_reportFolder = reportDefinitionFile.DirectoryName;
			// The base URI is set before deserializing, so relative references inside the
			// definition resolve against the file's own folder.
			_resourceLocator.BaseUri = new Uri(_reportFolder + Path.DirectorySeparatorChar);
			var persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator, null, false);
			try
			{
				_report = persistenceFilter.DeserializeRoot(reportDefinitionFile);
			}
			catch (PersistenceException pe)
			{
				if (pe.ErrorCode == PersistenceException.ErrorCodes.UnrecognizedFileFormat)
				{
					throw new ReportException(CommonResources.UnrecognizedFileFormat, pe);
				}

				if (pe.ErrorCode == PersistenceException.ErrorCodes.MissingNamespaceURI)
				{
					throw new ReportException(CommonResources.MissingNamespaceURI, pe);
				}

				// Only the two recognized error codes are wrapped in ReportException. Any other
				// persistence error is rethrown unchanged, keeping its stack.
				throw;
			}

			if (persistenceFilter.IsConvertedFromLegacyReport)
			{
				IsConvertedFromLegacyReport = true;
			}

			// The definition's own Name takes precedence. Otherwise the file name without its
			// extension is used, for example "Sales.rdlx" gives "Sales".
			if (string.IsNullOrEmpty(_report.Name))
			{
				if (!string.IsNullOrEmpty(reportDefinitionFile.Extension))
				{
					_reportName = reportDefinitionFile.Name.Substring(0, reportDefinitionFile.Name.Length - reportDefinitionFile.Extension.Length);
				}
				else
				{
					_reportName = reportDefinitionFile.Name;
				}
			}
			else
			{
				_reportName = _report.Name;
			}

			ReportFile = reportDefinitionFile;
		}

		/// <summary>
		/// Loads a report using a TextReader
		/// </summary>
		/// <param name="reportDefinitionReader">
		/// Text reader for the report definition
		/// </param>
		public void Load(System.IO.TextReader reportDefinitionReader)
		{
			var designerHost = Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
			var masterContentService = designerHost?.GetService(typeof(IMasterContentService)) as IMasterContentService;

			var persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator, masterContentService, false);
			try
			{
				persistenceFilter.DeserializeRoot(reportDefinitionReader, report =>
				{
					_report = report;

					// A name set beforehand, for example by the internal name constructor,
					// overrides the Name stored in the loaded definition.
					if (!string.IsNullOrEmpty(_reportName))
					{
						_report.Name = _reportName;
					}
				});
			}
			catch (PersistenceException pe)
			{
				if (pe.ErrorCode == PersistenceException.ErrorCodes.UnrecognizedFileFormat)
				{
					throw new ReportException(CommonResources.UnrecognizedFileFormat, pe);
				}

				if (pe.ErrorCode == PersistenceException.ErrorCodes.MissingNamespaceURI)
				{
					throw new ReportException(CommonResources.MissingNamespaceURI, pe);
				}

				throw;
			}
			catch (MasterReportNotFoundException)
			{
				throw new ReportException(CommonResources.UnableToLoadMasterReportException);
			}

			if (persistenceFilter.IsConvertedFromLegacyReport)
			{
				IsConvertedFromLegacyReport = true;
			}

			//Update the designer's MasterContentService instance to use the one that was created when deserializing a report that makes use of the Master element.
			if (masterContentService == null && persistenceFilter.MasterContentService != null && designerHost != null)
			{
				designerHost.AddService(typeof(IMasterContentService), persistenceFilter.MasterContentService);
			}
		}

		/// <summary>
		/// Saves the specified report into a definition file.
		/// </summary>
		/// <param name="file">
		/// A report definition file.
		/// </param>
		public void Save(FileInfo file)
		{
			var pFilter = new PersistenceFilter(this, Report, ResourceLocator, null, false);
			pFilter.SerializeRoot(_report, file);
			// ReportFile is updated only after SerializeRoot returns, so a failed save leaves the
			// previous file reference.
			ReportFile = file;
		}

		/// <summary>
		/// Saves the report using an <c>XmlWriter</c>.
		/// </summary>
		/// <param name="xmlWriter">
		/// An xml writer.
		/// </param>
		public void Save(XmlWriter xmlWriter)
		{
			if (xmlWriter == null)
			{
				throw new ArgumentNullException(nameof(xmlWriter));
			}

			var masterContentService = Site?.GetService(typeof(IMasterContentService)) as IMasterContentService;
			var persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator, masterContentService, false);
			persistenceFilter.SerializeRoot(_report, xmlWriter);
		}

		/// <summary>
		/// Saves the report as an XML string.
		/// </summary>
		/// <returns>
		/// An XML string representing the report.
		/// </returns>
		public string ToRdlString()
		{
			return _report.ToRdlString(ResourceLocator, this, false);
		}

		/// <summary>
		/// Gets/Sets a <c>IConfigurationProvider</c> implementation.
		/// </summary>
		public IConfigurationProvider ConfigurationProvider
		{
			get
			{
				return _configurationProvider;
			}
			set
			{
				_configurationProvider = value;
			}
		}

		/// <summary>
		/// Gets the report definition structure.
		/// </summary>
		public Report Report
		{
			get
			{
				return _report;
			}
		}

		/// <summary>
		/// Gets/Sets the report's resource locator.
		/// </summary>
		public ResourceLocator ResourceLocator
		{
			get
			{
				return _resourceLocator;
			}
			set
			{
				_resourceLocator = value;
				// An already created document keeps its own processor, so a new locator must be
				// pushed into it explicitly. Documents created later pick it up from this
				// instance.
				if (_document != null)
				{
					_document.ReportProcessor.ResourceLocator = _resourceLocator;
				}
			}
		}

		/// <summary>
		/// Initializes a new definition of report and assigns the master report obtained by specified URI to default <see cref="Page.Master"/> property.
		/// </summary>
		/// <param name="masterUri">Master report URI</param>
		/// <returns>Report</returns>
		public static PageReport CreateFromMaster(Uri masterUri)
		{
			if (masterUri == null)
			{
				throw new ArgumentNullException(nameof(masterUri), "masterUri is null");
			}

			var report = new PageReport();
			CreateFromMasterInternal(masterUri, report);
			return report;
		}

		/// <summary>
		/// Initializes a new definition of report and assigns the master report obtained by specified URI to default <see cref="Page.Master"/> property.
		/// </summary>
		/// <param name="masterName">Master report name</param>
		/// <param name="resourceLocator">Resource locator</param>
		/// <returns>Report</returns>
		public static PageReport CreateFromMaster(string masterName, ResourceLocator resourceLocator)
		{
			if (string.IsNullOrEmpty(masterName))
			{
				throw new ArgumentException("masterName is null or empty");
			}

			if (resourceLocator == null)
			{
				throw new ArgumentNullException(nameof(resourceLocator), "resourceLocator is null");
			}

			// Without a base URI, masterName must itself be an absolute URI, or the Uri
			// constructor throws.
			var masterUri = resourceLocator.BaseUri == null ? new Uri(masterName) : new Uri(resourceLocator.BaseUri, masterName);
			var report = new PageReport();
			// The locator is assigned before loading, so the master reference resolves relative to
			// it.
			report.ResourceLocator = resourceLocator;
			CreateFromMasterInternal(masterUri, report);
			return report;
		}

		/// <summary>
		/// Initializes the <see cref="PageReport"/> class.
		/// </summary>
		static PageReport()
		{
			// The static constructor runs once per AppDomain, before the first PageReport is used,
			// so barcode settings and chart registration are shared by every instance.
			BarcodeUtils.ForceEan13BarcodeChecksumCaption = GrapeCity.ActiveReports.SectionReportModel.Barcode.ForceEan13BarcodeChecksumCaption;
			InitDvChart();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void InitDvChart()
		{
			// Serializing a probe first forces System.Text.Json to load into the AppDomain before
			// the chart registrar needs it, so the lookup below can find the loaded assembly.
			try
			{ _ = JsonSerializer.Serialize(new JsonProbe<string>("x")); } catch { }
			var asms = AppDomain.CurrentDomain.GetAssemblies();
			var json = asms.FirstOrDefault(
				assembly => assembly.FullName.Contains("System.Text.Json")); // workaround as the type is already loaded by the time assemblyresolve handler is registered

			// Any request for System.Text.Json gets the already loaded assembly whatever version
			// it asks for. Other requests resolve only to an assembly already loaded with exactly
			// the same full name.
			ResolveEventHandler resolveHandler = (_, args) => args.Name.Contains("System.Text.Json") ? json :
				asms.FirstOrDefault(loaded => loaded.FullName == args.Name);
			// The handler is attached only for the duration of chart registration and is always
			// removed in the finally block, even if Register throws.
			AppDomain.CurrentDomain.AssemblyResolve += resolveHandler;
			try
			{ ChartReportItemRegistrar.Register(); }
			finally
			{ AppDomain.CurrentDomain.AssemblyResolve -= resolveHandler; }
		}

		internal string InternalName { get; set; }

		internal FileInfo ReportFile { get; private set; }

		internal ThemeService ThemeService => _themeService ?? (_themeService = new ThemeService(Report, ResourceLocator));

		internal PageReport(string reportName)
			: this()
		{
			_reportName = reportName;
		}

		internal PageReport(Report report)
		{
			_report = report;
			_resourceLocator = new DefaultResourceLocator();
			ValidateLicense();
		}

		/// <summary>
		/// Gets the license level of the component on the form.
		/// </summary>
		[Browsable(false)]
		public LicenseLevel LicenseLevel
		{
			get
			{
				// An unlicensed state returns before any Pro or Trial checks, so those helpers are
				// only consulted for a valid license.
				if (!LicenseHelper.IsLicensed(_license))
				{
					return LicenseLevel.None;
				}

				bool isPro = LicenseHelper.IsProLicensed(_license);
				if (LicenseHelper.IsTrial(_license))
				{
					return isPro ? LicenseLevel.ProfessionalTrial : LicenseLevel.StandardTrial;
				}
				else
				{
					return isPro ? LicenseLevel.Professional : LicenseLevel.Standard;
				}
			}
		}

		/// <summary>
		/// This method is deprecated.
		/// </summary>
		/// <param name="license"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This method has been deprecated.", true)]
		public void SetLicense(License license)
		{
			// left for backward compat
		}

		private void ValidateLicense()
		{
			try
			{
				// A failed validation leaves _license null, so LicenseLevel reports None. The
				// exception is kept in LicenseError rather than being thrown from the constructor.
				_license = GetLicense(this);
			}
			catch (LicenseException ex)
			{
				// ignore license exceptions
				_licenseError = ex;
			}
		}

		internal LicenseException LicenseError => _licenseError;

		private static License GetLicense(object instance)
		{
			// The lambda cannot capture a ref or outer parameter directly, so the instance and the
			// result are held in locals that the closure writes to.
			object i = instance; // copy to local var because of ref recursion
			License license = null; // compiler fix
			AssertionHelper.ExecuteWithMemberAccessAssert(_ =>
			{
				license = LicenseManager.Validate(typeof(PageReport), i);
			});
			return license;
		}

		/// <summary>
		/// Performs a run-defined object freeing releasing the unmanaged resources if available.
		/// </summary>
		/// <param name="disposing">A value that determines if the managed resources should be released.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_license != null)
				{
					_license.Dispose();
					_license = null;
				}
				// The document is disposed but not cleared, so Document keeps returning that
				// disposed instance after disposal.
				if (_document != null)
				{
					_document.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Merge the report with the master.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MergeWithMaster()
		{
			if (_report == null)
			{
				return;
			}

			var designerHost = Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
			var masterContentService = designerHost?.GetService(typeof(IMasterContentService)) as IMasterContentService;
			if (masterContentService == null)
			{
				// Without a designer host the new service is used only for this merge. With a host
				// it is also registered for later use.
				masterContentService = new MasterContentService(_report, _report);

				if (designerHost != null)
				{
					designerHost.AddService(typeof(IMasterContentService), masterContentService);
				}
			}

			_report = _report.MergeWithMaster(ResourceLocator, masterContentService);
		}

		System.ComponentModel.IComponent IReportComponentFactory.CreateComponent(Type type)
		{
			return (IComponent)Activator.CreateInstance(type);
		}

		/// <summary>
		/// Gets the URI path for the current report.
		/// </summary>
		internal string ReportFolder => _reportFolder;

		/// <summary>
		/// Sets the URI path to the report.
		/// </summary>
		/// <param name="reportFolder">Folder path.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetReportFolder(string reportFolder)
		{
			_reportFolder = reportFolder;
		}

		/// <summary>
		/// Gets the name of the report. Deprecated.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string ReportName
		{
			get
			{
				// The name is read from the report lazily and then cached, so later changes to
				// Report.Name are not reflected once a non-empty value is stored.
				if (string.IsNullOrEmpty(_reportName))
				{
					if (_report != null)
					{
						_reportName = _report.Name;
					}
				}

				return _reportName;
			}
		}

		/// <summary>
		/// Gets a value that determines if the report was converted from rpx file.
		/// </summary>
		public bool IsConvertedFromLegacyReport { get; set; }

		/// <summary>
		/// Returns true if the report contains contents that need to be delayed when rendering.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This property is deprecated and will be removed.")]
		public bool HasDelayedContent
		{
			get
			{
				// The result is computed once and cached. Edits to the report made after the first
				// read are not reflected.
				if (!_hasDelayedContent.HasValue)
				{
					bool hasDelayedContent = false;
					bool pageHeaderContainsDelayedContent = false;
					bool pageFooterContainsDelayedContent = false;

					if (Report.PageHeader != null)
					{
						pageHeaderContainsDelayedContent = PageReport.ContainsDelayedContent(Report.PageHeader.Components);
					}

					bool bodyContainsDelayedContent = PageReport.ContainsDelayedContent(Report.Body.Components);

					if (Report.PageFooter != null)
					{
						pageFooterContainsDelayedContent = PageReport.ContainsDelayedContent(Report.PageFooter.Components);
					}

					// A non-short-circuit OR is used, but all three checks have already run, so it
					// gives the same result as ||.
					hasDelayedContent = pageHeaderContainsDelayedContent | bodyContainsDelayedContent | pageFooterContainsDelayedContent;
					_hasDelayedContent = hasDelayedContent;
				}

				return _hasDelayedContent.Value;
			}
		}

		private static bool ContainsDelayedContent(ReportComponentCollection components)
		{
			if (components == null)
			{
				return false;
			}

			foreach (ReportComponent component in components)
			{
				if (ContainsDelayedContent(component))
				{
					return true;
				}

				// Containers are searched recursively, so delayed content nested at any depth
				// counts.
				if (component is IReportComponentContainer container && ContainsDelayedContent(container.Components))
				{
					return true;
				}
			}

			return false;
		}

		private static bool ContainsDelayedContent(ReportComponent component)
		{
			// A table of contents always counts as delayed, because its content depends on pages
			// that come after it.
			if (component is TableOfContents)
			{
				return true;
			}

			if (component is TextBox textBox)
			{
				return textBox.GetExpressions().Any(info => ((ExpressionInfo)info.Expression).IsDelayedContentExpression());
			}

			return false;
		}

		internal static PageReport DeepCopy(PageReport report)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				XmlWriterSettings writerSettings = new XmlWriterSettings();
				writerSettings.Encoding = System.Text.Encoding.UTF8;
				// CloseOutput is false, so disposing the writer flushes it but leaves the memory
				// stream open for the rewind and the read that follow.
				writerSettings.CloseOutput = false;
				using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, writerSettings))
				{
					report.Save(xmlWriter);
				}
				// The stream is rewound so the reader starts at the beginning of the serialized
				// XML.
				memoryStream.Position = 0;
				PageReport _report = new PageReport();
				// Settings are copied before Load, so the copy deserializes with the same locator
				// as the source.
				_report.ConfigurationProvider = report.ConfigurationProvider;
				_report.ResourceLocator = report.ResourceLocator;
				_report.FontResolver = report.FontResolver;
				using (TextReader textReader = new StreamReader(memoryStream))
				{
					_report.Load(textReader);
				}
				return _report;
			}
		}

		private static void CreateFromMasterInternal(Uri masterUri, PageReport report)
		{
			using (var stream = InitDefaultDefinitionStream(masterUri))
			{
				// The definition is loaded first so the master reference in its custom property is
				// resolved. CreateFromMaster then builds the final report from that loaded state.
				stream.Flush();
				stream.Seek(0, SeekOrigin.Begin);
				TextReader textReader = new System.IO.StreamReader(stream);
				try
				{
					report.Load(textReader);
				}
				finally
				{
					textReader?.Dispose();
				}
			}

			var filter = new PersistenceFilter(report, report.Report, report.ResourceLocator, null, false);
			// The master-built report replaces the placeholder definition that was loaded from the
			// template.
			report._report = filter.CreateFromMaster();
		}

		private static Stream InitDefaultDefinitionStream(Uri masterUri)
		{
			var customProperty = $"<CustomProperties>" +
					 $"\t<CustomProperty>" +
					 $"\t\t<Name>MasterReport</Name>" +
					 $"\t\t<Value>{System.Security.SecurityElement.Escape(masterUri.ToString())}</Value>" +
					 $"\t</CustomProperty>" +
					 $"</CustomProperties>";
			var config = new RdlTemplateProvider();
			// DefaultRdlFormat is a format string whose {0} receives the custom properties block.
			// Literal braces in the template would need doubling.
			string xml = string.Format(config.DefaultRdlFormat, customProperty);
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(xml);
			var memoryStream = new MemoryStream();
			memoryStream.Write(bytes, 0, bytes.Length);
			// The stream is returned positioned at its end, so callers must seek to the start
			// before reading.
			return memoryStream;
		}
	}
}
