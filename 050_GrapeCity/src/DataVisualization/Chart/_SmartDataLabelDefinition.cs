/*
 * Builds radial "smart" data labels for points on a circular cartesian plot and supplies the
 * overlay that arranges them around the circle. When asked for a point's label, the definition
 * first checks that the point has a data label. It then anchors the label in one of two ways: bar
 * radial points at the middle of their arc, other cartesian points at coordinates computed from
 * their scaled x and y values. Both ways set the label distance to half the layout's shorter side
 * plus any option offset, and use the series color when the point has none.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.TypeScriptEnum;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SmartDataLabelDefinition : _BaseDataLabelDefinition<IPlotConfigTextOption>
    {
        public _SmartDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option)
                : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }

        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker
        {
            get
            {
                return _PlotConfigTextOptionCloneMarker._plotConfigTextOptionCloneMarker;
            }
        }

        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            return this._getSmartDataLabelView(pointView);
        }

        /// <summary>
        /// Returns null when the point has no data label, when its x or y value maps to null or
        /// NaN, or when it is neither a bar radial point nor a cartesian point; the overlay skips
        /// points that get null.
        /// </summary>
        protected IRadialSmartDataLabelView _getSmartDataLabelView(IPointView pointView)
        {
            var dl = pointView._dataLabel();
            if (dl == null)
            {
                return null;
            }

            var option = pointView.text as IPlotConfigTextOption;
            if (pointView is IBarRadialCartesianPointView)
            {
                var barPoint = pointView as IBarRadialCartesianPointView;
                // The label aims at the middle of the bar's arc; for example, a start of 0.5 and a
                // sweep of 1 give 1.0.
                var midAngle = barPoint._getStartAngle() + barPoint._getSweep() / 2;

                var radius = barPoint._getRadius();
                var pointCoordOnDonutShape = barPoint._getPointCoordOnDonutShape(midAngle, radius);

                var rect = barPoint._getPlotView()._getLayoutView()._rectangle();
                var minSideLength = rect.width < rect.height ? rect.width : rect.height;

                // Example: a 400 by 300 layout gives 150, and an option offset of 10 makes it 160;
                // a NaN offset counts as 0.
                var offset = minSideLength / 2 + (!Functions.isNaN(option.offset) ? option.offset : 0);

                var color = barPoint.color;
                if (color == null)
                {
                    color = barPoint._getCartesianSeriesView().color;
                }

                var plotView = barPoint._getPlotView() as IBarCartesianPlotView;
                return new _RadialSmartDataLabelView(
                        option, barPoint,
                        plotView._getCenter().x, plotView._getCenter().y,//Center on plot.
                        midAngle, offset,
                        pointCoordOnDonutShape.x, pointCoordOnDonutShape.y,//Center on its donut bar.
                        dl, plotView,
                        color);
            }

            if (pointView is ICartesianPointView)
            {
                var cartesianPoint = pointView as ICartesianPointView;
                var groupView = cartesianPoint._getCartesianSeriesView()._getCartesianGroupView();
                var xAxisView = groupView._xAxisView();
                var yAxisView = groupView._yAxisView();

                double? xScale = groupView._getXScaleValue(cartesianPoint);
                _YValueRange yScale = groupView._getYScaleValue(cartesianPoint);

                double? xValue = xAxisView._scaleModel._value(xScale);
                double? yValue = double.NaN;

                // For range points the larger of the two bounds is used, so the label sits at the
                // outer end of the range.
                if (cartesianPoint._isRangePointView())
                {
                    yValue = yAxisView._scaleModel._value(Math.max(yScale.lowerY, yScale.upperY));
                }
                else
                {
                    yValue = yAxisView._scaleModel._value(yScale.upperY);
                }

                // A point whose x or y cannot be mapped to a value gets no label.
                if (xValue == null)
                {
                    return null;
                }

                if (Functions.isNaN(xValue))
                {
                    return null;
                }

                if (yValue == null)
                {
                    return null;
                }

                if (Functions.isNaN(yValue))
                {
                    return null;
                }

                // The coefficient scales how far the anchor moves from the group center along the
                // point's angle.
                var offsetCoefficient = groupView._getXOffset();

                // Default for column series
                if (offsetCoefficient == null)
                {
                    offsetCoefficient = (0.0);
                }

                // yValue is used as an angle and xValue as a distance; with the default
                // coefficient of 0 the anchor is exactly the group center.
                double x = groupView._cx() + (offsetCoefficient.Value * Math.cos(yValue) * xValue.Value);
                double y = groupView._cy() + (offsetCoefficient.Value * Math.sin(yValue) * xValue.Value);
                double angle = yValue.Value;

                var rect = groupView._getCartesianPlotView()._getLayoutView()._rectangle();
                var minSideLength = rect.width < rect.height ? rect.width : rect.height;

                var labelOffset = minSideLength / 2 + (!Functions.isNaN(option.offset) ? option.offset : 0);//The distance from its center point.

                // Moves xValue further along the same angle to get the point position that the
                // label points at.
                var x1 = x + Math.cos(angle) * xValue.Value;
                var y1 = y + Math.sin(angle) * xValue.Value;

                var color = cartesianPoint.color;
                if (color == null)
                {
                    color = cartesianPoint._getCartesianSeriesView().color;
                }

                return new _RadialSmartDataLabelView(option,
                    pointView,
                    groupView._cx(),
                    groupView._cy(),//Center on plot.
                    angle,
                    labelOffset,
                    x1,
                    y1,//Center on its donut bar.
                    dl,
                    pointView._getPlotView(),
                    color);
            }

            return null;
        }

        /// <summary>
        /// Non-cartesian plot views get null, so no label overlay is created for them.
        /// </summary>
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            if (plotView is ICartesianPlotView)
            {
                return new _SmartDataLabelOverlayView(plotView as ICartesianPlotView, this);
            }
            else
            {
                return null;
            }
        }
    }
}
