/*
 * Colors a Cartesian series with a linear gradient laid along its value axis, so each value band
 * takes the color of its configured range and values outside all ranges take a fallback color.
 * _buildColor resolves the y axis minimum and maximum through the axis scale model and asks
 * _buildColorStops for stops normalized to 0..1 across that span. It places the gradient in user
 * space from minimum to maximum, horizontally when axes are swapped. The ranges and fallback color
 * are fixed at construction, and ResolveColor and BuildStopsForColor turn each range's color into
 * solid or rescaled gradient stops.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _PiecewiseXyCartesianPlotColorPolicy : IPlotColorPolicy
    {

        private readonly List<IColorRangeOption> _ranges;

        private readonly ICssColor _outOfRangeColor;

        public _PiecewiseXyCartesianPlotColorPolicy(List<IColorRangeOption> ranges, IColor outOfRangeColor)
        {
            this._ranges = ranges;
            // A gradient fallback is reduced to the color of its first stop, and any other non-CSS
            // color becomes null, which makes _buildColor return null.
            this._outOfRangeColor = this.ToCssColor(outOfRangeColor);
        }

        private ICssColor ToCssColor(IColor color)
        {
            if (color is ILinearGradientColor)
            {
                return new _CssColor(ArrayExtension.get((color as ILinearGradientColor).colorStops, 0).color);
            }
            else
            {
                if (color is ICssColor)
                {
                    return color as ICssColor;
                }
                else
                {
                    return null;
                }
            }

        }

        public IColor _buildColor(IView view)
        {
            if (this._ranges.Count == 0
                || this._outOfRangeColor == null)
            {
                return null;
            }

            if (!(view is ICartesianSeriesView))
            {
                return null;
            }

            var seriesView = (ICartesianSeriesView)view;
            var groupView = seriesView._getCartesianGroupView();

            // Series whose y values are range-encoded get no piecewise coloring.
            if (groupView._getCartesianGroupDataModel()._yValueDefinition() is
                IRangeValueEncodingDefinition)
            {
                return null;
            }

            var plotView = seriesView._getPlotView() as ICartesianPlotView;
            var scaleModel = groupView._yAxisView()._scaleModel;
            double? maximum = scaleModel._value(scaleModel._maximum);
            double? minimum = scaleModel._value(scaleModel._minimum);

            if (maximum == null
                || minimum == null)
            {
                return null;
            }

            List<IColorStop> stops;
            // When the axis span is zero, normalizing would divide by zero, so the whole gradient
            // uses the fallback color.
            if (minimum == maximum)
            {
                stops = new List<IColorStop>();
                stops.Add(new _ColorStop(this._outOfRangeColor.color, 0));
                stops.Add(new _ColorStop(this._outOfRangeColor.color, 1));
            }
            else
            {
                stops = this._buildColorStops(scaleModel, (double)minimum, (double)maximum, this._ranges);
            }

            if (stops.Count == 0)
            {
                return null;
            }

            // Gradient coordinates are the axis values themselves, so with swapped axes the value
            // axis runs along x.
            if (plotView._swapAxes())
            {
                return new _LinearGradientColor(GradientUnits.UserSpaceOnUse, (double)minimum, 0, (double)maximum, 0, stops, double.NaN);
            }

            return new _LinearGradientColor(GradientUnits.UserSpaceOnUse, 0, (double)minimum, 0, (double)maximum, stops, double.NaN);
        }

        /// <summary>
        /// Walks the ranges in list order, each running from the end of the previous accepted range
        /// to its own To value, normalized as (value - start) / (end - start). Example: with start
        /// 0, end 100 and ranges ending at 30 and 70, the stops are fallback at 0, the first color
        /// from 0 to 0.3, the second from 0.3 to 0.7, and fallback from 0.7 to 1.
        /// </summary>
        public List<IColorStop> _buildColorStops(IAxisScaleModel scaleModel, double start, double end, List<IColorRangeOption> ranges)
        {
            var stops = new List<IColorStop>()
            {
                new _ColorStop(this._outOfRangeColor.color, 0)
            };

            var range0 = start;

            for (var i = 0; i < ranges.Count; i++)
            {
                var range = ranges[i];
                var rangeMaximum = scaleModel._value(range.To);
                // Ranges whose end cannot be mapped onto the scale are skipped without moving the
                // range start.
                if (rangeMaximum == null)
                {
                    continue;
                }

                var from = (range0 - start) / (end - start);
                var to = ((double)rangeMaximum - start) / (end - start);

                // Once the previous range end lies past the axis maximum, no later range can be
                // visible.
                if (from > 1)
                {
                    break;
                }

                if (to > 1)
                {
                    to = 1;
                }

                // A range ending at or below the end of the last accepted range adds nothing and
                // leaves range0 unchanged.
                if (to <= from)
                {
                    continue;
                }

                var opt = this.ResolveColor(range.color);
                stops.push(this.BuildStopsForColor(opt, from, to).toArray());
                range0 = (double)rangeMaximum;
            }

            // The remainder above the last accepted range takes the fallback color, and its start
            // is capped at 1 so it never begins past the axis end.
            stops.push(this.BuildStopsForColor(this._outOfRangeColor, Math.Min((range0 - start) / (end - start), 1), 1).toArray());

            return stops;
        }

        /// <summary>
        /// A null option, or a color that is neither a CSS color nor a linear gradient, falls back
        /// to the out-of-range color.
        /// </summary>
        private IColor ResolveColor(IColorOption color)
        {
            IColor foreground = this._outOfRangeColor, configured;
            if (color != null)
            {
                configured = _OptionUtility._colorFromOption(color);
            }
            else
            {
                configured = foreground;
            }

            IColor result;
            if (configured is ILinearGradientColor)
            {
                result = configured;
            }
            else if (configured is ICssColor)
            {
                result = configured;
            }
            else
            {
                result = foreground;
            }

            return result;
        }

        private List<IColorStop> BuildStopsForColor(IColor color, double start, double end)
        {
            if (color is ICssColor)
            {
                var stops = new List<IColorStop>();
                var cssColor = color as ICssColor;
                stops.push(new _ColorStop(cssColor.color, start));
                stops.push(new _ColorStop(cssColor.color, end));
                return stops;
            }
            else if (color is ILinearGradientColor)
            {
                var lingrad = new List<IColorStop>();
                foreach (var stop in (color as ILinearGradientColor).colorStops)
                {
                    // Gradient stops are rescaled into the range's slice, so stops at 0, 0.5 and 1
                    // placed in the slice 0.3..0.7 land at 0.3, 0.5 and 0.7.
                    lingrad.push(new _ColorStop(stop.color, stop.stop * (end - start) + start));
                }
                return lingrad;
            }

            // Other color kinds contribute no stops.
            return new List<IColorStop>();
        }

    }
}
