/*
 * Implements a designer smart-panel page for editing a list of report filters. A bindable list of
 * design filters mirrors the model's filter collection. Any change to that list, or to one of the
 * value editors, converts every design filter to a model filter and rewrites the provider's
 * collection inside a ComponentUpdate scope. The list box selection decides which filter the
 * expression, operator, value, between and in-values editors are bound to, and that filter's
 * operator decides which of those editors are enabled. Layout is computed by hand in one panel
 * whose height follows its content, and the page scrolls when the panel is taller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Defines the <see cref="FiltersPageBase" /> class.
    /// </summary>
    public abstract class FiltersPageBase : DesignerActionPage, INonSortableCollectionWithAddEditor
    {
        #region Fields

        /// <summary>
        /// Defines the _designFiltersCollection.
        /// </summary>
        protected BindingList<DesignFilter> _designFiltersCollection;

        /// <summary>
        /// Defines the _filtersListBox.
        /// </summary>
        protected ListBoxEx _filtersListBox;

        /// <summary>
        /// The toolbar is constructed with this page as its collection editor, and the group frames
        /// the toolbar together with the list box.
        /// </summary>
        private CollectionToolbar _toolbar;
        private AssociatedControlGroup _filtersListGroup;

        /// <summary>
        /// Stays false while InitializeComponents builds the controls, so DoLayout returns early
        /// until every control exists and has been added.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Each editor is created against a sample filter and later rebound by SetChildEnabledState
        /// to one property of the selected filter.
        /// </summary>
        private TypedValueEditor _expressionEditor;
        private TypedValueEditor _operatorEditor;
        private TypedValueEditor _singleValueEditor;
        private TypedValueEditor _between1Editor;
        private TypedValueEditor _between2Editor;

        private LabelEx _valuesLabel;
        private LabelEx _andLabel;

        /// <summary>
        /// The grid edits the value list used by the In operator. The panel hosts every control,
        /// and DoLayout sets its height from its content.
        /// </summary>
        private DataGridView _inValuesEditor;
        private Panel _layout;

        /// <summary>
        /// Runs once before the type is first used, passing the three resource classes this page
        /// reads strings from to EmbeddedResourceManager.InjectTo.
        /// </summary>
        static FiltersPageBase()
        {
            EmbeddedResourceManager.InjectTo(new[]
            {
                typeof(CommonSmartPanel),
                typeof(DataSetSmartPanel),
                typeof(ChartDataSmartPanel)
            });
        }
        #endregion

        #region (ctor)

        /// <summary>
        /// Initializes a new instance of the <see cref="FiltersPageBase" /> class.
        /// </summary>
        /// <param name="serviceProvider">The serviceProvider<see cref="IServiceProvider"/>.</param>
        /// <param name="filtersPropertyProvider">The filtersPropertyProvider<see cref="IFiltersPropertyProvider"/>.</param>
        protected FiltersPageBase(IServiceProvider serviceProvider, IFiltersPropertyProvider filtersPropertyProvider)
            : this(serviceProvider, new DesignFiltersCollection(filtersPropertyProvider.Filters), filtersPropertyProvider)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FiltersPageBase" /> class.
        /// </summary>
        /// <param name="serviceProvider">The serviceProvider<see cref="IServiceProvider"/>.</param>
        /// <param name="designFilters">The designFilters<see cref="BindingList{DesignFilter}"/>.</param>
        /// <param name="filtersPropertyProvider">The filtersPropertyProvider<see cref="IFiltersPropertyProvider"/>.</param>
        protected FiltersPageBase(IServiceProvider serviceProvider, BindingList<DesignFilter> designFilters, IFiltersPropertyProvider filtersPropertyProvider)
            : base(serviceProvider, "Filters_Panel")
        {
            // The provider and list are assigned before InitializeComponents because its closing
            // OnItemChanged reads them through SelectedFilter. The list box only exists after that
            // call, so binding comes next. ListChanged is subscribed last, so model write-back
            // starts only once the page is built.
            FiltersPropertyProvider = filtersPropertyProvider;
            _designFiltersCollection = designFilters;
            InitializeComponents();
            _filtersListBox.DataSource = _designFiltersCollection;
            _designFiltersCollection.ListChanged += ListChangedHandler;
        }

        /// <summary>
        /// Every add, removal or item change in the design list rewrites the model collection.
        /// </summary>
        private void ListChangedHandler(object a, ListChangedEventArgs b)
        {
            UpdateActualCollection();
        }

        /// <summary>
        /// The UpdateActualCollection.
        /// </summary>
        protected void UpdateActualCollection()
        {
            // The conversion runs before the update scope opens. The scope is disposed after
            // DoActualCollectionUpdate returns, even if it throws.
            IList<PageReportModel.Filter> collection = GetFilters();

            using (new ComponentUpdate(FiltersPropertyProvider.Owner,
                    FiltersPropertyProvider.PropertyDescriptor))
            {
                DoActualCollectionUpdate(collection);
            }
        }

        /// <summary>
        /// Writes the design filters to the model (the chart's group filters page writes them to
        /// the group instead).
        /// </summary>
        protected virtual void DoActualCollectionUpdate(IList<PageReportModel.Filter> collection)
        {
            // Replaces the whole collection: clears it and re-adds every converted filter in list
            // order, so an empty design list leaves the model with no filters.
            FiltersPropertyProvider.Filters.Clear();

            foreach (var filter in collection)
            {
                FiltersPropertyProvider.Filters.Add(filter);
            }

            // Called once, after all filters have been added.
            FiltersPropertyProvider.Update();
        }

        #endregion

        #region Components

        protected void InitializeComponents()
        {
            _initialized = false;

            // The toolbar and list box are created first because the selection handler below uses
            // both.
            _toolbar = new CollectionToolbar(this, DataSetSmartPanel.DataSetFilters, ServiceProvider);
            _filtersListBox = new ListBoxEx(ServiceProvider)
            {
                BorderStyle = System.Windows.Forms.BorderStyle.None,
            };

            // Toolbar buttons are refreshed only when something is selected. The editors are
            // rebound on every selection change, including a change to no selection.
            _filtersListBox.SelectedIndexChanged += (a, b) =>
            {
                if (_filtersListBox.SelectedIndices.Count != 0)
                {
                    _toolbar.UpdateButtonState();
                }
                SetChildEnabledState();
            };

            _filtersListGroup = new AssociatedControlGroup(_toolbar, _filtersListBox, ServiceProvider)
            {
                BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle
            };

            // The editors need an instance at construction; this blank filter serves until
            // SetChildEnabledState binds them to the real selection.
            DesignFilter sample = CreateFilter();

            _expressionEditor = new TypedValueEditor(ServiceProvider,LayoutStyle.LabelAbove, CommonSmartPanel.Expression, sample,
                nameof(DesignFilter.FilterExpression));

            // Writes the model and repaints the list so the row text shows the new expression.
            _expressionEditor.ValueChanged += (a, b) =>
            {
                UpdateActualCollection();
                _filtersListBox.Refresh();
            };

            _operatorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Operator, sample,
                nameof(DesignFilter.FilterOperator));

            // An operator change also reruns SetChildEnabledState, because the operator chooses
            // which value editors are enabled.
            _operatorEditor.ValueChanged += (a, b) =>
            {
                UpdateActualCollection();
                SetChildEnabledState();
                _filtersListBox.Refresh();
            };

            _singleValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ValueLabel, sample,
                nameof(DesignFilter.SingleValue));
            _singleValueEditor.ValueChanged += (a, b) =>
            {
                UpdateActualCollection();
                _filtersListBox.Refresh();
            };

            // Both between editors have empty captions; the "and" label placed between them in
            // DoLayout joins them.
            _between1Editor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, string.Empty, sample,
                nameof(DesignFilter.BetweenValue1));
            _between1Editor.ValueChanged += (a, b) =>
            {
                UpdateActualCollection();
                _filtersListBox.Refresh();
            };

            _between2Editor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, string.Empty, sample,
                nameof(DesignFilter.BetweenValue2));
            _between2Editor.ValueChanged += (a, b) =>
            {
                UpdateActualCollection();
                _filtersListBox.Refresh();
            };

            _inValuesEditor = DataGridEx.SmartPanelGrid(ServiceProvider);
            _inValuesEditor.RowHeadersVisible = false;
            // Rows are as tall as a combo box plus 3 pixels, so the drop-down cells fit.
            _inValuesEditor.RowTemplate.Height = new ComboBox().Height + 3;

            // Binds to the Expression property of each row in the
            // ExpressionInfoCollectionBindingList set by BindGrid.
            var valuesColumn = new DataGridViewComboboxColumnEx(ServiceProvider)
            {
                DataPropertyName = "Expression",
                HeaderText = ExpressionInfoWrapper.ExpressionColumnHeaderText,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                DropDownStyle = ComboBoxStyle.DropDown,
            };
            _inValuesEditor.Columns.Add(valuesColumn);
            // Grid edits do not raise any editor's ValueChanged, so these three events write the
            // model back instead.
            _inValuesEditor.CurrentCellChanged += UpdateCollection;
            _inValuesEditor.CellEndEdit += UpdateCollection;
            _inValuesEditor.Leave += UpdateCollection;

            _valuesLabel = new LabelEx(ServiceProvider)
            {
                Text = ChartDataSmartPanel.Values
            };

            _andLabel = new LabelEx(ServiceProvider)
            {
                Text = ChartDataSmartPanel.AndLabel,
                AutoSize = false,
                TextAlign = ContentAlignment.BottomCenter
            };

            _layout = new Panel
            {
                Margin = Padding.Empty,
                Padding = Padding.Empty,

                Controls =
                {
                    _filtersListGroup,
                    _expressionEditor,
                    _operatorEditor,
                    _singleValueEditor,
                    _between1Editor,
                    _between2Editor,
                    _andLabel,
                    _valuesLabel,
                    _inValuesEditor
                }
            };

            // Every layout pass runs DoLayout. The PerformLayout call just below does nothing yet,
            // because _initialized is still false.
            _layout.Layout += (a, b) =>
            {
                DoLayout();
            };
            _layout.PerformLayout();

            // The page's previous controls are replaced by the single panel. AutoScroll lets the
            // page scroll when the panel is taller than the client area.
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(_layout);
                AutoScroll = true;
            }
            _initialized = true;

            // Binds the editors to the first filter, or to a blank one, and raises ItemChanged.
            OnItemChanged();
        }

        /// <summary>
        /// Two overloads let the same write-back match both the EventHandler and the
        /// DataGridViewCellEventHandler delegates.
        /// </summary>
        private void UpdateCollection(object a, EventArgs b)
        {
            UpdateActualCollection();
            _filtersListBox.Refresh();
        }
        private void UpdateCollection(object a, System.Windows.Forms.DataGridViewCellEventArgs b)
        {
            UpdateActualCollection();
            _filtersListBox.Refresh();
        }

        /// <summary>
        /// Rebinds the editors before notifying listeners, so handlers of ItemChanged see editors
        /// that match the current list.
        /// </summary>
        private void OnItemChanged()
        {
            SetChildEnabledState();

            if (ItemChanged != null)
            {
                ItemChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// With 3 filters: index -1 gives filter 0, index 2 gives filter 2, and index 3 gives null.
        /// An empty or null list always gives null.
        /// </summary>
        private DesignFilter SelectedFilter
        {
            get
            {
                int selectedFilter = _filtersListBox.SelectedIndex;

                // Returns null when the list is empty or the index is past the end.
                if (_designFiltersCollection == null || _designFiltersCollection.Count == 0 || selectedFilter >= _designFiltersCollection.Count)
                {
                    return null;
                }

                if (selectedFilter == -1 && _designFiltersCollection.Count > 0)
                {
                    return _designFiltersCollection[0];
                }

                return _designFiltersCollection[selectedFilter];
            }
        }

        private void SetChildEnabledState()
        {
            // With no filter, the editors are disabled and bound to a fresh blank filter that is
            // not in the list, so they show its defaults.
            bool enabled = SelectedFilter != null;
            DesignFilter filter = enabled ? SelectedFilter : CreateFilter();

            using (new SuspendLayoutTransaction(this))
            {
                _expressionEditor.Enabled
                    = _operatorEditor.Enabled
                    = _singleValueEditor.Enabled
                    = enabled;

                _expressionEditor.ComponentProperty = ComponentProperty.Create(filter, nameof(DesignFilter.FilterExpression));
                _operatorEditor.ComponentProperty = ComponentProperty.Create(filter, nameof(DesignFilter.FilterOperator));
                _singleValueEditor.ComponentProperty = ComponentProperty.Create(filter, nameof(DesignFilter.SingleValue));
                _between1Editor.ComponentProperty = ComponentProperty.Create(filter, nameof(filter.BetweenValue1));
                _between2Editor.ComponentProperty =  ComponentProperty.Create(filter, nameof(filter.BetweenValue2));

                // Uses non-short-circuit & on bools, which gives the same result as &&. Between
                // enables only the two between editors, In enables only the grid, and any other
                // operator enables only the single-value editor. All are disabled when nothing is
                // selected.
                _singleValueEditor.Enabled = filter.FilterOperator != FilterOperator.Between
                                           & filter.FilterOperator != FilterOperator.In
                                           & enabled;
                _between1Editor.Enabled
                    = _between2Editor.Enabled = filter.FilterOperator == FilterOperator.Between
                                              & enabled;

                // The grid is rebound to the current filter's values before its enabled state is
                // set.
                BindGrid(filter);

                _inValuesEditor.Enabled = filter.FilterOperator == FilterOperator.In
                                        & enabled;
            }
        }

        private void BindGrid(DesignFilter a)
        {
            // Builds a new binding list over the filter's InValues on each call, so the grid
            // always shows the filter's own collection.
            var exprInfoBindingList = new ExpressionInfoCollectionBindingList(a.InValues, null);
            _inValuesEditor.DataSource = exprInfoBindingList;
            ((DataGridViewComboboxColumnEx)_inValuesEditor.Columns[0]).DropDownItems = GetDropDownItems().Cast<object>().ToArray();
        }

        IEnumerable<string> GetDropDownItems()
        {
            // Yields the field names of the parent component's data set, then the value-expression
            // entry last. When there are no field names, only that entry is offered.
            StringCollection fieldsNames = ReportDesignHelpers.GetFieldsForParentComponentsDataSet(this.ServiceProvider);
            if (fieldsNames != null)
            {
                foreach (string fieldsName in fieldsNames)
                {
                    yield return fieldsName;
                }
            }
            yield return CommonResources.ValueExpression;
        }

        #endregion

        #region INonSortableCollectionWithAddEditor Members

        /// <summary>
        /// The Delete.
        /// </summary>
        public void Delete()
        {
            // CanDelete checks only that the list is not empty. With no selection the first
            // filter, the one the editors show, is deleted.
            if (!CanDelete)
            {
                return;
            }

            // Math.Max maps no selection (-1) to index 0, the filter the editors show.
            int selectedIndex = Math.Max(_filtersListBox.SelectedIndex, 0);

            // RemoveAt raises ListChanged, so the model is rewritten before the selection is
            // adjusted.
            _designFiltersCollection.RemoveAt(selectedIndex);

            if (_filtersListBox.Items.Count > 0)
            {
                // With 3 items, deleting index 2 leaves 2 and selects index 1. Deleting index 0
                // selects the new index 0.
                if (selectedIndex >= _filtersListBox.Items.Count)
                {
                    _filtersListBox.SelectedIndex = _filtersListBox.Items.Count - 1;
                }
                else
                {
                    _filtersListBox.SelectedIndex = selectedIndex;
                }
            }
            else
            {
                _filtersListBox.SelectedIndex = -1;
            }

            OnItemChanged();
        }

        /// <summary>
        /// Gets a value indicating whether CanDelete.
        /// </summary>
        public bool CanDelete
        {
            // Depends only on the list having items, not on a selection.
            get { return _designFiltersCollection.Count > 0; }
        }

        /// <summary>
        /// The GetEntries.
        /// </summary>
        /// <returns>The <see cref="ICollection"/>.</returns>
        public ICollection GetEntries()
        {
            // Returns the live bound list, not a copy made here.
            return _designFiltersCollection;
        }

        #endregion

        #region INonSortableCollectionEditor Members

        /// <summary>
        /// Occurs when the item collection changes.
        /// </summary>
        public event EventHandler ItemChanged;

        /// <summary>
        /// The AddItem.
        /// </summary>
        public void AddItem()
        {
            // Add a new blank entry to the collection
            _designFiltersCollection.AddNew();

            // AddNew appends to the end, so the last index is the new filter. Selecting it rebinds
            // the editors to that filter.
            _filtersListBox.SelectedIndex = _filtersListBox.Items.Count - 1;

            OnItemChanged();
        }
        #endregion

        /// <summary>
        /// The GetFilters.
        /// </summary>
        /// <returns>The <see cref="IList{PageReportModel.Filter}"/>.</returns>
        protected IList<PageReportModel.Filter> GetFilters()
        {
            // Converts each design filter with DesignFilter.ToFilter, keeping list order.
            return _designFiltersCollection.Select(a => DesignFilter.ToFilter(a)).ToList();
        }

        /// <summary>
        /// The OnResize.
        /// </summary>
        /// <param name="eventargs">The eventargs<see cref="EventArgs"/>.</param>
        protected override void OnResize(EventArgs eventargs)
        {
            // Relayout is needed only when the width changes, because DoLayout derives every
            // position from the client width.
            if (_layout != null)
            {
                if (_layout.Width != ClientSize.Width)
                {
                    _layout.PerformLayout();
                }
            }

            base.OnResize(eventargs);
        }

        private void DoLayout()
        {
            if (!_initialized)
            {
                return;
            }

            using (new SuspendLayoutTransaction(_layout, true))
            {
                // The panel width is set first so children are placed against the current client
                // width. Its height is set once the bottom is known.
                _layout.SetBounds(0, 0, this.ClientSize.Width, 0, BoundsSpecified.Width);

                int indention = LayoutUtils.GetIndention(ControlRendering, _filtersListGroup);

                _filtersListGroup.SetBounds(indention, 0, this.ClientSize.Width - indention * 2, 0, BoundsSpecified.Y | BoundsSpecified.Width);

                int gap = LayoutUtils.GetGap(ControlRendering, this._filtersListGroup, this._expressionEditor);
                int y = _filtersListGroup.Bottom + gap;

                // Two equal columns with a 6-pixel gap between them. For a width of 300 and an
                // indention of 10, each editor is (300-30-6)/2 = 132 wide, and the operator starts
                // at 20+132+6 = 158, ending at 290.
                _expressionEditor.SetBounds(
                    indention, y,
                    (ClientSize.Width - (indention * 3) - 6) / 2, 0,
                    BoundsSpecified.Y | BoundsSpecified.Width);

                // The operator editor copies the expression editor's height so the two stay
                // aligned.
                _operatorEditor.SetBounds(
                    indention * 2 + _expressionEditor.Width + 6, y,
                    _expressionEditor.Width, _expressionEditor.Height,
                    BoundsSpecified.All);

                y = _expressionEditor.Bottom + LayoutUtils.GetGap(ControlRendering, this._expressionEditor, this._filtersListGroup);

                _singleValueEditor.SetBounds(indention, y, ClientSize.Width - indention * 2, 0, BoundsSpecified.Y | BoundsSpecified.Width);

                y = _singleValueEditor.Bottom + LayoutUtils.GetGap(ControlRendering, this._singleValueEditor, this._expressionEditor);

                // A DPI-scaled 50-pixel slot is kept for the "and" label. For a width of 300 and a
                // scaled slot of 50, each between editor is (300-50)/2 = 125 wide.
                var label = ControlRendering.ScaleToCurrentDpiX(50);
                int boxWidth = (this.ClientSize.Width - label) / 2;

                _between1Editor.SetBounds(indention, y, boxWidth, 0, BoundsSpecified.Y | BoundsSpecified.Width);

                // The label is slightly shorter than the editor, by a fixed inch amount converted
                // to pixels, and its text is aligned to the bottom.
                int updownHeight = _between1Editor.Height - ControlRendering.InchesToPixelsX(0.04167f);
                _andLabel.SetBounds(
                    _between1Editor.Right,
                    y,
                    label,
                    updownHeight,
                    BoundsSpecified.All);

                // The second editor is right-aligned, ending one indention from the right edge.
                _between2Editor.SetBounds(ClientSize.Width - boxWidth - indention, y, boxWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                // The between row always takes space, even when its editors are disabled.
                y = _between1Editor.Bottom + LayoutUtils.GetGap(ControlRendering, this._singleValueEditor, this._valuesLabel);

                _valuesLabel.SetBounds(indention, y, ClientSize.Width - indention * 2, 0, BoundsSpecified.Y | BoundsSpecified.Width);

                y = _valuesLabel.Bottom + LayoutUtils.GetGap(ControlRendering, this._valuesLabel, this._inValuesEditor);

                _inValuesEditor.SetBounds(indention, y, ClientSize.Width - indention * 2, 0, BoundsSpecified.Y | BoundsSpecified.Width);

                y = _inValuesEditor.Bottom;

                // The panel height ends at the grid's bottom, which gives the page's AutoScroll
                // its content height.
                _layout.SetBounds(0, 0, 0, y, BoundsSpecified.Height);

                // Reapplies the width when the panel's own width no longer matches the client
                // width after this pass.
                if (_layout.Width != ClientSize.Width)
                {
                    _layout.SetBounds(0, 0, this.ClientSize.Width, 0, BoundsSpecified.Width);
                }
            }

        }

        /// <summary>
        /// Supplies both the sample filter used at construction and the blank placeholder used when
        /// nothing is selected, so overrides affect both.
        /// </summary>
        public virtual DesignFilter CreateFilter() => new DesignFilter();

        protected IFiltersPropertyProvider FiltersPropertyProvider { get; private set; }

        /// <summary>
        /// Sets the filters property provider.
        /// </summary>
        /// <param name="filtersPropertyProvider"></param>
        protected void SetFiltersPropertyProvider(IFiltersPropertyProvider filtersPropertyProvider)
        {
            // The handler is detached so the old list can no longer write into the model.
            if (_designFiltersCollection != null)
            {
                _designFiltersCollection.ListChanged -= ListChangedHandler;
            }
            FiltersPropertyProvider = filtersPropertyProvider;
            // A new design list is built from the new provider's filters and bound to the list box
            // before its handler is attached.
            _designFiltersCollection = new DesignFiltersCollection(filtersPropertyProvider.Filters);
            _filtersListBox.DataSource = _designFiltersCollection;
            _designFiltersCollection.ListChanged += ListChangedHandler;
        }

        /// <summary>
        /// Unhooks the grid's write-back handlers before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _inValuesEditor.CurrentCellChanged -= UpdateCollection;
            _inValuesEditor.CellEndEdit -= UpdateCollection;
            _inValuesEditor.Leave -= UpdateCollection;
            base.Dispose(disposing);
        }
    }
}
