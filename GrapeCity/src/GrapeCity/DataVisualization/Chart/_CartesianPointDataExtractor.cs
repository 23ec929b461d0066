/*
 * Turns the point views of a cartesian overlay slice into parallel x, y, point and index lists,
 * skipping filtered points. The y value comes from each point's stacked display value, chosen by
 * the range, lower-bound and origin-value flags. The x value comes from either the point's own
 * position or its group's x scale.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPointDataExtractor
    {
        public static IXyPoints extract(_CartesianOverlayDataSlice slice, bool isOriginValue = false, bool useXPos = false)
        {
            List<double?> xs = null, ys = null;
            List<ICartesianPointView> points = null;
            List<double> index = null;

            var pointViews = slice._pointViews();
            // A slice with no points yields null, not an empty result.
            if (pointViews == null || pointViews.Count == 0)
            {
                return null;
            }

            xs = new List<double?>();
            ys = new List<double?>();
            points = new List<ICartesianPointView>();
            index = new List<double>();
            for (var i = 0d; i < pointViews.Count; i++)
            {
                var pointView = pointViews.get(i);
                if (pointView._isFiltered())
                {
                    continue;
                }

                var y = getAxisYValue(pointView, isOriginValue, slice.isLower, slice.isRange);
                if (useXPos)
                {
                    xs.push(pointView._getXPos());
                }
                else
                {
                    xs.push(getAxisXValue(pointView));
                }
                ys.push(y);
                points.push(pointView);
                // index keeps the position in the unfiltered list, so with point 1 of four
                // filtered it is [0, 2, 3] while the other lists hold three entries each.
                index.push(i);
            }

            IXyPoints result = new XyPoints();
            result.xs = xs;
            result.ys = ys;
            result.points = points;
            result.index = index;
            return result;
        }

        public static double? getAxisYValue(ICartesianPointView pointView, bool isOriginValue, bool useLower, bool isRange = false)
        {
            INumberStackValue stackValue = pointView._getDisplayValue();
            if (stackValue == null)
            {
                return null;
            }
            // For range slices isOriginValue is ignored: the lower edge reads previous and the
            // upper edge reads value.
            if (isRange)
            {
                if (useLower)
                {
                    return stackValue.previous;
                }
                return stackValue.value;
            }
            // Gives the point's own share of a stack, e.g. value 7 over previous 4 returns 3; a
            // null value counts as 0 here.
            if (isOriginValue && stackValue.previous != null)
            {
                double value = stackValue.value ?? 0d;
                return value - stackValue.previous;
            }
            return stackValue.value;
        }

        public static double? getAxisXValue(ICartesianPointView pointView)
        {
            return pointView._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(pointView);
        }
    }
}
