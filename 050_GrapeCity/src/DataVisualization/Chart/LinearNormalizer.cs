using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// A scale function to transform linearly bewteen two values.
    /// </summary>
    public class LinearNormalizer : IFunction
    {
        private double _max;
        /// <summary>
        /// Gets the maximum value of the linear normalizer.
        /// </summary>
        public double max
        {
            get { return this._max; }
            private set { this._max = value; }
        }

        private double _min;
        /// <summary>
        /// Gets the minimum value of the linear normalizer.
        /// </summary>
        public double min
        {
            get { return this._min; }
            private set { this._min = value; }
        }

        private double _mean;
        /// <summary>
        /// Gets the mean value of the linear normalizer.
        /// </summary>
        public double mean
        {
            get { return this._mean; }
            private set { this._mean = value; }
        }

        private bool _isInvert;
        /// <summary>
        /// Indicates whether the function is inverse.
        /// </summary>
        public bool isInvert
        {
            get { return this._isInvert; }
            private set { this._isInvert = value; }
        }

        /// <summary>
        /// Get the type of the function.
        /// </summary>
        /// <returns>The type of the function.</returns>
        public string type()
        {
            return "LinearNormalizer";
        }

        /// <summary>
        /// Protected so instances come only from from() or inv(), which keep max and min apart.
        /// </summary>
        protected LinearNormalizer(double min, double max, double mean, bool isInvert)
        {
            this.max = max;
            this.min = min;
            this.mean = mean;
            this.isInvert = isInvert;
        }

        /// <summary>
        /// Initializes a linear normalizer from an array of number.
        /// </summary>
        /// <param name="set">The input array of number.</param>
        /// <returns>The initialized linear normalizer.</returns>
        public static LinearNormalizer from(System.Collections.Generic.List<double?> set)
        {
            if(set == null || set.Count == 0)
            {
                return null;
            }
            // Null entries count as zero here and in the sum below, so a null first value seeds
            // min and max with 0.
            var min = set[0].GetValueOrDefault();
            var max = min;
            var mean = 0d;
            foreach (var value in set)
            {
                // Null entries add zero to the sum but still count in the divisor, so nulls pull
                // the mean toward zero.
                mean = mean + value.GetValueOrDefault();
                max = (double)Math.max(new double?[] { value, max });
                min = (double)Math.min(new double?[] { value, min });
            }

            // A flat set would make normalize divide by zero, so the range falls back to 0..1;
            // e.g. {5, 5} then maps 5 to 5.
            if (max == min)
            {
                max = 1;
                min = 0;
            }

            // Returns null for a null or empty set, so callers must check before use.
            return new LinearNormalizer(min, max, mean / set.Count, false);
        }

        /// <summary>
        /// Get the value of the function.
        /// </summary>
        /// <param name="x">The x value to be mapped to y axis.</param>
        /// <returns>The value mapped from x value.</returns>
        public double? y(double? x)
        {
            if (!x.HasValue)
            {
                return null;
            }

            if (Functions.isNaN(x))
            {
                return null;
            }

            // An inverted normalizer maps back from 0..1 to the data range; with min 10 and max
            // 30, 0.5 gives 20 and 20 normalizes to 0.5.
            return isInvert ? this.denormalize(x.Value) : this.normalize(x.Value);
        }

        /// <summary>
        /// Clone inversed linear normalizer.
        /// </summary>
        public LinearNormalizer inv()
        {
            // The copy keeps the same range and mean, so inv().inv() maps like the original.
            return new LinearNormalizer(min, max, mean, !isInvert);
        }

        private double normalize(double value)
        {
            // Values outside min..max are not clamped and map below 0 or above 1.
            return (value - min) / (max - min);
        }

        private double denormalize(double value)
        {
            return value * (max - min) + min;
        }

        /// <summary>
        /// Get the expression information of the function.
        /// </summary>
        /// <returns>The expression information of the function.</returns>
        public Expression expression()
        {
            // No expression is available for this function; callers get null.
            return null;
        }
    }
}
