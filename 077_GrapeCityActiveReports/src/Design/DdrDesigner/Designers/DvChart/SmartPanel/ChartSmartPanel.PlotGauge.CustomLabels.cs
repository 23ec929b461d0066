/*
 * Edits the custom labels of the selected plot, shown by name in a list box joined to a collection
 * toolbar. Once a label is selected, text, offset Y, offset X and font editors bound to that label
 * appear below the list. Toolbar commands add, delete and move labels through the *WithNotify
 * methods of the live collection. After each of these commands, OnSelectedlabelFieldChanged
 * resynchronises the editors and raises ItemChanged. The _valueEditorInitialized flag records
 * whether the editors are on the page, so the page switches between list-only and
 * list-plus-editors layouts. Editors are created once and then rebound to each newly selected
 * label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using DvChartStrings=GrapeCity.ActiveReports.Design.Resources.DvChartSmartPanel;
using GrapeCity.ActiveReports.PageReportModel;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionPanel;
using DesignerActionPanelControl = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionPanel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartPlotGaugeLabelsListPage : ChartPageBase, ISortableCollectionWithControllableAddEditor, ISortableCollectionWithAddEditor, ISortableCollectionEditor, INonSortableCollectionEditor, ICollectionWithAddEditor, IControllableAddEditor
    {
        public ChartPlotGaugeLabelsListPage(DvChartDesigner designer) : base(designer, "PlotCustomLabels_Panel")
        {
            // Must be assigned before InitializeComponent, which uses it as the list box
            // DataSource.
            _labels = designer.SelectedPlot.Config.CustomLabels;

            InitializeComponent();
            // With no labels, the page starts with only the list and toolbar.
            if (_labels.Count > 0)
                InitializelabelEditor();

            VisibleChanged += OnVisibleChanged;
        }

        /// <summary>
        /// An empty list with editors still shown strips them away. A non-empty list selects the
        /// first label and rebinds explicitly, because SelectedIndexChanged does not fire if index
        /// 0 was already selected.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (_labelFields.Items.Count == 0 && _valueEditorInitialized)
                OnSelectedlabelFieldChanged();
            if (_labelFields.Items.Count > 0)
            {
                _labelFields.SelectedIndex = 0;
                OnSelectedlabelFieldChanged();
            }
            if (_fieldsCollectionToolbar != null)
                _fieldsCollectionToolbar.UpdateButtonState();
        }

        #region Properties
        LabelsCollection _labels = null;
        /// <summary>
        /// Resolves the label from the list's SelectedIndex. It returns null when the collection is
        /// null or empty, and an index of -1 with labels present falls back to the first label; for
        /// example, -1 with three labels returns _labels[0].
        /// </summary>
        public CustomLabelDesigner SelectedlabelField
        {
            get
            {
                int labelIndex = _labelFields.SelectedIndex;

                if ((_labels == null) || (_labels.Count == 0) || (labelIndex > _labels.Count))
                    return null;

                if (labelIndex == -1 && _labels.Count > 0)
                    return _labels[0];

                return _labels[labelIndex];
            }
        }

        public override Guid UserContext
        {
            get { return ChartUserContexts.DvChartPlotCustomLabelsContext; }
        }
        #endregion

        #region Controls
        ListBoxEx _labelFields = null;
        CollectionToolbar _fieldsCollectionToolbar = null;
        AssociatedControlGroup _fieldsControlGroup = null;
        TypedValueEditor _fieldValue = null;
        TypedValueEditor _offsetY;
        TypedValueEditor _offsetX;
        StyleFontEditor _styleFontEditor;
        private bool _valueEditorInitialized = false;

        /// <summary>
        /// These property names drive both the list display text and the ComponentProperty bindings
        /// of the value editors.
        /// </summary>
        private const string _labelDisplayNameProperty = "Name";
        private const string _textName = "Text";
        private const string _offsetYName = "OffsetY";
        private const string _offsetXName = "OffsetX";

        void InitializeComponent()
        {
            _labelFields = new ListBoxEx(ServiceProvider, null);
            _labelFields.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _labelFields.IntegralHeight = false;
            _labelFields.TabIndex = 0;
            _labelFields.SelectedIndexChanged += OnSelectedlabelFieldIndexChanged;
            _labelFields.DataSource = _labels;
            _labelFields.DisplayMember = _labelDisplayNameProperty;

            _fieldsCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _fieldsControlGroup = new AssociatedControlGroup(_fieldsCollectionToolbar, _labelFields, ServiceProvider);
            _fieldsControlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_fieldsControlGroup);
            }
        }

        /// <summary>
        /// Requires a non-null SelectedlabelField, since its Style is read for the font editor.
        /// Replaces the page content with the list group followed by the four editors and sets the
        /// flag.
        /// </summary>
        void InitializelabelEditor()
        {
            _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartStrings.TextTabLabel, SelectedlabelField, _textName);
            _offsetY = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartStrings.OffsetYLabel, SelectedlabelField, _offsetYName);
            _offsetX = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartStrings.OffsetXLabel, SelectedlabelField, _offsetXName);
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
        /// Handles three states. A selection without editors builds them, and no selection with
        /// editors reduces the page to the list. A selection with editors rebinds the existing
        /// editors to the new label. With neither, only ItemChanged is raised, which happens in
        /// every case.
        /// </summary>
        void OnSelectedlabelFieldChanged()
        {
            if (SelectedlabelField != null && _valueEditorInitialized == false)
            {
                InitializelabelEditor();
            }
            else if (SelectedlabelField == null && _valueEditorInitialized == true)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Clear();
                    Controls.Add(_fieldsControlGroup);
                }

                _valueEditorInitialized = false;
            }
            else if (SelectedlabelField != null && _valueEditorInitialized)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    var textProperty = ComponentProperty.Create(SelectedlabelField, _textName);
                    var offsetXProperty = ComponentProperty.Create(SelectedlabelField, _offsetXName);
                    var offsetYProperty = ComponentProperty.Create(SelectedlabelField, _offsetYName);

                    _fieldValue.ComponentProperty = textProperty;
                    _offsetX.ComponentProperty = offsetXProperty;
                    _offsetY.ComponentProperty = offsetYProperty;
                    _styleFontEditor.RebindStyle(SelectedlabelField.Style);
                }
            }
            OnItemChanged();
        }

        /// <summary>
        /// The null check covers the case where no handler has subscribed.
        /// </summary>
        void OnItemChanged()
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region ISortableCollectionWithControllableAddEditor
        /// <summary>
        /// BeginUpdate/EndUpdate brackets the collection change, and the finally block ends the
        /// update even if the move throws.
        /// </summary>
        public void MoveUp()
        {
            if (!CanMoveUp) return;

            var index = _labelFields.SelectedIndex;

            _labelFields.BeginUpdate();
            try
            {
                CustomLabelDesigner label = _labels[_labelFields.SelectedIndex];
                _labels.MoveUpWithNotify(label, index);
                OnSelectedlabelFieldChanged();
            }
            finally
            {
                _labelFields.EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!CanMoveDown) return;

            var index = _labelFields.SelectedIndex;

            _labelFields.BeginUpdate();
            try
            {
                CustomLabelDesigner label = _labels[_labelFields.SelectedIndex];
                _labels.MoveDownWithNotify(label, index);
                OnSelectedlabelFieldChanged();
            }
            finally
            {
                _labelFields.EndUpdate();
            }
        }

        public bool CanAdd()
        {
            return true;
        }

        public bool CanMoveUp => _labelFields.SelectedIndex > 0;

        public bool CanMoveDown => _labelFields.SelectedIndex < _labelFields.Items.Count - 1;

        /// <summary>
        /// CanAdd always returns true, so this always adds. The last list entry is then selected
        /// and the editors are bound to it.
        /// </summary>
        public void AddItem()
        {
            if (!CanAdd()) return;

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

        /// <summary>
        /// Keeps the selection near the deleted item. Deleting index 2 of 3 leaves 2 items, so 2
        /// &gt;= 2 selects index 1. Deleting index 1 of 3 keeps index 1, now the next label.
        /// Deleting the only label selects -1.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete) return;

            var index = _labelFields.SelectedIndex;

            _labelFields.BeginUpdate();
            try
            {
                CustomLabelDesigner label = _labels[index];
                _labels.RemoveWithNotify(label);

                if (_labelFields.Items.Count > 0 && index >= _labelFields.Items.Count)
                    _labelFields.SelectedIndex = _labelFields.Items.Count - 1;
                else
                    _labelFields.SelectedIndex = _labelFields.Items.Count == 0 ? -1 : index;

                OnSelectedlabelFieldChanged();
            }
            finally
            {
                _labelFields.EndUpdate();
            }
        }

        public bool CanDelete => _labelFields.SelectedIndex >= 0;

        /// <summary>
        /// Returns the live collection the list box is bound to, not a copy.
        /// </summary>
        public ICollection GetEntries()
        {
            return _labels;
        }

        public event EventHandler ItemChanged;
        #endregion
        protected override void Dispose(bool disposing)
        {
            // Detaches the list handler before base disposal so a late selection change cannot
            // call into the disposed page.
            _labelFields.SelectedIndexChanged -= OnSelectedlabelFieldIndexChanged;
            base.Dispose(disposing);
        }
    }
}
