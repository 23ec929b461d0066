/*
 * Holds a date range of two bounds and renders it as "lower, upper". A formatter, when present,
 * formats both bounds with the same format, defaulting to the date default. Without one, each
 * bound uses its plain text form and a null bound becomes empty.
 */
using Extensions = GrapeCity.DataVisualization.TypeScript.Extensions;
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _DateRangeValueInfo : _ValueInfo, IDateRangeValue {
        private readonly Date _lower;
        private readonly Date _upper;
        private readonly IStringFormatting _stringFormatting;

        /// <summary>
        /// Returns a fresh copy of the bounds without a formatter, so the copy's text uses the
        /// plain fallback form.
        /// </summary>
        public IDateRangeValue value
        {
            get
            {
                return new _DateRangeValueInfo(this._lower,this._upper,null);
            }
        }
        public Date lower
        {
            get
            {
                return this._lower;
            }
        }

        public Date upper
        {
            get
            {
                return this._upper;
            }
        }


        public _DateRangeValueInfo(Date lower, Date upper, IStringFormatting stringFormatting) {
            this._lower = lower;
            this._upper = upper;
            this._stringFormatting = stringFormatting;
        }

        public override string _toString(string format = null, string type = null)
        {
            if (this._stringFormatting != null)
            {
                if (format == null) {
                    format = this._stringFormatting.defaultFormat(DataType.Date, false);
                }
                return this._stringFormatting.format(format, (DataValueType)this._lower, type) + ", " + this._stringFormatting.format(format, (DataValueType)this._upper, type);
            }
            // With lower null and upper set, the result is ", " followed by the upper text. With
            // both bounds null it is just ", ".
            var lowerText = this._lower != null ? GrapeCity.DataVisualization.TypeScript.Extensions.toString(this._lower) : "";
            var upperText = this._upper != null ? GrapeCity.DataVisualization.TypeScript.Extensions.toString(this._upper) : "";
            return lowerText + ", " + upperText;
        }

    }
}
