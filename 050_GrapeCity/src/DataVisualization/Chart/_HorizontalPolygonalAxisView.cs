/*
 * Builds and lays out the ring bands of a polygonal axis whose categories run outward along the
 * radius. _createCategoryValueViews makes one donut-shaped category view per data tick and links
 * it to the cartesian points whose x value matches that tick. _layoutCategoryValueView later
 * reshapes the views held in ___categoryValueViews. Both centre each ring on the tick's scaled
 * value and clamp it between zero and _radius, using the same start angle and sweep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    using static Extensions;
    using static Functions;

    public class _HorizontalPolygonalAxisView : _PolygonalAxisView
    {
        public _HorizontalPolygonalAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition definition) : base(coordinateSystemView, definition)
        {
        }

        protected override List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale)
        {
            var categoryValueViews = new List<ICategoryValueView>();
            var startAngle = _startAngle();
            // With an empty or reversed scale range, the tick count serves as the divisor instead;
            // with no ticks either, the result is an empty list.
            var totalValue = scale.niceMax() - scale.niceMin();
            if (totalValue <= 0)
            {
                if (scale._dataTicks().Count <= 0) return categoryValueViews;
                totalValue = scale._dataTicks().Count;
            }
            // Radial width of one band, with _innerRadius taken as a fraction of _radius: radius
            // 100, inner 0.2 and range 4 give 80 / 4 = 20.
            var dtheta = (_radius - _innerRadius * _radius) / totalValue;
            foreach (var item in scale._dataTicks())
            {
                var value = scale.value(item);
                // Ticks without a numeric position get no ring at all.
                if (!value.HasValue || isNaN(value)) continue;
                var rValue = value.Value;
                // With the width of 20, a tick at 50 spans 40 to 60, and a tick at 95 is cut to 85
                // to 100.
                var outerRadius = rValue + dtheta / 2 > _radius ? _radius : rValue + dtheta / 2;
                var innerRadius = rValue - dtheta / 2 > 0 ? rValue - dtheta / 2 : 0;
                var sweep = _sweep;
                var itemValue = _itemValue(item);
                var relativePointViews = new List<IPointView>();
                var plotViews = _getCoordinateSystemView()._getPlotViews();
                if (plotViews != null)
                {
                    foreach (var plotView in plotViews)
                    {
                        // Walks every point of every plot and keeps the cartesian ones whose x
                        // scale value equals this tick, so the ring knows which points it covers.
                        plotView._traversePointView<ITraverseContext>(new ITraverseViewCallBack<IPointView, ITraverseContext>((pointView, context) =>
                        {
                            if (pointView is ICartesianPointView)
                            {
                                var cartesian = pointView as ICartesianPointView;
                                var xValue = cartesian._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(cartesian);
                                if (xValue == item)
                                    relativePointViews.push(pointView);
                            }
                        }), null);
                    }
                }
                var donutShape = new _DonutShape(new Point(_cx, _cy), outerRadius, innerRadius, startAngle, sweep);
                var categoryValueView = new _HorizontalRadialCategoryValueView(itemValue, this, relativePointViews, donutShape, rValue);
                categoryValueView._setTick(item);
                categoryValueViews.push(categoryValueView);
            }
            return categoryValueViews;
        }

        protected override String _createIdentityContent()
        {
            if (_ownerView is ICartesianCoordinateSystemView)
            {
                // The axis's position among the owner's horizontal axes gives each one a distinct
                // hash.
                var index = (_ownerView as ICartesianCoordinateSystemView)._getHorizontalAxisViews().indexOf(this).toString();
                return _Util.HashCode("horizontal" + index);
            }
            return base._createIdentityContent();
        }

        protected override void _layoutCategoryValueView()
        {
            if (___categoryValueViews == null) return;
            if (___categoryValueViews.Count <= 0) return;
            var scaleModel = _scaleModel;
            var startAngle = _startAngle();
            var totalValue = _radius - _innerRadius * _radius;
            // Unlike creation, the band width here is the radial span divided evenly by the number
            // of views, so 80 with 4 views gives 20.
            var dstep = totalValue / ___categoryValueViews.Count;
            foreach (var item in ___categoryValueViews)
            {
                var value = scaleModel._value(item._getTick());
                // Views whose tick no longer maps to a value keep their previous shape.
                if (!value.HasValue || isNaN(value)) continue;
                var itemValue = value.Value;
                var outerRadius = itemValue + dstep / 2 > _radius ? _radius : itemValue + dstep / 2;
                var innerRadius = itemValue - dstep / 2 > 0 ? itemValue - dstep / 2 : 0;
                var shape = new _DonutShape(new Point(_cx, _cy), outerRadius, innerRadius, startAngle, _sweep);
                item._layout(shape);
            }

        }
    }
}
