/*
 * Hosts a report editor with three switchable pages: a layout designer, a script editor and a
 * preview viewer, plus a bottom bar of tab buttons and zoom controls. Tab switches arrive through
 * the tab controller's SelectionChanged handler, which refreshes the toolbox, shows the chosen
 * page and raises SelectedTabChanged. The script editor and the viewer are created lazily on first
 * use and are added to their panels and the theme manager then. Preview clones the designed report
 * and rebuilds only when the report is dirty, a new layout was loaded or InvalidateViewer was
 * called. Component-change notifications keep rulers and script text in step with property edits.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Collections;
using System.IO;
using System.CodeDom;
using System.Reflection;
using System.Globalization;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Design.Properties;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Toolbar;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.Viewer.Common.Model;
using IUIService = System.Windows.Forms.Design.IUIService;
using Section = GrapeCity.ActiveReports.SectionReportModel.Section;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
    internal sealed partial class ReportDesignerMain : UserControl, IColorableControl
    {

        #region Nested type: PreviewSiteProxy

        private sealed partial class PreviewSiteProxy : ISite
        {
            /// <summary>
            /// Gives the preview viewer a site that is not in design mode and has no container,
            /// while every service request is forwarded to the designer's provider. The provider
            /// must not be null; the component may be.
            /// </summary>
            public PreviewSiteProxy(IServiceProvider serviceProvider, IComponent component)
            {
                if (serviceProvider == null)
                {
                    throw new ArgumentNullException(nameof(serviceProvider));
                }

                _serviceProvider = serviceProvider;
                _component = component;
            }

            #region ISite Members

            IComponent ISite.Component
            {
                get { return _component; }
            }

            IContainer ISite.Container
            {
                get { return null; }
            }

            bool ISite.DesignMode
            {
                get { return false; }
            }

            /// <summary>
            /// The setter ignores assignments, so the site name is fixed.
            /// </summary>
            string ISite.Name
            {
                get { return "Temp PreviewSiteProxy"; }
                set { }
            }

            #endregion

            #region IServiceProvider Members

            object IServiceProvider.GetService(Type serviceType)
            {
                return _serviceProvider.GetService(serviceType);
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Raised by OnLocateCredentials whenever the current report asks for credentials, so hosts
        /// can supply them.
        /// </summary>
        internal event LocateCredentialsEventHandler LocateCredentials;

        #region ITheming members
        /// <summary>
        /// Collects the themable elements of the designer, script and preview panels in that order,
        /// for the colour theme to walk.
        /// </summary>
        public IEnumerable<ColorableElement> GetElements() =>
            _designerPanel.GetComponentElements()
                .Concat(_scriptPanel.GetComponentElements())
                .Concat(_previewPanel.GetComponentElements());

        /// <summary>
        /// Only the bottom layout container is exposed as a child to theme; the panels are reached
        /// through GetElements.
        /// </summary>
        public IEnumerable<IColorableControl> GetChildControls() =>
            new CustomLayoutContainer[] { _customLayoutContainer };
        #endregion

        /// <summary>
        /// Keeps the tab bar's button states and zoom slider in step with command state, using the
        /// last zoom stored through the Zoom property.
        /// </summary>
        private void CommandsStatusOnCommandsStateChanged(object sender, EventArgs e)
        {
            _customLayoutContainer.UpdateButtonStates();
            _customLayoutContainer.UpdateZoomSliderValue(_zoomVal);
        }

        #region --  Internals  --

        /// <summary>
        /// Looked up once from the designer host and cached; while the host is null or lacks the
        /// service it stays null and is looked up again on the next call.
        /// </summary>
        internal IARDesignerService EUDService
        {
            get
            {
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

        internal IDesignerHost DesignerHost => _designerHost;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal ColorTheme ColorTheme
        {
            set { DesignerPage.ColorTheme = value; }
        }

        internal DesignerTabPage DesignerPage => _designerPanel;
        internal Panel ScriptPage => _scriptPanel;
        internal Panel PreviewPage => _previewPanel;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool Loading
        {
            set { _reportLoading = value; }
            get { return _reportLoading; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal bool DisablePreview
        {
            // Simply the inverse of PreviewTabVisible, so setting it also triggers the relayout
            // that property does.
            get { return !PreviewTabVisible; }
            set { PreviewTabVisible = !value; }
        }

        /// <summary>
        /// Gets or sets the currently selected tab of the report designer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public DesignerTab SelectedDesignerTab
        {
            get
            {
                // Before the tab controller exists there is no tab to report, so None is returned.
                if (_designerTabController == null)
                {
                    return DesignerTab.None;
                }

                return _designerTabController.SelectedDesignerTab;
            }
            set
            {
                // The FlatDesigner callback is told about the new tab first, even when no tab
                // controller exists yet to switch to it.
                var flatDesigner = EUDService as FlatDesigner;
                if (flatDesigner != null && flatDesigner.DeignerTabChanged != null)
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
            get { return _zoomVal; }
            set
            {
                // The value is both stored for the zoom slider and pushed to the design view.
                _zoomVal = value;
                _designerPanel.ReportDesignerView.Zoom = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]

        public SectionReport Report
        {
            set
            {
                // Assigning the same report again returns early, which keeps its handlers from
                // being attached twice.
                if (_report == value)
                {
                    return;
                }

                // Handlers move from the old report to the new one, so only the current report can
                // mark a new layout or ask for credentials.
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

                // The design view always receives the new value, including null.
                _designerPanel.ReportDesignerView.Report = _report;
            }
            get { return _report; }
        }

        private void ReportOnLayoutLoaded(object sender, EventArgs e)
        {
            // Flags the next preview to rebuild even when the report is not dirty;
            // OnPreviewPanelSelected clears the flag.
            _newReportLoaded = true;
        }

        private void OnLocateCredentials(object sender, LocateCredentialsEventArgs e)
        {
            LocateCredentials?.Invoke(sender, e);
        }

        internal void InvalidateViewer()
        {
            // Forces the next switch to the preview tab to rebuild the document; the flag is reset
            // once that preview attempt ends.
            _invalidateViewer = true;
        }

        private void LoadReportIntoViewer(SectionReport report, bool disableAliasRedirection)
        {
            // Without a viewer nothing is loaded and no error is raised.
            if (_viewer == null)
            {
                return;
            }
            // An empty report and a server report both throw; the caller catches these and shows
            // them in the viewer.
            if (report.Sections.Count == 0)
            {
                throw new ArgumentException(Resources.CommonResources.InvalidReportNoSections);
            }

            // The viewer's page limit follows the same designer option used for the cloned
            // report's MaxPages.
            _viewer.PreviewPages = DesignerOptions.PreviewPages;

            if (!String.IsNullOrEmpty(report.ReportServerUri))
            {
                throw new NotSupportedException(Resources.CommonResources.ServerReportNotSupported);
            }
            report.LocateCredentials += LocateCredentials;
            _viewer.LoadDocument(report);
        }

        internal ScriptEditor ScriptEditor
        {
            get
            {
                // Created on first access, filling the script panel; its selection changes make
                // the command states be recomputed.
                if (_scriptEditor == null)
                {
                    _scriptEditor = new ScriptEditor
                    {
                        ReportDesignerMain = this,
                        Dock = DockStyle.Fill,
                        Bounds = _scriptPanel.ClientRectangle
                    };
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

        internal GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer
        {
            get
            {
                // Created on first access with annotations and the touch-mode button hidden, a
                // light theme and the designer's scrolling mode when a designer service exists.
                if (_viewer == null)
                {
                    _viewer = new GrapeCity.ActiveReports.Viewer.Win.Viewer { Size = new Size(100, 100), Dock = DockStyle.Fill };
                    _viewer.AnnotationDropDownVisible = false;

                    _viewer.TouchModeButtonVisibility = TouchModeButtonVisibility.Hidden;
                    _viewer.UITheme = UITheme.Light;
                    var designer = EUDService;
                    if (designer != null)
                    {
                        _viewer.ScrollingMode = designer.ScrollingMode;
                    }
                    _viewer.DockPadding.Right = 2;
                    ((IComponent)_viewer).Site = new PreviewSiteProxy(_designerHost, _viewer);
                    // The presence of a theme manager is used as the signal that the designer runs
                    // hosted, and is passed to the viewer.
                    _viewer.RunningInsideVisualStudio = ThemeManager != null;
                    _viewer.AutoBackgroundColor = false;
                    _previewPanel.Controls.Add(_viewer);
                    ThemeManager?.AddControl(_viewer);
                }
                return _viewer;
            }

        }

        internal event EventHandler<CurrentTabChangedEventArgs> SelectedTabChanged;

        #endregion

        #region --  Protected Methods  --
        /// <summary>
        /// Runs once per instance thanks to the IsDisposed check; handlers on the report, change
        /// service and command status are detached so they no longer call into this disposed
        /// control.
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

                    // The preview report's document is disposed before the report itself, the same
                    // order used when a preview is rebuilt.
                    if (_previewReport != null)
                    {
                        _previewReport.Document.Dispose();
                        _previewReport.Dispose();
                        _previewReport = null;
                    }

                    if (_previewDocument != null)
                    {
                        _previewDocument.Dispose();
                        _previewDocument = null;
                    }

                    // The viewer and script editor leave the theme manager before being disposed.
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
                        // The editor may already be disposed with its parent panel, so the handler
                        // is detached and Dispose called only while it is still alive.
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
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Tab button visibility is recomputed on each layout: the script button needs both
        /// ReportTabsVisible and ScriptTabVisible, the preview button both ReportTabsVisible and
        /// PreviewTabVisible, while the designer button follows ReportTabsVisible alone.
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

        #endregion

        #region --  Private Methods  --

        /// <summary>
        /// Central tab-switch handler: refreshes the toolbox, runs the page-specific logic, updates
        /// toolbars, enables the bottom bar's tools only on the designer tab, raises
        /// SelectedTabChanged and reapplies colours.
        /// </summary>
        private void DesignerTabControllerSelectionChanged(object sender, EventArgs e)
        {
            // A change that leaves no panel selected is ignored entirely.
            if (_designerTabController.SelectedPanel == null)
            {
                return;
            }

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
            _customLayoutContainer.SetEnabled(selectedDesignerTab == DesignerTab.Designer);
            OnSelectedTabChanged(this, new CurrentTabChangedEventArgs(selectedDesignerTab));
            ReApplyColors?.Invoke(this);
        }

        /// <summary>
        /// Selecting the script tab creates the editor if needed, binds it to the current report,
        /// clears the design selection and gives the editor focus.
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

        /// <summary>
        /// Rebuilds the preview only when needed and otherwise leaves the existing document in the
        /// viewer. Any failure while building is shown inside the viewer instead of being thrown.
        /// </summary>
        private void OnPreviewPanelSelected(ISelectionService selectionService)
        {
            // Without a report there is nothing to preview, so the tab shows whatever the panel
            // already holds.
            if (_report == null)
            {
                return;
            }

            selectionService.SetSelectedComponents(null);
            Cursor cursor = Cursor;
            _viewer = ReportViewer;

            if (_previewReport != null)
            {
                var doc = _previewReport.Document;
                // A document still being built keeps building unless the report changed meanwhile;
                // a finished one is kept unless the report is dirty, a new layout was loaded, or
                // InvalidateViewer was called.
                if (doc.InProgress)
                {
                    if (_report.IsDirty == false)
                    {
                        //We got a preview request while the report document is still being built (for instance, going form Script to Preview while scrolling).
                        return;
                    }
                }
                else
                {
                    if (!_report.IsDirty && !_newReportLoaded && !_invalidateViewer)
                    {
                        return;
                    }
                }

                // Must clear the document for OnBuildProgress to work if PreviewDocument is same as before.
                _viewer.Document = null;
                // The old build is cancelled before its document and report are disposed, so a
                // running build is stopped before its objects are released.
                _previewReport.Cancel();
                doc.Dispose();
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
                _designerPanel.Enabled = false;
            }

            // The script and designer panels stay disabled while the preview is prepared; the
            // finally block re-enables them, restores the cursor and clears both rebuild flags
            // even after an error.
            try
            {
                Cursor = Cursors.WaitCursor;

                // A code package service is used only when the host is not the runtime
                // DesignServiceProvider; the project is built only when the root component's type
                // name is exactly SectionReport.
                bool usingCodeDom = _codeDomPackageService != null && !(_designerHost is DesignServiceProvider);
                if (usingCodeDom)
                {
                    if (_designerHost.RootComponent.GetType().FullName?.Split(',')[0] == "GrapeCity.ActiveReports.SectionReport")
                    {
                        _codeDomPackageService.BuildProject();
                    }
                    _codeDomPackageService.IsWebProject(_designerHost);
                }

                // The root class is resolved first through the host's type resolution service and
                // then through Type.GetType as a fallback.
                Type reportClassType = null;
                var typeResolutionService = _designerHost.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
                if (typeResolutionService != null)
                {
                    reportClassType = typeResolutionService.GetType(_designerHost.RootComponentClassName);
                }

                if (reportClassType == null)
                {
                    reportClassType = Type.GetType(_designerHost.RootComponentClassName);
                }

                // When no type is found, the code-package path reports a load failure in the
                // viewer; otherwise the root report is cloned, limited to the preview page count
                // and loaded.
                if (reportClassType == null)
                {
                    if (usingCodeDom)
                    {
                        string message = string.Format(Resources.CommonResources.FailedToLoadType, _designerHost.RootComponentClassName);
                        _viewer.HandleError(new Exception(message));
                    }
                    else
                    {
                        var report = (SectionReport)_designerHost.RootComponent;
                        _previewReport = (SectionReport)report.Clone();
                        _previewReport.MaxPages = DesignerOptions.PreviewPages;

                        // Script debugging is switched on when the designer is hosted and the
                        // clone has script; the flag only ever turns it on, never off.
                        bool disableAliasRedirection = _reportDesigner.VSHosted && _previewReport.HasScript;
                        _previewReport.EnableScriptDebugging |= disableAliasRedirection;
                        LoadReportIntoViewer(_previewReport, disableAliasRedirection);
                    }
                }
            }
            catch (Exception ex)
            {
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
                _invalidateViewer = false;
                _newReportLoaded = false;
            }

        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private string GetBinPath(Type reportClassType, bool createTempFiles)
        {
            // The code package service decides the folder when present; otherwise it is the folder
            // of the assembly holding the report type.
            string binPath = _codeDomPackageService?.GetBinPath(_designerHost) ?? Path.GetDirectoryName(reportClassType.Assembly.Location);

            if (createTempFiles)
            {
                // For temp files the path is cut right after the last "_shadow" (seven
                // characters): a path ending in "app_shadow\bin" becomes one ending in
                // "app_shadow". Paths without the marker are returned unchanged.
                int index = binPath.LastIndexOf("_shadow");
                if (index > -1)
                {
                    binPath = binPath.Substring(0, index + 7);
                }
            }

            return binPath;
        }

        private void OnDesignerPanelSelected(ISelectionService selectionService)
        {
            // Back on the designer tab the report itself becomes the selected component, so the
            // property grid shows report properties.
            selectionService?.SetSelectedComponents(new object[] { Report }, SelectionTypes.Replace);
            _previewPanel.Visible = false;
            _scriptPanel.Visible = false;
            if (_scriptEditor != null)
            {
                _scriptEditor.Visible = false;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal void UpdateToolbox()
        {
            // The toolbox is refreshed for any toolbox service, but only the designer's own
            // toolbox type is disabled outside the designer page.
            var ts = _designerHost.GetService(typeof(IToolboxService)) as IToolboxService;
            var arts = ts as BaseToolbox;

            if (arts != null)
            {
                arts.Enabled = _designerTabController.SelectedPanel == _designerPanel;
            }
            if (ts != null)
            {
                ts.Refresh();
            }
        }

        /// <summary>
        /// Reacts to property edits in the design surface: no-op changes are filtered first, then
        /// specific members update the ruler or the script editor, and section or report changes go
        /// to their handlers.
        /// </summary>
        private void componentChangeService_ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e.Member == null)
            {
                return;
            }

            // A change counts as no-op when both values are the same reference or either value
            // reports itself equal to the other, which also covers boxed values.
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            if (e.NewValue != null && e.NewValue.Equals(e.OldValue))
            {
                return;
            }
            if (e.OldValue != null && e.OldValue.Equals(e.NewValue))
            {
                return;
            }

            switch (e.Member.Name)
            {
                case "PageSettings":
                    if (_designerPanel != null && _designerPanel.ReportDesignerView != null &&
                        _designerPanel.ReportDesignerView.HorizontalRuler != null &&
                        e.NewValue != e.OldValue)
                    {
                        // The horizontal ruler shows the new right page margin and is repainted
                        // with its children.
                        _designerPanel.ReportDesignerView.HorizontalRuler.MarginRight =
                                                ((PageSettings)e.NewValue).Margins.Right;

                        _designerPanel.ReportDesignerView.HorizontalRuler.Invalidate(true);
                    }
                    break;
                case "Script":
                    // Script text and the undo and redo editor positions go through the
                    // ScriptEditor property, which creates the editor if it does not exist yet.
                    ScriptEditor.Script = (string)e.NewValue;
                    break;
                case "ScriptEditorPositionForUndo":
                    ScriptEditor.EditorPosition = (Point)e.NewValue;
                    break;
                case "ScriptEditorPositionForRedo":
                    ScriptEditor.EditorPosition = (Point)e.NewValue;
                    break;
            }

            var component = e.Component as Section;
            if (component != null)
            {
                HandleSectionChange(e);
            }

            var report = e.Component as SectionReport;
            if (report != null)
            {
                HandleReportChange(report, e);
            }
        }

        #endregion

        #region -- internals --
        internal IUIService UISerivce => (IUIService)_designerHost.GetService(typeof(IUIService));

        /// <summary>
        /// Gets or sets a value that indicates whether the preview tab is visible for the report viewer.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool PreviewTabVisible
        {
            get { return _previewTabVisible; }
            set
            {
                if (_previewTabVisible != value)
                {
                    _previewTabVisible = value;
                    PerformLayout();
                }
            }
        }

        internal CustomLayoutContainer FOR_TESTS_ONLY_CustomLayoutContainer => _customLayoutContainer;
        #endregion

        /// <summary>
        /// Only a language change on a report whose script is not blank or whitespace shows a
        /// notice; the script itself is left as it is.
        /// </summary>
        private void HandleReportChange(SectionReport report, ComponentChangedEventArgs e)
        {
            if (e.Member.Name.Equals("ScriptLanguage"))
            {
                if (!string.IsNullOrEmpty(report.Script.Trim()))
                {
                    ((IUIService)_designerHost.GetService(typeof(IUIService))).
                        ShowMessage(Resources.CommonResources.Designer_ScriptLanguageChanged_Message, Resources.CommonResources.Designer_ScriptLanguageChanged_Caption, MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// On a section rename, the user is asked before the script is rewritten, and only if the
        /// script contains the old name after a space and before an underscore.
        /// </summary>
        private void HandleSectionChange(ComponentChangedEventArgs e)
        {
            if (_report == null)
            {
                return;
            }

            if (e.Member.Name.Equals("Name"))
            {
                // For a section renamed from "Detail" to "Body", this looks for " Detail_", as in
                // a handler name like " Detail_Format".
                string sectionName = $" {e.OldValue}_";
                if (_report.Script.Contains(sectionName))
                {
                    var result = ((IUIService)_designerHost.GetService(typeof(IUIService))).
                        ShowMessage(Resources.CommonResources.Designer_SectionNameChanged_Message, Resources.CommonResources.Designer_SectionNameChanged_Caption, MessageBoxButtons.YesNo);
                    if (result == DialogResult.Yes)
                    {
                        // The replacement covers every occurrence of the old name in the script,
                        // not only the handler prefix matched above.
                        _report.Script = _report.Script.Replace(e.OldValue.ToString(), e.NewValue.ToString());
                    }
                }
            }
        }
        private void OnSelectedTabChanged(object sender, CurrentTabChangedEventArgs e)
        {
            SelectedTabChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Builds the designer, script and preview panels in that order, tags each with its
        /// DesignerTab value, registers them with the tab controller and docks them all to fill the
        /// same area, with the tab bar docked at the bottom. It reads _designerHost and
        /// _reportDesigner, so both must be assigned before this runs. The font is parsed from a
        /// resource string with the invariant culture so it reads the same under any UI culture.
        /// </summary>
        private void InitializeComponent()
        {
            _designerPanel = new DesignerTabPage(_reportDesigner);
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
            _designerPanel.Text = Resources.CommonResources.DesignerTabPage;
            _designerPanel.Tag = DesignerTab.Designer;

            _scriptPanel.DockPadding.Bottom = 2;
            _scriptPanel.Location = new Point(0, 0);
            _scriptPanel.Name = "_scriptPanel";
            _scriptPanel.Size = new Size(646, 411);
            _scriptPanel.TabIndex = 1;
            _scriptPanel.Visible = true;
            _scriptPanel.Dock = DockStyle.Fill;
            _scriptPanel.Text = Resources.CommonResources.ScriptTabPage;
            _scriptPanel.Tag = DesignerTab.Script;

            _previewPanel.DockPadding.Bottom = 2;
            _previewPanel.Location = new Point(0, 0);
            _previewPanel.Name = "_previewPanel";
            _previewPanel.Size = new Size(646, 411);
            _previewPanel.TabIndex = 2;
            _previewPanel.Visible = true;
            _previewPanel.Dock = DockStyle.Fill;
            _previewPanel.Text = Resources.CommonResources.PreviewTabPage;
            _previewPanel.Tag = DesignerTab.Preview;

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96f, 96f);
            Name = "ReportDesignerMain";
            Size = new Size(654, 437);

            _customLayoutContainer = new CustomLayoutContainer(_designerTabController, _designerHost, _reportDesigner)
            {
                Dock = DockStyle.Bottom
            };

            Controls.Add(_designerPanel);
            Controls.Add(_scriptPanel);
            Controls.Add(_previewPanel);
            Controls.Add(_customLayoutContainer);
            ResumeLayout(false);

            var fontConverter = TypeDescriptor.GetConverter(typeof(Font));
            Font = (Font)fontConverter.ConvertFromString(null, CultureInfo.InvariantCulture, Resources.CommonResources.ReportDesignerFont);
        }
    }
}
