/*
 * Builds and paints a point's background band and works out its marker size and shape.
 * _renderBackground skips filtered points and takes the fill from the point's backgroundColor and
 * then from a fill option in the render context. It gets the shape from _backgroundShape and draws
 * a rectangle or a donut segment, rounded when the path utility returns a path.
 * _buildRadialBackgroundShape makes the donut segment for layouts where both axes are radial. The
 * symbol getters try a fixed chain of style sources, from the point itself out to the plot
 * configuration, and stop at the first one that sets a value.
 */
using System;
using GrapeCity.DataVisualization.Options;
using TsMath = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView
    {
        /// <summary>
        /// Returns null unless both axis views are radial. Otherwise the band covers one slot
        /// around the point: its x scale value plus or minus half the plot's minimum distance
        /// between dimension values, clamped to the angular axis scale's minimum and maximum.
        /// </summary>
        protected IShape _buildRadialBackgroundShape()
        {
            var xAxis = this._getCartesianGroupView()._xAxisView();
            var yAxis = this._getCartesianGroupView()._yAxisView();

            var minDisplayDistance = this._getCartesianPlotView()._minDistanceInDimensionValues();

            // With no minimum distance the slot is one scale unit wide, so it reaches half a unit
            // to each side of the point.
            var minDisplayDistanceInScaleValue = minDisplayDistance ?? 1d;

            var fromDistanceInScaleValue = this._getCartesianGroupView()._getXScaleValue(this);

            // The scale values above are computed before this check, but they are only used when
            // both axes are radial.
            if (!(xAxis is IRadialAxisView) || !(yAxis is IRadialAxisView))
            {
                return null;
            }

            var angularAxis = xAxis as IRadialAxisView;
            var radiusAxis = yAxis as IRadialAxisView;

            var center = new Point(radiusAxis._cx, radiusAxis._cy);

            // Swapped axes give a wedge. The radius runs over the whole radius axis, from its
            // scale minimum to its maximum. The angle covers only the point's slot. For example, x
            // value 3 with distance 1 gives 2.5 to 3.5, clamped and then mapped to angles, and the
            // sweep is endAngle minus startAngle.
            if (_swapAxes())
            {
                var maxValueOfY = radiusAxis._scaleModel._value(radiusAxis._scaleModel._maximum);
                var minValueOfY = radiusAxis._scaleModel._value(radiusAxis._scaleModel._minimum);

                var minValueOfX = angularAxis._scaleModel._value(TsMath.max(new double?[] { (fromDistanceInScaleValue ?? 0d) - minDisplayDistanceInScaleValue * 0.5, angularAxis._scaleModel._minimum }));
                var maxValueOfX = angularAxis._scaleModel._value(TsMath.min(new double?[] { (fromDistanceInScaleValue ?? 0d) + minDisplayDistanceInScaleValue * 0.5, angularAxis._scaleModel._maximum }));

                // A scale value that maps to null falls back to 0.
                double outerRadius = maxValueOfY ?? 0;
                double innerRadius = minValueOfY ?? 0;

                double startAngle = minValueOfX ?? 0;
                double endAngle = maxValueOfX ?? 0;

                return new _DonutShape(center, outerRadius, innerRadius, startAngle, endAngle - startAngle);
            }
            else
            {
                // Without swapping the band is a ring. The slot, shifted by _getRadiusOffset, is
                // mapped through the angular axis scale to an inner and outer radius. The ring
                // spans the radius axis's full sweep from its start angle. For example, x 2 with
                // offset 0 and distance 1 gives 1.5 to 2.5 before mapping.
                var radiusOffset = angularAxis._getRadiusOffset();
                var maxRadius = angularAxis._scaleModel._value(TsMath.min(new double?[] { (fromDistanceInScaleValue ?? 0d) + radiusOffset + minDisplayDistanceInScaleValue * 0.5, angularAxis._scaleModel._maximum }));
                var minRadius = angularAxis._scaleModel._value(TsMath.max(new double?[] { (fromDistanceInScaleValue ?? 0d) + radiusOffset - minDisplayDistanceInScaleValue * 0.5, angularAxis._scaleModel._minimum }));

                double outerRadius = maxRadius ?? 0;
                double innerRadius = minRadius ?? 0;

                return new _DonutShape(center, outerRadius, innerRadius, radiusAxis._startAngle(), radiusAxis._sweep);
            }
        }

        public virtual void _renderBackground(IRender render, IRenderContext context)
        {
            // Points that are filtered, or whose scale filtering marks them FilterOut or Empty,
            // get no background.
            if (!this.IsScaleUnfiltered())
            {
                return;
            }

            var backgroundColor = this.backgroundColor;
            var backgroundColorInRender = this._backgroundColor(context);
            // Neither fill source is set, so there is nothing to paint.
            if (backgroundColorInRender == null && backgroundColor == null)
            {
                return;
            }

            // A null shape also ends drawing here. All early returns happen before beginTransform,
            // so it always pairs with restoreTransform.
            var backgroundShape = this._backgroundShape();
            if (backgroundShape == null)
            {
                return;
            }

            render.beginTransform();
            if (backgroundColor != null)
            {
                render.fill = backgroundColor;
            }
            // The context fill option is applied after the plain color, so it can override it when
            // both are present.
            if (backgroundColorInRender != null)
            {
                _OptionUtility._applyFillOption(render, backgroundColorInRender);
            }

            // The same border radius goes to both shape kinds. When the path builder returns null,
            // plain drawing is used instead.
            var backgroundBorderRadius = this._getStyleBorderRadius();

            if (backgroundShape is _RectangleShape)
            {
                // The shape stores a center, so half the size is subtracted to get the top-left
                // corner. For example, center (50,40) and size 20x10 give a rectangle at (40,35).
                IPath backgroundPath = _PathUtility._buildRectangleWithBorderRadius((backgroundShape as _RectangleShape).center.x - (backgroundShape as _RectangleShape).size.width / 2.0, (backgroundShape as _RectangleShape).center.y - (backgroundShape as _RectangleShape).size.height / 2.0, (backgroundShape as _RectangleShape).size.width, (backgroundShape as _RectangleShape).size.height, backgroundBorderRadius);
                if (backgroundPath != null)
                { // When using border radius.
                    render.drawPath(backgroundPath, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter);
                }
                else
                { // When not using border radius.
                    render.drawRect((backgroundShape as _RectangleShape).center.x - (backgroundShape as _RectangleShape).size.width / 2.0, (backgroundShape as _RectangleShape).center.y - (backgroundShape as _RectangleShape).size.height / 2.0, (backgroundShape as _RectangleShape).size.width, (backgroundShape as _RectangleShape).size.height);
                }
            }
            else if (backgroundShape is _DonutShape)
            {
                // Uses the same rounded-or-plain pattern as the rectangle, with center, outer and
                // inner radius, start angle and sweep passed unchanged. Shapes of any other type
                // draw nothing, but the transform is still restored.
                IPath backgroundPath = _PathUtility._buildDonutSegmentWithBorderRadius((backgroundShape as _DonutShape).center.x, (backgroundShape as _DonutShape).center.y, (backgroundShape as _DonutShape).radius, (backgroundShape as _DonutShape).innerRadius, (backgroundShape as _DonutShape).startAngle, (backgroundShape as _DonutShape).sweepAngle, backgroundBorderRadius);
                if (backgroundPath != null)
                { // When using border radius.
                    render.drawPath(backgroundPath, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter);
                }
                else
                { // When not using border radius.
                    render.drawDonut((backgroundShape as _DonutShape).center.x, (backgroundShape as _DonutShape).center.y, (backgroundShape as _DonutShape).radius, (backgroundShape as _DonutShape).innerRadius, (backgroundShape as _DonutShape).startAngle, (backgroundShape as _DonutShape).sweepAngle);
                }
            }

            render.restoreTransform();
        }

        /// <summary>
        /// True only when the point is not filtered and its scale filter type is neither FilterOut
        /// nor Empty.
        /// </summary>
        private bool IsScaleUnfiltered()
        {
            if (this._isFiltered())
            {
                return false;
            }
            var scaleFilteredType = _dataScaleFilteredType;
            if (scaleFilteredType == _DataScaleFilteredType.FilterOut)
            {
                return false;
            }
            if (scaleFilteredType == _DataScaleFilteredType.Empty)
            {
                return false;
            }
            return true;
        }

        public bool _isPositive()
        {
            // Passes the display value's numeric value, or null when there is no display value, to
            // the plot view's _yPositive.
            var yPositive = (this._getPlotView() as ICartesianPlotView)._yPositive(this._getDisplayValue() is var displayValue && displayValue != null ? (double?)displayValue.value : (double?)null);
            return yPositive;
        }

        /// <summary>
        /// Tries four sources in order: the point's internal style, the series view's internal
        /// style, the series data model's style, then the plot configuration style. The first
        /// non-null symbolSize wins, and the default is 10.
        /// </summary>
        public override double _getStyleSymbolSize()
        {
            double? symbolSize = default;
            IDataPointStyleOption seriesStyle;
            seriesStyle = this._internalStyle();
            if (seriesStyle != null)
            {
                symbolSize = seriesStyle.symbolSize;
            }
            if (symbolSize == null)
            {
                seriesStyle = (this._getCartesianSeriesView() as ICartesianSeriesView)._internalStyle();
                if (seriesStyle != null)
                {
                    symbolSize = seriesStyle.symbolSize;
                }
            }
            if (symbolSize == null)
            {
                seriesStyle = (this._getCartesianSeriesView() as ICartesianSeriesView)._getCartesianSeriesDataModel()._seriesStyle();
                if (seriesStyle != null)
                {
                    symbolSize = seriesStyle.symbolSize;
                }
            }
            if (symbolSize == null)
            {
                seriesStyle = this._getDefinition()._plotConfigOption.style;
                if (seriesStyle != null)
                {
                    symbolSize = seriesStyle.symbolSize;
                }
            }
            if (symbolSize == null)
            {
                return 10;
            }
            return symbolSize.Value;
        }

        /// <summary>
        /// Uses the same four-source order as the size lookup, but a null or empty string counts as
        /// unset. Returns null when no source names a shape, so callers must handle a missing
        /// shape.
        /// </summary>
        public override string _getStyleSymbolShape()
        {
            IDataPointStyleOption seriesStyle = this._internalStyle();
            if (seriesStyle == null || seriesStyle.symbolShape == null || seriesStyle.symbolShape == "")
            {
                seriesStyle = (this._getCartesianSeriesView() as ICartesianSeriesView)._internalStyle();
            }
            if (seriesStyle == null || seriesStyle.symbolShape == null || seriesStyle.symbolShape == "")
            {
                seriesStyle = (this._getCartesianSeriesView() as ICartesianSeriesView)._getCartesianSeriesDataModel()._seriesStyle();
            }
            if (seriesStyle == null || seriesStyle.symbolShape == null || seriesStyle.symbolShape == "")
            {
                seriesStyle = this._getDefinition()._plotConfigOption.style;
            }
            if (seriesStyle == null || seriesStyle.symbolShape == null || seriesStyle.symbolShape == "")
            {
                return null;
            }
            return seriesStyle.symbolShape;
        }
    }
}
