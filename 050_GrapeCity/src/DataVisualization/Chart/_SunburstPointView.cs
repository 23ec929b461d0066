/*
 * Models and draws one ring segment of a sunburst chart as a node in a tree of hierarchical point
 * views. Geometry is stored as a center, an outer and an inner radius, and a start angle and sweep
 * in radians. It is set either all at once by layout, which also rebuilds the outline polyline, or
 * piecewise through setters that each signal a shape change. Drawing applies the computed style
 * and then flushes a displayable pipeline built around this view alone, while _draw renders the
 * segment with optional radial-gradient handling. Hit testing and visibility check this segment
 * first and then defer to the base view, and a hidden parent hides its whole subtree.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Math;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SunburstPointView : _BaseHierarchicalPointView<ISunburstPlotView, ISunburstPointView>, ISunburstPointView
    {
        private IPoint _center;

        /// <summary>
        /// Outer radius of the segment, in the same units as the center coordinates.
        /// </summary>
        private double _radius;

        /// <summary>
        /// Inner radius; zero makes the segment a wedge reaching the center, which the adorner code
        /// treats as a special case.
        /// </summary>
        private double _innerRadius;

        /// <summary>
        /// In radians, since cos and sin take it directly and _contains converts it to degrees with
        /// 180/PI.
        /// </summary>
        private double _startAngle;

        /// <summary>
        /// Angular extent in radians, measured from _startAngle.
        /// </summary>
        private double _sweep;

        public _SunburstPointView(ISunburstPlotView plotView, ISunburstPointView parentPointView, IBaseHierarchicalPointDataModel data, IPointStyleBuilder pointStyleBuilder) : base(plotView, parentPointView, data, pointStyleBuilder)
        {
            // The pipeline wraps only this view; queryInterface exposes it, and drawing and hit
            // testing go through it.
            _displayablePipeLine = new DisplayablePipeLine(new IDisplayable[] { this });
        }

        public override IShape _shape()
        {
            // Built fresh from the current fields on each call, so it reflects the latest setter
            // or layout values.
            return new _DonutShape(_center, _radius, _innerRadius, _startAngle, _sweep);
        }

        private readonly DisplayablePipeLine _displayablePipeLine;

        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IDisplayablePipeLine")
            {
                return _displayablePipeLine;
            }
            return base.queryInterface(name);
        }

        public ISunburstPointView _clone()
        {
            // The clone has no parent and a null style builder, and it shares the data model.
            // Coordinate arrays are sliced and the center is cloned, so later changes to the
            // copies do not reach this view.
            var clone = new _SunburstPointView(_getPlotView() as ISunburstPlotView, null, _getHierarchicalPointDataModel(), null);
            clone._setXs(_getXs().slice());
            clone._setYs(_getYs().slice());
            clone._visible = _visible;
            clone._setCenter(_getCenter().clone());
            clone._setInnerRadius(_getInnerRadius());
            clone._setRadius(_getRadius());
            clone._setStartAngle(_getStartAngle());
            clone._setSweep(_getSweep());
            return clone;
        }

        public IPoint _getCenter()
        {
            return _center;
        }

        public void _setCenter(IPoint value)
        {
            _center = value;
            _afterShapeChanged();
        }

        public double _getRadius()
        {
            return _radius;
        }

        /// <summary>
        /// A null argument leaves the radius unchanged and skips the shape-change notification; the
        /// other nullable setters behave the same way.
        /// </summary>
        public void _setRadius(double ? value)
        {
            if (value != null)
            {
                _radius = value.Value;
                _afterShapeChanged();
            }
        }

        public double _getInnerRadius()
        {
            return _innerRadius;
        }

        public void _setInnerRadius(double ? value)
        {
            if (value != null)
            {
                _innerRadius = value.Value;
                _afterShapeChanged();
            }
        }

        public double _getStartAngle()
        {
            return _startAngle;
        }

        public void _setStartAngle(double ? value)
        {
            if (value != null)
            {
                _startAngle = value.Value;
                _afterShapeChanged();
            }
        }

        public double _getSweep()
        {
            return _sweep;
        }

        public void _setSweep(double ? value)
        {
            if (value != null)
            {
                _sweep = value.Value;
                _afterShapeChanged();
            }
        }

        private void _generatePolyline()
        {
            // Samples the outline from _startAngle to _startAngle + _sweep between both radii,
            // then stores its x and y arrays as this view's point coordinates.
            var polyline = _Util.createPtsFromRadialBar(_startAngle, _startAngle + _sweep, _radius, _innerRadius, _center, 200);
            _setXs(polyline._xs);
            _setYs(polyline._ys);
            _afterShapeChanged();
        }

        protected override List<IPoint> _createAdornerLocations()
        {
            var startAngle = _getStartAngle();
            var sweep = _getSweep();
            // A zero sweep would make step zero and the loops below would never end, so a sweep of
            // 1 radian is used instead.
            if (sweep == 0d)
            {
                sweep = 1d;
            }

            // Picks roughly three, two or one interval along the arc. For example, sweep 6 gives
            // step 2 and angles start, +2, +4, +6, so four points; sweep 3 gives step 1.5 and
            // three points; sweep 2 or less gives two points.
            var step = sweep;
            if (sweep > 4d)
            {
                step = sweep / 3d;
            }
            else if (sweep > 2d)
            {
                step = sweep / 2d;
            }

            var center = _getCenter();
            var radius = _getRadius();
            var res = new List<IPoint>();
            for (var angle = startAngle; angle <= startAngle + sweep; angle += step)
            {
                ArrayExtension.push(res, new Point(center.x + cos(angle) * radius, center.y + sin(angle) * radius));
            }

            var innerRadius = _getInnerRadius();
            // With an inner radius, the inner arc is sampled at the same angles; otherwise one
            // center point stands in for the collapsed inner edge.
            if (innerRadius != 0d)
            {
                for (var angle = startAngle; angle <= startAngle + sweep; angle += step)
                {
                    ArrayExtension.push(res, new Point(center.x + cos(angle) * innerRadius, center.y + sin(angle) * innerRadius));
                }
            }
            else
            {
                ArrayExtension.push(res, _getCenter().clone());
            }

            return res;
        }

        protected override IHierarchicalPointView _createChildView(IBaseHierarchicalPointDataModel dataModel)
        {
            // Children share the owner plot view, take this view as parent and get no style
            // builder.
            return new _SunburstPointView(_ownerView, this, dataModel, null);
        }

        public void layout(IPoint center, double radius, double innerRadius, double startAngle, double sweep)
        {
            // Fields are assigned directly rather than through the setters, so the shape-change
            // notification happens once, inside _generatePolyline.
            _center = center;
            _radius = radius;
            _innerRadius = innerRadius;
            _startAngle = startAngle;
            _sweep = sweep;
            _generatePolyline();
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // The style is applied inside a transform that is restored afterwards, so it does not
            // leak to later drawing.
            render.beginTransform();
            var style = _calculateStyle(context);
            _StyleUtility._applyStyle(render, style);
            _applyDataPointExternalStyle(render);
            _displayablePipeLine._flush(render, context);
            render.restoreTransform();
        }

        public void _draw(IRender render, IRenderContext context)
        {
            var x = _getCenter().x;
            var y = _getCenter().y;
            // The scale widens the band by half of (_scale - 1) on each side. For example, _scale
            // 1.2 with radius 100 and inner 40 gives outer 110 and inner 36.
            var fillSegmentOuterRadius = _getRadius() * ((_scale - 1d) / 2d + 1d);
            var fillSegmentInnerRadius = _getInnerRadius() * (1d - (_scale - 1d) / 2d);
            var startAngle = _getStartAngle();
            var sweep = _getSweep();
            var path = _PathUtility._buildDonutSegmentWithBorderRadius(x, y, fillSegmentOuterRadius, fillSegmentInnerRadius, startAngle, sweep, borderRadius: null);
            var gradientFillDirection = _getDefinition()._plotConfigOption.gradientFillDirection;

            // The special path runs only when a non-default gradient direction is configured and
            // the current fill is already a radial gradient.
            if (gradientFillDirection.HasValue && gradientFillDirection != GradientFillDirection.Default && render.fill is _RadialGradientColor)
            {
                render.beginTransform();
                var colorStops = (render.fill as _RadialGradientColor).colorStops;
                // Color stops are remapped to span from the inner radius, or from 0, out to the
                // outer radius, so the gradient follows the band rather than the whole circle.
                var colorStopsWithRadius = _GradientColorUtility._calcColorStopWithRadius(colorStops, gradientFillDirection == GradientFillDirection.InnerRadius? fillSegmentInnerRadius : 0d, fillSegmentOuterRadius);
                var center = new Point(0.5, 0.5);
                var radialGradientColor = new _RadialGradientColor(center, 0.5, center, 0.5, colorStopsWithRadius);
                // The current fill opacity is read before the fill is replaced and is set again
                // afterwards.
                var fillOpacity = render.fillOpacity;
                render.fill = radialGradientColor;
                render.fillOpacity = fillOpacity;

                // A full circle whose two radii are equal is drawn straight as a donut, without
                // building a region.
                if (fillSegmentOuterRadius == fillSegmentInnerRadius && sweep >= _Utility._PI2)
                {
                    render.drawDonut(x, y, fillSegmentOuterRadius, fillSegmentInnerRadius, startAngle, sweep, null, null);
                }
                else
                {
                    IRegion region;
                    if (path != null)
                    {
                        region = RegionBuilder.defaultRegionBuilder.buildPathRegion(path);
                    }
                    else
                    {
                        var path_ = _PathBuilder._defaultPathBuilder._buildDonutSegment(x, y, fillSegmentOuterRadius, fillSegmentInnerRadius, startAngle, sweep);
                        region = RegionBuilder.defaultRegionBuilder.buildPathRegion(path_);
                    }

                    render.beginTransform();
                    render.stroke = _CssColor._none();
                    // With the stroke disabled, an ellipse of the outer radius is filled with the
                    // gradient, and the segment region is passed along with it.
                    render.drawEllipse(x, y, fillSegmentOuterRadius, fillSegmentOuterRadius, region, null);
                    render.restoreTransform();
                    // The fill is cleared so that the outline drawn next only strokes the segment.
                    render.fill = _CssColor._none();

                    if (path != null)
                    {
                        render.drawPath(path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
                    }
                    else
                    {
                        render.drawDonut(x, y, fillSegmentOuterRadius, fillSegmentInnerRadius, startAngle, sweep, null, null);
                    }
                }

                render.restoreTransform();
            }
            else if (path != null)
            {
                render.drawPath(path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
            }
            else
            {
                render.drawDonut(x, y, _getRadius(), fillSegmentInnerRadius, startAngle, sweep, null, null);
            }
        }

        public bool _contains(IPoint point)
        {
            var x = point.x - _getCenter().x;
            var y = point.y - _getCenter().y;
            // Squared distances are compared with squared radii, which avoids a square root.
            var num = x * x + y * y;
            var innerRadius = _getInnerRadius() * _getInnerRadius();
            var radius = _getRadius() * _getRadius();

            if (num >= innerRadius && num <= radius)
            {
                // Half the sweep in degrees. For example, start 0 and sweep PI/2 give halfSweep 45
                // and middleAngle 45; a point at 80 degrees differs by 35, which is within 45, so
                // it hits.
                var halfSweep = _getSweep() * 90d / PI;
                var middleAngle = _AngleUtility._normalizeAngle(_getStartAngle() * 180d / PI + halfSweep);
                var pointAngle = atan2(y, x) * 180d / PI;
                return abs(_AngleUtility._normalizeAngle(middleAngle - pointAngle)) <= halfSweep;
            }

            return false;
        }

        public bool _cutOff()
        {
            return false;
        }

        public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
        {
            var datalabel = _dataLabel();
            if (datalabel != null)
            {
                return new _SunburstDataLabelView(this, datalabel, option);
            }
            return null;
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Views on other z-levels report no hit and never reach the children.
            if (_zLevel != currentZLevel)
            {
                return null;
            }

            if (_isVisible() && _displayablePipeLine.contains(point))
            {
                var hitTestResult = new HitTestResult(point, this, this, ElementType.DataPoint, null);
                // With no prediction any hit is accepted; a rejected hit returns null without
                // trying the base or children.
                if (prediction == null || prediction.predicate(hitTestResult))
                {
                    return hitTestResult;
                }
                return null;
            }

            // Points outside this segment, or segments that are hidden, fall through to the base
            // hit test.
            return base._hitTest(point, currentZLevel, prediction);
        }

        private bool _isPointVisibile()
        {
            var pointVisibilityPolicy = _ownerView._getPointVisibilityPolicy();
            // Without a visibility policy every point counts as visible.
            return pointVisibilityPolicy == null || pointVisibilityPolicy._shouldVisible(this);
        }

        public ISunburstPointView _getParentPointView()
        {
            return _parentPointView;
        }

        public void _traversePointView<TContext>(ITraverseViewCallBack<ISunburstPointView, TContext> callback, TContext context)
        {
            // Pre-order traversal: this view first, then each child subtree in order.
            callback(this, context);
            foreach (var child in _children)
            {
                var current = child as ISunburstPointView;
                current._traversePointView<TContext>(callback, context);
            }
        }

        public void _deepLastTraversePointView<TContext>(ITraverseViewCallBack<ISunburstPointView, TContext> callback, TContext context)
        {
            // Children are visited last to first over a reversed slice, and this view comes after
            // them, giving a reversed post-order.
            foreach (var child in _children.slice().reverse())
            {
                var current = child as ISunburstPointView;
                current._deepLastTraversePointView<TContext>(callback, context);
            }
            callback(this, context);
        }

        public override bool _isVisible()
        {
            // The check recurses up the chain of parents, so hiding any ancestor hides every
            // descendant.
            if (_parentPointView != null && !_parentPointView._isVisible())
            {
                return false;
            }

            if (!_isPointVisibile())
            {
                return false;
            }

            return base._isVisible();
        }
    }
}
