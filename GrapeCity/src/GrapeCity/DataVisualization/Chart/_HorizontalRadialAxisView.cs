/*
 * Builds the ring bands of a horizontally oriented radial axis, one band per data tick of an
 * ordinal scale, and attaches to each band the points drawn at that tick.
 * _createCategoryValueViews sizes the bands from the scale range and saves that range in
 * _bandRange. _layoutCategoryValueView later rebuilds each band's shape from the saved range, so
 * creation must run first for band widths to agree.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <internalonly/>
    public class _HorizontalRadialAxisView : _RadialAxisView
    {
        // Scale range used to size the bands when they were created.
        private double _bandRange;

        public _HorizontalRadialAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition definition) :
            base(coordinateSystemView, definition)
        {
        }

        /// <summary>
        /// A Cartesian owner gets an identity hashed from "horizontal" plus this view's index among
        /// its horizontal axis views, so identities differ by position; other owners use the base
        /// identity.
        /// </summary>
        protected override string _createIdentityContent()
        {
            if (_ownerView is ICartesianCoordinateSystemView)
            {
                var index = (_ownerView as ICartesianCoordinateSystemView)._getHorizontalAxisViews().indexOf(this).toString();
                return _Util.HashCode("horizontal" + index);
            }
            return base._createIdentityContent();
        }

        protected override List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale)
        {
            var views = new List<ICategoryValueView>();
            var startAngle = this._startAngle();

            // A zero or negative nice range falls back to the data tick count; with no ticks the
            // method returns an empty list before _bandRange is set, so any earlier value is kept.
            double range = scale.niceMax() - scale.niceMin();
            if (range <= 0)
            {
                var count = scale._dataTicks().Count;
                if (count <= 0)
                    return views;
                range = count;
            }

            _bandRange = range;
            // The ring thickness is split over the range: radius 100, inner ratio 0.5 and range 4
            // give (100 - 50) / 4 = 12.5.
            var width = (_radius - _innerRadius * _radius) / range;

            foreach (var tick in scale._dataTicks())
            {
                var wedgeValue = scale.value(tick);
                if (wedgeValue == null || Double.IsNaN(wedgeValue.Value))
                    continue;
                var angle = wedgeValue.Value;
                // The band spans half a width on each side of the tick's scale value, with the
                // outer edge capped at _radius and the inner edge at 0; value 10 with width 12.5
                // spans 3.75 to 16.25.
                var ra = angle + width / 2 > _radius ? _radius : angle + width / 2;
                var srcAngle = angle - width / 2 > 0 ? angle - width / 2 : 0;
                var value = _itemValue(tick);
                var wedgePlotViews = new List<IPointView>();
                var plotViews = _getCoordinateSystemView()._getPlotViews();
                // Every point of every plot view is visited once per tick, so cost grows with
                // ticks times points; only Cartesian points whose x scale value equals the tick
                // are kept.
                if (plotViews != null)
                {
                    for (var i = 0; i < plotViews.Length; i++)
                    {
                        var plotView = plotViews[i];
                        ITraverseViewCallBack<IPointView, ITraverseContext> callBack = (pointView, traverseContext) =>
                        {
                            if (!(pointView is ICartesianPointView))
                            {
                                return;
                            }
                            var point = pointView as ICartesianPointView;
                            var xValue = point._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(point);
                            if (xValue == tick)
                            {
                                wedgePlotViews.push(pointView);
                            }
                        };
                        plotView._traversePointView(callBack, null);
                    }
                }

                var shape = new _DonutShape(new Point(_cx, _cy), ra, srcAngle, startAngle, _sweep);
                var categoryValueView = new _HorizontalRadialCategoryValueView(value, this, wedgePlotViews, shape, angle);
                categoryValueView._setTick(tick);
                views.push(categoryValueView);
            }
            return views;
        }

        protected override void _layoutCategoryValueView()
        {
            if (___categoryValueViews == null)
                return;

            var views = ___categoryValueViews;
            if (views.Count <= 0)
            {
                return;
            }

            IAxisScaleModel scale = _scaleModel;

            var startAngle = this._startAngle();
            // Layout divides the ring by the scale range used at creation, so band widths match
            // between the two steps.
            var width = (_radius - _innerRadius * _radius) / (_bandRange > 0 ? _bandRange : views.Count);
            foreach (var view in views)
            {
                double? tick = scale._value(view._getTick());
                if (tick == null || tick is double && Double.IsNaN((double)tick))
                    continue;
                // This uses the same half-width span and caps as creation, and ra takes the capped
                // outer edge.
                var angle = (double)tick + width / 2 > _radius ? _radius : (double)tick + width / 2;
                var ra = angle;
                var srcAngle = tick - width / 2 > 0 ? (double)tick - width / 2 : 0;
                var shape = new _DonutShape(new Point(_cx, _cy), ra, srcAngle, startAngle, _sweep);
                view._layout(shape);
            }
        }
    }
}
