/*
 * Provides the root designer for a section report. It builds the report's main design view, reuses
 * host services or registers missing ones, fills the toolbox, and sends menu commands through a
 * stack of command processors chosen by the active tab, the tray focus or in-place edit mode.
 * Initialize must run first: it creates the section, calculated-field and parameter wrappers, then
 * hooks load, removal, undo and command-state events. DisposeImpl unhooks those events and removes
 * the services by type. The main view is created lazily on first access to MainView, after a
 * license check that is skipped when an end-user designer service exists. Zoom, tray settings,
 * selection traversal and report clearing also go through this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.AR.TypeConverters;
using CalroRenamics.Globalization;
using System.Data;
using GrapeCity.ActiveReports.Data;
using MivoVia;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using DesignerServices = GrapeCity.ActiveReports.Design.Services.DesignerServices;
using Label = GrapeCity.ActiveReports.SectionReportModel.Label;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using CheckBox = GrapeCity.ActiveReports.SectionReportModel.CheckBox;
using RichTextBox = GrapeCity.ActiveReports.SectionReportModel.RichTextBox;
namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    using CommandStateService = GrapeCity.ActiveReports.Design.Win.Internal.ICommandStateNotifier;
    using LicenseChecker = GrapeCity.ActiveReports.Viewer.Win.Internal.EditorPaneLicenseProvider;
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	[ToolboxItemFilter("GrapeCity.ActiveReports.SectionReportModel.ARControl", ToolboxItemFilterType.Custom)]
	public class ReportDesigner : SectionReportComponentDesigner, IRootDesigner, IToolboxUser
	{
		#region Static core
		/// <summary>
		/// Attached to every toolbox item this designer adds. With Require, an item is usable only
		/// where the designer carries the same filter string, which the class-level Custom filter
		/// supplies; Custom also lets GetToolSupported make the final decision.
		/// </summary>
		static readonly ToolboxItemFilterAttribute[] ToolboxFilter = {new ToolboxItemFilterAttribute("GrapeCity.ActiveReports.SectionReportModel.ARControl", ToolboxItemFilterType.Require)};
		private DesignerNameExtenderProvider _designerNameExtenderProvider;
		private bool _trayLargeIcon;
		/// <summary>
		/// Default tray height, shared by the _trayHeight initializer and the TrayHeight
		/// DefaultValue attribute, so the property counts as unchanged until it differs from this
		/// value.
		/// </summary>
		private const int DefaultTrayHeight = 80;
		private IDesignerHost _host;
		private ISelectionService _selectionService;
		private IMenuCommandService _menuCommandService;
		private IComponentChangeService _componentChangeService;
		/// <summary>
		/// Filled lazily by EUDService. A non-null service switches many branches to end-user mode:
		/// no license check, no inheritance service, no event subscription, and hidden
		/// Localizable/Language properties.
		/// </summary>
		private IARDesignerService _endUserDesignerService;
		private IInheritanceService _inheritanceService;
		private Control _currentContextMenuControl;
		private IPackageService _packageService;
		private ICodeDomPackageService _codeDomPackageService;
		private UndoManager _undoManager;
		private ReportDesignerMainControl _mainView;
		private IDisposable _extender;
		private ParameterCollection _parameters;
		private FieldCollection _calculatedFields;
		private SectionCollection _sections;
		private MenuCommandDispatcher _menuCommandDispatcher;
		/// <summary>
		/// Created on first use by EnsureCommandProcessor with a ReportDesignerCommandProcessor at
		/// its base; context processors for preview, script, tray and edit mode are assigned on top
		/// through the CommandProcessor setter.
		/// </summary>
		private StackCommandProcessor _commandProcessor;
		private CommandStateService _commandsStatus;
		private TypeDescriptionProvider _descriptionProvider;
		/// <summary>
		/// Disabled placeholder undo/redo commands, built once and registered only while the
		/// preview tab is active in a hosted designer; see OnTabIndexChanged.
		/// </summary>
		private MenuCommand[] _dummyUndoRedoCommands;
		/// <summary>
		/// Both keys go to Globals.GetConfigFlag in InitializeToolbox when hosted, with the
		/// caller's enableOleObject value passed as the default.
		/// </summary>
		private const string EnableOleObjectKey = "Designer.Toolbox.EnableOleObject";
		private const string LegacyEnableOleObjectKey = "EnableOleObject";

		/// <summary>
		/// Built once per process on the first lookup, in a thread-safe way, and used only by the
		/// hosted toolbox path through GetBitmapFromType.
		/// </summary>
		static readonly Lazy<Dictionary<Type, Bitmap>> _bitmaps = new Lazy<Dictionary<Type, Bitmap>>(CreateBitmapDictionary, true);

		static ReportDesigner()
		{
			// A static constructor runs once, before the type is first used, so the resource
			// classes are prepared before any instance exists.
			EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Design.Resources.CommonResources), typeof(Resources), typeof(GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common));
		}

		private static Dictionary<Type, Bitmap> CreateBitmapDictionary()
		{
			// Every bitmap below is read from this one assembly, so each resource name must be a
			// manifest resource of the assembly that defines ChartControl.
			var assembly = typeof(ChartControl).Assembly;
			return new Dictionary<Type, Bitmap>
			{
				{ typeof(ChartControl), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_ChartControl.bmp")},
				{ typeof(Barcode), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Barcode.bmp")},
				{ typeof(CheckBox), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CheckBox.bmp")},
				{ typeof(CrossSectionBox), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CrossSectionBox.bmp")},
				{ typeof(CrossSectionLine), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_CrossSectionLine.bmp")},
				{ typeof(InputFieldCheckBox), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_InputFieldCheckBox.bmp")},
				{ typeof(InputFieldText), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_InputFieldText.bmp")},
				{ typeof(Label), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Label.bmp")},
				{ typeof(Line), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Line.bmp")},
				{ typeof(OleObject), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_OleObject.bmp")},
				{ typeof(PageBreak), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_PageBreak.bmp")},
				{ typeof(Picture), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Picture.bmp")},
				{ typeof(ReportInfo), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_ReportInfo.bmp")},
				{ typeof(RichTextBox), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_RichTextBox.bmp")},
				{ typeof(Shape), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_Shape.bmp")},
				{ typeof(SubReport), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_SubReport.bmp")},
				{ typeof(TextBox), LoadBitmap(assembly, "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_TextBox.bmp")},
			};
		}

		private static Bitmap LoadBitmap(Assembly assembly, string resourceName)
		{
			// The stream stays open for the bitmap's lifetime, as GDI+ requires.
			var stream = assembly.GetManifestResourceStream(resourceName);
			// A resource name that is not found gives a null map entry; GetBitmapFromType then
			// returns null and the toolbox item keeps its default bitmap.
			return stream != null ? new Bitmap(stream) : null;
		}
		#endregion

		/// <summary>
		/// Disposes the referenced object only if it implements IDisposable, then nulls the
		/// caller's field through ref, so calling it again on the same field does nothing.
		/// </summary>
		private static void DisposeAndClear<T>(ref T obj) where T : class
		{
			if (obj != null)
			{
				if (obj is IDisposable) ((IDisposable)obj).Dispose();
				obj = null;
			}
		}

		#region Instance core

		public ReportDesigner()
		{
			_commandProcessor = null;
		}

		/// <summary>
		/// On explicit disposal any exception from cleanup is swallowed, so closing the designer
		/// does not throw from here; the finalizer path only forwards to the base.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeImpl();
				}
				catch
				{ }
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Reverses Initialize: unhooks events, detaches the type description provider, releases
		/// host and services, then disposes owned objects. The outer catch makes sure
		/// base.Dispose(true) still runs if a step fails partway.
		/// </summary>
		private void DisposeImpl()
		{
			try
			{
				UnSubscribeDesignerEvents();
				if (_descriptionProvider != null && Component != null)
				{
					TypeDescriptor.RemoveProvider(_descriptionProvider, Component);
				}
				if (_commandsStatus != null)
				{
					_commandsStatus.CommandsStateChanged -= OnCommandsStateChanged;
					_commandsStatus = null;
				}
				DisposeAndClear(ref _extender);
				// Pairs with PackageService.AddHost in Initialize.
				if (_packageService != null) _packageService.RemoveHost(_host);
				if (_menuCommandDispatcher != null) _menuCommandDispatcher.Dispose();
				if (_componentChangeService != null) _componentChangeService.ComponentRemoving -= componentChangeService_ComponentRemoving;
				if (_host != null)
				{
					// Services are removed by type whether or not this designer registered them.
					_host.RemoveService(typeof(IInheritanceService));
					_host.RemoveService(typeof(UndoManager));
					_host.RemoveService(typeof(IVsPackageIntegration));
					_host.RemoveService(typeof(DesignerUIBase));
				}
				if (_undoManager != null)
				{
					_undoManager.Changed -= OnUndoStackChanged;
					_undoManager.Dispose();
					_undoManager = null;
				}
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
			{ }
			// call the base after our core clean up.
			base.Dispose(true);
		}

		[Obsolete("This method has been deprecated. Use InitializeNewComponent instead.  http://go.microsoft.com/fwlink/?linkid=14202")]
		public override void OnSetComponentDefaults()
		{
			base.OnSetComponentDefaults();
			// resetting all property on the component back to its default value
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(Component);
			foreach (PropertyDescriptor pd in properties)
			{
				if (pd.Name != "MasterReport")
				{
					try
					{
						pd.ResetValue(Component);
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// If base filtering swaps the StyleSheet descriptor for one without Content serialization
		/// visibility, the descriptor present before filtering is put back, so the style sheet
		/// stays serialized as content.
		/// </summary>
		protected override void PostFilterProperties(IDictionary properties)
		{
			PropertyDescriptor pd = properties["StyleSheet"] as PropertyDescriptor;
			PropertyDescriptor oldValue = null;
			// oldValue is the same descriptor as pd, kept so it can be restored after the base
			// call may replace the dictionary entry.
			if (pd != null) oldValue = (PropertyDescriptor)properties["StyleSheet"];
			base.PostFilterProperties(properties);
			if (pd != null)
			{
				PropertyDescriptor newValue = properties["StyleSheet"] as PropertyDescriptor;
				if (newValue != null && !newValue.Attributes.Contains(DesignerSerializationVisibilityAttribute.Content))
				{
					properties["StyleSheet"] = oldValue;
				}
			}
		}

		#region Wizard

		/// <summary>
		/// For a section report, shows the report settings dialog modally before the base wizard
		/// starts. It goes through the host IUIService when the site offers one; otherwise the main
		/// view is the owner, which creates the view if it does not exist yet.
		/// </summary>
		internal override GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			if (Component is SectionReport)
			{
				IUIService uiService = null;
				if (Component.Site != null)
				{
					uiService = Component.Site.GetService(typeof(IUIService)) as IUIService;
				}

				var dialog = new ReportSettingsDialog((SectionReport)Component);
				if (uiService == null)
					dialog.ShowDialog(MainView);
				else
					uiService.ShowDialog(dialog);
			}
			return base.CreateWizardCore();
		}

		#endregion

		#endregion

		#region IRootDesigner Members

		/// <summary>
		/// Only ViewTechnology.Default is accepted; any other value throws. The first call creates
		/// the main control through MainView.
		/// </summary>
		public object GetView(ViewTechnology technology)
		{
			if (technology != ViewTechnology.Default)
			{
				throw new ArgumentException("technology");
			}
			return MainView;
		}

		public ViewTechnology[] SupportedTechnologies
		{
			get
			{
				return new[] { ViewTechnology.Default };
			}
		}

		#endregion

		/// <summary>
		/// Control types offered in this designer's toolbox category and accepted by
		/// GetToolSupported. Matching is by full type name only.
		/// </summary>
		private readonly Type[] _designerToolboxItemsTypes =
		{
			typeof(Label),
			typeof(TextBox),
			typeof(CheckBox),
			typeof(InputFieldText),
			typeof(InputFieldCheckBox),
			typeof(RichTextBox),
			typeof(GrapeCity.ActiveReports.SectionReportModel.Shape),
			typeof(Picture),
			typeof(Line),
			typeof(PageBreak),
			typeof(Barcode),
			typeof(SubReport),
			typeof(GrapeCity.ActiveReports.SectionReportModel.OleObject),
			typeof(ChartControl),
			typeof(ReportInfo),
			typeof(CrossSectionLine),
			typeof(CrossSectionBox),
		};

		public override void Initialize(IComponent component)
		{
			if (component == null)
			{
				throw new ArgumentNullException("component");
			}

			if (!(component is SectionReport))
			{
				// Anything other than a section report is rejected before base.Initialize runs, so
				// no wrapper or service is created for it.
				throw new ApplicationException(CommonResources.CouldNotCastToCorrectType);
			}

			// create internal model
			_sections = new SectionCollection((SectionReport)component);
			_calculatedFields = new FieldCollection((SectionReport)component);
			_parameters = new ParameterCollection((SectionReport)component);

			// base component initialization
			base.Initialize(component);
			// May be null here; a DesignerViewSettings is created and registered below when a host
			// exists.
			DesignerSettings settings = (DesignerSettings)GetService(typeof(DesignerSettings));

			_componentChangeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			_host = GetService(typeof(IDesignerHost)) as IDesignerHost;

			if (_host != null)
			{
				// One-shot handler: host_LoadComplete unsubscribes itself at its end.
				_host.LoadComplete += host_LoadComplete;

				IServiceContainer host = _host.GetService(typeof(IServiceContainer)) as IServiceContainer;
				// An action UI service already registered in the host container is reused; one is
				// added only when missing.
				var actionService = host?.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
				if (host != null && actionService == null)
				{
					host.AddService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService), actionService = new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService());
				}
				var smartDialogService = host?.GetService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.DesignerActionPanelProvider)) as GrapeCity.ActiveReports.Design.Win.Internal.DesignerActionPanelProvider;
				if (host != null && smartDialogService == null)
				{
					host.AddService(typeof(GrapeCity.ActiveReports.Design.Win.Internal.DesignerActionPanelProvider), smartDialogService = new GrapeCity.ActiveReports.Design.Win.Internal.DesignerActionPanelProvider(host));
					// This handler is hooked only when this call created the panel provider. It
					// forwards both designer-action and wizard state changes to the panel host,
					// and actionService is non-null here because it was found or created just
					// above.
					GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIStateChangeEventHandler handler = (sender, args) => { smartDialogService.DesignerActionPanelHost.OnDesignerActionUiStateChange(sender, args); };
					actionService.DesignerActionUIStateChange += handler;
					actionService.WizardActionUIStateChange += handler;
				}
				if (host != null)
				{
					DesignerServices.EnsureConfigServices(host);
					DesignerServices.EnsureDataServices(host);
				}
				if (GetService(typeof(ReportPartInserterBase)) == null)
				{
					_host.AddService(typeof(ReportPartInserterBase), new SectionReportPartInserter(_host));
				}
				if (GetService(typeof(DesignerUIBase)) == null)
				{
					_host.AddService(typeof(DesignerUIBase), new DesignerDialogService(this));
				}
				if (settings == null)
				{
					settings = new DesignerViewSettings();
					_host.AddService(typeof(DesignerSettings), settings);
				}
				// The inheritance service is used only outside end-user mode; an existing one is
				// reused, otherwise a new one is registered, and DisposeImpl later removes the
				// service type.
				if (EUDService == null)
				{
					_inheritanceService = GetService(typeof(IInheritanceService)) as IInheritanceService;
					if (_inheritanceService == null)
					{
						_inheritanceService = new InheritanceService();
						_host.AddService(typeof(IInheritanceService), _inheritanceService);
					}
				}
			}

			// CodeDomPackageService returns the package service first, so any package service or
			// separately registered code-DOM package service makes the designer count as hosted.
			VSHosted = CodeDomPackageService != null;
			if (!VSHosted && EUDService != null)
			{
				// In the standalone end-user designer, a description provider built from the
				// settings is attached to this report instance only; DisposeImpl removes it.
				_descriptionProvider = new SectionReportDescriptionProvider(settings);
				TypeDescriptor.AddProvider(_descriptionProvider, component);
			}

			if (_inheritanceService != null && _host != null)
			{
				_inheritanceService.AddInheritedComponents(component, _host.Container);
			}

			if (PackageService != null && _host != null)
				PackageService.AddHost(_host);

			// Unlike the lookup above, this one casts directly and subscribes at once, so the host
			// is expected to provide a change service. ComponentRemoving keeps selection and
			// DataSource consistent when components are deleted.
			_componentChangeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			_componentChangeService.ComponentRemoving +=
				componentChangeService_ComponentRemoving;
			_menuCommandService = GetService(typeof(IMenuCommandService)) as IMenuCommandService;
			_selectionService = (ISelectionService)GetService(typeof(ISelectionService));

			// The dispatcher holds the menu command registrations; the second argument is true
			// outside hosting.
			_menuCommandDispatcher = new MenuCommandDispatcher(_menuCommandService, !VSHosted);

			if (_host != null && GetService(typeof(IVsPackageIntegration)) == null)
				_host.AddService(typeof(IVsPackageIntegration),
					new VsPackageIntegrationService(this));
			// Fills the toolbox only when neither an end-user service nor a package service is
			// present, and always leaves out the OLE object tool in this case.
			if (EUDService == null && PackageService == null)
			{
				InitializeToolbox(false);
			}

			// The localization extender is attached only outside hosting. A TypeLoadException
			// raised while its types load is ignored, and the designer runs without the extender.
			if (_extender == null && !VSHosted)
			{
				try
				{
					SetLocalizationExtender();
				}
				catch (TypeLoadException)
				{
				}
			}

			if (VSHosted)
			{
				if (GetService(typeof(IExtenderProviderService)) is IExtenderListService extenderListService)
				{
					// Adds a name extender provider only when neither kind is already registered;
					// an instance that this designer registered earlier is removed before the new
					// one is added.
					if (!Array.Exists(extenderListService.GetExtenderProviders(),
						provider =>
							provider is DesignerNameExtenderProvider ||
							provider is GrapeCity.ActiveReports.Design.DesignerHost.NameExtenderProvider))
					{
						if (GetService(typeof(IExtenderProviderService)) is IExtenderProviderService extenderProviderService)
						{
							if (_designerNameExtenderProvider != null)
							{
								extenderProviderService.RemoveExtenderProvider(_designerNameExtenderProvider);
							}

							_designerNameExtenderProvider = new DesignerNameExtenderProvider(_host);
							extenderProviderService.AddExtenderProvider(_designerNameExtenderProvider);
						}
					}
				}

				// Report change events repaint the view only in hosted, non end-user mode, because
				// SubscribeDesignerEvents itself checks EUDService.
				SubscribeDesignerEvents();
			}

			//  attempt to add the Serializer just in case
			if (_host != null)
			{
				// A serialization service is added only when the host lacks one; an existing
				// service is left as it is.
				if (_host.GetService(typeof(ComponentSerializationService)) == null)
				{
					CodeDodalteVikSerializationService serializationService = new CodeDodalteVikSerializationService(_host);
					_host.AddService(typeof(ComponentSerializationService), serializationService);
				}
				// When hosted with an end-user service, any existing undo engine is replaced by a
				// DesignerUndoEngine registered with the host. Otherwise the engine is created
				// only to back the undo manager and is not registered. In both cases, changes to
				// the undo stack mark the report dirty.
				if (VSHosted && EUDService != null)
				{
					if (_host.GetService(typeof(UndoEngine)) != null)
					{
						_host.RemoveService(typeof(UndoEngine));
					}

					DesignerUndoEngine undoEngine = new DesignerUndoEngine(_host);
					_host.AddService(typeof(UndoEngine), undoEngine);
					_undoManager = new UndoManager(undoEngine);
					_undoManager.Changed += OnUndoStackChanged;
				}
				else
				{
					_undoManager = new UndoManager(new DesignerUndoEngine(_host));
					_undoManager.Changed += OnUndoStackChanged;
				}
			}

			// A rich text editing session left active is closed before command wiring begins.
			if (IsRTFEditorActive)
			{
				DeactivateRichTextEditor();
			}

			if (_menuCommandService != null)
			{
				InitializeMenuCommandService();
			}

			if (PackageService == null && _menuCommandService != null)
			{
				// Runs the view-explorer command when no package service is present.
				_menuCommandService.GlobalInvoke(ARMenuCommands.ViewMenuExplorer);
			}

			if (_selectionService != null)
			{
				// Starts with the report itself as the only and primary selection.
				_selectionService.SetSelectedComponents(new[] { component },
					SelectionTypes.Replace);
			}

			if (_host != null)
			{
				// Reuses a shared command-state notifier or registers a new one. Each
				// CommandsStateChanged event re-queries every menu command's state through
				// UpdateCommandsState.
				_commandsStatus = (CommandStateService)_host.GetService(typeof(CommandStateService));
				if (_commandsStatus == null)
				{
					_commandsStatus = new CommandsStatusService(_host);
					_host.AddService(typeof(CommandStateService), _commandsStatus);
				}
				_commandsStatus.CommandsStateChanged += OnCommandsStateChanged;
			}
		}

		private static void DeactivateRichTextEditor()
		{
			ReportRichEditDesigner.RichTextDesignTime.Deactivate();
		}

		/// <summary>
		/// Keeping this call from being inlined makes the extender's types load when this method is
		/// compiled, so a TypeLoadException surfaces at the call site, where Initialize catches it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetLocalizationExtender()
		{
			_extender = new CodeDomLocalizationProvider(Component.Site, CodeDomLocalizationModel.PropertyAssignment);
		}

		#region Event model

		/// <summary>
		/// Subscribes only outside end-user mode; UnSubscribeDesignerEvents uses the same
		/// condition, so the += and -= calls stay paired.
		/// </summary>
		private void SubscribeDesignerEvents()
		{
			if (EUDService == null)
			{
				if (Component is SectionReport)
					((SectionReport)Component).Changed += OnReportChanged;
			}
		}

		private void UnSubscribeDesignerEvents()
		{
			if (EUDService == null)
			{
				if (Component is SectionReport)
					((SectionReport)Component).Changed -= OnReportChanged;
			}
		}

		private void OnReportChanged(object sender, EventArgs e)
		{
			if (_mainView != null)
			{
				// Invalidating with true also repaints every child control of the view.
				_mainView.Invalidate(true);
			}
		}

		#endregion

		/// <summary>
		/// Skipped in end-user mode. Otherwise a short-lived licensed component is created and
		/// disposed; an invalid license throws LicenseException, which propagates out of the
		/// MainView getter.
		/// </summary>
		private void CheckIfDesignerLicenseValid()
		{
			if (EUDService != null)
			{
				return;
			}
			EditorPane pane = new EditorPane();
			using (pane)
			{
				if (!pane.IsLicensed)
				{
					throw new LicenseException(GetType());
				}
			}
		}

		private void UpdateCommandsState()
		{
			// Each command's state is asked of the command processor stack as it is at this
			// moment, so the result depends on the active tab, tray focus or edit mode.
			_menuCommandDispatcher.UpdateCommandState(c => CommandProcessor.GetCommandState(c));
		}

		private void OnCommandsStateChanged(object sender, EventArgs eventArgs)
		{
			UpdateCommandsState();
		}

		private void InitializeMenuCommandService()
		{
			if (_menuCommandService == null)
				return;

			// Each invoked menu command goes to the processor stack; when a processor reports it
			// handled the command, all command states are invalidated so menus refresh.
			_menuCommandDispatcher.InitializeMenuCommandService(menuCommand =>
			{
				if (CommandProcessor.ProcessMenuCommand(menuCommand))
				{
					_commandsStatus.InvalidateCommandsState();
				}
			});
		}

		/// <summary>
		/// Flattens the controls of all sections in section order; a null report gives an empty
		/// sequence instead of throwing.
		/// </summary>
		private static IEnumerable<ARControl> GetAllControls(SectionReport report)
		{
			if (report != null)
			{
				return report.Sections.Cast<Section>().SelectMany(s => s.Controls.Cast<ARControl>());
			}
			return Enumerable.Empty<ARControl>();
		}

		/// <summary>
		/// Called after a load produced a different report. A component is destroyed when it is
		/// missing from the matching collection of the current report; for example, a Parameter
		/// left in the container but absent from report.Parameters is destroyed. Detail sections
		/// and components of other kinds are always kept.
		/// </summary>
		private void VerifyComponent(IComponent component)
		{
			if (component is Section && ((Section)component).Type == GrapeCity.ActiveReports.Document.Section.SectionType.Detail)
				return;

			IEnumerable collection = null;
			if (Component is SectionReport)
			{
				SectionReport report = (SectionReport)Component;
				if (component is Section)
					collection = report.Sections;
				else if (component is Parameter)
					collection = report.Parameters;
				else if (component is GrapeCity.ActiveReports.Data.Field)
					collection = report.CalculatedFields;
				else if (component is ARControl)
					collection = GetAllControls(report);
			}
			if (collection != null)
			{
				if (!collection.Cast<object>().Any(o => o == component))
				{
					_host.DestroyComponent(component);
				}
			}
		}

		#region IToolboxUser Members

		/// <summary>
		/// Called when a tool is picked without dragging it. It inserts the tool into the active
		/// section surface, or into the first section when none is active, then tells the toolbox
		/// service the selected item was used. It does nothing outside the designer tab.
		/// </summary>
		public void ToolPicked(ToolboxItem tool)
		{
			if (!DesignerTabActive) return;
			var surface = this.GetActiveSectionSurface();
			if (surface == null)
			{
				surface = DesignerSurfaceView.GetSectionSurface(Sections[0] as Section);
			}
			surface.InvokeToolboxItem(tool, Point.Empty, Point.Empty);
			var toolboxService = GetService(typeof(IToolboxService)) as IToolboxService;
			if (toolboxService != null) toolboxService.SelectedToolboxItemUsed();
		}

		public bool GetToolSupported(ToolboxItem tool)
		{
			// True only on the designer tab and for a tool whose type name equals one of the
			// designer's control types.
			return DesignerTabActive && _designerToolboxItemsTypes.Any(t => tool.TypeName == t.FullName);
		}

		#endregion

		/// <summary>
		/// Brings this designer's toolbox category in line with _designerToolboxItemsTypes: it
		/// replaces items bound to another assembly, adds missing types, hides other groups in the
		/// designer's own toolbox control and selects the category.
		/// </summary>
		public void InitializeToolbox(bool enableOleObject)
		{
			IToolboxService toolbox = GetService(typeof(IToolboxService)) as IToolboxService;
			if (toolbox == null)
				return;

			// The hosted category name is formatted with the major version, so different major
			// versions get separate tabs.
			string category = VSHosted
				? string.Format(CommonResources.ActiveReportsTabName, ProductInfo.MajorVersion)
				: CommonResources.ActiveReportsTabNameEud;
			var actualTypes = new List<Type>();

			ToolboxItemCollection toolboxItems = toolbox.GetToolboxItems(category);
			if (toolboxItems != null && toolboxItems.Count > 0)
			{
				var items = new ToolboxItem[toolboxItems.Count];
				toolboxItems.CopyTo(items, 0);
				var removedToolboxItems = new List<ToolboxItem>();
				foreach (var t in _designerToolboxItemsTypes)
				{
					// An item with the right type name but a different assembly full name is
					// removed and re-added for the designer's own type. For example, a TextBox
					// item from another assembly version gets replaced.
					var wrongItem = items.Where(item => item.TypeName.CompareTo(t.FullName) == 0).
						FirstOrDefault(item2 => item2.AssemblyName.FullName.CompareTo(t.Assembly.FullName) != 0);
					if (wrongItem != null)
					{
						removedToolboxItems.Add(wrongItem);
						actualTypes.Add(t);
					}
					// A type whose wrong item was queued above still has an item by that name in
					// items, so it is not added to actualTypes a second time here.
					var exists = items.FirstOrDefault(item => item.TypeName == t.FullName);
					if (exists == null)
					{
						actualTypes.Add(t);
					}
				}
				foreach (var item in removedToolboxItems)
				{
					toolbox.RemoveToolboxItem(item, category);
				}
			}
			else
			{
				// An empty or missing category gets every designer type.
				actualTypes.AddRange(_designerToolboxItemsTypes);
			}

			if (VSHosted)
			{
				// When hosted, the configuration flag decides, and the argument only serves as its
				// default.
				enableOleObject = Globals.GetConfigFlag(EnableOleObjectKey, LegacyEnableOleObjectKey, enableOleObject);
			}

			if (!enableOleObject)
			{
				actualTypes.Remove(typeof(OleObject));
			}

			foreach (Type type in actualTypes)
			{
				var item = new ToolboxItem(type) { Filter = ToolboxFilter };

				string displayName = GetDisplayName(type);
				if (displayName != null)
				{
					item.DisplayName = displayName;
				}

				// Hosted items take bitmaps from the embedded map; otherwise ToolboxItemInfo
				// supplies them. A null bitmap keeps the item's default.
				var bitmap = VSHosted ? GetBitmapFromType(type) : ToolboxItemInfo.GetBitmapFromType(type, false);
				if (bitmap != null)
				{
					item.Bitmap = bitmap;
				}

				toolbox.AddToolboxItem(item, category);
			}
			// In the designer's own toolbox control, the selection is cleared and only the group
			// matching this category stays visible.
			var tb = toolbox as BaseToolbox;
			if (tb != null)
			{
				tb.Selected = null;
				foreach (var group in tb.Groups)
				{
					group.Visible = group.Text == category;
				}
			}
			toolbox.SelectedCategory = category;
			toolbox.Refresh();
		}

		/// <summary>
		/// Reads a DisplayNameAttribute declared on the type itself, since inherited attributes are
		/// not searched; null keeps the toolbox item's default name.
		/// </summary>
		private static string GetDisplayName(Type t)
		{
			return t.GetCustomAttributes(false).OfType<DisplayNameAttribute>().FirstOrDefault()?.DisplayName;
		}

		private Bitmap GetBitmapFromType(Type type)
		{
			if (!_bitmaps.Value.TryGetValue(type, out var img))
				return null;

			return img;
		}

		#region Implementation

		/// <summary>
		/// A null lookup result is not cached, so the service lookup repeats on every access until
		/// a service is found.
		/// </summary>
		internal IARDesignerService EUDService
		{
			get
			{
				return _endUserDesignerService ?? (_endUserDesignerService =
					GetService(typeof(IARDesignerService)) as IARDesignerService);
			}
		}

		internal bool IsReportViewerInitialized
		{
			get { return _mainView != null && _mainView.IsReportViewerInitialized; }
		}

		internal GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer
		{
			get { return MainView.ReportViewer; }
		}

		/// <summary>
		/// Created on first access after the license check. Tab changes and tray focus changes
		/// re-select the command processor through UpdateCommandProcessor; DisposeImpl removes
		/// these handlers.
		/// </summary>
		internal ReportDesignerMainControl MainView
		{
			get
			{
				if (_mainView == null)
				{
					CheckIfDesignerLicenseValid();
					_mainView = new ReportDesignerMainControl(this);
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

		internal ReportDesignerMainControl InternalMainView__ForTests
		{
			get { return _mainView; }
		}

		/// <summary>
		/// Cached the same way as EUDService: a null result is looked up again on the next access.
		/// </summary>
		internal IPackageService PackageService
		{
			get
			{
				return _packageService ?? (_packageService =
					GetService(typeof(IPackageService)) as IPackageService);
			}
		}

		/// <summary>
		/// The package service takes priority; otherwise a separately registered code-DOM package
		/// service is looked up and cached.
		/// </summary>
		internal ICodeDomPackageService CodeDomPackageService
		{
			get
			{
				ICodeDomPackageService result = PackageService;
				return result ?? (_codeDomPackageService ?? (_codeDomPackageService =
					GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService));
			}
		}

		private IPreviewService _previewService;
		internal IPreviewService PreviewService
		{
			get
			{
				return _previewService ?? (_previewService =
					GetService(typeof(IPreviewService)) as IPreviewService);
			}
		}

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
			get { return this._selectionService; }
		}

		internal SectionReport Report
		{
			get { return Component as SectionReport; }
		}

		internal event EventHandler ReportClearing;
		internal event EventHandler ReportCleared;

		/// <summary>
		/// Empties the report between the ReportClearing and ReportCleared events. Non-inherited
		/// sections with their controls, all parameters and calculated fields are destroyed, and
		/// page settings are reset. Each change is wrapped in changing/changed notifications so the
		/// undo engine and serializers see it.
		/// </summary>
		internal void ClearReport()
		{
			if (ReportClearing != null)
				ReportClearing(this, EventArgs.Empty);
			PropertyDescriptor paramProp = TypeDescriptor.GetProperties(Component)["Parameters"];
			PropertyDescriptor fieldProp = TypeDescriptor.GetProperties(Component)["CalculatedFields"];
			PropertyDescriptor pageSettingsProp = TypeDescriptor.GetProperties(Component)["PageSettings"];
			// The sections are copied first because Sections.Remove(i) shrinks the collection
			// inside the loop; walking from the end keeps the indices not yet visited valid.
			var array = new Section[Sections.Count];
			this.Sections.CopyTo(array, 0);
			for (int i = Sections.Count - 1; i > -1; i--)
			{
				Section s = array[i];
				// Sections inherited from a base report are kept together with their controls;
				// without an inheritance service every section is removed.
				if ((_inheritanceService == null) || (this._inheritanceService.GetInheritanceAttribute(s).InheritanceLevel == InheritanceLevel.NotInherited))
				{
					PropertyDescriptor controls = TypeDescriptor.GetProperties(s)["Controls"];
					ComponentChangeService.OnComponentChanging(s, controls);
					// Controls are destroyed from last to first so each index stays valid while
					// the host removes components.
					for (int j = s.Controls.Count - 1; j > -1; j--)
					{
						ARControl c = s.Controls[j];
						_host.DestroyComponent(c);
					}
					s.Controls.Clear();
					ComponentChangeService.OnComponentChanged(s, controls, null, null);
					Sections.Remove(i);
					_host.DestroyComponent(s);
				}
			}
			if (Component is SectionReport)
			{
				var report = (SectionReport)Component;
				ComponentChangeService.OnComponentChanging(Component, paramProp);
				for (int i = report.Parameters.Count - 1; i > -1; i--)
				{
					var parameter = report.Parameters[i];
					_host.DestroyComponent(parameter);
				}
				report.Parameters.Clear();
				ComponentChangeService.OnComponentChanged(Component, paramProp, null, null);

				ComponentChangeService.OnComponentChanging(Component, fieldProp);
				for (int i = report.CalculatedFields.Count - 1; i > -1; i--)
				{
					var field = report.CalculatedFields[i];
					_host.DestroyComponent(field);
				}
				report.CalculatedFields.Clear();
				ComponentChangeService.OnComponentChanged(Component, fieldProp, null, null);

				ComponentChangeService.OnComponentChanging(Component, pageSettingsProp);
				// A fresh PageSettings puts every page setting back to its default.
				report.PageSettings = new PageSettings();
				ComponentChangeService.OnComponentChanged(Component, pageSettingsProp, null, null);
			}
			if (ReportCleared != null)
				ReportCleared(this, EventArgs.Empty);
		}

		internal void RefreshDesigner()
		{
			if (_mainView != null)
			{
				_mainView.Refresh();
			}
		}

		internal Control CurrentContextMenuControl
		{
			get
			{
				return _currentContextMenuControl;
			}
			set
			{
				_currentContextMenuControl = value;
			}
		}

		internal bool VSHosted { get; private set; }

		internal bool LockControls
		{
			get
			{
				// False when the component, its settings service or the lock flag is missing or
				// unset.
				var svc = (DesignerSettings)Component?.Site.GetService(typeof(DesignerSettings));
				return (svc != null) && svc.LockControls;
			}
			set
			{
				((DesignerSettings)Component.Site.GetService(typeof(DesignerSettings))).LockControls = value;
			}
		}

		internal DesignSurfaceView DesignerSurfaceView
		{
			get
			{
				return MainView.DesignerPage.ReportDesignerView.Controls[0] as DesignSurfaceView;
			}
		}

		internal event EventHandler<EventArgs> ZoomChanged;

		internal MouseMode MouseMode { get; set; }

		/// <summary>
		/// Zoom factor where 1.0 means actual size; CanZoomIn and CanZoomOut keep user steps
		/// between 0.5 and 4.0.
		/// </summary>
		private float _zoomVal = 1.0f;
		internal float Zoom
		{
			get
			{
				return _zoomVal;
			}
			set
			{
				// An equal value returns early, so the view, command UI and ZoomChanged listeners
				// are only touched on a real change.
				if (_zoomVal == value)
				{
					return;
				}

				ZoomConverter.Validate(value, "Zoom");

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
					ZoomChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// False when the component is not a section report or already has a ReportHeader section.
		/// </summary>
		internal bool CanInsertReportHF()
		{
			if (!(Component is SectionReport))
			{
				return false;
			}
			var report = (SectionReport)Component;
			for (int i = 0; i < report.Sections.Count; i++)
			{
				if (report.Sections[i].Type == GrapeCity.ActiveReports.Document.Section.SectionType.ReportHeader)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Same check as CanInsertReportHF, using the PageHeader section type.
		/// </summary>
		internal bool CanInsertPageHF()
		{
			if (!(Component is SectionReport))
			{
				return false;
			}
			var report = (SectionReport)Component;
			for (int i = 0; i < report.Sections.Count; i++)
			{
				if (report.Sections[i].Type == GrapeCity.ActiveReports.Document.Section.SectionType.PageHeader)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// When the tray is the context-menu control or has focus, the tray's selected items are
		/// counted. Otherwise only selected ARControls are counted, so selecting the report plus
		/// two text boxes gives 2.
		/// </summary>
		internal int GetSelectedControlCount()
		{
			if ((_mainView != null) && (_mainView.DesignerPage != null) && (_mainView.DesignerPage.Tray != null))
			{
				if ((_currentContextMenuControl == _mainView.DesignerPage.Tray) || _mainView.DesignerPage.Tray.ContainsFocus)
				{
					return this._mainView.DesignerPage.Tray.GetSelectedItemsCount();
				}
			}
			ICollection selectedComponents = this._selectionService.GetSelectedComponents();
			int num = 0;
			if (selectedComponents != null)
			{
				foreach (IComponent component in selectedComponents)
				{
					if (!(component is SectionReport) && (!(component is Section) && (component is ARControl)))
					{
						num++;
					}
				}
			}
			return num;
		}

		internal bool CanZoomIn()
		{
			// Allowed only on the designer tab or in the rich text editor, and only while zoom is
			// below 4.0; CanZoomOut uses 0.5 as its lower bound.
			return (DesignerTabActive || IsRTFEditorActive) && this._zoomVal < 4.0f;
		}

		internal bool CanZoomOut()
		{
			return (DesignerTabActive || IsRTFEditorActive) && this._zoomVal > 0.5f;
		}

		internal bool CanOpenOutputFormatDialog()
		{
			return _selectionService.GetSelectedComponents().Cast<object>().Any(o => o is TextBox);
		}

		/// <summary>
		/// Z-order editing needs a primary ARControl inside a section that holds at least one other
		/// control; for example, a lone label in its section gives false.
		/// </summary>
		internal bool CanEditZOrder()
		{
			int count = _selectionService.GetSelectedComponents().Count;
			if (count == 0)
			{
				return false;
			}
			if (count == 1)
			{
				// A single selected report or section cannot be reordered; with several selected,
				// the ARControl check below still applies to the primary selection.
				if (_selectionService.PrimarySelection is SectionReport || _selectionService.PrimarySelection is Section)
					return false;
			}

			ARControl component = this._selectionService.PrimarySelection as ARControl;
			if (component == null)
			{
				return false;
			}
			Section owner = null;
			if (Component is SectionReport)
			{
				foreach (Section section in ((SectionReport)Component).Sections)
				{
					if (section.Controls.Contains(component))
					{
						owner = section;
						break;
					}
				}
			}
			if (owner == null)
			{
				return false;
			}
			return owner.Controls.Count > 1;
		}

		internal bool CanEditOleObject()
		{
			if (_selectionService.GetSelectedComponents().Count == 1)
			{
				var obj = _selectionService.PrimarySelection as OleObject;
				if (obj != null)
				{
					if (obj.CanEdit) return true;
				}
			}
			return false;
		}

		internal bool CanEditScript()
		{
			return (_mainView != null) && ScriptTabActive;
		}

		/// <summary>
		/// One selected item is returned as is, even if it is the report or a section. Several
		/// return only the ARControls among them. An empty selection returns null.
		/// </summary>
		internal object[] GetSelection()
		{
			ICollection selectedComponents = this._selectionService.GetSelectedComponents();
			int count = selectedComponents.Count;
			if (count != 0)
			{
				if (count != 1)
				{
					return selectedComponents.OfType<ARControl>().ToArray<ARControl>();
				}
				return new[] { this._selectionService.PrimarySelection };
			}
			return null;
		}

		internal bool IsRTFEditorActive
		{
			get
			{
				return ReportRichEditDesigner.RichTextDesignTime.IsActive;
			}
		}

		/// <summary>
		/// The base processor gets the surface's nudge interceptor, and reading DesignerSurfaceView
		/// creates the main view if it does not exist yet.
		/// </summary>
		private void EnsureCommandProcessor()
		{
			if (_commandProcessor != null)
				return;

			var topCommandProcessor = new ReportDesignerCommandProcessor(this);
			topCommandProcessor.SetNudgeHelperBehavior(DesignerSurfaceView.NudgeSelectionInterceptor);
			_commandProcessor = new StackCommandProcessor(topCommandProcessor);
		}

		[Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ICommandProcessor CommandProcessor
		{
			get
			{
				EnsureCommandProcessor();
				return _commandProcessor;
			}
			// A null value is ignored. If a processor of the same runtime type is already in the
			// stack, nothing changes; otherwise the stack is cleared and the value added.
			set
			{
				if (value == null)
					return;

				EnsureCommandProcessor();
				if (!_commandProcessor.Contains(value.GetType()))
				{
					_commandProcessor.Clear();
					_commandProcessor.Add(value);
				}
			}
		}

		[Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IScriptEditor ScriptEditor
		{
			get
			{
				return MainView.ScriptEditor;
			}
		}

		#region Editor support

		/// <summary>
		/// Index of the first Detail section, or -1 when there is none or the component is not a
		/// section report.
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
				for (int i = sections.Count, j = 0; j < i; j++)
				{
					if (sections[j].Type == GrapeCity.ActiveReports.Document.Section.SectionType.Detail)
					{
						return j;
					}
				}
				return -1;
			}
		}

		#endregion

		/// <summary>
		/// Edits the output format of all selected text boxes at once, starting from the first
		/// one's format. It returns without doing anything when no text box is selected or no
		/// IUIService exists, and each changed box is reported to the change service.
		/// </summary>
		internal void OpenOutputFormatDialog()
		{
			var textBoxes = _selectionService.GetSelectedComponents().OfType<TextBox>().ToList();
			if (textBoxes.Count == 0)
			{
				return;
			}
			IUIService uiService = GetService(typeof(IUIService)) as IUIService;
			if (uiService == null)
			{
				return;
			}
			var formatDialog = new OutputFormatDialog
			{
				FormatString = textBoxes[0].OutputFormat
			};
			if (uiService.ShowDialog(formatDialog) == DialogResult.OK)
			{
				foreach (TextBox textBox in textBoxes)
				{
					textBox.OutputFormat = formatDialog.FormatString;
					if (_componentChangeService != null)
					{
						_componentChangeService.OnComponentChanged(textBox, null, null, null);
					}
				}
			}
		}

		internal void OpenChartCustomize(object param)
		{
			ReportChartDesigner designer = GetReportChartDesigner(param);
			if (designer != null)
			{
				designer.OpenCustomize();
			}
		}

		internal void OpenChartWizard(object param)
		{
			ReportChartDesigner designer = GetReportChartDesigner(param);
			if (designer != null)
			{
				designer.OpenWizard();
			}
		}

		/// <summary>
		/// Accepts a chart control or the name of one in the host container. A null argument, a
		/// blank name, or a name that does not resolve to a chart control throws.
		/// </summary>
		ReportChartDesigner GetReportChartDesigner(object param)
		{
			if (param == null)
				throw new ArgumentNullException("param");
			ChartControl ctrl = null;
			if (param is string)
			{
				string ctrlName = param as string;
				if (String.IsNullOrEmpty(ctrlName) || String.IsNullOrWhiteSpace(ctrlName))
				{
					throw new Exception("ChartConrol name does not exists.");
				}
				ctrl = _host.Container.Components[ctrlName] as ChartControl;
			}
			else if (param is ChartControl)
			{
				ctrl = param as ChartControl;
			}
			if (ctrl == null)
				throw new Exception("ChartControl does not exists.");
			return (ReportChartDesigner)_host.GetDesigner(ctrl);
		}

		public UndoManager UndoManager
		{
			get
			{
				return _undoManager;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal string[] GetClassNames()
		{
			if (!(Component is SectionReport))
			{
				return new string[0];
			}
			// Returns the class name of each style sheet rule in rule order; any other component
			// type gives an empty array.
			return ((SectionReport)Component).StyleSheet.Cast<StyleSheetRule>().Select(s => s.ClassName).ToArray();
		}

		private void OnUndoStackChanged(object sender, EventArgs e)
		{
			// Any undo stack change marks the report as modified.
			if (Component is SectionReport)
				((SectionReport)Component).IsDirty = true;
		}

		internal bool PreviewTabActive
		{
			get { return _mainView != null && _mainView.SelectedDesignerTab == DesignerTab.Preview; }
		}

		internal bool ScriptTabActive
		{
			get { return _mainView != null && _mainView.SelectedDesignerTab == DesignerTab.Script; }
		}

		internal bool DesignerTabActive
		{
			get { return _mainView != null && _mainView.SelectedDesignerTab == DesignerTab.Designer; }
		}

		/// <summary>
		/// Runs once after loading, then unsubscribes. If the view shows another report, the view
		/// is pointed at the loaded one and the container is rechecked. A report without a Detail
		/// section loses layout load/save and preview, and web projects lose preview. Undo history
		/// is cleared so the load itself cannot be undone.
		/// </summary>
		private void host_LoadComplete(object sender, EventArgs e)
		{
			if (MainView.Report != Component)
			{
				// we got wrong report
				_mainView.Report = Component as SectionReport;
				// The loop runs backwards because VerifyComponent may destroy components, which
				// removes them from this collection.
				for (int i = _host.Container.Components.Count - 1; i >= 0; i--)
				{
					IComponent component = _host.Container.Components[i];
					if (component is Control ||
						component is ARControl || component is Section || component is SectionReport ||
						component is GrapeCity.ActiveReports.Data.Field || component is Parameter || component is IDbCommand)
					{
						VerifyComponent(component);
					}
					else
					{
						// Components that are not report parts, such as data components, are shown
						// in the component tray.
						_mainView.DesignerPage.ComponentAdd(component);
					}
				}
			}
			if (Component is SectionReport)
			{
				if (!((SectionReport)Component).Sections.Cast<Section>().Any(s => s.Type == GrapeCity.ActiveReports.Document.Section.SectionType.Detail))
				{
					_menuCommandDispatcher.UpdateCommandState(ARMenuCommands.ReportLoadLayout,
						s => new CommandState(false, false));
					_menuCommandDispatcher.UpdateCommandState(ARMenuCommands.ReportSaveLayout,
						s => new CommandState(false, false));
					_mainView.DisablePreview = true;
				}
				if (CodeDomPackageService != null && !MainView.DisablePreview && CodeDomPackageService.IsWebProject(_host))
				{
					MainView.DisablePreview = true;
				}
			}
			if (UndoManager != null)
			{
				UndoManager.Clear();
			}
			_host.LoadComplete -= host_LoadComplete;
		}

		internal void UpdateZoom(float delta)
		{
			// The current zoom plus delta goes through ZoomConverter.Fit before the setter
			// validates it; for example, 1.0 with a delta of 0.25 gives a candidate of 1.25.
			Zoom = ZoomConverter.Fit(Zoom + delta);
		}

		[LicenseProvider(typeof(LicenseChecker))]
		private sealed class EditorPane : Component
		{
			private License _license;

			public EditorPane()
			{
				_license = LicenseManager.Validate(typeof(EditorPane), this);
			}

			public bool IsLicensed
			{
				get { return LicenseChecker.IsLicensed(_license); }
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					if (_license != null)
						_license.Dispose();
					_license = null;
				}
				// The license is released before base disposal, and nulling it makes a second
				// Dispose skip it.
				base.Dispose (disposing);
			}
		}

		internal void RefreshStyles()
		{
			if (!(Component is SectionReport)) return;
			foreach (Section section in ((SectionReport)Component).Sections)
			{
				foreach (ARControl control in section.Controls)
				{
					control.RefreshStyles();
				}
			}
		}

		/// <summary>
		/// Replaces the property with a descriptor defined on this designer's type, so reads and
		/// writes go through the designer's shadow property of the same name, and adds the given
		/// editor and converter.
		/// </summary>
		private void SetUiEditorAndTypeConverter(IDictionary properties, string propertyName, UITypeEditor editor,
			TypeConverter converter)
		{
			var descriptor = (PropertyDescriptor)properties[propertyName];
			if (descriptor != null)
			{
				// need to override the UITypeEditor for this property on our type to stop visual studios
				// ugly type editor being used that lists and container descendents.
				properties[propertyName] = new CustomPropertyDescriptor(
				TypeDescriptor.CreateProperty(GetType(), descriptor), editor, converter);
			}
		}

		private void SetUiEditor(IDictionary properties, string propertyName, UITypeEditor editor)
		{
			var descriptor = (PropertyDescriptor)properties[propertyName];
			if (descriptor != null)
			{
				// need to override the UITypeEditor for this property on our type to stop visual studios
				// ugly type editor being used that lists and container descendents.
				properties[propertyName] = new CustomPropertyDescriptor(
				TypeDescriptor.CreateProperty(GetType(), descriptor), editor, null);
			}
		}

		/// <summary>
		/// Shadow properties that the replaced descriptors resolve to; they read from and write to
		/// the report, and the getters return null when there is no component.
		/// </summary>
		public string DataMember
		{
			get { return ((SectionReport)Component)?.DataMember; }
			set { ((SectionReport)Component).DataMember = value; }
		}

		public object DataSource
		{
			get { return ((SectionReport)Component)?.DataSource; }
			set { ((SectionReport)Component).DataSource = value; }
		}

		public string WatermarkBase64String
		{
			get { return ((SectionReport)Component)?.WatermarkBase64String; }
			set { ((SectionReport)Component).WatermarkBase64String = value; }
		}

		/// <summary>
		/// Shadows data and watermark properties with custom editors, swaps converters, and adds
		/// hidden design-only properties kept on the designer. The section, parameter and field
		/// collections are hidden but serialized as content, and MasterReport and the
		/// Localizable/Language properties are shown or hidden depending on end-user mode.
		/// </summary>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);

			SetUiEditorAndTypeConverter(properties, "DataSource", new DataSourceUIEditor(),
				new DataSourceTypeConverter());

			SetUiEditorAndTypeConverter(properties, "WatermarkBase64String", new PictureUIEditor(),
				new ImageBase64Converter());

			SetUiEditor(properties, "DataMember", new DataMemberUIEditor());

			SetTypeConverter(properties, "UserData", new StringConverter());
			SetTypeConverter(properties, "ScriptLanguage", new LanguageConverter());
			SetTypeConverter(properties, "Culture", new CultureStringConverter());

			// Design-only, non-browsable properties backed by the private Point properties below;
			// they live on the designer, not on the report.
			properties["ScriptEditorPositionForUndo"] =
				TypeDescriptor.CreateProperty(typeof(ReportDesigner),
					"ScriptEditorPositionForUndo", typeof(Point),
					BrowsableAttribute.No,
					DesignOnlyAttribute.Yes);

			properties["ScriptEditorPositionForRedo"] =
				TypeDescriptor.CreateProperty(typeof(ReportDesigner),
					"ScriptEditorPositionForRedo", typeof(Point),
					BrowsableAttribute.No,
					DesignOnlyAttribute.Yes);

			// Browsable design-time tray settings; setting them resizes the tray or switches its
			// icon size when the view exists.
			properties["TrayHeight"] =
				TypeDescriptor.CreateProperty(typeof(ReportDesigner),
					"TrayHeight", typeof(int),
					BrowsableAttribute.Yes,
					DesignOnlyAttribute.Yes,
					new DescriptionAttribute(CommonResources.TrayHeightDesc),
					new DefaultValueAttribute(DefaultTrayHeight),
					GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Categories.Design);

			properties["TrayLargeIcon"] =
				TypeDescriptor.CreateProperty(typeof(ReportDesigner),
					"TrayLargeIcon", typeof(bool),
					BrowsableAttribute.Yes,
					DesignOnlyAttribute.Yes,
					new DescriptionAttribute(CommonResources.TrayLargeIconDesc),
					new DefaultValueAttribute(false),
					GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Categories.Design);

			ControlDesignersImpl.ReplacePropertyAttributes(properties,
				"PrintWidth",
				BrowsableAttribute.Yes,
				new TypeConverterAttribute(typeof(PrintWidthTypeConverter)),
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible));

			ControlDesignersImpl.ReplacePropertyAttributes(properties,
				"Sections",
				BrowsableAttribute.No,
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)
				);
			ControlDesignersImpl.ReplacePropertyAttributes(properties,
				"Parameters",
				BrowsableAttribute.No,
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)
				);
			ControlDesignersImpl.ReplacePropertyAttributes(properties,
				"CalculatedFields",
				BrowsableAttribute.No,
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)
				);
			// isSubItem is true outside end-user mode; only then is MasterReport browsable.
			bool isSubItem = EUDService == null;
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "MasterReport",
				isSubItem ? BrowsableAttribute.Yes : BrowsableAttribute.No,
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible));

			if (!isSubItem) // For eud hide properties
			{
				foreach (var propertyName in new[]
				{
					"Localizable", "Language"
				})
				{
					ControlDesignersImpl.UpdatePropertyAttributes(properties, propertyName, null,
						BrowsableAttribute.No);
				}
			}
		}


		/// <summary>
		/// Reads MasterReport from the report through reflection. In end-user mode, or without a
		/// component, the getter returns false and the setter always stores false.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		private bool MasterReport
		{
			get
			{
				if (EUDService != null || Component == null)
					return false;
				PropertyInfo pi = Component.GetType().GetProperty("MasterReport");
				return pi != null && (bool)pi.GetValue(Component);
			}
			set
			{
				if (Component == null)
					return;
				PropertyInfo pi = Component.GetType().GetProperty("MasterReport");
				if (pi == null)
					return;
				// The non-short-circuit & gives the same result as &&; for example, in end-user
				// mode with value true, false is stored.
				pi.SetValue(Component, (EUDService == null) & value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		 TypeConverter(typeof(PrintWidthTypeConverter))
		]
		private float PrintWidth
		{
			get
			{
				if (Component == null)
					return 0;
				PropertyInfo pi = Component.GetType().GetProperty("PrintWidth");
				return pi != null ? (float)pi.GetValue(Component) : 0;
			}
			set
			{
				if (Component == null)
					return;
				PropertyInfo pi = Component.GetType().GetProperty("PrintWidth");
				if (pi == null)
					return;
				pi.SetValue(Component, value);
			}
		}

		/// <summary>
		/// The value is stored even before the view exists; the tray is resized only when the view,
		/// its page and its tray all exist.
		/// </summary>
		[DefaultValue(DefaultTrayHeight)]
		private int TrayHeight
		{
			get { return this._trayHeight; }
			set
			{
				this._trayHeight = value;
				if (_mainView != null)
				{
					if (_mainView.DesignerPage != null)
					{
						if (_mainView.DesignerPage.Tray != null)
						{
							_mainView.DesignerPage.Tray.Height = _trayHeight;
						}
					}
				}
			}
		}

		private int _trayHeight = DefaultTrayHeight;

		[DefaultValue(false)]
		private bool TrayLargeIcon
		{
			get { return this._trayLargeIcon; }
			set
			{
				this._trayLargeIcon = value;
				if (_mainView != null)
				{
					if (_mainView.DesignerPage != null)
					{
						if (_mainView.DesignerPage.Tray != null)
						{
							_mainView.DesignerPage.Tray.ShowLargeIcons = _trayLargeIcon;
						}
					}
				}
			}
		}

		private System.Drawing.Point ScriptEditorPositionForUndo
		{
			get { return this._scriptEditorPosition1; }
			set { this._scriptEditorPosition1 = value; }
		}

		private System.Drawing.Point ScriptEditorPositionForRedo
		{
			get { return this._scriptEditorPosition2; }
			set { this._scriptEditorPosition2 = value; }
		}

		private Point _scriptEditorPosition1 = Point.Empty;
		private Point _scriptEditorPosition2 = Point.Empty;

		#region Private properties

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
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

		/// <summary>
		/// Casts each element to T lazily while enumerating, so a mismatched element throws
		/// InvalidCastException only when it is reached.
		/// </summary>
		private static IEnumerable<T> EnumerateAs<T>(ICollection collection)
		{
			foreach (T element in collection)
			{
				yield return element;
			}
		}

		/// <summary>
		/// Before the only selected component is removed, selection moves to a neighbor in the same
		/// collection: the previous item, or the last item when the removed one is first. An empty
		/// collection selects the parent, and an unknown kind selects the root. For controls [A, B,
		/// C], removing B selects A and removing A selects C.
		/// </summary>
		private void componentChangeService_SelectionUpdate(object sender, ComponentEventArgs e)
		{
			if (e.Component == null)
				return;
			if (_selectionService.SelectionCount == 1)
			{
				if (_host != null)
				{
					if (_host.RootComponent != null)
					{
						IComponent pivot = e.Component;
						IList<IComponent> collection = null;
						IComponent parent = null;
						if (pivot is ARControl)
						{
							var control = (ARControl)pivot;
							var section = control.Parent as Section;
							if (section != null)
							{
								collection = new List<IComponent>(EnumerateAs<IComponent>(section.Controls));
								parent = section;
							}
						}
						else if (pivot is GrapeCity.ActiveReports.Data.Field)
						{
							SectionReport report = _host.RootComponent as SectionReport;
							if (report != null)
							{
								collection = new List<IComponent>(EnumerateAs<IComponent>(report.CalculatedFields));
								parent = report;
							}
						}
						else if (pivot is Parameter)
						{
							SectionReport report = _host.RootComponent as SectionReport;
							if (report != null)
							{
								collection = new List<IComponent>(EnumerateAs<IComponent>(report.Parameters));
								parent = report;
							}
						}
						else if (pivot is Section)
						{
							SectionReport report = _host.RootComponent as SectionReport;
							if (report != null)
							{
								collection = new List<IComponent>(EnumerateAs<IComponent>(report.Sections));
								parent = report;
							}
						}
						IComponent componentToSelect = null;
						if (parent != null)
						{
							int index = collection.IndexOf(pivot);
							if (index > 0 && collection[index - 1] != pivot)
							{
								componentToSelect = collection[index - 1];
							}
							else if (collection.Count > 0)
							{
								componentToSelect = collection[collection.Count - 1];
							}
							else
							{
								componentToSelect = parent;
							}
						}
						componentToSelect = componentToSelect ?? _host.RootComponent;
						_selectionService.SetSelectedComponents(new object[] { componentToSelect }, SelectionTypes.Replace);
					}
				}
			}
		}

		/// <summary>
		/// Also clears DataMember and then DataSource through property descriptors when the removed
		/// component is the report's data source, so both changes are recorded like user edits.
		/// </summary>
		void componentChangeService_ComponentRemoving(object sender, ComponentEventArgs e)
		{
			componentChangeService_SelectionUpdate(sender, e);
			SectionReport report = _host.RootComponent as SectionReport;
			if (report == null)
				return;
			if (report.DataSource != null)
			{
				if (report.DataSource == e.Component)
				{
					TypeDescriptor.GetProperties(Component)["DataMember"].SetValue(report, null);
					TypeDescriptor.GetProperties(Component)["DataSource"].SetValue(report, null);
				}
			}
		}

		DesignerVerbCollection verbs;
		/// <summary>
		/// Built once, with the edit-data-source verb before the base verbs. When the end-user
		/// service hides the data source icon, the list is rebuilt on each access with base verbs
		/// only.
		/// </summary>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				if (verbs == null)
				{
					verbs = new DesignerVerbCollection();
					var editDataSourceVerb = new DesignerVerb(CommonResources.editDataSource, (a, b) => CommandProcessor.ProcessMenuCommand(ARMenuCommands.ReportEditDataSource), ARMenuCommands.ReportEditDataSource);
					verbs.Add(editDataSourceVerb);
					if ((base.Verbs != null) && base.Verbs.Count > 0)
					{
						verbs.AddRange(base.Verbs);
					}
				}
				if ((verbs != null) && (EUDService != null))
				{
					if (!EUDService.ShowDataSourceIcon)
					{
						verbs.Clear();
						if ((base.Verbs != null) && base.Verbs.Count > 0)
						{
							verbs.AddRange(base.Verbs);
						}
					}
				}
				return verbs;
			}
		}

		#region Traverse Controls

		/// <summary>
		/// Tab-style traversal: cycles through sections when a section is primary, otherwise
		/// through the controls of its section or through the tray.
		/// </summary>
		internal bool SwitchSelection(bool backwards)
		{
			bool res = false;
			if (_selectionService.PrimarySelection is Section)
			{
				res = SwitchSection(backwards);
			}
			else if (_selectionService.PrimarySelection != null)
			{
				res = SwitchComponent(backwards);
			}
			return res;
		}

		/// <summary>
		/// Walks the section title items in view order, keeping the item seen just before the
		/// current section and the first one after it. With no neighbor, it wraps to the last view
		/// item going backwards or the first going forwards.
		/// </summary>
		internal bool SwitchSection(bool backwards)
		{
			DesignSurfaceView view = this.DesignerSurfaceView;
			if (!(_selectionService.PrimarySelection is Section))
				return false;
			view.Invalidate();
			Section previous = null, next = null, current; bool setCurrent = false;
			foreach (Section section in view.Items.OfType<SectionTitleSurface>().Select(item => item.Section))
			{
				if (section == _selectionService.PrimarySelection)
				{
					setCurrent = true;
				}
				else
				{
					if (setCurrent)
					{
						next = section;
						break;
					}
					previous = section;
				}
			}
			if (backwards)
			{
				current = previous != null ? previous : (view.Items[view.Items.Count - 1] as SurfaceItemBase).Section;
			}
			else
			{
				current = next != null ? next : (view.Items[0] as SurfaceItemBase).Section;
			}
			_selectionService.SetSelectedComponents(new object[] { current }, SelectionTypes.Replace);
			return true;
		}

		/// <summary>
		/// Finds the primary selection among the section controls and moves within that section
		/// with wraparound. A selection found in no section is looked up in the tray, which must
		/// have exactly one selected item.
		/// </summary>
		private bool SwitchComponent(bool backwards)
		{
			var surfaceView = this.DesignerSurfaceView;
			if (surfaceView.Report == null)
				return false;

			bool found = false;

			if (_selectionService.PrimarySelection == null)
				return false;
			object selected = _selectionService.PrimarySelection;
			Section selectedSection = null;
			int selectedIndex = -1;
			foreach (Section section in surfaceView.Report.Sections)
			{
				int i = 0;
				foreach (object obj in section.Controls)
				{
					if (obj == selected)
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
				found = true;

				UpdateSelectionIndex(ref selectedIndex, selectedSection.Controls.Count, backwards);
				_selectionService.SetSelectedComponents(new [] { selectedSection.Controls[selectedIndex] },
					SelectionTypes.Replace);
			}
			else
			{
				var trayView = _mainView.DesignerPage.Tray;
				if (trayView.SelectedIndices.Count != 1)
					return false;

				for (int index = 0; index < trayView.Items.Count; index++)
				{
					var item = trayView.Items[index];
					if (item.Tag == selected)
					{
						found = true;
						item.Selected = false;
						// The old tray item is deselected before the index moves, so only one item
						// stays selected.
						UpdateSelectionIndex(ref index,
							trayView.Items.Count, backwards);
						trayView.Items[index].Selected = true;
						break;
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Moves one step with wraparound; for a count of 3, index 2 forward becomes 0 and index 0
		/// backward becomes 2.
		/// </summary>
		private static void UpdateSelectionIndex(ref int index, int count, bool backwards)
		{
			index = backwards ? index - 1 : index + 1;
			if (index < 0)
			{
				index = count - 1;
			}
			if (index >= count)
			{
				index = 0;
			}
		}

		#endregion

		/// <summary>
		/// Re-queries the grid toggle and grid mode commands from the current processor stack.
		/// </summary>
		internal void UpdateViewGrid()
		{
			_menuCommandDispatcher.UpdateCommandState(ARMenuCommands.ToggleViewGrid,
				a =>
					this.CommandProcessor.GetCommandState(ARMenuCommands.ToggleViewGrid));
			_menuCommandDispatcher.UpdateCommandState(ARMenuCommands.GridMode,
				a =>
					this.CommandProcessor.GetCommandState(ARMenuCommands.GridMode));
		}
		#endregion

		#region Debugging Utility methods

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are compiled only when
		/// DEBUG_INHERIT is defined.
		/// </summary>
		[Conditional("DEBUG_INHERIT")]
		private void AddInheritanceServiceStub()
		{
			if (_inheritanceService == null)
			{
				_inheritanceService = new InheritanceServiceStub();
				_host.AddService(typeof(IInheritanceService), _inheritanceService);
			}
		}

		#endregion

		private sealed class InheritanceServiceStub : IInheritanceService
		{
			public void AddInheritedComponents(IComponent component, IContainer container)
			{
			}

			/// <summary>
			/// Treats every section except Detail as inherited, so ClearReport would keep those
			/// sections.
			/// </summary>
			public InheritanceAttribute GetInheritanceAttribute(IComponent component)
			{
				if (!(component is Detail) && component is Section)
				{
					return InheritanceAttribute.Inherited;
				}
				return InheritanceAttribute.NotInherited;
			}
		}

		/// <summary>
		/// Makes the protected base GetService available inside the assembly, for example to the
		/// dialog service.
		/// </summary>
		internal object GetService(Type serviceType)
		{
			return base.GetService(serviceType);
		}

		/// <summary>
		/// The processor is re-selected first. Then, when hosted, the disabled placeholder
		/// undo/redo commands are removed and re-added only on the preview tab, so those command
		/// IDs stay registered but disabled while previewing.
		/// </summary>
		void OnTabIndexChanged(object sender, CurrentTabChangedEventArgs e)
		{
			UpdateCommandProcessor();
			if (_menuCommandService == null || !VSHosted)
				return;
			if (_dummyUndoRedoCommands == null)
			{
				EventHandler handler = (a, b) => { };
				_dummyUndoRedoCommands = new[]
										 {
											 new MenuCommand(handler, StandardCommands.MultiLevelUndo),
											 new MenuCommand(handler, StandardCommands.Undo),
											 new MenuCommand(handler, StandardCommands.Redo),
											 new MenuCommand(handler, StandardCommands.MultiLevelRedo)
										 };
				foreach (var command in _dummyUndoRedoCommands)
				{
					command.Enabled = false;
				}
			}
			foreach (var command in _dummyUndoRedoCommands)
			{
				if (_menuCommandService.FindCommand(command.CommandID) != null)
				{
					_menuCommandService.RemoveCommand(command);
				}
				if (PreviewTabActive && _menuCommandService.FindCommand(command.CommandID) == null)
				{
					_menuCommandService.AddCommand(command);
				}
			}
		}

		/// <summary>
		/// Hooks Closing so the processor is re-selected when editing ends. An active rich text
		/// designer gets a rich text processor; an active text edit designer gets a text edit
		/// processor.
		/// </summary>
		private void SetActiveControlItem(ISupportsActivation activeItem)
		{
			activeItem.Closing += OnActiveItemClosing;
			var rcd = (ReportControlDesigner)activeItem;
			var rrd = rcd as ReportRichEditDesigner;
			if (rrd != null && rrd.DesignTime.IsActive)
			{
				CommandProcessor = new RichTextBoxCommandProcessor(rrd, _host.RootComponent);
			}
			var trd = rcd as TextEditDesigner;
			if (trd != null)
			{
				if (((ISupportsActivation)trd).IsActive)
					CommandProcessor = new TextEditCommandProcessor(trd);
			}
		}

		/// <summary>
		/// Unhooks first, so each activation is handled only once. It then restores the context
		/// processor and reports the exit to the end-user service.
		/// </summary>
		void OnActiveItemClosing(object sender, EditModeExitEventArgs e)
		{
			((ISupportsActivation)sender).Closing -= OnActiveItemClosing;
			UpdateCommandProcessor();
			if (EUDService != null)
			{
				EUDService.OnEditModeExit(e.Control, e.Type);
			}
		}

		/// <summary>
		/// Resolves the primary selection's control item on its section surface and enters edit
		/// mode for it; selections outside a section are ignored.
		/// </summary>
		internal void OpenEditMode()
		{
			var item = _selectionService.PrimarySelection as ARControl;
			if (item != null)
			{
				if (item.Parent is Section)
				{
					var section = (Section)item.Parent;
					var view = this.DesignerSurfaceView.GetSectionSurface(section);
					if (view != null)
						OpenEditMode(view.GetControlItem(item));
				}
			}
		}

		/// <summary>
		/// Does nothing outside design mode. The end-user service may cancel through the ref flag;
		/// otherwise the designer opens in place, selection changes are hooked, and the edit
		/// processor is installed.
		/// </summary>
		internal void OpenEditMode(IControlItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (!IsDesignMode)
				return;

			var cud = _selectionService.PrimarySelection as ARControl;
			if (cud != null)
			{
				if (cud.Parent is Section)
				{
					var ced = _host.GetDesigner(cud) as ISupportsActivation;
					if (ced != null)
					{
						bool cancel = false;
						if (EUDService != null)
						{
							EUDService.OnEditModeEntering(item.ReportItem, ref cancel);
						}
						if (!cancel)
						{
							ced.OpenDesigner(DesignerSurfaceView, item);
							ced.SelectionChanged += OnSelectionChanged;
							SetActiveControlItem(ced);
							// Sends an initial selection notification so toolbars or command
							// states reflect edit mode at once.
							OnSelectionChanged(null, EventArgs.Empty);
						}
					}
				}
			}
		}

		/// <summary>
		/// In end-user mode the service updates selection and toolbars and command states are not
		/// invalidated here; otherwise all command states are invalidated.
		/// </summary>
		void OnSelectionChanged(object sender, EventArgs eventArgs)
		{
			if (EUDService != null)
			{
				EUDService.OnSelectionChanged();
				EUDService.UpdateEUDToolBars();
				return;
			}
			if (this._commandsStatus != null)
				_commandsStatus.InvalidateCommandsState();
		}

		/// <summary>
		/// True only when no control is already being edited and the primary selection is a control
		/// in a section whose designer supports activation.
		/// </summary>
		internal bool CanEnterEditMode
		{
			get
			{
				if (HasEditModeControl)
					return false;
				var item = _selectionService.PrimarySelection as ARControl;
				if (item != null)
				{
					if (item.Parent is Section)
					{
						return (_host.GetDesigner(item) as ISupportsActivation) != null;
					}
				}
				return false;
			}
		}

		internal bool HasEditModeControl
		{
			get
			{
				var item = _selectionService.PrimarySelection as ARControl;
				if (item != null)
				{
					if (item.Parent is Section)
					{
						var cud = _host.GetDesigner(item) as ISupportsActivation;
						if (cud != null)
							return cud.IsActive;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Passes the flag to the activation-capable designer of the primary control, if any.
		/// </summary>
		internal bool SuppressExit
		{
			set
			{
				var item = _selectionService.PrimarySelection as ARControl;
				if (item != null)
				{
					if (item.Parent is Section)
					{
						var cud = _host.GetDesigner(item) as ISupportsActivation;
						if (cud != null)
							cud.SuppressExit = value;
					}
				}
			}
		}

		/// <summary>
		/// Closes edit mode for the primary control through CloseDesigner; ExitEditModeImmediate
		/// uses CloseImmediate instead.
		/// </summary>
		internal void ExitEditMode()
		{
			var item = _selectionService.PrimarySelection as ARControl;
			if (item != null)
			{
				if (item.Parent is Section)
				{
					var cud = _host.GetDesigner(item) as ISupportsActivation;
					if (cud != null)
						cud.CloseDesigner();
				}
			}
		}

		internal void ExitEditModeImmediate()
		{
			var item = _selectionService.PrimarySelection as ARControl;
			if (item != null)
			{
				if (item.Parent is Section)
				{
					var cud = _host.GetDesigner(item) as ISupportsActivation;
					if (cud != null)
						cud.CloseImmediate();
				}
			}
		}

		/// <summary>
		/// Outside design mode or on the preview tab a runtime processor is used; on the script
		/// tab, a script editor processor; with tray focus, a tray processor. Otherwise the stack
		/// is cleared back to its base. Reading MainView.DesignerPage creates the view if needed.
		/// </summary>
		private void UpdateCommandProcessor()
		{
			if (!IsDesignMode || PreviewTabActive)
			{
				CommandProcessor = new RuntimeCommandProcessor();
			}
			else if (ScriptTabActive)
			{
				CommandProcessor = new ScriptEditorCommandProcessor(_mainView.ScriptEditor, this);
			}
			else if (MainView.DesignerPage.Tray.ContainsFocus)
			{
				CommandProcessor = new TrayCommandProcessor(_mainView.DesignerPage.Tray, this);
			}
			else
			{
				((StackCommandProcessor)CommandProcessor).Clear();
			}
		}

		internal void NavigateScript(Point point)
		{
			if (_mainView != null)
			{
				_mainView.ScriptPage.Select();
				_mainView.ScriptEditor.SetPosition(point);
				_mainView.ScriptEditor.Focus();
			}
		}

		internal bool CanZoomActual()
		{
			return (DesignerTabActive || IsRTFEditorActive) && Zoom != 1;
		}

		/// <summary>
		/// Edit mode is closed before the processor is re-selected, and the view is enabled only
		/// for design mode.
		/// </summary>
		internal void OnDebugModeChanged(DebugMode dbgmodeNew)
		{
			ExitEditMode();
			UpdateCommandProcessor();
			MainView.Enabled = dbgmodeNew == DebugMode.Design;
		}

		internal void OnSolutionBuilding()
		{
			ExitEditMode();
		}

		/// <summary>
		/// True only when the registered integration service is a VsPackageIntegrationService
		/// reporting design mode; Initialize registers one if none is present.
		/// </summary>
		internal bool IsDesignMode
		{
			get { return _host.GetService(typeof(IVsPackageIntegration)) is VsPackageIntegrationService service && service.IsDesignMode; }
		}

		IVsPackageIntegration IVsPackageIntegration
		{
			get { return _host.GetService(typeof(IVsPackageIntegration)) as VsPackageIntegrationService; }
		}
	}
}
