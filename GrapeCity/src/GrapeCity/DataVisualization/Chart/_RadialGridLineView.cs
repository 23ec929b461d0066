/*
 * Draws a straight grid line from a start point to an end point for one tick of a radial axis,
 * grouped under a major or minor CSS class. Its hit test uses a rectangle centered on the
 * segment's midpoint. The rectangle is as long as the segment and at least 5 units thick, so thin
 * lines remain easy to hit.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
public class _RadialGridLineView : _BaseGridLineView
{
    private readonly IPoint _startPoint, _endPoint;
    private readonly double _angle;

    public _RadialGridLineView(IAxisView axisView, double tick, bool isMajor, IPoint startPoint, IPoint endPoint, double angle)
        : base(axisView, tick, isMajor)
    {
        _startPoint = startPoint;
        _endPoint = endPoint;
        _angle = angle;
    }

    public override void _unvisualizeGridline(List<double> otherAxisLinePositions)
    {
    }

    protected override IShape _shape()
    {
        return new _PolylineShape(new List<IPoint> { _startPoint, _endPoint }, _width);
    }

    protected override _BaseShape _hitTestShape()
    {
        // For start (0,0) and end (3,4), the center is (1.5,2) and the width is 5.
        var x = (_startPoint.x + _endPoint.x) / 2;
        var y = (_startPoint.y + _endPoint.y) / 2;
        // Despite its name, this value is passed as the rectangle's last argument and is the line
        // angle shifted back by 3π/2.
        var height = _angle - Math.PI * 3 / 2;
        var width = Math.sqrt(Math.pow(Math.abs(_startPoint.x - _endPoint.x), 2) + Math.pow(Math.abs(_startPoint.y - _endPoint.y), 2));
        var delta = _width < 5 ? 5 : _width;
        return new _RectangleShape(x, y, width, delta, height);
    }

    protected override void _drawView(IRender render, IRenderContext context)
    {
        string groupClassName;

        render.beginTransform();
        if (isMajor)
        {
            _StyleUtility._applyStyle(render, _defaultMajorGridStyle());
            _OptionUtility._applyLineStyleOption(render, _majorGridStyle());
            groupClassName = "gcdv-gridline-major";
        }
        else
        {
            _StyleUtility._applyStyle(render, _defaultMinorGridStyle());
            _OptionUtility._applyLineStyleOption(render, _minorGridStyle());
            groupClassName = "gcdv-gridline-minor";
        }

        // Unlike the circular grid lines, this draw does not clear the fill, because a single line
        // segment has no interior.
        render.drawGroup(groupClassName, null, null, (s) =>
        {
            s.drawLine(_startPoint.x, _startPoint.y, _endPoint.x, _endPoint.y, null, null);
        });
        render.restoreTransform();
    }
}
}
