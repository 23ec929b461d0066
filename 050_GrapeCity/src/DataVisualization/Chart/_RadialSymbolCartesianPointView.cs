/*
 * Places a symbol point on a radial (polar) Cartesian plot by turning its scaled x and y values
 * into a radius and an angle around the group center, with the roles reversed when axes are
 * swapped. The same conversion drives cross trackers, which become either a straight spoke or a
 * radial track line. It also drives a cached donut background band around the point's x value.
 * Layout marks the point visible and adds it to the plot's visual view list only when both scaled
 * values are usable. The two center properties expose the group center for radial consumers.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialSymbolCartesianPointView : _BaseSymbolCartesianPointView, IRadialSymbolPoint
    {
        public _RadialSymbolCartesianPointView(ICartesianSeriesView plotView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder) : base(plotView, data, index, pointStyleBuilder)
        {
        }

        /// <summary>
        /// A new manager holding a single radial point attachment agent is built on every call, not
        /// cached.
        /// </summary>
        public override AttachmentAgentManager _getAttachmentAgentManager()
        {
            return new AttachmentAgentManager(new AttachmentAgent[] { new _CartesianRadialSymbolPointViewPointAttachmentAgent(this) });
        }

        protected override ITracker _getTrackerWithOption(GrapeCity.DataVisualization.Options.ITrackerOption option)
        {
            return this._getTrackerByCrossData(option);
        }

        /// <summary>
        /// CrossX follows the y value and CrossY follows the x value. Whichever value is the angle
        /// gives a straight spoke from the inner to the outer radius. The other gives a
        /// _RadialTrackLine using the x axis start angle and sweep. Swapping axes reverses which
        /// tracker type gets which shape.
        /// </summary>
        private ITracker _getTrackerByCrossData(GrapeCity.DataVisualization.Options.ITrackerOption trackOption)
        {
            var cartesianGroupView = this._getCartesianGroupView();
            var xAxisView = cartesianGroupView._xAxisView() as IRadialAxisView;
            var yAxisView = cartesianGroupView._yAxisView() as IRadialAxisView;
            var xValue = cartesianGroupView._getXScaleValue(this);
            var yValue = cartesianGroupView._getYScaleValue(this);
            var xDisplayValue = xAxisView._scaleModel._value(xValue);
            var yDisplayValue = yAxisView._scaleModel._value(yValue.upperY);
            // A missing scaled value falls back to 0, so a tracker is still built rather than
            // skipped.
            var xValueForCalc = xDisplayValue.HasValue ? xDisplayValue.Value : 0;
            var yValueForCalc = yDisplayValue.HasValue ? yDisplayValue.Value : 0;
            var centerPoint = this._getCartesianGroupView()._getCartesianPlotView()._getCenter();
            var startAngle = xAxisView._startAngle();
            var sweep = xAxisView._sweep;
            // The inner radius is treated as a fraction of the outer radius, which is why the
            // spoke starts at radiusFactor * innerRadiusFactor.
            var innerRadiusFactor = xAxisView._innerRadius;
            var radiusFactor = xAxisView._radius;
            //cross.x tracker based y value, cross.y tracker based x value
            switch (trackOption.type)
            {
                case GrapeCity.DataVisualization.Options.TrackerType.CrossX:
                    {
                        if (this._swapAxes())
                        {
                            return new _RadialTrackLine((trackOption as GrapeCity.DataVisualization.Options.ITrackLineOption), centerPoint.x, centerPoint.y, yValueForCalc, startAngle, sweep, this._shape() as _RectangleShape);
                        }
                        var angle = yValueForCalc;
                        // Example: radiusFactor 100, innerRadiusFactor 0.3 and angle 0 give a
                        // horizontal spoke from center.x + 30 to center.x + 100.
                        var minPoint = this._calculatePointLocation(radiusFactor * innerRadiusFactor, centerPoint, angle);
                        var maxPoint = this._calculatePointLocation(radiusFactor, centerPoint, angle);
                        return new _TrackStraightLine((trackOption as GrapeCity.DataVisualization.Options.ITrackLineOption), minPoint, maxPoint, this._shape() as _RectangleShape);
                    }
                case GrapeCity.DataVisualization.Options.TrackerType.CrossY:
                    {
                        if (this._swapAxes())
                        {
                            var angle = xValueForCalc;
                            var minPoint = this._calculatePointLocation(radiusFactor * innerRadiusFactor, centerPoint, angle);
                            var maxPoint = this._calculatePointLocation(radiusFactor, centerPoint, angle);
                            return new _TrackStraightLine((trackOption as GrapeCity.DataVisualization.Options.ITrackLineOption), minPoint, maxPoint, this._shape() as _RectangleShape);
                        }
                        return new _RadialTrackLine((trackOption as GrapeCity.DataVisualization.Options.ITrackLineOption), centerPoint.x, centerPoint.y, xValueForCalc, startAngle, sweep, this._shape() as _RectangleShape);
                    }
                // Tracker types other than the two cross types get no tracker.
                default: return null;
            }
        }

        /// <summary>
        /// Converts polar to screen coordinates: angle 0 with radius 50 yields (center.x + 50,
        /// center.y).
        /// </summary>
        private IPoint _calculatePointLocation(double radius, IPoint centerPoint, double angle)
        {
            var x = centerPoint.x + Math.cos(angle) * radius;
            var y = centerPoint.y + Math.sin(angle) * radius;
            return new Point(x, y);
        }

        public override IShape _backgroundShape()
        {
            // The shape is built once and then returned from the field. It stays null and is
            // retried on later calls while either axis is not radial.
            if (___backgroundShape == null)
            {
                var xAxisView = this._getCartesianGroupView()._xAxisView();
                var yAxisView = this._getCartesianGroupView()._yAxisView();
                var cellWidth = this._getCartesianPlotView()._minDistanceInDimensionValues();
                // Without a known minimum spacing between dimension values, the band is one unit
                // wide.
                var width = cellWidth ?? 1;
                var value = this._getCartesianGroupView()._getXScaleValue(this);
                if (xAxisView is IRadialAxisView)
                {
                    if (yAxisView is IRadialAxisView)
                    {
                        var radialXAxisView = xAxisView as IRadialAxisView;
                        var radialYAxisView = yAxisView as IRadialAxisView;
                        var center = new Point(radialYAxisView._cx, radialYAxisView._cy);

                        // With swapped axes x is angular, so the band spans value ± half the width
                        // in x, clamped to the x scale's minimum and maximum. Example: value 3 and
                        // width 1 give 2.5..3.5 before scaling. The y scale's maximum and minimum
                        // are passed alongside the low x value and the high-minus-low span.
                        if (this._swapAxes())
                        {
                            var baseValueRadius = radialYAxisView._scaleModel._value(radialYAxisView._scaleModel._maximum);
                            var zeroValueRadius = radialYAxisView._scaleModel._value(radialYAxisView._scaleModel._minimum);
                            var valueRadiusLow = radialXAxisView._scaleModel._value(Math.max(new double?[] { (value != null ? value.Value : 0) - width * 0.5, radialXAxisView._scaleModel._minimum }));
                            var valueRadiusHigh = radialXAxisView._scaleModel._value(Math.min(new double?[] { (value != null ? value.Value : 0) + width * 0.5, radialXAxisView._scaleModel._maximum }));
                            var baseValue = baseValueRadius ?? 0;
                            var zeroValue = zeroValueRadius ?? 0;
                            var valueRadiusLowValue = valueRadiusLow ?? 0;
                            var valueRadiusHighValue = valueRadiusHigh ?? 0;
                            ___backgroundShape = new _DonutShape(center, baseValue, zeroValue, valueRadiusLowValue, valueRadiusHighValue - valueRadiusLowValue);
                        }
                        else
                        {
                            // Without swapping x is radial, so the band runs from value + offset -
                            // width/2 to value + offset + width/2, clamped to the x scale. It
                            // covers the y axis's whole start angle and sweep. Example: value 2,
                            // offset 0.5 and width 1 give radii for 2..3.
                            var radiusOffset = radialXAxisView._getRadiusOffset();
                            var outerRadius = radialXAxisView._scaleModel._value(Math.min(new double?[] { (value != null ? value.Value : 0) + radiusOffset + width * 0.5, radialXAxisView._scaleModel._maximum }));
                            var innerRadius = radialXAxisView._scaleModel._value(Math.max(new double?[] { (value != null ? value.Value : 0) + radiusOffset - width * 0.5, radialXAxisView._scaleModel._minimum }));
                            var startAngle = radialYAxisView._startAngle();
                            var sweep = radialYAxisView._sweep;
                            ___backgroundShape = new _DonutShape(center, outerRadius ?? 0, innerRadius ?? 0, startAngle, sweep);
                        }
                    }
                }
            }

            return ___backgroundShape;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Base layout runs first, and the radial placement below then overrides the rectangle.
            base._layoutContent(render, rectangle, context);
            var cartesianGroupView = this._getCartesianGroupView();
            var xAxisView = cartesianGroupView._xAxisView();
            var yAxisView = cartesianGroupView._yAxisView();
            var xValue = cartesianGroupView._getXScaleValue(this);
            var yValue = cartesianGroupView._getYScaleValue(this);
            var xDisplayValue = xAxisView._scaleModel._value(xValue);
            var yDisplayValue = yAxisView._scaleModel._value(yValue.upperY);

            // A null or NaN scaled value on either axis hides the point and leaves it out of the
            // plot's visual views.
            if (xDisplayValue != null && !Functions.isNaN(xDisplayValue) && yDisplayValue != null && !Functions.isNaN(yDisplayValue))
            {
                var radius = xDisplayValue;
                var angel = yDisplayValue;
                // With swapped axes the scaled y is the radius and the scaled x is the angle.
                if (this._swapAxes())
                {
                    var value = radius;
                    radius = angel;
                    angel = value;
                }

                var sizeFactor = this.size;
                var styleSymbolSize = this._getStyleSymbolSize();
                // The size factor scales the style size: style 10 with size 1.5 gives 15, and with
                // no factor it stays 10.
                var symbolSize = sizeFactor.HasValue ? styleSymbolSize * sizeFactor.Value : styleSymbolSize;
                var x = Math.cos(angel) * radius.Value + cartesianGroupView._cx();
                var y = Math.sin(angel) * radius.Value + cartesianGroupView._cy();
                // The square is centered on the computed position: x = 100 and symbolSize 15 put
                // its left edge at 92.5.
                this._updateRectangle(new Rect((x - (symbolSize / 2)), (y - (symbolSize / 2)), symbolSize, symbolSize));

                var visualViews = cartesianGroupView._getCartesianPlotView()._visualViews;
                // Visible points are appended to the plot's shared visual view list during each
                // layout pass.
                ArrayExtension.push(visualViews, new IView[] { this });
                this._visible = true;
            }
            else
            {
                this._visible = false;
            }
        }

        public override IDataLabelView _createDataLabelView(GrapeCity.DataVisualization.Options.IPlotConfigTextOption option)
        {
            var dataLabel = this._dataLabel();
            if (dataLabel == null)
            {
                return null;
            }

            // Reached only when a data label exists, otherwise null was returned above.
            return new _RadialSymbolDataLabelView(this, dataLabel, option);
        }

        /// <summary>
        /// Reads the group view's center each time it is asked for, rather than storing it.
        /// </summary>
        public double _radialCenterX
        {
            get
            {
                return _getCartesianGroupView()._cx();
            }
        }

        public double _radialCenterY
        {
            get
            {
                return _getCartesianGroupView()._cy();
            }
        }
    }
}
