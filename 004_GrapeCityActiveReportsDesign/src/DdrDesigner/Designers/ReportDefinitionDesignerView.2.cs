/*
 * Hosts the report designer surface, a script panel and a preview panel, and switches between them
 * through a designer tab controller whose selection drives the toolbox, command state, lazy viewer
 * creation and one-time code editor creation. The constructor wires theme, notification and
 * command-state services. EnsureReport rebuilds the bottom tab strip of sections or fixed pages
 * for multi-section, dashboard and FPL reports. Events from the tab strip and the preview viewer
 * are re-raised as this control's own events. Dispose undoes each subscription and registration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using CoreUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.CoreUIService;
using CorePreview = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.CorePreview;
using Internal = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class ReportDefinitionDesignerView : UserControl, IColorableControl
	{
		internal event EventHandler SelectedPageChanging;
		internal event EventHandler SelectedPageChanged;
		internal event LocateDataSourceEventHandler LocateDataSource;
		internal event LocateCredentialsEventHandler LocateCredentials;
		internal event Action RefreshReportEvent;
		internal event EventHandler<TabChangedEventArgs> SelectedTabChanged;

		/// <summary>
		/// _reportDefinitionDesigner and _designerHost must be set before InitializeComponent,
		/// which docks the designer and hands the host to the layout container. ThemeManager comes
		/// from IThemeManager or, failing that, the package service, and may stay null, so every
		/// use of it is null-conditional.
		/// </summary>
		public ReportDefinitionDesignerView(ReportDefinitionDesigner designer)
		{
			_reportDefinitionDesigner = designer;
			_designerHost = designer.DesignerHost;
			_disposables = new DisposableList();

			InitializeComponent();

			_initialScaleDimensions = AutoScaleDimensions;

			_designerTabController.SelectionChanged += DesignerTabControllerSelectionChanged;

			var container = _designerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
			if (container != null)
			{
				ThemeManager = (container.GetService(typeof(IThemeManager)) as IThemeManager) ??
				               (container.GetService(typeof(ArDesigner.IPackageService)) as ArDesigner.IPackageService)?.ThemeManager;
				ThemeManager?.AddControl(this);

				_notificationService = _designerHost.GetService(typeof (Services.Infrastructure.CoreNotificationService)) as Services.Infrastructure.CoreNotificationService;
				if (_notificationService != null)
					_notificationService.ComponentChanged += OnComponentChanged;
			}

			// Requires the host to provide a CommandStateService, because the lazy property
			// returns null when it is missing.
			CommandsStatusService.CommandsStateChanged += CommandStatusServiceOnCommandsStateChanged;
			// Sets the toolbox state for the initially selected panel.
			UpdateToolbox();
		}

		/// <summary>
		/// Gets colorable elements of control.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			// Theme colours for the designer panel come first, then those of the script and
			// preview panels.
			return GetDesignerPanelElements()
				.Concat(_pageScript.GetComponentElements())
				.Concat(_pagePreview.GetComponentElements());
		}

		private IEnumerable<ColorableElement> GetDesignerPanelElements()
		{
			return new[]
			{
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Background,
					ApplyColor = c => _pageDesigner.BackColor = c
				},
				new ColorableElement
				{
					ControlType = ControlType.Panel,
					ElementType = ElementType.Foreground,
					ApplyColor = c => _pageDesigner.ForeColor = c
				}
			};
		}

		/// <summary>
		/// Gets child controls to be colorized.
		/// </summary>
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return new Controls.CustomLayoutContainer[]
			{
				_customLayoutContainer
			};
		}

		/// <summary>
		/// Ignored until the designer has a ReportDesigner. The layout container's buttons and zoom
		/// slider are then resynchronised with the current command states and ScalingFactor.
		/// </summary>
		private void CommandStatusServiceOnCommandsStateChanged(object sender, EventArgs e)
		{
			if (_reportDefinitionDesigner == null || _reportDefinitionDesigner.ReportDesigner == null)
				return;
			
			_customLayoutContainer.UpdateButtonStates();

			_customLayoutContainer.UpdateZoomSliderValue(_reportDefinitionDesigner.ConversionService.ScalingFactor);
		}

		/// <summary>
		/// Runs only when the root is a PageReport in multi-section or dashboard mode, or is an FPL
		/// report. Any earlier controller is unthemed, unhooked and disposed, and its tab strips
		/// are removed from the designer panel before a new one is built. FPL reports get an
		/// FplTabController; all others get a ReportSectionTabController.
		/// </summary>
		public void EnsureReport()
		{
			var report = _designerHost.RootComponent as PageReport;
			if (report == null) return;
			if (_reportDefinitionDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.MultiSection && _reportDefinitionDesigner.Mode != GrapeCity.ActiveReports.Design.DesignMode.Dashboard && !DesignerHelper.IsFplReport(report))
				return;

			var behaviorService = _designerHost.GetService(typeof (Behavior.BehaviorService)) as Behavior.BehaviorService;
			var undoService = _designerHost.GetService(typeof (Internal.UndoService)) as Internal.UndoService;

			var tabControl = new Controls.CustomTabControl();

			var container = _designerHost.GetService(typeof (IServiceContainer)) as IServiceContainer;
			if (_tabController != null)
			{
				ThemeManager?.RemoveControl(_tabController);
				_tabController.SelectedTabIndexChanging -= FplTabController_OnSelectedTabIndexChanging;
				_tabController.SelectedTabIndexChanged -= FplTabController_OnSelectedTabIndexChanged;
				_tabController.Dispose();
				foreach (var oldTabControl in _pageDesigner.Controls.OfType<Controls.CustomTabControl>().ToArray())
					_pageDesigner.Controls.Remove(oldTabControl);
			}
			_tabController = !DesignerHelper.IsFplReport(report)
				? (Tools.BaseTabController) new Tools.ReportSectionTabController(tabControl, behaviorService, undoService, _reportDefinitionDesigner, DesignerControl)
				: new Tools.FplTabController(tabControl, behaviorService, undoService, _reportDefinitionDesigner, DesignerControl);
			_tabController.SelectedTabIndexChanging += FplTabController_OnSelectedTabIndexChanging;
			_tabController.SelectedTabIndexChanged += FplTabController_OnSelectedTabIndexChanged;

			// The controller and its tab control are disposed together when the view is disposed.
			_disposables.Add(_tabController, tabControl);

			// Without a service container, the new controller exists but is neither registered nor
			// shown.
			if (container == null)
				return;

			// Removing first replaces any ITabPagesService registered by an earlier call.
			container.RemoveService(typeof(Tools.ITabPagesService));
			container.AddService(typeof(Tools.ITabPagesService), _tabController);

			FixedPage fixedPageDef = DesignerHelper.GetFixedPageDefinition(report.Report);
			
			// One empty TabPage is created per fixed page if the report has a fixed-page
			// definition, otherwise one per report section. For example, three sections give three
			// tabs.
			if (fixedPageDef != null)
			{
				for (int i = 0; i < fixedPageDef.Pages.Count; i++)
					tabControl.Controls.Add(new TabPage());
			}
			else
			{
				for (int i = 0; i < report.Report.ReportSections.Count; i++)
					tabControl.Controls.Add(new TabPage());
			}

			tabControl.AllowDrop = true;
			tabControl.AllowDragNDropStart = false;
			tabControl.Dock = DockStyle.Bottom;
			tabControl.Alignment = TabAlignment.Bottom;
			tabControl.DisplayStyle = TabStyle.VisualStudio;
			// Sizes and padding are passed through DpiScaler so the strip follows the current DPI.
			tabControl.Size = DpiScaler.ScaleToCurrentDpi(new Size(tabControl.Size.Width, 24));
			tabControl.ItemSize = DpiScaler.ScaleToCurrentDpi(new Size(tabControl.ItemSize.Width, 15));
			tabControl.BackColor = SystemColors.Control;
			tabControl.Padding = DpiScaler.ScaleToCurrentDpi(new Point(16, 4));
			tabControl.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			ThemeManager?.AddControl(_tabController);

			_pageDesigner.Controls.Add(tabControl);
		}

		private void FplTabController_OnSelectedTabIndexChanging(object sender, EventArgs e)
		{
			OnSelectedPageChanging(this, e);
		}

		private void FplTabController_OnSelectedTabIndexChanged(object sender, EventArgs e)
		{
			OnSelectedPageChanged(this, e);
		}


		/// <summary>
		/// An index of -1 means nothing is selected, so nothing is updated. Selecting preview
		/// creates the viewer on first use and reloads it. The first visit to the script panel
		/// embeds the code editor. The flag is set even when no editor is returned, so this is
		/// never retried.
		/// </summary>
		private void DesignerTabControllerSelectionChanged(object sender, EventArgs e)
		{
			if(_designerTabController.SelectedIndex == -1)
				return;
			OnSelectedTabChanged(this, new TabChangedEventArgs(_designerTabController.SelectedDesignerTab));
			if (_designerTabController.SelectedPanel == _pagePreview)
			{
				Viewer.Reload();
			}
			else if (_designerTabController.SelectedPanel == _pageScript && !_codeEditorViewCreated)
			{
				var uiService = _designerHost.GetService(typeof(CoreUIService)) as CoreUIService;
				if(uiService is null)
					return;
				var scriptEditor = uiService.GetCodeEditor();
				if (scriptEditor != null)
				{
					scriptEditor.CodeEditorView.Dock = DockStyle.Fill;
					_pageScript.Controls.Add(scriptEditor.CodeEditorView);
					scriptEditor.CodeEditorView.Focus();
				}
				_codeEditorViewCreated = true;
			}

			// Checks _viewer rather than Viewer so that leaving a panel never creates a viewer
			// just to cancel it.
			if (_designerTabController.SelectedPanel != _pagePreview && _viewer != null)
			{
				Viewer.Cancel();
			}

			UpdateToolbox();

			CommandsStatusService.InvalidateCommandsState();

			// Zoom and layout controls are enabled only while the designer panel is shown.
			_customLayoutContainer.SetEnabled(_designerTabController.SelectedPanel == _pageDesigner);
		}

		/// <summary>
		/// A BaseToolbox is enabled only on the designer panel. Any other toolbox instead makes the
		/// designer update its mode, using pageReport when given. The toolbox is refreshed in both
		/// cases.
		/// </summary>
		internal void UpdateToolbox(PageReport pageReport = null)
		{
			var designerHost = _designerHost;
			if (designerHost == null)
				return;
			if (!(designerHost.GetService(typeof(IToolboxService)) is IToolboxService toolboxService))
				return;
			if (toolboxService is BaseToolbox toolbox)
			{
				toolbox.Enabled = _designerTabController.SelectedPanel == _pageDesigner;
			}
			else
			{
				_reportDefinitionDesigner.UpdateDesignerMode(pageReport);
			}
			toolboxService.Refresh();
		}

		/// <summary>
		/// Cached after the first non-null lookup; while the service is missing, each access
		/// queries the host again.
		/// </summary>
		internal CommandStateService CommandsStatusService => _commandStatusService
			?? (_commandStatusService = _designerHost.GetService(typeof(CommandStateService)) as CommandStateService);

		internal Controls.DesignerTabController DesignerTabController => _designerTabController;

		/// <summary>
		/// Panel order in the tab controller is designer, script, preview. Layout of both the
		/// designer and this view is suspended during setup. The font is parsed from a resource
		/// string with the invariant culture, so it does not depend on the user's locale.
		/// </summary>
		private void InitializeComponent()
		{
			_pageDesigner = new Panel();
			_pagePreview = new Panel();
			_pageScript = new Panel();
			_designerTabController = new Controls.DesignerTabController();
			_designerTabController.Panels.AddRange(new[]{_pageDesigner, _pageScript, _pagePreview});

			using (new Controls.SuspendLayoutTransaction(_reportDefinitionDesigner))
			using (new Controls.SuspendLayoutTransaction(this))
			{
				//
				// _reportDefinitionDesigner
				//
				_reportDefinitionDesigner.Dock = DockStyle.Fill;

				//
				// _pageDesigner
				//
				_pageDesigner.DockPadding.Bottom = 2;
				_pageDesigner.Location = new System.Drawing.Point(0, 0);
				_pageDesigner.Name = "_pageDesigner";
				_pageDesigner.Size = new System.Drawing.Size(646, 411);
				_pageDesigner.TabIndex = 0;
				_pageDesigner.Dock = DockStyle.Fill;
				_pageDesigner.Visible = true;
				_pageDesigner.Text = Resources.CommonResources.DesignerTabPage;
				_pageDesigner.Tag = DesignerTab.Designer;

				//
				// _pageScript
				//
				_pageScript.DockPadding.Bottom = 2;
				_pageScript.Location = new System.Drawing.Point(0, 0);
				_pageScript.Name = "_pageScript";
				_pageScript.Size = new System.Drawing.Size(646, 411);
				_pageScript.TabIndex = 1;
				_pageScript.Dock = DockStyle.Fill;
				_pageScript.Visible = true;
				_pageScript.Text = Resources.CommonResources.ScriptTabPage;
				_pageScript.Tag = DesignerTab.Script;

				//
				// _pagePreview
				//
				_pagePreview.DockPadding.Bottom = 2;
				_pagePreview.Location = new System.Drawing.Point(0, 0);
				_pagePreview.Name = "_pagePreview";
				_pagePreview.Size = new System.Drawing.Size(646, 411);
				_pagePreview.TabIndex = 2;
				_pagePreview.Dock = DockStyle.Fill;
				_pagePreview.Visible = true;
				_pagePreview.Text = Resources.CommonResources.PreviewTabPage;
				_pagePreview.Tag = DesignerTab.Preview;

				_pageDesigner.Controls.Add(_reportDefinitionDesigner);
				AutoScaleMode = AutoScaleMode.Dpi;
				AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
				Name = "ReportDefinitionDesignerView";
				Size = new System.Drawing.Size(654, 437);
				_customLayoutContainer = new Controls.CustomLayoutContainer(_designerTabController, _designerHost) { Dock = DockStyle.Bottom };

				Controls.Add(_pageDesigner);
				Controls.Add(_pageScript);
				Controls.Add(_pagePreview);
				Controls.Add(_customLayoutContainer);
			}

			Font = (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromString(
				null, CultureInfo.InvariantCulture, Resources.CommonResources.ReportDesignerFont);
		}

		/// <summary>
		/// Changes with no member are ignored. When a Report's GridMode changes and the grid is
		/// hidden, DrawGrid is switched on through its shadow property, so a grid mode change
		/// always leaves the grid visible.
		/// </summary>
		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e.Member == null)
				return;

			if (e.Component is PageReportModel.Report)
			{
				switch (e.Member.Name)
				{
					case "GridMode":
						if (!_reportDefinitionDesigner.ReportDesigner.DrawGrid)
							_reportDefinitionDesigner.ReportDesigner.ShadowProperties["DrawGrid"].SetValue(_reportDefinitionDesigner.ReportDesigner.Report, true);
						break;
				}
			}
		}

		/// <summary>
		/// The IsDisposed check keeps a second Dispose from unwinding twice. The tab controller is
		/// only unhooked here; it and its tab control are disposed through _disposables.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!IsDisposed)
				{
					if (_tabController != null)
						ThemeManager?.RemoveControl(_tabController);
					ThemeManager?.RemoveControl(this);

					if (_viewer != null)
					{
						_viewer.LocateDataSource -= OnLocateDataSource;
						_viewer.LocateCredentials -= OnLocateCredentials;
						_viewer.Dispose();
						_viewer = null;
					}

					if (_designerTabController != null)
					{
						_designerTabController.SelectionChanged -= DesignerTabControllerSelectionChanged;
						_designerTabController.Panels.Clear();
						_designerTabController = null;
					}

					if(_commandStatusService != null)
						_commandStatusService.CommandsStateChanged -= CommandStatusServiceOnCommandsStateChanged;

					if (_notificationService != null)
					{
						_notificationService.ComponentChanged -= OnComponentChanged;
						_notificationService = null;
					}

					if (_tabController != null)
					{
						_tabController.SelectedTabIndexChanging -= FplTabController_OnSelectedTabIndexChanging;
						_tabController.SelectedTabIndexChanged -= FplTabController_OnSelectedTabIndexChanged;
						_tabController = null;
					}

					if (_disposables != null)
					{
						_disposables.Dispose();
						_disposables = null;
					}

					_pageDesigner = null;
					_pagePreview = null;
					_pageScript = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Tells whether the preview viewer exists without creating it.
		/// </summary>
		internal bool IsReportViewerInitialized => _viewer != null;

		/// <summary>
		/// Accessing this creates the preview viewer if it does not exist yet.
		/// </summary>
		internal GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer => Viewer.ReportViewer;

		/// <summary>
		/// Created on first access, initialised with the host, added to the preview panel, and its
		/// data-source, credential and refresh events are forwarded to this view's events.
		/// </summary>
		private CorePreview Viewer
		{
			get
			{
				if (_viewer == null)
				{
					_viewer = new CorePreview { Size = new System.Drawing.Size(100, 100), Dock = DockStyle.Fill };
					_viewer.Initialize(_designerHost);
					_viewer.LocateDataSource += OnLocateDataSource;
					_viewer.LocateCredentials += OnLocateCredentials;
					_viewer.RefreshReportEvent += () => RefreshReportEvent?.Invoke();
					_pagePreview.Controls.Add(_viewer);
				}
				return _viewer;
			}
		}

		private void OnLocateDataSource(object sender, LocateDataSourceEventArgs e)
		{
			LocateDataSource?.Invoke(sender, e);
		}

		private void OnLocateCredentials(object sender, LocateCredentialsEventArgs e)
		{
			LocateCredentials?.Invoke(sender, e);
		}

		/// <summary>
		/// Reports Undefined once the tab controller has been released by Dispose; setting the tab
		/// after that has no effect.
		/// </summary>
		public DesignerTab SelectedDesignerTab
		{
			get => _designerTabController?.SelectedDesignerTab ?? DesignerTab.Undefined;
			set
			{
				if (_designerTabController != null)
					_designerTabController.SelectedDesignerTab = value;
			}
		}

		internal Editors.ICodeEditor ScriptEditor
		{
			get
			{
				var uiService = _designerHost.GetService(typeof(CoreUIService)) as CoreUIService;
				return uiService?.GetCodeEditor();
			}
		}

		internal bool PreviewTabVisible
		{
			get => _previewTabVisible;
			// Layout is redone only when the value actually changes.
			set
			{
				if(_previewTabVisible == value)
					return;
				
				_previewTabVisible = value;
				PerformLayout();
			}
		}

		internal bool ScriptTabVisible
		{
			get => _scriptTabVisible;
			set
			{
				if(_scriptTabVisible == value)
					return;
				
				_scriptTabVisible = value;
				PerformLayout();
			}
		}

		internal bool ReportTabsVisible
		{
			get => _reportTabsVisible;
			// Unlike the script and preview flags, this setter lays out again even when the value
			// is unchanged.
			set
			{
				_reportTabsVisible = value;
				PerformLayout();
			}
		}

		internal bool ReportTabsPanelVisible
		{
			get => _reportTabsPanelVisible;
			set
			{
				_reportTabsPanelVisible = value;
				PerformLayout();
			}
		}
		/// <summary>
		/// Script and preview buttons show only when report tabs are visible and their own flag is
		/// set. Both flags start false, so those buttons are hidden until a caller enables them.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			if (_customLayoutContainer != null)
			{
				_customLayoutContainer.DesignerTabButtonVisible = ReportTabsVisible;
				_customLayoutContainer.ScriptTabButtonVisible = ReportTabsVisible && ScriptTabVisible;
				_customLayoutContainer.PreviewTabButtonVisible = ReportTabsVisible && PreviewTabVisible;
				_customLayoutContainer.Visible = ReportTabsPanelVisible;
			}
			base.OnLayout(e);
		}

		private void OnSelectedPageChanging(object sender, EventArgs e)
		{
			SelectedPageChanging?.Invoke(sender, e);
		}

		private void OnSelectedPageChanged(object sender, EventArgs e)
		{
			SelectedPageChanged?.Invoke(sender, e);
		}

		private void OnSelectedTabChanged(object sender, TabChangedEventArgs e)
		{
			SelectedTabChanged?.Invoke(sender, e);
		}

		/// <summary>
		/// Ctrl+wheel zooms only on the designer tab; any other wheel input is offered to the
		/// designer's scrolling. The base handler runs only when the designer does not handle the
		/// event.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if ((ModifierKeys & Keys.Control) == Keys.Control && SelectedDesignerTab == DesignerTab.Designer)
			{
				if (!_reportDefinitionDesigner.UpdateZoom(e))
				{
					base.OnMouseWheel(e);
				}
			}
			else
			{
				if (!_reportDefinitionDesigner.ScrollView(e))
				{
					base.OnMouseWheel(e);
				}
			}
		}


		private Controls.CustomLayoutContainer _customLayoutContainer;
		private Controls.DesignerTabController _designerTabController;
		private Panel _pageDesigner;
		private Panel _pagePreview;
		private Panel _pageScript;
		private Services.Infrastructure.CoreNotificationService _notificationService;
		private Tools.BaseTabController _tabController;

		/// <summary>
		/// Set after the first visit to the script panel, so the editor is embedded only once.
		/// </summary>
		private bool _codeEditorViewCreated;
		private CorePreview _viewer;

		private CommandStateService _commandStatusService;
		private ReportDefinitionDesigner _reportDefinitionDesigner;
		private DisposableList _disposables;
		private IDesignerHost _designerHost;
		private SizeF _initialScaleDimensions;
		private IThemeManager ThemeManager;
		private Designer _designerControl;

		private bool _previewTabVisible;
		private bool _scriptTabVisible;
		/// <summary>
		/// Report tabs and their panel start visible; script and preview tabs start hidden.
		/// </summary>
		private bool _reportTabsVisible = true;
		private bool _reportTabsPanelVisible = true;

		/// <summary>
		/// Resolved lazily from IARDesignerService and cached; it stays null if that service is
		/// missing or is not a Designer.
		/// </summary>
		private Designer DesignerControl => _designerControl ?? (_designerControl = _reportDefinitionDesigner.DesignerHost.GetService(typeof(ArDesigner.IARDesignerService)) as Designer);
	}
}
