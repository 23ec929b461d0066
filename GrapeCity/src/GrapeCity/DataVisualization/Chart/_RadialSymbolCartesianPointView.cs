/*
 * Places and decorates a single symbol point on a polar (radial) cartesian plot, where one axis
 * gives the radius and the other the angle. Layout converts the point's scale values to pixel
 * radius and angle, swapping them when the series swaps axes, then centres a square symbol
 * rectangle there. Tracker lines and the cached background band reuse the same axis pair and the
 * same swap rule. Attachment, data label and centre members give other chart parts the radial
 * geometry they need.
 */
using System.Numerics;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    /** @ignore */
    public class _RadialSymbolCartesianPointView : _BaseSymbolCartesianPointView, IRadialSymbolPoint
    {
        public _RadialSymbolCartesianPointView(ICartesianSeriesView plotView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder)
            : base (plotView, data, index, pointStyleBuilder)
        {
        }

        public override AttachmentAgentManager _getAttachmentAgentManager()
        {
            // A new manager holding one agent is built on each call; nothing is cached.
            return new AttachmentAgentManager(new AttachmentAgent[] { new _CartesianRadialSymbolPointViewPointAttachmentAgent(this) });
        }

        /// <summary>
        /// The x axis is treated as the radial axis and the y axis as the angular one; a missing
        /// scaled value falls back to 0, and start angle and sweep come from the radial axis.
        /// </summary>
        protected override ITracker _getTrackerWithOption(ITrackerOption option)
        {
            ICartesianGroupView cartesianGroupView = _getCartesianGroupView();
            IRadialAxisView radialAxis = cartesianGroupView._xAxisView() as IRadialAxisView;
            IRadialAxisView angularAxis = cartesianGroupView._yAxisView() as IRadialAxisView;
            var xScaleValue = cartesianGroupView._getXScaleValue(this);
            var yScaleValue = cartesianGroupView._getYScaleValue(this);
            double? xValue = radialAxis._scaleModel._value(xScaleValue);
            double? yValue = angularAxis._scaleModel._value(yScaleValue.upperY);
            double xLocation = xValue.HasValue ? xValue.Value : 0d;
            double yLocation = yValue.HasValue ? yValue.Value : 0d;
            double startAngle = radialAxis._startAngle();
            double sweep = radialAxis._sweep;
            IPoint center = cartesianGroupView._getCartesianPlotView()._getCenter();
            switch (option.type)
            {
                // Without swapped axes yLocation is an angle, so the X cross line is a spoke from
                // the inner radius out to the outer radius; with swapped axes it is a radius, so
                // the line becomes an arc.
                case TrackerType.CrossX:
                    {
                        if (_swapAxes())
                        {
                            return new _RadialTrackLine(option as ITrackLineOption, center.x, center.y, yLocation, startAngle, sweep, _shape() as _RectangleShape);
                        }
                        IPoint startPoint = _calcPointOnPolar(radialAxis._innerRadius * radialAxis._radius, center, yLocation);
                        IPoint endPoint = _calcPointOnPolar(radialAxis._radius, center, yLocation);
                        return new _TrackStraightLine(option as ITrackLineOption, startPoint, endPoint, _shape() as _RectangleShape);
                    }
                // This mirrors CrossX: xLocation is a radius (arc) normally and an angle (spoke)
                // when axes are swapped.
                case TrackerType.CrossY:
                    {
                        if (_swapAxes())
                        {
                            IPoint startPoint = _calcPointOnPolar(radialAxis._innerRadius * radialAxis._radius, center, xLocation);
                            IPoint endPoint = _calcPointOnPolar(radialAxis._radius, center, xLocation);
                            return new _TrackStraightLine(option as ITrackLineOption, startPoint, endPoint, _shape() as _RectangleShape);
                        }
                        return new _RadialTrackLine(option as ITrackLineOption, center.x, center.y, xLocation, startAngle, sweep, _shape() as _RectangleShape);
                    }
                // Tracker types other than the two cross lines produce no tracker.
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Converts polar to cartesian with the angle in radians, e.g. centre (100, 100), radius
        /// 50, angle 0 gives (150, 100).
        /// </summary>
        private IPoint _calcPointOnPolar(double radius, IPoint center, double angle)
        {
            double x = center.x + Math.cos(angle) * radius;
            double y = center.y + Math.sin(angle) * radius;
            return new Point(x, y);
        }

        /// <summary>
        /// The shape is built once and kept in ___backgroundShape; if the axes are not both radial
        /// it stays null, and each later call tries again.
        /// </summary>
        public override IShape _backgroundShape()
        {
            if (___backgroundShape == null)
            {
                IAxisView xAxis = _getCartesianGroupView()._xAxisView();
                IAxisView yAxis = _getCartesianGroupView()._yAxisView();
                double? minDistance = _getCartesianPlotView()._minDistanceInDimensionValues();
                // di is the smallest gap between dimension values, or 1 when unknown; the band
                // spans half of it on each side of the point, e.g. x = 3, di = 1 gives 2.5 to 3.5
                // before clamping to the axis range.
                double di = minDistance.HasValue ? minDistance.Value : 1d;
                double? xScaleValue = _getCartesianGroupView()._getXScaleValue(this);
                if (xAxis is IRadialAxisView && yAxis is IRadialAxisView)
                {
                    IRadialAxisView radialAxis = xAxis as IRadialAxisView;
                    IRadialAxisView angularAxis = yAxis as IRadialAxisView;
                    IPoint center = new Point(angularAxis._cx, angularAxis._cy);
                    double x = xScaleValue.HasValue ? xScaleValue.Value : 0d;
                    // With swapped axes the band is an angular slice spanning the whole radius
                    // range, from the scaled angular maximum to the scaled angular minimum;
                    // otherwise it is a ring spanning the full angular sweep.
                    if (_swapAxes())
                    {
                        double? innerValue = angularAxis._scaleModel._value(angularAxis._scaleModel._maximum);
                        double? outerValue = angularAxis._scaleModel._value(angularAxis._scaleModel._minimum);
                        double? startValue = radialAxis._scaleModel._value(Math.max(x - di * 0.5, radialAxis._scaleModel._minimum));
                        double? endValue = radialAxis._scaleModel._value(Math.min(x + di * 0.5, radialAxis._scaleModel._maximum));
                        double innerRadius = innerValue.HasValue ? innerValue.Value : 0d;
                        double outerRadius = outerValue.HasValue ? outerValue.Value : 0d;
                        double startAngle = startValue.HasValue ? startValue.Value : 0d;
                        double endAngle = endValue.HasValue ? endValue.Value : 0d;
                        // The sweep is the difference of the two scaled angles, so the slice
                        // covers exactly the clamped value range.
                        ___backgroundShape = new _DonutShape(center, innerRadius, outerRadius, startAngle, endAngle - startAngle);
                    }
                    else
                    {
                        // The radius offset of the axis shifts the band centre before half of di
                        // is added and removed.
                        double? upperValue = radialAxis._scaleModel._value(Math.min(x + radialAxis._getRadiusOffset() + di * 0.5, radialAxis._scaleModel._maximum));
                        double? lowerValue = radialAxis._scaleModel._value(Math.max(x + radialAxis._getRadiusOffset() - di * 0.5, radialAxis._scaleModel._minimum));
                        double startAngle = angularAxis._startAngle();
                        double sweep = angularAxis._sweep;
                        double upperRadius = upperValue.HasValue ? upperValue.Value : 0d;
                        double lowerRadius = lowerValue.HasValue ? lowerValue.Value : 0d;
                        ___backgroundShape = new _DonutShape(center, upperRadius, lowerRadius, startAngle, sweep);
                    }
                }
            }
            return ___backgroundShape;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The base layout runs first, then the rectangle set here replaces whatever position
            // it gives.
            base._layoutContent(render, rectangle, context);
            ICartesianGroupView cartesianGroupView = _getCartesianGroupView();
            IAxisView xAxis = cartesianGroupView._xAxisView();
            IAxisView yAxis = cartesianGroupView._yAxisView();
            var xScaleValue = cartesianGroupView._getXScaleValue(this);
            var yScaleValue = cartesianGroupView._getYScaleValue(this);
            double? xLocation = xAxis._scaleModel._value(xScaleValue);
            double? yLocation = yAxis._scaleModel._value(yScaleValue.upperY);
            // A point with a missing or NaN coordinate is hidden and is not added to the plot's
            // visual views.
            if (xLocation.HasValue && !isNaN(xLocation) && yLocation.HasValue && !isNaN(yLocation))
            {
                if (_swapAxes())
                {
                    // After this swap xLocation always holds the radius and yLocation the angle.
                    double? t = xLocation; xLocation = yLocation; yLocation = t;
                }
                double? sizeValue = size;
                double symbolSize = _getStyleSymbolSize();
                // The optional size scales the style's symbol size, e.g. symbol size 10 and size
                // 1.5 give s = 15; without a size the style size is used as is.
                double s = sizeValue.HasValue ? symbolSize * sizeValue.Value : symbolSize;
                double left = Math.cos(yLocation) * xLocation.Value + cartesianGroupView._cx(), top = Math.sin(yLocation) * xLocation.Value + cartesianGroupView._cy();
                // The rectangle is a square of side s centred on the polar position, e.g. s = 15
                // puts its corner 7.5 left and 7.5 above.
                _updateRectangle(new Rect(left - s / 2d, top - s / 2d, s, s));
                // Only points that are placed here are pushed into the plot view's visual views.
                ArrayExtension.push<IView>(cartesianGroupView._getCartesianPlotView()._visualViews, new IView[] { this });
                _visible = true;
            }
            else
            {
                _visible = false;
            }
        }

        public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
        {
            IDataLabelContent by = _dataLabel();
            // The label view is built only when data label content exists; otherwise null is
            // returned.
            if (by != null)
                return new _RadialSymbolDataLabelView(this, by, option);
            return null;
        }

        /// <summary>
        /// The polar centre is read live from the group view on each access rather than stored.
        /// </summary>
        public double _radialCenterX => _getCartesianGroupView()._cx();
        public double _radialCenterY => _getCartesianGroupView()._cy();

    }
}
