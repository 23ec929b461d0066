/*
 * Holds one nullable number as a chart value. Its text form ignores the format and type arguments
 * and always uses the plain number conversion.
 */
namespace GrapeCity.DataVisualization.Chart {
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _NumberValueInfo : _ValueInfo, INumberValue {
        private readonly double? _value;

        public double? value {
            get {
                return this._value;
            }
        }

        public _NumberValueInfo(double? value) {
            this._value = value;

        }

        public override string _toString(string format = null, string type = null) {
            return NumberExtension.toString(this._value);
        }
    }

}
