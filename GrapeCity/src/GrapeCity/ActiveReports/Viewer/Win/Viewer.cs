using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Extensibility;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.Viewer.WinformsSpecific;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// The constructor calls LicenseManager.Validate, which consults the ViewerLicenseProvider
    /// named here; the result decides the LicenseLevel.
    /// </summary>
    [LicenseProvider(typeof(ViewerLicenseProvider))]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(Resources), "resources.Viewer.bmp")]
    [DescriptionRes("Desc_Viewer")]
    public class Viewer : UserControl, IUserInputConsumer, IObservableColorableControl
    {
        /// <summary>
        /// Pane view for the primary report pane. It sits in Panel2 of _reportPanesContainer and
        /// fills the whole area when the splitter distance is 0.
        /// </summary>
        private readonly ReportPaneView _primary;
        /// <summary>
        /// Pane view for the secondary report pane. It sits in Panel1 of _reportPanesContainer, so
        /// it is only visible when SplitView makes the splitter distance non-zero. Dashboard mode
        /// disables and hides it.
        /// </summary>
        private readonly ReportPaneView _secondary;
        /// <summary>
        /// Sidebar view in the fixed Panel1 of displayAreaSplitContainer. Its width is two-way
        /// bound to _viewerViewModel.SidebarWidth.
        /// </summary>
        private readonly SidebarView _sidebarView;
        /// <summary>
        /// View model shared by the panes, sidebar, toolbars, menus, find dialog and error panel.
        /// Dispose disposes it.
        /// </summary>
        private readonly ViewerViewModel _viewerViewModel;
        /// <summary>
        /// Not readonly because SwitchUITheme disposes it and builds a new dialog for the current
        /// theme each time the theme changes.
        /// </summary>
        private FindDialogForm _findDialog;
        /// <summary>
        /// Maps key combinations to viewer shortcuts, built from the toolbar view model.
        /// ProcessCmdKey, GetShortcutCommands and SetShortcutCommandState all go through it.
        /// </summary>
        private readonly ToolbarShortcutsStorage _toolbarShortcutStorage;
        /// <summary>
        /// Shown above the report panes while the model's ShowWaitMessage is true.
        /// </summary>
        private readonly WaitNotificationView _waitNotificationView = new WaitNotificationView();
        /// <summary>
        /// Created from _viewerModel. Its ServiceContainer supplies the IPrintService used by the
        /// Print overloads.
        /// </summary>
        private readonly WindowsApplicationContext _context;
        private readonly ViewerModel _viewerModel;
        /// <summary>
        /// Public sidebar API, exposed through the Sidebar and TableOfContents properties.
        /// </summary>
        private readonly Sidebar _sidebarApi;
        /// <summary>
        /// Key of the reporting configuration setting that the constructor parses into a
        /// PrintDialogStyle.
        /// </summary>
        private const string printDialogStyleKey = "PrintDialogStyle";
        private readonly System.ComponentModel.IContainer components;

        /// <summary>
        /// Load, export, render and document access all go through this helper. It receives
        /// RefreshToolbar as a callback.
        /// </summary>
        private readonly ViewerApi _api;
        /// <summary>
        /// Set when RefreshReport has been raised for the current load. RaiseLoadCompleted and
        /// RaiseErrorOccured clear it, so the next load starts from false.
        /// </summary>
        private bool _refreshCalled;
        /// <summary>
        /// Created hidden by CreateErrorPanel and docked at the top of the display area. The Errors
        /// listener shows it, and the search-highlight listener hides it.
        /// </summary>
        private ErrorPanel _errorPanel;
        /// <summary>
        /// Makes Dispose run its body only once, and makes CanExport return false after disposal.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Splitter width in pixels for both split containers when touch mode is off.
        /// </summary>
        private const int MouseModeSplitterWidth = 4;
        /// <summary>
        /// Wider splitter used by SwitchTouchMode when touch mode is on, so a finger can grab it.
        /// </summary>
        private const int TouchModeSplitterWidth = 20;
        /// <summary>
        /// Windows message sent when a context menu is requested, handled in WndProc.
        /// </summary>
        private const int WM_CONTEXTMENU = 0x007B;
        /// <summary>
        /// Windows gesture-notification message. WndProc uses it to close any open context menu.
        /// </summary>
        private const int WM_GESTURENOTIFY = 0x011A;
        /// <summary>
        /// Assigned once in the constructor from LicenseManager.Validate and read by LicenseLevel.
        /// </summary>
        private volatile License _license;

        /// <summary>
        /// Outer splitter created in InitializeComponent: the sidebar is in Panel1, and the report
        /// panes, error panel and wait view are in Panel2.
        /// </summary>
        private TouchSplitContainer displayAreaSplitContainer;
        /// <summary>
        /// Inner splitter holding the two report panes. SplitView, AllowSplitter and dashboard mode
        /// change its SplitterDistance and IsSplitterFixed.
        /// </summary>
        private TouchSplitContainer _reportPanesContainer;
        private ToolStripContainer toolStripContainer1;
        private MainToolstrip mainToolstrip;
        private TouchModeToolstrip _touchModeToolstrip;


        /// <summary>
        /// Reduces the license to one of five levels. An invalid license gives None; otherwise the
        /// pro flag and the trial flag pick the level, so a pro trial license gives
        /// ProfessionalTrial and a standard full license gives Standard.
        /// </summary>
        [Browsable(false)]
        private LicenseLevel LicenseLevel
        {
            get
            {
                if (!EngineLicense.IsLicensed(_license))
                    return LicenseLevel.None;
                var isProLicense = EngineLicense.IsProLicensed(_license);
                if (EngineLicense.IsTrial(_license))
                    return isProLicense ? LicenseLevel.ProfessionalTrial : LicenseLevel.StandardTrial;

                return isProLicense ? LicenseLevel.Professional : LicenseLevel.Standard;
            }
        }

        /// <summary>
        /// Runs once per process before the first Viewer is created. It injects the localized
        /// string resources so that every instance can look them up.
        /// </summary>
        static Viewer()
        {
            EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Viewer.Win.Globalization.strings), typeof(Resources));
        }

        /// <summary>
        /// The order matters here: the designer controls must exist before the model views are
        /// placed into them, and the view model must exist before the panes, the error panel and
        /// the bindings that use it.
        /// </summary>
        public Viewer()
        {
            // Creates the split containers and toolstrips that the rest of the constructor adds
            // views to and binds.
            InitializeComponent();
            // Setting Font calls OnFontChanged before Toolbar is assigned, which is why that
            // override checks for null.
            Font = DefaultFontFactory.ApplicationDefaultFont;
            // Invalidate(true) repaints child controls as well, so theme colors applied through
            // ColorsChanged show everywhere.
            ColorsChanged += () =>
            {
                Invalidate(true);
            };
            // LicenseManager.Validate throws a LicenseException when no valid license is granted,
            // so an unlicensed control fails here. The reference is kept in _license after the
            // using block for LicenseLevel.
            using (var license = LicenseManager.Validate(typeof(Viewer), this))
            {
                _license = (License)license;
            }

            _viewerModel = new ViewerModel();
            // Routes document actions to the public Action event. DocumentActionHandler returns
            // the event's Cancel value to the model.
            _viewerModel.AddActionHandler(new DocumentActionHandler(this));
            // Passed as a delegate, so the model sees the current value of
            // RunningInsideVisualStudio whenever it asks, not the value at construction.
            _viewerModel.IsRunningInsideVisualStudio = () => RunningInsideVisualStudio;
            _viewerModel.IsWpf = false;
            _context = WindowsApplicationContext.CreateViewerContext(_viewerModel);

            _viewerViewModel = new ViewerViewModel(_context, _viewerModel);

            // Both panes fill their split panels. Each gets this control as its owner, so input
            // can be forwarded through IUserInputConsumer.
            _primary = new ReportPaneView(_context, _viewerViewModel.PrimaryReportPane, this) { Dock = DockStyle.Fill };
            _secondary = new ReportPaneView(_context, _viewerViewModel.SecondaryReportPane, this) { Dock = DockStyle.Fill };
            _api = new ViewerApi(_viewerModel, _viewerViewModel, _context, RefreshToolbar);
            // The sidebar API receives the outer splitter so it can act on the sidebar panel
            // directly.
            _sidebarApi = new Sidebar(_viewerViewModel, this, displayAreaSplitContainer);

            // The secondary pane goes in Panel1 and the primary in Panel2. With SplitterDistance 0
            // only the primary is visible, which SplitView and dashboard mode rely on.
            _reportPanesContainer.Panel1.Controls.Add(_secondary);
            _reportPanesContainer.Panel2.Controls.Add(_primary);
            // The mouse menu follows the current theme and is the one WndProc leaves to the base
            // class. GetChildControls casts it to IMouseModeContextMenu.
            var contextMenuStrip = new MouseModeContextMenu(UITheme) { Name = "contextMenuStrip" };
            ContextMenuStrip = contextMenuStrip;
            // Touch menu, shown by WndProc when a context-menu request comes from touch input.
            var touchModeContextMenuStrip = new TouchModeContextMenu() { Name = "_touchModeContextMenuStrip" };
            TouchContextMenuStrip = touchModeContextMenuStrip;
            _sidebarView = new SidebarView(_viewerViewModel.Sidebar) { Dock = DockStyle.Fill };

            // First find dialog, for the theme at construction. SwitchUITheme at the end of the
            // constructor replaces it with a freshly bound one.
            _findDialog = new FindDialogForm(_viewerModel.UITheme) { OwnerControl = this };
            _toolbarShortcutStorage = new ToolbarShortcutsStorage(_viewerViewModel.Toolbar);

            displayAreaSplitContainer.Panel1.Controls.Add(_sidebarView);
            // The wait view shares Panel2 with the report panes and the error panel. The
            // ShowWaitMessage listener brings it to the front when it is needed.
            displayAreaSplitContainer.Panel2.Controls.Add(_waitNotificationView);

            // The sidebar starts at its minimum width. The two-way binding below keeps the
            // splitter and the view model in step afterwards.
            _viewerViewModel.SidebarWidth = displayAreaSplitContainer.Panel1MinSize;

            // Must follow creation of _viewerViewModel, because the panel binds to its ErrorPane.
            CreateErrorPanel(_context, _viewerModel);

            // The public Toolbar wraps the mouse-mode toolstrip, and TouchModeToolbar wraps the
            // touch one.
            Toolbar = new ViewerToolbar(mainToolstrip);
            TouchModeToolbar = new ViewerToolbar(_touchModeToolstrip);

            // In design mode only the toolstrip visibility is applied. No listeners, bindings,
            // print configuration or theme switching are set up.
            if (DesignMode)
            {
                SwitchTouchMode();
                return;
            }

            // A change to the document's search highlight hides any error panel and repaints both
            // panes so the highlight appears.
            _viewerModel.Listen(m => m.Document, r => r.HighlightSearchResult, () =>
            {
                _errorPanel.Visible = false;
                _primary.Invalidate();
                _secondary.Invalidate();
            });

            // Only the mouse toolstrip is given the model itself. Both toolstrips learn whether
            // touch is supported, which they use when binding.
            mainToolstrip.BindToModel(_viewerViewModel.Toolbar, IsTouchSupported, _viewerModel);
            _touchModeToolstrip.BindToModel(_viewerViewModel.Toolbar, IsTouchSupported);
            contextMenuStrip.BindToModel(_viewerViewModel.Toolbar);
            touchModeContextMenuStrip.BindToModel(_viewerViewModel.Toolbar);
            // One-way binding: collapsing the sidebar in the view model collapses Panel1 of the
            // outer splitter.
            _viewerViewModel.Bind(p => p.SidebarCollapsed, displayAreaSplitContainer, (sc, b) => sc.Panel1Collapsed = b);
            _findDialog.BindToModel(_viewerViewModel.FindDialog);

            // Two-way binding: dragging the splitter updates SidebarWidth, and setting
            // SidebarWidth moves the splitter.
            displayAreaSplitContainer.TwoWayBind(_viewerViewModel, m => m.SidebarWidth, (m, w) => m.SidebarWidth = w, new SplitContainerAdapter(displayAreaSplitContainer));

            // Only the most recent entry with Error severity is shown; warnings and other levels
            // are ignored. The panel shows its exception, and ErrorOccured is raised (after
            // RefreshReport, if that has not yet fired for this load).
            _viewerModel.Listen(m => m.Errors, () =>
            {
                var error = _viewerModel.Errors.LastOrDefault(info => info.Severity == ErrorInfo.Level.Error);
                if (error.Exception != null)
                {
                    _errorPanel.ShowError(error.Exception);
                    RaiseErrorOccured(error);
                }
            });

            // Shows or hides the wait view to match the model. It is brought to the front only
            // when it is shown, so it covers the panes and the error panel.
            _viewerModel.Listen(m => m.ShowWaitMessage, () =>
            {
                _waitNotificationView.Visible = _viewerModel.ShowWaitMessage;
                if (_viewerModel.ShowWaitMessage)
                {
                    _waitNotificationView.BringToFront();
                }

            });

            // A report entering LoadState.InProgress raises RefreshReport and sets _refreshCalled,
            // which stops RaiseLoadCompleted or RaiseErrorOccured from raising it a second time.
            _viewerModel.Listen(m => m.Report, r => r.LoadState, () =>
            {
                if (_viewerModel.Report.LoadState == LoadState.InProgress)
                {
                    RaiseRefreshReport();
                }
            });

            // Dashboard mode can change on its own or with a new document, so both listeners
            // reconfigure the panes.
            _viewerModel.Listen(m => m.IsDashboard, () =>
            {
                ConfigureControlsByDashboardMode(_viewerModel.IsDashboard);
            });

            _viewerModel.Listen(m => m.Document, () =>
            {
                ConfigureControlsByDashboardMode(_viewerModel.IsDashboard);
                // The null document stands for "nothing loaded", so clearing the viewer does not
                // raise LoadCompleted.
                if(_viewerModel.Document == DocumentModel.NullInstance)
                {
                    return;
                }

                ViewerApi.OnLoadCompleted(_viewerModel.Report, RaiseLoadCompleted);
            });

            // Holds the subscription to the current document's search notifications. Each new
            // document disposes the old subscription first, so only the current document raises
            // Find.
            IDisposable token = null;
            _viewerModel.Listen(m => m.Document, () =>
            {
                token?.Dispose();
                token = _viewerModel.Document.Listen(m => m.NotifySearchResult, () => RaiseFind(_viewerModel.Document.NotifySearchResult));
            });

            // Only hyperlink actions are handled here; the model gets Handled from the HyperLink
            // event's subscribers, and stays false when nobody subscribes.
            _viewerModel.OnAction = new DelegateCommand<GenericActionEventArgs>(args =>
            {
                var action = args.Action as GrapeCity.Viewer.Common.Model.Interactivity.HyperlinkAction;
                if (action == null)
                    return;
                bool handle;
                RaiseHyperLink(args.Button, action.Url, out handle);
                args.Handled = handle;
            });

            // The listener follows the current pane, so ZoomChanged reports the zoom of whichever
            // pane is current.
            _viewerModel.Listen(m => m.CurrentPane, r => r.ZoomValue, () => RaiseZoomChanged(_viewerModel.CurrentPane.ZoomValue));
            _viewerModel.Listen(m => m.ThumbZoomValue, () => Sidebar.ThumbnailsPanel.RaiseZoomChanged(_viewerModel.ThumbZoomValue));
            // Two listeners on the same property: one raises the obsolete
            // TableOfContentsSelectedIndexChanged, the other the Sidebar's SelectedIndexChanged.
            _viewerModel.Listen(m => m.ActiveSidebarPane, RaiseTableOfContentsSelectedIndexChanged);
            _viewerModel.Listen(m => m.ActiveSidebarPane, () => Sidebar.RaiseSelectedIndexChanged(this));

            _viewerModel.Listen(m => m.TouchMode, SwitchTouchMode);
            _viewerModel.Listen(m => m.UITheme, SwitchUITheme);

            // Reads the print dialog style from the reporting configuration. Standard and XpStyle
            // each add one dialog flag to PrintingSettings; any other parsed value leaves
            // PrintingSettings as it is.
            IConfigurationManager config = new ReportingConfiguration(new DefaultConfigurationProvider());
            var printDialogStyle = PrintDialogStyle.Advanced;
            Enum.TryParse(config.Settings[printDialogStyleKey], out printDialogStyle);
            switch (printDialogStyle)
            {
                case PrintDialogStyle.Standard:
                    PrintingSettings |= PrintingSettings.UseStandardDialog;
                    break;
                case PrintDialogStyle.XpStyle:
                    PrintingSettings |= PrintingSettings.UseXpStyleDialog;
                    break;
            }

            // Applies the current touch mode and theme to the controls built above. Later changes
            // arrive through the TouchMode and UITheme listeners.
            SwitchTouchMode();

            SwitchUITheme();
        }

        /// <summary>
        /// Shows or hides only the mouse-mode toolstrip; the touch toolstrip is not affected.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool ToolStripVisibility
        {
            get { return mainToolstrip.Visible; }
            set { mainToolstrip.Visible = value; }
        }

        #region IColortableControl

        /// <summary>
        /// Returns two background elements for this control, one setting the grayed area color and
        /// one setting the page background, followed by the toolstrip container's elements. Colors
        /// are converted through ToGcColor.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<ColorableElement> GetElements()
        {
            return new[] {
                new ColorableElement()
                {
                    ControlType = ControlType.Viewer,
                    ElementType = ElementType.Background,
                    ApplyColor = color => _viewerModel.GrayedAreaColor = ToGcColor(color)
                },
                new ColorableElement()
                {
                    ControlType = ControlType.Viewer,
                    ElementType = ElementType.Background,
                    ApplyColor = color => _viewerModel.PagesBackColor = ToGcColor(color)

                }
            }.Concat(toolStripContainer1.GetComponentElements());
        }

        /// <summary>
        /// Lists the four child controls that take part in coloring. The context menu must still
        /// implement IMouseModeContextMenu, as it does when the constructor sets it, or the cast
        /// throws.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return new IColorableControl[]
            {
                _sidebarView,
                (IMouseModeContextMenu)ContextMenuStrip,
                mainToolstrip,
                _errorPanel
            };
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action ColorsChanged { get; set; }
        #endregion

        /// <summary>
        /// Intercepts two Windows messages before default processing. The context-menu path can
        /// swallow a message by returning early; the gesture path only closes menus and then lets
        /// the base class run.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_CONTEXTMENU)
            {
                // The screen point is packed in LParam. A keyboard-invoked menu arrives as (-1,
                // -1), which IsContextMenuLocationFromKeyboard detects.
                var location = NativeMethods.GetPointFromLParam((int)m.LParam);
                var fromKeyboard = IsContextMenuLocationFromKeyboard(location);
                // A mouse request over the expanded sidebar is swallowed, so no viewer menu opens
                // there. For example, with SidebarWidth 200 a click at client X 150 returns here,
                // and one at X 250 continues.
                if (!fromKeyboard && !_viewerViewModel.SidebarCollapsed && PointToClient(location).X < _viewerViewModel.SidebarWidth)
                {
                    return;
                }

                // For touch input the touch menu is shown instead of the mouse menu. A keyboard
                // request has no pointer position, so the menu is placed at the control's top-left
                // corner in screen coordinates. Without a touch menu the request is dropped.
                if (IsMouseEventFromTouch)
                {
                    if (TouchContextMenuStrip == null)
                    {
                        return;
                    }
                    if (fromKeyboard)
                    {
                        location = PointToScreen(new Point(0, 0));
                    }
                    TouchContextMenuStrip.Show(location);
                    return;
                }
            }

            // A starting gesture closes whichever menu is open, so a pinch or pan does not leave a
            // stale menu on screen.
            if (m.Msg == WM_GESTURENOTIFY)
            {
                if (TouchContextMenuStrip != null && TouchContextMenuStrip.Visible)
                {
                    TouchContextMenuStrip.Close();
                }
                if (ContextMenuStrip != null && ContextMenuStrip.Visible)
                {
                    ContextMenuStrip.Close();
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Does nothing unless entering dashboard mode. Otherwise it runs the galley-mode command
        /// when that command allows it, switches to single-page view and sets the zoom to 1 in Free
        /// mode. The Zoom setter throws if the current pane uses paged scrolling.
        /// </summary>
        private void SetDashboardViewMode(bool isDashboard)
        {
            if (!isDashboard)
            {
                return;
            }

            if (_viewerViewModel.Toolbar.SetGalleyMode.CanExecute(null))
            {
                _viewerViewModel.Toolbar.SetGalleyMode.Execute(null);
            }
            ViewType = ViewType.SinglePage;
            _viewerModel.CurrentPane.ZoomMode = ZoomMode.Free;
            Zoom = 1f;
        }

        /// <summary>
        /// Applies the dashboard view settings, the splitter and the secondary pane together. In
        /// dashboard mode it also makes the primary pane the selected one, since the secondary pane
        /// is hidden.
        /// </summary>
        private void ConfigureControlsByDashboardMode(bool isDashboard)
        {
            SetDashboardViewMode(isDashboard);
            SetViewSplitterByDashboardMode(isDashboard);
            SetSecondaryViewByDashboardMode(isDashboard);
            if (isDashboard)
            {
                _viewerModel.IsPrimaryPaneSelected = true;
            }
        }

        /// <summary>
        /// In dashboard mode the splitter moves to 0 (primary pane only) and is locked. Leaving
        /// dashboard mode unlocks it without restoring its distance, so AllowSplitter then reads
        /// true.
        /// </summary>
        private void SetViewSplitterByDashboardMode(bool isDashboard)
        {
            if (isDashboard)
            {
                _reportPanesContainer.SplitterDistance = 0;
            }
            _reportPanesContainer.IsSplitterFixed = isDashboard;
        }

        private void SetSecondaryViewByDashboardMode(bool isDashboard)
        {
            _secondary.Enabled = !isDashboard;
            _secondary.Visible = !isDashboard;
        }

        /// <summary>
        /// Windows reports a keyboard-invoked context menu with both coordinates set to -1.
        /// </summary>
        private static bool IsContextMenuLocationFromKeyboard(Point location)
        {
            return location.X == -1 && location.Y == -1;
        }

        /// <summary>
        /// Virtual, so a derived class can replace the touch detection that WndProc uses.
        /// </summary>
        internal virtual bool IsMouseEventFromTouch => NativeMethods.IsMouseEventFromTouch;

        /// <summary>
        /// Virtual. The value is passed to the toolstrip bindings and to the touch-mode choice in
        /// SwitchTouchMode.
        /// </summary>
        internal virtual bool IsTouchSupported => NativeMethods.IsMultiTouchReady;

        /// <summary>
        /// Forwards the exception to the model's own error handling.
        /// </summary>
        public void HandleError(Exception ex)
        {
            _viewerModel.HandleError(ex);
        }

        /// <summary>
        /// The panel is docked at the top of the display area's Panel2 and starts hidden. It binds
        /// to the view model's ErrorPane.
        /// </summary>
        private void CreateErrorPanel(WindowsApplicationContext context, ViewerModel viewerModel)
        {
            _errorPanel = new ErrorPanel(context, viewerModel)
            {
                Dock = DockStyle.Top,
                Visible = false
            };
            _errorPanel.BindToModel(_viewerViewModel.ErrorPane);
            displayAreaSplitContainer.Panel2.Controls.Add(_errorPanel);
        }

        /// <summary>
        /// Toolbar is null while the constructor sets Font, before the wrappers exist. Only the
        /// mouse toolbar follows the control's font.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            if (Toolbar != null)
                Toolbar.Font = Font;
        }

        /// <summary>
        /// Returns the shortcut list held by the storage built in the constructor.
        /// </summary>
        public IEnumerable<ViewerShortcut> GetShortcutCommands()
        {
            if (_toolbarShortcutStorage == null)
            {
                throw new ArgumentNullException(nameof(_toolbarShortcutStorage));
            }
            return _toolbarShortcutStorage.GetViewerShortcuts();
        }

        /// <summary>
        /// Enables or disables the shortcut for one viewer command. ProcessCmdKey then ignores a
        /// disabled shortcut.
        /// </summary>
        public void SetShortcutCommandState(ViewerCommand viewerCommand, bool state)
        {
            if (_toolbarShortcutStorage == null)
            {
                throw new ArgumentNullException(nameof(_toolbarShortcutStorage));
            }
            _toolbarShortcutStorage.EnableShortcutCommand(viewerCommand, state);
        }

        /// <summary>
        /// A key that maps to a disabled shortcut returns false at once, so the base class never
        /// sees it. For an enabled shortcut with an action, the action runs. Ctrl+F, T, P, C and V
        /// then stop processing by returning true; other shortcuts still continue to the base
        /// class. A key with no shortcut goes straight to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            var viewerShortcut = _toolbarShortcutStorage.GetViewerShortcut(keyData);
            if (viewerShortcut != null)
            {
                if (viewerShortcut.Enable == false) return false;

                if (viewerShortcut.Action != null)
                {
                    viewerShortcut.Action.Invoke();

                    switch (keyData)
                    {
                        case Keys.F | Keys.Control:
                        case Keys.T | Keys.Control:
                        case Keys.P | Keys.Control:
                        case Keys.C | Keys.Control:
                        case Keys.V | Keys.Control:
                            return true;
                    }
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The _isDisposed flag makes repeated calls no-ops. Owned views, dialogs and the view
        /// model are disposed only when disposing is true, while base.Dispose runs in either case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed) return;
            _isDisposed = true;

            try
            {
                if (disposing)
                {
                    ColorsChanged -= () =>
                    {
                        Invalidate(true);
                    };

                    components?.Dispose();
                    _api?.Dispose();
                    _primary?.Dispose();
                    _secondary?.Dispose();
                    _findDialog?.Dispose();
                    _viewerViewModel?.Dispose();
                    _waitNotificationView?.Dispose();
                    toolStripContainer1?.Dispose();
                }
                base.Dispose(disposing);
            }
            catch (System.Exception ex) { }
        }

        /// <summary>
        /// Cancels background document rendering.
        /// </summary>
        /// <remarks>
        /// When background rendering is cancelled the document will return with all pages (if any) generated before the cancel happened.
        /// To redo rendering of the document, call <see cref="LoadDocument(GrapeCity.Viewer.Common.IDocumentLoader)"/>
        /// method again.
        /// </remarks>
        public void CancelRender()
        {
            // Forwards to the model. The remarks above describe what the document keeps after a
            // cancel.
            _viewerModel.CancelRender();
        }

        /// <summary>
        /// Shows the Find dialog.
        /// </summary>
        public void ShowFindDialog()
        {
            // Does nothing while the toolbar UI is disabled. Otherwise it only sets the view
            // model's visibility flag; the bound FindDialogForm reacts to that flag.
            if (!_viewerViewModel.Toolbar.IsUIEnabled)
                return;

            if (!_viewerViewModel.FindDialog.IsVisible)
            {
                _viewerViewModel.FindDialog.IsVisible = true;
            }
        }

        /// <summary>
        /// Prints the report.
        /// </summary>
        /// <example>
        /// <code>var result = Viewer1.Print(true);</code>
        /// </example>
        /// <param name="showPrintDialog">When true shows the print dialog.</param>
        /// <returns>Returns true if printing was successful.</returns>
        public bool Print(bool showPrintDialog)
        {
            // Shows the progress dialog and uses the printing thread, as the three-argument
            // overload's defaults.
            return Print(showPrintDialog, true, true);
        }

        /// <summary>
        /// Prints the report.
        /// </summary>
        /// <example><code>var result = Viewer1.Print(true, true);</code></example>
        /// <param name="showPrintDialog">When true shows the print dialog.</param>
        /// <param name="showPrintProgressDialog">When true shows a print progress dialog.</param>
        /// <returns>Returns true if printing was successful.</returns>
        public bool Print(bool showPrintDialog, bool showPrintProgressDialog)
        {
            return Print(showPrintDialog, showPrintProgressDialog, true);
        }

        /// <summary>
        /// Prints the report.
        /// </summary>
        /// <example><code>var result = Viewer1.Print(true, true, true);</code></example>
        /// <param name="showPrintDialog">When true shows the print dialog.</param>
        /// <param name="showPrintProgressDialog">When true shows a print progress dialog.</param>
        /// <param name="usePrintingThread"> When true any paging occurs at the time of printing, this is important for experiences like loading dialogs.
        /// When false, the paging of the report happens prior to showing the print progress dialog, meaning it will take longer to show the progress dialog.
        /// Default is true</param>
        /// <returns>Returns true if printing was successful.</returns>
        public bool Print(bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
        {
            // Throws while a report exists that has not finished loading. With no report the check
            // passes. The result is false when there is no print service or it cannot print;
            // because of short-circuit evaluation, Print is then never called.
            if (_viewerModel != null && _viewerModel.Report != null && _viewerModel.Report.LoadState != LoadState.Completed)
            {
                throw new InvalidOperationException(Resources.PrintInvalidOperation);
            }

            var printService = _context.ServiceContainer.GetService<IPrintService>();

            return _viewerModel != null && printService != null && printService.CanPrint &&
                   printService.Print(_viewerModel.Document, _viewerModel.Report, _context, showPrintDialog, showPrintProgressDialog, usePrintingThread);
        }

        /// <summary>
        /// Prints the report.
        /// </summary>
        /// <param name="settings">Print settings</param>
        /// <returns>Returns true if printing was successful.</returns>
        public bool Print(PrintingSettings settings)
        {
            // Same loading check and service lookup as the flag-based overload, but the caller's
            // settings go to the print service.
            if (_viewerModel != null && _viewerModel.Report != null && _viewerModel.Report.LoadState != LoadState.Completed)
            {
                throw new InvalidOperationException(Resources.PrintInvalidOperation);
            }

            var printService = _context.ServiceContainer.GetService<IPrintService>();

            return _viewerModel != null && printService != null && printService.CanPrint &&
                   printService.Print(_viewerModel.Document, _viewerModel.Report, _context, settings);
        }

        /// <summary>
        /// This function is used to load the specified data from the stream. This stream can be Rpx, Rdlx or Rpt file
        /// </summary>
        /// <param name="stream">Data stream.</param>
        /// <param name="format">A file format that identifies the document format.</param>
        public void LoadDocument(Stream stream, DocumentFormat format)
        {
            // Wraps the stream and its format in a loader and takes the common loading path.
            LoadDocument((IDocumentLoader)new StreamDocumentLoader(stream, format));
        }

        /// <summary>
        /// This function is used to load the report from a static file.
        /// </summary>
        /// <param name="filePath">The path of the file to load.</param>
        public void LoadDocument(string filePath)
        {
            // Wraps the path in a FileInfo-based loader. The FileInfo constructor rejects an empty
            // or invalid path before any loading starts.
            LoadDocument((IDocumentLoader)new FileDocumentLoader(new FileInfo(filePath)));
        }

        /// <summary>
        /// Initiates load of the document described by the <c>parameter</c> object.
        /// </summary>
        /// <param name="parameter">An object providing access to the document.</param>
        public void LoadDocument(IDocumentLoader parameter)
        {
            // Every LoadDocument overload ends in ViewerApi; its load state changes drive the
            // RefreshReport and LoadCompleted events.
            _api.LoadDocument(parameter);
        }

        /// <summary>
        /// Provide PageDocument object
        /// </summary>
        /// <param name="pageDocument">the document descriptor</param>
        public void LoadDocument(PageDocument pageDocument)
        {
            _api.LoadDocument(pageDocument);
        }

        /// <summary>
        /// Provide PageReport object
        /// </summary>
        /// <param name="pageReport">the PageReport descriptor</param>
        public void LoadDocument(PageReport pageReport)
        {
            _api.LoadDocument(pageReport);
        }

        /// <summary>
        /// Provide SectionReport object
        /// </summary>
        /// <param name="report">the instance of SectionReport</param>
        public void LoadDocument(SectionReport report)
        {
            _api.LoadDocument(report);
        }

        /// <summary>
        /// Provide SectionDocument object
        /// </summary>
        /// <param name="document">the document descriptor</param>
        public void LoadDocument(SectionDocument document)
        {
            _api.LoadDocument(document);
        }

        /// <summary>
        /// Sets the parameter values and updates the corresponding values in document.
        /// </summary>
        /// <param name="parameters">Paramater values to set.</param>
        public void SetParametersValues(IEnumerable<IParameter> parameters)
        {
            // Passes the parameter values to the model, which applies them to the document.
            _viewerModel.SetParameters(parameters);
        }

        #region User events

        /// <summary>
        /// This event occurs when [REFRESH button is clicked].
        /// </summary>
        public event EventHandler RefreshReport;

        /// <summary>
        /// Raised from the Errors listener with the latest entry of Error severity, always after
        /// RefreshReport for that load.
        /// </summary>
        public event EventHandler<ErrorInfo> ErrorOccured;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use RefreshReport instead")]
        public event Action RefreshReportEvent;


        /// <summary>
        /// This event occurs when [Action execute].
        /// </summary>
        public event EventHandler<ActionEventArgs> Action;

        /// <summary>
        /// This event occurs when [the Search button is clicked and the search result is] has happened.
        /// </summary>
        public event FindEventHandler Find;



        /// <summary>
        /// Raised by the model's OnAction command for hyperlink actions only. A subscriber sets
        /// Handled to tell the model the link was dealt with.
        /// </summary>
        public event HyperLinkEventHandler HyperLink;

        /// <summary>
        /// This event occurs when the zoom ratio value [Zoom] changes.
        /// </summary>
        public event ZoomChangedEventHandler ZoomChanged;

        /// <summary>
        /// Raised when a non-null document has finished loading, through ViewerApi.OnLoadCompleted
        /// and RaiseLoadCompleted.
        /// </summary>
        public event GrapeCity.ActiveReports.Core.Document.LoadCompletedEventHandler LoadCompleted;


        /// <summary>
        /// This event occurs when the mouse clicks and selects an item [TableOfContents Selection] in the position.
        /// </summary>
        public event TreeViewEventHandler TableOfContentsAfterSelect
        {
            // Adds and removes handlers directly on the sidebar view's table-of-contents event;
            // this control stores none itself.
            add { _sidebarView.TocAfterSelect += value; }
            remove { _sidebarView.TocAfterSelect -= value; }
        }

        /// <summary>
        /// This event occurs when the left or right mouse button is clicked in the Directory of Contents pane [TableOfContents].
        /// </summary>
        public event EventHandler TableOfContentsClick
        {
            // Adds and removes handlers directly on the sidebar view's click event.
            add { _sidebarView.TocClick += value; }
            remove { _sidebarView.TocClick -= value; }
        }


        /// <summary>
        /// Raised whenever the active sidebar pane changes, alongside the Sidebar's own
        /// SelectedIndexChanged.
        /// </summary>
        [Obsolete("Use Sidebar.SelectedIndexChanged")]
        public event EventHandler TableOfContentsSelectedIndexChanged;
        #endregion

        /// <summary>
        /// DocumentActionHandler calls this for each document action. A handler that sets Cancel
        /// makes ProcessAction return true to the model.
        /// </summary>
        protected virtual void OnAction(object sender, ActionEventArgs e)
        {
            Action?.Invoke(sender, e);
        }

        /// <summary>
        /// Layout is suspended so the theme change applies in one pass. The Modern theme uses white
        /// backgrounds, and every other theme uses the system control color. In both branches the
        /// find dialog is disposed, rebuilt for the new theme and bound again to the same
        /// FindDialog view model, so its state is kept.
        /// </summary>
        private void SwitchUITheme()
        {
            SuspendLayout();

            if (_viewerModel.UITheme == UITheme.Modern)
            {
                displayAreaSplitContainer.BackColor = Color.White;
                toolStripContainer1.TopToolStripPanel.BackColor = Color.White;
                _touchModeToolstrip.SetMode(_viewerModel.UITheme, _viewerViewModel.Toolbar);
                mainToolstrip.SetMode(_viewerModel.UITheme);
                _findDialog.Dispose();
                _findDialog = new FindDialogForm(_viewerModel.UITheme) { OwnerControl = this };
                _findDialog.BindToModel(_viewerViewModel.FindDialog);

                _sidebarView.SetMode(_viewerModel.UITheme);
            }
            else
            {
                _findDialog.Dispose();
                _findDialog = new FindDialogForm(_viewerModel.UITheme) { OwnerControl = this };
                _findDialog.BindToModel(_viewerViewModel.FindDialog);

                displayAreaSplitContainer.BackColor = SystemColors.Control;
                toolStripContainer1.TopToolStripPanel.BackColor = SystemColors.Control;
                mainToolstrip.SetMode(_viewerModel.UITheme);
                _touchModeToolstrip.SetMode(_viewerModel.UITheme, _viewerViewModel.Toolbar);
                _sidebarView.SetMode(_viewerModel.UITheme);
            }

            ResumeLayout();
        }

        /// <summary>
        /// Shows exactly one toolstrip. Utility.ToBool resolves TouchMode together with
        /// IsTouchSupported into a yes/no. The chosen strip moves to the left edge, and both
        /// splitters take the matching width, for example 20 pixels in touch mode and 4 otherwise.
        /// </summary>
        private void SwitchTouchMode()
        {
            SuspendLayout();

            var useTouchMode = Utility.ToBool(TouchMode, IsTouchSupported);
            var current = useTouchMode ? _touchModeToolstrip : (Control)mainToolstrip;
            var hide = useTouchMode ? mainToolstrip : (ToolStrip)_touchModeToolstrip;

            hide.Visible = false;
            current.Left = 0;
            current.Visible = true;

            displayAreaSplitContainer.SplitterWidth = _reportPanesContainer.SplitterWidth = useTouchMode ? TouchModeSplitterWidth : MouseModeSplitterWidth;
            ResumeLayout();
        }

        /// <summary>
        /// Passed to ViewerApi as its refresh callback. Outside design mode it redraws both
        /// toolstrips, and each context menu that is set.
        /// </summary>
        private void RefreshToolbar()
        {
            if (DesignMode)
            {
                return;
            }
            mainToolstrip.Refresh();
            if (ContextMenuStrip != null)
            {
                ContextMenuStrip.Refresh();
            }
            _touchModeToolstrip.Refresh();
            if (TouchContextMenuStrip != null)
            {
                TouchContextMenuStrip.Refresh();
            }
        }

        public ViewerToolbar TouchModeToolbar { get; private set; }

        /// <summary>
        /// Stored in the view model, which the toolbars are bound to.
        /// </summary>
        [DefaultValue(TouchModeButtonVisibility.Auto)]
        [DescriptionRes("Desc_Viewer_TouchModeButtonVisibility")]
        public TouchModeButtonVisibility TouchModeButtonVisibility
        {
            get => _viewerViewModel.TouchModeButtonVisibility;
            set => _viewerViewModel.TouchModeButtonVisibility = value;
        }

        /// <summary>
        /// Stored in the model. Its listener calls SwitchTouchMode, so setting it swaps the
        /// toolstrip and the splitter widths.
        /// </summary>
        [DefaultValue(TouchMode.False)]
        [DescriptionRes("Desc_Viewer_TouchMode")]
        public TouchMode TouchMode { get { return _viewerModel.TouchMode; } set { _viewerModel.TouchMode = value; } }

        /// <summary>
        /// May be null. WndProc then drops touch-initiated context-menu requests instead of showing
        /// a menu.
        /// </summary>
        [Browsable(false)]
        public ToolStripDropDown TouchContextMenuStrip { get; set; }

        /// <summary>
        /// Navigation history exposed by the model.
        /// </summary>
        [Browsable(false)]
        public IHistoryApi History => _viewerModel.History;

        /// <summary>
        /// Displays the sidebar and its associated panels. The sidebar itself contains sidebar tabs (panels), properties to control display state and design.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Sidebar Sidebar => _sidebarApi;

        /// <summary>
        /// Same object as Sidebar.TocPanel.
        /// </summary>
        [Browsable(false)]
        public TocPanel TableOfContents => _sidebarApi.TocPanel;

        /// <summary>
        /// Wraps the mouse-mode toolstrip; assigned once in the constructor.
        /// </summary>
        public ViewerToolbar Toolbar { get; private set; }
        #region Properties

        /// <summary>
        /// Gets/Sets a value indicating whether the splitter between the report panes can be moved.
        /// </summary>
        [DefaultValue(true)]
        [DescriptionRes("Desc_Viewer_AllowSplitter")]
        public bool AllowSplitter
        {
            // The inverse of IsSplitterFixed on the report-pane splitter. Dashboard mode also
            // writes that flag.
            get { return !_reportPanesContainer.IsSplitterFixed; }
            set { _reportPanesContainer.IsSplitterFixed = !value; }
        }

        /// <summary>
        /// Retrieves the number of the current page. The number value is 1-based.
        /// </summary>
        [Browsable(false)]
        public int CurrentPage
        {
            // Converts between the pane's 0-based nullable index and a 1-based number. No page
            // gives 0, and setting 0 clears the index; for example, setting 3 stores index 2.
            // Other values are passed on without a range check here.
            get { return _viewerModel.CurrentPane.CurrentPageIndex != null ? _viewerModel.CurrentPane.CurrentPageIndex.Value + 1 : 0; }
            set { _viewerModel.CurrentPane.CurrentPageIndex = value != 0 ? value - 1 : (int?)null; }
        }

        /// <summary>
        /// Set or get the view mode of the Viewer control.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(false)]
        public bool GalleyMode
        {
            get
            {
                // Reads the flag from the loaded report. The setter only runs the galley-mode
                // command when the requested value differs from the current one, because Execute
                // carries no target value.
                return _viewerModel.Report.GalleyMode;
            }
            set
            {
                if (GalleyMode == value)
                {
                    return;
                }

                if (_viewerViewModel.Toolbar.SetGalleyMode.CanExecute(null))
                {
                    _viewerViewModel.Toolbar.SetGalleyMode.Execute(null);
                }
            }
        }

        /// <summary>
        /// Set or get the double mode rendering of the Viewer control.
        /// </summary>
        [DefaultValue(false)]
        [DescriptionRes("Desc_Viewer_SplitView")]
        public bool SplitView
        {
            // A non-zero splitter distance means the secondary pane is visible. Turning it on puts
            // the splitter at half the container's width (vertical) or height (horizontal), using
            // integer division; for example, 801 pixels gives 400. Turning it off moves it to 0.
            get { return _reportPanesContainer.SplitterDistance != 0; }
            set
            {
                if (value)
                {
                    var size = _reportPanesContainer.Orientation == Orientation.Vertical ? _reportPanesContainer.ClientSize.Width : _reportPanesContainer.ClientSize.Height;

                    _reportPanesContainer.SplitterDistance = (int)((size / 2));
                }
                else
                {
                    _reportPanesContainer.SplitterDistance = 0;
                }
            }
        }

        /// <summary>
        /// Sets and gets zoom percentage when the document is shown.
        /// Negative value means dependence on context (fit page - choose 
        /// minimal scale, which fits the whole page or fit width - choose minimal
        /// scale which fits width of the page - in both single and multi page modes).
        /// Setting negative value means setting ZoomMode to FitPage(-2) or ZomMode to FitWidth(-1) 
        /// mode, setting non-negative value means setting ZoomMode to Free and setting Zoom directly.
        /// Getting Zoom value returns negative value in case of fit zoom modes (-2 depends on page, -1 depends on 
        /// whole document) and positive value in case of Free zoom mode. 
        /// </summary>
        [DefaultValue(1f)]
        [DescriptionRes("Desc_Viewer_Zoom")]
        public float Zoom
        {
            // Maps fit modes to sentinels: FitWidth gives -1 and FitPage gives -2. Free and
            // FitGrid return the pane's actual zoom value, and any other mode throws.
            get
            {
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
            // Throws when the pane scrolls page by page. -1 and -2 run the toolbar's zoom-mode
            // command, and any positive value switches to Free with that value, for example 1.5.
            // Zero and other negatives, such as -3, throw.
            set
            {
                var pane = _viewerModel.CurrentPane;
                if (pane.IsPagedScrolling)
                {
                    throw new InvalidOperationException(Resources.ZoomIsNotEnabled);
                }

                if (value == -1)
                {
                    _viewerViewModel.Toolbar.SetZoomMode.Execute(ZoomMode.FitWidth);
                    return;
                }

                if (value == -2)
                {
                    _viewerViewModel.Toolbar.SetZoomMode.Execute(ZoomMode.FitPage);
                    return;
                }

                if (value > 0)
                {
                    pane.ZoomMode = ZoomMode.Free;
                    pane.ZoomValue = value;
                    return;
                }

                throw new ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// Gets/Sets the type of the view.
        /// </summary>
        [DefaultValue(ViewType.SinglePage)]
        [DescriptionRes("Desc_Viewer_ViewType")]
        public ViewType ViewType
        {
            get
            {
                // Reads the current pane's view type. The setter goes through the toolbar command
                // and passes the current row and column counts with the new type.
                return _viewerModel.CurrentPane.ViewType;
            }
            set
            {
                _viewerViewModel.Toolbar.SetViewType.Execute(new ViewTypeParameters(value, MultiplePageRows, MultiplePageCols));
            }
        }

        /// <summary>
        /// Gets/Sets the background color for the pages.
        /// </summary>
        [DescriptionRes("Desc_Viewer_PagesBackColor")]
        [ColorDefaultValue(null)]
        public Color PagesBackColor
        {
            // Converted through ARGB in both directions, so the alpha channel is kept.
            get { return _viewerModel.PagesBackColor.ToSystem(); }
            set { _viewerModel.PagesBackColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets/Sets a value indicating if the report pages scrollbars are turned on.
        /// </summary>
        [DefaultValue(true)]
        [DescriptionRes("Desc_Viewer_ScrollEnabled")]
        public bool ScrollbarEnabled
        {
            // Stored in the model; it turns the report pane scrollbars on or off.
            get
            {
                return _viewerModel.ScrollbarEnabled;
            }
            set { _viewerModel.ScrollbarEnabled = value; }
        }

        /// <summary>
        /// Gets/Sets the text color for the hyperlinks.
        /// </summary>
        [DescriptionRes("Desc_Viewer_HyperLinkForeColor")]
        [ColorDefaultValue("Blue")]
        public Color HyperlinkForeColor
        {
            // Applied to hyperlinks only when UseHyperlinkSettings is true, according to its
            // description.
            get { return _viewerModel.HyperlinkForeColor.ToSystem(); }
            set { _viewerModel.HyperlinkForeColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets/Sets the background color for the hyperlinks.
        /// </summary>
        [DescriptionRes("Desc_Viewer_HyperLinkBackColor")]
        [ColorDefaultValue("Transparent")]
        public Color HyperlinkBackColor
        {
            get { return _viewerModel.HyperlinkBackColor.ToSystem(); }
            set { _viewerModel.HyperlinkBackColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets/Sets a value indicating if the hyperlinks are underllined.
        /// </summary>
        [DefaultValue(true)]
        [DescriptionRes("Desc_Viewer_HyperLinkUnderline")]
        public bool HyperlinkUnderline
        {
            get { return _viewerModel.HyperlinkUnderline; }
            set { _viewerModel.HyperlinkUnderline = value; }
        }

        /// <summary>
        /// Gets/Sets a value indicating if the hyperlink settings are used.
        /// </summary>
        [DefaultValue(true)]
        [DescriptionRes("Desc_Viewer_UseHyperlinkSettings")]
        public bool UseHyperlinkSettings
        {
            get { return _viewerModel.UseHyperlinkSettings; }
            set { _viewerModel.UseHyperlinkSettings = value; }
        }

        /// <summary>
        /// Gets/Sets a value indicating printing behavior.
        /// </summary>
        [DefaultValue(PrintingSettings.ShowPrintDialog | PrintingSettings.ShowPrintProgressDialog | PrintingSettings.UsePrintingThread)]
        [DescriptionRes("Desc_Viewer_PrintingSettings")]
        [Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
        public PrintingSettings PrintingSettings
        {
            // Stored in the model. The constructor may already have added a dialog-style flag from
            // the configuration.
            get { return _viewerModel.PrintingSettings; }
            set { _viewerModel.PrintingSettings = value; }
        }

        /// <summary>
        /// Gets/Sets multiple page rows.
        /// </summary>
        [DefaultValue(2)]
        [DescriptionRes("Desc_Viewer_MultiplePagesRows")]
        public int MultiplePageRows
        {
            // Applies to the current pane only. Values below 1 throw; for example, 0 is rejected
            // and 4 is stored.
            get { return _viewerModel.CurrentPane.RowsCount; }
            set
            {
                if (value > 0)
                {
                    _viewerModel.CurrentPane.RowsCount = value;
                    return;
                }

                throw new ArgumentOutOfRangeException("value", value, Resources.InvalidPositiveInteger);
            }
        }

        /// <summary>
        /// DEPRECATED use MultiplePageRows!
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use MultiplePageRows")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MultiPageRows
        {
            // Old name kept for compatibility; forwards to MultiplePageRows with the same check.
            get { return MultiplePageRows; }
            set { MultiplePageRows = value; }
        }

        [DescriptionRes("Desc_Viewer_AnnotationDropDownVisible"), DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AnnotationDropDownVisible
        {
            // Stored in the view model, which the toolbar binds to.
            get => _viewerViewModel.AnnotationDropDownVisible;
            set => _viewerViewModel.AnnotationDropDownVisible = value;
        }

        [DefaultValue(true)]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Use AnnotationDropDownVisible property instead")]
        public bool AnnotationToolbarVisible
        {
            // Old name that forwards to AnnotationDropDownVisible.
            get => AnnotationDropDownVisible; set => AnnotationDropDownVisible = value;
        }

        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DescriptionRes("Desc_Viewer_MouseModeButtonsVisible")]
        public bool MouseModeButtonsVisible
        {
            // Stored in the view model that drives the toolbar buttons.
            get => _viewerViewModel.MouseModeButtonsVisible;
            set => _viewerViewModel.MouseModeButtonsVisible = value;
        }

        [Browsable(false)]
        public bool CanExport
        {
            get
            {
                // False after disposal. Otherwise a current page must exist (CurrentPage above 0)
                // and ViewerApi must allow export.
                if (_isDisposed)
                {
                    return false;
                }

                return CurrentPage > 0 && _api.CanExport;
            }
        }

        [Obsolete("Use the \"OpenedReport\" property")]
        public bool IsFplDocumentOpened()
        {
            // Asks the view model whether the open document is of the FPL kind.
            return _viewerViewModel.IsFplDocumentOpened();
        }

        [DefaultValue(false)]
        [Browsable(false)]
        public bool AutoBackgroundColor
        {
            // Stored in the model; not shown in the property grid.
            get { return _viewerModel.AutoBackgroundColor; }
            set { _viewerModel.AutoBackgroundColor = value; }
        }

        /// <summary>
        /// Description of the report currently open, supplied by the view model.
        /// </summary>
        public OpenedReport OpenedReport => _viewerViewModel.OpenedReport;

        /// <summary>
        /// Gets/Sets multiple page cols.
        /// </summary>
        [DefaultValue(3)]
        [DescriptionRes("Desc_Viewer_MultiplePagesCols")]
        public int MultiplePageCols
        {
            // Applies to the current pane only. Values below 1 throw, the same as
            // MultiplePageRows.
            get { return _viewerModel.CurrentPane.ColumnsCount; }
            set
            {
                if (value > 0)
                {
                    _viewerModel.CurrentPane.ColumnsCount = value;
                    return;
                }

                throw new ArgumentOutOfRangeException("value", value, Resources.InvalidPositiveInteger);
            }
        }

        /// <summary>
        /// DEPRECATED use MultiplePageCols!
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use MultiplePageCols")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MultiPageCols
        {
            // Old name kept for compatibility; forwards to MultiplePageCols.
            get { return MultiplePageCols; }
            set { MultiplePageCols = value; }
        }

        /// <summary>
        /// Gets/Sets a value indicating whether the page will be repositioned.
        /// </summary>
        [DefaultValue(false)]
        [DescriptionRes("Desc_Viewer_RepositionPage")]
        public bool RepositionPage
        {
            // Stored in the model, which decides how pages are repositioned.
            get { return _viewerModel.RepositionPage; }
            set { _viewerModel.RepositionPage = value; }
        }

        /// <summary>
        /// Gets/Sets the text color for search results.
        /// </summary>
        [DescriptionRes("Desc_Viewer_SearchResultForeColor")]
        [ColorDefaultValue(128, "DarkBlue")]
        public Color SearchResultsForeColor
        {
            // Converted through ARGB, so a semi-transparent default keeps its alpha.
            get { return _viewerModel.SearchResultForeColor.ToSystem(); }
            set { _viewerModel.SearchResultForeColor = ToGcColor(value); }
        }

        /// <summary>
        /// Gets/Sets the background color for search results.
        /// </summary>
        [DescriptionRes("Desc_Viewer_SearchResultBackColor")]
        [ColorDefaultValue(128, "Blue")]
        public Color SearchResultsBackColor
        {
            get { return _viewerModel.SearchResultBackColor.ToSystem(); }
            set { _viewerModel.SearchResultBackColor = ToGcColor(value); }
        }

        [Category("Behavior")]
        [DefaultValue(TargetView.Primary)]
        [DescriptionRes("Desc_Viewer_TargetView")]
        public TargetView TargetView
        {
            // The getter reports which pane the model has selected. The setter activates the
            // chosen pane, and any value other than Primary or Secondary throws. Dashboard mode
            // forces the primary pane through IsPrimaryPaneSelected.
            get { return _viewerModel.IsPrimaryPaneSelected ? TargetView.Primary : TargetView.Secondary; }
            set
            {
                switch (value)
                {
                    case TargetView.Primary:
                        _viewerModel.PrimaryPane.IsActive = true;
                        break;
                    case TargetView.Secondary:
                        _viewerModel.SecondaryPane.IsActive = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }

        /// <summary>
        /// Gets/Sets Report page offset. Page offset means that instead of showing page number PageIndex
        /// viewer will show page number: PageIndex + PageOffset. Page offset property is applicable only for
        /// Single page view type.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Point PageOffset
        {
            // Reads as Point.Empty unless the current pane is in single-page view. The setter
            // writes the offset regardless of view type.
            get { return _viewerModel.CurrentPane.ViewType == ViewType.SinglePage ? _viewerModel.CurrentPane.PageOffset.ToSystemI() : Point.Empty; }
            set { _viewerModel.CurrentPane.PageOffset = value.ToPoint(); }
        }

        /// <summary>
        /// Gets this viewer instance.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Viewer ReportViewer { get { return this; } }

        /// <summary>
        /// Retrieves the ActiveReports.Document.SectionDocument object. You can use this property to access pages or bookmarks.
        /// </summary>
        /// <returns>
        /// Returns the document object being displayed.
        /// </returns>
        [Category("Viewer"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SectionDocument Document
        {
            // Gets and sets the section document through ViewerApi.
            get { return _api.Document; }
            set { _api.Document = value; }
        }

        /// <summary>
        /// Gets/Sets mouse mode.
        /// </summary>
        [DefaultValue(MouseMode.Pan)]
        [DescriptionRes("Desc_Viewer_MouseMode")]
        public MouseMode MouseMode
        {
            // Per-pane setting: it reads and writes only the current pane.
            get { return _viewerModel.CurrentPane.MouseMode; }
            set { _viewerModel.CurrentPane.MouseMode = value; }
        }

        /// <summary>
        /// Gets/Sets a value indicating scrolling mode.
        /// </summary>
        [DefaultValue(ScrollingMode.Continuous)]
        [DescriptionRes("Desc_Viewer_ScrollingMode")]
        public ScrollingMode ScrollingMode
        {
            // Per-pane setting on the current pane. Paged scrolling makes the Zoom setter throw.
            get { return _viewerModel.CurrentPane.ScrollingMode; }
            set { _viewerModel.CurrentPane.ScrollingMode = value; }
        }

        /// <summary>
        /// Gets/Sets view UI theme.
        /// </summary>
        [DefaultValue(UITheme.Modern)]
        [DescriptionRes("Desc_Viewer_UITheme")]
        public UITheme UITheme
        {
            // Setting it triggers SwitchUITheme through the model's UITheme listener.
            get { return _viewerModel.UITheme; }
            set { _viewerModel.UITheme = value; }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Not used anymore")]
        public int TabTitleLength { get; set; }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Not used anymore")]
        public DisplayUnits DisplayUnits { get; set; }

        /// <summary>
        /// Read lazily by the model through the delegate set in the constructor.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool RunningInsideVisualStudio { get; set; }
        #endregion

        #region Export

        public void Export(GrapeCity.ActiveReports.Export.IDocumentExport filter, FileInfo file)
        {
            // An empty page range is passed on; ViewerApi decides what it means.
            Export(filter, file, string.Empty);
        }

        public void Export(GrapeCity.ActiveReports.Export.IDocumentExport filter, FileInfo file, string pageRange)
        {
            // Export to a file goes through ViewerApi with the given page range.
            _api.Export(filter, file, pageRange);
        }

        public void Export(GrapeCity.ActiveReports.Export.IDocumentExport filter, Stream stream)
        {
            // An empty page range is passed on, as in the file overload.
            Export(filter, stream, string.Empty);
        }

        public void Export(GrapeCity.ActiveReports.Export.IDocumentExport filter, Stream stream, string pageRange)
        {
            // Export to a stream goes through ViewerApi with the given page range.
            _api.Export(filter, stream, pageRange);
        }

        public void Render(GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension extension, GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamProvider streamProvider, NameValueCollection settings)
        {
            // Passes the rendering extension, output stream provider and settings to ViewerApi.
            _api.Render(extension, streamProvider, settings);
        }

        #endregion

        #region Internal Members

        /// <summary>
        /// Exposes the API helper to other code in the same assembly.
        /// </summary>
        internal ViewerApi Api => _api;

        [Browsable(false)]
        public int PreviewPages
        {
            // Stored in ViewerApi, which uses it.
            get { return _api.PreviewPages; }
            set { _api.PreviewPages = value; }
        }

        [Browsable(false)]
        internal ViewerViewModel ViewModel => _viewerViewModel;

        /// <summary>
        /// The child views hand user input here, so the Viewer's own Click, mouse and key events
        /// fire for input that happened inside the panes.
        /// </summary>
        void IUserInputConsumer.ConsumeClick(EventArgs e)
        {
            OnClick(e);
        }

        void IUserInputConsumer.ConsumeDoubleClick(EventArgs e)
        {
            OnDoubleClick(e);
        }

        void IUserInputConsumer.ConsumeMouseUp(MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        void IUserInputConsumer.ConsumeMouseMove(MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        void IUserInputConsumer.ConsumeMouseDown(MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        void IUserInputConsumer.ConsumeKeyUp(KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        void IUserInputConsumer.ConsumeKeyPress(KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        void IUserInputConsumer.ConsumeKeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        /// <summary>
        /// Called for each search notification from the current document. It passes the result's
        /// validity and page index to Find subscribers.
        /// </summary>
        private void RaiseFind(SearchResult result)
        {
            if (Find != null)
            {
                Find(this, new FindEventArgs(result.IsValid, result.PageIndex));
            }
        }

        /// <summary>
        /// handled stays false when nobody subscribes. Otherwise it takes whatever the subscribers
        /// left in Handled.
        /// </summary>
        private void RaiseHyperLink(MouseButtons button, string hyperLink, out bool handled)
        {
            handled = false;
            if (HyperLink == null)
            {
                return;
            }
            var ea = new HyperLinkEventArgs(button, hyperLink);
            HyperLink(this, ea);
            handled = ea.Handled;
        }

        /// <summary>
        /// Sets the flag after notifying subscribers, whether or not anyone subscribed, so the
        /// later completion or error step knows refresh was already signalled.
        /// </summary>
        private void RaiseRefreshReport()
        {
            if (RefreshReport != null)
            {
                RefreshReport(this, EventArgs.Empty);
            }
            _refreshCalled = true;
        }

        /// <summary>
        /// Raises RefreshReport first if the current load has not signalled it, then clears the
        /// flag for the next load. For example, a load that fails before reaching InProgress still
        /// raises RefreshReport and then ErrorOccured.
        /// </summary>
        private void RaiseErrorOccured(ErrorInfo error)
        {
            if (!_refreshCalled)
            {
                RaiseRefreshReport();
            }
            _refreshCalled = false;
            if (ErrorOccured != null)
            {
                ErrorOccured(this, error);
            }
        }

        /// <summary>
        /// Same pairing as the error path: a load that passed through InProgress has already raised
        /// RefreshReport, so here only the flag is cleared before LoadCompleted; otherwise
        /// RefreshReport is raised first.
        /// </summary>
        private void RaiseLoadCompleted()
        {
            if (!_refreshCalled)
            {
                RaiseRefreshReport();
            }
            _refreshCalled = false;
            if (LoadCompleted != null)
            {
                LoadCompleted(this, new LoadCompletedEventArgs());
            }
        }

        /// <summary>
        /// Reports the current pane's zoom value as a double, unlike the Zoom property's fit-mode
        /// sentinels.
        /// </summary>
        private void RaiseZoomChanged(double zoom)
        {
            if (ZoomChanged != null)
            {
                ZoomChanged(this, new ZoomChangedEventArgs(zoom));
            }
        }

        /// <summary>
        /// Raised for every change of the active sidebar pane.
        /// </summary>
        private void RaiseTableOfContentsSelectedIndexChanged()
        {
            if (TableOfContentsSelectedIndexChanged != null)
            {
                TableOfContentsSelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Packs the color into one ARGB integer and rebuilds it as the viewer model's color type.
        /// Alpha is kept, so Transparent stays fully transparent.
        /// </summary>
        private static GrapeCity.Viewer.Common.Color ToGcColor(Color color)
        {
            return GrapeCity.Viewer.Common.Color.FromArgb(color.ToArgb());
        }

        /// <summary>
        /// Marks the model as running inside the flat designer, then restyles the error panel and
        /// the sidebar to match.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal void SetFlatDesignerStyle()
        {
            _viewerModel.IsRunningInsideFlatEUD = true;
            _errorPanel.SetFlatDesignerStyle();
            _sidebarView.SwitchToFlatStyle();
        }

        /// <summary>
        /// Runs the action and ignores only Win32Exception; any other exception reaches the caller.
        /// </summary>
        internal static void SafeWin32Call(Action action)
        {
            try
            {
                action();
            }
            catch (Win32Exception)
            {
            }
        }

        /// <summary>
        /// Gives focus to whichever view the primary pane currently shows.
        /// </summary>
        internal void FocusPrimaryView()
        {
            _primary.FocusVisibleView();
        }

        /// <summary>
        /// Returns -1 while the document does not know its page count, and the count once it is
        /// known.
        /// </summary>
        internal int GetPageCount()
        {
            if (_viewerModel.Document.PageCount == null)
            {
                return -1;
            }
            return _viewerModel.Document.PageCount.Value;
        }

        /// <summary>
        /// Returns the primary pane's single-page view control.
        /// </summary>
        internal Control GetPrimarySinglePageView()
        {
            return _primary.GetSinglePageView();
        }

        #endregion

        /// <summary>
        /// Builds the layout: toolStripContainer1 fills the control, its top panel holds both
        /// toolstrips, and its content panel holds displayAreaSplitContainer. The outer splitter's
        /// fixed Panel1 later takes the sidebar, and its Panel2 holds _reportPanesContainer. Layout
        /// stays suspended until every child is placed and resources are applied.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(Viewer));
            this.displayAreaSplitContainer = new TouchSplitContainer();
            this._reportPanesContainer = new TouchSplitContainer();
            this.toolStripContainer1 = new ToolStripContainer();
            this.mainToolstrip = new MainToolstrip();
            this._touchModeToolstrip = new TouchModeToolstrip();
            this.displayAreaSplitContainer.Panel2.SuspendLayout();
            this.displayAreaSplitContainer.SuspendLayout();
            this._reportPanesContainer.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // displayAreaSplitContainer
            // 
            resources.ApplyResources(this.displayAreaSplitContainer, "displayAreaSplitContainer");
            this.displayAreaSplitContainer.FixedPanel = FixedPanel.Panel1;
            this.displayAreaSplitContainer.Name = "displayAreaSplitContainer";
            this.displayAreaSplitContainer.Panel2.TabIndex = 0;
            this.displayAreaSplitContainer.Panel1.TabIndex = 1;
            this.displayAreaSplitContainer.Panel2.Controls.Add(this._reportPanesContainer);
            // 
            // _reportPanesContainer
            // 
            resources.ApplyResources(this._reportPanesContainer, "_reportPanesContainer");
            this._reportPanesContainer.Name = "_reportPanesContainer";
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.displayAreaSplitContainer);
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.mainToolstrip);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this._touchModeToolstrip);
            // 
            // mainToolstrip
            // 
            resources.ApplyResources(this.mainToolstrip, "mainToolstrip");
            this.mainToolstrip.Name = "mainToolstrip";
            // 
            // _touchModeToolstrip
            // 
            resources.ApplyResources(this._touchModeToolstrip, "touchModeToolstrip");
            this._touchModeToolstrip.Name = "touchModeToolstrip";
            // 
            // Viewer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "Viewer";
            this.displayAreaSplitContainer.Panel2.ResumeLayout(false);
            this.displayAreaSplitContainer.ResumeLayout(false);
            this._reportPanesContainer.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ResumeLayout(false);
        }

        #region Nested Types

        /// <summary>
        /// Event data for the Action event. Being a CancelEventArgs, it lets a handler set Cancel,
        /// which DocumentActionHandler returns to the model.
        /// </summary>
        public class ActionEventArgs : System.ComponentModel.CancelEventArgs
        {
            private readonly int _pageNumber;
            private readonly GrapeCity.Viewer.Common.Model.Interactivity.IAction _action;

            public int PageNumber { get { return _pageNumber; } }
            public GrapeCity.Viewer.Common.Model.Interactivity.IAction Action { get { return _action; } }

            /// <summary>
            /// Leaves Action null and PageNumber 0.
            /// </summary>
            public ActionEventArgs()
            {
            }

            /// <summary>
            /// Without a page, PageNumber is -1.
            /// </summary>
            public ActionEventArgs(GrapeCity.Viewer.Common.Model.Interactivity.IAction action)
            {
                _action = action;
                _pageNumber = -1;
            }

            public ActionEventArgs(GrapeCity.Viewer.Common.Model.Interactivity.IAction action, int pageNumber)
            {
                _action = action;
                _pageNumber = pageNumber;
            }

        }

        /// <summary>
        /// Registered with the model in the constructor. It turns document actions into Action
        /// events on the owning viewer.
        /// </summary>
        private sealed class DocumentActionHandler : GrapeCity.Viewer.Common.Model.Interactivity.IActionHandler
        {
            private readonly Viewer _viewer;

            public DocumentActionHandler(Viewer viewer)
            {
                _viewer = viewer;
            }

            /// <summary>
            /// Creates fresh event data for each action, so Cancel starts false, and returns
            /// whatever the Action handlers left in Cancel.
            /// </summary>
            public bool ProcessAction(GrapeCity.Viewer.Common.Model.Interactivity.IAction action)
            {
                var actionEventArgs = new ActionEventArgs(action);
                _viewer.OnAction(_viewer, actionEventArgs);
                return actionEventArgs.Cancel;
            }

            /// <summary>
            /// Returns false for every drillthrough action, without acting on it.
            /// </summary>
            public bool Drillthrough(GrapeCity.Viewer.Common.Model.Interactivity.DrillthroughAction action)
            {

                return false;
            }
        }

        /// <summary>
        /// Thin public wrapper around one of the viewer's toolstrips. Toolbar wraps the mouse-mode
        /// strip and TouchModeToolbar wraps the touch strip.
        /// </summary>
        [Browsable(false)]
        public class ViewerToolbar
        {
            private readonly ToolStrip _toolStrip;

            internal ViewerToolbar(ToolStrip toolStrip)
            {
                _toolStrip = toolStrip;
            }

            /// <summary>
            /// Old name that returns the same strip as ToolStrip.
            /// </summary>
            [Obsolete("Use ToolStrip property instead")]
            public ToolStrip MainBar => ToolStrip;


            public ToolStrip ToolStrip => _toolStrip;


            /// <summary>
            /// Marked obsolete as an error, so any use fails to compile; it returns null.
            /// </summary>
            [Obsolete("NavigationBar is deprecated", true)]
            public ToolStrip NavigationBar => null;

            /// <summary>
            /// Marked obsolete as an error, so any use fails to compile; it returns null.
            /// </summary>
            [Obsolete("MouseModeBar is deprecated, use MouseModeButtonsVisible instead", true)]
            public ToolStrip MouseModeBar => null;

            /// <summary>
            /// Reads and writes the wrapped strip's font. Viewer.OnFontChanged sets it for the
            /// mouse toolbar.
            /// </summary>
            [Browsable(false)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public Font Font
            {
                get
                {
                    return ToolStrip.Font;
                }
                set
                {
                    ToolStrip.Font = value;
                }
            }

            /// <summary>
            /// Fixed text, whichever strip is wrapped.
            /// </summary>
            public override string ToString()
            {
                return "ViewerToolbar";
            }

        }

        #endregion
    }
}
