/*
 * Ties the Designer control to a designer host's root report designer and relays the host's
 * report, command and undo state back to it. AttachHost takes the root designer from the host and
 * applies any resource locator and font resolver stored before attachment. It then builds the
 * command processor and dispatcher and the undo manager, and subscribes to view and service
 * events; DetachHost undoes that wiring and clears the shared references. All public Load
 * overloads end in a ReportLoader passed to Load(ReportLoader), and saving goes through Loader
 * after inline editing is ended. ExecuteAction and the QueryAction methods handle some actions
 * locally and send the rest through Map to the command processor or CmdTarget.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design
{
	[ToolboxItem(true)]
	[LocalizedDescription("Desc_Designer")]
	[LicenseProvider(typeof(ActiveReportsLicenseProvider))]
	[ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.CommonResources), "CommonResources.Designer.bmp")]
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		#region DesignerImplementation

		internal sealed partial class DesignerController : DesignerHostBase
		{
			/// <summary>
			/// Pushes the designer's three tab settings into the view; each setter below does
			/// nothing while RootDesignerView is null, so calling this before a view exists has no
			/// effect.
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

			/// <summary>
			/// Null until AttachHost has set _rootDesigner and again after DetachHost clears it;
			/// typed as object, so callers such as UpdateToolbox cast it to PageReport.
			/// </summary>
			public object Report
			{
				get
				{
					if (_rootDesigner == null)
						return null;
					return _rootDesigner.PageReport;
				}
			}


			/// <summary>
			/// The getter reads the live report, while the setter first stores the value in
			/// _resourceLocator so that AttachHost can apply it to a later host; a null value
			/// throws ArgumentNullException before anything is stored.
			/// </summary>
			public ResourceLocator ResourceLocator
			{
				get
				{
					if (_rootDesigner == null)
						return null;
					return _rootDesigner.PageReport.ResourceLocator;
				}
				set
				{
					if (value == null)
						throw new ArgumentNullException();

					_resourceLocator = value;

					if (_rootDesigner == null)
						return;

					InitResourcesLocator(value);
				}
			}

			/// <summary>
			/// Requires _rootDesigner to be set. Any ResourceLocator service already on the host is
			/// removed before the new one is added, so the host ends with exactly this instance
			/// registered.
			/// </summary>
			private void InitResourcesLocator(ResourceLocator resourceLocator)
			{
				_rootDesigner.PageReport.ResourceLocator = resourceLocator;

				if (_rootDesigner.DesignerHost != null)
				{
					if (_rootDesigner.DesignerHost.GetService(typeof(ResourceLocator)) != null)
						((IServiceContainer)_rootDesigner.DesignerHost).RemoveService(typeof(ResourceLocator));
					((IServiceContainer)_rootDesigner.DesignerHost).AddService(typeof(ResourceLocator), resourceLocator);
				}
			}

			/// <summary>
			/// Follows the same store-then-apply pattern as ResourceLocator: the field keeps the
			/// resolver across attaches, and a null value throws before it is stored.
			/// </summary>
			public IFontResolver FontResolver
			{
				get
				{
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
			/// Apart from setting the report's resolver, this rebuilds two host services from it.
			/// It registers an IFontsFactory adapter around the resolver, then an
			/// ITextMetricsProvider built on that same adapter, so text measurement uses the new
			/// fonts.
			/// </summary>
			private void InitFontResoler(IFontResolver fontResolver)
			{
				_rootDesigner.PageReport.FontResolver = fontResolver;

				if (_rootDesigner.DesignerHost != null)
				{
					if (_rootDesigner.DesignerHost.GetService(typeof(IFontsFactory)) != null)
						((IServiceContainer)_rootDesigner.DesignerHost).RemoveService(typeof(IFontsFactory));
					var fontsFactory = new FontsFactoryAdapter(fontResolver);
					((IServiceContainer)_rootDesigner.DesignerHost).AddService(typeof(IFontsFactory), fontsFactory);

					if (_rootDesigner.DesignerHost.GetService(typeof(ITextMetricsProvider)) != null)
						((IServiceContainer)_rootDesigner.DesignerHost).RemoveService(typeof(ITextMetricsProvider));
					// The configuration returned here supplies only the line-breaking setting for
					// the new metrics provider.
					var config = GlobalServices.Instance.EnsureConfigurationManager(null);
					((IServiceContainer)_rootDesigner.DesignerHost).AddService(typeof(ITextMetricsProvider),
						new TextMetricsProvider(fontsFactory, new TextMetricsProvider.TextSettings()
						{
							LineBreaking = config.GetLineBreaking()
						}));
				}
			}

			public UndoManager UndoManager { get; private set; }


			public void UpdateToolbox()
			{
				if (RootDesignerView != null)
					RootDesignerView.UpdateToolbox(Report as PageReport);
			}

			/// <summary>
			/// The host's root component must already exist; its designer is cast to
			/// ReportDefinitionDesigner, so a designer of another type throws InvalidCastException.
			/// _rootDesigner is assigned first because both Init methods below dereference it.
			/// </summary>
			public void AttachHost(IDesignerHost designerHost)
			{
				_rootDesigner = (ReportDefinitionDesigner)designerHost.GetDesigner(designerHost.RootComponent);

				if (_resourceLocator != null)
				{
					InitResourcesLocator(_resourceLocator);
				}

				if (_fontResolver != null)
				{
					InitFontResoler(_fontResolver);
				}

				_masterContentService =
					designerHost.GetService(typeof(IMasterContentService)) as IMasterContentService;
				_packageService = designerHost.GetService(typeof(IPackageService)) as IPackageService;

				_commandProcessor = new MenuCommandProcessor(this);
				// Each command the host's menu service dispatches is handed to the processor
				// created just above, which must therefore exist before the dispatcher.
				_commandDispatcher =
					new MenuCommandDispatcher(designerHost.GetService(typeof(IMenuCommandService)) as IMenuCommandService,
						d =>
						{
							_commandProcessor.ProcessMenuCommand(d);
						});

				var standardsMenus = (IMenuCommandService)
					designerHost.GetService(typeof(IMenuCommandService));
				// The Properties command is created once and kept across attaches; the FindCommand
				// check keeps it from being added twice to the same menu service.
				if (_menuCmdProperties == null)
					_menuCmdProperties =
						new MenuCommand(
							_designer.OnProperties,
							StandardCommands.Properties);
				if (standardsMenus.FindCommand(_menuCmdProperties.CommandID) == null)
					standardsMenus.AddCommand(_menuCmdProperties);


				// A new undo manager is made for each attach, and every change it reports goes
				// through OnUndoManagerChanged.
				UndoManager = new UndoManager(new UndoHostAdapter(designerHost));
				UndoManager.Changed += OnUndoManagerChanged;

				// These six subscriptions are mirrored in DetachHost; when no view exists at this
				// point, neither method subscribes.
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

				var coreNotificationSvc =
					designerHost.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				if (coreNotificationSvc != null)
				{
					coreNotificationSvc.ScaleChanged += OnScaleChanged;
				}

				_designer.LayoutChanged += OnLayoutChanged;
			}

			/// <summary>
			/// Only layout changes of type ReportLoad are forwarded as report changes; a null
			/// argument is ignored.
			/// </summary>
			private void OnLayoutChanged(object sender, LayoutChangedArgs args)
			{
				if (args != null && args.Type == LayoutChangeType.ReportLoad)
					_designer.OnReportChanged(Report, EventArgs.Empty);
			}

			private void OnScaleChanged(object sender, EventArgs e)
			{
				_packageService?.UpdateCommandUI(true);
			}

			/// <summary>
			/// Reports the change to the designer, then has the command state service recompute
			/// command states, if that service is registered.
			/// </summary>
			private void OnUndoManagerChanged(object sender, EventArgs e)
			{
				_designer.OnReportChanged(Report, EventArgs.Empty);
				var commandsService = (CommandStateService)_designer.DesignerHost.GetService(typeof(CommandStateService));
				commandsService?.InvalidateCommandsState();
			}

			/// <summary>
			/// Reads the notification service from _designer.DesignerHost, so that host must still
			/// be reachable. After this runs, Report and ResourceLocator return null, while
			/// _resourceLocator and _fontResolver are kept and are applied again by the next
			/// AttachHost.
			/// </summary>
			public void DetachHost()
			{
				var coreNotificationSvc =
					_designer.DesignerHost.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				if (coreNotificationSvc != null)
				{
					coreNotificationSvc.ScaleChanged -= OnScaleChanged;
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

				_commandTarget = null;
				_rootDesigner = null;
				_masterContentService = null;
				_commandDispatcher?.Dispose();
				_commandDispatcher = null;
				_commandProcessor = null;
				if (UndoManager != null)
				{
					UndoManager.Changed -= OnUndoManagerChanged;
					UndoManager.Dispose();
				}

				UndoManager = null;

				_designer.OnDesignerHostUnload();
			}

			/// <summary>
			/// Exactly four report types are accepted; any other value throws ArgumentException
			/// here, before GetReportType's own default case is reached.
			/// </summary>
			public void NewReport(DesignerReportType designerReportType)
			{
				if (designerReportType != DesignerReportType.Page && designerReportType != DesignerReportType.Rdl
					 && designerReportType != DesignerReportType.RdlMultiSection
					 && designerReportType != DesignerReportType.RdlDashboard)
				{
					throw new ArgumentException("Specified report type not supported");
				}

				ReportType reportType = GetReportType(designerReportType);
				// A new report gets the default title as its name and an empty string as the
				// loader's last argument.
				var source = new ReportLoader(_designer._hostingServiceContainer, Resources.CommonResources.PageReportDefaultTitle, reportType, String.Empty);
				Load(source);
			}

			/// <summary>
			/// Maps the public enum to the internal one, for example RdlMultiSection to
			/// CplMultiSection; unmapped values throw ArgumentOutOfRangeException.
			/// </summary>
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
						throw new ArgumentOutOfRangeException(nameof(designerReportType), designerReportType, null);
				}
			}

			public void Load(string file)
			{
				// The report name is the file name without its directory, so a path ending in
				// sales.rdlx gives the name sales.rdlx.
				ReportLoader source = new ReportLoader(_designer._hostingServiceContainer, new FileInfo(file).Name, file);

				Load(source);
			}

			public void Load(Stream stream)
			{
				Load(stream, "");
			}

			/// <summary>
			/// _docPath is overwritten even with an empty string. An empty savePath selects the
			/// loader without a save path, and an empty or null fileName falls back to the default
			/// title.
			/// </summary>
			private void Load(Stream stream, string savePath, string fileName = null)
			{
				_docPath = savePath;
				var reportName = string.IsNullOrEmpty(fileName) ? Resources.CommonResources.PageReportDefaultTitle : fileName;
				var source = string.IsNullOrEmpty(savePath) ?
					new ReportLoader(_designer._hostingServiceContainer, reportName, stream) :
					new ReportLoader(_designer._hostingServiceContainer, reportName, stream, savePath);

				Load(source);
			}

			public void Load(XmlReader r, string file)
			{
				Load(r, file, null);
			}

			/// <summary>
			/// Parses the reader into a whitespace-preserving document and copies it into a memory
			/// stream. The stream is rewound to position 0 so the stream loader reads from the
			/// start; file becomes the save path.
			/// </summary>
			public void Load(XmlReader r, string file, string fileName)
			{
				var nd = new XmlDocument();
				nd.PreserveWhitespace = true;
				nd.Load(r);
				var ms = new MemoryStream();
				nd.Save(ms);
				ms.Position = 0;
				Load(ms, file, fileName);
			}

			public void SaveReport(string file)
			{
				// Inline editing is ended first, so that an edit still in progress is part of the
				// saved output.
				_rootDesigner?.ExitEditModeImmediately();
				Loader.Save(file);
			}

			public void SaveReport(Stream stream)
			{
				if (stream == null)
					throw new ArgumentNullException("stream");
				_rootDesigner?.ExitEditModeImmediately();
				Loader.Save(stream);
			}

			/// <summary>
			/// Saves into a memory stream, then re-parses it and writes the document to the writer
			/// with whitespace preserved; when nothing was written, the writer is left untouched.
			/// </summary>
			public void SaveReport(XmlWriter w)
			{
				if (w == null)
					throw new ArgumentNullException("writer");
				var ms = new MemoryStream();
				SaveReport(ms);
				if (ms.Length == 0)
					return;
				ms.Position = 0;
				var report = new XmlDocument();
				report.PreserveWhitespace = true;
				report.Load((new StreamReader(ms, false)));
				report.Save(w);
			}

			public void ExitEditModeImmediately()
			{
				// The loader is flushed before inline editing ends; either step is skipped when
				// its target is null.
				if (Loader != null)
					Loader.ForceFlushBeforeVsSave();
				_rootDesigner?.ExitEditModeImmediately();
			}

			public void ExecuteAction(DesignerAction action, object value)
			{
				// The command processor gets the first chance at the mapped action; when it
				// reports the action as handled, the local cases below are skipped.
				if (_commandProcessor != null && _commandProcessor.ProcessMenuCommand(Map(action), value))
					return;

				switch (action)
				{
					case DesignerAction.FileOpen:
						{
							var fileDlg = new OpenFileDialog();
							fileDlg.DefaultExt = CommonResources.PageReportDefaultExt;
							fileDlg.FileName = String.Empty;
							// The filter follows the kind of report currently loaded; with no root
							// designer, the Rdl filter is used.
							fileDlg.Filter = _rootDesigner != null && DesignerUtilities.IsFplReport(_rootDesigner.PageReport)
								? CommonResources.PageReportLoadFilter
								: CommonResources.RdlReportLoadFilter;
							if (fileDlg.ShowDialog(_designer) == DialogResult.OK)
								Load(new FileInfo(fileDlg.FileName).FullName);
							((IARDesignerService)_designer).OnLayoutChanged(LayoutChangeType.ReportLoad);
						}
						break;
					case DesignerAction.FileSave:
						{
							// The loader is flushed before the dialog opens, whatever the user
							// then chooses.
							this.Loader.Flush();
							bool master = _masterContentService != null && _masterContentService.IsMaster;
							var isFplReport = _rootDesigner != null && DesignerUtilities.IsFplReport(_rootDesigner.PageReport);
							var fileDlg = new SaveFileDialog();
							fileDlg.DefaultExt = CommonResources.PageReportDefaultExt;
							fileDlg.FileName = String.Empty;
							// The master filter can only apply to non-Fpl reports, because the Fpl
							// check comes first.
							fileDlg.Filter = isFplReport
								? CommonResources.SavePageReportFilter
								: master ? CommonResources.SaveRdlReportMasterFilter : CommonResources.SaveRdlReportFilter;
							if (fileDlg.ShowDialog(_designer) == DialogResult.OK)
								SaveReport(new FileInfo(fileDlg.FileName).FullName);
						}
						break;
					case DesignerAction.EditScript:
						if (_designer.EnableScripting && RootDesignerView != null)
						{
							RootDesignerView.SelectedDesignerTab = DesignerTab.Script;
							var editor = RootDesignerView.ScriptEditor;
							editor?.CodeEditorView.Focus();
						}

						break;
					case DesignerAction.ToggleViewGrid:
						ToggleShadowProperty("DrawGrid");
						break;
					case DesignerAction.GridMode:
						SetGridMode(value);
						break;
					case DesignerAction.ToggleDimensionLines:
						ToggleShadowProperty("DimensionLines");
						break;
					case DesignerAction.ToggleSnapToGrid:
						ToggleShadowProperty("SnapToGrid");
						break;
					case DesignerAction.ToggleSnapToLines:
						ToggleShadowProperty("SnapToLines");
						break;
					case DesignerAction.FormatLockControls:
						_designerSettings.LockControls = !_designerSettings.LockControls;
						break;
					case DesignerAction.EditDesigner:
						if (RootDesignerView != null)
							RootDesignerView.SelectedDesignerTab = DesignerTab.Designer;
						break;
					case DesignerAction.EditPreview:
						if (_designer.EnablePreview && RootDesignerView != null)
							RootDesignerView.SelectedDesignerTab = DesignerTab.Preview;
						break;
					case DesignerAction.MouseModeSelect:
						if (_rootDesigner != null)
							_rootDesigner.BehaviorService.MouseMode = MouseMode.Select;
						break;
					case DesignerAction.MouseModePan:
						if (_rootDesigner != null)
							_rootDesigner.BehaviorService.MouseMode = MouseMode.Pan;
						break;
					default:
						// For the three colour actions, a System.Drawing.Color is converted with
						// ToDdrColor; any other value passes through unchanged and is sent to
						// CmdTarget as a one-element argument array.
						object v = (action == DesignerAction.DrawingToolsFillPatternFillColor
								 || action == DesignerAction.DrawingToolsFillSolidFillColor
								 || action == DesignerAction.FormatLineColor) && value is Color
							? DesignerUtilities.ToDdrColor((Color)value)
							: value;
						CmdTarget?.Execute(Map(action), new object[] { v }, out _);
						break;
				}
			}

			/// <summary>
			/// Tab, grid, snap and mouse states are answered locally. When there is no root
			/// designer, the grid and snap states fall back to the DesignSettings defaults and the
			/// tab and mouse checks give false. OpenChartWizard always reports checked, and any
			/// other action asks CmdTarget, giving false when it is null.
			/// </summary>
			public bool QueryActionChecked(DesignerAction action)
			{
				switch (action)
				{
					case DesignerAction.EditDesigner:
						return RootDesignerView?.SelectedDesignerTab == DesignerTab.Designer;
					case DesignerAction.EditScript:
						return RootDesignerView?.SelectedDesignerTab == DesignerTab.Script;
					case DesignerAction.EditPreview:
						return RootDesignerView?.SelectedDesignerTab == DesignerTab.Preview;
					case DesignerAction.ToggleViewGrid:
						return _rootDesigner?.ReportDesigner.DrawGrid ?? DesignSettings.DrawGrid;
					case DesignerAction.ToggleSnapToGrid:
						return _rootDesigner?.ReportDesigner.SnapToGrid ?? DesignSettings.SnapGrid;
					case DesignerAction.ToggleSnapToLines:
						return _rootDesigner?.ReportDesigner.SnapToLines ?? DesignSettings.SnapLines;
					case DesignerAction.ToggleDimensionLines:
						return _rootDesigner?.ReportDesigner.DimensionLines ?? DesignSettings.ShowDimensionLines;
					case DesignerAction.MouseModeSelect:
						return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Select;
					case DesignerAction.MouseModePan:
						return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Pan;
					case DesignerAction.OpenChartWizard:
						return true;
					default:
						return (CmdTarget?.QueryStatus(Map(action)).IsSelected ?? false);
				}
			}

			/// <summary>
			/// The three tab actions and FormatLockControls are always enabled. The page header and
			/// footer are disabled with no root designer, in Dashboard mode, or when the report
			/// names a master report, and otherwise fall through to CmdTarget. The three
			/// master-report actions use the processor's command state and are false when it has
			/// none.
			/// </summary>
			public bool QueryActionEnabled(DesignerAction action)
			{
				if (action == DesignerAction.EditDesigner
					 || action == DesignerAction.EditScript
					 || action == DesignerAction.EditPreview
					 || action == DesignerAction.FormatLockControls)
					return true;
				if (action == DesignerAction.PageFooter || action == DesignerAction.PageHeader)
				{
					if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard ||
						 !String.IsNullOrEmpty(_rootDesigner.PageReport.Report.MasterReport))
					{
						return false;
					}
				}
				if (action == DesignerAction.SetMasterReport
					 || action == DesignerAction.GoToMasterReport
					 || action == DesignerAction.EditMaster)
				{
					if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
					{
						return false;
					}
					var state = _commandProcessor?.GetCommandState(Map(action));
					return state != null && state.Enabled;
				}
				return CmdTarget?.QueryStatus(Map(action)).IsEnabled ?? false;
			}

			/// <summary>
			/// Actions are visible by default; only the page header and footer, slicers and the
			/// three listed part and master actions are checked, each giving false when its source
			/// is missing.
			/// </summary>
			public bool QueryActionVisible(DesignerAction action)
			{
				if (action == DesignerAction.PageFooter || action == DesignerAction.PageHeader)
				{
					if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
					{
						return false;
					}
				}
				if (action == DesignerAction.ReportSlicers)
				{
					return _rootDesigner?.ReportDesigner.SlicersEnabled ?? false;
				}
				if (action == DesignerAction.ReportParts ||
					 action == DesignerAction.GoToMasterReport ||
					 action == DesignerAction.EditMaster)
				{
					return _commandProcessor?.GetCommandState(Map(action))?.Visible ?? false;
				}
				return true;
			}

			/// <summary>
			/// GridMode is read directly from the report designer or the defaults. Any other value
			/// is read by executing the mapped command with null arguments and taking the first
			/// element of the returned sequence. Colour actions are converted from their first
			/// string element with ColorFromString, and the result is null when CmdTarget is
			/// missing or the sequence is empty.
			/// </summary>
			public object QueryActionValue(DesignerAction action)
			{
				if (action == DesignerAction.GridMode)
					return _rootDesigner?.ReportDesigner.GridMode ?? DesignSettings.GridMode;
				if (CmdTarget == null) return null;
				CmdTarget.Execute(Map(action), null, out var value);
				if ((
						 action == DesignerAction.DrawingToolsFillPatternFillColor
						 || action == DesignerAction.DrawingToolsFillSolidFillColor
						 || action == DesignerAction.FormatLineColor)
					 && value != null)
					return DesignerUtilities.ColorFromString(value.OfType<string>().FirstOrDefault());
				return value?.Cast<object>().FirstOrDefault();
			}

			/// <summary>
			/// Reports the Designer tab while no view exists; setting a tab in that state is
			/// ignored.
			/// </summary>
			public DesignerTab ActiveTab
			{
				get => RootDesignerView?.SelectedDesignerTab ?? DesignerTab.Designer;
				set
				{
					if (RootDesignerView != null)
					{
						RootDesignerView.SelectedDesignerTab = value;
					}
				}
			}
		}
		#endregion
	}
}
