using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.JpCalendar;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.ReportsCore;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Layout;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Document
{
    using LocateDataSourceArgs = GrapeCity.ActiveReports.Rendering.LocateDataSourceArgs;
    using LoginPasswordCredentials = GrapeCity.ActiveReports.Rendering.DataProcessing.LoginPasswordCredentials;
    /// <summary>
    /// Encapsulates a processed report that essentially has been compiled for efficient processing.
    /// </summary>
    public sealed class PageDocument : IDisposable
    {
        private const string Key = "<RSAKeyValue>RSA_KEY_PLACEHOLDER</RSAKeyValue>";

        /// <summary>
        /// Setting Data replaces the whole processor with one seeded from the snapshot; reading it
        /// goes through ReportProcessor, which creates a processor on first use.
        /// </summary>
        internal GrapeCity.ActiveReports.Core.Rendering.Data.ReportSnapshot Data { get => ReportProcessor.Data; private set => _reportProcessor = CreateReportProcessor(value); }
        private ReportProcessor _reportProcessor;
        private bool _isDisposed;
        private Exception _codeException;
        private InteractiveActions _interactiveActions;

        /// <summary>
        /// Gets a printing settings for the report.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public PrintOptions PrintOptions { get; } = PrintOptions.CreateDefault();

        static PageDocument()
        {
            CultureInfoExtension.InitJpCalendar();
        }

        /// <summary>
        /// Initializes an instance of the PageDocument object with a PageReport to use.
        /// </summary>
        public PageDocument(PageReport pageReport)
        {
            if (pageReport == null)
                throw new ArgumentNullException(nameof(pageReport));
            _pageReport = PrepareReportDefinition(pageReport);
            _pageReport.Document = this;
        }

        /// <summary>
        /// Renders the document (including reprocessing of all data) with a rendering extension.
        /// </summary>
        /// <param name="renderingExtension">Rendering extension used for output.</param>
        /// <param name="streams">A streams used for output or null if extension shouldn't write to the streams.</param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams)
        {
            Render(renderingExtension, streams, null);
        }

        /// <summary>
        /// Renders the document (including reprocessing of all data) with a rendering extension and settings.
        /// </summary>
        /// <param name="renderingExtension">Rendering extension used for output.</param>
        /// <param name="streams">A streams used for output or null if extension shouldn't write to the streams.</param>
        /// <param name="settings">Settings to be passed to the rendering extension.</param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings)
        {
            Render(renderingExtension, streams, settings, false);
        }

        /// <summary>
        /// Renders the document (including reprocessing of all data) with a rendering extension and settings.
        /// </summary>
        /// <param name="renderingExtension">Rendering extension used for output.</param>
        /// <param name="streams">A streams used for output or null if extension shouldn't write to the streams.</param>
        /// <param name="settings">Settings to be passed to the rendering extension.</param>
        /// <param name="forceDataRefresh">
        /// If true, clears all cached data to force re-query.
        /// </param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings, bool forceDataRefresh)
        {
            Render(renderingExtension, streams, settings, forceDataRefresh, false);
        }

        /// <summary>
        /// Renders the document (including reprocessing of all data) with a rendering extension and settings.
        /// </summary>
        /// <param name="renderingExtension">Rendering extension used for output.</param>
        /// <param name="streams">A streams used for output or null if extension shouldn't write to the streams.</param>
        /// <param name="settings">Settings to be passed to the rendering extension.</param>
        /// <param name="forceDataRefresh">If true, clears all cached data to force re-query.</param>
        /// <param name="forceParameterDataRefresh">
        /// If true, clears all cached parameter data to force re-query.
        /// </param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings, bool forceDataRefresh, bool forceParameterDataRefresh)
        {
            Render(renderingExtension, streams, settings, forceDataRefresh, forceParameterDataRefresh, CancellationToken.None);
        }

        /// <summary>
        /// Renders the document (including reprocessing of all data) with a rendering extension and settings.
        /// </summary>
        /// <param name="renderingExtension">Rendering extension used for output.</param>
        /// <param name="streams">A streams used for output or null if extension shouldn't write to the streams.</param>
        /// <param name="settings">Settings to be passed to the rendering extension.</param>
        /// <param name="forceDataRefresh">
        /// If true, clears all cached data to force re-query.
        /// </param>
        /// <param name="forceParameterDataRefresh">
        /// If true, clears all cached parameter data to force re-query.
        /// </param>
        /// <param name="token">A cancellation token.</param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings, bool forceDataRefresh, bool forceParameterDataRefresh, CancellationToken token)
        {
            Render(renderingExtension, streams, settings, forceDataRefresh, forceParameterDataRefresh, token, null);
        }

        /// <summary>
        /// Renders the document (including reprocessing of all data) with a rendering extension and settings.
        /// </summary>
        /// <param name="renderingExtension">Rendering extension used for output.</param>
        /// <param name="streams">A streams used for output or null if extension shouldn't write to the streams.</param>
        /// <param name="settings">Settings to be passed to the rendering extension.</param>
        /// <param name="forceDataRefresh">
        /// If true, clears all cached data to force re-query.
        /// </param>
        /// <param name="forceParameterDataRefresh">
        /// If true, clears all cached parameter data to force re-query.
        /// </param>
        /// <param name="token">A cancellation token.</param>
        /// <param name="progress">Progress reporter.</param>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings, bool forceDataRefresh, bool forceParameterDataRefresh, CancellationToken token, IProgress<global::GrapeCity.ActiveReports.Rendering.Export.ProgressInfo> progress)
        {
            // A disposed document has no report, so rendering silently does nothing.
            if (_pageReport == null)
                return;
            // A license error recorded on the report takes precedence over argument checks and any
            // rendering.
            if (_pageReport.LicenseError != null)
                throw _pageReport.LicenseError;

            if (renderingExtension == null)
                throw new ArgumentNullException(nameof(renderingExtension));

            try
            {
                var report = GetRenderableReport(forceDataRefresh, forceParameterDataRefresh, token);
                if (renderingExtension is ITrackableRenderingExtension trackableExtension)
                    trackableExtension.Render(report, streams, settings == null ? new NameValueCollection() : new NameValueCollection(settings), token, progress);
                else
                    renderingExtension.Render(report, streams, settings == null ? new NameValueCollection() : new NameValueCollection(settings), token);
            }
            catch (ValidationReportException e)
            {
                throw PageDocumentException.ValidationReportException(e);
            }
            catch (GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException e)
            {
                throw PageDocumentException.ReportParameterException(e);
            }
            catch (ReportException)
            {
                throw;
            }
            catch (LicenseException)
            {
                throw;
            }
            catch (OperationCanceledException ex)
            {
                // A new OperationCanceledException is thrown that keeps the message and token of
                // the original.
                throw new OperationCanceledException(ex.Message, ex.CancellationToken);
            }
            catch (DataEngineException e)
            {
                throw new ReportException(global::GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources.DataEngineErrorOccured, e) { ErrorCode = ReportProcessingError.InvalidData };
            }
            catch (DataSetProviderException e)
            {
                throw PageDocumentException.DataSetProviderException(e);
            }
            catch (ObjectProviderException e)
            {
                throw PageDocumentException.ObjectProviderException(e);
            }
            catch (DataException e)
            {
                throw PageDocumentException.DataProviderException(e);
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
            catch (InvalidVariantOperationException e)
            {
                throw new ReportException(BuildErrorMessage(e), e) { ErrorCode = ReportProcessingError.InternalError };
            }
            catch (Exception e)
            {
                throw new ReportException(string.Format(global::GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources.UnexpectedErrorOccuredFormat, e.Message), e) { ErrorCode = ReportProcessingError.InternalError };
            }
        }

        /// <summary>
        /// The interactivity tree (filters, scopes) that the viewer's filter pane shows. This engine's processed report
        /// carries no interactive data (its ReportBase has no InteractiveData), so there is none: null.
        /// </summary>
        public Interactivity Interactivity => null;

        /// <summary>
        /// Applies interactivity actions to the page document.
        /// </summary>
        /// <param name="actions">The actions to apply.</param>
        /// <example>
        /// <code>
        /// <see cref="PageDocument"/> document = new PageDocument(pageReport);
        /// ActionKey[] clickHistory = {
        ///     new ActionKey("Rectangle1", 1),
        ///     new ActionKey("Subreport1", 1),
        ///     new ActionKey("Rectangle2", 1),
        ///     new ActionKey("Subreport2")
        /// };
        /// document.ApplyInteractivity(new InteractiveActions(clickHistory));
        /// document.Render(new HtmlRenderingExtension(), streams);
        /// </code>
        /// </example>
        public void ApplyInteractivity(InteractiveActions actions)
        {
            _interactiveActions = actions;
        }

        /// <summary>
        /// Saves the processed data into a snapshot file.
        /// </summary>
        /// <param name="snapshotFile">The name of the file to create.</param>
        /// <param name="isInteractive">If false, snapshot will be prepared to be sent to a client which uses Web API (WebForm, Mvc, Core).</param>
        /// <exception cref="ReportException">An exception occurred while saving the snapshot.</exception>
        /// <exception cref="InvalidOperationException">Document wasn't processed.</exception>
        public void SaveSnapshot(FileInfo snapshotFile, bool isInteractive = false)
        {
            using var fileStream = snapshotFile.Create();
            SaveSnapshot(fileStream, isInteractive);
        }

        /// <summary>
        /// Saves the processed data into a snapshot stream.
        /// </summary>
        /// <param name="snapshotStream">The snapshot stream to save to.</param>
        /// <param name="isInteractive">If false, snapshot will be prepared to be sent to a client which uses Web API (WebForm, Mvc, Core).</param>
        /// <exception cref="ReportException">An exception occurred while saving the snapshot.</exception>
        public void SaveSnapshot(Stream snapshotStream, bool isInteractive = false)
        {
            if (snapshotStream == null)
                throw new ArgumentNullException(nameof(snapshotStream));

            ReportSnapshot snapshot;
            // Without a processed snapshot or without parameters, the existing snapshot is saved
            // as is; otherwise a new one carries the current parameter values so they can be
            // restored by LoadSnapshot.
            if (Data == null || Parameters == null || Parameters.Count == 0)
            {
                snapshot = Data;
            }
            else
            {
                // Parameters whose Values is null are left out; each remaining one maps its name
                // to a list of label/value pairs, e.g. a parameter "Year" with two values yields
                // one key holding two entries.
                var parameters = Parameters
                    .Where(a => a.Values != null)
                    .ToDictionary(
                    a => a.Name,
                    a => a.Values.Cast<ParameterValue>().Select(by => new ReportParameterInfo<object>(by.Label, by.Value)).ToList());
                snapshot = new ReportSnapshot(Data.Data, null, null, null, null, parameters, null);
            }

            // Data is null until the report has been processed, so saving first is rejected.
            if (snapshot == null)
                throw new InvalidOperationException("Call to SaveSnapshot before Run");

            // The template and resource locator are attached at save time, so the snapshot always
            // reflects the current report definition and evaluation message.
            snapshot = snapshot.UpdateReportTemplate(_pageReport.Report, _pageReport.ResourceLocator).UpdateEvalMessage(_evaluationMessage);

            try
            {
                snapshot.Save(snapshotStream, isInteractive);
            }
            catch (Exception e)
            {
                // An inner ReportException or FormatException is surfaced directly so callers see
                // the meaningful error instead of the wrapper; anything else is rethrown
                // unchanged.
                if (e.InnerException != null)
                {
                    if (e.InnerException is ReportException || e.InnerException is FormatException)
                        throw e.InnerException;
                }
                throw;
            }
        }

        string _evaluationMessage;

        internal void SetEvaluationMessage(string message)
        {
            // Only the Professional license level records a message, and only the first message is
            // kept; later calls never overwrite it.
            if (PageReport.LicenseLevel != LicenseLevel.Professional || _evaluationMessage != null)
            {
                return;
            }
            if (string.IsNullOrEmpty(_evaluationMessage))
            {
                _evaluationMessage = message;
            }
        }

        /// <summary>
        /// Load a processed report from a snapshot file.
        /// </summary>
        /// <param name="snapshotFile">The snapshot file to load from.</param>
        /// <returns>A <see cref="PageDocument"/> which can render the report.</returns>
        /// <exception cref="ReportException">An exception occurred while loading the snapshot.</exception>
        public static PageDocument LoadSnapshot(FileInfo snapshotFile)
        {
            using var fileStream = snapshotFile.OpenRead();
            return LoadSnapshot(fileStream);
        }

        /// <summary>
        /// Load a processed report from a snapshot file.
        /// </summary>
        /// <param name="snapshotStream">The snapshot file to load from.</param>
        /// <param name="resourceLocator">Send resource locator if report contains reference to resource file.</param>
        /// <returns>A <see cref="PageDocument"/> which can render the report.</returns>
        /// <exception cref="ReportException">An exception occurred while loading the snapshot.</exception>
        public static PageDocument LoadSnapshot(Stream snapshotStream, ResourceLocator resourceLocator = null)
        {
            if (snapshotStream == null)
                throw new ArgumentNullException(nameof(snapshotStream));
            var eraSnapshot = GrapeCity.ActiveReports.Core.Rendering.Data.ReportSnapshot.Load(snapshotStream);

            var modifiedReport = new PageReport();
            if (resourceLocator != null)
                modifiedReport.ResourceLocator = resourceLocator;
            // The report definition is rebuilt from the template embedded in the snapshot, so the
            // loaded document does not depend on the original report file.
            using (var tr = new StringReader(eraSnapshot.Template))
                modifiedReport.Load(tr);


            // Verification runs after the template is loaded but before the snapshot data is
            // attached to a document.
            if (!eraSnapshot.Verify())
                throw new Exception("Invalid snapshot");

            // Assigning Data here creates the processor seeded with the snapshot, so rendering
            // uses the stored data instead of querying data sources.
            var pageDoc = new PageDocument(modifiedReport)
            {
                Data = eraSnapshot,
                _evaluationMessage = eraSnapshot.EvaluationMessage
            };

            if (eraSnapshot.Parameters != null)
            {
                foreach (var parameter in eraSnapshot.Parameters)
                {
                    var name = parameter.Key;
                    var values = parameter.Value;
                    // Stored parameter values are appended only to parameters that still exist in
                    // the template; names not found are skipped.
                    var mainReportParameter = pageDoc.Parameters[name];
                    if (mainReportParameter != null)
                    {
                        foreach (var value in values)
                        {
                            mainReportParameter.Values.Add(new ParameterValue { Label = value.Label, Value = value.Value.ToObject() });
                        }
                    }
                }
            }

            return pageDoc;
        }

        /// <summary>
        /// Event raised when data for a column or a parameter needs to be located
        /// </summary>
        public event LocateDataSourceEventHandler LocateDataSource;

        /// <summary>
        /// Event raised when credentials for a data source are requested
        /// </summary>
        public event LocateCredentialsEventHandler LocateCredentials;

        /// <summary>
        /// Event raised when record is processed.
        /// If event handler sets <see cref="CancelEventArgs.Cancel"/> to true, processing will be aborted.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event CancelEventHandler RecordProcessed;

        /// <summary>
        /// Returns false when a handler set Cancel, which tells the caller to abort processing;
        /// with no handler processing always continues.
        /// </summary>
        internal bool OnRecordProcessed()
        {
            bool result = true;
            if (RecordProcessed != null)
            {
                CancelEventArgs args = new CancelEventArgs();
                RecordProcessed(this, args);
                result = !args.Cancel;
            }

            return result;
        }

        /// <summary>
        /// Gets the fully processed report definition.
        /// </summary>
        /// <returns>The processed definition of the report.</returns>
        internal IReport GetRenderableReport(bool forceDataRefresh, bool forceParamaterDataRefresh = false)
        {
            return GetRenderableReport(forceDataRefresh, forceParamaterDataRefresh, CancellationToken.None);
        }
        internal IReport GetRenderableReport(bool forceDataRefresh, bool forceParamaterDataRefresh, CancellationToken cancellationToken)
        {
            ActionKey[] prevClickHistory = null;
            try
            {
                // Cleared on each call so a code failure from an earlier run cannot be rethrown
                // for a later one.
                _codeException = null;
                // When data is not being refreshed, the click history from the last interactive
                // actions is replayed; a forced refresh discards it. Either way it is cleared from
                // the actions before processing, so the same clicks are never applied twice.
                prevClickHistory = forceDataRefresh ? null : _interactiveActions.ClickHistory;
                _interactiveActions.ClickHistory = null;
                if (_pageReport.ConfigurationProvider.GetSkipReportValidation())
                    ReportProcessor.PreValidation = false;
                var report = ReportProcessor.Process(forceDataRefresh, forceParamaterDataRefresh, cancellationToken, false, prevClickHistory);
                // The "Code" custom function records its build failure here rather than letting
                // the processor swallow it, so a custom code error surfaces as the exception of
                // this call even when processing itself returned a report.
                if (_codeException != null)
                {
                    throw _codeException;
                }
                return report;
            }
            catch (ValidationReportException e)
            {
                throw PageDocumentException.ValidationReportException(e);
            }
            catch (DataBuilderException e)
            {
                throw PageDocumentException.DataBuilderException(e);
            }
            catch (JsonDataProviderException e)
            {
                throw PageDocumentException.JsonDataProviderException(e);
            }
            catch (DataException e) when (e.GetType().Name == "ExcelDataProviderException")
            {
                throw PageDocumentException.ExcelDataProviderException(e);
            }
            catch (DataProcessingException e)
            {
                throw PageDocumentException.DataProcessingException(e);
            }
            catch (GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException e)
            {
                throw PageDocumentException.ReportParameterException(e);
            }
            catch (ReportException)
            {
                throw;
            }
            catch (InvalidVariantOperationException e)
            {
                throw new ReportException(BuildErrorMessage(e), e) { ErrorCode = ReportProcessingError.InternalError };
            }
            catch (Exception e)
            {
                throw PageDocumentException.UnexpectedError(e);
            }
        }

        private string BuildErrorMessage(InvalidVariantOperationException e)
        {
            // For example, an operation "Add" with operands 1 and "a" ends as "...: Add.
            // <parameters label>:1 (Int), a (String)."; the trailing ", " is trimmed and a period
            // added.
            string message = CommonResources.EvaluationOperationFailureMessage + " " + CommonResources.EvaluationOperationName +
                             ": " + e.OperationName + ". " + CommonResources.EvaluationOperationParameters + ":";
            e.Operands.ForEach(by => { message += $"{by} ({by.Type}), "; });
            message = message.TrimEnd(' ').TrimEnd(',') + ".";
            return message;
        }

        private IAssemblyLoader AssemblyLoader => _assemblyLoader ??= new AssemblyLoader();

        internal DataTreeBuilderConfig DataTreeBuilderConfig { get; private set; }

        internal ReportProcessor ReportProcessor => _reportProcessor ??= CreateReportProcessor();
        IAssemblyLoader _assemblyLoader;
        private ReportProcessor CreateReportProcessor(ReportSnapshot snapshot = null)
        {
            var customFunctions = new Dictionary<string, Func<CustomContextArgs, object>>()
            {
                { "Code", args =>
                    {
                        try
                        {
                            // Lazy so the parameters are read from the arguments only if the built
                            // custom code actually asks for them.
                            var pars = new Lazy<GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters>(() => args.Parameters);
                            return ReportCustomCodeBuilder.Build(args.Report, PageReport.Site?.GetService(typeof(GrapeCity.ActiveReports.Core.Rendering.Remote.IInstanceFactory)) as GrapeCity.ActiveReports.Core.Rendering.Remote.IInstanceFactory, AssemblyLoader, () => pars.Value);
                        }
                        catch (Exception e)
                        {
                            // Stored before rethrowing so GetRenderableReport can raise it after
                            // Process returns, whatever the processor does with the original
                            // throw.
                            _codeException = e;
                            throw;
                        }
                    }
                }
            };
            // Without a configuration provider on the report the default one supplies the data
            // provider list.
            var dataProvidersFactory =  new CustomDataProvidersFactory(new ReportingConfiguration(_pageReport.ConfigurationProvider ?? new DefaultConfigurationProvider()).DataProviders, ConnectionStringNames.GetConnectionString);
            DataTreeBuilderConfig = new DataTreeBuilderConfig()
            {
                ResolveCredentials = ResolveCredentialsFn,
                LocateDataSource = LocateDataSourceFn,
                DataProviders = dataProvidersFactory
            };

            try
            {
                var processor = new ReportProcessor(PageReport.Report, _pageReport.ResourceLocator, DataTreeBuilderConfig, customFunctions, snapshot, new ReportServiceProvider(PageReport, this)) { ReportItemFactory = CustomReportItemFactory.Instance };
                processor.SetLicenseLevel(_pageReport.LicenseLevel);
                // A message already stored on the document, such as one restored from a snapshot,
                // wins over the generated notice.
                processor.SetEvaluationMessage(isProMessage => _evaluationMessage ?? string.Format(isProMessage ? CommonResources.EvaluationNoticePro : CommonResources.EvaluationNotice,
                                 ProductInfo.MajorVersion, ProductInfo.Copyright, "sales@vendor.example"));
                Extensibility.Layout.EvalPosition position = Extensibility.Layout.EvalPosition.Bottom;
                // If the resource string does not parse as a position, TryParse resets position to
                // its default value, which is not necessarily Bottom.
                Enum.TryParse<Extensibility.Layout.EvalPosition>(GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources.EvaluationPosition, out position);
                processor.SetEvaluationMessagePosition(position);
                processor.SetErrorMessageLocalizationService(new LocalizedTextService());
                return processor;
            }
            catch (GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException e)
            {
                throw PageDocumentException.ReportParameterException(e);
            }
        }

        /// <summary>
        /// Resolves services for the processor; configuration, tile, text layout and font services
        /// are created on first request and then cached, and unknown types fall back to the
        /// report's Site, or null without one.
        /// </summary>
        sealed class ReportServiceProvider : IServiceProvider
        {
            readonly PageReport _pageReport;
            readonly PageDocument _pageDocument;
            IConfigurationProvider _configurationProvider;
            IConfigurationManager _configurationManager;
            ITileProvidersManager _tileProviderManager;
            IMapTileProviderFactory _mapTileProviderFactory;
            ITextLayoutService _textLayoutService;
            IFontsFactory _fontsFactory;

            public ReportServiceProvider(PageReport pageReport, PageDocument pageDocument)
            {
                _pageReport = pageReport;
                _pageDocument = pageDocument;
            }

            public object GetService(Type serviceType)
            {
                if (typeof(IReportInformationService) == serviceType)
                    return new ReportInformation(_pageReport);
                if (typeof(PageDocument) == serviceType)
                    return _pageDocument;
                if (typeof(PageReport) == serviceType)
                    return _pageReport;
                if (typeof(IConfigurationProvider) == serviceType)
                    return _configurationProvider ?? _pageReport.ConfigurationProvider ?? (_configurationProvider = new DefaultConfigurationProvider());

                if (typeof(IConfigurationManager).IsAssignableFrom(serviceType))
                    return _configurationManager ?? (_configurationManager = new ReportingConfiguration((IConfigurationProvider)GetService(typeof(IConfigurationProvider))));
                if (typeof(ITileProvidersManager).IsAssignableFrom(serviceType))
                    return _tileProviderManager ?? (_tileProviderManager = new ConfigurableTileProvidersManager((IConfigurationManager)GetService(typeof(IConfigurationManager))));
                if (typeof(IMapTileProviderFactory).IsAssignableFrom(serviceType))
                    return _mapTileProviderFactory ?? (_mapTileProviderFactory = new MapTileProviderFactory((ITileProvidersManager)GetService(typeof(ITileProvidersManager)), null));
                if (typeof(ITextLayoutService) == serviceType)
                    return _textLayoutService ?? (_textLayoutService = new TextLayoutService(_pageReport.Report.Language == null ? null : Convert.ToString(_pageReport.Report.Language.EvalConst(false), CultureInfo.InvariantCulture)));
                if (typeof(IImageConverterService) == serviceType)
                    return ImageConverterService.InstanceExport;

                if (typeof(IFontsFactory) == serviceType)
                {
                    if (_fontsFactory != null)
                        return _fontsFactory;
                    if (_pageReport.FontResolver == null)
                    {
                        // With the default configuration the global fonts are used without reading
                        // any font configuration.
                        if (GetService(typeof(IConfigurationProvider)) is DefaultConfigurationProvider)
                            return _fontsFactory = GlobalFonts.Fonts;
                        // The manager is resolved through GetService, so the configured font
                        // factory is found even if IConfigurationManager was not requested before.
                        var fontsConfiguration = ((IConfigurationManager)GetService(typeof(IConfigurationManager)))?.FontFactory;
                        return _fontsFactory = fontsConfiguration == null ? GlobalFonts.Fonts : GlobalFonts.CreateConfigFactory(fontsConfiguration);
                    }
                    else
                        return _fontsFactory = new FontResolverAdapter(_pageReport.FontResolver);
                }

                return _pageReport.Site?.GetService(serviceType);
            }
        }

        /// <summary>
        /// Gives expressions fixed report information: an empty user ID, the current culture name
        /// and ExecutionTime starting at DateTime.MinValue.
        /// </summary>
        sealed class ReportInformation : IReportInformationService
        {
            readonly PageReport _pageReport;

            public ReportInformation(PageReport pageReport)
            {
                _pageReport = pageReport;
                ExecutionTime = DateTime.MinValue;
            }

            public DateTime ExecutionTime { get; set; }

            public string UserID => "";

            public string Language => CultureInfo.CurrentCulture.Name;

            public string ReportFolder => _pageReport.ReportFolder;

            public string ReportName => _pageReport.ReportName;
        }

        /// <summary>
        /// Gets the parameters for the report.
        /// </summary>
        public ParameterCollection Parameters
        {
            get { return ReportProcessor.Parameters; }
        }

        /// <summary>
        /// Gets the PageReport object associated with the document.
        /// </summary>
        public PageReport PageReport
        {
            get { return _pageReport; }
        }

        private PageReport _pageReport;
        /// <summary>
        /// Gets the handler for LocateDataSource event
        /// </summary>
        public Func<LocateDataSourceArgs, object> LocateDataSourceFn
        {
            get
            {
                // With no LocateDataSource handler the data source resolves to null.
                return a =>
                {
                    var locateDataSource = LocateDataSource;
                    if (locateDataSource == null)
                        return null;
                    LocateDataSourceEventArgs e = new LocateDataSourceEventArgs(a.Report, a.DataSet, a.Parameters);
                    locateDataSource(this, e);
                    return e.Data;
                };
            }
        }

        /// <summary>
        /// Initializes the report for event processing using the handlers already in the document
        /// </summary>
        ///<param name="document">The document to use for event handler data</param>
        public void InitializeReportHandlers(PageDocument document)
        {
            LocateDataSource += (a, b) =>
            {
                b.Data = document.LocateDataSourceFn(new LocateDataSourceArgs(b.Report, b.DataSet, b.Parameters));
            };
            LocateCredentials += (a, b) =>
            {
                var res = document.ResolveCredentialsFn(b.DataSource, b.ReportPath);
                b.UserName = res.Login;
                b.Password = res.Password;
            };
        }

        /// <summary>
        /// Gets the handler for LocateCredentials event
        /// </summary>
        public ResolveCredentials ResolveCredentialsFn
        {
            get
            {
                return (a, b) =>
                {
                    var locateCredentials = LocateCredentials;
                    if (locateCredentials == null)
                    {
                        // With no LocateCredentials handler, empty login and password are returned
                        // rather than null.
                        return new LoginPasswordCredentials(string.Empty, string.Empty);
                    }
                    LocateCredentialsEventArgs e = new LocateCredentialsEventArgs(a, b, CommonResources.DefaultCredentialsPrompt);
                    locateCredentials(this, e);
                    return new LoginPasswordCredentials(e.UserName, e.Password);
                };
            }
        }

        /// <summary>
        /// Releases any resources held by the PageDocument object.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;

            // The processor and report are dropped so a disposed document renders nothing; a
            // second Dispose call is ignored.
            _reportProcessor = null;
            _assemblyLoader?.Dispose();
            _pageReport = null;
            _isDisposed = true;
        }

        ~PageDocument()
        {
            // The finalizer disposes the loader on a pool thread rather than on the finalizer
            // thread.
            if (_assemblyLoader != null)
                Task.Run(() => _assemblyLoader.Dispose());
        }

        private static PageReport PrepareReportDefinition(PageReport pageReport)
        {
            var result = pageReport;
            // Only reports with a master report are merged; a copy is merged so the caller's
            // report is left untouched, unless it is already merged and has no Site.
            if (pageReport.Report.MasterReport.Length > 0)
            {
                if (!pageReport.Report.IsMerged || pageReport.Report.Site != null)
                {
                    var copy = PageReport.DeepCopy(pageReport);
                    copy.MergeWithMaster();
                    result = copy;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns true if the result set includes no data(records). Also true if no dataset was loaded.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Fixed page reports are refetched on every read of this property, replacing Data
                // and so the processor, while the existing evaluation message and signature are
                // kept.
                if (PageReport.Report.IsFixedPageReport)
                    Data = new ReportSnapshot(ReportDataLoader.FetchData(PageReport, true), null, null, Data?.EvaluationMessage, Data?.Signature, null, null);
                if (Data == null)
                    throw new InvalidOperationException(CommonResources.RunMustBeCalledBefore);

                return !Data.Data.HasData();
            }
        }

        /// <summary>
        /// Gets printer instance.
        /// </summary>
        public Printer Printer
        {
            get
            {
                if (_printer != null)
                    return _printer;

                // A Windows printer is only created on Windows in a fully trusted domain;
                // otherwise Printer wraps null.
                var winPrinter = ReportUtilities.IsWindows && AppDomain.CurrentDomain.IsFullyTrusted
                                    ? WinCoreTools.GetWinPrinter(null, null, null) // Lazy initialization
                                    : null;

                _printer = new Printer(winPrinter);
                if (!string.IsNullOrEmpty(PageReport.ReportName))
                    _printer.DocumentName = PageReport.ReportName;

                return _printer;
            }
        }

        /// <summary>
        /// Resets printer instance.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public void ResetPrinter()
        {
            // Resetting recreates the printer on the next access but keeps the chosen printer
            // name, or an empty name if no printer existed.
            var name = _printer?.PrinterName ?? string.Empty;

            _printer = null;

            Printer.PrinterName = name;
        }

        private Printer _printer;

        /// <summary>
        /// Occurs when printing is aborted.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public event PrintAbortedEventHandler PrintAborted;

        /// <summary>
        /// Occurs when printing progressed through a single page.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public event PrintProgressEventHandler PrintProgress;

        /// <summary>
        /// Occurs if thrown an exception in the printing thread.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public event PrintingThreadErrorEventHandler PrintingThreadErrorEvent;
    }
}
