/*
 * Provides a designer page for editing a component's list of report filters. The provider's
 * Filters are wrapped in a bindable DesignFiltersCollection shown in a list box. Every list
 * change, grid edit or editor property change turns the design filters back into Filter objects
 * and rewrites the provider's collection inside a ComponentUpdate scope. The selected filter
 * decides what the expression, operator and value editors are bound to, and which of them are
 * enabled. Bounds are computed by hand on each Layout event, stacking the controls from top to
 * bottom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Filters page.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract partial class FiltersPageBase : DesignerActionPage,
        INonSortableCollectionWithAddEditor
    {
        static FiltersPageBase()
        {
            // A static constructor runs once per type before its first use, so this resource
            // injection for the three panel types happens before any page is built.
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(
                typeof(CommonSmartPanel), typeof(DataSetSmartPanel), typeof(ChartDataSmartPanel));
        }

        /// <summary>
        /// Wraps the provider's current Filters in a new DesignFiltersCollection and delegates to
        /// the main constructor.
        /// </summary>
        protected FiltersPageBase(IServiceProvider serviceProvider, IFiltersPropertyProvider filtersPropertyProvider)
            : this(serviceProvider, new DesignFiltersCollection(filtersPropertyProvider.Filters), filtersPropertyProvider)
        {
        }

        protected FiltersPageBase(
            IServiceProvider serviceProvider, BindingList<DesignFilter> designFilters, IFiltersPropertyProvider filtersPropertyProvider)
            : base(serviceProvider, "Filters_Panel")
        {
            FiltersPropertyProvider = filtersPropertyProvider;
            _designFiltersCollection = designFilters;
            // InitializeComponents must run first because it creates the list box and editors that
            // the next lines bind to and subscribe on.
            InitializeComponents();
            _filtersListBox.DataSource = _designFiltersCollection;
            _designFiltersCollection.ListChanged += ListChangedHandler;
        }


        /// <summary>
        /// Any add, remove or item change in the bound list pushes the whole list back to the
        /// provider.
        /// </summary>
        private void ListChangedHandler(object sender, ListChangedEventArgs e)
        {
            UpdateActualCollection();
        }

        /// <summary>
        /// Updates the actual collection.
        /// </summary>
        protected void UpdateActualCollection()
        {
            // The snapshot is taken before the ComponentUpdate scope opens, and the using block
            // disposes the scope even if the update throws.
            var filters = GetFilters();
            using (new ComponentUpdate(FiltersPropertyProvider.Owner, FiltersPropertyProvider.PropertyDescriptor))
            {
                DoActualCollectionUpdate(filters);
            }
        }

        /// <summary>
        /// Does the actual collection update.
        /// </summary>
        /// <param name="filters">The filters.</param>
        protected virtual void DoActualCollectionUpdate(IList<Filter> filters)
        {
            // The target is cleared and refilled rather than diffed, so its order always matches
            // the design list; derived pages can override this to write elsewhere.
            FiltersPropertyProvider.Filters.Clear();
            foreach (var filter in filters)
                FiltersPropertyProvider.Filters.Add(filter);
            FiltersPropertyProvider.Update();
        }

        /// <summary>
        /// This overload and the next share one body; they exist because the grid raises events
        /// with two different handler signatures. The refresh redraws list text after an edit.
        /// </summary>
        private void UpdateCollection(object sender, EventArgs e)
        {
            UpdateActualCollection();
            _filtersListBox.Refresh();
        }

        private void UpdateCollection(object sender, DataGridViewCellEventArgs e)
        {
            UpdateActualCollection();
            _filtersListBox.Refresh();
        }

        /// <summary>
        /// Editor state is recomputed before ItemChanged is raised, so listeners see the page
        /// already rebound to the new selection.
        /// </summary>
        private void OnItemChanged()
        {
            SetChildEnabledState();
            ItemChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Returns null when the list is empty or the index is past its end, and falls back to the
        /// first item when nothing is selected. With 3 items, index -1 gives item 0 and index 3
        /// gives null.
        /// </summary>
        private DesignFilter SelectedFilter
        {
            get
            {
                int index = _filtersListBox.SelectedIndex;
                if (_designFiltersCollection == null || _designFiltersCollection.Count == 0 || index >= _designFiltersCollection.Count)
                    return null;
                if (index == -1 && _designFiltersCollection.Count > 0)
                {
                    return _designFiltersCollection[0];
                }
                return _designFiltersCollection[index];
            }
        }

        protected void SetChildEnabledState()
        {
            var itemExists = SelectedFilter != null;
            // With no selection, a fresh filter from CreateFilter is bound so every editor still
            // has a target while it is disabled.
            var filter = itemExists ? SelectedFilter : CreateFilter();
            using (new SuspendLayoutTransaction(this))
            {
                _operatorEditor.Enabled = _singleValueEditor.Enabled = _expressionEditor.Enabled = itemExists;

                _expressionEditor.ComponentProperty = ComponentProperty.Create(filter, nameof(filter.FilterExpression));
                _operatorEditor.ComponentProperty = ComponentProperty.Create(filter, nameof(filter.FilterOperator));
                _singleValueEditor.ComponentProperty = ComponentProperty.Create(filter, nameof(filter.SingleValue));

                _between1Editor.ComponentProperty = ComponentProperty.Create(filter, nameof(filter.BetweenValue1));
                _between2Editor.ComponentProperty = ComponentProperty.Create(filter, nameof(filter.BetweenValue2));

                // Overrides the enabled state set above: the single value editor is enabled for
                // every operator except In and Between, and only while a real item exists.
                _singleValueEditor.Enabled = !(filter.FilterOperator == FilterOperator.In || filter.FilterOperator == FilterOperator.Between) & itemExists;
                _between2Editor.Enabled = _between1Editor.Enabled = filter.FilterOperator == FilterOperator.Between & itemExists;
                // The grid is rebound on every selection change so it always edits the current
                // filter's InValues.
                BindGrid(filter);
                _inValuesEditor.Enabled = filter.FilterOperator == FilterOperator.In & itemExists;
            }
        }

        private void BindGrid(DesignFilter filter)
        {
            // Wraps the filter's InValues in a binding list so grid edits reach that collection.
            var inValues = new ExpressionInfoCollectionBindingList(filter.InValues, null);
            _inValuesEditor.DataSource = inValues;
            ((DataGridViewComboboxColumnEx)_inValuesEditor.Columns[0]).DropDownItems =
                GetDropDownItems().Cast<object>().ToArray();
        }

        /// <summary>
        /// Lazily yields the parent data set's fields, if any, and always ends with the
        /// ValueExpression entry, so the drop-down is never empty.
        /// </summary>
        private IEnumerable<string> GetDropDownItems()
        {
            var fields = DesignerHelper.GetFieldsForParentComponentsDataSet(ServiceProvider);
            if (fields != null)
            {
                foreach (var field in fields)
                {
                    yield return field;
                }
            }
            yield return CommonResources.ValueExpression;
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete) return;
            // A missing selection (-1) is clamped to 0, so the first filter is removed. RemoveAt
            // raises ListChanged, which syncs the provider.
            var index = Math.Max(_filtersListBox.SelectedIndex, 0);
            _designFiltersCollection.RemoveAt(index);
            if (_filtersListBox.Items.Count > 0)
            {
                // Keeps the selection at the same position or moves it to the new last item. With
                // 3 items and index 2 deleted, 2 remain and index 1 is selected.
                if (index >= _filtersListBox.Items.Count)
                {
                    _filtersListBox.SelectedIndex = _filtersListBox.Items.Count - 1;
                }
                else
                {
                    _filtersListBox.SelectedIndex = index;
                }
            }
            else
            {
                _filtersListBox.SelectedIndex = -1;
            }
            OnItemChanged();
        }

        public bool CanDelete => _designFiltersCollection.Count > 0;

        /// <summary>
        /// Returns the live bound list itself, not a copy.
        /// </summary>
        public ICollection GetEntries()
        {
            return _designFiltersCollection;
        }

        public event EventHandler ItemChanged;

        public void AddItem()
        {
            // AddNew raises ListChanged, so the provider is synced before the last row, where the
            // new item appears, is selected.
            _designFiltersCollection.AddNew();
            _filtersListBox.SelectedIndex = _filtersListBox.Items.Count - 1;
            OnItemChanged();
        }

        /// <summary>
        /// Gets the filters.
        /// </summary>
        /// <returns>The filters</returns>
        protected IList<Filter> GetFilters()
        {
            // Builds a new list of Filter objects, one per design filter, in list order.
            return _designFiltersCollection.Select(a => DesignFilter.ToFilter(a)).ToList();
        }

        /// <summary>
        /// Raises the <see cref="E:Resize" /> event.
        /// </summary>
        /// <param name="eventargs">
        /// An <see cref="T:System.EventArgs" /> that contains the event data.
        /// </param>
        protected override void OnResize(EventArgs eventargs)
        {
            if (_layout != null)
            {
                // If the width changes, vertical layout will not be
                // up-to-date yet, due to the way WinForms resolves
                // anchor layout. In this case perform layout on the
                // child container to make it up-to-date.
                if (_layout.Width != ClientSize.Width)
                {
                    _layout.PerformLayout();
                }
            }
            base.OnResize(eventargs);
        }

        private void DoLayout()
        {
            // Layout events raised before initialization finishes are ignored.
            if (!_initialized) return;
            // Layout of the container is suspended while all bounds change and performed once when
            // the transaction ends.
            using (new SuspendLayoutTransaction(_layout, performLayout: true))
            {
                // The container width is set first so the child widths below are based on the
                // current client width; only the width is applied.
                _layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
                int margin = LayoutUtils.GetIndention(ControlRendering, _filtersListGroup);

                _filtersListGroup.SetBounds(margin, 0, ClientSize.Width - margin * 2, 0, BoundsSpecified.Width | BoundsSpecified.X);
                int gap = LayoutUtils.GetGap(ControlRendering, _filtersListGroup, _expressionEditor);

                int top = _filtersListGroup.Bottom + gap;
                // Expression and operator share one row with a 6-pixel gutter. With width 400 and
                // margin 10, each is (400-30-6)/2 = 182 wide and the operator starts at 20+182+6 =
                // 208, ending at 390.
                _expressionEditor.SetBounds(margin, top, (ClientSize.Width - (margin * 3) - 6) / 2, 0, BoundsSpecified.Width | BoundsSpecified.X);

                _operatorEditor.SetBounds(margin * 2 + _expressionEditor.Width + 6, top, _expressionEditor.Width, _expressionEditor.Height, BoundsSpecified.All);

                top = _expressionEditor.Bottom + LayoutUtils.GetGap(ControlRendering, _expressionEditor, _filtersListGroup);
                _singleValueEditor.SetBounds(margin, top, ClientSize.Width - margin * 2, 0, BoundsSpecified.Width | BoundsSpecified.X);

                top = _singleValueEditor.Bottom + LayoutUtils.GetGap(ControlRendering, _singleValueEditor, _expressionEditor);
                // The between row splits the width minus a DPI-scaled strip for the "and" label,
                // e.g. (400-50)/2 = 175 per editor at 96 dpi.
                var additional = ControlRendering.ScaleToCurrentDpiX(50);
                int editorWidth = (ClientSize.Width - additional) / 2;
                _between1Editor.SetBounds(margin, top, editorWidth, 0, BoundsSpecified.Width | BoundsSpecified.X);
                // The label is made slightly shorter than the editor, by an inch amount converted
                // to pixels.
                int h = _between1Editor.Height - ControlRendering.InchesToPixelsX(0.04167f);
                _andLabel.SetBounds(_between1Editor.Right, top, additional, h, BoundsSpecified.All);
                // The second between editor is aligned to the right margin.
                _between2Editor.SetBounds(ClientSize.Width - editorWidth - margin, top, editorWidth, 0, BoundsSpecified.X | BoundsSpecified.Width);

                top = _between1Editor.Bottom + LayoutUtils.GetGap(ControlRendering, _singleValueEditor, _valuesLabel);
                _valuesLabel.SetBounds(margin, top, ClientSize.Width - margin * 2, 0, BoundsSpecified.Width | BoundsSpecified.X);

                top = _valuesLabel.Bottom + LayoutUtils.GetGap(ControlRendering, _valuesLabel, _inValuesEditor);
                _inValuesEditor.SetBounds(margin, top, ClientSize.Width - margin * 2, 0, BoundsSpecified.Width | BoundsSpecified.X);

                top = _inValuesEditor.Bottom;
                // The container height becomes the bottom of the last control, which is the total
                // content height.
                _layout.SetBounds(0, 0, 0, top, BoundsSpecified.Height);

                // Reset horizontal scroll bar, if any.
                if (_layout.Width != ClientSize.Width)
                {
                    _layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
                }
            }
        }

        /// <summary>
        /// Used as the placeholder target when nothing is selected; overriding it changes both that
        /// placeholder and nothing else shown here.
        /// </summary>
        public virtual DesignFilter CreateFilter()
        {
            return new DesignFilter();
        }

        protected void SetFiltersPropertyProvider(IFiltersPropertyProvider filtersPropertyProvider)
        {
            // Detaches from the old list so its changes no longer write into the new provider.
            if (_designFiltersCollection != null)
            {
                _designFiltersCollection.ListChanged -= ListChangedHandler;
            }
            FiltersPropertyProvider = filtersPropertyProvider;
            _designFiltersCollection = new DesignFiltersCollection(filtersPropertyProvider.Filters);
            _filtersListBox.DataSource = _designFiltersCollection;
            _designFiltersCollection.ListChanged += ListChangedHandler;
        }

        /// <summary>
        /// Detaches the grid event handlers before the base class disposes the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _inValuesEditor.CurrentCellChanged -= UpdateCollection;
            _inValuesEditor.CellEndEdit -= UpdateCollection;
            _inValuesEditor.Leave -= UpdateCollection;
            base.Dispose(disposing);
        }

        private void _filtersListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The toolbar buttons are updated only when something is selected, but the editors are
            // rebound in every case.
            if (_filtersListBox.SelectedIndices.Count != 0)
            {
                _toolbar.UpdateButtonState();
            }
            SetChildEnabledState();
        }

        /// <summary>
        /// Operator, expression, single value and first between value changes all sync the provider
        /// and redraw the list text.
        /// </summary>
        private void _operatorEditor_ComponentPropertyChanged(object sender, EventArgs e)
        {
            UpdateActualCollection();
            _filtersListBox.Refresh();
        }
        /// <summary>
        /// Also re-evaluates which editors are enabled and rebinds them after syncing.
        /// </summary>
        private void _listEditor_ComponentPropertyChanged(object sender, EventArgs e)
        {
            UpdateActualCollection();
            SetChildEnabledState();
            _filtersListBox.Refresh();
        }

        private void expressionEditor_ComponentPropertyChanged(object sender, EventArgs e)
        {
            UpdateActualCollection();
            _filtersListBox.Refresh();
        }

        private void singleValueEditor_ComponentPropertyChanged(object sender, EventArgs e)
        {
            UpdateActualCollection();
            _filtersListBox.Refresh();
        }

        private void between1Editor_ComponentPropertyChanged(object sender, EventArgs e)
        {
            UpdateActualCollection();
            _filtersListBox.Refresh();
        }

        /// <summary>
        /// Every layout pass recomputes all child bounds through DoLayout.
        /// </summary>
        private void FiltersPageBase_Layout(object sender, LayoutEventArgs e)
        {
            DoLayout();
        }

    }
}
