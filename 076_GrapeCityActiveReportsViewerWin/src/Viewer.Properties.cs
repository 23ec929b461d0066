using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Export;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.Model.Interactivity;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.Viewer.WinformsSpecific;
using IO = System.IO;
using LicenseLevel = GrapeCity.ActiveReports.Extensibility.Rendering.Components.LicenseLevel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    public partial class Viewer
    {
        /// <summary>
        /// Create a new <see cref="Viewer"/> object.
        /// </summary>
        public Viewer()
        {
            // Panel2, the report area, gets tab index 0 so keyboard focus reaches the report
            // before the sidebar.
            InitializeComponent();
            displayAreaSplitContainer.Panel2.TabIndex = 0;
            displayAreaSplitContainer.Panel1.TabIndex = 1;
            // Starts unsplit; SplitView and dashboard mode rely on distance 0 meaning no secondary
            // pane.
            _reportPanesContainer.SplitterDistance = 0;
            this.Font = DefaultFontFactory.ApplicationDefaultFont;

            // Validation may throw for an invalid license; with a null result LicenseLevel keeps
            // its default value.
            System.ComponentModel.License license = LicenseManager.Validate(typeof(Viewer), this);
            if (license != null)
            {
                LicenseLevel = GetLicenseLevel(license);
                // Only the derived level is kept, so the license object is released at once.
                license.Dispose();
            }

            ColorsChanged += OnInvalidate;
            _viewerModel = new ViewerModel();
            _viewerModel.AddActionHandler(new DocumentActionHandler(this));
            _viewerModel.IsRunningInsideVisualStudio = () => RunningInsideVisualStudio;
            _viewerModel.IsWpf = false;

            _context = WindowsApplicationContext.CreateViewerContext(_viewerModel);
            _viewerViewModel = new ViewerViewModel(_context, _viewerModel);
            _primary = new ReportPaneView(_context, _viewerViewModel.PrimaryReportPane, this) { Dock = DockStyle.Fill };
            _secondary = new ReportPaneView(_context, _viewerViewModel.SecondaryReportPane, this) { Dock = DockStyle.Fill };
            _api = new ViewerApi(_viewerModel, _viewerViewModel, _context, RefreshToolbar);
            _sidebarApi = new Sidebar(_viewerViewModel, this, displayAreaSplitContainer);
            // The secondary pane goes in Panel1 and the primary in Panel2, so collapsing the
            // splitter to 0 leaves only the primary visible.
            _reportPanesContainer.Panel1.Controls.Add(_secondary);
            _reportPanesContainer.Panel2.Controls.Add(_primary);

            var mouseModeContextMenu = new MouseModeContextMenu(UITheme) { Name = "contextMenuStrip" };
            ContextMenuStrip = mouseModeContextMenu;
            var touchModeContextMenu = new TouchModeContextMenu() { Name = "_touchModeContextMenuStrip" };
            TouchContextMenuStrip = touchModeContextMenu;

            _sidebarView = new SidebarView(_viewerViewModel.Sidebar) { Dock = DockStyle.Fill };
            _findDialog = new FindDialogForm(_viewerModel.UITheme) { OwnerControl = this };
            _toolbarShortcutStorage = new ToolbarShortcutsStorage(_viewerViewModel.Toolbar);

            displayAreaSplitContainer.Panel1.Controls.Add(_sidebarView);

            displayAreaSplitContainer.Panel2.Controls.Add(_waitNotificationView);

            // The sidebar starts at its minimum width.
            _viewerViewModel.SidebarWidth = displayAreaSplitContainer.Panel1MinSize;
            this.CreateErrorPanel(_context, _viewerModel);

            this.Toolbar = new ViewerToolbar(this.mainToolstrip);
            this.TouchModeToolbar = new ViewerToolbar(this._touchModeToolstrip);
            
            // At design time only the toolstrip visibility is set up; no model listeners, bindings
            // or configuration reading happen.
            if (DesignMode)
            {
                SwitchTouchMode();
                return;
            }

            _viewerModel.Listen(m => m.Document, d => d.HighlightSearchResult, () =>
            {
                _errorPanel.Visible = false;
                _primary.Invalidate();
                _secondary.Invalidate();
            });

            this.mainToolstrip.BindToModel(_viewerViewModel.Toolbar, this.IsTouchSupported, _viewerModel);
            _touchModeToolstrip.BindToModel(_viewerViewModel.Toolbar, this.IsTouchSupported);
            mouseModeContextMenu.BindToModel(this._viewerViewModel.Toolbar);
            touchModeContextMenu.BindToModel(this._viewerViewModel.Toolbar);

            _bindings.Add(_viewerViewModel.Bind(p => p.SidebarCollapsed, displayAreaSplitContainer,
                (sc, b) => {
                    sc.Panel1Collapsed = b;
                }));

            _findDialog.BindToModel(_viewerViewModel.FindDialog);
            _bindings.Add(displayAreaSplitContainer.TwoWayBind(_viewerViewModel, m => m.SidebarWidth,
            (m, w) => {
                m.SidebarWidth = w;
            }, new SplitContainerAdapter(displayAreaSplitContainer)));
            // Only the most recent Error-severity entry with an exception shows the panel and
            // raises ErrorOccured; warnings or entries without an exception are ignored.
            Listen(_viewerModel, m => m.Errors, () =>
            {
                // LastOrDefault returns the default when none match, and error.Exception is read
                // directly, so an empty or warning-only list relies on that default having a
                // readable Exception.
                var error = _viewerModel.Errors.LastOrDefault(info => info.Severity == ErrorInfo.Level.Error);
                if (error.Exception != null)
                {
                    _errorPanel.ShowError();
                    RaiseErrorOccurred(error);
                }
            });
            Listen(_viewerModel, m => m.ShowWaitMessage, () =>
            {
                _waitNotificationView.Visible = _viewerModel.ShowWaitMessage;
                if (_viewerModel.ShowWaitMessage)
                {
                    _waitNotificationView.BringToFront();
                }
            });
            // Entering Loading raises RefreshReport and sets the flag, so the later LoadCompleted
            // or error does not raise a second refresh.
            Listen(_viewerModel, m => m.Report, r => r.LoadState, () =>
            {
                if (_viewerModel.Report.LoadState == LoadState.InProgress)
                {
                    RaiseRefreshReport();
                }
            });

            _viewerModel.Listen(m => m.IsDashboard, () =>
            {
                this.ConfigureControlsByDashboardMode(_viewerModel.IsDashboard);
            });

            // Every document change reapplies dashboard layout; LoadCompleted is skipped for the
            // null document used when nothing is loaded.
            Listen(_viewerModel, m => m.Document, () =>
            {
                this.ConfigureControlsByDashboardMode(_viewerModel.IsDashboard);
                if (_viewerModel.Document == DocumentModel.NullInstance) { return; }
                ViewerApi.OnLoadCompleted(_viewerModel.Report, RaiseLoadCompleted);
            });

            // Holds the search-result subscription of the current document so it can be dropped
            // when the document changes; this token is not in _bindings and survives Unsubscribe.
            IDisposable token = null;

            Listen(_viewerModel, m => m.Document, () =>
            {
                token?.Dispose();
                token = _viewerModel.Document.Listen(m => m.NotifySearchResult, () =>
                {
                    RaiseFind(_viewerModel.Document.NotifySearchResult);
                });
            });

            // Only hyperlink actions reach the HyperLink event; its Handled flag is copied back so
            // the model can skip its default navigation.
            _viewerModel.OnAction = new DelegateCommand<GenericActionEventArgs>(args =>
            {
                if (args.Action is HyperlinkAction hyperlinkAction)
                {
                    RaiseHyperLink(args.Button, hyperlinkAction.Url, out bool isHandled);
                    args.Handled = isHandled;
                }
            });

            Listen(_viewerModel, m => m.CurrentPane, r => r.ZoomValue, () =>
            {
                RaiseZoomChanged(_viewerModel.CurrentPane.ZoomValue);
            });

            Listen(_viewerModel, m => m.ThumbZoomValue, () =>
            {
                this.Sidebar.ThumbnailsPanel.RaiseZoomChanged(_viewerModel.ThumbZoomValue);
            });

            Listen(_viewerModel, m => m.ActiveSidebarPane, this.RaiseTableOfContentsSelectedIndexChanged);
            Listen(_viewerModel, m => m.ActiveSidebarPane, () => { Sidebar.RaiseSelectedIndexChanged(this); });
            
            Listen(_viewerModel, m => m.TouchMode, SwitchTouchMode);
            Listen(_viewerModel, m => m.UITheme, SwitchUITheme);
            
            // The newer key wins when non-empty, otherwise the legacy key is read; a missing or
            // unparsable value leaves dialogStyle at the enum default because TryParse overwrites
            // it on failure.
            IConfigurationManager configurationManager = new ReportingConfiguration(new DefaultConfigurationProvider());
            PrintDialogStyle dialogStyle = PrintDialogStyle.Advanced;
            Enum.TryParse(!string.IsNullOrEmpty(configurationManager.Settings[newPrintDialogStyleKey]) ? configurationManager.Settings[newPrintDialogStyleKey] : configurationManager.Settings[legacyPrintDialogStyleKey], out dialogStyle);
            switch (dialogStyle)
            {
                case PrintDialogStyle.Standard:
                    // Flags are OR-ed into the existing settings, so constructing the viewer only
                    // adds a dialog style and never clears other print flags.
                    this.PrintingSettings |= PrintingSettings.UseStandardDialog;
                    break;
                case PrintDialogStyle.XpStyle:
                    this.PrintingSettings |= PrintingSettings.UseXpStyleDialog;
                    break;
                case PrintDialogStyle.Advanced:
                    break;
            }

            // Applied last so touch mode and theme reflect the model's current values after every
            // listener is registered.
            this.SwitchTouchMode();
            this.SwitchUITheme();
        }

        private readonly List<IDisposable> _bindings = new List<IDisposable>();
        private readonly WaitNotificationView _waitNotificationView = new WaitNotificationView();

        private void Listen<TModel1, TModel2, TValue>(
            TModel1 model,
            System.Linq.Expressions.Expression<Func<TModel1, TModel2>> getter1, System.Linq.Expressions.Expression<Func<TModel2, TValue>> getter2,
            Action action)
            where TModel1 : class, System.ComponentModel.INotifyPropertyChanged
            where TModel2 : class, System.ComponentModel.INotifyPropertyChanged
        {
            _bindings.Add(model.Listen(getter1, getter2, action));
        }

        private void Listen<TModel, TValue>(
            TModel model,
            System.Linq.Expressions.Expression<Func<TModel, TValue>> getter1,
            Action action)
            where TModel : System.ComponentModel.INotifyPropertyChanged
        {
            _bindings.Add(model.Listen(getter1, action));
        }

        /// <summary>
        /// Handle a <see cref="Exception"/>.
        /// </summary>
        /// <param name="ex"></param>
        public void HandleError(Exception ex)
        {
            _viewerModel.HandleError(ex);
        }

        /// <summary>
        /// Get available shortcuts.
        /// </summary>
        /// <returns>List of <see cref="ViewerShortcut"/> objects.</returns>
        public IEnumerable<ViewerShortcut> GetShortcutCommands()
        {
            // Kept only as a guard; the field is readonly and set in the constructor.
            if (_toolbarShortcutStorage == null)
                throw new ArgumentNullException("_toolbarShortcutStorage");

            return _toolbarShortcutStorage.GetViewerShortcuts();
        }

        /// <summary>
        /// Enables or disables the <paramref name="viewerCommand"/>. Enabled command processed by Viewer.
        /// </summary>
        /// <param name="viewerCommand">The other <see cref="ViewerCommand"/>.</param>
        /// <param name="state">The command state.</param>
        public void SetShortcutCommandState(ViewerCommand viewerCommand, bool state)
        {
            if (_toolbarShortcutStorage == null)
                throw new ArgumentNullException("_toolbarShortcutStorage");

            _toolbarShortcutStorage.EnableShortcutCommand(viewerCommand, state);
        }

        /// <summary>
        /// Cancel report rendering.
        /// </summary>
        public void CancelRender()
        {
            _viewerModel.CancelRender();
        }

        /// <summary>
        /// ShowFindDialog.
        /// </summary>
        public void ShowFindDialog()
        {
            if (_viewerViewModel.Toolbar.IsUIEnabled)
            {
                if (!_viewerViewModel.FindDialog.IsVisible)
                {
                    _viewerViewModel.FindDialog.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Prints a report document using Print dialog.
        /// </summary>
        /// <param name="showPrintDialog">True if print dialog should be shown; False otherwise.</param>
        /// <returns>True if the report document printed; False otherwise.</returns>
        public bool Print(bool showPrintDialog)
        {
            return Print(showPrintDialog, true);
        }

        /// <summary>
        /// Prints a report document using Print or PrintProgress dialog.
        /// </summary>
        /// <param name="showPrintDialog">True if print dialog should be shown; False otherwise.</param>
        /// <param name="showPrintProgressDialog">True if print progress dialog should be shown; False otherwise.</param>
        /// <returns>True if the report document printed; False otherwise.</returns>
        public bool Print(bool showPrintDialog, bool showPrintProgressDialog)
        {
            return Print(showPrintDialog, showPrintProgressDialog, true);
        }

        /// <summary>
        /// Prints a report document using Print or PrintProgress dialog.
        /// </summary>
        /// <param name="showPrintDialog">True if print dialog should be shown; False otherwise.</param>
        /// <param name="showPrintProgressDialog">True if print progress dialog should be shown; False otherwise.</param>
        /// <param name="usePrintingThread">True if execute the printing process into separate thread; False otherwise.</param>
        /// <returns>True if the report document printed; False otherwise.</returns>
        public bool Print(bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread)
        {
            // Printing while a report is still loading or failed throws; with no report at all the
            // check is skipped and the print service decides.
            if (_viewerModel != null && _viewerModel.Report != null && _viewerModel.Report.LoadState != LoadState.Completed)
            {
                throw new InvalidOperationException(Properties.Resources.PrintInvalidOperation);
            }
            var print = _context.ServiceContainer.GetService<IPrintService>();
            return _viewerModel != null && print != null && print.CanPrint && print.Print(_viewerModel.Document, _viewerModel.Report, _context, showPrintDialog, showPrintProgressDialog, usePrintingThread);
        }

        /// <summary>
        /// Prints a report document using silent mode.
        /// </summary>
        /// <param name="settings">The settings used for printing.</param>
        /// <returns>True if the report document printed; False otherwise.</returns>
        public bool Print(PrintingSettings settings)
        {
            if (_viewerModel != null && _viewerModel.Report != null && _viewerModel.Report.LoadState != LoadState.Completed)
            {
                throw new InvalidOperationException(Properties.Resources.PrintInvalidOperation);
            }
            var print = _context.ServiceContainer.GetService<IPrintService>();
            return _viewerModel != null && print != null && print.CanPrint && print.Print(_viewerModel.Document, _viewerModel.Report, _context, settings);
        }

        /// <summary>
        /// Loads a page document into the viewer.
        /// </summary>
        /// <param name="stream">The document to load</param>
        /// <param name="format">The format of the document</param>
        public void LoadDocument(System.IO.Stream stream, global::GrapeCity.Viewer.Common.DocumentFormat format)
        {
            this.LoadDocument(new StreamDocumentLoader(stream, format, LicenseLevel));
        }

        /// <summary>
        /// Loads a page document into the viewer.
        /// </summary>
        /// <param name="filePath">The path of the PageDocument to load</param>
        public void LoadDocument(string filePath)
        {
            this.LoadDocument(new FileDocumentLoader(new IO.FileInfo(filePath), LicenseLevel));
        }

        /// <summary>
        /// Loads a page document into the viewer.
        /// </summary>
        /// <param name="parameter">The data source information we use to create a PageDocument</param>
        public void LoadDocument(IDocumentLoader parameter)
        {
            _api.LoadDocument(parameter);
        }

        /// <summary>
        /// Loads a page document into the viewer.
        /// </summary>
        /// <param name="pageDocument">The page document that this viewer viewes</param>
        public void LoadDocument(PageDocument pageDocument)
        {
            _api.LoadDocument(pageDocument);
        }

        /// <summary>
        /// Loads page report to view.
        /// </summary>
        /// <param name="pageReport">The page report that this viewer viewes</param>
        public void LoadDocument(PageReport pageReport)
        {
            _api.LoadDocument(pageReport);
        }

        /// <summary>
        /// Loads Section report to view.
        /// </summary>
        /// <param name="report">The Section that this viewer viewes</param>
        public void LoadDocument(SectionReport report)
        {
            _api.LoadDocument(report);
        }

        /// <summary>
        /// Loads a section document into the viewer.
        /// </summary>
        /// <param name="document">The section document that this viewer viewes</param>
        public void LoadDocument(SectionDocument document)
        {
            // Null is rejected before license marking touches the pages.
            var eudDocument = document ?? throw new ArgumentNullException(nameof(document));
            // Only full Standard or Professional licenses leave pages unmarked; trial and
            // restricted levels stamp every page before loading.
            switch (LicenseLevel)
            {
                case LicenseLevel.Standard:
                case LicenseLevel.Professional:
                    break;
                default:
                    foreach (GrapeCity.ActiveReports.Document.Section.Page page in document.Pages)
                    {
                        // The flag tells PutCopyright whether the level is ProfessionalTrial;
                        // None and StandardTrial pass false.
                        page.PutCopyright(LicenseLevel == LicenseLevel.ProfessionalTrial);
                    }
                    break;
            }
            _api.LoadDocument(document);
        }

        /// <summary>
        /// Set the values of parameters.
        /// </summary>
        /// <param name="parameters">A collection of <see cref="IParameter"/>s.</param>
        public void SetParametersValues(IEnumerable<IParameter> parameters)
        {
            _viewerModel.SetParameters(parameters);
        }

        /// <summary>
        /// Gets or sets the number of pages to show when report is pending.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PreviewPages
        {
            get { return _api.PreviewPages; }
            set { _api.PreviewPages = value; }
        }

        /// <summary>
        /// Gets or sets the Annotation Toolbar visible or not
        /// </summary>
        [DefaultValue(true)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Use AnnotationDropDownVisible property instead")]
        public bool AnnotationToolbarVisible
        {
            get { return AnnotationDropDownVisible; }
            set { AnnotationDropDownVisible = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an "Annotations" drop-down control is visible,
        /// which enables annotation operations.
        /// </summary>
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [LocalizedDescription("Desc_Viewer_AnnotationDropDownVisible")]
        public bool AnnotationDropDownVisible
        {
            get { return _viewerViewModel.AnnotationDropDownVisible; }
            set { _viewerViewModel.AnnotationDropDownVisible = value; }
        }

        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [LocalizedDescription("Desc_Viewer_MouseModeButtonsVisible")]
        public bool MouseModeButtonsVisible
        {
            get { return _viewerViewModel.MouseModeButtonsVisible; }
            set { _viewerViewModel.MouseModeButtonsVisible = value; }
        }
        /// <summary>
        /// A value indicating that whether the current report document can be exported.
        /// </summary>
        [Browsable(false)]
        public bool CanExport
        {
            get
            {
                // Reports false once disposed or when no page is current, CurrentPage being 0 in
                // that case.
                if (this._isDisposed || this.CurrentPage <= 0)
                    return false;

                return this._api.CanExport;
            }
        }

        /// <summary>
        /// A value indicating that whether current report document created by FlexPage Designer.
        /// </summary>
        /// <returns>True if document creatd by FlexPage Designer; False otherwise.</returns>
        [Obsolete("Use the \"OpenedReport\" property")]
        public bool IsFplDocumentOpened()
        {
            return this._viewerViewModel.IsFplDocumentOpened();
        }

        /// <summary>
        /// Gets or sets the value that whether change BackgroundColor to white
        /// </summary>
        /// <value><c>True</c> if in scenario that BackgroundColor should be white; <c>False</c> otherwise.</value>
        [DefaultValue(false)]
        [Browsable(false)]
        public bool AutoBackgroundColor
        {
            get { return this._viewerModel.AutoBackgroundColor; }
            set { this._viewerModel.AutoBackgroundColor = value; }
        }

        /// <summary>
        /// Gets the report opened in the viewer.
        /// </summary>
        public OpenedReport OpenedReport
        {
            get { return this._viewerViewModel.OpenedReport; }
        }

        /// <summary>
        /// Exports the report document to a file.
        /// </summary>
        /// <param name="filter">The export filter.</param>
        /// <param name="file">The target file.</param>
        public void Export(IDocumentExport filter, IO.FileInfo file)
        {
            this.Export(filter, file, string.Empty);
        }

        /// <summary>
        /// Exports the given pages of the report document to a file.
        /// </summary>
        /// <param name="filter">The export filter.</param>
        /// <param name="file">The target file.</param>
        /// <param name="pageRange">The range of pages to export.</param>
        public void Export(IDocumentExport filter, IO.FileInfo file, string pageRange)
        {
            _api.Export(filter, file, pageRange);
        }

        /// <summary>
        /// Exports the report document to a stream.
        /// </summary>
        /// <param name="filter">The export filter.</param>
        /// <param name="stream">The target stream.</param>
        public void Export(IDocumentExport filter, IO.Stream stream)
        {
            this.Export(filter, stream, string.Empty);
        }

        /// <summary>
        /// Exports the given pages of the report document to a stream.
        /// </summary>
        /// <param name="filter">The export filter.</param>
        /// <param name="stream">The target stream.</param>
        /// <param name="pageRange">The range of pages to export.</param>
        public void Export(IDocumentExport filter, IO.Stream stream, string pageRange)
        {
            _api.Export(filter, stream, pageRange);
        }

        /// <summary>
        /// Renders the report document with a rendering extension.
        /// </summary>
        /// <param name="extension">The rendering extension.</param>
        /// <param name="streamProvider">The provider of output streams.</param>
        /// <param name="settings">The rendering settings.</param>
        public void Render(IRenderingExtension extension, StreamProvider streamProvider, NameValueCollection settings)
        {
            _api.Render(extension, streamProvider, settings);
        }
    }
}
