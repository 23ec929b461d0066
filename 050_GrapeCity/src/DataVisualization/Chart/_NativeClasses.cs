/*
 * Converts numbers into colors along a gradient, and defines a selection style option that carries
 * an adorners flag. The color scale first fixes a numeric domain, then takes a list of color stops
 * in which each stop is a 0..1 position with a color. _scaleValue normalizes a value into that
 * domain and blends the colors of the two neighbouring stops. _calculateColorStopsOfRange uses the
 * same normalization to re-express the stops for a sub-range of values. The option model copies
 * adorners from a source option and raises a change notification when the property setter changes
 * it.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
    public class _LinearGradientColorScale : ILinearGradientColorScale {
        public _LinearGradientColorScale(double? defaultMinimum = null, double? defaultMaximum = null) {
            _updateDomain(defaultMinimum, defaultMaximum);
            this._reversed = false;
        }

        /// <summary>
        /// Every branch of _updateDomain leaves _minimum strictly below _maximum, so the divisor in
        /// _mapValueToColorStop is never zero.
        /// </summary>
        private double _minimum;
        private double _maximum;
        /// <summary>
        /// Stores the list reference passed to _updateRange. _scaleValue reads it and expects it to
        /// be set first, with stops in ascending order.
        /// </summary>
        private List<IColorStop> _range;
        private bool _isReversed;

        /// <summary>
        /// Returns (value - min) / (max - min), clamped to 0..1. With a domain of 0..10, a value of
        /// 2.5 gives 0.25 and a value of 15 gives 1. A null value gives 0.
        /// </summary>
        private double _mapValueToColorStop(double? value) {
            double ratio;

            if (value == null) {
                return 0;
            }

            var number = value;
            var minimum = this._getMinimum();
            double? numerator = null;
            numerator = number.GetValueOrDefault() - minimum;

            ratio = (double)numerator.Value / (this._getMaximum() - this._getMinimum());

            if (ratio > 1) {
                ratio = 1;
            }
            else if (ratio < 0) {
                ratio = 0;
            }

            return ratio;
        }

        public bool _reversed {
            get {
                return this._isReversed;
            }
            set {
                this._isReversed = value;
            }
        }

        /// <summary>
        /// Chooses the domain from whichever bounds are present. With no bounds it is -0.5..0.5,
        /// and with one bound it is ±0.5 around that bound. Swapped bounds are reordered, so (10,
        /// 2) gives 2..10. Equal bounds widen to ±0.5, so (5, 5) gives 4.5..5.5.
        /// </summary>
        public void _updateDomain(double? minimum, double? maximum) {
            if (!((minimum != null) || (maximum != null))) {
                // -0.5~0.5
                this._minimum = -0.5;
                this._maximum = 0.5;
            } else if (minimum != null && maximum == null) {
                this._minimum = minimum.Value - 0.5;
                this._maximum = minimum.Value + 0.5;
            } else if (minimum == null && maximum != null) {
                var max = maximum.Value;
                this._minimum = max - 0.5;
                this._maximum = max + 0.5;
            } else { // both has value
                if (minimum.Value < maximum.Value) {
                    this._minimum = minimum.Value;
                    this._maximum = maximum.Value;
                } else if (minimum.Value > maximum.Value) {
                    this._minimum = maximum.Value;
                    this._maximum = minimum.Value;
                } else {
                    this._minimum = minimum.Value - 0.5;
                    this._maximum = minimum.Value + 0.5;
                }
            }
        }

        public double _getMinimum() {
            return this._minimum;
        }

        public double _getMaximum() {
            return this._maximum;
        }

        public List<IColorStop> _getRange() {
            return this._range;
        }

        public void _updateRange(List<IColorStop> value) {
            this._range = value;
        }

        public IColorStop _scaleValue(double value) {
            var colorStop = new _ColorStop(null, this._mapValueToColorStop(value));

            // If no stop position is greater than or equal to the normalized value, startIndex
            // stays on the last stop.
            var startIndex = this._range.Count - 1;
            for (var index = 0; index < this._range.Count; index++) {
                var item = this._getRange()[index];

                // The first stop above the value makes the previous stop the start of the blend.
                // An exact match makes that stop the start, and the blend ratio is then 0.
                if (colorStop.stop < item.stop) {
                    startIndex = index - 1;
                    break;
                }

                if (item.stop == colorStop.stop) {
                    startIndex = index;
                    break;
                }
            }

            // With no later stop to blend toward, the last stop's color is used as is, or the
            // previous stop's color when reversed.
            if (startIndex == this._range.Count - 1) {
                colorStop.color = this._getRange()[this._reversed && startIndex > 0 ? startIndex - 1 : startIndex].color;
                return colorStop;
            }

            var endIndex = startIndex + 1;

            double ratio = 0;
            IRgbaNativeColor fromColor;
            IRgbaNativeColor toColor;

            // Stops at the same position would divide by zero, so ratio stays 0 and the start
            // side's color is used. Example: stops at 0 and 0.5 with the value at 0.25 give ratio
            // (0.25 - 0) / (0.5 - 0) = 0.5.
            if (this._getRange()[endIndex].stop != this._getRange()[startIndex].stop) {
                ratio =
                    ((double)
                        (colorStop.stop - this._getRange()[startIndex].stop)) /
                    (this._getRange()[endIndex].stop - this._getRange()[startIndex].stop);
            }

            // Reversing swaps only the colors of the two neighbours, not their positions. With
            // ratio 0 the blend therefore yields the end stop's color.
            if (this._reversed) {
                fromColor = _NativeColorUtility._toRgba(_NativeColorUtility._buildNativeColor(this._getRange()[endIndex].color));
                toColor = _NativeColorUtility._toRgba(_NativeColorUtility._buildNativeColor(this._getRange()[startIndex].color));
            }
            else {
                fromColor = _NativeColorUtility._toRgba(_NativeColorUtility._buildNativeColor(this._getRange()[startIndex].color));
                toColor = _NativeColorUtility._toRgba(_NativeColorUtility._buildNativeColor(this._getRange()[endIndex].color));
            }

            var fromRed = fromColor._red;
            var fromGreen = fromColor._green;
            var fromBlue = fromColor._blue;
            var fromOpacity = fromColor._alpha;
            var toRed = toColor._red;
            var toGreen = toColor._green;
            var toBlue = toColor._blue;
            var toOpacity = toColor._alpha;

            var redDelta = (toRed - fromRed) * ratio;
            var greenDelta = (toGreen - fromGreen) * ratio;
            var blueDelta = (toBlue - fromBlue) * ratio;
            var alphaDelta = (toOpacity - fromOpacity) * ratio;

            // Each color channel is linear interpolation rounded down. For example, a red of 100
            // blending toward 200 at ratio 0.5 gives 150. Alpha is interpolated without rounding.
            colorStop.color = new _RgbaNativeColor(
                Math.floor((redDelta + fromRed)),
                Math.floor((greenDelta + fromGreen)),
                Math.floor((blueDelta + fromBlue)),
                alphaDelta + fromOpacity
            )._toCss();

            return colorStop;
        }

        /// <summary>
        /// Builds gradient stops spanning start..end. The first and last stops carry the colors
        /// that _scaleValue gives at start and end. Range stops strictly between the normalized
        /// start and end are kept, in list order.
        /// </summary>
        public List<IColorStop> _calculateColorStopsOfRange(double start, double end) {
            var stops = new List<IColorStop>();

            var startColor = this._scaleValue(start);
            var endColor = this._scaleValue(end);
            stops.push(new _ColorStop(startColor.color, 0));

            var newStart = this._mapValueToColorStop(start);
            var newEnd = this._mapValueToColorStop(end);

            foreach (var item in this._range) {
                if (item.stop < newEnd) {
                    if (!(item.stop > newStart)) {
                        continue;
                    }

                    var minimum = this._getMinimum();
                    var maximum = this._getMaximum();

                    // Converts the stop's position back to a data value, then re-normalizes it
                    // against start..end. With a domain of 0..100, a stop at 0.5 is the value 50;
                    // for start 20 and end 70 this gives (50 - 20) / 50 = 0.6.
                    var stop = (item.stop
                        * (maximum - minimum)
                        + minimum
                        - start
                        ) / (end - start);
                    stops.push(new _ColorStop(item.color, stop));
                }
            }

            stops.push(new _ColorStop(endColor.color, 1));

            return stops;
        }
    }

    public class _DataPointSelectionStyleOptionModel : _DataPointStyleOptionModel, GrapeCity.DataVisualization.Options.ISelectionStyleOption, GrapeCity.DataVisualization.Options.IDataPointStyleOption, GrapeCity.DataVisualization.Options.IOption, GrapeCity.DataVisualization.Options.IInternalSelectionStyleOption, GrapeCity.DataVisualization.Options.IInternalDataPointStyleOption {
        private bool _adorners;

        public static _DataPointSelectionStyleOptionModel _buildEmptySelectionStyleOption() {
            var model = new _DataPointSelectionStyleOptionModel(null);
            return model;
        }

        public bool adorners {
            get {
                return this._adorners;
            }
            set {
                // Notifies only on an actual change, so assigning the same value raises no
                // "adorners" event.
                if (this._adorners != value) {
                    this._adorners = value;
                    this._onPropertyChanged("adorners");
                }
            }
        }

        public bool _getAdorners() {
            return this._adorners;
        }

        /// <summary>
        /// Writes the field directly, without the change notification that the adorners setter
        /// raises.
        /// </summary>
        public void _setAdorners(bool value) {
            this._adorners = value;
        }

        /// <summary>
        /// A null option leaves adorners at false, which is how _buildEmptySelectionStyleOption
        /// gets its default.
        /// </summary>
        public _DataPointSelectionStyleOptionModel(GrapeCity.DataVisualization.Options.ISelectionStyleOption option) : base(option) {
            if (option != null) {
                this._adorners = option.adorners;
            }
        }
    }
}
