/*
 * Turns one overlay slice of stock points into matching x and y lists for a single price field.
 * extract walks the slice and skips filtered points and points with no usable price. For each kept
 * point it stores the axis x value, the price from _getY and the point itself at the same index.
 * _getY picks the price by field name and applies the plot's null display setting.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _StockPointDataExtractor
    {
        public static IXyPoints extract(
            ICartesianPlotView plotView,
            _CartesianOverlayDataSlice slice,
            string stockField)
        {
            var pointViews = slice._pointViews().asArray<IStockPointView>();
            // A missing or empty slice gives null rather than an empty result.
            if (pointViews == null || pointViews.Count == 0)
            {
                return null;
            }

            var xValues = new List<double?>();
            var yValues = new List<double?>();
            var points = new List<ICartesianPointView>();
            foreach (var pointView in pointViews)
            {
                if (pointView._isFiltered())
                {
                    continue;
                }

                var y = _getY(plotView, pointView, stockField);
                // Skipping here keeps xs, ys and points the same length and in step.
                if (y == null)
                {
                    continue;
                }

                xValues.push(_CartesianPointDataExtractor.getAxisXValue(pointView));
                yValues.push(y);
                points.push(pointView);
            }

            IXyPoints result = new XyPoints();
            result.xs = xValues;
            result.ys = yValues;
            result.points = points;
            return result;
        }

        static double? _getY(ICartesianPlotView plotView, IStockPointView pointView, string stockField)
        {
            double? value;
            // An unknown field name yields null, which is then handled like a missing price.
            switch (stockField)
            {
                case "low":
                    value = pointView.low;
                    break;
                case "open":
                    value = pointView.open;
                    break;
                case "high":
                    value = pointView.high;
                    break;
                case "close":
                    value = pointView.close;
                    break;
                default:
                    value = null;
                    break;
            }

            // Only the Zeros setting changes a missing price: a null close becomes 0 and is
            // plotted. Under any other setting it stays null, and extract drops the point.
            switch (value == null)
            {
                case true when plotView._showNulls() == ShowNulls.Zeros:
                    value = 0;
                    break;
            }

            return value;
        }
    }
}
