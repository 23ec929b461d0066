/*
 * Maps numbers in a data domain onto colors blended between an ordered list of color stops.
 * _updateDomain sets the domain, and _updateRange must supply the stops before _scaleValue or
 * _calculateColorStopsOfRange run. A value is normalized into 0..1 against the domain, placed
 * between two neighbouring stops, and blended channel by channel. The reversed flag swaps which
 * neighbour the blend starts from.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.TypeScript;

    public class _LinearGradientColorScale : ILinearGradientColorScale
    {
        /// <summary>
        /// _updateDomain keeps these bounds with the minimum below the maximum, so the division in
        /// _getScaledValue has a nonzero width.
        /// </summary>
        double _rangeMinimum;

        double _rangeMaximum;

        List<IColorStop> _colorStops;

        private bool __reversed;

        public _LinearGradientColorScale(double? defaultMinimum = null, double? defaultMaximum = null)
        {
            this._updateDomain(defaultMinimum, defaultMaximum);
            this._reversed = false;
        }

        /// <summary>
        /// Normalizes a value to its 0..1 position in the domain, clamps values outside it, and
        /// maps null to 0. With a domain of 10..20, 15 gives 0.5 and 25 gives 1.
        /// </summary>
        private double _getScaledValue(double? value)
        {
            double scale;
            if (value == null)
            {
                return 0;
            }

            var n = value.Value;
            var s = this._getMinimum();
            scale = (n - s) / (this._getMaximum() - this._getMinimum());
            if (scale > 1)
            {
                scale = 1;
            }
            else if (scale < 0)
            {
                scale = 0;
            }

            return scale;
        }

        public bool _reversed
        {
            get
            {
                return this.__reversed;
            }
            set
            {
                this.__reversed = value;
            }
        }

        /// <summary>
        /// The smaller bound becomes the minimum, and any single point is widened into a domain 1
        /// wide centred on it; equal bounds 3 and 3 become 2.5..3.5.
        /// </summary>
        public void _updateDomain(double? minimum, double? maximum)
        {
            if (minimum != null && maximum != null)
            {
                var minVal = minimum.Value;
                var maxVal = maximum.Value;
                if (minVal < maxVal)
                {
                    this._rangeMinimum = minVal;
                    this._rangeMaximum = maxVal;
                }
                else if (minVal > maxVal)
                {
                    this._rangeMinimum = maxVal;
                    this._rangeMaximum = minVal;
                }
                else
                {
                    this._rangeMinimum = minVal - 0.5d;
                    this._rangeMaximum = minVal + 0.5d;
                }
            }
            else if (minimum != null)
            {
                // When only one bound is given, that bound becomes the centre of a domain 1 wide.
                var min = _NativeExtension._toNonNullNumber(minimum, -0.5d);
                this._rangeMinimum = min - 0.5d;
                this._rangeMaximum = min + 0.5d;
            }
            else if (maximum != null)
            {
                var max = _NativeExtension._toNonNullNumber(maximum, 0.5d);
                this._rangeMinimum = max - 0.5d;
                this._rangeMaximum = max + 0.5d;
            }
            else
            {
                this._rangeMinimum = -0.5d;
                this._rangeMaximum = 0.5d;
            }
        }

        public double _getMinimum()
        {
            return this._rangeMinimum;
        }

        public double _getMaximum()
        {
            return this._rangeMaximum;
        }

        public List<IColorStop> _getRange()
        {
            return this._colorStops;
        }

        public void _updateRange(List<IColorStop> value)
        {
            this._colorStops = value;
        }

        /// <summary>
        /// Returns a new stop whose position is the normalized value and whose color is blended
        /// from the stops on either side of it.
        /// </summary>
        public IColorStop _scaleValue(double value)
        {
            var colorStop = new _ColorStop(null, this._getScaledValue(value));
            var interval = this._colorStops.Count - 1d;
            IColorStop upper;
            IColorStop lower;
            var ratio = 0d;
            for (var i = 0; i < this._colorStops.Count; i++)
            {
                // Stops are expected in ascending stop order. A value below the first stop takes
                // that stop's color, and a value past the last stop leaves interval at the last
                // stop.
                var closure = ArrayExtension.@get<IColorStop>(this._colorStops, i);
                if (colorStop.stop < closure.stop)
                {
                    if (i == 0)
                    {
                        colorStop.color = closure.color;
                        return colorStop;
                    }
                    // The value lies strictly between stops i-1 and i, so stop i-1 becomes the
                    // lower neighbour.
                    interval = i - 1;
                    break;
                }

                if (colorStop.stop == closure.stop)
                {
                    // An exact match makes stop i the lower neighbour with a ratio of 0, which
                    // yields that stop's color unless reversed is set.
                    interval = i;
                    break;
                }
            }

            // A value at or past the last stop has no upper neighbour, so it takes that stop's
            // color directly.
            if (interval == this._colorStops.Count - 1)
            {
                colorStop.color = ArrayExtension.@get<IColorStop>(this._colorStops, interval).color;
                return colorStop;
            }

            // The ratio is the fraction of the way from the lower stop to the next one. Two stops
            // at the same position leave it at 0, which avoids dividing by zero.
            if (ArrayExtension.@get<IColorStop>(this._colorStops, interval + 1d).stop != ArrayExtension.@get<IColorStop>(this._colorStops, interval).stop)
            {
                ratio = (colorStop.stop - ArrayExtension.@get<IColorStop>(this._colorStops, interval).stop) /
                        (ArrayExtension.@get<IColorStop>(this._colorStops, interval + 1d).stop - ArrayExtension.@get<IColorStop>(this._colorStops, interval).stop);
            }

            // Reversed swaps the blend endpoints, so a ratio of 0 gives the color of stop
            // interval+1 instead of stop interval.
            if (this._reversed)
            {
                upper = ArrayExtension.@get<IColorStop>(this._colorStops, interval);
                lower = ArrayExtension.@get<IColorStop>(this._colorStops, interval + 1d);
            }
            else
            {
                upper = ArrayExtension.@get<IColorStop>(this._colorStops, interval + 1d);
                lower = ArrayExtension.@get<IColorStop>(this._colorStops, interval);
            }

            var lowerRgba = _NativeColorUtility._toRgba(_NativeColorUtility._buildNativeColor(lower.color));
            var upperRgba = _NativeColorUtility._toRgba(_NativeColorUtility._buildNativeColor(upper.color));
            var lowerR = lowerRgba._red;
            var lowerG = lowerRgba._green;
            var lowerB = lowerRgba._blue;
            var lowerA = lowerRgba._alpha;
            var upperR = upperRgba._red;
            var upperG = upperRgba._green;
            var upperB = upperRgba._blue;
            var upperA = upperRgba._alpha;
            // Each channel moves the ratio's share of the way from lower to upper. Blending red
            // 255,0,0 toward blue 0,0,255 at a ratio of 0.25 gives 191,0,63 after flooring.
            var distanceR = (upperR - lowerR) * ratio;
            var distanceG = (upperG - lowerG) * ratio;
            var distanceB = (upperB - lowerB) * ratio;
            var distanceA = (upperA - lowerA) * ratio;
            // The color channels are floored to whole numbers while alpha keeps its fraction, and
            // the result is then passed through _toCss.
            colorStop.color = new _RgbaNativeColor(
                    Math.floor(distanceR + lowerR),
                    Math.floor(distanceG + lowerG),
                    Math.floor(distanceB + lowerB),
                    distanceA + lowerA)
                ._toCss();
            return colorStop;
        }

        /// <summary>
        /// Builds stops that draw start..end as a gradient of its own. The blended colors at start
        /// and end become stops 0 and 1, and the original stops that fall between them sit in the
        /// middle.
        /// </summary>
        public List<IColorStop> _calculateColorStopsOfRange(double start, double end)
        {
            var _start = this._scaleValue(start);
            var _end = this._scaleValue(end);
            var _range = new List<IColorStop>();
            ArrayExtension.push<IColorStop>(_range, new IColorStop[] { new _ColorStop(_start.color, 0) });
            var s = this._getScaledValue(start);
            var e = this._getScaledValue(end);
            for (var _i = 0; _i < this._colorStops.Count; _i++)
            {
                var cs = this._colorStops[_i];
                // Only stops strictly inside the normalized interval are kept, because the stops
                // at either end are already covered by the endpoint colors.
                if (cs.stop <= s || cs.stop >= e)
                {
                    continue;
                }

                // Converts the stop back to a data value and re-bases it onto start..end. In a
                // domain of 0..100, stop 0.5 is 50; with start 20 and end 70 it lands at 0.6.
                var scaledStop = (cs.stop * (this._getMaximum() - this._getMinimum()) + this._getMinimum() - start) / (end - start);
                ArrayExtension.push<IColorStop>(_range, new IColorStop[] { new _ColorStop(cs.color, scaledStop) });
            }

            ArrayExtension.push<IColorStop>(_range, new IColorStop[] { new _ColorStop(_end.color, 1) });
            return _range;
        }
    }
}
