/*
 * Connects the designer's generic actions and report-loading calls to the two kinds of report
 * view. The section-report view keeps a static, lazily built table from designer actions to menu
 * command IDs, with a reverse lookup built from it. It also stores the chart-wizard autorun flag
 * in the current user's registry and can trigger the data-source command. The page/RDL view caches
 * a resource locator and font resolver until a designer host is attached. AttachHost then installs
 * those as host services and wires commands, undo tracking and view events, and DetachHost unwinds
 * this in reverse. All load overloads funnel into one that takes a prepared report document.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Export.Html.Page;
using GrapeCity.ActiveReports.Export.Text.Page;
using TextMetricsProvider = GrapeCity.ActiveReports.Drawing.Core.TextMetricsProvider;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Tools;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Design
{
	public partial class Designer : UserControl, IUIService, ArDesigner.IARDesignerService
	{
		private sealed partial class ArReportImpl : Win.Internal.IReportDesignerView
		{
			/// <summary>
			/// Builds the action-to-command table on first use and returns the same instance
			/// afterwards, so Map and ReverseMap share one dictionary.
			/// </summary>
			private static Dictionary<DesignerAction, CommandID> GetActionMap()
			{
				// A non-null table means an earlier call already built it; returning it avoids
				// rebuilding on every lookup.
				if (__actionsMap != null)
				{
					return __actionsMap;
				}

				// Several actions share one command ID here (FormatBringToFront and
				// FormatOrderBringToFront both give StandardCommands.BringToFront), so this
				// direction is many-to-one and the reverse table cannot hold every pair.
				__actionsMap = new Dictionary<DesignerAction, CommandID>
				{
					{DesignerAction.InsertGroupHF, ARMenuCommands.InsertGroupHF},
					{DesignerAction.InsertReportHF, ARMenuCommands.InsertReportHF},
					{DesignerAction.InsertPageHF, ARMenuCommands.InsertPageHF},
					{DesignerAction.EditPaste, StandardCommands.Paste},
					{DesignerAction.EditCut, StandardCommands.Cut},
					{DesignerAction.EditCopy, StandardCommands.Copy},
					{DesignerAction.EditDelete, StandardCommands.Delete},
					{DesignerAction.SelectAll, StandardCommands.SelectAll},
					{DesignerAction.FormatBorder, ARMenuCommands.FormatBorder},
					{DesignerAction.BordersNone, ARMenuCommands.NoBorder},
					{DesignerAction.BorderTop, ARMenuCommands.TopBorder},
					{DesignerAction.BorderBottom, ARMenuCommands.BottomBorder},
					{DesignerAction.BorderLeft, ARMenuCommands.LeftBorder},
					{DesignerAction.BorderRight, ARMenuCommands.RightBorder},
					{DesignerAction.BordersAll, ARMenuCommands.BordersAll},
					{DesignerAction.FormatLineColor, ARMenuCommands.BorderColor},
					{DesignerAction.EditOleObject, ARMenuCommands.EditOle},
					{DesignerAction.InsertRTFField, ARMenuCommands.InsertField},
					{DesignerAction.FormatTextAlignLeft, ARMenuCommands.LeftJustify},
					{DesignerAction.FormatTextAlignRight, ARMenuCommands.RightJustify},
					{DesignerAction.FormatTextAlignCenter, ARMenuCommands.CenterJustify},
					{DesignerAction.FormatTextAlignJustify, ARMenuCommands.FullJustify},
					{DesignerAction.FormatTextAlignTop, ARMenuCommands.TopJustify},
					{DesignerAction.FormatTextAlignBottom, ARMenuCommands.BottomJustify},
					{DesignerAction.FormatTextAlignMiddle, ARMenuCommands.MiddleJustify},
					{DesignerAction.ToggleSnapToGrid, ARMenuCommands.ToggleSnapToGrid},
					{DesignerAction.ToggleSnapToLines, ARMenuCommands.ToggleSnapToLines},
					{DesignerAction.ToggleViewGrid, ARMenuCommands.ToggleViewGrid},
					{DesignerAction.GridMode, ARMenuCommands.GridMode},
					{DesignerAction.ToggleDimensionLines, ARMenuCommands.ToggleDimensionLines},
					{DesignerAction.FormatBringToFront, StandardCommands.BringToFront},
					{DesignerAction.FormatSendToBack, StandardCommands.SendToBack},
					{DesignerAction.FormatOrderBringToFront, StandardCommands.BringToFront},
					{DesignerAction.FormatOrderSendToBack, StandardCommands.SendToBack},
					{DesignerAction.ReorderGroups, ARMenuCommands.ReorderGroups},
					{DesignerAction.EditUndo, StandardCommands.Undo},
					{DesignerAction.EditRedo, StandardCommands.Redo},
					{DesignerAction.FormatRTFBullets, ARMenuCommands.Bullets},
					{DesignerAction.FormatRTFIndent, ARMenuCommands.Indent},
					{DesignerAction.FormatRTFOutdent, ARMenuCommands.Outdent},
					{DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft},
					{DesignerAction.FormatAlignRight, StandardCommands.AlignRight},
					{DesignerAction.FormatAlignTop, StandardCommands.AlignTop},
					{DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom},
					{DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters},
					{DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters},
					{DesignerAction.FormatSizeBoth, StandardCommands.SizeToControl},
					{DesignerAction.FormatSizeSameHeight, StandardCommands.SizeToControlHeight},
					{DesignerAction.FormatSizeSameWidth, StandardCommands.SizeToControlWidth},
					{DesignerAction.FormatSpaceDecreaseHorizontal, StandardCommands.HorizSpaceDecrease},
					{DesignerAction.FormatSpaceDecreaseVertical, StandardCommands.VertSpaceDecrease},
					{DesignerAction.FormatSpaceIncreaseHorizontal, StandardCommands.HorizSpaceIncrease},
					{DesignerAction.FormatSpaceIncreaseVertical, StandardCommands.VertSpaceIncrease},
					{DesignerAction.FormatSpaceRemoveHorizontal, StandardCommands.HorizSpaceConcatenate},
					{DesignerAction.FormatSpaceRemoveVertical, StandardCommands.VertSpaceConcatenate},
					{DesignerAction.FormatSpaceEquallyHorizontal, StandardCommands.HorizSpaceMakeEqual},
					{DesignerAction.FormatSpaceEquallyVertical, StandardCommands.VertSpaceMakeEqual},
					{DesignerAction.FormatCenterHorizontally, StandardCommands.CenterHorizontally},
					{DesignerAction.FormatCenterVertically, StandardCommands.CenterVertically},
					{DesignerAction.FormatAlignToGrid, StandardCommands.AlignToGrid},
					{DesignerAction.FormatSizeToGrid, StandardCommands.SizeToGrid},
					{DesignerAction.FormatFontBold, ARMenuCommands.Bold},
					{DesignerAction.FormatFontItalic, ARMenuCommands.Italic},
					{DesignerAction.FormatFontUnderline, ARMenuCommands.Underline},
					{DesignerAction.DataSourceSetup, ARMenuCommands.ReportEditDataSource},
					{DesignerAction.FileOpen, ARMenuCommands.ReportLoadLayout},
					{DesignerAction.FileSave, ARMenuCommands.ReportSaveLayout},
					{DesignerAction.ReportSettings, ARMenuCommands.ReportEditSettings},
					{DesignerAction.FormatLockControls, StandardCommands.LockControls},
					{DesignerAction.FormatForeColor, ARMenuCommands.ForeColor},
					{DesignerAction.FormatBackColor, ARMenuCommands.BackColor},
					{DesignerAction.FormatFontSize, ARMenuCommands.FontSize},
					{DesignerAction.FormatFontName, ARMenuCommands.FontName},
					{DesignerAction.FormatStyle, ARMenuCommands.ClassName},
					{DesignerAction.ZoomIn, ARMenuCommands.ZoomIn},
					{DesignerAction.ZoomOut, ARMenuCommands.ZoomOut},
					{DesignerAction.ZoomActual, ARMenuCommands.ZoomActual},
					{DesignerAction.ZoomValue, ARMenuCommands.ZoomValue},
					{DesignerAction.MouseModeSelect, ARMenuCommands.MouseModeSelect},
					{DesignerAction.MouseModePan, ARMenuCommands.MouseModePan},
					{DesignerAction.ForeColorDlg, ARMenuCommands.ForeColorDlg},
					{DesignerAction.BackColorDlg, ARMenuCommands.BackColorDlg}
				};

				return __actionsMap;
			}

			/// <summary>
			/// Maps the specified <see cref="DesignerAction"/> to the corresponding <see cref="CommandID"/>
			/// </summary>
			/// <param name="action">The value to map</param>
			/// <returns>The corresponding <see cref="CommandID"/> or <c>null</c></returns>
			internal static CommandID Map(DesignerAction action)
			{
				// Actions absent from the table, such as ones this view has no command for,
				// produce null rather than an exception.
				if (!GetActionMap().TryGetValue(action, out var id))
				{
					return null;
				}

				return id;
			}

			/// <summary>
			/// Maps the specified <see cref="CommandID"/> to the corresponding <see cref="DesignerAction"/>
			/// </summary>
			/// <param name="commandId">The value to map</param>
			/// <returns>The corresponding <see cref="DesignerAction"/> or <c>null</c></returns>
			internal static DesignerAction? ReverseMap(CommandID commandId)
			{
				// The reverse table depends on the forward one, so it is ensured to exist before
				// the lookup.
				InitReverseActionsMap();
				if (__reverseActionsMap.TryGetValue(commandId, out var designerAction))
				{
					return designerAction;
				}

				return null;
			}

			/// <summary>
			/// Inverts the forward table once, so a command ID can be turned back into the action
			/// that raised it.
			/// </summary>
			private static void InitReverseActionsMap()
			{
				if (__reverseActionsMap != null)
				{
					return;
				}

				// Called for its side effect of filling __actionsMap, which the loop below reads
				// directly.
				GetActionMap();

				__reverseActionsMap = new Dictionary<CommandID, DesignerAction>();
				foreach (KeyValuePair<DesignerAction, CommandID> pair in __actionsMap)
				{
					// Indexer assignment rather than Add, so duplicate command IDs overwrite
					// instead of throwing. For BringToFront, whichever of its two actions is
					// enumerated later is the one ReverseMap returns.
					__reverseActionsMap[pair.Value] = pair.Key;
				}
			}

			/// <summary>
			/// Only the setter is visible outside the class; the stored value is read privately.
			/// </summary>
			internal bool EnableChartWizard
			{
				private get => _enableChartWizard;
				set
				{
					// Setting the current value again skips the registry write entirely.
					if (_enableChartWizard != value)
					{
						try
						{
							// Opens the per-user key for writing, creating it when OpenSubKey
							// returns null because the key does not exist yet.
							using (var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + Win.Internal.ProductInfo.ActiveReportsKey + "\\Windows", true) ?? Registry.CurrentUser.CreateSubKey("SOFTWARE\\" + Win.Internal.ProductInfo.ActiveReportsKey + "\\Windows"))
							{
								// Stored as 1 or 0, so true becomes 1 and false becomes 0.
								key.SetValue("AutoRunWizard", value ? 1 : 0);
							}
							// The field changes only after the registry write succeeds, so it
							// matches what was persisted.
							_enableChartWizard = value;
						}
						catch (Exception)
						{
							// Any failure to open, create or write the key disables the wizard
							// instead of keeping a value that was not saved.
							_enableChartWizard = false;
						}
					}
				}
			}

			public string ReportDisplayName => _reportDisplayName;

			/// <inheritdoc cref="IARDesignerService.RunDataWizard" />
			public void RunDataWizard()
			{
				// With no designer host or no menu command service, mcs is null and the call below
				// does nothing.
				var mcs = (IMenuCommandService)_designer.DesignerHost?.GetService(typeof(IMenuCommandService));
				// GlobalInvoke runs the same data-source editing command that
				// DesignerAction.DataSourceSetup maps to, so both paths behave alike.
				mcs?.GlobalInvoke(ARMenuCommands.ReportEditDataSource);
			}
		}

		/// <summary>
		/// Container for root components of PageReport and Rdl documents
		/// </summary>
		internal sealed partial class DdrReportImpl : Win.Internal.IReportDesignerView
		{
			/// <summary>
			/// The owning Designer control, used to reach its host, settings and the callbacks
			/// raised on report changes.
			/// </summary>
			private readonly Designer _designer;
			/// <summary>
			/// Cleared in DetachHost together with the other per-host state.
			/// </summary>
			private Win.Internal.ICommandHandler _commandTarget;

			/// <summary>
			/// Set from the host's root component in AttachHost and cleared in DetachHost. Many
			/// members below check it for null to tell whether a host is attached.
			/// </summary>
			private ReportDefinitionDesigner _rootDesigner;
			public ReportDefinitionDesigner RootDesigner => _rootDesigner;

			/// <summary>
			/// Cached so a locator assigned before a host exists can be applied when AttachHost
			/// runs.
			/// </summary>
			private ResourceLocator _resourceLocator;
			/// <summary>
			/// Cached for the same reason as _resourceLocator: AttachHost applies it once a root
			/// designer exists.
			/// </summary>
			private IFontResolver _fontResolver;
			private IPackageService _packageService;
			private IMasterContentService _masterContentService;

			/// <summary>
			/// Created per host in AttachHost and disposed in DetachHost.
			/// </summary>
			private ArDesigner.ReportDesigner.MenuCommandDispatcherBase _commandDispatcher;

			/// <summary>
			/// Created in AttachHost. The dispatcher's callback reads this field each time it runs,
			/// so a processor assigned through the test property takes effect without rebuilding
			/// the dispatcher.
			/// </summary>
			private ArDesigner.CommandProcessors.ICommandProcessor _commandProcessor;

			internal ArDesigner.CommandProcessors.ICommandProcessor FOR_TEST_ONLY_CommandProcessor
			{
				get { return _commandProcessor; }
				set { _commandProcessor = value; }
			}

			/// <summary>
			/// Created once and kept across attach/detach cycles, so every host gets the same
			/// Properties command object.
			/// </summary>
			private MenuCommand _menuCmdProperties;

			/// <summary>
			/// Static, so all instances share the lazily built action tables.
			/// </summary>
			private static IDictionary<DesignerAction, CommandID> __actionsMap;
			private static IDictionary<CommandID, DesignerAction> __reverseActionsMap;

			/// <summary>
			/// Recorded by the stream-based load from the path it was given; empty when a bare
			/// stream was loaded.
			/// </summary>
			private string _docPath;
			private readonly Win.Internal.ILockableControls _designerSettings;

			private Action reloadReportHandler;

			public DdrReportImpl(Designer designer, Win.Internal.ILockableControls designerSettings)
			{
				_designer = designer;
				_designerSettings = designerSettings;
			}

			/// <summary>
			/// Copies the Designer's tab and preview/script switches onto the current view. Each
			/// setter ignores the call when no view exists.
			/// </summary>
			private void SetTabButtonsVisibility()
			{
				SetReportTabsVisible(_designer.ReportTabsVisible);
				SetEnablePreview(_designer.EnablePreview);
				SetEnableScripting(_designer.EnableScripting);
			}

			/// <summary>
			/// Each of these setters is a no-op when there is no root view, so they can be called
			/// before a host is attached without failing.
			/// </summary>
			public void SetEnablePreview(bool visible)
			{
				if (RootDesignerView != null)
				{
					RootDesignerView.PreviewTabVisible = visible;
				}
			}

			public void SetEnableScripting(bool visible)
			{
				if (RootDesignerView != null)
				{
					RootDesignerView.ScriptTabVisible = visible;
				}
			}

			public void SetReportTabsVisible(bool visible)
			{
				if (RootDesignerView != null)
				{
					RootDesignerView.ReportTabsVisible = visible;
				}
			}

			public void SetReportTabsPanelVisible(bool visible)
			{
				if (RootDesignerView != null)
				{
					RootDesignerView.ReportTabsPanelVisible = visible;
				}
			}


			public object Report
			{
				// Null until a host is attached, because the report comes from the root designer.
				get => _rootDesigner == null ? null : _rootDesigner.PageReport;
			}

			/// <summary>
			/// The getter reads the report's locator, not the cached field, so before AttachHost it
			/// returns null even after a value was set.
			/// </summary>
			public ResourceLocator ResourceLocator
			{
				get => _rootDesigner == null ? null : _rootDesigner.PageReport.ResourceLocator;
				set
				{
					if (value == null)
					{
						// Null is rejected because the cached value is later installed
						// unconditionally as a host service.
						throw new ArgumentNullException();
					}

					_resourceLocator = value;
					// Without a root designer the value is only cached; AttachHost applies it
					// later.
					if (_rootDesigner == null)
					{
						return;
					}
					InitResourcesLocator(value);
				}
			}

			/// <summary>
			/// Assigns the locator to the report and registers it as the host's ResourceLocator
			/// service. An existing registration is removed first so the add replaces it instead of
			/// colliding with it.
			/// </summary>
			private void InitResourcesLocator(ResourceLocator resourceLocator)
			{
				_rootDesigner.PageReport.ResourceLocator = resourceLocator;
				// A designer without a host still gets the locator on the report; only the service
				// registration is skipped.
				if (_rootDesigner.DesignerHost == null)
				{
					return;
				}
				if (_rootDesigner.DesignerHost.GetService(typeof(ResourceLocator)) != null)
				{
					((IServiceContainer)_rootDesigner.DesignerHost).RemoveService(typeof(ResourceLocator));
				}
				((IServiceContainer)_rootDesigner.DesignerHost).AddService(typeof(ResourceLocator), resourceLocator);
			}

			/// <summary>
			/// Follows the same pattern as ResourceLocator: the getter returns null before a host
			/// is attached, the setter rejects null, and the value is cached until a root designer
			/// exists.
			/// </summary>
			public IFontResolver FontResolver
			{
				get => _rootDesigner == null ? null : _rootDesigner.PageReport.FontResolver;
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException();
					}

					_fontResolver = value;
					if (_rootDesigner == null)
					{
						return;
					}
					InitFontResoler(value);
				}
			}

			/// <summary>
			/// Gives the report the resolver and rebuilds the two host services that measure text,
			/// so layout measurement uses the new fonts.
			/// </summary>
			private void InitFontResoler(IFontResolver fontResolver)
			{
				_rootDesigner.PageReport.FontResolver = fontResolver;
				if (_rootDesigner.DesignerHost == null)
				{
					return;
				}
				if (_rootDesigner.DesignerHost.GetService(typeof(IFontsFactory)) != null)
				{
					((IServiceContainer)_rootDesigner.DesignerHost).RemoveService(typeof(IFontsFactory));
				}
				// The factory is created before the metrics provider because the provider below is
				// built on top of it.
				var fontsFactory = new FontsFactoryAdapter(fontResolver);
				((IServiceContainer)_rootDesigner.DesignerHost).AddService(typeof(IFontsFactory), fontsFactory);
				if (_rootDesigner.DesignerHost.GetService(typeof(ITextMetricsProvider)) != null)
				{
					((IServiceContainer)_rootDesigner.DesignerHost).RemoveService(typeof(ITextMetricsProvider));
				}
				// Line-breaking settings come from the global configuration, so text metrics
				// follow the configured culture rules, not the resolver.
				var culture = GlobalServices.Instance.EnsureConfigurationManager().GetLineBreaking();
				((IServiceContainer)_rootDesigner.DesignerHost).AddService(typeof(ITextMetricsProvider), new TextMetricsProvider(fontsFactory, new TextMetricsProvider.TextSettings {LineBreaking = culture}));
			}

			public UndoManager UndoManager
			{
				get;
				private set;
			}

			public void UpdateToolbox()
			{
				// A report that is not a PageReport reaches UpdateToolbox as null through the as
				// cast.
				RootDesignerView?.UpdateToolbox(Report as PageReport);
			}

			/// <summary>
			/// Binds this view to a newly loaded designer host. The cast throws if the root
			/// component's designer is not a ReportDefinitionDesigner.
			/// </summary>
			public void AttachHost(IDesignerHost host)
			{
				_rootDesigner = (ReportDefinitionDesigner)host.GetDesigner(host.RootComponent);

				// Applies values assigned before any host existed, which the property setters
				// could only cache.
				if (_resourceLocator != null)
				{
					InitResourcesLocator(_resourceLocator);
				}

				if (_fontResolver != null)
				{
					InitFontResoler(_fontResolver);
				}

				_masterContentService = host.GetService(typeof(IMasterContentService)) as IMasterContentService;
				_packageService = host.GetService(typeof(IPackageService)) as IPackageService;

				// The processor must exist before the dispatcher is used, because the dispatcher
				// forwards every menu command to it.
				_commandProcessor = new DdrReportImplCommandProcessor(this);

				_commandDispatcher = new DdrReportImplCommandDispatcher(
					host.GetService(typeof(IMenuCommandService)) as IMenuCommandService,
					(d) => _commandProcessor.ProcessMenuCommand(d));

				var mcs = (IMenuCommandService) host.GetService(typeof(IMenuCommandService));
				{
					// Reused across hosts, so only the first attach creates it.
					if (_menuCmdProperties == null)
					{
						_menuCmdProperties = new MenuCommand(_designer.OnProperties, StandardCommands.Properties);
					}
					// Checked first so the Properties command is added once even if the host
					// already has one with this ID.
					if (mcs.FindCommand(_menuCmdProperties.CommandID) == null)
					{
						mcs.AddCommand(_menuCmdProperties);
					}
				}

				// Wraps the host's undo tracking. Its Changed event drives report-changed
				// notifications and refreshes command states.
				UndoManager = new UndoManager(new Win.Internal.UndoManager(host));
				UndoManager.Changed += OnUndoManagerChanged;

				// These subscriptions are removed one by one in DetachHost, so any handler added
				// here needs a matching removal there.
				if (RootDesignerView != null)
				{
					RootDesignerView.LocateDataSource += _designer.OnLocateDataSource;
					RootDesignerView.LocateCredentials += _designer.OnLocateCredentials;
					RootDesignerView.RefreshReportEvent += _designer.OnRefreshReport;
					RootDesignerView.SelectedPageChanging += FplTabController_SelectedPageChanging;
					RootDesignerView.SelectedPageChanged += FplTabController_SelectedPageChanged;
					RootDesignerView.SelectedTabChanged += TabControl_SelectedTabChanged;
				}

				UpdateCommandsState();

				// The scale notification service is optional; without it, zoom changes do not
				// refresh command UI.
				var scaleChangeService = host.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				if (scaleChangeService != null)
				{
					scaleChangeService.ScaleChanged += OnScaleChanged;
				}

				_designer.LayoutChanged += OnLayoutChanged;
			}

			/// <summary>
			/// Only a layout change of type ReportLoad is passed on as a report change; other
			/// change types and null arguments are ignored.
			/// </summary>
			private void OnLayoutChanged(object sender, LayoutChangedArgs args)
			{
				if (args == null)
				{
					return;
				}
				if (args.Type == LayoutChangeType.ReportLoad)
				{
					_designer.OnReportChanged(Report, EventArgs.Empty);
				}
			}

			/// <summary>
			/// Refreshes command UI after a scale change, when a package service was found on the
			/// host.
			/// </summary>
			private void OnScaleChanged(object sender, EventArgs e)
			{
				if (_packageService != null)
				{
					_packageService.UpdateCommandUI(true);
				}
			}

			private void OnUndoManagerChanged(object sender, EventArgs e)
			{
				// Every undo-stack change, including undo and redo themselves, is reported as a
				// report modification.
				_designer.OnReportChanged(Report, System.EventArgs.Empty);
				// Update undo and redo commands state
				var menu = (ICommandsStateNotifier)_designer.DesignerHost.GetService(typeof(ICommandsStateNotifier));
				menu?.InvalidateCommandsState();
			}

			/// <summary>
			/// Reverses AttachHost. It reads services from the Designer's current host, not from a
			/// parameter, so it has to run while that host is still reachable.
			/// </summary>
			public void DetachHost()
			{
				var scaleChangeService = _designer.DesignerHost.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				if (scaleChangeService != null)
				{
					scaleChangeService.ScaleChanged -= OnScaleChanged;
				}

				_designer.LayoutChanged -= OnLayoutChanged;

				if (RootDesignerView != null)
				{
					RootDesignerView.LocateDataSource -= _designer.OnLocateDataSource;
					RootDesignerView.LocateCredentials -= _designer.OnLocateCredentials;
					RootDesignerView.RefreshReportEvent -= _designer.OnRefreshReport;
					RootDesignerView.SelectedPageChanging -= FplTabController_SelectedPageChanging;
					RootDesignerView.SelectedPageChanged -= FplTabController_SelectedPageChanged;
					RootDesignerView.SelectedTabChanged -= TabControl_SelectedTabChanged;
				}

				// Per-host references are cleared so a later AttachHost starts from a fresh
				// processor, dispatcher and undo manager.
				_commandTarget = null;
				_rootDesigner = null;
				_masterContentService = null;

				_commandDispatcher?.Dispose();
				_commandDispatcher = null;

				_commandProcessor = null;

				// The handler is removed before disposal so a late Changed event cannot report a
				// change for a host that is gone.
				if (UndoManager != null)
				{
					UndoManager.Changed -= OnUndoManagerChanged;
					UndoManager.Dispose();
				}

				UndoManager = null;

				// Called last, after all per-host wiring has been removed.
				_designer.OnDesignerHostUnload();
			}

			public void NewReport(DesignerReportType designerReportType)
			{
				// Only the page and three RDL layouts are accepted; any other report type throws
				// before a document is created.
				if (designerReportType != DesignerReportType.Page
					&& designerReportType != DesignerReportType.Rdl
					&& designerReportType != DesignerReportType.RdlMultiSection
					&& designerReportType != DesignerReportType.RdlDashboard)
				{
					throw new ArgumentException("Specified report type not supported");
				}

				var reportType = GetReportType(designerReportType);

				// A new report gets the default title and an empty path, so it is not tied to any
				// file. _reportDisplayName is not updated here.
				var loader = new Win.Internal.ReportDocument(_designer._hostingServiceContainer, Resources.CommonResources.PageReportDefaultTitle, reportType, string.Empty);

				Load(loader);
			}

			/// <summary>
			/// Maps the public report type to the internal layout kind: Page to Fpl, Rdl to Cpl,
			/// RdlMultiSection to CplMultiSection, RdlDashboard to CplDashboard.
			/// </summary>
			private ReportType GetReportType(DesignerReportType designerReportType)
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

			/// <summary>
			/// Set only by the Load overloads; NewReport leaves the previous value in place.
			/// </summary>
			private string _reportDisplayName;

			/// <summary>The caption the loaded report was given: its file name, or the title passed with a stream.</summary>
			public string ReportDisplayName => _reportDisplayName;

			public void Load(string loadPath)
			{
				// Only the file-name part is kept, so a path ending in "\reports\Sales.rdlx" gives
				// "Sales.rdlx".
				_reportDisplayName = new FileInfo(loadPath).Name;
				var loader = new Win.Internal.ReportDocument(_designer._hostingServiceContainer, _reportDisplayName, loadPath);
				Load(loader);
			}

			public void Load(Stream stream)
			{
				// An empty path means the document is built from the stream alone, with no file
				// location.
				Load(stream, string.Empty);
			}

			/// <summary>
			/// Shared by the stream and XML overloads. A missing title falls back to the default
			/// caption, and a non-empty path is passed on so the document keeps its location.
			/// </summary>
			private void Load(Stream stream, string path, string title = null)
			{
				_docPath = path;

				var caption = string.IsNullOrEmpty(title) ? Resources.CommonResources.PageReportDefaultTitle : title;
				_reportDisplayName = caption;
				var loader = string.IsNullOrEmpty(path)
					? new Win.Internal.ReportDocument(_designer._hostingServiceContainer, caption, stream)
					: new Win.Internal.ReportDocument(_designer._hostingServiceContainer, caption, stream, path);

				Load(loader);
			}

			public void Load(XmlReader stream, string path)
			{
				Load(stream, path, null);
			}

			public void Load(XmlReader stream, string path, string title)
			{
				// PreserveWhitespace keeps the layout's whitespace exactly as read instead of
				// normalizing it.
				var doc = new XmlDocument {PreserveWhitespace = true};

				doc.Load(stream);

				// The XML is re-serialized into memory because the loader accepts a stream, not a
				// reader.
				var ms = new MemoryStream();
				doc.Save(ms);
				// Rewound so the loader reads from the first byte rather than the end the save
				// left behind.
				ms.Position = 0;

				Load(ms, path, title);
			}

			public void SaveReport(string saveToFileName)
			{
				if (_rootDesigner != null)
				{
					// Ending in-place editing first makes pending edits part of the model before
					// the loader writes it.
					_rootDesigner.ExitEditModeImmediately();
				}

				Loader.Save(saveToFileName);
			}

			public void SaveReport(Stream stream)
			{
				if (stream == null)
				{
					throw new ArgumentNullException(nameof(stream));
				}

				if (_rootDesigner != null)
				{
					_rootDesigner.ExitEditModeImmediately();
				}

				Loader.Save(stream);
			}

			public void SaveReport(XmlWriter writer)
			{
				if (writer == null)
				{
					throw new ArgumentNullException(nameof(writer));
				}

				// The report is first serialized to memory so it can be parsed and rewritten
				// through the caller's XmlWriter.
				var ms = new MemoryStream();
				SaveReport(ms);

				// no data - no need to serialize empty stream
				if (ms.Length == 0)
				{
					return;
				}

				// Rewound so parsing starts at the beginning of what SaveReport just wrote.
				ms.Position = 0;
				var doc = new XmlDocument {PreserveWhitespace = true};
				// Passing false turns off byte-order-mark detection, so the reader uses its
				// default UTF-8 decoding.
				doc.Load(new StreamReader(ms, false));

				doc.Save(writer);
			}

			/// <summary>
			/// Flushes the loader's pending state first, then ends in-place editing. Either step is
			/// skipped when its object is absent.
			/// </summary>
			public void ExitEditModeImmediately()
			{
				if (Loader != null)
				{
					Loader.ForceFlushBeforeVsSave();
				}

				if (_rootDesigner != null)
				{
					_rootDesigner.ExitEditModeImmediately();
				}
			}
		}
	}
}
