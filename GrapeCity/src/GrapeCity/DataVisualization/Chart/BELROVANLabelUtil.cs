/*
 * Turns a data label's near, far or center axis placement into a signed value of -1, 0 or 1 for a
 * point. The placement helpers combine the requested placement with the axis's far direction at
 * that point. On a Cartesian plot that direction is read from the plot's axes; other plot kinds
 * get a fixed 1 or -1.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class BELROVANLabelUtil
    {
        public static double yAxisPositionValue(IPointView view, DataLabelAxisPlacement placement)
        {
            if (placement == DataLabelAxisPlacement.Center)
                return 0;
            // Yields 1 when the far direction is positive and Far was asked for, or when it is not
            // positive and any non-Far placement was asked for; otherwise -1. For example, Far
            // with direction 1 gives xor(true, true) = false, so the result is 1.
            if (!xor(yAxisFarDirection(view) > 0, DataLabelAxisPlacement.Far == placement))
                return 1;
            return -1;
        }

        public static double xAxisPositionValue(IPointView view, DataLabelAxisPlacement placement)
        {
            if (placement == DataLabelAxisPlacement.Center)
                return 0;
            if (!xor(xAxisFarDirection(view) > 0, DataLabelAxisPlacement.Far == placement))
                return 1;
            return -1;
        }

        public static double yAxisFarDirection(IPointView pointView)
        {
            if (!(pointView is ICartesianPointView cartesianPointView))
                return 1;
            ICartesianPlotView plotView = cartesianPointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView();
            double? position = new double?();
            INumberStackValue displayValue = cartesianPointView._getDisplayValue();
            if (displayValue != null)
            {
                // A range point is placed at the midpoint of its two ends, and a missing end
                // counts as 0: value 10 and previous 4 give 7.
                if (cartesianPointView._isRangePointView())
                {
                    double? value = displayValue.value;
                    double start = value.HasValue ? value.Value : 0.0;
                    double? previous = displayValue.previous;
                    double end = previous.HasValue ? previous.Value : 0.0;
                    position = new double?((start + end) / 2.0);
                }
                else
                {
                    position = displayValue.value;
                }
            }
            // Without a display value the position stays null and is passed on as null.
            return plotView._yAxisDirection(position);
        }

        public static double xAxisFarDirection(IPointView pointView)
        {
            IPlotView plotView = pointView._getPlotView();
            if (plotView is ICartesianPlotView cartesianPlotView)
            {
                if (pointView is ICartesianPointView cartesianPointView)
                    return cartesianPlotView._xAxisDirection(cartesianPointView._getXPos());
                return 1.0;
            }
            // Sunburst plots reverse the x far direction. Every other non-Cartesian plot, and a
            // non-Cartesian point on a Cartesian plot, uses 1.
            if (plotView is IHierarchicalPlotView && plotView is ISunburstPlotView)
                return -1.0;
            return 1.0;
        }

        /// <summary>
        /// Plain exclusive or: true when exactly one argument is true.
        /// </summary>
        public static bool xor(bool a, bool b)
        {
            if (a)
                return !b;
            return b;
        }

        public static bool pointContains(IPointView pointview, IPoint pt)
        {
            return pointview._hitTest(pt, 0, (IPrediction<HitTestResult>) null) != null;
        }
    }
}
