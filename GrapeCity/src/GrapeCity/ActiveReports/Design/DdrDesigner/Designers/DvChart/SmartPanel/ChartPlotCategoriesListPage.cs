/*
 * Shows the selected plot's category value expressions in a bound list with an add/delete/reorder
 * toolbar, plus editors for the selected expression and for the category's sorting field,
 * direction and aggregate. The panel has two layouts: the list group alone while nothing is
 * selected, or the list followed by the value and sorting editors. _valueEditorInitialized records
 * which layout is active. Each toolbar action edits the collection through its notifying methods
 * inside BeginUpdate/EndUpdate, then fixes the selection and calls OnSelectedCategoryFieldChanged.
 * That method builds, removes or rebinds the editors and then raises ItemChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Passes itself to its CollectionToolbar, so the toolbar's buttons call back into MoveUp,
    /// MoveDown, AddItem and Delete and read CanAdd, CanMoveUp, CanMoveDown and CanDelete.
    /// </summary>
    internal
    class ChartPlotCategoriesListPage
      : ChartPageBase, ISortableCollectionWithControllableAddEditor
    {
        #region Component Designer-controlled Editor Data Members

        /// <summary>
        /// Used both as the list box's DataSource and as the model the toolbar commands edit, so a
        /// list index and a collection index refer to the same item.
        /// </summary>
        private DesignExpressionCollection _categoryValues;

        private ListBoxEx _categoryFields;
        private CollectionToolbar _fieldsCollectionToolbar;
        private AssociatedControlGroup _fieldsControlGroup;

        /// <summary>
        /// Stays null until InitializeCategoryValueEditor first runs, which happens only once an
        /// item exists.
        /// </summary>
        private TypedValueEditor _fieldValue;

        private CategoryEncodingDesigner _category;

        private ControlGroupHeadingLabel _sortingGroupLabel;
        private TypedValueEditor _sortingField;
        private TypedValueEditor _sort;
        private TypedValueEditor _sortingAggregate;

        #endregion Component Designer-controlled Editor Data Members

        /// <summary>
        /// True while the value and sorting editors are on the panel;
        /// OnSelectedCategoryFieldChanged reads it to choose between building, removing or
        /// rebinding them.
        /// </summary>
        private bool _valueEditorInitialized;

        public ChartPlotCategoriesListPage(DvChartDesigner designer) : base(designer, "PlotCategories_Panel")
        {
            _categoryValues = designer.SelectedPlot.Encodings.Category.Values;
            InitializeComponent();
            // A plot with no category values starts with the list group alone, and the editors are
            // built later when an item gets selected.
            if (_categoryValues.Count > 0)
            {
                InitializeCategoryValueEditor();
            }

            VisibleChanged += OnVisibleChanged;
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // Covers a list that was emptied while the page was hidden: SelectedCategoryField is
            // null, so the call drops the panel back to the list-only layout.
            if (_categoryFields.Items.Count == 0 && _valueEditorInitialized)
            {
                OnSelectedCategoryFieldChanged();
            }

            if (_categoryFields.Items.Count > 0)
            {
                // Each time the page is shown, the selection resets to the first item and the
                // editors are rebound to it.
                _categoryFields.SelectedIndex = 0;
                OnSelectedCategoryFieldChanged();
            }
            if (_fieldsCollectionToolbar != null)
                _fieldsCollectionToolbar.UpdateButtonState();
        }

        private const string _expressionPropertyName = "Expression";
        private const string _sortAggregatePropertyName = "SortingAggregate";
        private const string _sortDirectionPropertyName = "Sort";
        private const string _sortFieldPropertyName = "SortingField";
        /// <summary>
        /// Names the list box's DisplayMember, so each entry is shown by its Name property.
        /// </summary>
        private const string _expressionDesignerDisplayName = "Name";

        private void InitializeComponent()
        {
            _categoryFields = new ListBoxEx(ServiceProvider);

            _categoryFields.BorderStyle = BorderStyle.None;
            _categoryFields.IntegralHeight = false;
            _categoryFields.TabIndex = 0;
            _categoryFields.SelectedIndexChanged += OnSelectedCategoryFieldIndexChanged;
            _categoryFields.DataSource = _categoryValues;
            _categoryFields.DisplayMember = _expressionDesignerDisplayName;

            _category = this.ChartDesigner.SelectedPlot.Encodings.Category;

            _fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _categoryFields, ServiceProvider);
            _fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;


            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_fieldsControlGroup);
            }
        }

        private void InitializeCategoryValueEditor()
        {
            // The expression editor is bound to the selected item, while the three sorting editors
            // below are bound to the shared category encoding and so keep the same target whatever
            // item is selected.
            _fieldValue = new TypedValueEditor(
                ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.ExpressionLabel,
                SelectedCategoryField, _expressionPropertyName);

            _sortingGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.SortingGroupLabel };

            _sortingField = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.SortingFieldLabel, _category, _sortFieldPropertyName);
            _sort = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.SortDirectionLabel, _category, _sortDirectionPropertyName);
            _sortingAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.SortingAggregateLabel, _category, _sortAggregatePropertyName);

            using (new SuspendLayoutTransaction(this, true))
            {
                // Clearing and re-adding fixes the order of the controls, with the list group
                // first and the editors after it.
                Controls.Clear();
                Controls.Add(_fieldsControlGroup);
                Controls.Add(_fieldValue);
                Controls.Add(_sortingGroupLabel);
                Controls.Add(_sortingField);
                Controls.Add(_sort);
                Controls.Add(_sortingAggregate);
            }

            _valueEditorInitialized = true;
        }

        private void OnSelectedCategoryFieldIndexChanged(object sender, EventArgs e)
        {
            OnSelectedCategoryFieldChanged();
        }

        /// <summary>
        /// Three cases: an item is selected but no editors exist yet, so they are built; nothing is
        /// selected while editors exist, so the list-only layout is restored; or an item is
        /// selected and editors exist, so only the expression editor is retargeted.
        /// </summary>
        private void OnSelectedCategoryFieldChanged()
        {
            //"if (SelectedCategoryField != null)" - if the collection had only one item and it was deleted, the value editor would be seen on the panel
            //for some moment, but it will be not wanted. With this condition we show the value editor only if there is at least one item in the collection.
            if (SelectedCategoryField != null && !_valueEditorInitialized)
            {
                InitializeCategoryValueEditor();
            }
            else
            {
                if (SelectedCategoryField == null)
                {
                    if (_valueEditorInitialized)
                    {
                        using (new SuspendLayoutTransaction(this, true))
                        {
                            Controls.Clear();
                            Controls.Add(_fieldsControlGroup);
                        }
                        _valueEditorInitialized = false;
                    }
                }
                else
                {
                    if (_valueEditorInitialized)
                    {
                        // Retargeting the existing editor avoids rebuilding the controls when the
                        // selection moves between items.
                        var value = ComponentProperty.Create(SelectedCategoryField, _expressionPropertyName);
                        _fieldValue.ComponentProperty = value;
                    }

                }
            }

            OnItemChanged();
        }

        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public ExpressionDesigner SelectedCategoryField
        {
            get
            {
                // With 3 items, index -1 yields item 0, index 3 yields null and index 1 yields
                // item 1; an empty or null collection always yields null.
                int idx = _categoryFields.SelectedIndex;
                if (_categoryValues == null || _categoryValues.Count == 0 || idx >= _categoryValues.Count)
                    return null;
                if (idx == -1 && _categoryValues.Count > 0)
                    return _categoryValues[0];
                return _categoryValues[idx];
            }
        }

        public override Guid UserContext { get { return SmartPanelContexts.DvChartPlotCategoriesContext; } }

        public void MoveUp()
        {
            if (!CanMoveUp)
                return;

            int selectedIndex = _categoryFields.SelectedIndex;

            _categoryFields.BeginUpdate();
            try
            {
                ExpressionDesigner expressionDesigner = _categoryValues[_categoryFields.SelectedIndex];
                // The index is read before the move so the collection gets the item's original
                // position.
                _categoryValues.MoveUpWithNotify(expressionDesigner, selectedIndex);

                OnSelectedCategoryFieldChanged();
            }
            finally
            {
                _categoryFields.EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!CanMoveDown)
                return;

            int selectedIndex = _categoryFields.SelectedIndex;

            _categoryFields.BeginUpdate();
            try
            {
                ExpressionDesigner expressionDesigner = _categoryValues[_categoryFields.SelectedIndex];
                _categoryValues.MoveDownWithNotify(expressionDesigner, selectedIndex);

                OnSelectedCategoryFieldChanged();
            }
            finally
            {
                _categoryFields.EndUpdate();
            }
        }

        public bool CanAdd()
        {
            // Adding categories is blocked for pyramid, funnel and pie plots; AddItem checks this
            // and does nothing when it is false.
            return ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.Pyramid
                && ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.Funnel
                && ChartDesigner.SelectedPlot.Component.PlotChartType != PlotChartType.Pie;
        }

        public bool CanMoveUp
        {
            get { return _categoryFields.SelectedIndex > 0; }
        }

        public bool CanMoveDown
        {
            // With 3 items, index 1 can move down but index 2 cannot, and -1 (no selection) is
            // excluded.
            get { return _categoryFields.SelectedIndex >= 0 && _categoryFields.SelectedIndex < _categoryFields.Items.Count - 1; }
        }

        public void AddItem()
        {
            if (!CanAdd())
                return;

            _categoryFields.BeginUpdate();
            try
            {
                _categoryValues.AddWithNotify();

                // Selects the last entry, taken to be the item just added, so the editors bind to
                // it.
                _categoryFields.SelectedIndex = _categoryFields.Items.Count - 1;

                OnSelectedCategoryFieldChanged();
            }
            finally
            {
                _categoryFields.EndUpdate();
            }
        }

        public void Delete()
        {
            if (!CanDelete)
                return;

            int selectedIndex = _categoryFields.SelectedIndex;

            _categoryFields.BeginUpdate();
            try
            {
                ExpressionDesigner expressionDesigner = _categoryValues[selectedIndex];
                _categoryValues.RemoveWithNotify(expressionDesigner);

                // Keeps the selection at the same position or the nearest one below it: deleting
                // index 2 of 3 selects index 1, deleting index 0 of 3 keeps index 0, and deleting
                // the only item sets -1.
                if ((_categoryFields.Items.Count > 0) && (selectedIndex >= _categoryFields.Items.Count))
                {
                    _categoryFields.SelectedIndex = _categoryFields.Items.Count - 1;
                }
                else
                {
                    _categoryFields.SelectedIndex = (_categoryFields.Items.Count == 0) ? -1 : selectedIndex;
                }

                OnSelectedCategoryFieldChanged();
            }
            finally
            {
                _categoryFields.EndUpdate();
            }
        }

        public bool CanDelete
        {
            get { return _categoryFields.SelectedIndex >= 0; }
        }

        public ICollection GetEntries()
        {
            return _categoryValues;
        }

        public event EventHandler ItemChanged;

        protected override void Dispose(bool disposing)
        {
            // Detaches the list handler before disposal so a late selection change cannot reach
            // editors that have been torn down.
            _categoryFields.SelectedIndexChanged -= OnSelectedCategoryFieldIndexChanged;
            base.Dispose(disposing);
        }
    }
}
