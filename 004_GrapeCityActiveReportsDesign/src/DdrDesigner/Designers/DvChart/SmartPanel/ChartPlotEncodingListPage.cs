/*
 * Edits one aggregate encoding of the selected plot, such as its shape, color or size, chosen by
 * the EncodingType passed to the constructor. A list holds the encoding's value expressions. Once
 * a value is selected, the page shows an expression editor, an aggregate editor and an optional
 * show-values-name editor, followed by an action editor. OnSelectedFieldChanged keeps these in
 * step with the selection: it builds them, strips the page back to the field list, or rebinds the
 * expression editor. CanAdd allows at most one value, and only for the plot types that suit each
 * encoding type.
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
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartPlotEncodingListPage : ChartPageBase, INonSortableCollectionWithWithControllableAddEditor
  {
    public ChartPlotEncodingListPage(DvChartDesigner chart, AggregateEncodingDesigner encoding, EncodingType encodingType, string helpKey) :
      base(chart, helpKey)
    {
      // Both fields are set before InitializeComponent, presumably so the components it creates
      // can read them.
      _encodingType = encodingType;
      _encoding = encoding;
      InitializeComponent();
      // The editors need a selected value, so an empty list defers them until AddItem selects one.
      if (_fields.Items.Count > 0)
        InitializeValueEditor();

      VisibleChanged += new EventHandler(OnVisibleChanged);
    }

    private void OnVisibleChanged(object sender, EventArgs e)
    {
      if ((_fields.Items.Count == 0) && _valueEditorInitialized)
        OnSelectedFieldChanged();

      if (_fieldsCollectionToolbar != null)
        _fieldsCollectionToolbar.UpdateButtonState();
    }

    private void InitializeValueEditor()
    {
      // Only the expression editor binds to the selected value. The aggregate, show-values-name
      // and action editors bind to the encoding or its component, so they apply to every value.
      _fieldValue = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ExpressionLabel, SelectedField, _expressionPropertyName);
      _aggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.DvChartSmartPanel.AggregateGroupLabel, _encoding, _aggregatePropertyName);
      _aggregateGroupLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.DvChartSmartPanel.AggregateGroupLabel };
      // The show-values-name editor is created only when the encoding exposes that property, found
      // by a case-insensitive search. Its changes go through OnSelectedFieldChanged, which raises
      // ItemChanged.
      if (_encoding != null && _encoding.GetProperties().Find(_showValuesNamePropertyName, true) != null)
      {
        _showValueName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.DvChartSmartPanel.ShowValuesNameCheckLabel, _encoding, _showValuesNamePropertyName);
        _showValueName.ValueChanged += (a, b) => { OnSelectedFieldChanged(); };
      }

      var plotTitle = new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.DvChartSmartPanel.PlotActionPageHeading };
      var actions = new ActionEditor(ServiceProvider, new DesignAction(Chart, _encoding.Component.Action), false);

      // suspend layout is required to solve a UI problem with drawing artifacts
      // when scrolling up and down the page.
      using (new SuspendLayoutTransaction(this, true))
      {
        // The page is rebuilt from scratch. The field list group goes first, so it stays at the
        // top above the editors.
        Controls.Clear();
        Controls.Add(_fieldsControlGroup);
        Controls.Add(_fieldValue);
        Controls.Add(_aggregateGroupLabel);
        Controls.Add(_aggregate);
        Controls.Add(_showValueName);
        Controls.Add(plotTitle);
        Controls.Add(actions);
      }

      _valueEditorInitialized = true;
    }

    public override Guid UserContext
    {
      get { return SmartPanelContexts.DvChartPlotEncodingPageContext; }
    }

    private void OnSelectedFieldIndexChanged(object sender, EventArgs e)
    {
      OnSelectedFieldChanged();
    }

    private void OnSelectedFieldChanged()
    {
      // There are three cases. A selection that appears while no editors exist builds them. A
      // selection that is lost strips the page back to the field list group. A selection that
      // moves between values only repoints the expression editor.
      if ((SelectedField != null) && (!_valueEditorInitialized))
        InitializeValueEditor();
      else if ((SelectedField == null) && (_valueEditorInitialized))
      {
        // suspend layout is required to solve a UI problem with drawing artifacts
        // when scrolling up and down the page.
        using (new SuspendLayoutTransaction(this, true))
        {
          Controls.Clear();
          Controls.Add(_fieldsControlGroup);
        }
        _valueEditorInitialized = false;
      }
      else if ((SelectedField != null) && (_valueEditorInitialized))
        _fieldValue.ComponentProperty = ComponentProperty.Create(SelectedField, _expressionPropertyName);

      OnItemChanged();
    }

    private void OnItemChanged()
    {
      if (ItemChanged != null)
        ItemChanged(this, EventArgs.Empty);
    }

    public ExpressionDesigner SelectedField
    {
      get
      {
        int i = _fields.SelectedIndex;
        // An index at or beyond Count is out of range for the indexer below.
        if ((_encoding.Values == null) || (_encoding.Values.Count == 0) || (i >= _encoding.Values.Count))
          return null;
        // With no list selection (-1) the first value counts as selected. An index at or past
        // Count yields null.
        if ((i == -1) && (_encoding.Values.Count > 0))
          return _encoding.Values[0];
        return _encoding.Values[i];
      }
    }

    #region INonSortableCollectionEditor

    public void AddItem()
    {
      if (!CanAdd())
        return;

      _fields.BeginUpdate();
      try
      {
        _encoding.Values.AddWithNotify(); // no default data
        // The new value is the last list item. Selecting it and running the handler builds or
        // rebinds the editors.
        _fields.SelectedIndex = _fields.Items.Count - 1;
        OnSelectedFieldChanged();
      }
      finally
      {
        _fields.EndUpdate();
      }
    }

    public void Delete()
    {
      if (!CanDelete)
        return;

      int i = _fields.SelectedIndex;
      _fields.BeginUpdate();
      try
      {
        ExpressionDesigner oldItem = _encoding.Values[i];
        _encoding.Values.RemoveWithNotify(oldItem);
        // With three values and index 2 deleted, index 1 is selected. Deleting index 0 of three
        // keeps index 0. Deleting the last remaining value gives -1, which clears the editors.
        if ((_fields.Items.Count > 0) && (i >= _fields.Items.Count))
          _fields.SelectedIndex = _fields.Items.Count - 1;
        else
          _fields.SelectedIndex = (_fields.Items.Count == 0) ? -1 : i;
        OnSelectedFieldChanged();
      }
      finally
      {
        _fields.EndUpdate();
      }
    }

    public bool CanAdd()
    {
      // Once one value exists nothing more can be added, so the encoding holds at most one value
      // through this page.
      if ((_fields.Items.Count > 0))
        return false;
      switch (_encodingType)
      {
        // For example, a Shape encoding on a Bubble plot can be added, but on a Heatmap it cannot.
        // Any encoding type not listed in the switch falls through to false.
        case EncodingType.Shape:
          if (ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Scatter ||
              ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Bubble ||
              ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.LineOfPoints)
          {
            return true;
          }
          return false;
        // Color is the inverse case: it is allowed for every plot type except Heatmap, Treemap and
        // Sunburst.
        case EncodingType.Color:
          if ((ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Heatmap) ||
              (ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Treemap) ||
              (ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Sunburst))
          {
            return false;
          }
          return true;
        // Size is allowed only for Bubble, Treemap, Heatmap and Histogram plots.
        case EncodingType.Size:
          if (ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Bubble ||
              ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Treemap ||
              ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Heatmap
              || ChartDesigner.SelectedPlot.Component.PlotChartType == PlotChartType.Histogram)
            return true;
          return false;
      }
      return false;
    }

    public bool CanDelete
    {
      get { return (_fields.SelectedIndex >= 0); }
    }

    public ICollection GetEntries()
    {
      // This returns the live Values collection, not a copy taken at call time.
      return _encoding.Values;
    }

    public event EventHandler ItemChanged;

    #endregion
  }
}
