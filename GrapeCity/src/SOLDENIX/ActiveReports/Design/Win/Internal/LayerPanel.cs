/*
 * Shows a report's design layers in a themed grid and keeps the grid's row selection in step with
 * the report's active layer. Setting ReportDesigner unhooks the old designer and hooks the new
 * one. It then binds to the layers collection of the root component's report designer, and the
 * selection, designer and notification services come from that report's site on first use. Layer
 * list changes, layer edits, and report loads or clears rebuild the grid through UpdateUI.
 * UpdateUI wraps each layer in a LayerItem and selects the row whose name matches the active
 * layer. A user's row choice flows back as a LayerSetActive action, and a flag blocks that path
 * during programmatic reselection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class LayerPanel : UserControl, IObservableColorableControl
    {
        /// <summary>
        /// Each of these strings matches the name of a public LayerItem property, so renaming one
        /// side without the other breaks the link between them.
        /// </summary>
        internal static string LayerNameProperty = "Name";
        internal static string LayerDesignerVisibleProperty = "DesignerVisible";
        internal static string LayerDesignerLockProperty = "DesignerLock";
        internal static string LayerDesignerDataFieldVisibleProperty = "DesignerFieldSelectorAvailability";
        private Designer _designer;
        private ReportDesigner _report;
        private ReportDesigner.LayersCollection _designLayers;
        /// <summary>
        /// Layer last matched to the report's ActiveLayer by SelectActiveLayer, or null when none
        /// matched; SelectedLayer instead reads the grid's current row.
        /// </summary>
        private ReportDesigner.LayerDesigner _selectedLayer;
        private ThemedDataGridView _dataGrid;
        protected bool _isDisposed;
        /// <summary>
        /// Set around programmatic refreshes and reselection so that DataGridOnSelectionChanged
        /// does not send the grid's own row changes back as a LayerSetActive action.
        /// </summary>
        private bool _selectionChangedSupressed;
        /// <summary>
        /// Stays false until the control's Load event, and row changes before then are not
        /// forwarded.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Mirrors the grid's Visible state; while it is false, row changes are not forwarded.
        /// </summary>
        internal bool _visible;
        private readonly Dictionary<string, ColumnSettings> _visibleColumns;
        /// <summary>
        /// These services are cached lazily from the bound report's site; ResetReportBinding clears
        /// them so that the next access resolves against the newly bound report.
        /// </summary>
        private IARDesignerService _designerService;
        private ICoreSelectionTrackService _selectionService;
        private CoreNotificationService _notificationService;
        /// <summary>
        /// Optional host callback, run on UI refreshes, enabled-state changes, and changes to the
        /// layers collection or the active layer.
        /// </summary>
        internal Action UpdateUIAction { get; set; }

        internal LayerPanel(Dictionary<string, ColumnSettings> columns) : this(columns, null)
        {
        }

        /// <summary>
        /// The grid is built first because the event hookups below need _dataGrid to exist.
        /// </summary>
        internal LayerPanel(Dictionary<string, ColumnSettings> columns, IThemeManager theming)
        {
            _visibleColumns = columns;
            InitializeComponent(theming);

            ColorsChanged += () =>
            {
                this.Invalidate(true);
            };

            _dataGrid.SelectionChanged += DataGridOnSelectionChanged;
            _dataGrid.CellClick += DataGridOnCellClick;
            _dataGrid.DataError += DataGridOnDataError;
            _dataGrid.VisibleChanged += DataGridOnVisibleChanged;
            _dataGrid.RowsAdded += AutoResizeAddedRows;
            Load += OnLoad;
        }

        /// <summary>
        /// A new value detaches from the old designer and removes its current layer from the
        /// selection. It then attaches to and binds the new designer and rebuilds the grid.
        /// </summary>
        internal Designer ReportDesigner
        {
            get { return _designer; }
            set
            {
                Unsubsribe(_designer);
                _designer = value;
                Subscribe(_designer);
                UpdateUI();
            }
        }

        internal ReportDesigner Report
        {
            get { return _report; }
        }

        internal ThemedDataGridView DataGridView
        {
            get { return _dataGrid; }
        }

        /// <summary>
        /// Listens for report load or clear and for disposal, then binds to the report that is
        /// already open.
        /// </summary>
        private void Subscribe(Designer designer)
        {
            if (designer == null)
            {
                return;
            }
            designer.LayoutChanged += DesignerOnLayoutChanged;
            designer.Disposed += DesignerOnDisposed;
            BindToCurrentReport();
        }

        /// <summary>
        /// The current layer is removed from the selection only while the designer is alive and a
        /// report is bound, because the selection service is reached through the report's site.
        /// </summary>
        private void Unsubsribe(Designer designer)
        {
            if (designer == null)
            {
                return;
            }
            if (!designer.IsDisposed && _report != null)
            {
                SelectionService.SetSelectedComponents(new IComponent[] { SelectedLayer},
                                        SelectionTypes.Remove);
            }
            designer.LayoutChanged -= DesignerOnLayoutChanged;
            designer.Disposed -= DesignerOnDisposed;
            ResetReportBinding();
        }

        private void DesignerOnDisposed(object sender, EventArgs e)
        {
            ResetReportBinding();
            UpdateUI();
        }

        /// <summary>
        /// Only a report load or clear replaces the report object, so other layout changes keep the
        /// existing binding. Resetting first takes the handlers off the old layers collection and
        /// notification service before new ones are added.
        /// </summary>
        private void DesignerOnLayoutChanged(object sender, LayoutChangedArgs args)
        {
            if (args.Type != LayoutChangeType.ReportLoad && args.Type != LayoutChangeType.ReportClear) { return; }
            ResetReportBinding();
            BindToCurrentReport();
            UpdateUI();
        }

        internal void UpdateSizeOfDataGrid()
        {
            _dataGrid.Parent.Height = this.ClientSize.Height;
        }

        /// <summary>
        /// Returns early, adding no handlers, when there is no designer, the root component's
        /// designer is not a ReportDefinitionDesigner, or it has no report designer.
        /// </summary>
        private void BindToCurrentReport()
        {
            if (_designer == null)
            {
                return;
            }

            var designerHost = _designer.DesignerHost;
            if (!(designerHost.GetDesigner(designerHost.RootComponent) is
                ReportDefinitionDesigner reportDefinitionDesigner))
            {
                return;
            }

            _report = reportDefinitionDesigner.ReportDesigner;
            if (_report == null)
            {
                return;
            }

            _designLayers = _report.DesignerProperties.Layers;
            _designLayers.ListChanged += DesignLayersOnListChanged;
            // NotificationService is read after _report is set, so it resolves from this report's
            // site. It is cached so that ResetReportBinding can unhook the same instance.
            if (NotificationService != null)
            {
                NotificationService.ComponentChanged += OnComponentChanged;
            }
        }

        /// <summary>
        /// Drops the report and every cached service and detaches from the layers list and the
        /// notification service.
        /// </summary>
        private void ResetReportBinding()
        {
            _report = null;
            _designerService = null;
            _selectionService = null;
            if (_notificationService != null)
            {
                _notificationService.ComponentChanged -= OnComponentChanged;
                _notificationService = null;
            }

            if (_designLayers != null)
            {
                _designLayers.ListChanged -= DesignLayersOnListChanged;
                _designLayers = null;
            }
        }

        /// <summary>
        /// Three independent checks run in order. A change to the layers collection or the active
        /// layer runs UpdateUIAction. A change on any layer rebuilds the grid. An active-layer
        /// change then reselects the matching row. The grid work runs under the suppression flag.
        /// </summary>
        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (_isDisposed)
            {
                return;
            }

            if (e == null || e.Member == null)
            {
                return;
            }

            // The component identity is checked as well as the member name, so only this report's
            // layers and designer properties count.
            if ((e.Member.Name == "Layers" && e.Component == _report.DesignerProperties.Layers)
                || (e.Member.Name == "ActiveLayer" && e.Component == _report.DesignerProperties))
            {
                UpdateUIAction?.Invoke();
            }

            if (e.Component is ReportDesigner.LayerDesigner)
            {
                _selectionChangedSupressed = true;
                UpdateUI();
                _selectionChangedSupressed = false;
            }

            if (e.Member.Name == "ActiveLayer" && e.Component == _report.DesignerProperties)
            {
                _selectionChangedSupressed = true;
                SelectActiveLayer();
                _selectionChangedSupressed = false;
            }
        }

        /// <summary>
        /// Clicking any cell, even on the already selected row, replaces the designer selection
        /// with the grid's current layer.
        /// </summary>
        private void DataGridOnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (_report == null) return;
            SelectionService.SetSelectedComponents(new[] { SelectedLayer as IComponent },
                                    SelectionTypes.Replace);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            _loaded = true;
        }

        /// <summary>
        /// Greys the grid's text and background while disabled and restores the system text and
        /// window colors when enabled.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (!Enabled)
            {
                _dataGrid.ForeColor = SystemColors.GrayText;
                _dataGrid.DefaultCellStyle.ForeColor = SystemColors.GrayText;
                _dataGrid.DefaultCellStyle.BackColor = SystemColors.Control;
            }
            else
            {
                _dataGrid.ForeColor = SystemColors.ControlText;
                _dataGrid.DefaultCellStyle.ForeColor = SystemColors.ControlText;
                _dataGrid.DefaultCellStyle.BackColor = SystemColors.Window;
            }
            UpdateUIAction?.Invoke();
        }

        /// <summary>
        /// Any list change rebuilds the grid under the suppression flag, so the reselection is not
        /// sent back as LayerSetActive.
        /// </summary>
        private void DesignLayersOnListChanged(object sender, ListChangedEventArgs e)
        {
            if (_isDisposed)
            {
                return;
            }

            _selectionChangedSupressed = true;
            UpdateUI();
            _selectionChangedSupressed = false;
        }

        /// <summary>
        /// Returns null while no report is bound; a null result is not cached, so the lookup is
        /// tried again on the next access.
        /// </summary>
        internal IARDesignerService DesignerService
        {
            get
            {
                return _designerService ?? (_designerService =
                       _report?.Component.Site.GetService(typeof(IARDesignerService)) as IARDesignerService);
            }
        }

        /// <summary>
        /// Needs a bound report, since this property reads _report without a null check; the
        /// callers here test _report first.
        /// </summary>
        internal ICoreSelectionTrackService SelectionService
        {
            get
            {
                return _selectionService ?? (_selectionService =
                    _report.Component.Site.GetService(typeof(ICoreSelectionTrackService)) as
                        ICoreSelectionTrackService);
            }
        }

        internal CoreNotificationService NotificationService
        {
            get
            {
                return _notificationService ?? (_notificationService =
                                                    _report?.Component.Site
                                                        .GetService(typeof(CoreNotificationService)) as
                                                        CoreNotificationService);
            }
        }

        /// <summary>
        /// Null unless exactly one row is selected and that row is bound to a LayerItem.
        /// </summary>
        internal ReportDesigner.LayerDesigner SelectedLayer
        {
            get
            {
                if (_dataGrid == null || _dataGrid.SelectedRows.Count != 1)
                {
                    return null;
                }

                var layerWrapper = _dataGrid.SelectedRows[0].DataBoundItem as LayerItem;
                if (layerWrapper == null)
                {
                    return null;
                }

                return layerWrapper.Designer;
            }
        }

        /// <summary>
        /// Forwards a user's row change as LayerSetActive with the layer's name. It is skipped
        /// while suppressed, before Load, while the grid is hidden, or when no single bound row is
        /// selected.
        /// </summary>
        private void DataGridOnSelectionChanged(object sender, EventArgs e)
        {
            if (_selectionChangedSupressed)
            {
                return;
            }

            if (!_loaded)
            {
                return;
            }

            if (!_visible)
            {
                return;
            }

            if (SelectedLayer == null)
            {
                return;
            }

            DesignerService?.ExecuteAction(DesignerAction.LayerSetActive, SelectedLayer.Name);
        }

        /// <summary>
        /// Handling this event replaces the grid's default error dialog with a message box owned by
        /// this panel; nothing is shown when the event has no exception.
        /// </summary>
        private void DataGridOnDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (e.Exception == null)
            {
                return;
            }

            MessageBox.Show(this, e.Exception.Message);
        }

        /// <summary>
        /// Visibility is recorded first so the flag stays current even on an early return. With a
        /// bound report whose ReportType is not 0, the row is reselected. Outside design mode, that
        /// row's layer then replaces the designer selection.
        /// </summary>
        private void DataGridOnVisibleChanged(object sender, EventArgs e)
        {
            _visible = _dataGrid.Visible;
            if (_report == null || _designer == null || _designer.ReportType == 0)
            {
                return;
            }

            SelectActiveLayer();
            if (!DesignMode)
            {
                SelectionService.SetSelectedComponents(new[] { SelectedLayer as IComponent },
                                        SelectionTypes.Replace);
            }
        }

        /// <summary>
        /// Resizes each newly added row to its content. For example, RowIndex 3 with RowCount 2
        /// resizes rows 3 and 4.
        /// </summary>
        private void AutoResizeAddedRows(object sender, DataGridViewRowsAddedEventArgs e)
        {
            int curRowIndex = e.RowIndex;
            while (curRowIndex < e.RowIndex + e.RowCount)
            {
                _dataGrid.AutoResizeRow(curRowIndex);
                curRowIndex++;
            }
        }

        /// <summary>
        /// The _isDisposed guard makes a second call do nothing. Once the flag is set, late layer
        /// or component notifications return early. base.Dispose runs in finally even if the
        /// cleanup throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed) { return; }

            try
            {
                if (disposing)
                {
                    Unsubsribe(ReportDesigner);
                    _dataGrid.DataError -= DataGridOnDataError;
                    _dataGrid.CellClick -= DataGridOnCellClick;
                    _dataGrid.SelectionChanged -= DataGridOnSelectionChanged;
                    Load -= OnLoad;
                }
                _isDisposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The grid is configured and added between BeginInit and EndInit, so its initialization
        /// completes as one batch.
        /// </summary>
        private void InitializeComponent(IThemeManager theming = null)
        {
            this._dataGrid = new ThemedDataGridView(_visibleColumns);
            ((System.ComponentModel.ISupportInitialize)(this._dataGrid)).BeginInit();
            // _dataGrid
            this._dataGrid.DataMember = "";
            this._dataGrid.Dock = DockStyle.Fill;
            this._dataGrid.Location = new System.Drawing.Point(0, 0);
            this._dataGrid.Name = "_dataGrid";
            this._dataGrid.TabIndex = 0;
            this.Controls.Add(this._dataGrid);
            _dataGrid.BringToFront();
            ((System.ComponentModel.ISupportInitialize)(this._dataGrid)).EndInit();
        }

        /// <summary>
        /// The grid is read-only only when the bound report is a content report. It gets fresh
        /// LayerItem wrappers and then reselects the active layer.
        /// </summary>
        internal virtual void UpdateUI()
        {
            _dataGrid.ReadOnly = Report?.IsContentReport ?? false;
            UpdateUIAction?.Invoke();
            _dataGrid.UpdateView(WrapLayerDesigners(_designLayers));
            if (_dataGrid.Columns.Count > 0)
            {
                if (_dataGrid.Columns[0] != null) { _dataGrid.AutoResizeColumnHeadersHeight(); }
            }

            SelectActiveLayer();
        }

        /// <summary>
        /// Index i addresses both _designLayers and the grid rows, so this relies on rows being in
        /// collection order. Names are compared ignoring case, and with duplicates the last match
        /// wins. An off-screen match is scrolled into view only when the grid shows at least one
        /// row. With no match, SelectionChanged fires with null. With no layers or rows, nothing
        /// fires and _selectedLayer keeps its old value.
        /// </summary>
        private void SelectActiveLayer()
        {
            if (_designLayers == null || _dataGrid.Rows.Count == 0)
            {
                return;
            }

            _selectedLayer = null;
            for (int i = 0; i < _designLayers.Count; i++)
            {
                var layer = _designLayers[i];
                if (string.Equals(layer.Name, _report.ActiveLayer, StringComparison.InvariantCultureIgnoreCase))
                {
                    _selectedLayer = layer;
                    _dataGrid.Rows[i].Selected = true;
                    if (!_dataGrid.Rows[i].Displayed
                        && _dataGrid.DisplayedRowCount(true) > 0)
                    {
                        _dataGrid.FirstDisplayedScrollingRowIndex = i;
                    }
                }
            }

            RaiseSelectionChanged();
        }

        /// <summary>
        /// Raised once per reselection pass with the layer matched to ActiveLayer.
        /// </summary>
        public event Action<LayerSelectionChangedEventArgs> SelectionChanged;

        private void RaiseSelectionChanged()
        {
            SelectionChanged?.Invoke(new LayerSelectionChangedEventArgs(_selectedLayer));
        }

        /// <summary>
        /// Returns null for a null collection. Otherwise it returns one LayerItem per layer in
        /// collection order, which SelectActiveLayer depends on.
        /// </summary>
        private IList<LayerItem> WrapLayerDesigners(
            IEnumerable<ReportDesigner.LayerDesigner> layerDesigners)
        {
            return layerDesigners?.Select(layerDesigner => new LayerItem(layerDesigner)).ToList();
        }

        /// <summary>
        /// Row object the grid binds to. Each property reads or writes straight through to the
        /// wrapped layer designer, so a grid edit changes the layer itself.
        /// </summary>
        private class LayerItem
        {
            private readonly ReportDesigner.LayerDesigner _layerDesigner;

            public LayerItem(ReportDesigner.LayerDesigner designer)
            {
                _layerDesigner = designer;
            }

            internal ReportDesigner.LayerDesigner Designer
            {
                get { return _layerDesigner; }
            }

            public string Name
            {
                get { return _layerDesigner.Name; }
                set { _layerDesigner.Name = value; }
            }

            /// <summary>
            /// Visibility and lock go through the designer's property descriptors and are applied
            /// to the layer component rather than to the designer object.
            /// </summary>
            public bool DesignerVisible
            {
                get { return (bool)_layerDesigner.DesignerVisibleProperty.GetValue(_layerDesigner.Component); }
                set { _layerDesigner.DesignerVisibleProperty.SetValue(_layerDesigner.Component, value); }
            }

            public bool DesignerLock
            {
                get { return (bool)_layerDesigner.DesignerLockProperty.GetValue(_layerDesigner.Component); }
                set { _layerDesigner.DesignerLockProperty.SetValue(_layerDesigner.Component, value); }
            }

            /// <summary>
            /// When the layer has no data-field descriptor, this reads true and writes are dropped.
            /// </summary>
            public bool DesignerFieldSelectorAvailability
            {
                get
                {
                    return (bool?)_layerDesigner.DesignerDataFieldVisibleProperty
                                   ?.GetValue(_layerDesigner.Component) ?? true;
                }
                set { _layerDesigner.DesignerDataFieldVisibleProperty?.SetValue(_layerDesigner.Component, value); }
            }
        }


        /// <summary>
        /// Answers each GetService call by invoking the supplied function with the requested type
        /// and returning its result unchanged, null included.
        /// </summary>
        internal class DelegateServiceProvider : IServiceProvider
        {
            private readonly Func<Type, object> _lookup;

            public DelegateServiceProvider(Func<Type, object> lookup)
            {
                _lookup = lookup;
            }

            public object GetService(Type t)
            {
                return _lookup(t);
            }
        }

        #region colors

        /// <summary>
        /// Exposes one themable element, the panel background, colored as a panel separator.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<ColorableElement> GetElements()
        {
            return new[]
            {

                new ColorableElement
                {
                    ControlType = ControlType.PanelSeparator,
                    ElementType = ElementType.Background,
                    ApplyColor = c => BackColor = c
                },
            };
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<IColorableControl> GetChildControls()
        {
            // The grid is handed over as this panel's only colorable child.
            return new IColorableControl[] { _dataGrid };
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        /// <summary>
        /// The constructor adds a repaint delegate with +=, so a later plain assignment replaces
        /// that delegate.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action ColorsChanged { get; set; }

        #endregion
    }
}
