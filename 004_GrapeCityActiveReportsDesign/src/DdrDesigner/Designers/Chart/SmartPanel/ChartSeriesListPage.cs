/*
 * Shows a chart's series in a list box bound to a DesignChartData collection and edits that
 * collection: adding, deleting and moving series up or down. Every selection change, from the list
 * box or from an edit, goes through OnSelectedChartSeriesChanged, which raises ItemChanged and
 * then SelectedChartSeriesChanged. BeginUpdate and EndUpdate nest a counter so that an edit's
 * several selection changes collapse into one notification once the outermost EndUpdate runs.
 * Layout places childPanel under _controlGroup and caches the resulting size until the next
 * OnLayout.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
  internal sealed partial class ChartSeriesListPage : ChartPageBase, ILayoutElement, ISortableCollectionWithAddEditor, ISortableCollectionEditor, INonSortableCollectionEditor, ICollectionWithAddEditor
  {
    private Size _cachedSize = Size.Empty;
    DesignChartData _chartSeries;
    /// <summary>
    /// Depth of nested BeginUpdate calls; while above zero, selection notifications are only
    /// recorded in _isSelectedChartSeriesChangePending.
    /// </summary>
    int _supressSelectedChartSeriesChanged = 0;
    bool _isSelectedChartSeriesChangePending = false;

    public ChartSeriesListPage(ChartDesigner chartDesigner)
      : base(chartDesigner, "SeriesValues_Panel")
    {
      // If the ChartData shadow property is not a DesignChartData, _chartSeries stays null and the
      // list stays empty.
      DesignChartData chartSeries = this.ChartDesigner.ShadowProperties["ChartData"].GetValue(chartDesigner) as DesignChartData;
      if (chartSeries != null)
        SetSeries(chartSeries);
      InitializeComponent();
      // SetSeries skips binding while lstChartSeries is null, so binding is repeated here once the
      // components exist.
      BindListBox();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
          this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    public void SetSeries(DesignChartData value)
    {
      _chartSeries = value;
      BindListBox();
    }

    public DesignChartSeries SelectedChartSeries
    {
      get
      {
        int index = lstChartSeries.SelectedIndex;

        if (ChartSeries == null || ChartSeries.Count == 0 || index > ChartSeries.Count)
          return null;
        // With no selection the first series stands in, e.g. SelectedIndex -1 over three series
        // yields ChartSeries[0].
        if (index == -1 && ChartSeries.Count > 0)
          return ChartSeries[0];
        else
          return ChartSeries[index];
      }
    }

    public DesignStaticMember SelectedSeriesStaticMember
    {
      get
      {
        // Uses the list position to index the static members of the first series grouping that has
        // any, with -1 treated as 0.
        int index = lstChartSeries.SelectedIndex;
        if (index == -1)
          index = 0;

        foreach (DesignSeriesGrouping grouping in (DesignSeriesGroupings)this.ChartDesigner.ShadowProperties["SeriesGroupings"].GetValue(this.ChartDesigner.ReportItem))
        {
          if (grouping.StaticSeries != null && grouping.StaticSeries.Count > 0)
            return grouping.StaticSeries[index];
        }
        return null;
      }
    }

    private void BeginUpdate()
    {
      _supressSelectedChartSeriesChanged++;
    }

    private void EndUpdate()
    {
      _supressSelectedChartSeriesChanged--;

      // Only the outermost EndUpdate fires a deferred notification, and only if a change arrived
      // while suppressed.
      if (_supressSelectedChartSeriesChanged == 0)
      {
        if (_isSelectedChartSeriesChangePending)
          OnSelectedChartSeriesChanged();
      }
    }

    public event EventHandler SelectedChartSeriesChanged;

    private void OnSelectedChartSeriesChanged()
    {
      // The panel's enabled state follows the selection immediately, even while events are being
      // deferred.
      childPanel.Enabled = lstChartSeries.SelectedIndex > -1;
      if (_supressSelectedChartSeriesChanged > 0)
      {
        _isSelectedChartSeriesChangePending = true;
        return;
      }

      // ItemChanged is raised before SelectedChartSeriesChanged; the pending flag is cleared only
      // after both.
      OnItemChanged();

      SelectedChartSeriesChanged?.Invoke(this, EventArgs.Empty);
      _isSelectedChartSeriesChangePending = false;
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);

      if (this.lstChartSeries == null)
        return;

      // Clearing the cache forces DoLayout to recompute instead of returning the previous size.
      _cachedSize = Size.Empty;
      DoLayout();
    }

    /// <summary>
    /// Before _isInitialized is set it returns the cached size without laying out; afterwards it
    /// puts childPanel gap plus 6 pixels below _controlGroup, indented, filling the rest of the
    /// client area, and reports the client width by the panel's bottom.
    /// </summary>
    private Size DoLayout()
    {
      if (_isInitialized)
      {
        if (_cachedSize == Size.Empty)
        {
          using (new SuspendLayoutTransaction(this, true))
          {
            int gap = LayoutUtils.GetGap(this.ControlRendering, _controlGroup, childPanel);
            int top = _controlGroup.Bottom + gap + 6;

            int childPanelIndention = LayoutUtils.GetIndention(this.ControlRendering, childPanel);
            childPanel.SetBounds(childPanelIndention, top,
                 base.ClientSize.Width - childPanelIndention, ClientSize.Height - top);
            int bottom = childPanel.Bottom;

            _cachedSize = new Size(base.ClientSize.Width, bottom);
          }
        }
      }
      return _cachedSize;
    }

    Size ILayoutElement.GetDesiredSize(Size suggested)
    {
      return DoLayout();
    }

    protected override void OnIsActiveChanged()
    {
      base.OnIsActiveChanged();
      // Passes the page's active state on to the wizard step currently shown in childPanel.
      if (this.childPanel.WizardGroup.CurrentStep != null)
      {
        this.childPanel.WizardGroup.CurrentStep.IsActive = IsActive;
      }
    }

    private void lstChartSeries_SelectedIndexChanged(object sender, EventArgs e)
    {
      OnSelectedChartSeriesChanged();
    }

    private void BindListBox()
    {
      if (this.lstChartSeries == null)
        return;

      // Items show their DesignLabel; the list box reads ChartSeries directly as its data source.
      lstChartSeries.DisplayMember = "DesignLabel";
      lstChartSeries.DataSource = ChartSeries;
      SetChildPanelEnabledState();
    }

    private void SetChildPanelEnabledState()
    {
      childPanel.Enabled = ChartSeries != null && ChartSeries.Count > 0;
    }

    #region ISortableCollectionWithAddEditor Members
    public bool CanDelete
    {
      get { return lstChartSeries.SelectedIndex >= 0; }
    }

    public ICollection GetEntries()
    {
      return ChartSeries;
    }

    public event EventHandler ItemChanged;

    private void OnItemChanged()
    {
      ItemChanged?.Invoke(this, EventArgs.Empty);
    }

    public bool CanMoveDown
    {
      // False when the last item is selected.
      get { return lstChartSeries.SelectedIndex < lstChartSeries.Items.Count - 1; }
    }

    public void MoveUp()
    {
      int index = lstChartSeries.SelectedIndex;
      if (CanMoveUp == false) return;
      BeginUpdate();
      lstChartSeries.BeginUpdate();
      try
      {
        // The series and the selection move together, e.g. selected index 2 moves to 1 and index 1
        // stays selected, so the same series remains selected.
        ChartSeries.Move(index, --index);
        lstChartSeries.SelectedIndex -= 1;
        OnSelectedChartSeriesChanged();
      }
      finally
      {
        lstChartSeries.EndUpdate();
        EndUpdate();
      }
    }

    public void MoveDown()
    {
      int index = lstChartSeries.SelectedIndex;
      if (CanMoveDown == false) return;
      BeginUpdate();
      lstChartSeries.BeginUpdate();
      try
      {
        ChartSeries.Move(index, ++index);
        lstChartSeries.SelectedIndex += 1;
        OnSelectedChartSeriesChanged();
      }
      finally
      {
        lstChartSeries.EndUpdate();
        EndUpdate();
      }
    }

    public void AddItem()
    {
      // The wizard is reset to its first step, then the new series is appended and selected.
      childPanel.WizardGroup.CurrentStepIndex = 0;
      BeginUpdate();
      lstChartSeries.BeginUpdate();
      try
      {
        ChartSeries.AddNewChartSeries();
        lstChartSeries.SelectedIndex = lstChartSeries.Items.Count - 1;
        OnSelectedChartSeriesChanged();
      }
      finally
      {
        lstChartSeries.EndUpdate();
        EndUpdate();
      }
    }

    public void Delete()
    {
      if (CanDelete == false) return;
      int index = lstChartSeries.SelectedIndex;
      BeginUpdate();
      lstChartSeries.BeginUpdate();
      try
      {
        // The selection then lands on a neighbour: deleting index 2 of 3 leaves 2 items and
        // selects index 1; deleting index 1 of 3 keeps index 1, now the following series; deleting
        // the only item gives -1.
        ChartSeries.RemoveAt(index, true);
        if (lstChartSeries.Items.Count > 0 && index >= lstChartSeries.Items.Count)
        {
          lstChartSeries.SelectedIndex = lstChartSeries.Items.Count - 1;
        }
        else
        { 
          lstChartSeries.SelectedIndex = lstChartSeries.Items.Count <= 0 ? -1 : index;
        }

        OnSelectedChartSeriesChanged();
      }
      finally
      {
        lstChartSeries.EndUpdate();
        EndUpdate();
      }
    }

    public bool CanMoveUp
    {
      get { return lstChartSeries.SelectedIndex > 0; }
    }

    #endregion // ISortableCollectionWithAddEditor Members

    DesignChartData ChartSeries
    {
      get { return _chartSeries; }
    }

    public override Guid UserContext
    {
      // Delegates to the page of the wizard step currently shown in childPanel.
      get { return childPanel.WizardGroup.CurrentStep.Page.UserContext; }
    }
  }
}
