/*
 * Sets up the designer user control: its constructors, the service container it hosts its
 * designers on, and the creation and teardown of each designer host. The public constructors chain
 * into a private one, which in turn chains into Designer(bool). Designer(bool) sets defaults and
 * checks the license. The private constructor then registers the UI, toolbox, settings, package or
 * library, theme, command-state and resource services. After that it may show an evaluation
 * banner, picks an engine and opens a new report. CreateDesignerHost replaces any earlier host and
 * queues undo actions in _hostDisposables; DestroyHost and Dispose later run them.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Resources;
using CCLocStrings = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using DesignerDefaultReportsLibraryService = GrapeCity.ActiveReports.Design.ReportsLibrary.ReportsLibraryService;
using IFontsFactory = GrapeCity.ActiveReports.Drawing.Core.IFontsFactory;
using IReportsLibraryService = GrapeCity.ActiveReports.Design.ReportsLibrary.IReportsLibraryService;
using IARDesignerService = GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService;
using IPackageService = GrapeCity.ActiveReports.Design.ArDesigner.IPackageService;
using IReportResourceProvider = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.IReportResourceProvider;
using ReportResourceProvider = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ReportResourceProvider;
using ResourceLocator = GrapeCity.ActiveReports.ResourceLocator;
using ReportDefinitionDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner;
using Service = GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceProviderExtension;
using ServiceContainer = System.ComponentModel.Design.ServiceContainer;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design
{
    using CommandStateService = GrapeCity.ActiveReports.Design.Win.Internal.ICommandStateNotifier;
  using DefaultToolboxService = GrapeCity.ActiveReports.Design.Win.Internal.EudToolboxService;
  using DesignerSettings2 = GrapeCity.ActiveReports.Design.Win.Internal.IDesignSurfaceOptions;
  using DesignerHostService = GrapeCity.ActiveReports.Design.Win.Internal.IColorEditorProvider;
  using DefaultDesignerHostService = GrapeCity.ActiveReports.Design.Win.Internal.ColorEditorHolder;
  using DesignerSerializationHostService = GrapeCity.ActiveReports.Design.Win.Internal.IDialogHost;
  using DesignerHostBase = GrapeCity.ActiveReports.Design.Win.Internal.IReportDesignerView;
  using DesignerController = GrapeCity.ActiveReports.Design.Designer.DdrReportImpl;
  /// <summary>
  /// Hosts the designers in ActiveReports: PageDesigner, ReportDesigner.
  /// </summary>
  public partial class Designer : UserControl, IUIService, IARDesignerService
  {
    #region API & Properties

    #region Designer Events
    /// <summary>
    /// Fires when the internal Host of the Designer is getting unloaded.
    /// Should never be used by the user.
    /// </summary>
    internal event EventHandler DesignerHostUnload
    {
      // Subscribers are stored in the designerHostUnloadHandler delegate field rather than in a
      // compiler-generated one.
      add { designerHostUnloadHandler += value; }
      remove { designerHostUnloadHandler -= value; }
    }

    internal event EventHandler ReportTypeChanged
    {
      add { reportTypeChangedHandler += value; }
      remove { reportTypeChangedHandler -= value; }
    }
    #endregion

    #endregion API & Properties

    // this is used by some wrappers - the designer encapsulating this one
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Designer(IPackageService packageService)
      : this(packageService, isInDesignTime: false)
    {
      // Constructor chaining runs first, so this null check and the token check below only execute
      // after the private constructor has finished all of its initialization.
      if (packageService == null)
        throw new ArgumentNullException("packageService");

      // Takes the last comma-separated segment of the package service assembly's full name, trims
      // it, and compares it without regard to case against a fixed token string; any mismatch
      // throws LicenseException.
      if (!string.Equals(GetPublicKeyToken(packageService.GetType().Assembly).Trim(), @"PublicKeyToken=cc4967777c49a3ff", StringComparison.InvariantCultureIgnoreCase))
      {
        throw new LicenseException(GetType());
      }
    }

    /// <summary>
    /// Passing true for design time makes Designer(bool) call ValidateLicense instead of the
    /// tolerant LicenseManager path used for editor panes.
    /// </summary>
    public Designer()
      : this(null, true)
    {
    }

    /// <summary>
    /// Same as the parameterless constructor, but the given theme manager is also registered in the
    /// hosting container.
    /// </summary>
    internal Designer(IThemeManager themeManager)
      : this(null, true, themeManager)
    {
    }

    private static string GetPublicKeyToken(Assembly assembly)
    {
      string[] assemblyParts = assembly.FullName.Split(',');

      if ((assemblyParts == null) || (assemblyParts.Length == 0))
      {
        return string.Empty;
      }
      else
      {
        return assemblyParts[assemblyParts.Length - 1];
      }
    }

    /// <summary>
    /// Takes the field by ref so it is nulled after disposal, which makes a second call a no-op.
    /// </summary>
    private static void DisposeAndClear<T>(ref T item) where T : class, IDisposable
    {
      if (item != null)
      {
        item.Dispose();
        item = null;
      }
    }

    private Designer(IPackageService packageService, bool isInDesignTime, IThemeManager themeManager = null)
      : this(isInDesignTime)
    {
      // The switch is set before InitializeComponent and any other control work in this
      // constructor.
      AppContext.SetSwitch("Switch.UseLegacyAccessibilityFeatures", false);
      InitializeComponent();
      SuspendLayout();
      Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
      // The container registers itself, so consumers can fetch it by the ServiceContainer type.
      _hostingServiceContainer = new ServiceContainer();
      _hostingServiceContainer.AddService(typeof(ServiceContainer), _hostingServiceContainer);
      _hostingServiceContainer.AddService(typeof(IUIService), this);
      _hostingServiceContainer.AddService(typeof(IToolboxService), DefaultToolboxService.Instance);
      _hostingServiceContainer.AddService(typeof(IARDesignerService), this);
      // One DesignerSettings object backs both the design-surface options service and the
      // lockable-controls service, so a change made through either is seen by both.
      _designerSettings = new DesignerSettings();
      _hostingServiceContainer.AddService(typeof(DesignerSettings2), _designerSettings);
      _hostingServiceContainer.AddService(typeof(ILockableControls), _designerSettings);
      _hostingServiceContainer.AddService(typeof(DesignerHostService), new DefaultDesignerHostService());

      // With a package service, it is registered locally and also in GlobalServices; without one,
      // a default reports library service is registered instead, and only in that case does this
      // constructor make one available to InitializeReportLibrary.
      if (packageService != null)
      {
        _hostingServiceContainer.AddService(typeof(IPackageService), packageService);
        // capture the IPackageService and use it - but never ever return it as an output
        GlobalServices.Instance.ReplaceOrAddService(typeof(IPackageService), packageService);
      }
      else
      {
        _hostingServiceContainer.AddService(typeof(IReportsLibraryService), new DesignerDefaultReportsLibraryService(ex =>
        {
          // The error callback looks up IUIService when the error happens, which resolves to this
          // control, and shows the exception through it.
          var uiService = _hostingServiceContainer.GetService(typeof(IUIService)) as IUIService;
          uiService?.ShowError(ex);
        }));
      }

      if (themeManager != null)
      {
        _hostingServiceContainer.AddService(typeof(IThemeManager), themeManager);
      }

      // The tracker is later moved to each new host by CreateDesignerHost through ChangeHost, and
      // is detached again by DestroyHost.
      _commandsStatus = new CommandStateTracker(_host);
      _commandsStatus.CommandsStateChanged += CommandsStateChanged;
      _hostingServiceContainer.AddService(typeof(CommandStateService), _commandsStatus);
      _hostingServiceContainer.AddService(typeof(ResourceLocator), new DefaultResourceLocator());
      ResumeLayout();
      ShowEvalBanner();
      // The engine must be chosen before _impl is used: a default of RdlMultiSection selects the
      // Ddr engine and every other type selects Ar; the new report then uses that same default
      // type.
      SwitchImpl((DefaultReportType == DesignerReportType.RdlMultiSection) ? DesignerEngine.Ddr : DesignerEngine.Ar);
      _impl.NewReport(DefaultReportType);
    }

    /// <summary>
    /// The provider is created lazily in a static field and shared by all instances; First throws
    /// if it reports no types at all.
    /// </summary>
    internal static DesignerReportType DefaultReportType
    {
      get
      {
        if (_reportTypesConfigurator == null)
          _reportTypesConfigurator = new ReportTypeProvider(null);

        var reportType = _reportTypesConfigurator.GetDesignerReportTypes().First();
        // A value outside the enum, for example an integer cast that no member defines, falls back
        // to RdlMultiSection.
        if (!Enum.IsDefined(typeof(DesignerReportType), reportType))
          reportType = DesignerReportType.RdlMultiSection;

        return reportType;
      }
    }

    /// <summary>
    /// Holds null until DefaultReportType has been read once in the process.
    /// </summary>
    internal IReportTypeProvider ReportTypesConfigurator => _reportTypesConfigurator;

    /// <summary>
    /// The designer's own service container, which every host it creates is parented on.
    /// </summary>
    internal ServiceContainer HostingServiceContainer => _hostingServiceContainer;

    /// <summary>
    /// Whether dropping a data region opens its wizard: the AutoInvokeDataRegionWizard setting, read once.
    /// </summary>
    internal Tools.IAutoInvokeDataRegionWizardConfigurator AutoInvokeDataRegionWizardConfigurator =>
      _dataRegionWizardSettings ??= new DataRegionWizardSettings();

    /// <summary>
    /// Created on first access to AutoInvokeDataRegionWizardConfigurator and then reused.
    /// </summary>
    private Tools.IAutoInvokeDataRegionWizardConfigurator _dataRegionWizardSettings;

    /// <summary>
    /// Sets the defaults that the rest of the designer relies on: preview and scripting on, both
    /// kinds of report tabs visible, all tool panel buttons, all page report actions, and empty
    /// credential and disposable lists.
    /// </summary>
    internal Designer(bool isInDesignTime)
    {
      _enablePreview = true;
      _enableScripting = true;
      _areReportTabsVisible = true;
      _areReportTabsPanelVisible = true;
      _resolvedCredentials = new HashSet<string>();
      _hostDisposables = new DisposableList();
      _toolpanel = ToolPanelButton.All;
      _pageReportDesignerAllowedActions = PageReportDesignerActions.All;
      _destroySection = true;
      if (isInDesignTime)
      {
        ValidateLicense();
      }
      else
      {
        // On the runtime path the control is marked as an editor pane; a failed validation is
        // swallowed, so _license keeps its previous value rather than aborting construction.
        _isEditorPane = true;
        try
        {
          _license = LicenseManager.Validate(typeof(Designer), this);
        }
        catch (LicenseException) { }
      }
      try
      {
        // If reading the default library path throws for any reason, the directory is left null
        // and InitializeReportLibrary then skips loading.
        ReportPartsDirectory = DesignerDefaultReportsLibraryService.DefaultReportsPath;
      }
      catch (Exception)
      {
        ReportPartsDirectory = null;
      }
    }

    protected override void InitLayout()
    {
      base.InitLayout();
      // The resource provider is registered only when the control is unsited or its site is not in
      // design mode.
      if (Site == null || !Site.DesignMode)
      {
        InitializeReportResourceProviderService();
      }
    }

    /// <summary>
    /// Raises the <see cref="UserControl.Load"/> event.
    /// </summary>
    /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // The reports library is loaded only at run time, never inside a form designer.
      if (!this.IsInDesignMode())
        InitializeReportLibrary();
    }

    /// <summary>
    /// Returns without work when there is no directory or no library service, and otherwise loads
    /// the folder on a thread pool thread so the UI thread is not blocked.
    /// </summary>
    private void InitializeReportLibrary()
    {
      if (string.IsNullOrEmpty(ReportPartsDirectory))
        return;
      var reportsLibraryService = Service.GetService<IReportsLibraryService>(_hostingServiceContainer);
      if (reportsLibraryService == null)
        return;

      // The directory is passed as the state object, so the loader uses the value it had at queue
      // time even if ReportPartsDirectory changes afterwards.
      ThreadPool.QueueUserWorkItem(
        new WaitCallback((pathObj) => { reportsLibraryService.LoadFromFolder((string)pathObj); }),
        ReportPartsDirectory);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected void InitializeReportResourceProviderService()
    {
      if (_hostingServiceContainer == null)
      {
        return;
      }

      // ServiceContainer.AddService throws when a service type is already registered, so this
      // check makes repeated calls harmless.
      if (_hostingServiceContainer.GetService(typeof(IReportResourceProvider)) != null)
      {
        return;
      }

      _hostingServiceContainer.AddService(typeof(IReportResourceProvider), new ReportResourceProvider());
    }

    private void ShowEvalBanner()
    {
      var service = _hostingServiceContainer.GetService(typeof(IPackageService)) as IPackageService;
      // The banner appears only when the control is unlicensed and no package service is hosting
      // it.
      if (IsLicensed || service is not null)
      {
        return;
      }

      // The banner is a panel 30 pixels high docked to the top, with an auto-sized label at (12,
      // 10).
      _evalBannerPanel = new Panel()
      {
        Dock = DockStyle.Top,
        Height = 30
      };
      var label = new Label()
      {
        Text = CCLocStrings.DesignerEvalBannerText,
        Location = new Point(12, 10),
        AutoSize = true
      };

      _evalBannerPanel.Controls.Add(label);
      Controls.Add(_evalBannerPanel);
    }

    /// <summary>
    /// Turns every command-state change into an IARDesignerService status notification with this
    /// control as the source.
    /// </summary>
    private void CommandsStateChanged(
    object sender, EventArgs e)
    {
      ((IARDesignerService)this).OnStatusChanged(this);
    }

    /// <summary>
    /// Created on first use; Dispose releases it only if it was ever created.
    /// </summary>
    private ToolStripHandler ToolsHandler => _toolStripHandler ?? (_toolStripHandler = new ToolStripHandler(this));

    public DesignerReportType ReportType
    {
      // Any impl other than DesignerController reports Section. Under DesignerController, a
      // fixed-page report gives Page, a dashboard model gives RdlDashboard, and every other case
      // gives RdlMultiSection.
      get
      {
        if (_impl is DesignerController designerImpl)
        {
          var report = _impl.Report as PageReport;
          if (report is not null && DesignerUtilities.IsFplReport(report))
          {
            return DesignerReportType.Page;
          }

          var model = report?.Report;
          if (model is not null)
          {
            if (DesignerUtilities.IsDashboardReport(model))
            {
              return DesignerReportType.RdlDashboard;
            }

            if (designerImpl.RootDesigner != null)
            {
              var m = designerImpl.RootDesigner.Mode;
              return DesignerReportType.RdlMultiSection;
            }
          }

          return DesignerReportType.RdlMultiSection;
        }

        return DesignerReportType.Section;
      }
    }

    #region Protected Methods

    /// <summary>
    /// Releases the unmanaged resources used by the Control and its child controls 
    /// and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; 
    /// <c>false</c> to release only unmanaged resources.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      // Managed cleanup happens only when disposing; the host is torn down before its services are
      // removed from the container.
      if (disposing)
      {
        if (components != null)
          components.Dispose();
        if (_toolStripHandler != null)
          _toolStripHandler.Dispose();
        DisposeAndClear(ref _license);
        DestroyHost();

        if (_hostingServiceContainer != null)
        {
          _hostingServiceContainer.RemoveService(typeof(IDesignerSerializationService));
          _hostingServiceContainer.RemoveService(typeof(GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceContainer));
          _hostingServiceContainer.RemoveService(typeof(IUIService));
          _hostingServiceContainer.RemoveService(typeof(DesignerSerializationHostService));
          _hostingServiceContainer.RemoveService(typeof(DesignerHostService));
          _hostingServiceContainer.RemoveService(typeof(CommandStateService));
        }

        // The handler is removed before disposal, so the tracker cannot call back into a control
        // that is being disposed.
        if (_commandsStatus != null)
        {
          _commandsStatus.CommandsStateChanged -= CommandsStateChanged;
          _commandsStatus.Dispose();
        }

        // Unhooks the credential-cache cleanup that DesignerController raises on report reload.
        if (_impl is DesignerController)
        {
          ((DesignerController)_impl).ReloadReportEvent -= CleanResolvedCredentialCache;
        }

        _selection = null;
      }
      base.Dispose(disposing);
      // Pending window messages are pumped after disposal so that queued messages for the
      // destroyed child controls are handled now; not from the finalizer, whose thread owns no
      // message queue (a designer left unreferenced, as an editor pane refused in its constructor).
      if (disposing)
        Application.DoEvents();
    }

    #endregion Protected Methods

    #region Designer Generated Code

    /// <summary>
    /// Gives the control its name and a default size of 944 by 448.
    /// </summary>
    private void InitializeComponent()
    {
      // 
      // Designer
      // 
      this.Name = "Designer";
      this.Size = new System.Drawing.Size(944, 448);

    }
    #endregion Designer Generated Code

    /// <summary>
    /// While this is true, OnReportChanged drops ReportChanged notifications instead of forwarding
    /// them.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    protected internal bool SupressReportChanged
    {
      get; set;
    }

    internal void OnReportChanged(object sender, EventArgs e)
    {
      // Raises only when there are subscribers and notifications are not suppressed.
      if (ReportChanged != null && !SupressReportChanged)
      {
        ReportChanged(sender, e);
      }
    }

    private void CreateDesignerHost(DesignerLoader loader)
    {
      // Any previous host is fully torn down before the replacement is built.
      DestroyHost();
      // The new host is parented on the hosting container, so services registered there are
      // visible to its components.
      _host = new DesignerHost2(_hostingServiceContainer);
      if (_resourceLocator != null)
      {
        ((IServiceContainer)_host).AddService(typeof(ResourceLocator), _resourceLocator);
      }
      if (_fontResolver != null)
      {
        ((IServiceContainer)_host).AddService(typeof(IFontsFactory), new FontsFactoryAdapter(_fontResolver));
      }
      // The tracker points at no host while the document loads and is attached only once loading
      // has finished.
      _commandsStatus.ChangeHost(null);
      _host.LoadDocument(loader, this);
      _commandsStatus.ChangeHost(_host);

      _loader = loader;

      ((IServiceContainer)_host).AddService(typeof(DesignerHostBase), _impl);
      _impl.AttachHost(_host);
      if (_resourceLocator != null)
      {
        _impl.ResourceLocator = _resourceLocator;
      }
      if (_fontResolver != null)
      {
        _impl.FontResolver = _fontResolver;
      }
      _impl.SetEnableScripting(_enableScripting);
      _impl.SetEnablePreview(_enablePreview);
      _impl.SetReportTabsVisible(_areReportTabsVisible);
      _impl.SetReportTabsPanelVisible(_areReportTabsPanelVisible);

      //add it to the list of things to destroy on host tear-down
      _hostDisposables.Add(() => ((IServiceContainer)_host).RemoveService(typeof(DesignerHostBase)));
      _hostDisposables.Add(() => _impl.DetachHost());
      _hostDisposables.Add(() => _loader.Dispose());
      _hostDisposables.Add(_host);

      // When the host offers a selection service, the root component starts out selected and is
      // wrapped for the Selection API; otherwise _selection is null.
      var sel =
        ((IServiceProvider)_host).GetService(typeof(ISelectionService)) as ISelectionService;
      if (sel != null)
      {
        sel.SetSelectedComponents(new IComponent[] { _host.RootComponent }, SelectionTypes.Replace);

        _selection = new GrapeCity.ActiveReports.Design.Selection(sel);
      }
      else
      {
        _selection = null;
      }
      // Only a toolbox deriving from BaseToolbox is told about the new host.
      var baseToolbox = _toolboxService as GrapeCity.ActiveReports.Design.Toolbox.BaseToolbox;
      if (baseToolbox != null)
      {
        baseToolbox.DesignerHost = _host;
      }
    }

    /// <summary>
    /// Does nothing when no host exists. While the flag is set, OnLayout returns early, so layout
    /// is not performed against a half-removed host.
    /// </summary>
    private void DestroyHost()
    {
      if (_host == null)
      {
        return;
      }

      _isDestroying = true;

      _commandsStatus.ChangeHost(null);
      _hostDisposables.Dispose();
      _host = null;

      _loader = null;

      _isDestroying = false;
    }

    #region Report property
    /// <summary>
    /// Gets or sets the report.
    /// </summary>
    [LocalizedDescription("Desc_Designer_Report")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object Report
    {
      get
      {
        return _impl.Report;
      }
      set
      {
        // Assigning the current report again does nothing. Only SectionReport values are handled;
        // any other type, null included, leaves the report unchanged.
        if (Report == value) return;
        if (value is SectionReport ar)
        {
          if (ar.Name != null)
          {
            // A name such as "Report1" passes, while "1Report" or "my report" throws before
            // NewReport runs; a null name skips the check.
            if (!CodeGenerator.IsValidLanguageIndependentIdentifier(ar.Name))
            {
              throw new Exception(
                "The name '" +
                ar.Name +
                "' is not a valid identifier");
            }
          }
          NewReport(ar);
        }
      }
    }

    internal SectionReport ARReport
    {
      // This is a direct cast, so it throws InvalidCastException while the designer holds a report
      // that is not a SectionReport.
      get { return (SectionReport)this.Report; }
      set { this.Report = value; }
    }
    #endregion Report property

    #region Internal Methods
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer
    {
      get
      {
        // The viewer exists only on the preview tab, so reading this on any other tab throws.
        if (ActiveTab != DesignerTab.Preview)
        {
          throw new InvalidOperationException("Report Viewer instance available only in preview mode");
        }

        // Looks for a viewer on the root component's designer in two supported designer types, and
        // returns null when the designer is neither.
        var designer = _host.GetDesigner(_host.RootComponent);

        // we need viewer only in preview mode
        var reportDesigner = designer as GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner;
        if (reportDesigner != null)
        {
          return reportDesigner.ReportViewer;
        }

        var dashboardDesigner = designer as ReportDefinitionDesigner;
        if (dashboardDesigner != null)
        {
          return dashboardDesigner.ReportViewer;
        }

        return null;
      }
    }
    #endregion Internal Methods

    #region ColorTheme
    /// <summary>
    /// Gets or sets the Toolbar Color Theme.
    /// </summary>
    [LocalizedDescription("Desc_Designer_ColorTheme")]
    [DefaultValue(ColorTheme.Normal)]
    [Category("Appearance")]
    public ColorTheme ColorTheme
    {
      get
      {
        return _colorTheme;
      }
      set
      {
        // Changes are applied only when the value actually differs. Only Normal and SystemTheme
        // are written into the UI styles; any other value is stored and passed to
        // ReportDesignerMain without touching Styles.
        if (_colorTheme != value)
        {
          _colorTheme = value;
          var uiService = (IUIService)this;
          switch (_colorTheme)
          {
            case ColorTheme.Normal:
              uiService.Styles["ColorTheme"] = ColorTheme.Normal;
              break;
            case ColorTheme.SystemTheme:
              uiService.Styles["ColorTheme"] = ColorTheme.SystemTheme;
              break;
            default:
              break;
          }
          if (ReportDesignerMain != null)
          {
            ReportDesignerMain.ColorTheme = _colorTheme;
          }
        }
      }
    }
    #endregion ColorTheme
    #region Internal Members
    #region Components
    [Browsable(false)]
    [Obsolete("Not required anymore")]
    internal ComponentCollection Components
    {
      get
      {
        return _host.Container.Components;
      }
    }
    #endregion Components
    #endregion Internal Members
    /// <summary>
    /// Raises the <see cref="UserControl.Layout"/> event.
    /// </summary>
    /// <param name="levent">A <see cref="LayoutEventArgs"/> that contains the event data.</param>
    protected override void OnLayout(LayoutEventArgs levent)
    {
      // Layout requests arriving during DestroyHost are ignored.
      if (_isDestroying)
      {
        return;
      }
      ReportDesignerMain?.PerformLayout();
      base.OnLayout(levent);
    }

    /// <summary>
    /// Gets or sets the measurement units used by the designer.
    /// </summary>
    [Category("Design")]
    [LocalizedDescription("Desc_Designer_DesignUnits")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MeasurementUnits DesignerUnits
    {
      // DesignerUnits, GridX, GridY and LayoutMode read and write DesignSettings directly and keep
      // no value of their own.
      get { return DesignSettings.DesignUnits; }
      set { DesignSettings.DesignUnits = value; }
    }

    /// <summary>
    /// Gets or sets the X accurancy of the grid lines in twips.
    /// </summary>
    [Category("Design")]
    [LocalizedDescription("Desc_Designer_GridX")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int GridX
    {
      get { return DesignSettings.GridX; }
      set
      {
        // Grid spacing must be positive, so a value of 0 or less throws before anything is stored.
        if (value <= 0)
          throw new ArgumentOutOfRangeException("value", CCLocStrings.Invalid_Grid_Value_Exception);

        DesignSettings.GridX = value;
      }
    }

    /// <summary>
    /// Gets or sets the Y accurancy of the grid lines in twips.
    /// </summary>
    [Category("Design")]
    [LocalizedDescription("Desc_Designer_GridY")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int GridY
    {
      get { return DesignSettings.GridY; }
      set
      {
        if (value <= 0)
          throw new ArgumentOutOfRangeException("value", CCLocStrings.Invalid_Grid_Value_Exception);
        DesignSettings.GridY = value;
      }
    }

    /// <summary>
    /// Gets or sets LayoutMode for controls while dragging.
    /// </summary>
    [Category("Design")]
    [LocalizedDescription("Desc_Designer_LayoutMode")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    public LayoutMode LayoutMode
    {
      get {
        return DesignSettings.LayoutMode;
      }
      set
      {
        DesignSettings.LayoutMode = value;
      }
    }

    /// <summary>
    /// Gets or sets whether layout snaps to grid or not. True if snaps, false if it does not.
    /// </summary>
    [Category("Design")]
    [LocalizedDescription("Desc_Designer_SnapGrid")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Obsolete("SnapGrid is obsoleted for designer, please use LayoutMode instead")]
    public bool SnapGrid
    {
      get { return DesignSettings.SnapGrid; }
      // True maps to LayoutMode.SnapGrid and false maps to LayoutMode.None, so setting false also
      // clears any other layout mode.
      set { DesignSettings.LayoutMode = value ? LayoutMode.SnapGrid : LayoutMode.None; }
    }

    private void SetToolPanelButtons(
    ToolPanelButton toolButtons)
    {
      // The event fires only when the button set actually changes.
      if (_toolpanel != toolButtons)
      {
        _toolpanel = toolButtons;
        OnToolPanelChanged(this);
      }
    }

    private void OnToolPanelChanged(object sender)
    {
      // With no subscribers, the null-conditional call makes this a no-op.
      toolPanelChangedHandler?.Invoke(sender, EventArgs.Empty);
    }

  } // class Designer
} // namespace GrapeCity.ActiveReports.Design
