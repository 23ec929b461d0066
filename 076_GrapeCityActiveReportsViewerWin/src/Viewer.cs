/*
 * Core of the WinForms report viewer control. The constructor builds the model, view model, API
 * and pane views that these members share. The license is mapped to a level. Context-menu and
 * gesture window messages are intercepted, and the panes are reconfigured when a dashboard is
 * shown. Toolbar shortcuts are routed, themes and the touch layout are switched, and public events
 * are raised from model changes so that RefreshReport precedes LoadCompleted or ErrorOccured.
 * Bindings and child objects are disposed once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Globalization;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.Viewer.WinformsSpecific;
using ControlType = GrapeCity.ActiveReports.Viewer.Win.Theming.ControlType;
using NativeMethods = GrapeCity.ActiveReports.Viewer.Win.Behaviors.NativeMethods;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// Viewer control for displaying a report.
    /// </summary>
    [LicenseProvider(typeof(GrapeCity.ActiveReports.Viewer.Win.Internal.ViewerLicenseProvider))]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(GrapeCity.ActiveReports.Viewer.Win.Properties.Resources), "resources.Viewer.bmp")]
    [LocalizedDescription("Desc_Viewer")]
    public partial class Viewer : UserControl, IUserInputConsumer, IObservableColorableControl
    {
        /// <summary>
        /// The primary pane sits in Panel2 of _reportPanesContainer, and the secondary pane sits in
        /// Panel1, which SplitView and dashboard mode collapse by setting SplitterDistance to 0.
        /// </summary>
        private readonly ReportPaneView _primary;
        private readonly ReportPaneView _secondary;
        private readonly SidebarView _sidebarView;
        /// <summary>
        /// Returns the same ViewerApi instance that the public properties delegate to.
        /// </summary>
        internal ViewerApi Api => _api;
        private readonly ViewerViewModel _viewerViewModel;
        /// <summary>
        /// Not readonly because SwitchUITheme disposes this dialog and replaces it on every theme
        /// change.
        /// </summary>
        private FindDialogForm _findDialog;
        private readonly ToolbarShortcutsStorage _toolbarShortcutStorage;
        private readonly WindowsApplicationContext _context;
        private readonly ViewerModel _viewerModel;
        private readonly Sidebar _sidebarApi;
        private readonly ViewerApi _api;
        private LicenseLevel LicenseLevel { get; set; }
        /// <summary>
        /// The constructor reads the new key first and falls back to this legacy key only when the
        /// new setting is null or empty.
        /// </summary>
        private const string legacyPrintDialogStyleKey = "PrintDialogStyle";
        private const string newPrintDialogStyleKey = "Viewer.PrintDialogStyle";

        /// <summary>
        /// Maps the validated license to a level; an unlicensed result is None before trial
        /// or pro flags are consulted.
        /// </summary>
        [Browsable(false)]
        private static LicenseLevel GetLicenseLevel(System.ComponentModel.License _license)
        {
            if (!EngineLicense.IsLicensed(_license))
            {
                return LicenseLevel.None;
            }

            var isLicensedPro = EngineLicense.IsProLicensed(_license);

            // Trial is checked before the plain levels, so a trial pro license yields
            // ProfessionalTrial, never Professional.
            if (EngineLicense.IsTrial(_license))
            {
                if (!isLicensedPro)
                {
                    return LicenseLevel.StandardTrial;
                }

                return LicenseLevel.ProfessionalTrial;
            }

            // Non-trial licenses: the pro flag alone picks Professional over Standard.
            if (!isLicensedPro)
            {
                return LicenseLevel.Standard;
            }

            return LicenseLevel.Professional;
        }

        /// <summary>
        /// Runs once before the first Viewer is used, registering ViewerStrings and the resource
        /// class with EmbeddedResourceManager so instances can read localized strings.
        /// </summary>
        static Viewer()
        {
            EmbeddedResourceManager.InjectTo(new[] { typeof(ViewerStrings), typeof(Properties.Resources) });
        }

        /// <summary>
        /// Gets or sets the visibility of tool strip.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal bool ToolStripVisibility
        {
            // Touches only the main toolstrip. SwitchTouchMode also sets Visible on both strips,
            // so a later mode change can override this value.
            get => mainToolstrip.Visible;
            set => mainToolstrip.Visible = value;
        }

        /// <summary>
        /// Colorable elements.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<ColorableElement> GetElements()
        {
            // Both leading entries are Viewer backgrounds: the first writes GrayedAreaColor and
            // the second PagesBackColor. The toolstrip panel's and find dialog's elements are
            // appended, and _findDialog is read at call time, so after a theme switch the new
            // dialog's elements are returned.
            return new[]
                {
                    new ColorableElement() { ControlType = ControlType.Viewer, ElementType = ElementType.Background, ApplyColor = (color) =>
                    {
                        _viewerModel.GrayedAreaColor = ToGcColor(color);
                    } },
                    new ColorableElement() { ControlType = ControlType.Viewer, ElementType = ElementType.Background, ApplyColor = (color) =>
                    {
                        _viewerModel.PagesBackColor = ToGcColor(color);
                    } }
                }.Concat(toolStripPanel1.GetComponentElements())
                 .Concat(_findDialog.GetComponentElements());
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<IColorableControl> GetChildControls()
        {
            // ContextMenuStrip must be null or implement IMouseModeContextMenu, or the cast
            // throws. The constructor installs a MouseModeContextMenu here.
            return new IColorableControl[]
            {
                _sidebarView, (IMouseModeContextMenu)ContextMenuStrip, mainToolstrip, _errorPanel, _findDialog
            };
        }

        /// <summary>
        /// Invoked with this viewer at the end of SwitchUITheme, after the theme's own colors are
        /// set, so colors applied by the handler come last.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// The constructor subscribes OnInvalidate here and Dispose removes it.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action ColorsChanged { get; set; }

        /// <summary>
        /// Keyboard-invoked context menus report the point as (-1, -1), so the handler tests for
        /// that before treating the point as a screen position.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_CONTEXTMENU = 0x007B;
            const int WM_GESTURENOTIFY = 0x011A;

            #region REPORTVIEWER-3215: Shifth + F10 return wrong mouse position

            if (m.Msg == WM_CONTEXTMENU)
            {
                System.Drawing.Point location = NativeMethods.GetPointFromLParam((int)m.LParam);

                // Shift+F10 or the applications key is pressed
                bool fromKeyboard = IsContextMenuLocationFromKeyboard(location);

                // A mouse right-click over the expanded sidebar returns without calling base, so
                // no viewer menu appears. Example: with SidebarWidth 200, a click at client X 150
                // is dropped, while one at X 250 continues.
                if (!fromKeyboard && !_viewerViewModel.SidebarCollapsed && this.PointToClient(location).X < _viewerViewModel.SidebarWidth)
                {
                    return;
                }

                //TouchMode ContextMenu
                if (IsMouseEventFromTouch)
                {
                    // Touch input with no touch menu is swallowed entirely, and the mouse-mode
                    // menu is not shown either.
                    if (TouchContextMenuStrip == null)
                    {
                        return;
                    }

                    // A keyboard-invoked menu has no real point, so the touch menu opens at the
                    // viewer's top-left corner in screen coordinates.
                    if (fromKeyboard)
                    {
                        location = this.PointToScreen(new System.Drawing.Point(0, 0));
                    }
                    TouchContextMenuStrip.Show(location);
                    // Returning skips base.WndProc, which keeps WinForms from also showing
                    // ContextMenuStrip. Mouse input falls through to base and shows that menu.
                    return;
                }
            }
            else if (m.Msg == WM_GESTURENOTIFY)
            {
                // A gesture closes whichever menus are open, and the message still reaches
                // base.WndProc below.
                if (TouchContextMenuStrip != null && TouchContextMenuStrip.Visible)
                {
                    TouchContextMenuStrip.Close();
                }
                if (ContextMenuStrip != null && ContextMenuStrip.Visible)
                {
                    ContextMenuStrip.Close();
                }
            }
            #endregion

            base.WndProc(ref m);
        }

        /// <summary>
        /// Acts only when entering dashboard mode. Leaving it restores neither galley mode, view
        /// type nor zoom. Zoom goes through the public setter, which rethrows an
        /// InvalidOperationException with the ZoomIsNotEnabled message.
        /// </summary>
        private void SetDashboardViewMode(bool isDashboard)
        {
            if (isDashboard)
            {
                if (_viewerViewModel.Toolbar.SetGalleyMode.CanExecute(null))
                {
                    _viewerViewModel.Toolbar.SetGalleyMode.Execute(null);
                }
                this.ViewType = ViewType.SinglePage;
                _viewerModel.CurrentPane.ZoomMode = ZoomMode.FitPage;
                this.Zoom = 1;
            }
        }

        /// <summary>
        /// Called by the constructor's IsDashboard and Document listeners. The primary pane is
        /// forced as the selection because the secondary one is hidden in dashboard mode.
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

        private void SetViewSplitterByDashboardMode(bool isDashboard)
        {
            if (isDashboard)
            {
                // A distance of 0 collapses the secondary pane, so SplitView reads false.
                _reportPanesContainer.SplitterDistance = 0;
            }
            // Leaving dashboard mode unfixes the splitter, so AllowSplitter reads true again even
            // if it was set to false earlier.
            _reportPanesContainer.IsSplitterFixed = isDashboard;
        }

        private void SetSecondaryViewByDashboardMode(bool isDashboard)
        {
            // The secondary pane is both disabled and hidden, so it takes no input while
            // collapsed. Both are restored when isDashboard is false.
            _secondary.Enabled = !isDashboard;
            _secondary.Visible = !isDashboard;
        }

        /// <summary>
        /// If a context menu is invoked via the keyboard,
        /// then the x and y are reported as -1
        /// </summary>
        /// <param name="location">The mouse location where the context menu has been poped up according to the message.</param>
        /// <returns>True if the x and y params are both -1, False otherwise.</returns>
        private static bool IsContextMenuLocationFromKeyboard(System.Drawing.Point location) => location.X == -1 && location.Y == -1;

        /// <summary>
        /// Set by RaiseRefreshReport and cleared by RaiseLoadCompleted and RaiseErrorOccurred, so
        /// each load or error is preceded by exactly one RefreshReport.
        /// </summary>
        private bool _refreshCalled;

        /// <summary>
        /// Assigned in CreateErrorPanel, which the constructor calls, hence not readonly.
        /// </summary>
        private ErrorPanel _errorPanel;

        /// <summary>
        /// Virtual so a derived type can replace the native query. WndProc reads it to choose the
        /// touch menu.
        /// </summary>
        internal virtual bool IsMouseEventFromTouch => NativeMethods.IsMouseEventFromTouch;

        /// <summary>
        /// Read by SwitchTouchMode and passed to both toolstrips' BindToModel in the constructor.
        /// </summary>
        internal virtual bool IsTouchSupported => NativeMethods.IsMultiTouchReady;

        private void CreateErrorPanel(WindowsApplicationContext context, ViewerModel viewerModel)
        {
            // Docked at the top and hidden until the Errors listener calls ShowError. The
            // HighlightSearchResult listener hides it again.
            _errorPanel = new ErrorPanel(context, viewerModel)
            {
                Dock = DockStyle.Top,
                Visible = false
            };
            // Needs _viewerViewModel, so the constructor calls this only after the view model
            // exists.
            _errorPanel.BindToModel(_viewerViewModel.ErrorPane);
            displayAreaSplitContainer.Panel2.Controls.Add(_errorPanel);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // The constructor sets Font before Toolbar is assigned, so this handler runs once with
            // Toolbar null. Only the main toolstrip follows the font.
            if (Toolbar != null)
            {
                Toolbar.Font = this.Font;
            }
        }

        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            // No shortcut for the key, or one without an action, goes straight to base.
            var shortcutCommand = _toolbarShortcutStorage.GetViewerShortcut(keyData);
            if (shortcutCommand != null)
            {
                if (shortcutCommand.Enable == false)
                {
                    // A disabled shortcut returns false without calling base, so the key is not
                    // treated as a command key here.
                    return false;
                }

                if (shortcutCommand.Action != null)
                {
                    shortcutCommand.Action.Invoke();
                    // Ctrl+F, T, P, C and V are reported handled after running. Other shortcuts
                    // still reach base.ProcessCmdKey after their action.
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

        private bool _isDisposed;

        protected override void Dispose(bool disposing)
        {
            // The flag is set before any work, so repeated or re-entrant calls return at once.
            // CanExport and OnInvalidate also read it.
            if (_isDisposed) return;
            _isDisposed = true;

            try
            {

                if (disposing)
                {
                    // Rendering is cancelled first, then bindings are disposed before the API,
                    // panes and view model they write to.
                    CancelRender();
                    ColorsChanged -= OnInvalidate;
                    Unsubscribe();
                    components?.Dispose();
                    _api?.Dispose();
                    _primary?.Dispose();
                    _secondary?.Dispose();
                    _findDialog?.Dispose();
                    _viewerViewModel?.Dispose();
                    _waitNotificationView?.Dispose();
                    toolStripPanel1?.Dispose();
                    if (TouchContextMenuStrip is TouchModeContextMenu tm)
                    {
                        tm.Unsubscribe();
                    }

                    if (ContextMenuStrip is MouseModeContextMenu mm)
                    {
                        mm.Unsubscribe();
                    }
                }
                // The catch below swallows any exception from the teardown above and from
                // base.Dispose.
                base.Dispose(disposing);
            }
            catch (Exception)
            {
                // ignore
            }
        }

        private void Unsubscribe()
        {
            // Disposes each binding token. The list is not cleared, but the Dispose guard keeps
            // this from running twice.
            foreach (var binding in _bindings)
            {
                binding.Dispose();
            }
        }

        [Browsable(false)]
        internal ViewerViewModel ViewModel => _viewerViewModel;

        private void OnInvalidate()
        {
            // Checks both the WinForms flag and the viewer's own flag, since _isDisposed is set
            // before base.Dispose runs. Invalidate(true) repaints child controls too.
            if (!IsDisposed && !_isDisposed)
            {
                Invalidate(true);
            }
        }

        private void SwitchUITheme()
        {
            SuspendLayout();
            // The Default theme uses white backgrounds. Any other theme uses SystemColors.Control,
            // and both branches reset the toolstrips and sidebar to the theme.
            if (_viewerModel.UITheme == UITheme.Default)
            {
                displayAreaSplitContainer.BackColor = System.Drawing.Color.White;
                toolStripPanel1.BackColor = System.Drawing.Color.White;
                _touchModeToolstrip.SetMode(_viewerModel.UITheme, _viewerViewModel.Toolbar);
                mainToolstrip.SetMode(_viewerModel.UITheme);
                // FindDialogForm takes its theme in its constructor, so the dialog is rebuilt on
                // each switch and rebound to the same FindDialog view model.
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
                toolStripPanel1.BackColor = SystemColors.Control;
                mainToolstrip.SetMode(_viewerModel.UITheme);
                _touchModeToolstrip.SetMode(_viewerModel.UITheme, _viewerViewModel.Toolbar);
                _sidebarView.SetMode(_viewerModel.UITheme);
            }
            ReApplyColors?.Invoke(this);
            ResumeLayout();
        }

        private void SwitchTouchMode()
        {
            SuspendLayout();
            // Picks which strip shows. Example: touch hides the main strip, shows the touch strip
            // and widens both splitters to 20 pixels. Mouse mode reverses the strips and uses 4
            // pixels.
            bool touchBarVisible = Utility.ToBool(TouchMode, IsTouchSupported);
            var oldToolStrip = touchBarVisible ? (ToolStrip)mainToolstrip : _touchModeToolstrip;
            var newToolStrip = touchBarVisible ? (Control)_touchModeToolstrip : mainToolstrip;
            oldToolStrip.Visible = false;

            const int MouseModeSplitterWidth = 4;
            const int TouchModeSplitterWidth = 20;
            displayAreaSplitContainer.SplitterWidth = _reportPanesContainer.SplitterWidth = touchBarVisible ? TouchModeSplitterWidth : MouseModeSplitterWidth;

            // Moves the shown strip to the start of the toolstrip panel row.
            newToolStrip.Left = 0;
            newToolStrip.Visible = true;
            ResumeLayout();
        }

        private void RefreshToolbar()
        {
            // Passed to ViewerApi as its toolbar refresh callback. It does nothing in design mode.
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

        internal void FocusPrimaryView()
        {
            this._primary.FocusVisibleView();
        }

        internal Control GetPrimarySinglePageView()
        {
            return this._primary.GetSinglePageView();
        }

        private void RaiseFind(SearchResult result)
        {
            if (Find != null)
            {
                // The event args carry only the result's validity and page index. This is raised
                // from the Document's NotifySearchResult listener.
                Find(this, new FindEventArgs(result.IsValid, result.PageIndex));
            }
        }

        private void RaiseHyperLink(MouseButtons button, string hyperLink, out bool handled)
        {
            // With no subscriber, handled stays false. The constructor's OnAction command copies
            // the value to the action args.
            handled = false;
            if (HyperLink == null) { return; }
            var arg = new HyperLinkEventArgs(button, hyperLink);
            HyperLink(this, arg);
            handled = arg.Handled;
        }

        private void RaiseRefreshReport()
        {
            // Raised when the report's LoadState changes to InProgress.
            RefreshReport?.Invoke(this, EventArgs.Empty);
            _refreshCalled = true;
        }

        private void RaiseErrorOccurred(ErrorInfo error)
        {
            // Example: a load starts and raises RefreshReport, setting the flag. A later error
            // skips a second refresh, clears the flag and raises ErrorOccured. An error with no
            // prior refresh raises RefreshReport first.
            if (!_refreshCalled)
            {
                RaiseRefreshReport();
            }
            _refreshCalled = false;
            ErrorOccured?.Invoke(this, error);
        }

        private void RaiseLoadCompleted()
        {
            // Same pairing as errors. ViewerApi.OnLoadCompleted invokes this once a non-null
            // document's report completes.
            if (!_refreshCalled)
            {
                RaiseRefreshReport();
            }
            _refreshCalled = false;
            LoadCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseZoomChanged(double zoom)
        {
            if (ZoomChanged != null)
            {
                ZoomChanged(this, new ZoomChangedEventArgs(zoom));
            }
        }

        private void RaiseTableOfContentsSelectedIndexChanged()
        {
            TableOfContentsSelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// These explicit interface methods call the UserControl base handlers, so input passed in
        /// by another component raises the viewer's own Click, mouse and key events.
        /// </summary>
        void IUserInputConsumer.ConsumeClick(EventArgs e)
        {
            base.OnClick(e);
        }

        void IUserInputConsumer.ConsumeDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
        }

        void IUserInputConsumer.ConsumeMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        void IUserInputConsumer.ConsumeMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        void IUserInputConsumer.ConsumeMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        void IUserInputConsumer.ConsumeKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        void IUserInputConsumer.ConsumeKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }

        void IUserInputConsumer.ConsumeKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
    }
}
