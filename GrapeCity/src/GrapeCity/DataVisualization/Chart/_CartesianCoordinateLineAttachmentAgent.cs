/*
 * Turns an object's line coordinates into pixel endpoints within a Cartesian group view.
 * lineAttachmentInfo asks the object for ILineCoordinateValues and resolves each endpoint either
 * to the group centre or through convert. The point-level convert picks polar or rectangular
 * mapping from the plot's axis mode, and the axis-level convert maps single values through each
 * axis scale model. A null at any stage makes the whole result null.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public class _CartesianCoordinateLineAttachmentAgent : _LineAttachmentAgent
  {
    private readonly ICartesianGroupView _groupView;

    public _CartesianCoordinateLineAttachmentAgent(ICartesianGroupView groupView)
    {
      this._groupView = groupView;
    }

    private ICartesianGroupView groupView()
    {
      return this._groupView;
    }

    public override ILineAttachInfo lineAttachmentInfo(IQueryInterface obj)
    {
      // Objects that do not expose line coordinate values get no attachment info.
      ILineCoordinateValues index = this._queryInterface(obj, "ILineCoordinateValues") as ILineCoordinateValues;
      if (index == null)
        return null;
      // An endpoint flagged as centre uses the group's centre directly and skips axis conversion.
      IPoint start = index._start()._center()
        ? new Point(this._groupView._cx(), this._groupView._cy())
        : this.convert(new double?(index._start().x), new double?(index._start().y));
      IPoint end = index._end()._center()
        ? new Point(this._groupView._cx(), this._groupView._cy())
        : this.convert(new double?(index._end().x), new double?(index._end().y));
      // Both endpoints must resolve, so one value the axes cannot map drops the whole line.
      if (start == null)
        return null;
      if (end == null)
        return null;
      LineAttachInfo lineAttachInfo = new LineAttachInfo();
      lineAttachInfo.start = start;
      lineAttachInfo.end = end;
      return lineAttachInfo;
    }

    private IPoint convert(double? x, double? y)
    {
      IPoint point = null;
      AxisMode axisMode = this.groupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
      // Polygonal and radial modes place points by angle and distance around the group centre
      // rather than on rectangular axes.
      if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial)
      {
        double? radian = new double?();
        double? distance = new double?();
        IAxisView verticalAxisView = this.groupView()._verticalAxisView();
        IAxisView horizontalAxisView = this.groupView()._horizontalAxisView();
        // Missing coordinates default to an axis minimum, chosen before the swap branch: with
        // swapped axes x falls back to the vertical axis minimum.
        if (!x.HasValue)
          x = this.groupView()._getCartesianPlotView()._swapAxes() ? verticalAxisView._scaleModel._minimum : horizontalAxisView._scaleModel._minimum;
        if (!y.HasValue)
          y = this.groupView()._getCartesianPlotView()._swapAxes() ? horizontalAxisView._scaleModel._minimum : verticalAxisView._scaleModel._minimum;
        if (this.groupView()._getCartesianPlotView()._swapAxes())
        {
          double? radiusIndex = this.convert(verticalAxisView, x);
          // The π/2 added here is removed again below, so the final angle equals the axis value.
          // For example, 0 gives radian π/2, then angle 0, which places the point at (cx +
          // distance, cy).
          if (radiusIndex.HasValue)
            radian = new double?(radiusIndex.GetValueOrDefault() + Math.PI / 2.0);
          distance = this.convert(horizontalAxisView, y);
        }
        else
        {
          double? radiusIndex = this.convert(verticalAxisView, y);
          if (radiusIndex.HasValue)
            radian = new double?(radiusIndex.GetValueOrDefault() + Math.PI / 2.0);
          distance = this.convert(horizontalAxisView, x);
        }
        if (!radian.HasValue)
          return point;
        if (!distance.HasValue)
          return point;
        double angle = radian.Value - Math.PI / 2.0;
        point = new Point(this.groupView()._cx() + distance.Value * Math.cos(angle), this.groupView()._cy() + distance.Value * Math.sin(new double?(angle)));
        return point;
      }
      // The rectangular path swaps before applying defaults, so x always belongs to the horizontal
      // axis from here on.
      if (this.groupView()._getCartesianPlotView()._swapAxes())
      {
        double? nullable = x;
        x = y;
        y = nullable;
      }
      IAxisView valueAxisView = this.groupView()._verticalAxisView();
      IAxisView categoryAxisView = this.groupView()._horizontalAxisView();
      if (!x.HasValue)
        x = categoryAxisView._scaleModel._minimum;
      if (!y.HasValue)
        y = valueAxisView._scaleModel._minimum;
      double? valueX = this.convert(categoryAxisView, x);
      double? valueY = this.convert(valueAxisView, y);
      if (!valueX.HasValue)
        return point;
      if (!valueY.HasValue)
        return point;
      point = new Point(valueX.Value, valueY.Value);
      return point;
    }

    /// <summary>
    /// Maps one value through an axis, returning null when the scale model cannot place it.
    /// </summary>
    private double? convert(IAxisView axisView, double? radius)
    {
      // A vertical radial axis shifts the value by its radius offset and treats a missing value as
      // 0.
      if (axisView is IRadialAxisView radialAxisView && radialAxisView._getDefinition()._orientation == Orientation.Vertical)
      {
        IAxisScaleModel scaleModel = radialAxisView._scaleModel;
        double offset = radius.HasValue ? radius.Value : 0.0;
        return scaleModel._value(new double?(offset + radialAxisView._getRadiusOffset()));
      }
      return axisView._scaleModel._value(radius);
    }
  }
}
