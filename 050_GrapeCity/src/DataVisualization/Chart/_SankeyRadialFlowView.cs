/*
 * Draws one flow of a radial Sankey chart as a band running from a source node to a target node in
 * polar space. A layouter built from the two nodes supplies the band's start and end polar
 * coordinates and its angular width. Each layout pass refreshes these values, and the lazy
 * properties compute them on first read if layout has not run yet. Drawing, the layout shape and
 * the adorner points all rebuild the same four corners: start and end, each at its radian plus or
 * minus half the width. The coordinate system view then turns those corners into screen points.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyRadialFlowView : _SankeyFlowView, ISankeyRadialFlowView
    {
        /// <summary>
        /// Cached start of the band; null until layout or the first read of _start fills it.
        /// </summary>
        private IPolarCoordinateValue _startCoordinate;

        private IPolarCoordinateValue _endCoordinate;

        /// <summary>
        /// Nullable so that a width of zero can be told apart from a width that has not been
        /// computed yet.
        /// </summary>
        private double? _curveWidth;

        private readonly ISankeyRadialFlowViewLayouter _layouter;

        private ISankeyRadialNodeView _sourceNode;

        private ISankeyRadialNodeView _targetNode;

        public _SankeyRadialFlowView(ISankeyRadialPlotView plotView, ISankeyFlowDataModel data, ISankeyRadialNodeView source, ISankeyRadialNodeView target, IPointStyleBuilder pointStyleBuilder) : base(plotView, data, pointStyleBuilder)
        {
            _source = source;
            _target = target;
            // The layouter is tied to this source and target pair for the whole life of the view.
            this._layouter = new _SankeyRadialFlowViewLayouter(source, target);
        }

        /// <summary>
        /// Returns the four band corners as screen points, in this order: start low, start high,
        /// end low, end high. Each is offset from the centre radian by half of _curveWidthInRadian.
        /// </summary>
        protected override List<IPoint> _createAdornerLocations()
        {
            IPolarCoordinateValue polarCoordinateValue = new _PolarCoordinateValue(_start._radius, _start._radian - _curveWidthInRadian / 2.0);
            IPolarCoordinateValue polarCoordinateValue2 = new _PolarCoordinateValue(_start._radius, _start._radian + _curveWidthInRadian / 2.0);
            IPolarCoordinateValue polarCoordinateValue3 = new _PolarCoordinateValue(_end._radius, _end._radian - _curveWidthInRadian / 2.0);
            IPolarCoordinateValue polarCoordinateValue4 = new _PolarCoordinateValue(_end._radius, _end._radian + _curveWidthInRadian / 2.0);
            ISankeyRadialCoordinateSystemView sankeyRadialCoordinateSystemView = _sankeyPlotView()._sankeyCoordinateSystemView();
            IPoint item = sankeyRadialCoordinateSystemView._toPoint(polarCoordinateValue);
            IPoint item2 = sankeyRadialCoordinateSystemView._toPoint(polarCoordinateValue2);
            IPoint item3 = sankeyRadialCoordinateSystemView._toPoint(polarCoordinateValue3);
            IPoint item4 = sankeyRadialCoordinateSystemView._toPoint(polarCoordinateValue4);
            List<IPoint> result = new List<IPoint>();
            result.push(item);
            result.push(item2);
            result.push(item3);
            result.push(item4);
            return result;
        }

        public override void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Replaces every cached value on each layout pass, so later reads of _start, _end and
            // _curveWidthInRadian see the current node positions and not values left over from an
            // earlier layout.
            _startCoordinate = this._layouter._getStartCoordinateValue(this);
            _endCoordinate = this._layouter._getEndCoordinateValue(this);
            _curveWidth = this._layouter._getCurveWidthInRadian(this);
            _afterShapeChanged();
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // Nothing is drawn until the coordinate centre and both node locations exist, because
            // the polar-to-point conversion needs them.
            if (_sankeyPlotView()._sankeyCoordinateSystemView()._getCenter() == null)
            {
                return;
            }
            if (_source._getLocation() == null)
            {
                return;
            }
            if (_target._getLocation() == null)
            {
                return;
            }
            // The transform is opened before the style is applied and restored after drawing, so
            // the style stays limited to this flow.
            render.beginTransform();
            IStyle style = _calculateStyle(context);
            _StyleUtility._applyStyle(render, style);
            ISankeyRadialPlotView sankeyRadialPlotView = _sankeyPlotView();
            IPolarCoordinateValue polarCoordinateValue = new _PolarCoordinateValue(_start._radius, _start._radian - _curveWidthInRadian / 2.0);
            IPolarCoordinateValue polarCoordinateValue2 = new _PolarCoordinateValue(_start._radius, _start._radian + _curveWidthInRadian / 2.0);
            IPolarCoordinateValue polarCoordinateValue3 = new _PolarCoordinateValue(_end._radius, _end._radian - _curveWidthInRadian / 2.0);
            IPolarCoordinateValue polarCoordinateValue4 = new _PolarCoordinateValue(_end._radius, _end._radian + _curveWidthInRadian / 2.0);
            // The path is stored in the inherited _flowPath field, so it reflects the last draw.
            _flowPath = this._buildFlowPath(sankeyRadialPlotView, polarCoordinateValue, polarCoordinateValue2, polarCoordinateValue3, polarCoordinateValue4);
            bool flag = this._isSameEnds(polarCoordinateValue, polarCoordinateValue2, polarCoordinateValue3, polarCoordinateValue4);
            // When the start corners equal the end corners, the path uses nonzero fill. In every
            // other case it uses even-odd fill.
            PathFillType pathFillType = flag ? PathFillType.Nonzero : PathFillType.Evenodd;
            render.drawPath(_flowPath, pathFillType, LineCap.Butt, LineJoin.Miter, null, null);
            render.restoreTransform();
        }

        /// <summary>
        /// Works on a clone so the caller's coordinate is not changed. Its radius shrinks by the
        /// fraction b: radius 100 with b 0.25 gives 75, and b 1 gives 0.
        /// </summary>
        private IPolarCoordinateValue _shrinkRadius(IPolarCoordinateValue a, double b)
        {
            IPolarCoordinateValue result = a.clone();
            result._radius -= result._radius * b;
            return result;
        }

        /// <summary>
        /// Brings an angle into the range 0 to π. It first adds or subtracts 2π, recursively, until
        /// the angle lies in [0, 2π), then folds values above π. For example, 5π/3 becomes π/3 and
        /// −π/2 becomes 3π/2 and then π/2.
        /// </summary>
        private double _angleDistance(double a)
        {
            if (a >= _Utility._PI2)
            {
                return this._angleDistance(a - _Utility._PI2);
            }
            if (a < 0.0)
            {
                return this._angleDistance(a + _Utility._PI2);
            }
            if (a > Math.PI)
            {
                return _Utility._PI2 - a;
            }
            return a;
        }

        /// <summary>
        /// True only when both pairs match: a with c, and b with d, which means the start edge and
        /// the end edge are the same.
        /// </summary>
        private bool _isSameEnds(IPolarCoordinateValue a, IPolarCoordinateValue b, IPolarCoordinateValue c, IPolarCoordinateValue d)
        {
            if (!a.equalsWith(c))
            {
                return false;
            }
            if (!b.equalsWith(d))
            {
                return false;
            }
            return true;
        }

        public ISankeyRadialNodeView _source
        {
            get
            {
                return this._sourceNode;
            }
            private set
            {
                this._sourceNode = value;
            }
        }

        public ISankeyRadialNodeView _target
        {
            get
            {
                return this._targetNode;
            }
            private set
            {
                this._targetNode = value;
            }
        }

        /// <summary>
        /// Filled lazily, so code that reads it before _layout runs still gets a value from the
        /// layouter.
        /// </summary>
        public IPolarCoordinateValue _start
        {
            get
            {
                if (this._startCoordinate == null)
                {
                    this._startCoordinate = this._layouter._getStartCoordinateValue(this);
                }
                return this._startCoordinate;
            }
        }

        public IPolarCoordinateValue _end
        {
            get
            {
                if (this._endCoordinate == null)
                {
                    this._endCoordinate = this._layouter._getEndCoordinateValue(this);
                }
                return this._endCoordinate;
            }
        }

        /// <summary>
        /// Angular width of the band in radians. It is split evenly on both sides of the start and
        /// end radians.
        /// </summary>
        public double _curveWidthInRadian
        {
            get
            {
                if (!this._curveWidth.HasValue)
                {
                    this._curveWidth = this._layouter._getCurveWidthInRadian(this);
                }
                return this._curveWidth.Value;
            }
        }

        public ISankeyRadialPlotView _sankeyPlotView()
        {
            // The `as` cast gives null when the owner is not a radial plot view, and callers then
            // dereference that null.
            return this._ownerView as ISankeyRadialPlotView;
        }

        /// <summary>
        /// Builds the same path as _drawView without storing it and returns its bounding box as an
        /// unrotated rectangle centred on the box.
        /// </summary>
        public _RectangleShape _getLayoutShape()
        {
            ISankeyRadialPlotView sankeyRadialPlotView = _sankeyPlotView();
            IPolarCoordinateValue polarCoordinateValue = new _PolarCoordinateValue(_start._radius, _start._radian - _curveWidthInRadian / 2.0);
            IPolarCoordinateValue polarCoordinateValue2 = new _PolarCoordinateValue(_start._radius, _start._radian + _curveWidthInRadian / 2.0);
            IPolarCoordinateValue polarCoordinateValue3 = new _PolarCoordinateValue(_end._radius, _end._radian - _curveWidthInRadian / 2.0);
            IPolarCoordinateValue polarCoordinateValue4 = new _PolarCoordinateValue(_end._radius, _end._radian + _curveWidthInRadian / 2.0);
            IPath path = this._buildFlowPath(sankeyRadialPlotView, polarCoordinateValue, polarCoordinateValue2, polarCoordinateValue3, polarCoordinateValue4);
            IRectangle boundRectangle = _PathBoundRectangleBuilder._defaultPathBoundRectangleBuilder._buildPathBoundRectangle(path);
            return new _RectangleShape(boundRectangle.center.x, boundRectangle.center.y, boundRectangle.width, boundRectangle.height, 0.0);
        }

        public override ISankeyPlotView _getSankeyPlotView()
        {
            return _sankeyPlotView();
        }

        public override ISankeyNodeView _getSourceNodeView()
        {
            return _source;
        }

        public override ISankeyNodeView _getTargetNodeView()
        {
            return _target;
        }

        /// <summary>
        /// The position of this view in the plot's _flowViews list.
        /// </summary>
        public override int _getIndex()
        {
            return _sankeyPlotView()._flowViews.indexOf(this);
        }

        /// <summary>
        /// This view has no shape of its own; _getLayoutShape gives its bounds instead.
        /// </summary>
        public override IShape _shape()
        {
            return null;
        }

        /// <summary>
        /// Answers to its own interface name and passes every other name to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "ISankeyRadialFlowView")
            {
                return this;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// Builds a closed band from corners b and c (the start edge) and d and e (the end edge).
        /// Arcs run along the start and end edges, and two cubic curves join the edges.
        /// </summary>
        private IPath _buildFlowPath(ISankeyRadialPlotView a, IPolarCoordinateValue b, IPolarCoordinateValue c, IPolarCoordinateValue d, IPolarCoordinateValue e)
        {
            // The chart's sweep setting, in degrees, is converted to radians. Each side's angular
            // span is measured against it.
            double radian = _Util.degree2Rad(a._sankeyPlotDefinition()._plotOption.config.sweep);
            ISankeyRadialCoordinateSystemView sankeyRadialCoordinateSystemView = a._sankeyCoordinateSystemView();
            IPoint item = sankeyRadialCoordinateSystemView._toPoint(b);
            IPoint item2 = sankeyRadialCoordinateSystemView._toPoint(c);
            IPoint item3 = sankeyRadialCoordinateSystemView._toPoint(d);
            IPoint item4 = sankeyRadialCoordinateSystemView._toPoint(e);
            // num4 is the absolute radian gap between the start high corner c and the end low
            // corner d. num5 is the gap between b and e, the outer pair.
            double num4 = ((!(d._radian >= c._radian)) ? (c._radian - d._radian) : (d._radian - c._radian));
            double num5 = ((!(e._radian >= b._radian)) ? (b._radian - e._radian) : (e._radian - b._radian));
            // Each gap is folded into [0, π] and divided by the sweep, with a zero sweep giving 0
            // to avoid dividing by zero. For a 360° sweep, a gap of π/2 gives 0.25.
            double num6 = ((radian == 0.0) ? 0.0 : (this._angleDistance(num4) / radian));
            double num7 = ((radian == 0.0) ? 0.0 : (this._angleDistance(num5) / radian));
            // Control points are pulled toward the centre in proportion to that fraction, so flows
            // that span a wider angle curve more deeply inward. The b/e side uses num7 and the c/d
            // side uses num6.
            IPolarCoordinateValue b2 = this._shrinkRadius(b, num7);
            IPolarCoordinateValue c2 = this._shrinkRadius(c, num6);
            IPolarCoordinateValue d2 = this._shrinkRadius(d, num6);
            IPolarCoordinateValue e2 = this._shrinkRadius(e, num7);
            IPoint item5 = sankeyRadialCoordinateSystemView._toPoint(b2);
            IPoint item6 = sankeyRadialCoordinateSystemView._toPoint(c2);
            IPoint item7 = sankeyRadialCoordinateSystemView._toPoint(d2);
            IPoint item8 = sankeyRadialCoordinateSystemView._toPoint(e2);
            IPathCommandBuilder defaultPathCommandBuilder = _PathCommandBuilder._defaultPathCommandBuilder;
            List<IPathCommand> list = new List<IPathCommand>();
            list.push(defaultPathCommandBuilder._buildMoveToPathCommand(item.x, item.y, false, 0.0, 0.0));
            // An SVG-style arc along the start radius from b to c, with rotation 0, large-arc flag
            // 0 and sweep flag 1.
            list.push(defaultPathCommandBuilder._buildSvgArcToPathCommand(b._radius, c._radius, 0.0, 0, 1, item2.x, item2.y, false, 0.0, 0.0));
            // A curve from c to d, using the shrunk points for c and d as control points.
            list.push(defaultPathCommandBuilder._buildCurveToPathCommand(item6.x, item6.y, item7.x, item7.y, item3.x, item3.y, false, 0.0, 0.0));
            list.push(defaultPathCommandBuilder._buildSvgArcToPathCommand(d._radius, e._radius, 0.0, 0, 1, item4.x, item4.y, false, 0.0, 0.0));
            // A curve from e back to b, using the shrunk e and b points as controls, before the
            // path is closed.
            list.push(defaultPathCommandBuilder._buildCurveToPathCommand(item8.x, item8.y, item5.x, item5.y, item.x, item.y, false, 0.0, 0.0));
            list.push(defaultPathCommandBuilder._buildClosePathCommand());
            return _PathBuilder._defaultPathBuilder._buildPath(list);
        }
    }
}
