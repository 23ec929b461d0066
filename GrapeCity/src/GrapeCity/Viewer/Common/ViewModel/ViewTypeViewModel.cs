using System;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Annotations;
using GrapeCity.Viewer.Common.Model.Interactivity;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace  GrapeCity.Viewer.Common.ViewModel
{
    /// <summary>
    /// Base class of each view type view model
    /// </summary>
    /// <seealso cref="GrapeCity.Viewer.Common.Model.ActiveModel" />  
    public abstract class ViewTypeViewModel : ActiveModel
    {
        private readonly ReportPaneModel _reportPaneModel;
        /// <summary>
        /// The viewer model
        /// </summary>
        protected readonly ViewerModel _viewerModel;
        private AnnotationBookViewModel _annotations;
        private bool _areBehaviorsEnabled;
        private HighlightDocumentViewModel _highlight;
        private System.Drawing.Size _currentPaperSize;
        private bool _isUIEnabled;
        private readonly Func<AnnotationLayerViewModel> _getAnnoLayer;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewTypeViewModel"/> class.
        /// </summary>
        /// <param name="viewerModel">The viewer model.</param>
        /// <param name="reportPaneModel">The report pane model.</param>
        /// <exception cref="ArgumentNullException">
        /// viewerModel
        /// or
        /// reportPaneModel
        /// </exception>
        protected ViewTypeViewModel(ViewerModel viewerModel, ReportPaneModel reportPaneModel)
        {
            if (viewerModel == null)
                throw new ArgumentNullException(nameof(viewerModel));
            if (reportPaneModel == null)
                throw new ArgumentNullException(nameof(reportPaneModel));

            _viewerModel = viewerModel;
            _reportPaneModel = reportPaneModel;
            // The starting value comes from the document as it is now. Later page-count changes
            // update it through the subscription.
            _areBehaviorsEnabled = _viewerModel.Document.PageCount > 0;
            // The current page's annotation layer is computed on each read rather than cached. It
            // falls back to the shared empty page when there is no book yet, when the pane has no
            // current page (null maps to -1), or when the index is past the book's page count. For
            // example, with 3 annotated pages and index 3, the result is EmptyPage.
            _getAnnoLayer = () =>
            {
                var idx = reportPaneModel.CurrentPageIndex ?? -1;
                return Annotations == null || idx < 0 || idx >= Annotations.PageCount
                    ? AnnotationLayerViewModel.EmptyPage
                    : Annotations[idx];
            };
            // This replaces the highlight model whenever the document or the pane's active state
            // changes. The old model is disposed before it is replaced, so it stops tracking the
            // previous document.
            Action refreshHighlightModel = () =>
            {
                if (Highlight != null)
                    Highlight.Dispose();
                Highlight = new HighlightDocumentViewModel(
                    reportPaneModel.IsActive ? viewerModel.Document : DocumentModel.NullInstance,
                    _reportPaneModel);
            };

            // A highlight model must exist before the design-tool early return, so Highlight and
            // HighlightPage never dereference null. Inside a design tool it stays bound to the
            // null document, and no subscriptions are made.
            Highlight = new HighlightDocumentViewModel(DocumentModel.NullInstance, _reportPaneModel);
            if (DesignToolState.IsInDesignTool)
                return;
            _isUIEnabled = _viewerModel.Document.PageCount > 0;
            // Subscribing comes before the first refresh. The returned subscription collection is
            // not kept, so these listeners stay attached for as long as the models reference them.
            SubscribeToModelChange(refreshHighlightModel);
            // This rebinds the highlight to the real document if this pane is already active.
            // Otherwise it rebinds to the null document. The result is that only the active pane
            // shows search highlights.
            refreshHighlightModel();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is UI visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is UI visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsUIEnabled
        {
            get { return _isUIEnabled; }
            private set { SetProperty(() => IsUIEnabled, ref _isUIEnabled, value); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is in pan mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is in pan mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsPanMode
        {
            get { return MouseMode == MouseMode.Pan; }
            set
            {
                // Assigning false does nothing. A mode is left only by selecting another mode. The
                // write goes to the viewer's current pane, which may not be this pane.
                if (value)
                {
                    _viewerModel.CurrentPane.MouseMode = MouseMode.Pan;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in copy select mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is copy select mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsCopySelectMode
        {
            get { return MouseMode == MouseMode.CopySelect; }
            set
            {
                if (value)
                {
                    _viewerModel.CurrentPane.MouseMode = MouseMode.CopySelect;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in snapshot mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is snapshot mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsSnapshotMode
        {
            get { return MouseMode == MouseMode.Snapshot; }
            set
            {
                if (value)
                {
                    _viewerModel.CurrentPane.MouseMode = MouseMode.Snapshot;
                }
            }
        }

        /// <summary>
        /// Gets the action handler.
        /// </summary>
        /// <value>
        /// The action handler.
        /// </value>
        public IActionHandler ActionHandler => _viewerModel.ActionHandler;

        /// <summary>
        /// Gets the color of the paper.
        /// </summary>
        /// <remarks>
        /// The paper means the part of the page in front of the margin and behind the gray area.
        /// </remarks>
        /// <value>
        /// The color of the paper.
        /// </value>
        public System.Drawing.Color PaperColor
        {
            get { return _viewerModel.PaperColor.ToSystem(); }
        }


        /// <summary>
        /// The annotation layer of the current page.
        /// </summary>
        /// <value>
        /// The annotation layer.
        /// </value>
        public AnnotationLayerViewModel AnnotationLayer
        {
            get { return _getAnnoLayer(); }
        }

        /// <summary>
        /// Gets the color of the gray area.
        /// </summary>
        /// <remarks>
        /// The gray area means the area outside the paper i.e. padding of the page body.
        /// </remarks>
        /// <value>
        /// The color of the gray area.
        /// </value>
        public System.Drawing.Color GrayedAreaColor
        {
            get { return _viewerModel.GrayedAreaColor.ToSystem(); }
        }

        /// <summary>
        /// Gets the margin of each page.
        /// </summary>
        /// <value>
        /// The margin.
        /// </value>
        public Margin Margin
        {
            get { return _viewerModel.Margin; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dashboard.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is dashboard; otherwise, <c>false</c>.
        /// </value>
        public bool IsDashboard
        {
            get { return _viewerModel.IsDashboard; }
        }

        /// <summary>
        /// Gets or sets the type of the view.
        /// </summary>
        /// <value>
        /// The type of the view.
        /// </value>
        public ViewType ViewType
        {
            get { return _reportPaneModel.ViewType; }
            set { _reportPaneModel.ViewType = value; }
        }

        /// <summary>
        /// Gets or sets the zoom.
        /// </summary>
        /// <value>
        /// The zoom.
        /// </value>
        public double Zoom
        {
            get { return _reportPaneModel.ZoomValue; }
            set { _reportPaneModel.ZoomValue = value; }
        }

        /// <summary>
        /// Gets or sets the index of the current page.
        /// </summary>
        /// <value>
        /// The index of the current page.
        /// </value>
        public int CurrentPageIndex
        {
            get { return _reportPaneModel.CurrentPageIndex ?? -1; }
            // A value of -1 is the "no page" marker that the getter returns for a null pane index.
            // Writing it back is ignored, so a round-trip never clears the pane's page. Other
            // negative values are passed through as they are.
            set { if (value != -1) _reportPaneModel.CurrentPageIndex = value; }
        }

        /// <summary>
        /// Gets or sets the zoom mode.
        /// </summary>
        /// <value>
        /// The zoom mode.
        /// </value>
        public ZoomMode ZoomMode
        {
            get { return _reportPaneModel.ZoomMode; }
            set { _reportPaneModel.ZoomMode = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is paged scrolling.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is paged scrolling; otherwise, <c>false</c>.
        /// </value>
        public bool IsPagedScrolling
        {
            get { return _reportPaneModel.IsPagedScrolling; }
        }

        /// <inheritdoc cref="ReportPaneModel.IsActive" />
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive
        {
            get { return _reportPaneModel.IsActive; }
            set { _reportPaneModel.IsActive = value; }
        }

        /// <summary>
        /// Gets or sets the mouse mode.
        /// </summary>
        /// <value>
        /// The mouse mode.
        /// </value>
        public MouseMode MouseMode
        {
            get { return _reportPaneModel.MouseMode; }
            set { _reportPaneModel.MouseMode = value; }
        }

        /// <summary>
        /// Gets or sets the scrolling mode.
        /// </summary>
        /// <value>
        /// The scrolling mode.
        /// </value>
        public ScrollingMode ScrollingMode
        {
            get { return _reportPaneModel.ScrollingMode; }
            set { _reportPaneModel.ScrollingMode = value; }
        }

        /// <summary>
        /// Gets the highlight model.
        /// </summary>
        /// <value>
        /// The highlight model.
        /// </value>
        public HighlightDocumentViewModel Highlight
        {
            get { return _highlight; }
            private set
            {
                SetProperty(() => Highlight, ref _highlight, value);
                // HighlightPage is derived from Highlight, so it must be re-announced whenever
                // Highlight is replaced.
                RaisePropertyChanged(() => HighlightPage);
            }
        }

        /// <summary>
        /// Gets the highlight model of the current page.
        /// </summary>
        /// <value>
        /// The highlight page.
        /// </value>
        public HighlightPage HighlightPage
        {
            get
            {
                var highlightPage = HighlightPage.Empty;
                // With no current page (-1), the empty highlight page is returned instead of
                // indexing the highlight model.
                if (CurrentPageIndex >= 0)
                {
                    highlightPage = Highlight[CurrentPageIndex];
                }
                return highlightPage;
            }
            set
            {
                // The assigned value is ignored. Setting this property only re-raises the change
                // notice, so the UI re-reads the page for the current index.
                RaisePropertyChanged(() => HighlightPage);
            }
        }

        /// <summary>
        /// Gets the type of annotations to be added.
        /// </summary>
        /// <value>
        /// The type of annotations to be added.
        /// </value>
        public AnnotationKind AnnotationKind
        {
            get { return _viewerModel.AnnotationKind; }
        }

        /// <summary>
        /// Gets the annotation model.
        /// </summary>
        /// <value>
        /// The annotation model.
        /// </value>
        public AnnotationBookViewModel Annotations
        {
            get { return _annotations; }
            private set { SetProperty(() => Annotations, ref _annotations, value); }
        }

        /// <summary>
        /// Gets the document model.
        /// </summary>
        /// <value>
        /// The document model.
        /// </value>
        public DocumentModel Document
        {
            get { return _viewerModel.Document; }
        }

        /// <summary>
        /// Gets a value indicating whether [behaviors enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [behaviors enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool AreBehaviorsEnabled
        {
            get { return _areBehaviorsEnabled; }
            set { SetProperty(() => AreBehaviorsEnabled, ref _areBehaviorsEnabled, value); }
        }

        /// <summary>
        /// Gets the color of the search result text highlight fore.
        /// </summary>
        /// <value>
        /// The color of the search result text highlight fore.
        /// </value>
        public System.Drawing.Color SearchResultForeColor
        {
            get { return _viewerModel.SearchResultForeColor.ToSystem(); }
        }

        /// <summary>
        /// Gets the color of the search result text highlight back.
        /// </summary>
        /// <value>
        /// The color of the search result text highlight back.
        /// </value>
        public System.Drawing.Color SearchResultBackColor
        {
            get { return _viewerModel.SearchResultBackColor.ToSystem(); }
        }

        /// <summary>
        /// Gets the color of the pages back.
        /// </summary>
        /// <value>
        /// The color of the pages back.
        /// </value>
        public System.Drawing.Color PagesBackColor
        {
            get { return _viewerModel.PagesBackColor.ToSystem(); }
        }

        /// <summary>
        /// Gets a value indicating whether [scrollbar enabled] in viewer.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [scrollbar enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool ScrollbarEnabled
        {
            get { return _viewerModel.ScrollbarEnabled; }
        }

        /// <summary>
        /// Gets the size of the paper.
        /// </summary>
        /// <remarks>
        /// Paper means the white area in each page.
        /// </remarks>
        /// <value>
        /// The size of the paper.
        /// </value>
        public GrapeCity.Viewer.Common.Size PaperSize
        {
            get { return _viewerModel.Document.PaperSize; }
        }

        private IDisposable SubscribeToModelChange(Action refreshHighlightModel)
        {
            var subscription = new DisposablesCollection();

            // IsUIEnabled starts from the document's page count at construction. Later page-count
            // changes update it through this subscription.
            subscription.Add(_viewerModel.Listen(m => m.Document, d => d.PageCount,
                () => { IsUIEnabled = _viewerModel.Document.PageCount > 0; }));
            subscription.Add(_viewerModel.Listen(m => m.Margin, () => { RaisePropertyChanged(() => Margin); }));
            subscription.Add(_viewerModel.Listen(m => m.PaperColor, () => { RaisePropertyChanged(() => PaperColor); }));
            subscription.Add(_viewerModel.Listen(m => m.GrayedAreaColor,
                () => { RaisePropertyChanged(() => GrayedAreaColor); }));
            // Search colors are applied by the highlight rendering, so a change re-announces
            // Highlight rather than a color property.
            subscription.Add(_viewerModel.Listen(m => m.SearchResultForeColor,
                () => RaisePropertyChanged(() => Highlight)));
            subscription.Add(_viewerModel.Listen(m => m.SearchResultBackColor,
                () => RaisePropertyChanged(() => Highlight)));
            subscription.Add(_viewerModel.Listen(m => m.PagesBackColor,
                () => RaisePropertyChanged(() => PagesBackColor)));
            subscription.Add(_viewerModel.Listen(m => m.Document, d => d.PageCount,
                () => { AreBehaviorsEnabled = _viewerModel.Document.PageCount > 0; }));
            // Swapping the document also changes the paper size and invalidates the highlight
            // model, which was bound to the old document.
            subscription.Add(_viewerModel.Listen(m => m.Document, () =>
            {
                RaisePropertyChanged(() => Document);
                RaisePropertyChanged(() => PaperSize);
                refreshHighlightModel();
            }));
            subscription.Add(_viewerModel.Listen(m => m.Annotations, () =>
            {
                // The previous annotation view model is disposed before it is replaced. A null
                // book from the viewer is mapped to the null instance, so Annotations is never
                // reset to null here. Until this notice first fires, Annotations is null and
                // AnnotationLayer yields EmptyPage.
                if (Annotations != null)
                    Annotations.Dispose();
                Annotations = new AnnotationBookViewModel(_viewerModel.Annotations ?? AnnotationBook.NullInstance,
                    _reportPaneModel);
            }));
            subscription.Add(_viewerModel.Listen(m => m.ScrollbarEnabled,
                () => RaisePropertyChanged(() => ScrollbarEnabled)));
            subscription.Add(_viewerModel.Listen(m => m.ShowWaitMessage,
                () => RaisePropertyChanged(() => ShowWaitMessage)));
            subscription.Add(_reportPaneModel.Listen(m => m.ZoomMode,
                () => { RaisePropertyChanged(() => ZoomMode); }));
            // The HighlightPage and AnnotationLayer values depend on the page index but are not
            // raised here. Consumers must re-read them on this notice.
            subscription.Add(_reportPaneModel.Listen(m => m.CurrentPageIndex,
                () => { RaisePropertyChanged(() => CurrentPageIndex); }));
            // Switching view type clears the document's selection, which belongs to the previous
            // layout.
            subscription.Add(_reportPaneModel.Listen(m => m.ViewType, () =>
            {
                RaisePropertyChanged(() => ViewType);
                _viewerModel.Document.ClearSelection();
            }));
            subscription.Add(_reportPaneModel.Listen(m => m.ZoomValue, () =>
            {
                RaisePropertyChanged(() => Zoom);
            }));
            // The highlight model must be rebuilt here because it depends on IsActive. Once the
            // pane becomes inactive it binds to the null document.
            subscription.Add(_reportPaneModel.Listen(m => m.IsActive, () =>
            {
                refreshHighlightModel();
                RaisePropertyChanged(() => IsActive);
            }));
            // The three mode flags are derived from MouseMode, so each of them has to be
            // re-announced alongside it.
            subscription.Add(_reportPaneModel.Listen(m => m.MouseMode, () =>
            {
                RaisePropertyChanged(() => MouseMode);
                RaisePropertyChanged(() => IsPanMode);
                RaisePropertyChanged(() => IsCopySelectMode);
                RaisePropertyChanged(() => IsSnapshotMode);
            }));

            return subscription;
        }

        /// <summary>
        /// Picks the models.
        /// </summary>
        /// <param name="picker">The picker.</param>
        public void PickModels(Action<ViewerModel, ReportPaneModel> picker)
        {
            picker(_viewerModel, _reportPaneModel);
        }

        /// <summary>
        /// Gets a value indicating whether [show wait message].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show wait message]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowWaitMessage
        {
            get { return _viewerModel.ShowWaitMessage; }
        }

        /// <summary>
        /// Creates the document renderer for annotations added to a document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns></returns>
        public IDocumentRenderer CreateAnnotationsRenderer(DocumentModel document)
        {
            // A document without an annotations renderer gets the shared no-op renderer, so
            // callers never receive null.
            return document.CreateAnnotationsRenderer() ?? NullRenderer.Instance;
        }

        /// <summary>
        /// Handles the error.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public void HandleError(Exception ex)
        {
            _viewerModel.HandleError(ex);
        }

        /// <summary>
        /// Gets a value indicating whether this instance has error.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has error; otherwise, <c>false</c>.
        /// </value>
        public bool HasError
        {
            // Errors are counted only when the viewer's list exists; a null list means no error.
            get { return _viewerModel.Errors != null && _viewerModel.Errors.Count > 0; }
        }
    }
}
