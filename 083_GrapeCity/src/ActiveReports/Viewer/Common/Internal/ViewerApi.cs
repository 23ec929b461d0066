/*
 * Exposes a viewer's model and view model as an API for loading, exporting, rendering and
 * arranging reports without the visual control. Each load method first detaches from the current
 * section document's events, wraps its input in a report model and passes that to the view model's
 * Load or SetReport command, then calls the toolbar refresh callback. Section document events for
 * state, pages and search are marshalled onto the application's synchronization context to update
 * page count, largest page size and search highlighting. Two flags stop the viewer and the
 * document from clearing each other's search result in a loop. Page documents are exported through
 * a section document rendered into memory.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    using DocumentFormat = GrapeCity.Viewer.Common.DocumentFormat;
    /// <summary>
    /// Provides an API which may be used to emulate the work of <see cref="ActiveReports.Viewer.Win.Internal.Viewer" />.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ViewerApi : IDisposable
    {
        readonly ViewerModel _viewerModel;
        private readonly ViewerViewModel _viewerViewModel;
        private readonly IApplicationContext _context;
        private readonly Action _refreshToolbar;

        /// <summary>
        /// Cursor passed by reference to CalcMaxPageSize, so page-size scanning can go on from one
        /// Pages.Changed event to the next; it is set back to 0 when the report changes or the
        /// document finishes.
        /// </summary>
        private int _index;
        private Size _maxPageSize;
        /// <summary>
        /// The two flags below guard against re-entry. Each is false only while its own handler is
        /// running, so the opposite handler can return early instead of resetting the search result
        /// again.
        /// </summary>
        private bool _resetViewerSearchResult = true;
        private bool _resetDocumentSearchResult = true;


        /// <summary>
        /// All four arguments are stored without checks; the model and view model must be non-null,
        /// because the constructor subscribes to the model right away.
        /// </summary>
        public ViewerApi(ViewerModel viewerModel, ViewerViewModel viewerViewModel, IApplicationContext context, Action refreshToolbar)
        {
            _viewerModel = viewerModel;
            _viewerViewModel = viewerViewModel;
            _context = context;
            _refreshToolbar = refreshToolbar;


            _viewerModel.Listen(m => m.Report, ResetExternalRunVariables);
            // When the document or its highlighted search result changes, the document's find
            // selection is cleared. This is skipped when there is no document or when
            // OnSearchResultChanged is the cause of the change.
            _viewerModel.Listen(m => m.Document, m => m.HighlightSearchResult, () =>
            {
                if (_viewerModel.Document == DocumentModel.NullInstance || _resetDocumentSearchResult == false || Document == null)
                    return;
                // Held false while clearing, so that a SearchResultChanged raised by
                // ClearFindTextSelection is ignored by OnSearchResultChanged.
                _resetViewerSearchResult = false;
                Document.ClearFindTextSelection();
                InvalidateCachesOnSearch();
                _resetViewerSearchResult = true;
            });
            // Hyperlink preferences are reapplied whenever the document or any of the four
            // hyperlink settings changes, so a newly loaded document picks up the current values.
            _viewerModel.Listen(m => m.Document, ApplyHyperlinkSettings);
            _viewerModel.Listen(m => m.UseHyperlinkSettings, ApplyHyperlinkSettings);
            _viewerModel.Listen(m => m.HyperlinkBackColor, ApplyHyperlinkSettings);
            _viewerModel.Listen(m => m.HyperlinkForeColor, ApplyHyperlinkSettings);
            _viewerModel.Listen(m => m.HyperlinkUnderline, ApplyHyperlinkSettings);
        }

        #region IDisposable implementation

        /// <summary>
        /// Only detaches this instance from the current section document's events; the model
        /// subscriptions made in the constructor are not disposed here.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeFromDocumentEvents(CurrentSectionDocument);
        }

        #endregion

        /// <summary>
        /// Runs loadCompletedAction once, the first time the report's LoadState is Completed or
        /// Cancelled, and then disposes the subscription. The runOnce flag blocks a second call
        /// from any notification that arrives before the disposal takes effect.
        /// </summary>
        public static void OnLoadCompleted(ReportModelBase report, Action loadCompletedAction)
        {
            var unsubscribe = new DisposablesCollection();
            var runOnce = false;
            unsubscribe.Add(report.Observe(r => r.LoadState, null, (LoadState state) =>
            {
                if (runOnce) return;
                // Reads report.LoadState directly rather than the state passed to the callback.
                if (report.LoadState == LoadState.Completed || report.LoadState == LoadState.Cancelled)
                {
                    runOnce = true;
                    loadCompletedAction.Invoke();
                    unsubscribe.Dispose();
                }
            } ));
        }

        /// <summary>
        /// Only section documents carry these preferences; any other document model is left
        /// unchanged.
        /// </summary>
        private void ApplyHyperlinkSettings()
        {
            if (!(_viewerModel.Document is SectionDocumentModel document))
                return;

            GrapeCity.ActiveReports.Document.Section.UserPreferences userPreferences = document.Document.UserPreferences;

            if (_viewerModel.UseHyperlinkSettings)
            {
                userPreferences.HyperLinkBackColor = _viewerModel.HyperlinkBackColor.ToSystem();
                userPreferences.HyperLinkForeColor = _viewerModel.HyperlinkForeColor.ToSystem();
                userPreferences.HyperLinkUnderline = _viewerModel.HyperlinkUnderline;
            }
            else
            {
                // With custom settings off, the preferences are reset to transparent back colour,
                // black text and no underline instead of keeping the old custom values.
                userPreferences.HyperLinkBackColor = System.Drawing.Color.Transparent;
                userPreferences.HyperLinkForeColor = System.Drawing.Color.Black;
                userPreferences.HyperLinkUnderline = false;
            }

            userPreferences.UseHyperLinkSettings = _viewerModel.UseHyperlinkSettings;
        }

        /// <summary>
        /// A section document can be exported once it is no longer being generated; a page document
        /// can be exported once it has at least one page. A null or other model cannot be exported.
        /// </summary>
        public bool CanExport
        {
            get
            {
                if (_viewerModel.Document is SectionDocumentModel rpx)
                    return !rpx.Document.InProgress;
                if (_viewerModel.Document is InteractiveDocumentModel rdf)
                    return rdf.PageCount > 0;
                return false;
            }
        }

        /// <summary>
        /// Exports to a file path. A section document is passed to the filter as is; a page
        /// document is first converted to a temporary section document, which is disposed after the
        /// export. When the model is neither type, the method returns without doing anything.
        /// </summary>
        public void Export(IDocumentExport filter, FileInfo file, string pageRange)
        {
            if (_viewerModel.Document is SectionDocumentModel rpx)
            {
                if (rpx.Document == null)
                    throw new InvalidOperationException("No document is loaded");
                filter.Export(rpx.Document, file.FullName, pageRange);
            }
            else if (_viewerModel.Document is InteractiveDocumentModel rdf)
            {
                if (rdf.Document == null)
                    throw new InvalidOperationException("No document is loaded");
                // A null pageRange becomes an empty string only on this branch; the section branch
                // passes it unchanged.
                using (var document = ExportPageReport(rdf.Document, filter))
                    filter.Export(document, file.FullName, pageRange ?? string.Empty);
            }
        }

        /// <summary>
        /// Same flow as the file overload, but writes to the caller's stream and leaves it open.
        /// </summary>
        public void Export(IDocumentExport filter, Stream stream, string pageRange)
        {
            if (_viewerModel.Document is SectionDocumentModel rpx)
            {
                if (rpx.Document == null)
                    throw new InvalidOperationException("No document is loaded");
                filter.Export(rpx.Document, stream, pageRange);
            }
            else if (_viewerModel.Document is InteractiveDocumentModel rdf)
            {
                if (rdf.Document == null)
                    throw new InvalidOperationException("No document is loaded");
                using (var document = ExportPageReport(rdf.Document, filter))
                    filter.Export(document, stream, pageRange ?? string.Empty);
            }
        }

        /// <summary>
        /// Loads the rendering extension by reflection (the type lookup throws if the type is
        /// missing and ignores case), renders the page document into in-memory streams, and loads
        /// the primary stream into a new SectionDocument. A font resolver is then chosen: the page
        /// report's own resolver if it has one; otherwise one built from the font factory of a
        /// non-default configuration provider; otherwise none is set.
        /// </summary>
        private static SectionDocument ExportPageReport(PageDocument pageDocument, IDocumentExport filter)
        {
            // convert a PageDocument to a SectionDocument using the RDF rendering extension
            var assemblyName = AssemblyNames2.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Rdf");

            // create the extension
            var renderingExtension = (IRenderingExtension)Activator.CreateInstance(Assembly.Load(assemblyName).GetType("GrapeCity.ActiveReports.Export.Rdf.RdfRenderingExtension", true, true));

            // render the Rdf format 
            var section = new SectionDocument();
            var streamProvider = new MemoryStreamProvider();
            // The render settings come from the export filter, so pagination and Excel borders
            // match the target format.
            pageDocument.Render(renderingExtension, streamProvider, GetRdfRenderSettings(filter));

            // load the result into a SectionDocument
            using (var stream = streamProvider.GetPrimaryStream().OpenStream())
                section.Load(stream);

            if (pageDocument.PageReport.FontResolver != null)
            {
                section.FontResolver = pageDocument.PageReport.FontResolver;
            }
            else if (pageDocument.PageReport.ConfigurationProvider != null 
                && pageDocument.PageReport.ConfigurationProvider is not GrapeCity.ActiveReports.Configuration.DefaultConfigurationProvider)
            {
                // Reached only when the page report has no font resolver and its configuration
                // provider is neither null nor the default one.
                var config = new GrapeCity.ActiveReports.Configuration.ReportingConfiguration(pageDocument.PageReport.ConfigurationProvider);
                if (config.FontFactory != null)
                {
                    var fontsFactory = GlobalFonts.CreateConfigFactory(config.FontFactory);
                    if (fontsFactory != null)
                        section.FontResolver = new FontResolverBridge(fontsFactory);
                }
            }

            return section; // disposing it is the responsibility of the caller
        }

        /// <summary>
        /// Builds the two settings as "True"/"False" strings. Pagination is read from the filter by
        /// reflection and becomes "False" when the filter has no such property. ExcelBorders is
        /// "True" only when the filter's runtime type name is exactly XlsExport.
        /// </summary>
        private static NameValueCollection GetRdfRenderSettings(IDocumentExport filter)
        {
            return new NameValueCollection
            {
                {"Pagination", GetPropertyValue<IDocumentExport, bool>(filter, "Pagination").ToString()},
                {"ExcelBorders", (filter.GetType().Name == "XlsExport").ToString()}
            };
        }

        /// <summary>
        /// Reads a public property by name at run time. A null component or a missing property
        /// returns default(TProperty); for example, a filter with no Pagination property gives
        /// false.
        /// </summary>
        private static TProperty GetPropertyValue<TSource, TProperty>(object component, string name)
        {
            // just like component.Pagination
            if (component == null)
                return default(TProperty);
            var propInfo = component.GetType().GetProperty(name);
            if (propInfo != null)
                return (TProperty)(propInfo.GetValue(component));
            return default(TProperty);
        }

        /// <summary>
        /// Supported only for page documents. A null settings argument is replaced by an empty
        /// collection. A section document model throws "not supported", and the null model throws
        /// "No document is loaded".
        /// </summary>
        public void Render(IRenderingExtension extension, StreamProvider streamProvider, NameValueCollection settings)
        {
            var model = _viewerModel.Document;
            if (model is InteractiveDocumentModel documentModel)
            {
                if (documentModel.Document == null)
                    throw new InvalidOperationException("No document is loaded");
                documentModel.Document.Render(extension, streamProvider, settings ?? new NameValueCollection());
            }
            else if (!(model is NullDocumentModel))
            {
                throw new InvalidOperationException("Operation is not supported for section report");
            }
            else
            {
                throw new InvalidOperationException("No document is loaded");
            }
        }

        /// <summary>
        /// Cap on pages loaded for preview; zero or negative means no cap, which every loader turns
        /// into int.MaxValue.
        /// </summary>
        public int PreviewPages
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the document of a section-document report. If some other document model is
        /// loaded, the getter returns null. If nothing is loaded, it creates and loads an empty
        /// SectionDocument, so reading this property can change the viewer's state.
        /// </summary>
        public SectionDocument Document
        {
            get
            {
                if (_viewerModel.Report is RdfDocumentReportBase report)
                    return report.Document;
                if (_viewerModel.Document != DocumentModel.NullInstance)
                    return null;
                var document = new SectionDocument();
                LoadDocument(document);
                return document;
            }
            // Assigning null loads an empty SectionDocument rather than clearing the viewer.
            set => LoadDocument(value ?? new SectionDocument());
        }

        /// <summary>
        /// Loads through the view model's Load command. The page cap is set before the command runs
        /// so the load can use it; if the command cannot execute, nothing is loaded, but the
        /// toolbar is still refreshed.
        /// </summary>
        public void LoadDocument(IDocumentLoader parameter)
        {
            // Detaching first stops the old document's events from updating the viewer after it
            // has been replaced.
            UnsubscribeFromDocumentEvents(CurrentSectionDocument);

            var maxPages = PreviewPages <= 0 ? int.MaxValue : PreviewPages;
            var loadDocument = _viewerViewModel.Load;
            _viewerViewModel.NumberOfPagesToLoad = maxPages;
            if (loadDocument.CanExecute(parameter))
                loadDocument.Execute(parameter);

            RefreshToolbar();
        }

        // For converting PageReports.
        public void LoadDocument(PageReport pageReport)
        {
            LoadDocument(pageReport.Document);
        }
        
        // For converting PageReports.
        public void LoadDocument(GrapeCity.ActiveReports.Document.PageDocument pageDocument)
        {
            UnsubscribeFromDocumentEvents(CurrentSectionDocument);

            var setReport = _viewerViewModel.SetReport;

            // The report model created for the Rdlx format is cast to RdlReport; the page document
            // is loaded into it with the preview page cap.
            ReportModelBase report = _context.CreateReport(DocumentFormat.Rdlx);
            ((RdlReport)report).LoadFromReportRuntime(pageDocument, PreviewPages <= 0 ? int.MaxValue : PreviewPages, false);
            
            if (setReport.CanExecute(report))
                setReport.Execute(report);

            RefreshToolbar();
        }

        public void LoadDocument(SectionReport report)
        {
            UnsubscribeFromDocumentEvents(CurrentSectionDocument);

            var setReport = _viewerViewModel.SetReport;
            var args = _context.CreateReport(DocumentFormat.Rpx);
            // PreviewPages takes precedence, then the report's own MaxPages, then no limit. For
            // example, PreviewPages 0 and MaxPages 20 give 20; PreviewPages 5 gives 5 whatever
            // MaxPages is.
            var previewPages = PreviewPages <= 0
                ? report.MaxPages <= 0 ? int.MaxValue : (int)report.MaxPages
                : PreviewPages;
            ((RpxReport)args).LoadFromReport(report, previewPages, false);

            if (setReport.CanExecute(args))
                setReport.Execute(args);

            RefreshToolbar();
        }

        /// <summary>
        /// Loads the report; when isolated, it runs in its own application domain, cut off from the
        /// file system and network, and the credentials handler goes on that isolated copy.
        /// </summary>
        public void LoadDocument(SectionReport report, bool isolated, GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventHandler credentialsLocator)
        {
            // When not isolated, the credentials handler is attached to the caller's report itself
            // and the plain SectionReport overload does the rest.
            if (!isolated)
            {
                report.LocateCredentials += credentialsLocator;
                LoadDocument(report);
                return;
            }
            UnsubscribeFromDocumentEvents(CurrentSectionDocument);
            var setReport = _viewerViewModel.SetReport;
            // The isolated report is built from the application's synchronization context and the
            // viewer model; the handler is attached to this wrapper, not to the caller's report.
            var isolatedReport = new IsolatedRpxReport(_context.Context, _viewerModel);
            isolatedReport.LocateCredentials += credentialsLocator;
            isolatedReport.LoadFromReport(report, PreviewPages <= 0 ? report.MaxPages <= 0 ? int.MaxValue : (int)report.MaxPages : PreviewPages, false);
            if (setReport.CanExecute(isolatedReport))
                setReport.Execute(isolatedReport);
            RefreshToolbar();
        }

        /// <summary>
        /// Loads the code-based report of the given type, with binPath the folder of the binaries it needs.
        /// </summary>
        public void LoadDocument(Type reportType, string binPath)
        {
            UnsubscribeFromDocumentEvents(CurrentSectionDocument);
            var setReport = _viewerViewModel.SetReport;
            // The report type and binPath are handed to CodeBasedReport.Init along with the
            // preview page cap; nothing here checks that the type or folder exists.
            var report = new CodeBasedReport(_context.Context, _viewerModel);
            report.Init(reportType, binPath, PreviewPages <= 0 ? int.MaxValue : PreviewPages);
            if (setReport.CanExecute(report))
                setReport.Execute(report);
            RefreshToolbar();
        }

        public void LoadDocument(SectionDocument document)
        {
            UnsubscribeFromDocumentEvents(CurrentSectionDocument);

            var setReport = _viewerViewModel.SetReport;
            var args = (RdfDocumentReport)_context.CreateReport(DocumentFormat.Rdf);
            var previewPages = PreviewPages <= 0 ? int.MaxValue : PreviewPages;
            // Wraps an existing document instance instead of running a report; the page cap limits
            // how many of its pages are loaded.
            args.LoadFromInstance(document, previewPages);

            if (setReport.CanExecute(args))
                setReport.Execute(args);
            
            // Subscribed after SetReport so that page, state and search events keep the viewer
            // updated while the document is still generating.
            SubscribeToDocumentEventsOnce(document);

            RefreshToolbar();
        }

#region Document

        /// <summary>
        /// Null unless the current report is an RdfDocumentReport; the subscribe and unsubscribe
        /// helpers treat null as nothing to do.
        /// </summary>
        private SectionDocument CurrentSectionDocument => (_viewerModel.Report as RdfDocumentReport)?.Document;

        private void RefreshToolbar()
        {
            _refreshToolbar();
        }

        /// <summary>
        /// Removes each handler before adding it, so repeated calls, such as the reload when
        /// generation finishes, never attach the same handler twice.
        /// </summary>
        private void SubscribeToDocumentEventsOnce(SectionDocument document)
        {
            if (document is null)
                return;

            document.StateChanged -= OnSectionDocumentStateChanged;
            document.SearchResultChanged -= OnSearchResultChanged;
            document.Pages.Changed -= OnPagesChanged;

            document.StateChanged += OnSectionDocumentStateChanged;
            document.SearchResultChanged += OnSearchResultChanged;
            document.Pages.Changed += OnPagesChanged;
        }

        private void UnsubscribeFromDocumentEvents(SectionDocument document)
        {
            if (document is null)
                return;

            document.StateChanged -= OnSectionDocumentStateChanged;
            document.SearchResultChanged -= OnSearchResultChanged;
            document.Pages.Changed -= OnPagesChanged;
        }

        private void OnSearchResultChanged(object sender, EventArgs eventArgs)
        {
            // Skipped while the constructor's listener is clearing the find selection, which
            // prevents the two handlers from triggering each other.
            if (!_resetViewerSearchResult)
                return;
            _resetDocumentSearchResult = false;
            // Sets the highlighted result back to BeforeBegin. The flag above is false here, so
            // the model listener returns at once.
            _viewerModel.Document.HighlightSearchResult = SearchResult.BeforeBegin;
            InvalidateCachesOnSearch();
            _resetDocumentSearchResult = true;
        }

        /// <summary>
        /// Raised as pages are added. Each call updates the page count and the running maximum page
        /// size from where the _index cursor left off, so earlier pages are not measured again.
        /// </summary>
        private void OnPagesChanged(object sender, EventArgs eventArgs)
        {
            var document = CurrentSectionDocument;
            if (document == null) return;
            // Send blocks the raising thread until the update has run on the context thread, so
            // the count and size are published in the order the events arrive.
            Send(_context.Context, () =>
            {
                var pageCount = document.Pages.Count;
                _viewerModel.Document.PageCount = pageCount;
                _maxPageSize = RdfDocumentReportBase.CalcMaxPageSize(document, pageCount, _maxPageSize, ref _index);
                _viewerModel.Document.MaxPageSize = _maxPageSize;
            });
        }

        /// <summary>
        /// When generation finishes, the maximum page size is recomputed from the first page and
        /// the document is reloaded so the viewer shows its final state. For any other state, the
        /// viewer gets a new SectionDocumentModel with a large total page count while the document
        /// is still growing.
        /// </summary>
        private void OnSectionDocumentStateChanged(object sender, GrapeCity.ActiveReports.Document.Section.StateChangedArgs e)
        {
            if (e.State == GrapeCity.ActiveReports.Document.Section.State.Finished)
            {
                Send(_context.Context, () =>
                {
                    //StateChanged runs on background thread.
                    //LoadDocument modifies Viewer and has to run on the main thread (by setting a property).
                    var document = (SectionDocument)sender;
                    // Resetting the cursor makes CalcMaxPageSize measure every page of the
                    // finished document, not only the pages added since the last event.
                    _index = 0;
                    _maxPageSize = RdfDocumentReportBase.CalcMaxPageSize(document, document.Pages.Count, _maxPageSize, ref _index);
                    _viewerModel.Document.MaxPageSize = _maxPageSize;
                    // LoadDocument detaches and re-subscribes the handlers, so this reload does
                    // not leave duplicate subscriptions.
                    LoadDocument(sender as SectionDocument);
                });
            }
            else
            {
                Send(_context.Context, () =>
                {
                    _viewerModel.Document = new SectionDocumentModel(sender as SectionDocument)
                    {
                        TotalPageCount = 1000000
                    };
                });
            }
        }

        /// <summary>
        /// SynchronizationContext.Send runs the action on the context's thread and returns only
        /// after it has finished.
        /// </summary>
        private static void Send(SynchronizationContext context, Action action)
        {
            context.Send(_ =>
            {
                action.Invoke();
            }, null);
        }

#endregion

        /// <summary>
        /// Called whenever the model's Report changes, so page-size scanning for a new report
        /// starts from page 0 with an empty size.
        /// </summary>
        private void ResetExternalRunVariables()
        {
            _index = 0;
            _maxPageSize = Size.Empty;
        }

        /// <summary>
        /// Returns without doing anything unless a section document exists and is not being
        /// generated. Otherwise it clears the single-page and multi-page caches of both panes, so
        /// pages cached before the search change are not reused.
        /// </summary>
        private void InvalidateCachesOnSearch()
        {
            if (!(_viewerModel.Document is SectionDocumentModel) || Document == null || Document.InProgress)
                return;
            _viewerViewModel.PrimaryReportPane.SinglePageViewModel.InvalidateCache();
            _viewerViewModel.PrimaryReportPane.MultiPageViewModel.InvalidateCache();
            _viewerViewModel.SecondaryReportPane.SinglePageViewModel.InvalidateCache();
            _viewerViewModel.SecondaryReportPane.MultiPageViewModel.InvalidateCache();
        }

        public ViewType ViewType
        {
            get { return _viewerModel.CurrentPane.ViewType; }
            set
            {
                // Passes the current row and column counts, so changing the view type keeps the
                // multi-page grid layout.
                _viewerViewModel.Toolbar.SetViewType.Execute(new ViewTypeParameters(value, MultiplePageRows, MultiplePageCols));
            }
        }
        
        public int MultiplePageRows
        {
            get { return _viewerModel.CurrentPane.RowsCount; }
            set { _viewerModel.CurrentPane.RowsCount = value; }
        }
        
        public int MultiplePageCols
        {
            get { return _viewerModel.CurrentPane.ColumnsCount; }
            set { _viewerModel.CurrentPane.ColumnsCount = value; }
        }

        /// <summary>
        /// Reports which pane is selected; setting it activates the primary or secondary pane. Any
        /// other value throws.
        /// </summary>
        public TargetViews TargetView
        {
            get { return _viewerModel.IsPrimaryPaneSelected ? TargetViews.Primary : TargetViews.Secondary; }
            set
            {
                switch (value)
                {
                    case TargetViews.Primary:
                        _viewerModel.PrimaryPane.IsActive = true;
                        break;
                    case TargetViews.Secondary:
                        _viewerModel.SecondaryPane.IsActive = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value));
                }
            }
        }

        /// <summary>
        /// Gets/sets zoom for the control
        /// </summary>
        /// <remarks>
        /// Value of -1 is same as FitWidth mode
        /// Value of -2 is same as FitPage mode
        /// All other positive values represent the zoom factor.
        /// </remarks>
        public float Zoom
        {
            get
            {
                // FitGrid reports its numeric zoom value like Free does; any mode not listed
                // throws.
                switch (_viewerModel.CurrentPane.ZoomMode)
                {
                    case ZoomMode.FitWidth:
                        return -1;
                    case ZoomMode.FitPage:
                        return -2;
                    case ZoomMode.Free:
                    case ZoomMode.FitGrid:
                        return (float)_viewerModel.CurrentPane.ZoomValue;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            set
            {
                var pane = _viewerModel.CurrentPane;
                // Zoom cannot be set while the current pane uses paged scrolling.
                if (pane.IsPagedScrolling)
                    throw new InvalidOperationException();

                // -1 and -2 go through the toolbar commands, as a user's choice would; any value
                // above 0 switches the pane to Free and stores it directly, for example 1.5; zero
                // and other negative values throw.
                if (value == -1)
                {
                    _viewerViewModel.Toolbar.SetZoomMode.Execute(ZoomMode.FitWidth);
                }
                else if (value == -2)
                {
                    _viewerViewModel.Toolbar.SetZoomMode.Execute(ZoomMode.FitPage);
                }
                else if (value > 0)
                {
                    pane.ZoomMode = ZoomMode.Free;
                    pane.ZoomValue = value;
                }
                else throw new ArgumentOutOfRangeException(nameof(value));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the report should be presented in the Galley Mode (no margins and no gap between pages).
        /// </summary>
        public bool IsInGalleyMode
        {
            get { return _viewerModel.Report.GalleyMode; }
            set
            {
                // The command is executed with no argument, so it runs only when the requested
                // value differs from the current one, and only if it can execute.
                if (IsInGalleyMode == value)
                    return;

                if (this._viewerViewModel.Toolbar.SetGalleyMode.CanExecute(null))
                    this._viewerViewModel.Toolbar.SetGalleyMode.Execute(null);
            }
        }

        /// <summary>
        /// Gets or sets a mode for viewer to work with document: zoom in, zoom out, pan mode etc.
        /// </summary>
        public MouseMode MouseMode
        {
            get { return _viewerModel.CurrentPane.MouseMode; }
            set { _viewerModel.CurrentPane.MouseMode = value; }
        }

        /// <summary>
        /// Specifies the report pane that is targeted: the primary or the secondary one.
        /// </summary>
        public enum TargetViews
        {
            /// <summary>
            /// Primary is 0 and Secondary is 1, so a cast integer outside these two is rejected by
            /// the TargetView setter.
            /// </summary>
            Primary = 0,
            Secondary
        }

        /// <summary>
        /// Lets a section document use a configuration font factory through the font resolver, font
        /// scope and global fonts interfaces.
        /// </summary>
        private sealed class FontResolverBridge : IFontResolver, GrapeCity.ActiveReports.Drawing.Core.IFontScope, GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider
        {
            private readonly GrapeCity.ActiveReports.Drawing.Core.IFontsFactory _fontsFactory;

            public FontResolverBridge(GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fontsFactory)
            {
                _fontsFactory = fontsFactory;
            }

            GrapeCity.Documents.Text.FontCollection IFontResolver.GetFonts(string familyName, bool isBold, bool isItalic)
            {
                // Requests fonts with a fixed size and no decoration; only the family name, bold
                // and italic come from the caller.
                return _fontsFactory.GetFonts(new GrapeCity.ActiveReports.Drawing.FontInfo(
                    familyName,
                    10,
                    isItalic ? GrapeCity.ActiveReports.Drawing.FontStyle.Italic : GrapeCity.ActiveReports.Drawing.FontStyle.Normal,
                    isBold ? GrapeCity.ActiveReports.Drawing.FontWeight.Bold : GrapeCity.ActiveReports.Drawing.FontWeight.Normal,
                    GrapeCity.ActiveReports.Drawing.FontDecoration.None));
            }

            /// <summary>
            /// If the factory does not supply a font scope, fallback is SystemDefined and EUDC
            /// stays enabled.
            /// </summary>
            GrapeCity.Documents.Text.FontFallbackScope GrapeCity.ActiveReports.Drawing.Core.IFontScope.FontFallbackScope =>
                (_fontsFactory as GrapeCity.ActiveReports.Drawing.Core.IFontScope)?.FontFallbackScope ?? GrapeCity.Documents.Text.FontFallbackScope.SystemDefined;

            bool GrapeCity.ActiveReports.Drawing.Core.IFontScope.WithEudc =>
                (_fontsFactory as GrapeCity.ActiveReports.Drawing.Core.IFontScope)?.WithEudc ?? true;

            /// <summary>
            /// Returns null when the factory does not supply global fonts.
            /// </summary>
            GrapeCity.Documents.Text.FontCollection GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider.GetFonts()
            {
                return (_fontsFactory as GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider)?.GetFonts();
            }
        }    }
}
