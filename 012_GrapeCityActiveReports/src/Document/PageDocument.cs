using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Data.DataEngine;
using GrapeCity.ActiveReports.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Document.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.ReportsCore;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Layout;
using GrapeCity.ActiveReports.Rendering.Remote;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Core.Scripting.Extensions;
using GrapeCity.ActiveReports.JpCalendar;
using ILocalizedTextService = GrapeCity.ActiveReports.Extensibility.Rendering.ILocalizedTextService;

namespace GrapeCity.ActiveReports.Document
{
    /// <summary>
    /// Specifies a paginated document from page report.
    /// </summary>
    public sealed class PageDocument : IDisposable
    {
        /// <summary>
        /// Occurs when a workflow step wants to locate the data for a DataSet with name <c>Name</c>.
        /// </summary>
        public event LocateDataSourceEventHandler LocateDataSource;

        /// <summary>
        /// Occurs when the workflow wants information about the login (Login/Password) to use to logging to a data source.
        /// </summary>
        public event LocateCredentialsEventHandler LocateCredentials;

        private const string Key = "RSA_KEY_PLACEHOLDER";

        private PageReport _pageReport;
        private ReportProcessor _reportProcessor;
        private bool _isDisposed;
        private Exception _codeException;
        private ParameterCollection _publicParameters;
        private InteractiveActions _interactiveActions;
        private Extensibility.Rendering.Components.InteractiveData _interactiveData;
        private Interactivity _interactivity;
        private IAssemblyLoader _assemblyLoader;

        /// <summary>
        /// Invokes before processing next portion of data. You can stop rendering, by setting <c>Cancel</c> property to <c>true</c>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event CancelEventHandler RecordProcessed;

        /// <summary>
        /// Returns an instance of Printer.
        /// </summary>
        public Printer Printer
        {
            get
            {
                // The printer is created once and cached. ResetPrinter clears the cache to force a
                // new one.
                if (_printer != null)
                    return _printer;

                // A Windows printer is supplied only on Windows in a fully trusted AppDomain.
                // Otherwise the Printer is built with a null provider.
                IWinPrinter providedPrinter = PlatformInfo.IsWindows && AppDomain.CurrentDomain.IsFullyTrusted
                    ? WinCoreTools.GetWinPrinter(null, null, null)
                    : null;
                _printer = new Printer(providedPrinter);
                if (!string.IsNullOrEmpty(PageReport.ReportName))
                    _printer.DocumentName = PageReport.ReportName;
                return _printer;
            }
        }

        /// <summary>
        /// Represents the print options used to print page document.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public PrintOptions PrintOptions { get; } = PrintOptions.CreateDefault();

        /// <summary>
        /// Resets the printer.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public void ResetPrinter()
        {
            // The current printer name is kept, or an empty string if no printer was created, and
            // applied to the newly created printer.
            var printerName = _printer?.PrinterName ?? string.Empty;
            _printer = null;
            Printer.PrinterName = printerName;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="PageDocument"/> from <see cref="PageReport"/>.
        /// </summary>
        /// <param name="pageReport">The <see cref="PageReport"/> instance used to initialize new instance of PageDocument.</param>
        /// <exception cref="ArgumentNullException">Invoked if <paramref name="pageReport"/> is <see langword="null"/>.</exception>
        public PageDocument(PageReport pageReport)
        {
            if (pageReport == null)
                throw new ArgumentNullException(nameof(pageReport));

            // The stored report may be a merged copy rather than the one passed in. Its Document
            // points back to this instance.
            _pageReport = PrepareReportDefinition(pageReport);
            _pageReport.Document = this;
        }

        /// <summary>
        /// Runs once before the first PageDocument is used, so calendar support is set up before
        /// any report is processed.
        /// </summary>
        static PageDocument()
        {
            CultureInfoExtension.InitJpCalendar();
        }

        /// <summary>
        /// Renders page document with the specified extension and streams provider.
        /// </summary>
        /// <param name="renderingExtension">The rendering extension to use when rendering.</param>
        /// <param name="streams">The stream provider to use when rendering.</param>
        /// <exception cref="ArgumentNullException">Invoked if <paramref name="renderingExtension"/> is <see langword="null"/>.</exception>
        /// <exception cref="ReportException">Invoked if data processing or rendering fails.</exception>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams)
        {
            Render(renderingExtension, streams, null);
        }

        /// <summary>
        /// Renders page document with the specified extension, streams provider and settings.
        /// </summary>
        /// <param name="renderingExtension">The rendering extension to use when rendering.</param>
        /// <param name="streams">The stream provider to use when rendering.</param>
        /// <param name="settings">The settings to use with rendering extension.</param>
        /// <exception cref="ArgumentNullException">Invoked if <paramref name="renderingExtension"/> is <see langword="null"/>.</exception>
        /// <exception cref="ReportException">Invoked if data processing or rendering fails.</exception>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings)
        {
            Render(renderingExtension, streams, settings, false);
        }

        /// <summary>
        /// Renders page report with the specified extension and streams provider. If you don't a reset data set cached data when rendering, set <pamref name="forceDataRefresh"/> parameter to <see langword="true"/>.
        /// </summary>
        /// <param name="renderingExtension">The rendering extension to use when rendering.</param>
        /// <param name="streams">The stream provider to use when rendering.</param>
        /// <param name="settings">The settings to use with rendering extension.</param>
        /// <param name="forceDataRefresh">Reset or not data set cached data.</param>
        /// <exception cref="ArgumentNullException">Invoked if <paramref name="renderingExtension"/> is <see langword="null"/>.</exception>
        /// <exception cref="ReportException">Invoked if data processing or rendering fails.</exception>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings,
            bool forceDataRefresh)
        {
            Render(renderingExtension, streams, settings, forceDataRefresh, false);
        }

