/*
 * Computes the population variance as the mean of squares minus the square of the mean. It
 * combines the count from _CountNumberAggregate with the results of _SumSquareAggregate and
 * _AverageAggregate over the same items.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Components;

using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _PopulationVarianceAggregate : IAggregate
    {
        public static readonly _PopulationVarianceAggregate _defaultAggregate = new _PopulationVarianceAggregate();
        public DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding)
        {
            double count = (double)(_CountNumberAggregate._defaultAggregate._aggregate(items, binding));
            double sumSquare = (double)(_SumSquareAggregate._defaultAggregate._aggregate(items, binding));
            double average = (double)(_AverageAggregate._defaultAggregate._aggregate(items, binding));
            // With zero or one counted value the result is 0 instead of a quotient. For example, a
            // count of 2, a sum of squares of 20 and an average of 3 give 20 / 2 − 9 = 1.
            if (count <= 1)
            {
                double zero = 0;
                return (DataValueType)zero;
            }
            double ret = (double)((sumSquare / count) - (average * average));
            return (DataValueType)ret;
        }
    }
}
