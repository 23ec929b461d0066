/*
 * Lists the selected legend's ranges and edits the chosen one through To and Title editors. It
 * implements the add, delete and entry members of INonSortableCollectionWithAddEditor. The editors
 * are created once, bound to the first range, and later rebound to whatever SelectedRange returns.
 * When no range remains they are removed, leaving only the range list group.
 */
using System;
using System.Collections;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartLegendRangesListPage : ChartPageBase, INonSortableCollectionWithAddEditor
    {
        public ChartLegendRangesListPage(DvChartDesigner chartDesigner)
            : base(chartDesigner, "LegendRanges_Panel")
        {
            // Read once and kept; SelectedRange, AddItem, Delete and GetEntries all work on this
            // one collection.
            _rangeValues = ((LegendSeriesDesigner)chartDesigner.SelectedItem).Ranges;
            InitializeComponent();
            // The editors need a range to bind to, so with no ranges they are created later.
            if (_rangeValues.Count > 0)
            {
                InitializeRangeValueEditor();
            }
            this.VisibleChanged += OnVisibleChanged;
        }

        /// <summary>
        /// Each visibility change resets the selection to the first range and rebinds the editors.
        /// If the list is empty while the editors are still shown, they are removed instead.
        /// </summary>
        private void OnVisibleChanged(object o, EventArgs e)
        {
            if (_ranges.Items.Count == 0 && _valueEditorInitialized)
            {
                OnSelectedRangeIndexChanged();
            }

            if (_ranges.Items.Count > 0)
            {
                _ranges.SelectedIndex = 0;
                OnSelectedRangeIndexChanged();
            }

            if (_rangesCollectionToolbar != null)
            {
                _rangesCollectionToolbar.UpdateButtonState();
            }
        }

        /// <summary>
        /// Always binds to the first range, not the selected one; later selections rebind through
        /// OnSelectedRangeIndexChanged.
        /// </summary>
        private void InitializeRangeValueEditor()
        {
            _range = _rangeValues[0];
            _to = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ToLabel, _range, _toPropertyName);
            _title = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TitleTextLabel, _range, _titlePropertyName);

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(_rangesControlGroup);
                Controls.Add(_to);
                Controls.Add(_title);
            }
            _valueEditorInitialized = true;
        }

        private void OnSelectedRangeIndexChanged(object sender, EventArgs e)
        {
            OnSelectedRangeIndexChanged();
        }

        /// <summary>
        /// There are three cases. A range with no editors creates them, no range with editors
        /// removes them, and a range with editors rebinds both to new ComponentProperty objects.
        /// ItemChanged is raised in every case.
        /// </summary>
        private void OnSelectedRangeIndexChanged()
        {
            if (SelectedRange != null && !_valueEditorInitialized)
            {
                InitializeRangeValueEditor();
            }
            else
            {
                if (SelectedRange == null)
                {
                    if (_valueEditorInitialized)
                    {
                        using (new SuspendLayoutTransaction(this, true))
                        {
                            Controls.Clear();
                            Controls.Add(_rangesControlGroup);
                        }
                        _valueEditorInitialized = false;
                    }
                }
                else if (SelectedRange != null && _valueEditorInitialized)
                {
                    var titleProperty = ComponentProperty.Create(SelectedRange, _titlePropertyName);
                    _title.ComponentProperty = titleProperty;

                    var toProperty = ComponentProperty.Create(SelectedRange, _toPropertyName);
                    _to.ComponentProperty = toProperty;
                }
            }
            OnItemChanged();
        }

        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Index -1 with a nonempty collection falls back to the first range, and an empty
        /// collection or an index past the end gives null. For example, with two ranges, index 1
        /// returns the second range and index 2 returns null.
        /// </summary>
        public RangeOptionDesigner SelectedRange
        {
            get
            {
                int selectedIndex = _ranges.SelectedIndex;
                if (_rangeValues == null || _rangeValues.Count == 0 || selectedIndex >= _rangeValues.Count)
                {
                    return null;
                }

                if (selectedIndex == -1 && _rangeValues.Count > 0)
                {
                    return _rangeValues[0];
                }
                else
                {
                    return _rangeValues[selectedIndex];
                }
            }
        }

        public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartPlotRangesContext;

        /// <summary>
        /// BeginUpdate and EndUpdate are paired in try/finally so the list resumes drawing even if
        /// adding throws.
        /// </summary>
        public void AddItem()
        {
            _ranges.BeginUpdate();
            try
            {
                _rangeValues.AddWithNotify();
                // Selects the last list item, taken to be the new range, then refreshes the
                // editors.
                _ranges.SelectedIndex = _ranges.Items.Count - 1;
                OnSelectedRangeIndexChanged();
            }
            finally
            {
                _ranges.EndUpdate();
            }
        }

        /// <summary>
        /// CanDelete rules out index -1, so removed always names a selected item.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }
            int removed = _ranges.SelectedIndex;
            _ranges.BeginUpdate();
            try
            {
                var range = _rangeValues[removed];
                _rangeValues.RemoveWithNotify(range);
                // If the list still reaches the removed index, that index stays selected. If not,
                // the new last item is selected, and an empty list gets -1. When three items
                // become two, deleting index 2 selects 1, and deleting index 0 selects the new 0.
                if (_ranges.Items.Count > 0 && removed >= _ranges.Items.Count)
                {
                    _ranges.SelectedIndex = _ranges.Items.Count - 1;
                }
                else
                {
                    _ranges.SelectedIndex = _ranges.Items.Count == 0 ? -1 : removed;
                }
                OnSelectedRangeIndexChanged();
            }
            finally
            {
                _ranges.EndUpdate();
            }
        }

        public bool CanDelete => _ranges.SelectedIndex >= 0;

        public ICollection GetEntries()
        {
            return _rangeValues;
        }

        public event EventHandler ItemChanged;
    }
}
