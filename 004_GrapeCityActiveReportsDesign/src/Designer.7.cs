/*
 * Maps screen points to report sections and section bounds, and gives tests access to toolbars,
 * zoom tables, window handles and settings. Section reports are hit-tested against the surface
 * items of the report designer view. Page reports go through the root ReportDefinitionDesigner,
 * and FPL page reports always yield null or Point.Empty. The nested ArReportImpl adapts the
 * section report designer to DdrReportBase: Activate creates the designer host, AttachHost
 * subscribes to the report, undo manager, tab control and menu service, and DetachHost removes
 * those subscriptions. Loading, creating and saving all pass through the report's XML layout,
 * while action queries either answer locally or forward to the ReportDesigner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DesignerHost;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Represents the main component of the designer.
    /// </summary>
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
        #region Exposed For Test

        /// <summary>
        /// Converts a point into coordinates relative to the given section through the root
        /// ReportDefinitionDesigner. It returns Point.Empty when the root designer is not a
        /// ReportDefinitionDesigner or the page report is FPL, so callers get the same result as a
        /// real point at the origin.
        /// </summary>
        private Point GetPointForPageReport(object section, Point point)
        {
            var host = _host.GetDesigner(_host.RootComponent) as ReportDefinitionDesigner;
            if (host == null) return Point.Empty;
            if (DesignerUtilities.IsFplReport(host.PageReport))
                return Point.Empty;
            return host.PointToSection(point, section);
        }

        /// <summary>
        /// Returns section by a specific point location
        /// </summary>
        /// <param name="point"><see cref="Point"/> representing the current selection</param>
        /// <returns>Section current at the selected point location</returns>
        public object? SectionAt(Point point)
        {
            // Section reports are hit-tested on the design surface; every other report type goes
            // to page report hit-testing.
            if (ReportType == DesignerReportType.Section)
            {
                return SectionByPoint(point);
            }
            else
            {
                return PageSectionAt(point);
            }
        }

        /// <summary>
        /// Returns the Section object corresponding to the specified location info
        /// </summary>
        /// <param name="point">The working area area info</param>
        /// <returns>The corresponding Section</returns>
        private Section? SectionByPoint(Point point)
        {
            // The view is null when the root designer is not a ReportDesigner or its default view
            // is not a ReportDesignerMainControl, and then no section is found.
            var view = GetReportDesignerView();
            if (view == null)
                return null;

            var activeView = view.DesignSurfaceView;
            // The incoming point is in screen coordinates: PointToClient makes it relative to the
            // surface control, and ScreenToDesigner maps it into the coordinate space used by the
            // surface item Bounds.
            var viewPoint = activeView.ScreenToDesigner(activeView.PointToClient(point));

            // The first surface item in Items order whose bounds contain the point decides the
            // section, so where items overlap the earlier one wins; null when no item contains it.
            return activeView.Items
                .OfType<SurfaceItemBase>()
                .Where(surfaceItem => surfaceItem.Bounds.Contains(viewPoint))
                .Select(surfaceItem => surfaceItem.Section)
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns the rectangle representing the specified section
        /// </summary>
        /// <param name="section">The specified section</param>
        /// <returns>The bounds of the specified section</returns>
        internal Rectangle GetSectionBounds(Section section)
        {
            // Precondition: a section report view must be loaded, because GetReportDesignerView
            // returns null otherwise and dereferencing it throws.
            var activeView = GetReportDesignerView()!.DesignSurfaceView;

            // Only the first SectionSurface showing the section matters, since the loop body
            // returns on its first pass.
            foreach (var sectionSurface in activeView.Items.OfType<SectionSurface>().Where(s => s.Section == section))
            {
                var pt = sectionSurface.Bounds.Location;
                // The location is converted from the surface control's client space to screen
                // space and then into this Designer's client space; the size is copied unchanged.
                pt = PointToClient(activeView.PointToScreen(pt));
                var result = new Rectangle(pt, sectionSurface.Bounds.Size);
                return result;
            }

            // Returned when no surface item displays the section.
            return Rectangle.Empty;
        }
        #endregion
        #region Internal

        /// <summary>
        /// Identifies the report designer view associated with the current report
        /// </summary>
        /// <returns>The report designer view</returns>
        internal ReportDesignerViewControl? GetReportDesignerView()
        {
            // Both the designer type and the view type must match; a page report root or any other
            // view yields null.
            if (_host.GetDesigner(_host.RootComponent) is not ReportDesigner designer)
                return null;

            if (designer.GetView(ViewTechnology.Default) is not ReportDesignerMainControl reportDesignerMain)
                return null;

            return reportDesignerMain.DesignerPage.ReportDesignerView;
        }
        /// <summary>
        /// Uses the same guards as GetPointForPageReport: null when the root designer is not a
        /// ReportDefinitionDesigner or the report is FPL, otherwise the designer's own hit-test
        /// decides.
        /// </summary>
        private object? PageSectionAt(Point p)
        {
            var designer = _host.GetDesigner(_host.RootComponent) as ReportDefinitionDesigner;
            if (designer == null) return null;
            if (DesignerUtilities.IsFplReport(designer.PageReport))
                return null;
            return designer.SectionAt(p);
        }
        #endregion

        /// <summary>
        /// Occurs when the DesignerHost is unloaded (on dispose included)
        /// </summary>
        private void OnDesignerHostUnload()
        {
            // Invokes the eku handler, if one is attached, with this designer as sender and empty
            // event data.
            eku?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Hidden from property browsers so the internal implementation never appears in a property
        /// grid.
        /// </summary>
        [Browsable(false)]
        internal DdrReportBase FOR_TEST_ONLY_ReportDesignerImpl => _impl;

        internal void FOR_TEST_ONLY_SetActiveTab(DesignerTab tab)
        {
            _impl.ActiveTab = tab;
        }

        internal void FOR_TEST_ONLY_SetDesignerSettings(DesignerSettings designerSettings)
        {
            _designerSettings = designerSettings;
        }

#pragma warning disable CA1822

        /// <summary>
        /// CA1822 (mark members as static) is suppressed so this stays an instance member.
        /// </summary>
        internal void UpdateToolbarsForTestsOnly()
        {
            ToolsHandler.UpdateToolBars();
        }
#pragma warning restore CA1822

        internal static IEnumerable<ToolStripItem> GetItemsExposed(ToolStrip strip)
        {
#pragma warning disable CA1416
            // CA1416, the platform compatibility analyzer warning, is suppressed only around this
            // call.
            return ToolStripHandler.GetItems(strip);
#pragma warning restore CA1416
        }

        internal static IList<float> ZoomValuesExposed => ZoomConverter.Values;
        internal static IList<string> ZoomCaptionsExposed => ZoomConverter.ValueStrings;
        /// <summary>
        /// Forward to the protected Control.CreateHandle and DestroyHandle so tests can create or
        /// destroy the window handle directly.
        /// </summary>
        internal void CreateHandleExposed() => CreateHandle();
        internal void DestroyHandleExposed() => DestroyHandle();
        internal ToolStripHandler ToolsHandlerExposed => ToolsHandler;

        private sealed partial class ArReportImpl : DdrReportBase
        {
            private readonly Designer _designer;
            private Action? _unsubscribeSelTab;
            private SectionReport? _report;
            private string? _reportDisplayName;
            private MenuCommand? _menuCmdProperties;
            /// <summary>
            /// Static, so every ArReportImpl instance shares one action-to-command table;
            /// __reverseActionsMap holds the same pairing keyed by CommandID.
            /// </summary>
            private static Dictionary<DesignerAction, CommandID>? __actionsMap;
            private static Dictionary<CommandID, DesignerAction>? __reverseActionsMap;
            private GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner? _reportDesigner;
            private readonly DesignerSettings _designerSettings;
            /// <summary>
            /// Toggled by ExecuteAction and reported by QueryActionChecked through the
            /// EnableChartWizard property.
            /// </summary>
            private bool _enableChartWizard = false;

            public ArReportImpl(Designer designer, DesignerSettings designerSettings)
            {
                _designer = designer;
                _designerSettings = designerSettings;
            }

            public object? Report => _report;

            /// <summary>
            /// When no report is loaded the getter returns null and the setter drops the value, so
            /// it is not kept for a report loaded later.
            /// </summary>
            public ResourceLocator? ResourceLocator
            {
                get => _report?.ResourceLocator;
                set
                {
                    if (_report == null) return;
                    _report.ResourceLocator = value;
                }
            }

            public IFontResolver? FontResolver
            {
                get => _report?.FontResolver;
                set
                {
                    if (_report == null) return;
                    _report.FontResolver = value;
                }
            }

            /// <summary>
            /// Null until AttachHost sets _reportDesigner, and null again after DetachHost.
            /// </summary>
            public UndoManager? UndoManager => _reportDesigner?.UndoManager;

            public void UpdateToolbox()
            {
                ReportDesignerMain.UpdateToolbox();
            }

            private IServiceContainer? HostingServiceContainer => _designer._hostingServiceContainer;

            public ReportDesigner? ReportDesigner => _reportDesigner;

            /// <summary>
            /// Recomputed on every access from the designer's default view; null when no designer
            /// is attached or the view is not a ReportDesignerMainControl.
            /// </summary>
            public ReportDesignerMainControl? ReportDesignerMain => _reportDesigner?.GetView(ViewTechnology.Default) as ReportDesignerMainControl;

            private readonly BackgroundCredentialResolver _credentialsResolver = new BackgroundCredentialResolver();

            /// <summary>
            /// The host is created first with the given loader, or with a file-less
            /// EndUserDesignerLoader when none is passed. The following Set* calls each do nothing
            /// while ReportDesignerMain is null, so they take effect only if a report designer is
            /// attached by the time they run.
            /// </summary>
            private void Activate(DesignerLoader? loader)
            {
                _designer.CreateDesignerHost(loader ?? new EndUserDesignerLoader());
                _designer.InitToolbox();
                SetReportTabsVisible(_designer.ReportTabsVisible);
                SetReportTabsPanelVisible(_designer.ReportTabsPanelVisible);
                SetEnablePreview(_designer.EnablePreview);
                SetEnableScripting(_designer.EnableScripting);
            }

            /// <summary>
            /// Like the three setters below, this applies the flag to the main control and calls
            /// PerformLayout so the tab layout reflects it. The value is not stored here; Activate
            /// reapplies it from the Designer's own properties.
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
            /// Collects the schema provider and credentials service from the host's service
            /// container and passes a chart credentials binder to the background resolver. Requires
            /// the root component to be a SectionReport, since the cast throws otherwise.
            /// </summary>
            public void ResolveControlsCredentials()
            {
                var serviceContainer = _designer.DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
                var schemaProvider = serviceContainer.GetService(typeof(SchemaProvider)) as SchemaProvider;
                var credentialsService = (serviceContainer.GetService(typeof(IDIContainer)) as DIContainer).GetRequiredService<CredentialsService>();
                _credentialsResolver.ResolveCredentials(ChartCredentialsBinder.CreateInstance((SectionReport)_designer._host.RootComponent, _designer, credentialsService, schemaProvider));
            }

            /// <summary>
            /// Both casts require a section report host: the root designer must be a ReportDesigner
            /// and its default view a ReportDesignerMainControl, or an InvalidCastException is
            /// thrown.
            /// </summary>
            public void AttachHost(IDesignerHost host)
            {
                _reportDesigner = (ReportDesigner)host.GetDesigner(host.RootComponent);
                var reportDesignerMain = (ReportDesignerMainControl)_reportDesigner.GetView(ViewTechnology.Default);

                reportDesignerMain.SelectedTabChanged += TabControl_SelectedTabChanged;

                // The closure keeps this exact view instance so DetachHost can unsubscribe from it
                // even if the designer's view changes later.
                _unsubscribeSelTab = new Action(() =>
                {
                    reportDesignerMain.SelectedTabChanged -= TabControl_SelectedTabChanged;
                });

                _report = (SectionReport)_designer._host.RootComponent;
                // Registered on each attach and removed in DetachHost.
                HostingServiceContainer!.AddService(typeof(IDesignerSerializationService), new DesignerSerializationService(_designer._host));
                reportDesignerMain.LocateCredentials += _designer.OnLocateCredentialsSection;

                var menuService = ((IComponent)_report).Site.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
                // The MenuCommand is created once and reused across attaches; FindCommand keeps
                // the Properties command from being added twice to the same menu service.
                if (_menuCmdProperties == null)
                {
                    _menuCmdProperties = new MenuCommand(_designer.OnProperties, StandardCommands.Properties);
                }
                if (menuService!.FindCommand(_menuCmdProperties.CommandID) == null)
                {
                    menuService.AddCommand(_menuCmdProperties);
                }

                _report.Changed += OnReportChanged;

                // The undo history is cleared before the Changed subscription, so loading the
                // report leaves nothing to undo.
                ReportDesigner.UndoManager.Clear();
                if (UndoManager != null) UndoManager.Changed += _designer.OnReportChanged;

                ((IARDesignerService)_designer).UpdateEUDToolBars();
            }

            /// <summary>
            /// Does nothing when no designer is attached, so a second call is harmless; otherwise
            /// it reverses the subscriptions made on attach and clears the report and designer
            /// references.
            /// </summary>
            public void DetachHost()
            {
                if (_reportDesigner == null) return;
                if (UndoManager != null) UndoManager.Changed -= _designer.OnReportChanged;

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
                HostingServiceContainer!.RemoveService(typeof(IDesignerSerializationService));
                _reportDesigner = null;
            }

            /// <summary>
            /// Only section reports are supported. A fresh cross-platform SectionReport with a
            /// named detail section, plus the sections InsertPageHF adds, is written to XML and
            /// loaded into the hosted report inside one designer transaction.
            /// </summary>
            public void NewReport(DesignerReportType reportType)
            {
                if (reportType != DesignerReportType.Section) throw new ArgumentException("Specified report type not supported");
                Activate(null);

                using (var transaction = _designer._host.CreateTransaction("New report"))
                {
                    // clear the existing report section design elements
                    ReportDesigner.ClearReport();
                    var newReport = new SectionReport { CompatibilityMode = CompatibilityModes.CrossPlatform };
                    newReport.Sections.Add(new Detail() { Name = CommonResources.DefaultSectionReportDetailName });
                    newReport.Sections.InsertPageHF();

                    // Flush pushes the buffered XML into the stream, and resetting Position to 0
                    // lets the reader start at the beginning of the layout; without either step
                    // the reader would see an incomplete or empty document.
                    var ms = new MemoryStream();
                    using (var writer = XmlWriter.Create(ms))
                    {
                        newReport.SaveLayout(writer);
                        writer.Flush();
                        ms.Position = 0;
                        using (var reader = XmlReader.Create(ms))
                            _designer.ARReport.LoadLayout(reader);
                    }
                    transaction.Commit();
                }

                // fix for #84382: after new report the undo is enabled as if there were an action on a report's initial load
                ReportDesigner.UndoManager.Clear();
                // fix #101896: after new report a legacy file type, to prevent an empty file save when a VS Close event is triggered w/o saving
                _report.IsDirty = false;
            }

            /// <summary>
            /// The file is read by the loader while the host is created; undo history and the dirty
            /// flag are reset only afterwards, so that load counts as neither an edit nor an
            /// undoable action.
            /// </summary>
            public void Load(string fileName)
            {
                Activate(new EndUserDesignerLoader(fileName));
                ReportDesigner.UndoManager.Clear();
                // fix #101896 a newly opened file to reset comparison with saved on close
                _report.IsDirty = false;
            }

            /// <summary>
            /// The layout is loaded after activation; this overload does not clear undo history,
            /// reset IsDirty or update the resource base URI.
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
            /// The display name is stored before activation, and docPath moves the resource base
            /// URI to the document's folder once the layout is loaded.
            /// </summary>
            public void Load(XmlReader reader, string docPath, string reportName)
            {
                _reportDisplayName = reportName;
                Activate(null);
                _report.LoadLayout(reader);
                UpdateResourceLocatorBaseUri(docPath);
            }

            /// <summary>
            /// The dirty flag is read before saving, and the viewer is invalidated only when there
            /// were unsaved changes. Output is indented UTF-8 XML.
            /// </summary>
            public void SaveReport(string fileName)
            {
                var isDirty = _report.IsDirty;
                using (var writer = XmlWriter.Create(fileName, new() { Indent = true, Encoding = System.Text.Encoding.UTF8 }))
                {
                    _report.SaveLayout(writer);
                }

                // After saving, relative resources resolve from the folder of the new file.
                UpdateResourceLocatorBaseUri(fileName);

                if (isDirty)
                    ReportDesignerMain.InvalidateViewer();
            }

            /// <summary>
            /// Same as the file overload but leaves the resource base URI unchanged.
            /// </summary>
            public void SaveReport(Stream stream)
            {
                var isDirty = _report.IsDirty;
                using (var writer = XmlWriter.Create(stream, new() { Indent = true, Encoding = System.Text.Encoding.UTF8 }))
                {
                    _report.SaveLayout(writer);
                }

                if (isDirty)
                    ReportDesignerMain.InvalidateViewer();
            }

            public void SaveReport(XmlWriter writer)
            {
                var isDirty = _report.IsDirty;
                _report.SaveLayout(writer);
                if (isDirty)
                    ReportDesignerMain.InvalidateViewer();
            }

            /// <summary>
            /// Skips an empty name or a report without a ResourceLocator. For example,
            /// "C:\Reports\a.rdlx" gives directory "C:\Reports", and with the separator appended
            /// the base becomes "C:\Reports\". The trailing separator makes standard relative URI
            /// resolution look inside that folder rather than replace its last segment.
            /// </summary>
            private void UpdateResourceLocatorBaseUri(string fileName)
            {
                if (string.IsNullOrEmpty(fileName))
                    return;
                if (_report.ResourceLocator != null)
                {
                    var directoryName = Path.GetDirectoryName(fileName);
                    if (Uri.TryCreate(directoryName + Path.DirectorySeparatorChar, UriKind.RelativeOrAbsolute, out var newBaseUri))
                    {
                        _report.ResourceLocator.BaseUri = newBaseUri;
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
            /// Does nothing without both a designer and its main control. Tab actions are handled
            /// here: EditScript only when scripting is enabled, EditDesigner only when the designer
            /// tab is not already active, and EditPreview only when preview is enabled and not
            /// already active. EnableChartWizard flips the local flag, and every other action goes
            /// to the ReportDesigner.
            /// </summary>
            public void ExecuteAction(DesignerAction action, object parameter)
            {
                var designer = ReportDesigner;
                var main = ReportDesignerMain;
                if (designer == null || main == null)
                    return;
                switch (action)
                {
                    case DesignerAction.EditScript:
                        if (_designer.EnableScripting)
                        {
                            main.SelectedDesignerTab = DesignerTab.Script;
                            main.ScriptEditor.Focus();
                            break;
                        }
                        return;
                    case DesignerAction.EditDesigner:
                        if (!designer.DesignerTabActive)
                            main.SelectedDesignerTab = DesignerTab.Designer;
                        return;
                    case DesignerAction.EditPreview:
                        if (!designer.PreviewTabActive)
                        {
                            if (_designer.EnablePreview)
                            {
                                main.SelectedDesignerTab = DesignerTab.Preview;
                                return;
                            }
                        }
                        return;
                    case DesignerAction.EnableChartWizard:
                        EnableChartWizard = !EnableChartWizard;
                        break;
                default:
                        designer.ExecuteAction(action, parameter);
                        break;
                }
            }

            /// <summary>
            /// The chart wizard state comes from the local flag and everything else from the
            /// ReportDesigner; false when no designer is attached.
            /// </summary>
            public bool QueryActionChecked(DesignerAction action)
            {
                if (ReportDesigner == null)
                    return false;

                return action switch
                {
                    DesignerAction.EnableChartWizard => EnableChartWizard,
                    _ => ReportDesigner.QueryActionChecked(action),
                };
            }

            /// <summary>
            /// Returns false when no designer is attached; any other action except the chart wizard
            /// is decided by the ReportDesigner.
            /// </summary>
            public bool QueryActionEnabled(DesignerAction action)
            {
                if (ReportDesigner == null)
                    return false;

                // The chart wizard toggle is always enabled while a host is attached.
                return action switch
                {
                    DesignerAction.EnableChartWizard => true,
                    _ => ReportDesigner.QueryActionEnabled(action),
                };
            }

            /// <summary>
            /// Hides six page-report-only features regardless of whether a designer is attached;
            /// every other action is visible.
            /// </summary>
            public bool QueryActionVisible(DesignerAction action)
            {
                return action switch
                {
                    DesignerAction.ReportSlicers => false,
                    DesignerAction.ReportParts => false,
                    DesignerAction.ConvertToMaster => false,
                    DesignerAction.OpenTableWizard => false,
                    DesignerAction.OpenTablixWizard => false,
                    DesignerAction.OpenDataRegionWizard => false,
                    _ => true,
                };
            }

            /// <summary>
            /// Maps the action to its CommandID and returns that command's current state value. It
            /// returns null when no designer is attached, the action is not in the map, or the
            /// command has no state.
            /// </summary>
            public object? QueryActionValue(DesignerAction action)
            {
                if (ReportDesigner == null)
                    return null;
                if (GetActionMap().TryGetValue(action, out var commandID))
                {
                    var state = ReportDesigner.CommandProcessor.GetCommandState(commandID);
                    if (state != null)
                        return state.Value;
                }
                return null;
            }

            /// <summary>
            /// Reads as the Designer tab while no main control exists, and writes are ignored then.
            /// </summary>
            public DesignerTab ActiveTab
            {
                get
                {
                    if (ReportDesignerMain == null)
                        return DesignerTab.Designer;
                    return ReportDesignerMain.SelectedDesignerTab;
                }
                set
                {
                    if (ReportDesignerMain != null)
                        ReportDesignerMain.SelectedDesignerTab = value;
                }
            }

            /// <summary>
            /// Handlers attach to whichever tab controller exists at add time; handlers added while
            /// no main control exists are dropped, and removal only works against the same
            /// controller.
            /// </summary>
            public event EventHandler? ActiveTabChanged
            {
                add
                {
                    if (ReportDesignerMain != null)
                        ReportDesignerMain.DesignerTabController.SelectionChanged += value;
                }

                remove
                {
                    if (ReportDesignerMain != null)
                        ReportDesignerMain.DesignerTabController.SelectionChanged -= value;
                }
            }

            /// <summary>
            /// Requires a loaded report, since both accessors dereference _report directly.
            /// </summary>
            public bool IsDirty
            {
                get => _report.IsDirty;
                set => _report.IsDirty = value;
            }

            /// <summary>
            /// The loader is flushed first so pending designer changes reach the report before
            /// tab-change listeners react.
            /// </summary>
            private void TabControl_SelectedTabChanged(object? sender, CurrentTabChangedEventArgs e)
            {
                _designer._loader!.Flush();
                var args = new DesignerTabChangedEventArgs(ActiveTab);
                ((IARDesignerService)_designer).OnDesignerTabChanged(args);
            }

            /// <summary>
            /// Invalidate(true) repaints the designer together with its child controls whenever the
            /// report changes.
            /// </summary>
            private void OnReportChanged(object? sender, EventArgs e)
            {
                _designer.Invalidate(true);
            }
        }
    }
}
