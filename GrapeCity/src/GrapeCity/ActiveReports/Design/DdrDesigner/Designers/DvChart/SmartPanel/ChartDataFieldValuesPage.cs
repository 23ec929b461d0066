/*
 * Lists the entries of the data field selected in an owning data-fields list page and edits the
 * selected entry. For a Simple field the list shows the field's Value collection; for any other
 * type it shows Subfields. A collection toolbar drives add, delete and reorder through the editor
 * interface members below. Two flags track state: _isInitialized says the list and toolbar exist,
 * and _isEditorsInitialized says the per-entry editors exist. Every list selection change, add,
 * delete and move funnels through OnSelectedFieldValueIndexChanged, which builds, rebuilds or
 * removes the editors, raises ItemChanged and asks the owner list to refresh.
 */
using ISite = System.ComponentModel.ISite;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartDataFieldValuesPage : ChartPageBase, ISortableCollectionWithAddEditor
  {
    private ChartPlotDataFieldsListPage _ownerList;
    private TypedValueEditor _fieldValue;
    private TypedValueEditor _fieldCaption;
    private TypedValueEditor _fieldKey;
    private ValueAggregateEncodingDesigner _currentDataField;
    private AssociatedControlGroup _fieldValuesControlGroup;
    private CollectionToolbar _fieldValuescollectionToolbar;
    private bool _isInitialized = false;
    private bool _isEditorsInitialized = false;
    private ListBoxEx _fieldValues;
    private const string _expressionProperty = "Expression";
    private const string _nameProperty = "Caption";
    private const string _keyProperty = "Key";
    public ChartDataFieldValuesPage(DvChartDesigner designer, ChartPlotDataFieldsListPage ownerList)
      : base(designer, "FieldValueEdit_Panel")
    {
      // Editors are built here only when the field already has entries; otherwise they wait for a
      // selection change in the list.
      _ownerList = ownerList;
      _currentDataField = ownerList.SelectedDataField;
      if (_currentDataField != null)
      {
        InitializeComponent();
        if (DataFieldHasValues)
        {
          InitializeEditors();
        }
      }
      _ownerList.SelectedDataFieldChanged += OnSelectedDataFieldChanged;
    }

    /// <summary>
    /// True only for a Simple field with at least one Value or a Complex field with at least one
    /// Subfield. Any other field type, or no field at all, gives false.
    /// </summary>
    bool DataFieldHasValues
    {
      get
      {
        if (_currentDataField != null &&
           ((_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Simple && _currentDataField.Value.Count > 0) ||
             (_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Complex && _currentDataField.Subfields.Count > 0)))
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Reads from Value for Simple fields and from Subfields otherwise. With no row selected (index
    /// -1) it falls back to the first entry. With three entries, index -1 yields entry 0 and index
    /// 2 yields entry 2, while index 3 or an empty list yields null. It needs a current data field
    /// and an existing list box.
    /// </summary>
    public object SelectedDataFieldItem
    {
      get
      {
        System.Collections.IList list;
        int pos = _fieldValues.SelectedIndex;
        if (_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Simple)
        {
          list = _currentDataField.Value;
        }
        else
        {
          list = _currentDataField.Subfields;
        }
        if (list == null || list.Count == 0 || pos >= list.Count)
        {
          return null;
        }
        else if (pos == -1 && list.Count > 0)
        {
          return list[0];
        }
        else
        {
          return list[pos];
        }
      }
    }

    /// <summary>
    /// The list is bound directly to the model collection chosen by field type. It is wrapped with
    /// the toolbar in one bordered group that replaces every control on the page.
    /// </summary>
    void InitializeComponent()
    {

      _fieldValues = new ListBoxEx(ServiceProvider, null) { BorderStyle = BorderStyle.None, IntegralHeight = false, TabIndex = 0 };
      _fieldValues.SelectedIndexChanged += OnSelectedFieldValueIndexChanged;
      if (_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Simple)
      {
        _fieldValues.DataSource = _currentDataField.Value;
      }
      else
      {
        _fieldValues.DataSource = _currentDataField.Subfields;
      }

      _fieldValuescollectionToolbar = new CollectionToolbar((INonSortableCollectionEditor)this, ServiceProvider);

      _fieldValuesControlGroup = new AssociatedControlGroup(_fieldValuescollectionToolbar, _fieldValues, ServiceProvider)
      {
        BorderStyle = BorderStyle.FixedSingle,
        Enabled = true
      };

      using (var _ = SuspendLayoutTransaction.Create(this))
      {
        Controls.Clear();
        Controls.Add(_fieldValuesControlGroup);
      }

      VisibleChanged += OnVisibleChanged;

      _isInitialized = true;
    }

    /// <summary>
    /// Unhooks the list's selection handler and clears the page; the list and toolbar objects stay
    /// in their fields.
    /// </summary>
    void DiscardComponent()
    {
      _fieldValues.SelectedIndexChanged -= OnSelectedFieldValueIndexChanged;
      using (new SuspendLayoutTransaction(this, true))
      {
        Controls.Clear();
      }
      _isInitialized = false;
    }

    /// <summary>
    /// Binds the expression and caption editors to whatever entry SelectedDataFieldItem returns. A
    /// key editor exists only when that entry is a DictionaryWrapperDesigner.
    /// </summary>
    void InitializeEditors()
    {
      _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ExpressionLabel, SelectedDataFieldItem, _expressionProperty);
      _fieldValue.ValueChanged += OnFieldValueChanged;

      _fieldCaption = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueNameLabel, SelectedDataFieldItem, _nameProperty);
      if (SelectedDataFieldItem is DictionaryWrapperDesigner)
      {
        _fieldKey = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldValueKeyLabel, SelectedDataFieldItem, _keyProperty);
      }
      else
        _fieldKey = null;
      using (new SuspendLayoutTransaction(this, true))
      {
        Controls.Add(_fieldValue);

        // The caption editor appears for Simple fields; for other field types it appears only when
        // the selected plot is Gantt, RangeArea, RangeBar or RangeColumn.
        if (_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Simple ||
            ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Gantt ||
            ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.RangeArea ||
            ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.RangeBar ||
            ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.RangeColumn)
        {
          Controls.Add(_fieldCaption);
        }
        // The key editor is added only for Complex fields.
        if (_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Complex)
        {
          Controls.Add(_fieldKey);
        }
      }
      _isEditorsInitialized = true;
    }

    /// <summary>
    /// Removes only the three editors and leaves the list group in place, so the page falls back to
    /// the bare list.
    /// </summary>
    void DiscardEditors()
    {
      _fieldValue.ValueChanged -= OnFieldValueChanged;
      using (new SuspendLayoutTransaction(this, true))
      {
        Controls.Remove(_fieldValue);
        Controls.Remove(_fieldCaption);
        Controls.Remove(_fieldKey);
      }
      _isEditorsInitialized = false;
    }

    /// <summary>
    /// Rebinds the existing expression editor to the current entry but builds new caption and key
    /// editors. It then rebuilds the whole page in order (list group, expression, caption, key)
    /// using the same visibility rules as InitializeEditors.
    /// </summary>
    void RefreshEditors()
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
        Controls.Clear();
        Controls.Add(_fieldValuesControlGroup);
        Controls.Add(_fieldValue);
        if (_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Simple ||
            ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Gantt ||
            ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.RangeArea ||
            ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.RangeBar ||
            ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.RangeColumn)
        {
          Controls.Add(_fieldCaption);
        }
        if (_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Complex)
        {
          Controls.Add(_fieldKey);
        }
      }

    }

    /// <summary>
    /// Reassigning DataSource makes the list re-read the chosen collection; with no field the list
    /// is emptied.
    /// </summary>
    void RefreshDataSource()
    {
      if (_currentDataField == null)
      {
        _fieldValues.DataSource = null;
        return;
      }
      //Refresh ListBox
      if (_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Simple)
      {
        _fieldValues.DataSource = _currentDataField.Value;
      }
      else
      {
        _fieldValues.DataSource = _currentDataField.Subfields;
      }
    }

    /// <summary>
    /// After an expression edit on an ExpressionDesigner entry, the caption editor is rebound to
    /// that entry's Caption property. Other entry types leave the caption editor as it is.
    /// </summary>
    void OnFieldValueChanged(object sender, EventArgs e)
    {
      if (SelectedDataFieldItem is ExpressionDesigner)
      {
        _fieldCaption.ComponentProperty = ComponentProperty.Create(SelectedDataFieldItem, _nameProperty);
      }
    }

    /// <summary>
    /// Each time the page is shown or hidden, the list is rebound. Existing editors are rebuilt
    /// only when the field still has entries.
    /// </summary>
    void OnVisibleChanged(object sender, EventArgs e)
    {
      RefreshDataSource();
      if (_isEditorsInitialized)
      {
        if (DataFieldHasValues)
        {
          RefreshEditors();
        }
      }
    }

    void OnSelectedFieldValueIndexChanged(object sender, EventArgs e)
    {
      OnSelectedFieldValueIndexChanged();
    }

    /// <summary>
    /// There are four cases. An entry with no editors builds them, an entry with editors refreshes
    /// them, no entry with editors removes them, and no entry with no editors changes nothing.
    /// Because SelectedDataFieldItem falls back to entry 0, editors stay up whenever the list has
    /// entries, even with no row selected. The owner list is refreshed last so it shows edits made
    /// here.
    /// </summary>
    void OnSelectedFieldValueIndexChanged()
    {

      if (SelectedDataFieldItem != null && !_isEditorsInitialized)
      {
        InitializeEditors();
      }
      else if (SelectedDataFieldItem != null && _isEditorsInitialized)
      {
        RefreshEditors();
      }
      else if (SelectedDataFieldItem == null && _isEditorsInitialized)
      {
        DiscardEditors();
      }
      OnItemChanged();

      _ownerList.RefreshDataSource();
    }

    void OnSelectedDataFieldChanged(object sender, EventArgs e)
    {
      // Records whether the page had no field before this change.
      bool index = _currentDataField == null;
      _currentDataField = _ownerList.SelectedDataField;
      if (_currentDataField != null && !_isInitialized)
      {
        InitializeComponent();
        // When a field appears after none, the index-change path runs at once, so editors are
        // built for the entry SelectedDataFieldItem gives without waiting for a click in the list.
        if (index)
        {
          OnSelectedFieldValueIndexChanged();
        }
      }
      else if (_currentDataField == null && _isInitialized)
      {
        DiscardComponent();
      }
      else if (_currentDataField != null && _isInitialized)
      {
        // Switching from one field to another only rebinds the list here; this path does not touch
        // the editors.
        RefreshDataSource();
      }
    }

    public override Guid UserContext
    {
      get
      {
        return SmartPanelContexts.DvChartDataFieldValuesPageContext;
      }
    }

    #region ISortableCollectionEditor
    /// <summary>
    /// Moves the selected entry one place toward the start through the notifying move on the
    /// collection that matches the field type. BeginUpdate holds off redrawing during the change,
    /// and EndUpdate sits in finally so redrawing resumes even if the move throws. The editors are
    /// then resynced.
    /// </summary>
    public void MoveUp()
    {
      if (!CanMoveUp) return;
      int pos = _fieldValues.SelectedIndex;
      _fieldValues.BeginUpdate();
      try
      {
        if (IsComplex)
        {
          var designer = _currentDataField.Subfields[pos];
          _currentDataField.Subfields.MoveUpWithNotify(designer, pos);
        }
        else
        {
          var designer = _currentDataField.Value[pos];
          _currentDataField.Value.MoveUpWithNotify(designer, pos);
        }
        OnSelectedFieldValueIndexChanged();
      }
      finally
      {
        _fieldValues.EndUpdate();
      }
    }

    /// <summary>
    /// Mirrors MoveUp toward the end; CanMoveDown blocks the last row and an empty selection.
    /// </summary>
    public void MoveDown()
    {
      if (!CanMoveDown) return;
      int pos = _fieldValues.SelectedIndex;
      _fieldValues.BeginUpdate();
      try
      {
        if (IsComplex)
        {
          var designer = _currentDataField.Subfields[pos];
          _currentDataField.Subfields.MoveDownWithNotify(designer, pos);
        }
        else
        {
          var designer = _currentDataField.Value[pos];
          _currentDataField.Value.MoveDownWithNotify(designer, pos);
        }
        OnSelectedFieldValueIndexChanged();
      }
      finally
      {
        _fieldValues.EndUpdate();
      }
    }

    public bool CanMoveUp
    {
      // Index 0 is already first and -1 means nothing is selected, so both block moving up.
      get { return _fieldValues.SelectedIndex > 0; }
    }

    public bool CanMoveDown
    {
      // Moving down needs a selected entry that is not the last one.
      get { return _fieldValues.SelectedIndex >= 0 && _fieldValues.SelectedIndex < _fieldValues.Items.Count - 1; }
    }
    #endregion

    #region ICollectionWithAddEditor and INonSortableCollectionEditor implementations
    /// <summary>
    /// Adds an entry through the notifying add on the collection that matches the field type,
    /// selects the last row, and resyncs the editors to it.
    /// </summary>
    public void AddItem()
    {
      _fieldValues.BeginUpdate();
      try
      {
        if (IsComplex)
        {
          _currentDataField.Subfields.AddWithNotify();
        }
        else
        {
          _currentDataField.Value.AddWithNotify();
        }
        _fieldValues.SelectedIndex = _fieldValues.Items.Count - 1;
        OnSelectedFieldValueIndexChanged();
      }
      finally
      {
        _fieldValues.EndUpdate();
      }
    }

    public void Delete()
    {
      if (!CanDelete) return;

      int pos = _fieldValues.SelectedIndex;
      _fieldValues.BeginUpdate();
      try
      {
        if (IsComplex)
        {
          var designer = _currentDataField.Subfields[pos];
          _currentDataField.Subfields.RemoveWithNotify(designer);
        }
        else
        {
          var designer = _currentDataField.Value[pos];
          _currentDataField.Value.RemoveWithNotify(designer);
        }
        // Keeps a selection after removal. With three entries, deleting index 2 leaves two, so
        // index 1 is selected. Deleting index 0 selects index 0, which is now the former second
        // entry. Deleting the only entry sets the selection to -1.
        if (_fieldValues.Items.Count > 0 && pos >= _fieldValues.Items.Count)
        {
          _fieldValues.SelectedIndex = _fieldValues.Items.Count - 1;
        }
        else
        {
          _fieldValues.SelectedIndex = _fieldValues.Items.Count == 0 ? -1 : pos;
        }
        OnSelectedFieldValueIndexChanged();
      }
      finally
      {
        _fieldValues.EndUpdate();
      }
    }

    public bool IsComplex
    {
      get { return (_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Complex); }
    }

    public bool CanDelete
    {
      get { return _fieldValues.SelectedIndex >= 0; }
    }

    /// <summary>
    /// Returns Value for Simple fields and Subfields for every other type, the same choice the list
    /// uses for its DataSource.
    /// </summary>
    public System.Collections.ICollection GetEntries()
    {
      if (_currentDataField.Type == GrapeCity.ActiveReports.PageReportModel.DV.EncodingField.FieldType.Simple)
      {
        return _currentDataField.Value;
      }
      return _currentDataField.Subfields;
    }

    /// <summary>
    /// Raised after every selection resync in OnSelectedFieldValueIndexChanged.
    /// </summary>
    public event System.EventHandler ItemChanged;

    void OnItemChanged()
    {
      if (ItemChanged != null)
        ItemChanged(this, EventArgs.Empty);
    }
    #endregion

    /// <summary>
    /// Only the list's selection handler is removed here before base disposal runs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_fieldValues != null)
      {
        _fieldValues.SelectedIndexChanged -= OnSelectedFieldValueIndexChanged;
      }
      base.Dispose(disposing);
    }
  }
}
