/*
 * Base for data labels on radial charts. It supplies a default stroke colour from the owning point
 * view, the radius of the radial Y axis, and a test that picks inside or outside placement for a
 * label at a given angle. Subclasses may override the radius calculation.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _RadialDataLabelView<TPointView> :
        _PointDataLabelView<TPointView> where TPointView : ICartesianPointView
    {
        public _RadialDataLabelView(TPointView pointView, IDataLabelContent content, IPlotConfigTextOption option) :
            base(pointView, content, option)
        {

        }

        public ICartesianPointView _cartesianPointView()
        {
            return (ICartesianPointView)_ownerView;
        }

        protected override IColor _defaultStrokeColor()
        {
            // Prefers the point's legend colour and falls back to the series colour only when that
            // is null.
            IColor color = _cartesianPointView()._legendColor;
            if (color == null)
            {
                color = _cartesianPointView()._getCartesianSeriesView().color;
            }

            return color;
        }

        /// <summary>
        /// Returns null when there is no radial Y axis. Otherwise it returns that axis's radius.
        /// </summary>
        protected virtual double? _calculateRadius(IRadialAxisView axisY, double sweep)
        {
            if (axisY == null)
            {
                return null;
            }

            return axisY._radius;
        }

        /// <summary>
        /// Pushes (x, y) by one label width and height toward the side where the angle `sweep`
        /// points, then reports Inside if the shifted point lies beyond the circle. For example,
        /// with centre (0,0), radius 100, sweep 0, x = 90, y = 0 and width 20, x becomes 110 and y
        /// stays 0. Since 110² &gt; 100², the result is Inside.
        /// </summary>
        protected TextPosition _calculateTextAutoPositionBy(double x, double y, IPoint center, double radius, double sweep, ISize labelSize)
        {
            IPoint newPoint = new Point(
                center.x + Math.cos(sweep) * radius,
                center.y + Math.sin(sweep) * radius
            );
            // An exact tie with the centre coordinate leaves that axis unshifted, as happens for y
            // when sweep is 0.
            if (newPoint.x > center.x)
            {
                x += labelSize.width;
            }
            else if (newPoint.x < center.x)
            {
                x -= labelSize.width;
            }

            if (newPoint.y > center.y)
            {
                y += labelSize.height;
            }
            else if (newPoint.y < center.y)
            {
                y -= labelSize.height;
            }

            if ((x - center.x) * (x - center.x) + (y - center.y) * (y - center.y) > radius * radius)
            {
                return TextPosition.Inside;
            }
            else
            {
                return TextPosition.Outside;
            }
        }
    }
}
