/*
 * Wraps a page-layout report definition model as a designable component. It builds the definition
 * empty or loads it from a file or text reader, and saves it back to a file, an XML writer or an
 * RDL string. It also lazily creates the rendered document and the theme service over that model.
 * A resource locator, whose base URI follows the folder of a file loaded by path, is shared by
 * loading, saving, theming and the document's report processor. When sited, Initialize registers
 * the report, its locator and design-time services in the host's container without replacing ones
 * already there. Static helpers copy a report through an XML round trip and build a new report
 * from a master definition.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports
{
	[DesignerAttribute("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IRootDesigner))]
	[ToolboxItem(false)]
	[LicenseProviderAttribute(typeof(ProductLicenseBase))]
	public sealed class PageReport : Component, IReportComponentFactory
	{
		/// <summary>
		/// The definition model. Load, MergeWithMaster and CreateFromMaster replace it with a new
		/// object, so callers holding an earlier Report reference keep the old one.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.Report _report;
		private ResourceLocator _resourceLocator;
		private PageDocument _document;
		private IConfigurationProvider _configurationProvider;
		private ThemeService _themeService;
		/// <summary>
		/// Cached answer of HasDelayedContent. It is null until first read and never reset, so
		/// later edits to the definition are not reflected.
		/// </summary>
		private bool? _hasDelayedContent;

		public PageReport()
		{
			// Made through this class's own factory method, which only calls the type's
			// parameterless constructor.
			_report = (PageReportModel.Report)((IReportComponentFactory)this).CreateComponent(typeof(GrapeCity.ActiveReports.PageReportModel.Report));
			_resourceLocator = new DefaultResourceLocator();
			ValidateLicense();
		}

		public PageReport(FileInfo reportDefinitionFile)
		{
			var d = reportDefinitionFile.DirectoryName;
			// The trailing separator makes the base URI name a directory, so a relative resource
			// such as "img.png" under folder C:\r resolves to C:\r\img.png instead of replacing
			// the last segment and giving C:\img.png.
			_resourceLocator = new DefaultResourceLocator(new Uri($"{d}{Path.DirectorySeparatorChar}"));
			// The model is still null here, so the persistence filter inside Load receives no
			// existing Report.
			Load(reportDefinitionFile);
			ValidateLicense();
		}

		public PageReport(TextReader reportDefinitionReader)
		{
			_resourceLocator = new DefaultResourceLocator();
			Load(reportDefinitionReader);
			ValidateLicense();
		}

		/// <summary>
		/// The name stored here is later written onto the model by the reader overload of Load.
		/// </summary>
		internal PageReport(string reportName) : this()
		{
			_reportName = reportName;
		}

		internal PageReport(PageReportModel.Report report)
		{
			// Wraps the given model as is; no copy is made.
			_report = report;
			_resourceLocator = new DefaultResourceLocator();
			ValidateLicense();
		}

		static PageReport()
		{
			// Runs once, before any instance exists, so page-report barcodes take the EAN-13
			// checksum caption setting that the section-report barcode holds at that moment.
			BarcodeUtils.ForceEan13BarcodeChecksumCaption = SectionReportModel.Barcode.ForceEan13BarcodeChecksumCaption;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This method has been deprecated.", true)]
		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		public void SetLicense(License license)
		{
		}

		internal string InternalName { get; set; }

		internal ThemeService ThemeService
		{
			// Created on first use from the current Report and ResourceLocator and then kept, so
			// later changes to either are not passed to it.
			get { return _themeService ?? (_themeService = new ThemeService(Report, ResourceLocator)); }
		}

		#region License Validation

		private volatile License _license;
		private string _reportFolder = string.Empty;
		private string _reportName = string.Empty;
		private LicenseException _licenseError;

		/// <summary>
		/// A failed validation leaves _license null and stores the exception for LicenseError
		/// instead of throwing, so construction still completes and LicenseLevel reports None.
		/// </summary>
		private void ValidateLicense()
		{
			try
			{
				_license = GetLicense( this );
			}
			catch ( LicenseException licenseException )
			{
				_licenseError = licenseException;
			}
		}

		internal LicenseException LicenseError
		{
			get { return _licenseError; }
		}

		[Browsable(false)]
		public LicenseLevel LicenseLevel
		{
			get
			{
				// Licensed state is checked first, then the trial and pro flags combine into four
				// levels; for example a pro trial license yields ProfessionalTrial.
				if ( !ProductLicenseBase.IsLicensed(_license) )
				{
					return LicenseLevel.None;
				}

				var isPro = ProductLicenseBase.IsProLicensed(_license);
				var isTrial = ProductLicenseBase.IsTrial(_license);
				if ( isTrial )
				{
					return isPro
						? LicenseLevel.ProfessionalTrial
						: LicenseLevel.StandardTrial;
				}
				return isPro
						? LicenseLevel.Professional
						: LicenseLevel.Standard;
			}
		}

		private static License GetLicense( object type )
		{
			var obj = type;
			License license = null;
			// Validation runs inside the member-access assertion helper, and its result reaches
			// the caller through the captured local.
			AssertionHelper.ExecuteWithMemberAccessAssert(_ => license = LicenseManager.Validate(typeof(PageReport), obj));
			return license;
		}

		#endregion License Validation

		protected override void Dispose(bool disposing)
		{
			// The license and document are released only on explicit disposal. Clearing the
			// license field keeps a second Dispose from disposing it again.
			if (disposing)
			{
				if (_license != null)
				{
					_license.Dispose();
					_license = null;
				}
				_document?.Dispose();
			}
			base.Dispose(disposing);
		}

		public void Initialize()
		{
			// Does nothing unless the component is sited and the site exposes a service container.
			if (Site == null)
			{
				return;
			}
			var container = Site.GetService(typeof (IServiceContainer)) as IServiceContainer;
			if (container == null)
			{
				return;
			}
			// Each service is added only when absent, so a container that already holds one keeps
			// its existing instance.
			if (container.GetService(typeof(ResourceLocator)) == null)
			{
				container.AddService(typeof(ResourceLocator), ResourceLocator);
			}
			if (container.GetService(typeof(ITheme)) == null)
			{
				container.AddService(typeof(ITheme), ThemeService);
			}
			if (container.GetService(typeof(PageReport)) == null)
			{
				container.AddService(typeof(PageReport), this);
			}
			if (container.GetService(typeof(IExpressionEvaluatorService)) == null)
			{
				// The evaluator and the evaluation context service each get a context from a
				// separate MakeContext call.
				container.AddService(typeof(IExpressionEvaluatorService), ReportEval.MakeEvaluator(EvaluationContextFactory.MakeContext(this)));
			}
			if (container.GetService(typeof(IEvaluationContext)) == null)
			{
				container.AddService(typeof(IEvaluationContext), EvaluationContextFactory.MakeContext(this));
			}
			if (container.GetService(typeof(IComponentSerializationProvider)) == null)
			{
				container.AddService(typeof(IComponentSerializationProvider), new DesignerSerializationProvider(() => Report));
			}
			if (container.GetService(typeof(IMasterContentService)) == null)
			{
				container.AddService(typeof(IMasterContentService), new MasterContentService(Report, Report));
			}
			if (container.GetService(typeof(ITextLayoutService)) == null)
			{
				// A null or empty report language leaves the culture null for the text layout
				// service.
				string culture = null;
				if (Report.Language != null && !Report.Language.IsEmptyString)
				{
					culture = Report.Language;
				}
				container.AddService(typeof(ITextLayoutService),
					new TextLayoutService(culture));
			}
		}

		#region IReportComponent

		#region Data

		public void Run()
		{
			// Asks the document, created on first access, for its renderable report and discards
			// the result.
			Document.GetRenderableReport(true, true);
		}

		public PageDocument Document
		{
			// Created on first read and bound to this instance. The internal setter swaps it
			// without disposing the previous document.
			get => _document ?? (_document = new PageDocument(this));
			internal set => _document = value;
		}

		public IFontResolver FontResolver { get; set; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		public void MergeWithMaster()
		{
			if (_report == null)
			{
				return;
			}
			// Reuses the designer host's master content service when there is one. Otherwise it
			// creates one over the current model and registers it with the host if the component
			// is sited.
			var host = Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
			var masterContentService = host?.GetService(typeof(IMasterContentService)) as IMasterContentService;
			if (masterContentService == null)
			{
				masterContentService = new MasterContentService(_report, _report);
				host?.AddService(typeof(IMasterContentService), masterContentService);
			}
			_report = _report.MergeWithMaster(ResourceLocator, masterContentService);
		}

		#endregion Data

		#region Persistence
		public void Load(FileInfo reportDefinitionFile)
		{
			// A null file is ignored, leaving the current definition in place.
			if (reportDefinitionFile == null)
			{
				return;
			}
			_reportFolder = reportDefinitionFile.DirectoryName;
			// The base URI is set before deserializing so that relative references inside the
			// definition resolve against the file's folder.
			_resourceLocator.BaseUri = new Uri($"{_reportFolder}{Path.DirectorySeparatorChar}");
			var persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator);

			try
			{
				_report = persistenceFilter.DeserializeRoot(reportDefinitionFile);
			}
			catch (PersistenceException persistenceException)
			{
				// Invalid XML and a missing namespace become a ReportException with a resource
				// message and the original as inner exception. Other persistence errors propagate
				// unchanged.
				if (persistenceException.ErrorCode == PersistenceException.ErrorCodes.InvalidXml)
				{
					throw new ReportException(CommonResources.UnrecognizedFileFormat, persistenceException);
				}
				if (persistenceException.ErrorCode == PersistenceException.ErrorCodes.MissingNamespaceURI)
				{
					throw new ReportException(CommonResources.MissingNamespaceURI, persistenceException);
				}
				throw;
			}
			// The name comes from the model's Name, else from the file name minus its extension.
			// For example, "Sales.rdlx" with no Name gives "Sales", and a file named "Sales" stays
			// "Sales".
			if (String.IsNullOrEmpty(_report.Name))
			{
				if (!String.IsNullOrEmpty(reportDefinitionFile.Extension))
				{
					_reportName = reportDefinitionFile.Name.Substring(0, (reportDefinitionFile.Name.Length - reportDefinitionFile.Extension.Length));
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
			// Recorded only after deserialization succeeded.
			ReportFile = reportDefinitionFile;
		}

		public void Load(TextReader reportDefinitionReader)
		{
			// Unlike the file overload, this passes the host's master content service to the
			// filter and leaves the base URI unchanged.
			var host = Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
			var masterContentService = host?.GetService(typeof(IMasterContentService)) as IMasterContentService;

			var persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator, masterContentService);

			try
			{

				// The model arrives through the callback. A name stored earlier, for example by
				// the internal name constructor, overrides the loaded one.
				persistenceFilter.DeserializeRoot(reportDefinitionReader, (report =>
				{
					_report = report;
					if (!String.IsNullOrEmpty(_reportName))
					{
						_report.Name = _reportName;
					}
				}));
			}
			catch (PersistenceException persistenceException)
			{
				if (persistenceException.ErrorCode == PersistenceException.ErrorCodes.InvalidXml)
				{
					throw new ReportException(CommonResources.UnrecognizedFileFormat, persistenceException);
				}
				if (persistenceException.ErrorCode == PersistenceException.ErrorCodes.MissingNamespaceURI)
				{
					throw new ReportException(CommonResources.MissingNamespaceURI, persistenceException);
				}
				throw;
			}
			catch (MasterReportNotFoundException)
			{
				// A missing master report is reported as a ReportException without the original
				// exception attached.
				throw new ReportException(CommonResources.UnableToLoadMasterReportException);
			}

			// If the filter created its own master service and the host had none, that service is
			// registered so later operations on the host share it.
			if (masterContentService == null && persistenceFilter.MasterContentService != null && host != null)
			{
				host.AddService(typeof(IMasterContentService), persistenceFilter.MasterContentService);
			}
		}

		public void Save(FileInfo file)
		{
			// Saving to a file uses no master content service, unlike the XmlWriter overload,
			// which takes one from the site.
			var persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator);
			persistenceFilter.SerializeRoot(_report, file);
			ReportFile = file;
		}

		public void Save(XmlWriter xmlWriter)
		{
			if (xmlWriter == null)
			{
				throw new ArgumentNullException("xmlWriter");
			}
			var masterContentService = Site?.GetService(typeof(IMasterContentService)) as IMasterContentService;
			var persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator, masterContentService);
			persistenceFilter.SerializeRoot(_report, xmlWriter);
		}

		public string ToRdlString()
		{
			return _report.ToRdlString(ResourceLocator, this);
		}
		#endregion Persistence

		#endregion IReportComponent

		#region IReportComponentFactory Members

		IComponent IReportComponentFactory.CreateComponent(Type type)
		{
			// The type must implement IComponent and have a public parameterless constructor, or
			// the Activator call or the cast throws.
			return (IComponent)Activator.CreateInstance(type);
		}

		#endregion IReportComponentFactory Members


		[EditorBrowsable(EditorBrowsableState.Never)]
		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		public void SetReportFolder(string reportFolder)
		{
			// Only stores the folder string; the resource locator's base URI is not changed.
			_reportFolder = reportFolder;
		}

		internal string ReportFolder
		{
			get { return _reportFolder; }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string ReportName
		{
			get
			{
				// Falls back lazily to the model's name while the stored name is empty. Once
				// filled, the name is kept even if the model is later renamed.
				if (String.IsNullOrEmpty(_reportName))
				{
					if (_report != null)
					{
						_reportName = _report.Name;
					}
				}
				return _reportName;
			}
		}

		public IConfigurationProvider ConfigurationProvider
		{
			get { return _configurationProvider; }
			set { _configurationProvider = value; }
		}

		internal FileInfo ReportFile { get; private set; }

		public PageReportModel.Report Report
		{
			get { return _report; }
		}

		public ResourceLocator ResourceLocator
		{
			get { return _resourceLocator; }
			set
			{
				// Pushes the new locator into an existing document's report processor so rendering
				// uses it; an already created theme service keeps the old one.
				_resourceLocator = value;
				if (_document != null)
				{
					_document.ReportProcessor.ResourceLocator = _resourceLocator;
				}
			}
		}

		[Obsolete("This property is deprecated and will be removed.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool HasDelayedContent
		{
			get
			{
				if (_hasDelayedContent.HasValue)
				{
					return _hasDelayedContent.Value;
				}

				// Header and footer are optional and checked for null, but the body is read
				// directly.
				var headerDelayed = false;
				var footerDelayed = false;

				if (Report.PageHeader != null)
				{
					headerDelayed = ContainsDelayedContent(Report.PageHeader.Components);
				}
				var bodyDelayed = ContainsDelayedContent(Report.Body.Components);
				if (Report.PageFooter != null)
				{
					footerDelayed = ContainsDelayedContent(Report.PageFooter.Components);
				}

				_hasDelayedContent = (headerDelayed || bodyDelayed || footerDelayed);
				return _hasDelayedContent.Value;
			}
		}

		/// <summary>
		/// Depth-first search over the components and any nested containers, stopping at the first
		/// match. A null collection counts as no delayed content.
		/// </summary>
		private static bool ContainsDelayedContent(ReportComponentCollection components)
		{
			if (components == null)
			{
				return false;
			}
			foreach (ReportComponent currentComponent in components)
			{
				if (ContainsDelayedContent(currentComponent))
				{
					return true;
				}
				var container = currentComponent as IReportComponentContainer;
				if (container != null)
				{
					if (ContainsDelayedContent(container.Components))
					{
						return true;
					}
				}
			}
			return false;
		}

		private static bool ContainsDelayedContent(ReportComponent component)
		{
			// A table of contents always counts as delayed content.
			if (component is TableOfContents)
			{
				return true;
			}
			var textbox = component as TextBox;
			if (textbox != null)
			{
				// A textbox counts if any of its expressions is a delayed-content expression.
				// Nested components are examined by the collection overload, not here.
				return textbox.GetExpressions().Any(x => x.Expression.IsDelayedContentExpression());
			}
			return false;
		}

		/// <summary>
		/// Copies the report by serializing it to UTF-8 XML in memory and loading that XML into a
		/// fresh instance. CloseOutput is false so the stream stays open after the writer is
		/// disposed and can be rewound.
		/// </summary>
		internal static PageReport DeepCopy(PageReport pageReport)
		{
			using (Stream objectStream = new MemoryStream())
			{
				using (var xmlWriter = XmlWriter.Create(objectStream, new XmlWriterSettings
				{
					Encoding = Encoding.UTF8,
					CloseOutput = false
				}))
				{
					pageReport.Save(xmlWriter);
				}
				// Rewound so the reader starts at the beginning of the written XML.
				objectStream.Position = 0;
				// The copy shares the same configuration provider, resource locator and font
				// resolver objects as the source rather than copies of them.
				var result = new PageReport
				{
					ConfigurationProvider = pageReport.ConfigurationProvider,
					ResourceLocator = pageReport.ResourceLocator,
					FontResolver = pageReport.FontResolver
				};
				using (TextReader reader = new StreamReader(objectStream))
				{
					// The new instance is unsited, so Load finds no host master content service.
					result.Load(reader);
				}
				return result;
			}
		}

		public static PageReport CreateFromMaster(Uri masterUri)
		{
			if (masterUri == null)
			{
				throw new ArgumentNullException("masterUri", "masterUri is null");
			}
			var pageReport = new PageReport();

			CreateFromMasterInternal(masterUri, pageReport);
			return pageReport;
		}

		public static PageReport CreateFromMaster(string masterName, ResourceLocator resourceLocator)
		{
			if (string.IsNullOrEmpty(masterName))
			{
				throw new ArgumentException("masterName is null or empty");
			}
			if (resourceLocator == null)
			{
				throw new ArgumentNullException("resourceLocator", "resourceLocator is null");
			}

			// A relative name resolves against the locator's base URI. With no base URI,
			// masterName must itself be an absolute URI, or the Uri constructor throws.
			var masterUri = resourceLocator.BaseUri == null
								? new Uri(masterName)
								: new Uri(resourceLocator.BaseUri, masterName);
			// The caller's locator is set before loading so the master reference resolves through
			// it.
			var pageReport = new PageReport {ResourceLocator = resourceLocator};

			CreateFromMasterInternal(masterUri, pageReport);
			return pageReport;
		}

		private static void CreateFromMasterInternal(Uri masterUri, PageReport pageReport)
		{
			// Loads a default definition that only names the master, then replaces the model with
			// the one the filter builds from it.
			using (var definitionStream = InitDefaultDefinitionStream(masterUri))
			{
				definitionStream.Flush();
				TextReader reader = null;
				{
					// The definition stream is left at its end after writing, so it is rewound
					// before reading.
					definitionStream.Seek(0, SeekOrigin.Begin);
					reader = new StreamReader(definitionStream);
				}
				using (reader)
				{
					pageReport.Load(reader);
				}
			}

			var persistenceFilter =
				new PersistenceFilter(pageReport, pageReport.Report, pageReport.ResourceLocator
									);
			pageReport._report = persistenceFilter.CreateFromMaster();
		}
		private static Stream InitDefaultDefinitionStream(Uri masterUri)
		{
			// The URI is escaped so characters such as & or < keep the XML valid. This fragment
			// fills the placeholder of the default RDL format.
			var mastersXml = $"<CustomProperties>\t" +
						$"<CustomProperty>\t\t" +
						$"<Name>MasterReport</Name>\t\t" +
						$"<Value>{SecurityElement.Escape(masterUri.ToString())}</Value>\t" +
						$"</CustomProperty>" +
						"</CustomProperties>";
			var formatSample = new RdlDefaultFormatProvider();
			var rdl = String.Format(formatSample.DefaultRdlFormat, mastersXml);
			var rdlBytes = Encoding.UTF8.GetBytes(rdl);
			// The stream position is left at the end, so the caller must seek before reading.
			var stream = new MemoryStream();
			stream.Write(rdlBytes, 0, rdlBytes.Length);
			return stream;
		}
	}
}
