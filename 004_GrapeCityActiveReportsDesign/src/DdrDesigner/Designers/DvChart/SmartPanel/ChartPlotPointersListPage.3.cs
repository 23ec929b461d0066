/*
 * Edits the gauge pointers of the chart's selected plot: a list of pointers on top, and below it
 * editors for the selected pointer's end value, background color, needle pin width and needle
 * width. The editors are created only once a pointer can be selected. After that they are rebound
 * to whichever pointer is selected, and they are removed when none is. Move, add and delete change
 * the shared pointer collection through its notifying methods, then reset the list selection and
 * call OnSelectedPointerFieldChanged. That call keeps the editors in step with the selection and
 * raises ItemChanged.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartPlotPointersListPage : ChartPageBase, ISortableCollectionWithControllableAddEditor
    {
        public ChartPlotPointersListPage(DvChartDesigner designer) :
            base(designer, "PlotPointers_Panel")
        {
            // The collection is read before InitializeComponent, because both the editor setup
            // below and the SelectedPointerField getter read _pointers.
            _pointers = designer.SelectedPlot.Config.Pointers;
            this.InitializeComponent();

            // With no pointers, no editors are built here; OnSelectedPointerFieldChanged builds
            // them later, once a pointer exists.
            if (_pointers.Count > 0)
                this.InitializePointerEditor();

            this.VisibleChanged += new EventHandler(this.OnVisibleChanged);
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // When the list is empty but editors still exist, this call lets
            // OnSelectedPointerFieldChanged remove them if no pointer can be selected.
            if (_pointerFields.Items.Count == 0 && _valueEditorInitialized)
                this.OnSelectedPointerFieldChanged();

            if (_pointerFields.Items.Count>0)
            {
                // Each time the page is shown, the first pointer is selected again and the editors
                // are rebound to it.
                _pointerFields.SelectedIndex = 0;
                this.OnSelectedPointerFieldChanged();
            }

            // The toolbar can be null, so the button refresh is skipped until it exists.
            if (_fieldsCollectionToolbar != null)
                _fieldsCollectionToolbar.UpdateButtonState();
        }

        private void InitializePointerEditor()
        {
            // Each editor is bound to one named property of the pointer selected at this moment;
            // later selection changes swap the ComponentProperty instead of rebuilding the editor.
            _fieldValue = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.ExpressionLabel, this.SelectedPointerField, ChartPlotPointersListPage._endPropertyName);

            _backGroundColor = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.BackGroundColorLabel, this.SelectedPointerField, ChartPlotPointersListPage._backGroundColorPropertyName);

            _needlePinWidth = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.NeedlePinWidth, this.SelectedPointerField, ChartPlotPointersListPage._needlePinWidthPropertyName);

            _needleWidth = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.NeedleWidth, this.SelectedPointerField, ChartPlotPointersListPage._needleWidthPropertyName);


            // Clearing and re-adding inside one suspended-layout block keeps the list group first
            // and the editors after it, with a single layout pass.
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(this._fieldsControlGroup);
                Controls.Add(this._fieldValue);
                Controls.Add(this._backGroundColor);
                Controls.Add(this._needlePinWidth);
                Controls.Add(this._needleWidth);
            }
            // This flag tells OnSelectedPointerFieldChanged to rebind from now on, not build
            // again.
            _valueEditorInitialized = true;
        }

        private void OnSelectedPointerFieldIndexChanged(object sender, EventArgs e)
        {
            this.OnSelectedPointerFieldChanged();
        }

        private void OnSelectedPointerFieldChanged()
        {
            // There are three cases: build the editors, tear them down to just the list group, or
            // rebind them. When there is no pointer and no editors, nothing changes, but
            // ItemChanged is still raised.
            if (this.SelectedPointerField != null && !_valueEditorInitialized)
            {
                this.InitializePointerEditor();
            }
            else if (this.SelectedPointerField == null && _valueEditorInitialized)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Clear();
                    Controls.Add(this._fieldsControlGroup);
                }
                _valueEditorInitialized = false;
            }
            else if (this.SelectedPointerField != null && _valueEditorInitialized)
            {
                // A fresh ComponentProperty is made for each of the four properties, pointing at
                // the newly selected pointer, so the existing editors show and edit its values.
                ComponentProperty valueProperty = ComponentProperty.Create(this.SelectedPointerField,
                    ChartPlotPointersListPage._endPropertyName);
                ComponentProperty backGroundColorProperty = ComponentProperty.Create(this.SelectedPointerField,
                    ChartPlotPointersListPage._backGroundColorPropertyName);
                ComponentProperty needlePinWidthProperty = ComponentProperty.Create(this.SelectedPointerField,
                    ChartPlotPointersListPage._needlePinWidthPropertyName);
                ComponentProperty needleWidthProperty = ComponentProperty.Create(this.SelectedPointerField,
                    ChartPlotPointersListPage._needleWidthPropertyName);

                this._fieldValue.ComponentProperty = valueProperty;
                this._backGroundColor.ComponentProperty = backGroundColorProperty;
                this._needlePinWidth.ComponentProperty = needlePinWidthProperty;
                this._needleWidth.ComponentProperty = needleWidthProperty;
            }

            this.OnItemChanged();
        }

        private void OnItemChanged()
        {
            if (ItemChanged != null)
                ItemChanged(this, EventArgs.Empty);
        }

        public PointerDesigner SelectedPointerField
        {
            get
            {
                // With no selection (index -1) and at least one pointer, the getter falls back to
                // the first pointer. For example, with 3 pointers and nothing selected it returns
                // _pointers[0].
                int index = _pointerFields.SelectedIndex;
                if (_pointers == null || _pointers.Count == 0 || index > _pointers.Count)
                {
                    return null;
                }
                else
                {
                    if (index == -1 && _pointers.Count > 0)
                    {
                        return _pointers[0];
                    }
                    else
                    {
                        return _pointers[index];
                    }
                }
            }
        }


        public override Guid UserContext
        {
            get { return SmartPanelContexts.DvChartPlotGaugeRangesContext; }
        }

        public void MoveUp()
        {
            // CanMoveUp is false at index 0 or with no selection, so the first item never moves
            // further up.
            if (!this.CanMoveUp)
                return;
            int index = _pointerFields.SelectedIndex;
            // The list's redraw is suspended during the move, and the finally block resumes it
            // even if the move throws.
            _pointerFields.BeginUpdate();

            try
            {
                PointerDesigner selectedItem = _pointers[_pointerFields.SelectedIndex];
                // The item and its current index are passed together to the collection, which
                // performs and announces the move.
                _pointers.MoveUpWithNotify(selectedItem, index);
                OnSelectedPointerFieldChanged();
            }
            finally
            {
                _pointerFields.EndUpdate();
            }
        }

        public void MoveDown()
        {
            if (!this.CanMoveDown)
                return;
            int index = _pointerFields.SelectedIndex;
            _pointerFields.BeginUpdate();

            try
            {
                var selectedItem = _pointers[_pointerFields.SelectedIndex];

                _pointers.MoveDownWithNotify(selectedItem, index);
                OnSelectedPointerFieldChanged();
            }
            finally
            {
                _pointerFields.EndUpdate();
            }
        }

        /// <summary>
        /// Adding is never blocked, so the guard in AddItem always passes.
        /// </summary>
        public bool CanAdd() => true;

        public bool CanMoveUp => _pointerFields.SelectedIndex > 0;

        public bool CanMoveDown => _pointerFields.SelectedIndex < _pointerFields.Items.Count - 1;

        public void AddItem()
        {
            if (!this.CanAdd())
                return;
            _pointerFields.BeginUpdate();

            try
            {
                _pointers.AddWithNotify();
                // The newly added pointer is taken to be last, so it gets selected and its editors
                // are shown right away.
                _pointerFields.SelectedIndex = _pointerFields.Items.Count - 1;
                OnSelectedPointerFieldChanged();
            }
            finally
            {
                _pointerFields.EndUpdate();
            }
        }

        public void Delete()
        {
            if (!this.CanDelete)
                return;
            int index = _pointerFields.SelectedIndex;
            _pointerFields.BeginUpdate();

            try
            {
                PointerDesigner pointerField = _pointers[index];
                _pointers.RemoveWithNotify(pointerField);
                // The new selection is computed from the count after removal. Deleting index 2 of
                // 3 leaves 2 items, and 2 >= 2 selects index 1. Deleting index 0 of 3 keeps index
                // 0. Deleting the only item gives -1.
                if (_pointerFields.Items.Count > 0 && index >= _pointerFields.Items.Count)
                {
                    _pointerFields.SelectedIndex = _pointerFields.Items.Count - 1;
                }
                else
                {
                    _pointerFields.SelectedIndex = _pointerFields.Items.Count == 0 ? -1 : index;
                }
                OnSelectedPointerFieldChanged();
            }
            finally
            {
                _pointerFields.EndUpdate();
            }
        }

        public bool CanDelete => _pointerFields.SelectedIndex >= 0;

        /// <summary>
        /// Returns the pointer collection itself, so callers see the same entries that MoveUp,
        /// AddItem and Delete change.
        /// </summary>
        public System.Collections.ICollection GetEntries()
        {
            return _pointers;
        }

        public event EventHandler ItemChanged;
    }
}
