/*
 * Moves data labels apart with an iterative force simulation, then hides labels that still fall
 * outside the plot area. _init wraps each label in a SmartLabelPack, records where each label
 * started, and collects the shapes of the visible data points. _layout starts the simulation when
 * the plot view rectangle has changed, applies visibility, updates the labels and invokes the draw
 * callback. _loop runs a few iterations per animation frame, or all of them in one call when no
 * timer or control is available. While running, _loop adds up pushes from data shapes, plot edges,
 * connecting lines, other labels and drift from the original direction into each label's velocity,
 * then moves the labels and damps their velocity.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using TSMath = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANLabelSmartLayouter : IGCESLineSmartLayouter, IIFrameCallBack
    {
        private readonly IPlotView plotView;
        /// <summary>
        /// Built in _init in the same order as the incoming frames; every per-index loop below
        /// relies on that order.
        /// </summary>
        private List<SmartLabelPack> labels;
        /// <summary>
        /// Starting position of each label, kept index-aligned with labels so that
        /// updateConnectingLines and the direction check can compare each label with where it
        /// began.
        /// </summary>
        private List<IPoint> originPositions;
        private readonly IGCESDataLabelOption option;
        private IRectangle plotRect;
        private IRectangle plotViewRect;
        /// <summary>
        /// Shapes of visible point views. Only rectangle, donut and polygon shapes produce a force;
        /// any other shape adds nothing.
        /// </summary>
        private List<IShape> shapes = new List<IShape>();
        /// <summary>
        /// Counts simulation iterations since _init. A value of 0 marks the first pass, and the
        /// count is compared with maxRepeat to end the run.
        /// </summary>
        private double repeatTime = 0;
        /// <summary>
        /// True while a simulation run is active. It stops _layout from starting a second run, and
        /// _loop returns at once when it is false.
        /// </summary>
        private bool looping = false;
        /// <summary>
        /// Set by stopRender when a run ends. The next _layout consumes it so that the axis-label
        /// overlap test runs only once after each run.
        /// </summary>
        private bool redrawing = false;
        /// <summary>
        /// Timestamp from Date.now, set on the first _layout after _init. It is used only by the
        /// 200 ms wait at the start of _loop.
        /// </summary>
        private double? lastDrawMS;
        private readonly double maxRepeatInterval;

        public _BELROVANLabelSmartLayouter(IPlotView plotView, IGCESDataLabelOption option)
        {
            this.plotView = plotView;
            this.option = option;
            // Minimum gap in milliseconds between the first layout and the first simulation step
            // when a timer is used.
            this.maxRepeatInterval = 200;
        }

        /// <summary>
        /// Resets all per-layout state for a new set of labels. looping is left as it is, so a run
        /// already in progress continues over the new label list instead of a second run starting.
        /// </summary>
        public void _init(List<_BELROVANDataLabelFrame> labels, IRenderContext context)
        {
            this.labels = ArrayExtension.map(labels, (c) => new SmartLabelPack(c));
            this.originPositions = ArrayExtension.map(this.labels, (c) => c.position());
            this.plotRect = context._innerPlotAreaRect;
            this.shapes = this.getShapes(this.plotView);

            this.repeatTime = 0;
            // Clearing the stored rectangle makes the next _layout treat the view as resized,
            // which starts a new run.
            this.plotViewRect = null;

            this.lastDrawMS = null;
            this.redrawing = false;
        }

        /// <summary>
        /// Runs on every layout pass. The simulation is started only when the plot view rectangle
        /// differs from the stored one; visibility is applied and draw is invoked every time.
        /// </summary>
        public void _layout(ICallback draw, IRenderContext context)
        {
            var plotView = this.plotView;
            if (this.plotViewRect == null || !this.plotViewRect.equalsWith(plotView._rectangle()))
            {
                if (!this.lastDrawMS.HasValue)
                {
                    this.lastDrawMS = Date.now();
                }
                this.plotViewRect = plotView._rectangle();
                // With a timer and control, the first step is deferred to an animation frame.
                // Without them, _loop runs synchronously inside this call, so the flag check below
                // can already see a finished run.
                if (!this.looping)
                {
                    this.looping = true;
                    IDvView dvView = plotView._getLayoutView()._getPlotAreaView()._getDvView();
                    IControl con = _DvViewUtility._control(dvView);
                    IRequestAnimationFrame timer = _SmartTimer._timer(dvView);
                    if (timer != null && con != null)
                    {
                        timer.requestAnimationFrame(this, con);
                    }
                    else
                    {
                        this._loop();
                    }
                }
            }

            var checkAxisLabels = false;
            // The axis-label test is costly, so it is done only on the first layout after a run
            // has ended.
            if (this.redrawing)
            {
                this.redrawing = false;
                checkAxisLabels = true;
            }

            var plotRect = this.plotRect;
            foreach (var label in this.labels)
            {
                label.hidden = false;
                // hidden is reset first so that a label hidden in an earlier pass can reappear.
                // Invisible labels stay hidden, and labels with no shape are left shown.
                if (!label.visible)
                {
                    label.hidden = true;
                    continue;
                }
                var shape = label.shape();
                if (shape == null)
                {
                    continue;
                }
                var hide = false;
                var rect = label.box();
                // Any edge outside the inner plot area hides the label. For example, a box whose
                // left edge is at 2 inside a plot whose left edge is at 5 is hidden.
                if (rect.left < plotRect.left || rect.right > plotRect.right || rect.top < plotRect.top || rect.bottom > plotRect.bottom)
                {
                    hide = true;
                }
                else if (checkAxisLabels)
                {
                    // Runs only for labels that fit inside the plot rectangle. The first
                    // intersecting axis label is enough to hide the label.
                    var axisLabels = context._axisLabels;
                    if (axisLabels != null)
                    {
                        foreach (var axisLabel in axisLabels)
                        {
                            if (_ShapeUtil._whetherIntersect(axisLabel, shape))
                            {
                                hide = true;
                                break;
                            }
                        }
                    }
                }
                label.hidden = hide;
            }

            // Applies the moved positions and the hidden flags before the caller's draw callback
            // renders them.
            foreach (var label in this.labels)
            {
                label.update();
            }
            draw.Invoke();
        }

        /// <summary>
        /// Only marks the run as finished. The axis-label check itself is done by the next _layout.
        /// </summary>
        private void stopRender()
        {
            this.redrawing = true;
        }

        /// <summary>
        /// Always false, so a run that has a timer and control advances four iterations per frame.
        /// </summary>
        private bool layoutAtOnce()
        {
            return false;
        }

        /// <summary>
        /// Advances the simulation. Each pass of the while loop sums every force into each label's
        /// velocity, then translates the labels and damps their velocity. The run ends when every
        /// visible label is still or when repeatTime exceeds maxRepeat.
        /// </summary>
        public void _loop()
        {
            if (!this.looping)
            {
                return;
            }
            var plotView = this.plotView;
            IDvView dvView = plotView._getLayoutView()._getPlotAreaView()._getDvView();
            var control = _DvViewUtility._control(dvView);
            var timer = _SmartTimer._timer(dvView);

            if (timer != null && control != null)
            {
                var now = Date.now();
                var last = this.lastDrawMS.HasValue ? this.lastDrawMS.Value : 0d;
                // With no lastDrawMS, last is 0, so no wait happens. The wait applies when this
                // runs within 200 ms of the first layout.
                if (now - last < this.maxRepeatInterval)
                {
                    this.lastDrawMS = now;
                    // Because lastDrawMS has just been set to now, the delay works out to 200 − 0
                    // + 1 = 201 ms, after which onTimeOut calls _loop again.
                    timer.setTimeOut(this.maxRepeatInterval - (now - this.lastDrawMS.Value) + 1d, new ICallback(this.onTimeOut));
                    return;
                }
            }

            var labels = this.labels;
            var originPositions = this.originPositions;
            var shapes = this.shapes;
            // The iteration cap grows with the label count up to 70. For example, 3 labels give 45
            // and 10 labels give 70.
            var maxRepeat = TSMath.min(15 * labels.Count, 70);

            // The pre-layouter is called only on the first pass of a run.
            if (this.repeatTime == 0d)
            {
                _BELROVANSmartPreLayouter.hideSomeLabels(plotView, this.labels);
            }

            double times = 4d;
            // Without a timer or control there is no next frame, so the whole run is attempted in
            // this one call with maxRepeat + 1 iterations.
            if (this.layoutAtOnce() || timer == null || control == null)
            {
                times = maxRepeat + 1d;
            }

            while (times > 0d)
            {
                for (var a = 0; a < labels.Count; a++)
                {
                    var aObj = ArrayExtension.get(labels, a);
                    if (!aObj.visible)
                    {
                        continue;
                    }
                    if (this.isCenterLabel(aObj))
                    {
                        continue;
                    }
                    var aShape = aObj.shape();
                    if (aShape == null)
                    {
                        continue;
                    }
                    // Data-shape tests use a copy of the label one unit narrower and one unit
                    // shorter. The label itself is not resized.
                    aShape = new _RectangleShape(aShape.center.x, aShape.center.y, aShape.size.width - 1d, aShape.size.height - 1d, aShape.angle);

                    // velocity is updated after each shape is tested, so pushes from several
                    // shapes add up.
                    foreach (var item in shapes)
                    {
                        var force = new Vector(0d, 0d);
                        if (item is _BaseShape)
                        {
                            if (item is _RectangleShape rectangle)
                            {
                                if (_ShapeUtil._whetherIntersect(rectangle, aShape))
                                {
                                    var dis = _ShapeUtil.DisPointToPoint(aShape.center, rectangle.center);
                                    if (dis > 0d)
                                    {
                                        // Overlap is the sum of both half-diagonals minus the
                                        // distance between the centers. For example, 10 + 5 − 12 =
                                        // 3, which gives a push of 0.3 along the line joining the
                                        // centers.
                                        var overlap = _ShapeUtil.DisPointToPoint(aShape.center, aShape.leftBottom) + _ShapeUtil.DisPointToPoint(rectangle.center, rectangle.leftBottom) - dis;
                                        var push = Vector.pointSub(rectangle.center, aShape.center).standard(overlap * 0.1);
                                        force.x += push.x;
                                        force.y += push.y;
                                    }
                                }
                            }
                            else if (item is _DonutShape donut && donut.center != null)
                            {
                                // Only the first sample point that lies inside the ring and is not
                                // on its middle circle produces a push; break skips the rest.
                                foreach (var vertex in this.arrayPosition(aShape))
                                {
                                    if (!_ShapeUtil._shapeContainsPoint(donut, vertex))
                                    {
                                        continue;
                                    }
                                    var angle = Vector.angle(Vector.pointSub(donut.center, vertex), Vector.horizon());
                                    // The point on the middle circle at the sample point's angle
                                    // is the reference. For a radius of 100 and an inner radius of
                                    // 60, the middle radius is 80.
                                    var middleRadius = (donut.radius + donut.innerRadius) / 2d;
                                    var middlePoint = new Point(donut.center.x + TSMath.cos(angle) * middleRadius, donut.center.y + TSMath.sin(angle) * middleRadius);
                                    var dis = _ShapeUtil.DisPointToPoint(vertex, middlePoint);
                                    if (dis > 0d)
                                    {
                                        // Ring thickness minus the distance to the middle circle.
                                        // For the ring above, a sample point 10 away gives 40 − 10
                                        // = 30, so the push is 3.
                                        var depth = donut.radius - donut.innerRadius - dis;
                                        var push = Vector.pointSub(middlePoint, aShape.center).standard(depth * 0.1);
                                        force.x += push.x;
                                        force.y += push.y;
                                        break;
                                    }
                                }
                            }
                            else if (item is _PolygonShape polygon)
                            {
                                foreach (var vertex in this.arrayPosition(aShape))
                                {
                                    if (!_ShapeUtil._shapeContainsPoint(polygon, vertex))
                                    {
                                        continue;
                                    }
                                    var points = polygon.points;
                                    // The polygon centre is recomputed for every contained sample
                                    // point. The push is taken between that centre and the label
                                    // centre.
                                    var center = _Util.CenterOfPolygon(ArrayExtension.map(points, c => c.x), ArrayExtension.map(points, c => c.y));
                                    var dis = _ShapeUtil.DisPointToPoint(vertex, center);
                                    if (dis > 0d)
                                    {
                                        // Closer sample points push harder, with a floor of 1. A
                                        // distance of 4 gives 6, so the push is 0.6; a distance of
                                        // 20 or more gives 1, so the push is 0.1.
                                        var strength = TSMath.max(10d - dis, 1d);
                                        var push = Vector.pointSub(center, aShape.center).standard(strength * 0.1);
                                        force.x += push.x;
                                        force.y += push.y;
                                        break;
                                    }
                                }
                            }
                        }
                        aObj.velocity.x += force.x;
                        aObj.velocity.y += force.y;
                    }
                }

                var plotRect = this.plotRect;
                // Labels closer than 3 units to an edge are pushed inward. Left is checked before
                // right and top before bottom, so only one horizontal and one vertical push apply
                // per label.
                var padding = 3d;
                for (var b = 0; b < labels.Count; b++)
                {
                    var bObj = ArrayExtension.get(labels, b);
                    if (!bObj.visible)
                    {
                        continue;
                    }
                    var bRect = bObj.box();
                    if (bRect == null)
                    {
                        continue;
                    }
                    var force = new Vector(0d, 0d);
                    // The push grows with how far the box is past the padded edge. For example,
                    // with the plot left edge at 0 and the box left edge at 1, the push is (0 − 1
                    // + 3) × 0.05 = 0.1.
                    if (bRect.left - padding < plotRect.left)
                    {
                        var push = Vector.horizon().scalar((plotRect.left - bRect.left + padding) * 0.05);
                        force.x += push.x;
                        force.y += push.y;
                    }
                    else if (bRect.right + padding > plotRect.right)
                    {
                        var push = new Vector(-1d, 0d).scalar((bRect.right - plotRect.right + padding) * 0.05);
                        force.x += push.x;
                        force.y += push.y;
                    }
                    // Vertical handling mirrors the horizontal case, using (0, 1) for the top edge
                    // and (0, −1) for the bottom edge.
                    if (bRect.top - padding < plotRect.top)
                    {
                        var push = new Vector(0d, 1d).scalar((plotRect.top - bRect.top + padding) * 0.05);
                        force.x += push.x;
                        force.y += push.y;
                    }
                    else if (bRect.bottom + padding > plotRect.bottom)
                    {
                        var push = new Vector(0d, -1d).scalar((bRect.bottom - plotRect.bottom + padding) * 0.05);
                        force.x += push.x;
                        force.y += push.y;
                    }
                    bObj.velocity.x += force.x;
                    bObj.velocity.y += force.y;
                }

                // The line-avoidance pass runs only when a connecting line option is set.
                if (this.option.connectingLine != null)
                {
                    for (var i = 0; i < labels.Count; i++)
                    {
                        var anObj = ArrayExtension.get(labels, i);
                        if (!anObj.visible)
                        {
                            continue;
                        }
                        var anShape = anObj.shape();
                        if (anShape == null)
                        {
                            continue;
                        }
                        var anCenter = anShape.center;
                        var vertices = this.arrayPosition(anShape);
                        // Distances at or beyond 15 units from another label's line produce no
                        // push. minDistance starts at 15, so only closer sample points count.
                        var safeDistance = 15d;
                        for (var j = 0; j < labels.Count; j++)
                        {
                            if (i == j)
                            {
                                continue;
                            }
                            var other = ArrayExtension.get(labels, j);
                            if (!other.visible)
                            {
                                continue;
                            }
                            var lineStart = other.lineStart();
                            var lineEnd = other.position();
                            if (lineStart == null || lineEnd == null)
                            {
                                continue;
                            }
                            // A zero-length line has no direction to push across, so it is
                            // skipped.
                            if (lineStart.equalsWith(lineEnd))
                            {
                                continue;
                            }
                            var toCenter = Vector.pointSub(lineStart, anCenter);
                            var lineDirection = Vector.pointSub(lineStart, lineEnd);
                            var minDistance = safeDistance;
                            foreach (var vertex in vertices)
                            {
                                var dis = _ShapeUtil.DisPointToSegement(vertex, lineStart, lineEnd);
                                minDistance = TSMath.min(minDistance, dis);
                            }
                            if (minDistance < safeDistance)
                            {
                                // The perpendicular side is chosen from the sign of the cross
                                // product of the line direction and the vector to this label's
                                // centre. A closest sample point 5 units away gives (15 − 5) ×
                                // 0.075 = 0.75.
                                var push = Vector.getPerp(lineDirection, !(lineDirection.cross(toCenter) > 0d)).standard((safeDistance - minDistance) * 0.075);
                                anObj.velocity.x += push.x;
                                anObj.velocity.y += push.y;
                            }
                        }
                    }
                }

                // Each unordered pair is tested once, and both labels receive equal and opposite
                // pushes. Labels with identical centres are skipped because there is no direction
                // between them.
                for (var first = 0; first < labels.Count; first++)
                {
                    var firstObj = ArrayExtension.get(labels, first);
                    if (!firstObj.visible)
                    {
                        continue;
                    }
                    var firstShape = firstObj.shape();
                    if (firstShape == null)
                    {
                        continue;
                    }
                    for (var second = first + 1; second < labels.Count; second++)
                    {
                        var secondObj = ArrayExtension.get(labels, second);
                        if (!secondObj.visible)
                        {
                            continue;
                        }
                        var secondShape = secondObj.shape();
                        if (secondShape == null)
                        {
                            continue;
                        }
                        if (!_ShapeUtil._whetherIntersect(firstShape, secondShape))
                        {
                            continue;
                        }
                        var dis = _ShapeUtil.DisPointToPoint(firstShape.center, secondShape.center);
                        if (!(dis > 0d))
                        {
                            continue;
                        }
                        // Overlap uses the same half-diagonal rule as the data-shape test, but
                        // with half the factor. An overlap of 3 gives a push of 0.15 to each
                        // label.
                        var overlap = _ShapeUtil.DisPointToPoint(firstShape.center, firstShape.leftBottom) + _ShapeUtil.DisPointToPoint(secondShape.center, secondShape.leftBottom) - dis;
                        var push = Vector.pointSub(firstShape.center, secondShape.center).standard(overlap * 0.05);
                        firstObj.velocity.x -= push.x;
                        firstObj.velocity.y -= push.y;
                        secondObj.velocity.x += push.x;
                        secondObj.velocity.y += push.y;
                    }
                }

                // Pulls each label back toward the side of its line start it began on, so that
                // moving it does not swing its connecting line far around.
                for (var idx = 0; idx < labels.Count; idx++)
                {
                    var label = ArrayExtension.get(labels, idx);
                    if (!label.visible)
                    {
                        continue;
                    }
                    var position = label.position();
                    if (position == null)
                    {
                        continue;
                    }
                    var lineStart = label.lineStart();
                    var origin = ArrayExtension.get(originPositions, idx);
                    // When the position or the origin coincides with the line start, there is no
                    // direction to compare, so the label is skipped.
                    if (lineStart.equalsWith(position))
                    {
                        continue;
                    }
                    if (lineStart.equalsWith(origin))
                    {
                        continue;
                    }
                    var current = Vector.pointSub(lineStart, position).standard(1d);
                    var original = Vector.pointSub(lineStart, origin).standard(1d);
                    // A dot product below 0.8 means the unit directions differ by more than about
                    // 37 degrees. A dot product of 0.5 gives a push of (1 − 0.5) × 0.15 = 0.075.
                    if (current.dot(original) < 0.8)
                    {
                        var push = Vector.pointSubByVector(current, original).standard((1d - current.dot(original)) * 0.15);
                        label.velocity.x += push.x;
                        label.velocity.y += push.y;
                    }
                }

                var allStill = true;
                foreach (SmartLabelPack obj in labels)
                {
                    if (!obj.visible)
                    {
                        continue;
                    }
                    // The step is 1.2 times the velocity. Math.min caps only from above, so a
                    // positive component is limited to 15 and a negative one is not limited.
                    var evt = TSMath.min(obj.velocity.x * 1.2, 15d);
                    var exp = TSMath.min(obj.velocity.y * 1.2, 15d);
                    obj.translate(evt, exp);
                    // The velocity is multiplied by 0.0075, so almost all momentum is dropped. A
                    // velocity of 2 becomes 0.015 for the next iteration.
                    var force = 0.0075;
                    obj.velocity = obj.velocity.scalar(force);
                    // Because of &&, once one label is still moving, later labels are not tested.
                    // The method has no side effects, so the result is the same.
                    allStill = allStill && this.hideDiedLabel(obj);
                }
                // Connecting line flags are refreshed every iteration so that they follow the
                // labels as they move.
                this.updateConnectingLines(this.labels);

                // With a cap of 70 and four iterations per frame, a run that never settles stops
                // on its 72nd iteration, in the 18th frame.
                if (allStill || this.repeatTime > maxRepeat)
                {
                    this.looping = false;
                    this.stopRender();
                    break;
                }
                this.repeatTime++;
                times--;
            }

            // A frame is requested even after the run has stopped; since looping is then false, a
            // call to _loop returns at once.
            if (timer != null && control != null)
            {
                timer.requestAnimationFrame(this, control);
            }
        }

        /// <summary>
        /// Works only in Auto line mode. A label gets a connecting line exactly when its position
        /// differs from its recorded origin.
        /// </summary>
        private void updateConnectingLines(List<SmartLabelPack> labels)
        {
            if (this.option.connectingLineType != ConnectingLineType.Auto)
            {
                return;
            }
            for (var index = 0; index < labels.Count; index++)
            {
                var label = ArrayExtension.get(labels, index);
                label.label.showConnectingLine = false;
                var position = label.position();
                if (position != null && !position.equalsWith(ArrayExtension.get(this.originPositions, index)))
                {
                    label.label.showConnectingLine = true;
                }
            }
        }

        /// <summary>
        /// Checks whether a label has come to rest: true when the value returned by moudule() for
        /// the damped velocity is below 0.001. It hides nothing itself.
        /// </summary>
        private bool hideDiedLabel(SmartLabelPack a)
        {
            return a.velocity.moudule() < 0.001;
        }

        /// <summary>
        /// Inside labels and labels centred on both axes skip the data-shape pushes. Edge, line,
        /// pair and direction pushes still apply to them.
        /// </summary>
        private bool isCenterLabel(SmartLabelPack a)
        {
            if (a.label.option.position == BELROVANPosition.Inside)
            {
                return true;
            }
            return a.label.option.xPlacement == DataLabelAxisPlacement.Center && a.label.option.yPlacement == DataLabelAxisPlacement.Center;
        }

        /// <summary>
        /// Returns eight sample points: the four corners and the four edge midpoints, going round
        /// from the left-top corner through the top, right, bottom and left edges.
        /// </summary>
        private List<IPoint> arrayPosition(_RectangleShape a)
        {
            var e = a.leftTop;
            var f = a.rightTop;
            var g = a.rightBottom;
            var h = a.leftBottom;
            return new List<IPoint>() { e, new Point((e.x + f.x) / 2d, (e.y + f.y) / 2d), f, new Point((f.x + g.x) / 2d, (f.y + g.y) / 2d), g, new Point((g.x + h.x) / 2d, (g.y + h.y) / 2d), h, new Point((e.x + h.x) / 2d, (e.y + h.y) / 2d) };
        }

        /// <summary>
        /// Collects the shapes of point views whose _isVisible is true, skipping null shapes. The
        /// traversal is given a null context.
        /// </summary>
        private List<IShape> getShapes(IPlotView plotView)
        {
            var result = new List<IShape>();
            plotView._traversePointView<ITraverseContext>(new ITraverseViewCallBack<IPointView, ITraverseContext>((pointView, traverseContext) =>
            {
                if (!pointView._isVisible())
                {
                    return;
                }
                var shape = pointView._shape();
                if (shape != null)
                {
                    ArrayExtension.push(result, new IShape[] { shape });
                }
            }), null);
            return result;
        }

        /// <summary>
        /// Timer callback for the 201 ms wait; it re-enters _loop, which then finds 200 ms have
        /// passed.
        /// </summary>
        private void onTimeOut()
        {
            this._loop();
        }
    }
}
