/*
 * Owns report processing for a single PageReport: the constructor merges a master report into a
 * copy when needed, and a ReportProcessor is created on first use with a custom code context
 * provider, data tree configuration and a service provider. The LocateDataSource and
 * LocateCredentials events supply data and credentials to processing through LocateDataSourceFn
 * and ResolveCredentialsFn, and InitializeReportHandlers routes another document's functions into
 * these events. Render checks license and arguments, gets the report from GetRenderableReport and
 * passes it with a copy of the settings to the rendering extension, converting failures into
 * report exceptions. Services answers the processor's service requests and caches what it creates;
 * Dispose drops the processor and report and releases the assembly loader.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Expressions.Remote.Internal;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Export;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Reflection;
using System.Threading;
using GrapeCity.ActiveReports.Core.Data;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Exceptions;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering.Image;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Globalization;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.JpCalendar;
using GrapeCity.ActiveReports.Rdl.Flow.Consistency;
using GrapeCity.ActiveReports.ReportsCore;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.FlowReports;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Layout;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map;
using GrapeCity.ActiveReports.ReportsCore.Utility;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Document
{
    /// <summary>
    /// Provides in-memory access to a report page layout definition.
    /// </summary>
    public sealed partial class PageDocument : IDisposable
    {
        #region Prepare internal

        /// <summary>
        /// A report naming a master is merged into a deep copy, so the caller's definition is left
        /// unchanged; an already merged report is merged again only when it has a Site. For
        /// example, an empty MasterReport returns the same instance, while a named master with
        /// IsMerged false returns a merged copy.
        /// </summary>
        private static PageReport PrepareReportDefinition(PageReport report)
        {
            var definition = report;
            if (report.Report.MasterReport.Length > 0 && (!report.Report.IsMerged || report.Report.Site != null))
            {
                var copy = PageReport.DeepCopy(report);
                copy.MergeWithMaster();
                definition = copy;
            }

            return definition;
        }

        #endregion Prepare internal

        #region Data management

        private object GetLocateDataSourceFn(LocateDataSourceArgs args)
        {
            // The event is copied to a local so the null check and the call use the same delegate
            // list; with no handler the result is null.
            var handler = LocateDataSource;
            if (handler == null)
                return null;

            var localizeArgs = new LocateDataSourceEventArgs(args.Report, args.DataSet, args.Parameters);
            handler(this, localizeArgs);
            return localizeArgs.Data;
        }

        private LoginPasswordCredentials GetResolveCredentialsFn(DataSource dataSource, string reportPath)
        {
            // With no handler, an empty login and password are returned rather than null.
            if (LocateCredentials == null)
            {
                return new LoginPasswordCredentials(string.Empty, string.Empty);
            }

            // Handlers fill UserName and Password on the args; whatever they leave is passed on as
            // is.
            var args = new LocateCredentialsEventArgs(dataSource, reportPath, CommonResources.DefaultCredentialsPrompt);
            LocateCredentials(this, args);
            return new LoginPasswordCredentials(args.UserName, args.Password);
        }

        /// <summary>
        /// Each call adds another pair of handlers that forward to the other document's functions,
        /// so that document's handlers answer for this one; the report path passed to data location
        /// is an empty string.
        /// </summary>
        public void InitializeReportHandlers(PageDocument document)
        {
            LocateDataSource +=
                (sender, args) =>
                    args.Data = document.LocateDataSourceFn(
                        new LocateDataSourceArgs(args.Report, args.DataSet, args.Parameters, ""));

            LocateCredentials += (sender, args) =>
                                 {
                                     var credentials = document.ResolveCredentialsFn(args.DataSource, args.ReportPath);
                                     args.UserName = credentials.Login;
                                     args.Password = credentials.Password;
                                 };
        }

        #endregion Data management

        private const string Key = "<RSA_KEY_PLACEHOLDER>";

        /// <summary>
        /// The prepared definition, which may be a merged copy rather than the instance passed in;
        /// set to null by Dispose.
        /// </summary>
        private PageReport _pageReport;

        /// <summary>
        /// Created on first read of ReportProcessor or replaced by the Data setter; set to null by
        /// Dispose.
        /// </summary>
        private ReportProcessor _reportProcessor;

        private bool _isDisposed;

        /// <summary>
        /// The most recent custom code build failure, cleared at the start of each
        /// GetRenderableReport.
        /// </summary>
        private Exception _codeException;

        private InteractiveActions _interactiveActions;

        private IAssemblyLoader _assemblyLoader;

        /// <summary>
        /// The evaluation message kept for this document; it is returned by the processor's message
        /// callback and written into saved snapshots.
        /// </summary>
        private string _evaluationMessage;

        /// <summary>
        /// Cached by the Printer getter; ResetPrinter sets it to null to force a new instance.
        /// </summary>
        private Printer _printer;

        static PageDocument()
        {
            // Runs once per app domain, before the first instance or static member is used.
            CultureInfoExtension.InitJpCalendar();
        }

        /// <summary>
        /// Initializes a new instance of PageDocument.
        /// </summary>
        /// <param name="pageReport"><see cref="PageReport" /> instance with initialized report definition and ResourceLocator or a non-null SiteDefinition instance.</param>
        public PageDocument(PageReport pageReport)
        {
            // A null report is rejected before any preparation.
            if (pageReport == null)
            {
                throw new ArgumentNullException(nameof(pageReport));
            }

            // The document registers itself on the prepared report, so after a merge only the copy
            // points back to this document.
            _pageReport = PrepareReportDefinition(pageReport);
            _pageReport.Document = this;
        }

        #region Private helpers

        /// <summary>
        /// The report processor is created on the first use of this getter or by the Data setter.
        /// </summary>
        internal ReportProcessor ReportProcessor
        {
            get
            {
                // Built on first use with no snapshot; the Data setter is the other way a
                // processor is created.
                return _reportProcessor ?? (_reportProcessor = CreateReportProcessor());
            }
        }

        private ReportProcessor CreateReportProcessor(ReportSnapshot snapshot = null)
        {
            // The Code provider builds the report's custom code on demand; parameters are wrapped
            // in Lazy so args.Parameters is read only if the code asks for it, and at most once.
            var customCtxProviders = new Dictionary<string, Func<CustomContextArgs, object>>
            {
                {"Code", args =>
                    {
                        try
                        {
                            var pars = new Lazy<Parameters>(() => args.Parameters);
                            return ReportCustomCodeBuilder.Build(
                                args.Report,
                                PageReport.Site?.GetService(typeof(IInstanceFactory)) as IInstanceFactory,
                                AssemblyLoader,
                                () => pars.Value);
                        }
                        catch (Exception e)
                        {
                            // Recording the failure lets GetRenderableReport rethrow it unwrapped
                            // after processing returns.
                            _codeException = e;
                            throw;
                        }
                    }
                }
            };

            // The configuration is rebuilt with each new processor, and its data providers come
            // from the current configuration.
            DataTreeBuilderConfig = new DataTreeBuilderConfig
            {
                ResolveCredentials = ResolveCredentialsFn,
                LocateDataSource = LocateDataSourceFn,
                DataProviders = GetDataProvidersFactory()
            };

            try
            {
                var reportProcessor = new ReportProcessor(
                    PageReport.Report,
                    PageReport.ResourceLocator,
                    DataTreeBuilderConfig,
                    customCtxProviders,
                    snapshot,
                    new Services(PageReport, this))
                {
                    ReportItemFactory = CustomReportItemFactory.Instance
                };

                reportProcessor.SetLicenseLevel(_pageReport.LicenseLevel);
                reportProcessor.SetEvaluationMessage(v =>
                    _evaluationMessage ?? string.Format(v
                            ? CommonResources.EvaluationNoticePro
                            : CommonResources.EvaluationNotice,
                        ProductInfo.MajorVersion, ProductInfo.Copyright,
                        "sales@reports-vendor.example"));

                EvalPosition evalPosition = EvalPosition.Bottom;
                // The message position comes from localized resource text, parsed by enum name.
                Enum.TryParse<EvalPosition>(CommonResources.EvaluationPosition, out evalPosition);
                reportProcessor.SetEvaluationMessagePosition(evalPosition);
                reportProcessor.SetErrorMessageLocalizationService(new LocalizedTextProvider());
                return reportProcessor;
            }
            catch (ReportParameterException e)
            {
                // Only parameter errors raised while the processor is built are converted here;
                // other exceptions propagate unchanged.
                throw PageDocumentException.ReportParameterException(e);
            }
        }

        private CustomDataProvidersFactory GetDataProvidersFactory()
        {
            // Without a configuration provider the defaults are used, and connection string names
            // are resolved through ConnectionStringNames.
            var configuration = new ReportingConfiguration(PageReport.ConfigurationProvider ?? new DefaultConfigurationProvider());
            return new CustomDataProvidersFactory(configuration.DataProviders, ConnectionStringNames.GetConnectionString);
        }

        /// <summary>
        /// Services created on request are cached in fields for the life of this instance, and each
        /// chained service is resolved through GetService so the chain shares those caches;
        /// unmatched types fall back to the report's Site and give null when there is no Site.
        /// </summary>
        private sealed class Services: IServiceProvider
        {
            private readonly PageReport _pageReport;

            private readonly PageDocument _pageDocument;

            private IConfigurationProvider _configurationProvider;

            private IConfigurationManager _configurationManager;

            private ITileProvidersManager _tileProviderManager;

            private IMapTileProviderFactory _mapTileProviderFactory;

            private ITextLayoutService _textLayoutService;

            private IFontsFactory _fontsFactory;

            public Services(PageReport pageReport, PageDocument pageDocument)
            {
                _pageReport = pageReport;
                _pageDocument = pageDocument;
            }

            public object GetService(Type serviceType)
            {
                if (typeof(IReportInformationService) == serviceType)
                {
                    // A new ReportInfo is returned on each request, each stamped with the time it
                    // was created.
                    return new ReportInfo(_pageReport);
                }

                if (typeof(PageDocument) == serviceType)
                {
                    return _pageDocument;
                }

                if (typeof(PageReport) == serviceType)
                {
                    return _pageReport;
                }

                if (typeof(IConfigurationProvider) == serviceType)
                {
                    // The report's own provider is returned without caching; a default provider is
                    // created and cached only when the report has none, and once cached it wins
                    // over any provider set on the report later.
                    return _configurationProvider ??
                           _pageReport.ConfigurationProvider ?? (_configurationProvider =
                               new DefaultConfigurationProvider());
                }

                // The match holds for IConfigurationManager and for any type derived from it, and
                // the same cached instance answers all of them.
                if (typeof(IConfigurationManager).IsAssignableFrom(serviceType))
                {
                    return _configurationManager ?? (_configurationManager =
                               new ReportingConfiguration((IConfigurationProvider)GetService(typeof(IConfigurationProvider))));
                }

                if (typeof(ITileProvidersManager).IsAssignableFrom(serviceType))
                {
                    // The tile manager is built from the configuration manager, and the map tile
                    // factory below is built from this manager.
                    return _tileProviderManager ?? (_tileProviderManager =
                               new ConfigurableTileProvidersManager(
                                   (IConfigurationManager)GetService(typeof(IConfigurationManager))));
                }

                if (typeof(IMapTileProviderFactory).IsAssignableFrom(serviceType))
                {
                    return _mapTileProviderFactory ?? (_mapTileProviderFactory = new MapTileProviderFactory(
                        (ITileProvidersManager)GetService(typeof(ITileProvidersManager)), null));
                }

                if (typeof(ITextLayoutService) == serviceType)
                {
                    // The report language, evaluated as a constant and converted with the
                    // invariant culture, selects the text layout; with no language the service
                    // gets null.
                    return _textLayoutService ?? (_textLayoutService =
                               new TextLayoutService(
                                   _pageReport.Report.Language != null
                                       ? Convert.ToString(_pageReport.Report.Language.EvalConst(),
                                           CultureInfo.InvariantCulture)
                                       : null));
                }

                if (typeof(IImageConverterService) == serviceType)
                {
                    return ImageConverterService.InstanceExport;
                }

                if (typeof(IFontsFactory) == serviceType)
                {
                    // Font resolution order is: the cached factory, then the report's
                    // FontResolver, then global fonts under the default configuration, then the
                    // configured FontFactory.
                    if (_fontsFactory != null)
                    {
                        return _fontsFactory;
                    }

                    if (_pageReport.FontResolver == null)
                    {
                        // If configuration provider is default then return default system font cache.
                        if (GetService(typeof(IConfigurationProvider)) is DefaultConfigurationProvider)
                        {
                            return _fontsFactory = GlobalFonts.Fonts;
                        }

                        // The configuration manager is resolved through GetService, so the
                        // configured font factory is found even if it was not requested earlier;
                        // otherwise the global fonts are used.
                        var fc = ((IConfigurationManager)GetService(typeof(IConfigurationManager)))?.FontFactory;
                        return _fontsFactory = fc != null
                            ? GlobalFonts.CreateConfigFactory(fc)
                            : GlobalFonts.Fonts;
                    }

                    // An explicit FontResolver on the report wins and is adapted to the factory
                    // interface.
                    return _fontsFactory = new FontResolverAdapter(_pageReport.FontResolver);
                }

                // Unmatched types go to the report's Site, giving null when there is none.
                return _pageReport.Site?.GetService(serviceType);
            }
        }

        /// <summary>
        /// ExecutionTime is fixed at construction; Language reflects the current culture at the
        /// moment it is read, and UserID is always empty.
        /// </summary>
        private sealed class ReportInfo : IReportInformationService
        {
            private readonly PageReport _pageReport;

            public ReportInfo(PageReport pageReport)
            {
                _pageReport = pageReport;
                ExecutionTime = DateTime.Now;
            }

            public DateTime ExecutionTime { get; set; }

            public string UserID => "";

            public string Language => CultureInfo.CurrentCulture.Name;

            public string ReportFolder => _pageReport.ReportFolder;

            public string ReportName => _pageReport.ReportName;
        }

        #endregion Private helpers

        #region Public methods

        /// <summary>
        /// Renders the report using the specified rendering extension and output streams.
        /// </summary>
        /// <param name="renderingExtension">The report rendering extension instance.</param>
        /// <param name="streams">The instance that provides access to output streams.</param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams)
        {
            // Each shorter overload forwards to the next with defaults: no settings, no data
            // refresh, no parameter refresh, no cancellation and no progress.
            Render(renderingExtension, streams, null);
        }

        /// <summary>
        /// Renders the report using the specified rendering extension and output streams.
        /// </summary>
        /// <param name="renderingExtension">The report rendering extension instance.</param>
        /// <param name="streams">The instance that provides access to output streams.</param>
        /// <param name="settings">Renderer settings.</param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings)
        {
            Render(renderingExtension, streams, settings, false);
        }

        /// <summary>
        /// Renders the report using the specified rendering extension and output streams.
        /// </summary>
        /// <param name="renderingExtension">The report rendering extension instance.</param>
        /// <param name="streams">The instance that provides access to output streams.</param>
        /// <param name="settings">Renderer settings.</param>
        /// <param name="forceDataRefresh">Reevaluate report data, expressions and layout.</param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings, bool forceDataRefresh)
        {
            Render(renderingExtension, streams, settings, forceDataRefresh, false, System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// Renders the report using the specified rendering extension and output streams.
        /// </summary>
        /// <param name="renderingExtension">The report rendering extension instance.</param>
        /// <param name="streams">The instance that provides access to output streams.</param>
        /// <param name="settings">Renderer settings.</param>
        /// <param name="forceDataRefresh">Reevaluate report data, expressions and layout.</param>
        /// <param name="forceParameterDataRefresh">Reevaluate report parameter data.</param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings, bool forceDataRefresh, bool forceParameterDataRefresh)
        {
            Render(renderingExtension, streams, settings, forceDataRefresh, forceParameterDataRefresh, CancellationToken.None);
        }

        /// <summary>
        /// Renders the report using the specified rendering extension and output streams.
        /// </summary>
        /// <param name="renderingExtension">The report rendering extension instance.</param>
        /// <param name="streams">The instance that provides access to output streams.</param>
        /// <param name="settings">Renderer settings.</param>
        /// <param name="forceDataRefresh">Reevaluate report data, expressions and layout.</param>
        /// <param name="forceParameterDataRefresh">Reevaluate report parameter data.</param>
        /// <param name="token">CancellationToken.</param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings, bool forceDataRefresh, bool forceParameterDataRefresh, CancellationToken token)
        {
            Render(renderingExtension, streams, settings, forceDataRefresh, forceParameterDataRefresh, token, null);
        }

        /// <summary>
        /// Renders the report using the specified rendering extension and output streams.
        /// </summary>
        /// <param name="renderingExtension">The report rendering extension instance.</param>
        /// <param name="streams">The instance that provides access to output streams.</param>
        /// <param name="settings">Renderer settings.</param>
        /// <param name="forceDataRefresh">Reevaluate report data, expressions and layout.</param>
        /// <param name="forceParameterDataRefresh">Reevaluate report parameter data.</param>
        /// <param name="token">CancellationToken.</param>
        /// <param name="progress">Optional argument to report progress info while report is being rendered.</param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings, bool forceDataRefresh, bool forceParameterDataRefresh, CancellationToken token, IProgress<ProgressInfo> progress)
        {
            // After Dispose the report is null, so Render returns without output instead of
            // throwing.
            if (_pageReport == null)
            {
                return;
            }

            // A license error is thrown before the arguments are checked.
            if (_pageReport.LicenseError != null)
            {
                throw _pageReport.LicenseError;
            }

            if (renderingExtension == null)
            {
                throw new ArgumentNullException(nameof(renderingExtension));
            }

            try
            {
                var report = GetRenderableReport(forceDataRefresh, forceParameterDataRefresh, token);
                // Only trackable extensions receive progress; settings are copied, or replaced by
                // an empty collection when null, so the extension cannot change the caller's
                // collection.
                if (renderingExtension is ITrackableRenderingExtension tre)
                {
                    tre.Render(report, streams, settings != null ? new NameValueCollection(settings) : new NameValueCollection(), token, progress);
                }
                else
                {
                    renderingExtension.Render(report, streams, settings != null ? new NameValueCollection(settings) : new NameValueCollection(), token);
                }
            }
            catch (ValidationReportException e)
            {
                throw PageDocumentException.ValidationReportException(e);
            }
            catch (ReportParameterException e)
            {
                throw PageDocumentException.ReportParameterException(e);
            }
            catch (ReportException)
            {
                // Report and license exceptions are rethrown unchanged.
                throw;
            }
            catch (LicenseException)
            {
                throw;
            }
            catch (OperationCanceledException oce)
            {
                // The new cancellation exception keeps the message and token but not the original
                // as an inner exception.
                throw new OperationCanceledException(oce.Message, oce.CancellationToken);
            }
            catch (DataEngineException e)
            {
                // Data engine failures are reported as invalid data, not as internal errors.
                throw new ReportException(CommonResources.DataEngineErrorOccurred, e)
                {
                    ErrorCode = ReportProcessingError.InvalidData
                };
            }
            catch (DataBindingException e)
            {
                throw PageDocumentException.DataBindingFailed(e);
            }
            catch (DataException e)
            {
                throw PageDocumentException.InvalidDataException(e);
            }
            catch (EraConfigurationException e)
            {
                throw PageDocumentException.EraConfigurationException(e);
            }
            catch (LayoutException e)
            {
                throw PageDocumentException.LayoutException(e);
            }
            catch (ReportStoreException e)
            {
                throw PageDocumentException.ReportStoreException(e);
            }
            catch (FormatException e)
            {
                throw new ReportException(BuildErrorMessage(e, e.Message), e)
                {
                    ErrorCode = ReportProcessingError.InternalError
                };
            }
            catch (InvalidVariantOperationException e)
            {
                throw new ReportException(BuildErrorMessage(e), e)
                {
                    ErrorCode = ReportProcessingError.InternalError
                };
            }
            catch (Exception ex)
            {
                // Any other failure becomes an internal error whose message includes the original
                // message, with the original kept as the cause.
                throw new ReportException(
                    string.Format(CommonResources.UnexpectedErrorOccurredFormat, ex.Message), ex)
                {
                    ErrorCode = ReportProcessingError.InternalError
                };
            }
        }

        #endregion Public methods

        #region Public properties

        /// <summary>
        /// Gets or sets the LocateDataSource event handler.
        /// </summary>
        public event LocateDataSourceEventHandler LocateDataSource;

        /// <summary>
        /// Gets or sets the LocateCredentials event handler.
        /// </summary>
        public event LocateCredentialsEventHandler LocateCredentials;

        /// <summary>
        /// Gets the parameters for this report definition.
        /// </summary>
        public ParameterCollection Parameters => ReportProcessor.Parameters;

        /// <summary>
        /// Gets the PageReport that was used to create this document.
        /// </summary>
        public PageReport PageReport => _pageReport;

        /// <summary>
        /// Returns the Func that locates data source.
        /// </summary>
        public Func<LocateDataSourceArgs, object> LocateDataSourceFn => GetLocateDataSourceFn;

        /// <summary>
        /// Returns the Func that resolves credentials.
        /// </summary>
        public ResolveCredentials ResolveCredentialsFn => GetResolveCredentialsFn;

        #endregion Public properties

        #region IDisposable implementation

        /// <summary>
        /// Releases all resources currently used by this Report instance.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing; the processor is only dropped, while the assembly loader
            // is disposed right away.
            if (_isDisposed)
            {
                return;
            }

            _reportProcessor = null;
            _assemblyLoader?.Dispose();
            _pageReport = null;
            // Marking the document disposed here is what makes repeated Dispose calls return
            // early.
            _isDisposed = true;
        }

        /// <summary>
        /// The report does not have content.
        /// </summary>
        public bool IsEmpty => GetIsEmpty();

        #endregion IDisposable implementation
    }
}
