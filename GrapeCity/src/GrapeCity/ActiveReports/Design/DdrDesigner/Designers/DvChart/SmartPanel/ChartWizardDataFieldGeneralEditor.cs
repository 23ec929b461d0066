/*
 * Edits the list of value encodings on the selected plot. A list box bound to Values shows the
 * encodings, and a collection toolbar is handed this editor. AddItem, Delete, MoveUp and MoveDown
 * change the collection, and two editors below the list show the expression and aggregate of the
 * selected encoding. Selection changes and collection edits all end in OnSelectedDataFieldChanged.
 * That method raises SelectedDataFieldChanged and ItemChanged, builds fresh editors for the
 * current selection and re-adds every child control. When no encoding can be selected, both
 * editors bind to StubProperty and are disabled. ApplyProperties replaces a Y axis title of
 * "Value" with the display name of the sole encoding's first value.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using AxisType = GrapeCity.DataVisualization.Options.AxisType;
    internal class ChartWizardDataFieldGeneralEditor : ChartWizardFieldEditorBase,
        Services.UI.DataWindowControls.ISortableCollectionWithAddEditor
    {
        private DdrDesigner.ReportViewerWinForms.UI.Controls.ListBoxEx _dataFields;
        private DdrDesigner.Services.UI.DesignerActionUI.Controls.CollectionToolbar _fieldsCollectionToolbar;
        private AssociatedControlGroup _fieldsControlGroup;
        private TypedValueEditor _fieldAggregate;
        private TypedValueEditor _fieldName;

        /// <summary>
        /// Serves as the binding target for the disabled editors when SelectedDataField is null.
        /// </summary>
        public string StubProperty { get; set; }

        private ValueAggregateEncodingCollection Values => ChartDesigner?.SelectedPlot?.Encodings?.Values;

        public ChartWizardDataFieldGeneralEditor(IServiceProvider serviceProvider, DvChartDesigner chartDesigner) : base(serviceProvider, chartDesigner)
        {
            AccessibleName = "DataFieldGeneralPanel";
            _dataFields = new ReportViewerWinForms.UI.Controls.ListBoxEx(ServiceProvider, null);
            _dataFields.BorderStyle = BorderStyle.None;
            _dataFields.IntegralHeight = false;
            _dataFields.TabIndex = 0;
            _dataFields.SelectedIndexChanged += OnSelectedDataFieldIndexChanged;
            // The list is bound to the live collection itself; RefreshDataSource assigns it again.
            _dataFields.DataSource = Values;

            _fieldsCollectionToolbar = new CollectionToolbar((Services.UI.DataWindowControls.INonSortableCollectionEditor)this, ServiceProvider);
            _fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _dataFields, ServiceProvider);
            _fieldsControlGroup.AccessibleName = "ControlGroupPanel";
            _fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;

            // UpdateDataFieldEditors must run before ReInitControls, which adds _fieldName and
            // _fieldAggregate; both are null until the first call.
            UpdateDataFieldEditors();
            ReInitControls();
        }

        void ReInitControls()
        {
            using (new SuspendLayoutTransaction(this))
            {
                // Clearing first removes the editors made for the previous selection.
                // UpdateDataFieldEditors creates new instances rather than rebinding the old ones.
                Controls.Clear();
                Controls.Add(_fieldsControlGroup);
                Controls.Add(_fieldName);
                Controls.Add(_fieldAggregate);
                ArrangeItems();
            }
        }

        void UpdateDataFieldEditors()
        {
            if (SelectedDataField != null)
            {
                // The name editor binds to the first element of the encoding's Value collection,
                // so Value must hold at least one element here.
                var propName = ComponentProperty.Create(SelectedDataField.Value[0], ExpressionPropertyName);
                _fieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ChartWizardFieldLabel, propName);

                // The aggregate editor binds to the encoding itself rather than to one of its
                // values.
                var propAggregate = ComponentProperty.Create(SelectedDataField, AggregatePropertyName);
                _fieldAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AggregateLabel, propAggregate);
            }
            else
            {
                var propName = ComponentProperty.Create(this, nameof(StubProperty));
                _fieldName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                    DvChartSmartPanel.ChartWizardFieldLabel, propName);
                _fieldName.Enabled = false;

                var propAggregate = ComponentProperty.Create(this, nameof(StubProperty));
                _fieldAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                    DvChartSmartPanel.AggregateLabel, propAggregate);
                _fieldAggregate.Enabled = false;
            }
            _fieldName.AccessibleName = "NamePanel";
            _fieldAggregate.AccessibleName = "AggregatePanel";
        }

        public event EventHandler SelectedDataFieldChanged;

        /// <summary>
        /// A change of selection in the list box follows the same path as the toolbar actions.
        /// </summary>
        void OnSelectedDataFieldIndexChanged(object sender, EventArgs e)
        {
            OnSelectedDataFieldChanged();
        }

        void OnSelectedDataFieldChanged()
        {
            // Listeners are notified first, and only then are the editors rebuilt and re-added for
            // the new selection.
            SelectedDataFieldChanged?.Invoke(this, EventArgs.Empty);
            OnItemChanged();
            UpdateDataFieldEditors();
            ReInitControls();
        }

        /// <summary>
        /// BeginUpdate and EndUpdate bracket the rebind so the list box does not repaint partway
        /// through it.
        /// </summary>
        public void RefreshDataSource()
        {
            _dataFields.BeginUpdate();
            _dataFields.DataSource = Values;
            _dataFields.EndUpdate();
        }

        void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        void ArrangeItems()
        {
            if (_fieldsControlGroup != null)
            {
                int gutterSize = GrapeCity.ActiveReports.Design.Controls.LayoutUtils.
                    GetGutter(ControlRendering, _fieldName, _fieldAggregate);
                // For example, with Width 400 and a gutter of 8, each editor is 196 wide and the
                // aggregate editor starts at 204.
                int halfWidth = Width / 2 - gutterSize / 2;

                _fieldsControlGroup.Top = 0;
                _fieldsControlGroup.Width = Width;
                _fieldsControlGroup.Height = _fieldsControlGroup.GetDesiredSize(Size).Height;

                // The two editors share one row directly below the list group.
                _fieldName.Top = _fieldsControlGroup.Bottom;
                _fieldName.Width = halfWidth;
                _fieldName.Height = _fieldName.GetDesiredSize(Size).Height;

                _fieldAggregate.Top = _fieldName.Top;
                _fieldAggregate.Left = halfWidth + gutterSize;
                _fieldAggregate.Width = halfWidth;
                _fieldAggregate.Height = _fieldAggregate.GetDesiredSize(Size).Height;

                // Setting Height raises Resize, and ArrangeItems runs again. The repeat yields the
                // same height, so it stops there.
                Height = _fieldName.Bottom;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }

        public ValueAggregateEncodingDesigner SelectedDataField
        {
            get
            {
                var index = _dataFields.SelectedIndex;

                // An index past the end, for example 5 with 3 values, yields null. So does an
                // empty or missing collection.
                if (Values == null || Values.Count == 0 || index >= Values.Count)
                    return null;
                // A SelectedIndex of -1 means nothing is selected in the list. The first encoding
                // is then edited, so a non-empty collection always has an active encoding.
                if (index == -1 && Values.Count > 0)
                    return Values[0];
                return Values[index];
            }
        }

        public void MoveUp()
        {
            if (!CanMoveUp) return;

            // The index from before the move is passed along with the object so the collection can
            // locate and shift it.
            var prevIndex = _dataFields.SelectedIndex;

            _dataFields.BeginUpdate();
            try
            {
                ValueAggregateEncodingDesigner selectedObject = Values[_dataFields.SelectedIndex];
                Values.MoveUpWithNotify(selectedObject, prevIndex);
                // SelectedIndex is not set here; the editors are rebuilt for whatever index the
                // list box now reports.
                OnSelectedDataFieldChanged();
            }
            finally
            {
                // The finally block makes EndUpdate run even when the move or the rebuild throws.
                _dataFields.EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!CanMoveDown) return;

            var prevIndex = _dataFields.SelectedIndex;

            _dataFields.BeginUpdate();
            try
            {
                ValueAggregateEncodingDesigner selectedObject = Values[_dataFields.SelectedIndex];
                Values.MoveDownWithNotify(selectedObject, prevIndex);
                OnSelectedDataFieldChanged();
            }
            finally
            {
                _dataFields.EndUpdate();
            }
        }

        public bool CanMoveUp
        {
            get
            {
                // Both index 0 and -1 give false.
                return _dataFields.SelectedIndex > 0;
            }
        }

        public bool CanMoveDown
        {
            get
            {
                // With 3 items, indices 0 and 1 give true, while index 2 and index -1 give false.
                return _dataFields.SelectedIndex >= 0 && _dataFields.SelectedIndex < _dataFields.Items.Count - 1;
            }
        }

        public void AddItem()
        {
            _dataFields.BeginUpdate();
            try
            {
                // The new encoding has an empty expression and no aggregate. The selection then
                // goes to the last list item, which is taken to be the encoding just added.
                ChartDesigner.AddValueToPlot(ExpressionInfo.EmptyString, AggregateType.None);
                _dataFields.SelectedIndex = _dataFields.Items.Count - 1;
                OnSelectedDataFieldChanged();
            }
            finally
            {
                _dataFields.EndUpdate();
            }
        }

        public void Delete()
        {
            if (!CanDelete || _dataFields.SelectedIndex < 0) return;

            var prevIndex = _dataFields.SelectedIndex;

            _dataFields.BeginUpdate();
            try
            {
                ValueAggregateEncodingDesigner selectedObject = Values[prevIndex];
                Values.RemoveWithNotify(selectedObject);
                // The selection after removal works as follows, with 3 items. Deleting index 2
                // leaves 2 items and selects index 1. Deleting index 0 selects index 0, which is
                // now the former second item. Deleting the only item leaves -1.
                if (_dataFields.Items.Count > 0 && prevIndex >= _dataFields.Items.Count)
                    _dataFields.SelectedIndex = _dataFields.Items.Count - 1;
                else
                    _dataFields.SelectedIndex = _dataFields.Items.Count == 0 ? -1 : prevIndex;
                OnSelectedDataFieldChanged();
            }
            finally
            {
                _dataFields.EndUpdate();
            }
        }

        /// <summary>
        /// Checked against the collection, not against the selection; Delete itself refuses an
        /// index of -1.
        /// </summary>
        public bool CanDelete => Values.Count > 0;

        /// <summary>
        /// Returns the live collection, which is null when the plot has no Encodings or Values.
        /// </summary>
        public ICollection GetEntries()
        {
            return Values;
        }

        public event EventHandler ItemChanged;

        public override void ApplyProperties()
        {
            // The axis title is only touched when exactly one encoding exists.
            if (Values.Count == 1)
            {
                var selectedField = Values[0];
                if (selectedField.Value.Count > 0)
                {
                    // The display name comes from the component of the encoding's first value.
                    var selectedFieldDisplayName = selectedField.Value[0].Component.Value.GetDisplayName();
                    // FirstOrDefault may return null if no Y axis lists this plot, and the next
                    // line checks for it.
                    var selectedChart = Chart.PlotArea.Axes.FirstOrDefault(axis => axis.Type == AxisType.Y && axis.Plots.Contains(ChartDesigner.SelectedPlot.Name));
                    // Only a title equal to the literal "Value" is replaced; any other title,
                    // including one set by hand, stays as it is.
                    if (selectedChart != null && selectedChart.Title == "Value")
                    {
                        selectedChart.Title = ExpressionInfo.FromString(selectedFieldDisplayName);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The event's subscribers are dropped and the list box handler is removed before base
            // disposal, so later list events no longer reach this editor.
            SelectedDataFieldChanged = null;
            _dataFields.SelectedIndexChanged -= OnSelectedDataFieldIndexChanged;
            base.Dispose(disposing);
        }
    }
}
