/*
 * Hosts the standalone report designer and routes every load, save and new-report request to one
 * engine implementation, either the section engine (ArReportImpl) or the definition engine
 * (DdrReportImpl). Each such request first calls SwitchImpl, which swaps the engine and rebuilds
 * the dependency container, and then hands the work to _impl. After that it refreshes the toolbox
 * and raises a layout-change notification. Most display settings read and write through
 * DesignerOptions, while the zoom level goes through the designer action system. The property grid
 * and the toolbox are registered as services in _hostingServiceContainer, so the designers reach
 * the same instances the control holds.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Toolbar;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Represents a standalone designer control.
    /// </summary>
    [LicenseProvider(typeof(DesignerLicenseProvider))]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(CommonResources), "CommonResources.Designer.bmp")]
    [LocalizedDescription("Desc_Designer")]
    public partial class Designer : UserControl, IUIService, IARDesignerService
    {
        /// <summary>
        ///  Gets the Viewer control associated with this designer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public GrapeCity.ActiveReports.Viewer.Win.Viewer ReportViewer
        {
            get
            {
                // The viewer exists only while the Preview tab is shown, so reading this on any
                // other tab throws instead of returning a viewer that isn't ready.
                if (ActiveTab != DesignerTab.Preview)
                {
                    throw new InvalidOperationException("Report Viewer instance available only in preview mode");
                }

                // The root component's designer decides where the viewer lives; section and
                // definition designers each own one, and any other designer type gives null.
                var designer = _host.GetDesigner(_host.RootComponent);
                if (designer is ReportDesigner reportDesigner)
                {
                    return reportDesigner.ReportViewer;
                }

                if (designer is ReportDefinitionDesigner definitionDesigner)
                {
                    return definitionDesigner.ReportViewer;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the color theme for toolbar and menu.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [LocalizedDescription("Desc_Designer_ColorTheme")]
        [DefaultValue(typeof(ColorTheme), "Normal")]
        [Category("Appearance")]
        public ColorTheme ColorTheme
        {
            get { return _colorTheme; }
            set
            {
                if (_colorTheme != value)
                {
                    _colorTheme = value;

                    IUIService us = this;
                    // Only these two values write a Styles entry; any other value leaves the entry
                    // as it was, though the field and ReportDesignerMain still take the new value.
                    switch (_colorTheme)
                    {
                        case ColorTheme.Normal:
                            us.Styles["ColorTheme"] = ColorTheme.Normal;
                            break;
                        case ColorTheme.SystemTheme:
                            us.Styles["ColorTheme"] = ColorTheme.SystemTheme;
                            break;
                    }

                    // ReportDesignerMain is null while the definition engine is active, so only
                    // the section engine's UI takes the theme directly.
                    if (ReportDesignerMain != null)
                    {
                        ReportDesignerMain.ColorTheme = _colorTheme;
                    }
                }
            }
        }

        /// <summary>
        ///  Gets a collection of components aggregated by the Designer control.
        /// </summary>
        [Obsolete("Not required anymore")]
        [Browsable(false)]
        internal ComponentCollection Components
        {
            get { return _host.Container.Components; }
        }

        /// <inheritdoc />
        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Layout requests that arrive while the control is being torn down are dropped, so the
            // inner designer is not laid out after disposal.
            if (_isDestroying)
                return;
            ReportDesignerMain?.PerformLayout();
            base.OnLayout(levent);
        }

        /// <summary>
        /// Gets or sets the units used by the designer to display ruler and layout dimensions.
        /// </summary>
        [Category("Design")]
        [LocalizedDescription("Desc_Designer_DesignUnits")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MeasurementUnits DesignerUnits
        {
            get { return DesignerOptions.DesignUnits; }
            set { DesignerOptions.DesignUnits = value; }
        }

        /// <summary>
        ///  Gets or sets the horizontal size of the design grid.
        /// </summary>
        [Category("Design")]
        [LocalizedDescription("Desc_Designer_GridX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int GridX
        {
            get { return DesignerOptions.GridX; }
            set
            {
                // Zero and negative sizes are rejected; a grid of 1 is the smallest value
                // accepted.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(value), CommonResources.Invalid_Grid_Value_Exception);
                DesignerOptions.GridX = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical size of the design grid.
        /// </summary>
        [Category("Design")]
        [LocalizedDescription("Desc_Designer_GridY")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int GridY
        {
            get { return DesignerOptions.GridY; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(value), CommonResources.Invalid_Grid_Value_Exception);
                DesignerOptions.GridY = value;
            }
        }

        /// <summary>
        /// Gets or sets whether align mode of report controls.
        /// </summary>
        [Category("Design")]
        [LocalizedDescription("Desc_Designer_LayoutMode")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LayoutMode LayoutMode
        {
            get { return DesignerOptions.LayoutMode; }
            set { DesignerOptions.LayoutMode = value; }
        }

        /// <summary>
        ///  Gets or sets whether controls are snapped to the grid.
        /// </summary>
        [Category("Design")]
        [LocalizedDescription("Desc_Designer_SnapGrid")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("SnapGrid is obsoleted for designer, please use LayoutMode instead")]
        public bool SnapGrid
        {
            get { return DesignerOptions.SnapGrid; }
            set
            {
                // The setter maps true to SnapToGrid and false to Free, while the getter reads
                // DesignerOptions.SnapGrid directly.
                DesignerOptions.LayoutMode = value ? LayoutMode.SnapToGrid : LayoutMode.Free;
            }
        }

        void SetToolPanelButtons(ToolPanelButton toolpanel)
        {
            // The event fires only when the value really changes, so setting the same panel twice
            // notifies no one.
            if (_toolpanel != toolpanel)
            {
                _toolpanel = toolpanel;
                OnToolPanelChanged(this);
            }
        }

        internal event EventHandler ToolPanelChanged;

        void OnToolPanelChanged(object sender)
        {
            if (ToolPanelChanged != null)
            {
                ToolPanelChanged(sender, EventArgs.Empty);
            }
        }

        internal event EventHandler PageReportDesignerAllowedActionsChanged;

        void OnPageReportDesignerAllowedActionsChanged(object sender)
        {
            if (PageReportDesignerAllowedActionsChanged != null)
            {
                PageReportDesignerAllowedActionsChanged(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        ///  Gets or sets the zoom ratio.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(1f)]
        [LocalizedDescription("Desc_Designer_Zoom")]
        public float Zoom {
            get {
                // The zoom is kept as a percent value in the action system; if it can't be parsed
                // as a number, the getter falls back to 1 (100%).
                if (!PercentConverter.PercentToFloat((string)QueryActionValue(DesignerAction.ZoomValue), out var zoom))
                    return 1f;
                return zoom;
            }
            set
            {
                // The value is checked before the action runs, so an invalid zoom throws and the
                // current zoom stays unchanged.
                PercentConverter.Validate(value, "Zoom");
                ExecuteAction(DesignerAction.ZoomValue, PercentConverter.FloatToPercent(value));
            }
        }

        /// <summary>
        ///  Gets or sets whether the report tabs panel is visible or not.
        /// </summary>
        [LocalizedDescription("Desc_Designer_ReportTabsVisible")]
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ReportTabsVisible {
            get { return _areReportTabsVisible; }
            set
            {
                // Before the designer host exists, the setter returns without storing anything, so
                // a value set that early is not kept.
                if (_host == null)
                {
                    return;
                }
                if (value == _areReportTabsVisible)
                {
                    return;
                }
                _areReportTabsVisible = value;
                _impl.SetReportTabsVisible(value);
            }
        }

        /// <summary>
        ///  Gets or sets whether the report tabs panel itself is visible or not.
        /// </summary>
        [LocalizedDescription("Desc_Designer_ReportTabsPanelVisible")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ReportTabsPanelVisible
        {
            get { return _areReportTabsPanelVisible; }
            set
            {
                _areReportTabsPanelVisible = value;
                _impl.SetReportTabsPanelVisible(value);
            }
        }

        /// <summary>
        /// Gets or sets the number of preview pages after which a report becomes disabled.
        /// </summary>
        [LocalizedDescription("Desc_Designer_PreviewPages")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int PreviewPages
        {
            get
            {
                return DesignerOptions.PreviewPages;
            }
            set
            {
                // The accepted range is 0 through 10000 inclusive; for example, 10000 is stored
                // and 10001 throws.
                if (value < 0 || value > 10000)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, CommonResources.PreviewPagesOutOfRangeMessage);
                }
                DesignerOptions.PreviewPages = value;
            }
        }

        /// <summary>
        /// Gets or sets whether report designer prompts user when there is unsaved changes to the report.
        /// </summary>
        [LocalizedDescription("Desc_Designer_PromptUser")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool PromptUser
        {
            get
            {
                return DesignerOptions.PromptUser;
            }
            set
            {
                DesignerOptions.PromptUser = value;
            }
        }
        /// <summary>
        /// This is null whenever the definition engine is active, because only ArReportImpl exposes
        /// ReportDesignerMain.
        /// </summary>
        private ReportDesignerMain ReportDesignerMain => (_impl as ArReportImpl)?.ReportDesignerMain;

        /// <summary>
        ///  Destroys the specified component.
        /// </summary>
        /// <param name="component">The component to destroy.</param>
        public void DestroyComponent(IComponent component)
        {
            if (_host == null)
            {
                // nothing to destroy into.
                return;
            }
            // Removing the root would leave the host without a report, so the root is refused and
            // only child components are destroyed.
            if (component == _host.RootComponent)
            {
                // Cannot destroy root component.
                throw new Exception(CommonResources.REMOVEROOTCOMPONENTERROR);
            }
            _host.DestroyComponent(component);
        }

        /// <summary>
        ///  Resets the component.
        /// </summary>
        public void NewReport()
        {
            NewReport(DesignerReportType.Section);
        }

        internal void NewReport(DesignerReportType type, Control ctrl)
        {
            try
            {
                // Drawing of the given control is suspended during the engine switch and rebuild,
                // and the finally block resumes it even if any step throws.
                if (ctrl != null)
                    DrawingHelper.SuspendDrawing(ctrl);
                // The engine must match the report type before _impl.NewReport runs, because the
                // switch may replace _impl with a new instance.
                SwitchImpl(GetDesignerEngine(type));
                _impl.NewReport(type);
                // Each new report starts with the selection mouse mode, a rebuilt toolbox and zoom
                // reset to 100%.
                ExecuteAction(DesignerAction.MouseModeSelect, null);
                _impl.UpdateToolbox();
                Zoom = 1f;
                ((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportClear);
            }
            finally
            {
                if (ctrl != null)
                    DrawingHelper.ResumeDrawing(ctrl);
            }
        }

        /// <summary>
        /// Creates the specified type of report.
        /// </summary>
        /// <param name="type">The type.</param>
        public void NewReport(DesignerReportType type)
        {
            NewReport(type, null);
        }

        /// <summary>
        /// Creates the specified type of report and launch data source wizard. 
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="launchDataSourceWizard"><see langword="true"/> for launch wizard; <see langword="false"/> otherwise.</param>
        public void NewReport(DesignerReportType type, bool launchDataSourceWizard)
        {
            NewReport(type, null);
            // The wizard runs only after the new report exists, so it works on the fresh report.
            if (launchDataSourceWizard)
            {
                this.RunDataWizard();
            }
        }

        /// <summary>
        /// Specifies whether to launch the data source wizard when new rdlx report is created.
        /// </summary>
        [Obsolete]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LaunchDataSourceWizard
        {
            get { return false; }
            set { _launchDataSourceWizard = value; }
        }

        private static DesignerEngine GetDesignerEngine(DesignerReportType type)
        {
            // Only Section maps to the section engine; every other report type uses the definition
            // engine.
            return (type == DesignerReportType.Section) ? DesignerEngine.Ar : DesignerEngine.Ddr;
        }

        private void SwitchImpl(DesignerEngine type)
        {
            // A fresh dependency container replaces any existing one on every call, even when the
            // engine type stays the same. The old one has to be removed first, because the service
            // container does not accept a second registration for the same type.
            if (_hostingServiceContainer.GetService(typeof(IDIContainer)) != null)
            {
                _hostingServiceContainer.RemoveService(typeof(IDIContainer));
                _hostingServiceContainer.AddService(typeof(IDIContainer), new DIContainer(null));
            }
            else
            {
                _hostingServiceContainer.AddService(typeof(IDIContainer), new DIContainer(null));
            }

            IDdrReport nimpl = null;
            switch (type)
            {
                case DesignerEngine.Ar:
                    // A new implementation is built only when the current one is of the wrong
                    // engine type; switching to the engine that is already active keeps _impl and
                    // its host.
                    if (!(_impl is ArReportImpl))
                    {
                        nimpl = new ArReportImpl(this, _designerSettings);
                    }
                    break;
                case DesignerEngine.Ddr:
                    if (!(_impl is DdrReportImpl))
                    {
                        nimpl = new DdrReportImpl(this, _designerSettings);
                        ((DdrReportImpl)nimpl).ReloadReportEvent += this.CleanResolvedCredentialCache;
                    }
                    break;
            }
            // The old host is destroyed before the swap, and then a full garbage collection, the
            // pending finalizers and the queued window messages all run before the new
            // implementation becomes _impl, which always opens on the Designer tab.
            if (nimpl != null)
            {
                DestroyHost();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Application.DoEvents();
                nimpl.ActiveTab = DesignerTab.Designer;
                _impl = nimpl;
            }
            // DesignerEngineChanged is raised on every call, including calls that left the engine
            // as it was.
            if (DesignerEngineChanged != null)
            {
                DesignerEngineChanged(this, new EventArgs());
            }
        }

        private void NewReport(SectionReport report)
        {
            if (report == null)
            {
                throw new ArgumentException("Report is null");
            }
            // A SectionReport always uses the section engine; the host is built from a loader
            // around this report object, and the undo history and dirty flag are reset so the
            // report opens as unmodified.
            this.SwitchImpl(DesignerEngine.Ar);
            this.CreateDesignerHost(new EndUserDesignerLoader(report));
            report.MasterReport = false;
            this.UndoManager.Clear();
            IsDirty = false;
            ((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportClear);
        }

        /// <summary>
        ///  Loads from the specified file info.
        /// </summary>
        public void LoadReport(FileInfo fileInfo)
        {
            // The engine is chosen by file extension without regard to case; for example,
            // "Sales.RDLX" picks the definition engine, and any extension other than .rdl, .rdlx
            // or .rdlx-master picks the section engine.
            this.SwitchImpl(IsRdlxReport(fileInfo.Extension) ? DesignerEngine.Ddr : DesignerEngine.Ar);
            this._impl.Load(fileInfo.FullName);
            this._impl.UpdateToolbox();
            // Only section reports resolve credentials for their controls after loading; in both
            // cases the resolved-credential cache is then cleared.
            if (this._impl is ArReportImpl arDesigner)
            {
                arDesigner.ResolveControlsCredentials();
            }
            ((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportLoad);
            CleanResolvedCredentialCache();
        }

        private static bool IsRdlxReport(string extension) => 
            new[] { ".rdl", ".rdlx", ".rdlx-master" }.Contains(Path.GetExtension(extension), StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Loads a report from a specified stream
        /// </summary>
        /// <param name="stream">Stream that contains a report</param>
        [Obsolete("This method has been deprecated. Please, use LoadReport(XmlReader,DesignerReportType) method instead")]
        public void LoadReport(Stream stream)
        {
            var stm = stream;
            bool isNewStream = false;
            if (!stream.CanSeek)
            {
                // Create a seekable stream as some parser functions require it
                stm = GetSeekableStream(stream);
                // Remember to dispose this seekable stream in the end
                isNewStream = true;
            }
            // GetReportType reads ahead and then rewinds the stream, which is why a stream that
            // can't seek was copied into memory above.
            var type = GetReportType(stm);
            this.SwitchImpl(type);
            this._impl.Load(stm);
            this._impl.UpdateToolbox();
            // Only the in-memory copy made here is disposed; the caller's stream stays open.
            if (isNewStream)
            {
                // dispose extra stream
                stm.Dispose();
            }
            ((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportLoad);
        }

        private static Stream GetSeekableStream(Stream nonseekableStream)
        {
            var newStream = new MemoryStream();
            byte[] chunk = new byte[10240];
            int read;
            // Read can return fewer bytes than asked for, so only the count read is written. For
            // example, a 25000-byte stream is copied as 10240, 10240 and 4520 bytes, and the next
            // Read returning 0 ends the loop.
            while ((read = nonseekableStream.Read(chunk, 0, chunk.Length)) > 0)
            {
                newStream.Write(chunk, 0, read);
            }
            // The copy is rewound so that parsing starts at its first byte.
            newStream.Position = 0;
            return newStream;
        }

        private static DesignerEngine GetReportType(Stream stream)
        {
            // remember position
            var initialPosition = stream.Position;
            var reader = XmlReader.Create(stream);
            // Only the first element decides the format: "Report" selects the definition engine
            // and "ActiveReportsLayout" the section engine, and any other root name or a document
            // with no element throws. The names are compared with case.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // restore position
                    stream.Position = initialPosition;
                    // The stream position is restored before each return and each throw, so the
                    // loader later reads from where the caller's stream started.
                    if (reader.Name == "Report")
                    {
                        return DesignerEngine.Ddr;
                    }
                    if (reader.Name == "ActiveReportsLayout")
                    {
                        return DesignerEngine.Ar;
                    }
                    throw new InvalidOperationException("Load failure: unknown report format");
                }
            }
            // restore position
            stream.Position = initialPosition;
            throw new InvalidOperationException("Load failure: unknown report format");
        }

        /// <summary>
        /// Loads a report from a specified reader
        /// </summary>
        /// <param name="reader">Xml reader that contain a report</param>
        /// <param name="type">Type of the report</param>
        public void LoadReport(XmlReader reader, DesignerReportType type)
        {
            LoadReport(reader, type, null);
        }

        /// <summary>
        /// Loads specified XML document.
        /// </summary>
        /// <param name="reader">Xml reader that contain a report</param>
        /// <param name="type">Type of the report</param>
        /// <param name="reportName">Name of the report</param>
        public void LoadReport(XmlReader reader, DesignerReportType type, string reportName)
        {
            var baseURI = string.Empty;
            if (reader.BaseURI.StartsWith("file:///"))
            {
                baseURI = reader.BaseURI.Substring("file:///".Length);
            }
            LoadReport(reader, type, baseURI, reportName);
        }

        /// <summary>
        /// Loads specified XML document.
        /// </summary>
        /// <param name="reader">XmlReader</param>
        /// <param name="type">Type of the report</param>
        /// <param name="docPath">Document path/Designer file path</param>
        /// <param name="reportName">Report name</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void LoadReport(XmlReader reader, DesignerReportType type, string docPath, string reportName = null)
        {
            LoadReport(reader, GetDesignerEngine(type), docPath, reportName);
        }

        internal void LoadReport(XmlReader reader, DesignerEngine type, string docPath, string reportName = null)
        {
            // A null reader is ignored without switching engines, so the current report stays
            // loaded.
            if (reader == null)
                return;
            SwitchImpl(type);
            _impl.Load(reader, docPath, reportName);
            _impl.UpdateToolbox();
            ((IARDesignerService)this).OnLayoutChanged(LayoutChangeType.ReportLoad);
        }

        /// <summary>
        /// Saves the current report to file.
        /// </summary>
        /// <param name="file">File to save report to.</param>
        public void SaveReport(FileInfo file)
        {
            // The loader is flushed first so that the layout currently held in memory is written
            // out before the engine saves the file.
            try
            {
                // save the report layout as xml document
                _loader.Flush();

                // save to specified file
                _impl.SaveReport(file.FullName);
            }
            catch (PageReportModel.MasterReportNotFoundException)
            {
                (_hostingServiceContainer.GetService(typeof(IUIService)) as IUIService).ShowError(CommonResources.UnableToLoadMasterReportException);
            }
        }

        /// <summary>
        /// Starts the new report wizard.
        /// </summary>
        public void RunDataWizard()
        {
            _impl.RunDataWizard();
        }

        /// <summary>
        /// Writes the current report to a stream.
        /// </summary>
        /// <param name="stream">A stream to write the report to.</param>
        [Obsolete("This method has been deprecated. Please use SaveReport(XmlWriter) method instead")]
        public void SaveReport(Stream stream)
        {
            _impl.SaveReport(stream);
        }

        /// <summary>
        /// Writes the current report to a writer.
        /// </summary>
        /// <param name="writer">A writer to write the report to.</param>
        public void SaveReport(XmlWriter writer)
        {
            // A null writer is ignored and nothing is saved.
            if (writer == null)
                return;
            _impl.SaveReport(writer);
        }

        private void SetPropertyGrid(PropertyGrid pg)
        {
            // Assigning the same grid again does nothing, so the service is not registered twice.
            if (_propertyGrid == pg)
                return;
            _propertyGrid = pg;
            if (_propertyGrid != null)
            {
                // At design time inside Visual Studio the grid is neither registered as a service
                // nor filled with the selection; at run time it is filled at once with the current
                // selection.
                if (!DesignMode)
                {
                    _hostingServiceContainer.AddService(typeof(PropertyGrid), _propertyGrid);
                }
                _propertyGrid.ToolbarVisible = true;
                if (!DesignMode)
                {
                    this.OnProperties(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Called when the properties grid is requested.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments of the event.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnProperties(Object sender, EventArgs e)
        {
            // Nothing happens without a root component or a property grid, or at design time.
            if (this._host.RootComponent == null || this._propertyGrid == null)
                return;
            if (DesignMode)
                return;
            // The selection service is taken from the root component's site, so the grid shows the
            // same objects that are selected on the design surface.
            ISelectionService selectionService = this._host.RootComponent.Site.GetService(typeof(ISelectionService)) as ISelectionService;
            if (selectionService == null)
                return;
            var selection = selectionService.GetSelectedComponents();
            this._propertyGrid.SelectedObjects = selection.Cast<object>().ToArray();
            _propertyGrid.Focus();
        }

        /// <summary>
        /// Handle script errors.
        /// </summary>
        /// <param name="errors">Array of exceptions</param>
        /// <param name="action">Action to click on errors list node</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void HandleScriptErrorsChange(Exception[] errors, Action<System.Drawing.Point> action)
        {
        }

        void SetToolbox(IToolboxService s)
        {
            if (_toolboxService == s)
                return;
            // A null toolbox falls back to the shared default service, so a toolbox service is
            // always registered. The old registration is removed before the new one is added,
            // because the container rejects a second registration for the same type.
            _toolboxService = s ?? DefaultToolboxService.Instance;
            _hostingServiceContainer.RemoveService(typeof(IToolboxService));
            _hostingServiceContainer.AddService(typeof(IToolboxService), _toolboxService);
            // Only a BaseToolbox is filled with report items and given the designer host; other
            // toolbox services are registered as they are.
            if (_toolboxService is BaseToolbox)
            {
                InitToolbox();
                ((BaseToolbox)_toolboxService).DesignerHost = _host;
            }
        }

        internal virtual void InitToolbox()
        {
            // The toolbox is filled by whichever designer owns the root component; section
            // designers also get the EnableOleObject setting, and any other designer type fills
            // nothing.
            var dsg = _host.GetDesigner(_host.RootComponent);
            if (dsg is ReportDesigner reportDesigner)
            {
                reportDesigner.InitializeToolbox(EnableOleObject);
            }
            else if (dsg is ReportDefinitionDesigner definitionDesigner)
            {
                definitionDesigner.InitToolbox();
            }
        }

        void IARDesignerService.InitToolbox()
        {
            InitToolbox();
        }

        MouseEventArgs GetMouseArgs(Control surface, MouseEventArgs e)
        {
            // The point is moved from surface coordinates to this control's coordinates through
            // screen coordinates. For example, with the surface at screen (100,50) and this
            // control at (80,20), the surface point (10,10) becomes screen (110,60) and then
            // client (30,40).
            var point = surface.PointToScreen(new System.Drawing.Point(e.X, e.Y));
            point = this.PointToClient(point);
            return new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta);
        }

        void IARDesignerService.OnCallMouseDown(object sender, MouseEventArgs e)
        {
            // A mouse-down on a design surface is raised again as this control's own MouseDown,
            // with coordinates relative to this control.
            base.OnMouseDown(GetMouseArgs(sender as Control, e));
        }
    }
}
