/*
 * Adds a CrossY tracker for horizontal orientation: a line at the x equal to _scaleValue that runs
 * the full height of the rectangular region. Every other tracker type goes to the Cartesian base,
 * which handles Area.
 */
namespace GrapeCity.DataVisualization.Chart
{

  public class _HorizontalCartesianCategoryValueView : _CartesianCategoryValueView
  {

    public override Orientation _orientation
    {
      get
      {
        return Orientation.Horizontal;
      }
    }

    public _HorizontalCartesianCategoryValueView(GrapeCity.DataVisualization.Options.DataValueType dimension, IAxisView axisView, System.Collections.Generic.List<IPointView> pointViews, _RectangleShape region, double scaleValue) : base(dimension, axisView, pointViews, region, scaleValue)
    {
    }

    protected override ITracker _getTrackerWithOption(GrapeCity.DataVisualization.Options.ITrackerOption option)
    {
      _RectangleShape region = this._region as _RectangleShape;
      Rect rectangle = new Rect(region.leftTop.x, region.leftTop.y, region.size.width, region.size.height);
      if ((option.type == GrapeCity.DataVisualization.Options.TrackerType.CrossY))
      {
        // Here _scaleValue is a pixel x coordinate, so p1 and p2 are the top and bottom ends of a
        // vertical line; e.g. scaleValue 120 with top 10 and bottom 210 gives (120,10) and
        // (120,210).
        Point p1 = new Point(this._scaleValue, rectangle.top);
        Point p2 = new Point(this._scaleValue, rectangle.bottom);
        return new _CartesianTrackLine(option as GrapeCity.DataVisualization.Options.ITrackLineOption, p1, p2, rectangle);
      };
      return base._getTrackerWithOption(option);
    }

  }

}
