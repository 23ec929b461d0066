/*
 * Adds a CrossY tracker for vertical orientation: a line at the y equal to _scaleValue that runs
 * the full width of the rectangular region. Every other tracker type goes to the Cartesian base,
 * which handles Area.
 */
namespace GrapeCity.DataVisualization.Chart
{

  public class _VerticalCartesianCategoryValueView : _CartesianCategoryValueView
  {

    public override Orientation _orientation
    {
      get
      {
        return Orientation.Vertical;
      }
    }

    public _VerticalCartesianCategoryValueView(GrapeCity.DataVisualization.Options.DataValueType dimension, IAxisView axisView, System.Collections.Generic.List<IPointView> pointModels, _RectangleShape region, double scaleValue) : base(dimension, axisView, pointModels, region, scaleValue)
    {
    }

    protected override ITracker _getTrackerWithOption(GrapeCity.DataVisualization.Options.ITrackerOption option)
    {
      _RectangleShape region = this._region as _RectangleShape;
      Rect rectangle = new Rect(region.leftTop.x, region.leftTop.y, region.size.width, region.size.height);
      if ((option.type == GrapeCity.DataVisualization.Options.TrackerType.CrossY))
      {
        // Here _scaleValue is a pixel y coordinate, so p1 and p2 are the left and right ends of a
        // horizontal line; e.g. scaleValue 80 with left 5 and right 305 gives (5,80) and (305,80).
        Point p1 = new Point(rectangle.left, this._scaleValue);
        Point p2 = new Point(rectangle.right, this._scaleValue);
        return new _CartesianTrackLine(option as GrapeCity.DataVisualization.Options.ITrackLineOption, p1, p2, rectangle);
      };
      return base._getTrackerWithOption(option);
    }

  }

}
