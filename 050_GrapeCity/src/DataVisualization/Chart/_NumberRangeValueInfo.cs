/*
 * Stores a numeric range whose ends may be missing, computes its width once, and renders it as
 * "lower, upper" text. Formatting uses the formatter, with the number default when no format is
 * passed. Without a formatter, each present end's own string is used.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberRangeValueInfo : _ValueInfo, INumberRangeValue
    {
        private readonly double? _lower;

        private readonly double? _upper;

        /// <summary>
        /// Fixed at construction: a missing end counts as 0, so lower 2 and upper 7 give 5, lower
        /// null and upper 7 give 7, and both null give 0.
        /// </summary>
        private readonly double _distance;

        private readonly IStringFormatting _stringFormatting;

        /// <summary>
        /// Each read returns a new instance with the same ends and no formatter; its distance is
        /// recomputed from those ends.
        /// </summary>
        public INumberRangeValue value => new _NumberRangeValueInfo(this._lower, this._upper, null);

        public double? lower => _lower;

        public double? upper => _upper;

        public double distance => _distance;

        public _NumberRangeValueInfo(double? lower, double? upper, IStringFormatting stringFormatting)
        {
            this._lower = lower;
            this._upper = upper;
            this._distance = (upper != null ? (double) upper : 0) - (lower != null ? (double) lower : 0);
            this._stringFormatting = stringFormatting;
        }

        public override string _toString(string format = null, string type = null)
        {
            if (_stringFormatting != null)
            {
                if (format == null)
                {
                    format = _stringFormatting.defaultFormat(DataType.Number, false);
                }
                return _stringFormatting.format(format, _lower, type) + ", " + _stringFormatting.format(format, _upper, type);
            }

            return ""
                + (this._lower.HasValue ? this._lower.toString() : "")
                + ", "
                + (this._upper.HasValue ? this._upper.toString() : "");
        }
    }
}
