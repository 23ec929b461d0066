/*
 * Hosts a report designer as three stacked panels for design, script and preview, with a layout
 * container on top whose buttons drive a DesignerTabController that switches among them. The
 * script panel gets the code editor on its first selection. The preview control is built on first
 * selection of the preview panel, or at construction when the package service exists. EnsureReport
 * adds a strip of page or section tabs to the design panel for multi-section, dashboard and
 * fixed-page reports, replacing any earlier strip controller. Tab, preview and component-change
 * events are re-raised or handled here, and theme and event registrations are undone in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.PageReportModel;
using ArDesignerPackageService = GrapeCity.ActiveReports.Design.ArDesigner.IPackageService;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  /// <summary>
  /// Colors reach this view through the theme manager as an IColorableControl; the constructor
  /// registers it and Dispose removes it.
  /// </summary>
  internal sealed class ReportDefinitionDesignerView : UserControl, IColorableControl
  {
    private readonly ReportDefinitionDesigner _reportDefinitionDesigner;
    private DesignerTabController _designerTabController;
    private Panel _pageDesigner;
    private Panel _pageScript;
    private Panel _pagePreview;
    private readonly IDesignerHost _designerHost;
    private ICommandStateNotifier _commandStatusService;
    private CustomLayoutContainer _customLayoutContainer;
    private CoreNotificationService _notificationService;
    private BaseTabController _tabController;
    internal event EventHandler SelectedPageChanging;
    internal event EventHandler SelectedPageChanged;
    internal event EventHandler<DesignerTabEventArgs> SelectedTabChanged;

    /// <summary>
    ///   Container for all cleanup actions.
    /// </summary>
    private DisposableCollection _disposables = new DisposableCollection();
    /// <summary>
    /// Set once the script panel has been handled on first selection; after that, selecting the
    /// script panel again does nothing extra.
    /// </summary>
    private bool _codeEditorViewCreated;
    /// <summary>
    /// True only after the preview control has been added to the preview panel; the Viewer property
    /// depends on it to decide whether Controls[0] may be read.
    /// </summary>
    private bool _previewCreated;

    // visibility of tabs
    private bool _previewTabVisible;
    private bool _scriptTabVisible;

    // visiblity of panel and tabs
    private bool _reportTabsVisible = true;
    private bool _reportTabsPanelVisible = true;

    public ReportDefinitionDesignerView(ReportDefinitionDesigner reportDefinitionDesigner)
    {
      _reportDefinitionDesigner = reportDefinitionDesigner;
      // Assigned before InitializeComponent because the layout container built there is given the
      // host.
      _designerHost = reportDefinitionDesigner.DesignerHost;
      InitializeComponent();
      // The tab controller exists only after InitializeComponent, so the handler is attached after
      // that call.
      _designerTabController.SelectionChanged += DesignerTabControllerSelectionChanged;

      if (_designerHost.GetService(typeof(IServiceContainer)) is IServiceContainer sc)
      {
        // Falls back to the package service's theme manager when the container offers no
        // IThemeManager; with neither, theming is skipped.
        ThemeManager = sc.GetService(typeof(IThemeManager)) as IThemeManager ?? (sc.GetService(typeof(ArDesignerPackageService)) as ArDesignerPackageService)?.ThemeManager;
        ThemeManager?.AddControl(this);
        _notificationService = _designerHost.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
        if (_notificationService != null)
          _notificationService.ComponentChanged += OnComponentChanged;
      }

      CommandsStatusService.CommandsStateChanged += CommandStatusServiceOnCommandsStateChanged;
      UpdateToolbox();

      // A LicenseException is swallowed so the view still builds; _previewCreated stays false, so
      // selecting the preview panel later tries EnsureViewer again.
      if (_designerHost.GetService(typeof(ArDesignerPackageService)) != null)
      {
        // when the package service is available the preview panel is initialized on creation
        try
        {
          EnsureViewer();
        }
        catch (LicenseException)
        {
          // if there is no license then panel initialization is skipped
        }
      }
    }

    private IThemeManager ThemeManager { get; }

    /// <summary>
    /// Combines the design panel's own back and fore colors with the elements of the script and
    /// preview panels.
    /// </summary>
    public IEnumerable<ColorableElement> GetElements()
    {
      return GetDesignerPanelElements()
        .Concat(_pageScript.GetComponentElements())
        .Concat(_pagePreview.GetComponentElements());
    }

    private IEnumerable<ColorableElement> GetDesignerPanelElements()
    {
      return new[]
      {
        new ColorableElement
        {
          ControlType = ControlType.Panel,
          ElementType = ElementType.BackColor,
          ApplyColor = color => _pageDesigner.BackColor = color
        },
        new ColorableElement
        {
          ControlType = ControlType.Panel,
          ElementType = ElementType.ForeColor,
          ApplyColor = color => _pageDesigner.ForeColor = color
        }
      };
    }

    public IEnumerable<IColorableControl> GetChildControls()
    {
      // Only the layout container is returned as a child; the tab strip controller is registered
      // with the theme manager separately in EnsureReport.
      return new[] { _customLayoutContainer };
    }

    public Action<IColorableControl> ReApplyColors { get; set; }

    private void CommandStatusServiceOnCommandsStateChanged(object sender, EventArgs eventArgs)
    {
      // Command state can change before the report designer exists; the container's buttons and
      // zoom slider are refreshed only once it does.
      if (_reportDefinitionDesigner == null || _reportDefinitionDesigner.ReportDesigner == null)
        return;
      _customLayoutContainer.UpdateButtonStates();
      // The zoom slider follows the conversion service's scaling factor so it matches zoom changes
      // made elsewhere, such as Ctrl+wheel.
      _customLayoutContainer.UpdateZoomSliderValue(_reportDefinitionDesigner.ConversionService.ScalingFactor);
    }

    public void EnsureReport()
    {
      //--- Guard
      var pageReport = _designerHost.RootComponent as PageReport;
      if (pageReport == null)
        return;

      // The tab strip is built only in MultiSection or Dashboard mode, or for a fixed-page report;
      // any other report returns here.
      if (_reportDefinitionDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.MultiSection &&
          _reportDefinitionDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.Dashboard &&
          !ReportHelper.IsFplReport(pageReport))
        return;

      var behaviorService = _designerHost.GetService(typeof(BehaviorService)) as BehaviorService;
      var undoService = _designerHost.GetService(typeof(UndoService)) as UndoService;

      // A fresh tab control is created on each call.
      var tabc = new CustomTabControl();
      var serviceContainer = _designerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;

      // An earlier controller is unhooked from theming and its events and then disposed before
      // being replaced, so events from the old strip do not reach this view.
      if (_tabController != null)
      {
        ThemeManager?.RemoveControl(_tabController);
        _tabController.SelectedTabIndexChanging -= FplTabController_OnSelectedTabIndexChanging;
        _tabController.SelectedTabIndexChanged -= FplTabController_OnSelectedTabIndexChanged;
        _tabController.Dispose();
      }

      // Fixed-page reports get a FplTabController; every other report reaching this point gets a
      // ReportSectionTabController.
      _tabController = ReportHelper.IsFplReport(pageReport)
        ? new FplTabController(tabc, behaviorService, undoService, _reportDefinitionDesigner, DesignerControl)
        : (BaseTabController)new ReportSectionTabController(tabc, behaviorService, undoService, _reportDefinitionDesigner, DesignerControl);

      _tabController.SelectedTabIndexChanging += FplTabController_OnSelectedTabIndexChanging;
      _tabController.SelectedTabIndexChanged += FplTabController_OnSelectedTabIndexChanged;

      // Both the controller and its tab control are disposed together when the view is disposed.
      _disposables.Add(
        _tabController,
        tabc);

      // Without a service container, the method returns before the strip gets pages or is added to
      // the design panel.
      if (serviceContainer == null)
        return;

      // The controller is registered as ITabPagesService, so other services can reach the tab
      // pages through the container.
      serviceContainer.AddService(typeof(ITabPagesService), _tabController);
      // One blank TabPage is added per fixed page when a fixed-page definition exists, otherwise
      // one per report section; a report with 3 sections gets 3 pages.
      var fp = ReportHelper.GetFixedPageDefinition(pageReport.Report);
      if (fp != null)
      {
        for (int i = 0; i < fp.Pages.Count; i++)
        {
          tabc.Controls.Add(new TabPage());
        }
      }
      else
      {
        for (int i = 0; i < pageReport.Report.ReportSections.Count; i++)
        {
          tabc.Controls.Add(new TabPage());
        }
      }

      tabc.AllowDrop = true;
      tabc.AllowDragNDropStart = false;
      tabc.Dock = DockStyle.Top;
      tabc.Alignment = TabAlignment.Bottom;
      tabc.DisplayStyle = TabStyle.VisualStudio;
      // The height of 24 and the item height of 15 are passed through DpiScaler for this control,
      // and the padding below is treated the same way.
      tabc.Size = DpiScaler.Scale(this, new Size(tabc.Size.Width, 24));
      tabc.ItemSize = DpiScaler.Scale(this, new Size(tabc.ItemSize.Width, 15));
      tabc.BackColor = SystemColors.Control;
      tabc.Padding = DpiScaler.Scale(this, new Point(16, 4));
      tabc.Font = DefaultFontFactory.ApplicationDefaultFont;

      ThemeManager?.AddControl(_tabController);

      _pageDesigner.Controls.Add(tabc);
    }

    /// <summary>
    /// Both handlers re-raise the strip controller's events with this view as sender.
    /// </summary>
    private void FplTabController_OnSelectedTabIndexChanging(object sender, EventArgs e)
    {
      OnSelectedPageChanging(this, e);
    }

    private void FplTabController_OnSelectedTabIndexChanged(object sender, EventArgs e)
    {
      OnSelectedPageChanged(this, e);
    }

    private void DesignerTabControllerSelectionChanged(object sender, EventArgs e)
    {
      // An index of -1 means no panel is selected, so nothing is raised or updated.
      if (_designerTabController.SelectedIndex == -1)
        return;

      OnSelectedTabChanged(this, new DesignerTabEventArgs(_designerTabController.SelectedDesignerTab));

      // The preview is reloaded each time its panel is selected; if it cannot be created, nothing
      // else in this handler runs.
      if (_designerTabController.SelectedPanel == _pagePreview)
      {
        EnsureViewer();
        if (Viewer == null) return;
        Viewer.Reload();
      }
      else if (_designerTabController.SelectedPanel == _pageScript && !_codeEditorViewCreated)
      {
        // Without the UI service the method returns before the flag is set, so a later selection
        // tries again.
        var uiService = _designerHost.GetService(typeof(CoreUIService)) as CoreUIService;
        if (uiService == null) return;
        var codeEditor = uiService.GetCodeEditor();
        if (codeEditor != null)
        {
          codeEditor.CodeEditorView.Dock = DockStyle.Fill;
          _pageScript.Controls.Add(codeEditor.CodeEditorView);
          codeEditor.CodeEditorView.Focus();
        }

        // The flag is set even when no code editor was returned, so no further attempt is made for
        // the life of this view.
        _codeEditorViewCreated = true;
      }

      // Leaving the preview panel calls Cancel on an already created preview.
      if (_designerTabController.SelectedPanel != _pagePreview && _previewCreated)
        Viewer?.Cancel();

      UpdateToolbox();

      CommandsStatusService.InvalidateCommandsState();

      // Toolbox, command states and the layout container's controls are enabled only while the
      // design panel is shown.
      _customLayoutContainer.SetEnabled(_designerTabController.SelectedPanel == _pageDesigner);
    }

    /// <summary>
    /// Builds the preview once; returning without a UI service or preview leaves _previewCreated
    /// false, so the next call retries.
    /// </summary>
    private void EnsureViewer()
    {
      if (!_previewCreated)
      {
        if (!(_designerHost.GetService(typeof(CoreUIService)) is CoreUIService uiService))
          return;

        SuspendLayout();
        try
        {
        var preview = uiService.GetPreview();
        if (preview == null)
          return;

        var control = preview.Control;
        control.Dock = DockStyle.Fill;
        // The preview control must be the first child of the preview panel, because the Viewer
        // property reads Controls[0].
        _pagePreview.Controls.Add(control);
        // Initialize is called after the control is docked into the panel.
        preview.Initialize(_designerHost);
        var designerService = DesignerControl;
        if (designerService != null)
        {
          // The preview follows the designer's scrolling mode when the designer service is
          // available.
          preview.SetScrollingMode(designerService.ScrollingMode);
        }

        preview.LocateDataSource += OnLocateDataSource;
        preview.LocateCredentials += OnLocateCredentials;
        preview.RefreshReportEvent += OnRefreshReportEvent;
        }
        finally
        {
          ResumeLayout(true);
        }

        _previewCreated = true;
      }
    }
    /// <summary>
    /// A BaseToolbox is only enabled or disabled by the selected panel; any other toolbox makes the
    /// designer update its mode with pageReport, which may be null. Both paths refresh the toolbox.
    /// </summary>
    internal void UpdateToolbox(PageReport pageReport = null)
    {
      if (_designerHost == null || !(_designerHost.GetService(typeof(System.Drawing.Design.IToolboxService)) is System.Drawing.Design.IToolboxService toolService)) return;

      if ((toolService as BaseToolbox) != null)
      {
        ((BaseToolbox)toolService).Enabled = _designerTabController.SelectedPanel == _pageDesigner;
      }
      else
      {
        _reportDefinitionDesigner.UpdateDesignerMode(pageReport);
      }
      toolService.Refresh();
    }
    internal ICommandStateNotifier CommandsStatusService
    {
      // Looked up lazily and cached; a missing service is looked up again on the next access.
      get { return _commandStatusService ?? (_commandStatusService = _designerHost.GetService(typeof(ICommandStateNotifier)) as ICommandStateNotifier); }
    }

    internal DesignerTabController DesignerTabController
    {
      get { return _designerTabController; }
    }

    /// <summary>
    /// The controller's panels are ordered designer, script, preview, matching TabIndex 0 to 2 and
    /// the DesignerTab tags that SelectedDesignerTab resolves.
    /// </summary>
    private void InitializeComponent()
    {
      _pageDesigner = new Panel();
      _pagePreview = new Panel();
      _pageScript = new Panel();
      _designerTabController = new DesignerTabController();
      _designerTabController.Panels.AddRange(new[]
      {
        _pageDesigner,
        _pageScript,
        _pagePreview,
      });

      using (new SuspendLayoutTransaction(this._reportDefinitionDesigner))
      {
        using (new SuspendLayoutTransaction(this))
        {
          this._reportDefinitionDesigner.Dock = DockStyle.Fill;
          this._pageDesigner.DockPadding.Bottom = 2;
          this._pageDesigner.Location = new Point(0, 0);
          this._pageDesigner.Name = "_pageDesigner";
          this._pageDesigner.Size = new Size(646, 411);
          this._pageDesigner.TabIndex = 0;
          this._pageDesigner.Dock = DockStyle.Fill;
          this._pageDesigner.Visible = true;
          this._pageDesigner.Text = CommonResources.DesignerTabPage;
          this._pageDesigner.Tag = DesignerTab.Designer;
          this._pageScript.DockPadding.Bottom = 2;
          this._pageScript.Location = new Point(0, 0);
          this._pageScript.Name = "_pageScript";
          this._pageScript.Size = new Size(646, 411);
          this._pageScript.TabIndex = 1;
          this._pageScript.Dock = DockStyle.Fill;
          this._pageScript.Visible = true;
          this._pageScript.Text = CommonResources.ScriptTabPage;
          this._pageScript.Tag = DesignerTab.Script;
          this._pagePreview.DockPadding.Bottom = 2;
          this._pagePreview.Location = new Point(0, 0);
          this._pagePreview.Name = "_pagePreview";
          this._pagePreview.Size = new Size(646, 411);
          this._pagePreview.TabIndex = 2;
          this._pagePreview.Dock = DockStyle.Fill;
          this._pagePreview.Visible = true;
          this._pagePreview.Text = CommonResources.PreviewTabPage;
          this._pagePreview.Tag = DesignerTab.Preview;
          this._pageDesigner.Controls.Add(this._reportDefinitionDesigner);
          this.AutoScaleMode = AutoScaleMode.Dpi;
          this.AutoScaleDimensions = new SizeF(this.DeviceDpi, this.DeviceDpi);
          this.Name = nameof(ReportDefinitionDesignerView);
          this.Size = new Size(654, 437);
          this._customLayoutContainer = new CustomLayoutContainer(_designerTabController, _designerHost)
          {
            Dock = DockStyle.Top
          };
          //--
          this.Controls.Add(this._pageDesigner);
          this.Controls.Add(this._pageScript);
          this.Controls.Add(this._pagePreview);
          this.Controls.Add(this._customLayoutContainer);
        }
      }

      Font = DefaultFontFactory.ApplicationDefaultFont;
    }

    void OnComponentChanged(object sender, ComponentChangedEventArgs e)
    {
      // A change with no named member carries no property to inspect.
      if (e.Member == null) return;

      if (e.Component is Report) // component is changed in the report definition
      {
        switch (e.Member.Name)
        {
          case "GridMode":
            // When the report's GridMode changes while grid drawing is off, DrawGrid is turned on
            // through the designer's shadow property.
            if (!_reportDefinitionDesigner.ReportDesigner.DrawGrid)
              _reportDefinitionDesigner.ReportDesigner.ShadowProperties["DrawGrid"].SetValue(_reportDefinitionDesigner.ReportDesigner.Report, true);
            break;
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // IsDisposed guards against running the unhooking and disposal a second time.
        if (!IsDisposed)
        {
          // unregister/remove from collections
          if (_tabController != null)
            ThemeManager?.RemoveControl(_tabController);
          ThemeManager?.RemoveControl(this);
          if (_designerTabController != null)
          {
            _designerTabController.SelectionChanged -= DesignerTabControllerSelectionChanged;
            _designerTabController.Panels.Clear();
            _designerTabController = null;
          }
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

          // dispose
          if (_disposables != null)
          {
            // Disposes every tab controller and tab control collected by EnsureReport.
            _disposables.Dispose();
            _disposables = null;
          }

          // reset flags
          _codeEditorViewCreated = false;
          if (_previewCreated)
          {
            _previewCreated = false;
            var viewer = Viewer;
            if (viewer != null)
            {
              viewer.LocateDataSource -= OnLocateDataSource;
              viewer.LocateCredentials -= OnLocateCredentials;
              viewer.RefreshReportEvent -= OnRefreshReportEvent;
              viewer.Cancel();
              viewer.Dispose();
            }
          }
          _pageDesigner = null;
          _pagePreview = null;
          _pageScript = null;
        }
      }
      base.Dispose(disposing);
    }

    internal bool IsReportViewerInitialized
    {
      get { return _previewCreated; }
    }

    internal GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer
    {
      get { return Viewer?.ReportViewer; }
    }

    /// <summary>
    /// Null until the preview is created; afterwards it casts the preview panel's first child.
    /// </summary>
    private CorePreviewControl Viewer
    {
      get { return _previewCreated ? (CorePreviewControl)_pagePreview.Controls[0] : null; }
    }

    private void OnRefreshReportEvent() => RefreshReportEvent?.Invoke();

    private void OnLocateDataSource(object sender, LocateDataSourceEventArgs args) =>
      LocateDataSource?.Invoke(sender, args);

    private void OnLocateCredentials(object sender, LocateCredentialsEventArgs args) =>
      LocateCredentials?.Invoke(sender, args);

    internal event LocateDataSourceEventHandler LocateDataSource;

    internal event LocateCredentialsEventHandler LocateCredentials;

    internal event Action RefreshReportEvent;

    public DesignerTab SelectedDesignerTab
    {
      // Gives (DesignerTab)(-1) after the tab controller has been released in Dispose; the setter
      // is then a no-op.
      get => _designerTabController == null ? (DesignerTab)(-1) : _designerTabController.SelectedDesignerTab;
      set { if (_designerTabController != null) _designerTabController.SelectedDesignerTab = value; }
    }

    /// <summary>
    /// Asks the UI service on every access; the value is null when that service is missing.
    /// </summary>
    internal ICodeEditor ScriptEditor
    {
      get
      {
        var uiService = _designerHost.GetService(typeof(CoreUIService)) as CoreUIService;
        return uiService?.GetCodeEditor();
      }
    }

    /// <summary>
    /// Gets and sets the visibility of Preview tab.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(false)]
    internal bool PreviewTabVisible
    {
      get
      {
        return _previewTabVisible;
      }
      set
      {
        // Setting the same value skips the layout pass; ReportTabsVisible and
        // ReportTabsPanelVisible lay out on every set.
        if (_previewTabVisible == value) return;
        _previewTabVisible = value;
        this.PerformLayout();
      }
    }

    /// <summary>
    /// Gets and sets the visibility of Script tab.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(false)]
    internal bool ScriptTabVisible
    {
      get
      {
        return _scriptTabVisible;
      }
      set
      {
        if (_scriptTabVisible == value) return;
        _scriptTabVisible = value;
        this.PerformLayout();
      }
    }

    /// <summary>
    /// Gets and sets the visibility of all the Report tabs.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(true)]
    internal bool ReportTabsVisible
    {
      get
      {
        return _reportTabsVisible;
      }
      set
      {
        _reportTabsVisible = value;
        this.PerformLayout();
      }
    }

    [Browsable(false)]
    [DefaultValue(true)]
    internal bool ReportTabsPanelVisible
    {
      get
      {
        return _reportTabsPanelVisible;
      }
      set
      {
        _reportTabsPanelVisible = value;
        this.PerformLayout();
      }
    }

    /// <summary>
    /// Script and preview buttons appear only when ReportTabsVisible and their own flag are both
    /// true; for example, with ReportTabsVisible true, ScriptTabVisible false and PreviewTabVisible
    /// true, only the designer and preview buttons are shown. The container itself follows
    /// ReportTabsPanelVisible.
    /// </summary>
    protected override void OnLayout(LayoutEventArgs levent)
    {
      if (_customLayoutContainer != null)
      {
        _customLayoutContainer.DesignerTabButtonVisible = ReportTabsVisible;
        _customLayoutContainer.ScriptTabButtonVisible = ReportTabsVisible && ScriptTabVisible;
        _customLayoutContainer.PreviewTabButtonVisible = ReportTabsVisible && PreviewTabVisible;
        _customLayoutContainer.Visible = ReportTabsPanelVisible;
      }
      base.OnLayout(levent);
    }
    /// <summary>
    /// Raises the SelectedPageChanging event
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="arg">Event arguments</param>
    void OnSelectedPageChanging(object sender, EventArgs arg)
    {
      var ev = SelectedPageChanging;
      if (ev != null)
        ev(sender, arg);
    }

    void OnSelectedPageChanged(object sender, EventArgs arg)
    {
      var ev = SelectedPageChanged;
      if (ev != null)
        ev(sender, arg);
    }

    void OnSelectedTabChanged(object sender, DesignerTabEventArgs args) =>
      SelectedTabChanged?.Invoke(sender, args);

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      // Ctrl+wheel on the designer tab goes to zoom; any other wheel goes to scrolling. Either way
      // the base handler runs only when the designer reports the event unhandled.
      if ((ModifierKeys & Keys.Control) == Keys.Control && SelectedDesignerTab == DesignerTab.Designer)
      {
        if (!_reportDefinitionDesigner.UpdateZoom(e))
          base.OnMouseWheel(e);
      }
      else
      {
        if (!_reportDefinitionDesigner.ScrollView(e))
          base.OnMouseWheel(e);
      }
    }
    private Designer _designerControl = null;
    /// <summary>
    /// Resolved lazily from the host and cached; while the service is missing it stays null and is
    /// looked up again.
    /// </summary>
    private Designer DesignerControl
    {
      get
      {
        return _designerControl ?? (_designerControl = _reportDefinitionDesigner.DesignerHost.GetService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)) as Designer);
      }
    }
  }
}
