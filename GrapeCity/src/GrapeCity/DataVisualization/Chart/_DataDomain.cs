/*
 * Holds an optional lower and upper bound of a data domain. Either can be null; the padding axis
 * scale starts both at NaN.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _DataDomain : IDataDomain
    {
        public _DataDomain(double? min, double? max)
        {
            // The constructor assigns through the properties, which only read and write the
            // backing fields.
            this._min = min;
            this._max = max;
        }

        private double? minValue;

        public double? _min
        {
            get
            {
                return this.minValue;
            }

            set
            {
                this.minValue = value;
            }
        }

        private double? maxValue;

        public double? _max
        {
            get
            {
                return this.maxValue;
            }

            set
            {
                this.maxValue = value;
            }
        }
    }
}
