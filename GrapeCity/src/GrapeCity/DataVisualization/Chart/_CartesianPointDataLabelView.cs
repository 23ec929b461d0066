/*
 * Chooses the stroke color and automatic side for a data label on a Cartesian point. Stroke color
 * prefers the owner view's legend color, else the series color. Side placement follows the point's
 * sign, its reversed flag and whether the plot swaps axes.
 */
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
  public abstract class _CartesianPointDataLabelView<TPointView> : _XyPointDataLabelView<TPointView> where TPointView : ICartesianPointView {
    public _CartesianPointDataLabelView(TPointView pointView, IDataLabelContent content, IPlotConfigTextOption option) : base(pointView, content, option) { }
    protected override IColor _defaultStrokeColor() {
      // A null legend color falls back to the color of the point's Cartesian series view.
      var color = _ownerView._legendColor;
      if (color == null) {
        color = _pointView._getCartesianSeriesView().color;
      }
      return color;
    }
    /// <summary>
    /// Center yields Position.None and an explicit placement defers to the base class; only Auto is
    /// resolved here, e.g. a negative point on a reversed axis goes Top, like a positive unreversed
    /// one.
    /// </summary>
    protected override GrapeCity.DataVisualization.Options.Position _calculatePosition(TextPosition textPosition, Placement textPlacement) {
      if (textPosition == TextPosition.Center) {
        return GrapeCity.DataVisualization.Options.Position.None;
      }
      if (textPlacement != Placement.Auto) {
        return base._calculatePosition(textPosition, textPlacement);
      }
      var plotView = _pointView._getPlotView() as ICartesianPlotView;
      var isPositive = _pointView._isPositive();
      var reversed = _pointView._reversed();
      // With swapped axes the same sign/reversed test picks Right or Left instead of Top or
      // Bottom.
      if (plotView._swapAxes()) {
        if (isPositive && !reversed || !isPositive && reversed) {
          return GrapeCity.DataVisualization.Options.Position.Right;
        } else {
          return GrapeCity.DataVisualization.Options.Position.Left;
        }
      }
      if (isPositive && !reversed || !isPositive && reversed) {
        return GrapeCity.DataVisualization.Options.Position.Top;
      } else {
        return GrapeCity.DataVisualization.Options.Position.Bottom;
      }
    }
  }
}
