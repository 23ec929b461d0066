/*
 * Builds one donut-sector category view per data tick of an ordinal scale for a vertical polygonal
 * axis, and lays those sectors out again when the axis is re-laid out. Creation splits the axis
 * sweep evenly across the scale span and centers each sector on its tick's scaled value. It also
 * gathers, from every plot view, the Cartesian point views whose x scale value equals that tick.
 * Layout later rebuilds each sector from the same center and radii, but divides the sweep by the
 * number of views already created.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _VerticalPolygonalAxisView : _PolygonalAxisView {

        public _VerticalPolygonalAxisView(
            ICoordinateSystemView coordinateSystemView,
            IAxisDefinition definition
        ) : base(coordinateSystemView, definition) {
        }

        /// <summary>
        /// Inside a Cartesian coordinate system, the identity is a hash of "vertical" plus this
        /// axis's position among the vertical axis views. Two vertical axes therefore get distinct
        /// identities; other owners use the base identity.
        /// </summary>
        protected override string _createIdentityContent() {
            if (this._ownerView is ICartesianCoordinateSystemView) {
                var index = Extensions.toString(ArrayExtension.indexOf<IAxisView>(
                    ((ICartesianCoordinateSystemView)this._ownerView)._getVerticalAxisViews(), this));
                return _Util.HashCode("vertical" + index);
            }
            else {
                return base._createIdentityContent();
            }
        }

        /// <summary>
        /// The span niceMax minus niceMin sets how many equal sectors the sweep is cut into. When
        /// that span is zero or negative, the data tick count is used instead. When there are also
        /// no data ticks, the result is an empty list.
        /// </summary>
        protected override System.Collections.Generic.List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale) {
            var categoryValueViews = new List<ICategoryValueView>();
            var count = scale.niceMax() - scale.niceMin();
            if (count <= 0) {
                if (!(scale._dataTicks().Count > 0))
                    return categoryValueViews;
                count = scale._dataTicks().Count;
            }
            // For example, a _sweep of 360 with niceMin 0 and niceMax 4 gives count 4 and a sector
            // sweep of 90.
            var sweep = this._sweep / count;
            var rd = this._radius;
            // _innerRadius is scaled by _radius: a radius of 100 and an _innerRadius of 0.5 give
            // an inner radius of 50.
            var innerRadius = this._innerRadius * this._radius;
            foreach (var tick in scale._dataTicks()) {
                var tickValue = scale.value(tick);
                // Ticks without a numeric scaled value get no view at all.
                if (!tickValue.HasValue || Functions.isNaN(tickValue))
                    continue;
                // Centers the sector on the tick: a tick value of 90 with a sweep of 90 starts at
                // 45 and ends at 135.
                var startAngle = (double)tickValue.Value - sweep / 2.0;
                var itemValue = _itemValue(tick);
                var pointViews = new List<IPointView>();
                var plotViews = this._getCoordinateSystemView()._getPlotViews();
                if (!(plotViews == null || plotViews.Length == 0)) {
                    // Keeps only Cartesian point views whose x scale value compares equal to this
                    // tick. Other point view kinds are ignored.
                    var collectPointsAtTick = new ITraverseViewCallBack<IPointView, ITraverseContext>((pointView, context) => {
                        if (pointView is ICartesianPointView) {
                            var cartesianPointView = (ICartesianPointView)pointView;
                            if (cartesianPointView._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(cartesianPointView) == tick) {
                                ArrayExtension.push<IPointView>(pointViews, pointView);
                            }
                        }
                    });
                    for (var index = 0; index < plotViews.Length; index++) {
                        plotViews[index]._traversePointView<ITraverseContext>(collectPointsAtTick, null);
                    }
                }
                var donutShape = new _DonutShape(new Point(this._cx, this._cy), rd, innerRadius, startAngle, sweep);
                var categoryValueView = new _VerticalRadialCategoryValueView(itemValue, this, pointViews, donutShape, (double)scale.value(tick).Value);
                categoryValueView._setTick(tick);
                ArrayExtension.push<ICategoryValueView>(categoryValueViews, categoryValueView);
            }
            return categoryValueViews;
        }

        protected override void _layoutCategoryValueView() {
            if (this.___categoryValueViews == null)
                return;
            if (this.___categoryValueViews.Count > 0) {
                var scaleModel = this._scaleModel;
                // The sweep here is the total sweep divided by the number of existing views, not
                // by the scale span used at creation. This makes the two agree only when those
                // counts match.
                var sweep = this._sweep / this.___categoryValueViews.Count;
                var rd = this._radius;
                var innerRadius = this._innerRadius * this._radius;
                {
                    foreach (var categoryValueView in this.___categoryValueViews) {
                        var tickValue = scaleModel._value(categoryValueView._getTick());
                        // A view whose tick now has no numeric value is not passed to _layout, so
                        // it keeps whatever shape it had before.
                        if (tickValue.HasValue && !Functions.isNaN(tickValue)) {
                            var startAngle = (double)tickValue.Value - sweep / 2.0;
                            var donutShape = new _DonutShape(new Point(this._cx, this._cy), rd, innerRadius, startAngle, sweep);
                            categoryValueView._layout(donutShape);
                        }
                    }
                }
            }
        }
    }
}
