/*
 * Hosts the report designer control: it builds a service container, picks a designer engine and
 * starts a new report, and exposes settings that are forwarded to the active engine (`_impl`), the
 * grid settings or the current designer host. The constructors chain together. License handling
 * and registration of the core services run first, then `SwitchImpl` and `NewReport` create the
 * first report. `CreateDesignerHost` and `DestroyHost` rebuild the per-report host, and the
 * `Dispose` override tears everything down. Settings such as scripting, preview and tab visibility
 * are kept in fields so that each newly created host is set up with the same values.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;

// ReSharper disable InconsistentNaming

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents a report designer.
	/// </summary>
	public partial class Designer :
		UserControl,
		IUIService,
		IARDesignerService
	{
		#region fields
		/// <summary>
		/// These four flags are reapplied to `_impl` every time `CreateDesignerHost` builds a host,
		/// so they outlive host recreation.
		/// </summary>
		private bool _enablePreview = true;
		private bool _enableScripting = true;
		private bool _areReportTabsVisible = true;
		private bool _areReportTabsPanelVisible = true;

		private readonly HashSet<string> _resolvedCredentials = new HashSet<string>();

		/// <summary>
		/// Teardown actions for the current host; `CreateDesignerHost` fills it and `DestroyHost`
		/// disposes it.
		/// </summary>
		private readonly DisposableList _hostDisposables = new DisposableList();
		private ToolPanelButton _toolpanel = ToolPanelButton.All;
		private PageReportDesignerActions _pageReportDesignerAllowedActions = PageReportDesignerActions.All;
		private bool _destroySection = true;
		#endregion

		#region constructor

		/// <summary>
		/// Initializes an instance of the <see cref="Designer"/> class.
		/// </summary>
		internal Designer(bool validateLicense)
		{
			// `validateLicense` is true on the public parameterless path and false on the
			// package-service path. The second path marks the control as an editor pane and only
			// tries to obtain a license.
			if (validateLicense)
			{
				ValidateLicense();
			}
			else
			{
				_isEditorPane = true;
				try
				{
					_license = LicenseManager.Validate(typeof(Designer), this);
				}
				catch (LicenseException)
				{
					// Do nothing, the object doesn't have a valid license
				}
			}

			// If reading the default reports path throws, `ReportPartsDirectory` is set to null,
			// and `InitializeReportLibrary` then skips loading.
			try
			{
				ReportPartsDirectory = ReportsLibraryService.DefaultReportsPath;
			}
			catch (Exception)
			{
				ReportPartsDirectory = null; // possibly user don't have permissions to this folder
			}
		}

		protected override void InitLayout()
		{
			base.InitLayout();
			// The resource provider is registered only when the control is not sited in design
			// mode.
			if (Site == null || !Site.DesignMode)
			{
				InitializeReportResourceProviderService();
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!DesignModeDetector.IsInDesignMode(this))
			{
				InitializeReportLibrary();
			}
		}

		private void InitializeReportLibrary()
		{
			// Returns early when there is no folder or no reports library service. The service is
			// registered only when no package service was supplied.
			if (string.IsNullOrEmpty(ReportPartsDirectory))
			{
				return;
			}

			var rls = _hostingServiceContainer.GetService<IReportsLibraryService>();
			if (rls == null)
			{
				return;
			}

			// The folder is passed as the work item state, so `LoadFromFolder` runs on a thread
			// pool thread rather than the UI thread.
			ThreadPool.QueueUserWorkItem(obj =>
			{
				rls.LoadFromFolder((string)obj);
			}, ReportPartsDirectory);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected void InitializeReportResourceProviderService()
		{
			if (_hostingServiceContainer != null)
			{
				// Registers a `ReportResourceProvider` only if none is already present, so a
				// provider added earlier is kept.
				if (_hostingServiceContainer.GetService(typeof(IReportResourceProvider)) == null)
				{
					_hostingServiceContainer.AddService(typeof(IReportResourceProvider), new ReportResourceProvider());
				}
			}
		}

		private void ShowEvalBanner()
		{
			// No banner is added when licensed or when an `IPackageService` is registered.
			// Otherwise a 30-pixel panel is docked at the top holding the banner label.
			if (IsLicensed || _hostingServiceContainer.GetService(typeof(IPackageService)) is IPackageService)
			{
				return;
			}

			_evalBannerPanel = new Panel { Dock = DockStyle.Top, Height=30 };
			var evalBannerLabel = new Label { Text = CommonResources.DesignerEvalBannerText, Location = new Point(12, 10), AutoSize = true };
			_evalBannerPanel.Controls.Add(evalBannerLabel);
			Controls.Add(_evalBannerPanel);
		}

		private void CommandsStateChanged(object sender, EventArgs e)
		{
			((IARDesignerService)this).OnStatusChanged(this);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Designer(IPackageService packageService) :
			this(packageService, false)
		{
			// These checks run only after the chained constructors have finished, so the control
			// is already built when they throw.
			if (packageService == null)
			{
				throw new ArgumentNullException(nameof(packageService));
			}

			// Compares the trimmed last part of the package service's assembly name with a fixed
			// token string, ignoring case; a mismatch throws `LicenseException`.
			if (!string.Equals(GetPublicKeyToken(packageService.GetType().Assembly).Trim(), "PublicKeyToken=cc4967777c49a3ff", StringComparison.InvariantCultureIgnoreCase))
			{
				throw new LicenseException(GetType());
			}
		}

		/// <summary>
		/// Chains to the private constructor with no package service and license validation
		/// enabled.
		/// </summary>
		public Designer() :
			this(null, true)
		{

		}

		internal Designer(IThemeManager themeManager) :
			this(null, true, themeManager)
		{

		}

		private static string GetPublicKeyToken(Assembly assembly)
		{
			var parts = assembly.FullName.Split(',');
			if (parts == null || parts.Length == 0)
			{
				return string.Empty;
			}

			return parts[parts.Length - 1];
		}

		private Designer(IPackageService packageService, bool validateLicense, IThemeManager themeManager = null) :
			this(validateLicense)
		{
			// Set before `InitializeComponent`, so it is in place before the control's layout is
			// built.
			AppContext.SetSwitch("Switch.UseLegacyAccessibilityFeatures", false);
			InitializeComponent();

			SuspendLayout();
			Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			// The container registers itself and this control as `IUIService` and
			// `IARDesignerService`; later hosts are created with this container as their parent.
			_hostingServiceContainer = new System.ComponentModel.Design.ServiceContainer();
			_hostingServiceContainer.AddService(typeof(System.ComponentModel.Design.ServiceContainer), _hostingServiceContainer);
			_hostingServiceContainer.AddService(typeof(IUIService), this);
			_hostingServiceContainer.AddService(typeof(IToolboxService), EudToolboxService.Instance);
			_hostingServiceContainer.AddService(typeof(IARDesignerService), this);
			_designerSettings = new DesignerSettings();
			_hostingServiceContainer.AddService(typeof(IDesignSurfaceOptions), _designerSettings);

			_hostingServiceContainer.AddService(typeof(IColorEditorProvider), new ColorEditorHolder());

			// A supplied package service is registered both locally and in `GlobalServices`.
			// Without one, a reports library service is added whose error callback shows errors
			// through the registered `IUIService`, which is this control.
			if (packageService != null)
			{
				_hostingServiceContainer.AddService(typeof(IPackageService), packageService);
				GlobalServices.Instance.ReplaceOrAddService(typeof(IPackageService), packageService);
			}
			else
			{
				_hostingServiceContainer.AddService(typeof(IReportsLibraryService), new ReportsLibraryService(e => _hostingServiceContainer.GetService<IUIService>()?.ShowError(e)));
			}

			if (themeManager != null)
			{
				_hostingServiceContainer.AddService(typeof(IThemeManager), themeManager);
			}

			// The tracker's state changes are relayed through `CommandsStateChanged` to
			// `IARDesignerService.OnStatusChanged`.
			_commandsStatus = new CommandStateTracker(_host);
			_commandsStatus.CommandsStateChanged += CommandsStateChanged;
			_hostingServiceContainer.AddService(typeof(ICommandStateNotifier), _commandsStatus);

			_hostingServiceContainer.AddService(typeof(ResourceLocator), new DefaultResourceLocator());
			ResumeLayout();

			// Runs after `ResumeLayout` and after the package service is registered, since that
			// registration decides whether the banner appears.
			ShowEvalBanner();

			// Only the section default uses the section report engine; every other default type
			// starts in the page report engine.
			var designerEngine = DefaultReportType == DesignerReportType.Section
				? DesignerEngine.RdlSectionReport
				: DesignerEngine.PageReport;

			// The engine has to be switched before `NewReport` is called on `_impl`.
			SwitchImpl(designerEngine);
			_impl.NewReport(DefaultReportType);
		}

		/// <summary>
		/// Gets the first report type from list of report types in <see cref="ReportTypesConfigurator"/>.
		/// If there are no such types or the received one is unexpectedly undefined, returns <see cref="DesignerReportType.RdlMultiSection"/> default type.
		/// </summary>
		internal static DesignerReportType DefaultReportType
		{
			get
			{
				// The static configurator is created lazily on first read and reused afterwards.
				if (_reportTypesConfigurator == null)
				{
					_reportTypesConfigurator = new ReportTypeProvider(null);
				}
				// An empty list of report types falls back to RdlMultiSection.
				var defaultReportType = _reportTypesConfigurator.GetDesignerReportTypes().DefaultIfEmpty(DesignerReportType.RdlMultiSection).First();
				// Guards against a value outside the enum, which again falls back to
				// `RdlMultiSection`.
				if (!Enum.IsDefined(typeof(DesignerReportType), defaultReportType))
				{
					defaultReportType = DesignerReportType.RdlMultiSection;
				}

				return defaultReportType;
			}
		}

		internal IReportTypeProvider ReportTypesConfigurator => _reportTypesConfigurator;

		private ToolStripHandler ToolsHandler => _toolStripHandler ?? (_toolStripHandler = new ToolStripHandler(this));

		/// <summary>
		/// Gets the type of the report being designed.
		/// </summary>
		public DesignerReportType ReportType
		{
			get
			{
				// Any engine other than `DdrDesignerImpl` reports `Section`. In the DDR engine, an
				// FPL page report gives `Page` and a dashboard definition gives `RdlDashboard`;
				// everything else, including a report that is not a `PageReport`, gives
				// `RdlMultiSection`.
				if (!(_impl is DdrDesignerImpl))
				{
					return DesignerReportType.Section;
				}

				var pageReport = _impl.Report as PageReport;
				if (pageReport != null && ReportDesignHelpers.IsFplReport(pageReport))
				{
					return DesignerReportType.Page;
				}

				var reportDefinition = pageReport?.Report;
				if (reportDefinition != null && ReportDesignHelpers.IsDashboardReport(reportDefinition))
				{
					return DesignerReportType.RdlDashboard;
				}

				return DesignerReportType.RdlMultiSection;
			}
		}

		/// <summary>
		/// Called inside the <see cref="Component.Dispose(bool)" /> method of the <see cref="UserControl">control</see>.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases the toolstrip handler and the license first, then the host, then
				// removes services from the shared container, and finally unhooks command tracking
				// and the reload handler.
				if (components != null)
				{
					components.Dispose();
				}

				if (_toolStripHandler != null)
				{
					_toolStripHandler.Dispose();
				}

				DisposeAndClear(ref _license);

				DestroyHost();
				if (_hostingServiceContainer != null)
				{
					_hostingServiceContainer.RemoveService(typeof(IDesignerSerializationService));
					_hostingServiceContainer.RemoveService(typeof(GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceContainer));
					_hostingServiceContainer.RemoveService(typeof(IUIService));
					_hostingServiceContainer.RemoveService(typeof(IDialogHost));
					_hostingServiceContainer.RemoveService(typeof(IColorEditorProvider));
					_hostingServiceContainer.RemoveService(typeof(ICommandStateNotifier));
				}

				if (_commandsStatus != null)
				{
					_commandsStatus.CommandsStateChanged -= CommandsStateChanged;
					_commandsStatus.Dispose();
				}

				if (_impl is DdrDesignerImpl)
				{
					((DdrDesignerImpl)_impl).ReloadReportEvent -= CleanResolvedCredentialCache;
				}

				_selection = null;
			}

			base.Dispose(disposing);
			// Pumps pending window messages after the base disposal.
			Application.DoEvents();
		}

		private static void DisposeAndClear<T>(ref T field)
			where T : class, IDisposable
		{
			// A null field is left untouched. Otherwise the object is disposed and the caller's
			// field is set to null through `ref`, so a second call does nothing.
			if (field == null)
				return;

			field.Dispose();
			field = null;
		}

		private void InitializeComponent()
		{
			Name = "Designer";
			Size = new Size(944, 448);
		}
		#endregion

		#region public properties

		/// <summary>
		/// Gets or sets whether report change notifications are suppressed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected internal bool SupressReportChanged
		{
			get;
			set;
		}

		/// <summary>
		/// Raises the <see cref="ReportChanged" /> event.
		/// </summary>
		/// <param name="sender">The object where the event handler is attached.</param>
		/// <param name="e">An EventArgs that contains the event data.</param>
		internal void OnReportChanged(object sender, EventArgs e)
		{
			// Handlers run only when at least one is attached and `SupressReportChanged` is false.
			if ((reportChanged != null))
			{
				if (!SupressReportChanged)
				{
					reportChanged(sender, e);
				}
			}
		}

		private void CreateDesignerHost(DesignerLoader loader)
		{
			// Any existing host is torn down first, so only one host is live at a time.
			DestroyHost();

			_host = new DesignerHost2(_hostingServiceContainer);
			if (_resourceLocator != null)
			{
				_host.AddService(typeof(ResourceLocator), _resourceLocator);
			}

			if (_fontResolver != null)
			{
				_host.AddService(typeof(IFontsFactory), new FontsFactoryAdapter(_fontResolver));
			}

			// The command tracker is detached while the document loads and reattached to the new
			// host afterwards, so no command state is read from a half-loaded host.
			_commandsStatus.ChangeHost(null);
			_host.LoadDocument(loader, this);
			_commandsStatus.ChangeHost(_host);

			_loader = loader;

			// The engine is registered as `IReportDesignerHost` and attached only after the
			// document has loaded.
			_host.AddService(typeof(IReportDesignerHost), _impl);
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

			// Each teardown step is queued here so that `DestroyHost` can undo the service
			// registration, detach the engine, dispose the loader and dispose the host.
			_hostDisposables.Add(() => _host.RemoveService(typeof(IReportDesignerHost)));
			_hostDisposables.Add(() => _impl.DetachHost());
			_hostDisposables.Add(() => _loader.Dispose());
			_hostDisposables.Add(_host);

			// set selected component (root component)
			var selectionService = _host.GetService(typeof(ISelectionService)) as ISelectionService;
			if (selectionService != null)
			{
				// The root component is selected, replacing any prior selection. Without a
				// selection service, `_selection` stays null.
				selectionService.SetSelectedComponents(new IComponent[] { _host.RootComponent }, SelectionTypes.Replace);
				_selection = new Selection(selectionService);
			}
			else
			{
				_selection = null;
			}

			// setup toolbox
			if (_toolboxService is BaseToolbox toolboxService)
			{
				toolboxService.DesignerHost = _host;
			}
		}

		private void DestroyHost()
		{
			// Does nothing when no host exists, so it is safe to call from both
			// `CreateDesignerHost` and `Dispose`.
			if (_host == null)
			{
				return;
			}

			// While this flag is set, `OnLayout` skips layout, so no layout pass reaches a host
			// that is being disposed.
			_isDestroying = true;
			_commandsStatus.ChangeHost(null);
			_hostDisposables.Dispose();

			_host = null;
			_loader = null;
			_isDestroying = false;
		}

		/// <summary>
		/// Gets or sets the in-process <see cref="Report">report</see> being designed.
		/// </summary>
		[LocalizedDescriptionAttribute2("Desc_Designer_Report")]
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
				// Assigning the current report is a no-op. Only `SectionReport` values are loaded;
				// any other value, null included, leaves the report unchanged.
				if (Report == value)
				{
					return;
				}

				if (value is SectionReport sr)
				{
					// A named report must have a valid identifier as its name or an exception is
					// thrown; a null name is accepted.
					if (sr.Name != null && !CodeGenerator.IsValidLanguageIndependentIdentifier(sr.Name))
					{
						throw new Exception("The name '" + sr.Name + "' is not a valid identifier");
					}
					NewReport(sr);
				}
			}
		}

		internal SectionReport ARReport
		{
			get => (SectionReport)Report;
			set => Report = value;
		}

		/// <summary>
		/// Gets the <see cref="GrapeCity.ActiveReports.Viewer.Win.Viewer"/>.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Viewer.Win.Viewer ReportViewer
		{
			get
			{
				// Throws unless the Preview tab is active. It returns the viewer from whichever of
				// the two root designer kinds is present, or null for any other root designer.
				if (ActiveTab != DesignerTab.Preview)
				{
					throw new InvalidOperationException("Report Viewer instance available only in preview mode");
				}

				var designer = _host.GetDesigner(_host.RootComponent);
				if (designer is ReportDesigner rd)
				{
					return rd.ReportViewer;
				}

				if (designer is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner dd)
				{
					return dd.ReportViewer;
				}

				return null;
			}
		}

		#endregion

		[LocalizedDescriptionAttribute2("Desc_Designer_ColorTheme")]
		[DefaultValue(typeof(ColorTheme), "Normal")]
		[Category("Appearance")]
		public ColorTheme ColorTheme
		{
			get { return _colorTheme; }
			set
			{
				if (_colorTheme != value)
				{
					_colorTheme = value;
					// Only `Normal` and `SystemTheme` write the `ColorTheme` style entry. The new
					// value is still passed to `ReportDesignerMain` whenever one exists.
					switch (_colorTheme)
					{
						case ColorTheme.Normal:
							((IUIService)this).Styles["ColorTheme"] = ColorTheme.Normal;
							break;
						case ColorTheme.SystemTheme:
							((IUIService)this).Styles["ColorTheme"] = ColorTheme.SystemTheme;
							break;
					}

					if (ReportDesignerMain != null)
					{
						ReportDesignerMain.ColorTheme = _colorTheme;
					}
				}
			}
		}

		[Browsable(false)]
		[Obsolete("Not required anymore")]
		internal ComponentCollection Components
		{
			get { return _host.Container.Components; }
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			// During host teardown the whole layout pass, including the base call, is skipped.
			// Otherwise `ReportDesignerMain` is laid out before the base layout.
			if (!_isDestroying)
			{
				if (ReportDesignerMain != null)
				{
					ReportDesignerMain.PerformLayout();
				}

				base.OnLayout(levent);
			}
		}

		/// <summary>
		/// Gets or sets the measurement units of design surface.
		/// </summary>
		[Category("Design")]
		[LocalizedDescriptionAttribute2("Desc_Designer_DesignUnits")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MeasurementUnits DesignerUnits
		{
			get
			{
				return GridSettings2.DesignUnits;
			}
			set
			{
				GridSettings2.DesignUnits = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal distance in design units between grid points.
		/// </summary>
		[Category("Design")]
		[LocalizedDescriptionAttribute2("Desc_Designer_GridX")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int GridX
		{
			get
			{
				return GridSettings2.GridX;
			}
			set
			{
				// Zero or negative spacing is rejected; for example 0 throws and 1 is accepted.
				if (value <= 0)
					throw new ArgumentOutOfRangeException(nameof(value), CommonResources.Invalid_Grid_Value_Exception);
				GridSettings2.GridX = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertical distance in design units between grid points.
		/// </summary>
		[Category("Design")]
		[LocalizedDescriptionAttribute2("Desc_Designer_GridY")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int GridY
		{
			get
			{
				return GridSettings2.GridY;
			}
			set
			{
				// Same rule as `GridX`: the vertical spacing must be at least 1.
				if (value <= 0)
					throw new ArgumentOutOfRangeException(nameof(value), CommonResources.Invalid_Grid_Value_Exception);
				GridSettings2.GridY = value;
			}
		}

		/// <summary>
		/// Gets or sets the layout mode within the designer.
		/// </summary>
		[Category("Design")]
		[LocalizedDescriptionAttribute2("Desc_Designer_LayoutMode")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LayoutMode LayoutMode
		{
			get
			{
				return GridSettings2.LayoutMode;
			}
			set
			{
				GridSettings2.LayoutMode = value;
			}
		}

		/// <summary>
		/// Obsolete. Use <see cref="LayoutMode"/> instead.
		/// </summary>
		[Category("Design")]
		[LocalizedDescriptionAttribute2("Desc_Designer_SnapGrid")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("SnapGrid is obsoleted for designer, please use LayoutMode instead")]
		public bool SnapGrid
		{
			get
			{
				return GridSettings2.SnapGrid;
			}
			set
			{
				// Writing true selects `SnapToGrid` and false selects `Free`. Reading returns the
				// grid settings' own `SnapGrid` value.
				GridSettings2.LayoutMode = value ? LayoutMode.SnapToGrid : LayoutMode.Free;
			}
		}

		private void SetToolPanelButtons(ToolPanelButton value)
		{
			// `ToolPanelChanged` is raised only when the value actually changes.
			if (_toolpanel != value)
			{
				_toolpanel = value;
				OnToolPanelChanged(this);
			}
		}

		private void SetPageReportDesignerActions(PageReportDesignerActions value)
		{
			// `PageReportDesignerAllowedActionsChanged` is raised only when the value actually
			// changes.
			if (_pageReportDesignerAllowedActions != value)
			{
				_pageReportDesignerAllowedActions = value;
				OnPageReportDesignerAllowedActionsChanged(this);
			}
		}

		private void SetScrollingMode(GrapeCity.Viewer.Common.Model.ScrollingMode value)
		{
			// The mode is always stored, but it is pushed only to a root designer whose viewer is
			// already initialized.
			_scrollingMode = value;
			var designer = _host.GetDesigner(_host.RootComponent);
			if (designer is ReportDesigner rd &&
			    rd.IsReportViewerInitialized)
			{
				rd.ReportViewer.ScrollingMode = value;
			}

			if (designer is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner dd &&
				dd.IsReportViewerInitialized)
			{
				dd.ReportViewer.ScrollingMode = value;
			}
		}

		internal event EventHandler ReportTypeChanged
		{
			add
			{
				// Handlers for `ReportTypeChanged` are stored in `activeEngineSwitched`.
				activeEngineSwitched = (EventHandler)Delegate.Combine(activeEngineSwitched, value);
			}
			remove
			{
				activeEngineSwitched = (EventHandler)Delegate.Remove(activeEngineSwitched, value);
			}
		}

		internal event EventHandler ToolPanelChanged
		{
			add
			{
				// Handlers for `ToolPanelChanged` are stored in `closingHandler` and raised by
				// `OnToolPanelChanged`.
				closingHandler = (EventHandler)Delegate.Combine(closingHandler, value);
			}
			remove
			{
				closingHandler = (EventHandler)Delegate.Remove(closingHandler, value);
			}
		}

		private void OnToolPanelChanged(object sender)
		{
			if (closingHandler != null)
			{
				closingHandler(sender, EventArgs.Empty);
			}
		}

		internal event EventHandler PageReportDesignerAllowedActionsChanged
		{
			add
			{
				// Handlers for `PageReportDesignerAllowedActionsChanged` are stored in
				// `activatedHandler` and raised by `OnPageReportDesignerAllowedActionsChanged`.
				activatedHandler = (EventHandler)Delegate.Combine(activatedHandler, value);
			}
			remove
			{
				activatedHandler = (EventHandler)Delegate.Remove(activatedHandler, value);
			}
		}

		private void OnPageReportDesignerAllowedActionsChanged(object sender)
		{
			if (activatedHandler != null)
			{
				activatedHandler(sender, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the zoom value of the active view.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(1f)]
		[LocalizedDescriptionAttribute2("Desc_Designer_Zoom")]
		public float Zoom
		{
			get
			{
				float res;
				// Reads the current zoom as percent text from the designer action. If that text
				// cannot be parsed, the getter returns 1.
				return ZoomHelper.PercentToFloat((string)QueryActionValue(DesignerAction.ZoomValue), out res) 
					? res
					: 1f;
			}
			set
			{
				// The value is validated first, then sent as percent text through the `ZoomValue`
				// action.
				ZoomHelper.Validate(value, "Zoom");
				ExecuteAction(DesignerAction.ZoomValue, ZoomHelper.FloatToPercent(value));
			}
		}

		private void SetDataSourceIconVisibility(bool value)
		{
			// An unchanged value returns at once. A changed value is always stored in the
			// settings, even when no designer view or Detail section exists to show it.
			if (_designerSettings.ShowDataSourceIcon == value)
				return;

			_designerSettings.ShowDataSourceIcon = value;
			var reportDesignerView = GetReportDesignerView();
			if (reportDesignerView == null)
				return;

			var designSurfaceView = reportDesignerView.DesignSurfaceView;
			// Only the first section title surface whose section is a `Detail` gets the icon flag.
			// Its layout is then invalidated so that the change is drawn.
			var detailSection = designSurfaceView.Items.OfType<SectionTitleSurface>()
				.FirstOrDefault(s => s.Section is Detail);
			if (detailSection == null)
				return;

			detailSection.DisplayDataSourceIcon = value;
			designSurfaceView.InvalidateLayout();

			if (PropertyGrid != null)
				PropertyGrid.Refresh();
		}

		/// <summary>
		/// Gets or sets the internal visibility of Report Tabs control.
		/// </summary>
		[LocalizedDescriptionAttribute2("Desc_Designer_ReportTabsVisible")]
		[Category("Appearance")]
		public bool ReportTabsVisible
		{
			get { return _areReportTabsVisible; }
			set
			{
				// Writes made while there is no host are ignored and the field keeps its old
				// value. A later `CreateDesignerHost` therefore applies the old value.
				if (_host == null)
					return;
				if (value == _areReportTabsVisible)
					return;

				_areReportTabsVisible = value;
				_impl.SetReportTabsVisible(value);
			}
		}

		/// <summary>
		/// Gets or sets the internal visibility of Report Explorer Panel
		/// that shows or hides Report Explorer and Report Tabs controls simultaneously.
		/// </summary>
		[LocalizedDescriptionAttribute2("Desc_Designer_ReportTabsPanelVisible")]
		public bool ReportTabsPanelVisible
		{
			get => _areReportTabsPanelVisible;
			set
			{
				// Unlike `ReportTabsVisible`, this setter stores the value and forwards it to the
				// engine without checking for a host or an unchanged value.
				_areReportTabsPanelVisible = value;
				_impl.SetReportTabsPanelVisible(value);
			}
		}

		/// <summary>
		/// Gets or sets the maximum number of pages in the preview window.
		/// </summary>
		[LocalizedDescriptionAttribute2("Desc_Designer_PreviewPages")]
		public int PreviewPages
		{
			get
			{
				return GridSettings2.PreviewPages;
			}
			set
			{
				// The allowed range is 0 through 10000 inclusive; for example 10001 throws and 0
				// is accepted.
				if (value < 0 || value > 10000)
					throw new ArgumentOutOfRangeException(nameof(value), value, CommonResources.PreviewPagesOutOfRangeMessage);
				GridSettings2.PreviewPages = value;
			}
		}

		/// <summary>
		/// Gets or sets the whether user will be prompted if report to designer contains no items.
		/// </summary>
		[LocalizedDescriptionAttribute2("Desc_Designer_PromptUser")]
		public bool PromptUser
		{
			get { return GridSettings2.PromptUser; }
			set { GridSettings2.PromptUser = value; }
		}
	}
}
