namespace GrapeCity.ActiveReports.Rendering.Components.Sparkline
{
    /// <summary>
    /// Calculates and provides sparkline chart series statistic numbers.
    /// Instance of this class is owned by Series and shouldn't be used as independent one.
    /// </summary>
    public sealed class SeriesStatistics
    {
        private int _count;
        private double _min;
        private double _max;
        private double _sum;

        internal SeriesStatistics()
        {
            _count = 0;
            _min = double.PositiveInfinity;
            _max = double.NegativeInfinity;
            _sum = 0.0;
        }

        /// <summary>
        /// Adds value to statistics and re-calculates average, minimum and maximum.
        /// </summary>
        /// <param name="value">Numeric value.</param>
        public void Accumulate(double value)
        {
            _count++;

            // The infinity checks set the first value as both min and max. Example: 3, then 1,
            // then 5 gives Min 1, Max 5, Sum 9.
            if (double.IsPositiveInfinity(_min) || (value < _min))
            {
                _min = value;
            }

            if (double.IsNegativeInfinity(_max) || (value > _max))
            {
                _max = value;
            }

            // Sum is not checked for overflow; a NaN or infinite input carries through into it.
            _sum += value;
        }

        /// <summary>
        /// Gets the amount of accumulated values.
        /// </summary>
        public int Count
        {
            get
            {
                return _count;
            }
        }

        /// <summary>
        /// Gets series minimum value so far.
        /// </summary>
        public double Min
        {
            get
            {
                return _min;
            }
        }

        /// <summary>
        /// Gets series maximum value so far.
        /// </summary>
        public double Max
        {
            get
            {
                return _max;
            }
        }

        /// <summary>
        /// Gets sum of all series values.
        /// </summary>
        public double Sum
        {
            get
            {
                return _sum;
            }
        }
    }
}
