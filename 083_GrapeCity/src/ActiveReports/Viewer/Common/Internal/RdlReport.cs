/*
 * Wraps a page report document for a viewer: it loads the report from a file, a stream or a ready
 * document, exposes prompted parameters, page settings and culture, and renders pages on a
 * background task into a PageDocumentModel handed to the consumer. SetupReport fills _document,
 * the parameter list and all subscriptions, and the Run command later calls LoadImpl. LoadImpl
 * builds a renderer and its page and completion handlers, then posts UI changes to the stored
 * SynchronizationContext. _document, _cancelTokenSource, _interactivity and _disposablesCollection
 * are shared between loads and Dispose. The execution context and a loaded document must both be
 * set before Run executes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common.Model.PageSetup;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using RenderingPageEventArgs = GrapeCity.ActiveReports.Extensibility.Rendering.RenderingPageEventArgs;
using PaperSize = GrapeCity.Viewer.Common.Model.PageSetup.PaperSize;
using Orientation = GrapeCity.Viewer.Common.Model.PageSetup.Orientation;
using static System.String;
using PaperKind = GrapeCity.ActiveReports.Printing.PaperKind;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.Components.ToC;
using TocTreeNode = GrapeCity.ActiveReports.Rendering.Components.ToC.TocTreeNode;
using ReportRenderer = GrapeCity.ActiveReports.Viewer.Common.Internal.ReportRenderingExtension;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	using PageSettings = GrapeCity.Viewer.Common.Model.PageSettings;

    /// <summary>
    /// Contains instance of PageDocument and all related stuff for the viewer needs
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class RdlReport
        : ReportModelBase, IParameterizedReport, GrapeCity.Viewer.Common.ILoadableFromFileAndStream, IDataSourceLocator
    {

        #region Fields

        /// <summary>
        /// Twips are 1/1440 inch, so a page width of 12240 twips times this constant gives 8.5
        /// inches.
        /// </summary>
        private const double TWIPS_TO_INCH = 1d / 1440;

        /// <summary>
        /// Set only by SetupExecutionContext; LoadImpl throws InvalidOperationException while it or
        /// _consumer is null.
        /// </summary>
        private SynchronizationContext _context;
        private IDocumentConsumer _consumer;
        /// <summary>
        /// Replaced on each LoadImpl call; cancelled by CancelLoad, by Dispose, and by the page
        /// handler once the page limit is reached.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;
        private PageDocument _document;
        /// <summary>
        /// True only when the file loaded has the .rdlx-snap extension; it hides parameters and
        /// blocks forced data refresh.
        /// </summary>
        private bool _isSnapshot;
        /// <summary>
        /// Tells Dispose whether _document is owned here; it is cleared after the first disposal so
        /// a repeated Dispose skips the document.
        /// </summary>
        private bool _doDocumentDisposing;
        private IList<IReportParameter> _parametersReadonly;
        /// <summary>
        /// Starts as the null object so that the first rendered page of the first load creates a
        /// real interactivity model.
        /// </summary>
        private InteractivityModelBase _interactivity = NullInteractivityModel.Instance;
        /// <summary>
        /// Built on the first read of PageSettings and reused afterwards.
        /// </summary>
        private PageSettings _settings;
        /// <summary>
        /// Values captured in SetupReport, in the same order as _parametersReadonly, so Refresh can
        /// restore them by position.
        /// </summary>
        private IList<object> _parametersDefaultValues;
        /// <summary>
        /// The task from the most recent LoadImpl; the next load waits for it if it has not
        /// finished.
        /// </summary>
        private Task _renderingTask;
        /// <summary>
        /// Holds event subscriptions and owned PageReport instances so Dispose can release them
        /// together.
        /// </summary>
        private readonly DisposablesCollection _disposablesCollection;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context">Owner documents execution context</param>
        /// <param name="consumer">Owner document</param>
        public RdlReport(SynchronizationContext context, IDocumentConsumer consumer)
        {
            // No document exists yet; a Load method or LoadFromReportRuntime must call SetupReport
            // before the report can run.
            SetupExecutionContext(context, consumer);

            _disposablesCollection = new DisposablesCollection();
        }

        /// <summary>
        /// Constructor for snapshot web functionality in the ASP.NET Core version
        /// </summary>
        /// <param name="pageDocument">The snapshot instance created by LoadSnapshot method on the PageDocument class.</param>
        /// <param name="doDocumentDisposing">Should the Dispose method be called on the pageDocument or not</param>
        public RdlReport(PageDocument pageDocument, bool doDocumentDisposing)
        {
            // This constructor sets no execution context, so SetupExecutionContext must be called
            // before Run, or LoadImpl throws.
            if (pageDocument == null) throw new ArgumentNullException(nameof(pageDocument));

            _disposablesCollection = new DisposablesCollection();

            // The collection is created first because SetupReport adds subscriptions to it.
            SetupReport(pageDocument, doDocumentDisposing);
        }

        #region impl of IReportBridge

        /// <summary>
        /// Loads data by specified loader
        /// </summary>
        /// <param name="loader">Actual loader</param>
        public override void Load(IDocumentLoader loader)
        {
            // The loader receives this instance and decides which loading member to call on it.
            loader.Load(this);
        }

        /// <summary>
        /// Sets the execution context of the report model.
        /// </summary>
        /// <param name="context">Owner documents execution context</param>
        /// <param name="consumer">Owner document</param>
        public override void SetupExecutionContext(SynchronizationContext context, IDocumentConsumer consumer)
        {
            // Both values are required; LoadImpl checks them again because the document-based
            // constructor does not set them.
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (consumer == null) throw new ArgumentNullException(nameof(consumer));

            _context = context;
            _consumer = consumer;
        }

        internal override SynchronizationContext ExecutionContext => _context;

        #endregion

        /// <summary>
        /// Creates model-specific execute request command.
        /// </summary>
        /// <returns>Command instance.</returns>
        protected override IDelegateCommand CreateExecuteCommand()
        {
            // Run executes LoadImpl and is enabled only while refresh or cancel is allowed, every
            // parameter is valid and no load is already in progress.
            return new DelegateCommand<RunOptions>(LoadImpl,
                options => (!DisableRefreshCancel && AllParametersValid && LoadState != LoadState.InProgress));
        }

        /// <summary>
        /// Report parameters
        /// </summary>
        public IList<IReportParameter> Parameters => _parametersReadonly;

        /// <summary>
        /// Restores each prompted parameter to the value it had when SetupReport ran; it does not
        /// render the report again.
        /// </summary>
        public void Refresh()
        {
            if (_parametersReadonly.Count == 0)
                return;

            var i = 0;
            // The counter is captured by the lambda and advances once per parameter, so the first
            // parameter gets the first stored default, and so on.
            _parametersReadonly.ForEach(p => p.Value = _parametersDefaultValues[i++]);
        }

        /// <summary>
        /// Cancels the processing (including actual load process if already started)
        /// </summary>
        /// <remarks>
        /// Used by API and UI layers
        /// </remarks>
        protected override void CancelLoad()
        {
            base.CancelLoad();
            // Signals the token of the current render, which the rendering task and the page
            // handler observe.
            _cancelTokenSource.Cancel();
        }

        private Size GetReportPageSize(ReportRenderer renderer, int pageIndex)
        {
            // The renderer reports sizes in twips; multiplying by TWIPS_TO_INCH converts them to
            // inches.
            var pageSize = renderer.GetPage(pageIndex).Size;
            return new Size(pageSize.Width, pageSize.Height) * TWIPS_TO_INCH;
        }

        /// <summary>
        /// Takes the largest width and largest height separately across all rendered pages, so
        /// 12240x15840 and 15840x12240 twips give 15840x15840 twips, or 11x11 inches.
        /// </summary>
        private Size GetReportMaxPageSize(ReportRenderer renderer)
        {
            var width = 0d;
            var height = 0d;

            for (var i = 0; i < renderer.RenderedPagesCount; i++)
            {
                var pageSize = renderer.GetPage(i).Size;

                if (pageSize.Width > width)
                {
                    width = pageSize.Width;
                }
                if (pageSize.Height > height)
                {
                    height = pageSize.Height;
                }
            }

            var maxPageSize = new Size(width, height);

            return maxPageSize * TWIPS_TO_INCH;
        }


        /// <summary>
        /// Runs one render. It waits for the previous task, clears the consumer, builds settings,
        /// the renderer and the model, wires local handlers, and starts rendering on a thread-pool
        /// thread. UI changes go back through _context.
        /// </summary>
        private void LoadImpl(RunOptions options)
        {
            if (_context == null)
            {
                throw new InvalidOperationException("SynchronizationContext is not initialized!");
            }

            if (_consumer == null)
            {
                throw new InvalidOperationException("DocumentConsumer is not initialized!");
            }

            // A previous render that is still running or faulted is waited on first; Wait throws
            // for a faulted task, and that task is then disposed.
            if (null != _renderingTask && _renderingTask.Status != TaskStatus.RanToCompletion &&
                _renderingTask.Status != TaskStatus.Canceled)
            {
                try
                {
                    _renderingTask.Wait();
                }
                catch (Exception)
                {
                    _renderingTask.Dispose();
                }
            }
           

            // Send is synchronous, so the wait message is visible before any rendering work
            // starts.
            _context.Send(o => _consumer.ShowWaitMessage = true, null);

            // Posts a callback asynchronously on the context and swallows its exceptions, so a
            // failing UI update does not stop rendering.
            Action<SendOrPostCallback, object> postMethod = (callback, sender) =>
            {
                _context.Post(a =>
                {
                    try
                    {
                        callback.Invoke(a);
                    }
                    catch
                    {
                        // ignored
                    }

                }, sender);
            };

            // The old document is replaced with the null model through the same queue, so this
            // runs before later page updates.
            if (_consumer.Document != NullDocumentModel.Instance)
            {
                //Unload Current document
                postMethod.Invoke(a => { _consumer.Document = NullDocumentModel.Instance; }, null);
            }

            //Setup rendering settings for the viewer needs
            var renderingSettings = new System.Collections.Specialized.NameValueCollection();
            // Galley mode turns pagination off; the target and interactivity keys are added next.
            SetPaginationSettings(renderingSettings, GalleyMode);

            if (options == null)
            {
                options = RunOptions.CreateDefault();
            }

            // Finish is a local function declared below and serves as the renderer's error
            // callback; NumberOfPages is passed as the renderer's page limit.
            var renderer = new ReportRenderer(Finish, NumberOfPages);

            foreach (var setting in GetSettings(renderer.CurrentTarget))
            {
                renderingSettings[setting.Key] = setting.Value;
            }

            // TotalPageCount starts at MaxTotalPageCount and is replaced by the real rendered
            // count when rendering completes.
            var model = new PageDocumentModel(_document, renderer) { TotalPageCount = MaxTotalPageCount };

            // DocumentReady called: when enough pages for content displaying rendered - no need to render full document 
            var documentReadyCalled = false;

            // Interactivity is resolved once per load, when the first page arrives.
            bool interactivityResolved = false;

            // Reports a render error to the consumer on the context thread.
            void Finish(Exception e)
            {
                postMethod.Invoke(a => HandleError(_consumer, e), null);
            }

            // Used both as a LoadCompleted handler and directly at render completion; it does
            // nothing while InteractiveOff is true.
            void HandleInteractiveOn(object o, EventArgs args)
            {
                if (InteractiveOff == false)
                {
                    model.SetInteractiveOn();
                }
            };

            // Runs on the rendering thread for each page; setting e.Cancel stops further
            // rendering.
            void HandlePageReady(object s, RenderingPageEventArgs e)
            {
                if (!interactivityResolved)
                {
                    // A forced data refresh, or no real model yet, creates a new interactivity
                    // model bound to Run; otherwise the existing model is refreshed from the
                    // document.
                    if (options.ForceDataRefresh
                        || (_interactivity == null || _interactivity is NullInteractivityModel))
                    {
                        _interactivity = InteractivityModelBase.Create(_document.Interactivity, Run);
                    }
                    else
                    {
                        _interactivity.Refresh(_document.Interactivity);
                    }

                    model.SetInteractivity(_interactivity);
                    interactivityResolved = true;
                }

                // The caller's OnPageReady hook can stop rendering by setting Cancel.
                var ce = new CancelEventArgs();
                options.OnPageReady(s, ce);
                if (ce.Cancel)
                {
                    e.Cancel = true;
                    return;
                }

                var currentPage = e.CurrentPage;
                // If NumberOfPages is 3, rendering stops after page index 2; the token is
                // cancelled as well, so the check below hides the wait message for that page
                // instead of updating PageCount.
                e.Cancel = (currentPage == NumberOfPages - 1);
                if (e.Cancel)
                {
                    _cancelTokenSource.Cancel();
                }

                // A negative page index carries no page to show.
                if (currentPage < 0)
                {
                    return;
                }

                if (_cancelTokenSource.Token.IsCancellationRequested)
                {
                    postMethod.Invoke(a => { _consumer.ShowWaitMessage = false; }, null);
                    return;
                }

                // currentPage is captured, so the posted update sets the count for this page even
                // if more pages render first.
                postMethod.Invoke(st =>
                {
                    model.PageCount = currentPage + 1;
                }, null);

                if (documentReadyCalled)
                    return;

                // When the model has a paper height, a page with zero width or height is not
                // handed over; a later page with a real size is waited for.
                var size = GetReportPageSize(renderer, currentPage);
                if (model.PaperSize.Height != 0)
                {
                    if (size.Width == 0 || size.Height == 0)
                    {
                        return;
                    }
                }

                // The model reaches the consumer only once per load, as soon as the first page has
                // a usable size.
                documentReadyCalled = true;
                postMethod.Invoke(st =>
                {
                    _consumer.Document = model;
                    _consumer.ShowWaitMessage = false;
                }, null);

            };

            // load completed
            void HandleRenderCompleted(bool cancelled)
            {
                // Called from the continuation for a completed task with false and from the one
                // for a cancelled task with true.
                HandleInteractiveOn(null, EventArgs.Empty);

                postMethod.Invoke(t =>
                {
                    // The real rendered count replaces the provisional MaxTotalPageCount.
                    model.PageCount = model.TotalPageCount = renderer.RenderedPagesCount;

                    model.MaxPageSize = GetReportMaxPageSize(renderer);

                    if (this.ExtractBookmarksAction != null)
                    {
                        this.ExtractBookmarksAction.Invoke();
                    }

                    // If no page met the ready condition, for example when every page had a zero
                    // size, the consumer receives the model here.
                    if (documentReadyCalled == false)
                    {
                        _consumer.Document = model;
                    }

                    if (options.LoadCompleteCallback != null)
                    {
                        options.LoadCompleteCallback.Invoke();
                    }

                    if (cancelled)
                    {
                        _consumer.ShowWaitMessage = false;
                    }

                    // LoadState changes last, which re-enables Run; removing the handler keeps
                    // repeated loads from adding more LoadCompleted subscriptions.
                    LoadState = (cancelled ? LoadState.Cancelled : LoadState.Loaded);
                    LoadCompleted -= HandleInteractiveOn;
                }, null);
            }

            LoadCompleted += HandleInteractiveOn;

            _cancelTokenSource = new CancellationTokenSource();
            renderer.PageReady += HandlePageReady;

            // InProgress makes the Run command unavailable until the completion handler sets
            // Cancelled or Loaded.
            LoadState = LoadState.InProgress;

            // Builds bookmarks from the layout tree; if there is no tree, or no bookmarks are
            // extracted, the model gets an empty root node.
            ExtractBookmarksAction = () =>
            {
                if (!renderer.HasLayoutTree)
                {
                    model.Bookmarks = new TocTreeNode(String.Empty);
                }
                else
                {
                    TocTreeNode bookmarks = renderer.BookmarkService.ExtractTocBookmarks();
                    model.Bookmarks = bookmarks ?? new TocTreeNode(String.Empty);
                }
            };

            ClearBookmarksAction = () =>
            {
                model.Bookmarks = new TocTreeNode(String.Empty);
            };

            // The task is created with the token, so a cancellation before it starts moves it to
            // Canceled without running the render.
            _renderingTask = new Task(() =>
            {
                options.LoadStartedCallback?.Invoke(model, renderingSettings);

                // Data is refreshed only when requested and the document is not a snapshot or
                // snapshot-limited document.
                _document.Render(renderer, null, renderingSettings, options.ForceDataRefresh && !_isSnapshot && !_document.IsSnapshotLimitedInteractivity, false, _cancelTokenSource.Token);

            }, _cancelTokenSource.Token);

            // Only one of the three continuations runs, chosen by the task's final status:
            // completed, cancelled or faulted.
            _renderingTask.ContinueWith(t => HandleRenderCompleted(false), TaskContinuationOptions.OnlyOnRanToCompletion);
            _renderingTask.ContinueWith(t => HandleRenderCompleted(true), TaskContinuationOptions.OnlyOnCanceled);
            _renderingTask.ContinueWith(t =>
                {
                    // A fault caused by OperationCanceledException is treated as a quiet stop; any
                    // other error is passed to Finish.
                    if (!(t.Exception.InnerException is OperationCanceledException))
                    {
                        Finish(t.Exception.InnerException ?? t.Exception);
                    }
                },
                TaskContinuationOptions.OnlyOnFaulted);

            // The render body runs on a thread-pool thread, while _renderingTask keeps the status
            // and continuations attached above.
            Task.Run(() => _renderingTask.RunSynchronously());

        }

        /// <summary>
        /// Galley mode availability
        /// </summary>
        /// <remarks>
        /// Galley mode is supported by RDLX reports only
        /// </remarks>
        public override bool AllowGalleyMode {
            // Returns false when no report is loaded or when the report is a fixed-page layout.
            get
            {
                if (_document != null && _document.PageReport != null)
                {
                    return !IsFplReport(_document.PageReport.Report);
                }

                return false;
            }
        }

        /// <summary>
        /// Back to parent button availability in the viewer toolbar
        /// </summary>
        public override bool AllowBackToParent => true;

        /// <summary>
        /// Indicates whether is report has FPL report RDL structure
        /// </summary>
        /// <returns></returns>
        public bool IsFplReport()
        {
            if (_document != null && _document.PageReport != null)
            {
                return IsFplReport(_document.PageReport.Report);
            }

            return false;
        }

        /// <summary>
        /// A report counts as fixed-page when its body holds exactly one item and that item is a
        /// FixedPage. If the report has a Body, that body is used even when there is a single
        /// section.
        /// </summary>
        private static bool IsFplReport(Report report)
        {
            ReportItemCollection reportItemCollection = null;

            if (report?.ReportSections.Count == 1)
            {
                reportItemCollection = report.ReportSections[0].Body?.ReportItems;
            }

            if (report?.Body != null)
            {
                reportItemCollection = report.Body.ReportItems;
            }

            return reportItemCollection?.Count == 1 && reportItemCollection[0] is FixedPage;
        }

        #region IDisposable

        /// <summary>
        /// Disposes underlying document including all related data
        /// </summary>
        /// <remarks>
        /// Has no effect if called more then once
        /// </remarks>
        public override void Dispose()
        {
            // Rendering is cancelled first, then subscriptions and owned PageReport objects are
            // released, then the document if it is owned here.
            _cancelTokenSource?.Cancel();

            _disposablesCollection.Dispose();

            if (_doDocumentDisposing)
            {
                _document.Dispose();

                _doDocumentDisposing = false;
            }

            ClearBookmarksAction = null;
            ExtractBookmarksAction = null;
            _parametersReadonly = null;
            
           
            base.Dispose();
        }

        #endregion

        #region Setup

        internal PageDocument Document => _document;

        public ReportSectionsCollection ReportSections
        {
            get
            {
                // Any missing link returns a new empty collection, so changes made to it never
                // reach the report.
                if (Document == null ||
                    Document.PageReport == null ||
                    Document.PageReport.Report == null ||
                    Document.PageReport.Report.ReportSections == null)
                {
                    return new ReportSectionsCollection();
                }

                return Document.PageReport.Report.ReportSections;
            }
        }

        /// <summary>
        /// Binds a document to this model. It is called by the document constructor, the file and
        /// stream loaders and LoadFromReportRuntime, and it sets the viewer type, event forwarding,
        /// listeners, parameters and culture.
        /// </summary>
        private void SetupReport(
                PageDocument rr, bool doDocumentDisposing)
        {
            _document = rr;
            _doDocumentDisposing = doDocumentDisposing;
            
            // In fpl document report viewer should display reports one by one (not display seamless pages).
            ViewerType = _document.PageReport?.Report?.ViewerType ?? ViewerType.ContinuousPages;

            //wire-unwire interactivity event
            _disposablesCollection.Add(WireDatasourceEvents(_document));

            // A change in parameter validity refreshes Run's availability, and a galley mode
            // switch reruns the report when AutoRun is set and Run can execute.
            _disposablesCollection.Add(

                this.Listen(m => m.AllParametersValid, ()=>
                {
                    this.Run.RaiseCanExecuteChanged();
                }),

                this.Listen(m => m.GalleyMode, () =>
                {

                    if (AutoRun)
                    {
                        if (Run.CanExecute(null))
                        {
                            Run.Execute(null);
                        }
                    }
                })
            );


            //setup parameters
            var rpArray = (
                    _isSnapshot || _document.IsSnapshotLimitedInteractivity
                        ? Enumerable.Empty<GrapeCity.ActiveReports.Document.Parameter>()
                        : _document.Parameters.Where(p => p.PromptUser && !p.Hidden)
                    ).Select(p => (IReportParameter)new ParameterModel(p.InternalParameter)
                    )
                    .ToList()
                    .AsReadOnly();

            // Only prompted, visible parameters are exposed, and none for snapshots; LoadFromFile
            // sets _isSnapshot before calling here for that reason.
            _parametersReadonly = rpArray;

            // Defaults are captured after the list is built, so Refresh pairs each value with the
            // parameter at the same index.
            _parametersDefaultValues = new List<object>();
            if (_parametersReadonly.Count > 0)
            {
                _parametersReadonly.ForEach(p =>
                {
                    _parametersDefaultValues.Add(p.Value);
                });

                // Each parameter gets three listeners, for Value, Values and SelectAll, and any
                // change recomputes dependent properties across the whole list.
                _disposablesCollection.Add(_parametersReadonly.Cast<ParameterModel>().Select(p =>
                    {
                        return
                            p.Listen(pv => pv.Value, () =>
                            {
                                p.UpdateDependentProperties(_parametersReadonly);
                            });
                    }
                ).ToArray());

                _disposablesCollection.Add(_parametersReadonly.Cast<ParameterModel>().Select(p =>
                    {
                        return
                            p.Listen(pv => pv.Values, () =>
                            {
                                p.UpdateDependentProperties(_parametersReadonly);
                            });
                    }
                ).ToArray());

                _disposablesCollection.Add(_parametersReadonly.Cast<ParameterModel>().Select(p =>
                    {
                        return
                            p.Listen(pv => pv.SelectAll, () =>
                            {
                                p.UpdateDependentProperties(_parametersReadonly);
                            });
                    }
                ).ToArray());
            }

            // Gives null when the language is missing or is not a valid culture name.
            ReportCulture = ExctractReportCulture(_document.PageReport.Report.Language);
         
            OnParametersUpdate();
        }

        #endregion

        #region Data Sources and Credentials

        /// <summary>
        /// Forwards the document's lookup events and returns a disposable that detaches them, which
        /// SetupReport stores so Dispose unsubscribes.
        /// </summary>
        private IDisposable WireDatasourceEvents(PageDocument rr)
        {
            rr.LocateDataSource += OnLocateDataSource;
            rr.LocateCredentials += OnLocateCredentials;
            return DisposablesCollection.From(() =>
            {
                rr.LocateDataSource -= OnLocateDataSource;
                rr.LocateCredentials -= OnLocateCredentials;
            });
        }

        /// <summary>
        /// Forwards the request with the original sender; without subscribers it does nothing.
        /// </summary>
        private void OnLocateCredentials(object sender, LocateCredentialsEventArgs args) =>
            LocateCredentials?.Invoke(sender, args);

        private void OnLocateDataSource(object sender, LocateDataSourceEventArgs args) =>
            LocateDataSource?.Invoke(sender, args);

        public event LocateDataSourceEventHandler LocateDataSource;
        public event LocateCredentialsEventHandler LocateCredentials;

        #endregion

        #region Culture

        /// <summary>
        /// For example, a neutral name such as "fr" is turned into a specific culture, and an
        /// unknown name throws ArgumentException, which is caught and gives null.
        /// </summary>
        private static CultureInfo ExctractReportCulture(ExpressionInfo languageExpression)
        {
            if (languageExpression == null)
                return null;

            var language = EvaluateExpressionAsString(languageExpression);

            CultureInfo cultureInfo = null;

            if (!IsNullOrEmpty(language))
            {
                try
                {
                    cultureInfo = new CultureInfo(language);
                }
                catch (ArgumentException)
                {
                }
            }

            if ((cultureInfo != null) && cultureInfo.IsNeutralCulture)
            {
                cultureInfo = CultureInfo.CreateSpecificCulture(cultureInfo.Name);
            }

            return cultureInfo;
        }

        /// <summary>
        /// A non-constant expression is returned as its ToString text and is not evaluated.
        /// </summary>
        private static string EvaluateExpressionAsString(ExpressionInfo expression)
        {
            if (IsEmptyExpression(expression))
                return String.Empty;
            if (expression.IsConstant)
                return expression.Expression;
            return expression.ToString();
        }

        /// <summary>
        /// An expression counts as empty when it is null, an empty string, or a literal of two
        /// quote characters.
        /// </summary>
        private static bool IsEmptyExpression(ExpressionInfo expression)
        {
            return expression == null
                   || expression == ExpressionInfo.FromString(String.Empty)
                   || expression == ExpressionInfo.FromString(@"""""");
        }

        #endregion

        #region impl of ILoadableFromFileAndStream

        /// <summary>
        /// The extension check ignores case; the PageReport joins the owned disposables, and the
        /// document is owned as well.
        /// </summary>
        void ILoadableFromFileAndStream.LoadFromFile(FileInfo f)
        {
            PageReport pr;
            PageDocument doc;
            if (f.Extension.ToLowerInvariant() == ".rdlx-snap")
            {
                doc = PageDocument.LoadSnapshot(f);
                pr = doc.PageReport;
                _isSnapshot = true;
            }
            else
            {
                pr = new PageReport(f);
                doc = pr.Document;
            }

            _disposablesCollection.Add(pr);

            SetupReport(doc, true);
        }

        void ILoadableFromFileAndStream.LoadFromStream(Stream s)
        {
            // The stream is read without a base URI, so no base location is set for the report's
            // resources.
            var pr = new PageReport(new StreamReader(s));

            _disposablesCollection.Add(pr);

            SetupReport(pr.Document, true);
        }

        void ILoadableFromFileAndStream.LoadFromStream(Stream s, Uri baseUri)
        {
            var pr = new PageReport();
            // The base URI is set before Load so that resources the report refers to are looked up
            // against it.
            pr.ResourceLocator.BaseUri = baseUri;
            var sr = new StreamReader(s);
            pr.Load(sr);
            _disposablesCollection.Add(pr);

            // A new PageDocument wraps the loaded report here instead of using pr.Document.
            SetupReport(new PageDocument(pr), true);
        }

        #endregion

        /// <summary>
        /// This is for snapshot renderers usage
        /// </summary>
        public void LoadFromReportRuntime(PageDocument pageDocument, int pagesToLoad, bool interactiveOff)
        {
            // pagesToLoad must be at least 1; it becomes the page limit checked in the page
            // handler, and the document stays owned by the caller.
            if (pagesToLoad <= 0) throw new ArgumentOutOfRangeException(nameof(pagesToLoad));

            NumberOfPages = pagesToLoad;
            InteractiveOff = interactiveOff;

            SetupReport(pageDocument, false);
        }

        #region Page setup.
        public override PageSettings PageSettings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = CreatePageSettingsFromReport(_document);
                }

                return _settings;
            }
        }

        private PageSettings CreatePageSettingsFromReport(PageDocument document)
        {
            // The orientation follows the first page's landscape state.
            var isLandscape = PrinterSettings.GetFirstPageLandscapeState(_document.PageReport.Report);
            PaperSize paperSize = CalculatePaperSize(document, out var isDefaultPaperSizeUsed);

            return new PageSettings(
                isLandscape ? Orientation.Landscape : Orientation.Portrait,
                paperSize,
                isDefaultPaperSizeUsed);
        }

        /// <summary>
        /// Printer sizes are in hundredths of an inch. A report of 8.5x11 inches against a printer
        /// size of 850x1100 matches within tolerance, so the printer's paper name and kind are
        /// used. Otherwise the name comes from the report's paper size value, or the custom name
        /// when that value is zero or negative.
        /// </summary>
        private static PaperSize CalculatePaperSize(PageDocument document, out bool defaultPaperSize)
        {
            var pageSetupPaperSize = PrinterSettings.GetPaperSize(document.PageReport.Report);

            var width = pageSetupPaperSize.Width;
            if (ApproxEqualsInInches(width.ToInches(), document.Printer.PaperSize.Width / 100f))
            {
                var height = pageSetupPaperSize.Height;
                if (ApproxEqualsInInches(height.ToInches(), document.Printer.PaperSize.Height / 100f))
                {
                    defaultPaperSize = true;
                    var isCustomPaperKind = document.Printer.PaperSize.Kind == PaperKind.Custom;

                    return new PaperSize(
                        document.Printer.PaperSize.PaperName,
                        isCustomPaperKind,
                        PaperSizeUnit.Inch,
                        new Size(pageSetupPaperSize.Width.ToInches(), pageSetupPaperSize.Height.ToInches()));
                }
            }

            defaultPaperSize = false;

            var paperName = pageSetupPaperSize.PaperSize <= 0
                ? PaperSize.CustomPaperName
                : pageSetupPaperSize.PaperSize.ToString();

            var isCustomPaperSize = pageSetupPaperSize.PaperSize == PaperSizesProvider.PaperSizes.Custom;

            return new PaperSize(paperName, isCustomPaperSize, PaperSizeUnit.Inch,
                                                new Size(pageSetupPaperSize.Width.ToInches(),
                                                pageSetupPaperSize.Height.ToInches()));
        }

        private static bool ApproxEqualsInInches(double a, double b)
        {
            // The tolerance is 0.025 inch inclusive, so 8.52 and 8.5 count as equal but 8.53 and
            // 8.5 do not.
            return Math.Abs(a - b) <= 0.025f;
        }
        #endregion

        #region Rendering settings

        internal static void SetPaginationSettings(System.Collections.Specialized.NameValueCollection settings, bool isGalleyMode)
        {
            const string paginationSetting = @"Pagination";
            // Galley mode renders without page breaks, so Pagination is "false"; paged mode uses
            // "true".
            var paginationValue = isGalleyMode ? "false" : "true";

            settings[paginationSetting] = paginationValue;
        }

        private static IDictionary<string, string> GetSettings(TargetDeviceKind deviceKind)
        {
            // The target comes from the renderer's current device, and interactivity is always
            // requested.
            return new Dictionary<string, string>
            {
                { "Target", deviceKind.ToString() },
                { "Interactivity", "true" }
            };
        }

        #endregion
    }


}
