/*
 * Connects the report designer's command, data-source and page-report layers. ArReportImpl keeps a
 * static two-way table between DesignerAction values and menu CommandIDs, built lazily and shared
 * by all instances. It stores the chart-wizard choice in the current user's registry, and runs the
 * data-source command through the host's menu command service. DesignerDataSourceLocator passes
 * locate requests back to the Designer. DdrReportImpl is inert until AttachHost binds it to an
 * IDesignerHost: a resource locator or font resolver set earlier is only stored and is applied
 * there. DetachHost undoes that wiring, and NewReport and the Load overloads build a ReportLoader
 * and hand it to the loader overload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Data;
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
	/// <summary>
	/// Provides end-users with capabilities to work with unbound report(Section Report &amp; Page Report). 
	/// </summary>
	public partial class Designer : UserControl, IUIService, ArDesigner.IARDesignerService
	{
		private sealed partial class ArReportImpl : Win.Internal.IReportDesignerView
		{
			/// <summary>
			/// Builds the action table on the first call and caches it in the static field, so
			/// later calls and ReverseMap reuse the same instance.
			/// </summary>
			private static Dictionary<DesignerAction, CommandID> GetActionMap()
			{
				if (__actionsMap != null)
					return __actionsMap;
				// FormatBringToFront and FormatOrderBringToFront both map to
				// StandardCommands.BringToFront, and the two SendToBack actions share
				// StandardCommands.SendToBack, so forward lookups are distinct but each shared
				// command has only one entry when reversed.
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
					{ DesignerAction.FormatBorder, ARMenuCommands.FormatBorder},
					{ DesignerAction.BordersNone, ARMenuCommands.NoBorder},
					{ DesignerAction.BorderTop, ARMenuCommands.TopBorder},
					{ DesignerAction.BorderBottom, ARMenuCommands.BottomBorder},
					{ DesignerAction.BorderLeft, ARMenuCommands.LeftBorder},
					{ DesignerAction.BorderRight, ARMenuCommands.RightBorder},
					{ DesignerAction.BordersAll, ARMenuCommands.BordersAll},
					{ DesignerAction.FormatLineColor, ARMenuCommands.BorderColor},
					{ DesignerAction.EditOleObject, ARMenuCommands.EditOle},
					{ DesignerAction.InsertRTFField, ARMenuCommands.InsertField},
					{ DesignerAction.FormatTextAlignLeft, ARMenuCommands.LeftJustify},
					{ DesignerAction.FormatTextAlignRight, ARMenuCommands.RightJustify},
					{ DesignerAction.FormatTextAlignCenter, ARMenuCommands.CenterJustify},
					{ DesignerAction.FormatTextAlignJustify, ARMenuCommands.FullJustify},
					{ DesignerAction.FormatTextAlignTop, ARMenuCommands.TopJustify},
					{ DesignerAction.FormatTextAlignBottom, ARMenuCommands.BottomJustify},
					{ DesignerAction.FormatTextAlignMiddle, ARMenuCommands.MiddleJustify},
					{ DesignerAction.ToggleSnapToGrid, ARMenuCommands.ToggleSnapToGrid},
					{ DesignerAction.ToggleSnapToLines, ARMenuCommands.ToggleSnapToLines},
					{ DesignerAction.ToggleViewGrid, ARMenuCommands.ToggleViewGrid},
					{ DesignerAction.GridMode, ARMenuCommands.GridMode},
					{ DesignerAction.ToggleDimensionLines, ARMenuCommands.ToggleDimensionLines},
					{ DesignerAction.FormatBringToFront, StandardCommands.BringToFront},
					{ DesignerAction.FormatSendToBack, StandardCommands.SendToBack},
					{ DesignerAction.FormatOrderBringToFront, StandardCommands.BringToFront},
					{ DesignerAction.FormatOrderSendToBack, StandardCommands.SendToBack},
					{ DesignerAction.ReorderGroups, ARMenuCommands.ReorderGroups},
					{ DesignerAction.EditUndo, StandardCommands.Undo},
					{ DesignerAction.EditRedo, StandardCommands.Redo},
					{ DesignerAction.FormatRTFBullets, ARMenuCommands.Bullets},
					{ DesignerAction.FormatRTFIndent, ARMenuCommands.Indent},
					{ DesignerAction.FormatRTFOutdent, ARMenuCommands.Outdent},
					{ DesignerAction.FormatAlignLeft, StandardCommands.AlignLeft},
					{ DesignerAction.FormatAlignRight, StandardCommands.AlignRight},
					{ DesignerAction.FormatAlignTop, StandardCommands.AlignTop},
					{ DesignerAction.FormatAlignBottom, StandardCommands.AlignBottom},
					{ DesignerAction.FormatAlignCenter, StandardCommands.AlignVerticalCenters},
					{ DesignerAction.FormatAlignMiddle, StandardCommands.AlignHorizontalCenters},
					{ DesignerAction.FormatSizeBoth, StandardCommands.SizeToControl},
					{ DesignerAction.FormatSizeSameHeight, StandardCommands.SizeToControlHeight},
					{ DesignerAction.FormatSizeSameWidth, StandardCommands.SizeToControlWidth},
					{ DesignerAction.FormatSpaceDecreaseHorizontal, StandardCommands.HorizSpaceDecrease},
					{ DesignerAction.FormatSpaceDecreaseVertical, StandardCommands.VertSpaceDecrease},
					{ DesignerAction.FormatSpaceIncreaseHorizontal, StandardCommands.HorizSpaceIncrease},
					{ DesignerAction.FormatSpaceIncreaseVertical, StandardCommands.VertSpaceIncrease},
					{ DesignerAction.FormatSpaceRemoveHorizontal, StandardCommands.HorizSpaceConcatenate},
					{ DesignerAction.FormatSpaceRemoveVertical, StandardCommands.VertSpaceConcatenate},
					{ DesignerAction.FormatSpaceEquallyHorizontal, StandardCommands.HorizSpaceMakeEqual},
					{ DesignerAction.FormatSpaceEquallyVertical, StandardCommands.VertSpaceMakeEqual},
					{ DesignerAction.FormatCenterHorizontally, StandardCommands.CenterHorizontally},
					{ DesignerAction.FormatCenterVertically, StandardCommands.CenterVertically},
					{ DesignerAction.FormatAlignToGrid, StandardCommands.AlignToGrid},
					{ DesignerAction.FormatSizeToGrid, StandardCommands.SizeToGrid},
					{ DesignerAction.FormatFontBold, ARMenuCommands.Bold},
					{ DesignerAction.FormatFontItalic, ARMenuCommands.Italic},
					{ DesignerAction.FormatFontUnderline, ARMenuCommands.Underline},
					{ DesignerAction.DataSourceSetup, ARMenuCommands.ReportEditDataSource},
					{ DesignerAction.FileOpen, ARMenuCommands.ReportLoadLayout},
					{ DesignerAction.FileSave, ARMenuCommands.ReportSaveLayout},
					{ DesignerAction.ReportSettings, ARMenuCommands.ReportEditSettings},
					{ DesignerAction.FormatLockControls, StandardCommands.LockControls},
					{ DesignerAction.FormatForeColor, ARMenuCommands.ForeColor},
					{ DesignerAction.FormatBackColor, ARMenuCommands.BackColor},
					{ DesignerAction.FormatFontSize, ARMenuCommands.FontSize},
					{ DesignerAction.FormatFontName, ARMenuCommands.FontName},
					{ DesignerAction.FormatStyle, ARMenuCommands.ClassName},
					{ DesignerAction.ZoomIn, ARMenuCommands.ZoomIn},
					{ DesignerAction.ZoomOut, ARMenuCommands.ZoomOut},
					{ DesignerAction.ZoomActual, ARMenuCommands.ZoomActual},
					{ DesignerAction.ZoomValue, ARMenuCommands.ZoomValue},
					{ DesignerAction.MouseModeSelect, ARMenuCommands.MouseModeSelect},
					{ DesignerAction.MouseModePan, ARMenuCommands.MouseModePan},
					{ DesignerAction.MouseModeMarqueeZoom, ARMenuCommands.MouseModeMarqueeZoom},
					{ DesignerAction.ForeColorDlg, ARMenuCommands.ForeColorDlg},
					{ DesignerAction.BackColorDlg, ARMenuCommands.BackColorDlg},
				};
				return __actionsMap;
			}


			/// <summary>
			/// Returns null for any action not listed in the table rather than throwing, so callers
			/// must check the result before using it as a command.
			/// </summary>
			internal static CommandID Map(DesignerAction action)
			{
				return GetActionMap().TryGetValue(action, out CommandID command) ? command : null;
			}

			/// <summary>
			/// Builds the reverse table on first use; an unknown CommandID yields null instead of a
			/// DesignerAction.
			/// </summary>
			internal static DesignerAction? ReverseMap(CommandID commandId)
			{
				InitReverseActionsMap();
				return __reverseActionsMap.TryGetValue(commandId, out var action) ? action : (DesignerAction?)null;
			}

			private static void InitReverseActionsMap()
			{
				if (__reverseActionsMap != null)
					return;
				// Called only for its side effect of filling __actionsMap, since the loop below
				// enumerates that field directly and it is still null if Map was never called.
				GetActionMap();
				__reverseActionsMap = new Dictionary<CommandID, DesignerAction>();
				foreach (var item in __actionsMap)
				{
					// The indexer is used instead of Add so that the shared BringToFront and
					// SendToBack commands overwrite the earlier action instead of throwing on a
					// duplicate key; whichever action is enumerated last is the one ReverseMap
					// returns.
					__reverseActionsMap[item.Value] = item.Key;
				}
			}

			/// <summary>
			/// Gets or set whether or not Chart Wizard should be opened after drawing chart in Report.
			/// </summary>
			internal bool EnableChartWizard
			{
				// Only this class can read the flag; other code may set it but not query it.
				private get => _enableChartWizard;
				set
				{
					// Skips the registry write when the value is unchanged.
					if (_enableChartWizard == value)
						return;
					try
					{
						// Opens the Windows subkey under the current user for writing and falls
						// back to creating it when OpenSubKey returns null because the key does
						// not exist yet.
						using (var subKey = Registry.CurrentUser.OpenSubKey(
								$@"SOFTWARE\{Win.Internal.ActiveReportsRegistry.ActiveReportsKey}\Windows",
								true) ??
							Registry.CurrentUser.CreateSubKey($@"SOFTWARE\{Win.Internal.ActiveReportsRegistry.ActiveReportsKey}\Windows"))
						{
							// An int argument stores a DWORD of 1 or 0 rather than a string.
							subKey.SetValue("AutoRunWizard", value ? 1 : 0);
						}

						// The cached flag changes only after the registry write has succeeded.
						_enableChartWizard = value;
					}
					catch (Exception)
					{
						// Any failure to open, create or write the key turns the wizard off, even
						// when true was requested.
						_enableChartWizard = false;
					}
				}
			}

			public string ReportDisplayName
			{
				get
				{
					return _reportDisplayName;
				}
			}

			public void RunDataWizard()
			{
				// Does nothing while no designer host is loaded.
				if (_designer.DesignerHost == null)
					return;
				var menuCommandService = (IMenuCommandService)_designer.DesignerHost.GetService(typeof(IMenuCommandService));
				// Invokes ReportEditDataSource, the same command the map assigns to
				// DesignerAction.DataSourceSetup; a host without a menu command service makes this
				// a no-op.
				menuCommandService?.GlobalInvoke(ARMenuCommands.ReportEditDataSource);
			}
		}


		/// <summary>
		/// Provides data source locator for designer.
		/// </summary>
		private class DesignerDataSourceLocator : IDataSourceLocator
		{
			private Designer designer;

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="designer"></param>
			public DesignerDataSourceLocator(Designer designer)
			{
				this.designer = designer;
			}

			public void LocateDataSource(LocateDataSourceEventArgs args)
			{
				// Passes this locator as the sender, so the Designer's handler receives the
				// request exactly as if it came from the designer view.
				designer.OnLocateDataSource(this, args);
			}

			public PageReportModel.Report Report
			{
				get
				{
					// Yields null when the Designer holds no report or holds one that is not a
					// PageReport, such as a section report.
					var pageReport = designer.Report as PageReport;
					return pageReport?.Report;
				}
			}
		}

		#region DDR Implementation
		internal sealed partial class DdrReportImpl : IReportDesignerView
		{
			public ReportDefinitionDesigner RootDesigner
			{
				get
				{
					return _rootDesigner;
				}
			}

			private readonly Designer _designer;
			private ICommandTarget _commandTarget;
			private ReportDefinitionDesigner _rootDesigner;
			private ResourceLocator _resourceLocator;
			private IFontResolver _fontResolver;
			private IPackageService _packageService;
			private IMasterContentService _masterContentService;
			private MenuCommandDispatcherBase _commandDispatcher;
			private ICommandProcessor _commandProcessor;
			private MenuCommand _menuCmdProperties;

			/// <summary>
			/// These static tables are shared by every DdrReportImpl instance, separate from the
			/// ArReportImpl tables.
			/// </summary>
			private static IDictionary<DesignerAction, CommandID> __actionsMap;
			private static IDictionary<CommandID, DesignerAction> __reverseActionsMap;
			private string _docPath;
			private readonly DesignerSettings _designerSettings;
			private Action deferredAction;
			/// <summary>
			/// Allows the command processor to be replaced; AttachHost creates a new processor, so
			/// a value set before attaching is overwritten.
			/// </summary>
			internal ICommandProcessor FOR_TEST_ONLY_CommandProcessor
			{
				get
				{
					return _commandProcessor;
				}
				set
				{
					_commandProcessor = value;
				}
			}

			/// <summary>
			/// Only stores its arguments; all host services are bound later by AttachHost.
			/// </summary>
			public DdrReportImpl(Designer designer, DesignerSettings designerSettings)
			{
				_designer = designer;
				_designerSettings = designerSettings;
			}

			/// <summary>
			/// Copies the Designer's current tab flags to the view; each setter below ignores the
			/// call while RootDesignerView is null.
			/// </summary>
			private void SetTabButtonsVisibility()
			{
				SetReportTabsVisible(_designer.ReportTabsVisible);
				SetEnablePreview(_designer.EnablePreview);
				SetEnableScripting(_designer.EnableScripting);
			}

			public void SetEnablePreview(bool value)
			{
				if (RootDesignerView != null)
					RootDesignerView.PreviewTabVisible = value;
			}

			public void SetEnableScripting(bool value)
			{
				if (RootDesignerView != null)
					RootDesignerView.ScriptTabVisible = value;
			}

			public void SetReportTabsVisible(bool value)
			{
				if (RootDesignerView != null)
					RootDesignerView.ReportTabsVisible = value;
			}

			public void SetReportTabsPanelVisible(bool value)
			{
				if (RootDesignerView != null)
					RootDesignerView.ReportTabsPanelVisible = value;
			}

			public object Report
			{
				get
				{
					// Null before AttachHost and again after DetachHost clears the root designer.
					return _rootDesigner?.PageReport;
				}
			}

			public ResourceLocator ResourceLocator
			{
				get
				{
					// Reads from the attached page report, not from _resourceLocator, so before
					// AttachHost this returns null even after a locator has been set.
					return _rootDesigner?.PageReport.ResourceLocator;
				}
				set
				{
					// Null is rejected. Otherwise the locator is kept in a field so AttachHost can
					// apply it when no root designer exists yet.
					if (value == null)
						throw new ArgumentNullException();
					this._resourceLocator = value;
					if (_rootDesigner == null)
						return;

					InitResourcesLocator(value);
				}
			}

			/// <summary>
			/// Puts the locator on the page report and also registers it as a host service; an
			/// existing ResourceLocator service is removed first so the new one replaces it rather
			/// than being added twice.
			/// </summary>
			private void InitResourcesLocator(ResourceLocator locator)
			{
				_rootDesigner.PageReport.ResourceLocator = locator;
				if (_rootDesigner.DesignerHost == null)
					return;
				if (_rootDesigner.DesignerHost.GetService(typeof(ResourceLocator)) != null)
					_rootDesigner.DesignerHost
						.RemoveService(typeof(ResourceLocator));
				_rootDesigner.DesignerHost
					.AddService(typeof(ResourceLocator), locator);
			}

			public IFontResolver FontResolver
			{
				get
				{
					// Like ResourceLocator, this reflects the attached page report and is null
					// before AttachHost.
					return _rootDesigner?.PageReport.FontResolver;
				}
				set
				{
					if (value == null)
						throw new ArgumentNullException();
					this._fontResolver = value;
					if (_rootDesigner == null)
						return;

					InitFontResoler(value);
				}
			}

			/// <summary>
			/// Rebuilds two dependent host services from one resolver: an IFontsFactory adapter,
			/// and an ITextMetricsProvider that uses that same factory with line breaking from the
			/// configuration manager. The factory must be created first because the metrics
			/// provider is built on it.
			/// </summary>
			private void InitFontResoler(IFontResolver fontResolver)
			{
				_rootDesigner.PageReport.FontResolver = fontResolver;
				if (_rootDesigner.DesignerHost == null)
					return;
				if (_rootDesigner.DesignerHost.GetService(typeof(IFontsFactory)) != null)
					_rootDesigner.DesignerHost
						.RemoveService(typeof(IFontsFactory));
				var fontsFactory = new FontsFactoryAdapter(fontResolver);
				_rootDesigner.DesignerHost
					.AddService(typeof(IFontsFactory), fontsFactory);

				if (_rootDesigner.DesignerHost.GetService(typeof(ITextMetricsProvider)) != null)
					_rootDesigner.DesignerHost
						.RemoveService(typeof(ITextMetricsProvider));
				var configurationManager = GrapeCity.ActiveReports.Design.Tools.GlobalServicesExtensions.EnsureConfigurationManager(GlobalServices.Instance, null);
				_rootDesigner.DesignerHost
					.AddService(typeof(ITextMetricsProvider), new TextMetricsProvider(fontsFactory,
						new TextMetricsProvider.TextSettings
						{
							LineBreaking = configurationManager.GetLineBreaking(),
						}));
			}

			/// <summary>
			/// Recreated on every AttachHost and set to null by DetachHost.
			/// </summary>
			public UndoManager UndoManager
			{
				get;
				private set;
			}

			public void UpdateToolbox()
			{
				// Passes null when the loaded report is not a PageReport.
				RootDesignerView?.UpdateToolbox(Report as PageReport);
			}

			public void AttachHost(IDesignerHost host)
			{
				// The cast throws InvalidCastException if the host's root designer is not a
				// ReportDefinitionDesigner, so this host must be created for a page report.
				_rootDesigner = (ReportDefinitionDesigner)host.GetDesigner(host.RootComponent);

				// Applies a locator or font resolver that was assigned while detached; both need
				// _rootDesigner, which is set just above.
				if (_resourceLocator != null)
					InitResourcesLocator(_resourceLocator);

				if (_fontResolver != null)
					InitFontResoler(_fontResolver);

				_masterContentService = host.GetService(typeof(IMasterContentService)) as IMasterContentService;
				_packageService = host.GetService(typeof(IPackageService)) as IPackageService;
				_commandProcessor = new DdrReportImplCommandProcessor(this);
				// The lambda reads _commandProcessor each time a command arrives, so a processor
				// swapped in later through the test property is the one used.
				_commandDispatcher = new DdrReportImplCommandDispatcher(host.GetService(typeof(IMenuCommandService)) as IMenuCommandService,
					menuCommand =>
					{
						_commandProcessor.ProcessMenuCommand(menuCommand);
					});
				var service = (IMenuCommandService)host.GetService(typeof(IMenuCommandService));
				// The Properties command is created once per instance and reused across attaches,
				// and it is added only if the service does not already hold a command with that
				// ID.
				if (_menuCmdProperties == null)
					_menuCmdProperties = new MenuCommand(_designer.OnProperties, StandardCommands.Properties);

				if (service.FindCommand(_menuCmdProperties.CommandID) == null)
					service.AddCommand(_menuCmdProperties);

				// Each undo-stack change raises the report-changed notification through
				// OnUndoManagerChanged.
				UndoManager = new UndoManager(new HostUndoContext(host));
				UndoManager.Changed += OnUndoManagerChanged;

				if (RootDesignerView != null)
				{
					RootDesignerView.LocateDataSource += _designer.OnLocateDataSource;
					RootDesignerView.LocateCredentials += _designer.OnLocateCredentials;
					RootDesignerView.RefreshReportEvent += _designer.OnRefreshReport;
					RootDesignerView.SelectedPageChanging += FplTabController_SelectedPageChanging;
					RootDesignerView.SelectedPageChanged += FplTabController_SelectedPageChanged;
					RootDesignerView.SelectedTabChanged += TabControl_SelectedTabChanged;
				}

				// Runs after the processor, dispatcher and undo manager exist, so command states
				// reflect the newly attached host.
				UpdateCommandsState();

				var notificationService = host.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				if (notificationService != null)
				{
					notificationService.ScaleChanged += OnScaleChanged;
				}

				_designer.LayoutChanged += OnLayoutChanged;
			}

			private void OnLayoutChanged(object sender, LayoutChangedArgs e)
			{
				// Only a ReportLoad layout change is reported as a report change; other layout
				// change types are ignored here.
				if (e != null && e.Type == LayoutChangeType.ReportLoad)
				{
					_designer.OnReportChanged(this.Report, EventArgs.Empty);
				}
			}

			private void OnScaleChanged(object sender, EventArgs e)
			{
				// A scale change refreshes the command UI, for example so zoom-related commands
				// show the new state.
				_packageService?.UpdateCommandUI(true);
			}

			private void OnUndoManagerChanged(object sender, EventArgs e)
			{
				// Reports a change to the Designer and then asks the host's state notifier, if
				// present, to recompute which commands are enabled.
				_designer.OnReportChanged(this.Report, EventArgs.Empty);
				ICommandStateNotifier menuCommandStateManager = (ICommandStateNotifier)_designer.DesignerHost.GetService(typeof(ICommandStateNotifier));
				menuCommandStateManager?.InvalidateCommandsState();
			}

			public void DetachHost()
			{
				// Reads the host from the Designer, so this runs before the Designer drops its
				// host reference.
				var notificationService = _designer.DesignerHost.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				if (notificationService != null)
				{
					notificationService.ScaleChanged -= OnScaleChanged;
				}

				_designer.LayoutChanged -= OnLayoutChanged;

				// Removes exactly the handlers AttachHost added, so attaching again does not
				// subscribe them twice.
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
				// The dispatcher is disposed and the processor dropped, so menu commands stop
				// reaching this instance.
				_commandDispatcher?.Dispose();
				_commandDispatcher = null;
				_commandProcessor = null;
				if (UndoManager != null)
				{
					UndoManager.Changed -= OnUndoManagerChanged;
					UndoManager.Dispose();
				}

				UndoManager = null;
				// Called last, after every field tied to the host has been cleared.
				_designer.OnDesignerHostUnload();
			}

			public void NewReport(DesignerReportType reportType)
			{
				// Only the four page-style report types are accepted; any other type throws
				// ArgumentException before the GetReportType mapping is reached.
				if ((reportType != DesignerReportType.Page)
					&& (reportType != DesignerReportType.Rdl)
					&& (reportType != DesignerReportType.RdlMultiSection)
					&& (reportType != DesignerReportType.RdlDashboard))
					throw new ArgumentException("Specified report type not supported");
				var ddrReportType = GetReportType(reportType);
				// A new report gets the default page-report title and an empty path string.
				ReportLoader host = new ReportLoader(_designer._hostingServiceContainer, ActiveReports.Design.Resources.CommonResources.PageReportDefaultTitle, ddrReportType, string.Empty);
				Load(host);
			}

			private ReportType GetReportType(DesignerReportType designerReportType)
			{
				switch (designerReportType)
				{
					case DesignerReportType.Page:
						return ReportType.Fpl;
					case DesignerReportType.Rdl:
						return ReportType.Cpl;
					case DesignerReportType.RdlMultiSection:
						return ReportType.CplMultiSection;
					case DesignerReportType.RdlDashboard:
						return ReportType.CplDashboard;
					default:
						// NewReport filters its input first, so this branch is reached only by
						// values outside those four types.
						throw new ArgumentOutOfRangeException(nameof(designerReportType), designerReportType, null);
				}
			}

			public void Load(string fileName)
			{
				// The display name is the file name with its extension and no directory, for
				// example "Sales.rdlx" for reports/Sales.rdlx.
				ReportLoader host = new ReportLoader(_designer._hostingServiceContainer, new FileInfo(fileName).Name, fileName);
				Load(host);
			}

			public void Load(Stream stream)
			{
				// An empty document path makes the private overload use the stream-only loader and
				// resets _docPath to empty.
				Load(stream, string.Empty);
			}

			private void Load(Stream stream, string docPath, string reportName = null)
			{
				// The path is kept even when empty, replacing any path from the previously loaded
				// stream.
				_docPath = docPath;
				// A null or empty name falls back to the default page-report title.
				var name = string.IsNullOrEmpty(reportName) ? ActiveReports.Design.Resources.CommonResources.PageReportDefaultTitle : reportName;
				// The docPath variant of ReportLoader is used only when a non-empty path is
				// supplied.
				ReportLoader host = string.IsNullOrEmpty(docPath)
					? new ReportLoader(_designer._hostingServiceContainer, name, stream)
					: new ReportLoader(_designer._hostingServiceContainer,
						name, stream, docPath);
				Load(host);
			}

			public void Load(XmlReader reader, string docPath)
			{
				// Passes null as the report name, so the default page-report title is used.
				Load(reader, docPath, null);
			}
		}
		#endregion
	}
}
