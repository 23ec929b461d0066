/*
 * Draws a donut-shaped tracker on a radial chart. draw renders the _area donut from its center,
 * outer and inner radius, start angle and sweep angle in the track-area style. contains tests
 * points against the separate _region donut through _ShapeUtil, so the painted and hit-tested
 * shapes can differ.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Chart
{
public class _RadialTrackArea:_TrackArea
{
readonly _DonutShape _area;
readonly _DonutShape _region;
public _RadialTrackArea(ITrackAreaOption option,_DonutShape area,_DonutShape region):base(option)
{this._region = region;
this._area = area;}

public override void draw(IRender render)
{var area = this._area;
var option = this.option as ITrackAreaOption;
render.beginTransform();
_OptionUtility._applyTrackAreaStyleOption(render,option);
render.drawDonut(area.center.x,area.center.y,area.radius,area.innerRadius,area.startAngle,area.sweepAngle);
render.restoreTransform();}

public override bool contains(IPoint point)
{return _ShapeUtil._shapeContainsPoint(_region,point);}

}

}
