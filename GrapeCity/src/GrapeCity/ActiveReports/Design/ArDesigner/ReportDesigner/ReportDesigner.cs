/*
 * Acts as the root designer for a SectionReport at design time: it answers the host's view request
 * with a lazily built main view, exposes the report's sections, parameters and calculated fields,
 * and offers a fixed set of control types on the toolbox. Initialize pulls services from the host,
 * registers the ones that are missing (dialogs, surface options, inheritance, serialization,
 * command state), then builds the menu command dispatcher, the toolbox and the undo manager. When
 * the host finishes loading, host_LoadComplete binds the view to the report, destroys stray
 * deserialized components and decides whether preview is allowed. Menu commands flow through
 * CommandProcessor, a stack whose top processor is swapped by tab changes, tray focus and control
 * edit mode, while ICommandStateNotifier tells the dispatcher when to re-read command states.
 * DisposeImpl detaches handlers and removes services in roughly the reverse order before the view
 * and undo manager are disposed.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Data;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Xml.Linq;
	using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
	using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
	using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
	using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
	using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.Toolbox;
	using GrapeCity.ActiveReports.Document.Section;
	using GrapeCity.ActiveReports.SectionReportModel;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using Label = GrapeCity.ActiveReports.SectionReportModel.Label;
	// The name extender the VS converter's designer host adds (063's Converter.NameExtenderProvider).
	using NameExtenderProvider = GrapeCity.ActiveReports.VisualStudio.Converter.NameExtenderProvider;
	using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
	using CheckBox = GrapeCity.ActiveReports.SectionReportModel.CheckBox;
	using RichTextBox = GrapeCity.ActiveReports.SectionReportModel.RichTextBox;
	using ProductVersion = GrapeCity.ActiveReports.Design.Win.Internal.ProductInfo;
	using CodeDodalteVikSerializationService = System.ComponentModel.Design.Serialization.CodeDomComponentSerializationService;
    
    /// <summary>
    /// Root designer for SectionReport components and a toolbox user; it is hidden from
    /// IntelliSense and never shown as a toolbox item itself, and its custom toolbox filter lets
    /// the toolbox ask GetToolSupported which items it accepts.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	[System.ComponentModel.ToolboxItemFilter("GrapeCity.ActiveReports.SectionReportModel.ARControl", System.ComponentModel.ToolboxItemFilterType.Custom)]
	[System.ComponentModel.ToolboxItem(false)]
	public class ReportDesigner : SectionReportComponentDesigner, IRootDesigner, IToolboxUser
	{
		#region Static constants and members

		/// <summary>
		/// Starting value of TrayHeight; PreFilterProperties also puts it in a
		/// DefaultValueAttribute, so the property grid treats a height of 80 as unchanged.
		/// </summary>
		private const int DefaultTrayHeight = 80;
		/// <summary>
		/// Configuration key read through GridSettings2.GetConfigFlag when VSHosted is true; the
		/// flag decides whether OleObject stays among the toolbox items.
		/// </summary>
		private const string EnableOleObjectKey = "EnableOleObject";

		/// <summary>
		/// Filter attached to every ToolboxItem created by InitializeToolbox; Require with
		/// ARControl's full name ties those items to designers that accept ARControl tools.
		/// </summary>
		static readonly ToolboxItemFilterAttribute[] ToolboxFilter = new ToolboxItemFilterAttribute[]
		{
			new ToolboxItemFilterAttribute(typeof (ARControl).FullName, ToolboxItemFilterType.Require)
		};

		/// <summary>
		/// Runs once per type, before the first instance, so the resource types used by dialogs and
		/// panels are injected before any designer UI is built.
		/// </summary>
		static ReportDesigner()
		{
			GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(new Type[]
				{
					typeof (CommonResources),
					typeof(Dialogs.Resources),
					typeof (CommonSmartPanel)
				});
		}

		/// <summary>
		/// Disposes the referenced object when it implements IDisposable and then sets the caller's
		/// variable to null; a null reference is left as it is, and a non-disposable object is
		/// still cleared.
		/// </summary>
		private static void DisposeAndClear<T>(ref T a)
			where T : class
		{
			if (a != null)
			{
				var disposable = a as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				a = default(T);
			}
		}
		#endregion

		#region Fields

		/// <summary>
		/// Created only when VSHosted is true and no name extender provider of either kind is
		/// registered yet; any earlier instance is removed before a new one is added.
		/// </summary>
		private DesignerNameExtenderProvider _designerNameExtenderProvider;
		private bool _trayLargeIcon;
		private IDesignerHost _host;
		private ISelectionService _selectionService;
		private IMenuCommandService _menuCommandService;
		private IComponentChangeService _componentChangeService;
		/// <summary>
		/// Filled lazily by EUDService; a null value marks the designer as running outside an
		/// end-user designer.
		/// </summary>
		private IARDesignerService _endUserDesignerService;
		private IInheritanceService _inheritanceService;
		private Control _currentContextMenuControl;
		private IPackageService _packageService;
		private ICodeDomPackageService _codeDomPackageService;
		private UndoManager _undoManager;
		/// <summary>
		/// Created on first use of MainView; DisposeImpl detaches its events and disposes it.
		/// </summary>
		private ReportDesignerMain _mainView;
		private IDisposable _extender;
		private ParameterCollection _parameters;
		private FieldCollection _calculatedFields;
		private SectionCollection _sections;
		private MenuCommandDispatcher _menuCommandDispatcher;
		/// <summary>
		/// Stays null until EnsureCommandProcessor runs, because building it needs
		/// DesignerSurfaceView and therefore the main view.
		/// </summary>
		private StackCommandProcessor _commandProcessor;
		/// <summary>
		/// Shared through the host; Initialize reuses a registered notifier or registers a new
		/// CommandStateTracker, and subscribes OnCommandsStateChanged to it.
		/// </summary>
		private ICommandStateNotifier _commandsStatus;
		private ReportItemToolboxProvider2 typeResolver;
		/// <summary>
		/// Added only when the designer is neither VSHosted nor without an end-user service;
		/// DisposeImpl removes it from the component again.
		/// </summary>
		private TypeDescriptionProvider _descriptionProvider;
		/// <summary>
		/// Disabled undo and redo commands, built on the first tab change in a VSHosted designer
		/// and registered only while the preview tab is active.
		/// </summary>
		private MenuCommand[] _dummyUndoRedoCommands;

		#endregion

		#region Init
		/// <summary>
		/// Backing value of the design-only TrayHeight property; the setter pushes it to the tray
		/// when the view already exists.
		/// </summary>
		private int _trayHeight = DefaultTrayHeight;
		/// <summary>
		/// Backing values for the hidden design-only properties ScriptEditorPositionForUndo and
		/// ScriptEditorPositionForRedo.
		/// </summary>
		private Point _scriptEditorPosition1 = Point.Empty;
		private Point _scriptEditorPosition2 = Point.Empty;
		/// <summary>
		/// Current zoom factor; 1 means actual size (CanZoomActual is false at 1), and CanZoomIn
		/// and CanZoomOut stop at 4 and 0.5.
		/// </summary>
		private float _zoomVal = 1;

		/// <summary>
		/// Control types this designer offers on the toolbox; GetToolSupported and
		/// InitializeToolbox match them against toolbox items by full type name, and
		/// InitializeToolbox adds them in this order.
		/// </summary>
		private readonly Type[] _designerToolboxItemsTypes = new Type[]
		{
			typeof (Label),
			typeof (TextBox),
			typeof (CheckBox),
			typeof (InputFieldText),
			typeof (InputFieldCheckBox),
			typeof (RichTextBox),
			typeof (Shape),
			typeof (Picture),
			typeof (Line),
			typeof (PageBreak),
			typeof (Barcode),
			typeof (SubReport),
			typeof (OleObject),
			typeof (ChartControl),
			typeof (ReportInfo),
			typeof (CrossSectionLine),
			typeof (CrossSectionBox),
		};

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportDesigner"/> class.
		/// </summary>
		public ReportDesigner()
		{
			// The processor stack is built on first access to CommandProcessor instead of here,
			// since it needs the surface view which needs the main view.
			_commandProcessor = null;
		    // Looked up from the process-wide GlobalServices; the result is null when no
		    // ReportItemToolboxProvider2 is registered.
		    typeResolver = GlobalServices.Instance.GetService(typeof (ReportItemToolboxProvider2)) as ReportItemToolboxProvider2;
		}

		/// <summary>
		/// A finalizer call only reaches the base; an explicit dispose goes through DisposeImpl,
		/// which itself calls base.Dispose(true), and any exception thrown there is swallowed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
			{
				base.Dispose(disposing);
				return;
			}
			try
			{
				DisposeImpl();
			}
			catch { }
		}

		/// <summary>
		/// Undoes Initialize and MainView: report events, the type description provider, the
		/// command state subscription, the localization extender, the package host, the dispatcher,
		/// the removal handler, registered services, the undo manager and finally the view; the
		/// inner catch lets base.Dispose(true) run even when a step throws.
		/// </summary>
		private void DisposeImpl()
		{
			try
			{
				UnSubscribeDesignerEvents();
				if (_descriptionProvider != null)
				{
					if (Component != null)
					{
						TypeDescriptor.RemoveProvider(_descriptionProvider, Component);
					}
				}
				if (_commandsStatus != null)
				{
					_commandsStatus.CommandsStateChanged -= OnCommandsStateChanged;
					_commandsStatus = null;
				}
				DisposeAndClear(ref _extender);
				if (_packageService != null)
				{
					// Pairs with PackageService.AddHost in Initialize, so the package stops
					// tracking this host.
					_packageService.RemoveHost(_host);
				}

				if (_menuCommandDispatcher != null)
				{
					_menuCommandDispatcher.Dispose();
				}

				if (_componentChangeService != null)
				{
					_componentChangeService.ComponentRemoving -= componentChangeService_ComponentRemoving;
				}

				if (_host != null)
				{
					// Takes out the services this designer may have registered on the host so they
					// do not outlive it.
					_host.RemoveService(typeof(IInheritanceService));
					_host.RemoveService(typeof(UndoManager));
					_host.RemoveService(typeof(IVsPackageIntegration));
					_host.RemoveService(typeof(IDialogHost));
				}

				if (_undoManager != null)
				{
					_undoManager.Changed -= OnUndoStackChanged;
					_undoManager.Dispose();
					_undoManager = null;
				}

				// View handlers are detached before DisposeAndClear disposes the view below.
				if (_mainView != null)
				{
					_mainView.SelectedTabChanged -= OnTabIndexChanged;
					_mainView.DesignerPage.Tray.GotFocus -= OnTrayFocusChanged;
					_mainView.DesignerPage.Tray.LostFocus -= OnTrayFocusChanged;
				}

				DisposeAndClear(ref _inheritanceService);
				DisposeAndClear(ref _undoManager);
				DisposeAndClear(ref _mainView);

			}
			catch (Exception)
			{
			}
			base.Dispose(true);
		}

		#endregion

		/// <summary>
		/// After the base defaults, every property of the report except MasterReport is reset to
		/// its default; a property that throws on reset is skipped so the rest are still reset.
		/// </summary>
		public override void OnSetComponentDefaults()
		{
			base.OnSetComponentDefaults();
			//reset properties
			foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(Component))
			{
				if (pd.Name != "MasterReport")
				{
					try
					{
						pd.ResetValue(Component);
					}
					catch
					{
						// if we can not reset, we simply do not do this
					}
				}
			}
		}

		#region IDesigner Members

		/// <summary>
		/// The StyleSheet descriptor is captured before the base filter runs; if the base replaced
		/// it with a descriptor lacking DesignerSerializationVisibility.Content, the captured one
		/// is put back so the style sheet keeps content serialization.
		/// </summary>
		protected override void PostFilterProperties(IDictionary properties)
		{
			PropertyDescriptor styleSheet = properties["StyleSheet"] as PropertyDescriptor;
			base.PostFilterProperties(properties);
			if (styleSheet != null)
			{
				var newStyleSheet = properties["StyleSheet"] as PropertyDescriptor;
				if (newStyleSheet != null && !newStyleSheet.Attributes.Contains(DesignerSerializationVisibilityAttribute.Content))
					properties["StyleSheet"] = styleSheet;
			}
		}
		#endregion

		#region Wizards

		/// <summary>
		/// For a SectionReport the report settings dialog is shown modally first, through
		/// IUIService when the site provides one and directly otherwise; the dialog result is not
		/// examined and the base wizard is returned either way.
		/// </summary>
		internal override DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			if (Component is SectionReport)
			{
			    IUIService uiService = null;
				if (Component.Site != null)
				{
					uiService = Component.Site.GetService(typeof(IUIService)) as IUIService;
				}
				var dlg = new ReportSettingsDlg((SectionReport)Component);
				if (uiService == null)
				{
					dlg.ShowDialog();
				}
				else
				{
					uiService.ShowDialog(dlg);
				}
			}
			return base.CreateWizardCore();
		}
		
		#endregion

		#region IRootDesigner Members

		/// <override/>
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
								MessageId = "0", Justification = "Implementation of interface")]
		public object GetView(ViewTechnology technology)
		{
			// Only the default technology is supported; reading MainView here creates the view and
			// hooks its events on the first request.
			if (technology == ViewTechnology.Default)
			{
				return MainView;
			}
			// Any other view technology is rejected with an ArgumentException.
			throw new ArgumentException("technology");
		}

		/// <override/>
		public ViewTechnology[] SupportedTechnologies
		{
			[SuppressMessage("Microsoft.Performance",
				   "CA1819:PropertiesShouldNotReturnArrays")]
			get
			{
				// use the default view technology
				return new[] { ViewTechnology.Default };
			}
		}
		#endregion

		#region IDesigner Members

		/// <summary>
		/// Service wiring order matters: collections first, then base.Initialize, then the license
		/// check, host services, inheritance, description provider, package host, dispatcher,
		/// toolbox, serialization, undo, menu commands, initial selection and command state
		/// tracking.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			var report = component as SectionReport;
			if (report == null)
			{
				// Only SectionReport components are accepted; anything else aborts initialization
				// with an ApplicationException.
				throw new ApplicationException(CommonResources.CouldNotCastToCorrectType);
			}
			// The three collections wrap the report and back the Sections, Parameters and
			// CalculatedFields properties used by serialization and ClearReport.
			_sections = new SectionCollection(report);
			_calculatedFields = new FieldCollection(report);
			_parameters = new ParameterCollection(report);

			base.Initialize(component);

			// The options fetched here may be null; the same object, or the DesignerSettings
			// created below, is later handed to the description provider.
			var surfaceOptions = (IDesignSurfaceOptions)GetService(typeof(IDesignSurfaceOptions));
			// Throws LicenseException before any service is registered when the designer is not
			// licensed and no end-user service is present.
			CheckIfDesignerLicenseValid();
			_componentChangeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			_host = GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (_host != null)
			{
				// host_LoadComplete removes itself after running, so it acts once per load.
				_host.LoadComplete += host_LoadComplete;

				var container = _host.GetService(typeof(IServiceContainer)) as IServiceContainer;
			    // DesignerActionUIService and DesignerActionPanelManager are registered only when
			    // the container lacks them, so an existing registration is kept.
			    if (container != null && container.GetService(typeof (DdrDesigner.Services.UI.DesignerActionUIService)) == null)
			    {
			        container.AddService(typeof (DdrDesigner.Services.UI.DesignerActionUIService), new DdrDesigner.Services.UI.DesignerActionUIService());
			    }
			    if (container != null && container.GetService(typeof(DesignerActionPanelManager)) == null)
			    {
			        container.AddService(typeof (DesignerActionPanelManager), new DesignerActionPanelManager(container));
			    }
				if (container != null)
				{
					EndUserDesignerLoader.InitializeCoreServices(container);
				}
				// The part importer and dialog host are added only when no service of that type is
				// reachable, leaving host-provided ones in place.
				if (GetService(typeof(IReportPartHost)) == null)
				{
					_host.AddService(typeof(IReportPartHost), new SectionReportPartImporter(_host));
				}
				if (GetService(typeof(IDialogHost)) == null)
				{
					_host.AddService(typeof(IDialogHost), new DesignerUIService(this));
				}
				// Without surface options from the host, a DesignerSettings instance is registered
				// so LockControls and the description provider have a source.
				if (surfaceOptions == null)
				{
					surfaceOptions = new DesignerSettings();
					_host.AddService(typeof(IDesignSurfaceOptions), surfaceOptions);
				}

				// Outside an end-user designer any existing inheritance service is removed and
				// disposed; DisposeAndClear nulls the field, so a fresh InheritanceService is
				// always registered afterwards in this branch.
				if (EUDService == null)
				{
					_inheritanceService = GetService(typeof(IInheritanceService)) as IInheritanceService;
					if (_inheritanceService != null)
					{
						_host.RemoveService(typeof(IInheritanceService));
						DisposeAndClear(ref _inheritanceService);
					}
					if (_inheritanceService == null)
					{
						_inheritanceService = new InheritanceService();
						_host.AddService(typeof(IInheritanceService), _inheritanceService); // have to do this for InheritanceAttributes
					}
				}
			}


			// VSHosted is true when either an IPackageService or an ICodeDomPackageService
			// resolves, since CodeDomPackageService returns PackageService first.
			VSHosted = CodeDomPackageService != null;
			if (!VSHosted && EUDService != null)
			{
				// The description provider is attached to this report instance only, not to the
				// SectionReport type.
				_descriptionProvider = new SectionReportDescriptionProvider(surfaceOptions);
				TypeDescriptor.AddProvider(_descriptionProvider, component);
			}

			// Inherited components are added to the host container only when an inheritance
			// service was set up above.
			if (_inheritanceService != null && _host != null)
			{
				_inheritanceService.AddInheritedComponents(component, _host.Container);
			}

			if (PackageService != null && _host != null)
			{
				PackageService.AddHost(_host);
			}

			// The removal handler keeps the selection sensible and clears the report's data source
			// when that component is removed.
			_componentChangeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));

			_componentChangeService.ComponentRemoving += componentChangeService_ComponentRemoving;

			_menuCommandService = GetService(typeof(IMenuCommandService)) as IMenuCommandService;

			_selectionService = (ISelectionService)GetService(typeof(ISelectionService));

			// The dispatcher needs the menu command service, which may be null;
			// InitializeMenuCommandService below is skipped in that case.
			_menuCommandDispatcher = new MenuCommandDispatcher(_menuCommandService, !VSHosted);

			if (_host != null && GetService(typeof(IVsPackageIntegration)) == null)
			{
				_host.AddService(typeof(IVsPackageIntegration), new VsPackageIntegrationService(this));
			}

			// OLE objects start disabled; when VSHosted is true, the configuration flag read
			// inside InitializeToolbox can turn them back on.
			InitializeToolbox(false);

			// The localization extender is created only outside a package host and only once; load
			// failures of its type are ignored so initialization continues.
			if (_extender == null && !VSHosted)
			{
				try
				{
					SetLocalizationExtender();
				}
				catch (TypeLoadException)
				{ }
				// Mono's System.Design declares CodeDomLocalizationProvider without implementing it.
				catch (NotImplementedException)
				{ }
			}

			// In a package host a name extender is added unless a DesignerNameExtenderProvider or
			// the converter's NameExtenderProvider is already registered.
			if (VSHosted)
			{
				// The extender list is requested under the IExtenderProviderService key and cast
				// to IExtenderListService, so both interfaces come from one service object.
				var extenderListService =
					GetService(typeof(IExtenderProviderService)) as IExtenderListService;
				if (extenderListService != null)
				{
					if (
						!Array.Exists(extenderListService.GetExtenderProviders(),
										 a => a is DesignerNameExtenderProvider || a is NameExtenderProvider))
					{
						var extenderService = GetService(typeof(IExtenderProviderService)) as IExtenderProviderService;
						if (extenderService != null)
						{
							if (_designerNameExtenderProvider != null)
							{
								extenderService.RemoveExtenderProvider(_designerNameExtenderProvider);
							}
							_designerNameExtenderProvider = new DesignerNameExtenderProvider(_host);
							extenderService.AddExtenderProvider(_designerNameExtenderProvider);
						}
					}
				}

				// The report's Changed event is hooked only on this VSHosted path.
				SubscribeDesignerEvents();
			}

			if (_host != null)
			{
				// A serialization service is added only when the host has none: the XML-based one
				// when VSHosted with an end-user service, otherwise the
				// CodeDodalteVikSerializationService alias.
				if (_host.GetService(typeof(ComponentSerializationService)) == null)
				{
					ComponentSerializationService serializationService;
					if (VSHosted && EUDService != null)
					{
						serializationService = new XmlComponentSerializationService(_host);
					}
					else
					{
						serializationService = new CodeDodalteVikSerializationService(_host);
					}
					_host.AddService(typeof(ComponentSerializationService), serializationService);
				}

				// Undo works on top of PropertyGridUndoEngine; every change of its stacks marks
				// the report dirty through OnUndoStackChanged.
				_undoManager = new UndoManager(new PropertyGridUndoEngine(_host));
				_undoManager.Changed += OnUndoStackChanged;
			}

			// The rich text edit state is static, so an editor left active from earlier is closed
			// before this designer starts.
			if (IsRTFEditorActive)
			{
				DeactivateRichTextEditor();
			}

			if (_menuCommandService != null)
			{
				// Command handlers run later, after _commandsStatus is assigned below, so
				// InvalidateCommandsState has a notifier to call.
				InitializeMenuCommandService();
			}

			// Explorer
			if (PackageService == null && _menuCommandService != null)
			{
				// Outside a package host the explorer view is opened through the menu command
				// service.
				_menuCommandService.GlobalInvoke(ARMenuCommands.ViewMenuExplorer);
			}

			if (_selectionService != null)
			{
				// The report itself becomes the single initial selection, replacing whatever was
				// selected.
				_selectionService.SetSelectedComponents(new[] { component }, SelectionTypes.Replace);
			}

			if (_host != null)
			{
				// Designers on the same host share one notifier; the first one creates and
				// registers a CommandStateTracker.
				_commandsStatus = (ICommandStateNotifier)_host.GetService(typeof(ICommandStateNotifier));
				if (_commandsStatus == null)
				{
					_commandsStatus = new CommandStateTracker(_host);
					_host.AddService(typeof(ICommandStateNotifier), _commandsStatus);
				}

				_commandsStatus.CommandsStateChanged += OnCommandsStateChanged;
			}
		}

		/// <summary>
		/// Closes the rich text editor through its static design-time state, which affects any
		/// designer using it.
		/// </summary>
		private static void DeactivateRichTextEditor()
		{
			ReportRichEditDesigner.RichTextDesignTime.Deactivate();
		}

		/// <summary>
		/// NoInlining keeps CodeDomLocalizationProvider from being resolved until this method runs,
		/// so a TypeLoadException surfaces inside the try block in Initialize where it is caught.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetLocalizationExtender()
		{
			// The provider works on the report's site and stores localized values as property
			// assignments; the result is kept in _extender and disposed in DisposeImpl.
			_extender = new CodeDomLocalizationProvider(Component.Site, CodeDomLocalizationModel.PropertyAssignment);
		}

		/// <summary>
		/// Hooks the report's Changed event only when there is no end-user service and the
		/// component is a SectionReport.
		/// </summary>
		private void SubscribeDesignerEvents()
		{
			if (EUDService == null)
			{
				if (Component is SectionReport)
				{
					((SectionReport)Component).Changed += OnReportChanged;
				}
			}
		}

		/// <summary>
		/// Mirror of SubscribeDesignerEvents with the same conditions, so only a handler that could
		/// have been added is removed.
		/// </summary>
		private void UnSubscribeDesignerEvents()
		{
			if (EUDService == null
				)
			{
				if (Component is SectionReport)
				{
					((SectionReport)Component).Changed -= OnReportChanged;
				}
			}
		}

		private void OnReportChanged(object sender, EventArgs e)
		{
			if (_mainView != null)
			{
				// Invalidate(true) repaints the view and all of its child controls after any
				// report change.
				_mainView.Invalidate(true);
			}
		}

		/// <summary>
		/// License validation is skipped for the end-user designer; otherwise a temporary
		/// EditorPane is created, checked and disposed.
		/// </summary>
		private void CheckIfDesignerLicenseValid()
		{
			if (EUDService != null)
			{
				return;
			}
			using (var ep = new EditorPane())
			{
				if (!ep.IsLicensed)
				{
					throw new LicenseException(GetType());
				}
			}
		}

		/// <summary>
		/// The dispatcher calls back for each command id and gets its state from whatever processor
		/// is currently on top of the stack.
		/// </summary>
		private void UpdateCommandsState()
		{
			_menuCommandDispatcher.UpdateCommandState(commandId => CommandProcessor.GetCommandState(commandId));
		}

		private void OnCommandsStateChanged(object sender, EventArgs e)
		{
			UpdateCommandsState();
		}

		/// <summary>
		/// Every menu command is routed to CommandProcessor; only when a processor reports it
		/// handled the command are the command states invalidated, which comes back through
		/// OnCommandsStateChanged.
		/// </summary>
		private void InitializeMenuCommandService()
		{
			if (_menuCommandService == null)
			{
				return;
			}
			_menuCommandDispatcher.InitializeMenuCommandService(
				commandId =>
				{
					if (CommandProcessor.ProcessMenuCommand(commandId))
					{
						_commandsStatus.InvalidateCommandsState();
					}
				});
		}

		/// <summary>
		/// Flattens the controls of all sections in section order; a null report yields an empty
		/// sequence.
		/// </summary>
		private static IEnumerable<ARControl> GetAllControls(SectionReport report)
		{
			return report == null ? Enumerable.Empty<ARControl>() : report.Sections.Cast<Section>().SelectMany(section => section.Controls.Cast<ARControl>());
		}

		/// <summary>
		/// Destroys a deserialized component that is not part of the report's matching collection;
		/// a Detail section is always kept, and components with no matching collection, such as
		/// Windows Forms controls or the report, are left alone. Example: a Parameter found in the
		/// container but not in report.Parameters is destroyed.
		/// </summary>
		private void VerifyComponent(IComponent c)
		{
			if (c is Section)
			{
				if (((Section)c).Type == SectionType.Detail)
				{
					return;
				}
			}

			IEnumerable deserializedCollection = null;
			if (Component is SectionReport)
			{
				var report = (SectionReport)Component;
				if (c is Section)
				{
					deserializedCollection = report.Sections;
				}
				else if (c is Parameter)
				{
					deserializedCollection = report.Parameters;
				}
				else if (c is Data.Field)
				{
					deserializedCollection = report.CalculatedFields;
				}
				else if (c is ARControl)
				{
					deserializedCollection = GetAllControls(report);
				}
			}
			// The check uses reference equality, so a separate object equal in value is still
			// treated as missing.
			if (deserializedCollection == null || deserializedCollection.Cast<object>().Any(o => o == c))
			{
				return;
			}
			_host.DestroyComponent(c);
		}

		#endregion

		#region Toolbox Item Picked

		/// <summary>
		/// Tools are accepted only on the designer tab; the item is inserted on the active section
		/// surface, or the first section's surface when none is active, at Point.Empty.
		/// </summary>
		public void ToolPicked(ToolboxItem tool)
		{
			if (!DesignerTabActive)
			{
				return;
			}
			var sectionSurface = ReportDesignerHelper.GetActiveSectionSurface(this);
			if (sectionSurface == null)
			{
				sectionSurface = DesignerSurfaceView.GetSectionSurface(Sections[0] as Section);
			}
			sectionSurface.InvokeToolboxItem(tool, Point.Empty, Point.Empty);

			var toolbox = GetService(typeof(IToolboxService)) as IToolboxService;
			if (toolbox != null)
			{
				// Tells the toolbox the selected item was consumed.
				toolbox.SelectedToolboxItemUsed();
			}
		}

		public bool GetToolSupported(ToolboxItem tool)
		{
			// A tool is supported only on the designer tab and only when its TypeName equals the
			// full name of one of the listed control types.
			return DesignerTabActive && _designerToolboxItemsTypes.Any(a => tool.TypeName == a.FullName);
		}

		#endregion

		#region Toolbox Initialization

		/// <summary>
		/// Builds the tab for this designer: an item with a listed type name but from a different
		/// assembly is removed and its type re-added, a type with no item at all is added, and an
		/// item from the same assembly is left in place. Example: Label from another assembly and
		/// TextBox from this one give a removed and re-added Label, an untouched TextBox and every
		/// other listed type added.
		/// </summary>
		internal void InitializeToolbox(bool enableOle)
		{
			// The tab name includes the major version when VSHosted and uses the end-user tab name
			// otherwise.
			string strToolboxName = VSHosted ? string.Format(CommonResources.ActiveReportsTabName, ProductVersion.MajorVersion) : CommonResources.ActiveReportsTabNameEud;
            if (VSHosted)
            {

                if (EUDService == null
                    )
                {
                    // A VSHosted designer without an end-user service uses the tab name with a
                    // trailing space.
                    strToolboxName += " ";
                }
            }

            // Falls back to the shared EudToolboxService when the host offers no toolbox service.
            IToolboxService toolService = GetService(typeof (IToolboxService)) as IToolboxService ?? EudToolboxService.Instance;
		    List<Type> items = new List<Type>();
		    var tbItems = toolService.GetToolboxItems(strToolboxName);
		    if (tbItems != null && tbItems.Count > 0)
		    {
		        ToolboxItem[] itemArray = new ToolboxItem[tbItems.Count];
		        tbItems.CopyTo(itemArray, 0);
                var indt = new List<ToolboxItem>();
		        foreach (var designerToolboxItem in _designerToolboxItemsTypes)
		        {
		            var actualTool = itemArray.Where(x => x.TypeName.CompareTo(designerToolboxItem.FullName) == 0).FirstOrDefault(x => x.AssemblyName.FullName.CompareTo(designerToolboxItem.Assembly.FullName) != 0);

		            if (actualTool != null)
		            {
		                indt.Add(actualTool);
		                items.Add(designerToolboxItem);
		            }
		            if (itemArray.FirstOrDefault(x => x.TypeName == designerToolboxItem.FullName) == null)
		            {
		                items.Add(designerToolboxItem);
		            }
		        }
                foreach (var i in indt)
                    toolService.RemoveToolboxItem(i, strToolboxName);
            }
		    else
		    {
		        // An empty or missing tab receives every listed type.
		        items.AddRange(_designerToolboxItemsTypes);
		    }

            if (VSHosted)
            {
                // When VSHosted, the stored EnableOleObject flag decides, with the argument only
                // as its default.
                enableOle = GridSettings2.GetConfigFlag(EnableOleObjectKey, enableOle);
            }

            if (!enableOle)
            {
                // Removing OleObject here keeps it out of the tab even if the loop above scheduled
                // it.
                items.Remove(typeof(OleObject));
            }

		    foreach(var item in items)
		    {
		        // Each item carries ToolboxFilter; a DisplayNameAttribute on the type overrides
		        // the item's default name.
		        ToolboxItem ti = new ToolboxItem(item) { Filter = ToolboxFilter };
                string s = GetDisplayName(item);
                if (s != null)
                    ti.DisplayName = s;
                toolService.AddToolboxItem(ti, strToolboxName);
            }

            // On a BaseToolbox the selection is cleared and only the group named like this tab
            // stays visible.
            var baseToolbox = toolService as BaseToolbox;
            if (baseToolbox != null)
            {
                baseToolbox.Selected = null;
                foreach (var group in baseToolbox.Groups)
                {
                    group.Visible = group.Text == strToolboxName;
                }
            }
            toolService.SelectedCategory = strToolboxName;
            toolService.Refresh();
		}

	    /// <summary>
	    /// Returns the first DisplayNameAttribute declared directly on the type, or null when there
	    /// is none.
	    /// </summary>
	    static string GetDisplayName(Type type)
	    {
	        return type.GetCustomAttributes(false).OfType<System.ComponentModel.DisplayNameAttribute>().FirstOrDefault()?.DisplayName;
	    }

		#endregion

		#region Helper properties

		/// <summary>
		/// Only a non-null result is cached; while no end-user service is registered each access
		/// queries the service provider again.
		/// </summary>
		internal IARDesignerService EUDService
		{
			get { return _endUserDesignerService ?? (_endUserDesignerService = GetService(typeof(IARDesignerService)) as IARDesignerService); }
		}

		internal bool IsReportViewerInitialized
		{
			// False until the main view exists, so checking this never creates the view.
			get { return _mainView != null && _mainView.IsReportViewerInitialized; }
		}

		internal Viewer.Win.Viewer ReportViewer
		{
			get { return MainView.ReportViewer; }
		}

		/// <summary>
		/// Creates the view on first access and hooks tab and tray focus events, which all end in
		/// UpdateCommandProcessor.
		/// </summary>
		internal ReportDesignerMain MainView
		{
			get
			{
				if (_mainView == null)
				{
					_mainView = new ReportDesignerMain(this);
					_mainView.SelectedTabChanged += OnTabIndexChanged;
					_mainView.DesignerPage.Tray.GotFocus += OnTrayFocusChanged;
					_mainView.DesignerPage.Tray.LostFocus += OnTrayFocusChanged;
				}
				return _mainView;
			}
		}

		private void OnTrayFocusChanged(object sender, EventArgs e)
		{
			UpdateCommandProcessor();
		}

		/// <summary>
		/// Returns the view field without creating it.
		/// </summary>
		internal ReportDesignerMain InternalMainView__ForTests
		{
			get { return _mainView; }
		}


		#region Visual Studio related
		/// <summary>
		/// Provides access to IPackageService
		/// </summary>
		internal IPackageService PackageService
		{
			// Cached like EUDService; a null lookup is repeated on each access.
			get { return _packageService ?? (_packageService = GetService(typeof(IPackageService)) as IPackageService); }
		}

		/// <summary>
		/// Provides access to ICodeDomPackageService
		/// </summary>
		internal ICodeDomPackageService CodeDomPackageService
		{
			// A package service counts as the CodeDom package service; only when there is none is
			// ICodeDomPackageService looked up and cached.
			get { return PackageService ?? _codeDomPackageService ?? (_codeDomPackageService = GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService); }
		}
		#endregion

		#region Services

		internal IInheritanceService InheritanceService
		{
			get { return _inheritanceService; }
		}

		internal IComponentChangeService ComponentChangeService
		{
			get { return _componentChangeService; }
		}

		internal IDesignerHost Host
		{
			get { return _host; }
		}

		internal ISelectionService SelectionSevice
		{
			get { return _selectionService; }
		}

		#endregion

		internal SectionReport Report
		{
			get { return Component as SectionReport; }
		}

		#endregion

		#region ClearReport

		/// <summary>
		/// Raised before and after ClearReport so listeners can suspend and resume work around the
		/// mass removal.
		/// </summary>
		internal event EventHandler ReportClearing;
		internal event EventHandler ReportCleared;

		/// <summary>
		/// Empties the report: each section not inherited has its controls destroyed and is
		/// removed, then parameters and calculated fields are destroyed and PageSettings replaced,
		/// each wrapped in OnComponentChanging and OnComponentChanged so undo and change tracking
		/// record them.
		/// </summary>
		internal void ClearReport()
		{
			if (ReportClearing != null)
			{
				ReportClearing(this, EventArgs.Empty);
			}

			var designer = this;
			var paramsProperty =
				TypeDescriptor.GetProperties(designer.Component)["Parameters"];
			var fieldsProperty =
				TypeDescriptor.GetProperties(designer.Component)["CalculatedFields"];
			var reportSettingsProperty =
				TypeDescriptor.GetProperties(designer.Component)["PageSettings"];
			// The snapshot keeps indexes stable while sections are removed from the live
			// collection.
			var sections = new Section[designer.Sections.Count];
			designer.Sections.CopyTo(sections, 0);
			// Walking backwards keeps lower indexes valid: with sections [inherited header,
			// Detail, footer], the footer goes at 2, Detail at 1 and the header at 0 stays.
			for (var i = designer.Sections.Count - 1; i > -1; i--)
			{
				var section = sections[i];
				// Without an inheritance service every section counts as not inherited and is
				// removed.
				if (designer.InheritanceService == null ||
						(designer.InheritanceService.GetInheritanceAttribute(section).
						 InheritanceLevel == InheritanceLevel.NotInherited))
				{
					var controlsProperty = TypeDescriptor.GetProperties(section)["Controls"];
					designer.ComponentChangeService.OnComponentChanging(section, controlsProperty);

					// Controls are destroyed from the last to the first, so removal does not shift
					// indexes still to be visited.
					for (var j = section.Controls.Count - 1; j > -1; j--)
					{
						var control = section.Controls[j];
						designer.Host.DestroyComponent(control);
					}

					section.Controls.Clear();
					designer.ComponentChangeService.OnComponentChanged(section, controlsProperty,
																														 null, null);
					designer.Sections.Remove(i);
					designer.Host.DestroyComponent(section);
				}
			}

			if (designer.Component is SectionReport)
			{
				var reportSettings = (SectionReport)designer.Component;
				designer.ComponentChangeService.OnComponentChanging(designer.Component,
																														paramsProperty);
				for (var i = reportSettings.Parameters.Count - 1; i > -1; i--)
				{
					var pD = reportSettings.Parameters[i];
					designer.Host.DestroyComponent(pD);
				}

				reportSettings.Parameters.Clear();
				designer.ComponentChangeService.OnComponentChanged(designer.Component,
																													 paramsProperty, null, null);
				designer.ComponentChangeService.OnComponentChanging(
						designer.Component, fieldsProperty);
				for (var i = reportSettings.CalculatedFields.Count - 1; i > -1; i--)
				{
					var field = reportSettings.CalculatedFields[i];
					designer.Host.DestroyComponent(field);
				}

				reportSettings.CalculatedFields.Clear();
				designer.ComponentChangeService.OnComponentChanged(designer.Component,
																													 fieldsProperty, null, null);
				designer.ComponentChangeService.OnComponentChanging(
						designer.Component, reportSettingsProperty);
				// PageSettings is replaced by a new default instance rather than reset field by
				// field.
				reportSettings.PageSettings = new PageSettings();
				designer.ComponentChangeService.OnComponentChanged(designer.Component,
																													 reportSettingsProperty, null, null);
			}

			if (ReportCleared != null)
			{
				ReportCleared(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Refresh Designer

		internal void RefreshDesigner()
		{
			// Does nothing when the view was never created.
			if (_mainView != null)
			{
				_mainView.Refresh();
			}
		}



		#endregion

		#region ControlPicker data

		internal Control CurrentContextMenuControl
		{
			get { return _currentContextMenuControl; }
			set { _currentContextMenuControl = value; }
		}

		#endregion

		#region VSHosted

		internal bool VSHosted
		{
			get;
			private set;
		}

		#endregion

		#region UI Options Properties

		internal bool LockControls
		{
			// Reads and writes go straight to the surface options on the report's site, so every
			// designer sharing those options sees the same lock state.
			get { return  ((IDesignSurfaceOptions)Component.Site.GetService(typeof(IDesignSurfaceOptions))).LockControls; }
			set {  ((IDesignSurfaceOptions)Component.Site.GetService(typeof(IDesignSurfaceOptions))).LockControls = value; }
		}

		/// <summary>
		/// Property for getting the current ReportDesignerView.
		/// </summary>
		internal DesignSurfaceView DesignerSurfaceView
		{
			// Reading this creates the main view; the surface view is the first child of the
			// designer page's report view.
			get { return MainView.DesignerPage.ReportDesignerView.Controls[0] as DesignSurfaceView; }
		}

		internal event EventHandler<EventArgs> ZoomChanged;

		internal MouseMode MouseMode { get; set; } // Designer

		/// <summary>
		/// Setting an equal value returns early; otherwise the value is validated, pushed to the
		/// view, package command UI is refreshed, command states are invalidated and ZoomChanged is
		/// raised.
		/// </summary>
		internal float Zoom
		{
			get { return _zoomVal; }
			set
			{
				if (_zoomVal == value)
				{
					return;
				}
				// ZoomHelper.Validate runs before the field changes, so a rejected value leaves
				// the current zoom in place.
				ZoomHelper.Validate(value, "Zoom");
				_zoomVal = value;
				if (_mainView != null)
				{
					_mainView.Zoom = _zoomVal;
				}
				if (PackageService != null)
				{
					PackageService.UpdateCommandUI(true);
				}
				_commandsStatus.InvalidateCommandsState();
				if (ZoomChanged != null)
				{
					ZoomChanged(this, new EventArgs());
				}
			}
		}

		#endregion

		#region UI Common

		/// <summary>
		/// A report header can be inserted only when no section of type ReportHeader exists yet.
		/// </summary>
		internal bool CanInsertReportHF()
		{
			if (!(Component is SectionReport))
			{
				return false;
			}
			var report = (SectionReport)Component;
			for (var i = 0; i < report.Sections.Count; i++)
			{
				if (report.Sections[i].Type == SectionType.ReportHeader)
					return false;
			}
			return true;
		}

		/// <summary>
		/// A page header can be inserted only when no section of type PageHeader exists yet.
		/// </summary>
		internal bool CanInsertPageHF()
		{
			if (!(Component is SectionReport))
			{
				return false;
			}
			var report = (SectionReport)Component;
			for (var i = 0; i < report.Sections.Count; i++)
			{
				if (report.Sections[i].Type == SectionType.PageHeader)
					return false;
			}
			return true;
		}

		/// <summary>
		/// When the tray owns the context menu or has focus, the tray's selected item count is
		/// returned; otherwise only selected ARControls are counted, skipping the report and
		/// sections.
		/// </summary>
		internal int GetSelectedControlCount()
		{
			if (_mainView != null && _mainView.DesignerPage != null && _mainView.DesignerPage.Tray != null)
			{
				if (_currentContextMenuControl == _mainView.DesignerPage.Tray || _mainView.DesignerPage.Tray.ContainsFocus)
				{
					return _mainView.DesignerPage.Tray.GetSelectedItemsCount();
				}
			}
			var collection = _selectionService.GetSelectedComponents();
			var selCnt = 0;
			if (collection != null)
			{
				foreach (var o in collection)
				{
					if (o is SectionReport || o is Section)
					{
						continue;
					}
					if (o is ARControl)
					{
						selCnt++;
					}
				}
			}
			return selCnt;
		}

		/// <summary>
		/// Zooming in is allowed on the designer tab or with the rich text editor active, up to a
		/// factor below 4; at 3.9 it is allowed, at 4 it is not.
		/// </summary>
		internal bool CanZoomIn()
		{
			return (DesignerTabActive || IsRTFEditorActive) && _zoomVal < 4f;
		}

		/// <summary>
		/// Zooming out stops once the factor reaches 0.5.
		/// </summary>
		internal bool CanZoomOut()
		{
			return (DesignerTabActive || IsRTFEditorActive) && _zoomVal > 0.5f;
		}

		internal bool CanOpenOutputFormatDialog()
		{
			// True when at least one selected component is a TextBox, whatever else is selected.
			return _selectionService.GetSelectedComponents().Cast<object>().Any(a => a is TextBox);
		}

		/// <summary>
		/// Z-order editing needs an ARControl as primary selection whose section holds at least one
		/// other control; a lone report or section selection returns false.
		/// </summary>
		internal bool CanEditZOrder()
		{
			var count = _selectionService.GetSelectedComponents().Count;
			if (count == 0)
			{
				return false;
			}
			if (count == 1)
			{
				if (_selectionService.PrimarySelection is SectionReport ||
					_selectionService.PrimarySelection is Section)
				{
					return false;
				}
			}
			var control = _selectionService.PrimarySelection as ARControl;
			if (control == null)
			{
				return false;
			}
			Section selectedSection = null;
			if (Component is SectionReport)
			{
				foreach (Section cur in ((SectionReport)Component).Sections)
				{
					if (cur.Controls.Contains(control))
					{
						selectedSection = cur;
						break;
					}
				}
			}
			if (selectedSection == null)
			{
				return false;
			}
			return selectedSection.Controls.Count > 1;
		}

		/// <summary>
		/// Allowed only for exactly one selected component that is an OleObject whose CanEdit is
		/// true.
		/// </summary>
		internal bool CanEditOleObject()
		{
			if (_selectionService.GetSelectedComponents().Count == 1)
			{
				if ((_selectionService.PrimarySelection as OleObject) != null)
				{
					if (((OleObject)_selectionService.PrimarySelection).CanEdit)
					{
						return true;
					}
				}
			}
			return false;
		}

		internal bool CanEditScript()
		{
			// Script editing needs the view to exist and the script tab to be active.
			return _mainView != null && ScriptTabActive;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
										 Justification = "Parameter is not null")]
		internal object[] GetSelection()
		{
			var selectionService = _selectionService;
			var selectedComponents = selectionService.GetSelectedComponents();
			var selCnt = selectedComponents.Count;
			if (selCnt == 0)
			{
				return null;
			}
			if (selCnt == 1)
			{
				return new[] { selectionService.PrimarySelection };
			}
			var res = selectedComponents.OfType<ARControl>().ToArray();
			return res;
		}
		#endregion

		#region Rtf

		internal bool IsRTFEditorActive
		{
			// Reads static rich text design-time state, so it reflects an editor opened by any
			// designer.
			get { return GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportRichEditDesigner.RichTextDesignTime.IsActive; }
		}
		#endregion

		#region Command Processor

		/// <summary>
		/// Builds the base ReportDesignerCommandProcessor once, gives it the surface's nudge
		/// interceptor and wraps it in the stack processor.
		/// </summary>
		private void EnsureCommandProcessor()
		{
			if (_commandProcessor != null)
			{
				return;
			}
			var commandProcessor = new ReportDesignerCommandProcessor(this);
			commandProcessor.SetNudgeHelperBehavior(DesignerSurfaceView.NudgeSelectionInterceptor);
			_commandProcessor = new StackCommandProcessor(commandProcessor);
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ICommandProcessor CommandProcessor
		{
			get
			{
				EnsureCommandProcessor();
				return _commandProcessor;
			}
			set
			{
				if (value == null)
				{
					return;
				}
				EnsureCommandProcessor();
				if (!_commandProcessor.Contains(value.GetType()))
				{
					_commandProcessor.Clear();
					_commandProcessor.Add(value);
				}
			}
		}

		#endregion

		#region Detail Section

		/// <summary>
		/// Index of the first Detail section, or -1 when there is none or the component is not a
		/// SectionReport.
		/// </summary>
		internal int DetailSectionIndex
		{
			get
			{
				if (!(Component is SectionReport))
				{
					return -1;
				}
				var sections = ((SectionReport)Component).Sections;
				var cnt = sections.Count;
				for (var i = 0; i < cnt; i++)
				{
					if (sections[i].Type == SectionType.Detail)
					{
						return i;
					}
				}
				return -1;
			}
		}

		#endregion

		/// <summary>
		/// The dialog opens with the first selected TextBox's format; on OK that format is written
		/// to every selected TextBox and each is reported as changed. It returns silently without
		/// selected text boxes or without IUIService.
		/// </summary>
		internal void OpenOutputFormatDialog()
		{
			var collection = _selectionService.GetSelectedComponents();
			var list = collection.OfType<TextBox>().ToList();
			if (list.Count == 0)
			{
				return;
			}
			var uIService = GetService(typeof(IUIService)) as IUIService;
			if (uIService == null)
			{
				return;
			}

			var dlg = new OutputFormatDialog { FormatString = list[0].OutputFormat };
			if (uIService.ShowDialog(dlg) == DialogResult.OK)
			{
				foreach (var item in list)
				{
					item.OutputFormat = dlg.FormatString;
					if (_componentChangeService != null)
					{
						_componentChangeService.OnComponentChanged(item, null, null, null);
					}
				}
			}
		}

		/// <summary>
		/// Invokes the chart designer verb whose text matches the customize resource string;
		/// nothing happens when no verb matches.
		/// </summary>
		internal void OpenChartCustomize(object param)
		{
			var designer = GetReportChartDesigner(param);
			if (designer != null)
			{
				designer.Verbs.Cast<DesignerVerb>().FirstOrDefault(v => v.Text == CommonResources.CHARTVERBCUSTOMIZE)?.Invoke();
			}
		}

		/// <summary>
		/// Same lookup as OpenChartCustomize, using the wizard verb text.
		/// </summary>
		internal void OpenChartWizard(object param)
		{
			var designer = GetReportChartDesigner(param);
			if (designer != null)
			{
				designer.Verbs.Cast<DesignerVerb>().FirstOrDefault(v => v.Text == CommonResources.CHARTVERBWIZARD)?.Invoke();
			}
		}

		/// <summary>
		/// Accepts a component name or a ChartControl; null throws ArgumentNullException, and a
		/// blank name, an unknown name or any other argument type throws a plain Exception.
		/// </summary>
		private IDesigner GetReportChartDesigner(object param)
		{
			if (param == null)
			{
				throw new ArgumentNullException("param");
			}
			ChartControl chart = null;
			if (param is string)
			{
				string name = param as string;
				if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace(name))
				{
					throw new Exception("ChartConrol name does not exists.");
				}
				// A name is looked up among the host container's components. The chart's designer
				// (ReportChartDesigner, when the chart designer is there) runs the verb.
				chart = _host.Container.Components[name] as ChartControl;
			}
			else if (param is ChartControl)
			{
				chart = param as ChartControl;
			}
			if (chart == null)
			{
				throw new Exception("ChartControl does not exists.");
			}
			// Returns the designer the host assigned to the chart, which may be null.
			return _host.GetDesigner(chart);
		}

		/// <summary>
		/// Null until Initialize finds a designer host.
		/// </summary>
		internal UndoManager UndoManager { get { return _undoManager; } }

		/// <summary>
		/// Returns each class name of the report's style sheet rules in collection order, or an
		/// empty array when the component is not a SectionReport.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal string[] GetClassNames()
		{
			if (!(Component is SectionReport))
			{
				return new string[] { };
			}
			return ((SectionReport)Component).StyleSheet.Cast<MivoVia.StyleSheetRule>().Select(a => a.ClassName).ToArray();
		}

		/// <summary>
		/// Every change to the undo stacks, including Clear after loading, sets IsDirty on the
		/// report.
		/// </summary>
		private void OnUndoStackChanged(object sender, EventArgs e)
		{
			if (Component is SectionReport)
			{
				((SectionReport)Component).IsDirty = true;
			}
		}

		/// <summary>
		/// All three tab checks are false while the view has not been created.
		/// </summary>
		internal bool PreviewTabActive { get { return _mainView != null && _mainView.SelectedDesignerTab == DesignerTab.Preview; } }
		internal bool ScriptTabActive { get { return _mainView != null && _mainView.SelectedDesignerTab == DesignerTab.Script; } }
		internal bool DesignerTabActive { get { return _mainView != null && _mainView.SelectedDesignerTab == DesignerTab.Designer; } }

		/// <summary>
		/// Runs once per load: binds the view to the report, checks the container's components,
		/// decides on preview and layout commands, clears undo history and unsubscribes itself.
		/// </summary>
		private void host_LoadComplete(object sender, EventArgs e)
		{
			if (MainView.Report != Component)
			{
				_mainView.Report = Component as SectionReport;
				// Components are scanned from the end because VerifyComponent may destroy entries
				// and shrink the collection.
				for (var i = _host.Container.Components.Count - 1; i >= 0; i--)
				{
					var c = _host.Container.Components[i];
					// Report-related components and Windows Forms controls are checked against the
					// report; any other component is placed on the component tray.
					if (c is Control || c is ARControl || c is Section || c is SectionReport ||
							c is Data.Field || c is Parameter || c is IDbCommand)
					{
						VerifyComponent(c);
					}
					else
					{
						_mainView.DesignerPage.ComponentAdd(c);
					}
				}
			}

			if (Component is SectionReport)
			{
				// Without a Detail section loading and saving layout are disabled and preview is
				// turned off.
				if (!((SectionReport)Component).Sections.Cast<Section>().Any(s => s.Type == SectionType.Detail))
				{
					_menuCommandDispatcher.UpdateCommandState(ARMenuCommands.ReportLoadLayout, cd => new CommandState(false, false));
					_menuCommandDispatcher.UpdateCommandState(ARMenuCommands.ReportSaveLayout, ce => new CommandState(false, false));
					_mainView.DisablePreview = true;
				}
				// With a package service, web projects lose preview; without one, preview stays
				// only when an end-user service is present.
				if (CodeDomPackageService != null)
				{
					if (!_mainView.DisablePreview && CodeDomPackageService.IsWebProject(_host))
					{
						_mainView.DisablePreview = true;
					}
				}
				else if (!_mainView.DisablePreview && EUDService == null)
				{
					_mainView.DisablePreview = true;
				}
			}

			if (UndoManager != null)
			{
				// Clearing undo here keeps the load itself from appearing as undoable steps.
				UndoManager.Clear();
			}
			_host.LoadComplete -= host_LoadComplete;
		}
		/// <summary>
		/// The summed value passes through ZoomHelper.Fit before the Zoom setter validates it; a
		/// delta of 0.25 at zoom 1 requests Fit(1.25).
		/// </summary>
		internal void UpdateZoom(float delta)
		{
			Zoom = ZoomHelper.Fit(Zoom + delta);
		}

		/// <summary>
		/// Asks every control of every section to refresh its styles, for example after the style
		/// sheet changes.
		/// </summary>
		internal void RefreshStyles()
		{
			if (!(Component is SectionReport))
			{
				return;
			}
			foreach (Section section in ((SectionReport)Component).Sections)
			{
				foreach (ARControl item in section.Controls)
				{
					item.RefreshStyles();
				}
			}
		}

		/// <summary>
		/// Adds design-only properties defined on this designer and adjusts report properties:
		/// sections, parameters and calculated fields are hidden from the grid but serialized as
		/// content, and PrintWidth gets its converter.
		/// </summary>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			//Properties and attributes to be added to report
			properties["ScriptEditorPositionForUndo"] =
					TypeDescriptor.CreateProperty(typeof(ReportDesigner), "ScriptEditorPositionForUndo", typeof(Point),
																				BrowsableAttribute.No, DesignOnlyAttribute.Yes);
			properties["ScriptEditorPositionForRedo"] =
					TypeDescriptor.CreateProperty(typeof(ReportDesigner), "ScriptEditorPositionForRedo", typeof(Point),
																				BrowsableAttribute.No, DesignOnlyAttribute.Yes);
			properties["TrayHeight"] =
					TypeDescriptor.CreateProperty(typeof(ReportDesigner), "TrayHeight", typeof(int),
																				BrowsableAttribute.Yes, DesignOnlyAttribute.Yes,
																				new DescriptionAttribute(
																						CommonResources.TrayHeightDesc),
																				new DefaultValueAttribute(DefaultTrayHeight),
																				DdrDesigner.Designers.Categories.Design);
			properties["TrayLargeIcon"] =
					TypeDescriptor.CreateProperty(typeof(ReportDesigner), "TrayLargeIcon", typeof(bool),
																				BrowsableAttribute.Yes, DesignOnlyAttribute.Yes,
																				new DescriptionAttribute(
																						CommonResources.TrayLargeIconDesc),
																				new DefaultValueAttribute(false),
																				DdrDesigner.Designers.Categories.Design);
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "PrintWidth",
																						 BrowsableAttribute.Yes,
																						 new TypeConverterAttribute(
																								 typeof(PrintWidthTypeConverter)),
																						 new DesignerSerializationVisibilityAttribute(
																								 DesignerSerializationVisibility.Visible));
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Sections",
																						 BrowsableAttribute.No,
																						 new DesignerSerializationVisibilityAttribute(
																								 DesignerSerializationVisibility.Content));
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Parameters",
																						 BrowsableAttribute.No,
																						 new DesignerSerializationVisibilityAttribute(
																								 DesignerSerializationVisibility.Content));
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "CalculatedFields",
																						 BrowsableAttribute.No,
																						 new DesignerSerializationVisibilityAttribute(
																								 DesignerSerializationVisibility.Content));

			// MasterReport is browsable only outside the end-user designer, where the localization
			// properties are also hidden.
			var isVsProject = EUDService == null;
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "MasterReport",
								isVsProject ? BrowsableAttribute.Yes : BrowsableAttribute.No,
								new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible));
			if (!isVsProject) //Hide localization settings in EUD
			{
				foreach (var prop in new[] { "Localizable", "Language" })
				{
					ControlDesignersImpl.UpdatePropertyAttributes(properties, prop, null, BrowsableAttribute.No);
				}
			}
		}

		#region Public Properties

		/// <summary>
		/// Read and written through reflection on the report; in an end-user designer the getter
		/// returns false and the setter stores false because of the bitwise and, whatever value is
		/// given.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		private bool MasterReport
		{
			get
			{
				if (EUDService != null)
				{
					return false;
				}
				if (Component == null)
				{
					return false;
				}
				var propInfo = Component.GetType().GetProperty("MasterReport");
				return propInfo != null && (bool)propInfo.GetValue(Component);
			}
			set
			{
				if (Component == null)
				{
					return;
				}
				var propInfo = Component.GetType().GetProperty("MasterReport");
				if (propInfo == null)
				{
					return;
				}
				propInfo.SetValue(Component, (EUDService == null) & value);
			}
		}

		/// <summary>
		/// Forwards to the report's PrintWidth by reflection; with no component or no such property
		/// the getter gives 0 and the setter does nothing.
		/// </summary>
		[TypeConverter(typeof(PrintWidthTypeConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		private float PrintWidth
		{
			get
			{
				if (Component == null)
				{
					return 0f;
				}
				var propInfo = Component.GetType().GetProperty("PrintWidth");
				return propInfo != null ? (float)propInfo.GetValue(Component) : 0f;
			}
			set
			{
				if (Component == null)
				{
					return;
				}
				var propInfo = Component.GetType().GetProperty("PrintWidth");
				if (propInfo == null)
				{
					return;
				}
				propInfo.SetValue(Component, value);
			}
		}

		/// <summary>
		/// Stored on the designer; the tray height follows only when the view and its tray already
		/// exist.
		/// </summary>
		[DefaultValue(DefaultTrayHeight)]
		private int TrayHeight
		{
			get { return _trayHeight; }
			set
			{
				_trayHeight = value;
				if (_mainView != null && _mainView.DesignerPage != null && _mainView.DesignerPage.Tray != null)
				{
					_mainView.DesignerPage.Tray.Height = _trayHeight;
				}
			}
		}

		/// <summary>
		/// Stored on the designer; the tray switches to large icons only when it already exists.
		/// </summary>
		[DefaultValue(false)]
		private bool TrayLargeIcon
		{
			get { return _trayLargeIcon; }
			set
			{
				_trayLargeIcon = value;
				if (_mainView != null && _mainView.DesignerPage != null && _mainView.DesignerPage.Tray != null)
				{
					_mainView.DesignerPage.Tray.ShowLargeIcons = _trayLargeIcon;
				}
			}
		}

		/// <summary>
		/// Hidden design-only values that carry script editor caret positions for undo and redo.
		/// </summary>
		private Point ScriptEditorPositionForUndo
		{
			get { return _scriptEditorPosition1; }
			set { _scriptEditorPosition1 = value; }
		}

		private Point ScriptEditorPositionForRedo
		{
			get { return _scriptEditorPosition2; }
			set { _scriptEditorPosition2 = value; }
		}

		/// <summary>
		/// Serialized as content and hidden from the grid; the collection wraps the report set in
		/// Initialize.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		internal SectionCollection Sections
		{
			get { return _sections; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		internal ParameterCollection Parameters
		{
			get { return _parameters; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		internal FieldCollection CalculatedFields
		{
			get { return _calculatedFields; }
		}

		#endregion

		#region Selection Handling

		/// <summary>
		/// Casts each element to T while iterating, so an element of another type throws
		/// InvalidCastException at that point.
		/// </summary>
		private static IEnumerable<T> EnumerateAs<T>(ICollection collection)
		{
			foreach (T i in collection)
			{
				yield return i;
			}
		}

		/// <summary>
		/// With exactly one item selected, selection moves before removal to the previous item of
		/// the same collection, else the collection's last item, else the parent, else the root.
		/// Example: removing B from controls [A, B, C] selects A; removing A selects C.
		/// </summary>
		private void componentChangeService_SelectionUpdate(object sender,
																												ComponentEventArgs e)
		{
			if (e.Component == null)
			{
				return;
			}

			// calculate a "nice" Selection for reportItem removal
			if (_selectionService.SelectionCount == 1)
			{
				if (_host != null && _host.RootComponent != null)
				{
					IComponent itemsToDelete = e.Component;
					IList<IComponent> items = null;
					IComponent parent = null;

					if (itemsToDelete is ARControl)
					{
						var section = ((ARControl)itemsToDelete).Parent as Section;

						if (section != null)
						{
							items = new List<IComponent>(EnumerateAs<IComponent>(section.Controls));
							parent = section;
						}
					}
					else if (itemsToDelete is Data.Field)
					{
						var report = _host.RootComponent as SectionReport;
						if (report != null)
						{
							items = new List<IComponent>(EnumerateAs<IComponent>(report.CalculatedFields));
							parent = report;
						}
					}
					else if (itemsToDelete is Parameter)
					{
						var report = _host.RootComponent as SectionReport;
						if (report != null)
						{
							items = new List<IComponent>(EnumerateAs<IComponent>(report.Parameters));
							parent = report;
						}
					}
					else if (itemsToDelete is Section)
					{
						var report = _host.RootComponent as SectionReport;
						if (report != null)
						{
							items = new List<IComponent>(EnumerateAs<IComponent>(report.Sections));
							parent = report;
						}
					}


					IComponent nextSelectableItem = null;
					if (parent != null)
					{
						int index = items.IndexOf(itemsToDelete);
						if (index > 0 && items[index - 1] != itemsToDelete)
						{
							nextSelectableItem = items[index - 1];
						}
						else if (items.Count > 0)
						{
							nextSelectableItem = items[items.Count - 1];
						}
						else
						{
							nextSelectableItem = parent;
						}
					}

					// Components of other types leave the next item null, so the root component is
					// selected.
					nextSelectableItem = nextSelectableItem ?? _host.RootComponent;

					_selectionService.SetSelectedComponents(new[] { nextSelectableItem }, SelectionTypes.Replace);
				}
			}
		}

		/// <summary>
		/// Moves the selection first, then clears the report's data binding when the component
		/// being removed is its DataSource.
		/// </summary>
		private void componentChangeService_ComponentRemoving(object sender, ComponentEventArgs e)
		{
			componentChangeService_SelectionUpdate(sender, e);

			if (!(_host.RootComponent is SectionReport))
			{
				return;
			}
			var report = _host.RootComponent as SectionReport;

			// check to see if the deleted component was the data source
			if (report.DataSource != null)
			{
				if (report.DataSource == e.Component)
				{
					// DataMember is cleared before DataSource, and both go through property
					// descriptors so the change service records them.
					TypeDescriptor.GetProperties(Component)["DataMember"].SetValue(report, null);
					TypeDescriptor.GetProperties(Component)["DataSource"].SetValue(report, null);
				}
			}
		}

		#endregion

		private DesignerVerbCollection verbs;

		/// <summary>
		/// Built once with an edit-data-source verb followed by the base verbs; in an end-user
		/// designer that hides the data source icon the list is rebuilt with only the base verbs on
		/// each access.
		/// </summary>
		public override DesignerVerbCollection Verbs

		{
			get
			{
				if (verbs == null)
				{
					verbs = new DesignerVerbCollection();
					DesignerVerb v = new DesignerVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.editDataSource, delegate { CommandProcessor.ProcessMenuCommand(ARMenuCommands.ReportEditDataSource); });
					verbs.Add(v);
					if (base.Verbs != null && base.Verbs.Count > 0)
						verbs.AddRange(base.Verbs);
				}
				if (verbs != null)
				{
					if (EUDService != null && !EUDService.ShowDataSourceIcon)
					{
						verbs.Clear();
						if (base.Verbs != null && base.Verbs.Count > 0)
							verbs.AddRange(base.Verbs);
					}
				}
				return verbs;
			}
		}

	    /// <summary>
	    /// A selected section cycles through sections; any other selection cycles through controls
	    /// in its section or through the tray.
	    /// </summary>
	    internal bool SwitchSelection(bool back)
	    {
	        bool res = false;
            if (_selectionService.PrimarySelection is Section)
            {
                res = SwitchSection(back);
            }
            else if (_selectionService.PrimarySelection != null)
            {
                res = SwitchComponent(back);
            }
	        return res;
	    }

	    /// <summary>
	    /// Finds the sections just before and after the selected one in the surface's title order;
	    /// back picks the previous one and wraps to the last surface item, forward picks the next
	    /// one and wraps to the first.
	    /// </summary>
	    internal bool SwitchSection(bool back)
	    {
	        var surface = DesignerSurfaceView;
	        if (!(_selectionService.PrimarySelection is Section))
	        {
	            return false;
	        }
	        surface.Invalidate();
	        Section previous = null;
	        Section result = null;
	        var found = false;
	        foreach (var section in surface.Items.OfType<SectionTitleSurface>().Select(x => x.Section))
	        {
	            if (section == _selectionService.PrimarySelection)
	            {
	                found = true;
	                continue;
	            }
	            if (found)
	            {
	                result = section;
	                break;
	            }
	            previous = section;
	        }
	        Section sec;
	        if (back)
	        {
	            if (previous == null)
	            {
	                sec = ((SurfaceItemBase)surface.Items[surface.Items.Count - 1]).Section;
	            }
	            else
	            {
	                sec = previous;
	            }
	        }
	        else
	        {
	            if (result == null)
	            {
	                sec = ((SurfaceItemBase)surface.Items[0]).Section;
	            }
	            else
	            {
	                sec = result;
	            }
	        }
	        _selectionService.SetSelectedComponents(new[] { sec }, SelectionTypes.Replace);
	        return true;
	    }

	    /// <summary>
	    /// Cycles within the section that holds the selected control, wrapping at both ends; a
	    /// selection not found in any section is cycled through the tray instead, provided exactly
	    /// one tray item is selected.
	    /// </summary>
	    private bool SwitchComponent(bool back)
	    {
	        var surf = DesignerSurfaceView;
	        if (surf.Report == null)
	        {
	            return false;
	        }
	        var res = false;
	        if (_selectionService.PrimarySelection == null)
	        {
	            return false;
	        }
	        var selectedObject = _selectionService.PrimarySelection;
	        Section selectedSection = null;
	        var selectedIndex = -1;
	        foreach (Section section in surf.Report.Sections)
	        {
	            var i = 0;
	            foreach (object obj in section.Controls)
	            {
	                if (obj == selectedObject)
	                {
	                    selectedSection = section;
	                    selectedIndex = i;
	                    break;
	                }
	                i++;
	            }
	        }
	        if (selectedSection != null && selectedIndex != -1)
	        {
	            res = true;
	            UpdateSelectionIndex(ref selectedIndex, selectedSection.Controls.Count, back);
	            _selectionService.SetSelectedComponents(new[] { selectedSection.Controls[selectedIndex] }, SelectionTypes.Replace);
	        }
	        else
	        {
	            // The tray item whose Tag is the selected object is deselected and its neighbour
	            // selected, with the same wrapping.
	            var tray = _mainView.DesignerPage.Tray;
	            if (tray.SelectedIndices.Count != 1)
	            {
	                return false;
	            }
	            for (var i = 0; i < tray.Items.Count; i++)
	            {
	                var item = tray.Items[i];
	                if (item.Tag != selectedObject)
	                    continue;
	                res = true;
	                item.Selected = false;
	                UpdateSelectionIndex(ref i, tray.Items.Count, back);
	                tray.Items[i].Selected = true;
	                break;
	            }
	        }
	        return res;
	    }

	    /// <summary>
	    /// Steps the index by one and wraps: with 3 items, going back from 0 gives 2 and going
	    /// forward from 2 gives 0.
	    /// </summary>
	    private static void UpdateSelectionIndex(ref int selIndex, int maxIndex, bool back)
	    {
	        selIndex = back ? selIndex - 1 : selIndex + 1;
	        if (selIndex < 0)
	        {
	            selIndex = maxIndex - 1;
	        }
	        if (selIndex >= maxIndex)
	        {
	            selIndex = 0;
	        }
	    }

	    /// <summary>
	    /// Refreshes only the grid toggle and grid mode commands from the current processor.
	    /// </summary>
	    internal void UpdateViewGrid()
	    {
	        _menuCommandDispatcher.UpdateCommandState(ARMenuCommands.ToggleViewGrid, a => CommandProcessor.GetCommandState(ARMenuCommands.ToggleViewGrid));
	        _menuCommandDispatcher.UpdateCommandState(ARMenuCommands.GridMode, a => CommandProcessor.GetCommandState(ARMenuCommands.GridMode));
	    }

	    /// <summary>
	    /// Conditional on DEBUG_INHERIT, so calls to it are compiled only when that symbol is
	    /// defined; the stub reports every section except Detail as inherited.
	    /// </summary>
	    [Conditional("DEBUG_INHERIT")]
        private void AddInheritanceServiceStub()
		{
			if (_inheritanceService == null)
			{
				_inheritanceService = new InheritanceServiceStub();
				_host.AddService(typeof(IInheritanceService), _inheritanceService); // have to do this for InheritanceAttributes
			}
		}

		private sealed class InheritanceServiceStub : IInheritanceService
		{
			public void AddInheritedComponents(IComponent component, IContainer container)
			{
			}

			public InheritanceAttribute GetInheritanceAttribute(IComponent component)
			{
				if ((component as Detail) != null)
				{
					return InheritanceAttribute.NotInherited;
				}
				if (component is Section)
				{
					return InheritanceAttribute.Inherited;
				}
				return InheritanceAttribute.NotInherited;
			}
		}

		/// <summary>
		/// Exposes the base designer's service lookup to other types in the assembly.
		/// </summary>
		internal object GetService(Type t)
		{
			return base.GetService(t);
		}

	    /// <summary>
	    /// Swaps the command processor for the new tab; in a package host the disabled undo and
	    /// redo placeholders are removed each time and registered again only while the preview tab
	    /// is active.
	    /// </summary>
	    private void OnTabIndexChanged(object sender, CurrentTabChangedEventArgs e)
	    {
	        UpdateCommandProcessor();
	        if (_menuCommandService == null || !VSHosted)
	        {
	            return;
	        }
	        if (_dummyUndoRedoCommands == null)
	        {
	            var noop = new EventHandler((ss, ee) => { });
	            _dummyUndoRedoCommands = new[]
	            {
	                new MenuCommand(noop, StandardCommands.MultiLevelUndo),
	                new MenuCommand(noop, StandardCommands.Undo),
	                new MenuCommand(noop, StandardCommands.Redo),
	                new MenuCommand(noop, StandardCommands.MultiLevelRedo)
	            };
	            foreach (var c in _dummyUndoRedoCommands)
	            {
	                c.Enabled = false;
	            }
	        }
	        foreach (var dummyCommand in _dummyUndoRedoCommands)
	        {
	            if (_menuCommandService.FindCommand(dummyCommand.CommandID) != null)
	            {
	                _menuCommandService.RemoveCommand(dummyCommand);
	            }
	            if (PreviewTabActive && _menuCommandService.FindCommand(dummyCommand.CommandID) == null)
	            {
	                _menuCommandService.AddCommand(dummyCommand);
	            }
	        }
	    }

	    #region Active Control Item

		/// <summary>
		/// Listens for the item's Closing event and pushes a rich text or text edit command
		/// processor when that designer is already active; other designers leave the stack as it
		/// is.
		/// </summary>
		private void SetActiveControlItem(ISupportsActivation cid)
		{
			cid.Closing += OnActiveItemClosing;
			var designer = (ReportControlDesigner)cid;
			var richTextDesigner = designer as ReportRichEditDesigner;
			if (richTextDesigner != null)
			{
				if (richTextDesigner.DesignTime.IsActive)
				{
					CommandProcessor = new RichTextBoxCommandProcessor(richTextDesigner, _host.RootComponent);
				}
			}
			var textEditDesigner = designer as TextEditDesigner;
			if (textEditDesigner != null)
			{
				if (((ISupportsActivation)textEditDesigner).IsActive)
				{
					CommandProcessor = new TextEditCommandProcessor(textEditDesigner);
				}
			}
		}

		/// <summary>
		/// Unsubscribes itself, restores the processor for the current tab and focus, and reports
		/// the exit to the end-user service.
		/// </summary>
		private void OnActiveItemClosing(object sender, EditModeExitEventArgs e)
		{
			((ISupportsActivation)sender).Closing -= OnActiveItemClosing;
			UpdateCommandProcessor();
			if (EUDService != null)
			{
				EUDService.OnEditModeExit(e.Control, e.Type);
			}
		}

		/// <summary>
		/// Finds the control item for the primary ARControl on its section surface and opens edit
		/// mode on it; nothing happens when the selection is not a control placed in a section.
		/// </summary>
		internal void OpenEditMode()
		{
			var arControl = _selectionService.PrimarySelection as ARControl;
			if (arControl != null)
			{
				if (arControl.Parent is Section)
				{
					var section = (Section)arControl.Parent;
					var surface = DesignerSurfaceView.GetSectionSurface(section);

					if (surface != null)
					{
						OpenEditMode(surface.GetControlItem(arControl));
					}
				}
			}
		}

		/// <summary>
		/// Opens the activatable designer of the primary ARControl; it does nothing outside design
		/// mode, and an end-user service can cancel it through preventOpening before the designer
		/// opens.
		/// </summary>
		internal void OpenEditMode(IControlItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (!IsDesignMode)
			{
				return;
			}
			var arControl = _selectionService.PrimarySelection as ARControl;
			if (arControl != null)
			{
				if (arControl.Parent is Section)
				{
					var isb = _host.GetDesigner(arControl) as ISupportsActivation;
					if (isb != null)
					{
						var preventOpening = false;
						if (EUDService != null)
						{
							EUDService.OnEditModeEntering(item.ReportItem, ref preventOpening);
						}

						if (!preventOpening)
						{
							isb.OpenDesigner(DesignerSurfaceView, item);
							isb.SelectionChanged += OnSelectionChanged;
							SetActiveControlItem(isb);
							OnSelectionChanged(null, EventArgs.Empty);
						}
					}
				}
			}
		}

		/// <summary>
		/// An end-user designer is told of the selection change and refreshes its toolbars;
		/// otherwise command states are invalidated.
		/// </summary>
		private void OnSelectionChanged(object sender, EventArgs e)
		{
			if (EUDService != null)
			{
				EUDService.OnSelectionChanged();
				EUDService.UpdateEUDToolBars();
				return;
			}
			if (_commandsStatus != null)
			{
				_commandsStatus.InvalidateCommandsState();
			}
		}

		/// <summary>
		/// Edit mode can be entered only when no control is already in it and the primary ARControl
		/// sits in a section and has an activatable designer.
		/// </summary>
		internal bool CanEnterEditMode
		{
			get
			{
				if (HasEditModeControl)
				{
					return false;
				}
				var arControl = _selectionService.PrimarySelection as ARControl;
				if (arControl != null)
				{
					if (arControl.Parent is Section)
					{
						return _host.GetDesigner(arControl) is ISupportsActivation;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// True only when the primary ARControl's activatable designer reports itself active.
		/// </summary>
		internal bool HasEditModeControl
		{
			get
			{
				var arControl = _selectionService.PrimarySelection as ARControl;
				if (arControl != null)
				{
					if (arControl.Parent is Section)
					{
						var isb = _host.GetDesigner(arControl) as ISupportsActivation;
						if (isb != null)
						{
							return isb.IsActive;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Write-only; passed to the primary control's activatable designer and ignored when there
		/// is none.
		/// </summary>
		internal bool SuppressExit
		{
			set
			{
				var arControl = _selectionService.PrimarySelection as ARControl;
				if (arControl != null)
				{
					if (arControl.Parent is Section)
					{
						var isb = _host.GetDesigner(arControl) as ISupportsActivation;
						if (isb != null)
						{
							isb.SuppressExit = value;
						}
					}
				}
			}
		}

		/// <summary>
		/// Asks the active control designer to close, unlike ExitEditModeImmediate, which calls
		/// CloseImmediate.
		/// </summary>
		internal void ExitEditMode()
		{
			var arControl = _selectionService.PrimarySelection as ARControl;
			if (arControl != null)
			{
				if (arControl.Parent is Section)
				{
					var isb = _host.GetDesigner(arControl) as ISupportsActivation;
					if (isb != null)
					{
						isb.CloseDesigner();
					}
				}
			}
		}

		internal void ExitEditModeImmediate()
		{
			var arControl = _selectionService.PrimarySelection as ARControl;
			if (arControl != null)
			{
				if (arControl.Parent is Section)
				{
					var isb = _host.GetDesigner(arControl) as ISupportsActivation;
					if (isb != null)
					{
						isb.CloseImmediate();
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Chooses the top processor: runtime outside design mode or on preview, script editor on
		/// the script tab, tray when the tray has focus, otherwise the stack is cleared; repeated
		/// calls add nothing because the setter keeps a processor of the same type.
		/// </summary>
		private void UpdateCommandProcessor()
		{
			if (!IsDesignMode || PreviewTabActive)
			{
				CommandProcessor = new RuntimeCommandProcessor();
				return;
			}
			if (ScriptTabActive)
			{
				CommandProcessor = new ScriptEditorCommandProcessor(_mainView.ScriptEditor, this);
				return;
			}
			if (MainView.DesignerPage.Tray.ContainsFocus)
			{
				CommandProcessor = new TrayCommandProcessor(_mainView.DesignerPage.Tray, this);
				return;
			}
			((StackCommandProcessor)CommandProcessor).Clear();
		}

		/// <summary>
		/// Switches to the script page, moves the editor caret to the position and focuses it;
		/// ignored before the view exists.
		/// </summary>
		internal void NavigateScript(Point position)
		{
			if (_mainView != null)
			{
				_mainView.ScriptPage.Select();
				_mainView.ScriptEditor.SetPosition(position);
				_mainView.ScriptEditor.Focus();
			}
		}

		/// <summary>
		/// Actual size is offered only when zoom differs from 1 on the designer tab or in the rich
		/// text editor.
		/// </summary>
		internal bool CanZoomActual()
		{
			return (DesignerTabActive || IsRTFEditorActive) && Zoom != 1f;
		}

		/// <summary>
		/// Leaves edit mode, picks the processor for the new state and enables the view only in
		/// Design mode.
		/// </summary>
		internal void OnDebugModeChanged(DebugMode mode)
		{
			ExitEditMode();
			UpdateCommandProcessor();
			MainView.Enabled = mode == DebugMode.Design;
		}

		internal void OnSolutionBuilding() { ExitEditMode(); }

		/// <summary>
		/// True only when the registered package integration service is a
		/// VsPackageIntegrationService reporting design mode.
		/// </summary>
		internal bool IsDesignMode
		{
			get
			{
				var pakIntegration = _host.GetService(typeof(IVsPackageIntegration)) as VsPackageIntegrationService;
				return pakIntegration != null && pakIntegration.IsDesignMode;
			}
		}

		private IVsPackageIntegration IVsPackageIntegration
		{
			get { return _host.GetService(typeof(IVsPackageIntegration)) as VsPackageIntegrationService; }
		}

		/// <summary>
		/// License check helper: the constructor validates through the license provider and
		/// IsLicensed asks that provider about the granted license; disposing releases the license.
		/// </summary>
		[LicenseProvider(typeof(GrapeCity.ActiveReports.Viewer.Win.Internal.EditorPaneLicenseProvider))]
		private sealed class EditorPane : Component
		{
			private License _license;

			public EditorPane()
			{
				_license = LicenseManager.Validate(typeof(EditorPane), this);
			}

			public bool IsLicensed { get { return GrapeCity.ActiveReports.Viewer.Win.Internal.EditorPaneLicenseProvider.IsLicensed(_license); } }

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					if (_license != null)
					{
						_license.Dispose();
					}
					_license = null;
				}
				base.Dispose(disposing);
			}
		}
	}
}
