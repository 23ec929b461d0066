/*
 * Maps screen points to report sections and section bounds for both section (Rpx) reports and page
 * reports, and holds ArReportImpl, the IReportDesignerView used for section reports. Section
 * reports are hit-tested on the ReportDesigner's surface items, while page reports are passed to
 * the ReportDefinitionDesigner. ArReportImpl first calls Activate to build a designer host through
 * a loader. AttachHost then caches the root ReportDesigner and the SectionReport that most of its
 * members read, and wires tab, change and undo events. DetachHost unwires those events and clears
 * the cache, so members that guard against a null designer return defaults in between.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DesignerHost;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win;
using static GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner;
using Action = System.Action;
#pragma warning disable CS0419
#pragma warning disable CS1591

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Defines the designer that provides a design time environment for editing reports.
	/// </summary>
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
        /// <summary>
        /// Returns Point.Empty when the root designer is not a ReportDefinitionDesigner, or when
        /// ReportHelper.IsFplReport is true for its page report. Otherwise the
        /// ReportDefinitionDesigner converts the point relative to the given section.
        /// </summary>
        private Point GetPointForPageReport(object section, Point point)
        {
            if (!(_host.GetDesigner(_host.RootComponent) is ReportDefinitionDesigner designer))
            {
                return Point.Empty;
            }
            if (ReportHelper.IsFplReport(designer.PageReport))
            {
                return Point.Empty;
            }

            return designer.PointToSection(point, section);
        }

        /// <summary>
        /// Gets the report section at the specified location.
        /// </summary>
        /// <param name="point">The screen location to retrieve the section from</param>
        /// <returns>Returns a section at the specified location or null otherwise.</returns>
        public object SectionAt(Point point)
        {
            // The return type is object because the two branches return different kinds of
            // section: a SectionReportModel Section for Rpx, or whatever the page designer's
            // SectionAt yields. Either branch can return null.
            if (ReportType == DesignerReportType.Rpx)
            {
                return SectionByPoint(point);
            }

            return PageSectionAt(point);
        }

        /// <summary>
        /// Converts the screen point to the surface view's client coordinates, then to designer
        /// coordinates, and returns the Section of the first surface item whose bounds contain that
        /// point. If items overlap, their enumeration order decides which one wins. Returns null
        /// when there is no designer view or nothing is hit.
        /// </summary>
        private Section SectionByPoint(Point point)
        {
            var reportDesignerView = GetReportDesignerView();
            if (reportDesignerView == null)
                return null;

            var surfaceView = reportDesignerView.DesignSurfaceView;
            var localPosition = surfaceView.ScreenToDesigner(surfaceView.PointToClient(point));
            return surfaceView.Items.OfType<SurfaceItemBase>()
                .Where(surfaceItem => surfaceItem.Bounds.Contains(localPosition))
                .Select(surfaceItem => surfaceItem.Section)
                .FirstOrDefault();
        }

        /// <summary>
        /// Uses the first SectionSurface bound to the section. Its location goes from surface
        /// coordinates to screen coordinates and then to this control's client coordinates, while
        /// its size is kept unchanged. Returns Rectangle.Empty when no surface matches.
        /// </summary>
        internal Rectangle GetSectionBounds(Section section)
        {
            var surfaceView = GetReportDesignerView().DesignSurfaceView;
            foreach (var surfaceSection
                     in surfaceView.Items.OfType<SectionSurface>().Where(s => s.Section == section))
            {
                var location = surfaceSection.Bounds.Location;
                location = PointToClient(surfaceView.PointToScreen(location));

                return new Rectangle(location, surfaceSection.Bounds.Size);
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// Walks from the root designer to its default view and then to
        /// DesignerPage.ReportDesignerView. It returns null if the root designer is not a
        /// ReportDesigner, for example for a page report, or if its default view is not a
        /// ReportDesignerMainControl.
        /// </summary>
        internal ReportDesignerViewControl GetReportDesignerView()
        {
            var reportDesigner = _host.GetDesigner(_host.RootComponent) as ReportDesigner;
            if (reportDesigner == null)
                return null;

            var designerMainControl = reportDesigner.GetView(ViewTechnology.Default) as ReportDesignerMainControl;
            if (designerMainControl == null)
                return null;

            return designerMainControl.DesignerPage.ReportDesignerView;
        }

        /// <summary>
        /// Has the same guards as GetPointForPageReport but returns null instead of Point.Empty: no
        /// ReportDefinitionDesigner, or an FPL report as judged by ReportHelper.IsFplReport.
        /// </summary>
        private object PageSectionAt(Point p)
        {
            if (!(_host.GetDesigner(_host.RootComponent) is ReportDefinitionDesigner designer))
            {
                return null;
            }
            if (ReportHelper.IsFplReport(designer.PageReport))
            {
                return null;
            }

            return designer.SectionAt(p);
        }

        private void OnDesignerHostUnload()
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var eh = unloadHandler;
            eh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the tab directly on the current IReportDesignerView implementation without going
        /// through the tab UI.
        /// </summary>
        internal void FOR_TEST_ONLY_SetActiveTab(DesignerTab tab)
        {
            _impl.ActiveTab = tab;
        }

        [Browsable(false)]
        internal IReportDesignerView FOR_TEST_ONLY_ReportDesignerImpl => _impl;

        /// <summary>
        /// Replaces the settings field only; nothing already built from the old settings is
        /// refreshed here.
        /// </summary>
        internal void FOR_TEST_ONLY_SetDesignerSettings(DesignerSettings designerSettings)
        {
            _designerSettings = designerSettings;
        }

        internal void UpdateToolbarsForTestsOnly()
        {
            ToolsHandler.UpdateToolBars();
        }

        /// <summary>
        /// Static pass-throughs that let callers in the same assembly read ToolStripHandler items
        /// and the ZoomValues tables.
        /// </summary>
        internal static IEnumerable<ToolStripItem> GetItemsExposed(ToolStrip strip)
        {
            return ToolStripHandler.GetItems(strip);
        }

        internal static IList<float> ZoomValuesExposed => ZoomValues.Values;

        internal static IList<string> ZoomCaptionsExposed => ZoomValues.ValueStrings;

        /// <summary>
        /// Forces creation of the control's window handle without showing it. DestroyHandleExposed
        /// below releases it again.
        /// </summary>
        internal void CreateHandleExposed()
        {
            this.CreateHandle();
        }

        internal void DestroyHandleExposed()
        {
            this.DestroyHandle();
        }

        internal ToolStripHandler ToolsHandlerExposed => ToolsHandler;

        #region Nested type: ArReportImpl

        private sealed partial class ArReportImpl : IReportDesignerView
        {
            /// <summary>
            /// Back-reference to the owning Designer, which supplies the host, loader, service
            /// container and the visibility flags applied on activation.
            /// </summary>
            private readonly Designer _designer;
            /// <summary>
            /// Holds a closure that removes the tab handler from the exact main control captured in
            /// AttachHost, so DetachHost unsubscribes from the right instance even if the view has
            /// changed.
            /// </summary>
            private Action _unsubscribeSelTab;
            private SectionReport _report;
            private string _reportDisplayName;
            private MenuCommand _menuCmdProperties;
            /// <summary>
            /// A single resolver instance is reused for every ResolveControlsCredentials call on
            /// this view.
            /// </summary>
            private readonly CredentialsResolver _credentialsResolver = new CredentialsResolver();
            #region Report Actions Map

            /// <summary>
            /// Static, so the action-to-command lookup is shared by all instances; QueryActionValue
            /// reads it through GetActionMap. The reverse map pairs each CommandID back to its
            /// DesignerAction.
            /// </summary>
            private static Dictionary<DesignerAction, CommandID> __actionsMap;
            private static Dictionary<CommandID, DesignerAction> __reverseActionsMap;

            #endregion

            /// <summary>
            /// Stores references only. The report and designer stay null until AttachHost runs,
            /// which is why most members check them for null.
            /// </summary>
            public ArReportImpl(Designer designer, DesignerSettings designerSettings)
            {
                _designer = designer;
                _designerSettings = designerSettings;
            }

            public object Report => _report;

            /// <summary>
            /// When no report is attached the getter returns null and the setter silently does
            /// nothing; FontResolver below behaves the same way.
            /// </summary>
            public ResourceLocator ResourceLocator
            {
                get { return _report?.ResourceLocator; }
                set
                {
                    if (_report != null)
                        _report.ResourceLocator = value;
                }
            }

            public IFontResolver FontResolver
            {
                get { return _report?.FontResolver; }
                set
                {
                    if (_report != null)
                        _report.FontResolver = value;
                }
            }

            /// <summary>
            /// Null before AttachHost and after DetachHost.
            /// </summary>
            public UndoManager UndoManager => _reportDesigner?.UndoManager;

            public void UpdateToolbox()
            {
                ReportDesignerMain.UpdateToolbox();
            }

            private IServiceContainer HostingServiceContainer => _designer._hostingServiceContainer;

            private ReportDesigner _reportDesigner;
            private readonly DesignerSettings _designerSettings;
            private bool _enableChartWizard;

            public ReportDesigner ReportDesigner => _reportDesigner;

            /// <summary>
            /// Null when no designer is attached or its default view is not a
            /// ReportDesignerMainControl.
            /// </summary>
            public ReportDesignerMainControl ReportDesignerMain => _reportDesigner?
                .GetView(ViewTechnology.Default) as ReportDesignerMainControl;

            /// <summary>
            /// A null loader falls back to a default EndUserDesignerLoader. After the host and
            /// toolbox are created, the Designer's current tab, preview and scripting flags are
            /// reapplied, so the new main control reflects them.
            /// </summary>
            private void Activate(DesignerLoader loader)
            {
                _designer.CreateDesignerHost(loader ?? new EndUserDesignerLoader());
                _designer.InitToolbox();
                SetReportTabsVisible(_designer.ReportTabsVisible);
                SetReportTabsPanelVisible(_designer.ReportTabsPanelVisible);
                SetEnablePreview(_designer.EnablePreview);
                SetEnableScripting(_designer.EnableScripting);
            }

            /// <summary>
            /// Like the three setters below, this is a no-op without a main control. PerformLayout
            /// re-lays out the control at once, so the tab strip change shows without waiting for
            /// another layout pass.
            /// </summary>
            public void SetEnablePreview(bool value)
            {
                if (ReportDesignerMain != null)
                {
                    ReportDesignerMain.PreviewTabVisible = value;
                    ReportDesignerMain.PerformLayout();
                }
            }

            public void SetEnableScripting(bool value)
            {
                if (ReportDesignerMain != null)
                {
                    ReportDesignerMain.ScriptTabVisible = value;
                    ReportDesignerMain.PerformLayout();
                }
            }

            public void SetReportTabsVisible(bool value)
            {
                if (ReportDesignerMain != null)
                {
                    ReportDesignerMain.ReportTabsVisible = value;
                    ReportDesignerMain.PerformLayout();
                }
            }

            public void SetReportTabsPanelVisible(bool value)
            {
                if (ReportDesignerMain != null)
                {
                    ReportDesignerMain.ReportTabsPanelVisible = value;
                    ReportDesignerMain.PerformLayout();
                }
            }

            /// <summary>
            /// Looks up the SchemaManager and the DI container's ICredentialResolver in the host's
            /// service container. It then wraps the root SectionReport in a CredentialsHolder for
            /// the resolver to process.
            /// </summary>
            public void ResolveControlsCredentials()
            {
                var container = _designer.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
                var schemaManager = container.GetService(typeof(SchemaManager)) as SchemaManager;
                var credentialResolver = (container.GetService(typeof(Tools.IDIContainer)) as DIContainer).GetRequiredService<ICredentialResolver>();
                _credentialsResolver.ResolveCredentials(CredentialsHolder.CreateInstance((SectionReport)_designer._host.RootComponent, _designer, credentialResolver, schemaManager));
            }

            /// <summary>
            /// Order matters: the designer and main control are taken from the host first. The tab
            /// handler and its undo closure are wired next. The SectionReport and the serialization
            /// service are registered after that, and only then are commands, change events and
            /// undo hooks attached.
            /// </summary>
            public void AttachHost(IDesignerHost host)
            {
                _reportDesigner = (ReportDesigner)host.GetDesigner(host.RootComponent);
                var reportDesignerMain = (ReportDesignerMainControl)_reportDesigner.GetView(ViewTechnology.Default);
                reportDesignerMain.SelectedTabChanged += TabControl_SelectedTabChanged;
                _unsubscribeSelTab = () => reportDesignerMain.SelectedTabChanged -= TabControl_SelectedTabChanged;
                _report = (SectionReport)_designer._host.RootComponent;
                HostingServiceContainer.AddService(typeof(IDesignerSerializationService),

                    new DesignerSerializationService(_designer._host));

                // Credential lookups raised by the main control go to the Designer's handler.
                reportDesignerMain.LocateCredentials += _designer.OnLocateCredentialsSection;
                var mcs = (IMenuCommandService)_report.Site.GetService(typeof(IMenuCommandService));
                // The Properties command is created once per instance and added only when its
                // CommandID is not already registered, so attaching again does not register it
                // twice.
                if (_menuCmdProperties == null)
                {
                    _menuCmdProperties = new MenuCommand(_designer.OnProperties, StandardCommands.Properties);
                }
                if (mcs.FindCommand(_menuCmdProperties.CommandID) == null)
                    mcs.AddCommand(_menuCmdProperties);

                _report.Changed += OnReportChanged;
                // Clearing the undo history at this point means the load itself cannot be undone.
                ReportDesigner.UndoManager.Clear();
                if (UndoManager != null)
                {
                    UndoManager.Changed += _designer.OnReportChanged;
                }

                ((IARDesignerService)_designer).UpdateEUDToolBars();
            }

            /// <summary>
            /// Returns early when never attached. Otherwise it unwires the undo, tab, change and
            /// credential handlers, removes the serialization service, and nulls the cached report
            /// and designer.
            /// </summary>
            public void DetachHost()
            {
                if (_reportDesigner == null)
                    return;

                if (UndoManager != null)
                {
                    UndoManager.Changed -= _designer.OnReportChanged;
                }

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
            /// Only Rpx is accepted. A template with CrossPlatform compatibility, one named Detail
            /// section and a page header and footer pair is serialized to XML in memory and loaded
            /// into the designer's report inside a host transaction. Undo is cleared and IsDirty
            /// reset afterwards, so a fresh report starts clean.
            /// </summary>
            public void NewReport(DesignerReportType reportType)
            {
                if (reportType != DesignerReportType.Rpx)
                {
                    throw new ArgumentException("Specified report type not supported");
                }

                Activate(null);
                using (var trans = _designer._host.CreateTransaction("New report"))
                {
                    ReportDesigner.ClearReport();
                    var template = new SectionReport
                    {
                        CompatibilityMode =
                        GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform,
                        Sections =
                        {
                            new Detail
                            {
                                Name = CommonResources.DefaultSectionReportDetailName
                            }
                        }
                    };

                    template.Sections.InsertPageHF();

                    var stream = new MemoryStream();
                    using (var writer = XmlWriter.Create(stream))
                    {
                        template.SaveLayout(writer);
                        writer.Flush();
                        // The stream is rewound after the flush so the reader starts at the
                        // beginning of the XML that was just written.
                        stream.Position = 0;

                        using (var reader = XmlReader.Create(stream))
                        {
                            _designer.ARReport.LoadLayout(reader);
                        }
                    }

                    trans.Commit();
                }

                ReportDesigner.UndoManager.Clear();
                _report.IsDirty = false;
            }

            /// <summary>
            /// The file is read by the loader passed to Activate. Undo and the dirty flag are reset
            /// so the opened report starts unmodified.
            /// </summary>
            public void Load(string fileName)
            {
                Activate(new EndUserDesignerLoader(fileName));
                ReportDesigner.UndoManager.Clear();
                _report.IsDirty = false;
            }

            /// <summary>
            /// Activates with the default loader and then loads the layout into the attached
            /// report. Unlike the file overload, it does not clear undo or IsDirty here.
            /// </summary>
            public void Load(Stream stream)
            {
                Activate(null);
                _report.LoadLayout(stream);
            }

            public void Load(XmlReader reader, string docPath)
            {
                Load(reader, docPath, null);
            }

            /// <summary>
            /// reportName is kept as the display name. docPath, when it is not empty, becomes the
            /// base for resolving relative resources.
            /// </summary>
            public void Load(XmlReader reader, string docPath, string reportName)
            {
                _reportDisplayName = reportName;
                Activate(null);
                _report.LoadLayout(reader);
                UpdateResourceLocatorBaseUri(docPath);
            }

            /// <summary>
            /// IsDirty is read before writing, and the viewer is invalidated only if it was set, so
            /// the preview renders the changed layout again. Output is indented UTF-8 XML.
            /// </summary>
            public void SaveReport(string fileName)
            {
                var isDirty = _report.IsDirty;

                using (var writer = XmlWriter.Create(fileName, new System.Xml.XmlWriterSettings
                {
                    Indent = true,
                    Encoding = Encoding.UTF8,
                }))

                {
                    _report.SaveLayout(writer);
                }

                // The resource base is moved to the saved file's folder, so relative resource
                // paths resolve against it.
                UpdateResourceLocatorBaseUri(fileName);

                if (isDirty)
                {
                    ReportDesignerMain.InvalidateViewer();
                }
            }

            /// <summary>
            /// Same as the file overload, but the resource base URI is left unchanged because a
            /// stream has no path.
            /// </summary>
            public void SaveReport(Stream stream)
            {
                var isDirty = _report.IsDirty;

                using (var writer = XmlWriter.Create(stream, new System.Xml.XmlWriterSettings
                {
                    Indent = true,
                    Encoding = Encoding.UTF8,
                }))
                {
                    _report.SaveLayout(writer);
                }

                if (isDirty)
                {
                    ReportDesignerMain.InvalidateViewer();
                }
            }

            /// <summary>
            /// The caller's writer is used as given and is not disposed here.
            /// </summary>
            public void SaveReport(XmlWriter writer)
            {
                var isDirty = _report.IsDirty;
                _report.SaveLayout(writer);
                if (isDirty)
                {
                    ReportDesignerMain.InvalidateViewer();
                }
            }

            /// <summary>
            /// Does nothing for a null or empty path or when the report has no ResourceLocator. For
            /// example, C:\r\a.rpx gives "C:\r" plus the separator, "C:\r\", and that URI becomes
            /// BaseUri only if Uri.TryCreate accepts it.
            /// </summary>
            private void UpdateResourceLocatorBaseUri(string fileName)
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                if (_report.ResourceLocator != null)
                {
                    string fileUrl
                        = $@"{Path.GetDirectoryName(fileName)}{Path.DirectorySeparatorChar}";
                    if (Uri.TryCreate(fileUrl, UriKind.RelativeOrAbsolute, out var uri))
                    {
                        _report.ResourceLocator.BaseUri = uri;
                    }
                }
            }

            public void ExitEditModeImmediately()
            {
            }

            public void ReloadCurrentReport()
            {
            }

            /// <summary>
            /// Returns silently when not attached. The tab actions respect EnableScripting and
            /// EnablePreview, and EditDesigner and EditPreview switch only when the tab is not
            /// already active. EnableChartWizard flips a local flag, and every other action goes to
            /// the ReportDesigner.
            /// </summary>
            public void ExecuteAction(DesignerAction action, object parameter)
            {
                ReportDesigner reportDesigner = this.ReportDesigner;
                var reportDesignerMainControl = this.ReportDesignerMain;
                if (reportDesigner == null || reportDesignerMainControl == null)
                    return;
                switch (action)
                {
                    case DesignerAction.EditScript:
                        if (_designer.EnableScripting)
                        {
                            reportDesignerMainControl.SelectedDesignerTab =
                                DesignerTab.Script;
                            ((Control)reportDesignerMainControl.ScriptEditor).Focus();
                            break;
                        }
                        break;
                    case DesignerAction.EditDesigner:
                        if (!reportDesigner.DesignerTabActive)
                        {
                            reportDesignerMainControl.SelectedDesignerTab = DesignerTab.Designer;
                            break;
                        }
                        break;
                    case DesignerAction.EditPreview:
                        if (!reportDesigner.PreviewTabActive && _designer.EnablePreview)
                        {
                            reportDesignerMainControl.SelectedDesignerTab =
                                DesignerTab.Preview;
                            break;
                        }
                        break;
                    case DesignerAction.EnableChartWizard:
                        EnableChartWizard = !EnableChartWizard;
                        break;
                    default:
                        reportDesigner.ExecuteAction(action, parameter);
                        break;
                }
            }

            /// <summary>
            /// False when not attached. The chart wizard state comes from the local flag rather
            /// than the ReportDesigner.
            /// </summary>
            public bool QueryActionChecked(DesignerAction action)
            {
                return ReportDesigner != null &&
                                                  (action == DesignerAction.EnableChartWizard ?

                                                      EnableChartWizard : ReportDesigner.QueryActionChecked(action));
            }

            /// <summary>
            /// Once attached, EnableChartWizard is always enabled; other actions defer to the
            /// ReportDesigner.
            /// </summary>
            public bool QueryActionEnabled(DesignerAction action)
            {
                return ReportDesigner != null &&
                                                  (action == DesignerAction.EnableChartWizard ?

                                                      true : ReportDesigner.QueryActionEnabled(action));
            }

            /// <summary>
            /// These page-report features are hidden for section reports whether or not a designer
            /// is attached.
            /// </summary>
            public bool QueryActionVisible(DesignerAction action)
            {
                switch (action)
                {
                    case DesignerAction.ReportSlicers:
                    case DesignerAction.ReportParts:
                    case DesignerAction.ConvertToMaster:
                    case DesignerAction.OpenTableWizard:
                    case DesignerAction.OpenTablixWizard:
                    case DesignerAction.OpenDataRegionWizard:
                        return false;
                    default:
                        return true;
                }
            }

            /// <summary>
            /// Returns null when not attached, when the action has no mapped CommandID, or when the
            /// command processor has no state for it.
            /// </summary>
            public object QueryActionValue(DesignerAction action)
            {
                if (ReportDesigner == null)
                {
                    return null;
                }

                if (GetActionMap().TryGetValue(action, out var cid))
                {
                    var cmd = ReportDesigner.CommandProcessor.GetCommandState(cid);
                    if (cmd != null)
                    {
                        return cmd.Value;
                    }
                }
                return null;
            }

            /// <summary>
            /// Reports Designer when there is no main control, and the setter is then ignored.
            /// </summary>
            public DesignerTab ActiveTab
            {
                get
                {
                    return ReportDesignerMain == null
                        ? DesignerTab.Designer
                        : ReportDesignerMain.SelectedDesignerTab;
                }
                set
                {
                    if (ReportDesignerMain != null)
                        ReportDesignerMain.SelectedDesignerTab = value;
                }
            }

            /// <summary>
            /// Handlers are forwarded to the tab controller. Any add or remove made while no main
            /// control exists is dropped and not kept for later.
            /// </summary>
            public event EventHandler ActiveTabChanged
            {
                add
                {
                    if (ReportDesignerMain != null)
                    {
                        ReportDesignerMain.DesignerTabController.SelectionChanged += value;
                    }
                }
                remove
                {
                    if (ReportDesignerMain != null)
                    {
                        ReportDesignerMain.DesignerTabController.SelectionChanged -= value;
                    }
                }
            }

            /// <summary>
            /// Reads and writes the attached report directly, so a report must be attached.
            /// </summary>
            public bool IsDirty
            {
                get { return _report.IsDirty; }
                set { _report.IsDirty = value; }
            }

            /// <summary>
            /// The loader is flushed before listeners are told the new ActiveTab, so pending
            /// designer state goes through the loader first.
            /// </summary>
            private void TabControl_SelectedTabChanged(object sender, DesignerTabEventArgs e)
            {
                _designer._loader.Flush();
                DesignerTabChangedEventArgs args = new DesignerTabChangedEventArgs(ActiveTab);
                ((IARDesignerService)_designer).OnDesignerTabChanged(args);
            }

            /// <summary>
            /// Passing true invalidates child controls as well, so the whole designer repaints
            /// after a report change.
            /// </summary>
            private void OnReportChanged(object sender, EventArgs e)
            {
                _designer.Invalidate(true);
            }
        }

        #endregion
    }
}
