/*
 * Draws a circular axis for the vertical dimension and splits its sweep into one donut sector per
 * category. _createCategoryValueViews builds a sector for each scale data tick and gathers the
 * Cartesian points whose X scale value equals that tick. _layoutCategoryValueView later rebuilds
 * the sector shapes of the stored views from the current scale model. _shape gives the ring that
 * the axis and its labels occupy.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _VerticalCircleAxisView : _RadialAxisView
    {
        public _VerticalCircleAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition definition) : base(coordinateSystemView, definition)
        {
        }

        /// <summary>
        /// On a Cartesian system the identity comes from this axis's index among the vertical axes,
        /// so reordering those axes changes it.
        /// </summary>
        protected override string _createIdentityContent()
        {
            if (this._ownerView is ICartesianCoordinateSystemView)
            {
                var index = ((ICartesianCoordinateSystemView)this._ownerView)._getVerticalAxisViews().indexOf(this);
                return _Util.HashCode("vertical" + index.toString());
            }

            return base._createIdentityContent();
        }

        public override IShape _shape()
        {
            // The ring is 1 unit thick when labels are hidden; otherwise it uses the larger of the
            // label box's width and height.
            var @out = 1d;
            var annoVisible = this._labels() != Options.AxisPosition.None;
            if (annoVisible)
            {
                @out = Math.Max(this._annoSize.width, this._annoSize.height);
            }

            var innerRadius = this._radius;
            var outterRadius = this._radius + @out;

            // Far places the ring inside the inner circle, whose radius is _innerRadius times
            // _radius. Example: radius 100, _innerRadius 0.4 and labels 30 wide give outer 40 and
            // inner 10; labels 50 wide would give -10, which is clamped to 0.
            if (this._position() == Options.AxisPosition.Far)
            {
                outterRadius = this._innerRadius * this._radius;
                innerRadius = outterRadius - @out;
                if (innerRadius < 0d)
                {
                    innerRadius = 0d;
                }
            }

            var sweep = this._sweep;
            return new _DonutShape(new Point(this._cx, this._cy), outterRadius, innerRadius, this._startAngle(), sweep);
        }

        protected override List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale)
        {
            var categoryValueViews = new List<ICategoryValueView>();
            // If the nice range is empty the tick count is used instead, and with no ticks no
            // views are built.
            var range = scale.niceMax() - scale.niceMin();
            if (range <= 0d)
            {
                if (scale._dataTicks().Count <= 0)
                {
                    return categoryValueViews;
                }

                range = scale._dataTicks().Count;
            }

            // Each category gets an equal slice of the sweep, in the sweep's own units. Example:
            // sweep 360 over range 4 gives 90, so a tick at 90 gets a sector starting at 45 and
            // spanning 90, centred on the tick.
            var interval = (this._sweep / range);
            var radius = this._radius;
            var innerRadius = this._innerRadius * this._radius;
            var dataTicks = scale._dataTicks();
            foreach (var tick in dataTicks)
            {
                var pos = scale.value(tick);
                // Ticks without a position, or with a NaN position, produce no sector.
                if (!pos.HasValue || Functions.isNaN(pos)) continue;
                var pointViews = new List<IPointView>();
                var plotViews = this._getCoordinateSystemView()._getPlotViews();
                // Without plots the sector is built with an empty point list.
                if (plotViews == null || plotViews.Length == 0)
                {
                    var shape = new _DonutShape(new Point(this._cx, this._cy), radius, innerRadius, pos.Value - interval / 2, interval);
                    var itemValue = this._itemValue(tick);
                    var categoryValueView = new _VerticalRadialCategoryValueView(itemValue, this, pointViews, shape, pos.Value);
                    categoryValueView._setTick(tick);
                    categoryValueViews.push(categoryValueView);
                    continue;
                }

                var pos1 = pos.Value;
                var pos2 = pos1 - interval / 2;
                var datavalue = this._itemValue(tick);
                // Goes through every point of every plot and keeps the Cartesian points whose X
                // scale value equals this tick.
                foreach (var plotView in plotViews)
                {
                    plotView._traversePointView<ITraverseContext>((pointView, context) =>
                    {
                        if (!(pointView is ICartesianPointView)) return;
                        var cartesianPointView = (ICartesianPointView)pointView;
                        var xValue = cartesianPointView._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(cartesianPointView);
                        if (xValue == tick)
                        {
                            pointViews.push(pointView);
                        }
                    }, null);
                }

                var shape1 = new _DonutShape(new Point(this._cx, this._cy), radius, innerRadius, pos2, interval);
                var categoryValueView1 = new _VerticalRadialCategoryValueView(datavalue, this, pointViews, shape1, pos1);
                categoryValueView1._setTick(tick);
                categoryValueViews.push(categoryValueView1);
            }

            return categoryValueViews;
        }

        protected override void _layoutCategoryValueView()
        {
            // Does nothing until category views exist and while the list is empty.
            if (this.___categoryValueViews == null || this.___categoryValueViews.Count <= 0)
            {
                return;
            }

            var scale = this._scaleModel;
            // The sweep here is divided by the number of stored views, not by the scale range.
            // Example: 4 views over 360 gives 90-unit sectors centred on each tick's current
            // position.
            var interval = this._sweep / this.___categoryValueViews.Count;
            var radius = this._radius;
            var innerRadius = this._innerRadius * this._radius;
            foreach (var categoryValueView in this.___categoryValueViews)
            {
                var position = scale._value(categoryValueView._getTick());
                // Views whose tick no longer maps to a position keep their previous shape.
                if (!position.HasValue || Functions.isNaN(position)) continue;
                var theta = position.Value - interval / 2;
                var shape = new _DonutShape(new Point(this._cx, this._cy), radius, innerRadius, theta, interval);
                categoryValueView._layout(shape);
            }
        }
    }
}
