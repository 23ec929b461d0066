/*
 * Hosts the report designer's three tab panels (design surface, script editor and preview viewer)
 * in one user control, with a bottom layout container whose buttons switch tabs through a shared
 * DesignerTabController. A tab switch runs DesignerTabControllerSelectionChanged, which refreshes
 * the toolbox, routes to a per-panel handler, updates toolbars, enables the bottom bar only on the
 * designer tab and raises SelectedTabChanged. The script editor and the viewer are created lazily
 * on first access, then added to their panels and to the theme manager. A preview built from a
 * cloned report is reused unless the report is dirty, a new layout was loaded or InvalidateViewer
 * was called, and those flags are cleared after every attempt. Component-change notifications from
 * the designer host keep the ruler, the script editor and section-name references in the script in
 * step with edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// Implements IColorableControl so theming code can walk its colorable elements and child
	/// controls through GetElements and GetChildControls.
	/// </summary>
	internal sealed class ReportDesignerMain : UserControl, IColorableControl
	{
		/// <summary>
		/// Minimal site given to the preview viewer so it can reach the designer host's services.
		/// It reports no container, DesignMode false and a fixed name, and it ignores any attempt
		/// to set Name.
		/// </summary>
		private sealed class PreviewSiteProxy : ISite, IServiceProvider
		{
			private readonly IComponent _component;
			private readonly IServiceProvider _serviceProvider;

			public PreviewSiteProxy(IServiceProvider serviceProvider, IComponent component)
			{
				// Only the provider is required, because every GetService call is forwarded to it;
				// the component may be null.
				if (serviceProvider == null)
				{
					throw new ArgumentNullException("serviceProvider");
				}
				_serviceProvider = serviceProvider;
				_component = component;
			}

			IComponent ISite.Component => _component;

			IContainer ISite.Container => null;

			bool ISite.DesignMode => false;

			string ISite.Name
			{
				get
				{
					return "Temp PreviewSiteProxy";
				}
				set
				{
				}
			}

			object IServiceProvider.GetService(Type serviceType)
			{
				return _serviceProvider.GetService(serviceType);
			}
		}

		private readonly IComponentChangeService _componentChangeService;

		private readonly IDesignerHost _designerHost;

		private readonly IPackageService _packageService;

		private readonly ICodeDomPackageService _codeDomPackageService;

		private readonly ICommandsStateNotifier _commandsStatus;

		private readonly ReportDesigner _reportDesigner;

		/// <summary>
		/// Resolved lazily by EUDService rather than in the constructor.
		/// </summary>
		private IARDesignerService _endUserDesignerService;

		private DesignerTabPage _designerPanel;

		private Panel _previewPanel;

		private Panel _scriptPanel;

		private SectionReport _previewReport;

		private GrapeCity.ActiveReports.Document.SectionDocument _previewDocument;

		private SectionReport _report;

		private bool _reportLoading;

		private ScriptEditor _scriptEditor;

		/// <summary>
		/// Cached so CommandsStatusOnCommandsStateChanged can push the current value to the zoom
		/// slider; the setter also forwards it to the design view.
		/// </summary>
		private float _zoomVal = 1f;

		private DesignerTabController _designerTabController;

		private Viewer.Win.Viewer _viewer;

		private CustomLayoutContainer _customLayoutContainer;

		private bool _previewTabVisible = false;

		/// <summary>
		/// Set by the report's LayoutLoaded event and cleared after each preview attempt; it forces
		/// the next preview to rebuild.
		/// </summary>
		private bool _newReportLoaded;

		/// <summary>
		/// Set by InvalidateViewer and cleared after each preview attempt; it forces a rebuild even
		/// when the report is not dirty.
		/// </summary>
		private bool _invalidateViewer;

		private GrapeCity.ActiveReports.Document.SectionDocument _viewerDocument;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool ReportTabsPanelVisible { get; set; } = true;

		private IThemeManager ThemeManager { get; }

		internal IARDesignerService EUDService
		{
			get
			{
				// If the host has no such service the lookup returns null, and it is retried on
				// every access until one appears.
				if (_endUserDesignerService == null && _designerHost != null)
				{
					_endUserDesignerService = (_designerHost.GetService(typeof(IARDesignerService)) as IARDesignerService);
				}
				return _endUserDesignerService;
			}
		}

		internal IDesignerHost DesignerHost => _designerHost;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal GrapeCity.ActiveReports.Toolbar.ColorTheme ColorTheme
		{
			set
			{
				DesignerPage.ColorTheme = value;
			}
		}

		internal DesignerTabPage DesignerPage => _designerPanel;

		internal Panel ScriptPage => _scriptPanel;

		internal Panel PreviewPage => _previewPanel;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool Loading
		{
			get
			{
				return _reportLoading;
			}
			set
			{
				_reportLoading = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal bool DisablePreview
		{
			get
			{
				return !PreviewTabVisible;
			}
			set
			{
				PreviewTabVisible = !value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public DesignerTab SelectedDesignerTab
		{
			get
			{
				if (_designerTabController == null)
				{
					// Once Dispose has cleared the controller, no real tab is reported, only the
					// out-of-range value -1.
					return (DesignerTab)(-1);
				}
				return _designerTabController.SelectedDesignerTab;
			}
			set
			{
				// The flat designer's callback runs before the controller changes tab, so it
				// receives the requested value ahead of the SelectionChanged handling.
				if (EUDService is FlatDesigner flatDesigner && flatDesigner.DeignerTabChanged != null)
				{
					flatDesigner.DeignerTabChanged(value);
				}
				if (_designerTabController != null)
				{
					_designerTabController.SelectedDesignerTab = value;
				}
			}
		}

		internal DesignerTabController DesignerTabController => _designerTabController;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal float Zoom
		{
			get
			{
				return _zoomVal;
			}
			set
			{
				_zoomVal = value;
				// Requires _designerPanel, so it only works between InitializeComponent and
				// Dispose.
				_designerPanel.ReportDesignerView.Zoom = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public SectionReport Report
		{
			get
			{
				return _report;
			}
			set
			{
				// Returning on the same instance keeps the handlers from being attached twice.
				if (_report == value)
				{
					return;
				}
				// Detaching from the old report stops it from marking the preview stale or
				// forwarding credential requests after it is replaced.
				if (_report != null)
				{
					_report.LayoutLoaded -= ReportOnLayoutLoaded;
					_report.LocateCredentials -= OnLocateCredentials;
				}
				_report = value;
				if (_report != null)
				{
					_report.LayoutLoaded += ReportOnLayoutLoaded;
					_report.LocateCredentials += OnLocateCredentials;
				}
				_designerPanel.ReportDesignerView.Report = _report;
			}
		}

		internal event LocateCredentialsEventHandler LocateCredentials;

		private void ReportOnLayoutLoaded(object sender, EventArgs e)
		{
			_newReportLoaded = true;
		}

		private void OnLocateCredentials(object sender, LocateCredentialsEventArgs e)
		{
			// Credential requests from the report are passed on to whoever subscribed to this
			// control's LocateCredentials event.
			if (this.LocateCredentials != null)
			{
				this.LocateCredentials(sender, e);
			}
		}

		internal void InvalidateViewer()
		{
			_invalidateViewer = true;
		}

		private void LoadReportIntoViewer(SectionReport report, bool needRebuild)
		{
			// Before ReportViewer has been accessed there is no viewer to load into, so the call
			// does nothing.
			if (_viewer == null)
			{
				return;
			}
			// A report with no sections, or one that names a report server, is rejected with an
			// exception before the viewer is touched.
			if (report.Sections.Count == 0)
			{
				throw new ArgumentException(CommonResources.InvalidReportNoSections);
			}
			// The page limit is applied first. The load itself goes through the viewer's
			// non-public Api property, fetched by reflection, and passes needRebuild and this
			// control's LocateCredentials handlers.
			_viewer.PreviewPages = DesignSettings.PreviewPages;
			if (!string.IsNullOrEmpty(report.ReportServerUri))
			{
				throw new NotSupportedException(CommonResources.ServerReportNotSupported);
			}
			(_viewer.GetType().GetProperty("Api", BindingFlags.Instance | BindingFlags.NonPublic).GetMethod.Invoke(_viewer, null) as ViewerApi).LoadDocument(report, needRebuild, this.LocateCredentials);
		}

		internal ScriptEditor ScriptEditor
		{
			get
			{
				// Created on first access, filling the script panel and registered with the theme
				// manager when one exists.
				if (_scriptEditor == null)
				{
					_scriptEditor = new ScriptEditor
					{
						ReportDesignerMain = this,
						Dock = DockStyle.Fill,
						Bounds = _scriptPanel.ClientRectangle
					};
					// Cursor or selection changes in the editor can change which commands apply,
					// so command states are re-evaluated.
					_scriptEditor.EditControl.SelectionChanged += EditControlOnSelectionChanged;
					_scriptPanel.Controls.Add(_scriptEditor);
					ThemeManager?.AddControl(_scriptEditor);
				}
				return _scriptEditor;
			}
		}

		private void EditControlOnSelectionChanged(object sender, EventArgs e)
		{
			_commandsStatus.InvalidateCommandsState();
		}

		internal bool IsReportViewerInitialized => _viewer != null;

		internal Viewer.Win.Viewer ReportViewer
		{
			get
			{
				// Created on first access with fixed options: annotation drop-down hidden,
				// touch-mode button hidden and classic theme.
				if (_viewer == null)
				{
					_viewer = new Viewer.Win.Viewer
					{
						Size = new Size(100, 100),
						Dock = DockStyle.Fill,
						AnnotationDropDownVisible = false,
						TouchModeButtonVisibility = GrapeCity.Viewer.Common.Model.TouchModeButtonVisibility.Hidden,
						UITheme = GrapeCity.Viewer.Common.Model.UITheme.Classic
					};
					IARDesignerService designerService = EUDService;
					if (designerService != null)
					{
						// Scrolling mode follows the designer service when one is available.
						_viewer.ScrollingMode = designerService.ScrollingMode;
					}
					_viewer.DockPadding.Right = 2;
					// The proxy site lets the viewer resolve designer services while it sees
					// itself as outside design mode.
					_viewer.Site = new PreviewSiteProxy(_designerHost, _viewer);
					// The presence of a theme manager is the only signal used for this flag.
					_viewer.RunningInsideVisualStudio = (ThemeManager != null);
					_viewer.AutoBackgroundColor = false;
					_previewPanel.Controls.Add(_viewer);
					ThemeManager?.AddControl(_viewer);
				}
				return _viewer;
			}
		}

		internal event EventHandler<CurrentTabChangedEventArgs> SelectedTabChanged;

		protected override void Dispose(bool disposing)
		{
			// Only the first disposing call does this work; the IsDisposed check skips a repeated
			// Dispose.
			if (disposing && !base.IsDisposed)
			{
                IThemeManager themeManager = this.ThemeManager;
                if (themeManager != null)
                {
                    themeManager.RemoveControl(this);
                }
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
					// The preview report's document is disposed explicitly before the report
					// itself.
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
					// The editor may already have been disposed, in which case only the reference
					// is dropped.
					if (!_scriptEditor.IsDisposed)
					{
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
			base.Dispose(disposing);
		}

		public IEnumerable<ColorableElement> GetElements()
		{
			// Colorable elements are gathered in designer, script, then preview panel order.
			return _designerPanel.GetComponentElements().Concat(_scriptPanel.GetComponentElements()).Concat(_previewPanel.GetComponentElements());
		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			return new CustomLayoutContainer[1] { _customLayoutContainer };
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Action<IColorableControl> ReApplyColors { get; set; }

		protected override void OnLayout(LayoutEventArgs levent)
		{
			if (_customLayoutContainer != null)
			{
				// Script and preview buttons need both ReportTabsVisible and their own flag. For
				// example, ReportTabsVisible true with PreviewTabVisible false shows the designer
				// and script buttons but hides the preview button.
				_customLayoutContainer.DesignerTabButtonVisible = ReportTabsVisible;
				_customLayoutContainer.ScriptTabButtonVisible = ReportTabsVisible && ScriptTabVisible;
				_customLayoutContainer.PreviewTabButtonVisible = ReportTabsVisible && PreviewTabVisible;
				_customLayoutContainer.Visible = ReportTabsPanelVisible;
			}
			base.OnLayout(levent);
		}

		private void DesignerTabControllerSelectionChanged(object sender, EventArgs e)
		{
			// A selection change that leaves no panel selected is ignored.
			if (_designerTabController.SelectedPanel == null)
			{
				return;
			}
			UpdateToolbox();
			ISelectionService service = _designerHost.GetService(typeof(ISelectionService)) as ISelectionService;
			if (_designerTabController.SelectedPanel == _scriptPanel)
			{
				OnScriptPanelSelected(service);
			}
			else if (_designerTabController.SelectedPanel == _previewPanel)
			{
				OnPreviewPanelSelected(service);
			}
			else
			{
				OnDesignerPanelSelected(service);
			}
			if (EUDService != null)
			{
				EUDService.UpdateEUDToolBars();
			}
			DesignerTab selectedDesignerTab = _designerTabController.SelectedDesignerTab;
			// The bottom bar is enabled only while the designer tab is active.
			_customLayoutContainer.SetEnabled(selectedDesignerTab == DesignerTab.Designer);
			OnSelectedTabChanged(this, new CurrentTabChangedEventArgs(selectedDesignerTab));
			ReApplyColors?.Invoke(this);
		}

		private void OnScriptPanelSelected(ISelectionService selectionService)
		{
			// Going through the property creates the editor on the first visit to the script tab.
			_scriptEditor = ScriptEditor;
			_scriptEditor.Report = _report;
			_scriptPanel.Visible = true;
			_scriptEditor.Visible = true;
			_previewPanel.Visible = false;
			// The designer selection is cleared while the script tab is active.
			selectionService.SetSelectedComponents(null);
			_scriptEditor.Focus();
		}

		private void OnPreviewPanelSelected(ISelectionService selectionService)
		{
			// With no report there is nothing to preview, and the panels stay as they were.
			if (_report == null)
			{
				return;
			}
			selectionService.SetSelectedComponents(null);
			// The current cursor is saved here and restored in the finally block.
			Cursor cursor = Cursor;
			_viewer = ReportViewer;
			if (_previewReport != null)
			{
				GrapeCity.ActiveReports.Document.SectionDocument document = _previewReport.Document;
				// An existing preview is kept in two cases: it is still running and the report is
				// not dirty, or it has finished and the report is not dirty, no new layout was
				// loaded and no invalidation was requested. For example, a finished preview of an
				// unchanged report is reused; after an edit it is cancelled and rebuilt.
				if (document.InProgress && !_report.IsDirty)
				{
					return;
				}
				if (!document.InProgress && !_report.IsDirty && !_newReportLoaded && !_invalidateViewer)
				{
					return;
				}
				// The document is detached from the viewer before it is cancelled and disposed.
				_viewer.Document = null;
				_previewReport.Cancel();
				document.Dispose();
				_previewReport.Dispose();
				_previewReport = null;
			}
			if (_previewDocument != null)
			{
				_previewDocument.Dispose();
				_previewDocument = null;
			}
			// The script and designer panels are disabled while the preview builds and re-enabled
			// in the finally block.
			_scriptPanel.Visible = false;
			_scriptPanel.Enabled = false;
			if (_scriptEditor != null)
			{
				_scriptEditor.Visible = false;
			}
			_previewPanel.Visible = true;
			if (_designerPanel != null)
			{
				_designerPanel.Enabled = false;
			}
			try
			{
				Cursor = Cursors.WaitCursor;
				bool flag = false;
				// The project path applies only when a code-model package service exists and the
				// host is not a DefaultServiceProvider. The project is built only when the root
				// component's type name, up to any comma, is the section report type, and a web
				// project switches GetBinPath to shadow handling.
				bool flag2 = _codeDomPackageService != null && !(_designerHost is DefaultServiceProvider);
				if (flag2)
				{
					if (_designerHost.RootComponent.GetType().FullName?.Split(new char[1] { ',' })[0] == "GrapeCity.ActiveReports.SectionReport")
					{
						_codeDomPackageService.BuildProject();
					}
					flag = _codeDomPackageService.IsWebProject(_designerHost);
				}
				Type type = null;
				// The root class is resolved first through the host's type resolution service,
				// then through Type.GetType.
				if (_designerHost.GetService(typeof(ITypeResolutionService)) is ITypeResolutionService iTypeResolutionService)
				{
					type = iTypeResolutionService.GetType(_designerHost.RootComponentClassName);
				}
				if (type == null)
				{
					type = Type.GetType(_designerHost.RootComponentClassName);
				}
				// When the type resolves, the viewer loads it by type from the computed bin
				// directory instead of cloning the designed report.
				if (type != null)
				{
					_viewer.PreviewPages = DesignSettings.PreviewPages;
					(_viewer.GetType().GetProperty("Api", BindingFlags.Instance | BindingFlags.NonPublic).GetMethod.Invoke(_viewer, null) as ViewerApi).LoadDocument(type, GetBinPath(type, flag));
				}
				else
				{
					// On the project path an unresolved type is reported in the viewer and nothing
					// is loaded; there is no fallback to cloning.
					if (flag2)
					{
						string text = string.Format(CommonResources.FailedToLoadType, _designerHost.RootComponentClassName);
						_viewer.HandleError(new Exception(text));
						return;
					}
					// Otherwise the designed root component is cloned, so running the preview
					// works on a copy with its own page limit.
					SectionReport report = (SectionReport)_designerHost.RootComponent;
					_previewReport = (SectionReport)((ICloneable)report).Clone();
					_previewReport.MaxPages = DesignSettings.PreviewPages;
					// Script debugging is switched on when the designer is VSHosted and the report
					// has script; the or-assignment never turns off a setting that is already on.
					bool num = _reportDesigner.VSHosted && _previewReport.HasScript;
					_previewReport.EnableScriptDebugging |= num;
					LoadReportIntoViewer(_previewReport, num);
				}
			}
			catch (Exception e)
			{
				// Load errors are shown inside the viewer rather than thrown to the caller.
				_viewer.HandleError(e);
			}
			finally
			{
				// The flags are reset even after a failure, so a failed preview is not rebuilt
				// until the report changes or is invalidated again.
				if (_designerPanel != null)
				{
					_designerPanel.Enabled = true;
				}
				if (_scriptPanel != null)
				{
					_scriptPanel.Enabled = true;
				}
				Cursor = cursor;
				_invalidateViewer = false;
				_newReportLoaded = false;
			}
		}

		private string GetBinPath(Type type, bool isShadowBuild)
		{
			// The package service's bin path is used when available; otherwise the folder of the
			// type's assembly.
			string text = _codeDomPackageService?.GetBinPath(_designerHost) ?? Path.GetDirectoryName(type.Assembly.Location);
			if (isShadowBuild)
			{
				// The marker is seven characters long, so the path is cut just after its last
				// occurrence. For example, "x_shadow\bin" gives index 1 and keeps "x_shadow".
				int num = text.LastIndexOf("_shadow");
				if (num > -1)
				{
					text = text.Substring(0, num + 7);
				}
			}
			return text;
		}

		private void OnDesignerPanelSelected(ISelectionService selectionService)
		{
			if (selectionService != null)
			{
				// Returning to the designer replaces the selection with the report itself.
				selectionService.SetSelectedComponents(new object[1] { Report }, SelectionTypes.Replace);
			}
			_previewPanel.Visible = false;
			_scriptPanel.Visible = false;
			if (_scriptEditor != null)
			{
				_scriptEditor.Visible = false;
			}
		}

		internal void UpdateToolbox()
		{
			if (_designerHost.GetService(typeof(IToolboxService)) is IToolboxService toolboxService)
			{
				BaseToolbox baseToolbox = toolboxService as BaseToolbox;
				if (baseToolbox != null)
				{
					// The toolbox is enabled only on the designer panel, but Refresh runs on every
					// tab change.
					baseToolbox.Enabled = (_designerTabController.SelectedPanel == _designerPanel);
				}
				toolboxService.Refresh();
			}
		}

		private void componentChangeService_ComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Notifications without a member, or whose old and new values are the same reference
			// or are equal in either direction, are ignored.
			if (e.Member == null || e.NewValue == e.OldValue || (e.NewValue != null && e.NewValue.Equals(e.OldValue)) || (e.OldValue != null && e.OldValue.Equals(e.NewValue)))
			{
				return;
			}
			switch (e.Member.Name)
			{
			case "PageSettings":
				if (_designerPanel != null && _designerPanel.ReportDesignerView != null && _designerPanel.ReportDesignerView.HorizontalRuler != null && e.NewValue != e.OldValue)
				{
					// The ruler takes the right margin of the new page settings and is redrawn
					// with its children.
					_designerPanel.ReportDesignerView.HorizontalRuler.MarginRight = ((PageSettings)e.NewValue).Margins.Right;
					_designerPanel.ReportDesignerView.HorizontalRuler.Invalidate(invalidateChildren: true);
				}
				break;
			case "Script":
				// Keeps the editor text in step with Script property changes such as undo and
				// redo; accessing ScriptEditor creates the editor if it does not exist yet.
				ScriptEditor.Script = (string)e.NewValue;
				break;
			// Undo and redo both move the editor caret to the recorded position.
			case "ScriptEditorPositionForUndo":
				ScriptEditor.EditorPosition = (Point)e.NewValue;
				break;
			case "ScriptEditorPositionForRedo":
				ScriptEditor.EditorPosition = (Point)e.NewValue;
				break;
			}
			// After the member-specific handling, section and report components get further
			// checks.
			object component = e.Component;
			if (component is GrapeCity.ActiveReports.SectionReportModel.Section)
			{
				HandleSectionChange(e);
			}
			if (component is SectionReport)
			{
				HandleReportChange((SectionReport)component, e);
			}
		}

		internal IUIService UISerivce => (IUIService)_designerHost.GetService(typeof(IUIService));

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool PreviewTabVisible
		{
			get
			{
				return _previewTabVisible;
			}
			set
			{
				// PerformLayout re-runs OnLayout, which shows or hides the preview tab button.
				if (_previewTabVisible != value)
				{
					_previewTabVisible = value;
					PerformLayout();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool ScriptTabVisible { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool ReportTabsVisible { get; set; }


		internal CustomLayoutContainer FOR_TESTS_ONLY_CustomLayoutContainer => _customLayoutContainer;

		/// <summary>
		/// InitializeComponent must run before the event subscriptions below, because it creates
		/// the tab controller and the bottom container.
		/// </summary>
		public ReportDesignerMain(ReportDesigner reportDesigner)
		{
			_reportDesigner = reportDesigner;
			_designerHost = _reportDesigner.Host;
			InitializeComponent();
			_componentChangeService = (_designerHost.GetService(typeof(IComponentChangeService)) as IComponentChangeService);
			if (_componentChangeService != null)
			{
				_componentChangeService.ComponentChanged += componentChangeService_ComponentChanged;
			}
			_commandsStatus = (ICommandsStateNotifier)_designerHost.GetService(typeof(ICommandsStateNotifier));
			// When the host has no command-state notifier, one is created and registered; this
			// requires the host to implement IServiceContainer.
			if (_commandsStatus == null)
			{
				_commandsStatus = new CommandsStatus(_designerHost);
				((IServiceContainer)_designerHost).AddService(typeof(ICommandsStateNotifier), _commandsStatus);
			}
			_packageService = reportDesigner.PackageService;
			_codeDomPackageService = reportDesigner.CodeDomPackageService;
			// The host's theme manager wins; otherwise the package service's is used, and there
			// may be none.
			if (_designerHost.GetService(typeof(IThemeManager)) is IThemeManager iThemeManager2)
			{
				ThemeManager = iThemeManager2;
			}
			else
			{
				ThemeManager = _packageService?.ThemeManager;
			}
			ThemeManager?.AddControl(this);
			_designerTabController.SelectionChanged += DesignerTabControllerSelectionChanged;
			_commandsStatus.CommandsStateChanged += CommandsStatusOnCommandsStateChanged;
			// PreviewTabVisible starts false, so setting it to true here changes it and triggers a
			// layout that shows the tab buttons.
			ReportTabsPanelVisible = ReportTabsVisible = PreviewTabVisible = ScriptTabVisible = true;
		}
		private void HandleReportChange(SectionReport report, ComponentChangedEventArgs eventArgs)
		{
			// A script-language change triggers a warning only when the script holds
			// non-whitespace text and a UI service is available.
			if (eventArgs.Member.Name.Equals("ScriptLanguage") && !string.IsNullOrEmpty(report.Script.Trim()) && _designerHost.GetService(typeof(IUIService)) is IUIService iUIService)
			{
				iUIService.ShowMessage(CommonResources.Designer_ScriptLanguageChanged_Message, CommonResources.Designer_ScriptLanguageChanged_Caption, MessageBoxButtons.OK);
			}
		}

		private void HandleSectionChange(ComponentChangedEventArgs e)
		{
			if (_report != null && e.Member.Name.Equals("Name"))
			{
				// A reference is detected as a space, the old name and an underscore. For example,
				// renaming section "Detail" to "Body" when the script contains " Detail_" asks the
				// user, and Yes replaces every "Detail" in the script with "Body".
				string text = $" {e.OldValue}_";
				if (_report.Script.Contains(text) && _designerHost.GetService(typeof(IUIService)) is IUIService iUIService && iUIService.ShowMessage(CommonResources.Designer_SectionNameChanged_Message, CommonResources.Designer_SectionNameChanged_Caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					_report.Script = _report.Script.Replace(e.OldValue.ToString(), e.NewValue.ToString());
				}
			}
		}

		private void OnSelectedTabChanged(object sender, CurrentTabChangedEventArgs tab)
		{
			this.SelectedTabChanged?.Invoke(sender, tab);
		}

		private void CommandsStatusOnCommandsStateChanged(object sender, EventArgs e)
		{
			// Button states and the zoom slider are refreshed whenever command states change.
			_customLayoutContainer.UpdateButtonStates();
			_customLayoutContainer.UpdateZoomSliderValue(_zoomVal);
		}

		/// <summary>
		/// The three panels are registered with the tab controller in designer, script, preview
		/// order, and each Tag holds its DesignerTab value for lookup. Layout stays suspended while
		/// controls are added, and the font is parsed from a resource string using the invariant
		/// culture.
		/// </summary>
		private void InitializeComponent()
		{
			_designerPanel = new DesignerTabPage(_reportDesigner);
			_scriptPanel = new Panel();
			_previewPanel = new Panel();
			_designerTabController = new DesignerTabController();
			_designerTabController.Panels.AddRange(new Panel[3] { _designerPanel, _scriptPanel, _previewPanel });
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
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.AutoScaleDimensions = new SizeF(96f, 96f);
			base.Name = "ReportDesignerMain";
			base.Size = new Size(654, 437);
			_customLayoutContainer = new CustomLayoutContainer(_designerTabController, _designerHost, _reportDesigner)
			{
				Dock = DockStyle.Bottom
			};
			base.Controls.Add(_designerPanel);
			base.Controls.Add(_scriptPanel);
			base.Controls.Add(_previewPanel);
			base.Controls.Add(_customLayoutContainer);
			ResumeLayout(performLayout: false);
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
			base.Font = (Font)converter.ConvertFromString(null, CultureInfo.InvariantCulture, CommonResources.ReportDesignerFont);
		}
	}
}
