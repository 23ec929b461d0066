using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Linq;
using System.ComponentModel;
using GrapeCity.Viewer.Common.Model.Annotations;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace GrapeCity.Viewer.Common.Model
{
    /// <summary>
    /// Output from report execution step
    /// </summary>
    public sealed class RunOptions
    {
        /// <summary>
        /// Force refresh of report data during export/print
        /// </summary>
        public bool ForceDataRefresh { get; set; }

        /// <summary>
        /// Called when loading of the document starts.
        /// </summary>
        public System.Action<DocumentModel, System.Collections.Specialized.NameValueCollection> LoadStartedCallback { get; set; }

        /// <summary>
        /// event of load complete
        /// </summary>
        public System.Action LoadCompleteCallback { get; set; }


        /// <summary>
        /// Raised when a page is ready.
        /// </summary>
        public event CancelEventHandler PageReady;

        /// <summary>
        /// Pass to the listener
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnPageReady(object sender, CancelEventArgs e)
        {
            PageReady?.Invoke(sender, e);
        }

        /// <summary>
        /// The default options
        /// </summary>
        /// <returns></returns>
        public static RunOptions CreateDefault()
        {
            return new RunOptions()
            {
                ForceDataRefresh = true
            };
        }
    }



    /// <summary>
    /// Holds properties of view state.
    /// </summary>
    public sealed class ReportPaneModel : ActiveModel
    {
        /// <summary>
        /// Mimimum zoom factor
        /// </summary>
        public const double MinZoomValue = 0.1;
        /// <summary>
        /// Maximum zoom factor
        /// </summary>
        public const double MaxZoomValue = 8.00;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportPaneModel"/> class.
        /// </summary>
        /// <param name="viewerModel">The viewer model.</param>
        public ReportPaneModel(ViewerModel viewerModel)
        {
            if (viewerModel == null)
                throw new ArgumentNullException(nameof(viewerModel));

            _viewerModel = viewerModel;

            // History changes are surfaced as a PropertyChanged for History so bindings refresh.
            _history.ChangeHandler = () =>
                RaisePropertyChanged(() => History);

            // Keeps the page index within the document: selects page 0 once pages appear, and
            // clears it when the page count shrinks below it.
            var fixPageIndex = new Action(() =>
            {
                var pageCount = _viewerModel.Document.PageCount;
                // Returns early so the index just set is not checked again against the count.
                if (pageCount > 0 && CurrentPageIndex == null)
                {
                    CurrentPageIndex = 0;
                    return;
                }

                if (CurrentPageIndex != null && CurrentPageIndex >= pageCount)
                    CurrentPageIndex = null;
            });

            // Outside a design tool the pane follows document and page-count changes; inside one
            // it is only fixed once below.
            if (DesignToolState.NotInDesignTool)
            {
                SubscribeToModelChanges(fixPageIndex);
            }
            fixPageIndex();
        }

        private void SubscribeToModelChanges(Action setCurrentPageIndex)
        {
            _viewerModel.Listen(m => m.Document, () =>
            {
                // A new document clears history and page before the page-count listener can pick a
                // page.
                _history.Clear();
                CurrentPageIndex = null;
            });
            _viewerModel.Listen(m => m.Document, d => d.PageCount, setCurrentPageIndex);
            _viewerModel.Listen(m => m.IsPrimaryPaneSelected, () =>
            {
                RaisePropertyChanged(() => IsActive);
            });
        }


        private readonly ViewerModel _viewerModel;

        private Int32? _currentPageIndex;

        /// <summary>
        /// Gets or sets the history.
        /// </summary>
        /// <value>
        /// The history.
        /// </value>
        public HistoryService History => _history;

        private readonly HistoryService _history = new HistoryService();

        /// <summary>
        /// Gets or sets the index of the current page (zero-based).
        /// It is constrained by number of pages.
        /// </summary>
        public Int32? CurrentPageIndex
        {
            get
            {
                return _currentPageIndex;
            }
            set
            {
                // Setting a page while the page count is unknown throws, but an out-of-range page
                // with a known count becomes null instead. E.g. 5 with 3 pages gives null.
                if (value != null && _viewerModel.Document.PageCount == null)
                    throw new ArgumentOutOfRangeException("Invalid page index: " + value);

                if (value != null &&
                    (value < 0 || value >= _viewerModel.Document.PageCount.Value))
                    value = null;

                if (value != null)
                {
                    // Save to history
                    if (History.IsEmpty || History.Current != (Int32)value)
                        History.Add((Int32)value);
                }

                SetProperty(() => CurrentPageIndex, ref _currentPageIndex, value);
            }
        }

        private ZoomMode _zoomMode;

        /// <summary>
        /// Zoom mode.
        /// </summary>
        public ZoomMode ZoomMode
        {
            get { return _zoomMode; }
            set
            {
                if (!Enum.IsDefined(typeof(ZoomMode), value))
                    throw new ArgumentOutOfRangeException(nameof(value));
                SetProperty(() => ZoomMode, ref _zoomMode, value);
            }
        }



        private ViewType _viewType;

        /// <summary>
        /// View type
        /// </summary>
        public ViewType ViewType
        {
            get { return _viewType; }
            set
            {
                if (!Enum.IsDefined(typeof(ViewType), value))
                    throw new ArgumentOutOfRangeException(nameof(value));
                // Paged scrolling depends on both view type and scrolling mode, so it is updated
                // before the view type changes.
                UpdatePagedScrolling(value, ScrollingMode);
                SetProperty(() => ViewType, ref _viewType, value,
                    _ => RaisePropertyChanged(() => ZoomValue));
            }
        }
        private readonly IDictionary<ViewType, double> _zooms = new Dictionary<ViewType, double>
        {
            {ViewType.SinglePage, 1.0},
            {ViewType.Continuous, 1.0},
            {ViewType.MultiPage, 1.0}
        };

        /// <summary>
        /// Zoom factor
        /// </summary>
        public double ZoomValue
        {
            // Each view type keeps its own zoom, starting at 1.0; a ViewType value missing from
            // _zooms would throw here.
            get => _zooms[ViewType];
            set
            {
                // Out-of-range values are clamped rather than rejected. E.g. 12 becomes 8.0 and
                // 0.05 becomes 0.1.
                if (value < MinZoomValue)
                    value = MinZoomValue;
                if (value > MaxZoomValue)
                    value = MaxZoomValue;

                if (_zooms[ViewType] != value)
                {
                    _zooms[ViewType] = value;
                    RaisePropertyChanged(() => ZoomValue);
                }
            }
        }


        private ScrollingMode _scrollingMode;
        /// <summary>
        /// Scrolling mode
        /// </summary>
        public ScrollingMode ScrollingMode
        {
            get => _scrollingMode;
            set
            {
                // Returns early so the notification and recomputation happen only on a real
                // change.
                if (_scrollingMode == value)
                    return;
                _scrollingMode = value;
                UpdatePagedScrolling(ViewType, value);
                RaisePropertyChanged(() => ScrollingMode);
            }
        }

        private bool _isPagedScrolling;
        /// <summary>
        /// Is scrolling in paged mode
        /// </summary>
        public bool IsPagedScrolling
        {
            get => _isPagedScrolling;
            private set
            {
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                _isPagedScrolling = value;
                RaisePropertyChanged(() => IsPagedScrolling);
            }
        }

        private Rect _scrollArea;

        /// <summary>
        /// Current scroll area
        /// </summary>
        public Rect ScrollArea
        {
            get { return _scrollArea; }
            internal set
            {
                _scrollArea = value;
                RaisePropertyChanged(() => ScrollArea);
            }
        }

        /// <summary>
        /// number of rows in grid for facing view (2 by default)
        /// </summary>
        public int RowsCount
        {
            get => _rowsCount;
            set
            {
                SetProperty(() => RowsCount, ref _rowsCount, value);
            }
        }

        /// <summary>
        /// number of columns in grid for facing view (3 by default)
        /// </summary>
        public int ColumnsCount
        {
            get => _columnsCount;
            set
            {
                SetProperty(() => ColumnsCount, ref _columnsCount, value);
            }
        }

        private int _rowsCount = 2;
        private int _columnsCount = 3;

        /// <summary>
        /// First or second pane is active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // Active means this pane is the one the viewer currently has selected; a pane
                // belonging to neither slot is never active.
                if (_viewerModel.IsPrimaryPaneSelected && ReferenceEquals(_viewerModel.PrimaryPane, this))
                    return true;

                if (!_viewerModel.IsPrimaryPaneSelected && ReferenceEquals(_viewerModel.SecondaryPane, this))
                    return true;

                return false;
            }
            set
            {

                if (ReferenceEquals(_viewerModel.PrimaryPane, this))
                {
                    // Setting false on the primary pane selects the secondary, and the other way
                    // round.
                    _viewerModel.IsPrimaryPaneSelected = value;
                }
                else if (ReferenceEquals(_viewerModel.SecondaryPane, this))
                {
                    _viewerModel.IsPrimaryPaneSelected = !value;
                }
                else
                    throw new NotSupportedException("ReportPaneViewModel.IsActive");

            }
        }

        private MouseMode _mouseMode = MouseMode.Pan;

        /// <summary>
        /// Holds mouse mode's state.
        /// </summary>
        public MouseMode MouseMode
        {
            get => _mouseMode;
            set
            {
                SetProperty(() => MouseMode, ref _mouseMode, value);
                // Any mode other than Pan turns off annotation drawing and drops the annotation
                // selection.
                if (value != MouseMode.Pan)
                {
                    _viewerModel.AnnotationKind = AnnotationKind.None;
                    _viewerModel.Annotations?.ClearSelection();
                }
            }
        }

        private Frame _selectionFrame = Frame.Empty;

        /// <summary>
        /// Frame for text selection.
        /// </summary>
        public Frame SelectionFrame
        {
            get => _selectionFrame;
            set => SetProperty(() => SelectionFrame, ref _selectionFrame, value);
        }

        /// <summary>
        /// Allows access to scorll position.
        /// </summary>
        public Func<Point> ScrollPositionGetter
        {
            private get;
            set;
        }

        /// <summary>
        /// Allows access to scorll position.
        /// </summary>
        public System.Action<Point> ScrollPositionSetter
        {
            private get;
            set;
        }

        /// <summary>
        /// Gets or sets the page offset.
        /// </summary>
        public Point PageOffset
        {
            get
            {
                // Page offset only makes sense in single-page view; elsewhere it reads as empty
                // and writes are ignored.
                if (_viewType != ViewType.SinglePage || ScrollPositionGetter == null)
                {
                    return Point.Empty;
                }

                return ScrollPositionGetter();
            }
            set
            {
                if (_viewType != ViewType.SinglePage || ScrollPositionSetter == null)
                {
                    return;
                }
                ScrollPositionSetter(value);
            }
        }

        private void UpdatePagedScrolling(ViewType viewType, ScrollingMode scrollingMode) =>
            IsPagedScrolling = scrollingMode == ScrollingMode.Paged && viewType != ViewType.SinglePage;
    }



    /// <summary>
    /// Contains search result description.
    /// </summary>
    public class SearchResult : IComparable<SearchResult>
    {
        /// <summary>
        /// Defines a search result item which is past the end - no more results in the document.
        /// It is important that its index ordinal will be greater than any other possible index.
        /// </summary>
        public static readonly SearchResult PastEnd = new SearchResult(int.MaxValue, -1, Common.Model.Range.Empty, Resources.SearchResult_PastEnd, default(Rect));

        /// <summary>
        /// Defines a search result item which is before the first - no more results in the document.
        /// It is important that its index ordinal will be less than any other possible index.
        /// </summary>
        public static readonly SearchResult BeforeBegin = new SearchResult(-1, -1, Common.Model.Range.Empty, Resources.SearchResult_BeforeBegin, default(Rect));

        /// <summary>
        /// Index of page which contains this search result item (zero-based).
        /// </summary>
        public readonly int PageIndex;

        /// <summary>
		/// Text which should be displayed in the UI for this result.
        /// </summary>
		public readonly string DisplayText;

        /// <summary>
        /// Bounds of the item containing searched text (for highlighting when jumping between search results).
        /// </summary>
        public readonly Rect ItemArea;

        /// <summary>
        /// Index of item in the page (zero-based).
        /// </summary>
        public readonly int ItemIndex;

        /// <summary>
        /// Range of item text.
        /// </summary>
        public readonly Range Range;

        /// <summary>
        /// Indicates whether result is pointing to any text or not.
        /// </summary>
        public bool IsValid => ItemIndex >= 0;

        /// <summary>
        /// Textual representation of search result.
        /// </summary>
        public override string ToString() => String.Format("page #{0}, item #{1} ({2})", PageIndex, ItemIndex, Range);

        /// <summary>
        /// Private so only Create and the sentinels build instances; Create rejects negative
        /// indexes, so the -1 values mark only sentinels.
        /// </summary>
        private SearchResult(int pageIndex, int itemIndex, Range range, string displayText, Rect itemArea)
        {
            PageIndex = pageIndex;
            ItemIndex = itemIndex;
            Range = range;
            DisplayText = displayText;
            ItemArea = itemArea;
        }

        /// <summary>
        /// Creates a SearchResult instance based with provided parameters.
        /// </summary>
        /// <param name="pageNumber">Index of the page containing search result.</param>
        /// <param name="itemIndex">Index of search result item in the page.</param>
        /// <param name="range">Range of text in the item.</param>
        /// <param name="displayText">Text which should be displayed in the UI for this result.</param>
        /// <param name="itemArea">Item's bounding rectangle (used for highlighting when jumping between search results).</param>
        /// <returns>New SearchResult instance.</returns>
        public static SearchResult Create(int pageNumber, int itemIndex, Range range, string displayText, Rect itemArea)
        {
            if (pageNumber < 0)
                throw new ArgumentOutOfRangeException(nameof(pageNumber));
            if (itemIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(itemIndex));
            return new SearchResult(pageNumber, itemIndex, range, displayText, itemArea);
        }

        /// <summary>
        /// Creates a SearchResult instance based with provided parameters.
        /// </summary>
        /// <param name="pageNumber">Index of the page containing search result.</param>
        /// <param name="itemIndex">Index of search result item in the page.</param>
        /// <param name="range">Range of text in the item.</param>
        /// <returns>New SearchResult instance.</returns>
        public static SearchResult Create(int pageNumber, int itemIndex, Range range)
        {
            if (pageNumber < 0)
                throw new ArgumentOutOfRangeException(nameof(pageNumber));
            if (itemIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(itemIndex));
            // Results made here have an empty display text and a default area.
            return new SearchResult(pageNumber, itemIndex, range, "", default(Rect));
        }

        /// <summary>
        /// Warning: Equals is overriden to provide comparison by contents - it works only for results from the same document.
        /// </summary>
        public override bool Equals(object o)
        {
            var sr = o as SearchResult;
            // DisplayText and ItemArea do not take part in equality.
            return sr != null &&
                   PageIndex == sr.PageIndex &&
                   ItemIndex == sr.ItemIndex &&
                   Range.Equals(sr.Range);
        }

        /// <summary>
        /// Returns hashcode for value-based comparison (Equals).
        /// </summary>
        public override int GetHashCode() =>
            (PageIndex << 16) ^ (ItemIndex << 8) ^ (Range.Start << 4) ^ Range.Length;

        /// <summary>
        /// Compares two SearchResult instances by value.
        /// </summary>
        public static bool operator ==(SearchResult result1, SearchResult result2) =>
            (object)result1 != null ? result1.Equals(result2) : (object)result2 == null;

        /// <summary>
        /// Compares two SearchResult instances by value.
        /// </summary>
        public static bool operator !=(SearchResult result1, SearchResult result2) =>
            (object)result1 != null ? !result1.Equals(result2) : (object)result2 != null;

        /// <summary>
        /// Compares this instance with the specified SearchResult instance and returns integer value indicating relative order of this and another instance.
        /// </summary>
        /// <returns>Positive number if this instance follows another (greater), negative number if this instance precedes another (less) and zero if both instances are equal.</returns>
        public int CompareTo(SearchResult another)
        {
            // Any result sorts after null.
            if (another == null)
                return 1;
            // Orders by page, then item, then range start; Range.Length is ignored, so results
            // differing only in length compare as 0 while Equals is false. BeforeBegin (page -1)
            // sorts first, PastEnd (page int.MaxValue) last.
            var result = PageIndex.CompareTo(another.PageIndex);
            if (result == 0)
                result = ItemIndex.CompareTo(another.ItemIndex);
            if (result == 0)
                result = Range.Start.CompareTo(another.Range.Start);
            return result;
        }
    }


}
