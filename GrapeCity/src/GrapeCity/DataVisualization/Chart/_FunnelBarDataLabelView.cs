/*
 * Funnel point data label that adds no behaviour, taking stroke color and automatic positioning
 * from its Cartesian base.
 */
namespace GrapeCity.DataVisualization.Chart {
  public class _FunnelBarDataLabelView : _CartesianPointDataLabelView<IFunnelCartesianPointView> {

    public _FunnelBarDataLabelView(
      IFunnelCartesianPointView pointView,
      IDataLabelContent content,
      GrapeCity.DataVisualization.Options.IPlotConfigTextOption option) : base(pointView, content, option) { }
  }
}
