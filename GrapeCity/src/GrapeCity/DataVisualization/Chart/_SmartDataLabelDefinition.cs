/*
 * Builds radial data-label views for chart points and the overlay that draws them. A radial bar
 * point anchors its label at the middle of its arc. Any other cartesian point anchors its label by
 * treating its scaled x value as a radius and its scaled y value as an angle around the group
 * center. Both paths set a minimum radius from half the shorter side of the layout rectangle plus
 * the option offset. Both fall back to the series color when the point has no color of its own.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _SmartDataLabelDefinition : _BaseDataLabelDefinition<IPlotConfigTextOption> {
        public _SmartDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option) : base(plotDefinition, option, OverlayDisplay.Front) {
        }

        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker => _PlotConfigTextOptionCloneMarker._plotConfigTextOptionCloneMarker;

        public override IDataLabelView _getDataLabelView(IPointView pointView) {
            return this._getSmartDataLabelView(pointView);
        }

        /// <summary>
        /// Returns null when the point has no data label, when it is not a cartesian point, or when
        /// its scaled coordinates are null or NaN.
        /// </summary>
        protected IRadialSmartDataLabelView _getSmartDataLabelView(IPointView pointView) {
            var dataLabel = pointView._dataLabel();
            if (dataLabel == null) {
                return null;
            }

            var option = pointView.text as IPlotConfigTextOption;

            // This check runs before the general cartesian case, so radial bar points always take
            // this branch even if they also match ICartesianPointView.
            if (pointView is IBarRadialCartesianPointView) {
                var point = pointView as IBarRadialCartesianPointView;
                // The label angle is the middle of the bar's arc: for example, a start of 0.5 and
                // a sweep of 1 give 1.0.
                var angle = point._getStartAngle() + point._getSweep() / 2;
                var radius = point._getRadius();
                var centerCoord = point._getPointCoordOnDonutShape(angle, radius);

                var layoutview = point._getPlotView()._getLayoutView();
                var rect = layoutview._rectangle();

                // For example, a 400 by 300 rectangle with an offset of 10 gives 150 + 10 = 160; a
                // NaN offset counts as 0.
                var centerOffset = ((rect.width < rect.height) ? rect.width / 2 : rect.height / 2) +
                    ((!Functions.isNaN(option.offset)) ? option.offset : 0);

                var itemColor = point.color;
                if (itemColor == null) {
                    itemColor = point._getCartesianSeriesView().color;
                }
                var barRadialPlotView = point._getPlotView() as IBarCartesianPlotView;

                return new _RadialSmartDataLabelView(option, point, barRadialPlotView._getCenter().x, barRadialPlotView._getCenter().y, angle, centerOffset,
                    centerCoord.x, centerCoord.y, dataLabel, barRadialPlotView, itemColor);
            }

            #region point
            if (pointView is ICartesianPointView) {
                var point = pointView as ICartesianPointView;

                var seriesView = point._getCartesianSeriesView();
                var groupView = seriesView._getCartesianGroupView();
                var xAxisView = groupView._xAxisView();
                var yAxisView = groupView._yAxisView();

                var xValue = groupView._getXScaleValue(point);
                var yValue = groupView._getYScaleValue(point);

                // The x scale value becomes the polar radius, and the y scale value becomes the
                // angle used with cos and sin below.
                var x = xAxisView._scaleModel._value(xValue);

                double? y = double.NaN;
                // For range points, the larger of the lower and upper y is used, so the label sits
                // at the range's far end.
                if (!point._isRangePointView()) {
                    y = yAxisView._scaleModel._value(yValue.upperY);
                } else {
                    y = yAxisView._scaleModel._value(Math.max(yValue.lowerY, yValue.upperY));
                }

                if (x == null || y == null || Functions.isNaN(x) || Functions.isNaN(y)) {
                    return null;
                }

                var kX = groupView._getXOffset();
                // A missing x offset counts as 0, which leaves cx and cy at the group center.
                double? dx = kX.HasValue ? kX : 0;

                // The center is shifted along the label angle by the offset times the radius: for
                // example, an offset of 0.1 and x = 100 move it 10 units.
                var cx = groupView._cx() + dx.Value * Math.cos(y) * x.Value;

                var cy = groupView._cy() + dx.Value * Math.sin(y) * x.Value;

                var rAngle = y.Value;

                var ele = groupView._getCartesianPlotView()._getLayoutView()._rectangle();
                var minRadius = ((ele.width < ele.height) ? ele.width / 2 : ele.height / 2) +
                    ((!Functions.isNaN(option.offset)) ? option.offset : 0);

                // The label anchor lies one radius out from the shifted center, along the same
                // angle.
                var labelX = cx + Math.cos(rAngle) * x.Value;
                var labelY = cy + Math.sin(rAngle) * x.Value;

                var itemColor = pointView.color;
                if (itemColor == null) {
                    itemColor = point._getCartesianSeriesView().color;
                }

                return new _RadialSmartDataLabelView(option, pointView, groupView._cx(), groupView._cy(), rAngle, minRadius, labelX,
                    labelY, dataLabel, pointView._getPlotView(), itemColor);
            }
            else {
                return null;
            }
            #endregion
        }

        /// <summary>
        /// Only cartesian plot views get a smart label overlay; any other plot view gets null.
        /// </summary>
        public override IOverlayView _buildOverlayView(IPlotView plotView) {
            if (plotView is ICartesianPlotView) {
                return new _SmartDataLabelOverlayView(plotView as ICartesianPlotView, this);
            }

            return null;
        }
    }
}
