/*
 * Edits the list of value fields plotted by a chart in the smart panel. Selection changes in the
 * list raise SelectedDataFieldChanged and then ItemChanged, so another panel can show the chosen
 * field's settings. Adding, deleting and reordering go through the plot's value collection inside
 * BeginUpdate/EndUpdate. A child panel below the list is enabled only while values exist. Layout
 * places that panel under the fields group and caches the resulting size until the next layout
 * pass.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartPlotDataFieldsListPage : ChartPageBase, ISortableCollectionWithAddEditor, ISortableCollectionEditor, INonSortableCollectionEditor, ICollectionWithAddEditor
  {
    public ChartPlotDataFieldsListPage(DvChartDesigner provider)
      : base(provider, "PlotDataFields_Panel")
    {
      // An empty cached size marks the layout as stale, so the first DoLayout computes it.
      this._cachedSize = Size.Empty;
      this._values = provider.SelectedPlot.Encodings.Values;
      this.InitializeComponent();
      if (this._values.Count > 0)
        this._childPanel.Enabled = true;
      this.VisibleChanged += new EventHandler(this.OnVisibleChanged);
    }

    private void OnVisibleChanged(object sender, EventArgs e)
    {
      if (this._dataFields.Items.Count <= 0)
        return;
      // Showing the page selects the first field so dependent editors bind to it.
      this._dataFields.SelectedIndex = 0;
      this.OnSelectedDataFieldChanged();
    }

    public event EventHandler SelectedDataFieldChanged;

    private void OnSelectedDataFieldIndexChanged(object sender, EventArgs e) => this.OnSelectedDataFieldChanged();

    private void OnSelectedDataFieldChanged()
    {
      // SelectedDataFieldChanged is raised before ItemChanged, so detail editors update before
      // generic listeners react.
      if (this.SelectedDataFieldChanged != null)
        this.SelectedDataFieldChanged((object) this, EventArgs.Empty);
      this.OnItemChanged();
    }

    public void RefreshDataSource()
    {
      this._dataFields.BeginUpdate();
      // Reassigning DataSource rebinds the list to the current values after outside changes.
      this._dataFields.DataSource = (object) this._values;
      this._dataFields.EndUpdate();
    }

    private void OnItemChanged()
    {
      if (this.ItemChanged != null)
        this.ItemChanged((object) this, EventArgs.Empty);
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);
      // Layout can run before InitializeComponent has created the list, so nothing is placed until
      // it exists.
      if (this._dataFields == null)
        return;
      // Clears the cache so every layout pass recomputes the panel bounds.
      this._cachedSize = Size.Empty;
      this.DoLayout();
    }

    private Size DoLayout()
    {
      if (this._cachedSize == Size.Empty)
      {
        using (new SuspendLayoutTransaction((Control) this, true))
        {
          int gap = LayoutUtils.GetGap(this.ControlRendering, this._fieldsControlGroup, this._childPanel);
          // For example, with the group's bottom at 100 and a gap of 4, the panel starts at y =
          // 110; with a 300x400 client area and an indent of 10, its bounds are (10, 110, 290,
          // 290), so the cached height is 400.
          int y = this._fieldsControlGroup.Bottom + gap + 6;
          int indention = LayoutUtils.GetIndention(this.ControlRendering, this._childPanel);
          this._childPanel.SetBounds(indention, y, this.ClientSize.Width - indention, this.ClientSize.Height - y);
          int num = this._childPanel.Bottom;
          this._cachedSize = new Size(this.ClientSize.Width, num);
        }
      }
      return this._cachedSize;
    }

    public ValueAggregateEncodingDesigner SelectedDataField
    {
      get
      {
        int selectedIndex = this._dataFields.SelectedIndex;
        if (this._values == null || this._values.Count == 0 || selectedIndex > this._values.Count)
          return (ValueAggregateEncodingDesigner) null;
        // A selection of -1 falls back to the first value while any exist; an empty collection
        // gives null.
        return selectedIndex == -1 && this._values.Count > 0 ? this._values[0] : this._values[selectedIndex];
      }
    }

    public override Guid UserContext => SmartPanelContexts.DvChartPlotDataFieldsContext;

    public void MoveUp()
    {
      if (!this.CanMoveUp)
        return;
      // The index is captured first, and EndUpdate in finally resumes list painting even if the
      // move throws.
      int selectedIndex = this._dataFields.SelectedIndex;
      this._dataFields.BeginUpdate();
      try
      {
        ValueAggregateEncodingDesigner val = this._values[this._dataFields.SelectedIndex];
        this._values.MoveUpWithNotify(val, selectedIndex);
        this.OnSelectedDataFieldChanged();
      }
      finally
      {
        this._dataFields.EndUpdate();
      }
    }

    public void MoveDown()
    {
      if (!this.CanMoveDown)
        return;
      int selectedIndex = this._dataFields.SelectedIndex;
      this._dataFields.BeginUpdate();
      try
      {
        ValueAggregateEncodingDesigner val = this._values[this._dataFields.SelectedIndex];
        this._values.MoveDownWithNotify(val, selectedIndex);
        this.OnSelectedDataFieldChanged();
      }
      finally
      {
        this._dataFields.EndUpdate();
      }
    }

    public bool CanMoveUp => this._dataFields.SelectedIndex > 0;

    public bool CanMoveDown => this._dataFields.SelectedIndex < this._dataFields.Items.Count - 1;

    public void AddItem()
    {
      this._dataFields.BeginUpdate();
      try
      {
        // Unlike the categories page there is no CanAdd check; a value with an empty expression
        // and the default aggregate is added through the chart designer, not the local collection.
        this.ChartDesigner.AddValueToPlot(ExpressionInfo.EmptyString, default(AggregateType));
        this._dataFields.SelectedIndex = this._dataFields.Items.Count - 1;
        this.OnSelectedDataFieldChanged();
      }
      finally
      {
        this._dataFields.EndUpdate();
      }
      // The child panel is enabled once any value exists after the add.
      if (this._dataFields.Items.Count <= 0)
        return;
      this._childPanel.Enabled = true;
    }

    public void Delete()
    {
      if (!this.CanDelete)
        return;
      int selectedIndex = this._dataFields.SelectedIndex;
      this._dataFields.BeginUpdate();
      try
      {
        ValueAggregateEncodingDesigner val = this._values[selectedIndex];
        this._values.RemoveWithNotify(val);
        // Same selection repair as the categories page: deleting the last index moves the
        // selection back one, otherwise the index is kept, and an empty list gives -1.
        if (this._dataFields.Items.Count > 0 && selectedIndex >= this._dataFields.Items.Count)
          this._dataFields.SelectedIndex = this._dataFields.Items.Count - 1;
        else
          this._dataFields.SelectedIndex = this._dataFields.Items.Count == 0 ? -1 : selectedIndex;
        this.OnSelectedDataFieldChanged();
      }
      finally
      {
        this._dataFields.EndUpdate();
      }
      // The detail panel is disabled once the last value is gone.
      if (this._dataFields.Items.Count != 0)
        return;
      this._childPanel.Enabled = false;
    }

    public bool CanDelete => this._dataFields.SelectedIndex >= 0;

    public ICollection GetEntries() => (ICollection) this._values;

    public event EventHandler ItemChanged;
  }
}
