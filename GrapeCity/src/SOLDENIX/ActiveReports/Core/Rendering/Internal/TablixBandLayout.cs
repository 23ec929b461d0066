/*
 * Holds a tablix's band layout options in rendering form. Row and column counts are copied from
 * the model, and cover flow, play axis and tab strip objects are built from their model
 * definitions. All setters are private and the constructor is the only place that assigns them, so
 * an instance does not change after construction.
 */
using IBandLayoutOptions = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.IBandLayoutOptions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
  internal class TablixBandLayout : IBandLayoutOptions
  {
    private int rowCount;
    private int columnCount;
    private GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ICoverFlow coverFlow;
    private GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.IPlayAxis playAxis;
    private GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ITabStrip tabStrip;

    public TablixBandLayout(
      GrapeCity.ActiveReports.Rendering.Components.Interfaces.IReportRenderingContext context,
      GrapeCity.ActiveReports.PageReportModel.BandLayoutOptions options,
      GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope)
    {
      // The counts are copied unchanged, with no range check made here.
      this.RowCount = options.RowCount;
      this.ColumnCount = options.ColumnCount;
      // Cover flow and tab strip receive the rendering context and data scope so they can create
      // their report items. The play axis is built from its definition alone, and its slider and
      // label data are copied from the model.
      this.CoverFlow = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ICoverFlow) new CoverFlowItem(context, options.CoverFlow, dataScope);
      this.PlayAxis = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.IPlayAxis) new PlayAxisItem(options.PlayAxis);
      this.TabStrip = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ITabStrip) new TabStripItem(context, options.TabStrip, dataScope);
    }

    public int RowCount
    {
      get => this.rowCount;
      private set => this.rowCount = value;
    }

    public int ColumnCount
    {
      get => this.columnCount;
      private set => this.columnCount = value;
    }

    public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ICoverFlow CoverFlow
    {
      get => this.coverFlow;
      private set => this.coverFlow = value;
    }

    public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.IPlayAxis PlayAxis
    {
      get => this.playAxis;
      private set => this.playAxis = value;
    }

    public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix.ITabStrip TabStrip
    {
      get => this.tabStrip;
      private set => this.tabStrip = value;
    }
  }
}
