/*
 * Extends a nullable number value with the previous stacked value. Its text output is inherited
 * and shows only the value itself, not previous.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;

    public class _NumberStackValueInfo : _NumberValueInfo, INumberStackValue {
        private readonly double? _previous;

        public double? previous {
            get {
                return this._previous;
            }
        }

        public _NumberStackValueInfo(double? value,double? previous):base(value)
        {
            this._previous = previous;
        }

    }
}
