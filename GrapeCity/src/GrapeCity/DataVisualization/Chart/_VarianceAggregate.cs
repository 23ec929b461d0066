/*
 * Computes the sample variance by scaling the population variance by n/(n-1), where n is the count
 * of numeric values. For example, values 1 and 3 have a population variance of 1, so the result is
 * 1 × 2 / 1 = 2.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _VarianceAggregate : IAggregate
    {
        public static readonly _VarianceAggregate _defaultAggregate = new _VarianceAggregate();

        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            var count = (double)_CountNumberAggregate._defaultAggregate._aggregate(items, binding);
            // With one numeric value or none, the divisor would be zero or negative, so the result
            // is 0.
            return (count > 1) ? ((double)_PopulationVarianceAggregate._defaultAggregate._aggregate(items, binding) * count / (count - 1)) : 0;
        }
    }
}
