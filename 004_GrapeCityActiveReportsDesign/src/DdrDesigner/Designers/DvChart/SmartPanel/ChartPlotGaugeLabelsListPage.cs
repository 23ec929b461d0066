/*
 * Edits the selected plot's custom gauge labels as a reorderable list on a smart panel page. The
 * list control _labelFields picks one label, and a text editor, X and Y offset editors and a
 * font/style editor are bound to that label. The editors are built lazily once a label exists or
 * is selected, and are removed again, leaving only the list group, when nothing is selected. Each
 * add, delete and move changes the collection through its notify methods and then calls
 * OnSelectedlabelFieldChanged, which rebinds the editors and raises ItemChanged;
 * _valueEditorInitialized records whether the editors are currently on the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Common;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel.ValueEditor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Windows;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Interfaces.Chart;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartPlotGaugeLabelsListPage : ChartPageBase, ISortableCollectionWithControllableAddEditor
    {
        public ChartPlotGaugeLabelsListPage(DvChartDesigner designer) : base(designer, "PlotCustomLabels_Panel")
        {
            // The label collection is captured once here; SelectedlabelField, the list operations
            // and GetEntries all work on this same reference.
            _labels = designer.SelectedPlot.Config.CustomLabels;

            InitializeComponent();

            // With no labels yet, the editors are not built here; they are created later by
            // OnSelectedlabelFieldChanged once a label becomes selectable.
            if (_labels.Count > 0)
            {
                InitializelabelEditor();
            }

            this.VisibleChanged += OnVisibleChanged;
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // The list is empty but the editors are still shown; SelectedlabelField is then null,
            // so this call removes them.
            if (_labelFields.Items.Count == 0 && _valueEditorInitialized)
            {
                OnSelectedlabelFieldChanged();
            }

            // Whenever visibility changes and entries exist, the selection resets to the first
            // label and the editors rebind to it.
            if (_labelFields.Items.Count > 0)
            {
                _labelFields.SelectedIndex = 0;
                this.OnSelectedlabelFieldChanged();
            }

            if (_fieldsCollectionToolbar != null)
            {
                _fieldsCollectionToolbar.UpdateButtonState();
            }
        }

        /// <summary>
        /// Creates the four editors against the current SelectedlabelField, so it must only run
        /// when that is non-null, since the style editor reads its Style. It then replaces the
        /// page's children with the list group plus the editors and marks the editors as present.
        /// </summary>
        void InitializelabelEditor()
        {
            _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TextTabLabel, SelectedlabelField, _textName);
            _offsetY = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OffsetYLabel, SelectedlabelField, _offsetYName);
            _offsetX = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OffsetXLabel, SelectedlabelField, _offsetXName);

            _styleFontEditor = new StyleFontEditor(ServiceProvider, SelectedlabelField.Style, Chart, true, true, true);

            using (new SuspendLayoutTransaction(this, true))
            {
                this.Controls.Clear();
                this.Controls.Add(_fieldsControlGroup);
                this.Controls.Add(_fieldValue);
                this.Controls.Add(_offsetY);
                this.Controls.Add(_offsetX);
                this.Controls.Add(_styleFontEditor);
            }

            _valueEditorInitialized = true;
        }

        private void OnSelectedlabelFieldIndexChanged(object sender, EventArgs e)
        {
            OnSelectedlabelFieldChanged();
        }

        /// <summary>
        /// This is a state switch on whether a label is selected and whether the editors exist:
        /// build, tear down, or rebind. If there is no label and no editors, nothing changes, but
        /// ItemChanged is still raised.
        /// </summary>
        void OnSelectedlabelFieldChanged()
        {
            if (SelectedlabelField != null && !_valueEditorInitialized)
            {
                InitializelabelEditor();
            }
            else if (SelectedlabelField == null && _valueEditorInitialized)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    this.Controls.Clear();
                    this.Controls.Add(_fieldsControlGroup);
                }
                _valueEditorInitialized = false;
            }
            else if (SelectedlabelField != null && _valueEditorInitialized)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Fresh property bindings point the existing editors at the newly selected
                    // label instead of recreating the controls.
                    var _fieldValueComponent = ComponentProperty.Create(SelectedlabelField, _textName);
                    var _offsetXComponent = ComponentProperty.Create(SelectedlabelField, _offsetXName);
                    var _offsetYComponent = ComponentProperty.Create(SelectedlabelField, _offsetYName);

                    _fieldValue.ComponentProperty = _fieldValueComponent;
                    _offsetX.ComponentProperty = _offsetXComponent;
                    _offsetY.ComponentProperty = _offsetYComponent;
                    _styleFontEditor.RebindStyle(SelectedlabelField.Style);
                }
            }

            OnItemChanged();
        }

        void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public CustomLabelDesigner SelectedlabelField
        {
            get
            {
                // Example with 3 labels: index -1 falls back to the first label, index 1 gives the
                // second, and index 3 or more gives null.
                var index = _labelFields.SelectedIndex;
                if (_labels is null || _labels.Count == 0 || index >= _labels.Count)
                {
                    return null;
                }
                if (index == -1 && _labels.Count > 0)
                {
                    return _labels[0];
                }

                return _labels[index];
            }
        }

        public override Guid UserContext => SmartPanelContexts.DvChartPlotCustomLabelsContext;

        #region Implementation of ISortableCollectionWithAddEditor

        /// <summary>
        /// The index is read before the move, and the change is wrapped in BeginUpdate/EndUpdate
        /// with EndUpdate in finally, so the list is released even if the move throws.
        /// </summary>
        public void MoveUp()
        {
            if (!CanMoveUp)
            {
                return;
            }

            var selectedIndex = _labelFields.SelectedIndex;
            _labelFields.BeginUpdate();
            try
            {
                var item = _labels[_labelFields.SelectedIndex];
                _labels.MoveUpWithNotify(item, selectedIndex);
                OnSelectedlabelFieldChanged();
            }
            finally
            {
                _labelFields.EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!CanMoveDown)
            {
                return;
            }

            var selectedIndex = _labelFields.SelectedIndex;
            _labelFields.BeginUpdate();
            try
            {
                var item = _labels[_labelFields.SelectedIndex];
                _labels.MoveDownWithNotify(item, selectedIndex);
                OnSelectedlabelFieldChanged();
            }
            finally
            {
                _labelFields.EndUpdate();
            }
        }

        /// <summary>
        /// Adding is never restricted by this page.
        /// </summary>
        public bool CanAdd()
        {
            return true;
        }

        public bool CanMoveUp => _labelFields.SelectedIndex > 0;
        /// <summary>
        /// Example with 4 entries: indexes 0 to 2 can move down, while index 3 (the last) and -1
        /// (no selection) cannot.
        /// </summary>
        public bool CanMoveDown => _labelFields.SelectedIndex >= 0 && _labelFields.SelectedIndex < _labelFields.Items.Count - 1;

        public void AddItem()
        {
            if (!CanAdd())
            {
                return;
            }

            _labelFields.BeginUpdate();
            try
            {
                _labels.AddWithNotify();
                // The new label is selected by taking the last index, which relies on the list
                // already showing the added entry.
                _labelFields.SelectedIndex = _labelFields.Items.Count - 1;
                OnSelectedlabelFieldChanged();
            }
            finally
            {
                _labelFields.EndUpdate();
            }
        }

        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }

            var selectedIndex = _labelFields.SelectedIndex;
            _labelFields.BeginUpdate();
            try
            {
                var item = _labels[selectedIndex];
                _labels.RemoveWithNotify(item);

                // Example: deleting index 2 of 3 leaves 2 entries, so the selection moves to index
                // 1. Deleting index 0 of 3 keeps index 0, which is now the former second label.
                // Deleting the only entry sets -1, which makes OnSelectedlabelFieldChanged remove
                // the editors.
                if (_labelFields.Items.Count > 0 && selectedIndex >= _labelFields.Items.Count)
                {
                    _labelFields.SelectedIndex = _labelFields.Items.Count - 1;
                }
                else
                {
                    _labelFields.SelectedIndex = _labelFields.Items.Count == 0 ? -1 : selectedIndex;
                }

                OnSelectedlabelFieldChanged();
            }
            finally
            {
                _labelFields.EndUpdate();
            }
        }

        /// <summary>
        /// Deleting requires a selected entry; -1 means none is selected.
        /// </summary>
        public bool CanDelete => _labelFields.SelectedIndex >= 0;

        /// <summary>
        /// Returns the live label collection itself, not a separate list.
        /// </summary>
        public ICollection GetEntries()
        {
            return _labels;
        }

        #endregion

        /// <summary>
        /// Raised at the end of OnSelectedlabelFieldChanged, so it fires after every selection
        /// change, add, delete, move and relevant visibility change, once the editors have been
        /// rebound.
        /// </summary>
        public event EventHandler ItemChanged;
    }
}
