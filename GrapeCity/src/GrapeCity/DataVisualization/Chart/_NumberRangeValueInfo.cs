/*
 * Holds a numeric range with nullable bounds and precomputes its width. It renders the range as
 * "lower, upper", through an optional formatter with the number default format, or through plain
 * number text when there is no formatter.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _NumberRangeValueInfo : _ValueInfo, INumberRangeValue {
        private readonly double? _lower;
        private readonly double? _upper;
        private readonly double _distance;
        private readonly IStringFormatting _stringFormatting;

        /// <summary>
        /// Returns a copy without a formatter. Its distance is recomputed from the same bounds and
        /// so comes out equal.
        /// </summary>
        public INumberRangeValue value {
            get {
                return new _NumberRangeValueInfo(this._lower,this._upper, null);
            }
        }

        public double? lower {
            get {
                return this._lower;
            }
        }

        public double? upper {
            get {
                return this._upper;
            }
        }

        public double distance {
            get {
                return this._distance;
            }
        }

        public _NumberRangeValueInfo(double? lower, double? upper, IStringFormatting stringFormatting) {
            this._lower = lower;
            this._upper = upper;
            // A missing bound counts as 0 for the width only: lower 3 with upper 10 gives 7, and
            // lower 2 with upper null gives -2. The stored bounds stay null.
            var min = lower.HasValue ? lower.Value : 0;
            var max = upper.HasValue? upper.Value : 0;
            this._distance = max - min;
            this._stringFormatting = stringFormatting;
        }

        public override string _toString(string format = null, string type = null)
        {
            if (this._stringFormatting != null)
            {
                if (format == null)
                {
                    format = this._stringFormatting.defaultFormat(DataType.Number, false);
                }
                return this._stringFormatting.format(format, (DataValueType)this._lower, type) + ", " + this._stringFormatting.format(format, (DataValueType)this._upper, type);
            }
            // A null bound yields empty text, so lower 5 with upper null renders as "5, " in this
            // branch.
            var lowerText = this._lower.HasValue ? NumberExtension.toString(this._lower) : "";
            var upperText = this._upper.HasValue ? NumberExtension.toString(this._upper) : "";
            return lowerText + ", " + upperText;
        }

    }
}
