/*
 * Adapts a section-report designer to the IReportDesignerView contract the Designer control works
 * through, and adds helpers on Designer for locating sections and views. NewReport and the Load
 * overloads call Activate, which asks the owning Designer to create a designer host and then
 * pushes its tab visibility settings into the main view. AttachHost binds the impl to that host's
 * root SectionReport: it hooks tab, report and undo events, registers a serialization service and
 * the Properties menu command. DetachHost unhooks this state and drops the report references.
 * Actions are either handled as special cases or translated through a static action-to-command map
 * into calls on the designer's command processor, gated by the command's current state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.SectionReportModel;
using ReportDesigner = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner;

namespace GrapeCity.ActiveReports.Design
{
	using CredentialsResolver2 = GrapeCity.ActiveReports.Design.AsyncCredentialsResolver;

	/// <summary>
	/// Provides a design-time environment for creating Active Reports
	/// by using a rich graphical interface and control drawing surface.
	/// </summary>
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		private sealed partial class ArReportImpl : IReportDesignerView
		{
		    /// <summary>
		    /// Owning control; its host, loader, settings and event handlers are reached through
		    /// this reference.
		    /// </summary>
		    private readonly Designer _designer;

			/// <summary>
			/// Only stores its arguments; there is no report or designer until AttachHost runs.
			/// </summary>
			public ArReportImpl(Designer owner, ILockableControls designerSettings)
			{
				_designer = owner;
				_designerSettings = designerSettings;
			}

			/// <summary>
			/// Null before AttachHost and after DetachHost.
			/// </summary>
			public object Report => _report;

			/// <summary>
			/// Reads return null and writes are silently dropped while no report is attached; the
			/// same holds for FontResolver.
			/// </summary>
			public ResourceLocator ResourceLocator
			{
				get => _report?.ResourceLocator;
				set { if (_report != null) _report.ResourceLocator = value; }
			}

			public IFontResolver FontResolver
			{
				get => _report?.FontResolver;
				set { if (_report != null) _report.FontResolver = value; }
			}

			/// <summary>
			/// Null whenever no report designer is attached.
			/// </summary>
			public UndoManager UndoManager => _reportDesigner?.UndoManager;

			public void UpdateToolbox()
			{
				ReportDesignerMain.UpdateToolbox();
			}
    
			#region Local members

			/// <summary>
			/// Container in which AttachHost registers the serialization service and from which
			/// DetachHost removes it.
			/// </summary>
			private IServiceContainer HostingServiceContainer => _designer._hostingServiceContainer;

		    /// <summary>
		    /// Closure that captures the exact view instance subscribed in AttachHost, so the
		    /// handler is removed from that view rather than whatever GetView returns later.
		    /// </summary>
		    private Action _unsubscribeSelTab;
			private SectionReport _report;
			/// <summary>
			/// Set only by the three-argument XmlReader Load; the two-argument overload passes
			/// null.
			/// </summary>
			private string _reportDisplayName;

			public ReportDesigner ReportDesigner => _reportDesigner;
			/// <summary>
			/// Resolved again on every access; null when no designer is attached or its default
			/// view is not a ReportDesignerMain.
			/// </summary>
			public ReportDesignerMain ReportDesignerMain => _reportDesigner?.GetView(ViewTechnology.Default) as ReportDesignerMain;

			/// <summary>
			/// Host creation must come first, because each Set* call returns early while
			/// ReportDesignerMain is still null. A null loader is replaced by a default
			/// EndUserDesignerLoader.
			/// </summary>
			private void Activate(DesignerLoader loader)
			{
				_designer.CreateDesignerHost(loader ?? new EndUserDesignerLoader());
				SetReportTabsVisible(_designer.ReportTabsVisible);
				SetReportTabsPanelVisible(_designer.ReportTabsPanelVisible);
				SetEnablePreview(_designer.EnablePreview);
				SetEnableScripting(_designer.EnableScripting);
			}

			/// <summary>
			/// All four Set* methods do nothing without a main view; PerformLayout makes the tab
			/// strip re-arrange after a tab is shown or hidden.
			/// </summary>
			public void SetEnablePreview(bool value)
			{
				if (ReportDesignerMain == null) return;
				ReportDesignerMain.PreviewTabVisible = value;
				ReportDesignerMain.PerformLayout();
			}

			public void SetEnableScripting(bool value)
			{
				if (ReportDesignerMain == null) return;
				ReportDesignerMain.ScriptTabVisible = value;
				ReportDesignerMain.PerformLayout();
			}

			public void SetReportTabsVisible(bool value)
			{
				if (ReportDesignerMain == null) return;
				ReportDesignerMain.ReportTabsVisible = value;
				ReportDesignerMain.PerformLayout();
			}

			public void SetReportTabsPanelVisible(bool value)
			{
				if (ReportDesignerMain == null) return;
				ReportDesignerMain.ReportTabsPanelVisible = value;
				ReportDesignerMain.PerformLayout();
			}

			/// <summary>
			/// Pulls the DI container and data source service from the designer host's service
			/// container, builds a field source over the root SectionReport, and hands it to the
			/// shared resolver.
			/// </summary>
			public void ResolveControlsCredentials()
			{
				var sc = _designer.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
				var diContainer = sc.GetService(typeof(IDIContainer)) as DIContainer;
				var ddrResolveService = sc.GetService(typeof(IDataSourceService)) as IDataSourceService;
				var resolveService = diContainer.GetRequiredService<CredentialsService>();
				_credentialsResolver.ResolveCredentials(SectionFieldSourceFactory.CreateInstance((SectionReport)_designer._host.RootComponent, _designer, resolveService, ddrResolveService));
			}

			/// <summary>
			/// One resolver per impl, reused across every ResolveControlsCredentials call.
			/// </summary>
			private readonly CredentialsResolver2 _credentialsResolver = new CredentialsResolver2();

			/// <summary>
			/// The host's root component must be a SectionReport with a ReportDesigner whose
			/// default view is a ReportDesignerMain; the casts throw otherwise.
			/// </summary>
			public void AttachHost(IDesignerHost host)
			{
				_reportDesigner = (ReportDesigner) host.GetDesigner(host.RootComponent);
				var mainView = (ReportDesignerMain)_reportDesigner.GetView(ViewTechnology.Default);
				mainView.SelectedTabChanged += TabControl_SelectedTabChanged;
				_unsubscribeSelTab = () => { mainView.SelectedTabChanged -= TabControl_SelectedTabChanged; };
				_report = (SectionReport) _designer._host.RootComponent;
				HostingServiceContainer.AddService(typeof (IDesignerSerializationService),
					new DesignerSerializationService(_designer._host));
				mainView.LocateCredentials += _designer.OnLocateCredentialsSection;

				var menuService = (IMenuCommandService)((IComponent)_report).Site.GetService(typeof(IMenuCommandService));
				// The Properties command is created once per impl and added only when the menu
				// service doesn't already hold that CommandID, so re-attaching doesn't register it
				// twice.
				if (_menuCmdProperties == null)
					_menuCmdProperties = new MenuCommand(_designer.OnProperties, StandardCommands.Properties);
				if (menuService.FindCommand(_menuCmdProperties.CommandID) == null)
					menuService.AddCommand(_menuCmdProperties);

				_report.Changed += OnReportChanged;
				// Undo history is cleared after hooks are in place, so the load that produced this
				// report can't be undone by the user.
				ReportDesigner.UndoManager.Clear();
				// Undo changes are forwarded to the Designer's own change handler.
				if (UndoManager != null)
				UndoManager.Changed += _designer.OnReportChanged;
				((IARDesignerService)_designer).UpdateEUDToolBars();
			}

			/// <summary>
			/// Returns at once if nothing was attached; otherwise unhooks undo, tab and report
			/// events before nulling the references they depend on.
			/// </summary>
			public void DetachHost()
			{
				if (_reportDesigner == null) return;
				if (UndoManager != null)
				UndoManager.Changed -= _designer.OnReportChanged;
				if (_unsubscribeSelTab != null)
				{
					_unsubscribeSelTab();
					_unsubscribeSelTab = null;
				}
				if (_report != null)
				{
					_report.Changed -= OnReportChanged;
					_report.LocateCredentials -= _designer.OnLocateCredentialsSection;
				}
				_report = null;
				HostingServiceContainer.RemoveService(typeof(IDesignerSerializationService));
				_reportDesigner = null;
			}

	    	/// <summary>
	    	/// Only DesignerReportType.Section is accepted; any other value throws
	    	/// ArgumentException before a host is created.
	    	/// </summary>
	    	public void NewReport(DesignerReportType reportType)
			{
				if (reportType != DesignerReportType.Section)
					throw new ArgumentException("Specified report type not supported");
				Activate(null);

				// Building the template inside one designer transaction groups the clear and load
				// as a single change.
				using (var transaction = _designer._host.CreateTransaction("New report"))
				{
					ReportDesigner.ClearReport();
					// The template has one Detail section plus a page header/footer pair and uses
					// CrossPlatform compatibility; it is serialized and loaded into the hosted
					// report rather than assigned directly.
					var report = new SectionReport {CompatibilityMode = CompatibilityModes.CrossPlatform};
					report.Sections.Add(new Detail {Name = CommonResources.DefaultSectionReportDetailName});
					report.Sections.InsertPageHF();
					MemoryStream memory = new MemoryStream();
					using (XmlWriter writer = XmlWriter.Create(memory))
					{
						report.SaveLayout(memory);
						// SaveLayout leaves the stream at its end; without rewinding, the reader
						// would find no layout to load.
						memory.Position = 0;
						using (XmlReader reader = XmlReader.Create(memory))
							_designer.ARReport.LoadLayout(reader);
					}
					transaction.Commit();
				}

				// Undo and dirty state are reset so a fresh report starts clean and with nothing
				// to undo.
				ReportDesigner.UndoManager.Clear();
				_report.IsDirty = false;
			}

			/// <summary>
			/// The path goes to the loader, and undo plus the dirty flag are reset afterwards.
			/// </summary>
			public void Load(string path)
			{
				Activate(new EndUserDesignerLoader(path));
				ReportDesigner.UndoManager.Clear();
				_report.IsDirty = false;
			}

			/// <summary>
			/// Unlike the path overload, neither undo history nor the dirty flag is reset here.
			/// </summary>
			public void Load(Stream stream)
			{
				Activate(null);
				_report.LoadLayout(stream);
			}

			public void Load(XmlReader reader, string basePath)
			{
				Load(reader, basePath, null);
			}

			/// <summary>
			/// Uses _report right after Activate, so the newly created host must already be
			/// attached.
			/// </summary>
			public void Load(XmlReader reader, string basePath, string displayName)
			{
				_reportDisplayName = displayName;
				Activate(null);
				_report.LoadLayout(reader);
				// BaseUri changes only when a base path is given and a resource locator exists; an
				// unparsable directory leaves it unchanged.
				if (!string.IsNullOrEmpty(basePath) && _report.ResourceLocator != null)
				{
					var pathDir = Path.GetDirectoryName(basePath);
					// For basePath "reports/sales.rpx" the directory is "reports"; appending the
					// separator makes the URI end in one, so relative resource names resolve
					// inside that folder instead of replacing its last segment.
					if (Uri.TryCreate(pathDir + Path.DirectorySeparatorChar, UriKind.RelativeOrAbsolute, out var uri))
						_report.ResourceLocator.BaseUri = uri;
				}
			}

			public void SaveReport(string path)
			{
				// The dirty flag is read before saving; the viewer is invalidated only when there
				// were unsaved changes. The other two SaveReport overloads follow the same
				// pattern.
				bool wasDirty = this._report.IsDirty;
				_report.SaveLayout(path);
				if (wasDirty)
					ReportDesignerMain.InvalidateViewer();
			}

			public void SaveReport(Stream stream)
			{
				bool wasDirty = this._report.IsDirty;
				_report.SaveLayout(stream);
				if (wasDirty)
					ReportDesignerMain.InvalidateViewer();
			}

			public void SaveReport(XmlWriter writer)
			{
				bool wasDirty = this._report.IsDirty;
				_report.SaveLayout(writer);
				if (wasDirty)
					ReportDesignerMain.InvalidateViewer();
			}

			/// <summary>
			/// Created lazily by the first AttachHost and reused on later attaches.
			/// </summary>
			private MenuCommand _menuCmdProperties;

			public void ExitEditModeImmediately()
			{
			}

			#region GetActionMap
		    /// <summary>
		    /// Static, so shared by every instance; the query and execute methods read it through
		    /// GetActionMap.
		    /// </summary>
		    private static Dictionary<DesignerAction, CommandID> __actionsMap;
	        private static Dictionary<CommandID, DesignerAction> __reverseActionsMap;

			private ReportDesigner _reportDesigner;
			private readonly ILockableControls _designerSettings;
			/// <summary>
			/// Backing state for EnableChartWizard, flipped by the EnableChartWizard action.
			/// </summary>
			private bool _enableChartWizard;

			#endregion

	    	/// <summary>
	    	/// Does nothing while no designer or main view is attached.
	    	/// </summary>
	    	public void ExecuteAction(DesignerAction action, object arg)
			{
				var reportDesigner = ReportDesigner;
				var reportDesignerMain = ReportDesignerMain;
				if (reportDesigner == null || reportDesignerMain == null)
					return;
				switch (action)
				{
					case DesignerAction.EditScript:
						// The Script tab is selected only when scripting is enabled, and the
						// editor then takes focus so typing goes straight into it.
						if (!_designer.EnableScripting) return;
						reportDesignerMain.SelectedDesignerTab = DesignerTab.Script;
						reportDesignerMain.ScriptEditor.Focus();
						return;
					case DesignerAction.EditDesigner:
						if (!reportDesigner.DesignerTabActive)
							reportDesignerMain.SelectedDesignerTab = DesignerTab.Designer;
						return;
					case DesignerAction.EditPreview:
						// The Preview tab is selected only when preview is enabled and not already
						// active.
						if (!reportDesigner.PreviewTabActive && _designer.EnablePreview)
							reportDesignerMain.SelectedDesignerTab = DesignerTab.Preview;
						return;
					case DesignerAction.EnableChartWizard:
						EnableChartWizard = !EnableChartWizard;
						break;
					case DesignerAction.OpenOutputFormatDialog:
						// The three dialog and wizard actions run only when QueryActionEnabled
						// agrees; for the two chart ones that is always true while a designer
						// exists.
						if (QueryActionEnabled(action))
							reportDesigner.OpenOutputFormatDialog();
						break;
	                case DesignerAction.OpenChartCustomize:
		                if (QueryActionEnabled(action))
		                    reportDesigner.OpenChartCustomize(arg);
		                break;
	                case DesignerAction.OpenChartWizard:
		                if (QueryActionEnabled(action))
		                    reportDesigner.OpenChartWizard(arg);
						break;
	                default:
	                    // Mapped commands run only when the processor reports a state that is
	                    // enabled; the argument is passed as a one-element array.
	                    if (GetActionMap().TryGetValue(action, out var command))
	                    {
	                        CommandState commandState = reportDesigner.CommandProcessor.GetCommandState(command);
		                    if (commandState != null && commandState.Enabled)
			                    reportDesigner.CommandProcessor.ProcessMenuCommand(command, new[] {arg});
						}
		                break;
	            }
			}

			/// <summary>
			/// Tab actions report which tab is active. A mapped command counts as checked only when
			/// its state Value is a bool, and any other case yields false.
			/// </summary>
			public bool QueryActionChecked(DesignerAction action)
			{
				if (ReportDesigner == null) return false;
				switch (action)
				{
					case DesignerAction.EditScript: return ReportDesigner.ScriptTabActive;
					case DesignerAction.EditDesigner: return ReportDesigner.DesignerTabActive;
					case DesignerAction.EditPreview: return ReportDesigner.PreviewTabActive;
					case DesignerAction.EnableChartWizard: return EnableChartWizard;
					default:
						if (GetActionMap().TryGetValue(action, out var command))
						{
							CommandState commandState = ReportDesigner.CommandProcessor.GetCommandState(command);
							if (commandState != null && commandState.Value is bool)
								return (bool) commandState.Value;
						}
						break;
				}
				return false;
			}

			/// <summary>
			/// Tab, line-format and chart actions are always enabled, the table, tablix and
			/// data-region wizards never are, and the output-format dialog asks the designer.
			/// Everything else follows its mapped command's state, with unmapped actions reported
			/// as disabled.
			/// </summary>
			public bool QueryActionEnabled(DesignerAction action)
			{
				if (ReportDesigner == null) return false;
				switch (action)
				{
					case DesignerAction.EditScript:
					case DesignerAction.EditPreview:
					case DesignerAction.EditDesigner:
					case DesignerAction.FormatLineStyle:
					case DesignerAction.FormatLineColor:
					case DesignerAction.OpenChartCustomize:
					case DesignerAction.OpenChartWizard:
						return true;
                    case DesignerAction.OpenOutputFormatDialog:
						return ReportDesigner.CanOpenOutputFormatDialog();
					case DesignerAction.EnableChartWizard:
						return true;
					case DesignerAction.OpenTableWizard:
					case DesignerAction.OpenTablixWizard:
					case DesignerAction.OpenDataRegionWizard:
						return false;
				}
				if (GetActionMap().TryGetValue(action, out var commandID))
				{
					CommandState commandState = ReportDesigner.CommandProcessor.GetCommandState(commandID);
					if (commandState != null) return commandState.Enabled;
				}
				return false;
			}

			/// <summary>
			/// Needs no attached designer: the six listed actions are hidden and every other action
			/// is visible.
			/// </summary>
			public bool QueryActionVisible(DesignerAction action)
			{
				switch (action)
				{
					case DesignerAction.ConvertToMaster:
					case DesignerAction.ReportSlicers:
					case DesignerAction.ReportParts:
					case DesignerAction.OpenTableWizard:
					case DesignerAction.OpenTablixWizard:
					case DesignerAction.OpenDataRegionWizard:
						return false;
				}
				return true;
			}

			/// <summary>
			/// Returns the mapped command's raw state value; null when there is no designer, no
			/// mapping or no state.
			/// </summary>
			public object QueryActionValue(DesignerAction action)
			{
				if (ReportDesigner == null) return null;
				if (GetActionMap().TryGetValue(action, out var command))
				{
					CommandState commandState = ReportDesigner.CommandProcessor.GetCommandState(command);
					if (commandState != null) return commandState.Value;
				}
				return null;
			}

			public DesignerTab ActiveTab
			{
				// Falls back to the Designer tab when no main view exists.
				get => ReportDesignerMain?.SelectedDesignerTab ?? DesignerTab.Designer;
				set { if (ReportDesignerMain != null) ReportDesignerMain.SelectedDesignerTab = value; }
			}

			/// <summary>
			/// Handlers go to the current view's tab controller; one added while no view exists is
			/// dropped, and handlers are not carried over to a view attached later.
			/// </summary>
			public event EventHandler ActiveTabChanged
			{
				add { if (ReportDesignerMain != null) ReportDesignerMain.DesignerTabController.SelectionChanged += value; }
				remove { if (ReportDesignerMain != null) ReportDesignerMain.DesignerTabController.SelectionChanged -= value; }
			}

			/// <summary>Gets or sets the value indicating whether more changes to the custom report are saved.</summary>
			/// <returns>true if there are unsaved changes to the custom report or false if there are no unsaved changes. </returns>
			public bool IsDirty
			{
				// Requires an attached report; _report is dereferenced without a check.
				get => _report.IsDirty;
			    set => _report.IsDirty = value;
			}

			#endregion

			private void TabControl_SelectedTabChanged(object sender, CurrentTabChangedEventArgs e)
			{
				// Flushing the loader first lets pending designer edits reach the loader before
				// listeners react to the new tab.
				_designer._loader.Flush();

				DesignerTabChangedEventArgs args = new DesignerTabChangedEventArgs(ActiveTab);
				((IARDesignerService) _designer).OnDesignerTabChanged(args);
			}

			private void OnReportChanged(object sender, EventArgs e)
			{
				// Passing true repaints child controls as well as the Designer itself.
				_designer.Invalidate(true);
			}
		}

		internal Rectangle GetSectionBounds(Section section)
		{
			var designSurfaceView = GetReportDesignerView()
				.DesignSurfaceView;
			// The bounds stay in design-surface coordinates, the space GetPointForSectionReport
			// converts into. An empty Rectangle is returned when the section has no surface.
			var sectionSurface = designSurfaceView
				.Items
				.OfType<SectionSurface>()
				.Where(box => box.Section == section)
				.Select(box => box.Bounds)
				.FirstOrDefault();
			return sectionSurface;
		}

		/// <summary>
		/// Returns null when the root designer is not a ReportDesigner or its default view is not a
		/// ReportDesignerMain.
		/// </summary>
		internal ReportDesignerView GetReportDesignerView()
		{
			var host = _host.GetDesigner(_host.RootComponent) as ReportDesigner;
			if (host == null)
				return null;
			var view = host.GetView(ViewTechnology.Default) as ReportDesignerMain;
			return view == null
				? null
				: view.DesignerPage.ReportDesignerView;
		}

		/// <summary>
		/// Returns null when the root designer is not a ReportDefinitionDesigner or
		/// DesignerUtilities.IsFplReport holds for its page report; otherwise hit-testing is
		/// delegated to SectionAt.
		/// </summary>
		private object PageSectionAt(Point point)
		{
			var designer = _host.GetDesigner(_host.RootComponent) as ReportDefinitionDesigner;
			if (designer == null)
				return null;
			if (DesignerUtilities.IsFplReport(designer.PageReport))
				return null;
			return designer.SectionAt(point);
		}

		private void OnDesignerHostUnload()
		{
			// Sends this control as the sender; nothing happens when no handler is registered.
			designerHostUnloadHandler?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// This method is for unit tests only! Do not use in product code!
		/// </summary>
		internal void FOR_TEST_ONLY_SetActiveTab(DesignerTab tab)
		{
			_impl.ActiveTab = tab;
		}

		/// <summary>
		/// This property is for unit tests only! Do not use in product code!
		/// </summary>
		[Browsable(false)]
		internal IReportDesignerView FOR_TEST_ONLY_ReportDesignerImpl => _impl;

		/// <summary>
		/// This method is for unit tests only! Do not use in product code!
		/// </summary>
		internal void FOR_TEST_ONLY_SetDesignerSettings(ILockableControls value)
		{
			// Changes only the Designer's field; the impl keeps the settings it received in its
			// constructor.
			_designerSettings = value;
		}

		/// <summary>
		/// This method is for unit tests only! Do not use in product code!
		/// </summary>
		internal void UpdateToolbarsForTestsOnly()
		{
			ToolsHandler.UpdateToolBars();
		}

		/// <summary>
		/// This method is for unit tests only! Do not use in product code!
		/// </summary>
		internal static IEnumerable<ToolStripItem> GetItemsExposed(ToolStrip toolStrip)
		{
			return ToolStripHandler.GetItems(toolStrip);
		}

		/// <summary>
		/// This property is for unit tests only! Do not use in product code!
		/// </summary>
		internal static IList<float> ZoomValuesExposed => ZoomLevels.Values;

		/// <summary>
		/// This property is for unit tests only! Do not use in product code!
		/// </summary>
		internal static IList<string> ZoomCaptionsExposed => ZoomLevels.ValueStrings;

		/// <summary>
		/// This method is for unit tests only! Do not use in product code!
		/// </summary>
		internal void CreateHandleExposed() => CreateHandle();

		/// <summary>
		/// This method is for unit tests only! Do not use in product code!
		/// </summary>
		internal void DestroyHandleExposed() => DestroyHandle();

		/// <summary>
		/// This property is for unit tests only! Do not use in product code!
		/// </summary>
		internal ToolStripHandler ToolsHandlerExposed => ToolsHandler;
	}
}
