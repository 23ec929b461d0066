/*
 * Draws a line tracker on a Cartesian chart. draw strokes the segment from _p1 to _p2 in the
 * track-line style. contains tests points against the _region rectangle, not the segment, so hit
 * testing does not depend on the line's thickness.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
public class _CartesianTrackLine:_TrackLine
{
readonly IPoint _p1;
readonly IPoint _p2;
readonly IRectangle _region;
public _CartesianTrackLine(ITrackLineOption option,IPoint p1,IPoint p2,IRectangle region):base(option)
{_p1 = p1;
_p2 = p2;
_region = region;}

public override void draw(IRender render)
{var option = this.option as ITrackLineOption;
render.beginTransform();
_OptionUtility._applyTrackLineStyleOption(render,option);
render.drawLine(_p1.x,_p1.y,_p2.x,_p2.y);
render.restoreTransform();}

public override bool contains(IPoint pt)
{return _region.contains(pt);}

}

}
