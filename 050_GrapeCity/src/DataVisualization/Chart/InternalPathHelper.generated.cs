/*
 * Tests whether a point hits a path, either inside its fill or within its stroke. Both public
 * entry points run containPath, which walks the command list and tracks the current point and the
 * start of the current subpath. For a fill, it sums signed crossings of a ray running from the
 * point toward +x into a winding number, and a nonzero sum is a hit. For a stroke, it returns as
 * soon as one segment's stroke band holds the point. Curve math goes through one shared Curve, and
 * root and extremum results land in two reused lists that each call overwrites.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PathUtil
    {
        /// <summary>
        /// Shared curve helper used for root finding, extrema, evaluation and point projection.
        /// </summary>
        private readonly Curve _curve;
        /// <summary>
        /// Scratch buffer for curve parameters. It has three slots because a cubic meets a
        /// horizontal line at most three times. windingArc also reuses the first two slots for the
        /// x offsets of its circle intersections.
        /// </summary>
        private readonly List<double> _roots;
        /// <summary>
        /// Scratch buffer for up to two parameters where a cubic's y turns around. cubicExtrema
        /// refills it inside windingCubic.
        /// </summary>
        private readonly List<double> _extrema;

        /// <summary>
        /// The -1 entries are only initial fillers; the lists are overwritten in place before they
        /// are read.
        /// </summary>
        public _PathUtil()
        {
            this._curve = new Curve();
            this._roots = new List<double> { -1, -1, -1 };
            this._extrema = new List<double> { -1, -1 };
        }

        /// <summary>
        /// Fill test under the nonzero rule. The line width is passed as 0 and is not read on the
        /// fill path.
        /// </summary>
        public bool contain(IPath path, double x, double y)
        {
            return this.containPath(path.commands, 0, false, x, y);
        }

        /// <summary>
        /// Stroke test: true when the point lies within the stroke of any segment. Only explicit
        /// close commands add a closing segment; open subpaths are not closed.
        /// </summary>
        public bool containStroke(IPath path, double lineWidth, double x, double y)
        {
            return this.containPath(path.commands, lineWidth, true, x, y);
        }

        /// <summary>
        /// Walks the commands once. xi, yi is the current point and x0, y0 is the start of the
        /// current subpath, which close commands and implicit closing use. For a stroke, the method
        /// returns true on the first hit; otherwise the winding stays 0 and the result is false.
        /// </summary>
        private bool containPath(List<IPathCommand> commands, double lineWidth, bool isStroke, double x, double y)
        {
            var winding = 0d;
            var xi = 0d;
            var yi = 0d;
            var x0 = 0d;
            var y0 = 0d;
            for (var i = 0; i < commands.Count; i++)
            {
                var command = commands[i];
                // A new move-to ends the previous subpath. For a fill, the implicit closing edge
                // from the current point back to that subpath's start is counted before the start
                // is replaced.
                if (command is IMoveToPathCommand && i > 0 && !isStroke)
                {
                    winding += this.windingLine(xi, yi, x0, y0, x, y);
                }
                // The first command seeds both the current point and the subpath start from its
                // end point, so a path that does not begin with a move-to still has an origin.
                if (i == 0)
                {
                    xi = _PathCommandUtility._getCommandEndPointXCoordinate(command, 0d).Value;
                    yi = _PathCommandUtility._getCommandEndPointYCoordinate(command, 0d).Value;
                    x0 = xi;
                    y0 = yi;
                }
                if (command is IMoveToPathCommand)
                {
                    var moveTo = command as IMoveToPathCommand;
                    x0 = moveTo.TargetX;
                    y0 = moveTo.TargetY;
                    xi = x0;
                    yi = y0;
                }
                else if (command is ILineToPathCommand)
                {
                    var lineTo = command as ILineToPathCommand;
                    if (isStroke)
                    {
                        if (this.containLineStroke(xi, yi, lineTo.TargetX, lineTo.TargetY, lineWidth, x, y))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        var lineWinding = this.windingLine(xi, yi, lineTo.TargetX, lineTo.TargetY, x, y);
                        // A NaN contribution is dropped. A positive infinity from windingLine,
                        // which marks a point exactly on the edge, is kept and makes the result
                        // nonzero.
                        winding += Functions.isNaN(lineWinding) ? 0 : lineWinding;
                    }
                    xi = lineTo.TargetX;
                    yi = lineTo.TargetY;
                }
                else if (command is ICurveToPathCommand)
                {
                    var curveTo = command as ICurveToPathCommand;
                    if (isStroke)
                    {
                        if (this.containCubicStroke(xi, yi, curveTo.cpx1, curveTo.cpy1, curveTo.cpx2, curveTo.cpy2, curveTo.x, curveTo.y, lineWidth, x, y))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        var cubicWinding = this.windingCubic(xi, yi, curveTo.cpx1, curveTo.cpy1, curveTo.cpx2, curveTo.cpy2, curveTo.x, curveTo.y, x, y);
                        winding += Functions.isNaN(cubicWinding) ? 0 : cubicWinding;
                    }
                    xi = curveTo.x;
                    yi = curveTo.y;
                }
                else if (command is IQuadraticCurveToPathCommand)
                {
                    var quadraticTo = command as IQuadraticCurveToPathCommand;
                    if (isStroke)
                    {
                        if (this.containQuadraticStroke(xi, yi, quadraticTo.ControlPointX, quadraticTo.ControlPointY, quadraticTo.EndPointX, quadraticTo.EndPointY, lineWidth, x, y))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        var quadraticWinding = this.windingQuadratic(xi, yi, quadraticTo.ControlPointX, quadraticTo.ControlPointY, quadraticTo.EndPointX, quadraticTo.EndPointY, x, y);
                        winding += Functions.isNaN(quadraticWinding) ? 0 : quadraticWinding;
                    }
                    xi = quadraticTo.EndPointX;
                    yi = quadraticTo.EndPointY;
                }
                else if (command is ISvgArcPathCommand)
                {
                    var svgArc = command as ISvgArcPathCommand;
                    // Converts the endpoint form into center form. The list holds the center, the
                    // corrected radii, the start angle, the sweep, the rotation and the sweep
                    // flag, in that order.
                    var center = this.svgArcToCenter(xi, yi, svgArc.rx, svgArc.ry, svgArc.rotation, (double)svgArc.largeArcFlag, (double)svgArc.sweepFlag, svgArc.x, svgArc.y);
                    var centerX = center[0];
                    var centerY = center[1];
                    var radiusX = center[2];
                    var radiusY = center[3];
                    var theta = center[4];
                    var deltaTheta = center[5];
                    // Sweep flag 1 means a positive sweep, so anticlockwise is 1 only when the
                    // flag is 0.
                    var anticlockwise = 1 - center[7];
                    var startX = Math.cos(theta) * radiusX + centerX;
                    var startY = Math.sin(theta) * radiusY + centerY;
                    // For a fill, a straight edge joins the current point to where the arc begins.
                    // An arc that is the first command instead starts the subpath at that point.
                    if (i > 0)
                    {
                        winding += isStroke ? 0 : this.windingLine(xi, yi, startX, startY, x, y);
                    }
                    else
                    {
                        x0 = startX;
                        y0 = startY;
                    }
                    // The ellipse is tested as a circle of radius ry by scaling the horizontal
                    // offset from the center by ry/rx. For example, center 0, rx 20, ry 10 and x
                    // 20 give scaledX 10, which lies on that circle.
                    var scaledX = (x - centerX) * radiusY / radiusX + centerX;
                    if (isStroke)
                    {
                        if (this.containArcStroke(centerX, centerY, radiusY, theta, theta + deltaTheta, anticlockwise == 1, lineWidth, scaledX, y))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        winding += this.windingArc(centerX, centerY, radiusY, theta, theta + deltaTheta, anticlockwise == 1, scaledX, y);
                    }
                    // The current point moves to the arc's end angle on the unscaled ellipse.
                    xi = Math.cos(theta + deltaTheta) * radiusX + centerX;
                    yi = Math.sin(theta + deltaTheta) * radiusY + centerY;
                }
                else if (command is ICanvasArcPathCommand)
                {
                    var canvasArc = command as ICanvasArcPathCommand;
                    var centerX = canvasArc.cx;
                    var centerY = canvasArc.cy;
                    var radiusX = canvasArc.rx;
                    var radiusY = canvasArc.ry;
                    var startAngle = canvasArc.startAngle;
                    var sweepAngle = canvasArc.sweepAngle;
                    var counterclockwise = canvasArc.counterclockwise;
                    var startX = Math.cos(startAngle) * radiusX + centerX;
                    var startY = Math.sin(startAngle) * radiusY + centerY;
                    if (i > 0)
                    {
                        winding += isStroke ? 0 : this.windingLine(xi, yi, startX, startY, x, y);
                    }
                    else
                    {
                        x0 = startX;
                        y0 = startY;
                    }
                    // As with SVG arcs, only the horizontal offset is scaled; y stays in the
                    // original frame.
                    var scaledX = (x - centerX) * radiusY / radiusX + centerX;
                    if (isStroke)
                    {
                        if (this.containArcStroke(centerX, centerY, radiusY, startAngle, startAngle + sweepAngle, counterclockwise == 1, lineWidth, scaledX, y))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        winding += this.windingArc(centerX, centerY, radiusY, startAngle, startAngle + sweepAngle, counterclockwise == 1, scaledX, y);
                    }
                    xi = Math.cos(startAngle + sweepAngle) * radiusX + centerX;
                    yi = Math.sin(startAngle + sweepAngle) * radiusY + centerY;
                }
                else if (command is IClosePathCommand)
                {
                    // Close draws the edge back to the subpath start, and then the current point
                    // returns there.
                    if (isStroke)
                    {
                        if (this.containLineStroke(xi, yi, x0, y0, lineWidth, x, y))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        winding += this.windingLine(xi, yi, x0, y0, x, y);
                    }
                    xi = x0;
                    yi = y0;
                }
            }
            // For a fill, this closes the last subpath unless it already ends at the start's
            // height, compared with pixel rounding. An edge with equal end heights adds no
            // crossing in windingLine anyway.
            if (!isStroke && !_NumberPixelRoundEqualityComparer._numberPixelRoundEqualityComparer._equalsWith(yi, y0))
            {
                var closingWinding = this.windingLine(xi, yi, x0, y0, x, y);
                winding += !Functions.isNaN(closingWinding) ? closingWinding : 0;
            }
            // Nonzero rule: any net crossing, or an infinity from an on-edge point, counts as
            // inside.
            return winding != 0;
        }

        /// <summary>
        /// Gives the signed crossing of the segment with the ray from (x, y) toward +x. The result
        /// is +1 when the segment runs toward smaller y and -1 toward larger y. It is half that
        /// when the ray passes exactly through an endpoint, so two joined segments add up to one
        /// crossing. For example, (10,0)→(10,20) with point (5,10) gives t 0.5 and crossX 10 &gt;
        /// 5, so -1.
        /// </summary>
        private double windingLine(double x0, double y0, double x1, double y1, double x, double y)
        {
            if (y > y0 && y > y1 || y < y0 && y < y1)
            {
                return 0;
            }
            // Horizontal segments never cross a horizontal ray, and returning here also avoids
            // dividing by zero below.
            if (y1 == y0)
            {
                return 0;
            }
            var direction = y1 < y0 ? 1d : -1d;
            var t = (y - y0) / (y1 - y0);
            if (t == 1 || t == 0)
            {
                direction = y1 < y0 ? 0.5 : -0.5;
            }
            var crossX = t * (x1 - x0) + x0;
            // The point lies exactly on the segment. Infinity makes the total winding nonzero, so
            // the boundary counts as a hit.
            if (crossX == x)
            {
                return double.PositiveInfinity;
            }
            return crossX > x ? direction : 0;
        }

        /// <summary>
        /// Wraps an angle into [0, _PI2). The C# remainder keeps the sign of the dividend, so
        /// negative results are shifted up by one period.
        /// </summary>
        private double normalizeRadian(double angle)
        {
            angle %= _Utility._PI2;
            if (angle < 0)
            {
                angle += _Utility._PI2;
            }
            return angle;
        }

        /// <summary>
        /// Tests a circular arc's stroke. First the point must lie in the radial band r ± lineWidth
        /// around the center; then its angle must fall inside the arc's angular range.
        /// </summary>
        private bool containArcStroke(double cx, double cy, double r, double startAngle, double endAngle, bool anticlockwise, double lineWidth, double x, double y)
        {
            if (lineWidth == 0)
            {
                return false;
            }
            var width = lineWidth;
            x -= cx;
            y -= cy;
            var distance = Math.sqrt(x * x + y * y);
            if (distance - width > r || distance + width < r)
            {
                return false;
            }
            // A sweep within 1e-4 of a multiple of _PI2 is a full circle, so the radial test alone
            // decides.
            if (Math.abs(startAngle - endAngle) % _Utility._PI2 < 1e-4)
            {
                return true;
            }
            // An anticlockwise arc covers the same points as the clockwise arc from its end to its
            // start. So the bounds are swapped, and both are wrapped into [0, _PI2).
            if (anticlockwise)
            {
                var start = startAngle;
                startAngle = this.normalizeRadian(endAngle);
                endAngle = this.normalizeRadian(start);
            }
            else
            {
                startAngle = this.normalizeRadian(startAngle);
                endAngle = this.normalizeRadian(endAngle);
            }
            // Makes the range increasing. For example, a start of 350° and an end of 10° become
            // 350° to 370°.
            if (startAngle > endAngle)
            {
                endAngle += _Utility._PI2;
            }
            var angle = Math.atan2(y, x);
            if (angle < 0)
            {
                angle += _Utility._PI2;
            }
            if (angle >= startAngle && angle <= endAngle)
            {
                return true;
            }
            // The range can run past _PI2, so the point's angle is also tried one period higher.
            // With the range 350°–370°, an angle of 5° matches as 365°.
            return angle + _Utility._PI2 >= startAngle && angle + _Utility._PI2 <= endAngle;
        }

        private bool containQuadraticStroke(double x0, double y0, double x1, double y1, double x2, double y2, double lineWidth, double x, double y)
        {
            if (lineWidth == 0)
            {
                return false;
            }
            var width = lineWidth;
            // Cheap rejection: the curve stays within the box of its control points. A point more
            // than lineWidth outside that box on any side cannot be hit.
            if (x > x2 + width && x > x0 + width && x > x1 + width || x < x2 - width && x < x0 - width && x < x1 - width || y > y1 + width && y > y0 + width && y > y2 + width || y < y1 - width && y < y0 - width && y < y2 - width)
            {
                return false;
            }
            // The result of quadraticProjectPoint, used here as the point's distance to the curve,
            // must be within half the line width.
            return this._curve.quadraticProjectPoint(x0, y0, x1, y1, x2, y2, x, y, null) <= width / 2;
        }

        private bool containCubicStroke(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3, double lineWidth, double x, double y)
        {
            if (lineWidth == 0)
            {
                return false;
            }
            var width = lineWidth;
            // Same box rejection as the quadratic case, over all four control points.
            if (x > x3 + width && x > x0 + width && x > x1 + width && x > x2 + width || x < x3 - width && x < x0 - width && x < x1 - width && x < x2 - width || y > y3 + width && y > y0 + width && y > y1 + width && y > y2 + width || y < y3 - width && y < y0 - width && y < y1 - width && y < y2 - width)
            {
                return false;
            }
            // The distance test against half the line width, using the cubic projection.
            return this._curve.cubicProjectPoint(x0, y0, x1, y1, x2, y2, x3, y3, x, y, null) <= width / 2;
        }

        private bool containLineStroke(double x0, double y0, double x1, double y1, double lineWidth, double x, double y)
        {
            if (lineWidth == 0)
            {
                return false;
            }
            var width = lineWidth;
            // Box rejection around the endpoints. It also limits the perpendicular test below,
            // which measures distance to the infinite line, to near the segment.
            if (y > y0 + width && y > y1 + width || y < y0 - width && y < y1 - width || x > x0 + width && x > x1 + width || x < x0 - width && x < x1 - width)
            {
                return false;
            }
            // A vertical segment has no slope, so only the horizontal offset is measured.
            if (x0 == x1)
            {
                return Math.abs(x - x0) <= width / 2;
            }
            // Writes the segment's line as y = slope·x + intercept; offset²/(slope²+1) is the
            // squared perpendicular distance. For example, (0,0)–(10,10) gives slope 1 and
            // intercept 0. Point (5,6) then gives offset -1 and squared distance 0.5, which is
            // within (2/2)² = 1 for width 2.
            var slope = (y0 - y1) / (x0 - x1);
            var intercept = (x0 * y1 - x1 * y0) / (x0 - x1);
            var offset = slope * x - y + intercept;
            return offset * offset / (slope * slope + 1) <= width / 2 * width / 2;
        }

        /// <summary>
        /// Puts the two cubic extremum parameters in ascending order, so windingCubic can split the
        /// curve into pieces in t order.
        /// </summary>
        private void swapExtrema()
        {
            var first = this._extrema[0];
            this._extrema[0] = this._extrema[1];
            this._extrema[1] = first;
        }

        /// <summary>
        /// Finds the winding of a cubic. cubicRootAt writes into _roots the parameters t where the
        /// curve's y equals y. Each root whose curve x is at or right of the point adds ±1, or ±0.5
        /// at t 0 or 1. The sign depends on whether the monotonic piece holding t runs toward
        /// smaller y.
        /// </summary>
        private double windingCubic(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3, double x, double y)
        {
            if (y > y0 && y > y1 && y > y2 && y > y3 || y < y0 && y < y1 && y < y2 && y < y3)
            {
                return 0;
            }
            var rootCount = this._curve.cubicRootAt(y0, y1, y2, y3, y, this._roots);
            if (rootCount == 0)
            {
                return 0;
            }
            var winding = 0d;
            // -1 marks the extrema as not yet computed. They are found at most once per call, and
            // only when some crossing lies right of the point.
            var extremaCount = -1d;
            var extremumY0 = 0d;
            var extremumY1 = 0d;
            for (var i = 0; i < rootCount; i++)
            {
                var t = this._roots[i];
                var weight = t == 0 || t == 1 ? 0.5 : 1d;
                if (this._curve.cubicAt(x0, x1, x2, x3, t) < x)
                {
                    continue;
                }
                if (extremaCount < 0)
                {
                    extremaCount = this._curve.cubicExtrema(y0, y1, y2, y3, this._extrema);
                    if (this._extrema[1] < this._extrema[0] && extremaCount > 1)
                    {
                        this.swapExtrema();
                    }
                    extremumY0 = this._curve.cubicAt(y0, y1, y2, y3, this._extrema[0]);
                    if (extremaCount > 1)
                    {
                        extremumY1 = this._curve.cubicAt(y0, y1, y2, y3, this._extrema[1]);
                    }
                }
                // With two extrema, the curve splits into three pieces: start to the first
                // extremum, to the second, then to the end. Each piece's sign compares its end y
                // to its start y, matching windingLine, where moving to smaller y counts +1.
                if (extremaCount == 2)
                {
                    if (t < this._extrema[0])
                    {
                        winding += extremumY0 < y0 ? weight : -weight;
                    }
                    else if (t < this._extrema[1])
                    {
                        winding += extremumY1 < extremumY0 ? weight : -weight;
                    }
                    else
                    {
                        winding += y3 < extremumY1 ? weight : -weight;
                    }
                }
                else
                {
                    // Otherwise only _extrema[0] splits the curve, into two pieces.
                    if (t < this._extrema[0])
                    {
                        winding += extremumY0 < y0 ? weight : -weight;
                    }
                    else
                    {
                        winding += y3 < extremumY0 ? weight : -weight;
                    }
                }
            }
            return winding;
        }

        private double windingQuadratic(double x0, double y0, double x1, double y1, double x2, double y2, double x, double y)
        {
            if (y > y0 && y > y1 && y > y2 || y < y0 && y < y1 && y < y2)
            {
                return 0;
            }
            var rootCount = this._curve.quadraticRootAt(y0, y1, y2, y, this._roots);
            if (rootCount == 0)
            {
                return 0;
            }
            // quadraticExtremum gives the parameter where y turns. Only a value inside [0, 1]
            // splits the curve into two pieces.
            var extremum = this._curve.quadraticExtremum(y0, y1, y2);
            if (extremum >= 0 && extremum <= 1)
            {
                var winding = 0d;
                var extremumY = this._curve.quadraticAt(y0, y1, y2, extremum);
                for (var i = 0; i < rootCount; i++)
                {
                    var weight = this._roots[i] == 0 || this._roots[i] == 1 ? 0.5 : 1d;
                    if (this._curve.quadraticAt(x0, x1, x2, this._roots[i]) < x)
                    {
                        continue;
                    }
                    if (this._roots[i] < extremum)
                    {
                        winding += extremumY < y0 ? weight : -weight;
                    }
                    else
                    {
                        winding += y2 < extremumY ? weight : -weight;
                    }
                }
                return winding;
            }
            // With no turning point in range, the curve is monotonic in y and crosses the ray at
            // most once. So only the first root is used, signed by the overall direction from y0
            // to y2.
            var rootWeight = this._roots[0] == 0 || this._roots[0] == 1 ? 0.5 : 1d;
            if (this._curve.quadraticAt(x0, x1, x2, this._roots[0]) < x)
            {
                return 0;
            }
            return y2 < y0 ? rootWeight : -rootWeight;
        }

        /// <summary>
        /// Counts crossings of the ray with a circular arc. _roots[0] and _roots[1] are reused to
        /// hold the x offsets, -halfChord and +halfChord, where the horizontal line through the
        /// point meets the circle.
        /// </summary>
        private double windingArc(double cx, double cy, double r, double startAngle, double endAngle, bool anticlockwise, double x, double y)
        {
            y -= cy;
            if (y > r || y < -r)
            {
                return 0;
            }
            var halfChord = Math.sqrt(r * r - y * y);
            this._roots[0] = -halfChord;
            this._roots[1] = halfChord;
            var diff = Math.abs(startAngle - endAngle);
            // A sweep under 1e-4 is treated as empty.
            if (diff < 1e-4)
            {
                return 0;
            }
            // A full turn adds ±1 whenever the point lies between the two intersections, that is,
            // inside the circle. The sign follows the arc direction.
            if (diff % _Utility._PI2 < 1e-4)
            {
                var direction = anticlockwise ? 1 : -1;
                if (x >= this._roots[0] + cx && x <= this._roots[1] + cx)
                {
                    return direction;
                }
                return 0;
            }
            // Same bound swapping and wrapping as containArcStroke, so the range is increasing.
            if (anticlockwise)
            {
                var start = startAngle;
                startAngle = this.normalizeRadian(endAngle);
                endAngle = this.normalizeRadian(start);
            }
            else
            {
                startAngle = this.normalizeRadian(startAngle);
                endAngle = this.normalizeRadian(endAngle);
            }
            if (startAngle > endAngle)
            {
                endAngle += _Utility._PI2;
            }
            var winding = 0d;
            for (var i = 0; i < 2; i++)
            {
                var rootX = this._roots[i];
                // Only intersections right of the point are crossings of the +x ray.
                if (rootX + cx > x)
                {
                    var angle = Math.atan2(y, rootX);
                    var dir = anticlockwise ? 1 : -1;
                    if (angle < 0)
                    {
                        angle = _Utility._PI2 + angle;
                    }
                    if (angle >= startAngle && angle <= endAngle || angle + _Utility._PI2 >= startAngle && angle + _Utility._PI2 <= endAngle)
                    {
                        // On the left half of the circle, between π/2 and 3π/2, the arc moves
                        // vertically the opposite way from the right half, so the sign flips.
                        if (angle > Math.PI / 2 && angle < Math.PI * 1.5)
                        {
                            dir = -dir;
                        }
                        winding += dir;
                    }
                }
            }
            return winding;
        }

        private double vectorMagnitude(List<double> vector)
        {
            return Math.sqrt(vector[0] * vector[0] + vector[1] * vector[1]);
        }

        /// <summary>
        /// Cosine of the angle between u and v: the dot product divided by the product of their
        /// lengths.
        /// </summary>
        private double vectorRatio(List<double> u, List<double> v)
        {
            return (u[0] * v[0] + u[1] * v[1]) / (this.vectorMagnitude(u) * this.vectorMagnitude(v));
        }

        /// <summary>
        /// Gives the signed angle from u to v. acos gives the size in [0, π], and the cross product
        /// sets the sign, negative when u0·v1 &lt; u1·v0. For example, u (1,0) and v (0,1) give
        /// +π/2.
        /// </summary>
        private double vectorAngle(List<double> u, List<double> v)
        {
            var sign = 0;
            if (u[0] * v[1] < u[1] * v[0])
            {
                sign = -1;
            }
            else
            {
                sign = 1;
            }
            return sign * Math.acos(this.vectorRatio(u, v));
        }

        /// <summary>
        /// Converts an SVG endpoint arc, from (x1, y1) to (x2, y2) with radii, a rotation in
        /// degrees and two flags, into center form. containPath reads indexes 0–5 and 7.
        /// </summary>
        private List<double> svgArcToCenter(double x1, double y1, double rx, double ry, double angle, double largeArcFlag, double sweepFlag, double x2, double y2)
        {
            var pi = Math.PI;
            var phi = angle * (pi / 180);
            // x1p and y1p are half the vector from the end to the start, rotated by -phi into the
            // ellipse's own axes.
            var x1p = Math.cos(phi) * (x1 - x2) / 2 + Math.sin(phi) * (y1 - y2) / 2;
            var y1p = -1 * Math.sin(phi) * (x1 - x2) / 2 + Math.cos(phi) * (y1 - y2) / 2;
            var lambda = x1p * x1p / (rx * rx) + y1p * y1p / (ry * ry);
            // A lambda above 1 means the radii are too small to reach both endpoints, so both are
            // scaled by sqrt(lambda) until they just fit. For example, lambda 4 doubles them.
            if (lambda > 1)
            {
                rx *= Math.sqrt(lambda);
                ry *= Math.sqrt(lambda);
            }
            int sign;
            // The flags pick one of the two possible centers: equal flags take the negative root.
            if (largeArcFlag == sweepFlag)
            {
                sign = -1;
            }
            else
            {
                sign = 1;
            }
            var factor = sign * Math.sqrt((rx * rx * (ry * ry) - rx * rx * (y1p * y1p) - ry * ry * (x1p * x1p)) / (rx * rx * (y1p * y1p) + ry * ry * (x1p * x1p)));
            // A slightly negative value under the root, from rounding after the radii are scaled
            // to fit, gives NaN. It is taken as zero, which puts the center at the endpoints'
            // midpoint.
            if (Functions.isNaN(factor))
            {
                factor = 0;
            }
            var cxp = factor * rx * y1p / ry;
            var cyp = factor * -ry * x1p / rx;
            // Rotates the center back by phi and shifts it onto the midpoint of the endpoints.
            var centerX = (x1 + x2) / 2 + Math.cos(phi) * cxp - Math.sin(phi) * cyp;
            var centerY = (y1 + y2) / 2 + Math.sin(phi) * cxp + Math.cos(phi) * cyp;
            var theta = this.vectorAngle(new List<double> { 1, 0 }, new List<double> { (x1p - cxp) / rx, (y1p - cyp) / ry });
            var u = new List<double> { (x1p - cxp) / rx, (y1p - cyp) / ry };
            var v = new List<double> { (-1 * x1p - cxp) / rx, (-1 * y1p - cyp) / ry };
            var deltaTheta = this.vectorAngle(u, v);
            // Rounding can push the cosine past ±1, where acos returns NaN, so those cases are
            // pinned to π and 0.
            if (this.vectorRatio(u, v) <= -1)
            {
                deltaTheta = pi;
            }
            if (this.vectorRatio(u, v) >= 1)
            {
                deltaTheta = 0;
            }
            // Forces the sweep's sign to follow sweepFlag by adding or removing one full turn: 0
            // gives a negative sweep and 1 a positive one.
            if (sweepFlag == 0 && deltaTheta > 0)
            {
                deltaTheta -= 2 * pi;
            }
            if (sweepFlag == 1 && deltaTheta < 0)
            {
                deltaTheta += 2 * pi;
            }
            return new List<double> { centerX, centerY, rx, ry, theta, deltaTheta, phi, sweepFlag };
        }
    }
}
