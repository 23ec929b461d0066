/*
 * Lets an error bar overlay attach to a cartesian point in plots whose axis mode is neither
 * polygonal nor radial. It picks the point's anchor, the centre of a symbol or the value end of a
 * bar, and pairs it with the group's x and y directions in a PointAttachInfo. Once attached, the
 * overlay view is pushed onto the point view's overlay list.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public class _RectangularErrorBarPointAttachmentAgent : _PointAttachmentAgent
  {
    private readonly ICartesianPointView _pointView;
    protected readonly IErrorBarXyCartesianOverlayItemView _overlayItem;
    public _RectangularErrorBarPointAttachmentAgent(
      ICartesianPointView pointView,
      IErrorBarXyCartesianOverlayItemView overlayItem)
    {
      this._pointView = pointView;
      this._overlayItem = overlayItem;
    }

    protected _CartesianPointView _view() => this._pointView as _CartesianPointView;

    public override bool _filter(IQueryInterface obj)
    {
      AxisMode axisMode = this._pointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
      return axisMode != AxisMode.Polygonal && axisMode != AxisMode.Radial;
    }

    public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
    {
      _XYDirection xyDirection = AnnotationLib._getXYDirection(this._overlayItem._getCartesianGroupView());
      IPoint dataAttachedPosition = this._getConnectionPoint();
      // With no connection point there is no attach info at all.
      if (dataAttachedPosition == null)
        return null;
      return new PointAttachInfo(dataAttachedPosition, xyDirection.xDir, xyDirection.yDir, xyDirection.xDir, xyDirection.yDir);
    }

    protected virtual IPoint _getConnectionPoint()
    {
      _CartesianPointView view = this._view();
      // Symbol points attach at their centre; any other point view is treated as a bar.
      if (view is ISymbolCartesianPointView)
        return this._symbolConnectionPoint(view as ISymbolCartesianPointView);
      return this._barConnectionPoint(view);
    }

    private IPoint _symbolConnectionPoint(ISymbolCartesianPointView view) => view._rectangle().center;

    private IPoint _barConnectionPoint(_CartesianPointView view)
    {
      IRectangle rectangle = view._rectangle();
      ICartesianPlotView plotView = this._overlayItem._errorBarOverlayView()._getCartesianPlotView();
      if (plotView._swapAxes())
      {
        // The test is reversed XOR negative: an unreversed axis with a negative value gives false
        // != true, so the left-edge midpoint is used; a reversed axis flips it back to the right
        // edge.
        if (plotView._reversed() != !view._isPositive())
          return new Point(rectangle.left, rectangle.top + rectangle.height / 2.0);
        return new Point(rectangle.right, rectangle.top + rectangle.height / 2.0);
      }
      // Same test for upright bars: a positive value on an unreversed axis gives false != false,
      // so the top centre is used; otherwise the bottom centre.
      if (plotView._reversed() != !view._isPositive())
        return new Point(rectangle.left + rectangle.width / 2.0, rectangle.bottom);
      return new Point(rectangle.left + rectangle.width / 2.0, rectangle.top);
    }

    public override void _onAttached(IOverlayItemView overlayItemView) => ArrayExtension.push<IOverlayItemView>(this._pointView._overlayItemViews(), overlayItemView);
  }
}
