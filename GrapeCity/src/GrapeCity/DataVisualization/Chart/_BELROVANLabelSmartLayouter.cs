using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANLabelSmartLayouter : IGCESLineSmartLayouter, IIFrameCallBack
    {
        private readonly IPlotView _plotView;
        private List<SmartLabelPack> _packs;
        private List<IPoint> _positions;
        private readonly IGCESDataLabelOption _option;
        private IRectangle _plotAreaRect;
        private IRectangle _lastPlotRect;
        private List<IShape> _shapes;
        private double _iteration;
        private bool _isRunning;
        private bool _isSettled;
        private double? _lastTime;
        private readonly double _interval;
        public _BELROVANLabelSmartLayouter(IPlotView plotView, IGCESDataLabelOption option)
        {
            this._shapes = new List<IShape>();
            this._iteration = 0;
            this._isRunning = false;
            this._isSettled = false;
            this._plotView = plotView;
            this._option = option;
            this._interval = 200;
        }
        public void Initialize(List<_BELROVANDataLabelFrame> labels, IRenderContext context)
        {
            this._packs = TypeScript.ArrayExtension.map<SmartLabelPack, _BELROVANDataLabelFrame>(labels, a => new SmartLabelPack(a));
            this._positions = TypeScript.ArrayExtension.map<IPoint, SmartLabelPack>(this._packs, a => a.position());
            this._plotAreaRect = context._innerPlotAreaRect;
            this._shapes = this.CollectShapes(this._plotView);
            this._iteration = 0;
            this._lastPlotRect = null;
            this._lastTime = null;
            this._isSettled = false;
        }
        public void _layout(ICallback draw, IRenderContext context)
        {
            IPlotView plotView = this._plotView;
            if (this._lastPlotRect == null || !this._lastPlotRect.equalsWith(plotView._rectangle()))
            {
                if (!this._lastTime.HasValue)
                {
                    this._lastTime = Date.now();
                }
                this._lastPlotRect = plotView._rectangle();
                if (!this._isRunning)
                {
                    this._isRunning = true;
                    IDvView dvView = plotView._getLayoutView()._getPlotAreaView()._getDvView();
                    IControl control = _DvViewUtility._control(dvView);
                    IRequestAnimationFrame timer = _SmartTimer._timer(dvView);
                    if (timer != null && control != null)
                    {
                        timer.requestAnimationFrame(this, control);
                    }
                    else
                    {
                        this._loop();
                    }
                }
            }
            bool checkAxisLabels = false;
            if (this._isSettled)
            {
                this._isSettled = false;
                checkAxisLabels = true;
            }
            IRectangle plotArea = this._plotAreaRect;
            foreach (SmartLabelPack pack in this._packs)
            {
                pack.hidden = false;
                if (!pack.visible)
                {
                    pack.hidden = true;
                    continue;
                }
                _RectangleShape shape = pack.shape();
                if (shape == null)
                {
                    continue;
                }
                bool hidden = false;
                IRectangle box = pack.box();
                if (box.left < plotArea.left ||
                  box.right > plotArea.right ||
                  box.top < plotArea.top ||
                  box.bottom > plotArea.bottom)
                {
                    hidden = true;
                }
                else if (checkAxisLabels)
                {
                    List<_RectangleShape> axisLabels = context._axisLabels;
                    if (axisLabels != null)
                    {
                        foreach (_RectangleShape axisLabel in axisLabels)
                        {
                            if (_ShapeUtil._whetherIntersect(axisLabel, shape))
                            {
                                hidden = true;
                                break;
                            }
                        }
                    }
                }
                pack.hidden = hidden;
            }
            foreach (SmartLabelPack pack in this._packs)
            {
                pack.update();
            }
            draw();
        }
        private void MarkSettled()
        {
            this._isSettled = true;
        }
        private bool IsSynchronous()
        {
            return false;
        }
        public void _loop()
        {
            if (!this._isRunning)
            {
                return;
            }
            IPlotView plotView = this._plotView;
            IDvView dvView = plotView._getLayoutView()._getPlotAreaView()._getDvView();
            IControl control = _DvViewUtility._control(dvView);
            IRequestAnimationFrame timer = _SmartTimer._timer(dvView);
            if (timer != null && control != null)
            {
                double now = Date.now();
                double lastTime = this._lastTime.HasValue ? this._lastTime.Value : 0;
                if (now - lastTime < this._interval)
                {
                    this._lastTime = now;
                    timer.setTimeOut(this._interval - (now - this._lastTime.Value) + 1, this.OnTimeout);
                    return;
                }
            }
            List<SmartLabelPack> packs = this._packs;
            List<IPoint> positions = this._positions;
            List<IShape> shapes = this._shapes;
            double maxIterations = Math.Min(15 * packs.Count, 70);
            if (this._iteration == 0)
            {
                _BELROVANSmartPreLayouter.hideSomeLabels(plotView, this._packs);
            }
            double remaining = 4;
            if (this.IsSynchronous() || timer == null || control == null)
            {
                remaining = maxIterations + 1;
            }
            while (remaining > 0)
            {
                this.ApplyShapeForces(packs, shapes);
                this.ApplyBoundaryForces(packs);
                if (this._option.connectingLine != null)
                {
                    this.ApplyConnectingLineForces(packs);
                }
                this.ApplyCollisionForces(packs);
                this.ApplyLineDirectionForces(packs, positions);
                bool settled = this.MoveLabels(packs);
                this.UpdateConnectingLines(this._packs);
                if (settled || this._iteration > maxIterations)
                {
                    this._isRunning = false;
                    this.MarkSettled();
                    break;
                }
                this._iteration++;
                remaining--;
            }
            if (timer != null && control != null)
            {
                timer.requestAnimationFrame(this, control);
            }
        }
        private void ApplyShapeForces(List<SmartLabelPack> packs, List<IShape> shapes)
        {
            for (int index = 0; index < packs.Count; index++)
            {
                SmartLabelPack pack = packs[index];
                if (!pack.visible || this.IsInsideOrCentered(pack))
                {
                    continue;
                }
                _RectangleShape labelShape = pack.shape();
                if (labelShape == null)
                {
                    continue;
                }
                labelShape = new _RectangleShape(labelShape.center.x, labelShape.center.y, labelShape.size.width - 1, labelShape.size.height - 1, labelShape.angle);
                foreach (IShape shape in shapes)
                {
                    Vector force = new Vector(0, 0);
                    if (shape is _BaseShape)
                    {
                        _RectangleShape rectangle = shape as _RectangleShape;
                        _DonutShape donut = shape as _DonutShape;
                        _PolygonShape polygon = shape as _PolygonShape;
                        if (rectangle != null)
                        {
                            if (_ShapeUtil._whetherIntersect(rectangle, labelShape))
                            {
                                double distance = _ShapeUtil.DisPointToPoint(labelShape.center, rectangle.center);
                                if (distance > 0)
                                {
                                    double overlap = _ShapeUtil.DisPointToPoint(labelShape.center, labelShape.leftBottom) + _ShapeUtil.DisPointToPoint(rectangle.center, rectangle.leftBottom) - distance;
                                    Vector push = Vector.pointSub(rectangle.center, labelShape.center).standard(overlap * 0.1);
                                    force.X += push.X;
                                    force.Y += push.Y;
                                }
                            }
                        }
                        else if (donut != null && donut.center != null)
                        {
                            foreach (IPoint point in this.GetKeyPoints(labelShape))
                            {
                                if (!_ShapeUtil._shapeContainsPoint(donut, point))
                                {
                                    continue;
                                }
                                double angle = Vector.angle(Vector.pointSub(donut.center, point), Vector.horizon());
                                double middleRadius = (donut.radius + donut.innerRadius) / 2;
                                IPoint ringPoint = new Point(donut.center.x + Math.cos(angle) * middleRadius, donut.center.y + Math.sin(angle) * middleRadius);
                                double distance = _ShapeUtil.DisPointToPoint(point, ringPoint);
                                if (distance > 0)
                                {
                                    double depth = donut.radius - donut.innerRadius - distance;
                                    Vector push = Vector.pointSub(ringPoint, labelShape.center).standard(depth * 0.1);
                                    force.X += push.X;
                                    force.Y += push.Y;
                                    break;
                                }
                            }
                        }
                        else if (polygon != null)
                        {
                            foreach (IPoint point in this.GetKeyPoints(labelShape))
                            {
                                if (!_ShapeUtil._shapeContainsPoint(polygon, point))
                                {
                                    continue;
                                }
                                List<IPoint> points = polygon.points;
                                List<double> xs = TypeScript.ArrayExtension.map<double, IPoint>(points, p => p.x);
                                IPoint center = _Util.CenterOfPolygon(xs, TypeScript.ArrayExtension.map<double, IPoint>(points, p => p.y));
                                double distance = _ShapeUtil.DisPointToPoint(point, center);
                                if (distance > 0)
                                {
                                    double strength = Math.Max(10 - distance, 1);
                                    Vector push = Vector.pointSub(center, labelShape.center).standard(strength * 0.1);
                                    force.X += push.X;
                                    force.Y += push.Y;
                                    break;
                                }
                            }
                        }
                    }
                    pack.velocity.X += force.X;
                    pack.velocity.Y += force.Y;
                }
            }
        }
        private void ApplyBoundaryForces(List<SmartLabelPack> packs)
        {
            IRectangle plotArea = this._plotAreaRect;
            double margin = 3;
            for (int index = 0; index < packs.Count; index++)
            {
                SmartLabelPack pack = packs[index];
                if (!pack.visible)
                {
                    continue;
                }
                IRectangle box = pack.box();
                if (box == null)
                {
                    continue;
                }
                Vector force = new Vector(0, 0);
                if (box.left - margin < plotArea.left)
                {
                    Vector push = Vector.horizon().scalar((plotArea.left - box.left + margin) * 0.05);
                    force.X += push.X;
                    force.Y += push.Y;
                }
                else if (box.right + margin > plotArea.right)
                {
                    Vector push = new Vector(-1, 0).scalar((box.right - plotArea.right + margin) * 0.05);
                    force.X += push.X;
                    force.Y += push.Y;
                }
                if (box.top - margin < plotArea.top)
                {
                    Vector push = new Vector(0, 1).scalar((plotArea.top - box.top + margin) * 0.05);
                    force.X += push.X;
                    force.Y += push.Y;
                }
                else if (box.bottom + margin > plotArea.bottom)
                {
                    Vector push = new Vector(0, -1).scalar((box.bottom - plotArea.bottom + margin) * 0.05);
                    force.X += push.X;
                    force.Y += push.Y;
                }
                pack.velocity.X += force.X;
                pack.velocity.Y += force.Y;
            }
        }
        private void ApplyConnectingLineForces(List<SmartLabelPack> packs)
        {
            for (int labelIndex = 0; labelIndex < packs.Count; labelIndex++)
            {
                if (!packs[labelIndex].visible)
                {
                    continue;
                }
                _RectangleShape labelShape = packs[labelIndex].shape();
                if (labelShape == null)
                {
                    continue;
                }
                IPoint labelCenter = labelShape.center;
                List<IPoint> keyPoints = this.GetKeyPoints(labelShape);
                double threshold = 15;
                for (int lineIndex = 0; lineIndex < packs.Count; lineIndex++)
                {
                    if (labelIndex == lineIndex || !packs[lineIndex].visible)
                    {
                        continue;
                    }
                    IPoint lineStart = packs[lineIndex].lineStart();
                    IPoint lineEnd = packs[lineIndex].position();
                    if (lineStart == null || lineEnd == null || lineStart.equalsWith(lineEnd))
                    {
                        continue;
                    }
                    Vector toLabel = Vector.pointSub(lineStart, labelCenter);
                    Vector line = Vector.pointSub(lineStart, lineEnd);
                    double minDistance = threshold;
                    foreach (IPoint keyPoint in keyPoints)
                    {
                        double distance = _ShapeUtil.DisPointToSegement(keyPoint, lineStart, lineEnd);
                        minDistance = Math.Min(minDistance, distance);
                    }
                    if (minDistance < threshold)
                    {
                        Vector push = Vector.getPerp(line, !(line.cross(toLabel) > 0)).standard((threshold - minDistance) * 0.075);
                        packs[labelIndex].velocity.X += push.X;
                        packs[labelIndex].velocity.Y += push.Y;
                    }
                }
            }
        }
        private void ApplyCollisionForces(List<SmartLabelPack> packs)
        {
            for (int first = 0; first < packs.Count; first++)
            {
                if (!packs[first].visible)
                {
                    continue;
                }
                _RectangleShape firstShape = packs[first].shape();
                if (firstShape == null)
                {
                    continue;
                }
                for (int second = first + 1; second < packs.Count; second++)
                {
                    if (!packs[second].visible)
                    {
                        continue;
                    }
                    _RectangleShape secondShape = packs[second].shape();
                    if (secondShape == null || !_ShapeUtil._whetherIntersect(firstShape, secondShape))
                    {
                        continue;
                    }
                    double distance = _ShapeUtil.DisPointToPoint(firstShape.center, secondShape.center);
                    if (!(distance > 0))
                    {
                        continue;
                    }
                    double overlap = _ShapeUtil.DisPointToPoint(firstShape.center, firstShape.leftBottom) + _ShapeUtil.DisPointToPoint(secondShape.center, secondShape.leftBottom) - distance;
                    Vector push = Vector.pointSub(firstShape.center, secondShape.center).standard(overlap * 0.05);
                    packs[first].velocity.X -= push.X;
                    packs[first].velocity.Y -= push.Y;
                    packs[second].velocity.X += push.X;
                    packs[second].velocity.Y += push.Y;
                }
            }
        }
        private void ApplyLineDirectionForces(List<SmartLabelPack> packs, List<IPoint> positions)
        {
            for (int index = 0; index < packs.Count; index++)
            {
                if (!packs[index].visible)
                {
                    continue;
                }
                IPoint position = packs[index].position();
                if (position == null)
                {
                    continue;
                }
                IPoint lineStart = packs[index].lineStart();
                IPoint original = positions[index];
                if (lineStart.equalsWith(position) || lineStart.equalsWith(original))
                {
                    continue;
                }
                Vector current = Vector.pointSub(lineStart, position).standard(1);
                Vector initial = Vector.pointSub(lineStart, original).standard(1);
                if (!(current.dot(initial) < 0.8))
                {
                    continue;
                }
                Vector push = Vector.pointSubByVector(current, initial).standard((1 - current.dot(initial)) * 0.15);
                packs[index].velocity.X += push.X;
                packs[index].velocity.Y += push.Y;
            }
        }
        private bool MoveLabels(List<SmartLabelPack> packs)
        {
            bool settled = true;
            foreach (SmartLabelPack pack in packs)
            {
                if (!pack.visible)
                {
                    continue;
                }
                double dx = Math.Min(pack.velocity.X * 1.2, 15);
                double dy = Math.Min(pack.velocity.Y * 1.2, 15);
                pack.translate(dx, dy);
                pack.velocity = pack.velocity.scalar(0.0075);
                settled = settled && this.IsSettled(pack);
            }
            return settled;
        }
        private void UpdateConnectingLines(List<SmartLabelPack> packs)
        {
            if (this._option.connectingLineType != ConnectingLineType.Auto)
            {
                return;
            }
            for (int index = 0; index < packs.Count; index++)
            {
                packs[index].label.showConnectingLine = false;
                IPoint position = packs[index].position();
                if (position != null && !position.equalsWith(this._positions[index]))
                {
                    packs[index].label.showConnectingLine = true;
                }
            }
        }
        private bool IsSettled(SmartLabelPack pack)
        {
            return pack.velocity.moudule() < 0.001;
        }
        private bool IsInsideOrCentered(SmartLabelPack pack)
        {
            if (pack.label.option.position == BELROVANPosition.Inside)
            {
                return true;
            }
            if (pack.label.option.xPlacement != DataLabelAxisPlacement.Center)
            {
                return false;
            }
            return pack.label.option.yPlacement == DataLabelAxisPlacement.Center;
        }
        private List<IPoint> GetKeyPoints(_RectangleShape rectangle)
        {
            IPoint leftTop = rectangle.leftTop;
            IPoint rightTop = rectangle.rightTop;
            IPoint rightBottom = rectangle.rightBottom;
            IPoint leftBottom = rectangle.leftBottom;
            return new List<IPoint>()
            {
                leftTop,
                new Point((leftTop.x + rightTop.x) / 2, (leftTop.y + rightTop.y) / 2),
                rightTop,
                new Point((rightTop.x + rightBottom.x) / 2, (rightTop.y + rightBottom.y) / 2),
                rightBottom,
                new Point((rightBottom.x + leftBottom.x) / 2, (rightBottom.y + leftBottom.y) / 2),
                leftBottom,
                new Point((leftTop.x + leftBottom.x) / 2, (leftTop.y + leftBottom.y) / 2)
            };
        }
        private List<IShape> CollectShapes(IPlotView plotView)
        {
            List<IShape> shapes = new List<IShape>();
            plotView._traversePointView<ITraverseContext>((pointView, traverseContext) =>
            {
                if (!pointView._isVisible())
                {
                    return;
                }
                IShape shape = pointView._shape();
                if (shape != null)
                {
                    shapes.Add(shape);
                }
            }, null);
            return shapes;
        }
        private void OnTimeout()
        {
            this._loop();
        }
    }
}
