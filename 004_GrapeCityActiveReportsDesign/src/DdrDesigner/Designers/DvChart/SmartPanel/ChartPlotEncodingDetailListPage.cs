/*
 * Edits the detail encoding of the chart's selected plot. The encoding is kept to at most one
 * detail entry holding one value. The constructor trims the collection first, then builds the
 * page, and creates the value editors only when a detail exists. Changes in list selection, adds
 * and deletes all pass through OnSelectedDetailFieldChanged. That method uses the
 * _valueEditorInitialized flag to decide whether to build the editor stack or remove it, and it
 * then raises ItemChanged so the host toolbar can update.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartPlotEncodingDetailListPage : ChartPageBase, INonSortableCollectionWithWithControllableAddEditor
  {
    private ControlGroupHeadingLabel _sortingGroupLabel;
    private ControlGroupHeadingLabel _groupingGroupLabel;

    public ChartPlotEncodingDetailListPage(DvChartDesigner chart) :
      base(chart, false, nameof(Resources.DvChartSmartPanel.PlotDataFields_Panel))
    {
      // _details must be assigned before NormalizeDetailEncoding, which reads and trims it.
      _details = chart.SelectedPlot.Encodings.Details;
      NormalizeDetailEncoding();
      InitializeComponent();
      // With no detail there is nothing to bind, so the editors are built later, when AddItem
      // selects a new entry.
      if (_details.Count > 0)
        InitializeValueEditor();
    }

    private void OnVisibleChanged(object sender, EventArgs e)
    {
      if ((_detailFields.Items.Count == 0) && _valueEditorInitialized)
        OnSelectedDetailFieldChanged();

      if (_fieldsCollectionToolbar != null)
        _fieldsCollectionToolbar.UpdateButtonState();
    }

    private void InitializeValueEditor()
    {
      // The expression editor below binds to Values[0], so a selected detail with no values gets
      // one empty value first. The list is then rebound and refreshed.
      if (SelectedDetailEncoding.Values.Count == 0)
      {
        SelectedDetailEncoding.Values.AddWithNotify();
        SelectedDetailEncoding.Values[0].Expression = "";
        _detailFields.DataSource = _details;
        _detailFields.Refresh();
      }

      _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ExpressionLabel, SelectedDetailEncoding.Values[0], _expressionPropertyName);
      _excludeNulls = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ExcludeNullsCheckLabel, SelectedDetailEncoding, _excludeNullsPropertyName);
      // Unlike the expression editor, the grouping, exclude-nulls and sorting editors bind to the
      // detail encoding itself, not to its value.
      _group = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.GroupLabel, SelectedDetailEncoding, _groupFieldPropertyName);
      _sortDirection = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.SortDirectionLabel, SelectedDetailEncoding, _sortDirectionPropertyName);
      _sortingAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.SortingAggregateLabel, SelectedDetailEncoding, _sortAggregatePropertyName);
      _sortingField = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.SortingFieldLabel, SelectedDetailEncoding, _sortFieldPropertyName);

      _sortingGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.DvChartSmartPanel.SortingGroupLabel };
      _groupingGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.DvChartSmartPanel.GroupingGroupLabel };

      using (new SuspendLayoutTransaction(this, true))
      {
        // The stack sets the display order: the expression first, then the grouping heading with
        // its two editors, then the sorting heading with its three editors.
        _valueEditorLayout = Stack(true, _fieldValue, _groupingGroupLabel, _group, _excludeNulls, _sortingGroupLabel, _sortingField, _sortDirection, _sortingAggregate);
        _layout.Controls.Add(_valueEditorLayout);
        AutoScroll = true;
      }

      // OnSelectedDetailFieldChanged reads this flag to decide between building and removing the
      // editors.
      _valueEditorInitialized = true;
    }

    // reduce number of items to 1 and number of values to 1
    // always one value
    private void NormalizeDetailEncoding()
    {
      // When there are no details, nothing is trimmed or added.
      if (_details.Count >= 1)
      {
        // The loop walks backwards and stops above index 0, so the first detail survives and the
        // remaining indexes stay valid while entries are removed.
        for (int i = _details.Count - 1; i > 0; i--)
          _details.RemoveWithNotify(_details[i]);

        if (_details[0].Values.Count > 1)
        {
          for (int i = _details[0].Values.Count - 1; i > 0; i--)
            _details[0].Values.RemoveWithNotify(_details[0].Values[i]);
        }

        if (_details[0].Values.Count == 0)
        {
          _details[0].Values.AddWithNotify();
          _details[0].Values[0].Expression = "";
        }
      }
    }

    private void OnSelectedDetailFieldIndexChanged(object sender, EventArgs e)
    {
      OnSelectedDetailFieldChanged();
    }

    private void OnSelectedDetailFieldChanged()
    {
      // A selection that appears while no editors exist builds them. A selection that disappears
      // while they exist removes the whole stack. A change between existing entries leaves the
      // editors as they are.
      if ((SelectedDetailEncoding != null) && (!_valueEditorInitialized))
        InitializeValueEditor();
      else if ((SelectedDetailEncoding == null) && (_valueEditorInitialized))
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          _layout.Controls.Remove(_valueEditorLayout);
          _valueEditorLayout = null;
        }
        _valueEditorInitialized = false;
      }

      // ItemChanged is raised on every call, whichever branch ran.
      OnItemChanged();
    }

    private void OnItemChanged()
    {
      ItemChanged?.Invoke(this, EventArgs.Empty);
    }

    public DetailEncodingDesigner SelectedDetailEncoding
    {
      get
      {
        int i = _detailFields.SelectedIndex;
        // An index at or past Count has no detail behind it, so nothing is selected.
        if ((_details == null) || (_details.Count == 0) || (i >= _details.Count))
          return null;
        // With no list selection (-1) but at least one detail, the first detail counts as
        // selected. With one detail, index -1 gives _details[0] and index 1 gives null.
        if ((i == -1) && (_details.Count > 0))
          return _details[0];
        return _details[i];
      }
    }

    public override Guid UserContext
    {
      get { return SmartPanelContexts.DvChartPlotDetailFieldsContext; }
    }

    #region INonSortableCollectionEditor

    public void AddItem()
    {
      if (!CanAdd())
        return;

      _detailFields.BeginUpdate();
      try
      {
        // The new entry is the last list item. Selecting it and running the change handler builds
        // the editors if none exist yet.
        _details.AddWithNotify(); // no default data
        _detailFields.SelectedIndex = _detailFields.Items.Count - 1;
        OnSelectedDetailFieldChanged();
      }
      finally
      {
        _detailFields.EndUpdate();
      }
    }

    public void Delete()
    {
      if (!CanDelete)
        return;

      int i = _detailFields.SelectedIndex;
      _detailFields.BeginUpdate();
      try
      {
        DetailEncodingDesigner oldItem = _details[i];
        _details.RemoveWithNotify(oldItem);
        // Worked cases: with three items and index 2 deleted, two remain and 2 >= 2, so index 1 is
        // selected. Deleting index 0 of three keeps index 0. Deleting the only item leaves -1,
        // which removes the editors.
        if ((_detailFields.Items.Count > 0) && (i >= _detailFields.Items.Count))
          _detailFields.SelectedIndex = _detailFields.Items.Count - 1;
        else
          _detailFields.SelectedIndex = (_detailFields.Items.Count == 0) ? -1 : i;
        OnSelectedDetailFieldChanged();
      }
      finally
      {
        _detailFields.EndUpdate();
      }
    }

    public bool CanDelete
    {
      get { return (_detailFields.SelectedIndex >= 0); }
    }

    public bool CanAdd()
    {
      // Adding is refused once the list holds an item, which keeps the detail count at one. It is
      // also refused for Heatmap, Treemap and Sunburst plots.
      if ((_detailFields.Items.Count > 0) || (ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Heatmap) ||
        (ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Treemap) ||
        (ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Sunburst))
      {
        return false;
      }
      return true;
    }

    public ICollection GetEntries()
    {
      // This returns the live designer collection, so the caller sees later adds and removes.
      return _details;
    }

    public event EventHandler ItemChanged;

    #endregion
  }
}
