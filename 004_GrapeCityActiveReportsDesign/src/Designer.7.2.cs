/*
 * Two nested report implementations of the designer control are defined here. The chart-wizard
 * flag keeps its value in the current user's registry, and the data wizard is started by invoking
 * a menu command through the designer host. DdrReportImpl connects a page or RDL report's root
 * designer to a designer host. AttachHost applies any resource locator and font resolver set
 * earlier, registers host services, builds the command processor and dispatcher, creates the undo
 * manager and subscribes to view events. DetachHost reverses that work. Loading goes through
 * ReportDocument from a file, stream or XmlReader, saving goes through Loader, and ExecuteAction
 * routes each designer action.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents the report designer user control.
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(Resources.CommonResources), "CommonResources.Designer.bmp")]
	[LicenseProvider(typeof(Win.Internal.DesignerLicenseProvider))]
	[LocalizedDescription("Desc_Designer")]
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		#region Sections

		private sealed partial class ArReportImpl : Design.Win.Internal.IDdrReport
		{
			/// <summary>
			/// The getter is private, so only this class can read the flag. The setter writes the
			/// value to the registry before it updates the field, and it does nothing when the
			/// value is unchanged.
			/// </summary>
			internal bool EnableChartWizard
			{
				private get
				{
					return _enableChartWizard;
				}

				set
				{
					if (_enableChartWizard != value)
					{
						try
						{
							using (RegistryKey reg =
									// No subkey - create new
									Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + Win.Internal.ActiveReportsSettings.ActiveReportsKey + "\\Windows", true) ??
									Registry.CurrentUser.CreateSubKey("SOFTWARE\\" + Win.Internal.ActiveReportsSettings.ActiveReportsKey + "\\Windows"))
							{
								// The value is stored as AutoRunWizard under
								// SOFTWARE\<ActiveReportsKey>\Windows in the current user hive, as
								// 1 for true and 0 for false.
								reg.SetValue("AutoRunWizard", value ? 1 : 0);
							}
							// The field changes only after the registry write succeeds. If
							// opening, creating or writing the key throws, the catch sets the flag
							// to false, even when the caller asked to enable it.
							_enableChartWizard = value;
						}
						catch (Exception)
						{
							// Catch exceptions occurred on registry open|create
							_enableChartWizard = false;
						}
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

			/// <summary>
			/// Does nothing when the designer has no host. If the host has no IMenuCommandService,
			/// the null-conditional call also makes this a no-op; otherwise it runs the
			/// ReportEditDataSource command.
			/// </summary>
			public void RunDataWizard()
			{
				if (_designer.DesignerHost == null)
				{
					return;
				}
				((IMenuCommandService)_designer.DesignerHost.GetService(typeof(IMenuCommandService)))
					?.GlobalInvoke(ReportDesigner.ARMenuCommands.ReportEditDataSource);
			}
		}

		internal sealed partial class DdrReportImpl : Win.Internal.IDdrReport
		{
			public DdrDesigner.Designers.ReportDefinitionDesigner RootDesigner
			{
				get
				{
					return _rootDesigner;
				}
			}

			/// <summary>
			/// The dispatcher callback built in AttachHost reads _commandProcessor each time it
			/// runs. A processor set after AttachHost is therefore used by later dispatches, while
			/// one set before AttachHost is replaced when AttachHost runs.
			/// </summary>
			internal ICommandProcessor FOR_TEST_ONLY_CommandProcessor
			{
				get { return _commandProcessor; }
				set { _commandProcessor = value; }
			}

			/// <summary>
			/// Only stores its dependencies. The root designer, services and undo manager stay null
			/// until AttachHost is called.
			/// </summary>
			public DdrReportImpl(Design.Designer designer, DesignerSettings2 designerSettings)
			{
				_designer = designer;
				_designerSettings = designerSettings;
			}

			/// <summary>
			/// Copies the designer's current tab flags into the view. The setters below ignore
			/// calls while there is no view, so this pushes values that may have been set earlier.
			/// </summary>
			private void SetTabButtonsVisibility()
			{
				SetReportTabsVisible(_designer.ReportTabsVisible);
				SetEnablePreview(_designer.EnablePreview);
				SetEnableScripting(_designer.EnableScripting);
			}

			/// <summary>
			/// This setter and the three that follow change the view only when RootDesignerView
			/// exists; otherwise the call has no effect.
			/// </summary>
			public void SetEnablePreview(bool enable)
			{
				if (RootDesignerView != null)
				{
					RootDesignerView.PreviewTabVisible = enable;
				}
			}

			public void SetEnableScripting(bool enable)
			{
				if (RootDesignerView != null)
				{
					RootDesignerView.ScriptTabVisible = enable;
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

			/// <summary>
			/// Returns null until AttachHost sets the root designer, and again after DetachHost
			/// clears it.
			/// </summary>
			public object Report
			{
				get
				{
					return _rootDesigner?.PageReport;
				}
			}

			/// <summary>
			/// The getter reads the locator from the live page report, not from _resourceLocator.
			/// The setter rejects null, keeps the value so AttachHost can apply it later, and
			/// applies it at once only when a root designer is attached.
			/// </summary>
			public GrapeCity.ActiveReports.ResourceLocator ResourceLocator
			{
				get
				{
					return _rootDesigner?.PageReport.ResourceLocator;
				}

				set
				{
					if (value == null)
					{
						throw new ArgumentNullException();
					}
					_resourceLocator = value;

					if (_rootDesigner == null)
					{
						return;
					}
					InitResourcesLocator(value);
				}
			}

			/// <summary>
			/// Sets the locator on the page report and, when a host exists, replaces the
			/// ResourceLocator service so the host holds only the new instance. Any existing
			/// registration is removed before the add.
			/// </summary>
			private void InitResourcesLocator(GrapeCity.ActiveReports.ResourceLocator resourceLocator)
			{
				_rootDesigner.PageReport.ResourceLocator = resourceLocator;
				if (_rootDesigner.DesignerHost == null)
				{
					return;
				}
				if (_rootDesigner.DesignerHost.GetService(typeof(GrapeCity.ActiveReports.ResourceLocator)) != null)
				{
					((IServiceContainer)_rootDesigner.DesignerHost).RemoveService(typeof(GrapeCity.ActiveReports.ResourceLocator));
				}
				((IServiceContainer)_rootDesigner.DesignerHost).AddService(typeof(GrapeCity.ActiveReports.ResourceLocator), resourceLocator);
			}

			/// <summary>
			/// Works like ResourceLocator: the setter rejects null, keeps the value for AttachHost,
			/// and applies it at once only when a root designer is attached.
			/// </summary>
			public GrapeCity.ActiveReports.IFontResolver FontResolver
			{
				get
				{
					return _rootDesigner?.PageReport.FontResolver;
				}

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
			/// Assigns the resolver to the page report and, when a host exists, registers two
			/// derived services. One is a FontsFactoryAdapter as IFontsFactory. The other is a
			/// TextMetricsProvider built on that same adapter, using the configured line-breaking
			/// setting. Each old registration is removed first.
			/// </summary>
			private void InitFontResoler(GrapeCity.ActiveReports.IFontResolver fontResolver)
			{
				_rootDesigner.PageReport.FontResolver = fontResolver;
				if (_rootDesigner.DesignerHost == null)
				{
					return;
				}
				if (_rootDesigner.DesignerHost.GetService(typeof(GrapeCity.ActiveReports.Drawing.Core.IFontsFactory)) != null)
				{
					((IServiceContainer)_rootDesigner.DesignerHost).RemoveService(typeof(GrapeCity.ActiveReports.Drawing.Core.IFontsFactory));
				}
				var fontFactory = new FontsFactoryAdapter(fontResolver);
				((IServiceContainer)_rootDesigner.DesignerHost).AddService(typeof(GrapeCity.ActiveReports.Drawing.Core.IFontsFactory), fontFactory);
				// should be updated after the fonts factory is set
				if (_rootDesigner.DesignerHost.GetService(typeof(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider)) != null)
				{
					((IServiceContainer)_rootDesigner.DesignerHost).RemoveService(typeof(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider));
				}
				// The configuration manager supplies the line-breaking mode placed in the text
				// settings of the new metrics provider.
				var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
				((IServiceContainer)_rootDesigner.DesignerHost).AddService(
					typeof(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider),
					new GrapeCity.ActiveReports.Drawing.Core.TextMetricsProvider(fontFactory, new GrapeCity.ActiveReports.Drawing.Core.TextMetricsProvider.TextSettings
					{ LineBreaking = configurationManager.GetLineBreaking() }));
			}

			/// <summary>
			/// Created in AttachHost and disposed and set back to null in DetachHost. It is null
			/// whenever no host is attached.
			/// </summary>
			public UndoManager UndoManager { get; private set; }

			public void UpdateToolbox()
			{
				// Report is passed through as PageReport. If there is no report, or it is another
				// type, the toolbox receives null; if there is no view, nothing happens.
				RootDesignerView?.UpdateToolbox(Report as PageReport);
			}

			/// <summary>
			/// The order of steps matters. The root designer is resolved first because the Init
			/// methods and Report read it. The processor is created before the dispatcher whose
			/// callback calls it. Handlers are wired before UpdateCommandsState runs.
			/// </summary>
			public void AttachHost(IDesignerHost host)
			{
				_rootDesigner = (DdrDesigner.Designers.ReportDefinitionDesigner)host.GetDesigner(host.RootComponent);
				// Applies a locator or resolver assigned before the host existed; their setters
				// only stored the value at that time.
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

				_commandProcessor = new DdrReportImplCommandProcessor(this);
				// The dispatcher receives the host's menu command service and sends each command
				// to the current command processor.
				_commandDispatcher = new DdrReportImplCommandDispatcher(host.GetService(typeof(IMenuCommandService)) as IMenuCommandService, cmd => _commandProcessor.ProcessMenuCommand(cmd));

				// This step requires the host to provide IMenuCommandService, because FindCommand
				// is called on the result without a null check.
				IMenuCommandService menuCommandService = (IMenuCommandService)host.GetService(typeof(IMenuCommandService));
				// The Properties command is created once and reused when the object is attached
				// again. It calls the designer's OnProperties.
				if (_menuCmdProperties == null)
				{
					_menuCmdProperties = new MenuCommand(_designer.OnProperties, StandardCommands.Properties);
				}
				// Adds the command only when the host has no command with the standard Properties
				// ID, so a repeated attach does not register it twice.
				if (menuCommandService.FindCommand(_menuCmdProperties.CommandID) == null)
				{
					menuCommandService.AddCommand(_menuCmdProperties);
				}

				// The undo manager sees the host through UndoHostAdapter. Each change it reports
				// is handled by OnUndoManagerChanged.
				UndoManager = new UndoManager(new UndoHostAdapter(host));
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
				UpdateCommandsState();

				// The scale notification service is optional. When it is absent, scale changes do
				// not refresh the command UI.
				var scaledNotification = host.GetService(typeof(DdrDesigner.Services.Infrastructure.CoreNotificationService)) as DdrDesigner.Services.Infrastructure.CoreNotificationService;
				if (scaledNotification != null)
				{
					scaledNotification.ScaleChanged += OnScaleChanged;
				}

				_designer.LayoutChanged += OnLayoutChanged;
			}

			/// <summary>
			/// Only a ReportLoad layout change raises the designer's report-changed notification. A
			/// null argument or any other change type is ignored.
			/// </summary>
			private void OnLayoutChanged(object sender, LayoutChangedArgs e)
			{
				if (e != null)
				{
					if (e.Type == LayoutChangeType.ReportLoad)
					{
						_designer.OnReportChanged(Report, EventArgs.Empty);
					}
				}
			}

			private void OnScaleChanged(object sender, EventArgs e)
			{
				// Refreshes the command UI only when the host supplied an IPackageService during
				// attach.
				if (_packageService != null)
				{
					_packageService.UpdateCommandUI(true);
				}
			}

			/// <summary>
			/// Every undo-manager change counts as a report change. It also invalidates cached
			/// command states so that commands such as undo and redo re-query whether they are
			/// enabled.
			/// </summary>
			private void OnUndoManagerChanged(object sender, EventArgs e)
			{
				_designer.OnReportChanged(Report, EventArgs.Empty);

				// invalidate command states with editor services
				var colEditorService = (CommandStateService)_designer.DesignerHost.GetService(typeof(CommandStateService));
				colEditorService?.InvalidateCommandsState();
			}

			/// <summary>
			/// Mirrors AttachHost. It removes each handler AttachHost added, drops the host-related
			/// references, disposes the dispatcher and undo manager, and then tells the designer
			/// the host has unloaded. It reads _designer.DesignerHost first, so it must run while
			/// that host is still available.
			/// </summary>
			public void DetachHost()
			{
				var scaledNotification = _designer.DesignerHost.GetService(typeof(DdrDesigner.Services.Infrastructure.CoreNotificationService)) as DdrDesigner.Services.Infrastructure.CoreNotificationService;
				if (scaledNotification != null)
				{
					scaledNotification.ScaleChanged -= OnScaleChanged;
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
				// The Changed handler is detached before Dispose, and the property is set to null
				// afterwards whether or not a manager existed.
				if (UndoManager != null)
				{
					UndoManager.Changed -= OnUndoManagerChanged;
					UndoManager.Dispose();
				}
				UndoManager = null;
				_designer.OnDesignerHostUnload();
			}

			/// <summary>
			/// Accepts only the four page and RDL report types and throws ArgumentException for any
			/// other. It builds an empty ReportDocument with the default title and an empty path,
			/// then loads it like any other document.
			/// </summary>
			public void NewReport(DesignerReportType reportType)
			{
				if (reportType != DesignerReportType.Page && reportType != DesignerReportType.Rdl && reportType != DesignerReportType.RdlMultiSection
					&& reportType != DesignerReportType.RdlDashboard)
				{
					throw new ArgumentException("Specified report type not supported");
				}
				var ddrReportType = GetReportType(reportType);
				var definition = new ReportDocument(_designer._hostingServiceContainer, CommonResources.PageReportDefaultTitle, ddrReportType, string.Empty);
				Load(definition);
			}

			/// <summary>
			/// Maps Page to Fpl, Rdl to Cpl, RdlMultiSection to CplMultiSection and RdlDashboard to
			/// CplDashboard. NewReport's check means the default branch is not reached from there.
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

			/// <summary>Loads report from the specified file.</summary>
			/// <param name="path">Report path to be loader.</param>
			public void Load(string path)
			{
				// The document name is the file name without its folder; for example,
				// reports\Sales.rdlx gives Sales.rdlx.
				var definition = new ReportDocument(_designer._hostingServiceContainer, new FileInfo(path).Name, path);
				Load(definition);
			}

			/// <summary>Loads report from the specified stream.</summary>
			/// <param name="stream">Report stream to be loaded.</param>
			public void Load(Stream stream)
			{
				// An empty path makes the private overload build a stream-only ReportDocument
				// named with the default title.
				Load(stream, string.Empty);
			}

			/// <summary>Loads report from the specified stream and document path.</summary>
			/// <param name="stream">Report steam to be loaded.</param>
			/// <param name="fullPath">Report document path.</param>
			/// <param name="availableName">Name to be used if document name is not part of the stream</param>
			private void Load(Stream stream, string fullPath, string availableName = null)
			{
				// _docPath is recorded even when it is empty, replacing any path from a previous
				// load.
				_docPath = fullPath;
				// The default title is used when no name is given; for example, an availableName
				// of null or an empty string both give PageReportDefaultTitle.
				string defName = string.IsNullOrEmpty(availableName) ? CommonResources.PageReportDefaultTitle : availableName;
				// The path-aware constructor is used only when fullPath is not empty.
				var definition = string.IsNullOrEmpty(fullPath)
					? new ReportDocument(_designer._hostingServiceContainer, defName, stream)
					: new ReportDocument(_designer._hostingServiceContainer, defName, stream, fullPath);
				Load(definition);
			}

			/// <summary>Loads report from the specified XmlReader and document path.</summary>
			/// <param name="reader">XmlReader to be loaded.</param>
			/// <param name="fullPath">Report document path.</param>
			public void Load(XmlReader reader, string fullPath)
			{
				Load(reader, fullPath, null);
			}

			/// <summary>Loads report from the specified XmlReader and document path.</summary>
			/// <param name="reader">XmlReader to be loaded.</param>
			/// <param name="fullPath">Report document path.</param>
			/// <param name="availableName">Name to be used if document name is missed in fullPath</param>
			public void Load(XmlReader reader, string fullPath, string availableName)
			{
				// The reader's XML is copied into a new MemoryStream with whitespace preserved.
				// The stream is then rewound to position 0 so the loader reads it from the start.
				System.Xml.XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
				doc.Load(reader);
				var memoryStream = new MemoryStream();
				doc.Save(memoryStream);
				memoryStream.Position = 0;
				Load(memoryStream, fullPath, availableName);
			}

			/// <summary>
			/// Saves the report layout to the specified path.
			/// </summary>
			/// <param name="path">The document path to save report layout to.</param>
			public void SaveReport(string path)
			{
				// Leaves in-place editing first so that pending edits are part of the saved
				// layout. It does this only when a root designer is attached.
				_rootDesigner?.ExitEditModeImmediately();
				Loader.Save(path);
			}

			/// <summary>
			/// Saves the report layout to the specified stream.
			/// </summary>
			/// <param name="stream">The stream that Report Definition Language file is saved to. This stream is kept open after the save operation.</param>
			public void SaveReport(Stream stream)
			{
				// Only this overload checks its argument. A null stream throws before any
				// edit-mode change takes place.
				if (stream == null)
				{
					throw new ArgumentNullException("stream");
				}

				_rootDesigner?.ExitEditModeImmediately();
				Loader.Save(stream);
			}

			/// <summary>
			/// Saves the contents of the designer to an XmlWriter.
			/// </summary>
			/// <param name="writer">The XmlWriter that the report is saved to.</param>
			public void SaveReport(System.Xml.XmlWriter writer)
			{
				// Writes the report into a memory buffer and re-parses it with whitespace
				// preserved, then writes it to the writer. If the buffer is empty, nothing is
				// written and no exception is raised.
				if (writer == null)
				{
					throw new ArgumentNullException("writer");
				}
				var stream = new MemoryStream();
				SaveReport(stream);
				if (stream.Length == 0)
				{
					return;
				}
				stream.Position = 0;
				System.Xml.XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
				// The false argument turns off byte-order-mark detection, so the reader's default
				// UTF-8 decoding is used.
				doc.Load(new StreamReader(stream, false));
				doc.Save(writer);
			}

			/// <summary>
			/// Makes all asynchronously invoked report modifications synchronous.
			/// The report designer asynchronously pushes the user input modifications on the report layout.
			/// Use this method in some non-designer modifications scenarios to force 
			/// synchronous modifications applying on the report layout.
			/// Just after this method is called the report is ready to be serialized.
			/// </summary>
			public void ExitEditModeImmediately()
			{
				// Flushes the loader first and then ends edit mode on the root designer. Either
				// step is skipped when its object is null.
				if (Loader != null)
				{
					Loader.ForceFlushBeforeVsSave();
				}
				_rootDesigner?.ExitEditModeImmediately();
			}

			/// <summary>
			/// When args is null, a default WizardArguments object is used, with an empty location
			/// and size, an empty data set name and the flag set to true. The runner is also told
			/// that no arguments were supplied.
			/// </summary>
			private void ProcessWizardAction(object args, WizardType wizardType)
			{
				var wizardArgs = (WizardArguments)args ?? new WizardArguments(DdrDesigner.Tools.DesignPoint.Empty, DdrDesigner.Tools.DesignSize.Empty, string.Empty, true, null, null);
				// The options carry a callback that creates a report item of the requested type.
				// The wizard uses it to add the item.
				var component = new ReportItemWizardOptions(wizardArgs.Location, wizardArgs.Size, itemType => CreateItem(itemType), wizardArgs.IsDndApiCall, wizardArgs.SelectedDataSetName)
				{
					ItemName = wizardArgs.ItemName
				};

				var pagesWizardTemplateCreator = new WizardRunner(_designer);
				pagesWizardTemplateCreator.ProcessWizardAction(component, wizardType, args == null, wizardArgs.ValidDataSets);

				// Supply back for the API Call scenario.
				wizardArgs.Component = component.Item;
				wizardArgs.Cancelled = component.AdditionCancelled;
				wizardArgs.SkippedAndCreated = component.SkippedAndCreated;
				wizardArgs.ReportItemType = component.ControlType;
			}

			/// <summary>
			/// Routing happens in three stages. The command processor gets the first chance, and a
			/// true result ends the call. Next, the switch handles file, script, layout, wizard,
			/// tab and mouse-mode actions, and each of these returns. Any remaining action goes to
			/// CmdTarget.
			/// </summary>
			public void ExecuteAction(DesignerAction action, Object actionArgs)
			{
				if (_commandProcessor != null)
				{
					if (_commandProcessor.ProcessMenuCommand(Map(action), new object[] { actionArgs }))
					{
						return;
					}
				}

				switch (action)
				{
					// File menu

					case DesignerAction.FileOpen:
						OpenFileDialog fileOpen = new OpenFileDialog();
						fileOpen.DefaultExt = GrapeCity.ActiveReports.Design.Resources.CommonResources.PageReportDefaultExt;
						fileOpen.FileName = String.Empty;
						// The filter depends on the report kind: FPL page reports get the page
						// filter, and everything else gets the RDL filter.
						fileOpen.Filter = _rootDesigner != null && DesignerHelper.IsFplReport(_rootDesigner.PageReport) ?
							GrapeCity.ActiveReports.Design.Resources.CommonResources.PageReportLoadFilter : GrapeCity.ActiveReports.Design.Resources.CommonResources.RdlReportLoadFilter;
						// The ReportLoad layout notification that follows is raised even when the
						// dialog is cancelled. Through OnLayoutChanged, that raises
						// OnReportChanged for the current report.
						if (fileOpen.ShowDialog(_designer) == DialogResult.OK)
						{
							Load(new FileInfo(fileOpen.FileName).FullName);
						}
						(_designer as IARDesignerService).OnLayoutChanged(LayoutChangeType.ReportLoad);
						return;
					case DesignerAction.FileSave:
						// Pending changes are flushed before the dialog opens. This action always
						// asks for a new path and does not reuse _docPath.
						Loader.Flush();
						var masterReport = _masterContentService != null && _masterContentService.IsMaster;
						var isPages = _rootDesigner != null && DesignerHelper.IsFplReport(_rootDesigner.PageReport);
						SaveFileDialog fileSave = new SaveFileDialog();
						fileSave.DefaultExt = GrapeCity.ActiveReports.Design.Resources.CommonResources.PageReportDefaultExt;
						fileSave.FileName = String.Empty;
						// Filter priority: page reports come first, then master RDL reports, and
						// any other report gets the plain RDL filter.
						fileSave.Filter = isPages ? GrapeCity.ActiveReports.Design.Resources.CommonResources.SavePageReportFilter :
							masterReport ? GrapeCity.ActiveReports.Design.Resources.CommonResources.SaveRdlReportMasterFilter : GrapeCity.ActiveReports.Design.Resources.CommonResources.SaveRdlReportFilter;
						if (fileSave.ShowDialog(_designer) == DialogResult.OK)
						{
							SaveReport(new FileInfo(fileSave.FileName).FullName);
						}
						return;

					// Script Menu

					case DesignerAction.EditScript:
						// Switches to the Script tab and focuses its editor only when scripting is
						// enabled and a view exists.
						if (_designer.EnableScripting && RootDesignerView != null)
						{
							RootDesignerView.SelectedDesignerTab = DesignerTab.Script;
							var scrCodeEditor = RootDesignerView.ScriptEditor;
							if (scrCodeEditor != null)
							{
								scrCodeEditor.CodeEditorView.Focus();
							}
						}
						return;

					// Layout Menu

					case DesignerAction.ToggleViewGrid:
						// Each toggle case inverts the named designer property through
						// ToggleShadowProperty; grid mode instead receives the argument.
						ToggleShadowProperty("DrawGrid");
						return;

					case DesignerAction.GridMode:
						SetGridMode(actionArgs);
						return;

					case DesignerAction.ToggleDimensionLines:
						ToggleShadowProperty("DimensionLines");
						return;

					case DesignerAction.ToggleSnapToGrid:
						ToggleShadowProperty("SnapToGrid");
						return;

					case DesignerAction.ToggleSnapToLines:
						ToggleShadowProperty("SnapToLines");
						return;

					case DesignerAction.FormatLockControls:
						// Flips the stored lock setting; the action argument is ignored.
						_designerSettings.LockControls = !_designerSettings.LockControls;
						return;

					// Toolbox Menu
					case DesignerAction.OpenTableWizard:
						// Each wizard case runs only when the designer reports that the action is
						// enabled; otherwise it returns without doing anything.
						if (_designer.QueryActionEnabled(action))
						{
							ProcessWizardAction(actionArgs, WizardType.Table);
						}
						return;
					case DesignerAction.OpenTablixWizard:
						if (_designer.QueryActionEnabled(action))
						{
							ProcessWizardAction(actionArgs, WizardType.Tablix);
						}
						return;
					case DesignerAction.OpenChartWizard:
						if (_designer.QueryActionEnabled(action))
						{
							ProcessWizardAction(actionArgs, WizardType.Chart);
						}
						return;
					case DesignerAction.OpenDataRegionWizard:
						if (_designer.QueryActionEnabled(action))
						{
							ProcessWizardAction(actionArgs, WizardType.DataRegion);
						}
						return;

					case DesignerAction.EditDesigner:
						if (RootDesignerView != null)
						{
							RootDesignerView.SelectedDesignerTab = DesignerTab.Designer;
						}
						return;

					case DesignerAction.EditPreview:
						if (_designer.EnablePreview && RootDesignerView != null)
						{
							RootDesignerView.SelectedDesignerTab = DesignerTab.Preview;
						}
						return;

					// mouse modes
					case DesignerAction.MouseModeSelect:
						// Both mouse-mode cases do nothing while no root designer is attached.
						if (_rootDesigner != null)
						{
							_rootDesigner.BehaviorService.MouseMode = MouseMode.Select;
						}
						return;
					case DesignerAction.MouseModePan:
						if (_rootDesigner != null)
						{
							_rootDesigner.BehaviorService.MouseMode = MouseMode.Pan;
						}
						return;
				}

				// Sets colors in DDR format before processing the commands
				switch (action)
				{
					case DesignerAction.FormatBackColor:
					case DesignerAction.FormatForeColor:
					case DesignerAction.FormatLineColor:
						// Only System.Drawing.Color arguments are converted. Any other argument,
						// including null, is passed on unchanged.
						if (actionArgs is Color)
						{
							actionArgs = DesignerHelper.ToDdrColor((Color)actionArgs);
						}
						break;
				}
				ICollection cmdResult;
				// If there is no command target, the action is dropped without an error. The
				// result collection from Execute is not used.
				CmdTarget?.Execute(Map(action), new object[] { actionArgs }, out cmdResult);
			}
		}

		#endregion Sections
	}
}
