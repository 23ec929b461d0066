using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Computes the average.
    /// </summary>
    public class _AverageAggregate : IAggregate
    {
        public static readonly _AverageAggregate _defaultAggregate = new _AverageAggregate();

        /// <summary>
        /// Computes an average.
        /// </summary>
        /// <param name="items">The items over which to aggregate.</param>
        /// <param name="binding">The binding to use to select values to aggregate.</param>
        /// <returns></returns>
        public DataValueType _aggregate(List<Object> items, IBinding<DataValueType> binding)
        {
            // The divisor comes from the number-only count, while the numerator is the full sum,
            // so non-numeric items do not enlarge the divisor. For example, numeric 2 and 4 give 6
            // / 2 = 3.
            var nCount = _CountNumberAggregate._defaultAggregate._aggregate(items, binding);
            // Returns 0 rather than dividing by zero when no item is counted as a number.
            if (nCount == (DataValueType)0d)
                return (DataValueType)0d;
            return (DataValueType)((double)_SumAggregate._defaultAggregate._aggregate(items, binding) / (double)nCount);
        }
    }
}
