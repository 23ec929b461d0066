/*
 * Draws a rectangle tracker on a Cartesian chart. draw paints the rectangle at _location with
 * _size in the track-area style, between beginTransform and restoreTransform. contains tests
 * points against the separate _region rectangle, so the painted box and the hit area can differ.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
public class _CartesianTrackArea:_TrackArea
{
readonly IPoint _location;
readonly ISize _size;
readonly IRectangle _region;
public _CartesianTrackArea(ITrackAreaOption option,IPoint location,ISize size,IRectangle region):base(option)
{_location = location;
this._size = size;
_region = region;}

public override void draw(IRender render)
{var option = this.option as ITrackAreaOption;
render.beginTransform();
_OptionUtility._applyTrackAreaStyleOption(render,option);
render.drawRect(_location.x,_location.y,_size.width,_size.height);
render.restoreTransform();}

public override bool contains(IPoint pt)
{return _region.contains(pt);}

}

}
