/*
 * Holds part of the Designer control's nested report classes. ArReportImpl builds a static table
 * that maps DesignerAction values to menu CommandIDs the first time it is needed, and builds a
 * reverse table from it. It also saves the chart wizard setting to the registry and starts the
 * data source command. DesignerDataSourceLocator passes data source lookups on to the owning
 * Designer. DdrReportImpl is inert until AttachHost gives it a designer host: resource locator and
 * font resolver values set earlier are kept and applied at that point, and DetachHost undoes the
 * event wiring and clears the host-bound state. Its Load overloads each build a ReportLoader and
 * hand it to a single Load(loader) path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design
{
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		private sealed partial class ArReportImpl : DdrReportBase
		{
			#region command map

			/// <summary>
			/// Builds the action-to-command table once and returns the same static instance on
			/// every later call, so Map and InitReverseActionsMap share one table.
			/// </summary>
			private static Dictionary<DesignerAction, CommandID> GetActionMap()
			{
				// The table is filled only on the first call; it is never rebuilt or changed
				// afterwards.
				if (__actionsMap != null)
					return __actionsMap;
				// Some commands appear under two actions, for example
				// StandardCommands.BringToFront for both FormatBringToFront and
				// FormatOrderBringToFront, so the table is one-to-one only in the
				// action-to-command direction.
				__actionsMap = new Dictionary<DesignerAction, CommandID>
				{
					{ DesignerAction.InsertGroupHF, ARMenuCommands.InsertGroupHF },
					{ DesignerAction.InsertReportHF, ARMenuCommands.InsertReportHF },
					{ DesignerAction.InsertPageHF, ARMenuCommands.InsertPageHF },

					{ DesignerAction.EditPaste, StandardCommands.Paste },
					{ DesignerAction.EditCut, StandardCommands.Cut },
					{ DesignerAction.EditCopy, StandardCommands.Copy },
					{ DesignerAction.EditDelete, StandardCommands.Delete },
					{ DesignerAction.SelectAll, StandardCommands.SelectAll },

					{ DesignerAction.FormatBorder, ARMenuCommands.FormatBorder },
					{ DesignerAction.BordersNone, ARMenuCommands.NoBorder },
					{ DesignerAction.BorderTop, ARMenuCommands.TopBorder },
					{ DesignerAction.BorderBottom, ARMenuCommands.BottomBorder },
					{ DesignerAction.BorderLeft, ARMenuCommands.LeftBorder },
					{ DesignerAction.BorderRight, ARMenuCommands.RightBorder },
					{ DesignerAction.BordersAll, ARMenuCommands.BordersAll },

					{ DesignerAction.FormatLineColor, ARMenuCommands.BorderColor },
					{ DesignerAction.EditOleObject, ARMenuCommands.EditOle },
					{ DesignerAction.InsertRTFField, ARMenuCommands.InsertField },

					{ DesignerAction.FormatTextAlignLeft, ARMenuCommands.LeftJustify },
					{ DesignerAction.FormatTextAlignRight, ARMenuCommands.RightJustify },
					{ DesignerAction.FormatTextAlignCenter, ARMenuCommands.CenterJustify },
					{ DesignerAction.FormatTextAlignJustify, ARMenuCommands.FullJustify },
					{ DesignerAction.FormatTextAlignTop, ARMenuCommands.TopJustify },
					{ DesignerAction.FormatTextAlignBottom, ARMenuCommands.BottomJustify },
					{ DesignerAction.FormatTextAlignMiddle, ARMenuCommands.MiddleJustify },

					{ DesignerAction.ToggleSnapToGrid, ARMenuCommands.ToggleSnapToGrid },
					{ DesignerAction.ToggleSnapToLines, ARMenuCommands.ToggleSnapToLines },
					{ DesignerAction.ToggleViewGrid, ARMenuCommands.ToggleViewGrid },
					{ DesignerAction.GridMode, ARMenuCommands.GridMode },
					{ DesignerAction.ToggleDimensionLines, ARMenuCommands.ToggleDimensionLines },

					{ DesignerAction.FormatBringToFront, StandardCommands.BringToFront },
					{ DesignerAction.FormatSendToBack, StandardCommands.SendToBack },
					{ DesignerAction.FormatOrderBringToFront, StandardCommands.BringToFront },
					{ DesignerAction.FormatOrderSendToBack, StandardCommands.SendToBack },
					{ DesignerAction.ReorderGroups, ARMenuCommands.ReorderGroups },

					{ DesignerAction.EditUndo, StandardCommands.Undo },
					{ DesignerAction.EditRedo, StandardCommands.Redo },

					{ DesignerAction.FormatRTFBullets, ARMenuCommands.Bullets },
					{ DesignerAction.FormatRTFIndent, ARMenuCommands.Indent },
					{ DesignerAction.FormatRTFOutdent, ARMenuCommands.Outdent },
					{ DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft },
					{ DesignerAction.FormatAlignRight, StandardCommands.AlignRight },
					{ DesignerAction.FormatAlignTop, StandardCommands.AlignTop },
					{ DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom },
					{ DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters },
					{ DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters },
					{ DesignerAction.FormatSizeBoth, StandardCommands.SizeToControl },
					{ DesignerAction.FormatSizeSameHeight, StandardCommands.SizeToControlHeight },
					{ DesignerAction.FormatSizeSameWidth, StandardCommands.SizeToControlWidth },
					{ DesignerAction.FormatSpaceDecreaseHorizontal, StandardCommands.HorizSpaceDecrease },
					{ DesignerAction.FormatSpaceDecreaseVertical, StandardCommands.VertSpaceDecrease },
					{ DesignerAction.FormatSpaceIncreaseHorizontal, StandardCommands.HorizSpaceIncrease },
					{ DesignerAction.FormatSpaceIncreaseVertical, StandardCommands.VertSpaceIncrease },
					{ DesignerAction.FormatSpaceRemoveHorizontal, StandardCommands.HorizSpaceConcatenate },
					{ DesignerAction.FormatSpaceRemoveVertical, StandardCommands.VertSpaceConcatenate },
					{ DesignerAction.FormatSpaceEquallyHorizontal, StandardCommands.HorizSpaceMakeEqual },
					{ DesignerAction.FormatSpaceEquallyVertical, StandardCommands.VertSpaceMakeEqual },
					{ DesignerAction.FormatCenterHorizontally, StandardCommands.CenterHorizontally },
					{ DesignerAction.FormatCenterVertically, StandardCommands.CenterVertically },
					{ DesignerAction.FormatAlignToGrid, StandardCommands.AlignToGrid },
					{ DesignerAction.FormatSizeToGrid, StandardCommands.SizeToGrid },
					{ DesignerAction.FormatFontBold, ARMenuCommands.Bold },
					{ DesignerAction.FormatFontItalic, ARMenuCommands.Italic },
					{ DesignerAction.FormatFontUnderline, ARMenuCommands.Underline },

					{ DesignerAction.DataSourceSetup, ARMenuCommands.ReportEditDataSource },
					{ DesignerAction.FileOpen, ARMenuCommands.ReportLoadLayout },
					{ DesignerAction.FileSave, ARMenuCommands.ReportSaveLayout },

					{ DesignerAction.ReportSettings, ARMenuCommands.ReportEditSettings },

					{ DesignerAction.FormatLockControls, StandardCommands.LockControls },
					{ DesignerAction.FormatForeColor, ARMenuCommands.ForeColor },
					{ DesignerAction.FormatBackColor, ARMenuCommands.BackColor },
					{ DesignerAction.FormatFontSize, ARMenuCommands.FontSize },
					{ DesignerAction.FormatFontName, ARMenuCommands.FontName },
					{ DesignerAction.FormatStyle, ARMenuCommands.ClassName },
					{ DesignerAction.ZoomIn, ARMenuCommands.ZoomIn },
					{ DesignerAction.ZoomOut, ARMenuCommands.ZoomOut },
					{ DesignerAction.ZoomActual, ARMenuCommands.ZoomActual },
					{ DesignerAction.ZoomValue, ARMenuCommands.ZoomValue },

					{ DesignerAction.MouseModeSelect, ARMenuCommands.MouseModeSelect },
					{ DesignerAction.MouseModePan, ARMenuCommands.MouseModePan },
					{ DesignerAction.MouseModeMarqueeZoom, ARMenuCommands.MouseModeMarqueeZoom },

					{ DesignerAction.ForeColorDlg, ARMenuCommands.ForeColorDlg },
					{ DesignerAction.BackColorDlg, ARMenuCommands.BackColorDlg },
				};

				return __actionsMap;
			}

			/// <summary>
			/// Returns null for any action with no entry, so callers must check for null before
			/// they invoke or query the command.
			/// </summary>
			internal static CommandID Map(DesignerAction action)
			{
				CommandID cmd;
				// TryGetValue avoids a KeyNotFoundException for unmapped actions.
				if (!GetActionMap().TryGetValue(action, out cmd))
					return null;

				return cmd;
			}

			/// <summary>
			/// Gives the action for a command, or null when the command is not in the table; the
			/// nullable result separates "not found" from a real enum value.
			/// </summary>
			internal static DesignerAction? ReverseMap(CommandID commandId)
			{
				// The reverse table is built lazily here, so ReverseMap works even if Map has
				// never been called.
				InitReverseActionsMap();
				if (__reverseActionsMap.TryGetValue(commandId, out var action))
					return action;
				return null;
			}

			/// <summary>
			/// Inverts the forward table. When two actions share one CommandID, the pair enumerated
			/// later overwrites the earlier one, so ReverseMap returns only one of those actions.
			/// </summary>
			private static void InitReverseActionsMap()
			{
				if (__reverseActionsMap != null)
					return;
				// Makes sure the forward table exists before it is enumerated below.
				GetActionMap();
				__reverseActionsMap = new Dictionary<CommandID, DesignerAction>();
				foreach (var pair in __actionsMap)
				{
					__reverseActionsMap[pair.Value] = pair.Key;
				}
			}
			#endregion

			#region IARReportImplementation

			/// <summary>
			/// The getter is private, so outside code can only set this flag; reads happen inside
			/// the class.
			/// </summary>
			internal bool EnableChartWizard
			{
				private get { return _enableChartWizard; }
				set
				{
					// The registry is written only when the value actually changes, so setting the
					// same value again does nothing.
					if (_enableChartWizard != value)
					{
						try
						{
							// Opens the per-user Windows subkey for writing, or creates it when
							// OpenSubKey returns null because it does not exist yet.
							using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + ProductInfo.ActiveReportsKey + @"\Windows", true) ?? Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\" + ProductInfo.ActiveReportsKey + @"\Windows"))
								key.SetValue(@"AutoRunWizard", value ? 1 : 0);
							// The field changes only after the registry write succeeds, so the
							// stored value and the in-memory flag agree.
							_enableChartWizard = value;
						}
						catch (Exception)
						{
							// Any failure while opening or writing the key turns the wizard off in
							// memory, whatever value was requested.
							_enableChartWizard = false;
						}
					}
				}
			}

			/// <summary>
			/// Starts the data source setup by invoking the same global command the menu uses.
			/// Without a designer host or a menu command service it does nothing.
			/// </summary>
			public void RunDataWizard()
			{
				var dsgHost = _designer.DesignerHost;
				if (dsgHost == null) return;
				var menuService = dsgHost.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
				menuService?.GlobalInvoke(ARMenuCommands.ReportEditDataSource);

			}

			#endregion

			#region reportimplementation

			public string ReportDisplayName
			{
				get { return _reportDisplayName; }
			}

			#endregion
		}

		/// <summary>
		/// Passes data source requests from report processing on to the Designer that created it.
		/// </summary>
		private class DesignerDataSourceLocator : DataSourceLocatorBase
		{
			private Designer designer;

			public DesignerDataSourceLocator(Designer designer)
			{
				this.designer = designer;
			}

			public void LocateDataSource(LocateDataSourceEventArgs args)
			{
				// Raises the designer's LocateDataSource handling with this locator as the sender.
				designer.OnLocateDataSource(this, args);
			}

			public PageReportModel.Report Report
			{
				get
				{
					// Returns null when the designer's current report is not a PageReport, as well
					// as when it has no report.
					return (designer.Report as PageReport)?.Report;
				}
			}
		}

		internal sealed partial class DdrReportImpl : DdrReportBase
		{
			/// <summary>
			/// The owning Designer; it supplies the hosting service container, the event handlers
			/// wired in AttachHost, and the host used by DetachHost.
			/// </summary>
			private readonly Designer _designer;
			private CommandTarget _commandTarget;
			private ReportDefinitionDesigner _rootDesigner;
			/// <summary>
			/// Kept so that a locator set before AttachHost can be applied once a root designer
			/// exists.
			/// </summary>
			private ResourceLocator _resourceLocator;
			/// <summary>
			/// Kept for the same reason as _resourceLocator; AttachHost applies it if it is
			/// non-null.
			/// </summary>
			private IFontResolver _fontResolver;
			private IPackageService _packageService;
			private IMasterContentService _masterContentService;
			/// <summary>
			/// Created in AttachHost and disposed in DetachHost; it sends menu commands to
			/// _commandProcessor.
			/// </summary>
			private MenuCommandDispatcherBase _commandDispatcher;
			private ICommandProcessor _commandProcessor;
			/// <summary>
			/// Created once and reused on every attach, so the same Properties command object is
			/// registered with each new host.
			/// </summary>
			private MenuCommand _menuCmdProperties;

			#region command map
			private static IDictionary<DesignerAction, CommandID> __actionsMap;
			private static IDictionary<CommandID, DesignerAction> __reverseActionsMap;

			#endregion
			/// <summary>
			/// Set only by the stream-based Load overload; the file-name overload passes its path
			/// to the loader instead.
			/// </summary>
			private string _docPath;
			private readonly DesignerSettings _designerSettings;
			private Action MasterReportChanged;

			public ReportDefinitionDesigner RootDesigner
			{
				get { return _rootDesigner; }
			}
			/// <summary>
			/// Lets a test replace the processor. AttachHost creates a new processor, so a
			/// replacement must be set after attaching; the dispatcher reads this field each time a
			/// command runs.
			/// </summary>
			internal ICommandProcessor FOR_TEST_ONLY_CommandProcessor
			{
				get { return _commandProcessor; }
				set { _commandProcessor = value; }
			}

			/// <summary>
			/// Only stores its arguments. Members that need the root designer return null or do
			/// nothing until AttachHost runs.
			/// </summary>
			public DdrReportImpl(Designer designer, DesignerSettings designerSettings)
			{
				_designer = designer;
				_designerSettings = designerSettings;
			}

			/// <summary>
			/// Applies additional setting for tab buttons (Preview, Scripting) and the ReportTabsVisible property.
			/// </summary>
			private void SetTabButtonsVisibility()
			{
				// Each setter below ignores the call while RootDesignerView is null, so this must
				// run again once the view exists to take effect.
				SetReportTabsVisible(_designer.ReportTabsVisible);
				SetEnablePreview(_designer.EnablePreview);
				SetEnableScripting(_designer.EnableScripting);
			}

			/// <summary>
			/// applies "EnablePreview" to existing root designer view
			/// </summary>
			public void SetEnablePreview(bool value)
			{
				// A call made before the view exists is lost, not queued.
				if (RootDesignerView != null)
				{
					RootDesignerView.PreviewTabVisible = value;
				}
			}

			/// <summary>
			///  applies "EnableScripting" to existing root designer view
			/// </summary>
			public void SetEnableScripting(bool value)
			{
				if (RootDesignerView != null)
				{
					RootDesignerView.ScriptTabVisible = value;
				}
			}

			/// <summary>
			/// applies "ReportTabsVisible" to existing root designer view
			/// </summary>
			public void SetReportTabsVisible(bool value)
			{
				if (RootDesignerView != null)
				{
					RootDesignerView.ReportTabsVisible = value;
				}
			}

			/// <summary>
			/// apply "Visible" for ReportTabsPanelVisible
			/// </summary>
			public void SetReportTabsPanelVisible(bool value)
			{
				if (RootDesignerView != null)
				{
					RootDesignerView.ReportTabsPanelVisible = value;
				}
			}

			public object Report
			{
				get
				{
					// Null before AttachHost and after DetachHost.
					if (_rootDesigner == null)
						return null;
					return _rootDesigner.PageReport;
				}
			}

			public ResourceLocator ResourceLocator
			{
				get
				{
					// The getter reads the locator from the loaded page report, not from
					// _resourceLocator, so it returns null while detached even after a set.
					if (_rootDesigner == null)
						return null;
					return _rootDesigner.PageReport.ResourceLocator;
				}
				set
				{
					// A null locator is rejected, which keeps the non-null check in AttachHost
					// reliable.
					if (value == null)
						throw new ArgumentNullException();
					_resourceLocator = value;
					// When detached, the value is only cached; AttachHost applies it later.
					if (_rootDesigner == null)
						return;
					InitResourcesLocator(value);
				}
			}

			/// <summary>
			/// Puts the locator on the page report and also registers it as a host service, so both
			/// the report and the designer services use the same instance.
			/// </summary>
			private void InitResourcesLocator(ResourceLocator locator)
			{
				_rootDesigner.PageReport.ResourceLocator = locator;
				var dsgHost = _rootDesigner.DesignerHost;
				if (dsgHost == null) return;
				// A standard ServiceContainer throws if a service type is added twice, so any
				// earlier locator is removed first. The cast always succeeds because IDesignerHost
				// derives from IServiceContainer.
				if (dsgHost.GetService(typeof(ResourceLocator)) != null)
				{
					((IServiceContainer)dsgHost).RemoveService(typeof(ResourceLocator));
				}
				((IServiceContainer)dsgHost).AddService(typeof(ResourceLocator), locator);
			}

			public IFontResolver FontResolver
			{
				get
				{
					// Like ResourceLocator, this reads from the page report and returns null while
					// detached.
					if (_rootDesigner == null)
						return null;
					return _rootDesigner.PageReport.FontResolver;
				}
				set
				{
					if (value == null)
						throw new ArgumentNullException();
					_fontResolver = value;
					if (_rootDesigner == null)
						return;
					InitFontResoler(value);
				}
			}

			/// <summary>
			/// Replaces two host services that depend on the resolver. The font factory is
			/// registered first and the text metrics provider is built on that same factory, so
			/// text measurement and font creation use the same fonts.
			/// </summary>
			private void InitFontResoler(IFontResolver fontResolver)
			{
				_rootDesigner.PageReport.FontResolver = fontResolver;
				var dsgHost = _rootDesigner.DesignerHost;
				if (dsgHost == null) return;
				if (dsgHost.GetService(typeof(IFontsFactory)) != null)
				{
					((IServiceContainer)dsgHost).RemoveService(typeof(IFontsFactory));
				}
				// The adapter presents the resolver through the IFontsFactory service interface.
				var factory = new FontResolverAdapter(fontResolver);
				((IServiceContainer)dsgHost).AddService(typeof(IFontsFactory), factory);

				if (dsgHost.GetService(typeof(ITextMetricsProvider)) != null)
				{
					((IServiceContainer)dsgHost).RemoveService(typeof(ITextMetricsProvider));
				}
				// Line-breaking rules come from the global configuration manager, so they apply to
				// text measured with the new fonts.
				var cm = GlobalServices.Instance.EnsureConfigurationManager(null);
				((IServiceContainer)dsgHost).AddService(typeof(ITextMetricsProvider), new TextMetricsProvider(factory, new TextMetricsProvider.TextSettings
				{
					LineBreaking = cm.GetLineBreaking()
				}));
			}

			public UndoManager UndoManager { get; private set; }

			public void UpdateToolbox()
			{
				// When detached, Report is null and null is passed to the toolbox update.
				RootDesignerView?.UpdateToolbox(Report as GrapeCity.ActiveReports.PageReport);
			}

			/// <summary>
			/// Binds this object to a newly loaded host. The root designer is fetched first because
			/// the Init methods and RootDesignerView rely on it. The host must provide an
			/// IMenuCommandService, which is cast directly below and then used.
			/// </summary>
			public void AttachHost(IDesignerHost host)
			{
				_rootDesigner = (ReportDefinitionDesigner)host.GetDesigner(host.RootComponent);

				// Applies any locator or font resolver that was set while detached.
				if (_resourceLocator != null)
					InitResourcesLocator(_resourceLocator);
				if (_fontResolver != null)
				{
					InitFontResoler(_fontResolver);
				}

				_masterContentService = host.GetService(typeof(IMasterContentService)) as IMasterContentService;
				_packageService = host.GetService(typeof(IPackageService)) as IPackageService;

				// The processor is created before the dispatcher. The lambda reads
				// _commandProcessor each time it is called, so it always uses the current
				// processor.
				_commandProcessor = new DdrReportImplCommandProcessor(this);
				_commandDispatcher = new DdrReportImplCommandDispatcher(host.GetService(typeof(IMenuCommandService)) as IMenuCommandService, (MenuCommand => _commandProcessor.ProcessMenuCommand(MenuCommand)));

				IMenuCommandService menuService = (IMenuCommandService)host.GetService(typeof(IMenuCommandService));
				if (_menuCmdProperties == null)
				{
					_menuCmdProperties       = new MenuCommand(_designer.OnProperties, StandardCommands.Properties);
				}
				// Adds the Properties command only if the host does not already have one, which
				// avoids registering it twice.
				if (menuService.FindCommand(_menuCmdProperties.CommandID) == null)
				{
					menuService.AddCommand(_menuCmdProperties);
				}

				// Attach UndoManager
				UndoManager = new UndoManager(new UndoServiceAdapter(host));
				// Each undo stack change is reported as a report change; DetachHost removes this
				// handler and disposes the manager.
				UndoManager.Changed += OnUndoManagerChanged;
				if (RootDesignerView != null)
				{
					// These subscriptions must match the removals in DetachHost exactly, or
					// handlers would be called twice after a later attach.
					RootDesignerView.LocateDataSource += _designer.OnLocateDataSource;
					RootDesignerView.LocateCredentials += _designer.OnLocateCredentials;
					RootDesignerView.RefreshReportEvent += _designer.OnRefreshReport;
					RootDesignerView.SelectedPageChanging += FplTabController_SelectedPageChanging;
					RootDesignerView.SelectedPageChanged += FplTabController_SelectedPageChanged;
					RootDesignerView.SelectedTabChanged += TabControl_SelectedTabChanged;
				}

				// Refreshes command enablement once the new host and its services are in place.
				UpdateCommandsState();
				var coreNotificationService = host.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				if (coreNotificationService != null)
					coreNotificationService.ScaleChanged += OnScaleChanged;

				_designer.LayoutChanged += OnLayoutChanged;
			}

			private void OnLayoutChanged(object sender, LayoutChangedArgs e)
			{
				// Only a ReportLoad layout change raises the designer's report-changed
				// notification; other layout change types are ignored here.
				if (e != null && e.Type == LayoutChangeType.ReportLoad)
					_designer.OnReportChanged(Report, EventArgs.Empty);
			}

			private void OnScaleChanged(object sender, EventArgs e)
			{
				// A zoom change asks the package service to refresh command UI such as zoom
				// display; nothing happens if no package service was found.
				_packageService?.UpdateCommandUI(true);
			}

			private void OnUndoManagerChanged(object sender, EventArgs e)
			{
				_designer.OnReportChanged(Report, EventArgs.Empty);
				// Command states are invalidated so that Undo/Redo and related commands refresh
				// after each change.
				CommandStateService commandStateService = _designer.DesignerHost.GetService(typeof(CommandStateService)) as CommandStateService;
				if (commandStateService != null)
				{
					commandStateService.InvalidateCommandsState();
				}
			}

			/// <summary>
			/// Reverses AttachHost. It reads services through _designer.DesignerHost, so it must
			/// run while that host is still reachable. _resourceLocator, _fontResolver and
			/// _menuCmdProperties are kept for the next attach.
			/// </summary>
			public void DetachHost()
			{
				var coreNotificationService = _designer.DesignerHost.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				if (coreNotificationService != null)
					coreNotificationService.ScaleChanged -= OnScaleChanged;

				_designer.LayoutChanged -= OnLayoutChanged;

				// The handlers are removed before _rootDesigner is cleared below.
				if (RootDesignerView != null)
				{
					RootDesignerView.LocateDataSource -= _designer.OnLocateDataSource;
					RootDesignerView.LocateCredentials -= _designer.OnLocateCredentials;
					RootDesignerView.RefreshReportEvent -= _designer.OnRefreshReport;
					RootDesignerView.SelectedPageChanging -= FplTabController_SelectedPageChanging;
					RootDesignerView.SelectedPageChanged -= FplTabController_SelectedPageChanged;
					RootDesignerView.SelectedTabChanged -= TabControl_SelectedTabChanged;
				}

				_commandTarget = null;
				_rootDesigner = null;
				_masterContentService = null;
				// The dispatcher is disposed and dropped together with the processor it forwards
				// to.
				_commandDispatcher?.Dispose();
				_commandDispatcher = null;
				_commandProcessor = null;
				// The handler is removed before disposal so the disposed manager cannot call back
				// into this object.
				if (UndoManager != null)
				{
					UndoManager.Changed -= OnUndoManagerChanged;
					UndoManager.Dispose();
				}
				UndoManager = null;
				// Tells the designer last, after all host-bound state is cleared.
				_designer.OnDesignerHostUnload();
			}

			public void NewReport(DesignerReportType reportType)
			{
				// Only the page and RDL report kinds are accepted; any other kind throws here,
				// before GetReportType is reached.
				if (reportType != DesignerReportType.Page &&
					reportType != DesignerReportType.Rdl &&
					reportType != DesignerReportType.RdlMultiSection &&
					reportType != DesignerReportType.RdlDashboard)
					throw new ArgumentException("Specified report type not supported");

				var rt = GetReportType(reportType);
				// A new report gets the default page report title and an empty path.
				var loader = new ReportLoader((IServiceProvider)_designer._hostingServiceContainer, ActiveReports.Design.Resources.CommonResources.PageReportDefaultTitle, rt, string.Empty);
				Load(loader);
			}

			/// <summary>
			/// Maps the public report kind to the designer's internal kind, for example Rdl becomes
			/// Cpl and RdlDashboard becomes CplDashboard.
			/// </summary>
			private DdrDesigner.ReportType GetReportType(DesignerReportType designerReportType)
			{
				switch (designerReportType)
				{
					case DesignerReportType.Page:
						return DdrDesigner.ReportType.Fpl;
					case DesignerReportType.Rdl:
						return DdrDesigner.ReportType.Cpl;
					case DesignerReportType.RdlMultiSection:
						return DdrDesigner.ReportType.CplMultiSection;
					case DesignerReportType.RdlDashboard:
						return DdrDesigner.ReportType.CplDashboard;
					default:
						throw new ArgumentOutOfRangeException(nameof(designerReportType), designerReportType, null);
				}
			}

			public void Load(string fileName)
			{
				// The display name is the file name without its folder, so a path ending in
				// "\Sales.rdlx" gives "Sales.rdlx"; the full path goes to the loader.
				var loader = new ReportLoader((IServiceProvider)_designer._hostingServiceContainer, new FileInfo(fileName).Name, fileName);
				Load(loader);
			}

			public void Load(Stream stream)
			{
				// With an empty document path, the report gets the default title and a loader that
				// takes no path.
				Load(stream, string.Empty);
			}

			private void Load(Stream stream, string docPath, string reportName = null)
			{
				// The document path is recorded even when it is empty, which replaces any path
				// from an earlier stream load.
				_docPath = docPath;
				// A null or empty report name falls back to the default page report title.
				string name = string.IsNullOrEmpty(reportName) ? ActiveReports.Design.Resources.CommonResources.PageReportDefaultTitle : reportName;
				// The loader is given the path only when one was supplied.
				var loader = string.IsNullOrEmpty(docPath)? new ReportLoader((IServiceProvider)_designer._hostingServiceContainer, name, stream) : new ReportLoader((IServiceProvider)_designer._hostingServiceContainer, name, stream, docPath);
				Load(loader);
			}

			public void Load(XmlReader reader, string docPath)
			{
				// Passes a null report name, so the three-argument overload decides the title.
				Load(reader, docPath, null);
			}

		}
	}
}
