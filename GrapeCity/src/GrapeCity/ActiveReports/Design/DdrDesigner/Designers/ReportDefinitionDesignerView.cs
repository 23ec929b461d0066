/*
 * Hosts a report designer inside a control with three panels: design surface, script editor and
 * preview. A DesignerTabController switches between the panels, and a CustomLayoutContainer docked
 * at the bottom holds the tab buttons and the zoom slider. When the selected panel changes, the
 * preview viewer or the code editor is created on first use, a running preview is cancelled once
 * its panel is left, and the toolbox and command states are refreshed. EnsureReport builds a strip
 * of section or page tabs at the bottom of the designer panel for multi-section, dashboard or FPL
 * reports and registers its controller as ITabPagesService. Dispose unhooks every subscription
 * made by the constructor, the Viewer getter and EnsureReport.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using CurrentTabEventArgs = GrapeCity.ActiveReports.Design.Win.Internal.CurrentTabChangedEventArgs;
    using Action = System.Action;
    /// <summary>
    /// <see cref="UserControl"/> which represents Active Reports designer view.
    /// </summary>
    internal sealed class ReportDefinitionDesignerView : UserControl, IColorableControl
    {
        /// <summary>
        /// The designer given to the constructor; InitializeComponent docks it inside the designer
        /// panel, and it supplies the host, the mode, zooming and scrolling.
        /// </summary>
        private readonly ReportDefinitionDesigner _reportDefinitionDesigner;
        /// <summary>
        /// Created in InitializeComponent and set to null in Dispose, so members that may run after
        /// disposal check it for null first.
        /// </summary>
        private DesignerTabController _designerTabController;
        private Panel _pageDesigner;
        private Panel _pageScript;
        private Panel _pagePreview;
        private readonly IDesignerHost _designerHost;
        /// <summary>
        /// Created only by the Viewer getter; IsReportViewerInitialized reports whether that has
        /// happened.
        /// </summary>
        private CorePreview _viewer;
        /// <summary>
        /// Resolved from the host on first use and cached by CommandsStatusService.
        /// </summary>
        private ICommandStateNotifier _commandStatusService;
        private CustomLayoutContainer _customLayoutContainer;
        private CoreNotificationService _notificationService;
        /// <summary>
        /// Rebuilt on every EnsureReport call that gets past its report check; the previous
        /// instance is disposed at that point.
        /// </summary>
        private BaseTabController _tabController;
        private readonly SizeF _initialScaleDimensions;
        private bool _previewTabVisible;
        private bool _scriptTabVisible;
        /// <summary>
        /// Set on the first visit to the script panel, so the code editor view is added to that
        /// panel at most once.
        /// </summary>
        private bool _codeEditorViewCreated;
        private Designer _designerControl;

        #region Events
        
        /// <summary>
        /// Raised when the section or page tab controller starts changing its index, with this view
        /// as the sender.
        /// </summary>
        internal event EventHandler SelectedPageChanging;

        internal event EventHandler SelectedPageChanged;

        /// <summary>
        /// Raised for every panel selection except an index of -1, before the preview or code
        /// editor is touched.
        /// </summary>
        internal event EventHandler<CurrentTabEventArgs> SelectedTabChanged;

        #endregion

        /// <summary>
        /// holds references to all disposable possible objects.
        /// </summary>
        private DisposableList _disposables = new DisposableList();
        /// <summary>
        /// Both flags default to true and are read in OnLayout to decide which tab buttons and
        /// whether the bottom container are shown.
        /// </summary>
        private bool _reportTabsVisible = true;
        private bool _reportTabsPanelVisible = true;

        /// <summary>
        /// Creates new instance of the <see cref="ReportDefinitionDesignerView"/> class.
        /// </summary>
        public ReportDefinitionDesignerView(ReportDefinitionDesigner designer)
        {
            _reportDefinitionDesigner = designer;
            _designerHost = designer.DesignerHost;

            // The designer and host fields must be set before this call because
            // InitializeComponent uses them; the subscription below needs the tab controller this
            // call creates.
            InitializeComponent();

            _initialScaleDimensions = AutoScaleDimensions;

            _designerTabController.SelectionChanged += DesignerTabControllerSelectionChanged;

            if (_designerHost.GetService(typeof(IServiceContainer)) is IServiceContainer container)
            {
                // Prefers an IThemeManager service and falls back to the package service's theme
                // manager; both may be absent, so later theme calls use null checks.
                ThemeManager = container?.GetService(typeof(IThemeManager)) as IThemeManager ??
                               (container.GetService(typeof(IPackageService)) as IPackageService)?.ThemeManager;
                ThemeManager?.AddControl(this);

                // The notification service is looked up only when a service container was found;
                // OnComponentChanged reacts to grid settings.
                _notificationService = _designerHost.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
                if (_notificationService != null)
                    _notificationService.ComponentChanged += OnComponentChanged;
            }

            CommandsStatusService.CommandsStateChanged += CommandStatusServiceOnCommandsStateChanged;

            // Brings the toolbox in line with the initially selected panel.
            UpdateToolbox();
        }

        private IThemeManager ThemeManager { get; }

        public IEnumerable<ColorableElement> GetElements()
        {
            // Theme elements are the designer panel's background and text colours plus the
            // component elements of the script and preview panels.
            return GetDesignerPanelElements()
                .Concat(_pageScript.GetComponentElements())
                .Concat(_pagePreview.GetComponentElements());
        }

        private IEnumerable<ColorableElement> GetDesignerPanelElements()
        {
            return new[] {
                    new ColorableElement()
                    {
                        ControlType = ControlType.PageDesignerPanel,
                        ElementType = ElementType.Background,
                        ApplyColor = (Color color) => { _pageDesigner.BackColor = color; }
                    },
                    new ColorableElement()
                    {
                        ControlType = ControlType.PageDesignerPanel,
                        ElementType = ElementType.Text,
                        ApplyColor = (Color color) => { _pageDesigner.ForeColor = color; }
                    }
                };
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            // Only the bottom container is reported as a child; the tab controller is registered
            // with the theme manager on its own in EnsureReport.
            return new[] { _customLayoutContainer };
        }

        public Action<IColorableControl> ReApplyColors { get; set; }
        
        #region Active Report Controls

        private void CommandStatusServiceOnCommandsStateChanged(object sender, EventArgs args)
        {
            // Skips updates until the designer has a report designer, then refreshes the bottom
            // buttons and sets the zoom slider to the current scaling factor.
            if (_reportDefinitionDesigner == null || _reportDefinitionDesigner.ReportDesigner == null) return;
            _customLayoutContainer.UpdateButtonStates();
            _customLayoutContainer.UpdateZoomSliderValue(_reportDefinitionDesigner.ConversionService.ScalingFactor);
        }
        #endregion

        public void EnsureReport()
        {
            var report = _designerHost.RootComponent as PageReport;
            // Continues only for a PageReport root that is in MultiSection or Dashboard mode or is
            // an FPL report; an FPL report goes on in any mode.
            if (report == null ||
                _reportDefinitionDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.MultiSection &&
                _reportDefinitionDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.Dashboard &&
                !ReportDesignHelpers.IsFplReport(report))
                return;

            var model = _designerHost.GetService(typeof(BehaviorService)) as BehaviorService;
            var undo = _designerHost.GetService(typeof(UndoService)) as UndoService;
            var tabControl = new CustomTabControl();
            var container = _designerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;

            // Tears down the previous controller before a new one is built. ToArray copies the
            // matching tab controls so the panel's collection can be changed while they are
            // removed.
            if (_tabController != null)
            {
                ThemeManager?.RemoveControl(_tabController);
                _tabController.SelectedTabIndexChanging -= FplTabController_OnSelectedTabIndexChanging;
                _tabController.SelectedTabIndexChanged -= FplTabController_OnSelectedTabIndexChanged;
                _tabController.Dispose();
                foreach (var oldTabControl in _pageDesigner.Controls.OfType<CustomTabControl>().ToArray())
                    _pageDesigner.Controls.Remove(oldTabControl);
            }
    
            // FPL reports get a page-based controller; all other reports get a section-based one.
            _tabController = !ReportDesignHelpers.IsFplReport(report) 
                ? (BaseTabController)new ReportSectionTabController(tabControl, model, undo, _reportDefinitionDesigner, DesignerControl)
                : new FplTabController(tabControl, model, undo, _reportDefinitionDesigner, DesignerControl);

            _tabController.SelectedTabIndexChanging += FplTabController_OnSelectedTabIndexChanging;
            _tabController.SelectedTabIndexChanged += FplTabController_OnSelectedTabIndexChanged;
            // Kept for disposal with the view; a later EnsureReport call also disposes the
            // controller directly.
            _disposables.Add(_tabController, tabControl);

            // Without a container the new controller is subscribed but its tab control is neither
            // filled nor added to the panel.
            if (container == null)
                return;

            // Removing first replaces any controller registered by an earlier call.
            container.RemoveService(typeof(ITabPagesService));
            container.AddService(typeof(ITabPagesService), _tabController);

            // One empty tab page per fixed page when a fixed page definition exists, otherwise one
            // per report section; three sections give three tabs.
            var fixedPage = ReportDesignHelpers.GetFixedPageDefinition(report.Report);
            if (fixedPage != null)
            {
                for (var i = 0; i < fixedPage.Pages.Count; i++)
                    tabControl.Controls.Add(new TabPage());
            }
            else
            {
                for (int i = 0; i < report.Report.ReportSections.Count; i++)
                    tabControl.Controls.Add(new TabPage());
            }

            tabControl.AllowDrop = true;
            tabControl.AllowDragNDropStart = false;
            tabControl.Dock = DockStyle.Bottom;
            tabControl.Alignment = TabAlignment.Bottom;
            tabControl.DisplayStyle = TabStyle.VisualStudio;
            // Height 24, item height 15 and padding (16, 4) are scaled to the current DPI; the
            // existing widths are kept.
            tabControl.Size = DpiScaler.ScaleToCurrentDpi(new Size(tabControl.Size.Width, 24));
            tabControl.ItemSize = DpiScaler.ScaleToCurrentDpi(new Size(tabControl.ItemSize.Width, 15));
            tabControl.BackColor = SystemColors.Control;
            tabControl.Padding = DpiScaler.ScaleToCurrentDpi(new Point(16, 4));
            tabControl.Font = DefaultFontFactory.ApplicationDefaultFont;
            ThemeManager?.AddControl(_tabController);
            // The tab control is added last, docked at the bottom of the designer panel under the
            // report designer.
            _pageDesigner.Controls.Add(tabControl);
        }

        private void FplTabController_OnSelectedTabIndexChanging(object sender, EventArgs e)
        {
            // Re-raises the controller's event with this view as the sender.
            OnSelectedPageChanging(this, e);
        }

        private void FplTabController_OnSelectedTabIndexChanged(object sender, EventArgs e)
        {
            OnSelectedPageChanged(this, e);
        }

        private void DesignerTabControllerSelectionChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, so no event is raised and no updates are
            // done.
            if (_designerTabController.SelectedIndex == -1) return;

            OnSelectedTabChanged(this, new CurrentTabEventArgs(_designerTabController.SelectedDesignerTab));

            if (_designerTabController.SelectedPanel == _pagePreview)
            {
                // Reading Viewer creates the preview on first selection; Reload is then run on
                // every visit to the preview panel.
                Viewer.Reload();
            }
            else if (_designerTabController.SelectedPanel == _pageScript)
            {
                // code editor code is moved here to speed up ar designer load process.
                if (!_codeEditorViewCreated)
                {
                    var uiSrv = _designerHost.GetService(typeof(CoreUIService)) as CoreUIService;
                    // Returning here skips the toolbox, command and container updates below and
                    // leaves the flag unset, so the next visit tries again.
                    if (uiSrv == null)
                        return;
                    var codeEditor = uiSrv.GetCodeEditor();
                    if (codeEditor != null)
                    {
                        codeEditor.CodeEditorView.Dock = DockStyle.Fill;
                        _pageScript.Controls.Add(codeEditor.CodeEditorView);
                        codeEditor.CodeEditorView.Focus();
                    }
                    // Set even when GetCodeEditor returned null, so a missing editor is not asked
                    // for again on later visits.
                    _codeEditorViewCreated = true;
                }
            }
			
            // Checks the field instead of the Viewer property so that leaving another panel does
            // not create a viewer that was never shown.
            if (_designerTabController.SelectedPanel != _pagePreview && _viewer != null)
            {
                Viewer.Cancel();
            }

            UpdateToolbox();
            CommandsStatusService.InvalidateCommandsState();

            // The bottom container's controls are enabled only while the design surface is shown.
            _customLayoutContainer.SetEnabled(_designerTabController.SelectedPanel == _pageDesigner);
        }

        /// <summary>
        /// A BaseToolbox is enabled only on the designer panel; any other toolbox service instead
        /// makes the designer update its mode from the given report, which may be null. Both paths
        /// then refresh the toolbox.
        /// </summary>
        internal void UpdateToolbox(PageReport report = null)
        {
            if (_designerHost != null)
            {
                if (_designerHost.GetService(typeof(IToolboxService)) is IToolboxService toolboxService)
                {
                    var arToolbox = toolboxService as BaseToolbox;
                    if (arToolbox != null)
                    {
                        arToolbox.Enabled = _designerTabController.SelectedPanel == _pageDesigner;
                    }
                    else
                    {
                        _reportDefinitionDesigner.UpdateDesignerMode(report);
                    }

                    toolboxService.Refresh();
                }
            }
        }

        internal ICommandStateNotifier CommandsStatusService
        {
            // A null lookup is not cached, so the host is asked again on the next read.
            get { return _commandStatusService ?? (_commandStatusService = _designerHost.GetService(typeof(ICommandStateNotifier)) as ICommandStateNotifier); }
        }

        internal DesignerTabController DesignerTabController
        {
            get { return _designerTabController; }
        }

        /// <summary>
        /// Called when control and all it's child controls are created and initialized.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // vs designer
            // 
            this._pageDesigner = new System.Windows.Forms.Panel();
            // 
            // view designer
            // 
            this._pagePreview = new System.Windows.Forms.Panel();
            // 
            // script
            // 
            this._pageScript = new System.Windows.Forms.Panel();
            this._designerTabController = new DesignerTabController();
            this._designerTabController.Panels.AddRange(new Panel[] { this._pageDesigner, this._pageScript, this._pagePreview });

            using (new SuspendLayoutTransaction(_reportDefinitionDesigner))
            using (new SuspendLayoutTransaction(this))
            {
                // 
                // _reportDefinitionDesigner
                // 
                this._reportDefinitionDesigner.Dock = DockStyle.Fill;

                // 
                // _pageDesigner
                // 
                this._pageDesigner.DockPadding.Bottom = 2;
                this._pageDesigner.Location = new System.Drawing.Point(0, 0);
                this._pageDesigner.Name = "_pageDesigner";
                this._pageDesigner.Size = new System.Drawing.Size(646, 411);
                this._pageDesigner.TabIndex = 0;
                this._pageDesigner.Dock = System.Windows.Forms.DockStyle.Fill;
                this._pageDesigner.Visible = true;
                this._pageDesigner.Text = CommonResources.DesignerTabPage;
                this._pageDesigner.Tag = DesignerTab.Designer;

                // 
                // _pageScript
                // 
                this._pageScript.DockPadding.Bottom = 2;
                this._pageScript.Location = new System.Drawing.Point(0, 0);
                this._pageScript.Name = "_pageScript";
                this._pageScript.Size = new System.Drawing.Size(646, 411);
                this._pageScript.TabIndex = 1;
                this._pageScript.Dock = System.Windows.Forms.DockStyle.Fill;
                this._pageScript.Visible = true;
                this._pageScript.Text = CommonResources.ScriptTabPage;
                this._pageScript.Tag = DesignerTab.Script;

                // 
                // _pagePreview
                // 
                this._pagePreview.DockPadding.Bottom = 2;
                this._pagePreview.Location = new System.Drawing.Point(0, 0);
                this._pagePreview.Name = "_pagePreview";
                this._pagePreview.Size = new System.Drawing.Size(646, 411);
                this._pagePreview.TabIndex = 2;
                this._pagePreview.Dock = DockStyle.Fill;
                this._pagePreview.Visible = true;
                this._pagePreview.Text = CommonResources.PreviewTabPage;
                this._pagePreview.Tag = DesignerTab.Preview;

                // 
                // put the ReportDesigner on the "Designer" tab
                // 
                this._pageDesigner.Controls.Add(this._reportDefinitionDesigner);

                // 
                // ReportDefinitionDesignerView
                // 
                this.AutoScaleMode = AutoScaleMode.Font;
                this.Name = "ReportDefinitionDesignerView";
                this.Size = new Size(654, 437);

                // 
                // Create the custom tab control header area 
                // 
                _customLayoutContainer = new CustomLayoutContainer(_designerTabController, _designerHost)
                {
                    Dock = DockStyle.Bottom
                };

                this.Controls.Add(this._pageDesigner);
                this.Controls.Add(this._pageScript);
                this.Controls.Add(this._pagePreview);
                this.Controls.Add(this._customLayoutContainer);
            }  
            TypeConverter ftc = TypeDescriptor.GetConverter(typeof(Font));
            this.Font = (Font)ftc.ConvertFromString(null, CultureInfo.InvariantCulture, CommonResources.ReportDesignerFont);
        }

        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // Changes with no member name are ignored.
            if (e.Member == null)
                return;

            if (e.Component is Report)
            {
                switch (e.Member.Name)
                {
                    case "GridMode":
                        // Turning on grid mode also turns DrawGrid on through the shadow property
                        // when it is off; the other listed members fall through with no action.
                        if (!_reportDefinitionDesigner.ReportDesigner.DrawGrid)
                            _reportDefinitionDesigner.ReportDesigner.ShadowProperties["DrawGrid"].SetValue(_reportDefinitionDesigner.ReportDesigner.Report, true);
                        break;
                    case "DrawGrid":
                    case "SnapToGrid":
                    case "SnapToLines":
                    case "DimensionLines":
                        break;
                }                
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check keeps a second Dispose call from unsubscribing or disposing
            // twice.
            if (disposing && !IsDisposed)
            {
                if (_tabController != null)
                    ThemeManager?.RemoveControl(_tabController);
                
                ThemeManager?.RemoveControl(this);
                // The viewer exists only if the preview was shown or ReportViewer was read.
                if (_viewer != null)
                {
                    _viewer.LocateDataSource -= OnLocateDataSource;
                    _viewer.LocateCredentials -= OnLocateCredentials;
                    _viewer.Dispose();
                    _viewer = null;
                }

                if (_designerTabController != null)
                {
                    _designerTabController.SelectionChanged -= DesignerTabControllerSelectionChanged;
                    // Clearing the panels and setting the controller to null makes
                    // SelectedDesignerTab return -1 from now on.
                    _designerTabController.Panels.Clear();
                    _designerTabController = null;
                }

                // Reading CommandsStatusService here may query the host again if no service was
                // cached earlier.
                CommandsStatusService.CommandsStateChanged -= CommandStatusServiceOnCommandsStateChanged;

                if (_notificationService != null)
                {
                    _notificationService.ComponentChanged -= OnComponentChanged;
                    _notificationService = null;
                }

                if (_tabController != null)
                {
                    _tabController.SelectedTabIndexChanging -= FplTabController_OnSelectedTabIndexChanging;
                    _tabController.SelectedTabIndexChanged -= FplTabController_OnSelectedTabIndexChanged;
                    _tabController = null;
                }

                if (_disposables != null)
                {
                    // Disposes every tab controller and tab control that EnsureReport added to the
                    // list.
                    _disposables.Dispose();
                    _disposables = null;
                }

                _pageDesigner = null;
                _pagePreview = null;
                _pageScript = null;
            }

            base.Dispose(disposing);
        }

        #region Internals
        /// <summary>
        /// True only after the preview panel was shown or ReportViewer was read.
        /// </summary>
        internal bool IsReportViewerInitialized { get { return _viewer != null; } }
        /// <summary>
        /// Reading this creates the preview control if it does not exist yet.
        /// </summary>
        internal GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer { get { return Viewer.ReportViewer; } }

        /// <summary>
        /// The getter creates the preview once, initializes it with the host, forwards its
        /// data-source, credential and refresh events, and adds it to the preview panel. Its 100 by
        /// 100 size is replaced by filling the panel.
        /// </summary>
        private CorePreview Viewer
        {
            get
            {
                if (_viewer == null)
                {
                    _viewer = new CorePreview
                    {
                        Size = new Size(100, 100),
                        Dock = DockStyle.Fill
                    };
                    _viewer.Initialize(_designerHost);
                    _viewer.LocateDataSource += OnLocateDataSource;
                    _viewer.LocateCredentials += OnLocateCredentials;
                    _viewer.RefreshReportEvent += () => RefreshReportEvent?.Invoke();
                    _pagePreview.Controls.Add(_viewer);
                }
                return _viewer;
            }
        }

        private void OnLocateDataSource(object sender, LocateDataSourceEventArgs e)
        {
            // Re-raises the viewer's request to this view's subscribers, with the viewer kept as
            // the sender.
            LocateDataSource?.Invoke(sender, e);
        }

        private void OnLocateCredentials(object sender, LocateCredentialsEventArgs e)
        {
            LocateCredentials?.Invoke(sender, e);
        }

        internal event LocateDataSourceEventHandler LocateDataSource;
        internal event LocateCredentialsEventHandler LocateCredentials;
        internal event Action RefreshReportEvent;

        /// <summary>
        /// Gets and sets currently selected page.
        /// </summary>
        public DesignerTab SelectedDesignerTab
        {
            get
            {
                if (_designerTabController == null)
                {
                    // -1 stands for no tab once Dispose has cleared the controller.
                    return (DesignerTab)(-1);
                }
                return _designerTabController.SelectedDesignerTab;
            }
            set 
            {
                if (_designerTabController != null)
                {
                    // Setting the tab after disposal does nothing.
                    _designerTabController.SelectedDesignerTab = value;
                }
            }
        }

        internal ICodeEditor ScriptEditor
        {
            get 
            {
                // Asks the UI service every time and returns null without it; unlike the script
                // panel selection, this does not add the editor view to the panel.
                var uiSrv = _designerHost.GetService(typeof(CoreUIService)) as CoreUIService;
                if (uiSrv == null)
                    return null;
                var codeEditor = uiSrv.GetCodeEditor();
                return codeEditor;
            }
        }

        internal bool PreviewTabVisible
        {
            get { return _previewTabVisible; }
            set
            {
                // An unchanged value skips the layout pass; the ReportTabs setters below always
                // lay out.
                if (_previewTabVisible == value)
                    return;
                _previewTabVisible = value;
                PerformLayout();
            }
        }

        internal bool ScriptTabVisible
        {
            get { return _scriptTabVisible; }
            set
            {
                if (_scriptTabVisible == value)
                    return;
                _scriptTabVisible = value;
                PerformLayout();
            }
        }

        internal bool ReportTabsVisible
        {
            get { return _reportTabsVisible; }
            set { _reportTabsVisible = value; PerformLayout(); }
        }

        internal bool ReportTabsPanelVisible
        {
            get { return _reportTabsPanelVisible; }
            set { _reportTabsPanelVisible = value; PerformLayout(); }
        }
        #endregion

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // The null check keeps layout from failing if it runs before the container exists.
            if (_customLayoutContainer != null)
            {
                // Script and preview buttons need both their own flag and ReportTabsVisible; with
                // ReportTabsVisible false all three are hidden even if PreviewTabVisible is true.
                // The whole container follows ReportTabsPanelVisible on its own.
                _customLayoutContainer.DesignerTabButtonVisible = ReportTabsVisible;
                _customLayoutContainer.ScriptTabButtonVisible = ReportTabsVisible && ScriptTabVisible;
                _customLayoutContainer.PreviewTabButtonVisible = ReportTabsVisible && PreviewTabVisible;
                _customLayoutContainer.Visible = ReportTabsPanelVisible;
            }
            base.OnLayout(levent);
        }

        private void OnSelectedPageChanging(object sender, EventArgs e)
        {
            SelectedPageChanging?.Invoke(sender, e);
        }

        private void OnSelectedPageChanged(object sender, EventArgs e)
        {
            SelectedPageChanged?.Invoke(sender, e);
        }
      
        private void OnSelectedTabChanged(object sender, CurrentTabEventArgs e)
        {
            SelectedTabChanged?.Invoke(sender, e);
        }

        /// <summary>
        ///     Raises the <see cref="Control.MouseWheel" /> event.
        /// </summary>
        /// <param name="e">A <see cref="MouseEventArgs" /> that contains the event data.</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Ctrl plus the wheel zooms only on the designer panel; with Ctrl on another panel the
            // wheel scrolls. In both cases the base handler runs only when the designer reports
            // that it did not handle the wheel.
            if ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) == Keys.Control && SelectedDesignerTab == DesignerTab.Designer)
            {
                if (!_reportDefinitionDesigner.UpdateZoom(e))
                    base.OnMouseWheel(e);
            }
            else if (!_reportDefinitionDesigner.ScrollView(e))
                base.OnMouseWheel(e);
        }

        /// <summary>
        /// Looked up through IARDesignerService and cached; a null result is queried again.
        /// EnsureReport passes it to each new tab controller.
        /// </summary>
        private Designer DesignerControl
        {
            get
            {
                return _designerControl ??
                       (_designerControl = _reportDefinitionDesigner.DesignerHost.GetService(typeof(IARDesignerService)) as
                           Designer);
            }
        }
    }
}
