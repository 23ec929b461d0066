/*
 * Wraps an optional number as a chart value. A subclass adds a second optional number named
 * previous and inherits the base text conversion.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberValueInfo : _ValueInfo, INumberValue
    {
        private readonly double? _value;

        public double? value => _value;

        public _NumberValueInfo(double? value)
        {
            this._value = value;
        }

        public override string _toString(string format = null, string type = null)
        {
            // format and type are ignored; with no formatter here, the output is always the
            // value's plain string.
            return _value.toString();
        }
    }

    public class _NumberStackValueInfo : _NumberValueInfo, INumberStackValue
    {
        private readonly double? _previous;

        public double? previous => _previous;

        public _NumberStackValueInfo(double? value, double? previous)
            : base(value)
        {
            this._previous = previous;
        }
    }
}
