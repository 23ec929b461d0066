/*
 * Edits a legend's value ranges. A list box bound to the range collection sits inside a group with
 * a toolbar, and the page passes itself to that toolbar as the collection editor. "To" and "Title"
 * editors for the selected range are built only once a range exists. Later they are rebound to
 * each newly selected range, and removed from the layout when no range remains. Every selection
 * sync ends by raising ItemChanged.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    /// <summary>
    /// Smart panel page that edits the list of value ranges of a chart legend.
    /// </summary>
    internal class ChartLegendRangesListPage : ChartPageBase, INonSortableCollectionWithAddEditor
    {
        private RangeOptionCollection _rangeValues;
        private ListBoxEx _ranges;
        private CollectionToolbar _rangesCollectionToolbar;
        private AssociatedControlGroup _rangesControlGroup;

        // The current range selected within the list if any.
        private RangeOptionDesigner _range;
        private TypedValueEditor _title;
        private TypedValueEditor _to;
        /// <summary>
        /// True while the To and Title editors are in the layout; the selection handler uses it to
        /// decide whether to build, remove or rebind them.
        /// </summary>
        private bool _valueEditorInitialized = false;

        private const string _titlePropertyName = "Title";
        private const string _toPropertyName = "To";

        public ChartLegendRangesListPage(DvChartDesigner chartDesigner)
            : base(chartDesigner, "LegendRanges_Panel")
        {
            // The cast requires the designer's selected item to be a legend; any other item throws
            // here.
            _rangeValues = ((LegendDesigner)chartDesigner.SelectedItem).Ranges;
            InitializeComponent();
            // With no ranges at construction the editors are deferred until a range first becomes
            // selected.
            if (_rangeValues.Count > 0)
            {
                InitializeRangeValueEditor();
            }
            VisibleChanged += OnVisibleChanged;
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (_ranges.Items.Count == 0 && _valueEditorInitialized)
            {
                OnSelectedRangeIndexChanged();
            }

            // Selection is reset to the first range each time visibility changes. The explicit
            // sync call keeps the editors correct even if setting the index raises no change
            // event.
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

        private void InitializeComponent()
        {
            _ranges = new ListBoxEx(ServiceProvider, null);
            _ranges.BorderStyle = System.Windows.Forms.BorderStyle.None;
			_ranges.IntegralHeight = false;
            _ranges.TabIndex = 0;
            _ranges.SelectedIndexChanged += OnSelectedRangeIndexChanged;
            _ranges.DataSource = _rangeValues;
            _rangesCollectionToolbar = new CollectionToolbar(this, ServiceProvider);
            _rangesControlGroup = new AssociatedControlGroup(_rangesCollectionToolbar, _ranges, ServiceProvider);
            _rangesControlGroup.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_rangesControlGroup);
            }
        }

        private void InitializeRangeValueEditor()
        {
            // The editors start bound to the first range; later selections rebind them instead of
            // recreating them.
            _range = _rangeValues[0];

            _to = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ToLabel, _range, _toPropertyName);
            _title = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TitleTextLabel, _range, _titlePropertyName);

            // Clearing and re-adding fixes the stacking order as list group, To, then Title.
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

        private void OnSelectedRangeIndexChanged()
        {
            // Three cases are handled: a selection without editors builds them, no selection with
            // editors strips the page back to the list, and a selection with editors rebinds them.
            // With neither, nothing changes, but ItemChanged is still raised.
            if (SelectedRange != null && !_valueEditorInitialized)
            {
                InitializeRangeValueEditor();
            }
            else if (SelectedRange == null
                && _valueEditorInitialized)
            {
                // there are no ranges therefore nothing should be displayed.
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Clear();
                    Controls.Add(_rangesControlGroup);
                    _valueEditorInitialized = false;
                }
            }
            else if (SelectedRange != null
                && _valueEditorInitialized)
            {
                // recreate the property infos
                ComponentProperty nameProperty = ComponentProperty.Create(SelectedRange, _titlePropertyName);
                // Swapping the bound property keeps the same controls in place and points their
                // edits at the newly selected range.
                _title.ComponentProperty = nameProperty;
                ComponentProperty inputListProperty = ComponentProperty.Create(SelectedRange, _toPropertyName);
                _to.ComponentProperty = inputListProperty;
            }
            OnItemChanged();
        }

        private void OnItemChanged()
        {
            ItemChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the currently selected range.
        /// </summary>
        public RangeOptionDesigner SelectedRange
        {
            get
            {
                int idx = _ranges.SelectedIndex;
                // Example with 3 ranges: index 1 gives the second range, index 5 gives null, and
                // an empty collection gives null.
                if (_rangeValues == null || _rangeValues.Count == 0 || idx >= _rangeValues.Count)
                {
                    return null;
                }
                else if (idx == -1 && _rangeValues.Count > 0)
                {
                    // With no list selection (-1) the first range is reported, although CanDelete
                    // is false in that state.
                    return _rangeValues[0];
                }

                return _rangeValues[idx];
            }
        }

        public override Guid UserContext
        {
            get
            {
                return SmartPanelContexts.DvChartPlotRangesContext;
            }
        }

        public void AddItem()
        {
            // EndUpdate sits in finally so the list resumes drawing even if adding throws.
            _ranges.BeginUpdate();
            try
            {
                _rangeValues.AddWithNotify();
                // The new range is appended, so the last item is selected. For example, 2 ranges
                // become 3 and index 2 is selected.
                _ranges.SelectedIndex = _ranges.Items.Count - 1; 
                OnSelectedRangeIndexChanged();
            }
            finally
            {
                _ranges.EndUpdate();
            }
        }

        /// <summary>
        /// Deletes the current <see cref="SelectedRange"/>.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }

            // The index is read before removal because removing an item can move the list's
            // selection.
            int index = _ranges.SelectedIndex;
            _ranges.BeginUpdate();
            try
            {
                RangeOptionDesigner range = _rangeValues[index];
                _rangeValues.RemoveWithNotify(range);

                // Since the designer will automatically try to select the next item if the selected item
                // is deleted attempt to force the desired selection.
                if (_ranges.Items.Count > 0 && index >= _ranges.Items.Count)
                {
                    _ranges.SelectedIndex = _ranges.Items.Count - 1;
                }
                else
                {
                    _ranges.SelectedIndex = _ranges.Items.Count == 0 ? -1 : index;
                }

                OnSelectedRangeIndexChanged();
            }
            finally
            {
                _ranges.EndUpdate();
            }
        }

        /// <summary>
        /// Returns true if the currently selected range can be deleted.
        /// </summary>
        public bool CanDelete => _ranges.SelectedIndex >= 0;

        public System.Collections.ICollection GetEntries()
        {
            // Returns the live collection, so callers see later adds and removals.
            return _rangeValues;
        }

        public event EventHandler ItemChanged;

        protected override void Dispose(bool disposing)
        {
            // The handler is detached first so disposal-time selection changes do not reach a page
            // being torn down.
            _ranges.SelectedIndexChanged -= OnSelectedRangeIndexChanged;
            base.Dispose(disposing);
        }
    }
}
