/*
 * Hosts a layer grid beneath a toolbar of four buttons: add, remove, bring to front and send to
 * back. The designer reference, selection event, grid sizing and the colour-theming members all
 * forward to the inner grid. A button click runs the matching designer action through the grid's
 * designer service. After each click, and whenever the grid calls its UI-update callback, the
 * enabled state of every button is read again from that service. The toolbar starts disabled and
 * is switched on only while the grid has a report.
 */
namespace GrapeCity.ActiveReports.Design
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing.Design;
    using GrapeCity.ActiveReports.Design.Controls;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.Design.ArDesigner;
    using GrapeCity.ActiveReports.Viewer.Win;
    using GrapeCity.ActiveReports.Viewer.Win.Theming;
    using System.Collections.Generic;
    using LayerCollectionGrid = GrapeCity.ActiveReports.Design.LayerListBase;
    using LayerDataGridView = GrapeCity.ActiveReports.Design.CustomGridView;

    /// <summary>
    /// Defines the LayerList class.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(CommonResources), "CommonResources.LayerList.bmp")]
    [DescriptionResource("Desc_LayerList")]
    public sealed class LayerList : UserControl, IObservableColorableControl, IColorableControl
    {
        /// <summary>
        /// The inner grid that almost every member forwards to; it is created in
        /// InitializeComponent, so it exists once the constructor has run.
        /// </summary>
        LayerCollectionGrid listBase;
        private ToolbarEx _collectionToolbar;
        private ToolbarButton _btnNew;
        private ToolbarButton _btnRemove;
        private ToolbarButton _btnSendToBack;
        private ToolbarButton _btnBringToFront;

        /// <summary>
        /// Initializes a new instance of the LayerList class.
        /// </summary>
        public LayerList() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the LayerList class.
        /// </summary>
        public LayerList(IThemeManager themeManager)
        {
            // Builds the grid and the toolbar. A null theme manager, as passed by the
            // parameterless constructor, goes unchanged to both.
            InitializeComponent(themeManager);
            Font = DefaultFontFactory.ApplicationDefaultFont;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        }

        /// <summary>
        /// Gets or sets the reference for ActiveReports Designer.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [Category("Designer")]
        [DescriptionResource("Desc_ReportExplorer_ReportDesigner")]
        public Designer ReportDesigner
        {
            get { return this.listBase.ReportDesigner; }
            set { this.listBase.ReportDesigner = value; }
        }

        /// <summary>
        /// Occurs when selection changed.
        /// </summary>
        public event Action<LayerSelectionChangedEventArgs> SelectionChanged
        {
            add { this.listBase.SelectionChanged += value; }
            remove { this.listBase.SelectionChanged -= value; }
        }

        /// <summary>
        /// Sets size of the data grid.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void UpdateSizeOfDataGrid() => listBase.UpdateSizeOfDataGrid();

        /// <summary>
        /// The toolbar's service provider looks services up on the current report's site each time
        /// one is requested, and yields null while the grid has no report. The name, visibility and
        /// lock columns are always present; the data-field-visible column is added only for the
        /// licence levels accepted by IsProfessionalOrTrial. The UI-update lambda reads the toolbar
        /// and buttons only when it is called, not when it is assigned. The Fill-docked grid is
        /// added before the Top-docked toolbar, so WinForms lays the toolbar out first and the grid
        /// fills the space left below it.
        /// </summary>
        private void InitializeComponent(IThemeManager themeManager = null)
        {
            var toolbarService = new LayerCollectionGrid.DelegatingServiceProvider(_serviceType => this.listBase.Report?.Component.Site.GetService(_serviceType));

            var controls = new Dictionary<string, LayerColumnSettings>()
            {
                { LayerCollectionGrid.LayerNameProperty, new LayerColumnSettings { HeaderText = CommonResources.LayerNameColumnHeader, Alignment = DataGridViewContentAlignment.MiddleLeft } },
                { LayerCollectionGrid.LayerDesignerVisibleProperty, new LayerColumnSettings { HeaderText = CommonResources.LayerVisibilityColumnHeader, Alignment = DataGridViewContentAlignment.MiddleCenter } },
                { LayerCollectionGrid.LayerDesignerLockProperty, new LayerColumnSettings { HeaderText = CommonResources.LayerLockColumnHeader, Alignment = DataGridViewContentAlignment.MiddleCenter } }
            };

            if (DesignExtensions.IsProfessionalOrTrial(LicenseInfo.LicenseLevel))
            {
                controls.Add(LayerCollectionGrid.LayerDesignerDataFieldVisibleProperty, new LayerColumnSettings { HeaderText = CommonResources.LayerDataFieldVisibleColumnHeader, Alignment = DataGridViewContentAlignment.MiddleCenter });
            }

            this.listBase = new LayerCollectionGrid(controls, themeManager);
            this.listBase.DataGridView.BorderStyle = BorderStyle.None;
            this.listBase.DataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.listBase.DataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.listBase.DataGridView.EnableHeadersVisualStyles = false;
            this.listBase.DataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.listBase.UpdateUIAction = () =>
            {
                this._collectionToolbar.Enabled = listBase.Report != null;

                this.UpdateButtonState();
            };
            this.listBase.Dock = DockStyle.Fill;
            this.listBase.Location = new System.Drawing.Point(0, 0);
            this.listBase.Name = "listBase";
            this.listBase.TabIndex = 0;

            this._collectionToolbar = new ToolbarEx(toolbarService, themeManager);
            this._collectionToolbar.AccessibleName = CommonSmartPanel.ToolbarName;
            this._collectionToolbar.Enabled = false;


            this._btnNew = new ToolbarButton(toolbarService)
            {
                Image = CommonSmartPanel.Add,
                Text = CommonSmartPanel.NewButtonText,
                Alignment = LeftRightAlignment.Left
            };
            _btnNew.Control.AccessibleName = CommonSmartPanel.NewButtonName;

            this._btnRemove = new ToolbarButton(toolbarService)
            {
                Image = CommonSmartPanel.Remove,
                Text = CommonSmartPanel.RemoveButtonText,
                Alignment = LeftRightAlignment.Left
            };
            _btnRemove.Control.AccessibleName = CommonSmartPanel.RemoveButtonName;

            this._btnBringToFront = new ToolbarButton(toolbarService)
            {
                Image = Images.CmdBringToFront,
                Text = CommonResources.cbBringToFront,
                Alignment = LeftRightAlignment.Left
            };
            _btnBringToFront.Control.AccessibleName = CommonSmartPanel.BringToFrontButtonName;

            this._btnSendToBack = new ToolbarButton(toolbarService)
            {
                Image = Images.CmdSendToBack,
                Text = CommonResources.cbSendToBack,
                Alignment = LeftRightAlignment.Left
            };
            _btnSendToBack.Control.AccessibleName = CommonSmartPanel.SendToBackButtonName;

            _collectionToolbar.Items.Add(_btnNew);
            _collectionToolbar.Items.Add(_btnRemove);
            _collectionToolbar.Items.Add(_btnBringToFront);
            _collectionToolbar.Items.Add(_btnSendToBack);
            _collectionToolbar.ItemCommand += CollectionToolbarItemCommand;

            UpdateButtonState();

            _collectionToolbar.Dock = DockStyle.Top;

            Controls.Add(listBase);
            Controls.Add(_collectionToolbar);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void Dispose(bool disposing)
        {
            // base.Dispose sits in finally, so it still runs if detaching the handler throws.
            try
            {
                if (disposing)
                {
                    _collectionToolbar.ItemCommand -= CollectionToolbarItemCommand;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Each button follows QueryActionEnabled. With no designer service, all four buttons are
        /// disabled.
        /// </summary>
        private void UpdateButtonState()
        {
            _btnNew.Enabled = QueryActionEnabled(DesignerAction.AddLayer);
            _btnRemove.Enabled = QueryActionEnabled(DesignerAction.DeleteLayer);
            _btnBringToFront.Enabled = QueryActionEnabled(DesignerAction.LayerBringToFront);
            _btnSendToBack.Enabled = QueryActionEnabled(DesignerAction.LayerSendToBack);
        }

        /// <summary>
        /// Returns false when there is no designer service. Otherwise the action must be allowed by
        /// the service and the grid's report must not be a content report; a content report
        /// disables every button whatever the service says.
        /// </summary>
        bool QueryActionEnabled(DesignerAction action)
        {
            var designerService = listBase.DesignerService;
            if (designerService == null)
                return false;
            return designerService.QueryActionEnabled(action) && !listBase.Report.IsContentReport;
        }

        /// <summary>
        /// The item is checked against each button in turn, and it can equal at most one of them.
        /// The states are refreshed after every command, including one from an item that matches no
        /// button, because running an action can change which actions are allowed.
        /// </summary>
        private void CollectionToolbarItemCommand(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
        {
            if (e.Item == _btnNew)
            {
                var designerService = listBase.DesignerService;
                if (designerService != null)
                {
                    designerService.ExecuteAction(DesignerAction.AddLayer);
                }
            }
            if (e.Item == _btnRemove)
                listBase.DesignerService?.ExecuteAction(DesignerAction.DeleteLayer);
            if (e.Item == _btnBringToFront)
                listBase.DesignerService?.ExecuteAction(DesignerAction.LayerBringToFront);
            if (e.Item == _btnSendToBack)
                listBase.DesignerService?.ExecuteAction(DesignerAction.LayerSendToBack);
            UpdateButtonState();
        }

        /// <summary>
        /// Internal pass-throughs to the grid's selected layer, selection service, view and
        /// visibility flag.
        /// </summary>
        internal DdrDesigner.Designers.ReportDesigner.LayerDesigner SelectedLayer => listBase.SelectedLayer;

        internal DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService SelectionService => listBase.SelectionService;

        internal LayerDataGridView FOR_TESTS_ONLY_DataGrid => listBase.DataGridView;

        internal bool FOR_TESTS_ONLY_Visible => listBase._visible;


        /// <summary>
        /// The colour-theming members go through the grid's IObservableColorableControl and
        /// IColorableControl implementations. Theming applied to this control therefore reads and
        /// sets the grid's callbacks, child controls and elements.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action ColorsChanged
        {
            get { return ((IObservableColorableControl)listBase).ColorsChanged; }

            set { ((IObservableColorableControl)listBase).ColorsChanged = value; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Action<IColorableControl> ReApplyColors
        {
            get { return ((IColorableControl)listBase).ReApplyColors; }

            set { ((IColorableControl)listBase).ReApplyColors = value; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<IColorableControl> GetChildControls()
        {
            return ((IColorableControl)listBase).GetChildControls();
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<ColorableElement> GetElements()
        {
            return ((IColorableControl)listBase).GetElements();
        }
    }
}
