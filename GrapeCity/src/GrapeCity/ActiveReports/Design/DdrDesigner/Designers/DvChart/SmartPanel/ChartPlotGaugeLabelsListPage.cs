/*
 * Lists the selected plot's custom labels in a list box bound to the plot configuration's label
 * collection, with a toolbar for adding, deleting and reordering them. While a label is selected,
 * the page adds editors for its Text, OffsetY and OffsetX properties and a font editor for its
 * Style below the list. With no label selected, the page holds only the list and toolbar group.
 * The editors are built on the first selection, rebound on each later one and dropped when the
 * selection empties, and _valueEditorInitialized tracks which state holds. Every selection change
 * ends by raising ItemChanged, and whenever visibility changes while labels exist, the first label
 * is selected.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
    internal class ChartPlotGaugeLabelsListPage : ChartPageBase,
        ISortableCollectionWithControllableAddEditor
    {
        private LabelsCollection _labels;
        private ListBoxEx _labelFields;
        private CollectionToolbar _fieldsCollectionToolbar;
        private AssociatedControlGroup _fieldsControlGroup;

        private TypedValueEditor _fieldValue;
        private TypedValueEditor _offsetY;
        private TypedValueEditor _offsetX;
        private StyleFontEditor _styleFontEditor;
        /// <summary>
        /// True while the editors are on the page; together with the selection it decides whether a
        /// selection change builds, removes or rebinds them.
        /// </summary>
        private bool _valueEditorInitialized;
        /// <summary>
        /// Label property shown as the text of each list entry.
        /// </summary>
        private const string _labelDisplayNameProperty = "Name";
        private const string _textName = "Text";
        private const string _offsetYName = "OffsetY";
        private const string _offsetXName = "OffsetX";

        public event EventHandler ItemChanged;

        public ChartPlotGaugeLabelsListPage(DvChartDesigner designer)
            : base(designer, "PlotCustomLabels_Panel")
        {
            // Read only here, from the plot selected when the page is built; all list binding and
            // edits use this collection.
            _labels = designer.SelectedPlot.Config.CustomLabels;
            InitializeComponent();
            if (_labels.Count > 0)
            {
                InitializelabelEditor();
            }
            VisibleChanged += new EventHandler(OnVisibleChanged);
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // With an empty list but editors still present, the selection is null, so the handler
            // clears the editors off the page.
            if (_labelFields.Items.Count == 0 && _valueEditorInitialized)
            {
                OnSelectedlabelFieldChanged();
            }
            // Showing or hiding the page while labels exist resets the selection to the first
            // label and rebinds the editors to it.
            if (_labelFields.Items.Count > 0)
            {
                _labelFields.SelectedIndex = 0;
                OnSelectedlabelFieldChanged();
            }

            if (_fieldsCollectionToolbar != null)
            {
                _fieldsCollectionToolbar.UpdateButtonState();
            }
        }

        /// <summary>
        /// Makes the list box and toolbar group the page's only child; InitializelabelEditor adds
        /// the label editors later.
        /// </summary>
        private void InitializeComponent()
        {
            _labelFields = new ListBoxEx(ServiceProvider, null);
            _labelFields.BorderStyle = BorderStyle.None;
            _labelFields.IntegralHeight = false;
            _labelFields.TabIndex = 0;
            _labelFields.SelectedIndexChanged += OnSelectedlabelFieldIndexChanged;
            _labelFields.DataSource = _labels;
            _labelFields.DisplayMember = _labelDisplayNameProperty;

            _fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _labelFields, ServiceProvider);
            _fieldsControlGroup.BorderStyle = BorderStyle.FixedSingle;

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_fieldsControlGroup);
            }
        }

        /// <summary>
        /// Needs a selected label, because its Style is read directly for the font editor; the
        /// constructor calls this only when labels exist, and the selection handler only when
        /// SelectedlabelField is non-null. The page's controls are cleared and added again: the
        /// list group first, then the three value editors and the font editor.
        /// </summary>
        private void InitializelabelEditor()
        {
            _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel,
                SelectedlabelField, _textName);
            _offsetY = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OffsetYLabel,
                SelectedlabelField, _offsetYName);
            _offsetX = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OffsetXLabel,
                SelectedlabelField, _offsetXName);
            _styleFontEditor = new StyleFontEditor(ServiceProvider, SelectedlabelField.Style, Chart, true, true, true);

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();            
                Controls.Add(_fieldsControlGroup);
                Controls.Add(_fieldValue);
                Controls.Add(_offsetY);
                Controls.Add(_offsetX);
                Controls.Add(_styleFontEditor);
            }

            _valueEditorInitialized = true;
        }

        private void OnSelectedlabelFieldIndexChanged(object sender, EventArgs e)
        {
            OnSelectedlabelFieldChanged();
        }

        /// <summary>
        /// Branches on whether a label is selected and whether the editors exist. When there is no
        /// label and no editors, the page is unchanged, but ItemChanged is still raised.
        /// </summary>
        private void OnSelectedlabelFieldChanged()
        {
            if (SelectedlabelField != null && !_valueEditorInitialized) //intit case
            {
                InitializelabelEditor();
            }
            else if (SelectedlabelField == null && _valueEditorInitialized) // used to control visibility
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Removing every control and adding back only the group leaves just the list
                    // and toolbar.
                    Controls.Clear();
                    Controls.Add(_fieldsControlGroup);
                }
                _valueEditorInitialized = false;
            }
            else if (SelectedlabelField != null && _valueEditorInitialized)// used to control value on selection
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // New ComponentProperty objects point the three editors at the newly selected
                    // label, and the font editor is rebound to that label's Style, all while
                    // layout is suspended.
                    var TextComponentProperty = ComponentProperty.Create(SelectedlabelField, _textName);
                    var OffsetXComponentProperty = ComponentProperty.Create(SelectedlabelField, _offsetXName);
                    var OffsetYComponentProperty = ComponentProperty.Create(SelectedlabelField, _offsetYName);

                    _fieldValue.ComponentProperty = TextComponentProperty;
                    _offsetX.ComponentProperty = OffsetXComponentProperty;
                    _offsetY.ComponentProperty = OffsetYComponentProperty;

                    _styleFontEditor.RebindStyle(SelectedlabelField.Style);
                }
            }

            OnItemChanged();
        }

        private void OnItemChanged()
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, EventArgs.Empty);
            }
        }

        public CustomLabelDesigner SelectedlabelField
        {
            get
            {
                int selectedIndex = _labelFields.SelectedIndex;
                // Null for an empty list or an index at or past the end.
                if (_labels == null || _labels.Count == 0 || selectedIndex >= _labels.Count)
                {
                    return null;
                }
                else if (selectedIndex == -1 && _labels.Count > 0)
                {
                    // A list with labels but no selection (index -1) is treated as if the first
                    // label were selected; for example, two labels and index -1 give _labels[0].
                    return _labels[0];
                }
                else
                {
                    return _labels[selectedIndex];
                }
            }
        }

        public override Guid UserContext => GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.
            DvChartPlotCustomLabelsContext;

        /// <summary>
        /// Passes the selected label and its current index to the collection, then reruns the
        /// selection handling so the editors match whatever label is selected afterwards.
        /// </summary>
        public void MoveUp()
        {
            if (!CanMoveUp)
            {
                return;
            }
            int index = _labelFields.SelectedIndex;
            _labelFields.BeginUpdate();
            try
            {
                CustomLabelDesigner CustomLabel = _labels[_labelFields.SelectedIndex];
                _labels.MoveUpWithNotify(CustomLabel, index);
                OnSelectedlabelFieldChanged();
            }
            finally
            {
                _labelFields.EndUpdate();
            }
        }

        /// <summary>
        /// Same steps as MoveUp, calling the collection's move-down operation instead; CanMoveDown
        /// stops the call when nothing is selected or the last label is selected.
        /// </summary>
        public void MoveDown()
        {
            if (!CanMoveDown)
            {
                return;
            }
            int index = _labelFields.SelectedIndex;
            _labelFields.BeginUpdate();
            try
            {
                CustomLabelDesigner CustomLabel = _labels[_labelFields.SelectedIndex];
                _labels.MoveDownWithNotify(CustomLabel, index);
                OnSelectedlabelFieldChanged();
            }
            finally
            {
                _labelFields.EndUpdate();
            }
        }

        public bool CanAdd()
        {
            // Adding is allowed for every plot, so AddItem's guard never blocks.
            return true;
        }

        public bool CanMoveUp
        {
            get
            {
                // False for index 0, which has nothing above it, and for -1, which means no
                // selection.
                return _labelFields.SelectedIndex > 0;
            }
        }

        public bool CanMoveDown
        {
            get
            {
                // False when no label is selected or the last label is selected.
                return _labelFields.SelectedIndex >= 0 && _labelFields.SelectedIndex < _labelFields.Items.Count - 1;
            }
        }

        /// <summary>
        /// Appends a label, selects the new last entry, then runs the selection handling so the
        /// editors are built or rebound for it.
        /// </summary>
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
            // Read before removal so the next selection is worked out from the deleted position.
            int index = _labelFields.SelectedIndex;
            _labelFields.BeginUpdate();
            try
            {
                CustomLabelDesigner CustomLabelToDelete = _labels[index];
                _labels.RemoveWithNotify(CustomLabelToDelete);
                // With four labels, deleting index 3 leaves three and selects the new last label,
                // index 2. Deleting index 1 keeps index 1, now the label that followed it.
                // Deleting the only label sets -1, which removes the editors.
                if (_labelFields.Items.Count > 0 && index >= _labelFields.Items.Count)
                {
                    _labelFields.SelectedIndex = _labelFields.Items.Count - 1;
                }
                else
                {
                    _labelFields.SelectedIndex = _labelFields.Items.Count == 0 ? -1 : index;
                }
                OnSelectedlabelFieldChanged();
            }
            finally
            {
                _labelFields.EndUpdate();
            }
        }

        public bool CanDelete
        {
            get
            {
                // True for any selection; -1 means no label is selected, so there is nothing to
                // delete.
                return _labelFields.SelectedIndex >= 0;
            }
        }

        public ICollection GetEntries()
        {
            return _labels;
        }

        /// <summary>
        /// Detaches the selection handler attached in InitializeComponent before the base class
        /// disposes the page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _labelFields.SelectedIndexChanged -= OnSelectedlabelFieldIndexChanged;
            base.Dispose(disposing);
        }
    }
}
