using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	// The viewer's own conversions (Viewer.Common.Internal's GraphicsConversionExtensions repeats them in this one assembly).
	using static GrapeCity.ActiveReports.Viewer.Win.Internal.GdiConversionExtensions;
    public partial class Viewer
    {
        /// <summary>
        /// Occurs when the report is refreshed.
        /// </summary>
        public event EventHandler RefreshReport;

        /// <summary>
        /// Occurs when an error is reported.
        /// </summary>
        public event EventHandler<ErrorInfo> ErrorOccured;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use RefreshReport instead")]
        public event Action RefreshReportEvent;

        /// <summary>
        /// Occurs when an action is hit in the report.
        /// </summary>
        public event EventHandler<ActionEventArgs> Action;

        /// <summary>
        /// Raises the <see cref="Action"/> event.
        /// </summary>
        protected virtual void OnAction(object sender, ActionEventArgs e)
        {
            Action?.Invoke(sender, e);
        }

        public event FindEventHandler Find;

        public event HyperLinkEventHandler HyperLink;

        public event ZoomChangedEventHandler ZoomChanged;

        public event GrapeCity.ActiveReports.Core.Document.LoadCompletedEventHandler LoadCompleted;

        public event TreeViewEventHandler TableOfContentsAfterSelect
        {
            add { _sidebarView.TocAfterSelect += value; }
            remove { _sidebarView.TocAfterSelect -= value; }
        }

        public event EventHandler TableOfContentsClick
        {
            add { _sidebarView.TocClick += value; }
            remove { _sidebarView.TocClick -= value; }
        }

        /// <summary>
        /// Wrap toolbar methods
        /// </summary>
        [Browsable(false)]
        public class ViewerToolbar
        {
            internal ViewerToolbar(System.Windows.Forms.ToolStrip toolStrip)
            {
                ToolStrip = toolStrip;
            }

            /// <summary>
            /// Get the tool strip object of main bar.
            /// </summary>
            [Obsolete("Use ToolStrip property instead")]
            public System.Windows.Forms.ToolStrip MainBar
            {
                get { return this.ToolStrip; }
            }

            /// <summary>
            /// Gets the tool strip object.
            /// </summary>
            public System.Windows.Forms.ToolStrip ToolStrip { get; }

            /// <summary>
            /// Get the tool strip object of navigation bar.
            /// </summary>
            [Obsolete("NavigationBar is deprecated", true)]
            public System.Windows.Forms.ToolStrip NavigationBar
            {
                get { return null; }
            }

            /// <summary>
            /// Get the tool strip of mouse mode bar.
            /// </summary>
            [Obsolete("MouseModeBar is deprecated, use MouseModeButtonsVisible instead", true)]
            public System.Windows.Forms.ToolStrip MouseModeBar
            {
                get { return null; }
            }

            /// <summary>
            /// Gets or sets the font of the toolstrip.
            /// </summary>
            [Browsable(false)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public System.Drawing.Font Font
            {
                get { return ToolStrip.Font; }
                set { ToolStrip.Font = value; }
            }

            public override string ToString()
            {
                return nameof(ViewerToolbar);
            }
        }

        /// <summary>
        /// Hit action event arguments
        /// </summary>
        public class ActionEventArgs : CancelEventArgs
        {
            private readonly int _pageNumber;
            private readonly IAction _action;

            /// <summary>
            /// Constructs a new ActionEventArgs.
            /// </summary>
            public ActionEventArgs()
            { }

            /// <summary>
            /// Constructs a new ActionEventArgs.
            /// </summary>
            /// <param name="action">Action that occurs in the report</param>
            public ActionEventArgs(IAction action)
            {
                this._action = action;
                this._pageNumber = -1;
            }

            /// <summary>
            /// Constructs a new ActionEventArgs.
            /// </summary>
            /// <param name="action"></param>
            /// <param name="pageNumber"></param>
            public ActionEventArgs(IAction action, int pageNumber)
            {
                this._action = action;
                this._pageNumber = pageNumber;
            }

            /// <summary>
            /// The pageNumber where Action occurs.
            /// </summary>
            public int PageNumber
            {
                get { return this._pageNumber; }
            }

            /// <summary>
            /// Action that occurs in report.
            /// </summary>
            public IAction Action
            {
                get { return this._action; }
            }
        }

        [Obsolete("Use Sidebar.SelectedIndexChanged")]
        public event EventHandler TableOfContentsSelectedIndexChanged;

        /// <summary>
        /// Viewer Toolstrip to be displayed in TouchMode
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ViewerToolbar TouchModeToolbar { get; private set; }

        [DefaultValue(TouchModeButtonVisibility.Auto)]
        [LocalizedDescription("Desc_Viewer_TouchModeButtonVisibility")]
        public TouchModeButtonVisibility TouchModeButtonVisibility
        {
            get { return _viewerViewModel.TouchModeButtonVisibility; }
            set { _viewerViewModel.TouchModeButtonVisibility = value; }
        }

        [DefaultValue(TouchMode.Auto)]
        [LocalizedDescription("Desc_Viewer_TouchMode")]
        public TouchMode TouchMode
        {
            get { return _viewerModel.TouchMode; }
            set { _viewerModel.TouchMode = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolStripDropDown TouchContextMenuStrip { get; set; }

        [Browsable(false)]
        public IHistoryApi History
        {
            get { return _viewerModel.History; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Sidebar Sidebar
        {
            get { return _sidebarApi; }
        }

        [Browsable(false)]
        public TocPanel TableOfContents
        {
            get
            {
                return _sidebarApi.TocPanel;
            }
        }

        [Browsable(false)]
        public InteractivityPanel Interactivity
        {
            get
            {
                return _sidebarApi.InteractivityPanel;
            }
        }

        /// <summary>
        /// Gets the toolstrip object of viewer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ViewerToolbar Toolbar { get; private set; }

        [DefaultValue(true)]
        [LocalizedDescription("Desc_Viewer_AllowSplitter")]
        public bool AllowSplitter
        {
            get { return !_reportPanesContainer.IsSplitterFixed; }
            set { _reportPanesContainer.IsSplitterFixed = !value; }
        }

        /// <summary>
        /// Gets or sets current page index.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CurrentPage
        {
            // Public page numbers are 1-based and 0 means none; the model index is 0-based and
            // nullable, so index 4 reads as 5 and null reads as 0.
            get { return _viewerModel.CurrentPane.CurrentPageIndex.HasValue ? _viewerModel.CurrentPane.CurrentPageIndex.Value + 1 : 0; }
            // Setting 0 clears the current page; any other value n stores n - 1, so negative
            // values pass through as negative indices.
            set { _viewerModel.CurrentPane.CurrentPageIndex = value == 0 ? (int?)null : value - 1; }
        }

        [Browsable(false)]
        [DefaultValue(false)]
        public bool GalleyMode
        {
            get => _api.IsInGalleyMode;
            set => _api.IsInGalleyMode = value;
        }

        [Browsable(false)]
        [DefaultValue(true)]
        public bool AutoExecuteWithDefaultParams
        {
            get { return _viewerModel.AutoExecuteWithDefaultParams; }
            set { _viewerModel.AutoExecuteWithDefaultParams = value; }
        }

        [DefaultValue(false)]
        [LocalizedDescription("Desc_Viewer_SplitView")]
        public bool SplitView
        {
            // Split means the secondary pane has any nonzero width, and setting true gives each
            // pane half of the container, e.g. 900 pixels wide gives a distance of 450.
            get { return _reportPanesContainer.SplitterDistance != 0; }
            set
            {
                if (value)
                {
                    var distance = _reportPanesContainer.Orientation == System.Windows.Forms.Orientation.Vertical
                        ? _reportPanesContainer.ClientSize.Width
                        : _reportPanesContainer.ClientSize.Height;
                    _reportPanesContainer.SplitterDistance = distance / 2;
                }
                else
                {
                    _reportPanesContainer.SplitterDistance = 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the scale factor applied to the viewer.
        /// </summary>
        [DefaultValue(1.0f)]
        [LocalizedDescription("Desc_Viewer_Zoom")]
        public float Zoom
        {
            get
            {
                return _api.Zoom;
            }
            set
            {
                // The API's InvalidOperationException is rethrown with a localized message saying
                // zoom is not enabled, dropping the inner exception.
                try
                {
                    _api.Zoom = value;
                }
                catch (InvalidOperationException)
                {
                    throw new InvalidOperationException(Properties.Resources.ZoomIsNotEnabled);
                }
            }
        }

        [DefaultValue(ViewType.SinglePage)]
        [LocalizedDescription("Desc_Viewer_ViewType")]
        public ViewType ViewType
        {
            get
            {
                return _api.ViewType;
            }
            set
            {
                _api.ViewType = value;
            }
        }

        /// <summary>
        /// Gets or sets the background color of pages.
        /// </summary>
        [ColorDefaultValue((string)null)]
        [LocalizedDescription("Desc_Viewer_PagesBackColor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Drawing.Color PagesBackColor
        {
            get { return _viewerModel.PagesBackColor.ToSystem(); }
            set { _viewerModel.PagesBackColor = ToGcColor(value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the scroll bar is displayed in the document
        /// area.
        /// </summary>
        [DefaultValue(true)]
        [LocalizedDescription("Desc_Viewer_ScrollEnabled")]
        public bool ScrollbarEnabled
        {
            get { return _viewerModel.ScrollbarEnabled; }
            set { _viewerModel.ScrollbarEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the foreground color of docuemnt hyperlink.
        /// </summary>
        [ColorDefaultValue("Blue")]
        [LocalizedDescription("Desc_Viewer_HyperLinkForeColor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Drawing.Color HyperlinkForeColor
        {
            get { return _viewerModel.HyperlinkForeColor.ToSystem(); }
            set { _viewerModel.HyperlinkForeColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets or sets the background color of hyperlink in document.
        /// </summary>
        [ColorDefaultValue("Transparent")]
        [LocalizedDescription("Desc_Viewer_HyperLinkBackColor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Drawing.Color HyperlinkBackColor
        {
            get { return _viewerModel.HyperlinkBackColor.ToSystem(); }
            set { _viewerModel.HyperlinkBackColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets or sets a value indicates whether the hyperlink will display in underline or not.
        /// </summary>
        [DefaultValue(true)]
        [LocalizedDescription("Desc_Viewer_HyperLinkUnderline")]
        public bool HyperlinkUnderline
        {
            get { return _viewerModel.HyperlinkUnderline; }
            set { _viewerModel.HyperlinkUnderline = value; }
        }

        /// <summary>
        /// Gets or sets a value indicates whether uses report property.
        /// </summary>
        [DefaultValue(true)]
        [LocalizedDescription("Desc_Viewer_UseHyperlinkSettings")]
        public bool UseHyperlinkSettings
        {
            get { return _viewerModel.UseHyperlinkSettings; }
            set { _viewerModel.UseHyperlinkSettings = value; }
        }

        [DefaultValue(PrintingSettings.ShowPrintDialog | PrintingSettings.ShowPrintProgressDialog | PrintingSettings.UsePrintingThread)]
        [Editor(typeof(FlagEnumUiEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [LocalizedDescription("Desc_Viewer_PrintingSettings")]
        public PrintingSettings PrintingSettings
        {
            get { return _viewerModel.PrintingSettings; }
            set { _viewerModel.PrintingSettings = value; }
        }

        /// <summary>
        /// Gets or sets the number of pages displayed by multiple page viewing mode per row.
        /// </summary>
        [DefaultValue(2)]
        [LocalizedDescription("Desc_Viewer_MultiplePagesRows")]
        public int MultiplePageRows
        {
            get { return _api.MultiplePageRows; }
            set
            {
                // Zero and negative row counts are rejected before reaching the API; the same rule
                // holds for columns.
                if (value > 0)
                {
                    _api.MultiplePageRows = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.InvalidPositiveInteger);
                }
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Use MultiplePageRows")]
        public int MultiPageRows
        {
            get { return MultiplePageRows; }
            set { MultiplePageRows = value; }
        }

        /// <summary>
        /// Gets or sets the number of pages displayed by multiple page viewing mode per column.
        /// </summary>
        [DefaultValue(3)]
        [LocalizedDescription("Desc_Viewer_MultiplePagesCols")]
        public int MultiplePageCols
        {
            get { return _api.MultiplePageCols; }
            set
            {
                if (value > 0)
                {
                    _api.MultiplePageCols = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, GrapeCity.ActiveReports.Viewer.Win.Properties.Resources.InvalidPositiveInteger);
                }
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Use MultiplePageCols")]
        public int MultiPageCols
        {
            get { return MultiplePageCols; }
            set { MultiplePageCols = value; }
        }

        /// <summary>
        /// Gets or sets a value indicates whether the selected page always display in the center of
        /// document area or not.
        /// </summary>
        [DefaultValue(false)]
        [LocalizedDescription("Desc_Viewer_RepositionPage")]
        public bool RepositionPage
        {
            get { return _viewerModel.RepositionPage; }
            set { _viewerModel.RepositionPage = value; }
        }
        /// <summary>
        /// Gets or sets the foreground color of find result in document.
        /// </summary>
        [ColorDefaultValue(128, "DarkBlue")]
        [LocalizedDescription("Desc_Viewer_SearchResultForeColor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Drawing.Color SearchResultsForeColor
        {
            get { return _viewerModel.SearchResultForeColor.ToSystem(); }
            set { _viewerModel.SearchResultForeColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets or sets the background color of find result in document.
        /// </summary>
        [ColorDefaultValue(128, "Blue")]
        [LocalizedDescription("Desc_Viewer_SearchResultBackColor")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public System.Drawing.Color SearchResultsBackColor
        {
            get { return _viewerModel.SearchResultBackColor.ToSystem(); }
            set { _viewerModel.SearchResultBackColor = ToGcColor(value); }
        }


        /// <summary>
        /// Gets or sets a value indicates the ReportView that will receive the Focus. By default , it is the primary view. 
        /// </summary>
        [DefaultValue(TargetView.Primary)]
        [LocalizedDescription("Desc_Viewer_TargetView")]
        [Category("Behavior")]
        public TargetView TargetView
        {
            get
            {
                // Any API value other than Primary reads as Secondary.
                return _api.TargetView != ViewerApi.TargetViews.Primary
                    ? TargetView.Secondary
                    : TargetView.Primary;
            }
            set
            {
                _api.TargetView = value switch
                {
                    TargetView.Primary => ViewerApi.TargetViews.Primary,
                    TargetView.Secondary => ViewerApi.TargetViews.Secondary,
                    _ => throw new ArgumentOutOfRangeException(nameof(value)),
                };
            }
        }


        /// <summary>
        /// Gets or sets the offset of document view, and set to zero after reset document.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Drawing.Point PageOffset
        {
            get
            {
                // The offset is meaningful only in single-page view; other view types report
                // Point.Empty while the setter still writes the model.
                return (_viewerModel.CurrentPane.ViewType != ViewType.SinglePage)
                    ? System.Drawing.Point.Empty
                    : _viewerModel.CurrentPane.PageOffset.ToSystemI();
            }
            set
            {
                _viewerModel.CurrentPane.PageOffset = value.ToPoint();
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Viewer ReportViewer
        {
            get { return this; }
        }

        /// <summary>
        /// Get or set the document model that will be bind to the Viewer. 
        /// </summary>
        [Category("Viewer")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public SectionDocument Document
        {
            get
            {
                return _api.Document;
            }
            set
            {
                _api.Document = value;
            }
        }

        [DefaultValue(MouseMode.Pan)]
        [LocalizedDescription("Desc_Viewer_MouseMode")]
        public MouseMode MouseMode
        {
            get
            {
                return _api.MouseMode;
            }
            set
            {
                _api.MouseMode = value;
            }
        }

        [DefaultValue(ScrollingMode.Virtualization)]
        [LocalizedDescription("Desc_Viewer_ScrollingMode")]
        public ScrollingMode ScrollingMode
        {
            get { return _viewerModel.CurrentPane.ScrollingMode; }
            set { _viewerModel.CurrentPane.ScrollingMode = value; }
        }

        [DefaultValue(UITheme.Default)]
        [LocalizedDescription("Desc_Viewer_UITheme")]
        public UITheme UITheme
        {
            get
            {
                return _viewerModel.UITheme;
            }
            set
            {
                _viewerModel.UITheme = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Not used anymore")]
        public int TabTitleLength
        {
            get;
            set;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Not used anymore")]
        public DisplayUnits DisplayUnits
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicates whether the Viewer will be running in the Visual Studio. 
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool RunningInsideVisualStudio { get; set; }

        /// <summary>
        /// Sets flat style for the viewer.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal void SetFlatDesignerStyle()
        {
            // Flat style forces the Classic theme, which runs SwitchUITheme through the model
            // listener before the flat flags are applied.
            UITheme = UITheme.Classic;
            _viewerModel.IsRunningInsideFlatEUD = true;
            _errorPanel.SetFlatDesignerStyle();
            _sidebarView.SwitchToFlatStyle();
        }
    }
}
