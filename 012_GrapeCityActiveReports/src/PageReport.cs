/*
 * Wraps an RDL report definition in a component. The constructors and both Load overloads
 * deserialize the definition through a PersistenceFilter into _report, while Save and ToRdlString
 * serialize it back, and Document lazily builds a PageDocument bound to this object for rendering.
 * Initialize registers shared services such as the resource locator, theme, expression evaluator,
 * master content and text layout into the site's service container so designer tooling can reach
 * them. A static constructor registers chart items once for the type, and each instance validates
 * its license, recording any failure instead of throwing. Master reports are handled by loading a
 * stub definition that names the master and then letting the persistence filter build the report
 * from it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Registry;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;

namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// Represents the ActiveReports Page Report component
    /// that can be added to a Windows Form or ASP.NET web page.
    /// </summary>
    [Designer("GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IRootDesigner))]
    [ToolboxItem(false)]
    [LicenseProvider(typeof(LicenseChecker))]
    public sealed class PageReport : System.ComponentModel.Component, IReportComponentFactory
    {
        /// <summary>
        /// The definition model. Load, MergeWithMaster and CreateFromMasterInternal replace it
        /// wholesale, so a Report reference taken earlier may no longer be the current one.
        /// </summary>
        private Report _report;
        /// <summary>
        /// Resolves relative resources; Load(FileInfo) repoints its BaseUri to the definition's
        /// folder instead of replacing the object.
        /// </summary>
        private ResourceLocator _resourceLocator;
        /// <summary>
        /// Stays null until Document is first read; disposed together with the component.
        /// </summary>
        private GrapeCity.ActiveReports.Document.PageDocument _document;
        /// <summary>
        /// Folder of the last file loaded, or the value given to SetReportFolder; empty otherwise.
        /// </summary>
        private string _reportFolder = string.Empty;
        /// <summary>
        /// Filled from the file name or the definition on file load, and written into the
        /// definition when a reader is loaded after it was set.
        /// </summary>
        private string _reportName = string.Empty;
        private IConfigurationProvider _configurationProvider;
        private ThemeService _themeService;
        /// <summary>
        /// Declared volatile so a read on another thread sees the latest assignment, including the
        /// null written by Dispose.
        /// </summary>
        private volatile System.ComponentModel.License _license;
        /// <summary>
        /// Holds the exception from license validation so the constructors complete; exposed
        /// through LicenseError.
        /// </summary>
        private System.ComponentModel.LicenseException _licenseError;
        /// <summary>
        /// Cache for HasDelayedContent: null until first computed, then kept for the life of the
        /// instance.
        /// </summary>
        private bool? _hasDelayedContent;

        /// <summary>
        /// Creates a Page Report instance.
        /// </summary>
        public PageReport()
        {
            // The empty definition comes from this class's own factory implementation, which
            // creates the type with Activator.CreateInstance.
            _report = (Report)((IReportComponentFactory)this).CreateComponent(typeof(Report));
            // Created without a base URI, so relative resources have nothing to resolve against
            // until one is set or a file is loaded.
            _resourceLocator = new DefaultResourceLocator();
            // Runs last so that a license failure is recorded after the report and locator already
            // exist.
            ValidateLicense();
        }

        /// <summary>
        /// Constructs a PageReport instance from <see cref="System.IO.FileInfo"/>.
        /// </summary>
        /// <param name="reportDefinitionFile">A <see cref="System.IO.FileInfo"/> object representing the file
        /// where ActiveReports report definition (RDL) is stored.</param>
        public PageReport(FileInfo reportDefinitionFile)
        {
            _resourceLocator = new DefaultResourceLocator(new Uri(reportDefinitionFile.DirectoryName + Path.DirectorySeparatorChar));
            // The locator must exist before this call, because Load sets its BaseUri and hands it
            // to the persistence filter.
            Load(reportDefinitionFile);
            ValidateLicense();
        }

        /// <summary>
        /// Constructs PageReport from <see cref="System.IO.TextReader"/>.
        /// </summary>
        /// <param name="reportDefinitionReader">A <see cref="System.IO.TextReader"/> object representing the data source
        /// for ActiveReports report definition (RDL).</param>
        public PageReport(TextReader reportDefinitionReader)
        {
            _resourceLocator = new DefaultResourceLocator();
            Load(reportDefinitionReader);
            ValidateLicense();
        }

        #region set up
        /// <summary>
        /// Initializes a report.
        /// </summary>
        public void Initialize()
        {
            // Outside a sited context there is no container to register into, so the method simply
            // returns.
            ISite site = this.Site;
            if (site == null) return;
            var container = site.GetService(typeof(IServiceContainer)) as IServiceContainer;
            if (container == null) return;
            // Each service is added only when the container lacks one of that type, so repeated
            // calls and services the host already supplied are left alone.
            if (container.GetService(typeof(ResourceLocator)) == null) { container.AddService(typeof(ResourceLocator), this.ResourceLocator); }
            if (container.GetService(typeof(ITheme)) == null) { container.AddService(typeof(ITheme), this.ThemeService); }
            if (container.GetService(typeof(PageReport)) == null) { container.AddService(typeof(PageReport), this); }
            if (container.GetService(typeof(IExpressionEvaluatorService)) == null)
            {
                // MakeContext is called here for the evaluator and called again below for the
                // standalone evaluation context service.
                container.AddService(typeof(IExpressionEvaluatorService), ReportEval.MakeEvaluator(Internal.EvaluationContextFactory.MakeContext(this)));
            }
            if (container.GetService(typeof(IEvaluationContext)) == null)
            {
                container.AddService(typeof(IEvaluationContext), Internal.EvaluationContextFactory.MakeContext(this));
            }
            if (container.GetService(typeof(IComponentSerializationProvider)) == null)
            {
                // The lambda reads Report on every call, so the provider follows whatever
                // definition is current even after a later Load replaces _report.
                container.AddService(typeof(IComponentSerializationProvider), new DesignerSerializationProvider(() => Report));
            }
            if (container.GetService(typeof(IMasterContentService)) == null)
            {
                container.AddService(typeof(IMasterContentService), new MasterContentService(Report, Report));
            }
            if (container.GetService(typeof(ITextLayoutService)) == null)
            {
                // Null is passed when the definition has no language or an empty one; otherwise
                // the report's language string goes to the text layout service.
                string language = null;
                if (Report.Language != null && !Report.Language.IsEmptyString)
                {
                    language = (string)Report.Language;
                }
                container.AddService(typeof(ITextLayoutService), new TextLayoutService(language));
            }
        }

        /// <summary>
        /// Runs the report.
        /// </summary>
        public void Run()
        {
            // Asks Document, creating it on first use, for its renderable report and ignores the
            // returned value; both flags are passed straight through.
            Document.GetRenderableReport(true, true);
        }
        #endregion set up

        /// <summary>
        /// Gets the report document.
        /// </summary>
        public GrapeCity.ActiveReports.Document.PageDocument Document
        {
            get
            {
                // Created once, bound to this component and reused on later reads; the internal
                // setter lets other code in the assembly swap it.
                return _document ?? (_document = new GrapeCity.ActiveReports.Document.PageDocument(this));
            }
            internal set { _document = value; }
        }

        /// <summary>
        /// Gets or sets the font resolver.
        /// </summary>
        [CLSCompliant(false)]
        public IFontResolver FontResolver { get; set; }

        #region load&save
        /// <summary>
        /// Loads the ActiveReports report definition from a file.
        /// </summary>
        /// <param name="reportDefinitionFile">A <see cref="System.IO.FileInfo"/> object representing the file where
        /// ActiveReports report definition (RDL XML file) is stored.</param>
        public void Load(FileInfo reportDefinitionFile)
        {
            // A null file is ignored and the current definition is kept.
            if (reportDefinitionFile == null) return;
            _reportFolder = reportDefinitionFile.DirectoryName;
            // The existing locator is updated in place, so a locator assigned through
            // ResourceLocator keeps its type and only its base changes.
            _resourceLocator.BaseUri = new Uri(_reportFolder + Path.DirectorySeparatorChar);
            // The filter is given the current Report and locator; its result replaces _report only
            // if deserialization succeeds.
            PersistenceFilter persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator);
            try
            {
                _report = persistenceFilter.DeserializeRoot(reportDefinitionFile);
            }
            catch(PersistenceException ex)
            {
                // Two persistence error codes become ReportException with resource messages; any
                // other PersistenceException is rethrown by the bare throw, keeping its stack
                // trace.
                if (ex.ErrorCode == PersistenceException.ErrorCodes.InvalidRootElement)
                    throw new ReportException(CommonResources.UnrecognizedFileFormat, ex);
                if (ex.ErrorCode == PersistenceException.ErrorCodes.CannotCreateReader)
                    throw new ReportException(CommonResources.MissingNamespaceURI, ex);
                throw;
            }
            // This only ever sets the flag; loading a non-legacy definition later does not clear
            // it.
            if (persistenceFilter.IsConvertedFromLegacyReport) IsConvertedFromLegacyReport = true;
            // Without a name in the definition, the file name minus its extension is used:
            // "Sales.xml" with extension ".xml" gives "Sales", while a file "README" with no
            // extension stays "README".
            if (string.IsNullOrEmpty(_report.Name))
            {
                if (!string.IsNullOrEmpty(reportDefinitionFile.Extension))
                    _reportName = reportDefinitionFile.Name.Substring(0, reportDefinitionFile.Name.Length - reportDefinitionFile.Extension.Length);
                else
                    _reportName = reportDefinitionFile.Name;
            }
            else
            {
                _reportName = _report.Name;
            }
            // Reached only after a successful load, since every failure above leaves by an
            // exception.
            ReportFile = reportDefinitionFile;
        }

        /// <summary>
        /// Loads the ActiveReports report definition from a text reader.
        /// </summary>
        /// <param name="reportDefinitionReader">A <see cref="System.IO.TextReader"/> object representing the data source
        /// for the ActiveReports report definition (RDL XML).</param>
        public void Load(TextReader reportDefinitionReader)
        {
            // Outside a designer both the host and its master content service are null, and the
            // filter is built without one.
            IDesignerHost designerHost = this.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
            var masterContentService = designerHost?.GetService(typeof(IMasterContentService)) as IMasterContentService;
            PersistenceFilter persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator, masterContentService);
            try
            {
                // The new definition arrives through the callback, which also overwrites its name
                // with _reportName when one was set beforehand; unlike the file overload,
                // ReportFile and the folder are not touched.
                persistenceFilter.DeserializeRoot(reportDefinitionReader, report =>
                    {
                        _report = report;
                        if (!string.IsNullOrEmpty(_reportName)) _report.Name = _reportName;
                    });
            }
            catch (PersistenceException ex)
            {
                if (ex.ErrorCode == PersistenceException.ErrorCodes.InvalidRootElement)
                    throw new ReportException(GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources.UnrecognizedFileFormat, ex);
                if (ex.ErrorCode == PersistenceException.ErrorCodes.CannotCreateReader)
                    throw new ReportException(GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources.MissingNamespaceURI, ex);
                throw;
            }
            catch (MasterReportNotFoundException ex)
            {
                // A master report that cannot be found is wrapped in ReportException with its own
                // resource message.
                throw new ReportException(CommonResources.UnableToLoadMasterReportException, ex);
            }
            if (persistenceFilter.IsConvertedFromLegacyReport) IsConvertedFromLegacyReport = true;
            // When the host had no master content service but the filter produced one, it is
            // registered with the host so later loads and MergeWithMaster reuse it.
            if ((masterContentService == null) && (persistenceFilter.MasterContentService != null) && (designerHost != null))
            {
                designerHost.AddService(typeof(IMasterContentService), persistenceFilter.MasterContentService);
            }
        }

        /// <summary>
        /// Saves the ActiveReports report definition (RDL XML) to a file.
        /// </summary>
        /// <param name="file">The <see cref="System.IO.FileInfo"/> object representing the file where the ActiveReports report definition
        /// (RDL XML) is to be saved.</param>
        public void Save(FileInfo file)
        {
            PersistenceFilter persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator);
            // Serializes _report, not a copy; ReportFile is updated only after the write returns,
            // so it tracks the last file loaded or saved.
            persistenceFilter.SerializeRoot(_report, file);
            ReportFile = file;
        }

        /// <summary>
        /// Saves the ActiveReports report definition (RDL XML) to an XML writer.
        /// </summary>
        /// <param name="xmlWriter">The <see cref="System.Xml.XmlWriter"/> used as the target for 
        /// receiving the ActiveReports report definition.</param>
        public void Save(XmlWriter xmlWriter)
        {
            if (xmlWriter == null) throw new ArgumentNullException(nameof(xmlWriter));
            // Here the master content service is requested from the site itself, whereas the Load
            // overload goes through the designer host.
            var masterContentService = Site?.GetService(typeof(IMasterContentService)) as IMasterContentService;

            PersistenceFilter persistenceFilter = new PersistenceFilter(this, Report, ResourceLocator, masterContentService);
            persistenceFilter.SerializeRoot(_report, xmlWriter);
        }

        /// <summary>
        /// Converts the report definition to report definition language (RDL) format.
        /// </summary>
        /// <returns>RDL as a <see cref="T:System.String"/> value.</returns>
        public string ToRdlString()
        {
            // Uses the current locator and passes this component along to the model's own
            // serializer.
            return _report.ToRdlString(ResourceLocator, this);
        }
        #endregion load&save

        /// <summary>
        /// Gets or sets IConfigurationProvider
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
        /// Gets the report.
        /// </summary>
        public Report Report
        {
            get
            {
                return _report;
            }
        }

        /// <summary>
        /// Gets or sets resource locator.
        /// </summary>
        public ResourceLocator ResourceLocator
        {
            get { return _resourceLocator; }
            // Assigning a locator also updates the processor of a document that already exists so
            // rendering uses it; a ThemeService already created keeps the locator it was built
            // with.
            set
            {
                _resourceLocator = value;
                if (_document != null)
                {
                    _document.ReportProcessor.ResourceLocator = _resourceLocator;
                }
            }
        }

        /// <summary>
        /// Creates a PageReport from a master from specified URI.
        /// </summary>
        /// <param name="masterUri">An <see cref="System.Uri"/> object representing the master to create report from.</param>
        /// <returns>A new <see cref="PageReport"/> object instance.</returns>
        public static PageReport CreateFromMaster(Uri masterUri)
        {
            // Creates a fresh instance with the default locator, then builds the definition from
            // the master.
            if (masterUri == null) throw new ArgumentNullException("masterUri", "masterUri is null");
            PageReport pageReport = new PageReport();
            CreateFromMasterInternal(masterUri, pageReport);
            return pageReport;
        }

        /// <summary>
        /// Creates PageReport from master for specified report and <see cref="ResourceLocator"/>.
        /// </summary>
        /// <param name="masterName">The name of master file.</param>
        /// <param name="resourceLocator"><see cref="ResourceLocator"/> for resolving masters.</param>
        /// <returns>A new <see cref="PageReport"/> object instance.</returns>
        public static PageReport CreateFromMaster(string masterName, ResourceLocator resourceLocator)
        {
            if (string.IsNullOrEmpty(masterName)) throw new ArgumentException("masterName is null or empty");
            if (resourceLocator == null) throw new ArgumentNullException("resourceLocator", "resourceLocator is null");
            var masterUri = resourceLocator.BaseUri == null ? new Uri(masterName) : new Uri(resourceLocator.BaseUri, masterName);
            PageReport pageReport = new PageReport();
            // Assigned before the master is loaded so resolution goes through the caller's
            // locator.
            pageReport.ResourceLocator = resourceLocator;
            CreateFromMasterInternal(masterUri, pageReport);
            return pageReport;
        }

        internal string InternalName { get; set; }
        internal FileInfo ReportFile
        {
            get; private set;
        }

        /// <summary>
        /// Built on first use from the report and locator current at that moment, then reused.
        /// </summary>
        internal ThemeService ThemeService
        {
            get { return _themeService ?? (_themeService = new ThemeService(Report, ResourceLocator)); }
        }

        /// <summary>
        /// The static constructor runs once before the type is first used, so the barcode setting
        /// and chart registration are shared by all instances.
        /// </summary>
        static PageReport()
        {
            // Copies a barcode option from the section report model into the shared barcode
            // utilities.
            BarcodeUtils.ForceEan13BarcodeChecksumCaption = SectionReportModel.Barcode.ForceEan13BarcodeChecksumCaption;
            InitDvChart();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InitDvChart()
        {
            try
            {
                // Serializing a small value forces System.Text.Json to load before the assemblies
                // are listed below; any failure here is swallowed.
                _ = System.Text.Json.JsonSerializer.Serialize(new JsonWarmupWrapper<string>("x"));
            }
            catch { }
            // The loaded assemblies are captured once; assemblies loaded after this point are
            // invisible to the handler.
            var asms = System.AppDomain.CurrentDomain.GetAssemblies();
            var json = asms.FirstOrDefault(x => x.FullName.Contains("System.Text.Json"));
            // Any request whose name mentions System.Text.Json gets the already loaded copy
            // whatever version is asked for; other names must match a captured assembly's full
            // name exactly, and null is returned otherwise so normal resolution continues.
            ResolveEventHandler handler = (_, args) =>
            {
                if (args.Name.Contains("System.Text.Json")) return json;
                return asms.FirstOrDefault(x => x.FullName == args.Name);
            };

            // The handler is attached only while charts register and is removed in finally even
            // when registration throws.
            AppDomain.CurrentDomain.AssemblyResolve += handler;
            try
            {
                ChartReportItemRegistrar.Register();
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= handler;
            }
        }

        /// <summary>
        /// Chains to the default constructor, then stores the name that Load(TextReader) later
        /// writes into the definition.
        /// </summary>
        internal PageReport(string reportName) : this()
        {
            _reportName = reportName;
        }

        /// <summary>
        /// Wraps the given definition as is, with a locator that has no base URI.
        /// </summary>
        internal PageReport(Report report)
        {
            _report = report;
            _resourceLocator = new DefaultResourceLocator();
            ValidateLicense();
        }
        #region Activation

        /// <summary>
        /// Gets the licensing kind for the current assembly.
        /// </summary>
        [Browsable(false)]
        public LicenseLevel LicenseLevel
        {
            get
            {
                // The level comes from three checker queries: unlicensed first, then trial or
                // full, each split by pro; for example a pro trial license yields ProTrial.
                if (!LicenseChecker.IsLicensed(_license)) return LicenseLevel.Unlicensed;
                bool isProLicensed = LicenseChecker.IsProLicensed(_license);
                if (LicenseChecker.IsTrial(_license))
                    return isProLicensed ? LicenseLevel.ProTrial : LicenseLevel.StdTrial;
                else
                    return isProLicensed ? LicenseLevel.ProLicensed : LicenseLevel.StdLicensed;
            }
        }

        /// <summary>
        /// Sets a license for the specified <see cref="T:GrapeCity.ActiveReports.PageReport" />.
        /// </summary>
        /// <param name="license">The license instance.</param>
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("This method has been deprecated.", true)]
        public void SetLicense(License license)
        {
        }

        private void ValidateLicense()
        {
            try
            {
                // A validation failure is captured in _licenseError and leaves _license
                // unassigned.
                _license = GetLicense(this);
            }
            catch (LicenseException ex)
            {
                _licenseError = ex;
            }
        }

        /// <summary>
        /// Gets the license related exception (if any).
        /// </summary>
        internal LicenseException LicenseError
        {
            get { return _licenseError; }
        }

        private static License GetLicense(object obj)
        {
            License license = null;
            // Validation runs inside ExecuteWithMemberAccessAssert; the lambda writes the captured
            // local, which is returned afterwards, and an exception from Validate propagates to
            // ValidateLicense.
            AssertionHelper.ExecuteWithMemberAccessAssert(_ =>
            {
                license = LicenseManager.Validate(typeof(PageReport), obj);
            });
            return license;
        }
        #endregion

        /// <summary>
        /// Releases the resources used by the <see cref="PageReport"/>.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed cleanup happens when disposing; the license field is cleared after
            // disposal.
            if (disposing)
            {
                if (_license != null)
                {
                    _license.Dispose();
                    _license = null;
                }
                if (_document != null)
                    _document.Dispose();
            }
            base.Dispose(disposing);
        }

		/// <summary>
        /// Merges report with master.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void MergeWithMaster()
        {
            if (_report == null) return;

            IDesignerHost designerHost = this.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
            var masterContentService = designerHost?.GetService(typeof(IMasterContentService)) as IMasterContentService;
            // When the host offers no master content service, one is built over the current report
            // and handed to the host if there is one.
            if (masterContentService == null)
            {
                masterContentService = new MasterContentService(_report, _report);
                designerHost?.AddService(typeof(IMasterContentService), masterContentService);
            }
            // The merge returns a new definition, which replaces _report.
            _report = _report.MergeWithMaster(ResourceLocator, masterContentService);
        }

        IComponent IReportComponentFactory.CreateComponent(Type componentType)
        {
            // componentType needs a public parameterless constructor and must implement
            // IComponent, or the activation or the cast throws.
            return (IComponent)Activator.CreateInstance(componentType);
        }

		
		internal string ReportFolder
        {
            get
            {
                return _reportFolder;
            }
        }

        /// <summary>
        /// For internal use.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetReportFolder(string reportFolder)
        {
            // Changes only the recorded folder; the locator's BaseUri is left as it was.
            _reportFolder = reportFolder;
        }

        /// <summary>
        /// Gets the report name.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ReportName
        {
            get
            {
                // Falls back to the definition's name and caches it; if the definition has no name
                // the result stays empty or null.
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
        /// For internal use only.
        /// </summary>
        public bool IsConvertedFromLegacyReport { get; set; } = false;

        /// <summary>
        /// INTERNAL USE ONLY!!!!
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This property is deprecated and will be removed.")]
        public bool HasDelayedContent
        {
            get
            {
                // Computed on first read and cached; later edits to the report do not change the
                // answer.
                if (!_hasDelayedContent.HasValue)
                {
                    bool headerDelayed = false, footerDelayed = false;
                    // Header and footer are optional and count as not delayed when absent.
                    if (Report.PageHeader != null)
                        headerDelayed = ContainsDelayedContent(Report.PageHeader.Components);
                    bool bodyDelayed = ContainsDelayedContent(Report.Body.Components);
                    if (Report.PageFooter != null)
                        footerDelayed = ContainsDelayedContent(Report.PageFooter.Components);

                    _hasDelayedContent = headerDelayed || bodyDelayed || footerDelayed;
                }
                return _hasDelayedContent.Value;
            }
        }

        /// <summary>
        /// Depth-first search that stops at the first delayed item; containers are searched
        /// recursively through their own Components.
        /// </summary>
        private static bool ContainsDelayedContent(ReportComponentCollection components)
        {
            if (components == null)
                return false;
            foreach (var component in components)
            {
                if (ContainsDelayedContent(component))
                {
                    return true;
                }
                else if (component is IReportComponentContainer container && ContainsDelayedContent(container.Components))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool ContainsDelayedContent(ReportComponent reportComponent)
        {
            // A table of contents always counts as delayed; a TextBox counts when any of its
            // expressions is a delayed-content expression; every other component does not.
            if (reportComponent is TableOfContents) return true;
            if (reportComponent is TextBox textBox)
            {
                return textBox.GetExpressions().Any(e => e.Expression.IsDelayedContentExpression());
            }
            return false;
        }

        internal static PageReport DeepCopy(PageReport source)
        {
            // The copy is made by writing the source as RDL to memory and loading that into a new
            // instance, so the two do not share model objects.
            using var mem = new MemoryStream();
            var xmlSettings = new XmlWriterSettings
            {
                Encoding = System.Text.Encoding.UTF8,
                CloseOutput = false
            };
            // CloseOutput is false, so disposing the XmlWriter flushes it but leaves the memory
            // stream open for reading.
            using (var xml = XmlWriter.Create(mem, xmlSettings))
                source.Save(xml);
            // Rewinds so the reader starts at the beginning of the written XML.
            mem.Position = 0;
            // These settings are assigned before Load so it runs with the source's locator; the
            // same locator, configuration and font resolver objects end up shared by both
            // instances.
            var copy = new PageReport
            {
                ConfigurationProvider = source.ConfigurationProvider,
                ResourceLocator = source.ResourceLocator,
                FontResolver = source.FontResolver
            };
            // The copy is loaded through the reader overload, so the source's ReportFile and
            // folder are not carried over.
            using (TextReader tr = new StreamReader(mem))
                copy.Load(tr);
            return copy;
        }

        private static void CreateFromMasterInternal(Uri masterUri, PageReport pageReport)
        {
            using (var defaultDefinitionStream = InitDefaultDefinitionStream(masterUri))
            {
                // The stream comes back positioned at its end, so it is flushed and rewound before
                // the reader is created.
                defaultDefinitionStream.Flush();
                TextReader defaultDefinitionReader;
                defaultDefinitionStream.Seek(0, SeekOrigin.Begin);
                defaultDefinitionReader = new StreamReader(defaultDefinitionStream);

                using (defaultDefinitionReader)
                {
                    // The stub definition carries only the master reference; the filter below then
                    // builds the real report from that master and replaces _report.
                    pageReport.Load(defaultDefinitionReader);
                }
            }
            PersistenceFilter persistenceFilter = new PersistenceFilter(pageReport, pageReport.Report, pageReport.ResourceLocator);
            pageReport._report = persistenceFilter.CreateFromMaster();
        }

        private static Stream InitDefaultDefinitionStream(Uri masterUri)
        {
            // The URI is XML-escaped so characters such as & or < cannot break the stub markup,
            // e.g. "a&b" becomes "a&amp;b".
            string customProperties = string.Format("<CustomProperties>" +
                "\t<CustomProperty>" +
                "\t\t<Name>MasterReport</Name>" +
                "\t\t<Value>{0}</Value>" +
                "\t</CustomProperty>" +
                "</CustomProperties>", System.Security.SecurityElement.Escape(masterUri.ToString()));
            var localeFormat = new MetricLocaleFormat();
            // The default RDL template is formatted with the custom properties block as its only
            // argument.
            var defaultDefinition = string.Format(localeFormat.DefaultRdlFormat, customProperties);
            var body = System.Text.Encoding.UTF8.GetBytes(defaultDefinition);
            MemoryStream defaultDefinitionStream = new MemoryStream();
            defaultDefinitionStream.Write(body, 0, body.Length);
            // Returned positioned at the end of the written bytes; the caller rewinds before
            // reading.
            return defaultDefinitionStream;
        }
    }
}
