/*
 * Hosts the three report views (layout designer, script editor and preview) as fill-docked panels
 * that a tab controller switches between, with a top-docked container that holds the tab buttons
 * and the zoom slider. The constructor builds the panels, hooks the component-change and
 * command-state services, and registers with a theme manager when one is found. Each tab switch
 * runs DesignerTabControllerSelectionChanged, which shows one panel, resets the selection,
 * refreshes the toolbox and raises SelectedTabChanged. The script editor and the viewer are
 * created on first access and kept until Dispose. Preview re-renders only when the report is
 * dirty, newly loaded or invalidated; otherwise the last rendered document stays.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using CalroRenamics.Globalization;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Tools;


namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    using IUIService = System.Windows.Forms.Design.IUIService;
    using CommandStateService = GrapeCity.ActiveReports.Design.Win.Internal.ICommandStateNotifier;
	/// <summary>
	/// Main control for Report Designer. Has all the panels controlling views for report.
	/// </summary>
	internal sealed class ReportDesignerMainControl : UserControl, IColorableControl
	{
		/// <summary>
		/// Runs once per type before the first instance is created, so the resource setup precedes
		/// every CommonResources lookup made by instances, including the error texts thrown from
		/// LoadReportIntoViewer.
		/// </summary>
		static ReportDesignerMainControl()
		{
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}

		/// <summary>
		/// May be null when the host does not offer the service; then property changes are not
		/// tracked here.
		/// </summary>
		private readonly IComponentChangeService _componentChangeService;
		private readonly IDesignerHost _designerHost;
		private readonly IPackageService _packageService;
		private readonly IPreviewService _previewService;
		/// <summary>
		/// Never null after construction: the constructor reuses the host's notifier or creates one
		/// and registers it on the host.
		/// </summary>
		private readonly CommandStateService _commandsStatus;

		private readonly ReportDesigner _reportDesigner;
		private IARDesignerService _endUserDesignerService;
		private DesignerTabPanel _designerPanel;
		private Panel _previewPanel;
		private Panel _scriptPanel;
		/// <summary>
		/// Clone of the root report rendered in the preview when no preview service exists; owned
		/// here and disposed on re-render and in Dispose.
		/// </summary>
		private SectionReport _previewReport;
		private Document.SectionDocument _previewDocument;
		private SectionReport _report;
		private bool _reportLoading;
		private ScriptEditorControl _scriptEditor;
		private DesignerTabController _designerTabController;
		private Viewer.Win.Viewer _viewer;
		private CustomLayoutContainer _customLayoutContainer;
		/// <summary>
		/// Set by the report's LayoutLoaded event and cleared after every preview attempt; while
		/// true the next preview rebuilds even if the report is not dirty.
		/// </summary>
		private bool _newReportLoaded;
		/// <summary>
		/// Set by InvalidateViewer and cleared with _newReportLoaded; it forces the same rebuild.
		/// </summary>
		private bool _invalidateViewer;

		/// <summary>
		/// 1 means 100%; pushed to the zoom slider on every command-state change.
		/// </summary>
		private float _zoomVal = 1;
		private bool _previewTabVisible = true;

		/// <summary>
		/// BOOL: toggles display of designer/script/preview tabs
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool ReportTabsPanelVisible { get; set; } = true;

		/// <summary>
		/// Create main control inside Report Designer. Accepts IReportDesigner as input parameter.
		/// </summary>
		/// <param name="reportDesigner">Current report designer object whiich controls control design mode</param>
		public ReportDesignerMainControl(ReportDesigner reportDesigner)
		{
			// The host must be stored before InitializeComponent, because the layout container
			// built there receives _designerHost.
			this._reportDesigner = reportDesigner;
			this._designerHost = this._reportDesigner.Host;

			// Creates the panels and the tab controller; the SelectionChanged subscription further
			// down depends on them existing.
			InitializeComponent();

			_componentChangeService = _designerHost.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (_componentChangeService != null)
			{
				_componentChangeService.ComponentChanged += componentChangeService_ComponentChanged;
			}

			// Reuses a notifier already on the host, otherwise registers a new one so every later
			// lookup on the host shares this instance.
			_commandsStatus = (CommandStateService)_designerHost.GetService(typeof(CommandStateService));
			if (_commandsStatus == null)
			{
				_commandsStatus = new GrapeCity.ActiveReports.Design.Services.CommandsStatusService(_designerHost);
				_designerHost.AddService(typeof(CommandStateService), _commandsStatus);
			}

			_packageService = reportDesigner.PackageService;
			_previewService = reportDesigner.PreviewService;
			// Theme manager is looked up on the host first, then on the package service, then on
			// the CodeDom package service. When all are null, theme registration is skipped and
			// the viewer's RunningInsideVisualStudio is set to false.
			ThemeManager = _designerHost.GetService(typeof(IThemeManager)) as IThemeManager ?? _packageService?.ThemeManager ?? reportDesigner.CodeDomPackageService?.ThemeManager;
			ThemeManager?.AddControl(this);

			_designerTabController.SelectionChanged += DesignerTabControllerSelectionChanged;
			_commandsStatus.CommandsStateChanged += CommandsStatusOnCommandsStateChanged;
			// The chain assigns true from right to left. PreviewTabVisible is already true, so its
			// setter does not call PerformLayout here.
			ReportTabsPanelVisible = ReportTabsVisible = PreviewTabVisible = ScriptTabVisible = true;

			// Adds an empty DI container only when the host has none; OnLocateSectionCredentials
			// reads IDIContainer from the services.
			if (_designerHost.GetService(typeof(IDIContainer)) == null)
			{
				_designerHost.AddService(typeof(IDIContainer), new DIContainer(null));
			}
			DesignerServices.EnsureDataServices(_designerHost);

			// With a package service but no preview service, reading ReportViewer creates the
			// viewer now instead of on the first preview.
			if (_packageService != null && _previewService == null)
			{
				//ReportViewer will be created during IPackageService prepareDesigner method but this call is required for the plugin window distinguishing purpose
#pragma warning disable IDE0059
				var value = ReportViewer;
#pragma warning restore
			}
		}

		/// <summary>
		/// Fires when we try to preview the report.
		/// </summary>
		internal event LocateCredentialsEventHandler LocateCredentials;
		/// <summary>
		/// Lets callers check for subscribers; LoadReportIntoViewer adds its own resolver only when
		/// this event has no handlers.
		/// </summary>
		internal bool HasLocateCredentialsSubscribers => LocateCredentials != null;

		private IThemeManager ThemeManager { get; }

		/// <summary>
		/// update control colors when Theme is changed
		/// </summary>
		public IEnumerable<GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableElement> GetElements()
		{
			// Concatenates in tab order: designer, script, preview.
			return _designerPanel.GetComponentElements().Concat(_scriptPanel.GetComponentElements())
				.Concat(_previewPanel.GetComponentElements());
		}

		/// <summary>
		/// Get children control for setting colors for control in ReportDesignerMainControl
		/// </summary>
		/// <returns>IEnumerable<IColorableControl> of childs</returns>
		public IEnumerable<IColorableControl> GetChildControls()
		{
			// Only the layout container is reported as a child; the viewer and the script editor
			// are registered with ThemeManager directly.
			return new IColorableControl[] { _customLayoutContainer };
		}

		/// <summary>
		/// App should re apply colors when Theme is changed
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		/// <summary>
		/// Refreshes the button states and pushes _zoomVal to the slider, so a zoom set through the
		/// Zoom property shows up on the slider at the next state change.
		/// </summary>
		private void CommandsStatusOnCommandsStateChanged(object sender, EventArgs eventArgs)
		{
			_customLayoutContainer.UpdateButtonStates();
			_customLayoutContainer.UpdateZoomSliderValue(_zoomVal);
		}

		/// <summary>
		/// Returns End User Designer's service if exists.
		/// </summary>
		internal IARDesignerService EUDService
		{
			// The service is cached once it is found; a null lookup is repeated on the next call.
			get
			{
				if (_endUserDesignerService == null)
				{
					if (_designerHost != null)
						_endUserDesignerService = _designerHost.GetService(typeof(IARDesignerService)) as IARDesignerService;
				}

				return _endUserDesignerService;
			}
		}

		/// <summary>
		/// Designer host interface object
		/// </summary>
		internal IDesignerHost DesignerHost => _designerHost;
		/// <summary>
		/// Gets or sets the current color theme
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		internal ColorTheme ColorTheme
		{
			// Write-only; the value goes straight to the designer panel and nothing is stored
			// here.
			set { DesignerPage.ColorTheme = value; }
		}

		/// <summary>
		/// Access to the designer tab panel within tabcontroller to interact with the specific panel.
		/// </summary>
		internal DesignerTabPanel DesignerPage => _designerPanel;

		/// <summary>
		/// Access to the script tab panel within tabcontroller to interact with the specific panel.
		/// </summary>
		internal Panel ScriptPage => _scriptPanel;

		/// <summary>
		/// Access to the preview tab panel within tabcontroller to interact with the specific panel.
		/// </summary>
		internal Panel PreviewPage => _previewPanel;

		/// <summary>
		/// Plain flag with no side effects inside this control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool Loading
		{
			get { return _reportLoading; }
			set { _reportLoading = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		internal bool DisablePreview
		{
			// Inverse of PreviewTabVisible. Setting true hides the preview tab button through the
			// resulting layout pass.
			get { return !PreviewTabVisible; }
            set { PreviewTabVisible = !value; }
        }

		/// <summary>
		/// Gets or sets selected designer tab.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public DesignerTab SelectedDesignerTab
		{
			get
			{
				// Returns (DesignerTab)(-1) once Dispose has cleared the controller.
				return _designerTabController == null ? (DesignerTab)(-1) : _designerTabController.SelectedDesignerTab;
			}
			set
			{
                       // The callback runs only when the service is a FlatDesigner, and it runs
                       // before the controller switches tabs.
                       var eudService =EUDService as FlatDesigner;
                       eudService?.DeignerTabChanged?.Invoke(value);

                if (_designerTabController != null)
				{
					_designerTabController.SelectedDesignerTab = value;
				}
				if (value == DesignerTab.Script)
				{
					// The ScriptEditor getter creates the editor when needed, so focusing works
					// even if the script tab was never shown.
					ScriptEditor.Focus();
				}
			}
		}

		internal DesignerTabController DesignerTabController => _designerTabController;

		/// <summary>
		/// Gets or sets current zoom factor
		/// 0.6 to 5
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal float Zoom
		{
			// No range check is done here. The stored value is what the slider shows at the next
			// command-state change.
			set
			{
				_zoomVal = value;
				DesignerPage.ReportDesignerView.Zoom = value;
			}
			get
			{
				return _zoomVal;
			}
		}

		#region Report Property Implementation

		/// <summary>
		/// Report being designed/edited.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SectionReport Report
		{
			get
			{
				return _report;
			}
			set
			{
				// Assigning the same instance again does nothing, which prevents duplicate event
				// subscriptions.
				if (!ReferenceEquals(_report, value))
				{
					if (_report != null)
					{
						// Detaches the old report so it no longer marks the preview stale or
						// forwards credential requests.
						_report.LayoutLoaded -= ReportOnLayoutLoaded;
						_report.LocateCredentials -= OnLocateCredentials;
					}
					_report = value;
					if (_report != null)
					{
						_report.LayoutLoaded += ReportOnLayoutLoaded;
						_report.LocateCredentials += OnLocateCredentials;
					}
					// Null is passed on too, leaving the designer view without a report.
					_designerPanel.ReportDesignerView.Report = _report;
				}
			}
		}

		private void ReportOnLayoutLoaded(object sender, EventArgs eventArgs)
		{
			// Makes the next preview selection rebuild its output.
			_newReportLoaded = true;
		}

		private void OnLocateCredentials(object sender, LocateCredentialsEventArgs args)
		{
			// Re-raises the report's request to this control's own subscribers.
			LocateCredentials?.Invoke(sender, args);
		}

		internal void InvalidateViewer()
		{
			// Forces the next preview selection to rebuild even when the report is not dirty.
			_invalidateViewer = true;
		}

		private void LoadReportIntoViewer(SectionReport report, bool isolated)
		{
			// Quietly returns while the viewer has not been created.
			if (_viewer == null)
			{
				return;
			}
			// Both exceptions below are caught by OnPreviewPanelSelected and shown through the
			// viewer's HandleError.
			if (report.Sections.Count == 0)
			{
				// assuming that there must be at least one section
				throw new ArgumentException(CommonResources.InvalidReportNoSections);
			}

			_viewer.PreviewPages = Globals.PreviewPages;

			// A report with any non-empty ReportServerUri is rejected.
			if (!string.IsNullOrEmpty(report.ReportServerUri))
			{
				throw new NotSupportedException(CommonResources.ServerReportNotSupported);
			}

			//Attention! This code is part of the locator functionality.
			if (LocateCredentials is null)
				LocateCredentials += OnLocateSectionCredentials;
			// The current combined delegate is attached, so handlers added to LocateCredentials
			// after this call do not reach this report.
			report.LocateCredentials += LocateCredentials;
			_viewer.LoadDocument(report);
		}

		//Attention! This code is part of the locator functionality. Use this method only as LocateCredentialEventArg(args) handler.
		private void OnLocateSectionCredentials(object sender, LocateCredentialsEventArgs args)
		{
			// Service container, DI container and schema provider all come from the host's
			// services.
			IServiceContainer serviceContainer = _designerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
			DIContainer diContainer = serviceContainer.GetService(typeof(IDIContainer)) as DIContainer;
			SchemaProvider schemaProvider = serviceContainer.GetService(typeof(SchemaProvider)) as SchemaProvider;
			CredentialsService credentialsService = diContainer.GetRequiredService<CredentialsService>();
			// Only data sources exposing IDbConnectionProperties are handled; for others the args
			// stay unchanged.
			if (credentialsService != null && args.DataSource is IDbConnectionProperties)
			{
				var connectionProperties = args.DataSource as IDbConnectionProperties;
				// Resolves with the connection string and provider name in
				// CredentialsMode.IdentityOnly, passing this control and the schema provider.
				var legacyDataSource = credentialsService.ResolveCredentials(connectionProperties.ConnectionString,
					connectionProperties.ProviderName,
						CredentialsMode.IdentityOnly, this,
						schemaProvider);
				// With no resolved value, the args keep their existing user name and password.
				if (legacyDataSource != null)
				{
					args.UserName = legacyDataSource.Value.UserName;
					args.Password = legacyDataSource.Value.Password;
				}
			}
		}

		#endregion

		#region Script Editor

		internal ScriptEditorControl ScriptEditor
		{
			get
			{
				// Built once. The handlers are added only here and removed in Dispose, and the
				// editor fills the script panel.
				if (_scriptEditor == null)
				{
					_scriptEditor = new ScriptEditorControl
					{
						ReportDesignerMain = this,
						Dock = DockStyle.Fill,
						Bounds = _scriptPanel.ClientRectangle
					};

					_scriptEditor.EditControl.SelectionChanged += EditControlOnSelectionChanged;
					// After each undo or redo, OnUndoRedo reassigns the report so the editor
					// reloads it.
					_reportDesigner.UndoManager.Changed += OnUndoRedo;
					_scriptPanel.Controls.Add(_scriptEditor);
					ThemeManager?.AddControl(_scriptEditor);
				}
				return _scriptEditor;
			}
		}

		/// <summary>
		/// A selection change in the editor makes the notifier recompute command states, which in
		/// turn refreshes the toolbar buttons.
		/// </summary>
		private void EditControlOnSelectionChanged(object sender, EventArgs eventArgs)
		{
			_commandsStatus.InvalidateCommandsState();
		}

		private void OnUndoRedo(object sender, EventArgs eventArgs)
		{
			_scriptEditor.Report = Report;
		}

		#endregion

		#region Preview

		internal bool IsReportViewerInitialized => _viewer != null;

		internal Viewer.Win.Viewer ReportViewer
		{
			get
			{
				if (_viewer == null)
				{
					// Created once and then reused for every preview.
					_viewer = new Viewer.Win.Viewer
					{
						Size = new Size(100, 100),
						Dock = DockStyle.Fill,
						AnnotationDropDownVisible = false,
						TouchModeButtonVisibility = GrapeCity.Viewer.Common.Model.TouchModeButtonVisibility.None
					};

					var eudService = EUDService;
					if (eudService != null)
					{
						// Scrolling mode is copied from the end-user designer service only when
						// that service exists.
						_viewer.ScrollingMode = eudService.ScrollingMode;
					}

					_viewer.DockPadding.Right = 2;

					// There is an issue in VS with the task window in VS where it is in WIN32 window in VS. DocumentPreview window provides no site to ReportViewer, This is a work around to supply a site to the ReportViewer for DocumentPreview.
					_viewer.Site = new PreviewSiteProxy(_designerHost, _viewer);
					// True exactly when a theme manager was found in the constructor.
					_viewer.RunningInsideVisualStudio = ThemeManager != null;
					_viewer.AutoBackgroundColor = false;
					_previewPanel.Controls.Add(_viewer);

					ThemeManager?.AddControl(_viewer);
				}
				return _viewer;
			}
		}

		/// <summary>
		/// Let's subscribe to the tab changing event. 
		/// </summary>
		internal event EventHandler<CurrentTabChangedEventArgs> SelectedTabChanged;
		#endregion

		/// <summary>
		/// Runs the cleanup only once thanks to the IsDisposed check. It detaches handlers,
		/// disposes child objects and nulls the fields before the base class disposes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!IsDisposed)
				{
					ThemeManager?.RemoveControl(this);

					if (_customLayoutContainer != null)
					{
						_customLayoutContainer.Dispose();
						_customLayoutContainer = null;
					}

					_designerTabController.SelectionChanged -= DesignerTabControllerSelectionChanged;

					if (_report != null)
					{
						_report.LayoutLoaded -= ReportOnLayoutLoaded;
						_report.LocateCredentials -= OnLocateCredentials;
					}

					if (_designerPanel != null)
					{
						_designerPanel.Dispose();
						_designerPanel = null;
					}

					if (_previewReport != null)
					{
						// The rendered document is disposed before the report that owns it.
						_previewReport.Document.Dispose();
						_previewReport.Dispose();
						_previewReport = null;
					}

					if (_previewDocument != null)
					{
						_previewDocument.Dispose();
						_previewDocument = null;
					}

					if (_viewer != null)
					{
						ThemeManager?.RemoveControl(_viewer);
						_viewer.Dispose();
						_viewer = null;
					}

					if (_previewPanel != null)
					{
						_previewPanel.Dispose();
						_previewPanel = null;
					}

					if (_scriptEditor != null)
					{
						ThemeManager?.RemoveControl(_scriptEditor);
						// Unsubscribes from the undo manager only while it is still alive, then
						// hides and disposes the editor.
						if (!_scriptEditor.IsDisposed)
						{
							if (_reportDesigner?.UndoManager != null && !_reportDesigner.UndoManager.IsDisposed)
							{
								_reportDesigner.UndoManager.Changed -= OnUndoRedo;
							}
							_scriptEditor.EditControl.SelectionChanged -= EditControlOnSelectionChanged;
							_scriptEditor.Visible = false;
							_scriptEditor.Dispose();
						}
						_scriptEditor = null;
					}

					if (_scriptPanel != null)
					{
						_scriptPanel.Dispose();
						_scriptPanel = null;
					}

					if (_designerTabController != null)
					{
						// Empties the controller's list only; the panels themselves were disposed
						// above.
						_designerTabController.Panels.Clear();
						_designerTabController = null;
					}

					if (_componentChangeService != null)
					{
						_componentChangeService.ComponentChanged -= componentChangeService_ComponentChanged;
					}

					if (_commandsStatus != null)
					{
						_commandsStatus.CommandsStateChanged -= CommandsStatusOnCommandsStateChanged;
					}
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// BOOL: toggles display of preview tab
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(true)]
		public bool PreviewTabVisible
		{
			get { return _previewTabVisible; }
			set
			{
				// PerformLayout runs only on a real change, so OnLayout reapplies the tab button
				// visibility.
				if (_previewTabVisible != value)
				{
					_previewTabVisible = value;
					PerformLayout();
				}
			}
		}
        
		/// <summary>
		/// BOOL: toggles display of script tab
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool ScriptTabVisible { get; set; }

		/// <summary>
		/// BOOL: toggles display of designer/script/preview tabs
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool ReportTabsVisible { get; set; }

		/// <summary>
		/// Example: ReportTabsVisible true, ScriptTabVisible true, PreviewTabVisible false shows
		/// the designer and script buttons and hides preview. With ReportTabsVisible false, all
		/// three buttons are hidden. The auto-properties do not trigger layout themselves; they
		/// apply at the next layout pass.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			if (_customLayoutContainer != null)
			{
				_customLayoutContainer.DesignerTabButtonVisible = ReportTabsVisible;
				_customLayoutContainer.ScriptTabButtonVisible = ReportTabsVisible && ScriptTabVisible;
				_customLayoutContainer.PreviewTabButtonVisible = ReportTabsVisible && PreviewTabVisible;
				_customLayoutContainer.Visible = ReportTabsPanelVisible;
			}
			base.OnLayout(levent);
		}

		private void DesignerTabControllerSelectionChanged(object sender, EventArgs e)
		{
			// Nothing happens when no panel is selected.
			if (_designerTabController.SelectedPanel == null) return;

			// The toolbox is enabled only while the designer panel is selected.
			UpdateToolbox();

			var selectionService = _designerHost.GetService(typeof(ISelectionService)) as ISelectionService;
			// script
			if (_designerTabController.SelectedPanel == _scriptPanel)
			{
				OnScriptPanelSelected(selectionService);
			}
			else if (_designerTabController.SelectedPanel == _previewPanel)
			{
				OnPreviewPanelSelected(selectionService);
			}
			else
			{
				OnDesignerPanelSelected(selectionService);
			}

			if (EUDService != null) EUDService.UpdateEUDToolBars();

			DesignerTab selectedTab = _designerTabController.SelectedDesignerTab;
			
			// The layout container is enabled only on the Designer tab.
			_customLayoutContainer.SetEnabled(selectedTab == DesignerTab.Designer);

			OnSelectedTabChanged(this, new CurrentTabChangedEventArgs(selectedTab));

			// Lets the host re-theme the control after each tab switch.
			if (ReApplyColors!=null)
				ReApplyColors(this);

		}

		/// <summary>
		/// Each visit reloads the current report into the editor so designer edits show up, clears
		/// the designer selection and focuses the editor.
		/// </summary>
		private void OnScriptPanelSelected(ISelectionService selectionService)
		{
			_scriptEditor = ScriptEditor;
			_scriptEditor.Report = _report;

			_scriptPanel.Visible = true;
			_scriptEditor.Visible = true;
			_previewPanel.Visible = false;

			selectionService.SetSelectedComponents(null);
			_scriptEditor.Focus();
		}

		private void OnPreviewPanelSelected(ISelectionService selectionService)
		{
			// Without a report, nothing is shown and the panels stay as they were.
			if (_report == null)
				return;

			selectionService.SetSelectedComponents(null);
			// The original cursor is restored in finally.
			Cursor cursor = Cursor;
			_viewer = ReportViewer;

			// Reuse rules: a run still in progress with a clean report is kept. A finished run is
			// kept unless the report is dirty, newly loaded or invalidated. Otherwise the run is
			// cancelled and disposed. An in-progress run with a dirty report matches neither
			// branch, and the code goes on to build again.
			if (_previewReport != null)
			{
				Document.SectionDocument doc = _previewReport.Document;
				if (doc.InProgress && !_report.IsDirty)
				{
					return;
				}
				else if (!doc.InProgress)
				{
					if (!_report.IsDirty && !_newReportLoaded && !_invalidateViewer)
					{
						return;
					}
					// Detaches the viewer before the document it shows is disposed.
					_viewer.Document = null;
					_previewReport.Cancel();
					doc.Dispose();
					_previewReport.Dispose();
					_previewReport = null;
				}
			}
			if (_previewDocument != null)
			{
				_previewDocument.Dispose();
				_previewDocument = null;
			}

			// Script and designer panels are disabled while rendering and re-enabled in finally.
			_scriptPanel.Visible = false;
			_scriptPanel.Enabled = false;

			if (_scriptEditor != null)
			{
				_scriptEditor.Visible = false;
			}

			_previewPanel.Visible = true;

			if (_designerPanel != null)
				_designerPanel.Enabled = false;

			try
			{
				Cursor = Cursors.WaitCursor;

				// use the preview service if supplied, otherwise the current (hard-coded) behavior
				if (_previewService != null)
				{
					// Preview service path: its stream is loaded as a section document. A null
					// result or stream loads nothing new.
					var previewContext = new PreviewContext(_designerHost);
					var result = _previewService.GetPreview(previewContext);

					var resultStream = result?.Stream;
					if (resultStream != null)
					{
						var doc = new Document.SectionDocument();
						doc.Load(resultStream);

						var printerSettings = result.PrinterSettings;
						// Printer settings are applied only when the array is non-empty.
						if (printerSettings != null && printerSettings.Length > 0)
						{
							doc.PrinterSettings = printerSettings;
						}

						_viewer.LoadDocument(doc);
					}
				}
				else
				{
					// Clone the report, as the preview will make modifications (such as maxpages)
					var sourceReport = (SectionReport)_designerHost.RootComponent;
					// Example: MaxPages 0 or -1 becomes Globals.PreviewPages; MaxPages 10 stays
					// 10.
					_previewReport = (SectionReport)(sourceReport as ICloneable).Clone();
					if (_previewReport.MaxPages <= 0)
						_previewReport.MaxPages = Globals.PreviewPages;

					// Debugging is switched on when VSHosted and the clone has script; the |=
					// never turns an existing true off.
					bool runningIsolated = _reportDesigner.VSHosted && _previewReport.HasScript;
					_previewReport.EnableScriptDebugging |= runningIsolated;

					LoadReportIntoViewer(_previewReport, runningIsolated);
				}
			}
			catch (Exception ex)
			{
				// Any failure, including the section and server checks in LoadReportIntoViewer, is
				// shown in the viewer instead of being thrown.
				_viewer.HandleError(ex);
			}
			finally
			{
				// Flags are cleared even after a failure, so a later visit re-renders only once
				// the report changes again.
				if (_designerPanel != null)
					_designerPanel.Enabled = true;
				if (_scriptPanel != null)
					_scriptPanel.Enabled = true;
				Cursor = cursor;
				_invalidateViewer = false;
				_newReportLoaded = false;
			}
		}


		private void OnDesignerPanelSelected(ISelectionService selectionService)
		{
			if (selectionService != null)
			{
				// Makes the report the only selected component.
				selectionService.SetSelectedComponents(new object[] { Report }, SelectionTypes.Replace);
			}

			_previewPanel.Visible = false;
			_scriptPanel.Visible = false;
			if (_scriptEditor != null)
				_scriptEditor.Visible = false;
		}

		/// <summary>
		/// The toolbox is enabled only for BaseToolbox instances; any toolbox found is refreshed.
		/// </summary>
		internal void UpdateToolbox()
		{
			IToolboxService toolbox = _designerHost.GetService(typeof(IToolboxService)) as IToolboxService;
			if (toolbox is BaseToolbox baseToolbox)
			{
				baseToolbox.Enabled = _designerTabController.SelectedPanel == _designerPanel;
			}
			toolbox?.Refresh();
		}

		private void componentChangeService_ComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Filters out no-op changes. Example: Script set to identical text fails the Equals
			// check, so the editor is not reloaded.
			if (e.Member == null) return;

			if (e.NewValue == e.OldValue) return;

			if (e.NewValue != null && e.NewValue.Equals(e.OldValue)) return;

			if (e.OldValue != null && e.OldValue.Equals(e.NewValue)) return;

			switch (e.Member.Name)
			{
				case "PageSettings":
					if (_designerPanel != null && _designerPanel.ReportDesignerView != null && _designerPanel.ReportDesignerView.HorizontalRuler != null && e.NewValue != e.OldValue )
					{
						// update designer's views ruler layouts
						_designerPanel.ReportDesignerView.HorizontalRuler.MarginRight = ((PageSettings)e.NewValue).Margins.Right;
						_designerPanel.ReportDesignerView.HorizontalRuler.Invalidate(true);
					}
					break;
				case "Script":
					// Pushes the new text into the editor, creating the editor if it does not
					// exist yet.
					ScriptEditor.Script = (string)e.NewValue;
					break;
				case "ScriptEditorPositionForUndo":
					// The undo and redo position members both move the editor caret to the
					// recorded point.
					ScriptEditor.EditorPosition = (Point)e.NewValue;
					break;
				case "ScriptEditorPositionForRedo":
					ScriptEditor.EditorPosition = (Point)e.NewValue;
					break;
			}

			// Section and report handlers run after the member switch for the same change.
			object component = e.Component;
			if (component is SectionReportModel.Section)
			{
				HandleSectionChange(e);
			}
			if (component is SectionReport)
			{
				HandleReportChange((SectionReport)component, e);
			}
		}

		/// <summary>
		/// Looks the service up on every access; nothing is cached.
		/// </summary>
		internal IUIService UISerivce
		{
			get { return (IUIService)_designerHost.GetService(typeof(IUIService)); }
		}

		internal CustomLayoutContainer FOR_TESTS_ONLY_CustomLayoutContainer
		{
			get { return _customLayoutContainer; }
		}

		/// <summary>
		/// Only shows a message; the script text itself is not converted.
		/// </summary>
		private void HandleReportChange(SectionReport activeReport, ComponentChangedEventArgs e)
		{
			if (e.Member.Name.Equals("ScriptLanguage"))
			{
				// Whitespace-only script counts as empty, so no warning appears.
				if (!string.IsNullOrEmpty(activeReport.Script.Trim()))
				{
					((IUIService)_designerHost.GetService(typeof(IUIService))).ShowMessage(CommonResources.Designer_ScriptLanguageChanged_Message, CommonResources.Designer_ScriptLanguageChanged_Caption, MessageBoxButtons.OK);
				}
			}
		}

		/// <summary>
		/// Renames are ignored while no report is assigned.
		/// </summary>
		private void HandleSectionChange(ComponentChangedEventArgs args)
		{
			if (_report == null)
			{
				return;
			}

			if (args.Member.Name.Equals("Name"))
			{
				// The surrounding pattern " {0}_" limits the check to handler names that start
				// with the old section name. If the user agrees, the Replace below substitutes
				// only those prefixes with the new section name.
				string oldSectionName = string.Format(" {0}_", args.OldValue);
				//Why do we search " {0}_" string?
				//If user renamed section AND it has some script related by naming section(someSectionName_eventName), we must find this script as well.
				//Spaces are important because event name may be equeal to the end of the old section name. For example, "oldName" and "someoldName_onFormat".
				if (_report.Script.Contains(oldSectionName))
				{
					var result = ((IUIService)_designerHost.GetService(typeof(IUIService))).ShowMessage(CommonResources.Designer_SectionNameChanged_Message, CommonResources.Designer_SectionNameChanged_Caption, MessageBoxButtons.YesNo);
					if (result == DialogResult.Yes)
					{
						// Example: renaming Detail to Body turns " Detail_Format" into "
						// Body_Format". A handler at the very start of the script, with no space
						// before it, is not matched.
						_report.Script = _report.Script.Replace(oldSectionName, string.Format(" {0}_", args.NewValue));
					}
				}
			}
		}

		private void OnSelectedTabChanged(object sender, CurrentTabChangedEventArgs args)
		{
			SelectedTabChanged?.Invoke(sender, args);
		}

		/// <summary>
		/// Panels are added to the controller in tab order, and each Tag maps a panel to its
		/// DesignerTab. The top-docked container is added last, so WinForms docks it first and the
		/// fill panels share the space below it.
		/// </summary>
		private void InitializeComponent()
		{
			_designerPanel = new DesignerTabPanel(_reportDesigner);
			_scriptPanel = new Panel();
			_previewPanel = new Panel();
			_designerTabController = new DesignerTabController();
			_designerTabController.Panels.AddRange(new Panel[] { _designerPanel, _scriptPanel, _previewPanel });
			SuspendLayout();

			_designerPanel.DockPadding.Bottom = 2;
			_designerPanel.Location = new Point(0, 0);
			_designerPanel.Name = "_designerPanel";
			_designerPanel.Size = new Size(646, 411);
			_designerPanel.TabIndex = 0;
			_designerPanel.Visible = true;
			_designerPanel.Dock = DockStyle.Fill;
			_designerPanel.Text = CommonResources.DesignerTabPage;
			_designerPanel.Tag = DesignerTab.Designer;

			_scriptPanel.DockPadding.Bottom = 2;
			_scriptPanel.Location = new Point(0, 0);
			_scriptPanel.Name = "_scriptPanel";
			_scriptPanel.Size = new Size(646, 411);
			_scriptPanel.TabIndex = 1;
			_scriptPanel.Visible = true;
			_scriptPanel.Dock = DockStyle.Fill;
			_scriptPanel.Text = CommonResources.ScriptTabPage;
			_scriptPanel.Tag = DesignerTab.Script;

			_previewPanel.DockPadding.Bottom = 2;
			_previewPanel.Location = new Point(0, 0);
			_previewPanel.Name = "_previewPanel";
			_previewPanel.Size = new Size(646, 411);
			_previewPanel.TabIndex = 2;
			_previewPanel.Visible = true;
			_previewPanel.Dock = DockStyle.Fill;
			_previewPanel.Text = CommonResources.PreviewTabPage;
			_previewPanel.Tag = DesignerTab.Preview;

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96f, 96f);
			Name = "ReportDesignerMain";
			Size = new Size(654, 437);

			_customLayoutContainer = new CustomLayoutContainer(_designerTabController, _designerHost, _reportDesigner)
			{
				Dock = DockStyle.Top
			};

			Controls.Add(_designerPanel);
			Controls.Add(_scriptPanel);
			Controls.Add(_previewPanel);
			Controls.Add(_customLayoutContainer);
			ResumeLayout(false);
			Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
		}

		/// <summary>
		/// Minimal site for the viewer. It forwards every service request to the host, reports
		/// DesignMode false, has no container, and has a fixed name whose setter ignores the value.
		/// </summary>
		private sealed class PreviewSiteProxy : ISite
		{
			private readonly IComponent _component;
			private readonly IServiceProvider _serviceProvider;

			public PreviewSiteProxy(IServiceProvider serviceProvider, IComponent component)
			{
				// A null provider is rejected, while a null component is accepted.
				if (serviceProvider == null)
				{
					throw new ArgumentNullException(nameof(serviceProvider));
				}
				_serviceProvider = serviceProvider;
				_component = component;
			}

			IComponent ISite.Component => _component;

			IContainer ISite.Container => null;

			bool ISite.DesignMode => false;

			string ISite.Name
			{
				get { return "Temp PreviewSiteProxy"; }
				set { }
			}

			object IServiceProvider.GetService(Type serviceType)
			{
				return _serviceProvider.GetService(serviceType);
			}
		}
	}
}
