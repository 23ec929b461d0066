/*
 * Builds a Windows Forms report designer control around a service container. The container gives
 * child components the UI, toolbox, settings, command-state, resource and wizard services. The
 * constructors fill that container, choose a design engine from the configured default report type
 * and open a new report in it. Most public properties forward to the active engine (`_impl`) or to
 * setter helpers, and some cache their values so each new host can get them again.
 * CreateDesignerHost replaces any previous host, loads a document, wires the engine to the host
 * and queues undo steps that DestroyHost runs. Dispose tears the host down, removes registered
 * services and pumps pending messages.
 */
#nullable disable warnings
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.ArDesigner;
using System.Runtime.CompilerServices;
using GlobalServices = GrapeCity.ActiveReports.Design.GlobalServices;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents a visual report designer.
	/// </summary>
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
	[LicenseProvider(typeof(DesignerLicenseProvider))]
	[ToolboxItem(true)]
	[LocalizedDescription("Desc_Designer")]
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		/// <summary>
		/// Gets or sets a grid mode.
		/// </summary>
		[Category("Design")]
		[LocalizedDescription("Desc_Designer_GridMode")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GridMode GridMode
		{
			// The value lives in DesignerOptions, not on this control, so both accessors only pass
			// through.
			get => DesignerOptions.GridMode;
			set => DesignerOptions.GridMode = value;
		}

		/// <summary>
		/// Gets or sets a font resolver.
		/// </summary>
		[DefaultValue(null)]
		[LocalizedDescription("Desc_Designer_FontResolver")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFontResolver FontResolver
		{
			// A locally cached resolver takes priority over the engine's. The setter writes both,
			// so CreateDesignerHost can apply the cached value to every later host and engine.
			get => _fontResolver ?? _impl.FontResolver;
			set => _fontResolver = _impl.FontResolver = value;
		}

		/// <summary>
		/// Gets or sets a set of actions availabe in designer.
		/// </summary>
		[Category("Design")]
		[LocalizedDescription("Desc_Designer_PageReportDesignerActions")]
		[Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
		[DefaultValue(PageReportDesignerActions.All)]
		public PageReportDesignerActions PageReportDesignerActions
		{
			get
			{
				return _pageReportDesignerAllowedActions;
			}
			set
			{
				// The getter returns the field, which the bool constructor sets to All. Assignment
				// goes through the helper instead of writing the field here.
				SetPageReportDesignerActions(value);

			}
		}

		/// <summary>
		/// Gets or sets a property grid.
		/// </summary>
		[LocalizedDescription("Desc_Designer_PropertyGrid")]
		[Category("Design")]
		public PropertyGrid PropertyGrid
		{
			set
			{
				// Assignment is routed through SetPropertyGrid, while the getter reads
				// `_propertyGrid` directly.
				SetPropertyGrid(value);
			}
			get
			{
				return _propertyGrid;
			}
		}

		/// <summary>
		/// Gets or sets the resource locator to use for report resource resolution.
		/// </summary>
		[DefaultValue(null)]
		[LocalizedDescription("Desc_Designer_ResourceLocator")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ResourceLocator ResourceLocator
		{
			// Works like FontResolver: a null cache falls back to the engine's locator. A non-null
			// cached locator is also registered as a host service on each CreateDesignerHost call.
			get => _resourceLocator ?? _impl.ResourceLocator;
			set => _resourceLocator = _impl.ResourceLocator = value;
		}

		/// <summary>
		/// Gets or sets the folder where report parts are stored.
		/// </summary>
		[LocalizedDescription("Desc_Designer_ShowDataSourceIcon")]
		public string ReportPartsDirectory { get; set; }

		/// <summary>
		/// Gets or sets a scrolling mode.
		/// </summary>
		[DefaultValue(default(ScrollingMode))]
		[LocalizedDescription("Desc_Designer_ScrollingMode")]
		public ScrollingMode ScrollingMode
		{
			get
			{
				return _scrollingMode;
			}
			set
			{
				SetScrollingMode(value);
			}
		}

		/// <summary>
		/// Gets a selection.
		/// </summary>
		[Browsable(false)]
		[LocalizedDescription("Desc_Designer_Selection")]
		public Selection Selection
		{
			get
			{
				// CreateDesignerHost replaces this object for every new host. It is null when the
				// host offers no ISelectionService, and after Dispose, so callers must allow for
				// null.
				return _selection;
			}
		}

		/// <summary>
		/// Gets or sets a visibility of DataSource icon.
		/// </summary>
		[Category("Design")]
		[LocalizedDescription("Desc_Designer_ShowDataSourceIcon")]
		public bool ShowDataSourceIcon
		{
			// `_designerSettings` is also registered in the container as DesignerSettings2, so
			// components that read that service see the same flag.
			get => _designerSettings.ShowDataSourceIcon;
			set => SetDataSourceIconVisibility(value);
		}

		/// <summary>
		/// Gets or sets the toolbox.
		/// </summary>
		[Browsable(false)]
		[LocalizedDescription("Desc_Designer_Toolbox")]
		public IToolboxService Toolbox
		{
			// Returns the field, which is separate from the DefaultToolboxService.Instance the
			// constructor registers in the container. When the field holds a BaseToolbox,
			// CreateDesignerHost hands it each new host.
			get => _toolboxService;
			set => SetToolbox(value);
		}

		/// <summary>
		/// Gets or sets a visibility of ToolPanel.
		/// </summary>
		[Category("Design")]
		[LocalizedDescription("Desc_Designer_ToolPanel")]
		[Editor(typeof(FlagEnumUiEditor), typeof(UITypeEditor))]
		[DefaultValue(ToolPanelButton.All)]
		public ToolPanelButton ToolPanel
		{
			get
			{
				return _toolpanel;
			}
			set
			{
				SetToolPanelButtons(value);
			}
		}
		/// <summary>
		/// Gets an undo manager.
		/// </summary>
		[Browsable(false)]
		[LocalizedDescription("Desc_Designer_UndoManager")]
		public UndoManager UndoManager
		{
			get
			{
				// Read from the current engine on each access, so the result changes when
				// SwitchImpl replaces `_impl`.
				return _impl.UndoManager;
			}
		}

		#region static
		static Designer()
		{
			// The static constructor runs once, before the type is first used, so the
			// CommonResources entries are available to every instance.
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}
		#endregion

		#region Events

		internal event EventHandler DesignerHostUnload;

		internal event EventHandler ReportTypeChanged;

		#endregion

		#region constructors
		/// <summary>
		/// Chains to Designer(bool) first for field defaults and licensing, then fills the
		/// container. All services are registered before SwitchImpl and NewReport, so the engine
		/// can find them when it starts.
		/// </summary>
		private Designer(IPackageService packageService, bool checkLicense, IThemeManager themeManager = null) : this(checkLicense)
		{
			// Setting this switch to false opts Windows Forms into its newer accessibility
			// behavior for the process.
			AppContext.SetSwitch("Switch.UseLegacyAccessibilityFeatures", false);
			InitializeComponent();

			SuspendLayout();

			Font = DefaultFontFactory.ApplicationDefaultFont;

			_hostingServiceContainer = new System.ComponentModel.Design.ServiceContainer();
			// The container registers itself under its own type so consumers can fetch it by type
			// lookup.
			_hostingServiceContainer.AddService(typeof(System.ComponentModel.Design.ServiceContainer), _hostingServiceContainer);
			_hostingServiceContainer.AddService(typeof(IUIService), this);
			_hostingServiceContainer.AddService(typeof(IToolboxService), DefaultToolboxService.Instance);
			_hostingServiceContainer.AddService(typeof(IARDesignerService), this);
			_designerSettings = new DesignerSettings();
			_hostingServiceContainer.AddService(typeof(DesignerSettings2), _designerSettings);
			_hostingServiceContainer.AddService(typeof(ColorEditorService), new UIHandlerService());
			AddDataBindingWizardServices();

			// A supplied package service goes into both the local container and the global
			// services, replacing any earlier global entry. Without one, a reports library service
			// is added instead. It reports instancing errors through whatever IUIService the
			// container holds, which by default is this control.
			if (packageService != null)
			{
				_hostingServiceContainer.AddService(typeof(IPackageService), packageService);
				GlobalServices.Instance.ReplaceOrAddService(typeof(IPackageService), packageService);
			}
			else
			{
				_hostingServiceContainer.AddService(
					typeof(IReportsLibraryService),
					new ReportsLibraryService(instancingException =>
						{
							if (_hostingServiceContainer.GetService(typeof(IUIService)) is IUIService uiService)
						        uiService.ShowError(instancingException);
						}));
			}
			if (themeManager != null)
			{
				_hostingServiceContainer.AddService(typeof(IThemeManager), themeManager);
			}

			// Status changes from the tracker are forwarded by CommandsStateChanged.
			// CreateDesignerHost later points the tracker at each new host through ChangeHost.
			_commandsStatus = new CommandStatusTracker(_host);
			_commandsStatus.CommandsStateChanged += CommandsStateChanged;
			_hostingServiceContainer.AddService(typeof(CommandStateService), _commandsStatus);

			// This default locator lives in the container. A locator assigned through
			// ResourceLocator is added to each host on top of it.
			_hostingServiceContainer.AddService(typeof(ResourceLocator), new DefaultResourceLocator());

			ResumeLayout();

			ShowEvalBanner();

			// Only the Section type selects the section engine. Every other report type, including
			// dashboard and page, selects the Ddr engine.
			SwitchImpl((DefaultReportType == DesignerReportType.Section) ? DesignerEngine.SectionReport : DesignerEngine.Ddr);

			_impl.NewReport(DefaultReportType);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// BeginInvoke defers the initialization to the UI thread's message loop, after handle
			// creation has finished.
			BeginInvoke(new Action(() => RenderingHelpers.Initialize()));
		}

		private void AddDataBindingWizardServices()
		{
			// An already registered wizard service stops the method, so a repeat call neither
			// duplicates nor replaces entries.
			if (_hostingServiceContainer.GetService(typeof(IDataBindingWizardService)) != null)
			{
				return;
			}
			// The sample folder is resolved next to the executing assembly's file, not the process
			// working directory.
			string executablePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

			DataBindingWizard.Services.ISampleReportsProvider sampleReportsProvider = new DataBindingWizard.Services.DefaultSampleReportsProvider(
						Path.Combine(executablePath, CommonResources.SampleReportsFolderName));

			// The final true promotes the service to any parent container as well.
			_hostingServiceContainer.AddService(typeof(DataBindingWizard.Services.ISampleReportsProvider), sampleReportsProvider, true);

			DataBindingWizardService dataBindingWizardService = new DataBindingWizardService();
			_hostingServiceContainer.AddService(typeof(IDataBindingWizardService), dataBindingWizardService, true);
		}

		internal static DesignerReportType DefaultReportType
		{
			get
			{

				// The configurator is stored in a static field, created on first use and shared by
				// all designers.
				if (_reportTypesConfigurator == null)
				{
					_reportTypesConfigurator = new ReportTypesConfigurator(null);
				}

				// First() throws when the configurator yields no report types. A value outside the
				// enum falls back to RdlMultiSection.
				var reportType = _reportTypesConfigurator.GetDesignerReportTypes().First();
				if (!Enum.IsDefined(typeof(DesignerReportType), reportType))
				{
					reportType = DesignerReportType.RdlMultiSection;
				}

				return reportType;
			}
		}

		internal IReportTypesConfigurator ReportTypesConfigurator
		{
			get
			{
				if (_reportTypesConfigurator == null)
				{
					_reportTypesConfigurator = new ReportTypesConfigurator(null);
				}
				return _reportTypesConfigurator;
			}
		}

		internal IAutoInvokeDataRegionWizardConfigurator AutoInvokeDataRegionWizardConfigurator
		{
			get
			{
				if (_autoInvokeDataRegionWizardConfigurator == null)
				{
					_autoInvokeDataRegionWizardConfigurator = new AutoInvokeDataRegionWizardConfigurator();
				}
				return _autoInvokeDataRegionWizardConfigurator;
			}
		}

		/// <summary>
		/// Sets the defaults that the property getters rely on: preview, scripting and report tabs
		/// are enabled, and all tool panel buttons and actions are allowed.
		/// </summary>
		internal Designer(bool checkLicense)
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

			#region License
			// With checkLicense false the control is treated as an editor pane. Validation is
			// still attempted, but a LicenseException is swallowed and leaves `_license` unset.
			if (checkLicense)
			{
				ValidateLicense();
			}
			else
			{
				_isEditorPane = true;
				try
				{
					_license = LicenseManager.Validate(typeof(GrapeCity.ActiveReports.Design.Designer), this);
				}
				catch (LicenseException) // The attempt to validate the license on another control produced an exception.
				{
				}
			}
			#endregion

			// Any exception while reading the default path leaves ReportPartsDirectory null, and
			// InitializeReportLibrary then skips loading.
			try
			{
				ReportPartsDirectory = ReportsLibraryService.DefaultReportsPath;
			}
			catch (Exception)
			{
				ReportPartsDirectory = null;
			}
		}
		#endregion

		#region controls init

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void InitLayout()
		{
			base.InitLayout();
			// The resource provider is registered only at run time or when the control is unsited,
			// not inside a design-time host.
			if (Site == null || !Site.DesignMode)
			{
				InitializeReportResourceProviderService();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!DesignModeHelper.IsInDesignMode(this))
			{
				InitializeReportLibrary();
			}
		}

		private void InitializeReportLibrary()
		{
			// Loading is skipped when no directory is set or no reports library service is
			// registered. With a package service, the constructor registers no library service.
			if (string.IsNullOrEmpty(ReportPartsDirectory))
				return;
			if (!(_hostingServiceContainer.GetService<IReportsLibraryService>() is IReportsLibraryService reportsLibraryService))
				return;
			// The folder scan runs on the thread pool so it does not block the UI. The directory
			// value is captured when the work item is queued.
			ThreadPool.QueueUserWorkItem(param => reportsLibraryService.LoadFromFolder((string)param),
								ReportPartsDirectory);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected void InitializeReportResourceProviderService()
		{
			// Does nothing before the container exists. An already registered provider is kept,
			// not replaced.
			if (_hostingServiceContainer == null)
			{
				return;
			}
			if (_hostingServiceContainer.GetService(typeof(IReportResourceProvider)) == null)
			{
				_hostingServiceContainer.AddService(typeof(IReportResourceProvider), new ReportResourceProvider());
			}

		}


		private void ShowEvalBanner()
		{
			// The banner appears only when the control is unlicensed and no package service is
			// registered: a 30-pixel panel docked at the top with one label.
			if (!IsLicensed && !(_hostingServiceContainer.GetService(typeof(IPackageService)) is IPackageService))
			{
				_evalBannerPanel = new Panel
				{
					Dock = DockStyle.Top,
					Height = 30,
				};

				Label label = new Label
				{
					Text = CommonResources.DesignerEvalBannerText,
					Location = new System.Drawing.Point(12, 10),
					AutoSize = true,
				};

				_evalBannerPanel.Controls.Add(label);
				Controls.Add(_evalBannerPanel);
			}
		}

		#endregion controls init

		#region events handling

		/// <summary>
		/// Turns every command-state change into a status notification through the explicit
		/// IARDesignerService implementation.
		/// </summary>
		private void CommandsStateChanged(object sender, EventArgs e)
		{
			((IARDesignerService)this).OnStatusChanged(this);
		}

		#endregion events handling

		#region general methods
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Designer(IPackageService packageService) : this(packageService, false)
		{
			// The chained constructors have already run by now. This check then requires a
			// non-null service whose assembly name ends with a fixed public key token, compared
			// case-insensitively. A mismatch throws LicenseException.
			if (packageService == null)
				throw new ArgumentNullException(nameof(packageService));
			if (!string.Equals(GetPublicKeyToken(packageService.GetType().Assembly).Trim(), "PublicKeyToken=cc4967777c49a3ff", StringComparison.InvariantCultureIgnoreCase))
				throw new LicenseException(GetType());
		}

		/// <summary>
		/// The parameterless constructor performs full license validation and registers no package
		/// service or theme manager.
		/// </summary>
		public Designer() : this(null, true)
		{ }

		internal Designer(IThemeManager themeManager) : this(null, true, themeManager)
		{
		}

		internal Designer(DIContainer diContainer) : this(null, true)
		{
			// ServiceContainer.AddService throws when the type is already registered, so an
			// existing IDIContainer entry is removed before the new one is added.
			if (_hostingServiceContainer.GetService(typeof(IDIContainer)) != null)
			{
				_hostingServiceContainer.RemoveService(typeof(IDIContainer));
				_hostingServiceContainer.AddService(typeof(IDIContainer), diContainer);
			}
			else
			{
				_hostingServiceContainer.AddService(typeof(IDIContainer), diContainer);
			}
		}

		/// <summary>
		/// An assembly FullName looks like "Name, Version=…, Culture=…, PublicKeyToken=…". The last
		/// comma-separated part is the token entry with a leading space, which the caller trims. An
		/// unsigned assembly yields "PublicKeyToken=null".
		/// </summary>
		private static string GetPublicKeyToken(System.Reflection.Assembly assembly)
		{
			var parts = assembly.FullName.Split(',');
			if (parts == null || parts.Length == 0)
				return string.Empty;
			return parts[parts.Length - 1];
		}
		#endregion


		#region rest of methods
		ToolStripHandler ToolsHandler
		{
			get
			{
				// Created on first access and kept for the control's lifetime. Dispose releases
				// it.
				return _toolStripHandler ?? (_toolStripHandler = new ToolStripHandler(this));
			}
		}

		/// <summary>
		/// Passing by ref lets the helper null out the caller's field, so a second call finds null
		/// and returns.
		/// </summary>
		private static void DisposeAndClear<T>(ref T o) where T : class, IDisposable
		{
			if (o == null)
			{
				return;
			}

			o.Dispose();
			o = null;
		}

		#endregion rest of methods

		#region members
		/// <summary>
		/// Gets a hosting container that is intended to register user services.
		/// </summary>
		internal IServiceContainer HostingServiceContainer
		{
			get
			{
				return _hostingServiceContainer;
			}
		}

		public DesignerReportType ReportType
		{
			get
			{
				// On the Ddr engine, an FPL page report gives Page and dashboard metadata gives
				// RdlDashboard. Every other Ddr case, with or without a root designer, gives
				// RdlMultiSection. Any other engine gives Section.
				if (_impl is DdrReportImpl ddrReportImpl)
				{
					var report = _impl.Report as PageReport;
					if (report != null && DesignerHelper.IsFplReport(report))
					{
						return DesignerReportType.Page;
					}

					var reportMetadata = report?.Report;
					if (reportMetadata != null)
					{
						if (DesignerHelper.IsDashboardReport(reportMetadata))
						{
							return DesignerReportType.RdlDashboard;
						}
						else if (ddrReportImpl.RootDesigner != null)
						{
							return DesignerReportType.RdlMultiSection;
						}
					}
					return DesignerReportType.RdlMultiSection;
				}
				return DesignerReportType.Section;
			}
		}

		/// <summary>
		/// Releases the resources that are used by the designer.
		/// </summary>
		/// <param name="disposing">
		/// If true, the managed resources are released; otherwise, only unmanaged resources are released.
		/// </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				if (_toolStripHandler != null)
				{
					_toolStripHandler.Dispose();
				}

				DisposeAndClear(ref _license);

				// The host and its queued cleanup run before the listed container entries are
				// removed and the command tracker is unsubscribed and disposed.
				DestroyHost();

				if (_hostingServiceContainer != null)
				{
					_hostingServiceContainer.RemoveService(typeof(IDesignerSerializationService));
					_hostingServiceContainer.RemoveService(typeof(GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceContainer));
					_hostingServiceContainer.RemoveService(typeof(IUIService));
					_hostingServiceContainer.RemoveService(typeof(DialogService));
					_hostingServiceContainer.RemoveService(typeof(ColorEditorService));
					_hostingServiceContainer.RemoveService(typeof(CommandStateService));
				}

				if (_commandsStatus != null)
				{
					_commandsStatus.CommandsStateChanged -= CommandsStateChanged;
					_commandsStatus.Dispose();
				}

				if (_impl is DdrReportImpl)
				{
					((DdrReportImpl)_impl).ReloadReportEvent -= CleanResolvedCredentialCache;
				}

				_selection = null;
			}

			base.Dispose(disposing);

			//let pending UI events to complete
			Application.DoEvents();
		}

		/// <summary>
		/// Sets the control's name and its 944 by 448 default size.
		/// </summary>
		private void InitializeComponent()
		{
			Name = "Designer";
			Size = new Size(944, 448);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected internal bool SupressReportChanged { get; set; }

		internal void OnReportChanged(object sender, EventArgs e)
		{
			// The local copy means a concurrent unsubscribe cannot null the delegate between the
			// check and the call. The event is raised only when SupressReportChanged is false.
			var changed = Changed;
			if (changed != null && SupressReportChanged == false)
			{
				changed(sender, e);
			}
		}

		private void CreateDesignerHost(DesignerLoader loader)
		{
			// Any previous host is torn down first, so only one host and one set of cleanup steps
			// exist at a time.
			DestroyHost();
			_host = new DesignServiceProvider(_hostingServiceContainer);
			if (_resourceLocator != null)
			{
				_host.AddService(typeof(ResourceLocator), _resourceLocator);
			}

			if (_fontResolver != null)
			{
				_host.AddService(typeof(Drawing.Core.IFontsFactory), new FontsFactoryAdapter(_fontResolver));
			}

			// The tracker is detached while the document loads and only attached to the new host
			// once loading has returned.
			_commandsStatus.ChangeHost(null);
			_host.LoadDocument(loader, (System.Windows.Forms.Control)this);
			_commandsStatus.ChangeHost(_host);

			_loader = loader;

			_host.AddService(typeof(IDdrReport), _impl);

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

			// The cleanup steps are queued in this order: remove the IDdrReport service, detach
			// the engine, dispose the loader, dispose the host. DestroyHost runs them.
			_hostDisposables.Add(() => _host.RemoveService(typeof(IDdrReport)));
			_hostDisposables.Add(() => _impl.DetachHost());
			_hostDisposables.Add(() => _loader.Dispose());
			_hostDisposables.Add(_host);

			// For a page report the selection starts on its report metadata; otherwise it starts
			// on the root component itself.
			ISelectionService selService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
			if (selService != null)
			{
				// set the selection to the root component of the form, the report
				selService.SetSelectedComponents(
					new IComponent[] { (_host.RootComponent as PageReport)?.Report ?? _host.RootComponent }
					, SelectionTypes.Replace);
				_selection = new Selection(selService);
			}
			else
			{
				_selection = null;
			}

			if (_toolboxService is BaseToolbox toolbox)
			{
				toolbox.DesignerHost = _host;
			}

		}

		private void DestroyHost()
		{
			// A missing host makes this a no-op. `_isDestroying` stays true only while the queued
			// cleanup runs, and the host and loader fields are cleared afterward.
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

		/// <summary>
		/// Gets or sets a root component.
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
				// The check compares references, so assigning the current instance does nothing.
				// Only SectionReport values are handled; anything else is ignored without error.
				if (Report == value)
				{
					return;
				}
				if (value is SectionReport report)
				{
					if (report.Name != null)
					{
						// A null name skips the check. A name like "Report 1", which contains a
						// space, is not a valid identifier and throws before NewReport runs.
						if (!CodeGenerator.IsValidLanguageIndependentIdentifier(report.Name))
						{
							throw new Exception("The name '" + report.Name + "' is not a valid identifier");
						}
					}
					NewReport(report);
				}
			}
		}

		/// <summary>
		/// Gets or sets a current <see cref="SectionReport"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal SectionReport ARReport
		{
			get
			{
				// The cast throws InvalidCastException when the engine holds a non-section report
				// such as a PageReport. A null Report passes through as null.
				return (SectionReport)Report;
			}
			set
			{
				Report = value;
			}
		}

		#endregion
	}
}
