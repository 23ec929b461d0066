/*
 * Radial axis view that splits its sweep into one donut slice per category tick. It also sizes the
 * ring it draws from its labels and position. For each tick, _createCategoryValueViews gathers the
 * Cartesian point views whose x scale value equals that tick and wraps them with the slice in a
 * category value view. _layoutCategoryValueView later rebuilds each view's slice from the scale
 * model, using the tick stored by _setTick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _VerticalCircleAxisView: _RadialAxisView
    {
        /// <param name="coordinateSystemView"></param>
        /// <param name="definition"></param>
        public _VerticalCircleAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition definition) : base(coordinateSystemView, definition)
        {
        }

        protected override string _createIdentityContent()
        {
            // In a Cartesian owner the identity depends on this axis's index among the vertical
            // axes, so each vertical axis gets a different identity.
            if (this._ownerView is ICartesianCoordinateSystemView)
            {
                var index = TypeScript.Extensions.toString(TypeScript.ArrayExtension.indexOf<IAxisView>((this._ownerView as ICartesianCoordinateSystemView)._getVerticalAxisViews(), this));
                return _Util.HashCode("vertical" + index);
            }
            return base._createIdentityContent();
        }

        public override IShape _shape()
        {
            // With labels turned off the ring is one unit thick; otherwise it is as thick as the
            // larger side of _annoSize.
            double thickness = 1;
            var labels = this._labels();
            if (labels != AxisPosition.None)
            {
                thickness = TypeScript.Math.max(this._annoSize.width, this._annoSize.height);
            }

            double innerRadius = this._radius;
            double outerRadius = this._radius + thickness;
            // At the far position the ring sits inward from the inner radius instead of outward
            // from the outer one. For example, _innerRadius 0.5, _radius 100 and thickness 20 give
            // outer 50 and inner 30; a thickness of 60 would clamp the inner radius to 0.
            if (this._position() == AxisPosition.Far)
            {
                outerRadius = this._innerRadius * this._radius;
                innerRadius = outerRadius - thickness;
                if (innerRadius < 0)
                {
                    innerRadius = 0;
                }
            }

            return new _DonutShape(new Point(this._cx, this._cy), outerRadius, innerRadius, this._startAngle(), this._sweep);
        }

        /// <param name="scale"></param>
        protected override System.Collections.Generic.List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale)
        {
            var categoryValueViews = new System.Collections.Generic.List<ICategoryValueView>();

            // Each slice's angle is the total sweep divided by the scale's span. For example, a
            // _sweep of 360 with niceMin 0 and niceMax 4 gives 90 per slice. If the span is zero
            // or negative, the number of data ticks is the divisor instead, and with no ticks the
            // list is empty.
            double average = scale.niceMax() - scale.niceMin();
            if (average <= 0)
            {
                if (scale._dataTicks().Count <= 0)
                {
                    return categoryValueViews;
                }
                average = scale._dataTicks().Count;
            }

            var sweep = this._sweep / average;
            var radius = this._radius;
            var innerRadius = this._innerRadius * this._radius;

            foreach (var tick in scale._dataTicks())
            {
                var value = scale.value(tick);
                // Ticks with no value or a NaN value get no category view at all.
                if (!value.HasValue || TypeScript.Functions.isNaN(value))
                {
                    continue;
                }

                // 扇形的开始度数
                var startAngle = value.Value - sweep / 2;
                var valueType = this._itemValue(tick);

                var pointViews = new System.Collections.Generic.List<IPointView>();
                var plotView = this._getCoordinateSystemView()._getPlotViews();
                if (plotView != null && plotView.Length != 0)
                {
                    for (var n = 0; n < plotView.Length; n++)
                    {
                        var plotViewHere = plotView[n];
                        // Walks every point of every plot for each tick, so the work grows with
                        // ticks times points.
                        plotViewHere._traversePointView<ITraverseContext>((pointView, context) =>
                        {
                            if (pointView is ICartesianPointView)
                            {
                                var cartesianPointView = pointView as ICartesianPointView;
                                var xs = cartesianPointView._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(cartesianPointView);
                                // Only Cartesian point views whose x scale value equals this tick
                                // belong to its category; other point kinds are ignored.
                                if (xs == tick)
                                {
                                    pointViews.Add(pointView);
                                }
                            }
                        }, null);
                    }
                }

                var donutShape = new _DonutShape(new Point(this._cx, this._cy), radius, innerRadius, startAngle, sweep);
                var dataView = new _VerticalRadialCategoryValueView(valueType, this, pointViews, donutShape, value.Value);
                // The tick is stored so _layoutCategoryValueView can look up the value again.
                dataView._setTick(tick);
                categoryValueViews.Add(dataView);
            }

            return categoryValueViews;
        }

        protected override void _layoutCategoryValueView()
        {
            if (this.___categoryValueViews == null)
            {
                return;
            }

            if (this.___categoryValueViews.Count > 0)
            {
                var scaleModel = this._scaleModel;
                // At layout time the slice angle is the sweep divided by the number of existing
                // views, not the scale span used when the views were created.
                var sweep = this._sweep / this.___categoryValueViews.Count;
                var radius = this._radius;
                var innerRadius = this._innerRadius * this._radius;
                foreach (var dataView in this.___categoryValueViews)
                {
                    var value = scaleModel._value(dataView._getTick());
                    // A view whose tick now has no value or a NaN value is skipped and keeps the
                    // shape it already had.
                    if (!value.HasValue || TypeScript.Functions.isNaN(value))
                    {
                        continue;
                    }
                    var startAngle = value.Value - sweep / 2;
                    var donutShape = new _DonutShape(new Point(this._cx, this._cy), radius, innerRadius, startAngle, sweep);
                    dataView._layout(donutShape);
                }
            }
        }
    }
}
