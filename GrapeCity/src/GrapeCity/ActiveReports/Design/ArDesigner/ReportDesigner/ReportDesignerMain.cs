/*
 * Hosts a report designer with three stacked panels (designer, script and preview), switched
 * through a tab controller and a bottom layout container that holds the tab buttons and a zoom
 * slider. A tab switch runs one per-panel handler that sets panel visibility and the selection,
 * refreshes the toolbox, toolbars and colors, and then raises SelectedTabChanged. The script
 * editor and the preview viewer are built lazily on first use. Component-change notifications keep
 * the ruler margin and the script editor in step with report properties, and prompt the user when
 * a section rename or a script language change affects the script. A preview is rebuilt only when
 * the report is dirty, a new layout was loaded, or InvalidateViewer was called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    using GrapeCity.ActiveReports.Toolbar;

    internal sealed class ReportDesignerMain : UserControl, IColorableControl
    {
        /// <summary>
        /// Read only in OnLayout, where false hides the whole bottom layout container, not just its
        /// tab buttons.
        /// </summary>
        public bool ReportTabsPanelVisible { get; set; } = true;
        #region Fields

        /// <summary>
        /// Null when the host offers no such service; in that case no change notifications are
        /// handled. When present it is subscribed here and unsubscribed in Dispose.
        /// </summary>
        private readonly IComponentChangeService _componentChangeService;
        private readonly IDesignerHost _designerHost;
        private readonly IPackageService _packageService;
        private readonly ICodeDomPackageService _codeDomPackageService;
        /// <summary>
        /// Either the host's shared tracker or one created and registered by this constructor.
        /// </summary>
        private readonly ICommandStateNotifier _commandsStatus;
        private readonly ReportDesigner _reportDesigner;
        private IARDesignerService _endUserDesignerService;
        private DesignerTabPage _designerPanel;
        private Panel _previewPanel;
        private Panel _scriptPanel;
        /// <summary>
        /// Clone of the root report, used only on the non-CodeDom preview path; this class disposes
        /// it and its Document on rebuild or in Dispose.
        /// </summary>
        private SectionReport _previewReport;
        private SectionDocument _previewDocument;
        private SectionReport _report;
        private bool _reportLoading;
        private ScriptEditor _scriptEditor;
        private DesignerTabController _designerTabController;
        /// <summary>
        /// 1 means 100%; pushed to the zoom slider on every command state change.
        /// </summary>
        private float _zoomVal = 1f;
        private Viewer.Win.Viewer _viewer;
        private CustomLayoutContainer _customLayoutContainer;
        private bool _previewTabVisible;
        /// <summary>
        /// This flag and _invalidateViewer make the next preview selection rebuild even when the
        /// report is not dirty; both are cleared after every build attempt.
        /// </summary>
        private bool _newReportLoaded;
        private bool _invalidateViewer;
        private SectionDocument _viewerDocument;
        /// <summary>
        /// Passed unchanged to the viewer's LoadDocument when a cloned report is previewed.
        /// </summary>
        internal event Chart.Designer.LocateCredentialsEventHandler LocateCredentials;
        #endregion Fields

        #region Constructors (1)

        public ReportDesignerMain(ReportDesigner ad)
        {
            _reportDesigner = ad;
            _designerHost = _reportDesigner.Host;
            // Must run after _designerHost is assigned, because it hands the host to
            // CustomLayoutContainer. It must also run before the subscriptions below, which
            // dereference the tab controller it creates.
            InitializeComponent();

            _componentChangeService = _designerHost.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (_componentChangeService != null)
                _componentChangeService.ComponentChanged += componentChangeService_ComponentChanged;

            // A direct cast, so only a null result leads to creating a tracker.
            _commandsStatus = (ICommandStateNotifier)_designerHost.GetService(typeof(ICommandStateNotifier));
            if (_commandsStatus == null)
            {
                // Registering the new tracker lets later callers that ask the host for
                // ICommandStateNotifier get this same instance.
                _commandsStatus = new CommandStateTracker(_designerHost);
                ((IServiceContainer)_designerHost).AddService(typeof(ICommandStateNotifier), _commandsStatus);
            }

            _packageService = ad.PackageService;
            _codeDomPackageService = ad.CodeDomPackageService;
            // A theme manager registered on the host takes precedence; otherwise the package
            // service's is used, and both may be null, which leaves theming off.
            var tm = _designerHost.GetService(typeof(Viewer.Win.Theming.IThemeManager)) as Viewer.Win.Theming.IThemeManager;
            if (tm != null)
                ThemeManager = tm;
            else
                ThemeManager = _packageService?.ThemeManager;
            ThemeManager?.AddControl(this);
            _designerTabController.SelectionChanged += DesignerTabControllerSelectionChanged;
            _commandsStatus.CommandsStateChanged += CommandsStatusOnCommandsStateChanged;
            // Chained assignment runs right to left, so PreviewTabVisible's setter calls
            // PerformLayout while ReportTabsVisible is still false. OnLayout reads the final
            // values again on each later layout pass.
            ReportTabsPanelVisible = ReportTabsVisible = PreviewTabVisible = ScriptTabVisible = true;
        }

        private IThemeManager ThemeManager { get; }

        /// <summary>
        /// Elements come from all three panels, so theming reaches tabs that are currently hidden.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements() => _designerPanel.GetComponentElements()
            .Concat(_scriptPanel.GetComponentElements())
            .Concat(_previewPanel.GetComponentElements());

        /// <summary>
        /// Only the layout container is returned here; the viewer and script editor are registered
        /// with the theme manager directly when they are created.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls() => new[] { _customLayoutContainer };

        /// <summary>
        /// Invoked with this control after every tab switch.
        /// </summary>
        public Action<IColorableControl> ReApplyColors { get; set; }

        #endregion Constructors

        #region Event Handling

        /// <summary>
        /// Refreshes the button states and resyncs the slider from _zoomVal, so a zoom set through
        /// the Zoom property reaches the slider here.
        /// </summary>
        private void CommandsStatusOnCommandsStateChanged(object s, EventArgs args)
        {
            _customLayoutContainer.UpdateButtonStates();
            _customLayoutContainer.UpdateZoomSliderValue(_zoomVal);
        }
        #endregion Event Handling

        #region Properties

        internal IARDesignerService EUDService
        {
            get
            {
                // The service is cached once found; a null lookup is retried on the next access.
                if (_endUserDesignerService == null)
                {
                    if (_designerHost != null)
                    {
                        _endUserDesignerService = _designerHost.GetService(typeof(IARDesignerService)) as IARDesignerService;
                    }
                }
                return _endUserDesignerService;
            }
        }

        internal IDesignerHost DesignerHost
        {
            get
            {
                return _designerHost;
            }
        }

        internal ColorTheme ColorTheme
        {
            // Write-only; the value is forwarded to the designer page and not stored here.
            set { DesignerPage.ColorTheme = value; }
        }

        internal DesignerTabPage DesignerPage
        {
            get
            {
                return _designerPanel;
            }
        }

        internal Panel ScriptPage
        {
            get
            {
                return _scriptPanel;
            }
        }

        internal Panel PreviewPage
        {
            get
            {
                return _previewPanel;
            }
        }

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

        /// <summary>
        /// Indicates whether the preview button is disabled
        /// </summary>
        internal bool DisablePreview
        {
            get
            {
                // The inverse of PreviewTabVisible, so setting it goes through that setter's
                // change check and layout pass.
                return !PreviewTabVisible;
            }
            set
            {
                PreviewTabVisible = !value;
            }
        }

        public DesignerTab SelectedDesignerTab
        {
            get
            {
                if (_designerTabController == null)
                {
                    // Returned after Dispose has cleared the controller; it matches no named tab.
                    return (DesignerTab)(-1);
                }

                return _designerTabController.SelectedDesignerTab;
            }
            set
            {
                // The FlatDesigner callback is notified before the switch, and even when the
                // controller is already gone.
                var ed = EUDService as FlatDesigner;
                if (ed != null && ed.DeignerTabChanged != null)
                    ed.DeignerTabChanged(value);
                if (_designerTabController == null) return;
                _designerTabController.SelectedDesignerTab = value;
            }
        }

        internal DesignerTabController DesignerTabController
        {
            get
            {
                return _designerTabController;
            }
        }

        internal float Zoom
        {
            get
            {
                return _zoomVal;
            }
            set
            {
                // Only the designer view is updated here; the slider catches up on the next
                // command state change.
                _zoomVal = value;
                _designerPanel.ReportDesignerView.Zoom = value;
            }
        }

        public SectionReport Report
        {
            get
            {
                return _report;
            }
            set
            {
                // Assigning the same instance does nothing. Otherwise the LayoutLoaded
                // subscription moves from the old report to the new one, so only the current
                // report can set _newReportLoaded.
                if (_report != value)
                {
                    if (_report != null)
                    {
                        _report.LayoutLoaded -= ReportOnLayoutLoaded;
                    }

                    _report = value;

                    if (_report != null)
                    {
                        _report.LayoutLoaded += ReportOnLayoutLoaded;
                    }

                    _designerPanel.ReportDesignerView.Report = _report;
                }
            }
        }

        private void ReportOnLayoutLoaded(object sender, EventArgs args)
        {
            // Forces the next preview selection to rebuild the document.
            _newReportLoaded = true;
        }

        internal void InvalidateViewer()
        {
            // Forces the next preview selection to rebuild, even for a report that is not dirty.
            _invalidateViewer = true;
        }

        private void LoadReportIntoViewer(SectionReport report, bool vsHosted)
        {
            // Does nothing before the viewer has been created. The exceptions thrown below are
            // caught by OnPreviewPanelSelected and shown through the viewer's HandleError.
            if (_viewer == null) return;

            if (report.Sections.Count == 0)
            {
                throw new ArgumentException(CommonResources.InvalidReportNoSections);
            }

            _viewer.PreviewPages = GridSettings2.PreviewPages;
            if (!string.IsNullOrEmpty(report.ReportServerUri))
            {
                throw new NotSupportedException(CommonResources.ServerReportNotSupported);
            }

            (_viewer.GetType().GetProperty("Api", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetMethod.Invoke(_viewer, null) as ViewerApi).LoadDocument(report, vsHosted, LocateCredentials);
        }

        internal ScriptEditor ScriptEditor
        {
            get
            {
                // Created on first access, including from componentChangeService_ComponentChanged
                // when a Script change arrives before the script tab was ever shown.
                if (_scriptEditor == null)
                {
                    _scriptEditor = new ScriptEditor()
                    {
                        ReportDesignerMain = this,
                        Dock = DockStyle.Fill,
                        Bounds = _scriptPanel.ClientRectangle
                    };
                    // Recomputes command states whenever the editor's selection moves.
                    _scriptEditor.EditControl.SelectionChanged += EditControlOnSelectionChanged;
                    _scriptPanel.Controls.Add(_scriptEditor);
                    ThemeManager?.AddControl(_scriptEditor);
                    return _scriptEditor;
                }

                return _scriptEditor;
            }
        }

        private void EditControlOnSelectionChanged(object sender, EventArgs e)
        {
            _commandsStatus.InvalidateCommandsState();
        }

        /// <summary>
        /// Indica si el visor de reportes fue inicializado o no.
        /// </summary>
        internal bool IsReportViewerInitialized
        {
            get
            {
                return _viewer != null;
            }
        }


        internal Viewer.Win.Viewer ReportViewer
        {
            get
            {
                // Created on first access. The scrolling mode is copied from the end-user designer
                // service only at creation, so later changes to that service are not picked up.
                if (_viewer == null)
                {
                    _viewer = new Viewer.Win.Viewer
                    {
                        Size = new Size(100, 100),
                        Dock = DockStyle.Fill,
                        AnnotationDropDownVisible = false,
                        TouchModeButtonVisibility = TouchModeButtonVisibility.Hidden,
                        UITheme = GrapeCity.Viewer.Common.Model.UITheme.Classic
                    };

                    var eudService = EUDService;
                    if (eudService != null) _viewer.ScrollingMode = eudService.ScrollingMode;
                    _viewer.DockPadding.Right = 2;

                    // The proxy forwards GetService to the designer host, so the viewer can
                    // resolve host services while reporting DesignMode false and no container.
                    _viewer.Site = new PreviewSiteProxy(_designerHost, _viewer);
                    // Set to true exactly when a theme manager was found.
                    _viewer.RunningInsideVisualStudio = ThemeManager != null;
                    _viewer.AutoBackgroundColor = false;
                    _previewPanel.Controls.Add(_viewer);
                    ThemeManager?.AddControl(_viewer);
                }
                return _viewer;
            }
        }

        internal event EventHandler<CurrentTabChangedEventArgs> SelectedTabChanged;

        /// <summary>
        /// Minimal ISite: the name is fixed and assignments to it are ignored, and the container is
        /// always null.
        /// </summary>
        private sealed class PreviewSiteProxy : ISite
        {
            private readonly IComponent _component;
            private readonly IServiceProvider _serviceProvider;

            public PreviewSiteProxy(IServiceProvider serviceProvider, IComponent component)
            {
                // A null provider is rejected up front, so GetService never has to check for it.
                if (serviceProvider == null)
                {
                    throw new ArgumentNullException("serviceProvider");
                }

                _serviceProvider = serviceProvider;
                _component = component;
            }

            #region ISite Members

            IComponent ISite.Component
            {
                get
                {
                    return _component;
                }
            }

            IContainer ISite.Container
            {
                get
                {
                    return null;
                }
            }

            bool ISite.DesignMode
            {
                get
                {
                    return false;
                }
            }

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

            #endregion ISite Members

            #region IServiceProvider Members

            object IServiceProvider.GetService(Type serviceType)
            {
                return _serviceProvider.GetService(serviceType);
            }

            #endregion IServiceProvider Members
        }
        #endregion Properties

        #region Methods

        // Protected methods

        protected override void Dispose(bool disposing)
        {
            // The IsDisposed check makes repeated calls skip cleanup. Events are detached and
            // owned children disposed here; base.Dispose always runs.
            if (disposing && !IsDisposed)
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
                }

                if (_designerPanel != null)
                {
                    _designerPanel.Dispose();
                    _designerPanel = null;
                }

                if (_previewReport != null)
                {
                    // The preview document is disposed before the report that produced it.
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
                    // An editor that is already disposed is neither unhooked nor disposed again,
                    // but the reference is still dropped.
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
                    // After this, SelectedDesignerTab returns (DesignerTab)(-1) and its setter
                    // returns before touching a controller.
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

        protected override void OnLayout(LayoutEventArgs levent)
        {
            if (_customLayoutContainer != null)
            {
                _customLayoutContainer.DesignerTabButtonVisible = ReportTabsVisible;
                // The script and preview buttons need both flags. For example, ReportTabsVisible
                // false hides all three buttons whatever ScriptTabVisible and PreviewTabVisible
                // say.
                _customLayoutContainer.ScriptTabButtonVisible = ReportTabsVisible && ScriptTabVisible;
                _customLayoutContainer.PreviewTabButtonVisible = ReportTabsVisible && PreviewTabVisible;
                _customLayoutContainer.Visible = ReportTabsPanelVisible;
            }
            base.OnLayout(levent);
        }

        // Private methods

        private void DesignerTabControllerSelectionChanged(object sender, EventArgs e)
        {
            // With no selected panel, the toolbox, toolbars, colors and SelectedTabChanged are all
            // left untouched.
            if (_designerTabController.SelectedPanel == null)
            {
                return;
            }
            // The toolbox is refreshed before the per-panel handler runs.
            UpdateToolbox();
            var selectionService = _designerHost.GetService(typeof(ISelectionService)) as ISelectionService;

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

            if (EUDService != null)
            {
                EUDService.UpdateEUDToolBars();
            }

            var selectedDesignerTab = _designerTabController.SelectedDesignerTab;
            // SetEnabled receives true only for the Designer tab.
            _customLayoutContainer.SetEnabled(selectedDesignerTab == DesignerTab.Designer);

            OnSelectedTabChanged(this, new CurrentTabChangedEventArgs(selectedDesignerTab));
            // Colors are reapplied last, after the panel handler has shown or created the
            // controls.
            ReApplyColors?.Invoke(this);
        }

        private void OnScriptPanelSelected(ISelectionService selectionService)
        {
            // Going through the ScriptEditor property creates the editor on the first visit; the
            // current report is handed to it on every visit.
            _scriptEditor = this.ScriptEditor;
            _scriptEditor.Report = _report;
            _scriptPanel.Visible = true;
            _scriptEditor.Visible = true;
            _previewPanel.Visible = false;
            selectionService.SetSelectedComponents(null);
            _scriptEditor.Focus();
        }

        private void OnPreviewPanelSelected(ISelectionService selectionService)
        {
            // With no report, the preview tab keeps the previous selection and panel state.
            if (_report == null)
            {
                return;
            }
            selectionService.SetSelectedComponents(null);
            var cursor = Cursor;
            _viewer = this.ReportViewer;

            // An existing preview is kept when it is still generating and the report is not dirty,
            // or when it is finished and the report is clean with no new layout and no
            // invalidation. For example, a finished preview of a clean report is rebuilt after
            // InvalidateViewer. These returns happen before the try, so both flags keep their
            // values until a rebuild runs.
            if (_previewReport != null)
            {
                var pd = _previewReport.Document;
                if (pd.InProgress && !_report.IsDirty)
                {
                    return;
                }
                if (!pd.InProgress)
                {
                    if (!_report.IsDirty && !_newReportLoaded && !_invalidateViewer)
                    {
                        return;
                    }
                }
                // The viewer is detached from the document before the run is cancelled and the
                // document and report are disposed.
                _viewer.Document = null;
                _previewReport.Cancel();
                pd.Dispose();
                _previewReport.Dispose();
                _previewReport = null;
            }

            if (_previewDocument != null)
            {
                _previewDocument.Dispose();
                _previewDocument = null;
            }

            _scriptPanel.Visible = false;
            _scriptPanel.Enabled = false;

            if (_scriptEditor != null)
            {
                _scriptEditor.Visible = false;
            }

            _previewPanel.Visible = true;

            if (_designerPanel != null)
            {
                // The designer and script panels stay disabled while the document is generated;
                // the finally block re-enables them even on failure.
                _designerPanel.Enabled = false;
            }

            try
            {
                Cursor = Cursors.WaitCursor;
                bool isWebReport = false;
                // The CodeDom path is used when a CodeDom package service exists and the host is
                // not a DesignerHost2.
                bool usesCodeDom = _codeDomPackageService != null && !(_designerHost is DesignerHost2);
                if (usesCodeDom)
                {
                    var rrt = _designerHost.RootComponent.GetType().FullName?.Split(',')[0];
                    // The project is built only when the root component's type full name is
                    // exactly GrapeCity.ActiveReports.SectionReport, so a derived report class
                    // skips the build.
                    if (rrt == "GrapeCity.ActiveReports.SectionReport")
                    {
                        _codeDomPackageService.BuildProject();
                    }
                    isWebReport = _codeDomPackageService.IsWebProject(_designerHost);
                }
                Type reportType = null;
                // The host's type resolver is tried first; Type.GetType is the fallback for a
                // plain type name.
                var resolver = _designerHost.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;

                if (resolver != null)
                {
                    reportType = resolver.GetType(_designerHost.RootComponentClassName);
                }

                if (reportType == null)
                {
                    reportType = Type.GetType(_designerHost.RootComponentClassName);
                }

                // There are three outcomes. A resolved type is loaded by the viewer from the bin
                // path. An unresolved type on the CodeDom path becomes an error shown in the
                // viewer. Otherwise the root report is cloned and previewed.
                if (reportType != null)
                {
                    _viewer.PreviewPages = GridSettings2.PreviewPages;
                    (_viewer.GetType().GetProperty("Api", BindingFlags.Instance | BindingFlags.NonPublic)
                        .GetMethod.Invoke(_viewer, null) as ViewerApi).LoadDocument(reportType, GetBinPath(reportType, isWebReport));
                }
                else if (usesCodeDom)
                {
                    var errorText = string.Format(CommonResources.FailedToLoadType, _designerHost.RootComponentClassName);
                    _viewer.HandleError(new Exception(errorText));
                }
                else
                {
                    SectionReport rootReport = (SectionReport)_designerHost.RootComponent;
                    // The clone, not the root component, is what the viewer runs, and this class
                    // disposes it on the next rebuild or in Dispose.
                    _previewReport = (SectionReport)((ICloneable)rootReport).Clone();
                    _previewReport.MaxPages = GridSettings2.PreviewPages;
                    LoadReportIntoViewer(_previewReport, _reportDesigner.VSHosted);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including those thrown by LoadReportIntoViewer, is shown in the
                // viewer rather than passed on.
                _viewer.HandleError(ex);
            }
            finally
            {
                if (_designerPanel != null)
                {
                    _designerPanel.Enabled = true;
                }
                if (_scriptPanel != null)
                {
                    _scriptPanel.Enabled = true;
                }
                Cursor = cursor;
                // Both flags are cleared after every build attempt, whether it succeeded or
                // failed.
                _invalidateViewer = false;
                _newReportLoaded = false;
            }
        }

        private string GetBinPath(Type reportType, bool isWebReport)
        {
            // The package service's bin path is preferred; a null result falls back to the
            // directory of the report type's assembly.
            var binPath = _codeDomPackageService?.GetBinPath(_designerHost) ?? System.IO.Path.GetDirectoryName(reportType.Assembly.Location);
            if (isWebReport)
            {
                // For web reports the path is cut just after the last "_shadow" ("_shadow" has 7
                // characters). For example, X\_shadow\1\bin becomes X\_shadow. A path without that
                // marker is left unchanged.
                int shadowIndex = binPath.LastIndexOf("_shadow");
                if (shadowIndex > -1)
                {
                    binPath = binPath.Substring(0, shadowIndex + 7);
                }
            }

            return binPath;
        }

        private void OnDesignerPanelSelected(ISelectionService selectionService)
        {
            if (selectionService != null)
            {
                // The report itself replaces the current selection when returning to the designer;
                // nothing is selected when the host has no selection service.
                selectionService.SetSelectedComponents(new[] { Report }, SelectionTypes.Replace);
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
            var iToolboxService = _designerHost.GetService(typeof(IToolboxService)) as IToolboxService;
            // Only a BaseToolbox is enabled or disabled, and only while the designer panel is
            // selected; any toolbox is refreshed.
            if (iToolboxService is BaseToolbox toolbox)
            {
                toolbox.Enabled = _designerTabController.SelectedPanel == _designerPanel;
            }

            iToolboxService?.Refresh();
        }

        private void componentChangeService_ComponentChanged(Object sender, ComponentChangedEventArgs ce)
        {
            // Notifications without a member are ignored, as are those whose old and new values
            // are the same reference or compare equal through Equals called in either direction.
            if (ce.Member == null)
            {
                return;
            }

            if (ce.NewValue == ce.OldValue)
            {
                return;
            }

            if (ce.NewValue != null)
            {
                if (ce.NewValue.Equals(ce.OldValue))
                {
                    return;
                }
            }

            if (ce.OldValue != null)
            {
                if (ce.OldValue.Equals(ce.NewValue))
                {
                    return;
                }
            }

            switch (ce.Member.Name)
            {
                case "PageSettings":
                    if (_designerPanel != null
                        && _designerPanel.ReportDesignerView != null
                        && _designerPanel.ReportDesignerView.HorizontalRuler != null
                        && ce.NewValue != ce.OldValue)
                    {
                        // The ruler's right margin follows the new page margins and is then
                        // repainted together with its children.
                        _designerPanel.ReportDesignerView.HorizontalRuler.MarginRight = ((PageSettings)ce.NewValue).Margins.Right;
                        _designerPanel.ReportDesignerView.HorizontalRuler.Invalidate(true);
                    }
                    break;
                case "Script":
                    // Pushes the new script text into the editor, creating the editor if needed.
                    ScriptEditor.Script = (string)ce.NewValue;
                    break;
                case "ScriptEditorPositionForUndo":
                    // Undo and redo both restore the editor position from the Point carried in
                    // NewValue.
                    ScriptEditor.EditorPosition = (Point)ce.NewValue;
                    break;
                case "ScriptEditorPositionForRedo":
                    ScriptEditor.EditorPosition = (Point)ce.NewValue;
                    break;
            }

            // The section check and the report check are independent; each applies its own member
            // filter.
            object obj = ce.Component;
            if (obj is Section)
            {
                HandleSectionChange(ce);
            }

            if (obj is SectionReport)
            {
                HandleReportChange((SectionReport)obj, ce);
            }
        }

        internal IUIService UISerivce
        {
            // Looked up on every access and never cached.
            get { return (IUIService)_designerHost.GetService(typeof(IUIService)); }
        }

        public bool PreviewTabVisible
        {
            get { return _previewTabVisible; }
            set
            {
                // PerformLayout runs only on an actual change, so OnLayout can update the preview
                // button.
                if (_previewTabVisible != value)
                {
                    _previewTabVisible = value;
                    PerformLayout();
                }
            }
        }

        /// <summary>
        /// Unlike PreviewTabVisible, these two plain properties take effect only at the next layout
        /// pass.
        /// </summary>
        public bool ScriptTabVisible { get; set; }

        public bool ReportTabsVisible { get; set; }

        internal CustomLayoutContainer FOR_TESTS_ONLY_CustomLayoutContainer => _customLayoutContainer;

        private void HandleReportChange(SectionReport report, ComponentChangedEventArgs ce)
        {
            if (ce.Member.Name.Equals("ScriptLanguage"))
            {
                // The user is warned only when the script contains text other than whitespace; the
                // script itself is left unchanged.
                if (!String.IsNullOrEmpty(report.Script.Trim()))
                {
                    var uis = (IUIService)_designerHost.GetService(typeof(IUIService));
                    uis.ShowMessage(CommonResources.Designer_ScriptLanguageChanged_Message, CommonResources.Designer_ScriptLanguageChanged_Caption, MessageBoxButtons.OK);
                }
            }
        }

        private void HandleSectionChange(ComponentChangedEventArgs ce)
        {
            if (_report == null)
            {
                return;
            }

            if (ce.Member.Name.Equals("Name"))
            {
                // A reference is matched as a space, the old name, then an underscore. For
                // example, renaming Detail to Body finds " Detail_Format", and answering Yes
                // replaces every occurrence with " Body_". A name at the very start of the script
                // has no leading space and is not matched.
                string match = string.Format(" {0}_", ce.OldValue);
                if (_report.Script.Contains(match))
                {
                    var uis = (IUIService)_designerHost.GetService(typeof(IUIService));
                    if (uis.ShowMessage(CommonResources.Designer_SectionNameChanged_Message,
                            CommonResources.Designer_SectionNameChanged_Caption,
                            MessageBoxButtons.YesNo) == DialogResult.Yes)
                        _report.Script = _report.Script.Replace(match, string.Format(" {0}_", ce.NewValue));
                }
            }
        }

        private void OnSelectedTabChanged(object sender, CurrentTabChangedEventArgs e)
        {
            // The handler is copied to a local before the null check and the call.
            var handler = SelectedTabChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        /// <summary>
        /// Builds the three panels, each docked Fill and tagged with its DesignerTab value, and
        /// gives the tab controller the panels in designer, script, preview order. The layout
        /// container is docked at the bottom. The font is parsed from a resource string with the
        /// invariant culture, so the result does not depend on the current culture.
        /// </summary>
        private void InitializeComponent()
        {
            _designerPanel = new DesignerTabPage(_reportDesigner);
            _scriptPanel = new Panel();
            _previewPanel = new Panel();
            _designerTabController = new DesignerTabController { Panels = { _designerPanel, _scriptPanel, _previewPanel } };
            SuspendLayout();
            // 
            // _designerPanel
            // 
            _designerPanel.DockPadding.Bottom = 2;
            _designerPanel.Location = new Point(0, 0);
            _designerPanel.Name = "_designerPanel";
            _designerPanel.Size = new Size(646, 411);
            _designerPanel.TabIndex = 0;
            _designerPanel.Visible = true;
            _designerPanel.Dock = DockStyle.Fill;
            _designerPanel.Text = CommonResources.DesignerTabPage;
            _designerPanel.Tag = DesignerTab.Designer;
            // 
            // _scriptPanel
            // 
            _scriptPanel.DockPadding.Bottom = 2;
            _scriptPanel.Location = new Point(0, 0);
            _scriptPanel.Name = "_scriptPanel";
            _scriptPanel.Size = new Size(646, 411);
            _scriptPanel.TabIndex = 1;
            _scriptPanel.Visible = true;
            _scriptPanel.Dock = DockStyle.Fill;
            _scriptPanel.Text = CommonResources.ScriptTabPage;
            _scriptPanel.Tag = DesignerTab.Script;
            // 
            // _previewPanel
            // 
            _previewPanel.DockPadding.Bottom = 2;
            _previewPanel.Location = new Point(0, 0);
            _previewPanel.Name = "_previewPanel";
            _previewPanel.Size = new Size(646, 411);
            _previewPanel.TabIndex = 2;
            _previewPanel.Visible = true;
            _previewPanel.Dock = DockStyle.Fill;
            _previewPanel.Text = CommonResources.PreviewTabPage;
            _previewPanel.Tag = DesignerTab.Preview;
            // 
            // ReportDesignerMain
            // 
            AutoScaleMode = AutoScaleMode.Font;
            Name = "ReportDesignerMain";
            Size = new Size(654, 437);

            _customLayoutContainer = new CustomLayoutContainer(_designerTabController, _designerHost, _reportDesigner)
            { Dock = DockStyle.Bottom };
            Controls.Add(_designerPanel);
            Controls.Add(_scriptPanel);
            Controls.Add(_previewPanel);
            Controls.Add(_customLayoutContainer);
            ResumeLayout(false);

            var fontConverter = TypeDescriptor.GetConverter(typeof(Font));
            Font = (Font)fontConverter.ConvertFromString(null, CultureInfo.InvariantCulture,
                CommonResources.ReportDesignerFont);
        }
        #endregion Methods
    }
}
