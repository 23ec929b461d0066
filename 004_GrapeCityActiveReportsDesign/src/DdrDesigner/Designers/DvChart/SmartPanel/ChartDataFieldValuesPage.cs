/*
 * Provides a smart-panel page that lists the entries of the data field selected in an owning list
 * page and edits the selected entry. A simple field's entries come from its Value collection and a
 * complex field's entries come from its Subfields. The list control is bound to whichever
 * collection applies, and the entry under its selection drives up to three editors: expression,
 * caption and key. Selection changes in the owner list arrive through its SelectedDataFieldChanged
 * event. Selection changes inside this page build, refresh or drop the editors, raise ItemChanged
 * and ask the owner list to rebind. Move, add and delete go through the collections' notifying
 * methods and then rerun that same selection handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartDataFieldValuesPage : ChartPageBase, ISortableCollectionWithAddEditor
    {
        #region Fields

        /// <summary>
        /// List page whose SelectedDataField this page shows; it is also asked to rebind after each
        /// selection change made here.
        /// </summary>
        private ChartPlotDataFieldsListPage _ownerList;
        /// <summary>
        /// True while the expression, caption and key editors are built and added; it decides
        /// whether selection handling builds, refreshes or discards them.
        /// </summary>
        private bool _isEditorsInitialized;

        #endregion Fields

        #region Constructors

        public ChartDataFieldValuesPage(DvChartDesigner designer, ChartPlotDataFieldsListPage ownerList)
            : base(designer, "FieldValueEdit_Panel")
        {
            _ownerList = ownerList;
            // The layout is built only when a field is already selected; otherwise
            // OnSelectedDataFieldChanged builds it later, when the first field arrives.
            _currentDataField = _ownerList.SelectedDataField;
            if (_currentDataField != null)
            {
                InitializeComponent();
                // Editors need an entry to bind to, so a field with no entries gets only the list.
                if (DataFieldHasValues)
                {
                    InitializeEditors();
                }
            }
            // Subscribed whether or not a field was selected, so a later selection still reaches
            // this page.
            _ownerList.SelectedDataFieldChanged += this.OnSelectedDataFieldChanged;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// True when the field has at least one entry in the collection that matches its type:
        /// Value for Simple, Subfields for Complex. A null field or any other type gives false.
        /// </summary>
        private bool DataFieldHasValues
        {
            get
            {
                if (_currentDataField != null)
                {
                    if (_currentDataField.Type == EncodingField.FieldType.Simple &&
                        _currentDataField.Value.Count > 0)
                        return true;
                    if (_currentDataField.Type == EncodingField.FieldType.Complex &&
                        _currentDataField.Subfields.Count > 0)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Entry the editors bind to. With no list selection (index -1) but a non-empty collection
        /// it falls back to the first entry, so 3 entries and index -1 give entries[0]. An empty or
        /// null collection gives null, and so does an index at or past Count.
        /// </summary>
        public object SelectedDataFieldItem
        {
            get
            {  
                object result = null;

                var entries = _currentDataField.Type == EncodingField.FieldType.Simple ? (IList)_currentDataField.Value : _currentDataField.Subfields;
                int oldindex = _fieldValues.SelectedIndex;
                // The check keeps oldindex below Count, so it never reads past the end.
                if ((entries != null) && (entries.Count > 0) && (oldindex < entries.Count))
                    result = oldindex == -1 && entries.Count > 0 ? entries[0] : entries[oldindex];
                return result;
            }
        }

        #endregion Properties

        #region Methods

        // Private Methods

        private void InitializeEditors()
        {
            // The value editor is created here once and kept; RefreshEditors only rebinds its
            // property, so this handler stays attached until DiscardEditors.
            _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, SelectedDataFieldItem, _expressionProperty);
            this._fieldValue.ValueChanged += new EventHandler(OnFieldValueChanged);
            _fieldCaption = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueNameLabel, SelectedDataFieldItem, _nameProperty);
            // A key editor exists only for dictionary-wrapped entries; for any other entry the
            // field is set to null.
            if (SelectedDataFieldItem is DictionaryWrapperDesigner)
            {
                _fieldKey = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueKeyLabel, SelectedDataFieldItem, _keyProperty);
            }
            else
                _fieldKey = null;
            using (new SuspendLayoutTransaction(this, true))
            {
                this.Controls.Add(_fieldValue);
                // The caption editor is shown for every simple field, but for a complex field only
                // when the selected plot is Candlestick, Radar, BoxPlot or StarLine.
                if (_currentDataField.Type == EncodingField.FieldType.Simple ||
                    (ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Candlestick ||
                    ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Radar ||
                    ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.BoxPlot ||
                    ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.StarLine))
                {
                    this.Controls.Add(_fieldCaption);
                }

				// The key editor is added only for complex fields.
				if (_currentDataField.Type == EncodingField.FieldType.Complex)
				{
					this.Controls.Add(_fieldKey);
                }
            }
            _isEditorsInitialized = true;
        }
        
        /// <summary>
        /// Reverses InitializeEditors: it detaches the value handler and takes the three editors
        /// off the page, leaving the list in place.
        /// </summary>
        private void DiscardEditors()
        {
            _fieldValue.ValueChanged -= new EventHandler(OnFieldValueChanged);
            using (new SuspendLayoutTransaction(this, true))
            {
                this.Controls.Remove(_fieldValue);
                this.Controls.Remove(_fieldCaption);
                this.Controls.Remove(_fieldKey);
            }
            _isEditorsInitialized = false;
        }
        
        /// <summary>
        /// Used when editors already exist. The value editor is rebound in place, while the caption
        /// and key editors are recreated for the new entry. The page's controls are then cleared
        /// and re-added, with the control group first, by the same rules as InitializeEditors.
        /// </summary>
        private void RefreshEditors()
        {
            _fieldValue.ComponentProperty = ComponentProperty.Create(SelectedDataFieldItem, _expressionProperty);
            _fieldCaption = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueNameLabel, SelectedDataFieldItem, _nameProperty);
            if (SelectedDataFieldItem is DictionaryWrapperDesigner)
            {
                _fieldKey = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueKeyLabel, SelectedDataFieldItem, _keyProperty);
            }
            else
                _fieldKey = null;
            using (new SuspendLayoutTransaction(this, true))
            {
                this.Controls.Clear();
                this.Controls.Add(_fieldValuesControlGroup);
                this.Controls.Add(_fieldValue);
                if (_currentDataField.Type == EncodingField.FieldType.Simple ||
                    (ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Candlestick ||
                    ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Radar ||
                    ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.BoxPlot ||
                    ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.StarLine))
                {
                    this.Controls.Add(_fieldCaption);
                }

				if (_currentDataField.Type == EncodingField.FieldType.Complex)
				{
					this.Controls.Add(_fieldKey);
                }
            }
        }
        
        /// <summary>
        /// Binds the list to the collection matching the field type, or unbinds it when no field is
        /// selected.
        /// </summary>
        private void RefreshDataSource()
        {
            if (_currentDataField == null)
            {
                this._fieldValues.DataSource = null;
                return;
            }
            if (_currentDataField.Type == EncodingField.FieldType.Simple)
                this._fieldValues.DataSource = _currentDataField.Value;
            else
                this._fieldValues.DataSource = _currentDataField.Subfields;
        }

        /// <summary>
        /// After each value edit on an ExpressionDesigner entry, the caption editor is rebound to
        /// that entry's name property; other entry kinds keep their binding.
        /// </summary>
        private void OnFieldValueChanged(object sender, EventArgs args)
        {
            if (SelectedDataFieldItem is ExpressionDesigner)
                _fieldCaption.ComponentProperty = ComponentProperty.Create(SelectedDataFieldItem, _nameProperty);
        }

        /// <summary>
        /// On each visibility change the list is rebound, but editors are rebuilt only if they were
        /// built before and the field still has entries.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs args)
        {
            this.RefreshDataSource();
            if (_isEditorsInitialized)
            {
                if (DataFieldHasValues)
                    this.RefreshEditors();
            }
        }

        private void OnSelectedFieldValueIndexChanged(object sender, EventArgs args)
        {
            OnSelectedFieldValueIndexChanged();
        }

        /// <summary>
        /// Central selection handler shared by the list event and by move, add and delete. A
        /// selected entry builds the editors the first time and refreshes them after that, and no
        /// entry removes them. ItemChanged is then raised, and after it the owner list rebinds.
        /// </summary>
        private void OnSelectedFieldValueIndexChanged()
        {
            if (this.SelectedDataFieldItem != null)
            {
                if (!_isEditorsInitialized)
                    InitializeEditors();
                else
                    RefreshEditors();
            }
            else
            {
                if (_isEditorsInitialized)
                    DiscardEditors();
            }
            OnItemChanged();
            _ownerList.RefreshDataSource();
        }
        /// <summary>
        /// Handles a new owner selection in three cases. A field arriving before the layout exists
        /// builds the layout, and runs selection handling to build editors if there was no field
        /// before. A field going away after the layout exists tears it down. A field replacing
        /// another only rebinds the list.
        /// </summary>
        private void OnSelectedDataFieldChanged(object sender, EventArgs args)
        {
            bool firstItem = _currentDataField == null;
            _currentDataField = _ownerList.SelectedDataField;
            if (_currentDataField != null && !_isInitialized)
            {
                InitializeComponent();
                if (firstItem)
                    OnSelectedFieldValueIndexChanged();
            }
            else if (_currentDataField == null && _isInitialized)
                DiscardComponent();
            else if ((_currentDataField != null) && (_isInitialized))
                RefreshDataSource();
        }
        #endregion Methods

        public override Guid UserContext => SmartPanelContexts.DvChartDataFieldValuesPageContext;

        #region ISortableCollectionEditor

        /// <summary>
        /// Moves the selected entry up one place in the collection matching the field type, then
        /// reruns selection handling. BeginUpdate and EndUpdate wrap the change so the list redraws
        /// once, and the finally block ends the update even if the move throws.
        /// </summary>
        public void MoveUp()
        {
            if (!CanMoveUp)
                return;
            int currentIdx = _fieldValues.SelectedIndex;

            _fieldValues.BeginUpdate();
            try
            {
                if (!IsComplex)
                {
                    var item = _currentDataField.Value[currentIdx];
                    _currentDataField.Value.MoveUpWithNotify(item, currentIdx);
                }
                else
                {
                    var item = _currentDataField.Subfields[currentIdx];
                    _currentDataField.Subfields.MoveUpWithNotify(item, currentIdx);
                }

                OnSelectedFieldValueIndexChanged();
            }
            finally
            {
                _fieldValues.EndUpdate();
            }
        }

        /// <summary>
        /// Mirror of MoveUp for the entry below; CanMoveDown rules out both the last row and no
        /// selection.
        /// </summary>
        public void MoveDown()
        {
            if (!CanMoveDown)
                return;
            int currentIdx = _fieldValues.SelectedIndex;

            _fieldValues.BeginUpdate();
            try
            {
                if (!IsComplex)
                {
                    var item = _currentDataField.Value[currentIdx];
                    _currentDataField.Value.MoveDownWithNotify(item, currentIdx);
                }
                else
                {
                    var item = _currentDataField.Subfields[currentIdx];
                    _currentDataField.Subfields.MoveDownWithNotify(item, currentIdx);
                }
                OnSelectedFieldValueIndexChanged();
            }
            finally
            {
                _fieldValues.EndUpdate();
            }
        }

        /// <summary>
        /// False for no selection (-1) and for the first row (0).
        /// </summary>
        public bool CanMoveUp
        {
            get { return _fieldValues.SelectedIndex > 0; }
        }

        public bool CanMoveDown
        {
            // Moving down needs a selected entry that is not the last one.
            get { return _fieldValues.SelectedIndex >= 0 && _fieldValues.SelectedIndex < _fieldValues.Items.Count - 1; }
        }

        #endregion ISortableCollectionEditor

        #region ISortableCollectionWithAddEditor

        /// <summary>
        /// Appends a blank entry to the field's collection and selects the new last row, so with 2
        /// rows the selection becomes index 2, before running selection handling.
        /// </summary>
        public void AddItem()
        {
            _fieldValues.BeginUpdate();
            try
            {
                if (IsComplex)
                    _currentDataField.Subfields.AddWithNotify();
                else
                    _currentDataField.Value.AddWithNotify();

                _fieldValues.SelectedIndex = _fieldValues.Items.Count - 1;
                OnSelectedFieldValueIndexChanged();
            }
            finally
            {
                _fieldValues.EndUpdate();
            }

        }

        /// <summary>
        /// Removes the selected entry, then picks the next selection and reruns selection handling.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
                return;

            int itemIndex = _fieldValues.SelectedIndex;

            _fieldValues.BeginUpdate();
            try
            {
                if (!IsComplex)
                {
                    var item = _currentDataField.Value[itemIndex];
                    _currentDataField.Value.RemoveWithNotify(item);
                }
                else
                {
                    var item = _currentDataField.Subfields[itemIndex];
                    _currentDataField.Subfields.RemoveWithNotify(item);
                }
                // If the removed row was the last one, the selection moves up: deleting index 2 of
                // 3 leaves 2 rows and selects index 1. Otherwise the same index is kept, now
                // holding the following entry, and an emptied list gets -1.
                if (_fieldValues.Items.Count > 0 && itemIndex >= _fieldValues.Items.Count)
                    _fieldValues.SelectedIndex = _fieldValues.Items.Count - 1;
                else
                    _fieldValues.SelectedIndex = _fieldValues.Items.Count == 0 ? -1 : itemIndex;
                OnSelectedFieldValueIndexChanged();
            }
            finally
            {
                _fieldValues.EndUpdate();
            }
        }

        /// <summary>
        /// Only Complex counts here, so move and delete handle every other type through Value.
        /// </summary>
        public bool IsComplex => _currentDataField.Type == EncodingField.FieldType.Complex;
        
        public bool CanDelete
        {
            get { return _fieldValues.SelectedIndex >= 0; }
        }

        /// <summary>
        /// Returns Value for Simple fields and Subfields for any other type.
        /// </summary>
        public ICollection GetEntries()
        {
            if (_currentDataField.Type == EncodingField.FieldType.Simple)
                return _currentDataField.Value;
            else
                return _currentDataField.Subfields;
        }
        public event EventHandler ItemChanged;

        /// <summary>
        /// Raised at the end of each selection pass, including those that follow a move, add or
        /// delete.
        /// </summary>
        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion ISortableCollectionWithAddEditor
    }

}
