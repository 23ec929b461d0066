/*
 * Edits a report item's filter list in a designer smart panel: a list box of DesignFilter rows
 * with a toolbar, and editors below it for the selected filter's expression, operator and values.
 * Edits made in the list or in any editor go to UpdateActualCollection, which converts every
 * DesignFilter to a Filter and rewrites the provider's Filters inside a ComponentUpdate scope.
 * Selection and operator changes call SetChildEnabledState, which rebinds every editor to the
 * selected filter, or to a blank one, and enables only the value editors that operator uses.
 * InitializeComponents must run before the list box is bound, and DoLayout does nothing until it
 * has finished.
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
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  [CLSCompliant(false)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class FiltersPageBase : DesignerActionPage, INonSortableCollectionWithAddEditor
  {
    /// <summary>
    /// Working copy shown in the list box; its ListChanged event pushes every add or remove back to
    /// the provider's Filters.
    /// </summary>
    protected BindingList<DesignFilter> _designFiltersCollection;
    protected ListBoxEx _filtersListBox;
    private CollectionToolbar _toolbar;
    private AssociatedControlGroup _filtersListGroup;
    /// <summary>
    /// Stays false while InitializeComponents builds the controls, so any layout pass raised during
    /// construction, including the explicit PerformLayout, returns at once from DoLayout.
    /// </summary>
    private bool _initialized;
    private TypedValueEditor _expressionEditor;
    private TypedValueEditor _operatorEditor;
    private TypedValueEditor _singleValueEditor;
    private TypedValueEditor _between1Editor;
    private TypedValueEditor _between2Editor;
    private LabelEx _valuesLabel;
    private LabelEx _andLabel;
    private DataGridView _inValuesEditor;    
    private Panel _layout;

    /// <summary>
    /// Runs once before the type is first used and passes the three SmartPanels resource types to
    /// EmbeddedResourceManager.InjectTo; the toolbar and labels built later read their text from
    /// these types.
    /// </summary>
    static FiltersPageBase()
    {
      EmbeddedResourceManager.InjectTo(typeof (Resources.SmartPanels.Common), typeof (Resources.SmartPanels.DataSet), typeof (Resources.SmartPanels.ChartData));
    }

    protected FiltersPageBase(IServiceProvider serviceProvider, IFiltersPropertyProvider filtersPropertyProvider)
      : this(serviceProvider, new DesignFiltersCollection(filtersPropertyProvider.Filters), filtersPropertyProvider)
    {
    }

    protected FiltersPageBase(
      IServiceProvider serviceProvider,
      BindingList<DesignFilter> designFilters,
      IFiltersPropertyProvider filtersPropertyProvider)
      : base(serviceProvider, "Filters_Panel")
    {
      // The provider and collection must be set before InitializeComponents, because its closing
      // OnItemChanged reads SelectedFilter. The list box exists only after that call, so binding
      // comes next, and the ListChanged handler is attached last.
      FiltersPropertyProvider = filtersPropertyProvider;
      _designFiltersCollection = designFilters;
      InitializeComponents();
      _filtersListBox.DataSource = _designFiltersCollection;
      _designFiltersCollection.ListChanged += ListChangedHandler;
    }

    private void ListChangedHandler(object sender, ListChangedEventArgs e)
    {
      UpdateActualCollection();
    }

    protected void UpdateActualCollection()
    {
      // Conversion happens before the update scope opens, so only the clear-and-refill runs inside
      // it.
      IList<Filter> filters = GetFilters();
      // The ComponentUpdate scope covers the owner and the Filters property descriptor. It is
      // disposed when DoActualCollectionUpdate returns or throws.
      using (new ComponentUpdate(FiltersPropertyProvider.Owner, FiltersPropertyProvider.PropertyDescriptor))
        DoActualCollectionUpdate(filters);
    }

    /// <summary>
    /// Replaces the whole provider list instead of diffing it. For example, three design filters
    /// mean Clear, three Adds, then one Update call. Subclasses can override this to write
    /// elsewhere.
    /// </summary>
    protected virtual void DoActualCollectionUpdate(IList<Filter> filters)
    {
      FiltersPropertyProvider.Filters.Clear();
      foreach (Filter filter in (IEnumerable<Filter>) filters)
        FiltersPropertyProvider.Filters.Add(filter);
      FiltersPropertyProvider.Update();
    }

    protected void InitializeComponents()
    {
      _initialized = false;
      _toolbar = new CollectionToolbar(this, Resources.SmartPanels.DataSet.DataSetFilters, ServiceProvider);
      _filtersListBox = new ListBoxEx(ServiceProvider)
      {
        BorderStyle = BorderStyle.None
      };
      // The toolbar buttons refresh only when a row is selected, but editor enablement is
      // recomputed on every change, including a change to no selection.
      _filtersListBox.SelectedIndexChanged += (a, b) =>
      {
        if (_filtersListBox.SelectedIndices.Count != 0)
          _toolbar.UpdateButtonState();
        SetChildEnabledState();
      };
      _filtersListGroup = new AssociatedControlGroup(_toolbar, _filtersListBox, ServiceProvider)
      {
        BorderStyle = BorderStyle.FixedSingle
      };
      // Placeholder target so the editors can be built; SetChildEnabledState rebinds them to the
      // real selection at the end of this method.
      DesignFilter filter = CreateFilter();
      _expressionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.Expression, filter, "FilterExpression");
      _expressionEditor.ValueChanged += (a, b) =>
      {
        UpdateActualCollection();
        _filtersListBox.Refresh();
      };
      _operatorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.Operator, filter, "FilterOperator");
      // The operator decides which value editors apply, so this handler alone also recomputes
      // enabled state.
      _operatorEditor.ValueChanged += (a, b) =>
      {
        UpdateActualCollection();
        SetChildEnabledState();
        _filtersListBox.Refresh();
      };
      _singleValueEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.Common.ValueLabel, filter, "SingleValue");
      _singleValueEditor.ValueChanged += (a, b) =>
      {
        UpdateActualCollection();
        _filtersListBox.Refresh();
      };
      // No label text here, because the centred _andLabel between the two editors supplies the
      // wording.
      _between1Editor = TypedValueEditor.TypedValueEditorWithCustomName(ServiceProvider, LayoutStyle.LabelAbove, string.Empty, filter, "BetweenValue1", "BetweenValue1");
      _between1Editor.ValueChanged += (a, b) =>
      {
        UpdateActualCollection();
        _filtersListBox.Refresh();
      };
      _between2Editor = TypedValueEditor.TypedValueEditorWithCustomName(ServiceProvider, LayoutStyle.LabelAbove, string.Empty, filter, "BetweenValue2", "BetweenValue2");
      _between2Editor.ValueChanged += (a, b) =>
      {
        UpdateActualCollection();
        _filtersListBox.Refresh();
      };
      _inValuesEditor = DataGridEx.SmartPanelGrid(ServiceProvider);
      _inValuesEditor.RowHeadersVisible = false;
      // Rows are sized to a default ComboBox height plus 3 pixels, so the drop-down cells fit
      // without clipping.
      _inValuesEditor.RowTemplate.Height = new ComboBox().Height + 3;
      DataGridViewComboboxColumnEx columnEx1 = new DataGridViewComboboxColumnEx(ServiceProvider);
      columnEx1.DataPropertyName = "Expression";
      columnEx1.HeaderText = ExpressionInfoWrapper.ExpressionColumnHeaderText;
      columnEx1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      columnEx1.DropDownStyle = ComboBoxStyle.DropDownList;
      DataGridViewComboboxColumnEx columnEx2 = columnEx1;
      _inValuesEditor.Columns.Add(columnEx2);
      // In-set values are edited through the grid's own binding list rather than
      // _designFiltersCollection, so no ListChanged fires for them. These three events write
      // changes back when the current cell moves, an edit ends or the grid loses focus.
      _inValuesEditor.CurrentCellChanged += new EventHandler(UpdateCollection);
      _inValuesEditor.CellEndEdit += new DataGridViewCellEventHandler(UpdateCollection);
      _inValuesEditor.Leave += new EventHandler(UpdateCollection);
      _valuesLabel = new LabelEx(ServiceProvider)
      {
        Text = Resources.SmartPanels.ChartData.Values
      };
      _andLabel = new LabelEx(ServiceProvider)
      {
        Text = Resources.SmartPanels.ChartData.AndLabel,
        AutoSize = false,
        TextAlign = ContentAlignment.MiddleCenter
      };
      _layout = new Panel()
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
      _layout.Layout += (_, _) => DoLayout();
      _layout.PerformLayout();
      // The page's own controls are replaced by the single panel. AutoScroll lets the page scroll
      // when DoLayout makes the panel taller than the page.
      using (new SuspendLayoutTransaction(this))
      {
        Controls.Clear();
        Controls.Add(_layout);
        AutoScroll = true;
      }
      // Set before OnItemChanged, so layout passes triggered while the editors are rebound now
      // take effect.
      _initialized = true;
      OnItemChanged();
    }

    /// <summary>
    /// There are two overloads so that the same write-back and list refresh can be attached to both
    /// the EventHandler and the DataGridViewCellEventHandler grid events.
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

    private void OnItemChanged()
    {
      SetChildEnabledState();
      // Raising is skipped when nothing has subscribed.
      if (ItemChanged == null)
        return;
      ItemChanged((object) this, new EventArgs());
    }

    /// <summary>
    /// Falls back to the first filter when nothing is selected, so a non-empty list always yields a
    /// filter. For example, with Count 2, index -1 gives item 0 and index 1 gives item 1.
    /// </summary>
    private DesignFilter SelectedFilter
    {
      get
      {
        int selectedIndex = _filtersListBox.SelectedIndex;
        // An index one past the end (equal to Count) is rejected by this guard and never reaches
        // the indexer below.
        if (_designFiltersCollection == null || _designFiltersCollection.Count == 0 || selectedIndex >= _designFiltersCollection.Count)
          return null;
        if (selectedIndex == -1 && _designFiltersCollection.Count > 0)
          return _designFiltersCollection[0];
        return _designFiltersCollection[selectedIndex];
      }
    }

    protected void SetChildEnabledState()
    {
      bool flag = SelectedFilter != null;
      // With no filter at all, the editors are bound to a fresh blank filter and disabled. This
      // shows defaults instead of values from a filter that has been deleted.
      DesignFilter designFilter = flag ? SelectedFilter : CreateFilter();
      using (new SuspendLayoutTransaction(this))
      {
        _operatorEditor.Enabled = _singleValueEditor.Enabled = _expressionEditor.Enabled = flag;
        _expressionEditor.ComponentProperty = ComponentProperty.Create(designFilter, "FilterExpression");
        _operatorEditor.ComponentProperty = ComponentProperty.Create(designFilter, "FilterOperator");
        _singleValueEditor.ComponentProperty = ComponentProperty.Create(designFilter, "SingleValue");
        _between1Editor.ComponentProperty = ComponentProperty.Create(designFilter, "BetweenValue1");
        _between2Editor.ComponentProperty = ComponentProperty.Create(designFilter, "BetweenValue2");
        // Operator decides the active editor. Between enables the two between editors, InSet
        // enables only the grid, and any other operator enables the single value editor. All stay
        // disabled when no filter exists.
        _singleValueEditor.Enabled = designFilter.FilterOperator != FilterOperator.Between && designFilter.FilterOperator != FilterOperator.InSet && flag;
        _between2Editor.Enabled = _between1Editor.Enabled = designFilter.FilterOperator == FilterOperator.Between && flag;
        BindGrid(designFilter);
        _inValuesEditor.Enabled = designFilter.FilterOperator == FilterOperator.InSet && flag;
      }
    }

    private void BindGrid(DesignFilter designFilter)
    {
      // The grid is rebound to the current filter's InValues on every call, and the drop-down
      // choices are rebuilt at the same time.
      ExpressionInfoCollectionBindingList bindingList = new ExpressionInfoCollectionBindingList(designFilter.InValues, null);
      _inValuesEditor.DataSource = bindingList;
      ((DataGridViewComboboxColumnEx) _inValuesEditor.Columns[0]).DropDownItems = GetDropDownItems().Cast<object>().ToArray();
    }

    /// <summary>
    /// Yields the field names of the parent component's data set, when there are any, followed by
    /// the value-expression entry as the last item. It is enumerated lazily, once per BindGrid
    /// call, through ToArray.
    /// </summary>
    private IEnumerable<string> GetDropDownItems()
    {
      StringCollection fields = DesignerUtilities.GetFieldsForParentComponentsDataSet(ServiceProvider);
      if (fields != null)
      {
        foreach (string str in fields)
          yield return str;
      }
      yield return CommonResources.ValueExpression;
    }

    public void Delete()
    {
      if (!CanDelete)
        return;
      // With no selection (-1), Math.Max makes the first item the one removed. RemoveAt raises
      // ListChanged, which writes the shorter list back.
      int selectedIndex = Math.Max(_filtersListBox.SelectedIndex, 0);
      _designFiltersCollection.RemoveAt(selectedIndex);
      // Selection stays on the same position, or moves to the new last row. For example, with 3
      // items and index 2 selected, 2 items remain and 2 >= 2, so index 1 is selected.
      if (_filtersListBox.Items.Count > 0)
      {
        if (selectedIndex >= _filtersListBox.Items.Count)
          _filtersListBox.SelectedIndex = _filtersListBox.Items.Count - 1;
        else
          _filtersListBox.SelectedIndex = selectedIndex;
      }
      else
        _filtersListBox.SelectedIndex = -1;
      OnItemChanged();
    }

    public bool CanDelete => _designFiltersCollection.Count > 0;

    /// <summary>
    /// Returns the live bound collection itself, not a copy.
    /// </summary>
    public ICollection GetEntries()
    {
      return _designFiltersCollection;
    }

    public event EventHandler ItemChanged;

    public void AddItem()
    {
      // AddNew appends an item and raises ListChanged, which writes it back. The selection then
      // moves to the last row, which is the new filter.
      _designFiltersCollection.AddNew();
      _filtersListBox.SelectedIndex = _filtersListBox.Items.Count - 1;
      OnItemChanged();
    }

    protected IList<Filter> GetFilters()
    {
      return (_designFiltersCollection).Select(designFilter => DesignFilter.ToFilter(designFilter)).ToList();
    }
    
    /// <summary>
    /// Layout depends only on ClientSize.Width, so a resize that leaves the panel width unchanged
    /// skips the relayout.
    /// </summary>
    protected override void OnResize(EventArgs eventargs)
    {
      if (_layout != null)
      {
        if (_layout.Width != ClientSize.Width)
          _layout.PerformLayout();
      }
      base.OnResize(eventargs);
    }

    private void DoLayout()
    {
      if (!_initialized)
        return;
      using (new SuspendLayoutTransaction(_layout, true))
      {
        // The panel width is set first, and its height only at the end, once the bottom of the
        // grid is known.
        _layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
        int indention = ControlRendering.GetIndention(_filtersListGroup);
        _filtersListGroup.SetBounds(indention, 0, ClientSize.Width - indention * 2, 0, BoundsSpecified.Y | BoundsSpecified.Width);
        int gap1 = ControlRendering.GetGap(_filtersListGroup, _expressionEditor);
        int num1 = _filtersListGroup.Bottom + gap1;
        // Expression and operator editors share one row, separated by a 6-pixel gap. For example,
        // with width 400 and indent 8: (400 - 24 - 6) / 2 = 185, and the operator starts at 16 +
        // 185 + 6 = 207 and ends at 392, one indent from the right edge.
        _expressionEditor.SetBounds(indention, num1, (ClientSize.Width - indention * 3 - 6) / 2, 0, BoundsSpecified.Y | BoundsSpecified.Width);
        _operatorEditor.SetBounds(indention * 2 + _expressionEditor.Width + 6, num1, _expressionEditor.Width, _expressionEditor.Height, BoundsSpecified.All);
        int num2 = _expressionEditor.Bottom + ControlRendering.GetGap(_expressionEditor, _filtersListGroup);
        _singleValueEditor.SetBounds(indention, num2, ClientSize.Width - indention * 2, 0, BoundsSpecified.Y | BoundsSpecified.Width);
        int num3 = _singleValueEditor.Bottom + ControlRendering.GetGap(_singleValueEditor, _expressionEditor);
        // Reserves a DPI-scaled 50-pixel slot for the "and" label; each between editor gets half
        // of the remaining width.
        int num4 = ControlRendering.ScaleToCurrentDpiX(50);
        int bounds = (ClientSize.Width - num4) / 2;
        _between1Editor.SetBounds(indention, num3, bounds, 0, BoundsSpecified.Y | BoundsSpecified.Width);
        int num5 = _between1Editor.Height - ControlRendering.InchesToPixelsX(0.04167f);
        _andLabel.SetBounds(_between1Editor.Right, num3, num4, num5, BoundsSpecified.All);
        _between2Editor.SetBounds(ClientSize.Width - bounds - indention, num3, bounds, 0, BoundsSpecified.Location | BoundsSpecified.Width);
        int gap2 = ControlRendering.GetGap(_singleValueEditor, _valuesLabel);
        int num6 = _between1Editor.Bottom + gap2;
        _valuesLabel.SetBounds(indention, num6, ClientSize.Width - indention * 2, 0, BoundsSpecified.Y | BoundsSpecified.Width);
        int num7 = _valuesLabel.Bottom + ControlRendering.GetGap(_valuesLabel, _inValuesEditor);
        _inValuesEditor.SetBounds(indention, num7, ClientSize.Width - indention * 2, 0, BoundsSpecified.Y | BoundsSpecified.Width);
        // Panel height ends at the bottom of the grid, so the page's AutoScroll range covers every
        // editor.
        int height = _inValuesEditor.Bottom;
        _layout.SetBounds(0, 0, 0, height, BoundsSpecified.Height);
        if (_layout.Width != ClientSize.Width)
          _layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
      }
    }

    /// <summary>
    /// Supplies the blank filter used as a placeholder when nothing is selected; subclasses can
    /// return a derived type.
    /// </summary>
    public virtual DesignFilter CreateFilter() => new();

    protected IFiltersPropertyProvider FiltersPropertyProvider { get; private set; }

    /// <summary>
    /// Swaps the provider at run time: detaches the handler from the old collection, wraps the new
    /// provider's Filters, rebinds the list box and reattaches the handler, so edits reach only the
    /// new provider.
    /// </summary>
    protected void SetFiltersPropertyProvider(IFiltersPropertyProvider filtersPropertyProvider)
    {
      if (_designFiltersCollection != null)
        _designFiltersCollection.ListChanged -= ListChangedHandler;
      FiltersPropertyProvider = filtersPropertyProvider;
      _designFiltersCollection = new DesignFiltersCollection(filtersPropertyProvider.Filters);
      _filtersListBox.DataSource = _designFiltersCollection;
      _designFiltersCollection.ListChanged += ListChangedHandler;
    }

    protected override void Dispose(bool disposing)
    {
      // Removal works with new delegate instances because delegates for the same method and target
      // compare equal.
      _inValuesEditor.CurrentCellChanged -= new EventHandler(UpdateCollection);
      _inValuesEditor.CellEndEdit -= new DataGridViewCellEventHandler(UpdateCollection);
      _inValuesEditor.Leave -= new EventHandler(UpdateCollection);
      base.Dispose(disposing);
    }
  }
}
