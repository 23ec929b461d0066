/*
 * Hosts the visual root designer for a page report document and wires it into the design host's
 * service container. Initialize registers the services the designer needs and installs this object
 * as the type-descriptor filter. It then builds the adorner stack: a decoration layer, a ruler
 * strip across the top and left edges, and a scrollable Sections panel. That panel stacks the
 * header, body and footer designers of the active report section. Notification-service events
 * funnel into UpdateUI, which re-lays out the panel and is deferred while an undo runs.
 * InitToolbox fills the toolbox tab that matches the design mode, and Dispose removes the services
 * this designer registered and unhooks its events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Common.Tools;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DesignSize = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize;
using Glyphs = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using Action = System.Action;
using Image = System.Drawing.Image;
using Rectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	// Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using DesignerActionService = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService;
	using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
	/// <summary>
	/// Root designer and design-surface control in one object. The Custom toolbox filter makes the
	/// toolbox ask IToolboxUser.GetToolSupported on this class before enabling an item, and
	/// ITypeDescriptorFilterService lets it rewrite properties and attributes for every component
	/// in the container.
	/// </summary>
	[ToolboxItem(false)]
	[ToolboxItemFilter("GrapeCity.ActiveReports.PageReportModel.ReportComponent", ToolboxItemFilterType.Custom)]
	public sealed class ReportDefinitionDesigner : Control, IRootDesigner, IReportDesignerFactory, IToolboxUser, ITypeDescriptorFilterService
	{
		#region static fields and constants
		/// <summary>
		/// Attached to every ToolboxItem built in InitToolbox; the Require filter type marks the
		/// item as usable only by designers that carry the matching filter string.
		/// </summary>
		private static readonly ToolboxItemFilterAttribute[] ToolboxFilter = new[] { new ToolboxItemFilterAttribute("GrapeCity.ActiveReports.PageReportModel.ReportComponent", ToolboxItemFilterType.Require) };
		/// <summary>
		/// Each entry pairs a configuration flag name with the toolbox type it governs.
		/// ApplyVisibilitySettings removes the type from the toolbox list when GetConfigFlag
		/// returns false for that name. Enabled is passed as the second argument, and only the
		/// chart entry passes true.
		/// </summary>
		private static readonly List<ConfigItem> _configItems = new List<ConfigItem>
		{
			new ConfigItem("EnableMatrix", typeof(PageReportModel.Matrix)),
			new ConfigItem("EnableChart", typeof(PageReportModel.DV.Chart), enabled: true),
			new ConfigItem("EnableChartClassic", typeof(PageReportModel.Chart)),
		};
		#endregion


		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IEnumerable<IComponent> Layers
		{
			get
			{
				var reportDesigner = ReportDesigner;
				// Any missing link in the chain (no report designer, no designer properties, no
				// layer list) yields an empty array, so callers can enumerate without null checks.
				if (reportDesigner?.DesignerProperties?.Layers == null)
					return new IComponent[0];
				return reportDesigner.DesignerProperties.Layers;
			}
		}

		/// <summary>
		/// Set by UpdateDesignerMode; InitToolbox switches on it to choose which toolbox tab to
		/// fill and show.
		/// </summary>
		public new DesignMode Mode { get; set; }

		/// <summary>
		/// Exposed so the ruler glyphs can check whether the panel's scrollbars are visible when
		/// computing their bounds.
		/// </summary>
		internal Control SectionsPanel => _sections;
		IPackageService PackageService => GetService(typeof(IPackageService)) as IPackageService;


		/// <summary>
		/// Services resolve through the PageReport's site, not this control's own site, so every
		/// lookup returns null until Initialize has set _pageReport and while the report is
		/// unsited.
		/// </summary>
		protected override object GetService(Type serviceType)
		{
			return _pageReport?.Site?.GetService(serviceType);
		}

		/// <summary>
		/// Cached lazily, and only a non-null host is kept, so a lookup made before the report is
		/// sited is retried on the next access.
		/// </summary>
		internal IDesignerHost DesignerHost
		{
			get
			{
				if (_host == null)
					_host = GetService(typeof(IDesignerHost)) as IDesignerHost;

				return _host;
			}
		}

		public PageReport PageReport
		{
			get { return _pageReport; }
		}

		public int ActiveSectionIndex { get; set; }

		/// <summary>
		/// Reads through ActiveSectionIndex and repairs it when it is out of range. For example,
		/// with 3 sections and an index of 5, the index resets to 0 and the first section is
		/// returned. With no sections the index also becomes 0 and null is returned. The result is
		/// cached in _reportSection.
		/// </summary>
		public ReportSection CurrentReportSection
		{
			get
			{
				if (ActiveSectionIndex >= PageReport.Report.ReportSections.Count)
					ActiveSectionIndex = 0;
				if (PageReport.Report.ReportSections.Count == 0)
					return null;
				_reportSection = PageReport.Report.ReportSections[ActiveSectionIndex];
				return _reportSection;
			}
		}

		internal BehaviorService BehaviorService => _behaviorService;

		internal ConversionService ConversionService => _conversionService;

		/// <summary>
		/// Both coordinates are zero. With a metric culture service, the zero is built in
		/// centimeters instead of as Length.Zero; without a culture service, Length.Zero is used.
		/// </summary>
		private DesignPoint GetStartingPoint()
		{
			Length x = Length.Zero;
			if (_cultureService != null)
			{
				if (_cultureService.IsMetric)
				{
					x = new Length(0, Length.Unit.Centimeters);
				}
			}
			return new DesignPoint(x, x);
		}

		/// <summary>
		/// Drops a new item of the toolbox type at the origin point; ToolPicked uses this overload.
		/// </summary>
		internal bool AddNewComponent(Type toolboxType)
		{
			var point = GetStartingPoint();
			return AddNewComponent(toolboxType, point);
		}

		/// <summary>
		/// Returns false for a null type or when no composite designer accepts the type. Otherwise
		/// the item is added at the given location with a default DesignSize, and the method
		/// returns true.
		/// </summary>
		internal bool AddNewComponent(Type toolboxType, DesignPoint location)
		{
			if (toolboxType == null)
				return false;
			var designer = GetAcceptedCompositeDesigner(toolboxType);
			if (designer == null)
				return false;
			designer.Add(toolboxType, location, new DesignSize());
			return true;
		}

		/// <summary>
		/// Adds an existing item and runs the optional addAction inside one transaction. It returns
		/// false without a transaction when the resolved designer is not a ReportComponentDesigner
		/// or refuses the item.
		/// </summary>
		internal bool AddComponent(ReportItem reportItem, DesignPoint location, Action addAction = null)
		{
			var designer = GetAcceptedCompositeDesigner(reportItem);
			var componentDesigner = designer as ReportComponentDesigner;
			if (componentDesigner == null || !designer.CanAccept(reportItem))
			{
				return false;
			}

			bool ok = false;
			// If Add or addAction throws, ok stays false, EndTransaction(false) runs in the
			// finally block, and the exception still propagates to the caller.
			componentDesigner.StartTransaction();
			try
			{
				designer.Add(reportItem, location);
				addAction?.Invoke();
				ok = true;
			}
			finally
			{
				componentDesigner.EndTransaction(ok);
			}

			return true;
		}

		/// <summary>
		/// Picks the designer that will receive a new item, based on the current selection. It
		/// returns null when the host, the sections panel or the selection service is missing.
		/// </summary>
		private IReportItemCompositeDesigner GetAcceptedCompositeDesigner(object reportItem)
		{
			if (DesignerHost == null)
				return null;
			if (_sections == null)
				return null;
			if (_selectionService == null)
				return null;

			var primarySelection = _selectionService.PrimarySelection as ReportComponent;
			IMasterContentService masterContentService = _serviceContainer.GetService<IMasterContentService>();
			// A selected report section sends items to its body's SectionDesigner. Any other
			// non-Report selection starts a walk from its designer up through Parent designers
			// until one is a composite that CanAccept the item. If the chain ends first, the
			// result is null and nothing is added.
			if (!(primarySelection is Report) && primarySelection != null)
			{
				if (primarySelection is ReportSection reportSection)
				{
					if (DesignerHost.GetDesigner(reportSection.Body) is SectionDesigner designer)
					{
						return designer;
					}
					return null;
				}
				var designerForSelection = DesignerHost.GetDesigner(primarySelection) as ReportComponentDesigner;
				while (designerForSelection != null)
				{
					if (designerForSelection is IReportItemCompositeDesigner reportItemComposite && reportItemComposite.CanAccept(reportItem))
						return reportItemComposite;
					designerForSelection = designerForSelection.Parent;
				}
				return null;
			}
			// With no selection or the Report itself selected, items target the active section:
			// nothing when its body is protected by master content, the FPL designer for FPL
			// reports, otherwise the body designer currently shown in the panel.
			if (PageReport.Report != null && ReportDesignHelpers.IsItemProtected(masterContentService, CurrentReportSection.Body))
			{
				return null;
			}
			if (PageReport.Report.IsFplReport())
			{
				return PageReport.Report.GetFplDesigner(DesignerHost);
			}
			return _sections.BodyDesigner;
		}

		/// <summary>
		/// No-op until InitializeAdorners has created the panel; otherwise Sections.UpdateAll
		/// realigns widths and restacks the sections below the resized one.
		/// </summary>
		internal void UpdateAllSections(SectionDesigner sourceSection, int deltaX, int deltaY)
		{
			if (_sections == null)
				return;
			_sections.UpdateAll(sourceSection, deltaX, deltaY);
		}

		/// <summary>
		/// Returns the panel's live ControlCollection, so it reflects later UpdateUI rebuilds
		/// rather than a snapshot.
		/// </summary>
		internal ICollection GetAllSections()
		{
			return _sections.Controls;
		}

		/// <summary>
		/// Created on first access, for example by IRootDesigner.GetView. IsReportViewerInitialized
		/// reads the field directly so that checking it never forces the view into existence.
		/// </summary>
		internal ReportDefinitionDesignerView MainView => _mainView ?? (_mainView = new ReportDefinitionDesignerView(this));
		internal bool IsReportViewerInitialized => _mainView != null && _mainView.IsReportViewerInitialized;


		/// <summary>
		/// Ignores null. Otherwise it replaces the designed document and recomputes Mode from its
		/// report.
		/// </summary>
		internal void UpdateDesignerMode(PageReport pageReport)
		{
			if (pageReport == null)
				return;
			_pageReport = pageReport;
			Mode = GetDesignMode(PageReport.Report);
		}

		/// <summary>
		/// A Dashboard viewer type wins even for FPL reports; otherwise FPL reports map to Standard
		/// and everything else to MultiSection. The FPL test reads _pageReport, not the report
		/// argument.
		/// </summary>
		DesignMode GetDesignMode(Report report)
		{
			var mode = Design.DesignMode.MultiSection;
			var isFplReport = _pageReport.IsFplReport();

			if (report.ViewerType == ViewerType.Dashboard)
				mode = Design.DesignMode.Dashboard;
			else if (isFplReport)
				mode = Design.DesignMode.Standard;
			return mode;
		}

		internal Viewer.Win.Viewer ReportViewer => MainView.ReportViewer;

		/// <summary>
		/// Closes an active in-place text editor without waiting. Each missing piece (selection
		/// service, UI service, primary selection) ends the call silently.
		/// </summary>
		internal void ExitEditModeImmediately()
		{
			if (_selectionService == null)
				return;

			var uiService = _serviceContainer.GetService(typeof(CoreUIService)) as CoreUIService;
			if (uiService == null)
				return;

			var component = _selectionService.PrimarySelection as IComponent;
			if (component == null)
				return;

			// Only a TextItemDesigner whose editor the UI service reports as active is
			// deactivated; other selections are left alone.
			if (DesignerHost.GetDesigner(component) is TextItemDesigner designer && uiService.IsInPlaceEditorActive(designer))
			{
				designer.DeactivateEditorImmediately();
			}
		}

		#region Private Properties

		/// <summary>
		/// Collects cleanup for services that InitCoreServices created itself, so Dispose removes
		/// only those and leaves services supplied by an outer host in place.
		/// </summary>
		private readonly DisposableList _disposables = new DisposableList();
		/// <summary>
		/// Runs once, before the first instance or static member is used, so the resource injection
		/// is in place before InitToolbox reads ToolboxResources.
		/// </summary>
		static ReportDefinitionDesigner()
		{
			EmbeddedResourceManager.InjectTo(typeof(ToolboxResources), typeof(CommonResources));
		}

		/// <summary>
		/// Only sets the control text; all real setup happens in Initialize, once a PageReport is
		/// available.
		/// </summary>
		public ReportDefinitionDesigner()
		{
			Text = "reportsCoreDesigner";
		}

		#endregion

		#region Private Fields

		AdornerKeyFilter _filter;
		IServiceContainer _serviceContainer;
		PageReport _pageReport;
		BehaviorService _behaviorService;
		CoreNotificationService _notificationService;
		ICoreSelectionTrackService _selectionService;
		ReportItemToolboxProvider2 _typeResolver;
		IImageLocator _imageLocator;
		UndoService _undoService;
		/// <summary>
		/// Set when UpdateUI is called during an undo, then consumed by OnUndone to run the
		/// postponed update once the undo finishes.
		/// </summary>
		bool _uiUpdatePending;
		Sections _sections;
		Ruler _ruler;
		/// <summary>
		/// Whether the Report itself is in the selection; CornerGlyph draws its inner box convex
		/// when true and concave otherwise.
		/// </summary>
		bool _isSelected;
		DesignerCultureService _cultureService;

		private static bool _evalShown;

		DecorationManager _decorationLayer;
		DesignSurfaceConstraintsService _designSurfaceConstraintsService;
		ConversionService _conversionService;
		readonly DesignerVerbCollection _verbs = new DesignerVerbCollection();
		ReportDefinitionDesignerView _mainView;
		ICommandProcessor _commandProcessor;
		IDesignerHost _host;
		/// <summary>
		/// Backing cache for CurrentReportSection; the getter overwrites it on every read.
		/// </summary>
		ReportSection _reportSection;
		/// <summary>
		/// Guards Dispose against running its cleanup twice.
		/// </summary>
		bool _isDisposed;

		/// <summary>
		/// Shared by all designer instances. The ruler's Background theme element writes it, and
		/// OnPaint uses it for the corner squares beside visible scrollbars.
		/// </summary>
		private static Color RulerPanelBackColor { get; set; } = SystemColors.ControlLight;
		#endregion

		#region Public Methods

		/// <summary>
		/// Throws for a null document. Order matters: InitCoreServices creates the behavior
		/// service, decoration layer and ruler that InitializeAdorners consumes, and it also
		/// resolves the notification and undo services that AttachEvents subscribes to.
		/// </summary>
		internal void Initialize(PageReport document)
		{
			if (document == null)
				throw new ArgumentNullException(nameof(document));

			_pageReport = document;

			InitCoreServices();
			InitializeAdorners();
			AttachEvents();
			// UserPaint with Opaque and AllPaintingInWmPaint skips the separate background erase,
			// so OnPaint and the adorners must cover every pixel themselves.
			SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
			UpdateStyles();
		}

		/// <summary>
		/// Fills the squares where the ruler strip meets a visible scrollbar. For example, with a
		/// 17 px vertical scrollbar it fills a rectangle at x = Width - 17, y = 0, 17 wide and
		/// Ruler.Height tall; the horizontal case fills the bottom-left square.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (_sections != null && _sections.VerticalScroll.Visible)
			{
				var rect = new Rectangle(Width - SystemInformation.VerticalScrollBarWidth, 0, SystemInformation.VerticalScrollBarWidth, Ruler.Height);
				e.Graphics.FillRectangle(new SolidBrush(RulerPanelBackColor), rect);
			}
			if (_sections != null && _sections.HorizontalScroll.Visible)
			{
				var rect = new Rectangle(0, Height - SystemInformation.HorizontalScrollBarHeight, Ruler.Width, SystemInformation.HorizontalScrollBarHeight);
				e.Graphics.FillRectangle(new SolidBrush(RulerPanelBackColor), rect);
			}
			base.OnPaint(e);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Most services are added only when the container lacks them, so services from an outer
		/// host win. The services this designer owns are registered unconditionally: conversion,
		/// design-surface constraints, behavior, the designer factory, part host, image locator,
		/// name creation, decoration and ruler. Services that need the fully populated container
		/// queue their Initialize calls for the end.
		/// </summary>
		void InitCoreServices()
		{
			// Without a service container there is nothing to register into, so the rest of setup
			// is skipped.
			_serviceContainer = DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
			if (_serviceContainer == null)
				return;
			// Installed first so that every later type-descriptor query made while services are
			// being created already goes through this object's filter.
			InstallCustomFilterService();

			// The fonts factory found or added here is reused below for text metrics and the image
			// locator. When the container has none, the shared FontsFactoryProvider instance is
			// both used and registered.
			var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
			IFontsFactory fontsFactory = (IFontsFactory)_serviceContainer.GetService(typeof(IFontsFactory));
			if (fontsFactory == null)
			{
					fontsFactory = FontsFactoryProvider.Instance;
					_serviceContainer.AddService(typeof(IFontsFactory), FontsFactoryProvider.Instance);
				
			}

			// Text metrics are built from the fonts factory and the line-breaking setting read
			// from the global configuration.
			if (_serviceContainer.GetService(typeof(ITextMetricsProvider)) == null)
			{
				var textMetrics = new TextMetricsProvider(
					fontsFactory,
					new TextMetricsProvider.TextSettings
					{
						LineBreaking = configurationManager.GetLineBreaking()
					});
				_serviceContainer.AddService(typeof(ITextMetricsProvider), textMetrics);
			}

			// Initialize callbacks for services created here, run after all registrations so each
			// one can resolve its peers from the container.
			var postInitializingServices = new List<Action<IServiceProvider>>();

			if (_serviceContainer.GetService(typeof(ICoreSelectionTrackService)) == null)
			{
				// A selection tracker is created only when none exists, and its Initialize is
				// deferred to the end.
				var trackerService = new LogicalSelectionService();
				_serviceContainer.AddService(typeof(ICoreSelectionTrackService), trackerService);
				postInitializingServices.Add(trackerService.Initialize);
			}

			_typeResolver = GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) as ReportItemToolboxProvider2;
			// Resolved through the report's site rather than through _serviceContainer, so it
			// yields whatever tracker that site exposes.
			_selectionService = GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;

			if (!(_serviceContainer.GetService(typeof(DesignerActionUIService)) is DesignerActionUIService))
			{
				_serviceContainer.AddService(typeof(DesignerActionUIService), new DesignerActionUIService());
			}

			_serviceContainer.AddService(typeof(DesignerActionService), new DesignerActionService());
			if (_serviceContainer.GetService(typeof(CoreUIService)) == null)
			{
				_serviceContainer.AddService(typeof(CoreUIService), new CoreUIService(_serviceContainer));
			}

			// The dialog host is registered with a creator callback, so the DesignerUIService is
			// built only when something first requests IDialogHost.
			if (GetService(typeof(IDialogHost)) == null)
			{
				_host.AddService(typeof(IDialogHost), (iServiceContainer, type) => new DesignerUIService(this));
			}

			_notificationService = _serviceContainer.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
			if (_notificationService == null)
			{
				_notificationService = new CoreNotificationService(_serviceContainer);
				_serviceContainer.AddService(typeof(CoreNotificationService), _notificationService);
			}
			if (!(_serviceContainer.GetService(typeof(DesignerTransactionService)) is DesignerTransactionService))
			{
				_serviceContainer.AddService(typeof(DesignerTransactionService), new DesignerTransactionService(_serviceContainer));
			}

			// Only an undo service created here gets its removal and disposal queued in
			// _disposables; one supplied by the container's owner is left to that owner.
			_undoService = _serviceContainer.GetService(typeof(UndoService)) as UndoService;
			if (_undoService == null)
			{
				_undoService = new UndoService();
				_serviceContainer.AddService(typeof(UndoService), _undoService);

				postInitializingServices.Add(_undoService.Initialize);

				_disposables.Add(
					() => _serviceContainer.RemoveService(typeof(UndoService)));
				_disposables.Add(_undoService);
			}

			// Same ownership rule as the undo service: the command handler is removed from the
			// container on dispose only when this designer added it.
			if (_serviceContainer.GetService(typeof(ICommandTarget)) == null)
			{
				_serviceContainer.AddService(typeof(ICommandTarget), new ReportDesignerCommandHandler(_serviceContainer).DisposeWith(_disposables));
				_disposables.Add(() => _serviceContainer.RemoveService(typeof(ICommandTarget)));
			}

			// Conversion, design-surface constraints and behavior services are always replaced
			// with fresh instances bound to this designer.
			_conversionService = new ConversionService(_serviceContainer);
			_serviceContainer.AddService(typeof(ConversionService), _conversionService);

			var designSurfaceService = new DesignSurfaceConstraints();
			_serviceContainer.AddService(typeof(DesignSurfaceConstraintsService), designSurfaceService);

			postInitializingServices.Add(designSurfaceService.Initialize);

			// The behavior service receives this control as its surface. AdornerKeyFilter, the
			// decoration manager, the ruler and the Sections panel all read _behaviorService, so
			// they must be created after this line.
			_behaviorService = new BehaviorService(_serviceContainer, this);
			_serviceContainer.AddService(typeof(BehaviorService), _behaviorService);

			// Registers this object as the designer factory, so section and item designers are
			// obtained through GetDesigner, which sites the component and adds its designer to the
			// default adorner.
			_serviceContainer.AddService(typeof(IReportDesignerFactory), this);
			_serviceContainer.AddService(typeof(IReportPartHost), new PageReportPartImporter(DesignerHost));

			if (_serviceContainer.GetService(typeof(DesignerActionPanelManager)) == null)
			{
				_serviceContainer.AddService(typeof(DesignerActionPanelManager), new DesignerActionPanelManager(_serviceContainer));
			}

			_imageLocator = new DesignImageLocator(_pageReport, fontsFactory);
			_serviceContainer.AddService(typeof(IImageLocator), _imageLocator);
			// Any existing name creation service is removed first, so the registered one is always
			// bound to this report.
			if (_serviceContainer.GetService(typeof(INameCreationService)) != null)
				_serviceContainer.RemoveService(typeof(INameCreationService));
			_serviceContainer.AddService(typeof(INameCreationService), new NameCreationService2(_pageReport));
			// The filter's constructor throws when _behaviorService is null, which is why it is
			// created only after the behavior service exists.
			_filter = new AdornerKeyFilter(this);

			// May be null; GetStartingPoint falls back to Length.Zero in that case.
			_cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;

			_decorationLayer = new DecorationManager(this, _behaviorService);
			_serviceContainer.AddService(typeof(DecorationManager), _decorationLayer);

			// The ruler is handed to the package theme manager and to any host theme manager,
			// which reach its glyph colors through IColorableControl.
			_ruler = new Ruler(this);
			PackageService?.ThemeManager?.AddControl(_ruler);
			_serviceContainer.AddService(typeof(Ruler), _ruler);

			if (_host.GetService(typeof(IThemeManager)) is IThemeManager tm) tm.AddControl(_ruler);

			// A tile-provider manager backed by the global configuration is added only when the
			// container has none.
			if (_serviceContainer.GetService(typeof(ITileProvidersManager)) == null)
			{
				var configurationManager2 = GlobalServices.Instance.EnsureConfigurationManager();
				_serviceContainer.AddService(typeof(ITileProvidersManager), new ConfigurableTileProvidersManager(configurationManager2));
			}
			if (_serviceContainer.GetService(typeof(IErrorMessageProvider)) == null)
			{
				_serviceContainer.AddService(typeof(IErrorMessageProvider), new ErrorMessageProvider());
			}
			// Deferred initializers run in reverse registration order. For example, with the list
			// [tracker, undo, surface], surface constraints initialize first, then undo, then the
			// tracker. Only services created in this call appear in the list.
			foreach (var postInitializingService in postInitializingServices.Reverse<Action<IServiceProvider>>())
			{
				postInitializingService(_serviceContainer);
			}
		}

		#endregion

		#region IDesigner Interface

		/// <summary>
		/// Forwards to Initialize(PageReport). A component that is not a PageReport arrives there
		/// as null and is rejected with ArgumentNullException.
		/// </summary>
		void IDesigner.Initialize(IComponent component)
		{
			var report = component as PageReport;
			if (component == null)
				throw new ArgumentException("Invalid component type", nameof(component));
			Initialize(report);
		}

		#endregion

		#region IToolboxUser Interface
		/// <summary>
		/// Rebuilds the toolbox. It empties all three report tabs, chooses one tab from Mode, drops
		/// items disabled by configuration, then adds the items the root designer's IToolboxUser
		/// supports under localized names. It returns early with no items when the global toolbox
		/// service is missing or has no items, and after clearing when there is no root component
		/// or root toolbox user.
		/// </summary>
		public void InitToolbox()
		{
			var coreToolboxService = GlobalServices.Instance.GetService(typeof(CoreToolboxService)) as CoreToolboxService;
			if (coreToolboxService == null)
			{
				return;
			}
			var itemsInfo = coreToolboxService.GetToolboxItems().ToList();
			if (itemsInfo == null || itemsInfo.Count == 0)
			{
				return;
			}
			// Falls back to the shared EudToolboxService instance when the host offers no
			// IToolboxService.
			var service = DesignerHost.GetService(typeof(IToolboxService)) as IToolboxService ?? EudToolboxService.Instance;
			// When VSHosted, the tab names are resource patterns formatted with the major version;
			// otherwise fixed resource strings are used.
			var edrTabName = VSHosted ? string.Format(CommonResources.CalroRenamicsReportsTabName, GrapeCity.ActiveReports.Design.Win.Internal.ProductInfo.MajorVersion) : CommonResources.CalroRenamicsReportsTabNameEud;
			var mstrTabName = VSHosted ? string.Format(CommonResources.RdlMultiSectionReportsTabName, GrapeCity.ActiveReports.Design.Win.Internal.ProductInfo.MajorVersion) : CommonResources.RdlMultiSectionReportsTabNameEud;
			var dashTabName = VSHosted ? string.Format(CommonResources.RdlDashboardReportsTabName, GrapeCity.ActiveReports.Design.Win.Internal.ProductInfo.MajorVersion) : CommonResources.RdlDashboardReportsTabNameEud;
			// All three tabs are emptied before refilling, so switching modes does not leave items
			// from another mode behind.
			RemoveToolBoxItems(service, edrTabName);
			RemoveToolBoxItems(service, mstrTabName);
			RemoveToolBoxItems(service, dashTabName);
			// Standard mode gets the FPL tab only for FPL reports; a non-FPL Standard report, like
			// any unlisted mode, uses the empty tab name.
			var tabName = Mode switch
			{
				Design.DesignMode.Standard => _pageReport.IsFplReport() ? edrTabName : string.Empty,
				Design.DesignMode.MultiSection => mstrTabName,
				Design.DesignMode.Dashboard => dashTabName,
				_ => string.Empty
			};

			var host = DesignerHost;
			if (host.RootComponent == null)
				return;

			var user = host.GetDesigner(host.RootComponent) as IToolboxUser;
			if (user == null)
				return;

			// Modifies itemsInfo in place before the loop, so disabled types are never offered to
			// GetToolSupported.
			ApplyVisibilitySettings(itemsInfo);

			foreach (var info in itemsInfo)
			{
				var tb = new ToolboxItem(Type.GetTypeFromHandle(info.TypeHandle))
				{
					Filter = ToolboxFilter
				};
				if (user.GetToolSupported(tb))
				{
					// The display name, or the type name when no display name is set, serves as
					// the resource key; a missing resource leaves the key itself as the shown
					// name.
					string startStr = info.DisplayName ?? info.Type.Name;
					tb.DisplayName = ToolboxResources.ResourceManager.GetString(startStr)
						?? startStr;
					tb.Bitmap = info.Bitmap;

					service.AddToolboxItem(tb, tabName);
				}
			}

			// For the built-in toolbox, the selection is cleared and only the group whose text
			// equals tabName stays visible.
			if (service is BaseToolbox baseToolbox)
			{
				baseToolbox.Selected = null;
				foreach (Group group in baseToolbox.Groups)
				{
					group.Visible = group.Text == tabName;
				}
			}

			service.SelectedCategory = tabName;
			service.Refresh();
		}

		/// <summary>
		/// For each config entry whose flag reads false, the first toolbox entry of that exact type
		/// is removed. When no entry matches, FirstOrDefault yields null, the Contains test fails,
		/// and the list is unchanged.
		/// </summary>
		private void ApplyVisibilitySettings(List<ToolboxItemInfo> itemsInfo)
		{
			foreach (var config in _configItems)
			{
				if (GridSettings2.GetConfigFlag(config.Name, config.Enabled))
					continue;

				var item = itemsInfo.FirstOrDefault(i => i.Type == config.Type);
				if (!itemsInfo.Contains(item))
					continue;

				itemsInfo.Remove(item);
			}
		}

		private static void RemoveToolBoxItems(IToolboxService service, string tabName)
		{
			var items = service.GetToolboxItems(tabName);
			if (items == null || items.Count <= 0) return;
			// Items are copied into an array first, so the removals below do not iterate the
			// collection they are changing.
			var tbs = new ToolboxItem[items.Count];
			items.CopyTo(tbs, 0);
			foreach (var tb in tbs)
			{
				service.RemoveToolboxItem(tb, tabName);
			}
		}

		/// <summary>
		/// True whenever the site exposes an IPackageService; it selects the versioned tab names in
		/// InitToolbox.
		/// </summary>
		internal bool VSHosted => this.PackageService != null;
		#endregion

		#region IDesigner Interface

		IComponent IDesigner.Component
		{
			get { return _pageReport; }
		}

		public void DoDefaultAction() { }

		public DesignerVerbCollection Verbs
		{
			get { return _verbs; }
		}
		#endregion

		#region IRootDesigner Interface

		/// <summary>
		/// Only the default view technology is supported; it returns the lazily created MainView,
		/// and any other value throws NotSupportedException.
		/// </summary>
		object IRootDesigner.GetView(ViewTechnology technology)
		{
			if (technology == ViewTechnology.Default)
				return MainView;
			throw new NotSupportedException("Specified ViewTechnology not supported.");
		}

		ViewTechnology[] IRootDesigner.SupportedTechnologies
		{
			get { return new[] { ViewTechnology.Default }; }
		}

		#endregion

		#region IReportDesignerFactory Interface

		/// <summary>
		/// Central way to obtain a component's designer. Null input returns null. Sections.UpdateUI
		/// calls it repeatedly for the same components.
		/// </summary>
		ReportComponentDesigner IReportDesignerFactory.GetDesigner(IReportComponent component)
		{
			if (component == null) return null;

			// Siting comes first, because the host can create and return a designer only for a
			// sited component.
			DesignerHost.SiteReportComponent(component);
			var designer = DesignerHost.GetDesigner(component) as ReportComponentDesigner;
			// A designer that is found is registered with the default adorner; Sections.UpdateUI
			// undoes this for sections that are not shown.
			if (designer != null)
				_behaviorService.AddToDefaultAdorner(designer);

			return designer;
		}

		#endregion

		#region IToolboxUser Interface

		/// <summary>
		/// The add result is not checked: the behavior service is told the selected toolbox item
		/// was used even when no designer accepted it.
		/// </summary>
		void IToolboxUser.ToolPicked(ToolboxItem tool)
		{
			if (tool == null)
				throw new ArgumentNullException(nameof(tool));

			AddNewComponent(ReportDesignHelpers.GetType(tool));
			if (_behaviorService != null)
				_behaviorService.SelectedToolboxItemUsed();
		}

		/// <summary>
		/// Support is decided by the PageReport for the CLR type behind the toolbox item.
		/// </summary>
		bool IToolboxUser.GetToolSupported(ToolboxItem tool)
		{
			if (tool == null)
				throw new ArgumentNullException(nameof(tool));

			return _pageReport.GetToolSupported(ReportDesignHelpers.GetType(tool));
		}

		#endregion

		#region Custom Filter - ITypeDescriptorFilterService Interface

		/// <summary>
		/// Keeps the previous filter service, so the filter methods can chain to it and
		/// RemoveCustomFilterService can restore it on dispose.
		/// </summary>
		private void InstallCustomFilterService()
		{
			oldService = _serviceContainer.GetService(typeof(ITypeDescriptorFilterService)) as ITypeDescriptorFilterService;
			_serviceContainer.RemoveService(typeof(ITypeDescriptorFilterService));
			_serviceContainer.AddService(typeof(ITypeDescriptorFilterService), this);
		}

		private void RemoveCustomFilterService()
		{
			_serviceContainer.RemoveService(typeof(ITypeDescriptorFilterService));
			if (oldService != null)
				_serviceContainer.AddService(typeof(ITypeDescriptorFilterService), oldService);
		}


		#region ITypeDescriptorFilterService Members

		private ITypeDescriptorFilterService oldService;


		/// <summary>
		/// The PageReport itself shows no properties, and true reports the empty set as cacheable.
		/// Other components go to the previous filter, or are returned unchanged and cacheable when
		/// there was none.
		/// </summary>
		public bool FilterProperties(IComponent component, IDictionary properties)
		{
			if (component == _pageReport)
			{
				properties.Clear();
				return true;
			}
			return (oldService == null || oldService.FilterProperties(component, properties));
		}

		/// <summary>
		/// Chains to the previous filter first, then overlays attributes. Report components get the
		/// designer attributes registered for their exact type, and custom report items get a
		/// DesignerAttribute looked up from the design configuration. Each entry is stored under
		/// the attribute's TypeId, so it replaces an existing attribute with the same key.
		/// </summary>
		public bool FilterAttributes(IComponent component, IDictionary attributes)
		{
			var retVal = ((oldService == null) || oldService.FilterAttributes(component, attributes));

			if (component is IReportComponent reportComponent && ComponentsDesigners.Attributes.TryGetValue(reportComponent.GetType(), out Attribute[] designerAttributes))
				designerAttributes.ForEach(a => attributes[a.TypeId] = a);

			if (component is CustomReportItem crp && attributes != null)
			{
				var typeDescriptorName = crp.Type;
				var designerTypeName = string.Empty;
				var conf = GlobalServices.Instance.EnsureDesignConfiguration();
				if (conf != null)
				{
					if (!string.IsNullOrEmpty(typeDescriptorName))
					{	
						Type designerType;
						// There is designer for InputType rather than CustomReportItem for InputType.
						// Then I will put InputType for Designer
						if (typeDescriptorName == "InputField")
						{
							// For an InputField whose InputType is anything but Text, the enum
							// value's name becomes the designer lookup key. With Text, which is
							// also the fallback passed to the reader, the key stays InputField.
							var cinpType = crp.GetCustomPropertyAsEnum<InputType>("InputType", InputType.Text);
							designerType = conf.CustomItemDesigners.GetDesignerForCustomTypeName(cinpType != InputType.Text ? cinpType.ToString() : typeDescriptorName);
						}
						else
						{
							designerType = conf.CustomItemDesigners.GetDesignerForCustomTypeName(typeDescriptorName);
						}
						if (designerType != null)
						{
							designerTypeName = designerType.AssemblyQualifiedName;
						}
					}
					if (!string.IsNullOrEmpty(designerTypeName))
					{
						// Built from the assembly-qualified name with IDesigner as the base type;
						// when no designer type was found, the name stays empty and no attribute
						// is written.
						var designerAttribute = new DesignerAttribute(designerTypeName, typeof(IDesigner));
						attributes[designerAttribute.TypeId] = designerAttribute;
					}
				}
			}

			return retVal;
		}

		public bool FilterEvents(IComponent component, IDictionary events)
		{
			return (oldService == null || oldService.FilterEvents(component, events));
		}

		#endregion

		/// <summary>
		/// Null when the host has no designer for the report or its designer is not a
		/// ReportDesigner.
		/// </summary>
		internal ReportDesigner ReportDesigner => DesignerHost.GetDesigner(_pageReport.Report) as ReportDesigner;

		/// <summary>
		/// Created on first key press and reused afterwards.
		/// </summary>
		internal ICommandProcessor CommandProcessor => _commandProcessor ?? (_commandProcessor = new ReportDefinitionDesignerCommandProcessor(this));

		/// <summary>
		/// Command-processor shortcuts are checked before the behavior service sees a key-down, and
		/// only unhandled keys reach the base implementation.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyCode)
		{
			if (CommandProcessor.ProcessCmdKey(keyCode))
				return true;
			if (msg.Msg == 0x100) // WM_KEYDOWN
			{
				if (_behaviorService.ProcessKeyDown(msg))
					return true;
			}

			return base.ProcessCmdKey(ref msg, keyCode);
		}
		#endregion

		#region Disposal
		/// <summary>
		/// Cleanup order: owned services from _disposables first, then the key filter, then the
		/// original filter service is restored. Events are detached before the services that raise
		/// them are disposed, and each service is removed from the container before it is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposal runs once, re-entered from its view's Disposed event too (Mono's Control.Dispose does not return
			// early while disposing). The base dispose runs even if cleanup throws.
			if (_isDisposed) return;
			_isDisposed = true;

			try
			{
				if (disposing)
				{
					_disposables.Dispose();

					if (_filter != null)
					{
						_filter.Dispose();
						_filter = null;
					}
					// Restoring the previous filter service early means later type-descriptor
					// queries no longer reach this half-disposed object.
					RemoveCustomFilterService();
					DetachEvents();
					if (_sections != null)
					{
						_sections.Dispose();
						_sections = null;
					}
					if (_notificationService != null)
					{
						_serviceContainer.RemoveService(typeof(CoreNotificationService));
						_notificationService.Dispose();
					}
					if (_behaviorService != null)
					{
						_serviceContainer.RemoveService(typeof(BehaviorService));
						_behaviorService.Dispose();
						_behaviorService = null;
					}
					if (_decorationLayer != null)
					{
						_serviceContainer.RemoveService(typeof(DecorationManager));
						_decorationLayer.Dispose();
						_decorationLayer = null;
					}
					if (_ruler != null)
					{
						PackageService?.ThemeManager?.RemoveControl(_ruler);
						_serviceContainer.RemoveService(typeof(Ruler));
						_ruler = null;
					}

					if (_mainView != null)
						_mainView.Dispose();

					// Cleared last, so any late call sees null services rather than disposed ones.
					_serviceContainer = null;
					_notificationService = null;
					_conversionService = null;
					_undoService = null;
					_imageLocator = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Focus is passed to the sections panel so keyboard and wheel input land there;
		/// base.OnGotFocus, and therefore the GotFocus event, is skipped in that case.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			if (_sections != null)
			{
				_sections.Focus();
				return;
			}

			base.OnGotFocus(e);
		}

		/// <summary>
		/// Subscribes only to services that InitCoreServices resolved; DetachEvents mirrors it
		/// exactly, so the two must stay in step.
		/// </summary>
		void AttachEvents()
		{
			if (_notificationService != null)
			{
				_notificationService.ComponentChanged += OnComponentChanged;
				_notificationService.SelectionChanged += OnSelectionChanged;
				_notificationService.ScaleChanged += OnScaleChanged;
			}

			if (_undoService != null)
				_undoService.Undone += OnUndone;
		}

		void DetachEvents()
		{
			if (_notificationService != null)
			{
				_notificationService.ComponentChanged -= OnComponentChanged;
				_notificationService.SelectionChanged -= OnSelectionChanged;
				_notificationService.ScaleChanged -= OnScaleChanged;
			}

			if (_undoService != null)
				_undoService.Undone -= OnUndone;
		}


		/// <summary>
		/// Runs the layout update that UpdateUI postponed during the undo; the flag is cleared
		/// first, so nested calls do not repeat it.
		/// </summary>
		void OnUndone(object sender, EventArgs e)
		{
			// check that there is something to update
			if (!_uiUpdatePending)
				return;
			_uiUpdatePending = false;
			UpdateUI();
		}

		/// <summary>
		/// Only changes to the document, its report, sections, pages, bodies or headers and footers
		/// trigger a relayout; changes to ordinary items do not.
		/// </summary>
		void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e.Component == PageReport || e.Component == PageReport.Report || e.Component is ReportSectionPage || e.Component is ReportSection || e.Component is Body || e.Component is PageHeaderFooter)
			{
				// When the section list itself changed, the tab strip is re-pointed at
				// ActiveSectionIndex, which CurrentReportSection may have reset.
				if (e.Member?.Name == "ReportSections")
					ReportDesigner.TabPagesService.SelectTab(ActiveSectionIndex);
				UpdateUI();
			}
		}

		/// <summary>
		/// After the base handles WM_WINDOWPOSCHANGED, a full Refresh repaints the ruler and
		/// adorners at the new position or size.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == 0x47) // WM_WINDOWPOSCHANGED
			{
				Refresh();
			}
		}

		void OnScaleChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Records whether the Report is selected for the corner glyph and repaints the adorners.
		/// With more than one section, it switches the active section to the one containing the
		/// primary selection, then always relays out.
		/// </summary>
		void OnSelectionChanged(object sender, EventArgs e)
		{
			if (_selectionService == null || _behaviorService == null)
				return;
			bool isSelected = _selectionService.GetComponentSelected(_pageReport.Report);
			_isSelected = isSelected;
			_behaviorService.Invalidate();
			var component = _selectionService.PrimarySelection as IComponent;

			if (component != null && PageReport.Report.ReportSections.Count > 1)
			{
				var reportSection = ReportDesignHelpers.GetReportSection(component);
				if (reportSection != null)
					UpdateCurrentReportSection(reportSection);
			}

			UpdateUI();
		}

		/// <summary>
		/// An unknown section (IndexOf of -1) falls back to index 0. The tab selection is re-synced
		/// even when the section did not change.
		/// </summary>
		void UpdateCurrentReportSection(ReportSection reportSection)
		{
			if (CurrentReportSection != reportSection)
			{
				int index = PageReport.Report.ReportSections.IndexOf(reportSection);
				ActiveSectionIndex = index >= 0 ? index : 0;
			}

			ReportDesigner.TabPagesService?.SelectTab(ActiveSectionIndex);
		}

		/// <summary>
		/// AutoScrollPosition reports negative offsets, so the getter negates them. For example, a
		/// view scrolled 120 px down reads Y = -120 and returns 120; the setter passes values
		/// straight to AutoScrollPosition.
		/// </summary>
		internal Point ScrollPosition
		{
			get
			{
				return new Point(-_sections.AutoScrollPosition.X, -_sections.AutoScrollPosition.Y);
			}
			set { _sections.AutoScrollPosition = value; }
		}

		/// <summary>
		/// Subtracts the system scrollbar size from the client rectangle for each scrollbar the
		/// panel currently shows.
		/// </summary>
		internal Rectangle DisplayRectangleWithoutScrollBars
		{
			get
			{
				Rectangle rect = ClientRectangle;
				if (_sections.VerticalScroll.Visible)
					rect.Width -= SystemInformation.VerticalScrollBarWidth;
				if (_sections.HorizontalScroll.Visible)
					rect.Height -= SystemInformation.HorizontalScrollBarHeight;

				return rect;
			}
		}

		/// <summary>
		/// During an undo, only _uiUpdatePending is set, and OnUndone performs the update later.
		/// Otherwise layout is suspended while the report is re-sited if needed and the panel
		/// relays out, then layout resumes and the control and its children are invalidated.
		/// </summary>
		internal void UpdateUI()
		{
			// if undo is in processes hold the UI update
			if (_undoService != null && _undoService.UndoInProgress)
			{
				_uiUpdatePending = true;
				return;
			}

			SuspendLayout();
			try
			{
				if (_pageReport.Report.Site == null)
				{
					// removed report gets null site, so we re-site it
					DesignerHost.SiteReportComponent(_pageReport.Report);
				}

				_sections.UpdateUI();
			}
			finally
			{
				// ResumeLayout(true) forces the pending layout even if the panel update threw.
				ResumeLayout(true);
			}
			Invalidate(true);
		}

		/// <summary>
		/// Key messages routed through child controls reach the adorner filter first; a message it
		/// handles goes no further.
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		protected override bool ProcessKeyPreview(ref Message m)
		{
			if (_filter != null)
			{
				if (_filter.PreProcessKeyMessage(ref m))
					return true;
			}

			return base.ProcessKeyPreview(ref m);
		}

		/// <summary>
		/// For key-down messages, the filter's answer is final and the base is not consulted; false
		/// lets normal key processing continue.
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		public override bool PreProcessMessage(ref Message msg)
		{
			if (msg.Msg == 0x100) // WM_KEYDOWN
			{
				return _filter != null && _filter.PreProcessKeyMessage(ref msg);
			}

			return base.PreProcessMessage(ref msg);
		}

		internal object SectionAt(Point location)
		{
			return _sections.GetSectionAtPoint(location);
		}

		internal Point PointToSection(Point p, object sectionDesigner)
		{
			return _sections.PointToSection(p, sectionDesigner);
		}
		#endregion
		#region Adorner Window
		/// <summary>
		/// Must run after InitCoreServices. The decoration adorner is inserted at index 0 of the
		/// adorner list, and the ruler adorner goes in as top-level. The Sections constructor adds
		/// the panel to this control and needs _behaviorService, and its adorner is appended last.
		/// </summary>
		void InitializeAdorners()
		{
			_behaviorService.Adorners.Insert(0, _decorationLayer.Adorner);
			_behaviorService.Adorners.AddTopLevel(_ruler.Adorner);
			_sections = new Sections(this);
			_behaviorService.Adorners.Add(_sections.SectionsAdorner);
		}
		#endregion
		#region UpdateZoom

		/// <summary>
		/// True only when the behavior service consumed the wheel event as a zoom; false before the
		/// panel exists.
		/// </summary>
		internal bool UpdateZoom(MouseEventArgs mouseEventArgs)
		{
			if (_sections != null)
			{
				if (_sections.UpdateZoom(mouseEventArgs))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Lets the caller route wheel events to panel scrolling; false before the panel exists.
		/// </summary>
		internal bool ScrollView(MouseEventArgs mouseEventArgs)
		{
			return _sections != null && _sections.ScrollView(mouseEventArgs);
		}

		#endregion

		#region Helper functions

		/// <summary>
		/// Checks whether the given adorner is one of the root-level adorners added by
		/// the root designer. If so, true will be returned, false otherwise.
		/// </summary>
		/// <param name="adorner">The adorner object being tested.</param>
		/// <returns>True if the given adorner is one of the root-level adorners added by
		/// the root designer, otherwise false.</returns>
		internal bool IsRootAdorner(Glyphs.Adorner adorner)
		{
			// Only the sections adorner and the ruler adorner count; the decoration adorner
			// inserted in InitializeAdorners does not.
			if (adorner == null)
				return false;

			if (adorner == _sections.SectionsAdorner || adorner == _ruler.Adorner)
				return true;

			return false;
		}

		/// <summary>
		/// Non-client mouse messages, such as those over the panel's scrollbars, arrive at this
		/// control. When the cursor is inside the panel, they are forwarded synchronously to the
		/// panel's handle and its result is copied back, so the scrollbars respond as usual.
		/// </summary>
		internal bool PreProcessNCMessages(ref Message m)
		{
			if (_sections == null)
				return false;

			// WM_NCHITTEST, WM_NCMOUSEMOVE .. WM_NCMBUTTONDBLCLK
			if (m.Msg == 0x84 || (m.Msg >= 0xA0 && m.Msg <= 0xA9))
			{
				if (_sections.Bounds.Contains(PointToClient(MousePosition)))
				{
					// HandleRef keeps the panel reachable for the duration of the native
					// SendMessage call.
					m.Result = NativeMethods.SendMessage(new HandleRef(_sections, _sections.Handle), m.Msg, m.WParam, m.LParam);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A lazy query re-evaluated on each enumeration. It covers only section designers that are
		/// direct children of the panel and keeps the snap glyphs reported as visible.
		/// </summary>
		internal IEnumerable<Glyphs.Glyph> GetAllSnapGlyphs()
		{
			return _sections.Controls.OfType<ReportComponentDesigner>()
				.SelectMany(designer => designer.ControlGlyph.GetAllSnapGlyphs())
				.Where(glyph => ReportDesignHelpers.GetDesignerVisible(glyph));
		}
		#endregion

		#region Designer Events
		/// <summary>
		/// Thin wrapper that forwards key messages to the owning designer's behavior service. Its
		/// constructor throws ArgumentNullException when the designer or that service is missing.
		/// </summary>
		sealed class AdornerKeyFilter : IDisposable
		{
			readonly ReportDefinitionDesigner reportDefinitionDesigner;
			bool isDisposed;

			#region Constructor
			public AdornerKeyFilter(ReportDefinitionDesigner reportDefinitionDesigner)
			{
				if (reportDefinitionDesigner == null || reportDefinitionDesigner._behaviorService == null)
					throw new ArgumentNullException(nameof(reportDefinitionDesigner));

				this.reportDefinitionDesigner = reportDefinitionDesigner;
			}
			#endregion

			#region Public Methods
			public bool PreProcessKeyMessage(ref Message m)
			{
				return reportDefinitionDesigner._behaviorService.PreProcessKeyMessage(ref m);
			}
			#endregion

			#region IDisposable Implementation

			/// <summary>
			/// Only marks the filter as disposed; it holds no resources of its own.
			/// </summary>
			public void Dispose()
			{
				if (isDisposed) return;

				isDisposed = true;
			}

			#endregion
		}
		#endregion
		#region Sections Panel

		/// <summary>
		/// Immutable pairing of a configuration flag name, a toolbox type and the flag's Enabled
		/// argument (false unless given).
		/// </summary>
		private class ConfigItem
		{
			public string Name { get; }
			public Type Type { get; }

			public bool Enabled { get; }

			public ConfigItem(string name, Type type, bool enabled = false)
			{
				Name = name;
				Type = type;
				Enabled = enabled;
			}
		}

		/// <summary>
		/// Scrollable child panel placed to the right of and below the ruler strip. It stacks the
		/// active section's header, body and footer designers top to bottom. Its adorner carries
		/// one glyph that paints the empty background.
		/// </summary>
		sealed class Sections : Panel
		{
			#region Private Fields

			/// <summary>
			/// The section currently laid out; UpdateUI compares against it to detect a section
			/// switch and rebuild its children.
			/// </summary>
			ReportSection _currentReportSection;
			/// <summary>
			/// Set while WndProc handles a scroll message, so the Move event that scrolling causes
			/// on the first section does not trigger a full repaint.
			/// </summary>
			bool _scrollProcessed;
			bool isDisposed;

			readonly ReportDefinitionDesigner reportDesigner;
			/// <summary>
			/// Sum of the stacked section heights from the last UpdateUI, adjusted by UpdateAll as
			/// sections resize; it sets the scroll height.
			/// </summary>
			int sectionsHeight;


			#endregion

			#region Constructor

			/// <summary>
			/// Positions the panel at (Ruler.Width, Ruler.Height) and clamps its size to zero or
			/// more. It adds itself to the designer's controls and follows the designer's size
			/// changes until Dispose unsubscribes.
			/// </summary>
			public Sections(ReportDefinitionDesigner reportDesigner)
			{
				if (reportDesigner == null)
					return;

				this.reportDesigner = reportDesigner;
				Text = "reportsSectionsPanel";

				AutoScroll = true;
				Top = Ruler.Height;
				Left = Ruler.Width;
				Width = Math.Max(0, reportDesigner.Width - Ruler.Width);
				Height = Math.Max(0, reportDesigner.Height - Ruler.Height);

				SectionsAdorner = new Glyphs.Adorner(reportDesigner._behaviorService);
				SectionsAdorner.Glyphs.Add(new EmptySpaceGlyph(this));

				reportDesigner.Controls.Add(this);
				reportDesigner.SizeChanged += RootDesignerBoundsChanged;
				SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
				UpdateStyles();

				this.Scroll += OnReportSectionsScroll;
			}

			#endregion

			/// <summary>
			/// Repaints only what scrolling exposed: a band twice the scroll step wide at the edge
			/// being scrolled toward, plus the matching ruler. For example, a vertical step of +10
			/// with a client height of 400 and Ruler.Height of 20 invalidates y = 400 + 20 - 20 =
			/// 400, 20 px tall, across the full designer width.
			/// </summary>
			void OnReportSectionsScroll(object sender, ScrollEventArgs e)
			{
				// If the scrolling step is zero then nothing needs to be done
				var scrollStep = e.NewValue - e.OldValue;
				if (scrollStep == 0)
					return;

				// Invalidate the regions of the ruler based on the type/direction of the scroll
				var invalidatedAdornerRegion = (e.ScrollOrientation == ScrollOrientation.VerticalScroll) ?
					new Rectangle(0, scrollStep > 0 ? Math.Max(0, ClientRectangle.Height + Ruler.Height - scrollStep * 2) : Math.Min(Ruler.Height, reportDesigner.Bounds.Height + scrollStep), reportDesigner.Bounds.Width, Math.Abs(scrollStep) * 2) :
					new Rectangle(scrollStep > 0 ? Math.Max(0, ClientRectangle.Width + Ruler.Width - scrollStep * 2) : Math.Min(Ruler.Width, Bounds.Width), 0, Math.Abs(scrollStep) * 2, reportDesigner.Bounds.Height);

				// The ruler region is the vertical ruler column below the corner for vertical
				// scrolls and the horizontal ruler row right of the corner for horizontal ones;
				// each is one pixel wider to cover its border line.
				var invalidatedRulerRegion = (e.ScrollOrientation == ScrollOrientation.VerticalScroll) ?
					new Rectangle(0, Ruler.Height, Ruler.Width + 1, reportDesigner.Bounds.Height - Ruler.Height) :
					new Rectangle(Ruler.Width, 0, reportDesigner.Bounds.Width - Ruler.Width, Ruler.Height + 1);

				reportDesigner.BehaviorService.Invalidate(invalidatedAdornerRegion);
				reportDesigner.BehaviorService.Invalidate(invalidatedRulerRegion);
			}

			protected override void OnMouseWheel(MouseEventArgs e)
			{
				// zooming happens in UpdateZoom, so nothing happens here
				if ((ModifierKeys & Keys.Control) == Keys.Control)
				{
					return;
				}

				base.OnMouseWheel(e);
			}

			#region Internal Methods

			/// <summary>
			/// Chooses which scrollbar the wheel drives from the modifier keys by toggling HScroll
			/// and VScroll, then runs the base wheel handling. With neither modifier, the flags
			/// keep their previous values. It always reports the event as handled.
			/// </summary>
			internal bool ScrollView(MouseEventArgs e)
			{
				if (ScrollableTools.IsHorizontalScrollableByKeys(ModifierKeys))
				{
					this.HScroll = true;
					this.VScroll = false;
				}
				else if (ScrollableTools.IsVerticalScrollableByKeys(ModifierKeys))
				{
					this.HScroll = false;
					this.VScroll = true;
				}
				base.OnMouseWheel(e);
				return true;
			}

			/// <summary>
			/// Delegates to the behavior service, which decides whether the wheel event is a zoom
			/// gesture.
			/// </summary>
			internal bool UpdateZoom(MouseEventArgs e)
			{
				if (reportDesigner._behaviorService != null)
				{
					if (reportDesigner._behaviorService.PreProcessMouseWheel(e))
						return true;
				}
				return false;
			}

			#endregion

			#region Overrides

			/// <summary>
			/// Adorner window bounds are refreshed before the base raises Resize, so handlers
			/// already see matching bounds.
			/// </summary>
			protected override void OnResize(EventArgs e)
			{
				reportDesigner._behaviorService.AdjustAdornerWindowBounds();
				base.OnResize(e);
			}

			/// <summary>
			/// Returning the current position stops the panel from jumping to bring a focused child
			/// section into view.
			/// </summary>
			protected override Point ScrollToControl(Control activeControl)
			{
				return AutoScrollPosition;
			}
			#endregion

			#region Public Methods

			/// <summary>
			/// Lays out the active section. After a section switch, it sites every section's
			/// components if needed, removes other sections' designers from the default adorner,
			/// and clears the children. It then stacks header, body and footer from top = 0. For
			/// example, heights of 50, 300 and 40 give tops 0, 50 and 350 (plus the empty-space
			/// offset) and sectionsHeight 390.
			/// </summary>
			public void UpdateUI()
			{
				if (reportDesigner.PageReport == null)
				{
					return;
				}
				if (reportDesigner.CurrentReportSection == null)
				{
					return;
				}

				bool switched = false;
				if (_currentReportSection != reportDesigner.CurrentReportSection)
				{
					_currentReportSection = reportDesigner.CurrentReportSection;
					// An unsited section means its designers were never created, so all sections'
					// pages, headers, bodies and footers are sited and given designers in one
					// pass.
					if (_currentReportSection.Site == null)
					{
						foreach (var rs in reportDesigner.PageReport.Report.ReportSections)
						{
							((IReportDesignerFactory)reportDesigner).GetDesigner(rs);
							reportDesigner.DesignerHost.SiteReportComponent(rs.Page);
							if (rs.Page.PageHeader != null)
								((IReportDesignerFactory)reportDesigner).GetDesigner(rs.Page.PageHeader);
							((IReportDesignerFactory)reportDesigner).GetDesigner(rs.Body);
							if (rs.Page.PageFooter != null)
								((IReportDesignerFactory)reportDesigner).GetDesigner(rs.Page.PageFooter);
						}
					}
					// Designers of sections not on screen are detached from the default adorner,
					// so their glyphs do not paint or hit-test.
					foreach (var rs in reportDesigner.PageReport.Report.ReportSections.Where(a => a != _currentReportSection))
					{
						var designer = ((IReportDesignerFactory)reportDesigner).GetDesigner(rs);
						reportDesigner._behaviorService.RemoveFromDefaultAdorner(designer);
					}

					switched = true;

					// remove all designers
					Controls.Clear();
				}
				// The Move handler is detached during relayout, so repositioning the first section
				// does not repaint repeatedly. It is reattached afterwards to whichever control is
				// now first.
				if (Count > 0)
				{
					this[0].Move -= SectionMoveHandler;
				}
				var top = 0;

				var headerSection = UpdateSection(_currentReportSection.Page.PageHeader, top, false, switched);
				if (headerSection != null)
					top += headerSection.Height;

				// The body is the last section only when there is no footer; a footer is always
				// last.
				var bodySection = UpdateSection(_currentReportSection.Body, top, _currentReportSection.Page.PageFooter == null, switched);
				if (bodySection != null)
					top += bodySection.Height;

				var footerSection = UpdateSection(_currentReportSection.Page.PageFooter, top, true, switched);
				if (footerSection != null)
					top += footerSection.Height;

				sectionsHeight = top;

				if (Count > 0)
				{
					this[0].Move += SectionMoveHandler;
				}

				// The extra empty-space margin on the right applies only when a body exists.
				var margin = bodySection != null ? SectionDesigner.EmptySpaceLength : 0;
				// The minimum scroll size is the section's display width plus the margins, and the
				// stacked height plus empty space above and below. For example, sectionsHeight 390
				// gives 390 + 2 × EmptySpaceLength.
				this.AutoScrollMinSize =
					new Size(
						reportDesigner.ConversionService.ToDisplayWidth(_currentReportSection.Width) + margin + SectionDesigner.EmptySpaceLength,
						sectionsHeight + 2 * SectionDesigner.EmptySpaceLength);
			}

			/// <summary>
			/// First BodyDesigner among the children, or null before the first layout or when the
			/// section has no body designer.
			/// </summary>
			public BodyDesigner BodyDesigner
			{
				get
				{
					foreach (var sec in Controls)
					{
						if (sec is SectionDesigner section)
						{
							var bd = section as BodyDesigner;
							if (bd != null)
								return bd;
						}
					}
					return null;
				}
			}

			/// <summary>
			/// The point is in screen coordinates. Each section's bounds are hit-tested in panel
			/// coordinates, and the hit section resolves the original screen point. Every child
			/// must be a SectionDesigner, or the foreach cast throws.
			/// </summary>
			internal object GetSectionAtPoint(Point location)
			{
				var pt = PointToClient(location);
				foreach (SectionDesigner sec in Controls)
				{
					var bounds = sec.Bounds;
					bounds.Size = new Size(sec.Width, sec.Height);
					if (bounds.Contains(pt))
					{
						return sec.SectionAt(location);
					}
				}
				return null;
			}

			/// <summary>
			/// Finds the child whose component is the given object and converts the screen point
			/// into its coordinates; Point.Empty when none matches.
			/// </summary>
			internal Point PointToSection(Point p, object sectionDesigner)
			{
				var pt = PointToClient(p);
				foreach (SectionDesigner sec in Controls)
				{
					if (sec.Component == sectionDesigner)
					{
						return sec.PointToSection(p);
					}
				}
				return Point.Empty;
			}

			/// <summary>
			/// Returns null for a child that is not a SectionDesigner.
			/// </summary>
			public SectionDesigner this[int index]
			{
				get { return Controls[index] as SectionDesigner; }
			}

			public int Count
			{
				get { return Controls.Count; }
			}

			/// <summary>
			/// Keeps sections consistent after one resized by (deltaX, deltaY). If any width
			/// differs, all sections take the source's width. Horizontal changes repaint only the
			/// affected strip of the surface and ruler. Vertical changes restack every section
			/// below the source.
			/// </summary>
			public void UpdateAll(SectionDesigner sourceSection, int deltaX, int deltaY)
			{
				if (sourceSection == null || Count < 1)
					return;

				bool invalidateAll = false;

				for (int i = 0; i < Count; i++)
				{
					if (!this[i].IsSameWidth(sourceSection))
					{
						invalidateAll = true;
						break;
					}
				}

				if (invalidateAll)
				{
					for (int i = 0; i < Count; i++)
					{
						this[i].MakeSameWidth(sourceSection);
					}
				}

				// For example, a body growing by 30 px raises sectionsHeight by 30; the restack
				// loop below then moves the footer down to the body's new bottom.
				sectionsHeight += deltaY;

				if (invalidateAll || deltaX != 0)
				{
					// paint in ruler
					Rectangle rect = new Rectangle(sourceSection.Right, 0, 0, Height + Ruler.Height);
					// A zero-width rectangle at the source's right edge spans the panel plus the
					// ruler height, so this first invalidation only nudges the ruler column at
					// that edge.
					reportDesigner._behaviorService.Invalidate(rect);

					// With multiple columns, the strip runs from Right - |deltaX| to the parent's
					// right edge. The body is repainted too when the source was a header or
					// footer, since its column layout depends on the width.
					if (reportDesigner.CurrentReportSection.Page.Columns > 1)
					{
						rect.X = rect.X + (deltaX < 0 ? deltaX : -deltaX);
						rect.Width = this.Parent.ClientSize.Width - rect.Left;

						if (!(sourceSection is BodyDesigner))
						{
							reportDesigner._behaviorService.Invalidate(reportDesigner._behaviorService.ControlRectInAdornerWindow(BodyDesigner));
						}
					}
					else if (deltaX > 0)
					{
						// Single column growing by deltaX: the strip starts deltaX left of the new
						// right edge and adds the selection-frame width. For example, deltaX 15
						// repaints Right - 15 across 15 + frame pixels.
						rect.X -= deltaX;
						rect.Width += deltaX + ControlBodyGlyph.ThinSelectionFrameSize.Width;
					}
					else if (deltaX < 0)
					{
						// Shrinking: the strip starts at the new right edge and spans |deltaX|
						// plus the frame width; with deltaX 0 but unequal widths, it runs from the
						// right edge to the panel's edge.
						rect.Width -= (deltaX - ControlBodyGlyph.ThinSelectionFrameSize.Width);
					}
					else
						rect.Width = Width - sourceSection.Right;

					reportDesigner._behaviorService.Invalidate(rect);

					// A width-only change needs no restacking, so the method stops here.
					if (deltaY == 0)
						return;
				}
				else
				{
					// Neither width nor height changed: the whole adorner surface is repainted and
					// nothing moves.
					if (deltaY == 0)
					{
						reportDesigner._behaviorService.Invalidate();
						return;
					}
				}

				// Sections above and including the source keep their positions; each one after it
				// is placed directly below the previous one, starting at the source's bottom.
				var movingDown = false;
				var top = 0;
				for (int i = 0; i < Count; i++)
				{
					if (movingDown)
					{
						this[i].Top = top;
						top += this[i].Height;
					}
					else if (this[i] == sourceSection)
					{
						top = sourceSection.Bottom;
						movingDown = true;
					}
				}
				reportDesigner._behaviorService.Invalidate();
			}

			#endregion

			#region Message Consumers

			/// <summary>
			/// The flag is reset on every message and set only for WM_HSCROLL and WM_VSCROLL before
			/// base handling, so Move events raised during the scroll see it.
			/// </summary>
			protected override void WndProc(ref Message m)
			{
				_scrollProcessed = false;
				if (m.Msg == 0x114 || m.Msg == 0x115) // WM_HSCROLL, WM_VSCROLL
				{
					_scrollProcessed = true;
				}

				base.WndProc(ref m);
			}

			/// <summary>
			/// The first Move after a scroll message only clears the flag, because the scroll
			/// handler already invalidated the exposed regions; other moves repaint the whole
			/// adorner surface.
			/// </summary>
			private void SectionMoveHandler(object sender, EventArgs e)
			{
				if (_scrollProcessed)
				{
					_scrollProcessed = false;
					return;
				}

				if (reportDesigner._behaviorService != null)
					reportDesigner._behaviorService.Invalidate();
			}


			/// <summary>
			/// Follows the designer's size minus the ruler strip, without the zero clamp used in
			/// the constructor. Sections refix their layout only when the panel's location actually
			/// changed.
			/// </summary>
			private void RootDesignerBoundsChanged(object sender, EventArgs e)
			{
				Size = new Size(reportDesigner.Width - Ruler.Width, reportDesigner.Height - Ruler.Height);
				var point = new Point(Ruler.Width, Ruler.Height);
				if (Location == point)
					return;
				Location = point;
				for (int i = 0; i < Count; i++)
				{
					this[i].FixLayout();
				}
			}

			#endregion

			#region Cleanup

			/// <summary>
			/// Unsubscribes from the designer and from the first section before base disposal; the
			/// flag and base.Dispose run even if unsubscribing throws.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (isDisposed) return;

				try
				{
					if (disposing)
					{
						reportDesigner.SizeChanged -= RootDesignerBoundsChanged;
						if (Count > 0)
						{
							this[0].Move -= SectionMoveHandler;
						}
					}
				}
				finally
				{
					isDisposed = true;
					base.Dispose(disposing);
				}
			}

			#endregion

			#region Properties

			internal Glyphs.Adorner SectionsAdorner { get; private set; }

			#endregion

			#region Private Methods

			private static void ClearAll(SectionDesigner sd)
			{
				if (sd == null || sd.Designers == null)
					return;

				while (sd.Designers.Count > 0)
				{
					var disigner = sd.Designers[0];
					if (disigner != null)
					{
						sd.Designers.Remove(disigner.Component as ReportItem);

					}
				}

			}

			/// <summary>
			/// Positions, sizes and shows one section's designer at the running top. Null is
			/// returned for a null component or a non-section designer, so the caller adds no
			/// height. AutoScrollPosition is zero or negative, so scrolled 100 px down, top = 50
			/// becomes Top = 50 + EmptySpaceLength - 100.
			/// </summary>
			SectionDesigner UpdateSection(IReportComponent rcomp, int top, bool last, bool force)
			{
				if (rcomp == null)
					return null;

				var designer = ((IReportDesignerFactory)reportDesigner).GetDesigner(rcomp) as SectionDesigner;
				if (designer == null)
					return null;

				designer.IsLast = last;
				designer.Left = SectionDesigner.EmptySpaceLength + AutoScrollPosition.X;
				designer.Top = top + SectionDesigner.EmptySpaceLength + AutoScrollPosition.Y;
				designer.Visible = true;
				designer.Height = designer.GetPreferedHeight();
				designer.Width = designer.GetPreferedWidth();

				// A header or footer that is not last is moved to index 0 of the children, making
				// it the control that the Move handler and this[0] refer to.
				if (!Controls.Contains(designer))
				{
					Controls.Add(designer);
					if (designer is HeaderFooterDesigner && !last)
					{
						Controls.SetChildIndex(designer, 0);
					}
				}

				designer.UpdateVisuals();
				// After a section switch, the contained item designers also refresh their visuals,
				// not just the section.
				if (force)
					designer.Designers.UpdateVisuals();

				return designer;
			}
			#endregion

			#region Private Classes

			/// <summary>
			/// Background glyph covering the panel's whole client area in adorner coordinates. Its
			/// component is the Report, so clicks on empty space relate to the report itself.
			/// </summary>
			private sealed class EmptySpaceGlyph : Glyphs.Glyph
			{
				private readonly Sections sections;

				public EmptySpaceGlyph(Sections owner) : base(new DefaultControlBehavior())
				{
					sections = owner;
				}

				public override Control ComponentDesigner
				{
					get { return sections.reportDesigner; }
				}

				public override Rectangle Bounds
				{
					get
					{
						var point = sections.reportDesigner._behaviorService.ControlToAdornerWindow(sections);
						return new Rectangle(point.X, point.Y, sections.ClientSize.Width, sections.ClientSize.Height);
					}
				}

				/// <summary>
				/// Hits anywhere inside the panel area and reports the behavior's cursor; outside
				/// it returns null so other glyphs can answer.
				/// </summary>
				public override Cursor GetHitTest(Point p)
				{
					if (!Bounds.Contains(p))
						return null;

					return Behavior.Cursor;
				}

				public override IComponent Component => sections?.reportDesigner.PageReport.Report;

				/// <summary>
				/// The visibility test runs only when a clip region is set; otherwise the fill
				/// proceeds and the graphics clip limits it.
				/// </summary>
				public override void Paint(PaintEventArgs e)
				{
					if (e == null)
						return;

					if (!e.Graphics.IsClipEmpty)
					{
						if (!e.Graphics.IsVisible(Bounds))
							return;
					}

					using (var backgroundBrush = new SolidBrush(sections.BackColor))
						e.Graphics.FillRectangle(backgroundBrush, Bounds);
				}
			}

			#endregion


		}

		#endregion

		#region Ruler
		/// <summary>
		/// Ruler strip made of three glyphs in one top-level adorner: horizontal along the top,
		/// vertical along the left, and the corner square. It keeps a list of shadow rectangles and
		/// exposes its glyphs to the theme manager. Its dimensions come from point lengths
		/// converted unscaled, so the strip keeps its size at every zoom while tick spacing follows
		/// the scaling factor.
		/// </summary>
		internal sealed class Ruler : IColorableControl
		{
			private readonly HorizontalGlyph _horizontalGlyph;
			private readonly VerticalGlyph _verticalGlyph;
			private readonly CornerGlyph _cornerGlyph;
			/// <summary>
			/// Rectangles added by AddShadow; the glyphs paint their union as a single shaded
			/// strip.
			/// </summary>
			private readonly IList<Rectangle> _shadows = new List<Rectangle>();
			private readonly ReportDefinitionDesigner _rootDesigner;

			/// <summary>
			/// Ticks per unit: 8 per inch or 4 per cm. At 96 dpi and scale 1, the tick pitch is 96
			/// / 8 = 12 px, or 96 / 2.54 / 4 ≈ 9.45 px.
			/// </summary>
			private const int TicksPerInch = 8;
			private const int TicksPerCm = 4;
			private const float CmPerInch = 2.54f;
			private const string FontName = "Tahoma";
			private const int FontSize = 7;
			private const int HorizontalShadow = 1;

			public Ruler(ReportDefinitionDesigner rootDesigner)
			{
				if (rootDesigner == null)
					return;

				_rootDesigner = rootDesigner;
				this.Adorner = new Glyphs.Adorner(rootDesigner._behaviorService);
				_verticalGlyph = new VerticalGlyph(this);
				this.Adorner.Glyphs.Add(_verticalGlyph);
				_horizontalGlyph = new HorizontalGlyph(this);
				this.Adorner.Glyphs.Add(_horizontalGlyph);
				_cornerGlyph = new CornerGlyph(this);
				this.Adorner.Glyphs.Add(_cornerGlyph);
			}

			#region Public Methods

			public Glyphs.Adorner Adorner { get; }
			/// <summary>
			/// Outer ruler thickness, 17 pt in display pixels on both axes.
			/// </summary>
			public static int Height => ConversionService.ToDisplayHeightUnscaled(new Length("17pt"));
			public static int Width => ConversionService.ToDisplayWidthUnscaled(new Length("17pt"));
			/// <summary>
			/// The inner band starts 2 pt in from the outer edge and is 12 pt thick; ticks, shadows
			/// and numbers are drawn inside it.
			/// </summary>
			private static int LeftOffset => ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));
			private static int TopOffset => ConversionService.ToDisplayHeightUnscaled(new Length("2pt"));
			private static int InnerWidth => ConversionService.ToDisplayWidthUnscaled(new Length("12pt"));
			private static int InnerHeight => ConversionService.ToDisplayHeightUnscaled(new Length("12pt"));

			/// <summary>
			/// Adds white areas (due to the main page width), signaling areas outside
			/// the main margin bounds.
			/// </summary>
			/// <param name="rect">Rectangle of the area to be painted white.</param>
			public void AddShadow(Rectangle rect)
			{
				// Only the span the rectangle covers on each axis is repainted, not the whole
				// ruler.
				_shadows.Add(rect);
				_verticalGlyph.InvalidateFromTo(rect.Top, rect.Bottom);
				_horizontalGlyph.InvalidateFromTo(rect.Left, rect.Right);
			}

			public void ClearShadows()
			{
				_shadows.Clear();
				_verticalGlyph.Invalidate();
				_horizontalGlyph.Invalidate();
			}

			#endregion

			#region IColorableControl Implementation
			/// <summary>
			/// The ruler itself has no colorable parts; the theme reaches the colors through the
			/// three glyphs returned by GetChildControls.
			/// </summary>
			public IEnumerable<ColorableElement> GetElements() => Enumerable.Empty<ColorableElement>();

			public IEnumerable<IColorableControl> GetChildControls() =>
				new IColorableControl[] { _verticalGlyph, _horizontalGlyph, _cornerGlyph };

			public Action<IColorableControl> ReApplyColors { get; set; }
			#endregion

			#region Ruler Behavior

			/// <summary>
			/// Left-button drag of a margin marker. Mouse down records which margin was hit and
			/// starts tracking at its current position. Moves repaint the marker's old and new
			/// spots while staying inside the ruler. Mouse up applies the margin and resets the
			/// drag. The base behavior always runs afterwards.
			/// </summary>
			sealed class RulerBehavior : TransparentBehavior
			{
				/// <summary>
				/// Glyphs without a designer control are ignored and report the event as unhandled.
				/// </summary>
				public override bool OnMouseDown(Glyphs.Glyph g, MouseButtons button, Point mouseLoc)
				{
					if (g?.ComponentDesigner == null)
						return false;

					if (button == MouseButtons.Left)
					{
						if (g is RulerGlyph rulerGlyph)
						{
							rulerGlyph.DraggedMargin = rulerGlyph.HitTestMargins(mouseLoc);
							if (rulerGlyph.DraggedMargin != MarginType.None)
								rulerGlyph.LastDragLocation = rulerGlyph.GetMarginOrigin(rulerGlyph.DraggedMargin);
						}
					}

					return base.OnMouseDown(g, button, mouseLoc);
				}

				public override bool OnMouseUp(Glyphs.Glyph g, MouseButtons button)
				{
					if (button == MouseButtons.Left)
					{
						if (g is RulerGlyph rulerGlyph)
						{
							if (rulerGlyph.DraggedMargin != MarginType.None)
							{
								rulerGlyph.ApplyMargins();
								rulerGlyph.DraggedMargin = MarginType.None;
								rulerGlyph.Invalidate(rulerGlyph.Bounds);
							}
						}
					}
					return base.OnMouseUp(g, button);
				}

				public override bool OnMouseMove(Glyphs.Glyph g, MouseButtons button, Point mouseLoc)
				{
					if (button == MouseButtons.Left)
					{
						if (g is RulerGlyph rulerGlyph)
						{
							if ((rulerGlyph.DraggedMargin != MarginType.None) && rulerGlyph.ValidateLocation(mouseLoc))
							{
								rulerGlyph.InvalidateAtPoint(rulerGlyph.LastDragLocation);
								rulerGlyph.LastDragLocation = mouseLoc;
								rulerGlyph.InvalidateAtPoint(rulerGlyph.LastDragLocation);
							}
						}
					}
					return base.OnMouseMove(g, button, mouseLoc);
				}
			}
			#endregion

			#region RulerGlyph

			/// <summary>
			/// First is the left or top margin and Second the right or bottom margin, depending on
			/// which glyph is being dragged.
			/// </summary>
			enum MarginType
			{
				None,
				First,
				Second
			}

			/// <summary>
			/// Shared base for the three ruler glyphs: theme colors, margin-drag state,
			/// invalidation through the behavior service, and painting helpers. Its virtual
			/// defaults (no hit, no origin, every location valid, no apply) leave the corner glyph
			/// inert.
			/// </summary>
			private abstract class RulerGlyph : Glyphs.Glyph, IColorableControl
			{
				protected readonly Ruler _ruler;

				/// <summary>
				/// RulerBehavior is used by default so the horizontal and vertical glyphs can be
				/// dragged; the corner glyph passes its own behavior through the other constructor.
				/// </summary>
				protected RulerGlyph(Ruler ruler) : this(ruler, new RulerBehavior())
				{
					RulerBorderColor = ControlRendering.Colors.ControlEndDark;
				}

				protected RulerGlyph(Ruler ruler, Glyphs.Behavior behavior) : base(behavior) { _ruler = ruler; }


				protected Color RulerBackColor = SystemColors.Control;
				protected Color RulerTextColor = SystemColors.ControlText;
				protected Color? RulerInnerBackColor;
				protected Color RulerOuterBackColor = SystemColors.Control;
				protected Color RulerBorderColor;
				protected Color RulerShadowColor = ControlPaint.Light(SystemColors.ControlDark);
				protected Color RulerOuterBorderColor = SystemColors.ControlDarkDark;

				protected readonly ControlRendering ControlRendering = new ControlRendering(GlobalServices.Instance);

				/// <summary>
				/// Theme callbacks for each ruler color. The outer Background element also writes
				/// the static RulerPanelBackColor, so the designer's scrollbar corners match the
				/// ruler.
				/// </summary>
				public IEnumerable<ColorableElement> GetElements() => new ColorableElement[]
				{
						new ColorableElement()
						{
							ControlType = ControlType.Ruler,
							ElementType = ElementType.Background,
							ApplyColor = color => RulerPanelBackColor = RulerBackColor = color
						},
						new ColorableElement()
						{
							ControlType = ControlType.Ruler,
							ElementType = ElementType.Border,
							ApplyColor = color => RulerBorderColor = color
						},
						new ColorableElement()
						{
							ControlType = ControlType.Ruler,
							ElementType = ElementType.Text,
							ApplyColor = color => RulerTextColor = color
						},
						new ColorableElement()
						{
							ControlType = ControlType.Ruler,
							ElementType = ElementType.Shadow,
							ApplyColor = color => RulerShadowColor = color
						},
						new ColorableElement()
						{
							ControlType = ControlType.RulerInner,
							ElementType = ElementType.Background,
							ApplyColor = color => RulerInnerBackColor = color
						},
						new ColorableElement()
						{
							ControlType = ControlType.RulerOuter,
							ElementType = ElementType.Background,
							ApplyColor = color => RulerOuterBackColor = color
						},
						new ColorableElement()
						{
							ControlType = ControlType.RulerOuter,
							ElementType = ElementType.Border,
							ApplyColor = color => RulerOuterBorderColor = color
						},
				};

				public IEnumerable<IColorableControl> GetChildControls() => Enumerable.Empty<IColorableControl>();

				public Action<IColorableControl> ReApplyColors { get; set; }


				// If this is not None, a margin is currently being dragged using the mouse
				internal MarginType DraggedMargin { get; set; }
				/// <summary>
				/// Current drag position in adorner coordinates; PaintMargins draws the dragged
				/// marker here instead of at the stored margin.
				/// </summary>
				internal Point LastDragLocation { get; set; }

				public override Control ComponentDesigner
				{
					get { return _ruler._rootDesigner; }
				}

				public override IComponent Component => _ruler?._rootDesigner.PageReport.Report;

				public override Guid UIContext => UIContexts.ReportUIContext;

				/// <summary>
				/// Any point inside the glyph's bounds hits and shows the behavior's cursor.
				/// </summary>
				public override Cursor GetHitTest(Point p)
				{
					if (!Bounds.Contains(p))
						return null;
					return Behavior.Cursor;
				}
				protected ConversionService ConversionService => _ruler._rootDesigner.ConversionService;
				/// <summary>
				/// Null when no margins are available; painting, hit-testing and applying all bail
				/// out on null.
				/// </summary>
				protected Rectangle? Margins => GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetMargins(_ruler._rootDesigner);
				protected IMarginsDesigner MarginsProvider => _ruler._rootDesigner.GetMarginsProvider();

				/// <summary>
				/// Checks if the specified point is on top of one of the two margins, also taking into account some error margin.
				/// </summary>
				/// <param name="point">The point being hit tested.</param>
				/// <returns>The type of margin, if there is a hit, or <see cref="MarginType.None"/>, if no margin is hit.</returns>
				internal virtual MarginType HitTestMargins(Point point) => MarginType.None;

				internal virtual void InvalidateAtPoint(Point p) { }
				internal virtual void InvalidateFromTo(int start, int end) { }

				/// <summary>
				/// Repaints the glyph's full bounds.
				/// </summary>
				internal void Invalidate()
				{
					Invalidate(new Rectangle(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height));
				}

				internal void Invalidate(Rectangle rect)
				{
					// The behavior service is found through the report's site; when the report is
					// unsited, nothing is repainted.
					var behaviorService = this.Component?.Site?.GetService(typeof(BehaviorService)) as BehaviorService;
					behaviorService?.Invalidate(rect);
				}
				internal virtual Point GetMarginOrigin(MarginType marginType) => Point.Empty;
				internal virtual bool ValidateLocation(Point p) => true;
				internal virtual void ApplyMargins() { }
				#region painting

				/// <summary>
				/// Fills a strip inside the inner band between start and end along the ruler's
				/// axis, across the band's full thickness, and frames it with the border color.
				/// </summary>
				private void PaintShadow(IControlRendering rendering, Graphics g, int start, int end, bool horizontal, Color color)
				{
					Rectangle shadowRect = new Rectangle();
					if (horizontal)
					{
						shadowRect.X = start;
						shadowRect.Y = TopOffset;
						shadowRect.Width = end - start;
						shadowRect.Height = InnerHeight;
					}
					else
					{
						shadowRect.X = LeftOffset;
						shadowRect.Y = start;
						shadowRect.Width = InnerWidth;
						shadowRect.Height = end - start;
					}

					using (Brush b = new SolidBrush(color))
					{
						g.FillRectangle(b, shadowRect);
					}
					rendering.DrawFrameRectangle(shadowRect, g, RulerBorderColor);
				}

				protected void PaintGenericShadows(IControlRendering rendering, Graphics g, bool horizontal)
				{
					if (!_ruler._shadows.Any())
						return;

					// All shadows are merged into one bounding rectangle, so gaps between them are
					// shaded too.
					var rect = _ruler._shadows.Aggregate(Rectangle.Union);
					var start = horizontal ? rect.Left : rect.Top;
					var end = horizontal ? rect.Right : rect.Bottom;
					PaintShadow(rendering, g, start, end, horizontal, RulerShadowColor);
				}

				/// <summary>
				/// Shades the ruler outside the margins. For example, horizontal bounds from 20 to
				/// 800 with margins from 96 to 700 shade 20–96 and 700–800 in the outer background
				/// color.
				/// </summary>
				protected void PaintMarginShadows(IControlRendering rendering, Graphics g, bool horizontal)
				{
					var rect = Margins;
					if (rect == null)
						return;

					int start, first, last, end;
					if (horizontal)
					{
						start = Bounds.Left;
						first = rect.Value.Left;
						last = rect.Value.Right;
						end = Bounds.Right;
					}
					else
					{
						start = Bounds.Top;
						first = rect.Value.Top;
						last = rect.Value.Bottom;
						end = Bounds.Bottom;
					}
					PaintShadow(rendering, g, start, first, horizontal, RulerOuterBackColor);
					PaintShadow(rendering, g, last, end, horizontal, RulerOuterBackColor);
				}

				/// <summary>
				/// Draws each margin marker centered on its margin, or on the drag location for the
				/// margin being dragged. A marker is drawn only while its left or top edge is not
				/// before the ruler's start and not past its end.
				/// </summary>
				protected void PaintMargins(IControlRendering rendering, Graphics g, bool horizontal)
				{
					if (Margins == null || MarginIndicator == null)
						return;

					var margins = Margins.Value;
					var b = Bounds;
					if (horizontal)
					{
						// For example, with a marker 10 px wide and a left margin at x = 96, the
						// marker is drawn from x = 91.
						int left = (DraggedMargin == MarginType.First ? LastDragLocation.X : margins.Left) - MarginIndicator.Width / 2;
						int right = (DraggedMargin == MarginType.Second ? LastDragLocation.X : margins.Right) - MarginIndicator.Width / 2;
						if (left >= b.Left)
							rendering.DrawImage(g, MarginIndicator, left, 0);
						if (right <= b.Right)
							rendering.DrawImage(g, MarginIndicator, right, 0);
					}
					else
					{
						int left = (DraggedMargin == MarginType.First ? LastDragLocation.Y : margins.Top) - MarginIndicator.Height / 2;
						int right = (DraggedMargin == MarginType.Second ? LastDragLocation.Y : margins.Bottom) - MarginIndicator.Height / 2;
						if (left >= b.Top)
							rendering.DrawImage(g, MarginIndicator, 0, left);
						if (right <= b.Bottom)
							rendering.DrawImage(g, MarginIndicator, 0, right);
					}
				}
				protected abstract Image MarginIndicator { get; }
				#endregion
			}
			#endregion

			#region HorizontalGlyph
			/// <summary>
			/// Top ruler. Its bounds start one pixel left of the corner edge and extend to the
			/// designer's right edge, minus the vertical scrollbar when it is visible.
			/// </summary>
			private sealed class HorizontalGlyph : RulerGlyph
			{
				private Image _marginIndicator;

				public HorizontalGlyph(Ruler ruler) : base(ruler) { }

				public override Rectangle Bounds
				{
					get
					{
						int width = _ruler._rootDesigner.Width - Ruler.Width + 1;

						// Take the vertical scrollbar into account if it is visible
						var sectionPanel = _ruler._rootDesigner.SectionsPanel as Panel;
						if (sectionPanel != null)
						{
							if (sectionPanel.VerticalScroll.Visible)
							{
								width -= SystemInformation.VerticalScrollBarWidth;
							}
						}

						return new Rectangle(Ruler.Width - 1, 0, width, Ruler.Height);
					}
				}

				/// <summary>
				/// A margin is hit within half a marker width on either side. For example, with a
				/// 10 px marker and a left margin at 96, x from 91 to 101 returns First; the left
				/// margin is tested first when the two ranges overlap.
				/// </summary>
				internal override MarginType HitTestMargins(Point p)
				{
					// First check whether we're between the top and the bottom, eliminating the need for checking horizontal position.
					if (p.Y < Bounds.Top || Bounds.Bottom < p.Y)
						return MarginType.None;
					var margins = Margins;
					if (!margins.HasValue)
						return MarginType.None;
					var markWidth = MarginIndicator?.Width ?? 0;
					var r = margins.Value;
					if (r.Left - markWidth / 2 <= p.X && p.X <= r.Left + markWidth / 2) return MarginType.First;
					if (r.Right - markWidth / 2 <= p.X && p.X <= r.Right + markWidth / 2) return MarginType.Second;
					return MarginType.None;
				}

				internal override void InvalidateAtPoint(Point p)
				{
					var indicatorWidth = MarginIndicator?.Width ?? 0;
					Invalidate(new Rectangle(p.X - indicatorWidth / 2, Bounds.Y, indicatorWidth, Bounds.Height));
				}

				internal override void InvalidateFromTo(int start, int end)
				{
					Invalidate(new Rectangle(start, Bounds.Y, end - start, Bounds.Height));
				}

				/// <summary>
				/// The drag starts at the margin's current position, so a click with no movement
				/// applies a zero change.
				/// </summary>
				internal override Point GetMarginOrigin(MarginType marginType)
				{
					var margins = Margins;
					if (margins == null)
						return Point.Empty;

					switch (marginType)
					{
						case MarginType.First:
							return new Point(margins.Value.Left, Bounds.Y);
						case MarginType.Second:
							return new Point(margins.Value.Right, Bounds.Y);
						default:
							return Point.Empty;
					}
				}

				/// <summary>
				/// Moves outside the ruler's horizontal span are ignored, so the marker stays at
				/// the last valid position.
				/// </summary>
				internal override bool ValidateLocation(Point p) => Bounds.Left <= p.X && p.X <= Bounds.Right;

				/// <summary>
				/// Turns the pixel distance of the drag into a new margin length. The delta is
				/// added to the margin's current display size, clamped at 0, and converted back and
				/// rounded in the margin's original unit.
				/// </summary>
				internal override void ApplyMargins()
				{
					if (DraggedMargin == MarginType.None || Margins == null)
						return;

					var margins = Margins.Value;
					if (DraggedMargin == MarginType.First)
					{
						// For example, a left margin displayed at x = 96 and dropped at 120 gives
						// delta 24, so the left margin grows by 24 display pixels.
						int delta = LastDragLocation.X - margins.Left;
						var designMargins = MarginsProvider.Margins;
						var newLeft = Math.Max(0, ConversionService.ToDisplayWidth(designMargins.Left) + delta);
						MarginsProvider.Margins =
							new DesignMargins(
								ConversionService.XToRoundedDesignLength(newLeft, designMargins.Left.OriginalUnit),
								designMargins.Right,
								designMargins.Top,
								designMargins.Bottom
								);
					}
					else if (DraggedMargin == MarginType.Second)
					{
						// The sign is reversed for the right margin. Dropping a right edge at 680
						// when it was at 700 gives delta 20 and widens the right margin.
						int delta = margins.Right - LastDragLocation.X;
						var designMargins = MarginsProvider.Margins;
						var newRight = Math.Max(0, ConversionService.ToDisplayWidth(designMargins.Right) + delta);
						MarginsProvider.Margins =
							new DesignMargins(
								designMargins.Left,
								ConversionService.XToRoundedDesignLength(newRight, designMargins.Right.OriginalUnit),
								designMargins.Top,
								designMargins.Bottom
								);
					}
				}
				#region Rendering

				protected override Image MarginIndicator
				{
					get
					{
						// The transparent copy of the marker image is made once per glyph and
						// reused.
						return _marginIndicator ?? (_marginIndicator = GrapeCity.ActiveReports.Design.Resources.CommonResources.margin_vert.MakeTransparentCopy());
					}
				}

				/// <summary>
				/// Paints in layers: the outer band above, the concave inner band, shadows and
				/// margin shading, ticks and numbers, the band below with its bottom border, and
				/// the margin markers last so they sit on top.
				/// </summary>
				public override void Paint(PaintEventArgs e)
				{
					if (e?.Graphics == null)
						return;

					// draw back ground
					var backgroundBrush = new SolidBrush(RulerBackColor);
					Rectangle rect = Bounds;
					rect.Height = TopOffset;
					e.Graphics.FillRectangle(backgroundBrush, rect);

					rect.Y = TopOffset;
					rect.Height = InnerHeight;
					ControlRendering.DrawHorizontalConcaveRectangle(rect, e.Graphics, RulerInnerBackColor, RulerBorderColor);

					// draw shadow
					PaintGenericShadows(ControlRendering, e.Graphics, true);

					// paint original margins
					PaintMarginShadows(ControlRendering, e.Graphics, true);
					DrawTicks(e.Graphics, rect);

					rect.Y = rect.Top + rect.Height;
					rect.Height = Height - rect.Top;
					e.Graphics.FillRectangle(backgroundBrush, rect);

					Rectangle borderline = rect;
					borderline.X += 1;
					borderline.Width += 1;
					e.Graphics.DrawLine(new Pen(RulerOuterBorderColor, 1), borderline.Left, borderline.Bottom - 1, borderline.Right, borderline.Bottom - 1);

					// paint changed margins
					PaintMargins(ControlRendering, e.Graphics, true);
				}

				/// <summary>
				/// The 0 mark aligns with the left edge of the first section, or of the panel when
				/// there are none, in adorner coordinates, so the scale moves with horizontal
				/// scrolling. Each unit has ticksPerUnit - 1 minor ticks, the middle one longer,
				/// and a number at every whole unit. Ticks are skipped when the pitch is 2 px or
				/// less, but numbers are still drawn.
				/// </summary>
				private void DrawTicks(Graphics g, Rectangle rect)
				{
					if (_ruler?._rootDesigner?.ReportDesigner == null)
						return;

					Font font = new Font(FontName, FontSize);
					var state = g.Save();
					try
					{
						// Drawing is clipped to the inner band shifted right by one pixel, so
						// ticks and numbers stay inside the band.
						var clip = rect;
						clip.Offset(1, 0);
						g.SetClip(clip);

						bool asCM = _ruler._rootDesigner.ReportDesigner.RulerUnits == MeasurementUnits.Metric;

						float ticksPitch = asCM ? g.DpiX / CmPerInch / TicksPerCm : g.DpiX / TicksPerInch;
						ticksPitch *= ConversionService.ScalingFactor;

						// re-base the first point of our geometry to be in the root designer coordinate system rather than inside the Adorner window's coordinate system
						Control c = _ruler._rootDesigner.SectionsPanel;
						if (_ruler._rootDesigner._sections.Count > 0)
						{
							c = _ruler._rootDesigner._sections[0];
						}

						var pt = _ruler._rootDesigner._behaviorService.ControlToAdornerWindow(c);
						float offset = pt.X;

						// The minor tick is one sixth of the band height and the mid-unit tick one
						// third, both vertically centered in the band.
						int tickAltLength = rect.Height / 6;
						var altTopLine = new Rectangle(0, rect.Top + (rect.Height - tickAltLength) / 2, 1, tickAltLength);
						var altBigTopLine = altTopLine;
						altBigTopLine.Height = rect.Height / 3;
						altBigTopLine.Y = rect.Top + (rect.Height - altBigTopLine.Height) / 2;
						int count = 0;
						PaintNumber(count, g, font, rect, offset);
						int ticksPerUnit = asCM ? TicksPerCm : TicksPerInch;
						while (offset < rect.Right)
						{
							for (int i = 1; i < ticksPerUnit; i++)
							{
								offset += ticksPitch;
								// For example, inches at 96 dpi and scale 1 give ticks at +12 …
								// +84, with the long one at i == 4 (+48), and number 1 at +96.
								if (ticksPitch > 2)
								{
									Rectangle tickRect = ((ticksPerUnit / 2 == i) ? altBigTopLine : altTopLine);
									tickRect.X = (int)offset;
									g.FillRectangle(new SolidBrush(RulerTextColor), tickRect);
								}
							}
							// The loop stops before drawing a number that would start at or past
							// the band's right end.
							offset += ticksPitch;
							if (offset >= rect.Right)
								break;
							PaintNumber(++count, g, font, rect, offset);
						}
					}
					finally
					{
						font.Dispose();
						g.Restore(state);
					}
				}

				private void PaintNumber(int i, Graphics g, Font font, Rectangle rect, float offset)
				{
					// Centers the label horizontally on the tick offset and vertically in the
					// band, using integer division for both halves.
					float textCenter = (rect.Top + rect.Bottom) / 2 - (font.Height - 1) / 2;
					using (var str = new StringFormat(StringFormat.GenericDefault) { Alignment = StringAlignment.Center })
						g.DrawString(i.ToString(), font, new SolidBrush(RulerTextColor), offset, textCenter, str);
				}
				#endregion
			}
			#endregion

			#region VerticalGlyph
			/// <summary>
			/// Left ruler below the corner. It runs down to the designer's bottom, minus the
			/// horizontal scrollbar when it is visible.
			/// </summary>
			private sealed class VerticalGlyph : RulerGlyph
			{
				private Image _marginIndicator;

				public VerticalGlyph(Ruler ruler) : base(ruler) { }

				public override Rectangle Bounds
				{
					get
					{
						int height = _ruler._rootDesigner.Height - Ruler.Height;

						// Take the horizontal scrollbar into account if it is visible
						var sectionPanel = _ruler._rootDesigner.SectionsPanel as Panel;
						if (sectionPanel != null)
						{
							if (sectionPanel.HorizontalScroll.Visible)
							{
								height -= SystemInformation.HorizontalScrollBarHeight;
							}
						}

						return new Rectangle(0, Ruler.Height, Ruler.Width, height);
					}
				}

				/// <summary>
				/// Mirror of the horizontal hit test along Y: within half the marker height of the
				/// top margin returns First, of the bottom margin Second, with the top tested
				/// first.
				/// </summary>
				internal override MarginType HitTestMargins(Point p)
				{
					// First check whether we're between the left and the right, eliminating the need for checking vertical position.
					if (p.X < Bounds.Left || Bounds.Right < p.X)
						return MarginType.None;
					var margins = Margins;
					if (!margins.HasValue)
						return MarginType.None;
					var markHeight = MarginIndicator?.Height ?? 0;
					var r = margins.Value;
					if (r.Top - markHeight / 2 <= p.Y && p.Y <= r.Top + markHeight / 2) return MarginType.First;
					if (r.Bottom - markHeight / 2 <= p.Y && p.Y <= r.Bottom + markHeight / 2) return MarginType.Second;
					return MarginType.None;
				}

				internal override void InvalidateAtPoint(Point p)
				{
					var indicatorHeight = MarginIndicator?.Height ?? 0;
					Invalidate(new Rectangle(Bounds.X, p.Y - indicatorHeight / 2, Bounds.Width, indicatorHeight));
				}

				internal override void InvalidateFromTo(int start, int end)
				{
					Invalidate(new Rectangle(Bounds.X, start, Bounds.Width, end - start));
				}

				/// <summary>
				/// The drag starts at the current top or bottom margin, at the ruler's left edge.
				/// </summary>
				internal override Point GetMarginOrigin(MarginType marginType)
				{
					var margins = Margins;
					if (margins == null)
						return Point.Empty;
					switch (marginType)
					{
						case MarginType.First:
							return new Point(Bounds.X, margins.Value.Top);
						case MarginType.Second:
							return new Point(Bounds.X, margins.Value.Bottom);
						default:
							return Point.Empty;
					}
				}

				/// <summary>
				/// Moves outside the ruler's vertical span are ignored.
				/// </summary>
				internal override bool ValidateLocation(Point p) => Bounds.Top <= p.Y && p.Y <= Bounds.Bottom;

				/// <summary>
				/// Same delta scheme as the horizontal ruler along Y: moving the top marker down
				/// grows the top margin, and moving the bottom marker up grows the bottom margin;
				/// both are clamped at 0 and rounded in their original unit.
				/// </summary>
				internal override void ApplyMargins()
				{
					if (DraggedMargin == MarginType.None || Margins == null)
						return;

					var margins = Margins.Value;
					if (DraggedMargin == MarginType.First)
					{
						int delta = LastDragLocation.Y - margins.Top;
						var designMargins = MarginsProvider.Margins;
						var newTop = Math.Max(0, ConversionService.ToDisplayWidth(designMargins.Top) + delta);
						MarginsProvider.Margins =
							new DesignMargins(
								designMargins.Left,
								designMargins.Right,
								ConversionService.YToRoundedDesignLength(newTop, designMargins.Top.OriginalUnit),
								designMargins.Bottom
								);
					}
					else if (DraggedMargin == MarginType.Second)
					{
						int delta = margins.Bottom - LastDragLocation.Y;
						var designMargins = MarginsProvider.Margins;
						var newBottom = Math.Max(0, ConversionService.ToDisplayWidth(designMargins.Bottom) + delta);
						MarginsProvider.Margins =
							new DesignMargins(
								designMargins.Left,
								designMargins.Right,
								designMargins.Top,
								ConversionService.YToRoundedDesignLength(newBottom, designMargins.Bottom.OriginalUnit)
								);
					}
				}

				#region Rendering
				protected override Image MarginIndicator
				{
					get
					{
						return _marginIndicator ?? (_marginIndicator = GrapeCity.ActiveReports.Design.Resources.CommonResources.margin_horz.MakeTransparentCopy());
					}
				}

				/// <summary>
				/// Paints in layers: the outer band at the left starting one pixel higher, the
				/// concave inner band, shadows and margin shading, one tick run per section, the
				/// band at the right with its right border, and margin markers last.
				/// </summary>
				public override void Paint(PaintEventArgs e)
				{
					if (e?.Graphics == null)
						return;

					// draw back ground
					var backgroundBrush = new SolidBrush(RulerBackColor);
					Rectangle rect = new Rectangle(Bounds.Left, Bounds.Top - 1, LeftOffset, Bounds.Height + 1);
					e.Graphics.FillRectangle(backgroundBrush, rect);

					rect.X = LeftOffset;
					rect.Width = InnerWidth;
					ControlRendering.DrawVerticalConcaveRectangle(rect, e.Graphics, RulerInnerBackColor, RulerBorderColor);

					PaintGenericShadows(ControlRendering, e.Graphics, false);

					PaintMarginShadows(ControlRendering, e.Graphics, false);

					// Every section gets its own tick run, and numbering restarts for each one, so
					// each section's scale counts from its own top edge. The first section also
					// gets an extra run that draws the 0 label.
					for (int i = 0; i < _ruler._rootDesigner._sections.Count; i++)
					{
						var section = _ruler._rootDesigner._sections[i];
						int top = _ruler._rootDesigner._behaviorService.ControlToAdornerWindow(section).Y;
						if (section.IsFirst)
						{
							DrawTicks(e.Graphics, rect, top, section.Height, true);
						}
						DrawTicks(e.Graphics, rect, section);
					}

					rect.X = rect.Left + rect.Width;
					rect.Width = Width - rect.Left;
					e.Graphics.FillRectangle(backgroundBrush, rect);

					e.Graphics.DrawLine(new Pen(RulerOuterBorderColor, 1), rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom);

					// paint changed margins
					PaintMargins(ControlRendering, e.Graphics, false);
				}

				private void DrawTicks(Graphics g, Rectangle rect, int y, int height, bool firstDesigner)
				{
					DrawTicks(g, rect, null, y, height, firstDesigner);
				}

				private void DrawTicks(Graphics g, Rectangle rect, SectionDesigner section)
				{
					DrawTicks(g, rect, section, 0, 0, false);
				}

				/// <summary>
				/// Draws one section's ticks. The height comes from the section, or from the
				/// explicit value for the first-designer overload. FPL sections draw at least the
				/// full band and always get the 0 label. A non-last section ends with a 3 px dark
				/// separator at its bottom.
				/// </summary>
				private void DrawTicks(Graphics g, Rectangle rect, SectionDesigner section, int top, int height, bool firstDesigner)
				{
					if (_ruler?._rootDesigner?.ReportDesigner == null)
						return;

					Font font = new Font(FontName, FontSize);
					var state = g.Save();
					try
					{
						bool paintTop = section != null && ReportDesignHelpers.IsFplReport(section.Component);
						firstDesigner |= paintTop;
						var h = section != null ? section.Height : height;
						// FPL sections keep the full ruler height unless the section is taller;
						// other sections shrink the run to their own height.
						if (!paintTop || h > rect.Height)
							rect.Height = h;
						rect.Y = section == null ? top : _ruler._rootDesigner._behaviorService.ControlToAdornerWindow(section).Y;
						var clip = rect;
						// The clip is raised by half the font height so the 0 label, centered on
						// the section's top edge, is not cut off.
						if (firstDesigner)
						{
							clip.Y -= (int)Math.Round((font.Height - 1) / 2f);
						}
						// The clip never reaches above the horizontal ruler. For a non-FPL
						// section, Y moves down while the bottom stays put. For example, Y 10 and
						// height 200 with Ruler.Height 20 become Y 20 and height 190.
						if (clip.Top < Ruler.Height)
						{
							if (!paintTop)
								clip.Height = clip.Bottom;
							clip.Y = Ruler.Height;
							clip.Height -= Ruler.Height;
						}
						g.SetClip(clip);

						bool asCm = _ruler._rootDesigner.ReportDesigner.RulerUnits == MeasurementUnits.Metric;

						// Vertical pitch uses the Y resolution with the same per-unit tick counts
						// and zoom scaling as the horizontal ruler.
						float ticksPitch = asCm ? g.DpiY / CmPerInch / TicksPerCm : g.DpiY / TicksPerInch;
						ticksPitch *= ConversionService.ScalingFactor;

						float offset = rect.Top;

						int tickAltLength = rect.Width / 6;
						var altTopLine = new Rectangle(rect.Left + (rect.Width - tickAltLength) / 2, 0, tickAltLength, 1);
						var altBigTopLine = altTopLine;
						altBigTopLine.Width = rect.Width / 3;
						altBigTopLine.X = rect.Left + (rect.Width - altBigTopLine.Width) / 2;
						int count = 0;
						if (firstDesigner)
							PaintNumber(count, g, font, rect, offset);
						int ticksPerUnit = asCm ? TicksPerCm : TicksPerInch;
						// Unlike the horizontal ruler, the last number is drawn even when it falls
						// past the clip bottom; the clip hides it.
						while (offset < clip.Bottom)
						{
							for (int i = 1; i < ticksPerUnit; i++)
							{
								offset += ticksPitch;
								if (ticksPitch > 2)
								{
									RectangleF tickRect = ((ticksPerUnit / 2 == i) ? altBigTopLine : altTopLine);
									tickRect.Y = offset;
									g.FillRectangle(new SolidBrush(RulerTextColor), tickRect);
								}
							}
							offset += ticksPitch;
							PaintNumber(++count, g, font, rect, offset);
						}
						if (section != null && !section.IsLast)
						{
							var rec = new Rectangle(rect.X, rect.Bottom - 3, rect.Width, 3);
							using (Brush b = new SolidBrush(ControlPaint.Dark(Color.Silver)))
								g.FillRectangle(b, rec);
						}
					}
					finally
					{
						font.Dispose();
						g.Restore(state);
					}
				}

				/// <summary>
				/// Centers the label vertically on the tick offset and horizontally one pixel right
				/// of the band's midpoint.
				/// </summary>
				private void PaintNumber(int i, Graphics g, Font font, Rectangle rect, float offset)
				{
					int textX = (rect.Left + rect.Right) / 2 + 1;
					float textY = offset - (font.Height - 1) / 2f;
					using (var str = new StringFormat(StringFormat.GenericDefault) { Alignment = StringAlignment.Center })
						g.DrawString(i.ToString(), font, new SolidBrush(RulerTextColor), textX, textY, str);
				}
				#endregion
			}
			#endregion

			#region CornerGlyph
			/// <summary>
			/// Square at the top-left where the two rulers meet. It uses DefaultControlBehavior, so
			/// it cannot be dragged, and has no marker image, so PaintMargins draws nothing. It
			/// shows whether the Report is selected.
			/// </summary>
			private sealed class CornerGlyph : RulerGlyph
			{
				public CornerGlyph(Ruler ruler)
					: base(ruler, new DefaultControlBehavior())
				{
				}
				protected override Image MarginIndicator => null;
				public override Rectangle Bounds => new Rectangle(0, 0, Ruler.Width, Ruler.Height);

				public override void Paint(PaintEventArgs e)
				{
					if (e?.Graphics == null)
						return;

					var backgroundBrush = new SolidBrush(RulerBackColor);
					e.Graphics.FillRectangle(backgroundBrush, Bounds);

					Rectangle innerRect = new Rectangle(LeftOffset, TopOffset,
						InnerWidth, InnerHeight);
					// Convex when the Report is in the selection, as recorded by
					// OnSelectionChanged, and concave otherwise.
					if (_ruler._rootDesigner._isSelected)
						ControlRendering.DrawHorizontalConvexRectangle(innerRect, e.Graphics, RulerInnerBackColor, RulerBorderColor);
					else
						ControlRendering.DrawHorizontalConcaveRectangle(innerRect, e.Graphics, RulerInnerBackColor, RulerBorderColor);
				}

			}
			#endregion
		}
		#endregion
	}
}
