/*
 * Registers a Visual Studio async package that supplies report editors, four tool windows and
 * toolbar commands for report designing. InitializeAsync switches to the main thread and fetches
 * shell services. It then configures dependency injection and registers the package service,
 * commands, editor factory and debugger/build event subscriptions, followed by an idle-time poll
 * of the active document. Each poll builds an ActiveDocumentDescription, and when it differs from
 * the stored one the toolbox is rebuilt and every tool window is refreshed from it. Toolbar
 * commands go through ExecuteAction and the QueryAction methods, which prefer the document's
 * designer service and otherwise fall back to a wrapped command processor. The class also serves
 * designers directly: it tracks hosts, adds project references, builds projects, reads connection
 * strings and scans assemblies for the data binding wizard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Linq;
using EnvDTE;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;
using Microsoft.VisualStudio.Utilities;
using Microsoft.Win32;
using Task = System.Threading.Tasks.Task;

// ReSharper disable InconsistentNaming
#pragma warning disable RECS0034 // System.Drawing.Point can be simplified
#pragma warning disable SA1600

namespace GrapeCity.ActiveReports.VisualStudio
{
    /// <summary>This is the class that implements the package exposed by this assembly.</summary>
    /// <remarks>
    /// <para>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell. This
    /// package uses the helper classes defined inside the Managed Package Framework (MPF) to do it.
    /// It derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell. These attributes tell the pkgdef creation
    /// utility what data to put into .pkgdef file.
    /// </para>
    /// <para>
    /// To get loaded into VS, the package must be referred by &lt;Asset Type="Microsoft.VisualStudio.VsPackage" ...&gt; in .vsixmanifest file.
    /// </para>
    /// </remarks>
    [SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable", Justification = nameof(Dispose))]
    [SuppressMessage("Usage", "VSTHRD010:Invoke single-threaded types on Main thread", Justification = "The type is internal, it's up to the using code to ensure main thread usage.")]
    [ProvideService(typeof(GrapeCity.ActiveReports.VisualStudio.Converter.SReportConverterService), IsAsyncQueryable = true)]
    [ProvideService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.SRegisterDataProviderService), IsAsyncQueryable = true)]
    [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
    [ProvideAutoLoad("{10534154-102D-46E2-ABA8-A6BFA25BA0BE}", PackageAutoLoadFlags.BackgroundLoad)]
    [DefaultRegistryRoot(@"Software\Microsoft\VisualStudio\15.0")]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideToolWindow(typeof(ReportExplorerWindowPane))]
    [ProvideToolWindow(typeof(LayerListWindowPane))]
    [ProvideToolWindow(typeof(GroupEditorWindowPane))]
    [ProvideToolWindow(typeof(ReportsLibraryWindowPane))]
    [ProvideEditorLogicalView(typeof(Editor.EditorFactory), VSConstants.LOGVIEWID.Code_string)]
    [ProvideEditorLogicalView(typeof(Editor.EditorFactory), VSConstants.LOGVIEWID.Designer_string)]
    [ProvideEditorFactory(typeof(Editor.EditorFactory), 108, TrustLevel = __VSEDITORTRUSTLEVEL.ETL_AlwaysTrusted)]
    [ProvideEditorExtension(typeof(Editor.EditorFactory), ".rpx", EditorPriority)]
    [ProvideEditorExtension(typeof(Editor.EditorFactory), ".rdlx", EditorPriority)]
    [ProvideEditorExtension(typeof(Editor.EditorFactory), ".rdlx-master", EditorPriority)]
    [InstalledProductRegistration(true, "ActiveReports", "", "18.3.0.0", IconResourceID = 400)] // info for Help|About
    [Guid("DC692A1A-4B21-40BB-AFF2-1131730F0555")]
#pragma warning disable 618
    public partial class ArVsPackage18
        : AsyncPackage,
#pragma warning restore 618
            IVsInstalledProduct,
            IVsDebuggerEvents,
            IVsUpdateSolutionEvents,
            GrapeCity.ActiveReports.Design.ArDesigner.IPackageService,
            GrapeCity.ActiveReports.Design.ArDesigner.ICodeDomPackageService
    {
        // Runs once, before the first use of the package type. It injects embedded resources into
        // Resources, installs an assembly resolve hook and registers the shared tool strip with
        // the theme manager, so all of this is in place before InitializeAsync runs.
        static ArVsPackage18()
        {
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(Resources));
            // Returns this package's own assembly for any requested name that begins with the
            // given prefix, and null for every other name, so other resolve handlers still get
            // their chance. The handler stays attached to the app domain.
            AppDomain.CurrentDomain.AssemblyResolve += (o, args) => args.Name is string name && name.StartsWith("SOLDENIX.ActiveReports.VisualStudio")
                ? typeof(ArVsPackage18).Assembly
                : null;

            // The matching RemoveControl call is in Dispose and is skipped when initialization
            // found no DTE.
            Theming.ThemeManager.Instance.AddControl(Viewer.Win.Theming.ColorableToolStrip.Instance);
        }

        // Shared by the three ProvideEditorExtension registrations for .rpx, .rdlx and
        // .rdlx-master, so changing it changes their priority all together.
        internal const int EditorPriority = 0x11a; // <= XmlEditor from XmlEditor.pkgdef, 0x10e (LOGVIEWID_Designer registered in DesigFrameworkPackage.pkgdef)
        // Set only when InitializeAsync finds no DTE and stops early. Dispose then skips all
        // cleanup, because no windows, factory or event subscriptions were created.
        private bool _nothingToDispose;
        // The four panes are created lazily by the Update methods through CreateToolWindow, and
        // are set back to null in Dispose. Each can stay null while the shell has no dialog owner
        // window yet; the next update then tries again.
        private ReportExplorerWindowPane _reportExplorerWindowPane;
        private LayerListWindowPane _layerListWindowPane;
        private GroupEditorWindowPane _groupEditorWindowPane;
        private ReportsLibraryWindowPane _reportsLibraryWindowPane;
        private Editor.EditorFactory _editorFactory;

        // The last description seen by the idle poll. It starts as Empty and is only ever replaced
        // by non-null descriptions, so ExecuteAction and the command handlers read its members
        // without null checks.
        private ActiveDocumentDescription _activeDocumentDesc = ActiveDocumentDescription.Empty;
        // Used as a set: keys are designer hosts added through AddHost, and values are always
        // null. Debugger mode changes and solution build starts are forwarded to every host held
        // here.
        private readonly Hashtable _designerHosts = new Hashtable();
        // False until the first debugger mode notification, and true only in Design mode. The
        // Update methods copy it to each pane's Enabled, so panes created later get the current
        // debug state. If there is no debugger service it stays false.
        private bool _toolWindowEnableDefault;
        private EnvDTE._DTE _dte;
        private OleMenuCommandService _mcs;
        private IVsDebugger _debugger;
        private IVsSolutionBuildManager _solutionBuildManager;
        private IVsUIShell _vsUiShell;
        private IUIService _uiService;
        private IComponentModel _componentModel;
        // Set by ReloadActiveDocument. The next idle poll that can reach a DTE2 activates Solution
        // Explorer and clears it.
        private bool _reopenLastDocument;
        // Each of these four holds the last value written to or read from its combo. An incoming
        // value that equals the stored one is not executed again.
        private string _selectedFontName;
        private string _selectedStyle;
        private string _selectedFontSize;
        private string _selectedZoomLevel;
        // Replaced every time the active document changes. It wraps the component designer's
        // "CommandProcessor" property and is the fallback target for actions when the document has
        // no designer service.
        private CommandProcessorWrapper _commandProcessor = null;

        // by sequence of adding
        internal static readonly string[] ToolboxCategories = new[]
        {
            String.Format(Resources.ActiveReportsTabName, AssemblyInfo.MajorVersion),
            String.Format(Resources.CalroRenamicsReportsTabName, AssemblyInfo.MajorVersion),
            String.Format(Resources.RdlReportsTabName, AssemblyInfo.MajorVersion),
            String.Format(Resources.RdlMultiSectionReportsTabName, AssemblyInfo.MajorVersion),
            String.Format(Resources.RdlDashboardReportsTabName, AssemblyInfo.MajorVersion)
        };

        #region IVsUpdateSolutionEvents Members

        // This and the other empty IVsUpdateSolutionEvents callbacks only report S_OK, so the
        // shell carries on with its normal handling.
        int IVsUpdateSolutionEvents.OnActiveProjectCfgChange(IVsHierarchy activeHierarchy)
        {
            return VSConstants.S_OK;
        }

        // Tells each tracked host's integration service that a solution build is starting. Hosts
        // without that service are skipped. pfCancelUpdate is left untouched, so the build is
        // never cancelled from here.
        int IVsUpdateSolutionEvents.UpdateSolution_Begin(ref int pfCancelUpdate)
        {
            foreach (IDesignerHost host in _designerHosts.Keys)
            {
                GrapeCity.ActiveReports.Design.IVsPackageIntegration packageIntegration = host.GetService(typeof(GrapeCity.ActiveReports.Design.IVsPackageIntegration)) as GrapeCity.ActiveReports.Design.IVsPackageIntegration;
                packageIntegration?.OnSolutionBuilding();
            }

            return VSConstants.S_OK;
        }

        int IVsUpdateSolutionEvents.UpdateSolution_Cancel()
        {
            return VSConstants.S_OK;
        }

        int IVsUpdateSolutionEvents.UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand)
        {
            return VSConstants.S_OK;
        }

        int IVsUpdateSolutionEvents.UpdateSolution_StartUpdate(ref int pfCancelUpdate)
        {
            return VSConstants.S_OK;
        }

        // Cookies returned by the Advise calls in SubscribeToVisualStudioEvents.
        // UnsubscribeFromVisualStudioEvents needs them to unadvise, and they stay zero if the
        // matching service was missing.
        private uint _debuggerEventsCookie;
        private uint _solutionEventsCookie;
        #endregion

        #region IVsDebuggerEvents Members
        // Maps the shell mode to the designer's DebugMode; any mode not listed here keeps the
        // Design default. It forwards the mode to every tracked host, stores whether tool windows
        // should be enabled, and applies that to each pane already created. For example,
        // DBGMODE_Run disables all existing panes, and panes created later start disabled too.
        int IVsDebuggerEvents.OnModeChange(DBGMODE dbgmodeNew)
        {
            GrapeCity.ActiveReports.Design.DebugMode debugMode = GrapeCity.ActiveReports.Design.DebugMode.Design;
            switch (dbgmodeNew)
            {
                case DBGMODE.DBGMODE_Design:
                    debugMode = GrapeCity.ActiveReports.Design.DebugMode.Design;
                    break;
                case DBGMODE.DBGMODE_Run:
                    debugMode = GrapeCity.ActiveReports.Design.DebugMode.Run;
                    break;
                case DBGMODE.DBGMODE_Break:
                    debugMode = GrapeCity.ActiveReports.Design.DebugMode.Break;
                    break;
            }

            foreach (IDesignerHost host in _designerHosts.Keys)
            {
                GrapeCity.ActiveReports.Design.IVsPackageIntegration packageIntegration = host.GetService(typeof(GrapeCity.ActiveReports.Design.IVsPackageIntegration)) as GrapeCity.ActiveReports.Design.IVsPackageIntegration;
                packageIntegration?.OnDebugModeChanged(debugMode);
            }

            // Stored so that panes created after this call, in the Update methods, pick up the
            // same enabled state.
            _toolWindowEnableDefault = debugMode == GrapeCity.ActiveReports.Design.DebugMode.Design;

            if (_reportExplorerWindowPane != null)
            {
                _reportExplorerWindowPane.Enabled = debugMode == GrapeCity.ActiveReports.Design.DebugMode.Design;
            }

            if (_layerListWindowPane != null)
            {
                _layerListWindowPane.Enabled = debugMode == GrapeCity.ActiveReports.Design.DebugMode.Design;
            }

            if (_groupEditorWindowPane != null)
            {
                _groupEditorWindowPane.Enabled = debugMode == GrapeCity.ActiveReports.Design.DebugMode.Design;
            }

            if (_reportsLibraryWindowPane != null)
            {
                _reportsLibraryWindowPane.Enabled = debugMode == GrapeCity.ActiveReports.Design.DebugMode.Design;
            }
            return VSConstants.S_OK;
        }
        #endregion

        #region IVsInstalledProduct Members

        // Together with the methods below, supplies the Help/About data. Each method fills its out
        // value and returns S_OK.
        public int IdBmpSplash(out uint pIdBmp)
        {
            pIdBmp = 402;
            return VSConstants.S_OK;
        }

        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = Resources.ProductDetails;
            return VSConstants.S_OK;
        }

        // The same resource id as IconResourceID in the InstalledProductRegistration attribute.
        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 400;
            return VSConstants.S_OK;
        }

        public int ProductID(out string pbstrPID)
        {
            pbstrPID = "18.3.0.0";
            return VSConstants.S_OK;
        }

        public int OfficialName(out string pbstrName)
        {
            // The official name is a resource format string filled with the assembly's major
            // version.
            pbstrName = string.Format(Resources.OfficialName, AssemblyInfo.MajorVersion);
            return VSConstants.S_OK;
        }

        #endregion

        #region Package Members

        // Awaits the main thread first, because the shell services fetched here and the COM
        // objects used in the steps that follow are bound to the UI thread. The order matters:
        // dependency injection is configured from the component model before the remaining
        // initialization runs, and the async services are proffered last.
        protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
        {
            await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);

            _dte = (await GetServiceAsync(typeof(EnvDTE._DTE))) as EnvDTE._DTE;
            if (_dte == null)
            {
                // Some hosts expose only the DTE service type, so the lookup retries with it
                // before giving up.
                _dte = (await GetServiceAsync(typeof(EnvDTE.DTE))) as EnvDTE._DTE;
            }

            if (_dte == null)
            {
                // With no DTE the package stays inert: no commands, windows, services or
                // subscriptions, and Dispose skips its cleanup.
                _nothingToDispose = true;
                return; // nothing to dispose
            }

            _mcs = (await GetServiceAsync(typeof(IMenuCommandService))) as OleMenuCommandService;
            _debugger = (await GetServiceAsync(typeof(IVsDebugger))) as IVsDebugger;
            _solutionBuildManager = (await GetServiceAsync(typeof(IVsSolutionBuildManager))) as IVsSolutionBuildManager;
            _vsUiShell = (await GetServiceAsync(typeof(SVsUIShell))) as IVsUIShell;
            _uiService = (await GetServiceAsync(typeof(IUIService))) as IUIService;
            _componentModel = (await GetServiceAsync(typeof(SComponentModel))) as IComponentModel;

            DI.DIContainer.ConfigureServices(_componentModel, null);

            // Runs synchronously on the main thread that was switched to above, because
            // InitializeAsyncImpl calls straight into BackgroundThreadInitialization.
            await InitializeAsyncImpl(this);

            // Add our services
            AddService(typeof(GrapeCity.ActiveReports.VisualStudio.Converter.SReportConverterService), CreateReportConverterServiceAsync, true);
            // The factories run only when a caller first queries the service. The third argument
            // promotes each service globally, which is how RegisterDataProvider can later find it
            // with Package.GetGlobalService.
            AddService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.SRegisterDataProviderService), CreateRegisterDataProviderServiceAsync, true);
            AddService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.SNugetInstallerService), CreateNugetInstallerServiceAsync, true);
        }

        private static async Task InitializeAsyncImpl(ArVsPackage18 package)
        {
            package.BackgroundThreadInitialization();
        }

        // Runs on the main thread as part of InitializeAsync. It registers the package as
        // IPackageService, adds menu commands, registers the editor factory and subscribes to
        // debugger and build events. Idle polling of the active document is started last, so the
        // first poll already sees the subscribed debugger state.
        private void BackgroundThreadInitialization()
        {
            // Without a menu command service none of the steps below happen. Dispose still runs
            // its cleanup, and its null checks cover the fields that stay unset.
            if (_mcs == null)
                return; // nothing to dispose
            ((IServiceContainer)this).AddService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.IPackageService), this, true);

            AddCommands(_mcs);

            // Kept in a field so that Dispose can dispose it.
            _editorFactory = new Editor.EditorFactory(this);
            RegisterEditorFactory(_editorFactory);

            // Subscribe IVsDebuggerEvents and IVsUpdateSolutionEvents.
            SubscribeToVisualStudioEvents();

            StartMonitoringActiveDocumentChange();
        }

        // Uses the component model captured in InitializeAsync, so it relies on initialization
        // having run first. The service is returned only after its own async initialization has
        // finished.
        public async Task<object> CreateReportConverterServiceAsync(IAsyncServiceContainer container, CancellationToken cancellationToken, Type serviceType)
        {
            //// BEWARE: Do NOT switch to the main thread in this callback (JoinableTaskFactory.SwitchToMainThreadAsync).
            //// The project load reliability will suffer tremendously (a bunch of Watson exceptions coming from Microsoft.CodeAnalysis.Workspaces.Package.dll).
            ReportConverterService service = new ReportConverterService(_componentModel, this);
            await service.InitializeAsync(cancellationToken);
            return service;
        }

        // Same pattern as the converter factory: build the service around this package, await its
        // initialization, then return it.
        public async Task<object> CreateRegisterDataProviderServiceAsync(IAsyncServiceContainer container, CancellationToken cancellationToken, Type serviceType)
        {
            RegisterDataProviderService service = new RegisterDataProviderService(this);
            await service.InitializeAsync(cancellationToken);
            return service;
        }

        public async Task<object> CreateNugetInstallerServiceAsync(IAsyncServiceContainer container, CancellationToken cancellationToken, Type serviceType)
        {
            NugetInstallerService service = new NugetInstallerService(this);
            await service.InitializeAsync(cancellationToken);
            return service;
        }

        /// <summary>
        /// Need for effective update state of Report Designer's child windows.
        /// </summary>
        private void StartMonitoringActiveDocumentChange()
        {
            // Fires on every WinForms idle event. Every exception from the poll is caught and
            // dropped, so a failing poll only skips that one refresh, and the next idle event
            // tries again.
            System.Windows.Forms.Application.Idle += (EventHandler)((by, cb) =>
            {
                try
                {
                    this.UpdateActiveDocumentDescription(this._dte);
                }
                catch (Exception ex)
                {
                }
            });
        }

        // The central refresh step. It handles a pending reopen request, reads the active document
        // and builds a description. If nothing changed by value it returns. Otherwise it stores
        // the new description, rewraps the command processor, rebuilds the toolbox for documents
        // with a designer service, and pushes the description to all four panes.
        private void UpdateActiveDocumentDescription(EnvDTE._DTE dte)
        {
            if (dte == null)
                return;

            // ensure SolutionExplorer window is visible after creation/reload report;
            if (_reopenLastDocument)
            {
                // Only DTE2 exposes ToolWindows. If the DTE is not a DTE2, the flag stays set and
                // is checked again on every poll.
                if (dte is EnvDTE80.DTE2 dte2)
                {
                    dte2.ToolWindows?.SolutionExplorer?.DoDefaultAction();
                    _reopenLastDocument = false;
                }
            }

            EnvDTE.Document newDocument;
            try
            {
                // Reading ActiveDocument can throw ArgumentException. It is treated as having no
                // active document, which gives a NotOurs description.
                newDocument = dte.ActiveDocument;
            }
            catch (ArgumentException)
            {
                newDocument = null;
            }

            var newDocDesc = new ActiveDocumentDescription(this, newDocument);
            // Equals accepts either the same instance or equal fields, so a fresh description of
            // an unchanged document compares equal, and the rebuild below is skipped.
            if (_activeDocumentDesc.Equals(newDocDesc))
            {
                // no active document changed event raised in two cases:
                // 1. Moving focus between Report Designer tabs (Design, XML).
                // 2. Moving focus between a Report Designer's tab (Design or XML) and other child tool window (Properties, Form Layout).
                return;
            }

            _activeDocumentDesc = newDocDesc;
            // When the document has no component designer, the wrapper is built around null.
            // QueryActionEnabled then yields false and ExecuteAction does nothing for such
            // documents, unless a designer service is present.
            _commandProcessor = new CommandProcessorWrapper(_activeDocumentDesc?.ComponentDesigner?.GetProperty("CommandProcessor"));
            // The toolbox is rebuilt only when the document has a designer service and its toolbox
            // service is ToolBoxServiceVS. Every tab in ToolboxCategories is removed before
            // InitToolbox runs, so the designer starts from none of these tabs.
            if (_activeDocumentDesc.ARDesignerService != null)
            {
                if (_activeDocumentDesc.GetService<IToolboxService>() is Editor.ToolBoxServiceVS toolboxService)
                {
                    foreach (string tab in ToolboxCategories)
                    {
                        toolboxService.RemoveCategory(tab);
                    }

                    _activeDocumentDesc.ARDesignerService.InitToolbox();
                }
            }

            // Every pane is updated even for NotOurs documents, so each one drops its reference to
            // the previous report's designer.
            UpdateReportExplorer(_activeDocumentDesc);
            UpdateLayerList(_activeDocumentDesc);
            UpdateGroupEditor(_activeDocumentDesc);
            UpdateReportsLibrary(_activeDocumentDesc);
        }

        // Creates the pane on first use, and returns quietly if the shell cannot create it yet.
        // The stored debug-mode default is applied to Enabled on every call, before the pane gets
        // the description.
        private void UpdateReportExplorer(ActiveDocumentDescription activeDocumentDescription)
        {
            if (_reportExplorerWindowPane == null)
                _reportExplorerWindowPane = CreateToolWindow<ReportExplorerWindowPane>();
            if (_reportExplorerWindowPane == null)
                return;
            _reportExplorerWindowPane.Enabled = _toolWindowEnableDefault;
            if (activeDocumentDescription == null)
                return;

            _reportExplorerWindowPane.Update(activeDocumentDescription);
        }

        // Same lazy create, enable, then update sequence as UpdateReportExplorer, for the layer
        // list pane.
        private void UpdateLayerList(ActiveDocumentDescription activeDocumentDescription)
        {
            if (_layerListWindowPane == null)
                _layerListWindowPane = CreateToolWindow<LayerListWindowPane>();
            if (_layerListWindowPane == null)
                return;
            _layerListWindowPane.Enabled = _toolWindowEnableDefault;
            if (activeDocumentDescription == null)
                return;

            _layerListWindowPane.Update(activeDocumentDescription);
        }

        // Same lazy create, enable, then update sequence as UpdateReportExplorer, for the group
        // editor pane.
        private void UpdateGroupEditor(ActiveDocumentDescription activeDocumentDescription)
        {
            if (_groupEditorWindowPane == null)
                _groupEditorWindowPane = CreateToolWindow<GroupEditorWindowPane>();
            if (_groupEditorWindowPane == null)
                return;
            _groupEditorWindowPane.Enabled = _toolWindowEnableDefault;
            if (activeDocumentDescription == null)
                return;

            _groupEditorWindowPane.Update(activeDocumentDescription);
        }

        // Like the other Update methods, but a visible pane is also flagged to load reports.
        // ReportsLibraryWindowPane.Update then loads them once for a report document, whether the
        // pane is currently shown or hidden.
        private void UpdateReportsLibrary(ActiveDocumentDescription activeDocumentDescription)
        {
            if (_reportsLibraryWindowPane == null)
                _reportsLibraryWindowPane = CreateToolWindow<ReportsLibraryWindowPane>();
            if (_reportsLibraryWindowPane == null)
                return;

            _reportsLibraryWindowPane.Enabled = _toolWindowEnableDefault;
            if (activeDocumentDescription == null)
                return;

            if (_reportsLibraryWindowPane.IsVisible)
            {
                _reportsLibraryWindowPane.NeedReportsLoad = true;
            }

            _reportsLibraryWindowPane.Update(activeDocumentDescription);
        }

        // Subscribes to debugger events and immediately feeds the current mode through
        // OnModeChange, so the hosts, panes and _toolWindowEnableDefault reflect the present state
        // without waiting for a change. Build events are subscribed separately; either
        // subscription is skipped when its service is missing.
        private void SubscribeToVisualStudioEvents()
        {
            if (_debugger != null)
            {
                _debugger.AdviseDebuggerEvents(this, out _debuggerEventsCookie);
                DBGMODE[] mode = new DBGMODE[1];
                try
                {
                    // A failure from GetMode is swallowed. In that case mode[0] keeps the array's
                    // default value, and that value is what gets passed on to OnModeChange.
                    ErrorHandler.ThrowOnFailure(_debugger.GetMode(mode));
                }
                catch (Exception)
                {
                }

                ((IVsDebuggerEvents)this).OnModeChange(mode[0]);
            }

            if (_solutionBuildManager != null)
            {
                _solutionBuildManager.AdviseUpdateSolutionEvents(this, out _solutionEventsCookie);
            }
        }

        // Called only from Dispose. It relies on the cookies stored during subscription and checks
        // the same service fields used there.
        private void UnsubscribeFromVisualStudioEvents()
        {
            if (_debugger != null)
            {
                _debugger.UnadviseDebuggerEvents(_debuggerEventsCookie);
            }

            if (_solutionBuildManager != null)
            {
                _solutionBuildManager.UnadviseUpdateSolutionEvents(_solutionEventsCookie);
            }
        }

        // All cleanup is skipped when initialization stopped without a DTE. Otherwise the theme
        // registration is removed, each pane and the editor factory are disposed and nulled, and
        // the events are unadvised. The description is then reset to Empty, and base.Dispose runs
        // last in every case.
        protected override void Dispose(bool disposing)
        {
            if (disposing && !_nothingToDispose)
            {
                Theming.ThemeManager.Instance?.RemoveControl(Viewer.Win.Theming.ColorableToolStrip.Instance);

                if (_reportExplorerWindowPane != null)
                {
                    _reportExplorerWindowPane.Dispose();
                    _reportExplorerWindowPane = null;
                }

                if (_layerListWindowPane != null)
                {
                    _layerListWindowPane.Dispose();
                    _layerListWindowPane = null;
                }

                if (_groupEditorWindowPane != null)
                {
                    _groupEditorWindowPane.Dispose();
                    _groupEditorWindowPane = null;
                }

                if (_reportsLibraryWindowPane != null)
                {
                    _reportsLibraryWindowPane.Dispose();
                    _reportsLibraryWindowPane = null;
                }

                if (_editorFactory != null)
                {
                    _editorFactory.Dispose();
                    _editorFactory = null;
                }

                UnsubscribeFromVisualStudioEvents();
                _activeDocumentDesc = ActiveDocumentDescription.Empty;
            }

            base.Dispose(disposing);
        }

        // Classifies the active document. NotOurs covers anything else; the Xml kinds mean the
        // package's own editor pane showing a page or section report; SectionCode means a code
        // editor whose root component derives, by type name, from SectionReport.
        internal enum ActiveDocumentKind
        {
            NotOurs,
            SectionXml,
            SectionCode,
            PageXml,
        }

        // An immutable snapshot of the active document and the designer objects reachable from it.
        // All fields are readonly and set once in the constructor. Instances are compared by value
        // in UpdateActiveDocumentDescription to detect a change of document.
        private sealed class ActiveDocumentDescription
        {
            public readonly EnvDTE.Document Document;
            public readonly IComponent Component;
            public readonly object PackageIntegrationService;
            public readonly GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService ARDesignerService;
            public readonly IDesignerHost DesignerHost;
            public readonly IDesigner ComponentDesigner;
            public readonly ActiveDocumentKind Kind;
            public readonly GrapeCity.ActiveReports.Design.Designer XmlBasedReportDesigner;
            /// <summary>
            /// Built with a null document, so Kind is NotOurs and every other field, including
            /// _package, is null.
            /// </summary>
            public static readonly ActiveDocumentDescription Empty = new ActiveDocumentDescription(null, null);
            private readonly ArVsPackage18 _package;

            /// <summary>
            /// A null document returns right away, with no need for a package. Otherwise a package
            /// is required, because GetDesignerDocumentView uses it as the service provider. The
            /// constructor resolves the view, host, root component and kind, and looks up designer
            /// services only for recognised kinds.
            /// </summary>
            public ActiveDocumentDescription(ArVsPackage18 package, EnvDTE.Document document)
            {
                Kind = ActiveDocumentKind.NotOurs;

                this.Document = document;
                if (document == null)
                    return;

                _package = package ?? throw new ArgumentException("package can't be null");

                var docView = GetDesignerDocumentView(document);

                // Null unless the document view itself is a Designer. The panes use it as the
                // report designer for the Xml kinds.
                XmlBasedReportDesigner = docView as GrapeCity.ActiveReports.Design.Designer;

                DesignerHost = GetReportDesignerHost(docView);
                Component = DesignerHost?.RootComponent;

                // Inside the package's own editor pane, the kind depends only on the root
                // component type. Roots that are neither PageReport nor SectionReport stay
                // NotOurs.
                if (docView is GrapeCity.ActiveReports.VisualStudio.Editor.EditorPane)
                {
                    // XML editor
                    if (Component is PageReport)
                    {
                        Kind = ActiveDocumentKind.PageXml;
                    }
                    else if (Component is SectionReport)
                    {
                        Kind = ActiveDocumentKind.SectionXml;
                    }
                }
                else if (docView is IVsWindowPane && docView is System.IServiceProvider && Component != null)
                {
                    // CodeEditor

                    // Workaround. The editor factory creates a report designer host different from the host we get from
                    // the code editor, so the base type is compared by name.
                    // Luckily, both GrapeCity.ActiveReports.SectionReport classes are non-sealed.

                    if (InheritsFrom(Component.GetType(), nameof(SectionReport)))
                    {
                        // The name-based match means a code-behind class derived from a
                        // SectionReport type loaded through a different host still counts as a
                        // section report.
                        Kind = ActiveDocumentKind.SectionCode;
                    }
                }

                // Services are looked up only for recognised documents, so NotOurs descriptions
                // carry null services, and ExecuteAction falls back to the command processor
                // wrapper.
                if (Component != null && Kind != ActiveDocumentKind.NotOurs)
                {
                    ARDesignerService = GetService<GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService>(DesignerHost);
                    ComponentDesigner = DesignerHost?.GetDesigner(Component);
                    // If the host does not offer the integration service, it is read from the
                    // designer's "IVsPackageIntegration" property instead. Either may be null.
                    PackageIntegrationService = GetService<GrapeCity.ActiveReports.Design.IVsPackageIntegration>(DesignerHost) ?? ComponentDesigner?.GetProperty("IVsPackageIntegration");
                }
            }

            /// <summary>
            /// GetStyleSheets is not a member of GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService,
            /// so it is accessed using reflection.
            /// </summary>
            internal string[] GetStyleSheets()
            {
                // Calls the explicitly implemented interface method by its full name through
                // reflection. The result is null when there is no integration service or when the
                // call does not return a string array.
                var s = PackageIntegrationService?.CallMethod<object>("GrapeCity.ActiveReports.Design.IVsPackageIntegration.GetStyleSheets") as string[];
                return s;
            }

            /// <summary>
            /// Walks from the type itself up the base chain and compares only the simple Name,
            /// ignoring the namespace. Example: for class MyReport : SectionReport, the first step
            /// checks "MyReport" and the second matches "SectionReport", so it returns true. A type
            /// at the top of the chain ends the loop with false.
            /// </summary>
            private static bool InheritsFrom(Type type, string baseType)
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    if (t.Name == baseType) return true;
                }
                return false;
            }

            /// <summary>
            /// Resolves services from this description's designer host, and returns null when the
            /// host is null or the service is not of type T.
            /// </summary>
            public T GetService<T>() where T : class
                => GetService<T>(DesignerHost);

            private static T GetService<T>(IDesignerHost designHost) where T : class
                => designHost?.GetService(typeof(T)) as T;

            /// <summary>
            /// Asks the shell whether the document is open in its Designer logical view and returns
            /// that frame's DocView object. A null document, an empty FullName, an exception or a
            /// missing frame all produce null.
            /// </summary>
            private object GetDesignerDocumentView(EnvDTE.Document document)
            {
                if (document == null || string.IsNullOrEmpty(document.FullName))
                    return null;

                IVsWindowFrame windowFrame;

                try
                {
                    // _package acts as the service provider here. That is why the constructor
                    // rejects a null package once a document is present.
                    Microsoft.VisualStudio.Shell.VsShellUtilities.IsDocumentOpen(_package, document.FullName, VSConstants.LOGVIEWID_Designer, out _, out _, out windowFrame);
                }
                catch
                {
                    windowFrame = null;
                }

                if (windowFrame != null)
                {
                    // The HRESULT is not checked; pvar is returned as it comes, possibly null.
                    windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out object pvar);
                    return pvar;
                }
                return null;
            }

            /// <summary>
            /// A view implementing the designer service supplies its own host. Otherwise a window
            /// pane that is also a service provider is asked for IDesignerHost, and any other view
            /// yields null.
            /// </summary>
            private static IDesignerHost GetReportDesignerHost(object docView)
            {
                if (docView is GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService service)
                {
                    return service.DesignerHost;
                }

                return (docView is IVsWindowPane && docView is System.IServiceProvider provider)
                    ? provider.GetService(typeof(IDesignerHost)) as IDesignerHost
                    : null;
            }

            /// <summary>
            /// This equality checker combines base.Equals and InnerEquals methods.
            /// </summary>
            public override bool Equals(object obj)
            {
                // base.Equals is reference equality. When the instances differ, two descriptions
                // are still equal if every field matches in InnerEquals. A null or foreign
                // argument gives false.
                return base.Equals(obj) || (obj is ActiveDocumentDescription other && InnerEquals(this, other));
            }

            /// <summary>
            /// This equality checker is based on value equality. It is used to detect a change of the active document.
            /// </summary>
            private static bool InnerEquals(ActiveDocumentDescription desc1, ActiveDocumentDescription desc2)
            {
                // Each field is compared with == on its declared reference type, which is
                // reference identity for these fields. A new description of the same open document
                // therefore matches as long as the shell and designer hand back the same objects.
                return desc1.Document == desc2.Document && 
                    desc1.Kind == desc2.Kind &&
                    desc1.ARDesignerService == desc2.ARDesignerService &&
                    desc1.Component == desc2.Component &&
                    desc1.ComponentDesigner == desc2.ComponentDesigner &&
                    desc1.DesignerHost == desc2.DesignerHost &&
                    desc1.PackageIntegrationService == desc2.PackageIntegrationService &&
                    desc1.XmlBasedReportDesigner == desc2.XmlBasedReportDesigner;
            }
        }

        // Returns null without a UI shell. The first attempt runs under a system-aware DPI scope;
        // any exception there leads to one retry without the scope, and if that also fails the
        // result is null. The Update methods treat null as "not yet" and try again on the next
        // refresh.
        private T CreateToolWindow<T>() where T : ToolWindowPane
        {
            if (_vsUiShell == null)
                return null;
            
            try
            {
                return RunInSystemAwareDpiScopeImpl(CreateToolWindowImpl<T>);
            }
            catch (Exception)
            {
                // pack scenario, VS Dispatcher does not exist.
                try
                {
                    return CreateToolWindowImpl<T>();
                }
                catch (Exception)
                {
                    // nothing to log.
                }
            }

            return null;
        }

        // Reuses an existing pane when FindToolWindow finds one without creating it. A new pane is
        // created only once the shell has a dialog owner window, and it gets a ServiceProvider
        // built over the DTE object.
        private T CreateToolWindowImpl<T>() where T : ToolWindowPane
        {
            var pane = (T)FindToolWindow(typeof(T), 0, false);
            if (pane != null)
            {
                return pane;
            }

            _vsUiShell.GetDialogOwnerHwnd(out var hwnd);
            if (hwnd == IntPtr.Zero)
            {
                // AD has not been loaded yet
                return null;
            }

            pane = (T)CreateToolWindow(typeof(T), 0, new ServiceProvider(_dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
            return pane;
        }

        // The returned scope is disposed whether action returns or throws, which restores the
        // previous DPI context. NoInlining keeps this a separate compiled method, so any failure
        // in it surfaces inside the callers' try blocks.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T RunInSystemAwareDpiScopeImpl<T>(Func<T> action)
        {
            using (DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware))
            {
                return action.Invoke();
            }
        }

        // A tool window hosting the report explorer control inside a WindowsFormsHost. Update
        // chooses what the explorer shows for each document kind, and selection changes in the
        // explorer are forwarded to Visual Studio selection tracking so the Properties window
        // follows them.
        [Guid("574F251A-1912-41F1-B96B-EC53D8991F39")]
        private sealed class ReportExplorerWindowPane : ToolWindowPane
        {
            private readonly GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer _reportExplorer;
            private GrapeCity.ActiveReports.Design.ArDesigner.IPackageService _packageService;
            private ITrackSelection _trackSelection;
            private ActiveDocumentDescription _activeDocumentDesc = ActiveDocumentDescription.Empty;

            /// <summary>
            /// Chains to the service-provider constructor with null, so both construction paths
            /// build the same control.
            /// </summary>
            public ReportExplorerWindowPane()
                : this(null)
            {
            }

            public ReportExplorerWindowPane(System.IServiceProvider serviceProvider)
                : base(serviceProvider)
            {
                _reportExplorer = new GrapeCity.ActiveReports.Design.ReportExplorer.ReportExplorer
                {
                    Dock = DockStyle.Fill,
                    Location = new System.Drawing.Point(0, 0),
                    Name = "_reportExplorer",
                    ReportDesigner = null,
                    Size = new System.Drawing.Size(1125, 728),
                    TabIndex = 0
                };

                // Unsubscribed again in OnClose.
                _reportExplorer.SelectionChanged += OnExplorerSelectionChanged;

                // Registered with the theme manager so the control follows the theme; removal
                // happens in Dispose.
                Theming.ThemeManager.Instance.AddControl(_reportExplorer);

                _reportExplorer.Dock = DockStyle.Fill;
                Content = new System.Windows.Forms.Integration.WindowsFormsHost()
                {
                    Child = _reportExplorer
                };
            }

            public override void OnToolWindowCreated()
            {
                base.OnToolWindowCreated();
                // Package is the package that created this pane, and that package implements
                // IPackageService. The cached reference is used to filter page report selections
                // in GetFilteredComponents.
                _packageService = (GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)Package;
                Caption = string.Format(Resources.ReportExplorerCaption, AssemblyInfo.MajorVersion);
            }
            
            protected override void OnClose()
            {
                _reportExplorer.SelectionChanged -= OnExplorerSelectionChanged;
                base.OnClose();
            }
            
            public override IWin32Window Window => _reportExplorer;

            public bool Enabled
            {
                get
                {
                    return _reportExplorer.Enabled;
                }

                set
                {
                    _reportExplorer.Enabled = value;
                }
            }

            /// <summary>
            /// Stores the description first, because OnExplorerSelectionChanged and
            /// GetFilteredComponents read _activeDocumentDesc later. NotOurs clears both the
            /// designer and the report.
            /// </summary>
            public void Update(ActiveDocumentDescription activeDocumentDescription)
            {
                _activeDocumentDesc = activeDocumentDescription;

                switch (activeDocumentDescription.Kind)
                {
                    case ActiveDocumentKind.NotOurs:
                        _reportExplorer.ReportDesigner = null;
                        _reportExplorer.Report = null;
                        break;
                    case ActiveDocumentKind.SectionXml:
                    case ActiveDocumentKind.PageXml:
                        // Xml documents drive the explorer through the designer instance.
                        _reportExplorer.ReportDesigner = activeDocumentDescription.XmlBasedReportDesigner;

                        var filepath = activeDocumentDescription.Document.ProjectItem.get_FileNames(0);
                        if (!string.IsNullOrWhiteSpace(filepath) && string.Equals(filepath, string.Empty, StringComparison.OrdinalIgnoreCase))
                        {
                            activeDocumentDescription.XmlBasedReportDesigner.RunDataWizard();
                        }
                        break;
                    case ActiveDocumentKind.SectionCode:
                        // Code-editor section reports have no designer instance, so the explorer
                        // is given the root component directly.
                        _reportExplorer.Report = activeDocumentDescription.Component;
                        break;
                    default:
                        // A new ActiveDocumentKind member must be handled here, or Update throws
                        // for it.
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Pushes the explorer selection to the Visual Studio selection tracking, so the Properties window follows it.
            /// See also: https://stackoverflow.com/questions/12321169/possible-to-have-two-different-toolwindowpane-tool-windows-in-one-vs-package
            /// </summary>
            private void OnExplorerSelectionChanged()
            {
                // Selectable objects are all components in the host's container, and selected
                // objects are the designer selection; both are filtered the same way. Each step
                // uses null propagation, so a missing host, container or selection service gives
                // null, which GetFilteredComponents turns into an empty array.
                var selectionService = _activeDocumentDesc.GetService<ISelectionService>();
                var selectedComponents = ((ActiveDocumentDescription)_activeDocumentDesc)?.DesignerHost?.Container?.Components?.Cast<IComponent>()?.ToArray();
                var filteredComponents = GetFilteredComponents(selectedComponents);
                var formattedComponents = selectionService?.GetSelectedComponents()?.Cast<IComponent>()?.ToArray();
                var filteredFormattedComponents = GetFilteredComponents(formattedComponents);

                // For an EditorPane this is the pane's own container, so the explorer and editor
                // share it. Otherwise a new empty container is built on every read, so the two
                // assignments below and the notification all use this one local.
                var selectionContainer = SelectionContainer;
                if (selectionContainer != null)
                {
                    selectionContainer.SelectableObjects = filteredComponents;
                    selectionContainer.SelectedObjects = filteredFormattedComponents;
                }

                // The tracking service is looked up once and cached. Without it, the container is
                // still updated but no change is announced.
                if (_trackSelection == null)
                {
                    _trackSelection = GetService(typeof(ITrackSelection)) as ITrackSelection;
                    if (_trackSelection == null)
                    {
                        return;
                    }
                }

                // The notification is posted to the explorer control's thread when called from
                // another thread. In that case it runs later, not before this method returns.
                if (_reportExplorer != null && _reportExplorer.InvokeRequired)
                {
                    _reportExplorer.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
                    {
                        _trackSelection.OnSelectChange(selectionContainer);
                    }));
                    return;
                }

                _trackSelection.OnSelectChange(selectionContainer);
            }
            
            private SelectionContainer SelectionContainer => _activeDocumentDesc.XmlBasedReportDesigner is GrapeCity.ActiveReports.VisualStudio.Editor.EditorPane editorPane ? editorPane.SelectionContainer : new SelectionContainer(false, false);

            /// <summary>
            /// A null input gives an empty array, and NotOurs always does. Section reports pass
            /// every component through. Page reports are filtered by the package service, with the
            /// fixed-page flag deciding which types are removed.
            /// </summary>
            private IComponent[] GetFilteredComponents(IComponent[] originalComponents)
            {
                if (originalComponents == null)
                    return new IComponent[0];
                switch (_activeDocumentDesc.Kind)
                {
                    case ActiveDocumentKind.NotOurs:
                        return new IComponent[0];
                    case ActiveDocumentKind.SectionXml:
                        return originalComponents;
                    case ActiveDocumentKind.SectionCode:
                        return originalComponents;
                    case ActiveDocumentKind.PageXml:
                        // For the PageXml kind the constructor only sets that kind when Component
                        // is a PageReport, so this cast matches what was checked there.
                        var isFplReport = IsFplReport((PageReport)_activeDocumentDesc.Component);
                        var filteredComponents = _packageService.FilterSelectableComponents(originalComponents, isFplReport);
                        return filteredComponents;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// A null page report counts as not fixed-page.
            /// </summary>
            private static bool IsFplReport(PageReport pageReport)
            {
                return pageReport != null && IsFplReport(pageReport.Report);
            }

            private static bool IsFplReport(GrapeCity.ActiveReports.PageReportModel.Report report)
            {
                return GetFixedPageDefinition(report) != null;
            }
            
            /// <summary>
            /// Returns the FixedPage only when the report has exactly one section whose body holds
            /// exactly one item, and that item is a FixedPage. Examples: one section with a body of
            /// [FixedPage] gives it back; one section with [FixedPage, TextBox] gives null; two
            /// sections give null.
            /// </summary>
            private static GrapeCity.ActiveReports.PageReportModel.FixedPage GetFixedPageDefinition(GrapeCity.ActiveReports.PageReportModel.Report report)
            {
                GrapeCity.ActiveReports.PageReportModel.ReportItemCollection bodyItems = null;
                // With a null report, the comparison sees null against 1, which is false, so
                // bodyItems stays null and the result is null.
                if (report?.ReportSections.Count == 1)
                    bodyItems = report?.ReportSections[0].Body?.ReportItems;

                return bodyItems?.Count == 1
                    ? bodyItems[0] as GrapeCity.ActiveReports.PageReportModel.FixedPage
                    : null;
            }

            protected override void Dispose(bool disposing)
            {
                if (!disposing && _reportExplorer != null)
                {
                    Theming.ThemeManager.Instance?.RemoveControl(_reportExplorer);
                }
                base.Dispose(disposing);
            }
        }

        [Guid("F58A2373-2EC2-41EA-9332-367EBB97E830")]
        private sealed partial class LayerListWindowPane : ToolWindowPane
        {
            /// <summary>
            /// A tool window hosting the layer list control. It shows a designer only for page Xml
            /// documents, and follows the same lifecycle as the report explorer pane: events are
            /// added in the constructor and removed in OnClose, and theme registration is tied to
            /// the control.
            /// </summary>
            private readonly GrapeCity.ActiveReports.Design.LayerList _layerList;
            private GrapeCity.ActiveReports.Design.ArDesigner.IPackageService _packageService;
            private SelectionContainer _selectionContainer;
            private ITrackSelection _trackSelection;
            private ActiveDocumentDescription _activeDocumentDesc = ActiveDocumentDescription.Empty;

            public LayerListWindowPane()
                : this(null)
            {
            }

            public LayerListWindowPane(System.IServiceProvider serviceProvider)
                : base(serviceProvider)
            {
                _layerList = new GrapeCity.ActiveReports.Design.LayerList(Theming.ThemeManager.Instance)
                {
                    Name = "_layerList",
                    Size = new System.Drawing.Size(1125, 728),
                    ReportDesigner = null,
                    Dock = DockStyle.Fill,
                    Location = new System.Drawing.Point(0, 0),
                    TabIndex = 0
                };

                _layerList.SelectionChanged += OnLayerListSelectionChanged;
                // Each resize of the control's client area makes it resize its data grid to match.
                _layerList.ClientSizeChanged += OnLayerListClientSizeChanged;

                Theming.ThemeManager.Instance.AddControl(_layerList);

                _layerList.Dock = DockStyle.Fill;
                Content = new System.Windows.Forms.Integration.WindowsFormsHost()
                {
                    Child = _layerList
                };
            }

            private void OnLayerListClientSizeChanged(object sender, EventArgs eventArgs)
            {
                _layerList.UpdateSizeOfDataGrid();
            }

            public override IWin32Window Window => _layerList;

            public override void OnToolWindowCreated()
            {
                base.OnToolWindowCreated();
                _packageService = (GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)Package;

                Caption = string.Format(Resources.LayerListCaption, AssemblyInfo.MajorVersion);
            }

            protected override void OnClose()
            {
                _layerList.SelectionChanged -= OnLayerListSelectionChanged;
                _layerList.ClientSizeChanged -= OnLayerListClientSizeChanged;
                base.OnClose();
            }

            public bool Enabled
            {
                get
                {
                    return _layerList.Enabled;
                }

                set
                {
                    _layerList.Enabled = value;
                }
            }

            /// <summary>
            /// Only page Xml documents get a designer; all other kinds clear it, so the list
            /// empties when the user leaves a page report.
            /// </summary>
            public void Update(ActiveDocumentDescription activeDocumentDescription)
            {
                _activeDocumentDesc = activeDocumentDescription;

                switch (activeDocumentDescription.Kind)
                {
                    case ActiveDocumentKind.NotOurs:
                    case ActiveDocumentKind.SectionXml:
                    case ActiveDocumentKind.SectionCode:
                        _layerList.ReportDesigner = null;
                        break;
                    case ActiveDocumentKind.PageXml:
                        _layerList.ReportDesigner = activeDocumentDescription.XmlBasedReportDesigner;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            private SelectionContainer SelectionContainer => _selectionContainer ?? (_selectionContainer = new SelectionContainer(false, false));

            private IComponent[] GetFilteredComponents(ActiveDocumentDescription description)
            {
                switch (description.Kind)
                {
                    case ActiveDocumentKind.NotOurs:
                    case ActiveDocumentKind.SectionXml:
                    case ActiveDocumentKind.SectionCode:
                        return new IComponent[0];
                    case ActiveDocumentKind.PageXml:
                        return description.ComponentDesigner is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner designer
                            ? designer.Layers.ToArray()
                            : new IComponent[0];
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (!disposing && _layerList != null)
                {
                    Theming.ThemeManager.Instance?.RemoveControl(_layerList);
                }
                base.Dispose(disposing);
            }
        }

        [Guid("86C9461A-A9AB-4E83-A28A-EC1F70C60314")]
        private sealed partial class GroupEditorWindowPane : ToolWindowPane
        {
            /// <summary>
            /// A tool window hosting the group editor. Like the layer list, it receives a designer
            /// only for page Xml documents, and it unsubscribes its selection handler when closed.
            /// </summary>
            private readonly GrapeCity.ActiveReports.Design.GroupEditor.GroupEditor _groupEditor;
            private GrapeCity.ActiveReports.Design.ArDesigner.IPackageService _packageService;
            private SelectionContainer _selectionContainer;
            private ITrackSelection _trackSelection;
            private ActiveDocumentDescription _activeDocumentDesc = ActiveDocumentDescription.Empty;

            public GroupEditorWindowPane()
                : this(null)
            {
            }

            public GroupEditorWindowPane(System.IServiceProvider serviceProvider)
                : base(serviceProvider)
            {
                _groupEditor = new GrapeCity.ActiveReports.Design.GroupEditor.GroupEditor
                {
                    Name = "_groupEditor",
                    Size = new System.Drawing.Size(800, 200),
                    ReportDesigner = null,
                    Dock = DockStyle.Fill,
                    Location = new System.Drawing.Point(0, 0),
                    TabIndex = 0
                };

                _groupEditor.SelectionChanged += OnSelectionChanged;

                Theming.ThemeManager.Instance.AddControl(_groupEditor);

                _groupEditor.Dock = DockStyle.Fill;
                Content = new System.Windows.Forms.Integration.WindowsFormsHost()
                {
                    Child = _groupEditor
                };
            }

            public override IWin32Window Window => _groupEditor;

            public override void OnToolWindowCreated()
            {
                base.OnToolWindowCreated();
                _packageService = (GrapeCity.ActiveReports.Design.ArDesigner.IPackageService)Package;
                Caption = string.Format(Resources.GroupEditorCaption, AssemblyInfo.MajorVersion);
            }
            
            protected override void OnClose()
            {
                _groupEditor.SelectionChanged -= OnSelectionChanged;
                base.OnClose();
            }

            public bool Enabled
            {
                get
                {
                    return _groupEditor.Enabled;
                }

                set
                {
                    _groupEditor.Enabled = value;
                }
            }

            /// <summary>
            /// Section reports and foreign documents clear the designer; only the page Xml kind
            /// connects it.
            /// </summary>
            public void Update(ActiveDocumentDescription activeDocumentDescription)
            {
                _activeDocumentDesc = activeDocumentDescription;

                switch (activeDocumentDescription.Kind)
                {
                    case ActiveDocumentKind.NotOurs:
                    case ActiveDocumentKind.SectionXml:
                    case ActiveDocumentKind.SectionCode:
                        _groupEditor.ReportDesigner = null;
                        break;
                    case ActiveDocumentKind.PageXml:
                        _groupEditor.ReportDesigner = activeDocumentDescription.XmlBasedReportDesigner;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            private SelectionContainer SelectionContainer => _selectionContainer ?? (_selectionContainer = new SelectionContainer(false, false));

            private IComponent[] GetFilteredComponents(ActiveDocumentDescription description)
            {
                switch (description.Kind)
                {
                    case ActiveDocumentKind.NotOurs:
                    case ActiveDocumentKind.SectionXml:
                    case ActiveDocumentKind.SectionCode:
                        return new IComponent[0];
                    case ActiveDocumentKind.PageXml:
                        return _groupEditor?.SelectableComponents ?? new IComponent[0];
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (!disposing && _groupEditor != null)
                {
                    Theming.ThemeManager.Instance?.RemoveControl(_groupEditor);
                }
                base.Dispose(disposing);
            }
        }

        // A tool window listing reusable report parts. It loads them at most once per pane
        // instance, from a folder on a thread-pool thread, and shows its control only for page Xml
        // documents.
        [Guid("F81373F1-DD13-4D43-9B64-7A7C247E1056")]
        private sealed class ReportsLibraryWindowPane : ToolWindowPane
        {
            /// <summary>
            /// Created together with the pane and passed to the control in the constructor. Dispose
            /// sets it to null, and the background load reads the field when it runs, so a load
            /// that starts after disposal does nothing.
            /// </summary>
            private GrapeCity.ActiveReports.Design.ReportsLibrary.IReportsLibraryService _reportsLibraryService = new GrapeCity.ActiveReports.Design.ReportsLibrary.ReportsLibraryService(null);
            private readonly GrapeCity.ActiveReports.Design.ReportsLibrary.ReportsLibrary _reportsLibraryControl;
            /// <summary>
            /// Set when LoadReports queues the load, not when loading finishes. Nothing in this
            /// class resets it, so a pane instance loads reports at most once.
            /// </summary>
            private bool _reportsLoaded;

            public ReportsLibraryWindowPane()
                : this(null)
            {
            }

            public ReportsLibraryWindowPane(System.IServiceProvider serviceProvider)
                : base(serviceProvider)
            {
                _reportsLibraryControl = new GrapeCity.ActiveReports.Design.ReportsLibrary.ReportsLibrary
                {
                    Name = "_reportsLibrary",
                    Size = new System.Drawing.Size(800, 200),
                    Dock = DockStyle.Fill,
                    Location = new System.Drawing.Point(0, 0),
                    TabIndex = 0
                };
                _reportsLibraryControl.ReportDesigner = null;
                _reportsLibraryControl.ReportsLibraryService = _reportsLibraryService;
                Theming.ThemeManager.Instance.AddControl(_reportsLibraryControl);

                _reportsLibraryControl.Dock = DockStyle.Fill;
                Content = new System.Windows.Forms.Integration.WindowsFormsHost()
                {
                    Child = _reportsLibraryControl
                };
            }

            public override IWin32Window Window => _reportsLibraryControl;

            public override void OnToolWindowCreated()
            {
                base.OnToolWindowCreated();

                Caption = String.Format(Resources.ReportsLibraryCaption, AssemblyInfo.MajorVersion);
            }

            /// <summary>
            /// Set by the package when the pane is visible or about to be shown or toggled. It lets
            /// a pane that is not yet visible still load on its next Update, and is cleared after
            /// loading.
            /// </summary>
            internal bool NeedReportsLoad { get; set; }

            public bool Enabled
            {
                get
                {
                    return _reportsLibraryControl.Enabled;
                }

                set
                {
                    _reportsLibraryControl.Enabled = value;
                }
            }

            public void Update(ActiveDocumentDescription activeDocumentDescription)
            {
                // Loads only for recognised documents and only if nothing was loaded yet. A
                // visible pane loads at once; a hidden one loads only when NeedReportsLoad is set.
                // Example: the show command sets the flag, then UpdateReportsLibrary runs while
                // the pane is still hidden, so reports load before the window appears.
                if (IsVisible && !_reportsLoaded && (activeDocumentDescription.Kind != ActiveDocumentKind.NotOurs) ||
                    !IsVisible && !_reportsLoaded && NeedReportsLoad && (activeDocumentDescription.Kind != ActiveDocumentKind.NotOurs))
                {
                    LoadReports();
                    NeedReportsLoad = false;
                }

                // Wraps the current designer host, which is null for NotOurs documents.
                GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceContainer serviceContainer = new GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceContainer(activeDocumentDescription.DesignerHost);

                switch (activeDocumentDescription.Kind)
                {
                    case ActiveDocumentKind.NotOurs:
                        _reportsLibraryControl.ReportDesigner = null;
                        break;
                    // The library control stays hidden for section reports and is made visible
                    // only for page Xml documents. The NotOurs case changes only the designer,
                    // leaving visibility as it was.
                    case ActiveDocumentKind.SectionCode:
                        _reportsLibraryControl.Visible = false;
                        break;
                    case ActiveDocumentKind.SectionXml:
                        _reportsLibraryControl.Visible = false;
                        _reportsLibraryControl.ServiceProvider = serviceContainer;
                        break;
                    case ActiveDocumentKind.PageXml:
                        _reportsLibraryControl.Visible = true;
                        _reportsLibraryControl.ServiceProvider = serviceContainer;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Must be read on the UI thread, and throws otherwise. It is false when the pane has
            /// no window frame yet or the frame reports it is not visible.
            /// </summary>
            internal bool IsVisible
            {
                get
                {
                    ThreadHelper.ThrowIfNotOnUIThread(nameof(IsVisible));
                    return Frame is IVsWindowFrame windowFrame && windowFrame.IsVisible() == VSConstants.S_OK;
                }
            }

            /// <summary>
            /// Uses the library's default folder unless the reporting configuration has a non-empty
            /// ReportPartsDirectory, which then overrides it. The list is cleared on the calling
            /// thread before the folder is read on a thread-pool thread.
            /// </summary>
            private void LoadReports()
            {
                string reportsFolder = GrapeCity.ActiveReports.Design.ReportsLibrary.ReportsLibraryService.DefaultReportsPath;

                GrapeCity.ActiveReports.Configuration.ReportingConfiguration config = new GrapeCity.ActiveReports.Configuration.ReportingConfiguration(new GrapeCity.ActiveReports.Configuration.DefaultConfigurationProvider());
                if (!String.IsNullOrEmpty(config.Settings["ReportPartsDirectory"]))
                {
                    reportsFolder = config.Settings["ReportPartsDirectory"];
                }

                _reportsLibraryService?.Clear();
                // The folder is passed as the work item's state, so the background thread uses the
                // value chosen here.
                System.Threading.ThreadPool.QueueUserWorkItem(
                    (state =>
                    {
                        _reportsLibraryService?.LoadFromFolder((string)state);
                    }), reportsFolder);

                _reportsLoaded = true;
            }

            protected override void Dispose(bool disposing)
            {
                if (!disposing && _reportsLibraryControl != null)
                {
                    Theming.ThemeManager.Instance?.RemoveControl(_reportsLibraryControl);
                }

                // Set to null on both dispose paths; a background load still in progress sees null
                // through its null-conditional call.
                _reportsLibraryService = null;
                base.Dispose(disposing);
            }
        }

        #endregion

        // Registers every command in the package's command set. Show and toggle commands exist for
        // each of the four panes, plus report conversion. Each combo has a pair: the main ID
        // handles get and set and starts disabled until BeforeQueryStatus enables it, and the
        // following ID supplies the drop-down list.
        private void AddCommands(OleMenuCommandService mcs)
        {
            var toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 1335);
            var toolbarCommand = new OleMenuCommand(OnShowReportExplorerToolWindow, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 1336);
            toolbarCommand = new OleMenuCommand(OnShowLayerListToolWindow, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 1337);
            toolbarCommand = new OleMenuCommand(OnShowGroupEditorToolWindow, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 1338);
            toolbarCommand = new OleMenuCommand(OnShowReportsLibraryToolWindow, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 120);
            toolbarCommand = new OleMenuCommand(OnToogleExplorerToolWindow, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 121);
            toolbarCommand = new OleMenuCommand(OnToogleLayerListToolWindow, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 128);
            toolbarCommand = new OleMenuCommand(OnToggleGroupEditorToolWindow, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 129);
            toolbarCommand = new OleMenuCommand(OnToggleReportsLibraryToolWindow, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 2052);
            toolbarCommand = new OleMenuCommand(OnConvertReport, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            // FONT
            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 116);
            // The combo handler both applies a user choice and answers the shell's request for the
            // current value. The next command fills the drop-down list.
            toolbarCommand = new OleMenuCommand(OnFontCombo, toolbarCommandId);
            toolbarCommand.BeforeQueryStatus += OnFontComboQueryStatus;
            toolbarCommand.Enabled = false;
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 117);
            toolbarCommand = new OleMenuCommand(OnFontComboFill, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            // FONT SIZE
            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 118);
            toolbarCommand = new OleMenuCommand(OnSizeCombo, toolbarCommandId);
            toolbarCommand.BeforeQueryStatus += OnSizeComboQueryStatus;
            toolbarCommand.Enabled = false;
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 119);
            toolbarCommand = new OleMenuCommand(OnSizeComboFill, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            // FONT STYLE
            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 114);
            toolbarCommand = new OleMenuCommand(OnStyleCombo, toolbarCommandId);
            toolbarCommand.BeforeQueryStatus += OnStyleComboQueryStatus;
            toolbarCommand.Enabled = false;
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 115);
            toolbarCommand = new OleMenuCommand(OnStyleComboFill, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            // ZOOM
            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 57);
            toolbarCommand = new OleMenuCommand(OnZoomCombo, toolbarCommandId);
            toolbarCommand.BeforeQueryStatus += OnZoomComboBeforeQueryStatus;
            toolbarCommand.Enabled = false;
            mcs.AddCommand(toolbarCommand);

            toolbarCommandId = new CommandID(GuidList.guidARVsPackageCmdSet, 58);
            toolbarCommand = new OleMenuCommand(OnZoomComboFill, toolbarCommandId);
            mcs.AddCommand(toolbarCommand);

            AddSimpleCommands(mcs);
        }

        private void AddSimpleCommands(OleMenuCommandService mcs)
        {
            // Each call ties a command ID to a designer action. The checked-state variants also
            // report toggle state, so buttons such as bold or text alignment show as pressed when
            // the action reports checked.
            AddCommandWithoutCheckedState(mcs, 44, GrapeCity.ActiveReports.Design.DesignerAction.ReorderGroups);
            AddCommandWithoutCheckedState(mcs, 1792, GrapeCity.ActiveReports.Design.DesignerAction.ZoomOut);
            AddCommandWithoutCheckedState(mcs, 1793, GrapeCity.ActiveReports.Design.DesignerAction.ZoomIn);
            AddCommandWithCheckedState(mcs, 52, GrapeCity.ActiveReports.Design.DesignerAction.FormatFontBold);
            AddCommandWithCheckedState(mcs, 25, GrapeCity.ActiveReports.Design.DesignerAction.FormatFontItalic);
            AddCommandWithCheckedState(mcs, 26, GrapeCity.ActiveReports.Design.DesignerAction.FormatFontUnderline);
            AddCommandWithoutCheckedState(mcs, 1809, GrapeCity.ActiveReports.Design.DesignerAction.ForeColorDlg);
            AddCommandWithoutCheckedState(mcs, 1810, GrapeCity.ActiveReports.Design.DesignerAction.BackColorDlg);
            AddCommandWithCheckedState(mcs, 27, GrapeCity.ActiveReports.Design.DesignerAction.FormatTextAlignLeft);
            AddCommandWithCheckedState(mcs, 28, GrapeCity.ActiveReports.Design.DesignerAction.FormatTextAlignCenter);
            AddCommandWithCheckedState(mcs, 29, GrapeCity.ActiveReports.Design.DesignerAction.FormatTextAlignRight);
            AddCommandWithCheckedState(mcs, 30, GrapeCity.ActiveReports.Design.DesignerAction.FormatTextAlignJustify);
            AddCommandWithCheckedState(mcs, 31, GrapeCity.ActiveReports.Design.DesignerAction.FormatRTFBullets);
            AddCommandWithoutCheckedState(mcs, 113, GrapeCity.ActiveReports.Design.DesignerAction.FormatRTFIndent);
            AddCommandWithoutCheckedState(mcs, 32, GrapeCity.ActiveReports.Design.DesignerAction.FormatRTFOutdent);
            AddVsCommand(mcs, 5, GrapeCity.ActiveReports.Design.DesignerAction.FormatAlignToGrid);
            AddVsCommand(mcs, 3, GrapeCity.ActiveReports.Design.DesignerAction.FormatAlignLeft);
            AddVsCommand(mcs, 4, GrapeCity.ActiveReports.Design.DesignerAction.FormatAlignRight);
            AddVsCommand(mcs, 6, GrapeCity.ActiveReports.Design.DesignerAction.FormatAlignTop);
            AddVsCommand(mcs, 2, GrapeCity.ActiveReports.Design.DesignerAction.FormatAlignMiddle);
            AddVsCommand(mcs, 1, GrapeCity.ActiveReports.Design.DesignerAction.FormatAlignBottom);
            AddVsCommand(mcs, 37, GrapeCity.ActiveReports.Design.DesignerAction.FormatSizeSameWidth);
            AddVsCommand(mcs, 36, GrapeCity.ActiveReports.Design.DesignerAction.FormatSizeSameHeight);
            AddVsCommand(mcs, 35, GrapeCity.ActiveReports.Design.DesignerAction.FormatSizeBoth);
            AddVsCommand(mcs, 39, GrapeCity.ActiveReports.Design.DesignerAction.FormatSizeToGrid);
            AddVsCommand(mcs, 24, GrapeCity.ActiveReports.Design.DesignerAction.FormatSpaceEquallyHorizontal);
            AddVsCommand(mcs, 23, GrapeCity.ActiveReports.Design.DesignerAction.FormatSpaceIncreaseHorizontal);
            AddVsCommand(mcs, 22, GrapeCity.ActiveReports.Design.DesignerAction.FormatSpaceDecreaseHorizontal);
            AddVsCommand(mcs, 21, GrapeCity.ActiveReports.Design.DesignerAction.FormatSpaceRemoveHorizontal);
            AddVsCommand(mcs, 49, GrapeCity.ActiveReports.Design.DesignerAction.FormatSpaceEquallyVertical);
            AddVsCommand(mcs, 48, GrapeCity.ActiveReports.Design.DesignerAction.FormatSpaceIncreaseVertical);
            AddVsCommand(mcs, 47, GrapeCity.ActiveReports.Design.DesignerAction.FormatSpaceDecreaseVertical);
            AddVsCommand(mcs, 46, GrapeCity.ActiveReports.Design.DesignerAction.FormatSpaceRemoveVertical);
            AddVsCommand(mcs, 11, GrapeCity.ActiveReports.Design.DesignerAction.FormatBringToFront);
            AddVsCommand(mcs, 33, GrapeCity.ActiveReports.Design.DesignerAction.FormatSendToBack);
        }

        private void AddVsCommand(OleMenuCommandService mcs, uint commandID, GrapeCity.ActiveReports.Design.DesignerAction action)
        {
        }

        // Executing the command passes a null value to the action. Enabled state is recomputed
        // each time the shell queries the status, and any exception disables the command rather
        // than surfacing.
        private void AddCommandWithoutCheckedState(OleMenuCommandService mcs, uint commandID, GrapeCity.ActiveReports.Design.DesignerAction action)
        {
            var commandId = new CommandID(GuidList.guidARVsPackageCmdSet, (int) commandID);
            var command = new OleMenuCommand((sender, e) => ExecuteAction(action, null), commandId);
            command.BeforeQueryStatus += (sender, e) =>
            {
                try
                {
                    ((MenuCommand)sender).Enabled = QueryActionEnabled(action);
                }
                catch (Exception ex)
                {
                    ((MenuCommand)sender).Enabled = false;
                }
            };
            // Starts disabled; the first status query decides the real state.
            command.Enabled = false;
            mcs.AddCommand(command);
        }

        // Like AddCommandWithoutCheckedState, but the status query also sets Checked. When an
        // exception occurs, the command is left both disabled and unchecked.
        private void AddCommandWithCheckedState(OleMenuCommandService mcs, uint commandID, GrapeCity.ActiveReports.Design.DesignerAction action)
        {
            var commandId = new CommandID(GuidList.guidARVsPackageCmdSet, (int)commandID);
            var command = new OleMenuCommand((sender, e) => ExecuteAction(action, null), commandId);
            command.BeforeQueryStatus += (sender, e) =>
            {
                try
                {
                    ((MenuCommand)sender).Enabled = QueryActionEnabled(action);
                    ((MenuCommand)sender).Checked = QueryActionChecked(action);
                }
                catch (Exception ex)
                {
                    ((MenuCommand)sender).Enabled = false;
                    ((MenuCommand)sender).Checked = false;
                }
            };
            command.Enabled = false;
            mcs.AddCommand(command);
        }

        // The pane is updated, and created if needed, before being shown, so it opens already
        // showing the current document. The returned pane replaces the field in case
        // ShowToolWindow had to create it.
        private void OnShowReportExplorerToolWindow(object sender, EventArgs e)
        {
            UpdateReportExplorer(_activeDocumentDesc);
            _reportExplorerWindowPane = ShowToolWindow(_reportExplorerWindowPane);
        }

        private void OnShowLayerListToolWindow(object sender, EventArgs e)
        {
            UpdateLayerList(_activeDocumentDesc);
            _layerListWindowPane = ShowToolWindow(_layerListWindowPane);
        }

        private void OnShowGroupEditorToolWindow(object sender, EventArgs e)
        {
            UpdateGroupEditor(_activeDocumentDesc);
            _groupEditorWindowPane = ShowToolWindow(_groupEditorWindowPane);
        }

        // Flags an existing pane to load reports even while still hidden. A pane created fresh
        // inside UpdateReportsLibrary has no flag set yet at this point, but it still loads on
        // that call when it is already visible.
        private void OnShowReportsLibraryToolWindow(object sender, EventArgs e)
        {
            if (_reportsLibraryWindowPane != null)
            {
                _reportsLibraryWindowPane.NeedReportsLoad = true;
            }

            UpdateReportsLibrary(_activeDocumentDesc);
            _reportsLibraryWindowPane = ShowToolWindow(_reportsLibraryWindowPane);
        }

        private void OnToogleExplorerToolWindow(object sender, EventArgs e)
        {
            UpdateReportExplorer(_activeDocumentDesc);
            _reportExplorerWindowPane = ToggleToolWindow(_reportExplorerWindowPane);
        }

        private void OnToogleLayerListToolWindow(object sender, EventArgs e)
        {
            UpdateLayerList(_activeDocumentDesc);
            _layerListWindowPane = ToggleToolWindow(_layerListWindowPane);
        }

        private void OnToggleGroupEditorToolWindow(object sender, EventArgs e)
        {
            UpdateGroupEditor(_activeDocumentDesc);
            _groupEditorWindowPane = ToggleToolWindow(_groupEditorWindowPane);
        }

        private void OnToggleReportsLibraryToolWindow(object sender, EventArgs e)
        {
            if (_reportsLibraryWindowPane != null)
            {
                _reportsLibraryWindowPane.NeedReportsLoad = true;
            }

            UpdateReportsLibrary(_activeDocumentDesc);
            _reportsLibraryWindowPane = ToggleToolWindow(_reportsLibraryWindowPane);
        }

        // Tries to show the pane under a system-aware DPI scope. On any exception it tries again
        // without the scope, and an exception from that second attempt reaches the command
        // handler.
        private T ShowToolWindow<T>(T toolWindow) where T : ToolWindowPane
        {
            try
            {
                return RunInSystemAwareDpiScopeImpl(() => ShowToolWindowImpl(toolWindow));
            }
            catch (Exception)
            {
            }
            return ShowToolWindowImpl(toolWindow);
        }

        // A null pane is found or created through FindToolWindow with create set to true; failing
        // that, it throws. A failed Show HRESULT also throws.
        private T ShowToolWindowImpl<T>(T toolWindow) where T : ToolWindowPane
        {
            if (toolWindow == null)
            {
                toolWindow = (T)FindToolWindow(typeof(T), 0, true);
                if (toolWindow == null)
                {
                    throw new System.Exception("Failed to create tool window ");
                }
            }

            ErrorHandler.ThrowOnFailure(((IVsWindowFrame)toolWindow.Frame).Show());
            return toolWindow;
        }

        // A visible pane is hidden and returned unchanged. A hidden or missing one goes through
        // ShowToolWindow, which may create it.
        private T ToggleToolWindow<T>(T toolWindow) where T : ToolWindowPane
        {
            if (toolWindow != null && ((IVsWindowFrame)toolWindow.Frame).IsVisible() == VSConstants.S_OK)
            {
                ((IVsWindowFrame)toolWindow.Frame).Hide();
                return toolWindow;
            }

            return ShowToolWindow(toolWindow);
        }

        // Does nothing without a DTE or UI service. JoinableTaskFactory.Run blocks the calling UI
        // thread until the conversion completes, while still letting work queued for the main
        // thread run, which avoids a deadlock.
        private void OnConvertReport(object sender, EventArgs e)
        {
            if (_dte == null || this._uiService == null)
            {
                return;
            }

            ThreadHelper.JoinableTaskFactory.Run(async () =>
            {
                await ConvertReportAsync(this._dte, this._uiService, this).ConfigureAwait(false);
            });
        }

        // The converter is disposed once it has run. The description is then refreshed, so the
        // panes and toolbox reflect the converted document without waiting for the idle poll.
        internal async Task ConvertReportAsync(_DTE dte, IUIService uiService, Microsoft.VisualStudio.Shell.IAsyncServiceProvider asyncServiceProvider)
        {
            using (ARReportConverter converter = new ARReportConverter(dte, uiService, _componentModel, asyncServiceProvider, ProcessingMode.MinAr6Update))
            {
                await converter.InitializeAsync();
                await converter.RunConverterAsync();
            }
            UpdateActiveDocumentDescription(dte);
        }

        #region Font
        // Follows the OLE combo protocol: a non-null InValue carries the user's choice, and a
        // non-zero OutValue asks for the current value. Example: with "Tahoma" stored, picking
        // "Arial" stores and applies it, while picking "Tahoma" again does nothing. A query reads
        // the value from the designer and writes it into the native variant.
        private void OnFontCombo(object sender, EventArgs e)
        {
            var args = e as OleMenuCmdEventArgs;
            if (args == null)
                return;

            if (args.InValue != null)
            {
                var fontName = args.InValue as string;
                if (fontName != null && fontName != _selectedFontName)
                {
                    _selectedFontName = fontName;
                    ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction.FormatFontName, _selectedFontName);
                }
            }

            // The stored name is refreshed from the designer on each query, so a later pick is
            // compared against the font currently in use.
            if (args.OutValue != IntPtr.Zero)
            {
                _selectedFontName = (string)QueryActionValue(GrapeCity.ActiveReports.Design.DesignerAction.FormatFontName);
                Marshal.GetNativeVariantForObject(_selectedFontName, args.OutValue);
            }
        }

        private void OnFontComboQueryStatus(object sender, EventArgs e)
        {
            ((MenuCommand)sender).Enabled = QueryActionEnabled(GrapeCity.ActiveReports.Design.DesignerAction.FormatFontName);
        }

        // Static: the font list comes from a static property and does not depend on the active
        // document. A null list leaves OutValue unwritten.
        private static void OnFontComboFill(object sender, EventArgs e)
        {
            var args = e as OleMenuCmdEventArgs;
            if (args == null)
                return;

            var fontNames = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.VsPackageIntegrationService.FontNames;
            if (fontNames != null)
            {
                Marshal.GetNativeVariantForObject(fontNames, args.OutValue);
            }
        }
        #endregion

        #region Size
        // Same set-or-query protocol as OnFontCombo, for the font size action.
        private void OnSizeCombo(object sender, EventArgs e)
        {
            var args = e as OleMenuCmdEventArgs;
            if (args == null)
                return;

            if (args.InValue != null)
            {
                var fontSize = args.InValue as string;
                if (fontSize != null && fontSize != _selectedFontSize)
                {
                    _selectedFontSize = fontSize;
                    ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction.FormatFontSize, _selectedFontSize);
                }
            }

            if (args.OutValue != IntPtr.Zero)
            {
                _selectedFontSize = (string)QueryActionValue(GrapeCity.ActiveReports.Design.DesignerAction.FormatFontSize);
                Marshal.GetNativeVariantForObject(_selectedFontSize, args.OutValue);
            }
        }

        private void OnSizeComboQueryStatus(object sender, EventArgs e)
        {
            ((MenuCommand)sender).Enabled = QueryActionEnabled(GrapeCity.ActiveReports.Design.DesignerAction.FormatFontName);
        }

        // Fills the size drop-down from a static array; nothing is written when it is null.
        private static void OnSizeComboFill(object sender, EventArgs e)
        {
            var args = e as OleMenuCmdEventArgs;
            if (args == null)
                return;

            var sizes = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.VsPackageIntegrationService.FontSizeArray;
            if (sizes != null)
            {
                Marshal.GetNativeVariantForObject(sizes, args.OutValue);
            }
        }
        #endregion

        #region Style
        // Same set-or-query protocol as OnFontCombo, for the style action.
        private void OnStyleCombo(object sender, EventArgs e)
        {
            var args = e as OleMenuCmdEventArgs;
            if (args == null)
                return;

            if (args.InValue != null)
            {
                var style = args.InValue as string;
                if (style != null && style != _selectedStyle)
                {
                    _selectedStyle = style;
                    ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction.FormatStyle, _selectedStyle);
                }
            }

            if (args.OutValue != IntPtr.Zero)
            {
                _selectedStyle = (string)QueryActionValue(GrapeCity.ActiveReports.Design.DesignerAction.FormatStyle);
                Marshal.GetNativeVariantForObject(_selectedStyle, args.OutValue);
            }
        }

        private void OnStyleComboQueryStatus(object sender, EventArgs e)
        {
            ((MenuCommand)sender).Enabled = QueryActionEnabled(GrapeCity.ActiveReports.Design.DesignerAction.FormatStyle);
        }

        // Unlike the other fill handlers, the style list depends on the active document. It is
        // read through the document's integration service, and nothing is written when that
        // service or the list is missing.
        private void OnStyleComboFill(object sender, EventArgs e)
        {
            var args = e as OleMenuCmdEventArgs;
            if (args == null || _activeDocumentDesc.PackageIntegrationService == null)
                return;

            var styles = _activeDocumentDesc.GetStyleSheets();
            if (styles != null)
            {
                Marshal.GetNativeVariantForObject(styles, args.OutValue);
            }
        }
        #endregion

        #region Zoom
        // Fills the zoom drop-down from a static list, independent of the active document.
        private static void OnZoomComboFill(object sender, EventArgs e)
        {
            var args = e as OleMenuCmdEventArgs;
            if (args == null)
                return;

            var zooms = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.VsPackageIntegrationService.ZoomLevels;
            if (zooms != null)
            {
                Marshal.GetNativeVariantForObject(zooms, args.OutValue);
            }
        }

        // Same set-or-query protocol as OnFontCombo, for the zoom value action.
        private void OnZoomCombo(object sender, EventArgs e)
        {
            var args = e as OleMenuCmdEventArgs;
            if (args == null)
                return;

            if (args.InValue != null)
            {
                var zoom = args.InValue as string;
                if (zoom != null && zoom != _selectedZoomLevel)
                {
                    _selectedZoomLevel = zoom;
                    ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction.ZoomValue, _selectedZoomLevel);
                }
            }

            if (args.OutValue != IntPtr.Zero)
            {
                _selectedZoomLevel = (string)QueryActionValue(GrapeCity.ActiveReports.Design.DesignerAction.ZoomValue);
                Marshal.GetNativeVariantForObject(_selectedZoomLevel, args.OutValue);
            }
        }

        private void OnZoomComboBeforeQueryStatus(object sender, EventArgs e)
        {
            ((MenuCommand)sender).Enabled = QueryActionEnabled(GrapeCity.ActiveReports.Design.DesignerAction.ZoomValue);
        }
        #endregion

        #region Actions

        // Prefers the document's designer service. Otherwise it sends the action to the command
        // processor wrapper, with the value wrapped in a one-element array. With neither
        // available, nothing happens.
        private void ExecuteAction(GrapeCity.ActiveReports.Design.DesignerAction action, object value)
        {
            if (_activeDocumentDesc.ARDesignerService != null)
            {
                _activeDocumentDesc.ARDesignerService.ExecuteAction(action, value);
                return;
            }

            _commandProcessor?.ProcessMenuCommand(action, new object[] { value });
        }

        // The fallback counts only an exact boolean true as enabled, so null or any other value
        // disables the command.
        private bool QueryActionEnabled(GrapeCity.ActiveReports.Design.DesignerAction action)
        {
            if (_activeDocumentDesc.ARDesignerService != null)
            {
                return _activeDocumentDesc.ARDesignerService.QueryActionEnabled(action);
            }
            return _commandProcessor?.GetCommandStateEnabled(action) is true;
        }

        private object QueryActionValue(GrapeCity.ActiveReports.Design.DesignerAction action)
        {
            if (_activeDocumentDesc.ARDesignerService != null)
            {
                return _activeDocumentDesc.ARDesignerService.QueryActionValue(action);
            }

            return _commandProcessor?.GetCommandStateValue(action);
        }

        // The designer service answers directly. For the fallback, a null value gives false, and
        // other values go through Convert.ToBoolean, where an InvalidCastException also gives
        // false. Example: a boxed true gives true, and a value that cannot be cast gives false.
        private bool QueryActionChecked(GrapeCity.ActiveReports.Design.DesignerAction action)
        {
            if (_activeDocumentDesc.ARDesignerService != null)
            {
                return _activeDocumentDesc.ARDesignerService.QueryActionChecked(action);
            }

            object value = _commandProcessor?.GetCommandStateValue(action);
            try
            {
                return value != null && Convert.ToBoolean(value);
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }
        #endregion

        // Names starting with any of the fixed prefixes are left out of the data binding wizard's
        // reference scan. The match is case-sensitive.
        private bool SkipAssembly(string name)
        {
            return name.StartsWith("Microsoft.") || name.StartsWith("System.") || name.StartsWith("GrapeCity.") || name.StartsWith("VELROVEX.") || name.StartsWith("SOLDENIX.") || name.StartsWith("Fennetix.") || name.StartsWith("Windows.");
        }

        #region DataBindingWizard

        // Uses only the first active project. It collects the referenced names from the project
        // file, minus skipped ones, then searches every .dll and .exe under the project folder.
        // The first file whose name contains the project name is added under the project's name;
        // then each file whose bare name is a reference is added once. Any exception shows a
        // message box and returns what was collected so far.
        public List<ReferenceInfo> FindReferencedAssemblies()
        {
            var allReferences = new Dictionary<string, ReferenceInfo>();

            try
            {
                // Get the currently selected project

                EnvDTE.Project project = null;
                if (_dte?.ActiveSolutionProjects is Array ap && ap.Length > 0)
                {
                    project = ap.GetValue(0) as EnvDTE.Project;
                }

                if (project == null)
                {
                    return allReferences.Values.ToList();
                }

                // Get the list of all referenced assemblies mentioned in the project file

                var referencesManager = new ReferencesManager();
                HashSet<string> referencedAssemblies = new HashSet<string>();
                // The reference names are held in a set, so files are matched against them by
                // exact name.
                referencedAssemblies.AddRange(referencesManager.GetReferences(project).Where(x => !SkipAssembly(x)));

                // Get the list of all DLL files in the project folder, including subdirectories

                string folderPath = Path.GetDirectoryName(project.FullName);
                HashSet<string> foundFiles = new HashSet<string>();
                // The search covers all subfolders, so build outputs in bin and obj are included.
                // The order of files decides which copy is used when a name appears more than
                // once.
                foundFiles.AddRange(Directory.GetFiles(folderPath, "*.dll", SearchOption.AllDirectories));
                foundFiles.AddRange(Directory.GetFiles(folderPath, "*.exe", SearchOption.AllDirectories));

                // Get the main assembly

                string projectAssemblyFile = foundFiles.Where(x => Path.GetFileName(x).Contains(project.Name)).FirstOrDefault();
                if (projectAssemblyFile != null)
                {
                    string projectAssemblyVersion = AssemblyData.GetAssemblyVersion(projectAssemblyFile);
                    allReferences.Add(project.Name, new ReferenceInfo(project.Name, projectAssemblyFile, projectAssemblyVersion));
                }

                // Find matches between the project's assemblies and the DLLs in the project folder

                foreach (string foundFile in foundFiles)
                {
                    string fileName = Path.GetFileName(foundFile).Replace(".dll", "").Replace(".exe", "");
                    // The first file found for each name wins, because the dictionary is keyed by
                    // that name. Example: a reference "Sales.Data" found as
                    // bin/Debug/Sales.Data.dll and obj/Debug/Sales.Data.dll keeps only the first
                    // path enumerated.
                    if (referencedAssemblies.Contains(fileName) && !allReferences.ContainsKey(fileName))
                    {
                        string fileVersion = AssemblyData.GetAssemblyVersion(foundFile);
                        allReferences.Add(fileName, new ReferenceInfo(fileName, foundFile, fileVersion));
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message + "\r\n\r\n" + ex.StackTrace);
            }

            return allReferences.Values.ToList();

        }

        // The names are sorted with the default string comparer.
        public IList<string> GetClasses(string assemblyPath)
        {
            return AssemblyData.GetClasses(assemblyPath).ToList().OrderBy(x => x).ToList();
        }

        public IList<string> GetClassProperties(string assemblyPath, string fullClassName)
        {
            return AssemblyData.GetClassMemberNames(assemblyPath, fullClassName).ToList().OrderBy(x => x).ToList();
        }

        #endregion DataBindingWizard

        #region GrapeCity.ActiveReports.Design.ArDesigner.IPackageService Members
        // Null hosts and hosts already present are ignored, so each host is held once. Registered
        // hosts receive the debugger and build notifications.
        void GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.AddHost(IDesignerHost host)
        {
            if (host == null)
                return;
            if (!_designerHosts.Contains(host))
                _designerHosts.Add(host, null);
        }

        void GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.RemoveHost(IDesignerHost host)
        {
            if (host == null)
                return;
            if (_designerHosts.Contains(host))
                _designerHosts.Remove(host);
        }

        // Passes 1 for an immediate refresh of command states, or 0 to let the shell refresh
        // later.
        void GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.UpdateCommandUI(bool immediateUpdate)
        {
            _vsUiShell?.UpdateCommandUI(immediateUpdate ? 1 : 0);
        }
        #endregion

        #region GrapeCity.ActiveReports.Design.ArDesigner.ICodeDomPackageService Members

        // Works only when the host provides a ProjectItem whose project is a VSProject. It adds
        // the type's assembly: a GAC assembly by full name with its file path as fallback, any
        // other assembly by file path. Failures in that step are ignored. It then adds each
        // assembly the type's assembly references that the project lacks by simple name, loading
        // it first and skipping assemblies that fail to load.
        void GrapeCity.ActiveReports.Design.ArDesigner.ICodeDomPackageService.AddReference(IDesignerHost host, Type type)
        {
            // From the designer host, obtain the project item
            var assembly = type.Assembly;
            var projectItem = host.GetService(typeof(ProjectItem)) as ProjectItem;

            if (projectItem == null)
                return;
            if (projectItem.ContainingProject == null)
                return;
            if (!(projectItem.ContainingProject.Object is VSLangProj.VSProject))
                return;

            // These are the names the type's assembly references, read before the project's
            // references change.
            var assemblyName = assembly.GetReferencedAssemblies();

            try
            {
                // what assembly do we point to
                var location = new Uri(assembly.EscapedCodeBase).LocalPath;

                // if it is in the GAC, just add it as that
                // otherwise point to the dll
                if (assembly.GlobalAssemblyCache)
                {
                    try
                    {
                        ((VSLangProj.VSProject)projectItem.ContainingProject.Object).References.Add(assembly.FullName);
                    }
                    catch
                    {
                        ((VSLangProj.VSProject)projectItem.ContainingProject.Object).References.Add(location);
                    }
                }
                else
                    ((VSLangProj.VSProject)projectItem.ContainingProject.Object).References.Add(location);
            }
            catch
            {
                // continue on
            }

            ArrayList added = new ArrayList();

            // try to add the rest
            foreach (var an in assemblyName)
            {
                var found = false;

                // A referenced assembly counts as present when a project reference has exactly the
                // same simple name.
                foreach (VSLangProj.Reference reference in ((VSLangProj.VSProject)projectItem.ContainingProject.Object).References)
                {
                    if (an.Name.CompareTo(reference.Name) == 0)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                    added.Add(an);
            }

            foreach (var an in added)
            {
                Assembly asm;

                try
                {
                    // Assemblies that cannot be loaded from their name are skipped without adding
                    // a reference.
                    asm = Assembly.Load(an as AssemblyName);
                }
                catch
                {
                    continue;
                }

                try
                {
                    ((VSLangProj.VSProject)projectItem.ContainingProject.Object).References.Add(asm.FullName);
                }
                catch
                {
                    // what assembly do we point to
                    var location = new Uri(asm.EscapedCodeBase).LocalPath;

                    // otherwise point to the dll
                    ((VSLangProj.VSProject)projectItem.ContainingProject.Object).References.Add(location);
                }
            }
        }

        // Saves all open documents first, so the build sees current edits. When no build is
        // running, it activates the active configuration and builds each active project in turn;
        // the final argument makes each call wait until that build finishes.
        void GrapeCity.ActiveReports.Design.ArDesigner.ICodeDomPackageService.BuildProject()
        {
            if (_dte != null)
            {
                _dte.Documents.SaveAll();

                // Build solution.
                SolutionBuild sb = _dte.Solution.SolutionBuild;
                if (sb != null)
                {
                    if (sb.BuildState != vsBuildState.vsBuildStateInProgress)
                    {
                        foreach (Project project in (System.Array)_dte.ActiveSolutionProjects)
                        {
                            sb.ActiveConfiguration.Activate();
                            sb.BuildProject(sb.ActiveConfiguration.Name, project.UniqueName, true);
                        }
                    }
                }
            }
        }

        string GrapeCity.ActiveReports.Design.ArDesigner.ICodeDomPackageService.GetBinPath(IDesignerHost host)
        {
            // Get the Active Reports assembly from Tool Folder. This solve the web deployment project outoput error that referenes Active Reports assembly.
            // NuGet configuration settings has changed. Now ActiveReports assemblies are deployed to Tools folder.
            string toolFolder = Path.GetDirectoryName(new Uri(typeof(ProjectHelper).Assembly.EscapedCodeBase).LocalPath);
            return toolFolder;
        }

        bool GrapeCity.ActiveReports.Design.ArDesigner.ICodeDomPackageService.IsWebProject(IDesignerHost host)
        {
            return WebProjectHelper.IsWebSiteProject(host);            
        }

        // Runs the action under a system-aware DPI scope. Any exception, whether from entering the
        // scope or from the action, leads to a second call outside the scope, and an exception
        // from that second call propagates.
        void GrapeCity.ActiveReports.Design.ArDesigner.ICodeDomPackageService.RunInSystemAwareDpiScope(Action action)
        {
            try
            {
                RunInSystemAwareDpiScopeImpl<object>(() =>
                {
                    action.Invoke();
                    return default;
                });
            }
            catch
            {
                action.Invoke();
            }
        }
        #endregion

        #region GrapeCity.ActiveReports.Design.ArDesigner.IPackageService Members

        // Empty when there is no DTE.
        string GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.Version => _dte == null ? string.Empty : _dte.Version;

        // Joins the messages into one string, each followed by CRLF, and writes it to the Output
        // window's active pane. A missing DTE, window or pane leads to no output, and every
        // exception is swallowed.
        void GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.OutputWindow(ArrayList errors)
        {
            try
            {
                if (_dte == null)
                    return;

                OutputWindowPane owp = null;

                Window w = _dte.Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
                if (w != null)
                {
                    OutputWindow ow = w.Object as OutputWindow;
                    if (ow != null)
                    {
                        owp = ow.ActivePane;
                        if (owp != null)
                        {
                            StringBuilder error = new StringBuilder();
                            foreach (string msg in errors)
                            {
                                error.Append(msg + "\r\n");
                            }

                            owp.OutputString(error.ToString());
                        }
                    }
                }
            }
            catch
            {
            }
        }

        GrapeCity.ActiveReports.Viewer.Win.Theming.IThemeManager GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.ThemeManager => Theming.ThemeManager.Instance;

        // Removes components whose exact runtime type is in the list; derived types are kept.
        // Example: for a non-fixed-page report, [PageReport, TextBox, Body] becomes [TextBox,
        // Body]; for a fixed-page report it becomes [TextBox].
        IComponent[] GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.FilterSelectableComponents(IEnumerable<IComponent> allComponents, bool isFPL)
        {
            var typesToFilter = isFPL ? new Type[] { typeof(GrapeCity.ActiveReports.PageReportModel.Body), typeof(GrapeCity.ActiveReports.PageReportModel.FixedPage), typeof(PageReport) } : new Type[] { typeof(PageReport) };
            return allComponents.Where(component => !typesToFilter.Contains(component.GetType())).ToArray();
        }
        
        // Scans the top-level items of each active project for App/Web config files and
        // appsettings JSON files. Each file is keyed by its name without extension, so a
        // same-named file in a later project replaces an earlier one. Debug or Development
        // variants are dropped when other files of the same kind exist, and then connection
        // strings are collected from every remaining file. Load and parse errors are not caught
        // here.
        IList<ConnectionStringSettings> GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.GetConnectionStringSettings()
        {
            if (_dte == null)
                return new ConnectionStringSettings[0];

            var projectConfigs = new Dictionary<string, XDocument>();
            var projectJsonDocs = new Dictionary<string, JsonDocument>();

            // get both Web.config for ASP.NET and App.config for non-ASP.NET projects
            foreach (Project project in (Array)_dte.ActiveSolutionProjects)
            {
                if (project.ProjectItems == null)
                    continue;

                foreach (ProjectItem projectItem in project.ProjectItems)
                {
                    var name = projectItem.Name;
                    if (name.StartsWith("App.", StringComparison.OrdinalIgnoreCase) || name.StartsWith("Web.", StringComparison.OrdinalIgnoreCase))
                    {
                        if (name.EndsWith(".config", StringComparison.OrdinalIgnoreCase))
                        {
                            var filepath = projectItem.get_FileNames(0);
                            var doc = XDocument.Load(filepath);
                            projectConfigs[Path.GetFileNameWithoutExtension(filepath)] = doc;
                        }
                    }

                    if (name.StartsWith("appsettings.", StringComparison.OrdinalIgnoreCase) && name.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                    {
                        var filepath = projectItem.get_FileNames(0);
                        // Comments and trailing commas are accepted, so hand-edited appsettings
                        // files still parse.
                        var doc = JsonDocument.Parse(File.ReadAllText(filepath), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
                        projectJsonDocs[Path.GetFileNameWithoutExtension(filepath)] = doc;
                    }
                }
            }

            var connectionsSettings = new List<ConnectionStringSettings>();

            // Example: keys "App" and "App.Debug" give one debug key, and since 2 differs from 1,
            // "App.Debug" is removed. With only "Web.Debug" present, the counts are equal, so it
            // is kept.
            var projectConfigsDebugKeys = projectConfigs.Keys.Where(key => key.EndsWith("Debug", StringComparison.OrdinalIgnoreCase) || key.EndsWith("Development", StringComparison.OrdinalIgnoreCase)).ToList();
            // remove debug config if there are any other
            if (projectConfigs.Count > 0 && projectConfigs.Count != projectConfigsDebugKeys.Count)
            {
                foreach (var key in projectConfigsDebugKeys)
                {
                    projectConfigs.Remove(key);
                }
            }

            foreach (var config in projectConfigs)
            {
                // for xml config files
                connectionsSettings.AddRange(config.Value.Descendants("connectionStrings").Elements("add")
                    .Select(add => new ConnectionStringSettings(add.Attribute("name")?.Value, add.Attribute("connectionString")?.Value, add.Attribute("providerName")?.Value))
                );
            }

            // The same debug or development pruning rule, applied separately to the JSON files.
            var projectJsonDocsDebugKeys = projectJsonDocs.Keys.Where(key => key.EndsWith("Debug", StringComparison.OrdinalIgnoreCase) || key.EndsWith("Development", StringComparison.OrdinalIgnoreCase)).ToList();
            // remove debug or development config if there are any other
            if (projectJsonDocs.Count > 0 && projectJsonDocs.Count != projectJsonDocsDebugKeys.Count)
            {
                foreach (var key in projectJsonDocsDebugKeys)
                {
                    projectJsonDocs.Remove(key);
                }
            }

            foreach (var projectJsonDoc in projectJsonDocs)
            {
                // for json files
                if (projectJsonDoc.Value.RootElement.TryGetProperty("ConnectionStrings", out JsonElement connectionStrings))
                {
                    // Each property of the ConnectionStrings object becomes a setting. ToString
                    // returns a string value's text, and the raw JSON text for any other kind of
                    // value.
                    connectionsSettings.AddRange(connectionStrings.EnumerateObject()
                        .Select(cs => new ConnectionStringSettings(cs.Name, cs.Value.ToString()))
                    );
                }
            }
            return connectionsSettings;
        }

        // Must run on the UI thread. It closes the active document with a save prompt and sets the
        // reopen flag either way, so the next idle poll activates Solution Explorer even when no
        // document was open.
        void GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.ReloadActiveDocument()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.ReloadActiveDocument));

            var designer = _dte?.ActiveDocument;
            designer?.Close(vsSaveChanges.vsSaveChangesPrompt);
            _reopenLastDocument = true;
        }
        
        // Finds the globally registered data-provider service and calls its public AddExtension
        // method by reflection with the four arguments. When the service or the method is missing,
        // nothing happens.
        void GrapeCity.ActiveReports.Design.ArDesigner.IPackageService.RegisterDataProvider(object project, string name, string displayName, string type)
        {
            object service = Package.GetGlobalService(typeof(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.SRegisterDataProviderService));
            if (service != null)
            {
                MethodInfo AddExtension = service.GetType().GetMethod("AddExtension");
                if (AddExtension != null)
                {
                    object[] args = new object[] { project, name, displayName, type };
                    AddExtension.Invoke(service, args);
                }
            }
        }

        #endregion
    }
}
