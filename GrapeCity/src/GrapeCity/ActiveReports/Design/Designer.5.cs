/*
 * Nested implementation parts of the Designer user control that connect it to a page or RDL report
 * designer host and answer its commands. AttachHost takes the root designer and services from an
 * IDesignerHost. It applies any resource locator or font resolver set earlier, builds the command
 * processor, dispatcher and undo manager, and subscribes to view and Designer events. DetachHost
 * removes those subscriptions and clears the per-host state. Every Load overload ends in a
 * ReportDocument handed to Load, and saving first leaves in-place edit mode. Designer actions go
 * to the command processor first, then to local handling or the command target; the Query methods
 * report each action's checked, enabled, visible and value state.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

namespace GrapeCity.ActiveReports.Design
{
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
        #region Implementation Details

        /// <summary>
        /// The designer service implementation.
        /// </summary>
        internal sealed partial class DdrDesignerImpl : IReportDesignerHost
        {
            /// <summary>
            /// Owning Designer control; its flags drive tab visibility and its handlers receive the
            /// view's events.
            /// </summary>
            private readonly Designer _designer;
            private ICommandTarget _commandTarget;
            /// <summary>
            /// Root designer read from the host's root component in AttachHost and cleared in
            /// DetachHost; null means no report is attached, and most members below check for that.
            /// </summary>
            private ReportDefinitionDesigner _rootDesigner;
            /// <summary>
            /// Last locator assigned through ResourceLocator, kept so that AttachHost can apply it
            /// to each newly attached report.
            /// </summary>
            private ResourceLocator _resourceLocator;
            /// <summary>
            /// Last resolver assigned through FontResolver, kept for the same reason as the locator
            /// and applied again on each attach.
            /// </summary>
            private IFontResolver _fontResolver;
            private IPackageService _packageService;
            private IMasterContentService _masterContentService;
            /// <summary>
            /// Receives menu commands from the host's menu service and forwards each one to the
            /// command processor.
            /// </summary>
            private MenuCommandDispatcherBase _commandDispatcher;
            private ICommandProcessor _commandProcessor;
            /// <summary>
            /// Properties command created on the first attach and reused on later ones; it is
            /// registered with the menu service only when not already present.
            /// </summary>
            private MenuCommand _menuCmdProperties;

            /// <summary>
            /// Static dictionaries pairing designer actions with command IDs in each direction,
            /// shared by every instance of this class.
            /// </summary>
            private static IDictionary<DesignerAction, CommandID> __actionsMap = null;
            private static IDictionary<CommandID, DesignerAction> __reverseActionsMap = null;

            /// <summary>
            /// Path given with the last stream or XmlReader load; a bare stream load sets it to the
            /// empty string.
            /// </summary>
            private string _docPath;
            private readonly IDesignSurfaceOptions _designerSettings;
            private Action refreshReportAction;

            public ReportDefinitionDesigner RootDesigner => _rootDesigner;

            /// <summary>
            /// Exposes the processor for replacement, but AttachHost overwrites whatever was
            /// assigned with a new DesignerCommandProcessor.
            /// </summary>
            internal ICommandProcessor FOR_TEST_ONLY_CommandProcessor { get { return _commandProcessor; } set { _commandProcessor = value; } }

            /// <summary>
            /// Only stores references; no host is attached yet, so RootDesigner, Report and
            /// UndoManager stay null until AttachHost runs.
            /// </summary>
            public DdrDesignerImpl( Designer designer, IDesignSurfaceOptions settings )
            {
                _designer = designer;
                _designerSettings = settings;
            }

            /// <summary>
            /// Pushes the Designer's current tab flags to the view in one call; each setter below
            /// does nothing while there is no root designer view.
            /// </summary>
            private void SetTabButtonsVisibility()
            {
                SetReportTabsVisible( _designer.ReportTabsVisible );
                SetEnablePreview( _designer.EnablePreview );
                SetEnableScripting( _designer.EnableScripting );
            }

            /// <summary>
            /// The tab setters write straight to the view and keep no copy, so a value set while
            /// RootDesignerView is null has no effect unless it is applied again, for example
            /// through SetTabButtonsVisibility.
            /// </summary>
            public void SetEnablePreview( bool value )
            {
                if( RootDesignerView != null )
                    RootDesignerView.PreviewTabVisible = value;
            }

            public void SetEnableScripting( bool value )
            {
                if ( RootDesignerView != null )
                    RootDesignerView.ScriptTabVisible = value;
            }

            public void SetReportTabsVisible( bool value )
            {
                if ( RootDesignerView != null )
                    RootDesignerView.ReportTabsVisible = value;
            }

            public void SetReportTabsPanelVisible( bool value )
            {
                if( RootDesignerView != null )
                    RootDesignerView.ReportTabsPanelVisible = value;
            }

            /// <summary>
            /// Null while no host is attached; otherwise the root designer's page report.
            /// </summary>
            public object Report => _rootDesigner?.PageReport;

            /// <summary>
            /// The getter reads from the attached report, not from the stored field, so it returns
            /// null before AttachHost even after a value was assigned.
            /// </summary>
            public ResourceLocator ResourceLocator
            {
                get
                {
                    if( _rootDesigner == null )
                        return null;
                    return _rootDesigner.PageReport.ResourceLocator;
                }

                set
                {
                    // Null is rejected, so this setter cannot clear the locator.
                    if( value == null )
                        throw new ArgumentNullException();

                    _resourceLocator = value;
                    // Without a root designer the value is only stored; AttachHost applies it
                    // later.
                    if( _rootDesigner == null )
                        return;

                    InitResourcesLocator( value );
                }
            }

            /// <summary>
            /// Sets the locator on the report and registers it as the host's ResourceLocator
            /// service. Any existing entry is removed first, since the standard service container
            /// rejects adding a type that is already present.
            /// </summary>
            private void InitResourcesLocator( ResourceLocator value )
            {
                _rootDesigner.PageReport.ResourceLocator = value;
                // With no designer host, only the report itself is updated.
                if ( _rootDesigner.DesignerHost == null )
                    return;
                if( _rootDesigner.DesignerHost.GetService( typeof( ResourceLocator ) ) != null )
                    (_rootDesigner.DesignerHost as IServiceContainer).RemoveService( typeof( ResourceLocator ) );
                (_rootDesigner.DesignerHost as IServiceContainer).AddService( typeof( ResourceLocator ), value );
            }

            /// <summary>
            /// Same pattern as ResourceLocator: the getter reads the attached report, null is
            /// rejected, and a value set before attachment is applied by AttachHost.
            /// </summary>
            public IFontResolver FontResolver
            {
                get
                {
                    if( _rootDesigner == null )
                        return null;
                    return _rootDesigner.PageReport.FontResolver;
                }
                set
                {
                    if( value == null )
                        throw new ArgumentNullException();

                    _fontResolver = value;
                    if( _rootDesigner == null )
                        return;

                    InitFontResoler( value );
                }
            }

            /// <summary>
            /// Sets the resolver on the report and rebuilds two host services from it: an
            /// IFontsFactory adapter over the resolver, and an ITextMetricsProvider built on that
            /// same adapter. Each service is removed before it is added again.
            /// </summary>
            private void InitFontResoler( IFontResolver value )
            {
                _rootDesigner.PageReport.FontResolver = value;
                if (_rootDesigner.DesignerHost == null)
                    return;
                if (_rootDesigner.DesignerHost.GetService(typeof(GrapeCity.ActiveReports.Drawing.Core.IFontsFactory)) != null)
                    (_rootDesigner.DesignerHost as IServiceContainer).RemoveService(typeof(GrapeCity.ActiveReports.Drawing.Core.IFontsFactory));
                var factory = new FontsFactoryAdapter(value);
                (_rootDesigner.DesignerHost as IServiceContainer).AddService(typeof(GrapeCity.ActiveReports.Drawing.Core.IFontsFactory), factory);
                // Text metrics are built on the font factory, so the provider is rebuilt with the
                // new adapter rather than left bound to the previous one.
                if (_rootDesigner.DesignerHost.GetService(typeof(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider)) != null)
                    (_rootDesigner.DesignerHost as IServiceContainer).RemoveService(typeof(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider));

                // Line breaking rules are read once here from the global configuration manager and
                // copied into the text settings of the new provider.
                var cm = GlobalServices.Instance.EnsureConfigurationManager( null );
                (_rootDesigner.DesignerHost as IServiceContainer).AddService(typeof(GrapeCity.ActiveReports.Drawing.ITextMetricsProvider),
                    new TextMetricsProvider( factory,
                        new TextMetricsProvider.TextSettings() { LineBreaking = cm.GetLineBreaking() }) );
            }

            /// <summary>
            /// Created for each attached host in AttachHost and disposed in DetachHost; null while
            /// detached.
            /// </summary>
            public UndoManager UndoManager { get; private set; }

            /// <summary>
            /// Does nothing without a view; Report is passed through an as-cast, so the toolbox
            /// receives null when nothing is attached or the report is not a PageReport.
            /// </summary>
            public void UpdateToolbox()
            {
                RootDesignerView?.UpdateToolbox( Report as PageReport );
            }

            /// <summary>
            /// The root component's designer must be a ReportDefinitionDesigner, or the cast throws
            /// InvalidCastException. It is read first because the locator and font setup below both
            /// work through it.
            /// </summary>
            public void AttachHost( IDesignerHost host )
            {
                _rootDesigner = (ReportDefinitionDesigner)host.GetDesigner( host.RootComponent );

                // Values assigned before attachment are applied to the new report now.
                if( _resourceLocator != null )
                    InitResourcesLocator( _resourceLocator );
                if( _fontResolver != null )
                    InitFontResoler( _fontResolver );
                _masterContentService = host.GetService( typeof( IMasterContentService ) ) as IMasterContentService;
                _packageService = host.GetService( typeof( IPackageService ) ) as IPackageService;

                // The processor gets this host object. The dispatcher's lambda reads
                // _commandProcessor at call time, so a processor assigned later still receives the
                // forwarded menu commands.
                _commandProcessor = new DesignerCommandProcessor( this );
                _commandDispatcher = new MenuCommandDispatcher2( host.GetService( typeof( IMenuCommandService ) ) as IMenuCommandService,
                    cc => _commandProcessor.ProcessMenuCommand( cc ) );

                // A direct cast, unlike the as-cast above, so the host must supply
                // IMenuCommandService at this point.
                IMenuCommandService menuService = (IMenuCommandService)host.GetService( typeof( IMenuCommandService ) );
                if( _menuCmdProperties == null )
                    _menuCmdProperties = new MenuCommand( new EventHandler( _designer.OnProperties ), StandardCommands.Properties );
                // FindCommand keeps the reused Properties command from being added twice when a
                // host is attached again.
                if( menuService.FindCommand( _menuCmdProperties.CommandID ) == null )
                    menuService.AddCommand( _menuCmdProperties );

                // Each host gets its own undo manager; its Changed event marks the report as
                // changed and refreshes command states.
                UndoManager = new UndoManager( new UndoServiceProvider( host ) );
                UndoManager.Changed += OnUndoManagerChanged;

                // View events are wired to the Designer's handlers and tab handlers; DetachHost
                // removes exactly this set.
                if( RootDesignerView != null )
                {
                    RootDesignerView.LocateDataSource += _designer.OnLocateDataSource;
                    RootDesignerView.LocateCredentials += _designer.OnLocateCredentials;
                    RootDesignerView.RefreshReportEvent += _designer.OnRefreshReport;
                    RootDesignerView.SelectedPageChanging += FplTabController_SelectedPageChanging;
                    RootDesignerView.SelectedPageChanged += FplTabController_SelectedPageChanged;
                    RootDesignerView.SelectedTabChanged += TabControl_SelectedTabChanged;
                }

                UpdateCommandsState();

                // The notification service is optional; when present, scale changes only refresh
                // the package command UI.
                var service = host.GetService( typeof( CoreNotificationService ) ) as CoreNotificationService;
                if( service != null )
                {
                    service.ScaleChanged += OnScaleChanged;
                }

                // Layout changes are watched so that a report load raises the Designer's
                // report-changed notification.
                _designer.LayoutChanged += OnLayoutChanged;
            }

            /// <summary>
            /// Only ReportLoad is acted on; null arguments and other change types are ignored.
            /// </summary>
            private void OnLayoutChanged( object sender, LayoutChangedArgs e )
            {
                if( e != null )
                {
                    if( e.Type == LayoutChangeType.ReportLoad )
                    {
                       _designer.OnReportChanged( Report, EventArgs.Empty );
                    }
                }
            }

            private void OnScaleChanged( object sender, EventArgs e )
            {
                // The package service may be missing from the host, in which case scale changes
                // are ignored.
                if( _packageService != null )
                    _packageService.UpdateCommandUI( true );
            }

            /// <summary>
            /// Any change to the undo stack counts as a report change. The command state notifier
            /// is looked up on each call from the Designer's host and may be absent.
            /// </summary>
            private void OnUndoManagerChanged( object sender, EventArgs e )
            {
                _designer.OnReportChanged( Report, EventArgs.Empty );
                var statusService = (ICommandStateNotifier)_designer.DesignerHost.GetService(typeof(ICommandStateNotifier));
                if (statusService != null)
                    statusService.InvalidateCommandsState();
            }

            /// <summary>
            /// Reverses AttachHost. Subscriptions are removed first, then references are cleared,
            /// the dispatcher and undo manager are disposed, and finally the Designer is told the
            /// host has unloaded. The Designer's host must still be available, because GetService
            /// is called on it directly.
            /// </summary>
            public void DetachHost()
            {
                if( _designer.DesignerHost.GetService( typeof( CoreNotificationService ) ) is CoreNotificationService service )
                {
                    service.ScaleChanged -= OnScaleChanged;
                }
                _designer.LayoutChanged -= OnLayoutChanged;
                if( RootDesignerView != null )
                {
                    RootDesignerView.LocateDataSource -= _designer.OnLocateDataSource;
                    RootDesignerView.LocateCredentials -= _designer.OnLocateCredentials;
                    RootDesignerView.RefreshReportEvent -= _designer.OnRefreshReport;
                    RootDesignerView.SelectedPageChanging -= FplTabController_SelectedPageChanging;
                    RootDesignerView.SelectedPageChanged -= FplTabController_SelectedPageChanged;
                    RootDesignerView.SelectedTabChanged -= TabControl_SelectedTabChanged;
                }
                // The stored locator, font resolver and Properties command are kept, so the next
                // AttachHost can use them again.
                _commandTarget = null;
                _rootDesigner = null;
                _masterContentService = null;

                _commandDispatcher?.Dispose();
                _commandDispatcher = null;
                _commandProcessor = null;

                // The handler is removed before disposal, and the property is set to null whether
                // or not a manager existed.
                if( UndoManager != null )
                {
                    UndoManager.Changed -= OnUndoManagerChanged;
                    UndoManager.Dispose();
                }
                UndoManager = null;
                _designer.OnDesignerHostUnload();
            }

            /// <summary>
            /// Only the four page and RDL kinds are accepted; any other value throws
            /// ArgumentException before a document is built. The new document is titled with the
            /// default page report title.
            /// </summary>
            public void NewReport( DesignerReportType type )
            {
                if ( type != DesignerReportType.Page && type != DesignerReportType.Rdl && type != DesignerReportType.RdlMultiSection && type != DesignerReportType.RdlDashboard )
                {
                    throw new ArgumentException("Specified report type not supported");
                }
                var ddrType = GetReportType( type );
                var loader = new ReportDocument( _designer._hostingServiceContainer, CommonResources.PageReportDefaultTitle, ddrType, string.Empty );
                Load( loader );
            }

            /// <summary>
            /// Maps designer kinds to report model kinds, for example Page to Fpl, Rdl to Cpl and
            /// RdlDashboard to CplDashboard. The default branch throws, and NewReport's check keeps
            /// other values from reaching it.
            /// </summary>
            private ReportType GetReportType( DesignerReportType type )
            {
                switch( type )
                {
                    case DesignerReportType.Page:
                        return ReportType.Fpl;
                    case DesignerReportType.Rdl:
                        return ReportType.Cpl;
                    case DesignerReportType.RdlMultiSection:
                        return ReportType.CplMultiSection;
                    case DesignerReportType.RdlDashboard:
                        return ReportType.CplDashboard;
                    default:
                        throw new ArgumentOutOfRangeException( "designerReportType", type, null );
                }
            }

            /// <summary>
            /// The display name is the file name part of the path, for example Reports/Sales.rdlx
            /// gives Sales.rdlx; the full path is passed on unchanged.
            /// </summary>
            public void Load( string reportPath )
            {
                var loader = new ReportDocument( _designer._hostingServiceContainer, new FileInfo( reportPath ).Name, reportPath );
                Load( loader );
            }

            /// <summary>
            /// A bare stream has no document path, so the default title is used as the name.
            /// </summary>
            public void Load( Stream stream )
            {
                Load( stream, String.Empty );
            }

            /// <summary>
            /// Records the path and uses the friendly name, or the default title when that is null
            /// or empty. It then chooses the ReportDocument constructor with or without a path
            /// depending on whether docPath is empty.
            /// </summary>
            private void Load( Stream stream, string docPath, string friendlyName = null )
            {
                _docPath = docPath;
                string projectItemName = string.IsNullOrEmpty( friendlyName ) ? CommonResources.PageReportDefaultTitle : friendlyName;
                var loader = string.IsNullOrEmpty( docPath ) ? new ReportDocument( _designer._hostingServiceContainer, projectItemName, stream ) : new ReportDocument( _designer._hostingServiceContainer, projectItemName, stream, docPath );
                Load( loader );
            }

            public void Load( XmlReader reader, string docPath )
            {
                Load( reader, docPath, null );
            }

            /// <summary>
            /// The reader is parsed into an XmlDocument with whitespace preserved, then saved into
            /// a memory stream rewound to the start. The stream-based loader therefore sees the
            /// same text layout. The stream is handed to Load and is not disposed here.
            /// </summary>
            public void Load( XmlReader reader, string docPath, string friendlyName )
            {
                var document = new XmlDocument{PreserveWhitespace = true};
                document.Load( reader );

                var stream = new MemoryStream();
                document.Save( stream );
                stream.Position = 0;
                Load( stream, docPath, friendlyName );
            }

            /// <summary>
            /// Leaves in-place editing first so that pending edits are part of the saved file.
            /// </summary>
            public void SaveReport( string docPath )
            {
                _rootDesigner?.ExitEditModeImmediately();
                Loader.Save( docPath );
            }

            /// <summary>
            /// A null stream throws before edit mode is left or anything is written.
            /// </summary>
            public void SaveReport( Stream stream )
            {
                if( stream == null )
                    throw new System.ArgumentNullException( "stream" );
                _rootDesigner?.ExitEditModeImmediately();
                Loader.Save( stream );
            }

            /// <summary>
            /// Saves into a memory stream, then reparses it with whitespace preserved and writes it
            /// to the XmlWriter. An empty stream means nothing was saved, and the writer is left
            /// untouched.
            /// </summary>
            public void SaveReport( XmlWriter writer )
            {
                if( writer == null )
                    throw new System.ArgumentNullException( "writer" );
                var stream = new System.IO.MemoryStream(  );
                SaveReport( stream );
                if( stream.Length == 0L )
                    return;
                stream.Position = 0;
                var doc = new XmlDocument { PreserveWhitespace = true };
                // The text is read as UTF-8 with byte order mark detection turned off.
                doc.Load( new StreamReader( stream, false ) );
                doc.Save( writer );
            }

            /// <summary>
            /// Unlike SaveReport, this also forces the loader to flush before edit mode is left;
            /// both steps are skipped when their object is null.
            /// </summary>
            public void ExitEditModeImmediately()
            {
                if( Loader != null )
                    Loader.ForceFlushBeforeVsSave();

                _rootDesigner?.ExitEditModeImmediately();
            }

            /// <summary>
            /// The command processor gets the first chance, and if it reports the action as handled
            /// nothing else runs. Otherwise file, tab, grid, mouse-mode and lock actions are
            /// handled here. All other actions go to the command target with args wrapped in a
            /// one-element array.
            /// </summary>
            public void ExecuteAction( DesignerAction action, object args )
            {
                if( _commandProcessor != null && _commandProcessor.ProcessMenuCommand( Map( action ), new object[] { args } ) )
                    return;

                ICollection result;
                switch( action )
                {
                    case DesignerAction.FileOpen:
                        // The open filter follows the current report: page report files when a
                        // page report is loaded, otherwise RDL files, including when nothing is
                        // attached.
                        var openDlg = new OpenFileDialog
                        {
                            DefaultExt = CommonResources.PageReportDefaultExt,
                            FileName = string.Empty,
                            Filter = _rootDesigner != null && ReportDesignHelpers.IsFplReport(_rootDesigner.PageReport) ? CommonResources.PageReportLoadFilter : CommonResources.RdlReportLoadFilter
                        };
                        // A report is loaded only when the user confirms the dialog.
                        if (openDlg.ShowDialog(_designer) == DialogResult.OK)
                            Load(new FileInfo(openDlg.FileName).FullName);
                        ((IARDesignerService) _designer).OnLayoutChanged(LayoutChangeType.ReportLoad);
                        break;
                    case DesignerAction.FileSave:
                        // The loader is flushed before the dialog opens, so the report state is
                        // current when the filter is chosen.
                        Loader.Flush();
                        var isMaster = _masterContentService != null && _masterContentService.IsMaster;
                        var isPage = _rootDesigner != null && ReportDesignHelpers.IsFplReport(_rootDesigner.PageReport);
                        var saveDlg = new SaveFileDialog
                        {
                            DefaultExt = CommonResources.PageReportDefaultExt,
                            FileName = string.Empty,
                            Filter = isPage ? CommonResources.SavePageReportFilter : isMaster ? CommonResources.SaveRdlReportMasterFilter : CommonResources.SaveRdlReportFilter
                        };
                        if( saveDlg.ShowDialog( _designer ) == DialogResult.OK )
                            SaveReport(new FileInfo(saveDlg.FileName).FullName);
                        break;
                    case DesignerAction.EditDesigner:
                        if( RootDesignerView != null )
                            RootDesignerView.SelectedDesignerTab = DesignerTab.Designer;
                        break;
                    case DesignerAction.EditScript:
                        // The script tab is selected only when scripting is enabled and a view
                        // exists, and the script editor then takes focus if present.
                        if( _designer.EnableScripting && RootDesignerView != null )
                        {
                            RootDesignerView.SelectedDesignerTab = DesignerTab.Script;
                            ICodeEditor editor = RootDesignerView.ScriptEditor;
                            if( editor != null )
                                editor.CodeEditorView.Focus();
                        }
                        break;
                    case DesignerAction.EditPreview:
                        // The preview tab is selected only when preview is enabled on the
                        // Designer.
                        if( _designer.EnablePreview && RootDesignerView != null )
                            RootDesignerView.SelectedDesignerTab = DesignerTab.Preview;
                        break;
                    case DesignerAction.ToggleViewGrid:
                        // The grid and snapping toggles flip a named property through
                        // ToggleShadowProperty; GridMode passes the caller's args to SetGridMode.
                        ToggleShadowProperty( "DrawGrid" );
                        break;
                    case DesignerAction.GridMode:
                        SetGridMode( args );
                        break;
                    case DesignerAction.ToggleDimensionLines:
                        ToggleShadowProperty( "DimensionLines");
                        break;
                    case DesignerAction.ToggleSnapToGrid:
                        ToggleShadowProperty( "SnapToGrid");
                        break;
                    case DesignerAction.ToggleSnapToLines:
                        ToggleShadowProperty( "SnapToLines");
                        break;
                    case DesignerAction.MouseModeSelect:
                        // Mouse mode changes need an attached root designer; without one the
                        // action is ignored.
                        if( _rootDesigner != null )
                            _rootDesigner.BehaviorService.MouseMode = MouseMode.Select;
                        break;
                    case DesignerAction.MouseModePan:
                        if( _rootDesigner != null )
                            _rootDesigner.BehaviorService.MouseMode = MouseMode.Pan;
                        break;
                    case DesignerAction.FormatLockControls:
                        // Flips the setting on each call and ignores args.
                        _designerSettings.LockControls = !_designerSettings.LockControls;
                        break;
                    default:
                        // For the three colour actions a Color argument is converted to the report
                        // colour format before dispatch. Arguments of other types pass through
                        // unchanged.
                        if( ( action == DesignerAction.FormatForeColor ||
                              action == DesignerAction.FormatBackgroundColor ||
                              action == DesignerAction.FormatLineColor ) && args is Color )
                        {
                            args = ReportDesignHelpers.ToDdrColor( (Color)args );
                        }
                        CmdTarget?.Execute( Map( action ), new object[] { args }, out result );
                        break;
                }
            }

            /// <summary>
            /// Tab and mouse-mode checks compare against the view or behavior service, which gives
            /// false when nothing is attached. Grid toggles fall back to the GridSettings2 defaults
            /// when no report is attached.
            /// </summary>
            public bool QueryActionChecked( DesignerAction action )
            {
                switch( action )
                {
                    case DesignerAction.EditDesigner:
                        return RootDesignerView?.SelectedDesignerTab == DesignerTab.Designer;
                    case DesignerAction.EditScript:
                        return RootDesignerView?.SelectedDesignerTab == DesignerTab.Script;
                    case DesignerAction.EditPreview:
                        return RootDesignerView?.SelectedDesignerTab == DesignerTab.Preview;
                    case DesignerAction.ToggleViewGrid:
                        return _rootDesigner?.ReportDesigner.DrawGrid ?? GridSettings2.DrawGrid;
                    case DesignerAction.ToggleSnapToGrid:
                        return _rootDesigner?.ReportDesigner.SnapToGrid ?? GridSettings2.SnapGrid;
                    case DesignerAction.ToggleSnapToLines:
                        return _rootDesigner?.ReportDesigner.SnapToLines ?? GridSettings2.SnapLines;
                    case DesignerAction.ToggleDimensionLines:
                        return _rootDesigner?.ReportDesigner.DimensionLines ?? GridSettings2.ShowDimensionLines;
                    case DesignerAction.MouseModeSelect:
                        return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Select;
                    case DesignerAction.MouseModePan:
                        return _rootDesigner?.BehaviorService.MouseMode == MouseMode.Pan;
                    // Always reported as checked, with no lookup.
                    case DesignerAction.OpenChartWizard:
                        return true;
                    default:
                        // Any other action asks the command target; with no target the result is
                        // false.
                        return CmdTarget?.QueryStatus( Map( action ) ).IsSelected ?? false;
                }
            }

            /// <summary>
            /// Tab actions and lock controls are always enabled. Page header and footer are
            /// disabled with no report, in dashboard mode, or when the report names a master
            /// report; otherwise they fall through to the command target.
            /// </summary>
            public bool QueryActionEnabled( DesignerAction action )
            {
                if( action == DesignerAction.EditDesigner ||
                    action == DesignerAction.EditScript ||
                    action == DesignerAction.EditPreview ||
                    action == DesignerAction.FormatLockControls )
                {
                    return true;
                }

                if( action == DesignerAction.PageFooter || action == DesignerAction.PageHeader )
                {
                    if( _rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard
                                              || !String.IsNullOrEmpty( _rootDesigner.PageReport.Report.MasterReport ) )
                    {
                        return false;
                    }
                }

                // Master report and report part actions are decided by the command processor
                // rather than the command target, and are always off in dashboard mode.
                if( action == DesignerAction.SetMasterReport || action == DesignerAction.AddReportPart || action == DesignerAction.RemoveReportPart )
                {
                    if (_rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard)
                        return false;
                    var state = _commandProcessor?.GetCommandState(Map(action));
                    return state != null && state.Enabled;
                }

                // A missing command target makes every remaining action report as disabled.
                return CmdTarget?.QueryStatus( Map( action ) ).IsEnabled ?? false;
            }

            /// <summary>
            /// Actions are visible by default. Only page header and footer, slicers and report part
            /// actions have rules, and the last three follow the command processor's state.
            /// </summary>
            public bool QueryActionVisible( DesignerAction action )
            {
                if( action == DesignerAction.PageFooter || action == DesignerAction.PageHeader )
                {
                    if( _rootDesigner == null || _rootDesigner.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard )
                        return false;
                }
                CommandState state;
                switch (action)
                {
                    case DesignerAction.ReportSlicers:
                        return _rootDesigner?.ReportDesigner.SlicersEnabled ?? false;
                    case DesignerAction.ReportParts:
                    case DesignerAction.AddReportPart:
                    case DesignerAction.RemoveReportPart:
                        state = _commandProcessor?.GetCommandState(Map(action));
                        return state != null && state.Visible;
                }
                return true;
            }

            /// <summary>
            /// Values are read by executing the mapped command with null args and taking the first
            /// result item. For the colour actions, the first string in the result is parsed back
            /// into a Color.
            /// </summary>
            public object QueryActionValue( DesignerAction action )
            {
                // GridMode comes from the report designer, or from GridSettings2 when nothing is
                // attached, without consulting the command target.
                if ( action == DesignerAction.GridMode )
                    return _rootDesigner?.ReportDesigner.GridMode ?? GridSettings2.GridMode;
                if( CmdTarget == null )
                    return null;
                CmdTarget.Execute( Map( action ), null, out ICollection result );
                if( ( action == DesignerAction.FormatForeColor ||
                      action == DesignerAction.FormatBackgroundColor ||
                      action == DesignerAction.FormatLineColor ) && result != null )
                {
                    return ReportDesignHelpers.ColorFromString( result.OfType<string>().FirstOrDefault() );
                }

                return result?.Cast<object>().FirstOrDefault();
            }

            /// <summary>
            /// Reads Designer when no view exists; an assignment made without a view is dropped.
            /// </summary>
            public DesignerTab ActiveTab
            {
                get => RootDesignerView?.SelectedDesignerTab ?? DesignerTab.Designer;
                set
                {
                    if( RootDesignerView != null )
                        RootDesignerView.SelectedDesignerTab = value;
                }
            }

            /// <summary>
            /// Handlers are forwarded to the view's tab controller. Adding one before a view exists
            /// does nothing, so subscribe only after a host is attached.
            /// </summary>
            public event EventHandler ActiveTabChanged
            {
                add
                {
                    if( RootDesignerView != null )
                        RootDesignerView.DesignerTabController.SelectionChanged += value;
                }
                remove
                {
                    if( RootDesignerView != null )
                        RootDesignerView.DesignerTabController.SelectionChanged -= value;
                }
            }
        }

        private sealed partial class ArDesignerImpl : IReportDesignerHost
        {
            /// <summary>
            /// Invokes the edit data source command globally. It does nothing without a designer
            /// host and silently skips when the host has no menu command service.
            /// </summary>
            public void RunDataWizard()
            {
                if ( _designer.DesignerHost == null )
                    return;
                var menuCommandService = (IMenuCommandService)_designer.DesignerHost.GetService( typeof( IMenuCommandService ) );
                menuCommandService?.GlobalInvoke( ARMenuCommands.ReportEditDataSource );
            }
        }

        /// <summary>
        /// Wraps a service provider so that requests for IExpressionEvaluatorService return the
        /// given evaluator, and every other type is passed to the wrapped provider.
        /// </summary>
        private class EvaluatorServiceProvider : IServiceProvider
        {
            private IServiceProvider _services;
            private IExpressionEvaluatorService _evalService;

            public EvaluatorServiceProvider(IServiceProvider services, IExpressionEvaluatorService service)
            {
                _services = services;
                _evalService = service;
            }
            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IExpressionEvaluatorService))
                    return _evalService;
                return _services.GetService(serviceType);
            }
        }

        /// <summary>
        /// Expression context that knows only report parameters: the name Parameters resolves to
        /// the context itself, and any other name is looked up among the parameters.
        /// </summary>
        private class ExpressionParameterContext : IExpressionContext, IDynamicObject
        {
            private ReportParameter[] _parameters;

            public ExpressionParameterContext( ReportParameter[] parameters )
            {
                _parameters = parameters;
            }
            /// <summary>
            /// Matches names exactly and uses the first match's first default value. For example, a
            /// parameter Region with defaults East and West gives East. An unknown name, or a
            /// parameter whose default list is empty, gives null.
            /// </summary>
            public object GetValue(string name)
            {
                switch (name)
                {
                    case "Parameters":
                        return this;
                }
                var parameters = from p in _parameters.Cast<ReportParameter>()
                                 where p.Name == name
                                 select p;
                if (parameters.Count() > 0)
                {
                    return parameters.First().DefaultValue.Values.FirstOrDefault();
                }

                return null;
            }

            /// <summary>
            /// Ignores name and uses the text of the first argument as the parameter name, so args
            /// needs at least one non-null element.
            /// </summary>
            public object Invoke(string name, Object[] args)
            {
                return GetValue(args[0].ToString());
            }

            /// <summary>
            /// Each read returns the current thread culture at that moment.
            /// </summary>
            public CultureInfo Culture { get { return CultureInfo .CurrentCulture; } }
        }

        #endregion
    }
}
