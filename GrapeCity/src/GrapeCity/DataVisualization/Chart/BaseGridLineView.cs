/*
 * Draws circular and polygonal grid lines around a shared center, each a ring at one radius for
 * one axis tick. _CircleGridLineView holds the center, radius and angle span and renders an arc.
 * _PolygonalGridLineView reuses those fields and joins points placed at each listed angle on the
 * same radius. Both build a visible shape, a wider hit-test shape and a draw routine. That routine
 * applies the default line style and then the option style inside a saved transform, grouped under
 * a major or minor CSS class.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
/// <summary>
/// Arc grid line covering _sweepAngle from _startAngle; these fields are fixed at construction and
/// shared with the polygonal subclass.
/// </summary>
public class _CircleGridLineView : _BaseGridLineView
{
    protected readonly IPoint _center;
    protected readonly double _radius;
    protected readonly double _startAngle;
    protected readonly double _sweepAngle;

    public _CircleGridLineView(IAxisView axisView, double tick, bool isMajor, IPoint center, double radius, double startAngle, double sweepAngle)
        : base(axisView, tick, isMajor)
    {
        _center = center;
        _radius = radius;
        _startAngle = startAngle;
        _sweepAngle = sweepAngle;
    }

    public override void _unvisualizeGridline(List<double> otherAxisLinePositions)
    {

    }

    protected override IShape _shape()
    {
        return new _ArcShape(_center, _radius, _radius, _width, _startAngle, _sweepAngle);
    }

    protected override _BaseShape _hitTestShape()
    {
        // The hit band is at least 5 units wide so thin lines stay easy to hit: with _width 2 the
        // donut spans _radius+2.5 to _radius-2.5, and with _width 8 it spans _radius+4 to
        // _radius-4.
        var delta = _width < 5 ? 5 : _width;
        return new _DonutShape(_center, _radius + (delta / 2), _radius - (delta / 2), _startAngle, _sweepAngle);
    }

    protected override void _drawView(IRender render, IRenderContext context)
    {
        string groupClassName;
        // The transform is restored at the end so style changes made here do not carry into later
        // views; the default style goes first so the option style can override it.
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

        render.drawGroup(groupClassName, null, null, (s) =>
        {
            // The current fill is saved, set to none so the donut is drawn as an outline only,
            // then put back after drawing.
            var fill = s.fill;
            _StyleUtility._applyFill(s, _CssColor.NoneColor());
            s.drawDonut(_center.x, _center.y, _radius, _radius, _startAngle, _sweepAngle, null, null);
            _StyleUtility._applyFill(s, fill);
        });
        render.restoreTransform();
    }
}

/// <summary>
/// Grid line drawn as a polygon whose corners sit at _radius along each angle in _angles, reusing
/// the center and radius from the circular base.
/// </summary>
public class _PolygonalGridLineView : _CircleGridLineView
{
    private readonly List<double> _angles;

    public _PolygonalGridLineView(IAxisView axisView, double tick, bool isMajor, IPoint center, double radius, double startAngle, double sweepAngle, List<double> angles)
        : base(axisView, tick, isMajor, center, radius, startAngle, sweepAngle)
    {
        _angles = angles;
    }

    /// <summary>
    /// Turns each angle into a point at cos and sin of the angle times _radius, offset by the
    /// center, in list order; a null list yields an empty list.
    /// </summary>
    private List<IPoint> _getPointList()
    {
        var radius = _radius;
        var list = _angles;
        var pointList = new List<IPoint>();
        if (list != null)
        {
            for (var i = 0; i < list.Count; i++)
            {
                var angle = list[i];
                var x = Math.cos(angle) * radius + _center.x;
                var y = Math.sin(angle) * radius + _center.y;
                pointList.push(new Point(x, y));
            }
        }
        return pointList;
    }

    protected override IShape _shape()
    {
        return new _PolygonalLineShape(_center, _radius, _angles, _width);
    }

    protected override _BaseShape _hitTestShape()
    {
        var delta = _width < 5 ? 5 : _width;
        var innerRadius = _radius - delta / 2;
        var outerRadius = _radius + delta / 2;
        var angleList = _angles;
        System.Func<double, double, IPoint> getPoint = (angle, radius) => new Point(Math.cos(angle) * radius + _center.x, Math.sin(angle) * radius + _center.y);
        // With two or fewer angles no band area can be formed, so an empty polygon is returned and
        // nothing can be hit.
        if (angleList.Count <= 2)
        {
            return new _PolygonShape(new List<IPoint>());
        }

        var points = new List<IPoint>();

        for (var i = 0; i < angleList.Count; i++)
        {
            var angle = angleList.get(i);
            // outer points
            points.push(getPoint(angle, outerRadius));
        }

        // Inner points are added in reverse so the outline runs along the outer ring and back
        // along the inner one, forming a single closed band; for angles a, b, c the order is outer
        // a, b, c, then inner c, b, a.
        for (var i = angleList.Count - 1; i >= 0; i--)
        {
            var angle = angleList.get(i);
            // inner points
            points.push(getPoint(angle, innerRadius));
        }

        return new _PolygonShape(points);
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

        // Points are computed before the group callback, so the lambda only splits them into
        // separate x and y arrays for drawLines.
        var pointList = _getPointList();
        render.drawGroup(groupClassName, null, null, (s) =>
        {
            var fill = s.fill;
            _StyleUtility._applyFill(s, _CssColor.NoneColor());
            s.drawLines(pointList.map(point => point.x), pointList.map(point => point.y), null, null);
            _StyleUtility._applyFill(s, fill);
        });
        render.restoreTransform();
    }
}
}
