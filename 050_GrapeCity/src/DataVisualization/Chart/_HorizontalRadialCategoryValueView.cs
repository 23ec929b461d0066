/*
 * Supplies trackers for a category value view on a donut region. Area gives a radial area tracker,
 * and CrossY gives an arc of radius _scaleValue around the donut's center, covering its start and
 * sweep angles. Other types return null.
 */
namespace GrapeCity.DataVisualization.Chart
{

  public class _HorizontalRadialCategoryValueView : _RadialCategoryValueView
  {

    public _HorizontalRadialCategoryValueView(GrapeCity.DataVisualization.Options.DataValueType dimension, IAxisView axisView, System.Collections.Generic.List<IPointView> pointViews, _DonutShape region, double scaleValue) : base(dimension, axisView, pointViews, region, scaleValue)
    {
    }

    protected override ITracker _getTrackerWithOption(GrapeCity.DataVisualization.Options.ITrackerOption option)
    {
      _DonutShape donut = this._region as _DonutShape;
      // The area tracker gets this clone as well as the original region.
      _DonutShape donut2 = donut.clone() as _DonutShape;
      switch ((option.type))
      {
        case GrapeCity.DataVisualization.Options.TrackerType.Area:
          return new _RadialTrackArea(option as GrapeCity.DataVisualization.Options.ITrackAreaOption, donut2, donut);

        case GrapeCity.DataVisualization.Options.TrackerType.CrossY:
          // Here _scaleValue is used as a radius, so the cross line is a circular arc, not a
          // straight segment.
          double radius = this._scaleValue;
          return new _RadialTrackLine(option as GrapeCity.DataVisualization.Options.ITrackLineOption, donut.center.x, donut.center.y, radius, donut.startAngle, donut.sweepAngle, donut);
      };
      return null;
    }

  }

}
