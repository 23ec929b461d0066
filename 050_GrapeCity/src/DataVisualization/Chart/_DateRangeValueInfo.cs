/*
 * Holds a lower and upper date and renders them as "lower, upper" text. It goes through the
 * formatter when one was given, and through each date's own string otherwise. Both ends share one
 * format, and the date default is used when none is passed.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DateRangeValueInfo : _ValueInfo, IDateRangeValue
    {
        private readonly Date _lower;

        private readonly Date _upper;

        private readonly IStringFormatting _stringFormatting;

        /// <summary>
        /// Each read builds a new instance with the same bounds but no formatter, so that
        /// instance's _toString uses the plain fallback.
        /// </summary>
        public IDateRangeValue value => new _DateRangeValueInfo(this._lower, this._upper, null);

        public Date lower => _lower;

        public Date upper => _upper;

        public _DateRangeValueInfo(Date lower, Date upper, IStringFormatting stringFormatting)
        {
            this._lower = lower;
            this._upper = upper;
            this._stringFormatting = stringFormatting;
        }

        public override string _toString(string format = null, string type = null)
        {
            if (_stringFormatting != null)
            {
                if (format == null)
                {
                    format = _stringFormatting.defaultFormat(DataType.Date, false);
                }

                return _stringFormatting.format(format, _lower, type) + ", " +
                                    _stringFormatting.format(format, _upper, type);
            }

            // A null bound becomes empty text: with lower null, the result is ", " followed by the
            // upper date's string.
            return ""
                + (this._lower != null ? this._lower.toString() : "")
                + ", "
                + (this._upper != null ? this._upper.toString() : "");
        }
    }
}
