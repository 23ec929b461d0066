/*
 * Wraps a shared viewer model and view model in a templated WPF control, and exposes them as
 * dependency properties, events and load, print, export and render methods. Property changes go
 * one way through static change callbacks into the model, mostly its current pane. Listeners
 * registered in the constructor carry pane changes back into Zoom, ViewType, MouseMode, the page
 * grid counts and TargetView, and _internalUpdate stops the Zoom echo. The constructor checks the
 * license and builds the model objects; OnApplyTemplate resolves the named parts that the splitter
 * sizing handlers need; OnLoaded binds shortcuts and loads Source. Dispose releases the API
 * objects, the subscriptions, the view model and the disposable visual descendants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common.ViewModel;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using ICommand = GrapeCity.Viewer.Common.ICommand;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using ContentControl = System.Windows.Controls.ContentControl;
using Control = System.Windows.Controls.Control;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    using DocumentFormat = GrapeCity.Viewer.Common.DocumentFormat;
    using IAction = GrapeCity.Viewer.Common.Model.Interactivity.IAction;
    using DrillthroughAction = GrapeCity.Viewer.Common.Model.Interactivity.DrillthroughAction;
    using LicenseManager = System.ComponentModel.LicenseManager;
    using Border = System.Windows.Controls.Border;
    // The viewer is licensed by the report engine's provider (GrapeCity.Licenses); this
    // assembly's own copy of that provider chain is in Copies.props.
    using ViewerLicenseProvider = GrapeCity.Licenses.ActiveReportsEngineLicenseProvider;
    using EngineLicenseProvider = GrapeCity.Licenses.ActiveReportsEngineLicenseProvider;

    /// <summary>
    /// The TemplatePart names match the constants below, which OnApplyTemplate passes to
    /// GetTemplateChild. A custom template must supply at least the ReportGrid part, because
    /// OnApplyTemplate subscribes to its SizeChanged without a null check. The size handlers also
    /// read the border, toolbar, splitter and primary view parts once the secondary row exists.
    /// </summary>
    [LicenseProvider(typeof(ViewerLicenseProvider))]
    [ToolboxItem(true)]
    [System.Drawing.ToolboxBitmap(typeof(WpfResources), "GrapeCity.ActiveReports.Viewer.Wpf.Viewer.bmp")]
    [ResourceDescription("Desc_Viewer")]
    [TemplatePart(Name = Viewer.SidebarPanel, Type = typeof(TabControl))]
    [TemplatePart(Name = Viewer.TocPanel, Type = typeof(TocPanel))]
    [TemplatePart(Name = Viewer.ThumbnailPanel, Type = typeof(View.ThumbnailPanel))]
    [TemplatePart(Name = Viewer.ViewerBorder, Type = typeof(Border))]
    [TemplatePart(Name = Viewer.Toolbar, Type = typeof(View.MainToolbar))]
    [TemplatePart(Name = Viewer.ReportGrid, Type = typeof(Grid))]
    [TemplatePart(Name = Viewer.SecondaryViewRow, Type = typeof(RowDefinition))]
    [TemplatePart(Name = Viewer.SecondaryView, Type = typeof(View.ReportViewer))]
    [TemplatePart(Name = Viewer.ViewSplitter, Type = typeof(GridSplitter))]
    [TemplatePart(Name = Viewer.PrimaryView, Type = typeof(View.ReportViewer))]
    public class Viewer : Control, IDisposable
    {
        /// <summary>
        /// These part names must stay equal to the x:Name values in the control template. If a name
        /// differs, GetTemplateChild returns null for that part, and the field that depends on it
        /// stays null.
        /// </summary>
        private const string SidebarPanel = "Sidebar";
        private const string TocPanel = "TocPanel";
        private const string ThumbnailPanel = "ThumbnailPanel";
        private const string ViewerBorder = "ViewerBorder";
        private const string Toolbar = "Toolbar";
        private const string ReportGrid = "ReportGrid";
        private const string SecondaryViewRow = "SecondaryViewRow";
        private const string SecondaryView = "SecondaryView";
        private const string ViewSplitter = "ViewSplitter";
        private const string PrimaryView = "PrimaryView";
        /// <summary>
        /// Collects the subscriptions returned by the model Listen calls in the constructor, so
        /// Dispose can detach every listener together.
        /// </summary>
        private readonly DisposablesCollection _disposables = new DisposablesCollection();
        private readonly ViewerViewModel _viewerViewModel;
        private readonly ViewerModel _viewerModel;
        private readonly ViewerApplicationContext _context;
        private readonly Sidebar _sidebarApi;
        private TabControl _sidebarPanel;
        private View.TocPanel _tocPanel;
        private GrapeCity.ActiveReports.Viewer.Wpf.View.ThumbnailPanel _thumbnailPanel;
        private Border _viewerBorder;
        private View.MainToolbar _toolbar;
        private Grid _reportGrid;
        private RowDefinition _secondaryRow;
        private View.ReportViewer _secondary;
        private GridSplitter _viewSplitter;
        private View.ReportViewer _primary;
        private readonly ViewerApi _api;
        private readonly LicenseLevel _licenseLevel;
        /// <summary>
        /// Set only around writes that copy the model's zoom into the Zoom property, so OnZoom
        /// returns early instead of writing the same value back into the pane.
        /// </summary>
        private bool _internalUpdate;
        /// <summary>
        /// Set when SplitView is turned on before the report grid has any height.
        /// OnReportGridSizeChanged then applies the half-height split on the first size change with
        /// a positive height, and clears the flag.
        /// </summary>
        private bool _forceSplitView;
        /// <summary>
        /// Set at the end of Dispose; it makes a second Dispose call a no-op and makes CanExport
        /// return false.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Records that RefreshReport was already raised for the current load, so
        /// RaiseLoadCompleted and RaiseErrorOccured raise it only when it has not fired yet, and
        /// then reset the flag for the next load.
        /// </summary>
        private bool _refreshCalled;
        /// <summary>
        /// Mirrors the AllowSplitter dependency property, so the size handlers can read the value
        /// directly; it starts true to match that property's default.
        /// </summary>
        private bool _allowSplitter = true;

        public Viewer()
        {
            // The license is validated only when an entry assembly exists and its name is not the
            // one excluded here. Otherwise _licenseLevel keeps its default value, which
            // LoadDocument(SectionDocument) and the document loaders then receive.
            var callingAssembly = Assembly.GetEntryAssembly();
            if (callingAssembly != null && callingAssembly.GetName().Name != "WpfSurface")
            {
                var license = LicenseManager.Validate(typeof(Viewer), this);
                if (license != null)
                {
                    // Only the derived level is kept, so the license object is disposed as soon as
                    // the level has been read.
                    _licenseLevel = GetLicenseLevel(license);
                    license.Dispose();
                }
            }

            // Points the style lookup at the Viewer type, so the theme's default style and its
            // template apply to this control.
            DefaultStyleKey = typeof(Viewer);

            // The construction order matters. The context is built from the model, the view model
            // needs both, and the API and sidebar objects need the view model and the context. The
            // WPF TOC view model replaces the default one before any of them can use it.
            _viewerModel = new ViewerModel { IsWpf = true };
            _viewerModel.AddActionHandler(new DocumentActionHandler(this));
            _context = ViewerApplicationContext.CreateViewerContext(_viewerModel);
            _viewerViewModel = new ViewerViewModel(_context, _viewerModel);
            _viewerViewModel.Sidebar.ReplaceTocViewModel(new GrapeCity.Viewer.Common.ViewModel.Wpf.TocViewModel(_viewerViewModel.Sidebar.Toc));
            _api = new ViewerApi(_viewerModel, _viewerViewModel, _context, () => { });
            _sidebarApi = new Sidebar(_viewerViewModel, _context.Context);

            // Loaded is hooked before the design-mode exit, so OnLoaded still runs in a designer;
            // there it only validates the license.
            Loaded += OnLoaded;

            // In design mode the constructor stops here, so no model listeners, hyperlink handler
            // or SizeChanged handler are attached.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            _disposables.Add(
                _viewerModel.Listen(m => m.Errors, () =>
                {
                    // Takes the most recent entry with Error severity, and raises ErrorOccured
                    // only when that entry carries an exception.
                    var error = _viewerModel.Errors.LastOrDefault(info => info.Severity == ErrorInfo.Level.Error);
                    if (error.Exception != null)
                    {
                        RaiseErrorOccured(error);
                    }
                }),
                _viewerModel.Listen(m => m.Report, r => r.LoadState, () =>
                {
                    // When the report fails to load, RefreshReport is raised here. That sets
                    // _refreshCalled, so the later ErrorOccured does not raise RefreshReport a
                    // second time.
                    if (_viewerModel.Report.LoadState == LoadState.Error) RaiseRefreshReport();
                }),
                _viewerModel.Listen(m => m.Document, () =>
                {
                    // The dashboard configuration runs on every document change, including a
                    // change to the null document. LoadCompleted is scheduled only for a real
                    // document, by handing RaiseLoadCompleted to ViewerApi.OnLoadCompleted
                    // together with the report.
                    ConfigureControlsByDashboardMode(_viewerModel.IsDashboard);
                    if ((object)_viewerModel.Document == DocumentModel.NullInstance)
                    {
                        return;
                    }

                    ViewerApi.OnLoadCompleted(_viewerModel.Report, RaiseLoadCompleted);
                }),
                _viewerModel.Listen(m => m.CurrentPane, r => r.ZoomMode, () =>
                {
                    // A change of zoom mode is copied into Zoom under _internalUpdate. The Zoom
                    // setter turns fit modes into -1 or -2, and OnZoom ignores the write, so the
                    // pane is not modified again.
                    _internalUpdate = true;
                    Zoom = (float)_viewerModel.CurrentPane.ZoomValue;
                    _internalUpdate = false;
                }),
                _viewerModel.Listen(m => m.ActiveSidebarPane, () => Sidebar.RaiseSelectedIndexChanged(this)),
                _viewerModel.Listen(m => m.IsPrimaryPaneSelected, () =>
                {
                    // Switching panes copies the newly selected pane's zoom into Zoom. The write
                    // goes through _context.Context.Send, like the other listeners below, so the
                    // dependency property is set inside that context.
                    _context.Context.Send(_ =>
                    {
                        _internalUpdate = true;
                        Zoom = (float)_viewerModel.CurrentPane.ZoomValue;
                        _internalUpdate = false;
                    }, null);
                }),
                _viewerModel.PrimaryPane.Listen(m => m.ZoomValue, () =>
                {
                    _context.Context.Send(_ =>
                    {
                        _internalUpdate = true;
                        if (_viewerModel.IsPrimaryPaneSelected)
                        {
                            Zoom = (float)_viewerModel.CurrentPane.ZoomValue;
                        }

                        _internalUpdate = false;
                    }, null);
                }),
                _viewerModel.SecondaryPane.Listen(m => m.ZoomValue, () =>
                {
                    _context.Context.Send(_ =>
                    {
                        _internalUpdate = true;
                        if (!_viewerModel.IsPrimaryPaneSelected)
                        {
                            Zoom = (float)_viewerModel.CurrentPane.ZoomValue;
                        }

                        _internalUpdate = false;
                    }, null);
                }),
                _viewerModel.Listen(m => m.IsPrimaryPaneSelected,
                    () => _context.Context.Send(_ => ViewType = _viewerModel.CurrentPane.ViewType, null)),
                _viewerModel.PrimaryPane.Listen(m => m.ViewType,
                    () => _context.Context.Send(_ =>
                    {
                        if (_viewerModel.IsPrimaryPaneSelected)
                        {
                            ViewType = _viewerModel.CurrentPane.ViewType;
                        }
                    }, null)),
                _viewerModel.SecondaryPane.Listen(m => m.ViewType,
                    () => _context.Context.Send(_ =>
                    {
                        if (!_viewerModel.IsPrimaryPaneSelected)
                        {
                            ViewType = _viewerModel.CurrentPane.ViewType;
                        }
                    }, null)),
                _viewerModel.Listen(m => m.IsPrimaryPaneSelected,
                    () => _context.Context.Send(_ => MultiplePageRows = _viewerModel.CurrentPane.RowsCount, null)),
                _viewerModel.PrimaryPane.Listen(m => m.RowsCount,
                    () => _context.Context.Send(_ =>
                    {
                        if (_viewerModel.IsPrimaryPaneSelected)
                        {
                            MultiplePageRows = _viewerModel.CurrentPane.RowsCount;
                        }
                    }, null)),
                _viewerModel.SecondaryPane.Listen(m => m.RowsCount,
                    () => _context.Context.Send(_ =>
                    {
                        if (!_viewerModel.IsPrimaryPaneSelected)
                        {
                            MultiplePageRows = _viewerModel.CurrentPane.RowsCount;
                        }
                    }, null)),
                _viewerModel.Listen(m => m.IsPrimaryPaneSelected,
                    () => _context.Context.Send(_ => MultiplePageCols = _viewerModel.CurrentPane.ColumnsCount, null)),
                _viewerModel.PrimaryPane.Listen(m => m.ColumnsCount,
                    () => _context.Context.Send(_ =>
                    {
                        if (_viewerModel.IsPrimaryPaneSelected)
                        {
                            MultiplePageCols = _viewerModel.CurrentPane.ColumnsCount;
                        }
                    }, null)),
                _viewerModel.SecondaryPane.Listen(m => m.ColumnsCount,
                    () => _context.Context.Send(_ =>
                    {
                        if (!_viewerModel.IsPrimaryPaneSelected)
                        {
                            MultiplePageCols = _viewerModel.CurrentPane.ColumnsCount;
                        }
                    }, null)),
                _viewerModel.Listen(m => m.IsPrimaryPaneSelected,
                    () => _context.Context.Send(_ => MouseMode = _viewerModel.CurrentPane.MouseMode, null)),
                _viewerModel.PrimaryPane.Listen(m => m.MouseMode,
                    () => _context.Context.Send(_ =>
                    {
                        if (_viewerModel.IsPrimaryPaneSelected)
                        {
                            MouseMode = _viewerModel.CurrentPane.MouseMode;
                        }
                    }, null)),
                _viewerModel.SecondaryPane.Listen(m => m.MouseMode,
                    () => _context.Context.Send(_ =>
                    {
                        if (!_viewerModel.IsPrimaryPaneSelected)
                        {
                            MouseMode = _viewerModel.CurrentPane.MouseMode;
                        }
                    }, null)),
                _viewerModel.Listen(m => m.IsPrimaryPaneSelected,
                    () => _context.Context.Send(_ => TargetView = _viewerModel.IsPrimaryPaneSelected ? TargetView.Primary : TargetView.Secondary, null)),
                _viewerModel.Listen(m => m.IsDashboard, () => _context.Context.Send(
                    _ => ConfigureControlsByDashboardMode(_viewerModel.IsDashboard), null)));

            // Only hyperlink actions are handled here; other actions return with args unchanged.
            // HyperLink subscribers can mark the click handled or replace the link, and the URL on
            // the action is then overwritten with the possibly changed HyperLink value.
            _viewerModel.OnAction = new DelegateCommand<GrapeCity.ActiveReports.Viewer.Win.GenericActionEventArgs>(
                args =>
                {
                    if (args.Action is not HyperlinkAction hyperlinkAction)
                    {
                        return;
                    }

                    var hyperLinkArgs = new GrapeCity.ActiveReports.Viewer.Win.HyperLinkEventArgs(args.Button, hyperlinkAction.Url);
                    RaiseHyperLink(hyperLinkArgs);
                    args.Handled = hyperLinkArgs.Handled;
                    hyperlinkAction.Url = hyperLinkArgs.HyperLink;
                });

            // Any resize of the whole control recomputes the limits of the secondary view row in
            // OnSizeChanged.
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Maps the license to a level. An unlicensed license gives None; a trial gives
        /// ProfessionalTrial or StandardTrial depending on the professional flag; a full license
        /// gives Professional or Standard in the same way.
        /// </summary>
        private static LicenseLevel GetLicenseLevel(License license)
        {
            if (!EngineLicenseProvider.IsLicensed(license)) return LicenseLevel.None;
            var proLicensed = EngineLicenseProvider.IsProLicensed(license);
            if (EngineLicenseProvider.IsTrial(license))
            {
                return proLicensed ? LicenseLevel.ProfessionalTrial : LicenseLevel.StandardTrial;
            }

            return proLicensed ? LicenseLevel.Professional : LicenseLevel.Standard;
        }

        /// <summary>
        /// Carries a document action to Action subscribers, who can set Cancel. PageNumber is -1
        /// when only an action is given, and 0 with the parameterless constructor, which also
        /// leaves Action null.
        /// </summary>
        public class ActionEventArgs : CancelEventArgs
        {
            private readonly int _pageNumber;
            private readonly IAction _action;

            public int PageNumber
            {
                get { return _pageNumber; }
            }

            public IAction Action
            {
                get { return _action; }
            }

            public ActionEventArgs()
            {
            }

            public ActionEventArgs(IAction action)
            {
                _action = action;
                _pageNumber = -1;
            }

            public ActionEventArgs(IAction action, int pageNumber)
            {
                _action = action;
                _pageNumber = pageNumber;
            }
        }

        public event EventHandler<ActionEventArgs> Action;

        /// <summary>
        /// Raises Action with the given sender. Derived viewers can override it to see every action
        /// before, or instead of, the subscribers.
        /// </summary>
        protected virtual void OnAction(object sender, ActionEventArgs e)
        {
            Action?.Invoke(sender, e);
        }

        /// <summary>
        /// Connects the model's action handling to the Action event. ProcessAction reports the
        /// subscribers' Cancel flag back to the model, and Drillthrough always returns false.
        /// </summary>
        private sealed class DocumentActionHandler : IActionHandler
        {
            private readonly Viewer _viewer;

            public DocumentActionHandler(Viewer viewer)
            {
                _viewer = viewer;
            }

            public bool ProcessAction(IAction action)
            {
                // The args are created without a page number, so subscribers see PageNumber -1.
                var args = new ActionEventArgs(action);
                _viewer.OnAction(_viewer, args);
                return args.Cancel;
            }

            public bool Drillthrough(DrillthroughAction action)
            {
                return false;
            }
        }

        public event GrapeCity.ActiveReports.Viewer.Win.HyperLinkEventHandler HyperLink;

        /// <summary>
        /// Returns without effect when nobody has subscribed, so args.Handled and the URL stay as
        /// the constructor's OnAction handler created them.
        /// </summary>
        private void RaiseHyperLink(GrapeCity.ActiveReports.Viewer.Win.HyperLinkEventArgs args)
        {
            if (HyperLink == null) return;
            HyperLink(this, args);
        }

        public event LoadCompletedEventHandler LoadCompleted;

        public event EventHandler RefreshReport;

        public event EventHandler<ErrorInfo> ErrorOccured;

        /// <summary>
        /// Makes sure RefreshReport comes before LoadCompleted once per load. If a load error
        /// already raised it, _refreshCalled skips it here; resetting the flag lets the next load
        /// raise it again.
        /// </summary>
        private void RaiseLoadCompleted()
        {
            if (!_refreshCalled) RaiseRefreshReport();
            _refreshCalled = false;
            LoadCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Follows the same once-per-load RefreshReport rule as RaiseLoadCompleted before it passes
        /// the error to subscribers.
        /// </summary>
        private void RaiseErrorOccured(ErrorInfo error)
        {
            if (!_refreshCalled) RaiseRefreshReport();
            _refreshCalled = false;
            ErrorOccured?.Invoke(this, error);
        }

        /// <summary>
        /// The flag is set even when RefreshReport has no subscribers, so the completion and error
        /// paths still skip raising it a second time.
        /// </summary>
        private void RaiseRefreshReport()
        {
            RefreshReport?.Invoke(this, EventArgs.Empty);
            _refreshCalled = true;
        }

        [DefaultValue(false)]
        [Browsable(false)]
        public bool AutoBackgroundColor
        {
            // Passes straight through to the model; Browsable(false) hides it from the property
            // grid.
            get => _viewerModel.AutoBackgroundColor;
            set => _viewerModel.AutoBackgroundColor = value;
        }

        public void HandleError(Exception ex)
        {
            // Passes the exception to the model's error handling. The constructor's Errors
            // listener raises ErrorOccured only for Error-severity entries that carry an
            // exception.
            _viewerModel.HandleError(ex);
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Validates the license again with the sender and disposes the license right away; the
            // result is not kept.
            var license = LicenseManager.Validate(typeof(Viewer), sender);
            license?.Dispose();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Keyboard shortcuts are bound only at run time and only once the control has loaded.
            ShortcutBindings.BindShortcuts(this, _viewerViewModel);

            // Source is read only here; its dependency property has no change callback, so setting
            // Source after the control has loaded does not start a load.
            if (Source != null)
            {
                LoadDocumentFromUri(Source, SourceFormat);
            }
        }

        public static readonly DependencyProperty PreviewPagesProperty = DependencyProperty.Register(
            "PreviewPages", typeof(int), typeof(Viewer), new PropertyMetadata(0, OnPreviewPages));

        private static void OnPreviewPages(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var pages = (int)e.NewValue;
            // Passes the page count to the API; a zero value is passed on in the same way.
            viewer._api.PreviewPages = pages;
        }

        [DefaultValue(0)]
        public int PreviewPages
        {
            get => (int)GetValue(PreviewPagesProperty);
            set => SetValue(PreviewPagesProperty, value);
        }

        public static readonly DependencyProperty AllowSplitterProperty = DependencyProperty.Register(
            "AllowSplitter", typeof(bool), typeof(Viewer), new PropertyMetadata((bool)true, OnAllowSplitter));

        /// <summary>
        /// Stores the flag and recomputes the row limits at once. Before the template is applied,
        /// OnReportGridSizeChanged returns early because _secondaryRow is still null.
        /// </summary>
        private static void OnAllowSplitter(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var value = (bool)e.NewValue;
            viewer._allowSplitter = value;
            viewer.OnReportGridSizeChanged(viewer._reportGrid, EventArgs.Empty);
        }

        [DefaultValue(true)]
        public bool AllowSplitter
        {
            get => (bool)GetValue(AllowSplitterProperty);
            set => SetValue(AllowSplitterProperty, value);
        }

        public static readonly DependencyProperty SplitViewProperty = DependencyProperty.Register(
            "SplitView", typeof(bool), typeof(Viewer), new PropertyMetadata((bool)false, OnSplitView));

        /// <summary>
        /// Turning the split on pins the secondary row to half of the grid's height, and turning it
        /// off pins it to 0. For example, a 600-high grid gives MinHeight = MaxHeight = Height =
        /// 300. When the template is missing or the grid has not been measured, newHeight stays 0
        /// and _forceSplitView defers the split to the next grid size change.
        /// </summary>
        private static void OnSplitView(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var value = (bool)e.NewValue;
            var newHeight = 0d;
            if (value && viewer._reportGrid != null)
            {
                newHeight = viewer._reportGrid.ActualHeight / 2;
            }

            viewer._forceSplitView = value && newHeight < double.Epsilon;

            if (viewer._reportGrid == null)
            {
                return;
            }

            viewer._secondaryRow.MinHeight = newHeight;
            viewer._secondaryRow.MaxHeight = newHeight;
            viewer._secondaryRow.Height = new GridLength(newHeight);
            // Forces a layout pass, so the secondary row's ActualHeight already has the new height
            // when OnReportGridSizeChanged reads it to pin the row while the splitter is not
            // allowed.
            viewer.UpdateLayout();
            viewer.OnReportGridSizeChanged(viewer._reportGrid, EventArgs.Empty);
        }

        [Browsable(false)]
        public bool GalleyMode
        {
            // Reads the galley state from the loaded report in the model.
            get { return _viewerModel.Report.GalleyMode; }
            set
            {
                if (((ICommand)_viewerViewModel.Toolbar.SetGalleyMode).CanExecute(null))
                {
                    ((ICommand)_viewerViewModel.Toolbar.SetGalleyMode).Execute(null);
                }
            }
        }
        
        /// <summary>
        /// In dashboard mode it runs the galley command if it can execute, switches to single-page
        /// view and sets a zoom factor of 1. Non-dashboard mode changes nothing here.
        /// </summary>
        private void SetDashboardViewMode(bool isDashboard)
        {
            if (isDashboard)
            {
                if (((ICommand)_viewerViewModel.Toolbar.SetGalleyMode).CanExecute(null))
                    ((ICommand)_viewerViewModel.Toolbar.SetGalleyMode).Execute(null);
                ViewType = ViewType.SinglePage;
                // ZoomMode is set to Percent before Zoom is assigned, because the Zoom setter
                // would turn 1 into -1 or -2 while the pane is still in a fit mode.
                _viewerModel.CurrentPane.ZoomMode = ZoomMode.Percent;
                Zoom = 1f;
            }
        }
        
        private void ConfigureControlsByDashboardMode(bool isDashboard)
        {
            SetDashboardViewMode(isDashboard);
            SetSecondaryViewByDashboardMode(isDashboard);
            if(isDashboard)
            {
                // Selecting the primary pane sets off the IsPrimaryPaneSelected listeners, which
                // copy that pane's zoom, view type, grid and mouse mode into the properties.
                _viewerModel.IsPrimaryPaneSelected = true;                
            }
        }
        
        private void SetSecondaryViewByDashboardMode(bool isDashboard)
        {
            // _secondaryRow is null until the template is applied; OnApplyTemplate applies the
            // dashboard mode again once the row exists.
            if (isDashboard && _secondaryRow != null)
            {
                _secondaryRow.Height = new GridLength(0);
            }
        }

        [DefaultValue(true)]
        [Browsable(false)]
        public bool AutoExecuteWithDefaultParams
        {
            // Passes straight through to the model, which decides whether a report with default
            // parameter values runs without a prompt.
            get => _viewerModel.AutoExecuteWithDefaultParams;
            set => _viewerModel.AutoExecuteWithDefaultParams = value;
        }

        [DefaultValue(false)]
        public bool SplitView
        {
            get => (bool)GetValue(SplitViewProperty);
            set => SetValue(SplitViewProperty, value);
        }

        internal static readonly DependencyProperty AnnotationDropDownVisibleProperty =
            DependencyProperty.Register("AnnotationDropDownVisible", typeof(bool), typeof(Viewer),
                new PropertyMetadata((bool)false, OnAnnotationDropDownVisible));

        private static void OnAnnotationDropDownVisible(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var value = (bool)e.NewValue;
            // Only the view model receives the value; the toolbar decides from it whether to show
            // the annotation drop-down.
            viewer._viewerViewModel.AnnotationDropDownVisible = value;
        }

        [DefaultValue(false)]
        internal bool AnnotationDropDownVisible
        {
            get => (bool)GetValue(AnnotationDropDownVisibleProperty);
            set => SetValue(AnnotationDropDownVisibleProperty, value);
        }

        internal static readonly DependencyProperty MouseModeButtonsVisibleProperty =
            DependencyProperty.Register("MouseModeButtonsVisible", typeof(bool), typeof(Viewer),
                new PropertyMetadata((bool)true, OnMouseModeButtonsVisible));

        private static void OnMouseModeButtonsVisible(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var value = (bool)e.NewValue;
            // Only the view model receives the value; the default true shows the mouse mode
            // buttons.
            viewer._viewerViewModel.MouseModeButtonsVisible = value;
        }

        [DefaultValue(true)]
        internal bool MouseModeButtonsVisible
        {
            get => (bool)GetValue(MouseModeButtonsVisibleProperty);
            set => SetValue(MouseModeButtonsVisibleProperty, value);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Viewer ReportViewer
        {
            // Returns the control itself, so code written against a ReportViewer member keeps
            // working.
            get { return this; }
        }

        [Browsable(false)]
        public GrapeCity.Viewer.Common.IHistoryApi History
        {
            get { return _viewerModel.History; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Sidebar Sidebar
        {
            get { return _sidebarApi; }
        }

        [Browsable(false)]
        public TocPanel TableOfContents
        {
            get { return _sidebarApi.TocPanel; }
        }

        [Browsable(false)]
        public int CurrentPage
        {
            // Converts the model's zero-based, nullable page index into a one-based number: index
            // 4 gives page 5, and no index gives 0. The setter maps 0 to no index and 3 to index
            // 2; negative numbers are not checked.
            get => _viewerModel.CurrentPane.CurrentPageIndex is { } index ? index + 1 : 0;
            set => _viewerModel.CurrentPane.CurrentPageIndex = value == 0 ? null : value - 1;
        }

        /// <summary>
        /// Zoom uses -1 for fit page and -2 for fit width; any positive value is a zoom factor
        /// stored as the pane's ZoomValue. The default is 1.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            "Zoom", typeof(float), typeof(Viewer), new PropertyMetadata(1f, OnZoom));

        private static void OnZoom(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var value = (float)e.NewValue;

            // Values copied from the model by the listeners are ignored here, so they do not flow
            // back into the pane.
            if (viewer._internalUpdate)
            {
                return;
            }

            var pane = viewer._viewerModel.CurrentPane;

            if (value == -1)
            {
                pane.ZoomMode = ZoomMode.FitPage;
            }
            else if (value == -2)
            {
                pane.ZoomMode = ZoomMode.FitWidth;
            }
            else if (value > 0)
            {
                // A positive value such as 1.5 sets Percent mode first and then stores 1.5 as
                // ZoomValue in the current pane.
                pane.ZoomMode = ZoomMode.Percent;
                pane.ZoomValue = value;
            }
            else
            {
                // Zero and negative values other than -1 and -2, such as -3, are rejected.
                throw new ArgumentOutOfRangeException(nameof(value));
            }
        }

        [DefaultValue(1f)]
        public float Zoom
        {
            get => (float)GetValue(ZoomProperty);
            set
            {
                // In a fit mode, the assigned value is replaced by that mode's code. Assigning 2
                // while the pane is in FitWidth stores -2, and OnZoom then sets FitWidth again.
                switch (_viewerModel.CurrentPane.ZoomMode)
                {
                    case ZoomMode.FitPage:
                        value = -1;
                        break;
                    case ZoomMode.FitWidth:
                        value = -2;
                        break;
                }

                SetValue(ZoomProperty, value);
            }
        }

        public static readonly DependencyProperty ViewTypeProperty = DependencyProperty.Register(
            "ViewType", typeof(ViewType), typeof(Viewer), new PropertyMetadata(ViewType.SinglePage, OnViewType));

        private static void OnViewType(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var viewType = (ViewType)e.NewValue;
            ((ICommand)viewer._viewerViewModel.Toolbar.SetViewType).Execute(new ViewTypeParameters(viewType,
                viewer._viewerModel.CurrentPane.RowsCount, viewer._viewerModel.CurrentPane.ColumnsCount));
        }

        public ViewType ViewType
        {
            get => (ViewType)GetValue(ViewTypeProperty);
            set => SetValue(ViewTypeProperty, value);
        }

        /// <summary>
        /// The ShouldSerialize and Reset methods follow the component model naming pattern, so
        /// designers write ViewType only when it differs from SinglePage, and reset it to
        /// SinglePage.
        /// </summary>
        private bool ShouldSerializeViewType() => (ViewType)GetValue(ViewTypeProperty) != ViewType.SinglePage;

        private void ResetViewType() => SetValue(ViewTypeProperty, ViewType.SinglePage);

        public static readonly DependencyProperty PagesBackColorProperty = DependencyProperty.Register(
            "PagesBackColor", typeof(Color), typeof(Viewer), new PropertyMetadata(SystemColors.AppWorkspaceColor, OnPagesBackColor));

        private static void OnPagesBackColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var backColor = (Color)e.NewValue;
            // WPF colors are converted to the model's color type before they are stored, as in the
            // other color properties below.
            viewer._viewerModel.PagesBackColor = backColor.ToColor();
        }

        public Color PagesBackColor
        {
            get => (Color)GetValue(PagesBackColorProperty);
            set => SetValue(PagesBackColorProperty, value);
        }

        public static readonly DependencyProperty ScrollbarEnabledProperty = DependencyProperty.Register(
            "ScrollbarEnabled", typeof(bool), typeof(Viewer), new PropertyMetadata(true, OnScrollbarEnabled));

        private static void OnScrollbarEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var enabled = (bool)e.NewValue;
            // Passes straight through to the model; the default true leaves the scroll bars
            // enabled.
            viewer._viewerModel.ScrollbarEnabled = enabled;
        }

        [DefaultValue(true)]
        public bool ScrollbarEnabled
        {
            get => (bool)GetValue(ScrollbarEnabledProperty);
            set => SetValue(ScrollbarEnabledProperty, value);
        }

        public static readonly DependencyProperty HyperlinkForeColorProperty = DependencyProperty.Register(
            "HyperlinkForeColor", typeof(Color), typeof(Viewer), new PropertyMetadata(Colors.Blue, OnHyperlinkForeColor));

        private static void OnHyperlinkForeColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var foreColor = (Color)e.NewValue;
            // Sets the model's hyperlink text color; the default is blue.
            viewer._viewerModel.HyperlinkForeColor = foreColor.ToColor();
        }

        public Color HyperlinkForeColor
        {
            get => (Color)GetValue(HyperlinkForeColorProperty);
            set => SetValue(HyperlinkForeColorProperty, value);
        }

        public static readonly DependencyProperty HyperlinkBackColorProperty = DependencyProperty.Register(
            "HyperlinkBackColor", typeof(Color), typeof(Viewer), new PropertyMetadata(Colors.Transparent, OnHyperlinkBackColor));

        private static void OnHyperlinkBackColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var backColor = (Color)e.NewValue;
            // Sets the model's hyperlink background; the default is transparent.
            viewer._viewerModel.HyperlinkBackColor = backColor.ToColor();
        }

        public Color HyperlinkBackColor
        {
            get => (Color)GetValue(HyperlinkBackColorProperty);
            set => SetValue(HyperlinkBackColorProperty, value);
        }

        public static readonly DependencyProperty HyperlinkUnderlineProperty = DependencyProperty.Register(
            "HyperlinkUnderline", typeof(bool), typeof(Viewer), new PropertyMetadata(true, OnHyperlinkUnderline));

        private static void OnHyperlinkUnderline(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var underline = (bool)e.NewValue;
            // Sets whether the model underlines hyperlinks; the default is true.
            viewer._viewerModel.HyperlinkUnderline = underline;
        }

        [DefaultValue(true)]
        public bool HyperlinkUnderline
        {
            get => (bool)GetValue(HyperlinkUnderlineProperty);
            set => SetValue(HyperlinkUnderlineProperty, value);
        }

        public static readonly DependencyProperty UseHyperlinkSettingsProperty = DependencyProperty.Register(
            "UseHyperlinkSettings", typeof(bool), typeof(Viewer), new PropertyMetadata(true, OnUseHyperlinkSettings));

        private static void OnUseHyperlinkSettings(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var use = (bool)e.NewValue;
            // Passes straight through to the model; the default is true.
            viewer._viewerModel.UseHyperlinkSettings = use;
        }

        [DefaultValue(true)]
        public bool UseHyperlinkSettings
        {
            get => (bool)GetValue(UseHyperlinkSettingsProperty);
            set => SetValue(UseHyperlinkSettingsProperty, value);
        }

        /// <summary>
        /// The property is registered under the name DesignPrintingSettings. Both
        /// DesignPrintingSettings and PrintingSettings read and write this one value, and every
        /// change is copied into the model.
        /// </summary>
        public static readonly DependencyProperty PrintingSettingsProperty = DependencyProperty.Register(
            "DesignPrintingSettings", typeof(DesignPrintingSettings), typeof(Viewer),
            new PropertyMetadata(DesignPrintingSettings.Default, OnPrintingSettings));

        private static void OnPrintingSettings(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var settings = (DesignPrintingSettings)e.NewValue;
            viewer._viewerModel.PrintingSettings = settings;
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("PrintingSettings")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(true)]
        public DesignPrintingSettings DesignPrintingSettings
        {
            get => (DesignPrintingSettings)GetValue(PrintingSettingsProperty);
            set => SetValue(PrintingSettingsProperty, value);
        }

        [Browsable(false)]
        public GrapeCity.Viewer.Common.PrintingSettings PrintingSettings
        {
            get => (DesignPrintingSettings)GetValue(PrintingSettingsProperty);
            // The given settings are cast to DesignPrintingSettings before they are stored, so
            // both properties always hold the same object.
            set => SetValue(PrintingSettingsProperty, (DesignPrintingSettings)value);
        }

        public static readonly DependencyProperty MultiplePageRowsProperty = DependencyProperty.Register(
            "MultiplePageRows", typeof(int), typeof(Viewer), new PropertyMetadata(2, OnMultiplePageRows));

        private static void OnMultiplePageRows(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var rowsCount = (int)e.NewValue;
            // Only the current pane receives the count, so the other pane keeps its own value
            // until it is selected and copied back.
            viewer._viewerModel.CurrentPane.RowsCount = rowsCount;
        }

        [DefaultValue(2)]
        public int MultiplePageRows
        {
            get => (int)GetValue(MultiplePageRowsProperty);
            set => SetValue(MultiplePageRowsProperty, value);
        }

        public static readonly DependencyProperty MultiplePageColsProperty = DependencyProperty.Register(
            "MultiplePageCols", typeof(int), typeof(Viewer), new PropertyMetadata(3, OnMultiplePageCols));

        private static void OnMultiplePageCols(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var colsCount = (int)e.NewValue;
            // As with rows, only the current pane receives the column count; the default is 3.
            viewer._viewerModel.CurrentPane.ColumnsCount = colsCount;
        }

        [DefaultValue(3)]
        public int MultiplePageCols
        {
            get => (int)GetValue(MultiplePageColsProperty);
            set => SetValue(MultiplePageColsProperty, value);
        }

        public static readonly DependencyProperty RepositionPageProperty = DependencyProperty.Register(
            "RepositionPage", typeof(bool), typeof(Viewer), new PropertyMetadata(false, OnRepositionPage));

        private static void OnRepositionPage(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var use = (bool)e.NewValue;
            // Passes straight through to the model; the default is false.
            viewer._viewerModel.RepositionPage = use;
        }

        [DefaultValue(false)]
        public bool RepositionPage
        {
            get => (bool)GetValue(RepositionPageProperty);
            set => SetValue(RepositionPageProperty, value);
        }

        public static readonly DependencyProperty SearchResultsForeColorProperty = DependencyProperty.Register(
            "SearchResultsForeColor", typeof(Color), typeof(Viewer),
            new PropertyMetadata(GrapeCity.Viewer.Common.Color.FromArgb(128, GrapeCity.Viewer.Common.Color.DarkBlue).ToWpfSystem(), OnSearchResultsForeColor));

        private static void OnSearchResultsForeColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var backColor = (Color)e.NewValue;
            viewer._viewerModel.SearchResultForeColor = backColor.ToColor();
        }

        public Color SearchResultsForeColor
        {
            get => (Color)GetValue(SearchResultsForeColorProperty);
            set => SetValue(SearchResultsForeColorProperty, value);
        }

        public static readonly DependencyProperty SearchResultsBackColorProperty = DependencyProperty.Register(
            "SearchResultsBackColor", typeof(Color), typeof(Viewer),
            new PropertyMetadata(GrapeCity.Viewer.Common.Color.FromArgb(128, GrapeCity.Viewer.Common.Color.Blue).ToWpfSystem(), OnSearchResultsBackColor));

        private static void OnSearchResultsBackColor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var backColor = (Color)e.NewValue;
            viewer._viewerModel.SearchResultBackColor = backColor.ToColor();
        }

        public Color SearchResultsBackColor
        {
            get => (Color)GetValue(SearchResultsBackColorProperty);
            set => SetValue(SearchResultsBackColorProperty, value);
        }

        public static readonly DependencyProperty TargetViewProperty = DependencyProperty.Register(
            "TargetView", typeof(TargetView), typeof(Viewer), new PropertyMetadata(TargetView.Primary, OnTargetView));

        /// <summary>
        /// Marks the chosen pane active in the model. The IsPrimaryPaneSelected listener then
        /// mirrors the selection back into TargetView and the other pane properties.
        /// </summary>
        private static void OnTargetView(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var value = (TargetView)e.NewValue;
            switch (value)
            {
                case TargetView.Primary:
                    viewer._viewerModel.PrimaryPane.IsActive = true;
                    return;
                case TargetView.Secondary:
                    viewer._viewerModel.SecondaryPane.IsActive = true;
                    return;
                default:
                    // Only Primary and Secondary are accepted; any other enum value throws.
                    throw new ArgumentOutOfRangeException(nameof(value));
            }
        }

        [DefaultValue(TargetView.Primary)]
        public TargetView TargetView
        {
            get => (TargetView)GetValue(TargetViewProperty);
            set => SetValue(TargetViewProperty, value);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty PageOffsetProperty = DependencyProperty.Register(
            "PageOffset", typeof(Point), typeof(Viewer), new PropertyMetadata(default(Point), OnPageOffset));

        private static void OnPageOffset(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var pageOffset = (Point)e.NewValue;
            // The WPF point is converted and applied to the current pane only.
            viewer._viewerModel.CurrentPane.PageOffset = pageOffset.ToPoint();
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Point PageOffset
        {
            get => (Point)GetValue(PageOffsetProperty);
            set => SetValue(PageOffsetProperty, value);
        }

        /// <summary>
        /// Registered without metadata, so the default is null and changes have no callback;
        /// OnLoaded is the only place that reads it.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(Uri), typeof(Viewer));

        public Uri Source
        {
            get => (Uri)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// A null format, the default, makes LoadDocumentFromUri detect the format from the file
        /// extension in the URI.
        /// </summary>
        public static readonly DependencyProperty SourceFormatProperty = DependencyProperty.Register(
            "SourceFormat", typeof(DocumentFormat?), typeof(Viewer));

        public DocumentFormat? SourceFormat
        {
            get => (DocumentFormat?)GetValue(SourceFormatProperty);
            set => SetValue(SourceFormatProperty, value);
        }

        internal static readonly DependencyProperty MouseModeProperty =
            DependencyProperty.Register("MouseMode", typeof(MouseMode), typeof(Viewer),
                new PropertyMetadata(MouseMode.Default, OnMouseMode));

        private static void OnMouseMode(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (Viewer)d;
            var mode = (MouseMode)e.NewValue;
            // Only the current pane receives the mode; the listeners copy the selected pane's mode
            // back into this property.
            viewer._viewerModel.CurrentPane.MouseMode = mode;
        }

        [DefaultValue(MouseMode.Default)]
        internal MouseMode MouseMode
        {
            get => (MouseMode)GetValue(MouseModeProperty);
            set => SetValue(MouseModeProperty, value);
        }
        
        public override void OnApplyTemplate()
        {
            // The view model becomes the DataContext before the base call and the part lookups, so
            // the bindings in the template resolve against it.
            DataContext = _viewerViewModel;

            base.OnApplyTemplate();
            _sidebarPanel = GetTemplateChild(SidebarPanel) as TabControl;
            _tocPanel = GetTemplateChild(TocPanel) as View.TocPanel;
            _thumbnailPanel = GetTemplateChild(ThumbnailPanel) as GrapeCity.ActiveReports.Viewer.Wpf.View.ThumbnailPanel;
            _viewerBorder = GetTemplateChild(ViewerBorder) as Border;
            _toolbar = GetTemplateChild(Toolbar) as View.MainToolbar;
            _reportGrid = GetTemplateChild(ReportGrid) as Grid;
            _secondaryRow = GetTemplateChild(SecondaryViewRow) as RowDefinition;
            _secondary = GetTemplateChild(SecondaryView) as View.ReportViewer;
            _viewSplitter = GetTemplateChild(ViewSplitter) as GridSplitter;
            _primary = GetTemplateChild(PrimaryView) as View.ReportViewer;
            // The grid's own size changes drive the splitter limits in OnReportGridSizeChanged.
            _reportGrid.SizeChanged += OnReportGridSizeChanged;
            // Reapplies the dashboard collapse now that _secondaryRow exists, because a document
            // loaded before the template could not collapse the row.
            SetSecondaryViewByDashboardMode(_viewerModel.IsDashboard);

            // Hands the template's TOC panel to the sidebar API; it is null if the template has no
            // TocPanel part.
            _sidebarApi.TocView = _tocPanel;
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            if (_secondaryRow == null)
                return;

            // The space left for the secondary row is the control height minus the border's
            // vertical padding and margin, the toolbar, the splitter and the primary view, and
            // never less than 0. For example, 800 - 4 (padding) - 0 (margin) - 40 - 5 - 400 leaves
            // 351.
            var maxHeight = Math.Max(
                0,
                ActualHeight - _viewerBorder.Padding.Bottom - _viewerBorder.Padding.Top -
                _viewerBorder.Margin.Bottom - _viewerBorder.Margin.Top - _toolbar.ActualHeight -
                _viewSplitter.ActualHeight - _primary.ActualHeight);
            // Without the splitter, the row is pinned to its current height, capped at the free
            // space. With the splitter, it may be dragged anywhere from 0 up to that space.
            if (!_allowSplitter)
            {
                var height = Math.Min(_secondaryRow.ActualHeight, maxHeight);
                _secondaryRow.MinHeight = height;
                _secondaryRow.MaxHeight = height;
            }
            else
            {
                _secondaryRow.MinHeight = 0;
                _secondaryRow.MaxHeight = maxHeight;
            }
        }

        private void OnReportGridSizeChanged(object sender, EventArgs e)
        {
            if (_secondaryRow == null)
                return;
            // The secondary row may take the whole grid except the splitter: a 600-high grid with
            // a 5-high splitter allows 595.
            var maxHeight = Math.Max(0, _reportGrid.ActualHeight - _viewSplitter.ActualHeight);
            // Applies the half-height split deferred by OnSplitView. It waits until the grid
            // reports a positive height, so the flag stays set on a size change that still reports
            // 0.
            if (_forceSplitView)
            {
                var height = _reportGrid.ActualHeight / 2;
                if (height > 0)
                {
                    _secondaryRow.MinHeight = height;
                    _secondaryRow.MaxHeight = height;
                    _secondaryRow.Height = new GridLength(height);
                    // The layout is updated before the limits below read the secondary row's
                    // ActualHeight, so the pinned height is the new half height.
                    UpdateLayout();
                    _forceSplitView = false;
                }
            }

            if (!_allowSplitter)
            {
                var height = Math.Min(_secondaryRow.ActualHeight, maxHeight);
                _secondaryRow.MinHeight = height;
                _secondaryRow.MaxHeight = height;
            }
            else
            {
                _secondaryRow.MinHeight = 0;
                _secondaryRow.MaxHeight = maxHeight;
            }
        }

        public SectionDocument Document
        {
            // The section document comes from the API; this class does not keep it.
            get { return _api.Document; }
        }

        internal ViewerViewModel ViewModel
        {
            get { return _viewerViewModel; }
        }

        internal TabControl SidebarPanelInternal
        {
            get { return _sidebarPanel; }
        }

        internal View.ThumbnailPanel ThumbnailPanelInternal
        {
            get { return _thumbnailPanel; }
        }

        internal ViewerModel ViewerModel
        {
            get { return _viewerModel; }
        }

        internal View.ReportViewer PrimaryInternal
        {
            get { return _primary; }
        }

        internal View.ReportViewer SecondaryInternal
        {
            get { return _secondary; }
        }

        internal int GetPageCount()
        {
            // Returns -1 when the model's document does not know its page count yet.
            return _viewerModel.Document.PageCount ?? -1;
        }

        public void Dispose()
        {
            // Returns at once on repeated calls; the flag is set only after every step below has
            // run.
            if (_isDisposed) return;
            _api.Dispose();
            _sidebarApi.Dispose();
            _disposables.Dispose();
            if (_viewerViewModel != null)
            {
                _viewerViewModel.Dispose();
            }

            // Also disposes every element in the visual tree that implements IDisposable, for
            // example the report views, but not the viewer itself, which would call this method
            // again.
            foreach (var child in this.GetAllVisualChildrenAndSelf<DependencyObject>())
            {
                if (child is IDisposable && child != this)
                {
                    ((IDisposable)child).Dispose();
                }
            }

            _isDisposed = true;
        }

        public void SetParametersValues(IEnumerable<IParameter> parameters)
        {
            // Passes the parameter values straight to the model.
            _viewerModel.SetParameters(parameters);
        }

        public bool Print(bool showPrintDialog)
        {
            // This overload and the next one default to showing the progress dialog and to
            // printing on a separate thread.
            return Print(showPrintDialog, true, true);
        }

        public bool Print(bool showPrintDialog, bool showPrintProgressDialog)
        {
            return Print(showPrintDialog, showPrintProgressDialog, true);
        }

        public bool Print(bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
        {
            // Printing is refused while a report exists and has not finished loading. When no
            // report is set, the check passes and the print service decides.
            if (_viewerModel != null && _viewerModel.Report != null &&
                _viewerModel.Report.LoadState != LoadState.Completed)
            {
                throw new InvalidOperationException(WpfResources.PrintInvalidOperation);
            }

            var service = _context.ServiceContainer.GetService<GrapeCity.Viewer.Common.IPrintService>();
            // The result is false when there is no print service or it cannot print; the
            // short-circuit then skips the Print call.
            var r = _viewerModel != null && service != null && service.CanPrint && service.Print(_viewerModel.Document,
                _viewerModel.Report, _context, showPrintDialog, showPrintProgressDialog, usePrintingThread);
            return r;
        }

        public bool Print(GrapeCity.Viewer.Common.PrintingSettings settings)
        {
            // Same load-state check as the other Print overload, but the printing settings are
            // passed to the service directly.
            if (_viewerModel != null && _viewerModel.Report != null &&
                _viewerModel.Report.LoadState != LoadState.Completed)
            {
                throw new InvalidOperationException(WpfResources.PrintInvalidOperation);
            }

            var service = _context.ServiceContainer.GetService<GrapeCity.Viewer.Common.IPrintService>();
            var r = _viewerModel != null && service != null && service.CanPrint &&
                    service.Print(_viewerModel.Document, _viewerModel.Report, _context, settings);
            return r;
        }

        /// <summary>
        /// Declared async void, so the callers cannot await it. Every failure is caught below and
        /// reported through the model instead of being thrown.
        /// </summary>
        private async void LoadDocumentFromUri(Uri uri, DocumentFormat? format = null)
        {
            if (format == null)
            {
                // Without a format, the text after the last dot of the original URI string is
                // handed to DetectDocumentFormat. For example, "Reports/Sales.rdlx" passes
                // ".rdlx"; when no dot is found or the extension is not recognised, Rdlx is used.
                var documentFormat = DocumentFormat.Rdlx;
                var uriString = uri.OriginalString;
                if (!string.IsNullOrEmpty(uriString))
                {
                    var indexOfDot = uriString.LastIndexOf(".");
                    if (indexOfDot != -1)
                    {
                        var docFormat =
                            GrapeCity.Viewer.WinformsSpecific.FileDocumentLoader.DetectDocumentFormat(
                                uriString.Substring(indexOfDot));
                        if (docFormat.HasValue)
                        {
                            documentFormat = docFormat.Value;
                        }
                    }
                }

                format = documentFormat;
            }

            // The wait message is turned on before the download or file read. On success, the next
            // step is LoadDocument; the catch block turns it off again before reporting the error.
            _viewerModel.ShowWaitMessage = true;
            try
            {
                var memoryStream = new MemoryStream();
                if (uri.IsAbsoluteUri && string.Compare(uri.Scheme, PackUriHelper.UriSchemePack, StringComparison.Ordinal) == 0 && PackUriHelper.GetPackageUri(uri).ToString() == "siteoforigin:///")
                {
                    var appDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                    var partUri = PackUriHelper.GetPartUri(uri).ToString();
                    if (partUri.StartsWith("/"))
                    {
                        partUri = partUri.Substring(1);
                    }
                    var dataFileSystemPath = "file://" + Path.Combine(appDir, partUri);

                    uri = new Uri(dataFileSystemPath);
                }

                // A relative path with a leading slash would resolve to the root of the current
                // drive, so the slash is removed and the path resolves against the current
                // directory.
                if (!uri.IsAbsoluteUri && uri.OriginalString.StartsWith("/"))
                {
                    uri = new Uri(uri.OriginalString.Substring(1), UriKind.Relative);
                }

                // The download or file read runs on a thread-pool thread, so blocking there does
                // not freeze the UI. The await resumes on the captured context before the document
                // is loaded.
                await Task.Run(() =>
                {
                    // Absolute non-file URIs go through HttpClient; file URIs, including converted
                    // ones, and relative URIs are read directly as files.
                    if (uri.IsAbsoluteUri && !uri.IsFile)
                    {
                        using (var client = new HttpClient())
                        using (var stream = client.GetStreamAsync(uri).GetAwaiter().GetResult())
                        {
                            stream.CopyTo(memoryStream);
                        }
                    }
                    else
                    {
                        using (var fileStream = File.OpenRead(uri.IsAbsoluteUri ? uri.LocalPath : uri.ToString()))
                        {
                            fileStream.CopyTo(memoryStream);
                        }
                    }
                });

                // Copying left the stream positioned at its end, so it is rewound before the
                // loader reads it.
                memoryStream.Seek(0, SeekOrigin.Begin);

                LoadDocument(memoryStream, format.Value);
            }
            catch (Exception ex)
            {
                _viewerModel.ShowWaitMessage = false;
                _viewerModel.HandleError(ex);
            }
        }

        public void LoadDocument(Stream stream, DocumentFormat format)
        {
            // The stream is wrapped in a loader with the license level that the constructor found.
            LoadDocument(new GrapeCity.Viewer.Common.StreamDocumentLoader(stream, format, _licenseLevel));
        }

        public void LoadDocument(string filePath)
        {
            // The path is wrapped in a FileInfo for a loader that also gets the license level.
            LoadDocument(new GrapeCity.Viewer.WinformsSpecific.FileDocumentLoader(new FileInfo(filePath),
                _licenseLevel));
        }

        public void LoadDocument(GrapeCity.Viewer.Common.IDocumentLoader parameter)
        {
            // The other overloads end here or in the API's matching overloads.
            _api.LoadDocument(parameter);
        }

        public void LoadDocument(PageDocument pageDocument)
        {
            _api.LoadDocument(pageDocument);
        }

        public void LoadDocument(PageReport pageReport)
        {
            _api.LoadDocument(pageReport);
        }

        public void LoadDocument(SectionReport report)
        {
            _api.LoadDocument(report);
        }

        public void LoadDocument(SectionDocument document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            if (_licenseLevel != LicenseLevel.Standard && _licenseLevel != LicenseLevel.Professional)
            {
                foreach (GrapeCity.ActiveReports.Core.Document.Page page in document.Pages)
                {
                    page.PutCopyright(_licenseLevel == LicenseLevel.ProfessionalTrial);
                }
            }

            _api.LoadDocument(document);
        }

        public OpenedReport OpenedReport
        {
            // Returns the report that the view model currently holds as opened.
            get { return _viewerViewModel.OpenedReport; }
        }

        [Browsable(false)]
        public bool CanExport
        {
            get
            {
                // A disposed viewer never reports export as possible, even though the API objects
                // are still referenced.
                if (_isDisposed)
                {
                    return false;
                }

                // Export also needs a current page, so CurrentPage must be at least 1; without a
                // page index it is 0 and this returns false.
                return CurrentPage > 0 && _api.CanExport;
            }
        }

        public void Export(IDocumentExport filter, FileInfo file)
        {
            // An empty page range is passed through to the API; this overload and the stream one
            // below do the same.
            Export(filter, file, string.Empty);
        }

        public void Export(IDocumentExport filter, FileInfo file, string pageRange)
        {
            _api.Export(filter, file, pageRange);
        }

        public void Export(IDocumentExport filter, Stream stream)
        {
            Export(filter, stream, string.Empty);
        }

        public void Export(IDocumentExport filter, Stream stream, string pageRange)
        {
            _api.Export(filter, stream, pageRange);
        }

        public void Render(IRenderingExtension extension, StreamProvider streamProvider,
            NameValueCollection settings)
        {
            // Hands the rendering extension, stream provider and settings to the API without any
            // checks.
            _api.Render(extension, streamProvider, settings);
        }
    }
}
