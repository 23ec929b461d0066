/*
 * Edits the navigation action of the data series selected in the owning list page, following that
 * list's SelectedChartSeriesChanged event until dispose. A selected series with an Action gets a
 * DesignAction over that Action; otherwise the editor works on a new empty Action.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Connections;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Delegates;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Expression;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartPlotDataSeriesValuesActionPage : ChartPageBase
  {
    public ChartPlotDataSeriesValuesActionPage( DvChartDesigner designer, ChartPlotDataSeriesListPage page )
      : base( designer, "DataSeriesAction_Panel" )
    {
      _ownerList = page;
      this.InitializeComponent();
      this._ownerList.SelectedChartSeriesChanged += this.OnSelectedChartSeriesChanged;
    }

    /// <summary>
    /// The null-conditional chain covers a missing list, selection, component or action, any of
    /// which falls back to a new empty action.
    /// </summary>
    private void InitializeComponent()
    {
      this._headingLabel = new ChildPanelHeadingLabel( this.ServiceProvider );
      var action = ( _ownerList?.SelectedChartSeries?.Component?.Action == null) ? CreateDefautlDesignAction() : new DesignAction( this.Chart, _ownerList.SelectedChartSeries.Component.Action );
      this._actionEditor = new ActionEditor( this.ServiceProvider, action, false );

      using (new SuspendLayoutTransaction(this))
      {
        this.Controls.Clear();

        this._headingLabel.Text = Resources.ChartDataSmartPanel.ChartSeriesValuesNavigationHeader;

        this.Controls.Add( this.Stack( true, this._headingLabel, this._actionEditor ) );
      }
    }

    private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
    {
      this.UpdateUI();
    }
    private DesignAction CreateDefautlDesignAction()
    {
      return new DesignAction( this.Chart, new PageReportModel.Action() );
    }
    /// <summary>
    /// The editor is enabled whenever a series is selected, even one without an Action: that series
    /// gets a new empty action and stays editable, while no selection gives the same kind of empty
    /// action with the editor disabled.
    /// </summary>
    private void UpdateUI()
    {
      var selectedSeries = _ownerList.SelectedChartSeries;
      bool hasSeries = selectedSeries != null;
      this._actionEditor.SetAction( selectedSeries?.Component?.Action != null
                                        ? new DesignAction( this.Chart, selectedSeries.Component.Action )
                                        : CreateDefautlDesignAction() );
      this._actionEditor.Enabled = hasSeries;
    }

    public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartDataSeriesActionPage;

    protected override void Dispose( bool disposing )
    {
      if ( disposing ) { this._ownerList.SelectedChartSeriesChanged -= this.OnSelectedChartSeriesChanged; }
      base.Dispose( disposing );
    }
  }
}
