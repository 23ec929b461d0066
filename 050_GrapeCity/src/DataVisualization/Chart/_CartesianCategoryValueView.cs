/*
 * Builds a rectangular area tracker for a category value view whose region is a rectangle; any
 * other tracker type gives null, and the orientation subclasses add their CrossY line before
 * falling back here.
 */
namespace GrapeCity.DataVisualization.Chart
{

  public class _CartesianCategoryValueView : _CategoryValueView
  {

    public _CartesianCategoryValueView(GrapeCity.DataVisualization.Options.DataValueType dimension, IAxisView axisView, System.Collections.Generic.List<IPointView> pointViews, _RectangleShape region, double scaleValue) : base(dimension, axisView, pointViews, region, scaleValue)
    {
    }

    protected override ITracker _getTrackerWithOption(GrapeCity.DataVisualization.Options.ITrackerOption option)
    {
      // The as-cast assumes _region is a _RectangleShape; any other shape leaves region null, and
      // the next line then throws.
      _RectangleShape region = this._region as _RectangleShape;
      Rect rectangle = new Rect(region.leftTop.x, region.leftTop.y, region.size.width, region.size.height);
      if ((option.type == GrapeCity.DataVisualization.Options.TrackerType.Area))
      {
        Size size = new Size(rectangle.width, rectangle.height);
        Point leftTop = new Point(rectangle.left, rectangle.top);
        // The area covers the whole region, so leftTop and size repeat the rectangle's own bounds.
        return new _CartesianTrackArea(option as GrapeCity.DataVisualization.Options.ITrackAreaOption, leftTop, size, rectangle);
      };
      return null;
    }

  }

}
