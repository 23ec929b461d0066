/*
 * Lists the selected plot's value encodings in a bound list box with an add/delete/reorder
 * toolbar, above a child smart panel built by DvChartSmartPanelBuilder for editing values. The
 * child panel is enabled only while the collection has entries, and AddItem and Delete switch it
 * on and off. Every selection or list change ends in OnSelectedDataFieldChanged, which raises
 * SelectedDataFieldChanged and then ItemChanged so listeners can rebind to SelectedDataField.
 * OnLayout clears a cached size, and DoLayout then places the child panel under the list group to
 * fill the rest of the client area.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal
    class ChartPlotDataFieldsListPage : ChartPageBase, ISortableCollectionWithAddEditor
    {
        #region Component Designer-controlled Editor Data Members

        /// <summary>
        /// Both the list box's DataSource and the collection that Delete and the move commands
        /// edit, so list indexes match collection indexes.
        /// </summary>
        private ValueAggregateEncodingCollection _values;

        private ListBoxEx _dataFields;
        private CollectionToolbar _fieldsCollectionToolbar;
        private AssociatedControlGroup _fieldsControlGroup;

        private SmartPanelControl _childPanel;

        #endregion Component Designer-controlled Editor Data Members
        /// <summary>
        /// Backing field for the SelectedDataFieldChanged event; Dispose sets it to null to drop
        /// every subscriber.
        /// </summary>
        private EventHandler _selectedDataFieldChanged;
        /// <summary>
        /// Size.Empty means the layout must be recomputed; DoLayout fills it in and OnLayout resets
        /// it on each layout pass.
        /// </summary>
        private Size _cachedSize = Size.Empty;

        public ChartPlotDataFieldsListPage(DvChartDesigner designer) : base(designer, "PlotDataFields_Panel")
        {
            _values = designer.SelectedPlot.Encodings.Values;
            InitializeComponent();
            // The child panel starts disabled and is enabled here only when the plot already has
            // values.
            if (_values.Count > 0)
            {
                _childPanel.Enabled = true;
            }

            VisibleChanged += OnVisibleChanged;
        }
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // Each time the page is shown, the first value is selected and listeners are told to
            // rebind to it.
            if (_dataFields.Items.Count > 0)
            {
                _dataFields.SelectedIndex = 0;
                OnSelectedDataFieldChanged();
            }
        }
        private void InitializeComponent()
        {
            _childPanel = new SmartPanelControl(ServiceProvider);
            _dataFields = new ListBoxEx(ServiceProvider);

            _dataFields.BorderStyle = BorderStyle.None;
            _dataFields.IntegralHeight = false;
            _dataFields.TabIndex = 0;
            _dataFields.SelectedIndexChanged += OnSelectedDataFieldIndexChanged;
            _dataFields.DataSource = _values;

            _fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _dataFields, ServiceProvider);
            _fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;

            _childPanel.WizardGroup = DvChartSmartPanelBuilder.BuildPlotChildSmartPanel(this, ChartDesigner);
            _childPanel.Style = SmartPanelStyle.DocumentView;
            _childPanel.Enabled = false;

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_fieldsControlGroup);
                Controls.Add(_childPanel);
            }
        }

        public event EventHandler SelectedDataFieldChanged
        {
            add { _selectedDataFieldChanged += value; }
            remove { _selectedDataFieldChanged -= value; }
        }

        private void OnSelectedDataFieldIndexChanged(object sender, EventArgs e)
        {
            OnSelectedDataFieldChanged();
        }

        private void OnSelectedDataFieldChanged()
        {
            if (_selectedDataFieldChanged != null)
            {
                _selectedDataFieldChanged(this, EventArgs.Empty);
            }
            OnItemChanged();
        }

        /// <summary>
        /// Assigning the collection to DataSource again makes the list re-read it, for changes made
        /// outside this page's own commands.
        /// </summary>
        public void RefreshDataSource()
        {
            _dataFields.BeginUpdate();
            _dataFields.DataSource = _values;
            _dataFields.EndUpdate();
        }

        private EventHandler _itemChanged;

        private void OnItemChanged()
        {
            if (_itemChanged != null)
            {
                _itemChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (_dataFields == null)
            {
                return;
            }

            // Clearing the cache makes every layout pass recompute positions from the current
            // client size.
            _cachedSize = Size.Empty;
            DoLayout();
        }

        private Size DoLayout()
        {
            if (_cachedSize == Size.Empty)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    int gap = LayoutUtils.GetGap(ControlRendering, _fieldsControlGroup, _childPanel);
                    // The child panel starts below the list group with the rendering gap plus 6
                    // pixels; for example, a group bottom of 100 and a gap of 4 gives 110.
                    int topOffset = _fieldsControlGroup.Bottom + gap + 6;

                    int leftOffset = LayoutUtils.GetIndention(ControlRendering, _childPanel);

                    //don't use the Bounds as the control may yet not be parented.  setbounds will defer when unparented.
                    _childPanel.SetBounds(leftOffset, topOffset, ClientSize.Width - leftOffset, ClientSize.Height - topOffset);
                    // The cached height runs to the child panel's bottom, which with the bounds
                    // above equals the client height.
                    topOffset = _childPanel.Bottom;

                    _cachedSize = new Size(ClientSize.Width, topOffset);
                }
            }

            return _cachedSize;
        }

        public ValueAggregateEncodingDesigner SelectedDataField
        {
            get
            {
                int idx = _dataFields.SelectedIndex;
                // With 2 values, index -1 yields value 0 and index 2 yields null; an empty or null
                // collection always yields null.
                if (_values == null || _values.Count == 0 || idx >= _values.Count)
                    return null;
                if (idx == -1 && _values.Count > 0)
                    return _values[0];
                return _values[idx];
            }
        }

        public override Guid UserContext { get { return SmartPanelContexts.DvChartPlotDataFieldsContext; } }

        public void MoveUp()
        {
            if (!CanMoveUp)
                return;

            int selectedIndex = _dataFields.SelectedIndex;

            _dataFields.BeginUpdate();
            try
            {
                var expressionDesigner = _values[_dataFields.SelectedIndex];
                _values.MoveUpWithNotify(expressionDesigner, selectedIndex);

                OnSelectedDataFieldChanged();
            }
            finally
            {
                _dataFields.EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!CanMoveDown)
                return;

            int selectedIndex = _dataFields.SelectedIndex;

            _dataFields.BeginUpdate();
            try
            {
                var expressionDesigner = _values[_dataFields.SelectedIndex];
                _values.MoveDownWithNotify(expressionDesigner, selectedIndex);

                OnSelectedDataFieldChanged();
            }
            finally
            {
                _dataFields.EndUpdate();
            }
        }

        public bool CanMoveUp
        {
            get { return _dataFields.SelectedIndex > 0; }
        }

        public bool CanMoveDown
        {
            get { return _dataFields.SelectedIndex >= 0 && _dataFields.SelectedIndex < _dataFields.Items.Count - 1; }
        }

        public void AddItem()
        {
            _dataFields.BeginUpdate();
            try
            {
                // The value is added through the chart designer with an empty expression and no
                // aggregate, and the new last entry is then selected.
                ChartDesigner.AddValueToPlot(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.EmptyString, AggregateType.None);
                _dataFields.SelectedIndex = _dataFields.Items.Count - 1;
                OnSelectedDataFieldChanged();
            }
            finally
            {
                _dataFields.EndUpdate();
            }

            // Adding the first value enables the child panel.
            if (_dataFields.Items.Count > 0)
            {
                _childPanel.Enabled = true;
            }
        }

        public void Delete()
        {
            if (!CanDelete)
                return;

            int selectedIndex = _dataFields.SelectedIndex;

            _dataFields.BeginUpdate();
            try
            {
                var expressionDesigner = _values[selectedIndex];
                _values.RemoveWithNotify(expressionDesigner);

                // Deleting index 2 of 3 selects index 1, deleting index 0 of 3 keeps index 0, and
                // deleting the only value sets -1.
                if ((_dataFields.Items.Count > 0) && (selectedIndex >= _dataFields.Items.Count))
                {
                    _dataFields.SelectedIndex = _dataFields.Items.Count - 1;
                }
                else
                {
                    _dataFields.SelectedIndex = (_dataFields.Items.Count == 0) ? -1 : selectedIndex;
                }

                OnSelectedDataFieldChanged();
            }
            finally
            {
                _dataFields.EndUpdate();
            }

            // Once no values remain, the child panel is disabled.
            if (_dataFields.Items.Count == 0)
            {
                _childPanel.Enabled = false;
            }
        }

        public bool CanDelete
        {
            get { return _dataFields.SelectedIndex >= 0; }
        }

        public ICollection GetEntries()
        {
            return _values;
        }

        protected override void Dispose(bool disposing)
        {
            // Drops all SelectedDataFieldChanged subscribers and detaches the list handler before
            // base disposal.
            _selectedDataFieldChanged = null;
            _dataFields.SelectedIndexChanged -= OnSelectedDataFieldIndexChanged;
            base.Dispose(disposing);
        }

        public event EventHandler ItemChanged
        {
            add { _itemChanged += value; }
            remove { _itemChanged -= value; }
        }
    }
}