        /// <summary>
        /// Renders page report with the specified extension and streams provider. If you don't reset a data set cached data or a report parameters set cached data when rendering, set <paramref name="forceDataRefresh"/> or <paramref name="forceParameterDataRefresh"/> parameters to <see langword="true"/>.
        /// </summary>
        /// <param name="renderingExtension">The rendering extension to use when rendering.</param>
        /// <param name="streams">The stream provider to use when rendering.</param>
        /// <param name="settings">The settings to use with rendering extension.</param>
        /// <param name="forceDataRefresh">Forces execution of the report dataset queries, upon first rendering. If the value is false, cached data will be used.</param>
        /// <param name="forceParameterDataRefresh">Forces execution of the report parameters datasets queries, upon first rendering. If the value is false, cached data will be used.</param>
        /// <exception cref="ArgumentNullException">Invoked if <paramref name="renderingExtension"/> is <see langword="null"/>.</exception>
        /// <exception cref="ReportException">Invoked if data processing or rendering fails.</exception>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings,
            bool forceDataRefresh, bool forceParameterDataRefresh)
        {
            Render(renderingExtension, streams, settings, forceDataRefresh, forceParameterDataRefresh, CancellationToken.None);
        }

        /// <summary>
        /// Renders page report with the specified extension and streams provider. If you don't reset a data set cached data or a report parameters set cached data when rendering, set <paramref name="forceDataRefresh"/> or <paramref name="forceParameterDataRefresh"/> parameters to <see langword="true"/>.
        /// </summary>
        /// <param name="renderingExtension">The rendering extension to use when rendering.</param>
        /// <param name="streams">The stream provider to use when rendering.</param>
        /// <param name="settings">The settings to use with rendering extension.</param>
        /// <param name="forceDataRefresh">Forces execution of the report dataset queries, upon first rendering. If the value is false, cached data will be used.</param>
        /// <param name="forceParameterDataRefresh">Forces execution of the report parameters datasets queries, upon first rendering. If the value is false, cached data will be used.</param>
        /// <param name="token">A token to cancel rendering.</param>
        /// <exception cref="ArgumentNullException">Invoked if <paramref name="renderingExtension"/> is <see langword="null"/>.</exception>
        /// <exception cref="OperationCanceledException">Occurs when <paramref name="token"/> is in a canceled state.</exception>
        /// <exception cref="ReportException">Invoked if data processing or rendering fails.</exception>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams, NameValueCollection settings,
            bool forceDataRefresh, bool forceParameterDataRefresh, CancellationToken token)
        {
            Render(renderingExtension, streams, settings, forceDataRefresh,
                forceParameterDataRefresh, token, null);
        }

        /// <summary>
        /// Renders page report with the specified extension and streams provider. If you don't reset a data set cached data or a report parameters set cached data when rendering, set <paramref name="forceDataRefresh"/> or <paramref name="forceParameterDataRefresh"/> parameters to <see langword="true"/>.
        /// </summary>
        /// <param name="renderingExtension">The rendering extension to use when rendering.</param>
        /// <param name="streams">The stream provider to use when rendering.</param>
        /// <param name="settings">The settings to use with rendering extension.</param>
        /// <param name="forceDataRefresh">Forces execution of the report dataset queries, upon first rendering. If the value is false, cached data will be used.</param>
        /// <param name="forceParameterDataRefresh">Forces execution of the report parameters datasets queries, upon first rendering. If the value is false, cached data will be used.</param>
        /// <param name="token">A token to cancel rendering.</param>
        /// <param name="progress">An optional parameter for reporting progress.</param>
        /// <exception cref="ArgumentNullException">Invoked if <paramref name="renderingExtension"/> is <see langword="null"/>.</exception>
        /// <exception cref="OperationCanceledException">Occurs when <paramref name="token"/> is in a canceled state.</exception>
        /// <exception cref="ReportException">Invoked if data processing or rendering fails.</exception>
        public void Render(IRenderingExtension renderingExtension, StreamProvider streams,
            NameValueCollection settings, bool forceDataRefresh,
            bool forceParameterDataRefresh, CancellationToken token,
            IProgress<ProgressInfo> progress)
        {
            // A disposed document renders nothing and raises no error.
            if (_pageReport == null)
                return;

            // A license error stored on the report is thrown before any argument checks or
            // processing.
            if (_pageReport.LicenseError != null)
                throw _pageReport.LicenseError;

            if (renderingExtension == null)
                throw new ArgumentNullException(nameof(renderingExtension));

            try
            {
                var processedReport = GetRenderableReport(forceDataRefresh, forceParameterDataRefresh, token);
                _interactiveData = (processedReport as ReportBase)?.InteractiveData;
                _interactivity = _interactiveData != null ? Interactivity.CreateInstance(_interactiveData) : null;

                // Settings are copied so the extension never changes the caller's collection. A
                // null collection becomes an empty one, so extensions always get a non-null
                // collection.
                if (renderingExtension is ITrackableRenderingExtension trackable)
                    trackable.Render(processedReport, streams,
                        settings != null ? new NameValueCollection(settings) : new NameValueCollection(),
                        token, WrapProgressHandler(progress));
                else
                    renderingExtension.Render(processedReport,
                        streams,
                        settings != null ? new NameValueCollection(settings) : new NameValueCollection(),
                        token);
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
                throw;
            }
            catch (LicenseException)
            {
                throw;
            }
            catch (OperationCanceledException e)
            {
                // The cancellation is rethrown as a new exception with the same message and token.
                throw new OperationCanceledException(e.Message, e.CancellationToken);
            }
            catch (DataEngineException e)
            {
                // Data engine failures are exposed as ReportException with the InvalidData error
                // code.
                throw new ReportException(CommonResources.DataEngineErrorOccurred, e)
                {
                    ErrorCode = ReportProcessingError.InvalidData
                };
            }
            catch (GrapeCity.ActiveReports.Rendering.DataProcessing.DataBindingException e)
            {
                throw PageDocumentException.DataBindingFailed(e);
            }
            catch (System.Data.DataException e)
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
                throw ReportException.DataProcessingException(e);
            }
            catch (Exception e)
            {
                throw new ReportException(
                    string.Format(CommonResources.UnexpectedErrorOccurredFormat, e.Message), e)
                {
                    ErrorCode = ReportProcessingError.InternalError
                };
            }
        }

        /// <summary>
        /// Contains a collection of document parameters.
        /// </summary>
        public ParameterCollection Parameters
        {
            get
            {
                // Created lazily, and only after the processor exposes parameters. Until then this
                // returns null, which SaveSnapshot treats as no parameters.
                if (_publicParameters == null && ReportProcessor?.Parameters != null)
                    _publicParameters = new ParameterCollection(ReportProcessor.Parameters);
                return _publicParameters;
            }
        }

        /// <summary>
        /// Returns instance of <see cref="Interactivity"/> class which represents interactivity properties of page document.
        /// </summary>
        public Interactivity Interactivity => GetOrCreateInteractivity();

        /// <summary>
        /// Returns instance of <see cref="PageReport"/> class which represents page report that was used to create page document.
        /// </summary>
        public PageReport PageReport => _pageReport;

        /// <summary>
        /// Initializes distributed report event handlers.
        /// </summary>
        /// <param name="document">Document used to initialize handlers.</param>
        public void InitializeReportHandlers(PageDocument document)
        {
            // Forwards this document's events to the other document's resolver functions, so both
            // share one data and credential source.
            LocateDataSource += (sender, args) => args.Data = document.LocateDataSourceFn(new LocateDataSourceArgs(args.Report, args.DataSet, args.Parameters, ""));
            LocateCredentials += (sender, args) =>
            {
                var credentials = document.ResolveCredentialsFn(args.DataSource, args.ReportPath);
                args.UserName = credentials.Login;
                args.Password = credentials.Password;
            };
        }

        /// <summary>
        /// Releases resources of the <see cref="PageDocument"/> instance.
        /// </summary>
        public void Dispose()
        {
            // Dispose is idempotent. After it, the report is null, and Render returns without
            // doing anything.
            if (_isDisposed)
                return;

            _reportProcessor = null;
            ((IDisposable) _assemblyLoader)?.Dispose();
            _assemblyLoader = null;
            _pageReport = null;

            _isDisposed = true;

            _publicParameters = null;
        }

        /// <summary>
        /// Gets a value indicating whether the page document instance is empty.
        /// </summary>
        public bool IsEmpty => GetIsEmpty();

        /// <summary>
        /// The setter replaces the whole processor, so any state held by the previous processor is
        /// dropped.
        /// </summary>
        internal ReportSnapshot Data
        {
            get => ReportProcessor.Data;
            private set => _reportProcessor = CreateReportProcessor(value);
        }

        private Interactivity GetOrCreateInteractivity()
        {
            return _interactivity ?? (_interactivity = _interactiveData != null
                                                           ? Interactivity.CreateInstance(
                                                               _interactiveData)
                                                           : null);
        }

        /// <summary>
        /// Without a progress handler, null is passed so the extension can skip reporting.
        /// </summary>
        private static ProgressWrapper WrapProgressHandler(IProgress<ProgressInfo> progress)
        {
            return progress == null ? null : new ProgressWrapper(progress);
        }

        /// <summary>
        /// Applies interactive actions to document object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ApplyInteractivity(InteractiveActions actions)
        {
            _interactiveActions = actions;
        }

        /// <summary>
        /// Gets a value indicating whether PageDocument was initialized from snapshot and support limited interactivity.
        /// </summary>
        public bool IsSnapshotLimitedInteractivity { get; private set; }

        /// <summary>
        /// Saves the document as a snapshot file.
        /// NOTE: The saved file cannot longer support sorting, filtering, grouping,
        /// and expression-based visibility as part of Page Document Report instance
        /// without rerunning the Page Document Report from PageReport.
        /// </summary>
        /// <param name="snapshotFile">The file to save page report snapshot in.</param>
        public void SaveSnapshot(FileInfo snapshotFile)
        {
            using (var fs = snapshotFile.Create())
                SaveSnapshot(fs, false);
        }

        /// <summary>
        /// Saves the document as a snapshot stream.
        /// </summary>
        /// <param name="snapshotStream">The stream to save page report snapshot.</param>
        /// <param name="isInteractive">Save snapshot with interactivity info if true.</param>
        /// <remarks>
        /// NOTE: if isInteractive parameter is false the saved snapshot cannot longer support sorting, filtering, grouping,
        /// and expression-based visibility as part of Page Document Report instance
        /// without rerunning the Page Document Report from PageReport.
        /// </remarks>
        /// <exception cref="ArgumentNullException">Invoked if <paramref name="snapshotStream"/> is <see langword="null"/>.</exception>
        public void SaveSnapshot(Stream snapshotStream, bool isInteractive = false)
        {
            SaveSnapshot(snapshotStream, isInteractive, false);
        }

        public void SaveSnapshot(Stream snapshotStream, bool isInteractive, bool formatted)
        {
            if (snapshotStream == null)
                throw new ArgumentNullException(nameof(snapshotStream));

            ReportSnapshot snapshot;
            // A snapshot that carries parameter values is built only when the processor has data
            // and at least one parameter. Otherwise the processor's snapshot is saved as it is,
            // and that may be null.
            if (Data == null || Parameters == null || Parameters.Count == 0)
                snapshot = Data;
            else
            {
                // Parameters whose Values is null are left out. Each remaining parameter maps its
                // name to its label/value pairs, and LoadSnapshot adds them back in the same
                // order.
                var reportParameters = Parameters
                    .Where(x => x.Values != null)
                    .ToDictionary(x => x.Name,
                        x => x.Values.Select(v => new ReportParameterInfo<object>(v.Label, v.Value)).ToList());

                snapshot = new ReportSnapshot(
                    Data.Data,
                    null,
                    null,
                    null,
                    null,
                    reportParameters,
                    null);
            }

            // Data stays null until the report has been processed, so saving before a run fails
            // here rather than inside Save.
            if (snapshot == null)
                throw new InvalidOperationException("Call to SaveSnapshot before Run");

            // The report template and the evaluation message are embedded in the snapshot.
            // LoadSnapshot rebuilds the PageReport from that template without the original
            // definition.
            snapshot = snapshot
                .UpdateReportTemplate(_pageReport.Report, _pageReport.ResourceLocator)
                .UpdateEvalMessage(_evaluationMessage);

            try
            {
                snapshot.Save(snapshotStream, isInteractive, formatted);
            }
            catch (Exception e)
            {
                // When Save wraps a ReportException or FormatException, the inner exception is
                // thrown so callers get the same exception types as Render. Any other failure is
                // rethrown unchanged.
                if (e.InnerException != null)
                {
                    if (e.InnerException is ReportException || e.InnerException is FormatException)
                        throw e.InnerException;
                }

                throw;
            }
        }

        private string _evaluationMessage;

        internal void SetEvaluationMessage(string message)
        {
            // The message is kept only for evaluation licenses, and only the first non-empty
            // message is stored. Later calls never replace it.
            if (PageReport.LicenseLevel != LicenseLevel.Evaluation || _evaluationMessage != null)
                return;

            if (string.IsNullOrEmpty(_evaluationMessage))
                _evaluationMessage = message;
        }

        /// <summary>
        /// Loads the document from a specified file.
        /// </summary>
        /// <param name="snapshotFile">The file to load the snapshot of the page report from. Supports fpx, fpxx and formatted fpx file formats.</param>
        /// <returns>Instance of PageDocument class.</returns>
        public static PageDocument LoadSnapshot(FileInfo snapshotFile)
        {
            using (var fs = snapshotFile.OpenRead())
                return LoadSnapshot(fs,
                    new DefaultResourceLocator(new Uri(snapshotFile.DirectoryName + Path.DirectorySeparatorChar)));
        }

        /// <summary>
        /// Loads the document from a stream. Supports fpx, fpxx and formatted fpx file formats.
        /// </summary>
        /// <param name="snapshotStream">The stream to load the document from.</param>
        /// <param name="resourceLocator"><see cref="ResourceLocator"/> that will be used by processor to access resources.</param>
        /// <exception cref="ArgumentNullException">Invoked if <paramref name="snapshotStream"/> is <see langword="null"/>.</exception>
        /// <returns>Instance of PageDocument class.</returns>
        public static PageDocument LoadSnapshot(Stream snapshotStream, ResourceLocator resourceLocator = null)
        {
            if (snapshotStream == null)
                throw new ArgumentNullException(nameof(snapshotStream));

            var snapshot = ReportSnapshot.Load(snapshotStream);

            // Snapshots with a version above 1 are rejected before the signature is checked or the
            // template is read.
            if (snapshot.Version > 1)
                throw new InvalidDataException(CommonResources.SnapshotException_HighVersion);

            // Any exception thrown by Verify is reported the same way as a failed signature, so a
            // corrupt stream always surfaces as InvalidDataException.
            try
            {
                if (!snapshot.Verify())
                    throw new InvalidDataException(CommonResources.SnapshotException_DigitalSignature);
            }
            catch
            {
                throw new InvalidDataException(CommonResources.SnapshotException_DigitalSignature);
            }

            var pageReport = new PageReport();
            if (resourceLocator != null)
                pageReport.ResourceLocator = resourceLocator;

            using (var stream = new StringReader(snapshot.Template))
                pageReport.Load(stream);

            // Assigning Data creates the report processor over the loaded snapshot instead of
            // querying data sources. The document is marked as supporting only limited
            // interactivity.
            var document = new PageDocument(pageReport) { Data = snapshot, _evaluationMessage = snapshot.EvaluationMessage, IsSnapshotLimitedInteractivity = true };

            if (snapshot.Parameters != null)
            {
                foreach (var dataSource in snapshot.Parameters)
                {
                    var parameterName = dataSource.Key;
                    var values = dataSource.Value;

                    // Saved parameters whose name does not exist in the loaded template are
                    // skipped without error.
                    var parameter = document.Parameters[parameterName];
                    if (parameter != null)
                    {
                        foreach (var value in values)
                        {
                            // Values are added in saved order with their saved labels. A
                            // multi-value parameter therefore keeps its order.
                            parameter.AddValue(value.Value.ToObject(), value.Label);
                        }
                    }
                }
            }

            return document;
        }

        private object GetLocateDataSourceFn(LocateDataSourceArgs e)
        {
            var handlers = LocateDataSource;
            // Returns null when no handler is attached, so the data source is left for the
            // processor to resolve.
            if (handlers == null)
                return null;

            var args = new LocateDataSourceEventArgs(e.Report, e.DataSet, e.Parameters);
            handlers(this, args);
            return args.Data;
        }

        private LoginPasswordCredentials GetResolveCredentialsFn(PageReportModel.DataSource dataSource,
            string reportName)
        {
            // With no handler attached, empty user name and password are returned instead of null.
            if (LocateCredentials == null)
                return new LoginPasswordCredentials(string.Empty, string.Empty);

            var args = new LocateCredentialsEventArgs(dataSource, reportName, CommonResources.DefaultCredentialsPrompt);
            LocateCredentials(this, args);
            return new LoginPasswordCredentials(args.UserName, args.Password);
        }

        /// <summary>
        /// Returns <see langword="true"/> if the processed report contains no data.
        /// For a fixed page report the data is fetched first.
        /// </summary>
        /// <returns><see langword="true"/> if the document has no data; otherwise, <see langword="false"/>.</returns>
        /// <exception cref="InvalidOperationException">Invoked if initialized PageDocument from report description was not run.</exception>
        private bool GetIsEmpty()
        {
            if (PageReport.Report.IsFixedPageReport)
            {
                // For a fixed page report the data is fetched again on every call, and the
                // processor is replaced. The evaluation message and the signature are carried over
                // from the previous snapshot.
                Data = new ReportSnapshot(ReportDataFetcher.FetchData(PageReport, true, GetDataProvidersFactory()), null, null, Data?.EvaluationMessage, Data?.Signature, null, null);
            }

            // For other reports, Data is null until a render has run, so asking IsEmpty before
            // Render throws.
            if (Data == null)
                throw new InvalidOperationException(CommonResources.RunMustBeCalledBefore);

            return !ReportDataSnapshotExtensions.HasData(Data.Data);
        }

        internal bool OnRecordProcessed()
        {
            // The returned value is true when processing should go on, including when no handler
            // is attached. It is false only when a handler set Cancel.
            var cancel = true;

            if (RecordProcessed != null)
            {
                var cancelArgs = new CancelEventArgs();
                RecordProcessed(this, cancelArgs);
                cancel = !cancelArgs.Cancel;
            }

            return cancel;
        }

        internal Extensibility.Rendering.Components.IReport GetRenderableReport(bool forceDataRefresh, bool forceParameterDataRefresh = false)
        {
            return GetRenderableReport(forceDataRefresh, forceParameterDataRefresh, CancellationToken.None);
        }

        internal Extensibility.Rendering.Components.IReport GetRenderableReport(bool forceDataRefresh, bool forceParameterDataRefresh,
            CancellationToken token)
        {
            try
            {
                // Cleared at the start of each run so a code failure from an earlier run is not
                // rethrown for this one.
                _codeException = null;

                Core.Rendering.Interactivity.ActionKey[] clickHistory = null;
                // The stored click history is replayed only when cached data is reused, because
                // forcing a refresh starts from a fresh data state. It is converted to ActionKey
                // values through their string form.
                if (!forceDataRefresh && _interactiveActions.ClickHistory != null)
                    clickHistory = _interactiveActions.ClickHistory.Select(k => (Core.Rendering.Interactivity.ActionKey) k.ToString()).ToArray();

                // Cleared after it is read so the same clicks are not applied again on the next
                // render.
                _interactiveActions.ClickHistory = null;

                // Pre-validation is turned off only when the configuration asks for it; validation
                // is never turned back on here.
                if (_pageReport.ConfigurationProvider.GetSkipReportValidation())
                    ReportProcessor.PreValidation = false;

                var result = ReportProcessor.Process(new ProcessSettings
                {
                    ForceDataRefresh = forceDataRefresh,
                    ForceParameterDataRefresh = forceParameterDataRefresh,
                    SkipValidation = false,
                    InteractiveActions = clickHistory,
                    InteractiveFilters = GetFiltersStates(Interactivity)
                }, token);

                // An exception thrown while building report custom code is stored in the Code
                // callback and rethrown here. The caller then sees the original failure, whatever
                // result the processor returned.
                if (_codeException != null)
                    throw _codeException;

                return result;
            }
            catch (ValidationReportException e)
            {
                throw PageDocumentException.ValidationReportException(e);
            }
            catch (DataBuilderException e)
            {
                throw PageDocumentException.DataBuilderException(e);
            }
            catch (GrapeCity.ActiveReports.Rendering.DataProcessing.DataBindingException e)
            {
                throw PageDocumentException.DataBindingFailed(e);
            }
            catch (System.Data.DataException e)
            {
                throw PageDocumentException.InvalidDataException(e);
            }
            catch (DataProcessingException e)
            {
                throw PageDocumentException.DataProcessingException(e);
            }
            catch (ReportParameterException e)
            {
                throw PageDocumentException.ReportParameterException(e);
            }
            catch (ReportException)
            {
                throw;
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
                throw ReportException.DataProcessingException(e);
            }
            catch (InvalidOperationException e)
            {
                throw ReportException.InvalidOperationException(e);
            }
            catch (Exception e)
            {

                throw PageDocumentException.UnexpectedError(e);
            }
        }

        private InteractiveFilterState[] GetFiltersStates(Interactivity interactivity)
        {
            // A document without interactive data sends an empty array rather than null.
            if (interactivity == null)
                return Array.Empty<InteractiveFilterState>();
            
            var result = new List<InteractiveFilterState>();
            CollectFiltersStates(interactivity.Children, result);
            return result.ToArray();
        }

        private static void CollectFiltersStates(IReadOnlyList<InteractivityScope> scopes,
            List<InteractiveFilterState> result)
        {
            foreach (var scope in scopes)
            {
                // Filters whose condition is None carry no state and are not sent. Child scopes
                // are walked depth-first after their parent's filters.
                result.AddRange(
                    scope.Filters
                        .Where(x => x.Condition != FilterConditionType.None)
                        .Select(filter => new InteractiveFilterState
                        {
                            ScopeId = (ScopeKey) filter.Id.ScopeId,
                            Condition = ConvertCondition(filter.Condition),
                            Values = filter.Values.ToArray(),
                            Expression = filter.FilterExpression
                        }));

                CollectFiltersStates(scope.Children, result);
            }
        }

        private static Rendering.InteractiveFilterCondition ConvertCondition(FilterConditionType filterCondition)
        {
            switch (filterCondition)
            {
                case FilterConditionType.In:
                    return Rendering.InteractiveFilterCondition.In;
                case FilterConditionType.IsEmpty:
                    return Rendering.InteractiveFilterCondition.IsEmpty;
                case FilterConditionType.IsNotEmpty:
                    return Rendering.InteractiveFilterCondition.IsNotEmpty;
                case FilterConditionType.TextContains:
                    return Rendering.InteractiveFilterCondition.TextContains;
                case FilterConditionType.TextDoesNotContain:
                    return Rendering.InteractiveFilterCondition.TextDoesNotContain;
                case FilterConditionType.TextStartsWith:
                    return Rendering.InteractiveFilterCondition.TextStartsWith;
                case FilterConditionType.TextEndsWith:
                    return Rendering.InteractiveFilterCondition.TextEndsWith;
                case FilterConditionType.TextIsExactly:
                    return Rendering.InteractiveFilterCondition.TextIsExactly;
                case FilterConditionType.DateIs:
                    return Rendering.InteractiveFilterCondition.DateIs;
                case FilterConditionType.DateIsBefore:
                    return Rendering.InteractiveFilterCondition.DateIsBefore;
                case FilterConditionType.DateIsAfter:
                    return Rendering.InteractiveFilterCondition.DateIsAfter;
                case FilterConditionType.DateIsBetween:
                    return Rendering.InteractiveFilterCondition.DateIsBetween;
                case FilterConditionType.DateIsNotBetween:
                    return Rendering.InteractiveFilterCondition.DateIsNotBetween;
                case FilterConditionType.GreaterThan:
                    return Rendering.InteractiveFilterCondition.GreaterThan;
                case FilterConditionType.GreaterThanOrEqual:
                    return Rendering.InteractiveFilterCondition.GreaterThanOrEqual;
                case FilterConditionType.LessThan:
                    return Rendering.InteractiveFilterCondition.LessThan;
                case FilterConditionType.LessThanOrEqual:
                    return Rendering.InteractiveFilterCondition.LessThanOrEqual;
                case FilterConditionType.IsBetween:
                    return Rendering.InteractiveFilterCondition.IsBetween;
                case FilterConditionType.IsNotBetween:
                    return Rendering.InteractiveFilterCondition.IsNotBetween;
                case FilterConditionType.IsEqualTo:
                    return Rendering.InteractiveFilterCondition.IsEqualTo;
                case FilterConditionType.IsNotEqualTo:
                    return Rendering.InteractiveFilterCondition.IsNotEqualTo;
                case FilterConditionType.TopN:
                    return Rendering.InteractiveFilterCondition.TopN;
                case FilterConditionType.BottomN:
                    return Rendering.InteractiveFilterCondition.BottomN;
                case FilterConditionType.TopPercent:
                    return Rendering.InteractiveFilterCondition.TopPercent;
                case FilterConditionType.BottomPercent:
                    return Rendering.InteractiveFilterCondition.BottomPercent;
                default:
                    // Any condition without a mapping fails loudly instead of being silently
                    // dropped.
                    throw new InvalidOperationException($"Unsupported filter condition type: {filterCondition}");
            }
        }

        private string BuildErrorMessage(Exception ex, string error = null)
        {
            // A message is composed only when the exception carries OperationName or Operands in
            // Data. For example, with OperationName "Add" and two operands, the text is the base
            // message plus the operation name and "op1 (Type), op2 (Type)".
            if (!ex.Data.Contains("OperationName") && !ex.Data.Contains("Operands"))
                return ex.Message;

            var errorMessage = new StringBuilder(error ?? CommonResources.EvaluationOperationFailureMessage);
            if (ex.Data.Contains("OperationName"))
                errorMessage.Append($" {CommonResources.EvaluationOperationName}: {ex.Data["OperationName"]}.");
            if (ex.Data.Contains("Operands"))
            {
                // Operands stored as anything other than an IList of Variant are ignored.
                if (ex.Data["Operands"] is IList<Variant> operands)
                {
                    errorMessage.Append(" " + CommonResources.EvaluationOperationParameters + ": ");
                    errorMessage.Append(string.Join(", ", operands.Select(op => $"{op} ({op.Type})")));
                    errorMessage.Append(".");
                }
            }

            return errorMessage.ToString();
        }

        /// <summary>
        /// The site's loader provider is preferred. The loader is created once and disposed in
        /// Dispose or the finalizer.
        /// </summary>
        private IAssemblyLoader AssemblyLoader => _assemblyLoader ?? (_assemblyLoader =
                                                      (PageReport.Site?.GetService(typeof(IAssemblyLoaderProvider))
                                                       as IAssemblyLoaderProvider)?.GetAssemblyLoader() ??
                                                      new AssemblyLoader());

        internal DataTreeBuilderConfig DataTreeBuilderConfig { get; private set; }

        /// <summary>
        /// Gets the report processor used internally by document.
        /// </summary>
        internal ReportProcessor ReportProcessor => _reportProcessor ?? (_reportProcessor = CreateReportProcessor());

        private ReportProcessor CreateReportProcessor(ReportSnapshot snapshot = null)
        {
            // When the configuration forbids script execution, no Code callback is passed and the
            // processor gets null for custom code.
            var code = _pageReport.ConfigurationProvider.GetScriptExecutionPolicy()
                ? new Dictionary<string, Func<CustomContextArgs, object>>
                {
                    {
                        "Code", args =>
                        {
                            try
                            {
                                // Parameters are read lazily, so args.Parameters is read only if
                                // the built code asks for them.
                                var pars = new Lazy<Expressions.Remote.GlobalDataTypes.Parameters>(() => args.Parameters);
                                return ReportCustomCodeBuilder.Build(args.Report,
                                    PageReport.Site?.GetService(typeof(Core.Rendering.Remote.IInstanceFactory)) as
                                        Core.Rendering.Remote.IInstanceFactory, AssemblyLoader, () => pars.Value);
                            }
                            catch (Exception ex)
                            {
                                _codeException = ex;
                                throw;
                            }
                        }
                    }
                }
                : null;

            // The credential and data-source callbacks go through the public Fn properties, so
            // handlers attached after construction are still used.
            DataTreeBuilderConfig = new DataTreeBuilderConfig
            {
                ResolveCredentials = (source, name) =>
                {
                    var res = ResolveCredentialsFn(source, name);
                    return new LoginPasswordCredentials(res.Login, res.Password);
                },
                LocateDataSource = LocateDataSourceFn,
                DataProviders = GetDataProvidersFactory()
            };
            try
            {
                var services = new Services(PageReport, this);
                var processor = new ReportProcessor(PageReport.Report,
                    PageReport.ResourceLocator,
                    DataTreeBuilderConfig,
                    code,
                    snapshot, services)
                {
                    ReportItemFactory = CustomReportItemFactory.Instance
                };

                processor.SetLicenseLevel(_pageReport.LicenseLevel);
                // A message set from a loaded snapshot takes priority over the generated
                // evaluation notice.
                processor.SetEvaluationMessage(pro =>
                    _evaluationMessage ?? string.Format(
                        pro ? CommonResources.EvaluationNoticePro : CommonResources.EvaluationNotice,
                        ProductInfo.MajorVersion, ProductInfo.Copyright,
                        "sales@reports-vendor.example", "support.reports-vendor.example/my-account/my-support"));
                EvalPosition position = EvalPosition.TopRight;
                // The position comes from a resource string. Enum.TryParse overwrites the out
                // value even when parsing fails.
                Enum.TryParse(CommonResources.EvaluationPosition, out position);
                processor.SetEvaluationMessagePosition(position);
                // The same mode drives both the localized error texts and the rendering options,
                // so messages and rendering stay consistent.
                var errorMode = ((Configuration.IConfigurationManager) services.GetService(typeof(Configuration.IConfigurationManager)))
                    .ShowEvaluationErrors()
                    ? ErrorsRenderingMode.DisplayMessage
                    : ErrorsRenderingMode.HideErrorsAndLogFailures;
                processor.SetErrorMessageLocalizationService(new LocalizedTextProvider(errorMode));
                processor.RenderingOptions = new Rendering.RenderingOptions
                {
                    ErrorsRenderingMode = errorMode,
                    ErrorGenericMessage = CoreResources.ExpressionEvaluationErrorMessage
                };
                return processor;
            }
            catch (ReportParameterException e)
            {
                throw PageDocumentException.ReportParameterException(e);
            }
        }

        private CustomDataProvidersFactory GetDataProvidersFactory()
        {
            return new CustomDataProvidersFactory(
                new ReportingConfiguration(this.PageReport.ConfigurationProvider ?? new DefaultConfigurationProvider()).DataProviders,
                ConnectionStringNames.GetConnectionString);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public Func<LocateDataSourceArgs, object> LocateDataSourceFn => GetLocateDataSourceFn;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ResolveCredentials ResolveCredentialsFn => GetResolveCredentialsFn;

        ~PageDocument()
        {
            // The finalizer disposes the assembly loader on a thread-pool thread through the
            // delegate's BeginInvoke, not on the finalizer thread.
            if (_assemblyLoader != null)
            {
                Action callback = () => ((IDisposable) _assemblyLoader)?.Dispose();
                callback.BeginInvoke(null, null);
            }
        }

        private static PageReport PrepareReportDefinition(PageReport pageReport)
        {
            var processedPageReport = pageReport;

            // A report with a master report is merged into a deep copy, so the caller's PageReport
            // is left unchanged. An already merged definition without a Site is used as it is.
            if (pageReport.Report.MasterReport.Length > 0)
            {
                if (!pageReport.Report.IsMerged || pageReport.Report.Site != null)
                {
                    var newDefinition = PageReport.DeepCopy(pageReport);
                    newDefinition.MergeWithMaster();
                    processedPageReport = newDefinition;
                }
            }

            return processedPageReport;
        }

        private Printer _printer;

        /// <summary>
        /// This event will be called when printing is aborted;
        /// </summary>
        public event PrintAbortedEventHandler PrintAborted;

        /// <summary>
        /// This event will be called to notify the user of the current print progress.
        /// </summary>
        public event PrintProgressEventHandler PrintProgress;

        /// <summary>
        /// Notifies when the Print method fails.
        /// </summary>
        public event PrintingThreadErrorEventHandler PrintingThreadErrorEvent;

        private class ProgressWrapper : IProgress<Rendering.Export.ProgressInfo>
        {
            private IProgress<ProgressInfo> _progress;

            public ProgressWrapper(IProgress<ProgressInfo> progress)
            {
                _progress = progress;
            }

            public void Report(Rendering.Export.ProgressInfo value)
            {
                // Maps export progress to the public ProgressInfo type, keeping the page number
                // and the last-page flag.
                _progress.Report(new ProgressInfo(value.PageNumber, value.IsLast));
            }
        }

        private class Services : IServiceProvider
        {
            private readonly PageReport _pageReport;
            private readonly PageDocument _pageDocument;
            private IConfigurationProvider _configurationProvider;
            private IConfigurationManager _configurationManager;
            private ITileProvidersManager _tileProviderManager;
            private IMapTileProviderFactory _mapTileProviderFactory;
            private ITextLayoutService _textLayoutService;
            private IImageLocatorServiceFactory _imageLocatorServiceFactory;
            private IFontsFactory _fontsFactory;

            public Services(PageReport pageReport, PageDocument pageDocument)
            {
                _pageReport = pageReport;
                _pageDocument = pageDocument;
            }

            public object GetService(Type serviceType)
            {
                if (typeof(IReportInformationService) == serviceType)
                    return new ReportInfo(_pageReport);

                if (typeof(PageDocument) == serviceType)
                    return _pageDocument;

                if (typeof(PageReport) == serviceType)
                    return _pageReport;

                // The report's own configuration provider wins. A default provider is created and
                // cached only when the report has none.
                if (typeof(IConfigurationProvider) == serviceType)
                    return _configurationProvider ?? _pageReport.ConfigurationProvider ??
                           (_configurationProvider = new DefaultConfigurationProvider());

                // IsAssignableFrom means a request for any type that IConfigurationManager can be
                // assigned to also gets the same cached manager.
                if (typeof(IConfigurationManager).IsAssignableFrom(serviceType))
                    return _configurationManager ?? (_configurationManager =
                               new ReportingConfiguration(
                                   (IConfigurationProvider) GetService(typeof(IConfigurationProvider))));

                if (typeof(ITileProvidersManager).IsAssignableFrom(serviceType))
                    return _tileProviderManager ?? (_tileProviderManager =
                               new ConfigurableTileProvidersManager(
                                   (IConfigurationManager) GetService(typeof(IConfigurationManager))));

                if (typeof(IMapTileProviderFactory).IsAssignableFrom(serviceType))
                    return _mapTileProviderFactory ?? (_mapTileProviderFactory = new MapTileProviderFactory(
                        (ITileProvidersManager) GetService(typeof(ITileProvidersManager)), null));

                // The text layout service takes the report's language as an invariant-culture
                // string, or null when no language is set.
                if (typeof(ITextLayoutService) == serviceType)
                    return _textLayoutService ?? (_textLayoutService = new TextLayoutService(
                        _pageReport.Report.Language != null
                            ? Convert.ToString(_pageReport.Report.Language?.EvalConst(false), System.Globalization.CultureInfo.InvariantCulture)
                            : null));

                if (typeof(IImageLocatorServiceFactory) == serviceType)
                    return _imageLocatorServiceFactory ??
                           (_imageLocatorServiceFactory = new ImageLocatorServiceFactory());

                if (typeof(IImageConverterService) == serviceType)
                    return ImageConverterService.InstanceExport;

                if (typeof(IFontsFactory) == serviceType)
                {
                    if (_fontsFactory != null)
                        return _fontsFactory;

                    // An explicit font resolver on the report takes priority over configured
                    // fonts. Under the default configuration provider the global fonts are used.
                    if (_pageReport.FontResolver == null)
                    {
                        var getService = GetService(typeof(IConfigurationProvider));
                        if (getService is DefaultConfigurationProvider)
                            return _fontsFactory = GlobalFonts.Fonts;

                        var fontsConfig = ((IConfigurationManager)GetService(typeof(IConfigurationManager)))?.FontFactory;
                        return _fontsFactory = fontsConfig != null
                            ? GlobalFonts.CreateConfigFactory(fontsConfig)
                            : GlobalFonts.Fonts;
                    }

                    return _fontsFactory = new FontResolverAdapter(_pageReport.FontResolver);
                }

                // Unknown service types fall through to the report's Site, and the result is null
                // when there is no Site.
                return _pageReport.Site?.GetService(serviceType);
            }
        }

        private class ReportInfo : IReportInformationService
        {
            private readonly PageReport _pageReport;

            public ReportInfo(PageReport pageReport)
            {
                _pageReport = pageReport;
                // The execution time is captured once, when the processor's services first create
                // this object.
                this.ExecutionTime = DateTime.Now;
            }

            public DateTime ExecutionTime
            {
                get; set;
            }

            public string UserID => "";

            /// <summary>
            /// The language always follows the current thread culture at the moment it is read.
            /// </summary>
            public string Language => System.Globalization.CultureInfo.CurrentCulture.Name;

            public string ReportFolder => _pageReport.ReportFolder;

            public string ReportName => _pageReport.ReportName;
        }
    }
}
