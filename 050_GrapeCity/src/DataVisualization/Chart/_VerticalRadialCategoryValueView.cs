/*
 * Supplies trackers for a donut-region view in vertical orientation. Area gives a radial area over
 * a clone and the original donut, and CrossY gives a straight segment along one spoke, at the
 * angle in _scaleValue, from the inner radius to the outer radius. Other types return null.
 */
namespace GrapeCity.DataVisualization.Chart
{

  public class _VerticalRadialCategoryValueView : _RadialCategoryValueView
  {

    public _VerticalRadialCategoryValueView(GrapeCity.DataVisualization.Options.DataValueType dimension, IAxisView axisView, System.Collections.Generic.List<IPointView> pointViews, _DonutShape region, double scaleValue) : base(dimension, axisView, pointViews, region, scaleValue)
    {
    }

    protected override ITracker _getTrackerWithOption(GrapeCity.DataVisualization.Options.ITrackerOption option)
    {
      _DonutShape region = this._region as _DonutShape;
      _DonutShape donut = this._region.clone() as _DonutShape;
      switch ((option.type))
      {
        case GrapeCity.DataVisualization.Options.TrackerType.Area:
          return new _RadialTrackArea(option as GrapeCity.DataVisualization.Options.ITrackAreaOption, donut, region);

        case GrapeCity.DataVisualization.Options.TrackerType.CrossY:
          // Both ends use the same angle, so the segment runs along a single radius of the donut.
          IPoint innerPoint = this._getPointFromAngle(region.innerRadius);
          IPoint outerPoint = this._getPointFromAngle(region.radius);
          return new _TrackStraightLine(option as GrapeCity.DataVisualization.Options.ITrackLineOption, innerPoint, outerPoint, region);
      };
      return null;
    }

    private IPoint _getPointFromAngle(double radius)
    {
      _DonutShape donut = this._region as _DonutShape;
      double angle;
      double x;
      double y;
      // Subtracting 3π/2 turns sin and -cos into cos and sin of _scaleValue, so the point is
      // center + radius·(cos, sin); e.g. scaleValue 0, radius 50 and center (100,100) give angle
      // -3π/2 and the point (150,100).
      angle = (this._scaleValue - (((GrapeCity.DataVisualization.TypeScript.Math.PI) * ((3d))) / 2d));
      x = (donut.center.x + (GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * radius));
      y = (donut.center.y - (GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * radius));
      return new Point(x, y);
    }

  }

}
