/*
 * Edits the element name and output settings of the data series selected in the owning list page.
 * The page subscribes to that list's SelectedChartSeriesChanged, rebinds its editor to the new
 * selection, and when none is selected rebinds it to a new DataSeries and disables it; the
 * subscription is removed on dispose.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Connections;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Expression;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal partial class ChartDataSeriesDataOutputPage : ChartPageBase
  {
    public ChartDataSeriesDataOutputPage( DvChartDesigner designer, ChartPlotDataSeriesListPage page )
      : base( designer, "DataSeriesDataOutput_Panel" )
    {
      _ownerList = page;
      this.InitializeComponent();
      // Subscribing after InitializeComponent ensures _outputEditor exists before the handler can
      // call UpdateUI.
      this._ownerList.SelectedChartSeriesChanged += this.OnSelectedChartSeriesChanged;
    }

    private void InitializeComponent()
    {
      using ( new SuspendLayoutTransaction( this ) )
      {
        this.Controls.Clear();

        var component = ( HasSeries() ) ? _ownerList.SelectedChartSeries.Component : this.CreateDefaultDataSeries();
        this._outputEditor = new ElementNameAndOutputEditor( this.ServiceProvider, component, false, false);
        this._headingLabel = new ChildPanelHeadingLabel( this.ServiceProvider );
        this._headingLabel.Text = Resources.ChartDataSmartPanel.DataOutput;
        this.Controls.Add( this.Stack( true, this._headingLabel, this._outputEditor ) );
      }
    }

    private void OnSelectedChartSeriesChanged(object sender, EventArgs e)
    {
      this.UpdateUI();
    }
    /// <summary>
    /// Returns a new DataSeries on every call, so each rebind with no selection gets a fresh
    /// object.
    /// </summary>
    private DataSeries CreateDefaultDataSeries()
    {
      return new DataSeries();
    }
    private bool HasSeries()
    {
      return _ownerList?.SelectedChartSeries != null;
    }
    private void UpdateUI()
    {
      bool hasSeries = this.HasSeries();
      if (hasSeries)
      {
        this._outputEditor.RebindComponent( _ownerList?.SelectedChartSeries.Component );
      }
      else
      {
        this._outputEditor.RebindComponent( this.CreateDefaultDataSeries() );
      }
      this._outputEditor.Enabled = hasSeries;
    }
    public override Guid UserContext => Win.Internal.SmartPanelContexts.DvChartDataSeriesDataOutputPage;
 
    protected override void Dispose( bool disposing )
    {
      // Without unsubscribing, the list page would keep calling UpdateUI on this disposed page.
      if ( disposing ) { this._ownerList.SelectedChartSeriesChanged -= this.OnSelectedChartSeriesChanged; }
      base.Dispose( disposing );
    }
  }
}
