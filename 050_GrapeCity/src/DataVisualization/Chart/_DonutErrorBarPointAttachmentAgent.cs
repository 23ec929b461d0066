/*
 * Positions error bars on radial or polygonal charts by finding where a data point sits and
 * handing that position to the error bar shapes. pointAttachmentInfo picks an anchor, which is a
 * symbol's centre or a spot midway through a bar's ring at one of its edge angles.
 * _adjustAttachInfo then turns the anchor into an angle and distance around the radial axis
 * centre, may move it to the join value, and writes these into the overlay item's plus and/or
 * minus shape prototypes.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public class _DonutErrorBarPointAttachmentAgent : _PointAttachmentAgent
  {
    private readonly ICartesianPointView _pointView;
    private readonly IErrorBarRadialCartesianOverlayItemView _overlayItem;

    public _DonutErrorBarPointAttachmentAgent(ICartesianPointView pointView, IErrorBarRadialCartesianOverlayItemView overlayItem)
    {
      _pointView = pointView;
      _overlayItem = overlayItem;
    }

    /// <summary>
    /// Accepts only plots whose axes are not swapped and whose axis mode is Polygonal or Radial;
    /// every other mode is rejected.
    /// </summary>
    public override bool _filter(IQueryInterface obj)
    {
      var plotView = _pointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView();
      var axisMode = plotView._getCartesianPlotDefinition()._getAxisMode();
      if (plotView._swapAxes())
        return false;

      if (axisMode == AxisMode.Polygonal)
        return true;

      return axisMode == AxisMode.Radial;
    }

    public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
    {
      // Starts from the anchor with plain horizontal and vertical directions; the adjustment may
      // move the point and flip both directions.
      var info = new PointAttachInfo(_getAttachPoint(), Vector.horizon(), Vector.vertical(), Vector.horizon(), Vector.vertical());
      _adjustAttachInfo(info);
      return info;
    }

    private void _adjustAttachInfo(PointAttachInfo info)
    {
      IShapePrototype shapePrototype = _overlayItem._plus();
      IShapePrototype shapePrototype2 = _overlayItem._minus();
      IRadialAxisView radialAxisView = (IRadialAxisView)_overlayItem._getCartesianGroupView()._horizontalAxisView();
      // Polar form of the anchor about the horizontal axis centre: the angle against the
      // horizontal direction and the Euclidean distance, e.g. an offset of (3, 4) gives radius 5.
      double angle = Vector.angle(new Vector(info.point.x - radialAxisView._cx, info.point.y - radialAxisView._cy), Vector.horizon());
      double radius = Math.sqrt(((info.point.x - radialAxisView._cx) * (info.point.x - radialAxisView._cx) + (info.point.y - radialAxisView._cy) * (info.point.y - radialAxisView._cy)));

      // With join replacement the anchor moves to the join value. When Y-related, it moves along
      // the angle axis and the local angle changes. Otherwise it moves outward along the same
      // angle to the scaled distance. The local radius is never changed here, so prototypes still
      // get the original distance.
      if (_overlayItem._errorBarOverlayView()._calculator()._replaceJoin())
      {
        if (_overlayItem._errorBarOverlayView()._isYRelated())
        {
          IRadialAxisView radialAxisView2 = (IRadialAxisView)_overlayItem._getCartesianGroupView()._yAxisView();
          angle = (double)radialAxisView2._scaleModel._value(_overlayItem._varibility().join);
          info.point = new Point(Math.cos(angle) * radius + radialAxisView2._cx, Math.sin(angle) * radius + radialAxisView2._cy);
        }
        else
        {
          double value = (double)radialAxisView._scaleModel._value(_overlayItem._varibility().join);
          info.point = new Point(Math.cos(angle) * value + radialAxisView._cx, Math.sin(angle) * value + radialAxisView._cy);
        }
      }

      // Only the plus shape exists; if neither exists, no type check matches and nothing is
      // changed.
      if (shapePrototype2 == null)
      {
        if (shapePrototype is RadErrorBarPrototype)
        {
          ((RadErrorBarPrototype)shapePrototype).radius = radius;
          ((RadErrorBarPrototype)shapePrototype).start = angle;
          return;
        }

        if (shapePrototype is RadialLineErrorBarPrototype)
        {
          // Line-style bars take only the angle; a reversed horizontal scale flips both attach
          // directions.
          if (radialAxisView._scaleModel._getReversed())
          {
            info.xDir = info.xDir.reverse();
            info.yDir = info.yDir.reverse();
          }
          ((RadialLineErrorBarPrototype)shapePrototype).angle = angle;
        }
        return;
      }

      if (shapePrototype == null)
      {
        if (shapePrototype2 is RadErrorBarPrototype)
        {
          ((RadErrorBarPrototype)shapePrototype2).radius = radius;
          ((RadErrorBarPrototype)shapePrototype2).start = angle;
          return;
        }

        if (shapePrototype2 is RadialLineErrorBarPrototype)
        {
          if (radialAxisView._scaleModel._getReversed())
          {
            info.xDir = info.xDir.reverse();
            info.yDir = info.yDir.reverse();
          }
          ((RadialLineErrorBarPrototype)shapePrototype2).angle = angle;
        }
        return;
      }

      // With both shapes present they are updated only when they share a type; a mixed pair is
      // left untouched.
      if (shapePrototype is RadErrorBarPrototype && shapePrototype2 is RadErrorBarPrototype)
      {
        ((RadErrorBarPrototype)shapePrototype).radius = radius;
        ((RadErrorBarPrototype)shapePrototype2).radius = radius;
        ((RadErrorBarPrototype)shapePrototype).start = angle;
        ((RadErrorBarPrototype)shapePrototype2).start = angle;
        return;
      }

      if (shapePrototype is RadialLineErrorBarPrototype && shapePrototype2 is RadialLineErrorBarPrototype)
      {
        if (radialAxisView._scaleModel._getReversed())
        {
          info.xDir = info.xDir.reverse();
          info.yDir = info.yDir.reverse();
        }
        ((RadialLineErrorBarPrototype)shapePrototype2).angle = angle;
        ((RadialLineErrorBarPrototype)shapePrototype).angle = angle;
      }
    }

    private IPoint _getAttachPoint()
    {
      // Non-symbol views take the bar path, which yields null for anything that is not a radial
      // bar.
      if (_pointView is ISymbolCartesianPointView)
        return _getSymbolPoint((ISymbolCartesianPointView)_pointView);
      return _getBarPoint(_pointView);
    }

    private IPoint _getSymbolPoint(ISymbolCartesianPointView symbolView)
    {
      return symbolView._rectangle().center;
    }

    private IPoint _getBarPoint(ICartesianPointView pointView)
    {
      if (pointView is IBarRadialCartesianPointView)
      {
        IBarRadialCartesianPointView bar = (IBarRadialCartesianPointView)pointView;
        double angle;
        // Picks the bar edge: end angle (start + sweep) when the scale is not reversed and the
        // value is positive, or reversed and negative; start angle otherwise.
        if (((IRadialAxisView)_overlayItem._getCartesianGroupView()._verticalAxisView())._scaleModel._getReversed() != !bar._isPositive())
          angle = bar._getStartAngle();
        else
          angle = bar._getStartAngle() + bar._getSweep();
        // Radial midpoint of the ring, e.g. inner radius 40 and outer 100 give 70.
        return bar._getPointCoordOnDonutShape(angle, (bar._getInnerRadius() + bar._getRadius()) / 2d);
      }

      return null;
    }

    /// <summary>
    /// Unlike the base class, records the overlay in the point view's own overlay list.
    /// </summary>
    public override void _onAttached(IOverlayItemView overlayItemView)
    {
      _pointView._overlayItemViews().push(overlayItemView);
    }
  }
}
